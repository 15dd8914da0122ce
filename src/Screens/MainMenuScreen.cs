using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Hackwork.GuiElements;

namespace Hackwork.Screens
{
	/// <summary>
	/// The first screen of the game: a centred column of menu buttons leading to the campaign, a
	/// skirmish, a saved game, the achievements and the settings. Games are pushed above it, so it
	/// shows again once they are removed; removing the menu itself ends the game.
	/// </summary>
	class MainMenuScreen : Screen
	{
		#region Constructors

		public MainMenuScreen(Hackwork h)
			: base(h)
		{
			Title.Text = "Main Menu";
			mCampaignButtons = new List<Button>();
			mSkirmishButton = NewMenuButton("Skirmish");
			mLoadGameButton = NewMenuButton("Load Game");
			mAchievementsButton = NewMenuButton("Achievements");
			mSettingsButton = NewMenuButton("Settings");
			mExitButton = NewMenuButton("Exit");
		}

		#endregion

		#region Private Methods

		private Button NewMenuButton(string label)
		{
			return new Button(Hackwork, this, label, new Vector2(0, 0),
				"Textures/MenuButton", "Textures/MenuButtonHovered", false, true);
		}

		/// <summary>
		/// One entry per unlocked campaign level. The campaign raises the unlocked level when a
		/// level is won, so the new entry is added when the menu is next updated.
		/// </summary>
		private void AddCampaignButtons()
		{
			while (mCampaignButtons.Count < Hackwork.GameSettings.mCurrentTutorialLevel)
			{
				mCampaignButtons.Add(NewMenuButton("Campaign Level " + (mCampaignButtons.Count + 1)));
			}
		}

		#endregion

		#region Public Methods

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

			if (mCovered)
			{
				return;
			}

			AddCampaignButtons();

			for (int i = 0; i < mCampaignButtons.Count; i++)
			{
				if (mCampaignButtons[i].WasClickedOnce)
				{
					Hackwork.ScreenManager.AddScreen(new GameScreen(Hackwork, i + 1, Hackwork.GameSettings.mCampaignLanguage));
					// Returns so no further button is handled in the same update once another
					// screen opens.
					return;
				}
			}

			if (mSkirmishButton.WasClickedOnce)
			{
				Hackwork.ScreenManager.AddScreen(new SkirmishSetupScreen(Hackwork));
				return;
			}

			if (mLoadGameButton.WasClickedOnce)
			{
				Hackwork.ScreenManager.AddScreen(new LoadSaveGameScreen(Hackwork, null));
				return;
			}

			if (mAchievementsButton.WasClickedOnce)
			{
				Hackwork.ScreenManager.AddScreen(new AchievementScreen(Hackwork));
				return;
			}

			if (mSettingsButton.WasClickedOnce)
			{
				Hackwork.ScreenManager.AddScreen(new SettingsScreen(Hackwork));
				return;
			}

			if (mExitButton.WasClickedOnce)
			{
				// The menu is the last screen, so the screen manager ends the game.
				Hackwork.ScreenManager.RemoveScreen(this);
			}
		}

		public override void Draw()
		{
			// A game lies above the menu while it is played; the menu must not show through.
			if (mCovered)
			{
				return;
			}

			Hackwork.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

			DrawTitle();
			DrawHackworkLogo();

			List<Button> buttons = new List<Button>(mCampaignButtons);
			buttons.Add(mSkirmishButton);
			buttons.Add(mLoadGameButton);
			buttons.Add(mAchievementsButton);
			buttons.Add(mSettingsButton);
			buttons.Add(mExitButton);

			DrawButtonColumn(buttons);

			Hackwork.SpriteBatch.End();
		}

		#endregion

		#region Private Fields

		private List<Button> mCampaignButtons;
		private Button mSkirmishButton;
		private Button mLoadGameButton;
		private Button mAchievementsButton;
		private Button mSettingsButton;
		private Button mExitButton;
		private bool mCovered;

		#endregion
	}
}
