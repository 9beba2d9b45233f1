/*
 * Talks to the DC1 device over two channels: HTTP POSTs carrying JSON for grid-setting status and
 * network settings, and Modbus register reads for a connection check and device identification.
 * The HTTP helpers turn every failure into a fallback return value instead of throwing. next_Click
 * uses the Modbus check as a gate: it keeps sending the user to the Wi-Fi device picker until a
 * register read succeeds. Only then does it choose the next page. That choice depends on the
 * shared Global and Settings flags.
 */
using System;
using System.Text;
using System.Threading;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;

using System.Threading.Tasks;


namespace Modbusbutton3
{
    public partial class DC1_CountrySetPage : ContentPage
    {
      /// <summary>
      /// Posts {url:"grid_setting_set", request:"status"} to Global.DC1_IP with a 10 second
      /// timeout. A success status returns the deserialized body. A non-success status, a timeout
      /// or any other exception returns grid_set_status_res_no_data.
      /// </summary>
      async public Task<grid_set_status_res> grid_set_status()
        {
            StringContent content;
            HttpResponseMessage response = new HttpResponseMessage();

            grid_set_status_res get_status_data;
            grid_set_request Set_data = new grid_set_request() { url = "grid_setting_set", request = "status" };

            content = new StringContent(await Task.Run(() => JsonConvert.SerializeObject(Set_data)), Encoding.UTF8, "application/json");
            try
            {
                var Client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
                response = await Client.PostAsync(@Global.DC1_IP, content);

                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();
                    get_status_data = JsonConvert.DeserializeObject<grid_set_status_res>(response.Content.ReadAsStringAsync().Result);
                    return get_status_data;
                }
                else
                    return grid_set_status_res_no_data;
            }
            catch (Exception ex)
            {
                return grid_set_status_res_no_data;
            }
        }

        /// <summary>
        /// The lowercase url goes into the JSON body, while URL is the endpoint posted to. Callers
        /// can tell the results apart: the raw response body on success, "0" on a non-success
        /// status, and "-1" on any exception, including the 3 second timeout.
        /// </summary>
        private async Task<string> Set_net_DC1(string url, string Interface, string Protocol,  string IP_addr, string Subnet_Mask, string Gateway_IP,
            string DNS1,string DNS2, string URL)
        {
            StringContent content;
            HttpResponseMessage response = new HttpResponseMessage();

            Net_Info_Set Net_Info_Set_Data = new Net_Info_Set { url= url, Interface = Interface, Protocol = Protocol, IP_addr = IP_addr,
                Subnet_Mask = Subnet_Mask, Gateway_IP = Gateway_IP, DNS1 = DNS1, DNS2 = DNS2 };

            content = new StringContent(await Task.Run(()=>JsonConvert.SerializeObject(Net_Info_Set_Data)), Encoding.UTF8, "application/json");
            try
            {
                var Client = new HttpClient() { Timeout = TimeSpan.FromSeconds(3) };
                response = await Client.PostAsync(URL, content);

                if (response.IsSuccessStatusCode)
                {
                    string res = await response.Content.ReadAsStringAsync();
                    Net_Info Net_Info_Set_Data_res = JsonConvert.DeserializeObject<Net_Info>(response.Content.ReadAsStringAsync().Result);


                    return res;
                }
                else
                    return "0";
            }
            catch (Exception ex)
            {
                return "-1";
            }
        
        }

        /// <summary>
        /// Reports reachability as 0 or 1 and never throws. It returns 0 when reading one register
        /// at address 101 with function 3 from unit 1 completes without an exception. Any exception
        /// from that read returns 1.
        /// </summary>
        async public Task<int> test_dc1()
        {
            try
            {
                Modbus conn = new Modbus();
                int t;
                conn.RecieveAndCheckd(1, 3, 101, 1);
                t = conn.bytetovalue(conn.recievedata, 1);
                return 0;
            }
            catch
            {
                return 1;
            }        

        }


        async private void next_Click(object sender, EventArgs e)
        {
            try
            {
                // Each failed check shows an alert and opens the picker with Scan_Target 1. It
                // then polls once per second until Is_Selecting_Device is cleared, and only after
                // that retests the connection.
                while ((await this.test_dc1()) != 0)
                {
                    WiFi_Control_Center.Is_Selecting_Device = true;

                    await DisplayAlert("", Lang_Display[9], "ok");   
                    WiFi_Control_Center.Scan_Target = 1;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());

                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }

                new Modbus();

                #region 改IP後流程

                // Both flags are reset before the retrofit request, so this branch is not taken
                // again on the next press. If get_url or the alert throws, the user sees
                // Lang_Display[5] and stays on this page.
                if (Global.Selected_RetroFit == true || Settings.Connection_Page_State == 6)
                {
                    Global.Selected_RetroFit = false;
                    Settings.Connection_Page_State = 0;

                    try
                    {
                        await get_url("retrofit_monitor_on");

                        await DisplayAlert("", Lang_Display[2], "ok");
                        Global.Main_Entry = 1;
                        Application.Current.MainPage = new DC1_MainPage();
                    }
                    catch (Exception ex) { await DisplayAlert("", Lang_Display[5], "ok"); }

                }
                else
                {


                    #region 以下是舊代碼

                    // Every branch here currently opens DC1_Network_ChangePW_Page inside a new
                    // NavigationPage.
                    if (Global.Enter_From_QuickSetting)
                    {
                        if (Global.Enter_From_QuickSetting_WantToCloud)
                        {
                            Application.Current.MainPage = new NavigationPage(new DC1_Network_ChangePW_Page());
                        }
                        else
                        {
                            Application.Current.MainPage = new NavigationPage(new DC1_Network_ChangePW_Page());

                        }
                    }
                    else
                    {
                        if (Settings.WantToCloud == 1)
                            Application.Current.MainPage = new NavigationPage(new DC1_Network_ChangePW_Page());
                        else
                            Application.Current.MainPage = new NavigationPage(new DC1_Network_ChangePW_Page());
                    }
                    #endregion


                }
                #endregion

            }
            catch
            {



            }
        }

        /// <summary>
        /// Returns (type code, model, type, id) for the given unit.
        /// </summary>
        async public Task<Tuple<int, string, int, int>> ID_Data_INFO_v2(int id)
        {
            int re_ID_type_Int = 0, Device_name_index = 0;

            try
            {

                // Reads one register at address 10123 with function 3 from the given unit id.
                conn.RecieveAndCheckd((ushort)id, 3, 10123, 1);

                // Bytes 9 and 10 of the reply form a big-endian 16-bit value. For example, 0x01
                // and 0x2C give 1*256 + 44 = 300.
                re_ID_type_Int = conn.recievedata[9] * 256 + conn.recievedata[10];

                // A value of 65535 (0xFFFF) is treated as no type and becomes 0.
                if (re_ID_type_Int == 65535) re_ID_type_Int = 0;

                Device_name_index = model_data.id_list.IndexOf(id);


     
                
            }
            catch
            {
            }

            // The id's position in id_list picks the matching entries in model and type. If the
            // read throws, the exception is swallowed. The type code then stays 0 and the index
            // stays 0, so the first entry's model and type are returned.
            return Tuple.Create(re_ID_type_Int, model_data.model[Device_name_index],model_data.type[Device_name_index],id);
        }
    }
}
