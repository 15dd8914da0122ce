/*
 * Shows the end-of-match results screen, which plays a win or loss sound, fills a per-participant
 * table and a table of all-time totals from the given stats, and grants achievements once, all in
 * the constructor. Each frame, Update records whether another screen covers this one and, if not,
 * handles the menu button and re-lays out the label and tables. Draw reads that recorded flag, so
 * Update must run first. The Escape key and the menu button both remove this screen and the game
 * screen and stop sound effects.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Globalization;
using Hackwork.GameObjects;
using Hackwork.GuiElements;

namespace Hackwork.Screens
{
    /// <summary>
    /// Displays various in-game statistics after a match has finished.
    /// </summary>
    class StatsScreen : Screen, IKeyboardReceiver
    {
        private GameScreen mGame;
        private Button mMainMenuBtn;
        private Label mWinLoseLabel;
        private Table mPlayerAiTable, mGlobalTable;
        private bool mCovered;
        
        /// <param name="playerWon">True when the player owns all Nodes, false
        /// if he lost. If false, it means that an Ai owns all Nodes</param>
        public StatsScreen(Hackwork h, GameScreen game, bool playerWon, GameStats stats)
            : base(h)
        {
            mGame = game;
            Title.Text = "Statistics";
            mMainMenuBtn = new Button(h, this, "Return to Menu",
                new Vector2(20, 50), "Textures/MenuButton", "Textures/MenuButtonHovered",
                true, true);

            // The text starts empty and is filled in by the win or loss branch below, which also
            // sets its color.
            mWinLoseLabel = new Label(h, this, "", "Fonts/JuraBig", Color.White, 0.7f);
            if (playerWon)
            {
                h.SoundManager.PlaySound("SoundEffects/WinningSoundFirework", 0, 0);
                h.SoundManager.PlaySound("SoundEffects/WinningSoundTada", 0, 0);
                mWinLoseLabel.Text = "Congratulations! You won!";
                mWinLoseLabel.Color = new Color(0, 255, 0);
            }
            else
            {
                h.SoundManager.PlaySound("SoundEffects/LostSound", 0, 0);
                mWinLoseLabel.Text = "Maybe next time...";
                mWinLoseLabel.Color = new Color(255, 0, 0);
            }

            // Build tables
            mPlayerAiTable = new Table(h, this);
            // Headline
            mPlayerAiTable.SetValueAt(1, 0, "Nodes Owned");
            mPlayerAiTable.SetValueAt(2, 0, "Nodes Taken");
            mPlayerAiTable.SetValueAt(3, 0, "Map Owned");
            // Ai stats
            for (int i = 0; i < stats.NodesOwnedByPlayer.Count; ++i)
            {
                // Row i+1 holds entry i of the stats lists, and row 0 holds the headings. Row 1 is
                // relabelled "Player" after the loop, so entry 0 is the player's and the Ai labels
                // are shifted by one. The loop also expects NodesTakenByPlayer to have at least as
                // many entries as NodesOwnedByPlayer.
                mPlayerAiTable.SetValueAt(0, i + 1, "Ai " + i);
                mPlayerAiTable.SetValueAt(1, i + 1,
                    stats.NodesOwnedByPlayer[i].ToString(CultureInfo.InvariantCulture));
                mPlayerAiTable.SetValueAt(2, i + 1,
                    stats.NodesTakenByPlayer[i].ToString(CultureInfo.InvariantCulture));
                // The share of the map is the owned node count over NodesInGame, as a percentage
                // with one decimal. For example, 5 of 20 nodes gives "25.0%".
                mPlayerAiTable.SetValueAt(3, i + 1,
                    (((float)stats.NodesOwnedByPlayer[i] / (float)stats.NodesInGame) * 100).ToString("0.0") + "%");
            }
            // player stats
            mPlayerAiTable.SetValueAt(0, 1, "Player");
            mPlayerAiTable.XCellspacing = 30;
            // Global stats
            mGlobalTable = new Table(h, this);
            mGlobalTable.SetValueAt(0, 0, "Total number of Nodes in this game:");
            mGlobalTable.SetValueAt(1, 0, stats.NodesInGame.ToString(CultureInfo.InvariantCulture));
            mGlobalTable.SetValueAt(0, 1, "Total number of nodes ever:");
            mGlobalTable.SetValueAt(1, 1, stats.NodesInGameTotal.ToString(CultureInfo.InvariantCulture));
            mGlobalTable.SetValueAt(0, 2, "Nodes taken by player over all time:");
            mGlobalTable.SetValueAt(1, 2, stats.NodesTakenByPlayerTotal.ToString(CultureInfo.InvariantCulture));
            mGlobalTable.SetValueAt(0, 3, "Nodes taken by the AI over all time:");
            mGlobalTable.SetValueAt(1, 3, stats.NodesTakenByAiTotal.ToString(CultureInfo.InvariantCulture));
            mGlobalTable.XCellspacing = 50;
            mGlobalTable.CellAlignment = TableAlign.Left;

            // From here on, each achievement needs a player win. Every achievement except Pwnage
            // also needs skirmish mode.
            if (playerWon && game.Mode == GameScreen.GameMode.Skirmish)
            {
                game.AchievementReached(Achievement.Destroyer);
            }

            // Pwnage has no mode check, but it needs exactly seven Ais, all at the hard level.
            if (playerWon && game.Ais.Count == 7)
            {
                bool allHard = true;
                // The loop does not stop at the first non-hard Ai. Any single one clears allHard.
                foreach (Ai ai in game.Ais)
                {
                    if (ai.Level != AiLevel.AiHard)
                    {
                        allHard = false;
                    }
                }
                if (allHard)
                {
                    game.AchievementReached(Achievement.Pwnage);
                }
            }

            // Scrimper, Egoist and AppleFanboy read counters from the game's own Gamestats, not
            // from the stats parameter used for the tables.
            if (playerWon && game.Gamestats.SkillsUsed == 0 && game.Mode == GameScreen.GameMode.Skirmish)
            {
                game.AchievementReached(Achievement.Scrimper);
            }

            if (playerWon && game.Gamestats.NodesLost == 0 && game.Mode == GameScreen.GameMode.Skirmish)
            {
                game.AchievementReached(Achievement.Egoist);
            }

            if (playerWon && game.Gamestats.OnlyAppleTaken && game.Mode == GameScreen.GameMode.Skirmish)
            {
                game.AchievementReached(Achievement.AppleFanboy);
            }
        }

        public override void LoadContent()
        {
            InputManager.AddKeyboardReceiver(this, 1);
        }

        public override void UnloadContent()
        {

        }

        public override void Update(bool coveredByOtherScreen)
        {
            base.Update(coveredByOtherScreen);
            // The flag is kept so that Draw can skip rendering while another screen is on top.
            mCovered = coveredByOtherScreen;

            // A covered screen ignores the button and skips layout for this frame.
            if (mCovered)
            {
                return;
            }

            // Removing the game screen as well means the user returns past the finished match
            // instead of to it.
            if (mMainMenuBtn.WasClickedOnce)
            {
                Hackwork.ScreenManager.RemoveScreen(this);
                Hackwork.ScreenManager.RemoveScreen(mGame);
                Hackwork.SoundManager.StopSoundEffects();
            }

            mWinLoseLabel.Position = new Vector2(0, 50);
            mPlayerAiTable.Position = new Vector2(0, 150);
            // The global table is placed 50 pixels below the bottom of the player table, so the
            // player table's Y position must be set first. The horizontal centering below runs
            // after these positions are set.
            mGlobalTable.Position = new Vector2(0, mPlayerAiTable.Position.Y + mPlayerAiTable.Dimension.Y + 50);

            mPlayerAiTable.CenterXPosition();
            mGlobalTable.CenterXPosition();
            mWinLoseLabel.CenterXPosition();

            mMainMenuBtn.MoveToBottomLeft();
            
        }

        public override void Draw()
        {
            // This relies on the flag stored by the latest Update.
            if (mCovered)
            {
                return;
            }
            // All drawing below happens between this Begin and the matching End, in call order.
            Hackwork.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            DrawTitle();
            DrawHackworkLogo();

            AlphablendScreenBelow();

            mMainMenuBtn.Draw();
            mWinLoseLabel.Draw();
            mPlayerAiTable.Draw();
            mGlobalTable.Draw();

            Hackwork.SpriteBatch.End();
        }



        #region InputHandling

        /// <summary>
        /// Called when the user pressed a key on the keyboard
        /// </summary>
        public void ReceiveKeyboardInput()
        {
            // Escape does the same as the menu button, except that the game screen is removed
            // before this one.
            if (InputManager.IsKeyPressedOnce(Keys.Escape))
            {
                Hackwork.ScreenManager.RemoveScreen(mGame);
                Hackwork.ScreenManager.RemoveScreen(this);
                Hackwork.SoundManager.StopSoundEffects();
            }
        }

        #endregion
    }
}
