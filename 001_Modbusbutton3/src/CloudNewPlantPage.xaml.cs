using System;
using System.Collections;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin;
using Xamarin.Forms;
using XLabs.Forms.Controls;
using Plugin.Geolocator.Abstractions;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
    public partial class CloudNewPlantPage : ContentPage
	{
        private Label plant_name_label;
        private Entry plant_name;
        private Label model_label;
        private Picker model_picker;
        private Label country_label;
        private Picker country_picker;
        private Label location1;
        private BindableRadioGroup LocationRadioGroup;
        private StackLayout SL_GetLocation;
        private Button Btn_Auto;
        private Button Btn_Manual;
        private Label lattext;
        private Entry latitude;
        private Label lontext;
        private Entry longitude;
        private Button Btn_SetPost;
        private ActivityIndicator loading;
        private Label loading_text;

        public CloudNewPlantPage()
		{
			// Builds every control in code, so it has to run before the pickers below get their
			// sources.
			InitializeComponent();
            Title = "New Plant";
			
            //Picker Source
            model_picker.ItemsSource = ConstParameters.ModelArray;
            country_picker.ItemsSource = ConstParameters.CountryArray;

        }

        private void InitializeComponent()
        {
            Title = "New Plant";
            var labelColor = Color.FromHex("#446E94");
            var buttonColor = Color.FromHex("#0086FF");

            // Plant name row
            plant_name_label = new Label
            {
                Text = "*Plant name:",
                TextColor = labelColor,
                FontSize = 12,
                HeightRequest = 30,
                VerticalTextAlignment = TextAlignment.Center
            };
            plant_name = new Entry
            {
                HeightRequest = 44,
                IsPassword = false,
                FontSize = 12,
                Placeholder = "1-16char (Aa-Zz;0-9;-_)",
                Text = "",
                WidthRequest = 200
            };
            var plantNameRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0),
                Spacing = 10
            };
            plantNameRow.Children.Add(plant_name_label);
            plantNameRow.Children.Add(plant_name);

            // Model row
            model_label = new Label
            {
                Text = "*Model:",
                TextColor = labelColor,
                FontSize = 12,
                HeightRequest = 30,
                VerticalTextAlignment = TextAlignment.Center
            };
            model_picker = new Picker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Title = "Select Model",
                WidthRequest = 150,
                HeightRequest = 50
            };
            model_picker.SelectedIndexChanged += model_pickerSelectedIndexChanged;
            var modelRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0),
                Spacing = 20
            };
            modelRow.Children.Add(model_label);
            modelRow.Children.Add(model_picker);

            // Country row
            country_label = new Label
            {
                Text = "*Country:",
                TextColor = labelColor,
                FontSize = 12,
                HeightRequest = 30,
                VerticalTextAlignment = TextAlignment.Center
            };
            country_picker = new Picker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Title = "Select Country",
                WidthRequest = 200,
                HeightRequest = 50,
                IsEnabled = true
            };
            country_picker.SelectedIndexChanged += country_pickerSelectedIndexChanged;
            var countryRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0),
                Spacing = 10
            };
            countryRow.Children.Add(country_label);
            countryRow.Children.Add(country_picker);

            // Location row
            location1 = new Label
            {
                Text = "*Location:",
                TextColor = labelColor,
                FontSize = 12,
                HeightRequest = 39,
                VerticalTextAlignment = TextAlignment.Center
            };
            LocationRadioGroup = new BindableRadioGroup
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start
            };
            LocationRadioGroup.CheckedChanged += LocationRadioGroup_CheckedChanged;
            LocationRadioGroup.SetBinding(BindableRadioGroup.SelectedIndexProperty, new Binding("ItemSelected"));
            LocationRadioGroup.SetValue(BindableRadioGroup.FontSizeProperty, 8d);
            var locationRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0),
                Spacing = 0
            };
            locationRow.Children.Add(location1);
            locationRow.Children.Add(LocationRadioGroup);

            // Get location buttons
            Btn_Auto = new Button
            {
                WidthRequest = 150,
                Text = "Get",
                TextColor = Color.White,
                BackgroundColor = buttonColor,
                HeightRequest = 39,
                FontSize = 8
            };
            Btn_Auto.Clicked += Btn_AutoClicked;
            Btn_Manual = new Button
            {
                WidthRequest = 60,
                Text = "Manual",
                TextColor = Color.White,
                BackgroundColor = buttonColor,
                HeightRequest = 39,
                FontSize = 8
            };
            Btn_Manual.Clicked += Btn_ManualClicked;
            SL_GetLocation = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0),
                Spacing = 0,
                IsVisible = false
            };
            SL_GetLocation.Children.Add(Btn_Auto);
            SL_GetLocation.Children.Add(Btn_Manual);

            // Latitude row
            lattext = new Label
            {
                Text = "*Latitude:",
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = labelColor,
                FontSize = 12,
                HeightRequest = 30
            };
            latitude = new Entry
            {
                HeightRequest = 44,
                IsPassword = false,
                FontSize = 12,
                Placeholder = "S(-90~90)N",
                Text = "",
                WidthRequest = 150
            };
            var latitudeRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(0),
                Spacing = 72
            };
            latitudeRow.Children.Add(lattext);
            latitudeRow.Children.Add(latitude);

            // Longitude row
            lontext = new Label
            {
                Text = "*Longitude:",
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = labelColor,
                FontSize = 12,
                HeightRequest = 30
            };
            longitude = new Entry
            {
                HeightRequest = 44,
                IsPassword = false,
                FontSize = 12,
                Placeholder = "W(-180~180)E",
                Text = "",
                WidthRequest = 150
            };
            var longitudeRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(0),
                Spacing = 60
            };
            longitudeRow.Children.Add(lontext);
            longitudeRow.Children.Add(longitude);

            // Set button
            Btn_SetPost = new Button
            {
                IsVisible = true,
                WidthRequest = 150,
                IsEnabled = false,
                Text = "SET",
                TextColor = Color.White,
                BackgroundColor = buttonColor,
                HeightRequest = 39,
                FontSize = 14
            };
            Btn_SetPost.Clicked += Btn_RegPostClicked;

            // Loading
            loading = new ActivityIndicator
            {
                WidthRequest = 50,
                HeightRequest = 50,
                Color = Color.Blue,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = true,
                IsRunning = false
            };
            loading_text = new Label
            {
                Text = "",
                TextColor = Color.Blue,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };

            var mainLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Spacing = 10,
                Padding = new Thickness(10, 10, 10, 10)
            };
            mainLayout.Children.Add(plantNameRow);
            mainLayout.Children.Add(modelRow);
            mainLayout.Children.Add(countryRow);
            mainLayout.Children.Add(locationRow);
            mainLayout.Children.Add(SL_GetLocation);
            mainLayout.Children.Add(latitudeRow);
            mainLayout.Children.Add(longitudeRow);
            mainLayout.Children.Add(Btn_SetPost);
            mainLayout.Children.Add(loading);
            mainLayout.Children.Add(loading_text);

            Content = new ScrollView { Content = mainLayout };
        }

		protected async override void OnAppearing()
		{
			base.OnAppearing();
			string setting_id= await Settings.Get(SettingKey.SelectedPlantId);
			// An empty stored id means a new plant. Otherwise the saved plant is loaded and its
			// fields are filled in for editing.
			if (setting_id != "")
			{
				querycloudplantResult theplant= await Tools.Myhttp.getOneCloudPlant(setting_id);
				plant_name.Text= theplant.plant_name;
				latitude.Text= theplant.lat;
				longitude.Text= theplant.lng;
				foreach (DictionaryEntry de in ConstParameters.ModelArray)
				{
					if (theplant.model == (string)de.Key)
					{
						// The plant's model key is matched against the array key, but the picker
						// shows the value. Setting it raises SelectedIndexChanged, which stores
						// the choice in ConstParameters.
						model_picker.SelectedItem = (string)de.Value;
						break;
					}
				}
				// Country Picker
				foreach (DictionaryEntry de in ConstParameters.CountryArray)
				{
					if (theplant.country== (string)de.Key)
					{
						country_picker.SelectedItem = (string)de.Value;
						break;
					}
				}
			}

		}
		
        void model_pickerSelectedIndexChanged(object sender, System.EventArgs e)
        {
            // SelectedIndex is -1 when nothing is picked, and indexing Items with it would throw.
            if (model_picker.SelectedIndex != -1)
            {
                string key = model_picker.Items[model_picker.SelectedIndex];
                // The choice lives in shared ConstParameters because the SET handler reads it from
                // there, not from the picker.
                ConstParameters.selectedModel = ConstParameters.ModelArray[key];
            }
        }
        void country_pickerSelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (country_picker.SelectedIndex != -1)
            {
                string key = country_picker.Items[country_picker.SelectedIndex];
                ConstParameters.selectedCountry = ConstParameters.CountryArray[key];
            }
        }

        public void LocationRadioGroup_CheckedChanged(object sender, int e)
        {
            // Compares against the button's visible text, so renaming "Auto" changes which choice
            // shows the Get/Manual buttons.
            if (LocationRadioGroup.rads[e].Text == "Auto")
            {
                SL_GetLocation.IsVisible = true;
			}
            else
            {
                SL_GetLocation.IsVisible = false;
            }
        }

        // Btn_Auto
        public async void Btn_AutoClicked(object sender, EventArgs e)
        {
            // Disabled while a lookup runs so a second request cannot start. Both exit paths below
            // turn them back on.
            LocationRadioGroup.IsEnabled = false;
            Btn_Auto.IsEnabled = false;
            var locator = DependencyService.Get<IGeolocator>();
            locator.DesiredAccuracy = 100;
            if (!locator.IsGeolocationAvailable || !locator.IsGeolocationEnabled)
            {
                //handle not available
                await DisplayAlert("Sorry", "Unable to get your position", "OK");
                LocationRadioGroup.IsEnabled = true;
                Btn_Auto.IsEnabled = true;
                return;

            }

            // A failure or a lookup that takes longer than 10 s ends up in the catch, and the
            // fields keep their old text.
            try
            {
                //Get Location
                var position = await locator.GetPositionAsync(timeoutMilliseconds: 10000);
                // F6 keeps six decimals, e.g. 25.0339639 becomes "25.033964".
                latitude.Text = position.Latitude.ToString("F6");
                longitude.Text = position.Longitude.ToString("F6");
            }
            catch
            {
                //Deal with error
                await DisplayAlert("Error", "Getting Location Fail", "OK");

            }
            LocationRadioGroup.IsEnabled = true;
            Btn_Auto.IsEnabled = true;
        }

        // Btn_Manual
        public async void Btn_ManualClicked(object sender, EventArgs e)
        {
            bool auto_check = await this.DisplayAlert("Confirm", "Correct your location may improve the accuracy of the weather radar forecast, and it is also important information for researching abnormal weather situations.", "April your location", "Cancel");
            if (!auto_check)
            {
                return;
            }

            var popPage_gmap = new popuppage_googlemap();
			// The map opens at the typed point only when both fields have text.
			if (latitude.Text != "" && longitude.Text != "")
			{
				popPage_gmap.Init_GoogleMap(Convert.ToDouble(latitude.Text), Convert.ToDouble(longitude.Text));
			}
			await Navigation.PushPopupAsync(popPage_gmap);
            // The coordinates are copied back only when cancel_flag is false.
            if (popPage_gmap.cancel_flag == false)
            {
                latitude.Text = popPage_gmap.latitude.Text;
                longitude.Text = popPage_gmap.longitude.Text;
            }
        }


        // Btn_SetPost
        async void Btn_RegPostClicked(object sender, EventArgs e)
        {
            // The owner picked at login supplies the account and token for the request.
            var selectedOwner = ConstParameters.opts[loginPage.uistatus.selectedOwnerIndex];
			// The first empty field raises an alert and nothing is sent.
			if (string.IsNullOrEmpty(plant_name.Text))
            {
                await this.DisplayAlert("Error", "No plant name entered", "OK");
            }
            else if (string.IsNullOrEmpty(latitude.Text))
            {
                await this.DisplayAlert("Error", "No latitude entered", "OK");
            }
            else if (string.IsNullOrEmpty(longitude.Text))
            {
                await this.DisplayAlert("Error", "No longitude entered", "OK");

            }
            else
            {
                // Kept disabled until the reply arrives so the same plant is not sent twice.
                Btn_SetPost.IsEnabled = false;

                loading.IsVisible = true;
                loading.IsRunning = true;

                loading_text.IsVisible = true;
                loading_text.Text = "Sending...";


                // An empty id registers a new plant, and a stored id edits that plant. Both use
                // action 1.
                var setting_id = await Settings.Get(SettingKey.SelectedPlantId);
                var myns = new SetPostRequest();
                myns.device_id = HardwareInformation.getModifiedDevideId();
                myns.account_id = selectedOwner.username;
                myns.token = selectedOwner.token;
                myns.action = 1;
                myns.model = ConstParameters.selectedModel.Key;
                myns.plant_name = EmojiConvert.ToMarkedEmojiString(plant_name.Text);
                myns.lat = latitude.Text;
                myns.lng = longitude.Text;
                myns.country = ConstParameters.selectedCountry.Key;
                myns.id = setting_id;

                string _url = ConstValues.URL_QUERYSETPOST;
				// Only urlInfo goes to the server. myns just gathers the values.
				var urlInfo = new UrlInfo(_url);
				urlInfo.AddField("device_id", HardwareInformation.getModifiedDevideId());
                urlInfo.AddField("account_id", selectedOwner.username);
                urlInfo.AddField("token", selectedOwner.token);
                urlInfo.AddField("action", 1);
                urlInfo.AddField("model", myns.model);
                urlInfo.AddField("plant_name", myns.plant_name);
                urlInfo.AddField("lat", myns.lat);
                urlInfo.AddField("lng", myns.lng);
                urlInfo.AddField("country", myns.country);
                urlInfo.AddField("id", myns.id);
                var res = await Tools.Myhttp.queryserverpost(urlInfo);

                loading.IsVisible = false;
                loading.IsRunning = false;
                loading_text.IsVisible = false;

                await this.DisplayAlert("Result", res.result, "OK");
                // Closes the page with PopModalAsync, so it must have been pushed modally.
                await Navigation.PopModalAsync();
                Btn_SetPost.IsEnabled = true;
            }

        }

	}
}
