using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
    /// <summary>
    /// The service page that the main menu's hidden tap sequence and RefreshPage open (nowpage 4).
    /// No file of the app holds it; it asks for the service password (PopupView), which sets the
    /// permission and reopens the main page.
    /// </summary>
    public class ServicePage : ContentPage
    {
        public ServicePage()
        {
            Title = "SERVICE";
            Content = new Label { Text = Title };
            Global.nowpage = 4;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await Navigation.PushPopupAsync(new PopupView());
        }
    }
}
