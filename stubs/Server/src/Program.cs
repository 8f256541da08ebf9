// Stands in for the servers the terminal and the game agent call: starts the stand-in at the port given.
using System;
using System.Threading;

namespace StandInServer
{
    class Program
    {
        static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.WriteLine("usage: Server.exe PORT [PACKAGES_FOLDER]   (HTTP on 127.0.0.1:PORT, HTTPS on localhost:PORT+1)");
                return 1;
            }
            Server server = new Server(port);
            AgentRoutes agent = new AgentRoutes(server);
            if (args.Length > 1)
                agent.PackagesDirectory = args[1];
            server.Start();
            Console.WriteLine("Stand-in server on {0} and https://{1}:{2}", server.HttpAddress, Server.SslHost, server.SslPort);
            Console.WriteLine("Queue a notification for the agent: GET {0}/standin/notify/NAME (e.g. kill-app)", server.HttpAddress);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
