// Stand-in for Mono.Android's Android.Content and Java.IO: the context with the phone's services and
// app folder (PHONE_HOME), intents (a settings screen opened is shown on the screen as a notice), the
// content resolver of the system settings.
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.Content
{
    public class Context
    {
        public const string WifiService = "wifi";
        public const string ConnectivityService = "connectivity";
        public const string TelephonyService = "phone";
        public const string LocationService = "location";
        public const string UiModeService = "uimode";

        static readonly Dictionary<string, object> services = new Dictionary<string, object>
        {
            [WifiService] = new Android.Net.Wifi.WifiManager(),
            [ConnectivityService] = new Android.Net.ConnectivityManager(),
            [TelephonyService] = new Android.Telephony.TelephonyManager(),
            [LocationService] = new Android.Locations.LocationManager(),
            [UiModeService] = new Android.App.UiModeManager(),
        };

        /// <summary>The app's private folder: PHONE_HOME, else a folder in the user's home.</summary>
        public Java.IO.File FilesDir =>
            new Java.IO.File(Environment.GetEnvironmentVariable("PHONE_HOME")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".modbusbutton3-phone"));

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public object GetSystemService(string name) => services.TryGetValue(name, out var service) ? service : null;

        /// <summary>The phone opens the screen the intent names; the app's pages stay below it.</summary>
        public void StartActivity(Intent intent) => StandIn.Phone.Show("[screen] " + intent.Action);
    }

    public class ContentResolver
    {
    }

    public class Intent
    {
        public Intent(string action) { Action = action; }

        public string Action { get; }

        public ActivityFlags Flags { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        MultipleTask = 0x08000000,
        NewTask = 0x10000000,
    }
}

namespace Android.Content.Res
{
    public enum UiMode
    {
        TypeNormal = 1,
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path) { AbsolutePath = path; }

        public string AbsolutePath { get; }
    }
}
