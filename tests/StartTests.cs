/*
 * Checks the program as TestEnv starts it. Its local service answers page messages and keeps
 * running after a bad one, it registers itself to run at logon, and its tray menu opens the
 * introduction and help windows.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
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
            // StartSyns gets no answer within 1.5 seconds, so Send returns null.
            Assert.Null(TestEnv.Send("StartSyns", 1500));
            // The Run key value named Sign Invoice must point at the running executable.
            Assert.Equal(Application.ExecutablePath, Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run").GetValue("Sign Invoice"));
            // A message that is neither JSON nor "<code>*kind" throws in the handler; the service goes on.
            TestEnv.Send("not json", 1500);
            // The watcher is started but not awaited. The info request below opens the certificate
            // list and blocks until the list is answered.
            TestEnv.AnswerDialog(true);
            Assert.Contains("\"action\":1,", TestEnv.Send("{\"datatype\":\"info\",\"codetax\":\"0101234567\"}"));
        }

        [Fact]
        public void TrayMenuOpensIntroduceAndHelp()
        {
            TestEnv.Start();
            Sign sign = Application.OpenForms.OfType<Sign>().First();
            foreach (string item in new[] { "MenuItem_introduce", "MenuItemHelper" })
            {
                ToolStripMenuItem menu = (ToolStripMenuItem)typeof(Sign).GetField(item, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sign);
                // Both clicks are posted to the UI thread, and the two windows are then awaited
                // one after the other.
                sign.BeginInvoke((Action)(() => menu.PerformClick()));
            }
            string introduce = null, help = null;
            TestEnv.OnForm(f => f is Introduce, f => { introduce = TestEnv.All(f)[0].Text; f.Close(); }).Wait();
            TestEnv.OnForm(f => f is Help, f => { help = TestEnv.All(f)[0].Text; f.Close(); }).Wait();
            // The first control of each window holds the checked text; the version and the token
            // wording show the right windows opened.
            Assert.Contains("2.6.8", introduce);
            Assert.Contains("USB Token", help);
        }
    }
}
