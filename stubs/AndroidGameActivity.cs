// Stand-in for MonoGame's Android build: what it has that the desktop build lacks, Game.Activity
// and the AndroidGameActivity that hosts the game.
using Android.App;

namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity : Activity
    {
    }
}

/// <summary>In the global namespace, so Game.Activity is found wherever Game is.</summary>
public static class GameActivityExtensions
{
    static Activity activity;

    extension(Microsoft.Xna.Framework.Game)
    {
        /// <summary>The activity that runs the game, set before the game is built.</summary>
        public static Activity Activity { get { return activity; } set { activity = value; } }
    }
}
