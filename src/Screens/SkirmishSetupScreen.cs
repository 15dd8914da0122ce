/*
 * Sets up a skirmish game. A table holds one row per player: the human player first, then AI rows,
 * each with Hard, Medium and Easy checkboxes and a colour picker. Four parallel lists hold one
 * entry per row at the same index, and index 0 belongs to the human player, whose checkboxes are
 * created but never placed in the table. Each Update keeps colours distinct, handles the add,
 * remove, back and start buttons, keeps one difficulty per row checked, and lays out the controls.
 * Start replaces this screen with a GameScreen built from the AI levels, the colours and the
 * slider's map size. LoadContent must run before Update because it creates every control.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Hackwork.GuiElements;
using Hackwork.GameObjects;

namespace Hackwork.Screens
{
    class SkirmishSetupScreen : Screen, IKeyboardReceiver
    {
        /// <summary>
        /// Counts the human player's entry too, so there can be at most seven AI rows.
        /// </summary>
        private static int sMaxPlayerCount = 8;

        private List<Checkbox> mAiHardBtn;
        private List<Checkbox> mAiMediumBtn;
        private List<Checkbox> mAiEasyBtn;
        private List<ColorPicker> mColors;

        private Button mStartGameBtn;
        private Button mBackBtn;
        private Label mMapSizeLabel;

        private Button mAddPlayerBtn;
        private Button mRemovePlayerBtn;

        private Table mTableLayout;
        private Table mIncreaseDecreaseBtnLayout;

        private Slider mSizeSlider;

        private bool mCoveredByOtherScreen;

        #region Constructors / Destructors

        public SkirmishSetupScreen(Hackwork h)
            : base(h)
        {
            Title.Text = "Skirmish";
            // Keyboard input is registered in the constructor, with priority 1.
            InputManager.AddKeyboardReceiver(this, 1);
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// For each row whose box in toCheck changed: if the box was just unchecked it is checked
        /// again, so a row never loses its choice; if it was just checked, the same row's boxes in
        /// the other two lists are cleared. Update calls this once with each list as toCheck, which
        /// makes each row behave like a group of radio buttons. All three lists must have the same
        /// length.
        /// </summary>
        private void AdjustValues(List<Checkbox> toCheck, List<Checkbox> toUncheck, List<Checkbox> toUncheck2)
        {
            for (int i = 0; i < toCheck.Count; i++)
            {
                Checkbox c = toCheck[i];

                if (c.Changed)
                {
                    if (!c.Checked)
                    {
                        c.Checked = true;
                    }
                    else
                    {
                        toUncheck[i].Checked = false;
                        toUncheck2[i].Checked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Scans every picker, including the one currently being changed.
        /// </summary>
        private bool ColorTaken(int colorIndex)
        {
            foreach (ColorPicker c in mColors)
            {
                if (c.ColorIndex == colorIndex)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Searches from startIndex to the end and then wraps to the start. For example, if
        /// NumColors were 8, startIndex were 6 and indices 6 and 7 were taken, the search would go
        /// on to check 0 through 5. Returns -1 when every colour is taken.
        /// </summary>
        private int GetNextFreeColor(int startIndex)
        {
            for (int i = startIndex; i < ColorPicker.NumColors; i++)
            {
                if (!ColorTaken(i))
                {
                    return i;
                }
            }

            for (int i = 0; i < startIndex; i++)
            {
                if (!ColorTaken(i))
                {
                    return i;
                }
            }

            return -1;
        }
            

        #endregion

        #region Public Methods
        public override void LoadContent()
        {
            mAiHardBtn = new List<Checkbox>();
            mAiMediumBtn = new List<Checkbox>();
            mAiEasyBtn = new List<Checkbox>();
            mColors = new List<ColorPicker>();
            // Index 0 is the human player, with Easy preselected. Only its colour picker is placed
            // in the table.
            mAiHardBtn.Add(new Checkbox(Hackwork, this, "", false));
            mAiMediumBtn.Add(new Checkbox(Hackwork, this, "", false));
            mAiEasyBtn.Add(new Checkbox(Hackwork, this, "", true));
            mColors.Add(new ColorPicker(Hackwork, this));
            

            mStartGameBtn = new Button(
                Hackwork, this, "Start game", new Vector2(600, 500),
                "Textures/MenuButton", "Textures/MenuButtonHovered", false, true);

            mBackBtn = new Button(
                Hackwork, this, "Back", new Vector2(0, 500),
                "Textures/MenuButton", "Textures/MenuButtonHovered", false, true);

            mAddPlayerBtn = new Button(
                Hackwork, this, "Add Player", new Vector2(200, 500),
                "Textures/MenuButton", "Textures/MenuButtonHovered", false, true);

            mRemovePlayerBtn = new Button(
                Hackwork, this, "Remove Player", new Vector2(400, 500),
                "Textures/MenuButton", "Textures/MenuButtonHovered", false, true);

            mSizeSlider = new Slider(Hackwork, this, 50);
            mMapSizeLabel = new Label(Hackwork, this, "Map Size:", "", Color.White, 1f);

            mBackBtn.FitToTextSize = true;
            mAddPlayerBtn.FitToTextSize = true;
            mRemovePlayerBtn.FitToTextSize = true;
            mStartGameBtn.FitToTextSize = true;

            // table layout
            mTableLayout = new Table(Hackwork, this);
            mTableLayout.XCellspacing = 30;
            // SetValueAt takes the column first and the row second; row 0 holds the headings and
            // row 1 the human player.
            mTableLayout.SetValueAt(0, 0, "Player Name");
            mTableLayout.SetValueAt(1, 0, "Hard");
            mTableLayout.SetValueAt(2, 0, "Medium");
            mTableLayout.SetValueAt(3, 0, "Easy");
            mTableLayout.SetValueAt(4, 0, "Color");
            mTableLayout.SetValueAt(0, 1, "Player");

            mTableLayout.SetValueAt(4, 1, mColors[0]);

            mTableLayout.Position = new Vector2(mTableLayout.Position.X, 50);

            // inc / dec table
            mIncreaseDecreaseBtnLayout = new Table(Hackwork, this);
            mIncreaseDecreaseBtnLayout.SetValueAt(0, 0, mRemovePlayerBtn);
            mIncreaseDecreaseBtnLayout.SetValueAt(1, 0, mAddPlayerBtn);

            // Adds one AI, so the screen starts with two rows, which is the minimum RemovePlayer
            // allows.
            AddPlayer();
        }

        /// <summary>
        /// The new row sits at list index Count - 1 and at table row Count, because table row 0
        /// holds the headings. For example, the first call makes the lists two long, fills table
        /// row 2 and labels it "Ai 1". The new colour is the first free one, counting from 0.
        /// </summary>
        private void AddPlayer()
        {
            mAiHardBtn.Add(new Checkbox(Hackwork, this, "", false));
            mAiMediumBtn.Add(new Checkbox(Hackwork, this, "", false));
            mAiEasyBtn.Add(new Checkbox(Hackwork, this, "", true));
            mColors.Add(new ColorPicker(Hackwork, this, GetNextFreeColor(0)));

            mTableLayout.SetValueAt(0, mAiHardBtn.Count, "Ai " + (mAiHardBtn.Count - 1));
            mTableLayout.SetValueAt(1, mAiHardBtn.Count, mAiHardBtn[mAiHardBtn.Count - 1]);
            mTableLayout.SetValueAt(2, mAiMediumBtn.Count, mAiMediumBtn[mAiMediumBtn.Count - 1]);
            mTableLayout.SetValueAt(3, mAiEasyBtn.Count, mAiEasyBtn[mAiEasyBtn.Count - 1]);
            mTableLayout.SetValueAt(4, mColors.Count, mColors[mColors.Count - 1]);
        }

        private void RemovePlayer()
        {
            // The table cells are removed while Count still gives the last row's table index,
            // before the lists shrink.
            mTableLayout.RemoveValueAt(0, mAiHardBtn.Count);
            mTableLayout.RemoveValueAt(1, mAiHardBtn.Count);
            mTableLayout.RemoveValueAt(2, mAiHardBtn.Count);
            mTableLayout.RemoveValueAt(3, mAiHardBtn.Count);
            mTableLayout.RemoveValueAt(4, mAiHardBtn.Count);

            // The removed row's controls are unloaded before they are dropped from the lists.
            mAiHardBtn[mAiHardBtn.Count - 1].UnloadContent();
            mAiMediumBtn[mAiMediumBtn.Count - 1].UnloadContent();
            mAiEasyBtn[mAiEasyBtn.Count - 1].UnloadContent();
            mColors[mColors.Count - 1].UnloadContent();

            mAiHardBtn.RemoveAt(mAiHardBtn.Count - 1);
            mAiMediumBtn.RemoveAt(mAiMediumBtn.Count - 1);
            mAiEasyBtn.RemoveAt(mAiEasyBtn.Count - 1);
            mColors.RemoveAt(mColors.Count - 1);
        }

        public override void Update(bool coveredByOtherScreen)
        {
            base.Update(coveredByOtherScreen);
            mCoveredByOtherScreen = coveredByOtherScreen;
            if (coveredByOtherScreen)
            {
                return;
            }

            for (int i = 0; i < mColors.Count; i++)
            {
                if (mColors[i].Changed)
                {
                    int chosenColorIndex = mColors[i].ColorIndex;
                    // Clearing the index first stops the picker from counting its own choice as
                    // taken. The search then keeps the chosen colour if no other picker holds it,
                    // or moves to the next free one. For example, if 3 is chosen but another
                    // picker holds 3 and 4 is free, this picker gets 4.
                    mColors[i].ColorIndex = -1;
                    mColors[i].ColorIndex = GetNextFreeColor(chosenColorIndex);
                }
            }

            if (mAddPlayerBtn.WasClickedOnce)
            {
                if (mAiHardBtn.Count < sMaxPlayerCount)
                {
                    AddPlayer();
                }
            }

            if (mRemovePlayerBtn.WasClickedOnce)
            {
                // Keeps the human player and at least one AI.
                if (mAiHardBtn.Count > 2)
                {
                    RemovePlayer();
                }
            }

            if (mBackBtn.WasClickedOnce)
            {
                // There is no return here, so the remaining checks still run in this frame.
                Hackwork.ScreenManager.RemoveScreen(this);
            }

            if (mStartGameBtn.WasClickedOnce)
            {
                Hackwork.ScreenManager.RemoveScreen(this);
                List<AiLevel> aiLevels = new List<AiLevel>();
                // Starts at 1 to skip the human player's row, and adds a level for each checked
                // box, in row order.
                for (int i = 1; i < mAiEasyBtn.Count; i++)
                {
                    if (mAiEasyBtn[i].Checked)
                    {
                        aiLevels.Add(AiLevel.AiEasy);
                    }
                    if (mAiMediumBtn[i].Checked)
                    {
                        aiLevels.Add(AiLevel.AiMedium);
                    }
                    if (mAiHardBtn[i].Checked)
                    {
                        aiLevels.Add(AiLevel.AiHard);
                    }
                }

                List<Color> colors = new List<Color>();
                // Starts at 0, so the human player's colour comes first and this list has one more
                // entry than aiLevels when each AI row has one box checked.
                for (int i = 0; i < mColors.Count; i++)
                {
                    colors.Add(mColors[i].ToColor());
                }

                // Map size: a slider value of 50 gives (50 * 3 + 200) / 2 = 175.
                Hackwork.ScreenManager.AddScreen(new GameScreen(Hackwork, aiLevels, colors, (mSizeSlider.Value * 3 + 200) / 2));
            }

            // Runs after the button handling, so on the frame Start is clicked, a checkbox change
            // made in that frame is not yet reconciled before aiLevels is built.
            AdjustValues(mAiEasyBtn, mAiHardBtn, mAiMediumBtn);
            AdjustValues(mAiHardBtn, mAiEasyBtn, mAiMediumBtn);
            AdjustValues(mAiMediumBtn, mAiHardBtn, mAiEasyBtn);


            // The layout is recomputed every update, so it follows the current viewport size.
            mTableLayout.CenterXPosition();
            mIncreaseDecreaseBtnLayout.MoveToBottomCenter();

            mBackBtn.MoveToBottomLeft();
            mStartGameBtn.MoveToBottomRight();

            // Depends on the add and remove table having been moved first. The slider sits 20
            // pixels above that table, and the label 5 pixels above the slider.
            mSizeSlider.Position = new Vector2(
                0,
                mIncreaseDecreaseBtnLayout.Position.Y - mSizeSlider.Dimension.Y - 20);
            mSizeSlider.CenterXPosition();

            mMapSizeLabel.Position = new Vector2(mSizeSlider.Position.X, mSizeSlider.Position.Y - mMapSizeLabel.Dimension.Y - 5);
        }

        public override void Draw()
        {
            if (mCoveredByOtherScreen)
            {
                return;
            }

            // In Deferred mode sprites draw in call order, so the dark overlay dims the title and
            // logo, and the controls drawn after it appear on top.
            Hackwork.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            DrawTitle();
    
            DrawHackworkLogo();
            AlphablendScreenBelow();

            mTableLayout.Draw();
            mBackBtn.Draw();
            mStartGameBtn.Draw();
            mIncreaseDecreaseBtnLayout.Draw();
            mSizeSlider.Draw();
            mMapSizeLabel.Draw();

            Hackwork.SpriteBatch.End();
        }

        public override void UnloadContent()
        {
        }
        #endregion

        #region IKeyboardReceiver Members

        public void ReceiveKeyboardInput()
        {
            // Escape leaves the screen the same way the Back button does.
            if (InputManager.IsKeyPressedOnce(Keys.Escape))
            {
                Hackwork.ScreenManager.RemoveScreen(this);
            }
        }

        #endregion
    }
}
