// Stand-in for MonoGame's Android build, whose Microsoft.Xna.Framework.Threading is public.
// The desktop build keeps the same class internal; this one hands each call on to it, so work
// queued from a fiber runs on MonoGame's UI thread.
using System;
using System.Reflection;

namespace Microsoft.Xna.Framework
{
    public static class Threading
    {
        static readonly Type inner = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading");
        static readonly Func<bool> is_on_ui_thread = (Func<bool>)Delegate.CreateDelegate(typeof(Func<bool>), inner.GetMethod("IsOnUIThread", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public));
        static readonly Action run = (Action)Delegate.CreateDelegate(typeof(Action), inner.GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public));
        static readonly Action<Action> block_on_ui_thread = (Action<Action>)Delegate.CreateDelegate(typeof(Action<Action>), inner.GetMethod("BlockOnUIThread", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public, null, new[] { typeof(Action) }, null));

        public static bool IsOnUIThread() { return is_on_ui_thread(); }
        public static void Run() { run(); }
        public static void BlockOnUIThread(Action action) { block_on_ui_thread(action); }
    }
}
