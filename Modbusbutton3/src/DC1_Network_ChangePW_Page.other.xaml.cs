// Members moved here unchanged from the DC1_Network_ChangePW_Page pieces; this file stays out of
// the build. They belong to another page of the same name, which sets passwords through a device
// service on port 8484 (/devices/dcs/@self/..., Global.last_inverter_url), shows results in
// tick/cross images and quick-setting, power-unit and temperature-unit controls that its view
// doesn't have (Switch_quick, tickcross_1..6, urpw, urpw_DC1, PowerUnitPicker,
// TemperatureUnitPicker), and uses allow, OnPicker, TapPwSet_DC1_new, TapPwSet_new, PW_Set_Input,
// Net_Set_Input, Modbus.RecieveAndCheckd_101_1/recievedata_final and the pages DC1_Main_Page,
// Reset_Select_Page, DC1_Control_Main_Page and DCset_Version_Page, defined nowhere; and the copies
// of members and classes built from the other pieces.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Settings;
using System.Net.Http;
using Rg.Plugins.Popup.Services;

namespace Modbusbutton3
{
	public partial class DC1_Network_ChangePW_Page : ContentPage
	{

		async Task<string> PostRequest_INV_PW_Info_set_result(string URL, string url)
		{
			var BaseURL = "http://" + URL + ":8484";

			// This fixed pause comes before every request, so it adds to any wait the caller has
			// already made.
			await Task.Delay(2000);
			var client = new HttpClient();


			var responseString = await client.GetAsync(BaseURL + url);
			var data = await responseString.Content.ReadAsStringAsync();



			var result = JsonConvert.DeserializeObject<PW_Set_Result_Info>(data);
			if (result.status == 0)
			{
				return "Success";
			}
			return "Failed";
		}

		/// <summary>
		/// Waits 4 s; with the 2 s inside the request helper, the check starts about 6 s after the
		/// call. On "Success" it sets images 4 to 6 to "1.png", shows Lang_Display[3] and returns
		/// true. Otherwise it sets them to "2.png" and returns false without an alert.
		/// </summary>
		public async Task<bool> Check_Inv_Pwd_Result()
		{
			await Task.Delay(4000);  //就照原本的探針內容
			string result2 = await PostRequest_INV_PW_Info_set_result(Global.last_inverter_url,
									"/devices/@self/@self/@self/@self");
			if (result2 == "Success")
			{
				tickcross_4.Source = "1.png";
				tickcross_5.Source = "1.png";
				tickcross_6.Source = "1.png";
				await DisplayAlert("", Lang_Display[3], "OK");
				return true;
			}
			else
			{
				// Each failed check appends one more comma-prefixed entry, so repeated failures
				// for the same id leave duplicate entries in failed_ID.
				failed_ID += "," + id;
				tickcross_4.Source = "2.png";
				tickcross_5.Source = "2.png";
				tickcross_6.Source = "2.png";
				return false;
			}
		}

		/// <summary>
		/// Does nothing unless Switch_quick is on. When it is on, it starts a loop that polls with
		/// RecieveAndCheckd(1, 3, 101, 1) and reads byte 8 of recievedata_final after each poll.
		/// </summary>
		async Task<bool> PW_Set_Process()
		{
			bool ans = false;
			if (Switch_quick.IsToggled) {

				int count_down = 0;
				Modbus test_s = new Modbus();
				// BeginInvokeOnMainThread queues the lambda and returns at once. The awaits inside
				// the loop give the UI thread back between polls.
				Device.BeginInvokeOnMainThread(async () =>
					{
						while (true)
						{
							
							test_s.RecieveAndCheckd(1, 3, 101, 1);
							// Byte 8 decides each round. A value of 0 sets ans, marks images 4 to
							// 6 with "1.png" and stops. A value of 10 stops with no change. Any
							// other value waits 3 s and polls again.
							if (test_s.recievedata_final[8] == 0)
							{
								ans = true;
								tickcross_4.Source = "1.png";
								tickcross_5.Source = "1.png";
								tickcross_6.Source = "1.png";
								break;
							}
							else if (test_s.recievedata_final[8] == 10)
							{
								//don't need to operate any action  
								break;
							}

							await Task.Delay(3000); //Making countdown CPU no noisy         
							// The check comes before the increment, so the loop gives up after the
							// 52nd poll that ends neither way. That is 52 waits of 3 s, about 156
							// s plus the polling time.
							if (count_down > 50)
							{
								//You can't pair the inverter no matter what ,so give up   
								break;
							}
							count_down++;
						}
					});

			}

			return ans;

		}

		void PW_Picker_CheckedChanged_DC1(object sender, int e)
		{
		} 

