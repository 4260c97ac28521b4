using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace YZStaticDWSPlugin.Tests
{
    /// <summary>
    /// YZDWSOutput.PostResultMsg against the YZ server stand-in on a free loopback port.
    /// </summary>
    public class YZDWSOutputTests : IDisposable
    {
        // host-style fusion result: two codes, 305 x 200 x 150 mm, 1.25 kg
        private const string FusionJson = "{\"CodeInfo\":{\"CodeList\":[\"code1\",\"code2\"]},"
            + "\"VolumeInfo\":{\"Length\":305,\"Width\":200,\"Height\":150,\"VolumeValue\":9150000},"
            + "\"WeightInfo\":{\"WeightValue\":1.25}}";

        private readonly string m_strUrl = "http://127.0.0.1:" + FreePort() + "/";
        private readonly YZServer.YZServer m_cServer;

        public YZDWSOutputTests()
        {
            m_cServer = new YZServer.YZServer(m_strUrl, "AK1", "SK1", "PW1", "SYS1");
            m_cServer.Start();
        }

        public void Dispose()
        {
            m_cServer.Stop();
        }

        /// <summary>
        /// Binding to port 0 lets the OS choose an unused loopback port. The listener is then
        /// stopped so the server's HttpListener can take that port.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int nPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return nPort;
        }

        private ParamModel Params()
        {
            return new ParamModel { HttpUrl = m_strUrl, ScanAK = "AK1", ScanSK = "SK1", Password = "PW1", SysCode = "SYS1", OpOrgCode = "OP1", UserCode = "U1" };
        }

        private static int Post(ParamModel oModel)
        {
            YZDWSOutput output = new YZDWSOutput();
            output.InitOutput(oModel);
            return output.PostResultMsg(JsonConvert.DeserializeObject<ProtocolStruct.FusionResult>(FusionJson));
        }

        [Fact]
        public void PostsVolumeInCmAndWeightInGramsUnderAllCodes()
        {
            Assert.Equal(0, Post(Params()));

            // Single fails unless exactly one accepted post is recorded under each API name.
            JObject volume = m_cServer.Records.Single(r => r.Key == "checkVolumeDDByCsb").Value;
            JObject weight = m_cServer.Records.Single(r => r.Key == "checkWeightDDByCsb").Value;
            Assert.Equal("code1,code2", (string)volume["waybillNo"]);
            // The fusion result gives 305 x 200 x 150 mm, and the test expects 30, 20 and 15 cm,
            // so 305 mm must come out as 30, not 31.
            Assert.Equal(new[] { 30, 20, 15 }, new[] { (int)volume["length"], (int)volume["width"], (int)volume["height"] });
            Assert.Equal("OP1", (string)volume["opOrgCode"]);
            Assert.Equal("code1,code2", (string)weight["waybillNo"]);
            // 1.25 kg is expected as 1250 g.
            Assert.Equal(1250, (int)weight["weight"]);
        }

        [Fact]
        public void RefusedWithWrongSecretKeyOrPassword()
        {
            ParamModel wrongSK = Params();
            wrongSK.ScanSK = "SK2";
            ParamModel wrongPassword = Params();
            wrongPassword.Password = "PW2";

            Assert.Equal(-1, Post(wrongSK));
            Assert.Equal(-1, Post(wrongPassword));
            Assert.Empty(m_cServer.Records);
        }

        [Fact]
        public void FailsWithNoServerAtUrl()
        {
            // Closing the listener leaves nothing answering at m_strUrl, so the post has to fail.
            m_cServer.Stop();

            Assert.Equal(-1, Post(Params()));
        }

        [Fact]
        public void OnlyWeightPostedWhenVolumeUploadOff()
        {
            ParamModel oModel = Params();
            oModel.VolumeUploadEnable = false;

            Assert.Equal(0, Post(oModel));
            // Single over the whole list also proves that no volume post was accepted.
            Assert.Equal("checkWeightDDByCsb", m_cServer.Records.Single().Key);
        }
    }
}
