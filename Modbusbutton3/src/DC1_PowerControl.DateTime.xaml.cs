/*
 * Refreshes the device clock label and a 48-slot schedule. It reads a seconds-since-1970 time over
 * HTTP, then reads 48 Modbus registers into labels PCS_Schedule_1 to PCS_Schedule_48. It marks the
 * current half-hour slot in blue when the device date matches the pickers.
 */
namespace Modbusbutton3 {
    using System;
    using System.Net.Http;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Newtonsoft.Json;
    using Rg.Plugins.Popup;
    using Rg.Plugins.Popup.Services;
    public partial class DC1_PowerControl : ContentPage {

        /// <summary>
        /// Returns true when at least one of the 48 slots holds 65535, or when the update fails.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> Update_Date_Time() {
            bool is_not_read_all = false;
            try {
                Time_Info Temp = await PostRequest_Get_Time_Info(URL);

                DateTime result = DateTime.Parse("1970-01-01 00:00:00");
                // time_rtc counts seconds from 1970-01-01 00:00:00, so 86400 gives 1970-01-02.
                result = result.AddSeconds((double)Temp.time_rtc);
                Label_DC1_Time.Text = result.ToString();

                Modbus M = new Modbus();
                M.RecieveAndCheckd(1, 3, 601, 48);
                Label label_temp = new Label();
                for (int i = 0; i < 48; i++) {
                    label_temp = PCS_Schedule_StackLayout.FindByName<Label>("PCS_Schedule_" + (i + 1).ToString());
                    // Register i's high byte sits at offset 9 + 2i and its low byte at 10 + 2i.
                    // The value 65535 (both bytes 0xFF) marks an empty slot.
                    if (M.recievedata[10 + i * 2] + M.recievedata[10 + i * 2 - 1] * 256 == 65535) {
                        label_temp.Text = "---";
                        label_temp.TextColor = Color.Black;
                        is_not_read_all = true;
                    }
                    else {
                        // Only the low byte is shown as the percentage.
                        label_temp.Text = M.recievedata[10 + i * 2].ToString() + "%";
                        label_temp.TextColor = Color.Black;
                    }
                }


                if (result.Year == (UInt16)(Year_picker.SelectedIndex + 1950) && result.Month == (UInt16)(Month_picker.SelectedIndex + 1) && result.Day == (UInt16)(Day_picker.SelectedIndex + 1)) {
                    // Slot number is hour*2 + minute/30 + 1, so 13:45 gives 26 + 1 + 1 = 28.
                    label_temp = PCS_Schedule_StackLayout.FindByName<Label>("PCS_Schedule_" + ((result.Hour * 2) + (result.Minute / 30) + 1).ToString());
                    label_temp.TextColor = Color.Blue;
                }
            }
            catch {
                // A failure partway through leaves labels already written unchanged and reports
                // the update as incomplete.
                is_not_read_all = true;
            }
            return is_not_read_all;
        }
    }
}
