using System.Threading.Tasks;
using Android.Content;
using Android.Net.Wifi;
using Modbusbutton3.Droid;
using Xamarin.Forms;

[assembly: Dependency(typeof(WIFIService_Android))]
namespace Modbusbutton3.Droid
{
    /// <summary>Joins a Wi-Fi network and tells the one joined.</summary>
    public class WIFIService_Android : IWIFIService
    {
        /// <summary>0 when the phone joined ssid and bound to it, 1 when it could not.</summary>
        public Task<int> Connect_To_SSID(string ssid, string pw) =>
            Task.Run(() => new Function_Android().BindToWifi_wo_timeout(ssid, pw) ? 0 : 1);

        public WifiInfo Get_WiFI_SSID_Info() =>
            ((WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService)).ConnectionInfo;
    }
}
