// Members of another product's class of the same name, found mixed into the pieces of
// WiFi_Control_Center and moved here unchanged. They use names that exist nowhere in this app
// (Client.webSocket, Modbus_Tcp_Client, Domotics_4_5_Wifi_Scan, Acr.UserDialogs, ...) or clash
// with the fuller members this app builds. This file stays out of the build (see the csproj).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;
using Android.Net.Wifi;
using ModernHttpClient;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using XLabs.Forms.Controls;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace Modbusbutton3
{
    public partial class WiFi_Control_Center : PopupPage
    {
        // ---- moved from WiFi_Control_Center.xaml.cs ----
        /// <summary>
        /// A new SSID scan runs each time the popup appears.
        /// </summary>
        async protected override void OnAppearing()
        {
            base.OnAppearing();
            await Refresh_SSID();
        }

        private async void Image_Refresh_Clicked(object sender, System.EventArgs e)
        {
            // Cancel_Scan is raised and a 100 ms pause follows before the new refresh, so other
            // async work that reads the flag can run first; this handler never lowers the flag
            // again.
            Cancel_Scan = true;
            await Task.Delay(100);
            await Refresh_SSID();
        }

        private async void Button_Next_Clicked(object sender, System.EventArgs e)
        {
            // The RS485 choice is stored as an int, so it is compared against the RS485_Type
            // values cast to int; it is read once and only used for the location check below.
            int RS485_Selected = Settings.Get_WiFi_Control_RS485_Selected;
            if(Scan_Target != WiFi_Scan_Target.Camera)
            {
                // On Android 6 with RS485 Master or B and location off, the phone's location
                // settings open for the user to turn location on (an app may not write the secure
                // setting), and Next is pressed again; Android 6 returns Wi-Fi scan results only while
                // location is on. StartsWith("6") matches releases such as "6.0" and "6.0.1". The
                // camera target skips this.
                if ((RS485_Selected == (int)RS485_Type.Master || RS485_Selected == (int)RS485_Type.B) && (Android.OS.Build.VERSION.Release.StartsWith("6") && await XLabs.Forms.Services.ServiceContainer.Resolve<ILocationServiceWrap>().IsGeolocationLocationEnabled() == false))
                {
                    // The settings activity is started from the application context, not from an
                    // Activity, and Android requires the NewTask flag for that; the return leaves
                    // Scan_Target and the popup untouched so the same switch runs on the next
                    // press.
                    XLabs.Platform.Services.IDeviceService mDevice = XLabs.Ioc.Resolver.Resolve<XLabs.Platform.Services.IDeviceService>();
                    Android.Content.Intent intent = new Android.Content.Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                    intent.AddFlags(Android.Content.ActivityFlags.NewTask);
                    mDevice.ApplicationContext.StartActivity(intent);
                    return;
                }
            }

            // Only the five targets listed here do anything; any other Scan_Target value, such as
            // Inv_Conf, leaves the popup open with no action.
            switch (Scan_Target)
            {
                case WiFi_Scan_Target.DC1:
                    {
                        Domotics_4_5_Wifi_Scan wifi = new Domotics_4_5_Wifi_Scan();
                        // The static SSID and password texts get Test_DC1_SSID and Test_DC1_PW
                        // before Connect_To_DC1 runs, so they hold whatever those fields held from
                        // an earlier Try_Connect_To_DC1_Once call, not the values that this call
                        // may load.
                        Domotics_4_5_Wifi_Scan.SSID_Text = Test_DC1_SSID;
                        Domotics_4_5_Wifi_Scan.PW_Text = Test_DC1_PW;
                        bool result = await Connect_To_DC1();
                        if (!result)
                        {
                            // On failure the popup closes first, the cached device, system, check,
                            // feed-in, main-device and net-status data are cleared, the web socket
                            // is disconnected, and only then is the DC1 notice pushed, so the
                            // notice appears in place of this popup.
                            Notice_Internet_Communication notice = new Notice_Internet_Communication(Connection.DC1, 1);
                            notice.Init();
                            await Navigation.PopPopupAsync();
                            Device_received.ClearData_Data_Collector();
                            Device_received.Clean_System_Information();
                            Device_received.Clean_Check_Info();
                            Device_received.Clean_Feed_In_Priority();
                            FunctionTable.Clear_Main_Device_Information();
                            Device_received.Clean_Net_Status_Information();
                            Client.webSocket.Event_Disconnect();
                            await PopupNavigation.PushAsync(notice);
                        }
                    }
                    break;
                case WiFi_Scan_Target.Router:
                    if (await Connect_To_Router() == true)
                    {
                        await Navigation.PopPopupAsync();
                    }
                    else
                    {
                        // On a failed router connection the preparing timer is stopped and the
                        // SSID list refreshed before the popup closes, and the network notice is
                        // pushed last so it ends up on top.
                        Preparing_Wifi_Timer.Stop();
                        await Refresh_SSID();
                        await Navigation.PopPopupAsync();
                        Notice_Internet_Communication notice = new Notice_Internet_Communication(Connection.Network, 2);
                        notice.Init();
                        await PopupNavigation.PushAsync(notice);
                    }
                    break;
                case WiFi_Scan_Target.Inv_Const:
                    // The SSID text matches what Try_Connect_To_Inv_Once stores in
                    // Last_Control_SSID; the bool from Connect_To_Inv is not checked, so the
                    // cached data below is cleared and the popup closes whether the connection
                    // worked or not.
                    Domotics_4_5_Wifi_Scan.SSID_Text = Delta_Prefix + Selected_Text;
                    await Connect_To_Inv();
                    Device_received.Clean_System_Information();
                    Device_received.Clean_Check_Info();
                    Device_received.Clean_Feed_In_Priority();
                    FunctionTable.Clear_Main_Device_Information();
                    Device_received.Clean_Net_Status_Information();
                    Device_received.Clean_Net_Status_Information();
                    await Navigation.PopPopupAsync();
                    break;
                case WiFi_Scan_Target.Camera:
                    Domotics_4_5_Wifi_Scan.SSID_Text = Set_Camera_SSID;
                    await Connect_To_Camera();
                    await Navigation.PopPopupAsync();
                    break;
                case WiFi_Scan_Target.GPRS:
                    // DisposeCurrent drops the current plugin instance, so the next
                    // CrossConnectivity.Current access builds a new one before the mobile-data
                    // settings screen opens.
                    CrossConnectivity.DisposeCurrent();
                    CrossConnectivity.Current.ShowMobileDataSettings();
                    await Navigation.PopPopupAsync();
                    break;
            } 
        }

        /// <summary>
        /// Returns true once DC1 has taken its commands and a reboot, and false at the first step
        /// that fails. Switch_Checking_Status goes up by one per step: the RS485 path with no Wi-Fi
        /// hop adds 6, while a hop first sets it to 19 inside Try_Connect_To_DC1_Once, so it then
        /// ends at 23; the plain path ends 3 higher, or at 22 after a hop.
        /// </summary>
        async public Task<bool> Connect_To_DC1()
        {
            //切換網路之前需要知道目前WiFi的狀態, 若目前WiFi是連線狀態, 則需要考慮在連線過程中人為切換網路
            bool Need_Connect_WiFi = false;
            bool Need_Connect_DC1 = false;
            // Need_Connect_WiFi is true only when Wi-Fi is among the connection types, the plugin
            // reports a connection and the check host answers, meaning the phone has a working
            // Wi-Fi link that must be left for DC1's network and handed back at the end.
            if (CrossConnectivity.Current.ConnectionTypes.Contains(ConnectionType.WiFi))
            {
                if (CrossConnectivity.Current.IsConnected && await CrossConnectivity.Current.IsRemoteReachable("connectivity-check.example"))
                    Need_Connect_WiFi = true;
            }

            //若案場類別有包含RS485, 則導向儀表並關閉電量, 其它的皆下行命令
            if (RS485_Content_Flag)
            {
                // Device_to_connect is Meter only while the Modbus connection starts; every exit
                // from this branch after that point has set it back to DC1.
                Device_to_connect = Connection.Meter;
                Switch_Checking_Status = Switch_Checking_Status + 1;
                // Port 502 is the standard Modbus TCP port; the start call does not report success
                // itself, which is instead read from Event_Res below.
                Modbus_Tcp_Client.ModBus.Start_Connect("192.168.0.2", "502", (int)Command_Source.Network);
                //如果一開始沒有切換到子網路, 則結束工作
                if (!Event_Res.WaitOne(5000))
                {
                    // Event_Res must be signalled within 5 s, and WaitOne blocks the calling
                    // thread for that time; Connect_To_Router sets this same handle on each of its
                    // later returns.
                    Client.webSocket.Event_Close_Web_Client();
                    Device_to_connect = Connection.DC1;
                    return false;
                }
                // Event_Lose_Tcp is reset once the start is confirmed, and each later failure in
                // this branch sets it again before returning false, keeping the two paired.
                Modbus_Tcp_Client.ModBus.Event_Lose_Tcp.Reset();

                Switch_Checking_Status = Switch_Checking_Status + 1;
                SourceClient = new HttpClient(new NativeMessageHandler(false, new TlsClientCertificateHandler(InternetTool.ClientCertificate), Global._cachedConnectionSetup));

                if (Need_Connect_WiFi)
                {
                    // A false result also covers a cancel, since Try_Connect_To_DC1_Once returns
                    // false whenever Switch_Checking_Status has gone negative.
                    bool DC1_or_WiFi = await Try_Connect_To_DC1_Once();
                    if (!DC1_or_WiFi)
                    {
                        Client.webSocket.Event_Close_Web_Client();
                        Modbus_Tcp_Client.ModBus.Event_Lose_Tcp.Set();
                        Device_to_connect = Connection.DC1;
                        return false;
                    }

                    Need_Connect_DC1 = true;
                }

                //Because there will be a hardware reboot after some WiFi stting, so the BLE would have a chance to be disconnected.
                Device_to_connect = Connection.DC1;
                Client.webSocket.Event_RFID_Title_Message("Scanning DC1");

                // The version check is the first Modbus exchange after the switch; if it fails,
                // the web client is closed and Event_Lose_Tcp is set, while Device_to_connect was
                // already set to DC1 just above.
                bool result = await Modbus_Tcp_Client.ModBus.Send_ModBus_async_Check_Version();
                if (result == false)
                {
                    Client.webSocket.Event_Close_Web_Client();
                    Modbus_Tcp_Client.ModBus.Event_Lose_Tcp.Set();
                    return false;
                }

                Switch_Checking_Status = Switch_Checking_Status + 1;
                // The meter setting is chosen by indexing Meter_Type with Plant_Type, so
                // Plant_Type must be a valid index into that collection.
                if (await Modbus_Tcp_Client.ModBus.Send_ModBus_async_Setting_Meter_Status(Meter_Type[Plant_Type], false) == false)
                {
                    Client.webSocket.Event_Close_Web_Client();
                    Modbus_Tcp_Client.ModBus.Event_Lose_Tcp.Set();
                    Device_to_connect = Connection.DC1;
                    return false;
                }

                // The 300 ms pause separates the meter-status write from the reboot command; the
                // non-RS485 path keeps the same pause before its reboot.
                await Task.Delay(300);
                Switch_Checking_Status = Switch_Checking_Status + 1;
                if (await Modbus_Tcp_Client.ModBus.Send_ModBus_async_Rebooting() == false)
                {
                    Client.webSocket.Event_Close_Web_Client();
                    Modbus_Tcp_Client.ModBus.Event_Lose_Tcp.Set();
                    Device_to_connect = Connection.DC1;
                    return false;
                }
                //Because there will be a hardware reboot after some WiFi stting, so the BLE would have a chance to be disconnected.
                Device_to_connect = Connection.DC1;
            }
            else
            {
                // This path repeats the Wi-Fi hop, version check and reboot, but has no meter
                // start, no meter-status write and no Event_Lose_Tcp handling.
                if (Need_Connect_WiFi)
                {
                    bool DC1_or_WiFi = await Try_Connect_To_DC1_Once();
                    if (!DC1_or_WiFi)
                    {
                        Client.webSocket.Event_Close_Web_Client();
                        Device_to_connect = Connection.DC1;
                        return false;
                    }

                    Need_Connect_DC1 = true;
                }

                Device_to_connect = Connection.DC1;
                Client.webSocket.Event_RFID_Title_Message("Scanning DC1");

                bool result = await Modbus_Tcp_Client.ModBus.Send_ModBus_async_Check_Version();
                if (result == false)
                {
                    Client.webSocket.Event_Close_Web_Client();
                    return false;
                }

                await Task.Delay(300);
                Switch_Checking_Status = Switch_Checking_Status + 1;
                if (await Modbus_Tcp_Client.ModBus.Send_ModBus_async_Rebooting() == false)
                {
                    Client.webSocket.Event_Close_Web_Client();
                    Device_to_connect = Connection.DC1;
                    return false;
                }
                //Because there will be a hardware reboot after some WiFi stting, so the BLE would have a chance to be disconnected.
                Device_to_connect = Connection.DC1;
            }

            // Both paths converge here: the web client is closed, the configuration is saved and
            // the DC1 result is reported before the 2 s pause.
            Switch_Checking_Status = Switch_Checking_Status + 1;
            Client.webSocket.Event_Close_Web_Client();
            Client.webSocket.Event_Save_Config_Netweaver();
            Client.webSocket.Event_RFID_Third_Result(WiFi_Scan_Target.DC1);

            await Task.Delay(2000);
            // After the pause, a phone that started on a working Wi-Fi link gets Device_to_connect
            // = Network; otherwise the web socket's default reconnect is triggered.
            Switch_Checking_Status = Switch_Checking_Status + 1;

            //若原本為連線狀態, 在過程中人為斷開網路
            if (Need_Connect_WiFi)
                Device_to_connect = Connection.Network;
            else
                Client.webSocket.Event_Reconnect_Default();

            return true;
        }

        /// <summary>
        /// Reads the SSID and password from the same stored keys that Try_Connect_To_Router uses,
        /// waits by target (15 s for DC1, none for Router, 30 s otherwise), joins that network,
        /// then probes TCP for the DC1 and default targets. Every failure hides the loading page
        /// and returns false; the notice is skipped if Switch_Checking_Status has gone negative.
        /// </summary>
        async public Task<bool> Try_Connect_To_DC1_Once()
        {
            ISettings INISettings = CrossSettings.Current;
            Test_DC1_SSID = INISettings.GetValueOrDefault("Wifi_Control_Router_SSID", "Please Configure SSID");
            Test_DC1_PW = INISettings.GetValueOrDefault("Wifi_Control_Router_PW", "Please Configure PW");

            // Only the literal default counts as unset, so a stored value equal to that
            // placeholder text is treated as missing too.
            if (Test_DC1_SSID == "Please Configure SSID")
            {
                Client.webSocket.Event_LoadingPage_Hide();
                return false;
            }

            Client.webSocket.Event_RFID_Title_Message("Connecting to DC1");

            // The last-used SSID and password are saved before the join is tried, so they hold the
            // tried values even when the join fails.
            Settings.Last_Control_SSID = Test_DC1_SSID;
            Settings.Last_Control_PW = Test_DC1_PW;

            // Switch_Checking_Status is set to 19 before the wait and again after it, and each
            // failure exit checks it for a negative value before showing the notice.
            Switch_Checking_Status = 19;
            switch (Scan_Target)
            {
                case WiFi_Scan_Target.DC1:
                    await Task.Delay(15000);
                    break;
                case WiFi_Scan_Target.Router:
                    break;
                case WiFi_Scan_Target.Inv_Conf:
                case WiFi_Scan_Target.Inv_Const:
                default:
                    await Task.Delay(30000);
                    break;
            }

            Switch_Checking_Status = 19;
            //Connect DC1 failed 
            if ((await new Method().WiFi_Connection(Test_DC1_SSID, Test_DC1_PW)) == false)
            {
                //This is for Cancel connection, Switch_Checking_Status = -1, don't continue from cancel process
                Client.webSocket.Event_LoadingPage_Hide();
                // A negative status marks a cancel: the method returns false without pushing the
                // failure notice.
                if (Switch_Checking_Status < 0)
                    return false;
                PopupNavigation.RemovePageAsync(new Notice_Internet_Connection_Cancel());
                // Every failure exit in this method builds a DC1 notice with code 1, calls Init
                // and pushes it as a popup.
                Notice_Internet_Communication notice = new Notice_Internet_Communication(Connection.DC1, 1);
                notice.Init();
                await PopupNavigation.PushAsync(notice);
                return false;
            }

            switch (Scan_Target)
            {
                case WiFi_Scan_Target.DC1:
                    // Up to 12 tries, each with a 1 s pause before TCP.Init and a last argument of
                    // 5; the first success breaks out. For example, success on the third try costs
                    // about 3 s of pauses plus the Init time, and twelve failures end in the
                    // notice.
                    for (int Again_Index = 1; Again_Index <= 12; Again_Index++)
                    {
                        Client.webSocket.Event_RFID_Title_Message("Connecting DC1 : " + Again_Index.ToString() + '/' + 30.ToString());
                        await Task.Delay(1000);
                        if (await TCP.Init(Client.Local_Client, "", "", "Wifi Control Center", 5) == true)
                            break;
                        else
                        {
                            if (Again_Index == 12)
                            {
                                Client.webSocket.Event_LoadingPage_Hide();
                                if (Switch_Checking_Status < 0)
                                    return false;
                                PopupNavigation.RemovePageAsync(new Notice_Internet_Connection_Cancel());
                                Notice_Internet_Communication notice = new Notice_Internet_Communication(Connection.DC1, 1);
                                notice.Init();
                                await PopupNavigation.PushAsync(notice);
                                return false;
                            }
                        }
                    }
                    break;
                case WiFi_Scan_Target.Router:
                    // For the Router target a new HttpClient is assigned to client and no TCP
                    // probe runs.
                    client = new HttpClient(new NativeMessageHandler(false, new TlsClientCertificateHandler(InternetTool.ClientCertificate), Global._cachedConnectionSetup));
                    break;
                case WiFi_Scan_Target.Inv_Const:
                    break;
                default:
                    // Same 12-try loop as for DC1, but TCP.Init gets 0 as its last argument.
                    for (int Again_Index = 1; Again_Index <= 12; Again_Index++)
                    {
                        Client.webSocket.Event_RFID_Title_Message("Connecting DC1 : " + Again_Index.ToString() + '/' + 30.ToString());
                        await Task.Delay(1000);
                        if (await TCP.Init(Client.Local_Client, "", "", "Wifi Control Center", 0) == true)
                            break;
                        else
                        {
                            if (Again_Index == 12)
                            {
                                Client.webSocket.Event_LoadingPage_Hide();
                                if (Switch_Checking_Status < 0)
                                    return false;
                                PopupNavigation.RemovePageAsync(new Notice_Internet_Connection_Cancel());
                                Notice_Internet_Communication notice = new Notice_Internet_Communication(Connection.DC1, 1);
                                notice.Init();
                                await PopupNavigation.PushAsync(notice);
                                return false;
                            }
                        }
                    }
                    break;
            }
            // After a success the loading page is hidden, a cancel is checked once more, and a 2 s
            // pause runs before true is returned.
            Client.webSocket.Event_LoadingPage_Hide();
            if (Switch_Checking_Status < 0)
                return false;
            await Task.Delay(2000);
            return true;
        }

        /// <summary>
        /// Joins the network named Delta_Prefix + Selected_Text with Inv_Routing_PW, waits 11 s,
        /// then probes the inverter over Modbus TCP with Inv_Init: up to 30 tries for the DC1
        /// target and 4 for any other. A failed join pushes an Inverter notice, while running out
        /// of tries pushes a DC1 notice.
        /// </summary>
        async public Task<bool> Try_Connect_To_Inv_Once()
        {
            Client.webSocket.Event_RFID_Title_Message("Connecting Inverter");

            Settings.Last_Control_SSID = Delta_Prefix + Selected_Text;
            Settings.Last_Control_PW = Inv_Routing_PW;

            Switch_Checking_Status = 18;
            // The SSID argument is the Last_Control_SSID value written just above, so it equals
            // Delta_Prefix + Selected_Text.
            if ((await new Method().WiFi_Connection(Settings.Last_Control_SSID, Inv_Routing_PW)) == false)
            {
                Client.webSocket.Event_LoadingPage_Hide();
                //This is for Cancel connection, Switch_Checking_Status = -1, don't continue from cancel process
                if (Switch_Checking_Status < 0)
                    return false;
                PopupNavigation.RemovePageAsync(new Notice_Internet_Connection_Cancel());
                Notice_Internet_Communication notice = new Notice_Internet_Communication(Connection.Inverter, 1);
                notice.Init();
                await PopupNavigation.PushAsync(notice);
                return false;
            }

            // A 1 s pause, then status 19 and 10 s more, gives 11 s in total between a good join
            // and the first Inv_Init try.
            await Task.Delay(1000);

            Switch_Checking_Status = 19;
            await Task.Delay(10000);

            Switch_Checking_Status = 19;
            switch (Scan_Target)
            {
                case WiFi_Scan_Target.DC1:
                    // In the worst case the DC1 target spends 30 pauses of 1 s plus 30 Inv_Init
                    // calls before the notice.
                    for (int Again_Index = 1; Again_Index <= 30; Again_Index++)
                    {
                        Client.webSocket.Event_RFID_Title_Message("Connecting Inverter : " + Again_Index.ToString() + '/' + 30.ToString());
                        await Task.Delay(1000);
                        if (await TCP.Inv_Init(Client.Inv_Client, "192.168.10.254", "502", (int)Command_Source.Network, "Wifi Control Center") == true)
                            break;
                        else
                        {
                            if (Again_Index == 30)
                            {
                                Client.webSocket.Event_LoadingPage_Hide();
                                if (Switch_Checking_Status < 0)
                                    return false;
                                PopupNavigation.RemovePageAsync(new Notice_Internet_Connection_Cancel());
                                Notice_Internet_Communication notice = new Notice_Internet_Communication(Connection.DC1, 1);
                                notice.Init();
                                await PopupNavigation.PushAsync(notice);
                                return false;
                            }
                        }
                    }
                    break;
                case WiFi_Scan_Target.Inv_Conf:
                case WiFi_Scan_Target.Inv_Const:
                default:
                    // Other targets get 4 tries, so a failure ends after about 4 s of pauses plus
                    // the Init time.
                    for (int Again_Index = 1; Again_Index <= 4; Again_Index++)
                    {
                        Client.webSocket.Event_RFID_Title_Message("Connecting Inverter : " + Again_Index.ToString() + '/' + 4.ToString());
                        await Task.Delay(1000);
                        if (await TCP.Inv_Init(Client.Inv_Client, "192.168.10.254", "502", (int)Command_Source.Network, "Wifi Control Center") == true)
                            break;
                        else
                        {
                            if (Again_Index == 4)
                            {
                                Client.webSocket.Event_LoadingPage_Hide();
                                if (Switch_Checking_Status < 0)
                                    return false;
                                PopupNavigation.RemovePageAsync(new Notice_Internet_Connection_Cancel());
                                Notice_Internet_Communication notice = new Notice_Internet_Communication(Connection.DC1, 1);
                                notice.Init();
                                await PopupNavigation.PushAsync(notice);
                                return false;
                            }
                        }
                    }
                    break;
            }
            Client.webSocket.Event_LoadingPage_Hide();
            if (Switch_Checking_Status < 0)
                return false;
            await Task.Delay(2000);
            return true;
        }

        /// <summary>
        /// Joins the inverter network if the phone has a working Wi-Fi link, checks the version,
        /// reads the power-station status for Inv_Conf, confirms const mode, reboots for the DC1
        /// and Inv_Conf targets, then saves and reports. Button_Next_Clicked only calls it for
        /// Inv_Const, where no reboot is sent.
        /// </summary>
        public async Task<bool> Connect_To_Inv()
        {
            bool Need_Connect_WiFi = false;
            bool Need_Connect_Inv = false;
            // This uses the same reachability test as Connect_To_DC1: Wi-Fi present, connected,
            // and the check host answering.
            if (CrossConnectivity.Current.ConnectionTypes.Contains(ConnectionType.WiFi))
            {
                if (CrossConnectivity.Current.IsConnected && await CrossConnectivity.Current.IsRemoteReachable("connectivity-check.example"))
                    Need_Connect_WiFi = true;
            }

            if (Need_Connect_WiFi)
            {
                bool DC1_or_WiFi = await Try_Connect_To_Inv_Once();
                if (!DC1_or_WiFi)
                {
                    Client.webSocket.Event_Close_Web_Client();
                    Device_to_connect = Connection.Inverter;
                    return false;
                }

                Need_Connect_Inv = true;
            }

            Device_to_connect = Connection.Inverter;
            Client.webSocket.Event_RFID_Title_Message("Scanning Inverter");

            bool result = await Modbus_Tcp_Client.ModBus.Send_ModBus_async_Check_Version();
            if (result == false)
            {
                Client.webSocket.Event_Close_Web_Client();
                return false;
            }

            switch (Scan_Target)
            {
                case WiFi_Scan_Target.Inv_Conf:
                    result = await Modbus_Tcp_Client.ModBus.Send_ModBus_async_Get_Inverter_PowerStation_Status();
                    if (result == false)
                    {
                        Client.webSocket.Event_Close_Web_Client();
                        return false;
                    }
                    break;
                default:
                    break;
            }

            // Const mode is checked up to 3 times with no pause between; for example false, false,
            // true succeeds on the third try, while three failures close the web client and return
            // false.
            for (int Again_Index = 0; Again_Index < 3; Again_Index++)
            {
                result = await Modbus_Tcp_Client.ModBus.Send_ModBus_async_Check_Const_Mode();
                if (result == true)
                {
                    Client.webSocket.Event_Close_Web_Client();
                    break;
                }
                else
                {
                    if (Again_Index == 2)
                    {
                        Client.webSocket.Event_Close_Web_Client();
                        return false;
                    }
                }
            }

            // Only DC1 and Inv_Conf send the inverter reboot after a 300 ms pause; a failed reboot
            // sets Device_to_connect to DC1, not Inverter.
            switch (Scan_Target)
            {
                case WiFi_Scan_Target.DC1:
                case WiFi_Scan_Target.Inv_Conf:
                    await Task.Delay(300);
                    if (await Modbus_Tcp_Client.ModBus.Send_ModBus_async_Rebooting_INV() == false)
                    {
                        Client.webSocket.Event_Close_Web_Client();
                        Device_to_connect = Connection.DC1;
                        return false;
                    }
                    break;
                case WiFi_Scan_Target.Inv_Const:
                    break;
                default:
                    break;
            }

            Client.webSocket.Event_Close_Web_Client();
            Client.webSocket.Event_Save_Config_Netweaver();
            Client.webSocket.Event_RFID_Third_Result(WiFi_Scan_Target.DC1);

            await Task.Delay(2000);

            // Every failed hop returned earlier, so Need_Connect_Inv is true here exactly when
            // Need_Connect_WiFi is.
            if (Need_Connect_Inv)
                Device_to_connect = Connection.Network;
            else
                Client.webSocket.Event_Reconnect_Default();

            return true;
        }

        /// <summary>
        /// The loop body always returns or breaks, so it runs once. A good join sets
        /// cnt_connected_Router to 1 and the main thread state to true; a failed join sets 0 and
        /// false; an unset SSID sets the state to false and leaves the counter as it was.
        /// </summary>
        public async Task<bool> Try_Connect_To_Router()
        {
            ISettings INISettings = CrossSettings.Current;
            string SSID = INISettings.GetValueOrDefault("Wifi_Control_Router_SSID", "Please Configure SSID");
            string PW = INISettings.GetValueOrDefault("Wifi_Control_Router_PW", "Please Configure PW");

            while (true)
            {
                if (SSID == "Please Configure SSID")
                {
                    InternetTool.SetMainThreadState(false);
                    return false;
                }

                Global.Output_Debug("WiFi_Control_Center.Connect_To_Router");
                Settings.Last_Control_SSID = SSID;
                Settings.Last_Control_PW = PW;
                if ((await new Method().WiFi_Connection(SSID, PW)) == false)
                {
                    Menu_Operation_Mode_Page.cnt_connected_Router = 0;
                    InternetTool.SetMainThreadState(false);
                    return false;
                }
                break;
            }
            Menu_Operation_Mode_Page.cnt_connected_Router = 1;
            InternetTool.SetMainThreadState(true);

            return true;
        }

        /// <summary>
        /// With mobile data requested, a live cellular connection is required: without one the
        /// method returns false, opening the mobile-data settings first on iOS, and this early
        /// return does not set Event_Res. Every later return sets Event_Res, whether it succeeds or
        /// fails.
        /// </summary>
        public async Task<bool> Connect_To_Router()
        {
            if (IsMobileData_Checked == true)
            {
                // The empty branch means a connected cellular link simply continues to the switch.
                if (CrossConnectivity.Current.IsConnected == true && CrossConnectivity.Current.ConnectionTypes.Contains(ConnectionType.Cellular))
                {

                }
                else
                {
                    if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                        CrossConnectivity.Current.ShowMobileDataSettings();
                    return false;
                }
            }

            switch (Scan_Target)
            {
                case WiFi_Scan_Target.DC1:
                    case WiFi_Scan_Target.Router:
                    case WiFi_Scan_Target.Inv_Conf:
                    case WiFi_Scan_Target.Inv_Const:
                    case WiFi_Scan_Target.Camera:
                    // A Wi-Fi link that fails the reachability check still goes through
                    // Try_Connect_To_Router, as a missing Wi-Fi link does.
                    if (CrossConnectivity.Current.IsConnected == true && CrossConnectivity.Current.ConnectionTypes.Contains(ConnectionType.WiFi))
                    {
                        if (await CrossConnectivity.Current.IsReachable("google.com"))
                        {
                            Event_Res.Set();
                            return true;
                        }
                        if (await Try_Connect_To_Router() == false)
                        {
                            Event_Res.Set();
                            return false;
                        }
                    }
                    else
                    {
                        if (await Try_Connect_To_Router() == false)
                        {
                            Event_Res.Set();
                            return false;
                        }
                    }
                    break;
                // GPRS and any unlisted target skip the connection and return true after Event_Res
                // is set.
                default:
                    break;
            }

            Event_Res.Set();
            return true;
        }

        /// <summary>
        /// Returns one of three things: null when the prompt is cancelled, a fixed message when OK
        /// is pressed with blank or whitespace text (Chinese when LanguageSet is 1, English
        /// otherwise), or the typed text as entered.
        /// </summary>
        public async Task<string> User_Type_PW()
        {
            string Result = "";
            var promptConfig = new PromptConfig
            {
                InputType = InputType.Text,
                Message = "please input the PW:",
            };
            var name = await UserDialogs.Instance.PromptAsync(promptConfig);
            if (name.Ok)
            {
                if (string.IsNullOrWhiteSpace(name.Text))
                {
                    if (Global.LanguageSet == 1)
                        Result = "密碼為空!";
                    else
                        Result = "PW is empty!";
                }
                else
                {
                    Result = name.Text;
                }
            }
            else
                Result = null;
            return Result;
        }

        /// <summary>
        /// The camera target runs Camera_CE_RE_Processing first; then, after 15 s, three rounds
        /// each send two read-holding-register (function 03) requests of length 1, and the result
        /// depends only on whether Event_Res is signalled within 50 s.
        /// </summary>
        async Task<bool> Check_DC1_Connection()
        {
            switch(Scan_Target)
            {
                case WiFi_Scan_Target.Camera:
                    await Camera_CE_RE_Processing();
                    break;
                default:
                    break;
            }

            //The whole process has to last 30s, so the notice would show up later before the read task is completed.
            await Task.Delay(15000);
            Send_Cnt = 3;
            for (int Index = 0; Index < 3; Index++)
            {
                // Address and length are set on the shared modbusTCP builder just before each
                // frame is built, so the frame for request 69 already exists before the address
                // changes to 2030.
                modbusTCP.ModBus_Address = 2;
                modbusTCP.ModBus_Length = 1;
                byte[] data_message_2 = modbusTCP.Send_ModBus_Read_03_Command_TCP();
                // Request 69 is not awaited and runs alongside the awaited request 68, so three
                // rounds put six requests in flight in turn.
                Send_ModBus_async(69, "192.168.10.254", "502", data_message_2, (int)Command_Source.Local_Routing, "Check Connection");

                modbusTCP.ModBus_Address = 2030;
                modbusTCP.ModBus_Length = 1;
                byte[] data_message = modbusTCP.Send_ModBus_Read_03_Command_TCP();
                await Send_ModBus_async(68, "192.168.10.254", "502", data_message, (int)Command_Source.Local_Routing, "Check Connection");
            }

            Global.Output_Debug("Wifi_COntrol_Center.cs wait connecttion check result");
            if (await Event_Res.WaitOneAsync(50000) == false)
            {
                Global.Output_Debug("Wifi_COntrol_Center.cs wait connecttion check result failed");
                return false;
            }
            else
            {
                Global.Output_Debug("Wifi_COntrol_Center.cs wait connecttion check result OK");
                return true;
            }
        }

        /// <summary>
        /// Polls ConnectionInfo once a second with no limit until a BSSID is present, records
        /// whether the SSID looks like an inverter network, then sends the same Modbus rounds as
        /// Check_DC1_Connection, reading address 2031, and waits up to 50 s on Event_Res.
        /// </summary>
        async Task<bool> Check_Inv_Connection()
        {
            var wifiMacAddress = WiFi.ConnectionInfo;

            while (wifiMacAddress.BSSID == null)
            {
                wifiMacAddress = WiFi.ConnectionInfo;
                await Task.Delay(1000);
            }

            {
                // Android reports the SSID of a UTF-8 network wrapped in double quotes, so they
                // are trimmed before the SSID is matched.
                INV_SSID = wifiMacAddress.SSID.Trim('\"');
                // The check passes only when the SSID contains Delta_Prefix and neither
                // Check_Special_Router entry 4 nor entry 5; otherwise the expected inverter SSID
                // and password are stored. Router_Check_Failed does not change this method's
                // return value.
                if (!INV_SSID.Contains(Check_Special_Router[4]) && !INV_SSID.Contains(Check_Special_Router[5]) && INV_SSID.Contains(Delta_Prefix))
                {
                    Router_Check_Failed = false;
                }
                else
                {
                    Router_Check_Failed = true;
                    Settings.Last_Control_SSID = Delta_Prefix + Selected_Text;
                    Settings.Last_Control_PW = Inv_Routing_PW;
                }
            }

            Send_Cnt = 3;
            for (int Index = 0; Index < 3; Index++)
            {
                modbusTCP.ModBus_Address = 2;
                modbusTCP.ModBus_Length = 1;
                byte[] data_message_2 = modbusTCP.Send_ModBus_Read_03_Command_TCP();
                Send_ModBus_async(69, "192.168.10.254", "502", data_message_2, (int)Command_Source.Local_Routing, "Check Connection");

                modbusTCP.ModBus_Address = 2031;
                modbusTCP.ModBus_Length = 1;
                byte[] data_message = modbusTCP.Send_ModBus_Read_03_Command_TCP();
                await Send_ModBus_async(68, "192.168.10.254", "502", data_message, (int)Command_Source.Local_Routing, "Check Connection");
            }

            if (await Event_Res.WaitOneAsync(50000) == false)
                return false;
            else
                return true;
        }

        // ---- moved from WiFi_Control_Center.SSIDHistory.xaml.cs ----
        /// <summary>
        /// Polls on a pool thread until the connected SSID equals Settings.ConnectHistoryWiFi. A
        /// match sets Check_SSID_Status to 10 and returns true. Running out of polls returns false.
        /// </summary>
        private async Task<bool> Check_Router_Connection()
        {
            String BSSID = "";
            bool Connection_Done = false;

            await Task.Run(() =>
            {


                // The poll count is PreventDoubleConnect / 1000 in integer division, with 100 ms
                // per poll: 5000 gives 5 polls, about 0.5 s, and any value below 1000 gives none,
                // so false is returned at once.
                for (int i = 0; i < (Settings.PreventDoubleConnect / 1000); i++)
                {
                    if (Connection_Done) break;
                    if (Settings.ConnectHistoryWiFi == DC1_SSID)
                    {
                        BSSID = Settings.lastknownBSSID;
                    }

                    {
                        if (Check_Current_Connected_SSID(Settings.ConnectMainWiFiType) == Settings.ConnectHistoryWiFi)
                        {
                            Connection_Done = true;
                            Check_SSID_Status = 10;
                            break;
                        }
                    }

                    System.Threading.Thread.Sleep(100);
                }
            });

            return (Connection_Done);

        }

        // ---- moved from WiFi_Control_Center.SSIDHistory.xaml.cs ----
        /// <summary>
        /// SkipResume is raised while this method runs and lowered before each normal return.
        /// </summary>
        public async System.Threading.Tasks.Task Display_4G_Warning(bool Want_4G_On)
        {
            // SkipResume is raised on entry, and the manual auto-process flag ends the method at
            // once after lowering it again.
            try
            {
                Settings.SkipResume++;
                if (Settings.AutoProcessAllMessagesManual)
                {
                    Settings.SkipResume--;
                    return;
                }

                if (Want_4G_On)
                {
                    bool Action = await DisplayAlert("", "請允許行動網路啟動以方便系統進行遠程控制。\r\n此為必要操作，請務必允許開啟行動網路。\r\n是否允許開啟行動網路？\r\n在「系統設定」－＞「行動網路」\r\n請打開「行動網路」的「啟動」按鈕。\r\n或由「啟動」程式也可啟動「行動網路」。", "啟動行動網路", "取消");
                    if (Action)
                    {
                        // On Android the keep-4G setting is raised first; the second action then
                        // clears AutoProcessAllMessagesManual and stays in its loop until that
                        // keep-4G setting reads false again.
                        Device.OnPlatform(Android: () => { Settings.Disconnect_WiFi_and_Keep_4G_Open_Manual = true; });

                        Device.OnPlatform(Android: () =>
                        {
                            Settings.AutoProcessAllMessagesManual = false;

                            while (true)
                            {
                                if (Settings.Disconnect_WiFi_and_Keep_4G_Open_Manual == false)
                                {
                                    break;
                                }
                            }
                        });

                        Settings.Global_CanKeepMobileDataON = true;
                        Settings.ToKeepMobileDataON = true;

                    }
                    // This second alert follows whether or not the first one was accepted, and
                    // accepting it sets skip_4G_warning_always.
                    bool Do_NotShowAgain = await DisplayAlert(" ", " Do not show this again", "OK", "OK");
                    if (Do_NotShowAgain)
                    {
                        Settings.skip_4G_warning_always = true;
                    }
                }
                else
                {
                    // In the turn-off case, accepting clears the keep-4G setting on Android and
                    // both mobile-data keep flags on every platform.
                    bool Action = await DisplayAlert("", "請允許行動網路關閉以至於方便再次使用行動網路。\r\n是否允許關閉行動網路？", "關閉行動網路", "取消");

                    if (Action)
                    {
                        Device.OnPlatform(Android: () => Settings.Disconnect_WiFi_and_Keep_4G_Open_Manual = false);

                        Settings.Global_CanKeepMobileDataON = false;
                        Settings.ToKeepMobileDataON = false;
                    }
                }
                Settings.SkipResume--;
            }
            catch
            {

            }
        }

        // ---- moved from WiFi_Control_Center.SSIDHistory.xaml.cs ----
        /// <summary>
        /// Reads a result flag set elsewhere, then resets it to false. Each test result is
        /// therefore used once, and a later call fails unless the flag is set again. Progress is
        /// set to 70 and ChangeMainWiFi is sent before the check, and a success sends it again.
        /// </summary>
        public async Task<bool> test_dc1()
        {
            bool Wifi_Connected_Result = false;
            Settings.Main_WiFi_Setting_Progress = 70;
            MessagingCenter.Send<string>("", "ChangeMainWiFi");
            if (Settings.Test_WiFi_Connected_DC1 == false)
            {
                Settings.SkipResume++;
                await DisplayAlert("", "水位控制主機Wi-Fi連接失敗 \r\n點擊確認結束或返回測試以重新啟動。", "OK");
                Settings.SkipResume--;
                Wifi_Connected_Result = false;
            }
            else
            {
                Wifi_Connected_Result = true;
                MessagingCenter.Send<string>("", "ChangeMainWiFi");
            }

            Settings.Test_WiFi_Connected_DC1 = false;

            return Wifi_Connected_Result;
        }

        /// <summary>
        /// Works like test_dc1 but reads and then clears Test_WiFi_Connected_Inv, with its own
        /// failure alert text.
        /// </summary>
        public async Task<bool> test_inv()
        {
            bool Wifi_Connected_Result = false;
            Settings.Main_WiFi_Setting_Progress = 70;
            MessagingCenter.Send<string>("", "ChangeMainWiFi");
            if (Settings.Test_WiFi_Connected_Inv == false)
            {
                Settings.SkipResume++;
                await DisplayAlert("", "逆變控制主機Wi-Fi連接失敗 \r\n點擊確認結束或返回測試以重新啟動。", "OK");
                Settings.SkipResume--;
                Wifi_Connected_Result = false;
            }
            else
            {
                Wifi_Connected_Result = true;
                MessagingCenter.Send<string>("", "ChangeMainWiFi");
            }

            Settings.Test_WiFi_Connected_Inv = false;

            return Wifi_Connected_Result;
        }

        /// <summary>
        /// Progress is set to 40 before the check. A false router flag shows an alert and returns
        /// false; a true flag sets progress to 80 and waits synchronously on
        /// Check_Router_Connection through Result, which blocks the caller until polling ends.
        /// </summary>
        public async Task<bool> test_router()
        {
            Settings.Main_WiFi_Setting_Progress = 40;
            MessagingCenter.Send<string>("", "ChangeMainWiFi");

            try
            {
                if (Settings.Test_WiFi_Connected_Router == false)
                {
                    Settings.SkipResume++;
                    await DisplayAlert("", "路由器 Wi-Fi 連接失敗 為手動輸入SSID \r\n點擊確認按鈕返回", "OK");
                    Settings.SkipResume--;
                    return false;
                }
                else
                {
                    Settings.Main_WiFi_Setting_Progress = 80;

                    // The stored lists are comma-separated, and the pair is appended after the
                    // last entry: "A,B" loads A and B into slots 0 and 1, and DC1_SSID goes into
                    // slot 2, the split count.
                    if (Check_Router_Connection().Result == true)
                    {
                        // Clean up all Array
                        for (int i = 0; i < Settings.Router_SSID_List.Split(',').Length; i++)
                        {
                            Router_SSID_List[i] = "";
                            Router_PW_List[i] = "";
                        }

                        // Load to Array
                        for (int i = 0; i < Settings.Router_SSID_List.Split(',').Length; i++)
                        {
                            Router_SSID_List[i] = Settings.Router_SSID_List.Split(',')[i];
                            Router_PW_List[i] = Settings.Router_PW_List.Split(',')[i];
                        }

                        Router_SSID_List[Settings.Router_SSID_List.Split(',').Length] = DC1_SSID;
                        Router_PW_List[Settings.Router_PW_List.Split(',').Length] = DC1_PW;

                        for (int i = 0; i < 200; i++)
                        {
                            Settings.Router_SSID_List = Router_SSID_List[i] + ",";
                            Settings.Router_PW_List = Router_PW_List[i] + ",";
                        }

                        Settings.ConnectHistoryWiFi = DC1_SSID;
                        Settings.ConnectHistoryWiFi_PW = DC1_PW;

                        Settings.Main_WiFi_Setting_Progress = 80;
                        return true;
                    }
                    else
                    {
                        // A failed connection check also clears the router flag, so the next call
                        // fails until the flag is set again.
                        Settings.Test_WiFi_Connected_Router = false;
                        return false;
                    }
                }
            }
            catch
            {
                // Any exception shows this alert, sets Setting_Progress to 1000 and falls through
                // to the final return true.
                await DisplayAlert("", "路由器 Wi-Fi 連接失敗 手動輸入SSID \r\n點擊確認按鈕返回", "OK");
                Settings.Setting_Progress = 1000;
            }

            return true;
        }


        /// <summary>
        /// Runs on a pool thread: it asks for DC1_SSID and polls for it, retrying the request with
        /// no cap on rounds, so it returns only once the current SSID matches. The result comes
        /// from one more comparison after the connected flags are updated.
        /// </summary>
        private async Task<bool> Start_WiFi_Scan()
        {
            bool _Start_WiFi_Scan = false;

            await System.Threading.Tasks.Task.Run(() =>
            {
                Settings.Main_WiFi_Setting_Progress = 60;
                MessagingCenter.Send<string>("", "ChangeMainWiFi");



                // Now start to connect the SSID from Router
                while (Check_Current_Connected_SSID(Settings.ConnectMainWiFiType) != DC1_SSID)
                {
                    Connect_AP_Without_Dialogal(DC1_SSID, DC1_PW);
                    //wait until connect is completed
                    for (int i = 0; i < (Settings.PreventDoubleConnect / 1000); i++)
                    {
                        if (Check_Current_Connected_SSID(Settings.ConnectMainWiFiType) == DC1_SSID)
                        {
                            Thread.Sleep(10);
                            break;
                        }
                        Thread.Sleep(100);
                    }
                }

                // The connected flags mark DC1 as connected and the inverter as not; any exception
                // while setting them is ignored.
                try
                {
                    ListDevices.Is_DC_Connected = true;
                    ListDevices.Is_Inv_Connected = false;
                }
                catch
                {
                }

                if (Check_Current_Connected_SSID(Settings.ConnectMainWiFiType) == DC1_SSID)
                {
                    _Start_WiFi_Scan = true;
                }
                else
                {
                    _Start_WiFi_Scan = false;
                }
            });

            return _Start_WiFi_Scan;
        }


        private async Task<bool> Do_Rotation()
        {
            // Sends ScanMainWait and copies the stored auto-process choice into the checkbox,
            // always returning true without awaiting anything.
            MessagingCenter.Send<string>("", "ScanMainWait");
            Checkbox_AutoProcess_Wifi.IsChecked = Settings.Test_WiFi_AutoProcssing;

            return true;
        }

        // ---- moved from WiFi_Control_Center.InverterConnection.xaml.cs ----
        /// <summary>
        /// Which box must be ticked depends on the mode. With the Wi-Fi connection-type section
        /// visible it is Check_Inverter, otherwise it is Check_RS_AutoProcess. The method returns
        /// false after the Lang_Output[0] alert, or false with no alert if anything throws.
        /// </summary>
        private async Task<bool> Check_CheckBox()
        {
            try
            {
                bool Status = false;

                if (SL_AutoProcess_Connection_Type_WiFi.IsVisible == true)
                {
                    if (Check_Inverter().IsChecked)
                    {
                        Status = true;
                    }
                }
                else
                {
                    if (Check_RS_AutoProcess().IsChecked)
                    {
                        Status = true;
                    }
                }

                if (Status == false)
                {
                    await DisplayAlert(Lang_Output[0], Lang_Output[1], Lang_Output[2]);
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The first checked box in a fixed order wins. The three auto-process boxes set
        /// S1_AutoProcess_Conn_Type to 2, 4 or 6, refresh the inverter pictures and return true.
        /// Inverter boxes set the same codes but still return false after alert 4/5, and with no
        /// box checked the code is left unchanged and alert 26/27 is shown.
        /// </summary>
        public async Task<bool> Check_AutoProcess_Conntion_Type()
        {
            bool Status = false;

            if (Check_RS_AutoProcess().IsChecked)
            {
                Global.S1_AutoProcess_Conn_Type = 2;
            }
            else if (Check_WiFi_AutoProcess().IsChecked)
            {
                Global.S1_AutoProcess_Conn_Type = 4;
            }
            else if (Check_WiFi_RS_AutoProcess().IsChecked)
            {
                Global.S1_AutoProcess_Conn_Type = 6;
            }
            else
            {
                if (Check_Inverter().IsChecked)
                {
                    Global.S1_AutoProcess_Conn_Type = 2;
                    Status = true;
                }
                else if (Check_WiFi_Inverter().IsChecked)
                {
                    Global.S1_AutoProcess_Conn_Type = 4;
                    Status = true;
                }
                else if (Check_All_Comm_Inverter().IsChecked)
                {
                    Global.S1_AutoProcess_Conn_Type = 6;
                    Status = true;
                }

                // Status only chooses which alert appears; both branches return false.
                if (Status == true)
                {
                    await DisplayAlert(Lang_Output[4], Lang_Output[5], Lang_Output[2]);
                    return false;
                }
                else
                {
                    await DisplayAlert(Lang_Output[26], Lang_Output[27], Lang_Output[2]);
                    return false;
                }
            }

            Refresh_Inv_Pic_Status refresh_Inv_Pic_Status = new Refresh_Inv_Pic_Status();
            refresh_Inv_Pic_Status.Refresh3();

            return true;
        }

        async void Button_Cancel_Clicked(object sender, EventArgs e)
        {
            // Entering from the main page clears the running text; any other entry shows the
            // guidance text. The popup closes after a 350 ms pause.
            if (Global.Enter_From_Main == true)
            {
                Running_UI.Is_Running_Text = "";
            }
            else
            {
                Running_UI.Is_Running_Text = "You do not select any connection so far.\nYou can click \"Auto Process WiFi CheckBox\" to select WiFi Comm.\nFor details, please check the Online Manual.";
            }

            await Task.Delay(350);
            await Navigation.PopPopupAsync();
        }

        // ---- moved from WiFi_Control_Center.InverterConnection.xaml.cs ----
        public async Task<int> Check_Checked_Inv_num()
        {
            // Counts the checked boxes named CheckBox_N over Detect_Inverter_Num consecutive
            // numbers, starting at 1000 when entered from registration. For example, 3 detected
            // from registration checks CheckBox_1000 to CheckBox_1002.
            int Salve_Num = 0;
            int Start_Num = 0;

            if (Global.Enter_From_Registeration == true)
            {
                Start_Num = 1000;
            }

            for (int Checking = (0 + Start_Num); Checking < Global.Detect_Inverter_Num + Start_Num; Checking++)
            {
                var checkBox = Stack_Check_Boxes.FindByName<CheckBox>("CheckBox_" + Checking.ToString());

                if (checkBox.Checked == true)
                {
                    Salve_Num = Salve_Num + 1;
                }
            }

            return Salve_Num;
        }

        // ---- moved from WiFi_Control_Center.InverterConnection.xaml.cs ----
        public async Task<List<string>> Get_Nearby_SSID()
        {
            // If reading WiFi_Scan_SSID_List throws, the empty list created here is returned
            // instead.
            List<string> A = new List<string>();

            try
            {
                A = WiFi_Scan_SSID_List;
            }
            catch (Exception)
            {
            }

            return A;
        }

        // ---- moved from WiFi_Control_Center.ConnectExisting.xaml.cs ----
		async Task<bool> Refresh_SSID()
		{
			// No scan work happens here; each caller's await finishes at once with true.
			return true;
		}
        // ---- moved from WiFi_Control_Center.SSIDHistory.xaml.cs (the fuller copy is in .Router) ----
        public static async Task Set_WiFI_Enable(bool enabled)
        {
            // The Wi-Fi change runs on a pool thread, and SetWifiEnabled's bool result is
            // discarded, so the caller gets no sign of whether the change was accepted.
            await Task.Run(() =>
            {
                var wifiMgr = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
                wifiMgr.SetWifiEnabled(enabled);
            });
        }

    }
}
