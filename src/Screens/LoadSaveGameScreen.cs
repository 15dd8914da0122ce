using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Hackwork.GuiElements;

namespace Hackwork.Screens
{
	/// <summary>
	/// Lists the save slots: with a game it saves that game into the slot clicked, without one it loads the game of
	/// the slot clicked.
	/// </summary>
	class LoadSaveGameScreen : Screen, IKeyboardReceiver
	{
		#region Constructors
		/// <summary>
		/// gameScreen is the game to save, or null to load one.
		/// </summary>
		public LoadSaveGameScreen(Hackwork h, GameScreen gameScreen)
			: base(h)
		{
			mGameScreen = gameScreen;
			Title.Text = gameScreen == null ? "Load Game" : "Save Game";

			// One button per slot, then Back; Update reads them by index in this order.
			mButtons = new List<Button>(SlotCount + 1);
			for (int i = 0; i < SlotCount; i++)
			{
				string text = "Slot " + (i + 1) + ": ";
				if (File.Exists(GetSlotPath(i)))
				{
					text += File.GetLastWriteTime(GetSlotPath(i)).ToString("g", CultureInfo.InvariantCulture);
				}
				else
				{
					text += "empty";
				}
				mButtons.Add(new Button(h, this, text, new Vector2(0, 0),
					"Textures/MenuButton", "Textures/MenuButtonHovered", false, true));
			}

			mButtons.Add(new Button(h, this, "Back", new Vector2(0, 0),
				"Textures/MenuButton", "Textures/MenuButtonHovered", false, true));
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// The file of a slot, beside settings.xml.
		/// </summary>
		public static string GetSlotPath(int slot)
		{
			return Path.GetDirectoryName(GameSettings.GetDefaultSettingsPath()) + "/savegame" + (slot + 1) + ".bin";
		}

		public override void LoadContent()
		{
			foreach (Button b in mButtons)
			{
				b.FontScale = 1.5f;
			}

			// Priority 1 for Escape handling while the slots are shown.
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

			for (int i = 0; i < SlotCount; i++)
			{
				if (!mButtons[i].WasClickedOnce)
				{
					continue;
				}

				if (mGameScreen != null)
				{
					// The path finder thread is held while the game is written, so it changes nothing meanwhile.
					mGameScreen.PathFinder.SetPathfinderState(false);
					GameScreen.Save(GetSlotPath(i), mGameScreen);
					mGameScreen.PathFinder.SetPathfinderState(true);
					Hackwork.ScreenManager.RemoveScreen(this);
					return;
				}

				// Empty slots hold nothing to load.
				if (!File.Exists(GetSlotPath(i)))
				{
					continue;
				}

				GameScreen game = GameScreen.Read(GetSlotPath(i), Hackwork);
				if (game == null)
				{
					Label message = new Label(Hackwork, this, "This saved game could not be loaded.",
						"Fonts/Jura", Color.White, 1f);
					Hackwork.ScreenManager.AddScreen(new MessageBoxScreen(Hackwork, ButtonTypes.Ok, message));
					return;
				}

				// The game takes this screen's place above the main menu.
				Hackwork.ScreenManager.RemoveScreen(this);
				Hackwork.ScreenManager.AddScreen(game);
				return;
			}

			if (mButtons[SlotCount].WasClickedOnce)
			{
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
		private const int SlotCount = 4;
		private List<Button> mButtons;
		private bool mCovered;
		private GameScreen mGameScreen;
		#endregion

	}
}
