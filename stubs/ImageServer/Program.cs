// Replacement of the image archive's HTTP API: starts the server from the command line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ImageServer
{
    public static class Program
    {
        /// <summary>
        /// Arguments: PORT CLIENTCODE:KEY [CLIENTCODE:KEY ...]
        /// </summary>
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 2 || !int.TryParse(args[0], out port) || args.Skip(1).Any(a => !a.Contains(":")))
            {
                Console.Error.WriteLine("usage: ImageServer.exe PORT CLIENTCODE:KEY [CLIENTCODE:KEY ...]");
                return 2;
            }
            var clients = new Dictionary<string, string>();
            foreach (var client in args.Skip(1))
            {
                int colon = client.IndexOf(':');
                clients[client.Substring(0, colon)] = client.Substring(colon + 1);
            }
            var server = new ImageArchiveServer(port, clients);
            server.Start();
            Console.WriteLine("image archive listening on " + server.BaseAddress + " for clients " + string.Join(", ", clients.Keys));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
