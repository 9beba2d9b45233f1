/*
 * Xamarin.Forms page for a data collector's inverter production view. The constructor picks the
 * label and alert tables for Global.LanguageSet and writes the labels onto the XAML controls. It
 * then fills the inverter id, time-range, year, month, day and 20-year pickers and caps the
 * working screen width. Language tables must be filled before Change_Language or the time-range
 * picker read them. After that, each appearance runs loadpage, and the picker handlers pass the
 * work on to other methods. Leaving the page drops the ProductionRefresh subscription, and the
 * hardware back button is swallowed.
 */
namespace Modbusbutton3
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using Newtonsoft.Json;
    using OxyPlot;
    using OxyPlot.Annotations;
    using OxyPlot.Axes;
    using OxyPlot.Series;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using XLabs.Forms.Controls;
    using System.Runtime.InteropServices;

    /// <summary>
    /// DC1 production.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC1_ProductionPage : ContentPage
    {
        private RS485_Info rs485_data;
        private WiFi_Info wifi_data;

        private RS485_Info RS485_Info_no_result = new RS485_Info();
        private WiFi_Info WiFi_Info_no_result = new WiFi_Info();

        private List<int> connectornot = new List<int>();
        Energy_Info E_data;

        /// <summary>
        /// Sequential layout with Pack = 1 and Size = 76 fixes the marshalled size of this struct
        /// at 76 bytes; its single field is an array reference, so the ushort values sit in a
        /// separate array object.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 76)]
        public struct Energy_Info_Month_Version
        {
            public ushort[] Energy;
        }

        private Energy_Info no_res = new Energy_Info();

        /// <summary>
        /// Each Lang_* label table holds 17 entries whose positions must match across languages:
        /// Change_Language reads indices 0–5, 8, 10, 12 and 16, and the time-range picker takes 6–9
        /// (Day, Month, Year, 20 years). Adding or reordering an entry in one language and not the
        /// others shifts every later label.
        /// </summary>
        public string[] Lang_EN = { "Inverter ID:", "TODAY ENERGY", "TODAY ENERGY:", "INVERTER STATUS:", "NO CONNECTION", "TOTAL ENERGY:",
                                            "Day","Month","Year", "20 years","Contact US", "Term of Service", "Production", "Production[W]","Hour","Day","Time:"};
        public string[] Lang_CH = { "Inverter ID:","今日電量", "今日電量:", "逆變器狀態:", "無連線", "總發電量:", "Day", "Month", "Year", "20 years",
                                            "Contact US","Term of Service","Production", "發電量[瓦]", "小時", "Day", "時間:" };
        public string[] Lang_DE = { "Wechselrichter-ID:", "ENERGIE HEUTE", "ENERGIE HEUTE:", "STATUS WECHSELRICHTER:", "KEINE VERBINDUNG", "ENERGIE GESAMT:", "Tag","Monat", "Jahr", "20 Jahre",
                                            "Kontaktieren Sie uns", "Allgemeine Geschäftsbedingungen", "Produktion", "Produktion [W]","Stunde","Tag","Zeit:"};
        public string[] Lang_FR = { "ID de l'onduleur:", "ENERGIE PRODUITE DU JOUR", "ENERGIE PRODUITE DU JOUR:", "ETAT DE L'ONDULEUR:", "PAS DE CONNEXION", "ENERGIE GLOBALE PRODUITE:", "Journalière", "Mensuelle", "Annuelle", "sur 20 années",
                                            "Contactez-nous", "Conditions générales", "Production", "Production [W]", "Heure", "Jour","Heure:"};
        public string[] Lang_JP = { "機器ID:","今日の発電量", "今日の発電量:", "パワコンのステータス:", "未接続", "積算発電量:", "毎日","月", "年", "20年",
                                            "お問い合せ", "利用規約","現在の生産","現在の生産[W]","時間","日","時間:"};

        private string[] Lang_Output;
        private string[] Lang_Display;

        /// <summary>
        /// Alert tables hold 21 entries each, index-aligned across the five languages; enum
        /// ch_DC1_Production_page names positions 8 and 9, so those two slots must keep their place
        /// in every table.
        /// </summary>
        public string[] Lang_EN_DisplayAlert = {"First Disconnect Detected","When your mobile device is not connected to the inverter via Wi-Fi, the APP will remain in OFFLINE mode.","OK","Blocked","Loading/Updating","Scanning",
            "Please connect your mobile device to the Internet. If your mobile device is already connected to the Internet, check the signal quality or select another Internet access point.",
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection. When the Wi-Fi LED on the data collector turns green, the Wi-Fi connection is available.",
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.","No inverter IDs are stored in the data collector.",
            "Please select the Date(YYYY/MM/DD)","Please select the Date(YYYY/MM)","Please select the year(YYYY)","Downloading File...",
            "Please check the connectivity between APP and data collector","File downloaded successfully","USB Log File build failed","USB download failed","SQL reading error",
            "No USB device found","Unexpected error"
        };
        public string[] Lang_CH_DisplayAlert = { "偵測到第一次斷線", "當無法連接到逆變器，APP將保持在離線狀態","OK","阻擋","讀取/更新中","掃描中","這台DC1尚未和任何逆變器連線，請前往連線頁面進行設定",
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection. When the Wi-Fi LED on the data collector turns green, the Wi-Fi connection is available.",
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.","No inverter IDs are stored in the data collector.",
            "Please select the Date(YYYY/MM/DD)","Please select the Date(YYYY/MM)","Please select the year(YYYY)","Downloading File...",
            "Please check the connectivity between APP and data collector","File downloaded successfully","USB Log File build failed","USB download failed","SQL reading error",
            "No USB device found","Unexpected error"
        };
        public string[] Lang_DE_DisplayAlert = {"Wi-Fi-Verbindung zum Wechselrichter verloren.","Wenn Ihr Mobilgerät nicht über WLAN (Wi-Fi) mit einem Wechselrichter verbunden ist, verbleibt die App im OFFLINE-Modus.","OK","Blockiert","Lädt/Aktualisiert ...","Scannt ...",
            "Dieser Datenkollektor ist noch mit keinem Wechselrichter verbunden, Wechseln Sie zur Verbindungsseite, um den Datenkollektor mit einem Wechselrichter zu verbinden.",
            "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Datenkollektor weiter. Wenn die Wi-Fi-LED am Datenkollektor grün leuchtet, ist die WLAN (Wi-Fi)-Verbindung hergestellt.",
            "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Datenkollektor weiter.","Im Datenkollektor sind keine Wechselrichter-IDs gespeichert.",
            "Bitte wählen Sie das Datum (JJJJ/MM/TT).","Bitte wählen Sie das Datum (JJJJ/MM).","Bitte wählen Sie das Jahr (JJJJ).","Datei wird heruntergeladen ...",
            "Bitte überprüfen Sie die Verbindung zwischen APP und Datensammler.","Datei erfolgreich heruntergeladen ","Erstellung der USB-Protokolldatei fehlgeschlagen","USB-Download fehlgeschlagen","SQL-Lesefehler",
            "Kein USB-Gerät gefunden","Unerwarteter Fehler"
        };
        public string[] Lang_FR_DisplayAlert = {"Détection d'une perte de connexion Wi-Fi avec l'onduleur.","En cas d'absence de connexion Wi-Fi avec l'onduleur, l'application restera en mode HORS CONNEXION.","OK","Bloqué","Chargement/Mise à jour ...","Recherche ...",
            "Ce collecteur de données n'est encore connecté à aucun onduleur ! Veuillez vous rendre sur la page de connexion pour connecter le collecteur de données à un onduleur.",
            "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion du collecteur de données. au travers du Wi-Fi. Lorsque le voyant Wi-Fi du collecteur de données devient vert, la connexion Wi-Fi est disponible.",
            "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion du collecteur de données.","Aucun identifiant d'onduleur (ID) n'est stocké dans le collecteur de données.",
            "Veuillez sélectionner la date (AAAA/MM/JJ).","Veuillez sélectionner la date (AAAA/MM).","Veuillez sélectionner l'anné (AAAA).","Téléchargement du fichier...",
            "Veuillez vérifier la connexion entre APP et le collecteur de données.","Fichier téléchargé avec succès ","Échec de la construction du fichier de Log liées aux activités USB","Le téléchargement USB a échoué","Erreur de lecture SQL",
            "Aucun périphérique USB trouvé","Erreur inattendue"
        };
        public string[] Lang_JP_DisplayAlert = { "First Disconnect Detected", "When your mobile device is not connected to the inverter via Wi-Fi, the APP will remain in OFFLINE mode.", "OK", "Blocked", "Loading/Updating", "Scanning",
            "Please connect your mobile device to the Internet. If your mobile device is already connected to the Internet, check the signal quality or select another Internet access point.",
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection. When the Wi-Fi LED on the data collector turns green, the Wi-Fi connection is available.",
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.","No inverter IDs are stored in the data collector.",
            "Please select the Date(YYYY/MM/DD)","Please select the Date(YYYY/MM)","Please select the year(YYYY)","Downloading File...",
            "Please check the connectivity between APP and data collector","File downloaded successfully","USB Log File build failed","USB download failed","SQL reading error",
            "No USB device found","Unexpected error"
        };

        /// <summary>
        /// _isBusy is public, so code that assigns it directly skips the change notification;
        /// bindings only refresh when IsBusyL is set.
        /// </summary>
        public bool _isBusy;
        public bool IsBusyL
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                // The string must match the property name exactly, or views bound to IsBusyL will
                // not update.
                OnPropertyChanged("IsBusyL");
            }
        }
        /// <summary>
        /// Set once in the constructor to App.ScreenWidth, capped at 500.
        /// </summary>
        private int ScreenWidth;



        private int year = 2017, month = 1, date = 1;
        private int thisyear = 2018, thismonth = 1, today = 1;
        private int lastyear = 2017, lastmonth = 1, lastday = 1;
        private DateTime NowDate;
        private DateTime startMonth;
        private DateTime endMonth;
        /// <summary>
        /// Page-wide Modbus instance; Get_Connection_Type declares its own local connect, so its
        /// read never touches this field's receive buffer.
        /// </summary>
        private Modbus connect = new Modbus();
        private double readdata;

        private byte Connection_Type;
        private decimal run_times = 0;

        /// <summary>
        /// All three start at 10 and keep that value until other code assigns them.
        /// </summary>
        private double MaxEDay = 10;
        private double MaxEMonth = 10;
        private double MaxEYear = 10;
        
        private List<int> id_list = new List<int>();
        File_Info file_status = new File_Info();
        /// <summary>
        /// Defaults to 1, but the constructor overwrites it from id_Picker through a byte
        /// conversion, so from there it only ever receives 0–255.
        /// </summary>
        private ushort id = 1;

        private void Test_Day_Draw_Data()
        {
        }

        public DC1_ProductionPage()
        {
            // Every step sits in one try with an empty catch: an exception at any point silently
            // leaves the remaining steps undone, for example pickers unfilled and ScreenWidth left
            // at 0, with no alert shown.
            try
            {
                // Must run first, since every later step touches XAML-named controls, which are
                // null before it.
                InitializeComponent();
                Global.nowpage = 1;

                // Values 0–4 choose English, Chinese, German, French and Japanese tables; any
                // other value falls to English.
                int language = Global.LanguageSet;

                switch (language)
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

                // Runs only after the switch has filled Lang_Output; called earlier it would index
                // a null array.
                Change_Language();

                id_list = new List<int>();
                // Convert.ToByte of a null SelectedItem yields 0, so with nothing selected id
                // becomes 0 and 0 goes into id_list; a value above 255 throws OverflowException,
                // which the catch swallows, leaving all pickers below unfilled.
                id = Convert.ToByte(id_Picker.SelectedItem);
                id_list.Add(id);

                // Initial date Picker
                TimeSelectPicker.ItemsSource = new string[] { Lang_Output[6], Lang_Output[7], Lang_Output[8], Lang_Output[9] };

                // Index 0 is the Lang_Output[6] entry, the Day range.
                TimeSelectPicker.SelectedIndex = 0;

                YearPicker.Items.Clear();
                // This gives one entry per year, 1998 through the current year. Index 0 is 1998.
                for (int i = 1998; i <= DateTime.Now.Year; i++)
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
                // Always 31 days, whatever month is chosen.
                for (int i = 1; i < 32; i++)
                {
                    DayPicker.Items.Add(i.ToString());
                }
                DayPicker.SelectedIndex = 0;

                Year20Picker.Items.Clear();
                // This gives 23 entries, 1998 through 2020.
                for (int i = 1998; i <= 2020; i++)
                {
                    Year20Picker.Items.Add(i.ToString());
                }
                // Index 0 selects 1998.
                Year20Picker.SelectedIndex = 0;

                // A reported width of 720 becomes 500, while 400 stays 400.
                if (App.ScreenWidth > 500)
                {
                    ScreenWidth = 500;
                }
                else
                {
                    ScreenWidth = App.ScreenWidth;
                }


                // Global is shared static state, so this reset on every construction is seen by
                // all code that reads the flag.
                Global.first_read_20Y = false;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Reads through a fresh local Modbus that hides the page's connect field and returns byte
        /// 10 of its receive buffer; any exception from the read or from that indexing returns 255
        /// instead, so callers must treat 255 as no answer.
        /// </summary>
        protected byte Get_Connection_Type()
        {
            try
            {
                Modbus connect = new Modbus();
                connect.RecieveAndCheckd(1, 3, 101, 1);
                return connect.recievedata[10];
            }
            catch
            {
                return 255;
            }
        }

        private void Check_Language_Array()
        {
            try
            {
                // Compares the EN, DE, FR and JP label tables of this page and the EN, DE, FR and
                // JP alert tables held by lang, not this page's own alert fields; the CH tables
                // take no part in the check.
                if (Lang_EN.Length != Lang_DE.Length || Lang_DE.Length != Lang_FR.Length || Lang_FR.Length != Lang_JP.Length ||
                    lang.Lang_EN_DisplayAlert.Length != lang.Lang_DE_DisplayAlert.Length || lang.Lang_DE_DisplayAlert.Length != lang.Lang_FR_DisplayAlert.Length ||
                    lang.Lang_FR_DisplayAlert.Length != lang.Lang_JP_DisplayAlert.Length)
                {
                    // DisplayAlert returns a Task that is not awaited, so the method returns while
                    // the alert is still open.
                    DisplayAlert("", "Language loading complete", "OK");
                }
            }
            catch
            {
                DisplayAlert("", "Language loading complete", "OK!");
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                // MessagingCenter only removes a subscription whose sender type (DC1_MainPage),
                // payload type (string) and message name all match the ones used when subscribing.
                MessagingCenter.Unsubscribe<DC1_MainPage, string>(this, "ProductionRefresh");
                // Because this sits after Unsubscribe inside the try, an exception there skips
                // base.OnDisappearing.
                base.OnDisappearing();
            }
            catch
            {

            }
        }

        private void TapHomePage(object sender, EventArgs args)
        {

        }

        private void YearPickerChanged(object sender, System.EventArgs e)
        {
            // Only the first two years, 1998 and 1999, rebuild MonthPicker with 1–12 and reset it
            // to month 1; any later year leaves the month list and its selection as they were.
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

        /// <summary>
        /// Needs Lang_Output already filled; the status value starts as the no-connection text at
        /// index 4, and the page title comes from index 12.
        /// </summary>
        public void Change_Language()
        {
            id_Label.Text = Lang_Output[0];
            production.Text = Lang_Output[1];
            energytoday.Text = Lang_Output[2];
            invstatus.Text = Lang_Output[3];
            invstatusvalue.Text = Lang_Output[4];
            energytotal.Text = Lang_Output[5];
            ContactUS.Text = Lang_Output[10];
            Title = Lang_Output[12];
            eyeartitle_year.Text = Lang_Output[8];
            Lb_Time.Text = Lang_Output[16];
        }

        TimeRange_Info No_TimeRange_Info = new TimeRange_Info();

        /// <summary>
        /// Returning true marks the hardware back press as handled, so the page is not popped.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        enum dev_case { DC1 = 1 }
        enum connection_case { RC10 = 10 }
        /// <summary>
        /// Italy = 5 has no case in the constructor's switch, so LanguageSet 5 gets the English
        /// tables.
        /// </summary>
        enum language { Italy = 5 }
        /// <summary>Positions in the Lang_*_DisplayAlert tables.</summary>
        enum ch_DC1_Production_page { nodevice = 8, noinverter = 9 }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The constructor runs once but OnAppearing runs on every visit, so loadpage runs each
            // time, after the base call.
            loadpage();
        }

        // The pickers' handlers: the chosen inverter, month, day and year redraw their charts.
        private void id_PickerChanged(object sender, EventArgs e)
        {
            // Passes null for both sender and arguments, so AsyncPageLink must not depend on them
            // when reached from here.
            AsyncPageLink(null, null);
        }

        private void MonthPickerChanged(object sender, EventArgs e)
        {
            Test_Month();
        }

        private void DayPickerChanged(object sender, EventArgs e)
        {
            Test_Day();
        }

        private void Year20PickerChanged(object sender, EventArgs e)
        {
            Year20Select_Change();
        }
    }
}
