/*
 * Code-behind for a page that lists the inverters a data collector already knows, for a user about
 * to replace one of them over RS485 or Wi-Fi. The two mode checkboxes are kept mutually exclusive,
 * and switching mode clears both lists through Reset_All_UI. Each loader awaits the collector's
 * info, clears the current rows, counts the leading linked entries and fills that many of the 32
 * fixed XAML row slots. The nested classes give the shapes of the JSON-style requests and replies
 * used in searching and changing.
 */
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using Newtonsoft.Json;
using System.Net.Http;
using Plugin.Connectivity.Abstractions;
using ModernHttpClient;

namespace Modbusbutton3
{
	public partial class DC1_Change_Inverter : ContentPage
	{
		// Only English texts exist for this page; every language shows them. Lang_Output holds the
		// progress texts, Lang_Display the messages (6-9 and 12: the change's final codes 3-6 and 19).
		public string[] Lang_EN = { "", "", "", "", "", "Searching for new inverters...", "Changing the inverter..." };
		public string[] Lang_EN_DisplayAlert = {
			"Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "",
			"No new inverter found", "The data collector has no inverter on this link", "No inverter of the list is missing",
			"Choose one current inverter and one new inverter", "The inverter was replaced", "The new inverter did not answer",
			"The new inverter's ID could not be set", "The new inverter's Wi-Fi could not be joined",
			"The data collector joins the new inverter's Wi-Fi; the phone reconnects to the data collector meanwhile.",
			"Timeout", "The data collector is busy" };
		string[] Lang_Output, Lang_Display;
		/// <summary>
		/// True on every platform other than Android, and on Android from API level 29 up.
		/// </summary>
		bool APP_Support_API29 = Device.RuntimePlatform != Device.Android || (int)Android.OS.Build.VERSION.SdkInt >= 29;
		RS485_Info RS485_Info_no_result = new RS485_Info();
		WiFi_Info WiFi_Info_no_result = new WiFi_Info();
		/// <summary>
		/// These preset replies hold a single -1 or empty lists, so code reading them sees no
		/// entries instead of null lists.
		/// </summary>
		Search_New_Inverter_Request Search_New_Inverter_No_Result = new Search_New_Inverter_Request { res = new List<int> { -1 } };
		Search_New_Inverter_RS485_Result Search_New_Inverter_RS485_No_Result = new Search_New_Inverter_RS485_Result { missid = new List<int>(), newsn = new List<string>() };
		Search_New_Inverter_WiFi_Result Search_New_Inverter_WiFi_No_Result = new Search_New_Inverter_WiFi_Result { newssid = new List<string>() };
		Change_Inverter_Response Change_Inverter_Response_No_Result = new Change_Inverter_Response();

		/// <summary>Hides the current inverters' rows and unticks them.</summary>
		void Clear_All_Cur_Inv_UI()
		{
			// The XAML defines 32 numbered row slots, found by composed names such as
			// "Stack_Cur_Inv_7_Section", so the loop bound must match that count.
			for (int i = 1; i <= 32; i++)
			{
				Stack_All_Cur_Inv_Section.FindByName<StackLayout>("Stack_Cur_Inv_" + i + "_Section").IsVisible = false;
				Stack_All_Cur_Inv_Section.FindByName<CheckBox>("CheckBox_Cur_Inv_" + i).IsChecked = false;
				Stack_All_Cur_Inv_Section.FindByName<Label>("Label_Cur_Inv_SN_" + i).Text = "";
			}
			Label_Cur_Inv_Title.IsVisible = false;
		}

		/// <summary>Hides both lists and their titles, as before a search.</summary>
		void Reset_All_UI()
		{
			// Current rows are cleared first; the new-inverter rows below also hide their password
			// entries, which only Wi-Fi uses.
			Clear_All_Cur_Inv_UI();
			Label_ID.IsVisible = false;
			Label_SN.IsVisible = false;
			Label_SetID.IsVisible = false;
			Label_New_Inv_Title.IsVisible = false;
			Label_New_Inv_ID.IsVisible = false;
			Label_New_Inv_SN.IsVisible = false;
			Label_New_Inv_Password.IsVisible = false;
			for (int i = 1; i <= 32; i++)
			{
				Stack_All_New_Inv_Section.FindByName<StackLayout>("Stack_New_Inv_" + i + "_Section").IsVisible = false;
				Stack_All_New_Inv_Section.FindByName<CheckBox>("CheckBox_New_Inv_" + i).IsChecked = false;
				Stack_All_New_Inv_Section.FindByName<Label>("Label_New_Inv_SN_" + i).Text = "";
				Stack_All_New_Inv_Section.FindByName<Entry>("Entry_New_Inv_PW_" + i).IsVisible = false;
			}
			Btn_Change.IsVisible = false;
		}

		public class app_connection_request
		{
			public string url { get; set; }
			public string request { get; set; }
		};

