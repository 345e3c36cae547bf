// Stand-in for the Android host: it does what Android does when the app is launched, creating
// the activity marked [Activity(MainLauncher = true)] and calling its OnCreate.
using System;
using System.Linq;
using System.Reflection;
using Android.App;

static class AndroidHost
{
    static void Main()
    {
        Type launcher = Assembly.GetExecutingAssembly().GetTypes()
            .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        var activity = (Activity)Activator.CreateInstance(launcher);
        launcher.GetMethod("OnCreate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(activity, new object[] { null });
    }
}
