using System;

namespace Start
{
    /// <summary>
    /// Starts the game: builds the startup scene, runs frames until the game waits at the login
    /// screen or the farm, then reads commands from standard input (see CommandRunner). At the end
    /// of the input it prints the screen and quits the application as the engine does.
    /// The game server's address comes from env GAME_SERVER_URL, the saved data's folder from env
    /// GAME_DATA_DIR.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            CommandRunner runner = new CommandRunner(Console.Out);
            if (!runner.Boot())
            {
                Console.WriteLine("The game did not reach the login screen or the farm within " + runner.MaxBootFrames + " frames.");
            }

            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (!runner.Execute(line))
                {
                    return 0;
                }
            }
            runner.Execute("screen");
            runner.Execute("quit");
            return 0;
        }
    }
}
