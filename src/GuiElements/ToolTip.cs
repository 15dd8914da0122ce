/*
 * Draws a framed, semi-transparent box around a child GuiElement, which is a Label by default and
 * is inset 20 pixels from each edge. The frame is built from corner and line textures; the bottom
 * and right pieces are the top and left ones flipped. An optional flicker effect counts Draw calls
 * and, after a random number of them, darkens the border twice and plays an electricity sound.
 * With BlockMouse set, the tooltip registers as a mouse receiver, and UnloadContent unregisters
 * it.
 */
namespace Hackwork.GuiElements
{
	using System;
	using System.Linq;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input;

	[Serializable]
	public sealed class ToolTip : GuiElement, IMouseReceiver
	{
		private const int FlickerMin = 240;
		private const int FlickerMax = 1000;

		// Textures
		private const string CornerTextureLeft = "Textures/ToolTipCornerLeft";
		private const string CornerTextureRight = "Textures/ToolTipCornerRight";
		private const string LineTextureTop = "Textures/ToolTipLineTop";
		private const string LineTextureLeft = "Textures/ToolTipLineLeft";
		
		private GuiElement mLabel;
		
		private Color mBorderColor;
		private bool mBlockMouse;

		// fields for flicker
		private int mDrawRound;
		private int mFlickerDraw;
		private int mNextActiveDrawRound;
		private bool mFlicker;

		public override Vector2 Dimension
		{
			get
			{
				return base.Dimension;
			}
			set
			{
				// Each axis is clamped to at least 64 pixels, so (30, 100) becomes (64, 100) and
				// the zero size set in the constructor becomes 64 by 64.
				base.Dimension = Vector2.Max(value, new Vector2(64, 64));
			}
		}

		public override Vector2 Position
		{
			get
			{
				return base.Position;
			}
			set
			{
				base.Position = value;
				// The constructor sets Position before the label exists, which is why the null
				// check is needed.
				if (mLabel != null)
				{
					mLabel.Origin = value + new Vector2(20, 20);
				}
			}
		}

		public bool BlockMouse
		{
			set
			{
				// Acts only when the state changes, so repeated sets never register or remove the
				// receiver twice.
				if (!value && mBlockMouse)
				{
					this.Screen.InputManager.DeleteMouseReceiver(this);
					mBlockMouse = false;
				}
				else if (value && !mBlockMouse)
				{
					mBlockMouse = true;
					this.Screen.InputManager.AddMouseReceiver(this, 0);
				}
			}
		}

		public Color BorderColor
		{
			get
			{
				return this.mBorderColor;
			}
			set
			{
				this.mBorderColor = value;
			}
		}

		public bool Flicker
		{
			private get
			{
				return this.mFlicker;
			}
			set
			{
				this.mFlicker = value;
				this.mDrawRound = 0;
				// Any set restarts the round count and picks a new interval of between FlickerMin
				// and FlickerMax draws.
				this.mNextActiveDrawRound = this.Hackwork.Random.Next(FlickerMin, FlickerMax);
			}
		}

		public ToolTip(Hackwork h, Screens.Screen s) : base(h, s)
		{
			Position = Vector2.Zero;
			Dimension = Vector2.Zero;
			mLabel = new Label(h, s);
			mBlockMouse = false;
			mBorderColor = Color.White;
			mNextActiveDrawRound = this.Hackwork.Random.Next(FlickerMin, FlickerMax);
			mFlicker = true;
		}

		public ToolTip(Hackwork h, Screens.Screen s, Vector2 position, Vector2 dimension, bool blockMouse = false) : this(h, s)
		{
			Position = position;
			Dimension = dimension;
			BlockMouse = blockMouse;
		}
		
		public GuiElement Label
		{
			get
			{
				return this.mLabel;
			}
			set
			{
				mLabel = value;
                mLabel.Origin = Position + new Vector2(20, 20);
			}
		}

