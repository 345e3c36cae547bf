// Stand-in for the Android host: it does what Android does when the app is launched, creating
// the activity marked [Activity(MainLauncher = true)] and calling its OnCreate; it minimizes the
// game's window when the activity moves to the background; it lets the mouse stand in for the
// touch screen, which MonoGame's desktop build does not do by itself; and it shows frames at a
// phone screen's 60 Hz, which an X server without vertical retrace does not.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Android.App;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

static class AndroidHost
{
    static void Main()
    {
        Type launcher = Assembly.GetExecutingAssembly().GetTypes()
            .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        var activity = (Activity)Activator.CreateInstance(launcher);
        launcher.GetMethod("OnCreate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(activity, new object[] { null });
    }

    /// <summary>From the next frame on, the mouse's left button is a finger on the screen, and
    /// frames come at 60 Hz.</summary>
    internal static void TouchFromMouse()
    {
        TouchPanel.EnableMouseTouchPoint = true;
        var game = (Game)typeof(Game).GetProperty("Instance", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        game.Components.Add(new MouseTouch(game));
        game.Components.Add(new Refresh(game));
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void SdlWindowCall(IntPtr window);

    /// <summary>SDL_MinimizeWindow from the SDL that MonoGame loaded (its own on x64, the system's
    /// elsewhere).</summary>
    internal static void Minimize(GameWindow window)
    {
        var sdl = (IntPtr)typeof(Game).Assembly.GetType("Sdl").GetField("NativeLibrary", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
        Marshal.GetDelegateForFunctionPointer<SdlWindowCall>(NativeLibrary.GetExport(sdl, "SDL_MinimizeWindow"))(window.Handle);
    }

    sealed class Refresh : GameComponent
    {
        readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        long frames;

        public Refresh(Game game) : base(game) { }

        public override void Update(GameTime gameTime)
        {
            frames++;
            long due = frames * System.Diagnostics.Stopwatch.Frequency / 60;
            if (clock.ElapsedTicks > due + System.Diagnostics.Stopwatch.Frequency / 4) frames = clock.ElapsedTicks * 60 / System.Diagnostics.Stopwatch.Frequency; // fell behind: no catching up
            while (clock.ElapsedTicks < due) System.Threading.Thread.Sleep(1);
        }
    }

    sealed class MouseTouch : GameComponent
    {
        static readonly MethodInfo add_event = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.Static | BindingFlags.NonPublic, null,
            new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2), typeof(bool) }, null);
        bool down;

        public MouseTouch(Game game) : base(game) { }

        public override void Update(GameTime gameTime)
        {
            MouseState mouse = Mouse.GetState();
            bool now = mouse.LeftButton == ButtonState.Pressed;
            if (now || down)
            {
                var state = !now ? TouchLocationState.Released : down ? TouchLocationState.Moved : TouchLocationState.Pressed;
                add_event.Invoke(null, new object[] { 1, state, new Vector2(mouse.X, mouse.Y), true });
            }
            down = now;
        }
    }
}
