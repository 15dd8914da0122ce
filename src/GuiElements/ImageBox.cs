/*
 * Draws one texture, looked up by content name through the screen. The texture is stretched over
 * the element's rectangle at Origin plus Position and tinted white with an adjustable alpha. A
 * null or empty image name turns Draw into a no-op.
 */
namespace Hackwork.GuiElements
{
    using System;
    using global::Hackwork.Screens;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    [Serializable]
    internal sealed class ImageBox : GuiElement
    {
        private string mImage;

        /// <summary>
        /// Opacity from 0 to 1, used as the alpha of the white tint; 1 draws the texture unchanged.
        /// </summary>
        public float Alpha { private get; set; }

        public ImageBox(Hackwork h, Screen s, string image)
            : base(h, s)
        {
            this.Position = new Vector2(0, 0);
            // The size stays 100 by 100 until the owner sets Dimension.
            this.Dimension = new Vector2(100, 100);
            this.mImage = image;
            this.Alpha = 1;
        }

        public string Image
        {
            set
            {
                this.mImage = value;
            }
        }

        public override void Draw()
        {
            if (String.IsNullOrEmpty(this.mImage))
            {
                return; 
            }

            Texture2D tex = this.Screen.LoadOrGetContent<Texture2D>(this.mImage);
            var color = new Color(1, 1, 1, Alpha);

            // Origin plus Position and the float sizes are truncated to whole pixels for the
            // destination rectangle.
            this.Hackwork.SpriteBatch.Draw(
                    tex,
                    new Rectangle((int)(this.Origin.X + Position.X), (int)(this.Origin.Y + Position.Y), (int)this.Dimension.X, (int)Dimension.Y),
                    null,
                    color,
                    0.0f,
                    new Vector2(0, 0),
                    SpriteEffects.None,
                    1f);
        }

        public override void UnloadContent()
        {
        }
    }
}
