/*
 * Sends the date chosen in the year, month and day pickers to the device as three single-register
 * Modbus writes, waits, then reloads the clock and schedule through Update_Date_Time and shows the
 * result in an alert.
 */
namespace Modbusbutton3 {
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Newtonsoft.Json;
    using Rg.Plugins.Popup;
    using Rg.Plugins.Popup.Services;
public partial class DC1_PowerControl : ContentPage {
        private async void Upload_Time_Modbus_Clicked(object sender, EventArgs e) {
            try {
                // Write DC Year, Month, Day
                Modbus M = new Modbus();
                // Picker indices are zero-based: year index 0 is 1950, so index 74 writes 2024,
                // while month and day add 1.
                M.RecieveAndCheckd(1, 6, 0x0256, (UInt16)(Year_picker.SelectedIndex + 1950));
                M.RecieveAndCheckd(1, 6, 0x0257, (UInt16)(Month_picker.SelectedIndex + 1));
                M.RecieveAndCheckd(1, 6, 0x0258, (UInt16)(Day_picker.SelectedIndex + 1));

                // The readback starts only after this fixed 3-second delay.
                await System.Threading.Tasks.Task.Delay(3000);
                bool is_data_not_inside = await Update_Date_Time();
                if (is_data_not_inside)
                    DisplayAlert("", "データがありません!", "ok");
                else
                    DisplayAlert("", "更新完了!", "ok");
            }
            catch {
                DisplayAlert("", "設定失敗", "ok");
            }
        }


    }
}
