/*
 * Checks that this scan page relies on: it swallows the hardware back button, asks the device over
 * HTTP whether DC1 registration is supported, and records in APP_Support_API29 whether the
 * platform qualifies.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Ioc;

namespace Modbusbutton3
{
    public partial class DC1_Network_ScanPage : ContentPage
    {

        /// <summary>
        /// Returning true marks the back press as handled, so the page stays on screen.
        /// </summary>
        protected override bool OnBackButtonPressed() { return true; }

        public async Task<bool> Support_DC1_Check_Register()
        {
            bool support = false;
            var url = Http_Get_Request("awp?AGFz=Check_DC1_Support_Registration");
            string V = await url;
            // Case-sensitive exact match. Any other reply gives false, a failed GET ("-1") too.
            if (V == "ok") support = true;
            return support;
        }

        private void Check_APP_Version()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                int api_version = (int)Android.OS.Build.VERSION.SdkInt;
                // SdkInt 29 or higher sets the flag. Platforms other than Android and iOS leave it
                // unchanged.
                if (api_version >= 29)
                { APP_Support_API29 = true; }
                else
                { APP_Support_API29 = false; }
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                APP_Support_API29 = true;
            }
        }
    }
}
