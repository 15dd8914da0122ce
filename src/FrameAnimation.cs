/*
 * Keeps a queue of timed target frames and moves a current frame toward the head target each time
 * Update runs, spending the screen's elapsed time. Callers queue targets with AddKeyFrame and set
 * the starting frame with Play, or do both through SingleKeyFrameAnimation. Then they call Update
 * once per tick, and IsActive reports whether targets remain. Frames pass through Frame.Clone when
 * queued, when played and when read from CurrentFrame.
 */
using System;
using System.Collections.Generic;
using Hackwork.Screens;

namespace Hackwork
{
    [Serializable()]
    public class FrameAnimation
    {
        #region Attributes
        private Screen mScreen;
        /// <summary>
        /// Each entry pairs the milliseconds still left to reach a frame with that frame; the first
        /// entry is the one being approached.
        /// </summary>
        private LinkedList<KeyValuePair<double, Frame>> mFrameList;
        private Frame mCurrentFrame;
        #endregion Attributes

        #region Properties

        private Screen Screen
        {
            get { return mScreen; }
        }

        public Frame CurrentFrame
        {
            // The getter hands out a clone, but the setter stores the given reference unchanged.
            get { return mCurrentFrame.Clone(); }
            set { mCurrentFrame = value; }
        }
        #endregion Properties


        #region Constructor
        public FrameAnimation(Screen s)
        {
            mScreen = s;
            mFrameList = new LinkedList<KeyValuePair<double, Frame>>();
            mCurrentFrame = Frame.Origin;
        }
        #endregion Constructor

        #region Methods

        public void Update()
        {
            // This many milliseconds are spent across queued entries in one call, so a long gap
            // can finish several of them.
            double passedTime = Screen.PassedTime.TotalMilliseconds;
            while (mFrameList.Count != 0)
            {
                Frame nextValue = mFrameList.First.Value.Value;
                double fadeTime = mFrameList.First.Value.Key;
                // A zero time snaps at once; otherwise an entry is finished if the budget covers
                // it and the rest carries over. For example, with (100, A), (200, B) queued and
                // 150 passed, A is reached, 50 remain, and B is only partly approached.
                if (fadeTime.Equals(0) || passedTime >= fadeTime)
                {
                    mCurrentFrame = nextValue.Clone();
                    mFrameList.RemoveFirst();
                    passedTime -= fadeTime;
                    continue;
                }
                else
                {
                    // The fraction is taken from the current frame over the time still left, so in
                    // the example above the frame moves 50/200 = 0.25 of the way to B.
                    mCurrentFrame = Frame.Interpolate(mCurrentFrame, nextValue, (float)(passedTime / fadeTime));
                    // KeyValuePair cannot be changed in place, so the head entry is replaced with
                    // its shortened time (200 - 50 = 150).
                    mFrameList.First.Value = new KeyValuePair<double, Frame>(fadeTime - passedTime, mFrameList.First.Value.Value);
                    break;
                }
            }
        }

        public void AddKeyFrame(Frame keyFrame, double time)
        {
            mFrameList.AddLast(new KeyValuePair<double, Frame>(time, keyFrame.Clone()));
        }

        public bool IsActive()
        {
            return mFrameList.Count != 0;
        }

        public void Clear()
        {
            // Only the queue is emptied; the current frame stays where it is.
            mFrameList.Clear();
        }

        public void Play(Frame startFrame)
        {
            mCurrentFrame = startFrame.Clone();
        }

        public void SingleKeyFrameAnimation(Frame startFrame, Frame endFrame, double time)
        {
            // The old queue is dropped first, so the new target is the only one, and the start
            // frame is applied last.
            Clear();
            AddKeyFrame(endFrame, time);
            Play(startFrame);
        }
        #endregion Methods

    }
}
