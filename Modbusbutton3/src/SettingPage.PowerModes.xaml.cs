/*
 * Sends a mode code and the parameters of that mode from the page's pickers and entries through
 * con.RecieveAndCheck, one register address per value. After each call it colours that control red
 * or black from con.FormatCheck. The picker handlers at the end keep a sign flag (-1 or 1) per
 * value in shared fields. RP_Set_Clicked reads those flags when Set is pressed to decide whether a
 * value goes out as a 16-bit two's-complement negative; a flag holding neither value sends the
 * entry to the error branch instead. Parse and connection errors end in one catch, which tells a
 * format error apart from the rest and shows every other failure as offline.
 */
using System;
using Xamarin.Forms;

namespace Modbusbutton3
{
    public partial class SettingPage : ContentPage
    {
        /// <summary>
        /// Works in three stages. First it matches the selected mode text against the localized
        /// labels in Lang_Output and sends the matching mode code to address 33616. Then the branch
        /// for that mode parses and sends its own entries. Last, every mode except the one sent as
        /// code 0 also sends the delay time. Any exception stops the sends that remain, but values
        /// already sent stay sent.
        /// </summary>
        private void RP_Set_Clicked(object sender, EventArgs e)
        {
            try
            {
                // string.Compare with two strings compares by the current culture, so a picker
                // item must equal its Lang_Output label exactly. A null SelectedItem throws here
                // and ends in the catch's offline branch.
                if (string.Compare(RP_MODE_picker.SelectedItem.ToString() , Lang_Output[54]) == 0)
                {
                    // The mode code is sent before any parameter is parsed. A bad entry later on
                    // therefore leaves the new mode already sent with only some of its parameters.
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33616), 0);
                }
                else if (string.Compare(RP_MODE_picker.SelectedItem.ToString(), Lang_Output[57]) == 0)
                {
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33616), 1);
                }
                else if (string.Compare(RP_MODE_picker.SelectedItem.ToString(), Lang_Output[58]) == 0)
                {
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33616), 2);
                }
                else if (string.Compare(RP_MODE_picker.SelectedItem.ToString(), Lang_Output[59]) == 0)
                {
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33616), 3);
                }
                else if (string.Compare(RP_MODE_picker.SelectedItem.ToString(), Lang_Output[60]) == 0)
                {
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33616), 4);
                }
                else if (string.Compare(RP_MODE_picker.SelectedItem.ToString(), Lang_Output[131]) == 0)
                {
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33616), 5);
                }
                else if (string.Compare(RP_MODE_picker.SelectedItem.ToString(), Lang_Output[132]) == 0)
                {
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33616), 6);
                }
                else if (string.Compare(RP_MODE_picker.SelectedItem.ToString(), Lang_Output[133]) == 0)
                {
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33616), 7);
                }
                else if (string.Compare(RP_MODE_picker.SelectedItem.ToString(), Lang_Output[76]) == 0)
                {
                    // Code 9 pairs with the Lang_Output[76] branch below, which writes to the
                    // separate 488xx address block.
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33616), 9);
                }

                // If no label matched above, no call was made, and this colour follows whatever
                // FormatCheck still held from an earlier call.
                if (con.FormatCheck == false)
                {
                    RP_MODE_picker.TextColor = Color.Red;
                }
                else
                {
                    RP_MODE_picker.TextColor = Color.Black;
                }

                // Vout16 holds integer entries and Vout_Dou decimal ones; both are reused for each
                // value in turn.
                Int16 Vout16;
                double Vout_Dou;
                //SETTING FOR COS SETPOINT
                if (string.Compare(RP_MODE_picker.SelectedItem.ToString(), Lang_Output[57]) == 0)
                {
                    // Convert.ToInt16 throws FormatException for text that is not a number and
                    // OverflowException for values outside -32768..32767; either one jumps to the
                    // catch below.
                    Vout16 = Convert.ToInt16(cos_Val.Text);
                    // Flag -1 sends the value as a negative number in 16-bit two's complement, so
                    // 90 becomes 0x10000 - 90 = 65446 (0xFFA6). Flag 1 sends it unchanged. Only
                    // 80..100 is accepted in either case.
                    if (cos_CapIns_flag == -1 && Vout16 >= 80 && Vout16 <= 100)
                    {
                        con.RecieveAndCheck(1, 6, DecToHexAddr(33617), (UInt16)(0x10000 - Vout16));
                        if (con.FormatCheck == false)
                        {
                            cos_Val.TextColor = Color.Red;
                        }
                        else
                        {
                            cos_Val.TextColor = Color.Black;
                        }
                    }
                    else if (cos_CapIns_flag == 1 && Vout16 >= 80 && Vout16 <= 100)
                    {
                        con.RecieveAndCheck(1, 6, DecToHexAddr(33617), (UInt16)Vout16);
                        if (con.FormatCheck == false)
                        {
                            cos_Val.TextColor = Color.Red;
                        }
                        else
                        {
                            cos_Val.TextColor = Color.Black;
                        }
                    }
                    else
                    {
                        // Reached when the value is out of range or the flag is neither -1 nor 1.
                        // Nothing is sent for this value, and the entry's text is replaced with
                        // Lang_Output[68]. This branch does not throw, so the handler goes on and
                        // still shows the success alert at the end.
                        cos_Val.TextColor = Color.Red;

                        cos_Val.Text = Lang_Output[68];
                    }
                }
                else if (string.Compare(RP_MODE_picker.SelectedItem.ToString(), Lang_Output[58]) == 0)
                {
                    // This mode sends four values, to 33619, 33622, 33620 and 33621 in that order.
                    // The two cos limits follow the same sign and 80..100 rules as above; the two
                    // power values get no sign flag or range check.
                    Vout16 = Convert.ToInt16(Upper_Val.Text);

                    if (cosP_Upper_CapIns_flag == -1 && Vout16 >= 80 && Vout16 <= 100)
                    {
                        con.RecieveAndCheck(1, 6, DecToHexAddr(33619), (UInt16)(0x10000 - Vout16));
                        if (con.FormatCheck == false)
                        {
                            Upper_Val.TextColor = Color.Red;
                        }
                        else
                        {
                            Upper_Val.TextColor = Color.Black;
                        }
                    }
                    else if (cosP_Upper_CapIns_flag == 1 && Vout16 >= 80 && Vout16 <= 100)
                    {
                        con.RecieveAndCheck(1, 6, DecToHexAddr(33619), (UInt16)Vout16);
                        if (con.FormatCheck == false)
                        {
                            Upper_Val.TextColor = Color.Red;
                        }
                        else
                        {
                            Upper_Val.TextColor = Color.Black;
                        }
                    }
                    else
                    {
                        Upper_Val.TextColor = Color.Red;
                        Upper_Val.Text = Lang_Output[68];
                    }
                    // The value is cast straight to UInt16 with no check, so a negative entry such
                    // as -5 goes out as 65531.
                    Vout16 = Convert.ToInt16(cosP_LowerPower_Val.Text);
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33622), (UInt16)Vout16);
                    if (con.FormatCheck == false)
                    {
                        cosP_LowerPower_Val.TextColor = Color.Red;
                    }
                    else
                    {
                        cosP_LowerPower_Val.TextColor = Color.Black;
                    }
                    // The lower limit follows the upper one's pattern, but it uses
                    // cosP_Lower_CapIns_flag and address 33620.
                    Vout16 = Convert.ToInt16(Lower_Val.Text);
                    if (cosP_Lower_CapIns_flag == -1 && Vout16 >= 80 && Vout16 <= 100)
                    {
                        con.RecieveAndCheck(1, 6, DecToHexAddr(33620), (UInt16)(0x10000 - Vout16));
                        if (con.FormatCheck == false)
                        {
                            Lower_Val.TextColor = Color.Red;
                        }
                        else
                        {
                            Lower_Val.TextColor = Color.Black;
                        }
                    }
                    else if (cosP_Lower_CapIns_flag == 1 && Vout16 >= 80 && Vout16 <= 100)
                    {
                        con.RecieveAndCheck(1, 6, DecToHexAddr(33620), (UInt16)Vout16);
                        if (con.FormatCheck == false)
                        {
                            Lower_Val.TextColor = Color.Red;
                        }
                        else
                        {
                            Lower_Val.TextColor = Color.Black;
                        }
                    }
                    else
                    {
                        Lower_Val.TextColor = Color.Red;
                        Lower_Val.Text = Lang_Output[68];
                    }
                    Vout16 = Convert.ToInt16(cosP_UpperPower_Val.Text);
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33621), (UInt16)Vout16);
                    if (con.FormatCheck == false)
                    {
                        cosP_UpperPower_Val.TextColor = Color.Red;
                    }
                    else
                    {
                        cosP_UpperPower_Val.TextColor = Color.Black;
                    }


                }
                else if (string.Compare(RP_MODE_picker.SelectedItem.ToString(), Lang_Output[59]) == 0)
                {
                    // Fixed Q accepts 0..60. With flag -1 and a value of 0, 0x10000 - 0 = 65536
                    // does not fit in 16 bits. The cast, unchecked by default, wraps it to 0,
                    // which is the same as sending +0.
                    Vout16 = Convert.ToInt16(Fixed_Q_Val.Text);

                    if (costantQ_CapIns_flag == -1 && Vout16 >= 0 && Vout16 <= 60)
                    {
                        con.RecieveAndCheck(1, 6, DecToHexAddr(33624), (UInt16)(0x10000 - Vout16));
                        if (con.FormatCheck == false)
                        {
                            Fixed_Q_Val.TextColor = Color.Red;
                        }
                        else
                        {
                            Fixed_Q_Val.TextColor = Color.Black;
                        }
                    }
                    else if (costantQ_CapIns_flag == 1 && Vout16 >= 0 && Vout16 <= 60)
                    {
                        con.RecieveAndCheck(1, 6, DecToHexAddr(33624), (UInt16)Vout16);
                        if (con.FormatCheck == false)
                        {
                            Fixed_Q_Val.TextColor = Color.Red;
                        }
                        else
                        {
                            Fixed_Q_Val.TextColor = Color.Black;
                        }
                    }
                    else
                    {
                        Fixed_Q_Val.TextColor = Color.Red;
                        Fixed_Q_Val.Text = Lang_Output[69];
                    }
                }
                else if (string.Compare(RP_MODE_picker.SelectedItem.ToString(), Lang_Output[60]) == 0 ||
                    string.Compare(RP_MODE_picker.SelectedItem.ToString(), Lang_Output[131]) == 0 ||
                    string.Compare(RP_MODE_picker.SelectedItem.ToString(), Lang_Output[132]) == 0 ||
                    string.Compare(RP_MODE_picker.SelectedItem.ToString(), Lang_Output[133]) == 0)
                {
                    // One set of entries serves four labels (mode codes 4 to 7). It sends two
                    // percentages, each limited to 0..53 with its own sign flag, then five decimal
                    // entries.
                    Vout16 = Convert.ToInt16(Upper_per_Val.Text);

                    if (QU_UP_CapIns_flag == -1 && Vout16 >= 0 && Vout16 <= 53)
                    {
                        con.RecieveAndCheck(1, 6, DecToHexAddr(33626), (UInt16)(0x10000 - Vout16));
                        if (con.FormatCheck == false)
                        {
                            Upper_per_Val.TextColor = Color.Red;
                        }
                        else
                        {
                            Upper_per_Val.TextColor = Color.Black;
                        }

                    }
                    else if (QU_UP_CapIns_flag == 1 && Vout16 >= 0 && Vout16 <= 53)
                    {
                        con.RecieveAndCheck(1, 6, DecToHexAddr(33626), (UInt16)Vout16);
                        if (con.FormatCheck == false)
                        {
                            Upper_per_Val.TextColor = Color.Red;
                        }
                        else
                        {
                            Upper_per_Val.TextColor = Color.Black;
                        }

                    }
                    else
                    {
                        Upper_per_Val.TextColor = Color.Red;

                        Upper_per_Val.Text = Lang_Output[70];
                    }
                    Vout16 = Convert.ToInt16(Lower_per_Val.Text);

                    if (QU_LW_CapIns_flag == -1 && Vout16 >= 0 && Vout16 <= 53)
                    {
                        con.RecieveAndCheck(1, 6, DecToHexAddr(33627), (UInt16)(0x10000 - Vout16));
                        if (con.FormatCheck == false)
                        {
                            Lower_per_Val.TextColor = Color.Red;
                        }
                        else
                        {
                            Lower_per_Val.TextColor = Color.Black;
                        }

                    }
                    else if (QU_LW_CapIns_flag == 1 && Vout16 >= 0 && Vout16 <= 53)
                    {
                        con.RecieveAndCheck(1, 6, DecToHexAddr(33627), (UInt16)Vout16);
                        if (con.FormatCheck == false)
                        {
                            Lower_per_Val.TextColor = Color.Red;
                        }
                        else
                        {
                            Lower_per_Val.TextColor = Color.Black;
                        }

                    }
                    else
                    {
                        Lower_per_Val.TextColor = Color.Red;
                        Lower_per_Val.Text = Lang_Output[70];
                    }
                    // Decimals are sent in tenths and truncated, not rounded. For example, 230.5
                    // gives 2305, and any digits past the first decimal are dropped. The send
                    // order follows the entries, so 33629 goes out before 33628.
                    Vout_Dou = Convert.ToDouble(Vmax_Val.Text);
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33629), (UInt16)(Vout_Dou * 10));
                    if (con.FormatCheck == false)
                    {
                        Vmax_Val.TextColor = Color.Red;
                    }
                    else
                    {
                        Vmax_Val.TextColor = Color.Black;
                    }
                    Vout_Dou = Convert.ToDouble(Vmin_Val.Text);
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33628), (UInt16)(Vout_Dou * 10));
                    if (con.FormatCheck == false)
                    {
                        Vmin_Val.TextColor = Color.Red;
                    }
                    else
                    {
                        Vmin_Val.TextColor = Color.Black;
                    }
                    Vout_Dou = Convert.ToDouble(V_Lower_Val.Text);
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33630), (UInt16)(Vout_Dou * 10));
                    if (con.FormatCheck == false)
                    {
                        V_Lower_Val.TextColor = Color.Red;
                    }
                    else
                    {
                        V_Lower_Val.TextColor = Color.Black;
                    }
                    Vout_Dou = Convert.ToDouble(V_Upper_Val.Text);
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33631), (UInt16)(Vout_Dou * 10));
                    if (con.FormatCheck == false)
                    {
                        V_Upper_Val.TextColor = Color.Red;
                    }
                    else
                    {
                        V_Upper_Val.TextColor = Color.Black;
                    }
                    Vout_Dou = Convert.ToDouble(Q_U_Hysteresis_Val.Text);
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33632), (UInt16)(Vout_Dou * 10));
                    if (con.FormatCheck == false)
                    {
                        Q_U_Hysteresis_Val.TextColor = Color.Red;
                    }
                    else
                    {
                        Q_U_Hysteresis_Val.TextColor = Color.Black;
                    }

                }
                else if (string.Compare(RP_MODE_picker.SelectedItem.ToString(), Lang_Output[76]) == 0)
                {
                    // The upper limit is entered as a positive number and sent negated, in
                    // hundredths, as 16-bit two's complement. For example, 0.5 becomes -50, and
                    // 65536 - 50 = 65486. That result is cast to UInt16, stored back in the
                    // double, and cast again at the call.
                    Vout_Dou = Convert.ToDouble(Entry_CosPhi_U_Upper_Limit.Text);
                    Vout_Dou = -Vout_Dou;
                    Vout_Dou = Vout_Dou * 100;
                    Vout_Dou = (UInt16)(0x10000 + Vout_Dou);
                    con.RecieveAndCheck(1, 6, DecToHexAddr(48817), (UInt16)Vout_Dou);
                    if (con.FormatCheck == false)
                    {
                        Entry_CosPhi_U_Upper_Limit.TextColor = Color.Red;
                    }
                    else
                    {
                        Entry_CosPhi_U_Upper_Limit.TextColor = Color.Black;
                    }
                    // The lower limit is not negated, so 0.5 goes out as 50. The cast truncates,
                    // so a product such as 49.9999 would send 49.
                    Vout_Dou = Convert.ToDouble(Entry_CosPhi_U_Lower_Limit.Text);
                    Vout_Dou = Vout_Dou * 100;
                    con.RecieveAndCheck(1, 6, DecToHexAddr(48818), (UInt16)Vout_Dou);
                    if (con.FormatCheck == false)
                    {
                        Entry_CosPhi_U_Lower_Limit.TextColor = Color.Red;
                    }
                    else
                    {
                        Entry_CosPhi_U_Lower_Limit.TextColor = Color.Black;
                    }
                    // Vmax, V1 and V2 are each sent in tenths with the fraction truncated, to
                    // 48820, 48821 and 48822.
                    Vout_Dou = Convert.ToDouble(Entry_CosPhi_U_Vmax.Text);
                    Vout_Dou = Vout_Dou * 10;
                    con.RecieveAndCheck(1, 6, DecToHexAddr(48820), (UInt16)Vout_Dou);
                    if (con.FormatCheck == false)
                    {
                        Entry_CosPhi_U_Vmax.TextColor = Color.Red;
                    }
                    else
                    {
                        Entry_CosPhi_U_Vmax.TextColor = Color.Black;
                    }
                    Vout_Dou = Convert.ToDouble(Entry_CosPhi_U_V1.Text);
                    Vout_Dou = Vout_Dou * 10;
                    con.RecieveAndCheck(1, 6, DecToHexAddr(48821), (UInt16)Vout_Dou);
                    if (con.FormatCheck == false)
                    {
                        Entry_CosPhi_U_V1.TextColor = Color.Red;
                    }
                    else
                    {
                        Entry_CosPhi_U_V1.TextColor = Color.Black;
                    }
                    Vout_Dou = Convert.ToDouble(Entry_CosPhi_U_V2.Text);
                    Vout_Dou = Vout_Dou * 10;
                    con.RecieveAndCheck(1, 6, DecToHexAddr(48822), (UInt16)Vout_Dou);
                    if (con.FormatCheck == false)
                    {
                        Entry_CosPhi_U_V2.TextColor = Color.Red;
                    }
                    else
                    {
                        Entry_CosPhi_U_V2.TextColor = Color.Black;
                    }
                    // The two lock values are sent in whole units; multiplying by 1 leaves the
                    // value as it is, and the cast drops any fraction.
                    Vout_Dou = Convert.ToDouble(Entry_CosPhi_U_P_Lock_In.Text);
                    Vout_Dou = Vout_Dou * 1;
                    con.RecieveAndCheck(1, 6, DecToHexAddr(48823), (UInt16)Vout_Dou);
                    if (con.FormatCheck == false)
                    {
                        Entry_CosPhi_U_P_Lock_In.TextColor = Color.Red;
                    }
                    else
                    {
                        Entry_CosPhi_U_P_Lock_In.TextColor = Color.Black;
                    }
                    Vout_Dou = Convert.ToDouble(Entry_CosPhi_U_P_Lock_Out.Text);
                    Vout_Dou = Vout_Dou * 1;
                    con.RecieveAndCheck(1, 6, DecToHexAddr(48824), (UInt16)Vout_Dou);
                    if (con.FormatCheck == false)
                    {
                        Entry_CosPhi_U_P_Lock_Out.TextColor = Color.Red;
                    }
                    else
                    {
                        Entry_CosPhi_U_P_Lock_Out.TextColor = Color.Black;
                    }
                }

                // Skips the delay for an empty selection and for the mode sent as code 0. Every
                // other label, including one that matched no branch above, still sends it.
                if (string.Compare(RP_MODE_picker.SelectedItem.ToString(), string.Empty) != 0 && string.Compare(RP_MODE_picker.SelectedItem.ToString(), Lang_Output[54]) != 0)
                {
                    Vout_Dou = Convert.ToDouble(DelayTime_Val.Text);
                    // The delay goes out in hundredths using Math.Round, which by default rounds
                    // halves to even. For example, 1.5 gives 150, while 0.125 gives 12.5, which
                    // rounds to 12.
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33633), (UInt16)Math.Round(Vout_Dou * 100));
                    if (con.FormatCheck == false)
                    {
                        DelayTime_Val.TextColor = Color.Red;
                    }
                    else
                    {
                        DelayTime_Val.TextColor = Color.Black;
                    }
                }
                // Reached only when nothing above threw. An out-of-range entry only turns red
                // without throwing, so this runs even when such a value was not sent.
                Global.Refresh.Text = "REFRESH";
                Global.run_test_Installer_SET();
                DisplayAlert("", Lang_Display[3], "OK");
            }
            catch (Exception err)
            {
                // GetType equality matches only the exact runtime type of Formatexcept, not types
                // derived from it. Every other exception, including failures from the connection,
                // goes to the else branch.
                if (err.GetType() == Formatexcept.GetType())
                {
                    DisplayAlert(Lang_Output[66], Lang_Output[65], "OK");
                }
                else
                {
                    // Clearing Global.firstopen makes this first alert show only once, until
                    // something sets the flag again. The offline label and the second alert appear
                    // on every failure of this kind.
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
        /// Empty, so a selection change routed to this handler has no effect.
        /// </summary>
        private void PM_Mode_pickerSelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Empty as well, so this selection change stores nothing.
        /// </summary>
        private void PF_Mode_pickerSelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Index 0 stores -1 and index 1 stores 1. Any other index, such as -1 when nothing is
        /// selected, leaves the previous flag in place. RP_Set_Clicked reads the flag only when Set
        /// is pressed, so it uses whatever was picked last.
        /// </summary>
        private void cos_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
            if (cos_picker.SelectedIndex == 0)//cliclk P-ins
            {
                cos_CapIns_flag = -1;
            }
            else if (cos_picker.SelectedIndex == 1)//click Cap-ins
            {
                cos_CapIns_flag = 1;
            }
        }

        /// <summary>
        /// Gives the same -1/1 mapping for the value sent to 33619 in the mode with code 2.
        /// </summary>
        private void cosP_Upper_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
            if (cosP_Upper_picker.SelectedIndex == 0)//cliclk P-ins
            {
                cosP_Upper_CapIns_flag = -1;
            }
            else if (cosP_Upper_picker.SelectedIndex == 1)//click Cap-ins
            {
                cosP_Upper_CapIns_flag = 1;
            }
        }

        /// <summary>
        /// Gives the same mapping for the value sent to 33620, the lower cos limit of the mode with
        /// code 2.
        /// </summary>
        private void cosP_Lower_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
            if (cosP_Lower_picker.SelectedIndex == 0)//cliclk P-ins
            {
                cosP_Lower_CapIns_flag = -1;
            }
            else if (cosP_Lower_picker.SelectedIndex == 1)//click Cap-ins
            {
                cosP_Lower_CapIns_flag = 1;
            }
        }

        /// <summary>
        /// Gives the same mapping for the fixed Q value sent to 33624. With -1 and an entry of 0,
        /// the value still goes out as 0.
        /// </summary>
        private void Fixed_Q_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
            if (Fixed_Q_picker.SelectedIndex == 0)//cliclk P-ins
            {
                costantQ_CapIns_flag = -1;
            }
            else if (Fixed_Q_picker.SelectedIndex == 1)//click Cap-ins
            {
                costantQ_CapIns_flag = 1;
            }
        }

        /// <summary>
        /// Gives the same mapping for the upper percentage sent to 33626, used by all four labels
        /// with mode codes 4 to 7.
        /// </summary>
        private void QUpper_per_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
            if (QUpper_per_picker.SelectedIndex == 0)//cliclk P-ins
            {
                QU_UP_CapIns_flag = -1;
            }
            else if (QUpper_per_picker.SelectedIndex == 1)//click Cap-ins
            {
                QU_UP_CapIns_flag = 1;
            }
        }

        /// <summary>
        /// Gives the same mapping for the lower percentage sent to 33627, which shares the 0..53
        /// limit with the upper one.
        /// </summary>
        private void QLower_per_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
            if (QLower_per_picker.SelectedIndex == 0)//cliclk P-ins
            {
                QU_LW_CapIns_flag = -1;
            }
            else if (QLower_per_picker.SelectedIndex == 1)//click Cap-ins
            {
                QU_LW_CapIns_flag = 1;
            }
        }





    }
}
