/*
 * Handles the set button for network settings. It first loops until test_inverter returns 0,
 * asking the user to pick a device through the WiFi_Control_Center popup each time. It then reads
 * a serial string into sn from a Modbus response and sends Ethernet or Wi-Fi settings through
 * Set_Net_Info. For Ethernet with Is_Use_Cloud set, the result of Support_DC1_Check_Register
 * chooses between cloud registration, which ends on WebviewPage or DC1_MainPage, and the
 * DC1_FirstInstall_To_RouterPage flow. The loading indicator, Is_Running_Register and
 * Btn_set.IsEnabled are shared UI state that the handler sets and then clears before returning.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using OxyPlot;
using OxyPlot.Xamarin.Forms;

using XLabs.Forms;
using XLabs.Platform;
using XLabs.Platform.Services;

using Newtonsoft.Json;
using ModernHttpClient;

using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms.PlatformConfiguration;

namespace Modbusbutton3
{
    public partial class DC1_Network_SettingPage : ContentPage
    {
        /// <summary>
        /// Btn_set is disabled at the start and re-enabled on each normal exit, so a second tap
        /// cannot start another run while the awaits below are pending.
        /// </summary>
        private async void Btn_set_Click(object sender, EventArgs args)
        {
            // Holds whether Support_DC1_Check_Register reported support; later it picks cloud
            // registration (true) or the router page flow (false).
            bool yy = false;
            Btn_set.IsEnabled = false;
            // Each failing check shows Lang_Output[17] and opens the device selector with
            // Scan_Target 1, then tests again, so the handler only moves on once test_inverter
            // returns 0.
            while (await test_inverter() != 0)
            {
                await DisplayAlert("", Lang_Output[17], "ok");

                WiFi_Control_Center.Scan_Target = 1;
                await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);

                // The wait relies on polling the static Is_Selecting_Device flag once per second
                // rather than on the popup push, so the loop resumes after the selector clears
                // that flag.
                while (WiFi_Control_Center.Is_Selecting_Device == true)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
            }

            Modbus tmp_read = new Modbus();
            // Fills recievedata with a response; the serial text read below starts at byte offset
            // 9 of that buffer.
            tmp_read.RecieveAndCheckd(1, 3, 120, 10);
            // Cleared first so text from an earlier run is not kept.
            sn = "";
            // Takes at most 22 bytes and stops at the first zero byte; for example bytes 'A', 'B',
            // 0 give sn = "AB".
            for (int i = 0; i < 22; i++)
            {
                if (tmp_read.recievedata[(i + 9)] == 0x00)
                    break;
                sn += ASCII.Chr(tmp_read.recievedata[(i + 9)]).ToString();
            }

            yy = await Support_DC1_Check_Register();

            try{
                    // Index 0 takes the Ethernet path and index 1 the Wi-Fi path; any other index
                    // sends nothing and falls through to the final reset.
                    if (Interface_picker.SelectedIndex == 0)
                    {
                        //ethernet 設定時，若選擇static mode 且有設定欄位為空值則不設定
                        if (Protocol_picker.SelectedIndex == 1 && (Check_White_Space_Exist(IP_Entry.Text) == true || Check_White_Space_Exist(SubnetMask_Entry.Text) == true ||
                           Check_White_Space_Exist(GatewayIP_Entry.Text) == true || Check_White_Space_Exist(DNS1_Entry.Text) == true ||
                           Check_White_Space_Exist(DNS2_Entry.Text) == true))
                        {
                            // This early return skips the shared reset at the end of the method,
                            // so the UI state is cleared here before the Lang_Output[20] alert.
                            loading.IsRunning = false;
                            loading.IsVisible = false;
                            loading_text.IsVisible = false;
                            Is_Running_Register = false;
                            Btn_set.IsEnabled = true;
                            await DisplayAlert("", Lang_Output[20], "OK");
                            return;
                        }
                        else
                        {
                            // Sends the protocol name shown in Protocol_picker plus the five entry
                            // texts under the Ethernet label.
                            string tempdata = await Set_Net_Info("dc1_net_setting_ethernet_set", "Ethernet",
                                                                    Protocol_picker.Items[Protocol_picker.SelectedIndex], IP_Entry.Text, SubnetMask_Entry.Text, GatewayIP_Entry.Text, DNS1_Entry.Text, DNS2_Entry.Text);
                            await DisplayAlert("", Lang_Output[10], "ok");
                            //register
                            if (Is_Use_Cloud == true)
                            {
                                // Registration shows the loading indicator with Lang_Output[16]
                                // and flags Is_Running_Register while Check_Cloud_Register_Status
                                // runs.
                                if (yy)
                                {
                                    loading.IsRunning = true;
                                    loading.IsVisible = true;
                                    loading_text.IsVisible = true;
                                    loading_text.Text = Lang_Output[16];
                                    Is_Running_Register = true;
                                    int result = await Check_Cloud_Register_Status();
                                    // Codes 0 and 16 count as success. Any other positive code
                                    // indexes Register_Result for its message, -1 shows
                                    // Lang_Output[19], and any other negative code shows
                                    // Lang_Output[18]. Every failure then shows Lang_Output[13]
                                    // and opens DC1_MainPage with Main_Entry 2.
                                    if (result == 0 || result == 16)
                                    {
                                        if (await this.DisplayAlert("", "Cloud register success.Do you want to go to cloud page?\n(To go to cloud page. The mobile phone need to connect to an wifi router or use 3G/4G)", "Yes", "No") == true)
                                        {
                                            // The web page needs internet access, so this repeats
                                            // the selector popup with Scan_Target 4 until
                                            // Check_Internet_Available returns 0.
                                            while (await Check_Internet_Available() != 0)
                                            {
                                                await DisplayAlert("", Lang_Output[14], "ok");
                                                WiFi_Control_Center.Scan_Target = 4;
                                                await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);

                                                while (WiFi_Control_Center.Is_Selecting_Device == true)
                                                {
                                                    await Task.Delay(TimeSpan.FromSeconds(1));
                                                }
                                            }

                                            Settings.First_INSTALL = 0;

                                            // LanguageSet 4 selects ja-jp and any other value
                                            // en-us. Null account or password becomes an empty
                                            // string, and both are escaped, so "a b" is sent as
                                            // "a%20b".
                                            if (Global.LanguageSet == 4)
                                            {
                                                Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Uri.EscapeDataString(account ?? string.Empty) + "&password=" + Uri.EscapeDataString(password ?? string.Empty) + "&lang=ja-jp";
                                            }
                                            else
                                            {
                                                Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Uri.EscapeDataString(account ?? string.Empty) + "&password=" + Uri.EscapeDataString(password ?? string.Empty) + "&lang=en-us";
                                            }

                                            Global.Enter_From_Registeration = false;

                                            // Replacing MainPage swaps out the whole page tree, so
                                            // this page is no longer shown after the switch.
                                            Application.Current.MainPage = new NavigationPage(new WebviewPage());
                                        }
                                        else
                                        {
                                            Global.Main_Entry = 2;
                                            Application.Current.MainPage = new DC1_MainPage();
                                        }
                                    }
                                    else
                                    {
                                        if (result > 0)
                                        {
                                            await DisplayAlert("", Register_Result[result], "ok");
                                            await DisplayAlert("", Lang_Output[13], "ok");
                                            Global.Main_Entry = 2;
                                            Application.Current.MainPage = new DC1_MainPage();
                                        }
                                        else if (result == -1)
                                        {
                                            await DisplayAlert("", Lang_Output[19], "ok");
                                            await DisplayAlert("", Lang_Output[13], "ok");

                                            Global.Main_Entry = 2;
                                            Application.Current.MainPage = new DC1_MainPage();
                                        }
                                        else
                                        {
                                            await DisplayAlert("", Lang_Output[18], "ok");
                                            await DisplayAlert("", Lang_Output[13], "ok");

                                            Global.Main_Entry = 2;
                                            Application.Current.MainPage = new DC1_MainPage();
                                        }

                                    }

                                    // Runs after MainPage has been replaced and clears the
                                    // indicator state on this page instance.
                                    loading.IsRunning = false;
                                    loading.IsVisible = false;
                                    loading_text.IsVisible = false;
                                    loading_text.Text = Lang_Output[16];
                                    Is_Running_Register = false;
                                }
                                else
                                {
                                    // A false result shows Lang_Output[13], reopens the device
                                    // selector, then goes to DC1_MainPage. A true result only
                                    // clears First_INSTALL.
                                    if (await DC1_FirstInstall_To_RouterPage() == false)
                                    {
                                        //不是已註冊的 Device，需要先註冊
                                        await DisplayAlert("", Lang_Output[13], "ok");
                                        WiFi_Control_Center.Scan_Target = 1;
                                        await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);

                                        while (WiFi_Control_Center.Is_Selecting_Device == true)
                                        {
                                            await Task.Delay(TimeSpan.FromSeconds(1));
                                        }
                                        Global.Main_Entry = 2;
                                        Application.Current.MainPage = new DC1_MainPage();
                                    }
                                    else
                                    {
                                        Settings.First_INSTALL = 0;
                                    }
                                }
                            }
                        }
                    }
                    else if (Interface_picker.SelectedIndex == 1)
                    {
                        // The Wi-Fi path sends the same fields without the blank-field check and
                        // has no cloud registration step.
                        var tempdata = await Set_Net_Info("dc1_net_setting_wifi_set", "Wi-Fi",
                                                                    Protocol_picker.Items[Protocol_picker.SelectedIndex],
                                                                    IP_Entry.Text, SubnetMask_Entry.Text, GatewayIP_Entry.Text, DNS1_Entry.Text, DNS2_Entry.Text);
                        DisplayAlert("", Lang_Output[10], "ok");
                    }
            }catch(Exception e)
            {
            }

            // Shared reset that runs after the try block, including when an exception was caught
            // inside it.
            loading.IsRunning = false;
            loading.IsVisible = false;
            loading_text.IsVisible = false;
            Is_Running_Register = false;
            Btn_set.IsEnabled = true;
        }
    }
}
