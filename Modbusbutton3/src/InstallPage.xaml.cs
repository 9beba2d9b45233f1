/*
 * Sets up the inverter installation page, which is built from XAML and fills its labels, title and
 * button images in the language chosen in Global.LanguageSet. The constructor loads the selected
 * string tables into Lang_Output and Lang_Display through FunctionTable.CopyString, then calls
 * Change_Language so that the labels read from Lang_Output. It also records this page in Global
 * state and hides the reconnection, baud-rate and manual time-set controls. The remaining fields
 * hold country bit maps, inverter and device times, a Modbus instance and fixed exception objects
 * for later use on the page.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstallPage : ContentPage
    {

        /// <summary>
        /// Null until the constructor fills it, so Change_Language can only run after construction;
        /// it needs at least ten entries, in the index order of the Lang_EN table.
        /// </summary>
        private string[] Lang_Output;
        /// <summary>
        /// Alert texts in the chosen language, laid out in the same twelve-entry index order as
        /// Lang_EN_DisplayAlert.
        /// </summary>
        private string[] Lang_Display;

        private bool firstread = false;

        private ulong Rtc = 0;
        /// <summary>
        /// Field initializers run before the constructor body, so both times start as the moment
        /// the page object was created.
        /// </summary>
        private DateTime invertertime = DateTime.Now;
        private DateTime devicetime = DateTime.Now;
        private int all_country_index = 0;
        private BitArray country_bits;
        private bool Is_Supported_Logic_ID = false;
        private bool Is_M10A = false;
        /// <summary>
        /// Maps Lang_Output entries 0 to 9 onto the labels, with entry 9 used as the page title, so
        /// every table it reads must keep that order.
        /// </summary>
        public void Change_Language()
        {
            countrytitle.Text = Lang_Output[0];
            country.Text = Lang_Output[1];
            recon.Text = Lang_Output[2];
            Baudrate.Text = Lang_Output[3];
            ID.Text = Lang_Output[4];
            timesettitle.Text = Lang_Output[5];
            devtime.Text = Lang_Output[6];
            invtime.Text = Lang_Output[7];
            timeset2title.Text = Lang_Output[8];
            Title = Lang_Output[9];
        }

        public InstallPage()
        {
            InitializeComponent();
            // Marks page 10 as the current page and resets the home-click counter to 1 in shared
            // Global state.
            Global.nowpage = 10;
            Global.Toolbar_ToHome.Icon = "switch_cloud.png";
            Global.count_HomeClicked = 1;

            // output selected language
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
                    Title = "初始設定";
                    break;
                // Any LanguageSet value other than 0 to 4 falls back to English text.
                default:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    break;
            }

            Change_Language();
            // This switch has no default case, so for a LanguageSet value outside 0 to 4 the three
            // images keep the sources set in XAML.
            switch (Global.LanguageSet)
            {
                case 0:
                    countryset.Source = "set.png";
                    timesync.Source = "timesync.png";
                    timeset.Source = "set.png";
                    break;
                case 1:
                    countryset.Source = "set_ch.png";
                    timesync.Source = "timesync_ch.png";
                    timeset.Source = "set_ch.png";
                    break;
                case 2:
                    countryset.Source = "set_de.png";
                    timesync.Source = "timesync_de.png";
                    timeset.Source = "set_de.png";
                    break;
                case 3:
                    countryset.Source = "set_fr.png";
                    timesync.Source = "timesync_fr.png";
                    timeset.Source = "set_fr.png";
                    break;
                case 4:
                    countryset.Source = "set_jp.png";
                    timesync.Source = "timesync.png";
                    timeset.Source = "set_jp.png";
                    break;
            }
            if (Global.countrystate == 0)
            {
                recon.IsVisible = false;
                recontime.IsVisible = false;
                Baudrate.IsVisible = false;
                Baudratepicker.IsVisible = false;
            }
            // These run regardless of Global.countrystate, so the reconnection and baud-rate rows
            // start hidden. The manual time-set pickers, their labels and separators, and the set
            // and sync buttons also start hidden.
            recon.IsVisible = false;
            recontime.IsVisible = false;
            Baudrate.IsVisible = false;
            Baudratepicker.IsVisible = false;
            BoxView0.IsVisible = false;
            timeset2title.IsVisible = false;
            timeyearpicker.IsVisible = false;
            timelabel1.IsVisible = false;
            timemonthpicker.IsVisible = false;
            timelabel2.IsVisible = false;
            timedaypicker.IsVisible = false;
            timehourpicker.IsVisible = false;
            timelabel3.IsVisible = false;
            timeminutepicker.IsVisible = false;
            timelabel4.IsVisible = false;
            timesecondpicker.IsVisible = false;
            BoxView1.IsVisible = false;
            timeset.IsVisible = false;
            BoxView2.IsVisible = false;
            timesync.IsVisible = false;
        }

        // check language file length is valid (for developer usage)
        void Check_Language_Array()
        {
            try
            {
                // Compares lengths across the EN, DE, FR and JP tables and their alert tables. If
                // any pair differs, an alert is shown. A null array throws here, and the catch
                // shows the alert with "OK!" instead.
                if ((Lang_EN.Length != Lang_DE.Length) || (Lang_DE.Length != Lang_FR.Length) || (Lang_FR.Length != Lang_JP.Length)
                || (Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length) || (Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length)
                || (Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length))
                {
                    DisplayAlert("", "Language loading complete", "OK");
                }
            }
            catch
            {
                DisplayAlert("", "Language loading complete", "OK!");
            }
        }

        #region Language Array
        /// <summary>
        /// Each table has ten entries: section title, country, reconnection time, baud rate, ID,
        /// sync title, device time, inverter time, time-set title and page title, in that index
        /// order.
        /// </summary>
        public string[] Lang_EN = { "INITIAL SETTING", "Country:", "Reconnection Time (S) :", "Baud rate :", "Inverter ID :", "INVERTER TIME SYNC", "Device Time :", "Inverter Time :", "INVERTER TIME SET", "INITIAL SETTING" };
        public string[] Lang_CH = { "安裝設定", "國別:", "重新連線時間(秒):", "包率:", "逆變器ID:", "逆變器時間同步", "裝置時間 :", "逆變器時間 :", "逆變器時間設定", "初始安裝" };
        public string[] Lang_DE = { "Installationseinstellungen", "Land:", "Wiederverbindungszeit (Sekunden): ", "Baudrate:", "Wechselrichter-ID:", "SYNCHRONISIERUNG DER UHRZEIT AM WECHSELRICHTER ", "Datum und Uhrzeit dieses Mobilgeräts:", "Datum und Uhrzeit des Wechselrichters:", "Datum und Uhrzeit des Wechselrichters manuell einstellen", "Installationseinstellungen" };
        public string[] Lang_FR = { "PARAMETRES D'INSTALLATION", "Pays :", "Temps de reconnexion (secondes):", "Débit en bauds :", "ID de l'onduleur :", "SYNCHRONISATION DE L'HEURE AU NIVEAU DE L'ONDULEUR", "Date et heure de cet appareil mobile :", "Date et heure de l'onduleur :", "Réglage manuel de la date et de l'heure de l'onduleur", "PARAMETRES D'INSTALLATION" };
        public string[] Lang_JP = { "インストール設定", "国名:", "連系保護リレー復帰時間（秒） :", "ボーレート:", "機器ID :", "反転時間同期", "このモバイル機器の時間 :", "パワコンの時間 :", "パワコンの日時の手動設定", "INITIAL SETTING" };
        #endregion



        #region Display
        /// <summary>
        /// Each alert table has twelve entries. For example, index 2 is the error caption and index
        /// 11 the time-sync success message, and all languages must keep the same positions.
        /// </summary>
        public string[] Lang_EN_DisplayAlert = { "Success", "Install Setting Success", "Error", "Please Choose A Country", "URL Have Illegal Char", "Please Recheck URL", "Illegal URL Length", "Please Choose A Server", "OFFLINE", "Serial number do not match, direct to sign in page", "Need To Set Country First", "Time Sync Success" };
        public string[] Lang_CH_DisplayAlert = { "成功", "安裝設置成功", "錯誤", "請選擇國家", "網址有非法的字符", "請重新檢查網址", "非法網址長度", "請選擇一個服務器", "離線", "序列不匹配，直接跳到登錄頁面", "需要先設定國家", "時間同步成功" };
        public string[] Lang_DE_DisplayAlert = { "Erfolg", "Installationseinstellungen wurden geändert.", "Fehler", "Bitte eine Land auswählen!.", "Die URL enthält ungültige Zeichen.", "Bitte überprüfen Sie die URL.", "Ungültige Länge der URL", "Bitte wählen Sie einen Server aus.", "Keine Verbindung zum Wechselrichter.", "Die Seriennummer stimmt nicht überein. Öffne Anmeldeseite …", "Wählen Sie zuerst ein Land!", "Datum und Uhrzeit wurden eingestellt." };
        public string[] Lang_FR_DisplayAlert = { "Effectué", "Les paramètres d'installation ont été modifiés.", "Erreur", "Veuillez sélectionner un pays !", "L'URL contient des caractères non valides.", "Veuillez vérifier l'URL.", "Longueur de l'URL invalide", "Veuillez sélectionner un serveur.", "Pas de connexion à l'onduleur.", "Le numéro de série ne correspond pas. Redirection vers la page de login …", "Choisissez d'abord un pays !", "La date et l'heure ont été réglées." };
        public string[] Lang_JP_DisplayAlert = { "成功", "インストール設定を変更されました", "エラー", "国を選んでください。", "不正文字を含むURLです", "URLを確認してください。", "URLが長すぎます", "サーバーを選択してください。", "インバータ接続なし", "シリアル番号が一致しません。ログインページを読み込みます", "最初に国を選択してください。", "日付と時刻を設定してくださ" };
        #endregion

        /// <summary>
        /// One Modbus instance is created per page object and is shared by everything on the page
        /// that uses this field.
        /// </summary>
        Modbus connect = new Modbus();

        // check illegal and too long char
        Exception ex = new Exception("Illegal Char");
        /// <summary>
        /// These exception objects are created once with fixed messages, so every throw of the same
        /// field reuses the same instance.
        /// </summary>
        Exception ex2 = new Exception("Please Confirm Password");
        Exception ex3 = new Exception("Illegal Length");
        Exception ex4 = new Exception("No Choose Item");
        Exception ex5 = new Exception("Wrong SN");
        /// <summary>
        /// Holds midnight on 1970-01-01. Convert.ToDateTime parses it with the current culture and
        /// gives a DateTime whose Kind is Unspecified.
        /// </summary>
        DateTime RTCStartDate = Convert.ToDateTime("1970-01-01 00:00:00");

        /// <summary>
        /// 256 bytes give room for 2048 single-bit flags. Like the 256-entry mask array below, it
        /// starts as all zeros.
        /// </summary>
        private byte[] all_country_BitMap = new byte[256];
        private int[] Logic_Country_ID_valid_mask = new int[256];

    }
}
