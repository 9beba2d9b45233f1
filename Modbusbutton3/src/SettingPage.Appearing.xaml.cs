/*
 * When the page appears, it probes the device with a test read and, if that fails, shows an alert
 * and opens the WiFi_Control_Center popup, polling once a second until the static
 * Is_Selecting_Device flag is cleared. Outside engineer mode it then does a further read and sets
 * the shared Refresh label. A model value read next picks either the Japan path or the general
 * path. The general path hides the Japan stacks, sets which slow-limit fields can be edited and
 * which RP mode choices appear from a country code, then reads the scale factor and EU model.
 * Failures leave the label at "OFFLINE" or set a service-jump flag.
 */
using ModernHttpClient;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Modbusbutton3
{
    public partial class SettingPage : ContentPage
    {

        #region Connection check
        /// <summary>
        /// Check_Connection is async void, so OnAppearing returns before the check finishes, and
        /// every appearance starts a fresh check.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Check_Connection();
        }

        private async void Check_Connection()
        {
            try
            {
                // While Global.Switching_To_Cloud is set, the whole check is skipped and no label
                // changes.
                if (Global.Switching_To_Cloud)
                    return;

                if (await test_inverter() != 0)
                {
                    // This is set before the popup is pushed so the loop below waits for it; if
                    // the flag is never cleared elsewhere, the loop keeps polling.
                    WiFi_Control_Center.Is_Selecting_Device = true;
                    await DisplayAlert("", Lang_Display[4], "ok");
                    WiFi_Control_Center.Scan_Target = 2;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);

                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }

                if (Global.engineer_mode == 0)
                {
                    new Modbus().RecieveAndCheck(1, 4, 1136, 8);
                    Global.Refresh.Text = "REFRESH";
                }
                Read_Single_Phase_Model();
            }
            catch (Exception read_ex)
            {
                // Only an exception that is the same object as the ex field sets
                // JumpToService_flag; any other failure marks the page offline.
                if (read_ex == ex)
                {
                    Global.JumpToService_flag = true;
                }
                else
                {
                    // Clearing firstopen here means the alert is shown for the first such failure
                    // only, while "OFFLINE" is set every time.
                    if (Global.firstopen)
                    {
                        Global.firstopen = false;
                        DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                    }
                    Global.Refresh.Text = "OFFLINE";
                }
            }
        }

        /// <summary>
        /// Returns 0 when the probe read and its conversion both complete without throwing, and 1
        /// when either throws.
        /// </summary>
        private async Task<int> test_inverter()
        {
            try
            {
                Modbus test = new Modbus();
                test.RecieveAndCheck(1, 4, 49152, 1);
                test.bytetovalue(test.recievedata, 1);
                return 0;
            }
            catch
            {
                return 1;
            }
        }
        #endregion

        #region Single phase model
        /// <summary>
        /// Any exception from these reads is caught and ignored, so the page keeps whatever it
        /// showed before.
        /// </summary>
        private async void Read_Single_Phase_Model()
        {
            try
            {
                Modbus model = new Modbus();
                model.RecieveAndCheck(1, 3, 25338, 1);

                // A value of 16 takes the Japan path; for any other value, Show_UI is awaited
                // before the scale factor and EU model are read.
                if (bytetovalue(model.recievedata, 1) == 16)
                {
                    Read_Single_Phase_JP_Model();
                }
                else
                {
                    StackLayout_UAC_Setting_Single_Japan.IsVisible = false;
                    StackLayout_FAC_Setting_Single_Japan.IsVisible = false;
                    await Show_UI();
                    Read_Scale_Factor();
                    Read_Single_Phase_EU_Model();
                }
            }
            catch (Exception)
            {
            }
        }

        private async Task Show_UI()
        {
            Modbus country = new Modbus();
            country.RecieveAndCheck(1, 3, 797, 1);
            int country_code = country.bytetovalue(country.recievedata, 1);

            bool u_low_slow = false;
            bool f_high_slow = false;
            bool f_low_slow = false;

            // For example, code 11 enables all six slow fields, 16 enables only the two U_Low
            // ones, 35 only the two F_Low ones, and an unlisted code disables all six.
            if (country_code == 11 || country_code == 29 || country_code == 51)
            {
                u_low_slow = true;
                f_high_slow = true;
                f_low_slow = true;
            }
            else if (country_code == 16 || country_code == 23)
            {
                u_low_slow = true;
            }
            else if (country_code == 35)
            {
                f_low_slow = true;
            }

            U_Low_Off_Slow_Val.IsEnabled = u_low_slow;
            U_Low_On_Slow_Val.IsEnabled = u_low_slow;
            F_High_Off_Slow_Val.IsEnabled = f_high_slow;
            F_High_On_Slow_Val.IsEnabled = f_high_slow;
            F_Low_Off_Slow_Val.IsEnabled = f_low_slow;
            F_Low_On_Slow_Val.IsEnabled = f_low_slow;

            // The nine listed codes get a sixth picker choice, Lang_Output[76]; every other code
            // gets the first five only.
            switch (country_code)
            {
                case 16:
                case 23:
                case 35:
                case 39:
                case 56:
                case 57:
                case 58:
                case 59:
                case 60:
                    RP_MODE_picker.ItemsSource = new string[] { Lang_Output[54], Lang_Output[57], Lang_Output[58], Lang_Output[59], Lang_Output[60], Lang_Output[76] };
                    break;

                default:
                    RP_MODE_picker.ItemsSource = new string[] { Lang_Output[54], Lang_Output[57], Lang_Output[58], Lang_Output[59], Lang_Output[60] };
                    break;
            }
        }
        #endregion

        #region Inverter name
        private async Task<string> Read_Inverter_Name()
        {
            string name = "";
            try
            {
                con.RecieveAndCheck(1, 3, 44032, 8);
                // Bytes 3 through 18 give at most 16 characters; a zero byte ends the name early,
                // and on an exception the characters collected so far are returned.
                for (int i = 3; i <= 18; i++)
                {
                    if (con.recievedata[i] == 0)
                        break;
                    name += ASCII.Chr(con.recievedata[i]).ToString();
                }
                return name;
            }
            catch
            {
                return name;
            }
        }
        #endregion

    }
}
