/*
 * Sends one UTF-8, form-encoded POST carrying five API headers and returns the response body as
 * text, or an empty string after logging when any step fails.
 */
using CMGateway.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace YZStaticDWSPlugin
{
    public class HttpOutput
    {
        static readonly string DefaultUserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";
        /// <summary>
        /// dicUploadParams must contain all five _api_* keys; a missing key throws
        /// KeyNotFoundException, which ends in the catch and an empty result. nTimeOut is in
        /// milliseconds, the unit HttpWebRequest.Timeout uses.
        /// </summary>
        public string DoPost(Dictionary<string, string> dicUploadParams, string strBody, string strUrl, int nTimeOut)
        {
            string strResult = "";

            try
            {
                GC.Collect();
                HttpWebRequest req = null;
                HttpWebResponse rsp = null;

                req = (HttpWebRequest)WebRequest.Create(strUrl);
                req.Method = "POST";
                req.UserAgent = DefaultUserAgent;
                // No keep-alive and no proxy, so each call opens its own direct connection.
                req.KeepAlive = false;
                req.Proxy = null;
                req.Timeout = nTimeOut;
                req.Headers["_api_timestamp"] = dicUploadParams["_api_timestamp"];
                req.Headers["_api_name"] = dicUploadParams["_api_name"];
                req.Headers["_api_signature"] = dicUploadParams["_api_signature"];
                req.Headers["_api_version"] = dicUploadParams["_api_version"];
                req.Headers["_api_access_key"] = dicUploadParams["_api_access_key"];
                req.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
                SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").Info(("[send]: " + strBody));

                System.Text.UTF8Encoding enc = new System.Text.UTF8Encoding();
                byte[] payload = enc.GetBytes(strBody);
                // The length is the encoded byte count, which differs from the character count
                // once the body has multi-byte characters.
                req.ContentLength = payload.Length;
                Stream s = req.GetRequestStream();
                s.Write(payload, 0, payload.Length);
                // GetResponse throws WebException on error status codes and timeouts, so those
                // cases also end in the catch and return "".
                rsp = (HttpWebResponse)req.GetResponse();

                Stream backstream = rsp.GetResponseStream();
                // The reply is decoded as UTF-8 whatever charset the server declares.
                StreamReader reader = new StreamReader(backstream, enc);
                string strResponseValue = reader.ReadToEnd();   //获得返回报文
                SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").Info(("[recv]: " + strResponseValue));

                //释放资源
                req.Abort();
                rsp.Close();
                s.Close();
                s.Dispose();
                reader.Close();
                reader.Dispose();
                backstream.Close();
                backstream.Dispose();
                strResult = strResponseValue;
            }
            catch (System.Exception ex)
            {
                // Only the message is logged; the caller just sees the empty string.
                SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").Error(ex.Message);
            }
            return strResult;
        }
    }
}
