/*
 * Reports internet reachability as 0 or 1 and fetches cloud info by posting a JSON request to the
 * device address, parsing the reply or returning a shared fallback result whenever the call fails.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Modbusbutton3
{
	public partial class DC1_Network_ScanPage : ContentPage
	{
		async Task<int> Check_InternetStatus()
        {
			try
            {
				// Only a result of 0 maps to 0; any other value, or an exception, yields 1.
				if(await WiFi_Control_Center.Check_Internet() == 0)
					return 0;
				return 1;
			}
			catch { return 1; }
        }

		async Task<CheckCloudInfo_RES> Send_CheckCloudInfo()
		{
			try
			{
				dc1_CheckCloudInfo req = new dc1_CheckCloudInfo();
				string json = await Task.Run(() => JsonConvert.SerializeObject(req));
				var content = new StringContent(json, Encoding.UTF8, "application/json");
				
				// A timeout throws, and the catch below turns it into the fallback result.
				var httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(15) };
				HttpResponseMessage response = await httpClient.PostAsync(Global.DC1_IP, content);

				if (response.IsSuccessStatusCode)
				{
					var responseString = await response.Content.ReadAsStringAsync();
					CheckCloudInfo_RES res = JsonConvert.DeserializeObject<CheckCloudInfo_RES>(responseString);
					return res;
				}
				else
				{
					// A non-success status and an exception both return this same fallback, so
					// callers cannot tell them apart.
					return no_CheckCloudInfo_RES;
				}
			}
			catch (Exception) { return no_CheckCloudInfo_RES; }
		}
    }
}
