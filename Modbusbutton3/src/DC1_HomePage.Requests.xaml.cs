/*
 * Defines the home page's request and response types and the methods that fetch meter, grid-lock
 * and time-range data over HTTP, then set up the date pickers. Each post method builds a body
 * (JSON from app_connection_request, or one form field), sends it with a new HttpClient and a
 * short timeout, and deserializes the JSON reply into a nested Info type. On a failed status or an
 * exception it returns a fallback object instead of null. First_HomePage_Initial reads the stored
 * time range and fills the year, month, day and twenty-year pickers from it, or from today's date
 * when there is none.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using System.Threading.Tasks;
using Plugin.Geolocator;
using System.Collections.Generic;
using Xamarin.Forms.Xaml;
using System.Text;
using OxyPlot.Xamarin.Forms;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using XLabs.Forms.Controls;
using Xamarin.Forms.Internals;
using Plugin.Connectivity;
using System.Globalization;
using Application = Xamarin.Forms.Application;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Modbusbutton3
{
	public partial class DC1_HomePage : ContentPage
	{
		public class app_home_req
		{
			public string request { get; set; }
			public string url = "app_home_req";
			public string id = "0";
			public string y { get; set; }
			public string m { get; set; }
			public string d { get; set; }
		}

		public class Grid_Lock_Info
		{
			public List<int> id { get; set; }
			// 用逗號分割 id 陣列，並將其轉為顯示字串
			public override string ToString()
			{
				// If the JSON reply has no id field, the list is null and String.Join throws
				// ArgumentNullException.
				return String.Join(",", id);
			}
			public List<int> status { get; set; }
		}

		public class Energy_Info
		{
			public List<int> energy { get; set; }
			// 用逗號分割 energy 陣列，並將其轉為顯示字串
			public override string ToString()
			{
				return String.Join(",", energy);
			}
		}

		public class TimeRange_Info
		{
			public List<string> time_range { get; set; }
			// 用逗號分割 time_range 陣列，並將其轉為顯示字串
			public override string ToString()
			{
				return String.Join(",", time_range);
			}
		}

		public class app_connection_request
		{
			/// <summary>
			/// These two fields make up the whole JSON body sent by PostRequest_Send_Data and
			/// PostRequest_Grid_Lock_Status.
			/// </summary>
			public string url { get; set; }
			public string request { get; set; }
		}

		public class Meter_Info
		{
			public int MeterDataFlag { get; set; }
		}

		public class File_Info
		{
			public int Status { get; set; }
			public override string ToString()
			{
				return Status.ToString();
			}
		}


		async Task<Meter_Info> PostRequest_Send_Data(string URL, string mode)
		{
			try
			{
				// Serialization runs on a thread-pool task and produces the body
				// {"url":"meter_fetchdata","request":mode}.
				var json_string = await Task.Run(() => JsonConvert.SerializeObject(new app_connection_request { url = "meter_fetchdata", request = mode}));
				var content = new StringContent(json_string, Encoding.UTF8, "application/json");
				var httpClient = new HttpClient();
				// A timeout throws an exception, so the user gets the alert in the catch block
				// rather than a silent fallback.
				httpClient.Timeout = TimeSpan.FromSeconds(15);
				var httpResponseMessage = await httpClient.PostAsync(URL, content);
				if (httpResponseMessage.IsSuccessStatusCode)
				{
					await httpResponseMessage.Content.ReadAsStringAsync();
					return JsonConvert.DeserializeObject<Meter_Info>(httpResponseMessage.Content.ReadAsStringAsync().Result);
				}
				// A non-success status returns the fallback with no alert, unlike an exception.
				return Meter_Info_no_result;
			}
			catch (Exception err)
			{
				await DisplayAlert("", Lang_Display[4], "");
				return Meter_Info_no_result;
			}
		}

		async Task<Grid_Lock_Info> PostRequest_Grid_Lock_Info(string URL, string cmd)
		{
			try
			{
				// 建立參數集合
				HttpContent content = new FormUrlEncodedContent(
				new[]{
				new KeyValuePair<string, string>("request", cmd)
				});

				var httpClient = new System.Net.Http.HttpClient();
				httpClient.Timeout = TimeSpan.FromSeconds(10);
				// The body is form-encoded as request=cmd rather than JSON, and the timeout is 10
				// seconds.
				var httpResponseMessage = await httpClient.PostAsync(URL, content);
				if (httpResponseMessage.IsSuccessStatusCode)
				{
					await httpResponseMessage.Content.ReadAsStringAsync();
					return JsonConvert.DeserializeObject<Grid_Lock_Info>(httpResponseMessage.Content.ReadAsStringAsync().Result);
				}
				return no_res_Grid;
			}
			catch (Exception err)
			{
				// Every exception, timeouts included, is swallowed and reported only through the
				// no_res_Grid fallback.
				return no_res_Grid;
			}

		}

		async Task<Grid_Lock_Info> PostRequest_Grid_Lock_Status(string URL)
		{
			try
			{
				var json_string = await Task.Run(() => JsonConvert.SerializeObject(new app_connection_request
				{
					url = "app_home_req",
					request = "Grid_Lock_List"
				}));
				var content = new StringContent(json_string, Encoding.UTF8, "application/json");
				var httpClient = new HttpClient();
				httpClient.Timeout = TimeSpan.FromSeconds(10);
				// The request always goes to Global.DC1_IP.
				var httpResponseMessage = await httpClient.PostAsync(Global.DC1_IP, content);
				if (httpResponseMessage.IsSuccessStatusCode)
				{
					await httpResponseMessage.Content.ReadAsStringAsync();
					return JsonConvert.DeserializeObject<Grid_Lock_Info>(httpResponseMessage.Content.ReadAsStringAsync().Result);
				}
				return no_res_Grid;
			}
			catch (Exception err)
			{
				return no_res_Grid;
			}
		}

		async Task<int> First_HomePage_Initial()
		{
			try
			{
				TimeRange_Info Check_No_TimeRange = await get_home_time_range_info();
				// TimeRange_Info does not override Equals, so this is a reference check that
				// matches only the fallback instance itself.
				if (Check_No_TimeRange.Equals(No_TimeRange_Info))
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
					// An empty first entry is handled like a missing range and falls back to
					// today.
					if (Check_No_TimeRange.time_range[0] == "")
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
						// Entry 1 sets the this* fields and entry 0 sets the last* fields.
						// DateTime.Parse uses the current culture, and text it cannot parse throws
						// into the empty catch.
						var time_range_start = DateTime.Parse(Check_No_TimeRange.time_range[1]);
						thisyear = Convert.ToInt32(time_range_start.ToString("yyyy"));
						thismonth = Convert.ToInt32(time_range_start.ToString("MM"));
						today = Convert.ToInt32(time_range_start.ToString("dd"));

						var time_range_save = DateTime.Parse(Check_No_TimeRange.time_range[0]);
						lastyear = Convert.ToInt32(time_range_save.ToString("yyyy"));
						lastmonth = Convert.ToInt32(time_range_save.ToString("MM"));
						lastday = Convert.ToInt32(time_range_save.ToString("dd"));
					}
				}
				YearPicker.Items.Clear();
				int start_date = thisyear;
				int end_date = lastyear;
				// Years are added from oldest to newest, so a range spanning three years gives
				// three items and the last one (thisyear) is selected. If lastyear is later than
				// thisyear, nothing is added and SelectedIndex becomes -1.
				for (int i = end_date; i <= start_date; i++)
				{
					YearPicker.Items.Add("" + i);
				}
				YearPicker.SelectedIndex = YearPicker.Items.Count - 1;

				// The picker index is zero-based, so month 1 maps to index 0, and day 1 below maps
				// to index 0 as well.
				MonthPicker.SelectedIndex = thismonth - 1;

				DayPicker.SelectedIndex = today - 1;

				Year20Picker.Items.Clear();
				// Lists thisyear first, then counts down to thisyear minus 19, so index 0 is the
				// current year.
				for (int w = 0; w < 20; w++)
				{
					Year20Picker.Items.Add(thisyear - w + "");
				}
				Year20Picker.SelectedIndex = 0;
			}
			catch (Exception e)
			{

			}
			// Returns 0 even after a failure, which leaves the pickers filled only as far as setup
			// got.
			return 0;
		}

		/// <summary>
		/// Returns 0 if both Modbus calls complete and 1 if either one throws.
		/// </summary>
		async Task<int> test_inverter()
		{
			try
			{
				Modbus modbus = new Modbus();
				modbus.RecieveAndCheckd(1, 3, 101, 1);
				modbus.bytetovalue(modbus.recievedata, 1);
				return 0;
			}
			catch
			{
				return 1;
			}
		}
	}
}
