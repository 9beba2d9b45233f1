/*
 * Sends inverter settings and reset sequences over Modbus from the settings page's button
 * handlers, and reads the power scale factor used to encode power values. Each handler sends its
 * writes in a fixed order through RecieveAndCheck: function code 6 writes a single register, 5
 * writes a coil and 4 reads input registers. Most settings handlers turn field text into register
 * integers and colour each field red or black from con.FormatCheck after its write. On success
 * they set Global.Refresh to "REFRESH" and call Global.run_test_Installer_SET. A failure stops the
 * sequence at that write and shows a localized alert, while the writes already sent stay applied.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using XLabs.Forms.Controls;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using XLabs.Forms;
using Newtonsoft.Json;


namespace Modbusbutton3
{
	public partial class SettingPage: ContentPage
	{
		/// <summary>
		/// Sends the full reset sequence: a preamble write, five coil writes, register writes to
		/// 60416, 60566 and 60567, then twenty indexed pairs.
		/// </summary>
		void Btn_InverterReset_Clicked (object sender, EventArgs e)
		{
			try
			{
				Modbus x = new Modbus();
				// Writing 0x55AA to 60515 opens every sequence in the reset and JP handlers,
				// before any other write.
				x.RecieveAndCheck(1, 6, 60515, 0x55AA);

				// Function 5 coil writes carry 0xFF00, the value the Modbus coil-write function
				// reads as ON.
				x.RecieveAndCheck(1, 5, 24628, 0xFF00);
				x.RecieveAndCheck(1, 5, 24629, 0xFF00);
				x.RecieveAndCheck(1, 5, 24624, 0xFF00);
				x.RecieveAndCheck(1, 5, 24597, 0xFF00);
				x.RecieveAndCheck(1, 5, 24643, 0xFF00);
				// Register 60416 is written twice, first with 0x200 and then with 0x400, and the
				// device receives them in that order.
				x.RecieveAndCheck(1, 6, 60416, 0x200);
				x.RecieveAndCheck(1, 6, 60416, 0x400);
				x.RecieveAndCheck(1, 6, 60566, 0xFF00);
				x.RecieveAndCheck(1, 6, 60567, 0x55AA);

				// Twenty pairs follow: indexes 0 through 19 go into 60566, and each is followed by
				// a 0 written to 60567. A loop from 0 to 19 would send the same frames in the same
				// order.
				x.RecieveAndCheck(1, 6, 60566, 0);
				x.RecieveAndCheck(1, 6, 60567, 0);
				x.RecieveAndCheck(1, 6, 60566, 1);
				x.RecieveAndCheck(1, 6, 60567, 0);
				x.RecieveAndCheck(1, 6, 60566, 2);
				x.RecieveAndCheck(1, 6, 60567, 0);
				x.RecieveAndCheck(1, 6, 60566, 3);
				x.RecieveAndCheck(1, 6, 60567, 0);
				x.RecieveAndCheck(1, 6, 60566, 4);
				x.RecieveAndCheck(1, 6, 60567, 0);
				x.RecieveAndCheck(1, 6, 60566, 5);
				x.RecieveAndCheck(1, 6, 60567, 0);
				x.RecieveAndCheck(1, 6, 60566, 6);
				x.RecieveAndCheck(1, 6, 60567, 0);
				x.RecieveAndCheck(1, 6, 60566, 7);
				x.RecieveAndCheck(1, 6, 60567, 0);
				x.RecieveAndCheck(1, 6, 60566, 8);
				x.RecieveAndCheck(1, 6, 60567, 0);
				x.RecieveAndCheck(1, 6, 60566, 9);
				x.RecieveAndCheck(1, 6, 60567, 0);
				x.RecieveAndCheck(1, 6, 60566, 10);
				x.RecieveAndCheck(1, 6, 60567, 0);
				x.RecieveAndCheck(1, 6, 60566, 11);
				x.RecieveAndCheck(1, 6, 60567, 0);
				x.RecieveAndCheck(1, 6, 60566, 12);
				x.RecieveAndCheck(1, 6, 60567, 0);
				x.RecieveAndCheck(1, 6, 60566, 13);
				x.RecieveAndCheck(1, 6, 60567, 0);
				x.RecieveAndCheck(1, 6, 60566, 14);
				x.RecieveAndCheck(1, 6, 60567, 0);
				x.RecieveAndCheck(1, 6, 60566, 15);
				x.RecieveAndCheck(1, 6, 60567, 0);
				x.RecieveAndCheck(1, 6, 60566, 16);
				x.RecieveAndCheck(1, 6, 60567, 0);
				x.RecieveAndCheck(1, 6, 60566, 17);
				x.RecieveAndCheck(1, 6, 60567, 0);
				x.RecieveAndCheck(1, 6, 60566, 18);
				x.RecieveAndCheck(1, 6, 60567, 0);
				x.RecieveAndCheck(1, 6, 60566, 19);
				x.RecieveAndCheck(1, 6, 60567, 0);

				// Reached only when every write above has returned without throwing.
				DisplayAlert("", Lang_Display[3],"OK");
			}
			catch (Exception error)
			{
				// Any exception ends up here. Unlike the settings handlers below, this path leaves
				// Global.Refresh unchanged.
				DisplayAlert("", lang.Lang_Display[15], "ok");
			}


		}


		/// <summary>
		/// Uses the same preamble and twenty-pair tail as the inverter reset, but sends no coil
		/// writes. Its 60566/60567 writes come before the two 60416 writes rather than after them.
		/// </summary>
		void Btn_WiFiReset_Clicked (object sender, EventArgs e)
		{
			try {
					Modbus x = new Modbus ();
				       x.RecieveAndCheck(1, 6, 60515, 0x55AA);
				       x.RecieveAndCheck(1, 6, 60566, 0xFF00);
				       x.RecieveAndCheck(1, 6, 60567, 0x55AA);
				       x.RecieveAndCheck(1, 6, 60416, 0x200);
				       x.RecieveAndCheck(1, 6, 60416, 0x400);

				       x.RecieveAndCheck(1, 6, 60566, 0);
						x.RecieveAndCheck(1, 6, 60567, 0);
						x.RecieveAndCheck(1, 6, 60566, 1);
						x.RecieveAndCheck(1, 6, 60567, 0);
						x.RecieveAndCheck(1, 6, 60566, 2);
						x.RecieveAndCheck(1, 6, 60567, 0);
						x.RecieveAndCheck(1, 6, 60566, 3);
						x.RecieveAndCheck(1, 6, 60567, 0);
						x.RecieveAndCheck(1, 6, 60566, 4);
						x.RecieveAndCheck(1, 6, 60567, 0);
						x.RecieveAndCheck(1, 6, 60566, 5);
						x.RecieveAndCheck(1, 6, 60567, 0);
						x.RecieveAndCheck(1, 6, 60566, 6);
						x.RecieveAndCheck(1, 6, 60567, 0);
						x.RecieveAndCheck(1, 6, 60566, 7);
						x.RecieveAndCheck(1, 6, 60567, 0);
						x.RecieveAndCheck(1, 6, 60566, 8);
						x.RecieveAndCheck(1, 6, 60567, 0);
						x.RecieveAndCheck(1, 6, 60566, 9);
						x.RecieveAndCheck(1, 6, 60567, 0);
						x.RecieveAndCheck(1, 6, 60566, 10);
						x.RecieveAndCheck(1, 6, 60567, 0);
						x.RecieveAndCheck(1, 6, 60566, 11);
						x.RecieveAndCheck(1, 6, 60567, 0);
						x.RecieveAndCheck(1, 6, 60566, 12);
						x.RecieveAndCheck(1, 6, 60567, 0);
						x.RecieveAndCheck(1, 6, 60566, 13);
						x.RecieveAndCheck(1, 6, 60567, 0);
						x.RecieveAndCheck(1, 6, 60566, 14);
						x.RecieveAndCheck(1, 6, 60567, 0);
						x.RecieveAndCheck(1, 6, 60566, 15);
						x.RecieveAndCheck(1, 6, 60567, 0);
						x.RecieveAndCheck(1, 6, 60566, 16);
						x.RecieveAndCheck(1, 6, 60567, 0);
						x.RecieveAndCheck(1, 6, 60566, 17);
						x.RecieveAndCheck(1, 6, 60567, 0);
						x.RecieveAndCheck(1, 6, 60566, 18);
						x.RecieveAndCheck(1, 6, 60567, 0);
						x.RecieveAndCheck(1, 6, 60566, 19);
						x.RecieveAndCheck(1, 6, 60567, 0);
				
						 // Installer_SET becomes 1 only when InstallerNewSN_CanAddSET is exactly
						 // 1; any other value gives 0.
						 if (Global.InstallerNewSN_CanAddSET == 1)
						 {
						 Global.Installer_SET = 1;
						 }
						 else {
						 Global.Installer_SET = 0;
						 }

				DisplayAlert("",Lang_Display[3],"OK");
			} 
			catch(Exception error)
			{
				DisplayAlert("", lang.Lang_Display[15], "ok");
			}
		


		}


		/// <summary>
		/// Writes three picker indexes as raw register values to 0x6300, 0x6302 and 0x6301, in that
		/// order. A picker with no selection has index -1, and the ushort cast sends that as 65535.
		/// </summary>
		private void UAC_Set_Btn_Clicked_Single_JP(object sender, EventArgs e)
		{
		

			try
			{
				Modbus x = new Modbus();
				// This preamble goes through a new Modbus instance, while the three writes after
				// it go through con.
				x.RecieveAndCheck(1, 6, 60515, 0x55AA);

				con.RecieveAndCheck(1, 6, 0x6300, (ushort)U_High_Off_Single_JP_Val.SelectedIndex);
				con.RecieveAndCheck(1, 6, 0x6302, (ushort)U_High_Off_T_Single_JP_Val.SelectedIndex);
				con.RecieveAndCheck(1, 6, 0x6301, (ushort)U_Low_Off_Single_JP_Val.SelectedIndex);
				DisplayAlert("", Lang_Display[3], "OK");
			}
			catch
			{
				DisplayAlert("", lang.Lang_Display[15], "ok");
			}

		}

		/// <summary>
		/// Writes three picker indexes to 0x6303, 0x6304 and 0x6305 in order, after the same
		/// preamble. No field colouring is done here.
		/// </summary>
		private void FAC_Set_Btn_Clicked_Single_JP(object sender, EventArgs e)
		{
			try
			{
				Modbus x = new Modbus();
				x.RecieveAndCheck(1, 6, 60515, 0x55AA);

				con.RecieveAndCheck(1, 6, 0x6303, (ushort)F_High_Off_Single_JP_Val.SelectedIndex);
				con.RecieveAndCheck(1, 6, 0x6304, (ushort)F_Low_Off_Single_JP_Val.SelectedIndex);
				con.RecieveAndCheck(1, 6, 0x6305, (ushort)F_Low_Off_T_Single_JP_Val.SelectedIndex);
				DisplayAlert("", Lang_Display[3], "OK");
			}

			catch
			{
				DisplayAlert("", lang.Lang_Display[15], "ok");
			}
		}

		/// <summary>
		/// Writes the dry-contact picker index and then the maximum power. Each write is followed
		/// by a colour update taken from con.FormatCheck.
		/// </summary>
		private void Install_Setting_Set_Clicked(object sender, EventArgs e)
		{
			try
			{
				int Temp = DryContact1_picker.SelectedIndex;
				con.RecieveAndCheck(1, 6, DecToHexAddr(48173), (ushort)Temp);
				// con.FormatCheck is read right after each write, so it reflects only the write
				// just made.
				if (con.FormatCheck == false)
				{
					DryContact1_picker.TextColor = Color.Red;
				}
				else
				{
					DryContact1_picker.TextColor = Color.Black;
				}

				// The power is divided by Scale_W, which Read_Scale_Factor sets, and then
				// truncated. For example, text "5000" with Scale_W 10 sends 500, and with Scale_W
				// 0.1 it sends 50000.
				double Temp_Ans = Convert.ToDouble(MaximumPower_Val.Text);
				con.RecieveAndCheck(1, 6, DecToHexAddr(33597), (ushort)(Temp_Ans/Scale_W));
				if (con.FormatCheck == false) MaximumPower_Val.TextColor = Color.Red;
				else MaximumPower_Val.TextColor = Color.Black;

				Global.Refresh.Text = "REFRESH";
				Global.run_test_Installer_SET();
				DisplayAlert("", Lang_Display[3], "OK");
			}
			catch (Exception error)
			{

				// The check needs an exact runtime type match with Formatexcept, so any derived
				// exception type falls through to the offline branch.
				if ((error.GetType() == Formatexcept.GetType()))
				{
					DisplayAlert(Lang_Output[66], Lang_Output[65], "OK");
				}
				else
				{
					// Global.firstopen lets this extra alert appear only once per run, on the
					// first failure that is not a format error.
					if (Global.firstopen)
					{
						Global.firstopen = false;
						DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
					}


					// Marking the page OFFLINE is the only state change on failure. Earlier writes
					// in the handler are not undone.
					Global.Refresh.Text = "OFFLINE";

					DisplayAlert("", lang.Lang_Display[15], "ok");

				}

			}
		}

		private void ExportBatteryLog_Clicked(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Writes the PV mode and six PV values to consecutive addresses starting at 48544,
		/// skipping 48550. If any text fails to convert, the writes after it are not sent.
		/// </summary>
		private void PV_Set_Clicked(object sender, EventArgs e)
		{
			try
			{
				con.RecieveAndCheck(1, 6, DecToHexAddr(48544), (ushort)PV_Mode_picker.SelectedIndex);
				if (con.FormatCheck == false) PV_Mode_picker.TextColor = Color.Red;
				else PV_Mode_picker.TextColor = Color.Black; 
				
				// Recovery time and the lock-in and lock-out powers are sent unscaled, and the
				// ushort cast truncates them: "12.7" is sent as 12.
				double Temp = Convert.ToDouble(PV_Recovery_Time_Val.Text);
				con.RecieveAndCheck(1, 6, DecToHexAddr(48545), (ushort)Temp);
				if (con.FormatCheck == false) PV_Recovery_Time_Val.TextColor = Color.Red;
				else PV_Recovery_Time_Val.TextColor = Color.Black;

				Temp = Convert.ToDouble(PV_Lock_in_Power_Val.Text);
				con.RecieveAndCheck(1, 6, DecToHexAddr(48546), (ushort)Temp);
				if (con.FormatCheck == false) PV_Lock_in_Power_Val.TextColor = Color.Red;
				else PV_Lock_in_Power_Val.TextColor = Color.Black;

				Temp = Convert.ToDouble(PV_Lock_out_Power_Val.Text);
				con.RecieveAndCheck(1, 6, DecToHexAddr(48547), (ushort)Temp);
				if (con.FormatCheck == false) PV_Lock_out_Power_Val.TextColor = Color.Red;
				else PV_Lock_out_Power_Val.TextColor = Color.Black;

				Temp = Convert.ToDouble(PV_Lock_in_Voltage_Val.Text);
				// Voltages are sent in tenths: "48.5" becomes 485. The cast still truncates any
				// further fraction, so "48.57" becomes 485.
				con.RecieveAndCheck(1, 6, DecToHexAddr(48548), (ushort)(Temp*10));
				if (con.FormatCheck == false) PV_Lock_in_Voltage_Val.TextColor = Color.Red;
				else PV_Lock_in_Voltage_Val.TextColor = Color.Black;

				Temp = Convert.ToDouble(PV_Lock_out_Voltage_Val.Text);
				con.RecieveAndCheck(1, 6, DecToHexAddr(48549), (ushort)(Temp*10));
				if (con.FormatCheck == false) PV_Lock_out_Voltage_Val.TextColor = Color.Red;
				else PV_Lock_out_Voltage_Val.TextColor = Color.Black;

				Temp = Convert.ToDouble(Stop_Voltage_Val.Text);
				con.RecieveAndCheck(1, 6, DecToHexAddr(48551), (ushort)(Temp*10));
				if (con.FormatCheck == false) Stop_Voltage_Val.TextColor = Color.Red;
				else Stop_Voltage_Val.TextColor = Color.Black; 

				Global.Refresh.Text = "REFRESH";
				Global.run_test_Installer_SET();
				DisplayAlert("", Lang_Display[3], "OK");
			}
			catch (Exception error)
			{

				if ((error.GetType() == Formatexcept.GetType()))
				{
					DisplayAlert(Lang_Output[66], Lang_Output[65], "OK");
				}
				else
				{
					if (Global.firstopen)
					{
						Global.firstopen = false;
						DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
					}


					Global.Refresh.Text = "OFFLINE";

					DisplayAlert("", lang.Lang_Display[15], "ok");

				}

			}

		}

		private void Clear_BT_Fault_Clicked(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Writes the grid-tie mode, then the external-control flag word, then the reconnection
		/// time.
		/// </summary>
		private void Grid_Setting_Connection_Set_Clicked(object sender, EventArgs e)
		{
			try
			{
				int Temp = Grid_tie_Standalone_Mode_picker.SelectedIndex;
				con.RecieveAndCheck(1, 6, DecToHexAddr(25409), (ushort)Temp);
				if (con.FormatCheck == false) Grid_tie_Standalone_Mode_picker.TextColor = Color.Red;
				else Grid_tie_Standalone_Mode_picker.TextColor = Color.Black;

				// Index 0 sends 8. Any other index sends 32776, which is 0x8008: the same bit 3
				// plus bit 15.
				if (external_control_picker.SelectedIndex == 0)
				{
					Temp = 8;
				}
				else {
					Temp = 32768 + 8;
				}

				con.RecieveAndCheck(1, 6, DecToHexAddr(48158), (ushort)Temp);
				if (con.FormatCheck == false) external_control_picker.TextColor = Color.Red;
				else external_control_picker.TextColor = Color.Black;

				double Temp_Ans = Convert.ToDouble(ReconnectionTime_Val.Text);
				// The time is sent in hundredths and rounded rather than truncated, so "3.5"
				// becomes 350. Math.Round's default rounding sends an exact .5 hundredth to the
				// even neighbour.
				con.RecieveAndCheck(1, 6, DecToHexAddr(48154), (ushort)Math.Round(Temp_Ans*100)); 
				if (con.FormatCheck == false) ReconnectionTime_Val.TextColor = Color.Red;
				else ReconnectionTime_Val.TextColor = Color.Black; 

				Global.Refresh.Text = "REFRESH";
				Global.run_test_Installer_SET();
				DisplayAlert("", Lang_Display[3], "OK");
			}
			catch (Exception error)
			{

				if ((error.GetType() == Formatexcept.GetType()))
				{
					DisplayAlert(Lang_Output[66], Lang_Output[65], "OK");
				}
				else
				{
					if (Global.firstopen)
					{
						Global.firstopen = false;
						DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
					}


					Global.Refresh.Text = "OFFLINE";

					DisplayAlert("", lang.Lang_Display[15], "ok");

				}

			}

		}

		/// <summary>
		/// Writes the HV mode, two HV voltages (unscaled and truncated) and two HV times (in
		/// rounded hundredths) to 48905 through 48909 in order.
		/// </summary>
		private void FRT_Set_Clicked(object sender, EventArgs e)
		{
			try
			{
				con.RecieveAndCheck(1, 6, DecToHexAddr(48905), (ushort)HV_Mode_picker.SelectedIndex);
				if (con.FormatCheck == false) HV_Mode_picker.TextColor = Color.Red;
				else HV_Mode_picker.TextColor = Color.Black;

				double Temp = Convert.ToDouble(HV_V1_Val.Text);
				con.RecieveAndCheck(1, 6, DecToHexAddr(48906), (ushort)Temp);
				if (con.FormatCheck == false) HV_V1_Val.TextColor = Color.Red;
				else HV_V1_Val.TextColor = Color.Black;


				Temp = Convert.ToDouble(HV_V2_Val.Text);
				con.RecieveAndCheck(1, 6, DecToHexAddr(48907), (ushort)Temp);
				if (con.FormatCheck == false) HV_V2_Val.TextColor = Color.Red;
				else HV_V2_Val.TextColor = Color.Black;

				Temp = Convert.ToDouble(HV_T1_Val.Text);
				// For example, "0.16" becomes Math.Round(16.000…) = 16. Rounding keeps a product
				// such as 15.9999 from being truncated to 15.
				con.RecieveAndCheck(1, 6, DecToHexAddr(48908), (ushort)Math.Round(Temp*100));
				if (con.FormatCheck == false) HV_T1_Val.TextColor = Color.Red;
				else HV_T1_Val.TextColor = Color.Black;

				Temp = Convert.ToDouble(HV_T2_Val.Text);
				con.RecieveAndCheck(1, 6, DecToHexAddr(48909), (ushort)Math.Round(Temp*100));
				if (con.FormatCheck == false) HV_T2_Val.TextColor = Color.Red;
				else HV_T2_Val.TextColor = Color.Black;


				Global.Refresh.Text = "REFRESH";
				Global.run_test_Installer_SET();
				DisplayAlert("", Lang_Display[3], "OK");
			}
			catch (Exception error)
			{

				if ((error.GetType() == Formatexcept.GetType()))
				{
					DisplayAlert(Lang_Output[66], Lang_Output[65], "OK");
				}
				else
				{
					if (Global.firstopen)
					{
						Global.firstopen = false;
						DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
					}


					Global.Refresh.Text = "OFFLINE";

					DisplayAlert("", lang.Lang_Display[15], "ok");

				}

			}

		}





		/// <summary>
		/// Reads one input register and maps bits 3 to 5 of its value to a power-of-ten Scale_W.
		/// Any exception is swallowed, and Scale_W then keeps its previous value.
		/// </summary>
		void Read_Scale_Factor()
		{
			try
			{
				con.RecieveAndCheck(1, 4, 40995, 1);
				// A zero reading skips the switch entirely, so Scale_W stays as it was.
				int Temp_Power = con.bytetovalue(con.recievedata, 1); 
				if (Temp_Power != 0) 
				{
					// Masking with 0x38 and shifting right by 3 isolates a field from 0 to 7. For
					// example, 26 (0x1A) & 0x38 = 0x18, and 0x18 shifted right by 3 gives 3, so
					// Scale_W becomes 10. Each step from 1 to 7 multiplies the scale by ten,
					// starting at 0.1.
					switch ((Temp_Power & 0x38) >> 3)
					{
						case 1:
							Scale_W = 0.1;
							break;
						case 2:
							Scale_W = 1;
							break;
						case 3:
							Scale_W = 10;
							break;
						case 4:
							Scale_W = 100;
							break;
						case 5:
							Scale_W = 1000;
							break;
						case 6:
							Scale_W = 10000;
							break;
						case 7:
							Scale_W = 100000;
							break;
						// A field value of 0, for example a reading of 0x07, is the only case that
						// reaches this default, and it gives 1.
						default:
							Scale_W = 1;
							break;
					}
				}

			}
			catch { }
		}




		private void PRUFR_Mode_pickerSelectedIndexChanged(object sender, EventArgs e)
		{

		}

		private void Q_U_K_Factor_pickerSelectedIndexChanged(object sender, EventArgs e)
		{

		}

		private void HV_Mode_pickerSelectedIndexChanged(object sender, EventArgs e)
		{

		}

		private void Q_U_Power_Type_pickerSelectedIndexChanged(object sender, EventArgs e)
		{


		}


		/// <summary>
		/// Returning true tells Xamarin.Forms the back press has been handled, so the hardware back
		/// button never leaves this page.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			return true;
		}
	}
}
