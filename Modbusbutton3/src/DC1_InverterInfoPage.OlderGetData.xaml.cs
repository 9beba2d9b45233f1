/*
 * Reads inverter data over Modbus (function 0x03, read holding registers) for the unit chosen in
 * ID_Picker and fills the page's labels with model, limits, MPPT values, event times, firmware
 * versions, status, energy and per-input and per-output readings. One Modbus object serves the
 * whole refresh: each RecieveAndCheckd call replaces its recievedata buffer, and TCP_bytetovalue
 * pulls a register from it by 1-based index. Scale factors are read first because later
 * conversions multiply by them. When connectornot marks the unit as unconnected, labels get dash
 * placeholders and nothing more is read; when Connection_Type is 10, many labels show dashes
 * instead of values.
 */
using System;

using Xamarin.Forms;

namespace Modbusbutton3
{
	public partial class DC1_InverterInfoPage : ContentPage
	{
// -------------------------------------------------------
// DC1_InverterInfo_Page_Read
// -------------------------------------------------------
		public async void DC1_InverterInfo_Page_Read()
		{
			// The method is async void, so callers cannot await it, and it first returns to its
			// caller at the status lookup's await if that task is still pending. Any exception
			// from a read, a conversion or a label lookup lands in the empty catch. The method
			// then stops with no message: labels already set keep their new text, and the rest
			// keep whatever they showed before.
			try
			{
				// Every RecieveAndCheckd(id, 0x03, start, count) overwrites recievedata, so each
				// TCP_bytetovalue call must come after the read it decodes and before the next
				// read.
				Modbus modbusipoll = new Modbus();
				// The picker's selected item becomes the byte unit id sent with every request
				// below.
				id = Convert.ToByte(ID_Picker.SelectedItem);

// factor val. check
				modbusipoll.RecieveAndCheckd(id, 0x03, 10109, 1);
				// These factors are stored in fields rather than locals, so they stay set after
				// this method returns. Example: a raw 1 in register 10109 gives voltage_fac 0.1,
				// so a later raw voltage of 2300 displays as 230.
				voltage_fac = modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * 0.1;
				modbusipoll.RecieveAndCheckd(id, 0x03, 10110, 1);
				// Current factors count hundredths. A raw 1 gives 0.01; Idc_fac scales MPPT and
				// input currents, and Iac_fac scales output currents.
				Idc_fac = modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * 0.01;
				modbusipoll.RecieveAndCheckd(id, 0x03, 10111, 1);
				Iac_fac = modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * 0.01;
				modbusipoll.RecieveAndCheckd(id, 0x03, 10112, 1);
				// Power and energy factors are the raw register values, with no extra scaling.
				power_fac = modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1);
				modbusipoll.RecieveAndCheckd(id, 0x03, 10113, 1);
				energy_fac = modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1);


				// connectornot is indexed by the picker position, not by the unit id. A zero entry
				// skips every further read and jumps to the placeholder branch at the end.
				if (connectornot[(ushort)ID_Picker.SelectedIndex] != 0)
				{
// Information
					modbusipoll.RecieveAndCheckd(id, 0x03, 11000, 8);
					// The 8 registers from 11000 hold 16 bytes of text. Register data starts at
					// byte 9 of recievedata, after the 7-byte Modbus TCP header, the function code
					// and the byte count. The loop therefore reads bytes 9 to 24 and stops at the
					// first zero byte, so a shorter name padded with zeros ends cleanly.
					var inverter_model = "";
					for (int i = 0; i < 16; i++)
					{
						if (modbusipoll.recievedata[i + 9] == 0)
							break;
						inverter_model += ASCII.Chr(modbusipoll.recievedata[i + 9]).ToString();
					}

					Model_Name_Val.Text = inverter_model;

// Min Maximum Temperature
					modbusipoll.RecieveAndCheckd(id, 0x03, 10190, 1);
					// The cast to short reads the register as signed, so a raw 65526 becomes -10
					// and sub-zero temperatures keep their sign.
					short max_temperature = (short)modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1);
					modbusipoll.RecieveAndCheckd(id, 0x03, 10191, 1);
					short min_temperature = (short)modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1);

