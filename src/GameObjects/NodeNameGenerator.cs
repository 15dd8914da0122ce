using System;
using Wintellect.PowerCollections;

namespace Hackwork.GameObjects
{
    /// <summary>
    /// Gives new random nodes a host name and a bonus to their production. In privacy mode the
    /// names are numbered neutral ones instead of real host names; the bonus stays the same.
    /// </summary>
    [Serializable]
    public class NodeNameGenerator
    {
        /// <summary>
        /// Real host names, each with the production bonus its node gets.
        /// </summary>
        private static readonly Pair<string, int>[] sNames =
        {
            new Pair<string, int>("www.google.com", 3),
            new Pair<string, int>("www.amazon.com", 3),
            new Pair<string, int>("www.microsoft.com", 2),
            new Pair<string, int>("www.apple.com", 2),
            new Pair<string, int>("www.wikipedia.org", 2),
            new Pair<string, int>("www.kernel.org", 1),
            new Pair<string, int>("www.debian.org", 1),
            new Pair<string, int>("www.mozilla.org", 1)
        };

        private readonly bool mPrivacyMode;

        private int mNameCount;

        public NodeNameGenerator(bool privacyMode)
        {
            mPrivacyMode = privacyMode;
        }

        /// <summary>
        /// Returns a host name for a new node and the number added to its MaxProduction.
        /// </summary>
        public Pair<string, int> GetRandomName()
        {
            Pair<string, int> name = sNames[Random.Shared.Next(sNames.Length)];
            if (mPrivacyMode)
            {
                return new Pair<string, int>("host" + ++mNameCount, name.Second);
            }
            return name;
        }
    }
}