		/// <summary>
		/// Parallel lists: index i of sn, id and check_con describe the same inverter, as the
		/// loaders read them with one shared index.
		/// </summary>
		public class RS485_Info
		{
			public List<string> sn { get; set; }
			public List<int> con_status { get; set; }
			public List<int> check_con { get; set; }
			public List<int> id { get; set; }

			/// <summary>
			/// Serial numbers get a trailing comma each and the other lists are plainly joined, so
			/// sn ["A","B"] and id [1,2] give "A,B," and "1,2".
			/// </summary>
			public override string ToString()
			{
				string str_sn = "";
				string str_con_status = "";
				string str_check_con = "";
				string str_id = "";

				foreach (var item in sn)
				{
					str_sn += item + ",";
				}

				str_con_status = string.Join(",", con_status);
				str_check_con = string.Join(",", check_con.ToArray());
				str_id = string.Join(",", id.ToArray());

				return " sn: " + str_sn + "\n con_status: " + str_con_status + "\n check_con: " + str_check_con + "\n id: " + str_id;
			}
		};

		/// <summary>
		/// Same parallel layout as RS485_Info plus a pw list per inverter.
		/// </summary>
		public class WiFi_Info
		{
			public List<string> sn { get; set; }
			public List<int> con_status { get; set; }
			public List<int> check_con { get; set; }
			public List<int> id { get; set; }
			public List<string> pw { get; set; }

			/// <summary>
			/// Builds the same text as RS485_Info.ToString with an added pw line, e.g. pw ["x","y"]
			/// gives "x,y".
			/// </summary>
			public override string ToString()
			{
				string str_sn = "";
				string str_con_status = "";
				string str_check_con = "";
				string str_id = "";
				string str_pw = "";

				foreach (var item in sn)
				{
					str_sn += item + ",";
				}

				str_con_status = string.Join(",", con_status);
				str_check_con = string.Join(",", check_con);
				str_id = string.Join(",", id);
				str_pw = string.Join(",", pw);
				return " sn: " + str_sn + "\n con_status: " + str_con_status + "\n check_con: " + str_check_con + "\n id: " + str_id + "\n pw: " + str_pw;
			}
		};

		public class Search_New_Inverter_Request
		{
			public List<int> res { get; set; }
		};

		public class Change_Inverter_Status
		{
			public int res { get; set; }
		}

		/// <summary>
		/// missid and newsn are separate lists of the missing inverters' IDs and the new serial
		/// numbers found.
		/// </summary>
		public class Search_New_Inverter_RS485_Result
		{
			public List<int> missid { get; set; }
			public List<string> newsn { get; set; }
		};

		public class Search_New_Inverter_WiFi_Result
		{
			public List<string> newssid { get; set; }
		};

		/// <summary>
		/// Wi-Fi change request: the slot id plus the new inverter's SSID and password.
		/// </summary>
		public class Change_Inverter_WiFi_Request
		{
			public string url { get; set; }
			public string type { get; set; }
			public int id { get; set; }
			public string newssid { get; set; }
			public string newpw { get; set; }
		};

		/// <summary>
		/// RS485 change request: the slot id plus the new inverter's serial number.
		/// </summary>
		public class Change_Inverter_RS485_Request
		{
			public string url { get; set; }
			public string type { get; set; }
			public int id { get; set; }
			public string newsn { get; set; }
		};

		public class Change_Inverter_Response
		{
			public List<int> res { get; set; }
		}		


		/// <summary>
		/// Returns 0 when the Modbus receive and conversion both finish without throwing, 1 when
		/// either throws; the value read is discarded. Having no await, it runs synchronously.
		/// </summary>
		private async Task<int> Check_Device_Number_RS485()
		{
			try
			{
				Modbus mb = new Modbus();
				mb.RecieveAndCheckd(1, 3, 101, 1);
				mb.bytetovalue(mb.recievedata, 1);
				return 0;
			}
			catch
			{
				return 1;
			}
		}