					// Both temperature registers are read even when Connection_Type is 10; only
					// the display switches to dashes.
					if (Connection_Type == 10)
						MinMaximumTemperature_Val.Text = "---";
					else
						MinMaximumTemperature_Val.Text = min_temperature.ToString() + "/" + max_temperature.ToString() + "℃";

// Maximum AC Voltage
					modbusipoll.RecieveAndCheckd(id, 0x03, 11010, 1);
					// The shown value is the largest of three raw registers (11010, 11018 and
					// 11014), compared before scaling. Example: raws 2300, 2400 and 2350 with
					// voltage_fac 0.1 give 240.
					double max_ac_v = modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1);

					modbusipoll.RecieveAndCheckd(id, 0x03, 11018, 1);
					if (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) > max_ac_v)
						max_ac_v = modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1);
                
					modbusipoll.RecieveAndCheckd(id, 0x03, 11014, 1);
					if (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) > max_ac_v)
						max_ac_v = modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1);

					max_ac_v *= voltage_fac;

					if (Connection_Type == 10)
						MaximumACVoltage_Val.Text = "---";
					else
						MaximumACVoltage_Val.Text = max_ac_v.ToString();

// Maximum DC Voltage
					modbusipoll.RecieveAndCheckd(id, 0x03, 11022, 1);
					// This uses the same largest-of pattern over six registers, 11022 to 11037 in
					// steps of 3. The raw maximum is scaled once, after all comparisons.
					double max_dc_v = modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1);

					modbusipoll.RecieveAndCheckd(id, 0x03, 11025, 1);
					if (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) > max_dc_v)
						max_dc_v = modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1);

					modbusipoll.RecieveAndCheckd(id, 0x03, 11028, 1);
					if (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) > max_dc_v)
						max_dc_v = modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1);

					modbusipoll.RecieveAndCheckd(id, 0x03, 11031, 1);
					if (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) > max_dc_v)
						max_dc_v = modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1);

					modbusipoll.RecieveAndCheckd(id, 0x03, 11034, 1);
					if (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) > max_dc_v)
						max_dc_v = modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1);

					modbusipoll.RecieveAndCheckd(id, 0x03, 11037, 1);
					if (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) > max_dc_v)
						max_dc_v = modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1);

					max_dc_v *= voltage_fac;

					if (Connection_Type == 10)
						MaximumDCVoltage_Val.Text = "---";
					else
						MaximumDCVoltage_Val.Text = max_dc_v.ToString();

					if (Connection_Type == 10)
						MaximumDCVoltage_Val.Text = "---";
					else
						MaximumDCVoltage_Val.Text = max_dc_v.ToString();

// MPPT Value 획득 및 디스플레이
				    
					string point_view = "MPPT_Val";
					// The array is sized to match the 64-register block read from 10300 below;
					// only the first mppt_input slots are filled.
					var scanned_mppt_val_c = new double[64];

// MPPT 획득
					modbusipoll.RecieveAndCheckd(id, 0x03, 10108, 1);

					// Register 10108 gives how many values to take from the block. If it is zero,
					// or Connection_Type is 10, the block is not read and MPPT_Val1 to MPPT_Val6
					// show dashes.
					var mppt_input = modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1);

					if (mppt_input != 0 && Connection_Type != 10)
					{
						modbusipoll.RecieveAndCheckd(id, 0x03, 10300, 64);

						// TCP_bytetovalue takes a 1-based register index while the array is
						// 0-based, hence i-1. The short cast reads each value as signed before
						// scaling by Idc_fac.
						for (int i = 1; i <= mppt_input; i++)
							scanned_mppt_val_c[i-1] = (short)modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, i) * Idc_fac;
                    
						modbusipoll.RecieveAndCheckd(id, 0x03, 10103, 1);

						// Register 10103 gives the number of label groups; the same register is
						// read again later as input_count. Integer division splits the values
						// evenly, so 12 values over 3 groups give 4 per label. The zero check
						// avoids dividing by zero and leaves the group loop with nothing to do.
						var mppt_part_count = modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1);
						var in_mppt_val = 0;
						var each_row_count = mppt_part_count == 0 ? 0 : mppt_input / mppt_part_count;

