using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Diagnostics;
using System.Threading;
using System.Linq;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text;
using System.Net;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using Plugin.Geolocator.Abstractions;
using Plugin.Settings;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
 using Rg.Plugins.Popup.Pages;


namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DC1_HomePage : ContentPage
	{

        Grid_Lock_Info Grid_Lock_List = new Grid_Lock_Info();
		Grid_Lock_Info no_res_Grid = new Grid_Lock_Info();
		Energy_Info E_data = new Energy_Info ();
		Energy_Info no_res = new Energy_Info ();
        TimeRange_Info No_TimeRange_Info = new TimeRange_Info();
        Meter_Info Meter_data = new Meter_Info();
        Meter_Info Meter_Info_no_result = new Meter_Info();
        int Temp_Total_Meter_Power = 0;
        int Meter_Power_Buffer = 0;

        /// <summary>
        /// Labels read these arrays by position: 0 heading, 1 today, 3 total, 7 title, 8–11 the
        /// time range choices, 12 contact, 16–20 power labels, 22 time. Every language must keep
        /// the same order and length.
        /// </summary>
        public String[] Lang_EN = {"ENERGY TODAY","ENERGY TODAY:","INVERTER STATUS:","ENERGY TOTAL:","NO CONNECTION","Production[W]","Hour","Home","Daily","Month","Year","20Y","Contact US","Term of Service","Day","Production[Wh]","TOTAL POWER :","Production","Consumption","Feed-in","Purchased","Grid Error Lock: ","Time:"};
        public String[] Lang_CH = {"今日電量","今日電量","逆變器狀態:","總發電量 :","無連線","發電量[瓦]","小時","首頁","Daily","Month","Year","20Y","Contact US","Term of Service","Day","發電量[瓦時]","TOTAL POWER :","Production","Consumption","Feed-in","Purchased","Grid Error Lock: ","時間:"};
        public String[] Lang_DE = {"ENERGIE TODAY","ENERGIE TODAY","WECHSELRICHTERSTATUS:","ENERGIE GESAMT:","KEINE VERBINDUNG","Produktion [W]","Stunde","Startseite","Täglich","Monat","Jahr","20 Jahre","Kontaktieren Sie uns","Betriebsdauer","Tag","Produktion[Wh]","GESAMTLEISTUNG :","Produktion","Verbrauch","Einspeisung","Gekauft","Sperre wegen Netzfehler: ","Zeit:"};
        public String[] Lang_FR = {"ENERGIE PRODUITE DU JOUR","ENERGIE PRODUITE DU JOUR","ÉTAT DE L'ONDULEUR :","ENERGIE PRODUITE TOTALE :","AUCUNE CONNEXION","Production [W]","Heure","Accueil","Journalière","Mensuelle","Annuelle","Sur 20 années","Contactez-nous","Conditions d'utilisation","Jour","Production d'énergie [Wh]","PUISSANCE TOTALE :","Production","Consommation","Injection","Achat","Paramètres réseau vérouillés: ","Heure:"};
        public String[] Lang_JP = {"今日の発電量","今日の発電量:","パワコンのステータス:","積算発電量:","未接続","現在の生産[W]","時間","ホーム","毎日","月","年","20年","お問い合せ","利用規約","日","現在の生産[Wh]","総電力 :", "発電",     "消費",    "売電",    "買電",    "グリッド ロック: ","時間:"};
        /// <summary>
        /// The constructor fills Lang_Display from the lang.*_DisplayAlert arrays, not from these
        /// fields.
        /// </summary>
        public String[] Lang_EN_DisplayAlert = {"First Disconnect Detected",     "APP will stay offline mode if your mobile phone does not connect to inverter.Please connect your mobile phone to inverter.", "OK", "Blocked", "Loading/Updating", "Scanning",    "Please conenct your mobile device to Data Collector"};
        public String[] Lang_CH_DisplayAlert = {"偵測到第一次斷線",            "當無法連接到逆變器，APP將保持在離線狀態", "OK",  "阻擋",    "讀取/更新中",      "掃描中",      "Please conenct your mobile device to Data Collector"};
        public String[] Lang_DE_DisplayAlert = {"WLAN (Wi-Fi)-Verbindung zum Wechselrichter verloren.", "Wenn Ihr Mobilgerät nicht über WLAN (Wi-Fi) mit einem Wechselrichter verbunden ist, verbleibt die App im OFFLINE-Modus.", "OK", "Gesperrt", "Lädt/Aktualisiert ...", "Sucht …", "Bitte verbinden Sie Ihr Mobilgerät über WLAN (Wi-Fi) mit dem Datenkollektor."};
        public String[] Lang_FR_DisplayAlert = {"Détection d'une perte de connexion Wi-Fi avec l'onduleur.", "En cas d'absence de connexion Wi-Fi avec l'onduleur, l'application restera en mode HORS CONNEXION.", "OK", "Vérouillé", "Chargement/Mise à jour ...", "Recherche ...", "Veuillez connecter votre appareil mobile au collecteur de données via Wi-Fi"};
        public String[] Lang_JP_DisplayAlert = {"パワコンへのWi-Fi接続が切断されました",      "パワコンとのWi-Fi接続がない場合、アプリはオフラインモードになります", "OK", "ブロック", "ロード/更新",          "スキャン",     "モバイル機器をデータコレクタに接続してください。"};
		
		String[] Lang_Output;
        String[] Lang_Display;

        public bool _isBusy = false;
        private int ScreenWidth;
        /// <summary>
        /// These starting values are replaced by Update_Date_Picker.
        /// </summary>
        int year = 2017;
		int month = 1;
		int date = 1;
        Modbus connect = new Modbus();
        private int thisyear; private int thismonth; private int today;
        private int lastyear; private int lastmonth; private int lastday;
        private DateTime NowDate; private DateTime startMonth; private DateTime endMonth;
        private double MaxEDay = 10;private double MaxEMonth = 10;private double MaxEYear = 10;
        private double readdata = 0;
        bool Is_Constructor;
        static bool Is_OnAppearing = false;
        bool Grid_Error_Lock_Is_Appearing = false;
        File_Info file_status = new File_Info();
        byte Connection_Type = 0;
        decimal run_times = 0;

        private void Test_Day_Draw_Data()
        {
        }

        private async Task<Meter_Info> PostRequest_info_meter(string URL, string mode)
        {
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                // The header value is "<token_type> <access_token>" with one space between the two
                // parts.
                httpClient.DefaultRequestHeaders.Add("Authorization", Global.token_type + " " + Global.access_token);
                // When this 10-second timeout expires, GetAsync throws. There is no catch in this
                // method, so the exception reaches the caller.
                httpClient.Timeout = new TimeSpan(0, 0, 10);
                var response = await httpClient.GetAsync(Global.iSolarCloud_host + "/" + URL);
                // The request is sent for every mode, but only "Hour" and "Min" read and parse the
                // body.
                if (mode == "Hour" || mode == "Min")
                {
                    string result = await response.Content.ReadAsStringAsync();
                    System.Diagnostics.Debug.WriteLine("Meter_Info result = " + result);
                    Meter_Info DeserializedMeter_Info = JsonConvert.DeserializeObject<Meter_Info>(result);
                    return DeserializedMeter_Info;
                }
                else
                {
                    // Shared empty instance. Anything a caller changes on it is seen by every
                    // later call that lands here.
                    return Meter_Info_no_result;
                }
            }
        }
		public bool IsBusyL
		{
			get { return _isBusy; }
			// The change is raised under "IsBusyL", the property name that bindings watch.
			set { _isBusy = value; OnPropertyChanged("IsBusyL"); }

		}
		public void Change_Language()
		{
            production.Text         = Lang_Output[0];
            energytoday.Text        = Lang_Output[1];
            energytotal.Text        = Lang_Output[3];
            ContactUS.Text          = Lang_Output[12];
            Title                   = Lang_Output[7];
            powertotal.Text         = Lang_Output[16];
            inv_output.Text         = Lang_Output[17];
            consumption_label.Text  = Lang_Output[18];
            sell.Text               = Lang_Output[19];
            buy.Text                = Lang_Output[20];
            eyeartitle_year.Text    = Lang_Output[10];
            Lb_Time.Text            = Lang_Output[22];
		}
        public async Task<int> Update_Date_Picker()
        {
            // Yields once, so the rest runs as a continuation and not inside the caller's
            // synchronous part.
            await Task.Delay(1);

            DateTime theDate = DateTime.Now;
            string[] TimeRenge;
            // Global.CurrentDate is read as year.month.day split on '.', and each of the first
            // three parts goes through int.Parse.
            TimeRenge = Global.CurrentDate.Split('.');
            DateTime GlobalDate = new DateTime(int.Parse(TimeRenge[0])
                                              , int.Parse(TimeRenge[1])
                                              , int.Parse(TimeRenge[2]));
            thisyear = theDate.Year;
            thismonth = theDate.Month;
            today = theDate.Day;
            // Each part is capped on its own against today, so the result need not be a real
            // earlier date. For example, CurrentDate "2018.12.25" on 2018-03-10 gives 2018, 3, 10.
            lastyear = Math.Min(GlobalDate.Year,thisyear);
            lastmonth = Math.Min(GlobalDate.Month,thismonth);
            lastday = Math.Min(GlobalDate.Day,today);
            if(Global.CurrentDate == "")
            {
                lastyear = thisyear;
                lastmonth = thismonth;
                lastday = today;
            }

            // Selection is by text, so these values must match items added in the constructor:
            // years 1998–2018, months 1–12, days 1–31.
            YearPicker.SelectedItem = lastyear.ToString();
            MonthPicker.SelectedItem = lastmonth.ToString();
            DayPicker.SelectedItem = lastday.ToString();

            // The 20-year picker is always put back on its first year.
            Year20Picker.SelectedItem = "1998";
            // The fields are read back from the pickers rather than taken from
            // lastday/lastmonth/lastyear, so they always match what the pickers actually hold.
            date = Int32.Parse(DayPicker.Items[DayPicker.SelectedIndex]);
            month = Int32.Parse(MonthPicker.Items[MonthPicker.SelectedIndex]);
            year = Int32.Parse(YearPicker.Items[YearPicker.SelectedIndex]);

            Refresh_Draw_Picker();

            return 0;
        }
		private void Check_Language_Array()
		{
			// Entries are looked up by index, so the arrays compared here must stay equal in
			// length.
			if(Lang_EN.Length != Lang_DE.Length || Lang_DE.Length != Lang_FR.Length ||
			   Lang_FR.Length != Lang_JP.Length || Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length ||
			   Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length || Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length)
			{				
				DisplayAlert("","Language loading complete","a");		
			}
		}
        public DC1_HomePage ()
		{
            try
            {
                InitializeComponent();
                // While this is true, every picker handler waits in a 22 ms loop, so the
                // SelectedIndex assignments below do not start redraws during construction.
                Is_Constructor = true;
                Global.nowpage = 0;
                // 0 EN, 1 CH, 2 DE, 3 FR, 4 JP. Any other value falls back to EN.
                switch (Global.LanguageSet)
                {
                    case 0:
                        FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                        FunctionTable.CopyString(lang.Lang_EN_DisplayAlert, ref Lang_Display);
                        break;
                    case 1:
                        FunctionTable.CopyString(Lang_CH, ref Lang_Output);
                        FunctionTable.CopyString(lang.Lang_CH_DisplayAlert, ref Lang_Display);
                        break;
                    case 2:
                        FunctionTable.CopyString(Lang_DE, ref Lang_Output);
                        FunctionTable.CopyString(lang.Lang_DE_DisplayAlert, ref Lang_Display);
                        break;
                    case 3:
                        FunctionTable.CopyString(Lang_FR, ref Lang_Output);
                        FunctionTable.CopyString(lang.Lang_FR_DisplayAlert, ref Lang_Display);
                        break;
                    case 4:
                        FunctionTable.CopyString(Lang_JP, ref Lang_Output);
                        FunctionTable.CopyString(lang.Lang_JP_DisplayAlert, ref Lang_Display);
                        break;
                    default:
                        FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                        FunctionTable.CopyString(lang.Lang_EN_DisplayAlert, ref Lang_Display);
                        break;
                }
                Change_Language();
                //---------------------------
                TimeSelectPicker.ItemsSource = new string[] { Lang_Output[8], Lang_Output[9], Lang_Output[10], Lang_Output[11] };
                TimeSelectPicker.SelectedIndex = 0;
                YearPicker.Items.Clear();
                //---------------------------
                for (var i = 1998; i <= 2018; i++)
                {
                    YearPicker.Items.Add(i.ToString());
                }
                YearPicker.SelectedIndex = 0;
                MonthPicker.Items.Clear();
                //---------------------------
                for (var i = 1; i <= 12; i++)
                {
                    MonthPicker.Items.Add(i.ToString());
                }
                MonthPicker.SelectedIndex = 0;
                DayPicker.Items.Clear();
                //---------------------------
                for (var i = 1; i < 32; i++)
                {
                    DayPicker.Items.Add(i.ToString());
                }
                DayPicker.SelectedIndex = 0;
                Year20Picker.Items.Clear();
                //---------------------------
                for (var i = 1998; i <= 2018; i++)
                {
                    Year20Picker.Items.Add(i.ToString());
                }
                Year20Picker.SelectedIndex = 0;
                //---------------------------
                if (App.ScreenWidth > 500)
                {
                    // The page width used here is never more than 500.
                    this.ScreenWidth = 500;
                }
                else
                {
                    this.ScreenWidth = App.ScreenWidth;
                }

                Global.first_read_20Y = false;
                // Cleared only when the whole block above finished without throwing.
                Is_Constructor = false;
            }
            catch
            {

            }
		}
		
        /// <summary>
        /// Returns byte 10 of the Modbus receive buffer. Any exception, including a short buffer,
        /// returns 255, so 255 marks a failed read.
        /// </summary>
        protected byte Get_Connection_Type()
        {
            try{
                Modbus modbus = new Modbus();
                modbus.RecieveAndCheckd(1, 3, 101, 1);
                return modbus.recievedata[10];
            }catch{
                return 255;
            }
        }
        protected void Mask_All_Message_During_RetroFit()
        {
            // "---" stands in for both values while they are masked.
            energytotalvalue.Text = "---";
            productvalue.Text = "---";
        }
        
        private class File_Info
        {
            public string status { get; set; }
            public string fileSize { get; set; }
            public string fileName { get; set; }
        }
		
        public class Energy_Data {
			
			public string eday { get; set; }
            public string emonth { get; set; }
            public string eyear { get; set; }
            public string e_total { get; set; }
            public string p_total { get; set; }
            public string status { get; set; }
            public string message { get; set; }
            public string day_power_sum { get; set; }
            public string month_power_sum { get; set; }
            public string total_power { get; set; }
            public string data_time { get; set; }
            public string info { get; set; }

		}

        public class Energy_Info {

            public string status { get; set; }
            public string info { get; set; }
            public string message { get; set; }
            public Energy_Data result_data { get; set; }
            public double energyDetail { get; set; }
            public double powerDetail { get; set; }
		}

        public class TimeRange_Data
        {

            public string date2 { get; set; }
            public string date1 { get; set; }
            
        }

        public class TimeRange_Info
        {

            public string status { get; set; }
            public string info { get; set; }
            public string message { get; set; }
            public TimeRange_Data result_data { get; set; }
        }

        public class One_Grid_Lock_Data
        {

            public string fault_info { get; set; }
            public string model_name { get; set; }

        }

        public class Grid_Lock_Info
        {

            public int result_code { get; set; }
            public string status { get; set; }
            public string info { get; set; }
            public string message { get; set; }
            public One_Grid_Lock_Data result_data { get; set; }
            
        }

        public class Meter_Data
        {
            public string energy_percent { get; set; }
            public string power_all { get; set; }
            public string power_buy_power { get; set; }
            public string power_load_power { get; set; }
            public string power_pv_power { get; set; }
            public string record_time { get; set; }
            public string tilte { get; set; }
        }

        public class Meter_Info
        {
            public int result_code { get; set; }
            public string result_msg { get; set; }
            public string success { get; set; }
            public List<Meter_Data> result_data { get; set; }
        }

        private async Task<TimeRange_Info> PostRequest_TimeRange_Info(string request)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {

                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Add("Authorization", Global.token_type + " " + Global.access_token);
                    httpClient.Timeout = new TimeSpan(0, 0, 10);
                    var response = await httpClient.GetAsync(Global.iSolarCloud_host + "/queryDevDateTimeRange.json?"+"user_id="+Global.id+"&"+ "ps_key="+Global.PSKey);
                    string result = await response.Content.ReadAsStringAsync();
                    System.Diagnostics.Debug.WriteLine("server_info result = " + result);
                    TimeRange_Info DeserializedUser = JsonConvert.DeserializeObject<TimeRange_Info>(result);
                    return DeserializedUser;
                }
            }
            catch
            {
                // On any failure the shared No_TimeRange_Info comes back, with result_data left
                // null.
                return No_TimeRange_Info;
            }
            
        }

        private class StringContentWithoutCharset : StringContent
        {
            public StringContentWithoutCharset(string content)
                : base(content)
            {

                // The StringContent base sets Content-Type to text/plain with a utf-8 charset.
                // Removing it sends the part with no Content-Type header at all.
                Headers.Remove("Content-Type");
            }
            public StringContentWithoutCharset(string content, string contentType)
                : base(content, Encoding.UTF8, contentType)
            {

                // This sets the given media type alone, so no charset parameter follows it.
                MediaTypeHeaderValue contentTypeVal = new MediaTypeHeaderValue(contentType);
                Headers.Remove("Content-Type");
                Headers.ContentType = contentTypeVal;
            }
        }

        private async Task<Grid_Lock_Info> PostRequest(string URL, string cmd)
        {
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Add("Authorization", Global.token_type + " " + Global.access_token);
                httpClient.Timeout = new TimeSpan(0, 0, 10);
                string Url = "Dev_Alerts_by_DEVICE_DETAIL.json?";
                // ps_key gets "_14_" plus the device id added, to match device_type=14.
                var response = await httpClient.GetAsync(Global.iSolarCloud_host + "/" + Url + "user_id=" + Global.id + "&ps_id=" + Global.ps_id +
                                                                        "&device_id=" + Global.device_id +
                                                                        "&device_type=14&fault_id=" + cmd +
                                                                        "&ps_key=" + Global.PSKey + "_14_" + Global.device_id);
                string result = await response.Content.ReadAsStringAsync();
                System.Diagnostics.Debug.WriteLine(Global.iSolarCloud_host + "/" + Url + "user_id=" + Global.id + "&ps_id=" + Global.ps_id +
                                                                        "&device_id=" + Global.device_id +
                                                                        "&device_type=14&fault_id=" + cmd +
                                                                        "&ps_key=" + Global.PSKey + "_14_" + Global.device_id);
                if (response.IsSuccessStatusCode)
                {
                    System.Diagnostics.Debug.WriteLine("Grid_Lock_Info result = " + result);
                    Grid_Lock_Info DeserializedUser = JsonConvert.DeserializeObject<Grid_Lock_Info>(result);
                    // A result_code of 1 for fault A00 is turned into -3, so callers can tell this
                    // fault apart from a normal hit.
                    if ((DeserializedUser.result_code == 1) && (cmd == "A00"))
                    {
                        DeserializedUser.result_code = -3;
                    }
                    return DeserializedUser;
                }
                else
                {
                    // no_res_Grid is one shared object. Once this sets -2, the catch in
                    // PostRequest_Grid_Lock_List returns the same object, still carrying -2.
                    no_res_Grid.result_code = -2;
                    return no_res_Grid;
                }
            }
        }

        private async Task<Grid_Lock_Info> PostRequest_Grid_Lock_List()
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Add("Authorization", Global.token_type + " " + Global.access_token);
                    httpClient.Timeout = new TimeSpan(0, 0, 10);

                    // Same ps_key form as in PostRequest: PSKey, "_14_", device id.
                    string url = Global.iSolarCloud_host + "/Dev_Alerts_by_DEVICE.json?user_id=" + Global.id + "&ps_id=" + Global.ps_id + "&device_id=" + Global.device_id + "&device_type=14&ps_key=" + Global.PSKey + "_14_" + Global.device_id;
                    var response = await httpClient.GetAsync(url);
                    string result = await response.Content.ReadAsStringAsync();
                    Debug.WriteLine("Grid_Lock_Info result = " + result);
                    Grid_Lock_Info DeserializedUser = JsonConvert.DeserializeObject<Grid_Lock_Info>(result);
                    // Keeps the last parsed list in the field as well as returning it.
                    Grid_Lock_List = DeserializedUser;
                    return DeserializedUser;
                }
            }
            catch
            {
                return no_res_Grid;
            }
        }
        protected async void Update_Grid_Lock_List() // Grid Lock Relative
        {
            // Nothing is requested unless Global.nowpage is 0, the value this page sets in its
            // constructor.
            if (Global.nowpage == 0)
            {
                DC1_HomePage.Grid_Lock_Info grid_data = await PostRequest_Grid_Lock_List();
                // result_data is only read when result_code is 1.
                if (grid_data.result_code == 1)
                {
                    System.Diagnostics.Debug.WriteLine("Grid_Lock_Status = " + grid_data.result_data.fault_info);
                }
                else
                {
                    System.Diagnostics.Debug.WriteLine("result_code = " + grid_data.result_code);
                }
            }
        }

		protected override void OnDisappearing()
		{		
			try{
                // Both subscriptions are dropped and the flag is cleared together, so
                // Global.Is_Subscribe_Home tracks whether this page holds them.
                MessagingCenter.Unsubscribe<DC1_MainPage, string>(this,"HomeRefresh");
                MessagingCenter.Unsubscribe<DC1_MainPage, string>(this,"HomeDraw");
                Global.Is_Subscribe_Home = false;
				base.OnDisappearing();
			}catch
			{
                
			}
		}
		private void TapHomePage(object sender, System.EventArgs args)
        {
        }
       
        private async void TimePicker_CheckedChanged(object sender, int e)
        {
			await Task.Delay(1);
			while(Is_Constructor == true){			
                await Task.Delay(22);
            }
            if(TimePicker.SelectedItem == Lang_Output[8])
			{
				Refresh_Draw_Picker();
			}
			else if(TimePicker.SelectedItem == Lang_Output[9])
			{
				Refresh_Draw_Picker();
			}
			else if(TimePicker.SelectedItem == Lang_Output[10])
			{
                Refresh_Draw_Picker();
			}
			else if(TimePicker.SelectedItem == Lang_Output[11]){
				
				Refresh_Draw_Picker();
			}
		}

        private async void Year20PickerChanged(object sender, EventArgs e)
        {
            await Task.Delay(1);
            while(Is_Constructor == true){			
                await Task.Delay(22);
            }
            Refresh_Draw_Picker();
        }

        private void Btn_Download_Clicked(object sender, EventArgs e)
        {
        }

        private async Task<string> PostRequest_Download_File(string request, string y, string m, string d)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Add("Authorization", Global.token_type + " " + Global.access_token + "");
                    httpClient.Timeout = new TimeSpan(0, 0, 10);
                    MultipartFormDataContent content = new MultipartFormDataContent();
                    // search_year_month is built from the arguments as given, with no padding
                    // added here. For example, "2018", "3", "5" gives "2018-3-5".
                    content.Add(new StringContentWithoutCharset("{\"device_id\":\"" + Global.device_id + "\",\"device_type\":\"14\"," + "\"search_year_month\":\"" + y + "-" + m + "-" + d + "\"}"));
                    var response = await httpClient.PostAsync(Global.iSolarCloud_host + "/" + request, content);
                    string Result = await response.Content.ReadAsStringAsync();
                    System.Diagnostics.Debug.WriteLine("Make_img_Route = " + Result);
                    return Result;
                }
            }
            catch
            {
                // null means the request or the read threw; callers must check for it before using
                // the body.
                return null;
            }            
        }

        private async void MonthPickerChanged(object sender, EventArgs e)
        {
            await Task.Delay(1);
            while(Is_Constructor == true){			
                await Task.Delay(22);
            }
            Refresh_Draw_Picker();
        }

        private async void TimeSelectPickerChanged(object sender, EventArgs e)
        {
            await Task.Delay(1);

            while (Is_Constructor == true)
            {
                await Task.Delay(22);
            }
            Refresh_Draw_Picker();
            if(TimeSelectPicker.SelectedIndex != 0)
            {
                // For month, year and 20Y the YearPicker shows only when the buttons are rotated
                // 90, horizontalgrid is 1, or the device is a phone.
                if(Buttons.Rotation == 90 || Global.horizontalgrid == 1
                || Device.Idiom == TargetIdiom.Phone)
                    YearPicker.IsVisible = true;
                else
                    YearPicker.IsVisible = false;
            }
            else
            {
                YearPicker.IsVisible = false;
            }
            // Month view shows the year title, Year20Picker and MonthPicker. Year view shows only
            // the title and Year20Picker. Daily and 20Y views hide all three.
            if(TimeSelectPicker.SelectedIndex == 1)
            {
                eyeartitle_year.IsVisible = true;
                Year20Picker.IsVisible = true;
                MonthPicker.IsVisible = true;
            }
            else
            {
                eyeartitle_year.IsVisible = false;
                Year20Picker.IsVisible = false;
                MonthPicker.IsVisible = false;
            }
            if(TimeSelectPicker.SelectedIndex == 2)
            {
                eyeartitle_year.IsVisible = true;
                Year20Picker.IsVisible = true;
            }
        }

        private async void DayPickerChanged(object sender, EventArgs e)
        {
            await Task.Delay(1);
            while(Is_Constructor == true){			
                await Task.Delay(22);
            }
            // The day picker waits another 200 ms before redrawing.
            await Task.Delay(200);
            
            Refresh_Draw_Picker();
        }

        private void YearPickerChanged(object sender, EventArgs e)
        {
            
            // Only indices 0 and 1 (1998 and 1999) rebuild the month list, which moves the
            // selection back to month 1. Other years keep the current month.
            if(YearPicker.SelectedIndex == 0)
            {
                MonthPicker.Items.Clear();
                //---------------------------
                for (var i = 0; i < 12; i++)
                {
                    MonthPicker.Items.Add((i+1).ToString());
                }
                MonthPicker.SelectedIndex = 0;
            }
            else if (YearPicker.SelectedIndex == 1)
            {
                MonthPicker.Items.Clear();
                //---------------------------
                for (var i = 0; i < 12; i++)
                {
                    MonthPicker.Items.Add((i+1).ToString());
                }
                MonthPicker.SelectedIndex = 0;
            }
        }

        void ItemClicked(object sender, EventArgs args)
        {
        }

        private async Task<Energy_Info> PostRequest_Energy_Info(string request, string y, string m, string d)
        {
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Add("Authorization", Global.token_type + " " + Global.access_token);
                httpClient.Timeout = new TimeSpan(0, 0, 10);
                MultipartFormDataContent content = new MultipartFormDataContent();
                // The date_time text uses the same y-m-d form, and the part is named "jsonText".
                content.Add(new StringContentWithoutCharset("{\"device_id\":\"" + Global.device_id + "\","
              
               +"\"date_time\":\"" + y + "-" + m + "-" + d + "\"" + "}"), "jsonText");
                var response = await httpClient.PostAsync(Global.iSolarCloud_host + "/" + request, content);
                string result = await response.Content.ReadAsStringAsync();
                System.Diagnostics.Debug.WriteLine("Energy_Info result = " + result);
                // No catch here, so a timeout or a bad body throws to the caller.
                Energy_Info DeserializedE = JsonConvert.DeserializeObject<Energy_Info>(result);
                return DeserializedE;
            }
        }

        public void Btn_ContactUS(object sender, EventArgs e)
        {
        }

        public void Btn_TermsofService(object sender, EventArgs e)
        {
        }

        private async void TapQ_symbol(object sender, EventArgs args)
        {
            await PopupNavigation.PushAsync(new Frist_Page());
        }
	}
}
