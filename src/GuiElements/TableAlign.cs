/*
 * Left, right or center alignment, visible only inside this assembly.
 */
using System;

namespace Hackwork.GuiElements {
    [Serializable]
    enum TableAlign {
        Left, Right, Center
    }
}
