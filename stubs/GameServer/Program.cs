// Stand-in for the game's server: the console start, `dotnet run --project stubs/GameServer -- --port 8085`.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8085;
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
            }

            Server server = new Server();
            server.Log = Console.WriteLine;
            int bound = server.Start(port);
            Console.WriteLine("GameServer listening on " + server.Url);

            ManualResetEvent quit = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => quit.Set();
            quit.WaitOne();
            server.Stop();
            return bound > 0 ? 0 : 1;
        }
    }
}
