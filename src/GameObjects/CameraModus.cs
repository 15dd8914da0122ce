using System;

namespace Hackwork.GameObjects {
    /// <summary>
    /// holds the camera modi
    /// </summary>
    [Serializable]
    public enum CameraModus {
        /// <summary>
        /// The camera modes that can be selected.
        /// </summary>
        Freefly, Followvirus, TopDown, CameraCruise, CutScene
    }
}
