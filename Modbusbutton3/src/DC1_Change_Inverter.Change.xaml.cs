/*
 * Sends inverter change requests to a server as JSON over HTTP POST, one method for an RS485 link
 * and one for a WiFi link. Each builds a request object tagged with the action name and link type,
 * serializes it, and posts it to the caller-supplied URL with a 15-second timeout. A success
 * status leads to the body being deserialized into a Change_Inverter_Response. Any other status,
 * or any exception along the way, yields Change_Inverter_Response_No_Result instead of throwing.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
	public partial class DC1_Change_Inverter : ContentPage
	{

        public async Task<Change_Inverter_Response> Change_Inverter_RS485(int id, string new_SN, string URL)
        {
            // The try covers serialization, the POST, the timeout and deserialization, so callers
            // get a value back rather than an exception.
            try
            {
                // -----Apply Change to Inverter-----
                var Connection_Info_RS485_Set_data = new Change_Inverter_RS485_Request
                {
                    url = "app_con_Change_Inverter",

                    type = "RS485",

                    id = id,

                    newsn = new_SN

                };

                // Serialization runs on a thread-pool task, so the calling thread only awaits it.
                var json_string = await System.Threading.Tasks.Task.Run(() =>
                {
                    return JsonConvert.SerializeObject(Connection_Info_RS485_Set_data);
                });

                // The body goes out as UTF-8 text with the application/json content type.
                var http = new StringContent(json_string, Encoding.UTF8, "application/json");
                // Once 15 seconds pass without a response, PostAsync throws, and the catch below
                // turns that into the no-result value.
                var httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
                {
                    var httpResponse = await httpClient.PostAsync(URL, http);
                    // Any status outside the 2xx range skips reading the body.
                    if (httpResponse.IsSuccessStatusCode)
                    {
                        // reading response
                        await httpResponse.Content.ReadAsStringAsync();

                        // get and Deserialize the response.
                        var deser = Newtonsoft.Json.JsonConvert.DeserializeObject
                            <Change_Inverter_Response>
                            (httpResponse.Content.ReadAsStringAsync().Result);
                        return deser;
                    }
                    else
                    {
                        // A non-success status returns the same value as a thrown exception, so
                        // callers cannot tell the two apart.
                        return Change_Inverter_Response_No_Result;
                    }
                }
            }
            catch (Exception e)
            {
                return Change_Inverter_Response_No_Result;
            }

        }
        /// <summary>
        /// Follows the same request, timeout and fallback path as the RS485 method, but tags the
        /// request "Wifi" and sends the new SSID and password instead of a serial number.
        /// </summary>
        public async Task<Change_Inverter_Response> Change_Inverter_WiFi(int id, string new_ssid, string PW, string URL)
        {
            try
            {
                // -----Apply Change to Inverter-----
                var Connection_Info_RS485_Set_data = new Change_Inverter_WiFi_Request
                {
                    url = "app_con_Change_Inverter",

                    type = "Wifi",

                    id = id,

                    newssid = new_ssid,

                    newpw = PW
                };



                var json_string = await System.Threading.Tasks.Task.Run(() =>
                {
                    return JsonConvert.SerializeObject(Connection_Info_RS485_Set_data);
                });
                var http = new StringContent(json_string, Encoding.UTF8, "application/json");
                var httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
                {
                    // The 15-second timeout and the catch below give the same fallback here as in
                    // the RS485 method.
                    var httpResponse = await httpClient.PostAsync(URL, http);
                    if (httpResponse.IsSuccessStatusCode)
                    {
                        // reading response
                        await httpResponse.Content.ReadAsStringAsync();

                        // get and Deserialize the response.
                        var deser = Newtonsoft.Json.JsonConvert.DeserializeObject
                            <Change_Inverter_Response>
                            (httpResponse.Content.ReadAsStringAsync().Result);
                        return deser;
                    }
                    else
                    {
                        return Change_Inverter_Response_No_Result;
                    }
                }
            }
            catch (Exception e)
            {
                return Change_Inverter_Response_No_Result;
            }

        }

    }
}
