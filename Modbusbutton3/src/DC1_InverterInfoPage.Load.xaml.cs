/*
 * Fills an inverter-information page by reading registers from a data collector over Modbus and
 * writing the decoded values into labels. Getdata first builds the inverter ID picker from the
 * RS485 and Wi-Fi lists that getWIFISSID_RS485 and getWIFISSID return. It then reads
 * collector-wide values (start date, firmware, totals, serial number, link type) from unit 1, and
 * per-inverter values from the unit held in the id field. All register reads go through one Modbus
 * object, and each reply is decoded from con.recievedata before the next request. Scale factors
 * are read into members before any value that uses them. After a full pass the page subscribes to
 * a refresh message from DC1_MainPage.
 */
using System;
using Xamarin.Forms;
using Plugin.Settings;



namespace Modbusbutton3
{
	public partial class DC1_InverterInfoPage : ContentPage
    {
		/// <summary>
		/// Scale for raw voltage registers. Getdata replaces the 0.1 default with register 10109
		/// times 0.1, so raw 1 gives 0.1 per count.
		/// </summary>
		double voltage_fac = 0.1;
		/// <summary>
		/// Multiplier for energy registers, replaced by the raw value of register 10113. When it is
		/// above 1, the lifetime total is scaled by appending zeros instead of multiplying.
		/// </summary>
		double energy_fac = 0.1;

