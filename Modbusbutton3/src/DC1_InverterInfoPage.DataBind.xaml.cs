/*
 * Fetches RS485 and WiFi info from ipAddress one after the other, then, while status_ is 1, asks
 * over HTTP for an image URL, shows it, waits five seconds and sets status_ to 2.
 */
using ModernHttpClient;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using XLabs.Forms.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    public partial class DC1_InverterInfoPage : ContentPage
    {
        private async void lv_DataBind()
        {
            var RS485_take = client_RS485.GetAsync(ipAddress);

            RS485_Info RS485_info = await RS485_take;


            var Wifi_take = Client_Wifi.GetAsync(ipAddress);

            WiFi_Info Wifi_info = await Wifi_take;


            if (status_ == 1)
            {
                string action = "load_image";

                try
                {
                    var response = await request_Http_connection(action);

                    statusLabel.Text = "2";

                    // The response text must be an absolute URI, or the Uri constructor throws and
                    // the catch below ends the method.
                    Photo_request.Source = ImageSource.FromUri(new System.Uri(response.ToString()));
                }
                catch (Exception)
                {
                    // Returning here leaves status_ at 1, so a later call requests the image
                    // again.
                    return;
                }

                await Task.Delay(5000);

                // Set only after the delay, so the image branch runs once per successful load.
                status_ = 2;

            }






        }
    }
}
