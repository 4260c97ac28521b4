/*
 * Plain data shapes for the JSON exchanged with the remote weight and volume interface, handled
 * through Newtonsoft.Json in YZDWSOutput. VolumeUploadParam and WeightUploadParam are serialized
 * into the weightCheckPdaParameter request field. A reply is read as ResJsonData, whose path
 * body.body.retBody.flag decides success. Property names are used unchanged as JSON keys, so
 * renaming one changes the wire format.
 */
using System.Timers;


//体积称重插件
namespace YZStaticDWSPlugin
{
    // post消息的消息头json类
    public class headerPostMessage
    {
        public string _api_timestamp { get; set; } //调用时刻的时间戳
        public string _api_access_key { get; set; } //分配给调用方的密钥
        public string _api_signature { get; set; } //调用参数签名
        public string _api_name { get; set; } //接口名称
        public string _api_version { get; set; }  //接口版本
        public string messageHeader { get; set; }  //访问webservice需要的报文头信息
        public string weightCheckPdaParameter { get; set; }  //具体的业务数据
    }

    //http请求消息头
    public class messageHeader
    {
        public string sysCode { get; set; } 
        public string sign { get; set; } 
        public string sendDate { get; set; } 
        public string serialNo { get; set; } //流水号  每一个请求的唯一标识
    }
    // 体积消息体json类
    public class VolumeUploadParam
    {
        public string waybillNo { get; set; } //单号
        public string opOrgCode { get; set; } //分拨中心编号
        public string opOrgName { get; set; } //分拨中心名称
        public string shopCode { get; set; } //	网点编号
        public string shopName { get; set; } //	网点名称
        public string createUserCode { get; set; } //操作人工号
        public string createUserName { get; set; } //操作人名称
        public string createTime { get; set; } //推送日期(非必传)
        /// <summary>
        /// Filled by YZDWSOutput with the measured dimension converted to int and then divided by
        /// ten with truncation, so 1234 is sent as 123.
        /// </summary>
        public int length { get; set; }  //实际长度
        public int width { get; set; }  //实际宽度
        public int height { get; set; }  //实际高度
    }

    // 重量消息体json类
    public class WeightUploadParam
    {
        public string waybillNo { get; set; } //单号
        public string opOrgCode { get; set; } //分拨中心编号
        public string opOrgName { get; set; } //分拨中心名称
        public string shopCode { get; set; } //	网点编号
        public string shopName { get; set; } //	网点名称
        public string createUserCode { get; set; } //操作人工号
        public string createUserName { get; set; } //操作人名称
        public string createTime { get; set; } //推送日期(非必传)
        /// <summary>
        /// Filled from the measured weight times 1000, rounded to an int, so 1.25 is sent as 1250.
        /// </summary>
        public int weight { get; set; }  //毛重量 （单位：g）
    }

    /// <summary>
    /// 接收服务器返回的json格式
    /// </summary>
    //一、返回的第二级
    public class ResponseHeader
    {
        public string resultCode { get; set; }  //返回结果代码
        public string resultDesc { get; set; }  //返回的错误代码或其他描述信息
        public string sysCode { get; set; } //系统标识

    }

    //二、返回的第三级
    public class RetBody
    {
        public string errorCode { get; set; }
        public string errorMessage { get; set; }
        /// <summary>
        /// YZDWSOutput treats only the string "0" as success; any other value, including null,
        /// marks the upload as failed.
        /// </summary>
        public string flag { get; set; }//验证逻辑处理结果

    }

    //三、以接口为单位
    public class Responses
    {
        public ResponseHeader responseHeader { get; set; }
        public RetBody retBody { get; set; }  //返回的业务数据

    }

    //四、根层为全部接口
    public class BODY
    {
        /// <summary>
        /// Replies nest two levels named body, so the read path is body.body.retBody; a missing
        /// level makes the result check throw.
        /// </summary>
        public Responses body { get; set; }
    }


    /// <summary>
    /// 返回json最外层 head层
    /// </summary>
    public class HEAD
    {
        public string flag { get; set; }
        public string code { get; set; }
        public string msg { get; set; }
    }

    /// <summary>
    /// 返回json数据总类
    /// </summary>
    public class ResJsonData
    {
        public BODY body { get; set; }//body和head平级，不包含
        public HEAD head { get; set; }
    }

}
