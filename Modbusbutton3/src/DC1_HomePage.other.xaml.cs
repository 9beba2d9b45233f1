// Members of DC1_HomePage from another class of the same name (another app), or repeats of
// members built elsewhere: moved here unchanged and kept out of the build (see README.md).
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Diagnostics;
using System.Threading;
using System.Linq;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text;
using System.Net;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using Plugin.Geolocator.Abstractions;
using Plugin.Settings;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
 using Rg.Plugins.Popup.Pages;
            using (var httpClient = new HttpClient())
                using (var httpClient = new HttpClient())
            using (var httpClient = new HttpClient())
                using (var httpClient = new HttpClient())
                using (var httpClient = new HttpClient())

namespace Modbusbutton3
{
    public partial class DC1_HomePage
    {
        // from DC1_HomePage.xaml.cs (lines 703-722)
        private async Task<Energy_Info> PostRequest_Energy_Info(string request, string y, string m, string d)
        {
            // Sends a single multipart form field named jsonText. It holds a JSON object with the
            // device id and a date_time built by joining y, m and d with hyphens exactly as
            // passed, so any zero padding has to be done by the caller. The parsed reply is
            // returned without further checks.
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                // The header value is the token type and the access token separated by one space.
                // Both are read from Global each time the method runs, so a token refreshed
                // elsewhere takes effect on the next call.
                httpClient.DefaultRequestHeaders.Add("Authorization", Global.token_type + " " + Global.access_token);
                // After ten seconds PostAsync throws TaskCanceledException. This method has no
                // catch, so that exception, like any network exception, reaches the awaiting
                // caller.
                httpClient.Timeout = new TimeSpan(0, 0, 10);
                MultipartFormDataContent content = new MultipartFormDataContent();
                // The one-argument StringContentWithoutCharset constructor strips the Content-Type
                // header, so this form part carries no content type. The device id and the date
                // parts are inserted verbatim with no JSON escaping, so they must not contain
                // quotes or backslashes.
                content.Add(new StringContentWithoutCharset("{\"device_id\":\"" + Global.device_id + "\","
              
               +"\"date_time\":\"" + y + "-" + m + "-" + d + "\"" + "}"), "jsonText");
                // Any status code is accepted here: whatever body comes back is read and handed to
                // the deserializer.
                var response = await httpClient.PostAsync(Global.iSolarCloud_host + "/" + request, content);
                string result = await response.Content.ReadAsStringAsync();
                System.Diagnostics.Debug.WriteLine("Energy_Info result = " + result);
                // Json.NET returns null for an empty body and throws JsonReaderException for text
                // that is not JSON, so callers can get null or an exception as well as an object.
                Energy_Info DeserializedE = JsonConvert.DeserializeObject<Energy_Info>(result);
                return DeserializedE;
            }
        }
        // from DC1_HomePage.xaml.cs (lines 607-697)
        private async void MonthPickerChanged(object sender, EventArgs e)
        {
            // Task.Delay(1) makes the handler yield first, so the code that raised the event
            // carries on. The loop then polls Is_Constructor every 22 ms, and the chart is redrawn
            // only once that flag is false.
            await Task.Delay(1);
            while(Is_Constructor == true){			
                await Task.Delay(22);
            }
            Refresh_Draw_Picker();
        }

        /// <summary>
        /// Same wait-then-redraw pattern as MonthPickerChanged. After the redraw it sets which
        /// pickers are visible for the selected period.
        /// </summary>
        private async void TimeSelectPickerChanged(object sender, EventArgs e)
        {
            await Task.Delay(1);

            while (Is_Constructor == true)
            {
                await Task.Delay(22);
            }
            // The redraw runs before the visibility changes below, so it sees the pickers as they
            // were before this selection.
            Refresh_Draw_Picker();
            if(TimeSelectPicker.SelectedIndex != 0)
            {
                // For any period other than index 0, YearPicker is shown only when Buttons is
                // rotated 90 degrees, Global.horizontalgrid is 1, or the device is a phone.
                if(Buttons.Rotation == 90 || Global.horizontalgrid == 1
                || Device.Idiom == TargetIdiom.Phone)
                    YearPicker.IsVisible = true;
                else
                    YearPicker.IsVisible = false;
            }
            else
            {
                YearPicker.IsVisible = false;
            }
            // The order of these two blocks matters. For index 2, the else branch here first hides
            // the year title, Year20Picker and MonthPicker, and the block below shows the title
            // and Year20Picker again, leaving MonthPicker hidden. For index 3 all three stay
            // hidden.
            if(TimeSelectPicker.SelectedIndex == 1)
            {
                eyeartitle_year.IsVisible = true;
                Year20Picker.IsVisible = true;
                MonthPicker.IsVisible = true;
            }
            else
            {
                eyeartitle_year.IsVisible = false;
                Year20Picker.IsVisible = false;
                MonthPicker.IsVisible = false;
            }
            if(TimeSelectPicker.SelectedIndex == 2)
            {
                eyeartitle_year.IsVisible = true;
                Year20Picker.IsVisible = true;
            }
        }

        /// <summary>
        /// Same polling as the other handlers, with an extra 200 ms pause before the redraw.
        /// </summary>
        private async void DayPickerChanged(object sender, EventArgs e)
        {
            await Task.Delay(1);
            while(Is_Constructor == true){			
                await Task.Delay(22);
            }
            await Task.Delay(200);
            
            Refresh_Draw_Picker();
        }

