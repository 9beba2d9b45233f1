/*
 * Sends JSON POST requests to a device over HTTP and turns the replies into typed objects. Each
 * request method builds a request object and serializes it with Newtonsoft.Json on a thread-pool
 * task. It then posts the JSON with a new HttpClient that has its own timeout, and deserializes
 * the body when the status code is a success. A non-success status or any exception yields a
 * class-level fallback value instead of a thrown error, so callers detect failure by comparing
 * against that value. The Next button stores the retrofit choice in Global and picks the following
 * page from Global.Plant_Type.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Net.NetworkInformation;
using System.Text;
using Plugin.Settings;
using Newtonsoft.Json;            //JSON 사용할 수 있도록 
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    public partial class DC1_Connection_InverterPage : ContentPage
    {
        /// <summary>
        /// Posts {"url":"app_con_req","request":mode} to URL with a 5-second timeout and returns
        /// the reply parsed as WiFi_Info_Search, or WiFi_Info_Search_no_data on failure.
        /// </summary>
        async Task<WiFi_Info_Search> InfoJSON(string mode, string URL)
        {
            try
            {
                // Serialization runs on the thread pool; awaiting it yields the JSON string used
                // as the request body.
                var json = await Task.Run(() =>
                {
                    var request = new app_connection_request()
                    {
                        url = "app_con_req",
                        request = mode
                    };

                    var Json = JsonConvert.SerializeObject(request);
                    return Json;
                });

                var httpContent = new StringContent(json, Encoding.UTF8, "application/json");

                // A request that exceeds the timeout throws, and the catch below turns that into
                // the same fallback as an HTTP error.
                HttpResponseMessage response = await new HttpClient
                {
                    Timeout = TimeSpan.FromSeconds(5)
                }.PostAsync(URL, httpContent);
                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();
                    // If the body is the JSON literal null, Newtonsoft returns null here, so a
                    // caller can receive null rather than the fallback object.
                    var responsemessage = JsonConvert.DeserializeObject<WiFi_Info_Search>
                        (await response.Content.ReadAsStringAsync());
                    return responsemessage;
                }
                else
                {
                    return WiFi_Info_Search_no_data;
                }
            }
            catch (Exception)
            {
                // Network errors, timeouts and malformed JSON all land here, so the caller cannot
                // tell them apart from a non-success status.
                return WiFi_Info_Search_no_data;
            }
        }

        /// <summary>
        /// Sends the same request shape as InfoJSON, but with a 10-second timeout, and parses the
        /// reply as response; no_res stands for any failure.
        /// </summary>
        async Task<response> Reconnectioninfo(string mode, string URL)
        {
            try
            {
                var json = await Task.Run(() =>
                {
                    var request = new app_connection_request()
                    {
                        url = "app_con_req",
                        request = mode
                    };

                    var Json = JsonConvert.SerializeObject(request);
                    return Json;
                });

                var httpContent = new StringContent(json, Encoding.UTF8, "application/json");

                HttpResponseMessage httpResponse = await new HttpClient
                {
                    Timeout = TimeSpan.FromSeconds(10)
                }.PostAsync(URL, httpContent);
                if (httpResponse.IsSuccessStatusCode)
                {
                    await httpResponse.Content.ReadAsStringAsync();
                    var responsemessage = JsonConvert.DeserializeObject<response>
                        (await httpResponse.Content.ReadAsStringAsync());
                    return responsemessage;
                }
                else
                {
                    return no_res;
                }
            }
            catch (Exception)
            {
                return no_res;
            }
        }

        /// <summary>
        /// Asks for "wifi_status" at the fixed address Global.DC1_IP instead of a caller-supplied
        /// URL, with a 10-second timeout and no_res on failure.
        /// </summary>
        async Task<response> Wifi_status()
        {
            try
            {
                var json = await Task.Run(() =>
                {
                    var request = new app_connection_request()
                    {
                        url = "app_con_req",
                        request = "wifi_status"
                    };

                    var Json = JsonConvert.SerializeObject(request);
                    return Json;
                });

                var httpContent = new StringContent(json, Encoding.UTF8, "application/json");

                HttpResponseMessage httpResponse = await new HttpClient
                {
                    Timeout = TimeSpan.FromSeconds(10)
                }.PostAsync(Global.DC1_IP, httpContent);
                if (httpResponse.IsSuccessStatusCode)
                {
                    await httpResponse.Content.ReadAsStringAsync();
                    var responsemessage = JsonConvert.DeserializeObject<response>
                        (await httpResponse.Content.ReadAsStringAsync());
                    return responsemessage;
                }
                else
                {
                    return no_res;
                }
            }
            catch (Exception)
            {
                return no_res;
            }
        }

        /// <summary>
        /// Sends the five lists unchanged as JSON arrays under url "app_con_rs485_write"; a null
        /// list serializes as null. The reply is parsed as Connection_Info_RS485_Set_Resp, and
        /// RS485_Set_No_Resp is returned on failure.
        /// </summary>
        async Task<Connection_Info_RS485_Set_Resp> InfoJSON_Control_Rs485(string URL, List<string> sn, List<int> check_con, List<int> id, List<int> new_id, List<int> section)
        {
            try
            {
                var json = await Task.Run(() =>
                {
                    var Connection_Info_RS485_Set_data = new Connection_Info_RS485_Set()
                    {
                        url = "app_con_rs485_write",
                        sn = sn,
                        check_con = check_con,
                        id = id,
                        new_id = new_id,
                        section = section,
                    };

                    var Json = JsonConvert.SerializeObject(Connection_Info_RS485_Set_data);
                    return Json;
                });

                var httpContent = new StringContent(json, Encoding.UTF8, "application/json");

                HttpResponseMessage response = await new HttpClient
                {
                    Timeout = TimeSpan.FromSeconds(5)
                }.PostAsync(URL, httpContent);

                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();
                    var responsemessage = JsonConvert.DeserializeObject<Connection_Info_RS485_Set_Resp>
                        (await response.Content.ReadAsStringAsync());
                    return responsemessage;
                }
                else
                {
                    return RS485_Set_No_Resp;
                }
            }
            catch (Exception)
            {
                return RS485_Set_No_Resp;
            }
        }

        /// <summary>
        /// Like the RS-485 write, but adds the password list as pw, uses url "app_con_wifi_write"
        /// and allows 60 seconds. The reply is returned as raw text rather than parsed.
        /// </summary>
        async Task<string> InfoJSON_Control_Wifi_Write(string URL, List<string> sn, List<int> check_con, List<int> id, List<int> new_id, List<int> section, List<string> password)
        {
            try
            {
                var json = await Task.Run(() =>
                {
                    var Connection_Info_Set_data = new Connection_Info_Wifi_Set()
                    {
                        url = "app_con_wifi_write",
                        sn = sn,
                        check_con = check_con,
                        id = id,
                        new_id = new_id,
                        section = section,
                        pw = password,
                    };

                    var Json = JsonConvert.SerializeObject(Connection_Info_Set_data);
                    return Json;
                });

                var httpContent = new StringContent(json, Encoding.UTF8, "application/json");

                HttpResponseMessage response = await new HttpClient
                {
                    Timeout = TimeSpan.FromSeconds(60)
                }.PostAsync(URL, httpContent);
                if (response.IsSuccessStatusCode)
                {
                    // The body text goes back as-is, so any parsing is up to the caller.
                    return await response.Content.ReadAsStringAsync();
                }
                else
                {
                    // String status codes separate the two failures: "-1" for a non-success HTTP
                    // status and "-2" for any exception, timeout included.
                    return "-1";
                }
            }
            catch (Exception)
            {
                return "-2";
            }
        }

        //다음 페이지로 넘어가기 
        async void OnNextButtonClicked(object sender, EventArgs e)
        {
            try
            {
                // The flag is only ever set to true here, so a true value set earlier stays true
                // even if the box is now unchecked.
                if (CheckBox_RetroFit.IsChecked)
                {
                    Global.Selected_RetroFit = true;

                }
                // For example, a Plant_Type of 2 opens MeterStatusPage, while 0 or 1 opens
                // DC1_CountrySetPage.
                if(Global.Plant_Type>1)
                {
                    // Assigning a new NavigationPage to MainPage replaces the whole navigation
                    // stack, so the user cannot go back to this page.
                    Application.Current.MainPage = new NavigationPage(new MeterStatusPage());
                }
                else
                {
                    Application.Current.MainPage = new NavigationPage(new DC1_CountrySetPage());
                }
            }
            catch (Exception) { }
        }

        async void OnSettingButtonClicked(object sender, EventArgs e)
        {
      
        }

        async void OndevicesettingsettingClicked2(object sender, EventArgs e)
        {
            
        }
    }
}