// MPPT
						for (int j = 1; j <= mppt_part_count; j++)
						{
							Label mppt_label;
							// Group j writes into the label named MPPT_Val followed by j, for
							// example MPPT_Val2 when j is 2, looked up under StackStart. The label
							// is cleared first because the loop appends to it.
							mppt_label = StackStart.FindByName<Label>(point_view + j.ToString());
							mppt_label.Text = string.Empty;
							for (int i = 0; i < each_row_count; i++)
							{
								// A line break goes before the 7th, 13th and later values, so each
								// text line holds at most six values.
								if (i >= 6 && i % 6 == 0)
								{
									mppt_label.Text += "\n";
								}
								// This maps the position within a group to the array index. With 4
								// values per group, group 2 shows entries 4 to 7.
								in_mppt_val = i + (each_row_count * (j - 1));
								// Each value is framed by a tab before it and a tab and slash
								// after it.
								mppt_label.Text += "\t" + scanned_mppt_val_c[in_mppt_val].ToString() + "\t/";
							}
						}
					}
					else
					{
						MPPT_Val1.Text = "---";
						MPPT_Val2.Text = "---";
						MPPT_Val3.Text = "---";
						MPPT_Val4.Text = "---";
						MPPT_Val5.Text = "---";
						MPPT_Val6.Text = "---";
					}
//------------Over_Voltage_AC_defined-----------------------
					modbusipoll.RecieveAndCheckd(id, 0x03, 11053, 2);
					// Two registers form a 32-bit count of seconds, with the second register as
					// the high word and the first as the low word. For example, high 1 and low 0
					// give 65536 s, which is 18 h 12 min 16 s past the base DateTime. The seconds
					// are added as they are, with no time zone conversion.
					var inverter_occured_time1 = (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 2)) * 65536 + (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1));
					var date1_1 = new DateTime(1970, 1, 1);
					var date11 = date1_1.Add(TimeSpan.FromSeconds(inverter_occured_time1));
					Over_Voltage_AC_Val.Text = date11.ToString("yyyy/MM/dd HH:mm:ss");
					// The register right after each two-register time holds a raw value. If it is
					// zero, or Connection_Type is 10, dashes replace the formatted time; otherwise
					// the raw value is appended after two spaces.
					modbusipoll.RecieveAndCheckd(id, 0x03, 11055, 1);
					if (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) == 0 || Connection_Type == 10)
						Over_Voltage_AC_Val.Text = "---"; 
					else
						Over_Voltage_AC_Val.Text = Over_Voltage_AC_Val.Text + "  " + modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1);
//------------Under_Voltage_AC_defined-----------------------
					modbusipoll.RecieveAndCheckd(id, 0x03, 11056, 2);
					// This uses the same time-plus-value layout on registers 11056 to 11058.
					var inverter_occured_time2 = (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 2)) * 65536 + (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1));
					var date22_1 = new DateTime(1970, 1, 1);
					var date22 = date22_1.Add(TimeSpan.FromSeconds(inverter_occured_time2));
					Under_Voltage_AC_Val.Text = date22.ToString("yyyy/MM/dd HH:mm:ss");
					modbusipoll.RecieveAndCheckd(id, 0x03, 11058, 1);
					if (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) == 0 || Connection_Type == 10)
						Under_Voltage_AC_Val.Text = "---";
					else
						Under_Voltage_AC_Val.Text = Under_Voltage_AC_Val.Text + "  " + modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1);
