/*
 * Runs a batch firmware burn over Wi-Fi TCP for inverters chosen in the page's numbered rows.
 * BurnMethodTCP reads up to 30 row sets of checkbox, serial label, stack and status label. It
 * first tries each checked serial's SSID with a stored password, then connects to each row still
 * checked and runs GoForToUpgrade, polling Global.updating until it clears. BurnProcessTCP is a
 * separate retrying path that calls InteralProcTCP until it returns 0 and then BurningDataTCPProc.
 * Both share page state such as Current_Inv, Upgrade_Result and the upgrade controls, plus Global
 * flags.
 */
namespace Modbusbutton3
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Xamarin.Forms;
    using ModernHttpClient;
    using Newtonsoft.Json;
    using System.Runtime.CompilerServices;
    using System.Net.Sockets;
    using Plugin.Connectivity;
    using System.Net.Http;
    using Plugin.Geolocator;
    using Xamarin.Forms.Xaml;

    using Plugin.Settings;
    using Plugin.Settings.Abstractions;
    using Rg.Plugins.Popup.Services;
    using Plugin.Geolocator.Abstractions;
    using Rg.Plugins.Popup.Extensions;
    using XLabs.Forms.Controls;
    using Plugin.Connectivity.Abstractions;
    using CheckBox = Xamarin.Forms.CheckBox;
    /// <summary>
    /// Upgrade ui.
    /// </summary>
    public partial class UpdatePage : ContentPage
    {
        async Task Show_Delete_SSID_Alert()
        {
            // The prompt is shown once before gosetting and once after it. When the language has
            // no text, the empty result skips both alerts.
            string message = Delete_SSID_Message();
            if (message != "")
            {
                await DisplayAlert("", message, "ok");
            }
            new Modbus().gosetting();
            message = Delete_SSID_Message();
            if (message != "")
            {
                await DisplayAlert("", message, "ok");
            }
        }

        string Delete_SSID_Message()
        {
            // Only LanguageSet values 0 to 4 have text. Any other value falls through to the empty
            // string.
            if (Global.LanguageSet == 0)
                return "Due to the official security policy of android system. We apologize for the inconvenience. It is necessary for you to go to system wifi setting page And delete the following SSID to continue.";
            else if (Global.LanguageSet == 1)
                return "由於Android系統官方的系統安全性限制, 請於系統頁面中刪除欲連線的SSID記錄以進行流程, 造成不便敬請見諒";
            else if (Global.LanguageSet == 2)
                return "Aufgrund der Sicherheitspolitik des Android-Systems, ist esnotwendig, dass Sie auf die Seite mit den Wifi-Einstellungen gehen und das System bitten, die folgende SSID zu ignorieren.. Wir entschuldigen uns für die Unannehmlichkeiten. ";
            else if (Global.LanguageSet == 3)
                return "En raison de la politique de sécurité du système Androïd, il est nécessaire que vous alliez à la page des paramètres wifi et que vous demandiez au système d'ignorer le SSID qui suit. Nous vous prions de bien vouloir nous excuser pour la gêne occasionnée.";
            else if (Global.LanguageSet == 4)
                return "Vanwege het beveiligingsbeleid van het Android systeem. We verontschuldigen ons voor het ongemak. Het is noodzakelijk dat u naar de wifi instellingen pagina gaat en het systeem vraagt om de volgende SSID te negeren.";
            return "";
        }

        /// <summary>
        /// Wired as an async void event handler, so the catch below is the only thing that stops an
        /// exception from escaping. Either path puts the spinner, labels and buttons back to their
        /// idle state.
        /// </summary>
        async void BurnMethodTCP(object sender, EventArgs e)
        {
            try
            {
                Loading_Upgrading.IsRunning = true;
                Lb_Upgrading_SN.IsVisible = true;
                Btn_Scan_Inverter.IsEnabled = false;
                updateinv.IsEnabled = false;
                // The scan and update buttons stay disabled for the whole run, so the handler
                // cannot be started a second time while it is busy.
                await Task.Delay(System.TimeSpan.FromSeconds(2));
                #region history
                List<string> get_check_ssid = new List<string> { };
                for (int i = 1; i <= 30; i++)
                {
                    CheckBox checkbox = StackStart.FindByName<CheckBox>("Checkbox_" + i);
                    Label get_text = StackStart.FindByName<Label>("Lb_SN_" + i);
                    StackLayout out_stack = StackStart.FindByName<StackLayout>("Stack_" + i);
                    Label status = StackStart.FindByName<Label>("Status_" + i);
                    // A row counts only when its checkbox is checked and both the checkbox and its
                    // outer stack are visible. Hidden rows are skipped even if they are still
                    // checked.
                    if (checkbox.IsChecked && checkbox.IsVisible && out_stack.IsVisible)
                    {
                        get_check_ssid.Add(get_text.Text);
                        status.Text = Lang_Output[20];
                    }
                }
                Label get_lb = new Label() { };
                CheckBox get_cb = new CheckBox() { };
                for (int j = 0; j < get_check_ssid.Count; j++)
                {
                    for (int i = 1; i <= 30; i++)
                    {
                        // get_cb is reassigned for every row scanned, so after the break it holds
                        // the checkbox of the row whose serial matched.
                        get_cb = StackStart.FindByName<CheckBox>("Checkbox_" + i);
                        if (StackStart.FindByName<Label>("Lb_SN_" + i).Text == get_check_ssid[j])
                        { get_lb = StackStart.FindByName<Label>("Status_" + i); Current_Inv = get_lb; get_lb.Text = Lang_Output[21]; break; }
                    }
                    // The password is looked up by SSID from the saved history and stored in the
                    // static UpdatePage.PW before the connection attempt.
                    UpdatePage.PW = WiFi_Control_Center.Get_Passowrd_From_History_Public(1, get_check_ssid[j]);
                    int IS_Inv_Connected = await Connect_To_SSID(get_check_ssid[j], UpdatePage.PW);
                    // A result of 2 clears the status text and unchecks the box. That drops the
                    // row from the list rebuilt for the second pass.
                    if (IS_Inv_Connected == 0)
                    { get_lb.Text = Lang_Output[20]; }
                    else if (IS_Inv_Connected == 1)
                    { get_lb.Text = Lang_Output[22]; }
                    else if (IS_Inv_Connected == 2) 
                    { get_lb.Text = ""; get_cb.IsChecked = false; }

                }
                #endregion
                // The list is rebuilt from the rows that are still checked, so only serials that
                // passed the first pass get an upgrade.
                get_check_ssid.Clear();
                for (int i = 1; i <= 30; i++)
                {
                    CheckBox checkbox = StackStart.FindByName<CheckBox>("Checkbox_" + i);
                    Label get_text = StackStart.FindByName<Label>("Lb_SN_" + i);
                    StackLayout out_stack = StackStart.FindByName<StackLayout>("Stack_" + i);
                    if (checkbox.IsChecked && checkbox.IsVisible && out_stack.IsVisible)
                    {
                        get_check_ssid.Add(get_text.Text);
                    }
                }
                for (int j = 0; j < get_check_ssid.Count; j++)
                {
                    for (int i = 1; i <= 30; i++)
                    {
                        if (StackStart.FindByName<Label>("Lb_SN_" + i).Text == get_check_ssid[j])
                        { get_lb = StackStart.FindByName<Label>("Status_" + i); Current_Inv = get_lb; get_lb.Text = Lang_Output[23]; break; }
                    }

                    WiFi_Control_Center.Target_Inv_SSID = get_check_ssid[j];
                    WiFi_Control_Center.Target_Update_SSID = get_check_ssid[j];

                    // The flag is set for the whole Connect_To_Inv await and cleared after it,
                    // marking the span in which requests should pause.
                    Global.RequestNetwork_Is_Working = true;//Choose wifi connect pause send request.
                    WiFi_Control_Center Connect_Instanse = new WiFi_Control_Center();
                    await Connect_Instanse.Connect_To_Inv();

                    Global.RequestNetwork_Is_Working = false;//Connect over can go on send request

                    // Upgrade_Result is reset before each inverter, so the check for 2 below reads
                    // only this inverter's outcome.
                    Upgrade_Result = 0;
                    Running_UI.Is_Running_Text = Lang_Output[25] + get_check_ssid[j] + Lang_Output[26];
                    // The popup names the SSID being worked on and stays up for 5 seconds before
                    // it is popped and the upgrade starts.
                    await Navigation.PushPopupAsync(new Running_UI(), true);
                    await Task.Delay(System.TimeSpan.FromSeconds(5));
                    await PopupNavigation.PopAsync(false);
                    await Task.Delay(System.TimeSpan.FromSeconds(1));
                    await GoForToUpgrade(this, EventArgs.Empty);

                    // GoForToUpgrade may return before the work is done, so the loop polls
                    // Global.updating once a second until it is false.
                    while (Global.updating)
                    {
                        await Task.Delay(System.TimeSpan.FromSeconds(1));
                    }
                    // A result of 2 earns exactly one more GoForToUpgrade call for this inverter,
                    // with its own polling wait. No further retry follows.
                    if (Upgrade_Result == 2)
                    {
                        get_lb.Text = Lang_Output[23];
                        await GoForToUpgrade(this, EventArgs.Empty);
                        while (Global.updating)
                        {
                            await Task.Delay(System.TimeSpan.FromSeconds(1));
                        }
                    }


                }
                Lb_Upgrading_SN.IsVisible = false;
                Loading_Upgrading.IsRunning = false;
                Btn_Scan_Inverter.IsEnabled = true;
                updateinv.IsEnabled = true;
                updateinv.IsVisible = true;
            }
            catch
            {
                Lb_Upgrading_SN.IsVisible = false;
                Loading_Upgrading.IsRunning = false;
                Btn_Scan_Inverter.IsEnabled = true;
                updateinv.IsEnabled = true;
                updateinv.IsVisible = true;
            }
        }

        public async Task BurnProcessTCP(int setting_part)
        {
            // Future_Flag keeps the caller's part.
            Future_Flag = setting_part;
            // Counts failed attempts only. A successful attempt breaks out of the loop without
            // adding to it.
            int retried = 0;
            try
            {
                for (int i = 0; i < UpGradeRetry; i++)
                {
                    // A return of 0 counts as done. It starts the block burn and ends this loop,
                    // and any other value is counted as a retry, 3 seconds apart.
                    int IS_Success = await InteralProcTCP(0, 2, 33);
                    if (IS_Success == 0)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // The status text is taken from Lang_Display at index UpGradeRetry.
                            // The call is marshalled to the main thread because this method may
                            // resume on a background thread.
                            Status.Text = Lang_Display[UpGradeRetry];
                            Exceptshow6.Text = Lang_Display[43];
                        });
                        await Task.Delay(3000);
                        await BurningDataTCPProc(0);
                        break;
                    }
                    else
                        retried++;
                    await Task.Delay(3000);
                }
                // With 13 or more failed attempts, for example 15 failures when UpGradeRetry is
                // 15, the failure text is shown and updatefail is thrown.
                if(retried > 12)
                {
                    Exceptshow6.Text = Lang_Display[44];
                    Loading_Upgrading.IsRunning = false;
                    Status.IsVisible = false;
                    // The empty catch below catches this exception too, so the caller never sees
                    // it and the method simply returns.
                    throw updatefail;
                }
            }
            catch { }
        }
    }
}
