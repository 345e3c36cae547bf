// Stand-in for the Android OS (a device and its system, not rebuilt here): only the types and
// members the game uses. Two settings take the device's place: RGSSXNA_SCREEN ("WIDTHxHEIGHT",
// default 960x640) is the screen DisplayMetrics reports, and RGSSXNA_SDCARD (default: "sdcard"
// beside the program) is the external storage folder.
using System;
using Microsoft.Xna.Framework;

namespace Android.App
{
    public class Activity : Android.Content.Context
    {
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        public Android.Views.View ContentView { get; private set; }
        /// <summary>The game's view takes the touches; here the host lets the mouse stand in for them.</summary>
        public void SetContentView(Android.Views.View view) { ContentView = view; AndroidHost.TouchFromMouse(); }
        /// <summary>Android takes the app off the screen; the desktop's counterpart minimizes the
        /// game's window. Restoring it activates the game again.</summary>
        public bool MoveTaskToBack(bool nonRoot)
        {
            Microsoft.Xna.Framework.Threading.BlockOnUIThread(() => AndroidHost.Minimize(ContentView.Window));
            return true;
        }
        public Android.Content.PM.ApplicationInfo ApplicationInfo { get; } = new Android.Content.PM.ApplicationInfo { PackageName = "rgssxna" };
        public Android.Content.PM.PackageManager PackageManager { get; } = new Android.Content.PM.PackageManager();
        public Android.Views.IWindowManager WindowManager { get; } = new Android.Views.IWindowManager();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label, Icon, Theme;
        public bool MainLauncher, AlwaysRetainTaskState;
        public Android.Content.PM.LaunchMode LaunchMode;
        public Android.Content.PM.ScreenOrientation ScreenOrientation;
        public Android.Content.PM.ConfigChanges ConfigurationChanges;
    }
}

namespace Android.Content
{
    public class Context
    {
        public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public Android.Util.DisplayMetrics DisplayMetrics
        {
            get { var metrics = new Android.Util.DisplayMetrics(); Android.Views.Display.Fill(metrics); return metrics; }
        }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple, SingleTop, SingleTask, SingleInstance }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, SensorLandscape = 6 }
    [Flags] public enum ConfigChanges { Keyboard = 0x10, KeyboardHidden = 0x20, Orientation = 0x80 }
    [Flags] public enum PackageInfoFlags { MetaData = 0x80 }
    public class ApplicationInfo { public string PackageName; }
    public class PackageInfo { public string PackageName; public int VersionCode = 1; }
    public class PackageManager
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) { return new PackageInfo { PackageName = packageName }; }
    }
}

namespace Android.OS
{
    public class Bundle { }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                string path = System.Environment.GetEnvironmentVariable("RGSSXNA_SDCARD");
                return new Java.IO.File(string.IsNullOrEmpty(path) ? System.IO.Path.Combine(AppContext.BaseDirectory, "sdcard") : path);
            }
        }
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public string AbsolutePath { get; }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>The ids in Resource.Designer.cs are final here: nothing to update.</summary>
        public static void UpdateIdValues() { }
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public int WidthPixels, HeightPixels, DensityDpi;
    }
}

namespace Android.Views
{
    /// <summary>On Android the game's window is a view; here it wraps MonoGame's window.</summary>
    public class View : Android.Content.Context
    {
        public View(GameWindow window) { Window = window; }
        public GameWindow Window { get; }
        public Android.Content.Context Context { get { return this; } }
        public static implicit operator View(GameWindow window) { return new View(window); }
    }

    public class IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public class Display
    {
        public void GetMetrics(Android.Util.DisplayMetrics metrics) { Fill(metrics); }

        internal static void Fill(Android.Util.DisplayMetrics metrics)
        {
            string[] size = (System.Environment.GetEnvironmentVariable("RGSSXNA_SCREEN") ?? "960x640").Split('x');
            metrics.WidthPixels = int.Parse(size[0]);
            metrics.HeightPixels = int.Parse(size[1]);
            metrics.DensityDpi = 240;
        }
    }
}

namespace Android.Widget { }
