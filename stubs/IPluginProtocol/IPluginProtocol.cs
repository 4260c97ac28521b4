// Stand-in for the CMGateway SDK's IPluginProtocol: the plug-in interfaces, delegates and messages
// that the host and this plug-in exchange, written from their callers in src/.
namespace IPluginProtocol
{
    public delegate int componentMsgCallback(int msgId, string msg);
    public delegate int messageCallback(string msg);
    public delegate void OutputAsyncCallback(OutputResponseMsgAsync response);
    public delegate void WindowActivedCallback();
    public delegate void ShowSaveResultDialogCallback(bool isSucess);
    public delegate void DebugInfoCallback(string msg);

    public enum OutputTypeEnum
    {
        OUTPUT_SYNC = 0,
        OUTPUT_ASYNC = 1,
    }

    public enum LanguageTypeEnum
    {
        ChineseSimple = 0,
        English = 1,
    }

    public interface IPlugin
    {
        string Name { get; }
        string Version { get; }
    }

    /// <summary>
    /// 插件基本接口：初始化、反初始化、状态界面、配置
    /// </summary>
    public interface PluginInterface
    {
        string m_strGuid { get; set; }
        LanguageTypeEnum Language { get; set; }
        int PluginInit();
        int PluginDeInit();
        string GetErrorMessage(int nErrorType);
        int SetUpdateHandle(int handle);
        int SetConfigHandle(int handle, ShowSaveResultDialogCallback showResult);
        int SetPluginConfig(string strConfig);
        string GetPluginConfig();
        int PluginDoOutput(string strMsg);
        int PluginSetCallback(messageCallback callBackFunc);
    }

    /// <summary>
    /// 同步/异步输出接口
    /// </summary>
    public interface PluginInterfaceExtend
    {
        OutputTypeEnum GetOutputType();
        OutputResponseMsgSync PluginDoOutputSync(string strMsg, bool refreshStatus);
        void PluginDoOutputAsync(string guid, string strMsg, bool refreshStatus);
        void SetOutputAsyncCallback(OutputAsyncCallback callbackFunc);
        void SetDebugInfoCallback(DebugInfoCallback callback);
    }

    /// <summary>
    /// 配置接口
    /// </summary>
    public interface PluginConfigsInterface
    {
        bool IsConfigsChanged();
        bool SaveConfigs();
        void SetActivedCallback(WindowActivedCallback func);
    }

    /// <summary>
    /// 组件消息接口
    /// </summary>
    public interface PluginInterfaceMsg
    {
        int PluginSetComponentMsgCallback(componentMsgCallback callBackFunc);
        int PluginReceiveComponentMsg(int msgId, string msg);
    }

    public class OutputMsgAsyncParams
    {
        public string Guid;
        public string Msg;
        public bool RefreshStatus;
    }

    public class OutputResponseMsgSync
    {
        public int UploadState;
        public bool ReUpload;
        public string Msg;
    }

    public class OutputResponseMsgAsync
    {
        public string Guid;
        public int UploadState;
        public bool ReUpload;
        public string Msg;
    }

    public class PluginParam
    {
        public string ParamKey;
        public string ParamValue;
    }
}
