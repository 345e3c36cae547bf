/*
 * Launcher activity that registers itself as Game.Activity, then creates the game, shows its
 * window and runs it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace RGSS_XNA
{
	/// <summary>
	/// The listed configuration changes are handled by the activity itself, so rotating or opening
	/// a keyboard does not restart it.
	/// </summary>
	[Activity (Label = "Undefeated", MainLauncher = true, Icon = "@drawable/icon", Theme="@style/Theme.Splash", AlwaysRetainTaskState = true, LaunchMode = LaunchMode.SingleInstance, ScreenOrientation = ScreenOrientation.SensorLandscape, ConfigurationChanges = (ConfigChanges.Orientation | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden))]    
	public class Activity1 : AndroidGameActivity
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			
			// Set before the game is built because Android_ContentManager reads Game.Activity on
			// construction to find the package and expansion file.
			Game.Activity = this;
			
			// Create our OpenTK game class
			var game = new RpgmGame ();
			SetContentView(game.Window);
			// Run the game
			game.Run ();
		}

	}
}
