/*
 * Adds the same JSON data shapes and HTTP helpers used by the location page to the change-password
 * page's partial class. The helpers post a Json.NET-serialized request with a new HttpClient and a
 * fixed timeout, deserialize a successful reply, and return a preset fallback field of this page
 * on a non-success status or any exception. The fallback objects are shared instances held by each
 * page, so every failure returns the same object. None of the helpers calls another, and they need
 * no particular call order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;




namespace Modbusbutton3
{
    public partial class DC1_Network_ChangePW_Page : ContentPage
    {
        /// <summary>
        /// Wi-Fi status reply filled by recieveWifi_Info; lists missing from the JSON stay null.
        /// </summary>
        public class WiFi_Info
        {
            public List<string> sn { get; set; }
            public List<int> con_status { get; set; }
            public List<int> check_con { get; set; }
            public List<int> id { get; set; }
            public List<string> pw { get; set; }

            public override string ToString()
            {
                // Serials are joined by hand, so each one is followed by a comma: sn {"A", "B"}
                // prints as "A,B,". The other lists use String.Join and have no trailing comma.
                string sn_text = "";
                // Looping over a null sn throws NullReferenceException, and String.Join below
                // throws on the other lists when they are null.
                foreach (string s in sn)
                {
                    sn_text = sn_text + s + ",";
                }
                return " sn: " + sn_text + "\n con_status: " + String.Join(",", con_status) + "\n check_con: " + String.Join(",", check_con) + "\n id: " + String.Join(",", id) + "\n pw: " + String.Join(",", pw);
            }

        }
        /// <summary>
        /// Request body with a command name in url plus per-slot serial, check, id, new id, section
        /// and password lists.
        /// </summary>
        public class Connection_Info_Wifi_Set
        {
            public string url { get; set; }
            public List<string> sn { get; set; }
            public List<int> check_con { get; set; }
            public List<int> id { get; set; }
            public List<int> new_id { get; set; }
            public List<int> section { get; set; }
            public List<string> pw { get; set; }


            public override string ToString()
            {
                string sn_text = "";
                foreach (string s in sn)
                {
                    sn_text = sn_text + s + ",";
                }
                return " sn: " + sn_text + "\n check_con: " + check_con + "\n id list: " + id + "\n section: " + section + "\n password: " + pw;
            }

        }
        /// <summary>
        /// Network settings plus a url command name, all kept as unchecked strings.
        /// </summary>
        public class Net_Info_Set
        {
            public string url { get; set; }
            public String Interface { get; set; }

            public String Protocol { get; set; }

            public string IP_addr { get; set; }

            public string Subnet_Mask { get; set; }

            public string Gateway_IP { get; set; }

            public string DNS1 { get; set; }

            public string DNS2 { get; set; }


            public override string ToString()
            {
                return " Interface: " + Interface + "\n Protocol: " + Protocol + "\n IP_addr: " + IP_addr + "\n Subnet_Mask: " + Subnet_Mask + "\n Gateway_IP: " + Gateway_IP + "\n DNS1: " + DNS1 + "\n DNS2: " + DNS2;
            }

        }
        /// <summary>
        /// Request body with a command name and one password.
        /// </summary>
        public class PW_Set
        {
            public string url { get; set; }
            public string pw { get; set; }
            public override string ToString()
            {
                return " pw: " + pw;
            }

        }
        /// <summary>
        /// Password request that also names one unit by its integer inv_id.
        /// </summary>
        public class INV_PW_Set
        {
            public string url { get; set; }
            public string pw { get; set; }
            public int inv_id { get; set; }
            public override string ToString()
            {
                return " pw: " + pw + " inv_id: " + inv_id;
            }


        }
        public class RES_Info
        {
            public int res { get; set; }

        }
        /// <summary>
        /// RS485 status reply; same lists as WiFi_Info without pw.
        /// </summary>
        public class RS485_Info
        {
            public List<string> sn { get; set; }
            public List<int> con_status { get; set; }
            public List<int> check_con { get; set; }
            public List<int> id { get; set; }


        }
        /// <summary>
        /// Body for both status helpers: the fixed command "app_con_req" plus the caller's mode.
        /// </summary>
        public class app_connection_request
        {
            public string url { get; set; }
            public string request { get; set; }
        }
        /// <summary>
        /// Wi-Fi failure fallback: five slots, con_status 1 for the first and 2 for the rest; id
        /// and pw are left null.
        /// </summary>
        public WiFi_Info WiFi_Info_no_result = new WiFi_Info()
        {
            sn = new List<string>() { "0", "0", "0", "0", "0" },
            con_status = new List<int> { 1, 2, 2, 2, 2 },
            check_con = new List<int> { 0, 0, 0, 0, 0 }

        };

        /// <summary>
        /// RS485 failure fallback; it differs from the Wi-Fi one only in its first con_status
        /// entry, which is 2.
        /// </summary>
        public RS485_Info RS485_Info_no_result = new RS485_Info()
        {
            sn = new List<string>() { "0", "0", "0", "0", "0" },
            con_status = new List<int> { 2, 2, 2, 2, 2 },
            check_con = new List<int> { 0, 0, 0, 0, 0 }

        };
        public class Net_Info
        {
            public string Interface { get; set; }

            public string Protocol { get; set; }

            public string IP_addr { get; set; }

            public string Subnet_Mask { get; set; }

            public string Gateway_IP { get; set; }

            public string DNS1 { get; set; }

            public string DNS2 { get; set; }

            public override string ToString()
            {
                return " Interface: " + Interface + "\n Protocol: " + Protocol + "\n IP_addr: " + IP_addr + "\n Subnet_Mask: " + Subnet_Mask + "\n Gateway_IP: " + Gateway_IP + "\n DNS1: " + DNS1 + "\n DNS2: " + DNS2;
            }

        }

        public class register_req
        {
            /// <summary>
            /// Preset public field that Json.NET serializes with the properties, so the command
            /// name always goes out.
            /// </summary>
            public string url = "dc1_user_reg";
            public string email { get; set; }
            public string pw { get; set; }
            public string plant_name { get; set; }
            public string country { get; set; }
            public string time_zone { get; set; }
        }

        /// <summary>
        /// ACTION -1 marks a failed registration call; callers get this same instance on every
        /// failure.
        /// </summary>
        public RES_Info2 no_res = new RES_Info2()
        {
            ACTION = -1
        };
        public class RES_Info2
        {
            public int ACTION { get; set; }

            public override string ToString()
            {
                // With one int argument this returns just that number, for example "-1".
                return string.Join(",", ACTION);
            }

        }


        public class PW_Set_Info
        {
            public int res { get; set; }

        }
        /// <summary>
        /// Per-unit outcome lists, id and result.
        /// </summary>
        public class PW_Set_Result_Info
        {
            public List<int> id { get; set; }
            public List<int> result { get; set; }
        }


        /// <summary>
        /// Posts {"url":"app_con_req","request":mode} to URL and returns the parsed reply, or
        /// WiFi_Info_no_result on any failure.
        /// </summary>
        private async Task<WiFi_Info> recieveWifi_Info(string mode, string URL)
        {

            try
            {
                var serialize_request = await Task.Run(() =>
                {

                    return JsonConvert.SerializeObject(new app_connection_request
                    {
                        url = "app_con_req",
                        request = mode
                    });
                });

                StringContent content = new StringContent(serialize_request, Encoding.UTF8, "application/json");
                // The client gets a 15-second timeout; if it expires, the request throws and the
                // catch returns the fallback.
                var client = new System.Net.Http.HttpClient();
                client.Timeout = TimeSpan.FromSeconds(15);
                HttpResponseMessage response = await client.PostAsync(URL, content);

                // A non-2xx status does not throw, so it is mapped to the fallback here.
                if (response.IsSuccessStatusCode)
                {
                    String resultContent = await response.Content.ReadAsStringAsync();
                    // A body of the JSON literal null makes this return null instead of the
                    // fallback.
                    var Content = JsonConvert.DeserializeObject<WiFi_Info>(response.Content.ReadAsStringAsync().Result);
                    return Content;
                }
                else
                {
                    return WiFi_Info_no_result;
                }
            }
            catch (Exception ex)
            {
                return WiFi_Info_no_result;
            }
        }
        /// <summary>
        /// Same flow as recieveWifi_Info, with an RS485_Info reply and RS485_Info_no_result as the
        /// fallback.
        /// </summary>
        private async Task<RS485_Info> recieveRS485_Info(String mode, String URL)
        {
            try
            {
                var serialize_request = await Task.Run(() =>
                {

                    return JsonConvert.SerializeObject(new app_connection_request
                    {
                        url = "app_con_req",
                        request = mode
                    });
                });

                StringContent content = new StringContent(serialize_request, Encoding.UTF8, "application/json");
                var client = new System.Net.Http.HttpClient();
                client.Timeout = TimeSpan.FromSeconds(15);
                HttpResponseMessage response = await client.PostAsync(URL, content);

                if (response.IsSuccessStatusCode)
                {
                    String resultContent = await response.Content.ReadAsStringAsync();
                    var Content = JsonConvert.DeserializeObject<RS485_Info>(response.Content.ReadAsStringAsync().Result);
                    return Content;
                }
                else
                {
                    return RS485_Info_no_result;
                }
            }

            catch (Exception ex)
            {
                return RS485_Info_no_result;
            }

        }
        /// <summary>
        /// Returns 0 when both Modbus calls finish without throwing and 1 otherwise. With no await,
        /// all the work runs on the caller's thread.
        /// </summary>
        private async Task<int> TestPort()
        {

            try
            {
                Modbus modbusdata = new Modbus();
                modbusdata.RecieveAndCheckd(1, 3, 101, 1);
                modbusdata.bytetovalue(modbusdata.recievedata, 1);
                return 0;
            }
            catch
            {
                return 1;
            }
        }

        /// <summary>
        /// Posts a register_req to Global.DC1_IP with a 5-second timeout and returns the reply's
        /// ACTION wrapper, or no_res (ACTION -1) on failure.
        /// </summary>
        private async Task<RES_Info2> recieveRES_Info(String first_name, String last_name, String email, String pw, String plant_name, String country, String time_zone)
        {
            try
            {
                var serialize_request = await Task.Run(() =>
                {

                    return JsonConvert.SerializeObject(new register_req
                    {
                        email = email,
                        pw = pw,
                        plant_name = plant_name,
                        country = country,
                        time_zone = time_zone
                    });
                });

                StringContent content = new StringContent(serialize_request, Encoding.UTF8, "application/json");
                var client = new System.Net.Http.HttpClient();
                client.Timeout = TimeSpan.FromSeconds(5);
                HttpResponseMessage response = await client.PostAsync(Global.DC1_IP, content);

                if (response.IsSuccessStatusCode)
                {
                    // If the reply has no ACTION property, the value becomes 0, not -1.
                    var Content = JsonConvert.DeserializeObject<RES_Info2>(response.Content.ReadAsStringAsync().Result);
                    return Content;
                }
                else
                {
                    return no_res;

                }
            }
        

            catch (Exception ex)
            {
         
                return no_res;
            }
        }


    }
}
