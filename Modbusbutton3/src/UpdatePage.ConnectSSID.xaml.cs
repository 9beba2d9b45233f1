/*
 * Moves the phone onto a named Wi-Fi network, first setting up the radios and then trying
 * passwords until test_inv reports success. Connect_To_SSID drives the flow. It calls
 * Display_4G_Warning to switch Wi-Fi on and get mobile data turned off. It then tries the saved
 * network, the given password, a fixed default and finally passwords typed into the
 * WiFi_Password_Input popup. On Android 10 and later each attempt goes through
 * Connect_To_SSID_Android10, which files a network request and waits on the static
 * Is_Trying_Connect flag; older versions add and enable a WifiConfiguration directly.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Plugin.Geolocator;

namespace Modbusbutton3
{
	public partial class UpdatePage : ContentPage
	{
		/// <summary>
		/// Sets the radios for the caller: false asks for Wi-Fi on and mobile data off, true for
		/// Wi-Fi off and mobile data on. While the data state is wrong the user is asked again.
		/// Opening settings returns at once, so the state is re-read and the sheet shown again. Any
		/// other answer, including the "already" button, ends the loop without checking the state
		/// again. Each branch appends a marker to Settings.Log_Item_Scan, and exceptions are
		/// swallowed.
		/// </summary>
		private async Task Display_4G_Warning(bool Want_4G_On)
		{
			Settings.Log_Item_Scan = Settings.Log_Item_Scan + "Display_4G_Warning ---";
			try
			{
				Settings.Log_Item_Scan = Settings.Log_Item_Scan + "D1 -";
				Page temp_page = new Page();
				if (Want_4G_On == false)
				{
					Settings.Log_Item_Scan = Settings.Log_Item_Scan + "D2 -";
					await Set_WiFI_Enable(true);
					if (IsMobileDataEnabled() == true)
					{
						Settings.Log_Item_Scan = Settings.Log_Item_Scan + "D3 -";
						while (IsMobileDataEnabled() == true)
						{
							Settings.Log_Item_Scan = Settings.Log_Item_Scan + "D4 -";
							string In_Feedback = await Application.Current.MainPage.DisplayActionSheet("To continue the process, mobile data has to be turned off", null, null, "Go to setting to turn off", "It is already turned off");
							if (In_Feedback == "Go to setting to turn off")
							{
								Settings.Log_Item_Scan = Settings.Log_Item_Scan + "D5 -";
								// The NewTask flag is needed because the activity is started from
								// the application context rather than from an activity.
								Intent intent = new Intent(Android.Provider.Settings.ActionWirelessSettings);
								intent.AddFlags(ActivityFlags.NewTask);
								intent.AddFlags(ActivityFlags.MultipleTask);
								Android.App.Application.Context.StartActivity(intent);
							}
							else
							{
								Settings.Log_Item_Scan = Settings.Log_Item_Scan + "D6 -";
								break;
							}
						}
					}
					else
					{
						Settings.Log_Item_Scan = Settings.Log_Item_Scan + "D7 -";
					}
				}
				else
				{
					Settings.Log_Item_Scan = Settings.Log_Item_Scan + "D8 -";
					await Set_WiFI_Enable(false);
					if (IsMobileDataEnabled() == true)
					{
						Settings.Log_Item_Scan = Settings.Log_Item_Scan + "D9 -";
					}
					else
					{
						Settings.Log_Item_Scan = Settings.Log_Item_Scan + "D10 -";
						while (IsMobileDataEnabled() == false)
						{
							Settings.Log_Item_Scan = Settings.Log_Item_Scan + "D11 -";
							string In_Feedback = await Application.Current.MainPage.DisplayActionSheet("To continue the process, mobile data has to be turned on", null, null, "Go to setting to turn on", "It is already turned on");
							if (In_Feedback == "Go to setting to turn on")
							{
								Settings.Log_Item_Scan = Settings.Log_Item_Scan + "D12 -";
								Intent intent = new Intent(Android.Provider.Settings.ActionWirelessSettings);
								intent.AddFlags(ActivityFlags.NewTask);
								intent.AddFlags(ActivityFlags.MultipleTask);
								Android.App.Application.Context.StartActivity(intent);
							}
							else
							{
								Settings.Log_Item_Scan = Settings.Log_Item_Scan + "D13 -";
								break;
							}
						}
					}
				}
			}
			catch
			{
				Settings.Log_Item_Scan = Settings.Log_Item_Scan + "D4 -";
			}
			Settings.Log_Item_Scan = Settings.Log_Item_Scan + "D15 -";
		}
		/// <summary>
		/// Returns 0 when connected, 1 on any exception, and 2 when the user picks the try-another
		/// option. Passwords are tried in order: the saved network, PW, the default, then user
		/// input until test_inv succeeds.
		/// </summary>
		private async Task<int> Connect_To_SSID(string SSID, string PW)
		{
			try
			{
				WifiManager wifiManager = Android.App.Application.Context.GetSystemService(Context.WifiService) as WifiManager;
				// Both static fields get the target SSID before any attempt is made.
				UpdatePage.Target_SSID = SSID;
				WiFi_Control_Center.Target_Update_SSID = SSID;
				await Display_4G_Warning(false);
				// Polls once per second, with no time limit, until the configured-network list is
				// non-null.
				while (wifiManager.ConfiguredNetworks == null)
				{
					await Task.Delay(TimeSpan.FromSeconds(1));
				}
				int Use_Networkid = -1;
				for (int i = 0; i < wifiManager.ConfiguredNetworks.Count; i++)
				{
					// Android keeps configured SSIDs wrapped in double quotes, so for SSID Pump01
					// the match is against "\"Pump01\""; the first match wins.
					if (String.Compare(wifiManager.ConfiguredNetworks[i].Ssid, "\"" + SSID + "\"") == 0)
					{
						Use_Networkid = wifiManager.ConfiguredNetworks[i].NetworkId;
						break;
					}
				}
				wifiManager.Disconnect();
				// The saved-network shortcut is used only below Android 10 and only when the SSID
				// was found; on Android 10 and later the flow goes straight to the password
				// attempts.
				if (Build.VERSION.SdkInt < BuildVersionCodes.Q && Use_Networkid != -1)
				{
					// Passing true to EnableNetwork also disables the other configured networks.
					wifiManager.EnableNetwork(Use_Networkid, true);
					wifiManager.Reconnect();
					if (await test_inv() == true)
					{
						return 0;
					}
				}
				// An empty PW skips this attempt and goes straight to the default password.
				if (PW != "")
				{
					if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
					{
						await Connect_To_SSID_Android10(SSID, PW);
						if (await test_inv() == true)
						{
							return 0;
						}
					}
					else
					{
						// WifiConfiguration expects the SSID and passphrase in quotes; a new entry
						// is added and saved each time, even if one for this SSID already exists.
						WifiConfiguration wifiConfiguration_Ori = new WifiConfiguration();
						wifiConfiguration_Ori.Ssid = "\"" + SSID + "\"";
						wifiConfiguration_Ori.PreSharedKey = "\"" + PW + "\"";
						wifiConfiguration_Ori.AllowedKeyManagement.Set((int)KeyManagementType.WpaPsk);
						Use_Networkid = wifiManager.AddNetwork(wifiConfiguration_Ori);
						wifiManager.SaveConfiguration();
						wifiManager.EnableNetwork(Use_Networkid, true);
						wifiManager.Reconnect();
						if (await test_inv() == true)
						{
							return 0;
						}
					}
				}
				// This is the last automatic attempt before the user is asked, and it uses the
				// same per-version steps as above.
				PW = "<DEFAULT_WIFI_PASSWORD>";
				if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
				{
					await Connect_To_SSID_Android10(SSID, PW);
					if (await test_inv() == true)
					{
						return 0;
					}
				}
				else
				{
					WifiConfiguration wifiConfiguration_Ori = new WifiConfiguration();
					wifiConfiguration_Ori.Ssid = "\"" + SSID + "\"";
					wifiConfiguration_Ori.PreSharedKey = "\"" + PW + "\"";
					wifiConfiguration_Ori.AllowedKeyManagement.Set((int)KeyManagementType.WpaPsk);
					Use_Networkid = wifiManager.AddNetwork(wifiConfiguration_Ori);
					wifiManager.SaveConfiguration();
					wifiManager.EnableNetwork(Use_Networkid, true);
					wifiManager.Reconnect();
					if (await test_inv() == true)
					{
						return 0;
					}
				}
				// The popup repeats until test_inv succeeds. Its static Is_Waiting_User is polled
				// every second, and the answer "XXX_Try_Another_XXX" returns 2 at once.
				if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
				{
					do
					{
						await Navigation.PushPopupAsync(new WiFi_Password_Input());
						while (WiFi_Password_Input.Is_Waiting_User == true)
						{
							await Task.Delay(TimeSpan.FromSeconds(1));
						}
						if (WiFi_Password_Input.Input_Pwd == "XXX_Try_Another_XXX")
						{
							return 2;
						}
						PW = WiFi_Password_Input.Input_Pwd;
						await Connect_To_SSID_Android10(SSID, PW);
					}
					while (await test_inv() == false);
				}
				else
				{
					do
					{
						// The saved entry is looked up again and removed before each new password
						// is added; if the SSID is not found, Use_Networkid keeps its last value.
						for (int i = 0; i < wifiManager.ConfiguredNetworks.Count; i++)
						{
							if (String.Compare(wifiManager.ConfiguredNetworks[i].Ssid, "\"" + SSID + "\"") == 0)
							{
								Use_Networkid = wifiManager.ConfiguredNetworks[i].NetworkId;
								break;
							}
						}
						// When removal fails, the message Lang_Display[47] with the SSID is shown
						// before and after gosetting on a new Modbus instance, and the popup still
						// follows.
						if (!wifiManager.RemoveNetwork(Use_Networkid))
						{
							await Application.Current.MainPage.DisplayAlert("", Lang_Display[47] + '\n' + SSID, "ok");
							Modbus temp_modbus = new Modbus();
							temp_modbus.gosetting();
							await Application.Current.MainPage.DisplayAlert("", Lang_Display[47] + '\n' + SSID, "ok");
						}
						await Navigation.PushPopupAsync(new WiFi_Password_Input());
						while (WiFi_Password_Input.Is_Waiting_User == true)
						{
							await Task.Delay(TimeSpan.FromSeconds(1));
						}
						if (WiFi_Password_Input.Input_Pwd == "XXX_Try_Another_XXX")
						{
							return 2;
						}
						WifiConfiguration wifiConfiguration_Ori = new WifiConfiguration();
						wifiConfiguration_Ori.Ssid = "\"" + SSID + "\"";
						PW = WiFi_Password_Input.Input_Pwd;
						wifiConfiguration_Ori.PreSharedKey = "\"" + PW + "\"";
						wifiConfiguration_Ori.AllowedKeyManagement.Set((int)KeyManagementType.WpaPsk);
						Use_Networkid = wifiManager.AddNetwork(wifiConfiguration_Ori);
						wifiManager.SaveConfiguration();
						// Unlike the earlier attempts, this one disconnects and enables the
						// network without calling Reconnect.
						wifiManager.Disconnect();
						wifiManager.EnableNetwork(Use_Networkid, true);
					}
					while (await test_inv() == false);
				}
			}
			catch
			{
				// Any exception, including one from a popup or the Wi-Fi service, ends the whole
				// attempt with 1.
				return 1;
			}
			// Reached only when a retry loop exits, which happens once test_inv returns true.
			return 0;
		}
		/// <summary>
		/// Asks ConnectivityManager for a Wi-Fi network matching the SSID and WPA2 passphrase. When
		/// GetWiFiBssidFromSsid returns a non-empty MAC, the request is also pinned to that access
		/// point; otherwise any access point with that SSID can match.
		/// </summary>
		public async Task Connect_To_SSID_Android10(string SSID, string PW)
		{
			new WiFi_Control_Center();
			string Use_AP_Mac = await WiFi_Control_Center.GetWiFiBssidFromSsid(SSID);
			if (Use_AP_Mac != "")
			{
				var s = new WifiNetworkSpecifier.Builder().SetSsid(SSID).SetWpa2Passphrase(PW).SetBssid(Android.Net.MacAddress.FromString(Use_AP_Mac)).Build();
				var nr = new NetworkRequest.Builder().AddTransportType(TransportType.Wifi).SetNetworkSpecifier(s).Build();
				// The NetworkAvailable callback does nothing, so the caller judges success
				// afterwards through test_inv.
				var networkCallback = new NetworkCallback()
				{
					NetworkAvailable = (network) =>
					{
                        // Code to execute when a suitable network is found
                    }
				};
				UpdatePage.Is_Trying_Connect = true;
				var cm = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Context.ConnectivityService);
				cm.RequestNetwork(nr, networkCallback);
			}
			else
			{
				var s = new WifiNetworkSpecifier.Builder().SetSsid(SSID).SetWpa2Passphrase(PW).Build();
				var nr = new NetworkRequest.Builder().AddTransportType(TransportType.Wifi).SetNetworkSpecifier(s).Build();
				var networkCallback = new NetworkCallback()
				{
					NetworkAvailable = (network) =>
					{
                        // Code to execute when a suitable network is found
                    }
				};
				UpdatePage.Is_Trying_Connect = true;
				var cm = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Context.ConnectivityService);
				cm.RequestNetwork(nr, networkCallback);
			}
			// Waits in one-second steps, ending after 60 steps or as soon as Is_Trying_Connect
			// reads false; nothing in this method clears the flag.
			for (int i2 = 0; Is_Trying_Connect == true && i2 < 60; i2++)
			{
				await Task.Delay(TimeSpan.FromSeconds(1));
			}
		}
		/// <summary>
		/// Switches the Wi-Fi radio and pauses one second. The bool result of SetWifiEnabled is
		/// ignored and any exception is swallowed, so callers get no sign of failure.
		/// </summary>
		static public async Task Set_WiFI_Enable(bool enabled)
		{
			try
			{
				((WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService)).SetWifiEnabled(enabled);
				await Task.Delay(1000);
			}
			catch { }
		}
	}
}
