// Members moved here unchanged from CA_Upgrade_Page.xaml.cs, .Start, .Connection and .SelectImage; this file stays out of
// the build. They belong to another page of the same name: the v3 upgrade (UDP 5001+MID, frames
// 10 02 / 06 01 / 05 02 A2, MassErase, MassBlankCheck, AbbreviateService), the list-driven
// multi-upgrade (SNUpgradeList, displays, Page1, Settings_page, CA_login_check,
// CA_checklist_decline_notice, display texts past the 49 that the page's tables hold), image lists
// read through RawString (hidden addresses, not decoded here), a host address fetched from
// Settings.NetIP + FunctionTable.IO, the upgrade log (Log_Upgrade_File, DS_default), and copies of
// members built from the other pieces (an empty UpgradeProcedureTCP, a BurnStruct without RunTime).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using XLabs.Forms.Controls;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
	public partial class CA_Upgrade_Page : ContentPage
	{
		/// <summary>
		/// Each time the page appears it reapplies the language and empties SNUpgradeList. When the
		/// device reports a connection, it downloads ota_ip.txt and stores the text unchanged in
		/// hostip, the host that the socket, UDP and Ethernet calls below target. The method is
		/// async void, so a failed download or read is not caught here.
		/// </summary>
		async protected override void OnAppearing()
		{

			Change_Language();

			SNUpgradeList.Clear();

			if (CrossConnectivity.Current.IsConnected)
			{
				FunctionTable.CheckIO();
				// The response text is neither trimmed nor checked, so a trailing newline or space
				// in the downloaded text becomes part of hostip. Without a connection, hostip
				// keeps its previous value.
				var response = await client.GetAsync(Settings.NetIP + FunctionTable.IO + "ota_ip.txt");
				var content = await response.Content.ReadAsStringAsync();
				hostip = content;
			}

			if (Global.Platform_sel == 0)
			{

				MessagingCenter.Send(this, "CommitBar");

			}


		}

		/// <summary>
		/// Runs five identical rounds, each needing port 502 (through Check_Inv_Connection) and
		/// then port 503 to answer. The first failed probe marks the current entry as Error, shows
		/// an alert and returns false; true needs all ten probes to succeed. On platforms other
		/// than Android no probe is made: each step only waits and counts as connected, 900 + 100 +
		/// 2800 ms per round, so five rounds take about 19 seconds.
		/// </summary>
		public async Task<bool> test_inv()
		{

			bool Process_done;
			int IP_step;
			string inverter_ssid = "";
			for (IP_step = 0; IP_step < 5; IP_step++)
			{


				Process_done = await Check_Inv_Connection();

				if (Process_done == false)
				{

					Device.BeginInvokeOnMainThread(() =>
					{
						Status.Text = "Error";
						Status_Target.Text = "Error";
						Status_Target.TextColor = Color.Red;

						SNUpgradeList[display_count].UpgradeProgressStatus = "Error";

					});
					await DisplayAlert(Lang_Display[76], Lang_Display[75], "Ok");
					return false;
				}
				else
				{
					Device.BeginInvokeOnMainThread(() =>
					{

						// inverter_ssid is written and read inside the same main-thread callback.
						// The label shows the SN text from its first capital S onward: "ABSN123"
						// shows "SN123", while text with no S makes IndexOf return -1 and
						// Substring throw inside the callback.
						inverter_ssid = Lb_SN.Text;

						Lb_Upgrading_SN.Text = inverter_ssid.Substring(inverter_ssid.IndexOf("S"));

						Status.Text = "port 502 connected...";
						Status_Target.Text = "port 502 connected...";
						Status_Target.TextColor = Color.Black;

						SNUpgradeList[display_count].UpgradeProgressStatus = "502 connected";

					});
				}
				await Task.Delay(100);

				// Only Android probes port 503 through the platform service; elsewhere the 2.8 s
				// wait always ends in success.
				if (Device.RuntimePlatform == Device.Android)
				{
					Process_done = await Xamarin.Forms.DependencyService.Get<InterfaceFunction>().EthernetConnectCommend(hostip, 503);
				}
				else
				{
					await Task.Delay(2800);
					Process_done = true;
				}
				if (Process_done == false)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						Status.Text = "Error";
						Status_Target.Text = "Error";
						Status_Target.TextColor = Color.Red;

						SNUpgradeList[display_count].UpgradeProgressStatus = "Error";
					});
					await DisplayAlert(Lang_Display[76], Lang_Display[75], "Ok");
					return false;
				}

				else
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						Status.Text = "port 503 connected...";
						Status_Target.Text = "port 503 connected...";
						Status_Target.TextColor = Color.Black;
						SNUpgradeList[display_count].UpgradeProgressStatus = "503 connected";
					});
				}




			}
			return true;
		}

		/// <summary>
		/// Android asks the platform service to reach hostip on port 502; every other platform
		/// waits 900 ms and reports success without contacting the device.
		/// </summary>
		async Task<bool> Check_Inv_Connection()
		{
			bool Process_done;

			if (Device.RuntimePlatform == Device.Android)
			{
				Process_done = await Xamarin.Forms.DependencyService.Get<InterfaceFunction>().EthernetConnectCommend(hostip, 502);
			}
			else
			{
				await Task.Delay(900);
				Process_done = true;
			}

			return Process_done;
		}

		/// <summary>
		/// Joins the Wi-Fi network named by SSID with password PW after a fixed 2.8 s wait. It
		/// tries UpGradeRetry - 1 times: a retry count of 5 gives four attempts, and a count of 1
		/// or less goes straight to the error path. Process_done is the page's field, since no
		/// local of that name is declared, so the Android lambda inside Task.Run writes shared
		/// state.
		/// </summary>
		public async Task<bool> Check_Connection(string SSID, string PW)
		{
			bool result;

			await Task.Delay(2800);
			for (int i = 0; i < UpGradeRetry - 1; i++)
			{
				try
				{

					Process_done = false;
					if (Device.RuntimePlatform == Device.Android)
					{
						// The Android bind call is synchronous, so Task.Run keeps it off the
						// calling thread; iOS has an awaitable version.
						await Task.Run(() => Process_done = Xamarin.Forms.DependencyService.Get<InterfaceFunction>().BindToWifi_wo_timeout(SSID, PW));
					}
					else
					{
						Process_done = await Xamarin.Forms.DependencyService.Get<InterfaceFunction>().iOS_BindToWifi_wo_timeout(SSID, PW);
					}

					// A failed bind on iOS calls LaunchApp2 before the 1.5 s pause; on Android the
					// next attempt follows the pause alone.
					if (Process_done == false)
					{
						if (Device.RuntimePlatform == Device.iOS)
						{
							Xamarin.Forms.DependencyService.Get<InterfaceFunction>().LaunchApp2();
						}

						await Task.Delay(1500);

					}
					else
					{
						result = true;
						return result;
					}

				}
				catch (Exception ex)
				{

					// The alert is not awaited, so false is returned while the exception text is
					// still on screen; one exception ends all remaining attempts.
					DisplayAlert("A", ex.ToString(), "ok");

					return false;

				}



			}
			// Reached only when every attempt returned false; it marks the current SNUpgradeList
			// entry as Error before the alert.
			Device.BeginInvokeOnMainThread(() =>
			{
				Status.Text = "Error";
				Status_Target.Text = "Error";
				Status_Target.TextColor = Color.Red;

				SNUpgradeList[display_count].UpgradeProgressStatus = "Error";
			});

			await DisplayAlert(Lang_Display[76], Lang_Display[74], "Ok");
			result = false;
			return false;

		}

		/// <summary>
		/// Pushes the decline notice as a popup; the callers below do not await it, so they return
		/// before the popup has finished opening.
		/// </summary>
		public async Task popup_android_warning()
		{

			await PopupNavigation.PushAsync(new CA_checklist_decline_notice());
			return;
		}

		/// <summary>
		/// Both platform branches ask the same Yes/No question. No shows the decline notice and
		/// ends; Yes sends CommitBar when Platform_sel is 0 and then awaits the whole multi-device
		/// walk.
		/// </summary>
		async void Btn_Start_Upgrade_Clicked(object sender, EventArgs e)
		{
			if (Device.RuntimePlatform == Device.Android)
			{

				if ((await this.DisplayAlert(Lang_Display[99], Lang_Display[100], "Yes", "No")) == false)
				{
					popup_android_warning();
					return;
				}
			}
			else
			{

				if ((await this.DisplayAlert(Lang_Display[99], Lang_Display[100], "Yes", "No")) == false)
				{
					popup_android_warning();
					return;
				}




			}


			if (Global.Platform_sel == 0)
			{

				MessagingCenter.Send(this, "CommitBar");

			}

			await Start_Multi_Upgrade();

		}

		/// <summary>
		/// Walks SNUpgradeList from index 0, using display_count as a cursor that test_inv and
		/// Check_Connection also read. Entries already Done or Skip are passed over. For each other
		/// entry it looks up the password, may rebuild the toolbar, joins the entry's Wi-Fi, probes
		/// the inverter ports, runs Start_Upgrade, marks the entry Done and plays a three-second
		/// finish animation. A failed connection step marks the entry Error and returns, leaving
		/// later entries untouched; only a full walk reaches the closing toolbar reset and alert.
		/// </summary>
		public async Task Start_Multi_Upgrade()
		{
			bool screen_toggle = false;
			bool bret;



			display_count = 0;
			repeat_count = 0;
			while (display_count < SNUpgradeList.Count)
			{

				if (SNUpgradeList[display_count].UpgradeProgressStatus == "Done" || SNUpgradeList[display_count].UpgradeProgressStatus == "Skip")
				{
					display_count += 1;
					continue;
				}

				// The serial number is also the SSID passed to Check_Connection, and the password
				// shown and used comes from Check_Password given that serial.
				PW_holder = Check_Password(SNUpgradeList[display_count].UpgradeLogSerial);
				Upgrade_SN_Str = SNUpgradeList[display_count].UpgradeLogSerial;

				Lb_SN.Text = Upgrade_SN_Str;
				Lb_PW.Text = PW_holder;

				// At the last entry, when under three seconds separate its slot from last_display
				// and the toggle is set, the toggle is cleared and neither rebuild below runs,
				// since both need three seconds or more.
				if ((displays[display_count] - last_display).TotalSeconds < 3 && screen_toggle && ((display_count + 1) >= SNUpgradeList.Count))
				{
					screen_toggle = !screen_toggle;
				}

				// After three or more seconds the toolbar is rebuilt and the toggle flips, so
				// rebuilds alternate between two layouts. With the toggle set, the first item sets
				// App_Upgrade_source to 1; without it, the first item opens Settings_page. Both
				// layouts keep the item that opens Page1.
				if ((displays[display_count] - last_display).TotalSeconds >= 3 && screen_toggle == true)
				{

					Device.BeginInvokeOnMainThread(async () =>
					{
						this.ToolbarItems.Clear();
						this.ToolbarItems.Add(new ToolbarItem(Lang_Display[37], "Setting2.jpg", () => Global.App_Upgrade_source = 1));
						this.ToolbarItems.Add(new ToolbarItem(Lang_Display[84], "home.png", async () => await Modbusbutton3.App.Current.MainPage.Navigation.PushModalAsync(new Page1())));
					});
					screen_toggle = !screen_toggle;

				}

				else if ((displays[display_count] - last_display).TotalSeconds >= 3 && screen_toggle == false)
				{
					Device.BeginInvokeOnMainThread(async () =>
					{
						this.ToolbarItems.Clear();
						this.ToolbarItems.Add(new ToolbarItem(Lang_Display[84], "Setting2.jpg", async () => await Modbusbutton3.App.Current.MainPage.Navigation.PushModalAsync(new Settings_page())));
						this.ToolbarItems.Add(new ToolbarItem(Lang_Display[84], "home.png", async () => await Modbusbutton3.App.Current.MainPage.Navigation.PushModalAsync(new Page1())));
					});

					screen_toggle = !screen_toggle;
				}




				// The increment runs inside the posted callback, not at once. The code below reads
				// display_count - 1 and so relies on this callback having run during the awaits
				// that follow. Status shows the 1-based position, for example "2/5" for the second
				// of five entries.
				Device.BeginInvokeOnMainThread(() =>
				{

					display_count += 1;
					Status.Text = display_count + "/" + SNUpgradeList.Count;
					Status_Target.Text = display_count + "/" + SNUpgradeList.Count;
					SNUpgradeList[display_count - 1].UpgradeProgressStatus = "Connecting"; ;

				});



				//check Certificate & Upgrade methods

				if (Device.RuntimePlatform == Device.Android)
				{

					// On Android the old network binding is cleared and given 2.8 s before
					// unbinding. If Unbind_No_Network returns false, the whole walk stops with an
					// alert and the entry is not marked.
					await Task.Run(() => Xamarin.Forms.DependencyService.Get<InterfaceFunction>().Clear_Network_Binding());
					await Task.Delay(2800);

					if (Xamarin.Forms.DependencyService.Get<InterfaceFunction>().Unbind_No_Network())
					{

						bret = await Check_Connection(SNUpgradeList[display_count - 1].UpgradeLogSerial, PW_holder);
					}
					else
					{

						await DisplayAlert("", Lang_Display[104], "OK");
						return;

					}
				}
				else
				{
					bret = await Check_Connection(SNUpgradeList[display_count - 1].UpgradeLogSerial, PW_holder);
				}

				if (bret == false)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						Status.Text = "Error";
						Status_Target.Text = "Error";
						Status_Target.TextColor = Color.Red;

						SNUpgradeList[display_count - 1].UpgradeProgressStatus = "Error";


					});

					return;

				}

				Device.BeginInvokeOnMainThread(() =>
				{
					Status.Text = "WiFi connected...";
					Status_Target.Text = "WiFi connected...";
					Status_Target.TextColor = Color.Black;
					SNUpgradeList[display_count - 1].UpgradeProgressStatus = "WiFi connected";
				});


				// test_inv checks ports 502 and 503 after the Wi-Fi join and already shows its own
				// alert when it fails.
				bret = await test_inv();
				if (bret == false)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						Status.Text = "Error";
						Status_Target.Text = "Error";
						Status_Target.TextColor = Color.Red;

						SNUpgradeList[display_count - 1].UpgradeProgressStatus = "Error";
					});

					return;

				}

				// Start_Upgrade returns no status, so the entry is marked Done once it completes;
				// its pass or fail text appears only in Update.
				await Start_Upgrade();

				Device.BeginInvokeOnMainThread(() =>
				{
					Status.Text = "Finish...";
					Status_Target.Text = "Finish...";
					SNUpgradeList[display_count - 1].UpgradeProgressStatus = "Done";
				});


				// display_count has already been advanced, so this stamps the slot that the next
				// entry's toolbar check reads; after the loop that slot is about three seconds
				// past last_display, meeting the three-second test. The loop rewrites
				// Status_Target every 50 ms with zero, one or two trailing dots, chosen by the
				// counter modulo 3, about 60 times in all.
				displays[display_count] = DateTime.Now;
				last_display = DateTime.Now;

				while ((displays[display_count] - last_display).TotalSeconds < 3)
				{
					displays[display_count] = DateTime.Now;

					if (Status_Target_str_disp_cnt % 3 == 0)
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							Status_Target.Text = "Task done...(" + SNUpgradeList[display_count - 1].UpgradeLogSerial + ")";

						});

					}
					else if (Status_Target_str_disp_cnt % 3 == 1)
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							Status_Target.Text = "Task done...(" + SNUpgradeList[display_count - 1].UpgradeLogSerial + ").";

						});

					}
					else if (Status_Target_str_disp_cnt % 3 == 2)
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							Status_Target.Text = "Task done...(" + SNUpgradeList[display_count - 1].UpgradeLogSerial + ")..";

						});
					}

					Status_Target_str_disp_cnt++;
					await Task.Delay(50);
				}

				Status_Target_str_disp_cnt = 0;




				// When CheckIfConnectionClosed reports true the walk stops. The alert shows the
				// serial and password, LaunchApp2 is called, and after 4 s the current main page
				// is removed and CA_login_check is pushed. An exception from LaunchApp2 or the
				// wait leads to the same page change without the pause.
				if (CheckIfConnectionClosed())
				{

					await DisplayAlert(Lang_Display[76], Lang_Display[77] + "\n" + Lang_Display[78] + Upgrade_SN_Str + "\n" + Lang_Display[79] + PW_holder, "Ok");
					try
					{
						Xamarin.Forms.DependencyService.Get<InterfaceFunction>().LaunchApp2();
						await Task.Delay(4000);
						Device.BeginInvokeOnMainThread(() =>
						{
							Modbusbutton3.App.Current.MainPage.Navigation.RemovePage(Modbusbutton3.App.Current.MainPage);
							Modbusbutton3.App.Current.MainPage.Navigation.PushAsync(new CA_login_check());
						});
					}
					catch (Exception ex)
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							Modbusbutton3.App.Current.MainPage.Navigation.RemovePage(Modbusbutton3.App.Current.MainPage);
							Modbusbutton3.App.Current.MainPage.Navigation.PushAsync(new CA_login_check());
						});
					}

					return;

				}

			}


			// Reached only after every entry was skipped or finished; the toolbar returns to the
			// layout with the App_Upgrade_source item.
			Device.BeginInvokeOnMainThread(() =>
			{

				this.ToolbarItems.Clear();
				this.ToolbarItems.Add(new ToolbarItem(Lang_Display[37], "Setting2.jpg", () => Global.App_Upgrade_source = 1));
				this.ToolbarItems.Add(new ToolbarItem(Lang_Display[84], "home.png", async () => await Modbusbutton3.App.Current.MainPage.Navigation.PushModalAsync(new Page1())));
			});

			await DisplayAlert(Lang_Display[33], Lang_Display[35], "Ok");

		}

		/// <summary>
		/// Sets mode 1 and processor 2, which BankSelectTCP and ProcessorSelectTCP copy into byte 6
		/// of their frames. It then locks both pickers on the main thread, runs ProcessHex on a
		/// pool thread and shows the code. The chain maps 3 to the pass text and 2 to the second
		/// failure text plus the "Hi" message; any other number shows "error" with it. For 1, the
		/// first failure text is set and then replaced by the chain's last branch with "error1".
		/// </summary>
		public async Task Start_Upgrade()
		{

			// Both helpers are async void with no await inside, so they finish synchronously and
			// set the model and type names before the IDs below.
			GetModelInfo();
			GetTypeInfo();
			string fileName;
			currentModeID = 1;
			currentProcessorID = 2;


			await Device.InvokeOnMainThreadAsync(async () =>
			{
				pModelName.IsEnabled = false;
				pMachineType.IsEnabled = false;


				Iprocess.Value = 1;
				fileName = (string)pUpgradeFile.SelectedItem;
				int i = 0;
				i = await Task.Run(() => ProcessHex());
				if (i == 1)
					Update.Text = "Exit Fail1......";
				if (i == 3)
				{
					Update.Text = "Update Pass";
				}
				else if (i == 2)
				{
					Update.Text = "Exit Fail2.....";
					MessagingCenter.Send(this, "Hi", "John");

				}
				else
					Update.Text = "error" + i.ToString();
				pModelName.IsEnabled = true;
				pMachineType.IsEnabled = true;

			});




		}

		public async void GetModelInfo()
		{
			UpGradeModelName = Lb_SN.Text;
		}

		public async void GetTypeInfo()
		{
			TypeName = "Data";
		}

		/// <summary>
		/// Runs the whole flash sequence and reports a code: 1 when the verification hex list
		/// cannot be fetched or a record fails its checksum, 2 for any later failure, otherwise
		/// BurnProcessTCP's result. The records are parsed and sorted by CalcuHex first. Then the
		/// device is handshaked, given processor and bank, sent the boot command, polled, erased,
		/// blank-checked and burned. Iprocess shows 10, 20, 23, 30 and 70, then 43 at the first
		/// erase, 72, the blank-check steps and 91.
		/// </summary>
		public async Task<int> ProcessHex()
		{

			int j = 0;
			int ret = 0;
			int TCP_RX_len;


			Device.BeginInvokeOnMainThread(() =>
			{
				Update.Text = Lang_Display[1];
				Update2.Text = "";
				Update3.Text = "";
				Iprocess.Value = 0;
			});
			// The SN label is copied first but replaced below: a ModelName containing "-" is
			// mapped to its file name, otherwise the SN label text is.
			checkedModName = Lb_SN.Text;



			await Task.Delay(10);


			try
			{

				if (Settings.ModelName.Contains("-"))
				{
					checkedModName = FunctionTable.ModelDisplayToFile(Settings.ModelName);
				}
				else
				{
					checkedModName = FunctionTable.ModelDisplayToFile(Lb_SN.Text);
				}
				FunctionTable.CheckIO();
				var response = await client.GetAsync(Settings.NetIP + FunctionTable.IO + checkedModName + "/verify/hex.txt");
				var content = await response.Content.ReadAsStringAsync();
				AllLines = content.Split(',');
			}
			catch
			{
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						Update.Text = Lang_Display[1];
						Update2.Text = "";
						Update3.Text = "";
						Iprocess.Value = 0;
					});
				}
				return 1;
			}
			// At most 40 pieces are checked. The loop stops early at a piece of three characters
			// or fewer, such as the empty piece after a trailing comma. With fewer than 40 pieces
			// and no such short one, the index leaves the array and the catch returns 1.
			AllLinesLeng = 40;
			for (j = 0; j < AllLinesLeng; j++)
			{
				try
				{
					myHexlines = AllLines[j].ToCharArray();
					if (myHexlines.Length > 3)
					{
						ret = JudgeCheckSum(myHexlines);
					}
					else
						break;
				}
				catch
				{

					{
						Device.BeginInvokeOnMainThread(() =>
						{
							Update.Text = Lang_Display[1];
							Update2.Text = "";
							Update3.Text = "";
							Iprocess.Value = 0;
						});
					}

					return 1;
				}
				if (ret == -1)
				{

					Device.BeginInvokeOnMainThread(() =>
					{
						Update.Text = Lang_Display[1];
						Update2.Text = "";
						Update3.Text = "";
						Iprocess.Value = 0;
					});
					return 1;

				}
				// Each checked record is parsed into hexLine at the same index, keeping hexLine
				// aligned with AllLines for GetStopPatLine.
				hexLine[j] = GetHexData(hexLine[j], myHexlines);

			}
			CalcuHexStopMain = GetStopPatLine(hexLine);
			if (CalcuHexStopMain == -1)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[1];
					Update2.Text = "";
					Update3.Text = "";
					Iprocess.Value = 0;
				});
				return 2;
			}
			GetHexInfo(out myHexInfo, CalcuHexStopMain, hexLine);
			// CalcuHex begins its scan five records past the stop record found above.
			CalcuHexStop = CalcuHexStopMain + 5;
			// CalcuHex contains no await, so its task has already completed and Result does not
			// wait; any nonzero value fails with 2.
			j = (int)CalcuHex().Result;
			if (j != 0)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[1];
					Update2.Text = "";
					Update3.Text = "";
					Iprocess.Value = 0;
				});
				return 2;
			}
			Device.BeginInvokeOnMainThread(() =>
			{
				Update.Text = Lang_Display[15];
				Update2.Text = "";
				Update3.Text = "";
			});
			await Task.Delay(10);
			j = 0;
			// The countdown starts at TCP_IDLE_TIME + 1 and drops by one per try. Each try sends
			// pcmdtcp2main by UDP to port + currentMID and waits one second; a null reply jumps to
			// the loop test. A reply counts only if bytes 0 and 1 are 255, byte 2 is currentMID +
			// 1, byte 4 is 8, byte 5 is 48 and the weighted sum of bytes 6 to 9 is zero.
			TCP_RX_len = TCP_IDLE_TIME + (2 - 1);
			do
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Udpate_Time.Text = Lang_Display[2] + TCP_RX_len.ToString() + "s";
				});
				ModbusData = Xamarin.Forms.DependencyService.Get<InterfaceFunction>().UDPConnectCommend(hostip, port + currentMID, pcmdtcp2main);
				TCP_RX_len--;
				await Task.Delay(1000);
				j++;
				if (ModbusData == null)
					continue;
				if (ModbusData[0] == 255 && ModbusData[1] == 255 && ModbusData[2] == currentMID + 1 && ModbusData[4] == 8 && ModbusData[5] == 48 && ModbusData[9] * GetHex * GetHex * GetHex + ModbusData[8] * GetHex * GetHex + ModbusData[7] * GetHex + ModbusData[6] == 0)
				{
					ret = 0;
					break;
				}
			} while (j < UpGradeRetry);


			if (j == UpGradeRetry)
			{

				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[1];
					Update2.Text = "";
					Update3.Text = "";
					Iprocess.Value = 0;
				});
				return 2;
			}
			if (ret == 0)
			{

				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[16];
					Update2.Text = "";
					Update3.Text = "";
					Iprocess.Value = 10;
				});
				// ProcessorSelectTCP awaits delays between retries. Result blocks the current
				// thread until it finishes; callers start ProcessHex through Task.Run, so that
				// thread is a pool thread rather than the main one.
				ret = ProcessorSelectTCP(currentMID).Result;


			}



			if (ret == 0)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[17];
					Update2.Text = "";
					Update3.Text = "";
					Iprocess.Value = 20;
				});

				// j is reused here for the bank selection result; 0 means the device confirmed.
				j = BankSelectTCP(currentMID).Result;

			}
			else
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[12];
					Update2.Text = Lang_Display[1];
					Update3.Text = "";
					Iprocess.Value = 20;
				});
				return 2;
			}
			if (j == 0)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[18];
					Update2.Text = "";
					Update3.Text = "";
					Iprocess.Value = 23;
				});
				await Task.Delay(10);
				// The reply to the boot command is stored but not examined; a fixed 3 s wait
				// follows before polling starts.
				ModbusData = Xamarin.Forms.DependencyService.Get<InterfaceFunction>().UDPConnectCommend(hostip, port + currentMID, pcmdtcp2boot1);


			}
			else
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[13];
					Update2.Text = Lang_Display[1];
					Update3.Text = "";
					Iprocess.Value = 40;
				});
				return 2;
			}
			await Task.Delay(3000);
			j = 0;
			Device.BeginInvokeOnMainThread(() =>
			{
				Update.Text = Lang_Display[19];
				Update2.Text = "";
				Update3.Text = "";
				Iprocess.Value = 30;
			});
			// Polls InteralProcTCP up to 30 times with 100 ms between tries, stopping at the first
			// 0; the label shows the try number.
			do
			{
				j++;
				Device.BeginInvokeOnMainThread(() =>
				{
					Udpate_Time.Text = Lang_Display[3] + (j).ToString() + "s";
				});
				ret = InteralProcTCP(currentMID, pcmdtcp2main[2], 1).Result;
				await Task.Delay(100);
				if (ret == 0) break;
			} while (j < 30);
			if (ret != 0)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[13];
					Update2.Text = Lang_Display[1];
					Update3.Text = "";
					Iprocess.Value = 40;
				});
				return 2;
			}
			else
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[20];
					Update2.Text = Lang_Display[28];
					Update3.Text = "";
					Iprocess.Value = 70;
				});
				InterProcessStep++;
			}
			try
			{


				// Erases from address 0 up to HexByte * 10 in EraseSize steps, regardless of the
				// hex file's own range. With a limit of 20480 and EraseSize 2048, ten erases run
				// and the label goes from 0/10 to 9/10. The posted callbacks read the field
				// eraseaddr when they run, not when posted.
				for (eraseaddr = 0; eraseaddr < HexByte * 10; eraseaddr += myHexInfo.EraseSize)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						Update2.Text = Lang_Display[28];
					});
					ret = MassErase(currentMID, currentModeID, currentProcessorID, eraseaddr, myHexInfo.EraseSize);
					Device.BeginInvokeOnMainThread(() =>
					{
						Update2.Text = Lang_Display[28] + eraseaddr / myHexInfo.EraseSize + "/" + HexByte * 10 / myHexInfo.EraseSize;
					});



					// Only the first erase is followed by an extra 2 s wait before its result is
					// checked.
					if (eraseaddr == 0)
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							Update.Text = Lang_Display[21];
							Update2.Text = Lang_Display[28];
							Update3.Text = "";
							Iprocess.Value = 43;
						});
						await Task.Delay((int)2000);
					}
					if (ret != 0)
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							Update.Text = Lang_Display[13];
							Update2.Text = Lang_Display[1];
							Update3.Text = "";
							Iprocess.Value = 40;
						});
						return 2;
					}
					await Task.Delay(10);
				};
			}
			catch (Exception ex)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[13];
					Update2.Text = Lang_Display[1];
					Update3.Text = "";
					Iprocess.Value = 40;
				});
				return 2;
			}
			InterProcessStep++;
			Device.BeginInvokeOnMainThread(() =>
			{
				Update.Text = Lang_Display[22];
				Update2.Text = "";
				Update3.Text = "";
				Iprocess.Value = 72;
			});
			await Task.Delay(10);
			//Blank check
			for (m = myHexInfo.StartAddr; m < myHexInfo.StopAddr; m += BlankCheckSize)
			{
				InterProcessStep++;
				if (InterProcessStep >= 100)
				{
					InterProcessStep = 90;
				}

				Device.BeginInvokeOnMainThread(() =>
				{
					Update2.Text = Lang_Display[23];
					Iprocess.Value = InterProcessStep;

				});
				ret = MassBlankCheck(currentMID, 1, 2, m, m + BlankCheckSize - 1);
				Device.BeginInvokeOnMainThread(() =>
				{
					Update2.Text = Lang_Display[23] + (m - myHexInfo.StartAddr) / BlankCheckSize + "/" + (myHexInfo.StopAddr - myHexInfo.StartAddr) / BlankCheckSize;
				});

				await Task.Delay(10);
				if (ret != 0)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						Update.Text = Lang_Display[13];
						Update2.Text = Lang_Display[1];
						Update3.Text = "";
						Iprocess.Value = 40;
					});

					return 2;
				}
				Thread.Sleep(50);
			}
			InterProcessStep++;
			Device.BeginInvokeOnMainThread(() =>
			{
				Update.Text = Lang_Display[24];
				Update2.Text = "";
				Update3.Text = "";
				Iprocess.Value = 91;
				this.Update.TextColor = Color.Black;
				this.Update2.TextColor = Color.Black;
				this.Update3.TextColor = Color.Black;

			});
			await Task.Delay(10);
			ret = BurnProcessTCP(currentMID).Result;

			return ret;
		}

		/// <summary>
		/// Builds the burn list sortHex by following the chain of address and length that
		/// GetThisLine returns for each record. Blocks are aligned first: an odd start address is
		/// lowered by one with 0xFF appended. A start that is not a multiple of GetHex is lowered
		/// further, with 0xFF bytes shifted in at the front and the size filled with 0xFF up to a
		/// multiple of GetHex. Returns 0, or GetHex * GetHex - 1 when an address cannot be matched
		/// or the list passes 445 blocks.
		/// </summary>
		public async Task<int> CalcuHex()
		{
			int retAddr;
			int retSize;
			BurnStruct retSt = new BurnStruct();
			int retst2;
			retst2 = GetThisLine(CalcuHexStopMain, out retSt, myHexInfo.ProgSize, myHexInfo.StopAddr);
			if (retSt.dataLen != 0) { myHexInfo.ProgSize = retSt.dataLen; }
			retAddr = retSt.addr;
			retSize = retSt.dataLen;
			// A fresh array of 500 structs starts with every addr and dataLen at 0 and every data
			// null.
			sortHex = new BurnStruct[500];
			int j = 0;
			for (int i = CalcuHexStop; i < RxAll; i++)
			{
				if (retAddr == 0 && retSize == 0) break;
				sortHex[j].addr = retAddr;
				while (hexLine[i].addr != retAddr)
				{
					i++;
					if (i >= CalcuHexStop) //error add
					{
						{
							return GetHex * GetHex - 1;
						}
					}
				}
				int leftSize = sortHex[j].addr + retSize - hexLine[i].addr;
				if (leftSize < 0)
				{
					leftSize = 0;
				}
				retst2 = GetThisLine(i, out retSt, leftSize, myHexInfo.StopAddr);
				// data is an array reference, so the block and the hexLine record share one
				// buffer, and the 0xFF padding below also changes that record.
				sortHex[j].data = hexLine[i].data;
				sortHex[j].dataLen = retSize - leftSize;
				if (sortHex[j].dataLen != 0) { myHexInfo.ProgSize = sortHex[j].dataLen; }
				if (leftSize == 0 && !(retSt.addr > sortHex[j].addr + sortHex[j].dataLen && retSt.addr != 0 && retSize > 0))
				{
					if (retAddr % 2 == 1)
					{
						retAddr--;
						sortHex[j].data[myHexInfo.ProgSize] = 0xFF;
						myHexInfo.ProgSize++;
					}
					// For example, a start 5 above a multiple of GetHex is first lowered by one
					// for being odd. Four more passes then each shift the data right by one and
					// put 0xFF at index 0, leaving the address on the multiple.
					if (retAddr % GetHex != 0)
					{
						int cnt = 0;
						int mprog = myHexInfo.ProgSize;
						int mAddr = retAddr;
						while (mAddr % GetHex != 0)
						{
							for (int ii = sortHex[j].dataLen; ii > 0; ii--)
							{
								sortHex[j].data[ii] = sortHex[j].data[ii - 1];
							}
							sortHex[j].data[0] = 0xFF;
							mprog++;
							mAddr -= 1;
							cnt++;
						}
						if (mprog % GetHex != 0)
						{
							int mmm = mprog % GetHex;
							for (int ii = 0; ii < (GetHex - mmm); ii++)
							{
								sortHex[j].data[mprog + ii] = 0xFF;
							}
						}
						mprog += (GetHex - mprog % GetHex);
						myHexInfo.ProgSize = mprog;
						retAddr = mAddr;

					}
					sortHex[j].dataLen = leftSize;
				}
				if (retSt.dataLen != 0) { myHexInfo.ProgSize = GetHex * GetHex - 1; }
				retAddr = retSt.addr;
				retSize = retSt.dataLen;
				sortHex[j].EraseBlock = hexLine[i].EraseBlock;
				sortHex[j].BorderFlag = false;
				// left and right hold a gap recorded on the previous pass; a border block of right
				// - left bytes of 0xFF fills it, then left returns to 0.
				if (left != 0)
				{
					if (sortHex[j].addr == left)
					{
						j++;
						sortHex[j].addr = sortHex[j - 1].addr + myHexInfo.ProgSize;
					}
					else
					{
						sortHex[j].addr = left;
						j++;
					}
					for (int jj = 0; jj < right - left; jj++)
					{
						sortHex[j].data[jj] = 0xFF;
					}
					sortHex[j].dataLen = right - left;
					sortHex[j].BorderFlag = true;
					left = 0;
				}
				// When the record holds more than ProgSize bytes, the excess becomes the next
				// block. left is set to the end of the current block and right to the following
				// start, for the gap branch above to use on the next pass.
				if (leftSize > 0)
				{
					int mmm = leftSize - myHexInfo.ProgSize;
					if (mmm > 0)
					{
						BurnStruct[] Hex2 = new BurnStruct[128];
						Array.Copy(sortHex[j].data, myHexInfo.ProgSize, Hex2[GetHex - 1].data, 0, mmm);
						left = sortHex[j].addr + myHexInfo.ProgSize;
						right = sortHex[j + 1].addr;
						j++;
						sortHex[j].dataLen = mmm;
						sortHex[j].data = Hex2[127].data;

						sortHex[j].EraseBlock = false;
						sortHex[j].BorderFlag = false;
					}
				}
				if (retAddr == 0 && retSize == 0)
				{
					j++;
					break;
				}
				if (j >= 445) { return GetHex * GetHex - 1; }
				j++;
			}
			InterProcessRate2 = 100;
			Device.BeginInvokeOnMainThread(() =>
			{
				// The summary shows the abbreviation from AbbreviateService, or "null" when there
				// is none, and j, the number of blocks built.
				string PW = AbbreviateService.Instance.GetAbbreviate();
				Update3.Text = Lang_Display[25] + ((PW != null) ? PW : "null") + "/" + j + Lang_Display[26];
				Iprocess.Value = 70;
			});
			InterProcessStep = 0;
			return 0;
		}

		/// <summary>
		/// Sends the first Repeattime blocks of sortHex, each as a transmit and a matching receive
		/// check; a nonzero result from either ends with 2. Each block is sent with the next
		/// block's address, so sortHex needs Repeattime + 1 filled entries. After the loop it runs
		/// the closing sequence: PID query, both boot requests, bank close, a 500 ms pause and the
		/// burn-done step. Every exit after the loop returns 0.
		/// </summary>
		public async Task<int> BurnProcessTCP(int id)
		{
			int i, j = 0;
			var random = new Random();

			for (i = 0; i < Repeattime; i++)
			{
				await Task.Delay(10);
				j = BurningDataTCPTx(id, sortHex[i].addr, sortHex[i + 1].addr, sortHex[i].data, myHexInfo.ProgSize, ref ModbusData);
				if (j != 0)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						Update.Text = Lang_Display[1];
						Update2.Text = "";
						Update3.Text = "";
						Iprocess.Value = 70;
					});
					return 2;
				}
				// Random.Next excludes its upper bound, so each pause is 1 to 249 ms; a new Random
				// is made on each call.
				await Task.Delay(random.Next(1, 250));
				j = BurningDataTCPRx(id, sortHex[i].addr, ref ModbusData);
				if (j != 0)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						Update.Text = Lang_Display[1];
						Update2.Text = "";
						Update3.Text = "";
						Iprocess.Value = 70;
					});
					return 2;
				}

				// Burning fills the last 30 points of the bar: with Repeattime 10, the fifth block
				// (i = 4) gives 5 / 10 * 30 + 70 = 85.
				InterProcessRate2 = (int)((((float)0 + (float)(i + 1)) / (float)Repeattime) * 30) + 70;
				Device.BeginInvokeOnMainThread(() =>
				 {
					 Update2.Text = Lang_Display[28] + InterProcessRate2 + "%";
					 Iprocess.Value = InterProcessRate2;
				 });


			}
			InterProcessStep = 0;
			InterProcessRate2 = 100;
			Device.BeginInvokeOnMainThread(() =>
			{
				Update.Text = Lang_Display[27];
				Update2.Text = Lang_Display[28] + InterProcessRate2 + "%";
				Iprocess.Value = InterProcessRate2;
			});
			if (j != 0)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[1];
					Update2.Text = "";
					Update3.Text = "";
					Iprocess.Value = 70;
				});
				return 2;
			}
			if (TCPGetPIDCmd(id).Result == 1) return 0;
			ReqBoot1Tcp(id);
			if (ReqBoot2Tcp(id).Result == 1) return 0;
			j = BankCloseProcTCP(id);
			if (j != 0)
			{
				return 0;
			}
			Thread.Sleep(500);
			j = BurnDoneProcTCP(id);
			if (j != 0)
			{
				return 0;
			}
			InterProcessStep = 0;

			return 0;
		}

		/// <summary>
		/// Polls the device's progress until it reports 100. The frame carries thisid + 1, the
		/// fixed bytes shown and a CRC of its first seven bytes, low byte first. A reply with
		/// matching header and id updates the percentage from byte 6 and resets loss; a null or
		/// mismatched reply adds one. More than TCP_IDLE_TIME / 2 misses in a row logs the status
		/// and returns 1; with 20, that takes 11. There is no pause after a good reply.
		/// </summary>
		public async Task<int> TCPGetPIDCmd(int thisid)
		{
			byte[] TxData = new byte[10];
			TxData[0]= (byte)(thisid + 1);
			TxData[1] = 0;  //TCP id
			TxData[2] = 0xff;
			TxData[3] = 0xff;
			TxData[4] = 1;        //byte count
			TxData[5] = 0x90;        //function code    //SlaveAddr
			TxData[6] = 0x00;  //StartAddr  //LB
			TxData[7] = (byte)(CRC.CRC16(TxData, 7) & 0xFF);
			TxData[8] = (byte)(CRC.CRC16(TxData, 7) >> 8);
			int loss = 0;
			InterProcessRate_final = 0;
			while (true)
			{
				ModbusData = new byte[HexByte];
				ModbusData = Xamarin.Forms.DependencyService.Get<InterfaceFunction>().SocketConnectCommand(hostip, port, TxData);
				if (ModbusData == null)
				{
					loss++;
					await Task.Delay(1);
				}
				else
				{ if (ModbusData[0] == 0xFF && ModbusData[1] == 0xFF && ModbusData[4] == 1 && ModbusData[5] == 0x90 && ModbusData[2] == thisid + 1)
					{
						InterProcessRate_final = (int)ModbusData[6];
						Device.BeginInvokeOnMainThread(() =>
						{
							Update.Text = Lang_Display[29] + InterProcessRate_final.ToString() + "%";
						});
						loss = 0;
					}
					else
					{
						loss++;
					} 
				} 
				if (loss > TCP_IDLE_TIME/2)
				{
					Settings.Log_CA += (DateTime.Now.ToString()) + "2 ||" + Update.Text + "\n";
					return 1;
				}
				if (InterProcessRate_final == 100)
				{
					break;
				}
			}
			return 0;
		}

		/// <summary>
		/// Passes the 11-byte frame, the length 8 and an 8-byte buffer to SocketConnect_FlashWrite.
		/// Despite its name, the buffer holds the fixed values 0 to 7. The reply lands unexamined
		/// in the page field ModbusData, and the result is always 0.
		/// </summary>
		public async Task<int> ReqBoot1Tcp(int thisid)
		{
			int i;
			byte[] random = new byte[8];

			Device.BeginInvokeOnMainThread(() =>
			{
				Exceptshow5.Text = Lang_Display[30] + "162.";
			});
			for (i = 0; i < 8; i++)
			{
				random[i] = (byte)i;
			}
			byte[] pcmd8byte = new byte[] { (byte)(thisid + 1), 0, 0xFF, 0xFF, 0x05, 0x02, 0xa2, 0x00, 0x00, 0x00, 0x00 };
			ModbusData = Xamarin.Forms.DependencyService.Get<InterfaceFunction>().SocketConnect_FlashWrite(hostip, port, pcmd8byte,8 , random);
			return 0;
		}

		/// <summary>
		/// Sends a fixed 13-byte frame up to UpGradeRetry times, 5 ms apart. It stops early once a
		/// reply has bytes 0 and 1 at 0xFF, byte 2 at thisid + 1, byte 4 at 7, byte 5 at 0xA2 and a
		/// zero weighted sum of bytes 7 to 10. The last reply stays in the page field ModbusData.
		/// </summary>
		public async Task<int> ReqBoot2Tcp(int thisid)
		{
			int j;
			byte[] TxData = new byte[] { (byte)(thisid + 1), 0, 0xFF, 0xFF, 0x05, 0x02, 0xa2, 0x00, 0x00, 0x00, 0x00, 0xC2, 0xE5 };
		
			Device.BeginInvokeOnMainThread(() =>
			{
				Exceptshow5.Text = Lang_Display[30] + "162.";
			});

			for (j = 0; j < UpGradeRetry; j++)
			{
				ModbusData = new byte[HexByte];

				ModbusData = Xamarin.Forms.DependencyService.Get<InterfaceFunction>().SocketConnectCommand(hostip, port, TxData);


				if (ModbusData[0] == 0xFF && ModbusData[1] == 0xFF && ModbusData[2] == thisid + 1 && ModbusData[4] == 0x07 && ModbusData[5] == 0xa2 && (int)(ModbusData[10] * GetHex * GetHex * GetHex + ModbusData[9] * GetHex * GetHex + ModbusData[8] * GetHex + ModbusData[7]) == 0x00000000)
				{
					break;
				}
				await Task.Delay(5);

			}

			return 0;
		}

		/// <summary>
		/// Sends currentProcessorID in byte 6, with a CRC of the first eight bytes in bytes 8 and
		/// 9, low byte first. Up to UpGradeRetry tries run 800 ms apart, logging null replies with
		/// LogResult, and stop at a reply with matching header, id and bytes 4 and 5. The verdict
		/// comes from the last reply: a zero weighted sum of bytes 6 to 9 returns 0, anything else
		/// shows the error and returns 1. The local ModbusData hides the page field.
		/// </summary>
		public async Task<int> ProcessorSelectTCP(int thisid)
		{
			byte[] TxData = new byte[10];
			byte[] ModbusData;
			int i;
			TxData[0] = (byte)(thisid + 1);
			TxData[1] = 0;  //TCP id
			TxData[2] = 0xFF;
			TxData[3] = 0xFF;
			TxData[4] = 2;        //byte count
			TxData[5] = 0x10;        //function code    //SlaveAddr
			TxData[6] = (byte)(currentProcessorID);  //StartAddr  //LB
			TxData[7] = 0;        //HB
			TxData[8] = (byte)(CRC.CRC16(TxData, 8) & 0xFF);
			TxData[9] = (byte)(CRC.CRC16(TxData, 8) >> 8);
			ModbusData = new byte[HexByte];
			Device.BeginInvokeOnMainThread(() =>
			{
				Exceptshow5.Text = Lang_Display[30] + "162.";
			});
			for (i = 0; i < UpGradeRetry; i++)
			{
				ModbusData = Xamarin.Forms.DependencyService.Get<InterfaceFunction>().SocketConnectCommand(hostip, port, TxData);
				if (ModbusData == null)
				{
					LogResult(1, i);
					await Task.Delay(800); continue;
				}
				if (ModbusData[0] == 0xFF && ModbusData[1] == 0xFF && ModbusData[2] == thisid + 1 && ModbusData[4] == 5 && ModbusData[5] == 0x10)
				{ break; }
				await Task.Delay(800);
				LogResult(0, 1);
			}
			if (ModbusData[9] * GetHex * GetHex * GetHex + ModbusData[8] * GetHex * GetHex + ModbusData[7] * GetHex + ModbusData[6] != 0x00000000)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[12];
					Update2.Text = Lang_Display[1];
					Update3.Text = "";
					Iprocess.Value = 10;
				});
				return 1;
			}
			
			return 0;
		}

		/// <summary>
		/// Same exchange as ProcessorSelectTCP, with currentModeID in byte 6 and 0x06 in byte 5,
		/// but at most ten tries and no logging.
		/// </summary>
		public async Task<int> BankSelectTCP(int thisid)
		{
			byte[] TxData = new byte[10];
			byte[] ModbusData;
			int i;
			TxData[0] = (byte)(thisid + 1);
			TxData[1] = 0;  //TCP id
			TxData[2] = 0xFF;
			TxData[3] = 0xFF;
			TxData[4] = 2;        //byte count
			TxData[5] = 0x06;        //function code    //SlaveAddr
			TxData[6] = (byte)currentModeID;  //StartAddr  //LB
			TxData[7] = 0;        //HB
			TxData[8] = (byte)(CRC.CRC16(TxData, 8) & 0xFF);
			TxData[9] = (byte)(CRC.CRC16(TxData, 8) >> 8);
			ModbusData = new byte[HexByte];
			Device.BeginInvokeOnMainThread(() =>
			{
				Exceptshow5.Text = Lang_Display[30] + "162.";
			});
			for (i = 0; i < 10; i++)
			{
				ModbusData = Xamarin.Forms.DependencyService.Get<InterfaceFunction>().SocketConnectCommand(hostip, port, TxData);
				if (ModbusData == null)
				{
					await Task.Delay(800); continue;
				}
				if (ModbusData[0] == 0xFF && ModbusData[1] == 0xFF && ModbusData[2] == thisid + 1 && ModbusData[4] == 5 && ModbusData[5] == 0x06)
				{ break; }
				await Task.Delay(800);
			}
			if (ModbusData[9] * GetHex * GetHex * GetHex + ModbusData[8] * GetHex * GetHex + ModbusData[7] * GetHex + ModbusData[6] != 0x00000000)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[12];
					Update2.Text = Lang_Display[1];
					Update3.Text = "";
					Iprocess.Value = 10;
				});
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Downloads all.txt as a comma-separated list into AllLines2. When picList has entries,
		/// its first entry is replaced by the first piece and the image at the URI that
		/// RawString.TransData gives for it is loaded. index is fixed at 0, so after the count
		/// check only the first branch runs. A failed download leaves picList untouched and shows
		/// the error text.
		/// </summary>
		public async void LoadHex_Clicked(object sender, EventArgs e)
		{
			string fileName;
			fileName = (string)pUpgradeFile.SelectedItem;
			Ilabelsta.Text = "Loading…";
			try
			{
				FunctionTable.CheckIO();
				var response = await client.GetAsync(Settings.NetIP + FunctionTable.IO + "all.txt");
				var content = await response.Content.ReadAsStringAsync();
				AllLines2 = content.Split(',');
			}
			catch
			{

				{
					Ilabelsta.Text = Lang_Display[47];
				}
				return;
			}
			if (picList.Count <= 0)
			{

				{
					Ilabelsta.Text = Lang_Display[48];
					return;
				}
			}
			int index = 0;
			if (index <= picList.Count - 1)
			{
				// Only entry 0 is replaced; the other picList entries keep their earlier values.
				picList[index] = AllLines2[index];

				var pic = new Uri(RawString.TransData(picList[index]));

				loadImage(pic);
			}
			else
				loadImage(pic = null);

			if (picList.Count > 0)
			{
				Ilabelimgn.Text = "1/" + picList.Count.ToString();
				btnPrevious.IsEnabled = false;
				btnNext.IsEnabled = true;
				Ilabelsta.Text = fileName;
			}
			else
			{
				Ilabelimgn.Text = "null";
				btnPrevious.IsEnabled = false;
				btnNext.IsEnabled = false;
				Ilabelsta.Text = Lang_Display[50];
			}
			firstTime = false;
		}

		/// <summary>
		/// Restarts from entry 0 and branches on its status alone. Done or Skip reruns ProcessHex
		/// without resetting the IDs; otherwise the IDs are reset as in Start_Upgrade, 2 also sends
		/// "Hi", and the CommitBar subscription is dropped at the end. Both branches post their
		/// work and return, so late_jump, when Platform_sel is 0, is sent before ProcessHex
		/// finishes.
		/// </summary>
		public async void Update_Clicked(object sender, EventArgs e)
		{
			display_count = 0;
			string fileName;

			Device.BeginInvokeOnMainThread(() =>
			{
				pModelName.IsEnabled = false;
				pMachineType.IsEnabled = false;

			});

			if (SNUpgradeList[display_count].UpgradeProgressStatus == "Done" || SNUpgradeList[display_count].UpgradeProgressStatus == "Skip")

			{
				Device.BeginInvokeOnMainThread(async () =>
				{

					Iprocess.Value = 0;
					fileName = (string)pUpgradeFile.SelectedItem;
					int i = 0;
					i = await Task.Run(() => ProcessHex());
					if (i == 1)
						Update.Text = Lang_Display[38];
					if (i == 3)
					{
						Update.Text = Lang_Display[36];
					}
					if (i == 2)
					{
						Update.Text = Lang_Display[39];
					}
					pModelName.IsEnabled = true;
					pMachineType.IsEnabled = true;
				});

			}
			else
			{
				GetModelInfo();
				GetTypeInfo();
				currentModeID = 1;
				currentProcessorID = 2;

				Device.BeginInvokeOnMainThread(async () =>
				{




					Iprocess.Value = 1;
					fileName = (string)pUpgradeFile.SelectedItem;
					int i = 0;
					i = await Task.Run(() => ProcessHex());
					if (i == 1)
						Update.Text = Lang_Display[29];
					if (i == 3)
					{
						Update.Text = Lang_Display[36];
					}
					else if (i == 2)
					{
						Update.Text = Lang_Display[29];
						MessagingCenter.Send(this, "Hi", "John");

					}
					else
						Update.Text = Lang_Display[29] + i.ToString();
					pModelName.IsEnabled = true;
					pMachineType.IsEnabled = true;

					MessagingCenter.Unsubscribe<App>(this, "CommitBar");

				});

				if (Global.Platform_sel == 0)
				{

					MessagingCenter.Send(this, "late_jump");

				}


			}
		}

		public async Task<int> UpgradeProcedureTCP()
		{



			return 0;
		}

		async private Task Rescan_Reconnect_Target()
		{
			// This may run off the UI thread, so the label changes are posted to the main thread.
			// The log write that follows does not wait for them.
			Device.BeginInvokeOnMainThread(()=>
				{ Update.Text=Lang_Display[UpGradeRetry];
				Exceptshow6.Text = Lang_Display[43];
				});

			//Logging
			await Log_Upgrade_File(DS_default.PCName + "  Upgarde OK, inv SN:" +Target_SN);
		}

		/// <summary>
		/// Locks Btn_Select_Target, waits until a location fix arrives and then runs the
		/// multi-device walk, unlocking the button and calling Upgrade_Finished afterwards. An
		/// exception from the first Start_Multi_Upgrade call also lands in the catch, so the walk
		/// runs a second time, again skipping Done entries.
		/// </summary>
		private async void Start_Upgrade_After_Location()
		{
			try
			{
				Btn_Select_Target.IsEnabled = false;
				IGeolocator locator = CrossGeolocator.Current;
				await Task.Delay(TimeSpan.FromSeconds(1));
				Position position = await locator.GetPositionAsync(5000, null, false);
				await Task.Delay(TimeSpan.FromSeconds(1));
				// Retries until a position arrives, each try waiting up to 5000 ms plus a 1 s
				// pause.
				while (position == null)
				{
					locator = CrossGeolocator.Current;
					position = await locator.GetPositionAsync(5000, null, false);
					await Task.Delay(TimeSpan.FromSeconds(1));
				}
				await Start_Multi_Upgrade();
			}
			catch
			{
				// A location error does not stop the upgrade.
				await Start_Multi_Upgrade();
			}
			Btn_Select_Target.IsEnabled = true;
			Upgrade_Finished();
		}

        /// <summary>
        /// Each test_inv call itself runs five rounds of port checks and shows an alert when it
        /// fails, so a device that passes a later check still produces alerts for the earlier ones.
        /// Any exception gives false.
        /// </summary>
        private async Task<bool> Wait_Inv_Ready()
        {
            try
            {
                bool Is_Ready = false;
                // At most five checks, one second apart.
                for (int count = 0; !Is_Ready && count < 5; count++)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                    Is_Ready = await test_inv();
                }
                return Is_Ready;
            }
            catch { return false; }
        }

        /// <summary>
        /// A value type: copying an element copies addr and dataLen, while data still refers to the
        /// same array.
        /// </summary>
        public struct BurnStruct
        {
            public int addr;
            public int NextAddr;
            public byte[] data;
            public int dataLen;
        }

	}
}
