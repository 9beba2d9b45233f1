/*
 * Xamarin.Forms home page for a data collector with no meter attached. The constructor picks a
 * label set from Global.LanguageSet, writes those labels onto the page, and fills the date
 * pickers. It then wires the period and date pickers to the energy refresh and drawing routines.
 * OnDisappearing drops the page's MessagingCenter subscriptions from DC1_MainPage. Smaller helpers
 * read a connection-type byte over Modbus, blank the value labels and fill an hourly placeholder
 * series, and the hardware back key is swallowed.
 */
using Newtonsoft.Json;
using OxyPlot;
using OxyPlot.Series;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class DC1_Home_Without_Meter : ContentPage
	{
        #region Public & Private variable

        //No internet use
        Grid_Lock_Info no_res_Grid = new Grid_Lock_Info();
        Energy_Info no_res = new Energy_Info();
        TimeRange_Info No_TimeRange_Info = new TimeRange_Info();
        File_Info file_status = new File_Info();
        string URL = Global.DC1_IP;
        Meter_Info Meter_Info_no_result = new Meter_Info();
        private Grid_Lock_Info Grid_Lock_List;
        private Energy_Info E_data;
        private Meter_Info Meter_data;
        private int Temp_Total_Meter_Power;
        private int Meter_Power_Buffer;

        #region Language_Array

        /// <summary>
        /// The language arrays are read by position, so entry n must hold the same meaning in every
        /// language. Change_Language reads entries 0, 1, 3, 7, 10, 13 and 16, and the constructor
        /// reads 8 to 11 as the period picker labels.
        /// </summary>
        public string[] Lang_EN = new string[] { "ENERGY TODAY", "ENERGY TODAY:", "INVERTER STATUS:", "ENERGY TOTAL:", "NO CONNECTION", "Production[W]", "Hour", "Home", "Daily", "Month", "Year", "20Y", "Contact US", "Term of Service","Day","Production[Wh]", "TOTAL POWER :", "Production", "Consumption", "Feed-in", "Purchased", "Grid Error Lock: "};
        public string[] Lang_CH = new string[] { "今日電量","今日電量", "逆變器狀態:", "總發電量 :", "無連線", "發電量[瓦]","小時", "首頁", "Daily", "Month", "Year", "20Y", "Contact US", "Term of Service", "Day","發電量[瓦時]", "TOTAL POWER :", "Production", "Consumption", "Feed-in", "Purchased", "Grid Error Lock: " };
        public string[] Lang_DE = new string[] { "ENERGIE TODAY", "ENERGIE TODAY", "WECHSELRICHTERSTATUS:", "ENERGIE GESAMT:", "KEINE VERBINDUNG", "Produktion [W]","Stunde", "Startseite", "Täglich", "Monat", "Jahr", "20 Jahre", "Kontaktieren Sie uns", "Betriebsdauer","Tag", "Produktion[Wh]", "GESAMTLEISTUNG :", "Produktion", "Verbrauch", "Einspeisung", "Gekauft", "Sperre wegen Netzfehler: " };
        public string[] Lang_FR = new string[] { "ENERGIE PRODUITE DU JOUR", "ENERGIE PRODUITE DU JOUR", "ÉTAT DE L'ONDULEUR :", "ENERGIE PRODUITE TOTALE :", "AUCUNE CONNEXION", "Production [W]", "Heure", "Accueil", "Journalière", "Mensuelle", "Annuelle", "Sur 20 années", "Contactez-nous", "Conditions d'utilisation","Jour", "Production d'énergie [Wh]", "PUISSANCE TOTALE :", "Production", "Consommation", "Injection", "Achat", "Paramètres réseau vérouillés: " };
        public string[] Lang_JP = new string[] { "今日の発電量", "今日の発電量:", "パワコンのステータス:", "積算発電量:", "未接続", "現在の生産[W]", "時間", "ホーム", "毎日", "月", "年", "20年", "お問い合せ", "利用規約","日", "現在の生産[Wh]", "総電力 :", "発電", "消費", "売電", "買電", "グリッド ロック: " };
        /// <summary>
        /// Filled once in the constructor by FunctionTable.CopyString from one of the Lang_ arrays
        /// above; every later label lookup indexes into this copy.
        /// </summary>
        private string[] Lang_Output;

        /// <summary>
        /// The constructor fills Lang_Display from the arrays on lang, not from these fields; in
        /// this page these fields are only length-checked by Check_Language_Array.
        /// </summary>
        public string[] Lang_EN_DisplayAlert = new string[] { "First Disconnect Detected", "APP will stay offline mode if your mobile phone does not connect to inverter.Please connect your mobile phone to inverter.", "OK", "Blocked", "Loading/Updating", "Scanning", "Please conenct your mobile device to Data Collector" };
        public string[] Lang_CH_DisplayAlert = new string[] { "偵測到第一次斷線", "當無法連接到逆變器，APP將保持在離線狀態", "OK", "阻擋", "讀取/更新中", "掃描中", "Please conenct your mobile device to Data Collector" };
        public string[] Lang_DE_DisplayAlert = new string[] { "WLAN (Wi-Fi)-Verbindung zum Wechselrichter verloren.", "Wenn Ihr Mobilgerät nicht über WLAN (Wi-Fi) mit einem Wechselrichter verbunden ist, verbleibt die App im OFFLINE-Modus.", "OK", "Gesperrt", "Lädt/Aktualisiert ...", "Sucht …", "Bitte verbinden Sie Ihr Mobilgerät über WLAN (Wi-Fi) mit dem Datenkollektor." };
        public string[] Lang_FR_DisplayAlert = new string[] { "Détection d'une perte de connexion Wi-Fi avec l'onduleur.", "En cas d'absence de connexion Wi-Fi avec l'onduleur, l'application restera en mode HORS CONNEXION.", "OK", "Vérouillé", "Chargement/Mise à jour ...", "Recherche ...", "Veuillez connecter votre appareil mobile au collecteur de données via Wi-Fi" };
        public string[] Lang_JP_DisplayAlert = new string[] { "パワコンへのWi-Fi接続が切断されました", "パワコンとのWi-Fi接続がない場合、アプリはオフラインモードになります", "OK", "ブロック", "ロード/更新", "スキャン", "モバイル機器をデータコレクタに接続してください。" };

        private string[] Lang_Display;

        #endregion Language_Array

        int year = 2017, month = 1, date = 1;     // Refresh all if month & date not as now

        //Modbus Connect function
        Modbus connect = new Modbus() as Modbus;

        //Picker Setting
        public bool _isBusy = false;
        /// <summary>
        /// Capped at 500 by the constructor: an App.ScreenWidth of 720 stores 500, while 360 is
        /// kept as 360.
        /// </summary>
        private int ScreenWidth;

        private int thisyear = 1;
        private int thismonth = 1;
        private int today = 1;

        private int lastyear = 1;
        private int lastmonth = 1;
        private int lastday = 1;

        private DateTime NowDate = DateTime.Now;
        private DateTime startMonth = DateTime.Now;
        private DateTime endMonth = DateTime.Now;

        private Double readdata = 0;

        //Xaxis Max y axis
        private double MaxEDay = 10.0;
        private double MaxEMonth = 10.0;
        private double MaxEYear = 10.0;

        //Error Lock
        bool Is_Constructor = false;
        bool Is_OnAppearing = false;
        bool Grid_Error_Lock_Is_Appearing = false;
        /// <summary>
        /// Holds a byte of the kind Get_Connection_Type returns, where 255 means the read threw.
        /// </summary>
        byte Connection_Type = 0;
        decimal run_times = 0;

        //Live values read by menu_refreshtime
        Modbus con = new Modbus();
        double DC1_Total_Energy, DC1_Total_Power, totalproduction, DC1_Today_Energy;
        int raw_Total_Production, metertotalpower_tempu, metertotalpower_tempw, metertotalpower_tempv, totalmeterpower;
        Energy_Info No_energy_Paramter = new Energy_Info();
        #endregion                        //Variable

        #region  Date draw picker

        private void Test_Day_Draw_Data()
        {
        }


        #endregion

        #region IsBusy Setting
        /// <summary>
        /// Bindable wrapper over _isBusy; the setter raises PropertyChanged for "IsBusyL" on every
        /// assignment, even when the value does not change.
        /// </summary>
        public bool IsBusyL
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusyL");
            }
        }
        #endregion isBusy Setting

        #region Language Check Definition
        void Check_Language_Array()
        {
            System.Diagnostics.Debug.WriteLine("==============================Checking Language_Array==============================");
            // The chained inequalities raise the alert if any length differs among the EN, DE, FR
            // and JP label arrays, or among their alert counterparts.
            if (Lang_EN.Length != Lang_DE.Length || Lang_DE.Length != Lang_FR.Length || Lang_FR.Length != Lang_JP.Length || Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length || Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length || Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length)
            {
                DisplayAlert("", "Language loading complete", "a");
            }
        }

        public void Change_Language()
        {
            // Requires Lang_Output to be set first and to hold at least 17 entries. For example,
            // LanguageSet 2 selects Lang_DE, so Title becomes "Startseite" and powertotal reads
            // "GESAMTLEISTUNG :".
            production.Text = Lang_Output[0];
            energytoday.Text = Lang_Output[1];
            energytotal.Text = Lang_Output[3];
            Title = Lang_Output[7];
            powertotal.Text = Lang_Output[16];
            eyeartitle_year.Text = Lang_Output[10];
            TermsofService.Text = Lang_Output[13];
        }

        #endregion

        #region Page Startup Definition

        public DC1_Home_Without_Meter()
        {
            try
            {
                InitializeComponent();
                Is_Constructor = true;
                Global.nowpage = 0;

                // Values 0 to 4 pick EN, CH, DE, FR or JP; any other value falls back to English.
                // Each case fills both the page labels and the alert texts.
                switch (Global.LanguageSet)
                {
                    case 0:
                        {
                            FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                            FunctionTable.CopyString(lang.Lang_EN_DisplayAlert, ref Lang_Display);
                        }
                        break;
                    case 1:
                        {
                            FunctionTable.CopyString(Lang_CH, ref Lang_Output);
                            FunctionTable.CopyString(lang.Lang_CH_DisplayAlert, ref Lang_Display);
                        }
                        break;
                    case 2:
                        {
                            FunctionTable.CopyString(Lang_DE, ref Lang_Output);
                            FunctionTable.CopyString(lang.Lang_DE_DisplayAlert, ref Lang_Display);
                        }
                        break;
                    case 3:
                        {
                            FunctionTable.CopyString(Lang_FR, ref Lang_Output);
                            FunctionTable.CopyString(lang.Lang_FR_DisplayAlert, ref Lang_Display);
                        }
                        break;
                    case 4:
                        {
                            FunctionTable.CopyString(Lang_JP, ref Lang_Output);
                            FunctionTable.CopyString(lang.Lang_JP_DisplayAlert, ref Lang_Display);
                        }
                        break;
                    default:
                        {
                            FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                            FunctionTable.CopyString(lang.Lang_EN_DisplayAlert, ref Lang_Display);
                        }
                        break;
                }

                Change_Language();//Language Change
                // Entries 8 to 11 give the four period choices in the current language, and their
                // order here fixes indices 0 to 3 for the width settings below.
                TimePicker.ItemsSource = new[] { Lang_Output[8], Lang_Output[9], Lang_Output[10], Lang_Output[11] };
                TimePicker.Orientation = StackOrientation.Horizontal;
                TimePicker.Spacing = 0;

                TimePicker.Items[0].WidthRequest = 90;
                TimePicker.Items[1].WidthRequest = 95;
                TimePicker.Items[2].WidthRequest = 80;
                TimePicker.Items[3].WidthRequest = 80;

                // Checked before the handler is attached, so this initial selection does not run
                // RefreshEnergy.
                TimePicker.Items[0].Checked = true;
                // RefreshEnergy runs only for changes made by the user after this point.
                TimePicker.CheckedChanged += (sender, index) => RefreshEnergy();
                // These handlers are attached before the pickers are filled. Setting SelectedIndex
                // to 0 after Items.Clear below changes the index, so Test_Energy_Data_Draw and
                // RefreshDayEnergy may run here while Is_Constructor is still true.
                DayPicker.SelectedIndexChanged += (sender, args) => Test_Energy_Data_Draw();
                Year20Picker.SelectedIndexChanged += (sender, args) => RefreshDayEnergy();

                YearPicker.Items.Clear();
                // Fills 21 fixed years, 1998 through 2018 inclusive, with index 0 meaning 1998.
                for (int i = 1998; i <= 2018; i++)
                {
                    YearPicker.Items.Add(i.ToString());
                }
                YearPicker.SelectedIndex = 0;
                MonthPicker.Items.Clear();
                for (int i = 1; i <= 12; i++)
                {
                    MonthPicker.Items.Add(i.ToString());
                }
                MonthPicker.SelectedIndex = 0;

                DayPicker.Items.Clear();
                // Always lists days 1 to 31, whichever month is chosen.
                for (int i = 1; i < 32; i++)
                {
                    DayPicker.Items.Add(i.ToString());
                }
                DayPicker.SelectedIndex = 0;

                Year20Picker.Items.Clear();
                for (int i = 1998; i <= 2018; i++)
                {
                    Year20Picker.Items.Add(i.ToString());
                }
                Year20Picker.SelectedIndex = 0;
                if (App.ScreenWidth >500)
                {
                    ScreenWidth = 500;
                }
                else
                {
                    ScreenWidth = App.ScreenWidth;
                }
                // Cleared on every construction of this page, together with Is_Constructor at the
                // end.
                Global.first_read_20Y = false;
                Is_Constructor = false;
            }
            catch
            {
            }
        }

        //Check If inverter is connecting to internet or not

        protected byte Get_Connection_Type()
        {
            // Any exception in the setup above is caught and discarded, so the page can still open
            // with only part of this setup done.
            try
            {
                Modbus b = new Modbus();
                // Reads from a new Modbus instance so the page's connect and con objects are left
                // untouched.
                b.RecieveAndCheckd(1, 3, 101, 1);
                // The byte at offset 10 of the reply buffer is returned as the connection type.
                return b.recievedata[10];
            }
            catch
            {
                // Covers both a failed read and a reply buffer too short to have offset 10.
                return 255;
            }
        }
        #endregion

        #region For Grid_Lock Using
        protected void Mask_All_Message_During_RetroFit()
        {
            // Puts "---" in place of the total-energy and production values so no stale reading
            // stays visible.
            energytotalvalue.Text = "---";
            productvalue.Text = "---";
        }

        #endregion




        #region Closing
        protected override void OnDisappearing()
        {
            try
            {
                // Removes both "HomeRefresh" and "HomeDraw" subscriptions to messages from
                // DC1_MainPage, so a hidden page no longer reacts to refresh or draw requests.
                MessagingCenter.Unsubscribe<DC1_MainPage, string>(this, "HomeRefresh");
                MessagingCenter.Unsubscribe<DC1_MainPage, string>(this, "HomeDraw");
                // Reset to match the removed subscriptions.
                Global.Is_Subscribe_Home = false;
                Global.Is_Subscribe_Home_Draw = false;
                base.OnDisappearing();
            }
            catch
            {
            }
        }
        #endregion

        #region Time Picker Definition
        void TapHomePage(object sender, EventArgs args)
        {
        }


        #region Month Picker


        void YearPickerChanged(object sender, EventArgs e)
        {
            // Only indices 0 and 1 (1998 and 1999) rebuild the month list as 1 to 12 and reselect
            // January; any other year leaves MonthPicker as it is.
            if (YearPicker.SelectedIndex == 0)
            {
                MonthPicker.Items.Clear();
                for (int i = 0; i < 12; i++)
                {
                    MonthPicker.Items.Add((i + 1).ToString());
                }
                MonthPicker.SelectedIndex = 0;
            }
            else if (YearPicker.SelectedIndex == 1)
            {
                MonthPicker.Items.Clear();
                for (int i = 0; i < 12; i++)
                {
                    MonthPicker.Items.Add((i + 1).ToString());
                }
                MonthPicker.SelectedIndex = 0;
            }
        }
        #endregion
        #endregion





        #region No Connection Read Fake Value
        private void Fake_Daily_Energy()
        {
            // Writes 0 to 23 into the 24 hourly slots, so hour h shows a value of h. This needs
            // E_data to be non-null and its energy array to hold at least 24 entries.
            for (byte i = 0; i < 24; i++)
                E_data.energy[i] = i;
        }
        #endregion

        #region Apken Button Event Detection
        protected override bool OnBackButtonPressed()//Disable Back Key on Phone device--In transparent page
        {
            // Returning true tells Xamarin.Forms the press was handled, so the phone's back key
            // does not pop this page.
            return true;
        }
        #endregion Apken Button Event Detection
    }
}
