// Members moved here unchanged from UpdatePage.Burning.xaml.cs and UpdatePage.xaml.cs; this file stays out
// of the build. They belong to another page of the same name: the v2 upgrade procedure (frames
// 10 10 02 / 19 00 / 12 + ModelName / 13 + bank, HexInfo fields ModelName, ModelNameHackPage,
// BankSelect, myBuf20 and PackLen20 that exist nowhere), the fixed-hotspot Wi-Fi checks that read
// Lang_Display as another table (index 26 used as an SSID, "ZalbeRa_L"), Resources, Page_Popup,
// Page_Popup2 and SelectResultDefine (defined nowhere), the copies of members built from
// UpdatePage.WiFiScan/.ConnectSSID, and an OnAppearing that needs a cloud client, a UDP/TCP socket service and a
// model_cut setting defined nowhere.
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Text;
using Android.Net.Wifi;
using Java.Net;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Android.Telephony;
using Android.Provider;
using Android.OS;

namespace Modbusbutton3
{
    public partial class UpdatePage : ContentPage
    {
        /// <summary>
        /// Builds a 10-byte request. Byte 0 is thisid + 1, bytes 2 and 3 are 0xFF, byte 4 is 3,
        /// bytes 5–7 are the command, and bytes 8–9 hold the CRC16 of bytes 0–7. It returns 0 only
        /// when the reply starts 0xFF 0xFF, has 3 in byte 4 and echoes thisid + 1 in byte 2; a null
        /// reply or any other content gives 1. For thisid 0 the request starts with 1, and reply
        /// byte 2 must be 1.
        /// </summary>
        public async Task<int> TCPGetPIDCmd(int thisid)
        {
            byte[] temp = new byte[256];

            temp[0] = (byte)(thisid + 1);//Slave ID
            temp[1] = 0;
            temp[2] = 0xff;
            temp[3] = 0xff;
            temp[4] = 3;

            temp[5] = 0x10;
            temp[6] = 0x10;
            temp[7] = 0x02;
            // Both CRC calls cover bytes 0–7 only, so they give the same value, stored low byte
            // first. If CRC16 returned 0x1234, byte 8 would be 0x34 and byte 9 0x12.
            temp[8] = (byte)(CRC.CRC16(temp, 8) & 0x00FF);
            temp[9] = (byte)((CRC.CRC16(temp, 8) & 0xFF00) >> 8);

            ModbusData = new byte[HexByte];

            ModbusData = DependencyService.Get<InterfaceFunction>(DependencyFetchTarget.GlobalInstance).
                SocketConnectCommand(hostip, port, temp);

            if (ModbusData == null)
                return 1;
            else if (ModbusData[0] == 255 && ModbusData[1] == 255 && ModbusData[4] == 3 && ModbusData[2] == thisid + 1)
                return 0;

            return 1;
        }

        /// <summary>
        /// Uses the same header as TCPGetPIDCmd with length 2 and command bytes 0x19 0x00, and puts
        /// the CRC of bytes 0–6 in bytes 7 and 8. Success needs 2 in reply byte 4, 139 in byte 5
        /// and thisid + 1 in byte 2. Anything else, including a null reply, gives 1.
        /// </summary>
        public async Task<int> ReqBoot1Tcp(int thisid)
        {// Request Boot Loader, 
            byte[] temp = new byte[512];

            temp[0] = (byte)(thisid + 1);
            temp[1] = 0;
            temp[2] = 0xff;
            temp[3] = 0xff;
            temp[4] = 2;
            temp[5] = 0x19;
            temp[6] = 0x00;
            temp[7] = (byte)(CRC.CRC16(temp, 7) & 0x00FF);
            temp[8] = (byte)((CRC.CRC16(temp, 7) & 0xFF00) >> 8);

            ModbusData = new byte[HexByte];

            ModbusData = DependencyService.Get<InterfaceFunction>(DependencyFetchTarget.GlobalInstance).
                SocketConnectCommend(hostip, port, temp);

            if (ModbusData == null)
            {
                return 1;
            }
            else if (ModbusData[0] == 255 && ModbusData[1] == 255 && ModbusData[4] == 2 && ModbusData[5] == 139 && ModbusData[2] == thisid + 1)
            {
                return 0;// success
            }
            return 1;
        }

        /// <summary>
        /// Sends the same frame and applies the same reply test as ReqBoot1Tcp. UpgradeProcedureTCP
        /// calls it only after ReqBoot1Tcp fails, so it serves as a second attempt.
        /// </summary>
        public async Task<int> ReqBoot2Tcp(int thisid)
        {
            byte[] temp = new byte[512];

            temp[0] = (byte)(thisid + 1);
            temp[1] = 0;
            temp[2] = 0xff;
            temp[3] = 0xff;
            temp[4] = 2;
            temp[5] = 0x19;
            temp[6] = 0x00;
            temp[7] = (byte)(CRC.CRC16(temp, 7) & 0x00FF);
            temp[8] = (byte)((CRC.CRC16(temp, 7) & 0xFF00) >> 8);

            ModbusData = new byte[HexByte];

            ModbusData = DependencyService.Get<InterfaceFunction>(DependencyFetchTarget.GlobalInstance).
                SocketConnectCommend(hostip, port, temp);

            if (ModbusData == null)
            {
                return 1;
            }
            else if (ModbusData[0] == 255 && ModbusData[1] == 255 && ModbusData[4] == 2 && ModbusData[5] == 139 && ModbusData[2] == thisid + 1)
            {
                return 0;// success
            }

            return 1;
        }

