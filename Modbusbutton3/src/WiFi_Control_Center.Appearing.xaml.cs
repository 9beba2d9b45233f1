/*
 * Prepares the WiFi popup each time it appears, then starts a network search. On Android 6.0 (API
 * 23) and later it first asks the user to turn on the GPS provider, for up to five rounds. It then
 * waits for a position fix, with no limit on how many times it retries. Next it splits the saved
 * comma-separated SSID and password lists and sets the notification labels from the Scan_Target
 * bits. Last it calls Refresh_SSID, which shows a busy state while a search runs and then shows
 * the connection choices. Static helpers look up a BSSID by SSID, a network callback binds the
 * whole process to a newly available network, and two small data classes hold RS485 and request
 * info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using Plugin.Geolocator;

using Plugin.Geolocator.Abstractions;

namespace Modbusbutton3
{
	public partial class WiFi_Control_Center : PopupPage
	{
        /// <summary>
        /// This is async void, so callers can't await it. The outer catch swallows any failure, so
        /// a null Settings list or a missing label silently skips the rest, including Refresh_SSID.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                Is_Selecting_Device = true;

                if (Global.WiFi_Control_Center_Need_Show_Cancel == true)
                {
                    Button_Cancel.IsVisible = true;
                }
                else
                {
                    Button_Cancel.IsVisible = false;
                }

                base.OnAppearing();

                // Counts the GPS prompt rounds so the settings loop stops after five, even if GPS
                // is still off.
                int cnt = 0;
                Android.Locations.LocationManager locationManager;
                Position position;

                try
                {
                    // Each stage appends a marker to Log_GPS. For example, if GPS is already on
                    // and the first request returns a position, the log reads "3-4-7-".
                    Settings.Log_GPS += "\n-----";
                    Settings.Log_GPS += (DateTime.Now).ToString();
                    Settings.Log_GPS += "-----\n";

                    locationManager = (Android.Locations.LocationManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.LocationService);

                    // Before API 23 the provider check is skipped and the position is requested at
                    // once.
                    if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M)
                    {
                        // Each round shows the alert, opens the location settings screen as a new
                        // task, and shows the alert again so the user can come back before the
                        // provider is checked again.
                        while (!locationManager.IsProviderEnabled(Android.Locations.LocationManager.GpsProvider) && cnt < 5)
                        {
                            cnt++;
                            Settings.Log_GPS += "1-";
                            await DisplayAlert("", Lang_Output[14], "OK");
                            Android.Content.Intent intent = new Android.Content.Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                            Android.Content.Intent intentA = new Android.Content.Intent(Android.Provider.Settings.ActionDataRoamingSettings);
                            intent.AddFlags(Android.Content.ActivityFlags.NewTask);
                            intent.AddFlags(Android.Content.ActivityFlags.MultipleTask);

                            Android.App.Application.Context.StartActivity(intent);

                            await DisplayAlert("", Lang_Output[14], "OK");

                            Settings.Log_GPS += "2-";

                        }
                    }

                    Settings.Log_GPS += "3-";
                    position = await CrossGeolocator.Current.GetPositionAsync(5000);

                    await Task.Delay(TimeSpan.FromSeconds(1));


                    Settings.Log_GPS += "4-";

                    // This loop has no upper bound: it keeps alerting and requesting until a
                    // non-null position arrives. Any exception in this GPS block is caught below,
                    // logs "8-", and the list setup still runs.
                    while (position == null)
                    {
                        Settings.Log_GPS += "5-";
                        await DisplayAlert("", Lang_Output[13], "OK");

                        position = await CrossGeolocator.Current.GetPositionAsync(5000);


                        await Task.Delay(TimeSpan.FromSeconds(1));


                        Settings.Log_GPS += "6-";

                    }

                    Settings.Log_GPS += "7-";
                    locationManager = null;
                    position = null;
                }
                catch (System.Exception)
                {
                    Settings.Log_GPS += "8-";
                }




                // String.Split on an empty setting gives a one-element array holding an empty
                // string, not an empty array.
                DC1_SSID_List = Settings.DC1_SSID_List.Split(',');
                DC1_PW_List = Settings.DC1_PW_List.Split(',');

                Inv_SSID_List = Settings.Inv_SSID_List.Split(',');
                Inv_PW_List = Settings.Inv_PW_List.Split(',');

                Router_SSID_List = Settings.Router_SSID_List.Split(',');
                Router_PW_List = Settings.Router_PW_List.Split(',');


                // Bit 0x08 picks the label set. If it is clear, as in 0x07, the text depends on
                // the registration flags. If it is set, as in 0x0C, all three labels show
                // Lang_Output[4] to [6].
                if ((Scan_Target & 0x08) != 0x08)
                {

                    if ((Global.Enter_From_Registeration == true) || (Global.Manual_Registration == true))
                    {
                        Label_DC1_Notification.IsVisible = true;
                        Label_Inv_Notification.IsVisible = true;
                        Label_Router_Notification.IsVisible = true;

                        Label_DC1_Notification.Text = Lang_Output[7];
                        Label_Inv_Notification.Text = Lang_Output[8];
                        Label_Router_Notification.Text = Lang_Output[27];
                    }
                    else if ((Global.Enter_From_Registeration == false) && (Global.Manual_Registration == false))
                    {
                        Label_DC1_Notification.IsVisible = false;
                        Label_Inv_Notification.IsVisible = false;
                        Label_Router_Notification.IsVisible = false;

                        Label_DC1_Notification.Text = "";
                        Label_Inv_Notification.Text = "";
                        Label_Router_Notification.Text = Lang_Output[28];

                    }

                }
                else
                {
                    Label_DC1_Notification.IsVisible = true;
                    Label_Inv_Notification.IsVisible = true;
                    Label_Router_Notification.IsVisible = true;

                    Label_DC1_Notification.Text = Lang_Output[4];
                    Label_Inv_Notification.Text = Lang_Output[5];
                    Label_Router_Notification.Text = Lang_Output[6];
                }

                // The router notice appears only for the exact value 0x07, not for every value
                // with bit 0x04 set.
                if (Scan_Target == 0x07)
                {
                    Notice_Router_Using.IsVisible = true;
                }

                // Awaited last so the lists and labels are ready before the search starts.
                await Refresh_SSID();
            }
            catch
            { }
        }



        /// <summary>
        /// Returns false on both the success path and the exception path. The W3 to W7 markers in
        /// Log_Item_11 trace how far it got.
        /// </summary>
        public async Task<bool> Refresh_SSID()
        {
            try
            {
                Settings.Log_Item_11 += "W3-";

                Activity_Status.IsRunning = true;

                SL_AutoProcess_Connection_Type_WiFi.IsVisible = false;
                SL_AutoProcess_Connection_Type_RS485.IsVisible = false;

                // Covers 0x04 to 0x07, meaning bit 0x04 set and bit 0x08 clear. For example, 0x05
                // shows the notice and 0x0C hides it.
                if ((Scan_Target == 0x04) || (Scan_Target == 0x05) || (Scan_Target == 0x06) || (Scan_Target == 0x07))
                {
                    Notice_4G.IsVisible = true;
                }
                else
                {
                    Notice_4G.IsVisible = false;
                }

                Label_Status.Text = "";
                Label_Status.IsVisible = true;
                Label_Status.Text = Lang_Status[0];

                Enable_Rotation = true;
                Settings.Log_Item_11 += "W4-";
                // Task.WhenAny resumes as soon as either task finishes; the other task is neither
                // awaited nor cancelled here. Enable_Rotation is then cleared and the three
                // refresh icons have their animations cancelled.
                await Task.WhenAny(Popup_Rotation(), Prepare_For_New_WiFi_Search());

                Enable_Rotation = false;
                Settings.Log_Item_11 += "W5-";

                ViewExtensions.CancelAnimations(Image_Refresh_DC1);
                ViewExtensions.CancelAnimations(Image_Refresh_Inv);
                ViewExtensions.CancelAnimations(Image_Refresh_Router);

                // The WiFi and RS485 connection-type choices appear only for 0x03 and 0x07.
                if ((Scan_Target == 0x03) || (Scan_Target == 0x07))
                {
                    SL_AutoProcess_Connection_Type_WiFi.IsVisible = true;
                    SL_AutoProcess_Connection_Type_RS485.IsVisible = true;
                }
                else
                {
                    SL_AutoProcess_Connection_Type_WiFi.IsVisible = false;
                    SL_AutoProcess_Connection_Type_RS485.IsVisible = false;
                }


                // Unlike the 4G check above, this tests only bit 0x04, so 0x0C also passes. The
                // router option always shows. The commissioning flag decides between the Ethernet
                // option and the mobile network option.
                if ((Scan_Target & 0x04) == 0x04)
                {
                    if (Global.Is_Starting_DC1_Commission == true)
                    {
                        SL_WiFiRouter.IsVisible = true;

                        SL_Ethernet.IsVisible = true;
                        SL_MobileNetwork.IsVisible = false;
                    }
                    else
                    {
                        SL_WiFiRouter.IsVisible = true;

                        SL_Ethernet.IsVisible = false;
                        SL_MobileNetwork.IsVisible = true;

                    }
                }

                Activity_Status.IsRunning = false;
                Settings.Log_Item_11 += "W6-";
            }
            catch
            {
                Settings.Log_Item_11 += "W7-";
            }



            return false;
        }



        /// <summary>
        /// Starts a scan, clears the shared static WiFi_Scan_SSID_List_Temp, and waits a fixed six
        /// seconds. It then returns the BSSID of the first scan result whose SSID exactly matches
        /// (case-sensitive), or an empty string if none matches.
        /// </summary>
        public static async Task<string> GetWiFiBssidFromSsid(string SSID)
        {
            string wifiBssid = "";



            Android.Net.Wifi.WifiManager wifiManager = (Android.Net.Wifi.WifiManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.WifiService);
            wifiManager.StartScan();


            WiFi_Scan_SSID_List_Temp.Clear();



            await Task.Delay(TimeSpan.FromSeconds(6));

            // ScanResults is read again on each pass of the loop, for the count, the SSID and the
            // BSSID.
            for (int i = 0; i < wifiManager.ScanResults.Count; i++)
            {
                if (wifiManager.ScanResults[i].Ssid == SSID)
                {
                    wifiBssid = wifiManager.ScanResults[i].Bssid;

                    break;
                }
            }

            return wifiBssid;
        }

        /// <summary>
        /// Same steps and result as GetWiFiBssidFromSsid.
        /// </summary>
        public static async Task<string> GetWiFiBssidFromSsid_OLD(string SSID)
        {
            string wifiBssid = "";



            Android.Net.Wifi.WifiManager wifiManager = (Android.Net.Wifi.WifiManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.WifiService);
            wifiManager.StartScan();


            WiFi_Scan_SSID_List_Temp.Clear();



            await Task.Delay(TimeSpan.FromSeconds(6));

            for (int i = 0; i < wifiManager.ScanResults.Count; i++)
            {
                if (wifiManager.ScanResults[i].Ssid == SSID)
                {
                    wifiBssid = wifiManager.ScanResults[i].Bssid;

                    break;
                }
            }

            return wifiBssid;
        }





        /// <summary>
        /// Receives ConnectivityManager network events. When a network becomes available, the
        /// NetworkAvailable delegate runs first, then the whole process is bound to that network.
        /// When no network is available, the binding is cleared with null. Both events reset the
        /// static Is_Trying_Connect flag.
        /// </summary>
        private class NetworkCallback : Android.Net.ConnectivityManager.NetworkCallback
        {
            public Action<Android.Net.Network> NetworkAvailable { get; set; }

            /// <summary>
            /// The context is static and shared by all instances, but each callback instance gets
            /// its own ConnectivityManager.
            /// </summary>
            public static Android.Content.Context _context = Android.App.Application.Context;
            Android.Net.ConnectivityManager connection_manager = (Android.Net.ConnectivityManager)_context.GetSystemService(Android.Content.Context.ConnectivityService);


            public override void OnAvailable(Android.Net.Network network)
            {
                base.OnAvailable(network);

                NetworkAvailable?.Invoke(network);
                connection_manager.BindProcessToNetwork(network);

                Is_Trying_Connect = false;


            }


            public override void OnUnavailable()
            {
                base.OnUnavailable();

                connection_manager.BindProcessToNetwork(null);

                Is_Trying_Connect = false;


            }

            /// <summary>
            /// Only passes the event to the base class; a blocked status changes no state here.
            /// </summary>
            public override void OnBlockedStatusChanged(Android.Net.Network network, bool blocked)
            {
                base.OnBlockedStatusChanged(network, blocked);


            }
        }








        /// <summary>
        /// Holds four parallel lists. ToString needs all four to be non-null.
        /// </summary>
        public class RS485_Info
        {
            public List<string> sn { get; set; }
            public List<int> con_status { get; set; }
            public List<int> check_con { get; set; }
            public List<int> id { get; set; }

            public override string ToString()
            {
                string sn_s = "";
                string con_status_s = "";
                string check_con_s = "";
                string id_s = "";

                // The serial numbers end with a trailing comma, while the other three lists are
                // joined without one. For example, sn {"A","B"} and id {1,2} print "A,B," and
                // "1,2".
                foreach (string s in sn)
                {
                    sn_s += (s + ",");
                }

                con_status_s = string.Join(",", con_status);
                check_con_s = string.Join(",", check_con.ToArray());
                id_s = string.Join(",", id.ToArray());

                return " sn: " + sn_s + "\n con_status: " + con_status_s + "\n check_con: " + check_con_s + "\n id: " + id_s;
            }
        }


        /// <summary>
        /// Holds a url string and a request string side by side.
        /// </summary>
        public class app_connection_request
        {
            public string url { get; set; }
            public string request { get; set; }
        }



    }
}
