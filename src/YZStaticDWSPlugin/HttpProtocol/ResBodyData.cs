/*
 * Public-field containers for a reply: serial number, return code, message and date, plus a nested
 * flag and message body.
 */
using CMGateway.Common;
using IPluginProtocol;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace YZStaticDWSPlugin
{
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
