// The CMGateway host's part and no more: starts the plug-in, sets its address and keys as the
// config pane's Save does, uploads one fusion result synchronously and one asynchronously, stops it.
// HttpProtocol holds WPF types, so this runs only where WPF runs (Windows).
using System;
using System.IO;
using System.Threading;
using IPluginProtocol;
using YZStaticDWSPlugin;

namespace PluginHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 6)
            {
                Console.WriteLine("usage: PluginHost.exe <httpUrl> <accessKey> <secretKey> <password> <sysCode> <fusion-result.json>");
                return 1;
            }
            HttpProtocol protocol = new HttpProtocol();
            PluginInterface plugin = protocol;
            PluginInterfaceExtend output = protocol;
            if (plugin.PluginInit() != 0)
            {
                Console.WriteLine("PluginInit failed");
                return 1;
            }

            protocol.BussinessParam.HttpUrl = args[0];
            protocol.BussinessParam.ScanAK = args[1];
            protocol.BussinessParam.ScanSK = args[2];
            protocol.BussinessParam.Password = args[3];
            protocol.BussinessParam.SysCode = args[4];
            Console.WriteLine("SaveConfigs: {0}", ((PluginConfigsInterface)protocol).SaveConfigs());

            string strMsg = File.ReadAllText(args[5]);
            OutputResponseMsgSync response = output.PluginDoOutputSync(strMsg, false);
            Console.WriteLine("sync: UploadState={0} ReUpload={1} Msg={2}", response.UploadState, response.ReUpload, response.Msg);

            ManualResetEvent answered = new ManualResetEvent(false);
            output.SetOutputAsyncCallback(asyncResponse =>
            {
                Console.WriteLine("async {0}: UploadState={1} ReUpload={2} Msg={3}", asyncResponse.Guid, asyncResponse.UploadState, asyncResponse.ReUpload, asyncResponse.Msg);
                answered.Set();
            });
            output.PluginDoOutputAsync(Guid.NewGuid().ToString(), strMsg, false);
            answered.WaitOne(10000);

            return plugin.PluginDeInit();
        }
    }
}
