using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Hackwork.GuiElements;
using Hackwork.Screens;
using Microsoft.Xna.Framework;

namespace Hackwork.GameObjects
{
    /// <summary>
    /// Figures of the running match and figures over all matches, with the achievements earned so
    /// far. Kept in the saved game and stored as XML beside the settings.
    /// </summary>
    [Serializable]
    public class GameStats
    {
        /// <summary>
        /// Every achievement with its title and its description, in the order of the enum.
        /// </summary>
        public static readonly List<Tuple<Achievement, string, string>> sAchievementContent =
            new List<Tuple<Achievement, string, string>>
            {
                Tuple.Create(Achievement.Quickstarter, "Quickstarter", "Take a node within the first ten seconds of a match."),
                Tuple.Create(Achievement.Thief, "Thief", "Take a neutral node that enemy viruses are heading for."),
                Tuple.Create(Achievement.AppleFanboy, "Apple Fanboy", "Win a skirmish taking no neutral nodes but Apple ones."),
                Tuple.Create(Achievement.ZergRush, "Zerg Rush", "Send more than 200 viruses at once."),
                Tuple.Create(Achievement.Destroyer, "Destroyer", "Win a skirmish."),
                Tuple.Create(Achievement.Overkiller, "Overkiller", "Take a base within the first 30 seconds of a match."),
                Tuple.Create(Achievement.Egoist, "Egoist", "Win a skirmish without losing a node."),
                Tuple.Create(Achievement.Scrimper, "Scrimper", "Win a skirmish without using a skill."),
                Tuple.Create(Achievement.LoyalLamb, "Loyal Lamb", "Be a loyal lamb."),
                Tuple.Create(Achievement.Pwnage, "Pwnage", "Win a skirmish against seven hard AIs."),
            };

        public GameStats()
        {
            NodesOwnedByPlayer = new List<int>();
            NodesTakenByPlayer = new List<int>();
            AchievementsDone = new List<Achievement>();
        }

        /// <summary>
        /// Nodes each player owns now, indexed by owner number (0 is the player). A live count of the
        /// match, not written to the XML file, so every match starts it afresh.
        /// </summary>
        [XmlIgnore]
        public List<int> NodesOwnedByPlayer { get; set; }

        /// <summary>
        /// Nodes each player has taken in this match, indexed by owner number.
        /// </summary>
        public List<int> NodesTakenByPlayer { get; set; }

        [XmlIgnore]
        public int NodesInGame { get; set; }

        public int NodesLost { get; set; }

        public int SkillsUsed { get; set; }

        /// <summary>
        /// True until the player takes a neutral node that does not run Apple.
        /// </summary>
        public bool OnlyAppleTaken { get; set; }

        public TimeSpan TimePlayed { get; set; }

        public int NodesInGameTotal { get; set; }

        public int NodesTakenByPlayerTotal { get; set; }

        public int NodesTakenByAiTotal { get; set; }

        public TimeSpan TimePlayedTotal { get; set; }

        public List<Achievement> AchievementsDone { get; set; }

        /// <summary>
        /// Starts the figures of a new match for the given number of players; the totals and the
        /// achievements are kept. The live node counts stay as the map has them, so a campaign
        /// level can call this after building its map; the owned list grows to the players.
        /// </summary>
        public void ResetSingleGameStats(int players)
        {
            while (NodesOwnedByPlayer.Count < players)
            {
                NodesOwnedByPlayer.Add(0);
            }
            NodesTakenByPlayer = new List<int>(new int[players]);
            NodesLost = 0;
            SkillsUsed = 0;
            OnlyAppleTaken = true;
            TimePlayed = TimeSpan.Zero;
        }

        /// <summary>
        /// The number of nodes owned by any player, neutral ones left out.
        /// </summary>
        public int CountNonneutralNodes()
        {
            return NodesOwnedByPlayer.Sum();
        }

        /// <summary>
        /// A tooltip showing the achievement's title above its description.
        /// </summary>
        public static ToolTip CreateAchievementToolTip(Achievement a, Hackwork h, Screen s)
        {
            var content = sAchievementContent.Find(c => c.Item1 == a);
            var table = new Table(h, s);
            table.SetValueAt(0, 0, content.Item2);
            table.SetValueAt(0, 1, new Label(h, s, content.Item3, "Fonts/Jura", Color.White, 1f));

            var toolTip = new ToolTip(h, s);
            toolTip.Label = table;
            toolTip.Dimension = table.Dimension + new Vector2(40, 40);
            return toolTip;
        }

        /// <summary>
        /// Reads the stats from a file. If that file does not exist or cannot be read, fresh stats
        /// are made; an unreadable file is deleted.
        /// </summary>
        /// <param name="game">The match the stats are read for, or null outside a match.</param>
        /// <param name="path">The file location from where the stats are read.</param>
        public static GameStats Read(GameScreen game, string path)
        {
            GameStats result;
            try
            {
                using (var stream = File.OpenRead(path))
                {
                    var serializer = new XmlSerializer(typeof(GameStats));
                    result = (GameStats)serializer.Deserialize(stream);
                }
            }
            catch (IOException)
            {
                return new GameStats();
            }
            catch (XmlException)
            {
                File.Delete(path);
                return new GameStats();
            }
            catch (InvalidOperationException)
            {
                File.Delete(path);
                return new GameStats();
            }
            return result;
        }

        /// <summary>
        /// Saves the stats into a file, making its folder if needed.
        /// </summary>
        public static void Save(string path, GameStats stats)
        {
            try
            {
                var dirName = Path.GetDirectoryName(path);
                if (dirName == null)
                {
                    return;
                }
                Directory.CreateDirectory(dirName);

                // OpenWrite does not truncate, so the old file goes first.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                using (var stream = File.OpenWrite(path))
                {
                    var serializer = new XmlSerializer(typeof(GameStats));
                    serializer.Serialize(stream, stats);
                }
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Gets the default path for storing the stats, beside the settings.
        /// </summary>
        public static string GetDefaultPath()
        {
            return Path.GetDirectoryName(GameSettings.GetDefaultSettingsPath()) + "/stats.xml";
        }
    }
}