//------------Over_Voltage_DC_defined-----------------------
					modbusipoll.RecieveAndCheckd(id, 0x03, 11059, 2);
					// This uses the same layout on registers 11059 to 11061.
					var inverter_occured_time3 = (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 2)) * 65536 + (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1));
					var date3_1 = new DateTime(1970, 1, 1);
					var date33 = date3_1.Add(TimeSpan.FromSeconds(inverter_occured_time3));
					Over_Voltage_DC_Val.Text = date33.ToString("yyyy/MM/dd HH:mm:ss");
					modbusipoll.RecieveAndCheckd(id, 0x03, 11061, 1);
					if (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) == 0 || Connection_Type == 10)
						Over_Voltage_DC_Val.Text = "---";
					else
						Over_Voltage_DC_Val.Text = Over_Voltage_DC_Val.Text + "  " + modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1);
//------------Over_Temperature_defined-----------------------
					modbusipoll.RecieveAndCheckd(id, 0x03, 11050, 2);
					// This uses the same layout on registers 11050 to 11052, read after the
					// others.
					var inverter_occured_time4 = (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 2)) * 65536 + (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1));
					var date4_1 = new DateTime(1970, 1, 1);
					var date44 = date4_1.Add(TimeSpan.FromSeconds(inverter_occured_time4));
					Over_Temperature_Val.Text = date44.ToString("yyyy/MM/dd HH:mm:ss");
					modbusipoll.RecieveAndCheckd(id, 0x03, 11052, 1);
					if (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) == 0 || Connection_Type == 10)
						Over_Temperature_Val.Text = "---";
					else
						Over_Temperature_Val.Text = Over_Temperature_Val.Text + "  " + modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1);
//---------------------------------------------------------------
// Serial Number	

					modbusipoll.RecieveAndCheckd(id, 0x03, 10135, 12);
                    // The serial number uses the model-name decoding over 12 registers, giving up
                    // to 24 characters and ending early at the first zero byte.
                    var inverter_serial = "";
					for (int i = 0; i < 24; i++)
					{
						if (modbusipoll.recievedata[i + 9] == 0)
							break;
						inverter_serial += ASCII.Chr(modbusipoll.recievedata[i + 9]).ToString();
					}

// Serial Number
					Serial_Number_Val.Text = inverter_serial;

