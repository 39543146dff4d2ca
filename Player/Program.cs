// The Player: does Unity's part for this game. It starts at BeginScene, runs the frames and
// takes typed commands from standard input, one a line (see README.md).
//   dotnet run --project Player -- [--seed N] [--prefs FILE]
using System;

namespace Player
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int? seed = null;
            string prefs = "PlayerPrefs.txt";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--seed") seed = int.Parse(args[i + 1]);
                else if (args[i] == "--prefs") prefs = args[i + 1];
            }
            Commands.Start(prefs, seed);
            string line;
            while ((line = Console.ReadLine()) != null)
                if (!Commands.Run(line)) return;
            Commands.Run("quit");
        }
    }
}
