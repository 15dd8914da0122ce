/*
 * Checks the start: the main menu opens in an 800 by 600 back buffer, and background music plays
 * and stays stopped once stopped. A separate dotnet process then checks that --help and a
 * resolution without a height print their message and exit with code 1.
 */
using System.Diagnostics;
using System.IO;
using Hackwork.Screens;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Hackwork.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartOpensTheMainMenuInTheForcedResolution()
        {
            using (Hackwork h = TestGame.Start())
            {
                Assert.IsType<MainMenuScreen>(TestGame.Top(h));
                Assert.Equal(800, h.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.Equal(600, h.GraphicsDevice.PresentationParameters.BackBufferHeight);

                // The music plays from the start, and once stopped it stays stopped.
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                h.SoundManager.StopBackgroundMusic();
                TestGame.Frames(h);
                // Running a frame after stopping shows that nothing restarts the music.
                Assert.Equal(MediaState.Stopped, MediaPlayer.State);
            }
        }

        [Theory]
        [InlineData("--help", "Usage: Hackwork.exe [--benchmark [--resolution widthxheight]]")]
        [InlineData("--resolution 800", "Invalid resolution")]
        public void CommandLineErrorsPrintAndExitWithOne(string args, string output)
        {
            // The game is run from its own build folder, so Hackwork.dll is found by its bare
            // name.
            ProcessStartInfo info = new ProcessStartInfo("dotnet", "Hackwork.dll " + args);
            info.RedirectStandardOutput = true;
            info.WorkingDirectory = Path.GetDirectoryName(typeof(Hackwork).Assembly.Location);
            using (Process p = Process.Start(info))
            {
                // All output is read before waiting, so the child cannot stall on a full pipe.
                string printed = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(output, printed.Trim());
                // Both errors end the process with exit code 1.
                Assert.Equal(1, p.ExitCode);
            }
        }
    }
}
