/*
 * Code-behind for a Xamarin.Forms page that reads data from a device by posting a JSON request to
 * a given URL and parsing the JSON reply into small list-shaped classes. The three fetch methods
 * build the same request body, differing only in the mode string, and wait at most 15 seconds for
 * an answer. On an HTTP error or any exception they return a shared placeholder object instead of
 * throwing. Reading is started when the page appears and again when the ID picker changes, and
 * Change_Language fills the page's labels from a string array.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Net.Http;
using Xamarin.Forms.PlatformConfiguration;

namespace Modbusbutton3
{
    public partial class DC1_InverterInfoPage : ContentPage
    {
        /// <summary>
        /// Every field is a list, so a reply carries several values per key; Newtonsoft matches
        /// JSON keys to these property names.
        /// </summary>
        public class RS485_Info
        {
            public List<string> sn { get; set; }
            public List<int> con_status { get; set; }
            public List<int> check_con { get; set; }
            public List<int> id { get; set; }
        }
        /// <summary>
        /// ToString appends a comma after every element, e.g. res ["ok","err"] gives "All res:
        /// ok,err,"; a null res makes the foreach throw NullReferenceException.
        /// </summary>
        public class Connection_Info_Wifi_Set_Resp
        {
            public List<String> res { get; set; }
            public override string ToString()
            {
                string temp = "";
                foreach (String i in res)
                {
                    temp = temp + i + ",";
                }
                return "All res: " + temp;
            }
        }

        /// <summary>
        /// Body of every POST here, serialized as {"url":"app_con_req","request":mode}.
        /// </summary>
        public class app_connection_request
        {
            public string url { get; set; }
            public string request { get; set; }
        }
        public class WiFi_Info_Search
        {
            public List<string> sn { get; set; }
            public override string ToString()
            {
                string sn = "";
                return " sn: " + sn;
            }
        }
        /// <summary>
        /// ToString needs all five lists non-null: the foreach throws NullReferenceException and
        /// string.Join throws ArgumentNullException on null, so the empty placeholder cannot be
        /// printed.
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
                string sn = "";
                string con_status_val = "";
                string check_con = "";
                string id = "";
                string pw = "";
                // sn gets a trailing comma while the Join results do not, e.g. sn ["A","B"] and id
                // [1,2] print " sn: A,B," and " id: 1,2".
                foreach (String i in this.sn)
                {
                    sn = sn + i + ",";
                }
                con_status_val = string.Join(",", this.con_status);
                check_con = string.Join(",", this.check_con);
                id = string.Join(",", this.id);
                pw = String.Join(",", this.pw);
                return " sn: " + sn + "\n con_status: " + con_status_val + "\n check_con: " + check_con + "\n id: " + id + "\n pw: " + pw;
            }
        }

        /// <summary>
        /// ToString returns only the id values joined by commas, e.g. "3,7"; status is left out.
        /// </summary>
        public class Grid_Lock_Info
        {
            public List<int> id { get; set; }
            public List<int> status { get; set; }
            public override string ToString()
            {
                string id_val = "";
                id_val = string.Join(",", this.id);
                return id_val;
            }
        }

        public class grid_get_res
        {
            public List<int> res { get; set; }
            public override string ToString()
            {
                string res_val = "";
                res_val = string.Join(",", this.res);
                return "all grid get res:" + res_val;
            }
        }
        /// <summary>
        /// url and request are public fields, which Newtonsoft serializes along with the index and
        /// id properties.
        /// </summary>
        public class grid_get_data
        {
            public List<int> index { get; set; }
            public List<int> id { get; set; }
            public string url = "grid_setting_get";
            public string request = "grid_index";
        }
        /// <summary>
        /// Serializes the request off the calling thread, posts it and parses a successful body
        /// into WiFi_Info. A non-success status, a timeout (TaskCanceledException), a network error
        /// or bad JSON all return WiFi_Info_no_result, whose lists are null, so callers tell
        /// failure apart by that instance, not by an exception.
        /// </summary>
        public async Task<WiFi_Info> getWIFISSID(string mode, string URL)
        {
            try
            {
                var app_connection_request_res_post = await Task.Run(() => JsonConvert.SerializeObject(new app_connection_request
                {
                    url = "app_con_req",
                    request = mode
                }));
                var content = new StringContent(app_connection_request_res_post, Encoding.UTF8, "application/json");//Using stringContent there is a overloaded function taking string, Encoding, String.
                // new TimeSpan(0, 0, 15) is 15 seconds; a fresh HttpClient is made for each call.
                HttpResponseMessage response = await new HttpClient() { Timeout = new TimeSpan(0, 0, 15) }.PostAsync(URL, content);//POST Request that accepts string and returns response message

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
            catch (Exception)
            {
                return WiFi_Info_no_result;
            }
        }
        /// <summary>
        /// Same steps as getWIFISSID, but the reply is parsed as RS485_Info and failures return
        /// RS485_Info_no_result.
        /// </summary>
        public async Task<RS485_Info> getWIFISSID_RS485(string mode, string URL)
        {
            try
            {
                var app_connection_request_res_post = await Task.Run(() => JsonConvert.SerializeObject(new app_connection_request
                {
                    url = "app_con_req",
                    request = mode
                }));
                var content = new StringContent(app_connection_request_res_post, Encoding.UTF8, "application/json");//Using stringContent there is a overloaded function taking string, Encoding, String.
                HttpResponseMessage response = await new HttpClient() { Timeout = new TimeSpan(0, 0, 15) }.PostAsync(URL, content);//POST Request that accepts string and returns response message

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
            catch (Exception)
            {
                return RS485_Info_no_result;
            }
        }

        /// <summary>
        /// Same steps again, parsing into Grid_Lock_Info and returning Grid_Lock_no_result on any
        /// failure.
        /// </summary>
        public async Task<Grid_Lock_Info> getgridlock(string mode, string URL)
        {
            try
            {
                var app_connection_request_res_post = await Task.Run(() => JsonConvert.SerializeObject(new app_connection_request
                {
                    url = "app_con_req",
                    request = mode
                }));
                var content = new StringContent(app_connection_request_res_post, Encoding.UTF8, "application/json");//Using stringContent there is a overloaded function taking string, Encoding, String.
                HttpResponseMessage response = await new HttpClient() { Timeout = new TimeSpan(0, 0, 15) }.PostAsync(URL, content);//POST Request that accepts string and returns response message

                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<Grid_Lock_Info>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    return Grid_Lock_no_result;
                }
            }
            catch (Exception)
            {
                return Grid_Lock_no_result;
            }
        }

        /// <summary>The collector's link to its inverters: the low byte of its register 101.</summary>
        public enum ConnectionType { RS485 = 1, Wifi = 2, Zigbee = 3, Modbus = 10, Mixed = 11 }

        byte id;
        byte Connection_Type;
        RS485_Info rs485_data;
        WiFi_Info wifi_data;
        Grid_Lock_Info Grid_Lock_List;
        /// <summary>
        /// Placeholders are made once per page and returned by reference on every failure, so a
        /// change made to one shows up in every later failed result.
        /// </summary>
        RS485_Info RS485_Info_no_result = new RS485_Info();
        WiFi_Info WiFi_Info_no_result = new WiFi_Info();
        Grid_Lock_Info Grid_Lock_no_result = new Grid_Lock_Info();
        /// <summary>
        /// Language texts; Change_Language reads only Lang_Output.
        /// </summary>
        string[] Lang_Output, Lang_Display, Lang_Inverterstate;

        /// <summary>Puts the texts of the chosen language on the page: Lang_Output[n] on the label Caption{n}.</summary>
        void Change_Language()
        {
            Title = Lang_Output[0];
            // Because n starts at 0, Lang_Output[0] is both the page title and the text of
            // Caption0.
            for (int n = 0; n < Lang_Output.Length; n++)
            {
                // FindByName looks up the x:Name in the page's namescope; a missing or non-Label
                // element fails the pattern match and is skipped, so extra array entries do no
                // harm.
                if (StackStart.FindByName<Label>("Caption" + n) is Label caption)
                    caption.Text = Lang_Output[n];
            }
        }

        /// <summary>Reads the page when it is shown.</summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, including a return to this page from another one, so the
            // data is read again each time.
            Getdata();
        }

        /// <summary>Reads the chosen inverter.</summary>
        void ID_PickerChanged(object sender, EventArgs e)
        {
            // A new picker choice starts a new read.
            GetData();
        }
    }
}
