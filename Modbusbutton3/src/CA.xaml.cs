using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Modbusbutton3;




namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CA : ContentPage
    {

        /// <summary>
        /// Endpoint passed to every socket call in this class, together with port.
        /// </summary>
        private static  String hostip = "192.168.50.1";
        private static Int32 port = 5001;
        int total_lenth = 0;
        int total_CRC = 0;
        /// <summary>
        /// Serves as the radix when replies are assembled into little-endian integers, for example
        /// b6 + b7 * GetHex. It also sizes the small frame and checksum buffers.
        /// </summary>
        const int GetHex = 256;
        /// <summary>
        /// Size of the large frame buffer in the 0x20 data command and of the reply buffers
        /// allocated before polling.
        /// </summary>
        const int HexByte = 512;
        /// <summary>
        /// Reply buffer shared by the command methods. Each send replaces it with the latest reply,
        /// so a method reads only the reply to its own frame.
        /// </summary>
        byte[] ModbusData = new byte[2048];
        /// <summary>
        /// Progress byte taken from byte 6 of a 0x90 or 0x44 reply. The polling loops finish when
        /// it reaches 100.
        /// </summary>
        int InterProcessRate = 0;
        /// <summary>
        /// Same progress byte, but used only by InteralProcTCP_final, so the final poll does not
        /// disturb InterProcessRate.
        /// </summary>
        int InterProcessRate_final = 0;
        /// <summary>
        /// Running count of bytes sent by BurnProcessTCP. When the block list runs out, it is
        /// compared with myHexInfo.TotalLength20 to decide whether the close and done commands are
        /// sent.
        /// </summary>
        int totalTxLen = 0;
       
        /// <summary>
        /// Filled by GetHexInfo from the image's info block. CalcuHex then adds the length and CRC
        /// totals, and the command methods read the processor, addresses and product ID from it.
        /// </summary>
        HexInfo myHexInfo;
        /// <summary>
        /// Number of blocks laid out in sortHex. BurnProcessTCP divides by it when working out the
        /// progress percent.
        /// </summary>
        int SortHexLen;
        /// <summary>
        /// Number of sortHex entries with a positive address, counted during the erase-block scan.
        /// </summary>
        int HexSortLen;
        /// <summary>
        /// Attempt limit used by most command loops and by the block send and check loops.
        /// </summary>
        int UpGradeRetry = 15;
        /// <summary>
        /// Indexed by thisid. Holds the last product ID read back by TCPGetPIDCmd, or 0 if no valid
        /// reply arrived.
        /// </summary>
        int[] ProductID = new int[128];
        /// <summary>
        /// Selected string table, set by Change_Language and indexed with UI values.
        /// </summary>
        private String[] Lang_Output = null;
        /// <summary>
        /// A single exception instance thrown whenever a step of Upgrade_Inverter_FW fails, so that
        /// control jumps to the catch that clears Global.updating.
        /// </summary>
        Exception updatefail = new Exception("UpdateFail");

        /// <summary>
        /// Loads the XAML, records the page number and home-click count in Global, and picks the
        /// string table for the current language.
        /// </summary>
        public CA()
        {

            InitializeComponent();
            Global.nowpage = 11;
            Global.count_HomeClicked = 1;
            Change_Language();
        }

        /// <summary>
        /// Positions of the strings in every Lang_ array. The eleven members must stay in the same
        /// order as the eleven strings of each table.
        /// </summary>
        enum UI
        {
            Title,
            Language,
            Title_message,
            Button_Next_Inv,
            Press_ok,
            Status,
            Status_Upgrading,
            Status_Success,
            Status_Fail,

            Select_Language,
            Check_Inverter


        };

        /// <summary>
        /// Values 0 to 4, compared against Global.LanguageSet in Change_Language.
        /// </summary>
        enum LANG { TW, CN, DE, FR, JP };

        /// <summary>
        /// Each language table lists its strings in UI order. A table must keep all eleven entries,
        /// because Lang_Output is indexed by UI value.
        /// </summary>
        public String[] Lang_EN = { "CA Upgrade", "Language", "Dear Customer in order to enhance the wifi security features of your solar inverters, we recommend you to upgrade your inverter's CA (Certificate Authority)", "Select target inverter"
   ,"Press ok to start upgrade CA", "Status: ", "Upgrading", "Success", "Fail","Select language" ,"Please check is mobile phone connected to an inverter"};

        public String[] Lang_CH = { "憑證更新", "語言", "為了維持網路通訊的安全性, 請更新逆變器的憑證", "選擇要更新的設備"
        ,"點擊ok開始更新CA", "狀態: ", "更新中", "成功", "失敗","選擇語言" ,"請確認手機是否和逆變器連線著"};

        public String[] Lang_DE = { "CA Upgrade", "Language", "Dear Customer in order to enhance the wifi security features of your solar inverters, we recommend you to upgrade your inverter's CA (Certificate Authority)", "Select target inverter"
    ,"Press ok to start upgrade CA", "Status: ", "Upgrading", "Success", "Fail" ,"Select language","Please check is mobile phone connected to an inverter"};

        public String[] Lang_FR = { "CA Upgrade", "Language", "Dear Customer in order to enhance the wifi security features of your solar inverters, we recommend you to upgrade your inverter's CA (Certificate Authority)", "Select target inverter"
    ,"Press ok to start upgrade CA", "Status: ", "Upgrading", "Success", "Fail" ,"Select language","Please check is mobile phone connected to an inverter"};

        public String[] Lang_JP = { "CA Upgrade", "Language", "Dear Customer in order to enhance the wifi security features of your solar inverters, we recommend you to upgrade your inverter's CA (Certificate Authority)", "Select target inverter"
    ,"Press ok to start upgrade CA", "Status: ", "Upgrading", "Success", "Fail","Select language" ,"Please check is mobile phone connected to an inverter"};

        /// <summary>
        /// One block ready to send: its start address, the address of the next block that will
        /// actually be sent (or the rounded end address), a copy of its bytes and the count sent.
        /// </summary>
        public struct BurnStruct
        {
            public int addr;
            public int NextAddr;
            public byte[] data;
            public int dataLen;
        }


        /// <summary>
        /// Copies sortHex[col] into bs and returns 0, or returns 1 when the entry's address is 0,
        /// which marks the end of the list. NextAddr is the address of the next entry that is not
        /// an erase block. When that address is 0 (the terminator), endaddr rounded up to an even
        /// value is used instead; for example, endaddr 0x7FFF gives 0x8000. The first len bytes of
        /// the entry are copied into a fresh 300-byte array, so len must not exceed the 128 bytes
        /// each sortHex entry holds.
        /// </summary>
        int GetThisLine( int col, out BurnStruct bs,int len,int endaddr)
        {
            int i=0;
           
            bs = new BurnStruct();

            bs.addr = sortHex[col].addr;

            // Upgrade_Inverter_FW zeroes all 10000 addresses before filling, so the first zero
            // address ends the block list.
            if (bs.addr == 0) return 1;
            // Skips forward past erase blocks, because BurnProcessTCP never sends them. The
            // address passed on is therefore the next one the device will actually receive.
            do
            {
                i++;
                bs.NextAddr=sortHex[col + i].addr;
            } while (sortHex[col + i].EraseBlock && bs.NextAddr > 0);
            

            // Only the zero terminator can be lower than a real block address, so this branch
            // handles the last block that is sent.
            if (bs.NextAddr < bs.addr)
            {
                int a = endaddr;
                if (a % 2 == 1)
                {
                    a++;
                }
                bs.NextAddr = a;
            }


            bs.data =new byte[300];

            for (int j = 0; j < len; j++)
            {
                bs.data[j] = sortHex[col].data[j];

            }
            bs.dataLen = len;
            return 0;
           
        }

        /// <summary>
        /// Sends the close command 0x13 with a 0x00 byte and myHexInfo.TotalLength20 as four
        /// little-endian bytes. It succeeds when the device echoes 0x13 with a count of 0x04 and
        /// its 16-bit value in reply bytes 7 and 8 equals CRCSUM20. Returns 0 on success, or 1
        /// after UpGradeRetry attempts.
        /// </summary>
        int BankCloseProcTCP(int thisid)
        {


            byte[] Data = new byte[13];
            // The non-erase byte total computed by CalcuHex, which must have run first.
            int newlen = myHexInfo.TotalLength20;
            Data[0] = (byte)(thisid + 1);
            Data[1] = 0x00;
            Data[2] = 0xff;
            Data[3] = 0xff;
            Data[4] = 0x06;
            Data[5] = 0x13;
            Data[6] = 0x00;
            // Example: newlen 0x012340 is sent as bytes 40 23 01 00 in positions 7 to 10.
            Data[7] = (byte)(newlen & 0xff);
            Data[8] = (byte)((newlen >> 8) & 0xff);
            Data[9] = (byte)((newlen >> 16) & 0xff);
            Data[10] = (byte)((newlen >> 24) & 0xff);

            // The CRC covers bytes 0 to 10 and is appended low byte first. It is computed twice,
            // once for each half.
            Data[11] = (byte)(CRC.CRC16(Data, 11) & 0xff);
            Data[12] = (byte)(CRC.CRC16(Data, 11) >> 8);

           
            // Each attempt sends the whole frame again and judges only the reply to that attempt.
            for (int i = 0; i < UpGradeRetry; i++)
            {

                ModbusData = (DependencyService.Get<InterfaceFunction>(DependencyFetchTarget.GlobalInstance).SocketConnectCommend(hostip, port, Data));


                // Replies carry 0xFF 0xFF first and the device number in byte 2, the reverse of
                // the order in the request.
                if (ModbusData[0] == 0xff && ModbusData[1] == 0xff && ModbusData[2] == thisid + 1 
                     && ModbusData[4] == 0x04 && ModbusData[5] == 0x13)
                {
                    // Little-endian: reply bytes 7 = 0x34 and 8 = 0x12 give 0x1234, which must
                    // equal the CRC16 of the non-erase blocks.
                    int Readcheckport = ModbusData[7] + ModbusData[8] * GetHex;
                    if (myHexInfo.CRCSUM20 == Readcheckport)
                    {
                        
                        return 0;
                    }

                   
                }


            } //for
           
            return 1;
            
        }

        /// <summary>
        /// Sends the done command 0x14 with a single 0x00 payload byte. Returns 0 as soon as a
        /// reply echoes count 0x02 and command 0x14, or 1 after UpGradeRetry attempts.
        /// </summary>
        int  BurnDoneProcTCP(int thisid)
        {


            byte[] Data = new byte[9];
           
            Data[0] = (byte)(thisid + 1);
            Data[1] = 0x00;
            Data[2] = 0xff;
            Data[3] = 0xff;
            Data[4] = 0x02;
            Data[5] = 0x14;
            Data[6] = 0x00;
            // The CRC covers bytes 0 to 6 of the 9-byte frame.
            Data[7] = (byte)(CRC.CRC16(Data, 7) & 0xff);
            Data[8] = (byte)(CRC.CRC16(Data, 7) >> 8);



            for (int i = 0; i < UpGradeRetry; i++)
            {

                ModbusData = (DependencyService.Get<InterfaceFunction>(DependencyFetchTarget.GlobalInstance).SocketConnectCommend(hostip, port, Data));


                if (ModbusData[0] == 0xff && ModbusData[1] == 0xff && ModbusData[2] == thisid + 1
                     && ModbusData[4] == 0x02 && ModbusData[5] == 0x14 )
                {
                   

                    return 0;
                }


            } //for
           
            return 1;
            


        }

        /// <summary>
        /// Reads the info block before the end marker 63 C1 F8 0F F0 07 FE in the five records from
        /// st[n], as CA_Upgrade_Page and UpdatePage do.
        /// </summary>
        public bool GetHexInfo(out HexInfo Info, int n, List<HexStruct> st)
        {
            int i, j;
            int point = 0;
            // Holds the bytes of five consecutive records as two-digit hex strings, so those
            // records must hold no more than 200 bytes in all; five 16-byte records use 80.
            string[] myVer = new string[200];
            HexInfo retInfo = default(HexInfo);
            retInfo.SV = new string[2];
            retInfo.HV = new string[2];
            retInfo.Meta = new int[2];
            // The same seven bytes as Rst_Pat in GetStopPatLine and as the payload of ReqBoot2Tcp.
            string[] findHex = { "63", "C1", "F8", "0F", "F0", "07", "FE" };
            j = 0;
            // Flattens records n to n + 4 into one sequence, so the info block and its marker may
            // span record boundaries.
            for (i = 0; i < 5; i++)
            {
                for (int k = 0; k < st[i + n].dataLen; k++)
                {
                    myVer[j] = st[i + n].data[k].ToString("X2");
                    j++;
                }
            }
            // Scans every start position, so the last complete match sets point. Point is the
            // index just before the marker, that is, the last byte of the info block.
            for (i = 0; i < j; i++)
            {
                for (int k = 0; k < 7; k++)
                {
                    if (String.Compare(myVer[i + k].ToString(), findHex[k]) != 0)
                    {
                        break;
                    }
                    else if (k == 6)
                    {
                        point = i - 1;
                        break;
                    }
                }
            }
            // The info block is read backwards from point, with multi-byte fields stored
            // little-endian. Point - 1 and point are the checksum's low and high bytes, so bytes
            // 34 12 give "0x1234".
            retInfo.CheckSum = "0x" + myVer[point] + myVer[point - 1];
            retInfo.FillVal = "0x" + myVer[point - 2];
            retInfo.Delay = HexToInt(myVer[point - 3], 0, 2);
            // Each one-byte field is converted from its two hex digits, so "40" gives a program
            // size of 64.
            retInfo.ProgSize = HexToInt(myVer[point - 4], 0, 2);
            if (retInfo.ProgSize < 32) { retInfo.ProgSize = 32; }
            retInfo.EraseSize = HexToInt(myVer[point - 5], 0, 2);
            // The four digit pairs are joined most significant first, so bytes 00 80 00 00 at
            // point - 13 to point - 10 give "00008000", which later parses to 0x8000.
            retInfo.StartAddr = myVer[point - 10].ToString() + myVer[point - 11] + myVer[point - 12] + myVer[point - 13];
            retInfo.StopAddr = myVer[point - 6].ToString() + myVer[point - 7] + myVer[point - 8] + myVer[point - 9];
            retInfo.BR = HexToInt(myVer[point - 14] + myVer[point - 15], 0, 4);
            retInfo.SV[0] = HexToInt(myVer[point - 16], 0, 2).ToString("00");
            retInfo.SV[1] = HexToInt(myVer[point - 17], 0, 2).ToString("00");
            retInfo.HV[0] = HexToInt(myVer[point - 18], 0, 2).ToString("00");
            retInfo.HV[1] = HexToInt(myVer[point - 19], 0, 2).ToString("00");
            retInfo.Processor = HexToInt(myVer[point - 20], 0, 2);
            // The product ID spans point - 24 to point - 21 and is parsed as eight hex digits.
            // TCPGetPIDCmd compares it with the device's reply.
            retInfo.ProductID = HexToInt(myVer[point - 21] + myVer[point - 22] + myVer[point - 23] + myVer[point - 24], 0, 8);
            retInfo.Meta[0] = HexToInt(myVer[point - 25], 0, 2);
            retInfo.Meta[1] = HexToInt(myVer[point - 26], 0, 2);
            Info = retInfo;
            // Always returns false; Upgrade_Inverter_FW ignores the result and uses only Info.
            return false;
        }


        /// <summary>
        /// Returns the index of the record in which the Stop_Pat sequence ends, provided the
        /// Rst_Pat sequence ends in a later record index above 0 and fewer than five records after
        /// it. Otherwise, or on any exception, it returns -1. The match count i is not reset
        /// between records, so either pattern may span a record boundary. The two patterns equal
        /// the payloads sent by ReqBoot1Tcp and ReqBoot2Tcp.
        /// </summary>
        public int GetStopPatLine(List<HexStruct> st)
        {


            try
            {
                int i = 0;
                int[] Stop_Pat = { 0x4C, 0x70, 0xF0, 0x7C, 0x0F, 0xC0, 0x3F };
                int[] Rst_Pat = { 0x63, 0xC1, 0xF8, 0x0F, 0xF0, 0x07, 0xFE };
                int FindStop = 0;
                int FindRst = 0;
                int LineMax = st.Count;
                bool Find;

                i = 0;
                Find = false;

                // Stops at the first complete match, so FindStop is the earliest record in which
                // the pattern completes.
                for (int l = 0; l < LineMax; l++)
                {


                    for (int j = 0; j < st[l].dataLen; j++)
                    {
                        if (Stop_Pat[i] == st[l].data[j])
                        {
                            i++;
                        }
                        else if (Stop_Pat[i] != st[l].data[j])
                        {
                            i = 0;
                        }

                        if (i == 7)
                        {
                            FindStop = l;
                            Find = true;
                            break;
                        }

                    }

                    if (Find == true) break;
                }


            i = 0;
            Find = false;

            for (int l = 0; l < LineMax; l++)
            {


                for (int j = 0; j < st[l].dataLen; j++)
                {
                    if (Rst_Pat[i] == st[l].data[j])
                    {
                        i++;
                    }
                    else if (Rst_Pat[i] != st[l].data[j])
                    {
                        i = 0;
                    }

                    if (i == 7)
                    {
                        FindRst = l;
                        Find = true;
                        break;
                    }

                }

                if (Find == true) break;
            }



            // Example: FindStop 40 and FindRst 42 give a difference of 2, so 40 is returned.
            // FindRst 0 means no match was found, and -1 is returned.
            if (FindRst - FindStop < 5 && FindRst > 0)
            {
                return FindStop;
            }
            return -1;

            }
            catch (Exception)
            {

                return -1;
            }

        }






        


        /// <summary>
        /// Parses size hex digits starting at hex[pos], most significant first. The loop walks from
        /// the last digit while pow grows 1, 16, 256 and so on. Example: "1A" gives 10 * 1 + 1 * 16
        /// = 26. Upper-case and lower-case letters give the same result.
        /// </summary>
        int HexToInt(char[] hex, int pos, int size)
        {
            int var = 0;
            int p = 0;
            int pow = 1;
            for (int i = size - 1; i >= 0; i--, pow *= 16)
            {
                switch (hex[pos + i])
                {
                    case '0': p = 0; break;
                    case '1': p = 1; break;
                    case '2': p = 2; break;
                    case '3': p = 3; break;
                    case '4': p = 4; break;
                    case '5': p = 5; break;
                    case '6': p = 6; break;
                    case '7': p = 7; break;
                    case '8': p = 8; break;
                    case '9': p = 9; break;
                    case 'a':
                    case 'A': p = 10; break;
                    case 'b':
                    case 'B': p = 11; break;
                    case 'c':
                    case 'C': p = 12; break;
                    case 'd':
                    case 'D': p = 13; break;
                    case 'e':
                    case 'E': p = 14; break;
                    case 'f':
                    case 'F': p = 15; break;
                }
                var += p * pow;
            }
            return var;
        }

        /// <summary>
        /// String form of the parser above, with the same digit order and case handling; "00008000"
        /// with pos 0 and size 8 gives 32768.
        /// </summary>
        int HexToInt(String strhex, int pos, int size)
        {
            char[] chrtempp = new char[20];
            int var = 0;
            int p = 0;
            int pow = 1;


            chrtempp = strhex.ToCharArray();

            for (int i = size - 1; i >= 0; i--, pow *= 16)
            {
                switch (chrtempp[pos + i])
                {
                    case '0': p = 0; break;
                    case '1': p = 1; break;
                    case '2': p = 2; break;
                    case '3': p = 3; break;
                    case '4': p = 4; break;
                    case '5': p = 5; break;
                    case '6': p = 6; break;
                    case '7': p = 7; break;
                    case '8': p = 8; break;
                    case '9': p = 9; break;
                    case 'a':
                    case 'A': p = 10; break;
                    case 'b':
                    case 'B': p = 11; break;
                    case 'c':
                    case 'C': p = 12; break;
                    case 'd':
                    case 'D': p = 13; break;
                    case 'e':
                    case 'E': p = 14; break;
                    case 'f':
                    case 'F': p = 15; break;
                }
                var += p * pow;
            }
            return var;
        }


        /// <summary>
        /// Decodes the data field of one Intel HEX line of the form ":LLAAAATTDD...CC". The byte
        /// count LL is read from characters 1 and 2, and the data pairs start at character 9.
        /// Example: ":10C00000..." has LL 0x10, so 32 characters yield 16 bytes. The record must
        /// hold no more than 128 bytes, the size of the new array. A new array is made on every
        /// call, so records added to a list never share a buffer.
        /// </summary>
        public HexStruct GetHexData(HexStruct des, char[] hexline)
        {



            int j = 0;

            int count = 2 * HexToInt(hexline, 1, 2);
            des.data = new byte[128];

            for (int i = 9; i < count + 9; i += 2)
            {
                des.data[j] = (byte)(HexToInt(hexline, i, 2));
                j++;

            }
            return des;

        }



        /// <summary>
        /// Block table built by Upgrade_Inverter_FW. Entries run from index 0 up to the first zero
        /// address, and each holds a 128-byte data array.
        /// </summary>
        SortedHex[] sortHex = new SortedHex[10000];

        /// <summary>
        /// Fields read from the image's info block, plus totals set by CalcuHex: TotalLength10 and
        /// CRCSUM10 cover every block, while TotalLength20 and CRCSUM20 cover only blocks that are
        /// not erase blocks.
        /// </summary>
        public struct HexInfo
        {

            public int[] Meta;
            public int ProductID;
            public int Processor;
            public String[] HV;
            public String[] SV;
            public String StartAddr;
            public String StopAddr;
            public int EraseSize;
            public int ProgSize;
            public String FillVal;
            public String CheckSum;
            public int Delay;
            public int DelayTemp;
            public int BR;

            public int TotalLength10;
            public int CRCSUM10;
            public int TotalLength20;
            public int CRCSUM20;



        }
        /// <summary>
        /// One parsed data record: its absolute address (extended address plus 16-bit offset), its
        /// bytes and their count.
        /// </summary>
        public struct HexStruct
        {
            public int addr;
            public byte[] data;
            public int dataLen;
        }

        /// <summary>
        /// One block of the image. EraseBlock is set when a run of at least the erase size, counted
        /// from this block, is all 0xFF.
        /// </summary>
        public struct SortedHex
        {
            public int addr;
            public bool EraseBlock;

            public byte[] data;
        }

        /// <summary>
        /// One byte of the flat image assembled before it is split into blocks.
        /// </summary>
        public struct PerSpace
        {

            public byte data;
        }


        /// <summary>
        /// Returns 999 when the computed checksum byte matches and -1 otherwise.
        /// Upgrade_Inverter_FW calls it for each line but ignores the result, so parsing carries on
        /// either way.
        /// </summary>
        public int JudgeCheckSum(char[] data)
        {



            int[] testdata = new int[GetHex];
            int sum = 0;
            int j = 0;

            // Starting at index 1 skips the leading ':' of the Intel HEX line and reads each
            // following character pair as a byte.
            for (int i = 1; i < data.Length; i += 2)
            {
                testdata[j] = HexToInt(data, i, 2);

                j++;
            }

            for (int i = 0; i < j; i++)
            {


                sum += testdata[i];

            }
            // Two's complement of the low byte: a sum of 0x1234 keeps 0x34, and 0xFF - 0x34 + 1 =
            // 0xCC. A low byte of 0 gives 0x100, which the next mask turns back into 0.
            sum = (0xff - (sum & 0xff)) + 1;

            sum &= 0xff;

            if (sum == testdata[j])
            {
                return 999;
            }


            return -1;

        }









        /// <summary>
        /// Walks sortHex until the first address at or below 0. It continues a CRC16 seeded with
        /// 0xFFFF over withdata bytes of each block, and keeps a second count and CRC that skip
        /// erase blocks. Example: three 32-byte blocks with the middle one an erase block give
        /// TotalLength10 96 and TotalLength20 64. The method contains no await, so it finishes
        /// before its task is returned.
        /// </summary>
        public async Task<int> CalcuHex()
        {

                int len = 0;
                int alllen = 0xFFFF;

                int allen = 0;
                int allen20 = 0xFFFF;

                int thelen = 0;


                // Uses the same 32-or-ProgSize rule as sizemax in Upgrade_Inverter_FW, so the CRC
                // covers exactly the bytes placed in each block.
                int withdata = 32;
                if (myHexInfo.ProgSize >= 64) withdata =myHexInfo.ProgSize;


                while (true)
                {

                    if (sortHex[len].addr <= 0) break;

                    allen += withdata;
                    // The running CRC is passed back in as its low and high bytes, which chains
                    // the blocks into one checksum.
                    alllen = CRC.CRC16Continue(sortHex[len].data, withdata, (byte)(alllen & 0xff), (byte)((alllen >> 8) & 0xff));
                   

                    if (sortHex[len].EraseBlock == false)
                    {
                        thelen += withdata;
                        allen20 = CRC.CRC16Continue(sortHex[len].data, withdata, (byte)(allen20 & 0xff), (byte)((allen20 >> 8) & 0xff));
                    }

                    len++;
                }

                myHexInfo.TotalLength10 = allen;
                myHexInfo.CRCSUM10 = alllen;

                myHexInfo.TotalLength20 = thelen;
                myHexInfo.CRCSUM20 = allen20;

                return 0;

        }

        private void TapHomePage(Object sender, EventArgs args)
        {






        }

        /// <summary>
        /// Sends the image block by block from a background loop. The returned task completes with
        /// 0 once the timer is set, not when the work ends, so callers cannot await the result of
        /// the burn.
        /// </summary>
        public async Task<int>BurnProcessTCP(int id)
        {


                int col = 0;
                int stopaddr;
                int processpercentBef = 0;
                int processpercentAft = 0;

                BurnStruct BurnSt;

                BurnSt = new BurnStruct();
                // Reset so that the end-of-list check compares only the bytes sent during this
                // run.
                totalTxLen = 0;



                // The block length sent per block, never below 32.
                BurnSt.dataLen = myHexInfo.ProgSize;
                if (BurnSt.dataLen <= 32) BurnSt.dataLen = 32;

                // Taken from the info block's stop address, not from the adjusted value worked out
                // in Upgrade_Inverter_FW. GetThisLine uses it for the last block's next address.
                stopaddr = HexToInt(myHexInfo.StopAddr, 0, 8);


               
                // Sends one block per call. Returning true sends the next block, and false stops.
                // The calls run on a background task started from a one-shot timer. The returned
                // task completes as soon as the timer is started, not when burning ends.
                Func<bool> tick = () =>
                {


                   

                    // BurnSt.dataLen is read before the out parameter replaces BurnSt, and
                    // GetThisLine stores it back, so the length carries over from block to block.
                    // A return of 1 means the list has run out; the finishing steps run only if
                    // totalTxLen equals TotalLength20.
                    if (GetThisLine(col, out BurnSt, BurnSt.dataLen, stopaddr) == 1)
                    {
                        if (totalTxLen == myHexInfo.TotalLength20)

                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                            });





                            // Wait blocks only the background thread running tick, not the UI
                            // thread.
                            System.Threading.Tasks.Task.Delay(3000).Wait();

                            try
                            {

                                // The sequence is close, wait 3 s, done, wait 5 s, then a final
                                // progress poll. Every failure branch clears Global.updating.
                                if (BankCloseProcTCP(0) == 0)
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                    });


                                    System.Threading.Tasks.Task.Delay(3000).Wait();
                                    try
                                    {
                                        if (BurnDoneProcTCP(0) == 0)
                                        {
                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                            });

                                            System.Threading.Tasks.Task.Delay(5000).Wait();

                                            // Started without awaiting, so tick returns false
                                            // right after starting it and the background loop ends
                                            // while the final poll goes on.
                                            System.Threading.Tasks.Task.Run(() => {
                                                try
                                                {
                                                    Global.updating = true;

                                                    // Polls until the device reports 100. The 80 and 5
                                                    // arguments are passed through to
                                                    // InteralProcTCP_final.
                                                    if (InteralProcTCP_final(0,80,5) == 0 )
                                                    {
                                                        Device.BeginInvokeOnMainThread(() =>
                                                        {
                                                            Global.updating = false;
                                                        });
                                                    }
                                                    else
                                                    {
                                                        Device.BeginInvokeOnMainThread(() =>
                                                        {

                                                            // DisplayAlert touches the page, so it runs inside
                                                            // BeginInvokeOnMainThread.
                                                            DisplayAlert(Lang_Output[(int)UI.Status_Fail], Lang_Output[(int)UI.Check_Inverter], "ok");

                                                            Global.updating = false;
                                                        });
                                                    }
                                                }
                                                catch (Exception)
                                                {
                                                    Device.BeginInvokeOnMainThread(() =>
                                                    {
                                                        Global.updating = false;
                                                    });
                                                }
                                            });

                                        }
                                        else
                                        {
                                            Global.updating = false;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        Global.updating = false;
                                    }

                                }
                                else
                                {
                                    Global.updating = false;
                                }
                            }
                            catch (Exception)
                            {
                                Global.updating = false;
                            }
                        }
                        else
                        {
                            Global.updating = false;

                        }




                        return false;


                    }



                    // Receives the device's reply to each data frame, so the check loop below can
                    // test it.
                    byte[] UnitData = new byte[GetHex];


                    try
                    {

                        // Only a null reply counts as a send failure. Each failure waits 1 s, and
                        // the last allowed failure clears Global.updating and stops the loop.
                        for (int i = 0; i < UpGradeRetry; i++)
                        {
                            if (BurningDataTCPTx(id, BurnSt.addr, BurnSt.NextAddr, BurnSt.data, BurnSt.dataLen, ref UnitData) == 0) break;

                            System.Threading.Tasks.Task.Delay(1000).Wait();

                            if (i == UpGradeRetry - 1)
                            {
                                Global.updating =false;
                                return false;
                            }
                        }


                        // If the reply does not confirm this block's address, the block is sent
                        // again and the new reply is checked on the next pass. With UpGradeRetry
                        // 15, up to 15 checks run before giving up.
                        for (int i = 0; i < UpGradeRetry; i++)
                        {
                            if (BurningDataTCPRx(id, BurnSt.addr, ref UnitData) == 0) break;
                            BurningDataTCPTx(id, BurnSt.addr, BurnSt.NextAddr, BurnSt.data, BurnSt.dataLen, ref UnitData);

                            if (i == UpGradeRetry - 1)
                            {
                                Global.updating= false;
                                return false;
                            }

                        }
                    }
                    catch (Exception)
                    {
                        Global.updating = false;
                        return false;
                    }


                    // Counts dataLen per sent block, so it matches TotalLength20 only if every
                    // non-erase block was sent with the same block length CalcuHex used.
                    totalTxLen+= BurnSt.dataLen;
                    // Example: col 50 of SortHexLen 200 gives 25 percent. processpercentAft keeps
                    // the highest value reached.
                    processpercentBef = (int)(col * 100 / SortHexLen);
                    if (processpercentBef > processpercentAft)
                    {
                        processpercentAft = processpercentBef;
                       
                    }

                    
                    // Advances past erase blocks so they are never sent. It stops at the zero
                    // terminator, which the next GetThisLine call reports as the end.
                    col++;
                    while (true)
                    {
                        if (sortHex[col].EraseBlock == false || sortHex[col].addr <= 0) break;
                        col++;
                    }



                    Device.BeginInvokeOnMainThread(() =>
                    {
                    });


                   

                    return true;
                  

                };
                // The timer fires once after 1 ms, because its callback returns false. It then
                // starts a background loop that calls tick until tick returns false.
                Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
                {
                    System.Threading.Tasks.Task.Run(() => { while (tick()) { } });
                    return false;
                });

            return 0;
        }



        /// <summary>
        /// Builds the 0x20 data frame: addr1 and addr2 as four little-endian bytes each, followed
        /// by len data bytes. The count byte is 9 + len, so len must not exceed 246. Example: len
        /// 32 puts 41 in byte 4 and the CRC in bytes 46 and 47. The rest of the 512-byte array
        /// stays zero. Returns 0 for any non-null reply; BurningDataTCPRx checks its content.
        /// </summary>
        int BurningDataTCPTx(int thisid, int addr1, int addr2, byte[] buf, int len, ref byte[] ModbusData)
        {

            byte[] Data = new byte[HexByte];
            Data[0] = (byte)(thisid + 1);
            Data[1] = 0x00;
            Data[2] = 0xff;
            Data[3] = 0xff;
            Data[4] = (byte)(9 + len);
            Data[5] = 0x20;
            Data[6] = (byte)(addr1 & 0xff);
            Data[7] = (byte)((addr1 >> 8) & 0xff);
            Data[8] = (byte)((addr1 >> 16) & 0xff);
            Data[9] = (byte)((addr1 >> 24) & 0xff);
            Data[10] = (byte)(addr2 & 0xff);
            Data[11] = (byte)((addr2 >> 8) & 0xff);
            Data[12] = (byte)((addr2 >> 16) & 0xff);
            Data[13] = (byte)((addr2 >> 24) & 0xff);


            for (int i = 0; i < len; i++)
            {


                Data[i + 14] = (buf[i]);




            }

            // The CRC covers the 14 header and address bytes plus the data.
            Data[14 + len] = (byte)(CRC.CRC16(Data, 14 + len) & 0xff);
            Data[15 + len] = (byte)(CRC.CRC16(Data, 14 + len) >> 8);


            // The ModbusData parameter hides the field, so the reply goes to the caller's array
            // (UnitData in BurnProcessTCP), not to the shared buffer.
            ModbusData = new byte[128];
            ModbusData = (DependencyService.Get<InterfaceFunction>(DependencyFetchTarget.GlobalInstance).SocketConnectCommand(hostip, port, Data));

            if (ModbusData != null)
            {
                return 0;
            }
            else
            {

                return 1;
            }


        }

        /// <summary>
        /// Variant with command 0x42 and a two-byte little-endian address. The count byte is 3 +
        /// len and the frame sits in a 256-byte array, so len must not exceed 246 here as well.
        /// </summary>
        int BurningDataTCPTx(int thisid, int addr1, byte[] buf, int len, ref byte[] ModbusData)
        {

            byte[] Data = new byte[GetHex];
            Data[0] = (byte)(thisid + 1);
            Data[1] = 0x00;
            Data[2] = 0xff;
            Data[3] = 0xff;
            Data[4] = (byte)(3 + len);
            Data[5] = 0x42;
            Data[6] = (byte)(addr1 & 0xff);
            Data[7] = (byte)((addr1 >> 8) & 0xff);


            for (int i = 0; i < len; i++)
            {
                Data[i + 8] = (buf[i]);
            }

            Data[8 + len] = (byte)(CRC.CRC16(Data, 8 + len) & 0xff);
            Data[9 + len] = (byte)(CRC.CRC16(Data, 8 + len) >> 8);


            ModbusData = new byte[128];
            ModbusData = (DependencyService.Get<InterfaceFunction>(DependencyFetchTarget.GlobalInstance).SocketConnectCommand(hostip, port, Data));

            if (ModbusData != null)
            {
                return 0;
            }
            else
            {

                return 1;
            }


        }


        /// <summary>
        /// Returns 0 when the reply echoes count 0x05 and command 0xA0 for this device and bytes 6
        /// to 9, read little-endian, equal addr1. Example: bytes 00 10 00 00 give 0x1000. Any other
        /// reply, or one shorter than four bytes, returns 1.
        /// </summary>
        public int BurningDataTCPRx(int thisid, int addr1, ref byte[] ModbusData)
        {


            if(ModbusData.Length<4)
            {
                return 1;
            }


            if (ModbusData[0] == 0xff && ModbusData[1] == 0xff && ModbusData[2] == thisid + 1 && ModbusData[4] == 0x05 && ModbusData[5] == 0xa0
                && (ModbusData[9] * GetHex * GetHex * GetHex + ModbusData[8] * GetHex * GetHex + ModbusData[7] * GetHex + ModbusData[6]) == addr1) return 0;
            else return 1;

        }



        /// <summary>
        /// Sends command 0x00 with no payload and reads the device's product ID from bytes 6 to 9
        /// of a 0x05/0x00 reply. Success needs the ID to equal myHexInfo.ProductID; a valid reply
        /// with another ID is retried like a failure. Returns 0 or 1. The method contains no await,
        /// so it finishes synchronously.
        /// </summary>
        public async Task<int> TCPGetPIDCmd(int thisid)
        {


            //Get PID Modbus Command

                Byte[] pid = new Byte[8];

                pid[0] = (byte)(thisid + 1);
                pid[1] = 0x00;
                pid[2] = 0xFF;
                pid[3] = 0xFF;
                pid[4] = 0x01;
                pid[5] = 0x00;
                pid[6] = (byte)(CRC.CRC16(pid, 6) & 0xFF);
                pid[7] = (byte)(CRC.CRC16(pid, 6) >> 8);

                ProductID[thisid] = 0;

                ModbusData = new byte[128];
                for (int i = 0; i < UpGradeRetry; i++)
                {


                    try
                    {

                        // An exception from the call is swallowed and ModbusData keeps its
                        // previous content, which the check below then inspects again.
                        ModbusData = (DependencyService.Get<InterfaceFunction>(DependencyFetchTarget.GlobalInstance).SocketConnectCommand(hostip, port, pid));
                    }
                    catch (Exception)
                    {
                    }

                    if (ModbusData[0] == 0xFF && ModbusData[1] == 0xff && ModbusData[2] == thisid + 1
                        && ModbusData[4] == 0x05 && ModbusData[5] == 0x00)
                    {


                        // Little-endian: bytes 01 02 00 00 give 0x0201.
                        ProductID[thisid] = (ModbusData[6]) + (ModbusData[7] * GetHex) + (ModbusData[8] * GetHex * GetHex) + (ModbusData[9] * GetHex * GetHex * GetHex);



                        if (ProductID[thisid] == myHexInfo.ProductID)
                        {
                            return 0;



                        }

                    }





                } //for
                return 1;

        }

        /// <summary>
        /// Sends command 0x05 with a seven-byte payload equal to GetStopPatLine's Stop_Pat. Returns
        /// 0 once a reply echoes count 0x01 and command 0x05, or 1 after UpGradeRetry attempts.
        /// </summary>
        public async Task<int>ReqBoot1Tcp(int thisid)
        {

                byte[] Boot1 = new byte[15];

                Boot1[0] = (byte)(thisid + 1);
                Boot1[1] = 0x00;
                Boot1[2] = 0xFF;
                Boot1[3] = 0xFF;
                Boot1[4] = 0x08;
                Boot1[5] = 0x05;
                Boot1[6] = 0x4C;
                Boot1[7] = 0x70;
                Boot1[8] = 0xF0;
                Boot1[9] = 0x7C;
                Boot1[10] = 0x0F;
                Boot1[11] = 0xC0;
                Boot1[12] = 0x3F;
                Boot1[13] = (byte)(CRC.CRC16(Boot1, 13) & 0xFF);
                Boot1[14] = (byte)(CRC.CRC16(Boot1, 13) >> 8);


                ModbusData = new byte[HexByte];
                for (int i = 0; i < UpGradeRetry; i++)
                {

                    try
                    {
                        ModbusData = (DependencyService.Get<InterfaceFunction>(DependencyFetchTarget.GlobalInstance).SocketConnectCommend(hostip, port, Boot1));
                    }
                    catch (Exception)
                    {
                    }



                    if (ModbusData[0] == 0xFF && ModbusData[1] == 0xff && ModbusData[2] == thisid + 1
                        && ModbusData[4] == 0x01 && ModbusData[5] == 0x05)
                    {

                        return 0;

                    }

                } //for
                return 1;

        }

        /// <summary>
        /// Same form as ReqBoot1Tcp, but with command 0x06 and the seven marker bytes that
        /// GetHexInfo searches for. The expected acknowledgement is 0x01/0x06.
        /// </summary>
        public async Task<int>ReqBoot2Tcp(int thisid)
        {

                byte[] Boot2 = new byte[15];

                Boot2[0] = (byte)(thisid + 1);
                Boot2[1] = 0x00;
                Boot2[2] = 0xFF;
                Boot2[3] = 0xFF;
                Boot2[4] = 0x08;
                Boot2[5] = 0x06;
                Boot2[6] = 0x63;
                Boot2[7] = 0xC1;
                Boot2[8] = 0xF8;
                Boot2[9] = 0x0F;
                Boot2[10] = 0xF0;
                Boot2[11] = 0x07;
                Boot2[12] = 0xFE;
                Boot2[13] = (byte)(CRC.CRC16(Boot2, 13) & 0xFF);
                Boot2[14] = (byte)(CRC.CRC16(Boot2, 13) >> 8);

                ModbusData = new byte[HexByte];
                for (int i = 0; i < UpGradeRetry; i++)
                {

                    try
                    {
                        ModbusData = (DependencyService.Get<InterfaceFunction>(DependencyFetchTarget.GlobalInstance).SocketConnectCommend(hostip, port, Boot2));
                    }
                    catch (Exception)
                    {
                    }



                    if (ModbusData[0] == 0xFF && ModbusData[1] == 0xff && ModbusData[2] == thisid + 1
                        && ModbusData[4] == 0x01 && ModbusData[5] == 0x06)
                    {

                        return 0;

                    }

                } //for
                return 1;

        }


        /// <summary>
        /// Sends command 0x11 with myHexInfo.Processor as its single payload byte, so GetHexInfo
        /// must have run. Returns 0 once the reply echoes 0x02/0x11.
        /// </summary>
        public async Task<int>  ProcessorSelectTCP(int thisid)
        {

                byte[] Boot1 = new byte[9];

                Boot1[0] = (byte)(thisid + 1);
                Boot1[1] = 0x00;
                Boot1[2] = 0xFF;
                Boot1[3] = 0xFF;
                Boot1[4] = 0x02;
                Boot1[5] = 0x11;
                Boot1[6] = (byte)(myHexInfo.Processor);
                Boot1[7] = (byte)(CRC.CRC16(Boot1, 7) & 0xFF);
                Boot1[8] = (byte)(CRC.CRC16(Boot1, 7) >> 8);


                ModbusData = new byte[HexByte];
                for (int i = 0; i < UpGradeRetry; i++)
                {

                    try
                    {
                        ModbusData = (DependencyService.Get<InterfaceFunction>(DependencyFetchTarget.GlobalInstance).SocketConnectCommend(hostip, port, Boot1));
                    }
                    catch (Exception)
                    {
                    }



                    if (ModbusData[0] == 0xFF && ModbusData[1] == 0xff && ModbusData[2] == thisid + 1
                        && ModbusData[4] == 0x02 && ModbusData[5] == 0x11)
                    {

                        return 0;

                    }

                } //for
                return 1;

        }

        /// <summary>
        /// Sends command 0x12 with a 0x00 byte and the info block's start address as four
        /// little-endian bytes. It succeeds only when reply bytes 7 to 10 echo the same address.
        /// Returns 0, 1 after UpGradeRetry attempts, or -1 if an exception escapes the loop; the
        /// caller treats any nonzero value as failure.
        /// </summary>
        public async Task<int> BankSelectTCP(int thisid)
        {

            try
            {



                byte[] Boot1 = new byte[13];

                int Newaddr = HexToInt(myHexInfo.StartAddr, 0, 8);
                Boot1[0] = (byte)(thisid + 1);
                Boot1[1] = 0x00;
                Boot1[2] = 0xFF;
                Boot1[3] = 0xFF;
                Boot1[4] = 0x06;
                Boot1[5] = 0x12;
                Boot1[6] = 0x00;
                Boot1[7] = (byte)(Newaddr & 0xff);
                Boot1[8] = (byte)((Newaddr >> 8) & 0xff);
                Boot1[9] = (byte)((Newaddr >> 16) & 0xff);
                Boot1[10] = (byte)((Newaddr >> 24) & 0xff);


                Boot1[11] = (byte)(CRC.CRC16(Boot1, 11) & 0xFF);
                Boot1[12] = (byte)(CRC.CRC16(Boot1, 11) >> 8);


                ModbusData = new byte[HexByte];
                for (int i = 0; i < UpGradeRetry; i++)
                {

                    try
                    {
                        ModbusData = (DependencyService.Get<InterfaceFunction>(DependencyFetchTarget.GlobalInstance).SocketConnectCommend(hostip, port, Boot1));
                    }
                    catch (Exception)
                    {
                    }



                    if (ModbusData[0] == 0xff && ModbusData[1] == 0xff &&  
                        ModbusData[4] == 0x06 && ModbusData[5] == 0x12 && ModbusData[2] ==  thisid + 1)
                    {
                        int readnewaddr=(ModbusData[7])+(ModbusData[8]*GetHex) + (ModbusData[9] * GetHex*GetHex) + (ModbusData[10] * GetHex*GetHex*GetHex);

                        if (Newaddr == readnewaddr)
                        {


                            return 0;

                        }

                    }

                } //for
                return 1;
            }
            catch (Exception)
            {
                return -1;
            }



        }


        /// <summary>
        /// Polls command 0x90 every 3 s and stores progress byte 6. A valid reply resets the miss
        /// counter, and 51 misses in a row return 1 after about 150 s of delays. Returns 0 once the
        /// device reports 100, or 2 on an exception. The b and mod arguments do not affect the
        /// frame.
        /// </summary>
        public async Task<int>InteralProcTCP(int thisid,int b,int mod)
        {

            try
            {

                byte[] Data = new byte[9];

                Data[0] = (byte)(thisid + 1);
                Data[1] = 0x00;
                Data[2] = 0xFF;
                Data[3] = 0xFF;
                Data[4] = 0x01;
                Data[5] = 0x90;
                Data[6] = 0x00;
                Data[7] = (byte)(CRC.CRC16(Data, 7) & 0xFF);
                Data[8] = (byte)(CRC.CRC16(Data, 7) >> 8);

                int counter = 0;
                InterProcessRate = 0;


                for (; ; )
                {


                    // The fresh buffer is replaced at once by the call result, so a null result is
                    // caught by the test below.
                    ModbusData = new byte[HexByte];
                    ModbusData = (DependencyService.Get<InterfaceFunction>(DependencyFetchTarget.GlobalInstance).SocketConnectCommand(hostip, port, Data));

                    if (ModbusData == null)
                    {
                        counter++;
                    }
                    else if (ModbusData[0] == 0xFF && ModbusData[1] == 0xff && ModbusData[4] == 0x01
                        && ModbusData[5] == 0x90 && ModbusData[2] == thisid + 1)
                    {

                        InterProcessRate = (ModbusData[6]);




                        Device.BeginInvokeOnMainThread(() =>
                        {
                        });

                        counter = 0;
                    }
                    else
                    {
                        counter++;
                    }

                    if (counter > 50) return 1; //timeout
                    if (InterProcessRate == 100) return 0;

                    System.Threading.Tasks.Task.Delay(3000).Wait();
                }

            }
            catch (Exception)
            {
                return 2;

            }


        }




        /// <summary>
        /// Like InteralProcTCP, but uses command 0x44 with a 0x02 reply count and a limit of 30
        /// misses. On reaching 100 it leaves the loop and returns 0.
        /// </summary>
        public int check_process(int thisid)
        {
            byte[] pid = new byte[8];

            pid[0] = (byte)(thisid + 1);
            pid[1] = 0x00;
            pid[2] = 0xFF;
            pid[3] = 0xFF;
            pid[4] = 0x01;
            pid[5] = 0x44;

            pid[6] = (byte)(CRC.CRC16(pid, 6) & 0xFF);
            pid[7] = (byte)(CRC.CRC16(pid, 6) >> 8);

            ModbusData =new byte[128];
            int counterr = 0;
            while (true)
            {
                ModbusData = new byte[HexByte];
                ModbusData = (DependencyService.Get<InterfaceFunction>(DependencyFetchTarget.GlobalInstance).SocketConnectCommand(hostip, port, pid));

                if (ModbusData == null)
                {
                    counterr++;
                }

                if (ModbusData[0] == 0xFF && ModbusData[1] == 0xff && ModbusData[4] == 0x02
                    && ModbusData[5] == 0x44 && ModbusData[2] == thisid + 1)
                {

                    InterProcessRate = (ModbusData[6]);

                    counterr = 0;




                }
                else
                {

                    counterr ++;
                }

                if (counterr > 30) return 1; //timeout
                if (InterProcessRate == 100) break;

                System.Threading.Tasks.Task.Delay(3000).Wait();



            } //close check

            return 0;





        }


        /// <summary>
        /// Sends command 0x41 with type as its single payload byte. Returns 0 when the reply echoes
        /// 0x02/0x41, or 1 after UpGradeRetry attempts.
        /// </summary>
        public async Task<int> init_cmd(int thisid, int type)
        {
                byte[] pid = new byte[9];

                pid[0] = (byte)(thisid + 1);
                pid[1] = 0x00;
                pid[2] = 0xFF;
                pid[3] = 0xFF;
                pid[4] = 0x02;
                pid[5] = 0x41;
                pid[6] = (byte)type;
                pid[7] = (byte)(CRC.CRC16(pid, 7) & 0xFF);
                pid[8] = (byte)(CRC.CRC16(pid, 7) >> 8);



                ModbusData = new byte[128];

                for (int i = 0; i < UpGradeRetry; i++)
                {


                    ModbusData = (DependencyService.Get<InterfaceFunction>(DependencyFetchTarget.GlobalInstance).SocketConnectCommend(hostip, port, pid));


                    if (ModbusData[0] == 0xFF && ModbusData[1] == 0xff && ModbusData[2] == thisid + 1 && ModbusData[4] == 0x02
                        && ModbusData[5] == 0x41)
                    {
                        return 0;
                    }



                }
                return 1;

        }

        /// <summary>
        /// Sends command 0x43 with Total_len and Total_CRC as 16-bit little-endian values;
        /// Convert.ToUInt16 throws for values outside 0 to 65535. The reply is read with byte 6 and
        /// byte 8 as the high bytes, and both values must match. Only one attempt is made.
        /// </summary>
        public async Task<int> end_cmd(int thisid, int Total_len, int Total_CRC)
        {

                byte[] pid = new byte[12];

                pid[0] = (byte)(thisid + 1);
                pid[1] = 0x00;
                pid[2] = 0xFF;
                pid[3] = 0xFF;
                pid[4] = 0x05;
                pid[5] = 0x43;
                // Example: Total_len 0x0120 is sent as bytes 20 01.
                UInt16 Buffer16 = Convert.ToUInt16(Total_len);
                Byte HB = (Byte)(Buffer16 >> 8);
                Byte LB = (Byte)(Buffer16 & 0x00FF);
                pid[6] = LB;
                pid[7] = HB;
                Buffer16 = Convert.ToUInt16(Total_CRC);
				  	  HB = (Byte)(Buffer16 >> 8);
				    LB = (Byte)(Buffer16 & 0x00FF);

				pid [8] = LB;
				pid [9] = HB;
                pid[10] = (byte)(CRC.CRC16(pid, 10) & 0xFF);
                pid[11] = (byte)(CRC.CRC16(pid, 10) >> 8);


                ModbusData = new byte[128];


                for (int i = 0; i < 1; i++)
                {
                    try
                    {
                        ModbusData = (DependencyService.Get<InterfaceFunction>(DependencyFetchTarget.GlobalInstance).SocketConnectCommend(hostip, port, pid));
                    }
                    catch (Exception)
                    {
                    }



                    if (ModbusData[0] == 0xFF && ModbusData[1] == 0xff && ModbusData[2] == thisid + 1 && ModbusData[4] == 0x05
                        && ModbusData[5] == 0x43)
                    {

                        int check_len = (ModbusData[7]) + (ModbusData[6] * GetHex);
                        int check_svc = (ModbusData[9]) + (ModbusData[8] * GetHex);
                        if (check_len == (Total_len) && check_svc == Total_CRC)
                        {
                            return 0;
                        }
                        else
                        {
                            return 1;
                        }

                    }



                }
                return 1;

        }

        /// <summary>
        /// Repeats InteralProcTCP's 0x90 poll without any delay between requests and without
        /// catching exceptions, so an exception propagates to the calling task's catch. Returns 0
        /// at 100, or 1 after 51 misses in a row.
        /// </summary>
        int InteralProcTCP_final(int thisid, int b, int mod)
        {

            byte[] Data = new byte[9];

            Data[0] = (byte)(thisid + 1);
            Data[1] = 0x00;
            Data[2] = 0xFF;
            Data[3] = 0xFF;
            Data[4] = 0x01;
            Data[5] = 0x90;
            Data[6] = 0x00;
            Data[7] = (byte)(CRC.CRC16(Data, 7) & 0xFF);
            Data[8] = (byte)(CRC.CRC16(Data, 7) >> 8);

            int counter = 0;
            InterProcessRate_final = 0;

            do
            {

                ModbusData = new byte[HexByte];

                ModbusData = (DependencyService.Get<InterfaceFunction>(DependencyFetchTarget.GlobalInstance).SocketConnectCommand(hostip, port, Data));


                if (ModbusData == null)
                {
                    counter++;

                }
                else if (ModbusData[0] == 0xFF && ModbusData[1] == 0xff && ModbusData[4] == 0x01
                    && ModbusData[5] == 0x90 && ModbusData[2] == thisid + 1)
                {

                    InterProcessRate_final = (ModbusData[6]);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                    });

                    counter = 0;


                }
                else
                {
                    counter++;
                }


                if (counter > 50)
                {
                    return 1; //timeout
                }

            } while (InterProcessRate_final != 100);

            return 0;

        }



        private void Picker_File_Download_Access_SelectedIndexChanged(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Rebuilds Lang_Output from the current Global.LanguageSet.
        /// </summary>
        private void Language_pickerSelectedIndexChanged(Object sender, EventArgs e)
        {
            Change_Language();
        }

        /// <summary>
        /// Selects the table matching Global.LanguageSet through FunctionTable.CopyString. Any
        /// value outside the LANG range falls back to Lang_EN.
        /// </summary>
        public void Change_Language()
        {

            switch (Global.LanguageSet)
            {
                case (int)LANG.TW:
                    {
                        FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                        break;
                    }
                case (int)LANG.CN:
                    {
                        FunctionTable.CopyString(Lang_CH, ref Lang_Output);
                        
                        break;
                    }
                case (int)LANG.DE:
                    {

                        FunctionTable.CopyString(Lang_DE, ref Lang_Output);
                        break;
                    }
                case (int)LANG.FR:
                    {

                        FunctionTable.CopyString(Lang_FR, ref Lang_Output);
                        break;
                    }
                case (int)LANG.JP:
                    {


                        FunctionTable.CopyString(Lang_JP, ref Lang_Output);
                        break;
                    }

                default:
                    {
                        FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                        break;
                    }
            }


        }




        /// <summary>
        /// Runs on the main thread because it shows an alert. The upgrade starts only after the
        /// user dismisses the Press_ok message.
        /// </summary>
        private void Btn_Next_Clicked(Object sender, EventArgs e)
        {

            Device.BeginInvokeOnMainThread(async () =>
            {



                try
                {
                    new Modbus().gosetting();

                    await DisplayAlert("", Lang_Output[(int)UI.Press_ok], "ok");
                    // Upgrade_Inverter_FW is async void and is not awaited, so this handler
                    // resumes once that method returns control, and Upgrade_Inverter_FW deals with
                    // its own exceptions.
                    Upgrade_Inverter_FW();

                }
                catch (Exception)
                {

                }




            });








        }




        /// <summary>
        /// Builds the block table from the embedded image and runs the command sequence. Any step
        /// that fails throws updatefail, which ends in a catch that clears Global.updating. Parsing
        /// errors reach the outer catch, which does nothing.
        /// </summary>
        public async void Upgrade_Inverter_FW()
        {


            try
            {
                char[] ch = new char[HexByte];
                int phase = 0;
                int data_len;
                int hex_addr;
                int SBA = 0;
                int LineCount = 0;

                List<HexStruct> hexst = new List<HexStruct>();

                HexStruct Hex = new HexStruct();

                total_lenth = 0;

                //read intel hex
                using (StreamReader reader = new StreamReader(typeof(CA).GetTypeInfo().Assembly.GetManifestResourceStream("Modbusbutton3.H3A_220_COM_WIFI_V9225.hex")))
                {
                    // Reads the embedded image one line at a time until the stream ends or an
                    // end-of-file record appears.
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        ch = line.ToCharArray();
                        JudgeCheckSum(ch);

                        // Intel HEX fields: characters 1 and 2 give the byte count, 3 to 6 the
                        // 16-bit address and 7 and 8 the record type. Example: ":10C00000..."
                        // gives 16 bytes at offset 0xC000 with type 0.
                        hex_addr = HexToInt(ch, 3, 4);
                        data_len = HexToInt(ch, 1, 2);
                        phase = HexToInt(ch, 7, 2);

                        // Type 1 is the end-of-file record.
                        if (phase == 1) break;

                        // Types 3 and 5 carry start addresses, which take no part in the block
                        // layout.
                        if (phase == 3 || phase == 5) continue;

                        // Types 2 and 4 set the base for the data records that follow. Their data
                        // bytes are read big-endian, so "1000" gives 0x1000.
                        if (phase == 2 || phase == 4)
                        {
                            SBA = 0;
                            for (int i = 0; i < data_len; i++)
                            {
                                SBA= (SBA << 8) + HexToInt(ch, 9 + i * 2, 2); //Get SBA
                            }

                        }
                        // A segment base of type 2 is multiplied by 16, so 0x1000 gives 0x10000. A
                        // linear base of type 4 is shifted by 16, so 0x0001 gives 0x10000.
                        if (phase == 2)
                            SBA <<= 4;
                        if (phase == 4)
                            SBA <<= 16;
                        if (phase == 0)
                        {

                         
                            // The absolute address is the current base plus the record's offset.
                            // Hex is a struct, so Add stores a copy, and GetHexData gives that
                            // copy its own data array.
                            Hex.addr = hex_addr + SBA;
                            Hex = GetHexData(Hex, ch);
                            Hex.dataLen = data_len;
                            hexst.Add(Hex);

                            LineCount++;
                                  

                        }





                        ch = new char[HexByte];
                    }


                }



                // If GetStopPatLine returns -1, GetHexInfo reads records from index -1, throws,
                // and the outer catch ends the upgrade.
                GetHexInfo(out myHexInfo, GetStopPatLine(hexst), hexst);
                int StartAddr = HexToInt(myHexInfo.StartAddr.ToCharArray(), 0, 8);
                int stopaddrnew=0;
               

                int stopaddr = HexToInt(myHexInfo.StopAddr.ToCharArray(), 0, 8);



                int temp;
                
                // Finds the highest record start that lies below the info block's stop address.
                // Example: records at 0x7FF0 and 0x8000 with stopaddr 0x8000 make 0x7FF0 the new
                // end.
                for (int i = 0; i < LineCount; i++)
                {
                    temp = hexst[i].addr;

                    if (temp > stopaddrnew && temp < stopaddr)
                    {
                        stopaddrnew = temp;
                    }
                }

                if (stopaddrnew < stopaddr)
                {
                    stopaddr = stopaddrnew;
                }
                else if ((stopaddr % 2) == 0)
                {
                    stopaddr--;
                }

                int FillVal = HexToInt(myHexInfo.FillVal.ToCharArray(), 0, 2);
                // Block size in bytes: 32, or ProgSize when ProgSize is 64 or more. It must not
                // exceed the 128 bytes of each sortHex entry.
                int sizemax = 32;
                if (myHexInfo.ProgSize >= 64) sizemax = myHexInfo.ProgSize;

                int DataSpace = 0;
                int DataSpaceLen = 0;
                int FillTimes = 0;

                // Finds the first pair of neighbouring records whose address gap is no larger than
                // the first record's length. FillTimes then counts image bytes per address unit.
                // Example: 16-byte records 16 apart give 1, and 16 apart by 8 give 2. If no pair
                // qualifies, DataSpaceLen and FillTimes stay 0.
                for (int i = 0; i < LineCount; i++)
                {
                    DataSpace = hexst[i + 1].addr - hexst[i].addr;
                   

                  
                    if (DataSpace <= hexst[i].dataLen)
                    {
                        DataSpaceLen = hexst[i].dataLen;
                        FillTimes = DataSpaceLen / DataSpace;
                       
                        break;
                    }
                }


                // Example: StartAddr 0x1000, stopaddr 0x1FF0, sizemax 32 and FillTimes 1 give
                // (4080 + 33) * 1 * 5 = 20565 bytes.
                int AllLen = stopaddr - StartAddr + sizemax + 1;
                AllLen = AllLen * FillTimes * 5;

                // Gaps between records keep FillVal, so every block is fully defined before it is
                // split off.
                PerSpace[] HexArray = new PerSpace[AllLen];
                for (int i = 0; i < AllLen; i++)
                { 
                    HexArray[i].data = (byte)FillVal;
                }



                // Records outside StartAddr to stopaddr are dropped. Example: address 0x1010 with
                // StartAddr 0x1000 and FillTimes 2 lands at offset 32.
                for (int i = 0; i < LineCount; i++)
                {
                    temp = hexst[i].addr;
                    if (temp >= StartAddr && temp <= stopaddr)
                    {
                       
                        int recLen = hexst[i].dataLen;
                        int position = (temp - StartAddr) * FillTimes;
                        for (int j = 0; j < recLen; j++)
                        {
                    
                            HexArray[position + j].data = hexst[i].data[j];

                        }

                    }
                }

                // This is the address span one sizemax-byte block covers. The division happens
                // before the multiplication. For example, sizemax 32, DataSpaceLen 16 and
                // DataSpace 8 give 32 / 16 * 8 = 16 address units per block. DataSpaceLen here
                // holds the record length found together with DataSpace in the spacing loop.
                int len = sizemax / DataSpaceLen * DataSpace;

                FillVal = HexToInt(myHexInfo.FillVal.ToCharArray(), 0, 2);
                int addr = 0;
                int loc = 0;
                

                
                // Zeroing every address makes the first unfilled entry act as the terminator for
                // GetThisLine, CalcuHex and the erase scan.
                for (int i = 0; i < 10000; i++)
                { 
                    sortHex[i].addr = 0;
                    sortHex[i].data = new byte[128];
                }
                

                // The address steps by len while the flat image index loc steps by sizemax.
                // Example: len 16 and sizemax 32 give blocks at 0x1000, 0x1010 and so on, each
                // holding 32 bytes.
                for (int i = StartAddr; i <= stopaddr; i += len)
                {

                    
                    sortHex[addr].addr = i;
									          
                    for (int j = 0; j < sizemax; j++)
                    {
                       sortHex[addr].data[j] = HexArray[loc].data;
                        loc++;
                    }
                    addr++;
                    
                }
                SortHexLen = addr;

                HexArray = new PerSpace[AllLen];
                // The erase-check run length is the info block's erase size, never below 128.
                int BlockSize = myHexInfo.EraseSize;
                if (BlockSize < 128) BlockSize = 128;
                HexSortLen = 0;

                // A block is flagged as an erase block once BlockSize bytes in a row, counted
                // from its start, read 0xFF. The scan runs past the end of one block into the
                // following entries, using j + i / sizemax and i % sizemax. The zero-filled
                // terminator entry ends the run, because its bytes are not 0xFF.
                for (int j = 0; j < 10000; j++)
                {
                    if (sortHex[j].addr <= 0) break;
                    HexSortLen++;
                    sortHex[j].EraseBlock = false;
                    int page = 0;
                    for (int i = 0; i < BlockSize; i++)
                    {

                        // Example: sizemax 32 and BlockSize 128 check entries j to j + 3 in full,
                        // and mark j only if all 128 bytes read 0xFF.
                        if (sortHex[j + i / sizemax].data[i % sizemax] != 0xff) break;
                        page++;
                        if (page == BlockSize)
                        {
                            sortHex[j].EraseBlock = true;
                        }
                    }


                }


                // Must follow the block layout and the erase flags, because it reads both.
                await CalcuHex();

                try
                {
                    // The order is product ID, boot request 1, boot request 2, a 2 s pause,
                    // processor selection, then bank selection. The first nonzero result throws
                    // updatefail.
                    if (await TCPGetPIDCmd(0) != 0) throw updatefail;

                    if (await ReqBoot1Tcp(0) != 0) throw updatefail;

                    if (await ReqBoot2Tcp(0) != 0) throw updatefail;
                    // Wait blocks the thread running this method for the full 2 s.
                    System.Threading.Tasks.Task.Delay(2000).Wait();
                    if (await ProcessorSelectTCP(0) != 0) throw updatefail;
                    if (await BankSelectTCP(0) != 0) throw updatefail;
                    // Progress polling and the start of the burn run on a background task.
                    // BurnProcessTCP returns once its timer is set, so this task ends before the
                    // blocks are sent.
                    await System.Threading.Tasks.Task.Run(async () =>
                    {
                        int updatecounter = 0;

                        for (int i = 0; i < UpGradeRetry; i++)
                        {
                            // Each poll can itself take minutes. A failed poll waits 3 s and is
                            // repeated, up to UpGradeRetry times.
                            if (await InteralProcTCP(0, 2, 33) == 0)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                });

                                System.Threading.Tasks.Task.Delay(3000).Wait();
                                await BurnProcessTCP(0);
                                break;
                            }

                            updatecounter++;
                            System.Threading.Tasks.Task.Delay(3000).Wait();
                        }

                        // Once more than 12 polls have failed in all, updatefail is thrown out of
                        // the task and through the await into the catch below; for example, 15
                        // failures give 15.
                        if (updatecounter > 12)
                        {
                            throw updatefail;
                        }
                    });

                }
                catch (Exception)
                {
                    Global.updating = false;
                }
            }
            catch (Exception)
            {
            }

        }









    }





}
