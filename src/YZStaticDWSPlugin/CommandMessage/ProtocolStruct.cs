/*
 * Plain data shapes for protocol messages: a preview update made of a list of key/value items, and
 * a fusion result bundling barcodes, volume dimensions and weight. Every nested object and list is
 * created along with its owner, so PreviewArray, CodeInfo, VolumeInfo and WeightInfo start
 * non-null, with empty lists and zero numbers. The barcode helpers turn the code list into one
 * string for output.
 */
using System.Collections.Generic;
using System.Linq;

namespace YZStaticDWSPlugin
{
    public class ProtocolStruct
    {
        public ProtocolStruct()
        { }

        public class CUpdatePreview
        {
            public class CPreviewParam
            {
                /// <summary>
                /// 预览项的key值：pluginName,connectStatus,uploadStatus,currentTime
                /// </summary>
                public string PreviewKey;
                /// <summary>
                /// 是否布局项:true：布局项，颜色为蓝色，false为key-value样式，默认为false
                /// </summary>
                public bool IsLayout = false;
                /// <summary>
                /// 预览项的value值
                /// </summary>
                public string PreviewValue;

                /// <summary>
                /// IsLayout keeps its default of false here; callers set it after construction for
                /// layout items.
                /// </summary>
                public CPreviewParam(string key, string value)
                {
                    PreviewKey = key;
                    PreviewValue = value;
                }
            }
            public List<CPreviewParam> PreviewArray = new List<CPreviewParam>();
        }

        /// <summary>
        /// 主机下发的融合结果：条码、体积(mm)、重量(kg)
        /// </summary>
        public class FusionResult
        {
            public class CCodeInfo
            {
                public List<string> CodeList = new List<string>();

                /// <summary>
                /// Returns the same list instance rather than a copy, so changes made by the caller
                /// alter CodeList itself.
                /// </summary>
                public List<string> GetAllCodeList()
                {
                    return CodeList;
                }

                public string GetAllCodeString(string separator)
                {
                    return string.Join(separator, CodeList);
                }

                /// <summary>
                /// 每个条码加前后截取符，条码之间加中间截取符
                /// </summary>
                public string GetAllCodeString(string front, string back, string middle)
                {
                    // For example, codes "A" and "B" with front "<", back ">" and middle "," give
                    // "<A>,<B>"; an empty list gives an empty string.
                    return string.Join(middle, CodeList.Select(code => front + code + back));
                }
            }

            public class CVolumeInfo
            {
                public float Length;
                public float Width;
                public float Height;
                /// <summary>
                /// VolumeValue is stored as given and is not computed from Length, Width and Height
                /// here.
                /// </summary>
                public float VolumeValue;
            }

            public class CWeightInfo
            {
                public float WeightValue;
            }

            public CCodeInfo CodeInfo = new CCodeInfo();
            public CVolumeInfo VolumeInfo = new CVolumeInfo();
            public CWeightInfo WeightInfo = new CWeightInfo();
        }
    }
}