        /// <summary>
        /// Puts 11 in byte 4, command 0x12 in byte 5 and the first eight entries of
        /// myHexInfo.ModelName in bytes 6–13, then the CRC of bytes 0–13 in bytes 14 and 15.
        /// ModelName must hold at least eight entries or the copy throws. Success needs 2 in reply
        /// byte 4, 146 in byte 5 and thisid + 1 in byte 2.
        /// </summary>
        public async Task<int> ProcessorSelectTCP(int thisid)
        {
            byte[] temp = new byte[512];

            temp[0] = (byte)(thisid + 1);//Slave ID
            temp[1] = 0;
            temp[2] = 0xff;
            temp[3] = 0xff;
            temp[4] = 11;

            temp[5] = 0x12;
            for (int i = 0; i < 8; i++)
                temp[6 + i] = myHexInfo.ModelName[i];
            temp[14] = (byte)(CRC.CRC16(temp, 14) & 0x00FF);
            temp[15] = (byte)((CRC.CRC16(temp, 14) & 0xFF00) >> 8);

            if (myHexInfo.ModelName[0] == 'L' && myHexInfo.ModelName[1] == 'b' && myHexInfo.ModelName[2] == '3')
            {
                temp[5] = 0x12;
                for (int i = 0; i < 8; i++)
                    temp[6 + i] = myHexInfo.ModelName[i];

                temp[14] = (byte)(CRC.CRC16(temp, 14) & 0x00FF);
                temp[15] = (byte)((CRC.CRC16(temp, 14) & 0xFF00) >> 8);
            }

            ModbusData = new byte[HexByte];

            ModbusData = DependencyService.Get<InterfaceFunction>(DependencyFetchTarget.GlobalInstance).
                SocketConnectCommend(hostip, port, temp);

            if (ModbusData == null)
                return 1;
            if (ModbusData[0] == 255 && ModbusData[1] == 255 && ModbusData[4] == 2 && ModbusData[5] == 146 && ModbusData[2] == (thisid + 1))
            {
                return 0;// success
            }
            return 1;
        }

        /// <summary>
        /// Sends length 3, command 0x13 0x00 and myHexInfo.BankSelect in byte 7, with the CRC of
        /// bytes 0–7 in bytes 8 and 9. The reply passes with 2 in byte 4, 147 in byte 5 and thisid
        /// + 1 in byte 2.
        /// </summary>
        public async Task<int> BankSelectTCP(int thisid)
        {
            byte[] temp = new byte[512];

            temp[0] = (byte)(thisid + 1);//Slave ID
            temp[1] = 0;
            temp[2] = 0xff;
            temp[3] = 0xff;
            temp[4] = 3;

            temp[5] = 0x13;
            temp[6] = 0x00;
            temp[7] = myHexInfo.BankSelect;

            temp[8] = (byte)(CRC.CRC16(temp, 8) & 0x00FF);
            temp[9] = (byte)((CRC.CRC16(temp, 8) & 0xFF00) >> 8);

            ModbusData = new byte[80];

            ModbusData = DependencyService.Get<InterfaceFunction>(DependencyFetchTarget.GlobalInstance).
                SocketConnectCommend(hostip, port, temp);

            if (ModbusData == null)
                return 1;
            else if (ModbusData[0] == 255 && ModbusData[1] == 255 && ModbusData[4] == 2 && ModbusData[5] == 147 && ModbusData[2] == thisid + 1)
                return 0;// success

            return 1;

        }

        public async void LoadHex_Clicked(object sender, EventArgs e)
        {
            // The Wi-Fi button is hidden while the procedure runs. It is shown again only on
            // failure, together with status entry 27; on success it stays hidden.
            Btn_Gotowifi.IsVisible = false;
            var Error_Caught = await UpgradeProcedureTCP();
            if (Error_Caught != 0)
            {
                Status.Text = Lang_Display[27];
                Btn_Gotowifi.IsVisible = true;
                return;
            }
        }

