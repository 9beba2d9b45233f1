/*
 * Handles the Wi-Fi search button on the inverter connection page. It records the page state from
 * the checked box, locks both buttons and starts the spinner. When Wi-Fi or RetroFit is checked,
 * it loops until test_inverter returns 0, asking the user to join the inverter's access point
 * through a popup. It then sends the RS485 and search requests and polls the search status up to
 * five times. Finally it filters the returned SSID list and fills up to 20 numbered rows of
 * controls looked up by name. Any exception re-enables the buttons and shows an error text.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ModernHttpClient;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

using Rg.Plugins.Popup.Extensions;


using XLabs.Forms;
using XLabs.Ioc;
using System.Resources;

namespace Modbusbutton3
{
    public partial class DC1_Connection_InverterPage : ContentPage
    {
        private async void Btn_Search_WiFi_Click(object sender, EventArgs e)
        {
            Is_Searching_Inverter = true;

            // Connection_Page_State becomes 3 for Wi-Fi or 5 for RetroFit, and stays unchanged if
            // neither box is checked. It is set even when the busy check below returns early.
            if (CheckBox_WiFi.IsChecked == true)
                Settings.Connection_Page_State = 3;
            else if (CheckBox_RetroFit.IsChecked == true)
                Settings.Connection_Page_State = 5;

            try
            {
                // The spinner's IsRunning doubles as the busy flag, so a second click during a
                // search only shows an alert.
                if (loading.IsRunning)
                {
                    // Search already running
                    await DisplayAlert(Lang_Display[0], "", "ok");
                    return;
                }
           
                

                // Both the success path and the catch block re-enable these buttons.
                Btn_Search_WiFi.IsEnabled = false;
                Btn_set_WiFi.IsEnabled = false;
                loading.IsVisible = true;
                loading.IsRunning = true;
                Connect_Status.IsVisible = true;
                Connect_Status.Text = Lang_Display[3];

               

                if(CheckBox_WiFi.IsChecked == true || CheckBox_RetroFit.IsChecked == true )
                {
                    // Retrofit - Connect to inverter AP
                    while (await test_inverter() != 0)
                    {
                        // Each nonzero result from test_inverter shows this prompt and opens a
                        // WiFi_Control_Center popup with Scan_Target 1. The outer loop then tests
                        // again.
                        await DisplayAlert("", Lang_Display[5], "ok");   // 「請連線到 AP」訊息視窗
                        WiFi_Control_Center.Scan_Target = 1;            // Display RetroFit SSID sacn result

                        await Navigation.PushPopupAsync(new WiFi_Control_Center());

                        // WiFi Retroft Select SSID  Function
                        while (WiFi_Control_Center.Is_Selecting_Device)
                        {
                            // Waits one second per pass until the popup clears the static
                            // Is_Selecting_Device flag. If the flag is already false, the
                            // connection is tested again at once.
                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }
                    }

                    // Retrofit - Disconnect AP and Modify IP setting on RS485 ----------
                    await GetRequest_all_wifi_info(Global.DC1_IP, "RS485");

                    await Reconnectioninfo("search_wifi", Global.DC1_IP);


                    // Clear Search result  
                    for( int i = 1 ; i <= 20 ;i ++)
                    {
                        // Resets all 20 result labels and checkboxes so that names from an earlier
                        // search do not remain.
                        StackStart.FindByName<Label>(Wifi_SN_Name + i.ToString()).Text = "";
                        StackStart.FindByName<Label>(Wifi_SN_Name + i.ToString()).TextColor = Color.Gray;

                        StackStart.FindByName<CheckBox>(Wifi_CheckBox_Name + i.ToString()).IsChecked = false;
                    }


                    // Request Inverter Start Search SSID -------------------
                    for (int i =1 ; i <= 6 ; i ++)
                    {
                        // Polls wifi_search_status, where res[0] == 0 ends the wait. Five failed
                        // polls, with 25 seconds of delays, reach i == 6, which shows the
                        // Lang_Display[4] alert. The SSID list is still requested after that.
                        if (i == 6)
                        {
                            await DisplayAlert(Lang_Display[4], "", "ok");
                            break;
                        }

                        if ((await Reconnectioninfo("wifi_search_status", Global.DC1_IP)).res[0] == 0)
                            break;

                        await Task.Delay(5000);
                    } 
                   

                    // Get SSID List -------------------
                    WiFi_Info_Search search_res;
                    search_res  = await Get_Request_WiFi_Info_Search("all_info_wifi_search", Global.DC1_IP);

                    for (int i = 0; i < search_res.sn.Count; i++)
                    {
                        // Keeps only names that contain "Delta-" and are 17 to 24 characters long.
                        // RemoveAt shifts later items down, so i-- re-checks the same index. For
                        // example, with ["Home", a 20-character Delta- name], "Home" is removed, i
                        // returns to 0, and the Delta name is kept.
                        if (!search_res.sn[i].Contains("Delta-") || search_res.sn[i].Length < 17 || search_res.sn[i].Length > 24)
                        {
                            search_res.sn.RemoveAt(i);
                            i--;
                        }
                    }
                    // The count is raised before the checks, so an empty name is still counted,
                    // and i >= 19 caps the total at 20. For example, 25 entries give 20 and 3
                    // entries give 3.
                    int total_ssid = 0;
                    for (int i = 0; i < search_res.sn.Count; i++)
                    {
                        total_ssid += 1;

                        if (String.IsNullOrEmpty(search_res.sn[i]))
                            break;
                        if (i >= 19)
                            break;
                    }

                    // Disply SSid List
                    for(int i = 1; i <= total_ssid;i++)
                    {
                        // Row i is located by name prefix plus its 1-based index and shows sn[i -
                        // 1].
                        StackStart.FindByName<StackLayout>(Wifi_Stack_Name + i.ToString()).IsVisible  = true;
                        StackStart.FindByName<Label>(Wifi_Label_Name   + i.ToString()).IsVisible = true;
                        StackStart.FindByName<CheckBox>(Wifi_CheckBox_Name + i.ToString()).IsVisible = true;
                        StackStart.FindByName<Entry>(Wifi_PW_Name + i.ToString()).IsVisible = true;

                        Picker ID = StackStart.FindByName<Picker>(Wifi_ID_Name + i.ToString());
                        // ID_Num is a single control enabled on every pass, while ID is this row's
                        // picker.
                        ID_Num.IsEnabled = true;
                        ID.IsVisible = true;

                        StackStart.FindByName<Picker>(Wifi_SECTION_Name + i.ToString()).IsVisible = true;
                        StackStart.FindByName<CheckBox>(Wifi_CheckBox_Name + i.ToString()).IsEnabled = true;

                        Label SN = StackStart.FindByName<Label>(Wifi_SN_Name + i.ToString());
                        SN.Text = search_res.sn[i - 1];
                        SN.IsVisible = true;
                    }
                }
                else
                {
                    // Block WiFi Function
                    for (int i = 1; i <= 10; i++)
                    {
                        // With neither box checked, only the first 10 checkboxes are disabled and
                        // nothing is requested.
                        StackStart.FindByName<CheckBox>(Wifi_CheckBox_Name + i.ToString()).IsEnabled = false;
                    }
                }

                loading.IsRunning = false;
                Connect_Status.Text = "";
                Btn_Search_WiFi.IsEnabled = true;
                Btn_set_WiFi.IsEnabled = true;

               
            }
            catch (Exception)
            {
                // Shows Lang_Display[4], the same text used for a search timeout.
                Btn_Search_WiFi.IsEnabled = true;
                Btn_set_WiFi.IsEnabled = true;
                loading.IsRunning = false;
                Connect_Status.Text = Lang_Display[4];
            }
        }
    }
}
