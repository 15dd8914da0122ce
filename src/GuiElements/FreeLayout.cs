using System;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Hackwork.Screens;

namespace Hackwork.GuiElements
{
	/// <summary>
	/// Represents a container for arbitrary amount of gui elements. All elements are drawn around a certain origins.
	/// </summary>
	[Serializable]
	internal sealed class FreeLayout:GuiElement
	{
		List<GuiElement> mElements;



		public override Vector2 Position
		{
			get { return base.Position; }
			set 
			{ 
				base.Position = value; 
				// Children store an absolute origin, so moving the layout must push the new origin
				// down.
				UpdateOrigins(); 
			}
		}

		public override Vector2 Origin
		{
			// Getter is protected so only the layout and subclasses read the origin.
			protected get { return base.Origin; }
			set 
			{ 
				base.Origin = value; 
				UpdateOrigins(); 
			}
		}




		public FreeLayout(Hackwork h, Screen s)
			:base(h,s)
		{
			mElements = new List<GuiElement>();
			this.Position = new Vector2(0, 0);
			this.Dimension = new Vector2(0, 0);
		}

		/// <summary>
		/// Adds a gui element with its origin being to the origin of this layout.
		/// </summary>
		/// <param name="e">The element to be added to this layout.</param>
		public void AddElement(GuiElement e)
		{
			mElements.Add(e); 
			// Dimension is the bottom-right extent of elements measured from the layout's own
			// origin.
			float newX = e.Position.X + e.Dimension.X;
			float newY = e.Position.Y + e.Dimension.Y;

			if (newX > this.Dimension.X)
			{
                this.Dimension = new Vector2(newX, this.Dimension.Y);
			}
			if (newY > this.Dimension.Y)
			{
				this.Dimension = new Vector2(this.Dimension.X, newY);
			}
			// Adding the same element twice stores it twice and draws it twice.
			e.Origin = this.Origin + this.Position;

		}

		public void Clear()
		{
			mElements.Clear();
		}

		public override void Draw()
		{
			foreach (GuiElement e in mElements)
			{
				// Origin is refreshed every draw so children track changes made without the
				// setters.
				e.Origin = Origin + Position ;
				e.Draw();
			}
				
		}

		/// <summary>
		/// Unloads the contents of all elements added to the free layout
		/// </summary>
		public override void UnloadContent()
		{
			foreach (GuiElement e in mElements)
			{
				e.UnloadContent();
			}
		}

		private void UpdateOrigins()
		{
			// The base constructor may set Position before the list exists.
			if (mElements == null)
				return;
			for (int i = 0; i < mElements.Count; i++)
			{
				mElements[i].Origin = Origin + Position;
			}
		}

		public override void Unserialized(Hackwork h)
        {
			base.Unserialized(h);
			// Children hold their own game reference, so each needs restoring after load.
			foreach (GuiElement e in this.mElements)
				e.Unserialized(h);
        }
	}
}
