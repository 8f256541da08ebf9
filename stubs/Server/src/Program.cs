// Stands in for the servers the terminal and the game agent call: starts the stand-in at the port given.
using System;
using System.Linq;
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
                Console.WriteLine("usage: Server.exe PORT [PACKAGES_FOLDER] [--cabinet SERIAL SECURITY_KEY]   (HTTP on 127.0.0.1:PORT, HTTPS on localhost:PORT+1)");
                return 1;
            }
            Server server = new Server(port);
            AgentRoutes agent = new AgentRoutes(server);
            CabinetRoutes cabinet = new CabinetRoutes(server, agent);
            new PixRoutes(server, cabinet, new LobbyRoutes(server));
            // --cabinet SERIAL KEY: a cabinet this server knows, with its security key.
            int at = Array.IndexOf(args, "--cabinet");
            if (at > 0 && at + 2 < args.Length)
            {
                cabinet.AddCabinet(args[at + 1], args[at + 2]);
                args = args.Take(at).Concat(args.Skip(at + 3)).ToArray();
            }
            if (args.Length > 1)
                agent.PackagesDirectory = args[1];
            server.Start();
            Console.WriteLine("Stand-in server on {0} and https://{1}:{2}", server.HttpAddress, Server.SslHost, server.SslPort);
            Console.WriteLine("Queue a notification for the agent: GET {0}/standin/notify/NAME (e.g. kill-app)", server.HttpAddress);
            Console.WriteLine("A ticket for the next play: POST {0}/standin/lobby/ticket with the ticket's JSON", server.HttpAddress);
            Console.WriteLine("The cabinet's side: GET {0}/standin/cabinet/(credit|vouchers|meters|logs|enable|disable|notify/NAME[/TYPE]|add/SERIAL/KEY)", server.HttpAddress);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
