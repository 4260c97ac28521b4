/*
 * Bridges a gateway host to an HTTP uploader: it loads and saves plugin parameters in an XML file
 * beside the assembly, hosts the config and status windows, and sends result messages through a
 * YZDWSOutput object. PluginInit must run first, because it loads the config, starts the worker
 * thread and creates the output object that both upload paths use. The sync path deserializes a
 * JSON result, waits the configured delay, posts it and updates the status preview. The async path
 * only queues the message under a guid in a capped dictionary; a background thread takes one entry
 * every 20 ms, runs it through the sync path and reports the outcome through the registered
 * callback. _bussinessParam is the shared parameter model that config loading, SetConfigHandle and
 * SaveConfigs read and write, and SetParams copies it into cached fields used at upload time.
 */
using CMGateway.Common;
using IPluginProtocol;
using log4net;
using log4net.Config;
using Newtonsoft.Json;
using static YZStaticDWSPlugin.ProtocolStruct;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace YZStaticDWSPlugin
{
    public class HttpProtocol : PluginInterface, PluginInterfaceExtend, PluginConfigsInterface, PluginInterfaceMsg
    {
        /// <summary>
        /// Logger name for every log call here except the rethrow path in PluginParams2ParamModel,
        /// which logs under a different name.
        /// </summary>
        private const string LogName = "CMGatewayYZPlugin";
        /// <summary>
        /// Upper bound on pending async messages; PluginDoOutputAsync drops any message, with a
        /// warning, that arrives while 10000 are already queued.
        /// </summary>
        private const int _maxCountMsg = 10000;
        /// <summary>
        /// Full path of the config file, set by AutoloadConfig and reused when PluginDeInit and
        /// SaveConfigs write the file back.
        /// </summary>
        private string m_strConfigXml = "";
        /// <summary>
        /// Static, so all instances of this class share one lock even though each has its own
        /// queue; it guards _queueOutput between PluginDoOutputAsync callers and the worker thread.
        /// </summary>
        private static object _lockAsync = new object();
        /// <summary>
        /// Reader and writer for the XML config; it stays null until AutoloadConfig runs, which is
        /// why the save paths check it.
        /// </summary>
        private PluginInfoConfig m_cPluginConfig = null;
        public PluginInfo m_cPluginInfo = new PluginInfo();
        private componentMsgCallback m_fComMsgCallback = null; 
        /// <summary>
        /// Pending async messages keyed by caller guid; the key also rejects a second enqueue of
        /// the same guid while the first is still waiting.
        /// </summary>
        private Dictionary<string, OutputMsgAsyncParams> _queueOutput = new Dictionary<string, OutputMsgAsyncParams>();
        /// <summary>
        /// Not reassigned anywhere in this class, so InitThread always starts the worker and
        /// GetOutputType always reports async.
        /// </summary>
        private OutputTypeEnum _outputType = OutputTypeEnum.OUTPUT_ASYNC;
        private OutputAsyncCallback _outputAsyncCallback = null;
        /// <summary>
        /// Stop flag read by the worker loop and PluginDoOutputAsync; PluginInit clears it and
        /// PluginDeInit sets it.
        /// </summary>
        private bool _exit = false;
        private Thread m_ThreadAsyUpload = null;

        private ShowStatusWindow _showStatusWindow = null;
        private ConfigWindow _configWindow = null;
        /// <summary>
        /// Compared with the incoming handle in SetConfigHandle to decide whether the existing
        /// config window must be closed first.
        /// </summary>
        private int _configWindowHandle = 0;
        /// <summary>
        /// Kept so that a config window created later in SetConfigHandle still receives a callback
        /// registered earlier through SetActivedCallback.
        /// </summary>
        private WindowActivedCallback _configActivedCallback = null;

        //配置参数
        private int _splitType = 0;
        /// <summary>
        /// Cached copies of BussinessParam filled by SetParams; the unit fields select the
        /// conversions in UnitTurn.
        /// </summary>
        private int _volumeUnit = 0;
        private int _weightUnit = 0;
        /// <summary>
        /// Millisecond pause before each upload; it stays 0 (no pause) until SetParams runs from
        /// SetPluginConfig or SaveConfigs, because PluginInit does not call it.
        /// </summary>
        private int _delayTime = 0;
        
        //数据模板
        private string _dataTemplate = "";
        //自定义分割符
        private string _frontDelimiter = "";
        /// <summary>
        /// The front and back delimiters wrap codes or the no-read text unless the split type is
        /// middle, in which case only the middle delimiter joins codes.
        /// </summary>
        private string _backDelimiter = "";
        private string _middleDelimiter = "";
        /// <summary>
        /// Text emitted in place of a code when the result carries none.
        /// </summary>
        private string _customNoread = "";

        /// <summary>
        /// Template and binary-wildcard expansion used by the formatting helpers.
        /// </summary>
        private DataFormat _dataFormat = new DataFormat();
        /// <summary>
        /// 配置文件状态
        /// </summary>
        public enum ConfigFileStatus
        {
            //表示存在
            ALREADY_EXIST = 1,
            //表示不存在新创建
            NOT_FIND = 2,
            //错误格式目录
            ERROR = -1,
        }
        //业务参数
        private ParamModel _bussinessParam = new ParamModel();

        /// <summary>
        /// Created once by PluginInit and kept across re-inits; upload calls made before PluginInit
        /// hit a null reference, which the callers' catch blocks turn into a failure result.
        /// </summary>
        private YZDWSOutput m_cYZDWSOutput = null;

        /// <summary>
        /// Copied from PluginInfo.PluginGuid at the end of AutoloadConfig.
        /// </summary>
        public string m_strGuid { get; set; }

        /// <summary>
        /// Passed to the status window when SetUpdateHandle creates it.
        /// </summary>
        public LanguageTypeEnum Language { get; set; }

        /// <summary>
        /// 加载配置文件，如果配置文件不存在则加载默认参数并生成配置文件
        /// </summary>
        /// <returns>ConfigFileStatus</returns>
        public ConfigFileStatus AutoloadConfig()
        {
            # region 插件参数配置信息加载
            
            // GetCurrentPath drops the extension, so for an assembly at C:\p\Abc.dll the file is
            // C:\p\AbcConfig.xml, with no separator between the module name and Config.xml.
            m_strConfigXml = GetCurrentPath() + "Config.xml";
            // Both branches below overwrite this value, so the method never returns ERROR;
            // failures surface as exceptions instead.
            ConfigFileStatus cfgStatus = ConfigFileStatus.ERROR;
            if (File.Exists(m_strConfigXml))
            {
                // Existing file: read it, copy it into m_cPluginInfo and push the stored key/value
                // pairs into _bussinessParam; a parse failure there is rethrown to the caller.
                m_cPluginConfig = new PluginInfoConfig(m_strConfigXml);
                m_cPluginInfo = m_cPluginConfig.CopyToPluginInfo();
                cfgStatus = ConfigFileStatus.ALREADY_EXIST;

                //初始化参数对象
                PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref _bussinessParam);

            }
            else
            {
                // Missing file: save a default one and report NOT_FIND, which makes InitConfig
                // write the current ParamModel values into it.
                m_cPluginConfig = new PluginInfoConfig();
                m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                cfgStatus = ConfigFileStatus.NOT_FIND;
            }
            #endregion
            // Uses the same extension-stripped stem, so C:\p\Abc.dll gives C:\p\Abc.bin for the
            // description file.
            string strBinPath = GetCurrentPath() + ".bin";
            // The description file, loaded with the name from GetModuleName, supplies the display
            // names, type and guid; on a nonzero load result those PluginInfo fields keep what the
            // config file gave.
            PluginDescriptionConfig pluginDesConfig = new PluginDescriptionConfig();

            //加载插件描述文件
            if (pluginDesConfig.LoadPluginDesConfig(GetModuleName(), strBinPath) == 0)
            {
                m_cPluginInfo.PluginName = pluginDesConfig.m_xnConfigNameCh.InnerText;
                m_cPluginInfo.PluginNameEn = pluginDesConfig.m_xnConfigNameEn.InnerText;
                m_cPluginInfo.PluginType = pluginDesConfig.m_xnConfigPluginType.InnerText;
                m_cPluginInfo.PluginGuid = pluginDesConfig.m_xnConfigSerialNum.InnerText;
            }
            // Runs whether or not the description file loaded.
            m_strGuid = m_cPluginInfo.PluginGuid;

            return cfgStatus;
        }

        /// <summary>
        /// Returns the assembly path up to but not including its last dot; for example,
        /// C:\p\Abc.dll becomes C:\p\Abc.
        /// </summary>
        private string GetCurrentPath()
        {
            string strPath = Assembly.GetExecutingAssembly().Location;
            strPath = strPath.Substring(0, strPath.LastIndexOf('.'));
            return strPath;
        }

        private string GetCurrentDllFullPath()
        {
            string strPath = Assembly.GetExecutingAssembly().Location;
            return strPath;
        }

        private string GetModuleName()
        {
            string SavedPath = Assembly.GetExecutingAssembly().Location;
            // The length is the last dot's index minus the last backslash's index, so it runs
            // through the dot: for C:\p\Abc.dll the start is 5 and the length is 4, and the result
            // is the four characters A, b, c and the dot.
            string strFullName = SavedPath.Substring(SavedPath.LastIndexOf('\\') + 1, SavedPath.LastIndexOf('.') - SavedPath.LastIndexOf('\\'));
            return strFullName;
        }

        /// <summary>
        /// 获取业务参数
        /// </summary>
        public ParamModel BussinessParam
        {
            get { return this._bussinessParam; }
        }

        /// <summary>
        /// 插件初始化
        /// </summary>
        /// <returns></returns>
        public int PluginInit()
        {
            // Order matters: InitConfig loads parameters before InitOutput receives them, and
            // _exit is cleared before the worker starts so its loop does not end at once.
            // InitConfig logs its own errors instead of throwing, so a bad config still leads to a
            // return of 0.
            try
            {
                //配置信息初始化
                InitConfig();

                //线程初始化
                _exit = false;
                InitThread();
                // The output object survives a DeInit/Init cycle; only its parameters are
                // refreshed.
                if (m_cYZDWSOutput == null)
                {
                    m_cYZDWSOutput = new YZDWSOutput();
                }
                m_cYZDWSOutput.InitOutput(_bussinessParam);

                return 0;
            }
            catch (Exception err)
            {
                SingleInstance<logger>.GetInstance().log(LogName).ErrorFormat("[err={0}] plugin init error.", err.Message);
                return -1;
            }
        }

        /// <summary>
        /// 插件结束
        /// </summary>
        /// <returns>0 成功 -1 失败</returns>
        public int PluginDeInit()
        {
            try
            {
                // Set first so that PluginDoOutputAsync stops accepting messages and the worker
                // loop ends at its next check.
                _exit = true;
                m_cPluginInfo.PluginEnable = false;

                // The disabled flag is written to the config file along with the current
                // parameters.
                if (m_cPluginConfig != null)
                {
                    m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }

                if (_configWindow != null)
                {
                    // Closing goes through Application.Current.Dispatcher.Invoke, so it runs on
                    // the WPF UI thread that owns the windows, and the call blocks until the close
                    // is done.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _configWindow.Close();
                        _configWindow = null;
                    });
                }

                //状态显示界面
                if (_showStatusWindow != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _showStatusWindow.Close();
                        _showStatusWindow = null;
                    });
                }

                // The worker is aborted and joined after the flag is already set; queued messages
                // that were still pending are not sent.
                DeinitThread();

                return 0;
            }
            catch (Exception err)
            {
                SingleInstance<logger>.GetInstance().log(LogName).ErrorFormat("[err={0}] plugin deinit error.", err.Message);
                return -1;
            }
        }

        /// <summary>
        /// Maps the 0 and -1 codes used by this class's int methods to text; any other code gives
        /// an empty string.
        /// </summary>
        public string GetErrorMessage(int nErrorType)
        {
            string szErrorString = "";

            switch (nErrorType)
            {
                case 0:
                    {
                        szErrorString = "Succeed";
                        break;
                    }
                case -1:
                    {
                        szErrorString = "Fail";
                        break;
                    }
                default:
                    break;
            }

            return szErrorString;
        }

        /// <summary>
        /// Creates the status window on the first call and afterwards only re-points it at the new
        /// handle; each call then marks activeStatus as NG through UpdateTCPStatus, and a failure
        /// returns -1.
        /// </summary>
        public int SetUpdateHandle(int handle)
        {
            try
            {
                SingleInstance<logger>.GetInstance().log(LogName).DebugFormat("[showStatusWindowHandle={0}]", handle);

                if (_showStatusWindow == null)
                {
                    _showStatusWindow = new ShowStatusWindow(handle, Language);
                    _showStatusWindow.Show();
                }
                else
                {
                    _showStatusWindow.UpdateWindowState(handle);
                }
                UpdateTCPStatus(false);

                return 0;
            }
            catch (Exception err)
            {
                SingleInstance<logger>.GetInstance().log(LogName).ErrorFormat("[err={0}] set show status window handle error.", err.Message);
                return -1;
            }
        }

        /// <summary>
        /// Returns 0 in every path, including failures, which are only logged.
        /// </summary>
        public int SetConfigHandle(int handle, ShowSaveResultDialogCallback showResult)
        {
            SingleInstance<logger>.GetInstance().log(LogName).DebugFormat("[configWindowHandle={0}]", handle);

            int cfgWindowID = 0;

            try
            {
                // A different host handle closes the current window, so a new one is built for
                // that handle.
                if (_configWindowHandle != handle)
                {
                    if (_configWindow != null)
                    {
                        _configWindow.Close();
                        _configWindow = null;
                    }
                }

                if (_configWindow == null)
                {
                    // Before a new window is built, _bussinessParam is refreshed from the stored
                    // plugin parameters; properties with no stored key keep their current value.
                    PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref _bussinessParam);
                    _configWindow = new ConfigWindow(this, handle, showResult);
                }
                // Re-applied on every call, so the window gets any callback registered since it
                // was created.
                _configWindow.SetActivedCallback(_configActivedCallback);
                _configWindow.Show();
            }
            catch (Exception err)
            {
                SingleInstance<logger>.GetInstance().log(LogName).ErrorFormat("[err={0}] set config window handle error.", err.Message);
            }

            return cfgWindowID;
        }

        /// <summary>
        /// The strConfig argument is not read; the call only copies BussinessParam into the cached
        /// fields through SetParams and returns its 0 or -1.
        /// </summary>
        public int SetPluginConfig(string strConfig)
        {
            return SetParams();
        }

        public int PluginSetComponentMsgCallback(componentMsgCallback callBackFunc)
        {
            m_fComMsgCallback = callBackFunc;
            return 0;
        }

        public string GetPluginConfig()
        {
            return "";
        }

        /// <summary>
        /// Returns a fixed 0 without sending anything; uploads go through PluginDoOutputSync or
        /// PluginDoOutputAsync.
        /// </summary>
        public int PluginDoOutput(string strMsg)
        {
            return 0;
        }

        public int PluginSetCallback(messageCallback callBackFunc)
        {
            return 0;
        }

        public OutputTypeEnum GetOutputType()
        {
            return _outputType;
        }

        /// <summary>
        /// Blocking upload of one JSON result: it deserializes strMsg into a FusionResult, waits
        /// _delayTime ms, posts the result, and maps HTTP_OK to UploadState 0 and any other result
        /// to -1 with ReUpload set. The worker thread also runs this method through
        /// OutputMsgHandle.
        /// </summary>
        public OutputResponseMsgSync PluginDoOutputSync(string strMsg, bool refreshStatus)
        {
            OutputResponseMsgSync response = new OutputResponseMsgSync();

            try
            {
                #region 同步输出数据
                SingleInstance<logger>.GetInstance().log(LogName).InfoFormat("begin output:{0}", strMsg);

                ProtocolStruct.FusionResult fusionInfo = JsonConvert.DeserializeObject<ProtocolStruct.FusionResult>(strMsg);
                // The pause happens on the calling thread; on the async path it adds to the
                // worker's 20 ms sleep, so a 200 ms delay limits the queue to about one message
                // per 220 ms plus the upload time.
                Thread.Sleep(_delayTime);
                int nResult = m_cYZDWSOutput.PostResultMsg(fusionInfo);

                string uploadResponse = "";
                if (nResult == (int)HTTP_OUTPUT.HTTP_OK)
                {
                    uploadResponse = "上传成功";
                    response.UploadState = 0;
                }
                else
                {
                    uploadResponse = "上传失败";
                    response.UploadState = -1;
                }

                // The status window shows the preview keys uploadResponse and uploadStatus; it is
                // only updated when the caller asks for it and the window exists.
                ProtocolStruct.CUpdatePreview updatePreview = new ProtocolStruct.CUpdatePreview();
                //更新预览
                updatePreview.PreviewArray.Add(new ProtocolStruct.CUpdatePreview.CPreviewParam("uploadResponse", uploadResponse));
                if (response.UploadState == 0)
                {
                    updatePreview.PreviewArray.Add(new ProtocolStruct.CUpdatePreview.CPreviewParam("uploadStatus", "OK"));
                }
                else
                {
                    updatePreview.PreviewArray.Add(new ProtocolStruct.CUpdatePreview.CPreviewParam("uploadStatus", "NG"));
                    // ReUpload and Msg are only set for a non-OK post result; the exception path
                    // below sets UploadState to -1 but leaves them at their defaults.
                    response.ReUpload = true;
                    response.Msg = uploadResponse;
                }

                if ((true == refreshStatus) && (_showStatusWindow != null))
                {
                    _showStatusWindow.UpdateView(updatePreview);
                }
                #endregion
            }
            catch (Exception err)
            {
                SingleInstance<logger>.GetInstance().log(LogName).ErrorFormat("[err={0}] synchronous output error.", err.Message);
                response.UploadState = -1;
            }

            return response;
        }

        /// <summary>
        /// Producer side of the queue: it returns at once, and the worker later uploads the message
        /// and reports the result through the async callback, keyed by guid.
        /// </summary>
        public void PluginDoOutputAsync(string guid, string strMsg, bool refreshStatus)
        {
            try
            {
                // After PluginDeInit, messages are dropped silently and get no callback.
                if (_exit)
                {
                    return;
                }

                lock (_lockAsync)
                {
                    // While a guid is still queued, a second message with the same guid is logged
                    // and discarded.
                    if (_queueOutput.ContainsKey(guid))
                    {
                        SingleInstance<logger>.GetInstance().log(LogName).InfoFormat("[guid={0}] The guid has existed", guid);
                        return;
                    }

                    // Past 10000 pending messages, new ones are discarded with a warning and get
                    // no callback.
                    if (_queueOutput.Count < _maxCountMsg)
                    {
                        OutputMsgAsyncParams param = new OutputMsgAsyncParams();
                        param.Guid = guid;
                        param.Msg = strMsg;
                        param.RefreshStatus = refreshStatus;
                        _queueOutput.Add(guid, param);
                    }
                    else
                    {
                        SingleInstance<logger>.GetInstance().log(LogName).WarnFormat("[guid={0}] Msg is abandaned", guid);
                    }
                }
            }
            catch (Exception err)
            {
                SingleInstance<logger>.GetInstance().log(LogName).ErrorFormat("[err={0}] asynchronous output error.", err.Message);
            }
        }

        /// <summary>
        /// The callback is invoked on the worker thread, not the caller's thread, once for each
        /// dequeued message.
        /// </summary>
        public void SetOutputAsyncCallback(OutputAsyncCallback callbackFunc)
        {
            _outputAsyncCallback = callbackFunc;
        }

        public void SetDebugInfoCallback(DebugInfoCallback callback)
        {
        }

        /// <summary>
        /// Compares the last stored parameters, rebuilt into a fresh ParamModel, with the in-memory
        /// _bussinessParam; any error, such as an unparsable stored int or a null string field,
        /// reports false.
        /// </summary>
        public bool IsConfigsChanged()
        {
            try
            {
                ParamModel tmpParamModel = new ParamModel();
                PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref tmpParamModel);

                return IsConfigsChanged(tmpParamModel, _bussinessParam);
            }
            catch (Exception err)
            {
                SingleInstance<logger>.GetInstance().log(LogName).Error(err);
                return false;
            }
        }

        /// <summary>
        /// Apply-and-persist sequence: refresh the cached fields, overwrite the stored parameter
        /// list with every ParamModel property, write the XML file, then hand the parameters to the
        /// output object. If PluginInit has not created that object, the last step throws and the
        /// method returns false after the file has already been written.
        /// </summary>
        public bool SaveConfigs()
        {
            try
            {
                //重新加载配置到临时类_businessParam,并重新调整配置参数
                SetParams();

                //配置文件参数更新
                ParamModel2PluginParams(this.BussinessParam, ref m_cPluginInfo.PlguinConfig.PluginParams);

                //加载配置文件到类，写入临时类
                if (m_cPluginConfig != null)
                {
                    m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }

                m_cYZDWSOutput.UpdateParams(this.BussinessParam);
                return true;
            }
            catch (Exception err)
            {
                SingleInstance<logger>.GetInstance().log(LogName).ErrorFormat("[err={0}] save configs error.", err.Message);
                return false;
            }
        }

        public void SetActivedCallback(WindowActivedCallback func)
        {
            try
            {
                _configActivedCallback = func;

                if (_configWindow != null)
                {
                    _configWindow.SetActivedCallback(func);
                }
            }
            catch (Exception err)
            {
                SingleInstance<logger>.GetInstance().log(LogName).Error(err);
            }
        }

        /// <summary>
        /// 配置文件型参数列表转化为参数类型
        /// </summary>
        /// <param name="srcListPlugin">配置文件型参数列表</param>
        /// <param name="dstParamModel">参数类型，</param>
        private void PluginParams2ParamModel(List<PluginParam> srcListPlugin, ref ParamModel dstParamModel)
        {
            // For each stored pair, scans the ParamModel properties for one whose name equals the
            // key exactly (case-sensitive) and converts the text by property type. Keys with no
            // matching property are skipped. Example: key DelayTime with value 200 sets DelayTime
            // to 200.
            try
            {
                // A null list leaves the model untouched.
                if (srcListPlugin == null) return;

                foreach (PluginParam pPluginParam in srcListPlugin)
                {
                    foreach (System.Reflection.PropertyInfo pPropertyInfo in dstParamModel.GetType().GetProperties())
                    {
                        if (pPluginParam.ParamKey.Equals(pPropertyInfo.Name))
                        {
                            if (pPropertyInfo.PropertyType == typeof(string))
                            {
                                pPropertyInfo.SetValue(dstParamModel, pPluginParam.ParamValue);
                                SingleInstance<logger>.GetInstance().log(LogName).DebugFormat("[{0}={1}] Set string", pPropertyInfo.Name, pPluginParam.ParamValue);
                                break;
                            }
                            else if (pPropertyInfo.PropertyType == typeof(int) || pPropertyInfo.GetType() == typeof(long))
                            {
                                // int.Parse throws on text such as an empty string or 12.5; the
                                // catch below logs the error and rethrows it to the caller.
                                pPropertyInfo.SetValue(dstParamModel, int.Parse(pPluginParam.ParamValue));
                                SingleInstance<logger>.GetInstance().log(LogName).DebugFormat("[{0}={1}] Set int", pPropertyInfo.Name, pPluginParam.ParamValue);
                                break;
                            }
                            else if (pPropertyInfo.PropertyType == typeof(bool))
                            {
                                // bool.Parse accepts True or false in any letter case, which
                                // matches the True/False text that ParamModel2PluginParams writes.
                                pPropertyInfo.SetValue(dstParamModel, bool.Parse(pPluginParam.ParamValue));
                                SingleInstance<logger>.GetInstance().log(LogName).DebugFormat("[{0}={1}] Set bool", pPropertyInfo.Name, pPluginParam.ParamValue);
                                break;
                            }
                            // Reached for property types other than string, int or bool; the value
                            // is not set.
                            SingleInstance<logger>.GetInstance().log(LogName).ErrorFormat("[name={0},pType={1}] no match.", pPropertyInfo.Name, pPropertyInfo.PropertyType);
                            break;
                        }
                    }
                }

            }
            catch (Exception err)
            {
                // Rethrown so that callers such as AutoloadConfig, IsConfigsChanged and
                // SetConfigHandle see the failure; by then the model may already be partly
                // updated.
                SingleInstance<logger>.GetInstance().log("CMGatewayHttpPlugin").Error(err);
                throw;
            }
        }
        /// <summary>
        /// 配置参数类型转配置文件类型
        /// </summary>
        /// <param name="srcParamModel">配置参数</param>
        /// <param name="dstListPlugin">配置文件参数转换</param>
        private void ParamModel2PluginParams(ParamModel srcParamModel, ref List<PluginParam> dstListPlugin)
        {
            // The list is cleared and rebuilt with one entry for each public ParamModel property,
            // so stored keys that are not properties are dropped. Values use ToString, so an int
            // 200 becomes 200 and a bool true becomes True; a null property value throws.
            dstListPlugin.Clear();

            foreach (System.Reflection.PropertyInfo pPropertyInfo in srcParamModel.GetType().GetProperties())
            {
                PluginParam pPluginParam = new PluginParam();
                pPluginParam.ParamKey = pPropertyInfo.Name;
                pPluginParam.ParamValue = pPropertyInfo.GetValue(srcParamModel).ToString();
                dstListPlugin.Add(pPluginParam);
            }
        }

        #region private
        /// <summary>
        /// 配置信息初始化
        /// </summary>
        private void InitConfig()
        {
            try
            {
                // log4net is configured from log4net.config in the assembly's folder before
                // anything else logs.
                XmlConfigurator.Configure(new FileInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\log4net.config"));
                m_cPluginInfo.PluginEnable = true;

                // On a fresh config file, the ParamModel defaults become the stored parameters and
                // are saved, so the next load takes the existing-file branch of AutoloadConfig.
                if (ConfigFileStatus.NOT_FIND == AutoloadConfig())
                {
                    ParamModel2PluginParams(BussinessParam, ref m_cPluginInfo.PlguinConfig.PluginParams);
                    m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }
                SingleInstance<logger>.GetInstance().log(LogName).Info("PluginInit Success");
            }
            catch (Exception err)
            {
                // Errors stop here and do not reach PluginInit.
                SingleInstance<logger>.GetInstance().log(LogName).ErrorFormat("[err={0}] init config error.", err.Message);
            }
        }

        /// <summary>
        /// 设置参数
        /// </summary>
        /// <returns>0 成功 -1 失败</returns>
        private int SetParams()
        {
            try
            {
                // Copies the values read later by the upload and formatting paths; these fields do
                // not follow later changes to BussinessParam until this method runs again.
                _dataTemplate = BussinessParam.DataTemplate;
                _splitType = BussinessParam.SplitType;
                _frontDelimiter = BussinessParam.FrontDelimiter;
                _backDelimiter = BussinessParam.BackDelimiter;
                _middleDelimiter = BussinessParam.MiddleDelimiter;
                _customNoread = BussinessParam.CustomNoread;
                _volumeUnit = BussinessParam.VolumeUnit;
                _weightUnit = BussinessParam.WeightUnit;
                _delayTime = BussinessParam.DelayTime;

                return 0;
            }
            catch (Exception err)
            {
                SingleInstance<logger>.GetInstance().log(LogName).ErrorFormat("[err={0}] set params error.", err.Message);
                return -1;
            }
        }

        /// <summary>
        /// Returns true when any one of the listed fields differs; ParamModel properties not listed
        /// here are not compared, and Equals on a null field throws.
        /// </summary>
        private bool IsConfigsChanged(ParamModel oldParamModel, ParamModel newParamModel)
        {
            //BussinessParam
            if (oldParamModel.HttpUrl.Equals(newParamModel.HttpUrl) &&
                oldParamModel.OpOrgCode.Equals(newParamModel.OpOrgCode) &&
                oldParamModel.OpOrgName.Equals(newParamModel.OpOrgName) &&
                oldParamModel.SysCode.Equals(newParamModel.SysCode) &&
                oldParamModel.Password.Equals(newParamModel.Password) &&
                oldParamModel.ScanAK.Equals(newParamModel.ScanAK) &&
                oldParamModel.ScanSK.Equals(newParamModel.ScanSK) &&
                oldParamModel.ShopCode.Equals(newParamModel.ShopCode) &&
                oldParamModel.ShopName.Equals(newParamModel.ShopName) &&
                oldParamModel.UserCode.Equals(newParamModel.UserCode) &&
                oldParamModel.UserName.Equals(newParamModel.UserName) &&

                 oldParamModel.WeightUploadEnable.Equals(newParamModel.WeightUploadEnable) &&

                 oldParamModel.VolumeUploadEnable.Equals(newParamModel.VolumeUploadEnable) &&
                 oldParamModel.DataTemplate.Equals(newParamModel.DataTemplate) &&
                 oldParamModel.SplitType.Equals(newParamModel.SplitType) &&
                 oldParamModel.FrontDelimiter.Equals(newParamModel.FrontDelimiter) &&
                 oldParamModel.BackDelimiter.Equals(newParamModel.BackDelimiter) &&
                 oldParamModel.MiddleDelimiter.Equals(newParamModel.MiddleDelimiter) &&
                 oldParamModel.CustomNoread.Equals(newParamModel.CustomNoread) &&
                 oldParamModel.VolumeUnit.Equals(newParamModel.VolumeUnit) &&
                 oldParamModel.WeightUnit.Equals(newParamModel.WeightUnit) &&
                 oldParamModel.DelayTime.Equals(newParamModel.DelayTime))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 初始化线程
        /// </summary>
        private void InitThread()
        {
            // Only async mode has a worker. A repeated PluginInit aborts and joins the old thread
            // before starting a new one, so the old worker is replaced instead of a second one
            // being added.
            if (OutputTypeEnum.OUTPUT_ASYNC == _outputType)
            {
                if (m_ThreadAsyUpload == null)
                {
                    m_ThreadAsyUpload = new Thread(OutputMsgThread);
                    m_ThreadAsyUpload.Start();
                }
                else
                {
                    m_ThreadAsyUpload.Abort();
                    m_ThreadAsyUpload.Join();
                    m_ThreadAsyUpload = null;

                    m_ThreadAsyUpload = new Thread(OutputMsgThread);
                    m_ThreadAsyUpload.Start();
                }
            }
        }

        /// <summary>
        /// 反初始化线程
        /// </summary>
        private void DeinitThread()
        {
            try
            {
                // Abort followed by Join waits for the worker to end; the reference is cleared so
                // that InitThread takes its fresh-start branch next time.
                if (m_ThreadAsyUpload != null)
                {
                    m_ThreadAsyUpload.Abort();
                    m_ThreadAsyUpload.Join();
                    m_ThreadAsyUpload = null;
                }
            }
            catch (Exception err)
            {
                SingleInstance<logger>.GetInstance().log(LogName).ErrorFormat("[err={0}] DeinitThread error.", err.Message);
            }
        }

        /// <summary>
        /// 输出消息的线程
        /// </summary>
        /// <param name="param"></param>
        private void OutputMsgThread(Object param)
        {
            try
            {
                // Each pass takes at most one message, so the 20 ms sleep caps throughput near 50
                // messages per second even when the queue is full; at that rate, 10000 queued
                // messages need at least 200 seconds.
                while (false == _exit)
                {
                    try
                    {
                        OutputMsgAsyncParams asyncParams = null;

                        // Only the take happens under the lock; the upload runs outside it, so
                        // producers are not blocked by slow HTTP calls.
                        lock (_lockAsync)
                        {
                            string tmpKey = "";

                            // Takes whichever entry Dictionary enumerates first; Dictionary does
                            // not define that order, so messages are not guaranteed to go out in
                            // arrival order.
                            foreach (KeyValuePair<string, OutputMsgAsyncParams> kvp in _queueOutput)
                            {
                                asyncParams = kvp.Value;
                                tmpKey = kvp.Key;
                                break;
                            }
                            if (!String.IsNullOrEmpty(tmpKey))
                            {
                                _queueOutput.Remove(tmpKey);
                            }
                        }

                        // With an empty queue, asyncParams stays null and OutputMsgHandle returns
                        // at once.
                        OutputMsgHandle(asyncParams);
                    }
                    catch (Exception err)
                    {
                        // A failure on one message is logged and the loop continues.
                        SingleInstance<logger>.GetInstance().log(LogName).Error(err);
                    }

                    Thread.Sleep(20);
                }

                // On a normal exit, anything still queued is discarded without callbacks.
                lock (_lockAsync)
                {
                    _queueOutput.Clear();
                }
            }
            catch (Exception err)
            {
                SingleInstance<logger>.GetInstance().log(LogName).ErrorFormat("[err={0}] output msg thread error.", err.Message);
            }
        }

        /// <summary>
        /// 输出消息的处理
        /// </summary>
        /// <param name="obj"></param>
        private void OutputMsgHandle(object obj)
        {
            try
            {
                // Runs the sync upload and, if a callback is set, reports its result with the
                // original guid; with no callback, the result is dropped.
                OutputMsgAsyncParams asyncParams = obj as OutputMsgAsyncParams;

                if (asyncParams == null)
                {
                    return;
                }

                OutputResponseMsgSync syncResponse = PluginDoOutputSync(asyncParams.Msg, asyncParams.RefreshStatus);

                if (this._outputAsyncCallback != null)
                {
                    OutputResponseMsgAsync asyncResponse = new OutputResponseMsgAsync();

                    asyncResponse.Guid = asyncParams.Guid;
                    asyncResponse.Msg = syncResponse.Msg;
                    asyncResponse.ReUpload = syncResponse.ReUpload;
                    asyncResponse.UploadState = syncResponse.UploadState;

                    _outputAsyncCallback(asyncResponse);
                }
            }
            catch (Exception err)
            {
                SingleInstance<logger>.GetInstance().log(LogName).Error(err);
            }
        }

        /// <summary>
        /// 格式化输出数据
        /// </summary>
        /// <param name="fusionInfo"></param>
        /// <returns></returns>
        private string FormatOutputStr(ProtocolStruct.FusionResult fusionInfo)
        {
            try
            {
                string tmpCode = "";

                // Builds the code part first: with no codes, the no-read text is used, bare in
                // middle-split mode and wrapped in the front and back delimiters otherwise; with
                // codes, middle mode passes only the middle delimiter to GetAllCodeString and the
                // other mode passes only front and back.
                if (0 == fusionInfo.CodeInfo.GetAllCodeList().Count)
                {
                    //无码模式
                    if ((int)CodeSplitType.CODE_SPLIT_MIDDLE == _splitType)
                    {
                        // Example: middle split with CustomNoread set to NOREAD gives a tmpCode of
                        // NOREAD unchanged, because no delimiter is applied.
                        tmpCode = _customNoread;
                    }
                    else
                    {
                        tmpCode = FormatBinaryWildcard(_frontDelimiter) + _customNoread + FormatBinaryWildcard(_backDelimiter);
                    }
                }
                else
                {
                    //输出条码
                    if ((int)CodeSplitType.CODE_SPLIT_MIDDLE == _splitType)
                    {
                        tmpCode = fusionInfo.CodeInfo.GetAllCodeString("", "", FormatBinaryWildcard(_middleDelimiter));
                    }
                    else
                    {
                        tmpCode = fusionInfo.CodeInfo.GetAllCodeString(FormatBinaryWildcard(_frontDelimiter), FormatBinaryWildcard(_backDelimiter), "");
                    }
                }

                // Units are converted in place before the template is filled, so the template
                // fields see the converted numbers.
                UnitTurn(ref fusionInfo);
                string tmpData = FormatDataWildcard(fusionInfo, tmpCode, _dataTemplate);

                // The binary-wildcard pass runs over the whole filled template, after the
                // delimiters have already gone through it separately.
                return FormatBinaryWildcard(tmpData);
            }
            catch (Exception err)
            {
                SingleInstance<logger>.GetInstance().log(LogName).ErrorFormat("[err={0}] format output msg error.", err.Message);
                // Any failure yields an empty string instead of an exception.
                return "";
            }
        }

        private string FormatDataWildcard(ProtocolStruct.FusionResult fusionResult, string code, string strInfo)
        {
            try
            {
                return _dataFormat.FormatData(fusionResult, code, strInfo);
            }
            catch (Exception err)
            {
                SingleInstance<logger>.GetInstance().log(LogName).ErrorFormat("[err={0}] format data wildcard error.", err.Message);
                return "";
            }
        }

        private string FormatBinaryWildcard(string strInfo)
        {
            return _dataFormat.FormatBinary(strInfo);
        }

        private void UnitTurn(ref ProtocolStruct.FusionResult fusionInfo)
        {
            // 单位： 1:cm
            if ((int)VOLUME_UNIT.VOLUME_CM == _volumeUnit)
            {
                // Example: a Length of 250 becomes 25, and a VolumeValue of 1500000 becomes 1500.
                fusionInfo.VolumeInfo.Length /= 10;
                fusionInfo.VolumeInfo.Width /= 10;
                fusionInfo.VolumeInfo.Height /= 10;
                fusionInfo.VolumeInfo.VolumeValue /= (float)1000;
            }

            if ((int)WEIGHT_UNIT.WEIGHT_G == _weightUnit)
            {
                // Example: a WeightValue of 1.25 becomes 1250.
                fusionInfo.WeightInfo.WeightValue *= 1000;
            }
        }

        #endregion

        /// <summary>
        /// Component messages are accepted and ignored, returning 0.
        /// </summary>
        public int PluginReceiveComponentMsg(int msgId, string msg)
        {
            return 0;
        }

        /// <summary>
        /// Adds a single activeStatus preview item, OK for true and NG for false; without a status
        /// window, nothing is shown.
        /// </summary>
        public void UpdateTCPStatus(bool bFlag)
        {
            CUpdatePreview updatePreview = new CUpdatePreview();
            if (bFlag)
            {
                //设置连接状态
                updatePreview.PreviewArray.Add(new CUpdatePreview.CPreviewParam("activeStatus", "OK"));
            }
            else
            {
                //设置连接状态
                updatePreview.PreviewArray.Add(new CUpdatePreview.CPreviewParam("activeStatus", "NG"));
            }

            if (_showStatusWindow != null)
            {
                _showStatusWindow.UpdateView(updatePreview);
            }
        }

    }
}
