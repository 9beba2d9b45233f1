/*
 * Builds its content only when it appears, so the fields can be set after construction and before
 * the popup is pushed. With WaitForClose set, nothing here closes it and the caller must pop it
 * through PopupNavigation.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace Modbusbutton3
{
    /// <summary>
    /// A message popup: it shows Alert_end_message and, unless WaitForClose is set, closes itself
    /// after Time_in_Milliseconds.
    /// </summary>
    public class CustomAlert : PopupPage
    {
        public string Alert_end_message = "";
        public bool WaitForClose = false;
        public int Time_in_Milliseconds = 3000;

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            Content = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = 24,
                VerticalOptions = LayoutOptions.Center,
                Children = { new Label { Text = Alert_end_message } }
            };
            if (!WaitForClose)
            {
                // The label is already in place before this wait, so with the default 3000 the
                // message shows for about three seconds.
                await Task.Delay(Time_in_Milliseconds);
                await PopupNavigation.PopAsync();
            }
        }
    }
}