		/// <summary>
		/// Copies the seven network fields into a Net_Set_Input and serializes it to JSON. It then
		/// POSTs it as UTF-8 application/json to port 8484 of URL. The response is never read, so
		/// "Success" comes back whenever the POST completes without throwing, whatever HTTP status
		/// it carries.
		/// </summary>
		async Task<string> PostRequest_Set_Net_Info(string URL, string url, string Interface, string Protocol,  
														string IP_addr, string Subnet_Mask, string Gateway_IP,
														string DNS1, string DNS2)
		{
			Net_Set_Input obj = new Net_Set_Input();
			obj.Interface = Interface;
			obj.Protocol = Protocol;
			obj.IP_addr = IP_addr;
			obj.Subnet_Mask = Subnet_Mask;
			obj.Gateway_IP = Gateway_IP;
			obj.DNS1 = DNS1;
			obj.DNS2 = DNS2;

			var BaseURL = "http://" + URL + ":8484";
			var jsonstring = JsonConvert.SerializeObject(obj);
			var client = new HttpClient();
			HttpContent contentPost = new StringContent(jsonstring, Encoding.UTF8, "application/json");
			var responseString = await client.PostAsync(BaseURL + url, contentPost);
			return "Success";
		}

		/// <summary>
		/// Sends a plain GET to BaseURL + url. "Success" only means GetStringAsync finished. A
		/// non-success HTTP status makes GetStringAsync throw, and that exception reaches the
		/// caller's catch.
		/// </summary>
		private async Task<string> PostRequest_PW_Info_set(string URL, string url, string pw)
		{
			var BaseURL = "http://" + URL + ":8484";
			var client = new HttpClient();
			await client.GetStringAsync(BaseURL + url);
			return "Success";
		}

		/// <summary>
		/// Puts pw into confPass and inv_id into id, then POSTs them as JSON to port 8484. The
		/// reply's status is mapped the same way as in the result check: 0 gives "Success",
		/// anything else "Failed".
		/// </summary>
		async Task<string> PostRequest_INV_PW_Info_set(string URL, string url, string pw,int inv_id)
		{
			PW_Set_Input obj = new PW_Set_Input();
			obj.confPass = pw;
			obj.id = inv_id;
			var BaseURL = "http://" + URL + ":8484";
			var jsonstring = JsonConvert.SerializeObject(obj);
			var client = new HttpClient();
			HttpContent contentPost = new StringContent(jsonstring, Encoding.UTF8, "application/json");
			var responseString = await client.PostAsync(BaseURL + url, contentPost);
			var data = await responseString.Content.ReadAsStringAsync();
			var result = JsonConvert.DeserializeObject<PW_Set_Info>(data);
			if (result.status  == 0)
			{
				return "Success";
			}
			return "Failed";
		}

		/// <summary>
		/// Validates only when PW_Picker_DC1 is at index 1. A new and confirm mismatch shows
		/// Lang_Display[10]. A length outside 8..16 shows Lang_Display[5]: a 7-character entry
		/// stops here, while 8 and 16 pass. With the quick switch on, it then sends the request and
		/// marks images 1 to 3.
		/// </summary>
		async void TapPwSet_DC1(object sender, EventArgs args)
		{
			try
			{
				
				// At index 0 neither check runs, so the two entries are not compared or
				// length-checked.
				if (PW_Picker_DC1.SelectedIndex == 1)
				{
					if (newpw_DC1.Text != confirmpw_DC1.Text)
					{
						await DisplayAlert("", Lang_Display[10], Lang_Display[1]);
						return;
					}

					// If both entries are null they compare equal, so Length throws here. The
					// empty catch below then ends the handler with no message.
					if (newpw_DC1.Text.Length < 8 || newpw_DC1.Text.Length > 16)
					{
						await DisplayAlert("", Lang_Display[5], Lang_Display[1]);
						return;
					}
			 
				}

				if (Switch_quick.IsToggled)
				{  
					string result;
					// The reachability result only chooses a branch. Both branches send the same
					// request, set the same images and show Lang_Display[2] on success.
					bool cloud_check_ans = await CrossConnectivity.Current.IsRemoteReachable("https://v2.solar-cloud.example/easyFindMinisiteAPI/api/checkUser");
					if (cloud_check_ans == true)
					{  
						result = await PostRequest_PW_Info_set(Global.last_inverter_url, "/devices/dcs/@self/@self/@self", urpw_DC1.Text);
						if (result == "Success")
						{
							tickcross_1.Source = "1.png";
							tickcross_2.Source = "1.png";
							tickcross_3.Source = "1.png";
							await DisplayAlert(Lang_Display[1], Lang_Display[2], "OK");
						}
						else
						{
							tickcross_1.Source = "2.png";
							tickcross_2.Source = "2.png";
							tickcross_3.Source = "2.png";
						}
					}
					else
					{ 
						result = await PostRequest_PW_Info_set(Global.last_inverter_url, "/devices/dcs/@self/@self/@self", urpw_DC1.Text);
						if (result == "Success")
						{
							tickcross_1.Source = "1.png";
							tickcross_2.Source = "1.png";
							tickcross_3.Source = "1.png";
							await DisplayAlert(Lang_Display[1], Lang_Display[2], "OK");
						}
						else
						{
							tickcross_1.Source = "2.png";
							tickcross_2.Source = "2.png";
							tickcross_3.Source = "2.png";
						}
					}
					// TapPwSet_DC1_new is not awaited. The quick path and the fall-through path
					// both call it, so it runs whether the switch is on or off.
					TapPwSet_DC1_new();
					return;
				}
				TapPwSet_DC1_new();
			}
			catch (Exception e)
			{

			}
		}