        public async Task<int> UpgradeProcedureTCP()
        {
            // Step 1
            int ProcID = 0, StartIDs = 0;

            // Picks the row to work on: row 27 for the model name tested here, otherwise the first
            // visible row among 1–29 whose serial label is red. The row number minus one is the
            // thisid passed to every frame, so row 5 sends slave byte 5. If no row qualifies,
            // StartIDs stays 0.
            if (myHexInfo.ModelNameHackPage == "3PH9KTL")
                StartIDs = 27;
            else
            {
                for (int i = 1; i < 30; i++)// find php number
                {
                    if (Xamarin.Forms.NameScopeExtensions.FindByName<StackLayout>(StackStart, "Stack_" + (i).ToString()).IsVisible == true)
                    {
                        if (Xamarin.Forms.NameScopeExtensions.FindByName<Label>(StackStart, "Lb_SN_" + (i).ToString()).TextColor == Color.Red)
                        {
                            StartIDs = i;
                            break;
                        }
                    }
                }
            }

            // The chosen row's status label is looked up by the name Status_ plus the row number,
            // and each step below rewrites its text.
            Xamarin.Forms.NameScopeExtensions.FindByName<Label>(StackStart, "Status_" + StartIDs.ToString()).Text = Lang_Display[34];
            Xamarin.Forms.NameScopeExtensions.FindByName<Label>(StackStart, "Status_" + StartIDs.ToString()).TextColor = Color.FromHex("#0086FF");

            // A failed boot request is tried once more through ReqBoot2Tcp. The procedure ends
            // with 1 only when both attempts fail.
            ProcID = await ReqBoot1Tcp(StartIDs - 1);
            if (ProcID != 0)
            {
                ProcID = await ReqBoot2Tcp(StartIDs - 1);
                if (ProcID != 0)
                {
                    return 1;
                }
            }

            Xamarin.Forms.NameScopeExtensions.FindByName<Label>(StackStart, "Status_" + StartIDs.ToString()).Text = Lang_Display[35];
            Xamarin.Forms.NameScopeExtensions.FindByName<Label>(StackStart, "Status_" + StartIDs.ToString()).TextColor = Color.FromHex("#0086FF");


            // Step 2
            Xamarin.Forms.NameScopeExtensions.FindByName<Label>(StackStart, "Status_" + StartIDs.ToString()).Text = Lang_Display[36];
            Xamarin.Forms.NameScopeExtensions.FindByName<Label>(StackStart, "Status_" + StartIDs.ToString()).TextColor = Color.FromHex("#0086FF");

            // Processor select and the first InteralProcTCP call (120, 0) must both return 0. Any
            // other value ends the procedure with 1 before packets start.
            ProcID = await ProcessorSelectTCP(StartIDs - 1);
            if (ProcID != 0)
                return 1;

            ProcID = await InteralProcTCP(StartIDs - 1, 120, 0);
            if (ProcID != 0)
                return 1;

            // Step 3, burning procedure
            Xamarin.Forms.NameScopeExtensions.FindByName<Label>(StackStart, "Status_" + StartIDs.ToString()).Text = Lang_Display[18];

            // Each packet is 428 bytes (107 × 4), but the source index advances 436 bytes (109 ×
            // 4) per packet, so the 8 bytes after each packet in myBuf20 are skipped. Packet 2,
            // for example, takes bytes 872–1299. myBuf20 must hold at least (PackLen20 − 1) × 436
            // + 428 bytes.
            byte[] txData = new byte[107 * 4];

            for (int al = 0; al < myHexInfo.PackLen20; al++)
            {
                for (int i = 0; i < 107 * 4; i++)
                    txData[i] = myHexInfo.myBuf20[al * 109 * 4 + i];

                // For that model with at least 97 packets, the loop pauses 15 s before packets
                // 101, 202 and so on. Packet 0 is excluded by the al != 0 test, since 0 % 101 is
                // also 0.
                if (myHexInfo.PackLen20 >= 97 && myHexInfo.ModelNameHackPage == "3PH9KTL")
                {
                    int temp;

                    temp = al % 101;

                    if (temp == 0 && al != 0)
                    {
                        Exceptshow6.Text = "Wait 15s...";

                        await Task.Delay(15000);
                    }
                }

                Exceptshow6.Text = al.ToString() + " / " + myHexInfo.TotalLength20.ToString();
                // Progress is 107 × (al + 1) / TotalLength20 × 4 × 0.98, and the status percent
                // divides that by 98 and multiplies by 10000. With TotalLength20 at 4280 and al at
                // 4, the bar gets 535 / 4280 × 3.92 = 0.49 and the text shows 50%.
                BurringProcessRate.Progress = ((double)((107.0 * ((double)al + 1.0)) / (double)myHexInfo.TotalLength20)) * 4.0 * 0.98;
                Status.Text = Lang_Display[31] + ((int)(BurringProcessRate.Progress / 98.0 * 10000.0)).ToString() + "%";
            }
            // Burning step4, 進度條怪怪的，交接再跳到100%，也填0%

            BurringProcessRate.Progress = 19.0 * 4.0 * 0.98;

            // BankCloseProcTCP is called without await and returns an int directly; a nonzero
            // result ends the procedure with 1.
            ProcID = BankCloseProcTCP(StartIDs - 1);
            if (ProcID != 0)
                return 1;

            // Internal Processing
            Status.Text = Lang_Display[19];

            // The second InteralProcTCP call passes 195 where the first passed 120. It must return
            // 0 before the final steps run.
            ProcID = await InteralProcTCP(StartIDs - 1, 195, 0);
            if (ProcID != 0)
                return 1;

            // Burning step5, 韌體轉102%
            Status.Text = Lang_Display[20];
            Exceptshow6.Text = "";

            Status.Text = Lang_Display[21];
            // Fills the bar and turns it green. The 500 ms pause lets the finished state show
            // before the reset request.
            BurringProcessRate.Progress = 1;
            BurringProcessRate.ProgressColor = Color.Green;
            await Task.Delay(500);

            // Burning step6, request reset
            Exceptshow6.Text = "";

            // The method returns 0 only when every step, from the boot request to this reset
            // request, has returned 0.
            ProcID = BurnDoneProcTCP(StartIDs - 1);

            if (ProcID != 0)
                return 1;

            return 0;
        }

