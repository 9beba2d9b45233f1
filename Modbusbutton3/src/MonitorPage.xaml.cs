/*
 * Shows live readings from an inverter reached over Modbus. The constructor picks a label
 * language. OnAppearing runs one full read through Timer_Tick and then subscribes to refresh
 * messages, and OnDisappearing drops that subscription. Timer_Tick first has Read_Scale_Factor set
 * the scale fields from the device. It then issues a fixed series of register reads on one Modbus
 * object and writes each reply into labels before the next read replaces the shared reply buffer.
 * The country shown takes one of three paths chosen by the values read, with a fallback read if
 * that part fails; any other failure marks the page offline and stops listening for refreshes.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{

    public partial class MonitorPage : ContentPage
    {
        // The names below are used by the pieces of MonitorPage and declared in none of them.
        // Index 0 is the title and 6 the caption of today's energy, which ETODAY shows with the
        // value in Japanese.
        public string[] Lang_EN = { "MONITOR", "Status :", "Time :", "AC", "DC", "Energy Total :", "Energy Today :" };
        public string[] Lang_CH = { "監控", "逆變器狀態:", "時間:", "AC", "DC", "總發電量 :", "今日電量 :" };
        public string[] Lang_DE = { "MONITOR", "Status :", "Zeit:", "AC", "DC", "Ertrag Gesamt:", "Ertrag Heute:" };
        public string[] Lang_FR = { "MONITEUR", "État :", "Heure:", "AC", "DC", "E totale:", "E du jour:" };
        public string[] Lang_JP = { "モニター", "パワコンのステータス:", "時間:", "AC", "DC", "積算発電量 :", "今日の積算発電量:" };
        /// <summary>
        /// Filled by the constructor with one of the five tables above. Only indexes 0 and 6 are
        /// read in this class, and 6 only when LanguageSet is 4.
        /// </summary>
        string[] Lang_Output;

        /// <summary>
        /// Counts read on every pass from 0xa01c and 0xa01b. They bound the AC and DC loops in
        /// Timer_Tick.
        /// </summary>
        int ACnum, DCnum;
        /// <summary>
        /// Position in Global.all_country_table read from 0xbc21. It is used to preselect the
        /// matching Country_picker entry.
        /// </summary>
        int all_country_index;
        /// <summary>
        /// True when register 0xa130 reads above zero. That selects the bitmap-driven country
        /// picker over the two other country paths.
        /// </summary>
        bool Is_Supported_Logic_ID;
        /// <summary>
        /// Rebuilt on each pass as 256 bytes. Only the first 64 bytes (or 26 on the fallback read)
        /// are filled from the device, and the rest stay zero.
        /// </summary>
        byte[] all_country_BitMap;
        /// <summary>
        /// Indexed by register offset. Slots 133 to 164 receive the values read from 0xa135 onward,
        /// and the remaining slots stay zero.
        /// </summary>
        int[] Logic_Country_ID_valid_mask;
        /// <summary>
        /// Bit i of this array decides whether Global.all_country_table[i] is offered in the
        /// picker.
        /// </summary>
        BitArray country_bits;
        /// <summary>
        /// Raw value of register 0xa023. Zero means the scale factors must be chosen by model id
        /// instead of being unpacked from this value.
        /// </summary>
        int scale_factor_raw;
        // Read_Scale_Factor sets these from the inverter; until then they hold its most common values.
        double Scale_V = 0.1, Scale_Idc = 0.01, Scale_Iac = 0.01, Scale_W = 1, Scale_Wh = 1;
        /// <summary>
        /// The numeric suffixes are decimal register addresses. 1072 is 0x0430, the register read
        /// for today's energy, and 53252 is 0xD004, which is position 5 of the 0xd000 block shown
        /// in LK.
        /// </summary>
        double Scale_Wh_Drawing_QuarterlyEnergy = 1, Scale_Wh_Drawing_DailyEnergy = 1, Scale_Wh_Drawing_MonthlyEnergy = 1;
        double Scale_Wh_TodayEnergy_1072 = 10, Scale_Wh_LifeEnergy_1076 = 10, Scale_Wh_TodayEnergy_53248 = 1, Scale_Wh_LifeEnergy_53252 = 1;

        public MonitorPage()
        {
            // Must run before anything below so the named labels exist when Timer_Tick writes to
            // them.
            InitializeComponent();
            // Records the active page in shared state for other pages to read.
            Global.nowpage = 2;
            // LanguageSet 1 to 4 select Chinese, German, French and Japanese. Any other value,
            // including 0, falls back to English.
            switch (Global.LanguageSet)
            {
                case 1: FunctionTable.CopyString(Lang_CH, ref Lang_Output); break;
                case 2: FunctionTable.CopyString(Lang_DE, ref Lang_Output); break;
                case 3: FunctionTable.CopyString(Lang_FR, ref Lang_Output); break;
                case 4: FunctionTable.CopyString(Lang_JP, ref Lang_Output); break;
                default: FunctionTable.CopyString(Lang_EN, ref Lang_Output); break;
            }
            Title = Lang_Output[0];
        }

        /// <summary>
        /// Reads all values once, then follows MainPage's "MonitorRefresh" messages.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Read_Scale_Factor contains no await, so this call runs to its end before Subscribe
            // is called, even though it is not awaited.
            Timer_Tick();
            Subscribe();
        }

        protected override void OnDisappearing()
        {
            // Undoes the subscription made while appearing, so a hidden page no longer handles
            // refresh messages.
            MessagingCenter.Unsubscribe<MainPage, string>(this, "MonitorRefresh");
            base.OnDisappearing();
        }

        /// <summary>
        /// Called after each full read. No piece of the app says what a derating log holds, so
        /// nothing is recorded.
        /// </summary>
        void Update_Derating_Log()
        {
        }


        /// <summary>
        /// Runs one complete read of the device. Every read overwrites connect.recievedata, so each
        /// value must be parsed right after its own read and before the next one. Any exception
        /// outside the country section jumps to the final catch, which skips every later label.
        /// </summary>
        private async void Timer_Tick()
        {

            try
            {
                // A single connection object serves every read in this pass. Its recievedata
                // buffer is the only place replies are kept.
                Modbus connect = new Modbus();

                // Runs first so the energy scales used below reflect this device rather than the
                // field defaults.
                await Read_Scale_Factor();

                //数据接收

                Xamarin.Forms.MessagingCenter.Subscribe<MainPage, string>(this, "MonitorRefresh", (_1, _2) =>
                {
            }
        , null);



                // Function 0x04 reads input registers. One register at 0xd008 holds the status
                // code turned into text below.
                connect.RecieveAndCheck(1, 0x04, 0xd008, 0x01);
                
                // Reached only after the status read succeeds. The final catch replaces this text
                // with OFFLINE.
                Global.Refresh.Text = "REFRESH";
                // LanguageSet 0 and every language without its own status table (2 and 3) use the
                // English status text. Only 1 and 4 have translated versions.
                switch (Global.LanguageSet)
                {
                    case 0:
                        {
                            STANDBY.Text = FunctionTable.InverterStatus(connect.bytetovalue(connect.recievedata, 1));
                            break;
                        }
                    case 1:
                        {
                            STANDBY.Text = FunctionTable.InverterStatus_CH(connect.bytetovalue(connect.recievedata, 1));
                            break;
                        }
                    case 4:
                        {
                            STANDBY.Text = FunctionTable.InverterStatus_JP(connect.bytetovalue(connect.recievedata, 1));
                            break;
                        }
                    default:
                        {
                            STANDBY.Text = FunctionTable.InverterStatus(connect.bytetovalue(connect.recievedata, 1));
                            break;
                        }
                }


                // Function 0x03 reads two holding registers. The first is the high word, so Rtc =
                // first * 65536 + second; for example 0x0001 and 0x0000 give 65536 seconds.
                connect.RecieveAndCheck(1, 0x03, 0x0310, 0x02);
                int Rtc = connect.bytetovalue(connect.recievedata, 1) * 65536 + connect.bytetovalue(connect.recievedata, 2);

                // Counts Rtc seconds from 1970-01-01 with no time zone conversion. For example,
                // 65536 seconds shows as 1970/01/02 18:12:16.
                DateTime dateTime = new DateTime(1970, 1, 1).Add(TimeSpan.FromSeconds(Rtc));
                time.Text = dateTime.ToString("yyyy/MM/dd HH:mm:ss");

                // Unlike the clock, this pair puts the high word second. For example, a first
                // register of 5 and a second of 0 with the default scale of 10 give 50 Wh.
                connect.RecieveAndCheck(1, 0x04, 0x0430, 0x02);
                // Only Japanese puts the translated caption into ETODAY along with the value.
                // Other languages write just the number into EK.
                if (Global.LanguageSet == 4)
                {
                    ETODAY.Text = Lang_Output[6] + " " + ((connect.bytetovalue(connect.recievedata, 2) * 65536 + connect.bytetovalue(connect.recievedata, 1)) * Scale_Wh_TodayEnergy_1072).ToString("N0") + " Wh";
                }
                else
                {
                    EK.Text = ((connect.bytetovalue(connect.recievedata, 2) * 65536 + connect.bytetovalue(connect.recievedata, 1)) * Scale_Wh_TodayEnergy_1072).ToString("N0") + " Wh";
                }


                // Reads six input registers from 0xd000, of which only positions 5 (low word) and
                // 6 (high word) are used. They are multiplied by the 53252 scale.
                connect.RecieveAndCheck(1, 0x04, 0xd000, 0x0006);
                LK.Text = ((connect.bytetovalue(connect.recievedata, 6) * 65536 + connect.bytetovalue(connect.recievedata, 5)) * Scale_Wh_LifeEnergy_53252).ToString("N0") + " Wh";

                // Cleared first because the loop below builds the text by appending.
                VV.Text = "";
                CA.Text = "";
                PW.Text = "";
                FHZ.Text = "";

                connect.RecieveAndCheck(0x01, 0x04, 0xa01c, 0x01);
                ACnum = connect.bytetovalue(connect.recievedata, 1);

                // Twelve registers, four per AC entry (voltage, current, power, frequency), so
                // entry i uses positions i*4+1 to i*4+4.
                connect.RecieveAndCheck(1, 0x04, 0xc001, 0x0C);

                // With ACnum 0 the labels end up as just their units. With ACnum 2 they read like
                // "230.0 / 229.5 V".
                for (int i = 0; i < ACnum; i++)
                {
                    if (i > 0)
                    {
                        VV.Text = VV.Text + " / ";
                        CA.Text = CA.Text + " / ";
                        PW.Text = PW.Text + " / ";
                        FHZ.Text = FHZ.Text + " / ";
                    }
                    // These divisors are fixed and not taken from Scale_V or Scale_Iac. A raw 2305
                    // shows as 230.5 and a raw current of 1234 as 12.34.
                    VV.Text = VV.Text + (connect.bytetovalue(connect.recievedata, i * 4 + 1) / 10.0).ToString("N1");
                    CA.Text = CA.Text + (connect.bytetovalue(connect.recievedata, i * 4 + 2) / 100.0).ToString("N2");
                    PW.Text = PW.Text + ((double)connect.bytetovalue(connect.recievedata, i * 4 + 3)).ToString("N0");
                    FHZ.Text = FHZ.Text + (connect.bytetovalue(connect.recievedata, i * 4 + 4) / 100.0).ToString("N2");

                }
                VV.Text = VV.Text + " V";
                CA.Text = CA.Text + " A";
                PW.Text = PW.Text + " W";
                FHZ.Text = FHZ.Text + " Hz";


                VVA.Text = "";
                CAA.Text = "";
                PWA.Text = "";

                connect.RecieveAndCheck(0x01, 0x04, 0xa01b, 0x01);
                DCnum = connect.bytetovalue(connect.recievedata, 1);

                // Eighteen registers, three per DC entry (voltage, current, power), so entry i
                // uses positions i*3+1 to i*3+3.
                connect.RecieveAndCheck(1, 0x04, 0xb001, 0x12);

                for (int i = 0; i < DCnum; i++)
                {
                    if (i > 0)
                    {
                        VVA.Text = VVA.Text + " / ";
                        CAA.Text = CAA.Text + " / ";
                        PWA.Text = PWA.Text + " / ";
                    }
                    VVA.Text = VVA.Text + (connect.bytetovalue(connect.recievedata, i * 3 + 1) / 10.0).ToString("N1");
                    CAA.Text = CAA.Text + (connect.bytetovalue(connect.recievedata, i * 3 + 2) / 100.0).ToString("N2");
                    PWA.Text = PWA.Text + ((double)connect.bytetovalue(connect.recievedata, i * 3 + 3)).ToString("N0");

                }

                VVA.Text = VVA.Text + " V";
                CAA.Text = CAA.Text + " A";
                PWA.Text = PWA.Text + " W";



                DELTAH3A.Text = "";
                // Eight holding registers give 16 data bytes at indexes 3 to 18, after the
                // address, function and byte-count bytes of a Modbus reply. All 16 bytes are
                // appended, zero bytes included.
                connect.RecieveAndCheck(0x01, 0x03, 0xac00, 0x8);
                for (int i = 3; i <= 18; i++)
                {
                    DELTAH3A.Text = DELTAH3A.Text + ASCII.Chr(connect.recievedata[i]);
                }


                O4L16A.Text = "";
                // Same 16-byte text read as above, taken from input registers at 0x0470.
                connect.RecieveAndCheck(1, 0x04, 0x0470, 0x08);
                for (int i = 3; i <= 18; i++)
                {
                    O4L16A.Text = O4L16A.Text + ASCII.Chr(connect.recievedata[i]);
                }

               
               
                // Three registers arrive as bytes 3 to 8. DVER uses the third register and CVER
                // the first, and the second register is not shown.
                connect.RecieveAndCheck(1, 0x04, 0xa003, 0x03);

                // Each byte is printed as two digits, so bytes 1 and 5 show as "01.05".
                DVER.Text = connect.recievedata[7].ToString("00") + "." + connect.recievedata[8].ToString("00");
                CVER.Text = connect.recievedata[3].ToString("00") + "." + connect.recievedata[4].ToString("00");



                connect.RecieveAndCheck(0x01, 0x03, 0xec14, 0x01);
                // Uses the low nibble of byte 3, then the high and low nibbles of byte 4. Bytes
                // 0x02 and 0x13 show as "2.1.3".
                WVER.Text = connect.recievedata[3] % 16 + "." + connect.recievedata[4] / 16 + "." + connect.recievedata[4] % 16;



                // Any exception in the country section is caught below and replaced by a single
                // fallback read, so the rest of the page keeps its values.
                try //Is_Supported_Logic_ID
                {

                    connect.RecieveAndCheck(0x01, 0x04, 0xa130, 0x01);
                    if (connect.bytetovalue(connect.recievedata, 1) > 0)
                    {
                        Is_Supported_Logic_ID = true;
                    }
                    else
                    {
                        Is_Supported_Logic_ID = false;
                    }


                    if (Is_Supported_Logic_ID)
                    {
                        // Recreated on every pass so bits from an earlier read cannot carry over.
                        all_country_BitMap = new byte[256];
                        Logic_Country_ID_valid_mask = new int[256];

                        int i, j;

                        //0xa135
                        try
                        {
                            // Tries 32 registers first. If that read throws, the catch retries
                            // with 13 registers.
                            connect.RecieveAndCheck(0x01, 0x04, 0xa135, 0x0020);
                            j = 1;
                            for (i = 133; i <= 164; i++)
                            {
                                Logic_Country_ID_valid_mask[i] = connect.bytetovalue(connect.recievedata, j);
                                j++;
                            }

                            // Each register fills two bitmap bytes through BitConverter, low byte
                            // first on little-endian platforms. Register 133 fills bytes 0 and 1,
                            // and register 164 fills bytes 62 and 63.
                            for (i = 0; i <= 62; i = i + 2)
                            {
                                byte[] myByte_array = new byte[2];
                                myByte_array = BitConverter.GetBytes(Logic_Country_ID_valid_mask[i / 2 + 133]);
                                all_country_BitMap[i] = myByte_array[0];
                                all_country_BitMap[i + 1] = myByte_array[1];
                            }
                        }
                        catch
                        {
                            // Fallback for devices that reject the 32-register read. It fills mask
                            // slots 133 to 145 and bitmap bytes 0 to 25.
                            connect.RecieveAndCheck(0x01, 0x04, 0xa135, 0x000d);
                            j = 1;
                            for (i = 133; i <= 145; i++)
                            {
                                Logic_Country_ID_valid_mask[i] = connect.bytetovalue(connect.recievedata, j);
                                j++;
                            }

                            for (i = 0; i <= 24; i = i + 2)
                            {
                                byte[] myByte_array = new byte[2];
                                myByte_array = BitConverter.GetBytes(Logic_Country_ID_valid_mask[i / 2 + 133]);
                                all_country_BitMap[i] = myByte_array[0];
                                all_country_BitMap[i + 1] = myByte_array[1];
                            }
                        }


                        // BitArray takes bit 0 from the lowest bit of byte 0. So table index 9
                        // maps to bit 1 of byte 1.
                        country_bits = new BitArray(all_country_BitMap);


                        //Country_picker
                        Country_picker.Items.Clear();
                        // "Default" always sits at index 0 and is the selection when no name
                        // matches.
                        Country_picker.Items.Add("Default");

                        // Entries named "Reserved" are skipped even when their bit is set.
                        for (i = 0; i <= Global.all_country_table.Length - 1; i++)
                        {
                            if (country_bits[i] && Global.all_country_table[i] != "Reserved")
                            {
                                Country_picker.Items.Add(Global.all_country_table[i]);
                            }
                        }


                        connect.RecieveAndCheck(0x01, 0x03, 0xbc21, 0x01);

                        all_country_index = connect.bytetovalue(connect.recievedata, 1);

                        // The match is by name, so the picker index differs from
                        // all_country_index. If a name appears twice, the last match wins.
                        int jj = 0;
                        for (int ii = 0; ii < Country_picker.Items.Count; ii++)
                        {
                            if (string.Compare(Global.all_country_table[all_country_index], Country_picker.Items[ii]) == 0)
                            {
                                jj = ii;
                            }
                        }
                        Country_picker.SelectedIndex = jj;

                        // SelectedIndex is at least 0 here, so SelectedItem always has a value.
                        TAIWAN.Text = Country_picker.SelectedItem.ToString();


                    }
                    else
                    {
                        connect.RecieveAndCheck(0x01, 0x03, 0x62fa, 0x01);
                        // Only a reading of 0x1100 uses the built-in list below. Any other value
                        // goes to the list read from the device.
                        if (connect.bytetovalue(connect.recievedata, 1) == 0x1100)
                        {
                            connect.RecieveAndCheck(0x01, 0x03, 0x031d, 0x01);
                            int CountryTableVersion = connect.bytetovalue(connect.recievedata, 1);

                            string[] NormalCountryList = {"50 Hz MG", "AU_2015", "AU 2015 PL 4.99k", "AU_NZ_LV", "AU_NZ_MV", "AUSTRIA", "BELGIUM", "CHINA", "CHINA 2013", "CHINA MV", "DE_400V_4105_18",
                                                          "DK TR3.2.1 CatA1 ", "FR_400V_50H_SEI4_18", "FRA-Is. 50Hz", "FRA-Is. 60Hz", "FR_LV_VFR2014", "GERMANY_LV", "GERMANY_MV",
                                                          "INDIA", "INDIA_STD", "KOREA", "NAMIBIA", "NETHERLANDS", "NZ_2015", "NZ 2015  PL 4.99k", "POLAND", "SWEDEN", "SWITZERLAND",
                                                          "TAIWAN", "THAILAND_MEA", "THAILAND_PEA", "UK G59-3 230", "CUSTOM"};

                            // Matched to NormalCountryList by position, and both arrays have 33
                            // entries. A code with no match leaves TAIWAN.Text unchanged.
                            int[] NormalCountryCS = { 0x47, 0x3F, 0x42, 0x26, 0x27, 0x8, 0x3, 0x18, 0x30, 0x2F, 0x6E,
                                                        0x39, 0x48, 0x2C, 0x2D, 0x23, 0x1C, 0x1D, 0x25, 0x34, 0x11, 0x2A, 0x2, 0x40, 0x43, 0x38, 0x37, 0x2B,
                                                        0x10, 0x20, 0x21, 0xB, 0x1};

                            for (int i = 0; i < NormalCountryList.Length; i++)
                            {
                                if (CountryTableVersion == NormalCountryCS[i])
                                {
                                    TAIWAN.Text = NormalCountryList[i];
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Function 0x06 writes a single register. This write comes before the
                            // reads of the 0xece1 to 0xece3 registers below.
                            connect.RecieveAndCheck(0x01, 0x06, 0xec63, 0x55AA);
                            connect.RecieveAndCheck(0x01, 0x03, 0xece1, 0x01);

                            // Takes the low byte of the single register read as the number of
                            // entries.
                            Global.TotalCountryNum = connect.recievedata[4];
                            // Entries start as null. A name whose first byte is zero stays null.
                            Global.CountryName = new string[Global.TotalCountryNum];
                            for (int i = 0; i < Global.TotalCountryNum; i++)
                            {

                                // Writes the entry number to 0xece0, then reads that entry's code
                                // and name.
                                connect.RecieveAndCheck(0x01, 0x06, 0xece0, (byte)(i));
                                connect.RecieveAndCheck(0x01, 0x03, 0xece2, 0x01);
                                Global.record_country_index[i] = connect.recievedata[4];
                                // Fifteen registers give 30 name bytes at indexes 3 to 32. The
                                // loop stops at the first zero byte.
                                connect.RecieveAndCheck(0x01, 0x03, 0xece3, 0x0f);
                                for (int j = 3; j <= 32; j++)
                                {
                                    if (connect.recievedata[j] == 0) break;
                                    Global.CountryName[i] += ASCII.Chr(connect.recievedata[j]);
                                }
                            }
                            connect.RecieveAndCheck(0x01, 0x03, 0x031d, 0x01);
                            int MyCountryInx = connect.bytetovalue(connect.recievedata, 1);

                            // Stays -1 when no entry code equals MyCountryInx. The lookup below
                            // then throws, and the catch shows the fallback name.
                            Global.record_index = -1;
                            for (int i = 0; i < Global.TotalCountryNum; i++)
                            {
                                if (MyCountryInx == Global.record_country_index[i])
                                {
                                    Global.record_index = i;
                                    Global.countrystate = Global.record_country_index[i];
                                }
                            }
                            TAIWAN.Text = Global.CountryName[Global.record_index];
                        }

                    }



                    // Runs after any of the three country paths completes.
                    Update_Derating_Log();



                }
                catch
                {
                    // The value at 0xa130 is used directly as an index into the global country
                    // table.
                    connect.RecieveAndCheck(0x01, 0x04, 0xa130, 0x01);
                    int CountryName = connect.bytetovalue(connect.recievedata, 1);
                    TAIWAN.Text = Global.all_country_table[CountryName];
                }


            }
            catch (Exception)
            {
                // The alert appears only while Global.firstopen is true. After that, failed
                // refreshes just leave the page offline.
                if (Global.firstopen == true) //第一次開啟 無法連接到監控，反覆重試時則會保持離線狀態
                {
                    Global.firstopen = false;
                    // DisplayAlert takes a title, a message and a cancel-button text, here taken
                    // from entries 0 to 2 of lang.Lang_Display.
                    DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                }

                Global.Refresh.Text = "OFFLINE";

                // Stops refresh handling after a failure, so the page stays offline until it is
                // shown again.
                Xamarin.Forms.MessagingCenter.Unsubscribe<MainPage, string>(this, "MonitorRefresh");
            }

        }




        /// <summary>
        /// Picks the scale factors on one fresh connection. It has no await, so it completes
        /// synchronously. Any exception ends it early: scales set before the failure stay, the
        /// others keep their previous or default values.
        /// </summary>
        private async Task Read_Scale_Factor()
        {
            try
            {
                // All flags start true. The branch order after the reads then decides which one
                // applies when several remain true.
                bool is_SunSpec_NSF = true;
                bool is_SunSpec_24858 = true;
                bool is_SunSpec_40962 = true;
                bool is_LORVEVIA = true;
                bool is_DELTA_USA = true;
                int my_model_id = 0;



                Modbus connect = new Modbus();

                connect.RecieveAndCheck(0x01, 0x04, 0xa023, 0x01);

                scale_factor_raw = connect.bytetovalue(connect.recievedata, 1);

                // Any nonzero value means the scales are unpacked from this one register. Zero
                // means they are chosen by model id.
                if (scale_factor_raw != 0)
                {
                    is_SunSpec_NSF = true;
                }
                else
                {
                    is_SunSpec_NSF = false;

                    connect.RecieveAndCheck(0x01, 0x04, 0x611a, 0x01);
                    my_model_id = connect.bytetovalue(connect.recievedata, 1);

                    // Either of these two model ids selects the 24858 set, which comes before the
                    // other model checks.
                    if (my_model_id == 0x025a || my_model_id == 0x0322)
                    {
                        is_SunSpec_24858 = true;
                    }
                    else
                    {
                        is_SunSpec_24858 = false;
                        // A second model id from 0xa002 is sorted by range. For example, 150
                        // selects is_DELTA_USA.
                        connect.RecieveAndCheck(0x01, 0x04, 0xa002, 0x01);
                        my_model_id = connect.bytetovalue(connect.recievedata, 1);

                        // Values outside these ranges, including 99 and anything from 10000 up,
                        // leave is_LORVEVIA, is_DELTA_USA and is_SunSpec_40962 at their initial
                        // true. The branch order below then picks is_LORVEVIA.
                        if (my_model_id < 99) //ModelNum = 1,
                        {
                            is_LORVEVIA = true;
                            is_DELTA_USA = false;
                            is_SunSpec_40962 = false;
                        }
                        else if (my_model_id >= 100 && my_model_id <= 999) //ModelNum = 2,
                        {
                            is_LORVEVIA = false;
                            is_DELTA_USA = true;
                            is_SunSpec_40962 = false;
                        }
                        else if (my_model_id >= 1000 && my_model_id <= 9999)  //ModelNum = 3,
                        {
                            is_LORVEVIA = false;
                            is_DELTA_USA = false;
                            is_SunSpec_40962 = true;

                        }
                    }
                }



                //自動判斷 scale factor

                if (is_SunSpec_NSF == true)
                {
                    // Bits 1 and 2 give Scale_Idc. For example, 0x2092 yields field 1, so 0.01.
                    switch ((scale_factor_raw & 0x0006) >> 1)
                    {
                        case 1:
                            {
                                Scale_Idc = 0.01;
                                break;
                            }
                        case 2:
                            {
                                Scale_Idc = 0.1;
                                break;
                            }
                        case 3:
                            {
                                Scale_Idc = 1;
                                break;
                            }
                        default:
                            {
                                Scale_Idc = 0.01;
                                break;
                            }
                    }

                    // Bits 3 to 5 give Scale_W. 0x2092 yields field 2, so 1.
                    switch ((scale_factor_raw & 0x0038) >> 3)
                    {
                        case 1:
                            {
                                Scale_W = 0.1;
                                break;
                            }
                        case 2:
                            {
                                Scale_W = 1;
                                break;
                            }
                        case 3:
                            {
                                Scale_W = 10;
                                break;
                            }
                        case 4:
                            {
                                Scale_W = 100;
                                break;
                            }
                        case 5:
                            {
                                Scale_W = 1000;
                                break;
                            }
                        case 6:
                            {
                                Scale_W = 10000;
                                break;
                            }
                        case 7:
                            {
                                Scale_W = 100000;
                                break;
                            }

                        default:
                            {
                                Scale_W = 1;
                                break;
                            }
                    }

                    // Bits 6 to 8 give Scale_Wh. 0x2092 yields field 2, so 0.01.
                    switch ((scale_factor_raw & 0x01C0) >> 6)
                    {
                        case 1:
                            {
                                Scale_Wh = 0.001;
                                break;
                            }
                        case 2:
                            {
                                Scale_Wh = 0.01;
                                break;
                            }
                        case 3:
                            {
                                Scale_Wh = 0.1;
                                break;
                            }
                        case 4:
                            {
                                Scale_Wh = 1;
                                break;
                            }
                        case 5:
                            {
                                Scale_Wh = 10;
                                break;
                            }
                        case 6:
                            {
                                Scale_Wh = 100;
                                break;
                            }
                        case 7:
                            {
                                Scale_Wh = 1000;
                                break;
                            }
                        case 8:
                            {
                                Scale_Wh = 10000;
                                break;
                            }
                        default:
                            {
                                Scale_Wh = 1;
                                break;
                            }
                    }

                    // Bits 10 and 11 give Scale_Iac. 0x2092 has both clear, so the default 0.01
                    // applies.
                    switch ((scale_factor_raw & 0x0C00) >> 10)
                    {
                        case 1:
                            {
                                Scale_Iac = 0.01;
                                break;
                            }
                        case 2:
                            {
                                Scale_Iac = 0.1;
                                break;
                            }
                        case 3:
                            {
                                Scale_Iac = 1;
                                break;
                            }
                        default:
                            {
                                Scale_Iac = 0.01;
                                break;
                            }
                    }

                    // Bits 12 and 13 give Scale_V. 0x2092 yields field 2, so 0.1.
                    switch ((scale_factor_raw & 0x3000) >> 12)
                    {
                        case 1:
                            {
                                Scale_V = 0.01;
                                break;
                            }
                        case 2:
                            {
                                Scale_V = 0.1;
                                break;
                            }
                        case 3:
                            {
                                Scale_V = 1;
                                break;
                            }
                        default:
                            {
                                Scale_V = 0.1;
                                break;
                            }
                    }


                    // In this mode one energy scale serves every energy register. This replaces
                    // the 10 used for 1072 in the fixed sets.
                    Scale_Wh_Drawing_QuarterlyEnergy = Scale_Wh;
                    Scale_Wh_Drawing_DailyEnergy = Scale_Wh;
                    Scale_Wh_Drawing_MonthlyEnergy = Scale_Wh;
                    Scale_Wh_TodayEnergy_1072 = Scale_Wh;
                    Scale_Wh_TodayEnergy_53248 = Scale_Wh;
                    Scale_Wh_LifeEnergy_1076 = Scale_Wh;
                    Scale_Wh_LifeEnergy_53252 = Scale_Wh;
                }
                else if (is_SunSpec_24858 == true)
                {
                    // Same values as the is_LORVEVIA set that follows.
                    Scale_V = 0.1;
                    Scale_Idc = 0.01;
                    Scale_Iac = 0.01;
                    Scale_W = 1;
                    Scale_Wh_Drawing_QuarterlyEnergy = 1;
                    Scale_Wh_Drawing_DailyEnergy = 1;
                    Scale_Wh_Drawing_MonthlyEnergy = 1;
                    Scale_Wh_TodayEnergy_1072 = 10;
                    Scale_Wh_LifeEnergy_1076 = 10;
                    Scale_Wh_TodayEnergy_53248 = 1;
                    Scale_Wh_LifeEnergy_53252 = 1;
                }
                else if (is_LORVEVIA == true)
                {
                    Scale_V = 0.1;
                    Scale_Idc = 0.01;
                    Scale_Iac = 0.01;
                    Scale_W = 1;
                    Scale_Wh_Drawing_QuarterlyEnergy = 1;
                    Scale_Wh_Drawing_DailyEnergy = 1;
                    Scale_Wh_Drawing_MonthlyEnergy = 1;
                    Scale_Wh_TodayEnergy_1072 = 10;
                    Scale_Wh_LifeEnergy_1076 = 10;
                    Scale_Wh_TodayEnergy_53248 = 1;
                    Scale_Wh_LifeEnergy_53252 = 1;
                }
                else if (is_DELTA_USA == true)
                {
                    Scale_V = 0.1;
                    Scale_Idc = 0.01;
                    Scale_Iac = 0.01;
                    Scale_W = 1;
                    Scale_Wh_Drawing_QuarterlyEnergy = 1;
                    Scale_Wh_Drawing_DailyEnergy = 1;
                    Scale_Wh_Drawing_MonthlyEnergy = 1;
                    Scale_Wh_TodayEnergy_1072 = 10;
                    Scale_Wh_LifeEnergy_1076 = 10;
                    Scale_Wh_TodayEnergy_53248 = 1;
                    // The only difference from the two sets above is that the 53252 scale is 10
                    // instead of 1.
                    Scale_Wh_LifeEnergy_53252 = 10;
                }
                else if (is_SunSpec_40962 == true)
                {
                    // Power and current scales are ten times those of the other fixed sets, and
                    // every energy scale is tenfold as well.
                    Scale_V = 0.1;
                    Scale_Idc = 0.1;
                    Scale_Iac = 0.1;
                    Scale_W = 10;
                    Scale_Wh_Drawing_QuarterlyEnergy = 10;
                    Scale_Wh_Drawing_DailyEnergy = 10;
                    Scale_Wh_Drawing_MonthlyEnergy = 10;
                    Scale_Wh_TodayEnergy_1072 = 100;
                    Scale_Wh_LifeEnergy_1076 = 100;
                    Scale_Wh_TodayEnergy_53248 = 10;
                    Scale_Wh_LifeEnergy_53252 = 100;
                }

            }
            catch
            {
            }
        }
    }

}
