using System;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace Modbusbutton3
{
    /// <summary>
    /// Shows the country read from the inverter (Global.inv_country) before the install page
    /// opens. MainPage waits until Global.RefreshOver is 0, which OK sets.
    /// </summary>
    public class CountryPopup : PopupPage
    {
        public CountryPopup()
        {
            Button ok = new Button { Text = "OK" };
            ok.Clicked += Ok_Clicked;
            Content = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = 24,
                VerticalOptions = LayoutOptions.Center,
                Children = { new Label { Text = Global.inv_country }, ok }
            };
        }

        async void Ok_Clicked(object sender, EventArgs e)
        {
            Global.RefreshOver = 0;
            await PopupNavigation.PopAsync();
        }
    }
}
