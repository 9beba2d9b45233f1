/*
 * Polls one device chosen in ID_Picker and fills the page's labels with its model, serial number,
 * recorded maxima, fault records, version numbers, status, warnings, energy and live input and
 * output readings. GetData first reads five scale factors into page fields. Only when the
 * connectornot entry for the picker's position is nonzero does it then issue a long fixed sequence
 * of con.RecieveAndCheckd requests, each followed by reads of con.recievedata. Because every
 * request rewrites recievedata, each value must be taken before the next request, and some
 * requests are made one step ahead of the code that formats them. Any exception ends the pass and
 * unsubscribes the page from the DC1_InverterInfo_Refresh message of DC1_MainPage.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using Plugin.Settings;
using System.Runtime.CompilerServices;

namespace Modbusbutton3
{
    public partial class DC1_InverterInfoPage : ContentPage
    {
        /// <summary>
        /// Runs as async void, so a caller cannot await it or observe its exceptions, which the try
        /// block handles instead. Labels are written as soon as each value is read, so a pass that
        /// fails partway leaves the earlier labels updated and the later ones with their previous
        /// text.
        /// </summary>
        public async void GetData()
        {
            try
            {
                Modbus con;
                string InverterState, re, Model_Name, sn, MPPT_Name;
                short MaxTemp, MinTemp;
                double MaxAC_Vol, MaxDC_Vol;
                // Holds the scaled per-MPPT currents. Its 64 slots match the 64 registers
                // requested at 10300, and only the first MPPT_group_sum slots are filled.
                double[] MPPT1_1 = new double[64];
                int input_num, output_num;
                int MPPT_group_sum, MPPT_group, MPPT_num;
                // Base of the fault timestamps; each fault record below resets dateTime to this
                // value before adding its own seconds.
                DateTime dateTime = new DateTime(1970, 1, 1);
                long Over_Voltage_AC_time, Under_Voltage_AC_time, Over_Voltage_DC_time, Over_Temperature_Val_time;
                // A new Modbus instance is made on each call, and every request in this pass goes
                // through it and shares its recievedata buffer.
                con = new Modbus();
                // The picker item becomes the byte passed first in every request. Convert.ToByte
                // throws on text that is not a number or on values outside 0 to 255, and that
                // exception lands in the catch.
                id = Convert.ToByte(ID_Picker.SelectedItem);//選取的ID

                /******** 讀取比例因子 ********/
                con.RecieveAndCheckd(id, 3, 10109, 1);//電壓比例因子
                // Every voltage below multiplies its raw register by this factor. For example, a
                // raw factor of 1 gives 0.1, so a raw voltage of 2300 shows as 230.
                voltage_fac = con.TCP_bytetovalue(con.recievedata, 1) * 0.1;//電壓比例因子是0.1
                con.RecieveAndCheckd(id, 3, 10110, 1);//直流電流比例因子
                // Same scheme at 0.01 per count: a raw factor of 1 gives 0.01, so a raw DC current
                // of 850 reads as 8.5.
                Idc_fac = con.TCP_bytetovalue(con.recievedata, 1) * 0.01;//直流電流比例因子是0.01
                con.RecieveAndCheckd(id, 3, 10111, 1);//交流電流比例因子
                // Used only for the three output currents near the end.
                Iac_fac = con.TCP_bytetovalue(con.recievedata, 1) * 0.01;//交流電流比例因子是0.01
                con.RecieveAndCheckd(id, 3, 10112, 1);//功率比例因子
                // The power and energy factors are taken as raw register values with no extra
                // scaling. They multiply raw power readings, and they decide how the energy totals
                // are formatted.
                power_fac = con.TCP_bytetovalue(con.recievedata, 1);
                con.RecieveAndCheckd(id, 3, 10113, 1);//發電量比例因子
                energy_fac = con.TCP_bytetovalue(con.recievedata, 1);

                // The picker's position, not its item, indexes connectornot. A zero entry skips
                // every further request and resets the labels in the else branch, but the five
                // scale factors above have already been refreshed by then.
                ushort Connector_Order = (ushort)ID_Picker.SelectedIndex;
                if (connectornot[Connector_Order] != 0)
                {
                    //讀取固定暫存器資訊
                    /******** 機型 ********/
                    con.RecieveAndCheckd(id, 3, 11000, 8);
                    // Eight registers give 16 bytes, taken from index 9 of recievedata, where the
                    // returned data starts in every read of this method. Characters are appended
                    // until the first zero byte or until all 16 are used.
                    Model_Name = "";
                    for (int i = 0; i < 16; i++)
                    {
                        if (con.recievedata[i + 9] == 0x00)
                            break;
                        Model_Name = Model_Name + ASCII.Chr(con.recievedata[i + 9]);
                    }
                    Model_Name_Val.Text = Model_Name;
                    //最大與最小溫度
                    con.RecieveAndCheckd(id, 3, 10190, 1);
                    // The cast to short makes a register with its top bit set read as negative.
                    // For example, raw 65526 shows as -10 in the default unchecked context.
                    MaxTemp = (short)con.TCP_bytetovalue(con.recievedata, 1);
                    con.RecieveAndCheckd(id, 3, 10191, 1);
                    MinTemp = (short)con.TCP_bytetovalue(con.recievedata, 1);
                    // When Connection_Type is 10 a placeholder is shown, but both temperature
                    // registers have still been requested.
                    if (Connection_Type == 10)
                    {
                        MinMaximumTemperature_Val.Text = "---";
                    }
                    else
                    {
                        MinMaximumTemperature_Val.Text = MinTemp + "/" + MaxTemp + "℃";
                    }
                    //歷史紀錄
                    /******** 最大交流電壓 ********/
                    con.RecieveAndCheckd(id, 3, 11010, 1);
                    // The maximum AC voltage is the largest raw value among registers 11010, 11018
                    // and 11014. They are compared before scaling and scaled once afterwards; for
                    // example, raw 2300, 2400 and 2310 keep 2400, shown as 240 with factor 0.1.
                    MaxAC_Vol = con.TCP_bytetovalue(con.recievedata, 1);
                    con.RecieveAndCheckd(id, 3, 11018, 1);
                    if (con.TCP_bytetovalue(con.recievedata, 1) > MaxAC_Vol)
                    {
                        MaxAC_Vol = con.TCP_bytetovalue(con.recievedata, 1);
                    }
                    con.RecieveAndCheckd(id, 3, 11014, 1);
                    if (con.TCP_bytetovalue(con.recievedata, 1) > MaxAC_Vol)
                    {
                        MaxAC_Vol = con.TCP_bytetovalue(con.recievedata, 1);
                    }
                    MaxAC_Vol = MaxAC_Vol * voltage_fac;
                    if (Connection_Type == 10)
                    {
                        MaximumACVoltage_Val.Text = "---";
                    }
                    else
                    {
                        MaximumACVoltage_Val.Text = MaxAC_Vol.ToString();
                    }
                    /******** 最大直流電壓 ********/
                    con.RecieveAndCheckd(id, 3, 11022, 1);
                    // Same largest-value search over six registers spaced three apart, from 11022
                    // to 11037, scaled once at the end.
                    MaxDC_Vol = con.TCP_bytetovalue(con.recievedata, 1);
                    con.RecieveAndCheckd(id, 3, 11025, 1);
                    if (con.TCP_bytetovalue(con.recievedata, 1) > MaxDC_Vol)
                    {
                        MaxDC_Vol = con.TCP_bytetovalue(con.recievedata, 1);
                    }
                    con.RecieveAndCheckd(id, 3, 11028, 1);
                    if (con.TCP_bytetovalue(con.recievedata, 1) > MaxDC_Vol)
                    {
                        MaxDC_Vol = con.TCP_bytetovalue(con.recievedata, 1);
                    }
                    con.RecieveAndCheckd(id, 3, 11031, 1);
                    if (con.TCP_bytetovalue(con.recievedata, 1) > MaxDC_Vol)
                    {
                        MaxDC_Vol = con.TCP_bytetovalue(con.recievedata, 1);
                    }
                    con.RecieveAndCheckd(id, 3, 11034, 1);
                    if (con.TCP_bytetovalue(con.recievedata, 1) > MaxDC_Vol)
                    {
                        MaxDC_Vol = con.TCP_bytetovalue(con.recievedata, 1);
                    }
                    con.RecieveAndCheckd(id, 3, 11037, 1);
                    if (con.TCP_bytetovalue(con.recievedata, 1) > MaxDC_Vol)
                    {
                        MaxDC_Vol = con.TCP_bytetovalue(con.recievedata, 1);
                    }
                    MaxDC_Vol = MaxDC_Vol * voltage_fac;
                    if (Connection_Type == 10)
                    {
                        MaximumDCVoltage_Val.Text = "---";
                    }
                    else
                    {
                        MaximumDCVoltage_Val.Text = MaxDC_Vol.ToString();
                    }
                    if (Connection_Type == 10)
                    {
                        MaximumDCVoltage_Val.Text = "---";
                    }
                    else
                    {
                        MaximumDCVoltage_Val.Text = MaxDC_Vol.ToString();
                    }
                    /********************* MPPT1 *********************/
                    MPPT_Name = "MPPT_Val";
                    con.RecieveAndCheckd(id, 3, 10108, 1);//有幾個MPPT
                    // Number of MPPT current values. Zero, or Connection_Type 10, leads to the
                    // placeholder branch, which writes only MPPT_Val1 to MPPT_Val6.
                    MPPT_group_sum = con.TCP_bytetovalue(con.recievedata, 1);
                    if (MPPT_group_sum != 0 && Connection_Type != 10)
                    {
                        con.RecieveAndCheckd(id, 3, 10300, 64);//前64個MPPT電流
                        for (int i = 1; i <= MPPT_group_sum; i++)
                        {
                            // Register i of the 64-register block is the i-th current. The short
                            // cast makes raw values of 32768 and up negative; for example, raw
                            // 65436 becomes -100, and at factor 0.01 it shows as -1.
                            MPPT1_1[i - 1] = (short)con.TCP_bytetovalue(con.recievedata, i) * Idc_fac;
                        }
                        con.RecieveAndCheckd(id, 3, 10103, 1);//股數
                        // Reads the same register that input_num reads again further down.
                        MPPT_group = con.TCP_bytetovalue(con.recievedata, 1);
                        int k = 0;
                        // The values are split evenly between the groups by integer division. For
                        // example, 12 values over 3 groups gives 4 per group.
                        MPPT_num = MPPT_group_sum / MPPT_group;//每股電池數
                        for (int i = 1; i <= MPPT_group; i++)
                        {
                            // Each group writes to the label whose name is MPPT_Val plus the group
                            // number, looked up under StackStart, so group 2 writes MPPT_Val2. The
                            // text is cleared first because the inner loop only appends.
                            Label temp1 = this.StackStart.FindByName<Label>(MPPT_Name + i);
                            temp1.Text = string.Empty;
                            for (int j = 0; j < MPPT_num; j++)
                            {
                                //MPPTVal
                                if (j >= 6 && (j % 6 == 0)) temp1.Text += "\n";
                                // Flat index into MPPT1_1: group i starts at entry MPPT_num*(i-1).
                                // For example, with 4 values per group, group 2 shows entries 4 to
                                // 7.
                                k = j + MPPT_num * (i - 1);
                                // Each value is wrapped as tab, value, tab, slash, so the label
                                // text ends with a slash.
                                temp1.Text = temp1.Text + "\t" + MPPT1_1[k].ToString() + "\t/";
                            }
                        }
                    }
                    else
                    {
                        // Placeholders for all six MPPT labels when no currents are read.
                        MPPT_Val1.Text = "---";
                        MPPT_Val2.Text = "---";
                        MPPT_Val3.Text = "---";
                        MPPT_Val4.Text = "---";
                        MPPT_Val5.Text = "---";
                        MPPT_Val6.Text = "---";
                    }
                    //過電壓交流
                    con.RecieveAndCheckd(id, 3, 11053, 2);
                    // Two registers form a 32-bit count of seconds, with register 2 as the high
                    // word and register 1 as the low word. For example, high 1 and low 0 give
                    // 65536 seconds, which shows as 1970/01/01 18:12:16.
                    Over_Voltage_AC_time = (con.TCP_bytetovalue(con.recievedata, 2) * 65536) + con.TCP_bytetovalue(con.recievedata, 1);
                    dateTime = new DateTime(1970, 1, 1);
                    // The DateTime has Unspecified kind, so the time is shown exactly as counted
                    // from 1970-01-01, with no time-zone conversion.
                    dateTime = dateTime.Add(TimeSpan.FromSeconds(Over_Voltage_AC_time));
                    Over_Voltage_AC_Val.Text = dateTime.ToString("yyyy/MM/dd HH:mm:ss");
                    con.RecieveAndCheckd(id, 3, 11055, 1);
                    // The register after the timestamp decides what is shown. If it is zero, or
                    // Connection_Type is 10, the timestamp already written is replaced by a
                    // placeholder; otherwise its value is appended after two spaces.
                    if (con.TCP_bytetovalue(con.recievedata, 1) == 0 || Connection_Type == 10)
                    {
                        Over_Voltage_AC_Val.Text = "---";
                    }
                    else
                    {
                        Over_Voltage_AC_Val.Text = Over_Voltage_AC_Val.Text + "  " + con.TCP_bytetovalue(con.recievedata, 1);
                    }
                    //低電壓交流
                    con.RecieveAndCheckd(id, 3, 11056, 2);
                    // Same three-register layout as the record above: a two-register time at 11056
                    // and a value at 11058.
                    Under_Voltage_AC_time = (con.TCP_bytetovalue(con.recievedata, 2) * 65536) + con.TCP_bytetovalue(con.recievedata, 1);
                    dateTime = new DateTime(1970, 1, 1);
                    dateTime = dateTime.Add(TimeSpan.FromSeconds(Under_Voltage_AC_time));
                    Under_Voltage_AC_Val.Text = dateTime.ToString("yyyy/MM/dd HH:mm:ss");
                    con.RecieveAndCheckd(id, 3, 11058, 1);
                    if (con.TCP_bytetovalue(con.recievedata, 1) == 0 || Connection_Type == 10)
                    {
                        Under_Voltage_AC_Val.Text = "---";
                    }
                    else
                    {
                        Under_Voltage_AC_Val.Text = Under_Voltage_AC_Val.Text + "  " + con.TCP_bytetovalue(con.recievedata, 1);
                    }
                    //過電壓直流
                    con.RecieveAndCheckd(id, 3, 11059, 2);
                    // Same layout again, at 11059 to 11061.
                    Over_Voltage_DC_time = (con.TCP_bytetovalue(con.recievedata, 2) * 65536) + con.TCP_bytetovalue(con.recievedata, 1);
                    dateTime = new DateTime(1970, 1, 1);
                    dateTime = dateTime.Add(TimeSpan.FromSeconds(Over_Voltage_DC_time));
                    Over_Voltage_DC_Val.Text = dateTime.ToString("yyyy/MM/dd HH:mm:ss");
                    con.RecieveAndCheckd(id, 3, 11061, 1);
                    if (con.TCP_bytetovalue(con.recievedata, 1) == 0 || Connection_Type == 10)
                    {
                        Over_Voltage_DC_Val.Text = "---";
                    }
                    else
                    {
                        Over_Voltage_DC_Val.Text = Over_Voltage_DC_Val.Text + "  " + con.TCP_bytetovalue(con.recievedata, 1);
                    }
                    //過溫
                    con.RecieveAndCheckd(id, 3, 11050, 2);
                    // This record occupies 11050 to 11052, ahead of the other three in register
                    // order, but it is read last. The timestamp and placeholder rules are the
                    // same.
                    Over_Temperature_Val_time = (con.TCP_bytetovalue(con.recievedata, 2) * 65536) + con.TCP_bytetovalue(con.recievedata, 1);
                    dateTime = new DateTime(1970, 1, 1);
                    dateTime = dateTime.Add(TimeSpan.FromSeconds(Over_Temperature_Val_time));
                    Over_Temperature_Val.Text = dateTime.ToString("yyyy/MM/dd HH:mm:ss");
                    con.RecieveAndCheckd(id, 3, 11052, 1);
                    if (con.TCP_bytetovalue(con.recievedata, 1) == 0 || Connection_Type == 10)
                    {
                        Over_Temperature_Val.Text = "---";
                    }
                    else
                    {
                        Over_Temperature_Val.Text = Over_Temperature_Val.Text + "  " + con.TCP_bytetovalue(con.recievedata, 1);
                    }
                    /******** 四個暫存器為序號12~15 ********/
                    con.RecieveAndCheckd(id, 3, 10135, 12);
                    // Twelve registers give 24 bytes, read as characters from index 9 until a zero
                    // byte or until all 24 are used.
                    sn = "";
                    for (int i = 0; i < 24; i++)
                    {
                        if (con.recievedata[i + 9] == 0x00)
                            break;
                        sn = sn + ASCII.Chr(con.recievedata[i + 9]);
                    }
                    Serial_Number_Val.Text = sn;
                    // When Connection_Type is 10, the five version labels get placeholders and the
                    // method returns. Status, warnings, energy and the input and output labels
                    // then keep their previous text, and Check_Maximum_Power is not called.
                    if (Connection_Type == 10)
                    {
                        COMM_Val.Text = "---";
                        DSP_Val.Text = "---";
                        RED_Val.Text = "---";
                        ARC_Val.Text = "---";
                        CS_Val.Text = "---";
                        return;
                    }
                    /******** 通訊板 ********/
                    con.RecieveAndCheckd(id, 3, 10123, 1);
                    re = "";
                    // The register's two bytes are shown separately with a dot between them, each
                    // padded to two digits. For example, bytes 3 and 10 give 03.10.
                    re = con.recievedata[9].ToString("00") + "." + con.recievedata[10].ToString("00");
                    // Only the pairs 255 and 255, or 0 and 0, show --.--. Because each byte is
                    // formatted on its own, a pair such as 255 and 0 is still shown, as 255.00.
                    if (String.Compare(re, "255.255") != 0 && String.Compare(re, "00.00") != 0)
                    {
                        COMM_Val.Text = re;
                    }
                    else
                    {
                        COMM_Val.Text = "--.--";
                    }
                    /******** DSP ********/
                    con.RecieveAndCheckd(id, 3, 10124, 1);
                    re = "";
                    // Same two-byte format and placeholder rule for each of the registers 10124 to
                    // 10127.
                    re = con.recievedata[9].ToString("00") + "." + con.recievedata[10].ToString("00");
                    if ((String.Compare(re, "255.255") != 0) && (String.Compare(re, "00.00") != 0))
                    {
                        DSP_Val.Text = re;
                    }
                    else
                    {
                        DSP_Val.Text = "--.--";
                    }
                    /******** RED ********/
                    con.RecieveAndCheckd(id, 3, 10125, 1);
                    re = "";
                    re = con.recievedata[9].ToString("00") + "." + con.recievedata[10].ToString("00");
                    if ((String.Compare(re, "255.255") != 0) && (String.Compare(re, "00.00") != 0))
                    {
                        RED_Val.Text = re;
                    }
                    else
                    {
                        RED_Val.Text = "--.--";
                    }
                    /******** ARC ********/
                    con.RecieveAndCheckd(id, 3, 10126, 1);
                    re = "";
                    re = con.recievedata[9].ToString("00") + "." + con.recievedata[10].ToString("00");
                    if ((String.Compare(re, "255.255") != 0) && (String.Compare(re, "00.00") != 0))
                    {
                        ARC_Val.Text = re;
                    }
                    else
                    {
                        ARC_Val.Text = "--.--";
                    }
                    /******** CS ********/
                    con.RecieveAndCheckd(id, 3, 10127, 1);
                    re = "";
                    re = con.recievedata[9].ToString("00") + "." + con.recievedata[10].ToString("00");
                    if ((String.Compare(re, "255.255") != 0) && (String.Compare(re, "00.00") != 0))
                    {
                        CS_Val.Text = re;
                    }
                    else
                    {
                        CS_Val.Text = "--.--";
                    }
                    /******** 機器狀態及故障資訊 ********/
                    con.RecieveAndCheckd(id, 3, 10194, 1);
                    // Only the second byte of the status register, index 10, is passed to
                    // Inverter_State_MSG, and its returned string is shown. The rest of the pass
                    // continues after this await.
                    InverterState = await Inverter_State_MSG(con.recievedata[10]);
                    if (Connection_Type == 10)
                    {
                        Status_Val.Text = "---";
                    }
                    else
                    {
                        Status_Val.Text = InverterState;
                    }
                    //警告訊息
                    con.RecieveAndCheckd(id, 3, 10273, 2);
                    // The warning text is rebuilt from empty on each pass. In the first register,
                    // bits 0, 1, 6, 10 and 14 map to W01, W02, W07, W11 and W15, so bit n gives
                    // code n+1. In the second register, bits 0 and 1 map to W17 and W18. Each code
                    // is followed by a comma and a space; for example, a first register of 0x0041
                    // gives "W01, W07, ".
                    Warning_Val.Text = "";
                    if ((con.TCP_bytetovalue(con.recievedata, 1) & 0x0001) == 0x0001)
                    {
                        Warning_Val.Text += "W01, ";
                    }
                    if ((con.TCP_bytetovalue(con.recievedata, 1) & 0x0002) == 0x0002)
                    {
                        Warning_Val.Text += "W02, ";
                    }
                    if ((con.TCP_bytetovalue(con.recievedata, 1) & 0x0040) == 0x0040)
                    {
                        Warning_Val.Text += "W07, ";

                    }
                    if ((con.TCP_bytetovalue(con.recievedata, 1) & 0x0400) == 0x0400)
                    {
                        Warning_Val.Text += "W11, ";
                    }
                    if ((con.TCP_bytetovalue(con.recievedata, 1) & 0x4000) == 0x4000)
                    {
                        Warning_Val.Text += "W15, ";
                    }
                    if ((con.TCP_bytetovalue(con.recievedata, 2) & 0x0001) == 0x0001)
                    {
                        Warning_Val.Text += "W17, ";
                    }
                    if ((con.TCP_bytetovalue(con.recievedata, 2) & 0x0002) == 0x0002)
                    {
                        Warning_Val.Text += "W18, ";
                    }

                    /******** 今日發電量 ********/
                    con.RecieveAndCheckd(id, 3, 10192, 2);
                    // Only the low register is tested for zero. Otherwise the two registers form a
                    // 32-bit count, high times 65536 plus low, multiplied by energy_fac. For
                    // example, high 0, low 1500 and factor 1 show 1500 Wh.
                    if (con.TCP_bytetovalue(con.recievedata, 1) == 0 || Connection_Type == 10)
                    {
                        Today_Energy_Val.Text = "---";
                    }
                    else
                    {
                        Today_Energy_Val.Text = ((con.TCP_bytetovalue(con.recievedata, 2) * 65536) + con.TCP_bytetovalue(con.recievedata, 1)) * energy_fac + " Wh";
                    } 

                    /******** 總發電量 ********/
                    con.RecieveAndCheckd(id, 3, 10196, 3);
                    // The total is built from three registers, with register 3 as the highest 16
                    // bits. The zero test here also looks only at register 1.
                    if (con.TCP_bytetovalue(con.recievedata, 1) == 0 || Connection_Type == 10)
                    {
                        Total_Energy_Val.Text = "---";
                    }
                    else
                    {
                        // The TCP_bytetovalue_int32 values are combined with ulong constants. For
                        // example, registers 3, 2 and 1 holding 0, 1 and 0 give 65536.
                        Total_Energy_Val.Text = ((con.TCP_bytetovalue_int32(con.recievedata, 3) * 65536ul * 65536ul)
                            + (con.TCP_bytetovalue_int32(con.recievedata, 2) * 65536ul)
                            + con.TCP_bytetovalue_int32(con.recievedata, 1)).ToString();
                        // With a factor above 1, the total is scaled by appending zeros to its
                        // digits instead of multiplying. The loop divides x by 10 each time, so a
                        // factor of 100 appends two zeros and raw 1234 becomes 123400Wh. A total
                        // whose text is 0 goes to the multiplying branch instead.
                        if (energy_fac > 1 && String.Compare(Total_Energy_Val.Text, "0") != 0)
                        {
                            for (double x = energy_fac; x > 1; x /= 10)
                            {
                                Total_Energy_Val.Text = Total_Energy_Val.Text + "0";
                            }
                            Total_Energy_Val.Text = Total_Energy_Val.Text + "Wh";
                        }
                        else
                        {
                            // For factors of 1 or below, or a zero total, the combined value is
                            // multiplied by energy_fac.
                            Total_Energy_Val.Text = ((con.TCP_bytetovalue_int32(con.recievedata, 3) * 65536ul * 65536ul)
                                + (con.TCP_bytetovalue_int32(con.recievedata, 2) * 65536ul)
                                + con.TCP_bytetovalue_int32(con.recievedata, 1)) * energy_fac + "Wh";
                        }
                    }
                    // Called after the energy labels on every pass that reaches this point.
                    Check_Maximum_Power();

                    /******** 幾股 ********/
                    con.RecieveAndCheckd(id, 3, 10103, 1);
                    // Same register as MPPT_group above; it decides how many DC values follow.
                    input_num = con.TCP_bytetovalue(con.recievedata, 1);
                    /******** 幾輸出 ********/
                    con.RecieveAndCheckd(id, 3, 10104, 1);
                    output_num = con.TCP_bytetovalue(con.recievedata, 1);
                    /********  直流電壓 ********/
                    if (input_num == 0 || Connection_Type == 10)
                    {
                        InputVoltage_Val.Text = "--- V";
                    }
                    else
                    {
                        InputVoltage_Val.Text = string.Empty;
                        re = "";
                        /******** MPTT1 ********/
                        con.RecieveAndCheckd(id, 3, 10162, 1);
                        // An input_num of 1 or 2 shows two values, 3 or 4 shows four, and 5 or
                        // more shows six. The request for the first value is made before this
                        // test.
                        if (input_num >= 1)
                        {
                            re = re + (con.TCP_bytetovalue(con.recievedata, 1) * voltage_fac) + " / ";
                            con.RecieveAndCheckd(id, 3, 10165, 1);
                            re = re + con.TCP_bytetovalue(con.recievedata, 1) * voltage_fac;
                            // Requested ahead of use: the value read here is the first one
                            // formatted in the input_num >= 3 block. No request may be placed
                            // between this line and that block.
                            con.RecieveAndCheckd(id, 3, 10168, 1);
                        }
                        /******** MTT2 ********/
                        if (input_num >= 3)
                        {
                            // Formats the register requested at the end of the previous block,
                            // then chains the next request the same way.
                            re = re + " / " + (con.TCP_bytetovalue(con.recievedata, 1) * voltage_fac) + " / ";
                            con.RecieveAndCheckd(id, 3, 10171, 1);
                            re = re + con.TCP_bytetovalue(con.recievedata, 1) * voltage_fac;
                            con.RecieveAndCheckd(id, 3, 10174, 1);
                        }
                        /******** MTT3 ********/
                        if (input_num >= 5)
                        {
                            re = re + " / " + (con.TCP_bytetovalue(con.recievedata, 1) * voltage_fac) + " / ";
                            con.RecieveAndCheckd(id, 3, 10177, 1);
                            re = re + con.TCP_bytetovalue(con.recievedata, 1) * voltage_fac;
                        }
                        // For example, with input_num 2, raw 3500 and 3480 at factor 0.1 show "350
                        // / 348 V".
                        InputVoltage_Val.Text = re + " V";
                    }
                    /********  直流電流 ********/
                    if (input_num == 0 || Connection_Type == 10)
                    {
                        InputCurrent_Val.Text = "--- A";
                    }
                    else
                    {
                        /******** Idc_1 ********/
                        InputCurrent_Val.Text = string.Empty;
                        re = "";
                        // Same read-ahead chain as the voltages, over current registers 10163 to
                        // 10178 in steps of three, scaled by Idc_fac.
                        con.RecieveAndCheckd(id, 3, 10163, 1);
                        if (input_num >= 1)
                        {
                            re = re + (con.TCP_bytetovalue(con.recievedata, 1) * Idc_fac) + " / ";
                            con.RecieveAndCheckd(id, 3, 10166, 1);
                            re = re + con.TCP_bytetovalue(con.recievedata, 1) * Idc_fac;
                            con.RecieveAndCheckd(id, 3, 10169, 1);
                        }
                        /******** Idc_2 ********/
                        if (input_num >= 3)
                        {
                            re = re + " / " + (con.TCP_bytetovalue(con.recievedata, 1) * Idc_fac) + " / ";
                            con.RecieveAndCheckd(id, 3, 10172, 1);
                            re = re + con.TCP_bytetovalue(con.recievedata, 1) * Idc_fac;
                            con.RecieveAndCheckd(id, 3, 10175, 1);
                        }
                        /******** Idc_3 ********/
                        if (input_num >= 5)
                        {
                            re = re + " / " + (con.TCP_bytetovalue(con.recievedata, 1) * Idc_fac) + " / ";
                            con.RecieveAndCheckd(id, 3, 10178, 1);
                            re = re + con.TCP_bytetovalue(con.recievedata, 1) * Idc_fac;
                        }
                        InputCurrent_Val.Text = re + " A";
                    }
                    /********    直流功率 ********/
                    if (input_num == 0 || Connection_Type == 10)
                    {
                        InputPower_Val.Text = "--- W";
                    }
                    else
                    {
                        InputPower_Val.Text = string.Empty;
                        re = "";
                        // Power registers 10164 to 10179 follow the same chain, scaled by
                        // power_fac. Voltage, current and power for each input sit in three
                        // consecutive registers.
                        con.RecieveAndCheckd(id, 3, 10164, 1);
                        if (input_num >= 1)
                        {
                            re = re + (con.TCP_bytetovalue(con.recievedata, 1) * power_fac) + " / ";
                            con.RecieveAndCheckd(id, 3, 10167, 1);
                            re = re + con.TCP_bytetovalue(con.recievedata, 1) * power_fac;
                            con.RecieveAndCheckd(id, 3, 10170, 1);
                        }
                        /******** Pdc_2 ********/
                        if (input_num >= 3)
                        {
                            re = re + " / " + (con.TCP_bytetovalue(con.recievedata, 1) * power_fac) + " / ";
                            con.RecieveAndCheckd(id, 3, 10173, 1);
                            re = re + con.TCP_bytetovalue(con.recievedata, 1) * power_fac;
                            con.RecieveAndCheckd(id, 3, 10176, 1);
                        }
                        /******** Pdc_3 ********/
                        if (input_num >= 5)
                        {
                            re = re + " / " + (con.TCP_bytetovalue(con.recievedata, 1) * power_fac) + " / ";
                            con.RecieveAndCheckd(id, 3, 10179, 1);
                            re = re + con.TCP_bytetovalue(con.recievedata, 1) * power_fac;
                        }
                        InputPower_Val.Text = re + " W";
                    }

                    // OutputVoltage
                    if (output_num == 0 || Connection_Type == 10)
                    {
                        OutputVoltage_Val.Text = "--- V";
                    }
                    else
                    {
                        OutputVoltage_Val.Text = string.Empty;
                        re = "";
                        // Outputs use one request per value, with no read-ahead. Each output
                        // occupies four registers starting at 10149, with voltage, current and
                        // power first, for up to three outputs.
                        if (output_num >= 1)
                        {
                            con.RecieveAndCheckd(id, 3, 10149, 1);
                            // For example, output_num 1 with raw 2300 at factor 0.1 shows "230 V".
                            re = re + (con.TCP_bytetovalue(con.recievedata, 1) * voltage_fac);
                        }
                        if (output_num >= 2)
                        {
                            con.RecieveAndCheckd(id, 3, 10153, 1);
                            re = re + " / " + (con.TCP_bytetovalue(con.recievedata, 1) * voltage_fac);
                        }
                        if (output_num >= 3)
                        {
                            con.RecieveAndCheckd(id, 3, 10157, 1);
                            re = re + " / " + (con.TCP_bytetovalue(con.recievedata, 1) * voltage_fac) ;
                        }
                        OutputVoltage_Val.Text = re + " V";
                    }
                    // OutputCurrent             逆變電流
                    if (output_num == 0 || Connection_Type == 10)
                    {
                        OutputCurrent_Val.Text = "--- A";
                    }
                    else
                    {
                        OutputCurrent_Val.Text = string.Empty;
                        re = "";
                        if (output_num >= 1)
                        {
                            con.RecieveAndCheckd(id, 3, 10150, 1);
                            // Scaled by Iac_fac, the only use of that factor in this method.
                            re = re + (con.TCP_bytetovalue(con.recievedata, 1) * Iac_fac);
                        }
                        if (output_num >= 2)
                        {
                            con.RecieveAndCheckd(id, 3, 10154, 1);
                            re = re + " / " + (con.TCP_bytetovalue(con.recievedata, 1) * Iac_fac);
                        }
                        if (output_num >= 3)
                        {
                            con.RecieveAndCheckd(id, 3, 10158, 1);
                            re = re + " / " + (con.TCP_bytetovalue(con.recievedata, 1) * Iac_fac);
                        }
                        OutputCurrent_Val.Text = re + " A";

                    }
                    // OutputPower
                    if (output_num == 0 || Connection_Type == 10)
                    {
                        OutputPower_Val.Text = "--- W" ;
                    }
                    else
                    {
                        OutputPower_Val.Text =string.Empty;
                        re = "";
                        if (output_num >= 1)
                        {
                            con.RecieveAndCheckd(id, 3, 10151, 1);
                            // Output powers use power_fac, the same factor as the DC input powers.
                            re = re + (con.TCP_bytetovalue(con.recievedata, 1) * power_fac);
                        }
                        if (output_num >= 2)
                        {
                            con.RecieveAndCheckd(id, 3, 10155, 1);
                            re = re + " / " + (con.TCP_bytetovalue(con.recievedata, 1) * power_fac);
                        }
                        if (output_num >= 3)
                        {
                            con.RecieveAndCheckd(id, 3, 10159, 1);
                            re = re + " / " + (con.TCP_bytetovalue(con.recievedata, 1) * power_fac);
                        }
                        OutputPower_Val.Text = re + " W";
                    }
                }
                else//no connector connected
                {
                    // Every value label is reset, including RED_Val, ARC_Val, CS_Val, Warning_Val
                    // and MPPT_Val1 to MPPT_Val6.
                    Model_Name_Val.Text = "---";
                    Serial_Number_Val.Text = "---";
                    Status_Val.Text = "---";
                    Today_Energy_Val.Text = "---";
                    Total_Energy_Val.Text = "---";
                    Max_Power_Val.Text = "---";
                    InputVoltage_Val.Text = "---";
                    InputCurrent_Val.Text = "---";
                    InputPower_Val.Text = "---";
                    OutputVoltage_Val.Text = "---";
                    OutputCurrent_Val.Text = "---";
                    OutputPower_Val.Text = "---";
                    MaximumDCVoltage_Val.Text = "---";
                    MaximumACVoltage_Val.Text = "---";
                    MinMaximumTemperature_Val.Text = "---";
                    MPPT_Val1.Text = "---";
                    MPPT_Val2.Text = "---";
                    Over_Voltage_AC_Val.Text = "---";
                    Under_Voltage_AC_Val.Text = "---";
                    Over_Voltage_DC_Val.Text = "---";
                    Over_Temperature_Val.Text = "---";
                    COMM_Val.Text = "--.--";
                    DSP_Val.Text = "--.--";
                    RED_Val.Text = "--.--";
                    ARC_Val.Text = "--.--";
                    CS_Val.Text = "--.--";
                    Warning_Val.Text = "---";
                    MPPT_Val3.Text = "---";
                    MPPT_Val4.Text = "---";
                    MPPT_Val5.Text = "---";
                    MPPT_Val6.Text = "---";
                }
            }
            catch (Exception)
            {
                // Any exception stops the pass here. Unsubscribing removes any handler this page
                // holds for DC1_InverterInfo_Refresh from DC1_MainPage, so later refresh messages
                // no longer reach it, and the labels keep whatever the pass had written.
                MessagingCenter.Unsubscribe<DC1_MainPage, string>(this, "DC1_InverterInfo_Refresh");
            }
        }
    }
}
