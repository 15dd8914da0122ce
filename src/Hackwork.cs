using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Hackwork.Screens;

namespace Hackwork
{
    /// <summary>
    /// This is the main class of the game. It is used to initialize and wrap up most other operations.
    /// </summary>
    public sealed class Hackwork : Game
    {
        /// <summary>
        /// The current version of the game.
        /// </summary>
        public const string GameVersion = "0.1.7";

        /// <summary>
        /// This object represents the graphics device that sits between the game and XNA's graphics internals.
        /// </summary>
        private GraphicsDeviceManager mGraphics;

        /// <summary>
        /// SpriteBatch objects are used to batch Sprite and Bitmap drawing operations.
        /// </summary>
        private SpriteBatch mSpriteBatch;

        /// <summary>
        /// ScreenManager objects are used to store, add and remove screens of the game.
        /// </summary>
        private ScreenManager mScreenManager;

        /// <summary>
        /// SoundManagers ojects are used to manage and play main background music and sound effects.
        /// </summary>
        private SoundManager mSoundManager;

        /// <summary>
        /// The GameSettings object stores setting of the game such as FullscreenMode, AntiAliasMode etc.
        /// </summary>
        private GameSettings mGameSettings;

        /// <summary>
        /// The GameTime object stores time information of the game.
        /// </summary>
        private GameTime mGameTime;

        /// <summary>
        /// A pseudo random number generator.
        /// </summary>
        public Random Random { get; private set; }

        /// <summary>
        /// The resolution the game has been forcely ran in.
        /// </summary>
        private Vector2 mForcedResolution;

        /// <summary>
        /// A font to render the FPS-counter.
        /// </summary>
        private SpriteFont mFpsFont;

        /// <summary>
        /// Whether the game is in benchmark-mode. This forces vsync off and unlocks the framerate limit. In this mode,
        /// a stress-test-level is loaded and after 30 seconds the game terminates and gives the average FPS when rendering
        /// that map.
        /// </summary>
        public bool BenchmarkMode { get; private set; }

        /// <summary>
        /// The number of frames rendered during the current second. This is used for counting FPS. 
        /// </summary>
        private int mFramecount;

        /// <summary>
        /// If two consecutive ticks of the gameclock have different time-stamps, the framecount is reset.
        /// </summary>
        private int mLastGameTime;

        /// <summary>
        /// This stores the total number of frames drawn and is used to determine an average framerate.
        /// </summary>
        private int mTotalFrameCount;

        /// <summary>
        /// This stores the amount of frames actually drawn in the last second. 
        /// </summary>
        private int mCurrentFps;

        /// <summary>
        /// A reference to the TextureRenderManager which is used to arrange the game's GUI
        /// </summary>
        public TextureRenderManager TextureRenderer { get; private set; }

        /// <summary>
        /// Constructor for Hackwork instances
        /// </summary>
        public Hackwork(bool benchmark, int width, int height)
        {
            mGraphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            Random = new Random();

            // Settings must be loaded before the managers are created and ApplyGameSettings runs,
            // because it reads both.
            mGameSettings = GameSettings.Read(GameSettings.GetDefaultSettingsPath());

            IsMouseVisible = true;
            Window.AllowUserResizing = true;

            mScreenManager = new ScreenManager(this);
            mSoundManager = new SoundManager(this);
            TextureRenderer = new TextureRenderManager();
            mGameTime = new GameTime();

            BenchmarkMode = benchmark;
            mForcedResolution = new Vector2(width, height);

            ApplyGameSettings();
        }

        /// <summary>
        /// This method applies all settings in the gameSettings variable.
        /// </summary>
        private void ApplyGameSettings()
        {
            try
            {
                mSoundManager.SetMusicVolume(mGameSettings.mBackgroundMusicVolume / 100.0f);
                mSoundManager.SetSoundeffectVolume(mGameSettings.mSoundEffectsVolume / 100.0f);

                // The back buffer is only touched when the size differs, so ApplyChanges is not
                // asked to switch modes for nothing.
                if (mGraphics.PreferredBackBufferHeight != GameSettings.mScreenHeight)
                    mGraphics.PreferredBackBufferHeight = GameSettings.mScreenHeight;
                if (mGraphics.PreferredBackBufferWidth != GameSettings.mScreenWidth)
                    mGraphics.PreferredBackBufferWidth = GameSettings.mScreenWidth;

                mGraphics.IsFullScreen = mGameSettings.mFullscreenMode;

                // A forced resolution from the constructor overrides the saved size and always
                // runs windowed.
                if (mForcedResolution.X > 0 && mForcedResolution.Y > 0)
                {
                    mGraphics.PreferredBackBufferWidth = (int)mForcedResolution.X;
                    mGraphics.PreferredBackBufferHeight = (int)mForcedResolution.Y;
                    mGraphics.IsFullScreen = false;
                }

                // Turning off vsync and the fixed time step lets Draw run as often as it can, so
                // the FPS figure measures rendering speed.
                if (BenchmarkMode)
                {
                    mGraphics.SynchronizeWithVerticalRetrace = false;
                    IsFixedTimeStep = false;
                }
                mGraphics.ApplyChanges();
            }
            catch { }
        }

