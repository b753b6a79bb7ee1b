using System;
using Microsoft.Win32;
using Xunit;

namespace SignUSBToken.Tests
{
    public class StartTests
    {
        [Fact]
        public void ProgramStartsServiceAndRegistersInStartup()
        {
            TestEnv.Start();
            Assert.Null(TestEnv.Send("StartSyns", 1500));
            Assert.Equal(System.Windows.Forms.Application.ExecutablePath, Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run").GetValue("Sign Invoice"));
            // A message that is neither JSON nor "<code>*kind" throws in the handler; the service goes on.
            TestEnv.Send("not json", 1500);
            TestEnv.AnswerDialog(true);
            Assert.Contains("\"action\":1,", TestEnv.Send("{\"datatype\":\"info\",\"codetax\":\"0101234567\"}"));
        }
    }
}
