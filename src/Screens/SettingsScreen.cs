/*
 * Edits the shared GameSettings through sliders and checkboxes and applies them live. The
 * constructor builds the widgets from the current settings and the adapter's display modes. Each
 * uncovered Update copies every widget back into GameSettings and the SoundManager, handles the
 * back and reset buttons, keeps the on/off checkboxes consistent with the volumes and treats the
 * resolution checkboxes as a single choice. The resolution list shows in the table only while
 * fullscreen is checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hackwork.GameObjects;
using Hackwork.GuiElements;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Hackwork.Screens
{
    class SettingsScreen : Screen, IKeyboardReceiver
    {
        Vector2 mStandardSliderSize = new Vector2(500, 40);

        Checkbox mFullscreenCheckbox;
        Checkbox mMusicCheckbox;
        Checkbox mSoundeffectCheckbox;
        Checkbox mPrivacyModeCheckbox;
        /// <summary>
        /// Distinct WIDTHxHEIGHT strings from the adapter's modes; mResolutions holds one checkbox
        /// per entry at the same index.
        /// </summary>
        List<string> mSupportedResolutions = new List<string>();
        List<Checkbox> mResolutions;

        Button mGoBack;

        bool mCovered;

        Slider mMusicSlider;
        Slider mSoundeffectSlider;
        Slider mGameSpeedSlider;
        Slider mScrollSpeedSlider;
        Table mSettingTable;

        Button mResetButton;
        Table mResolutionTable;

        public SettingsScreen(Hackwork h)
            : base(h)
        {
            Title.Text = "Settings";

            mResolutions = new List<Checkbox>();

            mFullscreenCheckbox = new Checkbox(h, this, "", Hackwork.GameSettings.mFullscreenMode);
            mMusicCheckbox = new Checkbox(h, this, "on", Hackwork.GameSettings.mBackgroundMusicVolume > 0);
            mSoundeffectCheckbox = new Checkbox(h, this, "on", Hackwork.GameSettings.mSoundEffectsVolume > 0);
            mPrivacyModeCheckbox = new Checkbox(h, this, "", Hackwork.GameSettings.mPrivacyMode);

            // Modes smaller than 1024x600 are skipped, and the name check drops repeats when
            // several display modes share a size.
            foreach (DisplayMode mode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
            {
                if (mode.Width >= 1024 && mode.Height >= 600)
                {
                    var modeName = mode.Width + "x" + mode.Height;

                    if (!mSupportedResolutions.Contains(modeName))
                    {
                        mSupportedResolutions.Add(mode.Width + "x" + mode.Height);
                    }
                }
            }

            foreach (String resolution in mSupportedResolutions)
            {
                var widthAndHeight = resolution.Split('x');

                // Checked only for the entry equal to the saved screen width and height.
                mResolutions.Add(new Checkbox(h, this, resolution, (Hackwork.GameSettings.mScreenWidth == Int32.Parse(widthAndHeight[0])) &&
                    (Hackwork.GameSettings.mScreenHeight == Int32.Parse(widthAndHeight[1]))));
            }

            mGoBack = new Button(Hackwork, this, "Back", new Vector2(600f, 500f), "Textures/MenuButton",
                "Textures/MenuButtonHovered");

            mResetButton = new Button(Hackwork, this, "Reset to defaults", new Vector2(600f, 500f), "Textures/MenuButton",
                "Textures/MenuButtonHovered");

            mGoBack.FitToTextSize = true;
            mResetButton.FitToTextSize = true;

            mCovered = false;

            mMusicSlider = new Slider(h, this, Hackwork.GameSettings.mBackgroundMusicVolume);
            mMusicSlider.Dimension = mStandardSliderSize;
            mSoundeffectSlider = new Slider(h, this, Hackwork.GameSettings.mSoundEffectsVolume);
            mSoundeffectSlider.Dimension = mStandardSliderSize;
            // The scroll and speed sliders start at 0 and get their real values in InitElements.
            mScrollSpeedSlider = new Slider(h, this, 0);
            mScrollSpeedSlider.Dimension = mStandardSliderSize;
            mGameSpeedSlider = new Slider(h, this, 0);
            mGameSpeedSlider.Dimension = mStandardSliderSize;

            mSettingTable = new Table(h, this);
            // SetValueAt takes column, then row: column 0 holds the label, 1 the control and 2 the
            // on/off checkbox of the volume rows.
            mSettingTable.SetValueAt(0, 0, "Musicvolume");
            mSettingTable.SetValueAt(1, 0, mMusicSlider);
            mSettingTable.SetValueAt(2, 0, mMusicCheckbox);

            mSettingTable.SetValueAt(0, 1, "Soundeffectvolume");
            mSettingTable.SetValueAt(1, 1, mSoundeffectSlider);
            mSettingTable.SetValueAt(2, 1, mSoundeffectCheckbox);

            mSettingTable.SetValueAt(0, 2, "Camera Scroll Speed");
            mSettingTable.SetValueAt(1, 2, mScrollSpeedSlider);

            mSettingTable.SetValueAt(0, 3, "Game Speed");
            mSettingTable.SetValueAt(1, 3, mGameSpeedSlider);

            mSettingTable.SetValueAt(0, 4, "Fullscreen");
            mSettingTable.SetValueAt(1, 4, mFullscreenCheckbox);

            mSettingTable.SetValueAt(0, 5, "Privacy Mode (Hostnames)");
            mSettingTable.SetValueAt(1, 5, mPrivacyModeCheckbox);

            mSettingTable.YCellspacing = 30;
            mSettingTable.XCellspacing = 50;
            mSettingTable.CellAlignment = TableAlign.Left;

            InitElements();

            // The resolution row is built at construction only when starting in fullscreen.
            if (mFullscreenCheckbox.Checked)
            {
                ShowResolutionTable();
            }

            InputManager.AddKeyboardReceiver(this);
        }

        public override void LoadContent()
        {
        }

        public override void UnloadContent()
        {
        }

        void ReturnToStandardMode()
        {
            try
            {
                // Sets a 1024x600 back buffer when leaving fullscreen; any exception from
                // ApplyChanges is ignored.
                Hackwork.GraphicsDeviceManager.PreferredBackBufferWidth = 1024;
                Hackwork.GraphicsDeviceManager.PreferredBackBufferHeight = 600;

                Hackwork.GraphicsDeviceManager.ApplyChanges();
            }
            catch
            {
            }
        }

        void InitElements()
        {
            mMusicSlider.Value = Hackwork.GameSettings.mBackgroundMusicVolume;
            mSoundeffectSlider.Value = Hackwork.GameSettings.mSoundEffectsVolume;
            // Inverse of the mapping in ApplyAllSettings: slider 0–100 spans speed factor 0.5–4.0,
            // so a factor of 1.0 shows as (0.5 / 3.5) * 100 = 14 after truncation.
            mGameSpeedSlider.Value = (int)(((Hackwork.GameSettings.mGameSpeedFactor - .5f) / 3.5f) * 100);
            // Scroll factor 0.5–2.0 maps to 0–100, so a factor of 1.0 shows as 33.
            mScrollSpeedSlider.Value = (int)(((Hackwork.GameSettings.mCameraScroolSpeedFactor - .5f) / 1.5f) * 100);
            mFullscreenCheckbox.Checked = Hackwork.GameSettings.mFullscreenMode;
        }

        void ApplyAllSettings()
        {
            // Runs on every uncovered Update, so slider changes reach GameSettings and the
            // SoundManager at once. Volumes are stored as 0–100 and passed on as 0–1.
            Hackwork.GameSettings.mBackgroundMusicVolume = mMusicSlider.Value;
            Hackwork.SoundManager.SetMusicVolume(mMusicSlider.Value / 100f);

            Hackwork.GameSettings.mSoundEffectsVolume = mSoundeffectSlider.Value;
            Hackwork.SoundManager.SetSoundeffectVolume(mSoundeffectSlider.Value / 100f);

            // Slider 50 gives 50 * 0.01 * 3.5 + 0.5 = 2.25.
            Hackwork.GameSettings.mGameSpeedFactor = mGameSpeedSlider.Value * .01f * 3.5f + .5f;

            Hackwork.GameSettings.mCameraScroolSpeedFactor = mScrollSpeedSlider.Value * .01f * 1.5f + .5f;

            Hackwork.GameSettings.mPrivacyMode = mPrivacyModeCheckbox.Checked;

            // The display mode changes only when the fullscreen checkbox reports a change.
            // Entering fullscreen clears every resolution checkbox and shows the list; leaving
            // hides it and drops back to 1024x600.
            if (mFullscreenCheckbox.Changed)
            {
                Hackwork.GameSettings.mFullscreenMode = mFullscreenCheckbox.Checked;

                Hackwork.GraphicsDeviceManager.IsFullScreen = mFullscreenCheckbox.Checked;
                Hackwork.GraphicsDeviceManager.ApplyChanges();

                if (mFullscreenCheckbox.Checked)
                {
                    foreach (var res in mResolutions)
                    {
                        res.Checked = false;
                    }
                    ShowResolutionTable();
                }
                else
                {
                    HideResolutionTable();
                    ReturnToStandardMode();
                }
            }

            // Toggling a volume checkbox sets that volume and its slider to 100 or 0; the slider
            // value is read back into GameSettings on the next call.
            if (mMusicCheckbox.Changed)
            {
                if (mMusicCheckbox.Checked)
                {
                    Hackwork.GameSettings.mBackgroundMusicVolume = 100;
                    mMusicSlider.Value = 100;
                }
                else
                {
                    Hackwork.GameSettings.mBackgroundMusicVolume = 0;
                    mMusicSlider.Value = 0;
                }
            }

            if (mSoundeffectCheckbox.Changed)
            {
                if (mSoundeffectCheckbox.Checked)
                {
                    Hackwork.GameSettings.mSoundEffectsVolume = 100;
                    mSoundeffectSlider.Value = 100;
                }
                else
                {
                    Hackwork.GameSettings.mSoundEffectsVolume = 0;
                    mSoundeffectSlider.Value = 0;
                }
            }
        }

        public override void Update(bool coveredByOtherScreen)
        {
            base.Update(coveredByOtherScreen);
            // While another screen is on top, no settings are applied and no buttons are read.
            mCovered = coveredByOtherScreen;
            if (mCovered)
                return;

            ApplyAllSettings();

            if (mGoBack.WasClickedOnce)
            {
                Hackwork.ScreenManager.RemoveScreen(this);
            }

            // Reset restores the defaults and reloads the widgets from them. It then forces the
            // fullscreen branch of ApplyAllSettings to run, so the display mode follows the
            // defaults too.
            if (mResetButton.WasClickedOnce)
            {
                Hackwork.GameSettings.ResetToDefaults();
                InitElements();

                mFullscreenCheckbox.Changed = true;

                ApplyAllSettings();

            }

            // Keeps the on/off checkboxes in line with the volumes the sliders set: above zero is
            // checked, zero is unchecked.
            if (!mMusicCheckbox.Checked && Hackwork.GameSettings.mBackgroundMusicVolume > 0)
            {
                mMusicCheckbox.Checked = true;
            }
            if (mMusicCheckbox.Checked && Hackwork.GameSettings.mBackgroundMusicVolume == 0)
            {
                mMusicCheckbox.Checked = false;
            }

            if (!mSoundeffectCheckbox.Checked && Hackwork.GameSettings.mSoundEffectsVolume > 0)
            {
                mSoundeffectCheckbox.Checked = true;
            }
            if (mSoundeffectCheckbox.Checked && Hackwork.GameSettings.mSoundEffectsVolume == 0)
            {
                mSoundeffectCheckbox.Checked = false;
            }

            for (int i = 0; i < mResolutions.Count; i++)
            {
                // The resolution checkboxes act as a single choice. Clicking the checked one
                // unchecks it, so it is checked again; checking another unchecks the rest and
                // applies its size.
                var changed = mResolutions[i].Changed;

                if (changed && !mResolutions[i].Checked)
                {
                    mResolutions[i].Checked = true;
                }

                else if (changed && mResolutions[i].Checked)
                {
                    var resolution = mResolutions[i].Label.Split('x');

                    for (int j = 0; j < mResolutions.Count; j++)
                    {
                        if (j != i)
                            mResolutions[j].Checked = false;
                    }

                    // The new size is stored in GameSettings only after ApplyChanges returns; a
                    // failure instead opens a message box screen on top of this one.
                    try
                    {
                        Hackwork.GraphicsDeviceManager.PreferredBackBufferWidth = int.Parse(resolution[0]);
                        Hackwork.GraphicsDeviceManager.PreferredBackBufferHeight = int.Parse(resolution[1]);

                        Hackwork.GraphicsDeviceManager.ApplyChanges();

                        Hackwork.GameSettings.mScreenWidth = Int32.Parse(resolution[0]);
                        Hackwork.GameSettings.mScreenHeight = Int32.Parse(resolution[1]);
                    }
                    catch
                    {
                        var message = new Label(Hackwork, this, "Failed to change graphics mode - sorry.",
                                                "Fonts/Jura", Color.White, 1f);
                        var messageBox = new MessageBoxScreen(Hackwork, ButtonTypes.Ok, message);
                        Hackwork.ScreenManager.AddScreen(messageBox);
                    }
                }
            }

            // The table and buttons are positioned again every frame.
            mSettingTable.Position = new Vector2(50, 20);
            mSettingTable.CenterXPosition();

            mGoBack.MoveToBottomLeft();
            mResetButton.MoveToBottomCenter();
        }

        public override void Draw()
        {
            Hackwork.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            DrawTitle();
            DrawHackworkLogo();

            AlphablendScreenBelow();
            mSettingTable.Draw();
            mGoBack.Draw();
            mResetButton.Draw();

            Hackwork.SpriteBatch.End();
        }

        public void ReceiveKeyboardInput()
        {
            if (InputManager.IsKeyPressedOnce(Keys.Escape))
            {
                Hackwork.ScreenManager.RemoveScreen(this);
            }
        }

        private void ShowResolutionTable()
        {
            mResolutionTable = new Table(Hackwork, this);
            mSettingTable.SetValueAt(0, 7, "Resolution");
            mSettingTable.SetValueAt(1, 7, mResolutionTable);
            foreach (Checkbox resolution in mResolutions)
            {
                // Index i goes to column i % 5 and row i / 5, five resolutions per row; e.g. index
                // 7 lands in column 2, row 1. The list occupies row 7 of the settings table.
                mResolutionTable.SetValueAt(mResolutions.IndexOf(resolution) - mResolutions.IndexOf(resolution) / 5 * 5,
                                            mResolutions.IndexOf(resolution) / 5, resolution);
            }
        }

        private void HideResolutionTable()
        {
            // Replaces the list with a fresh table holding one empty string per resolution in a
            // single row and blanks the label, so row 7 keeps its cells but shows nothing.
            mResolutionTable = new Table(Hackwork, this);
            mSettingTable.SetValueAt(0, 7, "");
            mSettingTable.SetValueAt(1, 7, mResolutionTable);
            foreach (Checkbox resolution in mResolutions)
            {
                mResolutionTable.SetValueAt(mResolutions.IndexOf(resolution), 0, "");
            }
        }
    }
}
