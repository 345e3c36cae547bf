using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using RGSS_XNA;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The real game, started as the program starts it (its entry point: the Android host's
    /// launcher, Activity1.OnCreate), on a thread of its own, on an X server of its own with a
    /// window manager, at the 960x640 screen the Android stand-in reports. Tests look at and set
    /// the game's state between frames on the game's UI thread, and touch the on-screen pads with
    /// the mouse, as a player does.
    /// </summary>
    public sealed class GameSession : IDisposable
    {
        readonly string display;
        readonly Between between = new Between();
        readonly Process xvfb, wm;
        readonly Thread ui;
        public readonly string SaveRoot = Path.Combine(Path.GetTempPath(), "rgssxna-tests-" + Environment.ProcessId);

        public GameSession()
        {
            xvfb = StartXvfb(out display);
            SetEnv("DISPLAY", display);
            SetEnv("ALSOFT_DRIVERS", "null,alsa");
            SetEnv("RGSSXNA_SDCARD", SaveRoot);
            wm = Process.Start(new ProcessStartInfo("matchbox-window-manager", "-use_titlebar no") { RedirectStandardError = true });
            Thread.Sleep(1000); // the window manager is ready before the game's window appears
            ui = new Thread(() =>
            {
                // This thread is MonoGame's UI thread, whichever thread touched its Threading first.
                typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading")
                    .GetField("_mainThreadId", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Environment.CurrentManagedThreadId);
                typeof(RpgmGame).Assembly.EntryPoint.Invoke(null, new object[0]);
            }) { IsBackground = true, Name = "UI" };
            ui.Start();
            try
            {
                Game game = null;
                for (int i = 0; i < 600 && (game = (Game)typeof(Game).GetProperty("Instance", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)) == null; i++) Thread.Sleep(50);
                Microsoft.Xna.Framework.Threading.BlockOnUIThread(() => game.Components.Add(between));
                for (int i = 0; !On(() => SceneManager.scene is Scene_Title); i++)
                {
                    Assert.True(i < 12, "the game did not reach the title");
                    Thread.Sleep(5000);
                    // The window manager now and then leaves the window unmapped, so it never gets the focus.
                    Xdotool("search --name RGSSXNA windowmap windowfocus");
                }
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
        }

        // SDL and OpenAL read the process's own environment, which Environment.SetEnvironmentVariable
        // does not change on Linux.
        [System.Runtime.InteropServices.DllImport("libc")] static extern int setenv(string name, string value, int overwrite);
        static void SetEnv(string name, string value) { Environment.SetEnvironmentVariable(name, value); setenv(name, value, 1); }

        /// <summary>The running scene's window (field or property) of that name, null while there is none.</summary>
        public static T Window<T>(string name) where T : class
        {
            for (var t = SceneManager.scene?.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return (T)f.GetValue(SceneManager.scene);
                var p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (p != null) return (T)p.GetValue(SceneManager.scene);
            }
            return null;
        }

        /// <summary>Xvfb on a display of its own choosing, returned once it takes clients (a socket
        /// file left by a killed server would not say so).</summary>
        internal static Process StartXvfb(out string display)
        {
            var xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -screen 0 960x640x24 -nolisten tcp") { RedirectStandardOutput = true, RedirectStandardError = true });
            display = ":" + xvfb.StandardOutput.ReadLine();
            return xvfb;
        }

        /// <summary>Runs what the tests hand it on the UI thread after the game's step, while the
        /// game's fiber waits for the next frame.</summary>
        sealed class Between : IGameComponent, IUpdateable
        {
            readonly System.Collections.Concurrent.BlockingCollection<Action> queue = new System.Collections.Concurrent.BlockingCollection<Action>();
            public void Post(Action a) { queue.Add(a); }
            public void Initialize() { }
            public void Update(GameTime gameTime) { while (queue.TryTake(out var a)) a(); }
            public bool Enabled => true;
            public int UpdateOrder => 0;
            public event EventHandler<EventArgs> EnabledChanged { add { } remove { } }
            public event EventHandler<EventArgs> UpdateOrderChanged { add { } remove { } }
        }

        /// <summary>Runs on the game's UI thread between two frames.</summary>
        public T On<T>(Func<T> f)
        {
            if (Microsoft.Xna.Framework.Threading.IsOnUIThread()) return f();   // already between frames
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                between.Post(() => { try { result = f(); } catch (Exception e) { error = e; } done.Set(); });
                Assert.True(done.Wait(30000), "the game took no step for 30 s");
            }
            if (error != null) throw new Exception("in the game: " + error.Message, error);
            return result;
        }

        public void On(Action a) { On(() => { a(); return 0; }); }

        public void WaitFor(Func<bool> condition, int seconds = 20)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!On(condition))
            {
                Assert.True(DateTime.Now < end, "timed out waiting for the game");
                Thread.Sleep(50);
            }
        }

        /// <summary>An empty scene. A scene changed from outside still finishes its frame, and a
        /// map's frame reads the new scene as its own when that is a map without a spriteset yet.</summary>
        sealed class Pause : Scene_Base { internal bool running; internal override void update() { running = true; base.update(); } }

        /// <summary>What the title's New Game does, from whatever scene is running (a battle too),
        /// by way of an empty scene; then the map runs and has faded in.</summary>
        public void NewGame()
        {
            var pause = new Pause();
            On(() => SceneManager.@goto(pause));
            // A scene left waiting on its message lets go only once the message is gone.
            for (int i = 0; i < 200 && !On(() => pause.running); i++)
            {
                On(() => { Globals.game_message.clear(); Globals.game_message.visible = false; });
                Thread.Sleep(50);
            }
            Assert.True(On(() => pause.running), "still in " + On(() => SceneManager.scene?.GetType().Name));
            On(() =>
            {
                SceneManager.clear();
                DataManager.setup_new_game();
                Globals.game_map.autoplay();
                SceneManager.@goto(new Scene_Map());
            });
            WaitFor(() => SceneManager.scene is Scene_Map map && map.spriteset != null && !Graphics.transitioning);
        }

        /// <summary>Puts the player on the current map at (x, y), facing d (2 down, 4 left, 6 right, 8 up).</summary>
        public void Teleport(int x, int y, int d)
        {
            On(() => { Globals.game_player.moveto(x, y); Globals.game_player.set_direction(d); });
        }

        /// <summary>Pads: the right pad's quadrants are C (lower right), B (lower left) and A (upper
        /// right); the left pad takes a direction.</summary>
        public void Press(string button, int ms = 120)
        {
            var pads = (Rectangle[])typeof(Input).GetField("DPadDests", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Rectangle r = pads[button == "C" ? 5 : button == "B" ? 4 : button == "A" ? 6 : 0];
            int x = r.Center.X, y = r.Center.Y, d = r.Width / 3;
            if (button == "UP") y -= d; else if (button == "DOWN") y += d; else if (button == "LEFT") x -= d; else if (button == "RIGHT") x += d;
            Xdotool("mousemove " + x + " " + y + " mousedown 1");
            Thread.Sleep(ms);
            Xdotool("mouseup 1");
            Thread.Sleep(150);
        }

        /// <summary>Presses the button until the condition holds: a window may not take input yet
        /// while it opens or a scene fades in.</summary>
        public void PressUntil(string button, Func<bool> condition, int seconds = 20)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!On(condition))
            {
                Assert.True(DateTime.Now < end, "timed out pressing " + button);
                Press(button);
                for (int i = 0; i < 10 && !On(condition); i++) Thread.Sleep(50);
            }
        }

        public void Screenshot(string name)
        {
            Run("import", "-window root " + Path.Combine(Path.GetTempPath(), name + ".png"));
        }

        /// <summary>The game window's WM_STATE as the window manager keeps it (Normal, Iconic).</summary>
        public string WindowState()
        {
            return Run("xprop", "-id " + Run("xdotool", "search --pid " + Environment.ProcessId).Split('\n')[0] + " WM_STATE");
        }

        /// <summary>Maps and activates the game's window again, as switching back to the app does.</summary>
        public void Restore() { Xdotool("search --pid " + Environment.ProcessId + " windowmap windowactivate"); }

        static void Xdotool(string args) { Run("xdotool", args); }

        static string Run(string file, string args)
        {
            using (var p = Process.Start(new ProcessStartInfo(file, args) { RedirectStandardError = true, RedirectStandardOutput = true }))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        public void Dispose()
        {
            // The game ends first, as when its window is closed; then its X server.
            if (ui.IsAlive && SceneManager._xna_game != null)
            {
                On(() => SceneManager._xna_game.Exit());
                ui.Join(10000);
            }
            foreach (var p in new[] { wm, xvfb }) { try { p.Kill(); } catch (Exception) { } }
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameSession> { }
}
