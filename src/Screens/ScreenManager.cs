/*
 * Holds the stack of active screens, with the last one added on top. Update and Draw run bottom to
 * top, and only the top screen is told it is not covered. AddScreen loads a screen's content,
 * RemoveScreen unloads it, and removing the final screen exits the game.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Hackwork.Screens
{
    public class ScreenManager
    {
        Hackwork mHackwork;

        List<Screen> mScreens;

        public ScreenManager(Hackwork h)
        {
            mHackwork = h;
            mScreens = new List<Screen>();
        }

        public void AddScreen(Screen s)
        {
            mScreens.Add(s);
            s.LoadContent();
        }

        public void RemoveScreen(Screen s)
        {
            s.UnloadContent();
            mScreens.Remove(s);
            // The newly exposed top screen has its stored input state reset.
            if (mScreens.Count > 0)
                mScreens[mScreens.Count - 1].InputManager.ResetLastInputState();

            if (mScreens.Count == 0) //the last screen was removed
            {
                mHackwork.Exit();
            }
        }

        public void Update()
        {
            for (int i = 0; i < mScreens.Count; i++)
            {
                // A screen is covered whenever it is not the last in the list; both calls receive
                // the same flag.
                mScreens[i].UpdatePassedTime(i != mScreens.Count - 1);
                mScreens[i].Update(i != mScreens.Count - 1);
            }
        }

        public void Draw()
        {
            foreach (Screen s in mScreens)
            {
                s.Draw();
            }
        }

        public void UnloadContent()
        {
            foreach (Screen s in mScreens)
            {
                s.UnloadContent();
            }
            mScreens.Clear();
        }

        ~ScreenManager()
        {
            // The finalizer unloads any screens the manager still holds.
            foreach (Screen s in mScreens)
            {
                s.UnloadContent();
            }
        }
    }
}