        /// <summary>
        /// Hides the button, checks the internet, scans, joins the SSID held in Lang_Display entry
        /// 26, then waits for the inverter link. If test_internet returns 1, the handler stops here
        /// with status 24 and the button still hidden.
        /// </summary>
        private async void Gotowifi_Clicked(object sender, EventArgs e)
        {
            Btn_Gotowifi.IsVisible = false;

            var Error_Caught = await test_internet();
            if (Error_Caught == 1)
            {
                Status.Text = Lang_Display[24];
                return;
            }

            Status.Text = Lang_Display[25];

            await Trigger_Scan();


            // On Android the connect call is started without await and its result is dropped, so
            // Error_Caught keeps the test_internet value. On other platforms a result of 1 shows
            // the button again and stops.
            if (Device.RuntimePlatform == Device.Android)
                DependencyService.Get<IWIFIService>().Connect_To_SSID(Lang_Display[26], "88888888");
            else
            {
                Error_Caught = await DependencyService.Get<IWIFIService>().Connect_To_SSID(Lang_Display[26], "88888888");
                if (Error_Caught == 1)
                {
                    Status.Text = Lang_Display[25];
                    Btn_Gotowifi.IsVisible = true;
                    return;
                }
            }

            Status.Text = Lang_Display[24];

            await Task.Delay(1000);

            await Trigger_Scan();

            if (Error_Caught == 1)
            {
                Status.Text = Lang_Display[25];
                Btn_Gotowifi.IsVisible = true;
                return;
            }

            // The result of Check_Inv_Connection is not read here; the status text it sets is what
            // the user sees.
            await Check_Inv_Connection();
        }

        private async void Btn_Scan_Inverter_Clicked(object sender, System.EventArgs e)
        {
            Status.Text = Lang_Display[24];

            // A false result shows the second popup and status 25. A true result shows status 24,
            // waits 1 s, scans again and reveals the inverter info block.
            var Error_Caught = await test_inv();
            if (Error_Caught == false)
            {
                (new Page_Popup2()).Show();

                Status.Text = Lang_Display[25];
                return;
            }
            else
            {

                Status.Text = Lang_Display[24];
                await Task.Delay(1000);

                await Trigger_Scan();

                SL_Inv_Info.IsVisible = true;
            }
        }

        public async Task<bool> test_inv()
        {
            if (!(await Check_Inv_Connection()))
            {
                return false;
            }

            return true;
        }

        private async Task<bool> Check_Inv_Connection()
        {
            long Last_Wait_OK = 0;
            int count_to_15s_twostep;


            // Check_Connection codes 2, 3 and 4 end with status 25 and false. Code 0 skips ahead
            // to the platform wait below, and only code 1 enters the platform branches.
            var Error_Caught = await Check_Connection(Lang_Display[26], "88888888");

            if (Error_Caught != 0)
            {
                if (Error_Caught == 4 || Error_Caught == 3 || Error_Caught == 2)
                {
                    Status.Text = Lang_Display[25];
                    return false;
                }
                else
                {
                    if (Error_Caught == 1)
                    {
                        if (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - Last_Wait_OK > 10000)
                        {
                            switch (Device.RuntimePlatform)
                            {
                                case Device.Android:
                                    // On Android, a 0 from the second check returns true at once.
                                    // Leaving the loops sets status 25 and falls through to the
                                    // wait below, which returns true.
                                    do
                                    {
                                        count_to_15s_twostep = 0;
                                        do
                                        {
                                            var Error_Caught_ = await Check_Connection("ZalbeRa_L", "88888888");
                                            if (Error_Caught_ == 0)
                                            {
                                                return true;
                                            }
                                            else
                                            {
                                                count_to_15s_twostep++;

                                                if (count_to_15s_twostep > 10)
                                                    break;
                                            }

                                            await Task.Delay(100);
                                        } while (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - Last_Wait_OK <= 15000);

                                        Status.Text = Lang_Display[25];
                                        break;
                                    }
                                    while (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - Last_Wait_OK <= 15000);

                                    break;

                                // On UWP the method returns false once more than 12 s have passed
                                // since Last_Wait_OK; otherwise it waits 1 s and falls through to
                                // return true.
                                case Device.UWP:

                                    if (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - Last_Wait_OK > 12000)
                                    {
                                        return false;
                                    }
                                    else
                                    {
                                        await Task.Delay(1000);
                                    }

                                    break;

                                case Device.iOS:
                                    NetworkStatus NetWorkStatus_iOS;

                                    // The iOS branch sets status 25 and returns true after its
                                    // inner loop, whatever that loop's check returned.
                                    do
                                    {
                                        NetWorkStatus_iOS = DependencyService.Get<IFunctionGolbalStatus>().Get_Lastest_NetworkStatus();

                                        count_to_15s_twostep = 0;

                                        do
                                        {
                                            var Error_Caught_ = await Check_Connection("ZalbeRa_L", "88888888");

                                            if (Error_Caught_ == 0)
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                count_to_15s_twostep++;
                                                if (count_to_15s_twostep > 10)
                                                    break;
                                            }

                                            await Task.Delay(100);

                                        } while (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - Last_Wait_OK <= 15000);
                                        Status.Text = Lang_Display[25];

                                        return true;

                                    }
                                    while (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - Last_Wait_OK <= 15000);

                                    break;

                                default:
                                    break;
                            }
                        }
                        else
                        {
                            await Task.Delay(10000);
                            return false;
                        }
                    }
                }
            }

