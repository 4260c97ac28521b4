/*
 * Holds the plugin's editable settings as properties that notify bound views when they change.
 * Each property wraps a private field that has a default value. On every assignment the setter
 * stores the value and then calls RaisePropertyChanged with the property's own name, even when the
 * value is unchanged; no setter validates its input. The settings cover the HTTP address and
 * account keys, the operation point, shop and user identity, two upload switches, the output data
 * template, barcode-split delimiters, the no-read text, the unit codes and a delay.
 */
using System.Windows;
using CMGateway.Common;
using IPluginProtocol;

namespace YZStaticDWSPlugin
{
    public class ParamModel : ModelBase
    {
        #region Propertys

        /// <summary>
        /// WM地址
        /// </summary>
        private string _HttpUrl = "";
        /// <summary>
        /// Plain string defaulting to empty; the setter stores any value as given, null included.
        /// </summary>
        public string HttpUrl
        {
            get
            {
                return _HttpUrl;
            }

            set
            {
                _HttpUrl = value;
                // The name passed must match the property name exactly, or bound controls will not
                // refresh.
                this.RaisePropertyChanged("HttpUrl");
            }
        }

        /// <summary>
        /// 系统编码
        /// </summary>
        private string _SysCode = "";
        /// <summary>
        /// Like the other identity strings below, it defaults to empty and accepts any value.
        /// </summary>
        public string SysCode
        {
            get
            {
                return _SysCode;
            }

            set
            {
                _SysCode = value;
                this.RaisePropertyChanged("SysCode");
            }
        }

        /// <summary>
        /// 密码
        /// </summary>
        private string _Password = "";
        /// <summary>
        /// Stored exactly as entered; neither the getter nor the setter transforms the value.
        /// </summary>
        public string Password
        {
            get
            {
                return _Password;
            }

            set
            {
                _Password = value;
                this.RaisePropertyChanged("Password");
            }
        }

        /// <summary>
        /// 账号ak
        /// </summary>
        private string _ScanAK = "";
        /// <summary>
        /// ScanAK and ScanSK form a key pair, and both start empty.
        /// </summary>
        public string ScanAK
        {
            get
            {
                return _ScanAK;
            }

            set
            {
                _ScanAK = value;
                this.RaisePropertyChanged("ScanAK");
            }
        }

        /// <summary>
        /// 账号sk
        /// </summary>
        private string _ScanSK = "";
        public string ScanSK
        {
            get
            {
                return _ScanSK;
            }

            set
            {
                _ScanSK = value;
                this.RaisePropertyChanged("ScanSK");
            }
        }
        /// <summary>
        /// 操作点编码
        /// </summary>
        private string _OpOrgCode = "";
        /// <summary>
        /// Code and name are separate properties; setting one never updates the other.
        /// </summary>
        public string OpOrgCode
        {
            get
            {
                return _OpOrgCode;
            }

            set
            {
                _OpOrgCode = value;
                this.RaisePropertyChanged("OpOrgCode");
            }
        }

        /// <summary>
        /// 操作点名称
        /// </summary>
        private string _OpOrgName = "";
        public string OpOrgName
        {
            get
            {
                return _OpOrgName;
            }

            set
            {
                _OpOrgName = value;
                this.RaisePropertyChanged("OpOrgName");
            }
        }

        /// <summary>
        /// 网点编码
        /// </summary>
        private string _ShopCode = "";
        /// <summary>
        /// Shop code and name are likewise independent strings.
        /// </summary>
        public string ShopCode
        {
            get
            {
                return _ShopCode;
            }

            set
            {
                _ShopCode = value;
                this.RaisePropertyChanged("ShopCode");
            }
        }

        /// <summary>
        /// 网点名称
        /// </summary>
        private string _ShopName = "";
        public string ShopName
        {
            get
            {
                return _ShopName;
            }

            set
            {
                _ShopName = value;
                this.RaisePropertyChanged("ShopName");
            }
        }
        /// <summary>
        /// 登录人编码
        /// </summary>
        private string _UserCode = "";
        /// <summary>
        /// User code and name, both empty until set.
        /// </summary>
        public string UserCode
        {
            get
            {
                return _UserCode;
            }

            set
            {
                _UserCode = value;
                this.RaisePropertyChanged("UserCode");
            }
        }

        /// <summary>
        /// 登录人名称
        /// </summary>
        private string _UserName = "";
        public string UserName
        {
            get
            {
                return _UserName;
            }

            set
            {
                _UserName = value;
                this.RaisePropertyChanged("UserName");
            }
        }

