/*
 * Shows and changes a DRM0 on/off mode on a data collector through JSON posts to Global.DC1_IP.
 * The constructor picks text arrays from Global.LanguageSet and fills the labels. OnAppearing
 * first runs a Modbus check and, while that fails, opens a WiFi_Control_Center popup and waits for
 * it to close. It then reads the current mode into the picker and polls the rate and remote-off
 * state every 10 seconds until OnDisappearing clears repeatask. The picker handler keeps the
 * static sum_DRM0 in step with the selection, and the set button posts that value and reports the
 * reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms.Xaml;
using XLabs.Forms.Controls;
using Rg.Plugins.Popup.Extensions;
using Plugin.Settings;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC1_DRM0EventsLogPage : ContentPage
    {
        /// <summary>
        /// Label texts for the chosen language, read by fixed index: 0 button, 1 label, 2 saving
        /// text, 7 Android title.
        /// </summary>
        private string[] Lang_Output;
        /// <summary>
        /// Alert texts read by fixed index: 0 connection prompt, 1 load failure, 3 saved, 4 save
        /// failed, 5 save in progress, 6 retry.
        /// </summary>
        private string[] Lang_Display;

        /// <summary>
        /// Each language array must keep the same order, since the page reads entries by position,
        /// not by key.
        /// </summary>
        public string[] Lang_EN = { "SET", "Inverter remote:", "Updating settings", "DRM0(%):", "Inverter remote:", "ON", "OFF", "DRM0" };

        public string[] Lang_CH = { "SET", "Inverter remote:", "Updating settings", "DRM0(%):", "Inverter remote:", "ON", "OFF", "DRM0" };

        public string[] Lang_DE = { "SPEICHERN", "Fernbedienung Wechselrichter:", "Einstellungen werden aktualisiert", "DRM0(%):", "Fernbedienung Wechselrichter:", "EIN", "AUS", "DRM0" };

        public string[] Lang_FR = { "SAUVEGARDER", "Pilotage de l'onduleur à distance:", "Mise à jour des paramètres", "DRM0(%):", "Pilotage de l'onduleur à distance:", "MARCHE", "ARRET", "DRM0" };

        public string[] Lang_JP = { "設定", "パワコンリモート:", "Updating settings", "DRM0(%):", "Inverter remote:", "ON", "OFF", "DRM0" };

        public string[] Lang_EN_DisplayAlert = { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "Loading failed",
           "Loading ...", "Settings successfully saved.", "Saving failed. Please try again.", "Settings are being saved ...", "Please try again." };

        public string[] Lang_CH_DisplayAlert = { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "Loading failed",
           "Loading ...", "Settings successfully saved.", "Saving failed. Please try again.", "Settings are being saved ...", "Please try again." };

        public string[] Lang_DE_DisplayAlert = { "Klicken Sie auf \'OK\'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Datenkollektor weiter.", "Laden fehlgeschlagen",
           "Lädt ...", "Einstellungen erfolgreich gespeichert.", "Speichern fehlgeschlagen. Bitte versuchen Sie es erneut.", "Einstellungen werden gespeichert …", "Bitte versuchen Sie es erneut." };

        public string[] Lang_FR_DisplayAlert = { "Cliquez sur \'OK\'. L\'APP vous dirigera automatiquement vers la page de connexion du collecteur de données.", "Echec du chargement",
           "Chargement en cours ...", "Réglages sauvegardés avec succès.", "Sauvegarder a échoué. Veuillez réessayer.", "Les réglages sont en cours d\'enregistrement ...", "Veuillez réessayer." };

        public string[] Lang_JP_DisplayAlert = { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "読取失敗",
           "ロード", "設定が成功しました。", "失敗しました、もう一度やり直してください。", "設定...", "もう一度やり直してください。" };

        private string Export_num = "";

        /// <summary>
        /// Fallback returned by every failed read; its ints stay 0, so a failed read sets the
        /// picker to Off, shows rate 0 and shows remote "On".
        /// </summary>
        DRM0_Info no_res = new DRM0_Info();

        DRM0_Info DRM0_data;

        /// <summary>
        /// Fallback returned by a failed write; res is never assigned, so indexing res[0] in
        /// Btn_mode_set_Clicked throws and its catch shows the retry text.
        /// </summary>
        Connection_Info_DRM0_Set_Resp Info_DRM0_Set_No_Resp = new Connection_Info_DRM0_Set_Resp();
        /// <summary>
        /// True while the page is on screen; the polling loop in OnAppearing runs only while it
        /// stays true.
        /// </summary>
        bool repeatask;

        /// <summary>
        /// Shape of the reply to "all_info_drm0"; JSON properties missing from the reply stay 0
        /// after deserializing.
        /// </summary>
        public class DRM0_Info
        {
            public int DRMrate { get; set; }

            public int DRMmode { get; set; }

            public int DRMremoteoff { get; set; }

        }

        /// <summary>
        /// Body of the write request; url here is a command tag inside the JSON, not the HTTP
        /// address.
        /// </summary>
        public class DRM0_set
        {
            public string url { get; set; }

            public int DRMmode { get; set; }

        }

        /// <summary>
        /// Reply to a write; Btn_mode_set_Clicked treats "0" in the first element as success.
        /// </summary>
        public class Connection_Info_DRM0_Set_Resp
        {
            public List<string> res { get; set; }

            public override string ToString()
            {
                String values = "";
                // string.Join throws ArgumentNullException when res is null, as it is on the
                // fallback instance.
                values = string.Join(",", res);
                return " all Export res: " + values;
            }

        }

        /// <summary>
        /// Body of the read request; request names what to read, such as "all_info_drm0".
        /// </summary>
        public class app_connection_request
        {
            public string url { get; set; }

            public string request { get; set; }
        }


        public DC1_DRM0EventsLogPage()
        {
            InitializeComponent();

            // Values 0 to 4 select EN, CH, DE, FR and JP; any other value falls back to English.
            switch (Global.LanguageSet)
            {
                case 0:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    break;

                case 1:
                    FunctionTable.CopyString(Lang_CH, ref Lang_Output);
                    FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);
                    break;

                case 2:
                    FunctionTable.CopyString(Lang_DE, ref Lang_Output);
                    FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display);
                    break;
                case 3:
                    FunctionTable.CopyString(Lang_FR, ref Lang_Output);
                    FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display);
                    break;
                case 4:
                    FunctionTable.CopyString(Lang_JP, ref Lang_Output);
                    FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display);
                    break;
                default:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    break;
            }

            // Must run after both arrays are filled, since it indexes Lang_Output.
            Change_Language();

            // Index 0 is "On" and index 1 is "Off"; the selected-index handler maps these to
            // sum_DRM0 values 1 and 0.
            this.Choose_DC1_DRM0_ONOFF.ItemsSource = new string[] { "On", "Off" };
            if(Device.RuntimePlatform == "iOS")
            {
                Choose_DC1_DRM0_ONOFF.Items[0].WidthRequest = 80;
                Choose_DC1_DRM0_ONOFF.Items[1].WidthRequest = 120;
            }
        }

        /// <summary>
        /// Mode value the set button sends: 1 for On, 0 for Off; being static, it is shared by
        /// every instance of this page.
        /// </summary>
        public static int sum_DRM0 { get; set; }

        /// <summary>
        /// Returns 0 when the Modbus read and value conversion finish without throwing and 1 when
        /// either throws; OnAppearing keeps prompting for a connection while this is nonzero.
        /// </summary>
        public async Task<int> test_inverter()
        {
            try
            {
                Modbus ModbusProcess = new Modbus();
                ModbusProcess.RecieveAndCheckd(1, 3, 101, 1);
                ModbusProcess.bytetovalue(ModbusProcess.recievedata, 1);
                return 0;
            }
            catch
            {
                return 1;
            }
        }

        /// <summary>
        /// Serializes the request off the UI thread and posts it with a 10 second timeout. A
        /// non-success status or any exception (timeout, network, bad JSON) yields no_res instead
        /// of throwing.
        /// </summary>
        private async Task<DRM0_Info> PostRequest_DRM0_Info(string URL, string mode)
        {
            DRM0_Info info_data;
            try
            {
                string json = await Task.Run(() => JsonConvert.SerializeObject(new app_connection_request()
                {
                    url = "app_con_req",
                    request = mode
                }));

                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var httpClient = new HttpClient
                {
                    Timeout = TimeSpan.FromSeconds(10)
                };
                var response = await httpClient.PostAsync(URL, content);

                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();
                    // The body is read again here and its JSON is mapped onto DRM0_Info by
                    // property name.
                    info_data = JsonConvert.DeserializeObject<DRM0_Info>(response.Content.ReadAsStringAsync().Result);
                }
                else { info_data = no_res; }
            }
            catch (Exception e)
            {
                info_data = no_res;
            }

            return info_data;
        }

        /// <summary>
        /// Same pattern as the read with a 5 second timeout; a non-success status or any exception
        /// yields Info_DRM0_Set_No_Resp.
        /// </summary>
        private async Task<Connection_Info_DRM0_Set_Resp> PostRequest_Write_Sum_DRM0(string URL, int DRMmode)
        {
            Connection_Info_DRM0_Set_Resp set_resp;
            try
            {
                string json = await Task.Run(() => JsonConvert.SerializeObject(new DRM0_set()
                {
                    url = "app_con_drm0",
                    DRMmode = DRMmode
                }));

                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var httpClient = new HttpClient
                {
                    Timeout = TimeSpan.FromSeconds(5)
                };
                var response = await httpClient.PostAsync(URL, content);

                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();
                    set_resp = JsonConvert.DeserializeObject<Connection_Info_DRM0_Set_Resp>(response.Content.ReadAsStringAsync().Result);
                }
                else { set_resp = Info_DRM0_Set_No_Resp; }
            }
            catch (Exception e)
            {
                set_resp = Info_DRM0_Set_No_Resp;
            }

            return set_resp;
        }

        /// <summary>
        /// iOS gets the same tab icon for every language through the lone default case; Android
        /// gets the title from index 7.
        /// </summary>
        private void Change_Language()
        {
            Btn_mode_set.Text = Lang_Output[0];
            Label_Inverter_Remote.Text = Lang_Output[1];

            if (Device.RuntimePlatform == "iOS")
            {
                switch (Global.LanguageSet)
                {
                    default:
                        Icon = "DRM0_EN.png";
                        break;
                }
            }
            else if (Device.RuntimePlatform == "Android")
            {
                Title = Lang_Output[7];
            }
        }

        /// <summary>
        /// Index 0 (On) gives 1; any other index, including -1 while the selection is cleared,
        /// gives 0.
        /// </summary>
        private void Choose_DC1_DRM0_ONOFF_CheckedChanged(object sender, int e)
        {
            if (Choose_DC1_DRM0_ONOFF.SelectedIndex == 0)
            {
                sum_DRM0 = 1;
            }
            else
            {
                sum_DRM0 = 0;
            }
        }

        /// <summary>
        /// Compares the lengths of the EN, DE, FR and JP arrays (CH is not checked) and shows an
        /// alert when any differs or when the check throws.
        /// </summary>
        private void Check_Language_Array()
        {
            try
            {
                if (Lang_EN.Length != Lang_DE.Length || Lang_DE.Length != Lang_FR.Length || Lang_FR.Length != Lang_JP.Length ||
                   Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length || Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length || Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length)
                {
                    DisplayAlert("", "Language loading complete", "OK");
                }
            }
            catch
            {
                DisplayAlert("", "Language loading complete", "OK!");
            }
        }

        protected async override void OnAppearing()
        {
            // The whole load is skipped while the app is switching to cloud or a device selection
            // popup is open.
            if (Global.Switching_To_Cloud == false && WiFi_Control_Center.Is_Selecting_Device == false)
            {
                repeatask = true;

                try
                {
                    // On each failed check the user is prompted, the popup is opened in
                    // data-logger scan mode, and the page polls once a second until the popup
                    // clears Is_Selecting_Device; then the check runs again.
                    while (await test_inverter() != 0 && Global.Switching_To_Cloud == false)
                    {
                        WiFi_Control_Center.Is_Selecting_Device = true;
                        await DisplayAlert("", Lang_Display[0], "ok");
                        WiFi_Control_Center.Scan_Target = 1;                                          // 0 : modbus scan  ;  1 : Datalogger scan

                        await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);

                        while (WiFi_Control_Center.Is_Selecting_Device == true)
                        {
                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }
                    }

                    // This first read only sets the picker; a failed read gives DRMmode 0 and so
                    // selects Off.
                    DRM0_data = await PostRequest_DRM0_Info(Global.DC1_IP, "all_info_drm0");

                    if (DRM0_data.DRMmode == 0)
                    {
                        Choose_DC1_DRM0_ONOFF.SelectedIndex = 1;
                        sum_DRM0 = 0;
                    }
                    else
                    {
                        // Clearing to -1 first makes the move to 0 a real change even if index 0
                        // was already selected.
                        Choose_DC1_DRM0_ONOFF.SelectedIndex = -1;
                        Choose_DC1_DRM0_ONOFF.SelectedIndex = 0;      // reason: it will call Choose_DC1_DRM0_ONOFF_CheckedChanged()
                        sum_DRM0 = 1;
                    }

                    // Every 10 seconds shows the rate and the remote state: DRMremoteoff 1 shows
                    // "Off", 0 shows "On", and any other value leaves the text as it was.
                    while (repeatask == true)
                    {
                        DRM0_data = await PostRequest_DRM0_Info(Global.DC1_IP, "all_info_drm0");

                        DRM0_Sum.Text = DRM0_data.DRMrate.ToString();

                        if (DRM0_data.DRMremoteoff == 1)
                        {
                            DRM0_Remoteoff.Text = "Off";
                        }
                        else if (DRM0_data.DRMremoteoff == 0)
                        {
                            DRM0_Remoteoff.Text = "On";
                        }

                        // Checked again so that leaving the page during a fetch ends the loop
                        // without a further 10 second wait.
                        if (repeatask == true)
                        {
                            await Task.Delay(TimeSpan.FromSeconds(10));
                        }
                    }
                }
                catch(Exception ex)
                {
                    // Any exception from the check, the popup or the fetches ends the load and the
                    // polling and shows the load-failure text.
                    await DisplayAlert("", Lang_Display[1], "OK");
                }
            }
        }

        protected override void OnDisappearing()
        {
            // Stops polling at the loop's next check; a request already in flight still completes
            // and updates the labels.
            repeatask = false;
        }

        /// <summary>
        /// The spinner's IsRunning state doubles as a busy flag, so a second tap during a save only
        /// shows the in-progress alert.
        /// </summary>
        private async void Btn_mode_set_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (loading.IsRunning == true)
                {
                    await DisplayAlert("", Lang_Display[5], "");
                }
                else
                { 
                    loading.IsRunning = true;
                    loading_text.IsVisible = true;
                    loading_text.Text = Lang_Output[2];

                    Connection_Info_DRM0_Set_Resp send_message = await PostRequest_Write_Sum_DRM0(Global.DC1_IP, sum_DRM0);

                    // A null or empty res list throws here, so the catch shows the retry text and
                    // resets the spinner.
                    if (send_message.res[0] == "0")
                    {
                        await DisplayAlert("", Lang_Display[3], "ok");
                    }
                    else
                    {
                        await DisplayAlert("", Lang_Display[4], "");
                    }
                    loading.IsRunning = false;
                    loading_text.IsVisible = false;
                }
            }
            catch
            {
                await DisplayAlert("", Lang_Display[6], "ok");
                loading.IsRunning = false;
                loading_text.IsVisible = false;
            }
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the hardware back button does not
        /// leave this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        
    }


}
