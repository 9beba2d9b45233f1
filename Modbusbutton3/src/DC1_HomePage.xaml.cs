/*
 * Sets up the home page's text, date pickers and width, and reads one connection value from the
 * inverter over Modbus. The constructor picks a language from Global.LanguageSet and copies that
 * language's label array and its lang.*_DisplayAlert array into Lang_Output and Lang_Display.
 * Change_Language then writes Lang_Output into the labels, and the pickers are filled with fixed
 * year, month and day lists. Get_Connection_Type reads one register and returns 255 on any
 * failure. OnDisappearing drops the "HomeRefresh" and "HomeDraw" subscriptions and clears the
 * matching Global flags, so they can be set up again later.
 */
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
        /// <summary>
        /// Entries 8 to 13 and 16 to 21 are still English text.
        /// </summary>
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
		
		/// <summary>
		/// Holds the chosen language's labels. It is null until the constructor's switch fills it,
		/// and Change_Language and the time picker read it by position.
		/// </summary>
		String[] Lang_Output;
        /// <summary>
        /// Holds the alert texts copied from the lang class for the chosen language, with the same
        /// positions in every language.
        /// </summary>
        String[] Lang_Display;

        /// <summary>
        /// Backing field for IsBusyL. Assigning it directly changes the value without raising the
        /// property change, so bindings are not refreshed.
        /// </summary>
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
        bool Grid_Error_Lock_Is_Appearing = false;
        File_Info file_status = new File_Info();
        byte Connection_Type = 0;
        decimal run_times = 0;

        private void Test_Day_Draw_Data()
        {
        }

		public bool IsBusyL
		{
			get { return _isBusy; }
			// The change is raised under "IsBusyL", the property name that bindings watch.
			set { _isBusy = value; OnPropertyChanged("IsBusyL"); }

		}
		/// <summary>
		/// Every lookup here indexes Lang_Output, so this must run after the constructor's switch
		/// has filled it. Called earlier, it throws a NullReferenceException.
		/// </summary>
		public void Change_Language()
		{
            production.Text         = Lang_Output[0];
            energytoday.Text        = Lang_Output[1];
            energytotal.Text        = Lang_Output[3];
            ContactUS.Text          = Lang_Output[12];
            TermsofService.Text     = Lang_Output[13];
            Title                   = Lang_Output[7];
            powertotal.Text         = Lang_Output[16];
            inv_output.Text         = Lang_Output[17];
            consumption_label.Text  = Lang_Output[18];
            sell.Text               = Lang_Output[19];
            buy.Text                = Lang_Output[20];
            eyeartitle_year.Text    = Lang_Output[10];
            Lb_Time.Text            = Lang_Output[22];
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
        /// <summary>
        /// All setup runs inside one try with an empty catch. A failure part way through leaves the
        /// page partly set up and raises no error.
        /// </summary>
        public DC1_HomePage ()
		{
            try
            {
                // Must run first, because the label and picker fields used below are created here.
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
                // Runs after the switch because it reads the Lang_Output filled there.
                Change_Language();
                //---------------------------
                TimeSelectPicker.ItemsSource = new string[] { Lang_Output[8], Lang_Output[9], Lang_Output[10], Lang_Output[11] };
                TimeSelectPicker.SelectedIndex = 0;
                // Items are cleared before each fill, so the lists do not grow if this code runs
                // again.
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
                // Index 0 is month "1".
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
                    // Uses the same 21-year range as YearPicker, with index 0 also meaning 1998.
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
                    // Screens of 500 or less keep App.ScreenWidth unchanged. A width of 360 stays
                    // 360, while 768 becomes 500.
                    this.ScreenWidth = App.ScreenWidth;
                }

                // Shared flag, reset each time this page is constructed.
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
                // Uses a new Modbus instance for each call, not the page's connect field. An
                // exception from the read or from the indexing below both lead to the 255 return.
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
        

		protected override void OnDisappearing()
		{		
			try{
                // Both subscriptions are dropped and their flags are cleared together, so
                // Global.Is_Subscribe_Home and Is_Subscribe_Home_Draw track whether this page holds them.
                MessagingCenter.Unsubscribe<DC1_MainPage, string>(this,"HomeRefresh");
                MessagingCenter.Unsubscribe<DC1_MainPage, string>(this,"HomeDraw");
                Global.Is_Subscribe_Home = false;
                Global.Is_Subscribe_Home_Draw = false;
				// The base call comes last, so if either Unsubscribe throws, the catch skips the
				// base call and both flags.
				base.OnDisappearing();
			}catch
			{
                
			}
		}
		private void TapHomePage(object sender, System.EventArgs args)
        {
        }
       

        private void Btn_Download_Clicked(object sender, EventArgs e)
        {
        }



        void ItemClicked(object sender, EventArgs args)
        {
        }


        public void Btn_ContactUS(object sender, EventArgs e)
        {
        }

        /// <summary>The footer's "Term of Service": the data collector's cloud terms.</summary>
        public async void Btn_TermsofService(object sender, EventArgs e)
        {
            // A new declaration page is pushed on each tap, so repeated taps stack separate
            // copies. Because the handler is async void, an exception from the push is not
            // returned to the caller.
            await Navigation.PushAsync(new DC1_DeclarationPage2());
        }

	}
}
