/*
 * Runs the RS485 device search for the connection page and fills the per-device rows with the
 * results. The click handler first loops until test_inverter returns 0, opening the WiFi device
 * selector each time it does not. It then asks the DC1 address to start a search and polls its
 * status once a second. When the search is done, it reads the results and shows, for each found
 * device, a checkbox, a serial label, an ID picker and a section picker. app_response posts a JSON
 * request to a URL and returns no_res when the call fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Modbusbutton3
{
	public partial class DC1_Connection_InverterPage : ContentPage
	{
		/// <summary>
		/// The loading spinner's IsRunning acts as a busy flag. A second click while it is set only
		/// shows a message and leaves the buttons as they are.
		/// </summary>
		public async void Btn_Search_485_Clicked( object sender, EventArgs e )
		{
			/* -----------------WiFi_Check------------------- */
			while ( await test_inverter() != 0 ) {
				await DisplayAlert( "", Lang_Display[5], "ok" );

				// Scan_Target is set before the popup is pushed. The handler then waits, checking
				// Is_Selecting_Device once a second, before it tests the connection again.
				WiFi_Control_Center.Scan_Target = 1;
				await Navigation.PushPopupAsync( new WiFi_Control_Center() );
				while ( WiFi_Control_Center.Is_Selecting_Device == true ) {
					await Task.Delay( TimeSpan.FromSeconds( 1 ) );
				}
			}
			/* ---------------------------------------------- */

			/* ---------- Start ---------- */
			Is_Searching_Inverter = true;
			Settings.Connection_Page_State = 1;
			// The catch block closes the top popup, stops the spinner and re-enables the search
			// and auto-ID buttons. It does not reset Is_Searching_Inverter or
			// Connection_Page_State.
			try {
				/* ---------- Plz wait a minuts! ---------- */
				if ( loading.IsRunning ) {
					await DisplayAlert( Lang_Display[0], "", "ok" );
				} else {
					Btn_Search_485.IsEnabled = false;
					Btn_AutoID_rs485.IsEnabled = false;
					Btn_set_rs485.IsEnabled = false;

					// The spinner is hidden but still set running, so it only marks the search as
					// busy while Running_UI shows progress.
					loading.IsVisible = false;
					loading.IsRunning = true;
					Running_UI.Is_Running_Text = Lang_Output[18];
					await Navigation.PushPopupAsync( new Running_UI() );

					/* ---------- ID Search (RS485) ---------- */
					if ( CheckBox_rs485.IsChecked ) {
						count_total_sn = 0;

						await GetRequest_all_wifi_info(Global.DC1_IP, "WiFi");

						// res is the reply to the start request. It is checked only after the
						// status polling below has finished.
						response res = await Reconnectioninfo("search_rs485", Global.DC1_IP);
						RS485_Scan_Cnt = 0;

						// The loop exits only when the status reply's first element is 0, or when
						// an exception is thrown. The dot text changes only on passes 1 to 5, and
						// passes 4 and 5 show the same four dots.
						for ( bool Flag = true; Flag; ) {
							RS485_Scan_Cnt++;
							if ( RS485_Scan_Cnt == 1 ) {
								Running_UI.Is_Running_Text = Lang_Output[19] + ".";
								Connect_Status.Text = Lang_Output[19] + ".";
							}
							if ( RS485_Scan_Cnt == 2 ) {
								Running_UI.Is_Running_Text = Lang_Output[19] + "..";
								Connect_Status.Text = Lang_Output[19] + "..";
							}
							if ( RS485_Scan_Cnt == 3 ) {
								Running_UI.Is_Running_Text = Lang_Output[19] + "...";
								Connect_Status.Text = Lang_Output[19] + "...";
							}
							if ( RS485_Scan_Cnt == 4 ) {
								Running_UI.Is_Running_Text = Lang_Output[19] + "....";
								Connect_Status.Text = Lang_Output[19] + "....";
							}
							if ( RS485_Scan_Cnt == 5 ) {
								Running_UI.Is_Running_Text = Lang_Output[19] + "....";
								Connect_Status.Text = Lang_Output[19] + "....";
							}

							if ( ( await Reconnectioninfo("rs485_search_status", Global.DC1_IP) ).res[0] == 0 ) {
								Running_UI.Is_Running_Text = Lang_Output[20];
								Connect_Status.Text = Lang_Output[20] + "\n\n" + Lang_Output[35] + "\n\n" + Lang_Output[34];
								Flag = false;
							} else {
								await Task.Delay( TimeSpan.FromSeconds( 1 ) );
							}
						}

						if ( res.res[0] == 0 ) {
							RS485_Info rs485_551Info = await Get_Request_RS485_Info("all_info_rs485_search", Global.DC1_IP);
							rs485_data = rs485_551Info;

							// Counts the leading nonzero check_con entries among the first 32 and
							// stops at the first zero. For example, [1,1,0,1] gives 2.
							for ( int i = 1; i < 33; i++ ) {
								if ( rs485_data.check_con[i - 1] != 0 ) {
									count_total_sn++;
								} else {
									break;
								}
							}

							if ( count_total_sn > 0 ) {
								Btn_set_rs485.IsEnabled = true;
							}
							if ( count_total_sn == 0 ) {
								Connect_Status.Text = Lang_Output[24];
							}

							// Collects every reported id that the first row's picker offers. The
							// fallback below uses this list to avoid taking an id that belongs to
							// another device.
							List<int> ID_In_Total = new List<int>();

							Picker picker = StackStart.FindByName<Picker>( ID_Name + 1.ToString() );
							for ( int i = 0; i < rs485_data.id.Count; i++ ) {
								if ( picker.Items.Contains( rs485_data.id[i].ToString() ) ) {
									ID_In_Total.Add( rs485_data.id[i] );
								}
							}

							List<int> ID_Selected = new List<int>();

							// Every entry up to count_total_sn is nonzero, so each of these
							// checkboxes ends up checked.
							for ( int n = 1; n <= count_total_sn; n++ ) {
								StackStart.FindByName<CheckBox>( CheckBox_Name + n.ToString() ).IsEnabled = true;
								CheckBox checkbox = StackStart.FindByName<CheckBox>( CheckBox_Name + n.ToString() );
								if ( rs485_data.check_con[n - 1] != 0 ) {
									checkbox.IsChecked = true;
								} else {
									checkbox.IsChecked = false;
								}

								Label SN_Label = StackStart.FindByName<Label>( SN_Name + n.ToString() );
								SN_Label.Text = rs485_data.sn[n - 1];

								if ( rs485_data.con_status[n - 1] != 0 ) {
									SN_Label.TextColor = Color.Blue;
								} else {
									SN_Label.TextColor = Color.Gray;
								}

								picker = StackStart.FindByName<Picker>( ID_Name + n.ToString() );
								picker.IsEnabled = true;
								// A device whose id is in its picker keeps that id. Otherwise the
								// picker takes the first item that no device reported and that no
								// earlier row took. For example, with ids {1,2,99} and picker
								// items 1 to 4, rows 1 and 2 select 1 and 2, and row 3 selects 3.
								if ( picker.Items.Contains( rs485_data.id[n - 1].ToString() ) ) {
									picker.SelectedIndex = picker.Items.IndexOf( rs485_data.id[n - 1].ToString() );
									if ( !ID_Selected.Contains( rs485_data.id[n - 1] ) ) {
										ID_Selected.Add( rs485_data.id[n - 1] );
									}
								} else {
									for ( int x = 0; x < picker.Items.Count; x++ ) {
										if ( !ID_In_Total.Contains( Convert.ToInt32( picker.Items[x] ) ) && !ID_Selected.Contains( Convert.ToInt32( picker.Items[x] ) ) ) {
											picker.SelectedIndex = picker.Items.IndexOf( picker.Items[x] );
											ID_Selected.Add( Convert.ToInt32( picker.Items[x] ) );
											break;
										}
									}
								}
							}
							// Saves the id list as read, before any edits the user makes in the
							// pickers.
							old_id_list = rs485_data.id;

							// Only rows 1 to count_total_sn are made visible. Rows from earlier
							// searches are not hidden here.
							for ( int id = 1; id <= count_total_sn; id++ ) {
								StackStart.FindByName<StackLayout>( Stack_Name + id.ToString() ).IsVisible = true;
								StackStart.FindByName<Label>( Label_Name + id.ToString() ).IsVisible = true;
								StackStart.FindByName<CheckBox>( CheckBox_Name + id.ToString() ).IsVisible = true;
								StackStart.FindByName<Label>( SN_Name + id.ToString() ).IsVisible = true;
								StackStart.FindByName<Picker>( ID_Name + id.ToString() ).IsVisible = true;
								StackStart.FindByName<Picker>( SECTION_Name + id.ToString() ).IsVisible = true;
							}
						} else {
							// Shown when the start request's first element is not 0.
							Connect_Status.Text = Lang_Output[21];
							await DisplayAlert( Lang_Display[2], "", "ok" );
						}
						res = null;
					} else {
						// With the RS485 checkbox unchecked, no search runs and all 32 row
						// checkboxes are disabled.
						for ( int id = 1; id <= 32; id++ ) {
							StackStart.FindByName<CheckBox>( CheckBox_Name + id.ToString() ).IsEnabled = false;
						}
					}

					/* ---------------------------------------- */
					if ( Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0 ) {
						await PopupNavigation.PopAsync( false );
					}

					loading.IsRunning = false;
					Btn_Search_485.IsEnabled = true;
					Btn_AutoID_rs485.IsEnabled = true;
				}
			} catch ( Exception ) {
				if ( Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0 ) {
					await PopupNavigation.PopAsync( false );
				}

				loading.IsRunning = false;
				Btn_Search_485.IsEnabled = true;
				Btn_AutoID_rs485.IsEnabled = true;
			}
		}


		/// <summary>
		/// Builds an app_con_req request carrying mode and num as sn_num, and posts it as UTF-8
		/// JSON with a 10-second timeout. A non-success status, or any exception while posting,
		/// building or serializing the request, returns no_res.
		/// </summary>
		private async Task<response> app_response( string mode, string num, string URL )
		{
			try {

				app_connection_request_autoid app_connection_request = new app_connection_request_autoid();
				app_connection_request.url = "app_con_req";
				app_connection_request.request = mode;
				app_connection_request.sn_num = num;

				HttpClient client = new HttpClient();
				client.Timeout = TimeSpan.FromSeconds( 10 );

				string serializedApp_connection_request = await Task.Run( () => JsonConvert.SerializeObject( app_connection_request ) );

				var content = new StringContent( serializedApp_connection_request, Encoding.UTF8, "application/json" );

				response resp = new response();
				try {
					HttpResponseMessage result = await client.PostAsync( URL, content );
					if ( result.IsSuccessStatusCode ) {
						await result.Content.ReadAsStringAsync();
						resp = JsonConvert.DeserializeObject<response>( result.Content.ReadAsStringAsync().Result );
					} else {
						resp = no_res;
					}
				} catch ( Exception ) {
					resp = no_res;
				}
				return resp;
			} catch ( Exception ) {
				return no_res;
			}
		}
	}
}
