using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using XLabs.Forms.Controls;
using Plugin.Connectivity;
using System.Collections.Generic;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;


namespace Modbusbutton3
{
    public partial class DC1_RegisterPage : ContentPage
    {
		#region Check a string for plant name includes special characters

		/// <summary>
		/// Returns false at the first listed substring found and true when none match, so an empty
		/// name passes. Matching is ordinal, so a look-alike character is rejected only if it is
		/// listed itself. A null name throws.
		/// </summary>
		public bool Check_Plant_Name_Special_Character(String Plant_name)
		{
			String[] strArray = new String[] { "&", "'", "\"", "<", ">", "!", "%", "#", "$", "@", "=", "?", "/", "(", ")", "[", "]", "{", "}", ".", "+", "*", ",", ";", "`", "~", "|",
				"₩","¥","£","€","¢","$","§", "′", "‵", "‘", "’", "＂", "…", "、", "‥", "←", "→", "↑", "↓", "↗", "↙", "∥", "︴", "≒", "±", "≡", "≦", "≧", "≠", "÷"
			};

			for (int i = 0; i < strArray.Length; i++)
			{
				if (Plant_name.Contains(strArray[i]))
					return false;
			}

			return true;
		}
		#endregion

		#region Clear username & email_address & serial number and password
		/// <summary>
		/// Clears the Text for username & email_address & serial number and password
		/// </summary>
		public void Btn_RegClearClicked(object sender, EventArgs e)
		{
			username.Text = "";
			reg_email.Text = "";
			reg_pw.Text = "";
			reg_pw2.Text = "";
		}
		#endregion
		#region Create account for no cloud user
		/// <summary>
		/// Posts to the server with the username and the password
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		public async void Btn_loginPostClicked(object sender, EventArgs e)
		{
		

			#region Check if able to access the Serve.
			// IsConnected reports only that a network exists. Reachability of WebURL.URL is
			// checked separately before any field is validated.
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
			#endregion
			#region Check Blank
			if (string.IsNullOrEmpty(username.Text))
			{
				await DisplayAlert(AppResources.Alert_UserName_title, AppResources.Alert_UserName_message, AppResources.ok);
				return;
			}
			// Username length must be 4 to 16 characters inclusive. Passwords below use the same
			// limits.
			if (username.Text.Length < 4 || username.Text.Length > 16)
			{
				await DisplayAlert(AppResources.Alert_UserName_title, AppResources.Alert_UserName_message, AppResources.ok);
				return;
			}
			// -1 means no gender was picked, and gender_string is set only by the gender picker
			// handler.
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
			// The comparison is ordinal and case-sensitive, and it runs only after both fields
			// pass the length checks.
			if (reg_pw.Text != reg_pw2.Text)
			{
				await DisplayAlert(AppResources.Alert_join_1_password_same1, AppResources.Alert_join_1_password_same2, AppResources.ok);
				return ;
			}
			#endregion

			string result;
			Debug.WriteLine(string.Format("Username: {0}.", username.Text));
			Debug.WriteLine(string.Format("Email: {0}, UseCloud: {1}.", reg_email.Text, WantToCloudPicker.SelectedIndex));
			try
			{
				#region webaddress + register address
				String address = "";

				// Only index 1 selects the cloud endpoint. Index 0 and -1 (nothing picked) both
				// use the no-cloud endpoint.
				if (WantToCloudPicker.SelectedIndex == 1)
				{
					address = WebURL.URL + WebURL.reg_page;
				}
				else
				{
					address = WebURL.URL + WebURL.reg_page_NO_Cloud;
					
				}
				#endregion 사이트 주소
				// Connectivity is checked again because the earlier awaits let time pass. A
				// dropped link maps to the same "network fail" path as a failed post.
				if (CrossConnectivity.Current.IsConnected)
				{
					// Cloud registration reads SelectedItem of PlantTypePicker and country_picker.
					// A missing selection throws NullReferenceException, which the outer catch
					// reports as the Check_Server alert.
					if (WantToCloudPicker.SelectedIndex == 1)
						result = await LoginPostRequest(address, gender_string, username.Text, reg_pw.Text, reg_email.Text, reg_pw.Text, "yes", plant_name.Text, PlantTypePicker.SelectedItem.ToString(), country_picker.SelectedItem.ToString(), latitude.Text, longitude.Text);
					else
						result = await Reg_PostRequest_NoCloud(address, gender_string, username.Text, reg_pw.Text, reg_email.Text, reg_pw.Text, "no");
				}
				else
				{
					result = "network fail";
				}

				Debug.WriteLine("Result: " + result);

				// Replies are matched exactly and case-sensitively. Any other text, including an
				// HTTP error page, falls to the final else and shows the network alert.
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
					// Index 0 asks yes/no, and only yes pops this page. Index 1 shows the popup
					// and then pops on a true confirmation.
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
					await DisplayAlert(AppResources.network_error, AppResources.network_try_again, AppResources.ok);
				}
			}
			catch (Exception ex)
			{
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
			Debug.WriteLine("LoginPostRequest between C# and PHP.");
			try
			{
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

				var content = new FormUrlEncodedContent(postData);

				// The HTTP status is not inspected, so an error response body is returned as if it
				// were the server's answer.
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
				return "network fail";
			}
		}
		#endregion
		#region Create account for cloud user
		/// <summary>
		/// for cloud user
		/// Posts to the server with the username and password and save username and password
		/// </summary>
		/// <returns>The login post request.</returns>
		/// <param name="URL">URL.</param>
		/// <param name="username">Username.</param>
		/// <param name="pwd">Password.</param>
		/// <param name="eml">eml.</param>
		async Task<string> Reg_PostRequest(string URL, string gender, string username, string fanm, string eml, string pwd, string usecloud, string pltnm, string invtp, string country, string lat, string lon)
		{
			Debug.WriteLine("Reg_PostRequest between C# and PHP.");
			try
			{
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

				var content = new FormUrlEncodedContent(postData);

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
				return "network fail";
			}
		}
		/// <summary>
		/// for no cloud user
		/// Posts to the server with the username and password and save username and password
		/// </summary>
		/// <returns>The login post request.</returns>
		/// <param name="URL">URL.</param>
		/// <param name="username">Username.</param>
		/// <param name="pwd">Password.</param>
		/// <param name="eml">eml.</param>
		async Task<string> Reg_PostRequest_NoCloud(string URL, string gender, string username, string fanm, string eml, string pwd, string usecloud)
		{
			Debug.WriteLine("Reg_PostRequest between C# and PHP.");
			try
			{
				var webRequest = new HttpClient();
				var postData = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("gender", gender),
					new KeyValuePair<string, string>("username", username),
					new KeyValuePair<string, string>("fnm", fanm),
					new KeyValuePair<string, string>("eml", eml),
					new KeyValuePair<string, string>("pwd", pwd),
					new KeyValuePair<string, string>("usecloud", usecloud),
				};

				var content = new FormUrlEncodedContent(postData);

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
				return "network fail";
			}
		}
		#endregion
		#region Use Cloud Picker

