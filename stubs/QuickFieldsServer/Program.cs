// Console start of the stand-in for the capture server's REST web service.
using System;
using System.Configuration;

namespace QuickFieldsServer
{
    internal static class Program
    {
        /// <summary>Usage: QuickFieldsServer.exe [port]; without an argument the port comes from the "Port" setting.</summary>
        private static int Main(string[] args)
        {
            int port = int.Parse(args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["Port"] ?? "0");
            using (var server = new Server(port))
            {
                server.Start();
                Console.WriteLine(server.BaseUri);
                Console.WriteLine("Press Enter (or close stdin) to stop.");
                Console.ReadLine();
            }
            return 0;
        }
    }
}
