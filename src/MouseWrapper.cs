/*
 * Pairs a mouse receiver with a Z-layer; InputManager sorts by layer here and orders each layer by
 * camera distance itself.
 */
using System;

namespace Hackwork {
    [Serializable]
    class MouseWrapper : IComparable<MouseWrapper> {
        IMouseReceiver mReceiver;
        int mLayer;

        public MouseWrapper(IMouseReceiver r, int layer) {
            mReceiver = r; mLayer = layer;
        }

        public int Layer {
            get {
                return mLayer;
            }
            set { mLayer = value; }
        }

        public IMouseReceiver Receiver {
            get {
                return mReceiver;
            }
            set {
                mReceiver = value;
            }
        }

        /// <summary>
        /// Ties on a layer are left unordered, so BinarySearch may hit any match; InputManager
        /// therefore steps back to the first.
        /// </summary>
        public int CompareTo(MouseWrapper other) {
            return Layer.CompareTo(other.Layer);
        }
    }
}
