/*
 * Handles the Next button of the WiFi_Control_Center popup. After validating input, it connects in
 * order to a DC1 access point, to each inverter SSID in a list, and to a router; each step runs
 * only when a bit of Scan_Target is set and its target SSID is non-empty. Each step runs a loop
 * that calls a connect method and retries once when Need_Try_Default_PW is raised. Otherwise it
 * pushes WiFi_Password_Input and polls once a second on the shared static fields Check_SSID and
 * Update_Password. One Running_UI popup shows progress for all steps, and the handler finishes by
 * recording the registration path, closing popups and clearing the shared password fields.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
    public partial class WiFi_Control_Center : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Runs as async void, so nothing awaits it and an exception that escapes the catch below
        /// would not reach the caller; the whole body is therefore wrapped in try/catch.
        /// </summary>
        private async void Button_Next_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                // Starts a new run in the scan log with a marker and timestamp; the short markers
                // appended along the way show in the log how far a run got.
                Settings.Log_Item_Scan += "\n1-------\n" + System.DateTime.Now;
                // These shared flags are set before the first await, so other code reading them
                // sees a check in progress; Check_SSID starts true so that the first pass of each
                // connect loop makes an attempt instead of waiting.
                WiFi_Control_Center.Is_Checking_Device_Password = true;
                Activity_Status.IsRunning = true;
                WiFi_Control_Center.Check_SSID = true;
                bool Check_OK_Result = false;
                // Counts Running_UI popups pushed so far; only the DC1 step pushes one
                // unconditionally, and later steps push one only while this is still 0, so a run
                // shows a single progress popup.
                int Dialog_Index = 0;
                // Both buttons stay disabled for the whole run; every early return below
                // re-enables them itself, because it skips the re-enabling at the end of the
                // method.
                Button_Next.IsEnabled = false;
                Button_Cancel.IsEnabled = false;

                if (WiFi_Control_Center.Scan_Target == 3 || WiFi_Control_Center.Scan_Target == 7)   //Set to auto process mode(DC1 Router or Ethernet).
                {
                    // When the auto-process check fails, the flags are restored and the handler
                    // returns before any input check or connection.
                    if (await Check_Selected_Auto_Process())
                    {
                        Global.AutoProcess_Connection_Type_3_Notice = false;//Reset first.
                    }
                    else
                    {
                        WiFi_Control_Center.Is_Checking_Device_Password = false;
                        Activity_Status.IsRunning = false;
                        Button_Next.IsEnabled = true;
                        Button_Cancel.IsEnabled = true;
                        return;
                    }
                }

                // Input validation runs after the auto-process check; on failure the state is
                // restored exactly as in the branch above.
                if (!await CheckInput())
                {
                    WiFi_Control_Center.Is_Checking_Device_Password = false;
                    Activity_Status.IsRunning = false;
                    Button_Next.IsEnabled = true;
                    Button_Cancel.IsEnabled = true;
                    return;
                }
                // From here on, progress is shown through Running_UI.Is_Running_Text rather than
                // this activity indicator.
                Activity_Status.IsRunning = false;

                if (WiFi_Control_Center.Target_DC1_SSID != "" && (WiFi_Control_Center.Scan_Target & 1) == 1)   //DataCollectorR1.
                {
                    // Any exception from the 4G warning is swallowed, so it can never stop the
                    // connection step; the warning is skipped entirely when Use_Old_5190Dialog is
                    // set.
                    try { if (!(Settings.Use_Old_5190Dialog)) { Settings.Log_4G += "Entry 1-";  await Display_4G_Warning(false); } } catch { /* Do Nothing */ }

                    // Passwords and the default-password flag are cleared before each step, so a
                    // value left from an earlier device or step is not reused here.
                    WiFi_Control_Center.Update_Password = "";
                    WiFi_Control_Center.Temp_Password = "";
                    Need_Try_Default_PW = false;
                    Running_UI.Is_Running_Text = Lang_Status[4] + "\n" + WiFi_Control_Center.Target_DC1_SSID;
                    await Navigation.PushPopupAsync(new Running_UI());
                    Dialog_Index += 1;

                    Check_OK_Result = false;
                    First_Try = true;
                    // Loops until Connect_DC1 succeeds; while Check_SSID is false, a pass makes no
                    // attempt and only checks the sentinel and waits one second, so the next
                    // attempt happens only after Check_SSID becomes true again.
                    while (Check_OK_Result == false)
                    {
                        if (WiFi_Control_Center.Check_SSID == true)
                        {
                            Settings.Log_Item_Scan += "a1-";
                            Check_OK_Result = await Connect_DC1();

                            // A failed attempt that raised Need_Try_Default_PW gets exactly one
                            // immediate retry; clearing the flag afterwards stops the retry from
                            // repeating on later passes.
                            if (!Check_OK_Result && Need_Try_Default_PW)
                            {
                                Check_OK_Result = await Connect_DC1();
                                Need_Try_Default_PW = false;
                            }

                            if (!Check_OK_Result)
                            {
                                // Clearing Check_SSID parks the loop in its one-second wait while
                                // the password popup is open; Target_Update_SSID tells that popup
                                // which SSID the password is for.
                                WiFi_Control_Center.Check_SSID = false;               //<-- For Device settings.
                                WiFi_Control_Center.Target_Update_SSID = WiFi_Control_Center.Target_DC1_SSID;    //Save temp data.
                                await Navigation.PushPopupAsync(new WiFi_Password_Input(), true);
                            }
                        }

                        //Get Password from WiFi_Password_Input Page.
                        if (WiFi_Control_Center.Update_Password == "XXX_Try_Another_XXX")
                        {
                            WiFi_Control_Center.Update_Password = "";
                            // Guarded so nothing is popped when the popup stack is already empty.
                            if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count != 0)
                                await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(false);                //Close "Running_UI".

                            Running_UI.Is_Running_Text = "";
                            WiFi_Control_Center.Is_Checking_Device_Password = false;
                            Button_Next.IsEnabled = true;
                            Button_Cancel.IsEnabled = true;
                            return;
                        }

                        await Task.Delay(TimeSpan.FromSeconds(1));   //Waiting for the next wifi to connect.
                    }

                    Running_UI.Is_Running_Text = Running_UI.Is_Running_Text + "\n" + Lang_Display[0];
                    await Task.Delay(TimeSpan.FromMilliseconds(300));   //為了讓Dialog_Text與成功訊息也能同步顯示.

                    // Records the SSID with whatever Temp_Password holds after the successful
                    // connect; the first argument is 0 here, 1 in the inverter step and 2 in the
                    // router step.
                    Update_SSID_History(0, WiFi_Control_Center.Target_DC1_SSID, Temp_Password);
                }


                if (WiFi_Control_Center.Target_Inv_SSID != "" && (WiFi_Control_Center.Scan_Target & 2) == 2)    //Inverter.
                {
                    Settings.Log_B2 += "1-";
                    try { if (!(Settings.Use_Old_5190Dialog)) { Settings.Log_4G += "Entry 2-"; await Display_4G_Warning(false); } } catch { /* Do Nothing */ }    

                    WiFi_Control_Center.Update_Password = "";
                    WiFi_Control_Center.Temp_Password = "";
                    Need_Try_Default_PW = false;
                    // This text is replaced for each inverter inside the loop below, so it is only
                    // shown if the list turns out empty.
                    Running_UI.Is_Running_Text = Lang_Status[2];

                    if (Dialog_Index == 0)
                    {
                        await Navigation.PushPopupAsync(new Running_UI());
                        Dialog_Index += 1;
                    }

                    // Target_Inv_SSID only gates entry to this step; each list entry then
                    // overwrites it, and after the loop it holds the last entry. An empty list
                    // connects to nothing and adds nothing to the serial-number and password
                    // lists.
                    for (int i = 0; i < WiFi_Control_Center.WiFi_Inverter_SSID_List.Count; i++)
                    {
                        Settings.Log_B2 += "2-";
                        // The result and First_Try are reset for every inverter, so each one
                        // starts a fresh connect loop.
                        Check_OK_Result = false;
                        First_Try = true;
                        WiFi_Control_Center.Target_Inv_SSID = WiFi_Control_Center.WiFi_Inverter_SSID_List[i];
                        Running_UI.Is_Running_Text = Lang_Status[4] + "\n" + WiFi_Control_Center.Target_Inv_SSID;
                        Settings.Log_Item_10 += "B1[Target_Inv_SSID=" + WiFi_Control_Center.Target_Inv_SSID + "]-";

                        // Same connect-and-wait loop as in the DC1 step, but calling Connect_Inv
                        // for the current list entry.
                        while (Check_OK_Result == false)
                        {
                            if (WiFi_Control_Center.Check_SSID == true)
                            {
                                Settings.Log_B2 += "3-";
                                Settings.Log_Item_10 += "B2-";
                                Check_OK_Result = await Connect_Inv();
                                Settings.Log_B2 += "32-";
                                Settings.Log_Item_10 += "B3-";

                                if (!Check_OK_Result && Need_Try_Default_PW)
                                {
                                    Settings.Log_B2 += "33-";
                                    Settings.Log_Item_10 += "B4-";
                                    Check_OK_Result = await Connect_Inv();
                                    Need_Try_Default_PW = false;
                                }

                                if (!Check_OK_Result)
                                {
                                    Settings.Log_B2 += "34-";
                                    Settings.Log_Item_10 += "B5-";
                                    WiFi_Control_Center.Check_SSID = false;               //<-- For Device settings.
                                    WiFi_Control_Center.Target_Update_SSID = WiFi_Control_Center.Target_Inv_SSID;    //Save temp data.
                                    Settings.Log_Item_10 += "B6[Target+Update_SSID=" + WiFi_Control_Center.Target_Update_SSID + "]-";
                                    // Unlike the DC1 step, this popup is pushed without the extra
                                    // true argument.
                                    await Navigation.PushPopupAsync(new WiFi_Password_Input());
                                }
                                Settings.Log_B2 += "35-";
                            }

                            //Get Password from WiFi_Password_Input Page.
                            if (WiFi_Control_Center.Update_Password == "XXX_Try_Another_XXX")
                            {
                                Settings.Log_B2 += "36-";
                                Settings.Log_Item_10 += "B7-";
                                WiFi_Control_Center.Update_Password = "";
                                if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count != 0)
                                    await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(false);                //Close "Running_UI".
                                Settings.Log_B2 += "37-";
                                Running_UI.Is_Running_Text = "";
                                WiFi_Control_Center.Is_Checking_Device_Password = false;
                                Button_Next.IsEnabled = true;
                                Button_Cancel.IsEnabled = true;
                                return;
                            }

                            await Task.Delay(TimeSpan.FromSeconds(1));   //Waiting for the next wifi to connect.
                        }

                        Settings.Log_B2 += "38-";
                        Settings.Log_Item_10 += "B8-";
                        Running_UI.Is_Running_Text = Running_UI.Is_Running_Text + "\n" + Lang_Display[0];
                        await Task.Delay(TimeSpan.FromMilliseconds(300));   //為了讓Dialog_Text與成功訊息也能同步顯示.

                        Update_SSID_History(1, WiFi_Control_Center.Target_Inv_SSID, Temp_Password);
                        // Keeps the SSID from index 6 onward, so a 10-character SSID gives its
                        // last 4 characters; an SSID shorter than 6 characters throws, which ends
                        // in the catch block below.
                        WiFi_Control_Center.WiFi_Inverter_SN_List.Add(WiFi_Control_Center.Target_Inv_SSID.Substring(6));
                        // Appended right after the serial number, so the Nth entry of each list
                        // added by this loop belongs to the same inverter.
                        WiFi_Control_Center.WiFi_Inverter_PW_List.Add(Temp_Password);
                    }

                }


                // An "Ethernet" target skips the router connection entirely and only affects the
                // registration path chosen below.
                if (WiFi_Control_Center.Target_Router_SSID != "" && (WiFi_Control_Center.Scan_Target & 4) == 4 && WiFi_Control_Center.Target_Router_SSID != "Ethernet")   //DataCollectorR1設定的Router.
                {
                    Settings.Log_Item_Scan += "a34-";
                    WiFi_Control_Center.Update_Password = "";
                    WiFi_Control_Center.Temp_Password = "";
                    Need_Try_Default_PW = false;
                    // Router_PW is cleared so the first attempt uses an empty password; each
                    // attempt then copies the current Update_Password into it.
                    WiFi_Control_Center.Router_PW = "";
                    Running_UI.Is_Running_Text = Lang_Status[4] + "\n" + WiFi_Control_Center.Target_Router_SSID;

                    if (Dialog_Index == 0)
                    {
                        await Navigation.PushPopupAsync(new Running_UI());
                        Dialog_Index += 1;
                    }

                    Settings.Log_Item_Scan += "a35-";
                    Check_OK_Result = false;
                    First_Try = true;
                    while (Check_OK_Result == false)
                    {
                        if (WiFi_Control_Center.Check_SSID == true)
                        {
                            Settings.Log_Item_Scan += "a36-";
                            // The password is copied on every attempt, so a value set by the popup
                            // or by the open-network fallback below is used on the next pass.
                            WiFi_Control_Center.Router_PW = WiFi_Control_Center.Update_Password;
                            Check_OK_Result = await Connect_Target_Router();

                            Settings.Log_Item_Scan += "a37-";
                            if (!Check_OK_Result)
                            {
                                Settings.Log_Item_Scan += "a38-";
                                // A "4G" target always prompts for a password after a failure,
                                // whatever its capability string.
                                if (WiFi_Control_Center.Target_Router_SSID == "4G")
                                {
                                    Settings.Log_Item_Scan += "a39-";
                                    WiFi_Control_Center.Check_SSID = false;               //<-- For Device settings.
                                    WiFi_Control_Center.Target_Update_SSID = WiFi_Control_Center.Target_Router_SSID;    //Save temp data.
                                    await Navigation.PushPopupAsync(new WiFi_Password_Input());
                                }
                                else
                                {
                                    Settings.Log_Item_Scan += "a40-";
                                    WiFi_Control_Center.Check_SSID = false;               //<-- For Device settings.
                                    WiFi_Control_Center.Target_Update_SSID = WiFi_Control_Center.Target_Router_SSID;    //Save temp data.

                                    // A capability containing WEP or WPA, in either case, prompts
                                    // for a password after a failed attempt.
                                    if (WiFi_Control_Center.Target_Router_Capability.Contains("WEP") || WiFi_Control_Center.Target_Router_Capability.Contains("wep"))
                                    {
                                        await Navigation.PushPopupAsync(new WiFi_Password_Input());
                                    }
                                    else if (WiFi_Control_Center.Target_Router_Capability.Contains("WPA") || WiFi_Control_Center.Target_Router_Capability.Contains("wpa"))
                                    {
                                        await Navigation.PushPopupAsync(new WiFi_Password_Input());
                                    }
                                    else if (WiFi_Control_Center.Update_Password == "NoPassword")
                                    {
                                        await Navigation.PushPopupAsync(new WiFi_Password_Input());
                                    }
                                    else
                                    {
                                        // For an open network the first failure retries without
                                        // prompting: with Check_SSID set true, the next pass, one
                                        // second later, copies "NoPassword" into Router_PW and
                                        // tries again; a second failure falls into the branch
                                        // above.
                                        WiFi_Control_Center.Update_Password = "NoPassword";    //給Open的STA使用.
                                        WiFi_Control_Center.Check_SSID = true;
                                    }
                                }
                                Settings.Log_Item_Scan += "a41-";
                            }
                        }
                        Settings.Log_Item_Scan += "a42-";

                        //Get Password from WiFi_Password_Input Page.
                        if (WiFi_Control_Center.Update_Password == "XXX_Try_Another_XXX")
                        {
                            Settings.Log_Item_Scan += "a43-";
                            WiFi_Control_Center.Update_Password = "";
                            if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count != 0)
                                await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(false);                //Close "Running_UI".
                            Settings.Log_Item_Scan += "a44-";
                            Running_UI.Is_Running_Text = "";
                            WiFi_Control_Center.Is_Checking_Device_Password = false;
                            Button_Next.IsEnabled = true;
                            Button_Cancel.IsEnabled = true;
                            return;
                        }

                        await Task.Delay(TimeSpan.FromSeconds(1));   //Waiting for the next wifi to connect.
                    }

                    Settings.Log_Item_Scan += "a45-";
                    Running_UI.Is_Running_Text = Running_UI.Is_Running_Text + "\n" + Lang_Display[0];
                    // Unlike the other steps, the history is written before the 300 ms delay.
                    Update_SSID_History(2, WiFi_Control_Center.Target_Router_SSID, Temp_Password);
                    await Task.Delay(TimeSpan.FromMilliseconds(300));   //為了讓Dialog_Text與成功訊息也能同步顯示.
                }

                //for Ethernet mode selected.
                if (WiFi_Control_Center.Target_Router_SSID == "Ethernet")
                    Global.DC1_Registration_Path = (byte)1;
                else
                    Global.DC1_Registration_Path = (byte)2;

                Activity_Status.IsRunning = false;
                Label_Status.IsVisible = false;
                Label_Status.Text = "";

                // Each of these two pops is separately guarded and its exceptions are swallowed,
                // so at most two popups are closed and a failure in one does not stop the other or
                // the cleanup after it.
                try { if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count != 0) await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(false); } catch { /* Do Nothing */ }                //Close "WiFi_Control_Center_Settings".
                try { if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count != 0) await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(false); } catch { /* Do Nothing */ }
                // Clearing Update_Password here keeps the abort sentinel and any entered password
                // from carrying over into the next run.
                WiFi_Control_Center.Is_Selecting_Device = false;       //<-- For "WiFi_Activator.cs".
                WiFi_Control_Center.Is_Checking_Device_Password = false;
                WiFi_Control_Center.Update_Password = "";
                WiFi_Control_Center.Temp_Password = "";
            }
            catch (Exception ex)
            {
                // An exception in any step is swallowed without a message; this resets the same
                // flags and closes up to two popups, but leaves Update_Password and Temp_Password
                // as they were.
                Activity_Status.IsRunning = false;
                Label_Status.IsVisible = false;
                Label_Status.Text = "";
                WiFi_Control_Center.Is_Selecting_Device = false;
                try { if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count != 0) await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(false); } catch { /* Do Nothing */ }                //Close "WiFi_Control_Center_Settings".
                try { if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count != 0) await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(false); } catch { /* Do Nothing */ }
                WiFi_Control_Center.Is_Checking_Device_Password = false;
            }

            // Runs after both normal completion and a caught exception, but not after an early
            // return, so the plant type is saved only when a run reaches the end.
            if (Stack_Plant_Type.IsVisible)
                Global.Plant_Type = Picker_Plant_Type.SelectedIndex;    //依Picker_Plant_Type保存的值來解釋為1/2/128/129.

            // These lines are the only place that re-enables the buttons for runs that reach the
            // end, whether they succeeded or failed with an exception.
            Button_Next.IsEnabled = true;
            Button_Cancel.IsEnabled = true;
        }
    }
}
