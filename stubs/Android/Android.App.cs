// Stand-in for Mono.Android's Android.App: the application context, the activity and its attribute,
// and the UI mode manager of the stand-in phone (StandIn.Phone).
using System;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public class Application : Context
    {
        /// <summary>The application context.</summary>
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>The activity leaves the screen: the phone shows its home screen and the app sleeps.</summary>
        public virtual void OnBackPressed()
        {
            StandIn.Phone.Show("[screen] home: the app went to the background");
            Xamarin.Forms.Application.Current?.SendSleep();
        }

        /// <summary>Plays the system creating the activity.</summary>
        internal void Create(Bundle savedInstanceState) => OnCreate(savedInstanceState);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class UiModeManager
    {
        /// <summary>A phone in its ordinary mode.</summary>
        public Android.Content.Res.UiMode CurrentModeType => Android.Content.Res.UiMode.TypeNormal;
    }
}
