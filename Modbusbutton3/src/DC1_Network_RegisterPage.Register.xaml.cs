/*
 * Wraps the HTTP and connectivity calls behind a device registration page. One call fetches a
 * registration request from the device at Global.DC1_IP, one checks internet access, one posts
 * registration form fields, and one posts network settings as JSON. Each call creates its own
 * HttpClient with a short timeout. Failures become sentinel return values instead of propagating
 * exceptions.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    public partial class DC1_Network_RegisterPage : ContentPage
    {    
        /// <summary>
        /// Posts an empty dc1_get_req as JSON with a 5 second timeout. On a success status, the
        /// body is deserialized into register_req. A non-success status or any exception, including
        /// a timeout or a parse error, yields no_register_req.
        /// </summary>
        private async Task<register_req> Get_Register_Req()
        {
            try
            {
                var req = new dc1_get_req();
                string json = await Task.Run(() => JsonConvert.SerializeObject(req));
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
                HttpResponseMessage response = await client.PostAsync(Global.DC1_IP, content);
                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<register_req>(response.Content.ReadAsStringAsync().Result);
                }
                return no_register_req;
            }
            catch (Exception)
            {
                return no_register_req;
            }
        }

        private async Task<int> Check_Network()
        {
            try
            {
                // Only a Check_Internet result of 0 maps to 0. Any other result, or an exception,
                // maps to 1.
                if (await WiFi_Control_Center.Check_Internet() == 0)
                {
                    return 0;
                }
                return 1;
            }
            catch
            {
                return 1;
            }
        }

        /// <summary>
        /// Sends the four values form-urlencoded to URL with a 10 second timeout. The response body
        /// is returned whatever the status code, so callers must interpret the text themselves.
        /// </summary>
        private async Task<string> Register_Device(string email, string password, string pltnm, string sn, string URL)
        {
            try
            {
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("email", email),
                    new KeyValuePair<string, string>("password", password),
                    new KeyValuePair<string, string>("pltnm", pltnm),
                    new KeyValuePair<string, string>("sn", sn)
                });
                var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                HttpResponseMessage response = await client.PostAsync(URL, content);
                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception)
            {
                // Only an exception, such as a timeout or a connection failure, shows the
                // Lang_Display[20] alert and yields "2".
                await DisplayAlert("", Lang_Display[20], "ok");
                return "2";
            }
        }

        /// <summary>
        /// The url argument becomes a field in the JSON payload, while URL is the endpoint that
        /// receives it.
        /// </summary>
        private async Task<string> Set_Net_Info(string url, string Interface, string Protocol, string IP_addr, string Subnet_Mask, string Gateway_IP, string DNS1, string DNS2, string URL)
        {
            try
            {
                var Net_Info_Set_Data = new Net_Info_Set
                {
                    url = url,
                    Interface = Interface,
                    Protocol = Protocol,
                    IP_addr = IP_addr,
                    Subnet_Mask = Subnet_Mask,
                    Gateway_IP = Gateway_IP,
                    DNS1 = DNS1,
                    DNS2 = DNS2
                };
                string json = await Task.Run(() => JsonConvert.SerializeObject(Net_Info_Set_Data));
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var client = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };
                HttpResponseMessage response = await client.PostAsync(URL, content);
                if (response.IsSuccessStatusCode)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    // The result is discarded, but a body that does not parse as Net_Info throws
                    // here, so the caller gets "-1" instead of the body.
                    JsonConvert.DeserializeObject<Net_Info>(response.Content.ReadAsStringAsync().Result);
                    return result;
                }
                // "0" marks a non-success status code, and "-1" below marks any exception,
                // including the 3 second timeout.
                return "0";
            }
            catch (Exception)
            {
                return "-1";
            }
        }
    }
}
