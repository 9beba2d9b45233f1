/*
 * Handles finding the DC1 device and reading its device lists over HTTP for the dark-current page.
 * Start_Search_DC1 keeps prompting the user and opening a Wi-Fi device picker popup while
 * Check_DC1_Connection returns 65535 and the app is not switching to cloud. Build_ID_Picker posts
 * for the RS485 and Wi-Fi device lists at Global.DC1_IP, stores them in rs485_data and wifi_data,
 * and fills the ID picker with connected IDs. It then enables or disables the setting controls
 * according to whether any ID was added. Each PostRequest helper serializes a request, posts it as
 * JSON and deserializes the reply, returning a fallback object on a non-success status or any
 * exception.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    public partial class DC1_Dark_Current_Page : ContentPage
    {
        /// <summary>
        /// Each member's integer value is its position, so inserting or reordering members shifts
        /// the value of every later one.
        /// </summary>
        private enum UI
        {
            Title,
            Enable,
            Status,
            String_Select,
            String_Current,
            Time_Of_Power_On,
            Power_On_Off,
            Set,
            mins,
            Energy,
            Runtime,
            String_Current_Title,
            MPPT1,
            MPPT2,
            MPPT3,
            MPPT4,
            MPPT5,
            MPPT6,
            Input,
            Voltage
        }
        /// <summary>
        /// Members are cast to int to index Lang_Display, so their order must match the order of
        /// that text table.
        /// </summary>
        private enum Popup
        {
            Please_Connect_DC,
            Set_Ok,
            Contain_WhiteSpace_Error
        }
        private async void Start_Search_DC1()
        {
            // The condition is checked again only after the user has finished with the picker
            // popup. Exceptions inside the loop are swallowed, so a failed alert or popup leads
            // straight to the next check.
            while (Check_DC1_Connection() == 65535 && !Global.Switching_To_Cloud)
            {
                try
                {
                    await DisplayAlert("", Lang_Display[(int)Popup.Please_Connect_DC], "OK");

                    // Set before the popup is pushed so that it is already in place when the popup
                    // is created.
                    WiFi_Control_Center.Scan_Target = 1;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());
                    // Polls the static flag once a second, so the connection is not checked again
                    // until device selection has ended.
                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }
                catch
                { }
            }

        }
        /// <summary>
        /// Calls the string-current update before the dark-current setting read. Nothing here is
        /// awaited, so only exceptions thrown synchronously by either call are caught.
        /// </summary>
        private async void Local_First_Scan()
        {
            try
            {
                Update_Current_String_Info();
                Read_Dark_Current_Setting_Info();
            }
            catch
            { }
        }
        private async Task Build_ID_Picker()
        {
            try
            {
                // Cleared first so that IDs from an earlier build do not pile up.
                Picker_ID.Items.Clear();

                rs485_data = await PostRequest_all_info_rs485(Global.DC1_IP, "all_info_rs485");
                // check_con is read with the same index as id, so each ID is paired with the flag
                // at the same position. For example, id [1,2,3] with check_con [1,0,2] adds "1"
                // and "3".
                for (int i = 0; i < rs485_data.id.Count; i++)
                {
                    if (rs485_data.check_con[i] != 0)
                        Picker_ID.Items.Add(rs485_data.id[i].ToString());
                }
                // Wi-Fi IDs are added after RS485 IDs, so index 0 selects the first connected
                // RS485 device whenever there is one.
                wifi_data = await PostRequest_all_info_wifi(Global.DC1_IP, "all_info_wifi");
                for (int i = 0; i < wifi_data.id.Count; i++)
                {
                    if (wifi_data.check_con[i] != 0)
                        Picker_ID.Items.Add(wifi_data.id[i].ToString());
                }
                if (Picker_ID.Items.Count > 0)
                {
                    Picker_ID.SelectedIndex = 0;
                    Picker_ID.IsEnabled = true;
                    Switch_Enable.IsEnabled = true;
                    Switch_Power_On_Off.IsEnabled = true;
                    Picker_String_Select.IsEnabled = true;
                    Entry_String_Current.IsEnabled = true;
                    Picker_Time_Of_Power_On.IsEnabled = true;
                    Button_Set.IsEnabled = true;
                }
                else
                {
                    // The status label is reset to "---" only in this branch, when no connected ID
                    // was found.
                    Picker_ID.IsEnabled = false;
                    Switch_Enable.IsEnabled = false;
                    Switch_Power_On_Off.IsEnabled = false;
                    Label_Status_Val.Text = "---";
                    Picker_String_Select.IsEnabled = false;
                    Entry_String_Current.IsEnabled = false;
                    Picker_Time_Of_Power_On.IsEnabled = false;
                    Button_Set.IsEnabled = false;
                }
            }
            catch { }
        }
        /// <summary>
        /// Posts {url:"app_con_req", request:mode} to URL with a 15-second timeout. A timeout,
        /// network error or bad JSON lands in the catch and returns the same fallback as a
        /// non-success status.
        /// </summary>
        private async Task<RS485_Info> PostRequest_all_info_rs485(string URL, string mode)
        {
            try
            {
                app_connection_request app_connection_request = new app_connection_request()
                {
                    url = "app_con_req",
                    request = mode,
                };

                string json = await Task.Run(() => JsonConvert.SerializeObject(app_connection_request));
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(15) };
                var response = await httpClient.PostAsync(URL, content);
                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<RS485_Info>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {

                    return RS485_Info_no_result;
                }
            }
            catch (Exception e)
            {
                return RS485_Info_no_result;
            }
        }
        /// <summary>
        /// Follows the same steps as the RS485 request but deserializes into WiFi_Info and falls
        /// back to WiFi_Info_no_result.
        /// </summary>
        private async Task<WiFi_Info> PostRequest_all_info_wifi(string URL, string mode)
        {
            try
            {
                app_connection_request app_connection_request = new app_connection_request()
                {
                    url = "app_con_req",
                    request = mode,
                };
                string json = await Task.Run(() => JsonConvert.SerializeObject(app_connection_request));
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(15) };
                var response = await httpClient.PostAsync(URL, content);
                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<WiFi_Info>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    return WiFi_Info_no_result;
                }
            }
            catch (Exception e)
            {
                return WiFi_Info_no_result;
            }
        }
        /// <summary>
        /// Posts a grid_setting_get request carrying the register index list and the device id list
        /// to Global.DC1_IP. It allows a longer 20-second timeout and returns grid_get_res_no_data
        /// on a non-success status or any exception.
        /// </summary>
        private async Task<grid_get_res> PostRequest_Grid(List<int> grid_index, List<int> id)
        {
            try
            {
                grid_get_data get_data = new grid_get_data()
                {
                    url = "grid_setting_get",
                    index = grid_index,
                    id = id
                };

                string json = await Task.Run(() => JsonConvert.SerializeObject(get_data));
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(20) };
                var response = await httpClient.PostAsync(Global.DC1_IP, content);
                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<grid_get_res>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    return grid_get_res_no_data;
                }
            }
            catch (Exception e)
            {
                return grid_get_res_no_data;
            }
        }
    }
}
