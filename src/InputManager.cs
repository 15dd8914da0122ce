using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Hackwork {
    /// <summary>
    /// This class allows the regsistration of so called receiver objects. 
    /// These objects receive mouse and keyboard events. Each receiver is 
    /// assigned to a so called Z-Layer; so each layer contains a list of 
    /// receiver objects. All layers are sorted descending. 
    /// Normally, input is only processed by objects at the top-most Z-layer. 
    /// As soon as one receiver has handled his input event, the next will 
    /// only be processed by receivers at the next Z-Layer, if the 
    /// preceding receiver didn't handle the event explicitly. 
    /// This event handling system should be sufficient for typical 3D scenes, 
    /// but is pretty powerful, since the layering system allows the creation 
    /// of more complex behavior.
    /// </summary>
    [Serializable]
    public class InputManager {
        /// <summary>
        /// Kept sorted ascending by Layer through BinarySearch in the Add methods. The update loops
        /// rely on this order to find each layer's run of receivers.
        /// </summary>
        List<MouseWrapper> mMouseReceivers;
        List<KeyboardWrapper> mKeyboardReceivers;
        /// <summary>
        /// Only the previous frame's mouse state is kept. Events are derived by comparing it with
        /// the current state.
        /// </summary>
        [NonSerialized] MouseState mLastMouseState;
        /// <summary>
        /// Keys already queried during the current keyboard update. The first query of a key claims
        /// it, and the set is cleared after every update.
        /// </summary>
        Dictionary<Keys, IKeyboardReceiver> mHandledKeys;
        /// <summary>
        /// The receiver whose ReceiveKeyboardInput is running. It is recorded as the owner of any
        /// key it claims.
        /// </summary>
        IKeyboardReceiver mCurrentReceiver;
        [NonSerialized] KeyboardState mLastKeyboardState;
        bool mActive;

        /// <summary>
        /// Named Z-layers. Lower layers are asked first: PriorityHigh comes before the camera (0),
        /// PriorityAlmostHigh after nodes and the status bar (1), PriorityLow after everything else.
        /// </summary>
        public static class Priority {
            public const int PriorityHigh = -1;
            public const int PriorityAlmostHigh = 2;
            public const int PriorityLow = 3;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public InputManager() {
            mMouseReceivers = new List<MouseWrapper>();
            // Takes the starting input state at construction, so the first update does not report
            // buttons or keys that were already down as fresh presses.
            mLastMouseState = Mouse.GetState();
            mKeyboardReceivers = new List<KeyboardWrapper>();
            mHandledKeys = new Dictionary<Keys, IKeyboardReceiver>();
            mLastKeyboardState = Keyboard.GetState();
            mActive = true;
        }

        /// <summary>
        /// Last mouse state
        /// </summary>
        public MouseState LastMouseState {
            get {
                return mLastMouseState;
            }
        }

        /// <summary>
        /// Last keyboard state
        /// </summary>
        public KeyboardState LastKeyboardState {
            get {
                return mLastKeyboardState;
            }
        }

        /// <summary>
        /// Add receiver object that receives mouse events
        /// </summary>
        /// <param name="r">Reveiver object</param>
        /// <param name="layer">Z-Layer of this receiver</param>
        public void AddMouseReceiver(IMouseReceiver r, int layer) {
            MouseWrapper mw = new MouseWrapper(r, layer);
            if (mMouseReceivers.Count == 0) {
                mMouseReceivers.Add(mw);
            } else {
                // The comparison uses only Layer, so a hit can land on any receiver with that
                // layer. The position of a new entry among receivers of the same layer is
                // therefore not fixed.
                int index = mMouseReceivers.BinarySearch(mw);
                if (index < 0) {
                    // A negative result is the complement of the insertion point. Inserting there
                    // keeps the list sorted.
                    mMouseReceivers.Insert(~index, mw);
                } else {
                    mMouseReceivers.Insert(index, mw);
                }
            }
        }

        /// <summary>
        /// Add receiver object that receives keyboard input
        /// </summary>
        /// <param name="r">Reveiver object</param>
        /// <param name="layer">Z-Layer of this receiver</param>
        public void AddKeyboardReceiver(IKeyboardReceiver r, int layer = 0) {
            KeyboardWrapper kw = new KeyboardWrapper(r, layer);
            if (mKeyboardReceivers.Count == 0) {
                mKeyboardReceivers.Add(kw);
            } else {
                int index = mKeyboardReceivers.BinarySearch(kw);
                if (index < 0) {
                    mKeyboardReceivers.Insert(~index, kw);
                } else {
                    mKeyboardReceivers.Insert(index, kw);
                }
            }
        }

        /// <summary>
        /// Delete a previously added mouse receiver object
        /// </summary>
        /// <param name="r">Reveiver object</param>
        public void DeleteMouseReceiver(IMouseReceiver r) {
            // Matches by reference and removes only the first match. A receiver added twice must
            // be deleted twice.
            for (int i = 0; i < mMouseReceivers.Count; ++i)
                if (Object.ReferenceEquals(mMouseReceivers[i].Receiver, r)) {
                    mMouseReceivers.RemoveAt(i);
                    break;
                }
        }

        /// <summary>
        /// Delete a previously added keyboard receiver object
        /// </summary>
        /// <param name="r">Reveiver object</param>
        public void DeleteKeyboardReceiver(IKeyboardReceiver r) {
            for (int i = 0; i < mKeyboardReceivers.Count; ++i)
                if (Object.ReferenceEquals(mKeyboardReceivers[i].Receiver, r)) {
                    mKeyboardReceivers.RemoveAt(i);
                    break;
                }
        }

        /// <summary>
        /// Determines if input should be passed to receiver objects or not
        /// </summary>
        public bool Active {
            get {
                return mActive;
            }
            set {
                mActive = value;
            }
        }


        /// <summary>
        /// Update mouse event handling
        /// </summary>
        private void UpdateMouse() {
            // If there are no receiver, keep the mouse state and return
            if (mMouseReceivers.Count == 0) {
                mLastMouseState = Mouse.GetState();
                return;
            }

            // Get the current mouse state
            MouseState currentMouseState = Mouse.GetState();

            // Iterate over all Z-layers
            for (int i = mMouseReceivers[0].Layer; i <= mMouseReceivers[mMouseReceivers.Count - 1].Layer; ++i) {

                // This lsit stores receiver object that are sorted ascending 
                // by distance from the camera
                List<KeyValuePair<float, MouseWrapper>> sortList = new List<KeyValuePair<float, MouseWrapper>>();

                // Binary search for an item with this layer, then move to the first one
                int start = mMouseReceivers.BinarySearch(new MouseWrapper(null, i));
                // No receiver has this layer.
                if (start < 0)
                    continue;
                // BinarySearch may land anywhere inside a run of equal layers. Walking back finds
                // the first one, so no receiver in the layer is skipped.
                while (start > 0 && mMouseReceivers[start - 1].Layer == mMouseReceivers[start].Layer)
                    start--;

                // Sort all receivers in current layer by camera distance
                for (int j = start; j < mMouseReceivers.Count; ++j) {
                    MouseWrapper mw = mMouseReceivers[j];
                    if (mw.Layer != i)
                        break;
                    // Every receiver needs a non-null Receiver here. Search keys built with null
                    // are used only for comparison and are never stored.
                    sortList.Add(new KeyValuePair<float, MouseWrapper>(mw.Receiver.DistanceFromCamera(), mw));
                }
                // Sorted ascending by distance, so the receiver nearest the camera is asked first.
                sortList.Sort(
                    delegate(KeyValuePair<float, MouseWrapper> p1, KeyValuePair<float, MouseWrapper> p2) {
                        return p1.Key.CompareTo(p2.Key);
                    }
                );

                // Go through all receiver in current layer
                bool continueToNextLayer = true;
                for (int j = 0; j < sortList.Count; ++j) {

                    // Filter event type
                    MouseWrapper mw = sortList[j].Value;
                    // Default event when no other case applies. The event depends only on the two
                    // mouse states, so every receiver in a frame gets the same one.
                    MouseEvent e = MouseEvent.MouseReleasedLeft;

                    // The left button is checked before the right button, and both before the
                    // scroll wheel. A right click or scroll is reported only while the left button
                    // stays released, and a scroll only when neither button is pressed or held.
                    if (mLastMouseState.LeftButton == ButtonState.Released && currentMouseState.LeftButton == ButtonState.Pressed)
                        e = MouseEvent.MouseSingleClickLeft;
                    else if (mLastMouseState.LeftButton == ButtonState.Pressed && currentMouseState.LeftButton == ButtonState.Released)
                        e = MouseEvent.MouseSingleReleaseLeft;
                    else if (mLastMouseState.LeftButton == ButtonState.Pressed && currentMouseState.LeftButton == ButtonState.Pressed)
                        e = MouseEvent.MouseHoldLeft;
                    else if (mLastMouseState.RightButton == ButtonState.Released && currentMouseState.RightButton == ButtonState.Pressed)
                        e = MouseEvent.MouseSingleClickRight;
                    else if (mLastMouseState.RightButton == ButtonState.Pressed && currentMouseState.RightButton == ButtonState.Released)
                        e = MouseEvent.MouseSingleReleaseRight;
                    else if (mLastMouseState.RightButton == ButtonState.Pressed && currentMouseState.RightButton == ButtonState.Pressed)
                        e = MouseEvent.MouseHoldRight;
                    else if (mLastMouseState.ScrollWheelValue != currentMouseState.ScrollWheelValue)
                        e = MouseEvent.MouseScrollWheel;
                    else if (mLastMouseState.LeftButton == ButtonState.Released && currentMouseState.LeftButton == ButtonState.Released)
                        e = MouseEvent.MouseReleasedLeft;
                    else if (mLastMouseState.RightButton == ButtonState.Released && currentMouseState.RightButton == ButtonState.Released)
                        e = MouseEvent.MouseReleasedRight;

                    // Let reciver handle event
                    bool recHandled = mw.Receiver.ReceiveMouseEvent(e, currentMouseState);
                    // Returning true stops delivery to the remaining receivers, including those in
                    // later layers.
                    if (recHandled) {
                        continueToNextLayer = false;
                        break;
                    }
                }

                // If a receiver handled input, stop
                if (!continueToNextLayer)
                    break;
            }

            // Save last mouse statez
            mLastMouseState = currentMouseState;
        }

        /// <summary>
        /// Resets the last input state
        /// </summary>
        public void ResetLastInputState() {
            // Call this after a pause (for example while Active is false). Otherwise input that
            // changed in the meantime shows up as new clicks or presses.
            mLastMouseState = Mouse.GetState();
            mLastKeyboardState = Keyboard.GetState();
        }

        /// <summary>
        /// Update keyboard event handling
        /// </summary>
        private void UpdateKeyboard() {
            // If there are no receiver, keep the keyboard state and return
            if (mKeyboardReceivers.Count == 0) {
                mLastKeyboardState = Keyboard.GetState();
                return;
            }

            // Iterate over all Z-layers
            for (int i = mKeyboardReceivers[0].Layer; i <= mKeyboardReceivers[mKeyboardReceivers.Count - 1].Layer; ++i) {

                // Binary search for an item with this layer, then move to the first one
                int start = mKeyboardReceivers.BinarySearch(new KeyboardWrapper(null, i));
                if (start < 0)
                    continue;
                while (start > 0 && mKeyboardReceivers[start - 1].Layer == mKeyboardReceivers[start].Layer)
                    start--;

                // Go through all receiver in current layer
                for (int j = start; j < mKeyboardReceivers.Count; ++j) {
                    if (mKeyboardReceivers[j].Layer != i)
                        break;
                    IKeyboardReceiver kr = mKeyboardReceivers[j].Receiver;
                    // Must be set before the receiver runs so its key queries are attributed to
                    // it.
                    mCurrentReceiver = kr;

                    // Let reciver handle event
                    kr.ReceiveKeyboardInput();
                }
            }

            // Clear handled keys for next iteration 
            mHandledKeys.Clear();

            // Save last keyboard state
            mLastKeyboardState = Keyboard.GetState();
        }

        /// <summary>
        /// Can be used by receivers to query key states
        /// </summary>
        /// <param name="k">The key</param>
        /// <returns>True if key is pressed</returns>
        public bool IsKeyPressed(Keys k) {
            // The first caller in a frame gets the real key state. Every later caller gets false,
            // even if the key is down.
            if (!mHandledKeys.ContainsKey(k)) {
                mHandledKeys.Add(k, mCurrentReceiver);
                // Reads the live keyboard, not the state captured for the frame.
                return Keyboard.GetState().IsKeyDown(k);
            }
            return false;
        }

        /// <summary>
        /// Can be used by receivers to query key states
        /// </summary>
        /// <param name="k">The key</param>
        /// <returns>True if key is pressed</returns>
        public bool IsKeyReleased(Keys k) {
            if (!mHandledKeys.ContainsKey(k)) {
                mHandledKeys.Add(k, mCurrentReceiver);
                return Keyboard.GetState().IsKeyUp(k);
            }
            return false;
        }

        /// <summary>
        /// Can be used by receivers to query key states
        /// </summary>
        /// <param name="k">The key</param>
        /// <returns>True if key has been pressed and released since last frame</returns>
        public bool IsKeyPressedOnce(Keys k) {
            KeyboardState state = Keyboard.GetState();
            // A key held across both frames is rejected without being claimed, so another receiver
            // can still query it.
            if (mLastKeyboardState.IsKeyDown(k) && state.IsKeyDown(k))
                return false;
            return IsKeyPressed(k);
        }

        /// <summary>
        /// Can be used by receivers to query key states
        /// </summary>
        /// <param name="k">The key</param>
        /// <returns>True if key has been released and pressed since last frame</returns>
        public bool IsKeyReleaseOnce(Keys k) {
            KeyboardState state = Keyboard.GetState();
            // A key that stays up across both frames is rejected without being claimed.
            if (mLastKeyboardState.IsKeyUp(k) && state.IsKeyUp(k))
                return false;
            return IsKeyReleased(k);
        }

        /// <summary>
        /// Entry point for input update loop
        /// </summary>
        public void Update() {
            // While inactive, the stored last states are not refreshed either. Call
            // ResetLastInputState before reactivating.
            if (!mActive)
                return;

            // The mouse is processed before the keyboard in each frame.
            UpdateMouse();
            UpdateKeyboard();
        }
    }

    /// <summary>
    /// Interface for receiver objects that receive mouse events
    /// </summary>
    public interface IMouseReceiver {
        /// <summary>
        /// Event handler for mouse input
        /// </summary>
        /// <param name="e">Type of the mouse event</param>
        /// <param name="s">Current mouse state</param>
        /// <returns>True: Input event has been handled; False: Input event has been ignored</returns>
        bool ReceiveMouseEvent(MouseEvent e, MouseState s);

        /// <summary>
        /// Function to determine distance from camera; Used to sort objects
        /// if overlaps occure
        /// </summary>
        /// <returns></returns>
        float DistanceFromCamera();
    }

    /// <summary>
    /// Enumeration that represents mouse events
    /// </summary>
    public enum MouseEvent {
        /// <summary>
        /// The left mouse button is being held
        /// </summary>
        MouseHoldLeft,
        
        /// <summary>
        /// The right mouse button is being held
        /// </summary>
        MouseHoldRight,
        
        /// <summary>
        /// The left mouse button has been released
        /// </summary>
        MouseReleasedLeft,

        /// <summary>
        /// The right mouse button has been released
        /// </summary>
        MouseReleasedRight,

        /// <summary>
        /// The left mouse button has been clicked once
        /// </summary>
        MouseSingleClickLeft,

        /// <summary>
        /// The right mouse button has been clicked once
        /// </summary>
        MouseSingleClickRight,
        
        /// <summary>
        /// The left mouse button has been released once
        /// </summary>
        MouseSingleReleaseLeft,

        /// <summary>
        /// The right mouse button has been released once
        /// </summary>
        MouseSingleReleaseRight,

        /// <summary>
        /// The mouse wheel has been used
        /// </summary>
        MouseScrollWheel,

        /// <summary>
        /// The mouse has been moved
        /// </summary>
        MouseMove
    };

    /// <summary>
    /// Interface for reciever classes that can receive kezboard input
    /// </summary>
    public interface IKeyboardReceiver {

        /// <summary>
        /// Receiver keyboard input event
        /// </summary>
        void ReceiveKeyboardInput();
    };
}
