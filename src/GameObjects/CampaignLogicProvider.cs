using System;
using Hackwork.Screens;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Xml.Serialization;

using Wintellect.PowerCollections;
using Hackwork.GuiElements;
using System.Security.Cryptography;
using System.IO;

namespace Hackwork.GameObjects
{
	/// <summary>
	/// Represents one instruction step in the campaign. A step shows a description to the player,
	/// might be animated in some fashion, might have a procedure, shows some icon and might play a sound.
	/// </summary>
	[Serializable]
	public class InstructionStep
	{
		/// <summary>
		/// The text that should be shown as an instruction of this step.
		/// </summary>
		public string mText;

		/// <summary>
		/// The duration of the animation of this step.
		/// </summary>
		public float mAnimationDuration;

		/// <summary>
		/// The text duration.
		/// </summary>
		public float mTextDuration;

		/// <summary>
		/// The function which gets called at the end of every frame while this instruction step is active
		/// </summary>
		public InstructionFunction mFunc;

		/// <summary>
		/// The function that gets called once - namely when this instruction step starts to be showned.
		/// </summary>
		public InstructionFunction mBegin;

		/// <summary>
		/// The function that gets called once - namely when this instruction has expiered.
		/// </summary>
		public InstructionFunction mEnd;

		/// <summary>
		/// The path of the icon that shall be played while showing this instruction.
		/// </summary>
		public string mIcon;

		/// <summary>
		/// The title of the instructor.
		/// </summary>
		public string mIconTitle;

		/// <summary>
		/// A flag that indicates whether the typing sound shall be played while showing the instruction.
		/// </summary>
		public bool mSoundEnabled;
		

		/// <summary>
		/// Initializes a new instance of the <see cref="Hackwork.GameObjects.InstructionStep"/> class.
		/// </summary>
		/// <param name="text">Instructions to the player.</param>
		/// <param name="textDuration">The duration of this step.</param>
		/// <param name="animationDuration">Duration of the initialization animation.</param>
		/// <param name="begin">Required action to be taken before this instruction step.</param>
		/// <param name="func">Required action while showing this instruction step.</param>
		/// <param name="end">Action required after this instruction step has expiered.</param>
		/// <param name="icon">Path to the icon shown with this instruction step.</param>
		/// <param name="iconTitle">Title of this instruction step.</param>
		public InstructionStep (string text, float textDuration,float animationDuration,InstructionFunction begin = null,
		                        InstructionFunction func = null, InstructionFunction end = null, string icon = null,string iconTitle = null,bool soundEnabled = true)
		{
			this.mText = text;
			this.mTextDuration = textDuration;
			this.mAnimationDuration = animationDuration;
			this.mBegin = begin;
			this.mFunc = func;
			this.mEnd = end;
			this.mIcon = icon;
			this.mIconTitle = iconTitle;
			this.mSoundEnabled = soundEnabled;
		}
	}

	/// <summary>
	/// Represents a campaign logic provider, that provides all the logic for the campaign. Its main task is to
	/// play perform all actions that are required for each instruction step of an instruction set.
	/// 
	/// </summary>
	[Serializable]
	public class CampaignLogicProvider : IKeyboardReceiver
	{

		/// <summary>
		/// The game screen we are dealing with.
		/// </summary>
		/// <value>The game screen.</value>
		public GameScreen GameScreen
		{
			get;
			private set;
		}

		/// <summary>
		/// A reference to the game itself that allows to access the game subsystems.
		/// </summary>
		/// <value>The hackwork class.</value>
		public Hackwork Hackwork
		{
			get { return this.mHackwork; }
			private set { this.mHackwork = value; }
		}

		/// <summary>
		/// The target node for the player in the second and third campaign level.
		/// </summary>
		/// <value>The target node.</value>
		public Node TargetNode
		{
			get;
			private set;
		}

		/// <summary>
		/// Whether the goal in a campaign level is achieved.
		/// </summary>
		/// <value><c>true</c> if this instance is goal achieved; otherwise, <c>false</c>.</value>
		public bool IsGoalAchieved
		{
			get;
			set;
		}

		/// <summary>
		/// Whether has player lost or not.
		/// </summary>
		/// <value><c>true</c> if the player has lost; otherwise, <c>false</c>.</value>
		public bool HasPlayerLost
		{
			get;
			set;
		}

		/// <summary>
		/// The level of this instance.
		/// </summary>
		private int mLevel;

		/// <summary>
		/// A reference to the game itself. Allows to access the subsystem.
		/// </summary>
		[NonSerialized]
		private Hackwork mHackwork;

