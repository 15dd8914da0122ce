using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Hackwork.Screens;

namespace Hackwork.GameObjects
{
    /// <summary>
    /// A textured rectangle standing in the 3D world, drawn under the game screen's camera. The
    /// texture is a strip of MaxFrames frames side by side, of which CurrentFrame is shown.
    /// </summary>
    [Serializable]
    class TexturedQuad
    {
        [NonSerialized]
        private Hackwork mHackwork;

        private GameScreen mGameScreen;

        [NonSerialized]
        private BasicEffect mEffect;

        /// <summary>
        /// Not serialized: every owner sets the texture again after loading.
        /// </summary>
        [NonSerialized]
        private Texture2D mTexture;

        private Vector3 mOrigin;
        private Vector3 mNormal;
        private Vector3 mUp;
        private float mWidth;
        private float mHeight;
        private Vector3 mDiffuseColor;
        private int mCurrentFrame;
        private int mMaxFrames;

        public TexturedQuad(Hackwork h, GameScreen s)
        {
            mHackwork = h;
            mGameScreen = s;
            mEffect = new BasicEffect(h.GraphicsDevice);
            mDiffuseColor = Vector3.One;
            mMaxFrames = 1;
        }

        public TexturedQuad(Hackwork h, GameScreen s, Vector3 origin, Vector3 normal, Vector3 up, float width, float height, Texture2D texture)
            : this(h, s)
        {
            mOrigin = origin;
            mNormal = normal;
            mUp = up;
            mWidth = width;
            mHeight = height;
            mTexture = texture;
        }

        /// <summary>
        /// The centre of the quad.
        /// </summary>
        public Vector3 Origin
        {
            get { return mOrigin; }
            set { mOrigin = value; }
        }

        /// <summary>
        /// The side the quad faces.
        /// </summary>
        public Vector3 Normal
        {
            get { return mNormal; }
            set { mNormal = value; }
        }

        /// <summary>
        /// The direction of the texture's top edge.
        /// </summary>
        public Vector3 Up
        {
            get { return mUp; }
            set { mUp = value; }
        }

        public float Width
        {
            get { return mWidth; }
            set { mWidth = value; }
        }

        public float Height
        {
            get { return mHeight; }
            set { mHeight = value; }
        }

        public Texture2D Texture
        {
            get { return mTexture; }
            set { mTexture = value; }
        }

        /// <summary>
        /// The tint the texture is multiplied with; white by default.
        /// </summary>
        public Vector3 DiffuseColor
        {
            get { return mDiffuseColor; }
            set { mDiffuseColor = value; }
        }

        /// <summary>
        /// The frame of the strip that is shown; counting past the last frame wraps to the first.
        /// </summary>
        public int CurrentFrame
        {
            get { return mCurrentFrame; }
            set { mCurrentFrame = value % mMaxFrames; }
        }

        /// <summary>
        /// The number of frames side by side in the texture; one by default.
        /// </summary>
        public int MaxFrames
        {
            get { return mMaxFrames; }
            set { mMaxFrames = value; }
        }

        /// <summary>
        /// Draws the current frame, alpha blended and seen from both sides, without writing depth.
        /// </summary>
        public void Draw()
        {
            Vector3 left = Vector3.Cross(mNormal, mUp);
            Vector3 upperCenter = mOrigin + mUp * mHeight / 2;
            Vector3 upperLeft = upperCenter + left * mWidth / 2;
            Vector3 upperRight = upperCenter - left * mWidth / 2;
            float u0 = (float)mCurrentFrame / mMaxFrames;
            float u1 = (float)(mCurrentFrame + 1) / mMaxFrames;

            VertexPositionTexture[] vertices =
            {
                new VertexPositionTexture(upperLeft, new Vector2(u0, 0)),
                new VertexPositionTexture(upperRight, new Vector2(u1, 0)),
                new VertexPositionTexture(upperLeft - mUp * mHeight, new Vector2(u0, 1)),
                new VertexPositionTexture(upperRight - mUp * mHeight, new Vector2(u1, 1))
            };

            mEffect.TextureEnabled = true;
            mEffect.Texture = mTexture;
            mEffect.DiffuseColor = mDiffuseColor;
            mEffect.View = mGameScreen.Camera.ViewMatrix;
            mEffect.Projection = mGameScreen.Camera.ProjectionMatrix;

            GraphicsDevice device = mHackwork.GraphicsDevice;
            BlendState blend = device.BlendState;
            DepthStencilState depth = device.DepthStencilState;
            RasterizerState rasterizer = device.RasterizerState;
            device.BlendState = BlendState.AlphaBlend;
            device.DepthStencilState = DepthStencilState.DepthRead;
            device.RasterizerState = RasterizerState.CullNone;

            foreach (EffectPass pass in mEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                device.DrawUserPrimitives(PrimitiveType.TriangleStrip, vertices, 0, 2);
            }

            device.BlendState = blend;
            device.DepthStencilState = depth;
            device.RasterizerState = rasterizer;
        }

        /// <summary>
        /// Restores the game reference and the effect after loading; the owner sets the texture.
        /// </summary>
        public void Unserialized(Hackwork h)
        {
            mHackwork = h;
            mEffect = new BasicEffect(h.GraphicsDevice);
        }
    }
}
