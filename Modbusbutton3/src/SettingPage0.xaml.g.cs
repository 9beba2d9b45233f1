namespace Modbusbutton3 {
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class SettingPage0 : global::Xamarin.Forms.ContentPage {
        
        private void FAC_Set_Btn_Clicked(object sender, global::System.EventArgs e) {
            try {
                double temp;
                temp = global::System.Convert.ToDouble(this.F_High_Off_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33568), (ushort)(temp * 100));
                if(!con.FormatCheck)
                    this.F_High_Off_Val.TextColor = Color.Red;
                temp = global::System.Convert.ToDouble(this.F_High_Off_T_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33569), (ushort)(temp * 100));
                if(!con.FormatCheck)
                    this.F_High_Off_T_Val.TextColor = Color.Red;
                temp = global::System.Convert.ToDouble(this.F_High_On_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33570), (ushort)(temp * 100));
                if(!con.FormatCheck)
                    this.F_High_On_Val.TextColor = Color.Red;
                temp = global::System.Convert.ToDouble(this.F_High_Off_Slow_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33610), (ushort)(temp * 100));
                if(!con.FormatCheck)
                    this.F_High_Off_Slow_Val.TextColor = Color.Red;
                temp = global::System.Convert.ToDouble(this.F_High_Off_Slow_T_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33611), (ushort)(temp * 100));
                if(!con.FormatCheck)
                    this.F_High_Off_Slow_T_Val.TextColor = Color.Red;
                temp = global::System.Convert.ToDouble(this.F_High_On_Slow_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33612), (ushort)(temp * 100));
                if(!con.FormatCheck)
                    this.F_High_On_Slow_Val.TextColor = Color.Red;
                temp = global::System.Convert.ToDouble(this.F_Low_Off_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33571), (ushort)(temp * 100));
                if(!con.FormatCheck)
                    this.F_Low_Off_Val.TextColor = Color.Red;
                temp = global::System.Convert.ToDouble(this.F_Low_Off_T_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33572), (ushort)(temp * 100));
                if(!con.FormatCheck)
                    this.F_Low_Off_T_Val.TextColor = Color.Red;
                temp = global::System.Convert.ToDouble(this.F_Low_On_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33573), (ushort)(temp * 100));
                if(!con.FormatCheck)
                    this.F_Low_On_Val.TextColor = Color.Red;
                temp = global::System.Convert.ToDouble(this.F_Low_Off_Slow_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33613), (ushort)(temp * 100));
                if(!con.FormatCheck)
                    this.F_Low_Off_Slow_Val.TextColor = Color.Red;
                temp = global::System.Convert.ToDouble(this.F_Low_Off_Slow_T_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33614), (ushort)(temp * 100));
                if(!con.FormatCheck)
                    this.F_Low_Off_Slow_T_Val.TextColor = Color.Red;
                temp = global::System.Convert.ToDouble(this.F_Low_On_Slow_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33615), (ushort)(temp * 100));
                if(!con.FormatCheck)
                    this.F_Low_On_Slow_Val.TextColor = Color.Red;
                    
                Global.Refresh.Text = "REFRESH";
                DisplayAlert("", Lang_Output[65], "OK");
            }
            catch(Exception e1) {
                if(e1.GetType() == Formatexcept.GetType())
                    DisplayAlert(Lang_Output[66],Lang_Output[65], "OK");
                else {
                    if(Global.firstopen) {
                        Global.firstopen = false;
                        DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                    }
                    Global.Refresh.Text = "OFFLINE"; 
                    DisplayAlert(Lang_Output[66],Lang_Output[67], "OK");
                }
            }
        }
        private void AC_Set_Clicked(object sender, global::System.EventArgs e) {
            try {
                con.RecieveAndCheck(1, 6, DecToHexAddr(798), (ushort)PM_Mode_picker.SelectedIndex);
                if(!con.FormatCheck)
                    this.PM_Mode_picker.TextColor = Color.Red;
                con.RecieveAndCheck(1, 6, DecToHexAddr(848), (ushort)PF_Mode_picker.SelectedIndex);
                if(!con.FormatCheck)
                    this.PF_Mode_picker.TextColor = Color.Red;
                    
                double temp;
                temp = global::System.Convert.ToDouble(this.PM_percent_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(799), (ushort)(temp * 1));
                if(!con.FormatCheck)
                    this.PM_percent_Val.TextColor = Color.Red;
                temp = global::System.Convert.ToDouble(this.Ramp_Up_Power_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(864), (ushort)(temp * 1));
                if(!con.FormatCheck)
                    this.Ramp_Up_Power_Val.TextColor = Color.Red;
                temp = global::System.Convert.ToDouble(this.F_Start_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(850), (ushort)(temp * 100));
                if(!con.FormatCheck)
                    this.F_Start_Val.TextColor = Color.Red;
                temp = global::System.Convert.ToDouble(this.F_Stop_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(851), (ushort)(temp * 100));
                if(!con.FormatCheck)
                    this.F_Stop_Val.TextColor = Color.Red;
                temp = global::System.Convert.ToDouble(this.F_Rec_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(852), (ushort)(temp * 100));
                if(!con.FormatCheck)
                    this.F_Rec_Val.TextColor = Color.Red;
                    
                temp = global::System.Convert.ToDouble(this.F_High_Off_Val2.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33568), (ushort)(temp * 100));
                if(!con.FormatCheck)
                    this.F_High_Off_Val2.TextColor = Color.Red;
                temp = global::System.Convert.ToDouble(this.Pmin_Val.Text);
                con.RecieveAndCheck(1, 6, 48652, (ushort)(temp * 1));
                if(!con.FormatCheck)
                    this.Pmin_Val.TextColor = Color.Red;
                    
                Global.Refresh.Text = "REFRESH";
                DisplayAlert("", Lang_Output[66], "OK");
            }
            catch(Exception e1) {
                if(e1.GetType() == Formatexcept.GetType())
                    DisplayAlert(Lang_Output[66],Lang_Output[65], "OK");
                else {
                    if(Global.firstopen) {
                        Global.firstopen = false;
                        DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                    }
                    Global.Refresh.Text = "OFFLINE";
                    DisplayAlert(Lang_Output[66],Lang_Output[67], "OK");
                }
            }
        }
        private void RP_Set_Clicked(object sender, global::System.EventArgs e) {
            try {
                if (RP_MODE_picker.SelectedIndex == 5)
                {
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33616), 9);
                }
                else
                {
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33616), (ushort)RP_MODE_picker.SelectedIndex);
                }
                if(!con.FormatCheck)
                    this.RP_MODE_picker.TextColor = Color.Red;
                short temp;
                temp = global::System.Convert.ToInt16(this.cos_Val.Text);
                if (cos_CapIns_flag == -1 && temp <= 100 && temp >= 80)
                {
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33617), (ushort)(65536-temp));
                    if (!con.FormatCheck)
                        this.cos_Val.TextColor = Color.Red;
                }
                else if (cos_CapIns_flag == 1 && temp <= 100 && temp >= 80)
                {
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33617), (ushort)temp);
                    if (!con.FormatCheck)
                        this.cos_Val.TextColor = Color.Red;
                }
                else
                {
                    cos_Val.TextColor = Color.Red;
                    cos_Val.Text = Lang_Output[68];
                }
                temp = global::System.Convert.ToInt16(this.Upper_Val.Text);
                if (cosP_Upper_CapIns_flag == -1 && temp <= 100 && temp >= 80)
                {
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33619), (ushort)(65536 - temp));
                    if (!con.FormatCheck)
                        this.Upper_Val.TextColor = Color.Red;
                }
                else if (cosP_Upper_CapIns_flag == 1 && temp <= 100 && temp >= 80)
                {
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33619), (ushort)temp);
                    if (!con.FormatCheck)
                        this.Upper_Val.TextColor = Color.Red;
                }
                else
                {
                    this.Upper_Val.TextColor = Color.Red;
                    Upper_Val.Text = Lang_Output[68];
                }
                temp = global::System.Convert.ToInt16(this.Lower_Val.Text);
                if (cosP_Lower_CapIns_flag == -1 && temp <= 100 && temp >= 80)
                {
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33620), (ushort)(65536 - temp));
                    if (!con.FormatCheck)
                        this.Lower_Val.TextColor = Color.Red;
                }
                else if (cosP_Lower_CapIns_flag == 1 && temp <= 100 && temp >= 80)
                {
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33620), (ushort)temp);
                    if (!con.FormatCheck)
                        this.Lower_Val.TextColor = Color.Red;
                }
                else
                {
                    Lower_Val.TextColor = Color.Red;
                    Lower_Val.Text = Lang_Output[68];
                }
                temp = global::System.Convert.ToInt16(this.Fixed_Q_Val.Text);
                if (costantQ_CapIns_flag == -1 && temp <= 60 && temp >= 0)
                {
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33624), (ushort)(65536 - temp));
                    if (!con.FormatCheck)
                        this.Fixed_Q_Val.TextColor = Color.Red;
                }
                else if (costantQ_CapIns_flag == 1 && temp <= 60 && temp >= 0)
                {
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33624), (ushort)temp);
                    if (!con.FormatCheck)
                        this.Fixed_Q_Val.TextColor = Color.Red;
                }
                else
                {
                    Fixed_Q_Val.TextColor = Color.Red;
                    Fixed_Q_Val.Text = Lang_Output[69];
                }
                temp = global::System.Convert.ToInt16(this.Upper_per_Val.Text);
                if (QU_UP_CapIns_flag == -1 && temp <= 53 && temp >= 0)
                {
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33626), (ushort)(65536 - temp));
                    if (!con.FormatCheck)
                        this.Upper_per_Val.TextColor = Color.Red;
                }
                else if (QU_UP_CapIns_flag == 1 && temp <= 53 && temp >= 0)
                {
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33626), (ushort)temp);
                    if (!con.FormatCheck)
                        this.Upper_per_Val.TextColor = Color.Red;
                }
                else
                {
                    this.Upper_per_Val.TextColor = Color.Red;
                    Upper_per_Val.Text = Lang_Output[70];
                }
                temp = global::System.Convert.ToInt16(this.Lower_per_Val.Text);
                if (QU_LW_CapIns_flag == -1 && temp <= 53 && temp >= 0)
                {
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33627), (ushort)(65536 - temp));
                    if (!con.FormatCheck)
                        this.Lower_per_Val.TextColor = Color.Red;
                }
                else if (QU_LW_CapIns_flag == 1 && temp <= 53 && temp >= 0)
                {
                    con.RecieveAndCheck(1, 6, DecToHexAddr(33627), (ushort)temp);
                    if (!con.FormatCheck)
                        this.Lower_per_Val.TextColor = Color.Red;
                }
                else
                {
                    this.Lower_per_Val.TextColor = Color.Red;
                    Lower_per_Val.Text = Lang_Output[70];
                }
                double temp2;
                temp2 = global::System.Convert.ToDouble(this.Vmax_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33629), (ushort)(temp2 * 10));
                if (!con.FormatCheck)
                    this.Vmax_Val.TextColor = Color.Red;
                temp2 = global::System.Convert.ToDouble(this.Vmin_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33628), (ushort)(temp2 * 10));
                if (!con.FormatCheck)
                    this.Vmin_Val.TextColor = Color.Red;
                temp2 = global::System.Convert.ToDouble(this.V_Lower_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33630), (ushort)(temp2 * 10));
                if (!con.FormatCheck)
                    this.V_Lower_Val.TextColor = Color.Red;
                temp2 = global::System.Convert.ToDouble(this.V_Upper_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33631), (ushort)(temp2 * 10));
                if (!con.FormatCheck)
                    this.V_Upper_Val.TextColor = Color.Red;
                temp2 = global::System.Convert.ToDouble(this.Lock_in_Power_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33636), (ushort)(temp2 * 1));
                if (!con.FormatCheck)
                    this.Lock_in_Power_Val.TextColor = Color.Red;
                temp2 = global::System.Convert.ToDouble(this.Lock_out_Power_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33637), (ushort)(temp2 * 1));
                if (!con.FormatCheck)
                    this.Lock_out_Power_Val.TextColor = Color.Red;

                Global.Refresh.Text = "REFRESH";
                DisplayAlert("", Lang_Output[77], "OK");
            }
            catch(Exception e1) {
                if(e1.GetType() == Formatexcept.GetType())
                    DisplayAlert(Lang_Output[66],Lang_Output[65], "OK");
                else {
                    if(Global.firstopen) {
                        Global.firstopen = false;
                        DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                    }
                    Global.Refresh.Text = "OFFLINE";
                    DisplayAlert(Lang_Output[66],Lang_Output[67], "OK");
                }
            }
        }
        private void PM_Mode_pickerSelectedIndexChanged(object sender, global::System.EventArgs e) {
        }
        private void PF_Mode_pickerSelectedIndexChanged(object sender, global::System.EventArgs e) {
        }
        private void cos_pickerSelectedIndexChanged(object sender, global::System.EventArgs e) {
            if(cos_picker.SelectedIndex == 0)
                cos_CapIns_flag = -1;
            else if(cos_picker.SelectedIndex == 1)
                cos_CapIns_flag = 1;
        }
        private void cosP_Upper_pickerSelectedIndexChanged(object sender, global::System.EventArgs e) {
            if(cosP_Upper_picker.SelectedIndex == 0)
                cosP_Upper_CapIns_flag = -1;
            else if(cosP_Upper_picker.SelectedIndex == 1)
                cosP_Upper_CapIns_flag = 1;
        }
        private void cosP_Lower_pickerSelectedIndexChanged(object sender, global::System.EventArgs e) {
            if(cosP_Lower_picker.SelectedIndex == 0)
                cosP_Lower_CapIns_flag = -1;
            else if(cosP_Lower_picker.SelectedIndex == 1)
                cosP_Lower_CapIns_flag = 1;
        }
        private void Fixed_Q_pickerSelectedIndexChanged(object sender, global::System.EventArgs e) {
            if(Fixed_Q_picker.SelectedIndex == 0)
                costantQ_CapIns_flag = -1;
            else if(Fixed_Q_picker.SelectedIndex == 1)
                costantQ_CapIns_flag = 1;
        }
        private void QUpper_per_pickerSelectedIndexChanged(object sender, global::System.EventArgs e) {
            if(QUpper_per_picker.SelectedIndex == 0)
                QU_UP_CapIns_flag = -1;
            else if(QUpper_per_picker.SelectedIndex == 1)
                QU_UP_CapIns_flag = 1;
        }
        private void QLower_per_pickerSelectedIndexChanged(object sender, global::System.EventArgs e) {
            if(QLower_per_picker.SelectedIndex == 0)
                QU_LW_CapIns_flag = -1;
            else if(QLower_per_picker.SelectedIndex == 1)
                QU_LW_CapIns_flag = 1;
        }
    }
}