		/// <summary>
		/// The list of instructions that has to be executed by the logic provider.
		/// </summary>
		private List<InstructionStep> mInstructions;

		/// <summary>
		/// The tool tip widget for the instructions.
		/// </summary>
		private ToolTip mInstructor;

		/// <summary>
		/// The label widget. Used to play the animation of the instructions.
		/// </summary>
		private Label mInstructorLabel;

		/// <summary>
		/// The image box widget for showing artwork in the instruction.
		/// </summary>
		private ImageBox mInstructorImage;

		/// <summary>
		/// The label widget for the name of the instructor.
		/// </summary>
		private Label mInstructorName;

		/// <summary>
		/// The layout widget for showing the instruction widgets.
		/// </summary>
		private FreeLayout mInstructorLayout;

		/// <summary>
		/// The widget for making it possible to the player to continue to the next instructions.
		/// </summary>
		private Button mNextButton;

		/// <summary>
		/// The current instruction time. Is -1 initially which means that the animation must be set up first. 
		/// Must be initilized to -1 whenever we start the next instructions.
		/// </summary>
		private float mCurrentInstructionTime = -1;

		/// <summary>
		/// The instruction provider which provides the campaign texts.
		/// </summary>
		private CampaignInstructions mInstructionProvider;

		/// <summary>
		/// Number of nodes taken till now by the player.
		/// </summary>
		private int mNodesTaken = 0;

		/// <summary>
		/// Whether a neighbour of the target node has been taken or not
		/// </summary>
		private bool mTargetNeighbourTaken = false;

		/// <summary>
		/// Whether the target node has been taken or not?
		/// </summary>
		private bool mTargetNodeTaken = false;


		/// <summary>
		/// Size of each instructor image
		/// </summary>
		private static Vector2 sInstructorImageSize = new Vector2(60.0f,60.0f);
		/// <summary>
		/// Initializes a new instance of the <see cref="Hackwork.GameObjects.CampaignLogicProvider"/> class.
		/// </summary>
		/// <param name="h">The hackwork class.</param>
		/// <param name="screen">The game screen.</param>
		/// <param name="level">Level of the campaign.</param>
		/// <param name="lang">Enum defining the language for the campaign logic . Default: CampaignLang.German</param>
		public CampaignLogicProvider (Hackwork h, GameScreen screen,int level,CampaignLang lang = CampaignLang.German)
		{
			this.mLevel = level;
			this.Hackwork = h;
			this.GameScreen = screen;
			this.mInstructor = new ToolTip (h, screen);
			this.mInstructorLabel = new Label (h, screen);
			this.mInstructor.Dimension = new Vector2 (300, 400);
			this.mInstructions = new List<InstructionStep> ();
			screen.InputManager.AddKeyboardReceiver (this, InputManager.Priority.PriorityHigh);



			this.mInstructorImage = new ImageBox (this.Hackwork, this.GameScreen, "");
			this.mInstructorName = new Label (this.Hackwork, this.GameScreen);

			this.mInstructorLayout = new FreeLayout (this.Hackwork, this.GameScreen);





			// Any other language leaves the provider null, and LoadContent would then fail on
			// first use.
			if (lang == CampaignLang.English) {
				this.mInstructionProvider = new CampaignInstructions ();
			} else if (lang == CampaignLang.German) {
				this.mInstructionProvider = new CampaignInstructionsGerman ();
			}
			// Created once and re-added to the layout for every step, since the layout is cleared
			// between steps.
			this.mNextButton = new Button (h, screen, ">>", Vector2.Zero, Vector2.Zero, "", "");
			this.mNextButton.FitToTextSize = true;
		}

