/*
 * Connects a DC1 device to a chosen Wi-Fi network and, when cloud use is on, waits for the device
 * to register with the portal. The tap handler first makes sure the device answers, then reads its
 * serial over Modbus and sends it the SSID and password. It then either records the network or
 * scans for devices, and runs one of two registration paths depending on
 * Support_DC1_Check_Register. Each path ends by resetting the shared busy flag and the UI, or by
 * replacing Application.Current.MainPage. Progress markers T1 to T21 are appended to
 * Settings.Log_Item_Scan so a run can be traced.
 */
#pragma warning disable 1591

using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Modbusbutton3 {
	public partial class DC1_Network_ScanPage : global::Xamarin.Forms.ContentPage {

		private async void TapConnect(object sender, EventArgs e)
		{
			Settings.Log_Item_Scan += "\nTapConnect ----\n";
			byte status = 0;
			// Setting the busy flag and disabling both buttons stops a second tap from starting
			// another run until every exit path turns them back on.
			Is_Running_Register = true;
			loading2.IsRunning = true;
			loading2.IsVisible = true;
			loading2_text.IsVisible = true;
			loading2_text.Text = Lang_Output[6];
			Settings.Log_Item_Scan += "T1 -";
			scanbtn.IsEnabled = false;
			connectbtn.IsEnabled = false;
			try
			{
				// Repeats until the startup check returns 0. After each failure the user picks a
				// device in a popup with Scan_Target 1, and the loop polls Is_Selecting_Device
				// once a second until the popup clears it.
				while (await Check_Modbus_slave_ID_Device_Startup() != 0)
				{
					await DisplayAlert("", Lang_Display[6], "ok");
					WiFi_Control_Center.Scan_Target = 1;
					await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
					while (WiFi_Control_Center.Is_Selecting_Device)
					{
						await Task.Delay(TimeSpan.FromSeconds(1));
					}
				}

				string serial = "";
				Modbus modbus = new Modbus();
				modbus.RecieveAndCheckd(1, 3, 120, 10);
				// Builds the serial from up to 22 received bytes starting at index 9 and stops at
				// the first zero byte. For example, bytes 'A','B',0 give "AB" and the SSID
				// "DELTA-AB".
				for (int i = 0; i < 22; i++)
				{
					if (modbus.recievedata[i + 9] == 0)
					{
						break;
					}
					serial = serial + ASCII.Chr(modbus.recievedata[i + 9]).ToString();
				}

				bool supportsRegister = await Support_DC1_Check_Register();
				WiFi_Control_Center.Target_DC1_SSID = "DELTA-" + serial;
				Settings.Log_Item_Scan += "T2 -";

				try
				{
					Settings.Log_Item_Scan += "T3 -";
					// Ask_Old_Cmd chooses which SSID list the picker index refers to. Any
					// exception from the lookup or the send, such as a bad picker index, is
					// swallowed here so the flow still continues to T6.
					if (Ask_Old_Cmd)
					{
						Settings.Log_Item_Scan = Settings.Log_Item_Scan + "T4 -" + list_str.ssid[ansPicker.SelectedIndex];
						await NetWorkConnect_WithSSID(list_str.ssid[ansPicker.SelectedIndex], connectpw.Text, Global.DC1_IP);
					}
					else
					{
						Settings.Log_Item_Scan = Settings.Log_Item_Scan + "T5 -" + list_str_2.ssid[ansPicker.SelectedIndex];
						await NetWorkConnect_WithSSID(list_str_2.ssid[ansPicker.SelectedIndex], connectpw.Text, Global.DC1_IP);
					}
				}
				catch (Exception)
				{
				}

				Settings.Log_Item_Scan += "T6 -";
				// Without cloud use, the run only shows a message and falls through to the final
				// reset at T20.
				if (!Is_Use_Cloud)
				{
					DisplayAlert("", Lang_Output[5], "ok");
				}
				else
				{
					Settings.Log_Item_Scan += "T7 -";
					// When entered from registration, RequestNetwork_Is_Working is set only while
					// the device scan runs. Otherwise the chosen SSID and password go into the
					// history with mode 2.
					if (Global.Enter_From_Registeration)
					{
						Settings.Log_Item_Scan += "T8 -";
						Global.RequestNetwork_Is_Working = true;
						WiFi_Control_Center routerCenter = new WiFi_Control_Center();
						await routerCenter.Link_Scan_Devices_02();
						Global.RequestNetwork_Is_Working = false;
					}
					else
					{
						if (Ask_Old_Cmd)
						{
							WiFi_Control_Center.Update_SSID_History_Public(2, list_str.ssid[ansPicker.SelectedIndex], connectpw.Text);
						}
						else
						{
							WiFi_Control_Center.Update_SSID_History_Public(2, list_str_2.ssid[ansPicker.SelectedIndex], connectpw.Text);
						}
						Settings.Log_Item_Scan += "T8a3 - ";
					}

					WiFi_Control_Center controlCenter;
					if (supportsRegister)
					{
						controlCenter = new WiFi_Control_Center();
						int result = await Search_DC1_And_Cloud_Status();
						// Results 0 and 16 both lead to a yes/no prompt. On yes, the app waits for
						// internet and opens the web portal. On no, it leaves for DC1_MainPage
						// only when the page was entered from registration.
						if (result == 0 || result == 16)
						{
							if (await DisplayAlert("", Lang_Output[8], Lang_Output[9], Lang_Output[10]))
							{
								if (Global.Enter_From_Registeration)
								{
									Global.RequestNetwork_Is_Working = true;
									await controlCenter.Connect_To_Router();
									Global.RequestNetwork_Is_Working = false;
								}
								while (await Check_InternetStatus() != 0)
								{
									await DisplayAlert("", Lang_Display[0], "ok");
									WiFi_Control_Center.Scan_Target = 4;
									await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
									while (WiFi_Control_Center.Is_Selecting_Device)
									{
										await Task.Delay(TimeSpan.FromSeconds(1));
									}
								}
								Settings.First_INSTALL = 0;
								if (Global.LanguageSet == 4)
								{
									// LanguageSet 4 selects ja-jp and everything else en-us. Null
									// credentials become empty, escaped query values.
									Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Uri.EscapeDataString(DC1_Email ?? "") + "&password=" + Uri.EscapeDataString(DC1_Password ?? "") + "&lang=ja-jp";
								}
								else
								{
									Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Uri.EscapeDataString(DC1_Email ?? "") + "&password=" + Uri.EscapeDataString(DC1_Password ?? "") + "&lang=en-us";
								}
								Global.Enter_From_Registeration = false;
								Application.Current.MainPage = new NavigationPage(new WebviewPage());
							}
							else if (Global.Enter_From_Registeration)
							{
								Global.Enter_From_Registeration = false;
								Global.No_Need_To_Scan = true;
								Global.Main_Entry = 9;
								Application.Current.MainPage = new DC1_MainPage();
							}
						}
						else
						{
							// Positive results index Register_Result directly. -1 and other
							// negative values choose different Lang_Output messages.
							if (result > 0)
							{
								await DisplayAlert("", Register_Result[result], "ok");
							}
							else if (result == -1)
							{
								await DisplayAlert("", Lang_Output[12], "ok");
							}
							else
							{
								await DisplayAlert("", Lang_Output[11], "ok");
							}
							if (Global.Enter_From_Registeration)
							{
								Global.Enter_From_Registeration = false;
								Global.No_Need_To_Scan = true;
								Global.Main_Entry = 9;
								Application.Current.MainPage = new DC1_MainPage();
							}
						}
						loading2.IsRunning = false;
						loading2.IsVisible = false;
						loading2_text.IsVisible = false;
						scanbtn.IsEnabled = true;
						connectbtn.IsEnabled = true;
						Is_Running_Register = false;
						Settings.First_INSTALL = 0;
						controlCenter = null;
					}
					else
					{
						while (await Check_InternetStatus() != 0)
						{
							await DisplayAlert("", Lang_Display[0], "ok");
							WiFi_Control_Center.Scan_Target = 4;
							await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
							while (WiFi_Control_Center.Is_Selecting_Device)
							{
								await Task.Delay(TimeSpan.FromSeconds(1));
							}
						}

						// Polls the portal every 3 s while fewer than 50 attempts and under 150 s
						// have passed. Any round past that limit ends the loop through one of the
						// two breaks, so it never reaches its 100-round bound.
						int attempts = 0;
						string reply = "";
						DateTime start = DateTime.Now;
						for (int round = 0; round < 100; round++)
						{
							attempts++;
							reply = await DC1_Login(DC1_Email, DC1_Password, DC1_PlantName, serial, "https://solarportal.example/includes/app_check_dc1_reg.php");
							Settings.Log_Item_Scan = Settings.Log_Item_Scan + "T9 ret: " + reply;
							// A reply of "2" triggers the same internet wait before the next
							// round. The reply is still tested against "0" below.
							if (reply == "2")
							{
								Settings.Log_Item_Scan += "T10 -";
								while (await Check_InternetStatus() != 0)
								{
									await DisplayAlert("", Lang_Display[0], "ok");
									WiFi_Control_Center.Scan_Target = 4;
									await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
									while (WiFi_Control_Center.Is_Selecting_Device)
									{
										await Task.Delay(TimeSpan.FromSeconds(1));
									}
								}
							}
							if (reply == "0")
							{
								Settings.Log_Item_Scan += "T10 -";
								await DisplayAlert(Lang_Display[1], Lang_Display[2], "ok");
								Settings.First_INSTALL = 0;
								if (Global.LanguageSet == 4)
								{
									Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Uri.EscapeDataString(DC1_Email ?? "") + "&password=" + Uri.EscapeDataString(DC1_Password ?? "") + "&lang=ja-jp";
								}
								else
								{
									Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Uri.EscapeDataString(DC1_Email ?? "") + "&password=" + Uri.EscapeDataString(DC1_Password ?? "") + "&lang=en-us";
								}
								Global.Enter_From_Registeration = false;
								Application.Current.MainPage = new NavigationPage(new WebviewPage());
								Settings.Log_Item_Scan += "T11 -";
								Global.Enter_From_Registeration = false;
								Is_Running_Register = false;
								break;
							}

							Settings.Log_Item_Scan += "T12 -";
							// On every 10th attempt the status check replaces reply.
							// Convert.ToByte throws on a non-numeric reply or one above 255, which
							// the outer catch logs. A status other than 30 or 0 sets attempts to
							// 51 to end the polling at once. For example, status 5 at attempt 10
							// skips the delay and shows Register_Result[5].
							if (attempts % 10 == 0)
							{
								Settings.Log_Item_Scan += "T13 -";
								reply = await DC1_Auth(serial, "https://solarportal.example/includes/app_check_status.php");
								Settings.Log_Item_Scan = Settings.Log_Item_Scan + "T14 ret:" + reply;
								status = Convert.ToByte(reply);
								if (status != 30 && status != 0)
								{
									attempts = 51;
								}
							}

							DateTime now = DateTime.Now;
							if (attempts < 50 && (now - start).Minutes * 60 + (now - start).Seconds < 150)
							{
								await Task.Delay(TimeSpan.FromSeconds(3));
								continue;
							}

							// Because reply may come from either the login call or the status
							// check, a "16" from either leads to the portal.
							if (reply == "16")
							{
								Settings.Log_Item_Scan += "T16 -";
								await DisplayAlert(Lang_Display[1], Lang_Display[2], "ok");
								Settings.First_INSTALL = 0;
								if (Global.LanguageSet == 4)
								{
									Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Uri.EscapeDataString(DC1_Email ?? "") + "&password=" + Uri.EscapeDataString(DC1_Password ?? "") + "&lang=ja-jp";
								}
								else
								{
									Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Uri.EscapeDataString(DC1_Email ?? "") + "&password=" + Uri.EscapeDataString(DC1_Password ?? "") + "&lang=en-us";
								}
								Global.Enter_From_Registeration = false;
								Application.Current.MainPage = new NavigationPage(new WebviewPage());
								Global.Enter_From_Registeration = false;
								Is_Running_Register = false;
								break;
							}

							Settings.Log_Item_Scan += "T17 -";
							Global.Enter_From_Registeration = false;
							// status is still 0 if the time limit ran out before attempt 10, so
							// Register_Result[0] is shown in that case.
							await DisplayAlert("", Register_Result[status], "ok");
							controlCenter = new WiFi_Control_Center();
							// After a failed registration, the loop reconnects the phone to the
							// device until the startup check succeeds again, keeping
							// RequestNetwork_Is_Working set around each reconnect.
							while (await Check_Modbus_slave_ID_Device_Startup() != 0)
							{
								Global.RequestNetwork_Is_Working = true;
								await DisplayAlert("", Lang_Display[6], "ok");
								await controlCenter.Connect_To_DC1();
								Global.RequestNetwork_Is_Working = false;
							}
							Settings.Log_Item_Scan += "T18 -";
							loading2.IsRunning = false;
							loading2.IsVisible = false;
							loading2_text.IsVisible = false;
							scanbtn.IsEnabled = true;
							connectbtn.IsEnabled = true;
							Is_Running_Register = false;
							Settings.First_INSTALL = 0;
							if (Global.Enter_From_Registeration)
							{
								Global.Enter_From_Registeration = false;
								Global.No_Need_To_Scan = true;
								Global.Main_Entry = 9;
								Application.Current.MainPage = new DC1_MainPage();
							}
							Settings.Log_Item_Scan += "T19 -";
							controlCenter = null;
							break;
						}
						Settings.First_INSTALL = 0;
					}
				}

				// Every path that ends without an exception reaches this reset, including the
				// supportsRegister branch, which already reset the same controls itself.
				Settings.Log_Item_Scan += "T20 -";
				loading2.IsRunning = false;
				loading2.IsVisible = false;
				loading2_text.IsVisible = false;
				scanbtn.IsEnabled = true;
				connectbtn.IsEnabled = true;
				Is_Running_Register = false;
				Global.Enter_From_Registeration = false;
				serial = null;
			}
			catch (Exception ex)
			{
				Settings.Log_Item_Scan = Settings.Log_Item_Scan + "T21 exception" + ex.ToString() + "\n";
				loading2.IsRunning = false;
				loading2.IsVisible = false;
				loading2_text.IsVisible = false;
				Is_Running_Register = false;
				scanbtn.IsEnabled = true;
				connectbtn.IsEnabled = true;
			}
		}
	}
}
