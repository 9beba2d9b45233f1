using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Android.App;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Modbusbutton3.Tests
{
    /// <summary>
    /// The stand-in phone in this process, for a test: a fresh app folder (PHONE_HOME), the phone as
    /// switched on, optionally the device stand-ins with their environment, its UI thread running, and
    /// its screen to send commands to and read.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        readonly StringWriter printed = new StringWriter();
        readonly TextWriter screen;
        readonly Dictionary<string, string> saved = new Dictionary<string, string>();
        int mark;

        /// <summary>The device stand-ins, when started.</summary>
        public Devices.StandIns Devices { get; }

        /// <summary>The phone's app folder.</summary>
        public string Home { get; }

        public Phone(bool devices = false)
        {
            // The head's DependencyService implementations are found among the loaded assemblies, as
            // on the phone, where the head holds the main activity.
            _ = typeof(Droid.Function_Android).Assembly;
            Home = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Home);
            Keep("PHONE_HOME", Home);
            if (devices)
            {
                Devices = global::Devices.StandIns.Start(Path.Combine(Home, "devices"));
                foreach (var pair in Devices.Environment)
                    Keep(pair.Key, pair.Value);
                Devices.SetProcessEnvironment();
            }
            StandIn.Phone.Reset();
            screen = TextWriter.Synchronized(printed);
            StandIn.Screen.Out = screen;
            StandIn.UiThread.Start();
        }

        void Keep(string name, string value)
        {
            saved[name] = Environment.GetEnvironmentVariable(name);
            Environment.SetEnvironmentVariable(name, value);
        }

        /// <summary>Launches the activity, as the phone's launcher does.</summary>
        public void Launch<T>() where T : Activity, new() => StandIn.Screen.Launch<T>();

        /// <summary>Shows the page, made on the UI thread, as the main page of an application
        /// started through Forms.Init by an activity like the main one.</summary>
        public void Show(Func<Page> page)
        {
            PageActivity.Page = page;
            Launch<PageActivity>();
        }

        class PageActivity : FormsAppCompatActivity
        {
            public static Func<Page> Page;

            protected override void OnCreate(Bundle bundle)
            {
                base.OnCreate(bundle);
                Forms.Init(this, bundle);
                LoadApplication(new Xamarin.Forms.Application { MainPage = Page() });
            }

            /// <summary>As the main activity: the back key closes the top popup first.</summary>
            public override void OnBackPressed() => Rg.Plugins.Popup.Popup.SendBackPressed(base.OnBackPressed);
        }

        /// <summary>Sends a command to the screen, as a touch.</summary>
        public void Send(string command)
        {
            lock (screen)
                mark = printed.GetStringBuilder().Length;
            StandIn.Screen.Command(command);
        }

        /// <summary>What the screen shows now.</summary>
        public string Screen => StandIn.Screen.Text;

        /// <summary>Waits until the text is on the screen or printed since the last command (a toast,
        /// a notice), and returns the screen; fails on a crash or after the time.</summary>
        public string WaitFor(string text, int seconds = 10)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                string since;
                lock (screen)
                    since = printed.ToString().Substring(mark);
                if (since.Contains("[crash]"))
                    throw new InvalidOperationException("The app crashed:\n" + since);
                var now = StandIn.UiThread.IsRunning ? Screen : "";
                if (now.Contains(text) || since.Contains(text))
                    return now;
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("\"" + text + "\" did not come on the screen:\n" + now + "\nprinted:\n" + since);
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            Devices?.Stop();
            StandIn.Screen.Out = Console.Out;
            foreach (var pair in saved)
                Environment.SetEnvironmentVariable(pair.Key, pair.Value);
            try
            {
                Directory.Delete(Home, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
