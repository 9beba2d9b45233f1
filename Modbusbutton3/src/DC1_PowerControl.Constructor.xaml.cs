/*
 * Settings page for a data collector's power-suppression options, driven by HTTP commands to the
 * collector and by Modbus calls. On appearing, Window_Appearing waits for a connection, shown
 * through a Wi-Fi selection popup. It then sets the date pickers from the collector's clock and
 * copies that date out through Modbus. Next it loads the suppression settings into the form and
 * polls a Modbus status value every five seconds. Once polling ends, it fills 48 schedule labels.
 * The HTTP helpers share the URL field and return an empty string on any failure. The save button
 * routes to one SaveOptionalSetting method per mode, which confirms and then posts a command.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DC1_PowerControl : ContentPage
	{
		// The data collector's host and port: the helpers below put "http://" before it.
		string URL = Global.DC1_IP.Replace("http://", "");
		/// <summary>
		/// Holds the integer parsed from the last save reply; int.TryParse leaves 0 here when the
		/// reply is empty or not a number.
		/// </summary>
		int wifi_setting_result = 0;
		/// <summary>
		/// Keeps the five-second status loop in Window_Appearing running while true;
		/// Window_Appearing sets it true on each start.
		/// </summary>
		bool repeatask = false;
		/// <summary>
		/// Last status code read by the polling loop; it picks the text shown in errorcode_val.
		/// </summary>
		int errorcode_temp;

		public DC1_PowerControl()
		{
			InitializeComponent();

		}

		private void Show_Loading_Exception()
		{
		}

		private void Show_SaveSuccess_for_2sec()
		{
		}

		async void SendRequestButtonOnClick(object sender, EventArgs e)
		{
			await Task.Delay(10);
		}

		private void PickerMonth_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

		private void SetButtonClicked(object sender, EventArgs e)
		{
		}

		public class GPS_Info
		{
			public string status { get; set; }
			public double latitude { get; set; }
			public double longitude { get; set; }
		}

		/// <summary>
		/// Fetches GetGPSInfo and copies status, latitude and longitude into a fresh object; the
		/// url argument is not read.
		/// </summary>
		public async Task<GPS_Info> PostRequest_Get_GPS_Info(string url)
		{
			// Defaults returned unchanged when the request, parsing or reading throws: status
			// "Error..." and coordinates 0, 0.
			GPS_Info gps_info = new GPS_Info();
			gps_info.status = "Error...";
			gps_info.latitude = 0;
			gps_info.longitude = 0;
			try
			{
				var request = await Http_Get_Request("GetGPSInfo");
				var me = JsonConvert.DeserializeObject<GPS_Info>(request);

				Debug.WriteLine("You sent to the server status: " + me.status);
				Debug.WriteLine("You sent to the server latitude: " + me.latitude.ToString());
				Debug.WriteLine("You sent to the server time_rtc: " + me.longitude.ToString());
				gps_info.status = me.status;
				gps_info.latitude = me.latitude;
				gps_info.longitude = me.longitude;
			}
			catch (Exception ex)
			{
			}
			return gps_info;
		}

		public class Time_Info
		{
			public string status { get; set; }
			public int time_rtc { get; set; }
		}

		/// <summary>
		/// Requests GetCurrTime and only writes the parsed fields to the debug output; nothing is
		/// returned or stored.
		/// </summary>
		public async Task PostRequest_Test_Time(string url)
		{
			try
			{
				var request = await Http_Get_Request("GetCurrTime");
				var me = JsonConvert.DeserializeObject<Time_Info>(request);

				Debug.WriteLine("You sent to the server status: " + me.status);
				Debug.WriteLine("You sent to the server time_rtc: " + me.time_rtc);
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Returns the collector's clock as seconds in time_rtc; on any failure the result keeps
		/// status "Error..." and 0.
		/// </summary>
		public async Task<Time_Info> PostRequest_Get_Time_Info(string url)
		{
			Time_Info time_info = new Time_Info();
			time_info.status = "Error...";
			time_info.time_rtc = 0;
			try
			{
				// An empty reply from Http_Get_Request fails here or at the next lines, so the
				// catch leaves the defaults in place.
				var request = await Http_Get_Request("GetCurrTime");
				var me = JsonConvert.DeserializeObject<Time_Info>(request);
				Debug.WriteLine("You sent to the server status: " + me.status);
				Debug.WriteLine("You sent to the server time_rtc: " + me.time_rtc);
				time_info.status = me.status;
				time_info.time_rtc = me.time_rtc;
			}
			catch (Exception ex)
			{
			}
			return time_info;
		}

		public async Task<string> Http_Get_Request(string cmd)
		{
			try
			{
				string uri = Device.RuntimePlatform == Device.Android ? "http://" : "http://";
				uri += URL;
				uri += "?cmd=" + cmd;
				var request = new HttpRequestMessage();
				request.RequestUri = new Uri(uri);
				request.Method = HttpMethod.Get;

				var client = new HttpClient();
				// A one-second limit keeps each call short; a slower reply ends in the catch
				// below.
				client.Timeout = System.TimeSpan.FromSeconds(1);

				HttpResponseMessage response = await client.SendAsync(request);

				return await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				// Any failure, including a timeout or a bad URI, comes back as an empty string, so
				// callers must handle "" rather than an exception.
				return "";
			}
		}

		/// <summary>
		/// Same GET as Http_Get_Request, but with the HttpClient default timeout, so a slow
		/// collector is waited on far longer than one second.
		/// </summary>
		public async Task<string> Http_Get_Request1(string cmd)
		{
			try
			{
				string uri = Device.RuntimePlatform == Device.Android ? "http://" : "http://";
				uri += URL;
				uri += "?cmd=" + cmd;
				var request = new HttpRequestMessage();
				request.RequestUri = new Uri(uri);
				request.Method = HttpMethod.Get;

				var client = new HttpClient();

				HttpResponseMessage response = await client.SendAsync(request);

				return await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				return "";
			}
		}

		/// <summary>
		/// Posts cmd and arg as a form-encoded body to the host with no query string, with the same
		/// one-second limit and empty-string result on failure.
		/// </summary>
		public async Task<string> Http_Post_Request(string cmd, string arg)
		{
			try
			{
				string uri = Device.RuntimePlatform == Device.Android ? "http://" : "http://";
				uri += URL;
				var request = new HttpRequestMessage();
				request.RequestUri = new Uri(uri);
				request.Method = HttpMethod.Post;
				// For example cmd "DC1_Set_Suppressfile_Mode3" with arg
				// {"cmd":"DC1_Set_Suppressfile_Mode3"} gives a body of
				// "?cmd=DC1_Set_Suppressfile_Mode3&arg={"cmd":...}".
				request.Content = new StringContent("?cmd=" + cmd + "&arg=" + arg, Encoding.UTF8, "application/x-www-form-urlencoded");
				var client = new HttpClient();
				client.Timeout = System.TimeSpan.FromSeconds(1);

				HttpResponseMessage response = await client.SendAsync(request);

				return await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				return "";
			}
		}

		public class InitInfo_RES
		{
			public string days { get; set; }
			public int hours { get; set; }
			public int minutes { get; set; }
			public int seconds { get; set; }
			public string max_val { get; set; }
			public string min_val { get; set; }

			public string mainip { get; set; }
			public string mainstatus { get; set; }
			public string PVwatt { get; set; }
			public string PVv { get; set; }
			public string pv1ip { get; set; }
			public string pv1status { get; set; }
			public string pv1watt { get; set; }
			public string pv1v { get; set; }
			public string pv2watt { get; set; }
			public string pv2ip { get; set; }
			public string pv2status { get; set; }

			public string loadMode { get; set; }
			public string loadwatt { get; set; }
			public string AGC { get; set; }
			public string status_1 { get; set; }
			public string status_2 { get; set; }
			public string status_3 { get; set; }
			public string status_4 { get; set; }

		};

		/// <summary>
		/// Serialized to JSON and sent as the arg of the save commands.
		/// </summary>
		public class SFInfo_REQ
		{
			public string cmd { get; set; }
		};

		/// <summary>
		/// Shape of the GetSuppressResult reply read in Window_Appearing; all fields are strings,
		/// and PSmode and PSfile are parsed to picker indexes there.
		/// </summary>
		public class SFInfo_RES
		{
			public string errorcode { get; set; }
			public string ScheduleDays { get; set; }
			public string PSmode { get; set; }
			public string PSfile { get; set; }
			public string PSfilename { get; set; }
			public string PSrate { get; set; }
			public string PSday { get; set; }
			public string PSurl { get; set; }
			public string PSpid { get; set; }
			public string PSpvcap { get; set; }
			public string PSsigncap { get; set; }
			public string PSlastupdatetime { get; set; }
			public string PSlastupdateresult { get; set; }
			public string rtcyear { get; set; }
			public string rtcmonth { get; set; }
			public string rtcday { get; set; }
			public string rtchour { get; set; }
			public string rtcminute { get; set; }
			public string rtcsecond { get; set; }
		};

		public class InitInfo_REQ
		{
			public string cmd { get; set; }
		};

		/// <summary>
		/// Two parallel tables of 48 slots each, matching the 48 schedule labels filled in
		/// Window_Appearing.
		/// </summary>
		public class D1ControlSchedulerTable
		{
			private int[] arrrunsecond = new int[48];
			private int[] arrloadpercent = new int[48];

			public int[] Arrrunsecond
			{
				get
				{
					return arrrunsecond;
				}
				set
				{
					// The setter stores the given array as is, with no length check, so later
					// readers must not assume 48 entries.
					this.arrrunsecond = value;
				}
			}

			public int[] Arrloadpercent
			{
				get
				{
					return arrloadpercent;
				}
				set
				{
					this.arrloadpercent = value;
				}
			}

			public string PowerSupply_Curve_Rated_w
			{
				get;
				set;
			}
		}

		/// <summary>
		/// Shows only the rows that belong to the picked mode "0" to "3"; any other item leaves the
		/// rows untouched.
		/// </summary>
		private void PSmodepicker_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (psmode_picker.SelectedItem.Equals("0"))
			{
				stack_psfile.IsVisible = false;
				stack_pspid.IsVisible = false;
				stack_pspvcap.IsVisible = false;
				stack_psrate.IsVisible = false;
				stack_pssigncap.IsVisible = false;
				stack_psurl.IsVisible = false;
				stack_Site.IsVisible = false;
			}
			else if (psmode_picker.SelectedItem.Equals("1"))
			{
				stack_psfile.IsVisible = true;
				stack_pspid.IsVisible = true;
				stack_pspvcap.IsVisible = true;
				stack_psrate.IsVisible = false;
				stack_pssigncap.IsVisible = true;
				stack_psurl.IsVisible = true;
				// In mode 1 the Site row is only shown when the first file option is picked;
				// otherwise it keeps whatever visibility it had.
				if (psfile_picker.SelectedIndex == 0)
				{
					stack_Site.IsVisible = true;
				}
			}
			else if (psmode_picker.SelectedItem.Equals("2"))
			{
				stack_psfile.IsVisible = true;
				stack_pspid.IsVisible = true;
				stack_pspvcap.IsVisible = true;
				stack_psrate.IsVisible = false;
				stack_pssigncap.IsVisible = true;
				stack_psurl.IsVisible = true;
				stack_Site.IsVisible = true;
			}
			else if (psmode_picker.SelectedItem.Equals("3"))
			{
				stack_psfile.IsVisible = false;
				stack_pspid.IsVisible = false;
				stack_pspvcap.IsVisible = true;
				stack_psrate.IsVisible = true;
				stack_pssigncap.IsVisible = true;
				stack_psurl.IsVisible = false;
				stack_Site.IsVisible = true;
			}
		}

		/// <summary>
		/// Sequence: wait for a connection, fill date pickers, copy the date out, load settings,
		/// then poll status until repeatask is false, and finally read the schedule.
		/// </summary>
		private async void Window_Appearing(object sender, EventArgs e)
		{
			// Does nothing while a device selection from the Wi-Fi popup is under way.
			if (WiFi_Control_Center.Is_Selecting_Device)
				return;
			repeatask = true;

			Global.nowpage = 13;
			int Connecting_Error = 0;
			try
			{
				Modbus modbus = new Modbus();

				// Each time gabastart returns nonzero, shows the connect alert and opens the Wi-Fi
				// popup for scan target 1, then retries.
				while (await gabastart() != 0)
				{
					WiFi_Control_Center.Is_Selecting_Device = true;

					await DisplayAlert("", "モバイル機器をデータコレクタに接続してください。", "ok");

					WiFi_Control_Center.Scan_Target = 1;

					await this.Navigation.PushPopupAsync(new WiFi_Control_Center());

					// Polls once a second until Is_Selecting_Device is false again, then loops
					// back to gabastart.
					while (WiFi_Control_Center.Is_Selecting_Device == true)
					{
						await Task.Delay(TimeSpan.FromSeconds(1));
					}
				}

				Year_picker.Items.Clear();
				// Year items run from 1950 to 2049, so item index = year - 1950; for example, 2024
				// sits at index 74.
				for (int i = 1950; i < 2050; i++)
				{
					Year_picker.Items.Add(i.ToString());
				}

				Month_picker.Items.Clear();
				for (int i = 1; i <= 12; i++)
				{
					Month_picker.Items.Add(i.ToString());
				}

				Day_picker.Items.Clear();
				for (int i = 1; i <= 31; i++)
				{
					Day_picker.Items.Add(i.ToString());
				}

				Time_Info time_info = await PostRequest_Get_Time_Info(URL);
				// time_rtc counts seconds from 1970-01-01; for example, 86400 gives 1970-01-02, so
				// the year index is 20, the month index 0 and the day index 1. A failed read gives
				// 0 and so 1970-01-01.
				DateTime times = DateTime.Parse("1970-01-01 00:00:00");
				times = times.AddSeconds(time_info.time_rtc);
				Year_picker.SelectedIndex = times.Year - 1950;
				Month_picker.SelectedIndex = times.Month - 1;
				Day_picker.SelectedIndex = times.Day - 1;

				// The date is only sent out through Modbus when the clock was read; the values are
				// the picker indexes turned back into 1-based year, month and day.
				if (time_info.status != "Error...")
				{
					modbus.RecieveAndCheckd(1, 6, 598, (ushort)(Year_picker.SelectedIndex + 1950));
					modbus.RecieveAndCheckd(1, 6, 599, (ushort)(Month_picker.SelectedIndex + 1));
					modbus.RecieveAndCheckd(1, 6, 600, (ushort)(Day_picker.SelectedIndex + 1));
				}

				string infomation = await Http_Get_Request("GetSuppressResult");
				var response = JsonConvert.DeserializeObject<SFInfo_RES>(infomation);
				// Fills the form for the mode in the reply; a PSmode other than "0" to "3" leaves
				// the pickers and entries unchanged.
				if (String.Compare(response.PSmode, "0") == 0)
				{
					this.psmode_picker.SelectedIndex = int.Parse(response.PSmode);
					this.stack_psfile.IsVisible = false;
					this.stack_pspid.IsVisible = false;
					this.stack_pspvcap.IsVisible = false;
					this.stack_psrate.IsVisible = false;
					this.stack_pssigncap.IsVisible = false;
					this.stack_psurl.IsVisible = false;
					this.stack_Site.IsVisible = false;
				}
				else if (String.Compare(response.PSmode, "1") == 0)
				{
					this.psmode_picker.SelectedIndex = int.Parse(response.PSmode);
					this.stack_psfile.IsVisible = true;
					this.stack_pspid.IsVisible = true;
					this.stack_pspvcap.IsVisible = true;
					this.stack_psrate.IsVisible = false;
					this.stack_pssigncap.IsVisible = true;
					this.stack_psurl.IsVisible = true;
					this.psfile_picker.SelectedIndex = int.Parse(response.PSfile);
					psrate_entry.Text = string.Empty;
					psurl_entry.Text = response.PSurl;
					pspid_entry.Text = response.PSpid;
					pspvcap_entry.Text = response.PSpvcap;
					pssigncap_entry.Text = response.PSsigncap;
					// Check_Site gives -1 when the URL is not one of the Site_picker items, which
					// leaves no site selected.
					Site_picker.SelectedIndex = (int)Check_Site(response.PSurl);
					if (psfile_picker.SelectedIndex == 0)
					{
						stack_Site.IsVisible = true;
					}
				}
				else if (String.Compare(response.PSmode, "2") == 0)
				{
					this.psmode_picker.SelectedIndex = int.Parse(response.PSmode);
					this.stack_psfile.IsVisible = true;
					this.stack_pspid.IsVisible = true;
					this.stack_pspvcap.IsVisible = true;
					this.stack_psrate.IsVisible = false;
					this.stack_pssigncap.IsVisible = true;
					this.stack_psurl.IsVisible = true;
					this.psfile_picker.SelectedIndex = int.Parse(response.PSfile);
					psrate_entry.Text = string.Empty;
					psurl_entry.Text = response.PSurl;
					pspid_entry.Text = response.PSpid;
					pspvcap_entry.Text = response.PSpvcap;
					pssigncap_entry.Text = response.PSsigncap;
					Site_picker.SelectedIndex = (int)Check_Site(response.PSurl);
					this.stack_Site.IsVisible = true;
				}
				else if (String.Compare(response.PSmode, "3") == 0)
				{
					this.psmode_picker.SelectedIndex = int.Parse(response.PSmode);
					this.stack_psfile.IsVisible = false;
					this.stack_pspid.IsVisible = false;
					this.stack_pspvcap.IsVisible = true;
					this.stack_psrate.IsVisible = true;
					this.stack_pssigncap.IsVisible = true;
					this.stack_psurl.IsVisible = false;
					// Mode 3 clears the file picker and the URL and ID entries, and uses PSrate
					// instead.
					this.psfile_picker.SelectedIndex = -1;
					psrate_entry.Text = response.PSrate;
					psurl_entry.Text = string.Empty;
					pspid_entry.Text = string.Empty;
					pspvcap_entry.Text = response.PSpvcap;
					pssigncap_entry.Text = response.PSsigncap;
					Site_picker.SelectedIndex = (int)Check_Site(response.PSurl);
					this.stack_Site.IsVisible = true;
				}
				Update_Date_Time();

				// From here on, each PCS_Update message sent by DC1_MainPage refreshes the date
				// and time again.
				MessagingCenter.Subscribe<DC1_MainPage, string>(this, "PCS_Update", (source, arg) =>
				{
					Update_Date_Time();
				});

				// Reads a status value every five seconds; the schedule read below only runs after
				// this loop stops.
				while (repeatask == true)
				{
					modbus.RecieveAndCheckd(1, 3, 699, 1);
					errorcode_temp = modbus.TCP_bytetovalue(modbus.recievedata, 1);
					// Codes 1 to 10 and 20 to 26 have fixed labels, with 23 to 25 showing the same
					// text; any other value shows "---".
					switch (errorcode_temp)
					{
						case 1:
							errorcode_val.Text = "ファイルが見つからない";
							break;
						case 2:
							errorcode_val.Text = "データヘッダーエラー";
							break;
						case 3:
							errorcode_val.Text = "データの制御値エラー";
							break;
						case 4:
							errorcode_val.Text = "データチェックサムエラー";
							break;
						case 5:
							errorcode_val.Text = "データのIDと設定ID番号が一致しない";
							break;
						case 6:
							errorcode_val.Text = "データ期限切れ";
							break;
						case 7:
							errorcode_val.Text = "未登録 ID";
							break;
						case 8:
							errorcode_val.Text = "接続異常";
							break;
						case 9:
							errorcode_val.Text = "スケジュールエラーの修正";
							break;
						case 10:
							errorcode_val.Text = "更新スケジュールエラー";
							break;
						case 20:
							errorcode_val.Text = "待機";
							break;
						case 21:
							errorcode_val.Text = "ローディング";
							break;
						case 22:
							errorcode_val.Text = "登録成功………更新中";
							break;
						case 23:
							errorcode_val.Text = "更新完了";
							break;
						case 24:
							errorcode_val.Text = "更新完了";
							break;
						case 25:
							errorcode_val.Text = "更新完了";
							break;
						case 26:
							errorcode_val.Text = "USBからの更新の成功";
							break;
						default:
							errorcode_val.Text = "---";
							break;
					}
					// Checked again before the wait so a stop request does not cost another five
					// seconds.
					if (repeatask == false)
						break;
					await Task.Delay(TimeSpan.FromSeconds(5));
				}

				modbus.RecieveAndCheckd(1, 3, 601, 48);

				for (int i = 0; i < 48; i++)
				{
					// Label PCS_Schedule_n takes the received byte at index 10 + 2*(n-1); for
					// example, label 1 reads index 10 and label 48 reads index 104, shown with a
					// "%" sign.
					PCS_Schedule_StackLayout.FindByName<Label>("PCS_Schedule_" + (i + 1).ToString()).Text = modbus.recievedata[(10 + (i * 2))] + "%";
				}
				modbus = null;
			}
			catch
			{
				// Any exception anywhere above, including a null or unparsable settings reply,
				// ends the sequence and shows the connect alert once.
				Connecting_Error = 1;
			}
			if (Connecting_Error == 1)
			{
				await DisplayAlert("", "モバイル機器をデータコレクタに接続してください。", "ok");
			}
		}

		/// <summary>
		/// Routes by the picked mode text; no matching item means nothing is saved.
		/// </summary>
		private void Btn_Clicked_PSsetting(object sender, EventArgs e)
		{
			if (psmode_picker.SelectedItem.Equals("0"))
				SaveOptionalSetting_mode0();
			else if (psmode_picker.SelectedItem.Equals("1"))
				SaveOptionalSetting_mode1();
			else if (psmode_picker.SelectedItem.Equals("2"))
				SaveOptionalSetting_mode2();
			else if (psmode_picker.SelectedItem.Equals("3"))
				SaveOptionalSetting_mode3();
		}

		private async void SaveOptionalSetting_mode0()
		{
			// After the confirmation, posts the Mode0 command; the reply is stored in
			// wifi_setting_result.
			if (this.psmode_picker.SelectedIndex == 0)
			{
				var confirmResult = await DisplayAlert("", "モバイル機器からサーバー・PLLモードの機能はWi-Fi Settingの設定へ導入されます。\r設定してよろしいでしょうか？", "はい", "いいえ");
				if (confirmResult == true)
				{
					SFInfo_REQ sfinfo_req = new SFInfo_REQ();
					sfinfo_req.cmd = "DC1_Set_Suppressfile_Mode0";

					var result = JsonConvert.SerializeObject(sfinfo_req);
					System.Diagnostics.Debug.WriteLine("result: " + result);
					int.TryParse(await Http_Post_Request(sfinfo_req.cmd, result), out wifi_setting_result);
				}
			}
		}

		private async void SaveOptionalSetting_mode1()
		{
			// Mode 1 refuses to save until a file option is picked.
			if (psfile_picker.SelectedIndex.Equals(-1))
			{
				await DisplayAlert("", "オプション設定 のサーバーの場所の設定が間違っている", "OK");
				return;
			}
			var confirmResult = await DisplayAlert("", "モバイル機器からサーバー・PLLモードの機能はWi-Fi Settingの設定へ導入されます。\r設定してよろしいでしょうか？", "はい", "いいえ");
			if (confirmResult == true)
			{
				SFInfo_REQ sfinfo_req = new SFInfo_REQ();
				sfinfo_req.cmd = "DC1_Set_Suppressfile_Mode1";

				var result = JsonConvert.SerializeObject(sfinfo_req);
				System.Diagnostics.Debug.WriteLine("result: " + result);
				int.TryParse(await Http_Post_Request(sfinfo_req.cmd, result), out wifi_setting_result);
			}
		}

		private async void SaveOptionalSetting_mode2()
		{
			// Mode 2 refuses to save when the first file option is picked.
			if (psfile_picker.SelectedIndex.Equals(0))
			{
				await DisplayAlert("", "USBのサーバーの場所の設定が間違っている", "OK");
				return;
			}
			var confirmResult = await DisplayAlert("", "モバイル機器からサーバー・PLLモードの機能はWi-Fi Settingの設定へ導入されます。\r設定してよろしいでしょうか？", "はい", "いいえ");
			if (confirmResult == true)
			{
				SFInfo_REQ sfinfo_req = new SFInfo_REQ();
				sfinfo_req.cmd = "DC1_Set_Suppressfile_Mode2";

				var result = JsonConvert.SerializeObject(sfinfo_req);
				System.Diagnostics.Debug.WriteLine("result: " + result);
				int.TryParse(await Http_Post_Request(sfinfo_req.cmd, result), out wifi_setting_result);
			}
		}

		private async void SaveOptionalSetting_mode3()
		{
			// Mode 3 has no precondition and goes straight to the confirmation.
			var confirmResult = await DisplayAlert("", "モバイル機器からサーバー・PLLモードの機能はWi-Fi Settingの設定へ導入されます。\r設定してよろしいでしょうか？", "はい", "いいえ");
			if (confirmResult == true)
			{
				SFInfo_REQ sfinfo_req = new SFInfo_REQ();
				sfinfo_req.cmd = "DC1_Set_Suppressfile_Mode3";

				var result = JsonConvert.SerializeObject(sfinfo_req);
				System.Diagnostics.Debug.WriteLine("result: " + result);
				int.TryParse(await Http_Post_Request(sfinfo_req.cmd, result), out wifi_setting_result);
			}
		}

		/// <summary>
		/// The index of the site in Site_picker whose server URL is url, or -1.
		/// </summary>
		private int Check_Site(string url)
		{
			return Site_picker.Items.IndexOf(url);
		}

		private bool Check_White_Space_Exist(string str)
		{
			bool flag = false;

			// Only the space character counts; tabs or other whitespace give false. For example,
			// "a b" gives true and "ab" gives false.
			for (int j = 0; j < str.Length; j++)
			{
				if (str[j] == ' ')//White Space exists
				{
					flag = true;
					break;
				}
			}
			return flag;
		}
	}
}
