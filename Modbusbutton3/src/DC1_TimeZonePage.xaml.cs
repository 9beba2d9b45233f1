/*
 * Reads and sets a data collector's clock from a Xamarin.Forms page by posting small JSON requests
 * to Global.DC1_IP. The constructor picks the label and alert tables for Global.LanguageSet and
 * fills the date, time and time-zone pickers. OnAppearing then fetches the device's time info,
 * turns its seconds-since-1970 value into picker selections, asks whether time editing is allowed
 * so it can enable or lock the pickers, and selects the matching time zone. The set button
 * rebuilds a seconds count from the pickers and posts it with two server names, the zone, a sync
 * flag of 1 and a period of 168. The reply holds a status code for each field, and the page shows
 * one alert for each code that is not zero.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Newtonsoft.Json;
using System.Net.Http;
using System.Text;
using System.Threading;


namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC1_TimeZonePage : ContentPage
    {
        //資料區================================================

        //regular data
        private string[] Lang_Output;//用來顯示
        /// <summary>
        /// Indexes used by this page: 1 to 5 are the per-field failure messages, 6 is success, 7 is
        /// the generic failure text, 8 becomes the message of ex1 and 9 is the warning shown before
        /// editing is allowed.
        /// </summary>
        private string[] Lang_Display;//顯示display alert出來的字
        /// <summary>
        /// Seconds from 1970-01-01 00:00:00 to a wall-clock time, with no time-zone conversion;
        /// Btn_SetClicked overwrites it with the value that is sent.
        /// </summary>
        private int Rtc;
        /// <summary>
        /// invertertime is the device clock decoded from time_rtc in OnAppearing; devicetime is the
        /// phone's local time when the page appears.
        /// </summary>
        private DateTime invertertime, devicetime;
        /// <summary>
        /// JSON shape for a plain list of integer results.
        /// </summary>
        public class Res
        {
            public List<int> res { get; set; }
            public override string ToString()
            {
                string res_add = "";
                // For res = [1, 2] this gives " all res: 1,2".
                res_add = string.Join<int>(",", res);

                return (" all res: " + res_add);
            }
        }

        //=====語系==========Start
        public string[] Lang_EN = {
            "Synchronize date and time",
            "Date:",
            "Time:",
            "Enable:",
            "Server:",
            "Time Zone:",
            "Period (hr):",
            "SET INFO",
            "TIME"}; //原來

        /// <summary>
        /// Also used by the default branch of the constructor's switch, so any LanguageSet value
        /// outside 0 to 4 gets these labels.
        /// </summary>
        public string[] Lang_CH = {
            "Synchronize date and time",
            "Date:",
            "Time:",
            "Enable:",
            "Server:",
            "Time Zone:",
            "Period (hr):",
            "SET INFO",
            "TIME"}; //原來

        public string[] Lang_DE = {
            "Datum und Uhrzeit synchronisieren",
            "Datum:",
            "Uhrzeit:",
            "Aktivieren:",
            "Server:",
            "Zeitzone:",
            "Periode (Stunden):",
            "SET INFO", // 顯示
            "UHRZEIT"}; //原來

        public string[] Lang_FR ={
            "Synchronisation de l'heure", // 顯示
            "Date:",
            "Heure:",
            "Activer:",
            "Serveur:",
            "Fuseau horaire:",
            "Période (heures):",
            "ENREGISTREMENT", // 顯示
            "HEURE"}; //原來

        public string[] Lang_JP ={
            "時刻の同期", // 顯示
            "日付:",
            "時間:",
            "有効にする:",
            "サーバー:",
            "タイムゾーン:",
            "期間（時）:",
            "情報の設定", // 顯示
            "時間"}; //原來


        //警告字
        public string[] Lang_EN_DisplayAlert = {//原來
            "Period range: 1 to 168",
            "Time set: rtc failed",
            "Time set: time_sync_enable failed",
            "Time set: time_server_name failed",
            "Time set: time_zone failed",
            "Time set: time_period failed",
            "Date and time set successfully.",
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
            "Period Entry wrong",
            "Modifyng date and time will cause a data mismatch. Please be careful."};

        public string[] Lang_CH_DisplayAlert = {//原來
            "Period range: 1 to 168",
            "Time set: rtc failed",
            "Time set: time_sync_enable failed",
            "Time set: time_server_name failed",
            "Time set: time_zone failed",
            "Time set: time_period failed",
            "Date and time set successfully.",
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
            "Period Entry wrong",
            "Modifyng date and time will cause a data mismatch. Please be careful."};

        public string[] Lang_DE_DisplayAlert = {//原來
            "Periodenbereich: 1 bis 168",
            "Zeiteinstellung: rtc fehlgeschlagen",
            "Zeiteinstellung: time_sync_enable fehlgeschlagen",
            "Zeit eingestellt: time_server_name fehlgeschlagen",
            "Zeit eingestellt: time_zone fehlgeschlagen",
            "Zeit eingestellt: time_period fehlgeschlagen",
            "Datum und Uhrzeit wurden eingestellt.",
            "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Datenkollektor weiter.",
            "Period_Entry falsch",
            "Die Änderung von Datum und Uhrzeit führt zu einer Dateninkompatibilität. Bitte seien Sie vorsichtig."
        };

        public string[] Lang_FR_DisplayAlert = {//原來
            "Période : 1 à 168",
            "Règlage de l'heure: rtc en échec",
            "Règlage de l'heure: time_sync_enable en échec",
            "Règlage de l'heure: time_server_name en échec",
            "Règlage de l'heure: time_zone en échec",
            "Règlage de l'heure: time_period en échec",
            "La date et l'heure ont été réglés avec succès.",
            "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion du collecteur de données.",
            "Period_Entry erronée",
            "La modification de la date et de l'heure peut entraîner des incohérences de données. La manipulation de ces informations doit être faite avec précaution."
        };

        public string[] Lang_JP_DisplayAlert = {//原來
            "時間間隔は１～１６８",
            "時間設定：RTC壊れた",
            "時間設定：時間同行失敗",
            "時間設定：サーバー名前間違い",
            "時間設定：時間エリア間違い",
            "時間設定：time_periodが失敗しました。",
            "時刻設定が成功しました。",
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
            "Period Entry wrong",
            "時刻を変更する場合はデータが消える可能性がありますので、ご注意ください。"
        };




        /// <summary>
        /// Copies the selected language table onto the page's labels, button and title, so the
        /// constructor must fill Lang_Output and Lang_Display first or this throws on a null array.
        /// </summary>
        public void Change_Language()
        {

            TimeSync_Label.Text = Lang_Output[0];
            ServerURL_Label.Text = Lang_Output[4];
            TimeZone_Label.Text = Lang_Output[5];
            Btn_set.Text = Lang_Output[7];
            Date_Label0.Text = Lang_Output[1];
            Time_Label.Text = Lang_Output[2];
            // Btn_SetClicked matches this exact instance by reference to choose which alert text
            // to show.
            ex1 = new System.Exception(Lang_Display[8]);
            // On iOS only the tab icon is set; on Android the tab text comes from Lang_Output[8].
            if (Device.RuntimePlatform == Device.iOS)
            {
                int state;
                state = Global.LanguageSet;
                if (state == 0)
                {
                    this.Icon = (FileImageSource)"Network_Time_Zone_EN.png";
                }
                else
                {
                    this.Icon = (FileImageSource)"Network_Time_Zone_EN.png";
                }
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                this.Title = Lang_Output[8] ;
            }

        }

        //=====語系==========End






        //變數區================================================
        //儲存所有訊息
        public class Time_Info_Get
        {
            /// <summary>
            /// Request body for time_setting_get; only the url value is sent.
            /// </summary>
            public string url { get; set; }
        }

        /// <summary>
        /// Request body for time_setting_Check, which asks whether the device reports the NTP
        /// ability flag.
        /// </summary>
        public class Time_Sync_Ability_Req
        {
            public string url { get; set; }
        }

        /// <summary>
        /// Request body for time_setting_set: time_rtc is seconds since 1970, time_period is in
        /// hours, and the public url field is serialized alongside the properties, as Newtonsoft
        /// does for public fields by default.
        /// </summary>
        public class Time_Info_Set
        {

            public int time_rtc { get; set; }
            public int time_sync_enable { get; set; }
            public List<string> time_server_name { get; set; }
            public string time_zone { get; set; }
            public int time_period { get; set; }
            public override string ToString()
            {
                //time_server_name
                string server_name_str = "";
                // A null time_server_name makes this foreach throw a NullReferenceException; each
                // name gets a trailing comma, so ["a","b"] becomes "a,b,".
                foreach (var server in time_server_name)
                {
                    server_name_str = server_name_str + server + ",";
                }
                return ( " time_rtc: " + time_rtc.ToString() + "\n" +
                        " time_sync_enable: " + time_sync_enable.ToString() + "\n" +
                        " time_server_name list: " + server_name_str + "\n" +
                        " time_zone: " + time_zone + "\n" +
                        " time_peroid: " + time_period.ToString()
                        );
            }

            public string url = "time_setting_set";

        }

        //儲存所有訊息
        public class Time_Info_Set_Res
        {

            /// <summary>
            /// Reply to time_setting_set: each field is a status code, where 0 means that field was
            /// applied and any other value makes Btn_SetClicked show that field's failure alert.
            /// </summary>
            public int time_rtc { get; set; }
            public int time_sync_enable { get; set; }
            public int time_server_name { get; set; }
            public int time_zone { get; set; }
            public int time_period { get; set; }
            public override string ToString()
            {
                return (" time_rtc: " + time_rtc.ToString() + "\n" +
                        " time_sync_enable: " + time_sync_enable.ToString() + "\n" +
                        " time_server_name list: " + time_server_name.ToString() + "\n" +
                        " time_zone: " + time_zone.ToString() + "\n" +
                        " time_peroid: " + time_period.ToString()
                        );
            }


        }

        //儲存所有訊息
        public class Time_Info
        {
            /// <summary>
            /// time_rtc is read as seconds since 1970-01-01 00:00:00 and time_zone must equal one
            /// of the TimeZone_picker strings exactly to be selected.
            /// </summary>
            public int time_rtc { get; set; }
            public int time_sync_enable { get; set; }
            public List<string> time_server_name { get; set; }
            public string time_zone { get; set; }
            public int time_period { get; set; }
            public override string ToString()
            {
                //time_server_name
                string server_name_str = "";
                // Time_Info_no_result leaves this list null, so calling ToString on it throws
                // here, and Btn_GetClicked catches that and shows Lang_Display[7].
                foreach (var server in time_server_name)
                {
                    server_name_str = server_name_str + server + ",";
                }
                return (" time_rtc: " + time_rtc.ToString() + "\n" +
                        " time_sync_enable: " + time_sync_enable.ToString() + "\n" +
                        " time_server_name list: " + server_name_str + "\n" +
                        " time_zone: " + time_zone + "\n" +
                        " time_peroid: " + time_period.ToString()
                        );
            }
        }

        public class Time_Sync_Ability
        {
            /// <summary>
            /// A value of 1 makes Is_Enable_Time_Setting lock the date, time and zone pickers.
            /// </summary>
            public int NTP_AbilityFlag { get; set; }
        }

        /// <summary>
        /// Epoch used for both directions of the conversion; it has no DateTimeKind, so subtracting
        /// it from a local time counts local wall-clock seconds.
        /// </summary>
        private DateTime RTCStartDate = Convert.ToDateTime("1970-01-01 00:00:00");
        Res no_res = new Res();

        /// <summary>
        /// Shared fallback for failed reads: time_rtc 0 decodes to 1970-01-01, time_zone is null
        /// and the server list is null.
        /// </summary>
        Time_Info Time_Info_no_result = new Time_Info();

        Time_Info Time_Info_test = new Time_Info {
            time_rtc = 12345678,
            time_sync_enable = 1,
            time_server_name = new List<string> { "test.server1", "test.server2" },
            time_zone = "GMT+1",
            time_period = 12
        };

        /// <summary>
        /// All five codes are -1, so a failed set shows all five per-field failure alerts and never
        /// the success alert.
        /// </summary>
        Time_Info_Set_Res Time_Info_Set_Res_no_res = new Time_Info_Set_Res { time_rtc = -1, time_sync_enable = -1, time_server_name = -1, time_zone = -1, time_period = -1 };

        /// <summary>
        /// Fallback with NTP_AbilityFlag left at 0, which Is_Enable_Time_Setting treats as editing
        /// allowed.
        /// </summary>
        Time_Sync_Ability Time_Sync_Ability_No_Res = new Time_Sync_Ability();
        private Exception ex1;

        //constructer==================================
        public DC1_TimeZonePage()
        {


            // Creates the XAML controls; the language setup and picker filling below touch them,
            // so this call has to come first.
            InitializeComponent();
            Global.nowpage = 4;

            //資料設定<<選取語系>>

            int state;
            state = Global.LanguageSet;
            // 0 English, 1 the CH tables, 2 German, 3 French, 4 Japanese; label and alert tables
            // are always chosen as a pair so their indexes line up.
            switch (state)
            {
                case 0:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);//顯示
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);//顯示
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
                    FunctionTable.CopyString(Lang_CH, ref Lang_Output);
                    FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);
                    break;
            }   
            // Runs only after both tables are loaded, because it reads from Lang_Output and
            // Lang_Display.
            Change_Language();

            //load item
            for (int i = 2010; i <= 2030; i++)
            {
                // 21 years, so the index is year minus 2010; OnAppearing and Btn_SetClicked both
                // depend on this offset.
                Year_picker.Items.Add(i.ToString());
            }

            for (int i = 1; i <= 12; i++)
            {
                Month_picker.Items.Add(i.ToString());
            }

            for (int i = 1; i <= 31; i++)
            {
                // Days run 1 to 31 for every month, so an impossible date such as 2021-2-30 can be
                // picked and only fails when Btn_SetClicked parses it.
                Day_picker.Items.Add(i.ToString());
            }
            for (int i = 0; i <= 23; i++)
            {
                // Hour, minute and second lists start at 0, so each index equals the value it
                // shows; OnAppearing and Btn_SetClicked rely on this.
                Time_hour_picker.Items.Add(i.ToString());
            }
            for (int i = 0; i <= 59; i++)
            {
                Time_minute_picker.Items.Add(i.ToString());
            }
            for (int i = 0; i <= 59; i++)
            {
                Time_sencond_picker.Items.Add(i.ToString());
            }
            // 36 zone strings, including fractional offsets; OnAppearing picks one by exact string
            // match with the device's time_zone.
            TimeZone_picker.Items.Clear();
            TimeZone_picker.Items.Add("GMT-12");
            TimeZone_picker.Items.Add("GMT-11");
            TimeZone_picker.Items.Add("GMT-10");
            TimeZone_picker.Items.Add("GMT-9.5");
            TimeZone_picker.Items.Add("GMT-9");
            TimeZone_picker.Items.Add("GMT-8");
            TimeZone_picker.Items.Add("GMT-7");
            TimeZone_picker.Items.Add("GMT-6");
            TimeZone_picker.Items.Add("GMT-5");
            TimeZone_picker.Items.Add("GMT-4");
            TimeZone_picker.Items.Add("GMT-3.5");
            TimeZone_picker.Items.Add("GMT-3");
            TimeZone_picker.Items.Add("GMT-2");
            TimeZone_picker.Items.Add("GMT-1");
            TimeZone_picker.Items.Add("GMT+0");
            TimeZone_picker.Items.Add("GMT+1");
            TimeZone_picker.Items.Add("GMT+2");
            TimeZone_picker.Items.Add("GMT+3");
            TimeZone_picker.Items.Add("GMT+3.5");
            TimeZone_picker.Items.Add("GMT+4");
            TimeZone_picker.Items.Add("GMT+4.5");
            TimeZone_picker.Items.Add("GMT+5");
            TimeZone_picker.Items.Add("GMT+5.5");
            TimeZone_picker.Items.Add("GMT+5.75");
            TimeZone_picker.Items.Add("GMT+6");
            TimeZone_picker.Items.Add("GMT+6.5");
            TimeZone_picker.Items.Add("GMT+7");
            TimeZone_picker.Items.Add("GMT+8");
            TimeZone_picker.Items.Add("GMT+9");
            TimeZone_picker.Items.Add("GMT+9.5");
            TimeZone_picker.Items.Add("GMT+10");
            TimeZone_picker.Items.Add("GMT+10.5");
            TimeZone_picker.Items.Add("GMT+11");
            TimeZone_picker.Items.Add("GMT+12");
            TimeZone_picker.Items.Add("GMT+13");
            TimeZone_picker.Items.Add("GMT+14");
            // Preselects the first and second entries so Btn_SetClicked always has two server
            // names to send.
            ServerURL1_picker.SelectedIndex = 0;
            ServerURL2_picker.SelectedIndex = 1;
        }


        /// <summary>
        /// Compares the lengths of the EN, DE, FR and JP tables and their alert tables and shows an
        /// alert if any differ or if the check throws; the alert call is not awaited.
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

        //=====================================

        protected override async void OnAppearing()
        {
            try
            {
                Check_Language_Array();

                // The phone's local time as seconds since 1970, for example 1970-01-02 00:00:00
                // gives 86400.
                devicetime = System.DateTime.Now;
                TimeSpan temptimespan = devicetime - RTCStartDate;
                Rtc = Convert.ToInt32(temptimespan.TotalSeconds);

                //get
                Time_Info temp_info;
                // A failed read alerts inside PostRequest_Get_Time_Info and returns
                // Time_Info_no_result, so the code below still runs with time_rtc 0 and a null
                // zone.
                Time_Info info = await PostRequest_Get_Time_Info(Global.DC1_IP);
                temp_info = info;

                invertertime = DateTime.Parse("1970-01-01 00:00:00");
                // Decodes the device value, so time_rtc 86400 gives 1970-01-02 00:00:00.
                invertertime = invertertime.AddSeconds(temp_info.time_rtc);

                // Each index is the value minus the first item: a device time of 2015-03-07
                // 08:05:09 selects year index 5, month index 2 and day index 6.
                Year_picker.SelectedIndex = invertertime.Year - 2010;
                Month_picker.SelectedIndex = invertertime.Month - 1;
                Day_picker.SelectedIndex = invertertime.Day - 1;
                // "HH" gives the two-digit 24-hour value, so "08" becomes index 8, which is the
                // item "8".
                Time_hour_picker.SelectedIndex = Convert.ToByte(invertertime.ToString("HH"));
                Time_minute_picker.SelectedIndex = Convert.ToByte(invertertime.ToString("mm"));
                Time_sencond_picker.SelectedIndex = Convert.ToByte(invertertime.ToString("ss"));


                //7/5
                if (await Is_Enable_Time_Setting())
                {
                    // Editing is allowed: unlock the pickers and show the warning from
                    // Lang_Display[9] before the user can change anything.
                    Year_picker.IsEnabled = true;
                    Month_picker.IsEnabled = true;
                    Day_picker.IsEnabled = true;
                    Time_hour_picker.IsEnabled = true;
                    Time_minute_picker.IsEnabled = true;
                    Time_sencond_picker.IsEnabled = true;
                    TimeZone_picker.IsEnabled = true;
                    await DisplayAlert("", Lang_Display[9], "ok");
                }
                else
                {
                    // Device reported flag 1, or the check threw: the date, time and zone pickers
                    // stay locked.
                    Year_picker.IsEnabled = false;
                    Month_picker.IsEnabled = false;
                    Day_picker.IsEnabled = false;
                    Time_hour_picker.IsEnabled = false;
                    Time_minute_picker.IsEnabled = false;
                    Time_sencond_picker.IsEnabled = false;
                    TimeZone_picker.IsEnabled = false;
                }




                int ios;
                var ios_get_index = 0;
                // Scans every item, so the last exact match wins; if nothing matches, including a
                // null zone, index 0 ("GMT-12") stays selected.
                for (ios = 0; ios < TimeZone_picker.Items.Count; ios++)
                {
                    if (TimeZone_picker.Items[ios] == temp_info.time_zone)
                    {
                        ios_get_index = ios;
                    }
                }
                TimeZone_picker.SelectedIndex = ios_get_index;

                // Enabled only after all pickers hold a selection, because Btn_SetClicked reads
                // every SelectedIndex.
                Btn_set.IsEnabled = true;

            }
            catch (Exception ex)
            {

                // Any exception above, for example an out-of-range picker index, ends here and
                // leaves the set button in whatever state it had.
                await DisplayAlert(" ", Lang_Display[7], "ok");
            }
        }

        //7/5
        public async Task<bool> Is_Enable_Time_Setting()
        {
            // Returns false when the device answers with NTP_AbilityFlag 1 and true for any other
            // value, including 0 from the fallback when the request fails.
            try
            {
                Time_Sync_Ability temp_Time_Sync_Ability;
                temp_Time_Sync_Ability = await PostRequest_Get_Time_Sync_Ability();


                int flag;
                flag = temp_Time_Sync_Ability.NTP_AbilityFlag;

                // Flag 1 locks time editing in OnAppearing.
                if (flag == 1)
                {//new format
                    return false;
                }
                else
                {//old format
                    return true;
                }
            }
            catch
            {
                // Only an exception thrown while reading the result lands here, and it locks
                // editing.
                return false;
            }//error
        }


        //6/27 check if the device support the clock synchronous.
        private async Task<Time_Sync_Ability> PostRequest_Get_Time_Sync_Ability()
        {
            // create a http client
            //send request by http


            try
            {
                // Asks the device for its NTP ability with the body {"url":"time_setting_Check"}.
                Time_Sync_Ability_Req Time_Info_Get_data = new Time_Sync_Ability_Req();
                Time_Info_Get_data.url = "time_setting_Check";

                string temp = await Task.Run(() => JsonConvert.SerializeObject(Time_Info_Get_data));


                StringContent content = new StringContent(temp, Encoding.UTF8, "application/json");

                HttpClient client = new HttpClient();
                // A new client for each call with a 15-second limit; a timeout throws and returns
                // the fallback below.
                client.Timeout = TimeSpan.FromSeconds(15);

                // send to destination
                HttpResponseMessage response = await client.PostAsync(Global.DC1_IP, content);
                // A non-success status returns the shared fallback with flag 0 rather than
                // throwing.
                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();
                    // The body is read a second time and deserialized; a null or empty body gives
                    // null, which makes Is_Enable_Time_Setting throw and return false.
                    return JsonConvert.DeserializeObject<Time_Sync_Ability>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    return Time_Sync_Ability_No_Res;
                }
            }
            catch (Exception e1)
            {
                return Time_Sync_Ability_No_Res;
            }

        }

        //Btn_getClicked event----------------------

        public async void Btn_GetClicked(object sender, EventArgs args)
        {

            try
            {
                // Shows the raw device time info as text, built with Time_Info.ToString.
                Time_Info info = await PostRequest_Get_Time_Info(Global.DC1_IP);
                await DisplayAlert("Time Info data", info.ToString(), "ok");
            }
            catch (Exception ex)
            {

                // Also reached when info has a null server list, because ToString throws on it.
                await DisplayAlert("", Lang_Display[7], "ok");
            }
        }

        //6/27 get time
        private async Task<Time_Info> PostRequest_Get_Time_Info(string URL)
        {
            // create a http client
            //send request by http


            try
            {
                // Body {"url":"time_setting_get"} posted to the URL passed in.
                Time_Info_Get Time_Info_Get_data = new Time_Info_Get();
                Time_Info_Get_data.url = "time_setting_get";

                string temp = await Task.Run(() => JsonConvert.SerializeObject(Time_Info_Get_data));


                StringContent content = new StringContent(temp, Encoding.UTF8, "application/json");

                HttpClient client = new HttpClient();
                // 5-second limit, shorter than the ability check.
                client.Timeout = TimeSpan.FromSeconds(5);

                // send to destination
                HttpResponseMessage response = await client.PostAsync(URL, content);
                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<Time_Info>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    return Time_Info_no_result;
                }
            }
            catch (Exception e1)
            {
                // Alerts here and still returns the fallback, so OnAppearing goes on and fills the
                // pickers from time_rtc 0.
                await DisplayAlert("", Lang_Display[7], "ok");
                return Time_Info_no_result;
            }
        }
        //Btn_SetClicked event----------------------

        public async void Btn_SetClicked(object sender, EventArgs args)
        {

            try
            {
                // Resets the epoch before it is subtracted, so the sent value always counts from
                // 1970-01-01 00:00:00.
                RTCStartDate = DateTime.Parse("1970-01-01 00:00:00");
                // Builds text such as "2021-3-15 8:5:0" from year, month and day items and hour,
                // minute and second indexes, which equal their values.
                string str_temp = Year_picker.Items[Year_picker.SelectedIndex] + "-"
                     + Month_picker.Items[Month_picker.SelectedIndex] + "-"
                     + Day_picker.Items[Day_picker.SelectedIndex] + " "
                     + Time_hour_picker.SelectedIndex.ToString() + ":"
                     + Time_minute_picker.SelectedIndex.ToString() + ":"
                     + Time_sencond_picker.SelectedIndex.ToString();

                // Seconds since 1970 as an int; the latest year offered, 2030, is about 1.9
                // billion seconds and fits in Int32, while an impossible date makes Parse throw
                // into the catch.
                Rtc = Convert.ToInt32((DateTime.Parse(str_temp) - RTCStartDate).TotalSeconds);

                // Takes the current item of each server picker, which the constructor preselected.
                List<string> servername = new List<string>() { ServerURL1_picker.Items[ServerURL1_picker.SelectedIndex], ServerURL2_picker.Items[ServerURL2_picker.SelectedIndex] };


                // The sync flag is always sent as 1 and the period as 168 hours, the top of the
                // range in Lang_Display[0].
                Time_Info_Set_Res temp_Set_Res = await PostRequest_Set_Time_Info(Global.DC1_IP, Rtc, 1, servername, TimeZone_picker.Items[TimeZone_picker.SelectedIndex], 168);

                // Each field's code is checked on its own, so several failure alerts can appear
                // one after another.
                if (temp_Set_Res.time_rtc != 0)
                {
                    await DisplayAlert("", Lang_Display[1], "ok");
                }
                if (temp_Set_Res.time_sync_enable != 0)
                {
                    await DisplayAlert("", Lang_Display[2], "ok");
                }
                if (temp_Set_Res.time_server_name != 0)
                {
                    await DisplayAlert("", Lang_Display[3], "ok");
                }
                if (temp_Set_Res.time_zone != 0)
                {
                    await DisplayAlert("", Lang_Display[4], "ok");
                }
                if (temp_Set_Res.time_period != 0)
                {
                    await DisplayAlert("", Lang_Display[5], "ok");
                }
                // Success is shown only when every code is 0.
                if (temp_Set_Res.time_rtc == 0
                    && temp_Set_Res.time_sync_enable == 0
                    && temp_Set_Res.time_server_name == 0
                    && temp_Set_Res.time_zone == 0
                    && temp_Set_Res.time_period == 0)
                {
                    await DisplayAlert(Lang_Display[6], "", "ok");
                }

            }
            catch (Exception ex)
            {
                // Reference comparison: the first branch runs only for the exact instance created
                // in Change_Language.
                if (ex == ex1)
                {
                    await DisplayAlert("", ex1.Message, "ok");

                }
                else
                {
                    await DisplayAlert("", Lang_Display[7], "ok");
                }


            }
        }

        //6/27 set time =include test send time.

        private async Task<Time_Info_Set_Res> PostRequest_Set_Time_Info(
            String URL,
            int rtc,
            int sync_enable,
            List<string> server_name,
            string time_zone,
            int time_period)
        {
            // create a http cient
            //send request by http
            try
            {
                // The body carries the url, the seconds value, sync flag, server list, zone and
                // period exactly as passed in.
                Time_Info_Set Time_Info_set = new Time_Info_Set();
                Time_Info_set.url = "time_setting_set";
                Time_Info_set.time_rtc = rtc;
                Time_Info_set.time_sync_enable = sync_enable;
                Time_Info_set.time_server_name = server_name;
                Time_Info_set.time_zone = time_zone;
                Time_Info_set.time_period = time_period;


                // Serialized with Newtonsoft.Json on a worker thread and sent as UTF-8 JSON.
                string temp = await Task.Run(() => JsonConvert.SerializeObject(Time_Info_set));
                StringContent content = new StringContent(temp, Encoding.UTF8, "application/json");
                HttpClient client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(5);
                // send to destination
                HttpResponseMessage response = await client.PostAsync(URL, content);
                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<Time_Info_Set_Res>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    // Every field of this shared fallback is -1, which Btn_SetClicked reads as that
                    // field not having been applied.
                    return Time_Info_Set_Res_no_res;
                }
            }
            catch (Exception e1)
            {
                await DisplayAlert("", Lang_Display[7], "ok");
                // The same fallback follows this alert, so the caller goes on to show the failure
                // alerts.
                return Time_Info_Set_Res_no_res;
            }
        }

        /// <summary>
        /// Returning true marks the hardware back press as handled, so Xamarin.Forms does not leave
        /// this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Do not
            return true;
        }
    }
}
