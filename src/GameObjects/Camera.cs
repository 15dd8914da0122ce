/*
 * Drives a perspective camera that orbits a look point on the ground plane (y = 0), where a zoom
 * value from 10 to 100 sets both the camera's height and its horizontal offset from that point.
 * Input from the input manager pans, zooms and turns the camera, or starts keyframe animations
 * that Update plays back in CameraCruise mode, reading the zoom back from the animated height.
 * Methods that move the frame set mPositionChanged, and Update then rebuilds the view matrix, the
 * visible ground corners and the look point. While the game is active, Update also recomputes the
 * mouse's ground point and pick ray on each call, and other objects read these.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace Hackwork.GameObjects
{
    [Serializable]
    public sealed class Camera : IKeyboardReceiver, IMouseReceiver
    {
        /// <summary>
        /// Margin around the graph's bounds: Pan lets the look point go up to 30 units beyond the
        /// outermost extent on each axis.
        /// </summary>
        private const float BorderPadding = 30f;
        /// <summary>
        /// Width of the edge-scroll band in pixels. With 1, only column or row 0 and the last
        /// column or row trigger panning.
        /// </summary>
        private const int MouseScrollBorder = 1;

        #region Fields
        /// <summary>
        /// Not serialized, so after deserialization it stays null until Unserialized supplies it.
        /// Everything that reaches the graphics device or the settings through it depends on that.
        /// </summary>
        [NonSerialized]
        private Hackwork mHackwork;
        /// <summary>
        /// Must be a GameScreen, because the GameScreen property casts it, starting in the
        /// constructor.
        /// </summary>
        private global::Hackwork.Screens.Screen mScreen;

        /// <summary>
        /// World transform of the camera. The view matrix is its inverse and is rebuilt in Update.
        /// </summary>
        private Frame mFrame;

        private Matrix mProjectionMatrix;

        private float mZoomValue; // Value between 0 and 100
        /// <summary>
        /// Last seen viewport size. Both start at 0, so the first UpdateProjectionMatrix call
        /// always builds the projection.
        /// </summary>
        private int mWidth, mHeight;
        private float mFieldOfView;
        private float mNearPlane;
        private float mFarPlane;

        /// <summary>
        /// Point where the mouse cursor's ray meets the ground plane, refreshed by Update.
        /// </summary>
        private Vector2 mMousePosInYPlane;
        private Ray mMouseRay;
        /// <summary>
        /// Ground points under the four screen corners, in the order top-left, top-right,
        /// bottom-left, bottom-right. Update fills them in.
        /// </summary>
        private Vector2[] mVisibleCorners;
        /// <summary>
        /// Ground point that the centre of the view hits. CalculateFrame and every rebuild place
        /// the camera around it.
        /// </summary>
        private Vector2 mLookPointInXzPlane;
        private Matrix mViewMatrix;
        /// <summary>
        /// Dirty flag. Anything that moves mFrame sets it, and Update clears it once the view
        /// matrix and the derived values are rebuilt.
        /// </summary>
        private bool mPositionChanged;

        /// <summary>
        /// Keyframe player used by FlyTo, AnimateTo, AnimatedRotate and the M key. Update reads its
        /// current frame while the mode is CameraCruise.
        /// </summary>
        private FrameAnimation mCameraCruise;
        private Virus mVirusFollow;
        private CameraModus mCameraModus;

        private Hackwork Hackwork { get { return mHackwork; } }
        private global::Hackwork.Screens.GameScreen GameScreen { get { return (global::Hackwork.Screens.GameScreen)mScreen; } }
        #endregion

        #region Properties
        public Vector3 Position { get { return mFrame.Translation; } }
        public bool PositionChanged { get { return mPositionChanged; } }
        public Frame Frame { get { return mFrame; } }

        private float FieldOfView
        {
            set
            {
                // Stored in radians for CreatePerspectiveFieldOfView, so the 90 set in the
                // constructor becomes π/2.
                mFieldOfView = MathHelper.ToRadians(value);
            }
        }
        private float ZoomValue
        {
            get
            {
                return mZoomValue;
            }
            set
            {
                // Clamps to [10, 100]: 4 becomes 10 and 130 becomes 100, so a zoom read back from
                // a low height never goes under 10.
                mZoomValue = value < 10 ? 10 : value;
                mZoomValue = Math.Min(mZoomValue, 100);
            }
        }
        public bool MiniMap
        {
            // True for zoom 85 to 100. There CalculateFrame offsets the camera at most about 45
            // units sideways against a height above 320, which is nearly straight down.
            get { return ZoomValue >= 85;  }
        }

        public Matrix ViewMatrix { get { return mViewMatrix; } }
        public Matrix ProjectionMatrix { get { return mProjectionMatrix; } }
        public Ray MouseRay { get { return mMouseRay; } }
        public Vector2 MousePosInYPlane
        {
            get { return mMousePosInYPlane; }
        }
        public Vector2 LookPointInXzPlane
        {
            get { return mLookPointInXzPlane; }
        }
        private Vector2[] VisibleCorners { get { return mVisibleCorners; } }

        public CameraModus CameraModus
        {
            set
            {
                mCameraModus = value;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Order matters: the zoom and a default frame must exist before SetLookPointInYPlane calls
        /// CalculateFrame, which reads both. The camera then registers itself for mouse and
        /// keyboard input at priority 0 and calls Update, which builds the matrices only if the
        /// game is active.
        /// </summary>
        public Camera(Hackwork h, global::Hackwork.Screens.Screen s)
        {
            mHackwork = h;
            mScreen = s;
            mFrame = new Frame();
            
            FieldOfView = 90f;
            mNearPlane = 0.1f;
            mFarPlane = 1000f;
            mCameraModus = CameraModus.TopDown;
            ZoomValue = 50;
            SetLookPointInYPlane(Vector2.Zero);
            mCameraCruise = new FrameAnimation(GameScreen);
            mVirusFollow = null;

            mPositionChanged = true;

            GameScreen.InputManager.AddMouseReceiver(this, 0);
            GameScreen.InputManager.AddKeyboardReceiver(this, 0);
            Update();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Moves the camera parallel to the ground, so the height never changes. direction.X goes
        /// along the frame's right vector and direction.Y along a horizontal axis perpendicular to
        /// it, so the motion follows the current heading. With border checking, X and Z are
        /// accepted separately, each only if the shifted look point stays strictly inside the graph
        /// bounds widened by BorderPadding. This lets the camera slide along an edge instead of
        /// stopping dead.
        /// </summary>
        private void Pan(Vector2 direction, bool checkMapBorders = true)
        {
            mPositionChanged = true;
            Vector3 right = mFrame.Right;
            Vector3 toward = Vector3.Cross(right, Vector3.UnitY);
            toward.Normalize();
            Vector2 newPos = new Vector2();
            newPos.X = mFrame.Position2D.X + direction.Y * toward.X + direction.X * right.X;
            newPos.Y = mFrame.Position2D.Y + direction.Y * toward.Z + direction.X * right.Z;
            if (checkMapBorders)
            {
                // The graph's Y range is compared against world Z.
                Vector2 XzPlaneMaxValues = new Vector2(GameScreen.Graph.XMax + BorderPadding, GameScreen.Graph.YMax + BorderPadding);
                
                Vector2 XzPlaneMinValues = new Vector2((GameScreen.Graph.XMin - BorderPadding), (GameScreen.Graph.YMin - BorderPadding));
                // The test runs on a moved copy, so mFrame changes only on the axes that pass.
                // Since only the position changes, the look point shifts by the same X/Z offset as
                // the camera.
                Frame tempFrame = mFrame.Clone();
                tempFrame.Translation = new Vector3(newPos.X, tempFrame.Translation.Y, newPos.Y);
                Vector2 newlookpoint = CalculateLookPointInXzPlane(tempFrame);
                
                if (newlookpoint.X < XzPlaneMaxValues.X && newlookpoint.X > XzPlaneMinValues.X)
                {
                    mFrame.Translation += new Vector3(newPos.X - mFrame.Translation.X, 0, 0);
                }
                if (newlookpoint.Y < XzPlaneMaxValues.Y && newlookpoint.Y > XzPlaneMinValues.Y)
                {
                    mFrame.Translation += new Vector3(0, 0, newPos.Y - mFrame.Translation.Z);
                }
            }
            else
            {
                mFrame.Translation = new Vector3(newPos.X, mFrame.Translation.Y, newPos.Y);
            }
            // A zoom or turn in the same input pass rebuilds the frame around this point.
            mLookPointInXzPlane = CalculateLookPointInXzPlane();
        }

        /// <summary>
        /// Intersects the frame's forward ray with the plane y = 0. Scaling forward so that its Y
        /// is 1, then subtracting Translation.Y times it, cancels the height. Example: a camera at
        /// (0, 100, 0) looking along (0, −1, 1)/√2 gives forward (0, 1, −1) after scaling, and the
        /// result is (0, 100). Without an argument it works on a copy of mFrame.
        /// </summary>
        private Vector2 CalculateLookPointInXzPlane(Frame frame = null)
        {
            if(frame == null)
            {
                frame = mFrame.Clone();
            }
            Vector3 forward = frame.Forward;
            // Skips the division when forward is horizontal, which avoids dividing by zero.
            if (forward.Y > 0 || forward.Y < 0)
            {
                forward /= forward.Y;
            }
            Vector3 sol = frame.Translation - frame.Translation.Y * forward;
            return new Vector2(sol.X, sol.Z);
        }
        /// <summary>
        /// Rebuilds the frame around the given ground point at the current zoom and heading, and
        /// stores the point directly. Update later recomputes the point from the frame.
        /// </summary>
        public void SetLookPointInYPlane(Vector2 pointInXzPlane)
        {
            mFrame = CalculateFrame(pointInXzPlane, ZoomValue);
            mPositionChanged = true;
            mLookPointInXzPlane = pointInXzPlane;
        }

        /// <summary>
        /// Places the camera for a given look point and zoom. The height is zoom^1.3 + 5 and the
        /// horizontal distance from the point is 100·sin((100 − zoom)·π/100). Zoom 50 gives a
        /// height of about 167 and an offset of 100; zoom 100 gives about 403 and offset 0,
        /// straight above; zoom 10 gives about 25 and about 31. The heading comes from the current
        /// mFrame, so turning the frame and then calling this keeps the turn.
        /// </summary>
        private Frame CalculateFrame(Vector2 pointInXzPlane, float zoomValue)
        {
            Vector3 startPoint = new Vector3(pointInXzPlane.X, 0, pointInXzPlane.Y);
            Vector3 endPos = new Vector3(0, (float)Math.Pow(zoomValue, 1.3f) + 5, 0);
            // Side axis taken from the current orientation. Crossing it with world Y gives the
            // horizontal direction along which the camera is offset.
            Vector3 tmpUp = Vector3.Cross(mFrame.Up, mFrame.Forward);
            tmpUp.Normalize();
            Vector3 backward = Vector3.Cross(tmpUp, Vector3.UnitY);
            backward.Normalize();

            endPos.X = startPoint.X - (float)Math.Sin((100 - zoomValue) * 0.01f * MathHelper.Pi) * 100 * backward.X;
            endPos.Z = startPoint.Z - (float)Math.Sin((100 - zoomValue) * 0.01f * MathHelper.Pi) * 100 * backward.Z;

            Vector3 forward = startPoint - endPos;
            forward.Normalize();
            // Recomputing up from forward and the side axis keeps the three axes perpendicular for
            // CreateWorld.
            Vector3 up = Vector3.Cross(forward, tmpUp);

            return new Frame() { Matrix = Matrix.CreateWorld(endPos, forward, up) };
        }

        /// <summary>
        /// Turning about world Y at the camera's own position changes where it looks. Rebuilding
        /// around the stored look point swings the camera back, so it orbits that point with the
        /// new heading.
        /// </summary>
        public void RotateAroundLookPoint(float angle)
        {
            mFrame.RotateWorld(Vector3.UnitY, angle);
            SetLookPointInYPlane(LookPointInXzPlane);
        }

        /// <summary>
        /// The ZoomValue setter clamps the new zoom, then the frame is rebuilt around the same look
        /// point. A negative change brings the camera closer.
        /// </summary>
        public void Zoom(float change)
        {
            ZoomValue += change;
            SetLookPointInYPlane(LookPointInXzPlane);
        }
        /// <summary>
        /// Inverse of the height formula in CalculateFrame: a height of 166.7 gives about 50, and
        /// 403 gives 100. Results are limited to 0–100 here, and the ZoomValue setter raises
        /// anything below 10.
        /// </summary>
        private float ZoomValueFromHeight(float height)
        {
            float heightToZoom = (float)Math.Pow(height - 5, 1 / 1.3f);
            if(heightToZoom < 0f)
            {
                return 0f;
            }
            else if(heightToZoom > 100f)
            {
                return 100f;
            }
            else
            {
                return heightToZoom;
            }
        }
        /// <summary>
        /// Only switches the mode and stores the target. Update recentres on the virus on each
        /// active call, using the origin when the virus is null.
        /// </summary>
        public void FollowVirus(Virus virus)
        {
            mCameraModus = CameraModus.Followvirus;
            mVirusFollow = virus;
        }

        /// <summary>
        /// A negative endZoomValue keeps the current zoom. Other values are clamped to 0–100
        /// without going through the ZoomValue setter. The single-keyframe animation starts from
        /// mFrame, and switching to CameraCruise hands frame control to Update.
        /// </summary>
        private void AnimateTo(Vector2 lookPointInXzPlane, double time = 1000, float endZoomValue = -1)
        {
            float newZoomValue = endZoomValue < 0 ? ZoomValue : Math.Max(0, Math.Min(100, endZoomValue));
            mCameraCruise.SingleKeyFrameAnimation(mFrame, CalculateFrame(lookPointInXzPlane, newZoomValue), time);
            mCameraModus = CameraModus.CameraCruise;
        }

        /// <summary>
        /// Flies via the midpoint between the current and the target look point at zoom 50,
        /// spending half the time on each leg. With time 1000, each keyframe gets 500. The end zoom
        /// is clamped to 0–100 first.
        /// </summary>
        public void FlyTo(Vector2 lookPointInXzPlane, double time = 1000, float endZoomValue = 50)
        {
            endZoomValue = Math.Max(0, Math.Min(endZoomValue, 100));
            Vector2 middlePoint = 1.0f / 2.0f * (lookPointInXzPlane + LookPointInXzPlane);
            mCameraCruise.Clear();
                mCameraCruise.AddKeyFrame(CalculateFrame(middlePoint, 50f), time / 2);
            mCameraCruise.AddKeyFrame(CalculateFrame(lookPointInXzPlane, endZoomValue), time / 2);
            mCameraCruise.Play(mFrame);
            mCameraModus = CameraModus.CameraCruise;
        }

        /// <summary>
        /// Applies the turn to mFrame at once and rebuilds it around the look point. It then
        /// animates from a copy of the old frame to the new one over 1000.
        /// </summary>
        public void AnimatedRotate(float angle)
        {
            Frame startFrame = mFrame.Clone();
            mFrame.RotateWorld(Vector3.UnitY, angle);
            SetLookPointInYPlane(LookPointInXzPlane);
            mCameraCruise.SingleKeyFrameAnimation(startFrame, mFrame, 1000);
            mCameraModus = CameraModus.CameraCruise;
        }

        /// <summary>
        /// Projects a screen pixel onto the ground plane by unprojecting it at the near plane
        /// (depth 0) and the far plane (depth 1). direction points from the far point back to the
        /// near one, so a positive Y means the ray descends toward the ground in front of the
        /// camera.
        /// </summary>
        private Vector2 CalculateScreenToYPlane(Vector2 screenCoords)
        {
            Vector3 zero = Hackwork.GraphicsDevice.Viewport.Unproject(new Vector3(screenCoords.X, screenCoords.Y, 0.0f),
                                    ProjectionMatrix, ViewMatrix, Matrix.Identity);
            Vector3 one = Hackwork.GraphicsDevice.Viewport.Unproject(new Vector3(screenCoords.X, screenCoords.Y, 1.0f),
                                    ProjectionMatrix, ViewMatrix, Matrix.Identity);
            Vector3 direction = zero - one;
            if (direction.Y <= 0) // ray is parrallel with xz plane or goes in wrong direction
            {
                // Returns extreme float values chosen by component sign instead of a ground point.
                // CalculateVisibleCorners treats these as lying beyond the far plane.
                return new Vector2()
                {
                    X = (direction.X >= 0) ? float.MinValue : float.MaxValue,
                    Y = (direction.Y >= 0) ? float.MinValue : float.MaxValue
                };
            }
            // After scaling so that direction.Y is 1, subtracting zero.Y times direction drops the
            // point to y = 0. Example: near point (2, 10, 3) with direction (0.5, 1, 0.2) gives
            // (−3, 0, 1).
            direction = (1.0f / direction.Y) * direction;
            Vector3 worldCoords = zero - zero.Y * direction;
            return new Vector2(worldCoords.X, worldCoords.Z);
        }

        /// <summary>
        /// Projects a world point to pixels by hand with the combined view-projection matrix. w is
        /// the clip-space w component, which is negative for points behind the camera. Such points
        /// get a fixed vector built from the stored height and width instead of a projection.
        /// </summary>
        public Vector2 SpaceToScreenCoords(Vector3 position)
        {
            Matrix projectionViewMatrix = ViewMatrix * ProjectionMatrix;
            float w = projectionViewMatrix.M14 * position.X + projectionViewMatrix.M24 * position.Y + projectionViewMatrix.M34 * position.Z +
                projectionViewMatrix.M44;
            if (w < 0)
            {
                return new Vector2(mHeight, mWidth);
            }
            Vector2 coords = new Vector2((projectionViewMatrix.M11 * position.X + projectionViewMatrix.M21 * position.Y + projectionViewMatrix.M31 *
                                         position.Z + projectionViewMatrix.M41) / w,
                                         (projectionViewMatrix.M12 * position.X + projectionViewMatrix.M22 * position.Y + projectionViewMatrix.M32 *
                                         position.Z + projectionViewMatrix.M42) / w);
            // Maps normalized device coordinates to pixels and flips Y, because screen rows grow
            // downward. On 1280×720, (0, 0) becomes (640, 360) and (1, 1) becomes (1280, 0).
            coords.X = (coords.X + 1) / 2 * mWidth;
            coords.Y = mHeight - ((coords.Y + 1) / 2 * mHeight);
            return coords;
        }

        /// <summary>
        /// Pick ray for a pixel. It starts on the near plane and points away from the camera, the
        /// reverse of the direction used in CalculateScreenToYPlane.
        /// </summary>
        private Ray CalculateScreenCoordsRay(Vector2 screenCoords)
        {
            Vector3 nearpoint = Hackwork.GraphicsDevice.Viewport.Unproject(new Vector3(screenCoords.X, screenCoords.Y, 0),
                                    ProjectionMatrix, ViewMatrix, Matrix.Identity);
            Vector3 farpoint = Hackwork.GraphicsDevice.Viewport.Unproject(new Vector3(screenCoords.X, screenCoords.Y, 1),
                                    ProjectionMatrix, ViewMatrix, Matrix.Identity);
            Vector3 direction = farpoint - nearpoint;
            direction.Normalize();
            return new Ray(nearpoint, direction);
        }

        private Vector2[] CalculateVisibleCorners()
        {
            Vector2[] corners = new Vector2[4];

            // compute screen corners
            Vector2[] vp = new Vector2[4];
            vp[0] = Vector2.Zero;
            vp[1] = new Vector2(mWidth, 0);
            vp[2] = new Vector2(0, mHeight);
            vp[3] = new Vector2(mWidth, mHeight);

            // compute plain coordinates from corners
            for (int i = 0; i < 4; ++i)
            {
                corners[i] = CalculateScreenToYPlane(vp[i]);
                // Some corner rays meet the ground farther than the far plane from the camera.
                // This includes the extreme values returned for rays that miss the ground, because
                // their distance overflows to infinity. Such corners are replaced by the X/Z of
                // the matching point on the far plane.
                if (Vector3.Distance(new Vector3(corners[i].X, 0, corners[i].Y), mFrame.Translation) > mFarPlane)
                {
                    Vector3 farpos = Hackwork.GraphicsDevice.Viewport.Unproject(new Vector3(vp[i], 1.0f),
                                    ProjectionMatrix, ViewMatrix, Matrix.Identity);

                    corners[i] = new Vector2(farpos.X, farpos.Z);
                }
            }
            return corners;
        }

        public Vector2[] MinMaxVisibleCoordinates()
        {
            // Axis-aligned box around the visible corners: element 0 holds the minimum X and Y,
            // element 1 the maximum. It reads the corners stored by the last Update that saw a
            // position change.
            Vector2[] minMax = new Vector2[2];
            minMax[0] = new Vector2(float.MaxValue, float.MaxValue);
            minMax[1] = new Vector2(float.MinValue, float.MinValue);
            for (int i = 0; i < 4; ++i)
            {
                minMax[0] = Vector2.Min(minMax[0], VisibleCorners[i]);
                minMax[1] = Vector2.Max(minMax[1], VisibleCorners[i]);
            }
            return minMax;
        }

        private void UpdateProjectionMatrix()
        {
            // Rebuilt only when the viewport size changes. The aspect ratio is width over height,
            // so 1280×720 gives about 1.78.
            if (mWidth != Hackwork.GraphicsDevice.Viewport.Width || mHeight != Hackwork.GraphicsDevice.Viewport.Height)
            {
                mWidth = Hackwork.GraphicsDevice.Viewport.Width;
                mHeight = Hackwork.GraphicsDevice.Viewport.Height;
                mProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(mFieldOfView,
                                (float)mWidth / (float)mHeight, mNearPlane, mFarPlane);
            }
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the projection matrix, the view matrix, the mouse position and the mouse ray.
        /// </summary>
        public void Update()
        {
            // While the game is inactive nothing is refreshed, including the mouse's ground point
            // and ray.
            if (!Hackwork.IsActive)
            {
                return;
            }
            UpdateProjectionMatrix();

            //Update value of position
            Vector2 virusPosition;
            switch (mCameraModus)
            {
                case CameraModus.Followvirus:
                    // Recentres on the virus on every active call, which also sets the dirty flag.
                    virusPosition = mVirusFollow == null ? Vector2.Zero : mVirusFollow.Position2D;
                    SetLookPointInYPlane(virusPosition);
                    break;
                case CameraModus.CameraCruise:
                    // While the animation runs, the camera takes its frame and recovers the zoom
                    // from the height. Zooming after the cruise then starts from where the
                    // animation left off.
                    if (mCameraCruise.IsActive())
                    {
                        mCameraCruise.Update();
                        mFrame = mCameraCruise.CurrentFrame;
                        ZoomValue = ZoomValueFromHeight(mFrame.Translation.Y);
                        mPositionChanged = true;
                    }
                    else
                    {
                        // When the animation ends, the mode returns to TopDown and the frame is
                        // rebuilt around the look point, snapping to the exact CalculateFrame pose
                        // for the recovered zoom.
                        mCameraModus = CameraModus.TopDown;
                        ZoomValue = ZoomValueFromHeight(mFrame.Translation.Y);
                        SetLookPointInYPlane(LookPointInXzPlane);
                    }
                    break;
                case CameraModus.CutScene:
                    // In CutScene mode the frame isn't rebuilt here; only the zoom follows the
                    // current height.
                    ZoomValue = ZoomValueFromHeight(mFrame.Translation.Y);
                    break;
            }
            if (mPositionChanged)
            {
                // Must come before the corners, because CalculateVisibleCorners unprojects with
                // this view matrix.
                mViewMatrix = Matrix.Invert(mFrame.Matrix);

                mVisibleCorners = CalculateVisibleCorners();

                mLookPointInXzPlane = CalculateLookPointInXzPlane();
                mPositionChanged = false;
            }
            // The mouse is picked with this frame's view matrix.
            MouseState state = Mouse.GetState();
            mMousePosInYPlane = CalculateScreenToYPlane(new Vector2(state.X, state.Y));
            mMouseRay = CalculateScreenCoordsRay(new Vector2(state.X, state.Y));
        }

        public void ReceiveKeyboardInput()
        {
            switch(mCameraModus)
            {
                case CameraModus.TopDown:
                    // Pan speed grows with zoom as (zoom/8 + 1) × the scroll factor. With a factor
                    // of 1 this is 2.25 at zoom 10, 7.25 at 50 and 13.5 at 100. Each held move key
                    // pans once per pass, so two keys together move diagonally.
                    float panSpeed = ((ZoomValue / 8 + 1) * Hackwork.GameSettings.mCameraScroolSpeedFactor);
                    if (GameScreen.InputManager.IsKeyPressed(Hackwork.GameSettings.mKeyMapping.ActionToKey(ActionType.CameraMoveUp)))
                    {
                        Pan(new Vector2(0, panSpeed * -1), true);
                    }
                    if (GameScreen.InputManager.IsKeyPressed(Hackwork.GameSettings.mKeyMapping.ActionToKey(ActionType.CameraMoveDown)))
                    {
                        Pan(new Vector2(0, panSpeed * 1), true);
                    }
                    if (GameScreen.InputManager.IsKeyPressed(Hackwork.GameSettings.mKeyMapping.ActionToKey(ActionType.CameraMoveRight)))
                    {
                        Pan(new Vector2(panSpeed * 1, 0), true);
                    }
                    if (GameScreen.InputManager.IsKeyPressed(Hackwork.GameSettings.mKeyMapping.ActionToKey(ActionType.CameraMoveLeft)))
                    {
                        Pan(new Vector2(panSpeed * -1, 0), true);
                    }
                    if (GameScreen.InputManager.IsKeyPressed(Keys.NumPad8) || GameScreen.InputManager.IsKeyPressed(Keys.Up))
                    {
                        // Up or NumPad8 lowers the zoom by 1 per pass, bringing the camera closer,
                        // and Down or NumPad5 raises it. E and Q turn 3 degrees per pass.
                        Zoom(-1);
                    }
                    if (GameScreen.InputManager.IsKeyPressed(Keys.NumPad5) || GameScreen.InputManager.IsKeyPressed(Keys.Down))
                    {
                        Zoom(1);
                    }
                    if (GameScreen.InputManager.IsKeyPressed(Keys.NumPad6) || GameScreen.InputManager.IsKeyPressed(Keys.E))
                    {
                        RotateAroundLookPoint(MathHelper.ToRadians(3));
                    }
                    if (GameScreen.InputManager.IsKeyPressed(Keys.NumPad4) || GameScreen.InputManager.IsKeyPressed(Keys.Q))
                    {
                        RotateAroundLookPoint(MathHelper.ToRadians(-3));
                    }
                    if (GameScreen.InputManager.IsKeyPressedOnce(Keys.M))
                    {
                        // Exact comparison: any zoom short of 100 starts a flight to zoom 100
                        // around the current look point. It lasts (100 − zoom) × 10, so 500 from
                        // zoom 50.
                        if (!ZoomValue.Equals(100.0f))
                        {
                            mCameraCruise.Clear();
                            Frame endFrame = CalculateFrame(LookPointInXzPlane, 100f);
                            mCameraCruise.AddKeyFrame(endFrame, (100f - ZoomValue) * 10);
                            mCameraCruise.Play(mFrame);
                            mCameraModus = CameraModus.CameraCruise;
                        }
                    }
                    if (GameScreen.InputManager.IsKeyPressedOnce(Keys.H))
                    {
                        // Flies to the player's base over 1500 and ends at zoom 30, because
                        // BorderPadding is passed as the end zoom.
                        FlyTo(GameScreen.PlayerBasePosition, 1500, BorderPadding);
                    }
                    break;
                case CameraModus.Followvirus:
                    Vector2 virusPosition = mVirusFollow == null ? Vector2.Zero : mVirusFollow.Position2D;
                    // AnimateTo switches the mode to CameraCruise, so one pass here starts a move
                    // toward the virus that keeps the current zoom. The move lasts 10 per unit of
                    // distance from the camera's 2D position, e.g. 400 for 40 units, and Update
                    // returns to TopDown when it ends.
                    AnimateTo(virusPosition, Vector2.Distance(mFrame.Position2D, virusPosition) * 10, -1);
                        if (GameScreen.InputManager.IsKeyPressed(Keys.NumPad8) || GameScreen.InputManager.IsKeyPressed(Keys.Up))
                    {
                        Zoom(-1);
                    }
                    if (GameScreen.InputManager.IsKeyPressed(Keys.NumPad5) || GameScreen.InputManager.IsKeyPressed(Keys.Down))
                    {
                        Zoom(1);
                    }
                    if (GameScreen.InputManager.IsKeyPressed(Keys.NumPad6) || GameScreen.InputManager.IsKeyPressed(Keys.E))
                    {
                        RotateAroundLookPoint(MathHelper.ToRadians(3));
                    }
                    if (GameScreen.InputManager.IsKeyPressed(Keys.NumPad4) || GameScreen.InputManager.IsKeyPressed(Keys.Q))
                    {
                        RotateAroundLookPoint(MathHelper.ToRadians(-3));
                    }
                    break;
                // Keys are ignored while an animation or a cut scene controls the camera.
                case CameraModus.CameraCruise:
                    break;
                case CameraModus.CutScene:
                    break;
            }
        }

        /// <summary>
        /// Returns true only for a wheel change that zoomed. Edge panning still returns false, so
        /// that event counts as not handled.
        /// </summary>
        public bool ReceiveMouseEvent(MouseEvent e, MouseState s)
        {
            if(mCameraModus == CameraModus.CutScene)
            {
                return false;
            }
            if (mCameraModus == CameraModus.TopDown || mCameraModus == CameraModus.Followvirus)
            {
                // mouse wheel up and down
                if (e == MouseEvent.MouseScrollWheel)
                {
                    if (s.ScrollWheelValue != GameScreen.InputManager.LastMouseState.ScrollWheelValue)
                    {
                        // The zoom change is the wheel delta divided by 50, with the sign
                        // reversed. A step from 0 to 120 gives −2.4, which moves the camera
                        // closer.
                        Zoom((GameScreen.InputManager.LastMouseState.ScrollWheelValue - s.ScrollWheelValue) / 50.0f);
                        return true;
                    }
                }
            }

            // pan with mouse hitting borders
            float panSpeed = ((ZoomValue / 8 + 1) * Hackwork.GameSettings.mCameraScroolSpeedFactor);
            // up and down border
            if (s.Y < MouseScrollBorder)
            {
                // Edge panning runs in every mode except CutScene. The X and Y edges are tested
                // separately, so a screen corner pans diagonally.
                Pan(new Vector2(0, panSpeed * -1), true);
            }
            else if (s.Y > Hackwork.GraphicsDevice.Viewport.Height - 1 - MouseScrollBorder)
            {
                Pan(new Vector2(0, panSpeed), true);
            }
            // left and right border
            if (s.X < MouseScrollBorder)
            {
                Pan(new Vector2(panSpeed * -1, 0), true);
            }
            else if (s.X > Hackwork.GraphicsDevice.Viewport.Width - 1 - MouseScrollBorder)
            {
                Pan(new Vector2(panSpeed, 0), true);
            }
            return false;
        }

        public float DistanceFromCamera()
        {
            return 0;
        }

        /// <summary>
        /// Must be called after deserialization to restore the game reference before Update or any
        /// input handling runs.
        /// </summary>
        internal void Unserialized(Hackwork h)
        {
            mHackwork = h;
        }
        #endregion
    }
}
