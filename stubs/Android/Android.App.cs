// Stand-in for the Android phone's application context (Mono.Android): the app folder.
using System;
using System.IO;

namespace Android.App
{
    public class Application
    {
        public static Android.Content.Context Context { get; } = new Android.Content.Context();
    }
}

namespace Android.Content
{
    public class Context
    {
        /// <summary>The app's private folder: PHONE_HOME, else a folder in the user's home.</summary>
        public Java.IO.File FilesDir =>
            new Java.IO.File(Environment.GetEnvironmentVariable("PHONE_HOME")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".modbusbutton3-phone"));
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

namespace Android.Net.Wifi
{
    public class WifiInfo
    {
    }
}
