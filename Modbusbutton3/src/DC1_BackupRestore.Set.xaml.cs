/*
 * Restores a saved configuration from the file named in Restore_File to a device, and shows its
 * progress. pasteData is retried while it sets paste_res to -2. If it stays at -2 after three
 * attempts, the device picker popup is opened instead. When paste_res ends as 1 or 4, the step
 * labels are shown and restore_process runs. Afterwards the page reads the shared fields
 * is_timeout, need_break_process and temp_status_list to decide which result to show.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC1_BackupRestore : ContentPage
    {
        private async void Btn_Set_DC1_Clicked(object sender, EventArgs e)
        {
            int paste_count = 0;
            // Both shared results are reset so that values from an earlier run cannot leak into
            // this one.
            temp_status_list = null;
            paste_res = 0;
            await pasteData(Restore_File.Text);
            paste_count++;
            // Trace: the first call gives a count of 1. Each retry raises the count before calling
            // again. The third call happens at count 3, and that breaks out of the loop, so
            // pasteData runs at most three times.
            while (paste_res == -2)
            {
                paste_count++;
                await pasteData(Restore_File.Text);
                if (paste_count == 3)
                {
                    await DisplayAlert("", Lang_Output[4].ToString(), "OK");
                    // Scan_Target is set before the popup opens, and the loop below waits by
                    // polling Is_Selecting_Device once a second until the selection is done.
                    // paste_res is still -2 after this, so the restore block below is skipped.
                    WiFi_Control_Center.Scan_Target = 1;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());
                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                    break;
                }
            }
            if (paste_res == 1 || paste_res == 4)
            {
                Restore_File.IsEnabled = true;
                Restore_File.IsVisible = true;
                restore_status.IsEnabled = true;
                restore_status.IsVisible = true;
                restore_status.Text = restore_status_text[0];
                // The labels are looked up by name as step1, step2 and so on, one per entry of
                // step_context. The label names are 1-based, while the index into step_context is
                // 0-based.
                for (int i = 1; i <= step_context.Count(); i++)
                {
                    restore_step.FindByName<Label>("step" + i.ToString()).IsEnabled = true;
                    restore_step.FindByName<Label>("step" + i.ToString()).IsVisible = true;
                    restore_step.FindByName<Label>("step" + i.ToString()).Text = step_context[i - 1];
                }
                await restore_process();
                if (is_timeout)
                {
                    for (int j = 1; j <= step_context.Count(); j++)
                    {
                        restore_step.FindByName<Label>("step" + j.ToString()).IsEnabled = false;
                        restore_step.FindByName<Label>("step" + j.ToString()).IsVisible = false;
                        restore_step.FindByName<Label>("step" + j.ToString()).Text = step_context[j - 1];
                    }
                    restore_status.IsVisible = false;
                    DisplayAlert(Lang_Display[6], Lang_Display[7], "OK");
                    // A return value of 65535 from Check_DC1_Connection keeps the picker reopening
                    // until a connection check returns any other value.
                    while (Check_DC1_Connection() == 65535)
                    {
                        WiFi_Control_Center.Scan_Target = 1;
                        await Navigation.PushPopupAsync(new WiFi_Control_Center());
                        while (WiFi_Control_Center.Is_Selecting_Device)
                        {
                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }
                    }
                }
                else
                {
                    try
                    {
                        if (need_break_process)
                        {
                            for (int j = 1; j <= step_context.Count(); j++)
                            {
                                restore_step.FindByName<Label>("step" + j.ToString()).IsEnabled = false;
                                restore_step.FindByName<Label>("step" + j.ToString()).IsVisible = false;
                                restore_step.FindByName<Label>("step" + j.ToString()).Text = step_context[j - 1];
                            }
                            restore_status.Text = "";
                            restore_status.IsVisible = false;
                            DisplayAlert("", Lang_Display[3], "OK");
                        }
                        else
                        {
                            String Error_Status = "";
                            // Each entry with a status of 3 adds one line to the message, built
                            // from Lang_Display[4], the 1-based entry number and that entry's
                            // error_code. For example, a 3 at index 0 gives Lang_Display[4]
                            // followed by "1 " and error_code[0].
                            for (int i = 0; i < status_list.Count(); i++)
                            {
                                if (temp_status_list.RestoreStatus[i] == 3)
                                {
                                    Error_Status += Lang_Display[4] + (i + 1) + " " + error_code[i] + "\n";
                                }
                            }
                            restore_status.TextColor = Color.Green;
                            restore_status.Text = restore_status_text[1];
                            if (Error_Status != "")
                            {
                                await DisplayAlert("", Error_Status, "OK");
                            }
                            else
                            {
                                await DisplayAlert("", Lang_Display[5], "OK");
                            }
                        }
                    }
                    catch
                    {
                        for (int j = 1; j <= step_context.Count(); j++)
                        {
                            restore_step.FindByName<Label>("step" + j.ToString()).IsEnabled = false;
                            restore_step.FindByName<Label>("step" + j.ToString()).IsVisible = false;
                            restore_step.FindByName<Label>("step" + j.ToString()).Text = step_context[j - 1];
                        }
                        restore_status.IsVisible = false;
                    }
                }
                // The buttons are re-enabled and the file name is reset only when paste_res was 1
                // or 4.
                Restore.IsEnabled = true;
                Backup.IsEnabled = true;
                Set_btn.IsEnabled = true;
                Restore_File.Text = "---";
            }

        }
    }
}
