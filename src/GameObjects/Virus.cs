/*
 * A player-owned unit that follows a route of points from the path finder, animating each leg as a
 * rolling motion, and attacks its destination node on arrival. Update first settles a pending
 * clash with other viruses, then either advances the running frame animation or starts the next
 * route leg, colouring the graph arc that leg uses. Draw hides units of owners other than 0 unless
 * ForceDraw is set or they head for, or defend against, something of owner 0. It renders a sprite
 * on the minimap and the 3D model otherwise. Textures and models are not serialized and are
 * reloaded by Unserialized.
 */
using System;
using System.Collections.Generic;
using Hackwork.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Hackwork.GameObjects
{
    [System.Serializable]
    public sealed class Virus : Entity, IMouseReceiver
    {
        /// <summary>
        /// Height of the virus above the ground plane; Position2D maps (x, y) to (x, YOffset, y).
        /// </summary>
        private const float YOffset = 1f;
        /// <summary>
        /// Animation time per unit of distance, so a larger value means slower movement; a distance
        /// of 4 gives 200.
        /// </summary>
        private const float VirusSpeed = 50f;
        [System.NonSerialized()]
        private Texture2D mVirusImage;
        [System.NonSerialized()]
        private Model mModel;
        /// <summary>
        /// Set by each Draw call and read by Die to decide whether the explosion plays.
        /// </summary>
        private bool IsCurrentlyVisible { get; set; }

        private List<Vector3> mVectorList;
        /// <summary>
        /// Index of the route entry where the next leg starts.
        /// </summary>
        private int mListCount;
        private Node mDestinationNode;

        /// <summary>
        /// Once the first of these comes within 2 units, all of them and this virus die together.
        /// </summary>
        private List<Virus> mAttackedViruses;

        private Frame mFrame;
        private FrameAnimation mFrameAnimation;

        public bool IsDead { get; private set; }

        private int mVirusOwner;
        private OsType mVirusType;
        private Node mParentNode;
        /// <summary>
        /// The setter clamps the value at 0. While it is positive, legs are timed by straight
        /// distance instead of route cost, and the drawn colour is doubled.
        /// </summary>
        private double mBoostTime;

        private GameScreen GameScreen
        {
            get { return (GameScreen)Screen; }
        }

        public Vector2 Position2D
        {
            get { return mFrame.Position2D; }
            set { mFrame.Translation = new Vector3(value.X, YOffset, value.Y); }
        }

        private Vector3 Position3D
        {
            get { return mFrame.Translation; }
        }

        public OsType VirusType
        {
            get { return mVirusType; }
        }

        public Node Destination
        {
            get { return mDestinationNode; }
            set { mDestinationNode = value; }
        }

        public int VirusOwner
        {
            get { return mVirusOwner; }
            set { mVirusOwner = value; }
        }

        public Node ParentNode
        {
            get { return mParentNode; }
            set { mParentNode = value; }
        }

        public double BoostTime
        {
            get { return mBoostTime; }
            set
            {
                mBoostTime = value;
                if (mBoostTime < 0)
                    mBoostTime = 0;
            }
        }

        public Virus DefendsAgainst
        {
            private get; set;
        }

        public bool ForceDraw
        {
            private get; set;
        }

        public List<Virus> AttackedViruses
        {
            get { return mAttackedViruses; }
            set { mAttackedViruses = value; }
        }

        private Virus(Hackwork h, Screens.Screen s)
            : base(h, s)
        {
            mFrame = Frame.Origin;
            mFrameAnimation = new FrameAnimation(Screen);
            mVectorList = new List<Vector3>();
            // Seeds the route with a single point, so no leg starts until MoveTo supplies a longer
            // list.
            mVectorList.Add(new Vector3(Position2D, 0.0f));
            mAttackedViruses = new List<Virus>();
            mVirusType = OsType.Windows;
            mDestinationNode = null;
            mVirusOwner = 0;
            mBoostTime = 0.0;
        }

        public Virus(Hackwork h, Screens.Screen s, Vector2 position, OsType virusType, Node parentNode)
            : this(h, s)
        {
            Position2D = position;
            mVirusType = virusType;
            mParentNode = parentNode;
        }

        public override void LoadContent()
        {
            switch (VirusType)
            {
                case OsType.Windows:
                    mVirusImage = Screen.LoadOrGetContent<Texture2D>("Textures/Virus_win");
                    mModel = Screen.LoadOrGetContent<Model>("Models/virus_win");
                    break;
                case OsType.Linux:
                    mVirusImage = Screen.LoadOrGetContent<Texture2D>("Textures/Virus");
                    mModel = Screen.LoadOrGetContent<Model>("Models/virus_linux");
                    break;
                case OsType.Apple:
                    mVirusImage = Screen.LoadOrGetContent<Texture2D>("Textures/Virus_apple");
                    mModel = Screen.LoadOrGetContent<Model>("Models/virus_apple");
                    break;
            }
        }
        public override void Update()
        {
            // Counts the boost down by the frame time; the setter stops it at 0.
            BoostTime = BoostTime - GameScreen.PassedTime.TotalMilliseconds;

            if (mAttackedViruses.Count > 0 && mAttackedViruses[0].HitTestWithVirus(Position2D))
            {
                foreach (Virus v in mAttackedViruses)
                {
                    v.Die();
                    GameScreen.Entities.Remove(v);
                }
                mAttackedViruses.Clear();
                Die(true);
                GameScreen.Entities.Remove(this);
                return;
            }

            // A running animation must finish before the next leg starts or the destination is
            // hit-tested.
            if (mFrameAnimation.IsActive())
            {
                mFrameAnimation.Update();
                mFrame = mFrameAnimation.CurrentFrame;
            }
            else if (mDestinationNode != null)
            {
                // Route entries are (x, y, cost of the leg that leaves this point). A leg needs
                // the current and the next entry.
                if (mVectorList != null && mVectorList.Count > mListCount + 1)
                {
                    Vector2 start = new Vector2(mVectorList[mListCount].X, mVectorList[mListCount].Y);
                    Vector2 end = new Vector2(mVectorList[mListCount+1].X, mVectorList[mListCount+1].Y);
                    // Colours the arc a leg uses once, at the moment the leg starts.
                    int arc = GameScreen.Graph.GetAdjacentArc(start, end);
                    GameScreen.Graph.IncreaseColorWithoutCost(arc, 1.0f);
                    if(BoostTime > 0.0)
                        RollTo(end, MoveTime(Vector2.Distance(start, end)));
                    else
                        RollTo(end, MoveTime(mVectorList[mListCount].Z));
                    // Advances as soon as the leg starts, so the next Update after the animation
                    // begins the following leg.
                    mListCount++;
                }

                if (mDestinationNode.HitTest(Position2D))
                {
                    mDestinationNode.Attack(this);
                    // Clearing the destination stops further legs, because leg handling requires a
                    // destination.
                    mDestinationNode = null;
                }
            }
        }
        public override void Draw()
        {
            IsCurrentlyVisible = false;
            // Owner 0 is always drawn. Other owners are drawn only with ForceDraw, with no
            // destination of owner 0 or no destination at all, or while defending against a virus
            // of owner 0.
            if (ForceDraw == false && mVirusOwner != 0)
            {
                if (mDestinationNode == null || mDestinationNode.Owner != 0)
                {
                    if (DefendsAgainst == null || DefendsAgainst.VirusOwner != 0)
                        return;
                }
            }
            // Counts as visible even when later returns skip drawing because the virus is dead or
            // off-screen.
            IsCurrentlyVisible = true;
            if (IsDead)
                return;

            Vector2[] minMax = GameScreen.Camera.MinMaxVisibleCoordinates();
            if (Position2D.X < minMax[0].X || Position2D.X > minMax[1].X || Position2D.Y < minMax[0].Y || Position2D.Y > minMax[1].Y)
                return;

            Vector3 color;
            // Owner -1 is drawn black and never brightened by the boost.
            if (VirusOwner == -1)
                color = Vector3.Zero;
            else
            {
                color = GameScreen.GetPlayerColor(VirusOwner).ToVector3();
                if (BoostTime > 0.0)
                    color *= 2.0f;
            }

            if (GameScreen.Camera.MiniMap)
            {
                // On the minimap only viruses with a destination appear, as a 20 by 20 pixel
                // sprite centred on the projected position.
                if (mDestinationNode == null)
                    return;
                Vector2 position = GameScreen.Camera.SpaceToScreenCoords(Position3D);
                Vector2 dimension = new Vector2(20.0f, 20.0f);
                Rectangle rec = new Rectangle((int)(position.X - dimension.X / 2.0f),
                                               (int)(position.Y - dimension.Y / 2.0f),
                                               (int)dimension.X, (int)dimension.Y);
                Hackwork.SpriteBatch.Draw(mVirusImage, rec, new Color(color));
            }
            else
            {
                Hackwork.GraphicsDevice.BlendState = BlendState.Opaque;
                Hackwork.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                foreach (ModelMesh mesh in mModel.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.EnableDefaultLighting();
                        effect.Alpha = 1.0f;
                        effect.AmbientLightColor = color;
                        effect.DiffuseColor = Vector3.One * 0.25f;
                        effect.World = mFrame.Matrix;
                        effect.View = GameScreen.Camera.ViewMatrix;
                        effect.Projection = GameScreen.Camera.ProjectionMatrix;
                    }
                    mesh.Draw();
                }
                base.Draw();
            }
        }

        /// <summary>
        /// MoveTo keeps the caller's list instead of copying it, so this also empties that list.
        /// </summary>
        public void ClearRoute()
        {
            mVectorList.Clear();
            mListCount = 0;
        }

        public void MoveTo(List<Vector3> coords)
        {
            mVectorList = coords;
            mListCount = 0;
        }

        public void AnimateTo(Vector3 target, double time = 1000.0)
        {
            Frame f = Frame.Origin;
            f.Translation = target;
            f.Rotation = Quaternion.Identity;
            mFrameAnimation.SingleKeyFrameAnimation(mFrame, f, time);
        }

        public void RollTo(Vector2 target, double time = -1.0)
        {
            // -1 means no time was given, and the time is then derived from the straight distance.
            if (time.Equals(-1.0))
                time = MoveTime(Vector2.Distance(Position2D, target));

            Vector3 forward = new Vector3(target.X, YOffset, target.Y) - new Vector3(Position2D.X, YOffset, Position2D.Y);
            forward.Normalize();
            Frame f = Frame.Origin;
            f.Translation = mFrame.Translation;
            f.Forward = forward;
            mFrame = f.Clone();

            float amountPerRound = 0.25f;
            // Turns the distance into wheel turns for a circumference of 2π, then into quarter
            // turns rounded to the nearest whole. A distance of 12.57 gives 2 turns, so 8
            // keyframes, each moving 1/8 of the way, rotating -90° about the local X axis and
            // taking time/8.
            float distToTravel = Vector2.Distance(Position2D, target) / (MathHelper.Pi * 2.0f);
            int roundCount = (int)(distToTravel / amountPerRound + 0.5f);
            mFrameAnimation.Clear();
            Frame tempFrame = mFrame.Clone();
            // A virus raised above YOffset first drops back to it in its own keyframe, whose time
            // adds to the given time.
            if (mFrame.Translation.Y > YOffset)
            {
                tempFrame.Translation = new Vector3(mFrame.Translation.X, YOffset, mFrame.Translation.Z);
                mFrameAnimation.AddKeyFrame(tempFrame, MoveTime(Vector3.Distance(mFrame.Translation, tempFrame.Translation)));
            }
            Frame keyFrame = tempFrame.Clone();
            for (int i = 1; i <= roundCount; i++)
            {
                keyFrame.Translation = tempFrame.Translation + (new Vector3(target.X, YOffset, target.Y) - tempFrame.Translation) * ((float)i / (float)roundCount);
                keyFrame.RotateLocal(Vector3.UnitX, -1.0f * MathHelper.ToRadians(amountPerRound * 360.0f));
                mFrameAnimation.AddKeyFrame(keyFrame, 1.0f / roundCount * time);
            }
            mFrameAnimation.Play(mFrame);
        }

        private double MoveTime(float distance)
        {
            return distance * VirusSpeed;
        }

        private bool HitTestWithVirus(Vector2 pos)
        {
            // Viruses within 2 units of each other count as colliding.
            return Vector2.Distance(pos, mFrame.Position2D) <= 2.0f;
        }

        public void Die(bool playSound = false)
        {
            // Only viruses visible in the last Draw play the explosion.
            if (IsCurrentlyVisible == false)
                playSound = false;
            IsDead = true;
            GameScreen.Entities.Remove(this);
            if (mParentNode != null)
                mParentNode.AlreadyProduced--;
            if (playSound)
            {
                new Sprite(Hackwork, Screen, Position3D, new Vector2(5.0f, 5.0f), "Textures/VirusExplosion", 25, 25.0, 625.0);
                Hackwork.SoundManager.PlayPositionalSound("SoundEffects/Explosion", GameScreen.Camera, Position2D);
            }
        }

        private bool HitByMouseRay()
        {
            Ray ray = GameScreen.Camera.MouseRay;
            foreach (ModelMesh mesh in mModel.Meshes)
            {
                BoundingSphere sphere = mesh.BoundingSphere;
                // Moves each mesh's bounding sphere horizontally to the virus position, keeping
                // its height.
                sphere.Center = new Vector3(Position2D.X, sphere.Center.Y, Position2D.Y);
                if (sphere.Intersects(ray).HasValue)
                    return true;
            }
            return false;
        }

        public override void Unserialized(Hackwork h)
        {
            base.Unserialized(h);
            LoadContent();
        }

        public bool ReceiveMouseEvent(MouseEvent e, MouseState s)
        {
            if (HitByMouseRay() == false)
                return false;

            // Only a single left click is consumed, and it makes the camera follow this virus.
            if (e == MouseEvent.MouseSingleClickLeft)
            {
                GameScreen.Camera.FollowVirus(this);
                return true;
            }
            return false;
        }

        public float DistanceFromCamera()
        {
            return Vector3.Distance(Position3D, GameScreen.Camera.Position);
        }
    }
}
