/*
 * Drives the menu screens by clicking buttons that are fetched from private fields by name, then
 * checks which screen sits on top of the screen manager. It covers round trips from the main menu
 * to its sub-screens and back. It also covers campaign buttons that follow a hand-written settings
 * file, the link between the music slider and checkbox and their saving across a restart, and the
 * player limits and outcome of skirmish setup. Further tests check that drawing does not keep
 * making graphics resources, and the ProgressBar and Table layout rules. Tests that write files
 * give TestGame.Start a folder from TestGame.NewAppData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Hackwork.GameObjects;
using Hackwork.GuiElements;
using Hackwork.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Hackwork.Tests
{
    /// <summary>
    /// The main menu, the settings and skirmish setup screens, and the Table they are laid out in.
    /// </summary>
    public class MenuTests
    {
        /// <summary>
        /// Clicks a main menu entry, checks the screen it opens, clicks that screen's Back button
        /// and checks the menu is on top again.
        /// </summary>
        static void OpenAndGoBack<T>(Hackwork h, string entry, Func<T, Button> back) where T : Screen
        {
            // The menu is captured first so the last assertion can check by reference that Back
            // returns to this same instance.
            Screen menu = TestGame.Top(h);
            TestGame.Click(h, TestGame.Field<Button>(menu, entry));
            // Assert.IsType checks the exact screen type and returns it typed for the back
            // selector.
            T opened = Assert.IsType<T>(TestGame.Top(h));
            // The selector is per screen because each screen keeps its back button under a
            // different field; the load screen keeps it as the last of its button list.
            TestGame.Click(h, back(opened));
            Assert.Same(menu, TestGame.Top(h));
        }

        [Fact]
        public void MenuEntriesOpenTheirScreensAndBackReturns()
        {
            using (Hackwork h = TestGame.Start())
            {
                OpenAndGoBack<SkirmishSetupScreen>(h, "mSkirmishButton", s => TestGame.Field<Button>(s, "mBackBtn"));
                OpenAndGoBack<LoadSaveGameScreen>(h, "mLoadGameButton", s => TestGame.Field<List<Button>>(s, "mButtons").Last());
                OpenAndGoBack<AchievementScreen>(h, "mAchievementsButton", s => TestGame.Field<Button>(s, "mBackButton"));
                OpenAndGoBack<SettingsScreen>(h, "mSettingsButton", s => TestGame.Field<Button>(s, "mGoBack"));
                // After four round trips only the menu remains, so no sub-screen was left stacked
                // beneath it.
                Assert.Single(TestGame.Screens(h));
            }
        }

        [Theory]
        [InlineData(1)]
        [InlineData(3)]
        public void CampaignEntriesFollowTheUnlockedLevelAndPauseExitReturnsToTheMenu(int unlocked)
        {
            // The Hackwork subfolder is created first so settings.xml can be written into it
            // before the game starts and reads it.
            string appData = TestGame.NewAppData();
            Directory.CreateDirectory(Path.Combine(appData, "Hackwork"));
            // Only mCurrentTutorialLevel is given, and the menu must then show exactly that many
            // campaign buttons, for example three for a value of 3.
            File.WriteAllText(Path.Combine(appData, "Hackwork", "settings.xml"),
                "<GameSettings><mCurrentTutorialLevel>" + unlocked + "</mCurrentTutorialLevel></GameSettings>");
            using (Hackwork h = TestGame.Start(appData))
            {
                Screen menu = TestGame.Top(h);
                List<Button> campaign = TestGame.Field<List<Button>>(menu, "mCampaignButtons");
                Assert.Equal(unlocked, campaign.Count);

                // The last button is the highest unlocked level, so the campaign logic's mLevel
                // must equal unlocked.
                TestGame.Click(h, campaign.Last());
                GameScreen game = Assert.IsType<GameScreen>(TestGame.Top(h));
                Assert.Equal(GameScreen.GameMode.Tutorial, game.Mode);
                Assert.Equal(unlocked, TestGame.Field<int>(TestGame.Field<CampaignLogicProvider>(game, "mCampaignLogic"), "mLevel"));

                StatusBar bar = TestGame.Field<StatusBar>(game, "mStatusBar");
                // Status bar button 0 opens the pause screen, and pause button 3 leaves the match.
                TestGame.Click(h, TestGame.Field<List<Button>>(bar, "mButtons")[0]);
                PauseScreen pause = Assert.IsType<PauseScreen>(TestGame.Top(h));
                TestGame.Click(h, TestGame.Field<List<Button>>(pause, "mButtons")[3]);
                // Comparing the whole stack with the menu alone shows that both the pause screen
                // and the game were removed.
                Assert.Equal(new Screen[] { menu }, TestGame.Screens(h));
            }
        }

        [Fact]
        public void SettingsFollowEachOtherAreWrittenAtExitAndReadAtTheNextStart()
        {
            // The same folder goes to both starts, so the second game reads what the first one
            // wrote.
            string appData = TestGame.NewAppData();
            using (Hackwork h = TestGame.Start(appData))
            {
                Screen menu = TestGame.Top(h);
                TestGame.Click(h, TestGame.Field<Button>(menu, "mSettingsButton"));
                SettingsScreen settings = (SettingsScreen)TestGame.Top(h);
                Slider music = TestGame.Field<Slider>(settings, "mMusicSlider");
                Checkbox musicOn = TestGame.Field<Checkbox>(settings, "mMusicCheckbox");

                // Unticking the box silences the slider; moving the slider ticks the box again.
                Assert.True(TestGame.Press(musicOn, musicOn.Position + new Vector2(2, 2)));
                TestGame.Frames(h);
                // After one frame both the slider and the stored setting are at 0.
                Assert.Equal(0, music.Value);
                Assert.Equal(0, h.GameSettings.mBackgroundMusicVolume);
                // 40 % of the slider's track, from a whole pixel so the value is not rounded down.
                Assert.True(TestGame.Press(music, new Vector2((float)Math.Ceiling(music.Position.X) + (music.Dimension.X - 15) * 0.4f, music.Position.Y + 2)));
                TestGame.Frames(h);
                // The setting must come out as exactly 40, not 39, which the whole-pixel start
                // guards against.
                Assert.Equal(40, h.GameSettings.mBackgroundMusicVolume);
                // Moving the slider must tick the music checkbox again.
                Assert.True(musicOn.Checked);

                TestGame.Click(h, TestGame.Field<Button>(settings, "mGoBack"));
                TestGame.Click(h, TestGame.Field<Button>(menu, "mExitButton"));
                // The stack is checked empty before the save is triggered by hand below.
                Assert.Empty(TestGame.Screens(h));
                // What MonoGame does once the exit asked for by the screen manager ends its loop: settings are saved,
                // without APPDATA, as on Linux, in the user's application data folder.
                Environment.SetEnvironmentVariable("APPDATA", null);
                // On .NET without APPDATA, the application data folder comes from XDG_CONFIG_HOME,
                // so the file lands in appData for the second start.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
                // DoExiting is a non-public instance method of MonoGame's Game, so it is called
                // through reflection on h.
                typeof(Game).GetMethod("DoExiting", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(h, null);
                // Cleared again so later tests in the process see no leftover override.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            }
            using (Hackwork h = TestGame.Start(appData))
            {
                // The value read at start reaches both GameSettings and the slider of a freshly
                // opened settings screen.
                Assert.Equal(40, h.GameSettings.mBackgroundMusicVolume);
                TestGame.Click(h, TestGame.Field<Button>(TestGame.Top(h), "mSettingsButton"));
                Assert.Equal(40, TestGame.Field<Slider>(TestGame.Top(h), "mMusicSlider").Value);
            }
        }

        [Fact]
        public void SkirmishSetupStartsTheMatchWithTheChosenPlayers()
        {
            using (Hackwork h = TestGame.Start())
            {
                Screen menu = TestGame.Top(h);
                TestGame.Click(h, TestGame.Field<Button>(menu, "mSkirmishButton"));
                SkirmishSetupScreen setup = (SkirmishSetupScreen)TestGame.Top(h);
                List<Checkbox> hard = TestGame.Field<List<Checkbox>>(setup, "mAiHardBtn");
                List<ColorPicker> colors = TestGame.Field<List<ColorPicker>>(setup, "mColors");

                // Seven AIs at most, one at least.
                for (int i = 0; i < 8; i++)
                    TestGame.Click(h, TestGame.Field<Button>(setup, "mAddPlayerBtn"));
                // Eight rows, the player plus seven AIs, after eight adds: adds beyond the limit
                // are ignored.
                Assert.Equal(8, hard.Count);
                for (int i = 0; i < 8; i++)
                    TestGame.Click(h, TestGame.Field<Button>(setup, "mRemovePlayerBtn"));
                // Eight removes leave two rows, the player and one AI.
                Assert.Equal(2, hard.Count);
                // Back to three rows, so indices 1 and 2 are the two AIs.
                TestGame.Click(h, TestGame.Field<Button>(setup, "mAddPlayerBtn"));

                // Ticking hard[2] makes the second AI hard while the first stays easy, which gives
                // the AiEasy, AiHard order asserted below.
                Assert.True(TestGame.Press(hard[2], hard[2].Position + new Vector2(2, 2)));
                // Changing the second picker's colour must still leave all three colours distinct,
                // as checked below.
                TestGame.Click(h, TestGame.Field<Button>(colors[1], "mButton"));
                TestGame.Click(h, TestGame.Field<Button>(setup, "mStartGameBtn"));

                GameScreen game = Assert.IsType<GameScreen>(TestGame.Top(h));
                Assert.Equal(new[] { AiLevel.AiEasy, AiLevel.AiHard }, game.Ais.Select(a => a.Level));
                List<Color> playerColors = TestGame.Field<List<Color>>(game, "mPlayerColors");
                // The game's player colours follow the pickers in order.
                Assert.Equal(colors.Select(c => c.ToColor()), playerColors);
                Assert.Equal(3, playerColors.Distinct().Count());
                Assert.Equal(175f, TestGame.Field<float>(game, "mMapSize"));

                // The statistics screen's Return to Menu removes the match and shows the menu.
                h.ScreenManager.AddScreen(new StatsScreen(h, game, false, game.Gamestats));
                // Frames run before the top screen is read, so the added stats screen is in place
                // when its button is fetched.
                TestGame.Frames(h);
                TestGame.Click(h, TestGame.Field<Button>(TestGame.Top(h), "mMainMenuBtn"));
                // Only the menu remains: the stats screen and the match are both gone.
                Assert.Equal(new Screen[] { menu }, TestGame.Screens(h));
            }
        }

        /// <summary>
        /// The graphics resources MonoGame has made and not yet released.
        /// </summary>
        static int GraphicsResources(Hackwork h)
        {
            // The count is read through a private MonoGame field by name, so a renamed field
            // breaks this helper rather than the game.
            return TestGame.Field<List<WeakReference>>(h.GraphicsDevice, "_resources").Count;
        }

        [Fact]
        public void ColourPickersAndTheInstructorDrawWithoutANewTextureEachFrame()
        {
            using (Hackwork h = TestGame.Start())
            {
                Screen menu = TestGame.Top(h);
                TestGame.Click(h, TestGame.Field<Button>(menu, "mSkirmishButton"));
                // The count taken after the screen opens must match the count after ten more
                // frames; any texture made per frame by the colour pickers would raise it.
                int made = GraphicsResources(h);
                TestGame.Frames(h, 10);
                Assert.Equal(made, GraphicsResources(h));

                TestGame.Click(h, TestGame.Field<Button>(TestGame.Top(h), "mBackBtn"));
                // The first campaign level shows the instructor, whose drawing is checked the same
                // way.
                TestGame.Click(h, TestGame.Field<List<Button>>(menu, "mCampaignButtons")[0], 10);
                made = GraphicsResources(h);
                TestGame.Frames(h, 10);
                Assert.Equal(made, GraphicsResources(h));
            }
        }

        [Fact]
        public void TwoColourBarShowsBothColoursFromItsOrigin()
        {
            using (Hackwork h = TestGame.Start())
            {
                ProgressBar bar = new ProgressBar(h, TestGame.Top(h), Vector2.Zero, new Vector2(100, 4), Color.Red, Color.Blue, 0.4f);
                // An origin of (10, 0) shifts the 100-wide bar to x 10 to 110 in the 120-wide
                // target: red over the first 40 %, up to x 50, then blue up to x 110.
                bar.Origin = new Vector2(10, 0);
                RenderTarget2D target = new RenderTarget2D(h.GraphicsDevice, 120, 4);
                h.GraphicsDevice.SetRenderTarget(target);
                h.GraphicsDevice.Clear(Color.Black);
                h.SpriteBatch.Begin();
                bar.Draw();
                h.SpriteBatch.End();
                h.GraphicsDevice.SetRenderTarget(null);
                Color[] pixels = new Color[120 * 4];
                target.GetData(pixels);
                // The sampled pixels sit in the first row, so the index is x. Pixel 5 lies left of
                // the bar and is black, 30 is red, 80 is blue, and 115 lies past the end and is
                // black.
                Assert.Equal(new[] { Color.Black, Color.Red, Color.Blue, Color.Black }, new[] { 5, 30, 80, 115 }.Select(x => pixels[x]));
            }
        }

        [Fact]
        public void TableSizesFromWidestAndHighestCellsAndHandsItsOriginToNestedCells()
        {
            using (Hackwork h = TestGame.Start())
            {
                Screen s = TestGame.Top(h);
                Table table = new Table(h, s);
                table.XCellspacing = 10;
                table.YCellspacing = 5;
                table.SetValueAt(0, 0, "Name");
                Label name = (Label)table.GetValueAt(0, 0);
                Table inner = new Table(h, s);
                Button button = new Button(h, s, "Go", Vector2.Zero, new Vector2(80, 30), "Textures/MenuButton", "Textures/MenuButtonHovered");
                inner.SetValueAt(0, 0, button);
                table.SetValueAt(1, 1, inner);
                // Column 0 is as wide as the label and column 1 as wide as the 80-pixel button,
                // with 10 between them; rows work the same way with 30 and 5. So the table is
                // name.Dimension + (90, 35).
                Assert.Equal(name.Dimension + new Vector2(10 + 80, 5 + 30), table.Dimension);

                // Origin and Position add up: (100, 200) + (10, 20) gives (110, 220).
                table.Origin = new Vector2(100, 200);
                table.Position = new Vector2(10, 20);
                h.SpriteBatch.Begin();
                table.Draw();
                h.SpriteBatch.End();
                // Drawn and hit at the table's Origin + Position plus the first column and row.
                Vector2 cell = new Vector2(110, 220) + name.Dimension + new Vector2(10, 5);
                // A miss two pixels before the cell corner and a hit two pixels after it place the
                // button's corner within two pixels of the computed cell.
                Assert.False(TestGame.Press(button, cell - new Vector2(2, 2)));
                Assert.True(TestGame.Press(button, cell + new Vector2(2, 2)));
                Assert.True(button.WasClickedOnce);

                // Emptying the last row shrinks the table to the rows left.
                table.RemoveValueAt(1, 1);
                Assert.Equal(name.Dimension, table.Dimension);
                // The emptied cell reads back as null.
                Assert.Null(table.GetValueAt(1, 1));
            }
        }
    }
}
