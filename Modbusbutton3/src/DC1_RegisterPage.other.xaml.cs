// Members moved here unchanged from the DC1_RegisterPage pieces; this file stays out of the build.
// They belong to other pages of the same name: a sign-up page with texts in AppResources, popups
// (reset_wifi_PopUp, LoadFrame, loadblur, loadgps) and a topology setup (InstantItem,
// TopologyGrid*, Mb, UsbDeviceHelp, MeterFunctions, an external password-check API), a serial-port
// first-installation page (COM_Port, H3_InverterIP, DC1_InverterIP, First_Time_Open), and a demo
// page whose handlers show debug alerts and open MainPage maps (Email_Check, SaveUserInfo,
// testParse, RefreshMap, lat_test_num); all defined nowhere in this app. Also the copies of members
// built from the other pieces.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
	public partial class DC1_RegisterPage : ContentPage
	{

        /// <summary>
        /// Runs each time the page becomes visible, including when a pushed page is popped back to
        /// it, so every check below repeats then. The order is network, then cloud service, then
        /// the first-installation prompt, and each alert is awaited before the next step runs.
        /// </summary>
        protected override async void OnAppearing()
        {
            

            /******************* Check WiFi & Cloud service first ************************/
            var isReachable = CrossConnectivity.Current.IsReachable("www.vendor.example", 1000);
            // A missing connection only shows an alert. The method still goes on to the cloud
            // check and the first-installation step instead of returning.
            if (CrossConnectivity.Current.IsConnected == false)    //wifi handler
                await DisplayAlert(Lang_Display[3], "Internet is not available on current network", "OK");

            // Any status other than 200 counts as a cloud failure, but the alert below also needs
            // IsConnected to be true. A device with no connection therefore sees only the alert
            // above, whatever status comes back, while a connected device that gets a status other
            // than 200 sees the cloud alert.
            int web_status = await test_internet();
            if (web_status != 200 && CrossConnectivity.Current.IsConnected == true)    // //internet handler
                await DisplayAlert(Lang_Display[3], "Cloud service is not available," + Environment.NewLine + "Please check the cloud service's situation.", "OK");
            /******************* Check WiFi & Cloud service first ************************/

            /************** ask user about Connected to which Device first time ***********/
            if (Need_Check_First_Installation && First_Time_Open())
            {
                // The port name is set before either IP page is pushed, so it is already in place
                // when that page is created.
                COM_Port.Port_Name = "COM3";

                // The flag is cleared before navigating. When the pushed page is popped and
                // OnAppearing runs again, this block is skipped and the prompt is not pushed a
                // second time.
                Need_Check_First_Installation = false;
                // Only index 1 leads to the H3 page; index 0 and an unset index of -1 both lead to
                // the DC1 page.
                if (Choose_DC1_H3A_Picker.SelectedIndex == 1)
                    await Navigation.PushAsync(new H3_InverterIP());
                else
                    await Navigation.PushAsync(new DC1_InverterIP());
            }
            /************** ask user about Connected to which Device first time ***********/

        }

		/// <summary>
		/// Posts to the server with the username and the password
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		public async void Btn_loginPostClicked(object sender, EventArgs e)
		{
		

			#region Check if able to access the Serve.
			// The checks run in a fixed order: connection, server reachability, username, gender,
			// email, both passwords, then the match. The first one that fails shows its alert and
			// returns, so no request is sent unless every check passes.
			if (!CrossConnectivity.Current.IsConnected)
			{
				await DisplayAlert(AppResources.network_alert_title, AppResources.network_alert_message, AppResources.ok);

				return;

			}
			// IsRemoteReachable is awaited against the base server address. A connected device
			// whose server cannot be reached stops here with the Check_Server alert.
			if (await CrossConnectivity.Current.IsRemoteReachable(WebURL.URL) == false)
			{
				await DisplayAlert(AppResources.alert_title, AppResources.Check_Server, AppResources.ok);

				return;
			}
			#endregion
			#region Check Blank
			// The empty check runs first so that Length below is never read on a null Text.
			if (string.IsNullOrEmpty(username.Text))
			{
				await DisplayAlert(AppResources.Alert_UserName_title, AppResources.Alert_UserName_message, AppResources.ok);
				return;
			}
			// The accepted length is 4 to 16 characters inclusive. "abc" (3 characters) and a
			// 17-character name are rejected, while "abcd" and a 16-character name pass.
			if (username.Text.Length < 4 || username.Text.Length > 16)
			{
				await DisplayAlert(AppResources.Alert_UserName_title, AppResources.Alert_UserName_message, AppResources.ok);
				return;
			}
			// SelectedIndex -1 means no gender has been chosen yet.
			if (gender.SelectedIndex == -1)
			{
				await DisplayAlert(AppResources.Alert_gender, AppResources.Alert_gender_message, AppResources.ok);
				return;
			}
			// Only emptiness is tested here; no format test is made on the address.
			if (string.IsNullOrEmpty(reg_email.Text))
			{
				await DisplayAlert(AppResources.Alert_correct_email, AppResources.Alert_correct_email_message, AppResources.ok);
				return;
			}


			// Each password entry is checked on its own for presence and for the same 4 to 16
			// length range as the username, before the two are compared.
			if (string.IsNullOrEmpty(reg_pw.Text))
			{
				await DisplayAlert(AppResources.Alert_correct_password, AppResources.Alert_correct_password_message, AppResources.ok);
				return ;
			}
			if (reg_pw.Text.Length < 4 || reg_pw.Text.Length > 16)
			{
				await DisplayAlert(AppResources.Alert_correct_password, AppResources.Alert_correct_password_message, AppResources.ok);
				return ;
			}
			if (string.IsNullOrEmpty(reg_pw2.Text))
			{
				await DisplayAlert(AppResources.Alert_correct_password, AppResources.Alert_correct_password_message, AppResources.ok);
				return ;
			}
			if (reg_pw2.Text.Length < 4 || reg_pw2.Text.Length > 16)
			{
				await DisplayAlert(AppResources.Alert_correct_password, AppResources.Alert_correct_password_message, AppResources.ok);
				return ;
			}
			#endregion
			#region Check Password are matching
			// Both entries have already passed the length checks, so this ordinal string
			// comparison is the last gate; "abcd" and "ABCD" count as different.
			if (reg_pw.Text != reg_pw2.Text)
			{
				await DisplayAlert(AppResources.Alert_join_1_password_same1, AppResources.Alert_join_1_password_same2, AppResources.ok);
				return ;
			}
			#endregion

			string result;
			// Only the username, email and cloud choice are written to the debug output; the
			// passwords are not.
			Debug.WriteLine(string.Format("Username: {0}.", username.Text));
			Debug.WriteLine(string.Format("Email: {0}, UseCloud: {1}.", reg_email.Text, WantToCloudPicker.SelectedIndex));
			try
			{
				#region webaddress + register address
				String address = "";

				// Index 1 selects the cloud registration address; index 0 and an unset index of -1
				// both fall to the no-cloud address.
				if (WantToCloudPicker.SelectedIndex == 1)
				{
					address = WebURL.URL + WebURL.reg_page;
				}
				else
				{
					address = WebURL.URL + WebURL.reg_page_NO_Cloud;
					
				}
				#endregion 사이트 주소
				// Connectivity is read again because the awaited alerts above may have taken any
				// amount of time. If the connection has dropped, result gets the same "network
				// fail" text that LoginPostRequest returns from its catch, so both cases reach the
				// same alert.
				if (CrossConnectivity.Current.IsConnected)
				{
					// The cloud path sends eleven form values through LoginPostRequest, including
					// SelectedItem.ToString() of the plant type and country pickers. If nothing is
					// selected in either picker, that call throws NullReferenceException, and the
					// catch below turns it into the Check_Server alert. The no-cloud path passes
					// only the account values with "no".
					if (WantToCloudPicker.SelectedIndex == 1)
						result = await LoginPostRequest(address, gender_string, username.Text, family_name.Text, reg_email.Text, reg_pw.Text, "yes", plant_name.Text, PlantTypePicker.SelectedItem.ToString(), country_picker.SelectedItem.ToString(), latitude.Text, longitude.Text);
					else
						result = await Reg_PostRequest_NoCloud(address, gender_string, username.Text, family_name.Text, reg_email.Text, reg_pw.Text, "no");
				}
				else
				{
					result = "network fail";
				}

				// Each branch below compares result with case-sensitive, exact string equality. A
				// reply with extra whitespace or different letter case matches none of the named
				// cases and reaches the final else.
				Debug.WriteLine("Result: " + result);

				// "network fail" and "no server" come from LoginPostRequest's catch blocks or the
				// branch above; the remaining texts are compared against the body the server
				// returned.
				if (result.Equals("network fail"))
				{
					await DisplayAlert(AppResources.network_error, AppResources.network_try_again, AppResources.ok);
				}
				else if (result.Equals("no server"))
				{
					await DisplayAlert(AppResources.alert_title, AppResources.Check_Server, AppResources.ok);
				}
				else if (result.Equals("username exist"))
				{
					// A taken username shows the same alert as a blank or wrong-length username.
					await DisplayAlert(AppResources.Alert_UserName_title, AppResources.Alert_UserName_message, AppResources.ok);
				}
				else if (result.Equals("email address exist"))
				{
					await DisplayAlert(AppResources.Alert_duplicated_email_baner, AppResources.Alert_duplicated_email_message, AppResources.ok);
				}
				else if (result.Equals("username error"))
				{
					await DisplayAlert(AppResources.Alert_UserName_title, AppResources.Alert_UserName_message, AppResources.ok);
				}
				else if (result.Equals("password error"))
				{
					await DisplayAlert(AppResources.Alert_correct_password, AppResources.Alert_correct_password_message, AppResources.ok);
				}
				else if (result.Equals("Register success"))
				{
					#region Register success
					// After a successful registration, the no-cloud choice asks a yes/no question
					// and pops this page only on yes; on no, the user stays on the filled form.
					if (WantToCloudPicker.SelectedIndex == 0)
					{
						bool answer = await DisplayAlert(AppResources.Alert_Register_success_baner, AppResources.Alert_Register_success_message, AppResources.yes, AppResources.no);
						Debug.WriteLine("Answer: " + answer);
						if (answer == true)
						{
							await Navigation.PopAsync();
						}
					}
					else if (WantToCloudPicker.SelectedIndex == 1)
					{
						// For the cloud choice, the popup is pushed first and then the
						// confirmation from Reset_WifiDialogService is awaited. This page is
						// popped only when that confirmation returns true.
						Debug.WriteLine("Reset Wifi Popup");
						await Navigation.PushPopupAsync(new reset_wifi_PopUp(), true);

						var answer = await Reset_WifiDialogService.ShowConfirmation("Message", "Are you sure you want to delete something ?");

						if (answer == true)
						{
							await Navigation.PopAsync();
						}
					}

					#endregion
				}
				else
				{
					// Any reply not matched above ends here with the network error alert. This
					// includes a body returned with a non-success status.
					await DisplayAlert(AppResources.network_error, AppResources.network_try_again, AppResources.ok);
				}
			}
			catch (Exception ex)
			{
				// Catches anything thrown inside the try, such as a null picker SelectedItem or an
				// exception from either post helper, and shows the same alert as an unreachable
				// server.
				Debug.WriteLine("Exception e: " + ex);
				await DisplayAlert(AppResources.alert_title, AppResources.Check_Server, AppResources.ok);
			}
		}

		/// <summary>
		/// for cloud user
		/// Posts to the server with the username and password and save username and password
		/// </summary>
		/// <returns>The login post request.</returns>
		/// <param name="URL">URL.</param>
		/// <param name="username">Username.</param>
		/// <param name="pwd">Password.</param>
		/// <param name="eml">eml.</param>
		async Task<string> LoginPostRequest(string URL, string gender, string username, string fanm, string eml, string pwd, string usecloud, string pltnm, string invtp, string country, string lat, string lon)
		{
			// Builds the form fields from its arguments in the order listed and returns the raw
			// response body; the caller then matches that text against its known replies.
			Debug.WriteLine("LoginPostRequest between C# and PHP.");
			try
			{
				// A new HttpClient is created on every call and no Timeout is set, so the library
				// default of 100 seconds applies.
				var webRequest = new HttpClient();
				var postData = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("gender", gender),
					new KeyValuePair<string, string>("username", username),
					new KeyValuePair<string, string>("fnm", fanm),
					new KeyValuePair<string, string>("eml", eml),
					new KeyValuePair<string, string>("pwd", pwd),
					new KeyValuePair<string, string>("usecloud", usecloud),
					new KeyValuePair<string, string>("pltnm", pltnm),
					new KeyValuePair<string, string>("invtp", invtp),
					new KeyValuePair<string, string>("country", country),
					new KeyValuePair<string, string>("lat", lat),
					new KeyValuePair<string, string>("lon", lon),
				};

				// FormUrlEncodedContent sends the pairs as application/x-www-form-urlencoded,
				// percent-encoding characters such as spaces and ampersands in the values.
				var content = new FormUrlEncodedContent(postData);

				// The status code is not examined; whatever body comes back, success or error, is
				// returned unchanged.
				var response2 = await webRequest.PostAsync(URL, content);

				var responseString = await response2.Content.ReadAsStringAsync();

				Debug.WriteLine(responseString);

				return responseString;
			}
			catch (System.Net.WebException)
			{
				// 시간 초과시
				return "no server";
			}
			catch
			{
				// Every exception type other than WebException maps to "network fail", which the
				// caller shows as a network error. WebException maps to "no server", which the
				// caller shows as the server alert.
				return "network fail";
			}
		}

		/// <summary>
		/// Reads the device position for the Auto location mode. Every failure path sets the radio
		/// group back to index 0, shows Btn_Manual and shows an alert. When
		/// CrossGeolocator.IsSupported is false, none of the branches run and the handler ends with
		/// no alert.
		/// </summary>
		public async void Btn_AutoClicked(object sender, EventArgs e)
		{
			// The token below cancels after these 20 seconds, which comes before the 30-second
			// timeout passed to GetPositionAsync.
			const double TimeOutPeriod = 20;  // in seconds;

			string launchState = "";

			String GpsInfo;
			try
			{
				// The three levels check plugin support, then availability, then whether location
				// is enabled. The inner two have their own else with the same alert and reset; the
				// outermost has none.
				if (CrossGeolocator.IsSupported)
				{
					if (CrossGeolocator.Current.IsGeolocationAvailable)
					{
						if (CrossGeolocator.Current.IsGeolocationEnabled)
						{
							try
							{
								// The loading popup depends on the platform. On any other
								// platform, myPopUp keeps whatever it held before, since it is a
								// page member that Check_Location_Info also assigns.
								if (Device.RuntimePlatform == Device.iOS)
								{
									//ios에서 blur처리를 강제로 수행
									Debug.WriteLine("ios blur 처리 GPS");
									myPopUp = new LoadFrame() { Content = new loadblur() };
								}
								else if (Device.RuntimePlatform == Device.Android)
								{
									Debug.WriteLine("Android blur 처리 GPS");
									myPopUp = new loadgps();
								}

								await Navigation.PushPopupAsync(myPopUp, true);

								var locator = CrossGeolocator.Current;
								locator.DesiredAccuracy = 100;

								// The availability and enabled flags are read again after the
								// popup is pushed; this branch returns with the same reset as the
								// outer branches.
								if (!locator.IsGeolocationAvailable || !locator.IsGeolocationEnabled)
								{
									await DisplayAlert(AppResources.alert_title, AppResources.location_alert, AppResources.ok);
									LocationRadioGroup.SelectedIndex = 0;
									//Manual 버튼 추가
									Btn_Manual.IsVisible = true;
									return;
								}

								CancellationTokenSource cts;

								cts = new CancellationTokenSource(TimeSpan.FromSeconds(TimeOutPeriod));

								var res = await locator.GetPositionAsync(TimeSpan.FromSeconds(30), cts.Token, true);

								// The popup is removed as soon as a position arrives; on the
								// exception paths, the catch blocks remove it instead.
								await Navigation.RemovePopupPageAsync(myPopUp);

								// Written with a dot whatever the phone's culture, as this text is
								// later posted unchanged as lat/lon.
								latitude.Text = res.Latitude.ToString(CultureInfo.InvariantCulture);
								longitude.Text = res.Longitude.ToString(CultureInfo.InvariantCulture);

								// The accepted range is latitude -90.000001 to 90.000001 and
								// longitude -180.000001 to 180.000001. The entries were already
								// filled above, so a rejected fix stays visible in them.
								if (res.Latitude < -90.000001 || res.Latitude > 90.000001 || res.Longitude < -180.000001 || res.Longitude > 180.000001)
								{
									await DisplayAlert(AppResources.Alert_Location_title, AppResources.Alert_Location_message_invalid, AppResources.ok);
									LocationRadioGroup.SelectedIndex = 0;
									//Manual 버튼 추가
									Btn_Manual.IsVisible = true;
									return;
								}



								// This text and gpsserialnum below use the current culture's
								// number format, unlike the invariant text written to the entries.
								// Both go only to the debug output.
								launchState = ($"Latitude: {res.Latitude}, Longitude: {res.Longitude}");
								Debug.WriteLine(launchState);

								GpsInfo = (launchState);
								// Adding a char to a string concatenates text. A position of 22.3,
								// 114.1 gives "G22.3E114.1R" followed by the timestamp text.
								// GpsInfo then becomes "Latitude: 22.3, Longitude: 114.1GPS cur:
								// G22.3E114.1R…", with no separator between the two parts.
								var gpsserialnum = 'G' + res.Latitude.ToString() + 'E' + res.Longitude.ToString() + 'R' + res.Timestamp.ToString();
								GpsInfo += "GPS cur: " + gpsserialnum.ToString();

								Debug.WriteLine("Getting GPS Location:" + GpsInfo);

							}
							catch (GeolocationException ex)
							{
								// Only GeolocationException is handled here. Other exception types
								// go to the outer catch, which does the same cleanup in a
								// different order.
								Debug.WriteLine("Exception e: " + ex);

								await Navigation.RemovePopupPageAsync(myPopUp);

								await DisplayAlert(AppResources.alert_title, AppResources.location_alert, AppResources.ok);
								LocationRadioGroup.SelectedIndex = 0;
								//Manual 버튼 추가
								Btn_Manual.IsVisible = true;

							}
						}
						else
						{
							// Taken when geolocation is available but not enabled.
							await DisplayAlert(AppResources.alert_title, AppResources.location_alert, AppResources.ok);
							LocationRadioGroup.SelectedIndex = 0;
							//Manual 버튼 추가
							Btn_Manual.IsVisible = true;
						}
					}
					else
					{
						// Taken when CrossGeolocator reports geolocation as not available.
						await DisplayAlert(AppResources.alert_title, AppResources.location_alert, AppResources.ok);
						LocationRadioGroup.SelectedIndex = 0;
						//Manual 버튼 추가
						Btn_Manual.IsVisible = true;
					}
				}
			}
			catch (Exception ex)
			{
				// Also reached from failures after the popup was pushed, so the popup is removed
				// here too; the removal is awaited before the alert.
				Debug.WriteLine("Exception e: " + ex);
				LocationRadioGroup.SelectedIndex = 0;
				//Manual 버튼 추가
				Btn_Manual.IsVisible = true;

				await Navigation.RemovePopupPageAsync(myPopUp);
				await DisplayAlert(AppResources.alert_title, AppResources.location_alert, AppResources.ok);
			}
		}

		/// <summary>
		/// Applies the same connection, server, username, gender, email, password and match checks,
		/// in the same order as Btn_loginPostClicked. Each failing check shows its alert and
		/// returns.
		/// </summary>
		public async void Btn_create_accountClicked(object sender, EventArgs e)
		{
			if (!CrossConnectivity.Current.IsConnected)
			{
				await DisplayAlert(AppResources.network_alert_title, AppResources.network_alert_message, AppResources.ok);
				return;

			}
			if (await CrossConnectivity.Current.IsRemoteReachable(WebURL.URL) == false)
			{
				await DisplayAlert(AppResources.alert_title, AppResources.Check_Server, AppResources.ok);

				return;
			}
			if (string.IsNullOrEmpty(username.Text))
			{
				await DisplayAlert(AppResources.Alert_UserName_title, AppResources.Alert_UserName_message, AppResources.ok);
				return;
			}
			if (username.Text.Length < 4 || username.Text.Length > 16)
			{
				await DisplayAlert(AppResources.Alert_UserName_title, AppResources.Alert_UserName_message, AppResources.ok);
				return;
			}
			if (gender.SelectedIndex == -1)
			{
				await DisplayAlert(AppResources.Alert_gender, AppResources.Alert_gender_message, AppResources.ok);
				return;
			}
			if (string.IsNullOrEmpty(reg_email.Text))
			{
				await DisplayAlert(AppResources.Alert_correct_email, AppResources.Alert_correct_email_message, AppResources.ok);
				return;
			}

			if (string.IsNullOrEmpty(reg_pw.Text))
			{
				await DisplayAlert(AppResources.Alert_correct_password, AppResources.Alert_correct_password_message, AppResources.ok);
				return;
			}
			if (reg_pw.Text.Length < 4 || reg_pw.Text.Length > 16)
			{
				await DisplayAlert(AppResources.Alert_correct_password, AppResources.Alert_correct_password_message, AppResources.ok);
				return;
			}
			if (string.IsNullOrEmpty(reg_pw2.Text))
			{
				await DisplayAlert(AppResources.Alert_correct_password, AppResources.Alert_correct_password_message, AppResources.ok);
				return;
			}
			if (reg_pw2.Text.Length < 4 || reg_pw2.Text.Length > 16)
			{
				await DisplayAlert(AppResources.Alert_correct_password, AppResources.Alert_correct_password_message, AppResources.ok);
				return;
			}

			if (reg_pw.Text != reg_pw2.Text)
			{
				await DisplayAlert(AppResources.Alert_join_1_password_same1, AppResources.Alert_join_1_password_same2, AppResources.ok);
				return;
			}

		}

		/// <summary>
		/// Chooses DC1 and H3A Picker.
		/// </summary>
		public async void Choose_DC1_H3A_Picker_CheckedChanged(object sender, EventArgs e)
		{
			// Acts only on the model texts "DC1.11" and "H3A". A null item returns early, and any
			// other item passes through both tests without navigating.
			Debug.WriteLine("Check DC1 and H3A picker");
			try
			{
				if (model_picker.SelectedItem == null)
				{
					Debug.WriteLine("No Item selected");
					return;
				}

				// Each model repeats the connection and server checks before navigating. A failure
				// shows an alert and skips the push, but still reaches the final debug line.
				if (model_picker.SelectedItem.ToString() == "DC1.11")
				{
					if (!CrossConnectivity.Current.IsConnected)
					{
						await DisplayAlert(AppResources.network_alert_title, AppResources.network_alert_message, AppResources.ok);
					}
					else if (await CrossConnectivity.Current.IsRemoteReachable(WebURL.URL) == false)
					{
						await DisplayAlert(AppResources.alert_title, AppResources.Check_Server, AppResources.ok);
					}
					else
					{
						Debug.WriteLine("Start Topology_GridSetting_PageTest");
						// The communication type is set on the shared instance before the topology
						// page is constructed, so it is already in place when that page is
						// created.
						InstantItem.Instance.setupInvertComType(InstantItem.InvertComType.BQNETWORK_DC1);

						await Navigation.PushAsync(new TopologyGridHybridSetting_Page_small("", ""));
					}

				}
				else if (model_picker.SelectedItem.ToString() == "H3A")
				{
					if (!CrossConnectivity.Current.IsConnected)
					{
						await DisplayAlert(AppResources.network_alert_title, AppResources.network_alert_message, AppResources.ok);
					}
					else if (await CrossConnectivity.Current.IsRemoteReachable(WebURL.URL) == false)
					{
						await DisplayAlert(AppResources.alert_title, AppResources.Check_Server, AppResources.ok);
					}
					else
					{
						InstantItem.Instance.setupInvertComType(InstantItem.InvertComType.BQNETWORK_H3A);
						await Navigation.PushAsync(new TopologyGridH3ASetting());
					}
				}

				Debug.WriteLine("Finish ====Check DC1 and H3A picker");
			}

			catch (Exception ex)
			{
				Debug.WriteLine("Exception e= ====Check DC1 and H3A picker" + ex);
				// Any exception, including one from the page constructors or the reachability
				// call, is shown with the server alert.
				await DisplayAlert(AppResources.alert_title, AppResources.Check_Server, AppResources.ok);
			}
		}

		/// <summary>
		/// DC1인 경우 UI에서 국가선택을 숨기고 SRP데이터도 업로드 한다.
		/// </summary>
		async void Skip_AllCountryPage()
		{
			// A chained assignment: false is assigned from right to left to all five properties,
			// hiding both labels, both entries and the radio group.
			lontext.IsVisible = lattext.IsVisible = latitude.IsVisible = longitude.IsVisible = LocationRadioGroup.IsVisible = false;// 화면은 감추고
			// In place of the hidden coordinates, the lat and lon labels show the fixed text "No
			// GPS".
			lat.Text = String.Format("No GPS");
			lon.Text = String.Format("No GPS");
			
			country_label.IsVisible = country_picker.IsVisible = false;  // 국가정보 Picker만 감춘다
			// The picker is hidden and set to the all-countries entry from AppResources instead of
			// a user choice.
			country_picker.SelectedItem = AppResources.country_list_all_country;     //전체 국가 목록을 입력

			Debug.WriteLine(String.Format("{0} Skip completed", InstantItem.Instance.Invert_Com_Type));
		}

		/// <summary>
		/// Decides in this order. A true result from MeterFunctions.isConnectedAndAlive returns
		/// false. Otherwise, after a 500 ms pause, a SUCCESS status leads to the type test, and any
		/// other status falls back to the USB device check. For example: no meter, a status other
		/// than SUCCESS, and a connected USB device of type DC1 return true.
		/// </summary>
		async Task<bool> Need_Inv_CA_Upgrade()
		{
			// connected to Meter
			if (MeterFunctions.isConnectedAndAlive() == true)
			{
				return false;
			}

			// After connect to inverter
			await Task.Delay(500);
			// Only Mb.State.SUCCESS leads to the type test; every other state goes to the USB
			// branch.
			var myState = await Mb.Ins.GetStatusWithTimeout(1000);

			if ( myState == Mb.State.SUCCESS)
			{
				var myType = await Mb.Ins.GetInverterTypeAsync();
				// The returned type is cast to Mb.InvType_t, and only the DC1 value gives true.
				if ((Mb.InvType_t)myType == Mb.InvType_t.DC1)
				{
					Debug.WriteLine("RegisterPage : ++++++++++  CA always !+++++++++");
					return true;
				}
				else
				{
					return false;
				}

			}
			else
			{
				var myUsbHelp = new UsbDeviceHelp();
				// With no USB device connected, the answer is false without asking for a device
				// type.
				if (myUsbHelp.NativeIsConnectedDevice() == true)
				{
					var test = await myUsbHelp.NativeGetDeviceTypeAsync();
					if (test == InverterType.DC1)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
		}

		async public void Start_CA_Upgrade()
		{
		}

		/// <summary>
		///  Check_Pwd_Validity
		/// </summary>
		/// <returns>true, ok </returns>
		/// <returns>false, msg, Message string</returns>
		///    
		async Task<Tuple<bool, String>> Check_Pwd_Validity(string pwd)
		{
			// Posts the password with a set of fixed form values and reads the JSON reply. A
			// Status of 200 gives (true, Code), any other Status gives (false, Code), and any
			// exception gives (false, "network fail").
			String result;
			try
			{
				var url = "https://api.service.example/1.0/check_password";  //user password

				HttpClient client;

				client = new HttpClient();

				// Only the password field comes from the argument; the other four fields are
				// constants sent on every call.
				var postData = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("email", "user@mail.example"),
					new KeyValuePair<string, string>("password", pwd),
					new KeyValuePair<string, string>("deviceOs", "android"),
					new KeyValuePair<string, string>("snDeviceId", "SABC00A0000003333004"),
					new KeyValuePair<string, string>("version", "1.0"),
				};
				var content = new FormUrlEncodedContent(postData);
				var response2 = await client.PostAsync(url, content);
				var responseString = await response2.Content.ReadAsStringAsync();
				Debug.WriteLine("===> Debug Update check password :" + responseString);

				result = responseString;

				// A body that is not valid JSON makes DeserializeObject throw, and a null result
				// makes the Status read throw. Both end in the catch with "network fail".
				var resObj = JsonConvert.DeserializeObject<JsonCheckPwd>(result);

				if (resObj.Status == 200)
				{
					return Tuple.Create(true, resObj.Code);
				}
				else
				{
					return Tuple.Create(false, resObj.Code);
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine("===> ex (check password) :" + ex);
				// result is reused as the message, so the failure tuple's second item is this
				// fixed text rather than a server code.
				result = "network fail";

			}

			return Tuple.Create(false, result);
		}

		/// <summary>
		/// Returns false from the explicit failure branches and from the outer catch. When
		/// CrossGeolocator.IsSupported is false, control still reaches the final return true.
		/// </summary>
		async Task<bool> Check_Location_Info()
		{
			// Follows the same steps as Btn_AutoClicked but returns the outcome. It differs in two
			// ways: it writes the entries only in Auto mode, and the early availability check
			// returns false without resetting the radio group.
			const double TimeOutPeriod = 20;  // in seconds;

			string launchState = "";

			String GpsInfo;
			try
			{
				if (CrossGeolocator.IsSupported)
				{
					if (CrossGeolocator.Current.IsGeolocationAvailable)
					{
						if (CrossGeolocator.Current.IsGeolocationEnabled)
						{
							try
							{
								if (Device.RuntimePlatform == Device.iOS)
								{
									//ios에서 blur처리를 강제로 수행
									Debug.WriteLine("ios blur 처리 GPS");
									myPopUp = new LoadFrame() { Content = new loadblur() };
								}
								else if (Device.RuntimePlatform == Device.Android)
								{
									Debug.WriteLine("Android blur 처리 GPS");
									myPopUp = new loadgps();
								}

								await Navigation.PushPopupAsync(myPopUp, true);

								var locator = CrossGeolocator.Current;
								locator.DesiredAccuracy = 100;

								if (!locator.IsGeolocationAvailable || !locator.IsGeolocationEnabled)
								{
									await DisplayAlert(AppResources.alert_title, AppResources.location_alert, AppResources.ok);
									return false;
								}

								CancellationTokenSource cts;

								cts = new CancellationTokenSource(TimeSpan.FromSeconds(TimeOutPeriod));

								var res = await locator.GetPositionAsync(TimeSpan.FromSeconds(30), cts.Token, true);

								await Navigation.RemovePopupPageAsync(myPopUp);

								// 0 = Auto , 1 = Manual
								if (LocationRadioGroup.SelectedIndex == 0)//Auto
								{
									latitude.Text = res.Latitude.ToString(CultureInfo.InvariantCulture);
									longitude.Text = res.Longitude.ToString(CultureInfo.InvariantCulture);
								}

								// The limits allow a small margin beyond ±90 and ±180. A latitude
								// of 90.0000005 passes and 90.000002 fails, while -180.000001
								// itself passes because the test is strict.
								if (res.Latitude < -90.000001 || res.Latitude > 90.000001 || res.Longitude < -180.000001 || res.Longitude > 180.000001)
								{
									await DisplayAlert(AppResources.Alert_Location_title, AppResources.Alert_Location_message_invalid, AppResources.ok);
									LocationRadioGroup.SelectedIndex = 0;
									//Manual 버튼 추가
									Btn_Manual.IsVisible = true;
									return false;
								}

								launchState = ($"Latitude: {res.Latitude}, Longitude: {res.Longitude}");
								Debug.WriteLine(launchState);

								GpsInfo = launchState;
								var gpsserialnum = 'G' + res.Latitude.ToString() + 'E' + res.Longitude.ToString() + 'R' + res.Timestamp.ToString();
								GpsInfo += "GPS cur: " + gpsserialnum.ToString();

							}
							catch (GeolocationException ex)
							{
								Debug.WriteLine("Exception e: " + ex);

								await Navigation.RemovePopupPageAsync(myPopUp);

								await DisplayAlert(AppResources.alert_title, AppResources.location_alert, AppResources.ok);
								LocationRadioGroup.SelectedIndex = 0;
								//Manual 버튼 추가
								Btn_Manual.IsVisible = true;

								return false;

							}
						}
						else
						{
							await DisplayAlert(AppResources.alert_title, AppResources.location_alert, AppResources.ok);
							LocationRadioGroup.SelectedIndex = 0;
							//Manual 버튼 추가
							Btn_Manual.IsVisible = true;

							return false;

						}
					}
					else
					{
						await DisplayAlert(AppResources.alert_title, AppResources.location_alert, AppResources.ok);
						LocationRadioGroup.SelectedIndex = 0;
						//Manual 버튼 추가
						Btn_Manual.IsVisible = true;

						return false;
					}
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine("Exception e: " + ex);
				LocationRadioGroup.SelectedIndex = 0;
				//Manual 버튼 추가
				Btn_Manual.IsVisible = true;

				await Navigation.RemovePopupPageAsync(myPopUp);
				await DisplayAlert(AppResources.alert_title, AppResources.location_alert, AppResources.ok);
				return false;
			}
			// Reached after a position within range has been read.
			return true;
		}

        public DC1_RegisterPage ()
		{
			// InitializeComponent loads the XAML and assigns the named elements, so no control
			// member can be used before this call.
			InitializeComponent ();

        }

        /// <summary>
        /// Passes the email entry's text to Email_Check as the username and saves the user info. It
        /// then pushes a new MainPage and refreshes that page's map with coordinates from the test
        /// entries.
        /// </summary>
        async void Btn_RegPostClicked(object sender, EventArgs e)
        {

            string username = reg_email.Text;

            Email_Check(username);


            SaveUserInfo();


            MainPage mainpage = new MainPage();
            await Navigation.PushAsync(mainpage);
            double curr_latitude = Convert.ToDouble(lat_test_num.Text);
            double curr_longitude = Convert.ToDouble(lon_test_num.Text);
            // The page is pushed before these calls, so testParse and then RefreshMap run on a
            // MainPage already on the navigation stack, one after the other.
            await mainpage.testParse();
            await mainpage.RefreshMap(curr_latitude, curr_longitude);

        }

        /// <summary>
        /// Runs the same sequence as Btn_RegPostClicked, then shows a platform-specific alert.
        /// </summary>
        async void Btn_loginPostClicked(object sender, EventArgs e)
        {

            string username = reg_email.Text;

            Email_Check(username);


            SaveUserInfo();


            MainPage mainpage = new MainPage();
            await Navigation.PushAsync(mainpage);
            double curr_latitude = Convert.ToDouble(lat_test_num.Text);
            double curr_longitude = Convert.ToDouble(lon_test_num.Text);
            await mainpage.testParse();
            await mainpage.RefreshMap(curr_latitude, curr_longitude);


            // Device.OnPlatform runs only the action for the current platform. The alert goes
            // through Application.Current.MainPage and is not awaited.
            Device.OnPlatform(
                iOS: () => Application.Current.MainPage.DisplayAlert("我iOS", "現在哪台手機", "OK"),
                Android: () => Application.Current.MainPage.DisplayAlert("我Android", "現在哪台手機", "OK")
            );

        }

        /// <summary>
        /// Resets the picker text to black, then copies index 0 or 1 into Login_gender. Any other
        /// index, such as -1, leaves the previous value.
        /// </summary>
        void gender_pickerSelectedIndexChanged(object sender, EventArgs e)
        {

            Picker picker = sender as Picker;
            int index = picker.SelectedIndex;
            gender.TextColor = Color.Black;
            switch (index)
            {
                case 0:
                    Login_gender = 0;
                    break;
                case 1:
                    Login_gender = 1;
                    break;

            }

        }

        /// <summary>
        /// Copies indices 0 to 3 into curCountry_index, checks the country against
        /// curTimeZone_index, then checks both against curPlantType_index. None of the DisplayAlert
        /// calls here are awaited, so the handler carries on while they are shown.
        /// </summary>
        void country_pickerSelectedIndexChanged(object sender, EventArgs e)
        {


            Picker picker = sender as Picker;
            int index = picker.SelectedIndex;

            country_picker.TextColor = Color.Black;

            // An index outside 0 to 3 leaves curCountry_index at its previous value, and the
            // checks below then run for that previous country.
            switch (index)
            {

                case 0:
                    curCountry_index = 0;
                    break;
                case 1:
                    curCountry_index = 1;
                    break;
                case 2:
                    curCountry_index = 2;
                    break;
                case 3:
                    curCountry_index = 3;
                    break;
            }


            if (curCountry_index == 0)
            {//HK

                // Country index 0 accepts only time zone index 0. Any other zone shows the
                // reminder, sets plantCountry_Is_Default to 0 and turns the picker text red.
                if (curTimeZone_index == 0)
                {
                }
                else if (curTimeZone_index != 0)
                {
                    DisplayAlert("提醒", "請選擇國家相應GMT時區", "OK");
                    plantCountry_Is_Default = 0;

                    country_picker.TextColor = Color.Red;
                }


                // Walks every row of HK_gettxintTest, copying elements 10 and 11 into the shared
                // static LatValue_byte and LonValue_byte. Each row therefore needs at least 12
                // entries, and after the loop those fields hold the last row's values.
                Array.ForEach(DC1_H3A_DataStoreClass.HK_gettxintTest, element =>
                {
                    DC1_H3A_DataStoreClass.LatValue_byte = element[10];

                    DC1_H3A_DataStoreClass.LonValue_byte = element[11];



                    var latValue = DC1_H3A_DataStoreClass.HextoNormalByte2Integer(DC1_H3A_DataStoreClass.LatValue_byte);
                    var lonValue = DC1_H3A_DataStoreClass.HextoNormalByte2Integer(DC1_H3A_DataStoreClass.LonValue_byte);

                    // plantCountry_Is_Default is set to 0 only when the static TimeZone equals 8
                    // and both converted values are positive; rows that fail the test leave it
                    // unchanged.
                    if (DC1_H3A_DataStoreClass.TimeZone == 8 && latValue > 0 && lonValue > 0)
                    {
                        plantCountry_Is_Default = 0;
                    }
                });


            }
            else if (curCountry_index == 1)
            {//Shenzhen

                // Country index 1 also accepts only time zone index 0, showing an alert and
                // setting the text black. Any other zone gets the same red marking as country
                // index 0.
                if (curTimeZone_index == 0)
                {//+8:00
                    DisplayAlert("提醒", "user select timezone +8:00 ", "OK");
                    country_picker.TextColor = Color.Black;

                }
                else if (curTimeZone_index != 0)
                {
                    DisplayAlert("提醒", "請選擇國家相應GMT時區 :+8:00", "OK");
                    plantCountry_Is_Default = 0;

                    country_picker.TextColor = Color.Red;

                }

            }
            else if (curCountry_index == 2)
            {//Beijing

                // Country index 2 accepts only time zone index 0, and then shows a per-platform
                // alert through Device.OnPlatform.
                if (curTimeZone_index == 0)
                {//GMT+8:00

                    Device.OnPlatform(
                    iOS: () => Application.Current.MainPage.DisplayAlert("我iOS", "現在哪台手機", "OK"),
                    Android: () => Application.Current.MainPage.DisplayAlert("我Android", "現在哪台手機", "OK")
);

                }
                else if (curTimeZone_index != 0)
                {
                    DisplayAlert("提醒", "請選擇國家相應GMT時區 :+8:00", "OK");
                    plantCountry_Is_Default = 0;

                    country_picker.TextColor = Color.Red;
                }


            }
            else if ((curCountry_index == 3))
            {//Japan

                // Country index 3 accepts only time zone index 8. Anything else is marked red,
                // with plantCountry_Is_Default set to 0.
                if (curTimeZone_index == 8)
                {//GMT+9:00

                    country_picker.TextColor = Color.Black;

                }
                else if (curTimeZone_index != 8)
                {
                    DisplayAlert("提醒", "請選擇國家相應GMT時區 :+9:00", "OK");

                    plantCountry_Is_Default = 0;
                    country_picker.TextColor = Color.Red;


                }

            }

            //plant type does not fit the selected country and time zone
            if ((curPlantType_index == 1 && (curCountry_index != 3 && curTimeZone_index != 8)
                || (curPlantType_index == 0 && (curCountry_index != 0 && curCountry_index != 1 && curCountry_index != 2) &&
                (curTimeZone_index != 0)
                )))
            {
                // Because && binds tighter than ||, the test above reads: (type 1 and country not
                // 3 and zone not 8) or (type 0 and country not 0, 1 or 2 and zone not 0). For
                // example, type 1 with country 0 and zone 0 is marked red, type 1 with country 3
                // and zone 0 is not, and type 0 with country 3 and zone 8 is marked red.
                plant_pick.TextColor = Color.Red;


                // The red color and a plantType_IsRight of 0 stay until the plant picker changes;
                // its handler sets them back for indices 0 and 1.
                plantType_IsRight = 0;
            }

        }

        void plant_pickerSelectedIndexChanged(object sender, EventArgs e)
        {


            Picker picker = sender as Picker;
            int index = picker.SelectedIndex;

            // The color is reset for every index, but plantType_IsRight and curPlantType_index
            // change only for indices 0 and 1.
            plant_pick.TextColor = Color.Black;

            switch (index)
            {
                case 0:
                    plant_pick.TextColor = Color.Black;
                    plantType_IsRight = 1;
                    curPlantType_index = 0;
                    break;
                case 1:
                    plant_pick.TextColor = Color.Black;
                    plantType_IsRight = 1;
                    curPlantType_index = 1;
                    break;


            }
        }

        void time_zone_pickerSelectedIndexChanged(object sender, EventArgs e)
        {

            Picker picker = sender as Picker;
            int index = picker.SelectedIndex;

            time_zone_picker.TextColor = Color.Black;

            // Only indices 0 and 1 are copied into curTimeZone_index; any other index leaves the
            // previous value.
            switch (index)
            {
                case 0:

                    curTimeZone_index = 0;
                    break;
                case 1:

                    curTimeZone_index = 1;
                    break;



            }
        }

        /// <summary>
        /// Fills a new ModbusData through DataStore with a fixed record for each model index 0 to
        /// 9. Indices 0 to 5 pass Pink, 6 and 7 Green, and 8 and 9 Red; only index 0 sets the
        /// picker text white.
        /// </summary>
        void model_pickerSelectedIndexChanged(object sender, EventArgs e)
        {

            Picker picker = sender as Picker;
            int index = picker.SelectedIndex;


            DC1_H3A_DataStoreClass.ModbusData device_data = new DC1_H3A_DataStoreClass.ModbusData();


            // Any index outside 0 to 9, such as -1 when nothing is selected, stores nothing and
            // leaves curModel_index unchanged.
            switch (index)
            {
                case 0:

                    model_picker.TextColor = Color.White;


                    curModel_index = 0;
                    DataStore(device_data, "1000004439-1_HK+8", "H2.5", "210", "AAAA", "YES", "", Color.Pink, "+8:00", -1, -1, "Lat.28.245 Lon.121.49");

                    break;
                case 1:

                    model_picker.TextColor = Color.Black;
                    curModel_index = 1;

                    DataStore(device_data, "1000004446-1_HK+8", "H2.5", "211", "AAAA", "YES", "", Color.Pink, "+8:00", -1, -1, "Lat.28.245 Lon.121.49");

                    break;
                case 2:

                    model_picker.TextColor = Color.Black;
                    curModel_index = 2;

                    DataStore(device_data, "1000004423-1_HK+8", "H3", "210", "3232", "YES", "", Color.Pink, "+8:00", -1, -1, "Lat.28.245 Lon.121.49");

                    break;
                case 3:

                    model_picker.TextColor = Color.Black;
                    curModel_index = 3;

                    DataStore(device_data, "1000004424-1_HK+8", "H3", "211", "3233", "YES", "", Color.Pink, "+8:00", -1, -1, "Lat.28.245 Lon.121.49");

                    break;
                case 4:

                    model_picker.TextColor = Color.Black;
                    curModel_index = 4;

                    DataStore(device_data, "1000004436-1_HK+8", "H3A", "220", "3232", "YES", "", Color.Pink, "+8:00", -1, -1, "Lat.28.245 Lon.121.49");

                    break;
                case 5:

                    model_picker.TextColor = Color.Black;
                    curModel_index = 5;

                    DataStore(device_data, "1000004437-1_HK+8", "H3A", "221", "3233", "YES", "", Color.Pink, "+8:00", -1, -1, "Lat.28.245 Lon.121.49");

                    break;
                case 6:

                    model_picker.TextColor = Color.Black;
                    curModel_index = 6;

                    DataStore(device_data, "2171300020-1_HK+8", "H4A", "220", "3232", "YES", "", Color.Green, "+8:00", -1, -1, "Lat.28.245 Lon.121.49");

                    break;
                case 7:

                    model_picker.TextColor = Color.Black;
                    curModel_index = 7;

                    DataStore(device_data, "2171300029-1_HK+8", "H4A", "221", "3233", "YES", "", Color.Green, "+8:00", -1, -1, "Lat.28.245 Lon.121.49");

                    break;
                case 8:

                    model_picker.TextColor = Color.Black;
                    curModel_index = 8;

                    DataStore(device_data, "2171300024-1_HK+8", "H5A", "220", "3232", "YES", "", Color.Red, "+8:00", -1, -1, "Lat.28.245 Lon.121.49");

                    break;
                case 9:

                    model_picker.TextColor = Color.Black;
                    curModel_index = 9;

                    DataStore(device_data, "2171300031-1_HK+8", "H5A", "221", "3233", "YES", "", Color.Red, "+8:00", -1, -1, "Lat.28.245 Lon.121.49");

                    break;

            }
        }

        void LocationRadioGroup_CheckedChanged(object sender, int LocationRadioGroup_index)
        {
            // Index 0 (Auto) highlights Btn_Auto in red, hides both entries and clears their text.
            // Index 1 (Manual) swaps the colors and shows the entries, keeping any text already in
            // them.
            switch (LocationRadioGroup_index)
            {
                case 0:
                    //Toggles on Automatic location, toggles off manual location
                    this.LocationRadioGroup_index = 0;

                    Btn_Auto.BackgroundColor = Color.FromRgb(255, 71, 71);
                    Btn_Manual.BackgroundColor = Color.FromRgb(0, 134, 255);

                    longitude.IsVisible = false;
                    // Because of this clearing, a position written into the entries earlier is
                    // erased whenever Auto is selected again.
                    longitude.Text = "";

                    latitude.IsVisible = false;
                    latitude.Text = "";

                    break;
                case 1:
                    //Toggles off Automatic location, toggles on manual location
                    this.LocationRadioGroup_index = 1;

                    Btn_Auto.BackgroundColor = Color.FromRgb(0, 134, 255);
                    Btn_Manual.BackgroundColor = Color.FromRgb(255, 71, 71);

                    longitude.IsVisible = true;
                    latitude.IsVisible = true;

                    break;

            }
        }

        /// <summary>
        /// Sets the same state as case 0 of LocationRadioGroup_CheckedChanged, but from the button
        /// instead of the radio group.
        /// </summary>
        void Btn_AutoClicked(object sender, EventArgs e)
        {
            //Toggles on Automatic location, toggles off manual location
            Btn_Auto.BackgroundColor = Color.FromRgb(255, 71, 71);
            Btn_Manual.BackgroundColor = Color.FromRgb(0, 134, 255);

            longitude.IsVisible = false;
            longitude.Text = "";

            latitude.IsVisible = false;
            latitude.Text = "";

            LocationRadioGroup_index = 0;

        }

        /// <summary>
        /// Sets the same state as case 1 of LocationRadioGroup_CheckedChanged.
        /// </summary>
        void Btn_ManualClicked(object sender, EventArgs e)
        {
            //Toggles off Automatic location, toggles on manual location
            Btn_Auto.BackgroundColor = Color.FromRgb(0, 134, 255);
            Btn_Manual.BackgroundColor = Color.FromRgb(255, 71, 71);


            longitude.IsVisible = true;

            latitude.IsVisible = true;


            LocationRadioGroup_index = 1;
        }

        void Choose_DC1_H3A_Picker_CheckedChanged(object sender, int Choose_DC1_H3A_Picker_index)
        {
            // Index 0 shows the cloud choice and an enabled model picker, and hides Btn_RegPost.
            // Index 1 hides the cloud choice, empties and disables the model picker, and shows
            // Btn_RegPost.
            switch (Choose_DC1_H3A_Picker_index)
            {
                case 0:
                    DisplayAlert("提醒", "User select DC1", "OK");
                    DC1_SelectedIndex = 0;


                    MyDeltaSolar.IsVisible = true;
                    WantToCloudPicker.IsVisible = true;

                    Model_Label.Text = "*Model:";
                    model_picker.IsEnabled = true;
                    model_picker.Title = "Select Device";

                    Btn_RegPost.IsVisible = false;



                    break;
                case 1:
                    DisplayAlert("提醒", "User select H3A", "OK");
                    DC1_H3A_SelectedIndex = 1;


                    MyDeltaSolar.IsVisible = false;
                    WantToCloudPicker.IsVisible = false;

                    Model_Label.Text = "*Modbus Unit Address:";

                    // Items are cleared before SelectedIndex is set to -1, so the disabled picker
                    // holds neither items nor a selection.
                    model_picker.Items.Clear();
                    model_picker.SelectedIndex = -1;


                    model_picker.IsEnabled = false;
                    model_picker.Title = "AAAA/BBBB/CCCC/****";


                    Btn_RegPost.IsVisible = true;


                    break;

            }
        }

        void WantToCloudPicker_CheckedChanged(object sender, int WantToCloudPicker_index)
        {
            // Index 0 shows the shorter question and sets Frame.HeightRequest to 20. Index 1 shows
            // the longer text and leaves the height unchanged. Both show an alert that is not
            // awaited.
            switch (WantToCloudPicker_index)
            {
                case 0:

                    MyDeltaSolar.IsVisible = true;
                    MyDeltaSolar.Text = "Do you want to use MyDeltaSolar Cloud?";

                    DisplayAlert("Debug", "YES", "OK");

                    Frame.HeightRequest = 20;

                    break;
                case 1:

                    MyDeltaSolar.IsVisible = true;
                    MyDeltaSolar.Text = "Do you want to use MyDeltaSolar Cloud? -- Select NO, you still can getting data from\nLOCAL DEVICE or reset WiFi setting";
                    DisplayAlert("Debug", "NO", "OK");

                    break;

            }

        }

        void __InitComponentRuntime()
        {
            // LoadFromXaml must run first, because FindByName looks names up in the tree it
            // builds. Each field is then assigned by its x:Name, and a name absent from the XAML
            // leaves its field null.
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(DC1_RegisterPage));
            register_username = this.FindByName<Label>("register_username");
            gender = this.FindByName<Picker>("gender");
            username = this.FindByName<Entry>("username");
            family_name = this.FindByName<Entry>("family_name");
            register_email = this.FindByName<Label>("register_email");
            reg_email = this.FindByName<Entry>("reg_email");
            register_pw = this.FindByName<Label>("register_pw");
            reg_pw = this.FindByName<Entry>("reg_pw");
            register_pw2 = this.FindByName<Label>("register_pw2");
            reg_pw2 = this.FindByName<Entry>("reg_pw2");
            MyDeltaSolar = this.FindByName<Label>("MyDeltaSolar");
            WantToCloudPicker = this.FindByName<XLabs.Forms.Controls.BindableRadioGroup>("WantToCloudPicker");
            plant_name_label = this.FindByName<Label>("plant_name_label");
            plant_name = this.FindByName<Entry>("plant_name");
            Plant_label = this.FindByName<Label>("Plant_label");
            PlantTypePicker = this.FindByName<Picker>("PlantTypePicker");
            TimeZone_Label = this.FindByName<Label>("TimeZone_Label");
            TimeZone_picker = this.FindByName<Picker>("TimeZone_picker");
            model_label = this.FindByName<Label>("model_label");
            model_picker = this.FindByName<Picker>("model_picker");
            country_label = this.FindByName<Label>("country_label");
            country_picker = this.FindByName<Picker>("country_picker");
            location1 = this.FindByName<Label>("location1");
            LocationRadioGroup = this.FindByName<XLabs.Forms.Controls.BindableRadioGroup>("LocationRadioGroup");
            Btn_Auto = this.FindByName<Button>("Btn_Auto");
            Btn_Manual = this.FindByName<Button>("Btn_Manual");
            lattext = this.FindByName<Label>("lattext");
            latitude = this.FindByName<Entry>("latitude");
            lontext = this.FindByName<Label>("lontext");
            longitude = this.FindByName<Entry>("longitude");
            Frame = this.FindByName<Frame>("Frame");
            select_device = this.FindByName<Label>("select_device");
            Choose_DC1_H3A_Picker = this.FindByName<XLabs.Forms.Controls.BindableRadioGroup>("Choose_DC1_H3A_Picker");
            loading = this.FindByName<ActivityIndicator>("loading");
            loading_text = this.FindByName<Label>("loading_text");
            Btn_RegPost = this.FindByName<Button>("Btn_RegPost");
            Btn_loginPost = this.FindByName<Button>("Btn_loginPost");
        }

        /// <summary>
        /// Awaits Reg_SuccessTest_PostRequest with a fixed address and fixed account values;
        /// nothing typed into the page is used.
        /// </summary>
        private async void Regsignup_Click(object sender, EventArgs e)
        {
			await Reg_SuccessTest_PostRequest("http://solarportal.example/includes/app_check_reg.php", "field_account@portal.example", "<PASSWORD>", "MultiH3A", "3");
        }
	}
}
