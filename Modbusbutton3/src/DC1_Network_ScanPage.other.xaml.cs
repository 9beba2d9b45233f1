// Members moved here unchanged from DC1_Network_ScanPage.xaml.cs and DC1_Network_ScanPage.Checks.xaml.cs;
// this file stays out of the build. They belong to another page of the same name: the old flow
// that talks to the collector in form frames (_conn_set_=1 apnam=/appwd=, "scan_request") and reads
// reply fields RES_Info.Mode/ERR/print, RES_list_str.router_count/ERR and RES_list_str_2.RES that
// this app's replies don't have; a cloud check through DC1_Conn, Cloud_Status, BIN_Status,
// FunctionTable.All_Email/StatusPostRequest and Global.Cloud_Status/DC1_Cloud_IP/BIN_getPHP, all
// defined nowhere; a login-list sync through CLOUD_DC1_DATA_CLASS, StringPlus, wifi_S_Plus and
// PLC_Device (defined nowhere); and the copies of members built from the other pieces.
using ModernHttpClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Modbusbutton3
{
	public partial class DC1_Network_ScanPage : ContentPage
	{


        #region Scan
        /// <summary>
        /// Sends request as the whole form-encoded POST body to URL and returns the parsed router
        /// list. When the field list_str already holds a list, that list is returned without
        /// reading the reply. Otherwise the body is parsed as RES_list_str. If that fails, the body
        /// is read as DC1_Errors and its ERR is shown in an alert. Any exception ends in the empty
        /// RES_list_str created at the start.
        /// </summary>
        async Task<RES_list_str> PostRequest_Scan(String URL, String request)
        {
			RES_list_str RR = new RES_list_str();
			RES_list_str_2 RP = new RES_list_str_2();
            String content = "";
            String CS = request;
            content += CS;
            try
            {
                using (HttpClient httpClient = new HttpClient(new NativeMessageHandler()))
                using (var request2 = new HttpRequestMessage(new HttpMethod("POST"), URL))
                {
                    request2.Content = new StringContent(content);

                    request2.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");

                    var response2 = await httpClient.SendAsync(request2);

                    // This check comes after the POST has been sent, so the collector still
                    // receives the scan request even when the cached list is returned.
                    if (list_str != null)
                    {
                        return list_str;
                    }
                    else
                    {
                        String result = "";
                        try
                        {
                            HttpContent httpContent = response2.Content;
                            result = await httpContent.ReadAsStringAsync();
                            try
                            {
                                // RR is replaced only when the body parses. Every failure path
                                // returns the empty list created above.
                                RR = JsonConvert.DeserializeObject<RES_list_str>(result);
                            }
                            catch
                            {
                                // After this alert the exception goes to the enclosing catch
                                // below, which reads the body as DC1_Errors again and repeats the
                                // alert.
                                DC1_Errors Error_message = JsonConvert.DeserializeObject<DC1_Errors>(result);
                                await DisplayAlert("Request can not be finished.", Error_message.ERR.ToString(), "Send");
                                list_str.ssid[list_str.router_count - 1] = "";
                                throw;
                            }
                        }
                        catch
                        {
                            DC1_Errors Error_message = JsonConvert.DeserializeObject<DC1_Errors>(result);
                            await DisplayAlert("Request can not be finished.", Error_message.ERR.ToString(), "Send");
                        }
                    }


                }
            }
            catch
            {
                return RR;
            }
            return RR;
        }
        /// <summary>
        /// Sends the router name and password to the collector in three frames and returns its
        /// RES_Info reply. For connect_to "Home" and pw "abc" the body is
        /// "_conn_set_=1\r\n|apnam=Home\r\n\r\n_conn_set_=2\r\n|appwd=abc\r\n\r\n_conn_set_=3\r\n|apply=1\r\n\r\n".
        /// A null result means the reply could not be used. TapConnect retries on null, and
        /// test_inverter stores the result in no_res.
        /// </summary>
        async Task<RES_Info> PostRequest_Connect(String URL, string connect_to, string pw)
		{
			RES_Info res = new RES_Info();
			String content = "";
			String CS = "_conn_set_=1\r\n|";
			CS += "apnam=" + connect_to;
			CS += "\r\n\r\n";
			CS += "_conn_set_=2\r\n|";
			CS += "appwd=" + pw;
			CS += "\r\n\r\n";
			CS += "_conn_set_=3\r\n|";
			CS += "apply=1";
			CS += "\r\n\r\n";
			content += CS;
			int response = -1;
			try
			{
				using (HttpClient httpClient = new HttpClient(new NativeMessageHandler()))
				using (var request = new HttpRequestMessage(new HttpMethod("POST"), URL))
				{
					request.Content = new StringContent(content);

					request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
					var response2 = await httpClient.SendAsync(request);
					HttpContent httpContent = response2.Content;
					String result;
					// The status is read before the body so that the fallback in the catch below
					// can choose by status code.
					response = (int)(response2.StatusCode);
					try
					{
						result = await httpContent.ReadAsStringAsync();
						try
						{
							res = JsonConvert.DeserializeObject<RES_Info>(result);
						}
						catch
						{
							try
							{
								DC1_Errors Error_message = JsonConvert.DeserializeObject<DC1_Errors>(result);
							}
							catch
							{

							}
							// A body that is not RES_Info JSON yields null, whether or not it
							// parses as DC1_Errors.
							return null;
						}
						res.print();
					}
					catch
					{
						result = await httpContent.ReadAsStringAsync();
						// This is the fallback when reading or printing fails. A non-200 reply
						// that contains a brace is parsed again, a non-200 reply without one gives
						// null, and a 200 reply takes the RES_Info held by DC1_conn.APP.
						if ((result.Contains("{") == true) & (response != 200))
						{
							res = JsonConvert.DeserializeObject<RES_Info>(result);
							res.print();
						}
						else if (response != 200)
						{
							return null;
						}
						else
						{
							res = (DC1_conn.APP.GetRESInfo());
							res.print();
						}
					}
				}
				return res;
			}
			catch
			{
				// Any exception before the body is handled returns the RES_Info created at the
				// start, not null.
				return res;
			}
		}
        #endregion Scan

		/// <summary>
		/// Runs each time the page is shown. Exceptions are swallowed so the page still appears.
		/// </summary>
		protected async override void OnAppearing()
		{
			base.OnAppearing();
			try
			{
				
				//Screen Width
				if (Device.RuntimePlatform == "iOS")
				{
					//iphone5
					ScreenWidth = Convert.ToInt32(Application.Current.Resources["ScreenWidth"]);
					// Widths below 649 switch the tab icon to the smaller image. Other widths keep
					// the current icon.
					if (ScreenWidth < 649)
					{
						Icon = "Network_Scan_Router_EN_5.png";
					}
				}
				//Ask Cloud First
				if (Global.Cloud_Status != 3 && Global.Ask_Start_Register == false)
				{
					// The flag is set before the await, so the cloud prompt is not offered again
					// while the flag stays true, even if the page reappears.
					Global.Ask_Start_Register = true;
					// Get_Info runs only when Auto_Start_Register returns true. It returns true
					// unless it throws, whether or not the user accepted registration.
					bool Accept_Register = await Auto_Start_Register();
					if (Accept_Register == true)
					{
						Get_Info();
					}
				}
				else
				{
					Get_Info();
				}
			}
			catch
			{

			}
		}
		/// <summary>
		/// Scans, fills the router picker and returns true when the collector's reply names a
		/// router in ERR. Entries are appended to WiFi_Router_List, which is not cleared here.
		/// </summary>
		async Task<bool> Auto_Fill_SSID()
		{
			try
			{
				loading.IsRunning = true;
				loading.IsVisible = true;
				loading_text.IsVisible = true;
				// The result replaces list_str, which PostRequest_Scan then hands back unchanged
				// on later calls while it is non-null.
				list_str = await PostRequest_Scan(URL, "scan_request");
				loading.IsRunning = false;
				loading.IsVisible = false;
				loading_text.IsVisible = false;
				// Reads router_count entries from ssid, so ssid must hold at least that many.
				for (int i = 0; i < list_str.router_count; i++)
				{
					WiFi_Router_List.Add(list_str.ssid[i]);
				}
				//Index out of arange
				if (list_str.ERR != -1)
				{
					// An ERR that points at an empty slot counts as no error. For ERR 2 with
					// ssid[2] == "", ERR becomes -1 and the list is shown.
					if (list_str.ssid[list_str.ERR] == "")
						list_str.ERR = -1;
				}
				// ERR indexes both ssid and Error_Code_Router. The value is true only when the
				// slot holds a real name; null, empty and the text "null" all count as no error.
				// For ERR 1 with ssid[1] == "Office", the alert shows Error_Code_Router[1] and the
				// picker is emptied.
				bool Error_Router_List = (list_str.ERR != -1) && (list_str.ssid[list_str.ERR] != "" && (list_str.ssid[list_str.ERR] != null) && (list_str.ssid[list_str.ERR] != "null"));
				if (Error_Router_List)
				{
					await DisplayAlert("Register process", @Error_Code_Router[list_str.ERR], "OK");
					ansPicker.ItemsSource = null;
				}
				else
				{
					ansPicker.ItemsSource = WiFi_Router_List;
					// The first scanned router is preselected.
					ansPicker.SelectedItem = list_str.ssid[0];

					ansPicker.NumColumns = 1;
				}
				return Error_Router_List;
			}
			catch
			{
				// Any failure, including a reply with no ssid array, reports no router error.
				return false;
			}
		}
		void TapScan(object sender, EventArgs args)
		{
			Activate_Tapped_Scan();
		}
		/// <summary>
		/// Is_Tapped_Scan keeps a second tap from starting another scan while one is awaiting the
		/// collector. It is cleared once this method's own steps are done.
		/// </summary>
		async void Activate_Tapped_Scan()
		{
			if (Is_Tapped_Scan == false)
			{
				Is_Tapped_Scan = true;
				loading.IsRunning = true;
				loading.IsVisible = true;
				loading_text.IsVisible = true;
				// Unlike Auto_Fill_SSID, this keeps the result in no_res_str, the field that
				// test_inverter also checks.
				no_res_str = await PostRequest_Scan(URL, "scan_request");
				loading.IsRunning = false;
				loading.IsVisible = false;
				loading_text.IsVisible = false;
				if (no_res_str != null)
				{
					// Entries are appended to whatever WiFi_Router_List already holds, and nothing
					// is preselected.
					for (int i = 0; i < no_res_str.router_count; i++)
					{
						WiFi_Router_List.Add(no_res_str.ssid[i]);
					}
					ansPicker.ItemsSource = WiFi_Router_List;
					ansPicker.SelectedItem = null;
					ansPicker.NumColumns = 1;
				}
				else
				{
					loading.IsRunning = true;
					loading.IsVisible = true;
					loading_text.IsVisible = true;
					// This call is not awaited. Is_Tapped_Scan is cleared right after, while
					// test_internet keeps retrying and hides the spinner in its finally block.
					test_internet();
				}
				Is_Tapped_Scan = false;
			}
		}
		/// <summary>
		/// Retries the scan until no_res_str is set, showing an alert before each attempt. It then
		/// rebuilds the picker from the result and returns 1.
		/// </summary>
		public async Task<int> test_internet()
		{
			try
			{
				// Chooses the alert text. It starts at 1 and becomes 3 only when a rescan throws
				// and no earlier list is found. 2 is not assigned in this method.
				int Condition = 1;
				while (no_res_str == null)
				{
					if (Condition == 1)
						await DisplayAlert("Select router for internet connection", "Error :Cannot find any WiFi routers.", "OK");
					else if (Condition == 2)
						await DisplayAlert("Select router for internet connection", "This serial number is already registered.", "OK");
					else
						await DisplayAlert("Select router for internet connection", "DC1 Error.Cannot scan.", "OK");
					// Tested again because the awaited alert gives a new tap time to set
					// no_res_str.
					if (no_res_str == null)
					{
						try
						{
							loading.IsRunning = true;
							loading.IsVisible = true;
							loading_text.IsVisible = true;
							no_res_str = await PostRequest_Scan(URL, "scan_request");
						}
						catch
						{
							DisplayAlert("Request timeout", "Please check your internet connection", "OK");
							try
							{
								// After a failed rescan, the list from the last scan kept in
								// list_str is used, which can end the loop.
								no_res_str = (list_str);
							}
							catch
							{
								try
								{
									no_res_str_2 = (list_str_2);
								}
								catch { }
							}
							if (no_res_str == null)
							{
								Condition = 3;
							}
						}
					}
				}
			}
			catch
			{
				// On an unexpected exception a fresh tapped scan is started without awaiting it.
				Activate_Tapped_Scan();
			}
			finally
			{
				loading.IsRunning = false;
				loading.IsVisible = false;
				loading_text.IsVisible = false;
			}
			// The list is cleared first here, so the picker shows only the last result.
			WiFi_Router_List.Clear();
			for (int i = 0; i < no_res_str.router_count; i++)
			{
				WiFi_Router_List.Add(no_res_str.ssid[i]);
			}
			// Setting null before assigning the same list again makes the picker take the new
			// contents, since assigning an equal reference raises no change.
			ansPicker.ItemsSource = null;
			ansPicker.ItemsSource = WiFi_Router_List;
			ansPicker.SelectedItem = null;
			ansPicker.NumColumns = 1;
			return 1;
		}
		/// <summary>
		/// Posts the registration state action to the cloud status page; callers pass 1 while
		/// registering and 0 after. It waits for the reply on the calling thread. When the request
		/// or its reading fails, DC1_Conn.Status takes the no-response status with its Action set
		/// to action.
		/// </summary>
		void Update_DC1_Register_Status(int action)
		{
			try
			{
				Cloud_Register_Status Temp;
				String URL, content, result, sn;
				URL = @"https://solar-portal.example/main_page/php/DC1_Check_Register_Status_action.php";
				content = "sn=" + DC1_Conn.sn;
				result = "ok";
				sn = DC1_Conn.sn;
				try
				{
					using (HttpClient httpClient = new HttpClient(new NativeMessageHandler()))
					{
						httpClient.MaxResponseContentBufferSize = 10000000;
						httpClient.DefaultRequestHeaders.UserAgent.ParseAdd(DateTime.UtcNow.ToString());
						using (var request = new HttpRequestMessage(HttpMethod.Post, URL))
						{
							String Content_Str = JsonConvert.SerializeObject(new Cloud_Register_Status { Action = action });
							HttpContent content_ = new StringContent(Content_Str, System.Text.Encoding.UTF8, "text/html");
							request.Content = content_;
							// GetResult blocks the caller until the reply is read, so both callers
							// wait here before their delay starts.
							var response = httpClient.PostAsync(URL, request.Content).ConfigureAwait(false);
							HttpContent http = response.GetAwaiter().GetResult().Content;
							result = http.ReadAsStringAsync().GetAwaiter().GetResult();
							try
							{
								Temp = JsonConvert.DeserializeObject<Cloud_Register_Status>(result);
							}
							catch
							{
							}
						}

					}
				}
				catch
				{
					// Reached when the request or its reading throws. A reply that only fails to
					// parse leaves DC1_Conn.Status unchanged.
					Cloud_Register_Status Temp_Action = Cloud_Register_Status_No_resp;
					Temp_Action.Action = action;
					DC1_Conn.Status = Temp_Action;
				}
			}
			catch
			{
				Cloud_Register_Status Temp_Action = Cloud_Register_Status_No_resp;
				Temp_Action.Action = action;
				DC1_Conn.Status = Temp_Action;
			}
		}
		/// <summary>
		/// Offers cloud registration when the cloud info has Auto_Register set to 1. Accepting
		/// marks the status as registering, waits Global.Register_Delay_Time, polls the sensor
		/// status, runs the success test and marks the status idle. Declining only waits the same
		/// delay. Every path without an exception returns true.
		/// </summary>
		async Task<bool> Auto_Start_Register()
		{
			try
			{
				no_CheckCloudInfo_RES = await PostRequest_CheckCloudInfo();
				if (no_CheckCloudInfo_RES.Auto_Register == 1)
				{
					String Table_Id = "";
					// The page fields are filled before the prompt, so they stay set even if the
					// user declines. TapConnect later checks DC1_Email against the cloud list.
					DC1_Email = no_CheckCloudInfo_RES.Email;
					DC1_Password = no_CheckCloudInfo_RES.Password;
					DC1_PlantName = no_CheckCloudInfo_RES.PlantName;
					bool answer = await DisplayAlert(Lang_Display[8], "", Lang_Display[11], Lang_Display[12]);
					if (answer == true)
					{
						loading2.IsVisible = true;
						loading2.IsRunning = true;
						loading2_text.IsVisible = true;
						Update_DC1_Register_Status(1);
						await Task.Delay(Global.Register_Delay_Time);
						Cloud_Status sensor_res = await FunctionTable.StatusPostRequest();
						String result = await Reg_SuccessTest_PostRequest(Table_Id, DC1_Email, DC1_Password, DC1_PlantName, no_CheckCloudInfo_RES.sn);
						Update_DC1_Register_Status(0);
					}
					else
					{
						await Task.Delay(Global.Register_Delay_Time);
					}
				}
				return true;
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Handles the connect button. It decides whether the cloud step applies, waits for
		/// test_inverter, sends the router settings with retries and asks for confirmation. It then
		/// shows either the Wi-Fi success text or the cloud registration result. On any exception
		/// it hides the spinner and offers to run the whole handler again.
		/// </summary>
		async void TapConnect(object sender, EventArgs args)
		{
			try
			{
				bool ok;
				// The cloud email list is fetched only while it is empty and is then kept in
				// FunctionTable.All_Email for later taps.
				if (FunctionTable.All_Email.Count == 0)
				{
					FunctionTable.Cloud_Login_Data login = await FunctionTable.PostRequest_GetUserEmail();
					FunctionTable.CreateEmail_Table(login.email.Length);
					FunctionTable.All_Email = login;
				}
				// The cloud path needs a selected router, a password, a 12-character sn and
				// DC1_Email (trimmed and lower-cased) in the email list. The | operator evaluates
				// every part, so DC1_Email is read even when the picker is empty.
				if ((ansPicker.SelectedItem == null) | (connectpw.Text == null) | ((sn.Length != 12) | (FunctionTable.All_Email.email.Contains(DC1_Email.Trim().ToLower()) == false)))
				{
					Is_Use_Cloud = false;
					// A missing router or password stops with an alert. Otherwise the Wi-Fi-only
					// path continues with ok set to true.
					if ((ansPicker.SelectedItem == null) | (connectpw.Text == null))
					{
						await DisplayAlert(Lang_Display[7], "", "OK");
						ok = false;
					}
					else
						ok = true;
				}
				else
				{
					Is_Use_Cloud = true;
					bool answer = await DisplayAlert(Lang_Display[8], "", Lang_Display[11], Lang_Display[12]);
					// Declining the cloud prompt leaves ok false, so no settings are sent at all.
					ok = answer;
					if (answer == false)
					{
						Is_Use_Cloud = false;
					}
				}
				if (ok == true)
				{
					loading2.IsVisible = true;
					loading2.IsRunning = true;
					loading2_text.IsVisible = true;
					// Awaited first, so the router settings are sent only after test_inverter has
					// finished.
					int Internet_Result = await test_inverter();
					RES_Info res = await PostRequest_Connect(URL, (string)ansPicker.SelectedItem, connectpw.Text);
					var ans = false;
					if (res == null)
					{
						// Makes up to ten more attempts, three seconds apart. A null reply or any
						// Mode other than 2 keeps retrying, and Mode 2 stops early. After ten
						// misses, res can still be null.
						for (int circle = 0; circle < 10; circle++)
						{
							await Task.Delay(3000);
							res = await PostRequest_Connect(URL, (string)ansPicker.SelectedItem, connectpw.Text);
							if (res == null)
								continue;
							else if (res.Mode == 2)
								break;
						}
					}
					try
					{
						// The catch below runs only if this alert throws. It offers a retry that
						// re-enters the handler without awaiting it.
						ans = await DisplayAlert(Lang_Display[0], "", "OK", "Cancel");
					}
					catch
					{
						loading2.IsRunning = false;
						loading2.IsVisible = false;
						loading2_text.IsVisible = false;
						ans = await DisplayAlert(Lang_Display[9], Lang_Display[10] + (string)ansPicker.SelectedItem + "?", Lang_Display[11], Lang_Display[12]);
						if (ans == true)
							TapConnect(sender, args);
					}
					loading2.IsVisible = false;
					loading2.IsRunning = false;
					loading2_text.IsVisible = false;
					if (ans == true)
					{
						String result;
						// If every attempt returned null, reading ERR throws and the outer catch
						// offers a retry.
						int ERR_IDX = res.ERR;
						if ((ERR_IDX >= 0) & (ERR_IDX < Error_Code_Router.Length))
							result = Error_Code_Router[ERR_IDX];
						// The cloud step runs only when the user accepted it above.
						if (Is_Use_Cloud == false)
						{
							result = "WI-FI Setting Success.";
						}
						//CheckCloud
						else
						{
							loading2.IsVisible = true;
							loading2.IsRunning = true;
							loading2_text.IsVisible = true;
							String Table_Id = "";
							Update_DC1_Register_Status(1);
							await Task.Delay(Global.Register_Delay_Time);
							Cloud_Status sensor_res = await FunctionTable.StatusPostRequest();
							// The success test's text replaces any router error text picked above.
							result = await Reg_SuccessTest_PostRequest(Table_Id, DC1_Email, DC1_Password, DC1_PlantName, sn);
							Update_DC1_Register_Status(0);
						}
						// Reset so that the next tap decides the cloud path afresh.
						Is_Use_Cloud = false;
						await DisplayAlert(Lang_Display[1], result, "OK");
					}
				}
				loading2.IsRunning = false;
				loading2.IsVisible = false;
				loading2_text.IsVisible = false;
			}
			catch
			{
				loading2.IsRunning = false;
				loading2.IsVisible = false;
				loading2_text.IsVisible = false;
				// A retry calls the handler again with the same arguments, without awaiting it.
				if (await DisplayAlert(Lang_Display[9], Lang_Display[10] + (string)ansPicker.SelectedItem + "?", Lang_Display[11], Lang_Display[12]))
					TapConnect(sender, args);
			}
		}
		/// <summary>
		/// Waits until the stored connect reply no_res reports Mode 0, showing an alert for each
		/// state and resending the settings every two seconds. It returns 0 when Mode is 0 or the
		/// user accepts the router error, and 3 when the user declines it. It returns -1 when
		/// anything throws, for example after a resend returns null.
		/// </summary>
		public async Task<int> test_inverter()
		{
			try
			{
				Is_Running_Register = true;
				int Condition = 1;
				// The | operator reads no_res.Mode even when no_res_str is null, so a null no_res
				// throws into the catch that returns -1.
				while ((no_res_str == null) | (no_res.Mode != 0))
				{
					//Restart
					if (no_res.Mode == 2)
						Condition = 4;
					//Searching
					else if (no_res.Mode == 3)
						Condition = 5;
					// Condition keeps its last value. After a restart, a later Mode 1 or 0 still
					// shows the restart alert first.
					switch (Condition)
					{
						case 1:
							await DisplayAlert(Lang_Display[0], "Error :Cannot find any WiFi routers.", "OK");
							break;
						case 2:
							await DisplayAlert(Lang_Display[0], "Router Signal is Weak", "OK");
							break;
						case 3:
							await DisplayAlert("Request timeout", "Please check your internet connection", "OK");
							break;
						case 4:
							await DisplayAlert(Lang_Output[2], Lang_Output[10], "OK");
							break;
						case 5:
							await DisplayAlert(Lang_Output[8], Lang_Output[9], "OK");
							break;
					}
					// Mode 1 carries an index into Error_Code_Router. The user either stops, which
					// returns 3, or leaves the loop, which returns 0.
					if (no_res.Mode == 1)
					{
						bool answer3 = await DisplayAlert(Lang_Display[0], Error_Code_Router[no_res.ERR], Lang_Display[11], Lang_Display[12]);
						if (answer3 == false)
						{
							return 3;
						}
						else if (answer3 == true)
						{
							break;
						}
						else
						{
							break;
						}
					}
					// Mode 0 ends the wait even when no_res_str is still null.
					if (no_res.Mode == 0)
						return 0;

					if ((no_res_str == null) | (no_res.Mode != 0))
					{
						await DisplayAlert(Lang_Display[0], "Default connection failed. Please check the connection with router.", "OK");
						await Task.Delay(2000);
						// The new reply replaces no_res. A null reply makes the next loop check
						// throw.
						no_res = await PostRequest_Connect(URL, (string)ansPicker.SelectedItem, connectpw.Text);
					}
				}
				return 0;
			}
			catch
			{
				return -1;
			}
			finally
			{
				// Hides the scan spinner, not the loading2 spinner used by TapConnect, and clears
				// Is_Running_Register on every exit.
				loading.IsRunning = false;
				loading.IsVisible = false;
				loading_text.IsVisible = false;
				Is_Running_Register = false;
			}
		}
		/// <summary>
		/// Posts email and sn to the cloud Find/columns route at Global.DC1_Cloud_IP and expects an
		/// array of Cloud_Status. The returned text is the success message, "false", or the cloud
		/// error text from the fallback.
		/// </summary>
		async Task<String> Reg_SuccessTest_PostRequest(String URL, String email, String password, String pltnm, String sn)
		{
			var result = "Register successful.";
			String URL2 = @Global.DC1_Cloud_IP + @"1/" + "Find/columns";
			String content = "email=" + email + "&sn=" + sn;
			String result2 = "nodata";
			int response = -1;
			using (var httpClient = new HttpClient())
			{
				try
				{
					using (var request = new HttpRequestMessage(new HttpMethod("POST"), URL2))
					{
						request.Content = new StringContent(content);
						request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");

						using (HttpResponseMessage httpResponse = await httpClient.SendAsync(request))
						{
							response = (int)httpResponse.StatusCode;
							response.ToString();
							result2 = await httpResponse.Content.ReadAsStringAsync();
							Cloud_Status[] sensor_sel = JsonConvert.DeserializeObject<Cloud_Status[]>(result2);
							try
							{
								// Success requires the second element's svr to equal the expected
								// cloud host; any other value gives "false". A shorter or null
								// array throws into the fallback below.
								if (sensor_sel[1].svr == "cloud.solar-portal.example")
								{
									result = "Register successful.";
								}
								else
								{
									result = "false";
								}
							}
							catch
							{
								// In the fallback, the bin page is asked about this sn.
								// Global.Has_BIN_Result_1 records whether its reply had bin_result
								// "1".
								var URL4 = @Global.BIN_getPHP;
								String COUNT_RETURN = "0";
								try
								{
									using (var httpClient4 = new HttpClient(new NativeMessageHandler()))
									{
										using (HttpResponseMessage httpResponse4 = await httpClient4.GetAsync(URL4 + "?dc1sn=" + sn))
										{
											COUNT_RETURN = await httpResponse4.Content.ReadAsStringAsync();
											BIN_Status response2 = JsonConvert.DeserializeObject<BIN_Status>(COUNT_RETURN);
											Global.Has_BIN_Result_1 = (response2.bin_result == "1");
										}
									}
								}
								catch { }

								// This text stays the result when every status poll below succeeds
								// or none is run.
								result = "Cannot connect to ObroLix Cloud";
								// Polls run only while Global.BIN_PHP_Search_Num is below 5 and
								// the bin page returned something other than an empty text or "0".
								// Up to ten polls run back to back, and the first exception sets
								// "false" and stops them.
								if ((Global.BIN_PHP_Search_Num < 5) && (String.IsNullOrEmpty(COUNT_RETURN) == false) && (COUNT_RETURN != "0"))
								{
									for (int j = 0; j < 10; j++)
									{
										try
										{
											Cloud_Status sensor_res2 = await FunctionTable.Delayed_StatusPostRequest();
										}
										catch
										{
											result = "false";
											break;
										}
									}
								}
							}

						}
					}
				}
				catch
				{
					return result;
				}
			}
			return result;
		}
		/// <summary>
		/// Reads the registration state from URL. A reply whose Action differs from the no-response
		/// status is stored in DC1_Conn.Status, and its Conditions text is returned. A reply with
		/// the same Action returns an empty string. A failure returns what Condition held at that
		/// moment, which is empty unless the reply was already parsed.
		/// </summary>
		async Task<String> Reg_FailStatus_PostRequest(String URL, String sn)
		{
			String Condition = "";
			var action = Cloud_Register_Status_No_resp.Action;
			var result = Cloud_Register_Status_No_resp.Cloud_Status.ToString();
			String response = "-1";
			try
			{
				using (HttpClient httpClient = new HttpClient(new NativeMessageHandler()))
				{
					using (HttpResponseMessage httpResponse = await httpClient.GetAsync(@URL))
					{
						response = ((int)httpResponse.StatusCode).ToString();
						String resl = await httpResponse.Content.ReadAsStringAsync();
						Cloud_Register_Status Temp = JsonConvert.DeserializeObject<Cloud_Register_Status>(resl);
						Condition = Temp.Conditions;
						action = Temp.Action;
						result = Temp.Cloud_Status.ToString();
						if (action != Cloud_Register_Status_No_resp.Action)
						{
							DC1_Conn.Status = Temp;
						}
						else
						{
							Condition = "";
						}
					}
				}
				return Condition;
			}
			catch
			{
				return Condition;
			}
		}

		/// <summary>
		/// Fetches the registration request from the cloud Get/DC1_Register route. Any failure
		/// returns the empty register_req made at the start.
		/// </summary>
		public async Task<register_req> PostRequest_GetRegInfo()
		{
			register_req res = new register_req();

			String URL = @Global.DC1_Cloud_IP + @"1/" + "Get/DC1_Register";
			int response = -1;
			using (HttpClient httpClient = new HttpClient())
			{
				try
				{
					using (HttpResponseMessage httpResponse = await httpClient.GetAsync(URL))
					{
						response = (int)httpResponse.StatusCode;
						response.ToString();
						String result = await httpResponse.Content.ReadAsStringAsync();
						res = JsonConvert.DeserializeObject<register_req>(result);

					}
					return res;
				}
				catch
				{
					return res;
				}

			}
		}

        /// <summary>
        /// Asks the collector whether an email is registered, then syncs the stored login list with
        /// the collector's user list. The sync never changes the returned value.
        /// </summary>
        private async Task<int> Check_Registration_From_DC1()
        {
            int i = 0;
            CLOUD_DC1_DATA_CLASS cdc = new CLOUD_DC1_DATA_CLASS();
            // cdc is filled from the collector before its URL lookup is used.
            cdc.Get_Whole_from_DC1(Get_Base_URL());

            var url = Http_Get_Request(cdc.URL("Get_Email_Register"));
            string V = await url;
            // Any casing of "true" sets i to 4. Every other reply leaves it at 0.
            if (V.ToLower() == "true") i = V.Length;

            StringPlus sp = new StringPlus();
            // The stored contact's login_status is read here and written back at the end.
            var ac = sp.retrieveContact("login_status");

            #region Clear Login Status
            {
                // Null is turned into an empty string first so that the Replace calls below cannot
                // throw.
                if (ac.login_status == null) ac.login_status = "";
                // Each marker is removed with its leading ";" before the bare form, so
                // "a;Login_OK" becomes "a" rather than "a;".
                ac.login_status = ac.login_status.Replace(";Login_OK", "");
                ac.login_status = ac.login_status.Replace("Login_OK", "");
                ac.login_status = ac.login_status.Replace(";Login_Fail", "");
                ac.login_status = ac.login_status.Replace("Login_Fail", "");
                ac.login_status = ac.login_status.Replace(";Login_Logout", "");
                ac.login_status = ac.login_status.Replace("Login_Logout", "");
                ac.login_status = ac.login_status.Trim();

            }
            #endregion
            // ac was already used above, so this test is true whenever it is reached, and the sync
            // runs even for an empty login_status.
            if ((ac != null) || (ac.login_status != ""))
            {
                var wsp = new wifi_S_Plus();
                string msg = "";
                string sources = ac.login_status;
                var url1 = Http_Get_Request(Get_Base_URL() + "awp?AGFz=Web_Show_User_List");
                string V1 = await url1;
                // The reply must be a JSON object. Any other body throws out of this method.
                var jarr = Newtonsoft.Json.Linq.JObject.Parse(V1);

                Newtonsoft.Json.Linq.JArray ja = null;
                // If "users" is absent, ja stays null and the loop is skipped.
                if ((ac != null) && (ja == null)) { ja = (Newtonsoft.Json.Linq.JArray)jarr["users"]; }

                if (ja != null)
                    for (int k = 0; k < ja.Count; k++)
                    {
                        // The contact is read again for each user. Its login_status is replaced
                        // with sources before it is stored, so only its other fields come from
                        // this read.
                        ac = sp.retrieveContact("login_status");
                        msg = ja[k].ToString();
                        // Renames the email key in the entry's JSON text before the format parsers
                        // see it.
                        msg = msg.Replace("admin_gmail", "DC1_Email_Receive");

                        CLOUD_DC1_DATA_CLASS.Login_User_Class luser_6 = new CLOUD_DC1_DATA_CLASS.Login_User_Class();
                        CLOUD_DC1_DATA_CLASS.Login_User_Class luser_4 = new CLOUD_DC1_DATA_CLASS.Login_User_Class();

                        // Entries that already carry a login result are left untouched.
                        if (!msg.Contains(";Login_OK") && !msg.Contains(";Login_Fail"))
                        {
                            // The format-6 parse is tried first. If it returns null, the format-4
                            // parse is used instead.
                            luser_6 = CLOUD_DC1_DATA_CLASS.User_Extension_Enc_6(msg.Trim());
                            if (luser_6 != null)
                            {
                                // The values go into the query as they are, without escaping.
                                var user_6_url = Http_Get_Request(Get_Base_URL() + "awp?AGFz=register_6&User_extension=" + luser_6.User_extension
                                    + "&Email_address=" + luser_6.Email_address + "&signin_Key_Gen=" + luser_6.signin_Key_Gen
                                    + "&User_ID=" + luser_6.User_ID + "&Distributer_login=" + luser_6.getDistributer_login + "&Role=" + luser_6.Role_user);

                                // Awaited, so the register call finishes before any web command
                                // for this user is sent.
                                string ret_value = await user_6_url;

                                #region Web_Cmd | Email | Test answers to help distinguish Role

                                // A line matches when its name is "web_cmd" in any case, its port
                                // is exactly "Email", its address is the user's role or "Any", and
                                // its input register is the user's email or "Any". Every matching
                                // line sends its recipe.
                                foreach(PLC_Device _Plc_Email_Test_Line in WebCmdList)

                                {
                                    // We use the more hard criteria
                                    // Such Web_Cmd | Email | User must define either
                                    // Email | 2 | Any
                                    // Email | 2 | Update
                                    // Email | 2 | User

                                    bool Web_Cmd_Parameter_Match =
                                        (_Plc_Email_Test_Line.PLC_name.ToLower().Trim() == "web_cmd") &&
                                        (_Plc_Email_Test_Line.com_port.ToString().Trim() == "Email") &&
                                        ((_Plc_Email_Test_Line.address.ToString().Trim() == luser_6.Role_user || _Plc_Email_Test_Line.address.ToString().Trim() == "Any") &&
                                        (_Plc_Email_Test_Line.input_register.ToString().Trim() == luser_6.Email_address || _Plc_Email_Test_Line.input_register.ToString().Trim() == "Any"));

                                    if (Web_Cmd_Parameter_Match) // criteria `Email`
                                    {
                                        // Commands go out one after another in WebCmdList order,
                                        // each awaited before the next line is tested.
                                        await Send_Web_Command_Once_Command2(10, _Plc_Email_Test_Line.recipe);
                                    }
                                }
                                #endregion
                            }
                            else
                            {
                                luser_4 = CLOUD_DC1_DATA_CLASS.User_Extension_Enc_4(msg.Trim());
                                if (luser_4 != null)
                                {
                                    // Only users with a distributer login or role "2" are
                                    // registered.
                                    if ((luser_4.getDistributer_login.Trim() != "") || (luser_4.Role_user == "2"))
                                    {
                                        // This task is not awaited. The request runs on while the
                                        // loop continues.
                                        var user_4_url = Http_Get_Request(Get_Base_URL() + "awp?AGFz=register&User_extension=" + luser_4.User_extension
                                        + "&Email_address=" + luser_4.Email_address + "&signin_Key_Gen=" + luser_4.signin_Key_Gen);

                                    }
                                    // 4. Wifi名稱-LOGO / 密碼；1.「修改.聯絡我」 2.「修改.首頁畫面設定」
                                    sp.CompareWifi(sources, msg, k, MyHttpClient, MyHttpClient2, ref sphone);
                                    // Sources is rebuilt after each comparison and carried to the
                                    // next entry. The final value is stored below.
                                    sources = wsp.buildString(sphone);
                                }
                            }
                        }
                    }

                // If the user list was missing or empty, sources is still the stripped
                // login_status, so only the markers are removed from storage.
                ac.login_status = sources;
                sp.storeContact(ac);
            }


            return i;
        }

        /// <summary>
        /// Checks that URL answers a GET, then POSTs request as a JSON body and, without its outer
        /// characters, as the query. It returns the parsed reply, or RES set to "error" on failure
        /// and "null" when the reply has no content.
        /// </summary>
        private async Task<RES_list_str_2> PostRequest_Scan_2(string URL, string request)
        {
            RES_list_str_2 out_str = new RES_list_str_2();
            out_str.RES = "error";
           
            HttpClient Client_DC1 = new HttpClient();

            // The body keeps the full request text, outer characters included, while the query
            // gets only the inner part.
            var con = new StringContent(request, Encoding.UTF8, "application/json");
            try
            {
                // The page body is discarded. If this GET fails, it throws into the catch, so the
                // POST is only sent when the URL first answers a GET.
                string content = await Client_DC1.GetStringAsync(URL);
                URL += "?";
                // Strips the first and last characters of the request and appends the rest as the
                // query, so "{a}" gives "URL?a". A request shorter than two characters throws, and
                // the catch returns "error".
                URL += request.Substring(1, request.Length - 2);
                {
                    var httpResponse = await Client_DC1.PostAsync(URL, con);

                    if (httpResponse.Content != null)
                    {
                        var responseContent = await httpResponse.Content.ReadAsStringAsync();

                        // Returned as parsed, so RES holds whatever the collector sent.
                        out_str = Newtonsoft.Json.JsonConvert.DeserializeObject<RES_list_str_2>(responseContent);

                        return out_str;
                    }
                }
            }
            catch { out_str.RES = "error"; return out_str; }

            // Reached only when the POST response has no content.
            out_str.RES = "null"; return out_str;
        }
        /// <summary>
        /// Asks the collector to move dc1_pwd to the cloud and returns its reply text. Errors from
        /// the GET are not caught here and reach the caller.
        /// </summary>
        private async Task<string> Transfer_To_Cloud_Pwd(String dc1_pwd)
        {
            string DOMIN_name = Get_Base_URL();
            string Get_cmd = DOMIN_name + "awp?AGFz=Transfer_To_Cloud&Pwd=";
            // Escaped so that characters such as & or = in the password cannot break the query
            // string.
            Get_cmd += Uri.EscapeDataString(dc1_pwd);
            string res = await Http_Get_Request(Get_cmd);
            return res;
        }

        bool APP_Support_API29;
        /// <summary>
        /// Collector address used by the scan, connect and test methods above. Methods with their
        /// own URL parameter use that parameter instead.
        /// </summary>
        private string URL;

        /// <summary>
        /// A new client is made and disposed on each call. GetStringAsync throws on a failed
        /// request or a non-success status, so callers get either the body or an exception, never
        /// the "null" default.
        /// </summary>
        private async Task<string> Http_Get_Request(String Get_url)
        {
            //from httpRequest get page date

            string str = "null";
            using (HttpClient httpClient = new HttpClient())
            { str = await httpClient.GetStringAsync(Get_url); }
            return str;
        }
	}
}