// Inverter Information	
					if (Connection_Type == 10)
					{
						// With Connection_Type 10, the five version registers are not read at all.
						COMM_Val.Text = "---";
						DSP_Val.Text = "---";
						RED_Val.Text = "---";
						ARC_Val.Text = "---";
						CS_Val.Text = "---";
					}
					else
					{
// COMM
						modbusipoll.RecieveAndCheckd(id, 0x03, 10123, 1);
						var inverter_comm = "";
						// A version register splits into its two bytes, each printed with at least
						// two digits, so bytes 1 and 5 give 01.05. If both bytes are 255 (255.255)
						// or both are 0 (00.00), the label shows --.-- instead.
						inverter_comm = (modbusipoll.recievedata[9]).ToString("00") + "." + (modbusipoll.recievedata[10]).ToString("00");
						if (string.Compare(inverter_comm, "255.255") != 0 && string.Compare(inverter_comm, "00.00") != 0)
							COMM_Val.Text = inverter_comm;
						else
							COMM_Val.Text = "--.--";

// DSP
						modbusipoll.RecieveAndCheckd(id, 0x03, 10124, 1);
						// DSP, RED, ARC and CS use the same decoding on registers 10124 to 10127.
						var inverter_dsp = "";
						inverter_dsp = (modbusipoll.recievedata[9]).ToString("00") + "." + (modbusipoll.recievedata[10]).ToString("00");
						if (string.Compare(inverter_dsp, "255.255") != 0 && string.Compare(inverter_dsp, "00.00") != 0)
							DSP_Val.Text = inverter_dsp;
						else
							DSP_Val.Text = "--.--";
						
						// RED
						modbusipoll.RecieveAndCheckd(id, 0x03, 10125, 1);
						var inverter_red = "";
						inverter_red = (modbusipoll.recievedata[9]).ToString("00") + "." + (modbusipoll.recievedata[10]).ToString("00");
						if (string.Compare(inverter_red, "255.255") != 0 && string.Compare(inverter_red, "00.00") != 0)
							RED_Val.Text = inverter_red;
						else
							RED_Val.Text = "--.--";

						// ARC
						modbusipoll.RecieveAndCheckd(id, 0x03, 10126, 1);
						var inverter_arc = "";
						inverter_arc = (modbusipoll.recievedata[9]).ToString("00") + "." + (modbusipoll.recievedata[10]).ToString("00");
						if (string.Compare(inverter_arc, "255.255") != 0 && string.Compare(inverter_arc, "00.00") != 0)
							ARC_Val.Text = inverter_arc;
						else
							ARC_Val.Text = "--.--";

						// CS
						modbusipoll.RecieveAndCheckd(id, 0x03, 10127, 1);
						var inverter_cs = "";
						inverter_cs = (modbusipoll.recievedata[9]).ToString("00") + "." + (modbusipoll.recievedata[10]).ToString("00");
						if (string.Compare(inverter_cs, "255.255") != 0 && string.Compare(inverter_cs, "00.00") != 0)
							CS_Val.Text = inverter_cs;
						else
							CS_Val.Text = "--.--";
//---------------------------------------------------------------
						modbusipoll.RecieveAndCheckd(id, 0x03, 10194, 1);

						// Only byte 10, the low byte of register 10194, is passed to
						// Inverter_State_MSG, and its message text becomes the status.
						String state_string = await Inverter_State_MSG(modbusipoll.recievedata[10]);

						if (Connection_Type == 10)
							Status_Val.Text = "---";
						else
							Status_Val.Text = state_string;

// Today_Energy
						modbusipoll.RecieveAndCheckd(id, 0x03, 10192, 2);
						if (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) == 0 || Connection_Type == 10)
							Today_Energy_Val.Text = "---";
						else
						{
							double omg;
							// Two registers form a 32-bit value, with the second as the high word.
							// For example, high 1 and low 100 give 65636, which is then multiplied
							// by energy_fac and shown in Wh. The zero test before this branch
							// checks only the low register.
							omg = ((modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 2)) * 65536 + (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1))) * energy_fac;
							Today_Energy_Val.Text = omg.ToString() + " Wh";
						}

// Total_Energy
						modbusipoll.RecieveAndCheckd(id, 0x03, 10196, 3);
						if (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) == 0 || Connection_Type == 10)
							Total_Energy_Val.Text = "---";
						else
						{
							ulong bang;
							// Three registers form one count, with the third as the highest: r3 ×
							// 65536² + r2 × 65536 + r1. The ulong literals make the whole sum
							// ulong.
							bang = (modbusipoll.TCP_bytetovalue_int32(modbusipoll.recievedata, 3) * 65536UL * 65536UL + modbusipoll.TCP_bytetovalue_int32(modbusipoll.recievedata, 2) * 65536UL + modbusipoll.TCP_bytetovalue_int32(modbusipoll.recievedata, 1));
							Total_Energy_Val.Text = bang.ToString();

							// For energy_fac above 1, the count is scaled by appending zeros to
							// its digits rather than by multiplying, adding one zero per division
							// by 10. For example, energy_fac 100 appends two zeros, so 123 becomes
							// 12300Wh. A text of 0 takes the multiply branch instead.
							if(energy_fac > 1 && string.Compare(Total_Energy_Val.Text, "0") != 0)
							{
								for (double i = energy_fac; i > 1; i /= 10)
								{
									Total_Energy_Val.Text = Total_Energy_Val.Text + "0";
								}
								Total_Energy_Val.Text = Total_Energy_Val.Text + "Wh";
							}
							else
							{
								double omg;
								// Factors of 1 or less are applied by multiplying in double; for
								// example, energy_fac 1 leaves the count unchanged.
								omg = (modbusipoll.TCP_bytetovalue_int32(modbusipoll.recievedata, 3) * 65536UL * 65536UL + modbusipoll.TCP_bytetovalue_int32(modbusipoll.recievedata, 2) * 65536UL + modbusipoll.TCP_bytetovalue_int32(modbusipoll.recievedata, 1)) * energy_fac;
								Total_Energy_Val.Text = omg.ToString() + "Wh";
							}
						}

