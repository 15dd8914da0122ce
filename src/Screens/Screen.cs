using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using System;
using Hackwork.GuiElements;
using Microsoft.Xna.Framework;

namespace Hackwork.Screens
{

	/// <summary>
	/// Represents any screen.
	/// </summary>
	[Serializable]
	public abstract class Screen
	{
		#region Protected Properties

		/// <summary>
		/// Returns the Hackwork object.
		/// </summary>
		protected Hackwork Hackwork
		{
			get
			{
				return mHackwork;
			}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Resturns the InputManager.
		/// </summary>
		public InputManager InputManager
		{
			get
			{
				return mInputManager;
			}
		}
		#endregion

        #region Private Properties

        protected Label Title
        {
            get
            {
                return mTitle;
            }
        }

		/// <summary>
		/// Returns the game time passed since the last call of
		/// update.
		/// </summary>
		public TimeSpan PassedTime
		{
			get
			{
				return mPassedTime;
			}
		}


		/// <summary>
		/// Returns the real world time passed since the last call of
		/// update.
		/// </summary>
		protected TimeSpan RealPassedTime
		{
			get
			{
				return mRealPassedTime;
			}
		}

		/// <summary>
		/// Is set to true every 16.66666 milliseconds.
		/// update.
		/// </summary>
		protected bool SlowUpdateEvent
		{
			get
			{
				return mSlowUpdateEvent;
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Should construct all instance variables but not
		/// call LoadContent.
		/// </summary>
		/// <param name="h">the object to the Hackwork logic object.</param>
		protected Screen(Hackwork h)
		{
			mHackwork = h;
			mContent = new Dictionary<string, object>();
			mInputManager = new InputManager();
			mPassedTime = TimeSpan.Zero;
			mRealPassedTime = TimeSpan.Zero;
			// Starts timing from now so the first update does not measure time since game start.
			mLastTime = Hackwork.GameTime.TotalGameTime;

            mTitle = new Label(Hackwork, this, string.Empty, "Fonts/JuraBig", new Color(64,64,64), 3f);
            mTitle.Position = new Vector2(40, 40);

		}
		#endregion

		#region Abstract Methods
		/// <summary>
		/// Should load all contents.
		/// </summary>
		public abstract void LoadContent();

		/// <summary>
		/// Should unload all contents.
		/// </summary>
		public abstract void UnloadContent();

		/// <summary>
		/// Should draw the content.
		/// </summary>
		public abstract void Draw();
		#endregion

		#region Public Methods

		/// <summary>
		/// Loads the content if it is not loaded already or
		/// returns the content si it is already loaded.
		/// </summary>
		/// <typeparam name="T">the content type to load.</typeparam>
		/// <param name="name">the name of the content to load.</param>
		/// <returns>the requested content.</returns>
		public T LoadOrGetContent<T>(string name)
		{
			if (!mContent.ContainsKey(name))
			{
				// Loaded once per name; later calls return the cached object, and the cast fails
				// if a different T is asked for the same name.
				mContent.Add(name, Hackwork.Content.Load<T>(name));
			}

			return (T)mContent[name];
		}

		/// <summary>
		/// Should update the passed time internally.
		/// </summary>
		public void UpdatePassedTime(bool coveredByOtherScreen)
		{
			if (!coveredByOtherScreen)
			{
				// Measured even right after being covered, because mLastTime is always updated
				// below.
				TimeSpan timeBetween = Hackwork.GameTime.TotalGameTime - mLastTime;
				mRealPassedTime = timeBetween;
				// The whole gap, scaled by the game speed.
				mPassedTime = TimeSpan.FromMilliseconds(
					timeBetween.TotalMilliseconds * Hackwork.GameSettings.mGameSpeedFactor);
			}

			// Updated while covered too, so uncovering does not produce one large time step.
			mLastTime = Hackwork.GameTime.TotalGameTime;

		}

		/// <summary>
		/// Should be called by sub classes.
		/// </summary>
		/// <param name="coveredByOtherScreen"></param>
		public virtual void Update(bool coveredByOtherScreen)
		{
			// Real time drives this, so the 60 Hz tick ignores the game speed factor.
			mSlowUpdateTiming += RealPassedTime;
			// 1000/60 is about 16.67 ms; the remainder is dropped on reset, not carried over.
			if (mSlowUpdateTiming.TotalMilliseconds >= 1000.0 / 60.0)
			{
				mSlowUpdateEvent = true;
				mSlowUpdateTiming = TimeSpan.Zero;
			}
			else
			{
				mSlowUpdateEvent = false;
			}


			if (coveredByOtherScreen)
			{
				return;
			}

			// Benchmark mode skips input handling entirely.
			if (Hackwork.BenchmarkMode)
			{
				return;
			}

			mInputManager.Active = Hackwork.IsActive;

			if (SlowUpdateEvent)
			{
				// Input is polled only on the 60 Hz tick, not every frame.
				InputManager.Update();
			}

		}


		#endregion

		#region Protected Methods

		/// <summary>
		/// Will draw the black alphablended screen below.
		/// </summary>
		protected void AlphablendScreenBelow()
		{
			int width, height;
			width = Hackwork.GraphicsDevice.Viewport.Width;
			height = Hackwork.GraphicsDevice.Viewport.Height;

			Hackwork.SpriteBatch.Draw(
				LoadOrGetContent<Texture2D>("Textures/WhitePixel"),
				new Rectangle(0, 0, width, height),
				new Color(0.0f, 0.0f, 0.0f, 0.63f));
		}

		/// <summary>
		/// Makes a fullscreen alphablend of the loading image.
		/// </summary>
		protected void DrawLoadingScreen()
		{
			Texture2D loadingTexture = LoadOrGetContent<Texture2D>("Textures/LoadingScreen");
			int width, height;
			width = Hackwork.GraphicsDevice.Viewport.Width;
			height = Hackwork.GraphicsDevice.Viewport.Height;

			Hackwork.SpriteBatch.Draw(
				loadingTexture,
				new Rectangle(0, 0, width, height),
				Color.White);
		}

		/// <summary>
		/// Draws the Hackwork logo in the bottom right corner.
		/// </summary>
		protected void DrawHackworkLogo()
		{
			int width, height;
			Viewport view = Hackwork.GraphicsDevice.Viewport;
			width = view.Width;
			height = Hackwork.GraphicsDevice.Viewport.Height;

			Texture2D logoTexture = LoadOrGetContent<Texture2D>("Textures/Logo2");

			Hackwork.SpriteBatch.Draw(
				logoTexture,
				new Rectangle(width - 500, height - 450, 500, 450),
				Color.White);

		}

		/// <summary>
		/// Should draw the title at the topleft position.
		/// </summary>
		protected void DrawTitle()
		{
            mTitle.Draw();
		}

		/// <summary>
		/// Draws the buttons as a column centred in the viewport.
		/// </summary>
		private protected void DrawButtonColumn(List<Button> buttons)
		{
			int width = Hackwork.GraphicsDevice.Viewport.Width;
			int height = Hackwork.GraphicsDevice.Viewport.Height;

			Button before = null;
			foreach (Button b in buttons)
			{
				if (before == null)
				{
					// The first button is raised by half the stack height, about centring the
					// column vertically.
					b.Position = new Vector2(width / 2.0f - b.Dimension.X / 2, height / 2.0f - buttons.Count * (b.Dimension.Y / 2));
				}
				else
				{
					// Each following button sits directly under the previous one with no gap.
					b.Position = new Vector2(width / 2.0f - b.Dimension.X / 2, before.Position.Y + before.Dimension.Y);
				}

				b.Draw();
				before = b;
			}
		}
		#endregion

		#region Unserialization
		protected virtual bool Unserialized(Hackwork h)
		{
			mHackwork = h;
			// The content cache is not serialised, so it starts empty again after loading.
			mContent = new Dictionary<string, object>();
			mLastTime = Hackwork.GameTime.TotalGameTime;
			// The last input states are not serialised; without them the click that loaded the game counts again.
			mInputManager.ResetLastInputState();

			return true;
		}
		#endregion


		

		#region Private fields

		[NonSerialized]
		private Hackwork mHackwork;

		[NonSerialized]
		private Dictionary<string,object> mContent;

		private readonly InputManager mInputManager;
		private TimeSpan mPassedTime;
		private TimeSpan mLastTime;
		private TimeSpan mRealPassedTime;
        private Label mTitle;
		private bool mSlowUpdateEvent;
		private TimeSpan mSlowUpdateTiming;

		#endregion

	}
}
