/*
 * Validates the user's SSID and connection choices before a scan, checks for internet access, and
 * spins three refresh icons while work runs. Popup_Rotation spins the icons in timed stages and
 * checks the shared Enable_Rotation flag between stages. CheckInternetAccess returns 0 when a host
 * is reachable or an HTTP GET succeeds, and 1 otherwise. CheckInput reads the checkbox grids and
 * copies the chosen SSIDs into shared target fields and the inverter list. It then checks the
 * selection counts against the Scan_Target bits, shows an alert and returns false at the first
 * rule broken.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using System.Runtime.CompilerServices;

using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Connectivity;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;

using ModernHttpClient;

using Newtonsoft.Json;

using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;

using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System.Net.Http.Headers;

namespace Modbusbutton3
{
	public partial class WiFi_Control_Center : PopupPage
	{
		async private Task<bool> Popup_Rotation()
		{
			// Only the router image is awaited, but the other two spins have the same duration, so
			// each stage ends for all three at about the same time.
			Image_Refresh_DC1.RelRotateTo(360, 5000);
			Image_Refresh_Inv.RelRotateTo(360, 5000);
			await Image_Refresh_Router.RelRotateTo(360, 5000);
			
			// The flag is read only between stages, so clearing it stops the rotation at the end
			// of the current spin, which can be up to 9 seconds later.
			if (!Enable_Rotation) return true;

			Image_Refresh_DC1.RelRotateTo(360, 3000);
			Image_Refresh_Inv.RelRotateTo(360, 3000);
			await Image_Refresh_Router.RelRotateTo(360, 3000);

			if (!Enable_Rotation) return true;

			Image_Refresh_DC1.RelRotateTo(360, 3000);
			Image_Refresh_Inv.RelRotateTo(360, 3000);
			await Image_Refresh_Router.RotateTo(360, 3000);

			if (!Enable_Rotation) return true;

			Image_Refresh_DC1.RelRotateTo(360, 9000);
			Image_Refresh_Inv.RelRotateTo(360, 9000);
			await Image_Refresh_Router.RelRotateTo(360, 9000);

			if (!Enable_Rotation) return true;

			Image_Refresh_DC1.RelRotateTo(360, 9000);
			Image_Refresh_Inv.RelRotateTo(360, 9000);
			await Image_Refresh_Router.RelRotateTo(360, 9000);

			if (!Enable_Rotation) return true;
			
			return true;
		}
		
		async Task<int> CheckInternetAccess()
		{
			try
			{
				// If the host is reachable, the method returns 0 without making the HTTP request.
				if (await CrossConnectivity.Current.IsReachable("google.com", 5000) == true) return 0;

				string URL = "https://solarportal.example/upgrade/modellist.txt";

				HttpClient Client = new HttpClient(new NativeMessageHandler())
				{
					Timeout = TimeSpan.FromSeconds(10)
				};

				try
				{
					var response = await Client.GetAsync(URL);
					// A non-success status throws here, and the inner catch turns that into 1.
					response.EnsureSuccessStatusCode();

					if (response.IsSuccessStatusCode) return 0;
					else return 1;
				}
				catch(Exception e)
				{
					return 1;
				}
			}
			catch
			{
				return 1;
			}
		}

		async private Task<bool> CheckInput()
		{
			try
			{
				// These count checked boxes per group; the rules below need exactly one per group
				// for most Scan_Target values.
				int DC1_Counter = 0;
				int Inv_Counter = 0;
				int RouterCounter = 0;

				// The lists are cleared first so that choices from an earlier call are not carried
				// over.
				WiFi_Inverter_SSID_List.Clear();
				WiFi_Inverter_SN_List.Clear();
				WiFi_Inverter_PW_List.Clear();

				// If any of the 30 router SSID boxes is checked, the Wi-Fi router box is turned on
				// so the main loop reads the router rows.
				for (int index = 1; index <= 30; index++)
				{
					if (Stack_Router_SSID_Section.FindByName<CheckBox>($"CheckBox_Router_SSID_{index.ToString()}").IsChecked == true)
					{
						CheckBox_WiFiRouter.IsChecked = true;
						break;
					}
				}

				for (int index=1; index<=30; index++)
				{
					// The DC1 and inverter grids have 10 rows each and the router grid has 30.
					// Several inverters may be checked; each one is added to the list, and
					// Target_Inv_SSID keeps the last.
					if (index < 11)
					{
						if (Stack_DC1_SSID_Section.FindByName<CheckBox>($"CheckBox_DC1_SSID_{index.ToString()}").IsChecked)
						{
							Target_DC1_SSID = Stack_Title.FindByName<Label>($"Label_DC1_SSID_{index.ToString()}").Text;

							DC1_Counter++;
							if (DC1_Counter > 1) { await DisplayAlert("", Lang_Display[1], "ok"); return false; }
						}

						if (Stack_Inv_SSID_Section.FindByName<CheckBox>($"CheckBox_Inv_SSID_{index.ToString()}").IsChecked)
						{
							Target_Inv_SSID = Stack_Title.FindByName<Label>($"Label_Inv_SSID_{index.ToString()}").Text;						

							Inv_Counter++;

							WiFi_Inverter_SSID_List.Add(Target_Inv_SSID);
						}
					}

					// Router
					if (CheckBox_WiFiRouter.IsChecked)
					{
						if (Stack_Router_SSID_Section.FindByName<CheckBox>($"CheckBox_Router_SSID_{index.ToString()}").IsChecked)
						{
							Label Label_Target_Router_SSID = Stack_Title.FindByName<Label>($"Label_Router_SSID_{index.ToString()}");

							// A label equal to Lang_Output[19] is stored as "4G" instead of its
							// text.
							if (string.Compare(Label_Target_Router_SSID.Text, Lang_Output[19]) == 0)
							{
								Target_Router_SSID = "4G";
							}
							else
							{
								Target_Router_SSID = Label_Target_Router_SSID.Text;
							}

							RouterCounter++;
							if (RouterCounter > 1) { await DisplayAlert("", Lang_Display[3], "ok"); return false; }
						}
					}
					else if (index==30)
					{
						if (CheckBox_Ethernet.IsChecked)
						{
							Target_Router_SSID = "Ethernet";
							RouterCounter++;
						}

						if (CheckBox_MobileNetwork.IsChecked)
						{
							Target_Router_SSID = "4G";
							RouterCounter++;
						}
					}
				}

				// No items are selected ... alert
				if (((Scan_Target & 8)==8) && ((DC1_Counter + Inv_Counter + RouterCounter) != 1)) { await DisplayAlert("", Lang_Display[5], "ok"); return false; }			
				// With bit 8 set, exactly one selection across all groups is required and the
				// per-group rules are skipped. The inverter count is checked only when bit 1 is
				// clear. For example, Scan_Target 3 with one DC1 and two inverters passes the
				// count checks.
				if ((Scan_Target & 1)==1 && (!((Scan_Target & 8)==8)) && (DC1_Counter != 1)) { await DisplayAlert("", Lang_Display[1], "ok"); return false; }
				if ((Scan_Target & 2)==2 && (!((Scan_Target & 8)==8)) && (!((Scan_Target & 1)==1)) && (Inv_Counter != 1)) { await DisplayAlert("", Lang_Display[2], "ok"); return false; }

				// Router
				if ((Scan_Target & 4)==4 && (!((Scan_Target & 8)==8)))
				{
					if ((!CheckBox_WiFiRouter.IsChecked) && (!CheckBox_Ethernet.IsChecked) && (!CheckBox_MobileNetwork.IsChecked)) { await DisplayAlert("", Lang_Display[15], "ok"); return false; }
					if (RouterCounter != 1) { await DisplayAlert("", Lang_Display[3], "ok"); return false; }
				}

				// Special
				if (Stack_Plant_Type.IsVisible && Picker_Plant_Type.SelectedIndex == 0) { await DisplayAlert("", Lang_Display[4], "ok"); return false; }

				// DC1 or Inv SSID are same
				if ((Scan_Target == (1 | 2)) && (string.Compare(Target_DC1_SSID, Target_Inv_SSID) == 0)) { await DisplayAlert("", Lang_Display[11], "OK"); return false; }

				// DC1 or Router SSID are same
				if ((Scan_Target == (1 | 4)) && (string.Compare(Target_DC1_SSID, Target_Router_SSID) == 0)) { await DisplayAlert("", Lang_Display[11], "OK"); return false; }

				// Inv or Router SSID are same
				if ((Scan_Target == (2 | 4)) && (string.Compare(Target_Inv_SSID, Target_Router_SSID) == 0)) { await DisplayAlert("", Lang_Display[11], "OK"); return false; }

				// DC1 or Inv or Router SSID are same
				if ((Scan_Target == (1 | 2 | 4)) && ((string.Compare(Target_DC1_SSID, Target_Inv_SSID) == 0) || (string.Compare(Target_Inv_SSID, Target_Router_SSID) == 0) || (string.Compare(Target_DC1_SSID, Target_Router_SSID) == 0))) { await DisplayAlert("", Lang_Display[11], "OK"); return false; }
			}
			catch
			{
			}

			// Exceptions caught above also end here and return true.
			return true;
		}

	}
}
