/*
 * Sends addressed data blocks and control commands to a device over a TCP socket, and also handles
 * device discovery, network checks and resetting the page's UI. Each command frame holds the
 * device ID plus one, a zero byte, two 0xFF bytes, a length byte, a function code and its
 * arguments, and ends with a CRC16 written low byte first. A reply counts only if it starts with
 * 0xFF 0xFF and echoes the ID and the function code. The burn steps share the page fields hostip,
 * port, ModbusData and InterProcessRate_final, and they send through the platform
 * InterfaceFunction service. BurningDataTCPTx/Rx exchange data blocks, the 0x90 poll waits until
 * processing reaches 100 percent, 0x13 closes the bank by comparing checksums, and 0x14 reports
 * completion.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Text;
using Android.Net.Wifi;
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
        /// Builds a function 0x20 frame. The length byte is 9+len, addr1 and addr2 go as four
        /// little-endian bytes at 6-9 and 10-13, the len payload bytes start at 14, and a CRC16
        /// covers the first 14+len bytes. Example: len 16 gives length byte 25 and puts the CRC at
        /// 30 and 31. The reply is stored in ModbusData for BurningDataTCPRx to check, and a return
        /// of 1 only means no reply came. len must stay at or below 496 so the CRC fits the
        /// 512-byte buffer, and the length byte keeps only the low 8 bits of 9+len.
        /// </summary>
        private int BurningDataTCPTx(int thisid, int addr1, int addr2, byte[] buf, int len, ref byte[] ModbusData)
        {
            byte[] temp = new byte[512];
            // The ID on the wire is thisid + 1, so thisid 0 is sent as 1, and every reply check
            // below expects that same value at byte 2.
            temp[0] = (byte)(thisid + 1);
            temp[1] = 0;
            temp[2] = 0xff;
            temp[3] = 0xff;

            temp[4] = (byte)(9 + len);
            temp[5] = 0x20;
            temp[6] = (byte)((addr1 & 0x00ff) >> 0);
            temp[7] = (byte)((addr1 & 0xff00) >> 8);
            temp[8] = (byte)((addr1 & 0xff0000) >> 16);
            temp[9] = (byte)((addr1 & 0xff000000) >> 24);

            temp[10] = (byte)((addr2 & 0x00ff) >> 0);
            temp[11] = (byte)((addr2 & 0xff00) >> 8);
            temp[12] = (byte)((addr2 & 0xff0000) >> 16);
            temp[13] = (byte)((addr2 & 0xff000000) >> 24);

            for (int i = 0; i < len; i++)
                temp[14 + i] = buf[i];

            // Both CRC bytes come from the same computation over bytes 0 to 13+len, so the
            // checksum follows the payload and does not cover itself.
            temp[14 + len] = (byte)(CRC.CRC16(temp, 14 + len) & 0x00FF);
            temp[15 + len] = (byte)((CRC.CRC16(temp, 14 + len) & 0xFF00) >> 8);

            ModbusData = new byte[128];

            ModbusData = DependencyService.Get<InterfaceFunction>(DependencyFetchTarget.GlobalInstance).
                SocketConnectCommand(hostip, port, temp);

            if (ModbusData == null)
                return 1;

            return 0;
        }
        /// <summary>
        /// Accepts a reply only if it starts with 0xFF 0xFF, echoes ID+1 at byte 2, and has 5 and
        /// 0xA0 at bytes 4 and 5. It then rebuilds the address from bytes 6 to 9, with byte 6
        /// lowest and each higher byte weighted by one more factor of GetHex. It returns 0 only
        /// when that value equals addr1, and 1 in every other case.
        /// </summary>
        public int BurningDataTCPRx(int thisid, int addr1, ref byte[] ModbusData)
        {
            if (ModbusData.Length < 4)
                return 1;

            if (ModbusData[0] == 0xff && ModbusData[1] == 0xff && ModbusData[2] == (thisid + 1)
                && ModbusData[4] == 0x5 && ModbusData[5] == 0xa0)
            {
                int temp;

                temp = ModbusData[9] * GetHex * GetHex * GetHex + ModbusData[8] * GetHex * GetHex + ModbusData[7] * GetHex + ModbusData[6];

                if (temp == addr1)
                    return 0;
            }

            return 1;
        }
        /// <summary>
        /// Polls function 0x90 with a zero argument until the progress value in byte 6 of a valid
        /// reply is exactly 100. Each valid reply resets the miss counter, so the method fails only
        /// after 51 consecutive null or mismatched replies, not 51 in total. It writes Status.Text
        /// directly and contains no await, so it runs synchronously on the calling thread, which
        /// must be the UI thread.
        /// </summary>
        public async Task<int> InteralProcTCP(int thisid, int b, int mod)
        {// Internal processing, return 0 : Pass, return 1 : Fail
            byte[] temp = new byte[512];

            temp[0] = (byte)(thisid + 1);//Slave ID
            temp[1] = 0;
            temp[2] = 0xff;
            temp[3] = 0xff;

            temp[4] = 1;
            temp[5] = 0x90;
            temp[6] = 0x00;

            // The CRC covers bytes 0-6 and is stored low byte first at 7 and high byte at 8.
            temp[7] = ((byte)(CRC.CRC16(temp, 7) & 0x00FF));
            temp[8] = ((byte)((CRC.CRC16(temp, 7) & 0xFF00) >> 8));

            int cnt = 0;
            // The reset keeps an old 100 from an earlier run from meeting the loop condition when
            // the first reply here is invalid, which would otherwise end the loop with a false
            // pass.
            InterProcessRate_final = 0;
            do
            {
                ModbusData = new byte[HexByte];

                ModbusData = DependencyService.Get<InterfaceFunction>(DependencyFetchTarget.GlobalInstance).
                    SocketConnectCommend(hostip, port, temp);

                if (ModbusData == null)
                    cnt++;
                else if (ModbusData[0] == 255 && ModbusData[1] == 255 && ModbusData[4] == 1 &&
                    ModbusData[5] == 144 && ModbusData[2] == thisid + 1)
                {
                    InterProcessRate_final = ModbusData[6];
                    Status.Text = Lang_Display[29] + InterProcessRate_final.ToString() + "%";
                    cnt = 0;
                }
                else
                    cnt++;

                // With cnt > 50, the 50th consecutive miss still loops and the 51st returns 1.
                if (cnt > 50)
                    return 1;
            }
            while (InterProcessRate_final != 100);

            return 0;
        }
        /// <summary>
        /// Runs the same 0x90 poll as InteralProcTCP, using an exact 9-byte frame and
        /// SocketConnectCommand. It posts the status label update to the main thread, so it can be
        /// called from a worker thread.
        /// </summary>
        private int InteralProcTCP_final(int thisid, int b, int mod)
        {// Internal processing, return 0 : Pass, return 1 : Fail
            byte[] temp = new byte[9];

            temp[0] = (byte)(thisid + 1);//Slave ID
            temp[1] = 0;
            temp[2] = 0xff;
            temp[3] = 0xff;

            temp[4] = 1;
            temp[5] = 0x90;
            temp[6] = 0x00;

            temp[7] = (byte)(CRC.CRC16(temp, 7) & 0x00FF);
            temp[8] = (byte)((CRC.CRC16(temp, 7) & 0xFF00) >> 8);

            int cnt = 0;
            InterProcessRate_final = 0;
            do
            {
                ModbusData = new byte[HexByte];

                ModbusData = DependencyService.Get<InterfaceFunction>(DependencyFetchTarget.GlobalInstance).
                    SocketConnectCommand(hostip, port, temp);

                if (ModbusData == null)
                    cnt++;
                else if (ModbusData[0] == 255 && ModbusData[1] == 255 && ModbusData[4] == 1 &&
                    ModbusData[5] == 144 && ModbusData[2] == thisid + 1)
                {
                    InterProcessRate_final = ModbusData[6];
                    // The lambda reads InterProcessRate_final when it runs on the main thread, so
                    // the label may show a later value than this particular reply.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Status.Text = Lang_Display[29] + InterProcessRate_final.ToString() + "%";
                    });
                    cnt = 0;
                }
                else
                    cnt++;

                if (cnt > 50)
                    return 1;
            }
            while (InterProcessRate_final != 100);

            return 0;
        }
        /// <summary>
        /// Sends function 0x13 with myHexInfo.TotalLength20 as four little-endian bytes at 7-10 and
        /// tries up to UpGradeRetry times. A matching reply carries a 16-bit checksum at bytes 7
        /// (low) and 8 (high). The method returns 0 as soon as that checksum equals
        /// myHexInfo.CRCSUM20 and returns 1 once all attempts are used. A null reply and a checksum
        /// mismatch each use up an attempt, and with UpGradeRetry 0 the method returns 1 without
        /// sending.
        /// </summary>
        private int BankCloseProcTCP(int thisid)
        {// Internal processing, return 0 : Pass, return 1 : Fail
            byte[] temp = new byte[13];
            int CRC_CS;

            int x = myHexInfo.TotalLength20;

            temp[0] = (byte)(thisid + 1);//Slave ID
            temp[1] = 0;
            temp[2] = 0xff;
            temp[3] = 0xff;
            temp[4] = 6;

            temp[5] = 0x13;
            temp[6] = 0x00;
            temp[7] = (byte)((x & (0x000000ff)) >> 0);
            temp[8] = (byte)((x & (0x0000ff00)) >> 8);
            temp[9] = (byte)((x & (0x00ff0000)) >> 16);
            temp[10] = (byte)((x & (0xff000000)) >> 24);

            temp[11] = (byte)(CRC.CRC16(temp, 11) & 0x00FF);
            temp[12] = (byte)((CRC.CRC16(temp, 11) & 0xFF00) >> 8);

            for (int i = 0; i < UpGradeRetry; i++)
            {
                ModbusData = DependencyService.Get<InterfaceFunction>(DependencyFetchTarget.GlobalInstance).SocketConnectCommend(hostip, port, temp);

                if (ModbusData == null)
                    continue;

                if (ModbusData[0] == 255 && ModbusData[1] == 255 && ModbusData[2] == thisid + 1 && ModbusData[4] == 4 && ModbusData[5] == 19)
                {
                    // Example: byte 7 = 0x34 and byte 8 = 0x12 give 0x1234, which is 4660.
                    CRC_CS = (ModbusData[7] + (ModbusData[8] << 8));
                    // The label shows the sent length x rather than the received checksum, and it
                    // is set for every matching reply, including one whose checksum then fails.
                    Device.BeginInvokeOnMainThread(() => { Exceptshow6.Text = Lang_Display[30] + x.ToString(); });

                    if (myHexInfo.CRCSUM20 == CRC_CS)
                    {
                        return 0;//success
                    }
                }
            }
            return 1;
        }
        /// <summary>
        /// Sends function 0x14 with length byte 2 and tries up to UpGradeRetry times. Any reply
        /// that echoes 0xFF 0xFF, ID+1, 2 and 0x14 returns 0, and no other reply content is
        /// checked.
        /// </summary>
        private int BurnDoneProcTCP(int thisid)
        {
            byte[] temp = new byte[9];

            temp[0] = (byte)(thisid + 1);//Slave ID
            temp[1] = 0;
            temp[2] = 0xff;
            temp[3] = 0xff;
            temp[4] = 2;

            temp[5] = 0x14;
            temp[6] = 0x00;
            temp[7] = (byte)(CRC.CRC16(temp, 7) & 0x00FF);
            temp[8] = (byte)((CRC.CRC16(temp, 7) & 0xFF00) >> 8);

            for (int i = 0; i < UpGradeRetry; i++)
            {
                ModbusData = DependencyService.Get<InterfaceFunction>(DependencyFetchTarget.GlobalInstance).SocketConnectCommend(hostip, port, temp);

                if (ModbusData == null)
                    continue;

                if (ModbusData[0] == 255 && ModbusData[1] == 255 && ModbusData[2] == thisid + 1 && ModbusData[4] == 2 && ModbusData[5] == 20)
                {
                    return 0;
                }
            }
            return 1;
        }
        /// <summary>
        /// Returns 1 when the device appears to be on mobile data with no WiFi, and 0 otherwise. On
        /// Android the mobile side comes from IsMobileDataEnabled; on other platforms it comes from
        /// a Cellular entry in the plugin's connection types, and WiFi always comes from that list.
        /// Example: Android with mobile data on and no WiFi entry gives 1, and any WiFi entry gives
        /// 0.
        /// </summary>
        public async Task<int> test_internet()
        {
            var checkifmobileisavailable = false;
            var checkifwifiisavailable = false;

            if (System.Linq.Enumerable.Count(CrossConnectivity.Current.ConnectionTypes) > 0)
            {
                foreach (var item in CrossConnectivity.Current.ConnectionTypes)
                {
                    if (item == Plugin.Connectivity.Abstractions.ConnectionType.Cellular)
                    {
                        checkifmobileisavailable = true;
                    }

                    if (item == Plugin.Connectivity.Abstractions.ConnectionType.WiFi)
                    {
                        checkifwifiisavailable = true;
                    }
                }
            }

            if (Device.RuntimePlatform == Device.Android)
            {
                if (IsMobileDataEnabled() && !checkifwifiisavailable)
                    return 1;
                else
                    return 0;
            }
            else
            {
                if (checkifmobileisavailable && !checkifwifiisavailable)
                    return 1;
                else
                    return 0;
            }
        }
        /// <summary>
        /// Returning true marks the hardware back press as handled, so the back button does not
        /// leave this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
        /// <summary>
        /// Resets the 30 device rows numbered 1 to 30: each Stack_ row is hidden, each Checkbox_ is
        /// checked, the Lb_SN_ and Status_ texts are emptied, and the status color goes back to
        /// #0086FF. Any exception, such as a name that FindByName does not resolve, silently ends
        /// the reset at that row.
        /// </summary>
        private void Clear_UI()
        {
            try
            {
                SL_Inv_Info.IsVisible = false;

                for (int i = 1; i <= 30; i++)
                {
                    NameScopeExtensions.FindByName<StackLayout>(StackStart, "Stack_" + i.ToString()).IsVisible = false;
                    NameScopeExtensions.FindByName<CheckBox>(StackStart, "Checkbox_" + i.ToString()).IsChecked = true;
                    NameScopeExtensions.FindByName<Label>(StackStart, "Lb_SN_" + i.ToString()).Text = "";

                    Label Stat = NameScopeExtensions.FindByName<Label>(StackStart, "Status_" + i.ToString());
                    Stat.Text = "";
                    Stat.TextColor = Color.FromHex("#0086FF");
                }

                Lb_Upgrading_SN.Text = "";
                Status.Text = "";

            }
            catch
            {

            }

        }
        /// <summary>
        /// Discovers devices by sending a scan string to hostip on port 8899 up to 30 times, each
        /// time addressing the expected ID in TXID_Can_Be, which starts at 2. A reply fills UI row
        /// TXID_Can_Be - 1 with a 15-character serial from bytes 4 to 18 and a count parsed from
        /// the ASCII text from byte 21 to the end. That count then advances the ID. Example: ID 2
        /// answered with count 3 fills row 1, and the next request addresses ID 5. A null reply
        /// leaves the ID unchanged, so the same ID is retried on the next pass.
        /// </summary>
        private async Task Trigger_Scan()
        {
            int Only_Request_PN = 0;
            string SendString;
            byte[] Receive_Data;
            string Strings_Remove_End;
            int End_Device_PN;
            int TXID_Can_Be = 2;

            try
            {
                Clear_UI();
                for (int i = 0; i < 30; i++)
                {
                    if (Only_Request_PN == 1)
                    {
                        SendString = new string((char)((30) / 10 + 0x30), 1) + new string((char)((30) % 10 + 0x30), 1);
                    }
                    else
                    {
                        //Send Before Received
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            //0x5AA5 4C 4F 47 49 4E 58

                            SendString = new string((char)((30) / 10 + 0x30), 1) + new string((char)((30) % 10 + 0x30), 1)
                                      + new string((char)(TXID_Can_Be / 10 + 0x30), 1) + new string((char)(TXID_Can_Be % 10 + 0x30), 1) + "SunSpecScannerXName"
                                      + ((char)0x5A) + ((char)0xA5) + ((char)0x4C) + ((char)0x4F) + ((char)0x47) + ((char)0x49) + ((char)0x4E) + ((char)0x58);
                        }
                        else
                        {
                            // Each decimal digit plus 0x30 gives its ASCII character, so 30
                            // becomes "30" and ID 2 becomes "02", which keeps IDs two digits long
                            // only below 100. Without the Android suffix, the request ends at the
                            // name.
                            SendString = new string((char)((30) / 10 + 0x30), 1) + new string((char)((30) % 10 + 0x30), 1)
                                      + new string((char)(TXID_Can_Be / 10 + 0x30), 1) + new string((char)(TXID_Can_Be % 10 + 0x30), 1) + "SunSpecScannerXName";
                        }
                    }

                    byte[] SentBuf = Encoding.UTF8.GetBytes(SendString);

                    // The blocking socket call runs on a worker thread so the page stays
                    // responsive, and the code after this await touches controls, so it depends on
                    // resuming on the UI context.
                    Receive_Data = await Task.Run(() => DependencyService.Get<InterfaceFunction>().SocketConnectScan(hostip, 8899, SentBuf));

                    if (Receive_Data != null)
                    {
                        // Row numbers are one less than the device ID, so ID 2 shows in Stack_1.
                        NameScopeExtensions.FindByName<StackLayout>(StackStart, "Stack_" + (TXID_Can_Be - 1).ToString()).IsVisible = true;

                        if (Only_Request_PN == 1)
                        {
                            Strings_Remove_End = Encoding.ASCII.GetString(Receive_Data, 32, Receive_Data.Length - 32);
                            End_Device_PN = int.Parse(Strings_Remove_End);
                            NameScopeExtensions.FindByName<Label>(StackStart, "Lb_SN_" + (TXID_Can_Be - 1).ToString()).Text += "" + (char)Receive_Data[4] + (char)Receive_Data[5]
                                                            + (char)Receive_Data[6] + (char)Receive_Data[7] + (char)Receive_Data[8] + (char)Receive_Data[9]
                                                            + (char)Receive_Data[10] + (char)Receive_Data[11];

                            NameScopeExtensions.FindByName<Label>(StackStart, "Status_" + (TXID_Can_Be - 1).ToString()).Text = Lang_Display[17] + ":XXX";

                            NameScopeExtensions.FindByName<CheckBox>(StackStart, "Checkbox_" + TXID_Can_Be.ToString()).IsChecked = false;

                            NameScopeExtensions.FindByName<Label>(StackStart, "Status_" + (TXID_Can_Be - 1).ToString()).Text = Lang_Display[17] + ":";

                            return;
                        }
                        else
                        {
                            NameScopeExtensions.FindByName<Label>(StackStart, "Lb_SN_" + (TXID_Can_Be - 1).ToString()).Text = "" + (char)Receive_Data[4] + (char)Receive_Data[5]
                                                            + (char)Receive_Data[6] + (char)Receive_Data[7] + (char)Receive_Data[8] + (char)Receive_Data[9]
                                                            + (char)Receive_Data[10] + (char)Receive_Data[11] + (char)Receive_Data[12] + (char)Receive_Data[13]
                                                            + (char)Receive_Data[14] + (char)Receive_Data[15] + (char)Receive_Data[16] + (char)Receive_Data[17]
                                                            + (char)Receive_Data[18];

                            NameScopeExtensions.FindByName<CheckBox>(StackStart, "Checkbox_" + TXID_Can_Be.ToString()).IsChecked = false;

                            NameScopeExtensions.FindByName<Label>(StackStart, "Status_" + (TXID_Can_Be - 1).ToString()).Text =
                                Lang_Display[17] + ":XXX";


                            // The count text runs from byte 21 to the end of the reply and must
                            // parse as a decimal int; if it does not, the exception ends the whole
                            // scan through the empty catch.
                            Strings_Remove_End = Encoding.ASCII.GetString(Receive_Data, 21, Receive_Data.Length - 21);
                            End_Device_PN = int.Parse(Strings_Remove_End);
                            NameScopeExtensions.FindByName<Label>(StackStart, "Status_" + (TXID_Can_Be - 1).ToString()).Text =
                                Lang_Display[17] + ":" + (End_Device_PN).ToString();//FF->255

                            NameScopeExtensions.FindByName<Label>(StackStart, "Lb_SN_" + (TXID_Can_Be - 1).ToString()).Text = "" + (char)Receive_Data[4] + (char)Receive_Data[5]
                                                            + (char)Receive_Data[6] + (char)Receive_Data[7] + (char)Receive_Data[8] + (char)Receive_Data[9]
                                                            + (char)Receive_Data[10] + (char)Receive_Data[11] + (char)Receive_Data[12] + (char)Receive_Data[13]
                                                            + (char)Receive_Data[14] + (char)Receive_Data[15] + (char)Receive_Data[16] + (char)Receive_Data[17]
                                                            + (char)Receive_Data[18];

                            NameScopeExtensions.FindByName<Label>(StackStart, "Status_" + i.ToString()).Text = Lang_Display[17] + ":";


                            // Adding the parsed count sets the next ID to request, so a count of 0
                            // sends the same ID again on the next pass.
                            TXID_Can_Be += End_Device_PN;
                        }
                    }
                }

            }
            catch
            {
            }
        }
        /// <summary>
        /// Returns false when neither SIM slot 0 nor slot 1 is Ready. Otherwise it reads the
        /// mobile_data setting, from Settings.Global on API 17 and later and from Settings.Secure
        /// before that, and treats a missing entry as enabled because the default is 1. Any
        /// exception keeps the false default, so a failed lookup reads as mobile data off.
        /// </summary>
        public static Boolean IsMobileDataEnabled()
        {
            bool mobileDataEnabled = false; // Assume disabled
            Android.Content.Context context = Android.App.Application.Context;

            try
            {
                TelephonyManager telephonyService = (TelephonyManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.TelephonyService);

                if (telephonyService.GetSimState(0) != Android.Telephony.SimState.Ready && telephonyService.GetSimState(1) != Android.Telephony.SimState.Ready)
                {
                    mobileDataEnabled = false;
                }
                else if ((int)Build.VERSION.SdkInt >= 17)
                {
                    mobileDataEnabled = Android.Provider.Settings.Global.GetInt(context.ContentResolver, "mobile_data", 1) == 1;
                }
                else
                {
                    mobileDataEnabled = Android.Provider.Settings.Secure.GetInt(context.ContentResolver, "mobile_data", 1) == 1;
                }
            }
            catch (Exception)
            {
            }

            return mobileDataEnabled;
        }

        /// <summary>
        /// Calls Display_4G_Warning with false on Android and UWP, while iOS and every other
        /// platform show no warning.
        /// </summary>
        public async Task popup_android_warning()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    Boolean UWP_Device_Have_WiFi_4G = false;
                    await Display_4G_Warning(UWP_Device_Have_WiFi_4G);

                    break;

                case Device.UWP:
                    Boolean Mobile_Device_Is_4G_Enable = false;
                    await Display_4G_Warning(Mobile_Device_Is_4G_Enable);

                    break;

                case Device.iOS:

                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// The handler has no body, so toggling a row's checkbox triggers nothing here, and in this
        /// code the box states are set by Clear_UI and Trigger_Scan.
        /// </summary>
        private void Checkbox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
        }
    }
}
