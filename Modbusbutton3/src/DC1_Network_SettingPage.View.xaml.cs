/*
 * Builds the network settings form in code: a scroll view holding one vertical stack with
 * interface and protocol pickers, five address entries, a set button, and a loading indicator with
 * its status label. The three static helpers give every row, caption and address entry the same
 * size and style. Selection changes on both pickers and the button click are wired to event
 * handlers.
 */
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    public partial class DC1_Network_SettingPage : ContentPage
    {
        StackLayout StackStart;
        Label Network_SETTINGS, Interface_label, Protocol_label, IP_Label, SubnetMask_Label, GatewayIP_Label, DNS1_Label, DNS2_Label, loading_text;
        Picker Interface_picker, Protocol_picker;
        Entry IP_Entry, SubnetMask_Entry, GatewayIP_Entry, DNS1_Entry, DNS2_Entry;
        Button Btn_set;
        /// <summary>
        /// The indicator starts visible but not running, so it holds its space while showing
        /// nothing; its label starts hidden and empty.
        /// </summary>
        ActivityIndicator loading;

        /// <summary>
        /// All control fields stay null until this runs, so it must run before any handler or other
        /// code touches them.
        /// </summary>
        private void InitializeComponent()
        {
            var scroll = new ScrollView();

            StackStart = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Spacing = 5,
                Padding = new Thickness(5)
            };

            Network_SETTINGS = new Label
            {
                Text = "Network Setting",
                FontSize = 18,
                TextColor = Color.Blue
            };
            StackStart.Children.Add(Network_SETTINGS);

            StackStart.Children.Add(new BoxView { Color = Color.Blue, HeightRequest = 1, WidthRequest = 700 });

            var interfaceRow = CreateRow();
            Interface_label = CreateCaption("Interface:");
            interfaceRow.Children.Add(Interface_label);
            Interface_picker = new Picker
            {
                HorizontalOptions = LayoutOptions.Start,
                Title = "",
                WidthRequest = 150,
                HeightRequest = 40
            };
            Interface_picker.SelectedIndexChanged += Interface_picker_SelectedIndexChanged;
            Interface_picker.Items.Add("Ethernet");
            Interface_picker.Items.Add("Wi-Fi");
            interfaceRow.Children.Add(Interface_picker);
            StackStart.Children.Add(interfaceRow);

            var protocolRow = CreateRow();
            Protocol_label = CreateCaption("Protocol:");
            protocolRow.Children.Add(Protocol_label);
            Protocol_picker = new Picker
            {
                HorizontalOptions = LayoutOptions.Start,
                Title = "",
                WidthRequest = 100,
                HeightRequest = 40
            };
            Protocol_picker.SelectedIndexChanged += Protocol_picker_SelectedIndexChanged;
            Protocol_picker.Items.Add("dhcp");
            Protocol_picker.Items.Add("static");
            protocolRow.Children.Add(Protocol_picker);
            StackStart.Children.Add(protocolRow);

            StackStart.Children.Add(new BoxView { Color = Color.Blue, HeightRequest = 1, WidthRequest = 700 });

            var ipRow = CreateRow();
            IP_Label = CreateCaption("IP Address");
            IP_Entry = CreateAddressEntry();
            ipRow.Children.Add(IP_Label);
            ipRow.Children.Add(IP_Entry);
            StackStart.Children.Add(ipRow);

            var maskRow = CreateRow();
            SubnetMask_Label = CreateCaption("Subnet Mask");
            SubnetMask_Entry = CreateAddressEntry();
            maskRow.Children.Add(SubnetMask_Label);
            maskRow.Children.Add(SubnetMask_Entry);
            StackStart.Children.Add(maskRow);

            var gatewayRow = CreateRow();
            GatewayIP_Label = CreateCaption("Gateway IP");
            GatewayIP_Entry = CreateAddressEntry();
            gatewayRow.Children.Add(GatewayIP_Label);
            gatewayRow.Children.Add(GatewayIP_Entry);
            StackStart.Children.Add(gatewayRow);

            var dns1Row = CreateRow();
            DNS1_Label = CreateCaption("DNS 1");
            DNS1_Entry = CreateAddressEntry();
            dns1Row.Children.Add(DNS1_Label);
            dns1Row.Children.Add(DNS1_Entry);
            StackStart.Children.Add(dns1Row);

            var dns2Row = CreateRow();
            DNS2_Label = CreateCaption("DNS 2");
            DNS2_Entry = CreateAddressEntry();
            dns2Row.Children.Add(DNS2_Label);
            dns2Row.Children.Add(DNS2_Entry);
            StackStart.Children.Add(dns2Row);

            Btn_set = new Button
            {
                IsVisible = true,
                Text = "SET INFO",
                TextColor = Color.White,
                BackgroundColor = Color.FromHex("#0086FF"),
                HeightRequest = 39,
                FontSize = 14
            };
            Btn_set.Clicked += Btn_set_Click;
            StackStart.Children.Add(Btn_set);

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

            scroll.Content = StackStart;
            Content = scroll;
        }

        private static StackLayout CreateRow()
        {
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 10,
                Padding = new Thickness(10)
            };
        }

        private static Label CreateCaption(string text)
        {
            return new Label
            {
                Text = text,
                FontSize = 15,
                TextColor = Color.Blue,
                VerticalTextAlignment = TextAlignment.Center
            };
        }

        /// <summary>
        /// Entries start empty with no placeholder, so the five address fields look the same until
        /// text is entered.
        /// </summary>
        private static Entry CreateAddressEntry()
        {
            return new Entry
            {
                Placeholder = "",
                Text = "",
                WidthRequest = 120,
                IsEnabled = true,
                FontSize = 10,
                HeightRequest = 40
            };
        }
    }
}
