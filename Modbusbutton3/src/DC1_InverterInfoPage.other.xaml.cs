// Members of DC1_InverterInfoPage from another class of the same name (another app), or repeats of
// members built elsewhere: moved here unchanged and kept out of the build (see README.md).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Modbusbutton3
{
    public partial class DC1_InverterInfoPage
    {
        // from DC1_InverterInfoPage.Constructor.xaml.cs (lines 631-731)
		/// <summary>
		/// Shape of the grid-lock reply: a code, a status text and a list of getGrid_data items.
		/// </summary>
		public class grid_get_res
		{
			public int code { set; get; }
			public string status { set; get; }
			/// <summary>
			/// Declared as IEnumerable, so callers reach single items through LINQ, as Read_All
			/// does with ElementAt.
			/// </summary>
			public IEnumerable<getGrid_data> data { set; get; }


		}
		/// <summary>
		/// Sends one multipart POST to FRTable.Post_URL and parses the reply into a grid_get_res.
		/// Of grid_index only the count is used, as the last argument to JSON_FORM; the id list
		/// becomes the job id of the command. Any exception, whether in framing, sending or
		/// parsing, returns grid_get_res_no_data in place of throwing.
		/// </summary>
		async Task<grid_get_res> PostRequest_Grid_Get(List<int> grid_index, List<int> id)
		{
			// The shared request fields are reset on every call, so values left by earlier
			// requests never reach this frame; Read_All writes the same values after a scan.
			client = new ByteString(new byte[5] { 0xE7, 0x03, 0x56, 0x9C, 0x98 });
			timeout = new ByteString(new byte[] { 0, 0, 0, 0 });
			macreset = new ByteString(new byte[] { 0xE7, 0x02, 0x01, 0x90, 0xDA });
			macaddress = new ByteString(new byte[] { });
			individual_id = 225;
			networkNum = new ByteString(new byte[] { 0x0F, 0xFE });
			try
			{
				using (HttpClient Client = new HttpClient())
				{
					var Data = new MultipartFormDataContent();


					JSON_LED JL = new JSON_LED();
					JL.cmd = 0x83;
					JL.macreset = macreset;
					JL.majorcode = 0x56;
					JL.minorcode = 0x9C;
					JL.enstrength = 255;
					JL.jobid = id;
					JL.macfilter = macaddress;
					JL.timeout = timeout;
					JL.item_index = grid;
					LED_JSON_DS JDS = new LED_JSON_DS();
					JI JJ = new JI();
					// CmdFrame takes JDS and JJ by ref, and AssembleMsg receives whatever CmdFrame
					// left in them, so the two calls have to stay in this order.
					int G = JSON_MEC.CmdFrame(JL, ref JDS, ref JJ);
					G = JSON_MEC.AssembleMsg(JDS, ref JJ); 
					String ss = Tables_Page.cryptohex(JDS.jsondata);
					int length = ss.Length;
					// length & 0x07 is non-zero whenever the length is not a multiple of 8, so the
					// loop appends "0" until it is: 21 characters gain three to reach 24, while 16
					// or 0 characters stay unchanged.
					while (Convert.ToBoolean(length & 0x07))
					{
						ss += "0";
						length = ss.Length;
					}
					S_JSON[] Packet_J = new S_JSON[2];

					Packet_J[0].cmd = 1;
					Packet_J[0].table = 1;

					// The declared size is the JSON data length plus 4; 100 bytes of data give
					// 104.
					Packet_J[1].cmd = (uint)(JDS.jsondata.Length + 4);
					Packet_J[1].table = 0;

					CS_FORM[] Packet_F = new CS_FORM[4];
					Packet_F[0].recmd = 33;
					Packet_F[0].redata = individual_id;
					Packet_F[0].length = (uint)(JDS.jsondata.Length + 4);
					// The subtraction is done in int and then cast to uint, so data shorter than
					// 200 bytes wraps around: 150 bytes give -50, which becomes 4294967246.
					Packet_F[0].leftlength = (uint)(JDS.jsondata.Length - 200);

					Packet_F[1].TEXT = ss;
					Packet_F[1].elength = (uint)JDS.jsondata.Length;
					// JJ.encrypt picks the value 201 when true and 4 when false.
					Packet_F[1].delength = JJ.encrypt ? (uint)201 : (uint)4;

					Packet_F[2].dcmd = 1;
					Packet_F[2].table = 1;

					Packet_F[3].dcmd = (uint)(JDS.jsondata.Length + 4);
					Packet_F[3].dtable = 0;

					// JSON_FORM fills Data by ref from both packet arrays and from the count of
					// grid_index given as a string.
					JSON_FORM(Packet_J, Packet_F, ref Data, grid_index.Count().ToString());
					HttpResponseMessage Response = await Client.PostAsync(FRTable.Post_URL, Data);
					string Returnmsg = await Response.Content.ReadAsStringAsync();
					// The raw reply is run through JSON_FORM_REVERSE before it is deserialized, so
					// the JSON parser never sees the raw reply text.
					object ret = JsonConvert.DeserializeObject<grid_get_res>(JSON_FORM_REVERSE(Returnmsg));
					grid_get_res ret2 = (grid_get_res)ret;

					return ret2;
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine("PostRequest_WiFi_Unpair_Unbind has something wrong with writing the msg as httpmultipart");
				return grid_get_res_no_data;
			}

		}
        // from DC1_InverterInfoPage.Constructor.xaml.cs (lines 592-629)
		public async Task<int> test_inverter()
		{
			return 0;
		}

		/// <summary>
		/// Shows the busy indicator and tries two reads in turn. The first is a retrying check at
		/// address 2 on the four registers from 24201. If that fails, a fresh Modbus object checks
		/// one register at 172 on address 1. Every exit path, the caught exception included, hides
		/// the indicator again.
		/// </summary>
		public async void Check_Maximum_Power()
		{
			Indicator.IsVisible = true;

			try
			{
				Modbus Mod = new Modbus();
				Mod.MBPort_Read(24201, 4);
				// The check uses the same register and count as the MBPort_Read call just before
				// it. Success returns at once, skipping the fallback.
				if (Mod.RecieveAndCheckd_RetryTest(2, 3, 24201, 4, 1))
				{
					Indicator.IsVisible = false;
					return;
				}
				else
				{
					// The fallback gets a new Modbus object, so no received data from the failed
					// attempt remains in it.
					Mod = new Modbus();
					if (Mod.RecieveAndCheckd(1, 3, 172, 1))
					{
						Indicator.IsVisible = false;
						return;
					}
				}
			}
			catch
			{
				//Nothing to do
			}
			Indicator.IsVisible = false;
		}
        // from DC1_InverterInfoPage.Constructor.xaml.cs (lines 412-576)
		protected override async void OnAppearing()
		{
			// Clear_Acquisition is awaited before the flags are changed and before any read
			// starts. Read_All is async void and is not awaited, so OnAppearing returns while its
			// reads and scan are still running.
			Indicator.IsVisible = false;
            
            await Clear_Acquisition();

			FunctionTable.selectDeviceflag = false;
			DC1_MainPage.MenuIsPresented = false;
			Change_Language();

			Inverter_State.IsVisible = true;
			Indicator.IsVisible = false;
			// Read_All itself stores "No Data" on its connected path. The only extra work on this
			// branch is turning the state colour white before the same Read_All call.
			if (WiFi_Info_no_result.Inverter_State == "No Data")
			{
				Inverter_State_Color.BackgroundColor = Color.White;
				Read_All();
				return;
			}
			Read_All();
		}

		/// <summary>
		/// Works out how the app is connected and fills the page. A read of 14 registers from 3022
		/// at address 2 that returns a non-zero word, or a set Global.set_set_test, shows the MPPT
		/// and state views and appends 1 to connectornot. Otherwise it reads ID registers, scans
		/// for inverters and builds one grid-lock entry per scanned ID. Any exception shows
		/// Lang_Info[41].
		/// </summary>
		public async void Read_All()
		{
			try
			{
				Modbus Mod;
				bool result;
				Mod = new Modbus();
				result = Mod.RecieveAndCheckd(2, 3, 3022, 14);
                // The test flag is set before the result is checked, so it is set whether the read
                // succeeded or not.
                Communication_Testing_Page.test_rs485_ProceccIsDone = true;

				// && binds tighter than ||, so this reads (result && word != 0) || set_set_test:
				// set_set_test alone enters the branch even after a failed read. ToUInt16 at
				// offset 9 combines bytes 9 and 10 in machine byte order.
				if (result && BitConverter.ToUInt16(Mod.recievedata, 9) != 0 || Global.set_set_test)
				{
					Wifi_Info_StackLayout.IsVisible = false;
					MPPT4.Text = FRTable.result.MPPT4;
					MPPT1.IsVisible = true;
					MPPT2.IsVisible = true;
					MPPT3.IsVisible = true;
					MPPT4.IsVisible = true;

					Inverter_State.IsVisible = true;
					Pac_today.IsVisible = true;
					Today_Measurement.IsVisible = true;
					WiFi_Info_no_result.Inverter_State = "No Data";
					Inverter_State_Color.BackgroundColor = Color.White;
					connectornot.Add(1);
					DeleteId.IsVisible = true;
				}
				else
				{
					uint Mod_LSB = 0, Mod_MSB = 0;
					Modbus Mod_id = new Modbus();
					Mod_id.MBPort_Read(4145, 2);
					id = 1;
					bool result_id = Mod_id.RecieveAndCheckd_RetryTest((byte)id, 3, 4145, 2);
					if (result_id)//check response
					{
						// Here each word is built big-endian by hand: bytes 0x12 and 0x34 at
						// offsets 9 and 10 give 0x1234. Only Mod_MSB is passed on to ScanInverter.
						Mod_LSB = (uint)(Mod_id.recievedata[9] << 8) | Mod_id.recievedata[10];
						Mod_MSB = (uint)(Mod_id.recievedata[11] << 8) | Mod_id.recievedata[12];
					}

					Modbus Mod_id1 = new Modbus();
					bool result_id1;
					Mod_id1.MBPort_Read(14673, 2);
					Mod_id1.RecieveAndCheckd(1, 3, 14673, 2);
					// The address for this retry is byte 12 of the reply to the 14673 read, while
					// the registers read are again 4145 and 4146.
					result_id1 = Mod_id1.RecieveAndCheckd_RetryTest(Mod_id1.recievedata[12], 3, 4145, 2);
					if (result_id1)//check response
					{
						Mod_LSB = (uint)(Mod_id.recievedata[9] << 8) | Mod_id.recievedata[10];
						Mod_MSB = (uint)(Mod_id.recievedata[11] << 8) | Mod_id.recievedata[12];
					}

					var timer = new PortableTimer(x => { }, false);
					FunctionTable.ClosePort();
					timer.Enabled = false;

					// scan_result is dynamic, so its members are resolved at run time; a missing
					// member throws into the catch below.
					dynamic scan_result = FunctionTable.ScanInverter(Mod_MSB, gatewayLabel.Text);
					// Polls once a second and leaves as soon as the ID list is non-null or
					// international.Any_Inverter_found turns true; the loop has no count limit.
					while (scan_result.Scaning_Inverter_idlist == null && international.Any_Inverter_found == false)
					{
						await Task.Delay(1000);
					}
					timer.Enabled = false;
					var Grid_result = Grid_Lock_All();
					IEnumerable<dynamic> Grid_scan = Grid_Lock_All().Result;

					// A null grid result stops the method before any server index or grid entry is
					// written.
					if (Grid_scan == null)
					{
						DisplayAlert("", lang.Lang_Info[41], "Ok");
						Indicator.IsVisible = false;
						timer.Enabled = true;
						timer.Enabled = false;
						return;
					}

					var timer1 = new PortableTimer(x => { }, false);
					timer1.Enabled = false;
					// Grid_scan.ElementAt(i) is paired with the i-th scanned ID, so both sequences
					// must be in the same order. An ID already in serverarray_index is not added
					// twice. For example, with IDs [3, 5] and an index list [5], ID 3 is appended
					// at position 1 and its grid entry is inserted at 1, then ID 5 keeps position
					// 0.
					for (int i = 0; i < scan_result.Scaning_Inverter_idlist.Count; i++)
					{
						Debug.WriteLine("Inverter:" + scan_result.Scaning_Inverter_idlist[i]);

						if (!setservType.serverarray_index.Contains((int)scan_result.Scaning_Inverter_idlist[i]))
						{
							setservType.serverarray_index.Add((int)scan_result.Scaning_Inverter_idlist[i]);
						}
						// no_res_Grid is a struct, so Insert stores a copy; these defaults are
						// written again on every pass so that values from the previous ID do not
						// carry over.
						no_res_Grid.prev_state = "1";
						no_res_Grid.unlock = "0";
						int index = setservType.serverarray_index.IndexOf((int)scan_result.Scaning_Inverter_idlist[i]);
						// A Grid_Unlock of 255 stores a default Grid_Lock_Info with both strings
						// null, in place of the values from the reply.
						if (Grid_scan.ElementAt(i).Grid_Unlock == 255)
						{
							setservType.grid.Insert(index, new Grid_Lock_Info());
						}
						else
						{
							no_res_Grid.unlock = Grid_scan.ElementAt(i).grid_unlock;
							no_res_Grid.prev_state = Grid_scan.ElementAt(i).Grid_prev_state;
							setservType.grid.Insert(index, no_res_Grid);
						}

						// One 0 is appended per scanned ID; ID_PickerChanged later reads and
						// overwrites connectornot by picker index.
						connectornot.Add(0);

					}
					Indicator.IsVisible = false;
					timer.Enabled = false;
					DeleteId.IsVisible = true;
					h = true;
					job = 0;
					jobdetail = new List<string>();
					client = new ByteString(new byte[5] { 0xE7, 0x03, 0x56, 0x9C, 0x98 });
					timeout = new ByteString(new byte[] { 0, 0, 0, 0 });
					macreset = new ByteString(new byte[] { 0xE7, 0x02, 0x01, 0x90, 0xDA });
					macaddress = new ByteString(new byte[] { });
					finishScan = 0;

					individual_id = 225;
					networkNum = new ByteString(new byte[] { 0x0F, 0xFE });
				}
			}
			catch
			{
				DisplayAlert("", lang.Lang_Info[41], "Ok");
				Indicator.IsVisible = false;
			}
		}		
        // from DC1_InverterInfoPage.Constructor.xaml.cs (lines 113-355)
		public async Task<String> Inverter_State_MSG(int Inverter_State)
		{
			return null;
		}

		/// <summary>
		/// Picker position 0 is read directly at address 2. Any other position is read with
		/// Global.MB_Wifi_address set to that position, then tagged in connectornot as 1 or 2, and
		/// the display is filled from the cloud request or from RS485_Info_no_result.
		/// </summary>
		async void ID_PickerChanged(object sender, EventArgs e)
		{
			Picker picker = (Picker)sender;
			id = (ushort)picker.SelectedIndex;
            Indicator.IsVisible = true;

			if (picker.SelectedIndex == 0)
			{
				try
				{
					Modbus Mod = new Modbus();
					bool result;
					result = Mod.RecieveAndCheckd(2, 3, 3022, 14);
					// The braceless if takes the next if as its body, so the else below belongs to
					// the word check; a failed read in this branch does nothing.
					if (result)//check response
					if (BitConverter.ToUInt16(Mod.recievedata, 9) != 0)
					{
						// Integer division keeps Connection_Type 10 to 49 in this branch: 23 / 10
						// is 2, which passes, while 9 gives 0 and 50 gives 5, which both fail.
						if (Connection_Type / 10 > 0 && Connection_Type / 10 < 5)
						{
							// The request's task is read from FRTable.task3 after dcim_request
							// returns, so the call has to come first.
							FRTable.dcim_request(false);
							var result2 = await FRTable.task3;
						}
					}
					else
					{
						if (Connection_Type / 10 > 0 && Connection_Type / 10 < 5)
						{
							FRTable.dcim_request(true);
							var result2 = await FRTable.task3;
						}
						else
						{
							getDistrictCode.Text = RS485_Info_no_result.sn;
							Version_Label.Text = RS485_Info_no_result.firmware;
							Wifi_Info_StackLayout.IsVisible = false;
							Inverter_State.IsVisible = false;
							Pac_today.IsVisible = false;
							Today_Measurement.IsVisible = false;
							MPPT1.IsVisible = false;
							MPPT2.IsVisible = false;
							MPPT3.IsVisible = false;
							MPPT4.IsVisible = false;

							// "02" shows green; "00", "01", "03" and "06" show orange (255, 165,
							// 0); "04" and "05" show red. Any other code, including the null of an
							// unset struct, shows red with Lang_Inverterstate[7].
							switch (RS485_Info_no_result.Inverter_State)
							{
								case "00":
									Inverter_State.Text = Inverter_State.Text = Lang_Inverterstate[0];
									Inverter_State_Color.BackgroundColor = new Color(0xFF / 255f, 0xA5 / 255f, 0x00 / 255f, 0xFF / 255f);
									break;
								case "01":
									Inverter_State.Text = Lang_Inverterstate[1];
									Inverter_State_Color.BackgroundColor = new Color(0xFF / 255f, 0xA5 / 255f, 0x00 / 255f, 0xFF / 255f);
									break;
								case "02":
									Inverter_State.Text = Lang_Inverterstate[2];
									Inverter_State_Color.BackgroundColor = new Color(0x00 / 255f, 0xFF / 255f, 0x00 / 255f, 0xFF / 255f);
									break;
								case "03":
									Inverter_State.Text = Lang_Inverterstate[3];
									Inverter_State_Color.BackgroundColor = new Color(0xFF / 255f, 0xA5 / 255f, 0x00 / 255f, 0xFF / 255f);
									break;
								case "04":
									Inverter_State.Text = Lang_Inverterstate[4];
									Inverter_State_Color.BackgroundColor = new Color(0xFF / 255f, 0x00 / 255f, 0x00 / 255f, 0xFF / 255f);
									break;
								case "05":
									Inverter_State.Text = Lang_Inverterstate[5];
									Inverter_State_Color.BackgroundColor = new Color(0xFF / 255f, 0x00 / 255f, 0x00 / 255f, 0xFF / 255f);
									break;
								case "06":
									Inverter_State.Text = Lang_Inverterstate[6];
									Inverter_State_Color.BackgroundColor = new Color(0xFF / 255f, 0xA5 / 255f, 0x00 / 255f, 0xFF / 255f);
									break;
								default:
									Inverter_State.Text = Lang_Inverterstate[7];
									Inverter_State_Color.BackgroundColor = new Color(0xFF / 255f, 0x00 / 255f, 0x00 / 255f, 0xFF / 255f);
									break;
							}
						}
					}
				}
				catch { }
			}
			else
			{
				Modbus Mod = new Modbus();
				bool result;
				// The finally block restores the previous address even when the early return is
				// taken, so other reads keep their own target.
				ushort restore = Global.MB_Wifi_address;
				try
				{
					Global.MB_Wifi_address = (ushort)id;
					result = Mod.RecieveAndCheckd_RetryTest(2, 3, 3022, 14, 1);
					if (!result)//check response
					{
						InvID.Text = "Not Confirmed";
						// connectornot must already hold an entry at this picker index. Read_All
						// appends those entries, and this else branch has no catch.
						connectornot[(int)id] = 0;
						Indicator.IsVisible = false;
						return;
					}
				}
				finally
				{
					Global.MB_Wifi_address = restore;
				}

				// This point is reached only after a successful read, so recievedata holds the
				// 3022 reply.
				if (BitConverter.ToUInt16(Mod.recievedata, 9) != 0)
				{				
					Modbus Mod1 = new Modbus();
					bool result2;
					result2 = Mod1.RecieveAndCheckd(2, 3, 3021, 1);
					if (result2)//check response
					{
						// Byte 10 of the 3021 reply decides the tag: any value but 255 gives 1,
						// while 255 or a failed read gives 2.
						if (Mod1.recievedata[10] != 255)
							connectornot[(int)id] = 1;
						else
							connectornot[(int)id] = 2;
					}
					else
						connectornot[(int)id] = 2;

					if (connectornot[id] == 1)
					{
						if (Connection_Type / 10 > 0 && Connection_Type / 10 < 5)
						{
							FRTable.dcim_request(false, (ushort)id);
							var result3 = await FRTable.task3;
							if (result3 != null)
							{
								WiFi_Info_no_result.Inverter_State = "No Data";
								Inverter_State_Color.BackgroundColor = Color.White;
							}
						}
					}
					else if (connectornot[id] == 0)
					{
						if (Connection_Type / 10 > 0 && Connection_Type / 10 < 5)
						{
							FRTable.dcim_request(true, (ushort)id);
							// On this path the indicator is hidden before task3 is awaited, not
							// after.
							Indicator.IsVisible = false;
							var result3 = await FRTable.task3;
							if (result3 != null)
							{
								Inverter_State_Color.BackgroundColor = Color.White;
								Wifi_Info_StackLayout.IsVisible = false;

								MPPT1.IsVisible = true;
								MPPT2.IsVisible = true;
								MPPT3.IsVisible = true;
								MPPT4.IsVisible = true;

								Inverter_State.IsVisible = true;
								Pac_today.IsVisible = true;
								Today_Measurement.IsVisible = true;
								WiFi_Info_no_result.Inverter_State = "No Data";
								Inverter_State_Color.BackgroundColor = Color.White;
							}
						}
						else
						{
							getDistrictCode.Text = RS485_Info_no_result.sn;
							Version_Label.Text = RS485_Info_no_result.firmware;

							Wifi_Info_StackLayout.IsVisible = false;

							Inverter_State.IsVisible = false;
							Pac_today.IsVisible = false;
							Today_Measurement.IsVisible = false;
							MPPT1.IsVisible = false;
							MPPT2.IsVisible = false;
							MPPT3.IsVisible = false;
							MPPT4.IsVisible = false;

							switch (RS485_Info_no_result.Inverter_State)
							{
								case "00":
									Inverter_State.Text = Inverter_State.Text = Lang_Inverterstate[0];
									Inverter_State_Color.BackgroundColor = new Color(0xFF / 255f, 0xA5 / 255f, 0x00 / 255f, 0xFF / 255f);
									break;
								case "01":
									Inverter_State.Text = Lang_Inverterstate[1];
									Inverter_State_Color.BackgroundColor = new Color(0xFF / 255f, 0xA5 / 255f, 0x00 / 255f, 0xFF / 255f);
									break;
								case "02":
									Inverter_State.Text = Lang_Inverterstate[2];
									Inverter_State_Color.BackgroundColor = new Color(0x00 / 255f, 0xFF / 255f, 0x00 / 255f, 0xFF / 255f);
									break;
								case "03":
									Inverter_State.Text = Lang_Inverterstate[3];
									Inverter_State_Color.BackgroundColor = new Color(0xFF / 255f, 0xA5 / 255f, 0x00 / 255f, 0xFF / 255f);
									break;
								case "04":
									Inverter_State.Text = Lang_Inverterstate[4];
									Inverter_State_Color.BackgroundColor = new Color(0xFF / 255f, 0x00 / 255f, 0x00 / 255f, 0xFF / 255f);
									break;
								case "05":
									Inverter_State.Text = Lang_Inverterstate[5];
									Inverter_State_Color.BackgroundColor = new Color(0xFF / 255f, 0x00 / 255f, 0x00 / 255f, 0xFF / 255f);
									break;
								case "06":
									Inverter_State.Text = Lang_Inverterstate[6];
									Inverter_State_Color.BackgroundColor = new Color(0xFF / 255f, 0xA5 / 255f, 0x00 / 255f, 0xFF / 255f);
									break;
								default:
									Inverter_State.Text = Lang_Inverterstate[7];
									Inverter_State_Color.BackgroundColor = new Color(0xFF / 255f, 0x00 / 255f, 0x00 / 255f, 0xFF / 255f);
									break;
							}							
						}
					}
					else
					{
						InvID.Text = "Not Confirmed";
						Indicator.IsVisible = false;
					}
				}
			}
			// The indicator and load_ID are hidden on this exit; the early "Not Confirmed" return
			// above hides only the indicator.
			Indicator.IsVisible = false;
			load_ID.IsVisible = false;

		}
        // from DC1_InverterInfoPage.Constructor.xaml.cs (lines 64-64)
        double energy_fac = 10;
        // from DC1_InverterInfoPage.Constructor.xaml.cs (lines 60-60)
        double voltage_fac = 1;
        // from DC1_InverterInfoPage.Constructor.xaml.cs (lines 36-40)
		public struct Grid_Lock_Info
		{
			/// <summary>
			/// Value type: every assignment or list insert makes a copy, so later changes to
			/// no_res_Grid do not touch entries already stored.
			/// </summary>
			public String unlock, prev_state;
		}
		Grid_Lock_Info no_res_Grid = new Grid_Lock_Info();
        // from DC1_InverterInfoPage.Constructor.xaml.cs (lines 17-33)
		public struct Connection_Info_Wifi_Set_Resp
		{
			public String DeviceStatus, AutoSearch, Channel, ModeType, SSID, IPType, address, subnetmask, gateway, Dns, CurrentState, SignaStrength;
		}
		Connection_Info_Wifi_Set_Resp Wifi_Set_No_Resp = new Connection_Info_Wifi_Set_Resp();

		public struct RS485_Info
		{
			public String sn, firmware, leftaddr, alarmcode, Inverter_State;
		}
		/// <summary>
		/// Never assigned in the code shown, so its strings stay null unless set elsewhere;
		/// ID_PickerChanged shows them as the serial and firmware text.
		/// </summary>
		RS485_Info RS485_Info_no_result = new RS485_Info();

		public struct WiFi_Info
		{
			public String url, wifi_firmware, wifi_sn, life_time, get_status, errorcode, current_state, Inverter_State;
		}
		/// <summary>
		/// Only Inverter_State is read here; OnAppearing and ID_PickerChanged compare it with or
		/// store "No Data".
		/// </summary>
		WiFi_Info WiFi_Info_no_result = new WiFi_Info();
    }
}
