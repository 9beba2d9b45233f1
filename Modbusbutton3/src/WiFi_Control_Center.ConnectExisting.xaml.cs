/*
 * Connects the phone to a named Wi-Fi network for the Wi-Fi popup, and lets the user refresh the
 * scanned SSID list. The password comes from the user's pending entry, the saved history or a
 * fixed fallback. Connect_Existed_SSID reads and rewrites shared instance state (Update_Password,
 * Need_Try_Default_PW, First_Try, Temp_Password, Is_Trying_Connect), so repeated calls move from
 * the history password to the fallback. On Android 10 and later it asks ConnectivityManager for a
 * network through a WifiNetworkSpecifier and polls Is_Trying_Connect for up to 60 seconds. On
 * older versions it adds or enables a WifiConfiguration through WiFi and returns that network id.
 * Markers appended to Settings.Log_B2 and Settings.Log_Item_Scan record which branch ran.
 */
using Android;
using Android.Content;
using Android.Locations;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Android.Runtime;
using Modbusbutton3;
using Plugin.Settings;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
	public partial class WiFi_Control_Center : PopupPage
	{
		/// <summary>
		/// Returns a legacy network id on Android 9 and lower, or -2 on Android 10 and later, where
		/// a specifier request has no id. It returns -1 when type is 2 and only the fallback
		/// password is left, or when no saved network matched and nothing was added. When the
		/// attempt fails, Temp_Password and Update_Password tell the caller's next call which
		/// password to try next.
		/// </summary>
		async Task<int> Connect_Existed_SSID(string SSID, int type)
		{
			string Target_Mac = "";
			Settings.Log_B2 += "4-";
			// An empty Target_Mac means the specifier requests below match on SSID only. A
			// non-empty value must parse with MacAddress.FromString.
			Target_Mac = await GetWiFiBssidFromSsid(SSID);

			int Selected_Network_ID;

			Settings.Log_B2 += "5-";
			Settings.Log_Item_Scan += "a9-";

			// Drops the current association before any branch runs. The legacy branches disconnect
			// again just before EnableNetwork.
			WiFi.Disconnect();
			Selected_Network_ID = -1;

			try
            {
				// The capability string is looked up only for the target router, and only the
				// legacy branch that adds a new configuration reads it. There is no break, so if
				// the SSID appears twice in the scan lists, the last entry wins.
				if (string.Compare(SSID, Target_Router_SSID) == 0)
				{
					for (int i = 0; i < WiFi_Scan_SSID_List.Count; i++)
					{
						if (string.Compare(SSID, WiFi_Scan_SSID_List[i]) == 0)
						{
							Settings.Log_Item_Scan += "a10-";
							Target_Router_Capability = WiFi_Scan_Capability_List[i];
						}
					}
				}
				
				// ConfiguredNetworks can be null, so this polls once a second with no upper limit.
				// The call stays suspended until the list becomes readable.
				while(WiFi.ConfiguredNetworks == null)
				{
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }

                // Configured SSIDs are stored wrapped in double quotes. For example, SSID MyNet
                // matches only the stored value "MyNet" with quotes. A miss leaves
                // Selected_Network_ID at -1.
                for (int i = 0; i < WiFi.ConfiguredNetworks.Count; i++)
                {
                    if (string.Compare(WiFi.ConfiguredNetworks[i].Ssid, "\"" + SSID + "\"") == 0)
                    {
						Settings.Log_Item_Scan += "a11-";
                        Selected_Network_ID = WiFi.ConfiguredNetworks[i].NetworkId;
                        break;
                    }
                }

                Settings.Log_Item_Scan += "a12-";
				Settings.Log_B2 += "6-";

				// Enters the fallback-password path in two cases. The first is when there is no
				// pending user password and no saved network. The second is when a previous call
				// armed Need_Try_Default_PW and type is not 2. A saved network with no pending
				// password falls through to the branches further down instead.
				if ((Update_Password == "" && Selected_Network_ID == -1) || (Need_Try_Default_PW == true && type != 2))
				{
                    Settings.Log_B2 += "7-";
                    Settings.Log_Item_Scan += "a13-";
					// Only the first attempt, or the attempt right after a history password was
					// tried, picks a new password. Otherwise the Android 10 branch below retries
					// the history password.
					if (First_Try == true  || Need_Try_Default_PW == true)
					{
                        Settings.Log_B2 += "8-";
                        Settings.Log_Item_Scan += "a14-";
                        First_Try = false;
                        // Worked sequence: the history holds "abc" and the flag is false, so this
                        // call tries "abc" and sets the flag. On the next call the flag is true,
                        // so that call takes the else branch, clears the flag and tries the fixed
                        // fallback.
                        string Temp_Pswd = Get_Passowrd_From_History(type, SSID);
						if (Temp_Pswd != "" && Need_Try_Default_PW == false)
						{
                            Settings.Log_B2 += "9-";
                            Settings.Log_Item_Scan += "a15-";
                            Need_Try_Default_PW = true;
							Update_Password = Temp_Pswd;
						}
						else
						{
                            Settings.Log_B2 += "10-";
                            Settings.Log_Item_Scan += "a16-";
                            Need_Try_Default_PW = false;
                            // Type 2 never uses the fixed fallback. The method returns -1 with the
                            // flag already cleared and Update_Password unchanged.
                            if (type == 2)
                                return -1;
							Update_Password = "<DEFAULT_DEVICE_PASSWORD>";
						}
                        // From Android 10 on, apps cannot add configured networks, so the
                        // connection is requested through a network specifier.
                        if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Q)
						{
                            Settings.Log_B2 += "11-";
                            Settings.Log_Item_Scan += "a17-";
                            // For Android Version 10 or Later
                            if (Target_Mac != "")
							{
                                Settings.Log_B2 += "12-";
                                // Pinning the BSSID restricts the request to the access point
                                // found for this SSID rather than any network with the same name.
                                var specifier = new WifiNetworkSpecifier.Builder()
                            .SetSsid(SSID)
                            .SetWpa2Passphrase(Update_Password)
                            .SetBssid(Android.Net.MacAddress.FromString(Target_Mac))
                            .Build();



                                var networkRequest = new NetworkRequest.Builder()
	                                .AddTransportType(Android.Net.TransportType.Wifi)
	                                .SetNetworkSpecifier(specifier)
	                                .Build();

                                // The callback does nothing. Success or timeout is seen only
                                // through Is_Trying_Connect, which this method sets and only other
                                // code clears.
                                var networkCallback = new NetworkCallback
                                {
                                    NetworkAvailable = (network) =>
                                    {
                                    }
                                };
                                Settings.Log_Item_Scan += "a18-";
                                // Set before RequestNetwork so that a quick result clearing the
                                // flag is not overwritten.
                                Is_Trying_Connect = true;

                                var manager = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Context.ConnectivityService);
                                manager.RequestNetwork(networkRequest, networkCallback);
                            }
							else
							{
                                Settings.Log_B2 += "13-";
                                var specifier = new WifiNetworkSpecifier.Builder()
                            .SetSsid(SSID)
                            .SetWpa2Passphrase(Update_Password)
                            .Build();

                                var networkRequest = new NetworkRequest.Builder()
    .AddTransportType(Android.Net.TransportType.Wifi)
    .SetNetworkSpecifier(specifier)
    .Build();

                                var networkCallback = new NetworkCallback
                                {
                                    NetworkAvailable = (network) =>
                                    {
                                    }
                                };

                                Settings.Log_Item_Scan += "a18-";
                                Is_Trying_Connect = true;

                                var manager = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Context.ConnectivityService);
                                
								manager.RequestNetwork(networkRequest, networkCallback);

							}
							
							Settings.Log_B2 += "14-";
							// Waits at most 60 one-second steps and stops early once
							// Is_Trying_Connect is false. A timeout does not throw, and the method
							// goes on as if the request finished.
							for (int i = 0; i < 60; i++)
							{
								if (Is_Trying_Connect == false)
									break;
								await Task.Delay(TimeSpan.FromSeconds(1));
							}

							// Temp_Password keeps the password just tried. Update_Password is
							// cleared so the next call does not treat it as a pending user entry.
							Temp_Password = Update_Password;
							Update_Password = "";
							Settings.Log_Item_Scan += "a19-";
						}
                        else
						{
                            Settings.Log_B2 += "15-";
                            Settings.Log_Item_Scan += "a20-";
                            // The legacy configuration needs both the SSID and the pre-shared key
                            // wrapped in double quotes.
                            var config = new WifiConfiguration();
							config.Ssid = "\"" + SSID + "\"";
							config.AllowedKeyManagement.Set((int)KeyManagementType.WpaPsk);
							config.PreSharedKey = "\"" + Update_Password + "\"";

							// AddNetwork returns -1 when the platform rejects the configuration.
							// That -1 is then passed to EnableNetwork and returned to the caller.
							Selected_Network_ID = WiFi.AddNetwork(config);
							WiFi.SaveConfiguration();
							Temp_Password = Update_Password;
							Update_Password = "";
							WiFi.Disconnect();
							WiFi.EnableNetwork(Selected_Network_ID, true);
						}
                        Settings.Log_B2 += "16-";
                        Settings.Log_Item_Scan += "a21-";
					}
					else if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Q)
					{
						// Reached only on Android 10 and later when neither First_Try nor
						// Need_Try_Default_PW is set: the history password is tried again. On
						// older versions nothing is attempted here.
						Settings.Log_B2 += "17-";
						string Temp_UpdatePassword = Get_Passowrd_From_History(type, SSID);
						if (Temp_UpdatePassword != "")
						{
                            Settings.Log_B2 += "18-";
                            Settings.Log_Item_Scan += "aa23-";
                            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Q)
							{
                                Settings.Log_B2 += "19-";
                                if (Target_Mac != "")
                                {
                                    Settings.Log_B2 += "20-";
                                    Settings.Log_Item_Scan += "aa24-";
                                    var specifier = new WifiNetworkSpecifier.Builder()
                                .SetSsid(SSID)
                                .SetWpa2Passphrase(Temp_UpdatePassword)
                                .SetBssid(Android.Net.MacAddress.FromString(Target_Mac))
                                .Build();

                                    var networkRequest = new NetworkRequest.Builder()
                                        .AddTransportType(Android.Net.TransportType.Wifi)
                                        .SetNetworkSpecifier(specifier)
                                        .Build();

                                    var networkCallback = new NetworkCallback
                                    {
                                        NetworkAvailable = (network) =>
                                        {
                                        }
                                    };

                                    Is_Trying_Connect = true;
                                    ((ConnectivityManager)(Android.App.Application.Context.GetSystemService(Context.ConnectivityService))).RequestNetwork(networkRequest, networkCallback);
                                    Settings.Log_Item_Scan += "aa25-";
                                }
                                else
                                {
                                    Settings.Log_B2 += "21-";
                                    Settings.Log_Item_Scan += "aa24-";
                                    var specifier = new WifiNetworkSpecifier.Builder()
                                    .SetSsid(SSID)
                                    .SetWpa2Passphrase(Temp_UpdatePassword)
                                    .Build();

                                    var networkRequest = new NetworkRequest.Builder()
                                        .AddTransportType(Android.Net.TransportType.Wifi)
                                        .SetNetworkSpecifier(specifier)
                                        .Build();

                                    var networkCallback = new NetworkCallback
                                    {
                                        NetworkAvailable = (network) =>
                                        {
                                        }
                                    };

                                    Is_Trying_Connect = true;
                                    ((ConnectivityManager)(Android.App.Application.Context.GetSystemService(Context.ConnectivityService))).RequestNetwork(networkRequest, networkCallback);
                                    Settings.Log_Item_Scan += "aa25-";
                                }
                            }
                            // Same bounded 60-second wait as above, keyed on Is_Trying_Connect.
                            for (int i = 0; i < 60; i++)
							{
								if (Is_Trying_Connect == false)
									break;
								await Task.Delay(TimeSpan.FromSeconds(1));
							}

							// Update_Password is left unchanged on this path; only Temp_Password
							// records the history password that was tried.
							Temp_Password = Temp_UpdatePassword;
							Settings.Log_Item_Scan += "aa26-";
							Settings.Log_Item_Scan += "aa22-";
							Settings.Log_B2 += "22-";
						}

						Temp_UpdatePassword = null;
					}

					// Overrides any id found earlier, so on Android 10 and later the caller always
					// gets -2 from this path.
					if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Q)
					{
						Settings.Log_B2 += "23-";
						Selected_Network_ID = -2;
					}

					return Selected_Network_ID;
				}
				else if (Update_Password != "")
				{
					// A pending password from the user takes priority over the history whenever
					// the fallback path above was not chosen.
					Settings.Log_Item_Scan += "a23-";
					if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Q)
					{
						if (Target_Mac != "")
						{
                            Settings.Log_Item_Scan += "a24-";
                            var specifier = new WifiNetworkSpecifier.Builder()
                        .SetSsid(SSID)
                        .SetWpa2Passphrase(Update_Password)
                        .SetBssid(Android.Net.MacAddress.FromString(Target_Mac))
                        .Build();

                            var networkRequest = new NetworkRequest.Builder()
                                .AddTransportType(Android.Net.TransportType.Wifi)
                                .SetNetworkSpecifier(specifier)
                                .Build();

                            var networkCallback = new NetworkCallback
                            {
                                NetworkAvailable = (network) =>
                                {
                                }
                            };

                            // Same specifier request as above, using the user's pending password
                            // instead of a history or fallback one.
                            Is_Trying_Connect = true;
                            ((ConnectivityManager)(Android.App.Application.Context.GetSystemService(Context.ConnectivityService))).RequestNetwork(networkRequest, networkCallback);
                        }
						else
						{
                            Settings.Log_Item_Scan += "a24-";
                            var specifier = new WifiNetworkSpecifier.Builder()
                            .SetSsid(SSID)
                            .SetWpa2Passphrase(Update_Password)
                            .Build();

                            var networkRequest = new NetworkRequest.Builder()
                                .AddTransportType(Android.Net.TransportType.Wifi)
                                .SetNetworkSpecifier(specifier)
                                .Build();

                            var networkCallback = new NetworkCallback
                            {
                                NetworkAvailable = (network) =>
                                {
                                }
                            };

                            Is_Trying_Connect = true;
                            ((ConnectivityManager)(Android.App.Application.Context.GetSystemService(Context.ConnectivityService))).RequestNetwork(networkRequest, networkCallback);
                        }
                        Settings.Log_Item_Scan += "a25-";
                        for (int i = 0; i < 60; i++)
                        {
							if (Is_Trying_Connect == false)
								break;
							await Task.Delay(TimeSpan.FromSeconds(1));
						}
						Temp_Password = Update_Password;
						Update_Password = "";
						Settings.Log_Item_Scan += "a26-";
					}
					else
					{
                        Settings.Log_Item_Scan += "a27-";
                        // On the legacy path, an existing saved configuration is removed before a
                        // new one is added with the new password.
                        if (Selected_Network_ID != -1)
						{
							Settings.Log_Item_Scan += "a28-";
                            // RemoveNetwork returns false when the platform refuses the removal.
                            // The alert is shown, gosetting is called and the alert is shown
                            // again, after which the method still adds a new configuration.
                            if (!WiFi.RemoveNetwork(Selected_Network_ID))
							{
								await Application.Current.MainPage.DisplayAlert("", Lang_Display[10] + "\n" + SSID, "ok");
								
								new Modbus().gosetting();
								await Application.Current.MainPage.DisplayAlert("", Lang_Display[10] + "\n" + SSID, "ok");

							}
						}

						Settings.Log_Item_Scan += "a29-";
                        var config = new WifiConfiguration();
						config.Ssid = "\"" + SSID + "\"";

						// For the target router, the scanned capability string chooses the key
						// management. A capability with neither WEP nor WPA gets
						// KeyManagementType.None and no key. Other SSIDs are always treated as
						// WPA-PSK.
						if (string.Compare(SSID, Target_Router_SSID) == 0)
						{
							
							if (Target_Router_Capability.Contains("WEP") || Target_Router_Capability.Contains("wep"))
							{
								config.AllowedKeyManagement.Set((int)KeyManagementType.WpaEap);
								config.PreSharedKey = "\"" + Update_Password + "\"";
							}
							else if (Target_Router_Capability.Contains("WPA") || Target_Router_Capability.Contains("wpa"))
							{
								config.AllowedKeyManagement.Set((int)KeyManagementType.WpaPsk);
								config.PreSharedKey = "\"" + Update_Password + "\"";
							}
							else
							{
								config.AllowedKeyManagement.Set((int)KeyManagementType.None);
							}
						}
						else
						{
							config.AllowedKeyManagement.Set((int)KeyManagementType.WpaPsk);
							config.PreSharedKey = "\"" + Update_Password + "\"";
						}

						Global.Debug_Msg_PW += "Connect_Existed_SSID2" + SSID + "\n";
						// SaveConfiguration persists the new entry. Disconnect followed by
						// EnableNetwork with true makes it the network to join and disables the
						// others.
						Selected_Network_ID = WiFi.AddNetwork(config);
						WiFi.SaveConfiguration();
						Temp_Password = Update_Password;
						Update_Password = "";
						WiFi.Disconnect();
						WiFi.EnableNetwork(Selected_Network_ID, true);
					}
				}
				else if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Q)
				{
					// Android 10 and later with a saved network and no pending password: only a
					// history password can be used here. With an empty history entry, no request
					// is made.
					string Temp_Str = Get_Passowrd_From_History(type, SSID);
					
					if (Temp_Str != "")
					{
						if (Target_Mac != "")
						{
							// For Android Version 10 or Later
							var specifier = new WifiNetworkSpecifier.Builder()
						.SetSsid(SSID)
						.SetWpa2Passphrase(Temp_Str)
						.SetBssid(Android.Net.MacAddress.FromString(Target_Mac))
						.Build();


							var networkRequest = new NetworkRequest.Builder()
								.AddTransportType(Android.Net.TransportType.Wifi)
								.SetNetworkSpecifier(specifier)
								.Build();

							var networkCallback = new NetworkCallback
							{
								NetworkAvailable = (network) =>
								{
								}
							};

							Is_Trying_Connect = true;
							((ConnectivityManager)(Android.App.Application.Context.GetSystemService(Context.ConnectivityService))).RequestNetwork(networkRequest, networkCallback);
						}
						else
						{
							// For Android Version 10 or Later
							var specifier = new WifiNetworkSpecifier.Builder()
						.SetSsid(SSID)
						.SetWpa2Passphrase(Temp_Str)
						.Build();

							var networkRequest = new NetworkRequest.Builder()
								.AddTransportType(Android.Net.TransportType.Wifi)
								.SetNetworkSpecifier(specifier)
								.Build();

							var networkCallback = new NetworkCallback
							{
								NetworkAvailable = (network) =>
								{
								}
							};

							Is_Trying_Connect = true;
							((ConnectivityManager)(Android.App.Application.Context.GetSystemService(Context.ConnectivityService))).RequestNetwork(networkRequest, networkCallback);
						}
						// Same bounded wait. Update_Password is cleared afterwards even though
						// this path did not use it.
						for (int i = 0; i < 60; i++)
						{
							if (Is_Trying_Connect == false)
								break;
							await Task.Delay(TimeSpan.FromSeconds(1));
						}
						Temp_Password = Temp_Str;
						Update_Password = "";
						Settings.Log_Item_Scan += "a19-";
					}

					Settings.Log_Item_Scan += "a30-";
                    Temp_Str = null;
				}
				else
				{
					Settings.Log_Item_Scan += "a31-";

                    // Legacy path with a saved network and no pending password: the saved
                    // configuration is reused as it is. The history is read only to fill
                    // Temp_Password, which keeps its old value when the history is empty.
                    string Update_Password2 = Get_Passowrd_From_History(type, SSID);
                    if (Update_Password2 != "")
						Temp_Password = Update_Password2;
					WiFi.Disconnect();
					// Selected_Network_ID is the id of the saved configuration that matched
					// earlier, which this path re-enables as the network to join.
					WiFi.EnableNetwork(Selected_Network_ID, true);
				}

				// Converts every Android 10+ result that reaches this point into -2, because
				// specifier requests produce no network id.
				if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Q)
				{
					Settings.Log_Item_Scan += "a32-";
					Selected_Network_ID = -2;
				}
                
				return Selected_Network_ID;
			}
			catch (Exception ex)
			{
                // The full exception text is shown to the user. The method then returns whatever
                // id was set before the throw: -1 or a saved or added id, never -2, because -2 is
                // assigned only at the end of a branch.
                Settings.Log_Item_Scan += "a33-";
                await DisplayAlert("A", ex.ToString(), "ok");
			}

			return Selected_Network_ID;
		}

        /// <summary>
        /// async void, as an event handler must be. Exceptions from Refresh_SSID are not caught
        /// here.
        /// </summary>
        async void Btn_Refresh_SSID_Click(object sender, EventArgs e)
        {
            Settings.Log_Item_11 += "W1-";
            // Ignores the tap while a device password check is running, so a refresh cannot start
            // in the middle of it.
            if (Is_Checking_Device_Password)
            {
                Settings.Log_Item_11 += "W2-";
                return;
            }

            await Refresh_SSID();
        }
    }
}
