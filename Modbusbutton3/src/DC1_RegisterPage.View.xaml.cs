/*
 * Builds the register page's whole UI in code: a scrollable vertical stack of labeled rows for
 * name, email, password and confirmation, cloud-use, location and device radio groups, plant, time
 * zone, model and country pickers, latitude and longitude entries, a loading indicator and
 * buttons. Event handlers are attached as each control is created. The name, model, latitude and
 * longitude rows start hidden. The three radio groups bind SelectedIndex to "ItemSelected" on the
 * page's binding context.
 */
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
        /// Static, so a single client is shared by every instance of this page.
        /// </summary>
        static HttpClient client = new HttpClient();





        /// <summary>
        /// Row layouts stay local variables; only their child controls are kept in fields, and
        /// Content is assigned once at the end.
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
            Btn_Auto.Clicked += (sender, e) => AbortCodeTrigger();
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
            Choose_DC1_H3A_Picker.CheckedChanged += Choose_DC1_H3A_Picker_Changed;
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





















    }
}
