/*
 * Reacts to a DC1_MainPage message by opening a device-selection popup and then loading data. When
 * no selection is underway and test_inverter returns 0, it sets the shared static
 * Is_Selecting_Device flag, shows an alert, opens WiFi_Control_Center with Scan_Target 1, waits
 * until the flag is false, then calls Getdata.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
	public partial class DC1_InverterInfoPage : ContentPage
	{
        private async void MessagingCenter_Selectbt(DC1_MainPage sender, string arg)
        {
            // A message arriving while a selection is already in progress does nothing.
            if (WiFi_Control_Center.Is_Selecting_Device)
            {

            }
            else
            {
                if (await test_inverter() == 0)
                {

                    // Set before the popup opens, so repeated messages are ignored and the wait
                    // loop below has something to wait on.
                    WiFi_Control_Center.Is_Selecting_Device = true;
                    await DisplayAlert("", Lang_Display[0], "ok");
                    WiFi_Control_Center.Scan_Target = 1;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());

                    // Any exception during the wait is swallowed, so Getdata still runs.
                    try
                    {
                        // Checks once a second, so Getdata runs only after the flag is cleared.
                        while (WiFi_Control_Center.Is_Selecting_Device)
                        {
                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }
                    }
                    catch (Exception e) { }
                    Getdata();
                }
            }
        }
    }
}
