/*
 * Pushes fused dimension and weight results to an HTTP endpoint, with one signed request per
 * enabled measurement type. The plugin calls InitOutput once and calls UpdateParams when
 * configuration changes; UpdateParams copies site and operator fields into two reusable upload
 * bodies. PostResultMsg then converts the measured values and calls DoPostVolMsg, DoPostWeightMsg
 * or both. Each of those fills its body under m_oParamLock, serializes it, wraps it in a
 * messageHeader built by CreateQueryHeader, signs the sorted field set with HMAC-SHA1 and posts
 * it. A reply counts as success only when its nested flag is "0", and failures are logged and
 * returned as HTTP_SEND_ERROR rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CMGateway.Common;
using IPluginProtocol;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace YZStaticDWSPlugin
{
    //HTTP推送类型
    enum HTTP_OUTPUT
    {
        HTTP_OK = 0, //发送成功
        HTTP_SEND_ERROR = (-1), //发送错误
    };
    //体积单位
    enum VOLUME_UNIT
    {
        VOLUME_MM = 0,
        VOLUME_CM = 1,
    };
    //重量单位
    enum WEIGHT_UNIT
    {
        WEIGHT_KG = 0, //单位：KG
        WEIGHT_G = 1, //单位：克
    }
    //条码拆分类型
    enum CodeSplitType
    {
        CODE_SPLIT_MIDDLE = 0, //条码之间加中间截取符
        CODE_SPLIT_FRONT_BACK = 1, //每个条码加前后截取符
    }
    public class YZDWSOutput
    {
        /// <summary>
        /// Created in InitOutput; a post made before that throws inside the try and returns
        /// HTTP_SEND_ERROR.
        /// </summary>
        private HttpOutput m_cHttpOut;//HttpOutput对象
        private ParamModel m_cBussinessParam = new ParamModel();

        /// <summary>
        /// Reused for every volume upload: UpdateParams writes the site and operator fields and
        /// DoPostVolMsg writes the waybill and dimensions, both under m_oParamLock.
        /// </summary>
        private VolumeUploadParam m_cVolUploadParams = new VolumeUploadParam();

        private WeightUploadParam m_cWeightUploadParams = new WeightUploadParam();

        private readonly string API_VERSION = "1.0.0";
        private readonly string API_NAME_VOLUME = "checkVolumeDDByCsb";
        private readonly string API_NAME_WEIGHT = "checkWeightDDByCsb";

        /// <summary>
        /// Guards both upload objects so that a parameter update cannot interleave with a post that
        /// is filling and serializing the same object.
        /// </summary>
        private Object m_oParamLock = new Object();


        public YZDWSOutput()
        {

        }
        //初始化
        public void InitOutput(ParamModel oModel)
        {
            // Parameters are applied before the client is created, and a second call keeps the
            // existing HttpOutput.
            UpdateParams(oModel);

            if (m_cHttpOut == null)
            {
                m_cHttpOut = new HttpOutput();
            }
        }
        //更新参数
        public void UpdateParams(ParamModel oModel)
        {
            // The settings object is stored as given, so the enable flags, keys, URL and system
            // code read later come from this instance.
            m_cBussinessParam = oModel;

            lock (m_oParamLock)
            {
                m_cVolUploadParams.opOrgCode = oModel.OpOrgCode;
                m_cVolUploadParams.opOrgName = oModel.OpOrgName;
                m_cVolUploadParams.shopCode = oModel.ShopCode;
                m_cVolUploadParams.shopName = oModel.ShopName;
                m_cVolUploadParams.createUserCode = oModel.UserCode;
                m_cVolUploadParams.createUserName = oModel.UserName;

                m_cWeightUploadParams.opOrgCode = oModel.OpOrgCode;
                m_cWeightUploadParams.opOrgName = oModel.OpOrgName;
                m_cWeightUploadParams.shopCode = oModel.ShopCode;
                m_cWeightUploadParams.shopName = oModel.ShopName;
                m_cWeightUploadParams.createUserCode = oModel.UserCode;
                m_cWeightUploadParams.createUserName = oModel.UserName;
            }
        }
        //推送结果信息至客户服务器
        public int PostResultMsg(ProtocolStruct.FusionResult tInfo)
        {
            SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").Info("Begin Output!");
            int nRet = (int)HTTP_OUTPUT.HTTP_OK;
            try
            {
                string strCode = tInfo.CodeInfo.GetAllCodeString(",");
                // Each dimension is converted to int and then divided by ten with integer
                // truncation, so 1234 becomes 123.
                int nLength = System.Convert.ToInt32(tInfo.VolumeInfo.Length) / 10;
                int nWidth = System.Convert.ToInt32(tInfo.VolumeInfo.Width) / 10;
                int nHeight = System.Convert.ToInt32(tInfo.VolumeInfo.Height) / 10;
                // Weight is scaled by 1000 before conversion, which rounds to the nearest int, so
                // 1.25 becomes 1250 to match the gram field.
                int nWeight = System.Convert.ToInt32(tInfo.WeightInfo.WeightValue * 1000);
                if (m_cBussinessParam.VolumeUploadEnable)
                {
                    nRet = DoPostVolMsg(strCode, nLength, nWidth, nHeight);
                }
                // When both uploads are enabled, the weight call still runs after a failed volume
                // call and its code is the one returned; with neither enabled the result stays
                // HTTP_OK.
                if (m_cBussinessParam.WeightUploadEnable)
                {
                    nRet = DoPostWeightMsg(strCode, nWeight);
                }
            }
            catch (Exception e)
            {
                //日志
                nRet = (int)HTTP_OUTPUT.HTTP_SEND_ERROR;
                SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").Error("PostResultMsg Error:" + e.ToString());
            }
            return nRet;
        }
        //推送体积数据
        private int DoPostVolMsg(string strCode, int nLength, int nWidth, int nHeight)
        {
            int nRetVol = (int)HTTP_OUTPUT.HTTP_OK;
            try
            {
                //1.拼装请求消息体json
                string strPostBody = "";
                lock (m_oParamLock)
                {
                    // Only the waybill and dimensions change per call; the site and operator
                    // fields stay as UpdateParams last set them.
                    m_cVolUploadParams.waybillNo = strCode;
                    m_cVolUploadParams.length = nLength;
                    m_cVolUploadParams.width = nWidth;
                    m_cVolUploadParams.height = nHeight;

                    // Serialization stays inside the lock so the JSON cannot mix values from two
                    // concurrent posts.
                    strPostBody = Newtonsoft.Json.JsonConvert.SerializeObject(m_cVolUploadParams);
                }

                Dictionary<string, string> headDic = new Dictionary<string, string>();
                // These six entries are what CreateOrgSignStr signs; _api_signature is added
                // afterwards, so it is never part of its own signed text.
                headDic["_api_timestamp"] = Get13TimeStamps(DateTime.Now).ToString();
                headDic["_api_access_key"] = m_cBussinessParam.ScanAK;
                headDic["_api_name"] = API_NAME_VOLUME;
                headDic["_api_version"] = API_VERSION;
                headDic["weightCheckPdaParameter"] = strPostBody;
                // messageHeader carries its own sign, computed from the password and the exact
                // body string above, so it must be built from the final strPostBody.
                headDic["messageHeader"] = CreateQueryHeader(strPostBody, m_cBussinessParam.Password, m_cBussinessParam.SysCode);

                string strSignSrc = CreateOrgSignStr(headDic);
                string strSigned = Security_HMAC_SHA1(strSignSrc, m_cBussinessParam.ScanSK);
                SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").Info("签名：" + strSigned);
                headDic["_api_signature"] = strSigned;

                // The body repeats the two business fields as name=value pairs joined by an
                // ampersand, with the JSON values inserted as they are.
                string sendBody = "messageHeader=" + headDic["messageHeader"] + "&weightCheckPdaParameter=" + headDic["weightCheckPdaParameter"];
                //2.调用http客户端发送消息体
                string ret = m_cHttpOut.DoPost(headDic, sendBody, m_cBussinessParam.HttpUrl, 500);
                if (string.IsNullOrEmpty(ret))
                {
                    nRetVol = (int)HTTP_OUTPUT.HTTP_SEND_ERROR;
                    return nRetVol;
                }


                //3.解析返回的内容
                ResJsonData oResParams = Newtonsoft.Json.JsonConvert.DeserializeObject<ResJsonData>(ret);
                // A reply missing any level of body.body.retBody throws here, and the catch below
                // turns that into HTTP_SEND_ERROR.
                if (oResParams.body.body.retBody.flag != "0")
                {
                    nRetVol = (int)HTTP_OUTPUT.HTTP_SEND_ERROR;
                }

            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").Error(e.Message);
                nRetVol = (int)HTTP_OUTPUT.HTTP_SEND_ERROR;
            }

            return nRetVol;
        }

        //推送重量数据
        private int DoPostWeightMsg(string strCode, int nWeight)
        {
            int nRetWeight = (int)HTTP_OUTPUT.HTTP_OK;
            try
            {
                //1.拼装请求消息体json
                string strPostBody = "";
                lock (m_oParamLock)
                {
                    // Same sequence as DoPostVolMsg, differing only in the upload object, the
                    // grams value and the API name.
                    m_cWeightUploadParams.waybillNo = strCode;
                    m_cWeightUploadParams.weight = nWeight;

                    strPostBody = Newtonsoft.Json.JsonConvert.SerializeObject(m_cWeightUploadParams);
                }


                Dictionary<string, string> headDic = new Dictionary<string, string>();
                headDic["_api_timestamp"] = Get13TimeStamps(DateTime.Now).ToString();
                headDic["_api_access_key"] = m_cBussinessParam.ScanAK;
                headDic["_api_name"] = API_NAME_WEIGHT;
                headDic["_api_version"] = API_VERSION;
                headDic["weightCheckPdaParameter"] = strPostBody;
                headDic["messageHeader"] = CreateQueryHeader(strPostBody, m_cBussinessParam.Password, m_cBussinessParam.SysCode);

                string strSignSrc = CreateOrgSignStr(headDic);
                string strSigned = Security_HMAC_SHA1(strSignSrc, m_cBussinessParam.ScanSK);
                SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").Info("签名：" + strSigned);
                headDic["_api_signature"] = strSigned;

                string sendBody = "messageHeader=" + headDic["messageHeader"] + "&weightCheckPdaParameter=" + headDic["weightCheckPdaParameter"];
                //2.调用http客户端发送消息体
                string ret = m_cHttpOut.DoPost(headDic, sendBody, m_cBussinessParam.HttpUrl, 500);
                if (string.IsNullOrEmpty(ret))
                {
                    nRetWeight = (int)HTTP_OUTPUT.HTTP_SEND_ERROR;
                    return nRetWeight;
                }


                //3.解析返回的内容
                ResJsonData oResParams = Newtonsoft.Json.JsonConvert.DeserializeObject<ResJsonData>(ret);
                if (oResParams.body.body.retBody.flag != "0")
                {
                    nRetWeight = (int)HTTP_OUTPUT.HTTP_SEND_ERROR;
                }

            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").Error(e.Message);
                nRetWeight = (int)HTTP_OUTPUT.HTTP_SEND_ERROR;
            }

            return nRetWeight;
        }
        //获取13位时间戳
        private long Get13TimeStamps(DateTime dtParamTime)
        {
            // Milliseconds since the Unix epoch in UTC, which is 13 digits for present-day times;
            // the unspecified kind of the epoch value does not affect the subtraction.
            return (long)(dtParamTime.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalMilliseconds;
        }

        //生成请求头
        private string CreateQueryHeader(string strQueryBody, string strHttpPassword, string strSyscode)
        {
            Dictionary<string, string> headMap = new Dictionary<string, string>();
            string strReturnMsg = string.Empty;
            try
            {
                // The password is prefixed to the body and hashed with MD5, the 32-character
                // lowercase hex result is hashed again, and that hex text is Base64-encoded into a
                // 44-character sign.
                string strSign = strHttpPassword + strQueryBody;
                strSign = Security_MD5(strSign);
                strSign = Security_MD5(strSign);
                strSign = Encode_Base64(strSign);
                headMap["sysCode"] = strSyscode;
                headMap["sign"] = strSign;
                headMap["serialNo"] = Guid.NewGuid().ToString();
                // serialNo is a fresh GUID for each request, and sendDate is local time in
                // yyyy-MM-dd HH:mm:ss.
                headMap["sendDate"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                //不转义
                strReturnMsg = Newtonsoft.Json.JsonConvert.SerializeObject(headMap, new Newtonsoft.Json.JsonSerializerSettings { StringEscapeHandling = Newtonsoft.Json.StringEscapeHandling.Default });
                return strReturnMsg;

            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").Error(e.Message);

                // An empty string returned here is used as the messageHeader value and is still
                // posted.
                return "";
            }
        }

        //MD5
        private string Security_MD5(string strOrgString)
        {
            string strEncrypt = "";

            MD5 md5hash = MD5.Create();
            byte[] bEncrypt = md5hash.ComputeHash(Encoding.UTF8.GetBytes(strOrgString));
            for (int i = 0; i < bEncrypt.Length; i++)
            {
                // Each byte becomes two lowercase hex digits, giving 32 characters for the 16-byte
                // digest.
                strEncrypt += bEncrypt[i].ToString("x2");
            }
            return strEncrypt;
        }

        //base64编码
        private string Encode_Base64(string strOrgString)
        {
            string strEncode = "";
            byte[] bytes = Encoding.UTF8.GetBytes(strOrgString);
            strEncode = Convert.ToBase64String(bytes);
            return strEncode;
        }

        //生成待签名字符串
        private string CreateOrgSignStr(Dictionary<string, string> dicParams)
        {
            // Keys are sorted with the default string comparer and rebuilt into a dictionary, and
            // the loop below relies on its enumeration following that sorted insertion order. For
            // the request above, this puts the four _api_ keys first, then messageHeader, then
            // weightCheckPdaParameter.
            dicParams = dicParams.OrderBy(o => o.Key).ToDictionary(o => o.Key, p => p.Value.ToString());

            string strParams = String.Empty;
            try
            {
                foreach (var item in dicParams)
                {
                    // Values are joined raw without URL encoding, so a=1 and b=2 give a=1&b=2 once
                    // the trailing ampersand is trimmed; an empty dictionary yields an empty
                    // string.
                    strParams += item.Key + "=" + item.Value;
                    strParams += "&";

                }
                strParams = strParams.TrimEnd('&');
                return strParams;
            }

            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").Error(e.Message);

                return "";
            }

        }

        //HMAC_SHA1加密
        private string Security_HMAC_SHA1(string strOrgString, string strKey)
        {
            try
            {
                // Key and text are both UTF-8 encoded, and the 20-byte HMAC-SHA1 digest is
                // returned as 28 Base64 characters. If hashing throws, for example on a null key,
                // an empty string is returned instead.
                HMACSHA1 hmacsha1 = new HMACSHA1(Encoding.UTF8.GetBytes(strKey));
                byte[] textBytes = Encoding.UTF8.GetBytes(strOrgString);
                byte[] hashBytes = hmacsha1.ComputeHash(textBytes);
                return Convert.ToBase64String(hashBytes);
            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").Error(e.Message);

                return "";
            }

        }
    }
}
