/*
 * Loads every asset the game names, folder by folder, through the game's content manager and
 * checks that each one comes back as the expected XNA type. That way a renamed or deleted content
 * file fails here rather than in play. Each theory row pairs a type, a folder below the content
 * root and a space-separated list of asset names. The test starts a game, splits the names and
 * loads each "folder/name" as object before checking its type.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Hackwork.Tests
{
    public class ContentTests
    {
        [Theory]
        [InlineData(typeof(Effect), "Effects", "NodeColor")]
        [InlineData(typeof(SpriteFont), "Fonts", "Jura JuraBig")]
        [InlineData(typeof(Model), "Models", "desktop laptop server smartphone virus_apple virus_linux virus_win")]
        [InlineData(typeof(SoundEffect), "SoundEffects/Campaign", "Campaign1Anonymous1 Campaign2Intro1 Campaign2Intro3 Campaign2Intro4 Campaign2Intro5 Campaign2Outro1 Campaign3Intro1 Campaign3Intro2 Campaign3Outro1")]
        [InlineData(typeof(SoundEffect), "SoundEffects", "DesktopSound ErrorSound Explosion LaptopSound LostSound ScanSound ServerSound SmartphoneSound VirusBoosterSound WarningSound WinningSoundFirework WinningSoundTada WriteTextSound ZeroDayExploitSound electricity")]
        [InlineData(typeof(Song), "Soundtrack", "MainMenu Titel3 Titel4")]
        [InlineData(typeof(Texture2D), "Textures/ModelTextures", "DesktopApple DesktopColorRegion DesktopLinux DesktopWindows LaptopApple LaptopColorRegion LaptopLinux LaptopWindows ServerApple ServerColorRegion ServerLinux ServerWindows SmartphoneApple SmartphoneColorRegion SmartphoneLinux SmartphoneWindows")]
        [InlineData(typeof(Texture2D), "Textures/buttons", "ScanButton ScanButtonHovered VirusBoosterButton VirusBoosterButtonHovered ZDEButton ZDEButtonHovered")]
        [InlineData(typeof(Texture2D), "Textures", "Balken CheckboxChecked CheckboxUnchecked GameBackground LoadingScreen Logo2 MenuButton MenuButtonHovered NodeSelection PauseButton PauseButtonHovered ProgressBar Scan Slider StatusBar ToolTipCornerLeft ToolTipCornerRight ToolTipLineLeft ToolTipLineTop Virus VirusBooster VirusExplosion Virus_apple Virus_win WhitePixel ZeroDayExploit anonymous destkopicon laptopicon servericon smartphoneicon")]
        public void EveryAssetTheCodeNamesLoads(Type type, string folder, string names)
        {
            // Each row starts and disposes its own game, so rows do not share one loaded game.
            using (Hackwork h = TestGame.Start())
            {
                // Names are split on single spaces, so a double space in a row would yield an
                // empty name.
                foreach (string name in names.Split(' '))
                    Assert.IsAssignableFrom(type, h.Content.Load<object>(folder + "/" + name));
            }
        }
    }
}
