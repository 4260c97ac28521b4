using CMGateway.Common;
using IPluginProtocol;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace YZStaticDWSPlugin
{
    public class VolumeUoloadParam
    {
        public string shopCode = "";        //网点编码
        public string shopName = "";       //网点名称
        public string opOrgCode = "";      //操作点编码
        public string opOrgName = "";      //操作点名称
        public string createUserCode = "";  //操作工号
        public string createUserName = "";  //操作中文名
        public string waybillNo = "";       //条码
        public int length;                    //长度
        public int width;                    //宽度
        public int height;                   //高度
    }

    public class WeightUoloadParam
    {
        public string shopCode = "";           //网点编码
        public string shopName = "";          //网点名称
        public string opOrgCode = "";         //操作点编码
        public string opOrgName = "";         //操作点名称
        public string createUserCode = "";    //操作工号
        public string createUserName = "";    //操作中文名
        public string waybillNo = "";          //条码
        public int weight;               //重量
    }

    public class ResJsonData
    {
        public int code;
        public string message;
        public string requestId;
        public ResBodyData body;
    }

    public class ResBodyData
    {
        public string serialNo;
        public string retCode;
        public string retMsg;
        public string retDate;
        public ResDetailBody retBody = new ResDetailBody();
    }

    public class ResDetailBody
    {
        public string flag;
        public string msg;
    }
}