// Max Power
						Check_Maximum_Power();

// 입력 및 출력 개수
						modbusipoll.RecieveAndCheckd(id, 0x03, 10103, 1);
						// These counts decide how many readings each input and output label shows;
						// zero puts dashes in that group.
						var input_count = modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1);

						modbusipoll.RecieveAndCheckd(id, 0x03, 10104, 1);
						var output_count = modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1);

// 입력전압
						if (input_count == 0 || Connection_Type == 10)
							InputVoltage_Val.Text = "--- V";
						else
						{
							InputVoltage_Val.Text = string.Empty;

							string bb = "";

							// Each input has three consecutive registers (voltage, current and
							// power) starting at 10162, so input n's voltage is at 10162 + 3(n-1).
							// Each block uses the value read just before it and ends by reading
							// the next one, so the reads stay one step ahead of the text.
							modbusipoll.RecieveAndCheckd(id, 0x03, 10162, 1);
							// Inputs are shown in pairs: a count of 1 or more shows two values, 3
							// or more shows four, and 5 or more shows six. Example: input_count 3
							// yields a / b / c / d V.
							if (input_count >= 1)
							{
								bb += (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * voltage_fac).ToString() + " / ";

								modbusipoll.RecieveAndCheckd(id, 0x03, 10165, 1);
								bb += (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * voltage_fac).ToString(); 

								modbusipoll.RecieveAndCheckd(id, 0x03, 10168, 1);
							}

							if (input_count >= 3)
							{
								bb += " / " + (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * voltage_fac).ToString() + " / "; 

								modbusipoll.RecieveAndCheckd(id, 0x03, 10171, 1);
								bb += (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * voltage_fac).ToString(); 

								modbusipoll.RecieveAndCheckd(id, 0x03, 10174, 1);
							}
							if (input_count >= 5)
							{
								bb += " / " + (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * voltage_fac).ToString() + " / "; 

								modbusipoll.RecieveAndCheckd(id, 0x03, 10177, 1);
								bb += (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * voltage_fac).ToString(); 
							}
							InputVoltage_Val.Text = bb + " V";
						}

// 입력전류
						if (input_count == 0 || Connection_Type == 10)
							InputCurrent_Val.Text = "--- A";
						else
						{
							InputCurrent_Val.Text = string.Empty;

							string bb = "";

							// Currents follow the voltage pattern one register later (10163, 10166
							// and so on) and are scaled by Idc_fac.
							modbusipoll.RecieveAndCheckd(id, 0x03, 10163, 1);
							if (input_count >= 1)
							{
								bb += (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * Idc_fac).ToString() + " / "; 

								modbusipoll.RecieveAndCheckd(id, 0x03, 10166, 1);
								bb += (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * Idc_fac).ToString(); 

								modbusipoll.RecieveAndCheckd(id, 0x03, 10169, 1);
							}
							if (input_count >= 3)
							{
								bb += " / " + (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * Idc_fac).ToString() + " / "; 

								modbusipoll.RecieveAndCheckd(id, 0x03, 10172, 1);
								bb += (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * Idc_fac).ToString(); 

								modbusipoll.RecieveAndCheckd(id, 0x03, 10175, 1);
							}
							if (input_count >= 5)
							{
								bb += " / " + (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * Idc_fac).ToString() + " / "; 

								modbusipoll.RecieveAndCheckd(id, 0x03, 10178, 1);
								bb += (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * Idc_fac).ToString(); 
							}
							InputCurrent_Val.Text = bb + " A";
						}

