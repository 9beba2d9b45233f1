/*
 * Part of the inverter info page: it asks the device at Global.DC1_IP for its grid lock list and
 * checks whether the inverter picked in ID_Picker is locked. It also turns an inverter state code
 * into a label, which the lock check can replace. Network failures return fallback values instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Newtonsoft.Json;

using OxyPlot;
using OxyPlot.Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using ModernHttpClient;
using System.Threading.Tasks;
using Plugin.Settings;
using Plugin.Connectivity;


namespace Modbusbutton3
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DC1_InverterInfoPage : ContentPage
	{
		/// <summary>
		/// Posts a JSON request object with a 10-second timeout and deserializes the reply. A
		/// non-success status or any exception returns no_res_Grid.
		/// </summary>
		public async Task<Grid_Lock_Info> PostRequest_Grid_Lock_List()
		{
			try
			{
				app_connection_request app_connection_request = new app_connection_request { url = "app_home_req", request = "Grid_Lock_List" };

				var content = new StringContent(await Task.Run(() => JsonConvert.SerializeObject(app_connection_request)), System.Text.Encoding.UTF8, "application/json");

				var res = await new HttpClient { Timeout = TimeSpan.FromSeconds(10) }.PostAsync(Global.DC1_IP, content);

				if (res.IsSuccessStatusCode)
				{
					await res.Content.ReadAsStringAsync();
					return JsonConvert.DeserializeObject<Grid_Lock_Info>(res.Content.ReadAsStringAsync().Result);
				}
				else
				{
					return no_res_Grid;
				}
			}
			catch (Exception)
			{
				return no_res_Grid;
			}
		}

		public async Task<bool> Update_Grid_Lock_List()
		{
			try
			{
				// Grid_Lock_List holds the latest fetched list.
				Grid_Lock_List = await PostRequest_Grid_Lock_List();

				// An entry counts as locked only when its status is 1 and its id, as text, equals
				// the picker's selected item. For example, id [3,5] with status [0,1] and 5
				// selected gives true. A null selection or a status list shorter than id throws,
				// which is caught and returns false.
				for (byte i = 0; i < Grid_Lock_List.id.Count; i++)
				{
					if (Grid_Lock_List.status[i] == 1)
					{
						if (Grid_Lock_List.id[i].ToString() == ID_Picker.SelectedItem.ToString())
						{
							return true;
						}
					}
				}
				return false;
			}
			catch
			{
				return false;
			}
		}

		public async Task<string> Inverter_State_MSG(int Inverter_State)
		{
			string Temp = "";

			await Update_Grid_Lock_List();

			// A LanguageSet of 4 picks the first label table, which has no entries for codes 7 and
			// 8.
			if (Global.LanguageSet == 4)
			{

				switch (Inverter_State)
				{
					case (0): Temp = "待機"; break;
					case (1): Temp = "カウントダウン"; break;
					case (2): Temp = "起動"; break;
					case (3): Temp = "無DC"; break;
					case (4): Temp = "アラーム"; break;
					case (5): Temp = "予約済み"; break;
					case (6): Temp = "自立運転"; break;
					default: Temp = "不明"; break;
				}

				if (await Update_Grid_Lock_List()) { Temp = "グリッドロック"; }

			}
			else
			{
				switch (Inverter_State)
				{
					case (0): Temp = "Check DC"; break;
					case (1): Temp = "RECL_COUNTDOWN"; break;
					case (2): Temp = "ON GRID"; break;
					case (3): Temp = "NO_DC"; break;
					case (4): Temp = "ALARM"; break;
					case (5): Temp = "Reserved"; break;
					case (6): Temp = "STAND_ALONE"; break;
					case (7): Temp = "OFF"; break;
					case (8): Temp = "Check PV Power"; break;
					default: Temp = "UNKNOWN"; break;
				}

				// A locked result overrides whatever state label was chosen.
				if (await Update_Grid_Lock_List()) { Temp = "Locked"; }
			}

			return Temp;
		}

		public async Task<string> GET(string Get_url)
		{
			try
			{
				// Appends Get_url to the device address and uses a 5-second timeout. It returns
				// "-1" on a non-success status or any exception.
				var res = await new HttpClient { Timeout = TimeSpan.FromSeconds(5) }.GetAsync(Global.DC1_IP +  Get_url);

				if (res.IsSuccessStatusCode)
				{
					return await res.Content.ReadAsStringAsync();
				}
				else
					return "-1";
			}
			catch (Exception e)
			{
				return "-1";
			}		
			}
			
			/// <summary>
			/// Status 3 is not 1, so when the device gives no answer the lock check reports the
			/// inverter as not locked.
			/// </summary>
			private Grid_Lock_Info no_res_Grid = new Grid_Lock_Info
			{
				id = new List<int> { 0 },
				status = new List<int> { 3 },
			};
	}
}
