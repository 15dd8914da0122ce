using System;

namespace Hackwork.Screens {
    /// <summary>
    /// Types of buttons that are used in the campaign mode.
    /// </summary>
    [Flags]
    enum ButtonTypes {
        /// <summary>
        /// Powers of two so buttons can be combined. For example Ok | No gives 5.
        /// </summary>
        Ok = 1, Yes = 2, No = 4
    }
}
