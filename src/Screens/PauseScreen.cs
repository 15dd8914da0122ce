/*
 * Shows a pause menu over a running game screen. The first constructor builds four buttons, and
 * the public one attaches the game screen they act on. Draw darkens what lies below and then lays
 * the buttons out in a centred column. Resume or Escape removes only this screen. Save opens the
 * save and load screen for that game, Settings opens the settings screen, and Exit removes both
 * the game screen and this one. While another screen covers it, Update and Draw do nothing beyond
 * the base bookkeeping.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Hackwork.GuiElements;

namespace Hackwork.Screens
{
	class PauseScreen : Screen, IKeyboardReceiver
	{
		#region Private Methods
		private PauseScreen(Hackwork h)
			: base(h)
		{
            Title.Text = "Pause";
			mButtons = new List<Button>(2);
			// The zero position is a placeholder, because DrawButtonColumn recomputes every
			// button's position each frame.
			mButtons.Add(new Button(h, this, "Resume Game", new Vector2(0, 0),
				"Textures/MenuButton", "Textures/MenuButtonHovered", false, true));


			mButtons.Add(new Button(h, this, "Save Game", new Vector2(0, 0),
				"Textures/MenuButton", "Textures/MenuButtonHovered", false, true));

			mButtons.Add(new Button(h, this, "Settings", new Vector2(0, 0),
				"Textures/MenuButton", "Textures/MenuButtonHovered", false, true));

            mButtons.Add(new Button(h, this, "Exit To Main Menu", new Vector2(0, 0),
				"Textures/MenuButton", "Textures/MenuButtonHovered", false, true));
		}

		#endregion

		#region Constructors
        public PauseScreen(Hackwork h, GameScreen gameScreen)
			: this(h)
		{
			mGameScreen = gameScreen;
		}
		#endregion


		#region Public Methods

		public override void LoadContent()
		{
			foreach (Button b in mButtons)
			{
				b.FontScale = 1.5f;
			}

			// Registered with priority 1 when content loads, not in the constructor.
			InputManager.AddKeyboardReceiver(this, 1);
		}

		public override void UnloadContent()
		{
		}

		public override void Update(bool coveredByOtherScreen)
		{
			base.Update(coveredByOtherScreen);
			mCovered = coveredByOtherScreen;

			if (mCovered)
			{
				return;
			}

			// The indices 0 to 3 follow the order in which the constructor adds the buttons, so
			// reordering the buttons means changing these indices too.
			if (mButtons[0].WasClickedOnce)
			{
				// There is no return here, so the remaining button checks still run in the same
				// frame.
				Hackwork.ScreenManager.RemoveScreen(this);
			}

			if (mButtons[1].WasClickedOnce)
			{
				Hackwork.ScreenManager.AddScreen(new LoadSaveGameScreen(Hackwork, mGameScreen));
				return;
			}

			if (mButtons[2].WasClickedOnce)
			{
				Hackwork.ScreenManager.AddScreen(new SettingsScreen(Hackwork));
				return;
			}

			if (mButtons[3].WasClickedOnce)
			{
				// Removes the game screen first, then this pause screen.
				Hackwork.ScreenManager.RemoveScreen(mGameScreen);
				Hackwork.ScreenManager.RemoveScreen(this);
			}
		}

		public override void Draw()
		{
            
			if (mCovered)
			{
				return;
			}

			Hackwork.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

			// In Deferred mode sprites draw in call order, so the dark overlay covers the title
			// and logo, and only the buttons drawn after it stay undimmed.
			DrawTitle();
			DrawHackworkLogo();
			AlphablendScreenBelow();

			DrawButtonColumn(mButtons);

			Hackwork.SpriteBatch.End();
		}
		#endregion

		#region IKeyboardReceiver Members

		public void ReceiveKeyboardInput()
		{
			if (InputManager.IsKeyPressedOnce(Keys.Escape))
			{
				Hackwork.ScreenManager.RemoveScreen(this);
			}
		}

		#endregion

		#region Private Fields
		private List<Button> mButtons;
		private bool mCovered;
		private GameScreen mGameScreen;
		#endregion

	}
}