        /// <summary>
        /// Order matters. The picker must be filled and sorted before id is chosen, and the scale
        /// factors must be read before the MPPT, voltage, current, power and energy values that use
        /// them.
        /// </summary>
        async void Getdata()
        {
            // The method is async void, so the whole body sits in this try. Any exception ends the
            // reads at that point, leaves the labels as far as they were filled, and removes the
            // refresh subscription.
            try
            {

                // One connection object serves every register read below. Each RecieveAndCheckd
                // call refills recievedata, so each reply is decoded before the next call.
                Modbus con = new Modbus();
                // Stored in a member and compared against ConnectionType.Modbus throughout. For a
                // Modbus link, most inverter detail fields are shown as "---".
                Connection_Type = Get_Connection_Type();


                // Picker items and connectornot are cleared together and filled in step, so index
                // k of one belongs to index k of the other. The sort below relies on this.
                ID_Picker.Items.Clear();
                connectornot.Clear();

                // The RS485 result carries parallel lists (id, check_con, con_status), which are
                // read by the same index.
                rs485_data = await getWIFISSID_RS485("all_info_rs485", Global.DC1_IP);
                for (var i = 0; i < rs485_data.id.Count; i++)
                {
                    // Only entries with a nonzero check_con are offered in the picker. Their
                    // con_status goes into connectornot at the matching position.
                    if (rs485_data.check_con[i] != 0)
                    {
                        ID_Picker.Items.Add(rs485_data.id[i].ToString());
                        connectornot.Add(rs485_data.con_status[i]);
                    }
                }

                // Wi-Fi entries are appended after the RS485 ones. The final order comes from the
                // numeric sort further down.
                wifi_data = await getWIFISSID("all_info_wifi", Global.DC1_IP);
                for (var i = 0; i < wifi_data.id.Count; i++)
                {
                    if (wifi_data.check_con[i] != 0)
                    {
                        ID_Picker.Items.Add(wifi_data.id[i].ToString());
                        connectornot.Add(wifi_data.con_status[i]);
                    }
                }
                // Zero means unread. The start date is shown only if all three parts come back
                // nonzero.
                var Year = 0;
                var Month = 0;
                var Day = 0;
                string SerialNumber;

                string buffer;
                string MODEL;
                char c;

                short MaxTemp, MinTemp;
                double MaxAC_Vol, MaxDC_Vol;
                string MPPT_Name;
                double[] MPPT1_1;
                int MPPT_group_sum, MPPT_group, MPPT_num, index;
                UInt32 Over_Voltage_AC_time, Under_Voltage_AC_time, Over_Voltage_DC_time, Over_Temperature_Val_time;
                DateTime dateTime;
                int input_num, output_num;


                //======================Read DC Starting Date===================================
                con.RecieveAndCheckd(1, 3, 137, 1);
                // Function 3 is Read Holding Registers. The arguments are unit ID, function, start
                // address and register count. The collector's own registers are read from unit 1.
                Year = con.TCP_bytetovalue(con.recievedata, 1);
                con.RecieveAndCheckd(1, 3, 138, 1);
                Month = con.TCP_bytetovalue(con.recievedata, 1);
                con.RecieveAndCheckd(1, 3, 139, 1);
                Day = con.TCP_bytetovalue(con.recievedata, 1);
                //======================Read DC Starting Date===================================



                //=========================Read DC FW Version==================================
                con.RecieveAndCheckd(1, 3, 130, 1);
                // Offset 9 is where register data begins in a Modbus TCP read reply (7-byte
                // header, function code, byte count). The register's two bytes print as
                // zero-padded pairs, so bytes 1 and 5 give "01.05".
                buffer = con.recievedata[9].ToString("00") + "." + con.recievedata[10].ToString("00");
                DC1_FW_Version.Text = buffer;
                //=========================Read DC FW Version==================================


                //=========================Read DC SN Version==================================
                con.RecieveAndCheckd(id, 3, 10135, 12);
                // Twelve registers give 24 bytes. The text stops at the first zero byte or after
                // 24 characters, and ASCII.Chr turns each byte into a char. This read uses
                // whatever id holds at this point, because id is set from the picker only further
                // down.
                SerialNumber = "";
                for (int i = 0; i < 24; i++)
                {
                    if (con.recievedata[i + 9] == 0)
                        break;
                    c = ASCII.Chr(con.recievedata[i + 9]);
                    SerialNumber += c;
                }


                // For a Modbus link the read still takes place, but its result is not shown.
                if (Connection_Type == (int)ConnectionType.Modbus)
                    Serial_Number_Val.Text = "---";
                else
                    Serial_Number_Val.Text = SerialNumber;
                //=========================Read DC SN Version==================================



                //=========================Read Wifi FW Version==================================
                con.RecieveAndCheckd(1, 3, 533, 2);
                if (con.recievedata[9] == 0 && con.recievedata[10] == 0 &&
                    con.recievedata[11] == 0 && con.recievedata[12] == 0)
                {
                    DC1_WiFi_FW_label.IsVisible = false;
                    DC1_WiFi_FW_Version.IsVisible = false;
                }

                else
                {
                    DC1_WiFi_FW_label.IsVisible = true;
                    DC1_WiFi_FW_Version.IsVisible = true;
                    buffer = con.recievedata[9].ToString() + "." + con.recievedata[10].ToString() +
                        "." + con.recievedata[11].ToString() + "." + con.recievedata[12].ToString();
                    DC1_WiFi_FW_Version.Text = buffer;
                }

                //=========================Read Wifi FW Version==================================
                if (Year != 0 && Month != 0 && Day != 0)
                {
                    Label_DC1_Starting_Date.IsVisible = true;
                    Label_DC1_Starting_Date_Val.IsVisible = true;
                    // Parts print unpadded, year first, separated by " / ".
                    Label_DC1_Starting_Date_Val.Text = Year.ToString() + " / " + Month.ToString() + " / " + Day.ToString();
                }
                else
                {
                    Label_DC1_Starting_Date.IsVisible = false;
                    Label_DC1_Starting_Date_Val.IsVisible = false;
                }
                //MainOnID Combo Box
                if (ID_Picker.Items.Count == 0)
                {
                    // With no inverter to choose, the user gets a message, the picker is disabled,
                    // and no per-inverter register is read.
                    await DisplayAlert("", Lang_Display[1], "ok");

                    ID_Picker.IsEnabled = false;
                    return;
                }
                else
                {
                    String min;
                    int min_conn;
                    // Bubble sort by numeric ID that swaps the connectornot entries alongside, so
                    // each status stays with its ID. Count−1 passes suffice. For example,
                    // "5","2","9" becomes "2","5","9".
                    for (var i = 1; i < ID_Picker.Items.Count; i++)
                    {
                        for (var j = 1; j < ID_Picker.Items.Count; j++)
                        {
                            // Items come from numeric IDs via ToString. A non-numeric item would
                            // throw and end in the catch.
                            if (int.Parse(ID_Picker.Items[j]) < int.Parse(ID_Picker.Items[j - 1]))
                            {
                                min = ID_Picker.Items[j];
                                min_conn = connectornot[j];

                                ID_Picker.Items[j] = ID_Picker.Items[j - 1];
                                connectornot[j] = connectornot[j - 1];

                                ID_Picker.Items[j - 1] = min;
                                connectornot[j - 1] = min_conn;
                            }
                        }
                    }

                    // The smallest ID is selected and becomes the unit that all per-inverter reads
                    // below address. Convert.ToByte throws for an ID above 255, which ends in the
                    // catch.
                    ID_Picker.SelectedIndex = 0;
                    id = Convert.ToByte(ID_Picker.SelectedItem);
                }
                con.RecieveAndCheckd(id, 3, 10109, 1);
                // Register 10109 counts tenths: raw 1 gives 0.1 and raw 10 gives 1.0.
                voltage_fac = con.TCP_bytetovalue(con.recievedata, 1) * 0.1;
                con.RecieveAndCheckd(id, 3, 10110, 1);
                // Current factors count hundredths, so raw 1 gives 0.01. Idc_fac scales input and
                // MPPT currents, and Iac_fac scales output currents.
                Idc_fac = con.TCP_bytetovalue(con.recievedata, 1) * 0.01;
                con.RecieveAndCheckd(id, 3, 10111, 1);
                Iac_fac = con.TCP_bytetovalue(con.recievedata, 1) * 0.01;
                con.RecieveAndCheckd(id, 3, 10112, 1);
                // The power and energy factors are the raw register values, with no divisor.
                power_fac = con.TCP_bytetovalue(con.recievedata, 1);
                con.RecieveAndCheckd(id, 3, 10113, 1);
                energy_fac = con.TCP_bytetovalue(con.recievedata, 1);
				
                string check = "\n voltage_fac:" + voltage_fac.ToString() +
					",\nIdc_fac:" + Idc_fac.ToString() +
					",\nIac_fac:" + Iac_fac.ToString() +
					",\npower_fac:" + power_fac.ToString() +
					",\nenergy_fac:" + energy_fac.ToString();


                //==============================All Inverter Sum========================================
                if (Connection_Type == (int)ConnectionType.Modbus)
                {
                    AllInv_Total_Energy_Val.Text = "---";
                    AllInv_Today_Energy_Val.Text = "---";
                    AllInv_Total_Power_Val.Text = "---";
                    AllInv_Total_VA_Val.Text = "---";
                }
                else
                {
                    // Only the first RS485 entry with a nonzero con_status triggers the read. The
                    // totals come from unit 1, not from that entry's ID. If none is connected, the
                    // else-if on the last entry writes "---". An empty list leaves the labels
                    // unchanged.
                    for (var i = 0; i < rs485_data.id.Count; i++)
                    {
                        if (rs485_data.con_status[i] != 0)
                        {
                            //Total_dcEnergyGen01
                            con.RecieveAndCheckd(1, 3, 200, 2);
                            // The second register is the high word: value = high × 65536 + low,
                            // then × 0.1. For example, high 1 and low 100 give 65636 × 0.1 =
                            // 6563.6 kWh.
                            AllInv_Total_Energy_Val.Text = ((
                                con.TCP_bytetovalue(con.recievedata, 2) * 65536 +
                                con.TCP_bytetovalue(con.recievedata, 1)) * 0.1).ToString() + " kWh";

                            //Total_dcEnergyGen02
                            con.RecieveAndCheckd(1, 3, 202, 2);
                            AllInv_Today_Energy_Val.Text = ((
                                con.TCP_bytetovalue(con.recievedata, 2) * 65536 +
                                con.TCP_bytetovalue(con.recievedata, 1)) * 0.1).ToString() + " kWh";

                            //predOutputPower02
                            con.RecieveAndCheckd(1, 3, 204, 2);
                            AllInv_Total_Power_Val.Text = ((
                                con.TCP_bytetovalue(con.recievedata, 2) * 65536 +
                                con.TCP_bytetovalue(con.recievedata, 1)) * 0.1).ToString() + " kW";

                            //R_OutputVA
                            con.RecieveAndCheckd(1, 3, 206, 2);
                            AllInv_Total_VA_Val.Text = ((
                                con.TCP_bytetovalue(con.recievedata, 2) * 65536 +
                                con.TCP_bytetovalue(con.recievedata, 1)) * 0.1).ToString() + " kVA";
                            // Stops after the first connected entry, so this loop reads the totals
                            // at most once.
                            break;
                        }
                        else if (i == rs485_data.id.Count - 1 && rs485_data.con_status[i] == 0)
                        {
                            AllInv_Total_Energy_Val.Text = "---";
                            AllInv_Today_Energy_Val.Text = "---";
                            AllInv_Total_Power_Val.Text = "---";
                            AllInv_Total_VA_Val.Text = "---";
                        }
                    }

                    // The Wi-Fi pass reads the same unit-1 registers for the first entry whose
                    // con_status is not 5, overwriting what the RS485 pass wrote.
                    for (var i = 0; i < wifi_data.id.Count; i++)
                    {
                        if (wifi_data.con_status[i] != 5)
                        {
                            //Total_dcEnergyGen01
                            con.RecieveAndCheckd(1, 3, 200, 2);
                            AllInv_Total_Energy_Val.Text = ((
                                con.TCP_bytetovalue(con.recievedata, 2) * 65536 +
                                con.TCP_bytetovalue(con.recievedata, 1)) * 0.1).ToString() + " kWh";

                            //Total_dcEnergyGen02
                            con.RecieveAndCheckd(1, 3, 202, 2);
                            AllInv_Today_Energy_Val.Text = ((
                                con.TCP_bytetovalue(con.recievedata, 2) * 65536 +
                                con.TCP_bytetovalue(con.recievedata, 1)) * 0.1).ToString() + " kWh";

                            //predOutputPower02
                            con.RecieveAndCheckd(1, 3, 204, 2);
                            AllInv_Total_Power_Val.Text = ((
                                con.TCP_bytetovalue(con.recievedata, 2) * 65536 +
                                con.TCP_bytetovalue(con.recievedata, 1)) * 0.1).ToString() + " kW";

                            //R_OutputVA
                            con.RecieveAndCheckd(1, 3, 206, 2);
                            AllInv_Total_VA_Val.Text = ((
                                con.TCP_bytetovalue(con.recievedata, 2) * 65536 +
                                con.TCP_bytetovalue(con.recievedata, 1)) * 0.1).ToString() + " kVA";
                            break;
                        }
                        else if (i == wifi_data.id.Count - 1 && wifi_data.con_status[i] == 0)
                        {
                            AllInv_Total_Energy_Val.Text = "---";
                            AllInv_Today_Energy_Val.Text = "---";
                            AllInv_Total_Power_Val.Text = "---";
                            AllInv_Total_VA_Val.Text = "---";
                        }
                    }
                }
                //==============================All Inverter Sum========================================

                //=========================Read DC Model Version==================================

                con.RecieveAndCheckd(id, 3, 11000, 8);
                // Eight registers give up to 16 characters, ending early at a zero byte.
                MODEL = "";
                for (int i = 0; i < 16; i++)
                {
                    if (con.recievedata[i + 9] == 0)
                        break;
                    c = ASCII.Chr(con.recievedata[i + 9]);
                    MODEL += c;
                }
                if (Connection_Type == (int)ConnectionType.Modbus)
                    Model_Name_Val.Text = "---";
                else
                    Model_Name_Val.Text = MODEL;
                //=========================Read DC Model Version==================================


                //=========================Read DC MM Temperature==================================

                con.RecieveAndCheckd(id, 3, 10190, 1);
                // Casting to Int16 makes raw values from 32768 up negative, so raw 65531 becomes
                // −5. The text is shown as "min/max℃".
                MaxTemp = (Int16)con.TCP_bytetovalue(con.recievedata, 1);
                con.RecieveAndCheckd(id, 3, 10191, 1);
                MinTemp = (Int16)con.TCP_bytetovalue(con.recievedata, 1);
                if (Connection_Type == (int)ConnectionType.Modbus)
                    MinMaximumTemperature_Val.Text = "---";
                else
                    MinMaximumTemperature_Val.Text = MinTemp.ToString() + "/" + MaxTemp.ToString() + "℃";

                //=========================Read DC MM Temperature==================================


                //=========================Read DC Maximum Voltage==================================
                con.RecieveAndCheckd(id, 3, 11010, 1);
                // Largest of three AC registers, compared as raw values and scaled once at the
                // end. For example, raws 2300, 2310 and 2295 with voltage_fac 0.1 give 231.
                MaxAC_Vol = con.TCP_bytetovalue(con.recievedata, 1);
                con.RecieveAndCheckd(id, 3, 11018, 1);
                if (con.TCP_bytetovalue(con.recievedata, 1) > MaxAC_Vol)
                    MaxAC_Vol = con.TCP_bytetovalue(con.recievedata, 1);
                con.RecieveAndCheckd(id, 3, 11014, 1);
                if (con.TCP_bytetovalue(con.recievedata, 1) > MaxAC_Vol)
                    MaxAC_Vol = con.TCP_bytetovalue(con.recievedata, 1);
                MaxAC_Vol = MaxAC_Vol * voltage_fac;
                if (Connection_Type == (int)ConnectionType.Modbus)
                    MaximumACVoltage_Val.Text = "---";
                else
                    MaximumACVoltage_Val.Text = MaxAC_Vol.ToString();


                con.RecieveAndCheckd(id, 3, 11022, 1);
                // Same maximum rule over six DC registers spaced three apart, from 11022 to 11037,
                // scaled once by voltage_fac after the comparisons.
                MaxDC_Vol = con.TCP_bytetovalue(con.recievedata, 1);
                con.RecieveAndCheckd(id, 3, 11025, 1);
                if (con.TCP_bytetovalue(con.recievedata, 1) > MaxDC_Vol)
                    MaxDC_Vol = con.TCP_bytetovalue(con.recievedata, 1);
                con.RecieveAndCheckd(id, 3, 11028, 1);
                if (con.TCP_bytetovalue(con.recievedata, 1) > MaxDC_Vol)
                    MaxDC_Vol = con.TCP_bytetovalue(con.recievedata, 1);
                con.RecieveAndCheckd(id, 3, 11031, 1);
                if (con.TCP_bytetovalue(con.recievedata, 1) > MaxDC_Vol)
                    MaxDC_Vol = con.TCP_bytetovalue(con.recievedata, 1);
                con.RecieveAndCheckd(id, 3, 11034, 1);
                if (con.TCP_bytetovalue(con.recievedata, 1) > MaxDC_Vol)
                    MaxDC_Vol = con.TCP_bytetovalue(con.recievedata, 1);
                con.RecieveAndCheckd(id, 3, 11037, 1);
                if (con.TCP_bytetovalue(con.recievedata, 1) > MaxDC_Vol)
                    MaxDC_Vol = con.TCP_bytetovalue(con.recievedata, 1);


                MaxDC_Vol = MaxDC_Vol * voltage_fac;
                if (Connection_Type == (int)ConnectionType.Modbus)
                    MaximumDCVoltage_Val.Text = "---";
                else
                    MaximumDCVoltage_Val.Text = MaxDC_Vol.ToString();
                //=========================Read DC Maximum Voltage==================================


                //=========================Read DC MPPT==================================
                MPPT_Name = "MPPT_Val";
                // The 64 slots match the 4 × 16 registers read from 10300. A group sum above 64
                // would index past the end and fall into the catch.
                MPPT1_1 = new double[4 * 16];
                con.RecieveAndCheckd(id, 3, 10108, 1);
                // Register 10108 holds how many MPPT current values are present in total. Zero
                // shows "---" in every MPPT label.
                MPPT_group_sum = con.TCP_bytetovalue(con.recievedata, 1);
                if ((MPPT_group_sum != 0) && (Connection_Type != (int)ConnectionType.Modbus))
                {
                    con.RecieveAndCheckd(id, 3, 10300, 4 * 16);
                    for (var i = 1; i <= MPPT_group_sum; i++)
                    {
                        // Each value is read as signed 16-bit, then scaled by the DC current
                        // factor: raw 250 with Idc_fac 0.01 gives 2.5.
                        MPPT1_1[i - 1] = (Int16)con.TCP_bytetovalue(con.recievedata, i) * Idc_fac;
                    }

                    con.RecieveAndCheckd(id, 3, 10103, 1);
                    // Register 10103 gives the group count, and integer division spreads the
                    // values evenly: a sum of 8 in 2 groups gives 4 per group. A group count of
                    // zero throws DivideByZeroException into the catch.
                    MPPT_group = con.TCP_bytetovalue(con.recievedata, 1);
                    index = 0;
                    MPPT_num = MPPT_group_sum / MPPT_group;
                    for (var j = 1; j <= MPPT_group; j++)
                    {
                        // Each group writes to the label named "MPPT_Val" plus its 1-based number,
                        // found by name under StackStart.
                        var tutorialsTextView = (Label)StackStart.FindByName(MPPT_Name + j.ToString());
                        tutorialsTextView.Text = string.Empty;
                        for (var i = 0; i < MPPT_num; i++)
                        {
                            // A line break goes before the 7th, 13th and later values, so each
                            // line holds six entries.
                            if (i >= 6 && (i) % 6 == 0)
                                tutorialsTextView.Text += "\n";
                            // Group j takes a contiguous slice: with 4 per group, group 2 shows
                            // slots 4 to 7.
                            index = (i) + (MPPT_num) * (j - 1);
                            tutorialsTextView.Text += "\t" + MPPT1_1[index].ToString() + "\t/";
                        }
                    }
                }
                else
                {
                    // Six fixed labels are blanked when there is no MPPT data or the link is
                    // Modbus.
                    MPPT_Val1.Text = "---";
                    MPPT_Val2.Text = "---";
                    MPPT_Val3.Text = "---";
                    MPPT_Val4.Text = "---";
                    MPPT_Val5.Text = "---";
                    MPPT_Val6.Text = "---";
                }

                //=========================Read DC MPPT==================================

                //=========================Read DC AC Error==================================

                con.RecieveAndCheckd(id, 3, 11053, 2);
                // Two registers, high word second, give unsigned seconds. These are added to
                // midnight of 1970-01-01 with no time-zone change, so 3661 gives 01:01:01 on that
                // first day.
                Over_Voltage_AC_time = (UInt32)con.TCP_bytetovalue(con.recievedata, 2) * (UInt32)65536 +
                    (UInt32)con.TCP_bytetovalue(con.recievedata, 1);
                dateTime = new DateTime(1970, 1, 1);

                dateTime = dateTime.Add(TimeSpan.FromSeconds(Over_Voltage_AC_time));
                Over_Voltage_AC_Val.Text = dateTime.ToString("yyyy/MM/dd HH:mm:ss");
                // The register after each timestamp is an occurrence count. Zero, or a Modbus
                // link, replaces the timestamp with "---". Otherwise the count is appended after
                // two spaces.
                con.RecieveAndCheckd(id, 3, 11055, 1);
                if (con.TCP_bytetovalue(con.recievedata, 1) == 0 || Connection_Type == (int)ConnectionType.Modbus)
                {
                    Over_Voltage_AC_Val.Text = "---";
                }
                else
                {
                    Over_Voltage_AC_Val.Text += "  " + con.TCP_bytetovalue(con.recievedata, 1).ToString();
                }

                // Same layout as above: timestamp in 11056–11057 and count in 11058.
                con.RecieveAndCheckd(id, 3, 11056, 2);
                Under_Voltage_AC_time = (UInt32)con.TCP_bytetovalue(con.recievedata, 2) * (UInt32)65536 +
                    (UInt32)con.TCP_bytetovalue(con.recievedata, 1);

                dateTime = new DateTime(1970, 1, 1);
                dateTime = dateTime.Add(TimeSpan.FromSeconds(Under_Voltage_AC_time));
                Under_Voltage_AC_Val.Text = dateTime.ToString("yyyy/MM/dd HH:mm:ss");
                con.RecieveAndCheckd(id, 3, 11058, 1);
                if (con.TCP_bytetovalue(con.recievedata, 1) == 0 || Connection_Type == (int)ConnectionType.Modbus)
                {
                    Under_Voltage_AC_Val.Text = "---";
                }
                else
                {
                    Under_Voltage_AC_Val.Text += "  " + con.TCP_bytetovalue(con.recievedata, 1).ToString();
                }

                // Same layout: timestamp in 11059–11060 and count in 11061.
                con.RecieveAndCheckd(id, 3, 11059, 2);
                Over_Voltage_DC_time = (UInt32)con.TCP_bytetovalue(con.recievedata, 2) * (UInt32)65536 +
                    (UInt32)con.TCP_bytetovalue(con.recievedata, 1);
                dateTime = new DateTime(1970, 1, 1);
                dateTime = dateTime.Add(TimeSpan.FromSeconds(Over_Voltage_DC_time));
                
                Over_Voltage_DC_Val.Text = dateTime.ToString("yyyy/MM/dd HH:mm:ss");
                con.RecieveAndCheckd(id, 3, 11061, 1);
                if ((con.TCP_bytetovalue(con.recievedata, 1) == 0) || (Connection_Type == (int)ConnectionType.Modbus))
                {
                    Over_Voltage_DC_Val.Text = "---";
                }
                else
                {
                    Over_Voltage_DC_Val.Text += "  " + con.TCP_bytetovalue(con.recievedata, 1).ToString();
                }

                //=========================Read DC AC Error==================================


                //=========================Read DC Error==================================
                con.RecieveAndCheckd(id, 3, 11050, 2);
                // Over-temperature uses the same layout: timestamp in 11050–11051 and count in
                // 11052.
                Over_Temperature_Val_time = (UInt32)con.TCP_bytetovalue(con.recievedata, 2) * (UInt32)65536 +
                    (UInt32)con.TCP_bytetovalue(con.recievedata, 1);
                dateTime = new DateTime(1970, 1, 1);
                dateTime = dateTime.Add(TimeSpan.FromSeconds(Over_Temperature_Val_time));
                
                Over_Temperature_Val.Text = dateTime.ToString("yyyy/MM/dd HH:mm:ss");
                con.RecieveAndCheckd(id, 3, 11052, 1);
                if (con.TCP_bytetovalue(con.recievedata, 1) == 0 || Connection_Type == (int)ConnectionType.Modbus)
                {
                    Over_Temperature_Val.Text = "---";
                }
                else
                {
                    Over_Temperature_Val.Text += "  " + con.TCP_bytetovalue(con.recievedata, 1).ToString();
                }

                //=========================Read DC Error==================================


                //=========================Read DC Alarm==================================
                if (Connection_Type == (int)ConnectionType.Modbus)
                {
                    // A Modbus link shows "---" for all five version fields, and none of their
                    // registers is read.
                    COMM_Val.Text = "---";
                    DSP_Val.Text = "---";
                    RED_Val.Text = "---";
                    ARC_Val.Text = "---";
                    CS_Val.Text = "---";
                }
                else
                {
                    //DC_COMM
                    con.RecieveAndCheckd(id, 3, 10123, 1);
                    buffer = "";
                    // Each version register prints as high.low with at least two digits per byte,
                    // so bytes 2 and 10 give "02.10". "255.255" (both bytes 255) and "00.00" mean
                    // no version and show "--.--".
                    buffer = (con.recievedata[9].ToString("00") + "." + con.recievedata[10].ToString("00"));
                    if (string.Compare(buffer, "255.255") != 0 && string.Compare(buffer, "00.00") != 0)
                        COMM_Val.Text = buffer;
                    else
                        COMM_Val.Text = "--.--";
                    //DC_DSP
                    con.RecieveAndCheckd(id, 3, 10124, 1);
                    buffer = "";
                    buffer = (con.recievedata[9].ToString("00") + "." + con.recievedata[10].ToString("00"));
                    if (string.Compare(buffer, "255.255") != 0 && string.Compare(buffer, "00.00") != 0)
                        DSP_Val.Text = buffer;
                    else
                        DSP_Val.Text = "--.--";
                    //DC_ARM
                    con.RecieveAndCheckd(id, 3, 10125, 1);
                    buffer = "";
                    buffer = (con.recievedata[9].ToString("00") + "." + con.recievedata[10].ToString("00"));
                    if (string.Compare(buffer, "255.255") != 0 && string.Compare(buffer, "00.00") != 0)
                        RED_Val.Text = buffer;
                    else
                        RED_Val.Text = "--.--";
                    //DC_ARC
                    con.RecieveAndCheckd(id, 3, 10126, 1);
                    buffer = "";
                    buffer = (con.recievedata[9].ToString("00") + "." + con.recievedata[10].ToString("00"));
                    if (string.Compare(buffer, "255.255") != 0 && string.Compare(buffer, "00.00") != 0)
                        ARC_Val.Text = buffer;
                    else
                        ARC_Val.Text = "--.--";
                    //DC_CS
                    con.RecieveAndCheckd(id, 3, 10127, 1);
                    buffer = "";
                    buffer = (con.recievedata[9].ToString("00") + "." + con.recievedata[10].ToString("00"));
                    if (string.Compare(buffer, "255.255") != 0 && string.Compare(buffer, "00.00") != 0)
                        CS_Val.Text = buffer;
                    else
                        CS_Val.Text = "--.--";
                }
                //=========================Read DC Alarm==================================


                //=========================Read DC Temperature==================================

                con.RecieveAndCheckd(id, 3, 10194, 1);

                string InverterState;
                
				// Byte 10 is the low byte of register 10194. The state text is awaited before the
				// zero check, so it is fetched even when "---" ends up shown.
				InverterState = await Inverter_State_MSG(con.recievedata[10]);

                if (con.TCP_bytetovalue(con.recievedata, 1) == 0 || Connection_Type == (int)ConnectionType.Modbus)
                    Status_Val.Text = "---";
                else
                    Status_Val.Text = InverterState;

                // Warning bitmask over two registers, as in GetData: bits 0, 1, 6, 10 and 14 of the
                // first and bits 0 and 1 of the second each add a code with a trailing comma. Both registers
                // zero shows "---". If only other bits are set, the text stays empty.
                con.RecieveAndCheckd(id, 3, 10273, 2);
                Warning_Val.Text = "";
                if ((con.TCP_bytetovalue(con.recievedata, 1) & 0x0001) == 0x0001)
                    Warning_Val.Text += "W01, ";
                if ((con.TCP_bytetovalue(con.recievedata, 1) & 0x0002) == 0x0002)
                    Warning_Val.Text += "W02, ";
                if ((con.TCP_bytetovalue(con.recievedata, 1) & 0x0040) == 0x0040)
                    Warning_Val.Text += "W07, ";
                if ((con.TCP_bytetovalue(con.recievedata, 1) & 0x0400) == 0x0400)
                    Warning_Val.Text += "W11, ";
                if ((con.TCP_bytetovalue(con.recievedata, 1) & 0x4000) == 0x4000)
                    Warning_Val.Text += "W15, ";
                if ((con.TCP_bytetovalue(con.recievedata, 2) & 0x0001) == 0x0001)
                    Warning_Val.Text += "W17, ";
                if ((con.TCP_bytetovalue(con.recievedata, 2) & 0x0002) == 0x0002)
                    Warning_Val.Text += "W18, ";
                if ((con.TCP_bytetovalue(con.recievedata, 1) == 0) &&
                    (con.TCP_bytetovalue(con.recievedata, 2) == 0))
                    Warning_Val.Text = "---";

                // Today's energy is high × 65536 + low, times energy_fac, in Wh: high 0, low 1234
                // and factor 1 give "1234 Wh". The "---" case is decided from the first register
                // alone.
                con.RecieveAndCheckd(id, 3, 10192, 2);
                if (con.TCP_bytetovalue(con.recievedata, 1) == 0 || Connection_Type == (int)ConnectionType.Modbus)
                    Today_Energy_Val.Text = "---";
                else
                    Today_Energy_Val.Text = ((con.TCP_bytetovalue(con.recievedata, 2) * 65536 +
                        con.TCP_bytetovalue(con.recievedata, 1)) * energy_fac).ToString() + " Wh";

                // Three registers form one count: r3 × 65536 × 65536 + r2 × 65536 + r1, kept in
                // unsigned 64-bit arithmetic through the ul literals. Only the first register is
                // tested for zero.
                con.RecieveAndCheckd(id, 3, 10196, 3);
                if (con.TCP_bytetovalue(con.recievedata, 1) == 0 || Connection_Type == (int)ConnectionType.Modbus)
                {
                    Total_Energy_Val.Text = "---";
                }

                else
                {
                    Total_Energy_Val.Text = ((
                        con.TCP_bytetovalue_int32(con.recievedata, 3) * 65536ul * 65536ul +
                        con.TCP_bytetovalue_int32(con.recievedata, 2) * 65536ul +
                        con.TCP_bytetovalue_int32(con.recievedata, 1))).ToString();
					
					
                    // For factors above 1, the raw total is scaled by appending one zero per
                    // division by ten instead of multiplying, which keeps every digit exact.
                    // Factor 100 appends two zeros, so raw 123 gives "12300Wh". A total of "0"
                    // goes to the multiply branch instead and shows "0Wh".
                    if ((energy_fac > 1) && (0 != string.Compare(Total_Energy_Val.Text, "0")))
                    {
                        for (double j = energy_fac; j > 1; j /= 10)
                        {
                            Total_Energy_Val.Text = Total_Energy_Val.Text + "0";
                        }
                        Total_Energy_Val.Text = Total_Energy_Val.Text + "Wh";
                    }
                    else
                    {

                        // Factors of 1 or less multiply in double, so raw 1234 with factor 1 gives
                        // "1234Wh".
                        Total_Energy_Val.Text = ((
                            con.TCP_bytetovalue_int32(con.recievedata, 3) * 65536ul * 65536ul +
                            con.TCP_bytetovalue_int32(con.recievedata, 2) * 65536ul +
                            con.TCP_bytetovalue_int32(con.recievedata, 1)) * energy_fac).ToString() + "Wh";
                    }
                    
                }
                Check_Maximum_Power();
                //=========================Read DC Temperature==================================



                //=============================Read DC Serial Number============================
                con.RecieveAndCheckd(1, 3, 120, 10);
                // Collector serial number read from unit 1: ten registers, up to 20 characters,
                // ending at a zero byte. It is shown for every connection type.
                var string_buffer = "";
                for (int i = 0; i < 20; i++)
                {
                    if (con.recievedata[i + 9] == 0)
                        break;
                    c = ASCII.Chr(con.recievedata[i + 9]);
                    string_buffer += c;
                }
                DC1_Serial_Number_Val.Text = string_buffer;




                //=========================Read DC Connection Status==================================
                con.RecieveAndCheckd(1, 3, 101, 1);


                // Byte 10, the low byte of register 101, is matched against ConnectionType values.
                // Zigbee is shown as "Sub-1G" and Modbus as "RetroFit". An unmatched value leaves
                // the previous text.
                if (con.recievedata[10] == (UInt16)ConnectionType.RS485)
                    DC1_Status_Val.Text = "RS485";
                else if (con.recievedata[10] == (UInt16)ConnectionType.Wifi)
                    DC1_Status_Val.Text = "Wifi";
                else if (con.recievedata[10] == (UInt16)ConnectionType.Zigbee)
                    DC1_Status_Val.Text = "Sub-1G";
                else if (con.recievedata[10] == (UInt16)ConnectionType.Modbus)
                    DC1_Status_Val.Text = "RetroFit";
                else if (con.recievedata[10] == (UInt16)ConnectionType.Mixed)
                    DC1_Status_Val.Text = "Mixed";
                //=========================Read DC Connection Status==================================

                //=========================Read DC Input/Output Voltage========

                con.RecieveAndCheckd(id, 3, 10103, 1);
                // The same register 10103 was read earlier as the MPPT group count.
                input_num = con.TCP_bytetovalue(con.recievedata, 1); //Input gropu nums
                con.RecieveAndCheckd(id, 3, 10104, 1);
                output_num = con.TCP_bytetovalue(con.recievedata, 1); //output gropu nums

                // Input registers come in voltage/current/power triples starting at 10162, one
                // triple per input, so the voltages sit at 10162, 10165 and so on up to 10177.
                if (input_num == 0 || Connection_Type == (int)ConnectionType.Modbus)
                {
                    InputVoltage_Val.Text = "--- V";
                }
                else
                {
                    InputVoltage_Val.Text = string.Empty;
                    string buf = "";
                    // Each block shows two inputs and ends by reading the register the next block
                    // starts with. As a result, input_num 1 or 2 shows two values, 3 or 4 shows
                    // four, and 5 or more shows six. For example, input_num 4 with voltage_fac 0.1
                    // and raws 3500, 3510, 3490, 3480 gives "350 / 351 / 349 / 348 V".
                    con.RecieveAndCheckd(id, 3, 10162, 1);
                    if (input_num >= 1)
                    {
                        buf += Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * voltage_fac) + " / "; //R, A
                        con.RecieveAndCheckd(id, 3, 10165, 1);
                        buf += Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * voltage_fac);//S, B
                        con.RecieveAndCheckd(id, 3, 10168, 1);
                    }
                    if (input_num >= 3)
                    {
                        buf += " / " + Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * voltage_fac) + " / ";//T, C
                        con.RecieveAndCheckd(id, 3, 10171, 1);
                        buf += Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * voltage_fac);
                        con.RecieveAndCheckd(id, 3, 10174, 1);
                    }
                    if (input_num >= 5)
                    {
                        buf += " / " + Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * voltage_fac) + " / "; //T, C
                        con.RecieveAndCheckd(id, 3, 10177, 1);
                        buf += Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * voltage_fac);
                    }
                    InputVoltage_Val.Text = buf + " V";

                }

                if (input_num == 0 || Connection_Type == (int)ConnectionType.Modbus)
                {
                    InputCurrent_Val.Text = "--- A";
                }
                else
                {
                    InputCurrent_Val.Text = string.Empty;
                    string buf1 = "";
                    // Currents step by three from 10163 with the same prefetch pattern and are
                    // scaled by Idc_fac.
                    con.RecieveAndCheckd(id, 3, 10163, 1);
                    if (input_num >= 1)
                    {
                        buf1 += Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * Idc_fac) + " / "; //O, D
                        con.RecieveAndCheckd(id, 3, 10166, 1);
                        buf1 += Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * Idc_fac);//P, E
                        con.RecieveAndCheckd(id, 3, 10169, 1);
                    }
                    if (input_num >= 3)
                    {
                        buf1 += " / " + Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * Idc_fac) + " / "; //T, F
                        con.RecieveAndCheckd(id, 3, 10172, 1);
                        buf1 += Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * Idc_fac);
                        con.RecieveAndCheckd(id, 3, 10175, 1);
                    }
                    if (input_num >= 5)
                    {
                        buf1 += " / " + Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * Idc_fac) + " / "; //T, F
                        con.RecieveAndCheckd(id, 3, 10178, 1);
                        buf1 += Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * Idc_fac);
                    }

                    InputCurrent_Val.Text = buf1 + " A";

                }

                if (input_num == 0 || Connection_Type == (int)ConnectionType.Modbus)
                {
                    InputPower_Val.Text = "--- W";
                }
                else
                {
                    InputPower_Val.Text = string.Empty;
                    string buf2 = "";
                    // Powers step by three from 10164 with the same prefetch pattern and are
                    // scaled by power_fac.
                    con.RecieveAndCheckd(id, 3, 10164, 1);
                    if (input_num >= 1)
                    {
                        buf2 += Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * power_fac) + " / "; //R, A
                        con.RecieveAndCheckd(id, 3, 10167, 1);
                        buf2 += Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * power_fac);//S, B
                        con.RecieveAndCheckd(id, 3, 10170, 1);
                    }
                    if (input_num >= 3)
                    {
                        buf2 += " / " + Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * power_fac) + " / "; //T, C
                        con.RecieveAndCheckd(id, 3, 10173, 1);
                        buf2 += Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * power_fac);
                        con.RecieveAndCheckd(id, 3, 10176, 1);
                    }
                    if (input_num >= 5)
                    {
                        buf2 += " / " + Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * power_fac) + " / "; //T, C
                        con.RecieveAndCheckd(id, 3, 10179, 1);
                        buf2 += Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * power_fac);
                    }

                    InputPower_Val.Text = buf2 + " W";

                }


                // Outputs use four-register strides, with voltage at 10149, 10153 and 10157 and
                // current and power in the next two registers. One value is shown per output, up
                // to three.
                if (output_num == 0 || Connection_Type == (int)ConnectionType.Modbus)
                {
                    OutputVoltage_Val.Text = "--- V";
                }
                else
                {
                    OutputVoltage_Val.Text = string.Empty;
                    string buf3 = "";
                    if (output_num >= 1)
                    {
                        con.RecieveAndCheckd(id, 3, 10149, 1);
                        buf3 += Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * voltage_fac); //OUT 1 
                    }
                    if (output_num >= 2)
                    {
                        con.RecieveAndCheckd(id, 3, 10153, 1);
                        buf3 += " / " + Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * voltage_fac); //OUT 2
                    }
                    if (output_num >= 3)
                    {
                        con.RecieveAndCheckd(id, 3, 10157, 1);
                        buf3 += " / " + Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * voltage_fac); //OUT 3
                    }


                    OutputVoltage_Val.Text = buf3 + " V";
                }

                if (output_num == 0 || Connection_Type == (int)ConnectionType.Modbus)
                {
                    OutputCurrent_Val.Text = "--- A";
                }
                else
                {
                    OutputCurrent_Val.Text = string.Empty;
                    string buf4 = "";
                    if (output_num >= 1)
                    {
                        // Output currents come from 10150, 10154 and 10158 and are scaled by
                        // Iac_fac: raw 520 × 0.01 gives 5.2.
                        con.RecieveAndCheckd(id, 3, 10150, 1);
                        buf4 += Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * Iac_fac); //OUT 1 
                    }
                    if (output_num >= 2)
                    {
                        con.RecieveAndCheckd(id, 3, 10154, 1);
                        buf4 += " / " + Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * Iac_fac); //OUT 2
                    }
                    if (output_num >= 3)
                    {
                        con.RecieveAndCheckd(id, 3, 10158, 1);
                        buf4 += " / " + Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * Iac_fac); //OUT 3
                    }
                    OutputCurrent_Val.Text = buf4 + " A";
                }


                if (output_num == 0 || Connection_Type == (int)ConnectionType.Modbus)
                {
                    OutputPower_Val.Text = "--- W";
                }
                else
                {
                    OutputPower_Val.Text = string.Empty;
                    string buf5 = "";
                    if (output_num >= 1)
                    {
                        // Output powers come from 10151, 10155 and 10159 and are scaled by
                        // power_fac.
                        con.RecieveAndCheckd(id, 3, 10151, 1);
                        buf5 += Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * power_fac); //OUT 1 
                    }
                    if (output_num >= 2)
                    {
                        con.RecieveAndCheckd(id, 3, 10155, 1);
                        buf5 += " / " + Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * power_fac); //OUT 2
                    }
                    if (output_num >= 3)
                    {
                        con.RecieveAndCheckd(id, 3, 10159, 1);
                        buf5 += " / " + Convert.ToString((double)con.TCP_bytetovalue(con.recievedata, 1) * power_fac); //OUT 3
                    }

                    OutputPower_Val.Text = buf5 + " W";
                }


                // Only the per-inverter labels are reset here. Collector-wide values such as
                // firmware, start date, totals and link type keep what was read.
                if (ID_Picker.SelectedIndex < 0) //ID 선택이 안되었을 때
                {
                    Serial_Number_Val.Text = "---";
                    Status_Val.Text = "OFF";
                    Today_Energy_Val.Text = "---";
                    Total_Energy_Val.Text = "---";
                    Max_Power_Val.Text = "---";
                    InputVoltage_Val.Text = "---";
                    InputCurrent_Val.Text = "---";
                    InputPower_Val.Text = "---";
                    OutputVoltage_Val.Text = "---";
                    OutputCurrent_Val.Text = "---";
                    OutputPower_Val.Text = "---";
                    COMM_Val.Text = "--.--";
                    DSP_Val.Text = "--.--";
                }
                // Subscribed only after a full read; the early return and the catch both skip it.
                // When DC1_MainPage sends "DC1_InverterInfo_Refresh", the detail labels are
                // cleared and read again for the chosen inverter.
                MessagingCenter.Subscribe<DC1_MainPage, string>(this, "DC1_InverterInfo_Refresh", (sender, arg) =>
                {
                    Serial_Number_Val.Text = "";
                    Status_Val.Text = "";

                    Today_Energy_Val.Text = "";
                    Total_Energy_Val.Text = "";
                    Max_Power_Val.Text = "";

                    InputVoltage_Val.Text = "";
                    InputCurrent_Val.Text = "";
                    InputPower_Val.Text = "";


                    OutputVoltage_Val.Text = "";
                    OutputCurrent_Val.Text = "";
                    OutputPower_Val.Text = "";

                    COMM_Val.Text = "";
                    DSP_Val.Text = "";

                    GetData();
                });
            }

            catch (Exception)
            {
                // Any failure in the sequence ends here with no message shown. The labels keep
                // what was written so far, and refresh messages from DC1_MainPage no longer reach
                // this page.
                MessagingCenter.Unsubscribe<DC1_MainPage, string>(this, "DC1_InverterInfo_Refresh");
            }
        }
    }
}
