/*
 * IPlugin implementation that loads its settings from the gateway configuration and hands them to
 * a YZDWSOutput instance. initOutput and UpdateParams both reread the configuration through
 * GetConfigParam first, then pass the newly built paramModel to InitOutput or UpdateParams
 * respectively.
 */
using IPluginProtocol;
using System;
using System.Linq;
using System.Timers;
using System.Windows.Controls;
using System.Windows;
using CMGateway.Common;
using Newtonsoft.Json.Linq;

//体积称重插件
namespace YZStaticDWSPlugin
{
    public partial class UILogic : IPlugin
    {
        ParamModel paramModel = new ParamModel();
        YZDWSOutput m_cYZDWSOutput = new YZDWSOutput();


        #region 接口方法

        public string Name
        {
            get
            {
                return "";
            }
        }

        public string Version
        {
            get
            {
                return "";
            }
        }
        #endregion


        #region 私有函数

        public void initOutput()
        {
            GetConfigParam();
            m_cYZDWSOutput.InitOutput(paramModel);
            SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").Debug("INITOUTPUT");
        }
        /// <summary>
        /// 更新参数
        /// </summary>
        /// <returns></returns>
        public int UpdateParams()
        {
            // Returns 0 whenever it returns; a configuration error throws out of GetConfigParam
            // instead.
            GetConfigParam();
            m_cYZDWSOutput.UpdateParams(paramModel);
            return 0;
        }
        /// <summary>
        /// 获取plugin配置文件参数
        /// </summary>
        /// <returns></returns>
        public bool GetConfigParam()
        {
            bool flag = true;
            Object pluginconfigdata = SingleInstance<CMGateway.Common.WinService.WCFInvokePlugin>.GetInstance().configinfo(ref flag);

            // The configuration object is parsed from its string form, and paramModel is replaced
            // with a new instance read from the param node rather than updated in place.
            JObject plugin = JObject.Parse(pluginconfigdata.ToString());
            paramModel = JsonClass.GetPluginpar<ParamModel>(plugin, "param");

            JArray jArrayOpType = (JArray)plugin["param"]["OpTypeSetting"];
            // Each switch is the third value, by position, of the first OpTypeSetting entry whose
            // OpType matches; "1" enables the upload and any other number disables it. A missing
            // entry or a non-numeric value throws, and nothing here catches it.
            int nVolumeUpload = int.Parse(jArrayOpType.First(p => p["OpType"].ToString() == "体积").Values().ElementAt(2).Value<string>());
            int nWeightUpload = int.Parse(jArrayOpType.First(p => p["OpType"].ToString() == "称重").Values().ElementAt(2).Value<string>());
            paramModel.VolumeUploadEnable = nVolumeUpload == 1;
            paramModel.WeightUploadEnable = nWeightUpload == 1;

            return true;
        }
        #endregion

    }
}
