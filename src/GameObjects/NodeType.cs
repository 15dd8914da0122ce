/*
 * Serializable node kinds, numbered 0 to 3 in declaration order; reordering them changes their
 * numeric values.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Hackwork.Screens;

namespace Hackwork.GameObjects {
    /// <summary>
    /// Node types enumeration
    /// </summary>
    [Serializable]
    public enum NodeType {
        Desktop,
        Server,
        Smartphone,
        Laptop
    };
}
