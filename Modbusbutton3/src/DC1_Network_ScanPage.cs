/*
 * Runs the device registration sequence for the scan page: it reaches the device, hands it the
 * router's SSID and password, then either asks the device for its cloud status or polls the server
 * until registration settles. The path taken depends on the `Is_Use_Cloud` and `check_support_dc1`
 * flags. Progress goes into `Settings.Log_Item_Scan` as lettered markers, with passwords masked as
 * "***". The method shares `Is_Running_Register`, the loading widgets and `scanbtn` with the rest
 * of the page. On success or when entered from registration, it leaves by replacing
 * `Application.Current.MainPage`.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Newtonsoft;
using Newtonsoft.Json;
using ModernHttpClient;
using Plugin.Connectivity;

using System.Net.Http;

using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
    public partial class DC1_Network_ScanPage : ContentPage
    {
		/// <summary>
		/// Returns false only when a run is already in progress. Every other exit, including
		/// failures caught below, returns true, so the result tells callers whether the sequence
		/// started, not whether registration succeeded.
		/// </summary>
		public async Task<bool> Auto_Start_Register()
		{
			Settings.Log_Item_Scan += "\nA1.Auto_Start_Register-----\n";

			//Register

			if (Is_Running_Register == true) {
				Settings.Log_Item_Scan += "A2 -";
				return false;
			} else {
				Settings.Log_Item_Scan += "A3 -";
				byte send_command_retry = 0;

				// Set before any await, so a second tap arriving during the awaits below sees the
				// flag and is turned away at the guard.
				Is_Running_Register = true;
				loading2.IsRunning = true;
				loading2.IsVisible = true;
				loading2_text.IsVisible = true;
				loading2_text.Text = Lang_Output [6];
				scanbtn.IsEnabled = false;

				try {
					Settings.Log_Item_Scan += "A4 -";
					// Blocks until the device startup check returns 0. Each failed check shows the
					// popup with `Scan_Target` 1, then polls `Is_Selecting_Device` once a second
					// until the user finishes choosing.
					while (await Check_Modbus_slave_ID_Device_Startup() != 0) {
						await DisplayAlert ("", Lang_Display [6], "ok");

						WiFi_Control_Center.Scan_Target = 1;
						await Navigation.PushPopupAsync (new WiFi_Control_Center ());

						while (WiFi_Control_Center.Is_Selecting_Device) {
							await Task.Delay (TimeSpan.FromSeconds (1));
						}
					}

					bool check_support_dc1 = await Support_DC1_Check_Register ();

					Settings.Log_Item_Scan += "A5 Router_PW:" + (WiFi_Control_Center.Router_PW == "" ? "" : "***") + " --\n";

					// Errors while sending the router credentials are swallowed here, so the cloud
					// steps below still run.
					try {
						if (WiFi_Control_Center.Router_PW == "") {
							// A stored password for the target SSID is tried first. Only when none
							// is found is the user asked for one.
							string current_pw = WiFi_Control_Center.Get_Passowrd_From_History_Public (2, WiFi_Control_Center.Target_Router_SSID);
							Settings.Log_Item_Scan += "A6 Temp_PW:" + (current_pw == "" ? "" : "***") + " ---\n";

							if (current_pw != "") {
								Settings.Log_Item_Scan += "A7 Send Cmd DC1:" + WiFi_Control_Center.Target_Router_SSID + "/" + "***" + "\n";
								var result = await NetWorkConnect_WithSSID(WiFi_Control_Center.Target_Router_SSID, current_pw, Global.DC1_IP);
								Settings.Log_Item_Scan += "A8 Res Cmd DC1:"+result.ToString ()+"\n";
							} else {
								WiFi_Control_Center my_router = new WiFi_Control_Center ();
								// `Update_Password` is set to "Retype" before
								// `Get_Router_Password` is called, and then holds the password the
								// user typed.
								WiFi_Control_Center.Update_Password = "Retype";
								string router_password = await my_router.Get_Router_Password ();
								WiFi_Control_Center.Update_Password = router_password;

								Global.RequestNetwork_Is_Working = true;
								// The phone joins the router with the new password, then rejoins
								// the device before the SSID and password are sent to it at
								// `Global.DC1_IP`.
								await my_router.Connect_To_Router ();
								Global.RequestNetwork_Is_Working = false;

								current_pw = WiFi_Control_Center.Router_PW;

								Settings.Log_Item_Scan += "A9 Send Cmd DC1:" + WiFi_Control_Center.Target_Router_SSID + "/" + "***" + "\n";
								Global.RequestNetwork_Is_Working = true;
								await my_router.Connect_To_DC1 ();
								Global.RequestNetwork_Is_Working = false;

								var result = await NetWorkConnect_WithSSID(WiFi_Control_Center.Target_Router_SSID, current_pw, Global.DC1_IP);
								Settings.Log_Item_Scan += "A10 Res Cmd DC1:" + result.ToString ()+ "\n";
							}
						} else {
							Settings.Log_Item_Scan += "A11 Send Cmd DC1:" + WiFi_Control_Center.Target_Router_SSID + "/" + "***" + "\n";
							var result = await NetWorkConnect_WithSSID(WiFi_Control_Center.Target_Router_SSID, WiFi_Control_Center.Router_PW, Global.DC1_IP);
							Settings.Log_Item_Scan += "A12 Res Cmd DC1:" + result.ToString ()+ "\n";
						}
					} catch (Exception) {
					}

					if (Is_Use_Cloud == true) {
						if (Global.Enter_From_Registeration == true) {
							Settings.Log_Item_Scan += "A13 -";
							Global.RequestNetwork_Is_Working = true;

							WiFi_Control_Center my_router = new WiFi_Control_Center ();
							// Runs only when entered from registration. `Is_Selecting_Device` is
							// cleared afterwards so later polling loops do not wait on it.
							await my_router.Link_Scan_Devices_02 ();
							WiFi_Control_Center.Is_Selecting_Device = false;

							Global.RequestNetwork_Is_Working = false;
						}

						if (check_support_dc1) {
							WiFi_Control_Center my_router = new WiFi_Control_Center ();

							int ret_code = await Search_DC1_And_Cloud_Status();

							// Both 0 and 16 count as success. On failure, a positive code indexes
							// `Register_Result`, -1 has its own message, and any other code gets a
							// generic message.
							if (ret_code == 0 || ret_code == 16) {//success

								if (await DisplayAlert ("", Lang_Output [8], Lang_Output [9], Lang_Output [10]) == true) {
									Global.RequestNetwork_Is_Working = true;
									await my_router.Connect_To_Router ();
									Global.RequestNetwork_Is_Working = false;

									// After rejoining the router, the login page is not opened
									// until the internet check returns 0. Until then the popup is
									// reopened with `Scan_Target` 4.
									while (await Check_InternetStatus() != 0) {
										await DisplayAlert ("", Lang_Display [0], "ok");

										WiFi_Control_Center.Scan_Target = 4;
										await Navigation.PushPopupAsync (new WiFi_Control_Center ());

										while (WiFi_Control_Center.Is_Selecting_Device) {
											await Task.Delay (TimeSpan.FromSeconds (1));
										}
									}

									Settings.First_INSTALL = 0;
									// `LanguageSet` 4 selects "ja-jp"; every other value selects
									// "en-us". The email and password are escaped before going
									// into the query string.
									if (Global.LanguageSet == 4) {
										Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Url_Encode (DC1_Email) + "&password=" + Url_Encode (DC1_Password) + "&lang=" + "ja-jp";
									} else {
										Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Url_Encode (DC1_Email) + "&password=" + Url_Encode (DC1_Password) + "&lang=" + "en-us";
									}

									Global.Enter_From_Registeration = false;

									Application.Current.MainPage = new NavigationPage (new WebviewPage ());
								} else if (Global.Enter_From_Registeration == true) {
									Global.Enter_From_Registeration = false;

									Global.No_Need_To_Scan = true;
									Global.Main_Entry = 9;
									Application.Current.MainPage = new DC1_MainPage ();
								}
							} else {
								if (ret_code > 0) {
									await DisplayAlert ("", Register_Result [ret_code], "ok");
								} else if (ret_code == -1) {
									await DisplayAlert ("", Lang_Output [12], "ok");
								} else {
									await DisplayAlert ("", Lang_Output [11], "ok");
								}

								if (Global.Enter_From_Registeration == true) {
									Global.Enter_From_Registeration = false;

									Global.No_Need_To_Scan = true;
									Global.Main_Entry = 9;
									Application.Current.MainPage = new DC1_MainPage ();
								}
							}

							// The UI is reset here, although the same reset also runs at the end
							// of the method.
							loading2.IsRunning = false;
							loading2.IsVisible = false;
							loading2_text.IsVisible = false;
							scanbtn.IsEnabled = true;
							Is_Running_Register = false;
						} else {
							// Polling the server needs internet access, so the phone must be back
							// on a working network before the loop starts.
							while (await Check_InternetStatus() != 0) {
								await DisplayAlert ("", Lang_Display [0], "ok");

								WiFi_Control_Center.Scan_Target = 4;
								await Navigation.PushPopupAsync (new WiFi_Control_Center ());

								while (WiFi_Control_Center.Is_Selecting_Device) {
									await Task.Delay (TimeSpan.FromSeconds (1));
								}
							}

							Settings.Log_Item_Scan += "A14 -";
							int send_reg_time = 0;
							string ret_val = "";

							DateTime dt1 = System.DateTime.Now;

							int check_time = 0;
							// Attempts are spaced 3 seconds apart. Waiting stops once 50 attempts
							// are reached or about 150 seconds have passed, whichever comes first;
							// `check_time` caps the loop at 100 passes.
							while (check_time < 100) {
								send_reg_time++;
								ret_val = await DC1_Login(DC1_Email, DC1_Password, DC1_PlantName, sn, "https://monitor.example/includes/app_check_dc1_reg.php");

								// A "2" does not end the loop. The code waits for internet again
								// and then carries on through the status check and timing below.
								if (ret_val == "2") {//invalid == reg ok
									Settings.Log_Item_Scan += "A15 -";
									while (await Check_InternetStatus() != 0) {
										await DisplayAlert ("", Lang_Display [0], "ok");

										WiFi_Control_Center.Scan_Target = 4;
										await Navigation.PushPopupAsync (new WiFi_Control_Center ());

										while (WiFi_Control_Center.Is_Selecting_Device) {
											await Task.Delay (TimeSpan.FromSeconds (1));
										}
									}
									Settings.Log_Item_Scan += "A16 -";
								}

								if (ret_val == "0") {//no internet
									Settings.Log_Item_Scan += "A17 -";
									await DisplayAlert (Lang_Display [1], Lang_Display [2], "ok");

									Settings.First_INSTALL = 0;
									if (Global.LanguageSet == 4) {
										Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Url_Encode (DC1_Email) + "&password=" + Url_Encode (DC1_Password) + "&lang=" + "ja-jp";
									} else {
										Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Url_Encode (DC1_Email) + "&password=" + Url_Encode (DC1_Password) + "&lang=" + "en-us";
									}

									Global.Enter_From_Registeration = false;

									Application.Current.MainPage = new NavigationPage (new WebviewPage ());

									Settings.Log_Item_Scan += "A18 -";
									Is_Running_Register = false;
									break;
								}

								// Every tenth attempt (10, 20, 30, 40, 50) replaces `ret_val` with
								// the status reply. Any status other than 0 or 30 sets
								// `send_reg_time` to 51, which skips the remaining waits. A
								// non-numeric reply makes `Convert.ToByte` throw, and control goes
								// to the outer catch.
								if (send_reg_time % 10 == 0) {
									ret_val = await DC1_Auth(sn, "https://monitor.example/includes/app_check_status.php");
									Settings.Log_Item_Scan += "A19 ret:" + ret_val + " -";
									send_command_retry = System.Convert.ToByte (ret_val);
									if (send_command_retry != 30 && send_command_retry != 0) {
										send_reg_time = 51;
									}
								}

								DateTime dt2 = System.DateTime.Now;
								// The elapsed time is built from `Minutes` and `Seconds`. For
								// example, 2 min 31 s gives 151, which is not below 150, so
								// waiting stops.
								if (send_reg_time < 50 && (dt2 - dt1).Minutes * 60 + (dt2 - dt1).Seconds < 150) {
									await Task.Delay (TimeSpan.FromSeconds (3));
									check_time++;
									continue;
								}

								// By this point `ret_val` holds either the last login reply or,
								// when the attempt count was a multiple of ten, the last status
								// reply. A "16" is handled like success.
								if (ret_val == "16") {
									Settings.Log_Item_Scan += "A20 -";
									await DisplayAlert (Lang_Display [1], Lang_Display [2], "ok");

									Settings.First_INSTALL = 0;
									if (Global.LanguageSet == 4) {
										Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Url_Encode (DC1_Email) + "&password=" + Url_Encode (DC1_Password) + "&lang=" + "ja-jp";
									} else {
										Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Url_Encode (DC1_Email) + "&password=" + Url_Encode (DC1_Password) + "&lang=" + "en-us";
									}

									Global.Enter_From_Registeration = false;

									Application.Current.MainPage = new NavigationPage (new WebviewPage ());

									Settings.Log_Item_Scan += "A21 -";
									Is_Running_Register = false;
									break;
								}

								Settings.Log_Item_Scan += "A22 -";
								// `send_command_retry` is the last status value read. If no status
								// check has run yet, it is still 0, so index 0 is shown.
								await DisplayAlert ("", Register_Result [send_command_retry], "ok");

								WiFi_Control_Center my_router = new WiFi_Control_Center ();
								// The phone keeps reconnecting to the device until the startup
								// check passes, so the user is left connected to it before
								// returning to the main page.
								while (await Check_Modbus_slave_ID_Device_Startup() != 0) {
									Global.RequestNetwork_Is_Working = true;
									await DisplayAlert ("", Lang_Display [6], "ok");
									await my_router.Connect_To_DC1 ();
									Global.RequestNetwork_Is_Working = false;
								}

								Settings.Log_Item_Scan += "A23 -";
								loading2.IsRunning = false;
								loading2.IsVisible = false;
								loading2_text.IsVisible = false;
								scanbtn.IsEnabled = true;
								Is_Running_Register = false;

								Settings.First_INSTALL = 0;
								if (Global.Enter_From_Registeration == true) {
									Global.Enter_From_Registeration = false;

									Global.No_Need_To_Scan = true;
									// `Main_Entry` 2 together with this flag sends the main page
									// into its router-failure entry. This differs from the 9 used
									// in the cloud branch.
									Global.Entry_From_Registration_WiFiRouter_Fail = true;
									Global.Main_Entry = 2;
									Application.Current.MainPage = new DC1_MainPage ();
								}

								Global.Enter_From_Registeration = false;
								break;
							}
						}

						// Reached after either cloud branch unless the page was replaced and the
						// loop broke, in which case it has already been set.
						Settings.First_INSTALL = 0;

					} else {
						await DisplayAlert ("", Lang_Output [5], "ok");
					}
				} catch (Exception esp) {
					loading2.IsRunning = false;
					loading2.IsVisible = false;
					loading2_text.IsVisible = false;
					Is_Running_Register = false;

					scanbtn.IsEnabled = true;
				}

				// This reset runs on every non-guarded exit. It re-enables the button even after a
				// branch has already switched the main page.
				loading2.IsRunning = false;
				loading2.IsVisible = false;
				loading2_text.IsVisible = false;
				scanbtn.IsEnabled = true;
				Is_Running_Register = false;
			}

			return true;
		}

		/// <summary>
		/// Percent-encodes a value for use in a query string, with null treated as empty. For
		/// example, "a b&amp;c" becomes "a%20b%26c".
		/// </summary>
		private static string Url_Encode (string value)
		{
			return Uri.EscapeDataString (value ?? "");
		}
    }
}
