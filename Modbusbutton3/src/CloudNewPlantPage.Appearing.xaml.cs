/*
 * When the page appears, it runs a one-time setup after a one-second delay, and only if no network
 * request is in progress. The setup prepares the location inputs and the country list. It then
 * either skips the remote search, when returning from a Ca upgrade, or shows the
 * WiFi_Control_Center popup and polls its static Is_Selecting_Device flag until the popup
 * finishes. Next it connects to the router and repeats an internet check, reopening the popup,
 * until the check returns 0, and finally re-enables Btn_SetPost. Static Global flags pass state
 * between this page, the popup and the pages it can navigate to.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net.NetworkInformation;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Rg.Plugins.Popup.Extensions;
namespace Modbusbutton3
{
    public partial class CloudNewPlantPage : ContentPage
    {
        /// <summary>
        /// First_enter is async void, so OnAppearing returns at once while the setup continues
        /// across its awaits.
        /// </summary>
        protected override void OnAppearing()
        {
            First_enter();
        }

        async void First_enter()
        {
            // Log ============
            Settings.Log_Ralletra += "\n" + DateTime.Now + "\n";
            // ================
            await Task.Delay(1000);
            // While another network request is running, the method ends here after logging and
            // waiting; it does not touch the First_OnAppearing flag.
            if (!Global.RequestNetwork_Is_Working)
            {
                // Only the first appearance that reaches this point runs the setup; every later
                // one returns early, so the search and router connection are not repeated.
                if (First_OnAppearing)
                {
                    First_OnAppearing = false;
                }
                else if (!First_OnAppearing)
                {
                    return;
                }

                try
                {
                    Global.Manual_Registration = true;

                    loading.IsRunning = true;
                    model_label.IsVisible = false;
                    model_picker.IsVisible = false;
                    location1.IsVisible = true;
                    LocationRadioGroup.IsVisible = true;
                    Btn_Auto.IsVisible = true;
                    Btn_Manual.IsVisible = false;
                    lattext.IsVisible = false;
                    latitude.IsVisible = false;
                    lontext.IsVisible = false;
                    longitude.IsVisible = false;
                    // Normalizes the typed latitude to six decimals, for example "12.3456789"
                    // becomes "12.345679" and "5" becomes "5.000000". Text that does not parse,
                    // including an empty string, throws, which turns the text red and shows a
                    // format alert.
                    latitude.Unfocused += (object s, FocusEventArgs e) =>
                    {
                        try
                        {
                            this.latitude.Text = System.Math.Round(Convert.ToDouble(latitude.Text, CultureInfo.InvariantCulture), 6).ToString("0.000000", CultureInfo.InvariantCulture);
                        }
                        catch
                        {
                            latitude.TextColor = Color.Red;
                            DisplayAlert("Error", "Format error :0.000000", "OK");
                        }
                    };
                    longitude.Unfocused += (object s, FocusEventArgs e) =>
                     {
                         try
                         {
                             this.longitude.Text = System.Math.Round(Convert.ToDouble(longitude.Text, CultureInfo.InvariantCulture), 6).ToString("0.000000", CultureInfo.InvariantCulture);
                         }
                         catch
                         {
                             longitude.TextColor = Color.Red;
                             DisplayAlert("Error", "Format error :0.000000", "OK");
                         }
                     };
                    country_picker.Items.Clear();

                    // Names are added in list order, so a picker index equals the index into
                    // Global.world_country_name.
                    for (int i = 0, len = Global.world_country_name.Count(); i < len; i++)
                    {
                        country_picker.Items.Add(Global.world_country_name[i]);
                    }
                    
                    // If is updating Ca, no need to search for
                    // remote plant and going to list page
                    if (Global.Back_From_Ca_Upgrade)
                    {
                        // The flag is cleared so the search is skipped only once after an upgrade.
                        Global.Back_From_Ca_Upgrade = false;
                        loading.IsRunning = false;
                        Btn_SetPost.IsEnabled = true;
                    }
                    else
                    {
                        Global.WiFi_Control_Center_Need_Show_Cancel = true;

                        WiFi_Control_Center.Scan_Target = 6;     // SearchRemote
                        await Navigation.PushPopupAsync(new WiFi_Control_Center());

                        // The popup reports that it has finished only by clearing this static
                        // flag, so the page checks it once per second.
                        while (WiFi_Control_Center.Is_Selecting_Device)
                        {
                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }

                        Global.WiFi_Control_Center_Need_Show_Cancel = false;

                        // On cancel, the entry flags are reset and the app restarts at the
                        // recorded origin page; any origin other than "LoginPage" leads to
                        // WebviewPage.
                        if (Global.WiFi_Control_Center_Cancel_By_Pressed)
                        {
                            Global.WiFi_Control_Center_Cancel_By_Pressed = false;

                            Global.Enter_From_QuickSetting = false;
                            Global.Enter_From_Registeration = false;
                            Global.Manual_Registration = false;

                            loading.IsRunning = false;
                            if (string.Compare(Global.WiFi_Control_Center_Cancel_Original_Page, "LoginPage") == 0)
                            {
                                Application.Current.MainPage = new NavigationPage(new LoginPage());
                            }
                            else
                            {
                                Application.Current.MainPage = new NavigationPage(new WebviewPage());
                            }

                            return;
                        }

                        //Check if need doing inv or ca update
                        Settings.Log_Ralletra += "-1";
                        // A true result from test_wifi_setting ends the setup here with the
                        // spinner stopped and Btn_SetPost unchanged.
                        if (await test_wifi_setting())
                        {
                            loading.IsRunning = false;
                            return;
                        }
                    }

                    await Task.Delay(TimeSpan.FromSeconds(2));

                    // The flag is raised while connecting, so an OnAppearing that runs meanwhile
                    // skips its setup, and it is lowered right after the connection attempt.
                    Global.RequestNetwork_Is_Working = true;
                    WiFi_Control_Center cmd = new WiFi_Control_Center();
                    await cmd.Connect_To_Router(); // 自動連線

                    WiFi_Control_Center.Is_Selecting_Device = false;
                    Global.RequestNetwork_Is_Working = false;

                    //User may have changed router/cloud, check internet again
                    while (await check_internet_connection() != 0)
                    {
                        // Each failed check shows Lang_Display[9] and reopens the popup with
                        // target 4, then waits on the same flag. The loop exits only when
                        // check_internet_connection returns 0.
                        await DisplayAlert("", Lang_Display[9], "ok");

                        WiFi_Control_Center.Scan_Target = 4;        // Main

                        await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
                        while (WiFi_Control_Center.Is_Selecting_Device)
                        {
                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }
                    }

                    // This flag is set only after the internet check has passed.
                    Global.Enter_From_Registeration = true;

                    Btn_SetPost.IsEnabled = true;
                    loading.IsRunning = false;
                }
                catch
                {
                    // Any exception in the setup clears the network flag so later requests are not
                    // blocked, and the button and spinner are restored. First_OnAppearing is
                    // already false, so the setup does not run again.
                    Global.RequestNetwork_Is_Working = false;
                    Btn_SetPost.IsEnabled = true;
                    loading.IsRunning = false;
                }
                return;
            }
        }

        /// <summary>
        /// Uses the same rounding as the latitude lambda in First_enter: on success it writes six
        /// fixed decimals with the invariant culture, and on a parse failure it turns the text red
        /// and shows an alert.
        /// </summary>
        void Latitude_Unfocused(object s, FocusEventArgs e)
        {
            try
            {
                this.latitude.Text = System.Math.Round(Convert.ToDouble(latitude.Text, CultureInfo.InvariantCulture), 6).ToString("0.000000", CultureInfo.InvariantCulture);
            }
            catch
            {
                latitude.TextColor = Color.Red;
                DisplayAlert("Error", "Format error :0.000000", "OK");
            }
        }
        /// <summary>
        /// Mirrors Latitude_Unfocused for the longitude entry.
        /// </summary>
        void Longitude_Unfocused(object s, FocusEventArgs e)
         {
             try
             {
                 this.longitude.Text = System.Math.Round(Convert.ToDouble(longitude.Text, CultureInfo.InvariantCulture), 6).ToString("0.000000", CultureInfo.InvariantCulture);
             }
             catch
             {
                 longitude.TextColor = Color.Red;
                 DisplayAlert("Error", "Format error :0.000000", "OK");
             }
         }
    }
}
