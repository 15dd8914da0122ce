/*
 * Models one computer on the game map: its hardware type, operating system, owner (-1 for none, 0
 * for the local player, other numbers for other players) and the units it holds, kept in a
 * VirusCollection by OS. The static factories build a node in a fixed order (Init, then
 * LoadContent, then name and owner), since Init creates the quads and collection that LoadContent
 * and AddVirus use. Update regenerates units on a timer set by CpuPerformance and builds the
 * tooltip while the node is selected. Mouse and keyboard callbacks edit a selection list shared by
 * every node; a right click sends the selected units through SendViruses, and Attack resolves each
 * arriving unit, possibly changing the owner. Draw shows either a minimap icon or the coloured 3D
 * model, and RenderNodeName draws the name into a texture for a ground quad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using Hackwork.GuiElements;
using Hackwork.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Wintellect.PowerCollections;

namespace Hackwork.GameObjects
{
    /// <summary>
    /// The model, effect and render target are not serialized; Unserialized rebuilds them through
    /// LoadContent and a forced name re-render.
    /// </summary>
    [Serializable]
    public class Node : Entity, IComparable<Node>, IMouseReceiver, IKeyboardReceiver
    {
        /// <summary>
        /// Written only through the NodeName setter, which also flags the name texture for
        /// rebuilding.
        /// </summary>
        private string mNodeName;

        private NodeType mNodeType;

        private OsType mOperatingSystem;

        /// <summary>
        /// Set by Init from the node type: 100 for servers, 20 for desktops and laptops, 5 for
        /// smartphones.
        /// </summary>
        private Int16 mLinkSpeed;

        /// <summary>
        /// Init sets 4 for servers, 3 for desktops and laptops, 2 for smartphones; CreateBaseNode
        /// raises it to 5. Shown in the tooltip of nodes the player does not own.
        /// </summary>
        private Int16 mConnectivity;

        /// <summary>
        /// Created empty in Init and handed out by reference through ConnectedNodes.
        /// </summary>
        private List<Node> mConnectedNodes;

        /// <summary>
        /// Replaced in Init and emptied by every ChangeOwner call.
        /// </summary>
        private VirusCollection mVirusCollection;

        /// <summary>
        /// Map coordinate; X becomes world X and Y becomes world Z in drawing, picking and the
        /// bounding box.
        /// </summary>
        private Vector2 mPosition;

        [NonSerialized]
        private Model mModel;

        /// <summary>
        /// Model bounds scaled and moved to the node position; used for mouse-ray picking and
        /// recomputed whenever Position is set.
        /// </summary>
        private BoundingBox mBoundingBox;

        /// <summary>
        /// Absolute transform per model bone, indexed by each mesh's parent bone in Draw.
        /// </summary>
        private Matrix[] mTransforms;

        /// <summary>
        /// Uniform scale chosen per node type in LoadContent; LoadBoundingBox and Draw both depend
        /// on it already being set.
        /// </summary>
        private Matrix mModelScale;

        [NonSerialized]
        private Effect mEffect;

        /// <summary>
        /// Milliseconds gathered since the last regeneration tick; Update resets it to 0 after each
        /// tick.
        /// </summary>
        private double mAccumulatedTime;


        /// <summary>
        /// -1 means unowned; 0 is the local player and drives selection, sounds and player
        /// statistics.
        /// </summary>
        private int mOwner = -1;

        /// <summary>
        /// Shared by all nodes. ClickL and HoldL remove index 0 of this list together with index 0
        /// of GameScreen.ToolTips, so the code relies on the two lists staying in the same order.
        /// </summary>
        private static readonly List<Node> sSelectedNodes = new List<Node>();

        /// <summary>
        /// Maps each OsType to the boxed int count of units chosen for the next send; reads must
        /// cast back to int.
        /// </summary>
        private Hashtable mSelectedViruses = new Hashtable();

        // Used for selecting multiple nodes
        private static bool sMultiple;

        // GUI Elements
        private Slider mSlLinux, mSlWin, mSlMac;

        /// <summary>
        /// Starts true so the first RenderNodeName call builds the name texture.
        /// </summary>
        private bool mNodeNameChanged = true;

        /// <summary>
        /// Both quads start with no texture: the name quad receives the rendered name in
        /// RenderNodeName, the selection quad its texture in LoadContent.
        /// </summary>
        private TexturedQuad mNodeNameQuad, mSelectionQuad;

        /// <summary>
        /// Holds the rendered name; a new one is created on each rebuild.
        /// </summary>
        [NonSerialized]
        private RenderTarget2D mRenderTarget;

        /// <summary>
        /// Present in GameScreen.ToolTips only while this node is in the shared selection.
        /// </summary>
        private ToolTip mNodeTooltip;

        /// <summary>
        /// Its text is rebuilt from scratch on every Update while the node is selected.
        /// </summary>
        private Label mTooltipLabel;

        /// <summary>
        /// Units from player 0 still travelling to this node: SendViruses adds the sent count and
        /// Attack subtracts one per arrival. While above zero, Draw shows the unit count of a node
        /// the player does not own.
        /// </summary>
        private Int32 mAttackingVirusNumber;

        /// <summary>
        /// Same count for units sent from any node not owned by player 0; a nonzero value at
        /// capture triggers the Thief achievement in ChangeOwner.
        /// </summary>
        private Int32 mAiAttackingVirusNumber;

        /// <summary>
        /// Leaves the node uninitialised; the static factories call Init and LoadContent before the
        /// node is used.
        /// </summary>
        public Node(Hackwork h, Screen s)
            : base(h, s)
        {
        }

        /// <summary>
        /// Casts on every access, so a node placed on any other kind of Screen throws
        /// InvalidCastException here.
        /// </summary>
        private GameScreen GameScreen
        {
            get { return (GameScreen)Screen; }
        }

        public int AttackingVirusNumber
        {
            get
            {
                return mAttackingVirusNumber;
            }
        }

        public Int16 Connectivity
        {
            get
            {
                return mConnectivity;
            }

            set
            {
                mConnectivity = value;
            }
        }

        public List<Node> ConnectedNodes
        {
            get { return mConnectedNodes; }
        }

        public Vector2 Position
        {
            get
            {
                return mPosition;
            }

            set
            {
                mPosition = value;
                // Keeps the picking box in step with the new position; it needs mModelScale, which
                // LoadContent sets, to be correct.
                LoadBoundingBox();
            }
        }

        public int Owner
        {
            get
            {
                return mOwner;
            }
        }

        /// <summary>
        /// Shortens the regeneration interval in Update: a tick comes after 5000 - CpuPerformance
        /// ms, so 2800 gives one new unit about every 2200 ms.
        /// </summary>
        public int CpuPerformance { get; set; }

        public Int16 LinkSpeed
        {
            get
            {
                return mLinkSpeed;
            }

            set
            {
                mLinkSpeed = value;
            }
        }

        public NodeType Type
        {
            get
            {
                return mNodeType;
            }

            set
            {
                mNodeType = value;
            }
        }

        public OsType OperatingSystem
        {
            // The getter is private, so only this class reads the OS; outside code can only set
            // it.
            private get
            {
                return mOperatingSystem;
            }

            set
            {
                mOperatingSystem = value;
            }
        }

        /// <summary>
        /// Returns the collection's own dictionary, so callers see and can change live unit lists.
        /// </summary>
        public Dictionary<OsType, List<Virus>> Viruses
        {
            get
            {
                return mVirusCollection.Viruses;
            }
        }

        public Int32 TotalVirusCount
        {
            get
            {
                return mVirusCollection.TotalVirusCount;
            }
        }

        private VirusCollection VirusCollection
        {
            get
            {
                return mVirusCollection;
            }
        }

        /// <summary>
        /// Cap on units this node makes itself; AlreadyProduced counts those made by Regenerate and
        /// by AddVirus with setParent true.
        /// </summary>
        public int MaxProduction { get; set; }

        public int AlreadyProduced { get; set; }

        /// <summary>
        /// Makes Draw pulse the node's colour and lets a quick capture of it award Overkiller.
        /// </summary>
        public bool IsBaseNode { get; set; }

        public string NodeName
        {
            set
            {
                mNodeName = value;
                mNodeNameChanged = true;
            }
        }

        /// <summary>
        /// Private, but SendViruses reads it on the source node, which C# allows within the same
        /// class.
        /// </summary>
        private Hashtable SelectedViruses
        {
            get
            {
                return mSelectedViruses;
            }
        }

        /// <summary>
        /// Builds the player's starting node: a Windows desktop named after the local machine's
        /// host name, with Connectivity 5 and MaxProduction 10. Ownership is set before any unit is
        /// added because AddVirus copies mOwner into each unit and ChangeOwner would wipe units
        /// added earlier. The five units of each OS are added without a parent, so AlreadyProduced
        /// stays 0 and Regenerate can still produce all 10.
        /// </summary>
        public static Node CreateBaseNode(Hackwork h, Screen s, Vector2 coords, bool updateStats = true)
        {
            Node n = new Node(h, s);
            n.Init(NodeType.Desktop, OsType.Windows, coords);
            n.LoadContent();
            n.NodeName = Dns.GetHostName();
            n.Connectivity = 5;
            // Going from -1 to 0 with updateStats false skips the statistics, the skill roll and
            // the OnlyAppleTaken update.
            n.ChangeOwner(0, false);
            n.IsBaseNode = true;
            n.MaxProduction = 10;

            for (int i = 0; i < 5; i++)
            {
                n.AddVirus(OsType.Apple, false);
                n.AddVirus(OsType.Linux, false);
                n.AddVirus(OsType.Windows, false);
            }

            // Counts this as a player-owned node; CreateAiBase passes false so the base is not
            // counted twice.
            if (updateStats)
            {
                var g = (GameScreen)s;
                ++g.Gamestats.NodesOwnedByPlayer[0];
                ++g.Gamestats.NodesInGame;
                ++g.Gamestats.NodesInGameTotal;
            }

            return n;
        }

        public static Node CreateAiBase(Hackwork h, Screen s, Vector2 position, int playerNumber, bool updateStats = true)
        {
            // Starts from a player base with stats off, then switches the owner to the AI. The
            // change of owner removes the base's units, so the loop gives the AI base ten units
            // of each OS against the player's five.
            var node = CreateBaseNode(h, s, position, false);
            node.ChangeOwner(playerNumber, false);
            // Setting the same position again recomputes the bounding box; the virus collection's
            // draw offset from Init is left unchanged.
            node.Position = position;
            node.NodeName = "AiBase";

            for (int i = 0; i < 10; i++)
            {
                node.AddVirus(OsType.Apple, false);
                node.AddVirus(OsType.Linux, false);
                node.AddVirus(OsType.Windows, false);
            }

            // Gamestats.NodesOwnedByPlayer must have an entry at playerNumber.
            if (updateStats)
            {
                var g = (GameScreen) s;
                ++g.Gamestats.NodesOwnedByPlayer[playerNumber];
                ++g.Gamestats.NodesInGame;
                ++g.Gamestats.NodesInGameTotal;
            }

            return node;
        }

        /// <summary>
        /// Builds an unowned node of random type and OS with a CPU value drawn from a per-type
        /// list. Random.Next's upper bound is exclusive, so 0..4 and 0..3 reach every entry of the
        /// two arrays.
        /// </summary>
        public static Node CreateRandomNode(Hackwork h, Screen s, Vector2 position, bool updateStats = true)
        {
            var n = new Node(h, s);
            var types = new[] { NodeType.Desktop, NodeType.Server, NodeType.Laptop, NodeType.Smartphone };
            var systems = new[] { OsType.Apple, OsType.Linux, OsType.Windows };
            var laptopCpus = new[] { 3400, 2400, 2800, 1600, 1200, 3600 };
            var serverCpus = new[] { 4500, 4000, 3800, 2800 };
            var phoneCpus = new[] { 400, 600, 800, 1000, 1200, 1400, 1500 };

            var random = new Random();
            var type = types[random.Next(0, 4)];
            var os = systems[random.Next(0, 3)];

            // Init fills in per-type defaults, including CpuPerformance, which the branch below
            // then overwrites.
            n.Init(type, os, position);

            // Desktops and laptops share one CPU list and a base production of 5; servers get 8,
            // smartphones 3.
            if (type == NodeType.Desktop || type == NodeType.Laptop)
            {
                n.CpuPerformance = laptopCpus[random.Next(0, laptopCpus.Length)];
                n.MaxProduction = 5;
            }
            else if (type == NodeType.Server)
            {
                n.CpuPerformance = serverCpus[random.Next(0, serverCpus.Length)];
                n.MaxProduction = 8;
            }
            else
            {
                n.CpuPerformance = phoneCpus[random.Next(0, phoneCpus.Length)];
                n.MaxProduction = 3;
            }

            n.LoadContent();
            // The generated pair supplies the name and a bonus added to MaxProduction; for example
            // a server with bonus 2 ends with MaxProduction 10.
            Pair<string, int> name = ((GameScreen)s).NodeNameGenerator.GetRandomName();
            n.NodeName = name.First;
            n.MaxProduction += name.Second;

            // Each unit here has this node as parent, so AlreadyProduced climbs to MaxProduction
            // and the node starts at its production cap; the units carry owner -1.
            for (int i = 0; i < n.MaxProduction; i++)
            {
                n.AddVirus(n.OperatingSystem, true);
            }

            // Only the node totals change because the node has no owner yet.
            if (updateStats)
            {
                var g = (GameScreen) s;
                ++g.Gamestats.NodesInGame;
                ++g.Gamestats.NodesInGameTotal;
            }

            return n;
        }

        /// <summary>
        /// Sets type, OS and position, creates the unit collection, applies per-type defaults,
        /// registers for input and creates the quads, tooltip and label. Hashtable.Add throws on a
        /// key that already exists, so Init can run only once per node.
        /// </summary>
        private void Init(NodeType type, OsType os, Vector2 pos)
        {
            mNodeType = type;
            mOperatingSystem = os;
            mPosition = pos;
            mVirusCollection = new VirusCollection(Hackwork, Screen);
            var keys = Enum.GetValues(typeof(OsType));

            foreach (var key in keys)
            {
                mSelectedViruses.Add(key, 0);
            }

            mAttackingVirusNumber = 0;
            mAiAttackingVirusNumber = 0;

            mConnectedNodes = new List<Node>();
            if (type == NodeType.Server)
            {
                mLinkSpeed = 100;
                CpuPerformance = 3400;
                mConnectivity = 4;
                // The unit display sits at an offset from the node per type; a server at (100, 50)
                // puts it at (119, 48).
                mVirusCollection.Position2D = Position + new Vector2(19, -2);
            }

            if (type == NodeType.Desktop || mNodeType == NodeType.Laptop)
            {
                mLinkSpeed = 20;
                CpuPerformance = 2800;
                mConnectivity = 3;
                mVirusCollection.Position2D = Position + new Vector2(12, 2);
            }

            if (type == NodeType.Smartphone)
            {
                mLinkSpeed = 5;
                CpuPerformance = 1000;
                mConnectivity = 2;
                mVirusCollection.Position2D = Position + new Vector2(7, -3);
            }

            // After this, ReceiveMouseEvent and ReceiveKeyboardInput are called by the screen's
            // input manager.
            Screen.InputManager.AddMouseReceiver(this, 1);
            Screen.InputManager.AddKeyboardReceiver(this, 2);

            mNodeNameQuad = new TexturedQuad(
                Hackwork,
                GameScreen,
                new Vector3(0, 0, 0),
                new Vector3(0, 1, 0),
                new Vector3(0, 0, -1),
                1,
                1,
                null);

            mSelectionQuad = new TexturedQuad(
                Hackwork,
                GameScreen,
                new Vector3(0, 0, 0),
                new Vector3(0, 1, 0),
                new Vector3(0, 0, -1),
                1,
                1,
                null);

            // Created with zero size; Update sets its dimension from the layout each frame while
            // the node is selected.
            mNodeTooltip = new ToolTip(Hackwork, GameScreen, Vector2.Zero, Vector2.Zero, true);

            mTooltipLabel = new Label(Hackwork, GameScreen, string.Empty, string.Empty, Color.White, 1f);

            // RenderNodeName now runs through the texture renderer until UnloadContent removes it;
            // Unserialized adds it again.
            Hackwork.TextureRenderer.AddRenderer(RenderNodeName);
        }

        /// <summary>
        /// With setParent true the unit names this node as parent and counts toward
        /// AlreadyProduced; with false it has no parent and does not count. The unit takes the
        /// current owner, so ownership must be set first.
        /// </summary>
        private void AddVirus(OsType type, bool setParent)
        {
            Virus v;

            if (setParent)
            {
                v = new Virus(Hackwork, GameScreen, Position, type, this);
                ++AlreadyProduced;
            }
            else
            {
                v = new Virus(Hackwork, GameScreen, Position, type, null);
            }

            v.LoadContent();
            v.VirusOwner = mOwner;
            v.Position2D = Position;
            mVirusCollection.AddVirus(v);
            // Every addition resets the selection to all units, discarding any partial choice made
            // with keys or sliders.
            SelectVirusPercentage(1f);
        }

        /// <summary>
        /// Resolves one unit arriving at this node. The in-flight counter for its side drops first,
        /// then the unit either reinforces an own node or fights. If the node is empty on arrival
        /// the unit captures it and stays; otherwise it deals damage, and if that empties the node
        /// the attacker's side takes it.
        /// </summary>
        public void Attack(Virus v)
        {
            if (v.VirusOwner == 0)
            {
                --mAttackingVirusNumber;
            }
            else
            {
                --mAiAttackingVirusNumber;
            }

            if (mOwner == v.VirusOwner)
            {
                // The unit leaves the screen's free entities and joins this node's collection.
                GameScreen.Entities.Remove(v);
                mVirusCollection.AddVirus(v);

                // Selection grows only when everything was already selected: 4 of 4 selected
                // becomes 5 of 5, while 2 of 4 stays at 2.
                if ((int)mSelectedViruses[v.VirusType] == mVirusCollection.VirusCount(v.VirusType) - 1)
                {
                    mSelectedViruses[v.VirusType] = mVirusCollection.VirusCount(v.VirusType);
                }
            }
            else
            {
                if (TotalVirusCount <= 0)
                {
                    // ChangeOwner empties the collection, so the unit is added only afterwards and
                    // becomes the new owner's single unit here.
                    ChangeOwner(v.VirusOwner);
                    GameScreen.Entities.Remove(v);
                    mVirusCollection.AddVirus(v);
                    GameScreen.Graph.CreateSurroundingNodes(this);

                    if (v.VirusOwner == 0)
                    {
                        Hackwork.SoundManager.PlayPositionalSound(
                            "SoundEffects/ZeroDayExploitSound",
                            GameScreen.Camera,
                            Position);
                    }

                    return;
                }

                // A unit matching the node's OS has a 30% chance (NextDouble <= 0.3) of dealing 2
                // damage instead of 1.
                int damage = 1;

                if (v.VirusType == mOperatingSystem && new Random().NextDouble() <= 0.3)
                {
                    damage = 2;
                }

                // The attacking unit is handed to the collection's Attack and is not added to this
                // node.
                mVirusCollection.Attack(v, damage);

                // After damage empties the node the owner changes, but unlike the empty-on-arrival
                // case no unit is added, so the node passes to the new owner with no units.
                if (TotalVirusCount <= 0)
                {
                    ChangeOwner(v.VirusOwner);
                    GameScreen.Graph.CreateSurroundingNodes(this);

                    if (v.VirusOwner == 0)
                    {
                        Hackwork.SoundManager.PlayPositionalSound(
                            "SoundEffects/ZeroDayExploitSound",
                            GameScreen.Camera,
                            Position);
                    }
                }
            }
        }

        /// <summary>
        /// Repeating the current owner returns at once, so no statistic, achievement or skill roll
        /// runs twice. Every check below compares the old mOwner, so it is assigned only at the
        /// end, followed by wiping all units.
        /// </summary>
        public void ChangeOwner(int to, bool updateStats = true)
        {
            if (mOwner == to)
            {
                return;
            }

            if (updateStats)
            {
                if (mOwner != -1)
                {
                    // Unowned nodes (-1) have no entry to decrement.
                    --GameScreen.Gamestats.NodesOwnedByPlayer[mOwner];
                }

                ++GameScreen.Gamestats.NodesOwnedByPlayer[to];
                ++GameScreen.Gamestats.NodesTakenByPlayer[to];

                if (to == 0)
                {
                    ++GameScreen.Gamestats.NodesTakenByPlayerTotal;
                }
                else
                {
                    ++GameScreen.Gamestats.NodesTakenByAiTotal;
                }

                if (to == 0)
                {
                    // Any capture by the player within the first 10 seconds of play gives
                    // Quickstarter; capturing a base node within 30 seconds gives Overkiller.
                    if (GameScreen.Gamestats.TimePlayed.TotalSeconds < 10.0)
                    {
                        GameScreen.AchievementReached(Achievement.Quickstarter);
                    }
                }

                if (to == 0 && IsBaseNode)
                {
                    if (GameScreen.Gamestats.TimePlayed.TotalSeconds < 30.0)
                    {
                        GameScreen.AchievementReached(Achievement.Overkiller);
                    }
                }

                if (mOwner == 0 && to != 0)
                {
                    ++GameScreen.Gamestats.NodesLost;
                }
            }

            // Only when the player takes a previously unowned node with the option enabled. The
            // draws are chained: 1% zero-day skill; otherwise 10% scan (9.9% overall); otherwise
            // 5% booster (about 4.46% overall), so about 15.4% of such captures grant a skill.
            if (to == 0 && (mOwner == -1 && GameScreen.NodeGivesSpecialSkillsEnabled))
            {
                if (updateStats)
                {
                    Random rand = new Random();

                    if (rand.NextDouble() < 0.01)
                    {
                        GameScreen.AddSkill(new ZeroDayExploitSkill(Hackwork, GameScreen), true);
                    }
                    else if (rand.NextDouble() < 0.1)
                    {
                        GameScreen.AddSkill(new ScanSkill(Hackwork, GameScreen), true);
                    }
                    else if (rand.NextDouble() < 0.05)
                    {
                        GameScreen.AddSkill(new VirusBoosterSkill(Hackwork, GameScreen), true);
                    }
                }
            }

            // The first player capture of an unowned non-Apple node clears the flag for good.
            if (to == 0 && mOwner == -1 && mOperatingSystem != OsType.Apple)
            {
                if (updateStats)
                {
                    GameScreen.Gamestats.OnlyAppleTaken = false;
                }
            }

            // Unlike the checks above, this runs even when updateStats is false.
            if (to == 0 && mOwner == -1 && mAiAttackingVirusNumber >= 1)
            {
                GameScreen.AchievementReached(Achievement.Thief);
            }

            mOwner = to;
            // Every owner change wipes the node's units, which is why callers add units only after
            // calling this.
            mVirusCollection.RemoveAllViruses();
        }

        /// <summary>
        /// Called from Update on the CPU timer. Makes one unit of the node's own OS while under
        /// MaxProduction, owned by the current owner, even -1. stayMax keeps a full selection full:
        /// 3 of 3 becomes 4 of 4, while 1 of 3 stays 1 of 4.
        /// </summary>
        private void Regenerate()
        {
            if (AlreadyProduced < MaxProduction)
            {
                bool stayMax = (int)mSelectedViruses[mOperatingSystem] == mVirusCollection.VirusCount(mOperatingSystem);
                Virus v = new Virus(Hackwork, GameScreen, mPosition, mOperatingSystem, this);
                v.LoadContent();
                v.VirusOwner = mOwner;

                mVirusCollection.AddVirus(v);
                ++AlreadyProduced;

                if (stayMax)
                {
                    mSelectedViruses[mOperatingSystem] = mVirusCollection.VirusCount(mOperatingSystem);
                }
            }
        }

        public bool HitTest(Vector2 pos)
        {
            // Map-space circle of radius 15 around the node centre; a point exactly 15 away
            // misses.
            return Vector2.Distance(Position, pos) < 15;
        }

        /// <summary>
        /// Called on the target node with the source. Passes the source's selected counts in the
        /// order Apple, Linux, Windows to the source collection, which returns the units that left.
        /// Sending to itself returns an empty list with nothing changed.
        /// </summary>
        public List<Virus> SendViruses(Node from)
        {
            List<Virus> viruses = new List<Virus>();
            if (from == this)
            {
                return viruses;
            }

            List<int> selecteds = new List<int>();
            selecteds.Add((int)from.SelectedViruses[OsType.Apple]);
            selecteds.Add((int)from.SelectedViruses[OsType.Linux]);
            selecteds.Add((int)from.SelectedViruses[OsType.Windows]);

            viruses = from.VirusCollection.SendViruses(this, selecteds);
            if (viruses.Count > 200)
            {
                // More than 200 units in one send gives ZergRush.
                GameScreen.AchievementReached(Achievement.ZergRush);
            }

            // Warns only when a player node is targeted by another side and at least one unit is
            // on the way.
            if (Owner == 0 && from.Owner != 0 && viruses.Count > 0)
            {
                Hackwork.SoundManager.PlayPositionalSound(
                    "SoundEffects/WarningSound",
                    GameScreen.Camera,
                    Position);
            }

            // Resets this target node's selection to all of its units; the source's table is not
            // touched here.
            SelectVirusPercentage(1f);

            // Unowned senders (-1) count with the non-player side, matching the split in Attack.
            if (from.Owner == 0)
            {
                mAttackingVirusNumber += viruses.Count;
            }
            else
            {
                mAiAttackingVirusNumber += viruses.Count;
            }

            return viruses;
        }

        /// <summary>
        /// The cast truncates: 0.25 of 7 units gives 1, and 0.5 of 1 gives 0.
        /// </summary>
        public void SelectVirusPercentage(float percent)
        {
            mSelectedViruses[OsType.Linux] = (int)(percent * mVirusCollection.VirusCount(OsType.Linux));
            mSelectedViruses[OsType.Apple] = (int)(percent * mVirusCollection.VirusCount(OsType.Apple));
            mSelectedViruses[OsType.Windows] = (int)(percent * mVirusCollection.VirusCount(OsType.Windows));

            // Einstellen der Slider, wenn noch Slider vorhanden, als Fallback, siehe Update Funktion
            if (mSlMac != null)
            {
                // Sliders exist only while a player node is selected; their 0 to 100 scale matches
                // percent × 100.
                mSlMac.Value = (int)(percent * 100);
                mSlWin.Value = (int)(percent * 100);
                mSlLinux.Value = (int)(percent * 100);
            }
        }

        /// <summary>
        /// Plays the sound for the node type, then edits the shared selection. Without shift, or on
        /// a node not owned by the player, the selection becomes this node alone; with shift on a
        /// player node, clicking toggles it in or out.
        /// </summary>
        private void ClickL()
        {
            if (mNodeType == NodeType.Server)
            {
                Hackwork.SoundManager.PlayPositionalSound("SoundEffects/ServerSound", GameScreen.Camera, Position);
            }

            if (mNodeType == NodeType.Desktop)
            {
                Hackwork.SoundManager.PlayPositionalSound("SoundEffects/DesktopSound", GameScreen.Camera, Position);
            }

            if (mNodeType == NodeType.Laptop)
            {
                Hackwork.SoundManager.PlayPositionalSound("SoundEffects/LaptopSound", GameScreen.Camera, Position);
            }

            if (mNodeType == NodeType.Smartphone)
            {
                Hackwork.SoundManager.PlayPositionalSound("SoundEffects/SmartphoneSound", GameScreen.Camera, Position);
            }

            if (!sMultiple || Owner != 0)
            {
                sSelectedNodes.Clear();
                GameScreen.ToolTips.Clear();
                sSelectedNodes.Add(this);
                GameScreen.ToolTips.Add(mNodeTooltip);
            }
            else if (Owner == 0)
            {
                bool contains = sSelectedNodes.Contains(this);

                if (!contains)
                {
                    sSelectedNodes.Add(this);
                    GameScreen.ToolTips.Add(mNodeTooltip);
                }
                else
                {
                    sSelectedNodes.Remove(this);
                    GameScreen.ToolTips.Remove(mNodeTooltip);
                }
            }

            // Runs even when this node was just toggled out of the selection.
            SelectVirusPercentage(1f);

            // A lone non-player node left at the front is dropped once a second node joins, so a
            // multi-selection keeps only player nodes.
            if (sSelectedNodes.Count > 1 && sSelectedNodes[0].Owner != 0)
            {
                GameScreen.ToolTips.RemoveAt(0);
                sSelectedNodes.RemoveAt(0);
            }
        }

        /// <summary>
        /// Holding the left button adds player nodes to the selection; it never removes any and
        /// does nothing while shift is held.
        /// </summary>
        private void HoldL()
        {
            if (Owner != 0 || sMultiple)
            {
                return;
            }

            bool contains = sSelectedNodes.Contains(this);

            if (!contains)
            {
                sSelectedNodes.Add(this);
                GameScreen.ToolTips.Add(mNodeTooltip);
            }

            SelectVirusPercentage(1f);

            if (sSelectedNodes.Count > 1 && sSelectedNodes[0].Owner != 0)
            {
                GameScreen.ToolTips.RemoveAt(0);
                sSelectedNodes.RemoveAt(0);
            }
        }

        /// <summary>
        /// This node is the target. Each selected player node with a path here sends its selected
        /// units and leaves the selection; i-- keeps the loop on the element that moved into the
        /// removed slot. A node with no path plays an error sound and stays selected.
        /// </summary>
        private void ClickR()
        {
            for (int i = 0; i < sSelectedNodes.Count; i++)
            {
                Node selected = sSelectedNodes[i];

                if (selected.Owner == 0)
                {
                    bool pathExists = PathFinder.PathExists(selected, this, selected.Owner, PathFinderMode.Normal);

                    if (pathExists)
                    {
                        SendViruses(selected);
                        sSelectedNodes.Remove(selected);
                        i--;
                        GameScreen.ToolTips.Remove(selected.mNodeTooltip);
                    }
                    else
                    {
                        Hackwork.SoundManager.PlaySound("SoundEffects/ErrorSound", 0f, 0f);
                    }
                }
            }
        }

        public override void Draw()
        {
            if (mOwner == 0)
            {
                bool contains = sSelectedNodes.Contains(this);

                if (contains)
                {
                    // Drawn 30 by 30 in the player's colour, 5 units further along map Y than the
                    // node.
                    mSelectionQuad.Origin = new Vector3(Position.X, 0, Position.Y + 5);
                    mSelectionQuad.Height = 30;
                    mSelectionQuad.Width = 30;
                    mSelectionQuad.DiffuseColor = GameScreen.GetPlayerColor(0).ToVector3();
                    mSelectionQuad.Draw();
                }
            }

            // Unowned nodes are grey; owned nodes use their owner's colour.
            Color color = Color.Gray;
            
            if (mOwner >= 0)
            {
                color = GameScreen.GetPlayerColor(mOwner);
            }

            // t % 2000 splits time into two-second cycles: brightness rises from 0 to 1 in the
            // first second and falls back in the second. At t = 1250 the Milliseconds part is 250,
            // giving 1 - 0.25 = 0.75.
            if (IsBaseNode)
            {
                float fraction;
                var t = (long)Hackwork.GameTime.TotalGameTime.TotalMilliseconds;

                if (t % 2000 < 1000)
                {
                    fraction = Hackwork.GameTime.TotalGameTime.Milliseconds / 1000f;
                }
                else
                {
                    fraction = (1 - Hackwork.GameTime.TotalGameTime.Milliseconds / 1000f);
                }

                color *= fraction;
            }

            // Scaling the colour also scaled alpha, so alpha is restored and only brightness
            // pulses.
            color.A = 255;

            // On the minimap a 30-pixel icon is centred on the projected node and the method
            // returns before any 3D drawing.
            if (GameScreen.Camera.MiniMap)
            {
                Vector2 screenpos = GameScreen.Camera.SpaceToScreenCoords(new Vector3(Position.X, 0, Position.Y));
                Vector2 dimensions = new Vector2(30, 30);
                Rectangle rect = new Rectangle(
                    (int)(screenpos.X - dimensions.X / 2),
                    (int)(screenpos.Y - dimensions.Y / 2),
                    (int)dimensions.X,
                    (int)dimensions.Y);

                if (mNodeType == NodeType.Server)
                {
                    Hackwork.SpriteBatch.Draw(Screen.LoadOrGetContent<Texture2D>("Textures/servericon"), rect, color);
                }
                else if (mNodeType == NodeType.Desktop)
                {
                    Hackwork.SpriteBatch.Draw(Screen.LoadOrGetContent<Texture2D>("Textures/destkopicon"), rect, color);
                }
                else if (mNodeType == NodeType.Laptop)
                {
                    Hackwork.SpriteBatch.Draw(Screen.LoadOrGetContent<Texture2D>("Textures/laptopicon"), rect, color);
                }
                else
                {
                    Hackwork.SpriteBatch.Draw(
                        Screen.LoadOrGetContent<Texture2D>("Textures/smartphoneicon"),
                        rect,
                        color);
                }

                // The unit count appears only on player nodes or on nodes the player's units are
                // heading to.
                if (mOwner == 0 || mAttackingVirusNumber > 0)
                {
                    Vector2 virusNumberPos = new Vector2(rect.X, rect.Y) + (3 * Vector2.One);
                    Label l = new Label(
                        Hackwork,
                        Screen,
                        TotalVirusCount.ToString(CultureInfo.InvariantCulture),
                        "Fonts/Jura",
                        Color.White,
                        1f)
                    {
                        Position = virusNumberPos
                    };
                    l.Draw();
                }

                return;
            }

            // The same rule hides the units of other nodes in the 3D view.
            if (mOwner == 0 || mAttackingVirusNumber > 0)
            {
                mVirusCollection.Draw();
            }

            if (mNodeNameQuad != null && mNodeNameQuad.Texture != null)
            {
                mNodeNameQuad.Draw();
            }

            // Sets opaque blending and default depth before the model pass, whatever state earlier
            // drawing left.
            Hackwork.GraphicsDevice.BlendState = BlendState.Opaque;
            Hackwork.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            string nodeTexture = "nodeTexture";
            string colorRegionTexture = "colorRegionTexture";

            foreach (ModelMesh mesh in mModel.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    // LoadContent gave every mesh part the node effect; any effect still a
                    // BasicEffect is drawn without these parameters.
                    if (effect.GetType() != typeof(BasicEffect))
                    {
                        // Texture choice is by type and OS; any OS other than Apple or Linux uses
                        // the Windows texture, and each type also sets the texture for the region
                        // tinted by PlayerColor.
                        if (mNodeType == NodeType.Laptop)
                        {
                            if (mOperatingSystem == OsType.Apple)
                            {
                                effect.Parameters[nodeTexture].SetValue(
                                    Screen.LoadOrGetContent<Texture2D>("Textures/ModelTextures/LaptopApple"));
                            }
                            else if (mOperatingSystem == OsType.Linux)
                            {
                                effect.Parameters[nodeTexture].SetValue(
                                    Screen.LoadOrGetContent<Texture2D>("Textures/ModelTextures/LaptopLinux"));
                            }
                            else
                            {
                                effect.Parameters[nodeTexture].SetValue(
                                    Screen.LoadOrGetContent<Texture2D>("Textures/ModelTextures/LaptopWindows"));
                            }

                            effect.Parameters[colorRegionTexture].SetValue(
                                Screen.LoadOrGetContent<Texture2D>("Textures/ModelTextures/LaptopColorRegion"));
                        }
                        else if (mNodeType == NodeType.Desktop)
                        {
                            if (mOperatingSystem == OsType.Apple)
                            {
                                effect.Parameters[nodeTexture].SetValue(
                                    Screen.LoadOrGetContent<Texture2D>("Textures/ModelTextures/DesktopApple"));
                            }
                            else if (mOperatingSystem == OsType.Linux)
                            {
                                effect.Parameters[nodeTexture].SetValue(
                                    Screen.LoadOrGetContent<Texture2D>("Textures/ModelTextures/DesktopLinux"));
                            }
                            else
                            {
                                effect.Parameters[nodeTexture].SetValue(
                                    Screen.LoadOrGetContent<Texture2D>("Textures/ModelTextures/DesktopWindows"));
                            }

                            effect.Parameters[colorRegionTexture].SetValue(
                                Screen.LoadOrGetContent<Texture2D>("Textures/ModelTextures/DesktopColorRegion"));
                        }

                        if (mNodeType == NodeType.Smartphone)
                        {
                            if (mOperatingSystem == OsType.Apple)
                            {
                                effect.Parameters[nodeTexture].SetValue(
                                    Screen.LoadOrGetContent<Texture2D>("Textures/ModelTextures/SmartphoneApple"));
                            }
                            else if (mOperatingSystem == OsType.Linux)
                            {
                                effect.Parameters[nodeTexture].SetValue(
                                    Screen.LoadOrGetContent<Texture2D>("Textures/ModelTextures/SmartphoneLinux"));
                            }
                            else
                            {
                                effect.Parameters[nodeTexture].SetValue(
                                    Screen.LoadOrGetContent<Texture2D>("Textures/ModelTextures/SmartphoneWindows"));
                            }
                            effect.Parameters[colorRegionTexture].SetValue(
                                Screen.LoadOrGetContent<Texture2D>("Textures/ModelTextures/SmartphoneColorRegion"));
                        }

                        if (mNodeType == NodeType.Server)
                        {
                            if (mOperatingSystem == OsType.Apple)
                            {
                                effect.Parameters[nodeTexture].SetValue(
                                    Screen.LoadOrGetContent<Texture2D>("Textures/ModelTextures/ServerApple"));
                            }
                            else if (mOperatingSystem == OsType.Linux)
                            {
                                effect.Parameters[nodeTexture].SetValue(
                                    Screen.LoadOrGetContent<Texture2D>("Textures/ModelTextures/ServerLinux"));
                            }
                            else
                            {
                                effect.Parameters[nodeTexture].SetValue(
                                    Screen.LoadOrGetContent<Texture2D>("Textures/ModelTextures/ServerWindows"));
                            }

                            effect.Parameters[colorRegionTexture].SetValue(
                                Screen.LoadOrGetContent<Texture2D>("Textures/ModelTextures/ServerColorRegion"));
                        }

                        Vector4 c = color.ToVector4();
                        effect.Parameters["PlayerColor"].SetValue(c);
                        // World matrix: bone transform, then the node's scale, then a move to (X,
                        // 0, Y).
                        effect.Parameters["World"]
                            .SetValue(
                                mTransforms[mesh.ParentBone.Index] * mModelScale
                                * Matrix.CreateTranslation(new Vector3(Position.X, 0, Position.Y)));
                        effect.Parameters["View"].SetValue(GameScreen.Camera.ViewMatrix);
                        effect.Parameters["Projection"].SetValue(GameScreen.Camera.ProjectionMatrix);
                    }
                }

                mesh.Draw();
            }
        }

        /// <summary>
        /// Detaches the name renderer; until then the texture renderer keeps calling RenderNodeName
        /// for this node.
        /// </summary>
        public void UnloadContent()
        {
            Hackwork.TextureRenderer.RemoveRenderer(RenderNodeName);
        }

        /// <summary>
        /// Runs through the texture renderer. It rebuilds only when the name changed, no target
        /// exists yet, or the device lost its content. An empty name leaves the quad without a
        /// texture, and Draw then skips it.
        /// </summary>
        private void RenderNodeName()
        {
            // Need to regenerate node name stuff?
            if (!mNodeNameChanged && mRenderTarget != null && !mRenderTarget.IsContentLost)
            {
                return;
            }

            if (string.IsNullOrEmpty(mNodeName))
            {
                return;
            }

            SpriteFont font = GameScreen.LoadOrGetContent<SpriteFont>("Fonts/JuraBig");
            Vector2 nameLength = font.MeasureString(mNodeName);
            // A new target is made on every regeneration, so the old one is disposed first.
            if (mRenderTarget != null)
                mRenderTarget.Dispose();
            // Width is capped at 2048: a name measuring 3000 pixels gets a 2048-wide target and
            // the text past that is cut off.
            mRenderTarget = new RenderTarget2D(
                Hackwork.GraphicsDevice,
                (int)nameLength.X > 2048 ? 2048 : (int)nameLength.X,
                (int)nameLength.Y,
                false,
                Hackwork.GraphicsDevice.DisplayMode.Format,
                DepthFormat.Depth24,
                0,
                RenderTargetUsage.DiscardContents);
            Hackwork.GraphicsDevice.SetRenderTarget(mRenderTarget);
            Hackwork.GraphicsDevice.Clear(Color.Transparent);

            SpriteBatch sb = new SpriteBatch(Hackwork.GraphicsDevice);
            sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            sb.DrawString(font, mNodeName, new Vector2(0, 0), Color.White);
            sb.End();

            // Switches back to the back buffer before the target is used as the quad's texture.
            Hackwork.GraphicsDevice.SetRenderTarget(null);

            sb.Dispose();

            mNodeNameChanged = false;

            // The label lies at height 0.1 and is pushed along map Y by a per-type distance. Its
            // world size is its pixel size divided by 20, so 200 by 40 pixels becomes 10 by 2.
            Vector3 origin = new Vector3(mPosition.X, 0.1f, mPosition.Y);
            if (mNodeType == NodeType.Desktop)
            {
                origin.Z += 17;
            }
            else if (mNodeType == NodeType.Server)
            {
                origin.Z += 8;
            }
            else if (mNodeType == NodeType.Laptop)
            {
                origin.Z += 14;
            }
            else if (mNodeType == NodeType.Smartphone)
            {
                origin.Z += 5;
            }

            mNodeNameQuad.Origin = origin;
            mNodeNameQuad.Width = nameLength.X / 20;
            mNodeNameQuad.Height = nameLength.Y / 20;
            mNodeNameQuad.Texture = mRenderTarget;
        }

        /// <summary>
        /// Takes the untransformed box cached for "Models/" plus the lower-case type name, then
        /// scales and moves only its corners. That holds because mModelScale is uniform and there
        /// is no rotation.
        /// </summary>
        private void LoadBoundingBox()
        {
            Matrix trans = Matrix.CreateTranslation(new Vector3(mPosition.X, 0, mPosition.Y));
            string key = "Models/" + mNodeType.ToString().ToLower();
            mBoundingBox = GameScreen.LoadOrGetBoundingBox(key);

            mBoundingBox.Min = Vector3.Transform(mBoundingBox.Min, mModelScale * trans);
            mBoundingBox.Max = Vector3.Transform(mBoundingBox.Max, mModelScale * trans);
        }

        /// <summary>
        /// Needs Init first, since it sets the selection quad's texture. Picks the model scale (3
        /// for desktops, 4 for the other three types), loads the model, swaps every mesh part to
        /// the node colour effect, then builds the picking box and bone transforms.
        /// </summary>
        public override void LoadContent()
        {
            mSelectionQuad.Texture = Screen.LoadOrGetContent<Texture2D>("Textures/NodeSelection");
                
            mModelScale = Matrix.CreateScale(1);
            if (mNodeType == NodeType.Laptop)
            {
                mModelScale = Matrix.CreateScale(4);
            }
            else if (mNodeType == NodeType.Desktop)
            {
                mModelScale = Matrix.CreateScale(3);
            }
            else if (mNodeType == NodeType.Smartphone)
            {
                mModelScale = Matrix.CreateScale(4);
            }
            else if (mNodeType == NodeType.Server)
            {
                mModelScale = Matrix.CreateScale(4);
            }

            string key = "Models/" + mNodeType.ToString().ToLower();
            mModel = Screen.LoadOrGetContent<Model>(key);
            mEffect = Screen.LoadOrGetContent<Effect>("Effects/NodeColor");

            // set the model's effect to the node color effect
            foreach (ModelMesh mesh in mModel.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    meshPart.Effect = mEffect;
                }
            }

            LoadBoundingBox();

            // Create an array of transforms for each bone
            mTransforms = new Matrix[mModel.Bones.Count];
            // Copy bone transforms into the array
            mModel.CopyAbsoluteBoneTransformsTo(mTransforms);
        }

        /// <summary>
        /// Updates the units, then runs the production timer. A smartphone with 400 CPU regenerates
        /// every 4600 ms and a 4500 server every 500 ms; the reset to 0 drops any overshoot. While
        /// the node is selected it rebuilds the tooltip each frame; once deselected it drops the
        /// sliders.
        /// </summary>
        public override void Update()
        {
            mVirusCollection.Update();

            mAccumulatedTime += GameScreen.PassedTime.TotalMilliseconds;
            if (mAccumulatedTime > (5000 - CpuPerformance))
            {
                Regenerate();
                mAccumulatedTime = 0;
            }

            if (sSelectedNodes.Contains(this))
            {
                var ttView = new FreeLayout(Hackwork, GameScreen);
                ttView.AddElement(mTooltipLabel);
                mTooltipLabel.Scale = 1f;
                // CPU is shown as the value divided by 1000 to three decimals, so 2800 reads
                // "2.800".
                mTooltipLabel.Text = "Hostname: " + mNodeName + "\nCPU Performance: "
                    + (CpuPerformance / 1000f).ToString("0.000") + "Mhz";

                // set the number of selected viruses in dependence of the values of the sliders
                if (mOwner == 0)
                {
                    // Sliders with a range of 100 are created on the first selected frame and
                    // reused until deselection.
                    if (mSlLinux == null)
                    {
                        Vector2 slDimension = new Vector2(100, 20);
                        mSlLinux = new Slider(Hackwork, GameScreen, 100) { Dimension = slDimension };
                        mSlWin = new Slider(Hackwork, GameScreen, 100) { Dimension = slDimension };
                        mSlMac = new Slider(Hackwork, GameScreen, 100) { Dimension = slDimension };
                    }

                    // neccessary für scrollen der node auswahl
                    int linuxCount = mVirusCollection.VirusCount(OsType.Linux);
                    int windowsCount = mVirusCollection.VirusCount(OsType.Windows);
                    int appleCount = mVirusCollection.VirusCount(OsType.Apple);

                    // A count of at least 1 keeps the division below from dividing by zero.
                    if (linuxCount <= 0)
                    {
                        linuxCount = 1;
                    }

                    if (windowsCount <= 0)
                    {
                        windowsCount = 1;
                    }

                    if (appleCount <= 0)
                    {
                        appleCount = 1;
                    }
                    
                    // Integer step per scroll: 3 units give 33, while more than 100 units give 0.
                    mSlLinux.ActivateScrolling(100 / linuxCount);
                    mSlWin.ActivateScrolling(100 / windowsCount);
                    mSlMac.ActivateScrolling(100 / appleCount);

                    // Slider value becomes a unit count with integer math: 50 × 7 / 100 = 3. This
                    // runs every frame, so the sliders decide the selection while they exist.
                    mSelectedViruses[OsType.Linux] = mSlLinux.Value * mVirusCollection.VirusCount(OsType.Linux) / 100;
                    mSelectedViruses[OsType.Windows] = mSlWin.Value * mVirusCollection.VirusCount(OsType.Windows) / 100;
                    mSelectedViruses[OsType.Apple] = mSlMac.Value * mVirusCollection.VirusCount(OsType.Apple) / 100;

                    mTooltipLabel.Text += "\nProductivity: " + AlreadyProduced + "/" + MaxProduction + "\nLinux: (" + mSelectedViruses[OsType.Linux] + ")\nWindows: ("
                        + mSelectedViruses[OsType.Windows] + ")\nApple: (" + mSelectedViruses[OsType.Apple] + ")";

                    // The sliders sit 130 pixels right of the label, stacked over its bottom three
                    // slider heights.
                    mSlLinux.Position = new Vector2(
                        mTooltipLabel.Position.X + 130, mTooltipLabel.Position.Y + mTooltipLabel.Dimension.Y
                        - (mSlLinux.Dimension.Y * 3));
                    mSlWin.Position = new Vector2(
                        mTooltipLabel.Position.X + 130,
                        mSlLinux.Position.Y + mSlLinux.Dimension.Y);
                    mSlMac.Position = new Vector2(
                        mTooltipLabel.Position.X + 130,
                        mSlWin.Position.Y + mSlWin.Dimension.Y);
                    ttView.AddElement(mSlLinux);
                    ttView.AddElement(mSlMac);
                    ttView.AddElement(mSlWin);
                    // The tooltip blocks mouse input while sliders are shown; the flag is cleared
                    // when the sliders are dropped.
                    mNodeTooltip.BlockMouse = true;
                }
                else
                {
                    mTooltipLabel.Text += "\nConnectivity: " + mConnectivity;
                }

                mNodeTooltip.Label = ttView;
                mNodeTooltip.Dimension = ttView.Dimension + new Vector2(40, 40);
            }
            else
            {
                // Dropping the sliders makes SelectVirusPercentage skip syncing them until the
                // node is selected again.
                if (mSlLinux != null)
                {
                    mSlLinux.UnloadContent();
                    mSlWin.UnloadContent();
                    mSlMac.UnloadContent();
                    mSlLinux = null;
                    mSlWin = null;
                    mSlMac = null;
                    mNodeTooltip.BlockMouse = false;
                }
            }
        }

        /// <summary>
        /// Orders by X, then Y: (3, 5) before (3, 7) gives -1, and equal positions give 0. A null
        /// rhs throws NullReferenceException.
        /// </summary>
        public int CompareTo(Node rhs)
        {
            if (Position.X < rhs.Position.X)
            {
                return -1;
            }

            if (Position.X.Equals(rhs.Position.X))
            {
                if (Position.Y < rhs.Position.Y)
                {
                    return -1;
                }

                if (Position.Y.Equals(rhs.Position.Y))
                {
                    return 0;
                }
            }

            return 1;
        }

        /// <summary>
        /// The minimap case tests the cursor against the same 30-pixel rectangle Draw uses;
        /// otherwise the camera's mouse ray must intersect the bounding box.
        /// </summary>
        private bool HitByMouseRay()
        {
            if (GameScreen.Camera.MiniMap)
            {
                Vector2 screenpos = GameScreen.Camera.SpaceToScreenCoords(new Vector3(Position.X, 0, Position.Y));
                Vector2 dimensions = new Vector2(30, 30);
                Rectangle rect = new Rectangle(
                    (int)(screenpos.X - dimensions.X / 2),
                    (int)(screenpos.Y - dimensions.Y / 2),
                    (int)dimensions.X,
                    (int)dimensions.Y);
                MouseState mouseState = Mouse.GetState();
                return rect.Contains(mouseState.X, Mouse.GetState().Y);
            }

            return mBoundingBox.Intersects(GameScreen.Camera.MouseRay) != null;
        }

        /// <summary>
        /// Rebuilds state that serialization drops. Setting mNodeNameChanged forces a new name
        /// texture, LoadContent reloads the model, effect and transforms, and the name renderer is
        /// registered again. Sliders are restored only if they existed when saved.
        /// </summary>
        public override void Unserialized(Hackwork h)
        {
            base.Unserialized(h);
            mNodeNameChanged = true;
            mNodeNameQuad.Unserialized(h);
            mNodeTooltip.Unserialized(h);
            mSelectionQuad.Unserialized(h);
            LoadContent();
            foreach (var o in Viruses)
            {
                foreach (var v in o.Value)
                {
                    v.Unserialized(h);
                }
            }

            mVirusCollection.Unserialized(h);
            Hackwork.TextureRenderer.AddRenderer(RenderNodeName);
            if (mSlLinux != null)
            {
                mSlLinux.Unserialized(Hackwork);
            }
            if (mSlWin != null)
            {
                mSlWin.Unserialized(Hackwork);
            }
            if (mSlMac != null)
            {
                mSlMac.Unserialized(Hackwork);
            }
            mTooltipLabel.Unserialized(Hackwork);
        }

        /// <summary>
        /// Clears the node list only; tooltips already in GameScreen.ToolTips stay.
        /// </summary>
        public static void DeselectNodes()
        {
            sSelectedNodes.Clear();
        }

        /// <summary>
        /// Returns false when the cursor misses this node or the event is not one of the three
        /// handled.
        /// </summary>
        public bool ReceiveMouseEvent(MouseEvent e, MouseState s)
        {
            if (!HitByMouseRay())
            {
                return false;
            }

            if (e == MouseEvent.MouseSingleClickLeft)
            {
                ClickL();
                return true;
            }

            if (e == MouseEvent.MouseSingleClickRight)
            {
                ClickR();
                return true;
            }

            if (e == MouseEvent.MouseHoldLeft)
            {
                HoldL();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Measured from the node's ground point at height 0.
        /// </summary>
        public float DistanceFromCamera()
        {
            return Vector3.Distance(new Vector3(Position.X, 0, Position.Y), GameScreen.Camera.Position);
        }

        /// <summary>
        /// Every node gets this call, so the shared shift flag is switched on a press edge and off
        /// a release edge. For each selected node, keys 1 to 4 select 25, 50, 75 or 100% of its
        /// units, reacting only on the frame a key goes down.
        /// </summary>
        public void ReceiveKeyboardInput()
        {
            if (!sMultiple)
            {
                if (Screen.InputManager.IsKeyPressed(Keys.LeftShift))
                {
                    sMultiple = true;
                }
            }
            else
            {
                if (Screen.InputManager.IsKeyReleased(Keys.LeftShift))
                {
                    sMultiple = false;
                }
            }

            if (sSelectedNodes.Contains(this))
            {
                KeyboardState curKeyboardState = Keyboard.GetState();

                if (curKeyboardState.IsKeyDown(Keys.D1))
                {
                    KeyboardState lastKeyboardState = Screen.InputManager.LastKeyboardState;
                    if (!lastKeyboardState.IsKeyDown(Keys.D1))
                    {
                        SelectVirusPercentage(0.25f);
                    }
                }

                if (curKeyboardState.IsKeyDown(Keys.D2))
                {
                    KeyboardState lastKeyboardState = Screen.InputManager.LastKeyboardState;
                    if (!lastKeyboardState.IsKeyDown(Keys.D2))
                    {
                        SelectVirusPercentage(0.5f);
                    }
                }

                if (curKeyboardState.IsKeyDown(Keys.D3))
                {
                    KeyboardState lastKeyboardState = Screen.InputManager.LastKeyboardState;
                    if (!lastKeyboardState.IsKeyDown(Keys.D3))
                    {
                        SelectVirusPercentage(0.75f);
                    }
                }

                if (curKeyboardState.IsKeyDown(Keys.D4))
                {
                    KeyboardState lastKeyboardState = Screen.InputManager.LastKeyboardState;
                    if (!lastKeyboardState.IsKeyDown(Keys.D4))
                    {
                        SelectVirusPercentage(1f);
                    }
                }
            }
        }
    }
}
