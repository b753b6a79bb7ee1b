/*
 * Sets everything up once per process. Start is guarded by a lock and a flag, so tests can call it
 * as often as they like. The token certificate is made on first use by a shell script and then
 * picked from the user's store. The program runs through its assembly entry point on a background
 * STA thread, and Start waits until the service port listens and the main form exists. OnForm is
 * how tests answer modal windows: it polls the open forms and runs an action on the chosen form's
 * own thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SignUSBToken.Tests
{
    /// <summary>
    /// What the start command prepares, in-process: the token certificate and registry key, the stand-in
    /// servers, the proxy to the lookup sites, and the program started as Program.Main starts it.
    /// </summary>
    public static class TestEnv
    {
        public const string Domain = "http://127.0.0.1:44380";
        public static readonly string Root = FindRoot();
        /// <summary>
        /// Set under the lock so the environment starts only once per process.
        /// </summary>
        private static bool started;

        public static X509Certificate2 Token => token.Value;

        /// <summary>
        /// The script runs on first use. The first certificate whose subject holds MST: and that
        /// has a private key is taken.
        /// </summary>
        private static readonly Lazy<X509Certificate2> token = new Lazy<X509Certificate2>(() =>
        {
            Run("bash", Path.Combine(Root, "stubs", "token.sh"));
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            return store.Certificates.Cast<X509Certificate2>().First(c => c.Subject.Contains("MST:") && c.HasPrivateKey);
        });

        public static void Start()
        {
            lock (typeof(TestEnv))
            {
                if (started) return;
                started = true;
                // Reading Value forces the token to be created before the servers and the program
                // start.
                token.Value.ToString();
                Stubs.Portal.Start(Stubs.Portal.DefaultPort);
                Stubs.Lookup.Start(Stubs.Lookup.DefaultPort);
                if (Stubs.Lookup.CaPemPath != null)
                    Run("cert-sync", "--quiet --user " + Stubs.Lookup.CaPemPath);
                Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Stubs.Lookup.DefaultPort);
                Environment.SetEnvironmentVariable("no_proxy", "127.0.0.1,localhost");
                // Invoking with a null argument list works for an entry point that takes no
                // parameters. A background thread does not keep the test run alive, and Windows
                // Forms needs STA.
                Thread ui = new Thread(() => typeof(Sign).Assembly.EntryPoint.Invoke(null, null)) { IsBackground = true };
                ui.SetApartmentState(ApartmentState.STA);
                ui.Start();
                // Checks up to 100 times, 100 ms apart (about 10 seconds), for port 44332 to
                // accept and the Sign form to open. On timeout, Start returns anyway.
                for (int i = 0; i < 100 && (!Listening(44332) || !Application.OpenForms.OfType<Sign>().Any()); i++)
                    Thread.Sleep(100);
            }
        }

        /// <summary>Sends one message as a page does; the answer, or null when none comes in time.</summary>
        public static string Send(string message, int waitMs = 60000)
        {
            return Stubs.Send.Message(message, TimeSpan.FromMilliseconds(waitMs));
        }

        /// <summary>Answers the next certificate dialog: OK on the token's certificate, or Cancel.</summary>
        public static Task AnswerDialog(bool ok)
        {
            // Passing null chooses Cancel.
            return AnswerDialog(ok ? Token : null);
        }

        public static Task AnswerDialog(X509Certificate2 choose)
        {
            return OnForm(f => f.Text == "Danh sách chứng thư số", f =>
            {
                ListView list = All(f).OfType<ListView>().First();
                foreach (ListViewItem item in list.Items)
                    item.Selected = choose != null && ((X509Certificate2)item.Tag).Thumbprint == choose.Thumbprint;
                ((Button)(choose != null ? f.AcceptButton : f.CancelButton)).PerformClick();
            });
        }

        /// <summary>Waits for a form to open, then acts on it on its own thread, as a user would.</summary>
        public static Task OnForm(Func<Form, bool> which, Action<Form> act)
        {
            return Task.Run(() =>
            {
                // Polls up to 600 times at 100 ms, about a minute, before failing the task.
                for (int i = 0; i < 600; i++)
                {
                    // The list is copied first, because forms can open or close while it is being
                    // scanned.
                    Form form = Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(f => f.Visible && which(f));
                    if (form != null)
                    {
                        // A short pause lets the form finish showing before it is used.
                        Thread.Sleep(200);
                        // Invoke runs the action on the form's thread and waits for it to finish.
                        form.Invoke(act, form);
                        return;
                    }
                    Thread.Sleep(100);
                }
                throw new TimeoutException("no form opened");
            });
        }

        private static bool Listening(int port)
        {
            try
            {
                // A successful connection means something is listening, and it is closed at once.
                new System.Net.Sockets.TcpClient("127.0.0.1", port).Close();
                return true;
            }
            catch (System.Net.Sockets.SocketException)
            {
                return false;
            }
        }

        public static Control[] All(Control parent)
        {
            // Walks depth-first with each control before its children, so index 0 is the first
            // top-level control.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c))).ToArray();
        }

        public static string Run(string file, string args)
        {
            // Standard output is read to the end before waiting for exit, so a full pipe cannot
            // stall the child process.
            Process p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true });
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries to the first folder that contains stubs.
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }
}