		/// <summary>
		/// Index 1 shows the cloud fields but keeps Btn_Manual hidden until an Auto attempt fails.
		/// Index 0 also hides the model and coordinate fields. Index -1 changes nothing.
		/// </summary>
		public void WantToCloudPicker_CheckedChanged(object sender, EventArgs e)
		{
			if (WantToCloudPicker.SelectedIndex == 1)
			{
				plant_name_label.IsVisible = true;
				plant_name.IsVisible = true;

				location1.IsVisible = true;
				LocationRadioGroup.IsVisible = true;
				Btn_Auto.IsVisible = true;
				Btn_Manual.IsVisible = false;
				

				Plant_label.IsVisible = true;
				PlantTypePicker.IsVisible = true;

				TimeZone_Label.IsVisible = true;
				TimeZone_picker.IsVisible = true;
				country_label.IsVisible = true;
				country_picker.IsVisible = true;
			}
			else if (WantToCloudPicker.SelectedIndex == 0)
			{
				plant_name_label.IsVisible = false;
				plant_name.IsVisible = false;

				location1.IsVisible = false;
				LocationRadioGroup.IsVisible = false;
				Btn_Auto.IsVisible = false;
				Btn_Manual.IsVisible = false;
			
				Plant_label.IsVisible = false;
				PlantTypePicker.IsVisible = false;

				TimeZone_Label.IsVisible = false;
				TimeZone_picker.IsVisible = false;
				model_label.IsVisible = false;
				model_picker.IsVisible = false;
				country_label.IsVisible = false;
				country_picker.IsVisible = false;

				lattext.IsVisible = false;
				latitude.IsVisible = false;
				lontext.IsVisible = false;
				longitude.IsVisible = false;
			}
		}
		#endregion

