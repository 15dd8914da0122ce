/*
 * Implements a one-click special skill. When charges remain, Execute swaps the mouse cursor and
 * registers the skill as a high-priority mouse receiver, and the next left click picks the game
 * node nearest to the mouse's ground point. If that node is within 50 units of the click and its
 * Owner is 0, every virus on it gets BoostTime added, a positional sound plays, the receiver and
 * cursor are removed, one charge is spent and the usage count rises. Otherwise TargetMissed is
 * called and the skill stays active.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Wintellect.PowerCollections;
using Microsoft.Xna.Framework.Input;

namespace Hackwork.GameObjects
{
    [Serializable]
    class VirusBoosterSkill : SpecialSkill, IMouseReceiver
    {
        /// <summary>
        /// Added to each virus's BoostTime per use, so boosts stack on viruses that already have
        /// some.
        /// </summary>
        private const double BoostTime = 30000.0;

        public VirusBoosterSkill(Hackwork h, global::Hackwork.Screens.GameScreen s) : base(h, s)
        {
            MouseCursor = "Textures/VirusBooster";
            SkillName = "Virus Booster";
            InExecution = false;
        }

        protected override void AbortExecution()
        {
            // Returns early when the skill isn't active, so repeated calls have no effect.
            if (!InExecution)
            {
                return;
            }
            UnsetMouseCursor();
            GameScreen.InputManager.DeleteMouseReceiver(this);
            InExecution = false;
        }

        public override void Execute()
        {
            if (Amount == 0)
            {
                TargetMissed();
                return;
            }
            // This check keeps a second Execute from registering the receiver again.
            if (!InExecution)
            {
                Begin();
                SetMouseCursor(0.06f);
                // The receiver is registered at PriorityHigh, before the camera (0). The clicks
                // handled here return true.
                GameScreen.InputManager.AddMouseReceiver(this, InputManager.Priority.PriorityHigh);
                InExecution = true;
            }
        }

        #region IMouseReceiver Members

        public bool ReceiveMouseEvent(MouseEvent e, MouseState s)
        {
            if (e == MouseEvent.MouseSingleClickLeft)
            {
                Vector2 planepos = GameScreen.Camera.MousePosInYPlane;
                Pair<Node, float> closest_node = GameScreen.Graph.GetClosestGameNode(planepos);
                // A miss still returns true and leaves the skill active for another click.
                if (closest_node.Second > 50 || closest_node.First.Owner != 0)
                {
                    TargetMissed();
                    return true;
                }
                foreach (KeyValuePair<OsType, List<Virus>> ostypevirus in closest_node.First.Viruses)
                {
                    foreach (Virus v in ostypevirus.Value)
                    {
                        v.BoostTime += BoostTime;
                    }
                }
                Hackwork.SoundManager.PlayPositionalSound("SoundEffects/VirusBoosterSound", GameScreen.Camera, closest_node.First.Position);
                // Aborting first removes the receiver and the cursor, and only then is the charge
                // spent and the skill ended.
                AbortExecution();
                Amount -= 1;
                End();
                GameScreen.Gamestats.SkillsUsed++;
                return true;
            }
            return false;
        }

        public float DistanceFromCamera()
        {
            return 0;
        }

        #endregion
    }
}
