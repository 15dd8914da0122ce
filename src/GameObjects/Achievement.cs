using System;
using Hackwork.Screens;

namespace Hackwork.GameObjects
{
    /// <summary>
    /// Holds a list of possible achievements in the game.
    /// </summary>
    [Serializable]
    public enum Achievement
    {
        /// <summary>
        /// Achievements that can be earned. The list is serializable, so reordering changes the
        /// stored values.
        /// </summary>
        Quickstarter,
        Thief,
        AppleFanboy,
        ZergRush,
        Destroyer,
        Overkiller,
        Egoist, 
        Scrimper,
        LoyalLamb,
        Pwnage,
    }
}
