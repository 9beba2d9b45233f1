/*
 * Drives the registration form's visible fields and location input. The cloud picker shows or
 * hides the plant, location and country controls, and the location radio group either stores zero
 * coordinates or clears them for entry. The auto button fills latitude and longitude from the
 * device geolocator while a Running_UI popup is shown, and it falls back to radio index 1 when no
 * usable position is found. A helper posts email and plant name as a form and returns the response
 * text, and the hardware back button is consumed.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Collections.Generic;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Rg.Plugins.Popup.Services;
using XLabs.Forms.Controls;

namespace Modbusbutton3
{
	public partial class RegisterPage : ContentPage
	{
        /// <summary>
        /// Index 1 reveals the plant, location and country controls but leaves the model picker and
        /// coordinate fields hidden; index 0 hides all of them, coordinates included. Any other
        /// index changes nothing.
        /// </summary>
        public void WantToCloudPicker_CheckedChanged(object sender, int e)
        {
            if (WantToCloudPicker.SelectedIndex == 1)
            {
                plant_name_label.IsVisible = true;
                plant_name.IsVisible = true;
                location1.IsVisible = true;
                LocationRadioGroup.IsVisible = true;
                Btn_Auto.IsVisible = true;
                Btn_Manual.IsVisible = false;
                country_label.IsVisible = true;
                country_picker.IsVisible = true;
            }
            else if (WantToCloudPicker.SelectedIndex == 0)
            {
                plant_name_label.IsVisible = false;
                plant_name.IsVisible = false;
                location1.IsVisible = false;
                LocationRadioGroup.IsVisible = false;
                Btn_Auto.IsVisible = false;
                Btn_Manual.IsVisible = false;
                model_label.IsVisible = false;
                model_picker.IsVisible = false;
                country_label.IsVisible = false;
                country_picker.IsVisible = false;
                lattext.IsVisible = false;
                latitude.IsVisible = false;
                lontext.IsVisible = false;
                longitude.IsVisible = false;
            }
        }
        private void model_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
            // A new model choice empties the country list and enables it, so a country picked for
            // the previous model cannot remain selected.
            country_picker.Items.Clear();
            country_picker.IsEnabled = true;
        }
        private void country_pickerSelectedIndexChanged(object sender, EventArgs e)
        {           
        }
        private void gender_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
            // Copies the chosen item's text into gender_string for later use.
            gender_string = gender.Items[gender.SelectedIndex];
        }
        public void LocationRadioGroup_CheckedChanged(object sender, int e)
        {
            // Index 0 writes "0" into both coordinates and hides their inputs. Index 1 blanks
            // them, so the auto lookup or manual entry has to supply values.
            if (LocationRadioGroup.SelectedIndex == 0)
            {
                latitude.Text = "0";
                longitude.Text = "0";
                Btn_Auto.IsVisible = false;
                Btn_Manual.IsVisible = false;
                lattext.IsVisible = false;
                latitude.IsVisible = false;
                lontext.IsVisible = false;
                longitude.IsVisible = false;
            }
            else if (LocationRadioGroup.SelectedIndex == 1)
            {
                Btn_Auto.IsVisible = true;
                Btn_Manual.IsVisible = false;
                latitude.Text = "";
                longitude.Text = "";
            }
        }
        public async void Btn_AutoClicked(object sender, System.EventArgs e)
        {
            try
            {
                // Checked before the popup is pushed, so this early return leaves no popup to
                // close.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await DisplayAlert("Alert", "Cannot detect location. Please Check internet connection.", "OK");
                    LocationRadioGroup.SelectedIndex = 1;
                    return;
                }
                var locator = CrossGeolocator.Current;
                // Asks the geolocator for roughly 50 metre accuracy; the acceptance test below is
                // much looser.
                locator.DesiredAccuracy = 50;
                await PopupNavigation.PushAsync(new Running_UI());
                // Cleared first, so a failed lookup leaves the fields empty rather than showing
                // stale values.
                latitude.Text = "";
                longitude.Text = "";
                if (locator.IsGeolocationEnabled == false || locator.IsGeolocationAvailable == false)
                {
                    // Geolocation is off or unsupported: fall back to radio index 1, pause 500 ms,
                    // then close the popup.
                    LocationRadioGroup.SelectedIndex = 1;
                    await Task.Delay(500);
                    await PopupNavigation.PopAsync();
                }
                else
                {
                    // Waits up to 10 seconds for a fix.
                    var position = await locator.GetPositionAsync(TimeSpan.FromMilliseconds(10000));
                    // Only a fix with accuracy under 500 is kept. For example, an accuracy of 650
                    // takes the else branch and leaves both fields empty.
                    if (position != null && position.Accuracy < 500)
                    {
                        await PopupNavigation.PopAsync();
                        // Invariant culture keeps a dot as the decimal separator, so 12.5 is
                        // written "12.5" and not "12,5" on comma locales.
                        latitude.Text = position.Latitude.ToString(CultureInfo.InvariantCulture);
                        longitude.Text = position.Longitude.ToString(CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        LocationRadioGroup.SelectedIndex = 1;
                        await Task.Delay(10);
                        await PopupNavigation.PopAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the lookup resets the radio group to index 1 and closes the
                // popup after a 500 ms pause.
                LocationRadioGroup.SelectedIndex = 1;
                Debug.WriteLine(ex);
                await Task.Delay(500);
                await PopupNavigation.PopAsync();
            }
        }

        public void Btn_ManualClicked(object sender, System.EventArgs e)
		{
            lattext.IsVisible = true;
            latitude.IsVisible = true;
            lontext.IsVisible = true;
            longitude.IsVisible = true;
        }
		public void Btn_forget_passwordClicked(object sender, System.EventArgs e)
		{
            // Opens the forgotten-password page under WebURL.URL in the system browser.
            Device.OpenUri(new Uri(WebURL.URL + "index.php?p=forget"));
        }

        /// <summary>
        /// Sends email and plant_name as form fields. It returns the body on a 2xx status and "" on
        /// a non-success status or a thrown send error, so callers cannot tell an empty body from a
        /// failure.
        /// </summary>
        private async Task<string> AskPlantID_PostRequest(string URL, string email, string plant_name)
        {
            using (HttpClient httpClient = new HttpClient())
            {
                Uri uri = new Uri(string.Format(URL));

                HttpContent content = new FormUrlEncodedContent(new[]
                {
                                    new KeyValuePair<string,string>("email",email),
                                    new KeyValuePair<string,string>("plant_name",plant_name),
                                });


                HttpResponseMessage httpResponseMessage;
                try
                {
                    httpResponseMessage = await httpClient.PostAsync(uri, content);
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e + "");
                    return "";
                }


                if (httpResponseMessage != null && httpResponseMessage.IsSuccessStatusCode)
                {
                    string responseInString = await httpResponseMessage.Content.ReadAsStringAsync();

                    return responseInString;
                }
                else
                    return "";

            }
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the hardware back button does not
            // leave this page.
            return true;
        }
    }
}
