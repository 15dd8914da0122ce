using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Hackwork.GuiElements
{
    /// <summary>
    /// This class lets the user choose one of nine colors.
    /// This is used in the NewGameScreen to let the user decide what color the player's virobot will have in a match.
    /// </summary>
    internal sealed class ColorPicker : GuiElement
    {
        Button mButton;
        int mColorIndex;
        bool mChanged;

        public ColorPicker(Hackwork h, Screens.Screen s) :
            base(h, s)
        {
            mColorIndex = 0;
            Dimension = new Vector2(30, 20);
            Position = new Vector2(0, 0);
            mButton = new Button(h, s);
        }

        public ColorPicker(Hackwork h, Screens.Screen s, int colorIndex) :
            this(h, s)
        {
            mColorIndex = colorIndex;
        }

        public int ColorIndex
        {
            get { return mColorIndex; }
            set { mColorIndex = value; }
        }

        public bool Changed
        {
            // Reading Changed resets it, so each click is reported only once.
            get { var v = mChanged; mChanged = false; return v; }
        }

        public static int NumColors
        {
            get { return sColors.Length; }
        }

        public Color ToColor()
        {
            return sColors[mColorIndex];
        }

        static private Color[] sColors = { 
            Color.Blue, 
            Color.Green, 
            Color.Red, 
            Color.Brown, 
            Color.Orange, 
            Color.CornflowerBlue,
            Color.Yellow, 
            Color.Violet,
            Color.Pink
        };

        public override void Draw()
        {
            // The button only catches clicks. It is kept over the picker's bounds every frame and
            // draws nothing of its own.
            mButton.Label = "";
            mButton.Position = Position;
            mButton.Dimension = Dimension;

            if (mButton.WasClickedOnce)
            {
                // Each click moves to the next colour and wraps around after the ninth, back to
                // index 0.
                mColorIndex = (mColorIndex + 1) % sColors.Length;
                mChanged = true;
            }

            // The white pixel tinted with the chosen colour, stretched over the picker's rectangle.
            Texture2D dummyTexture = Screen.LoadOrGetContent<Texture2D>("Textures/WhitePixel");
            Hackwork.SpriteBatch.Draw(dummyTexture, new Rectangle((int)Position.X, (int)Position.Y, (int)Dimension.X, (int)Dimension.Y), sColors[mColorIndex]);
        }

        public override void UnloadContent()
        {
            mButton.UnloadContent();
        }
    }
}