		/// <summary>
		/// Loads the content of the campaign logic provider.
		/// </summary>
		public void LoadContent ()
		{
			this.mInstructorLabel.Scale = 0.9f;
			this.mInstructor.Label = this.mInstructorLayout;
			this.mInstructorLabel.Font = "Fonts/Jura";
			this.mInstructorLabel.Dimension = this.mInstructor.Dimension - new Vector2 (40, 40);
		


			if (this.mLevel == 1) {
				// Levels expect PlayerBases[0] to be the player's base; the target node becomes
				// PlayerBases[1].
				this.GameScreen.Graph.CreateNodePathTo (this.GameScreen.PlayerBases [0], new Vector2 (0, -300), 0.9f);
				// Splitting of Animations into single text segments gives the players time to read the text while the animation continues
				this.mInstructions.Add (mInstructionProvider.Campaign1Intro1);
				this.mInstructions.Add (mInstructionProvider.Campaingn1Intro2);
				this.mInstructions.Add (mInstructionProvider.Campaingn1Intro3);
				this.mInstructions.Add (mInstructionProvider.Campaingn1Intro4);

				// Disable the hacking buffs as of we introduce the node taking with the ubuntu zero day
				this.GameScreen.NodeGivesSpecialSkillsEnabled = false;
			} else if (this.mLevel == 2) {
				this.GameScreen.NodeGivesSpecialSkillsEnabled = true;
				// The target becomes a tougher server base owned by player 1, with extra paths to
				// each neighbour.
				this.TargetNode = this.GameScreen.Graph.CreateNodePathTo (this.GameScreen.PlayerBases[0], new Vector2 (0, -400), 0.9f);
				// Configuration of the target node
				this.TargetNode.NodeName = "developer.ubuntu.com";
				this.TargetNode.Type = NodeType.Server;
				this.TargetNode.OperatingSystem = OsType.Linux;
				this.TargetNode.LinkSpeed = 100;
				this.TargetNode.CpuPerformance = 2800;
				this.TargetNode.IsBaseNode = true;
				this.TargetNode.Connectivity = 5;
				this.TargetNode.MaxProduction = 80;
				foreach (Node n in this.TargetNode.ConnectedNodes) {
					// Making it more difficult to get to the target node.
					this.GameScreen.Graph.CreateCubiclePathBetween (n, this.TargetNode);
				}

				// Reset number of nodes taken to 0.
				this.GameScreen.Gamestats.ResetSingleGameStats (2);
				// Stats are reset before the takeover so it is not counted as the player's
				// capture.
				this.TargetNode.ChangeOwner (1, true);
				this.TargetNode.LoadContent ();
				this.GameScreen.PlayerBases.Add (this.TargetNode);
				this.GameScreen.PlayerColors.Add (Color.Red);

				// Splitting of Animations into single text segments gives the players time to read the text while the animation continues

				this.mInstructions.Add (mInstructionProvider.Campaign2Intro1);
				this.mInstructions.Add (mInstructionProvider.Campaign2Intro2);
				this.mInstructions.Add (mInstructionProvider.Campaign2Intro3);
				this.mInstructions.Add (mInstructionProvider.Campaign2Intro4);

			} else if (this.mLevel == 3) {
				// Enable  node skills
				this.GameScreen.NodeGivesSpecialSkillsEnabled = true;
				// Crete the target node
				this.TargetNode = this.GameScreen.Graph.CreateNodePathTo(this.GameScreen.PlayerBases[0], new Vector2(0, -600), 1);
				// Chosen once so the node name and intro text name the same opponent.
				String opponent = CampaignInstructions.RandomUscParticipant();
				this.TargetNode.NodeName = opponent;
				this.GameScreen.PlayerBases.Add (this.TargetNode);
				this.GameScreen.PlayerColors.Add (Color.Yellow);

				this.TargetNode.IsBaseNode = true;
				Ai target = new Ai (this.GameScreen, AiLevel.AiStupid, 1);
				target.PlayerBases = this.GameScreen.PlayerBases;
				this.GameScreen.Ais.Add (target);

				int ownedByHacker = 1;
				List<Node> stack = new List<Node> ();
				stack.Add (TargetNode);
				this.GameScreen.Gamestats.ResetSingleGameStats (2);
				// Takeover the target node
				TargetNode.ChangeOwner (1, true);

				// Breadth-wise growth around the target until the enemy owns 10 nodes, the target
				// included.
				while (ownedByHacker < 10) {
					// copy the current owned nodes to iterate over 
					Node[] workingStack = new Node[stack.Count];
					stack.CopyTo (workingStack);
					for (int n = 0; n < workingStack.Length && ownedByHacker < 10; n++) {
						this.GameScreen.Graph.CreateSurroundingNodes (workingStack [n]);
						for (int i = 0; i < workingStack [n].ConnectedNodes.Count && ownedByHacker < 10; i++) {
							// Only nodes not yet owned by player 1 count, so each node is added
							// once.
							if (workingStack [n].ConnectedNodes [i].Owner != 1) {
								Node node = workingStack [n].ConnectedNodes [i];
								node.ChangeOwner (1, true);
								target.AddOwnedNode (node);
								stack.Add (node);
								ownedByHacker++;
							}
						}
					}

				}
				InstructionStep step = mInstructionProvider.Campaign3Intro1;
				// This edits the step object from the provider, so a second use of the same
				// provider sees the name already filled in.
				step.mText = step.mText.Replace("{0}", opponent);
				this.mInstructions.Add (step);
				this.mInstructions.Add (mInstructionProvider.Campaign3Intro2);


			}

		}

