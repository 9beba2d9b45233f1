/*
 * Sends upgrade commands to a networked device over a TCP socket, using the platform's
 * InterfaceFunction service, and drives the upgrade from a button press. Each command method
 * builds a frame in the same layout: the device address (thisid + 1), a zero byte, FF FF, a
 * command-specific part, and a CRC16 with its low byte first. It then resends the frame up to
 * UpGradeRetry times, keeping each reply in the shared ModbusData field, until the reply echoes
 * the expected header. The methods return 0 on success and a nonzero code on failure.
 * Handle_Clicked uses Global.updating to refuse a second run, then runs ProcessHex followed by
 * CalcuHex and reports the outcome in the Update label.
 */
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Modbusbutton3
{
    public partial class CA_Upgrade_Page : ContentPage
    {
        /// <summary>
        /// Sends the fixed boot request and returns 0 once a reply carries FF FF, this device's
        /// address, and 01 06 at bytes 4 and 5. It returns 1 after UpGradeRetry attempts with no
        /// such reply.
        /// </summary>
        public async Task<int> ReqBoot2Tcp(int thisid)
        {
            // The frame has 13 header and command bytes followed by 2 CRC bytes, 15 bytes in all.
            byte[] Inter_buffer2 = new byte[7 + 6 + 2];
            // The address is the zero-based id plus one. For thisid 0 the address is 1, and the
            // reply must carry that 1 at byte 2.
            Inter_buffer2[0] = (byte)(thisid + 1);
            Inter_buffer2[1] = 0;
            Inter_buffer2[2] = 0xFF;
            Inter_buffer2[3] = 0xFF;
            Inter_buffer2[4] = 0x08;
            Inter_buffer2[5] = 0x06;
            Inter_buffer2[6] = 0x63;
            Inter_buffer2[7] = 0xC1;
            Inter_buffer2[8] = 0xF8;
            Inter_buffer2[9] = 0x0F;
            Inter_buffer2[10] = 0xF0;
            Inter_buffer2[11] = 0x07;
            Inter_buffer2[12] = 0xFE;
            // The CRC covers bytes 0 to 12. Its low byte goes at index 13 and its high byte at
            // index 14.
            Inter_buffer2[13] = (byte)(CRC.CRC16(Inter_buffer2, 13));
            Inter_buffer2[14] = (byte)(CRC.CRC16(Inter_buffer2, 13) >> 8);

            int Check = 0;
            ModbusData = new byte[HexByte];

            do
            {
                try
                {
                    // When the call throws, the exception text is shown and ModbusData keeps its
                    // previous content. On the first attempt that content is the zero-filled
                    // buffer, which fails the header check and uses up one retry.
                    ModbusData = DependencyService.Get<InterfaceFunction>().SocketConnectCommend(hostip, port, Inter_buffer2);
                }
                catch (Exception ex) { Update.Text = ex.ToString(); };
                // In the reply, FF FF comes first and the address sits at byte 2, so its layout
                // differs from the request's.
                if (ModbusData[0] == 0XFF && ModbusData[1] == 0XFF && ModbusData[2] == (thisid + 1) && ModbusData[4] == 0x01 && ModbusData[5] == 0x06)
                    return 0;
                Check++;
            } while (Check < UpGradeRetry);
            return 1;
        }

        public async Task<int> ProcessorSelectTCP(int thisid)
        {
            byte[] Inter_buffer2 = new byte[7 + 2];
            Inter_buffer2[0] = (byte)(thisid + 1);
            Inter_buffer2[1] = 0;
            Inter_buffer2[2] = 0xFF;
            Inter_buffer2[3] = 0xFF;
            
            Inter_buffer2[4] = 0x02;
            Inter_buffer2[5] = 0x11;
            // The processor value from the parsed hex info is cut to its low byte.
            Inter_buffer2[6] = (byte)(myHexInfo.Processor);
            Inter_buffer2[7] = (byte)(CRC.CRC16(Inter_buffer2, 7));
            Inter_buffer2[8] = (byte)(CRC.CRC16(Inter_buffer2, 7) >> 8);
            
            int Check = 0;
            ModbusData = new byte[HexByte];

            do
            {
                try
                {
                    ModbusData = DependencyService.Get<InterfaceFunction>().SocketConnectCommend(hostip, port, Inter_buffer2);
                }
                catch (Exception ex) { Update.Text = ex.ToString(); };
                // The reply must echo command bytes 02 11 along with the FF FF header and the
                // device address.
                if (ModbusData[0] == 0XFF && ModbusData[1] == 0XFF && ModbusData[4] == 0x02 && ModbusData[5] == 0x11 && ModbusData[2] == (thisid + 1))
                    return 0;
                Check++;
            } while (Check < UpGradeRetry);
            return 1;
        }

        public async Task<int> BankSelectTCP(int thisid)
        {
            // The start address comes from HexToInt over the first 8 characters of
            // myHexInfo.StartAddr, read from position 0.
            int StartAddr = HexToInt(myHexInfo.StartAddr, 0, 8);
            byte[] Inter_buffer2 = new byte[7 + 4 + 2];
            Inter_buffer2[0] = (byte)(thisid + 1);
            Inter_buffer2[1] = 0;
            Inter_buffer2[2] = 0xFF;
            Inter_buffer2[3] = 0xFF;
            Inter_buffer2[4] = 0x06;
            Inter_buffer2[5] = 0x12;
            Inter_buffer2[6] = 0;
            // The address is written low byte first into bytes 7 to 10. For example, 0x00012340
            // becomes 40 23 01 00.
            Inter_buffer2[7] = (byte)(StartAddr);
            Inter_buffer2[8] = (byte)(StartAddr >> 8);
            Inter_buffer2[9] = (byte)(StartAddr >> 16);
            Inter_buffer2[10] = (byte)(StartAddr >> 24);
            Inter_buffer2[11] = (byte)(CRC.CRC16(Inter_buffer2, 11));
            Inter_buffer2[12] = (byte)(CRC.CRC16(Inter_buffer2, 11) >> 8);
            int Check = 0;
            ModbusData = new byte[HexByte];
            do
            {
                try
                {
                    ModbusData = DependencyService.Get<InterfaceFunction>().SocketConnectCommend(hostip, port, Inter_buffer2);
                }
                catch (Exception ex) { Update.Text = ex.ToString(); };
                if (ModbusData[0] == 0XFF && ModbusData[1] == 0XFF && ModbusData[4] == 0x06 && ModbusData[5] == 0x12 && ModbusData[2] == (thisid + 1))
                {
                    // The echoed address bytes are rebuilt by weighting each one by powers of
                    // GetHex. Success requires the result to equal the address that was sent, not
                    // just a matching header.
                    int ReadAddr = ModbusData[7] + ModbusData[8] * GetHex + ModbusData[9] * GetHex * GetHex + ModbusData[10] * GetHex * GetHex * GetHex;
                    if (StartAddr == ReadAddr) return 0;
                }
                Check++;
            } while (Check < UpGradeRetry);
            return 1;
        }

        public async Task<int> CheckProductionInfo(int thisid)
        {
            try
            {
                byte[] Inter_buffer2 = new byte[7 + 2];
                Inter_buffer2[0] = (byte)(thisid + 1);
                Inter_buffer2[1] = 0;
                Inter_buffer2[2] = 0xFF;
                Inter_buffer2[3] = 0xFF;
                Inter_buffer2[4] = 0x01;
                Inter_buffer2[5] = 0x90;
                Inter_buffer2[6] = 0x00;
                Inter_buffer2[7] = (byte)(CRC.CRC16(Inter_buffer2, 7));
                Inter_buffer2[8] = (byte)(CRC.CRC16(Inter_buffer2, 7) >> 8);

                int check_time = 0;
                // The progress value is reset so that a 100 left over from an earlier run cannot
                // end the loop before any valid reply arrives.
                InterProcessRate = 0;

                do
                {
                    ModbusData = new byte[HexByte];
                    ModbusData = DependencyService.Get<InterfaceFunction>().SocketConnectCommand(hostip, port, Inter_buffer2);
                    // A null reply counts as a failed poll, just as a reply with the wrong header
                    // does.
                    if (ModbusData == null) check_time++;
                    else if (ModbusData[0] == 0XFF && ModbusData[1] == 0XFF && ModbusData[4] == 0x01 && ModbusData[5] == 0x90 && ModbusData[2] == (thisid + 1))
                    {
                        InterProcessRate = ModbusData[6];
                        // The percentage is posted to the main thread because this loop may run
                        // off the UI thread.
                        Device.BeginInvokeOnMainThread(() => { Update.Text = Lang_Display[28] + InterProcessRate + "%"; });

                        // Any valid reply resets the counter, so only consecutive failures lead
                        // toward a timeout.
                        check_time = 0;
                    }
                    else check_time++;
                    // The method gives up after 51 consecutive bad polls. With the 3-second pause
                    // between polls, that is at least 150 seconds without a usable reply.
                    if (check_time > 50) return 1;
                    if (InterProcessRate == 100) return 0;
                   
                        // The pause between polls blocks the current thread rather than awaiting.
                        System.Threading.Tasks.Task.Delay(3000).Wait();
                }
                while (true);
            }
            catch (Exception ex)
            {
                // Any exception, including an index error on a short reply, is reported as result
                // 2.
                return 2;
            }
        }
        async void Handle_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                // This check refuses a new upgrade while one is running, and the next check does
                // the same during a scan.
                if (Global.updating == true)
                {
                    await DisplayAlert("", lang.Lang_Display[4], lang.Lang_Display[2]);
                    return;
                }

                if (Global.scanning == true)
                {
                    await DisplayAlert("", lang.Lang_Display[5], lang.Lang_Display[2]);
                    return;
                }
                loading.IsRunning = true;
                Update.TextColor = Color.FromHex("33B9FF");
                Exceptshow1.Text = "";
                Exceptshow2.Text = "";
                Exceptshow3.Text = "";
                Exceptshow4.Text = "";
                Exceptshow5.Text = "";
                Exceptshow6.Text = "";
                Update.Text = "";
       
                // The flag is set before work starts. Every branch below clears it, and the catch
                // does too, so a failure cannot leave it stuck.
                Global.updating = true;
                Update.Text = Lang_Display[0];
                // CalcuHex runs only after ProcessHex returns 0. Each outcome shows its own
                // message.
                if (await this.ProcessHex() == 0)
                {
                    Update.Text = Lang_Output[14];
                    
                    if (await this.CalcuHex() == 0)
                    {
                        Update.Text = Lang_Display[1];
                        Global.updating = false;
                        loading.IsRunning = false;
                    }
                    else
                    {
                        Update.Text = Lang_Display[31];
                        Global.updating = false;
                        loading.IsRunning = false;
                    }
                }
                else
                {
                    Update.Text = Lang_Display[32];
                    Global.updating = false;
                    loading.IsRunning = false;
                }
              
            }
            catch (Exception ex)
            {
                // No message is shown when an exception occurs here. Only the flag and the spinner
                // are reset.
                Global.updating = false;
                loading.IsRunning = false;
            }
            loading.IsRunning = false;
        }
    }
}
