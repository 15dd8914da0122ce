/*
 * Checks the statistics: the status bar clock and share bar, achievement tooltips sliding in, and
 * the win and loss statistics screen with match and total figures. It also checks achievements
 * across restarts, the reset, save and read of GameStats, and totals written when a match is left
 * from the pause screen. Matches are ended by handing a base to the other side and running one
 * frame. Tests that restart reuse one app data folder, so the second start reads what the first
 * wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Hackwork.GameObjects;
using Hackwork.GuiElements;
using Hackwork.Screens;
using Microsoft.Xna.Framework;
using Wintellect.PowerCollections;
using Xunit;

namespace Hackwork.Tests
{
    public class StatsTests
    {
        /// <summary>
        /// Ends the match as its base changes hands, returns the text of the statistics screen's cells
        /// (win/loss label, then the player/Ai table and the totals table by "column,row") and
        /// clicks "Return to Menu".
        /// </summary>
        private static Dictionary<string, string> EndMatch(Hackwork h, GameScreen g, bool win)
        {
            // Win hands the AI base (index 1) to player 0, and loss hands the player base (index
            // 0) to owner 1.
            g.PlayerBases[win ? 1 : 0].ChangeOwner(win ? 0 : 1);
            h.RunOneFrame();
            StatsScreen s = Assert.IsType<StatsScreen>(TestGame.Top(h));
            // Keys are "label" and "table column,row", for example "mPlayerAiTable 0,1".
            var cells = new Dictionary<string, string> { { "label", TestGame.Field<Label>(s, "mWinLoseLabel").Text } };
            foreach (string table in new[] { "mPlayerAiTable", "mGlobalTable" })
                for (int c = 0; c < 4; ++c)
                    for (int r = 0; r < 4; ++r)
                        if (TestGame.Field<Table>(s, table).GetValueAt(c, r) is Label l)
                            cells[table + " " + c + "," + r] = l.Text;
            // Return to Menu must bring the main menu back on top before the cells are returned.
            TestGame.Click(h, TestGame.Field<Button>(s, "mMainMenuBtn"));
            Assert.IsType<MainMenuScreen>(TestGame.Top(h));
            return cells;
        }

        [Fact]
        public void StatusBarClockRunsAndShareBarFollowsNodeOwners()
        {
            using (Hackwork h = TestGame.Start())
            {
                GameScreen g = TestGame.StartSkirmish(h);
                // The player then owns two nodes: its base and this one.
                TestGame.Nodes(g).First(n => n.Owner == -1).ChangeOwner(0);
                // Running until 1.2 seconds have been played makes the clock read "00:01", past
                // one second and short of two.
                while (g.Gamestats.TimePlayed.TotalSeconds < 1.2)
                    h.RunOneFrame();

                StatusBar bar = TestGame.Field<StatusBar>(g, "mStatusBar");
                Assert.Equal("00:01", TestGame.Field<Label>(bar, "mTimeLabel").Text);
                float[] shares = TestGame.Field<ProgressBar>(bar, "mProgressBar").Percentages;
                // Taken as float so the division below gives fractions.
                float owned = TestGame.Nodes(g).Count(n => n.Owner >= 0);
                Assert.Equal(2, TestGame.Nodes(g).Count(n => n.Owner == 0));
                // Each share is that player's node count over all owned nodes; with 2 nodes for
                // player 0 and 1 for the AI, the shares are 2/3 and 1/3.
                Assert.Equal(new[] { 0, 1 }.Select(p => TestGame.Nodes(g).Count(n => n.Owner == p) / owned), shares);
            }
        }

        [Fact]
        public void AchievementEarnedSlidesInAtTheBottomOnce()
        {
            using (Hackwork h = TestGame.Start())
            {
                GameScreen g = TestGame.StartSkirmish(h);
                // Taking two neutral nodes earns Quickstarter once.
                foreach (Node n in TestGame.Nodes(g).Where(n => n.Owner == -1).Take(2).ToList())
                    n.ChangeOwner(0);
                // The list behind the Achievements property is read directly; each pair holds a
                // tooltip and its Second value.
                var slides = TestGame.Field<List<Pair<ToolTip, int>>>(g, "<Achievements>k__BackingField");
                Assert.Single(slides);
                Assert.Equal(new[] { Achievement.Quickstarter }, g.Gamestats.AchievementsDone);
                ToolTip t = slides[0].First;
                Assert.Equal("Quickstarter", ((Label)((Table)t.Label).GetValueAt(0, 0)).Text);

                // Frames run until the pair's Second reaches 2, at most 300 of them.
                for (int i = 0; i < 300 && slides[0].Second < 2; ++i)
                    h.RunOneFrame();
                Assert.Equal(2, slides[0].Second);
                // The tooltip ends 20 pixels above the bottom of the viewport, checked to zero
                // decimal places.
                Assert.Equal(h.GraphicsDevice.Viewport.Height - 20, t.Position.Y + t.Dimension.Y, 0);
            }
        }

        [Fact]
        public void StatisticsShowLossAndWinWithTotalsThatGrowAndSurviveARestart()
        {
            string appData = TestGame.NewAppData();
            using (Hackwork h = TestGame.Start(appData))
            {
                GameScreen g = TestGame.StartSkirmish(h);
                int first = TestGame.Nodes(g).Count;
                Dictionary<string, string> lost = EndMatch(h, g, false);
                Assert.Equal("Maybe next time...", lost["label"]);
                // After a loss the player's row reads Player, 0, 0, 0.0%, and the first AI's row
                // starts Ai 1, 2, 1.
                Assert.Equal(new[] { "Player", "0", "0", "0.0%" }, Enumerable.Range(0, 4).Select(c => lost["mPlayerAiTable " + c + ",1"]));
                Assert.Equal(new[] { "Ai 1", "2", "1" }, Enumerable.Range(0, 3).Select(c => lost["mPlayerAiTable " + c + ",2"]));
                // With one match played, rows 0 and 1 of the totals both equal that match's node
                // count.
                Assert.Equal(first.ToString(), lost["mGlobalTable 1,0"]);
                Assert.Equal(first.ToString(), lost["mGlobalTable 1,1"]);

                g = TestGame.StartSkirmish(h);
                int second = TestGame.Nodes(g).Count;
                Dictionary<string, string> won = EndMatch(h, g, true);
                Assert.Equal("Congratulations! You won!", won["label"]);
                Assert.Equal(new[] { "Player", "2", "1" }, Enumerable.Range(0, 3).Select(c => won["mPlayerAiTable " + c + ",1"]));
                // Row 0 holds this match's nodes, row 1 the sum over both matches, and rows 2 and
                // 3 are 1 each.
                Assert.Equal(new[] { second.ToString(), (first + second).ToString(), "1", "1" },
                    Enumerable.Range(0, 4).Select(r => won["mGlobalTable 1," + r]));
            }
            using (Hackwork h = TestGame.Start(appData))
            {
                GameStats stats = GameStats.Read(null, GameStats.GetDefaultPath());
                // Each match moved one base, so the saved totals show one node taken by the player
                // and one by the AI.
                Assert.Equal(new[] { 1, 1 }, new[] { stats.NodesTakenByPlayerTotal, stats.NodesTakenByAiTotal });
                Assert.True(stats.NodesInGameTotal > 0 && stats.TimePlayedTotal > TimeSpan.Zero);
            }
        }

        [Fact]
        public void AchievementsScreenAfterARestartMarksEarnedOnesWhite()
        {
            string appData = TestGame.NewAppData();
            Achievement[] earned;
            using (Hackwork h = TestGame.Start(appData))
            {
                GameScreen g = TestGame.StartSkirmish(h);
                EndMatch(h, g, true);
                // The earned achievements are copied before the game is disposed.
                earned = g.Gamestats.AchievementsDone.ToArray();
                Assert.Contains(Achievement.Destroyer, earned);
            }
            using (Hackwork h = TestGame.Start(appData))
            {
                TestGame.Click(h, TestGame.Field<Button>(TestGame.Top(h), "mAchievementsButton"));
                List<ToolTip> shown = TestGame.Field<List<ToolTip>>(TestGame.Top(h), "mAchievements");
                // One tooltip per Achievement value, in the order of sAchievementContent.
                Assert.Equal(Enum.GetValues(typeof(Achievement)).Length, shown.Count);
                for (int i = 0; i < shown.Count; ++i)
                {
                    Tuple<Achievement, string, string> a = GameStats.sAchievementContent[i];
                    Assert.Equal(a.Item2, ((Label)((Table)shown[i].Label).GetValueAt(0, 0)).Text);
                    // Earned achievements have a white border and the rest a gray one.
                    Assert.Equal(earned.Contains(a.Item1) ? Color.White : Color.Gray, shown[i].BorderColor);
                }
            }
        }

        [Fact]
        public void MatchFiguresStartAfreshEachMatchWhileTotalsAndAchievementsStay()
        {
            string path = Path.Combine(TestGame.NewAppData(), "stats.xml");
            GameStats stats = new GameStats { NodesInGame = 9, NodesLost = 2, SkillsUsed = 3, OnlyAppleTaken = false,
                TimePlayed = TimeSpan.FromMinutes(3), NodesInGameTotal = 40, TimePlayedTotal = TimeSpan.FromHours(1) };
            stats.NodesOwnedByPlayer.Add(5);
            stats.NodesTakenByPlayer.Add(4);
            stats.AchievementsDone.Add(Achievement.Thief);

            // Called after a campaign level built its map: the live node counts stay, the owned list grows.
            stats.ResetSingleGameStats(3);
            // Index 0 keeps 5 and indices 1 and 2 are added as 0, while NodesTakenByPlayer becomes
            // three zeros.
            Assert.Equal(new[] { 5, 0, 0 }, stats.NodesOwnedByPlayer);
            Assert.Equal(new[] { 0, 0, 0 }, stats.NodesTakenByPlayer);
            Assert.Equal(new[] { 9, 0, 0 }, new[] { stats.NodesInGame, stats.NodesLost, stats.SkillsUsed });
            // OnlyAppleTaken goes back to true and time played to zero.
            Assert.True(stats.OnlyAppleTaken);
            Assert.Equal(TimeSpan.Zero, stats.TimePlayed);

            // A match starts from the stats read from the file, where the live node counts are not kept.
            GameStats.Save(path, stats);
            GameStats read = GameStats.Read(null, path);
            // After a read the owned list starts empty, so a reset for two players gives two
            // zeros.
            read.ResetSingleGameStats(2);
            Assert.Equal(new[] { 0, 0 }, read.NodesOwnedByPlayer);
            Assert.Equal(0, read.NodesInGame);
            // Totals and achievements come through the save and the reset unchanged.
            Assert.Equal(40, read.NodesInGameTotal);
            Assert.Equal(TimeSpan.FromHours(1), read.TimePlayedTotal);
            Assert.Equal(new[] { Achievement.Thief }, read.AchievementsDone);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("<GameStats><NodesInGameTotal>many</NodesInGameTotal></GameStats>")]
        public void MissingOrBrokenFileGivesFreshStatsAndIsRemoved(string content)
        {
            string path = Path.Combine(TestGame.NewAppData(), "stats.xml");
            // The null row leaves no file at all.
            if (content != null)
                File.WriteAllText(path, content);
            GameStats stats = GameStats.Read(null, path);
            Assert.Equal(0, stats.NodesInGameTotal);
            Assert.Empty(stats.AchievementsDone);
            if (content != null)
                Assert.False(File.Exists(path));
        }

        [Fact]
        public void TotalsAreWrittenWhenTheMatchIsLeftFromThePauseScreen()
        {
            using (Hackwork h = TestGame.Start())
            {
                GameScreen g = TestGame.StartSkirmish(h);
                TestGame.Nodes(g).First(n => n.Owner == -1).ChangeOwner(0);
                // No stats file exists before the match is left.
                Assert.False(File.Exists(GameStats.GetDefaultPath()));

                // Status bar button 0 pauses the game, and pause button 3 leaves the match.
                TestGame.Click(h, TestGame.Field<List<Button>>(TestGame.Field<StatusBar>(g, "mStatusBar"), "mButtons")[0]);
                TestGame.Click(h, TestGame.Field<List<Button>>(TestGame.Top(h), "mButtons")[3]);
                Assert.IsType<MainMenuScreen>(TestGame.Top(h));
                GameStats stats = GameStats.Read(null, GameStats.GetDefaultPath());
                // NodesInGameTotal equals this match's node count, and the one node taken is
                // counted.
                Assert.Equal(TestGame.Nodes(g).Count, stats.NodesInGameTotal);
                Assert.Equal(1, stats.NodesTakenByPlayerTotal);
            }
        }
    }
}