		#region Model Picker
		void model_pickerSelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Changing the model empties country_picker and enables it, so any earlier country
			// choice is discarded.
			country_picker.Items.Clear();
			country_picker.IsEnabled = true;
        }
		#endregion

		#region Country Picker
		void country_pickerSelectedIndexChanged(object sender, System.EventArgs e)
		{
		}
		#endregion

		#region gender picker
		void gender_pickerSelectedIndexChanged(object sender, System.EventArgs e)
		{
			// SelectedIndex must be 0 or more here. A cleared selection (-1) makes Items[-1]
			// throw.
			gender_string = gender.Items[gender.SelectedIndex];
		}
		#endregion

		#region Location Info
		/// <summary>
		/// Auto writes "0" to both coordinates and hides the entries, so those zeros stay until a
		/// fix is written. Manual clears both fields and shows Btn_Auto again.
		/// </summary>
		public void LocationRadioGroup_CheckedChanged(object sender, EventArgs e)
		{
			if (LocationRadioGroup.SelectedIndex == 0)  //Auto
			{
				latitude.Text = "0";
				longitude.Text = "0";

				Btn_Auto.IsVisible = false;
				Btn_Manual.IsVisible = false;

				lattext.IsVisible = false;
				latitude.IsVisible = false;
				lontext.IsVisible = false;
				longitude.IsVisible = false;
			}
			else if (LocationRadioGroup.SelectedIndex == 1)    //Manual
			{
				Btn_Auto.IsVisible = true;
				Btn_Manual.IsVisible = false;

				latitude.Text = "";
				longitude.Text = "";

			}
		}
		public async void Btn_AutoClicked(object sender, EventArgs e)
		{
			// The 20 s token ends the wait before the 30 s timeout passed to GetPositionAsync can.
			// A cancelled wait throws outside GeolocationException, so it is handled by the outer
			// catch, which removes the popup and falls back to Manual.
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
								// Only iOS and Android assign myPopUp. On other platforms the
								// popup pushed and removed is whatever myPopUp already held.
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
								// Plugin.Geolocator takes DesiredAccuracy in metres.
								locator.DesiredAccuracy = 100;

								// This check repeats the one above because the popup push awaited
								// in between. Failure falls back to Manual.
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

								// The popup is removed before the fields are written and before
								// any alert, so alerts are not covered by it.
								await Navigation.RemovePopupPageAsync(myPopUp);

								// double.ToString uses the current culture, so 37.5 can become
								// "37,5" on some devices. This text is later posted unchanged as
								// lat/lon.
								latitude.Text = res.Latitude.ToString();
								longitude.Text = res.Longitude.ToString();

								// The accepted range is latitude 0.000001 to 90.000001 and
								// longitude -180.000001 to 180.000001. The entries were already
								// filled above, so a rejected fix stays visible in them.
								if (res.Latitude < 0.000001 || res.Latitude > 90.000001 || res.Longitude < -180.000001 || res.Longitude > 180.000001)
								{
									await DisplayAlert(AppResources.Alert_Location_title, AppResources.Alert_Location_message_invalid, AppResources.ok);
									LocationRadioGroup.SelectedIndex = 0;
									//Manual 버튼 추가
									Btn_Manual.IsVisible = true;
									return;
								}



								launchState = ($"Latitude: {res.Latitude}, Longitude: {res.Longitude}");
								Debug.WriteLine(launchState);

								GpsInfo = (launchState);
								// Char plus string concatenates as text. Latitude 37.5 and
								// longitude 127 give "G37.5E127R" followed by the timestamp text.
								// The result only goes to debug output.
								var gpsserialnum = 'G' + res.Latitude.ToString() + 'E' + res.Longitude.ToString() + 'R' + res.Timestamp.ToString();
								GpsInfo += "GPS cur: " + gpsserialnum.ToString();

								Debug.WriteLine("Getting GPS Location:" + GpsInfo);

							}
							catch (GeolocationException ex)
							{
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
							await DisplayAlert(AppResources.alert_title, AppResources.location_alert, AppResources.ok);
							LocationRadioGroup.SelectedIndex = 0;
							//Manual 버튼 추가
							Btn_Manual.IsVisible = true;
						}
					}
					else
					{
						await DisplayAlert(AppResources.alert_title, AppResources.location_alert, AppResources.ok);
						LocationRadioGroup.SelectedIndex = 0;
						//Manual 버튼 추가
						Btn_Manual.IsVisible = true;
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
			}
		}
		/// <summary>
		/// Btn_Manual
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void Btn_ManualClicked(object sender, EventArgs e)
		{
			//Manual
			lattext.IsVisible = true;
			latitude.IsVisible = true;
			lontext.IsVisible = true;
			longitude.IsVisible = true;
		}
		#endregion
		/// <summary>
		/// Btn_forget_passwordClicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void Btn_forget_passwordClicked(object sender, EventArgs e)
		{
			// WebURL.URL is joined directly with the path, and no separator is added.
			Device.OpenUri(new System.Uri(WebURL.URL + "index.php?p=forget"));
		}

		/// <summary>
		/// Runs the same checks, in the same order and with the same 4 to 16 limits, as
		/// Btn_loginPostClicked.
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

		#region cloud check ID & Password Check Valid
		/// <summary>
		/// Registers
		/// </summary>

		/// <param name="ID">ID.</param>
		/// <param name="password">Password.</param>
		async Task<string> Reg_SuccessTest_PostRequest(string URL, string email, string password, string pltnm, string ID)
		{
			Debug.WriteLine("Reg_Success_PostRequest between C# and PHP.");
			try
			{
				var webRequest = new HttpClient();
				var postData = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("eml", email),
					new KeyValuePair<string, string>("pwd", password),
					new KeyValuePair<string, string>("pltnm", pltnm),
					new KeyValuePair<string, string>("serialnum", ID),
				};

				var content = new FormUrlEncodedContent(postData);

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
				return "network fail";
			}

		}

		/// <summary>
		/// Posts only eml and pltnm. Error mapping matches the other requests.
		/// </summary>
		async Task<string> AskPlantID_PostRequest(string URL, string email, string plant_name)
		{
			Debug.WriteLine("Ask Plant ID_PostRequest between C# and PHP.");
			try
			{
				var webRequest = new HttpClient();
				var postData = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("eml", email),
					new KeyValuePair<string, string>("pltnm", plant_name),
				};

				var content = new FormUrlEncodedContent(postData);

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
				return "network fail";
			}
		}


		#endregion

		#region Check Picker for DC1 or H3A
		/// <summary>
		/// Chooses DC1 and H3A Picker.
		/// </summary>
		public async void Choose_DC1_H3A_Picker_CheckedChanged(object sender, EventArgs e)
		{
			Debug.WriteLine("Check DC1 and H3A picker");
			try
			{
				// A null selection returns quietly. Without this guard, SelectedItem.ToString()
				// would throw into the catch and show the server alert.
				if (model_picker.SelectedItem == null)
				{
					Debug.WriteLine("No Item selected");
					return;
				}

				// Items are matched by exact text. Any item other than "DC1.11" or "H3A" only logs
				// and does nothing.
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
						// The inverter type is set before the next page is constructed, so it is
						// already in place when that page runs.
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
				await DisplayAlert(AppResources.alert_title, AppResources.Check_Server, AppResources.ok);
			}
		}
		/// <summary>
		/// DC1인 경우 UI에서 국가선택을 숨기고 SRP데이터도 업로드 한다.
		/// </summary>
		async void Skip_AllCountryPage()
		{
			// lat and lon are separate controls from latitude and longitude, so the "No GPS" text
			// does not reach the posted coordinates.
			lontext.IsVisible = lattext.IsVisible = latitude.IsVisible = longitude.IsVisible = LocationRadioGroup.IsVisible = false;// 화면은 감추고
			lat.Text = String.Format("No GPS");
			lon.Text = String.Format("No GPS");
			
			country_label.IsVisible = country_picker.IsVisible = false;  // 국가정보 Picker만 감춘다
			country_picker.SelectedItem = AppResources.country_list_all_country;     //전체 국가 목록을 입력

			Debug.WriteLine(String.Format("{0} Skip completed", InstantItem.Instance.Invert_Com_Type));
		}
		#endregion

		/// <summary>
		/// Test the sever.
		/// </summary>
		/// <returns>The test inverter.</returns>
		public int test_inverter()   //서버 연결 확인
		{
			try
			{
				Modbus Modbussend = new Modbus();

				Modbussend.RecieveAndCheck(1, 4, 0xC000, 1);
				Modbussend.bytetovalue(Modbussend.recievedata, 1);
				return 0;
			}
			catch
			{
				Modbus Modbussend = new Modbus();
				return 1;
			}

		}

		/// <summary>
		/// With back disabled, this page leaves only through the PopAsync calls after a successful
		/// registration.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			// Always return true because we don't want them to go back.
			return true;
		}


		/// <summary>
		/// A live meter connection short-circuits to false. Otherwise the result is true only when
		/// the inverter type reads DC1: through Mb.Ins when its status is SUCCESS, else through
		/// UsbDeviceHelp when a device is attached.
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
			var myState = await Mb.Ins.GetStatusWithTimeout(1000);

			if ( myState == Mb.State.SUCCESS)
			{
				var myType = await Mb.Ins.GetInverterTypeAsync();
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
			String result;
			try
			{
				var url = "https://api.service.example/1.0/check_password";  //user password

				HttpClient client;

				client = new HttpClient();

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

				var resObj = JsonConvert.DeserializeObject<JsonCheckPwd>(result);

				// Status is read from the JSON body, not the HTTP status. A body of "null"
				// deserializes to null, and the resulting exception becomes (false, "network
				// fail").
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
				result = "network fail";

			}

			return Tuple.Create(false, result);
		}

		/// <summary>
		/// Returns false only from the explicit failure branches. When CrossGeolocator.IsSupported
		/// is false, or an exception reaches the outer catch, control still reaches the final
		/// return true.
		/// </summary>
		async Task<bool> Check_Location_Info()
		{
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

								// The 20 s token from TimeOutPeriod ends the wait before the 30 s
								// timeout does. Cancellation lands in the outer catch, not the
								// GeolocationException handler.
								var res = await locator.GetPositionAsync(TimeSpan.FromSeconds(30), cts.Token, true);

								await Navigation.RemovePopupPageAsync(myPopUp);

								// 0 = Auto , 1 = Manual
								if (LocationRadioGroup.SelectedIndex == 0)//Auto
								{
									latitude.Text = res.Latitude.ToString();
									longitude.Text = res.Longitude.ToString();
								}

								if (res.Latitude < 0.000001 || res.Latitude > 90.000001 || res.Longitude < -180.000001 || res.Longitude > 180.000001)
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
			}
			return true;
		}

        public void OpenAppSettings()
        {
        }
	}
}