		public override void Draw()
		{
			// Draw frame around tooltip

			Color oldBorderColor = BorderColor;
			// Flicker only controls whether a sequence starts; a sequence already under way runs
			// to its end even after Flicker is cleared.
			if (this.Flicker)
			{
				// The guard against round 0 is needed because 0 is divisible by any interval and
				// would trigger a flicker at once.
				if (mDrawRound > 1 && mDrawRound%this.mNextActiveDrawRound == 0)
				{
					this.mFlickerDraw++;
				}
			}

			// On the start frame the counter reads 1 here and is then raised to 2. The border is
			// dark gray on the frames where it reads 4, 5, 9 and 10, which gives two 2-frame
			// blinks, and the sound is requested on each of those frames.
			if ((this.mFlickerDraw > 3 && this.mFlickerDraw < 6) || this.mFlickerDraw > 8)
			{
				this.BorderColor = Color.DarkGray;

				this.Hackwork.SoundManager.PlaySound("SoundEffects/electricity", 450, 0);
			}

			if (this.mFlickerDraw > 0)
			{
				this.mFlickerDraw++;
			}

			// The sequence ends once the counter passes 10; the counts reset and a new random
			// interval is chosen.
			if (this.mFlickerDraw > 10)
			{
				this.mDrawRound = 0;
				this.mFlickerDraw = 0;
				this.mNextActiveDrawRound = this.Hackwork.Random.Next(FlickerMin, FlickerMax);
			}

			Texture2D cornerTextureLeft = this.Screen.LoadOrGetContent<Texture2D>(CornerTextureLeft);
			Texture2D cornerTextureRight = this.Screen.LoadOrGetContent<Texture2D>(CornerTextureRight);
			Texture2D lineTextureTop = this.Screen.LoadOrGetContent<Texture2D>(LineTextureTop);
			Texture2D lineTextureLeft = this.Screen.LoadOrGetContent<Texture2D>(LineTextureLeft);
			// The 1x1 white texture is used only for the fill rectangle.
			Texture2D middlePixel = this.Screen.LoadOrGetContent<Texture2D>("Textures/WhitePixel");

			// Top corners sit on the top edge and bottom corners align with the bottom edge.
			// Straight lines span the gaps between the corner textures, and the vertical lines run
			// from the bottom of the top-right corner to the top of the bottom corners.
			Vector2 tlStart = new Vector2((int)Position.X, (int)Position.Y);
			Vector2 tlStartEndX = new Vector2((int)(Position.X + cornerTextureLeft.Width), (int)Position.Y);
			
			Vector2 tlRightStart = new Vector2((int)(Position.X + Dimension.X - cornerTextureRight.Width), (int)Position.Y);
			Vector2 tlRightStartEndY = new Vector2(tlRightStart.X, (int)(Position.Y + cornerTextureRight.Height));

			// bottom line stuff
			Vector2 blStart = new Vector2((int)Position.X, (int)(Position.Y + Dimension.Y - cornerTextureLeft.Height));
			Vector2 blStartEndX = new Vector2((int)(Position.X + cornerTextureLeft.Width), blStart.Y);

			Vector2 blRightStart = new Vector2((int)(Position.X + Dimension.X - cornerTextureRight.Width), (int)(Position.Y + Dimension.Y - cornerTextureRight.Height));

			this.Hackwork.SpriteBatch.Draw(
					cornerTextureLeft,
					new Rectangle((int)tlStart.X, (int)tlStart.Y, cornerTextureLeft.Width, cornerTextureLeft.Height),
					null,
					this.BorderColor,
					0.0f,
					Vector2.Zero,
					SpriteEffects.None,
					0.0f);

			this.Hackwork.SpriteBatch.Draw(
				cornerTextureLeft,
				new Rectangle((int)blStart.X, (int)blStart.Y, cornerTextureLeft.Width, cornerTextureLeft.Height),
				null,
				this.BorderColor,
				0.0f,
				Vector2.Zero,
				SpriteEffects.FlipVertically,
				0.0f);

			this.Hackwork.SpriteBatch.Draw(
					cornerTextureRight,
					new Rectangle((int)tlRightStart.X, (int)tlRightStart.Y, cornerTextureRight.Width, cornerTextureRight.Height),
					null,
					this.BorderColor,
					0.0f,
					Vector2.Zero,
					SpriteEffects.None,
					0.0f);

			this.Hackwork.SpriteBatch.Draw(
					cornerTextureRight,
					new Rectangle((int)blRightStart.X, (int)blRightStart.Y, cornerTextureRight.Width, cornerTextureRight.Height),
					null,
					this.BorderColor,
					0.0f,
					Vector2.Zero,
					SpriteEffects.FlipVertically,
					0.0f);


			// Lines between Corners

			// top line
			this.Hackwork.SpriteBatch.Draw(
				lineTextureTop,
				new Rectangle(
					(int)tlStartEndX.X,
					(int)tlStartEndX.Y,
					(int)(tlRightStart.X - tlStartEndX.X),
					lineTextureTop.Height),
				null,
				this.BorderColor,
				0.0f,
				Vector2.Zero,
				SpriteEffects.None,
				0.0f);

			this.Hackwork.SpriteBatch.Draw(
				lineTextureLeft,
				new Rectangle(
					(int)Position.X,
					(int)tlRightStartEndY.Y,
					lineTextureLeft.Width,
					(int)(blStart.Y - tlRightStartEndY.Y)),
				null,
				this.BorderColor,
				0.0f,
				Vector2.Zero,
				SpriteEffects.None,
				0.0f);

			// bottom line
			this.Hackwork.SpriteBatch.Draw(
				lineTextureTop,
				new Rectangle(
					(int)blStartEndX.X,
					(int)blStartEndX.Y,
					(int)(blRightStart.X - blStartEndX.X),
					lineTextureTop.Height),
				null,
				this.BorderColor,
				0.0f,
				Vector2.Zero,
				SpriteEffects.FlipVertically,
				0.0f);

			// The right line is the left-line texture flipped horizontally, drawn at the x where
			// the right corners begin.
			this.Hackwork.SpriteBatch.Draw(
				lineTextureLeft,
				new Rectangle(
					(int)tlRightStartEndY.X,
					(int)tlRightStartEndY.Y,
					lineTextureLeft.Width,
					(int)(blRightStart.Y - tlRightStartEndY.Y)),
				null,
				this.BorderColor,
				0.0f,
				Vector2.Zero,
				SpriteEffects.FlipHorizontally,
				0.0f);

			Vector2 filling = new Vector2((int)tlStartEndX.X, (int)tlRightStartEndY.Y);
			Vector2 fillingLength = new Vector2(
				(int)(blRightStart.X - tlStartEndX.X),
				(int)(blRightStart.Y - tlRightStartEndY.Y));

			// The fill covers the interior between the corners; an alpha of 139 out of 255 makes
			// it about 55 percent opaque black.
			this.Hackwork.SpriteBatch.Draw(
					middlePixel,
					new Rectangle((int)filling.X, (int)filling.Y, (int)fillingLength.X, (int)fillingLength.Y),
					new Color(0, 0, 0, 139));/* main color here */

			// The child is laid out again every frame: it takes the box size minus 20 pixels per
			// side, so a 300 by 120 tooltip gives a 260 by 80 child.
			this.mLabel.Position = Vector2.Zero;
			this.mLabel.Dimension = new Vector2(Dimension.X - 40, Dimension.Y - 40);
			this.mLabel.Origin = new Vector2(Position.X + 20, Position.Y + 20);
			mLabel.Draw();
			// Restoring the colour limits the dark-gray border to the single frame in which it was
			// set.
			this.BorderColor = oldBorderColor;
			this.mDrawRound++;
		}

		public bool ReceiveMouseEvent(MouseEvent e, MouseState s)
		{
			// Only left single clicks and mouse moves inside the box return true; every other
			// event returns false.
			if (e == MouseEvent.MouseSingleClickLeft || e == MouseEvent.MouseMove)
			{
				if (new Rectangle((int)Position.X, (int)Position.Y, (int)Dimension.X, (int)Dimension.Y).Contains(s.X, s.Y))
				{
					return true;
				}
			}
			return false;
		}

		public float DistanceFromCamera()
		{
			return 0;
		}

		public override void UnloadContent()
		{
			this.BlockMouse = false;
		}

		public override void Unserialized(Hackwork h)
		{
			base.Unserialized(h);
			mLabel.Unserialized(h);
		}
	}
}
