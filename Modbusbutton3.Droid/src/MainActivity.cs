/*
 * Starts the Android side: initializes Xamarin.Forms, records the screen width, registers the
 * XLabs device service, then loads the shared App.
 */
using Android.App;
using Android.OS;

namespace Modbusbutton3.Droid
{
    [Activity(Label = "Modbusbutton3", MainLauncher = true)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Forms has to be initialized before Device.Info is read below.
            global::Xamarin.Forms.Forms.Init(this, bundle);
            // Set before LoadApplication so pages that App builds already see the width.
            App.ScreenWidth = (int)global::Xamarin.Forms.Device.Info.ScaledScreenSize.Width;
            XLabs.Forms.Services.ServiceContainer.Register<XLabs.Platform.Services.IDeviceService>(new DeviceService_Android());
            LoadApplication(new App());
        }

        /// <summary>The back key closes the top popup first.</summary>
        public override void OnBackPressed() => Rg.Plugins.Popup.Popup.SendBackPressed(base.OnBackPressed);
    }
}
