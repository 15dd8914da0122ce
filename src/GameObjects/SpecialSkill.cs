/*
 * Provides the shared machinery for a skill that runs over several frames. Begin, which only
 * subclasses can call, marks the skill as in execution and registers it for keyboard input. While
 * it is in execution, Draw renders a textured quad at the mouse point on the ground plane;
 * SetMouseCursor hides the system cursor so that quad takes its place. Escape calls the subclass's
 * AbortExecution and then End, which clears the flag and unregisters the skill. After
 * deserialization, Unserialized must be called to restore the Hackwork reference and the quad.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Hackwork.Screens;

namespace Hackwork.GameObjects
{
    [Serializable]
    public abstract class SpecialSkill : IKeyboardReceiver
    {
        #region Protected Methods 
        protected GameScreen GameScreen
        {
            get
            {
                return mGameScreen;
            }
        }
        #endregion

        #region Public Properties
        public string SkillName
        {
            get
            {
                return mSkillName;
            }
            protected set
            {
                mSkillName = value;
            }
        }

        /// <summary>
        /// Starts at 1 from the constructor.
        /// </summary>
        public int Amount
        {
            get
            {
                return mAmount;
            }
            set
            {
                mAmount = value;
            }
        }

        #endregion

        #region Protected Properties
        protected string MouseCursor
        {
            get
            {
                return mMouseCursor;
            }
            set
            {
                mMouseCursor = value;
            }
        }

        /// <summary>
        /// Returns the same path as MouseCursor, so the cursor image also serves as the skill's
        /// image.
        /// </summary>
        public string Image
        {
            get
            {
                return mMouseCursor;
            }
        }

        #endregion

        #region Private Properties
        protected bool InExecution
        {
            get
            {
                return mInExecution;
            }
            set
            {
                mInExecution = value;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// SetMouseCursor loads whatever path MouseCursor holds, so a subclass sets MouseCursor
        /// before calling it.
        /// </summary>
        protected SpecialSkill(Hackwork h, GameScreen s)
        {
            mGameScreen = s;
            mHackwork = h;
            mAmount = 1;

            mMouseCursor = string.Empty;
            mSkillName = string.Empty;

            mQuad = new TexturedQuad(h, s);

            mInExecution = false;


        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Replaces the mouse cursor with the image.
        /// </summary>
        protected void SetMouseCursor(float scale)
        {
            // The texture comes through the game screen's content cache, so repeated calls reuse
            // it. The quad is sized to the texture's pixel size times scale; for example, a 64 by
            // 64 texture with scale 0.5 gives a 32 by 32 quad.
            Texture2D t = GameScreen.LoadOrGetContent<Texture2D>(mMouseCursor);
            mQuad.Texture = t;
            mQuad.Width = t.Width * scale;
            mQuad.Height = t.Height * scale;

            mHackwork.IsMouseVisible = false;
        }



        /// <summary>
        /// Resets the mouse cursor.
        /// </summary>
        protected void UnsetMouseCursor()
        {
            // Only restores the system cursor's visibility. The quad keeps its texture, and Draw
            // keeps showing it until InExecution is false.
            mHackwork.IsMouseVisible = true;
        }
        #endregion

        #region Public Methods
        public abstract void Execute();

        public void Update()
        {
        }

        /// <summary>
        /// Should check if the execution is in progress.
        /// If it is in use, draw the mouse cursor.
        /// </summary>
        public void Draw()
        {
            if (InExecution)
            {
                Vector2 mousePos;


                // The mouse point on the plane is two-dimensional; its X and Y become the world X
                // and Z below.
                mousePos = this.GameScreen.Camera.MousePosInYPlane;


                Vector3 position;

                // Lifted 0.003 above y = 0.
                position = new Vector3(mousePos.X, 0.003f, mousePos.Y);
                mQuad.Origin = position;

                // set texture plane
                mQuad.Up = new Vector3(0, 0, -1);
                // With the normal along +Y the quad lies flat and faces up, and Up along -Z sets
                // which edge of the texture points into the screen.
                mQuad.Normal = new Vector3(0, 1, 0);
              
                mQuad.Draw();
            }
        }

        /// <summary>
        /// Marks the execution as in progress and starts receiving keyboard input.
        /// </summary>
        protected void Begin()
        {
            InExecution = true;
            // Registers with 0 as the priority argument; ReceiveKeyboardInput is called from then
            // until End removes it.
            mGameScreen.InputManager.AddKeyboardReceiver(this, 0);
        }

        /// <summary>
        /// Marks the execution as finished and stops receiving keyboard input.
        /// </summary>
        protected void End()
        {
            // Writes the field directly; the effect is the same as through the InExecution setter.
            mInExecution = false;
            mGameScreen.InputManager.DeleteKeyboardReceiver(this);
        }

        /// <summary>
        /// Runs from ReceiveKeyboardInput before End, so InExecution is still true and the receiver
        /// is still registered when it runs.
        /// </summary>
        protected abstract void AbortExecution();

        #endregion

        #region IKeyboardReceiver Members

        public void ReceiveKeyboardInput()
        {
            // Checked with IsKeyPressed each time input is delivered.
            if (GameScreen.InputManager.IsKeyPressed(Keys.Escape))
            {
                AbortExecution();
                End();
            }
        }
     
        #endregion

        /// <summary>
        /// Null after deserialization until Unserialized sets it.
        /// </summary>
        [NonSerialized]
        private Hackwork mHackwork;

        /// <summary>
        /// Not marked NonSerialized, so the game screen is serialized together with the skill.
        /// </summary>
        private GameScreen mGameScreen;

        private string mMouseCursor;

        private string mSkillName;

        private int mAmount;

        private TexturedQuad mQuad;

        private bool mInExecution;

        #region Unserialization

        /// <summary>
        /// Overrides should call this base so that the quad is restored as well.
        /// </summary>
        public virtual void Unserialized(Hackwork h)
        {
            mHackwork = h;
            mQuad.Unserialized(h);
        }


        /// <summary>
        /// Returns the Hackwork object.
        /// </summary>
        protected Hackwork Hackwork
        {
            get
            {
                return mHackwork;
            }
        }

        #endregion

        #region Play sounds

        protected void TargetMissed()
        {
            // Plays the error sound at the mouse point on the ground plane, positioned relative to
            // the game screen's camera.
            Hackwork.SoundManager.PlayPositionalSound(
                "SoundEffects/ErrorSound",
                 GameScreen.Camera,
                 GameScreen.Camera.MousePosInYPlane);
        }

        #endregion


    }
}
