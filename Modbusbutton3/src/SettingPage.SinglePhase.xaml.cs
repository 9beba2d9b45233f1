/*
 * Reads inverter settings through con.RecieveAndCheck into the SettingPage controls, and builds
 * the pickers those settings use. Each request names a start address and a register count and
 * refills the shared con.recievedata buffer. bytetovalue then reads 16-bit big-endian values from
 * that buffer by 1-based position, so each block's fields must be read before the next request
 * overwrites the buffer. The EU path scales raw values into entry text and maps mode codes onto
 * pickers, matching reactive power modes against the Lang_Output entries that Build_RP_Mode_Picker
 * puts into RP_MODE_picker. The JP path hides the unrelated sections, rebuilds fixed value lists
 * and uses each raw value as a picker index.
 */
using System;
using Xamarin.Forms;


namespace Modbusbutton3
{
    public partial class SettingPage : ContentPage
    {
        /// <summary>
        /// Fills the EU single-phase controls block by block, and each block needs its own request.
        /// Divisors set the decimal places: /10.0 gives one decimal and /100.0 gives two, so a raw
        /// 2530 becomes "253" and a raw 5150 / 100.0 becomes "51.5". Any exception, such as the
        /// short-reply exception from bytetovalue, jumps to the empty catch. Every control after
        /// the failing block then keeps whatever it showed before.
        /// </summary>
        public void Read_Single_Phase_EU_Model()
        {
            try
            {
                ////QU Curve
                con.RecieveAndCheck(1, 3, DecToHexAddr(33552), 15);
                // Positions 1 to 15 match the 15 registers requested, in order. Thresholds are in
                // tenths (/10.0), and the _T times are in hundredths (/100.0).
                U_High_Off_Val.Text = ((bytetovalue(con.recievedata, 1)) / (10.0)).ToString();
                U_High_Off_T_Val.Text = ((bytetovalue(con.recievedata, 2)) / (100.0)).ToString();
                U_High_On_Val.Text = ((bytetovalue(con.recievedata, 3)) / (10.0)).ToString();
                U_Low_Off_Val.Text = ((bytetovalue(con.recievedata, 4)) / (10.0)).ToString();
                U_Low_Off_T_Val.Text = ((bytetovalue(con.recievedata, 5)) / (100.0)).ToString();
                U_Low_On_Val.Text = ((bytetovalue(con.recievedata, 6)) / (10.0)).ToString();
                U_High_Off_Slow_Val.Text = ((bytetovalue(con.recievedata, 7)) / (10.0)).ToString();
                U_High_Off_Slow_T_Val.Text = ((bytetovalue(con.recievedata, 8)) / (100.0)).ToString();
                U_High_On_Slow_Val.Text = ((bytetovalue(con.recievedata, 9)) / (10.0)).ToString();
                U_Low_Off_Slow_Val.Text = ((bytetovalue(con.recievedata, 10)) / (10.0)).ToString();
                U_Low_Off_Slow_T_Val.Text = ((bytetovalue(con.recievedata, 11)) / (100.0)).ToString();
                U_Low_On_Slow_Val.Text = ((bytetovalue(con.recievedata, 12)) / (10.0)).ToString();
                U_High_Off_Slow_2_Val.Text = ((bytetovalue(con.recievedata, 13)) / (10.0)).ToString();
                U_High_Off_Slow_T_2_Val.Text = ((bytetovalue(con.recievedata, 14)) / (100.0)).ToString();
                U_High_On_Slow_2_Val.Text = ((bytetovalue(con.recievedata, 15)) / (10.0)).ToString();

                con.RecieveAndCheck(1, 3, DecToHexAddr(48913), 3);
                Uac_Low_off_slow_2_Val.Text = ((bytetovalue(con.recievedata, 1)) / (10.0)).ToString();
                Uac_Low_off_slow_time_2_Val.Text = ((bytetovalue(con.recievedata, 2)) / (100.0)).ToString();
                Uac_Low_on_slow_2_Val.Text = ((bytetovalue(con.recievedata, 3)) / (10.0)).ToString();

                ////FQ Curve

                con.RecieveAndCheck(1, 3, DecToHexAddr(33568), 6);
                F_High_Off_Val.Text = ((bytetovalue(con.recievedata, 1)) / (100.0)).ToString();
                // The same register 1 value is shown in two controls.
                F_High_Off_Val2.Text = ((bytetovalue(con.recievedata, 1)) / (100.0)).ToString();
                F_High_Off_T_Val.Text = ((bytetovalue(con.recievedata, 2)) / (100.0)).ToString();
                F_High_On_Val.Text = ((bytetovalue(con.recievedata, 3)) / (100.0)).ToString();
                F_Low_Off_Val.Text = ((bytetovalue(con.recievedata, 4)) / (100.0)).ToString();
                F_Low_Off_T_Val.Text = ((bytetovalue(con.recievedata, 5)) / (100.0)).ToString();
                F_Low_On_Val.Text = ((bytetovalue(con.recievedata, 6)) / (100.0)).ToString();

                con.RecieveAndCheck(1, 3, DecToHexAddr(33610), 6);
                F_High_Off_Slow_Val.Text = ((bytetovalue(con.recievedata, 1)) / (100.0)).ToString();
                F_High_Off_Slow_T_Val.Text = ((bytetovalue(con.recievedata, 2)) / (100.0)).ToString();
                F_High_On_Slow_Val.Text = ((bytetovalue(con.recievedata, 3)) / (100.0)).ToString();
                F_Low_Off_Slow_Val.Text = ((bytetovalue(con.recievedata, 4)) / (100.0)).ToString();
                F_Low_Off_Slow_T_Val.Text = ((bytetovalue(con.recievedata, 5)) / (100.0)).ToString();
                F_Low_On_Slow_Val.Text = ((bytetovalue(con.recievedata, 6)) / (100.0)).ToString();


                //////PM&PF_Mode 
                con.RecieveAndCheck(1, 3, DecToHexAddr(798), 2);
                // Dividing an int by (1) is integer division and leaves the raw value unchanged.
                int mode = (bytetovalue(con.recievedata, 1)) / (1);
                // Only codes 0, 1 and 2 change the picker. Any other code leaves the previous
                // selection in place.
                switch (mode)
                {
                    case 0: { PM_Mode_picker.SelectedIndex = 0; }
                        break;
                    case 1: { PM_Mode_picker.SelectedIndex = 1; }
                        break;
                    case 2: { PM_Mode_picker.SelectedIndex = 2; }
                        break;
                }
                // This is register 2 of the same 798 request, so it must be read before the next
                // RecieveAndCheck call replaces con.recievedata.
                PM_percent_Val.Text = ((bytetovalue(con.recievedata, 2)) / (1)).ToString();

                con.RecieveAndCheck(1, 3, DecToHexAddr(864), 1);
                Ramp_Up_Power_Val.Text = ((bytetovalue(con.recievedata, 1)) / (1)).ToString();
                //////PF Function

                con.RecieveAndCheck(1, 3, DecToHexAddr(848), 5);
                mode = (bytetovalue(con.recievedata, 1)) / (1);
                // This reuses mode for the PF request. As above, codes outside 0 to 2 leave
                // PF_Mode_picker unchanged.
                switch (mode)
                {
                    case 0: { PF_Mode_picker.SelectedIndex = 0; }
                        break;
                    case 1: { PF_Mode_picker.SelectedIndex = 1; }
                        break;
                    case 2: { PF_Mode_picker.SelectedIndex = 2; }
                        break;
                }
                Gradient_Val.Text = ((bytetovalue(con.recievedata, 2)) / (1.0)).ToString();
                F_Start_Val.Text = ((bytetovalue(con.recievedata, 3)) / (100.00)).ToString();
                F_Stop_Val.Text = ((bytetovalue(con.recievedata, 4)) / (100.00)).ToString();
                F_Rec_Val.Text = ((bytetovalue(con.recievedata, 5)) / (100.0)).ToString();

                con.RecieveAndCheck(1, 3, DecToHexAddr(865), 3);
                Recovery_Time_Val.Text = ((bytetovalue(con.recievedata, 1)) / (100.0)).ToString();
                Statism_Val.Text = ((bytetovalue(con.recievedata, 2)) / (10.0)).ToString();
                Active_Response_Delay_Val.Text = ((bytetovalue(con.recievedata, 3)) / (100.0)).ToString();

                //////3kW Low Frequency Ride-Through
                con.RecieveAndCheck(1, 3, DecToHexAddr(48649), 3);
                F_Low_Gradient_Val.Text = ((bytetovalue(con.recievedata, 1)) / (1.0)).ToString();
                F_Low_Start_Val.Text = ((bytetovalue(con.recievedata, 2)) / (100.0)).ToString();
                F_Low_Recovery_Val.Text = ((bytetovalue(con.recievedata, 3)) / (100.0)).ToString();

                con.RecieveAndCheck(1, 3, DecToHexAddr(48653), 2);
                // The raw register value is used directly as the picker index.
                PRUFR_Mode_picker.SelectedIndex = bytetovalue(con.recievedata, 1);
                PRUFR_Recovery_Time_Val.Text = ((bytetovalue(con.recievedata, 2)) / (100.0)).ToString();

                con.RecieveAndCheck(1, 3, 48652, 1);
                Pmin_Val.Text = ((bytetovalue(con.recievedata, 1)) / (1.0)).ToString();

                con.RecieveAndCheck(1, 3, 48543, 14);
                // Of the 14 registers read, positions 2 to 7 and 9 to 11 are shown. Position 8 is
                // skipped between lock-out voltage and Stop_Voltage.
                PV_Mode_picker.SelectedIndex = bytetovalue(con.recievedata, 2);

                PV_Recovery_Time_Val.Text = ((bytetovalue(con.recievedata, 3)) / (1.0)).ToString();
                PV_Lock_in_Power_Val.Text = ((bytetovalue(con.recievedata, 4)) / (1.0)).ToString();
                PV_Lock_out_Power_Val.Text = ((bytetovalue(con.recievedata, 5)) / (1.0)).ToString();
                PV_Lock_in_Voltage_Val.Text = ((bytetovalue(con.recievedata, 6)) / (10.0)).ToString();
                PV_Lock_out_Voltage_Val.Text = ((bytetovalue(con.recievedata, 7)) / (10.0)).ToString();
                Stop_Voltage_Val.Text = ((bytetovalue(con.recievedata, 9)) / (10.0)).ToString();
                Pend_Val.Text = ((bytetovalue(con.recievedata, 10)) / (1.0)).ToString();
                V_recover_Val.Text = ((bytetovalue(con.recievedata, 11)) / (10.0)).ToString();

                //////Reactive Power Mode
                con.RecieveAndCheck(1, 3, DecToHexAddr(33616), 1);
                // Only the low byte counts as the mode code. For example, a raw 0x0103 gives code
                // 3, which maps to Lang_Output[59].
                int rpMode = bytetovalue(con.recievedata, 1) & 0xff;
                // -1 marks a code with no mapping, such as 8 or anything above 9. The selection
                // then stays as it was.
                int rpLangIndex = -1;
                switch (rpMode)
                {
                    case 1: rpLangIndex = 57; break;
                    case 2: rpLangIndex = 58; break;
                    case 3: rpLangIndex = 59; break;
                    case 4: rpLangIndex = 60; break;
                    case 5: rpLangIndex = 131; break;
                    case 6: rpLangIndex = 132; break;
                    case 7: rpLangIndex = 133; break;
                    case 9: rpLangIndex = 76; break;
                }
                // Code 0 selects the first entry, which Build_RP_Mode_Picker always fills with
                // Lang_Output[54].
                if (rpMode == 0)
                {
                    RP_MODE_picker.SelectedIndex = 0;
                }
                else if (rpLangIndex >= 0)
                {
                    // The entries depend on which modes Build_RP_Mode_Picker found enabled, so
                    // positions vary. The code finds the index by comparing text with the same
                    // Lang_Output string. If no entry matches, the selection is left unchanged.
                    for (int i = 0; i < RP_MODE_picker.Items.Count; i++)
                    {
                        if (string.Compare(RP_MODE_picker.Items[i], Lang_Output[rpLangIndex]) == 0)
                        {
                            RP_MODE_picker.SelectedIndex = i;
                        }
                    }
                }

                con.RecieveAndCheck(1, 3, DecToHexAddr(33633), 1);
                DelayTime_Val.Text = ((bytetovalue(con.recievedata, 1)) / (100.0)).ToString();

                //////CosP(U)&CosP(P)-Setting
                con.RecieveAndCheck(1, 3, DecToHexAddr(33617), 22);
                // The sign is encoded by range. A raw value of 0 to 100 is positive and selects
                // index 1. A raw value of 65436 to 65535 is a negative magnitude of 100 down to 1
                // and selects index 0. For example, raw 65486 gives index 0 and text "50". Values
                // from 101 to 65435 leave the picker unchanged and show the raw number.
                int cosRaw = bytetovalue(con.recievedata, 1) / (1);
                if ((cosRaw <= 100) && (cosRaw >= 0))

                {
                    cos_picker.SelectedIndex = 1;

                }
                else if ((cosRaw >= 65436) && (cosRaw <= 65536))

                {
                    cos_picker.SelectedIndex = 0;
                }
                if ((cosRaw <= 65536) && (cosRaw >= 65436))
                {
                    cos_Val.Text = ((65536 - cosRaw)).ToString();
                }
                else
                {
                    cos_Val.Text = cosRaw.ToString();
                }
                // Same sign-by-range decoding as cosRaw, here for position 3.
                int upperRaw = bytetovalue(con.recievedata, 3) / (1);

                if ((upperRaw <= 100) && (upperRaw >= 0))

                {
                    cosP_Upper_picker.SelectedIndex = 1;

                }
                else if ((upperRaw >= 65436) && (upperRaw <= 65536))

                {
                    cosP_Upper_picker.SelectedIndex = 0;
                }

                if ((upperRaw <= 65536) && (upperRaw >= 65436))
                {
                    Upper_Val.Text = ((65536 - upperRaw)).ToString();
                }
                else
                {
                    Upper_Val.Text = (upperRaw).ToString();
                }
                // Positions are read out of order here: 6 is shown raw, then 4 is decoded with the
                // signed range.
                int lowerPowerRaw = bytetovalue(con.recievedata, 6) / (1);
                cosP_LowerPower_Val.Text = lowerPowerRaw.ToString();

                int lowerRaw = bytetovalue(con.recievedata, 4) / (1);
                if ((lowerRaw <= 100) && (lowerRaw >= 0))

                {
                    cosP_Lower_picker.SelectedIndex = 1;

                }
                else if ((lowerRaw >= 65436) && (lowerRaw <= 65536))

                {
                    cosP_Lower_picker.SelectedIndex = 0;
                }

                if ((lowerRaw <= 65536) && (lowerRaw >= 65436))
                {
                    Lower_Val.Text = ((65536 - lowerRaw)).ToString();
                }
                else
                {
                    Lower_Val.Text = (lowerRaw).ToString();
                }
                // Position 5 is shown raw, while 18 and 19 are in tenths. Positions 2, 7 and 17 of
                // this block are not shown.
                cosP_UpperPower_Val.Text = ((bytetovalue(con.recievedata, 5)) / (1)).ToString();
                cosP_Lock_in_Voltage_Val.Text = ((bytetovalue(con.recievedata, 18)) / (10.0)).ToString();
                cosP_Lock_out_Voltage_Val.Text = ((bytetovalue(con.recievedata, 19)) / (10.0)).ToString();

                // Position 8 uses the same 0 to 100 or 65436 to 65535 sign split, for
                // Fixed_Q_picker.
                int fixedQRaw = bytetovalue(con.recievedata, 8) / (1);
                if ((fixedQRaw <= 100) && (fixedQRaw >= 0))

                {
                    Fixed_Q_picker.SelectedIndex = 1;

                }
                else if ((fixedQRaw >= 65436) && (fixedQRaw <= 65536))

                {
                    Fixed_Q_picker.SelectedIndex = 0;
                }

                if ((fixedQRaw <= 65536) && (fixedQRaw >= 65436))
                {
                    Fixed_Q_Val.Text = ((65536 - fixedQRaw)).ToString();
                }
                else
                {
                    Fixed_Q_Val.Text = (fixedQRaw).ToString();
                }
                // Positions 10 and 11 use the same sign split as above, for the Q upper and lower
                // percentages.
                int upperPerRaw = bytetovalue(con.recievedata, 10) / (1);
                if ((upperPerRaw <= 100) && (upperPerRaw >= 0))

                {
                    QUpper_per_picker.SelectedIndex = 1;

                }
                else if ((upperPerRaw >= 65436) && (upperPerRaw <= 65536))

                {
                    QUpper_per_picker.SelectedIndex = 0;
                }
                if ((upperPerRaw <= 65536) && (upperPerRaw >= 65436))
                {
                    Upper_per_Val.Text = ((65536 - upperPerRaw)).ToString();
                }
                else
                {
                    Upper_per_Val.Text = (upperPerRaw).ToString();
                }
                int lowerPerRaw = bytetovalue(con.recievedata, 11) / (1);
                if ((lowerPerRaw <= 100) && (lowerPerRaw >= 0))

                {
                    QLower_per_picker.SelectedIndex = 1;

                }
                else if ((lowerPerRaw >= 65436) && (lowerPerRaw <= 65536))

                {
                    QLower_per_picker.SelectedIndex = 0;
                }
                if ((lowerPerRaw <= 65536) && (lowerPerRaw >= 65436))
                {
                    Lower_per_Val.Text = ((65536 - lowerPerRaw)).ToString();
                }
                else
                {
                    Lower_per_Val.Text = (lowerPerRaw).ToString();
                }
                // Position 13 goes to Vmax and 12 to Vmin, the reverse of the order on screen. All
                // of these voltages are in tenths.
                Vmax_Val.Text = ((bytetovalue(con.recievedata, 13)) / (10.0)).ToString();
                Vmin_Val.Text = ((bytetovalue(con.recievedata, 12)) / (10.0)).ToString();
                V_Lower_Val.Text = ((bytetovalue(con.recievedata, 14)) / (10.0)).ToString();
                V_Upper_Val.Text = ((bytetovalue(con.recievedata, 15)) / (10.0)).ToString();
                Q_U_Hysteresis_Val.Text = ((bytetovalue(con.recievedata, 16)) / (10.0)).ToString();
                Lock_in_Power_Val.Text = ((bytetovalue(con.recievedata, 20)) / (1.0)).ToString();
                Lock_out_Power_Val.Text = ((bytetovalue(con.recievedata, 21)) / (1.0)).ToString();
                Q_U_Delay_Time_Val.Text = ((bytetovalue(con.recievedata, 22)) / (100.0)).ToString();

                con.RecieveAndCheck(1, 3, DecToHexAddr(48816), 1);
                // The cast to short reads the register as two's complement. For example, raw 65526
                // becomes -10, which selects index 0 with text "10". Raw 10 stays 10 and selects
                // index 1.
                int kFactor = (short)bytetovalue(con.recievedata, 1);
                if (kFactor >= 0)
                {
                    Q_U_K_Factor_picker.SelectedIndex = 1;
                    Q_U_K_Factor_Val.Text = (bytetovalue(con.recievedata, 1)).ToString();

                }
                else
                {
                    Q_U_K_Factor_picker.SelectedIndex = 0;
                    Q_U_K_Factor_Val.Text = (Math.Abs(kFactor)).ToString();
                }

                ////////CosP(U) - Relative Settings
                con.RecieveAndCheck(1, 3, DecToHexAddr(48817), 8);
                // Above 32767 the value is taken as negative and its magnitude is shown in
                // hundredths. For example, raw 65441 gives 95, shown as "0.95". The sign is not
                // shown here.
                if ((bytetovalue(con.recievedata, 1)) > 32767)
                {
                    Entry_CosPhi_U_Upper_Limit.Text = (((65536 - bytetovalue(con.recievedata, 1))) / (100.0)).ToString();
                }
                else
                {
                    Entry_CosPhi_U_Upper_Limit.Text = ((bytetovalue(con.recievedata, 1)) / (100.0)).ToString();
                }
                if ((bytetovalue(con.recievedata, 2)) > 32767)
                {
                    Entry_CosPhi_U_Lower_Limit.Text = (((65536 - bytetovalue(con.recievedata, 2))) / (100.0)).ToString();
                }
                else
                {
                    Entry_CosPhi_U_Lower_Limit.Text = ((bytetovalue(con.recievedata, 2)) / (100.0)).ToString();
                }
                Entry_CosPhi_U_Vmin.Text = ((bytetovalue(con.recievedata, 3)) / (10.0)).ToString();
                Entry_CosPhi_U_Vmax.Text = ((bytetovalue(con.recievedata, 4)) / (10.0)).ToString();
                

                Entry_CosPhi_U_V1.Text = ((bytetovalue(con.recievedata, 5)) / (10.0)).ToString();
                Entry_CosPhi_U_V2.Text = ((bytetovalue(con.recievedata, 6)) / (10.0)).ToString();
                
                Entry_CosPhi_U_P_Lock_In.Text = ((bytetovalue(con.recievedata, 7)) / (1.0)).ToString();
                Entry_CosPhi_U_P_Lock_Out.Text = ((bytetovalue(con.recievedata, 8)) / (1.0)).ToString();
                // Both limit pickers are set to index 0 after reading, whatever the register sign
                // was.
                Picker_CosPhi_U_Upper_Limit.SelectedIndex = 0;
                Picker_CosPhi_U_Lower_Limit.SelectedIndex = 0;

                //////Dry_Contact
                con.RecieveAndCheck(1, 3, DecToHexAddr(48173), 1);
                // Only the low 4 bits are used, as the picker index.
                DryContact1_picker.SelectedIndex = bytetovalue(con.recievedata, 1) & 0xf;

                ////////System Configuration

                con.RecieveAndCheck(1, 3, DecToHexAddr(33597), 1);
                // Scaled by multiplying with Scale_W rather than dividing.
                MaximumPower_Val.Text = ((bytetovalue(con.recievedata, 1)) * (Scale_W)).ToString();

                //////Install Setting

                //////Grid_tie_Standalone_Mode_address
                con.RecieveAndCheck(1, 3, DecToHexAddr(25409), 1);
                // The low 4 bits select index 0, 1 or 2 directly. Any other value, such as 0x0005,
                // falls through to index 3.
                if ((bytetovalue(con.recievedata, 1) & 0xf) == 0)
                {
                    Grid_tie_Standalone_Mode_picker.SelectedIndex = 0;
                }
                else if ((bytetovalue(con.recievedata, 1) & 0xf) == 1)
                {
                    Grid_tie_Standalone_Mode_picker.SelectedIndex = 1;
                }
                else if ((bytetovalue(con.recievedata, 1) & 0xf) == 2)
                {
                    Grid_tie_Standalone_Mode_picker.SelectedIndex = 2;
                }
                else
                {
                    Grid_tie_Standalone_Mode_picker.SelectedIndex = 3;
                }
                
                //////external_control_address
                con.RecieveAndCheck(1, 3, DecToHexAddr(48158), 1);
                // Bit 15 clear selects index 0, bit 15 set index 1: Grid_Setting_Connection_Set
                // writes 0x0008 and 0x8008, both with bit 3.
                if ((bytetovalue(con.recievedata, 1) & 0x8000) == 0)
                {
                    external_control_picker.SelectedIndex = 0;
                }
                else
                {
                    external_control_picker.SelectedIndex = 1;
                }

                //////re-connection
                con.RecieveAndCheck(1, 3, DecToHexAddr(33587), 1);
                // Hundredths, so a raw 6000 shows as "60".
                ReconnectionTime_Val.Text = ((bytetovalue(con.recievedata, 1)) / (100.0)).ToString();

                //////High Voltage Ride - Through
                con.RecieveAndCheck(1, 3, DecToHexAddr(48905), 5);
                // Mode is the raw index. V1 and V2 are shown unscaled, and T1 and T2 are in
                // hundredths.
                HV_Mode_picker.SelectedIndex = bytetovalue(con.recievedata, 1);
                HV_V1_Val.Text = ((bytetovalue(con.recievedata, 2)) / (1.0)).ToString();
                HV_V2_Val.Text = ((bytetovalue(con.recievedata, 3)) / (1.0)).ToString();
                HV_T1_Val.Text = ((bytetovalue(con.recievedata, 4)) / (100.0)).ToString();
                HV_T2_Val.Text = ((bytetovalue(con.recievedata, 5)) / (100.0)).ToString();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Empties the six JP pickers so that a rebuild does not append a second copy of every
        /// value.
        /// </summary>
        public void Clear_Single_Phase_Picker()
        {
            U_High_Off_Single_JP_Val.Items.Clear();
            U_Low_Off_Single_JP_Val.Items.Clear();
            U_High_Off_T_Single_JP_Val.Items.Clear();
            F_High_Off_Single_JP_Val.Items.Clear();
            F_Low_Off_Single_JP_Val.Items.Clear();
            F_Low_Off_T_Single_JP_Val.Items.Clear();
        }
        /// <summary>
        /// Fills the JP pickers with fixed value lists. Read_Single_Phase_JP_Model treats the raw
        /// registers as indexes into these lists, so the list order fixes the meaning of each raw
        /// value. For example, U_High_Off index 3 is "113".
        /// </summary>
        public void Build_Single_Phase_Picker()
        {
            Clear_Single_Phase_Picker();
            // 11 entries, 110 to 120.
            for (int x = 110; x <= 120; x++)
            {
                U_High_Off_Single_JP_Val.Items.Add(x.ToString());
            }
            // 13 entries, 80 to 92.
            for (int x = 80; x <= 92; x++)
            {
                U_Low_Off_Single_JP_Val.Items.Add(x.ToString());
            }
            // 0.5 is exact in binary, so x reaches 2.0 exactly and gives four entries: 0.5, 1, 1.5
            // and 2.
            for (double x = 0.5; x <= 2; x += 0.5)
            {
                U_High_Off_T_Single_JP_Val.Items.Add(x.ToString());
            }
            // Index n stands for 60.5 + 0.1n, built from whole tenths.
            for (int x = 605; x <= 620; x++)
            {
                F_High_Off_Single_JP_Val.Items.Add((x / 10.0).ToString());
            }
            // 26 entries, 57 to 59.5, so index n stands for 57.0 + 0.1n.
            for (int x = 570; x <= 595; x++)
            {
                F_Low_Off_Single_JP_Val.Items.Add((x / 10.0).ToString());
            }
            for (double x = 0.5; x <= 2; x += 0.5)
            {
                F_Low_Off_T_Single_JP_Val.Items.Add(x.ToString());
            }
        }
        /// <summary>
        /// Rebuilds the reactive power mode list from two capability registers. A clear bit adds a
        /// mode and a set bit omits it. The order of additions matches codes 1 to 7 and 9 in
        /// Read_Single_Phase_EU_Model, which looks entries up by text rather than by position. Any
        /// exception leaves the list as far as it got.
        /// </summary>
        public void Build_RP_Mode_Picker()
        {
            try
            {
                // Both collections are cleared first, so that repeated builds do not duplicate
                // entries.
                Mode_Picker_Content.Clear();
                RP_MODE_picker.Items.Clear();
                con.RecieveAndCheck(1, 3, 0xBE80, 1);

                // The first entry is always added and is what mode code 0 selects.
                Mode_Picker_Content.Add(Lang_Output[54]);
                // Bits 8 to 14 of the first register each control one mode. For example, a value
                // of 0x0300 omits Lang_Output[57] and [58] and keeps [59], [60], [131], [132] and
                // [133].
                if ((bytetovalue(con.recievedata, 1) & 0x0100) == 0)
                {
                    Mode_Picker_Content.Add(Lang_Output[57]);
                }
                if ((bytetovalue(con.recievedata, 1) & 0x0200) == 0)
                {
                    Mode_Picker_Content.Add(Lang_Output[58]);
                }
                if ((bytetovalue(con.recievedata, 1) & 0x0400) == 0)
                {
                    Mode_Picker_Content.Add(Lang_Output[59]);
                }
                if ((bytetovalue(con.recievedata, 1) & 0x0800) == 0)
                {
                    Mode_Picker_Content.Add(Lang_Output[60]);
                }

                if ((bytetovalue(con.recievedata, 1) & 0x1000) == 0)
                {
                    Mode_Picker_Content.Add(Lang_Output[131]);
                }
                if ((bytetovalue(con.recievedata, 1) & 0x2000) == 0)
                {
                    Mode_Picker_Content.Add(Lang_Output[132]);
                }
                if ((bytetovalue(con.recievedata, 1) & 0x4000) == 0)
                {
                    Mode_Picker_Content.Add(Lang_Output[133]);
                }

                // A second register, whose bit 0 controls the Lang_Output[76] mode, which is
                // listed last.
                con.RecieveAndCheck(1, 3, 0xBE7F, 1);

                if ((bytetovalue(con.recievedata, 1) & 0x0001) == 0)
                {
                    Mode_Picker_Content.Add(Lang_Output[76]);
                }
                // The picker shows Mode_Picker_Content as its item source.
                RP_MODE_picker.ItemsSource = Mode_Picker_Content;

            }
            catch (Exception ex)
            {
            }

        }
        /// <summary>
        /// Reads the JP model and switches the page to its layout. It hides the flex, install, grid
        /// connection, PV and FRT sections, then rebuilds the value pickers before selecting from
        /// them. There is no try block here, so a short reply from bytetovalue propagates to the
        /// caller.
        /// </summary>
        public void Read_Single_Phase_JP_Model()
        {
            StackLayout_Flex_UAC.IsVisible = false;
            StackLayout_Flex_FAC.IsVisible = false;
            StackLayout_Active_Power_Flex.IsVisible = false;
            StackLayout_Reactive_power_flex.IsVisible = false;
            SL_Install_Setting.IsVisible = false;
            SL_Clear_BT_Fault.IsVisible = false;
            SL_Grid_Setting_Connection.IsVisible = false;
            SL_PV.IsVisible = false;
            SL_FRT.IsVisible = false;
            // This must run before the SelectedIndex assignments below, since those indexes refer
            // into the lists it builds.
            Build_Single_Phase_Picker();
            // Register order is U_High_Off, U_Low_Off, U_High_Off_T, F_High_Off, F_Low_Off,
            // F_Low_Off_T. The assignments below follow that register order, not the order in
            // which they are written.
            con.RecieveAndCheck(1, 3, 25344, 6);
            U_High_Off_Single_JP_Val.SelectedIndex = bytetovalue(con.recievedata, 1);
            U_High_Off_T_Single_JP_Val.SelectedIndex = bytetovalue(con.recievedata, 3);
            U_Low_Off_Single_JP_Val.SelectedIndex = bytetovalue(con.recievedata, 2);
            F_High_Off_Single_JP_Val.SelectedIndex = bytetovalue(con.recievedata, 4);
            F_Low_Off_Single_JP_Val.SelectedIndex = bytetovalue(con.recievedata, 5);
            F_Low_Off_T_Single_JP_Val.SelectedIndex = bytetovalue(con.recievedata, 6);

            PM_percent.IsVisible = false;
            PM_percent_Val.IsVisible = false;
            Ramp_Up_Power.IsVisible = false;
            Ramp_Up_Power_Val.IsVisible = false;

            // When Iaminstaller is 0 the values are shown but cannot be changed, and the uacset,
            // facset, apset and rpset controls are hidden.
            if (Global.Iaminstaller==0)
            {
                U_High_Off_Single_JP_Val.IsEnabled = false;
                U_High_Off_T_Single_JP_Val.IsEnabled = false;
                U_Low_Off_Single_JP_Val.IsEnabled = false;
                F_High_Off_Single_JP_Val.IsEnabled = false;
                F_Low_Off_Single_JP_Val.IsEnabled = false;
                F_Low_Off_T_Single_JP_Val.IsEnabled = false;

                uacset.IsVisible= facset.IsVisible=apset.IsVisible=rpset.IsVisible = false;
            }
        }
        /// <summary>
        /// Returns the 16-bit value at a 1-based register position, with the high byte first.
        /// Position n reads bytes 2n+1 and 2n+2, so position 1 uses bytes 3 and 4. Bytes 3 = 0x01
        /// and 4 = 0x2C give 300. The result is always 0 to 65535. The buffer must hold at least
        /// 2n+3 bytes, otherwise an exception carrying Lang_Output[72] is thrown.
        /// </summary>
        public int bytetovalue(byte[] bytes, int position)
        {
            if (bytes.Length > position * 2 + 2)
            {
                return bytes[position * 2 + 1] * 256 + bytes[position * 2 + 2];
            }
            else
            {
                throw new System.Exception(Lang_Output[72] );
            }

        }
        /// <summary>
        /// Turns a hex string such as "01 03" into the bytes {0x01, 0x03}. It removes the spaces
        /// and parses each two-character pair in base 16. An odd-length string is padded with a
        /// space before splitting.
        /// </summary>
        static byte[] strToHexByte(string hexString)
        {
            hexString = hexString.Replace(" ", "");
            if ((hexString.Length % 2) != 0)
                hexString += " ";
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            return returnBytes;
        }
    }
}
