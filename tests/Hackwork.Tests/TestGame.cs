using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Hackwork.GameObjects;
using Hackwork.GuiElements;
using Hackwork.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Hackwork.Tests
{
    /// <summary>
    /// Starts the real game for a test, with APPDATA in a folder of the test's own, and reaches into its screen stack.
    /// </summary>
    static class TestGame
    {
        /// <summary>
        /// A new empty folder to serve as APPDATA.
        /// </summary>
        public static string NewAppData()
        {
            string dir = Path.Combine(Path.GetTempPath(), "hackwork-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Creates the game with APPDATA at the given folder (a new one when null) and runs its first frame.
        /// </summary>
        public static Hackwork Start(string appData = null, bool benchmark = false)
        {
            Environment.SetEnvironmentVariable("APPDATA", appData ?? NewAppData());
            Hackwork h = new Hackwork(benchmark, 800, 600);
            // A disposed game's music handler would play its disposed song when the song ends, and its screen
            // manager's finalizer would unload the screens left on it from the finalizer thread; a game process
            // ends before either can happen.
            h.Disposed += delegate
            {
                typeof(MediaPlayer).GetField("MediaStateChanged", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                GC.SuppressFinalize(h.ScreenManager);
            };
            h.RunOneFrame();
            return h;
        }

        /// <summary>
        /// The game's screens, bottom first.
        /// </summary>
        public static List<Screen> Screens(Hackwork h)
        {
            return (List<Screen>)typeof(ScreenManager).GetField("mScreens", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(h.ScreenManager);
        }

        /// <summary>
        /// The topmost screen.
        /// </summary>
        public static Screen Top(Hackwork h)
        {
            List<Screen> screens = Screens(h);
            return screens[screens.Count - 1];
        }

        /// <summary>
        /// Runs that many frames.
        /// </summary>
        public static void Frames(Hackwork h, int n = 2)
        {
            for (int i = 0; i < n; ++i)
                h.RunOneFrame();
        }

        /// <summary>
        /// Left-clicks a mouse receiver at the given point, as the input manager reports a click.
        /// </summary>
        public static bool Press(IMouseReceiver r, Vector2 at)
        {
            MouseState s = new MouseState((int)at.X, (int)at.Y, 0, ButtonState.Pressed, ButtonState.Released,
                ButtonState.Released, ButtonState.Released, ButtonState.Released);
            return r.ReceiveMouseEvent(MouseEvent.MouseSingleClickLeft, s);
        }

        /// <summary>
        /// Left-clicks the button, then runs frames until the screen has handled it.
        /// </summary>
        public static void Click(Hackwork h, Button b, int frames = 2)
        {
            Assert.True(Press(b, Field<Vector2>(b, "mOrigin") + b.Position + new Vector2(2, 2)));
            Frames(h, frames);
        }

        /// <summary>
        /// Starts a skirmish through the main menu and runs it until its map is made.
        /// </summary>
        public static GameScreen StartSkirmish(Hackwork h)
        {
            Click(h, Field<Button>(Top(h), "mSkirmishButton"));
            Click(h, Field<Button>(Top(h), "mStartGameBtn"), 4);
            return (GameScreen)Top(h);
        }

        /// <summary>
        /// Every node of the game's map.
        /// </summary>
        public static List<Node> Nodes(GameScreen g)
        {
            return Field<List<Node>>(g.Graph, "mNodes");
        }

        /// <summary>
        /// A private field of a project object, for what no member shows.
        /// </summary>
        public static T Field<T>(object o, string name)
        {
            Type t = o.GetType();
            FieldInfo f = null;
            while (f == null && t != null)
            {
                f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                t = t.BaseType;
            }
            return (T)f.GetValue(o);
        }
    }
}
