/*
 * Pairs a keyboard receiver with a Z-layer so InputManager can keep its receiver list sorted by
 * layer and binary-search it.
 */
using System;

namespace Hackwork {
    [Serializable]
    class KeyboardWrapper : IComparable<KeyboardWrapper> {
        IKeyboardReceiver mReceiver;
        int mLayer;

        public KeyboardWrapper(IKeyboardReceiver r, int layer) {
            mReceiver = r; mLayer = layer;
        }

        public int Layer {
            get {
                return mLayer;
            }
            set { mLayer = value; }
        }

        public IKeyboardReceiver Receiver {
            get {
                return mReceiver;
            }
            set {
                mReceiver = value;
            }
        }

        /// <summary>
        /// Compares layers only, so wrappers on one layer tie, and a probe holding a null receiver
        /// still finds that layer.
        /// </summary>
        public int CompareTo(KeyboardWrapper other) {
            return Layer.CompareTo(other.Layer);
        }
    };
}
