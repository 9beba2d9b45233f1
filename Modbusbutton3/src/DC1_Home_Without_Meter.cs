/*
 * Holds the data shapes and network calls for a home page that talks to a device at Global.DC1_IP
 * and similar addresses. Each request object is serialized to JSON, or to a form field in
 * GridStatus, and POSTed with HttpClient. A successful reply is deserialized into one of the
 * nested info classes. A failed status or a thrown exception returns a shared fallback object such
 * as Meter_Info_no_result or No_TimeRange_Info, so callers detect failure by comparing against
 * that object. TimeRange_Fetch turns the device's time range into the page's year, month and day
 * pickers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Net.Http;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using System.Threading.Tasks;

using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Rg.Plugins.Popup.Services;
using Plugin.Geolocator;
using System.Threading;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using XLabs.Forms.Controls;

using Plugin.Connectivity.Abstractions;


namespace Modbusbutton3
{

    public partial class DC1_Home_Without_Meter : ContentPage
    {
        /// <summary>
        /// Request body for home data queries. The url and id fields have initial values, so every
        /// serialized request carries "url":"app_home_req" and "id":"0" along with request, y, m
        /// and d.
        /// </summary>
        public class app_home_req
        {
            public string url = "app_home_req";
            public string request { get; set; }
            public string id = "0";
            public string y { get; set; }
            public string m { get; set; }
            public string d { get; set; }
        }

        /// <summary>
        /// Reply listing grid lock ids with parallel statuses. ToString joins only the ids, so ids
        /// [1,2,3] print as "1,2,3".
        /// </summary>
        public class Grid_Lock_Info
        {
            public List<int> id { get; set; }
            public List<int> status { get; set; }
            public override string ToString() { return string.Join(",", this.id); }
        }

        /// <summary>
        /// Reply holding a list of energy values; ToString joins them with commas.
        /// </summary>
        public class Energy_Info
        {
            public List<int> energy { get; set; }
            public override string ToString() { return string.Join(",", this.energy); }
        }

        /// <summary>
        /// Reply whose time_range list is read by TimeRange_Fetch: index 0 is the earliest date and
        /// index 1 the latest.
        /// </summary>
        public class TimeRange_Info
        {
            public List<string> time_range { get; set; }
            public override string ToString() { return string.Join(",", this.time_range); }
        }
        public class File_Info
        {
            public int Status { get; set; }
            public override string ToString() { return this.Status.ToString(); }
        }

        /// <summary>
        /// Generic JSON request naming a target url and a request string, used for the meter and
        /// grid calls.
        /// </summary>
        public class app_connection_request
        {
            public string url { get; set; }
            public string request { get; set; }
        }
        /// <summary>
        /// Reply whose MeterDataFlag is compared with the fallback object's flag to decide whether
        /// meter data exists.
        /// </summary>
        public class Meter_Info
        {
            public int MeterDataFlag { get; set; }
        }

        /// <summary>
        /// Shows the three total views only when the meter reply's flag differs from the fallback's
        /// flag. A failed fetch returns the fallback, which hides them; a real reply whose flag
        /// happens to equal the fallback's flag hides them too.
        /// </summary>
        async private void bmu(DC1_MainPage sender, string arg)
        {
            Meter_Info Meter_Data= await FetchMeterdata("0x0588", Global.DC1_IP);
            
            if (Meter_Data.MeterDataFlag == Meter_Info_no_result.MeterDataFlag)
            {
                ETotal.IsVisible = false;
                PTotal.IsVisible = false;
                eleTotal.IsVisible = false;
            }
            else
            {
                ETotal.IsVisible = true;
                PTotal.IsVisible = true;
                eleTotal.IsVisible = true;
            }
            
        }
        
        /// <summary>
        /// Sends {"url":"meter_fetchdata","request":mode} to URL with a 15 second timeout. A
        /// non-success status returns the fallback silently. An exception first shows the
        /// Lang_Display[4] alert and then returns the same fallback.
        /// </summary>
        async private Task<Meter_Info> FetchMeterdata(string mode, string URL)
        {
            app_connection_request meter_fetchdata = new app_connection_request { url = "meter_fetchdata", request = mode };
            string postData = await Task.Run(() => JsonConvert.SerializeObject(meter_fetchdata));
            var stringContent = new StringContent(postData, Encoding.UTF8, "application/json");

            try
            {

                HttpClient hc = new HttpClient();
                hc.Timeout = TimeSpan.FromSeconds(15);
                var Result = await hc.PostAsync(URL, stringContent);

                Meter_Info meterdata;

                if (Result.IsSuccessStatusCode)
                {
                    await Result.Content.ReadAsStringAsync();
                    meterdata = JsonConvert.DeserializeObject<Meter_Info>(Result.Content.ReadAsStringAsync().Result);
                    return meterdata;
                }
                else
                {
                    return Meter_Info_no_result;
                }

            }
            catch (Exception e)
            {
                await DisplayAlert("", Lang_Display[4], "");
                return Meter_Info_no_result;
            }
        }
        /// <summary>
        /// Reports the inverter check as an int: 0 when the Modbus receive and byte conversion
        /// complete without throwing, and 1 when any exception occurs.
        /// </summary>
        async Task<int> test_inverter()
        {
            try
            {
                Modbus writeArray = new Modbus();
                writeArray.RecieveAndCheckd(1, 3, 101, 1);
                writeArray.bytetovalue(writeArray.recievedata, 1);
                return 0;
            }
            catch
            {
                return 1;
            }
        }

        /// <summary>
        /// Sets this and last year, month and day fields from the device range, then fills the
        /// pickers. It always returns 0, and any exception ends the update silently, possibly with
        /// the pickers partly filled.
        /// </summary>
        async Task<int> TimeRange_Fetch()
        {
            try
            {
                var time = await PostRequest_TimeRange_Info("time_range");
                // Equals is not overridden on TimeRange_Info, so this is true only when the
                // request returned the fallback object itself. In that case, and when the first
                // range entry is empty, both ends default to today.
                if (time.Equals(No_TimeRange_Info))
                {
                    thisyear = DateTime.Now.Year;
                    thismonth = DateTime.Now.Month;
                    today = DateTime.Now.Day;
                    lastyear = DateTime.Now.Year;
                    lastmonth = DateTime.Now.Month;
                    lastday = DateTime.Now.Day;
                }
                else if(time.time_range[0]=="")
                {
                    thisyear = DateTime.Now.Year;
                    thismonth = DateTime.Now.Month;
                    today = DateTime.Now.Day;
                    lastyear = DateTime.Now.Year;
                    lastmonth = DateTime.Now.Month;
                    lastday = DateTime.Now.Day;
                }
                else
                {
                    // Entry 1 gives the current end and entry 0 the earliest end; each is parsed
                    // and split into year, month and day numbers.
                    var Now = DateTime.Parse(time.time_range[1]);
                    thisyear = Convert.ToInt32(Now.ToString("yyyy"));
                    thismonth = Convert.ToInt32(Now.ToString("MM"));
                    today = Convert.ToInt32(Now.ToString("dd"));

                    var last = DateTime.Parse(time.time_range[0]);
                    lastyear = Convert.ToInt32(last.ToString("yyyy"));
                    lastmonth = Convert.ToInt32(last.ToString("MM"));
                    lastday = Convert.ToInt32(last.ToString("dd"));
                }

                YearPicker.Items.Clear();
                // Lists the years from the earliest to the current year inclusive. For example,
                // lastyear three below thisyear gives four items, and the last one, thisyear, is
                // selected.
                for (int i = lastyear; i <= thisyear; i++)
                {
                    YearPicker.Items.Add(i.ToString());

                }
                YearPicker.SelectedIndex = YearPicker.Items.Count - 1;
                // The pickers are indexed from zero, so month 7 selects the seventh entry and day
                // 14 selects the fourteenth.
                MonthPicker.SelectedIndex = thismonth - 1;
                DayPicker.SelectedIndex = today - 1;
                Year20Picker.Items.Clear();
                // Lists twenty years counting down from thisyear, so index 0, which is selected,
                // is the current year and index 19 is thisyear - 19.
                for (int i = 0; i < 20; i++)
                {
                    Year20Picker.Items.Add((thisyear - i).ToString());
                }
                Year20Picker.SelectedIndex = 0;
            }
            catch { }
            return 0;
        }
        /// <summary>
        /// Posts the request to Global.DC1_IP with a 3 second timeout. It returns the deserialized
        /// energy list, or No_energy_Paramter on a non-success status or a request failure, so
        /// callers compare against that object rather than catch exceptions.
        /// </summary>
        async private Task<Energy_Info> PostEnergydetailRequest(app_home_req request)
        {
            var gridInfo = No_energy_Paramter;

            string postData = JsonConvert.SerializeObject(request);
            var stringContent = new StringContent(postData, Encoding.UTF8, "application/json");


            try
            {
                HttpClient hc = new HttpClient();
                hc.Timeout = TimeSpan.FromSeconds(3);

                var Result = await hc.PostAsync(Global.DC1_IP, stringContent);

                if (Result.IsSuccessStatusCode)
                {
                    Result.Content.ReadAsStringAsync();
                    gridInfo = JsonConvert.DeserializeObject<Energy_Info>(Result.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    gridInfo = No_energy_Paramter;
                }

            }
            catch (Exception e)
            {
                gridInfo = No_energy_Paramter;
            }
            return gridInfo;
        }
        /// <summary>
        /// Same pattern as the energy request but yields TimeRange_Info, falling back to
        /// No_TimeRange_Info on a non-success status or a failure.
        /// </summary>
        async private Task<TimeRange_Info> PostTimeRangeRequest(app_home_req request)
        {
            var gridInfo = No_TimeRange_Info;

            string postData = JsonConvert.SerializeObject(request);
            var stringContent = new StringContent(postData, Encoding.UTF8, "application/json");



            try
            {
                HttpClient hc = new HttpClient();
                hc.Timeout = TimeSpan.FromSeconds(3);
                var Result = await hc.PostAsync(Global.DC1_IP, stringContent);

               

                if (Result.IsSuccessStatusCode)
                {
                    await Result.Content.ReadAsStringAsync();
                    gridInfo = JsonConvert.DeserializeObject<TimeRange_Info>(Result.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    gridInfo = No_TimeRange_Info;
                }

            }
            catch (Exception e)
            {
                gridInfo = No_TimeRange_Info;
            }

            return gridInfo;
        }
        /// <summary>
        /// Unlike the JSON calls, this one sends cmd as a form-encoded "request" field to the given
        /// URL, with a 10 second timeout. It returns no_res_Grid on a non-success status or any
        /// exception.
        /// </summary>
        async Task<Grid_Lock_Info> GridStatus(string cmd, string URL)
        {
            try
            {
                var postData = new FormUrlEncodedContent(new[]
               {
                        new KeyValuePair<string, string>("request", cmd)
                    });
                var Result = await new HttpClient() { Timeout = TimeSpan.FromSeconds(10) }.PostAsync(URL, postData);

                if (Result.IsSuccessStatusCode)
                {
                    await Result.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<Grid_Lock_Info>(Result.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    return no_res_Grid;
                }

            }
            catch (Exception e)
            {
                return no_res_Grid;
            }
        }
        /// <summary>
        /// Posts a fixed JSON request with url "app_home_req" and request "Grid_Lock_List" to
        /// Global.DC1_IP, returning the parsed lock list or no_res_Grid on failure.
        /// </summary>
        async private Task<Grid_Lock_Info> GridStatus_Old(string cmd)
        {
            app_connection_request postconnection = new app_connection_request { url = "app_home_req", request = "Grid_Lock_List" };

            string postData = await Task.Run(() => JsonConvert.SerializeObject(postconnection));

            var content = new StringContent(postData, System.Text.Encoding.UTF8, "application/json");
            
            try
            {
                
                var Result = await new HttpClient() { Timeout = TimeSpan.FromSeconds(10) }.PostAsync(Global.DC1_IP, content);

                

                if (Result.IsSuccessStatusCode)
                {
                    await Result.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<Grid_Lock_Info>(Result.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    return no_res_Grid;
                }

            }
            catch (Exception e)
            {
                return no_res_Grid;
            }
        }

    }
}
