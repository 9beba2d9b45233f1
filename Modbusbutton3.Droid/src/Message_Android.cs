/*
 * Shows messages as Android toasts on the application context, so no activity is needed; the
 * method called picks the long or short duration.
 */
using Android.Widget;
using Modbusbutton3.Droid;
using Xamarin.Forms;

[assembly: Dependency(typeof(Message_Android))]
namespace Modbusbutton3.Droid
{
    /// <summary>Messages shown as toasts.</summary>
    public class Message_Android : IMessage
    {
        public void LongAlert(string message) => Toast.MakeText(Android.App.Application.Context, message, ToastLength.Long).Show();

        public void ShortAlert(string message) => Toast.MakeText(Android.App.Application.Context, message, ToastLength.Short).Show();
    }
}
