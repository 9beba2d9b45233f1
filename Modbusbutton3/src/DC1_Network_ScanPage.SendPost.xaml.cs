/*
 * Posts form-encoded settings to a device's HTTP config endpoint and resets page controls when a
 * scan starts or an address entry completes. Send_POST returns true unless the post throws, in
 * which case it shows an alert and returns false.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;


namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC1_Network_ScanPage : ContentPage
    {
        async Task<bool> Send_POST(string ip, string type, string val, string lab = "")
        {

            String baseurl = "http://" + ip + "/config?m=0";

            // The body always carries two fields: the caller's type/val pair and "label", which is
            // empty when lab is omitted.
            var formUrlEncodedContent = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>(type, val),
                new KeyValuePair<string, string>("label", lab),

            });

            try
            {
                // Only a thrown exception counts as failure; the response status is not inspected.
                var result = await _httpClient.PostAsync(baseurl, formUrlEncodedContent);
            }
            catch
            {
                await DisplayAlert("Connection Error", "ESPRESSIF chip not connected to WLAN.", "OK"); return false;
            }

            return true;
        }

        private async void scanForChipsButton_Clicked(object sender, EventArgs e)
        {
            // Clears old results and hides the list while the busy indicator runs.
            resultsListView.ItemsSource = null;
            busyIndicator.IsRunning = true;
            resultsListView.IsVisible = false;
        }

        private async void ipaddTextEntryComplete(object sender, EventArgs e)
        {
            // Restores the entry's default colors once input is completed.
            ipaddTextEntry.BackgroundColor = Color.White;
            ipaddTextEntry.TextColor = Color.Black;
        }
    }
}
