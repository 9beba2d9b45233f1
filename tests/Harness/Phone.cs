using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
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
    /// its screen to send commands to and read. Each phone starts the app as a new process would (see
    /// NewProcess), however many apps ran in this process before.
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
            screen = TextWriter.Synchronized(printed);
            StandIn.Screen.Out = screen;
            NewProcess();
        }

        static List<(FieldInfo field, object value)> statics;

        /// <summary>As a new process: a UI loop of its own (what the app before still sends to its loop
        /// is dropped), no application, message subscribers or popups, the phone as switched on, .NET's
        /// proxy for the stand-ins now in the environment, and the static fields of the app's assemblies
        /// as they are at the process's start.</summary>
        static void NewProcess()
        {
            StandIn.UiThread.Start();
            Xamarin.Forms.Application.Current = null;
            var clear = typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic);
            clear.Invoke(clear.IsStatic ? null : MessagingCenter.Instance, null);
            var popups = Rg.Plugins.Popup.Services.PopupNavigation.Instance;
            ((IList)popups.GetType().GetField("stack", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(popups)).Clear();
            StandIn.Phone.Reset();
            System.Net.WebRequest.DefaultWebProxy = System.Net.Http.HttpClient.DefaultProxy;
            foreach (var (field, value) in statics)
                field.SetValue(null, Copy(value));
        }

        /// <summary>Reads the static fields of the app's assemblies as a process starts them, once, when
        /// the tests are loaded (before a test sets any): Forms initialised, the settings of a fresh app
        /// folder, every class initialised.</summary>
        [ModuleInitializer]
        internal static void ReadStatics()
        {
            var home = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
            var saved = Environment.GetEnvironmentVariable("PHONE_HOME");
            Environment.SetEnvironmentVariable("PHONE_HOME", home);
            Forms.Init(null, null);
            statics = new List<(FieldInfo, object)>();
            foreach (var type in typeof(App).Assembly.GetTypes().Concat(typeof(Droid.MainActivity).Assembly.GetTypes()))
                if (!type.ContainsGenericParameters)
                {
                    RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!field.IsLiteral && !field.IsInitOnly)
                            statics.Add((field, Copy(field.GetValue(null))));
                }
            Environment.SetEnvironmentVariable("PHONE_HOME", saved);
            if (Directory.Exists(home))
                Directory.Delete(home, true);
        }

        /// <summary>A start value for the app: arrays and lists copied, Forms elements (the toolbar items)
        /// and HTTP clients made anew as their initialisers make them, the rest as it is.</summary>
        static object Copy(object value)
        {
            var type = value?.GetType();
            if (value is Array array)
                return array.Clone();
            if (type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(type, value);
            if (value is BindableObject || value is System.Net.Http.HttpClient)
                return Activator.CreateInstance(type);
            return value;
        }

        void Keep(string name, string value)
        {
            saved[name] = Environment.GetEnvironmentVariable(name);
            Environment.SetEnvironmentVariable(name, value);
        }

        /// <summary>Launches the activity, as the phone's launcher does.</summary>
        public void Launch<T>() where T : Activity, new() => StandIn.Screen.Launch<T>();

        /// <summary>From the login page to the app's own pages: the portal's owner logs in, accepts the
        /// terms, and the portal's switch opens the app.</summary>
        public void SwitchToTheApp()
        {
            WaitFor("== LoginPage", 30);
            Send("type email owner@solarportal.example");
            Send("type password Owner1234");
            Send("tap Btn_Login");
            WaitFor("== DeclarationPage2", 30);
            Send("check ConfirmCheckBox");
            Send("tap Btn_save");
            WaitFor("switch_app.png", 30);
            Send("tap switch_app.png");
        }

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

        /// <summary>Reads the screen every 100 ms for the time and returns the longest read; the
        /// screen is read on the UI thread, so a UI thread held up shows here.</summary>
        public TimeSpan SlowestAnswer(int seconds)
        {
            var slowest = TimeSpan.Zero;
            for (var end = DateTime.UtcNow.AddSeconds(seconds); DateTime.UtcNow < end; Thread.Sleep(100))
            {
                var watch = System.Diagnostics.Stopwatch.StartNew();
                _ = Screen;
                if (watch.Elapsed > slowest) slowest = watch.Elapsed;
            }
            return slowest;
        }

        public void Dispose()
        {
            StandIn.UiThread.Quit();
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