		/// <summary>
		/// Follows the same steps as TapPwSet_DC1 but uses PW_Picker, newpw, confirmpw and urpw.
		/// Unlike TapPwSet_DC1, it shows no alert after a successful quick step.
		/// </summary>
		async void TapPwSet(object sender, EventArgs args)
		{    
			try
			{
				if (PW_Picker.SelectedIndex == 1)
				{
					if (newpw.Text != confirmpw.Text)
					{
						await DisplayAlert("", Lang_Display[10], Lang_Display[1]);
						return;
					}

					if (newpw.Text.Length < 8 || newpw.Text.Length > 16)
					{
						await DisplayAlert("", Lang_Display[5], Lang_Display[1]);
						return;
					}

		 		}

				if (Switch_quick.IsToggled)
				{
					string result;
					bool cloud_check_ans = await CrossConnectivity.Current.IsRemoteReachable("https://v2.solar-cloud.example/easyFindMinisiteAPI/api/checkUser");
					if (cloud_check_ans == true) {
						result = await PostRequest_PW_Info_set (Global.last_inverter_url, "/devices/dcs/@self/@self/@self",  urpw.Text);
						if (result == "Success") {
							tickcross_1.Source = "1.png";
							tickcross_2.Source = "1.png";
							tickcross_3.Source = "1.png";
						} else {
							tickcross_1.Source = "2.png";
							tickcross_2.Source = "2.png";
							tickcross_3.Source = "2.png";
						}
					} else {
						result = await PostRequest_PW_Info_set (Global.last_inverter_url, "/devices/dcs/@self/@self/@self", urpw.Text);
						if (result == "Success") {
							tickcross_1.Source = "1.png";
							tickcross_2.Source = "1.png";
							tickcross_3.Source = "1.png";
						} else {
							tickcross_1.Source = "2.png";
							tickcross_2.Source = "2.png";
							tickcross_3.Source = "2.png";
						}
					}
				
					TapPwSet_new ();
					return;
				}
             
				TapPwSet_new ();

			}
			catch (Exception e)
			{

			}
		}

		/// <summary>
		/// At index 1 it loads Wi-Fi data with argument "1" and maps status to the pa0/pa1 flags.
		/// Status 0 enables both, status 1, 2 and 4 enable only pa0, and status 3 enables neither.
		/// Status 1 writes a fixed message into urpw instead of show_pw. Any other status leaves
		/// the flags and urpw as they were.
		/// </summary>
		async public void PW_Picker_CheckedChanged(object sender, EventArgs e)
		{
			if (PW_Picker.SelectedIndex == 1)
			{//Differnet password
				wifi_data = await PostRequest_all_info_wifi (Global.last_inverter_url, "1");
				if (wifi_data.status == 1) {
					urpw.Text = "Seems unable to connect with Inverter.\nPassword can be anything then.";
					allow("pa0",true);
					allow("pa1",false);

				}else if (wifi_data.status ==2){
					allow("pa0",true);
					allow("pa1",false);
					urpw.Text = wifi_data.show_pw;
				}else if (wifi_data.status ==4){
					allow("pa0",true);
					allow("pa1",false);
					urpw.Text = wifi_data.show_pw;
				}else if (wifi_data.status ==3){
					allow("pa0",false);
					allow("pa1",false);
					urpw.Text = wifi_data.show_pw;
				}
				else if (wifi_data.status ==0){
					allow("pa0",true);
					allow("pa1",true);
					urpw.Text = wifi_data.show_pw;
				}

			}
			else if (PW_Picker.SelectedIndex == 0) 
			{
				// At index 0 the stored cloud password is shown as is.
				urpw.Text = Settings.Cloud_Pw;
			}         
		}

