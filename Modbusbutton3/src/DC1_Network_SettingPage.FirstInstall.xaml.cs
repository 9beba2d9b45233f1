/*
 * Registers a DC1 device with the cloud portal on first install and, on success, replaces the
 * app's main page with a logged-in web view. It optionally rescans devices first, then waits for a
 * working internet connection by opening a Wi-Fi picker popup. It then calls Cloud_Register in a
 * loop with three-second pauses, checking a status endpoint every tenth attempt. State is shared
 * through Global flags, WiFi_Control_Center static fields and Settings.First_INSTALL, which each
 * return path resets to 0.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using System.Net.Http;
using ModernHttpClient;

using System.Security.Cryptography;
using XLabs.Platform.Services;
using XLabs.Ioc;
using Plugin.Geolocator;
using Plugin.Settings; //把表格存入本機
using Plugin.Settings.Abstractions;//把表格存入本機


using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
    public partial class DC1_Network_SettingPage : ContentPage
    {
        /// <summary>
        /// Returns true once registration is accepted and MainPage has been replaced. Returns false
        /// when the status endpoint reports a failure or the attempts run out.
        /// </summary>
        public async Task<bool> DC1_FirstInstall_To_RouterPage()
        {
            loading.IsRunning = true;
            loading.IsVisible = true;
            loading_text.IsVisible = true;
            loading_text.Text = Lang_Output[16];
            // Every return path below clears this flag, so other code can tell a registration is
            // in progress.
            Is_Running_Register = true;

            // RequestNetwork_Is_Working is held true only for the scan. Clearing
            // Is_Selecting_Device afterwards keeps the wait loops below from spinning on a stale
            // value.
            if (Global.Enter_From_Registeration)
            {
                Global.RequestNetwork_Is_Working = true;
                WiFi_Control_Center device_test = new WiFi_Control_Center();
                await device_test.Link_Scan_Devices_02();
                WiFi_Control_Center.Is_Selecting_Device = false;
                Global.RequestNetwork_Is_Working = false;
            }


            // A non-zero result means no usable connection. The user picks a network in the popup
            // (Scan_Target 4), and the inner loop polls once a second until the popup clears
            // Is_Selecting_Device, then connectivity is checked again.
            while (await Check_Internet_Available() != 0)
            {
                await DisplayAlert("", Lang_Output[14], "ok");
                WiFi_Control_Center.Scan_Target = 4;
                await this.Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
                while (WiFi_Control_Center.Is_Selecting_Device)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
            }

            // retry_register counts attempts and can be forced past the limit to end early.
            retry_register = 0;
            string registration_result = "";
            DateTime p1 = DateTime.Now;
            for (int i = 0; i < 100; ++i)
            {
                ++retry_register;

                //打註冊
                registration_result = await Cloud_Register(account, password, plant_name, sn, "https://solarportal.example/includes/app_check_dc1_reg.php");
                // A result of "2" is handled as a connection problem, so the same connectivity
                // wait runs before the next attempt.
                if (registration_result == "2")
                {
                    while (await Check_Internet_Available() != 0)
                    {
                        await DisplayAlert("", Lang_Output[14], "ok");
                        WiFi_Control_Center.Scan_Target = 4;
                        await this.Navigation.PushPopupAsync(new WiFi_Control_Center(), true);

                        while (WiFi_Control_Center.Is_Selecting_Device)
                        {
                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }
                    }
                }


                //註冊成功後檢查結果
                if (registration_result == "0")
                {
                    Is_Running_Register = false;
                    await DisplayAlert("", Lang_Output[15], "ok");
                    Settings.First_INSTALL = 0;
                    // LanguageSet 4 selects ja-jp and any other value selects en-us. The account
                    // and password are URL-escaped before going into the login query string.
                    if (Global.LanguageSet == 4)
                        Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Uri.EscapeDataString(account) + "&password=" + Uri.EscapeDataString(password) + "&lang=ja-jp";
                    else
                        Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Uri.EscapeDataString(account) + "&password=" + Uri.EscapeDataString(password) + "&lang=en-us";

                    Global.Enter_From_Registeration = false;
                    Application.Current.MainPage = new NavigationPage(new WebviewPage());
                    return true;
                }
                else
                {
                    // On attempts 10 and 20 the status endpoint is polled and its code replaces
                    // registration_result. Any code other than 30 or 0 sets the counter to 31, so
                    // the give-up branch below runs in this same iteration.
                    if (retry_register % 10 == 0)
                    {
                        registration_result = await Http_Get_Request(sn, "https://solarportal.example/includes/app_check_status.php");
                        byte error_code = Convert.ToByte(registration_result);
                        if (error_code != 30 && error_code != 0)
                        {
                            retry_register = 31;
                        }
                    }

                    DateTime p2 = DateTime.Now;
                    // This gives up on the 30th attempt or after 85 seconds, whichever comes
                    // first. Elapsed time is minutes times 60 plus seconds, so 1 min 25 s gives
                    // 85.
                    if (retry_register > 29 || (p2 - p1).Minutes * 60 + (p2 - p1).Seconds >= 85)
                    {
                        // A code of "16" from the latest request is still treated as a completed
                        // registration.
                        if (registration_result == "16")
                        {
                            Is_Running_Register = false;
                            await DisplayAlert("", Lang_Output[15], "ok");
                            Settings.First_INSTALL = 0;
                            if (Global.LanguageSet == 4)
                                Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Uri.EscapeDataString(account) + "&password=" + Uri.EscapeDataString(password) + "&lang=ja-jp";
                            else
                                Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Uri.EscapeDataString(account) + "&password=" + Uri.EscapeDataString(password) + "&lang=en-us";

                            Global.Enter_From_Registeration = false;
                            Application.Current.MainPage = new NavigationPage(new WebviewPage());
                            return true;
                        }

                        // The status code is parsed as a byte and used to index Register_Result
                        // for the message shown to the user.
                        string result = await Http_Get_Request(sn, "https://solarportal.example/includes/app_check_status.php");
                        registration_result = result;
                        byte error_code = Convert.ToByte(result);

                        await DisplayAlert("", Register_Result[error_code], "ok");
                        Is_Running_Register = false;
                        loading.IsRunning = false;
                        loading.IsVisible = false;
                        loading_text.IsVisible = false;
                        Settings.First_INSTALL = 0;
                        Global.Enter_From_Registeration = false;
                        return false;
                    }
                }
                // Pauses three seconds between registration attempts.
                await Task.Delay(TimeSpan.FromSeconds(3));
            }

            Is_Running_Register = false;
            Settings.First_INSTALL = 0;

            return false;
        }
    }
}
