/*
 * Builds the account and plant registration form in code, stacking every section into one vertical
 * layout inside a scroll view. Fields keep each control so the wired click and toggle handlers can
 * read the entries and pickers.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Ioc;
using Rg.Plugins.Popup.Services;

using Newtonsoft.Json;
using ModernHttpClient;
using System.Net.Http;

namespace Modbusbutton3
{
    public partial class DC1_Network_RegisterPage : ContentPage
    {
        /// <summary>
        /// Every section is appended here in order, so the order of the Add calls is the on-screen
        /// order.
        /// </summary>
        private StackLayout StackStart;
        private Label UserAccount;
        private Label email_Label;
        private Entry email_Entry;
        private Label pw_Label;
        private Entry pw_Entry;
        private Label confirmpw_Label;
        private Entry confirmpw_Entry;
        private StackLayout SL_ShowPassword;
        private Xamarin.Forms.Switch Switch_Show_Password;
        private Label ShowPassword_Label;
        private Label PlantRegister;
        private StackLayout Stack_Plant_Type;
        private Label Plant_label;
        private Picker PlantTypePicker;
        private Label PlantName_Label;
        private Entry PlantName_Entry;
        private Label Country_Label;
        private Picker Country_picker;
        private Label TimeZone_Label;
        private Picker TimeZone_picker;
        private Button Btn_set;
        private Button Btn_read;
        private Button Btn_test;
        private ActivityIndicator loading;
        private Label loading_text;



        private void Btn_TestClicked(object sender, EventArgs e)
        {
        }



        /// <summary>
        /// The control fields are assigned here and hold null until this runs.
        /// </summary>
        private void InitializeComponent()
        {
            Color buttonColor = Color.FromHex("#0086FF");

            StackStart = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Spacing = 5,
                Padding = new Thickness(5)
            };

            StackStart.Children.Add(new BoxView { Color = Color.Blue, HeightRequest = 1.5, WidthRequest = 700 });

            UserAccount = new Label { Text = "User Account", FontSize = 18, TextColor = Color.Blue };
            StackStart.Children.Add(UserAccount);

            StackStart.Children.Add(new BoxView { Color = Color.Blue, HeightRequest = 1.5, WidthRequest = 700 });

            Grid accountGrid = new Grid { ColumnSpacing = 10, RowSpacing = 10 };
            accountGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
            accountGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(250) });

            email_Label = new Label { Text = "Email:", FontSize = 15, TextColor = Color.Blue, VerticalTextAlignment = TextAlignment.Center };
            accountGrid.Children.Add(email_Label, 0, 0);
            email_Entry = new Entry { Placeholder = "", Text = "", HeightRequest = 40, IsEnabled = true, FontSize = 15 };
            accountGrid.Children.Add(email_Entry, 1, 0);

            pw_Label = new Label { Text = "Password:", FontSize = 15, TextColor = Color.Blue, VerticalTextAlignment = TextAlignment.Center };
            accountGrid.Children.Add(pw_Label, 0, 1);
            pw_Entry = new Entry { IsPassword = true, Placeholder = "8-16char (Aa-Zz;0-9)", Text = "", HeightRequest = 40, IsEnabled = true, FontSize = 15 };
            accountGrid.Children.Add(pw_Entry, 1, 1);

            confirmpw_Label = new Label { Text = "Confirm Password:", FontSize = 15, TextColor = Color.Blue, VerticalTextAlignment = TextAlignment.Center };
            accountGrid.Children.Add(confirmpw_Label, 0, 2);
            confirmpw_Entry = new Entry { IsPassword = true, Placeholder = "8-16char (Aa-Zz;0-9)", Text = "", HeightRequest = 40, IsEnabled = true, FontSize = 15 };
            accountGrid.Children.Add(confirmpw_Entry, 1, 2);

            StackStart.Children.Add(accountGrid);

            SL_ShowPassword = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(10),
                Spacing = 10
            };
            Switch_Show_Password = new Xamarin.Forms.Switch { VerticalOptions = LayoutOptions.Center, HeightRequest = 30, IsToggled = false };
            Switch_Show_Password.Toggled += Switch_Show_Password_Toggled;
            SL_ShowPassword.Children.Add(Switch_Show_Password);
            ShowPassword_Label = new Label
            {
                FontSize = 10,
                Text = "Show Password",
                HeightRequest = 30,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            SL_ShowPassword.Children.Add(ShowPassword_Label);
            StackStart.Children.Add(SL_ShowPassword);

            StackStart.Children.Add(new BoxView { Color = Color.Blue, HeightRequest = 1.5, WidthRequest = 700 });

            PlantRegister = new Label { Text = "Plant Register", FontSize = 18, TextColor = Color.Blue };
            StackStart.Children.Add(PlantRegister);

            StackStart.Children.Add(new BoxView { Color = Color.Blue, HeightRequest = 1.5, WidthRequest = 700 });

            Stack_Plant_Type = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(10),
                Spacing = 5
            };
            Plant_label = new Label { Text = "Plant Type : ", TextColor = Color.Blue, FontSize = 15, VerticalOptions = LayoutOptions.Center, WidthRequest = 100 };
            Stack_Plant_Type.Children.Add(Plant_label);
            PlantTypePicker = new Picker { TextColor = Color.Black, HeightRequest = 50, IsVisible = true, WidthRequest = 200, FontSize = 13 };
            Stack_Plant_Type.Children.Add(PlantTypePicker);
            StackStart.Children.Add(Stack_Plant_Type);

            StackLayout plantNameStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 10,
                Padding = new Thickness(10)
            };
            PlantName_Label = new Label { Text = "Plant Name:", FontSize = 15, TextColor = Color.Blue, VerticalTextAlignment = TextAlignment.Center, WidthRequest = 100 };
            plantNameStack.Children.Add(PlantName_Label);
            PlantName_Entry = new Entry { Placeholder = "1-16char (Aa-Zz;0-9;-_)", Text = "", HeightRequest = 40, IsEnabled = true, FontSize = 15, WidthRequest = 200 };
            plantNameStack.Children.Add(PlantName_Entry);
            StackStart.Children.Add(plantNameStack);

            StackLayout countryStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 10,
                Padding = new Thickness(10)
            };
            Country_Label = new Label { Text = "Country:", FontSize = 15, TextColor = Color.Blue, VerticalTextAlignment = TextAlignment.Center, WidthRequest = 100 };
            countryStack.Children.Add(Country_Label);
            Country_picker = new Picker { HorizontalOptions = LayoutOptions.Start, Title = "", HeightRequest = 50, WidthRequest = 200 };
            Country_picker.Items.Add("Japan");
            Country_picker.Items.Add("Taiwan");
            countryStack.Children.Add(Country_picker);
            StackStart.Children.Add(countryStack);

            StackLayout timeZoneStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 10,
                Padding = new Thickness(10)
            };
            TimeZone_Label = new Label { Text = "Time Zone:", FontSize = 15, TextColor = Color.Blue, VerticalTextAlignment = TextAlignment.Center, WidthRequest = 100 };
            timeZoneStack.Children.Add(TimeZone_Label);
            TimeZone_picker = new Picker { HorizontalOptions = LayoutOptions.Start, Title = "", HeightRequest = 50, WidthRequest = 200 };
            TimeZone_picker.Items.Add("GMT+1");
            TimeZone_picker.Items.Add("GMT+2");
            timeZoneStack.Children.Add(TimeZone_picker);
            StackStart.Children.Add(timeZoneStack);

            Btn_set = new Button { IsVisible = true, Text = "SET INFO", TextColor = Color.White, BackgroundColor = buttonColor, HeightRequest = 39, FontSize = 14 };
            Btn_set.Clicked += button_set_Click;
            StackStart.Children.Add(Btn_set);

            Btn_read = new Button { IsVisible = false, Text = "GET INFO", TextColor = Color.White, BackgroundColor = buttonColor, HeightRequest = 39, FontSize = 14 };
            Btn_read.Clicked += (sender, e) => Get_Reg_Info();
            StackStart.Children.Add(Btn_read);

            Btn_test = new Button { IsVisible = false, Text = " TEST Tabbed Page", TextColor = Color.White, BackgroundColor = buttonColor, HeightRequest = 39, FontSize = 14 };
            Btn_test.Clicked += Btn_TestClicked;
            StackStart.Children.Add(Btn_test);

            loading = new ActivityIndicator
            {
                WidthRequest = 30,
                HeightRequest = 30,
                Color = Color.Blue,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = true,
                IsRunning = false
            };
            StackStart.Children.Add(loading);

            loading_text = new Label
            {
                Text = "",
                TextColor = Color.Blue,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };
            StackStart.Children.Add(loading_text);

            Content = new ScrollView { Content = StackStart };
        }
    }
}
