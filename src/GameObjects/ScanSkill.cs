/*
 * A special skill that, once armed, waits for a left click near a node and grows new nodes around
 * it, using up one charge per successful scan. Execute arms it by registering for mouse input, and
 * ReceiveMouseEvent handles the click; on success it calls AbortExecution to unregister and
 * restore the cursor before counting the use.
 */
using System;
using Hackwork.Screens;
using Microsoft.Xna.Framework;
using Wintellect.PowerCollections;
using Hackwork.GuiElements;

namespace Hackwork.GameObjects
{
	[Serializable]
	internal class ScanSkill : SpecialSkill, IMouseReceiver
	{
		public ScanSkill (Hackwork h, GameScreen s)
			: base(h, s)
		{
			this.MouseCursor = "Textures/Scan";
			this.SkillName = "Scan";
			this.InExecution = false;
		}

		public override void Execute()
		{
			if (this.Amount == 0) {
				this.TargetMissed();
				return;
			}

			// The InExecution guard keeps a second Execute call from registering the same mouse
			// receiver twice.
			if (!this.InExecution) {
				this.Begin();
				this.SetMouseCursor(0.07f);
				this.GameScreen.InputManager.AddMouseReceiver(this, InputManager.Priority.PriorityHigh);

				this.InExecution = true;
			}
		}

		protected override void AbortExecution()
		{
			if (!this.InExecution) {
				return;
			}
			this.GameScreen.InputManager.DeleteMouseReceiver(this);
			this.UnsetMouseCursor();
			this.InExecution = false;
		}

		public bool ReceiveMouseEvent(MouseEvent e, Microsoft.Xna.Framework.Input.MouseState s)
		{
			if (!this.InExecution) {
				return false;
			}

			if (e == MouseEvent.MouseSingleClickLeft) {

				Vector2 targetPos = this.GameScreen.Camera.MousePosInYPlane;


				Pair<Node, float> result = this.GameScreen.Graph.GetClosestGameNode (targetPos);
				// A click farther than 50 units from the nearest node counts as a miss, and
				// returning true still consumes the click.
				if (result.Second > 50) {

					this.TargetMissed ();
					return true;
				}

				// Aim node is full
				if (result.First.Connectivity == result.First.ConnectedNodes.Count) {
					this.TargetMissed ();
					return true;
				}

				this.GameScreen.Graph.CreateSurroundingNodes (result.First);

				this.Hackwork.SoundManager.PlayPositionalSound ("SoundEffects/ScanSound", GameScreen.Camera, result.First.Position);
				this.AbortExecution ();

				this.Amount--;
				this.End ();
				this.GameScreen.Gamestats.SkillsUsed++;
				return true;
			}

			return false;
		}


		public float DistanceFromCamera()
		{
			return 0;
		}
	}
}
