/*
 * Builds the new-plant form in code: rows for plant name, model, country, location choice,
 * latitude and longitude, then a SET button and a loading indicator, inside a scroll view. The
 * pickers, radio group and buttons are wired to the class's change and click handlers.
 */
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
        /// <summary>
        /// Holds the Get and Manual buttons and is created hidden.
        /// </summary>
        private StackLayout SL_GetLocation;
        private Button Btn_Auto;
        private Button Btn_Manual;
        private Label lattext;
        private Entry latitude;
        private Label lontext;
        private Entry longitude;
        /// <summary>
        /// Created disabled, so SET cannot be pressed until it is enabled.
        /// </summary>
        private Button Btn_SetPost;
        private ActivityIndicator loading;
        private Label loading_text;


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
            Btn_Auto.Clicked += CreateNewPlant;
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
            Btn_SetPost.Clicked += Action_SetPost;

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


	}
}
