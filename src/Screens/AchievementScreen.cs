/*
 * Shows every achievement from GameStats as a bordered tooltip in a two-column table, marking
 * those found in the saved stats. LoadContent builds the tooltips once. Update re-centres the
 * layout above the back button every frame, and the back button or Escape removes the screen from
 * the ScreenManager.
 */
using System;
using System.Collections.Generic;
using Hackwork.GameObjects;
using Hackwork.GuiElements;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Hackwork.Screens
{
    public class AchievementScreen : Screen, IKeyboardReceiver
    {
        private List<ToolTip> mAchievements;
        private Table mLayout;
        private Button mBackButton;

        public AchievementScreen(Hackwork h)
            : base(h)
        {
            mAchievements = new List<ToolTip>();
            mLayout = new Table(h, this);
            mBackButton = new Button(h, this, "Back", Vector2.Zero, Vector2.Zero, "Textures/MenuButton",
                                     "Textures/MenuButtonHovered");
            mBackButton.FitToTextSize = true;

            Title.Text = "Achievements";
        }

        public override void LoadContent()
        {
            // Registration happens in LoadContent, so it runs when ScreenManager.AddScreen loads
            // this screen.
            InputManager.AddKeyboardReceiver(this, 1);
            // read preference file to check which achievements are achieved

            GameStats stats = GameStats.Read(null, GameStats.GetDefaultPath());

            foreach (var entry in GameStats.sAchievementContent)
            {
                var toolTip = GameStats.CreateAchievementToolTip(entry.Item1, Hackwork, this);
                // Achieved entries get a white border; all others are grey and have flicker turned
                // off.
                toolTip.BorderColor = stats.AchievementsDone.Contains(entry.Item1) ? Color.White : Color.Gray;
                if (toolTip.BorderColor != Color.White)
                    toolTip.Flicker = false;
                Table content = (Table)toolTip.Label;
                // Cell (0, 1) of the tooltip's table is taken as the description label. It is
                // word-wrapped at width 460 inside a 500-wide tooltip, and ComputeDimensions then
                // re-measures the content.
                var description = (Label)content.GetValueAt(0, 1);
                description.AutoWordBreak = true;
                description.Dimension = new Vector2(460, 10);
                toolTip.Dimension = new Vector2(500, toolTip.Dimension.Y);

                content.ComputeDimensions();
                mAchievements.Add(toolTip);
            }

            // The first ceil(n / 2) achievements fill column 0 and the rest fill column 1 from row
            // 0; e.g. 7 achievements give rows 0–3 on the left and rows 0–2 on the right.
            for (int i = 0; i < mAchievements.Count; i++)
            {
                if (i < Math.Ceiling(mAchievements.Count / 2.0f))
                    mLayout.SetValueAt(0, i, mAchievements[i]);
                else
                    mLayout.SetValueAt(1, i - (int)Math.Ceiling(mAchievements.Count / 2.0f), mAchievements[i]);
            }
        }

        public override void Update(bool coveredByOtherScreen)
        {
            base.Update(coveredByOtherScreen);

            // The layout is recomputed every frame and lifted by half the back button's height;
            // this runs even while the screen is covered.
            mLayout.Center();
            mLayout.Position = new Vector2(mLayout.Position.X,
                                           mLayout.Position.Y - mBackButton.Dimension.Y / 2f);

            mBackButton.MoveToBottomLeft();

            // Clicks are handled only when this is the top screen.
            if (coveredByOtherScreen)
                return;

            if (mBackButton.WasClickedOnce)
            {
                Hackwork.ScreenManager.RemoveScreen(this);
            }
        }

        public override void Draw()
        {
            Hackwork.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            DrawTitle();
            DrawHackworkLogo();

            AlphablendScreenBelow();
            mLayout.Draw();
            mBackButton.Draw();

            Hackwork.SpriteBatch.End();
        }

        public override void UnloadContent()
        {
        }

        public void ReceiveKeyboardInput()
        {
            if (InputManager.IsKeyPressedOnce(Keys.Escape))
            {
                Hackwork.ScreenManager.RemoveScreen(this);
            }
        }
    }
}
