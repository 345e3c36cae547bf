/*
 * Tests the splash, the title's commands, loading a save, minimizing and restoring the window, and
 * game over, all on the one game that the Game collection shares. Each test first moves that game
 * to a known scene, since earlier tests leave it anywhere, then presses pads and reads state on
 * the UI thread. QuitTests instead starts the game as a separate process with its own Xvfb and
 * window manager, ends it either by sending WM_DELETE_WINDOW or through StartupHook emptying the
 * scene, and requires exit code 0 with no exception on stderr.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using RGSS_XNA;
using Xunit;

namespace Tests
{
    [Collection("Game")]
    public class TitleTests
    {
        readonly GameSession game;
        public TitleTests(GameSession game) { this.game = game; }

        /// <summary>What the game's "return to title" does, from whatever scene is running; waits
        /// until the title's commands are open.</summary>
        Scene_Title ToTitle()
        {
            // The scene is made and started on the UI thread and returned, so callers can check
            // later that this very title is still the running scene.
            var title = game.On(() => { var t = new Scene_Title(); SceneManager.@goto(t); return t; });
            // Pads pressed before the commands are open would be lost, so this waits for the scene
            // switch and the open window both.
            game.WaitFor(() => SceneManager.scene == title && title.command_window != null && title.command_window.is_open);
            return title;
        }

        void DeleteSaves()
        {
            // Clears every slot from 0 to savefile_max - 1, so no save exists and Continue is
            // disabled.
            game.On(() => { for (int i = 0; i < DataManager.savefile_max; i++) DataManager.delete_save_file(i); });
        }

        IBG_PT StartSplash()
        {
            return game.On(() => { var s = new IBG_PT(); SceneManager.@goto(s); return s; });
        }

        static int Shown(IBG_PT splash)
        {
            // shown is private; it counts the splash images displayed so far.
            return (int)typeof(IBG_PT).GetField("shown", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(splash);
        }

        [Fact]
        public void Splash_shows_each_image_then_leads_to_the_title()
        {
            var splash = StartSplash();
            // 60 s, as the splash runs through each of its images before handing over.
            game.WaitFor(() => SceneManager.scene is Scene_Title, 60);
            // Reaching the title with shown at NumF means no image was skipped.
            Assert.Equal(IBG_PT.IBG.NumF, game.On(() => Shown(splash)));
        }

        [Fact]
        public void Holding_confirm_skips_the_splash_to_the_title()
        {
            var splash = StartSplash();
            // The hold starts only once the first image is up, so a skip leaves the count at
            // exactly 1.
            game.WaitFor(() => Shown(splash) == 1);
            game.Press("C", 1500);
            game.WaitFor(() => SceneManager.scene is Scene_Title);
            Assert.Equal(1, game.On(() => Shown(splash)));
        }

        [Fact]
        public void New_game_reaches_the_first_map_with_the_player_at_the_start()
        {
            ToTitle();
            game.WaitFor(() => SceneManager.scene is Scene_Title);
            // C acts on New Game, the cursor's default here.
            game.PressUntil("C", () => SceneManager.scene is Scene_Map);
            Assert.Equal(1, game.On(() => Globals.game_map.map_id));
            Assert.Equal((Globals.data_system.start_x, Globals.data_system.start_y), game.On(() => (Globals.game_player.x, Globals.game_player.y)));
        }

        [Fact]
        public void Continue_is_disabled_without_a_save()
        {
            DeleteSaves();
            var title = ToTitle();
            // Index 1 is Continue, disabled because DeleteSaves left no slot.
            Assert.False(game.On(() => title.command_window.command_enabled(1)));
            Assert.Equal(":new_game", game.On(() => title.command_window.current_symbol));
            // The cursor is moved onto the disabled command by code, since the pads would not stop
            // on it.
            game.On(() => title.command_window.select_symbol(":continue"));
            game.Press("C");
            game.Press("C");
            // Two presses on a disabled command change nothing: the same title runs and its
            // commands stay open.
            Assert.Same(title, game.On(() => SceneManager.scene));
            Assert.True(game.On(() => title.command_window.is_open));
        }

        [Fact]
        public void Continue_loads_the_save_and_returns_where_it_was_made()
        {
            DeleteSaves();
            game.NewGame();
            game.Teleport(20, 12, 4);
            // The save holds (20, 12) facing left; the teleport after it moves the player so that
            // loading is seen to restore the saved place.
            Assert.True(game.On(() => DataManager.save_game(0)));
            game.Teleport(5, 5, 2);
            var title = ToTitle();
            // With a save present the title opens on Continue.
            Assert.Equal(":continue", game.On(() => title.command_window.current_symbol));
            game.PressUntil("C", () => SceneManager.scene is Scene_Load);
            // Waiting for the spriteset means the map has been built from the loaded data before
            // the position is read.
            game.PressUntil("C", () => SceneManager.scene is Scene_Map map && map.spriteset != null);
            // Map 1 at the saved (20, 12) facing 4, not the (5, 5, 2) of the later teleport.
            Assert.Equal((1, 20, 12, 4), game.On(() => (Globals.game_map.map_id, Globals.game_player.x, Globals.game_player.y, Globals.game_player.direction)));
        }

        [Fact]
        public void Shutdown_minimizes_the_window_with_the_title_waiting_and_it_rebuilds_on_restore()
        {
            var title = ToTitle();
            // Kept to tell the old command window from the one built on restore.
            var commands = title.command_window;
            game.PressUntil("DOWN", () => commands.current_symbol == ":shutdown");
            game.Press("C");
            game.WaitFor(() => commands.is_close);
            // MoveTaskToBack minimizes the game's window; the game runs on in the background.
            game.WaitFor(() => game.WindowState().Contains("Iconic"));
            game.WaitFor(() => !SceneManager._xna_game.IsActive);
            Assert.Same(title, game.On(() => SceneManager.scene));
            // Restoring the window activates the game again (RpgmGame.OnActivated, then WakeUp),
            // which rebuilds the title with its commands.
            game.Restore();
            // A different object that is open shows the title rebuilt its commands rather than
            // reusing the closed ones.
            game.WaitFor(() => title.command_window != commands && title.command_window.is_open);
            Assert.Same(title, game.On(() => SceneManager.scene));
            Assert.Contains("Normal", game.WindowState());
        }

        [Fact]
        public void Game_over_when_an_event_kills_the_party_returns_to_the_title_with_confirm()
        {
            game.NewGame();
            // Event command 311 (Change HP): all actors, decrease by 9999, knockout allowed.
            game.On(() =>
            {
                var interpreter = new Game_Interpreter();
                // params is private; it is filled by reflection and the command run directly,
                // without an event list.
                typeof(Game_Interpreter).GetField("params", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(interpreter, new object[] { 0, 0, 1, 0, 9999, true });
                interpreter.command_311();
            });
            game.WaitFor(() => SceneManager.scene is Scene_Gameover);
            // 30 s, as the game-over screen may take a while before it takes C.
            game.PressUntil("C", () => SceneManager.scene is Scene_Title, 30);
        }
    }

    /// <summary>The game as its own process, on an X server of its own, closed as a window
    /// manager closes a window.</summary>
    public class QuitTests
    {
        [Fact]
        public void Closing_the_window_ends_the_game_cleanly()
        {
            // The game must still be running at 10 s for this close to be what ends it.
            RunGame(false, (display, game) => SendDeleteWindow(display, game.Id));
        }

        [Fact]
        public void The_scene_loop_ending_ends_the_game_cleanly()
        {
            // Nothing is done here: the startup hook empties the scene at 8 s, inside the 10 s
            // wait.
            RunGame(true, (display, game) => { });
        }

        /// <summary>Runs the game as its own process for 10 s (the splash), does end, and expects the
        /// game to end by itself with exit code 0 and no exception. With endSceneLoop, StartupHook
        /// (below) empties the scene in the game's process at that time.</summary>
        static void RunGame(bool endSceneLoop, Action<string, Process> end)
        {
            // The game is started from the folder of its own assembly as dotnet RGSSXNA.dll.
            string display, dir = Path.GetDirectoryName(typeof(RpgmGame).Assembly.Location);
            using (var xvfb = GameSession.StartXvfb(out display))
            {
                var wmInfo = new ProcessStartInfo("matchbox-window-manager", "-use_titlebar no") { RedirectStandardError = true };
                // Set on the child's start info only, so the test process and the shared session
                // keep their own display.
                wmInfo.Environment["DISPLAY"] = display;
                var wm = Process.Start(wmInfo);
                Thread.Sleep(1000);
                var info = new ProcessStartInfo("dotnet", "RGSSXNA.dll") { WorkingDirectory = dir, RedirectStandardError = true, RedirectStandardOutput = true };
                info.Environment["DISPLAY"] = display;
                info.Environment["ALSOFT_DRIVERS"] = "null,alsa";
                // A save root of its own, apart from the shared session's.
                info.Environment["RGSSXNA_SDCARD"] = Path.Combine(Path.GetTempPath(), "rgssxna-quit-" + Environment.ProcessId);
                // The runtime loads this test assembly into the game and calls
                // StartupHook.Initialize before the game's entry point.
                if (endSceneLoop) info.Environment["DOTNET_STARTUP_HOOKS"] = typeof(StartupHook).Assembly.Location;
                using (var game = Process.Start(info))
                {
                    try
                    {
                        // Both pipes are drained asynchronously so the game never blocks on a full
                        // pipe; stdout is read only to be discarded.
                        var stderr = game.StandardError.ReadToEndAsync();
                        game.StandardOutput.ReadToEndAsync();
                        Thread.Sleep(10000);
                        // In the close test an early exit fails here, with stderr as the message.
                        if (!endSceneLoop) Assert.False(game.HasExited, game.HasExited ? stderr.Result : "");
                        end(display, game);
                        Assert.True(game.WaitForExit(15000), "the game did not end");
                        // stderr is awaited only after exit, so it holds all the game wrote.
                        Assert.True(game.ExitCode == 0 && !stderr.Result.Contains("Exception"), game.ExitCode + " " + stderr.Result);
                    }
                    finally { if (!game.HasExited) game.Kill(); wm.Kill(); xvfb.Kill(); }
                }
            }
        }

        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11.so.6")] static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11.so.6")] static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, ref ClientMessage e);
        [DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr display);

        /// <summary>
        /// Matches the 64-bit XClientMessageEvent layout inside the 192-byte XEvent union that
        /// XSendEvent copies.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 192)]
        struct ClientMessage
        {
            [FieldOffset(0)] public int type;
            [FieldOffset(32)] public IntPtr window;
            [FieldOffset(40)] public IntPtr message_type;
            [FieldOffset(48)] public int format;
            [FieldOffset(56)] public IntPtr data0;
            [FieldOffset(64)] public IntPtr data1;
        }

        /// <summary>WM_DELETE_WINDOW to the game's window: what a window manager's close sends.</summary>
        static void SendDeleteWindow(string display, int pid)
        {
            var search = new ProcessStartInfo("xdotool", "search --pid " + pid) { RedirectStandardOutput = true };
            search.Environment["DISPLAY"] = display;
            string window;
            // The first window id xdotool finds for the game's process; an empty result means no
            // window and fails below.
            using (var p = Process.Start(search)) { window = p.StandardOutput.ReadToEnd().Split('\n')[0].Trim(); p.WaitForExit(); }
            Assert.NotEqual("", window);
            IntPtr d = XOpenDisplay(display);
            // 33 is X11's ClientMessage type; format 32 makes data a list of longs, the first
            // holding the WM_DELETE_WINDOW atom, as the WM_PROTOCOLS convention requires.
            var e = new ClientMessage { type = 33, window = (IntPtr)long.Parse(window), format = 32,
                message_type = XInternAtom(d, "WM_PROTOCOLS", false), data0 = XInternAtom(d, "WM_DELETE_WINDOW", false) };
            // With no propagation and an empty event mask, the X server sends the event to the
            // client that created the window, the game.
            XSendEvent(d, e.window, false, IntPtr.Zero, ref e);
            // Closing the display flushes the queued event to the server before the test waits for
            // the exit.
            XCloseDisplay(d);
        }
    }
}

/// <summary>Loaded into the game's own process by DOTNET_STARTUP_HOOKS (only the quit test sets
/// it): after 8 s it empties the scene on the UI thread, as a scene that leaves to no scene does.</summary>
public static class StartupHook
{
    /// <summary>
    /// The runtime calls this parameterless static Initialize for each type named StartupHook in
    /// the hooked assemblies, before the game's Main.
    /// </summary>
    public static void Initialize()
    {
        new System.Threading.Thread(() =>
        {
            // 8 s, so the scene is emptied before RunGame's 10 s wait ends.
            System.Threading.Thread.Sleep(8000);
            // Run on MonoGame's UI thread, between frames, as the game's own scene changes are; a
            // null scene ends the scene loop.
            Microsoft.Xna.Framework.Threading.BlockOnUIThread(() => RGSS_XNA.SceneManager.@goto(null));
        }) { IsBackground = true }.Start();
    }
}
