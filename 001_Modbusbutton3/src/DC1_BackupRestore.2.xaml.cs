using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;
using Modbusbutton3.Resources;
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
    public partial class DC1_BackupRestore : ContentPage
    {
        public class app_connection_request
        {
            public string url { get; set; }
            public string request { get; set; }
        }

        public class paste_request
        {
            public string url { get; set; }
            public string request { get; set; }
            public int FileDate { get; set; }
        }

        public class response
        {
            public int res { get; set; }

            public override string ToString()
            {
                return ("res: " + res.ToString());
            }
        }

        public class fileDate_response
        {
            public int[] FileDate { get; set; }

            public override string ToString()
            {
                string bool_str = "";
                bool_str = string.Join(",", FileDate);
                return ("FileDate: " + bool_str);
            }
        }

        public class pasteStatus_response
        {
            public int RestoreStep { get; set; }
            public int[] RestoreStatus { get; set; }
            public int InvWifiNum { get; set; }
            public override string ToString()
            {
                string bool_str = "";
                bool_str = RestoreStep.ToString() + "," + string.Join(",", RestoreStatus) + "," + InvWifiNum.ToString();
                return ("StepAndStatus: " + bool_str);
            }
        }

        private async Task getData(int[] data)
        {
            try
            {
                string[] date_list = sortDate(data);
                // Clear the selection and old entries first so dates from an earlier search never
                // remain.
                if (Restore_picker.Items != null)
                {
                    Restore_picker.SelectedIndex = -1;
                    Restore_picker.Items.Clear();
                }
                for (int i = 0; i < date_list.Length; i++)
                {
                    Restore_picker.Items.Add(date_list[i]);
                }
            }
            catch (Exception)
            {
            }
        }

        private async Task searchData()
        {
            try
            {
                fileDate_response file_res = await PostRequest_search_CMD(Global.DC1_IP, "Backup/Restore", "Search");
                // An empty list clears the picker and shows message 2; a null response throws and
                // is swallowed.
                if (file_res.FileDate.Length != 0)
                {
                    // A first entry of -1 is not listed as a date: the picker is cleared and
                    // message 0 is shown.
                    if (file_res.FileDate[0] == -1)
                    {
                        if (Restore_picker.Items != null)
                        {
                            Restore_picker.SelectedIndex = -1;
                            Restore_picker.Items.Clear();
                        }
                        await DisplayAlert("", Lang_Output[0], "OK");
                    }
                    else
                    {
                        await getData(file_res.FileDate);
                    }
                }
                else
                {
                    if (Restore_picker.Items != null)
                    {
                        Restore_picker.SelectedIndex = -1;
                        Restore_picker.Items.Clear();
                    }
                    await DisplayAlert("", Lang_Output[2], "OK");
                }
            }
            catch
            {
            }
        }

        private async Task pasteData(string fileDate)
        {
            try
            {
                // Fixed offsets 0, 5, 8 and 11 need at least 13 characters; shorter text throws
                // and the catch below ends the paste silently.
                int year = Convert.ToInt32(fileDate.Substring(0, 4));
                int month = Convert.ToInt32(fileDate.Substring(5, 2));
                int day = Convert.ToInt32(fileDate.Substring(8, 2));
                int hour = Convert.ToInt32(fileDate.Substring(11, 2));
                // Packs the picked text into one integer, e.g. month 7, day 5, hour 9 add 70509 to
                // year * 1000000, giving digits in year-month-day-hour order.
                int file_date = year * 1000000 + month * 10000 + day * 100 + hour;

                // "---" means no backup is picked, so nothing is sent.
                if (Restore_File.Text != "---")
                {
                    // 65535 is the value this page reads as "not connected".
                    if (Check_DC1_Connection() != 65535)
                    {
                        response paste = await PostRequest_paste_CMD(Global.DC1_IP, "Backup/Restore", "Paste", file_date);
                        switch (paste.res)
                        {
                            case 0:
                                await DisplayAlert("", Lang_Output[0], "OK");
                                break;
                            case 1:
                                await DisplayAlert("", Lang_Output[14], "OK");
                                break;
                            case 3:
                                await DisplayAlert("", Lang_Output[2], "OK");
                                break;
                            default:
                                break;
                        }
                        // Codes other than 0, 1 and 3 show no alert but are still stored here.
                        paste_res = paste.res;
                    }
                    else
                    {
                        await DisplayAlert("", Lang_Output[4], "OK");
                        WiFi_Control_Center.Scan_Target = 1;
                        await Navigation.PushPopupAsync(new WiFi_Control_Center());
                        // Polls once a second until the chooser popup clears the flag; the paste
                        // is not retried afterwards.
                        while (WiFi_Control_Center.Is_Selecting_Device)
                        {
                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private async void Restore_Clicked(object sender, EventArgs e)
        {
            Backup.IsEnabled = false;
            // Labels must be named step1 to stepN, N being step_context.Length; each one is reset
            // to hidden and gray.
            for (int i = 1; i <= step_context.Length; i++)
            {
                Label step = restore_step.FindByName<Label>("step" + i.ToString());
                step.IsEnabled = false;
                step.IsVisible = false;
                step.TextColor = Color.Gray;
            }
            restore_status.IsVisible = false;
            restore_status.TextColor = Color.Red;
            restore_status.Text = restore_status_text[0];

            // Repeats the prompt and chooser until the connection check stops returning 65535.
            while (Check_DC1_Connection() == 65535)
            {
                await DisplayAlert("", Lang_Output[4], "OK");
                WiFi_Control_Center.Scan_Target = 1;
                await Navigation.PushPopupAsync(new WiFi_Control_Center());
                while (WiFi_Control_Center.Is_Selecting_Device)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
            }

            // Remembers the network in use once connected.
            WiFi_Control_Center.Target_DC1_SSID = WiFi_Control_Center.Get_Current_Connected_SSID(1);
            await searchData();
            // Opens the picker only when the search produced entries.
            if (Restore_picker.Items.Count != 0)
            {
                Restore_picker.Focus();
            }
            Backup.IsEnabled = true;
        }
    }
}