// 입력전력
						if (input_count == 0 || Connection_Type == 10)
							InputPower_Val.Text = "--- W";
						else
						{
							InputPower_Val.Text = string.Empty;
							string bb = "";

							// Powers sit two registers after the voltages (10164, 10167 and so on)
							// and are scaled by power_fac.
							modbusipoll.RecieveAndCheckd(id, 0x03, 10164, 1);
							if (input_count >= 1)
							{
								bb += (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * power_fac).ToString() + " / "; 

								modbusipoll.RecieveAndCheckd(id, 0x03, 10167, 1);
								bb += (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * power_fac).ToString(); 

								modbusipoll.RecieveAndCheckd(id, 0x03, 10170, 1);
							}
							if (input_count >= 3)
							{
								bb += " / " + (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * power_fac).ToString() + " / "; 

								modbusipoll.RecieveAndCheckd(id, 0x03, 10173, 1);
								bb += (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * power_fac).ToString(); 

								modbusipoll.RecieveAndCheckd(id, 0x03, 10176, 1);
							}
							if (input_count >= 5)
							{
								bb += " / " + (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * power_fac).ToString() + " / "; 

								modbusipoll.RecieveAndCheckd(id, 0x03, 10179, 1);
								bb += (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * power_fac).ToString(); 
							}
							InputPower_Val.Text = bb + " W";
						}

// 출력전압
						if (output_count == 0 || Connection_Type == 10)
							OutputVoltage_Val.Text = "--- V";
						else
						{
							OutputVoltage_Val.Text = string.Empty;

							// Each output has four registers starting at 10149: voltage, then
							// current at +1 and power at +2, so output 2's voltage is at 10153. Up
							// to three outputs are shown, joined by a slash.
							var mm = "";
							if (output_count >= 1)
							{
								modbusipoll.RecieveAndCheckd(id, 0x03, 10149, 1);
								mm += (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * voltage_fac).ToString();
							}
							if (output_count >= 2)
							{
								modbusipoll.RecieveAndCheckd(id, 0x03, 10153, 1);
								mm += " / " + (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * voltage_fac).ToString(); 
							}
							if (output_count >= 3)
							{
								modbusipoll.RecieveAndCheckd(id, 0x03, 10157, 1);
								mm += " / " + (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * voltage_fac).ToString(); 
							}
							OutputVoltage_Val.Text = mm + " V";
						}

// 출력전류
						if (output_count == 0 || Connection_Type == 10)
							OutputCurrent_Val.Text = "--- A";
						else
						{
							OutputCurrent_Val.Text = string.Empty;

							// Output currents use registers 10150, 10154 and 10158, scaled by
							// Iac_fac.
							var mm = "";

							if (output_count >= 1)
							{
								modbusipoll.RecieveAndCheckd(id, 0x03, 10150, 1);
								mm += (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * Iac_fac).ToString(); 
							}
							if (output_count >= 2)
							{
								modbusipoll.RecieveAndCheckd(id, 0x03, 10154, 1);
								mm += " / " + (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * Iac_fac).ToString(); 
							}
							if (output_count >= 3)
							{
								modbusipoll.RecieveAndCheckd(id, 0x03, 10158, 1);
								mm += " / " + (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * Iac_fac).ToString(); 
							}
							OutputCurrent_Val.Text = mm + " A";
						}

// 출력전력
						if (output_count == 0 || Connection_Type == 10)
							OutputPower_Val.Text = "--- W";
						else
						{
							OutputPower_Val.Text = string.Empty;

							// Output powers use registers 10151, 10155 and 10159, scaled by
							// power_fac.
							var mm = "";
							if (output_count >= 1)
							{
								modbusipoll.RecieveAndCheckd(id, 0x03, 10151, 1);
								mm += (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * power_fac).ToString(); 
							}
							if (output_count >= 2)
							{
								modbusipoll.RecieveAndCheckd(id, 0x03, 10155, 1);
								mm += " / " + (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * power_fac).ToString(); 
							}
							if (output_count >= 3)
							{
								modbusipoll.RecieveAndCheckd(id, 0x03, 10159, 1);
								mm += " / " + (modbusipoll.TCP_bytetovalue(modbusipoll.recievedata, 1) * power_fac).ToString(); 
							}
							OutputPower_Val.Text = mm + " W";
						}
					}
				}
				else
				{
					// This is the unconnected-unit branch: no further registers are read, and the
					// listed labels show placeholders.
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
				}
				modbusipoll = null;
			}
			catch (Exception)
			{
			}
		}
	}
}
