/*
 * Builds the in-game top bar. It holds a pause button, three skill buttons tied to the game
 * screen's first three skills, a play-time label and a progress bar showing each player's share of
 * the non-neutral nodes. Update recomputes the layout from the viewport width every frame,
 * refreshes the skill counts, time and percentages, and then acts on clicks. The bar registers
 * itself as a mouse receiver when constructed and removes itself in UnloadContent. Unserialized
 * reloads the texture from its stored name and passes the call on to each child.
 */
namespace Hackwork.GuiElements
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using global::Hackwork.Screens;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using GameObjects;

    [Serializable]
    internal sealed class StatusBar : GuiElement, IMouseReceiver
    {
        /// <summary>
        /// The index order is fixed and relied on: 0 is pause, and 1 to 3 map to Skills[0] to
        /// Skills[2].
        /// </summary>
        private List<Button> mButtons;
        private Label mTimeLabel;
        private ProgressBar mProgressBar;
        [NonSerialized]
        private Texture2D mTexture;
        private Color mBgColor;
        private string mTextureName;
        private bool mFitToScreen;
        
        /// <summary>
        /// Shared setup for both public constructors. The screen must be a GameScreen with at least
        /// three skills, because this code casts it and reads Skills[0] to Skills[2].
        /// </summary>
        private StatusBar(Hackwork h, Screen s, Vector2 position, Vector2 dimension)
            : base(h, s)
        {
            this.Dimension = new Vector2(0, 0);

            mButtons = new List<Button>();

            this.mTimeLabel = new Label(this.Hackwork, this.Screen, "00:00", "Fonts/Jura", Color.White, 1.25f);
            this.mProgressBar = new ProgressBar(this.Hackwork, this.Screen, new Vector2(), new Vector2(128, 32), GameScreen.PlayerColors.ToArray());

            Position = position;
            Dimension = dimension;
            
            // Update replaces the positions passed here on every frame.
            this.AddButton(new Button(h, s, String.Empty, new Vector2(25, 3), "Textures/PauseButton", "Textures/PauseButtonHovered", false, true));
            this.AddButton(new Button(h, s, String.Empty, new Vector2(25, 0), "Textures/buttons/ScanButton", "Textures/buttons/ScanButtonHovered", false, true));
            this.mButtons[1].Tooltip = this.GameScreen.Skills[0].SkillName;
            this.mButtons[1].FontScale = 1.0f;
            this.mButtons[1].TextPosition = new Vector2(16, 22);

            this.AddButton(new Button(h, s, String.Empty, new Vector2(25, 0), "Textures/buttons/ZDEButton", "Textures/buttons/ZDEButtonHovered", false, true));
            this.mButtons[2].Tooltip = this.GameScreen.Skills[1].SkillName;
            this.mButtons[2].FontScale = 1.0f;
            this.mButtons[2].TextPosition = new Vector2(16, 22);

            this.AddButton(new Button(h, s, String.Empty, new Vector2(25, 0), "Textures/buttons/VirusBoosterButton", "Textures/buttons/VirusBoosterButtonHovered", false, true));
            this.mButtons[3].Tooltip = this.GameScreen.Skills[2].SkillName;
            this.mButtons[3].FontScale = 1.0f;
            this.mButtons[3].TextPosition = new Vector2(16, 22);

            // Cleared here; each public constructor then sets the name used to reload the texture
            // after deserialization.
            mTextureName = String.Empty;

            this.Screen.InputManager.AddMouseReceiver(this, 1);
        }
        
        /// <summary>
        /// Any skill that is neither a scan nor a zero day exploit skill maps to the third skill button.
        /// </summary>
        public Vector2 GetSkillPosition(SpecialSkill s)
        {
            // The type check is exact, so a subclass of ScanSkill or ZeroDayExploitSkill also maps
            // to the third button.
            if (s.GetType() == typeof(ScanSkill))
            {
                return mButtons[1].Position;
            }
            else if (s.GetType() == typeof(ZeroDayExploitSkill))
            {
                return mButtons[2].Position;
            }
            return mButtons[3].Position;
        }

        /// <summary>
        /// Solid-colour variant: a white pixel is stretched over the bar and tinted with bgColor,
        /// and the bar fits the viewport width by default.
        /// </summary>
        public StatusBar(Hackwork h, Screen s, Vector2 position, Vector2 dimension, Color bgColor, bool fitToScreen = true)
            : this(h, s, position, dimension)
        {
            this.mBgColor = bgColor;
            mTexture = this.Screen.LoadOrGetContent<Texture2D>("Textures/WhitePixel");
            mTextureName = "Textures/WhitePixel";
            this.mFitToScreen = fitToScreen;
        }

        /// <summary>
        /// Textured variant: the texture is drawn untinted, and the bar keeps its given width
        /// unless fitToScreen is set.
        /// </summary>
        public StatusBar(Hackwork h, Screen s, Vector2 position, Vector2 dimension, string textureName, bool fitToScreen = false)
            : this(h, s, position, dimension)
        {
            this.mTexture = s.LoadOrGetContent<Texture2D>(textureName);
            this.mTextureName = textureName;
            this.mBgColor = new Color(1f, 1f, 1f, 1f);
            this.mFitToScreen = fitToScreen;
        }

        private GameScreen GameScreen
        {
            get
            {
                return (GameScreen)this.Screen;
            }
        }

        public string Texture
        {
            set
            {
                this.mTexture = this.Screen.LoadOrGetContent<Texture2D>(value);
                this.mTextureName = value;
            }
        }

        public Color BgColor
        {
            get
            {
                return this.mBgColor; 
            }
            set
            {
                this.mBgColor = value;
            }
        }

        public bool FitToScreen
        {
            get
            {
                return this.mFitToScreen;
            }
            set
            {
                this.mFitToScreen = value;
            }
        }

        public override void Update()
        {
            int viewportWidth = this.Hackwork.GraphicsDevice.Viewport.Width;
            // The layout is centred horizontally at the top of the screen. With a 1280-wide
            // viewport and an 800-wide bar, the start is at x 240, the end at 1040 and the middle
            // at 640. These values use the width from before the fit-to-screen resize below, so
            // with fitting on, later Updates start at x 0.
            Vector2 tmpStartPosition = new Vector2((viewportWidth / 2f) - (this.Dimension.X / 2), 0);
            Vector2 tmpEndPosition = tmpStartPosition + new Vector2(this.Dimension.X, 0);
            Vector2 middle = (tmpStartPosition + tmpEndPosition) / 2;

            if (this.mFitToScreen)
            {
                this.Dimension = new Vector2(viewportWidth, this.Dimension.Y);
            }

            this.CenterXPosition();
            this.mButtons[0].Position = tmpStartPosition + new Vector2(25, 3);

            for (int i = 1; i <= 3; i++)
            {
                // The skill buttons sit at middle - 32, middle and middle + 32.
                this.mButtons[i].Position = middle + (i - 2) * new Vector2(32, 0);
                // Each skill button shows its remaining amount and stops reacting to hover when
                // none are left.
                this.mButtons[i].Label = this.GameScreen.Skills[i - 1].Amount.ToString(CultureInfo.InvariantCulture);
                this.mButtons[i].IgnoreHover = (this.GameScreen.Skills[i - 1].Amount == 0);
            }
            
            this.mTimeLabel.Position = tmpStartPosition + new Vector2(75, 6);
            string text = String.Empty;
            
            // Hours appear only when they are nonzero: 1 h 5 min 7 s gives "01:05:07", while 3 min
            // 42 s gives "03:42".
            if (GameScreen.Gamestats.TimePlayed.Hours > 0)
            {
                text += "0" + GameScreen.Gamestats.TimePlayed.Hours + ":";
            }

            if (GameScreen.Gamestats.TimePlayed.Minutes < 10)
            {
                text += "0";
            }

            text += GameScreen.Gamestats.TimePlayed.Minutes.ToString(CultureInfo.InvariantCulture) + ":";

            if (GameScreen.Gamestats.TimePlayed.Seconds < 10)
            {
                text += "0";
            }

            text += GameScreen.Gamestats.TimePlayed.Seconds.ToString(CultureInfo.InvariantCulture);
            this.mTimeLabel.Text = text;

            // Right-aligned with a 48-pixel gap: with the end at 1040 and the bar's width of 128,
            // the progress bar starts at x 864.
            this.mProgressBar.Position = tmpEndPosition - new Vector2(this.mProgressBar.Dimension.X, 0) - new Vector2(48, 0);
            var nodes = GameScreen.Gamestats.NodesOwnedByPlayer.ToArray();
            var percentages = new float[nodes.Length];

            for (int i = 0; i < nodes.Length; i++)
            {
                // Each entry is one player's node count divided by all non-neutral nodes; for
                // example, 3 and 1 out of 4 give 0.75 and 0.25.
                percentages[i] = nodes[i] / (float)GameScreen.Gamestats.CountNonneutralNodes();
            }

            this.mProgressBar.Percentages = percentages;

            if (this.mButtons[0].WasClickedOnce)
            {
                this.Hackwork.ScreenManager.AddScreen(new PauseScreen(this.Hackwork, (GameScreen)this.Screen));
            }

            for (int i = 1; i <= 3; i++)
            {
                if (this.mButtons[i].WasClickedOnce)
                {
                    // A click with no uses left plays an error sound but still calls Execute.
                    if (this.GameScreen.Skills[i - 1].Amount == 0)
                    {
                        this.Hackwork.SoundManager.PlaySound("SoundEffects/ErrorSound", 0, 0);
                    }

                    this.GameScreen.Skills[i - 1].Execute();
                }
            }
        }
        
        public override void Draw()
        {
            // The background is drawn first, then the buttons, the progress bar and the time
            // label.
            this.Hackwork.SpriteBatch.Draw(this.mTexture, new Rectangle((int)Position.X, (int)Position.Y, (int)Dimension.X, (int)Dimension.Y), this.mBgColor);

            foreach (var b in this.mButtons)
            {
                b.Draw();
            }

            this.mProgressBar.Draw();
            this.mTimeLabel.Draw();
        }

        private void AddButton(Button e)
        {
            this.mButtons.Add(e);
        }

        public override void Unserialized(Hackwork h)
        {
            base.Unserialized(h);

            // The texture field is not serialized, so it is reloaded from the stored name.
            this.mTexture = Screen.LoadOrGetContent<Texture2D>(this.mTextureName);

            foreach (var b in this.mButtons)
            {
                b.Unserialized(h);
            }   
            
            this.mTimeLabel.Unserialized(h);
            this.mProgressBar.Unserialized(h);
        }
        
        public override void UnloadContent()
        {
            this.Screen.InputManager.DeleteMouseReceiver(this);
        }

        public bool ReceiveMouseEvent(MouseEvent e, MouseState s)
        {
            // Returns true for any event whose cursor lies inside the bar's rectangle, whatever
            // the event type.
            var bounds = new Rectangle((int)Position.X, (int)Position.Y, (int)Dimension.X, (int)Dimension.Y);

            if (bounds.Contains(s.X, s.Y))
            {
                return true;
            }
            return false;
        }

        public float DistanceFromCamera()
        {
            return 0;
        }
    }
}
