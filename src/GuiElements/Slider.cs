/*
 * Implements a horizontal slider GUI element whose value runs from 0 to 100. It is drawn as a
 * track texture with a 15-pixel-wide knob placed in proportion to the value. The constructor
 * registers the slider with the screen's input manager and UnloadContent removes it, so every
 * slider that is created must also be unloaded. Mouse events update the hover state. Once
 * scrolling is activated, the wheel steps the value by ScrollWidth. Holding the left button sets
 * the value from the cursor's X position, and a drag keeps tracking even after the cursor leaves
 * the slider.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Hackwork.Screens;
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Hackwork.GameObjects;

namespace Hackwork.GuiElements
{
    [Serializable()]
    sealed class Slider : GuiElement, IMouseReceiver
    {
        private int mValue;
        private bool mHovered;
        private int mScrollWidth;
        private bool mScrollActivated;
        private bool mDragging;

        public Slider(Hackwork h, Screen s, int initialValue)
            : base(h, s)
        {
            mValue = initialValue;
            Dimension = new Vector2(300, 40);
            s.InputManager.AddMouseReceiver(this, InputManager.Priority.PriorityHigh);
            mScrollActivated = false;
        }

        public int ScrollWidth
        {
            get { return mScrollWidth; }
            set { mScrollWidth = value; }
        }
        /// <summary>
        /// Lets outside code turn drag tracking on or off, so that hold events move the knob even
        /// while the cursor is outside the slider.
        /// </summary>
        public bool ForceDragging
        {
            set { mDragging = value; }
        }

        public int Value
        {
            get { return mValue; }
            set { 
                // Values above 100 are clamped to 100.
                if (value > 100)
                    value = 100;
                mValue = value;
            }
        }

        public bool Hovered
        {
            get { return mHovered; }
        }

        public void ActivateScrolling(int scrollWidth)
        {
            mScrollActivated = true;
            mScrollWidth = scrollWidth;
        }

        public override void Draw()
        {
            var trackTexture = Screen.LoadOrGetContent<Texture2D>("Textures/Balken");
            var knobTexture = Screen.LoadOrGetContent<Texture2D>("Textures/Slider");

            // The knob's left edge spans the track width minus the knob width. For example, with a
            // width of 300 and a value of 50, the offset is 285 / 100 * 50 = 142.5, truncated to
            // 142, so the knob never overhangs the right end.
            int knobX = (int)(Position.X + ((Dimension.X-15) / 100 * mValue));
            Rectangle knobRectangle = new Rectangle((int)Origin.X + knobX, (int)Origin.Y + (int)Position.Y, 15, (int)Dimension.Y);
            Rectangle trackRectangle = new Rectangle((int)Origin.X + (int)Position.X, (int)Origin.Y + (int)Position.Y, (int)Dimension.X, (int)Dimension.Y);

            Hackwork.SpriteBatch.Draw(trackTexture, trackRectangle, Color.White);
            Hackwork.SpriteBatch.Draw(knobTexture, knobRectangle, Color.White);
        }

        public override void UnloadContent()
        {
            Screen.InputManager.DeleteMouseReceiver(this);
        }

        // return true, we use this message.
        // return false, we do not use this message, other receivers get this event as well.
        public bool ReceiveMouseEvent(MouseEvent e, MouseState s)
        {
            // Hover is recomputed from the cursor position on every event, so it never carries
            // over from an earlier event.
            mHovered = false;
            Rectangle rectangle = new Rectangle((int)Origin.X + (int)Position.X, (int)Origin.Y + (int)Position.Y, (int)Dimension.X, (int)Dimension.Y);
            if (rectangle.Contains(s.X, s.Y))
            {
                mHovered = true;
            }

            if (mHovered && mScrollActivated && e == MouseEvent.MouseScrollWheel)
            {
                // The new wheel value is compared with the input manager's previous mouse state. A
                // larger value raises the slider and any other value lowers it, clamped to 0..100.
                if (s.ScrollWheelValue > Screen.InputManager.LastMouseState.ScrollWheelValue)
                {
                    mValue += mScrollWidth;
                    if (mValue > 100)
                        mValue = 100;
                }
                else
                {
                    mValue -= mScrollWidth;
                    if (mValue < 0)
                        mValue = 0;
                }
                return true;
            }

            // While mDragging is set, hold events keep moving the knob after the cursor leaves.
            // Such events return false, so other receivers still see them.
            if ((e == MouseEvent.MouseHoldLeft || e == MouseEvent.MouseSingleClickLeft) && (mHovered || mDragging))
            {
                // Inverts the drawing formula. A cursor 142 pixels right of the track start on a
                // 300-wide slider gives 142 / 285 * 100 = 49.8, truncated to 49, and is then
                // clamped to 0..100.
                Value = (int)(((s.X - (Origin.X + Position.X)) / (Dimension.X - 15)) * 100);
                if (Value > 100) 
                    Value = 100;
                if (Value < 0)
                    Value = 0;
                mDragging = true;
                if (mHovered)
                {
                    return true;
                }
            }
            else
            {
                // Any event that is not a left click or hold ends the drag.
                mDragging = false;
            }
            return false;
        }

        public float DistanceFromCamera()
        {
            return 0;
        }
    }
}
