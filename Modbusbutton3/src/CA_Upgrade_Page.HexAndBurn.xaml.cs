/*
 * Converts an embedded Intel HEX firmware image into fixed-size blocks, checksums them and sends
 * them to a device over TCP. ProcessHex must run first. It reads the resource chosen by Model and
 * parses its records. It gets the header fields into myHexInfo through GetStopPatLine and
 * GetHexInfo, then lays the bytes into a fill-padded buffer and cuts them into sortHex blocks,
 * flagging all-0xFF erase blocks. CalcuHex then sets myHexInfo's lengths and CRCs from sortHex,
 * and BurnProcessTCP sends the non-erase blocks on a 1 ms timer before the close, done and final
 * steps. TCPGetPIDCmd and ReqBoot1Tcp each send one CRC16-terminated frame and retry until the
 * reply header matches.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Reflection;
using System.IO;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Modbusbutton3
{
    public partial class CA_Upgrade_Page : ContentPage
    {
        /// <summary>
        /// Returns 0 once sortHex, SortHexLen, HexSortLen and myHexInfo are filled. Returns 1 on a
        /// line checksum error, any exception while reading, no stop-pattern line, or a GetHexInfo
        /// failure.
        /// </summary>
        async Task<int> ProcessHex(string input_H=null)
        {
            Char[] temp=new char[HexByte];
            int InitAddr = 0;
            int HexAddr = 0;
            int DataLen = 0;
            int LineType = 0;
            int stoppatline = 0;
            int j = 0;
            HexStruct linestruct = new HexStruct();
            List<HexStruct> HexStructList = new List<HexStruct>();
            try
            {
                Assembly current = typeof(CA).GetTypeInfo().Assembly;
                // The stream is opened before the Model checks, so a Model that matches none of
                // the branches still reads this resource.
                Stream istream = current.GetManifestResourceStream("Modbusbutton3.H3A_220_COM_WIFI_V0226_D2021.hex");
                if (Model == GetHex)
                    {
                    istream = current.GetManifestResourceStream("Modbusbutton3.H3A_220_COM_WIFI_V0226_D2021.hex");
                    }
                else if (Model == 257)
                    {
                    istream = current.GetManifestResourceStream("Modbusbutton3.H5A_222_COM_WIFI_V0204_D2021.hex");
                    }
                else if (Model == 4352)
                    {
                    istream = current.GetManifestResourceStream("Modbusbutton3.M10A_120_COMM_V0130_M1_D2023.hex");
                    }
                using (StreamReader reader = new StreamReader(istream))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Each record is ':' then count (chars 1-2), address (3-6), type (7-8) and
                        // data from char 9. For example ":10010000…" gives DataLen 16, InitAddr
                        // 0x0100 and LineType 0.
                        temp = line.ToCharArray();
                        // A line whose checksum fails aborts the whole parse, so no partial image
                        // is ever built.
                        if (JudgeCheckSum(temp) == -1)
                        {
                            Exceptshow3.Text = Lang_Display[18];
                            return 1;
                        }

                        InitAddr = HexToInt(temp, 3, 4);
                        DataLen = HexToInt(temp, 1, 2);
                        LineType = HexToInt(temp, 7, 2);

                        // Type 1 is the end-of-file record; any lines after it are not read.
                        if (LineType == 1)
                        {
                            break;
                        }
                        else if (LineType == 3 || LineType == 5)
                        {
                            // Types 3 and 5 carry start addresses, not image data, so they add
                            // nothing to the list.
                            continue;
                        }
                        else
                        {
                            // Type 2 and 4 records hold an upper address, read big-endian from
                            // their data bytes. It stays in HexAddr for every later data record
                            // until the next such record.
                            if (LineType == 2 || LineType == 4)
                            {
                                HexAddr = 0;
                                for (int iL = 0; iL < DataLen; iL++)
                                {
                                    HexAddr <<= 8;
                                    HexAddr += HexToInt(temp, 9 + iL * 2, 2);
                                }
                            }
                            // Type 2 is a segment base, shifted by 4: data 1000 gives 0x10000.
                            // Type 4 is a linear base, shifted by 16: data 0008 gives 0x80000.
                            if (LineType == 2)
                            {
                                HexAddr <<= 4;
                            }
                            else if (LineType == 4)
                            {
                                HexAddr <<= 16;
                            }
                        }
                        if (LineType == 0)
                        {
                            // The full record address is the base plus the line's own 16-bit
                            // address. For example, HexAddr 0x80000 with InitAddr 0x0100 gives
                            // 0x80100.
                            linestruct.addr = InitAddr + HexAddr;

                            linestruct = GetHexData(linestruct, temp);

                            linestruct.dataLen = DataLen;
                            HexStructList.Add(linestruct);
                            // j counts data records and is the bound for every later loop over
                            // HexStructList.
                            j++;
                        }
                        temp = new char[HexByte];
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, such as a missing resource or a malformed line, shows the alert
                // and returns 1 without touching sortHex.
                await DisplayAlert("", Lang_Display[46], "OK");
                return 1;
            }

#region Display Relative
            stoppatline = GetStopPatLine(HexStructList);
            if (stoppatline < 0)
                {
                // 无stoppattline的话就撤回升级。
                return 1;
                }

            // GetHexInfo returning true is treated as failure and stops processing.
            if(GetHexInfo(out myHexInfo, stoppatline, HexStructList))
                {
                return 1;
                }
            Exceptshow1.Text = Lang_Output[12] + " : " + myHexInfo.ProductID.ToString();
            Exceptshow2.Text = Lang_Output[13] +" : "+ myHexInfo.Processor.ToString();
            Exceptshow3.Text = Lang_Output[14] +" : "+ myHexInfo.StartAddr.ToString();
            Exceptshow4.Text = Lang_Output[15] +" : "+ myHexInfo.StopAddr.ToString();
            Exceptshow5.Text = Lang_Output[16] +" : "+ myHexInfo.CheckSum.ToString();
#endregion

            // StartAddr and StopAddr arrive as hex text and are parsed as 8 hex digits.
            int startaddr = HexToInt(myHexInfo.StartAddr.ToCharArray(), 0, 8);
            int stopaddr = HexToInt(myHexInfo.StopAddr.ToCharArray(), 0, 8);

            // Finds the highest record address below stopaddr. With records at 0x100, 0x108 …
            // 0x1F8 and stopaddr 0x1FFF, maxaddr becomes 0x1F8, and stopaddr is then lowered to
            // that last record's start.
            int maxaddr = 0;
            for (int iTemp = 0; iTemp < j; iTemp++)
            {
                int thisaddr = (int)HexStructList[iTemp].addr;
                if (thisaddr > maxaddr && (thisaddr < stopaddr))
                {
                    maxaddr = thisaddr;
                }
            }
            if (maxaddr < stopaddr)
            {
                stopaddr = maxaddr;
            }
            else if (stopaddr % 2 == 0)
            {
                stopaddr--;
            }
            // FillVal's two hex digits give the byte that pads every gap between records.
            byte fill = (byte)HexToInt(myHexInfo.FillVal.ToCharArray(), 0, 2);
            // 32 bytes per block unless ProgSize is at least 64. CalcuHex uses the same
            // rule, so both count the same bytes per block.
            int burnsize = 32;
            if (myHexInfo.ProgSize >= 64)
            {
                burnsize = (int)myHexInfo.ProgSize;
            }

            int startaddr2 = 0;
            int datalen = 0;
            int datafile = 0;
            // datafile is the number of data bytes per address unit, taken from the first
            // consecutive record pair that does not leave a gap. For example, 16-byte records
            // whose addresses step by 8 give 16/8 = 2, and a step of 16 gives 1.
            for (int iTemp = 0; iTemp < j; iTemp++)     //只需要计算一次
            {
                startaddr2 = (int)HexStructList[iTemp + 1].addr - (int)HexStructList[iTemp].addr;
                if (startaddr2 <= HexStructList[iTemp].dataLen)
                {
                    datalen = HexStructList[iTemp].dataLen;
                    datafile = datalen / startaddr2;
                    break;
                }
            }

            // The buffer spans the address range plus one extra block, converted to bytes by
            // datafile, with a factor of 5 on top.
            int storelen = (int)(stopaddr - startaddr + burnsize + 1);
            storelen = storelen * datafile * 5;
            PerSpace[] hexdatastore = new PerSpace[storelen];
            // Every byte starts as the fill value, so addresses no record covers are sent as fill.
            for (int iTemp = 0; iTemp < storelen; iTemp++)
            {
                hexdatastore[iTemp].data = fill;
            }

            for (int iTemp = 0; iTemp < j; iTemp++)  //按下条指令抄进去datafile长度应该是一样的
            {
                int storeaddr = (int)HexStructList[iTemp].addr;
                if (storeaddr >= startaddr && storeaddr <= stopaddr)
                {
                    int writelen = (int)HexStructList[iTemp].dataLen;
                    // Address units are turned into a byte offset. For example, with startaddr
                    // 0x100 and datafile 2, a record at 0x108 is copied from byte 16.
                    int loadaddr = (storeaddr - startaddr) * datafile;
                    for (int jDataWrite = 0; jDataWrite < writelen; jDataWrite++)
                    {
                        hexdatastore[loadaddr + jDataWrite].data = HexStructList[iTemp].data[jDataWrite];
                    }
                }
            }

            //接下来按Stopat把Sort斩到burnsize
            int jmpnum = burnsize / datalen * startaddr2;
            // jmpnum, computed above, is how many address units one block covers. With burnsize
            // 64, datalen 16 and a step of 8, it is 64/16*8 = 32 units, which at datafile 2 is
            // exactly 64 bytes.
            fill = (byte)HexToInt(myHexInfo.FillVal.ToCharArray(), 0, 2);
            int k = 0;
            int waddr = 0;
            // sortHex has 10000 entries of 128 bytes, so the image must fit in 10000 blocks of at
            // most 128 bytes. addr 0 marks the end of the list for the scans below, in
            // CalcuHex and in BurnProcessTCP.
            for (int iIni = 0; iIni < 10000; iIni++)
            {
                sortHex[iIni].addr = 0;
                sortHex[iIni].data = new byte[128];
            }
            // Each block takes the next burnsize bytes of the buffer in order. waddr stays matched
            // to the block addresses only when jmpnum times datafile equals burnsize.
            for (int iTemp = startaddr; iTemp <= stopaddr; iTemp += jmpnum)     //因为要等分，按burnsize存储决不能出现sortHex[k].data[i] = fill;
            {
                sortHex[k].addr = (int)iTemp;
                for (int i = 0; i < burnsize; i++)
                {
                    sortHex[k].data[i] = hexdatastore[waddr].data;
                    waddr++;
                }
                k++;
            }

            // SortHexLen is the block count that BurnProcessTCP divides by to compute progress.
            SortHexLen = k;
            // The filled buffer is replaced by a fresh one, so the image now lives only in
            // sortHex.
            hexdatastore = new PerSpace[storelen];

            /*判断哪几行是擦除块*/
            int EraseLen = myHexInfo.EraseSize;
            // Erase checks always cover at least 128 bytes, even when the header's EraseSize is
            // smaller.
            if (EraseLen < 128)
                {
                EraseLen = 128;
                }
            // HexSortLen counts the blocks again while scanning; it stops at the first entry whose
            // addr is 0 or less.
            HexSortLen = 0;
            for (int iTemp = 0; iTemp < 10000; iTemp++)
                {
                int batn = 0;
                if (sortHex[iTemp].addr <= 0)
                    {
                    break;
                    }
                ++HexSortLen;
                sortHex[iTemp].EraseBlock = false;
                // A block is flagged EraseBlock when the EraseLen bytes starting at it, read on
                // into the following blocks, are 0xFF, e.g. all 128 when two 64-byte blocks are
                // checked. Cleared entries past the last block hold zeros, so the check stops there.
                for (int jTemp = 0; jTemp < EraseLen; jTemp++)
                    {
                    // The offset is split into a block index and a byte within it. With burnsize
                    // 64, byte 100 is byte 36 of the next block.
                    int wtemp = jTemp / burnsize;
                    int bul = jTemp % burnsize;
                    byte semp = sortHex[iTemp + wtemp].data[bul];
                    if (semp != 0xFF)
                        {
                        break;
                        }
                    batn++;
                    if (batn == EraseLen)
                        {
                        sortHex[iTemp].EraseBlock = true;
                        }
                    }
                }
            return 0;
        }

        /// <summary>
        /// Fills TotalLength10/CRCSUM10 over all blocks and TotalLength20/CRCSUM20 over non-erase
        /// blocks. Must run after ProcessHex has built sortHex.
        /// </summary>
        async Task<int> CalcuHex()
        {
            // i walks sortHex from the first block; the loop ends at the first entry whose addr is
            // 0 or less.
            int i = 0;
            int retcrc20 = 65535;
            int retcrc10 = 65535;
            int totallen10 = 0;
            int totallen20 = 0;

            // Must match ProcessHex's block size rule, or the CRCs would cover a different number
            // of bytes than each block holds.
            int burnsize = 32;
            if (myHexInfo.ProgSize >= 64)
            {
                burnsize = (int)myHexInfo.ProgSize;
            }

            // Two CRC16 chains start from 0xFFFF, passed as low and high bytes, and run over the
            // blocks in list order. The 10 pair covers every block; the 20 pair skips erase
            // blocks, the same blocks BurnProcessTCP leaves unsent.
            while (true)
            {
                if(sortHex[i].addr <= 0)
                    {
                    break;
                    }
                // Lengths grow by whole blocks, so TotalLength10 is SortHexLen times burnsize,
                // padding included.
                totallen10 += burnsize;
                // The running CRC is fed back in as its low byte then its high byte, so each block
                // continues the chain from the one before it.
                retcrc10 = CRC.CRC16Continue(sortHex[i].data, burnsize, (byte)retcrc10, (byte)(retcrc10>>8));
                if(sortHex[i].EraseBlock != true)
                    {
                    totallen20 += burnsize;
                    retcrc20 = CRC.CRC16Continue(sortHex[i].data, burnsize, (byte)retcrc20, (byte)(retcrc20>>8));
                    }
                i++;
            }
            // The 20 pair is what BurnProcessTCP checks totalTxLen against before it starts the
            // closing steps.
            myHexInfo.TotalLength10 = totallen10;
            myHexInfo.CRCSUM10 = retcrc10;

            myHexInfo.TotalLength20 = totallen20;
            myHexInfo.CRCSUM20 = retcrc20;
            return 0;
        }
        /// <summary>
        /// Holds one block for transmission. GetThisLine fills it by out parameter, and addr,
        /// NextAddr, data and dataLen are passed to BurningDataTCPTx.
        /// </summary>
        struct BurnStruct
        {
            public int addr;
            public int NextAddr;
            public int dataLen;
            public byte[] data;
            public int RunTime;
            public byte[] RxData;
        }
        /// <summary>
        /// Starts a 1 ms repeating timer and returns 0 at once; the transfer itself runs in the
        /// timer callback. ThisCol, BurnSt and the progress values are captured by that callback
        /// and carry over from one tick to the next. Returning true repeats the timer and returning
        /// false stops it.
        /// </summary>
        async Task<int> BurnProcessTCP(int id)
        {
            int ThisCol = 0;
            BurnStruct BurnSt = new BurnStruct();
            int processpercentBef = 0;
            int processpercentAft = 0;
            // totalTxLen is reset here, so only bytes acknowledged in this run count toward the
            // final length check.
            totalTxLen = 0;
            BurnSt.dataLen = (int)myHexInfo.ProgSize;
            // Any ProgSize of 32 or less is raised to 32.
            if (BurnSt.dataLen <= 32)
            {
                BurnSt.dataLen = 32;
            }

            // The stop address is parsed from the same hex text that ProcessHex used.
            int stopaddr = HexToInt(myHexInfo.StopAddr,0,8);

            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                loading.IsRunning = true;
                // A return of 1 means ThisCol has no block left to send, which ends the transfer
                // phase.
                if(GetThisLine(ThisCol, out BurnSt, (int)myHexInfo.ProgSize, stopaddr) == 1)
                {
                    Exceptshow1.Text = "";
                    Exceptshow2.Text = "";
                    Exceptshow3.Text = "";
                    Exceptshow4.Text = "";
                    Exceptshow5.Text = "";
                    Exceptshow6.Text = "";
                    //GetThisLine 1 当没找到下一指令了
                    if (totalTxLen == myHexInfo.TotalLength20)
                        {
                        Device.BeginInvokeOnMainThread(() => { Exceptshow1.Text = Lang_Display[19]; });
                        // The finishing steps run on a worker task, so the 3 s and 5 s waits do
                        // not block the UI. Every label change is marshalled back through
                        // BeginInvokeOnMainThread.
                        Task.Run(() =>
                        {
                        Task.Delay(3000).Wait();
                        
                        try
                            {
                            // BankCloseProcTCP must return 0 before BurnDoneProcTCP is tried, and
                            // that must return 0 before the final step runs. Each stage that fails
                            // shows its own message.
                            if (BankCloseProcTCP(0) == 0)
                                {
                                Device.BeginInvokeOnMainThread(() => { Exceptshow2.Text = Lang_Display[20]; });
                                Task.Delay(3000).Wait();
                                try
                                    {
                                    if (BurnDoneProcTCP(0) == 0)
                                        {
                                        Device.BeginInvokeOnMainThread(() => { Exceptshow3.Text = Lang_Display[21]; });
                                        Task.Delay(5000).Wait();
                                        Device.BeginInvokeOnMainThread(() => { Update.Text = Lang_Display[8]; });
                                        // Is_updating is cleared on both outcomes of the final
                                        // step.
                                        bool Is_updating = true;
                                        Action updatesuccess = () =>
                                        {
                                            try
                                            {
                                                Global.updating = true;
                                                // Global.updating stays true while the final
                                                // exchange runs and is cleared on every outcome
                                                // below.
                                                if (InteralProcTCP_final(0, 80, 5) == 0)
                                                {
                                                    Device.BeginInvokeOnMainThread(() =>
                                                    {
                                                        Is_updating = false;
                                                        try
                                                        {
                                                            Current_Inv.Text = Lang_Output[24];
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        Update.Text = "";
                                                        Global.updating = false;
                                                        loading.IsRunning = false;

                                                        //此处跳转主页
                                                        if (string.Compare(Global.CA_Upgrade_Direction_From_Page, "NewPlantPage") == 0)
                                                        {
                                                            // After success, the app returns to the page named
                                                            // by CA_Upgrade_Direction_From_Page. Any other value
                                                            // leaves the current page shown.
                                                            Application.Current.MainPage = new NavigationPage(new CloudNewPlantPage());
                                                        }
                                                        else if (string.Compare(Global.CA_Upgrade_Direction_From_Page, "AddInvPage") == 0)
                                                        {
                                                            Application.Current.MainPage = new NavigationPage(new CloudAddInvPage());
                                                        }
                                                        else if (string.Compare(Global.CA_Upgrade_Direction_From_Page, "HomePage") == 0)
                                                        {
                                                            Global.Main_Entry = 1;
                                                            Application.Current.MainPage = new MainPage();
                                                        }
                                                    });
                                                }
                                                else
                                                {
                                                    // Each Log_CA entry carries a numeric tag plus a
                                                    // timestamp, so the log shows which branch ended the
                                                    // run.
                                                    Settings.Log_CA = Settings.Log_CA + DateTime.Now.ToString() + "1 ||" + "\n";
                                                    Device.BeginInvokeOnMainThread(() =>
                                                    {
                                                        Is_updating = false;
                                                        DisplayAlert(Lang_Display[4], "", "ok");
                                                        Update.Text = Lang_Output[11];
                                                        Update.TextColor = Color.Red;

                                                        Btn_Select_Target.IsEnabled = true;
                                                        Global.updating = false;
                                                        loading.IsRunning = false;
                                                    });
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                Settings.Log_CA = Settings.Log_CA + DateTime.Now.ToString() + "3 ||" + e.ToString() + "\n";
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    Global.updating = false;
                                                    DisplayAlert("", Lang_Display[23], "ok");
                                                    Update.Text = Lang_Display[23];
                                                    Update.TextColor = Color.Red;
                                                    Global.updating = false;
                                                    loading.IsRunning = false;
                                                });
                                            }
                                        };
                                        Task.Run(updatesuccess);
                                    }
                                    else
                                        {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                        Settings.Log_CA = Settings.Log_CA + DateTime.Now.ToString() + "4 ||" + Exceptshow3.Text + "\n";
                                        Exceptshow3.Text = Lang_Display[24];
                                        Update.Text = Lang_Display[4];
                                        Global.updating = false;
                                        });
                                        }
                                    }
                                catch (Exception e)
                                    {
                                    Settings.Log_CA = Settings.Log_CA + DateTime.Now.ToString() + "5 ||" + e.ToString() + "\n";
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                    Exceptshow3.Text = e.ToString();
                                    Update.Text = Lang_Display[4];
                                    Global.updating = false;
                                    });
                                    }
                                }
                            else
                                {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                Exceptshow2.Text = Lang_Display[25];
                                Update.Text = Lang_Display[4];
                                Global.updating = false;
                                });
                                }
                            }
                        catch (Exception e)
                            {
                            Settings.Log_CA = Settings.Log_CA + DateTime.Now.ToString() + "6 ||" + e.ToString() + "\n";
                            Device.BeginInvokeOnMainThread(() =>
                            {
                            Exceptshow2.Text = e.ToString();
                            Update.Text = Lang_Display[4];
                            Global.updating = false;
                            });
                            }
                        });
                        }
                    else
                        {
                        // Reached when there are no more blocks but the byte total differs from
                        // TotalLength20; the device is then not told to close or finish.
                        Settings.Log_CA = Settings.Log_CA + DateTime.Now.ToString() + "7 ||" + Update.Text + "\n";
                        Update.Text = Lang_Display[26];
                        Exceptshow1.Text = Lang_Display[27];
                        Global.updating = false;
                        }
                    Settings.Log_CA = Settings.Log_CA + DateTime.Now.ToString() + "8 ||" + "\n";
                    loading.IsRunning = false;
                    // Returning false stops the timer, whether the finishing task was started or
                    // not.
                    return false;
                    }
                

                try
                {
                    int ret = 0;
                    byte[] h00 = new byte[GetHex];
                    //正常情况下都能一遍过
                    for (int trytimes = 0; trytimes < UpGradeRetry; trytimes++)
                    {
                        loading.IsRunning = true;
                        // The current block is sent up to UpGradeRetry times, with a 1 s pause
                        // after each failed send.
                        ret = BurningDataTCPTx(id, BurnSt.addr, BurnSt.NextAddr, BurnSt.data, BurnSt.dataLen, ref h00);
                        if (ret == 0)
                        {
                            break;
                        }
                        Task.Delay(1000).Wait();
                        if (trytimes == UpGradeRetry - 1)
                        {
                            //文件不匹配。
                            Settings.Log_CA = Settings.Log_CA + DateTime.Now.ToString() + "9 ||" + Update.Text + "\n";
                            // When every send attempt fails, the run ends, the timer stops and the
                            // select and start controls are shown again.
                            DisplayAlert(Lang_Display[12], Lang_Display[13], "ok");

                            Update.Text = Lang_Display[4];
                            Update.TextColor = Color.Red;

                            Global.updating = false;
                            Btn_Select_Target.IsEnabled = true;
                            Btn_Start_Upgrade.IsVisible = true;
                            loading.IsRunning = false;
                            return false;
                        }
                    }

                    // k1 keeps the index of the block just sent, so both recovery paths below can
                    // start from it.
                    int k1 = ThisCol;
                    for (int i = 0; i < 20; i++)
                    {
                        // The else chain is also checked at i = 0. If that first read fails, the
                        // same iteration already moves on to the i < 10 branch.
                        if (i == 0 && BurningDataTCPRx(id, BurnSt.addr, ref h00) == 0)  //第一下启动，不管数据对不对，url头对不对，直接发后面的
                        {
                            break;
                        }
                        else if(i == 19)
                        {
                            Settings.Log_CA = Settings.Log_CA + DateTime.Now.ToString() + "10 ||" + Update.Text + "\n";

                            Update.Text = Lang_Display[4];
                            Global.updating = false;
                            return false;
                        }
                        else if (i < 10)
                        {
                            // In iterations 0 to 9, a failed reply moves to index k1 + 1, which is
                            // sent and read back. On success its length is counted here and the
                            // loop ends with ThisCol on that block.
                            ThisCol = k1 + 1;
                            GetThisLine(ThisCol, out BurnSt, (int)myHexInfo.ProgSize, stopaddr);
                            if (BurningDataTCPTx(id, BurnSt.addr, BurnSt.NextAddr, BurnSt.data, BurnSt.dataLen, ref h00) != 0)
                                continue;
                            if (BurningDataTCPRx(id, BurnSt.addr, ref h00) != 0)
                                continue;
                            totalTxLen += BurnSt.dataLen;
                            //处理进度增加
                            break;
                        }
                        else
                        {
                            // In iterations 10 to 18, block k1 itself is sent and read again.
                            ThisCol = k1;
                            GetThisLine(ThisCol, out BurnSt, (int)myHexInfo.ProgSize, stopaddr);
                            if (BurningDataTCPTx(id, BurnSt.addr, BurnSt.NextAddr, BurnSt.data, BurnSt.dataLen, ref h00) != 0)
                                continue;
                            if (BurningDataTCPRx(id, BurnSt.addr, ref h00) != 0) 
                                continue;
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    Settings.Log_CA = Settings.Log_CA + DateTime.Now.ToString() + "11 ||" + e.ToString() + "\n";
                    Global.updating = false;
                    return false;
                }

                
                // This is the length of whichever block ended the loop: k1, or k1 + 1 after
                // recovery.
                totalTxLen += BurnSt.dataLen;
                //处理进度增加
                processpercentBef = ThisCol * 100 / SortHexLen;    //计算progress
                // processpercentAft keeps the highest percentage reached so far; the label shows
                // processpercentBef plus one.
                if(processpercentBef > processpercentAft)
                    {
                    //防止进度条倒着走。
                    processpercentAft = processpercentBef;
                    }

                // Skips erase blocks so they are never sent, in line with TotalLength20. For
                // example, after block 4, with blocks 5 and 6 flagged, ThisCol becomes 7. The addr
                // > 0 test stops the scan at the end of the list.
                for (ThisCol = ThisCol + 1; (sortHex[ThisCol].EraseBlock==true) && sortHex[ThisCol].addr>0; ThisCol++)
                    {
                    }                    
                Device.BeginInvokeOnMainThread(() =>
                {
                    Update.Text = Lang_Display[3] + (processpercentBef + 1).ToString() + "%   " + ThisCol.ToString();
                });
                // Returning true schedules the next tick with the updated ThisCol.
                return true;
            });

            return 0;
        }

        /// <summary>
        /// Returns 0 only when a reply's product id equals myHexInfo.ProductID; otherwise it
        /// returns 1 after UpGradeRetry attempts.
        /// </summary>
        async Task<int> TCPGetPIDCmd(int thisid)
        {
            byte[] cmd = new byte[8];
            cmd[0] = (byte)(thisid + 1);
            cmd[1] = 0;
            cmd[2] = 0xFF;
            cmd[3] = 0xFF;
            cmd[4] = 1;
            cmd[5] = 0;
            // The CRC16 covers the first six bytes and is appended low byte first.
            cmd[6] = (byte)(CRC.CRC16(cmd, 6) & 0xFF);
            cmd[7] = (byte)(CRC.CRC16(cmd, 6) >> 8);
            // ProductID[thisid] is cleared first, so a run with no valid reply leaves it at 0.
            ProductID[thisid] = 0;
            // A call that throws leaves ModbusData unchanged. This zeroed buffer then fails the
            // header check, and the loop simply retries.
            ModbusData = new byte[128];
            for (int trytimes = 0; trytimes < UpGradeRetry; trytimes++)
            {
                try
                {
                    ModbusData = DependencyService.Get<InterfaceFunction>().SocketConnectCommand(hostip, port, cmd);
                }
                catch (Exception e)
                {
                    Exceptshow5.Text = e.ToString();
                }
                // A reply counts only if it starts 0xFF 0xFF, echoes thisid + 1 in byte 2, and has
                // 5 and 0 in bytes 4 and 5.
                if (ModbusData[0] == 0xFF && ModbusData[1] == 0xFF && ModbusData[2] == thisid + 1 && ModbusData[4] == 5 && ModbusData[5] == 0)
                {
                    // Bytes 6 to 9 are combined least significant first, each weighted by the next
                    // power of GetHex.
                    ProductID[thisid] = ModbusData[6] + ModbusData[7] * GetHex + ModbusData[8] * GetHex * GetHex + ModbusData[9] * GetHex * GetHex * GetHex;
                    // A well-formed reply with a different id does not end the loop; the request
                    // is sent again.
                    if (myHexInfo.ProductID == ProductID[thisid])
                    {
                        return 0;
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// Returns 0 on the first reply with the expected header and 1 after UpGradeRetry attempts
        /// without one.
        /// </summary>
        async Task<int> ReqBoot1Tcp(int thisid)
        {
            // The frame writes indices 0 through 14, the last two holding the CRC.
            byte[] cmd = new byte[UpGradeRetry];
            cmd[0] = (byte)(thisid + 1);
            cmd[1] = 0;
            cmd[2] = 0xFF;
            cmd[3] = 0xFF;
            cmd[4] = 8;
            cmd[5] = 5;
            cmd[6] = 76;
            cmd[7] = 112;
            cmd[8] = 240;
            cmd[9] = 124;
            cmd[10] = UpGradeRetry;
            cmd[11] = 192;
            cmd[12] = 63;
            // The CRC16 covers the first thirteen bytes and is stored low byte first.
            cmd[13] = (byte)(CRC.CRC16(cmd, 13) & 0xFF);
            cmd[14] = (byte)(CRC.CRC16(cmd, 13) >> 8);
            ModbusData = new byte[HexByte];
            for (int trytimes = 0; trytimes < UpGradeRetry; trytimes++)
            {
                try
                {
                    ModbusData = DependencyService.Get<InterfaceFunction>().SocketConnectCommend(hostip, port, cmd);
                }
                catch (Exception e)
                {
                    Update.Text = e.ToString();
                }
                // The reply is accepted when it starts 0xFF 0xFF, echoes thisid + 1 in byte 2, and
                // has 1 and 5 in bytes 4 and 5.
                if (ModbusData[0] == 0xFF && ModbusData[1] == 0xFF && ModbusData[2] == thisid + 1 && ModbusData[4] == 1 && ModbusData[5] == 5)
                {
                    return 0;
                }
            }
            return 1;
        }
    }
}
