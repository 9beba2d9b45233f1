using System;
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
        public void WantToCloudPicker_CheckedChanged(object sender, EventArgs e)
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
            country_picker.Items.Clear();
            country_picker.IsEnabled = true;
        }
        private void country_pickerSelectedIndexChanged(object sender, EventArgs e)
        {           
        }
        private void gender_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
            gender_string = gender.Items[gender.SelectedIndex];
        }
        public void LocationRadioGroup_CheckedChanged(object sender, EventArgs e)
        {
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
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await DisplayAlert("Alert", "Cannot detect location. Please Check internet connection.", "OK");
                    LocationRadioGroup.SelectedIndex = 1;
                    return;
                }
                var locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = 50;
                await PopupNavigation.PushAsync(new indicatorpopup());
                latitude.Text = "";
                longitude.Text = "";
                if (locator.IsGeolocationEnabled == false || locator.IsGeolocationAvailable == false)
                {
                    LocationRadioGroup.SelectedIndex = 1;
                    await Task.Delay(500);
                    await PopupNavigation.PopAsync();
                }
                else
                {
                    var position = await locator.GetPositionAsync(TimeSpan.FromMilliseconds(10000));
                    if (position != null && position.Accuracy < 500)
                    {
                        await PopupNavigation.PopAsync();
                        latitude.Text = position.Latitude.ToString();
                        longitude.Text = position.Longitude.ToString();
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
            Device.OpenUri(new Uri(WebURL.URL + "index.php?p=forget"));
        }

        public async void Btn_create_accountClicked(object sender, System.EventArgs e)
        {
            await Task.Delay(10);

            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert("Alert", "Cannot create account. Please Check internet connection.", "OK");
                return;
            }

            bool test_first_name = String.IsNullOrEmpty(first_name.Text);
            bool test_last_name = String.IsNullOrEmpty(last_name.Text);

            string gender_string1;
            if (gender_string == "Mr.")
                gender_string1 = "male";
            else
                gender_string1 = "female";

            bool test_email = String.IsNullOrEmpty(email.Text);
            bool test_password = String.IsNullOrEmpty(password.Text);
            bool test_password_confirmation = String.IsNullOrEmpty(password_confirmation.Text);
            bool test_phone = String.IsNullOrEmpty(phone.Text);

            bool test_plant_name;
            bool test_latitude;
            bool test_longitude;
            bool test_country;


            var locator = CrossGeolocator.Current;
            locator.DesiredAccuracy = 50;

            double latitude_double;
            double longitude_double;

            if (LocationRadioGroup.SelectedIndex == 0)
            {
                latitude.Text = "0";
                longitude.Text = "0";
                latitude_double = 0;
                longitude_double = 0;
            }
            else
            {
                if (!locator.IsGeolocationAvailable || !locator.IsGeolocationEnabled)
                {
                    LocationRadioGroup.SelectedIndex = 1;
                    latitude.Text = "";
                    longitude.Text = "";
                    latitude_double = 0;
                    longitude_double = 0;
                }
                double.TryParse(latitude.Text, out latitude_double);
                double.TryParse(longitude.Text, out longitude_double);
            }

            if (WantToCloudPicker.SelectedIndex == 1)
            {
                test_plant_name = String.IsNullOrEmpty(plant_name.Text);
                test_latitude = String.IsNullOrEmpty(latitude.Text);
                test_longitude = String.IsNullOrEmpty(longitude.Text);
                test_country = country_picker.SelectedIndex < 0 || String.IsNullOrEmpty(country_picker.Items[country_picker.SelectedIndex]);
            }
            else
            {
                test_plant_name = false;
                test_latitude = false;
                test_longitude = false;
                test_country = false;
            }

            if (WantToCloudPicker.SelectedIndex == 1) { 
                if (test_first_name || test_last_name || test_email || test_password || test_password_confirmation || test_phone || test_plant_name
                    || test_latitude || test_longitude || test_country)
            {
                        await DisplayAlert("Alert", " Please enter all data.", "OK");
                return;
            }
            } else
            {
                if (test_first_name || test_last_name || test_email || test_password || test_password_confirmation || test_phone)
                {
                    await DisplayAlert("Alert", " Please enter all data.", "OK");
                    return;
                }
            }
            
            
            await Task.Delay(100);
            string Plant_id;
            

            if (WantToCloudPicker.SelectedIndex == 1)
            {
                Plant_id = await AskPlantID_PostRequest(WebURL.URL + "mobile_app_service/askPlantID.php", email.Text, plant_name.Text.Replace(" ", ""));
                if (Plant_id == "NumberOf±0.0001")
                {
                    WantToCloudPicker.SelectedIndex = 0;
                    return;
                }
                else if (Plant_id == "AlreadyCloudClub")
                {
                    await DisplayAlert("Alert", "Your email is already associated with ClouldClub. Want to change plant name, please login first then go to setting page", "ok");
                    return;
                }
                else if (Plant_id == "PlantAlreadyUsed")
                {
                    await DisplayAlert("Alert", "Your plant name is already used. Please change plant name.", "ok");
                    return;
                }
                else if (Plant_id == "")
                {
                    await DisplayAlert("Alert", "Cannot send request to server at this time. Please, check internet connection or Report that you cannot access internet by . To report, please click Settings > Report Problem. Then, send your report to developer with this Error message.", "ok");
                    return;
                }
            }
            else
            {
                Plant_id = "null";
            }

            string server_response = await Reg_SuccessTest_PostRequest(WebURL.URL + "mobile_app_service/register.php", email.Text, password.Text, plant_name.Text, Plant_id);

            if (server_response == "RegisterSuccess")
            {
                App.state = "Register";
                App.login_email = email.Text;
                App.login_plant_name = plant_name.Text;

                await DisplayAlert("Alrert","Register Success.","OK");

                ((App)Xamarin.Forms.Application.Current).open_main_page();
            }
            else if (server_response == "MaxUser")
            {
                await DisplayAlert("Alert", "Already max users for this plant. Please use another plant or create another plant.", "OK");
            }
            else if (server_response == "EmailAlreadyRegister")
            {
                await DisplayAlert("Alert", "Already register email. please log in and go to setting page to change device.", "OK");
            }
            else if (server_response == "")
            {
                await DisplayAlert("Alert", "Cannot send request to server at this time. Please, check internet connection or Report that you cannot access internet by . To report, please click Settings > Report Problem. Then, send your report to developer with this Error message.", "ok");
            }
        }

        private async Task<string> Reg_SuccessTest_PostRequest(string URL, string email, string password, string pltnm, string ID)
        {
            using (HttpClient httpClient = new HttpClient())
            {
                Uri uri = new Uri(string.Format(URL));

                HttpContent content = new FormUrlEncodedContent(new[]
                {
                                    new KeyValuePair<string,string>("email",email),
                                    new KeyValuePair<string,string>("password",PasswordSecure.CalculateMD5Hash(PasswordSecure.CalculateMD5Hash(password))),
                                    new KeyValuePair<string,string>("pltnm",pltnm),
                                    new KeyValuePair<string,string>("uid","0"),
                                    new KeyValuePair<string,string>("ID",ID)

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
            return true;
        }
    }
}
