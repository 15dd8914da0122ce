using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace Hackwork
{
    /// <summary>
    /// This class maps keyboard-keys to certain commands called "actions". This is needed to make it easy to reconfigure key-
    /// mappings.
    /// </summary>
    [Serializable]
    public sealed class KeyMapping
    {
        /// <summary>
        /// A dictionary storing the mappings of keys.
        /// </summary>
        private Dictionary<ActionType, Keys> mKeyMapping;

        /// <summary>
        /// Default bindings. Every action that is looked up needs an entry here, or ActionToKey
        /// throws.
        /// </summary>
        public KeyMapping()
        {
            mKeyMapping = new Dictionary<ActionType, Keys>();

            mKeyMapping[ActionType.CameraMoveUp] = Keys.W;
            mKeyMapping[ActionType.CameraMoveDown] = Keys.S;
            mKeyMapping[ActionType.CameraMoveRight] = Keys.D;
            mKeyMapping[ActionType.CameraMoveLeft] = Keys.A;
            mKeyMapping[ActionType.CameraZoomIn] = Keys.Up;
            mKeyMapping[ActionType.CameraZoomOut] = Keys.Down;
            
            mKeyMapping[ActionType.Select25PercentViruses] = Keys.D1;
            mKeyMapping[ActionType.Select50PercentViruses] = Keys.D2;
            mKeyMapping[ActionType.Select75PercentViruses] = Keys.D3;
            mKeyMapping[ActionType.Select100PercentViruses] = Keys.D4;

            mKeyMapping[ActionType.CameraZoomToMinimap] = Keys.M;
            mKeyMapping[ActionType.CameraFlyToHomeBase] = Keys.H;
        }

        /// <summary>
        /// Retrieves a specific key for an action.
        /// </summary>
        /// <param name="action">The action to retrieve the assigned key for.</param>
        /// <returns>A Key.</returns>
        #region ActionToKey---------------------------
        public Keys ActionToKey(ActionType action)
        {
            // The dictionary indexer throws KeyNotFoundException for an action that has no entry.
            return mKeyMapping[action];
        }
        #endregion

        /// <summary>
        /// Changes an action.
        /// </summary>
        /// <param name="action">The action to assign a new key to.</param>
        /// <param name="key">The new key.</param>
        #region AssignNewKey--------------------------
        public void AssignNewKey(ActionType action, Keys key)
        {
            // This adds or overwrites the binding. Two actions may end up sharing one key.
            mKeyMapping[action] = key;
        }
        #endregion

        /// <summary>
        /// There are no non-serialized members, so nothing has to be restored.
        /// </summary>
        internal void Unserialized(Hackwork h)
        {
        }
    }
}
