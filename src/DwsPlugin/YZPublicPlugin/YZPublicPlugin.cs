using IPluginProtocol;
using System;
using System.Linq;
using System.Timers;
using System.Windows.Controls;
using System.Windows;
using CMGateway.Common;
using MCSPackageType;
using Newtonsoft.Json.Linq;

//体积称重插件
namespace YZStaticDWSPlugin
{
    #region GateWayJson
    public class ParamModel
    {
        public String HttpUrl { get; set; }//DWS服务器地址
        public String OpOrgCode { get; set; }//分拨中心编号
        public String OpOrgName { get; set; }//分拨中心名
        public String ScanOrgCode { get; set; }//扫描点编号
        public String ScanOrgName { get; set; }//扫描点名称
        public String ShopCode { get; set; }//网点编号  
        public String ShopName { get; set; }//网点名称
        public String SysCode { get; set; }//系统编号
        public String UserCode { get; set; }//操作员编号
        public String UserName { get; set; }//操作员姓名
        public String Password { get; set; }//Http密码
        public String ScanAK { get; set; }//Http密钥
        public String ScanSK { get; set; }//Http密钥

        public Boolean VolumeUploadEnable { get; set; }//是否开启体积推送 0不推送 1推送
        public Boolean WeightUploadEnable { get; set; }//是否开启称重推送0不推送 1推送
    }
    #endregion

    public partial class UILogic : IPlugin
    {
        ParamModel paramModel = new ParamModel();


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
            m_ObjYZHttpOutput.InitOutput(paramModel);
            CMGateway.Common.SingleInstance<IPluginProtocol.logger>.GetInstance().log("CMGatewayYZPlugin").Debug("INITOUTPUT");
        }
        /// <summary>
        /// 更新参数
        /// </summary>
        /// <returns></returns>
        public int UpdateParams()
        {
            GetConfigParam();
            m_ObjYZHttpOutput.UpdateParams(paramModel);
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

            JObject plugin = JObject.Parse(pluginconfigdata.ToString());
            paramModel = JsonClass.GetPluginpar<ParamModel>(plugin, "param");

            JArray jArray1 = (JArray)plugin["param"]["OpTypeSetting"];
            int nOpType1 = int.Parse(jArray1.First(p => p["OpType"].ToString() == "体积").Values(2).First().Value<string>());
            int nOpType2 = int.Parse(jArray1.First(p => p["OpType"].ToString() == "称重").Values(2).First().Value<string>());
            paramModel.VolumeUploadEnable = (nOpType1 == 1 ? true : false);
            paramModel.WeightUploadEnable = (nOpType2 == 1 ? true : false);

            return true;
        }
        #endregion

    }
}
