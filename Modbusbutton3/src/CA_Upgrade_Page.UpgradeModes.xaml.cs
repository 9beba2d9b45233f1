/*
 * Runs the firmware-upgrade flows of this page: a prompt that sends the user to the WiFi settings,
 * a single-target upgrade that retries over TCP, and a batch upgrade over the inverters ticked in
 * the list. The batch flow joins each chosen SSID's WiFi in turn and starts the flash. It waits on
 * the shared Global.updating flag before moving to the next SSID. Both upgrade flows disable the
 * target and start buttons and start the spinner first, so only one flow runs at a time from the
 * UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using XLabs.Forms;
using Xamarin.Forms;
using Plugin.Settings;
using Newtonsoft.Json;
using Plugin.Connectivity;

using System.Net.Http;
using XLabs.Forms.Controls;
using Rg.Plugins.Popup.Services;

namespace Modbusbutton3
{
    public partial class CA_Upgrade_Page : ContentPage
    {
        /// <summary>
        /// Shows the same localized notice before and after calling Modbus.gosetting.
        /// Global.LanguageSet picks the text: 0 is English, 1 Traditional Chinese, 2 German, 3
        /// French and 4 Dutch. Any other value shows no alert, but gosetting is still called.
        /// </summary>
        public async Task go_Method()
        {
            //translation
            switch (Global.LanguageSet)
            {
                case 0://English
                    await DisplayAlert("", "Due to the official security policy of android system. We apologize for the inconvenience. It is necessary for you to go to system wifi setting page And delete the following SSID to continue.", "ok");
                    break;
                case 1://Traditional Chinese
                    await DisplayAlert("", "由於Android系統官方的系統安全性限制, 請於系統頁面中刪除欲連線的SSID記錄以進行流程, 造成不便敬請見諒", "ok");
                    break;
                case 2://German
                    await DisplayAlert("", "Aufgrund der Sicherheitspolitik des Android-Systems, ist esnotwendig, dass Sie auf die Seite mit den Wifi-Einstellungen gehen und das System bitten, die folgende SSID zu ignorieren.. Wir entschuldigen uns für die Unannehmlichkeiten. ", "ok");
                    break;
                case 3://French
                    await DisplayAlert("", "En raison de la politique de sécurité du système Androïd, il est nécessaire que vous alliez à la page des paramètres wifi et que vous demandiez au système d'ignorer le SSID qui suit. Nous vous prions de bien vouloir nous excuser pour la gêne occasionnée.", "ok");
                    break;
                case 4://"NL"
                    await DisplayAlert("", "Vanwege het beveiligingsbeleid van het Android systeem. We verontschuldigen ons voor het ongemak. Het is noodzakelijk dat u naar de wifi instellingen pagina gaat en het systeem vraagt om de volgende SSID te negeren.", "ok");
                    break;
            }
            // The first alert is awaited, so gosetting runs only after the user taps ok.
            Modbus go = new Modbus();
            go.gosetting();
            switch (Global.LanguageSet)
            {
                case 0://English
                    await DisplayAlert("", "Due to the official security policy of android system. We apologize for the inconvenience. It is necessary for you to go to system wifi setting page And delete the following SSID to continue.", "ok");
                    break;
                case 1://Traditional Chinese
                    await DisplayAlert("", "由於Android系統官方的系統安全性限制, 請於系統頁面中刪除欲連線的SSID記錄以進行流程, 造成不便敬請見諒", "ok");
                    break;
                case 2://German
                    await DisplayAlert("", "Aufgrund der Sicherheitspolitik des Android-Systems, ist esnotwendig, dass Sie auf die Seite mit den Wifi-Einstellungen gehen und das System bitten, die folgende SSID zu ignorieren.. Wir entschuldigen uns für die Unannehmlichkeiten. ", "ok");
                    break;
                case 3://French
                    await DisplayAlert("", "En raison de la politique de sécurité du système Androïd, il est nécessaire que vous alliez à la page des paramètres wifi et que vous demandiez au système d'ignorer le SSID qui suit. Nous vous prions de bien vouloir nous excuser pour la gêne occasionnée.", "ok");
                    break;
                case 4://"NL"
                    await DisplayAlert("", "Vanwege het beveiligingsbeleid van het Android systeem. We verontschuldigen ons voor het ongemak. Het is noodzakelijk dat u naar de wifi instellingen pagina gaat en het systeem vraagt om de volgende SSID te negeren.", "ok");
                    break;
            }
        }

        /// <summary>
        /// Polls InteralProcTCP(0, 2, 33) up to UpGradeRetry times, waiting 3 s after each try, and
        /// calls BurnProcessTCP(0) once a try returns 0. This method does not re-enable the buttons
        /// or clear Lb_Upgrading_SN.
        /// </summary>
        public async Task Start_Sole_Upgrade()
        {
            int i = 0;
            loading.IsRunning = true;
            Lb_Upgrading_SN.IsVisible = true;
            Btn_Select_Target.IsEnabled = false;
            Btn_Start_Upgrade.IsEnabled = false;
            await Task.Delay(TimeSpan.FromSeconds(2f));
            // The loop runs on a worker thread, so the label text goes through
            // BeginInvokeOnMainThread. An exception thrown here reaches the caller through the
            // awaited task.
            await Task.Run(async () =>
            {
                int To_be_Upgrade = 0;
                for (i = 0; i < UpGradeRetry; i++)
                {
                    int Stage = await InteralProcTCP(0, 2, 33);
                    if (Stage == 0)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Lang_Display is indexed with the retry limit itself, not with the
                            // try count.
                            Update.Text = Lang_Display[UpGradeRetry];
                        });
                        // .Wait() blocks the worker thread for the 3 s pause rather than awaiting
                        // it.
                        Task.Delay(3 * 1000).Wait();
                        await BurnProcessTCP(0);
                        break;
                    }
                    else
                    {
                        To_be_Upgrade++;
                        Task.Delay(3 * 1000).Wait();
                    }
                }
                // The counter grows only on failed tries and the loop stops at UpGradeRetry. If
                // UpGradeRetry is 15 and every try fails, the count is 15, which is over 12, so
                // updatefail is thrown. If UpGradeRetry is 12 or less, this never throws.
                if (To_be_Upgrade > 12)
                {
                    loading.IsRunning = false;
                    throw updatefail;
                }
            });
        }

        /// <summary>
        /// Button handler for the batch upgrade. Every SSID is handled in sequence, and a failed
        /// connect only marks that row before going on.
        /// </summary>
        async void Multiple_Upgrade(object sender, EventArgs e)
        {
            loading.IsRunning = true;
            Lb_Upgrading_SN.IsVisible = true;
            Btn_Select_Target.IsEnabled = false;
            Btn_Start_Upgrade.IsEnabled = false;
            await Task.Delay(TimeSpan.FromSeconds(2f));
            List<string> SSID = new List<string>();
            // Rows 1 to 30 are found by the names Checkbox_N, Lb_SN_N, Stack_N and Status_N. A row
            // counts only if it is ticked and both the checkbox and its stack are visible.
            for (int MB_chk = 1; MB_chk <= 30; MB_chk++)
            {
                XLabs.Forms.Controls.CheckBox ref_Checkbox = StackStart.FindByName<XLabs.Forms.Controls.CheckBox>("Checkbox_" + MB_chk);
                Label ref_Lb_SN = StackStart.FindByName<Label>("Lb_SN_" + MB_chk);
                StackLayout ref_Stack = StackStart.FindByName<StackLayout>("Stack_" + MB_chk);
                Label ref_Status = StackStart.FindByName<Label>("Status_" + MB_chk);
                if (ref_Checkbox.Checked == true && ref_Checkbox.IsVisible && ref_Stack.IsVisible)
                {
                    SSID.Add(ref_Lb_SN.Text);
                    ref_Status.Text = Lang_Output[20];
                }
            }
            // This starts as a detached label. If no row's text matches an SSID, the status from
            // the previous SSID's row is written to again.
            Label ref_Inverter_Status = new Label();
            int i = 0;
            while (i < SSID.Count)
            {
                // The first row whose Lb_SN text equals the SSID is used, so a duplicate SSID
                // always updates that same first row.
                for (int MB_chk = 1; MB_chk <= 30; MB_chk++)
                {
                    Label ref_Lb_SN = StackStart.FindByName<Label>("Lb_SN_" + MB_chk);
                    if (ref_Lb_SN.Text == SSID[i])
                    {
                        ref_Inverter_Status = StackStart.FindByName<Label>("Status_" + MB_chk);
                        Current_Inv = ref_Inverter_Status;
                        ref_Inverter_Status.Text = Lang_Output[21];
                        break;
                    }
                }
                PW = Check_Password(SSID[i]);
                if (await Retry_Connect_WiFi(SSID[i], PW))
                {
                    ref_Inverter_Status.Text = Lang_Output[23];
                    Upgrade_flash();
                    // Polls once per second until Upgrade_flash's work clears Global.updating. If
                    // the flag is already false here, the next SSID starts at once.
                    while (Global.updating)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1f));
                    }
                }
                else
                {
                    ref_Inverter_Status.Text = Lang_Output[22];
                }
                i++;
            }
            // The UI is restored only after all SSIDs have been tried.
            Lb_Upgrading_SN.IsVisible = false;
            loading.IsRunning = false;
            Btn_Select_Target.IsEnabled = true;
            Btn_Start_Upgrade.IsEnabled = true;
        }
    }
}
