// Stand-in for the Android host: it does what Android does when the app is launched, creating
// the activity marked [Activity(MainLauncher = true)] and calling its OnCreate; and it lets the
// mouse stand in for the touch screen, which MonoGame's desktop build does not do by itself.
using System;
using System.Linq;
using System.Reflection;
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

    /// <summary>From the next frame on, the mouse's left button is a finger on the screen.</summary>
    internal static void TouchFromMouse()
    {
        TouchPanel.EnableMouseTouchPoint = true;
        var game = (Game)typeof(Game).GetProperty("Instance", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        game.Components.Add(new MouseTouch(game));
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
