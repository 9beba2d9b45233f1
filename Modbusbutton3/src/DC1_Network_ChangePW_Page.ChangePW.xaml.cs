/*
 * Changes the DC1 device password and then brings the phone back onto the device's Wi-Fi under the
 * new password. Change_PW first loops until the device port answers, reads the device name over
 * Modbus, optionally changes the inverter password, posts the DC1 change, then waits and
 * reconnects in up to three attempts before recording the new SSID and password. Progress and
 * targets are passed through static fields on WiFi_Control_Center, Running_UI and Global rather
 * than through parameters. Get_postreq is a standalone helper that posts a JSON body and returns
 * the response text or a sentinel string.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using Xamarin.Forms;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Android.OS;

namespace Modbusbutton3
{
    public partial class DC1_Network_ChangePW_Page : ContentPage
    {


        /// <summary>
        /// Returns true once the whole sequence has run and false if any step throws; either way
        /// the top popup is closed and the spinner is stopped before returning.
        /// </summary>
        public async Task<bool> Change_PW()
        {
            try
            {
                // Repeats until TestPort returns 0; each pass shows a message, opens the device
                // picker with Scan_Target 1, and polls Is_Selecting_Device once a second until it
                // becomes false.
                while (await TestPort() != 0)
                {
                    await DisplayAlert("", Lang_Display[0], "ok");
                    WiFi_Control_Center.Scan_Target= 1;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center(),true);
                    while (WiFi_Control_Center.Is_Selecting_Device)
                        await Task.Delay(TimeSpan.FromSeconds(1));
                }
                Running_UI.Is_Running_Text = Lang_Output[9];
                await Navigation.PushPopupAsync(new Running_UI(), true);

                string name_recieve = "";

                Modbus modbus = new Modbus();
                int i;

                // The device name is taken from recievedata starting at offset 9, up to 22
                // characters, stopping at the first zero byte; for example bytes 'A','B',0 yield
                // "AB".
                modbus.RecieveAndCheckd(1, 3, 120, 10);
                for (i = 0; i < 22; i++)
                {
                    if (modbus.recievedata[i + 9] != 0)
                        name_recieve += ASCII.Chr(modbus.recievedata[i + 9]);
                    else
                        break;
                }
                // Only on the registration path is the inverter password changed first, and the
                // wait for its result happens only when the reply reports res equal to 1.
                if (Global.Enter_From_Registeration == true)
                {
                    var jsonSting = await PostRequest_INV_PW_Info_set(Global.DC1_IP, "inv_change_pw", newpw_DC1.Text, 0);

                    response = JsonConvert.DeserializeObject<PW_Set_Info>(jsonSting);

                    if (response.res == 1)
                    {
                        await Wait_Inv_Password_Revise_Result();
                    }
                }
                #region Set DC1 Page2
                await Task.Delay(TimeSpan.FromSeconds(5));

                // The DC1 change is posted after a fixed 5-second pause that follows the optional
                // inverter step.
                string result = await PostRequest_SN("dc1_change_pw", newpw_DC1.Text);

                loading.IsVisible = false;
                loading.IsRunning = true;
                loading_text.IsVisible = true;
                loading_text.Text = Lang_Output[9];

                // Waits a fixed 60 seconds after the change request before any reconnection is
                // attempted.
                await Task.Delay(60000);//60s

                WiFi_Control_Center wifi = new WiFi_Control_Center();

                // The target SSID is a fixed prefix plus the name read over Modbus, and it is set
                // together with the new password on static fields before any of the connection
                // calls below.
                WiFi_Control_Center.Target_DC1_SSID = "DELTA-" + name_recieve;
                WiFi_Control_Center.Update_Password = newpw_DC1.Text;

                // RequestNetwork_Is_Working is raised before each connection attempt and cleared
                // after it returns.
                Global.RequestNetwork_Is_Working = true;
                int version_int = (int)Build.VERSION.SdkInt;


                // On SDK level 29 and above, Popup_WiFi_Setting is called between two identical
                // prompts before waiting for the connection.
                if (version_int >= 29)//Q
                {
                    await DisplayAlert("", Lang_Display[13], "ok");
                    Modbus CA = new Modbus();
                    CA.Popup_WiFi_Setting();

                    await DisplayAlert("", Lang_Display[13], "ok");
                }

                await wifi.Wait_For_DC1_Connection();
                WiFi_Control_Center.Is_Selecting_Device = false;

                Global.RequestNetwork_Is_Working = false;
                Global.Debug_Msg_PW = "";

                // If the port still does not answer, Wait_For_DC1_Connection is tried a second
                // time.
                if (await TestPort() != 0)
                {
                    Global.RequestNetwork_Is_Working = true;
                    await wifi.Wait_For_DC1_Connection();
                    WiFi_Control_Center.Is_Selecting_Device = false;

                    Global.RequestNetwork_Is_Working = false;
                    Global.Debug_Msg_PW = "";

                }

                // A third attempt uses Connect_To_DC1 instead, and its result is not checked again
                // afterwards.
                if (await TestPort() != 0)
                {
                    Global.RequestNetwork_Is_Working = true;
                    await wifi.Connect_To_DC1();
                    WiFi_Control_Center.Is_Selecting_Device = false;
                    Global.RequestNetwork_Is_Working = false;

                }
                await Task.Delay(TimeSpan.FromSeconds(3));
                // The new SSID and password are stored in history slot 0 after a 3-second pause.
                WiFi_Control_Center.Update_SSID_History_Public(0, "DELTA-" + name_recieve, newpw_DC1.Text);

                // Outside registration, a message is shown for five one-second delays and the page
                // is left in place.
                if (Global.Enter_From_Registeration == false)
                {
                    Running_UI.Is_Running_Text = Lang_Display[2];
                    loading_text.Text = Lang_Display[2];

                    for (int i2 = 1; i2 <= 5; i2++)
                        await Task.Delay(TimeSpan.FromSeconds(1));
                }

                #endregion





            // Closes the top popup, which is normally the Running_UI pushed earlier, only if one
            // is open.
            if (PopupNavigation.PopupStack.Count > 0)
                    await PopupNavigation.PopAsync(false);
                loading.IsRunning = false;
                loading_text.IsVisible = false;
                // Navigation happens only on the registration path; Enter_From_QuickSetting and
                // then the cloud flags choose the next page.
                if (Global.Enter_From_Registeration == true)
                {
                    if (Global.Enter_From_QuickSetting)
                    {
                        if (Global.Enter_From_QuickSetting_WantToCloud)
                        {
                            Settings.First_INSTALL = 3;
                            Settings.Log_Item_Scan+="\njump2\n";
                            Application.Current.MainPage = new NavigationPage(new DC1_Network_RegisterPage());
                        }
                        else
                        {
                            Global.Main_Entry = 1;
                            Application.Current.MainPage = new DC1_MainPage();
                        }
                    }
                    else
                    {
                        // When WantToCloud is 1, accepting the prompt posts a DHCP Wi-Fi setting
                        // and moves to the scan page, while declining moves to the settings page.
                        if (Global.WantToCloud == 1)
                        {
                            if (await DisplayAlert("", Lang_Display[7], Lang_Display[9], Lang_Display[8]))
                            {
                                await PostRequest_Net_Info_set("dc1_net_setting_wifi_set", "Wi-Fi", "dhcp", "", "", "", "", "");

                                if (Global.Enter_From_Registeration == true)
                                {
                                    Application.Current.MainPage = new NavigationPage(new DC1_Network_ScanPage());
                                }
                                else
                                {
                                    TabbedPage parent = this.Parent as TabbedPage;
                                    parent.CurrentPage = parent.Children[3];
                                }

                            }
                            else
                            {
                                if (Global.Enter_From_Registeration == true)
                                {
                                    Application.Current.MainPage = new NavigationPage(new DC1_Network_SettingPage());
                                }
                                else
                                {
                                    TabbedPage parent = this.Parent as TabbedPage;
                                    parent.CurrentPage = parent.Children[2];
                                }
                            }
                        }
                        else
                        {
                            Global.Main_Entry = 1;
                            Application.Current.MainPage = new DC1_MainPage();
                        }
                    }
                }
                return true;
            }
            catch
            {
                if (PopupNavigation.PopupStack.Count > 0)
                    await PopupNavigation.PopAsync(false);
                loading.IsRunning = false;
                loading_text.IsVisible = false;
                return false;
            }

        }


        /// <summary>
        /// Posts a JSON body holding url to the address in URL with a 5-second timeout, returning
        /// the response text on success, "0" on a non-success status, and "-1" on any exception.
        /// </summary>
        async static Task<string> Get_postreq(string url, string URL)
        {
            try
            {

                var responseString = await Task.Run(() => JsonConvert.SerializeObject(new INV_PW_Set() { url = url }));
                var content = new StringContent(responseString, Encoding.UTF8, "application/json");

                var hc = new HttpClient() { Timeout = TimeSpan.FromSeconds(5) };

                var resp = await hc.PostAsync(URL, content);

                if (resp.IsSuccessStatusCode)
                {
                    var jsonSting = await resp.Content.ReadAsStringAsync();

                    return jsonSting;
                }
                else
                    return "0";
            }
            catch (Exception)
            {
                return "-1";
            }
        }
        

    }
}