		public void Update ()
		{
			this.mInstructor.MoveToBottomRight ();

			if (this.mLevel == 1) {
				// Counts at most one capture per frame; several captures in one frame are handled
				// over the next frames.
				if (this.mNodesTaken < this.GameScreen.Gamestats.NodesTakenByPlayer [0]) {
					mNodesTaken++;
					// Each capture number hands out its instructions and skills once, in this
					// order.
					if (mNodesTaken == 1) {
						this.mInstructions.Add (mInstructionProvider.Campaign1NodeTaken);
						this.mInstructions.Add (mInstructionProvider.Campaingn1Minimap);
					} else if (mNodesTaken == 2) {
						this.mInstructions.Add (mInstructionProvider.Campaign1ScanReceived);
						this.mInstructions.Add (mInstructionProvider.Campaign1Selection);
						this.GameScreen.AddSkill (new ScanSkill (this.Hackwork, this.GameScreen), true);
					} else if (mNodesTaken == 3) {
						this.mInstructions.Add (mInstructionProvider.Campaign1VirusBoosterReceived);
						this.GameScreen.AddSkill (new VirusBoosterSkill (this.Hackwork, this.GameScreen), true);
					} else if (mNodesTaken == 4) {
						this.mInstructions.Add (mInstructionProvider.Campaign1ZeroDayReceived);
						this.GameScreen.AddSkill (new ZeroDayExploitSkill (this.Hackwork, this.GameScreen), true);
					} else if (mNodesTaken == 5) {
						this.mInstructions.Add (mInstructionProvider.Campaign1Finished);
						this.mInstructions.Add (mInstructionProvider.Campaign1Anonymous);
						this.mInstructions.Add (mInstructionProvider.PlayerWon);
						// Only raises the unlocked level, never lowers it.
						if (this.Hackwork.GameSettings.mCurrentTutorialLevel == 1) {
							this.Hackwork.GameSettings.mCurrentTutorialLevel = 2;
						}
					}
				}
			} else if (this.mLevel == 2) {
				if (!this.mTargetNeighbourTaken) {
					for (int i = 0; i < this.TargetNode.ConnectedNodes.Count; i++) {
						// Owner 0 is the player; the first player-owned neighbour queues its hint
						// once.
						if (this.TargetNode.ConnectedNodes [i].Owner == 0) {
							this.mInstructions.Add (mInstructionProvider.Campaign2Intro5);
							this.mTargetNeighbourTaken = true;
							break;
						}
					}
				}

				if (!this.mTargetNodeTaken && this.TargetNode.Owner == 0) {
					this.mTargetNodeTaken = true;
					this.mInstructions.Add (mInstructionProvider.Campaign2Outro1);
					this.mInstructions.Add (mInstructionProvider.PlayerWon);
					if (this.Hackwork.GameSettings.mCurrentTutorialLevel <= 2) {
						this.Hackwork.GameSettings.mCurrentTutorialLevel = 3;
					}
				}
			} else if (this.mLevel == 3) {

				bool aiHoldsNode = false;
				// Check if node won.
				foreach (Node n in this.GameScreen.Ais[0].OwnedNodes) {
					if (n.Owner == 1) {
						aiHoldsNode = true;
						continue;
					}
				}
				if (!aiHoldsNode && !this.IsGoalAchieved) {
					this.IsGoalAchieved = true;
					this.mInstructions.Add (mInstructionProvider.Campaign3Outro1);
					this.mInstructions.Add (mInstructionProvider.PlayerWon);

				}
				// Losing the player's base queues the loss message once; winning and losing are
				// tracked separately.
				if (!this.HasPlayerLost && this.GameScreen.PlayerBases [0].Owner != 0) {
					this.HasPlayerLost = true;
					this.mInstructions.Add (mInstructionProvider.PlayerLost);
				}
			}



			if (this.mNextButton.WasClickedOnce) {
				// A huge elapsed time makes the head step expire on the next PlayNextAnimation
				// call.
				this.mCurrentInstructionTime = 100000000000.0f;
				this.Hackwork.SoundManager.StopSoundEffects ();
			}
			PlayNextAnimation ();
		}

