// Stand-in for the portal's web page: sends one message to SignUSBToken's WebSocket and prints the answer
// (none: exit code 1, after the close or two minutes).
// {SERIAL} in the message becomes the serial of the first certificate in the CurrentUser My store carrying MST.
// The framework's ClientWebSocket reads frames in order: websocket-sharp's client can drop a message that the
// server follows at once with its close, as SignUSBToken does.
using System;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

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
            string answer = Message(message, TimeSpan.FromMinutes(2));
            if (answer == null)
                return 1;
            Console.WriteLine(answer);
            return 0;
        }

        /// <summary>Sends one message as a page does: the answer, or null after a close or the wait.</summary>
        public static string Message(string message, TimeSpan wait)
        {
            using (ClientWebSocket ws = new ClientWebSocket())
            {
                ws.ConnectAsync(new Uri("ws://127.0.0.1:44332/"), CancellationToken.None).Wait();
                ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(message)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
                MemoryStream answer = new MemoryStream();
                byte[] buffer = new byte[8192];
                WebSocketReceiveResult received;
                do
                {
                    Task<WebSocketReceiveResult> next = ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (!next.Wait(wait))
                        return null;
                    received = next.Result;
                    answer.Write(buffer, 0, received.Count);
                }
                while (!received.EndOfMessage);
                return received.MessageType == WebSocketMessageType.Close ? null : Encoding.UTF8.GetString(answer.ToArray());
            }
        }
    }
}