        /// <summary>
        /// 上传重量
        /// </summary>
        private bool _bWeightUploadEnable = true;
        /// <summary>
        /// Both upload switches default to true.
        /// </summary>
        public bool WeightUploadEnable
        {
            get
            {
                return _bWeightUploadEnable;
            }

            set
            {
                _bWeightUploadEnable = value;
                this.RaisePropertyChanged("WeightUploadEnable");
            }
        }

        /// <summary>
        /// 上传体积
        /// </summary>
        private bool _bVolumeUploadEnable = true;
        public bool VolumeUploadEnable
        {
            get
            {
                return _bVolumeUploadEnable;
            }

            set
            {
                _bVolumeUploadEnable = value;
                this.RaisePropertyChanged("VolumeUploadEnable");
            }
        }

        /// <summary>
        /// 数据模板
        /// </summary>
        private string _dataTemplate = "{code} {time1}";
        /// <summary>
        /// The default template uses the {code} and {time1} macros, which DataFormat.FormatData
        /// replaces with the barcode and a hyphen-separated local time.
        /// </summary>
        public string DataTemplate
        {
            get
            {
                return _dataTemplate;
            }

            set
            {
                _dataTemplate = value;
                RaisePropertyChanged("DataTemplate");
            }
        }

        /// <summary>
        /// 条码拆分类型
        /// </summary>
        private int _splitType = 0;
        /// <summary>
        /// Integer split mode, default 0; CodeSplitTypeToBoolConverter returns true only when it
        /// equals the converter parameter.
        /// </summary>
        public int SplitType
        {
            get
            {
                return _splitType;
            }

            set
            {
                _splitType = value;
                this.RaisePropertyChanged("SplitType");
            }
        }

        /// <summary>
        /// 前截取
        /// </summary>
        private string _frontDelimiter = "";
        /// <summary>
        /// The front and back delimiters default to empty strings.
        /// </summary>
        public string FrontDelimiter
        {
            get
            {
                return _frontDelimiter;
            }

            set
            {
                _frontDelimiter = value;
                this.RaisePropertyChanged("FrontDelimiter");
            }
        }

        /// <summary>
        /// 后截取
        /// </summary>
        private string _backDelimiter = "";
        public string BackDelimiter
        {
            get
            {
                return _backDelimiter;
            }

            set
            {
                _backDelimiter = value;
                this.RaisePropertyChanged("BackDelimiter");
            }
        }

        /// <summary>
        /// 中间截取
        /// </summary>
        private string _middleDelimiter = ",";
        /// <summary>
        /// The middle delimiter defaults to a comma.
        /// </summary>
        public string MiddleDelimiter
        {
            get
            {
                return _middleDelimiter;
            }

            set
            {
                _middleDelimiter = value;
                this.RaisePropertyChanged("MiddleDelimiter");
            }
        }


        /// <summary>
        /// 读码失败
        /// </summary>
        private string _customNoread = "NoRead";
        /// <summary>
        /// Text that defaults to "NoRead".
        /// </summary>
        public string CustomNoread
        {
            get
            {
                return _customNoread;
            }

            set
            {
                _customNoread = value;
                this.RaisePropertyChanged("CustomNoread");
            }
        }

        /// <summary>
        /// 重量单位
        /// </summary>
        private int _weightUnit = 0;
        /// <summary>
        /// Kept as an int; the weight converter shows "kg" only when it equals
        /// WEIGHT_UNIT.WEIGHT_KG and "g" for any other number, so what 0 shows depends on that
        /// enum's values.
        /// </summary>
        public int WeightUnit
        {
            get
            {
                return _weightUnit;
            }

            set
            {
                _weightUnit = value;
                this.RaisePropertyChanged("WeightUnit");
            }
        }

        /// <summary>
        /// 体积单位
        /// </summary>
        private int _volumeUnit = 0;
        /// <summary>
        /// Kept as an int; the volume converter shows "mm" only for VOLUME_UNIT.VOLUME_MM and "cm"
        /// for any other number.
        /// </summary>
        public int VolumeUnit
        {
            get
            {
                return _volumeUnit;
            }

            set
            {
                _volumeUnit = value;
                this.RaisePropertyChanged("VolumeUnit");
            }
        }

        /// <summary>
        /// 延时时间
        /// </summary>
        private int _delayTime = 10;
        /// <summary>
        /// Integer defaulting to 10; the setter accepts any value, zero and negative numbers
        /// included.
        /// </summary>
        public int DelayTime
        {
            get
            {
                return _delayTime;
            }

            set
            {
                _delayTime = value;
                this.RaisePropertyChanged("DelayTime");
            }
        }

        #endregion
    }
}
