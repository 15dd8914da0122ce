/*
 * Moves a rectangle's position and size toward target values over a set duration in milliseconds.
 * AddAnimation sets the start, target and duration and marks the animation active. The owner then
 * calls Update once per frame; it reads the screen's elapsed frame time, steps the current values
 * and deactivates the animation once the time runs out, leaving the values exactly on the targets.
 * Read CurrentPosition and CurrentDimension while Active is true.
 */
namespace Hackwork.GuiElements
{
    using System;
    using global::Hackwork.Screens;
    using Microsoft.Xna.Framework;

    [Serializable]
    internal class GuiElementAnimation
    {
        private Screen mScreen;
        private Vector2 mCurrentPosition;
        private Vector2 mCurrentDimension;
        private Vector2 mTargetPosition;
        private Vector2 mTargetDimension;
        /// <summary>
        /// Milliseconds still to run; Update subtracts each frame's elapsed time from it.
        /// </summary>
        private double mTimeLeft;
        private bool mActive;

        private Screen Screen
        {
            get
            {
                return this.mScreen;
            }
        }

        public Vector2 CurrentPosition
        {
            get
            {
                return this.mCurrentPosition;
            }

            private set
            {
                this.mCurrentPosition = value;
            }
        }

        public Vector2 CurrentDimension
        {
            get
            {
                return this.mCurrentDimension;
            }

            private set
            {
                this.mCurrentDimension = value;
            }
        }

        public bool Active
        {
            get
            {
                return this.mActive;
            }

            private set
            {
                this.mActive = value;
            }
        }

        public GuiElementAnimation(Screen screen)
        {
            this.mScreen = screen;
            this.CurrentPosition = Vector2.Zero;
            this.CurrentDimension = Vector2.Zero;
            this.mTargetPosition = Vector2.Zero;
            this.mTargetDimension = Vector2.Zero;
            this.mTimeLeft = 0;
            this.mActive = false;
        }

        public void Update()
        {
            if (!this.mActive)
            {
                return;
            }

            var passed = this.Screen.PassedTime.TotalMilliseconds;

            // A zero duration, or a frame that uses up the remaining time, snaps straight to the
            // targets, so the animation ends exactly on them rather than close to them.
            if (this.mTimeLeft.Equals(0) || passed >= this.mTimeLeft)
            {
                this.mCurrentPosition = this.mTargetPosition;
                this.mCurrentDimension = this.mTargetDimension;
                this.mActive = false;
                return;
            }

            // Moving by passed/timeLeft of the remaining distance gives linear motion. With 100 ms
            // left and 25 ms frames, X going from 0 to 100 first reaches 25. It then moves a third
            // of the remaining 75 to reach 50, then half of 50 to reach 75, and the final frame
            // snaps it to 100.
            this.mCurrentPosition += (float)(passed / this.mTimeLeft) * (this.mTargetPosition - this.mCurrentPosition);
            this.mCurrentDimension += (float)(passed / this.mTimeLeft) * (this.mTargetDimension - this.mCurrentDimension);
            this.mTimeLeft -= passed;
        }

        /// <summary>
        /// Replaces any animation in progress and restarts from startPos and startDim.
        /// </summary>
        public void AddAnimation(Vector2 startPos, Vector2 targetPos, Vector2 startDim, Vector2 targetDim, double time)
        {
            this.CurrentPosition = startPos;
            this.mTargetPosition = targetPos;
            this.CurrentDimension = startDim;
            this.mTargetDimension = targetDim;
            this.mTimeLeft = time;
            this.Active = true;
        }
    }
}
