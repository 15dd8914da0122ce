/*
 * Base for screen-space GUI elements with a position, a size and an animation. It provides layout
 * helpers that place the element relative to the viewport with a 20 pixel margin. While an
 * animation runs, Update overwrites position and size through the virtual setters, so subclass
 * overrides see every animated step. The Hackwork reference is not serialized and has to be
 * restored through Unserialized.
 */
using Hackwork.Screens;
using Microsoft.Xna.Framework;

namespace Hackwork.GuiElements
{
    [System.Serializable]
    public abstract class GuiElement
    {
        [System.NonSerialized()]
        private Hackwork mHackwork;
        private Screen mScreen;
        private Vector2 mPosition;
        private Vector2 mDimension;
        private Vector2 mOrigin;
        private GuiElementAnimation mAnimation;

        public abstract void Draw();
        public abstract void UnloadContent();

        public virtual Vector2 Origin
        {
            protected get { return mOrigin; }
            set { mOrigin = value; }
        }

        protected Hackwork Hackwork
        {
            get { return mHackwork; }
        }
        protected Screen Screen
        {
            get { return mScreen; }
        }

        public virtual Vector2 Position
        {
            get { return mPosition; }
            set { mPosition = value; }
        }

        public virtual Vector2 Dimension
        {
            get { return mDimension; }
            set { mDimension = value; }
        }

        /// <summary>
        /// Centres horizontally by halving the leftover width: a viewport 800 wide and an element
        /// 200 wide give X = 300.
        /// </summary>
        public void CenterXPosition()
        {
            int windowWidth = Hackwork.GraphicsDevice.Viewport.Width;
            mPosition.X = windowWidth / 2.0f - Dimension.X / 2.0f;
        }

        private void CenterYPosistion()
        {
            int windowHeight = Hackwork.GraphicsDevice.Viewport.Height;
            mPosition.Y = windowHeight / 2.0f - Dimension.Y / 2.0f;
        }

        /// <summary>
        /// Leaves a 20 pixel margin to the left and bottom edges.
        /// </summary>
        public void MoveToBottomLeft()
        {
            int windowHeight = Hackwork.GraphicsDevice.Viewport.Height;
            mPosition.Y = windowHeight - Dimension.Y - 20.0f;
            mPosition.X = 20.0f;
        }

        /// <summary>
        /// Sets the bottom Y first, then replaces X with the centred value.
        /// </summary>
        public void MoveToBottomCenter()
        {
            MoveToBottomLeft();
            CenterXPosition();
        }

        public void MoveToBottomRight()
        {
            MoveToBottomLeft();
            mPosition.X = Hackwork.GraphicsDevice.Viewport.Width - Dimension.X - 20.0f;
        }

        public void Center()
        {
            CenterXPosition();
            CenterYPosistion();
        }

        protected GuiElement(Hackwork h, Screen s)
        {
            mHackwork = h;
            mScreen = s;
            mPosition = Vector2.Zero;
            mOrigin = Vector2.Zero;
            mAnimation = new GuiElementAnimation(Screen);
        }

        /// <summary>
        /// While an animation is active, the layout helpers' effects are overwritten on every
        /// frame.
        /// </summary>
        public virtual void Update()
        {
            if (mAnimation.Active)
            {
                mAnimation.Update();
                Dimension = mAnimation.CurrentDimension;
                Position = mAnimation.CurrentPosition;
            }
        }

        /// <summary>
        /// Moves the element while keeping its current size at both ends.
        /// </summary>
        public void AddMovementAnimation(Vector2 start, Vector2 end, double time)
        {
            mAnimation.AddAnimation(start, end, Dimension, Dimension, time);
        }

        public void AddAnimation(Vector2 start, Vector2 end, Vector2 startDimension, Vector2 endDimension, double time)
        {
            mAnimation.AddAnimation(start, end, startDimension, endDimension, time);
        }

        public bool IsAnimationActive()
        {
            return mAnimation.Active;
        }

        /// <summary>
        /// Call this after deserialization; Screen and the animation are serialized with the
        /// element.
        /// </summary>
        public virtual void Unserialized(Hackwork h)
        {
            mHackwork = h;
        }
    }
}
