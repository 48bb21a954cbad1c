// Stand-in for the game's server: the console start, `dotnet run --project stubs/GameServer -- --port 8085 [--caterpillar-attack USER_ID]`.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Server server = new Server();
            server.Log = Console.WriteLine;
            int bound = server.Start(ReadOptions(server, args));
            Console.WriteLine("GameServer listening on " + server.Url);

            ManualResetEvent quit = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => quit.Set();
            quit.WaitOne();
            server.Stop();
            return bound > 0 ? 0 : 1;
        }

        /// <summary>
        /// The options: --port N (8085 when not given); --caterpillar-attack USER_ID (may be repeated): a caterpillar
        /// attack comes at each of that user's next farm loads with no attack open, once per time named, as the real server decides one. Returns the port.
        /// </summary>
        public static int ReadOptions(Server server, string[] args)
        {
            int port = 8085;
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
                else if (args[i] == "--caterpillar-attack")
                    server.State.AttackAtNextLoad.Add(int.Parse(args[i + 1]));
            }
            return port;
        }
    }
}
