/*
 * Drives the restore view of a backup/restore page. It reads a per-step status array from the DC1
 * over HTTP, then walks the steps in order. Each step's label is coloured by its code, and the
 * step is polled while its code is 1. Some steps go offline while they run, so the first, third
 * and fourth steps first wait for a fixed time and repeatedly reconnect Wi-Fi to the DC1 before
 * polling starts. Shared fields carry state between the waiting branches and the polling loop:
 * status_list, connect_flag, need_break_process, is_timeout and the loop timers. Global flags mark
 * when a reconnect is in progress.
 */
using System;
using OxyPlot;
using OxyPlot.Xamarin.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Forms;
using XLabs.Ioc;
using System.Net.Http;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Plugin.Settings.Abstractions;
using Plugin.Settings;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
    public partial class DC1_BackupRestore : ContentPage
    {
        /// <summary>
        /// Runs the whole restore monitor once. It returns early only when the first status request
        /// fails three times, and otherwise when the step loop ends or aborts.
        /// </summary>
        private async Task restore_process()
        {
            // Turns the three page buttons off for the whole run; no path through this method
            // turns them back on.
            Restore.IsEnabled = false;
            Backup.IsEnabled = false;
            Set_btn.IsEnabled = false;

            // Counts attempts at the first status request.
            int retry_count = 0;

            // The four-minute block count and the time it counts start from zero on every run.
            // Both step 3 branches count up to 4 against it.
            four_min_count = 0;
            loopTime = 0;

            // Cleared only here, so once the polling loop sets it, it stays set for every later
            // step of this run.
            is_timeout = false;

            // Set false here and never changed in this method, so the Wi-Fi prompt block below
            // runs every time it is reached.
            bool still_have_popup = false;

            while (true)
            {
                // Traced: a failure at counts 1, 2 and 3 each loops back, and the alert fires when
                // the fourth pass finds the count at 3, so three requests are made in all.
                if (retry_count == 3)
                {
                    await DisplayAlert("", Lang_Output[4], "OK");
                    return;
                }

                try
                {
                    retry_count++;
                    // RestoreStatus holds one code per step and is indexed by the same i as
                    // step_context below; InvWifiNum is stored but not used in this method.
                    pasteStatus_response first_response = await PostRequest_pasteStatus(Global.DC1_IP, "Backup/Restore", "Paste_Status");
                    status_list = first_response.RestoreStatus;
                    invWifiNum = first_response.InvWifiNum;
                    // The ten-second pause belongs to a successful attempt only; a thrown request
                    // skips it and retries at once.
                    await Task.Delay(TimeSpan.FromSeconds(10));
                }
                catch
                {
                    // Any exception from the request or the delay counts as one failed attempt.
                    continue;
                }
                break;
            }

            // Step i maps to the status code status_list[i] and to the label named "step" + (i +
            // 1), so step 0 drives label step1.
            for (int i=0; i< step_context.Length; i++)
            {
                bool step_failed = false;

                // Everything in a step sits inside this try so that any exception, such as a
                // failed request or a missing label, makes the catch below repeat the same step.
                try
                {
                    // Shows the one-based step number after the fixed prefix text.
                    restore_status.Text = Lang_Display[4] + (i + 1);
                    // Code 0 marks a step that will not run: it is greyed and skipped, with no
                    // polling and no final recolouring.
                    if (status_list[i] == 0)
                    {
                        restore_step.FindByName<Label>("step" + (i + 1)).TextColor = Color.Gray;
                        continue;
                    }
                    else if (status_list[i] == 2)
                    {
                        // A step already at 2 or 3 is coloured now; the polling loop below does
                        // not run for it, and the same colour is applied again afterwards.
                        restore_step.FindByName<Label>("step" + (i + 1)).TextColor = Color.Blue;
                    } else if (status_list[i] == 3)
                    {
                        restore_step.FindByName<Label>("step" + (i + 1)).TextColor = Color.Red;
                    }
                    else if (status_list[i] == 1)    //是指步驟進行中,且像素資訊會有變化的
                    {
                        // Only steps 0, 2 and 3 have a waiting branch; an in-progress code at any
                        // other index goes straight to polling.
                        if (i == 0)    //第一步
                        {
                            connect_flag = false;

                            // Wait budget in seconds, shown in the alert and used as the pass
                            // count of the loop.
                            waiting_time = 150;

                            // The alert is not awaited, so the countdown runs while the dialog is
                            // still open.
                            DisplayAlert("", Lang_Display[8] + waiting_time + Lang_Display[9] + waiting_time + Lang_Display[10], "OK");
                            // Start of the wall-clock window that the 150-second and 165-second
                            // checks below measure from.
                            startTime = DateTime.Now;

                            // Each pass takes at least one second, and longer when a check or a
                            // reconnect inside it is slow.
                            for (int j = 1; j <= waiting_time; j++)
                            {
                                await Task.Delay(TimeSpan.FromSeconds(1));
                                // Dots cycle with j: j=1 gives three, j=2 gives five, j=3 gives
                                // seven, j=4 gives three again.
                                if ((j % 3) == 1)
                                {
                                    restore_step.FindByName<Label>("step" + (i + 1)).Text = step_context[i] + "...";
                                }
                                else if ((j % 3) == 2)
                                {
                                    restore_step.FindByName<Label>("step" + (i + 1)).Text = step_context[i] + ".....";
                                }
                                else
                                {
                                    restore_step.FindByName<Label>("step" + (i + 1)).Text = step_context[i] + ".......";
                                }

                                // The code treats 65535 as "DC1 not reachable"; any other value
                                // counts as connected.
                                int status_check = Check_DC1_Connection();

                                if (status_check == 65535)
                                {
                                    connect_flag = false;
                                    // endTime is still the stamp from the end of the previous
                                    // pass, or whatever it held before this branch on the first
                                    // pass, so this measures time only up to that pass.
                                    TimeSpan time_diff = endTime - startTime;

                                    // It steps in only after at least 150 seconds without a link,
                                    // and then only on passes j = 1, 4, 7, and so on.
                                    if (time_diff.TotalSeconds >= 150)
                                    {
                                        if (j%3==1)
                                        {
                                            if (still_have_popup == false)
                                            {
                                                // This global flag is raised around the prompts and
                                                // lowered after them, whether or not the prompts
                                                // were shown.
                                                Global.Requesting_wifi_off_on = true;

                                                // Only on Android API level 29 or later is the user
                                                // sent to the Wi-Fi settings screen, between two
                                                // identical prompts.
                                                if ((int)Android.OS.Build.VERSION.SdkInt >= 29)
                                                {
                                                    await DisplayAlert("", Lang_Display[13], "ok");
                                                    Modbus Modbus = new Modbus();
                                                    Modbus.Popup_WiFi_Setting();

                                                    await DisplayAlert("", Lang_Display[13], "ok");
                                                }
                                                Global.Requesting_wifi_off_on = false;
                                            }

                                            // This shared flag is raised for the duration of each
                                            // reconnect call in this method.
                                            Global.RequestNetwork_Is_Working = true;
                                            WiFi_Control_Center Wifi_Control_Center = new WiFi_Control_Center();
                                            await Wifi_Control_Center.Wait_For_DC1_Connection();
                                            Global.RequestNetwork_Is_Working = false;

                                        }
                                    }
                                }
                                else
                                {
                                    // A reachable DC1 ends the wait early and marks the step as
                                    // reconnected.
                                    connect_flag = true;
                                    break;
                                }

                                endTime = DateTime.Now;
                                // Traced: with waiting_time 150 the loop stops once 165 seconds
                                // have passed since startTime, even if j has not reached 150.
                                if ((endTime - startTime).TotalSeconds >= waiting_time + 15)
                                {
                                    break;
                                }
                            }



                            // If the wait ended without a link, reconnecting repeats with no limit
                            // until the DC1 answers.
                            if (connect_flag != true)
                            {
                                while (Check_DC1_Connection() == 65535)
                                {
                                    Global.RequestNetwork_Is_Working = true;
                                    WiFi_Control_Center Wifi_Control_Center = new WiFi_Control_Center();
                                    await Wifi_Control_Center.Connect_To_DC1();
                                    // The static selection flag is cleared after each
                                    // Connect_To_DC1 call.
                                    WiFi_Control_Center.Is_Selecting_Device = false;
                                    Global.RequestNetwork_Is_Working = false;
                                }
                            }
                        }
                        else if (i == 2 && status_list[3] == 1)    //有join wifi的時候
                        {
                            // This branch is taken for step index 2 when step index 3 also reports
                            // code 1.
                            connect_flag = false;

                            // Wait budget in seconds; 60 more than the branch where step index 3
                            // is 0.
                            waiting_time = 1030;

                            // Not awaited, so the countdown starts while the dialog is shown.
                            DisplayAlert("", Lang_Display[11] + waiting_time + Lang_Display[9] + waiting_time + Lang_Display[10], "OK");
                            for (int j = 1; j <= waiting_time; j++)
                            {
                                // Stamped at the top of each pass, so loopTime below includes the
                                // delay, the label update, the check and any reconnect wait of the
                                // pass.
                                loop_start_time = DateTime.Now;

                                await Task.Delay(TimeSpan.FromSeconds(1));

                                if ((j % 3) == 1)
                                {
                                    restore_step.FindByName<Label>("step" + (i + 1)).Text = step_context[i] + "...";
                                }
                                else if ((j % 3) == 2)
                                {
                                    restore_step.FindByName<Label>("step" + (i + 1)).Text = step_context[i] + ".....";
                                }
                                else
                                {
                                    restore_step.FindByName<Label>("step" + (i + 1)).Text = step_context[i] + ".......";
                                }

                                int status_check = Check_DC1_Connection();

                                if (status_check == 65535)
                                {
                                    connect_flag = false;

                                    // While the DC1 is unreachable, a reconnect wait runs on
                                    // passes j = 29, 59, 89, and so on.
                                    if (j % 30 == (30 - 1))
                                    {
                                        Global.RequestNetwork_Is_Working = true;
                                        WiFi_Control_Center Wifi_Control_Center = new WiFi_Control_Center();
                                        await Wifi_Control_Center.Wait_For_DC1_Connection();
                                        Global.RequestNetwork_Is_Working = false;
                                    }
                                }
                                else
                                {
                                    connect_flag = true;
                                    break;
                                }

                                loop_end_time = DateTime.Now;
                                // Running total of pass durations, carried across passes and spent
                                // in 240-second blocks below.
                                loopTime = loopTime + (loop_end_time - loop_start_time).TotalSeconds;

                                // Traced: loopTime 239.5 plus a 1.2-second pass gives 240.7, so
                                // the count rises by one and 0.7 seconds carry into the next
                                // block.
                                if (loopTime > 240)
                                {
                                    four_min_count++;
                                    loopTime = loopTime - 240;

                                    // The fourth block means more than 960 accumulated seconds
                                    // without a link; one forced reconnect then decides the step.
                                    if (four_min_count == 4)
                                    {
                                        await DisplayAlert("", Lang_Display[12], "ok");
                                        Global.RequestNetwork_Is_Working = true;
                                        WiFi_Control_Center Wifi_Control_Center = new WiFi_Control_Center();
                                        await Wifi_Control_Center.Connect_To_DC1();
                                        WiFi_Control_Center.Is_Selecting_Device = false;
                                        Global.RequestNetwork_Is_Working = false;

                                        // Still unreachable after the forced reconnect, so the
                                        // whole restore is abandoned.
                                        if (Check_DC1_Connection() == 65535)
                                        {
                                            need_break_process = true;
                                            break;
                                        }

                                        // Refreshes the statuses so the step's outcome can be
                                        // judged from the device itself.
                                        pasteStatus_response response_content_2 = await PostRequest_pasteStatus(Global.DC1_IP, "Backup/Restore", "Paste_Status");
                                        status_list = response_content_2.RestoreStatus;
                                        invWifiNum = response_content_2.InvWifiNum;
                                        // A code of 3 at index 2 aborts the run; anything else is
                                        // treated as reconnected and left for the polling loop to
                                        // finish.
                                        if (status_list[2] == 3)
                                        {
                                            need_break_process = true;
                                            break;
                                        } else
                                        {
                                            need_break_process = false;
                                            connect_flag = true;
                                            break;
                                        }
                                        
                                    }
                                    
                                    // Each 240-second block that is not the fourth ends with a
                                    // full wait for the DC1 connection.
                                    Global.RequestNetwork_Is_Working = true;
                                    WiFi_Control_Center Wifi_Control_Center2 = new WiFi_Control_Center();
                                    await Wifi_Control_Center2.Wait_For_DC1_Connection();
                                    WiFi_Control_Center.Is_Selecting_Device = false;
                                    Global.RequestNetwork_Is_Working = false;
                                }
                            }

                            // Leaves the step loop and ends the restore, skipping polling and
                            // recolouring.
                            if (need_break_process)
                            {
                                break;
                            }

                            // Unlike the other branches, this branch makes one reconnect attempt
                            // here and does not loop until the DC1 answers.
                            if (connect_flag != true)
                            {
                                Global.RequestNetwork_Is_Working = true;
                                WiFi_Control_Center Wifi_Control_Center2 = new WiFi_Control_Center();
                                await Wifi_Control_Center2.Connect_To_DC1();
                                WiFi_Control_Center.Is_Selecting_Device = false;
                                Global.RequestNetwork_Is_Working = false;
                            }


                        }
                        else if (i == 2 && status_list[3] == 0)    //沒有join wifi的時候
                        {
                            // This branch is taken for step index 2 when step index 3 reports 0.
                            connect_flag = false;

                            // Wait budget in seconds; 60 fewer than the branch where step index 3
                            // is 1.
                            waiting_time = 970;

                            // Not awaited, so the countdown starts while the dialog is shown.
                            DisplayAlert("", Lang_Display[11] + waiting_time + Lang_Display[9] + waiting_time + Lang_Display[10], "OK");
                            for (int j = 1; j <= waiting_time; j++)
                            {
                                loop_start_time = DateTime.Now;

                                await Task.Delay(TimeSpan.FromSeconds(1));

                                if ((j % 3) == 1)
                                {
                                    restore_step.FindByName<Label>("step" + (i + 1)).Text = step_context[i] + "...";
                                }
                                else if ((j % 3) == 2)
                                {
                                    restore_step.FindByName<Label>("step" + (i + 1)).Text = step_context[i] + ".....";
                                }
                                else
                                {
                                    restore_step.FindByName<Label>("step" + (i + 1)).Text = step_context[i] + ".......";
                                }

                                int status_check = Check_DC1_Connection();

                                if (status_check == 65535)
                                {
                                    connect_flag = false;

                                    // Reconnect waits fall on passes j = 29, 59, 89, and so on,
                                    // the same rhythm as the other step-index-2 branch.
                                    if (j % 30 == (30 - 1))
                                    {
                                        Global.RequestNetwork_Is_Working = true;
                                        WiFi_Control_Center Wifi_Control_Center = new WiFi_Control_Center();
                                        await Wifi_Control_Center.Wait_For_DC1_Connection();
                                        Global.RequestNetwork_Is_Working = false;
                                    }
                                }
                                else
                                {
                                    connect_flag = true;
                                    break;
                                }

                                loop_end_time = DateTime.Now;
                                loopTime = loopTime + (loop_end_time - loop_start_time).TotalSeconds;

                                // Same 240-second block accounting as the other step-index-2
                                // branch, using the same shared counters.
                                if (loopTime > 240)
                                {
                                    four_min_count++;

                                    loopTime = loopTime - 240;

                                    // Unlike the other step-index-2 branch, the fourth block gives
                                    // the user no alert before the forced reconnect.
                                    if (four_min_count == 4)
                                    {
                                        Global.RequestNetwork_Is_Working = true;
                                        WiFi_Control_Center Wifi_Control_Center = new WiFi_Control_Center();
                                        await Wifi_Control_Center.Connect_To_DC1();
                                        WiFi_Control_Center.Is_Selecting_Device = false;
                                        Global.RequestNetwork_Is_Working = false;

                                        // Unreachable after the forced reconnect, so the restore
                                        // is abandoned.
                                        if (Check_DC1_Connection() == 65535)
                                        {
                                            need_break_process = true;
                                            break;
                                        }

                                        // Fresh statuses decide whether step index 2 failed.
                                        pasteStatus_response response_content_2 = await PostRequest_pasteStatus(Global.DC1_IP, "Backup/Restore", "Paste_Status");
                                        status_list = response_content_2.RestoreStatus;
                                        invWifiNum = response_content_2.InvWifiNum;
                                        // Code 3 aborts; otherwise polling takes over with
                                        // connect_flag set.
                                        if (status_list[2] == 3)
                                        {
                                            need_break_process = true;
                                            break;
                                        }
                                        else
                                        {
                                            need_break_process = false;
                                            connect_flag = true;
                                            break;
                                        }

                                    }
                                    // Each block before the fourth ends with a full wait for the
                                    // DC1 connection.
                                    Global.RequestNetwork_Is_Working = true;
                                    WiFi_Control_Center Wifi_Control_Center2 = new WiFi_Control_Center();
                                    await Wifi_Control_Center2.Wait_For_DC1_Connection();
                                    WiFi_Control_Center.Is_Selecting_Device = false;
                                    Global.RequestNetwork_Is_Working = false;
                                }
                            }

                            // Propagates the abort out of the step loop.
                            if (need_break_process)
                            {
                                break;
                            }

                            // Here reconnecting repeats with no limit until the DC1 answers.
                            if (connect_flag != true)
                            {
                                while (Check_DC1_Connection() == 65535)
                                {
                                    Global.RequestNetwork_Is_Working = true;
                                    WiFi_Control_Center Wifi_Control_Center2 = new WiFi_Control_Center();
                                    await Wifi_Control_Center2.Connect_To_DC1();
                                    WiFi_Control_Center.Is_Selecting_Device = false;
                                    Global.RequestNetwork_Is_Working = false;
                                }
                            }
                        }
                        else if (i == 3)    //設定json到invt
                        {
                            // Step index 3 waits for the DC1 with no block accounting and no
                            // forced abort.
                            connect_flag = false;

                            // Wait budget in seconds for this step.
                            waiting_time = 70;
                            // Not awaited, so the countdown runs under the open dialog.
                            DisplayAlert("", Lang_Display[11] + waiting_time + Lang_Display[9] + waiting_time + Lang_Display[10], "OK");

                            for (int j = 1; j <= waiting_time; j++)
                            {
                                await Task.Delay(TimeSpan.FromSeconds(1));
                                if ((j % 3) == 1)
                                {
                                    restore_step.FindByName<Label>("step" + (i + 1)).Text = step_context[i] + "...";
                                }
                                else if ((j % 3) == 2)
                                {
                                    restore_step.FindByName<Label>("step" + (i + 1)).Text = step_context[i] + ".....";
                                }
                                else
                                {
                                    restore_step.FindByName<Label>("step" + (i + 1)).Text = step_context[i] + ".......";
                                }

                                int status_check = Check_DC1_Connection();

                                if (status_check == 65535)
                                {
                                    connect_flag = false;

                                    // Reconnect waits fall on passes j = 19, 39 and 59 while the
                                    // DC1 is unreachable.
                                    if (j % 20 == (20 - 1))
                                    {
                                        Global.RequestNetwork_Is_Working = true;
                                        WiFi_Control_Center Wifi_Control_Center = new WiFi_Control_Center();
                                        await Wifi_Control_Center.Wait_For_DC1_Connection();
                                        Global.RequestNetwork_Is_Working = false;
                                    }
                                }
                                else
                                {
                                    connect_flag = true;
                                    break;
                                }
                            }



                            // Reconnects until the DC1 answers; unlike the other branches, this
                            // loop does not clear Is_Selecting_Device.
                            if (connect_flag != true)
                            {
                                while (Check_DC1_Connection() == 65535)
                                {
                                    Global.RequestNetwork_Is_Working = true;
                                    WiFi_Control_Center Wifi_Control_Center2 = new WiFi_Control_Center();
                                    await Wifi_Control_Center2.Connect_To_DC1();
                                    Global.RequestNetwork_Is_Working = false;
                                }
                            }
                        }
                    }

                    // Counts polls only to choose the dots shown on the label.
                    int poll_count = 0;

                    // Polls until this step's code leaves 1, or until a timeout or abort breaks
                    // out; a step whose code is not 1 skips the loop.
                    while (status_list[i] == 1)
                    {
                        try
                        {
                            poll_count++;

                            // Same cycle as the waiting loops: poll 1 gives three dots, poll 2
                            // five, poll 3 seven.
                            if ((poll_count % 3) == 0)
                            {
                                restore_step.FindByName<Label>("step" + (i + 1)).Text = step_context[i] + ".......";
                            }
                            else if ((poll_count % 3) == 1)
                            {
                                restore_step.FindByName<Label>("step" + (i + 1)).Text = step_context[i] + "...";
                            }
                            else
                            {
                                restore_step.FindByName<Label>("step" + (i + 1)).Text = step_context[i] + ".....";
                            }

                            // Replaces the whole status array each poll, so later steps are judged
                            // on the newest codes.
                            pasteStatus_response response_content = await PostRequest_pasteStatus(Global.DC1_IP, "Backup/Restore", "Paste_Status");
                            status_list = response_content.RestoreStatus;
                            invWifiNum = response_content.InvWifiNum;

                            // Adds up every step's code to detect an all-zero reply.
                            int status_list_sum = 0;

                            for (int k = 0; k < status_list.Length; k++)
                            {
                                status_list_sum = status_list_sum + status_list[k];
                            }

                            // Every code at 0 is taken as a timeout: polling stops and the later
                            // ten-second pauses are skipped for the rest of the run.
                            if (status_list_sum == 0)
                            {
                                is_timeout = true;
                                break;
                            }

                            
                            // Step index 2 reporting 3 aborts the whole restore, whichever step is
                            // being polled.
                            if (status_list[2] == 3)
                            {
                                need_break_process = true;
                                break;
                            }

                            // About one poll per second; a thrown request or lookup is swallowed
                            // and the loop polls again at once, without this pause.
                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }
                        catch
                        {

                        }
                    }

                    // Ends the restore without recolouring the current step.
                    if (need_break_process)
                        break;

                    // These pauses run only while no all-zero reply has been seen in this run.
                    if (!is_timeout)
                    {
                        // Traced: after step 0, with step 1 at 0 and step 2 or 3 at 1, the monitor
                        // waits ten seconds before the next step.
                        if (i == 0 && status_list[1] == 0 && (status_list[2] == 1 || status_list[3] == 1)) 
                        {
                            await Task.Delay(TimeSpan.FromSeconds(10));   
                        }

                        // After step 1, a ten-second pause follows when step 2 or step 3 is at 1.
                        if (i == 1 && (status_list[2] == 1 || status_list[3] == 1))
                        {
                            await Task.Delay(TimeSpan.FromSeconds(10));
                        }
                    }

                    // Colours from the final code; a step left at 0 or 1, as after a timeout,
                    // keeps its current colour.
                    if (status_list[i] == 2)
                        restore_step.FindByName<Label>("step" + (i + 1)).TextColor = Color.Blue;
                    else if (status_list[i] == 3)
                        restore_step.FindByName<Label>("step" + (i + 1)).TextColor = Color.Red;
                    // Drops the animated dots and leaves the plain step name.
                    restore_step.FindByName<Label>("step" + (i + 1)).Text = step_context[i];
                }
                catch
                {
                    // Any exception in the step marks it for a retry.
                    step_failed = true;
                }

                if (step_failed)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                    // Offsets the for loop's increment, so after a one-second pause the same step
                    // runs again from the start, including its waiting branch.
                    i--;
                }
            }
        }
    }
}
