/*
 * Part of the network registration page that swallows the back button and toggles the password
 * between masked and plain text, hiding the confirmation label and entry while the password is
 * shown.
 */
using System.Net.Http;
using Xamarin.Forms;
using Plugin.Settings.Abstractions;
using Plugin.Settings;
using Modbusbutton3;
using System.Net.Http.Headers;
using Newtonsoft.Json;

using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

namespace Modbusbutton3
{
	public partial class DC1_Network_RegisterPage : ContentPage
	{
		protected override bool OnBackButtonPressed()
		{
			// Returning true marks the back press as handled, so the page stays open.
			return true;
		}

        private void Switch_Show_Password_Toggled(object sender, ToggledEventArgs e)
        {
            try
            {
                if (Switch_Show_Password.IsToggled)
                {
                    pw_Entry.IsPassword = false;
                    confirmpw_Label.IsVisible = false;
                    confirmpw_Entry.IsVisible = false;
                }
                else
                {
                    // Masking again brings back the confirmation label and entry.
                    pw_Entry.IsPassword = true;
                    confirmpw_Label.IsVisible = true;
                    confirmpw_Entry.IsVisible = true;
                }
            }
            catch { }
        }
	}
}
