/*
 * Checks saving and loading. A skirmish is saved from the pause screen and reloaded through the
 * main menu's load screen. The benchmark start is run with and without its map, a campaign level
 * is saved in the middle of its instruction steps, and unreadable slot files are read. The State
 * string is the yardstick for "the same game" before and after a load. It joins every node's
 * position, owner and virus count with the time played and the camera position.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Hackwork.GameObjects;
using Hackwork.GuiElements;
using Hackwork.Screens;
using Xunit;

namespace Hackwork.Tests
{
    public class SaveTests
    {
        /// <summary>
        /// Clicks the screen's button of that index in its mButtons.
        /// </summary>
        private static void ClickButton(Hackwork h, object screen, int index)
        {
            // Used for screens that keep their buttons in a list, where the index picks the
            // action.
            TestGame.Click(h, TestGame.Field<List<Button>>(screen, "mButtons")[index]);
        }

        /// <summary>
        /// What a player sees of a game: each node's place, owner and viruses, the time played and the camera.
        /// </summary>
        private static string State(GameScreen g)
        {
            // Nodes are joined in mNodes order, so two states match only if the graph order also
            // survives the save.
            IEnumerable<string> nodes = TestGame.Field<List<Node>>(g.Graph, "mNodes")
                .Select(n => n.Position + " " + n.Owner + " " + n.TotalVirusCount);
            return string.Join("; ", nodes) + " | " + g.Gamestats.TimePlayed + " | " + g.Camera.Position;
        }

        [Fact]
        public void SkirmishSavedFromThePauseScreenLoadsFromTheMainMenu()
        {
            using (Hackwork h = TestGame.Start())
            {
                // One update a frame, so the game loaded is compared before it runs.
                h.IsFixedTimeStep = false;
                GameScreen game = TestGame.StartSkirmish(h);
                // Thirty frames give a nonzero time played and a state worth comparing.
                TestGame.Frames(h, 30);
                // Status bar button 0 pauses the game, and pause button 1 opens the save screen.
                ClickButton(h, TestGame.Field<StatusBar>(game, "mStatusBar"), 0);
                PauseScreen pause = (PauseScreen)TestGame.Top(h);
                ClickButton(h, pause, 1);
                // Its button 0 saves, after which the pause screen is back on top.
                ClickButton(h, TestGame.Top(h), 0);
                Assert.Same(pause, TestGame.Top(h));
                string saved = State(game);

                // Pause button 3 leaves to the main menu.
                ClickButton(h, pause, 3);
                TestGame.Click(h, TestGame.Field<Button>(TestGame.Top(h), "mLoadGameButton"));
                TestGame.Click(h, TestGame.Field<List<Button>>(TestGame.Top(h), "mButtons")[0], 1);

                GameScreen loaded = (GameScreen)TestGame.Top(h);
                // After loading, the stack is the menu with the loaded game above it: two screens.
                Assert.IsType<MainMenuScreen>(TestGame.Screens(h)[0]);
                Assert.Equal(2, TestGame.Screens(h).Count);
                Assert.Equal(saved, State(loaded));
                TestGame.Frames(h, 30);
                // The loaded game keeps counting from the saved time and passes the original's
                // total.
                Assert.True(loaded.Gamestats.TimePlayed > game.Gamestats.TimePlayed);
            }
        }

        [Fact]
        public void BenchmarkStartsWithTheMapAboveTheMainMenu()
        {
            using (Hackwork h = TestGame.Start(benchmark: true))
            {
                Assert.IsType<MainMenuScreen>(TestGame.Screens(h)[0]);
                GameScreen map = (GameScreen)TestGame.Top(h);
                // Eight player bases and more nodes than bases.
                Assert.Equal(8, map.PlayerBases.Count);
                Assert.True(TestGame.Field<List<Node>>(map.Graph, "mNodes").Count > 8);
            }
        }

        [Fact]
        public void BenchmarkWithoutTheMapPrintsAndExitsWithOne()
        {
            // Runs the built game as its own dotnet process, starting in a fresh empty working
            // directory, where the map fails to load.
            ProcessStartInfo info = new ProcessStartInfo("dotnet",
                Path.Combine(Path.GetDirectoryName(typeof(Hackwork).Assembly.Location), "Hackwork.dll") + " --benchmark");
            info.RedirectStandardOutput = true;
            info.WorkingDirectory = TestGame.NewAppData();
            using (Process p = Process.Start(info))
            {
                // All output is read before waiting, so the child cannot stall on a full pipe.
                string printed = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal("Failed to load benchmark map.", printed.Trim());
                Assert.Equal(1, p.ExitCode);
            }
        }

        [Fact]
        public void CampaignLevelSavedWhileItsInstructionsRunGoesOnAfterReading()
        {
            using (Hackwork h = TestGame.Start())
            {
                // A level-2 English campaign game is added directly to the screen manager, without
                // the menu.
                GameScreen game = new GameScreen(h, 2, CampaignLang.English);
                h.ScreenManager.AddScreen(game);
                TestGame.Frames(h, 5);
                // On to the second step, which shows no instructor image.
                TestGame.Click(h, TestGame.Field<Button>(TestGame.Field<CampaignLogicProvider>(game, "mCampaignLogic"), "mNextButton"), 5);
                // Slot 1 is written and read back from the same path.
                string file = LoadSaveGameScreen.GetSlotPath(1);
                GameScreen.Save(file, game);
                GameScreen read = GameScreen.Read(file, h);
                Assert.Equal(State(game), State(read));
                // The read game replaces the original on the stack before its instructions go on.
                h.ScreenManager.RemoveScreen(game);
                h.ScreenManager.AddScreen(read);

                CampaignLogicProvider logic = TestGame.Field<CampaignLogicProvider>(read, "mCampaignLogic");
                List<InstructionStep> steps = TestGame.Field<List<InstructionStep>>(logic, "mInstructions");
                // The list shrinks as steps are read, so three are left after the saved step.
                Assert.Equal(3, steps.Count);
                // The third step draws the instructor's image and name.
                TestGame.Click(h, TestGame.Field<Button>(logic, "mNextButton"), 5);
                // One more Next click reads a step and leaves two.
                Assert.Equal(2, steps.Count);
            }
        }

        [Fact]
        public void UnreadableSlotsGiveNullAndAMessage()
        {
            using (Hackwork h = TestGame.Start())
            {
                // Reading slot 0 before the test has written it gives null.
                Assert.Null(GameScreen.Read(LoadSaveGameScreen.GetSlotPath(0), h));
                // Well-formed XML that is not a saved game also gives null.
                File.WriteAllText(LoadSaveGameScreen.GetSlotPath(0), "<settings/>");
                Assert.Null(GameScreen.Read(LoadSaveGameScreen.GetSlotPath(0), h));

                TestGame.Click(h, TestGame.Field<Button>(TestGame.Top(h), "mLoadGameButton"));
                ClickButton(h, TestGame.Top(h), 0);
                // Choosing that slot on the load screen shows a message box instead of a game.
                Assert.IsType<MessageBoxScreen>(TestGame.Top(h));
            }
        }
    }
}
