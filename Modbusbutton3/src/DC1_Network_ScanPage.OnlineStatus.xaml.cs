/*
 * Polls the device's ReqRegisterStatus endpoint to learn whether it reports a cloud status.
 * Search_DC1_And_Cloud_Status keeps polling for up to about 300 seconds while the reported Action
 * is 0 or 1, reconnecting the phone to the device's Wi-Fi whenever the link is lost. It then
 * returns the cloud status, or -2 on timeout.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Modbusbutton3
{
	public partial class DC1_Network_ScanPage : ContentPage
	{
		private async Task<bool> Http_Is_Online()
		{
			try
			{
				// Any reply containing the Cloud_Status key counts as online, and any exception
				// from the request yields false.
				return (await Http_Get_Request("ReqRegisterStatus")).Contains("Cloud_Status");
			}
			catch
			{
				return false;
			}
		}

		private async Task<int> Search_DC1_And_Cloud_Status()
		{
			bool firstReconnect = true;
			string response = "";
			Cloud_Register_Status status;
			try
			{
				response = await Http_Get_Request("ReqRegisterStatus");
				WiFi_Control_Center.Target_DC1_SSID = "DELTA-" + sn;
				status = Newtonsoft.Json.JsonConvert.DeserializeObject<Cloud_Register_Status>(response);
			}
			catch
			{
				status = Cloud_Register_Status_No_resp;
			}

			WiFi_Control_Center wifi = new WiFi_Control_Center();
			string targetSsid = WiFi_Control_Center.Target_DC1_SSID;
			DateTime start = DateTime.Now;
			DateTime now = DateTime.Now;

			// Elapsed time is whole minutes times 60 plus seconds: 4 min 59 s gives 299 and loops
			// again, while 5 min 1 s gives 301 and stops.
			while ((status.Action == 0 || status.Action == 1) && (now - start).Minutes * 60 + (now - start).Seconds <= 300)
			{
				now = DateTime.Now;
				if (APP_Support_API29)
				{
					await Task.Delay(TimeSpan.FromSeconds(30.0));
				}

				if (await Check_Modbus_slave_ID_Device_Startup() != 0 || targetSsid != WiFi_Control_Center.Get_Current_Connected_SSID(1))
				{
					Global.RequestNetwork_Is_Working = true;
					// The settings prompt is shown only on the first reconnect within one call.
					if (firstReconnect)
					{
						firstReconnect = false;
						if ((int)Android.OS.Build.VERSION.SdkInt >= 29)
						{
							await DisplayAlert("", Lang_Output[13], "ok");
							new Modbus().Popup_WiFi_Setting();
							await DisplayAlert("", Lang_Output[13], "ok");
						}
					}
					await wifi.Wait_For_DC1_Connection();
					Global.RequestNetwork_Is_Working = false;
				}

				try
				{
					response = await Http_Get_Request("ReqRegisterStatus");
					await Task.Delay(TimeSpan.FromSeconds(1.0));
					status = Newtonsoft.Json.JsonConvert.DeserializeObject<Cloud_Register_Status>(response);
					await Task.Delay(TimeSpan.FromSeconds(1.0));
				}
				catch (Exception)
				{
					status = Cloud_Register_Status_No_resp;
				}
			}

			if (status.Action == 0 || status.Action == 1)
			{
				return -2;
			}
			return status.Cloud_Status;
		}
	}
}
