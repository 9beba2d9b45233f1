/*
 * Drives a Xamarin.Forms page that asks a data collector on the local network to run an I-V curve
 * on a chosen inverter string, and includes a static helper that builds an OxyPlot model of a
 * curve. On first appearance it checks the collector over Modbus, prompting through the
 * WiFi_Control_Center popup until a reading succeeds. It then fills the ID picker from two JSON
 * POST queries to Global.DC1_IP, RS485 devices first and WiFi devices second. The start button
 * checks both numeric entries, shows an overlay, posts the curve request and branches on the
 * numeric res code: a warning, a jump to a web view after an Internet check, or a reconnect
 * prompt. Failed HTTP calls return shared empty objects rather than null, and every prompt loop
 * polls WiFi_Control_Center.Is_Selecting_Device once a second.
 */
using Newtonsoft.Json;
using OxyPlot;
using OxyPlot.Series;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC1_IV_Curve_Page : ContentPage
    {
        /// <summary>
        /// Each value is an index into the *_DisplayAlert arrays, so this order must match the
        /// order of those strings; IV_Curve_Done is index 7, the last of eight entries.
        /// </summary>
        private enum Popup
        {
            Please_Connect_DC,
            Please_Connect_Internet,
            Please_String_Number,
            Please_Max_Volt,
            IV_Curve_Processing,
            Please_Check_Power,
            Please_Check_Current,
            IV_Curve_Done
        }
        /// <summary>
        /// Indexes into the four-entry Lang_EN/CH/DE/FR/JP arrays in the same order; Title is 0 and
        /// Start is 3.
        /// </summary>
        private enum UI
        {
            Title,
            String_Number,
            Max_Voltage,
            Start
        }
    
        //API
        private DC1_IV_Curve_Page.RS485_Info rs485_data;
        /// <summary>
        /// Hold the last device lists fetched by Build_ID_Picker; the picker shows only IDs whose
        /// check_con entry at the same index is nonzero.
        /// </summary>
        private DC1_IV_Curve_Page.WiFi_Info wifi_data;

        /// <summary>
        /// Set on the first appearance, and cleared again if building the picker fails. Otherwise
        /// coming back from the WiFi_Control_Center popup neither rebuilds the picker nor repeats
        /// the connection check.
        /// </summary>
        private bool Is_OnAppearing;//準備連線的畫面

        private string[] Lang_Output;
        private string[] Lang_Display;
        private string[] Lang_Status;

        /// <summary>
        /// Copies the tables for Global.LanguageSet into the working arrays and writes them onto
        /// the controls; values 0 to 4 pick the English, Chinese, German, French and Japanese
        /// tables, and any other value falls back to English. The controls come from XAML, so this
        /// must run after InitializeComponent.
        /// </summary>
        public void Change_Language()
        {
            switch (Global.LanguageSet)
            {
                case 0:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    FunctionTable.CopyString(Lang_EN_Statust, ref Lang_Status);
                    break;
                case 1:
                    FunctionTable.CopyString(Lang_CH, ref Lang_Output);
                    FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);
                    FunctionTable.CopyString(Lang_CH_Statust, ref Lang_Status);
                    break;
                case 2:
                    FunctionTable.CopyString(Lang_DE, ref Lang_Output);
                    FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display);
                    FunctionTable.CopyString(Lang_DE_Statust, ref Lang_Status);
                    break;
                case 3:
                    FunctionTable.CopyString(Lang_FR, ref Lang_Output);
                    FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display);
                    FunctionTable.CopyString(Lang_FR_Statust, ref Lang_Status);
                    break;
                case 4:
                    FunctionTable.CopyString(Lang_JP, ref Lang_Output);
                    FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display);
                    FunctionTable.CopyString(Lang_JP_Statust, ref Lang_Status);
                    break;
                default:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    FunctionTable.CopyString(Lang_EN_Statust, ref Lang_Status);
                    break;
            }
            //更換檢查到的字串
            this.Title = Lang_Output[(int)UI.Title];
            Label_String_Number.Text = Lang_Output[(int)UI.String_Number];
            // The placeholders reuse prompt texts: indexes 2 and 3 of the display table are the
            // same strings that Popup.Please_String_Number and Popup.Please_Max_Volt select.
            Entry_String_Number.Placeholder = Lang_Display[2];
            Label_Max_Voltage.Text = Lang_Output[(int)UI.Max_Voltage];
            Entry_Max_Voltage.Placeholder = Lang_Display[3];
            Button_Start.Text = Lang_Output[(int)UI.Start];
        }
        //API
        private DC1_IV_Curve_Page.RS485_Info RS485_Info_no_result = new RS485_Info();
        /// <summary>
        /// Shared fallback objects returned when a request fails. Their lists are null and res is
        /// 0, so callers see a failure either as an exception on the null lists or as the default
        /// response branch.
        /// </summary>
        private DC1_IV_Curve_Page.WiFi_Info WiFi_Info_no_result = new WiFi_Info();
        private DC1_IV_Curve_Page.IV_Curve_Request IV_Curve_Request_No_Result = new IV_Curve_Request();
        private DC1_IV_Curve_Page.IV_Curve_Response IV_Curve_Response_No_Result = new IV_Curve_Response();
        //Json
        public class RS485_Info
        {
            /// <summary>
            /// The four lists are parallel: entry i of id, check_con, con_status and sn describes
            /// one device, and Build_ID_Picker reads check_con by the position in id.
            /// </summary>
            public List<string> sn { get; set; }
            public List<int> con_status { get; set; }
            public List<int> check_con { get; set; }
            public List<int> id { get; set; } 
        }
        public class app_connection_request
        {
            /// <summary>
            /// Serialized as a JSON object with url and request keys; the PostRequest_all_info_*
            /// methods set url to app_con_req and request to the query mode.
            /// </summary>
            public string url { get; set; }
            public string request { get; set; }
        }
        //Json
        public class WiFi_Info
        {
            public List<string> sn { get; set; }
            public List<int> con_status { get; set; }
            public List<int> check_con { get; set; }
            public List<int> id { get; set; }
            public List<string> pw { get; set; }
            
            /// <summary>
            /// Joins each list with commas under its label. sn is built by hand and so ends with a
            /// trailing comma, e.g. sn [A, B] and id [1, 2] give "A,B," and "1,2". A null list
            /// throws, both in the foreach and in string.Join.
            /// </summary>
            public override string ToString()
            {
                string sn_Str = "", con_Str = "", check_con_Str = "", id_Str = "", pw_Str = "";
                foreach (string sss in sn)
                {
                    sn_Str = sn_Str + sss + ",";
                }
                con_Str = string.Join(",", con_status);
                check_con_Str = string.Join(",", check_con);
                id_Str = string.Join(",", id);
                pw_Str = string.Join(",", pw);
                return " sn: " + sn_Str + "\n con_status: " + 
                    con_Str + "\n check_con: " + check_con_Str + 
                    "\n id: " + id_Str + "\n pw: " + pw_Str;
            }

        }
        public class IV_Curve_Request
        {
            /// <summary>
            /// Property names become the JSON keys of the request body, so renaming them changes
            /// what the collector receives.
            /// </summary>
            public string url { get; set; }
            public int id { get; set; }
            public int String_Number { get; set; }
            public int Max_Voltage { get; set; }
        }
        public class IV_Curve_Response
        {
            //1 power == 80%-30%
            //2 current == 0.9*Max_Current
            //3 IV Created
            public int res { get; set; }
        }

        /// <summary>
        /// Order follows the UI enum: title, string-number label, max-voltage label, start button.
        /// </summary>
        public string[] Lang_EN = { "I-V Curve", "String Number :", "Max Voltage :", "Start" };

        public string[] Lang_CH = { "I-V Curve", "String Number :", "Max Voltage :", "Start" };

        public string[] Lang_DE = { "I-U-Kurve", "String Nummer :", "Maximale Spannung :", "Starten" };

        public string[] Lang_FR = { "Courbe I-V", "Numéro de la chaîne :", "Tension maximale :", "Démarrer" };

        public string[] Lang_JP = { "I-V Curve", "String Number :", "Max Voltage :", "Start" };

        /// <summary>
        /// Order follows the Popup enum; every language table needs all eight entries, or an index
        /// lookup throws.
        /// </summary>
        public string[] Lang_EN_DisplayAlert = { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
        "Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
        "Please enter String Number",
        "Please enter Maximum Voltage",
        "I-V Curve is being created …",
        "Please check. The power of the inverter should between 80% and 30%.",
        "Please check. The current of the inverter should below 90% of maximum current.",
        "I-V-Curve created! APP will direct you to the ObroLix Cloud page."};

        public string[] Lang_CH_DisplayAlert = { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
        "Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
        "Please enter String Number",
        "Please enter Maximum Voltage",
        "I-V Curve is being created …",
        "Please check. The power of the inverter should between 80% and 30%.",
        "Please check. The current of the inverter should below 90% of maximum current.",
        "I-V-Curve created! APP will direct you to the ObroLix Cloud page."};

        public string[] Lang_DE_DisplayAlert = { "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Datenkollektor weiter.",
        "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Router weiter.",
        "Bitte die Nummer des Strings eingeben.",
        "Bitte maximale Spannung eingeben",
        "I-V-Kurve wird erstellt …",
        "Bitte prüfen. Die Leistung des Wechselrichters sollte zwischen 80% und 30% liegen.",
        "Bitte überprüfen. Die Stromstärke des Wechselrichters sollte unter 90% der maximalen Stromstärke liegen.",
        "I-U-Kennlinie erstellt! Die APP wird Sie auf die Seite der ObroLix Cloud weiterleiten."};

        public string[] Lang_FR_DisplayAlert = { "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion du collecteur de données.",
        "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion au routeur.",
        "Veuillez entrer le numéro de la chaîne",
        "Veuillez saisir la tension maximale",
        "La courbe I-V est en cours de création ...",
        "Veuillez vérifier la puissance des onduleurs et qui doit être comprise entre 80 et 30%.",
        "Veuillez vérifier le courant des onduleurs et qui doit être inférieur à 90% du courant maximal.",
        "Courbe I-V créée ! APP vous dirigera vers la page ObroLix Cloud."};

        public string[] Lang_JP_DisplayAlert = { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
        "Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
        "Please enter String Number",
        "Please enter Maximum Voltage",
        "I-V Curve is being created …",
        "Please check. The power of the inverter should between 80% and 30%.",
        "Please check. The current of the inverter should below 90% of maximum current.",
        "I-V-Curve created! APP will direct you to the ObroLix Cloud page."};
        public string[] Lang_EN_Statust = { "XXX" };
        public string[] Lang_CH_Statust = { "XXX" };
        public string[] Lang_DE_Statust = { "XXX" };
        public string[] Lang_FR_Statust = { "XXX" };
        public string[] Lang_JP_Statust = { "XXX" };
        /// <summary>
        /// Language strings are applied once here; a later change of Global.LanguageSet takes
        /// effect only if Change_Language is called again.
        /// </summary>
        public DC1_IV_Curve_Page()
        {
            InitializeComponent();
            Change_Language();
        }

        /// <summary>
        /// Global.nowpage is set on every appearance; the setup inside runs only while the flag is
        /// clear.
        /// </summary>
        protected override async void OnAppearing()
        {
            Global.nowpage = 19;
            if (!Is_OnAppearing)//準備連線的畫面
            {
                Is_OnAppearing = true;
                try
                {
                    // Check_Connection is async void and is not awaited, so its prompt loop runs
                    // alongside the picker build rather than before it.
                    Check_Connection();
                    //取得連線的DC1 ID清單
                    await Build_ID_Picker();
                }
                catch
                {
                    // A failed fetch returns the fallback objects with null lists, so
                    // Build_ID_Picker throws on .Count and lands here; clearing the flag makes the
                    // next appearance retry the whole setup.
                    Is_OnAppearing = false;
                }
            }

        }
        protected override void OnDisappearing()
        {
            try
            {
                // Any exception from the base handler is swallowed, so leaving the page does not
                // fail here.
                base.OnDisappearing();
            }
            catch
            {

            }
        }
        private async void Read_IV_Curve_Info()
        {

        }
        /// <summary>
        /// Check_Connection is started but not awaited, so Write_Setting reads the inputs and posts
        /// at once, even while the reconnect prompt is open.
        /// </summary>
        private void Button_Set_Clicked(object sender, EventArgs e)
        {
            Check_Connection();
            Write_Setting();
        }
        /// <summary>
        /// Steps run in order: read the picker ID, parse both entries, show the overlay, post the
        /// request, act on res, hide the overlay. The two validation returns happen before the
        /// overlay appears, so they need no hide.
        /// </summary>
        private async void Write_Setting()
        {
            try
            {
                byte select_id = 0;
                int string_Number = 0;
                int max_Voltage = 0;
                // Convert.ToByte returns 0 for a null SelectedItem and throws for an ID above 255,
                // which the outer catch turns into the collector prompt.
                select_id = Convert.ToByte(Picker_ID.SelectedItem);
                try
                {
                    // Non-numeric or empty text throws and shows the prompt; a null Text converts
                    // to 0 without throwing.
                    string_Number = Convert.ToInt32(Entry_String_Number.Text);
                }
                
                catch
                {
                    DisplayAlert("", Lang_Display[(int)Popup.Please_String_Number], "OK");
                    return;
                }
                try
                {
                    max_Voltage = Convert.ToInt32(Entry_Max_Voltage.Text);
                }
                catch
                {
                    DisplayAlert("", Lang_Display[(int)Popup.Please_Max_Volt], "OK");
                    return;
                }
                Control_Overlay(true, Lang_Display[(int)Popup.IV_Curve_Processing]);
                // The request can take up to the 50 second client timeout while the overlay stays
                // up.
                IV_Curve_Response Connection_Result_Response = await PostRequest_IV_Curve_Request(Global.DC1_IP, select_id, string_Number, max_Voltage);
                switch (Connection_Result_Response.res)
                {
                    case 1:
                        // These alerts are not awaited, so the overlay is hidden while the message
                        // is still on screen.
                        DisplayAlert("", Lang_Display[(int)Popup.Please_Check_Power], "OK");
                        break;
                    case 2:
                        DisplayAlert("", Lang_Display[(int)Popup.Please_Check_Current], "OK");
                        break;
                    case 3:
                        // This branch replaces the whole MainPage with a new NavigationPage, so
                        // this page is left behind; the final Control_Overlay call still runs
                        // afterwards on this page.
                        await DisplayAlert("", Lang_Display[(int)Popup.IV_Curve_Done], "OK");
                        // The cloud page opens once the phone reaches the Internet.
                        await Check_Internet_Connection();
                        Global.Web_URL = WebURL.URL + "AAA";
                        Application.Current.MainPage = new NavigationPage(new WebviewPage());
                        break;
                    // Any other res, including 0 from the failed-request fallback, is treated as a
                    // lost collector link. Scan_Target 1 opens the popup for the collector, and
                    // the loop waits in one-second steps until Is_Selecting_Device reads false.
                    default:
                        await DisplayAlert("", Lang_Display[(int)Popup.Please_Connect_DC], "OK");
                        WiFi_Control_Center.Scan_Target = 1;
                        await Navigation.PushPopupAsync(new WiFi_Control_Center());
                        while (WiFi_Control_Center.Is_Selecting_Device)
                        {
                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }
                        break;
                }
            }
            catch
            {
                // Exceptions, such as a null deserialized response or an out-of-range picker ID,
                // get the same reconnect prompt as the default branch.
                await DisplayAlert("", Lang_Display[(int)Popup.Please_Connect_DC], "OK");
                WiFi_Control_Center.Scan_Target = 1;
                await Navigation.PushPopupAsync(new WiFi_Control_Center());
                while (WiFi_Control_Center.Is_Selecting_Device)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
            }
            // Reached after every branch except the two validation returns, so the overlay is
            // cleared even after a failure.
            Control_Overlay(false, "");
        }

        /// <summary>
        /// Clears the picker, then adds RS485 IDs before WiFi IDs and skips any device whose
        /// check_con is 0; e.g. id [3, 5] with check_con [1, 0] adds only "3". Lists are read by
        /// index, so a check_con shorter than id throws, as do the null lists of a failed request.
        /// Returns 0 whenever it completes.
        /// </summary>
        private async Task<int> Build_ID_Picker()
        {
            Picker_ID.Items.Clear();
            rs485_data = await PostRequest_all_info_rs485(Global.DC1_IP, "all_info_rs485");
            for (int i = 0; i < rs485_data.id.Count; i++)
            {
                if (rs485_data.check_con[i] != 0)
                {
                    Picker_ID.Items.Add(rs485_data.id[i].ToString());
                }
            }
            wifi_data = await PostRequest_all_info_wifi(Global.DC1_IP, "all_info_wifi");
            for (int i = 0; i < wifi_data.id.Count; i++)
            {
                if (wifi_data.check_con[i] != 0)
                {
                    Picker_ID.Items.Add(wifi_data.id[i].ToString());
                }
            }
            return 0;
        }

        /// <summary>
        /// Shows or hides the overlay and sets its text; Write_Setting passes an empty message when
        /// hiding.
        /// </summary>
        private void Control_Overlay(bool IsVisible, string Message)
        {
            overlay.IsVisible = IsVisible;
            overlay_text.Text = Message;
        }

        /// <summary>
        /// Repeats until test_internet returns 0. Each failed check shows the prompt, opens the
        /// popup with Scan_Target 4 (the value used with the router prompt) and waits for
        /// Is_Selecting_Device to read false before testing again. There is no retry limit.
        /// </summary>
        public async Task Check_Internet_Connection()
        {
            while (await test_internet() != 0)
            {
                await DisplayAlert("", Lang_Display[(int)Popup.Please_Connect_Internet], "OK");
                WiFi_Control_Center.Scan_Target = 4;
                await Navigation.PushPopupAsync(new WiFi_Control_Center());
                while (WiFi_Control_Center.Is_Selecting_Device)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
            }
        }
        /// <summary>
        /// Returns 0 when online and 1 otherwise. A reachability probe of a public host with a 5000
        /// ms timeout is tried first; only if that fails is an HTTP GET with a 10 second timeout
        /// made.
        /// </summary>
        public async Task<int> test_internet()
        {
            try
            {
                if (await Plugin.Connectivity.CrossConnectivity.Current.IsReachable("google.com", 5000))
                    return 0;
                string urlResults = "https://cloud.example/upgrade/modellist.txt";
                try
                {
                    var httpClient = new HttpClient(new ModernHttpClient.NativeMessageHandler()) { Timeout = TimeSpan.FromSeconds(10) };
                    HttpResponseMessage response = await httpClient.GetAsync(urlResults);
                    // A non-success status throws here and is caught below, giving 1.
                    response.EnsureSuccessStatusCode();
                    if (response.IsSuccessStatusCode)
                        return 0;
                    else
                        return 1;
                }
                catch (Exception)
                {
                    return 1;
                }
            }
            catch
            {
                return 1;
            }
        }



        /// <summary>
        /// Acts only when the Modbus read fails (65535) and Global.Switching_To_Cloud is false. It
        /// then repeats prompt, popup with Scan_Target 1 and wait, rechecking after each round. It
        /// exits once a read succeeds or the cloud flag is set. Exceptions in a round are
        /// swallowed, so the loop simply repeats.
        /// </summary>
        private async void Check_Connection()
        {
            if (Check_DC1_Connection() == 65535 && (!Global.Switching_To_Cloud))
            {
                while (true)
                {
                    try
                    {
                        await DisplayAlert("", Lang_Display[(int)Popup.Please_Connect_DC], "OK");
                        WiFi_Control_Center.Scan_Target = 1;
                        await Navigation.PushPopupAsync(new WiFi_Control_Center());
                        while (WiFi_Control_Center.Is_Selecting_Device)
                        {
                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }
                    }
                    catch
                    {

                    }
                    if (Check_DC1_Connection() != 65535 || (Global.Switching_To_Cloud))
                    {
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Reads over Modbus and returns element 10 of the received buffer; any exception,
        /// including one from a short buffer, maps to 65535, which callers treat as no connection.
        /// </summary>
        private int Check_DC1_Connection()
        {
            try
            {
                Modbus modebus = new Modbus();
                modebus.RecieveAndCheckd(1, 3, 101, 1);
                return modebus.recievedata[10];
            }
            catch
            {
                return 65535;
            }
        }


        /// <summary>
        /// Posts the url/request object, with url app_con_req and request set to mode, to URL with
        /// a 15 second timeout and deserializes the body into WiFi_Info. A non-success status or
        /// any exception returns WiFi_Info_no_result, the shared object with null lists, rather
        /// than null.
        /// </summary>
        private async System.Threading.Tasks.Task<DC1_IV_Curve_Page.WiFi_Info> PostRequest_all_info_wifi(string URL, string mode)
        {
            try
            {
                DC1_IV_Curve_Page.app_connection_request app_connection_request = new DC1_IV_Curve_Page.app_connection_request();
                app_connection_request.url = "app_con_req";
                app_connection_request.request = mode;
                string json = await System.Threading.Tasks.Task.Run(() => JsonConvert.SerializeObject(app_connection_request));
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(15) };
                HttpResponseMessage response = await httpClient.PostAsync(URL, content);
                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();
                    // The string that is deserialized comes from a second ReadAsStringAsync call;
                    // the awaited call above discards its result.
                    DC1_IV_Curve_Page.WiFi_Info deserialized_data = JsonConvert.DeserializeObject<DC1_IV_Curve_Page.WiFi_Info>(response.Content.ReadAsStringAsync().Result);
                    return deserialized_data;
                }
                else
                {
                    return WiFi_Info_no_result;
                }
            }
            catch (Exception e)
            {
                return WiFi_Info_no_result;
            }
        }
        /// <summary>
        /// Same request shape as PostRequest_all_info_wifi, deserialized into RS485_Info, with
        /// RS485_Info_no_result returned on any failure.
        /// </summary>
        private async System.Threading.Tasks.Task<DC1_IV_Curve_Page.RS485_Info> PostRequest_all_info_rs485(string URL, string mode)
        {
            try
            {
                DC1_IV_Curve_Page.app_connection_request app_connection_request = new DC1_IV_Curve_Page.app_connection_request();
                app_connection_request.url = "app_con_req";
                app_connection_request.request = mode;
                string json = await System.Threading.Tasks.Task.Run(() => JsonConvert.SerializeObject(app_connection_request));
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(15) };
                HttpResponseMessage response = await httpClient.PostAsync(URL, content);
                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();
                    DC1_IV_Curve_Page.RS485_Info deserialized_data = JsonConvert.DeserializeObject<DC1_IV_Curve_Page.RS485_Info>(response.Content.ReadAsStringAsync().Result);
                    return deserialized_data;
                }
                else
                {
                    return RS485_Info_no_result;
                }
            }
            catch (Exception e)
            {
                return RS485_Info_no_result;
            }

        }
        /// <summary>
        /// Sends the chosen ID, string number and maximum voltage under url
        /// app_con_Change_Inverter, with a 50 second timeout instead of the 15 seconds of the list
        /// queries. Failure returns IV_Curve_Response_No_Result, whose res of 0 routes
        /// Write_Setting to its reconnect branch.
        /// </summary>
        private async System.Threading.Tasks.Task<DC1_IV_Curve_Page.IV_Curve_Response> PostRequest_IV_Curve_Request(string URL, int id, int string_Number, int max_Voltage)
        {
            try
            {
                DC1_IV_Curve_Page.IV_Curve_Request Connection_Info_RS485_Set_data = new DC1_IV_Curve_Page.IV_Curve_Request();
                Connection_Info_RS485_Set_data.url = "app_con_Change_Inverter";
                Connection_Info_RS485_Set_data.id = id;
                Connection_Info_RS485_Set_data.String_Number = string_Number;
                Connection_Info_RS485_Set_data.Max_Voltage = max_Voltage;
                string json = await System.Threading.Tasks.Task.Run(() => JsonConvert.SerializeObject(Connection_Info_RS485_Set_data));
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                var httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(50) };
                HttpResponseMessage response = await httpClient.PostAsync(URL, content);
                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();
                    DC1_IV_Curve_Page.IV_Curve_Response deserialized_data = JsonConvert.DeserializeObject<DC1_IV_Curve_Page.IV_Curve_Response>(response.Content.ReadAsStringAsync().Result);
                    return deserialized_data;
                }
                else
                {
                    return IV_Curve_Response_No_Result;
                }
            }
            catch (Exception e)
            {
                return IV_Curve_Response_No_Result;
            }


        }
        /*plot*/
        public static PlotModel Draw_Curve(int Max_V, List<int> Real_Curve, int ID, int String)
        {
            // Builds a one-series plot model. X values come from integer division: Max_V is
            // divided by 10 and then by 100, so Max_V 12345 gives a step of 12 and points at 12,
            // 24, 36 and on, starting one step from 0. Any Max_V below 1000 gives a step of 0.
            // Each Real_Curve value is scaled by 0.01, so 250 plots as 2.5.
            var tempModel = new PlotModel { LegendSymbolLength = 24 };
            // The legend reads like "ID 3-String 2".
            var lineSerie_P = new LineSeries
            {
                Title = "ID " + ID.ToString() + "-String " + String.ToString(),
                Color = OxyColors.SkyBlue,
                MarkerType = MarkerType.Circle,
                MarkerSize = 2,
                MarkerStroke = OxyColors.White,
                MarkerFill = OxyColors.SkyBlue,
                MarkerStrokeThickness = 0,
                XAxisKey = "(v)",
                YAxisKey = "(A)"
            };
            Max_V = Max_V / 10;
            for (int i = 0; i < Real_Curve.Count; i++)
            {
                lineSerie_P.Points.Add(new DataPoint((Max_V / 100) * (i + 1), Real_Curve[i] * 0.01));
            }
            tempModel.Series.Add((lineSerie_P));
            tempModel.Subtitle = "I-V Curve";
            return tempModel;
        }

        /// <summary>
        /// Returning true consumes the hardware back button, so the page can only be left through
        /// in-app navigation.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