        /// <summary>
        /// LoadContent will be called once per game.
        /// This method is used to load content/datafiles into RAM than can only be used by the main thread.
        /// </summary>
        #region Overrides
        protected override void LoadContent()
        {
            mSpriteBatch = new SpriteBatch(GraphicsDevice);
            mScreenManager.AddScreen(new MainMenuScreen(this));
            mSoundManager.PlayBackgroundMusic();

            mFpsFont = Content.Load<SpriteFont>("Fonts/Jura");

            if (BenchmarkMode)
            {
                // In benchmark mode the map is pushed above the main menu. If the map can't be
                // loaded, the process exits with code 1.
                var map = GameScreen.Read("Content/Other/benchmark_map.bin", this);
                if (map == null)
                {
                    Console.WriteLine("Failed to load benchmark map.");
                    Environment.Exit(1);
                }
                ScreenManager.AddScreen(map);
            }
        }
        #endregion

        /// <summary>
        /// A reference to the SpriteBatch instance
        /// </summary>
        #region SpriteBatch---------------------------
        public SpriteBatch SpriteBatch
        {
            get { return mSpriteBatch; }
        }
        #endregion

        /// <summary>
        /// A reference to the ScreenManager instance
        /// </summary>
        #region ScreenManager-------------------------
        public ScreenManager ScreenManager
        {
            get { return mScreenManager; }
        }
        #endregion

        /// <summary>
        /// A reference to the SoundManager instance
        /// </summary>
        #region SoundManager--------------------------
        public SoundManager SoundManager
        {
            get { return mSoundManager; }
        }
        #endregion

        /// <summary>
        /// A reference to the GameSettings object
        /// </summary>
        #region GameSettings--------------------------
        public GameSettings GameSettings
        {
            get { return mGameSettings; }
        }
        #endregion

        /// <summary>
        /// A reference to the GraphicsDeviceManager object
        /// </summary>
        #region GraphicsDeviceManager-----------------
        public GraphicsDeviceManager GraphicsDeviceManager
        {
            get { return mGraphics; }
        }
        #endregion

        /// <summary>
        /// A reference to the GameTime object
        /// </summary>
        #region GameTime------------------------------
        public GameTime GameTime
        {
            get { return mGameTime; }
        }
        #endregion

        /// <summary>
        /// OnExitung is called when the main-loop terminates.
        /// Set Screenheight and -width to last value.
        /// </summary>
        #region OnExiting-----------------------------
        protected override void OnExiting(object sender, EventArgs args)
        {
            base.OnExiting(sender, args);
            // The final window size is written back here and then saved to disk in UnloadContent.
            GameSettings.mScreenHeight = GraphicsDevice.Viewport.Height;
            GameSettings.mScreenWidth = GraphicsDevice.Viewport.Width;
        }
        #endregion

        /// <summary>
        /// UnloadContent will be called once per game and is the once place where all content
        /// should be unloaded
        /// </summary>
        #region UnloadContents------------------------
        protected override void UnloadContent()
        {
            mScreenManager.UnloadContent();
            GameSettings.Save(GameSettings.GetDefaultSettingsPath(), mGameSettings);
        }
        #endregion

        /// <summary>
        /// Update is called at every cycle of the game loop and is used to update the game's logic.
        /// </summary>
        /// <param name="gameTime">GameTime object to set game time</param>
        #region Update--------------------------------
        protected override void Update(GameTime gameTime)
        {
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                Exit();

            mScreenManager.Update();

            base.Update(gameTime);

            if (BenchmarkMode)
            {
                // After 30 seconds the average over the whole run is printed. Example: 1800 frames
                // in 30.0 s gives 60. Exit code 0 marks success.
                if (gameTime.TotalGameTime.TotalSeconds > 30)
                {
                    Console.WriteLine("average FPS: " + (mTotalFrameCount / gameTime.TotalGameTime.TotalSeconds).ToString(System.Globalization.CultureInfo.InvariantCulture));
                    Environment.Exit(0);
                }
            }
        }
        #endregion

        /// <summary>
        /// Draw is called at every cycle of the game loop and is used to draw the current game screen.
        /// </summary>
        /// <param name="gameTime">GameTime object to get drawing time</param>
        #region Draw----------------------------------
        protected override void Draw(GameTime gameTime)
        {
            TextureRenderer.Draw();
            // Keeps the GameTime property pointing at the most recent draw time.
            mGameTime = gameTime;
            GraphicsDevice.Clear(Color.Black);
            mScreenManager.Draw();

            // When the whole second changes, the frames counted in the previous second become the
            // displayed FPS.
            if (mLastGameTime < (int)gameTime.TotalGameTime.TotalSeconds)
            {
                mLastGameTime = (int)gameTime.TotalGameTime.TotalSeconds;
                mCurrentFps = mFramecount;
                mFramecount = 0;
            }
            ++mFramecount;
            ++mTotalFrameCount;

            if (BenchmarkMode)
            {
                SpriteBatch.Begin();
                // The FPS counter is drawn only in benchmark mode, 100 pixels from the right edge.
                SpriteBatch.DrawString(mFpsFont, "FPS: " + mCurrentFps.ToString(System.Globalization.CultureInfo.InvariantCulture), new Vector2(mGraphics.GraphicsDevice.Viewport.Width - 100, 0), Color.White, 0.0f, Vector2.Zero, 0.8f, SpriteEffects.None, 1.0f);
                SpriteBatch.End();
            }

            base.Draw(gameTime);
        }
        #endregion
    }
}
