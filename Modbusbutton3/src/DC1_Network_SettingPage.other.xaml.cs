// Members moved here unchanged from DC1_Network_SettingPage.xaml.cs; this file stays out of the
// build. They belong to another page of the same name, which talks to its collector through
// /cgi-bin/post and /cgi-bin/get in XML and Brivono frames (FunctionTable.SerializeToBrivono...,
// Net_Info.ConnTypeSelect/SubNet/PPP_*, register_req.action/reg_status, net_info) and to a
// ".../lorsara/api/Register" cloud (Mobi_Check_Conn, getPltNm, Mobi_Confirm_V2, Reg_FailStatus,
// /api/Account), with about fifty Global names (Nice_DC1_ip, Http_String, cloud_url, Timeout,
// User_Nice_*, Bluetooth, SerialNumberSMA, EthernetAlert, ...) and the types Reg_FailStatus_Class
// and Session_Cloud_Class, all defined nowhere in this app.
using System;
using System.IO;
using System.Net;
using System.Net.Http.Headers;
using System.Collections.Generic;
using System.Xml.Serialization;
using Xamarin.Forms;
using Plugin.Settings;
using Plugin.Connectivity;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Modbusbutton3
{
	public partial class DC1_Network_SettingPage : ContentPage
	{

		//Check Whether support the DL
		async public Task<bool> Support_DC1_Check_Register () {
			// This overwrites the shared scheme that every later cloud URL on this page is built
			// with.
			Global.Http_String = Global.server_http_string;
			HttpClient httpClient = new HttpClient();
			var result = await httpClient.GetStringAsync(new Uri(Global.Http_String + "://" + Global.cloud_url 
				+ "/lorsara/" + "/api/Register" + "/" + "Mobi_Confirm_V2"));
			// Support is detected by looking for "<NewDataSet>" in the text, not by parsing the
			// reply. GetStringAsync throws on a non-success status, and that exception propagates
			// to the caller.
			if (result.Contains ("<NewDataSet>"))
				return true;
			else
				return false;
		}

        /// <summary>
        /// Posts the serial number as DATA and returns the Reg_FailStatus field of the reply. A
        /// failed send returns "Network error", while a non-success status throws to the caller.
        /// </summary>
        async Task<string> Reg_FailStatus_PostRequest(string URL, string sn) {
            HttpResponseMessage response;
            Uri uri = new Uri(URL + "/Reg_FailStatus");

            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(Global.Timeout) })
            using (var request = new HttpRequestMessage(HttpMethod.Post, uri))
            {
                var postData = new List<KeyValuePair<string, string>>();
                //This is using to add the Param into the http string
                postData.Add(new KeyValuePair<string, string>("DATA", sn));  

                HttpContent content = new FormUrlEncodedContent(postData);
                request.Content = content;
                try {
                    //This option may cover the url of the http1.1
                    response = await client.SendAsync(request);
                } catch {
                    return "Network error";
                }
            }

            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync();

			Reg_FailStatus_Class stuff_register = new Reg_FailStatus_Class();
			stuff_register = FunctionTable.Convert_Obj (responseString, stuff_register);

            return stuff_register.Reg_FailStatus;
        }

		/// <summary>
		/// Sends the collector password to the account endpoint and returns the New_Password field
		/// of the reply. A failed send returns an empty string.
		/// </summary>
		async Task<string> Transfer_To_Cloud_Pwd (string dc1_pwd) {

			HttpResponseMessage response;
			Uri uri = new Uri (Global.Http_String + "://" + Global.cloud_url + "/lorsara/" + "/api/Account");

			using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(Global.Timeout) })
			using (var request = new HttpRequestMessage (HttpMethod.Post, uri)) {
				var postData = new List<KeyValuePair<string, string>> ();
				//This is using to add the Param into the http string
				postData.Add (new KeyValuePair<string, string> ("PASSWORD", dc1_pwd));


				HttpContent content = new FormUrlEncodedContent (postData);
				request.Content = content;
				try {
					//This option may cover the url of the http1.1
					response = await client.SendAsync (request);
				} catch {
					return "";
				}
			}

			response.EnsureSuccessStatusCode ();

			Session_Cloud_Class stuff_register = new Session_Cloud_Class();
			HttpContent responseContent = response.Content;
			using (var mstream = await responseContent.ReadAsStreamAsync ()) {
				string reader = await responseContent.ReadAsStringAsync ();
				//Create the new object to get the data
				stuff_register = FunctionTable.Convert_Obj (reader, stuff_register);
			}

			return stuff_register.New_Password;
		} 

		public async void Btn_NetSetClicked(object sender, EventArgs e) {
			if (CrossConnectivity.Current.IsConnected == false) {
				DisplayAlert (Global.OffNetwork, Global.NoNetwork, "OK");
				return;
			}
			Is_Running_Register = true;
			//Pop up running 
			PopupNavigation.PushAsync (new Run_PopUp (this));
			if (Reverse_URL != null) {
				//Get the status of the register.
				getRegistrationUse ();
				// The body ends with an unconditional break, so it runs at most once. The while
				// form only provides the early breaks and returns.
				while (await Network_Check_Cloud () == 0) {
					//If the Remote DC is not available, turn to use local one instantlly.
					if (Global.Is_DC_Remote_Validated == false )
						break;
					if (ConnTypeSelect == Global.User_Nice_No_Internet) {
						Is_Running_Register = false;
						PopupNavigation.PopAsync ();
						await DisplayAlert ("", "Changes saved", "OK");
						return;
					}

					if (Is_Running_Register == false) {
						PopupNavigation.PopAsync ();
						return;
					}
						

					//Check the registration
					if (await Check_Registration ()) {
						//Skip the alert the first time using app by refering to is_bluetooth.
						if (!Global.Bluetooth) {
							// On the first pass with Bluetooth false, the flag is simply set and
							// the registration prompt is skipped. The prompt appears on the next
							// registered pass.
							Global.Bluetooth = true;
						} else {
							/////The first time register the DC1;
							if (await DisplayAlert("", Lang_Output[17], "OK", Lang_Output[12])) {
								await Network_Check_Cloud();
							} else {
								//Raise action from loop.
								Global.Register_check_action++;
								await Check_Registration_From_DC1();
							}
						}
						Is_Use_Cloud = true;
					} else {
                        if ((Global.nice_level == 5) && (!Is_Use_Cloud)) {
                            await DisplayAlert("", Global.NewNicePasscodeMessage[Global.LanguageSet], "Done");
							return;
						}
						// With no flag array, fixed defaults and a plant name built from the
						// serial number are used. Otherwise entries 0, 1 and 2 supply the email,
						// password and plant name, so the array needs at least three entries.
						if (Global.User_Nice_Flag == null) {
							Global.Email = "owner@mail.example";
							Global.password = "<DEFAULT_PASSWORD>";
							Global.Plant_Name = "DELTA" + Global.User_Nice_Serial_Number;
						} else {
							Global.Email = Global.User_Nice_Flag[0];
							Global.password = Global.User_Nice_Flag[1];
							Global.Plant_Name = Global.User_Nice_Flag[2];
						}
						//Set remote plant name
						Global.User_plant_name = Global.Plant_Name;
					}

					//Get it from remote DC
					Reg_Success = await Reg_SuccessTest_PostRequest(Global.Http_String + "://" + Global.cloud_url + "/lorsara/" + "/api/Register",
						Global.Email, Global.password,
						Global.Plant_Name,
						Global.User_Nice_Serial_Number);

					//Check password again after get it from DC.
					Global.register_check = 3;
					// Global.register_check starts at 3. The loop ends only when Check_Password
					// returns 0, which records Network_Connect_Check 0, or when the counter
					// reaches 0, which records 2.
					while (true) {
						System.Diagnostics.Debug.WriteLine("tester connect register" + Global.register_check);
						//If can't connect
						if (await Check_Password() == 0) {
							Global.Network_Connect_Check = 0;
							break;
						}
						/*Loop receiving*/
						if (Global.register_check == 0) {
							Global.Network_Connect_Check = 2;
							break;
						}
						else
							continue;
					}

					//Transfer to Cloud Password
					string cloud_pwd = await Transfer_To_Cloud_Pwd(Global.password);

					//When it haven't registered
					if (Reg_Success.IndexOf ("<!DOC") != -1)
					{
						// This loop exits only through Global.Check_Reg_Done.
						// Check_Registration_From_DC1 returns only after that flag has been set,
						// so every branch below that calls it ends the loop on the next pass.
						while (true) {
							//If it has already registered after the register, divert it to local.
							if (Global.Check_Reg_Done == true) {
								break;
							}

							//Check whether has support DC(3.20+)
							if (await Support_DC1_Check_Register()) {
								//Wait the async function return the result.
								Check_Cloud_Status = await PostRequest_Check_Cloud_Statues (Global.Http_String + "://" + Global.cloud_url + "/lorsara/" + "/api/Register","Mobi_Confirm");
								//If not reply then raise action.
								while (Check_Cloud_Status.Action == Cloud_Register_Status_No_resp.Action) {
									++Global.actionCheck;
									// The counter wraps to 0 on reaching 200, so it always stays
									// within 0 to 199.
									if (Global.actionCheck >= 200) {
										Global.actionCheck = 0;
									}				
									Check_Cloud_Status = await PostRequest_Check_Cloud_Statues (Global.Http_String + "://" + Global.cloud_url + "/lorsara/" + "/api/Register","Mobi_Confirm");
								}
							} else {
								// Collectors without Mobi_Confirm_V2 support get status 2. That
								// value falls into the default branch, which reads the result back
								// from the collector.
								Check_Cloud_Status.Cloud_Status = 2;			//To support below ver
							}
							System.Diagnostics.Debug.WriteLine("tester connect " + Check_Cloud_Status.Cloud_Status);
							switch (Check_Cloud_Status.Cloud_Status) {
								case 0://OK
									PopupNavigation.PopAsync ();
									//Doing the registration at the last step
									Reg_Status = await PostRequest_Reg_START (Global.Http_String + "://" + Global.cloud_url + "/lorsara/" + "/api/Register");
									System.Diagnostics.Debug.WriteLine("tester connect "+ 0);
									//Wait the async function return the result.
									while (Check_Cloud_Status.Cloud_Status != Global.User_Cloud_Register_OK) {
										Check_Cloud_Status = await PostRequest_Check_Cloud_Statues (Global.Http_String + "://" + Global.cloud_url + "/lorsara/" + "/api/Register","Mobi_2Cloud");
										//If not reply then raise action.
										while (Check_Cloud_Status.Action == Cloud_Register_Status_No_resp.Action) {
											++Global.actionCheck;
											if (Global.actionCheck >= 200) {
												Global.actionCheck = 0;
											}				
											Check_Cloud_Status = await PostRequest_Check_Cloud_Statues (Global.Http_String + "://" + Global.cloud_url + "/lorsara/" + "/api/Register","Mobi_2Cloud");
										}
										//Add loop to do while 2 while send back wrong response
										switch (Check_Cloud_Status.Cloud_Status) {
											case 0: //11OK
												Status_OK();
												break;
											case 100://Fail
											case 101://Fail
											case 102:
											case 103:
											case 9://Unfinished 9
											case 10://FD_ZERO() failed 10
												Reg_Status = Check_Cloud_Status.Cloud_Status < Register_Result.Length ? Register_Result [Check_Cloud_Status.Cloud_Status] : Lang_Output[13];
												Status_NG(Reg_Status);
												Check_Cloud_Status = new Cloud_Register_Status();
												break;
											default:
												break;
										}
									}
									break;

								case 1://NG
									//Avoid if action not updated request register status.
									while (Check_Cloud_Status.Action == Cloud_Register_Status_No_resp.Action) {
										++Global.actionCheck;
										if (Global.actionCheck >= 200) {
											Global.actionCheck = 0;
										}				
									}

									// Only the reply "0" leads to the retry prompt. Any other
									// value, including "Network error" from a failed send, shows
									// the failure text and reads the result back from the
									// collector.
									Reg_FailStatus = await Reg_FailStatus_PostRequest (Global.Http_String + "://" + Global.cloud_url + "/lorsara/" + "/api/Register", Global.User_Nice_Serial_Number);
									await PopupNavigation.PopAsync();
									switch (Reg_FailStatus) {
										case "0"://OK
											if (await DisplayAlert (Lang_Output[3], Lang_Output[13], "YES", "NO")) {
												Reg_Status = await PostRequest_Reg_START (Global.Http_String + "://" + Global.cloud_url + "/lorsara/" + "/api/Register");
												//Wait the async function return the result.
												while (Check_Cloud_Status.Cloud_Status != Global.User_Cloud_Register_OK) {
													Check_Cloud_Status = await PostRequest_Check_Cloud_Statues (Global.Http_String + "://" + Global.cloud_url + "/lorsara/" + "/api/Register","Mobi_2Cloud");
													//If not reply then raise action.
													while (Check_Cloud_Status.Action == Cloud_Register_Status_No_resp.Action) {
														++Global.actionCheck;
														if (Global.actionCheck >= 200) {
															Global.actionCheck = 0;
														}
														Check_Cloud_Status = await PostRequest_Check_Cloud_Statues (Global.Http_String + "://" + Global.cloud_url + "/lorsara/" + "/api/Register","Mobi_2Cloud");
													}
													//Add loop to do while 2 while send back wrong response
													switch (Check_Cloud_Status.Cloud_Status) {
														case 0:
															Status_OK ();
															break;
														case 100://Fail
														case 101://Fail
														case 102:
														case 103:
														case 9://Unfinished 9
														case 10://FD_ZERO() failed 10
															Status_NG (Lang_Output[13]);
															Check_Cloud_Status = new Cloud_Register_Status ();
															break;
														default:
															break;
													}
												}
											} else {//No
												//Check only if select the no need to back to local.
												//Raise action from loop.
												Global.Register_check_action++;
												await Check_Registration_From_DC1 ();
											}
											break;
										default:
											await DisplayAlert (Lang_Output[3], Lang_Output[13], "OK");
											//Raise action from loop.
											Global.Register_check_action++;
											await Check_Registration_From_DC1 ();
											break;
									}
									break;
								default:
									//Check only if select the no need to back to local.
									//Raise action from loop.
									Global.Register_check_action++;
									await Check_Registration_From_DC1 ();
									break;
							}
								
						}
					}
					else
					{
						//Check only if select the no need to back to local.
						//Raise action from loop.
						Global.Register_check_action++;
						await Check_Registration_From_DC1 ();
					}
					break;
				}
			}
		}
		public async void Btn_NetGetClicked(object sender, EventArgs e) {
			if (Reverse_URL != null) {
				Get_Registration_Information ();
			} else {
				Btn_set.IsVisible = true;
			}
		}
		public async void Interface_picker_SelectedIndexChanged (object sender, EventArgs e) {
			//Change the items by sn.
			int snLen = Global.User_Nice_Serial_Number.Length;
			int interfacePickerIndex = Interface_picker.SelectedIndex;
			// This compares the serial number without its last three characters, and then without
			// its last four, against two known prefixes. For example, an 11-character serial is
			// compared on its first 8 characters, then on its first 7. The serial must be at least
			// 3 characters long, or 4 when the first test fails, or Substring throws.
			if (Global.User_Nice_Serial_Number.Substring(0, snLen - 3) == Global.SerialNumberSMA[2] ||
				Global.User_Nice_Serial_Number.Substring(0, snLen - 4) == Global.SerialNumberSMA[3]	) {
				// Setting SelectedIndex back to 0 raises this handler again. With index 0 it
				// passes straight through, so the reset does not loop.
				if (interfacePickerIndex == 1) {
					await DisplayAlert ("Notice",Global.EthernetAlert[Global.LanguageSet],"OK");
					Interface_picker.SelectedIndex = 0;
				}
			}
		}

		public async void Protocol_picker_SelectedIndexChanged (object sender, EventArgs e) {
			// Both pickers need a selection here, because an index of -1 makes the Items indexer
			// throw.
			if (Interface_picker.Items [Interface_picker.SelectedIndex] == Global.Ethernet) {
                if (Protocol_picker.Items[Protocol_picker.SelectedIndex] == Global.WAN) {
					// For Ethernet with WAN, the mask is set to /24, the gateway and DNS1 are
					// derived from the current IP, and DNS2 gets a fixed address. The comparisons
					// use the displayed item texts, so the picker texts must equal Global.Ethernet
					// and Global.WAN.
					SubnetMask_Entry.Text = NoConvertString ("255.255.255.0");
					GatewayIP_Entry.Text = NoConvertString (Get_First_Gateway_From_IP (IP_Entry.Text));
					DNS1_Entry.Text = NoConvertString (Get_First_DNS_From_IP (IP_Entry.Text));
					DNS2_Entry.Text = NoConvertString ("8.8.4.4");
				}
			}
		}

		async Task<bool> Check_Registration () {
			//Check whether is register first.
				//Check SN
			if(Global.User_Nice_Serial_Number != "01900650001"){

				//Bypass to server
				Global.cloud_url = Global.server_url;
				// This method switches the shared Global.cloud_url and Global.Http_String. For a
				// non-matching serial, an unregistered result leaves the server URL in place,
				// while a registered one switches to url_lorsara. All later cloud calls use
				// whichever was set last.
				Global.Http_String = Global.server_http_string;

				string http_str = Global.Http_String + "://" + Global.cloud_url + "/lorsara/" + "/api/Register" + "/" + "getPltNm"+ "/" + Global.User_Nice_Serial_Number;
                //Setup Http String And check the SN is registered
                string httpresult = await Http_Get_Request (http_str);

				//Make judgement on the get result
				if ((String.Compare(httpresult, "[]") == 0) && (!Is_Use_Cloud)) {
					// Only an exact "[]" body counts as not registered, and any other body takes
					// the registered branch. Once Is_Use_Cloud is true, this path always reports
					// registered and keeps the plant name already stored.
					System.Diagnostics.Debug.WriteLine("not registered yet");
				} else {
					if (!Is_Use_Cloud) {
						// The plant name is the text before the first double quote, taken after
						// the first character of the reply has been removed.
						string[] name = RemoveFirstChar(httpresult).Split('\"');
						Global.User_plant_name = name[0];
					}
					//Bypass to muratasic
					Global.cloud_url = Global.url_lorsara;
					Global.Http_String = Global.server_http_string;
					return true;		//It has already registered"
				}
			}
			else{

				//Bypass to LorsaRa
				Global.cloud_url = Global.url_lorsara;
				Global.Http_String = Global.server_http_string;

				//Setup Http String And check the SN is registered
				string httpresult = await Http_Get_Request (Global.Http_String + "://" + Global.cloud_url + "/lorsara/" + "/api/Register" + "/" + "getPltNm"+ "/" + Global.User_Nice_Serial_Number);

				//Make judgement on the get result
				if (String.Compare(httpresult, "[]") == 0) {
					System.Diagnostics.Debug.WriteLine("not registered yet");
				} else {
					string[] name = RemoveFirstChar(httpresult).Split('\"');
					Global.User_plant_name = name[0];

					//Check plant name after get.
					Global.Is_Find_Exist_Plant_name = true;
					int i;
					// Only the first 10 entries of Global.User_Nice_Flag are searched, so the
					// array must hold at least 10. The loop leaves i at 10 only when none of those
					// entries occurs in the plant name.
					for (i = 0; i < 10; i++) {
						if (Global.User_plant_name.Contains(Global.User_Nice_Flag[i]) == true)
							break;
					}
					if (i == 10) {
						Global.Is_Find_Exist_Plant_name = false;
					}
					return true;		//It has already registered"
				}
			}
			return false;
		}

		//httpGet requested function
		async Task<string> Http_Get_Request (string Get_url) {
			// The status code is not checked, so the body of any response is returned, including
			// an error page.
			var httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(Global.Timeout) };
			HttpResponseMessage response = await httpClient.GetAsync(Get_url);
			HttpContent responseContent = response.Content;
			return await responseContent.ReadAsStringAsync();
		}

		private async Task<Net_Info> PostRequest_Get_Net_Info (string URL, string url) {
			HttpResponseMessage response;
			Uri uri = new Uri (URL + url);
			try {
				using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(Global.Timeout) })
				using (var request = new HttpRequestMessage(HttpMethod.Get, uri))
                {
                    response = await client.SendAsync(request);
                }

                // SendAsync buffers the whole body by default, so the response can still be read
                // here after the client and request have been disposed.
                response.EnsureSuccessStatusCode();

                HttpContent responseContent = response.Content;

                XmlSerializer xml = new XmlSerializer (typeof(Net_Info));
				using (MemoryStream stream5 = new MemoryStream (await responseContent.ReadAsByteArrayAsync ())) {
					return (Net_Info)xml.Deserialize (stream5);
				}
			} catch {
				// Every failure returns the same shared Net_Info_no_result instance: a send error,
				// a timeout, a non-success status thrown by EnsureSuccessStatusCode, or a body
				// that does not fit Net_Info. Callers therefore get one object for all failures,
				// and anything written into it is seen by every later fallback.
				return Net_Info_no_result;
			}
		}
		//Post_Setting_Data
		async Task<string> PostRequest_Set_Net_Info (string URL, string url, string Interface, string Protocol, string IP_addr, string Subnet_Mask, string Gateway_IP, string DNS1, string DNS2) {
			net_info net_info_data = new net_info();
			net_info_data.action = 2;

			// The picker positions are sent as the wire values, so the item order in the pickers
			// is part of the protocol with the collector. If nothing is selected, SelectedIndex is
			// -1, and the byte cast turns that into 255.
			net_info_data.conn_type_select = (byte) Interface_picker.SelectedIndex;
			net_info_data.protocol_type_select = (byte) Protocol_picker.SelectedIndex;
			net_info_data.ip_add = IP_addr;
			net_info_data.sub_mask = Subnet_Mask;
			net_info_data.gate_ip = Gateway_IP;
			net_info_data.dns1 = DNS1;
			net_info_data.dns2 = DNS2;

			byte[] data = FunctionTable.SerializeToBrivonoByteAndPostJsonDataToUrl(net_info_data, URL + "cgi-bin/" + url, false);
			Net_Info net_info_data_response = FunctionTable.DeserializeFromBrivonoByteAndPostJsonDataToUrl<Net_Info>(data);

			// Only reset == 1 counts as saved. Both return texts are fixed English strings, not
			// entries from Lang_Output.
			if (net_info_data_response.reset == 1) {
				return "Changes saved";
			}
			else {
				return "Network error";
			}
		}

		/*Cloud Communication Test Stuff*/
		public async Task<int> test_internet() {
			HttpClient httpClient = new HttpClient ();
			HttpResponseMessage response = await httpClient.GetAsync(Global.Http_String + "://" + Global.cloud_url + "/lorsara/" + "/api/Register" + "/" + "Mobi_Check_Conn");
			var results = response.StatusCode;

			// Only status 200 counts as connected, and any other status gives 0. A failed send
			// throws instead of returning 0, because there is no catch here.
			if (results == System.Net.HttpStatusCode.OK)
				return 1;
			return 0;
		}

        /// <summary>
        /// Posts the email, password, plant name and serial number as a form. A failed send returns
        /// "Network error", and otherwise the reply comes back as text with its tags removed.
        /// </summary>
        async Task<string> Reg_SuccessTest_PostRequest(string URL, string email, string password, string pltnm, string sn) {
            HttpResponseMessage response;
            Uri uri = new Uri(Global.Http_String + "://" + Global.cloud_url + "/lorsara/" + "/api/Register");

            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(Global.Timeout) })
            using (var request = new HttpRequestMessage(HttpMethod.Post, uri))
            {
                var postData = new List<KeyValuePair<string, string>>();
                //This is using to add the Param into the http string
                postData.Add(new KeyValuePair<string, string>("EMAIL", email));
                postData.Add(new KeyValuePair<string, string>("PASSWORD", password));
                postData.Add(new KeyValuePair<string, string>("PLTNM", pltnm));
                postData.Add(new KeyValuePair<string, string>("SN", sn));

                HttpContent content = new FormUrlEncodedContent(postData);
                request.Content = content;
                try {
                    //This option may cover the url of the http1.1
                    response = await client.SendAsync(request);
                } catch {
                    return "Network error";
                }
            }

            // Unlike the send above, a non-success status is not caught here. The exception
            // surfaces in the awaiting caller.
            response.EnsureSuccessStatusCode();

            HttpContent responseContent = response.Content;

            using (var reader = new StreamReader(await responseContent.ReadAsStreamAsync()))
            {
                //Convert to string
                string result = await reader.ReadToEndAsync();
                //Using Regular expression to get the pure text.
                result = Regex.Replace(result, "<.*?>", String.Empty);
                // Decoding happens only after tags are stripped, so an escaped "&lt;" survives as
                // a literal "<" instead of being removed as a tag. For example, "<p>&lt;!DOCTYPE
                // html</p>" becomes "<!DOCTYPE html". The caller then looks for "<!DOC" in this
                // text to decide whether the collector is not yet registered. The pattern's "."
                // does not match newlines, so a tag split across lines is left in place.
                result = result.Replace("&lt;", "<");
                return result;
            }
        }


        /// <summary>
        /// Blocks until the collector confirms its registration status, then reloads the network
        /// settings into the page.
        /// </summary>
        async Task<int> Check_Registration_From_DC1() {
			Net_Info_data = await PostRequest_Get_Net_Info("http://" + Global.Nice_DC1_ip + "/cgi-bin/", "get");		//Get local data
			Reverse_URL = Global.Http_str + "://" + Global.Nice_DC1_ip + "/";
			Global.Nice_DC1_ip = Global.Nice_DC1_ip.Replace("\n", ""); //Prevent bug


			//Because the async is very slow end up not all the requests will be done, thus requests sometimesss have no value.
			//To prevent program become freeze, make a constant loop to wait the value be updated.
			while (Global.Check_Reg_Done == false) { 
				register_req reg_info_req = await PostRequest_GetRegInfo();		//Get local data
				// The loop ends only when the collector reports status 2 or 16, or when
				// Global.Check_Reg_Done is set elsewhere. The polls run back to back with no delay
				// between them.
				if (reg_info_req.reg_status == 2 || reg_info_req.reg_status == 16) {
					Global.Check_Reg_Done = true;
				}
			}

			//Further this will cause error on transimission and make the program show error while reading empty source.
			if (Net_Info_data.SubNet == null) {
				// A failed request returns the shared fallback object, so this loop keeps polling
				// for as long as the collector is unreachable.
				while (Net_Info_data.SubNet == null) {
					Net_Info_data = await PostRequest_Get_Net_Info("http://" + Global.Nice_DC1_ip + "/cgi-bin/", "get");		//Get local data
				}
			}

			switch (Net_Info_data.ConnTypeSelect) {
				// Types 0 and 1 open the collector's own web page in the browser instead of
				// filling in the entries.
				case 0:
				case 1:
					Device.OpenUri (new Uri (Reverse_URL + "index_prime_ultimate.htm"));
					break;
				case 2:
					Interface_picker.SelectedIndex = 1;
					Protocol_picker.SelectedIndex = 0;
					IP_Entry.Text = FunctionTable.Commastring_IP (Net_Info_data.IP);
					SubnetMask_Entry.Text = FunctionTable.Commastring_IP (Net_Info_data.SubNet);
					GatewayIP_Entry.Text = FunctionTable.Commastring_IP (Net_Info_data.GateWay);
					DNS1_Entry.Text = FunctionTable.Commastring_IP (Net_Info_data.DNS1);
					break;
				case 3:
					Interface_picker.SelectedIndex = 1;
					Protocol_picker.SelectedIndex = 1;
					IP_Entry.Text = FunctionTable.Commastring_IP (Net_Info_data.IP);
					SubnetMask_Entry.Text = FunctionTable.Commastring_IP (Net_Info_data.SubNet);
					GatewayIP_Entry.Text = FunctionTable.Commastring_IP (Net_Info_data.GateWay);
					DNS1_Entry.Text = FunctionTable.Commastring_IP (Net_Info_data.DNS1);
					break;
				case 4:
					Interface_picker.SelectedIndex = 2;
					Protocol_picker.SelectedIndex = 0;
					IP_Entry.Text = FunctionTable.Commastring_IP (Net_Info_data.IP);
					SubnetMask_Entry.Text = FunctionTable.Commastring_IP (Net_Info_data.SubNet);
					GatewayIP_Entry.Text = FunctionTable.Commastring_IP (Net_Info_data.GateWay);
					DNS1_Entry.Text = FunctionTable.Commastring_IP (Net_Info_data.DNS1);
					break;
				default:
					break;
			}
			ConnTypeSelect = Net_Info_data.ConnTypeSelect;
			loading.IsVisible = false;
			loading.IsRunning = false;
			loading_text.IsVisible = false;
			return 1;
		}

		protected override async void OnAppearing() {
			//Handling for the event that if having Bluetooth connect.
			if (Global.Bluetooth == true) {
				//Loading Data From Saving
				Global.Plant_Name = CrossSettings.Current.GetValueOrDefault ("Plant_Name", "");
				Global.Email = CrossSettings.Current.GetValueOrDefault ("Email", "owner@mail.example");
				Global.password = CrossSettings.Current.GetValueOrDefault ("password", "");
				Global.USD = CrossSettings.Current.GetValueOrDefault ("User_Adjust", "");
				//For Bluetooth transmission content.
				Global.Year = CrossSettings.Current.GetValueOrDefault ("Year", 0);
				Global.Month = CrossSettings.Current.GetValueOrDefault ("Month", 0);
				Global.Day = CrossSettings.Current.GetValueOrDefault ("Day", 0);
				Global.country = CrossSettings.Current.GetValueOrDefault ("country", "");
				Global.orientation = CrossSettings.Current.GetValueOrDefault ("orientation", "");
				Global.inclination = CrossSettings.Current.GetValueOrDefault ("inclination", "");
				Global.Contract_at = CrossSettings.Current.GetValueOrDefault ("Contract_at", "");

				Global.User_Lat = CrossSettings.Current.GetValueOrDefault ("User_Lat", "");
				Global.User_Lng = CrossSettings.Current.GetValueOrDefault ("User_Lng", "");
				Global.longitude = CrossSettings.Current.GetValueOrDefault ("longitude", "");
				Global.latitude = CrossSettings.Current.GetValueOrDefault ("latitude", "");
				Global.User_PlantType = CrossSettings.Current.GetValueOrDefault ("User_PlantType", 1);

				Global.User_Dst = CrossSettings.Current.GetValueOrDefault ("User_Dst", 1);
				Global.timezone = CrossSettings.Current.GetValueOrDefault ("timezone", 1);

				Global.User_InvNum = CrossSettings.Current.GetValueOrDefault ("User_InvNum", 1);
				Global.User_InvOutput = CrossSettings.Current.GetValueOrDefault ("User_InvOutput", "");
			} else {
				//Raise action from loop.
				Global.Register_check_action++;
				Global.Bluetooth = false;
			}

			// The flag is cleared before the reload. Get_Registration_Information sets it again
			// and waits while it stays true.
			Is_Running_Register = false;
			Get_Registration_Information ();
		}

        /// <summary>
        /// Action codes sent to the collector's cgi-bin/post endpoint on this page: 0 reads the
        /// registration info, 1 runs the local communication test, and 2 writes the network
        /// settings.
        /// </summary>
        public async Task<register_req> PostRequest_GetRegInfo() {
			register_req reg_info_req = new register_req();
			reg_info_req.action = 0;
			byte[] data = FunctionTable.SerializeToBrivonoByteAndPostJsonDataToUrl(reg_info_req, Reverse_URL + "cgi-bin/" + "post", false);
			return FunctionTable.DeserializeFromBrivonoByteAndPostJsonDataToUrl<register_req>(data);
		}

		/*Local Communication Test Stuff*/
		public async Task<int> test_inverter() {
			try {
				register_req reg_req = new register_req();
				reg_req.action = 1;
				byte[] data = FunctionTable.SerializeToBrivonoByteAndPostJsonDataToUrl(reg_req, Reverse_URL + "cgi-bin/" + "post", false);
				register_req reg_req_response = FunctionTable.DeserializeFromBrivonoByteAndPostJsonDataToUrl<register_req>(data);
				// The status is used directly as an index into Register_Result, which has 31
				// entries (codes 0 to 30). A code outside that range throws, and the catch turns
				// that into a return of 0, the same result as a failed connection.
				if (reg_req_response.reg_status < 12) {
					Oitor_Test_Result = Register_Result[reg_req_response.reg_status];
				} else {
					Oitor_Test_Result = Register_Result[reg_req_response.reg_status];
				}
			} catch {
				return 0;		//If can't connect
			}

			return 1;			//Correct return
		}

		async void Get_Registration_Information() {
			//Remove the linebreak to prevent bug happened.
			if (Global.Nice_DC1_ip.Contains("\0")) { Global.Nice_DC1_ip = Global.Nice_DC1_ip.Replace("\0", ""); }

			Net_Info_data = await PostRequest_Get_Net_Info("http://" + Global.Nice_DC1_ip + "/cgi-bin/", "get");		//Get local data
			Global.Nice_DC1_ip = Global.Nice_DC1_ip.Replace("\n", ""); //Prevent bug
			// Btn_NetSetClicked and Btn_NetGetClicked do nothing until Reverse_URL is non-null, so
			// this assignment is what enables them. It is built after the NUL and newline
			// characters have been removed from the IP.
			Reverse_URL = Global.Http_str + "://" + Global.Nice_DC1_ip + "/";
			loading.IsVisible = true;
			loading.IsRunning = true;
			loading_text.IsVisible = true;

			//Because the async is very slow end up not all the requests will be done, thus requests sometimesss have no value.
			//To prevent program become freeze, make a constant loop to wait the value be updated.
			//Check whether the communication is done or not
			Is_Running_Register = true;

			//Check whether have value in data.
			while (Net_Info_data.SubnetMask == null && Is_Running_Register) { Net_Info_data = await PostRequest_Get_Net_Info("http://" + Global.Nice_DC1_ip + "/cgi-bin/", "get"); }
            // Arriving here with the flag cleared means the wait was abandoned before SubnetMask
            // arrived. The page then falls back to the shared empty result instead of whatever the
            // last failed poll returned.
            if (!Is_Running_Register) {
                Net_Info_data = Net_Info_no_result;     //To prevent empty data, enter the empty zone.
            }

            /* Check DC1 register_req responded correctly or not. */
            if (!Is_Running_Register)
                await PostRequest_GetRegInfo();     //When time out, still transmit register_req.

            // Mapping from connection type to picker positions. Type 2 is interface 1 with
            // protocol 0 and the plain address fields. Type 3 is interface 1 with protocol 1 and
            // the PPP fields. Type 4 is interface 2 with the SDH_NormalWifi_Br0 values. Any other
            // type leaves the entries as they were.
            switch (Net_Info_data.ConnTypeSelect) {
                case 2:
					Interface_picker.SelectedIndex = 1;
					Protocol_picker.SelectedIndex = 0;
					IP_Entry.Text = Net_Info_data.IPAddr;
					SubnetMask_Entry.Text = Net_Info_data.SubnetMask;
					GatewayIP_Entry.Text = Net_Info_data.GatewayIPAddr;
					DNS1_Entry.Text = Net_Info_data.DNS1;
					DNS2_Entry.Text = Net_Info_data.DNS2;
					break;
				case 3:
					Interface_picker.SelectedIndex = 1;
					Protocol_picker.SelectedIndex = 1;
					IP_Entry.Text = Net_Info_data.PPP_IP;
					SubnetMask_Entry.Text = Net_Info_data.PPP_SubnetMask;
					GatewayIP_Entry.Text = Net_Info_data.PPP_GatewayIP;
					DNS1_Entry.Text = Net_Info_data.PPP_DNS1;
					DNS2_Entry.Text = Net_Info_data.PPP_DNS2;
					break;
				case 4:
					Interface_picker.SelectedIndex = 2;
					Protocol_picker.SelectedIndex = 0;
					IP_Entry.Text = SDH_NormalWifi_Br0_ip;
					SubnetMask_Entry.Text = SDH_NormalWifi_Br0_mask;
					GatewayIP_Entry.Text = SDH_NormalWifi_Br0_gate;
					DNS1_Entry.Text = SDH_NormalWifi_Br0_dns1;
					DNS2_Entry.Text = SDH_NormalWifi_Br0_dns2;
					break;
				default:
					break;
			}
			// This value is kept so that Btn_NetSetClicked can stop early when the collector
			// reported no internet.
			ConnTypeSelect = Net_Info_data.ConnTypeSelect;
			loading.IsVisible = false;
			loading.IsRunning = false;
			loading_text.IsVisible = false;

            if (ConnTypeSelect == Global.User_Nice_No_Internet) {
                // The two alerts are independent checks posted to the UI thread. The method does
                // not wait for either one to be dismissed.
                Device.BeginInvokeOnMainThread(async () => {
                    await DisplayAlert("", Lang_Output[18], "OK");
                });
            }

            if (ConnTypeSelect == Global.User_Nice_No_Internet_Check_Wifi) {
                Device.BeginInvokeOnMainThread(async () => {
                    await DisplayAlert("", Lang_Output[19], "OK");
                });
            }

        }

        protected override async void OnAppearing()
        {
            try
            {
                Net_Info_data = await PostRequest_Get_Net_Info(Global.DC1_IP, "dc1_net_setting_get_ethernet");

                if (string.Compare(Net_Info_data.Interface, "Ethernet") == 0)
                {
                    Interface_picker.SelectedIndex = 0;
                }
                else if (string.Compare(Net_Info_data.Interface, "Wi-Fi") == 0)
                {
                    Interface_picker.SelectedIndex = 1;
                }

                if(string.Compare(Net_Info_data.Protocol, "dhcp") == 0)
                {
                    Protocol_picker.SelectedIndex = 0;
                    IP_Entry.IsEnabled = false;
                    SubnetMask_Entry.IsEnabled = false;
                    GatewayIP_Entry.IsEnabled = false;
                    DNS1_Entry.IsEnabled = false;
                    DNS2_Entry.IsEnabled = false;
                }
                else if (string.Compare(Net_Info_data.Protocol, "static") == 0)
                {
                    Protocol_picker.SelectedIndex = 1;
                    IP_Entry.IsEnabled = true;
                    SubnetMask_Entry.IsEnabled = true;
                    GatewayIP_Entry.IsEnabled = true;
                    DNS1_Entry.IsEnabled = true;
                    DNS2_Entry.IsEnabled = true;
                }

                IP_Entry.Text = Net_Info_data.IP_addr;
                SubnetMask_Entry.Text = Net_Info_data.Subnet_Mask;
                GatewayIP_Entry.Text = Net_Info_data.Gateway_IP;
                DNS1_Entry.Text = Net_Info_data.DNS1;
                DNS2_Entry.Text = Net_Info_data.DNS2;
            }
            catch (Exception e)
            {

            }
        }
	}
}
