/*
 * Builds the page's layout in code and wires taps, radio selection, checkbox changes and Appearing
 * to handlers.
 */
using Xamarin.Forms;
using XLabs.Forms.Controls;

namespace Modbusbutton3
{
    public partial class DC1_Network_ScanPage : ContentPage
    {
        Label wirelesstitle, wirelesscountdown, loading_text, loading2_text, ShowPW;
        Image scanbtn, statusbtn, connectbtn;
        ActivityIndicator loading, loading2;
        BindableRadioGroup ansPicker;
        Entry connectpw;
        Xamarin.Forms.CheckBox ShowPWCheckBox;

        /// <summary>
        /// Status, spinners and password controls start hidden, so only the title row and scan
        /// image show at first.
        /// </summary>
        private void InitializeComponent()
        {
            wirelesstitle = new Label
            {
                StyleId = "wirelesstitle",
                Text = "CONNECT TO INTERNET",
                TextColor = Color.Blue,
                FontSize = 18
            };
            wirelesscountdown = new Label
            {
                StyleId = "wirelesscountdown",
                Text = "",
                TextColor = Color.Blue
            };
            var titleLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(10)
            };
            titleLayout.Children.Add(wirelesstitle);
            titleLayout.Children.Add(wirelesscountdown);

            scanbtn = new Image
            {
                StyleId = "scanbtn",
                Source = ImageSource.FromFile("scan.png"),
                HeightRequest = 40,
                WidthRequest = 90
            };
            var scanTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            scanTap.Tapped += Btn_routerscan;
            scanbtn.GestureRecognizers.Add(scanTap);

            statusbtn = new Image
            {
                StyleId = "statusbtn",
                Source = ImageSource.FromFile("status.png"),
                HeightRequest = 40,
                IsVisible = false
            };
            var statusTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            statusTap.Tapped += TapStatus;
            statusbtn.GestureRecognizers.Add(statusTap);

            var buttonLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(5)
            };
            buttonLayout.Children.Add(scanbtn);
            buttonLayout.Children.Add(statusbtn);

            loading = new ActivityIndicator
            {
                StyleId = "loading",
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
                StyleId = "loading_text",
                Text = "",
                TextColor = Color.Blue,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };

            ansPicker = new BindableRadioGroup
            {
                StyleId = "ansPicker",
                Orientation = StackOrientation.Vertical
            };
            ansPicker.SetBinding(BindableRadioGroup.SelectedIndexProperty, new Binding("ItemSelected"));
            ansPicker.CheckedChanged += ansPicker_CheckedChanged;

            var pickerLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(0)
            };
            pickerLayout.Children.Add(ansPicker);

            loading2 = new ActivityIndicator
            {
                StyleId = "loading2",
                WidthRequest = 30,
                HeightRequest = 30,
                Color = Color.Blue,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false,
                IsRunning = false
            };
            loading2_text = new Label
            {
                StyleId = "loading2_text",
                Text = "",
                TextColor = Color.Blue,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };

            connectpw = new Entry
            {
                StyleId = "connectpw",
                HeightRequest = 40,
                WidthRequest = 200,
                Placeholder = "Password",
                IsPassword = true,
                Text = "",
                IsVisible = false,
                FontSize = 16
            };
            connectbtn = new Image
            {
                StyleId = "connectbtn",
                Source = ImageSource.FromFile("connect.png"),
                HeightRequest = 40,
                IsVisible = false
            };
            var connectTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            connectTap.Tapped += TapConnect;
            connectbtn.GestureRecognizers.Add(connectTap);

            var passwordLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(5)
            };
            passwordLayout.Children.Add(connectpw);
            passwordLayout.Children.Add(connectbtn);

            ShowPWCheckBox = new Xamarin.Forms.CheckBox
            {
                StyleId = "ShowPWCheckBox",
                HeightRequest = 40,
                IsVisible = false
            };
            ShowPWCheckBox.CheckedChanged += ShowPWCheckBox_OnClicked;

            ShowPW = new Label
            {
                StyleId = "ShowPW",
                FontSize = 12,
                Text = "Show Password",
                HeightRequest = 40,
                VerticalTextAlignment = TextAlignment.Center,
                IsVisible = false
            };

            var showPasswordLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(5)
            };
            showPasswordLayout.Children.Add(ShowPWCheckBox);
            showPasswordLayout.Children.Add(ShowPW);

            var connectLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(5)
            };
            connectLayout.Children.Add(passwordLayout);
            connectLayout.Children.Add(showPasswordLayout);

            var mainLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 5,
                Padding = new Thickness(5, 5, 5, 5)
            };
            mainLayout.Children.Add(titleLayout);
            mainLayout.Children.Add(buttonLayout);
            mainLayout.Children.Add(loading);
            mainLayout.Children.Add(loading_text);
            mainLayout.Children.Add(pickerLayout);
            mainLayout.Children.Add(loading2);
            mainLayout.Children.Add(loading2_text);
            mainLayout.Children.Add(connectLayout);

            var scrollView = new ScrollView
            {
                Content = mainLayout
            };

            Content = scrollView;
            Appearing += CreateService;
        }
    }
}
