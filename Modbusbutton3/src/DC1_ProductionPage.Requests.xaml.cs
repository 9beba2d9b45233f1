/*
 * Sends JSON POST requests to the controller and turns the JSON replies into typed info objects,
 * plus a Modbus read probe. Each request method serializes its request object, posts it with a new
 * HttpClient that has its own timeout, and deserializes the body only on a success status. A
 * non-success status and any exception both return the same preset fallback instance held by the
 * page, so callers compare against those instances rather than catching errors. The two connection
 * methods take the target URL from the caller, while the energy and time-range methods always post
 * to Global.DC1_IP.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;



namespace Modbusbutton3
{
    public partial class DC1_ProductionPage : ContentPage
    {
        /// <summary>
        /// Posts an app_connection_request with the fixed url "app_con_req" and the given mode, and
        /// deserializes a successful reply into WiFi_Info. A timeout after 15 seconds, a network
        /// failure or malformed JSON all land in the catch and yield WiFi_Info_no_result.
        /// </summary>
        public async Task<WiFi_Info> request_connection(string mode, string URL)
        {
            try
            {

                var con_setting = new app_connection_request
                {
                    url = "app_con_req",
                    request = mode,
                };

                // Serialization runs as a thread-pool task, so the calling thread is not held
                // while the JSON is built.
                var json = await Task.Run(() => JsonConvert.SerializeObject(con_setting));
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
                HttpResponseMessage response = await client.PostAsync(URL, content);

                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();
                    var json_data = JsonConvert.DeserializeObject<WiFi_Info>(response.Content.ReadAsStringAsync().Result);
                    return json_data;
                }
                else
                {
                    // Error statuses give the same fallback as exceptions, so the caller cannot
                    // tell a rejected request from an unreachable device.
                    return WiFi_Info_no_result;
                }

            }
            catch (Exception send_ex)
            {
                return WiFi_Info_no_result;
            }
        }

        /// <summary>
        /// Follows the same steps as request_connection, but the reply is read as RS485_Info and
        /// the fallback is RS485_Info_no_result.
        /// </summary>
        public async Task<RS485_Info> request_connection_485(string mode, string URL)
        {
            try
            {

                var con_setting = new app_connection_request
                {
                    url = "app_con_req",
                    request = mode,
                };

                var json = await Task.Run(() => JsonConvert.SerializeObject(con_setting));
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
                HttpResponseMessage response = await client.PostAsync(URL, content);

                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();
                    var json_data = JsonConvert.DeserializeObject<RS485_Info>(response.Content.ReadAsStringAsync().Result);
                    return json_data;
                }
                else
                {
                    return RS485_Info_no_result;
                }


            }
            catch (Exception send_ex)
            {
                return RS485_Info_no_result;
            }

        }

        /// <summary>
        /// Sends year, month and day strings with the id list to Global.DC1_IP. It allows 30
        /// seconds, the longest timeout here, and returns no_res on any failure.
        /// </summary>
        public async Task<Energy_Info> PostRequest_Energy_Info(string request, string y, string m, string d, List<int> id)
        {
            try
            {
                app_home_req register_req = new app_home_req { request = request, y = y, m = m, d = d, id = id };
                string serializeJson = await Task.Run(() => JsonConvert.SerializeObject(register_req));
                StringContent contentRegister = new StringContent(serializeJson, Encoding.UTF8, "application/json");
                HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
                HttpResponseMessage httpResponse = await client.PostAsync(Global.DC1_IP, contentRegister);
                if (httpResponse.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<Energy_Info>(await httpResponse.Content.ReadAsStringAsync());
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
        /// Only request and id are set here, so the date fields stay at their defaults. The
        /// 10-second timeout fails sooner than the energy request.
        /// </summary>
        public async Task<TimeRange_Info> PostRequest_TimeRange_Info(string request, List<int> id)
        {
            try
            {
                app_home_req register_req = new app_home_req { request = request, id = id };
                string serializeJson = await Task.Run(() => JsonConvert.SerializeObject(register_req));
                StringContent contentRegister = new StringContent(serializeJson, Encoding.UTF8, "application/json");
                HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                HttpResponseMessage httpResponse = await client.PostAsync(Global.DC1_IP, contentRegister);
                if (httpResponse.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<TimeRange_Info>(await httpResponse.Content.ReadAsStringAsync());
                }
                else
                {
                    return No_TimeRange_Info;
                }
            }
            catch (Exception)
            {
                return No_TimeRange_Info;
            }
        }

        /// <summary>
        /// Reports 0 when a single Modbus read (function code 3) and its byte-to-value conversion
        /// finish without throwing, and 1 otherwise. The converted value is discarded. There is no
        /// await, so the work runs synchronously on the calling thread.
        /// </summary>
        public async Task<int> modbus_lost_connection()
        {
            try
            {
                Modbus modbus = new Modbus();
                modbus.RecieveAndCheckd(1, 3, 101, 1);     //功能代码3位读取保持寄存器
                modbus.bytetovalue(modbus.recievedata, 1);
                return 0;
            }
            catch
            {
                // Any exception from the read or the conversion is treated as a lost connection.
                return 1;
            }

        }
    }
}
