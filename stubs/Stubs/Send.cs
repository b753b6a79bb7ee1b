// Stand-in for the portal's web page: sends one message to SignUSBToken's WebSocket and prints the answer.
// {SERIAL} in the message becomes the serial of the first certificate in the CurrentUser My store carrying MST.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using WebSocketSharp;

namespace Stubs
{
    public static class Send
    {
        public static int Run(string[] args)
        {
            string message = File.Exists(args[1]) ? File.ReadAllText(args[1]) : args[1];
            if (message.Contains("{SERIAL}"))
            {
                X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadOnly);
                message = message.Replace("{SERIAL}", store.Certificates.Cast<X509Certificate2>().First(c => c.Subject.Contains("MST:")).SerialNumber);
            }
            string answer = null;
            ManualResetEvent done = new ManualResetEvent(false);
            using (WebSocket ws = new WebSocket("ws://127.0.0.1:44332/"))
            {
                ws.Log.Output = (d, f) => { };
                ws.OnMessage += (s, e) => { answer = e.Data; done.Set(); };
                ws.OnClose += (s, e) => done.Set();
                ws.Connect();
                if (ws.ReadyState != WebSocketState.Open)
                    return 1;
                ws.Send(message);
                done.WaitOne();
            }
            Console.WriteLine(answer);
            return answer == null ? 1 : 0;
        }
    }
}
