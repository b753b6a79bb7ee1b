// Stand-ins for what this machine lacks (see README): the portal's SOAP service, the tax-code
// lookup sites, and the page that talks to SignUSBToken over its WebSocket.
using System;
using System.Threading;

namespace Stubs
{
    static class Program
    {
        static int Main(string[] args)
        {
            string mode = args.Length > 0 ? args[0] : "";
            switch (mode)
            {
                case "portal":
                    Portal.Start(args.Length > 1 ? int.Parse(args[1]) : Portal.DefaultPort);
                    break;
                case "lookup":
                    Lookup.Start(args.Length > 1 ? int.Parse(args[1]) : Lookup.DefaultPort);
                    break;
                case "send":
                    return Send.Run(args);
                default:
                    Console.Error.WriteLine("usage: Stubs.exe portal [port] | lookup [port] | send <text or file.json>");
                    return 2;
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
