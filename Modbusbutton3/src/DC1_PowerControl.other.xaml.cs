using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace Modbusbutton3
{
    // Second forms of DC1_PowerControl members, moved unchanged out of DC1_PowerControl.xaml.cs and .DateTime:
    // the settings and time replies as another firmware names them, and the clock read as a JSON
    // post to the full address (time_setting_get), which the page's URL (host and port, used by
    // its GET/POST helpers) cannot carry. Kept out of the build.
    public partial class DC1_PowerControl : ContentPage
    {
        /// <summary>
        /// The property names are the JSON keys of the settings response, so renaming one breaks
        /// the mapping from that key. Every value is held as a string.
        /// </summary>
        public class SFInfo_RES
        {
            public string PSenable { get; set; }
            public string PSfile { get; set; }
            public string PSmode { get; set; }
            public string PSpid { get; set; }
            public string PSpvcap { get; set; }
            public string PSrate { get; set; }
            public string PSsigncap { get; set; }
            public string PSurl { get; set; }

        }
        /// <summary>
        /// The property names are the JSON keys of the time settings response.
        /// </summary>
        public class Time_Info
        {
            public int time_rtc { get; set; }
            public int time_sync_enable { get; set; }
            public List<string> time_server_name { get; set; }
            public string time_zone { get; set; }
            public int time_period { get; set; }
            /// <summary>
            /// Builds a multi-line text of all fields. It throws NullReferenceException when
            /// time_server_name is null.
            /// </summary>
            public override string ToString()
            {
                string server = "";
                foreach (string name in time_server_name)
                {
                    // Every name is followed by a comma, including the last. For example, ["a",
                    // "b"] gives "a,b," and an empty list gives "".
                    server += (name) + ",";
                }
                return " time_rtc: " + time_rtc.ToString() + "\n time_sync_enable: " + time_sync_enable.ToString() + "\n time_server_name list: " + server + "\n time_zone: " + time_zone + "\n time_peroid: " + time_period.ToString() ;
            }
        }
        /// <summary>
        /// Asks the collector for its clock with a "time_setting_get" post. A non-success status or
        /// any exception returns Time_Info_no_result, and an exception also shows a connection
        /// alert first.
        /// </summary>
        private async System.Threading.Tasks.Task<Time_Info> PostRequest_Get_Time_Info(string URL) {
            Time_Info Returns;
            try {
                Time_Info_Get Time_Info_Get_data = new Time_Info_Get { url = "time_setting_get" };
                var json = await System.Threading.Tasks.Task.Run(() => JsonConvert.SerializeObject(Time_Info_Get_data));
                var httpContent = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                // PostAsync timeout in 5 sec 
                var httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(5) };
                var Response = await httpClient.PostAsync(URL, httpContent);
                if (Response.IsSuccessStatusCode) {
                    string Response_Content = await Response.Content.ReadAsStringAsync();
                    Returns = JsonConvert.DeserializeObject<Time_Info>(Response.Content.ReadAsStringAsync().Result);
                }
                else Returns = Time_Info_no_result;
            }
            catch (Exception fk) {
                await DisplayAlert("", "モバイル機器をデータコレクタに接続してください。 ", "ok");
                {
                    Returns = Time_Info_no_result;
                }
            }
            return Returns;
        }
    }
}
