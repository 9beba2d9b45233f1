/*
 * Builds JSON request bodies for a device reached at Global.DC1_IP, reads its replies, and runs
 * this page's startup flow. CreateService returns early if any busy flag is set. Otherwise it
 * marks the page busy and keeps asking the user to pick a device until the Modbus startup check
 * returns 0. It then reads a serial number over Modbus and loads the stored registration through
 * PostRequest_GetRegInfo. Finally it queries CheckCloudInfo and either starts registration or
 * opens the router scan. Progress markers such as "C5 -" are appended to Settings.Log_Item_Scan
 * along the way.
 */
using Newtonsoft.Json;
using Plugin.Connectivity.Abstractions;
using Plugin.Geolocator.Abstractions;
using Plugin.Settings.Abstractions;
using Rg.Plugins.Popup.Extensions;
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
    public partial class DC1_Network_ScanPage : ContentPage
    {
        /// <summary>
        /// Json.NET serializes public fields as well as properties, so url goes into the body next
        /// to request; a request that was never set is written as null.
        /// </summary>
        public class scan_req
        {
            public string request { get; set; }
            public string url = "dc1_scan_connect";
        }

        /// <summary>
        /// ToString joins the list with commas, so [1, 2, 3] gives "1,2,3"; a null res makes
        /// string.Join throw.
        /// </summary>
        public class RES_Info 
        {
            public List<int> res { get; set; }
            public override string ToString()
            {
                // Concatenates the elements of a specified array.
                return string.Join(",", res);
            }
        }
        public class RES_list_str
        {
            public List<string> ssid { get; set; }
            public override string ToString()
            {
                // Concatenates the elements of a specified array.
                return string.Join(",", ssid);
            }
        }
        /// <summary>
        /// Only ssid appears in ToString; the RSSI values are left out of the joined text.
        /// </summary>
        public class RES_list_str_2
        {
            public List<string> ssid { get; set; }
            public List<string> RSSI { get; set; }
            public override string ToString()
            {
                // Concatenates the elements of a specified array.
                return string.Join(",", ssid);
            }
        }
        /// <summary>
        /// ToString returns an empty string, so printing an instance shows neither ssid nor pw. The
        /// url and request fields are fixed and are serialized together with the credentials.
        /// </summary>
        public class connect_req
        {
            public string ssid { get; set; }
            public string pw { get; set; }
            public override string ToString()
            {
                return "";
            }
            public string url = "dc1_scan_connect";
            public string request = "connect";
        }
        public class Cloud_Register_Status
        {
            public int Action { get; set; }
            public int Cloud_Status { get; set; }
        }
        public class dc1_get_req
        {
            public string url = "dc1_get_reg";

        }
        public class register_req
        {
            public string email { get; set; }
            public string pw { get; set; }
            public string plant_name { get; set; }
            public string country { get; set; }
            public string time_zone { get; set; }
            public string url = "dc1_user_reg";
        }
        /// <summary>
        /// ToString puts one field on each line in a fixed order: router_con_status comes before
        /// cloud_reg_status and action is last, which differs from the order of the declarations.
        /// </summary>
        public class CheckCloudInfo_RES
        {
            public int reg_st { get; set; }
            public int fw_update_st { get; set; }
            public int cloud_on_st { get; set; }
            public int action { get; set; }
            public int cloud_reg_status { get; set; }
            public int router_con_status { get; set; }

            public override string ToString()
            {
                return "reg_st:" + reg_st.ToString() +
                    "\nfw_update_st:" + fw_update_st.ToString() +
                    "\ncloud_on_st:" + cloud_on_st.ToString() +
                    "\nrouter_con_status:" + router_con_status.ToString() +
                    "\ncloud_reg_status:" + cloud_reg_status.ToString() +
                    "\naction:" + action.ToString();
            }
        }
        public class dc1_CheckCloudInfo
        {
            public string url = "CheckCloudInfo";
        }
        /// <summary>
        /// Posts {"url":"dc1_get_reg"} to the device and deserializes a successful reply into
        /// register_req. It decodes the password and stores the password, email and plant name in
        /// the page's DC1_ fields before returning. A non-success status, a timeout or any other
        /// exception returns no_register_req instead, and the DC1_ fields are left unchanged.
        /// </summary>
        public async Task<register_req> PostRequest_GetRegInfo()
         {
            var req = new dc1_get_req();
            // Serialization runs through Task.Run, and the resulting string is wrapped as a UTF-8
            // application/json body.
            var data = new StringContent(await Task.Run(() => { return JsonConvert.SerializeObject(req) ; }), Encoding.UTF8, "application/json");
            try
            {
                /*網路連線(fast I/O)執行序，超時5秒*/
                var client = new HttpClient() { Timeout = TimeSpan.FromSeconds(5) };
                // Each call creates its own HttpClient carrying the 5-second timeout. An expired
                // timeout surfaces as an exception and ends in the catch below.
                var post = await client.PostAsync(Global.DC1_IP, data);
                if (post.IsSuccessStatusCode)
                {
                    await post.Content.ReadAsStringAsync();
                    // JSON keys email, pw, plant_name, country and time_zone map onto register_req
                    // by name; keys that are absent leave those properties null.
                    var result = JsonConvert.DeserializeObject<register_req>(post.Content.ReadAsStringAsync().Result);
                    // The password is decoded by decode_password before it is kept. The
                    // email and plant name are stored as received.
                    string dt_str = await decode_password(result.pw);			
                    DC1_Password = dt_str;
                    DC1_Email = result.email;
                    DC1_PlantName = result.plant_name;
                    return result;
                }
                else  
                {
                    return no_register_req;
                }
                   
            }
            catch (Exception)
            {
                /*超時(time out)或是封包接收錯誤( receiv error)*/
                return no_register_req;
            }   
        }
        async Task<bool> Update_Cloudstatus(int index)
        {
            return true;
        }
        #region First_Page_Flow
        /// <summary>
        /// Page-level event handler. Is_OnAppearing is set before the first await and cleared on
        /// both the normal and the exception path, so a second call while the flow is still
        /// awaiting returns at the first guard and logs "C1.1 -".
        /// </summary>
        private async void CreateService(object sender, EventArgs e)
        {
            Settings.Log_Item_Scan += "\nCloudpage ----\n";
            try
            {
                Settings.Log_Item_Scan += "C1 -";
                if (Is_OnAppearing)
                {
                    Settings.Log_Item_Scan += "C1.1 -";
                    return;
                }
                if (Global.Switching_To_Cloud)
                {
                    Settings.Log_Item_Scan += "C2 -";
                    return;
                }
                if (Is_Running_Register)
                {
                    Settings.Log_Item_Scan += "C3 -";
                    return;
                }
                if (Is_Tapped_Scan)
                {
                    Settings.Log_Item_Scan += "C4 -";
                    return;
                }
                // This guard returns without writing a log marker, unlike the checks above it.
                if (Global.RequestNetwork_Is_Working)
                    return;

                Is_OnAppearing = true;
                Check_Language_Array();
                Check_APP_Version();

                if (Is_Running_Register == false)
                {
                    Settings.Log_Item_Scan += "C5 -";
                    // The loop repeats until the startup check returns 0. Each failure shows
                    // message 6, opens the WiFi_Control_Center popup with Scan_Target 1, and polls
                    // once a second until the user finishes selecting before checking again.
                    while (await Check_Modbus_slave_ID_Device_Startup() != 0)
                    {
                        await DisplayAlert("", Lang_Display[6], "ok");
                        WiFi_Control_Center.Scan_Target = 1;
                        await Navigation.PushPopupAsync(new WiFi_Control_Center());
                        while (WiFi_Control_Center.Is_Selecting_Device)
                            await Task.Delay(TimeSpan.FromSeconds(1));
                    }

                    var p = new Modbus();
                    sn = "";           
                    // The reply is read from p.recievedata; the serial number text starts at index
                    // 9.
                    p.RecieveAndCheckd(1,3,120, 10);

                    // Takes at most 22 bytes, from index 9 to 30, and stops at the first zero
                    // byte. For example, bytes 'A', 'B', 0 give sn = "AB".
                    for (int i=0; i<22;i++)
                    {
                        if (p.recievedata[9+i] == 0)
                            break;
                        sn += ASCII.Chr(p.recievedata[9+i]).ToString();
                    }           
                    ansPicker.Items.Clear();

                    var dt = await PostRequest_GetRegInfo();
                    // Any empty registration field counts as not registered, unless the page was
                    // entered from registration. A "No" answer leaves Is_Use_Cloud false; a "Yes"
                    // answer shows message 7 and switches the tabbed parent to its first child.
                    if ((dt.email == "" || dt.pw == "" || dt.plant_name == "" || dt.country == "" || dt.time_zone == "") && Global.Enter_From_Registeration == false)
                    {
                        var contenttabbedpage = this.Parent as TabbedPage;
                        Is_Use_Cloud = await DisplayAlert("", Lang_Display[8], "Yes", "No");
                        if (Is_Use_Cloud)
                        {
                            await DisplayAlert("", Lang_Display[7], "ok");
                            contenttabbedpage.CurrentPage = contenttabbedpage.Children[0];
                        }
                    }
                    else
                    {
                        // Reached when every field has a value or when the page was entered from
                        // registration.
                        Is_Use_Cloud = true;
                    }
                }

                Settings.Log_Item_Scan += "C6 -";
                // The same response string is parsed twice with anonymous template types, each
                // picking a single integer field: res and SSID.
                var check_cloud_info_res = await Http_Get_Request("CheckCloudInfo");
                var aa = new { res = 0 };
                var bb = JsonConvert.DeserializeAnonymousType(check_cloud_info_res, aa);

                #region mqtt checking
                var cc = new { SSID = 0 };
                var dd = JsonConvert.DeserializeAnonymousType(check_cloud_info_res, cc);
                #endregion
                Settings.Log_Item_Scan += "C7 -";
                if (Global.Enter_From_Registeration == true
                  && WiFi_Control_Center.Target_Router_SSID != "4G")//呼叫過來 且不是使用4G鍋模式
                {
                    Settings.Log_Item_Scan += "C8 -";
                    // String.Contains is case-sensitive, so both spellings are checked. For
                    // example, "[WPA2-PSK]" starts registration automatically, while "Wpa" or an
                    // open network with no such text falls through to the router scan.
                    if (WiFi_Control_Center.Target_Router_Capability.Contains("WEP") 
                        || WiFi_Control_Center.Target_Router_Capability.Contains("wep"))
                    {
                        Settings.Log_Item_Scan += "C9 -";
                        await Auto_Start_Register();
                    }
                    else if (WiFi_Control_Center.Target_Router_Capability.Contains("WPA")
                        || WiFi_Control_Center.Target_Router_Capability.Contains("wpa"))
                    {
                        Settings.Log_Item_Scan += "C10 -";
                        await Auto_Start_Register();
                    }
                    else
                    {
                        Settings.Log_Item_Scan += "C11 -";
                        Btn_routerscan(this, EventArgs.Empty);
                    }            
                }
                else if (Global.Enter_From_Registeration == true 
                    && WiFi_Control_Center.Target_Router_SSID == "4G" )
                {
                    Settings.Log_Item_Scan += "C12 -";
                    Btn_routerscan(this, EventArgs.Empty);
                }
                else if (Global.Enter_From_Registeration == false)
                {
                    Settings.Log_Item_Scan += "C13 -";
                    Btn_routerscan(this, EventArgs.Empty);
                }
                // Clears the busy flag only after the chosen branch has finished its awaited work.
                Is_OnAppearing = false;
            }
            catch (Exception ex)
            {
                // The flag must be cleared here too, or every later call would stop at the first
                // guard; the exception text is logged after "C14 -".
                Is_OnAppearing = false;
                Settings.Log_Item_Scan += "C14 -" + ex.ToString() + "\n";
            }
        }
        #endregion
    }
}
