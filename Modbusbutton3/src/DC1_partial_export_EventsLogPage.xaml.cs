/*
 * Edits a data collector's export-limiting settings under two functions, Partial/Zero Export and
 * 4105, and shows live power figures. Partial/Zero Export is read and written as JSON posted over
 * HTTP to Global.DC1_IP. The 4105 settings and the power figures go through Modbus register reads
 * and single-register writes. OnAppearing waits until a test register read succeeds, sending the
 * user to the WiFi_Control_Center popup while it fails, then polls power every five seconds until
 * OnDisappearing clears repeatask. Refresh_UI loads the selected function's current values and the
 * save button writes them back; saving either function with On selected switches the other one
 * off. The constructor picks the label and alert texts from Global.LanguageSet.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Forms.Controls;
using System.Net.Http;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Text;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC1_partial_export_EventsLogPage : ContentPage
    {
        /// <summary>
        /// Shape of the collector's reply to the all_info_zero_export request. PSmode 0 is shown as
        /// Off and 3 as On, and PSrate is used directly as the export_picker index.
        /// </summary>
        public class Partial_Export_Info
        {
            public int PSmode { set; get; }
            public int PSrate { set; get; }
            public float SignCapacity { set; get; }
            public float PVCapacity { set; get; }
        }

        public class Connection_Info_Export_Set_Resp
        {
            /// <summary>
            /// Callers treat a res of 0 as saved and any other value as a failure.
            /// </summary>
            public int res { set; get; }
        }

        /// <summary>
        /// Counts appearances so that Function_Picker is filled and set only on the first one, not
        /// again each time the page comes back.
        /// </summary>
        int OnAppearing_Count = 0;


        /// <summary>
        /// Copies the active texts into the labels by fixed index, so every Lang_ array must keep
        /// the same order. Indexes 0 to 5 are the field labels and button, 9 is the function label
        /// and 10 is the page title on Android.
        /// </summary>
        public void Change_Language()
        {
            Mode.Text = Lang_Output[0];
            Rate.Text = Lang_Output[1];
            SignCapacityl.Text = Lang_Output[2];
            PVCapacityl.Text = Lang_Output[3];
            Btn_export.Text = Lang_Output[4];
            inv_nowpowertotal.Text = Lang_Output[5];
            Label_Function.Text = Lang_Output[9];
            // iOS gets a tab icon instead of a title text; any other platform besides Android
            // changes neither.
            if (Xamarin.Forms.Device.RuntimePlatform == "iOS") //iOS and canvas
            {
                Icon = @"Partial_Export_EN.png";
            }
            else if (Xamarin.Forms.Device.RuntimePlatform == "Android")
            {
                Title = Lang_Output[10];
            }
        }

        /// <summary>
        /// Active label texts, filled by the constructor from one of the Lang_ arrays. Index 6 and
        /// 7 are the buy and sell captions, 8 is the saving message, 10 and 11 are the two function
        /// names, and 12 and 13 are the On/Off texts.
        /// </summary>
        String[] Lang_Output;
        #region 中文翻譯
        /// <summary>
        /// Each label array holds 14 texts, all in the index order that Change_Language and the
        /// rest of the page read.
        /// </summary>
        public String[] Lang_EN = { "Mode:", "Rates:", "Contracted capacity:", "Plant capacity:", "SAVE", "Total power of Inverters: ", "Buy electricity : ", "Sell electricity : ", "Updating settings", "Function:", "Partial/Zero Export", "4105", "On", "Off" };
        public String[] Lang_CH = { "Mode:", "Rates:", "Contracted capacity:", "Plant capacity:", "SAVE", "Total power of Inverters: ", "Buy electricity : ", "Sell electricity : ", "Updating settings", "Function:", "Partial/Zero Export", "4105", "On", "Off" };
        public String[] Lang_DE = { "Modus", "Rate", "Vertraglich vereinbarte Kapazität", "Installierte PV-Leistung", "SPEICHERN", "Gesamtleistung der Wechselrichter", "Strom kaufen", "Strom verkaufen", "Einstellungen werden aktualisiert", "Funktion:", "Teilweiser/Null Export", "4105", "Ein", "Aus" };
        public String[] Lang_FR = { "Activation", "Limitation de puissance à", "Puis. max. autorisée pour l'injection (contractuelle)", "Taille du génerateur solaire", "ENREGISTRER", "Puis. instantannée générée", "Achat d'électricité", "Vente d'électricité","Mise à jour des paramètres", "Function:", "Partial/Zero Export", "4105", "Marche", "Arret" };
        public String[] Lang_JP = { "モード", "料金", "標示容量", "PV容量", "設定", "発電電力量", "売電", "買電", "Updating settings", "Function:", "Partial/Zero Export", "4105", "On", "Off" };

        /// <summary>
        /// Alert texts by index: 0 is the connection prompt, 2 is busy, 3 is saved, 4 is not saved,
        /// 5 is the decimal format, 6 to 10 are missing inputs and 11 is zero capacity.
        /// </summary>
        public String[] Lang_EN_DisplayAlert = { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "Loading failed", "Loading ...", "Settings saved successfully.", "The settings could not be saved. Please try again.", "The input format must be x or x.x.", "Please select a function.", "Please select a mode.", "Please enter in the size of the PV plant.", "Please enter in the percent of rating.", "Please enter the size of the PV plant.", "The capacity can't be 0." };
        public String[] Lang_CH_DisplayAlert = { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "Loading failed", "Loading ...", "Settings saved successfully.", "The settings could not be saved. Please try again.", "The input format must be x or x.x.", "Please select a function.", "Please select a mode.", "Please enter in the size of the PV plant.", "Please enter in the percent of rating.", "Please enter the size of the PV plant.", "The capacity can't be 0." };
        public String[] Lang_DE_DisplayAlert = { "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Datenkollektor weiter.", "Laden fehlgeschlagen", "Lädt ...", "Einstellungen erfolgreich gespeichert.", "Die Einstellungen konnten nicht gespeichert werden. Bitte versuchen Sie es erneut.", "Das Eingabeformat muss x oder x.x sein.", "Bitte wählen Sie eine Funktion aus.", "Bitte wählen Sie einen Modus aus.", "Bitte geben Sie die Größe der PV-Anlage ein.", "Bitte geben Sie den Prozentsatz der Leistung ein.", "Bitte geben Sie die Größe der PV-Anlage ein.", "The capacity can't be 0." };
        public String[] Lang_FR_DisplayAlert = { "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion du collecteur de données.", "Echec du chargement", "Chargement en cours ...", "Réglages sauvegardés avec succès.", "Les réglages n'ont pas pu être sauvegardés. Veuillez rélancer l'opération.", "Le format d'entrée doit être x ou x.x.", "Veuillez sélectionner une fonction.", "Veuillez sélectionner un mode.", "Veuillez saisir la taille de l'installation photovoltaïque.", "Veuillez définir la puissance de régulation au travers d'un rapport à la puissance nominale de de la source d'énergie.", "Veuillez entrer la puissance de l'installation PV (la souerce d'énérgie).", "The capacity can't be 0." };
        public String[] Lang_JP_DisplayAlert = { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "読取失敗", "ロード", "設定が成功しました。", "失敗しました、もう一度やり直してください。", "The input format must be x or x.x.", "Please select a function.", "Please select a mode.", "Please enter in the size of the PV plant.", "Please enter in the percent of rating.", "Please enter the size of the PV plant.", "The capacity can't be 0." };
        #endregion

        /// <summary>
        /// Active alert texts, filled together with Lang_Output.
        /// </summary>
        String[] Lang_Display;
        /// <summary>
        /// Shared Modbus connection for the power poll and for the 4105 reads and writes. Its
        /// recievedata buffer holds the registers of the last read.
        /// </summary>
        Modbus con = new Modbus();
        /// <summary>
        /// Last valid export_picker index. The Partial/Zero Export save reads it as the rate
        /// percentage.
        /// </summary>
        public static int sum_export { set; get; }
        /// <summary>
        /// Number of digits after the decimal point in the contracted capacity text, counted at
        /// save time. More than one digit blocks the save.
        /// </summary>
        int Signdotnum;
        int PVdotnum;
        int Buysellsum;
        // A failed write answers res -1, which is not the collector's 0 for saved.
        Connection_Info_Export_Set_Resp Info_Export_Set_No_Resp = new Connection_Info_Export_Set_Resp { res = -1 };

        /// <summary>
        /// Last all_info_zero_export reply; each read replaces it.
        /// </summary>
        Partial_Export_Info export_data;
        /// <summary>
        /// All-zero reply returned when a read fails. A failed read therefore looks like PSmode 0,
        /// rate 0 and zero capacities.
        /// </summary>
        Partial_Export_Info no_res = new Partial_Export_Info();
        /// <summary>
        /// Keeps the five-second power poll in OnAppearing running. OnDisappearing clears it.
        /// </summary>
        bool repeatask;
        /// <summary>
        /// InitializeComponent must run first, because the language setup below writes to the XAML
        /// controls it creates.
        /// </summary>
        public DC1_partial_export_EventsLogPage()
        {
            InitializeComponent();
            #region 中文
            // LanguageSet values 0 to 4 select English, Chinese, German, French or Japanese. Any
            // other value falls back to English.
            if (Global.LanguageSet == 0)
            {
                FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display); //告知訊息部分
            }
            else if (Global.LanguageSet == 1)
            {
                FunctionTable.CopyString(Lang_CH, ref Lang_Output);
                FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);    //告知訊息部分
            }
            else if (Global.LanguageSet == 2)
            {
                FunctionTable.CopyString(Lang_DE, ref Lang_Output);
                FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display); //告知訊息部分
            }
            else if (Global.LanguageSet ==3)

            {
                FunctionTable.CopyString(Lang_FR, ref Lang_Output);
                FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display);

            }
            else if (Global.LanguageSet == 4)

            {
                FunctionTable.CopyString(Lang_JP, ref Lang_Output);
                FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display);

            }
            else
            {
                //預設英文
                FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display); //告知訊息部分
            }
            Change_Language();
            #endregion
            // The item list is set first so that Items exists, then each item's text is replaced
            // with the localized On/Off. Throughout the page, index 0 means On and index 1 means
            // Off.
            Choose_DC1_partial_export_ONOFF.ItemsSource = new string[] { "On", "Off" };
            Choose_DC1_partial_export_ONOFF.Items[0].Text = Lang_Output[12];
            Choose_DC1_partial_export_ONOFF.Items[1].Text = Lang_Output[13];
            if (Device.RuntimePlatform == "iOS") {
                Choose_DC1_partial_export_ONOFF.Items[0].WidthRequest = 80;
                Choose_DC1_partial_export_ONOFF.Items[1].WidthRequest = 120;
            }
        }

        /// <summary>
        /// Alerts only when the English, German, French and Japanese arrays differ in length, or
        /// when the comparison throws. The Chinese arrays are not compared.
        /// </summary>
        private void Check_Language_Array()
        {
            try
            {
                if (Lang_EN.Length != Lang_DE.Length || Lang_DE.Length != Lang_FR.Length || Lang_FR.Length != Lang_JP.Length || Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length || Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length || Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length)
                { DisplayAlert("", "Language loading complete", "OK"); }
            }
            catch { DisplayAlert("", "Language loading complete", "OK!"); }
        }
        /// <summary>
        /// The two early returns leave the page idle while a cloud switch or a device selection is
        /// in progress, so no connection test or poll starts.
        /// </summary>
        protected override async void OnAppearing()
        {
            if (Global.Switching_To_Cloud)
                return;
            if (WiFi_Control_Center.Is_Selecting_Device)
                return;
            repeatask = true;
            try
            {
                // Repeats until the register test succeeds. Each failure shows the connection
                // prompt, opens the WiFi popup with Scan_Target 1, and waits in one-second steps
                // until Is_Selecting_Device is cleared. A cloud switch also ends this loop.
                while (await test_inverter() != 0 && !Global.Switching_To_Cloud)
                {
                    // Set before the popup opens, so the wait loop below and the early return
                    // above both see that a selection is in progress.
                    WiFi_Control_Center.Is_Selecting_Device = true;
                    await DisplayAlert("", Lang_Display[0], "ok");
                    WiFi_Control_Center.Scan_Target = 1; //打開指定WiFi完成連線之後的動作
                    await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
                    while (WiFi_Control_Center.Is_Selecting_Device)
                        await Task.Delay(TimeSpan.FromSeconds(1));
                }
                OnAppearing_Count++;

                if (OnAppearing_Count == 1)
                {
                    Function_Picker.Items.Clear();
                    Function_Picker.Items.Add(Lang_Output[10]);
                    Function_Picker.Items.Add(Lang_Output[11]);
                    // Index 0 makes Partial/Zero Export the starting function.
                    Function_Picker.SelectedIndex = 0;
                }

                // A meter_ONOFF of 0 hides the buy/sell row; any other value shows it.
                if (Global.meter_ONOFF == 0) //20200522 0沒有 1有
                {
                    metertotalpower.IsVisible = false;
                    metertotalpower_Val.IsVisible = false;
                    meterStackLayout.IsVisible = false;
                }
                else
                {
                    metertotalpower.IsVisible = true;
                    metertotalpower_Val.IsVisible = true;
                    meterStackLayout.IsVisible = true;
                }
                // repeatask is checked after each read and again after each delay, so leaving the
                // page stops the poll within one five-second interval.
                while (repeatask)
                {
                    Read_Power_Info();
                    if (!repeatask)
                    {
                        return;
                    }
                    await Task.Delay(TimeSpan.FromSeconds(5));
                }
            }
            catch (Exception e)
            {
                // Once an exception reaches here, the poll loop has ended. The page waits five
                // seconds and calls ContentPage's own handler, which does not restart this
                // method's loop.
                await Task.Delay(TimeSpan.FromSeconds(5));
                base.OnAppearing();
            }
        }
        /// <summary>
        /// Only stops the poll loop; the connection is left as it is.
        /// </summary>
        protected override void OnDisappearing()
        {
            repeatask = false;
        }

        /// <summary>
        /// Returns 0 when register 101 can be read and decoded, and 1 when either step throws. It
        /// contains no await, so it finishes before returning its task. It uses its own Modbus
        /// instance, not con.
        /// </summary>
        public async Task<int> test_inverter()
        {
            try
            {
                Modbus Connect = new Modbus();
                Connect.RecieveAndCheckd(1, 3, 101, 1);
                Connect.bytetovalue(Connect.recievedata, 1);
                return 0;
            }
            catch
            {
                return 1;
            }
        }

        /// <summary>
        /// With Partial/Zero Export selected, the rate and capacity inputs can be edited only while
        /// On (index 0) is chosen. With 4105 selected they stay editable for both On and Off. The
        /// save code later reads this enabled state to choose the PSmode it sends.
        /// </summary>
        public void Choose_DC1_partial_export_ONOFF_CheckedChanged(object sender, int e)
        {
            if (Function_Picker.SelectedIndex == 0)
            {
                if (Choose_DC1_partial_export_ONOFF.SelectedIndex == 0)
                {
                    export_picker.IsEnabled = true;
                    SignCapacity.IsEnabled = true;
                    PVCapacity.IsEnabled = true;
                }
                else
                {
                    export_picker.IsEnabled = false;
                    SignCapacity.IsEnabled = false;
                    PVCapacity.IsEnabled = false;
                }
            }
            else
            {
                export_picker.IsEnabled = true;
                SignCapacity.IsEnabled = true;
                PVCapacity.IsEnabled = true;
            }
        }

        /// <summary>
        /// Copies the picker index into sum_export only when it lies between 0 and 100. For
        /// example, index 37 gives 37, while a cleared picker at -1 leaves the previous value in
        /// place.
        /// </summary>
        private void export_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
            for (int i = 0; i <= 100; i++)
            {
                if (export_picker.SelectedIndex == i)
                {
                    sum_export = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Saves the selected function's settings. The running spinner also acts as a busy flag, so
        /// a second tap during a save only shows the busy alert.
        /// </summary>
        private async void Btn_export_Clicked(object sender, EventArgs e)
        {
            if (loading.IsRunning) //表示正在連線 即使完成 該連線 一般也會在總時限內擷取完畢
            {
                await DisplayAlert(Lang_Display[2], "", "ok");
                return;
            }

            loading.IsRunning = true;
            loading_text.IsVisible = true;
            loading_text.Text = Lang_Output[8];

            try
            {
                // Partial/Zero Export shows its own result alerts. For 4105, the registers are
                // read back after a successful write so the controls show what the collector
                // stored.
                if (Function_Picker.SelectedIndex == 0) //partial
                {
                    await Write_Partial_Zero_Export_Settings();
                }
                else //4105
                {
                    if (await Write_4105_Settings())
                    {
                        // Pauses half a second before the read-back, blocking this thread while it
                        // waits.
                        Task.Delay(500).Wait();
                        Read_4105_Info();
                    }

                }
                loading.IsRunning = false;
                loading_text.IsVisible = false;
            }
            catch
            {
                // Reached only by exceptions that escape the write methods. The spinner is reset
                // here as well, otherwise every later tap would only show the busy alert.
                await DisplayAlert("", Lang_Display[4], "ok");
                loading.IsRunning = false;
                loading_text.IsVisible = false;
            }
        }

        /// <summary>
        /// JSON body of a read request: url names the collector command and request names the data
        /// set to return.
        /// </summary>
        public class app_connection_request
        {
            public string url { set; get; }
            public string request { set; get; }
        }
        /// <summary>
        /// ToString joins the values with commas; for example, 0 and 1 give "all res: 0,1".
        /// </summary>
        public class response
        {
            public List<int> res { set; get; }
            public override string ToString()
            {
                string all_res = "";
                all_res = string.Join(",", res);
                return "all res: " + all_res;
            }
        }

        /// <summary>
        /// JSON body of the Partial/Zero Export write. The save code sends PSmode 3 for On or 0 for
        /// Off, and PSrate is the percentage.
        /// </summary>
        public class Export_set
        {
            public string url { set; get; }
            public int PSmode { set; get; }
            public int PSrate { set; get; }

            public float SignCapacity { set; get; }
            public float PVCapacity { set; get; }
            public override string ToString()
            {
                // This text leaves out both capacities.
                return " url: " + url + "\n PSmode: " + PSmode.ToString() + "\n PSrate" + PSrate.ToString();
            }
        }
        /// <summary>
        /// ToString puts a comma after every value, including the last; for example, a and b give
        /// "All res: a,b,".
        /// </summary>
        public class Export_Set_Resp
        {
            public List<string> res { set; get; }
            public override string ToString()
            {
                string all_res = "";
                foreach (string i in res)
                {
                    all_res = all_res + i + ",";
                }
                return "All res: " + all_res;
            }
        }

        /// <summary>
        /// Posts the settings to URL with a five-second timeout and returns the parsed res. A
        /// non-success status or any exception, such as a timeout, returns the shared res -1
        /// object, so callers must not change the returned object.
        /// </summary>
        private async Task<Connection_Info_Export_Set_Resp> PostRequest_Write_Sum_Export(string URL, int PSmode, int PSrate, float SignCapacity, float PVCapacity)
        {
            try
            {
                Export_set export_set_data = new Export_set { url = "app_rs485_write_zero_export", PSmode = PSmode, PSrate = PSrate, SignCapacity = SignCapacity, PVCapacity = PVCapacity };
                string postData = await Task.Run(() => JsonConvert.SerializeObject(export_set_data));

                HttpContent httpContent = new StringContent(postData, Encoding.UTF8, "application/json");

                HttpResponseMessage hrm = await new HttpClient { Timeout = TimeSpan.FromSeconds(5) }.PostAsync(URL, httpContent);
                if (hrm.IsSuccessStatusCode)
                {
                    string content_Result = await hrm.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<Connection_Info_Export_Set_Resp>(hrm.Content.ReadAsStringAsync().Result);

                }
                else
                {
                    return Info_Export_Set_No_Resp;
                }
            }
            catch (Exception)
            {
                return Info_Export_Set_No_Resp;
            }
        }

        /// <summary>
        /// Posts an app_con_req carrying the given request name, with a fifteen-second timeout, and
        /// parses the reply as Partial_Export_Info. Any failure returns the shared no_res.
        /// </summary>
        private async Task<Partial_Export_Info> PostRequest_all_info_zero_export(string URL, string mode)
        {
            try
            {
                app_connection_request app_connection_request = new app_connection_request { url = "app_con_req", request = mode };
                string postData = await Task.Run(() => JsonConvert.SerializeObject(app_connection_request));

                HttpContent httpContent = new StringContent(postData, Encoding.UTF8, "application/json");
                HttpResponseMessage hrm = await new HttpClient { Timeout = TimeSpan.FromSeconds(15) }.PostAsync(URL, httpContent);
                if (hrm.IsSuccessStatusCode)
                {
                    string content_Result = await hrm.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<Partial_Export_Info>(content_Result);

                }
                else
                {
                    return no_res;
                }
            }
            catch (Exception)
            {
                return no_res;
            }
        }

        /// <summary>
        /// Loads the values for the selected function. Index 0 shows the power row, sets the input
        /// state from On/Off and reads the HTTP settings. Index 1 hides the power row, enables the
        /// inputs and reads the 4105 registers. Index -1 does nothing.
        /// </summary>
        private async void Refresh_UI()
        {
            if (Function_Picker.SelectedIndex == 0)
            {

                SL_Power_Info.IsVisible = true;

                if (Choose_DC1_partial_export_ONOFF.SelectedIndex == 0)
                {
                    export_picker.IsEnabled = true;
                    SignCapacity.IsEnabled = true;
                    PVCapacity.IsEnabled = true;
                }
                else
                {
                    export_picker.IsEnabled = false;
                    SignCapacity.IsEnabled = false;
                    PVCapacity.IsEnabled = false;
                }

                // The reply fills the controls after this async void method has already returned
                // to its caller.
                await Read_Partial_Zero_Export_Info();
            }
            else if (Function_Picker.SelectedIndex == 1)
            {
                SL_Power_Info.IsVisible = false;

                export_picker.IsEnabled = true;
                SignCapacity.IsEnabled = true;
                PVCapacity.IsEnabled = true;

                Read_4105_Info();
            }
        }

        private async Task Read_Partial_Zero_Export_Info()
        {
            try
            {
                // The picker index, both capacity texts and On/Off all come from this single
                // reply.
                export_data = await PostRequest_all_info_zero_export(Global.DC1_IP, "all_info_zero_export");
                // PSrate is used directly as the picker index, so a rate of 50 selects item 50.
                export_picker.SelectedIndex = export_data.PSrate;
                SignCapacity.Text = export_data.SignCapacity.ToString();
                PVCapacity.Text = export_data.PVCapacity.ToString();

                // PSmode 0 shows Off and 3 shows On. Any other mode leaves the On/Off selection
                // unchanged.
                if (export_data.PSmode == 0)
                {
                    Choose_DC1_partial_export_ONOFF.SelectedIndex = 1;

                    export_picker.IsEnabled = false;
                }
                else if (export_data.PSmode == 3)
                {
                    // Passing through -1 first makes selecting On count as a change even when On
                    // was already selected.
                    Choose_DC1_partial_export_ONOFF.SelectedIndex = -1;

                    Choose_DC1_partial_export_ONOFF.SelectedIndex = 0;

                    export_picker.IsEnabled = true;
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Every function change reloads the values from the collector instead of keeping what was
        /// shown.
        /// </summary>
        private void Function_Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            Refresh_UI();
        }
        /// <summary>
        /// Reads three signed power values and sums them into one buy/sell figure, then reads the
        /// inverter output. Any failure skips the remaining updates without notice.
        /// </summary>
        private void Read_Power_Info()
        {
            try
            {
                // The two registers from 20619 form one 32-bit value: the second register value
                // times 65536 plus the first. The multiply wraps into the int sign bit, which the
                // test below reads.
                con.RecieveAndCheckd(1, 3, 20619, 2);
                int active_power = con.TCP_bytetovalue(con.recievedata, 2) * 65536 + con.TCP_bytetovalue(con.recievedata, 1);

                // The top bit is a sign flag over a magnitude, not two's complement. For example,
                // 0x800003E8 has bit 31 set; clearing it leaves 1000, and the result is -1000.
                // Without the flag, the value is used as it is.
                if ((active_power & (1 << 31)) == (1 << 31))
                {
                    active_power = (active_power & (~(1 << 31))) * (-1);
                }
                else
                {
                    active_power = active_power & (~(1 << 31));
                }

                con.RecieveAndCheckd(1, 3, 20621, 2);
                int pcc_power = con.TCP_bytetovalue(con.recievedata, 2) * 65536 + con.TCP_bytetovalue(con.recievedata, 1);

                if ((pcc_power & (1 << 31)) == (1 << 31))
                {
                    pcc_power = (pcc_power & (~(1 << 31))) * (-1);
                }
                else
                {
                    pcc_power = pcc_power & (~(1 << 31));
                }


                con.RecieveAndCheckd(1, 3, 20623, 2);
                int meter_power = con.TCP_bytetovalue(con.recievedata, 2) * 65536 + con.TCP_bytetovalue(con.recievedata, 1);
                if ((meter_power & (1 << 31)) == (1 << 31))
                {
                    meter_power = (meter_power & (~(1 << 31))) * (-1);
                }
                else
                {
                    meter_power = meter_power & (~(1 << 31));
                }

                // A sum of zero or more gets the Lang_Output[7] caption and is shown as it is. A
                // negative sum gets Lang_Output[6] and is shown as its absolute value, so -250
                // shows as 250 W.
                int power_result = active_power + pcc_power + meter_power;
                if (power_result >= 0)
                {
                    metertotalpower.Text = Lang_Output[7];
                    metertotalpower_Val.Text = power_result.ToString() + " W";
                }
                else
                {
                    metertotalpower.Text = Lang_Output[6];
                    power_result = power_result * (-1);

                    metertotalpower_Val.Text = power_result.ToString() + " W";
                }

                // The register pair at 204 holds inverter power in tenths of a kilowatt; for
                // example, 123 shows as 12.3 kW. This value has no sign flag.
                con.RecieveAndCheckd(1, 3, 204, 2);
                double nowpower = con.TCP_bytetovalue(con.recievedata, 2) * 65536 + con.TCP_bytetovalue(con.recievedata, 1);
                nowpower = nowpower * 0.1;
                inv_nowpowertotal_Val.Text = nowpower.ToString() + " kW";
            }
            catch
            {

            }
        }

        /// <summary>
        /// Reads registers 1200 to 1203 in one request: 1200 is the enable, 1201 and 1202 are the
        /// PV capacity, and 1203 is the limit percentage times 100. This is the same layout
        /// Write_4105_Settings writes.
        /// </summary>
        private async void Read_4105_Info()
        {
            try
            {
                con.RecieveAndCheckd(1, 3, 1200, 4);

                // Clearing to -1 first makes the selection below count as a change even when it
                // matches the old one.
                Choose_DC1_partial_export_ONOFF.SelectedIndex = -1;
                if (con.TCP_bytetovalue(con.recievedata, 1) == 0)
                    Choose_DC1_partial_export_ONOFF.SelectedIndex = 1;
                else
                    Choose_DC1_partial_export_ONOFF.SelectedIndex = 0;

                // High word times 65536 plus low word, in watts, shown in kilowatts. For example,
                // 1 and 4964 give 70500, which shows as 70.5.
                PVCapacity.Text = (((con.TCP_bytetovalue(con.recievedata, 2) * 65536) + con.TCP_bytetovalue(con.recievedata, 3)) * 0.001).ToString();
                // A stored 5000 becomes index 50. Convert.ToInt32 rounds a non-whole result to the
                // nearest even number.
                export_picker.SelectedIndex = Convert.ToInt32(con.TCP_bytetovalue(con.recievedata, 4) * 0.01);
                // Adds a timestamped read entry to Settings.Log_Item_5.
                Settings.Log_Item_5 += "[" + DateTime.Now.ToString() + "]\n" + "[Read]" + export_picker.SelectedIndex.ToString() + "  OK\n";
            }
            catch
            {

            }
        }
        /// <summary>
        /// Checks the two capacity texts and posts the Partial/Zero Export settings. Failed checks
        /// and collector replies are shown as alerts, while exceptions end the method without
        /// notice.
        /// </summary>
        private async Task Write_Partial_Zero_Export_Settings()
        {
            try
            {
                int Selected_power;
                float Sign_Capacity;
                float PV_Capacity;
                //判斷小數數量
                if (SignCapacity.Text.IndexOf('.') == -1)
                {
                    // Text that does not parse leaves the value at 0.
                    float.TryParse(SignCapacity.Text.ToString(), out Sign_Capacity);
                    Signdotnum = 0;
                }
                else
                {
                    // Counts the characters after the first '.'. For example, "12.34" gives ".34"
                    // of length 3, which means 2 decimals, and the check below rejects that.
                    Signdotnum = SignCapacity.Text.Substring(SignCapacity.Text.IndexOf('.')).Length - 1;
                    float.TryParse(SignCapacity.Text.ToString(), out Sign_Capacity);
                }

                if (PVCapacity.Text.IndexOf('.') == -1)
                {
                    float.TryParse(PVCapacity.Text.ToString(), out PV_Capacity);
                    PVdotnum = 0;
                }
                else
                {
                    PVdotnum = PVCapacity.Text.Substring(PVCapacity.Text.IndexOf('.')).Length - 1;
                    float.TryParse(PVCapacity.Text.ToString(), out PV_Capacity);
                }

                // Rejects an empty, unparsable or zero PV capacity before the decimal check. A
                // contracted capacity of zero is allowed.
                if (PV_Capacity == 0)
                {
                    await DisplayAlert("", Lang_Display[11], "ok");
                    return;
                }
                // The rate comes from sum_export, not directly from the picker.
                Selected_power = sum_export;
                int Response_Time;
                // For this function the enabled state follows On/Off, so On sends PSmode 3 and Off
                // sends 0.
                if (export_picker.IsEnabled == true)
                {
                    Response_Time = 3; //20200504新增切換和關閉
                }
                else
                {
                    Response_Time = 0; //20200504新增切換和關閉
                }

                // Each capacity may have at most one decimal, matching the "x or x.x" alert.
                if (Signdotnum <= 1 && PVdotnum <= 1) //判斷小數數量
                {
                    Connection_Info_Export_Set_Resp result = await PostRequest_Write_Sum_Export(Global.DC1_IP, Response_Time, Selected_power, Sign_Capacity, PV_Capacity);
                    if (result.res == 0)
                    {
                        if (Response_Time == 3)
                        {
                            // Writing 0 to register 1200 turns 4105 off when Partial/Zero Export
                            // is switched on, so the two are not left on together.
                            new Modbus().RecieveAndCheckd(1, 6, 1200, 0);
                        }
                        await DisplayAlert("", Lang_Display[3], "ok");
                    }
                    else
                    {
                        await DisplayAlert("", Lang_Display[4], "ok");
                    }
                }
                else
                {
                    await DisplayAlert("", Lang_Display[5], "ok");
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Checks the inputs in order and stops with an alert at the first missing one, then writes
        /// the 4105 registers. Returns true only after every write and the success alert.
        /// </summary>
        private async Task<bool> Write_4105_Settings()
        {
            try
            {
                if (Function_Picker.SelectedIndex == -1)
                {
                    await DisplayAlert("", Lang_Display[6], "OK");
                    return false;
                }

                if (Choose_DC1_partial_export_ONOFF.SelectedIndex == -1) //ON OFF
                {
                    await DisplayAlert("", Lang_Display[7], "OK");
                    return false;
                }

                if (export_picker.SelectedIndex == -1)//功率限制百分比
                {
                    await DisplayAlert("", Lang_Display[9], "OK");
                    return false;
                }

                if (string.Compare(PVCapacity.Text, "") == 0)
                {
                    await DisplayAlert("", Lang_Display[8], "OK");
                    return false;
                }
                else if (Choose_DC1_partial_export_ONOFF.SelectedIndex == 0 && Convert.ToDouble(PVCapacity.Text) <= 0)
                {
                    await DisplayAlert("", Lang_Display[10], "OK");
                    return false;
                }

                // Kilowatts become watts, split into two 16-bit halves. For example, 70.5 gives
                // 70500, so Power2 = 1 goes to register 1201 and Power1 = 4964 goes to register
                // 1202.
                int Power = Convert.ToInt32(Convert.ToDouble(PVCapacity.Text) * 1000);
                int Power1 = Power % 65536;  //Power1 = %65536
                int Power2 = Power / 65536;  //Power2 = /65536

                //PVCapacity
                con.RecieveAndCheckd(1, 6, 1201, (ushort)Power2);
                con.RecieveAndCheckd(1, 6, 1202, (ushort)Power1);
                Settings.Log_Item_5 += "[" + DateTime.Now.ToString() + "]\n" + "[Write]" + export_picker.SelectedIndex.ToString() + "\n";

                //control limmitation
                con.RecieveAndCheckd(1, 6, 1203, (ushort)(export_picker.SelectedIndex * 100));
                Settings.Log_Item_5 = Settings.Log_Item_5 + "[" + DateTime.Now.ToString() + "]\n" + "[Write]" + export_picker.SelectedIndex.ToString() + "  OK\n";

                // Register 1200 is written last, so the enable comes after the capacity and limit
                // values are in place.
                if (Choose_DC1_partial_export_ONOFF.SelectedIndex == 0)
                {
                    con.RecieveAndCheckd(1, 6, 1200, 1);
                }
                else
                {
                    con.RecieveAndCheckd(1, 6, 1200, 0);
                }


                // Turning 4105 on also switches Partial/Zero Export off, through a PSmode 0 write.
                if (Choose_DC1_partial_export_ONOFF.SelectedIndex == 0) //20200505流程合併不變，做完ON直接啟動
                {
                    await Change_Partial_Zero_Export_Status(); //如果ON 必須執行切換
                }


                await DisplayAlert("", Lang_Display[3], "OK");

                return true;
            }
            catch
            {
                // Any failed step, including a Modbus write that throws, is logged as Fail and
                // shows the connection prompt. Writes that already succeeded earlier in the
                // sequence are not undone.
                Settings.Log_Item_5 = Settings.Log_Item_5 + "[" + DateTime.Now.ToString() + "]" + "/n" + export_picker.SelectedIndex.ToString() + "Fail\n";
                await DisplayAlert("", Lang_Display[0], "OK");
                return false;
            }

        }

        /// <summary>
        /// Reads the current Partial/Zero Export settings and posts them back with PSmode 0,
        /// keeping the rate and both capacities. The write result is not checked.
        /// </summary>
        private async Task Change_Partial_Zero_Export_Status()
        {
            try
            {
                // If this read fails, no_res supplies a zero rate and zero capacities, and those
                // zeros are what get written.
                export_data = await PostRequest_all_info_zero_export(Global.DC1_IP, "all_info_zero_export");
                int Selected_power = export_data.PSrate;
                float SignCapacity = export_data.SignCapacity;
                float PVCapacity = export_data.PVCapacity;
                int result = (await PostRequest_Write_Sum_Export(Global.DC1_IP, 0, Selected_power, SignCapacity, PVCapacity)).res;
            }
            catch
            {
                await DisplayAlert("", Lang_Display[0], "OK");
            }
        }

        /// <summary>
        /// Returning true cancels the default back navigation, so the hardware back button does not
        /// leave this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