		/// <summary>
		/// Plays the next animation and initializes all necessary variables.
		/// </summary>
		private void PlayNextAnimation ()
		{
			if (this.mInstructions.Count == 0)
				return;

			InstructionStep currentInstruction = this.mInstructions [0];
			// First frame of a step: run mBegin, start the text and rebuild the layout.
			if (this.mCurrentInstructionTime < 0) {
				if (currentInstruction.mBegin != null) {
					currentInstruction.mBegin.Invoke (currentInstruction, this);
				}
				this.mInstructorLabel.WriteTextSlowly (currentInstruction.mText, currentInstruction.mTextDuration, true,currentInstruction.mSoundEnabled);
				this.mCurrentInstructionTime = 0;
				// Placed at the bottom right of the layout as sized by the previous step, since
				// Clear keeps the size.
				this.mNextButton.Position = mInstructorLayout.Dimension - mNextButton.Dimension + new Vector2(0,15);
				this.mInstructorLayout.AddElement (this.mNextButton);
				this.mInstructorLabel.Position = Vector2.Zero;
				// Want an icon, script must have given one
				if (!string.IsNullOrEmpty (currentInstruction.mIcon)) {
					this.mInstructorImage.Image = currentInstruction.mIcon;
					this.mInstructorImage.Dimension = sInstructorImageSize;
					// Text moves below the icon and the name beside it.
					this.mInstructorLabel.Position = new Vector2(0,sInstructorImageSize.Y);
					this.mInstructorName.Position = new Vector2(sInstructorImageSize.X,0);
					this.mInstructorLayout.AddElement (this.mInstructorImage);
				}
				// Wants an title, script must have given one per.
				if (!string.IsNullOrEmpty (currentInstruction.mIconTitle)) {
					this.mInstructorName.Text = currentInstruction.mIconTitle;
					this.mInstructorLabel.Position = new Vector2(0,sInstructorImageSize.Y);
					this.mInstructorLayout.AddElement (this.mInstructorName);
				}
				this.mInstructorLayout.AddElement (this.mInstructorLabel);
			} else {
				if (currentInstruction.mFunc != null) {
					currentInstruction.mFunc.Invoke (currentInstruction, this);
				}
				// Time counts from the first frame after setup, so mFunc runs at least once.
				this.mCurrentInstructionTime += (float)this.GameScreen.PassedTime.TotalMilliseconds;
				if (this.mCurrentInstructionTime > currentInstruction.mAnimationDuration) {
					if (currentInstruction.mEnd != null) {
						currentInstruction.mEnd.Invoke (currentInstruction, this);

					}
					// Removal and reset to -1 make the next step start on the following frame.
					this.mInstructions.RemoveAt (0);
					this.mCurrentInstructionTime = -1;
					this.mInstructorLayout.Clear ();
				}
			}
		}

		public void Draw ()
		{
	
			// Steps with empty text run their functions without showing the tooltip.
			if (this.mInstructions.Count > 0 && this.mInstructions [0].mText != "")
				this.mInstructor.Draw ();
		}

		/// <summary>
		/// Flys the camera around a node while looking at it.
		/// </summary>
		/// <param name="n">The node that shall be flyed around.</param>
		public void FlyAroundNode (Node n)
		{
			this.GameScreen.Camera.SetLookPointInYPlane (n.Position);
			// 0.2 appears to be a nice speed
			this.GameScreen.Camera.RotateAroundLookPoint (MathHelper.ToRadians(0.2f));
		}

		public void JumpToNode (Node n, float zoom)
		{
			this.GameScreen.Camera.SetLookPointInYPlane (n.Position);
			this.GameScreen.Camera.Zoom (zoom);
		}

		public void Unserialized (Hackwork h)
		{
			// The game reference is not serialized and must be set again after loading.
			this.Hackwork = h;
			this.mInstructor.Unserialized (h);
			// The layout holds only the widgets of the step shown when saved; later steps add the others.
			this.mInstructorLabel.Unserialized (h);
			this.mInstructorImage.Unserialized (h);
			this.mInstructorName.Unserialized (h);
			this.mNextButton.Unserialized (h);
		}

		public void ReceiveKeyboardInput ()
        {
			// Skip instruction
			if (this.mInstructions.Count > 0 && this.GameScreen.InputManager.IsKeyPressedOnce(Microsoft.Xna.Framework.Input.Keys.Escape))
            {
				// Same skip effect as the next button: the head step expires on the next update.
				this.mCurrentInstructionTime = 10000000000.0f;
				this.Hackwork.SoundManager.StopSoundEffects();
			}
		}

	}
}
