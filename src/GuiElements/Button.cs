/*
 * Draws a clickable text button, optionally over a normal and a hovered texture, and reports
 * clicks to its owner. The constructor registers it with the screen's InputManager, which feeds
 * ReceiveMouseEvent; that method updates the hover state from the mouse position and latches
 * single left clicks, which callers read and clear through WasClickedOnce. PositionText derives
 * size and text placement whenever the label, font scale or fit mode changes. Draw reads the hover
 * state to choose the texture, count the tooltip delay and play a hover sound once per hover.
 * UnloadContent removes the receiver again.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Hackwork.Screens;

namespace Hackwork.GuiElements {
    [Serializable]
    internal sealed class Button : GuiElement, IMouseReceiver {
        /// <summary>
        /// Margin in pixels added on each side of the text when a fitted button also has a texture.
        /// </summary>
        private const int TextPadding = 10;

        private Vector2 mTextPosition;
        private string mTextureName;
        private string mTextureNameHovered;
        private string mLabel;
        private string mFont;
        private Color mTextColor;
        private float mFontScale;
        private string mTooltip;
        /// <summary>
        /// Number of Draw calls the mouse must stay over the button before the tooltip appears;
        /// mTooltipCounter counts them and resets when hover ends.
        /// </summary>
        private int mTooltipDelay;
        private int mTooltipCounter;
        private bool mWasClicked;
        private bool mIsHovered;
        private bool mFitToTextSize;
        private bool mPositionTextInMiddle;
        /// <summary>
        /// Set while the hover sound may still play; cleared after playing and set again once the
        /// mouse leaves, so the sound plays once per hover.
        /// </summary>
        private bool mPlaySoundOnce;
        private bool mIgnoreHover;

        public Button(Hackwork h, Screen s)
            : base(h, s) {
            Dimension = Vector2.Zero;
            mTextureName = string.Empty;
            mTextureNameHovered = string.Empty;
            mLabel = "Label";
            mFont = string.Empty;
            mTextPosition = new Vector2(0, 0);
            mTextColor = new Color(255, 255, 255);
            mFontScale = 1.5f;
            mTooltip = string.Empty;
            mTooltipDelay = 60;
            mTooltipCounter = 0;
            mWasClicked = false;
            mFitToTextSize = true;
            mPositionTextInMiddle = true;
            mPlaySoundOnce = true;
            mIgnoreHover = false;

            Screen.InputManager.AddMouseReceiver(this, InputManager.Priority.PriorityHigh);
        }

        public Button(Hackwork h, Screen s, string label, Vector2 position)
            : this(h, s) {
            mLabel = label;
            Position = position;
            PositionText();
        }

        public Button(Hackwork h, Screen s, string label, Vector2 position, string textureName, string textureNameHovered, bool fitToTextSize = false, bool positionTextInMiddle = true)
            : this(h, s) {
            mLabel = label;
            Position = position;
            mTextureName = textureName;
            mTextureNameHovered = textureNameHovered;
            mFitToTextSize = fitToTextSize;
            mPositionTextInMiddle = positionTextInMiddle;

            // The button takes the texture's pixel size; if fitToTextSize is true, PositionText
            // then replaces it with the text size.
            Texture2D texture = Screen.LoadOrGetContent<Texture2D>(Texture);
            Dimension = new Vector2(texture.Width, texture.Height);
            PositionText();
        }

        public Button(Hackwork h, Screen s, string label, Vector2 position, Vector2 dimension, string textureName, string textureNameHovered)
            : this(h, s) {
            mLabel = label;
            Position = position;
            mTextureName = textureName;
            mTextureNameHovered = textureNameHovered;
            Dimension = dimension;
            mFitToTextSize = false;

            PositionText();
        }

        public string Texture {
            private get { return mTextureName; }
            set { mTextureName = value; }
        }

        private string TextureHovered {
            get { return mTextureNameHovered; }
        }

        public string Label {
            get { return mLabel; }
            set {
                mLabel = value;
                PositionText();
            }
        }

        /// <summary>
        /// mFont has no setter and stays empty, so the Fonts/Jura and Fonts/JuraBig defaults are
        /// what get measured and drawn.
        /// </summary>
        private string Font {
            get { return mFont; }
        }

        public Vector2 TextPosition {
            private get { return mTextPosition; }
            // Setting an explicit position turns off centering so PositionText keeps it, unless
            // FitToTextSize is on, which still recenters.
            set {
                mTextPosition = value;
                mPositionTextInMiddle = false;
            }
        }

        public bool PositionTextInMiddle {
            get { return mPositionTextInMiddle; }
            set { mPositionTextInMiddle = value; }
        }

        public Color TextColor {
            private get { return mTextColor; }
            set { mTextColor = value; }
        }

        public float FontScale {
            private get { return mFontScale; }
            set {
                mFontScale = value;
                PositionText();
            }
        }

        public string Tooltip {
            private get { return mTooltip; }
            set { mTooltip = value; }
        }

        public int TooltipDelay {
            get { return mTooltipDelay; }
            set { mTooltipDelay = value; }
        }

        public bool FitToTextSize {
            get { return mFitToTextSize; }
            set {
                mFitToTextSize = value;
                if (value) FitButtonSizeToText();
                PositionText();
            }
        }

        public bool IgnoreHover {
            set { mIgnoreHover = value; }
        }

        /// <summary>
        /// Polls the live mouse state instead of the event stream, so it is true on every frame the
        /// left button is held over the button.
        /// </summary>
        public bool IsClicked {
            get {
                if (IsHovered) {
                    return Mouse.GetState().LeftButton == ButtonState.Pressed;
                } else {
                    return false;
                }
            }
        }

        /// <summary>
        /// Reading clears the latch, so only the first read after a click returns true.
        /// </summary>
        public bool WasClickedOnce {
            get {
                if (mWasClicked) {
                    mWasClicked = false;
                    return true;
                }
                return false;
            }
        }

        private bool IsHovered {
            get { return mIsHovered; }
        }

        /// <summary>
        /// Sizes to the Fonts/Jura text at full FontScale: a label measuring 50 by 20 at scale 1.5
        /// gives 75 by 30, or 95 by 50 with a texture because of the padding.
        /// </summary>
        private void FitButtonSizeToText() {
            SpriteFont font;
            if (string.IsNullOrEmpty(Font)) {
                font = Screen.LoadOrGetContent<SpriteFont>("Fonts/Jura");
            } else {
                font = Screen.LoadOrGetContent<SpriteFont>(Font);
            }
            Vector2 textSize = font.MeasureString(mLabel);
            textSize *= FontScale;
            if (Texture == string.Empty) {
                Dimension = textSize;
            } else {
                Dimension = textSize + new Vector2(TextPadding * 2, TextPadding * 2);
            }
        }

        /// <summary>
        /// Measures with Fonts/JuraBig at FontScale / 4, the same font and scale Draw uses: 200 by
        /// 40 at the default 1.5 becomes 75 by 15, and a 300 by 60 button puts the text at (112.5,
        /// 22.5).
        /// </summary>
        public void PositionTextInMiddleOfButton() {
            SpriteFont font;
            if (string.IsNullOrEmpty(Font)) {
                font = Screen.LoadOrGetContent<SpriteFont>("Fonts/JuraBig");
            } else {
                font = Screen.LoadOrGetContent<SpriteFont>(Font);
            }
            Vector2 textSize = font.MeasureString(mLabel);
            textSize = textSize * FontScale / 4.0f;
            mTextPosition = Dimension / 2 - (textSize / 2);
        }

        /// <summary>
        /// Fitting implies centering; with neither flag set the current text position is left as it
        /// is.
        /// </summary>
        private void PositionText() {
            if (mFitToTextSize) {
                FitButtonSizeToText();
                PositionTextInMiddleOfButton();
            } else if (mPositionTextInMiddle) {
                PositionTextInMiddleOfButton();
            }
        }

        public override void Draw() {
            Texture2D texture = null;
            if (TextureHovered != string.Empty && mIsHovered && !mIgnoreHover) {
                texture = Screen.LoadOrGetContent<Texture2D>(TextureHovered);
            } else if (Texture != string.Empty) {
                texture = Screen.LoadOrGetContent<Texture2D>(Texture);
            }

            SpriteFont font;
            if (string.IsNullOrEmpty(Font)) {
                font = Screen.LoadOrGetContent<SpriteFont>("Fonts/JuraBig");
            } else {
                font = Screen.LoadOrGetContent<SpriteFont>(Font);
            }

            // The layer depths 1.0, 0.99 and 0.1 order texture, label and tooltip when the sprite
            // batch sorts by depth.
            if (texture != null) Hackwork.SpriteBatch.Draw(texture, new Rectangle((int)(Origin.X + Position.X), (int)(Origin.Y + Position.Y), (int)Dimension.X, (int)Dimension.Y),
                                              null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 1.0f);
            Hackwork.SpriteBatch.DrawString(font, Label, Position + Origin + TextPosition, TextColor, 0, new Vector2(0, 0),
                                    FontScale / 4.0f, SpriteEffects.None, 0.99f);

            if (mIsHovered && !mIgnoreHover) {
                ++mTooltipCounter;
                // Draw Tooltip
                if (mTooltipCounter > mTooltipDelay) {
                    Vector2 tipPosition;

                    MouseState state = Mouse.GetState();
                    // The tooltip follows the mouse 15 pixels below the pointer and is drawn at a
                    // fixed 0.25 scale.
                    tipPosition = new Vector2(state.X, Mouse.GetState().Y + 15);
                    Hackwork.SpriteBatch.DrawString(font, Tooltip, tipPosition,
                                           TextColor, 0, new Vector2(0, 0),
                                           0.25f, SpriteEffects.None, 0.1f);
                }
            } else {
                mTooltipCounter = 0;
            }

            if (IsHovered && mPlaySoundOnce && !mIgnoreHover) {
                Hackwork.SoundManager.PlaySound("SoundEffects/WriteTextSound", 0.0f, 0.0f);
                mPlaySoundOnce = false;
            }

            // Re-arms the sound only after the mouse leaves; IgnoreHover stops the sound from
            // playing but does not block this reset.
            if (!IsHovered) mPlaySoundOnce = true;
        }

        public override void UnloadContent() {
            Screen.InputManager.DeleteMouseReceiver(this);
        }


        /// <summary>
        /// The hover test uses the same rectangle Draw fills, so hover follows the drawn button,
        /// and hover is updated for every event before the event type is checked.
        /// </summary>
        public bool ReceiveMouseEvent(MouseEvent e, MouseState s) {
            Rectangle r = new Rectangle((int)(Origin.X + Position.X), (int)(Origin.Y + Position.Y),
                                        (int)Dimension.X, (int)Dimension.Y);

            if (r.Contains(s.X, s.Y)) {
                mIsHovered = true;
            } else if (mIsHovered) {
                mIsHovered = false;
            }

            // Only a single left click while hovered returns true; releases and all other events
            // return false.
            if (e == MouseEvent.MouseReleasedLeft) return false;

            if (mIsHovered && e == MouseEvent.MouseSingleClickLeft) {
                mWasClicked = true;
                return true;
            }


            return false;
        }


        public float DistanceFromCamera() {
            return 0.0f;
        }
    }
}
