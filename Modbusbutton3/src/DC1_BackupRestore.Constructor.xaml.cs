/*
 * Lists a data collector's backups and starts a restore from one. Requests go over HTTP, and a
 * Modbus read checks whether the collector answers. Pressing Restore resets the step labels and
 * loops until the collector answers, opening the Wi-Fi popup each time it does not. It then asks
 * for the backup dates and fills the picker, newest first. pasteData turns the picked "YYYY-MM-DD
 * HH" text back into the YYYYMMDDHH number and sends Paste. Lang_Output, the picker and
 * Restore_File are shared by these steps, and Restore_File reads "---" when nothing is picked.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
    public partial class DC1_BackupRestore : ContentPage
    {
        // The view (built in InitializeComponent) and the state of a backup or restore run.
        Button Restore, Backup, Set_btn;
        Picker Restore_picker;
        Label File_string, Restore_File, restore_status, step1, step2, step3, step4, step5, step6;
        StackLayout restore_step;
        string[] Lang_Output, Lang_Display;
        int paste_res, invWifiNum, four_min_count, waiting_time;
        int[] status_list;
        bool is_timeout, need_break_process, connect_flag;
        DateTime startTime, endTime, loop_start_time, loop_end_time;
        double loopTime;
        pasteStatus_response temp_status_list;
        /// <summary>
        /// These are fallback values: one reply with res -1 and one with no file dates. searchData
        /// reports an empty FileDate as "No backup found".
        /// </summary>
        response no_res = new response { res = -1 };
        fileDate_response no_response = new fileDate_response { FileDate = new int[0] };

        // Only English texts exist for this page; every language shows them. Lang_Output holds
        // the results of Copy, Search and Paste, Lang_Display the restore's messages.
        public string[] Lang_EN = { "Failed", "Backup completed", "No backup found", "",
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
            "", "", "", "", "", "", "", "", "", "Restore started" };
        public string[] Lang_EN_DisplayAlert = { "", "", "", "Restore failed", "STEP ", "Restore completed",
            "Timeout", "The data collector does not answer. Connect the phone to its Wi-Fi.",
            "The data collector restarts. This takes up to ", " seconds; the APP waits ", " seconds for it.",
            "The data collector sets up the inverters. This takes up to ",
            "The data collector takes longer than expected; the APP connects to it again.",
            "Turn the phone's Wi-Fi off and on again, then come back to the APP." };
        /// <summary>
        /// There are six entries, and Btn_DC1_Restore_Clicked loops once per entry to find labels
        /// step1 to step6. This count must match the labels built in the view.
        /// </summary>
        string[] step_context = { "Restore the data collector's settings", "Restart the data collector", "Connect the inverters",
            "Set up the Wi-Fi inverters", "Restore the inverters' settings", "Finish" };
        string[] restore_status_text = { "LOADING ", "COMPLETE" };
        /// <summary>
        /// Each entry lines up by index with step_context, giving the failure text for the same
        /// step.
        /// </summary>
        string[] error_code = { "settings not restored", "no restart", "inverters not connected",
            "Wi-Fi inverters not set up", "inverter settings not restored", "not finished" };

        public DC1_BackupRestore()
        {
            InitializeComponent();
            // Fills Lang_Output and Lang_Display from the English tables. searchData and pasteData
            // index Lang_Output (0, 2, 4 and 14), so these copies must be in place before either
            // runs.
            FunctionTable.CopyString(Lang_EN, ref Lang_Output);
            FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
        }

        /// <summary>Reads the connection mode of the data collector; 65535 when it does not answer.</summary>
        private int Check_DC1_Connection()
        {
            try
            {
                Modbus modbus = new Modbus();
                // Reads one register at address 101 from unit 1 with Modbus function 3, which
                // reads holding registers.
                modbus.RecieveAndCheckd(1, 3, 101, 1);
                return modbus.recievedata[10];
            }
            catch
            {
                // Any exception, such as no reply over the current Wi-Fi, becomes 65535. Callers
                // compare against 65535 to mean "not connected".
                return 65535;
            }
        }

        /// <summary>The backups' dates (YYYYMMDDHH), newest first, as "YYYY-MM-DD HH".</summary>
        private string[] sortDate(int[] data)
        {
            // Sorting the raw YYYYMMDDHH integers gives newest first, because each field sits in
            // lower digits than the one before it. Year is d / 1000000, month d / 10000 % 100, day
            // d / 100 % 100 and hour d % 100, each zero-padded. This makes the fixed-width text
            // that pasteData parses back by position.
            return data.OrderByDescending(d => d).Select(d => (d / 1000000).ToString("D4") + "-" + (d / 10000 % 100).ToString("D2") + "-"
                + (d / 100 % 100).ToString("D2") + " " + (d % 100).ToString("D2")).ToArray();
        }

        /// <summary>The backup picked in the list is the one START restores.</summary>
        private void Restore_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
            // A SelectedIndex of -1, as after the list is cleared, shows "---". pasteData sends
            // nothing while Restore_File holds "---".
            Restore_File.Text = Restore_picker.SelectedIndex < 0 ? "---" : Restore_picker.Items[Restore_picker.SelectedIndex];
        }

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

        /// <summary>
        /// Replaces the picker's entries with the sorted dates, so index 0 is always the newest
        /// backup. The selection is reset before clearing so that no stale index remains. The empty
        /// catch leaves whatever entries were already added.
        /// </summary>
        private async Task getData(int[] data)
        {
            try
            {
                string[] date_list = sortDate(data);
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

        /// <summary>
        /// There are three outcomes. A first date of -1 means the collector reported failure: the
        /// list is cleared and "Failed" is shown. An empty list clears the picker and shows "No
        /// backup found". Any other list fills the picker.
        /// </summary>
        private async Task searchData()
        {
            try
            {
                fileDate_response file_res = await PostRequest_fileDate(Global.DC1_IP, "Backup/Restore", "Search");
                if (file_res.FileDate.Length != 0)
                {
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
                // The fixed offsets 0, 5, 8 and 11 follow the "YYYY-MM-DD HH" layout from
                // sortDate. Text shorter than that makes Substring throw, and the empty catch
                // below ends the method without a message.
                int year = Convert.ToInt32(fileDate.Substring(0, 4));
                int month = Convert.ToInt32(fileDate.Substring(5, 2));
                int day = Convert.ToInt32(fileDate.Substring(8, 2));
                int hour = Convert.ToInt32(fileDate.Substring(11, 2));
                // Rebuilds the same integer that the collector listed. For example, hour 9 adds 9
                // and day 14 adds 1400.
                int file_date = year * 1000000 + month * 10000 + day * 100 + hour;

                if (Restore_File.Text != "---")
                {
                    // The collector is checked again just before sending, because the phone may
                    // have left its Wi-Fi since the list was read.
                    if (Check_DC1_Connection() != 65535)
                    {
                        response paste = await PostRequest_paste(Global.DC1_IP, "Backup/Restore", "Paste", file_date);
                        // Result 0 shows "Failed", 1 shows "Restore started" and 3 shows "No
                        // backup found". Any other code shows nothing but is still kept in
                        // paste_res.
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
                        paste_res = paste.res;
                    }
                    else
                    {
                        // Without a connection nothing is sent. The user is sent to the Wi-Fi
                        // popup, and this method returns only once Is_Selecting_Device turns
                        // false. It does not retry the paste.
                        await DisplayAlert("", Lang_Output[4], "OK");
                        WiFi_Control_Center.Scan_Target = 1;
                        await Navigation.PushPopupAsync(new WiFi_Control_Center());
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

        private async void Btn_DC1_Restore_Clicked(object sender, EventArgs e)
        {
            // Backup stays disabled until the connection check and the search below finish, and is
            // enabled again at the end.
            Backup.IsEnabled = false;
            for (int i = 1; i <= step_context.Length; i++)
            {
                // Each label is looked up by its XAML name, so the names must stay step1, step2
                // and so on. All six are hidden and greyed before a new run.
                Label step = restore_step.FindByName<Label>("step" + i.ToString());
                step.IsEnabled = false;
                step.IsVisible = false;
                step.TextColor = Color.Gray;
            }
            restore_status.IsVisible = false;
            restore_status.TextColor = Color.Red;
            // The status starts as a hidden, red "LOADING ". restore_status_text[1] holds the
            // finished text.
            restore_status.Text = restore_status_text[0];

            // This repeats until Check_DC1_Connection answers. Each failure shows the connect
            // message and waits, polling once a second, while the Wi-Fi popup is open.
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

            // Stores the SSID reported once the collector answers, as the collector's target
            // network.
            WiFi_Control_Center.Target_DC1_SSID = WiFi_Control_Center.Get_Current_Connected_SSID(1);
            await searchData();
            if (Restore_picker.Items.Count != 0)
            {
                // Focus opens the picker only when the search returned at least one backup.
                Restore_picker.Focus();
            }
            Backup.IsEnabled = true;
        }
    }
}