		/// <summary>
		/// When a cloud password is stored, show_marked_PW fills show, which is displayed on the
		/// line after the stored email in urpw_DC1. The page then runs the Modbus check before
		/// setting up the two unit pickers.
		/// </summary>
		async protected override void OnAppearing()
		{
			if (Settings.Cloud_Pw != null)
			{
				show_marked_PW();
				urpw_DC1.Text = Settings.Cloud_Email + "\n" + show;
			}

			// The picker setup below waits until the Modbus check has finished.
			int result = await test_inverter() ;

			OnPicker ("PowerUnit", PowerUnitPicker);                        
			// A null PowerUnit does not equal string.Empty, so only an empty string selects the
			// default index 0. The temperature picker below follows the same rule.
			if (Settings.PowerUnit == string.Empty) { 
				// default to kW on mobile 
				PowerUnitPicker.SelectedIndex = 0; 
			} 

			OnPicker ("TemperatureUnit", TemperatureUnitPicker);                        
			if (Settings.TemperatureUnit == string.Empty) { 
				// default to °C on mobile
				TemperatureUnitPicker.SelectedIndex = 0; 
			} 
		}

		/// <summary>
		/// Makes one RecieveAndCheckd_101_1(1) call. A return code of 0 gives byte 8 of
		/// recievedata.
		/// </summary>
		public async Task<int> test_inverter()
		{
			Modbus a = new Modbus ();
			int rt = await a.RecieveAndCheckd_101_1 (1);

			if ( rt == 0 ) {
				return a.recievedata [8];

			} else {
				// Every nonzero return code maps to 40, not just one particular code.
				return 40;  //逾时 等待 MB return 是 101.1
			}
		}

		WiFi_Info WiFi_Info_no_result = new WiFi_Info();
		RS485_Info RS485_Info_no_result = new RS485_Info();

		RES_Info2 no_res = new RES_Info2();

        /// <summary>
        /// Builds six toolbar items, each of which creates a new page instance every time it is
        /// tapped. "Home" is primary and the rest go to the secondary overflow. "Change PW" pushes
        /// a fresh copy of this same page onto the stack. "About" opens through PopupNavigation
        /// instead of the page Navigation stack.
        /// </summary>
        public DC1_Network_ChangePW_Page()
        {
            InitializeComponent();
            List<ToolbarItem> tool_list = new List<ToolbarItem>();
            tool_list.Add(new ToolbarItem
            {
                Text = "Home",
                Icon = "ic_phonelink_setup_white_24dp.png",
                Order = ToolbarItemOrder.Primary,
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new DC1_Main_Page());
                })
            });
            tool_list.Add(new ToolbarItem
            {
                Text = "Reset",
                Icon = "ic_signal_wifi_off_white_24dp.png",
                Order = ToolbarItemOrder.Secondary,
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new Reset_Select_Page());
                })

            });
            tool_list.Add(new ToolbarItem
            {
                Text = "Change PW",
                Icon = "ic_vpn_key_white_24dp.png",
                Order = ToolbarItemOrder.Secondary,
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new DC1_Network_ChangePW_Page());
                })

            });
            tool_list.Add(new ToolbarItem
            {
                Text = "Control",
                Icon = "ic_settings_remote_white_24dp.png",
                Order = ToolbarItemOrder.Secondary,
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new DC1_Control_Main_Page());
                })

            });
            tool_list.Add(new ToolbarItem
            {
                Text = "New DC1",
                Icon = "ic_note_add_white_24dp.png",
                Order = ToolbarItemOrder.Secondary,
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new DC1_Choose_Location_Page());
                })

            });
            tool_list.Add(new ToolbarItem
            {
                Text = "About",
                Icon = "ic_error_outline_white_24dp.png",
                Order = ToolbarItemOrder.Secondary,
                Command = new Command(async () =>
                {
                    await PopupNavigation.Instance.PushAsync(new DCset_Version_Page());
                })
            });
            // Items are added in list order, and that order is the order they appear in the
            // toolbar.
            foreach (var g in tool_list) ToolbarItems.Add(g);



        }

        public class Net_Info
        {
            public int res { get; set; }
        }

        public class PW_Set_Info
        {
            public int res { get; set; }
        }

        /// <summary>
        /// No attributes rename these properties, so Newtonsoft uses the property names unchanged
        /// as JSON keys.
        /// </summary>
        public class Net_Info_Set
        {
            public string url { get; set; }
            public string Interface { get; set; }
            public string Protocol { get; set; }
            public string IP_addr { get; set; }
            public string Subnet_Mask { get; set; }
            public string Gateway_IP { get; set; }
            public string DNS1 { get; set; }
            public string DNS2 { get; set; }
        }

        public class PW_Set
        {
            public string url { get; set; }
            public string pw { get; set; }
        }

        public class INV_PW_Set
        {
            public string url { get; set; }
            public string pw { get; set; }

            public int inv_id { get; set; }
        }

        private class INV_PW_Set
        {
            public string url;
        }
        class PW_Set_Info
        {
            public int res;
        }

        PW_Set_Info response;
	}
}
