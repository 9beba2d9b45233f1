using System;
using System.Net.Http;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Diagnostics;

using Rg.Plugins.Popup.Extensions;

using Newtonsoft.Json;
using ModernHttpClient;
using Plugin.Geolocator;
using XLabs.Forms.Controls;



namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC1_RegisterPage : ContentPage
	{
        int gender_pick;
        int comment_pick;

        int checkRegister;
        int checkLogin;

        int num;
        int n = 1;

        int WantToCloudPicker_index;

        Uri uriLink;

        /// <summary>
        /// All four start at 0, so before any pick the country and plant checks treat the first
        /// entries as chosen.
        /// </summary>
        int curPlantType_index = 0;
        int curTimeZone_index = 0;
        int curModel_index = 0;
        int curCountry_index = 0;

        int LocationRadioGroup_index;


        int latitude_f;

        int longitude_f;

        int DC1_SelectedIndex;
        int DC1_H3A_SelectedIndex;

        int Login_gender;
        int Login_comment;

        Label register_username;
        Picker gender;
        Entry username;
        Entry family_name;
        Label register_email;
        Entry reg_email;
        Label register_pw;
        Entry reg_pw;
        Label register_pw2;
        Entry reg_pw2;
        Label MyDeltaSolar;
        BindableRadioGroup WantToCloudPicker;
        Label plant_name_label;
        Entry plant_name;
        Label Plant_label;
        Picker PlantTypePicker;
        Label TimeZone_Label;
        Picker TimeZone_picker;
        Label model_label;
        Picker model_picker;
        Label country_label;
        Picker country_picker;
        Label location1;
        BindableRadioGroup LocationRadioGroup;
        Button Btn_Auto;
        Button Btn_Manual;
        Label lattext;
        Entry latitude;
        Label lontext;
        Entry longitude;
        Frame Frame;
        Label select_device;
        BindableRadioGroup Choose_DC1_H3A_Picker;
        ActivityIndicator loading;
        Label loading_text;
        Button Btn_RegPost;
        Button Btn_loginPost;



        /// <summary>
        /// Static, so every instance of this page shares one client.
        /// </summary>
        static HttpClient client = new HttpClient();




        public DC1_RegisterPage ()
		{
			InitializeComponent ();

        }

        /// <summary>
        /// Builds the whole page in code. The name, model, latitude and longitude rows and the
        /// second action button start hidden.
        /// </summary>
        void InitializeComponent()
        {
            Color labelColor = Color.FromRgb(68, 110, 148);
            Color frameColor = Color.FromRgb(217, 255, 255);
            Color buttonColor = Color.FromRgb(0, 134, 255);

            Title = "Register";

            register_username = new Label
            {
                Text = "*User name:",
                TextColor = labelColor,
                FontSize = 12,
                HeightRequest = 30,
                VerticalTextAlignment = TextAlignment.Center
            };
            gender = new Picker
            {
                WidthRequest = 50,
                HorizontalOptions = LayoutOptions.Start
            };
            gender.SelectedIndexChanged += gender_pickerSelectedIndexChanged;
            gender.Items.Add("Mr.");
            gender.Items.Add("Mrs.");
            username = new Entry
            {
                HeightRequest = 44,
                IsPassword = false,
                FontSize = 12,
                Placeholder = "First Name",
                Text = "",
                WidthRequest = 85
            };
            family_name = new Entry
            {
                HeightRequest = 44,
                IsPassword = false,
                FontSize = 12,
                Placeholder = "Last Name",
                Text = "",
                WidthRequest = 85
            };
            var nameLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0),
                Spacing = 10,
                IsVisible = false,
                Children = { register_username, gender, username, family_name }
            };

            register_email = new Label
            {
                Text = "*Email:",
                TextColor = labelColor,
                FontSize = 12,
                HeightRequest = 30,
                VerticalTextAlignment = TextAlignment.Center
            };
            reg_email = new Entry
            {
                HeightRequest = 44,
                IsPassword = false,
                FontSize = 12,
                Placeholder = "your email",
                Text = "",
                WidthRequest = 200
            };
            var emailLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0),
                Spacing = 10,
                Children = { register_email, reg_email }
            };

            register_pw = new Label
            {
                Text = "*Password:",
                TextColor = labelColor,
                FontSize = 12,
                HeightRequest = 30,
                VerticalTextAlignment = TextAlignment.Center
            };
            reg_pw = new Entry
            {
                HeightRequest = 50,
                IsPassword = true,
                FontSize = 12,
                Placeholder = "8-16char (Aa-Zz;0-9)",
                Text = "",
                WidthRequest = 200
            };
            var passwordLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0),
                Spacing = 10,
                Children = { register_pw, reg_pw }
            };

            register_pw2 = new Label
            {
                Text = "*Confirm password:",
                TextColor = labelColor,
                FontSize = 12,
                HeightRequest = 30,
                VerticalTextAlignment = TextAlignment.Center
            };
            reg_pw2 = new Entry
            {
                HeightRequest = 44,
                IsPassword = true,
                Placeholder = "8-16char (Aa-Zz;0-9)",
                FontSize = 12,
                Text = "",
                WidthRequest = 200
            };
            var confirmLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0),
                Spacing = 10,
                Children = { register_pw2, reg_pw2 }
            };

            MyDeltaSolar = new Label
            {
                Text = "Do you want to use MyDeltaSolar Cloud?",
                HeightRequest = 20,
                TextColor = labelColor,
                FontSize = 12
            };
            var cloudFrame = new Frame
            {
                OutlineColor = Color.Accent,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = frameColor,
                HeightRequest = 20,
                WidthRequest = 700,
                Content = MyDeltaSolar
            };

            WantToCloudPicker = new BindableRadioGroup
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 10,
                WidthRequest = 300,
                Spacing = 0,
                Padding = new Thickness(0, 10, 0, 0)
            };
            WantToCloudPicker.CheckedChanged += WantToCloudPicker_CheckedChanged;
            WantToCloudPicker.SetBinding(BindableRadioGroup.SelectedIndexProperty, new Binding("ItemSelected"));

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
            var plantNameLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0),
                Spacing = 10,
                Children = { plant_name_label, plant_name }
            };

            Plant_label = new Label
            {
                Text = "*Plant Type : ",
                TextColor = labelColor,
                FontSize = 12,
                VerticalOptions = LayoutOptions.Center
            };
            PlantTypePicker = new Picker
            {
                TextColor = Color.Black,
                WidthRequest = 250,
                HeightRequest = 50,
                IsVisible = true,
                Scale = 0.7
            };
            var plantTypeLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0),
                Spacing = 10,
                Children = { Plant_label, PlantTypePicker }
            };

            TimeZone_Label = new Label
            {
                Text = "*Time Zone:",
                TextColor = labelColor,
                FontSize = 12,
                VerticalTextAlignment = TextAlignment.Center
            };
            TimeZone_picker = new Picker
            {
                HorizontalOptions = LayoutOptions.Start,
                Title = "",
                WidthRequest = 100,
                HeightRequest = 40,
                Scale = 0.7
            };
            TimeZone_picker.Items.Add("GMT+1");
            TimeZone_picker.Items.Add("GMT+2");
            var timeZoneLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                Padding = new Thickness(0),
                Spacing = 10,
                Children = { TimeZone_Label, TimeZone_picker }
            };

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
                WidthRequest = 200,
                HeightRequest = 50
            };
            model_picker.SelectedIndexChanged += model_pickerSelectedIndexChanged;
            model_picker.Items.Add("H2.5_210");
            model_picker.Items.Add("H2.5_211");
            model_picker.Items.Add("H3_210");
            model_picker.Items.Add("H3_211");
            model_picker.Items.Add("H3A_220");
            model_picker.Items.Add("H3A_221");
            model_picker.Items.Add("H4A_220");
            model_picker.Items.Add("H4A_221");
            model_picker.Items.Add("H5A_220");
            model_picker.Items.Add("H5A_221");
            var modelLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0),
                Spacing = 10,
                IsVisible = false,
                Children = { model_label, model_picker }
            };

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
                IsEnabled = true,
                Scale = 0.7
            };
            country_picker.SelectedIndexChanged += country_pickerSelectedIndexChanged;
            var countryLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0),
                Spacing = 10,
                Children = { country_label, country_picker }
            };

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
                HorizontalOptions = LayoutOptions.Start,
                FontSize = 8,
                Spacing = -15
            };
            LocationRadioGroup.CheckedChanged += LocationRadioGroup_CheckedChanged;
            LocationRadioGroup.SetBinding(BindableRadioGroup.SelectedIndexProperty, new Binding("ItemSelected"));
            Btn_Auto = new Button
            {
                WidthRequest = 90,
                Text = "Auto",
                TextColor = Color.White,
                BackgroundColor = buttonColor,
                FontSize = 8
            };
            Btn_Auto.Clicked += Btn_AutoClicked;
            Btn_Manual = new Button
            {
                WidthRequest = 45,
                Text = "Manual",
                TextColor = Color.White,
                BackgroundColor = buttonColor,
                FontSize = 8
            };
            Btn_Manual.Clicked += Btn_ManualClicked;
            var locationLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0),
                Children = { location1, LocationRadioGroup, Btn_Auto, Btn_Manual }
            };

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
            var latitudeLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                IsVisible = false,
                Padding = new Thickness(0),
                Spacing = 72,
                Children = { lattext, latitude }
            };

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
            var longitudeLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                IsVisible = false,
                Padding = new Thickness(0),
                Spacing = 60,
                Children = { lontext, longitude }
            };

            select_device = new Label
            {
                Text = "Please select your device to continue:",
                HeightRequest = 20,
                TextColor = labelColor,
                FontSize = 12
            };
            Frame = new Frame
            {
                OutlineColor = Color.Accent,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = frameColor,
                HeightRequest = 15,
                WidthRequest = 700,
                Content = select_device
            };

            Choose_DC1_H3A_Picker = new BindableRadioGroup
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 10,
                WidthRequest = 300,
                Spacing = 0,
                Padding = new Thickness(0, 10, 0, 0)
            };
            Choose_DC1_H3A_Picker.CheckedChanged += Choose_DC1_H3A_Picker_CheckedChanged;
            Choose_DC1_H3A_Picker.SetBinding(BindableRadioGroup.SelectedIndexProperty, new Binding("ItemSelected"));

            loading = new ActivityIndicator
            {
                WidthRequest = 30,
                HeightRequest = 30,
                Color = Color.Blue,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false,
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

            Btn_RegPost = new Button
            {
                Text = "REGISTER",
                TextColor = Color.White,
                BackgroundColor = buttonColor,
                HeightRequest = 39,
                FontSize = 14
            };
            Btn_RegPost.Clicked += Btn_RegPostClicked;
            Btn_loginPost = new Button
            {
                WidthRequest = 150,
                IsVisible = false,
                Text = "TEST JSON PARSE",
                TextColor = Color.White,
                BackgroundColor = buttonColor,
                HeightRequest = 39,
                FontSize = 14
            };
            Btn_loginPost.Clicked += Btn_loginPostClicked;

            var mainLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Spacing = 5,
                Padding = new Thickness(10, 10, 10, 10),
                Children =
                {
                    nameLayout,
                    emailLayout,
                    passwordLayout,
                    confirmLayout,
                    cloudFrame,
                    WantToCloudPicker,
                    plantNameLayout,
                    plantTypeLayout,
                    timeZoneLayout,
                    modelLayout,
                    countryLayout,
                    locationLayout,
                    latitudeLayout,
                    longitudeLayout,
                    Frame,
                    Choose_DC1_H3A_Picker,
                    loading,
                    loading_text,
                    Btn_RegPost,
                    Btn_loginPost
                }
            };

            Content = new ScrollView
            {
                Content = mainLayout
            };
        }

        /// <summary>
        /// Saving happens before navigation, and the map is refreshed only after the new page is
        /// pushed and testParse has finished.
        /// </summary>
        async void Btn_RegPostClicked(object sender, EventArgs e)
        {

            string username = reg_email.Text;

            Email_Check(username);


            SaveUserInfo();


            MainPage mainpage = new MainPage();
            await Navigation.PushAsync(mainpage);
            double curr_latitude = Convert.ToDouble(lat_test_num.Text);
            double curr_longitude = Convert.ToDouble(lon_test_num.Text);
            await mainpage.testParse();
            await mainpage.RefreshMap(curr_latitude, curr_longitude);

        }


        async void Btn_loginPostClicked(object sender, EventArgs e)
        {

            string username = reg_email.Text;

            Email_Check(username);


            SaveUserInfo();


            MainPage mainpage = new MainPage();
            await Navigation.PushAsync(mainpage);
            double curr_latitude = Convert.ToDouble(lat_test_num.Text);
            double curr_longitude = Convert.ToDouble(lon_test_num.Text);
            await mainpage.testParse();
            await mainpage.RefreshMap(curr_latitude, curr_longitude);


            Device.OnPlatform(
                iOS: () => Application.Current.MainPage.DisplayAlert("我iOS", "現在哪台手機", "OK"),
                Android: () => Application.Current.MainPage.DisplayAlert("我Android", "現在哪台手機", "OK")
            );

        }



        /// <summary>
        /// An index of -1 matches no case, so Login_gender keeps its last value.
        /// </summary>
        void gender_pickerSelectedIndexChanged(object sender, EventArgs e)
        {

            Picker picker = sender as Picker;
            int index = picker.SelectedIndex;
            gender.TextColor = Color.Black;
            switch (index)
            {
                case 0:
                    Login_gender = 0;
                    break;
                case 1:
                    Login_gender = 1;
                    break;

            }

        }



        /// <summary>
        /// Only indices 0 to 3 are copied, so any other index, including -1, keeps the previous
        /// country. Countries 0 to 2 accept only time zone index 0, and country 3 accepts only time
        /// zone index 8. A mismatch shows an alert, sets plantCountry_Is_Default to 0 and turns the
        /// picker red.
        /// </summary>
        void country_pickerSelectedIndexChanged(object sender, EventArgs e)
        {


            Picker picker = sender as Picker;
            int index = picker.SelectedIndex;

            country_picker.TextColor = Color.Black;

            switch (index)
            {

                case 0:
                    curCountry_index = 0;
                    break;
                case 1:
                    curCountry_index = 1;
                    break;
                case 2:
                    curCountry_index = 2;
                    break;
                case 3:
                    curCountry_index = 3;
                    break;
            }


            if (curCountry_index == 0)
            {//HK

                if (curTimeZone_index == 0)
                {
                }
                else if (curTimeZone_index != 0)
                {
                    DisplayAlert("提醒", "請選擇國家相應GMT時區", "OK");
                    plantCountry_Is_Default = 0;

                    country_picker.TextColor = Color.Red;
                }


                // Each record's bytes 10 and 11 are read as latitude and longitude. LatValue_byte
                // and LonValue_byte are overwritten on every pass, so after the loop they hold the
                // last record's values.
                Array.ForEach(DC1_H3A_DataStoreClass.HK_gettxintTest, element =>
                {
                    DC1_H3A_DataStoreClass.LatValue_byte = element[10];

                    DC1_H3A_DataStoreClass.LonValue_byte = element[11];



                    var latValue = DC1_H3A_DataStoreClass.HextoNormalByte2Integer(DC1_H3A_DataStoreClass.LatValue_byte);
                    var lonValue = DC1_H3A_DataStoreClass.HextoNormalByte2Integer(DC1_H3A_DataStoreClass.LonValue_byte);

                    if (DC1_H3A_DataStoreClass.TimeZone == 8 && latValue > 0 && lonValue > 0)
                    {
                        plantCountry_Is_Default = 0;
                    }
                });


            }
            else if (curCountry_index == 1)
            {//Shenzhen

                if (curTimeZone_index == 0)
                {//+8:00
                    DisplayAlert("提醒", "user select timezone +8:00 ", "OK");
                    country_picker.TextColor = Color.Black;

                }
                else if (curTimeZone_index != 0)
                {
                    DisplayAlert("提醒", "請選擇國家相應GMT時區 :+8:00", "OK");
                    plantCountry_Is_Default = 0;

                    country_picker.TextColor = Color.Red;

                }

            }
            else if (curCountry_index == 2)
            {//Beijing

                if (curTimeZone_index == 0)
                {//GMT+8:00

                    Device.OnPlatform(
                    iOS: () => Application.Current.MainPage.DisplayAlert("我iOS", "現在哪台手機", "OK"),
                    Android: () => Application.Current.MainPage.DisplayAlert("我Android", "現在哪台手機", "OK")
);

                }
                else if (curTimeZone_index != 0)
                {
                    DisplayAlert("提醒", "請選擇國家相應GMT時區 :+8:00", "OK");
                    plantCountry_Is_Default = 0;

                    country_picker.TextColor = Color.Red;
                }


            }
            else if ((curCountry_index == 3))
            {//Japan

                if (curTimeZone_index == 8)
                {//GMT+9:00

                    country_picker.TextColor = Color.Black;

                }
                else if (curTimeZone_index != 8)
                {
                    DisplayAlert("提醒", "請選擇國家相應GMT時區 :+9:00", "OK");

                    plantCountry_Is_Default = 0;
                    country_picker.TextColor = Color.Red;


                }

            }

            //plant type does not fit the selected country and time zone
            if ((curPlantType_index == 1 && (curCountry_index != 3 && curTimeZone_index != 8)
                || (curPlantType_index == 0 && (curCountry_index != 0 && curCountry_index != 1 && curCountry_index != 2) &&
                (curTimeZone_index != 0)
                )))
            {
                // Reached for plant type 1 when the country is not 3 and the zone is not 8. It is
                // also reached for plant type 0 when the country is outside 0 to 2 and the zone is
                // not 0. Because only 0 to 3 are ever stored, the second case means country 3. The
                // flag stays 0 until the plant picker changes again.
                plant_pick.TextColor = Color.Red;


                plantType_IsRight = 0;
            }

        }

        /// <summary>
        /// Any pick of 0 or 1 resets plantType_IsRight to 1 and the colour to black without
        /// re-running the country check. Only a country change runs that check.
        /// </summary>
        void plant_pickerSelectedIndexChanged(object sender, EventArgs e)
        {


            Picker picker = sender as Picker;
            int index = picker.SelectedIndex;

            plant_pick.TextColor = Color.Black;

            switch (index)
            {
                case 0:
                    plant_pick.TextColor = Color.Black;
                    plantType_IsRight = 1;
                    curPlantType_index = 0;
                    break;
                case 1:
                    plant_pick.TextColor = Color.Black;
                    plantType_IsRight = 1;
                    curPlantType_index = 1;
                    break;


            }
        }

        /// <summary>
        /// Changing the time zone does not re-run the country check, so a red country picker stays
        /// red until the country is picked again.
        /// </summary>
        void time_zone_pickerSelectedIndexChanged(object sender, EventArgs e)
        {

            Picker picker = sender as Picker;
            int index = picker.SelectedIndex;

            time_zone_picker.TextColor = Color.Black;

            switch (index)
            {
                case 0:

                    curTimeZone_index = 0;
                    break;
                case 1:

                    curTimeZone_index = 1;
                    break;



            }
        }

        /// <summary>
        /// A fresh ModbusData is built on every change. An index of -1, which the H3A branch sets
        /// after clearing the items, matches no case, so nothing is stored.
        /// </summary>
        void model_pickerSelectedIndexChanged(object sender, EventArgs e)
        {

            Picker picker = sender as Picker;
            int index = picker.SelectedIndex;


            DC1_H3A_DataStoreClass.ModbusData device_data = new DC1_H3A_DataStoreClass.ModbusData();


            switch (index)
            {
                case 0:

                    model_picker.TextColor = Color.White;


                    curModel_index = 0;
                    DataStore(device_data, "1000004439-1_HK+8", "H2.5", "210", "AAAA", "YES", "", Color.Pink, "+8:00", -1, -1, "Lat.28.245 Lon.121.49");

                    break;
                case 1:

                    model_picker.TextColor = Color.Black;
                    curModel_index = 1;

                    DataStore(device_data, "1000004446-1_HK+8", "H2.5", "211", "AAAA", "YES", "", Color.Pink, "+8:00", -1, -1, "Lat.28.245 Lon.121.49");

                    break;
                case 2:

                    model_picker.TextColor = Color.Black;
                    curModel_index = 2;

                    DataStore(device_data, "1000004423-1_HK+8", "H3", "210", "3232", "YES", "", Color.Pink, "+8:00", -1, -1, "Lat.28.245 Lon.121.49");

                    break;
                case 3:

                    model_picker.TextColor = Color.Black;
                    curModel_index = 3;

                    DataStore(device_data, "1000004424-1_HK+8", "H3", "211", "3233", "YES", "", Color.Pink, "+8:00", -1, -1, "Lat.28.245 Lon.121.49");

                    break;
                case 4:

                    model_picker.TextColor = Color.Black;
                    curModel_index = 4;

                    DataStore(device_data, "1000004436-1_HK+8", "H3A", "220", "3232", "YES", "", Color.Pink, "+8:00", -1, -1, "Lat.28.245 Lon.121.49");

                    break;
                case 5:

                    model_picker.TextColor = Color.Black;
                    curModel_index = 5;

                    DataStore(device_data, "1000004437-1_HK+8", "H3A", "221", "3233", "YES", "", Color.Pink, "+8:00", -1, -1, "Lat.28.245 Lon.121.49");

                    break;
                case 6:

                    model_picker.TextColor = Color.Black;
                    curModel_index = 6;

                    DataStore(device_data, "2171300020-1_HK+8", "H4A", "220", "3232", "YES", "", Color.Green, "+8:00", -1, -1, "Lat.28.245 Lon.121.49");

                    break;
                case 7:

                    model_picker.TextColor = Color.Black;
                    curModel_index = 7;

                    DataStore(device_data, "2171300029-1_HK+8", "H4A", "221", "3233", "YES", "", Color.Green, "+8:00", -1, -1, "Lat.28.245 Lon.121.49");

                    break;
                case 8:

                    model_picker.TextColor = Color.Black;
                    curModel_index = 8;

                    DataStore(device_data, "2171300024-1_HK+8", "H5A", "220", "3232", "YES", "", Color.Red, "+8:00", -1, -1, "Lat.28.245 Lon.121.49");

                    break;
                case 9:

                    model_picker.TextColor = Color.Black;
                    curModel_index = 9;

                    DataStore(device_data, "2171300031-1_HK+8", "H5A", "221", "3233", "YES", "", Color.Red, "+8:00", -1, -1, "Lat.28.245 Lon.121.49");

                    break;

            }
        }


        /// <summary>
        /// The parameter has the same name as the field, so this. is required to store into the
        /// field.
        /// </summary>
        void LocationRadioGroup_CheckedChanged(object sender, int LocationRadioGroup_index)
        {
            switch (LocationRadioGroup_index)
            {
                case 0:
                    //Toggles on Automatic location, toggles off manual location
                    this.LocationRadioGroup_index = 0;

                    Btn_Auto.BackgroundColor = Color.FromRgb(255, 71, 71);
                    Btn_Manual.BackgroundColor = Color.FromRgb(0, 134, 255);

                    // Switching to automatic clears any typed coordinates, so returning to manual
                    // starts with empty entries.
                    longitude.IsVisible = false;
                    longitude.Text = "";

                    latitude.IsVisible = false;
                    latitude.Text = "";

                    break;
                case 1:
                    //Toggles off Automatic location, toggles on manual location
                    this.LocationRadioGroup_index = 1;

                    Btn_Auto.BackgroundColor = Color.FromRgb(0, 134, 255);
                    Btn_Manual.BackgroundColor = Color.FromRgb(255, 71, 71);

                    // Manual mode shows the entries again and keeps whatever text they still hold.
                    longitude.IsVisible = true;
                    latitude.IsVisible = true;

                    break;

            }
        }


        /// <summary>
        /// Same effect as choosing item 0 in LocationRadioGroup. The group's own selection is left
        /// as it was.
        /// </summary>
        void Btn_AutoClicked(object sender, EventArgs e)
        {
            //Toggles on Automatic location, toggles off manual location
            Btn_Auto.BackgroundColor = Color.FromRgb(255, 71, 71);
            Btn_Manual.BackgroundColor = Color.FromRgb(0, 134, 255);

            longitude.IsVisible = false;
            longitude.Text = "";

            latitude.IsVisible = false;
            latitude.Text = "";

            LocationRadioGroup_index = 0;

        }
        /// <summary>
        /// Same effect as choosing item 1 in LocationRadioGroup. The group's own selection is left
        /// as it was.
        /// </summary>
        void Btn_ManualClicked(object sender, EventArgs e)
        {
            //Toggles off Automatic location, toggles on manual location
            Btn_Auto.BackgroundColor = Color.FromRgb(0, 134, 255);
            Btn_Manual.BackgroundColor = Color.FromRgb(255, 71, 71);


            longitude.IsVisible = true;

            latitude.IsVisible = true;


            LocationRadioGroup_index = 1;
        }


        /// <summary>
        /// Case 0 writes DC1_SelectedIndex and case 1 writes DC1_H3A_SelectedIndex. Neither resets
        /// the other field. Case 0 does not re-add model items, so after H3A has cleared them the
        /// list stays empty.
        /// </summary>
        void Choose_DC1_H3A_Picker_CheckedChanged(object sender, int Choose_DC1_H3A_Picker_index)
        {
            switch (Choose_DC1_H3A_Picker_index)
            {
                case 0:
                    DisplayAlert("提醒", "User select DC1", "OK");
                    DC1_SelectedIndex = 0;


                    MyDeltaSolar.IsVisible = true;
                    WantToCloudPicker.IsVisible = true;

                    Model_Label.Text = "*Model:";
                    model_picker.IsEnabled = true;
                    model_picker.Title = "Select Device";

                    Btn_RegPost.IsVisible = false;



                    break;
                case 1:
                    DisplayAlert("提醒", "User select H3A", "OK");
                    DC1_H3A_SelectedIndex = 1;


                    MyDeltaSolar.IsVisible = false;
                    WantToCloudPicker.IsVisible = false;

                    Model_Label.Text = "*Modbus Unit Address:";

                    // Setting SelectedIndex to -1 raises model_pickerSelectedIndexChanged, which
                    // ignores -1.
                    model_picker.Items.Clear();
                    model_picker.SelectedIndex = -1;


                    model_picker.IsEnabled = false;
                    model_picker.Title = "AAAA/BBBB/CCCC/****";


                    Btn_RegPost.IsVisible = true;


                    break;

            }
        }



        void WantToCloudPicker_CheckedChanged(object sender, int WantToCloudPicker_index)
        {
            switch (WantToCloudPicker_index)
            {
                case 0:

                    MyDeltaSolar.IsVisible = true;
                    MyDeltaSolar.Text = "Do you want to use MyDeltaSolar Cloud?";

                    DisplayAlert("Debug", "YES", "OK");

                    // Frame is the device-selection frame field, not the cloud frame built as a
                    // local in InitializeComponent.
                    Frame.HeightRequest = 20;

                    break;
                case 1:

                    MyDeltaSolar.IsVisible = true;
                    // Choosing NO only lengthens the label text. The frame height is set only on
                    // YES.
                    MyDeltaSolar.Text = "Do you want to use MyDeltaSolar Cloud? -- Select NO, you still can getting data from\nLOCAL DEVICE or reset WiFi setting";
                    DisplayAlert("Debug", "NO", "OK");

                    break;

            }

        }
    }
}