            // After a good check, iOS waits 5 s more before returning true; Android and UWP return
            // at once.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    break;

                case Device.UWP:
                    break;

                case Device.iOS:
                    await Task.Delay(5000);
                    break;

                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Returns 0 when the link to SSID is confirmed, and 3 when Android location detection is
        /// off, the connect call reports 1, or no Wi-Fi info is available. It returns 2 when a
        /// platform's miss count runs out. Each pass of the loop ends with a 500 ms delay.
        /// </summary>
        public async Task<int> Check_Connection(string SSID, string PW)
        {
            int strength_count = 0, strength_count2 = 0;
            byte[] UPGRADE_Was_Close = new byte[128];
            Boolean isZalbeRaSurfix2 = false;
            int ZalbeRaSurfix2Idx = 0;
            string ssidName;

            if (Device.RuntimePlatform == Device.Android)
            {
                // An exception from the location check is swallowed, so the connect loop still
                // runs.
                try
                {
                    if (Device.RuntimePlatform == Device.Android)
                    {

                        string locationstatus = await Resources.CheckLocationService();

                        if (locationstatus == "Location_Detection_Off") {
                            await DisplayAlert(Resources.GetString("End_User_Error"), Resources.GetString("Location_Detection_Turn_Off"), Resources.GetString("Alert_OK"));
                            return 3; 
                        }
                    }
                }
                catch
                {
                }
            }

            do
            {
                var Caught_Error = await DependencyService.Get<IWIFIService>().Connect_To_SSID(SSID, PW);

                // Each pass asks the Wi-Fi service to connect again. A result of 1 shows the
                // Android warning and returns 3. A result of 0 ends the loop on every platform
                // except iOS, which goes on to its count below.
                if (Caught_Error == 1)
                {
                    await popup_android_warning();
                    return 3;
                }
                else if (Caught_Error == 0 && Device.RuntimePlatform != Device.iOS)
                {
                    break;
                }
                else
                {
                    switch (Device.RuntimePlatform)
                    {
                        case Device.Android:

                            var WifiInfo = DependencyService.Get<IWIFIService>().Get_WiFI_SSID_Info();

                            if (WifiInfo == null)
                            {
                                await popup_android_warning();
                                return 3;
                            }
                            else
                            {
                                // A supplicant state other than Completed counts in
                                // strength_count2. Because the test uses post-increment, the 22nd
                                // such pass returns 2, about 11 s at 500 ms per pass.
                                if (WifiInfo.SupplicantState != SupplicantState.Completed)
                                {
                                    if (strength_count2++ > 20)
                                    {
                                        await popup_android_warning();
                                        return 2;
                                    }
                                }
                                else
                                {
                                    ssidName = WifiInfo.GetSSID();

                                    // Android may report the SSID wrapped in double quotes, so
                                    // both the plain and the quoted target count as a match, which
                                    // ends the loop.
                                    if (ssidName != SSID && ssidName != ("\"" + SSID + "\""))
                                    {
                                        if (isZalbeRaSurfix2 == false)
                                        {
                                            ssidName = WifiInfo.GetSSID();

                                            // Suppose the current name contains "ZalbeRa" and the
                                            // target equals that name plus one digit from 0 to 9.
                                            // The digit is then remembered once per call. Each
                                            // later pass counts a miss unless the name still
                                            // contains "ZalbeRa" and ends in that digit.
                                            if (ssidName.IndexOf("ZalbeRa") > -1)
                                            {
                                                isZalbeRaSurfix2 = true;

                                                for (var i = 0; i < 10; i++)
                                                {
                                                    // For a target equal to the current name plus "3", i
                                                    // is 3, and the test below then wants the name to
                                                    // end in '3'. If no digit matches, the index stays 0
                                                    // and names ending in '0' pass.
                                                    if ((ssidName + new string((char)(0x30 + i), 1)) == SSID || (ssidName + new string((char)(0x30 + i), 1)) == ("\"" + SSID + "\""))
                                                    {
                                                        ZalbeRaSurfix2Idx = i;
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        // Both mismatch tests add to the shared strength_count,
                                        // and the 22nd counted miss shows the warning and returns
                                        // 2.
                                        if (isZalbeRaSurfix2 == true)
                                        {
                                            if (ssidName.IndexOf("ZalbeRa") < 0 || ssidName[ssidName.Length - 1] != (ZalbeRaSurfix2Idx + 0x30))
                                            {
                                                if (strength_count++ > 20)
                                                {
                                                    await popup_android_warning();
                                                    return 2;
                                                }
                                            }
                                        }
                                        if (isZalbeRaSurfix2 == false)
                                        {
                                            if (strength_count++ > 20)
                                            {
                                                await popup_android_warning();
                                                return 2;
                                            }
                                        }
                                    }
                                    else
                                        break;
                                }
                            }
                            break;

                        case Device.UWP:
                            // UWP allows more misses: the 62nd pass returns 2, about 31 s in.
                            if (strength_count++ > 60)
                            {
                                return 2;
                            }
                            break;

                        case Device.iOS:
                            // On iOS each pass counts in strength_count2, and the 22nd returns 2.
                            if (strength_count2++ > 20)
                                return 2;
                            break;

                        default:
                            break;
                    }
                }

                await Task.Delay(500);
            }
            while (true);

            return 0;
        }

        /// <summary>
        /// In normal UI mode it drops the current network, adds a configuration for SSID and
        /// enables it with attemptConnect true, so the system tries that network and disables the
        /// others. WifiConfiguration expects the SSID and the WPA passphrase inside double quotes.
        /// In any other UI mode it requests a position fix instead.
        /// </summary>
        public async Task Connect_To_SSID_Android10(string SSID, string PW)
        {
            Android.App.UiModeManager modeManager = (Android.App.UiModeManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.UiModeService);

            switch (modeManager.CurrentModeType)
            {
                case Android.Content.Res.UiMode.TypeNormal:
                    WifiManager wifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.WifiService);
                    wifiManager.Disconnect();
                    wifiManager.DisableNetwork(wifiManager.ConnectionInfo.NetworkId);

                    WifiConfiguration wifiConfiguration = new WifiConfiguration();

                    wifiConfiguration.Ssid = "\"" + SSID + "\"";
                    wifiConfiguration.PreSharedKey = "\"" + PW + "\"";

                    int networkId = wifiManager.AddNetwork(wifiConfiguration);
                    wifiManager.EnableNetwork(networkId, true);
                    
                    break;

                default:

                    var status = await CrossGeolocator.Current.GetPositionAsync();
                    
                    break;
            }
        }

        /// <summary>
        /// Offers a settings change based on whether mobile data is on. With data off, wanting 4G
        /// opens the wireless settings on OK, and wanting Wi-Fi turns Wi-Fi on on OK. With data on,
        /// wanting Wi-Fi also turns Wi-Fi on on OK, and wanting 4G shows nothing.
        /// </summary>
        public async Task Display_4G_Warning(bool Want_4G_On)
        {
            if (!IsMobileDataEnabled())
            {
                if (Want_4G_On == true)
                {
                    var resCall = await Page_Popup.Display_Waring_wCancel(Resources.GetString("Mobile_+_WiFI"),
                    Resources.GetString("Open_Mobile"), Resources.GetString("Alert_YES"), "btn_LiftUp.png");

                    if (resCall == SelectResultDefine.OK)
                        Settings.GeneralSettings("android.settings.WIRELESS_SETTINGS");
                }
                else
                {
                    var resCall = await Page_Popup.Display_Waring_wCancel(Resources.GetString("Wifi_Only"),
                    Resources.GetString("Open_WIFI"), Resources.GetString("Alert_YES"), "btn_LiftUp.png");

                    if (resCall == SelectResultDefine.OK)
                        Set_WiFI_Enable(true);
                }
            }
            else
            {
                if (Want_4G_On == false)
                {
                    var resCall = await Page_Popup.Display_Waring_wCancel(Resources.GetString("Wifi_Only"),
                    Resources.GetString("Close_4G"), Resources.GetString("Alert_YES"), "btn_LiftUp.png");

                    if (resCall == SelectResultDefine.OK)
                        Set_WiFI_Enable(true);
                }
            }
        }

        /// <summary>
        /// Passes the flag to WifiManager.SetWifiEnabled; the default case cannot be reached with a
        /// bool.
        /// </summary>
        public static async Task Set_WiFI_Enable(bool enabled)
        {
            WifiManager MWifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.WifiService);

            switch (enabled)
            {
                case true:
                    MWifiManager.SetWifiEnabled(true);
                    break;
                case false:
                    MWifiManager.SetWifiEnabled(false);
                    break;
                default:
                    break;
            }
        }

        private async void Btn_Start_Upgrade_Clicked(object sender, System.EventArgs e)
        {
            // The start control stays disabled for the whole run, so a second tap cannot start
            // another run, and every shown return enables it again. A throw from
            // Get_SSIDName_ifExist is ignored and the run goes on.
            Access_Start_Upgrade.IsEnabled = false;

            try
            {
                if (Get_SSIDName_ifExist() == false)
                {
                    Access_Start_Upgrade.IsEnabled = true;
                    return;
                }
            }
            catch
            {
            }

            Btn_Gotowifi.IsVisible = true;

            // Clears the UI and pauses 1 s before the connection checks begin.
            Clear_UI();

            await Task.Delay(1000);

            await Start_Multi_Upgrade(Get_SSIDName());

            Access_Start_Upgrade.IsEnabled = true;
        }

        public async Task Start_Multi_Upgrade(string SSID)
        {
            // First confirms the inverter link. On failure, the second popup and status 25 end the
            // call before any SSID switch.
            var Error_Caught = await test_inv();

            if (Error_Caught == false)
            {
                (new Page_Popup2()).Show();

                Status.Text = Lang_Display[25];
                return;
            }

            Status.Text = Lang_Display[24];

            await Task.Delay(1000);

            await Trigger_Scan();

            SL_Inv_Info.IsVisible = true;

            int Connect_Error;

            // On Android it connects to the given SSID, shows the warning popup, then connects to
            // Lang_Display entry 26, stopping with status 25 on a result of 1. Inside this branch
            // only the Android case of the switch can run.
            if (Device.RuntimePlatform == Device.Android)
            {
                await Connect_To_SSID_Android10(SSID, "88888888");

                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        await popup_android_warning();
                        break;

                    case Device.UWP:
                        await popup_android_warning();
                        break;

                    case Device.iOS:

                        break;

                    default:
                        break;
                }

                Connect_Error = await DependencyService.Get<IWIFIService>().Connect_To_SSID(Lang_Display[26], "88888888");

                if (Connect_Error == 1)
                {
                    Status.Text = Lang_Display[25];
                    return;
                }
            }
            else
            {
                int count_to_3s;
                int Error_Caught2;
                count_to_3s = 0;
                // On other platforms Check_Connection is retried every 500 ms. Code 3 stops at
                // once; for other codes, count_to_3s++ > 12 first holds on the 14th failure, which
                // stops with status 25. Each check can itself take many seconds.
                do
                {
                    Error_Caught2 = await Check_Connection(Lang_Display[26], "88888888");
                    if (Error_Caught2 != 0)
                    {
                        if (Error_Caught2 == 3)
                        {
                            Status.Text = Lang_Display[25];
                            return;
                        }
                        else
                        {
                            if (count_to_3s++ > 12)
                            {

                                Status.Text = Lang_Display[25];
                                return;
                            }
                        }
                    }
                    else
                        break;

                    await Task.Delay(500);

                } while (true);
            }

            // Set Inverter board is within serial number
            for (int i = 0; i < 30; i++)
            {
                // Rows 1–30 map to i 0–29. Hidden rows are skipped, and visible rows get the blue
                // status color.
                if (!NameScopeExtensions.FindByName<StackLayout>(StackStart, "Stack_" + (i + 1).ToString()).IsVisible == true)
                    continue;

                NameScopeExtensions.FindByName<Label>(StackStart, "Status_" + (i + 1).ToString()).TextColor = Color.FromHex("#0086FF");
            }

            Firmware_File.Text = myHexInfo.ModelNameHackPage;

            //No Selected Inverter Board
            bool noSelectObject = true;
            // noSelectObject turns false when any visible row is unchecked. It stays true only
            // when every visible row is already checked, or none is visible, and then all 30
            // boxes, hidden ones included, are checked.
            for (int i = 0; i < 30; i++)
            {
                if (NameScopeExtensions.FindByName<StackLayout>(StackStart, "Stack_" + (i + 1).ToString()).IsVisible == true)
                {
                    if (NameScopeExtensions.FindByName<CheckBox>(StackStart, "Checkbox_" + (i + 1).ToString()).IsChecked == false)
                        noSelectObject = false;
                }
            }

            if (noSelectObject == true)
            {
                for (int g = 0; g < 30; g++)
                {
                    // Only ArgumentOutOfRangeException is caught; any other exception from a
                    // lookup leaves the method.
                    try
                    {
                        NameScopeExtensions.FindByName<CheckBox>(StackStart, "Checkbox_" + (g + 1).ToString()).IsChecked = true;
                    }
                    catch (System.ArgumentOutOfRangeException)
                    {

                    }
                }
            }

            // The procedure works on the row it picks for itself, not on the checked boxes. A
            // failure shows status 27 and the Wi-Fi button.
            int Upgrade_Error = await UpgradeProcedureTCP();
            if (Upgrade_Error != 0)
            {
                Status.Text = Lang_Display[27];
                Btn_Gotowifi.IsVisible = true;
                return;
            }
        }

        protected override async void OnAppearing()
        {
            // Opens the transport first, either the local TCP socket to the update address and
            // port or the cloud client, and returns without touching the pickers if that fails.
            // The pickers are filled only on the first appearance; GetModelInfo runs on every one.
            if ( Global.Local_Comunication == true)
            {
                try
                {
                    await Global.UDP_TCP.TCP_SocketAsync(Global.update_ip_address , Global.auto_fw_update_port,  PortSocket.REMOTE);
                }
                catch
                {
                    return;
                }
            }
            else
            {
                try
                {
                    Global.restfulCLLite_Update_fw_firmware = new RestfulCLLite_Update_fw_firmware();
                    if (Global.debug_mode)
                        Global.restfulCLLite_Update_fw_firmware.UrlDomain = Global.CL_Url_Service + Global.test_environment;

                    // Sends the first eight characters of the SSID as mac. A shorter SSID throws,
                    // and the catch turns that into an early return.
                    var json = new { mac = Global.WIFI_C.SSID.Substring(0, 8) };

                    (Global.restfulCLLite_Update_fw_firmware.Inv_version, Global.restfulCLLite_Update_fw_firmware.Full_path_name) = 
                                                                            await Task.Factory.StartNew(() => Global.restfulCLLite_Update_fw_firmware.PostData(json));

                    // Runs after PostData, on a pool thread, has filled Inv_version and
                    // Full_path_name from its returned tuple.
                    Global.CL_init_active = true;

                    Global.Local_Comunication = false;
                }
                catch (Exception ex)
                {
                    return;
                }
            }
     
            if (first_open_update_page == true)
            {
                Model_picker.Items.Clear();
                Type_picker.Items.Clear();

                int i;
                int j = 0;
                int count;

                string model_str = "";

                // model_cut 0 and 3 share one list; any other value leaves model_str empty.
                switch (Global.model_cut)
                {
                    case 0:
                        model_str = model_list_H3;
                        break;
                    case 1:
                        model_str = model_list_H12U;
                        break;
                    case 2:
                        model_str = model_list_H5A;
                        break;
                    case 3:
                        model_str = model_list_H3;
                        break;
                }

                // Each model takes eight characters plus one separator, so n models give 9n − 1
                // characters and (9n − 1 + 1) / 9 gives n. With two models (17 characters), the
                // loop adds the entry at 0 and the final Add takes the one at 9.
                count = (model_str.Length + 1) / 9;

                for (i = 0; i < (count - 1); i++)
                {
                    Model_picker.Items.Add(model_str.Substring(j, 8));

                    j = j + 9;
                }

                Model_picker.Items.Add(model_str.Substring(j, 8));

                // Clearing the flag keeps the picker items as they are on later appearances.
                first_open_update_page = false;
            }

            GetModelInfo();
        }

        /// <summary>
        /// Runs the steps in order: PID query, boot request, second boot request, processor select
        /// and bank select. Each step writes a pass or fail message to its own label, and a failure
        /// throws updatefail, so the catch restores the controls, shows the alert and returns 1.
        /// </summary>
        public async Task<int> StartUpdate()
        {
            Exceptshow1.Text = "";
            Exceptshow2.Text = "";
            Exceptshow3.Text = "";
            Exceptshow4.Text = "";
            Exceptshow5.Text = "";
            Exceptshow6.Text = "";
            try
            {
                // When Upgradeing_N2 is true this step passes whatever the PID query returns,
                // though the query is still sent first.
                if (await TCPGetPIDCmd(0) == 0 || Upgradeing_N2)
                {
                    Exceptshow1.Text = Lang_Display[33];
                }
                else
                {
                    Exceptshow1.Text = Lang_Display[34];
                    throw updatefail;
                }
                if (await ReqBoot1Tcp(0) == 0)
                {
                    Exceptshow2.Text = Lang_Display[35];
                }
                else
                {
                    Exceptshow2.Text = Lang_Display[36];
                    throw updatefail;
                }
                if (await ReqBoot2Tcp(0) == 0)
                {
                    Exceptshow3.Text = Lang_Display[37];
                }
                else
                {
                    Exceptshow3.Text = Lang_Display[38];
                    throw updatefail;
                }
                // Wait() blocks the calling thread for 2 s instead of yielding, so the page does
                // not respond during that pause.
                Task.Delay(2000).Wait(); //使其产生阻塞
                if (await ProcessorSelectTCP(0) == 0)
                {
                    Exceptshow4.Text = Lang_Display[39];
                }
                else
                {
                    Exceptshow4.Text = Lang_Display[40];
                    throw updatefail;
                }

                if (await BankSelectTCP(0) == 0)
                {
                    Exceptshow5.Text = Lang_Display[41];
                    Loading_Upgrading.IsRunning = true;
                    Status.IsVisible = true;
                    // Lang_Output entry 18 is overwritten at once, so entry 7 is the text that
                    // shows.
                    Status.Text = Lang_Output[18];
                    Status.Text = Lang_Output[7];

                }
                else
                {
                    Exceptshow5.Text = Lang_Display[42];
                    throw updatefail;
                }

                // UpdateFlash runs on a pool thread. A nonzero result throws there, and awaiting
                // the task carries that exception to the catch below.
                await Task.Run(async () => {
                    int ret = await UpdateFlash();
                    if (ret == 0)
                    {
                        Status.Text = lang.Lang_Output[9];
                    }
                    else
                    {
                        throw updatefail;
                    }
                });
                Status.IsVisible = false;


                return 0;     
            }
            catch (Exception ex)
            {
                // Clears the updating flag, re-enables both pickers and the update control, puts
                // the exception text in the sixth label, and hides the spinner and the status
                // label.
                Global.updating = false;
                Model_picker.IsEnabled = true;
                Type_picker.IsEnabled = true;
                updateinv.IsVisible = true;
                Exceptshow6.Text = ex.ToString();
                await DisplayAlert(Lang_Display[16], Lang_Display[17], "OK");
                Status.Text = Lang_Display[2];
                Status.TextColor = Color.Red;       
                Loading_Upgrading.IsRunning = false;
                Status.IsVisible = false;
                return 1;
            }

        }

    }
}
