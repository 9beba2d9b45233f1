/*
 * Sends requests to the device at Global.DC1_IP or the URL_GET prefix and turns the replies into
 * results for the page. grid_get posts a JSON grid-setting query and deserializes the reply.
 * app_connection posts a model request and returns the raw text. get_url issues a plain GET. Each
 * method catches every failure and returns a fallback instead of throwing: grid_get_res_no_data
 * for grid_get, and "-1" for the other two.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

using Xamarin.Forms;

using System.Net.Http.Headers;
using ModernHttpClient;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using XLabs.Forms;

using OxyPlot;
using OxyPlot.Xamarin.Forms;
using OxyPlot.Series;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Connectivity;


namespace Modbusbutton3
{
	public partial class DC1_CountrySetPage : ContentPage
	{
		// Remote - POST
		public async Task<grid_get_res> grid_get(List<int> grid_index, List<int> id)
		{
			grid_get_res res;
			try
			{
				// The index and id lists are serialized as given alongside the fixed url field, so
				// empty lists go out as empty arrays.
				grid_get_data get_data = new grid_get_data () {
					url = "grid_setting_get",
					index = grid_index,
					id = id
				};

				string Get_string = await Task.Run(() => 
					JsonConvert.SerializeObject(get_data));

				var GET_content = new StringContent(Get_string, Encoding.UTF8, "application/json");
				// A new client with a 20-second limit is made on each call; a timeout throws into
				// the catch below and yields the no-data result.
				HttpResponseMessage Response = await new HttpClient 
					{ Timeout = TimeSpan.FromSeconds(20) }.PostAsync(
					Global.DC1_IP, GET_content);
				if (Response.IsSuccessStatusCode)
				{
					await Response.Content.ReadAsStringAsync();
					// Malformed JSON makes DeserializeObject throw, which also ends in
					// grid_get_res_no_data.
					res = JsonConvert.DeserializeObject<grid_get_res>(Response.Content.ReadAsStringAsync().Result);
	
				}
				else
				{
					res = grid_get_res_no_data;
				}
			}
			catch (Exception)
			{
				res = grid_get_res_no_data;
			}
			return res;
		}

	
		// Remote - POST
		public async Task<string> app_connection()
		{
			string res;
			try
			{
				grid_get_request app_connection_request = new grid_get_request () {
					url = "grid_setting_get",
					request = "model"
				};

				string Get_string = await Task.Run(() => 
					JsonConvert.SerializeObject(app_connection_request));

				var GET_content = new StringContent(Get_string, Encoding.UTF8, "application/json");
				HttpResponseMessage Response = await new HttpClient 
					{ Timeout = TimeSpan.FromSeconds(15) }.PostAsync(
					Global.DC1_IP, GET_content);
				if (Response.IsSuccessStatusCode)
				{
					await Response.Content.ReadAsStringAsync();
					res = Response.Content.ReadAsStringAsync().Result;
				}
				else
				{
					// Callers cannot tell an HTTP error status from a timeout or network failure,
					// because both give "-1".
					res = "-1";
				}
			}
			catch (Exception)
			{
				res = "-1";
			}
			return res;
		}


		// Remote - GET
		public async Task<string> get_url(string Get_url)
		{
			string res;
			try
			{
				// The path is appended to URL_GET without encoding, and this is the shortest time
				// limit of the three calls.
				HttpResponseMessage Response = await new HttpClient { Timeout = TimeSpan.FromSeconds(5) }.GetAsync(
					URL_GET + Get_url);
				if (Response.IsSuccessStatusCode)
				{
					var result = await Response.Content.ReadAsStringAsync();
					res = result;
				}
				else
				{
					res = "-1";
				}
			}
			catch (Exception)
			{
				res = "-1";
			}
			return res;
		}
	}
}
