/*
 * Renders a string in a sprite font and can also type a string out one character at a time.
 * Setting Text, Font or Scale remeasures the string and stores the scaled size in Dimension.
 * BreakText wraps text against the current Dimension.X. WriteTextSlowly queues wrapped text; each
 * Draw first renders the current text and then, once enough screen time has built up, moves the
 * next queued character into it.
 */
namespace Hackwork.GuiElements
{
    using System;
    using System.Collections.Generic;
    using global::Hackwork.Screens;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    [Serializable]
    public sealed class Label : GuiElement
    {
        private string mText, mTextToWriteSlowly;
        private float mStepTime;
        private bool mPlaySound;
        private float mAccumulatedTime;
        private string mFont;
        private float mScale;

        /// <summary>
        /// The sprite batch is not serialized; after deserialization Draw restores it from Hackwork
        /// when it is null.
        /// </summary>
        [NonSerialized]
        private SpriteBatch mSpriteBatch;

        /// <summary>
        /// mLastText holds the text that was last wrapped and mLastWritten holds the string that
        /// was last drawn; together they let Draw skip rewrapping when the text has not changed.
        /// </summary>
        private string mLastText;
        private string mLastWritten;

        public Color Color { private get; set; }

        public bool AutoWordBreak { get; set; }

        public Label(Hackwork h, Screen s) : base(h, s)
        {
            this.mText = String.Empty;
            this.mFont = "Fonts/Jura";
            mTextToWriteSlowly = String.Empty;
            this.Color = new Color(255, 255, 255);
            this.mScale = 1;
            // There is no text yet, so the size starts at zero; BreakText against a zero width
            // puts every word on its own line.
            this.Dimension = Vector2.Zero;
            this.mSpriteBatch = h.SpriteBatch;
        }

        public Label(Hackwork h, Screen s, string text, string font, Color color, float scale)
            : base(h, s)
        {
            this.mText = text;
            mTextToWriteSlowly = String.Empty;
            this.mFont = font;
            this.Color = color;
            this.mScale = scale;

            if (String.IsNullOrEmpty(this.Font))
            {
                this.Font = "Fonts/Jura";
            }

            this.Dimension = this.GetTextDimension();
            this.mSpriteBatch = h.SpriteBatch;
        }

        /// <summary>
        /// Gets the Text dimension.
        /// </summary>
        private Vector2 GetTextDimension()
        {
            // Measuring loads the font through the screen, so Font must name loadable content
            // whenever Text, Font or Scale is set.
            var font = this.Screen.LoadOrGetContent<SpriteFont>(this.Font);
            var dim = font.MeasureString(this.Text);
            dim *= this.Scale;
            return dim; 
        }

        /// <summary>
        /// Clears the visible text and queues the new text. Wrapping happens once here, against the
        /// current Dimension.X. AutoWordBreak is then switched off, so Draw shows the partial text
        /// as it is instead of rewrapping it.
        /// </summary>
        public void WriteTextSlowly(string text, float stepTime, bool autoBreakWords = true, bool playSound = true)
        {
            mText = String.Empty;
            
            if (autoBreakWords)
            {
                mTextToWriteSlowly = this.BreakText(text);
            }
            else
            {
                mTextToWriteSlowly = text;
            }

            mStepTime = stepTime;
            mAccumulatedTime = 0;
            mPlaySound = playSound;
            this.AutoWordBreak = false;
        }

        public string Text
        {
            get
            { 
                return this.mText; 
            }
            set
            { 
                this.mText = value;
                this.Dimension = this.GetTextDimension();
            }
        }

        public string TextToWrite
        {
            get
            {
                return mTextToWriteSlowly;
            }
        }

        public string Font
        {
            private get
            {
                return this.mFont;
            }
            set
            {
                this.mFont = value;
                this.Dimension = this.GetTextDimension();
            }
        }

        public float Scale
        {
            private get
            {
                return this.mScale;
            }
            set
            {
                this.mScale = value;
                this.Dimension = this.GetTextDimension();
            }
        }

        private string BreakText(string text)
        {
            // Greedy wrap on single spaces: words are added to a line while its scaled width stays
            // below Dimension.X, and a line always takes its first word even when that word alone
            // is too wide. Example with width 100, where "aa bb" measures 90 and "aa bb cc"
            // measures 130: the result is "aa bb\ncc\n".
            string[] words = text.Split(new char[] { ' ' });
            var lines = new List<string>();
            int lineIndex = 0;
            lines.Add(String.Empty);
            var font = this.Font == "" ? this.Screen.LoadOrGetContent<SpriteFont>("Fonts/Jura") : this.Screen.LoadOrGetContent<SpriteFont>(this.Font);

            // Break the text as long, until the text fits into the welcomebox.
            for (int i = 0; i < words.Length; i++)
            {
                // empty lines
                if (lines[lineIndex] == "")
                {
                    lines[lineIndex] += words[i];
                    continue;
                }

                string candidate = lines[lineIndex] + " " + words[i];
                float width = font.MeasureString(candidate).X * this.mScale;

                // write words in the same row.
                if (width < this.Dimension.X)
                {
                    lines[lineIndex] = candidate;
                }
                else
                {
                    // start writing in a new row.
                    lineIndex++;
                    lines.Add(String.Empty);
                    // Stepping back retries the same word on the new empty line.
                    i--;
                }
            }

            string textOutput = String.Empty;

            // Every line, the last one included, ends with a newline.
            foreach (var line in lines)
            {
                textOutput += line + "\n";
            }

            return textOutput;
        }

        public override void Draw()
        {
            if (this.mSpriteBatch == null)
                this.mSpriteBatch = this.Hackwork.SpriteBatch;

            SpriteFont font;

            if (this.Font == "")
            {
                font = this.Screen.LoadOrGetContent<SpriteFont>("Fonts/Jura");
            }
            else
            {
                font = this.Screen.LoadOrGetContent<SpriteFont>(this.Font);
            }

            var text = this.mText;

            // Rewraps only when the text differs from the last wrapped text; otherwise the stored
            // wrapped string is reused.
            if (this.AutoWordBreak && (this.mLastText == null || (this.mLastText != null && this.mLastText != this.mText)))
            {
                this.mLastText = this.mText;
                text = this.BreakText(this.mText);
            }
            else if (this.AutoWordBreak && this.mLastText == this.mText)
            {
                text = this.mLastWritten;
            }

            this.mLastWritten = text;

            this.mSpriteBatch.DrawString(
                font,
                text,
                this.Origin + this.Position,
                this.Color,
                0.0f,
                new Vector2(0, 0),
                this.Scale,
                SpriteEffects.None,
                0.99f);

            // Typing runs after the text is drawn, so a newly added character appears on the next
            // frame.
            if (mTextToWriteSlowly != "")
            {
                mAccumulatedTime += (float)Screen.PassedTime.TotalMilliseconds;

                if (mAccumulatedTime >= mStepTime)
                {
                    // Subtracting the step keeps the leftover time, and at most one character is
                    // added per Draw. With a 50 ms step and 16 ms frames, the fourth frame reaches
                    // 64 ms, adds a character and carries 14 ms forward.
                    mAccumulatedTime -= mStepTime;
                    this.mText += mTextToWriteSlowly[0];
                    mTextToWriteSlowly = mTextToWriteSlowly.Substring(1);

                    if (mPlaySound)
                    {
                        this.Hackwork.SoundManager.PlaySound("SoundEffects/WriteTextSound", 0, 0);
                    }
                }
            }
        }

        public override void UnloadContent()
        {
        }
    }
}
