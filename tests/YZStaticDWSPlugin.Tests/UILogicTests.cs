using System;
using System.IO;
using CMGateway.Common.WinService;
using Xunit;

namespace YZStaticDWSPlugin.Tests
{
    public class UILogicTests
    {
        [Fact]
        public void SetsUpTheUploaderFromTheServiceConfig()
        {
            string strPath = Path.GetTempFileName();
            File.WriteAllText(strPath, "{\"param\":{\"HttpUrl\":\"http://127.0.0.1:8090/\",\"OpOrgCode\":\"OP1\",\"ShopCode\":\"S1\",\"UserCode\":\"U1\","
                + "\"SysCode\":\"SYS1\",\"Password\":\"PW1\",\"ScanAK\":\"AK1\",\"ScanSK\":\"SK1\",\"OpTypeSetting\":["
                + "{\"OpType\":\"体积\",\"Name\":\"Volume\",\"Upload\":1},{\"OpType\":\"称重\",\"Name\":\"Weight\",\"Upload\":0}]}}");
            // The variable is set for the whole test process, so later tests in the same run still
            // see this file.
            Environment.SetEnvironmentVariable(WCFInvokePlugin.ConfigFileVariable, strPath);
            UILogic logic = new UILogic();

            logic.initOutput();
            Assert.True(logic.GetConfigParam());
            Assert.Equal(0, logic.UpdateParams());
        }
    }
}
