// Stand-in for the CMGateway SDK's CMGateway.Common: logging, the plug-in's config and description
// files, the user32 window calls, the JSON helper and the DWS service's config call, written from
// their callers in src/.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using IPluginProtocol;
using log4net;
using Newtonsoft.Json.Linq;

namespace CMGateway.Common
{
    public class logger
    {
        public ILog log(string strName)
        {
            return LogManager.GetLogger(typeof(logger).Assembly, strName);
        }
    }

    public class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string strPropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(strPropertyName));
        }
    }

    public class PluginConfig
    {
        public List<PluginParam> PluginParams = new List<PluginParam>();
    }

    public class PluginInfo
    {
        public string PluginName = "";
        public string PluginNameEn = "";
        public string PluginType = "";
        public string PluginGuid = "";
        public bool PluginEnable;
        public PluginConfig PlguinConfig = new PluginConfig();
    }

    /// <summary>
    /// 插件配置文件：读写PluginInfo
    /// </summary>
    public class PluginInfoConfig
    {
        private static readonly XmlSerializer m_cSerializer = new XmlSerializer(typeof(PluginInfo));
        private PluginInfo m_cPluginInfo = new PluginInfo();

        public PluginInfoConfig()
        {
        }

        public PluginInfoConfig(string strPath)
        {
            using (StreamReader reader = new StreamReader(strPath))
            {
                m_cPluginInfo = (PluginInfo)m_cSerializer.Deserialize(reader);
            }
        }

        public PluginInfo CopyToPluginInfo()
        {
            StringWriter writer = new StringWriter();
            m_cSerializer.Serialize(writer, m_cPluginInfo);
            return (PluginInfo)m_cSerializer.Deserialize(new StringReader(writer.ToString()));
        }

        public void LoadParamsByPluginInfo(PluginInfo cPluginInfo)
        {
            m_cPluginInfo = cPluginInfo;
        }

        public void DoSaveTofile(string strPath)
        {
            using (StreamWriter writer = new StreamWriter(strPath))
            {
                m_cSerializer.Serialize(writer, m_cPluginInfo);
            }
        }
    }

    /// <summary>
    /// 插件描述文件(.bin, XML)：NameCh, NameEn, PluginType, SerialNum
    /// </summary>
    public class PluginDescriptionConfig
    {
        public XmlNode m_xnConfigNameCh;
        public XmlNode m_xnConfigNameEn;
        public XmlNode m_xnConfigPluginType;
        public XmlNode m_xnConfigSerialNum;

        public int LoadPluginDesConfig(string strModuleName, string strPath)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(strPath);
                XmlNode root = doc.DocumentElement;
                m_xnConfigNameCh = root.SelectSingleNode("NameCh");
                m_xnConfigNameEn = root.SelectSingleNode("NameEn");
                m_xnConfigPluginType = root.SelectSingleNode("PluginType");
                m_xnConfigSerialNum = root.SelectSingleNode("SerialNum");
                if (m_xnConfigNameCh == null || m_xnConfigNameEn == null || m_xnConfigPluginType == null || m_xnConfigSerialNum == null)
                {
                    return -1;
                }
                return 0;
            }
            catch (Exception e)
            {
                new logger().log(strModuleName).Error(e.Message);
                return -1;
            }
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LPRect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    public static class Win32Utils
    {
        private const int GWL_STYLE = -16;
        private const int WS_CAPTION = 0x00C00000;
        private const int WS_THICKFRAME = 0x00040000;

        [DllImport("user32.dll")]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll")]
        public static extern bool MoveWindow(IntPtr hWnd, int x, int y, int nWidth, int nHeight, bool bRepaint);

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, ref LPRect rect);

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public static void SetWindowNoBorder(IntPtr hWnd)
        {
            SetWindowLong(hWnd, GWL_STYLE, GetWindowLong(hWnd, GWL_STYLE) & ~(WS_CAPTION | WS_THICKFRAME));
        }
    }

    public static class JsonClass
    {
        public static T GetPluginpar<T>(JObject plugin, string strKey)
        {
            return plugin[strKey].ToObject<T>();
        }
    }
}

namespace CMGateway.Common.WinService
{
    /// <summary>
    /// DWS服务的插件配置：读环境变量 CMGATEWAY_PLUGIN_CONFIG 指向的JSON文件
    /// </summary>
    public class WCFInvokePlugin
    {
        public const string ConfigFileVariable = "CMGATEWAY_PLUGIN_CONFIG";

        public object configinfo(ref bool flag)
        {
            try
            {
                flag = true;
                return File.ReadAllText(Environment.GetEnvironmentVariable(ConfigFileVariable));
            }
            catch (Exception e)
            {
                new logger().log("CMGateway.Common").Error(e.Message);
                flag = false;
                return "";
            }
        }
    }
}
