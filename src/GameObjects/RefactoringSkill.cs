using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Hackwork.Screens;
using GeoLib;


namespace Hackwork.GameObjects
{
    /// <summary>
    /// The special skill model for the skill "Refactoring".
    /// </summary>
    [Serializable]
    class RefactoringSkill : SpecialSkill, IMouseReceiver
    {
        public RefactoringSkill(Hackwork h, GameScreen s) :
            base(h, s)
        {
            MouseCursor = "Textures/Refactoring";
            SkillName = "Refactoring";
            InExecution = false;
        }

        protected override void AbortExecution()
        {
            if (!InExecution) return;

            UnsetMouseCursor();
            GameScreen.InputManager.DeleteMouseReceiver(this);
            InExecution = false;
        }

        public override void Execute()
        {
            // Nothing happens while no uses are left.
            if (Amount == 0) return;

            // Calling Execute again while already running does not register the receiver a second
            // time.
            if (!InExecution)
            {
                Begin();
                SetMouseCursor(0.06f);
                // Registered with priority -1 and removed again in AbortExecution.
                GameScreen.InputManager.AddMouseReceiver(this, -1);
                InExecution = true;
            }
        }

        public bool ReceiveMouseEvent(MouseEvent e, MouseState s)
        {
            // Returning false leaves every mouse event for other receivers to handle.
            return false;
        }

        /// <summary>
        /// Returns the distance from the RefactoringSkill to the camera
        /// </summary>
        public float DistanceFromCamera()
        {
            return 0.0f;
        }
    }
}
