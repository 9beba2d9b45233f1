/*
 * Installer settings page: on appearing it reads the device through connect, fills the clock,
 * country, reconnect-time, baud-rate and ID controls, and on taps writes the country or the clock
 * back and then calls Global.run_test_Installer_SET. The country picker is filled by one of four
 * paths, chosen in order: a single JAPAN entry, a fixed M10A table, a bitmap of valid ids over
 * Global.all_country_table, or a list enumerated one entry at a time from the device.
 * CountryPickerChanged keeps all_country_index in step with the picker, and TapCountrySet writes
 * it. The firstread flag stops the year and month handlers from rebuilding the day list while
 * OnAppearing sets the pickers. The DeviceRefresh subscription made in OnAppearing is removed in
 * OnDisappearing.
 */
using Plugin.Connectivity;
using System;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OxyPlot;
using OxyPlot.Series;
using System.Threading.Tasks;
using System.Collections;

namespace Modbusbutton3
{
    public partial class InstallPage : ContentPage
    {
        /// <summary>
        /// Runs every read inside one try, so the first failing call skips all later steps and
        /// lands in the catch, which either shows an alert for one of the known exception fields or
        /// switches the labels to the no-connection text.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                // Nothing is read or refreshed while Global.Switching_To_Cloud is set.
                if (Global.Switching_To_Cloud)
                    return;
                // `&` evaluates both int comparisons. The read goes through a separate Modbus
                // instance, and a failure there still reaches the outer catch.
                if (Global.authority != 0 & Global.engineer_mode == 0)
                {
                    Modbus modbus = new Modbus();
                   modbus.RecieveAndCheck(1, 4, 1136, 8);
                    Global.Refresh.Text = "REFRESH";
                }

                // Each ID check first calls with 6 and a selector (6, 4 or 5) on 0xEC96, then
                // reads one value from 0xEC97. A nonzero reply after selector 6 disables ID_Val.
                connect.RecieveAndCheck( 1, 6, 0xEC96, 6);

                connect.RecieveAndCheck( 1, 3, 0xEC97, 1);
                if (connect.bytetovalue(connect.recievedata, 1) != 0)
                    ID_Val.IsEnabled = false;

                connect.RecieveAndCheck( 1, 6, 0xEC96, 4);
                connect.RecieveAndCheck( 1, 3, 0xEC97, 1);
                int M9_ID = connect.bytetovalue(connect.recievedata, 1);

                connect.RecieveAndCheck( 1, 6, 0xEC96, 5);
                connect.RecieveAndCheck( 1, 3, 0xEC97, 1);
                int M10_ID = connect.bytetovalue(connect.recievedata, 1);
                // ID_Val is also disabled when both the selector-4 and selector-5 replies are
                // nonzero. One zero reply leaves it enabled, unless the selector-6 check already
                // disabled it.
                if (M9_ID != 0 & M10_ID != 0)
                    ID_Val.IsEnabled = false;

