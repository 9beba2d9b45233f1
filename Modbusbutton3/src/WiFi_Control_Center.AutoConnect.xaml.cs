/*
 * Validates the auto-process choice on this popup page and then connects the device's Wi-Fi to an
 * inverter access point. It also posts a JSON request to fetch RS485 information.
 * Check_Selected_Auto_Process checks which channel boxes are ticked against how many inverter SSID
 * boxes are ticked, and records the result in AutoProcess_Connection_Type. Connection code writes
 * Target_Inv_SSID before it calls the parameterless Connect_To_Inv, which reads it.
 * Auto_Connect_WiFi_And_RS485 scans nearby networks, strongest first. If no network matches, it
 * opens another WiFi_Control_Center popup and polls Is_Selecting_Device until the user finishes or
 * cancels.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    public partial class WiFi_Control_Center : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Sets AutoProcess_Connection_Type to 1 (Wi-Fi), 2 (RS485), 3 (both) or 0 (neither) before
        /// validating, so the code is stored even when the method returns false.
        /// </summary>
        public async Task<bool> Check_Selected_Auto_Process()
        {
            if (Checkbox_AutoProcess_Wifi.IsChecked == true && Checkbox_AutoProcess_RS485.IsChecked == false)
            {
                AutoProcess_Connection_Type = 1; // WiFi 通訊

                //選取實驗名稱時，認定已選機型
                if (await Check_Checked_Inv_num() > 0) //已選實驗名稱
                {

                }
                else
                {
                    // Wi-Fi, alone or with RS485, needs at least one SSID box ticked; otherwise
                    // the page shows Lang_Display entry 7 and the method fails.
                    await DisplayAlert("", Lang_Display[7], "OK");
                    return false;
                }
            }
            else if (Checkbox_AutoProcess_Wifi.IsChecked == false && Checkbox_AutoProcess_RS485.IsChecked == true)
            {
                AutoProcess_Connection_Type = 2; // RS485 通訊

                // RS485 alone needs zero SSID boxes ticked; any ticked box shows entry 8 and
                // fails.
                if (await Check_Checked_Inv_num() == 0) //未選機型
                {

                }
                else
                {
                    await DisplayAlert("", Lang_Display[8], "OK");
                    return false;
                }
            }
            else if (Checkbox_AutoProcess_Wifi.IsChecked == true && Checkbox_AutoProcess_RS485.IsChecked == true)
            {
                AutoProcess_Connection_Type = 3; // WiFi 和 RS485 通訊

                //選取實驗名稱時，認定已選機型
                if (await Check_Checked_Inv_num() > 0) //已選實驗名稱
                {

                }
                else
                {
                    await DisplayAlert("", Lang_Display[7], "OK");
                    return false;
                }
            }
            else // 手動
            {
                // When neither channel box is ticked, the page shows entry 9 and the method fails.
                AutoProcess_Connection_Type = 0;

                await DisplayAlert("", Lang_Display[9], "OK");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Looks up CheckBox_Inv_SSID_1 through CheckBox_Inv_SSID_10 by name inside
        /// Stack_Inv_SSID_Section, so the result ranges from 0 to 10.
        /// </summary>
        public async Task<int> Check_Checked_Inv_num()
        {
            int Inv_count = 0;

            for (int i = 1; i < 11; i++)
            {
                if (Stack_Inv_SSID_Section.FindByName<CheckBox>("CheckBox_Inv_SSID_" + i).IsChecked == true)
                    Inv_count++;
            }
            return Inv_count;
        }

        private async void Button_Cancel_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The W21, W22 and W23 markers in Settings.Log_Item_11 trace start, success and
                // failure.
                Settings.Log_Item_11 += "W21-";
                // Both buttons stay disabled while the popup closes, which blocks a second tap
                // from re-entering; the success path and the catch block both re-enable them.
                Button_Cancel.IsEnabled = false;
                Button_Next.IsEnabled = false;
                Global.WiFi_Control_Center_Need_Show_Cancel = false;
                Global.WiFi_Control_Center_Cancel_By_Pressed = true;
                // Clearing this flag ends the polling loop in Auto_Connect_WiFi_And_RS485, which
                // waits for it to become false.
                Is_Selecting_Device = false;
                // Pops without animation, and only when a popup is on the stack.
                if (PopupNavigation.PopupStack.Count != 0) await PopupNavigation.PopAsync(false);
                Button_Cancel.IsEnabled = true;
                Button_Next.IsEnabled = true;
                Settings.Log_Item_11 += "W22-";
            }
            catch
            {
                Button_Cancel.IsEnabled = true;
                Button_Next.IsEnabled = true;
                Settings.Log_Item_11 += "W23-";
            }
        }

        public async Task<bool> Connect_To_Inv(string SSID)
        {
            await Task.Delay(TimeSpan.FromSeconds(1));

            // When the device is already on exactly this SSID, no reconnect happens; both paths
            // return true whatever Connect_To_Inv achieves.
            if (Get_Current_Connected_SSID(1) == SSID)
            {
                return true;
            }

            Target_Inv_SSID = SSID;
            await Connect_To_Inv();

            return true;
        }

        /// <summary>
        /// Only commission entries whose id equals ID are handled; every path ends in true,
        /// including when no entry matches.
        /// </summary>
        public async Task<bool> Auto_Connect_WiFi_And_RS485(int ID)
        {
            await Task.Delay(TimeSpan.FromSeconds(1));

            for (int i = 0; i < Global.Inv_Commisssion_Info.Count; i++)
            {
                if (ID == Global.Inv_Commisssion_Info[i].id)
                {
                    // Uses a substring test, so a current network "INV-7" counts as connected for
                    // an entry whose SSID is "INV".
                    if (Get_Current_Connected_SSID(1).Contains(Global.Inv_Commisssion_Info[i].SSID))
                    {
                        return true;
                    }
                    else
                    {
                        bool Connected_Flag = false;
                        // Runs up to five scan rounds of about six seconds each and stops at the
                        // first round that finds a matching name.
                        for (int j = 0; j < 5; j++) // 重試
                        {
                            List<string> SSIDList = await Get_Nearby_SSID();

                            for (int k = 0; k < SSIDList.Count; k++)
                            {
                                // The list is sorted strongest first, so the first name containing
                                // the entry SSID wins.
                                if (SSIDList[k].Contains(Global.Inv_Commisssion_Info[i].SSID))
                                {
                                    // A scanned name that only contains the entry SSID makes the
                                    // target SSID + "-" + id; for example, "INV-2" seen for entry
                                    // "INV" with id 7 targets "INV-7", not the scanned name.
                                    if (SSIDList[k] != Global.Inv_Commisssion_Info[i].SSID)
                                    {
                                        Connected_Flag = true;
                                        Target_Inv_SSID = Global.Inv_Commisssion_Info[i].SSID + "-" + Global.Inv_Commisssion_Info[i].id.ToString();
                                        await Connect_To_Inv();
                                        break;
                                    }
                                    else
                                    {
                                        Connected_Flag = true;
                                        Target_Inv_SSID = Global.Inv_Commisssion_Info[i].SSID;
                                        await Connect_To_Inv();
                                        break;
                                    }
                                }
                            }
                            if (Connected_Flag == true) break;
                        }

                        // After five rounds without a match, sets Scan_Target to 2, opens a new
                        // selection popup, then polls once a second until Is_Selecting_Device is
                        // cleared.
                        if (Connected_Flag == false)
                        {
                            //1.彈出選取機種視窗
                            Is_Selecting_Device = true;
                            Scan_Target = 2;
                            await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);

                            //2.等待使用者選擇機種
                            while (Is_Selecting_Device == true)
                            {
                                await Task.Delay(TimeSpan.FromSeconds(1));
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Enables Wi-Fi, starts a scan, waits a fixed six seconds and reads WiFi.ScanResults. Any
        /// exception is swallowed and the names gathered so far are returned, possibly none.
        /// </summary>
        public async Task<List<string>> Get_Nearby_SSID()
        {
            List<string> SSID_List = new List<string>();
            List<int> Level_List = new List<int>();

            try
            {
                await Set_WiFI_Enable(true);
                WiFi.StartScan();
                await Task.Delay(TimeSpan.FromSeconds(6));

                for (int i = 0; i < WiFi.ScanResults.Count; i++)
                {
                    // Networks with an empty name are skipped; SSID_List and Level_List stay
                    // index-aligned.
                    if (string.Compare(WiFi.ScanResults[i].Ssid, "") != 0)
                    {
                        SSID_List.Add(WiFi.ScanResults[i].Ssid);
                        Level_List.Add(WiFi.ScanResults[i].Level);
                    }
                }

                //依訊號強度排序，強者在前
                int n = Level_List.Count;
                // Bubble sort by level, descending, that swaps both lists together. For example,
                // levels [-70, -50] become [-50, -70] and their names follow. Equal levels keep
                // their order because only a strict less-than swaps.
                while (n > 1)
                {
                    n--;
                    for (int i = 0; i < n; i++)
                    {
                        if (Level_List[i] < Level_List[i + 1])
                        {
                            int Temp_Level = Level_List[i];
                            string Temp_SSID = SSID_List[i];
                            Level_List[i] = Level_List[i + 1];
                            SSID_List[i] = SSID_List[i + 1];
                            Level_List[i + 1] = Temp_Level;
                            SSID_List[i + 1] = Temp_SSID;
                        }
                    }
                }
            }
            catch { }

            return SSID_List;
        }

        /// <summary>
        /// Posts {url: "app_con_req", request: mode} to URL with a 15-second timeout. Returns 0 on
        /// a success status after parsing the body as RS485_Info. Returns -1 on any other status or
        /// on any exception, including a timeout.
        /// </summary>
        public async Task<int> Get_RS485_Info(string mode, string URL)
        {
            try
            {
                app_connection_request app_con_req = new app_connection_request
                {
                    url = "app_con_req",
                    request = mode
                };

                // Runs serialization on the thread pool.
                string jsonToSend = await Task.Run(() => JsonConvert.SerializeObject(app_con_req));

                var content = new StringContent(jsonToSend, Encoding.UTF8, "application/json"); //向後台伺服器請求 資訊 				

                var client = new HttpClient
                {
                    Timeout = TimeSpan.FromSeconds(15)
                };

                var post = await client.PostAsync(URL, content);

                //得到回傳結果
                if (post.IsSuccessStatusCode)
                {
                    var responsetext = await post.Content.ReadAsStringAsync();

                    RS485_Info RS485_Info = JsonConvert.DeserializeObject<RS485_Info>(post.Content.ReadAsStringAsync().Result);

                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception ee)
            {
                return -1;
            }
        }


    }
}
