/*
 * Lists camera moves, zooms and jumps, then four virus-selection steps; members are numbered from
 * 0 in declaration order.
 */
using System;

namespace Hackwork {
    [Serializable]
    public enum ActionType {
        CameraMoveUp,
        CameraMoveDown,
        CameraMoveRight,
        CameraMoveLeft,
        CameraZoomIn,
        CameraZoomOut,
        CameraZoomToMinimap,
        CameraFlyToHomeBase,
        /// <summary>
        /// Steps of one quarter, from 25 to 100 percent.
        /// </summary>
        Select25PercentViruses,
        Select50PercentViruses,
        Select75PercentViruses,
        Select100PercentViruses
    }
}
