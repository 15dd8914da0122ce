/*
 * Parses the command-line switches, then runs the game with them and disposes it when Run returns.
 */
using System;

namespace Hackwork
{
    static class Program
    {
        private static void Main(string[] args)
        {
            var benchmark = false;
            var resolutionWasSet = false;
            var width = -1;
            var height = -1;
            // --resolution only raises a flag; the next argument that is neither switch is read as
            // WIDTHxHEIGHT, e.g. "1280x720" splits into 1280 and 720. Width and height stay -1
            // when no resolution is given, and a part that fails TryParse becomes 0.
            foreach (var arg in args)
            {
                // --help prints usage and quits with exit code 1 before any game is created.
                if (arg == "--help")
                {
                    Console.WriteLine("Usage: Hackwork.exe [--benchmark [--resolution widthxheight]]");
                    Environment.Exit(1);
                }
                if (arg == "--benchmark")
                    benchmark = true;
                else if (arg == "--resolution")
                    resolutionWasSet = true;
                else if (resolutionWasSet)
                {
                    if (arg.IndexOf("x", StringComparison.Ordinal) < 0)
                    {
                        Console.WriteLine("Invalid resolution");
                        Environment.Exit(1);
                    }
                    var resolution = arg.Split('x');
                    int.TryParse(resolution[0], out width);
                    int.TryParse(resolution[1], out height);
                }
            }
            using (Hackwork game = new Hackwork(benchmark, width, height))
            {
                game.Run();
            }
        }
    }
}
