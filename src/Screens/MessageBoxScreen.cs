/*
 * Shows a modal box holding a caller-supplied GUI element and Ok, Yes and No buttons picked by a
 * flags value, drawn over a dimmed view of the screen below. The constructor builds the buttons in
 * the fixed order Ok, Yes, No and puts them with the content into a free layout, which becomes the
 * label of a tooltip frame. Each Update removes the screen once any button is clicked, then lines
 * the buttons up under the content and resizes and recenters the frame. While another screen
 * covers this one, Update and Draw both return early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Hackwork.Screens
{
    internal class MessageBoxScreen : Screen
    {
        private List<GuiElements.Button> mButtons;
        /// <summary>
        /// Holds the flag of the button at the same index in mButtons.
        /// </summary>
        private List<ButtonTypes> mTypes;
        private GuiElements.GuiElement mContent;
        private GuiElements.FreeLayout mLayout;
        private GuiElements.ToolTip mMessageBox;
        private bool mCovered;

        public MessageBoxScreen(Hackwork h, ButtonTypes buttonTypeFlags, GuiElements.GuiElement content) :
            base(h)
        {
            mButtons = new List<GuiElements.Button>();
            mTypes = new List<ButtonTypes>();
            mContent = content;
            mLayout = new GuiElements.FreeLayout(h, this);
            mMessageBox = new GuiElements.ToolTip(h, this);

            mContent.Position = Vector2.Zero;

            // Flags are tested with a bitwise AND, so any combination can be passed. The buttons
            // always come out in the order Ok, Yes, No.
            if ((buttonTypeFlags & ButtonTypes.Ok) != 0)
            {
                mButtons.Add(new GuiElements.Button(h, this, "   Ok   ", new Vector2(0, 0),
                "Textures/MenuButton", "Textures/MenuButtonHovered", false, true));
                mTypes.Add(ButtonTypes.Ok);
            }
            if ((buttonTypeFlags & ButtonTypes.Yes) != 0)
            {
                mButtons.Add(new GuiElements.Button(h, this, "   Yes   ", new Vector2(0, 0), "Textures/MenuButton", "Textures/MenuButtonHovered", false, true));
                mTypes.Add(ButtonTypes.Yes);
            }
            if ((buttonTypeFlags & ButtonTypes.No) != 0)
            {
                mButtons.Add(new GuiElements.Button(h, this, "   No   ", new Vector2(0, 0), "Textures/MenuButton", "Textures/MenuButtonHovered", false, true));
                mTypes.Add(ButtonTypes.No);
            }

            mLayout.AddElement(mContent);
            foreach (var button in mButtons)
            {
                mLayout.AddElement(button);
                button.FitToTextSize = true;
            }

            mMessageBox.Label = mLayout;
            mMessageBox.Center();
        }

        public override void LoadContent()
        {
        }

        public override void UnloadContent()
        {
        }

        public override void Update(bool coveredByOtherScreen)
        {
            base.Update(coveredByOtherScreen);
            mCovered = coveredByOtherScreen;

            if (mCovered) return;

            // The summed width keeps the box at least as wide as the row of buttons. The height
            // keeps only the last button's, since the buttons share one row.
            float buttonWidthSum = 0;
            float buttonHeight = 0;
            for (int i = 0; i < mButtons.Count; ++i)
            {
                if (mButtons[i].WasClickedOnce)
                {
                    Hackwork.ScreenManager.RemoveScreen(this);
                }

                buttonWidthSum += mButtons[i].Dimension.X;
                buttonHeight = mButtons[i].Dimension.Y;
            }

            GuiElements.Button prevButton = null;
            // Walking backwards puts the last button's top-left corner at the content's
            // bottom-right corner, shifted left by its own width, and each earlier button directly
            // to the left of the one after it. Example: content at 0,0 sized 300x100 with buttons
            // 80 and 70 wide gives (230,100) and (150,100).
            for (int i = mButtons.Count - 1; i >= 0; --i)
            {
                if (prevButton == null)
                {
                    mButtons[i].Position = mContent.Position + mContent.Dimension -
                        new Vector2(mButtons[i].Dimension.X, 0);
                }
                else
                {
                    mButtons[i].Position = new Vector2(
                        prevButton.Position.X - mButtons[i].Dimension.X,
                        prevButton.Position.Y
                        );
                }

                // A button that would start left of zero is pinned to x 0, and the button placed
                // just before it is moved to start at this button's width.
                if (mButtons[i].Position.X < 0) {
                    if (prevButton != null)
                        prevButton.Position = new Vector2(mButtons[i].Dimension.X, prevButton.Position.Y);
                    mButtons[i].Position = new Vector2(0, mButtons[i].Position.Y);
                }

                prevButton = mButtons[i];
            }

            float width = Math.Max(buttonWidthSum, mContent.Dimension.X);
            float height = mContent.Dimension.Y + buttonHeight;

            // The width is capped at the viewport width minus 100, so an 800 pixel viewport allows
            // 700. The frame below adds 40 to each dimension.
            if (width > Hackwork.GraphicsDevice.Viewport.Width - 100) {
                width = Hackwork.GraphicsDevice.Viewport.Width - 100;
            }

            mContent.Dimension = new Vector2(width, mContent.Dimension.Y);
            mMessageBox.Label = mLayout;
            mMessageBox.Dimension = new Vector2(width + 40, height + 40);
            mLayout.Dimension = new Vector2(width, height);
            mMessageBox.Center();
        }

        public override void Draw()
        {
            if (mCovered) return;

            Hackwork.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            AlphablendScreenBelow();
            mMessageBox.Draw();
            Hackwork.SpriteBatch.End();
        }
    }
}