        /// <summary>
        /// Indexes 0 and 1 both rebuild MonthPicker as the twelve items "1" to "12" and select the
        /// first one. Clearing first keeps repeated changes from appending duplicate months. Any
        /// other index leaves MonthPicker as it was.
        /// </summary>
        private void YearPickerChanged(object sender, EventArgs e)
        {
            
            if(YearPicker.SelectedIndex == 0)
            {
                MonthPicker.Items.Clear();
                //---------------------------
                for (var i = 0; i < 12; i++)
                {
                    MonthPicker.Items.Add((i+1).ToString());
                }
                MonthPicker.SelectedIndex = 0;
            }
            else if (YearPicker.SelectedIndex == 1)
            {
                MonthPicker.Items.Clear();
                //---------------------------
                for (var i = 0; i < 12; i++)
                {
                    MonthPicker.Items.Add((i+1).ToString());
                }
                MonthPicker.SelectedIndex = 0;
            }
        }
        // from DC1_HomePage.xaml.cs (lines 580-605)
        private async Task<string> PostRequest_Download_File(string request, string y, string m, string d)
        {
            // Returns the raw response body as a string, or null when anything throws (timeout,
            // network error), so callers must handle null. The JSON is added as an unnamed form
            // part with a fixed device_type and a search_year_month made by joining y, m and d
            // with hyphens.
            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Add("Authorization", Global.token_type + " " + Global.access_token + "");
                    httpClient.Timeout = new TimeSpan(0, 0, 10);
                    MultipartFormDataContent content = new MultipartFormDataContent();
                    content.Add(new StringContentWithoutCharset("{\"device_id\":\"" + Global.device_id + "\",\"device_type\":\"14\"," + "\"search_year_month\":\"" + y + "-" + m + "-" + d + "\"}"));
                    var response = await httpClient.PostAsync(Global.iSolarCloud_host + "/" + request, content);
                    string Result = await response.Content.ReadAsStringAsync();
                    System.Diagnostics.Debug.WriteLine("Make_img_Route = " + Result);
                    return Result;
                }
            }
            catch
            {
                return null;
            }            
        }
        // from DC1_HomePage.xaml.cs (lines 543-574)
        private async void TimePicker_CheckedChanged(object sender, int e)
        {
			await Task.Delay(1);
			while(Is_Constructor == true){			
                await Task.Delay(22);
            }
            // The four branches all do the same thing. The chart is redrawn only when the selected
            // item equals one of Lang_Output entries 8 to 11; any other selection leaves it
            // unchanged.
            if(TimePicker.SelectedItem == Lang_Output[8])
			{
				Refresh_Draw_Picker();
			}
			else if(TimePicker.SelectedItem == Lang_Output[9])
			{
				Refresh_Draw_Picker();
			}
			else if(TimePicker.SelectedItem == Lang_Output[10])
			{
                Refresh_Draw_Picker();
			}
			else if(TimePicker.SelectedItem == Lang_Output[11]){
				
				Refresh_Draw_Picker();
			}
		}

        /// <summary>
        /// Same pattern as MonthPickerChanged: yield, wait while Is_Constructor is true, then
        /// redraw.
        /// </summary>
        private async void Year20PickerChanged(object sender, EventArgs e)
        {
            await Task.Delay(1);
            while(Is_Constructor == true){			
                await Task.Delay(22);
            }
            Refresh_Draw_Picker();
        }
        // from DC1_HomePage.xaml.cs (lines 305-523)
        private class File_Info
        {
            public string status { get; set; }
            public string fileSize { get; set; }
            public string fileName { get; set; }
        }
		
        /// <summary>
        /// Every field is a string, so numeric values from the server reach consumers as text and
        /// have to be parsed where they are used.
        /// </summary>
        public class Energy_Data {
			
			public string eday { get; set; }
            public string emonth { get; set; }
            public string eyear { get; set; }
            public string e_total { get; set; }
            public string p_total { get; set; }
            public string status { get; set; }
            public string message { get; set; }
            public string day_power_sum { get; set; }
            public string month_power_sum { get; set; }
            public string total_power { get; set; }
            public string data_time { get; set; }
            public string info { get; set; }

		}

        /// <summary>
        /// energyDetail and powerDetail are doubles. If the JSON omits them they stay 0; if the
        /// JSON holds a value that cannot convert to a number, deserialization throws.
        /// </summary>
        public class Energy_Info {

            public string status { get; set; }
            public string info { get; set; }
            public string message { get; set; }
            public Energy_Data result_data { get; set; }
            public double energyDetail { get; set; }
            public double powerDetail { get; set; }
		}

        /// <summary>
        /// The two date strings of a time-range reply, kept as text exactly as the server sends
        /// them.
        /// </summary>
        public class TimeRange_Data
        {

            public string date2 { get; set; }
            public string date1 { get; set; }
            
        }

        public class TimeRange_Info
        {

            public string status { get; set; }
            public string info { get; set; }
            public string message { get; set; }
            public TimeRange_Data result_data { get; set; }
        }

        /// <summary>
        /// Payload of a grid-lock reply: a fault description and a model name, both as text.
        /// </summary>
        public class One_Grid_Lock_Data
        {

            public string fault_info { get; set; }
            public string model_name { get; set; }

        }

        /// <summary>
        /// result_code is an int that PostRequest below can overwrite after parsing. It becomes -3
        /// for one case and -2 on a non-success HTTP status, so it does not always hold the
        /// server's value.
        /// </summary>
        public class Grid_Lock_Info
        {

            public int result_code { get; set; }
            public string status { get; set; }
            public string info { get; set; }
            public string message { get; set; }
            public One_Grid_Lock_Data result_data { get; set; }
            
        }

        /// <summary>
        /// The property tilte is used exactly as written. Deserialization fills it only if the JSON
        /// key matches that name.
        /// </summary>
        public class Meter_Data
        {
            public string energy_percent { get; set; }
            public string power_all { get; set; }
            public string power_buy_power { get; set; }
            public string power_load_power { get; set; }
            public string power_pv_power { get; set; }
            public string record_time { get; set; }
            public string tilte { get; set; }
        }

        /// <summary>
        /// result_data is a list, so one reply can carry several Meter_Data records. It is null if
        /// the key is absent.
        /// </summary>
        public class Meter_Info
        {
            public int result_code { get; set; }
            public string result_msg { get; set; }
            public string success { get; set; }
            public List<Meter_Data> result_data { get; set; }
        }

        /// <summary>
        /// Issues a GET that carries user_id and ps_key in the query string. Any exception is
        /// turned into the No_TimeRange_Info fallback instead of being thrown.
        /// </summary>
        private async Task<TimeRange_Info> PostRequest_TimeRange_Info(string request)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {

                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Add("Authorization", Global.token_type + " " + Global.access_token);
                    httpClient.Timeout = new TimeSpan(0, 0, 10);
                    // The query values are concatenated without URL encoding, so Global.id and
                    // Global.PSKey must not contain '&', '=', '#' or spaces.
                    var response = await httpClient.GetAsync(Global.iSolarCloud_host + "/queryDevDateTimeRange.json?"+"user_id="+Global.id+"&"+ "ps_key="+Global.PSKey);
                    string result = await response.Content.ReadAsStringAsync();
                    System.Diagnostics.Debug.WriteLine("server_info result = " + result);
                    TimeRange_Info DeserializedUser = JsonConvert.DeserializeObject<TimeRange_Info>(result);
                    return DeserializedUser;
                }
            }
            catch
            {
                // Every failure returns the same shared No_TimeRange_Info object rather than null
                // or a fresh instance.
                return No_TimeRange_Info;
            }
            
        }

        /// <summary>
        /// StringContent normally sends "text/plain; charset=utf-8". The first constructor removes
        /// Content-Type entirely. The second replaces it with the bare media type, so
        /// "application/json" is sent without the "; charset=utf-8" suffix.
        /// </summary>
        private class StringContentWithoutCharset : StringContent
        {
            public StringContentWithoutCharset(string content)
                : base(content)
            {

                Headers.Remove("Content-Type");
            }
            public StringContentWithoutCharset(string content, string contentType)
                : base(content, Encoding.UTF8, contentType)
            {

                // The MediaTypeHeaderValue constructor throws FormatException for a malformed
                // media type. Because it is built before the header is removed, a bad argument
                // leaves the object unconstructed.
                MediaTypeHeaderValue contentTypeVal = new MediaTypeHeaderValue(contentType);
                Headers.Remove("Content-Type");
                Headers.ContentType = contentTypeVal;
            }
        }

        private async Task<Grid_Lock_Info> PostRequest(string URL, string cmd)
        {
            // Unlike PostRequest_Grid_Lock_List, this method has no try/catch, so timeouts and
            // network exceptions propagate to the caller.
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Add("Authorization", Global.token_type + " " + Global.access_token);
                httpClient.Timeout = new TimeSpan(0, 0, 10);
                string Url = "Dev_Alerts_by_DEVICE_DETAIL.json?";
                // Sends a GET to a fixed path. cmd becomes the fault_id value, and ps_key is built
                // as PSKey + "_14_" + device_id, so PSKey "P" and device id "5" give "P_14_5".
                // Values are not URL-encoded.
                var response = await httpClient.GetAsync(Global.iSolarCloud_host + "/" + Url + "user_id=" + Global.id + "&ps_id=" + Global.ps_id +
                                                                        "&device_id=" + Global.device_id +
                                                                        "&device_type=14&fault_id=" + cmd +
                                                                        "&ps_key=" + Global.PSKey + "_14_" + Global.device_id);
                string result = await response.Content.ReadAsStringAsync();
                // Logs the full request URL for debugging. The Authorization header is not part of
                // the logged text.
                System.Diagnostics.Debug.WriteLine(Global.iSolarCloud_host + "/" + Url + "user_id=" + Global.id + "&ps_id=" + Global.ps_id +
                                                                        "&device_id=" + Global.device_id +
                                                                        "&device_type=14&fault_id=" + cmd +
                                                                        "&ps_key=" + Global.PSKey + "_14_" + Global.device_id);
                if (response.IsSuccessStatusCode)
                {
                    System.Diagnostics.Debug.WriteLine("Grid_Lock_Info result = " + result);
                    Grid_Lock_Info DeserializedUser = JsonConvert.DeserializeObject<Grid_Lock_Info>(result);
                    // A reply with result_code 1 for cmd "A00" is reported to the caller as -3
                    // instead of 1, so callers see -3 for that one combination.
                    if ((DeserializedUser.result_code == 1) && (cmd == "A00"))
                    {
                        DeserializedUser.result_code = -3;
                    }
                    return DeserializedUser;
                }
                else
                {
                    // This changes the shared no_res_Grid object. Because
                    // PostRequest_Grid_Lock_List returns the same object on failure, its
                    // result_code stays -2 there too until something else changes it.
                    no_res_Grid.result_code = -2;
                    return no_res_Grid;
                }
            }
        }

        /// <summary>
        /// GET variant without a fault_id. On success the parsed reply is also stored in
        /// Grid_Lock_List. On any exception no_res_Grid is returned and Grid_Lock_List keeps its
        /// previous value.
        /// </summary>
        private async Task<Grid_Lock_Info> PostRequest_Grid_Lock_List()
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Add("Authorization", Global.token_type + " " + Global.access_token);
                    httpClient.Timeout = new TimeSpan(0, 0, 10);

                    string url = Global.iSolarCloud_host + "/Dev_Alerts_by_DEVICE.json?user_id=" + Global.id + "&ps_id=" + Global.ps_id + "&device_id=" + Global.device_id + "&device_type=14&ps_key=" + Global.PSKey + "_14_" + Global.device_id;
                    var response = await httpClient.GetAsync(url);
                    string result = await response.Content.ReadAsStringAsync();
                    Debug.WriteLine("Grid_Lock_Info result = " + result);
                    Grid_Lock_Info DeserializedUser = JsonConvert.DeserializeObject<Grid_Lock_Info>(result);
                    // The field is assigned before returning so that other code reading
                    // Grid_Lock_List sees the latest reply. If the body parses to null, the field
                    // becomes null.
                    Grid_Lock_List = DeserializedUser;
                    return DeserializedUser;
                }
            }
            catch
            {
                return no_res_Grid;
            }
        }
        /// <summary>
        /// Runs only while Global.nowpage is 0. It logs the fault info when result_code is 1 and
        /// otherwise logs the code. It changes no UI; its lasting effect is the Grid_Lock_List
        /// refresh done inside PostRequest_Grid_Lock_List.
        /// </summary>
        protected async void Update_Grid_Lock_List() // Grid Lock Relative
        {
            if (Global.nowpage == 0)
            {
                DC1_HomePage.Grid_Lock_Info grid_data = await PostRequest_Grid_Lock_List();
                if (grid_data.result_code == 1)
                {
                    System.Diagnostics.Debug.WriteLine("Grid_Lock_Status = " + grid_data.result_data.fault_info);
                }
                else
                {
                    System.Diagnostics.Debug.WriteLine("result_code = " + grid_data.result_code);
                }
            }
        }
        // from DC1_HomePage.xaml.cs (lines 136-182)
        public async Task<int> Update_Date_Picker()
        {
            await Task.Delay(1);

            DateTime theDate = DateTime.Now;
            string[] TimeRenge;
            TimeRenge = Global.CurrentDate.Split('.');
            // Global.CurrentDate must be three dot-separated integers in year.month.day order.
            // Otherwise int.Parse throws FormatException, or the DateTime constructor throws
            // ArgumentOutOfRangeException, and the exception surfaces through the returned Task.
            DateTime GlobalDate = new DateTime(int.Parse(TimeRenge[0])
                                              , int.Parse(TimeRenge[1])
                                              , int.Parse(TimeRenge[2]));
            thisyear = theDate.Year;
            thismonth = theDate.Month;
            today = theDate.Day;
            // Each part is clamped against today on its own, so the result is not necessarily the
            // earlier of the two dates. If the stored year is lower but its month is higher than
            // the current month, the year comes from the stored date and the month from today.
            lastyear = Math.Min(GlobalDate.Year,thisyear);
            lastmonth = Math.Min(GlobalDate.Month,thismonth);
            lastday = Math.Min(GlobalDate.Day,today);
            if(Global.CurrentDate == "")
            {
                lastyear = thisyear;
                lastmonth = thismonth;
                lastday = today;
            }

            // Items are selected by their text, so each picker needs a matching item string, such
            // as "7" for month 7.
            YearPicker.SelectedItem = lastyear.ToString();
            MonthPicker.SelectedItem = lastmonth.ToString();
            DayPicker.SelectedItem = lastday.ToString();

            Year20Picker.SelectedItem = "1998";
            // Reads the values back through SelectedIndex. If a picker ended up with no selection,
            // the index is -1 and the indexer throws.
            date = Int32.Parse(DayPicker.Items[DayPicker.SelectedIndex]);
            month = Int32.Parse(MonthPicker.Items[MonthPicker.SelectedIndex]);
            year = Int32.Parse(YearPicker.Items[YearPicker.SelectedIndex]);

            Refresh_Draw_Picker();

            // Always returns 0; callers await this method only to know that the pickers and chart
            // were updated.
            return 0;
        }
        // from DC1_HomePage.xaml.cs (lines 85-113)
        private async Task<Meter_Info> PostRequest_info_meter(string URL, string mode)
        {
            // The GET is always sent, but the body is read only when mode is "Hour" or "Min". For
            // any other mode the response is ignored and the shared Meter_Info_no_result object is
            // returned. There is no catch, so timeouts propagate to the caller.
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Add("Authorization", Global.token_type + " " + Global.access_token);
                httpClient.Timeout = new TimeSpan(0, 0, 10);
                var response = await httpClient.GetAsync(Global.iSolarCloud_host + "/" + URL);
                if (mode == "Hour" || mode == "Min")
                {
                    string result = await response.Content.ReadAsStringAsync();
                    System.Diagnostics.Debug.WriteLine("Meter_Info result = " + result);
                    Meter_Info DeserializedMeter_Info = JsonConvert.DeserializeObject<Meter_Info>(result);
                    return DeserializedMeter_Info;
                }
                else
                {
                    return Meter_Info_no_result;
                }
            }
        }
        // from DC1_HomePage.xaml.cs (lines 75-75)
        static bool Is_OnAppearing = false;
        // from DC1_HomePage.Links.xaml.cs (lines 72-82)
        /// <summary>
        /// Request body posted as JSON to Global.DC1_IP. The property names become the JSON keys.
        /// </summary>
        public class app_home_req
		{
			public string request { get; set; }
			public string y { get; set; }
			public string m { get; set; }
            public string d { get; set; }
            public string id { get; set; }
        }
        // from DC1_HomePage.DatePickers.xaml.cs (lines 566-581)

        public class app_home_req
        {
            /// <summary>
            /// Access_key is an int, so Json.NET writes it as a JSON number; the other keys are
            /// written as strings, with names exactly as spelled here.
            /// </summary>
            public int Access_key { get; set; }
            public string Msg_type { get; set; }
            public string Msg_id { get; set; }
            public string Request { get; set; }
            public string Year { get; set; }
            public string Month { get; set; }
            public string Day { get; set; }
        }

        // from DC1_HomePage.DatePickers.xaml.cs (lines 19-99)
        private async Task<Energy_Info> PostRequest_Energy_Info(
            string request,
            string y,
            string m,
            string d)
        {
            // Starts from an empty Energy_Info, so any exception or any status other than 200
            // gives an object whose fields are all null or 0. The empty catch means this method
            // never throws.
            Energy_Info RetEnergy = new Energy_Info();
            try
            {
                // The timeout is set on the shared client MainPage.hc, so it applies to every
                // request sent through that client, not just this one.
                MainPage.hc.Timeout = TimeSpan.FromSeconds(10);
                app_home_req register_req = new app_home_req
                {
                    Access_key = Set_Page.Access_key,
                    Msg_type = "request",
                    Msg_id = "Energy_Info",
                    Request = request,
                    Year = y,
                    Month = m,
                    Day = d
                };
                // The request object is serialized on a thread-pool task, and the JSON string is
                // awaited before posting.
                string serializeobject = await Task.Run(() => JsonConvert.SerializeObject(register_req));

                // The body is sent as JSON with Content-Type "application/json; charset=utf-8" to
                // the /app/gettemp path under Set_Page.Http_Address.
                var response_1 = await MainPage.hc.PostAsync(Set_Page.Http_Address + "/app/gettemp",
                    new StringContent(serializeobject, Encoding.UTF8, "application/json"));

                // Only 200 counts as success. Any other status, including other 2xx codes, leaves
                // the empty default to be returned.
                if (response_1.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string jsonContent = await response_1.Content.ReadAsStringAsync();
                    RetEnergy = JsonConvert.DeserializeObject<Energy_Info>(jsonContent);
                    Debug.WriteLine("PostRequest_Energy_Info成功");
                }
            }
            catch
            {
            }
            return RetEnergy;
        }


        /// <summary>
        /// Same request shape as PostRequest_Energy_Info, with the same Msg_id, but the three date
        /// fields are fixed at "0". Serialization runs inline instead of through Task.Run. Failures
        /// likewise return an empty object.
        /// </summary>
        private async Task<TimeRange_Info> PostRequest_TimeRange_Info(
            string request)        
        {
            TimeRange_Info RetEnergy = new TimeRange_Info();
            try
            {
                MainPage.hc.Timeout = TimeSpan.FromSeconds(10);
                app_home_req register_req = new app_home_req
                {
                    Access_key = Set_Page.Access_key,
                    Msg_type = "request",
                    Msg_id = "Energy_Info",
                    Request = request,
                    Year = "0",
                    Month = "0",
                    Day = "0"
                };
                string serializeobject = JsonConvert.SerializeObject(register_req);

                var response_1 = await MainPage.hc.PostAsync(Set_Page.Http_Address + "/app/gettemp",
                    new StringContent(serializeobject, Encoding.UTF8, "application/json"));

                if (response_1.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string jsonContent = await response_1.Content.ReadAsStringAsync();
                    RetEnergy = JsonConvert.DeserializeObject<TimeRange_Info>(jsonContent);
                    Debug.WriteLine("PostRequest_Energy_Info成功");
                }
            }
            catch
            {
            }
            return RetEnergy;
        }
        // from DC1_HomePage.Download.xaml.cs (lines 203-441)
        /// <summary>
        /// Handles a picker change by loading the selected period's energy data and redrawing both
        /// charts. The overlay is shown first, so every early return below hides it again.
        /// </summary>
        private async void pickerchanged(object sender, EventArgs e)
        {

            // Both start as empty placeholders. They are replaced inside whichever period branch
            // succeeds and are discarded on every early return.
            DrawModel param = new DrawModel();
            OxyPlot.PlotModel td = new OxyPlot.PlotModel();



            overlay.IsVisible = true;
            overlay_text.Text = "Loading data...";
            overlay_text.HorizontalOptions = LayoutOptions.Center;
            loading.IsRunning = true;


            // The overlay text is 18 points on iOS and 13 on other platforms.
            if (Device.OS == TargetPlatform.iOS)
                overlay_text.FontSize = 18;
            else
                overlay_text.FontSize = 13;



            // The picker index is converted to a 1-based id: the first entry gives 1, and no
            // selection (-1) gives 0.
            Global.inverter_id = InverterPicker.SelectedIndex + 1;


            // The daily branch needs index 0 plus a selection in all three date pickers. If index
            // 0 is chosen but a picker is empty, none of the later conditions match, so control
            // falls through to the final else, which only hides the overlay.
            if (TimeSelectPicker.SelectedIndex == 0 && YearPicker.SelectedIndex != -1 && MonthPicker.SelectedIndex != -1 && DayPicker.SelectedIndex != -1)
            {
                Energy_Info read_data;
                try
                {
                    read_data = await PostRequest_daily();
                }
                catch
                {
                    overlay.IsVisible = false;
                    loading.IsRunning = false;
                    return;
                }

                // status is compared as text. "No Data" and the codes "-1" and "-2" each stop the
                // handler with an alert; anything else is treated as drawable data.
                if (read_data.status.ToString() == "No Data")
                {
                    // In this daily branch the alert is awaited before the overlay is hidden, so
                    // the overlay stays up behind the alert until it is dismissed. The other
                    // branches hide the overlay first.
                    await DisplayAlert("", "No Data", "OK");
                    overlay.IsVisible = false;
                    loading.IsRunning = false;
                    return;
                }
                else if (read_data.status.ToString() == "-1" || read_data.status.ToString() == "-2")
                {
                    await DisplayAlert("", "Please check the connectivity between APP and Data Collector", "OK");
                    overlay.IsVisible = false;
                    loading.IsRunning = false;
                    return;
                }
                else
                {
                    try
                    {
                        // The DrawModel overload is chosen by how many indexes are passed: three
                        // for a day, two for a month, the Year20Picker index for a year, and none
                        // for the 20-year view.
                        param = new DrawModel(read_data, YearPicker.SelectedIndex, MonthPicker.SelectedIndex, DayPicker.SelectedIndex);

                        td = DrawBarGraph(param);
                    }
                    catch
                    {
                        overlay.IsVisible = false;
                        loading.IsRunning = false;
                        System.Diagnostics.Debug.WriteLine("Reading Data Error");
                        return;
                    }
                }
            }
            //monthly
            else if (TimeSelectPicker.SelectedIndex == 1 && YearPicker.SelectedIndex != -1 && MonthPicker.SelectedIndex != -1)
            {
                Energy_Info read_data;

                try
                {
                    read_data = await PostRequest_Monthly();
                }
                catch
                {
                    overlay.IsVisible = false;
                    loading.IsRunning = false;
                    return;
                }
                if (read_data.status.ToString() == "No Data")
                {
                    overlay.IsVisible = false;
                    loading.IsRunning = false;
                    await DisplayAlert("", "No Data", "OK");
                    return;
                }
                else if (read_data.status.ToString() == "-1" || read_data.status.ToString() == "-2")
                {
                    overlay.IsVisible = false;
                    loading.IsRunning = false;
                    await DisplayAlert("", "Please check the connectivity between APP and Data Collector", "OK");
                    return;
                }
                else
                {
                    param = new DrawModel(read_data, YearPicker.SelectedIndex, MonthPicker.SelectedIndex);

                    td = DrawBarGraph(param);
                }
            }
            //year
            else if (TimeSelectPicker.SelectedIndex == 2 && Year20Picker.SelectedIndex != -1)
            {
                // The yearly branch depends only on Year20Picker having a selection; the other
                // date pickers are not checked.
                Energy_Info read_data; 

                try
                {
                    read_data = await PostRequest_Year();
                }
                catch
                {
                    overlay.IsVisible = false;
                    loading.IsRunning = false;
                    return;
                }
                if (read_data.status.ToString() == "No Data")
                {
                    overlay.IsVisible = false;
                    loading.IsRunning = false;
                    await DisplayAlert("", "No Data", "OK");
                    return;
                }
                else if (read_data.status.ToString() == "-1" || read_data.status.ToString() == "-2")
                {
                    overlay.IsVisible = false;
                    loading.IsRunning = false;
                    await DisplayAlert("", "Please check the connectivity between APP and Data Collector", "OK");
                    return;
                }
                else
                {
                    try
                    {
                        param = new DrawModel(read_data, Year20Picker.SelectedIndex);

                        td = DrawBarGraph(param);
                    }
                    catch
                    {
                        overlay.IsVisible = false;
                        loading.IsRunning = false;
                        System.Diagnostics.Debug.WriteLine("Reading Data Error");
                        return;
                    }

                }
            }
            //20y
            else if (TimeSelectPicker.SelectedIndex == 3)
            {
                // The 20-year branch needs no picker selection at all.
                Energy_Info read_data;
                try
                {
                    read_data = await PostRequest_20y();
                }
                catch
                {
                    overlay.IsVisible = false;
                    loading.IsRunning = false;
                    return;
                }
                if (read_data.status.ToString() == "No Data")
                {
                    overlay.IsVisible = false;
                    loading.IsRunning = false;
                    await DisplayAlert("", "No Data", "OK");
                    return;
                }
                else if (read_data.status.ToString() == "-1" || read_data.status.ToString() == "-2")
                {
                    overlay.IsVisible = false;
                    loading.IsRunning = false;
                    await DisplayAlert("", "Please check the connectivity between APP and Data Collector", "OK");
                    return;
                }
                else
                {
                    try
                    {
                        param = new DrawModel(read_data);

                        td = DrawBarGraph(param);
                    }
                    catch
                    {
                        overlay.IsVisible = false;
                        loading.IsRunning = false;
                        System.Diagnostics.Debug.WriteLine("Reading Data Error");
                        return;
                    }

                }
            }
            else
            {
                // Reached when no period branch matches, for example when a required picker has no
                // selection. Nothing is drawn.
                overlay.IsVisible = false;
                loading.IsRunning = false;
                return;
            }
            try
            {
                // The same PlotModel td is handed to both views. The overlay is hidden right after
                // the first chart, so the user can already see plot during the one-second wait
                // before plot2 is updated.
                plot.Patch(td);
                plot.IsVisible = true;

                overlay.IsVisible = false;
                loading.IsRunning = false;

                await Task.Delay(TimeSpan.FromSeconds(1));

                plot2.Patch(td);
                plot2.IsVisible = true;
            }
            catch
            {
                overlay.IsVisible = false;
                loading.IsRunning = false;
                System.Diagnostics.Debug.WriteLine("Reading Data Error");
            }
      }
        // from DC1_HomePage.TimePickers.xaml.cs (lines 12-15)
		public DC1_HomePage ()
		{
			// Builds the page's controls from its XAML; the constructor does nothing else.
			InitializeComponent ();
		}
        // from DC1_HomePage.Requests.xaml.cs (lines 86-227)
		async void UpdateLanguage(DC1_MainPage sender, string arg)
		{
			// language is set only once, on the first call while it is still null. Names are
			// lowercased before matching, and "zh-hant" is tested before "zh" because it also
			// starts with "zh". So "zh-Hant-TW" gives "tw", "zh-CN" gives "zh", "es-MX" gives
			// "es", and an unlisted culture such as "fr-FR" gives "en".
			if (language == null)
			{
				if (CultureInfo.CurrentCulture.Name.ToLower().StartsWith("en"))
				{
					language = "en";
				}
				else if (CultureInfo.CurrentCulture.Name.ToLower().StartsWith("zh-hant"))
				{
					language = "tw";
				}
				else if (CultureInfo.CurrentCulture.Name.ToLower().StartsWith("zh"))
				{
					language = "zh";
				}
				else if (CultureInfo.CurrentCulture.Name.ToLower().StartsWith("es"))
				{
					language = "es";
				}
				else
				{
					language = "en";
				}
				// t is started only on this first call. Later calls restart it only when it has
				// stopped.
				t.Start();
			}
			// The 200 branch and the other-nonzero branch behave the same way: record the code,
			// restart t if it has stopped, rerun OnAppearingAsync_second once after a failure,
			// then refresh the state text.
			if (Status_Code == 200)
			{
				Old_Status_Code = Status_Code;
				if (!t.IsRunning)
				{
					t.Reset();
					t.Start();
				}
				if (Old_fail_Status_Code == 1)
				{
					// The flag is cleared before the await, so a second call arriving while
					// OnAppearingAsync_second is still running sees 0 and does not start it again.
					Old_fail_Status_Code = 0;
					// Runs OnAppearingAsync_second on a thread-pool thread instead of the calling
					// thread.
					await Task.Run(() => OnAppearingAsync_second());
				}
				ActiveStateText();
			}
			else if ((Status_Code > 200 || Status_Code < 200) && Status_Code != 0)
			{
				Old_Status_Code = Status_Code;
				System.Diagnostics.Debug.WriteLine(Old_Status_Code);
				if (!t.IsRunning)
				{
					t.Reset();
					t.Start();
				}
				if (Old_fail_Status_Code == 1)
				{
					Old_fail_Status_Code = 0;
					await Task.Run(() => OnAppearingAsync_second());
				}
				ActiveStateText();
			}
			else if (Status_Code == 0)
			{
				// Status_Code 0 leaves Old_Status_Code alone and shows a badge for the last
				// recorded code. For example, -2 followed by 0 gives the red badge with
				// Lang_ErrInv[13]. Codes other than -1, -2 and -3 leave the label as it is. The
				// update is posted to the main thread and runs after this method returns.
				Device.BeginInvokeOnMainThread(() => {
					switch (Old_Status_Code)
					{
						case -1:
							invstatusvalue.BackgroundColor = Color.FromHex("#002060");
							invstatusvalue.Text = Lang_Display[70];
							break;
						case -2:
							invstatusvalue.BackgroundColor = Color.FromHex("#f50031");
							invstatusvalue.Text = Lang_ErrInv[13];
							break;
						case -3:
							invstatusvalue.BackgroundColor = Color.FromHex("#f50031");
							invstatusvalue.Text = Lang_ErrInv[17];
							break;
						default:
							break;
						}
					});
			}
		}

		private void __InitComponentRuntime()
		{
			// Loads the XAML at run time. Each FindByName below binds a field to the element whose
			// x:Name matches the given string exactly, so renaming an element in the XAML requires
			// changing its string here.
			Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(DC1_HomePage));
			homeproduction = this.FindByName<Image>("homeproduction");
			production = this.FindByName<Label>("production");
			productvalue = this.FindByName<Label>("productvalue");
			energytoday = this.FindByName<Label>("energytoday");
			energyvalue = this.FindByName<Label>("energyvalue");
			invstatus = this.FindByName<Label>("invstatus");
			invstatusvalue = this.FindByName<Label>("invstatusvalue");
			energytotal = this.FindByName<Label>("energytotal");
			energytotalvalue = this.FindByName<Label>("energytotalvalue");
			powertotal = this.FindByName<Label>("powertotal");
			powertotalvalue = this.FindByName<Label>("powertotalvalue");
			electotal = this.FindByName<Label>("electotal");
			electotalvalue = this.FindByName<Label>("electotalvalue");
			rtwoimage = this.FindByName<Image>("rtwoimage");
			inv_output = this.FindByName<Label>("inv_output");
			inv_output_val = this.FindByName<Label>("inv_output_val");
			rtwoimageun = this.FindByName<Image>("rtwoimageun");
			consumption_label = this.FindByName<Label>("consumption_label");
			consumption_val = this.FindByName<Label>("consumption_val");
			rtwoimage1 = this.FindByName<Image>("rtwoimage1");
			sell = this.FindByName<Label>("sell");
			sell_val = this.FindByName<Label>("sell_val");
			rtwoimage1un = this.FindByName<Image>("rtwoimage1un");
			buy = this.FindByName<Label>("buy");
			buy_val = this.FindByName<Label>("buy_val");
			TimePicker = this.FindByName<BindableRadioGroup>("TimePicker");
			Lb_Time = this.FindByName<Label>("Lb_Time");
			TimeSelectPicker = this.FindByName<Picker>("TimeSelectPicker");
			YearPicker = this.FindByName<Picker>("YearPicker");
			emonthtitle_year = this.FindByName<Label>("emonthtitle_year");
			MonthPicker = this.FindByName<Picker>("MonthPicker");
			emonthtitle_month = this.FindByName<Label>("emonthtitle_month");
			DayPicker = this.FindByName<Picker>("DayPicker");
			eyeartitle_year = this.FindByName<Label>("eyeartitle_year");
			Year20Picker = this.FindByName<Picker>("Year20Picker");
			EDay = this.FindByName<PlotView>("EDay");
			EMonth = this.FindByName<PlotView>("EMonth");
			EYear = this.FindByName<PlotView>("EYear");
			E20Year = this.FindByName<PlotView>("E20Year");
			Grid_Error_Lock = this.FindByName<Label>("Grid_Error_Lock");
			APP_VERSION = this.FindByName<Label>("APP_VERSION");
			ContactUS = this.FindByName<Label>("ContactUS");
			Q_symbol = this.FindByName<Image>("Q_symbol");
			Btn_Download = this.FindByName<Button>("Btn_Download");
			overlay = this.FindByName<ContentView>("overlay");
			overlay_text = this.FindByName<Label>("overlay_text");
			loading = this.FindByName<ActivityIndicator>("loading");
		}
        // from DC1_HomePage.DailyEnergy.xaml.cs (lines 32-59)
        public async Task<int> test_internet()
        {



            // Requests a well-known public web site with a 2000 ms timeout. It returns 1 on HTTP
            // 200 and throws otherwise, so it never returns any other value and callers must catch
            // exceptions to detect no connection.
            var request = WebRequest.Create("http://www.google.com");
            request.Timeout = 2000;
            HttpWebResponse resp = null;
            try
            {
                resp = (HttpWebResponse)await request.GetResponseAsync();

            }
            catch (WebException)
            {
                // Every WebException is rethrown as FileNotFoundException, which discards the
                // original details. HttpWebRequest raises WebException for error statuses such as
                // 404 or 500, so those end here as well.
                throw new FileNotFoundException();
            }



            // Only a response that is not an error status but is also not 200 reaches the generic
            // exception below.
            if (resp.StatusCode == HttpStatusCode.OK)
                return 1;
            else
                throw new Exception("Not internet");
        }
        // from DC1_HomePage.xaml.cs (lines 267-270): the Q symbol's first tap, which opens the popup of
        // another app (Frist_Page, defined nowhere); DC1_HomePage.cs joins the symbol to Open_ComponentPage
        private async void TapQ_symbol(object sender, EventArgs args)
        {
            // PushAsync puts the popup on top of the current page through the Rg.Plugins.Popup
            // navigation stack. Each tap creates a new Frist_Page instance.
            await PopupNavigation.PushAsync(new Frist_Page());
        }
    }
}
