/*
 * Handles three update buttons on the settings page. Each handler reads text boxes or pickers and
 * scales each number into an unsigned 16-bit value. It then passes that value, with a fixed
 * register number from SET_address, to con.RecieveAndCheck, one field at a time, and colours the
 * field red or black from con.FormatCheck. When every field has gone through, the Refresh label
 * becomes "REFRESH", Global.run_test_Installer_SET runs and a confirmation alert appears; the
 * active-power handler also reads four values back into display boxes. Any exception stops the
 * sequence part-way: one of the same type as Formatexcept gives an input-error alert, and anything
 * else sets the label to "OFFLINE" and shows an error, plus an alert that Global.firstopen limits
 * to once.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace Modbusbutton3
{
	public partial class SettingPage : ContentPage
	{
		private void TapHomePage(object sender, EventArgs args)
		{
		}

		//Decimal型をHex型に変換する関数（2017.8.10）
		private ushort DecToHexAddr(ushort decValue)
		{
			// Formats the value as hex digits and parses those digits back as hex, so the result
			// equals the input: 798 gives "31E", which parses back to 798. Every address therefore
			// reaches con with the same number whether or not it passes through this helper.
			return UInt16.Parse(decValue.ToString("X"), System.Globalization.NumberStyles.HexNumber);
		}

		//当プログラムにおける特殊文字付属アドレスの格納クラス
		public class SET_address
		{
			/// <summary>
			/// Register numbers used as the address argument of con.RecieveAndCheck. PMControl and
			/// PFControl receive a picker index, and the rest receive scaled numbers from the text
			/// boxes or are read back.
			/// </summary>
			public const ushort PMControl = 798;
			public const ushort PFControl = 848;

			//Update Setting
			public const ushort Off_U_Limit_UL = 33552;
			public const ushort Off_U_Time_UL = 33553;
			public const ushort On_U_Limit_UL = 33554;
			public const ushort Off_Sup_U_Limit_UL = 33558;
			public const ushort Off_Sup_U_Time_UL = 33559;
			public const ushort On_Sup_U_Limit_UL = 33560;
			public const ushort Off_Sup_U_Limit_UL2 = 33564;
			public const ushort Off_Sup_U_Time_UL2 = 33565;
			public const ushort On_Sup_U_Limit_UL2 = 33566;

			/// <summary>
			/// The voltage lower-limit triples sit between the upper-limit ones: 33552–33554 upper,
			/// 33555–33557 lower, 33558–33560 upper, 33561–33563 lower, then 33564–33566 for the
			/// second upper set, so upper has three triples and lower only two.
			/// </summary>
			public const ushort Off_U_Limit_LL = 33555;
			public const ushort Off_U_Time_LL = 33556;
			public const ushort On_U_Limit_LL = 33557;
			public const ushort Off_Sup_U_Limit_LL = 33561;
			public const ushort Off_Sup_U_Time_LL = 33562;
			public const ushort On_Sup_U_Limit_LL = 33563;


			//Update Setting
			public const ushort Off_F_Limit_UL = 33568;
			public const ushort Off_F_Time_UL = 33569;
			public const ushort On_F_Limit_UL = 33570;
			public const ushort Off_Sup_F_Limit_UL = 33610;
			public const ushort Off_Sup_F_Time_UL = 33611;
			public const ushort On_Sup_F_Limit_UL = 33612;

			/// <summary>
			/// Frequency addresses run in two blocks: 33568–33573 for the plain limits (upper
			/// triple, then lower) and 33610–33615 for the Sup limits in the same order.
			/// </summary>
			public const ushort Off_F_Limit_LL = 33571;
			public const ushort Off_F_Time_LL = 33572;
			public const ushort On_F_Limit_LL = 33573;
			public const ushort Off_Sup_F_Limit_LL = 33613;
			public const ushort Off_Sup_F_Time_LL = 33614;
			public const ushort On_Sup_F_Limit_LL = 33615;

			public const ushort Pmax_percent = 799;

			public const ushort Ramp_up_time = 864;
			/// <summary>
			/// Gradient_Val (849) and F_StopLimit_PF (850) follow right after PFControl (848),
			/// which is also the start address of the five-value read in AC_Set_Clicked.
			/// </summary>
			public const ushort F_StopLimit_PF = 850;
			public const ushort Gradient_Val = 849;

			/// <summary>
			/// Statism is only read back in AC_Set_Clicked, where it is shown in tenths; no handler
			/// here writes it.
			/// </summary>
			public const ushort Statism = 866;

		}


		/// <summary>
		/// Compares the four language arrays by length in a chain (EN–DE, DE–FR, FR–JP). The alert
		/// shows only when some neighbouring pair differs, and when all four lengths match the
		/// method shows nothing.
		/// </summary>
		private void Check_Language_Array()
		{
			try
			{
				// If any array is null, reading Length throws, and the bare catch shows the same
				// message with an "OK!" button; that button text is the only thing that tells the
				// two paths apart.
				if (Lang_EN.Length != Lang_DE.Length ||
					Lang_DE.Length != Lang_FR.Length ||
					Lang_FR.Length != Lang_JP.Length)
				{
					//通常処理
					DisplayAlert("", "Language loading complete", "OK");
				}
			}
			catch
			{
				//通常処理
				DisplayAlert("", "Language loading complete", "OK!");
			}
		}



        //***************UpdateSettingボタンのイベント処理****************
        private void UAC_Set_Btn_Clicked(object sender, System.EventArgs e)
        {
            // Fields are parsed and sent one after another inside one try, so a bad entry stops
            // the sequence at that field. Every earlier value has already gone to con, later ones
            // are never sent, and the refresh and success alert below are skipped.
            try
            {

                //通常処理
                //(電圧上限切)
                double TextVal = Convert.ToDouble(U_High_Off_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.Off_U_Limit_UL), (ushort)(TextVal * 10));
                // FormatCheck is read straight after its own call and colours only this box, red
                // when false, so each box shows the result of its own latest send.
                if (!con.FormatCheck)
                    U_High_Off_Val.TextColor = Color.Red;
                else { U_High_Off_Val.TextColor = Color.Black; }

                //(電圧上限切時)
                TextVal = Convert.ToDouble(U_High_Off_T_Val.Text);
                // Trip times go in hundredths, so 0.2 becomes 20, and digits past two decimals are
                // rounded.
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.Off_U_Time_UL), (ushort)Math.Round(TextVal * 100));
                if (!con.FormatCheck)
                    U_High_Off_T_Val.TextColor = Color.Red;
                else { U_High_Off_T_Val.TextColor = Color.Black; }


                //(電圧上限入) 
                TextVal = Convert.ToDouble(U_High_On_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.On_U_Limit_UL), (ushort)(TextVal * 10));
                if (!con.FormatCheck)
                    U_High_On_Val.TextColor = Color.Red;
                else
                { U_High_On_Val.TextColor = Color.Black; }



                //(電圧上制限切)
                TextVal = Convert.ToDouble(U_High_Off_Slow_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.Off_Sup_U_Limit_UL), (ushort)(TextVal * 10));
                if (!con.FormatCheck)
                    U_High_Off_Slow_Val.TextColor = Color.Red;
                else
                    U_High_Off_Slow_Val.TextColor = Color.Black;


                //(電圧上制限切時)
                TextVal = Convert.ToDouble(U_High_Off_Slow_T_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.Off_Sup_U_Time_UL), (ushort)Math.Round(TextVal * 100));
                if (!con.FormatCheck)
                    U_High_Off_Slow_T_Val.TextColor = Color.Red;
                else
                    U_High_Off_Slow_T_Val.TextColor = Color.Black;


                //(電圧上制入)
                TextVal = Convert.ToDouble(U_High_On_Slow_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.On_Sup_U_Limit_UL), (ushort)(TextVal * 10));

                if (!con.FormatCheck)
                    U_High_On_Slow_Val.TextColor = Color.Red;
                else
                    U_High_On_Slow_Val.TextColor = Color.Black;


                //(電圧上制限切2)
                TextVal = Convert.ToDouble(U_High_Off_Slow_2_Val.Text);
                // The second upper set (the …UL2 fields) has no lower-limit counterpart, so the
                // lower section below sends six values instead of nine.
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.Off_Sup_U_Limit_UL2), (ushort)(TextVal * 10));

                if (!con.FormatCheck)
                    U_High_Off_Slow_2_Val.TextColor = Color.Red;
                else
                    U_High_Off_Slow_2_Val.TextColor = Color.Black;


                //(電圧上制限切時2)
                TextVal = Convert.ToDouble(U_High_Off_Slow_T_2_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.Off_Sup_U_Time_UL2), (ushort)Math.Round(TextVal * 100));
                if (!con.FormatCheck)
                    U_High_Off_Slow_T_2_Val.TextColor = Color.Red;
                else
                    U_High_Off_Slow_T_2_Val.TextColor = Color.Black;


                //(電圧上制入2)
                TextVal = Convert.ToDouble(U_High_On_Slow_2_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.On_Sup_U_Limit_UL2), (ushort)(TextVal * 10));
                if (!con.FormatCheck)
                    U_High_On_Slow_2_Val.TextColor = Color.Red;
                else
                    U_High_On_Slow_2_Val.TextColor = Color.Black;


                //(電圧下制限切)
                TextVal = Convert.ToDouble(U_Low_Off_Val.Text);
                // Lower-limit fields use the same scaling as the upper ones: limits in tenths with
                // truncation, times in hundredths with rounding.
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.Off_U_Limit_LL), (ushort)(TextVal * 10));
                if (!con.FormatCheck)
                    U_Low_Off_Val.TextColor = Color.Red;
                else
                    U_Low_Off_Val.TextColor = Color.Black;


                //(電圧下制限切時)
                TextVal = Convert.ToDouble(U_Low_Off_T_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.Off_U_Time_LL), (ushort)Math.Round(TextVal * 100));
                if (!con.FormatCheck)
                    U_Low_Off_T_Val.TextColor = Color.Red;
                else
                    U_Low_Off_T_Val.TextColor = Color.Black;


                //(電圧下制)
                TextVal = Convert.ToDouble(U_Low_On_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.On_U_Limit_LL), (ushort)(TextVal * 10));

                if (!con.FormatCheck)
                    U_Low_On_Val.TextColor = Color.Red;
                else
                    U_Low_On_Val.TextColor = Color.Black;


                //(電圧下制限切)
                TextVal = Convert.ToDouble(U_Low_Off_Slow_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.Off_Sup_U_Limit_LL), (ushort)(TextVal * 10));

                if (!con.FormatCheck)
                    U_Low_Off_Slow_Val.TextColor = Color.Red;
                else
                    U_Low_Off_Slow_Val.TextColor = Color.Black;


                //(電圧下制限切時)
                TextVal = Convert.ToDouble(U_Low_Off_Slow_T_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.Off_Sup_U_Time_LL), (ushort)Math.Round(TextVal * 100));
                if (!con.FormatCheck)
                    U_Low_Off_Slow_T_Val.TextColor = Color.Red;
                else
                    U_Low_Off_Slow_T_Val.TextColor = Color.Black;


                //(電圧下制入)
                TextVal = Convert.ToDouble(U_Low_On_Slow_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.On_Sup_U_Limit_LL), (ushort)(TextVal * 10));

                if (!con.FormatCheck)
                    U_Low_On_Slow_Val.TextColor = Color.Red;
                else
                    U_Low_On_Slow_Val.TextColor = Color.Black;


                //REFRESHボタンの表示をON-LINEに変更
                Global.Refresh.Text = "REFRESH";

                // Reached only when none of the fifteen sends threw; the Refresh label is already
                // set to "REFRESH" before this runs.
                Global.run_test_Installer_SET();

                // DisplayAlert returns a Task that is not awaited, so the handler returns while
                // the alert is still on screen. The success text comes from Lang_Display, while
                // the error path below reads lang.Lang_Display.
                DisplayAlert("", Lang_Display[3], "OK");//OK

            }
            catch (Exception ex)
            {
                // GetType equality matches only the exact runtime type of Formatexcept, so a
                // subclass of that type falls into the else branch. In this branch Refresh is left
                // as it was, and Lang_Output[66] is the title and [65] the message.
                if (ex.GetType() == Formatexcept.GetType())
                    DisplayAlert(Lang_Output[66], Lang_Output[65], "OK");
                else
                {
                    // Clearing Global.firstopen here means the three-part alert built from
                    // lang.Lang_Display[0], [1] and [2] appears only on the first non-format
                    // failure.
                    if (Global.firstopen == true)
                    {
                        Global.firstopen = false;
                        DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                    }
                    //REFRESHボタンの表示をOFF-LINEに変更
                    Global.Refresh.Text = "OFFLINE";

                    // Shown on every non-format failure, after the one-time alert when that fires;
                    // neither alert is awaited, so both can be queued together.
                    DisplayAlert("", lang.Lang_Display[15], "ok"); // OK
                }
            }
        }


        //****＜周波数遮断管理> FrequencyAutoControlボタン仕様*************
        //********UpdateSettingボタン仕様************
        private void FAC_Set_Btn_Clicked(object sender, System.EventArgs e)
        {
            //通常処理
            try
            {
                //(周波数上限切)
                double TextVal = Convert.ToDouble(F_High_Off_Val.Text);
                // Frequencies go in hundredths, so 50.2 becomes 5020. Digits past two decimals are
                // rounded.
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.Off_F_Limit_UL), (ushort)Math.Round(TextVal * 100));
                if (!con.FormatCheck)
                    F_High_Off_Val.TextColor = Color.Red;
                else
                    F_High_Off_Val.TextColor = Color.Black;


                //(周波数上限切時)
                TextVal = Convert.ToDouble(F_High_Off_T_Val.Text);
                // Math.Round uses banker's rounding by default, so an exact half goes to the even
                // number: 0.125 becomes 12.5 and then 12, not 13.
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.Off_F_Time_UL), (ushort)Math.Round(TextVal * 100));
                if (!con.FormatCheck)
                    F_High_Off_T_Val.TextColor = Color.Red;
                else
                    F_High_Off_T_Val.TextColor = Color.Black;


                //(周波数上限入)
                TextVal = Convert.ToDouble(F_High_On_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.On_F_Limit_UL), (ushort)Math.Round(TextVal * 100));
                if (!con.FormatCheck)
                    F_High_On_Val.TextColor = Color.Red;
                else
                    F_High_On_Val.TextColor = Color.Black;


                //(周波数上制限切UL)
                TextVal = Convert.ToDouble(F_High_Off_Slow_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.Off_Sup_F_Limit_UL), (ushort)Math.Round(TextVal * 100));
                if (!con.FormatCheck)
                    F_High_Off_Slow_Val.TextColor = Color.Red;
                else
                    F_High_Off_Slow_Val.TextColor = Color.Black;


                //(周波数上制限切時UL)
                TextVal = Convert.ToDouble(F_High_Off_Slow_T_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.Off_Sup_F_Time_UL), (ushort)Math.Round(TextVal * 100));
                if (!con.FormatCheck)
                    F_High_Off_Slow_T_Val.TextColor = Color.Red;
                else
                    F_High_Off_Slow_T_Val.TextColor = Color.Black;


                //(周波数上制入UL)
                TextVal = Convert.ToDouble(F_High_On_Slow_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.On_Sup_F_Limit_UL), (ushort)Math.Round(TextVal * 100));
                if (!con.FormatCheck)
                    F_High_On_Slow_Val.TextColor = Color.Red;
                else
                    F_High_On_Slow_Val.TextColor = Color.Black;


                //(周波数下制限切LL)
                TextVal = Convert.ToDouble(F_Low_Off_Val.Text);
                // The lower frequency section mirrors the upper one: limit, time and on value,
                // then the Sup triple, all in rounded hundredths.
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.Off_F_Limit_LL), (ushort)Math.Round(TextVal * 100));
                if (!con.FormatCheck)
                    F_Low_Off_Val.TextColor = Color.Red;
                else
                    F_Low_Off_Val.TextColor = Color.Black;


                //(周波数下限切時)
                TextVal = Convert.ToDouble(F_Low_Off_T_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.Off_F_Time_LL), (ushort)Math.Round(TextVal * 100));
                if (!con.FormatCheck)
                    F_Low_Off_T_Val.TextColor = Color.Red;
                else
                    F_Low_Off_T_Val.TextColor = Color.Black;


                //(周波数下入)
                TextVal = Convert.ToDouble(F_Low_On_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.On_F_Limit_LL), (ushort)Math.Round(TextVal * 100));
                if (!con.FormatCheck)
                    F_Low_On_Val.TextColor = Color.Red;
                else
                    F_Low_On_Val.TextColor = Color.Black;


                //(周波数下制限切LL)
                TextVal = Convert.ToDouble(F_Low_Off_Slow_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.Off_Sup_F_Limit_LL), (ushort)Math.Round(TextVal * 100));
                if (!con.FormatCheck)
                    F_Low_Off_Slow_Val.TextColor = Color.Red;
                else
                    F_Low_Off_Slow_Val.TextColor = Color.Black;


                //(周波数下制限切時LL)
                TextVal = Convert.ToDouble(F_Low_Off_Slow_T_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.Off_Sup_F_Time_LL), (ushort)Math.Round(TextVal * 100));
                if (!con.FormatCheck)
                    F_Low_Off_Slow_T_Val.TextColor = Color.Red;
                else
                    F_Low_Off_Slow_T_Val.TextColor = Color.Black;


                //(周波数下制入LL)
                TextVal = Convert.ToDouble(F_Low_On_Slow_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.On_Sup_F_Limit_LL), (ushort)Math.Round(TextVal * 100));
                if (!con.FormatCheck)
                    F_Low_On_Slow_Val.TextColor = Color.Red;
                else
                    F_Low_On_Slow_Val.TextColor = Color.Black;


                //Upper Limit Warning Values


                //周波数上制限切UL   
                TextVal = Convert.ToDouble(F_High_Off_Slow_Val.Text);
                // The four Sup limit fields are sent a second time here, from the same boxes to
                // the same addresses as above, so each goes out twice per click and its colour
                // reflects the second call. The Sup times are not repeated.
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.Off_Sup_F_Limit_UL), (ushort)Math.Round(TextVal * 100));
                if (!con.FormatCheck)
                    F_High_Off_Slow_Val.TextColor = Color.Red;
                else
                    F_High_Off_Slow_Val.TextColor = Color.Black;


                //周波数上制入UL
                TextVal = Convert.ToDouble(F_High_On_Slow_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.On_Sup_F_Limit_UL), (ushort)Math.Round(TextVal * 100));
                if (!con.FormatCheck)
                    F_High_On_Slow_Val.TextColor = Color.Red;
                else
                    F_High_On_Slow_Val.TextColor = Color.Black;



                //周波数下制限切LL
                TextVal = Convert.ToDouble(F_Low_Off_Slow_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.Off_Sup_F_Limit_LL), (ushort)Math.Round(TextVal * 100));
                if (!con.FormatCheck)
                    F_Low_Off_Slow_Val.TextColor = Color.Red;
                else
                    F_Low_Off_Slow_Val.TextColor = Color.Black;


                //周波数下制入LL
                TextVal = Convert.ToDouble(F_Low_On_Slow_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.On_Sup_F_Limit_LL), (ushort)Math.Round(TextVal * 100));
                if (!con.FormatCheck)
                    F_Low_On_Slow_Val.TextColor = Color.Red;
                else
                    F_Low_On_Slow_Val.TextColor = Color.Black;

                //REFRESHボタンの表示をON-LINEに変更
                Global.Refresh.Text = "REFRESH";

                // Reached only when all sixteen calls above finished without an exception.
                Global.run_test_Installer_SET();
                DisplayAlert("", Lang_Display[3], "OK");//OK

            }
            catch (Exception ex)
            {
                // Same error handling as the voltage handler: format-type exceptions get the input
                // alert, and anything else sets "OFFLINE" and shows the offline message.
                if (ex.GetType() == Formatexcept.GetType())
                    DisplayAlert(Lang_Output[66], Lang_Output[65], "OK");
                else
                {
                    if (Global.firstopen == true)
                    {
                        Global.firstopen = false;
                        DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                    }
                    //REFRESHボタンの表示をOFF-LINEに変更
                    Global.Refresh.Text =  "OFFLINE";
                    DisplayAlert("", lang.Lang_Display[15], "ok");
                }
            }
        }

        //＜アクティブ電力出力> のacボタン仕様
        private void AC_Set_Clicked(object sender, System.EventArgs e)
        {

            // Writes seven values, then refreshes, then reads four values into display boxes, all
            // within one try. A failure during the read-back lands in the catch after every write
            // has already gone out, so the user sees the offline message even though the settings
            // were sent.
            try
            {

                //PM_Mode_Picker
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.PMControl), (ushort)(PM_Mode_picker.SelectedIndex));
                // The value sent just above is the picker's SelectedIndex, the position of the
                // chosen item. With nothing chosen it is -1, which the default unchecked cast
                // turns into 65535. The same holds for PF_Mode_picker below.
                if (!con.FormatCheck)
                    PM_Mode_picker.TextColor = Color.Red;
                else
                    PM_Mode_picker.TextColor = Color.Black;


                //PF_Mode_Picker
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.PFControl), (ushort)(PF_Mode_picker.SelectedIndex));
                if (!con.FormatCheck)
                    PF_Mode_picker.TextColor = Color.Red;
                else
                    PF_Mode_picker.TextColor = Color.Black;


                //PM_percent_Values
                double TextVal = Convert.ToDouble(PM_percent_Val.Text);
                // Multiplying by 1 keeps the unit, and the cast drops any fraction, so 80.9
                // becomes 80. The ramp time and gradient below are handled the same way.
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.Pmax_percent), (ushort)(TextVal * 1));
                if (!con.FormatCheck)
                    PM_percent_Val.TextColor = Color.Red;
                else
                    PM_percent_Val.TextColor = Color.Black;


                //Ramp Up power Values
                TextVal = Convert.ToDouble(Ramp_Up_Power_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.Ramp_up_time), (ushort)(TextVal * 1));
                if (!con.FormatCheck)
                    Ramp_Up_Power_Val.TextColor = Color.Red;
                else
                    Ramp_Up_Power_Val.TextColor = Color.Black;


                //F-start values
                TextVal = Convert.ToDouble(F_Start_Val.Text);
                // The F-start box is written to F_StopLimit_PF in rounded hundredths, the same
                // scaling as the frequency limits, so 50.2 becomes 5020.
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.F_StopLimit_PF), (ushort)Math.Round(TextVal * 100));
                if (!con.FormatCheck)
                    F_Start_Val.TextColor = Color.Red;
                else
                    F_Start_Val.TextColor = Color.Black;


                //Gradient values
                TextVal = Convert.ToDouble(Gradient_Val.Text);
                // The address goes in without DecToHexAddr; since that helper returns its input,
                // 849 reaches con either way.
                con.RecieveAndCheck(1, 6, SET_address.Gradient_Val, (ushort)(TextVal * 1));
                if (!con.FormatCheck)
                    Gradient_Val.TextColor = Color.Red;
                else
                    Gradient_Val.TextColor = Color.Black;


                //Frequency Upper limit values
                TextVal = Convert.ToDouble(F_High_Off_Val2.Text);
                // This box writes the same register as F_High_Off_Val in FAC_Set_Clicked, so
                // whichever of the two buttons is pressed last sets Off_F_Limit_UL.
                con.RecieveAndCheck(1, 6, DecToHexAddr(SET_address.Off_F_Limit_UL), (ushort)Math.Round(TextVal * 100));
                if (!con.FormatCheck)
                    F_High_Off_Val2.TextColor = Color.Red;
                else
                    F_High_Off_Val2.TextColor = Color.Black;


                //*値変更してから、再度画面が読み込まれるようにする。
                Global.Refresh.Text = "REFRESH";

                // Runs before the read-back below, so the values shown afterwards are read after
                // all the writes and after this call.
                Global.run_test_Installer_SET();

                //値取得先送り値


                //Stop load values
                con.RecieveAndCheck(1, 3, DecToHexAddr(SET_address.PFControl), 5);
                // The call above passes 3 instead of 6, the PFControl address and a count of 5.
                // Only indexes 4 and 5 of con.recievedata are used, each divided by 100.0, so a
                // raw 4980 shows as 49.8.
                F_Stop_Val.Text = (bytetovalue(con.recievedata, 4) / 100.0).ToString();
                F_Rec_Val.Text = (bytetovalue(con.recievedata, 5) / 100.0).ToString();


                //Statism
                con.RecieveAndCheck(1, 3, DecToHexAddr(SET_address.Statism), 1);
                // Count 1 is read with index 1, and the value comes back in tenths, so a raw 50
                // shows as 5. No FormatCheck is checked for any of these reads.
                Statism_Val.Text = (bytetovalue(con.recievedata, 1) / 10.0).ToString();


                //Pmin
                con.RecieveAndCheck(1, 3, (ushort)48652, 1);
                // Pmin is read from a literal address that is not in SET_address. Dividing by 1.0
                // only turns the raw value into a double before ToString, so 30 shows as "30".
                Pmin_Val.Text = (bytetovalue(con.recievedata, 1) / 1.0).ToString();

                // The success alert comes only after the reads as well, so it means that both the
                // writes and the read-back completed.
                DisplayAlert("", Lang_Display[3], "OK");//OK

            }
            catch (Exception ex)
            {
                if (ex.GetType() == Formatexcept.GetType())
                    DisplayAlert(Lang_Output[66], Lang_Output[65], "OK");
                else
                {
                    if (Global.firstopen == true)
                    {
                        Global.firstopen = false;
                        // This uses the same firstopen flag as the other two handlers, so the
                        // one-time alert appears at most once across all three buttons, not once
                        // per button.
                        DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                    }
                    //REFRESHボタンの表示をOFF-LINEに変更
                    Global.Refresh.Text = "OFFLINE";

                    // The read-back boxes keep their earlier text on this path, because the
                    // failure came before they were assigned or during their assignment.
                    DisplayAlert("", lang.Lang_Display[15], "ok");
                }
            }
        }
    }
}
