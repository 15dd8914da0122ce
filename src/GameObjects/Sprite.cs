/*
 * Shows an animated, camera-facing textured quad in the game screen's entity list, optionally for
 * a limited time. The public constructor loads the texture, builds the quad, turns it toward the
 * camera and adds the sprite to GameScreen.Entities, so creating one is enough to make it live.
 * Each Update advances the frame clock, removes the sprite once its lifetime runs out and realigns
 * the quad with the camera. Draw renders the quad except in minimap view.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Hackwork.Screens;

namespace Hackwork.GameObjects {
    /// <summary>
    /// Sprites are billboard images that are always pointed towards the camera and have a limited lifespan
    /// </summary>
    [Serializable]
    internal class Sprite : Entity {
        private double mTimeToLive; // how long do we live? (in milliseconds)
        private double mTotalTime; // total time lived
        private Vector3 mPosition;
        private Vector2 mDimension;
        /// <summary>
        /// Milliseconds gathered toward the next frame change; the overflow past mTimePerFrame is
        /// kept so frame timing does not drift.
        /// </summary>
        private double mTime;
        private double mTimePerFrame;
        private TexturedQuad mTexturedQuad;

        private string mTextureName;

        private GameScreen GameScreen {
            get { return (GameScreen)Screen; }
        }

        private Vector3 Position {
            get { return mPosition; }
            set { mPosition = value; }
        }

        private Sprite(Hackwork h, Screen s)
            : base(h, s) {
            mTimeToLive = 0;
            mTotalTime = 0;
            mTime = 0;
            Position = Vector3.Zero;
            mDimension = Vector2.Zero;
            mTimePerFrame = 100;
            mTextureName = "";
        }

        // pass time to live in milliseconds
        public Sprite(Hackwork h, Screen s, Vector3 center, Vector2 dimension, String texture, int maxFrames, double timePerFrame, double timeToLive)
            : this(h, s) {
            mTimePerFrame = timePerFrame;
            mTimeToLive = timeToLive;
            Position = center;
            mDimension = dimension;
            mTextureName = texture;

            Texture2D spriteTexture = Screen.LoadOrGetContent<Texture2D>(mTextureName);
            mTexturedQuad = new TexturedQuad(Hackwork, GameScreen, Position, Vector3.Zero, Vector3.Zero, mDimension.X, mDimension.Y, spriteTexture);
            AlignTexturedQuad();
            mTexturedQuad.CurrentFrame = 0;
            mTexturedQuad.MaxFrames = maxFrames;

            GameScreen.Entities.Add(this);
        }

        public override void Update() {
            // animation logic
            mTime += GameScreen.PassedTime.TotalMilliseconds;
            mTotalTime += GameScreen.PassedTime.TotalMilliseconds;

            // At most one frame advances per Update: with 100 ms per frame and 16.7 ms steps the
            // frame changes on the sixth update, leaving 0.2 ms, while a single 250 ms step
            // advances one frame and carries 150 ms into the next update.
            if (mTime > mTimePerFrame) {
                ++mTexturedQuad.CurrentFrame;
                mTime -= mTimePerFrame;
            }

            //time to live logic
            if (mTotalTime > mTimeToLive && !mTimeToLive.Equals(0)) {
                GameScreen.Entities.Remove(this);
            }

            AlignTexturedQuad();
        }

        public override void Draw() {
            if (GameScreen.Camera.MiniMap) {
                return;
            }
            mTexturedQuad.Draw();
        }

        private void AlignTexturedQuad() {
            Vector3 normal;
            // The quad faces the camera position rather than the view direction, and its up vector
            // is taken perpendicular to both the camera's right axis and that normal.
            normal = GameScreen.Camera.Position - Position;
            normal.Normalize();
            mTexturedQuad.Normal = normal;

            Vector3 up;
            up = Vector3.Cross(GameScreen.Camera.Frame.Right, normal);
            up.Normalize();
            mTexturedQuad.Up = up;
        }

        public override void Unserialized(Hackwork h) {
            mTexturedQuad.Unserialized(h);
            mTexturedQuad.Texture = Screen.LoadOrGetContent<Texture2D>(mTextureName);
        }
    }
}
