// Stand-in for the YZ (CSB) API server: an HttpListener on a loopback address that checks each
// checkVolumeDDByCsb / checkWeightDDByCsb post as YZDWSOutput signs it (access key, _api_signature,
// messageHeader sysCode and sign, api name, waybillNo), keeps the records it accepted and answers in
// the ResJsonData shape of src/DwsPlugin/YZPublicPlugin/VolWeightStruct.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace YZServer
{
    public class YZServer
    {
        private static readonly string[] API_NAMES = { "checkVolumeDDByCsb", "checkWeightDDByCsb" };
        private readonly HttpListener m_cListener = new HttpListener();
        private readonly string m_strAccessKey;
        private readonly string m_strSecretKey;
        private readonly string m_strPassword;
        private readonly string m_strSysCode;

        /// <summary>
        /// 接受的记录：接口名 - weightCheckPdaParameter
        /// </summary>
        public List<KeyValuePair<string, JObject>> Records = new List<KeyValuePair<string, JObject>>();

        public YZServer(string strUrl, string strAccessKey, string strSecretKey, string strPassword, string strSysCode)
        {
            if (!new Uri(strUrl).IsLoopback)
            {
                throw new ArgumentException("listening address must be loopback: " + strUrl);
            }
            m_cListener.Prefixes.Add(strUrl);
            m_strAccessKey = strAccessKey;
            m_strSecretKey = strSecretKey;
            m_strPassword = strPassword;
            m_strSysCode = strSysCode;
        }

        public void Start()
        {
            m_cListener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_cListener.Close();
        }

        private void Serve()
        {
            while (m_cListener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_cListener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string strBody = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                byte[] answer = Encoding.UTF8.GetBytes(Judge(context.Request.Headers, strBody));
                context.Response.ContentType = "application/json; charset=UTF-8";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// 校验一个请求，返回应答json
        /// </summary>
        public string Judge(System.Collections.Specialized.NameValueCollection headers, string strBody)
        {
            string strApiName = headers["_api_name"];
            string strError = null;
            string strParameter = "";
            try
            {
                // body: messageHeader=<json>&weightCheckPdaParameter=<json>
                const string HEADER_KEY = "messageHeader=";
                const string PARAM_KEY = "&weightCheckPdaParameter=";
                int nParamIndex = strBody.IndexOf(PARAM_KEY);
                if (!strBody.StartsWith(HEADER_KEY) || nParamIndex < 0)
                {
                    throw new FormatException("body is not messageHeader=...&weightCheckPdaParameter=...");
                }
                string strMessageHeader = strBody.Substring(HEADER_KEY.Length, nParamIndex - HEADER_KEY.Length);
                strParameter = strBody.Substring(nParamIndex + PARAM_KEY.Length);
                JObject messageHeader = JObject.Parse(strMessageHeader);
                JObject parameter = JObject.Parse(strParameter);
                string strWaybillNo = (string)parameter["waybillNo"];

                SortedDictionary<string, string> signParams = new SortedDictionary<string, string>(StringComparer.Ordinal);
                foreach (string strKey in new[] { "_api_timestamp", "_api_access_key", "_api_name", "_api_version" })
                {
                    signParams[strKey] = headers[strKey] ?? "";
                }
                signParams["messageHeader"] = strMessageHeader;
                signParams["weightCheckPdaParameter"] = strParameter;
                string strSignSrc = string.Join("&", signParams.Select(p => p.Key + "=" + p.Value));
                string strSignature = Convert.ToBase64String(new HMACSHA1(Encoding.UTF8.GetBytes(m_strSecretKey)).ComputeHash(Encoding.UTF8.GetBytes(strSignSrc)));
                string strSign = Convert.ToBase64String(Encoding.UTF8.GetBytes(Md5Hex(Md5Hex(m_strPassword + strParameter))));

                if (headers["_api_access_key"] != m_strAccessKey)
                {
                    strError = "access key unknown";
                }
                else if (headers["_api_signature"] != strSignature)
                {
                    strError = "_api_signature does not match";
                }
                else if ((string)messageHeader["sysCode"] != m_strSysCode)
                {
                    strError = "sysCode unknown";
                }
                else if ((string)messageHeader["sign"] != strSign)
                {
                    strError = "messageHeader sign does not match";
                }
                else if (!API_NAMES.Contains(strApiName))
                {
                    strError = "api name unknown";
                }
                else if (string.IsNullOrEmpty(strWaybillNo))
                {
                    strError = "waybillNo is empty";
                }
                else
                {
                    lock (Records)
                    {
                        Records.Add(new KeyValuePair<string, JObject>(strApiName, parameter));
                    }
                }
            }
            catch (Exception e)
            {
                strError = "bad request: " + e.Message;
            }

            Console.WriteLine("{0} {1} {2}: {3}", DateTime.Now.ToString("HH:mm:ss"), strApiName, strParameter, strError ?? "accepted");
            return JsonConvert.SerializeObject(new
            {
                head = new { flag = "0", code = "200", msg = "" },
                body = new
                {
                    body = new
                    {
                        responseHeader = new { resultCode = "0", resultDesc = "", sysCode = m_strSysCode },
                        retBody = new { flag = strError == null ? "0" : "1", errorCode = strError == null ? "" : "1", errorMessage = strError ?? "" },
                    },
                },
            });
        }

        private static string Md5Hex(string strSource)
        {
            byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(strSource));
            return string.Concat(hash.Select(b => b.ToString("x2")));
        }

        public static int Main(string[] args)
        {
            if (args.Length != 5)
            {
                Console.WriteLine("usage: YZServer.exe <url, e.g. http://127.0.0.1:8090/> <accessKey> <secretKey> <password> <sysCode>");
                return 1;
            }
            YZServer server = new YZServer(args[0], args[1], args[2], args[3], args[4]);
            server.Start();
            Console.WriteLine("YZ server stand-in listening on {0}; Ctrl+C stops it.", args[0]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
