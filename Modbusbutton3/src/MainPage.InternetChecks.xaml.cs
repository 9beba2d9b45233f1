/*
 * Gates the main page's buttons on a device or network check before opening a popup, and offers a
 * WiFi device picker when a check fails. The button handlers probe first, then use
 * Global.buttonbusy and the updating, scanning and countrystate flags to choose between an alert
 * and pushing PopupView, with the entry number in Global.Main_Entry. Several methods push
 * WiFi_Control_Center and poll its Is_Selecting_Device flag once a second until the picker
 * finishes. The Task<int> methods return 0 for reachable or handled and 1 for failure.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using System.Net.Http;
using Plugin.Geolocator;
using Plugin.Connectivity;
using static Modbusbutton3.PopupView;
using static Modbusbutton3.MainPage;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {

        /// <summary>
        /// Acts only when buttonbusy is 0, and sets it to 2 before any alert is awaited, so a
        /// second tap during the alert or popup does nothing here.
        /// </summary>
        private async void buttontest(int num)
        {
            Global.service_count = 0;
            // A nonzero result means the probe failed and the picker was already shown, so the tap
            // is dropped.
            if (await test_internet() == 0)
            {
                try
                {
                    if (Global.buttonbusy == 0)
                    {
                        Global.buttonbusy = 2;
                        if (Global.updating)
                        {
                            await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                        }
                        else if (Global.scanning)
                        {
                            await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);
                        }
                        else if (Global.countrystate == 0)
                        {
                            await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                        }
                        else
                        {
                            // Main_Entry is assigned before the PopupView is constructed;
                            // inverter_buttontest assigns it after starting the push.
                            Global.Main_Entry = num;
                            await PopupNavigation.PushAsync(new PopupView(), true);
                        }
                        closeitem();
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Probes by reading one value over Modbus (arguments 1, 4, 49152, 1) and converting the
        /// reply; any exception counts as unreachable. It returns 0 on success, and 1 after
        /// alerting and letting the user pick a device with Scan_Target 2.
        /// </summary>
        private async Task<int> test_internet()
        {
            try
            {
                Modbus m = new Modbus();
                m.RecieveAndCheck(1, 4, 49152, 1);
                m.bytetovalue(m.recievedata, 1);
                return 0;
            }
            catch
            {
                await DisplayAlert("", Lang_Display[1], "ok");
                WiFi_Control_Center.Scan_Target = 2;
                await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);

                // Polls once a second; execution resumes only after the picker clears
                // Is_Selecting_Device.
                while (WiFi_Control_Center.Is_Selecting_Device)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
            }
            return 1;
        }

        /// <summary>
        /// Returns 0 on every path; a nonzero Check_Internet result or an exception both open the
        /// picker with Scan_Target 4 and wait for it.
        /// </summary>
        private async Task<int> Go_To_PopupView()
        {
            try
            {
                if (await WiFi_Control_Center.Check_Internet() == 0)
                {
                    return 0;
                }
                WiFi_Control_Center.Scan_Target = 4; // To WCC
                await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);

                while (WiFi_Control_Center.Is_Selecting_Device)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
                return 0;
            }
            catch
            {
                WiFi_Control_Center.Scan_Target = 4;
                await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);

                while (WiFi_Control_Center.Is_Selecting_Device)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
            }
            return 0;
        }

        private async void inverter_buttontest()
        {
            Global.service_count = 0;
            if (await test_inverter() == 0)
            {
                IsBusy = true;
                // Waits one second on a worker thread, then queues the UI work on the main thread.
                // DisplayAlert and PushAsync are not awaited, so IsBusy is cleared soon after the
                // work is queued, not when the popup closes.
                await Task.Run(() =>
                {
                    Task.Delay(1000).Wait();
                    Device.BeginInvokeOnMainThread(() => {
                        try
                        {
                            if (Global.buttonbusy == 0)
                            {
                                Global.buttonbusy = 2;
                                if (Global.updating)
                                {
                                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                                }
                                else if (Global.scanning)
                                {
                                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);
                                }
                                else
                                {
                                    PopupNavigation.PushAsync(new PopupView(), true);
                                    Global.Main_Entry = 8;
                                }
                                closeitem();
                            }
                        }
                        catch (Exception) { }
                    });
                    return true;
                });
                IsBusy = false;
            }
        }

        private async Task<int> Check_Internet_Timeout()
        {
            // Supplies the failure code 1 after 15 seconds so it can race the real check.
            await Task.Delay(TimeSpan.FromSeconds(15));
            return 1;
        }

        private async Task<int> Check_Internet_With_Timeout()
        {
            // WhenAny yields whichever task finishes first, and the second await takes its int. If
            // test_internet_2 returns 0 after 3 s, result is 0. If nothing returns within 15 s,
            // the timer wins and result is 1, while the check keeps running unobserved.
            int result = await await Task.WhenAny(test_internet_2(), Check_Internet_Timeout());
            if (result == 1)
            {
                // The cancel option is enabled only while this picker is open and is turned off
                // again after it closes.
                Global.WiFi_Control_Center_Need_Show_Cancel = true;
                await Application.Current.MainPage.DisplayAlert("", Lang_Display[0], "ok");
                WiFi_Control_Center.Scan_Target = 4;
                await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);

                while (WiFi_Control_Center.Is_Selecting_Device)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }

                Global.WiFi_Control_Center_Need_Show_Cancel = false;
                // A pressed cancel keeps result at 1 and sets Want_To_Cancel_Go_To_Cloud.
                // Otherwise the picker finished normally and the check counts as passed.
                if (Global.WiFi_Control_Center_Cancel_By_Pressed)
                {
                    Global.WiFi_Control_Center_Cancel_By_Pressed = false;
                    Want_To_Cancel_Go_To_Cloud = true;
                    result = 1;
                }
                else
                {
                    result = 0;
                }
            }
            return result;
        }

        private async Task<int> Check_Network()
        {
            try
            {
                if (await CrossConnectivity.Current.IsReachable("8.8.8.8", 5000))
                {
                    return 0;
                }
                HttpClient httpClient = new HttpClient(new ModernHttpClient.NativeMessageHandler()) { Timeout = TimeSpan.FromSeconds(10) };
                string url = "https://update.example/upgrade/modellist.txt";
                try
                {
                    HttpResponseMessage response = await httpClient.GetAsync(url);
                    // A non-success status throws here and is caught below, giving 1.
                    response.EnsureSuccessStatusCode();
                    if (response.IsSuccessStatusCode)
                    {
                        return 0;
                    }
                    return 1;
                }
                catch (Exception)
                {
                    return 1;
                }
            }
            catch
            {
                return 1;
            }
        }
    }
}
