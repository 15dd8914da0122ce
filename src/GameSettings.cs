using System.Xml.Serialization;
using System;
using System.Xml;
using System.IO;
using Hackwork.GameObjects;

namespace Hackwork
{
	[Serializable]
	public class GameSettings
	{


		public bool mFullscreenMode = true;

		public int mScreenWidth = 1024;
		public int mScreenHeight = 600;

		public int mBackgroundMusicVolume = 100;
		public int mSoundEffectsVolume = 100;

		/// <summary>
		/// Highest tutorial level unlocked; campaign logic only ever raises it.
		/// </summary>
		public int mCurrentTutorialLevel = 1;

		public float mGameSpeedFactor = 1;
		public float mCameraScroolSpeedFactor = 1;

		public KeyMapping mKeyMapping = new KeyMapping();

		public bool mSyncWithUbuntuOne = false;

		public CampaignLang mCampaignLanguage = CampaignLang.English;

		public bool mPrivacyMode = false;


		/// <summary>
		/// Reads the game settings from a file. If that file does not exist or was saved in an invalid version,
		/// a default game settings is constructed. In that case previous file is deleted.
		/// </summary>
		/// <returns>The deserialized game settings or a freshly constructed one with default settings.</returns>
		/// <param name="settingsFilename">The file location from where the settings are read.</param>
		public static GameSettings Read(string settingsFilename)
		{
			GameSettings result;
			// Each failure path below returns defaults instead of throwing.
			try {
				using (var stream = File.OpenRead(settingsFilename)) {
					var serializer = new XmlSerializer(typeof(GameSettings));
					result = (GameSettings)serializer.Deserialize(stream);
				}
			} catch (IOException) {
				// In case there is no settings file around (file not found) just create default settings.
				return new GameSettings();
			} catch (XmlException) {
				// Something was wrong with the settings file. E.g. missing settings from a newer version or something
				// different. Just delete the file an create standard settings.
				System.IO.File.Delete(settingsFilename);
				return new GameSettings();

			} catch (InvalidOperationException) {
				System.IO.File.Delete(settingsFilename);
				return new GameSettings();
			}
			return result;
		}

		/// <summary>
		/// Unlike the field defaults this turns fullscreen off; resolution, tutorial level,
		/// language and privacy mode are kept.
		/// </summary>
		public void ResetToDefaults()
		{
			this.mFullscreenMode = false;
			this.mBackgroundMusicVolume = 100;
			this.mSoundEffectsVolume = 100;
			this.mGameSpeedFactor = 1;
			this.mCameraScroolSpeedFactor = 1;
			this.mSyncWithUbuntuOne = false;
			this.mKeyMapping = new KeyMapping();

		}

		/// <summary>
		/// Saves the specified game settings into a file.
		/// </summary>
		/// <param name="settingsFilename">The location of the file where the settings should be saved</param>
		/// <param name="gameSettings">The game settings that shall be saved.</param>
		public static void Save(string settingsFilename, GameSettings gameSettings)
		{
			try {

				var dirName = Path.GetDirectoryName(settingsFilename);
				// A root path has no directory part; nothing is saved then.
				if (dirName == null) {
					return;
				}
				Directory.CreateDirectory(dirName);


				// Deleting first matters: OpenWrite does not truncate, so a shorter document would
				// leave stale bytes at the end.
				if (File.Exists(settingsFilename)) {
					File.Delete(settingsFilename);
				}
				using (var stream = File.OpenWrite(settingsFilename)) {
					var serializer = new XmlSerializer(typeof(GameSettings));
					serializer.Serialize(stream, gameSettings);
				}


			} catch (IOException) {
			}
		}

		/// <summary>
		/// Gets the default path for storing the game settings.
		/// </summary>
		/// <returns>The default settings path.</returns>
		public static string GetDefaultSettingsPath()
		{
			// Where APPDATA is unset, as on Linux, the user's application data folder is used.
			var appData = Environment.GetEnvironmentVariable("APPDATA") ?? Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			return appData + "/Hackwork/settings.xml";
		}
	}
}
