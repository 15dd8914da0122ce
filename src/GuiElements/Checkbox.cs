/*
 * Draws a box image with a label beside it and flips its checked state when the box or label is
 * clicked. The constructor registers it as a mouse receiver and UnloadContent removes it.
 * ReceiveMouseEvent calls Toggle on a hit, which also raises a changed flag that callers read and
 * clear through Changed. Sizing comes from FitSizeToText, which reruns whenever the label changes.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Hackwork.Screens;
using Microsoft.Xna.Framework.Input;

namespace Hackwork.GuiElements {
    internal sealed class Checkbox : GuiElement, IMouseReceiver {
        private bool mChecked;
        private string mLabel;
        private string mFont;
        private bool mChanged;

        private Checkbox(Hackwork h, Screen s)
            : base(h, s) {
            mFont = "";
            mLabel = "";
            mChecked = false;
            Position = new Vector2(0, 0);
            Dimension = new Vector2(0, 0);
            mChanged = false;
            s.InputManager.AddMouseReceiver(this, 0);
        }

        public Checkbox(Hackwork h, Screen s, string label, bool check)
            : this(h, s) {
            mLabel = label;
            mChecked = check;
            FitSizeToText();
        }

        /// <summary>
        /// Reserves 22 pixels for the box and makes the area at least 22 high, so a label measuring
        /// 80 by 18 gives 102 by 22.
        /// </summary>
        private void FitSizeToText() {
            SpriteFont font;
            if (Font == "") {
                font = Screen.LoadOrGetContent<SpriteFont>("Fonts/Jura");
            } else {
                font = Screen.LoadOrGetContent<SpriteFont>(Font);
            }
            Vector2 size = font.MeasureString(mLabel);
            size.X = size.X + 22;
            if (size.Y < 22) size.Y = 22;
            Dimension = size;
        }

        public bool Checked {
            get { return mChecked; }
            set { mChecked = value; }
        }

        public string Label {
            get { return mLabel; }
            set { mLabel = value; FitSizeToText(); }
        }

        /// <summary>
        /// mFont has no setter and stays empty, so FitSizeToText measures with Fonts/Jura, the same
        /// font Draw always uses.
        /// </summary>
        private string Font {
            get { return mFont; }
        }

        /// <summary>
        /// Reading returns true only once per change; setting Checked directly does not raise the
        /// flag, only a click through Toggle does.
        /// </summary>
        public bool Changed {
            get {
                if (mChanged) {
                    mChanged = false;
                    return true;
                } else {
                    return false;
                }
            }
            set { mChanged = value; }
        }

        private void Toggle() {
            if (Checked) {
                Checked = false;
            } else {
                Checked = true;
            }
            mChanged = true;
        }

        public override void Draw() {
            Texture2D check;
            if (Checked) {
                check = Screen.LoadOrGetContent<Texture2D>("Textures/CheckboxChecked");
            } else {
                check = Screen.LoadOrGetContent<Texture2D>("Textures/CheckboxUnchecked");
            }

            SpriteFont font = Screen.LoadOrGetContent<SpriteFont>("Fonts/Jura");

            Hackwork.SpriteBatch.Draw(check, Origin + Position, Color.White);
            // The label starts 22 pixels right of the box, matching the width FitSizeToText adds.
            Hackwork.SpriteBatch.DrawString(font, mLabel, Origin + Position + new Vector2(22, 0), Color.White);
        }

        public override void UnloadContent() {
            Screen.InputManager.DeleteMouseReceiver(this);
        }


        /// <summary>
        /// Only single left clicks are considered; every other event returns false.
        /// </summary>
        public bool ReceiveMouseEvent(MouseEvent e, MouseState s) {
            if (e == MouseEvent.MouseSingleClickLeft) {
                // The hit area covers the box and the label, offset by Origin as in Draw.
                Rectangle r = new Rectangle((int)(Origin.X + Position.X), (int)(Origin.Y + Position.Y),
                                            (int)Dimension.X, (int)Dimension.Y);
                if (r.Contains(s.X, s.Y)) {
                    Toggle();
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Returns a fixed zero for the IMouseReceiver contract.
        /// </summary>
        public float DistanceFromCamera() {
            return 0.0f;
        }
    }
}