                devicetime = DateTime.Now;
                // Each DeviceRefresh message from MainPage stamps the phone time again and rereads
                // the inverter clock. Exceptions are swallowed here, so a failed poll leaves both
                // labels unchanged and does not switch to OFFLINE.
                MessagingCenter.Subscribe<MainPage, string>(this, "DeviceRefresh", (sender, arg) =>
                {
                    try
                    {
                        devicetime = DateTime.Now;
                        switch (Global.LanguageSet)
                        {
                            case 0:
                                devtime.Text = "Device Time: " + devicetime.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss");
                                break;
                            case 1:
                                devtime.Text = "裝置時間: " + devicetime.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss");
                                break;
                            case 2:
                                devtime.Text = "Uhrzeit dieses Mobilgeräts: " + devicetime.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss");
                                break;
                            case 3:
                                devtime.Text = "Date et heure de ce mobile: " + devicetime.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss");
                                break;
                            case 4:
                                // Only the Japanese case also sets the page title here.
                                devtime.Text = "このモバイル機器の時間:" + devicetime.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss"); this.Title = "初期設定";
                                break;
                        }
                        connect.RecieveAndCheck( 1, 3, 0x0310, 2);
                        Global.Refresh.Text = "REFRESH";
                        // The clock arrives as two 16-bit values: the first is the high part, the
                        // second the low part. For example, 2 and 100 give 2*65536+100 = 131172
                        // seconds, which are added to the 1970-01-01 base.
                        Rtc = (ulong)connect.bytetovalue(connect.recievedata, 1) * 65536 + (ulong)connect.bytetovalue(connect.recievedata, 2);
                        invertertime = new DateTime(1970, 1, 1).Add(TimeSpan.FromSeconds(Rtc));
                        switch (Global.LanguageSet)
                        {
                            case 0:
                                invtime.Text = "Inverter Time : " + invertertime.ToString("yyyy/MM/dd HH:mm:ss");
                                break;
                            case 1:
                                invtime.Text = "逆變器時間 : " + invertertime.ToString("yyyy/MM/dd HH:mm:ss");
                                break;
                            case 2:
                                invtime.Text = "Uhrzeit des Wechselrichters : " + invertertime.ToString("yyyy/MM/dd HH:mm:ss");
                                break;
                            case 3:
                                invtime.Text = "Date et heure de l'onduleur : " + invertertime.ToString("yyyy/MM/dd HH:mm:ss");
                                break;
                            case 4:
                                invtime.Text = "パワコンの時間 : " + invertertime.ToString("yyyy/MM/dd HH:mm:ss");
                                break;
                        }
                    }
                    catch
                    {
                    }
                });
                // Setting SelectedIndex below fires TimeYearChanged and TimeMonthChanged. While
                // firstread is true they leave the day list as built here.
                firstread = true;
                DateTime startDate = (DateTime)devicetime;
                // firstDate is the first of the current month. Adding one month and subtracting
                // one day gives the month's last day, so February in a leap year yields 29 day
                // entries.
                DateTime firstDate = startDate.AddDays(1 - startDate.Day);
                DateTime lastDate = firstDate.AddMonths(1).AddDays(-1);
                timeyearpicker.Items.Clear();
                timemonthpicker.Items.Clear();
                timedaypicker.Items.Clear();
                timehourpicker.Items.Clear();
                timeminutepicker.Items.Clear();
                timesecondpicker.Items.Clear();
                // Item position equals year minus 2015. A phone year outside 2015–2055 leaves the
                // year picker without a selection.
                for (int i = 2015; i <= 2055; i++)
                {
                    timeyearpicker.Items.Add(i.ToString());
                    if (startDate.Year == i)
                        timeyearpicker.SelectedIndex = (i - 2015);
                }
                for (int i = 1; i <= 12; i++)
                {
                    timemonthpicker.Items.Add(i.ToString());
                    if (startDate.Month == i)
                        timemonthpicker.SelectedIndex = (i - 1);
                }
                for (int i = 1; i <= lastDate.Day; i++)
                {
                    timedaypicker.Items.Add(i.ToString());
                    if (startDate.Day == i)
                        timedaypicker.SelectedIndex = (i - 1);
                }
                for (int i = 0; i <= 23; i++)
                {
                    timehourpicker.Items.Add(i.ToString());
                    if (startDate.Hour == i)
                        timehourpicker.SelectedIndex = i;
                }
                for (int i = 0; i <= 59; i++)
                {
                    timeminutepicker.Items.Add(i.ToString());
                    if (startDate.Minute == i)
                        timeminutepicker.SelectedIndex = i;
                }
                for (int i = 0; i <= 59; i++)
                {
                    timesecondpicker.Items.Add(i.ToString());
                    if (startDate.Second == i)
                        timesecondpicker.SelectedIndex = i;
                }
                switch (Global.LanguageSet)
                {
                    case 0:
                        devtime.Text = "Device Time: " + devicetime.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss");
                        break;
                    case 1:
                        devtime.Text = "裝置時間: " + devicetime.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss");
                        break;
                    case 2:
                        devtime.Text = "Uhrzeit dieses Mobilgeräts: " + devicetime.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss");
                        break;
                    case 3:
                        devtime.Text = "Date et heure de ce mobile: " + devicetime.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss");
                        break;
                    case 4:
                        devtime.Text = "このモバイル機器の時間:" + devicetime.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss");
                        break;
                }
                // The 0xA130 and 0x62FA reads run back to back. The tests below look at
                // recievedata as it stands after the second call.
                connect.RecieveAndCheck( 1, 3, 0xA130, 1);
                connect.RecieveAndCheck( 1, 3, 0x62FA, 1);
                CountryPicker.Items.Clear();
                if (connect.recievedata[4] == 0x10)
                {
                    CountryPicker.Items.Add("JAPAN");
                    CountryPicker.SelectedIndex = 0;
                }
                else if (connect.bytetovalue(connect.recievedata, 1) == 0x1100)
                {
                    // Is_M10A makes TapCountrySet skip writing a country register.
                    Is_M10A = true;
                    connect.RecieveAndCheck( 1, 3, 0x031D, 1);
                    int current_grid_index = connect.bytetovalue(connect.recievedata, 1);
                    string[] M10A_country_name = { "50 Hz MG", "AU_2015", "AU 2015 PL 4.99k", "AU_NZ_LV", "AU_NZ_MV","AUSTRIA", "BELGIUM",
                    "CHINA", "CHINA 2013", "CHINA MV", "DE_400V_4105_18", "DK TR3.2.1 CatA1 ","FR_400V_50H_SEI4_18", "FRA-Is. 50Hz", "FRA-Is. 60Hz",
                    "FR_LV_VFR2014", "GERMANY_LV","GERMANY_MV", "INDIA", "INDIA_STD", "KOREA", "NAMIBIA", "NETHERLANDS",  "NZ_2015", "NZ 2015  PL 4.99k",
                    "POLAND", "SWEDEN", "SWITZERLAND", "TAIWAN", "THAILAND_MEA", "THAILAND_PEA", "UK G59-3 230","CUSTOM" };
                    // Paired with M10A_country_name by position. For example, a current value of
                    // 63 selects index 1, "AU_2015". If no id matches, the cleared picker keeps no
                    // selection.
                    int[] M10A_country_id_mask = { 71, 63, 66, 38, 39,8,3,24,48,47,110,57,72,44,45,35,28,29,37,52,17,42,2,64,67,56,55,43,16,32,33,11,1};
                    for (int index = 0; index < 33; index++)
                        CountryPicker.Items.Add(M10A_country_name[index]);
                    for (int index = 0; index < 33; index++)
                        if (current_grid_index == M10A_country_id_mask[index])
                            CountryPicker.SelectedIndex = index;

                }
                else
                {
                    // A positive value from the function-4 read of 0xA130 selects the bitmap path.
                    // Zero selects the enumerated list path.
                    connect.RecieveAndCheck( 1, 4, 0xA130, 1);
                    if (connect.bytetovalue(connect.recievedata, 1) > 0)
                    {
                        Is_Supported_Logic_ID = true;
                    }
                    else
                        Is_Supported_Logic_ID = false;
                    if (Is_Supported_Logic_ID)
                    {
                        // 256 bytes give 2048 bits. Bytes not filled below stay zero, so those
                        // countries are treated as invalid.
                        all_country_BitMap = new byte[256];
                        Logic_Country_ID_valid_mask = new int[256];
                        try
                        {
                            // The 32 values go to mask slots 133–164. If this read or the
                            // unpacking throws, the catch retries with 13 values, slots 133–145.
                            connect.RecieveAndCheck( 1, 4, 0xA135, 32);
                            for (int logic_id_index = 1, j = 133; j <= 164; j++, logic_id_index++)
                                Logic_Country_ID_valid_mask[j] = connect.bytetovalue(connect.recievedata, logic_id_index); //每一組 logic id由2byte表示
                            // Steps 0,2,…,62 make 32 pairs, or 64 bytes. Value k goes to bytes 2k
                            // and 2k+1 as the first two bytes of BitConverter.GetBytes, which are
                            // low then high on a little-endian platform. For example, 0x0105 gives
                            // 05 then 01.
                            for (int converter_index = 0; converter_index <= 62; converter_index += 2)
                            {
                                byte[] converter = new byte[2];
                                converter = System.BitConverter.GetBytes(Logic_Country_ID_valid_mask[converter_index / 2 + 133]); //一組logic id分兩組byte存，需再做切割
                                all_country_BitMap[converter_index] = converter[0];
                                all_country_BitMap[converter_index + 1] = converter[1];
                            }
                        }
                        catch
                        {
                            // The shorter form fills 26 bytes (steps 0–24). all_country_BitMap
                            // keeps any bytes already written by the failed attempt.
                            connect.RecieveAndCheck( 1, 4, 0xA135, 13);
                            for (int logic_id_index = 1, j = 133; j <= 145; j++, logic_id_index++)
                                Logic_Country_ID_valid_mask[j] = connect.bytetovalue(connect.recievedata, logic_id_index); //每一組 logic id由2byte表示
                            for (int converter_index = 0; converter_index <= 24; converter_index += 2)
                            {
                                byte[] converter = new byte[2];
                                converter = System.BitConverter.GetBytes(Logic_Country_ID_valid_mask[converter_index / 2 + 133]); //一組logic id分兩組byte存，需再做切割
                                all_country_BitMap[converter_index] = converter[0];
                                all_country_BitMap[converter_index + 1] = converter[1];
                            }
                        }
                        // BitArray numbers bits from the lowest bit of byte 0 upward, so bit i is
                        // bit i%8 of byte i/8. Bytes 05 01 make table entries 0, 2 and 8 valid.
                        country_bits = new BitArray(all_country_BitMap);
                        CountryPicker.Items.Clear();
                        // "Reserved" entries are skipped even when their bit is set. Picker
                        // positions therefore differ from table indices, and the two are mapped by
                        // name below and in CountryPickerChanged.
                        for (int i = 0; i < Global.all_country_table.Length; i++)
                        {
                            if (country_bits[i])
                            {
                                if (Global.all_country_table[i] != "Reserved")
                                    CountryPicker.Items.Add(Global.all_country_table[i]);
                            }
                        }
                        // This reply is a table index, not a picker index. The loop finds the
                        // picker item with the same name, and curent_index stays 0 when none
                        // matches.
                        connect.RecieveAndCheck( 1, 3, 0xBC21, 1);
                        all_country_index = connect.bytetovalue(connect.recievedata, 1); //讀當前設定的國家
                        int curent_index = 0;
                        for (int i = 0; i < CountryPicker.Items.Count; i++)
                        {
                            if (String.Compare(Global.all_country_table[all_country_index], CountryPicker.Items[i]) == 0)
                                curent_index = i;
                        }
                        CountryPicker.SelectedIndex = curent_index;
                    }
                    else
                    {
                        // The list path calls with 6 and 0x55AA on 0xEC63 before reading the
                        // country count from the low byte of the 0xECE1 reply.
                        connect.RecieveAndCheck( 1, 6, 0xEC63, 0x55AA);
                        connect.RecieveAndCheck( 1, 3, 0xECE1, 1);
                        int suppertcountry = connect.recievedata[4];
                        Global.TotalCountryNum = (byte)suppertcountry;
                        Global.CountryName = new String[Global.TotalCountryNum];
                        // For each entry: call with 6 and j on 0xECE0, read its id from 0xECE2,
                        // then read 15 values of name from 0xECE3. The (byte) cast is exact
                        // because j is below TotalCountryNum, which is at most 255.
                        for (int j = 0; j < Global.TotalCountryNum; j++)
                        {
                            connect.RecieveAndCheck( 1, 6, 0xECE0, (byte)j);
                            connect.RecieveAndCheck( 1, 3, 0xECE2, 1);
                            Global.record_country_index[j] = connect.recievedata[4];
                            connect.RecieveAndCheck( 1, 3, 0xECE3, 15);
                            // Indices 3 to 32 are thirty bytes, matching 15 values at two bytes
                            // each. Appending to the null starting element works because C#
                            // concatenation treats null as empty. A zero byte ends the name.
                            for (int i = 3; i <= 32; i++)
                            {
                                if (connect.recievedata[i] == 0)
                                    break;
                                else Global.CountryName[j] += ASCII.Chr(connect.recievedata[i]).ToString();
                            }
                            // Entry 0 is shown as a prompt. TapCountrySet refuses index 0 once
                            // fisrt_read_country is set.
                            if (j == 0)
                                Global.CountryName[0] = "Select a Country";
                            CountryPicker.Items.Add(Global.CountryName[j]);
                        }
                        connect.RecieveAndCheck( 1, 3, 0x031D, 1);
                        int current_grid_index = connect.bytetovalue(connect.recievedata, 1); //讀當前設定的國家
                        // -1 remains when no id matches 0x031D, and it leaves the picker
                        // unselected. If several ids match, the last one wins.
                        Global.record_index = -1;
                        for (int j = 0; j < Global.TotalCountryNum; j++)
                        {
                            if (current_grid_index == Global.record_country_index[j])
                            {
                                Global.record_index = j;
                                Global.countrystate = Global.record_country_index[j];
                            }
                        }
                        CountryPicker.SelectedIndex = Global.record_index;
                        Global.fisrt_read_country = true;
                    }
                }
                connect.RecieveAndCheck( 1, 3, 0x8333, 1);
                // The raw value is in hundredths. 6000 shows as "60.00", and 5 shows as "00.05".
                recontime.Text = (Convert.ToDouble(connect.bytetovalue(connect.recievedata, 1)) / 100).ToString("00.00"); ;