		/// <summary>
		/// Tick handler used when RS485 must win: with both boxes ticked it unticks Wi-Fi and
		/// clears the lists. The untick raises the event again, but then only one box is ticked, so
		/// nothing more happens. Exceptions are swallowed.
		/// </summary>
		private async void Mode_Unchecked(object sender, EventArgs e)
		{
			try
			{
				if (this.CheckBox_rs485.IsChecked == true && this.CheckBox_WiFi.IsChecked == true)
				{
					this.CheckBox_WiFi.IsChecked = false;
					Reset_All_UI();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Mirror of Mode_Unchecked that keeps Wi-Fi and drops RS485 when both are ticked.
		/// </summary>
		private async void Mode_Changed(object sender, EventArgs e)
		{
			try
			{
				if (this.CheckBox_WiFi.IsChecked == true && this.CheckBox_rs485.IsChecked == true)
				{
					this.CheckBox_rs485.IsChecked = false;
					Reset_All_UI();
				}
			}
			catch
			{
			}
		}

		private async Task<byte> Load_CurInv_Info_WiFi()
		{
			WiFi_Info response = await get_WiFi_Info("all_info_wifi", Global.DC1_IP);
			Clear_All_Cur_Inv_UI();
			byte number_of_device = 0;

			// Counts only the leading linked entries, at most 10: check_con [1,1,0,1] gives 2 and
			// the fourth is ignored.
			for (var i = 1; i <= 10; i++)
			{
				if (response.check_con[i - 1] == 0)
				{
					break;
				}
				number_of_device++;
			}

			this.Label_ID.IsVisible = true;
			this.Label_SN.IsVisible = true;
			this.Label_SetID.IsVisible = true;
			// Rows are filled from slot 1 up to the count, matching list index j-1.
			for (var j = 1; j <= number_of_device; j++)
			{
				this.Stack_All_Cur_Inv_Section.FindByName<StackLayout>("Stack_Cur_Inv_" + j.ToString() + "_Section").IsVisible = true;
				CheckBox cb = this.Stack_All_Cur_Inv_Section.FindByName<CheckBox>("CheckBox_Cur_Inv_" + j.ToString());
				cb.IsVisible = true;
				cb.IsChecked = false;

				this.Stack_All_Cur_Inv_Section.FindByName<Label>("Label_Cur_Inv_Index_" + j.ToString()).IsVisible = true;
				Label l = this.Stack_All_Cur_Inv_Section.FindByName<Label>("Label_Cur_Inv_SN_" + j.ToString());
				l.IsVisible = true;
				l.Text = response.sn[j - 1];
				Picker p = this.Stack_All_Cur_Inv_Section.FindByName<Picker>("Picker_Cur_Inv_ID_" + j.ToString());
				p.Items.Clear();
				// Items "1" to "250" put item k at index k-1, so SelectedIndex = id-1 shows the ID
				// itself: id 7 selects index 6, "7". The picker is disabled, so the ID is display
				// only.
				for (int k = 1; k <= 250; k++)
				{
					p.Items.Add(k.ToString());
				}
				p.IsVisible = true;
				p.IsEnabled = false;
				p.SelectedIndex = Convert.ToByte(response.id[j - 1]) - 1;
			}

			// The change button and the title appear only when at least one inverter is listed;
			// with none the column headers still show.
			if (number_of_device != 0)
			{
				this.Btn_Change.IsVisible = true;
				this.Label_Cur_Inv_Title.IsVisible = true;
			}

			return number_of_device;
		}

		/// <summary>
		/// RS485 counterpart of Load_CurInv_Info_WiFi: it counts up to all 32 slots, and it
		/// disables each checkbox, which the Wi-Fi loader leaves as it was.
		/// </summary>
		private async Task<byte> Load_CurInv_Info_RS485()
		{
			RS485_Info response = await get_RS485_Info("all_info_rs485", Global.DC1_IP);
			Clear_All_Cur_Inv_UI();
			
			
			byte number_of_device = 0;

			// Stops at the first check_con of 0, so check_con [1,0,...] lists one inverter.
			for (var i = 1; i <= 32; i++)
			{
				if (response.check_con[i - 1] == 0)
				{
					break;
				}
				number_of_device++;
			}

			this.Label_ID.IsVisible = true;
			this.Label_SN.IsVisible = true;
			this.Label_SetID.IsVisible = true;
			for (var j = 1; j <= number_of_device; j++)
			{
				this.Stack_All_Cur_Inv_Section.FindByName<StackLayout>("Stack_Cur_Inv_" + j.ToString() + "_Section").IsVisible = true;
				var cb = this.Stack_All_Cur_Inv_Section.FindByName<CheckBox>("CheckBox_Cur_Inv_" + j.ToString());
				cb.IsVisible = true;
				cb.IsChecked = false;
				cb.IsEnabled = false;

				this.Stack_All_Cur_Inv_Section.FindByName<Label>("Label_Cur_Inv_Index_" + j.ToString()).IsVisible = true;
				Label l = this.Stack_All_Cur_Inv_Section.FindByName<Label>("Label_Cur_Inv_SN_" + j.ToString());
				l.IsVisible = true;
				l.Text = response.sn[j - 1];
				Picker p = this.Stack_All_Cur_Inv_Section.FindByName<Picker>("Picker_Cur_Inv_ID_" + j.ToString());
				p.Items.Clear();
				for (int k = 1; k <= 250; k++)
				{
					p.Items.Add(k.ToString());
				}
				p.IsVisible = true;
				p.IsEnabled = false;
				// Same mapping as the Wi-Fi loader: id 12 selects index 11, item "12".
				p.SelectedIndex = Convert.ToByte(response.id[j - 1]) - 1;
			}

			if (number_of_device != 0)
			{
				this.Btn_Change.IsVisible = true;
				this.Label_Cur_Inv_Title.IsVisible = true;
			}

			// The returned count lets the caller tell an empty link (0) from a filled list.
			return number_of_device;
		}
	}
}
