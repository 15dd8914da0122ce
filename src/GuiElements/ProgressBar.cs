/*
 * A horizontal bar split into coloured segments, laid left to right from Origin plus Position.
 * Each entry of Percentages is a fraction of the bar's width, and the entry of Colors at the same
 * index tints that segment.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Hackwork.Screens;
using Microsoft.Xna.Framework.Content;

namespace Hackwork.GuiElements
{
	[Serializable]
	/// <summary>
	///  Represents a bar with one or more colors. A percentage value indicates the amount of colors to display
	/// </summary>
	internal sealed class ProgressBar:GuiElement
	{		 
		private float Percentage {
			// Replaces any multi-segment array with a single share clamped to 0..1, so 1.4 becomes
			// 1 and -0.2 becomes 0.
			set{ this.mPercentages = new float [1];
			    this.mPercentages[0] = value;
				if (value > 1)
					this.mPercentages[0] = 1.0f;
				if (value < 0)
					this.mPercentages[0] = 0.0f;
			}
		}

		public float[] Percentages
		{
			get { return mPercentages; }
			set { mPercentages = value; }

		}

		private Color[] Colors
		{
			get { return mColors; }
			set { mColors = value; }

		}

		public string Texture 
		{
			get { return mTextureName; }
			set { mTextureName = value; }
		}

		private string mTextureName;
		

		private float[] mPercentages;
		private Color[] mColors;

		private ProgressBar(Hackwork h, Screen s)
			:base(h,s)
		{
			mTextureName = "Textures/ProgressBar";
			this.Percentage = 0.0f;
			this.Position = Vector2.Zero;
			this.Dimension = Vector2.Zero;
			this.Colors = new Color[2];
			mColors[0] = Color.White;
			mColors[1] = Color.Black;
		}
		/// <summary>
		/// Percentages keeps the single share of 0 set by the private constructor, so the bar draws
		/// only a zero-width segment until Percentages is assigned.
		/// </summary>
		public ProgressBar(Hackwork h, Screen s, Vector2 position, Vector2 dimension, Color[] colors)
			:this(h,s)
		{
			this.Position = position;
			this.Dimension = dimension;
			this.Colors = colors;

		}
		public ProgressBar(Hackwork h, Screen s, Vector2 position, Vector2 dimension, Color leftColor,Color rightColor,float percentage)
			: this(h,s)
		{
			this.Position = position;
			this.Dimension = dimension;
			// The value is clamped first, so a percentage of 0.3 yields shares {0.3, 0.7} and 1.5
			// yields {1, 0}.
			this.Percentage = percentage;//in Percent
			// The right color fills the rest of the bar.
			this.Percentages = new float[] { mPercentages[0], 1.0f - mPercentages[0] };
			this.Colors = new Color[2];
			this.Colors[0] = leftColor;
			this.Colors[1] = rightColor;
		}

		public override void Draw()
		{
			// A bar with fewer colours than shares is not drawn at all, because indexing past the
			// end of the colour array would fail.
			if (mColors.Length < mPercentages.Length)
				return;

			int offset =(int)(this.Origin.X + this.Position.X);
			for (int i = 0; i < mPercentages.Length; i++) {
				
				// With Origin.X+X=100, width 200 and percentages {0.25, 0.5}, segments span 100..150
				// and 150..250.
				int newOffset =(int)(offset + this.mPercentages [i] * this.Dimension.X);
				
				this.Hackwork.SpriteBatch.Draw(Screen.LoadOrGetContent<Texture2D>(mTextureName), new Rectangle(offset, (int)(this.Origin.Y + this.Position.Y), newOffset-offset, (int)this.Dimension.Y), mColors[i]);

				offset = newOffset;
			}
		}

		public override void UnloadContent() {
		}
	}
}