                connect.RecieveAndCheck( 1, 3, 0x841D, 1);
                // The raw value is used directly as the picker position.
                Baudratepicker.SelectedIndex = connect.bytetovalue(connect.recievedata, 1);
                ID_Val.Items.Clear();
                for (int i = 0; i < 30; i++)
                    ID_Val.Items.Add((i + 1).ToString());
                connect.RecieveAndCheck( 1, 3, 0xBC23, 1);
                // ID_Val lists 1–30 at positions 0–29, so a stored 1 selects position 0.
                ID_Val.SelectedIndex = connect.bytetovalue(connect.recievedata, 1) - 1;
                connect.RecieveAndCheck( 1, 3, 0x0310, 2);
                Global.Refresh.Text = "REFRESH";
                Rtc = (ulong)connect.bytetovalue(connect.recievedata, 1) * 65536 + (ulong)connect.bytetovalue(connect.recievedata, 2);
                invertertime = new DateTime(1970, 1, 1).Add(TimeSpan.FromSeconds(Rtc));
                switch (Global.LanguageSet)
                {
                    case 0:
                        invtime.Text = "Inverter Time : " + invertertime.ToString("yyyy/MM/dd HH:mm:ss");
                        break;
                    case 1:
                        invtime.Text = "逆變器時間 : " + invertertime.ToString("yyyy/MM/dd HH:mm:ss");
                        break;
                    case 2:
                        invtime.Text = "Uhrzeit des Wechselrichters : " + invertertime.ToString("yyyy/MM/dd HH:mm:ss");
                        break;
                    case 3:
                        invtime.Text = "Date et heure de l'onduleur : " + invertertime.ToString("yyyy/MM/dd HH:mm:ss");
                        break;
                    case 4:
                        invtime.Text = "パワコンの時間 : " + invertertime.ToString("yyyy/MM/dd HH:mm:ss");
                        break;
                }
                firstread = false;
            }
            catch (Exception ex)
            {
                // These are reference comparisons against exception fields of the page, so they
                // match only when that exact instance was thrown.
                if (ex == this.ex)
                    DisplayAlert("Error", "URL Have Illegal Char", "OK");
                else if (ex == this.ex2)
                    DisplayAlert("Error", "Please Recheck URL", "OK");
                else if (ex == this.ex3)
                    DisplayAlert("Error", "Illegal URL Length", "OK");
                else if (ex == this.ex4)
                    DisplayAlert("Error", "Please Choose A Server", "OK");
                else if (ex == this.ex5)
                    Global.JumpToService_flag = true;

                else
                {
                    // The connection alert appears once per Global.firstopen. Later failures only
                    // change the labels.
                    if (Global.firstopen)
                    {
                        Global.firstopen = false;
                        DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                    }
                    switch (Global.LanguageSet)
                    {
                        case 0:
                            invtime.Text = "Inverter Time : No Connection";
                            break;
                        case 1:
                            invtime.Text = "逆變器時間 : 無連線";
                            break;
                        case 2:
                            invtime.Text = "Uhrzeit des Wechselrichters : KEINE VERBINDUNG";
                            break;
                        case 3:
                            invtime.Text = "Date et heure de l'onduleur : PAS DE CONNEXION";
                            break;
                        case 4:
                            invtime.Text = "パワコンの時間 : 未接続";
                            break;
                    }
                    Global.Refresh.Text = "OFFLINE";
                }
            }
        }

        void TapHomePage(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Maps the chosen picker name back to its index in Global.all_country_table. A name that
        /// is not in the table leaves the previous all_country_index.
        /// </summary>
        private void CountryPickerChanged(object sender, EventArgs e)
        {
            // The table index of the chosen name, which TapCountrySet writes to 0xBC21.
            for (int i = 0; i < Global.all_country_table.Length; i++)
                if (String.Compare(Global.all_country_table[i], (string)CountryPicker.SelectedItem) == 0)
                    all_country_index = i;
        }
        async void TapCountrySet(object sender, EventArgs args)
        {
            // Index 0 is the "Select a Country" placeholder only on the list path, which is the
            // one place fisrt_read_country is set.
            if (CountryPicker.SelectedIndex == 0 && Global.fisrt_read_country == true)
            {
                DisplayAlert("Error", "Please Choose a Country", "OK");
            }
            else
            {
                if (Global.firstopen)
                {
                    Global.firstopen = false;
                    await DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                }
                // Returns on "No" before anything is written. The alert tables hold 12 entries.
                if (await DisplayAlert("", Lang_Display[5], "Yes", "No"))
                {
                }
                else
                    return;
                // On M10A devices nothing is written from this page before run_test_Installer_SET.
                if (Is_M10A)
                {
                    Global.run_test_Installer_SET();
                }
                else
                {
                    try
                    {
                    connect.RecieveAndCheck( 1, 3, 0xA110, 1);
                    // A positive 0xA110 value makes the handler write the table index from
                    // CountryPickerChanged to 0xBC21. Otherwise it writes the id of the chosen
                    // list entry to 0xEC80.
                    if (connect.bytetovalue(connect.recievedata, 1) > 0) //新邏輯
                    {
                        byte[] bytewrite = new byte[2];
                        ushort intwrite;
                        // The first two bytes of the int's GetBytes output become a ushort, which
                        // on little-endian platforms is the low 16 bits; for example, 300 stays
                        // 300.
                        bytewrite = System.BitConverter.GetBytes(all_country_index);
                        intwrite = System.BitConverter.ToUInt16(bytewrite, 0);
                        connect.RecieveAndCheck( 1, 6, 0xBC21, intwrite);
                        Global.run_test_Installer_SET();
                    }
                    else
                    {
                        // Without this check, record_country_index[-1] would throw.
                        if (CountryPicker.SelectedIndex == -1) //防呆
                        {
                            DisplayAlert("Error", "Please Choose a Country", "OK");
                            return;
                        }
                        {
                            byte[] bytewrite = new byte[2];
                            ushort intwrite;
                            // record_country_index is filled in picker order by OnAppearing, so
                            // the picker position indexes it directly.
                            bytewrite = System.BitConverter.GetBytes(Global.record_country_index[CountryPicker.SelectedIndex]);
                            intwrite = System.BitConverter.ToUInt16(bytewrite, 0);
                            connect.RecieveAndCheck( 1, 6, 0xEC80, intwrite);
                            Global.run_test_Installer_SET();
                        }
                    }
                    }
                    catch
                    {
                        // Any failed read or write in the country path shows the same message and
                        // marks the page OFFLINE.
                        DisplayAlert("", lang.Lang_Display[15], "ok");
                        Global.Refresh.Text = "OFFLINE";
                    }
                }
            }
        }
        void TapTimeSync(object sender, EventArgs args)
        {
            try
            {

                devicetime = DateTime.Now;
                // The elapsed time is measured from RTCStartDate, which is defined outside this
                // part of the class.
                TimeSpan now = (TimeSpan)(devicetime - RTCStartDate);
                // Split into high and low 16-bit words. For 131172 seconds, 131172/65536 = 2.0015
                // truncates to 2, and 131172 % 65536 = 100.
                connect.RecieveAndCheck( 1, 6, 0x0310, (ushort)(now.TotalSeconds / 65536));
                connect.RecieveAndCheck( 1, 6, 0x0311, (ushort)(now.TotalSeconds % 65536));
                // Blocks for half a second before the read-back, so the displayed value is the one
                // the device now reports.
                Task.Delay(500).Wait();
                connect.RecieveAndCheck( 1, 3, 0x0310, 2);
                Global.Refresh.Text = "REFRESH";
                Rtc = (ulong)connect.bytetovalue(connect.recievedata, 1) * 65536 + (ulong)connect.bytetovalue(connect.recievedata, 2);
                invertertime = new DateTime(1970, 1, 1).Add(TimeSpan.FromSeconds(Rtc));
                switch (Global.LanguageSet)
                {
                    case 0:
                        invtime.Text = "Inverter Time : " + invertertime.ToString("yyyy/MM/dd HH:mm:ss");
                        break;
                    case 1:
                        invtime.Text = "逆變器時間 : " + invertertime.ToString("yyyy/MM/dd HH:mm:ss");
                        break;
                    case 2:
                        // Only the German and French labels convert with ToLocalTime; the others
                        // show the decoded value as is.
                        invtime.Text = "Uhrzeit des Wechselrichters : " + invertertime.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss");
                        break;
                    case 3:
                        invtime.Text = "Date et heure de l'onduleur : " + invertertime.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss");
                        break;
                    case 4:
                        invtime.Text = "パワコンの時間 : " + invertertime.ToString("yyyy/MM/dd HH:mm:ss");
                        break;
                }
                // The installer step runs only after the write and read-back succeed.
                Global.run_test_Installer_SET();
                DisplayAlert("", Lang_Display[11], "OK");
            }
            catch
            {
                if (Global.firstopen)
                {
                    Global.firstopen = false;
                    DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                }
                DisplayAlert("", lang.Lang_Display[15], "ok");
                Global.Refresh.Text = "OFFLINE";
            }
        }
        void TapTimeSet(object sender, EventArgs args)
        {
            try
            {
                // Converts picker positions back to values: year index + 2015, month and day index
                // + 1, and hour, minute and second as the index. A picker without a selection
                // gives -1, so the constructor throws and the catch shows the failure alert.
                DateTime checktime = new DateTime(timeyearpicker.SelectedIndex + 2015, timemonthpicker.SelectedIndex + 1, timedaypicker.SelectedIndex + 1, timehourpicker.SelectedIndex, timeminutepicker.SelectedIndex, timesecondpicker.SelectedIndex);
                // Encoded into the same two registers as TapTimeSync.
                TimeSpan now = checktime - RTCStartDate;
                connect.RecieveAndCheck( 1, 6, 0x0310, (ushort)(now.TotalSeconds / 65536));
                connect.RecieveAndCheck( 1, 6, 0x0311, (ushort)(now.TotalSeconds % 65536));
                Task.Delay(500).Wait();
                connect.RecieveAndCheck( 1, 3, 0x0310, 2);
                Global.Refresh.Text = "REFRESH";
                Rtc = (ulong)connect.bytetovalue(connect.recievedata, 1) * 65536 + (ulong)connect.bytetovalue(connect.recievedata, 2);
                invertertime = new DateTime(1970, 1, 1).Add(TimeSpan.FromSeconds(Rtc));
                switch (Global.LanguageSet)
                {
                    case 0:
                        invtime.Text = "Inverter Time : " + invertertime.ToString("yyyy/MM/dd HH:mm:ss");
                        break;
                    case 1:
                        invtime.Text = "逆變器時間 : " + invertertime.ToString("yyyy/MM/dd HH:mm:ss");
                        break;
                    case 2:
                        invtime.Text = "Uhrzeit des Wechselrichters : " + invertertime.ToString("yyyy/MM/dd HH:mm:ss");
                        break;
                    case 3:
                        invtime.Text = "Date et heure de l'onduleur : " + invertertime.ToString("yyyy/MM/dd HH:mm:ss");
                        break;
                    case 4:
                        invtime.Text = "パワコンの時間 : " + invertertime.ToString("yyyy/MM/dd HH:mm:ss");
                        break;
                }
                DisplayAlert("", Lang_Display[11], "OK");
            }
            catch
            {
                if (Global.firstopen)
                {
                    Global.firstopen = false;
                    DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                }
                // Unlike TapTimeSync, this failure alert uses the Lang_Display table, entries 2
                // and 8.
                DisplayAlert(Lang_Display[2], Lang_Display[8], "OK");
                Global.Refresh.Text = "OFFLINE";
            }
        }
        private void TimeYearChanged(object sender, EventArgs e)
        {
            try
            {
                // Rebuilds the day list for the chosen year and month, so February of a leap year
                // gets 29 days and a non-leap year gets 28.
                if (!firstread)
                {
                    DateTime startDate = new DateTime(timeyearpicker.SelectedIndex + 2015, timemonthpicker.SelectedIndex + 1, 1);
                    DateTime firstDate = startDate.AddDays(1 - startDate.Day);
                    DateTime lastDate = firstDate.AddMonths(1).AddDays(-1);
                    timedaypicker.Items.Clear();
                    for (int i = 1; i <= lastDate.Day; i++)
                    {
                        timedaypicker.Items.Add(i.ToString());
                        // Resetting to day 1 keeps the selection valid when the new month is
                        // shorter. An unselected month picker makes month 0, and the exception is
                        // swallowed, leaving the day list as it was.
                        timedaypicker.SelectedIndex = 0;
                    }
                }
            }
            catch

            {
            }
        }

        private void TimeMonthChanged(object sender, EventArgs e)
        {
            try
            {
                if (!firstread)
                {
                    DateTime startDate = new DateTime(timeyearpicker.SelectedIndex + 2015, timemonthpicker.SelectedIndex + 1, 1);
                    DateTime firstDate = startDate.AddDays(1 - startDate.Day);
                    DateTime lastDate = firstDate.AddMonths(1).AddDays(-1);
                    timedaypicker.Items.Clear();
                    for (int i = 1; i <= lastDate.Day; i++)
                    {
                        timedaypicker.Items.Add(i.ToString());
                        // Mirrors TimeYearChanged, because either picker can change the length of
                        // the month.
                        timedaypicker.SelectedIndex = 0;
                    }
                }
            }
            catch

            {
            }
        }
        protected override void OnDisappearing()
        {
            // Pairs with the subscription made in OnAppearing, so refresh messages stop updating
            // this page once it is hidden.
            MessagingCenter.Unsubscribe<MainPage, string>(this, "DeviceRefresh");

            base.OnDisappearing();

        }
        /// <summary>
        /// Returning true marks the hardware back press as handled, so it does not leave the page.
        /// </summary>
        protected override bool OnBackButtonPressed() { return true; }
    }
}
