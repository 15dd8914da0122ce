/*
 * Runs the main play screen in either tutorial mode (driven by campaign logic) or skirmish mode
 * (against AIs). The constructors only record settings. The heavy setup in
 * LoadContentAfterFirstDraw runs from Update once the first Draw has shown a loading screen, so
 * mDrawRound gates both Update and Draw. Each later Update animates achievement pop-ups one at a
 * time, updates entities, the status bar, skills, AIs and campaign logic, checks for a win or loss
 * and lays out tooltips, with the pathfinder switched off meanwhile. Save and Read store the whole
 * screen with BinaryFormatter, and Unserialized relinks the restored objects and rejects saves
 * written by another game version.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using Hackwork.GameObjects;
using Hackwork.GuiElements;
using Wintellect.PowerCollections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Hackwork.Screens
{
    [Serializable()]
    public class GameScreen : Screen, IKeyboardReceiver, IMouseReceiver
    {
        /// <summary>
        /// Holds the game version stamped at construction. Unserialized compares it with the
        /// running version to reject incompatible saves.
        /// </summary>
        private string mGameScreenVersion;

        private Camera mCamera;
        private CubicleGraph mGraph;
        private List<Entity> mEntities;
        private List<SpecialSkill> mSkills;
        private NodeNameGenerator mNodeNameGenerator;
        private StatusBar mStatusBar;
        private GameStats mGameStats;
        private List<Node> mPlayerBases;
        /// <summary>
        /// Counts completed Draw calls. A value of 0 means the next Draw shows the loading screen,
        /// and Update does no game logic until the value reaches 2.
        /// </summary>
        private ulong mDrawRound;
        private bool mLoadContentCalled;
        private List<Ai> mAis;
        private List<Color> mPlayerColors;
        private float mMapSize;
        private ImageBox mSkillGetImage;
        /// <summary>
        /// Only the tutorial constructor assigns this, so it is null in skirmish mode and every use
        /// is guarded by the mode or a null check.
        /// </summary>
        private readonly CampaignLogicProvider mCampaignLogic;
        /// <summary>
        /// Caches bounding boxes by asset name. The dictionary is created in
        /// LoadContentAfterFirstDraw, so LoadOrGetBoundingBox needs that setup to have run first.
        /// </summary>
        private Dictionary<string, BoundingBox> mBoundingBoxes;
        public List<ToolTip> ToolTips { get; private set; }
        /// <summary>
        /// Queues pending achievement pop-ups with their animation state. Only the first entry is
        /// animated, updated and drawn.
        /// </summary>
        private List<Pair<ToolTip, int>> Achievements { get; set; }

        public PathFinder PathFinder { get; private set; }

        public bool NodeGivesSpecialSkillsEnabled { get; set; }

        public enum GameMode
        {
            Tutorial,
            Skirmish
        }
        public GameMode Mode { get; private set; }

        public List<Ai> Ais
        {
            get { return mAis; }
        }

        /// <summary>
        /// Base 0 belongs to player 0, the human, because the setup loop creates bases in player
        /// order.
        /// </summary>
        public Vector2 PlayerBasePosition
        {
            get { return mPlayerBases[0].Position; }
        }
        public List<Node> PlayerBases
        {
            get { return mPlayerBases; }
        }

        public List<SpecialSkill> Skills
        {
            get { return mSkills; }
        }

        public NodeNameGenerator NodeNameGenerator
        {
            get { return mNodeNameGenerator; }
        }

        /// <summary>
        /// Sets up tutorial mode: no AIs, one color for player 0, and mMapSize left at 0. The
        /// single base therefore ends up at the origin.
        /// </summary>
        public GameScreen(Hackwork h, int level, CampaignLang campaignLanguage)
            : base(h)
        {
            NodeGivesSpecialSkillsEnabled = true;
            Mode = GameMode.Tutorial;
            mCampaignLogic = new CampaignLogicProvider(h, this, level, campaignLanguage);
            mAis = new List<Ai>();
            mPlayerColors = new List<Color>();
            mPlayerColors.Add(Color.Blue);
            ToolTips = new List<ToolTip>();
            Achievements = new List<Pair<ToolTip, int>>();
            mGameScreenVersion = Hackwork.GameVersion;
        }

        public GameScreen(Hackwork h, List<AiLevel> ais, List<Color> playerColors, float mapSize)
            : base(h)
        {
            NodeGivesSpecialSkillsEnabled = true;
            Mode = GameMode.Skirmish;
            mAis = new List<Ai>();
            for (int i = 0; i < ais.Count; i++)
            {
                // AIs are numbered from 1 because player 0 is the human.
                mAis.Add(new Ai(this, ais[i], i + 1));
            }
            mMapSize = mapSize;
            mPlayerColors = playerColors;
            ToolTips = new List<ToolTip>();
            Achievements = new List<Pair<ToolTip, int>>();
            mGameScreenVersion = Hackwork.GameVersion;
        }

        /// <summary>
        /// Builds an axis-aligned box around every vertex of the model, transformed by each mesh's
        /// parent bone. The box is computed once per name and then served from the cache.
        /// </summary>
        public BoundingBox LoadOrGetBoundingBox(string name)
        {
            if (!mBoundingBoxes.ContainsKey(name))
            {
                var model = LoadOrGetContent<Model>(name);
                // Starts from opposite extremes so the first vertex replaces them. A model without
                // vertices keeps these extremes.
                Vector3 modelMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 modelMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

                foreach (ModelMesh mesh in model.Meshes)
                {
                    Vector3 meshMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                    Vector3 meshMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

                    foreach (ModelMeshPart part in mesh.MeshParts)
                    {
                        int stride = part.VertexBuffer.VertexDeclaration.VertexStride;

                        // Counts 4-byte floats rather than vertices. For example, 100 vertices
                        // with a 32-byte stride give 800 floats, read in steps of 8.
                        int vertexDataSize = part.NumVertices * stride / 4;
                        float[] vertexData = new float[vertexDataSize];
                        // The start offset is in bytes, so the part's vertex offset is scaled by
                        // the stride.
                        part.VertexBuffer.GetData(part.VertexOffset * stride, vertexData, 0, vertexDataSize, 4);
                        for (int i = 0; i < vertexDataSize; i += stride / 4)
                        {
                            // Takes the first three floats of each vertex as its position.
                            Vector3 p = Vector3.Transform(new Vector3(vertexData[i], vertexData[i + 1], vertexData[i + 2]), mesh.ParentBone.Transform);
                            meshMin = Vector3.Min(meshMin, p);
                            meshMax = Vector3.Max(meshMax, p);
                        }
                    }

                    modelMin = Vector3.Min(modelMin, meshMin);
                    modelMax = Vector3.Max(modelMax, meshMax);
                }
                mBoundingBoxes.Add(name, new BoundingBox(modelMin, modelMax));
            }
            return mBoundingBoxes[name];
        }

        public List<Entity> Entities
        {
            get { return mEntities; }
        }

        public CubicleGraph Graph
        {
            get { return mGraph; }
        }

        public Camera Camera
        {
            get { return mCamera; }
        }

        /// <summary>
        /// Indexes the color list by player number, where 0 is the human and the AIs follow.
        /// </summary>
        public Color GetPlayerColor(int owner)
        {
            return mPlayerColors[owner];
        }

        public List<Color> PlayerColors
        { 
            get { return mPlayerColors; }
        }

        public GameStats Gamestats
        {
            get { return mGameStats; }
        }

        /// <summary>
        /// Merges skills by runtime type. If a skill of the same type exists, its Amount rises by
        /// one and the passed instance is discarded; otherwise the instance is added as it is.
        /// </summary>
        public void AddSkill(SpecialSkill s, bool playAnimation = false)
        {
            bool found = false;
            foreach (SpecialSkill t in mSkills)
            {
                if (s.GetType() == t.GetType())
                {
                    t.Amount += 1;
                    found = true;
                }
            }
            if (!found)
            {
                mSkills.Add(s);
            }

            if (playAnimation)
            {
                // The animation shrinks a half-transparent 300x300 image to 50x50 while moving it
                // to the skill's slot in the status bar. It therefore needs mStatusBar, which is
                // set during the delayed load.
                mSkillGetImage = new ImageBox(Hackwork, this, s.Image);
                mSkillGetImage.Dimension = new Vector2(300, 300);
                mSkillGetImage.Center();
                mSkillGetImage.Alpha = 0.5f;
                mSkillGetImage.AddAnimation(mSkillGetImage.Position, mStatusBar.GetSkillPosition(s), mSkillGetImage.Dimension, new Vector2(50, 50), 1000);
            }
        }

        public void AchievementReached(Achievement a)
        {
            // An achievement already recorded is ignored, so each one pops up only once.
            if (mGameStats.AchievementsDone.Contains(a))
            {
                return;
            }

            mGameStats.AchievementsDone.Add(a);
            ToolTip tooltip = GameStats.CreateAchievementToolTip(a, Hackwork, this);
            tooltip.MoveToBottomCenter();
            // Pushes the new tooltip far below the screen so it stays out of view until Update
            // brings it in.
            tooltip.Position = tooltip.Position + new Vector2(0, 10000);
            Achievements.Add(new Pair<ToolTip, int>(tooltip, 0));// state is 0: hidden, 1: in, 2: idle, 3: out
        }

        public void RemoveSkill(SpecialSkill s)
        {
        }

        /// <summary>
        /// Warms the content cache with the screen's sounds, textures and models. It runs both on
        /// first load and after a save is restored.
        /// </summary>
        private void PreloadAssets()
        {
           Hackwork.SoundManager.PreloadSoundAsset("SoundEffects/DesktopSound");
           Hackwork.SoundManager.PreloadSoundAsset("SoundEffects/ErrorSound");
           Hackwork.SoundManager.PreloadSoundAsset("SoundEffects/Explosion");
           Hackwork.SoundManager.PreloadSoundAsset("SoundEffects/LaptopSound");
           Hackwork.SoundManager.PreloadSoundAsset("SoundEffects/ScanSound");
           Hackwork.SoundManager.PreloadSoundAsset("SoundEffects/ServerSound");
           Hackwork.SoundManager.PreloadSoundAsset("SoundEffects/SmartphoneSound");
           Hackwork.SoundManager.PreloadSoundAsset("SoundEffects/VirusBoosterSound");
           Hackwork.SoundManager.PreloadSoundAsset("SoundEffects/ZeroDayExploitSound");

           LoadOrGetContent<Texture2D>("Textures/GameBackground");
           LoadOrGetContent<Texture2D>("Textures/PauseButton");
           LoadOrGetContent<Texture2D>("Textures/PauseButtonHovered");
           LoadOrGetContent<Texture2D>("Textures/VirusBooster");
           LoadOrGetContent<Texture2D>("Textures/Scan");
           LoadOrGetContent<Texture2D>("Textures/ZeroDayExploit");
           LoadOrGetContent<Texture2D>("Textures/StatusBar");
           LoadOrGetContent<Texture2D>("Textures/Balken");
           LoadOrGetContent<Texture2D>("Textures/destkopicon");
           LoadOrGetContent<Texture2D>("Textures/laptopicon");
           LoadOrGetContent<Texture2D>("Textures/smartphoneicon");
           LoadOrGetContent<Texture2D>("Textures/ProgressBar");
           LoadOrGetContent<Texture2D>("Textures/Slider");
           LoadOrGetContent<Texture2D>("Textures/ToolTipCornerLeft");
           LoadOrGetContent<Texture2D>("Textures/ToolTipCornerRight");
           LoadOrGetContent<Texture2D>("Textures/ToolTipLineTop");
           LoadOrGetContent<Texture2D>("Textures/ToolTipLineLeft");
           LoadOrGetContent<Texture2D>("Textures/Virus");
           LoadOrGetContent<Texture2D>("Textures/Virus_apple");
           LoadOrGetContent<Texture2D>("Textures/Virus_win");
           LoadOrGetContent<Texture2D>("Textures/VirusExplosion");

           LoadOrGetContent<Model>("Models/desktop");
           LoadOrGetContent<Model>("Models/laptop");
           LoadOrGetContent<Model>("Models/server");
           LoadOrGetContent<Model>("Models/smartphone");
           LoadOrGetContent<Model>("Models/virus_win");
           LoadOrGetContent<Model>("Models/virus_linux");
           LoadOrGetContent<Model>("Models/virus_apple");
        }

        /// <summary>
        /// The order of these steps matters. Stats are read before they are reset for this game,
        /// the graph exists before bases are added to it, the camera aims at base 0 only after the
        /// bases exist, and the input receivers are registered last.
        /// </summary>
        private void LoadContentAfterFirstDraw()
        {
            PreloadAssets();

            if (Hackwork.BenchmarkMode)
            {
                // Benchmark mode always passes true, whatever the privacy setting says.
                mNodeNameGenerator = new NodeNameGenerator(true);
            }
            else
            {
                mNodeNameGenerator = new NodeNameGenerator(Hackwork.GameSettings.mPrivacyMode);
            }
            PathFinder = new PathFinder(this);
            mBoundingBoxes = new Dictionary<string, BoundingBox>();
            mGameStats = GameStats.Read(this, GameStats.GetDefaultPath());

            mGraph = new CubicleGraph(Hackwork, this);

            mEntities = new List<Entity>();

            mSkills = new List<SpecialSkill>();

            mCamera = new Camera(Hackwork, this);

            mPlayerBases = new List<Node>();
            // Reserves one stats slot per player: the human plus each AI.
            mGameStats.ResetSingleGameStats(1 + mAis.Count);

            // Spaces the bases evenly on a circle of radius mMapSize, starting at a random slot.
            // With 2 AIs the step is 120 degrees, and startSlot 2 places player 0 at 240, player 1
            // at 0 and player 2 at 120 degrees.
            int startSlot = new Random().Next(0, mAis.Count + 1);
            double angle = 2 * Math.PI / (mAis.Count + 1);
            for (int i = 0; i < mAis.Count + 1; i++)
            {
                int slot = (i + startSlot) % (mAis.Count + 1);
                Vector2 direction = Vector2.Normalize(new Vector2((float)Math.Cos(angle * slot), (float)Math.Sin(angle * slot)));
                direction = direction * mMapSize;
                mPlayerBases.Add(mGraph.AddInitialNode(i, direction));
            }
            for (int i = 0; i < mAis.Count; i++)
            {
                // Every AI receives the same list object, so they all see later ownership changes
                // to the same bases.
                mAis[i].PlayerBases = mPlayerBases;
            }
            mCamera.SetLookPointInYPlane(PlayerBasePosition);

            mEntities.Add(mGraph);

            foreach (Entity e in mEntities)
            {
                e.LoadContent();
            }
            mSkills.Add(new ScanSkill(Hackwork, this));
            mSkills.Add(new ZeroDayExploitSkill(Hackwork, this));
            mSkills.Add(new VirusBoosterSkill(Hackwork, this));
            // The three built-in skills start at zero. Because AddSkill matches by type, later
            // gains raise these amounts instead of adding new entries.
            mSkills[0].Amount = 0;
            mSkills[1].Amount = 0;
            mSkills[2].Amount = 0;

            mStatusBar = new StatusBar(Hackwork, this, 
                Vector2.Zero, new Vector2(1024, 64), "Textures/StatusBar", false);

            if (Mode == GameMode.Tutorial)
            {
                mCampaignLogic.LoadContent();
            }

            InputManager.AddKeyboardReceiver(this, InputManager.Priority.PriorityLow);
            InputManager.AddMouseReceiver(this, InputManager.Priority.PriorityAlmostHigh);
        }

        public override void LoadContent()
        {
            // do nothing
        }

        public override void Update(bool coveredByOtherScreen)
        {
            // Draw 1 shows the loading screen, this Update then loads, and Draw 2 is the first
            // full draw. Only the Update after that runs game logic.
            if (!mLoadContentCalled && mDrawRound >= 1)
            {
                // we want to call LoadContentAfterFirstDraw() after the first Draw call.
                // this way we get a nicer transition where we first see the background image.
                LoadContentAfterFirstDraw();
                mLoadContentCalled = true;
                return;
            }
            if (mDrawRound <= 1)
            {
                return;
            }

            if (Achievements.Count > 0)
            {
                Pair<ToolTip, int> popup = Achievements[0];
                // Moves the pop-up from just below the screen up to bottom center over 1000.
                if (popup.Second == 0)
                {
                    popup.First.MoveToBottomCenter();
                    Vector2 oldPos = popup.First.Position;
                    popup.First.Position = popup.First.Position + new Vector2(0, popup.First.Dimension.Y);
                    popup.First.AddAnimation(popup.First.Position, oldPos, popup.First.Dimension, popup.First.Dimension, 1000);
                    Achievements[0] = new Pair<ToolTip, int>(popup.First, 1);
                }
                else if (popup.Second == 1)
                {
                    if (!popup.First.IsAnimationActive())
                    {
                        // Animates from a position to the same position, which serves as a
                        // 10000-long idle period with no movement.
                        popup.First.AddAnimation(popup.First.Position, popup.First.Position, popup.First.Dimension, popup.First.Dimension, 10000);
                        Achievements[0] = new Pair<ToolTip, int>(popup.First, 2);
                    }
                }
                else if (popup.Second == 2)
                {
                    if (!popup.First.IsAnimationActive())
                    {
                        // Slides the pop-up down by its own height, out of view.
                        Vector2 newPos = popup.First.Position + new Vector2(0, popup.First.Dimension.Y);
                        popup.First.AddAnimation(popup.First.Position, newPos, popup.First.Dimension, popup.First.Dimension, 1000);
                        Achievements[0] = new Pair<ToolTip, int>(popup.First, 3);
                    }
                }
                else if (popup.Second == 3)
                {
                    if (!popup.First.IsAnimationActive())
                    {
                        // Unloads and drops the finished pop-up, so the next queued one starts on
                        // a later Update.
                        Achievements[0].First.UnloadContent();
                        Achievements.RemoveAt(0);
                    }
                }
                if (Achievements.Count > 0)
                {
                    Achievements[0].First.Update();
                }
            }

            // The pathfinder stays off while this Update runs and is switched back on at every
            // exit from here on.
            PathFinder.SetPathfinderState(false);

            base.Update(coveredByOtherScreen);

            if (coveredByOtherScreen)
            {
                PathFinder.SetPathfinderState(true);
                return;
            }

            // Played time only accumulates while no other screen covers this one.
            Gamestats.TimePlayed += PassedTime;
            Gamestats.TimePlayedTotal += PassedTime;

            // The slow-update flag comes from the base Update. It gates the camera, the AIs and
            // the campaign logic.
            if (SlowUpdateEvent)
            {
                mCamera.Update();
            }

            // camera zoom in screensaver mode
            if (Hackwork.BenchmarkMode)
            {
                if (SlowUpdateEvent)
                {
                    mCamera.Zoom(-30);
                    mCamera.RotateAroundLookPoint(MathHelper.ToRadians(1f));
                }
            }

            for (int i = 0; i < mEntities.Count; i++)
            {
                mEntities[i].Update();
            }

            mStatusBar.Update();

            for (int i = 0; i < mSkills.Count; i++)
            {
                mSkills[i].Update();
            }

            if (SlowUpdateEvent)
            {
                foreach (Ai a in mAis)
                {
                    a.Update();
                }
            }

            if (Mode == GameMode.Tutorial)
            {
                if (SlowUpdateEvent)
                {
                    mCampaignLogic.Update();
                }
            }

            // check Skirmish mode lose or win
            if (Mode == GameMode.Skirmish)
            {
                // In skirmish mode, the player wins when every base has owner 0. The player loses
                // when base 0 has any other owner, and that loss check is made first.
                bool eliminated = true;
                for (int i = 0; i < mPlayerBases.Count; i++)
                {
                    if (mPlayerBases[i].Owner != 0)
                    {
                        eliminated = false;
                    }
                }
                if (PlayerBases[0].Owner != 0)
                {
                    Hackwork.ScreenManager.AddScreen(new StatsScreen(Hackwork, this, false, mGameStats));
                }
                else if (eliminated)
                {
                    Hackwork.ScreenManager.AddScreen(new StatsScreen(Hackwork, this, true, mGameStats));
                }
            }
            else
            {
                if (mCampaignLogic.IsGoalAchieved)
                {
                    Hackwork.ScreenManager.AddScreen(new StatsScreen(Hackwork, this, true, mGameStats));
                }
                else if (mCampaignLogic.HasPlayerLost)
                {
                    Hackwork.ScreenManager.AddScreen(new StatsScreen(Hackwork, this, false, mGameStats));
                }
            }

            if (mSkillGetImage != null)
            {
                mSkillGetImage.Update();
                if (!mSkillGetImage.IsAnimationActive())
                {
                    mSkillGetImage = null;
                }
            }
            // Stacks tooltips down the left side from y = 50. On a 768-high viewport with 300-high
            // tooltips, two fit on the left, the third starts the right column at y = 50, the
            // fourth goes below it, and any further ones are parked off-screen.
            ToolTip lastToolTip = null;
            bool tooltipOrientationLeft = true;
            foreach (ToolTip t in ToolTips)
            {
                if (lastToolTip == null)
                {
                    t.Position = new Vector2(0, 50);
                    lastToolTip = t;
                }
                else
                {
                    t.Position = new Vector2(tooltipOrientationLeft ? 0 : (Hackwork.GraphicsDevice.Viewport.Width - t.Dimension.X), lastToolTip.Position.Y + lastToolTip.Dimension.Y);
                    if (lastToolTip.Position.Y + lastToolTip.Dimension.Y + t.Dimension.Y > Hackwork.GraphicsDevice.Viewport.Height)
                    {
                        if (tooltipOrientationLeft == false)
                        {
                            // Parked tooltips have negative coordinates, which Draw skips.
                            // lastToolTip is not advanced here, so every later tooltip is parked
                            // too.
                            t.Position = new Vector2(-1000, -1000); // nothing we can do anymore
                            continue;
                        }
                        else
                        {
                            t.Position = new Vector2(Hackwork.GraphicsDevice.Viewport.Width - t.Dimension.X, 50);
                            tooltipOrientationLeft = false;
                        }
                    }
                    lastToolTip = t;
                }
            }
            PathFinder.SetPathfinderState(true);
        }

        /// <summary>
        /// Drawing order sets the layering: entities at the bottom, then the status bar, skills,
        /// campaign, skill animation and tooltips, with the achievement pop-up on top.
        /// </summary>
        public override void Draw()
        {
            Hackwork.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            // On the first call nothing else exists yet, so only the loading screen is drawn.
            if (mDrawRound == 0)
            {
                DrawLoadingScreen();
                Hackwork.SpriteBatch.End();
                mDrawRound++;
                return;
            }
            foreach (Entity e in mEntities)
            {
                e.Draw();
            }

            mStatusBar.Draw();

            for (int i = 0; i < mSkills.Count; i++)
            {
                mSkills[i].Draw();
            }

            if (Mode == GameMode.Tutorial)
            {
                mCampaignLogic.Draw();
            }

            if (mSkillGetImage != null)
            {
                mSkillGetImage.Draw();
            }

            foreach (ToolTip t in ToolTips)
            {
                if (t.Position.X < 0 || t.Position.Y < 0)
                    continue;
                t.Draw();
            }

            if (Achievements.Count > 0)
            {
                Achievements[0].First.Draw();
            }

            Hackwork.SpriteBatch.End();
            mDrawRound++;
        }

        public override void UnloadContent()
        {
            // Persists the cumulative stats to the default path before the graph and pathfinder
            // are shut down.
            GameStats.Save(GameStats.GetDefaultPath(), mGameStats);

            Hackwork.IsMouseVisible = true;
            PathFinder.ExitPathFinder();
            mGraph.UnloadContent();
        }

        public void ReceiveKeyboardInput()
        {
            // Escape opens a pause screen over this one.
            if (InputManager.IsKeyPressedOnce(Keys.Escape))
            {
                Hackwork.ScreenManager.AddScreen(new PauseScreen(Hackwork, this));
            }
        }

        protected override bool Unserialized(Hackwork h)
        {
            base.Unserialized(h);
            // A save from another game version is refused, and Read then returns null.
            if (mGameScreenVersion == null || mGameScreenVersion != Hackwork.GameVersion)
                return false;

            try
            {
                // Relinks every restored object to the running game instance. A
                // NullReferenceException here marks the save as unloadable instead of propagating.
                mCamera.Unserialized(h);

                foreach (Entity e in Entities)
                {
                    e.Unserialized(h);
                }
                foreach (SpecialSkill s in mSkills)
                {
                    s.Unserialized(h);
                }
                mStatusBar.Unserialized(h);
                if (mSkillGetImage != null)
                {
                    mSkillGetImage.Unserialized(h);
                }
                for (int i = 0; i < mAis.Count; i++)
                {
                    mAis[i].Unserialized(h);
                }
                if (mCampaignLogic != null)
                {
                    mCampaignLogic.Unserialized(h);
                }

                PreloadAssets();

                PathFinder.Unserialized();

                foreach (ToolTip t in ToolTips)
                {
                    t.Unserialized(h);
                }
                foreach (Pair<ToolTip, int> t in Achievements)
                {
                    t.First.Unserialized(h);
                }
            }
            catch (NullReferenceException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null for any failure: a path with no directory part, any exception, or a save
        /// rejected by Unserialized. It uses the same surrogate selector as Save.
        /// </summary>
        public static GameScreen Read(string savegame, Hackwork h)
        {
            try
            {
                string root = Path.GetDirectoryName(savegame);
                if (root == null)
                    return null;
                Directory.CreateDirectory(root);
                GameScreen gs;
                using (FileStream streamread = File.Open(savegame, FileMode.Open, FileAccess.Read))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.SurrogateSelector = new SerializationSurrogates();
                    gs = (GameScreen)formatter.Deserialize(streamread);
                }
                if (!gs.Unserialized(h))
                    return null;
                return gs;
            }
            catch
            {
                return null;
            }
        }

        public static void Save(string savegame, GameScreen screen)
        {
            try
            {
                string root = Path.GetDirectoryName(savegame);
                if (root == null)
                    return;
                Directory.CreateDirectory(root);
                // Serializes fully into memory first, so a serialization error leaves the old file
                // untouched. IO errors are swallowed.
                MemoryStream streammemory = new MemoryStream();
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.SurrogateSelector = new SerializationSurrogates();
                formatter.Serialize(streammemory, screen);
                // The old save goes only once the new one is made.
                if (File.Exists(savegame))
                    File.Delete(savegame);
                using (FileStream streamwrite = new FileStream(savegame, FileMode.Create))
                {
                    byte[] data = streammemory.ToArray();
                    streamwrite.Write(data, 0, data.Length);
                }
            }
            catch (System.IO.IOException)
            {
                return;
            }
        }

        public bool ReceiveMouseEvent(MouseEvent e, MouseState s)
        {
            // A left click that reaches this screen clears the node selection and the tooltips,
            // and consumes the event.
            if (e == MouseEvent.MouseSingleClickLeft)
            {
                Node.DeselectNodes();
                ToolTips.Clear();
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
