/*
 * Wraps HTTP exchanges between the page and the collector at Global.DC1_IP, plus one form post to
 * a caller-given cloud URL, turning each outcome into a plain return value. The network-info calls
 * post JSON, Http_Get_Request issues GETs by path, and Cloud_Register posts form fields. Failures
 * come back as sentinel values: Net_Info_no_result, "0", "-1", "2" or -2.
 * Check_Cloud_Register_Status builds on Http_Get_Request and test_inverter, polling until
 * registration settles. While it reconnects to Wi-Fi, it sets Global.RequestNetwork_Is_Working and
 * WiFi_Control_Center.Target_DC1_SSID.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs;

using OxyPlot;
using Rg.Plugins.Popup.Services;

using System.Net.Http;
using System.Threading;

using Newtonsoft.Json;
using Plugin.Connectivity;
using XLabs.Ioc;

namespace Modbusbutton3
{
	public partial class DC1_Network_SettingPage : ContentPage
	{

		/// <summary>
		/// The url argument goes into the JSON body, and the request itself always goes to
		/// Global.DC1_IP with a 3-second timeout. A non-success status, a timeout or a body that
		/// fails to deserialize all return Net_Info_no_result, so callers compare against it
		/// instead of catching.
		/// </summary>
		public async Task<Net_Info> Get_Net_Info (string url)
		{
			try
			{
				Net_Info_Get Net_Info_Get_data = new Net_Info_Get () { url = url };
				string json = await Task.Run (() => JsonConvert.SerializeObject (Net_Info_Get_data));
				StringContent content = new StringContent (json, Encoding.UTF8, "application/json");
				HttpClient client = new HttpClient () { Timeout = TimeSpan.FromSeconds (3) };
				HttpResponseMessage response = await client.PostAsync (Global.DC1_IP, content);
				if (response.IsSuccessStatusCode)
				{
					await response.Content.ReadAsStringAsync ();
					return JsonConvert.DeserializeObject<Net_Info> (response.Content.ReadAsStringAsync ().Result);
				}
				return Net_Info_no_result;
			}
			catch (Exception)
			{
				return Net_Info_no_result;
			}
		}

		/// <summary>
		/// Success returns the raw response body and a non-success status returns "0". Any
		/// exception returns "-1", including a successful body that fails to deserialize as
		/// Net_Info.
		/// </summary>
		public async Task<string> Set_Net_Info (string url, string Interface, string Protocol, string IP_addr, string Subnet_Mask, string Gateway_IP, string DNS1, string DNS2)
		{
			try
			{
				Net_Info_Set Net_Info_Set_Data = new Net_Info_Set ()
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
				string json = await Task.Run (() => JsonConvert.SerializeObject (Net_Info_Set_Data));
				StringContent content = new StringContent (json, Encoding.UTF8, "application/json");
				HttpClient client = new HttpClient () { Timeout = TimeSpan.FromSeconds (3) };
				HttpResponseMessage response = await client.PostAsync (Global.DC1_IP, content);
				if (response.IsSuccessStatusCode)
				{
					string result = await response.Content.ReadAsStringAsync ();
					JsonConvert.DeserializeObject<Net_Info> (response.Content.ReadAsStringAsync ().Result);
					return result;
				}
				return "0";
			}
			catch (Exception)
			{
				return "-1";
			}
		}

		/// <summary>
		/// Returns 0 only when Check_Internet reports 0; any other value, or an exception, maps to
		/// 1.
		/// </summary>
		public async Task<int> Check_Internet_Available ()
		{
			try
			{
				if (await WiFi_Control_Center.Check_Internet () == 0)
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
		/// The body is returned whatever the status code, so a server error page also comes back as
		/// the result. Only an exception, such as passing the 10-second timeout, shows the
		/// Lang_Output[14] alert and yields "2".
		/// </summary>
		public async Task<string> Cloud_Register (string email, string password, string pltnm, string sn, string URL)
		{
			string result;
			try
			{
				FormUrlEncodedContent content = new FormUrlEncodedContent (new[]
				{
					new KeyValuePair<string, string> ("email", email),
					new KeyValuePair<string, string> ("password", password),
					new KeyValuePair<string, string> ("pltnm", pltnm),
					new KeyValuePair<string, string> ("sn", sn)
				});
				HttpClient client = new HttpClient () { Timeout = TimeSpan.FromSeconds (10) };
				HttpResponseMessage response = await client.PostAsync (URL, content);
				result = await response.Content.ReadAsStringAsync ();
			}
			catch (Exception)
			{
				await DisplayAlert ("", Lang_Output[14], "ok");
				result = "2";
			}
			return result;
		}

		public async Task<int> Check_Cloud_Register_Status ()
		{
			string response = await Http_Get_Request ("ReqRegisterStatus");
			// One counter covers both status polls and reconnect attempts, so the 90 limit is a
			// shared budget. If the inverter never answers, the outer loop raises it to 1, the
			// inner loop runs it up to 91, and the outer loop then breaks.
			byte retry_count = 0;
			WiFi_Control_Center.Target_DC1_SSID = "DELTA-" + sn;
			// An unparsable status read falls back to Cloud_Register_Status_No_resp.
			Cloud_Register_Status status;
			try
			{
				status = JsonConvert.DeserializeObject<Cloud_Register_Status> (response);
			}
			catch (Exception)
			{
				status = Cloud_Register_Status_No_resp;
			}
			WiFi_Control_Center wifi_control = new WiFi_Control_Center ();
			// Captured once, before polling starts, and compared on every reconnect check.
			string current_ssid = WiFi_Control_Center.Get_Current_Connected_SSID (1);

			while ((status.Action == 0 || status.Action == 1) && retry_count < 90)
			{
				retry_count++;
				// Reconnects until the inverter answers and the phone is back on the SSID captured
				// before polling, each further attempt counting as a round. The flag marks the
				// reconnect as in progress for the rest of the app.
				while (retry_count <= 90 && (await test_inverter () != 0 || current_ssid != WiFi_Control_Center.Get_Current_Connected_SSID (1)))
				{
					retry_count++;
					Global.RequestNetwork_Is_Working = true;
					await wifi_control.Wait_For_DC1_Connection ();
					Global.RequestNetwork_Is_Working = false;
				}
				if (retry_count > 90)
				{
					break;
				}
				// Each completed poll waits two seconds in total before the loop tests Action
				// again.
				try
				{
					response = await Http_Get_Request ("ReqRegisterStatus");
					await Task.Delay (TimeSpan.FromSeconds (1));
					status = JsonConvert.DeserializeObject<Cloud_Register_Status> (response);
					await Task.Delay (TimeSpan.FromSeconds (1));
				}
				catch (Exception)
				{
					status = Cloud_Register_Status_No_resp;
				}
			}

			// Status is still pending (Action 0 or 1) after the budget ran out, so -2 separates a
			// timeout from any Cloud_Status value.
			if (status.Action == 0 || status.Action == 1)
			{
				return -2;
			}
			return status.Cloud_Status;
		}

		/// <summary>
		/// The path is appended after a slash to Global.DC1_IP, with a 20-second timeout. A
		/// non-success status returns "-1" silently, while an exception first shows an alert with
		/// its full text.
		/// </summary>
		public async Task<string> Http_Get_Request (string Get_url)
		{
			try
			{
				HttpClient client = new HttpClient () { Timeout = TimeSpan.FromSeconds (20) };
				HttpResponseMessage response = await client.GetAsync (Global.DC1_IP + "/" + Get_url);
				if (response.IsSuccessStatusCode)
				{
					return await response.Content.ReadAsStringAsync ();
				}
				return "-1";
			}
			catch (Exception ex)
			{
				await DisplayAlert ("Http_Get_Request Exception", ex.ToString (), "ok");
				return "-1";
			}
		}

		/// <summary>Whether the collector registers itself with the cloud: its answer to Check_DC1_Support_Registration is "ok".</summary>
		public async Task<bool> Support_DC1_Check_Register ()
		{
			// The "-1" failure sentinel from Http_Get_Request also yields false here.
			return await Http_Get_Request ("awp?AGFz=Check_DC1_Support_Registration") == "ok";
		}
	}
}
