/*
 * Changes the cloud account password and registers with the DC1 device for the register page.
 * change_cloud_password drives an interactive loop. It shows popups, polls shared Global and
 * WiFi_Control_Center flags once per second until the popups clear them, and sends form posts
 * through PostRequest_ChangeCloudPassword, whose reply codes pick the status text shown in
 * Running_UI. Check_Pwd_Validity escapes three characters as %2B, %26 and %25, and
 * change_to_ASCII_pwd turns those codes back into '+', '&' and '%'. PostRequest_Register sends a
 * JSON body to Global.DC1_IP.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
	public partial class DC1_Network_RegisterPage : ContentPage
	{
		/// <summary>
		/// Posts email, pwd_old and pwd_new as a form and returns the reply body whatever its
		/// status code; a timeout after 10 s or any other exception gives "-2", which the caller
		/// treats as a network failure.
		/// </summary>
		public async Task<string> PostRequest_ChangeCloudPassword(string URL, string email, string old_pw, string new_pw)
		{
			try
			{
				var dict = new Dictionary<string, string>();
				dict.Add("email", email);
				dict.Add("pwd_old", old_pw);
				dict.Add("pwd_new", new_pw);
				var req = new FormUrlEncodedContent(dict);
				Task<HttpResponseMessage> httpTask = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) }.PostAsync(URL, req);
				string responseString = await (await httpTask).Content.ReadAsStringAsync();
				return responseString;
			}
			catch
			{
				return "-2";
			}
		}
		/// <summary>
		/// Builds the escaped password and rejects it when the escaped form is longer than 30
		/// characters. A 28-character password with one escaped character grows to 30 and passes;
		/// with two it grows to 32 and fails. If an exception is thrown, such as on a null input,
		/// the raw input is returned as valid.
		/// </summary>
		public async Task<Tuple<bool, string>> Check_Pwd_Validity(string pwd)
		{
			bool OK = true;
			//password characters
			var new_pwd = "";
			try
			{
				//we shall filter the illegal characters
				for (var i = 0; i < pwd.Length; i++)
				{
					//do filtering
					if (Cloud_Invalid_Char.Contains(pwd[i]))
					{
						//special characters and replace
						if (pwd[i] == Cloud_Invalid_Char[0])
						{
							new_pwd += "%2B";
						}
						else if (pwd[i] == Cloud_Invalid_Char[1])
						{
							new_pwd += "%26";
						}
						else
							new_pwd += "%25";
					}
					else
						new_pwd += pwd[i];
				}
				if (new_pwd.Length > 30)
					OK = false;
				else
					OK = true;
			}
			//problem occur!
			catch
			{
				new_pwd = pwd;
				OK = true;
			}
			return Tuple.Create<bool, string>(OK, new_pwd);
		}
		/// <summary>
		/// When the password passes the check, nothing is sent and the method returns true. Only a
		/// failed check starts the prompt-and-post loop; any exception returns false.
		/// </summary>
		public async Task<bool> change_cloud_password()
		{
			try
			{
				var currentPassword = Settings.Cloud_Pw;
				var result_tuple = await Check_Pwd_Validity(pw_Entry.Text);
				var new_pwd = "";
				int tries = 0;
				if (result_tuple.Item1)
				{
					new_pwd = result_tuple.Item2;
				}
				else
				{
					await DisplayAlert("", Lang_Display[35], "OK");
					//reset pwd
					Global.Is_Changing_Cloud_Password = true;
					//where
					Global.Which_Device_Is_Changing_Cloud_Password = "DC1";
					// The loop repeats until a post answers "0". After 100 tries with no success,
					// the flag is still true, so the user is asked for a password again.
					while (Global.Is_Changing_Cloud_Password)
					{
						//typing
						await Navigation.PushPopupAsync(new WiFi_Password_Input(), true);
						// Polls once per second until the input popup clears the typing flag.
						while (Global.Is_Typing_New_Cloud_Password)
						{
							await Task.Delay(TimeSpan.FromSeconds(1));
						}
						Running_UI.Is_Running_Text = Lang_Display[34];
						await Navigation.PushPopupAsync(new Running_UI(), true);
						Global.Is_Changing_Cloud_Password = false;
						if (Global.Enter_From_Registeration)
						{
							// The flag is held true only while the router connection runs.
							Global.RequestNetwork_Is_Working = true;
							var WiFi_Temp = new WiFi_Control_Center();
							await WiFi_Temp.Connect_To_Router();
							Global.RequestNetwork_Is_Working = false;
						}

						// Keeps showing the Wi-Fi picker (scan target 4) until Check_Network
						// returns 0.
						while (await Check_Network() != 0)
						{
							//connect to wifi
							WiFi_Control_Center.Scan_Target = 4;
							await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
							while (WiFi_Control_Center.Is_Selecting_Device)
							{
								await Task.Delay(TimeSpan.FromSeconds(1));
							}
						}

						//change password
						Global.Is_Changing_Cloud_Password = true;
						Running_UI.Is_Running_Text = Lang_Display[34];
						for (int i = 0; i < 100; i++)
						{
							// The old password sent is the raw entry text, not the escaped value,
							// and the new one comes from Global.Cloud_New_Password.
							var cloud_result_string = await PostRequest_ChangeCloudPassword("https://solarcloud.example/includes/app_change_pwd.php", email_Entry.Text, pw_Entry.Text, Global.Cloud_New_Password);
							tries++;
							// A network failure reopens the Wi-Fi picker and retries at once,
							// without the 5 s wait.
							if (cloud_result_string == "-2")
							{
								//connect to wifi
								WiFi_Control_Center.Scan_Target = 4;
								await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
								while (WiFi_Control_Center.Is_Selecting_Device)
								{
									await Task.Delay(TimeSpan.FromSeconds(1));
								}
								Running_UI.Is_Running_Text = Lang_Display[34];
								continue;
							}
							else if (cloud_result_string == "0")
							{
								// On success the new password is stored in Settings, Global and
								// both entry fields before the popup closes; the break leaves the
								// retry loop, and the cleared flag ends the outer loop.
								Running_UI.Is_Running_Text = Lang_Display[28];
								Settings.Cloud_Pw = Global.Cloud_New_Password;
								Global.cloud_pw = Global.Cloud_New_Password;
								Settings.Remember_Password = Global.Cloud_New_Password;
								pw_Entry.Text = Global.Cloud_New_Password;
								confirmpw_Entry.Text = Global.Cloud_New_Password;
								//change_pwd
								Global.Is_Changing_Cloud_Password = false;
								//close pop up
								if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count != 0)
								{
									await PopupNavigation.PopAsync(false);
								}
								break;
							}
							else if (cloud_result_string == "1")
								Running_UI.Is_Running_Text = Lang_Display[29];
							else if (cloud_result_string == "2")
								Running_UI.Is_Running_Text = Lang_Display[30];
							else if (cloud_result_string == "3")
								Running_UI.Is_Running_Text = Lang_Display[31];
							else if (cloud_result_string == "4")
								Running_UI.Is_Running_Text = Lang_Display[32];
							else if (cloud_result_string == "5")
								Running_UI.Is_Running_Text = Lang_Display[33];
							// Codes "1" to "5" keep their message on screen for 5 s before the
							// popup is closed and the post is retried.
							for (int j = 0; j < 5; j++)
							{
								await Task.Delay(TimeSpan.FromSeconds(1));
							}
							if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count != 0)
							{
								await PopupNavigation.PopAsync(false);
							}
						}
					}
					// Cleared only on the failed-check path, after the loop ends.
					Global.Which_Device_Is_Changing_Cloud_Password = "";
				}
				return true;
			}
			catch
			{
				return false;
			}

		}
		//2021-07-21 for doing cloud registration
		public async Task<RES_Info> PostRequest_Register(string email, string pw , string plant_name, string country, string time_zone)
		{
			try
			{
				var regsiter_req = new register_req
				{
					email = email,
					pw = pw,
					plant_name = plant_name,
					country = country,
					time_zone = time_zone
				};
				// Serializes the five fields to JSON; a non-success status or any exception
				// returns no_res instead of a parsed RES_Info.
				var send_str = await Task.Run(() => JsonConvert.SerializeObject(regsiter_req));
				
				HttpContent contentPost = new StringContent((send_str), Encoding.UTF8, "application/json");
				Task<HttpResponseMessage> httpTask = new HttpClient() { Timeout = TimeSpan.FromSeconds(5) }.PostAsync(Global.DC1_IP, contentPost);
				var resp = await httpTask;
				if (resp.IsSuccessStatusCode)
				{
					string responseString = await resp.Content.ReadAsStringAsync();
					return JsonConvert.DeserializeObject<RES_Info>(resp.Content.ReadAsStringAsync().Result);
				}
				else
				{
					return no_res;
				}

			}
			catch(Exception e)
			{
				
				return no_res;
			}

			
		}

		/// <summary>
		/// Being async void, this method's errors cannot reach the caller, so they are caught here
		/// and shown in an alert.
		/// </summary>
		public async void go_to_newDC1()
		{
			//pop up with this new page
			try
			{
				await Navigation.PushAsync(new DC1_Network_ScanPage());
			}
			catch(Exception e)
			{
				await DisplayAlert(" ", $"{e.ToString()}", "ok");
			}
		}

		/// <summary>
		/// Reads a three-character window at each position and skips past a matched code. For
		/// example, "a%2Bb" matches at index 1, appends '+', moves to index 4 and gives "a+b". The
		/// last two characters never start a match and are copied as they are.
		/// </summary>
		public async Task<string> change_to_ASCII_pwd(string dc1_pwd)
		{
			try
			{
				var new_pwd = "";
				try
				{
					for (int i = 0; i < dc1_pwd.Length; i++)
					{
						if (i + 3 <= dc1_pwd.Length)
						{
							if (dc1_pwd.Substring(i, 3) == "%2B")
							{
								new_pwd += '+';
								i = i + 2;
							}
							else if (dc1_pwd.Substring(i, 3) == "%26")
							{
								new_pwd += '&';
								i = i + 2;
							}
							else if (dc1_pwd.Substring(i, 3) == "%25")
							{
								new_pwd += '%';
								i = i + 2;
							}
							else
							{
								new_pwd += dc1_pwd[i];
							}
						}
						else
						{
							new_pwd += dc1_pwd[i];
						}
					}
				}
				catch
				{
					new_pwd = dc1_pwd;
				}
				return new_pwd;
			}
			catch
			{
				return dc1_pwd;
			}
		}
	}
}
