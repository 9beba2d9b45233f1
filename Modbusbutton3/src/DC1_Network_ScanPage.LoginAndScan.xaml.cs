/*
 * Wraps the page's talks with the device and the cloud, each helper swallowing its own exceptions
 * and turning failure into a return value. The HTTP helpers each build a fresh HttpClient with
 * their own timeout. Form-encoded posts handle login and authorization, JSON posts handle network
 * scanning and joining an SSID, and GETs go to Global.DC1_IP. Callers must test for the sentinel
 * results ("2", "99", "-1", or the no_res fields) rather than catch errors. decode_password undoes
 * three percent-escapes in a stored password.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Collections.Generic;
using Plugin.Connectivity;


namespace Modbusbutton3
{
    public partial class DC1_Network_ScanPage : ContentPage
    {

		/// <summary>
		/// Contains no await, so it runs synchronously. It returns 0 when the Modbus read and
		/// conversion throw nothing, and 1 when either throws.
		/// </summary>
		async Task<int> Check_Modbus_slave_ID_Device_Startup()
		{
			try
			{
				Modbus modbus = new Modbus();
				modbus.RecieveAndCheckd(1, 3, 101, 1);
				int MyI = modbus.bytetovalue(modbus.recievedata, 1); //check output and pump states.
				return 0;
			}
			catch
			{
				return 1;
			}

		}

		/// <summary>
		/// Returns the response body whatever the HTTP status, so an error page comes back as a
		/// string. Only an exception, including the 10 second timeout, yields "2".
		/// </summary>
		async Task<string> DC1_Login(string email, string password, string pltnm, string sn, string URL)
		{
			try
			{
				FormUrlEncodedContent formContent = new FormUrlEncodedContent(new[]
				{
					new KeyValuePair<string,string>("email",email),
					new KeyValuePair<string,string>("password",password),
					new KeyValuePair<string,string>("pltnm",pltnm),
					new KeyValuePair<string,string>("sn",sn)
				});

				var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
				var response = await client.PostAsync(URL, formContent);
				string responseString = await response.Content.ReadAsStringAsync();
				return responseString;
			}
			catch
			{
				return "2";
			}
		}

		/// <summary>
		/// Same pattern as DC1_Login with only "sn" posted. A thrown exception yields "99".
		/// </summary>
		async Task<string> DC1_Auth(string sn, string URL)
		{
			try
			{
				FormUrlEncodedContent formContent = new FormUrlEncodedContent(new[]
				{
					new KeyValuePair<string,string>("sn",sn)
				});

				var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
				var response = await client.PostAsync(URL, formContent);
				string responseString = await response.Content.ReadAsStringAsync();
				return responseString;
			}
			catch
			{
				return "99";
			}
		}

		/// <summary>
		/// Being async void, callers cannot await it, and its errors surface only through the
		/// alert. Both anonymous shapes are read from the same response string.
		/// </summary>
		async void CheckNetworkCloudPermission() //gets parent control status and gets phone email.
		{
			try
			{
				// If the request fails, the reply is "-1". That is not a JSON object, so
				// deserializing it throws and control falls to the alert.
				string resstring = await Http_Get_Request("CheckCloudInfo"); //parent control level, email
				var definition1 = new { value1 = 0 };
				var ParentControllCLevel = JsonConvert.DeserializeAnonymousType(resstring, definition1);

				var definition2 = new { Email = "" };
				var Email = JsonConvert.DeserializeAnonymousType(resstring, definition2);
			}
			catch (Exception ex)
			{
				await DisplayAlert(Lang_Display[6], "", "ok");
			}
		}

		/// <summary>
		/// Identical to NetWork_Scan except for the result type and the longer 25 second timeout.
		/// </summary>
		async Task<RES_list_str_2> NetWork_Scan_2(string request, string URL)
		{
			try
			{
				var scan_req = new scan_req
				{
					request = request,
				};
				var put_Sting = await Task.Run(() => JsonConvert.SerializeObject(scan_req));

				var Sending = new StringContent(put_Sting, System.Text.Encoding.UTF8, "application/json");
				var client = new HttpClient { Timeout = TimeSpan.FromSeconds(25) };
				var response = await client.PostAsync(URL, Sending);
				if (response.IsSuccessStatusCode)
				{
					var Dataout = await response.Content.ReadAsStringAsync();
					var DC1_Response = JsonConvert.DeserializeObject<RES_list_str_2>(response.Content.ReadAsStringAsync().Result);
					return DC1_Response; //should not be null, but if it is then let app crash because it should not be null.
				}
				else
					return no_res_str_2; //this raises exception later when returning a null response
			}
			catch (Exception ex)
			{
				// Timeouts, network errors and bad JSON all end up returning the same fallback as
				// a non-success status.
				return no_res_str_2;
			}
		}

		async Task<RES_list_str> NetWork_Scan(string request, string URL)
		{
			try
			{
				var scan_req = new scan_req
				{
					request = request,
				};
				var put_Sting = await Task.Run(() => JsonConvert.SerializeObject(scan_req));

				var Sending = new StringContent(put_Sting, System.Text.Encoding.UTF8, "application/json");
				var client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
				var response = await client.PostAsync(URL, Sending);
				if (response.IsSuccessStatusCode)
				{
					var Dataout = await response.Content.ReadAsStringAsync();
					var DC1_Response = JsonConvert.DeserializeObject<RES_list_str>(response.Content.ReadAsStringAsync().Result);
					return DC1_Response; //should not be null, but if it is then let app crash because it should not be null.
				}
				else
					return no_res_str; //this raises exception later when returning a null response
			}
			catch (Exception ex)
			{
				return no_res_str;
			}
		}

		/// <summary>
		/// Posts {"ssid","pw"} as JSON. Like the scan helpers, it returns no_res on a non-success
		/// status or on any exception.
		/// </summary>
		async Task<RES_Info> NetWorkConnect_WithSSID(string connect_to, string pw, string URL)
		{
			try
			{
				var connect_req = new connect_req
				{
					ssid = connect_to,
					pw = pw
				};
				var put_Sting = await Task.Run(() => JsonConvert.SerializeObject(connect_req));

				var Sending = new StringContent(put_Sting, System.Text.Encoding.UTF8, "application/json");
				var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
				var response = await client.PostAsync(URL, Sending);
				if (response.IsSuccessStatusCode)
				{
					var Dataout = await response.Content.ReadAsStringAsync();
					var DC1_Response = JsonConvert.DeserializeObject<RES_Info>(response.Content.ReadAsStringAsync().Result);
					return DC1_Response;
				}
				else
					return no_res; //this raises exception later when returning a null response
			}
			catch (Exception ex)
			{
				return no_res;
			}
		}

		async Task<string> Http_Get_Request(string Get_url)
		{
			try
			{
				var client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
				// The path is appended after a slash to Global.DC1_IP, e.g. "CheckCloudInfo"
				// becomes DC1_IP + "/CheckCloudInfo".
				var response = await client.GetAsync(Global.DC1_IP + "/" + Get_url);
				if (response.IsSuccessStatusCode)
				{
					return await response.Content.ReadAsStringAsync();
				}
				else
					return "-1";
			}
			catch (Exception ex)
			{
				// A device that really answers "-1" cannot be told apart from a failure.
				return "-1";
			}
		}

		/// <summary>
		/// Decodes in a single left-to-right pass, so "%2525" becomes "%25", not "%". Example:
		/// "a%2Bb%25" → 'a', then "%2B" gives '+', then 'b', then "%25" gives '%', for "a+b%".
		/// Other escapes such as "%20" pass through unchanged.
		/// </summary>
		async Task<string> decode_password(string dc1_pwd)
		{
			string decoded = "";
			try
			{
				//repleace %2B with +
				for (int i = 0; i < dc1_pwd.Length; i++)
				{
					// Fewer than three characters remain near the end, so those are copied
					// literally and can never match an escape.
					if (i + 3 <= dc1_pwd.Length)
					{
						if (dc1_pwd.Substring(i, 3) == "%2B")
						{
							decoded += "+";
							// Together with the loop's i++, this skips all three characters of the
							// escape.
							i += 2;
						}
						else if (dc1_pwd.Substring(i, 3) == "%26") //replace &
						{
							decoded += "&";
							i += 2;
						}
						else if (dc1_pwd.Substring(i, 3) == "%25") // replace %
						{
							decoded += "%";
							i += 2;
						}
						else
						{
							decoded += dc1_pwd[i];
						}
					}
					else
					{
						decoded += dc1_pwd[i];
					}
				}
			}
			catch
			{
				// Only reachable here when dc1_pwd is null, since Length then throws. The method
				// then returns null.
				decoded = dc1_pwd;
			}
			return decoded;
		}
    }
}
