/*
 * Moves the Android device between a chosen Wi-Fi router and mobile data, and checks whether the
 * device or the internet can be reached. Connect_Target_Router drives the flow. For "4G" it clears
 * any process network binding, has Display_4G_Warning ask for mobile data on, then polls
 * test_router. For any other SSID it asks for mobile data off, joins the saved network through
 * Connect_Existed_SSID, then polls until the reported SSID matches and a Modbus read succeeds.
 * Display_4G_Warning records the last requested mode in Global.Current_mobile_data_status, and
 * progress markers are appended to Settings.Log_Item_Scan and Settings.Log_4G.
 */
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Modbusbutton3;
using ModernHttpClient;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Pages;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Modbusbutton3
{
    // Popup 用method
    public partial class WiFi_Control_Center : PopupPage
    {
        #region 指定 內部 ssid & password 連 4G or Router
        /// <summary>
        /// Returns true only when a test_router probe succeeded and a final SSID check agrees. For
        /// "4G" that check wants "unknown ssid"; otherwise it wants the target name. Any exception
        /// along the way yields false.
        /// </summary>
        public async Task<bool> Connect_Target_Router()
        {
            Settings.Log_Item_Scan += "a46-";

            try
            {
                bool Connected = false;
                // Count caps polling at 7 rounds with a 3-second wait before each, so a failing
                // target gives up after about 21 seconds.
                int Count = 0;

                Settings.Log_Item_Scan += "a47-";
                if (Target_Router_SSID == "4G")
                {
                    Settings.Log_Item_Scan += "a48-";
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                    {
                        var cm = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Context.ConnectivityService);
                        // On Android Q and later, passing null removes any earlier binding of this
                        // process to a specific network, so traffic can use the default mobile
                        // data network.
                        cm.BindProcessToNetwork(null);
                    }

                    await Display_4G_Warning(true);

                    // No SSID check is made here, because on 4G there is no Wi-Fi network to
                    // match. Each round only retries the Modbus probe.
                    while (!Connected && Count < 7)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(3));
                        Connected = await test_router();
                        Count++;
                    }
                }
                else
                {
                    Settings.Log_Item_Scan += "a49-";
                    await Display_4G_Warning(false);

                    // A result of -1 skips the polling loop below, so Connected stays false and
                    // the method returns false.
                    int Result = await Connect_Existed_SSID(Target_Router_SSID, 2);

                    Settings.Log_Item_Scan += "a50-";
                    Settings.Log_Item_Scan += "a51-";
                    // This check runs after the join attempt and before any polling, so a "Retype"
                    // value ends the attempt immediately.
                    if (Update_Password == "Retype")     // 有時密碼輸入錯誤!!
                    {
                        return false;
                    }

                    while (!Connected && Count < 7 && Result != -1)
                    {
                        Settings.Log_Item_Scan += "a52-";
                        Count++;

                        await Task.Delay(TimeSpan.FromSeconds(3));
                        // The connection info gives the SSID wrapped in double quotes, so the
                        // target is quoted before comparing. For example, target MyRouter must
                        // appear as "MyRouter" with quotes. Any other SSID only logs a53, and the
                        // next round tries again.
                        if (WiFi.ConnectionInfo.SSID != "0x" && WiFi.ConnectionInfo.SSID == ("\"" + Target_Router_SSID + "\""))  //這次連上的SSID
                        {
                            Settings.Log_Item_Scan += "a54-";
                            Connected = await test_router();
                            Settings.Log_Item_Scan += "a55-";
                        }
                        else
                        {
                            Settings.Log_Item_Scan += "a53-";
                        }
                    }
                }

                Settings.Log_Item_Scan += "a56-";
                if (Connected)
                {
                    Settings.Log_Item_Scan += "a57-";
                    // The final check compares Get_Current_Connected_SSID(3) with the bare,
                    // unquoted target name. For 4G it expects "unknown ssid", meaning no Wi-Fi
                    // network is reported.
                    if (Target_Router_SSID == "4G")
                    {
                        if (string.Compare(Get_Current_Connected_SSID(3), "unknown ssid") != 0)
                        {
                            Connected = false;
                        }
                    }
                    else if (string.Compare(Get_Current_Connected_SSID(3), Target_Router_SSID) != 0)
                    {
                        Connected = false;
                    }
                    Settings.Log_Item_Scan += "a58-";
                }

                Settings.Log_Item_Scan += "a59-";
                return Connected;
            }
            catch
            {
                Settings.Log_Item_Scan += "a60-";
                return false;
            }
        }
        #endregion

        #region WiFi function method
        /// <summary>
        /// Reads the WifiManager flag directly. Nothing is awaited, so the task completes
        /// synchronously.
        /// </summary>
        public async Task<bool> IsWifiEnabled()
        {
            var wifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
            return wifiManager.IsWifiEnabled;
        }
        #endregion

        #region WiFi 方法
        /// <summary>
        /// Set WiFi status
        /// </summary>
        /// <param name="enabled">if set to <c>true</c> WiFi enabled; otherwise, WiFi disabled.</param>
        public static async Task Set_WiFI_Enable(bool enabled)
        {
            try
            {
                WifiManager wifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
                // Errors are swallowed, so callers never learn whether the change was accepted.
                // The one-second delay gives the radio time to begin switching before the caller
                // continues.
                wifiManager.SetWifiEnabled(enabled);

                await Task.Delay(1000);
            }
            catch
            {

            }
        }

        public static async Task Disconnect_WiFi()
        {
            try
            {
                WifiManager wifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
                // Drops the current Wi-Fi association. Failures are ignored, as in
                // Set_WiFI_Enable.
                wifiManager.Disconnect();

                await Task.Delay(1000);
            }
            catch
            {

            }
        }
        #endregion

        #region mobile data function (需輔助,否則無法傳輸)
        /// <summary>
        /// A status of 1 means mobile data was last requested and 2 means Wi-Fi was last requested.
        /// A call that repeats the recorded mode returns at once. The status is written before any
        /// prompt, so even if the prompt throws, the next call with the same flag is skipped.
        /// </summary>
        public async Task Display_4G_Warning(bool Want_4G_On)
        {
            Settings.Log_4G += "10- ";
            if (Want_4G_On)
            {
                Settings.Log_4G += "11- ";
                if (Global.Current_mobile_data_status == 1)
                {
                    Settings.Log_4G += "12- ";
                    return;
                }
                Settings.Log_4G += "13- ";
                Global.Current_mobile_data_status = 1;
            }
            else
            {
                Settings.Log_4G += "14- ";
                if (Global.Current_mobile_data_status == 2)
                {
                    Settings.Log_4G += "15- ";
                    return;
                }
                Settings.Log_4G += "16- ";
                Global.Current_mobile_data_status = 2;
            }

            try
            {
                if (!Want_4G_On)
                {
                    // Wi-Fi is switched on first, and only then is the user asked to turn mobile
                    // data off.
                    await Set_WiFI_Enable(true);

                    if (IsMobileDataEnabled() && IsMobileDataEnabled())
                    {
                        string answer = await Application.Current.MainPage.DisplayActionSheet("To continue the process, mobile data has to be turned off", null, null, "Go to setting to turn off", "It is already turned off");

                        // Each time the user picks the settings option, the wireless settings
                        // screen opens and the sheet is shown again. The loop ends on any other
                        // answer.
                        while (answer == "Go to setting to turn off")
                        {
                            Android.Content.Intent intent = new Android.Content.Intent(Android.Provider.Settings.ActionWirelessSettings);
                            // NewTask is required because the activity is started from the
                            // application context rather than from an Activity.
                            intent.AddFlags(ActivityFlags.NewTask);
                            intent.AddFlags(ActivityFlags.MultipleTask);
                            Android.App.Application.Context.StartActivity(intent);

                            answer = await Application.Current.MainPage.DisplayActionSheet("To continue the process, mobile data has to be turned off", null, null, "Go to setting to turn off", "It is already turned off");
                        }
                    }
                }
                else
                {
                    // Wi-Fi is switched off first so the device falls back to mobile data, and
                    // then the user is asked to enable mobile data if it is off.
                    await Set_WiFI_Enable(false);

                    if (!(IsMobileDataEnabled() || IsMobileDataEnabled()))
                    {
                        string answer = await Application.Current.MainPage.DisplayActionSheet("To continue the process, mobile data has to be turned on", null, null, "Go to setting to turn on", "It is already turned on");

                        while (answer == "Go to setting to turn on")
                        {
                            Android.Content.Intent intent = new Android.Content.Intent(Android.Provider.Settings.ActionWirelessSettings);
                            intent.AddFlags(ActivityFlags.NewTask);
                            intent.AddFlags(ActivityFlags.MultipleTask);
                            Android.App.Application.Context.StartActivity(intent);

                            answer = await Application.Current.MainPage.DisplayActionSheet("To continue the process, mobile data has to be turned on", null, null, "Go to setting to turn on", "It is already turned on");
                        }
                    }
                }
            }
            catch
            {

            }
        }
        #endregion

        #region WiFi自動連線次數測試功能 (於現在連接的 WiFi)
        /// <summary>
        /// Refreshes the DC1 address, then attempts one Modbus read. Success means the read and the
        /// byte conversion finished without throwing; the value read is discarded. There is no
        /// await, so the method runs synchronously.
        /// </summary>
        public async Task<bool> test_router()    // <- 已連上 WiFi ; 可能為新的 或已連 ; 未搜尋到SSID
        {
            Settings.Log_Item_Scan += "a62-";
            Refresh_DC1_IP();

            try
            {
                Settings.Log_Item_Scan += "a63-";
                Modbus MODB_Recieve = new Modbus();
                MODB_Recieve.RecieveAndCheckd(1, 3, 101, 1);
                MODB_Recieve.bytetovalue(MODB_Recieve.recievedata, 1);

                Settings.Log_Item_Scan += "a64-";
                return true;
            }
            catch (Exception)
            {
                Settings.Log_Item_Scan += "a65-";
                return false;
            }
        }

        public async Task<bool> test_router_old()
        {
            try
            {
                Modbus MODB_Recieve = new Modbus();
                MODB_Recieve.RecieveAndCheck(1, 4, 49152, 1);
                MODB_Recieve.bytetovalue(MODB_Recieve.recievedata, 1);
                return true;

            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region 測試 Internet 能否 Ping 到
        public async Task<bool> test_Cloud()
        {
            try
            {
                // A reachability check of google.com with 5-second timeouts is tried first. Only
                // if it fails does the method fall back to downloading a file over HTTP.
                if (await CrossConnectivity.Current.IsRemoteReachable("google.com", 5000, 5000))//5000
                {
                    return true;
                }
                string url = @"https://updates.example/upgrade/modellist.txt";
                try
                {
                    // The 5-second client timeout makes a stalled request throw, and the inner
                    // catch turns that into false.
                    var client = new HttpClient(new NativeMessageHandler()) { Timeout = TimeSpan.FromSeconds(5) };
                    var result = await client.GetAsync(url);
                    // A non-success status throws here, and the inner catch reports it as false.
                    result.EnsureSuccessStatusCode();
                    if (result.IsSuccessStatusCode == true)  
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region search new WiFi
        public async Task<bool> Prepare_For_New_WiFi_Search()
        {
            try
            {
                // The old list is cleared first, so a failed scan leaves it empty rather than
                // stale.
                Clear_SSID_List();
                try
                {
                    Set_WiFI_Enable(true);
                }
                catch
                {

                }

                WiFi.StartScan();
                // The 4-second wait gives the scan started above time to gather results before
                // Fill_In_SSID reads them.
                await Task.Delay(TimeSpan.FromSeconds(4));
                Fill_In_SSID();
                return true;
            }
            catch
            {
                return true;
            }
        }
        #endregion
    }
}
