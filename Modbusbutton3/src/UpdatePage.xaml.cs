/*
 * Localises and prepares a firmware-update page for a Modbus-connected inverter, and turns
 * firmware HEX text records into byte blocks ready for transfer. The constructor picks text tables
 * and images by Global.LanguageSet. It stops early when the global updating or scanning flag is
 * set. Otherwise it probes the device with one Modbus read and sets the Refresh menu text to match
 * the result. The picker handlers clear earlier results and decide when the load button may be
 * used. The HEX helpers build on each other: GetHexData and JudgeCheckSum handle single records,
 * FindPatternLine and GetStopPatLine find the info block, GetHexInfo reads its fields, and
 * GetThisLine slices the shared sortHex table into BurnStruct chunks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.IO;
using Xamarin.Forms.Xaml;


namespace Modbusbutton3
{
    public partial class UpdatePage : ContentPage
    {
        /// <summary>
        /// Sets up the page in a fixed order. It marks this page active in the shared globals,
        /// fills the text tables, applies them, and hides the update controls. Then it either shows
        /// a busy alert and stops, or probes the inverter over Modbus.
        /// </summary>
        public UpdatePage()
        {
            InitializeComponent();

            Global.nowpage = 7;

            ((MenuItem)Global.Toolbar_ToHome).Icon = "switch_cloud.png";

            Global.count_HomeClicked = 1;

            // Copies the language's page texts into Lang_Output and its alert texts into
            // Lang_Display. Only values 0 to 4 are handled. Change_Language below reads
            // Lang_Output, so this switch must run first.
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
            }


            // Must follow the switch above, because it indexes Lang_Output.
            Change_Language();

            // Picks the localised button images. It uses the same 0 to 4 mapping as the text
            // tables.
            switch (Global.LanguageSet)
            {
                case 0:
                    loadhex.Source = "LoadHex.png";
                    updateinv.Source = "updateinv.png";
                    break;
                case 1:
                    loadhex.Source = "LoadHex_ch.png";
                    updateinv.Source = "updateinv_ch.png";
                    break;
                case 2:
                    loadhex.Source = "LoadHex_de.png";
                    updateinv.Source = "updateinv_de.png";
                    break;
                case 3:
                    loadhex.Source = "LoadHex_fr.png";
                    updateinv.Source = "updateinv_fr.png";
                    break;
                case 4:
                    loadhex.Source = "LoadHex_jp.png";
                    updateinv.Source = "updateinv_jp.png";
                    break;
            }

            // Both pickers start disabled and both buttons start hidden.
            // Type_pickerSelectedIndexChanged shows loadhex only while Type_picker is enabled, so
            // nothing can be loaded until other code enables the pickers.
            updateinv.IsVisible = false;
            Type_picker.IsEnabled = false;
            Model_picker.IsEnabled = false;
            loadhex.IsVisible = false;

            Modbus mod_1 = new Modbus();

            // The DisplayAlert task is not awaited, so the constructor returns at once and leaves
            // the controls in the disabled state set above. Indices 8, 9 and 11 are the note
            // title, the updating message and the OK button.
            if (Global.updating == true)
            {
                DisplayAlert(Lang_Output[8], Lang_Output[9], Lang_Output[11]);
                return;
            }

            // Same early exit as above, but with the scanning message at index 10.
            if (Global.scanning == true)
            {
                DisplayAlert(Lang_Output[8], Lang_Output[10], Lang_Output[11]);
                return;
            }

            // Any exception from the read or the conversion counts as no device. The Refresh menu
            // item then shows OFFLINE instead of REFRESH.
            try
            {
                mod_1.RecieveAndCheck(1,4,0xc000,1);
                mod_1.bytetovalue(mod_1.recievedata, 1);
                ((MenuItem)Global.Refresh).Text = "REFRESH";
            }
            catch
            {
                ((MenuItem)Global.Refresh).Text = "OFFLINE";
            }
        }

        /// <summary>
        /// Page texts, looked up by position. Change_Language uses indices 0, 1 and 3 to 6 plus 30,
        /// and the constructor uses 8 to 11. Every language table must keep the same row order and
        /// length as this one.
        /// </summary>
        public static string[] Lang_EN =
        {
            "Inverter Model:",
            "Firmware Type:",
            "Firmware update is running. This can take up to 5 minutes. Do not interrupt the process!",
            "Status:",
            "Firmware Version :",
            "Information:",
            "Firmware Update",
            "Please wait for inverter internal process",
            "note",
            "updating",
            "scanning",
            "OK",
            "Product ID",
            "Processor",
            "Start address",
            "Stop address",
            "CheckSum",
            "Reading out the model list",
            "Inverter firmware is updating",
            "Downloading the firmware file",
            "Waiting",
            "Checking connection of inverter",
            "Connect failed",
            "Upgrading",
            "Success",
            "Please move closer to device: ",
            " to avoid connection fail",
            "Download failed, do you want to retry?",
            "Yes",
            "No",
            "If your device is not on the list. Please click on scan and move closer to your device."
        };

        /// <summary>
        /// Rows 8 to 19 and 25 to 30 stay in English here. They must still sit at the same
        /// positions as in Lang_EN, because lookups go by index alone.
        /// </summary>
        public static string[] Lang_CH =
        {
             "逆變器型號:",
             "韌體種類:",
             "注意: 當進行更新中,請稍等約5分鐘",
             "狀態:",
             "韌體版本:",
             "資訊:",
             "FW 更新",
             "請等待逆變器內部處理",
            "note",
            "updating",
            "scanning",
            "OK",
            "Product ID",
            "Processor",
            "Start address",
            "Stop address",
            "CheckSum",
            "Reading out the model list",
            "Inverter firmware is updating",
            "Downloading the firmware file",
            "等待中",
            "連線中",
            "連線失敗",
            "更新中",
            "更新成功",
            "Please move closer to device: ",
            " to avoid connection fail",
            "Download failed, do you want to retry?",
            "Yes",
            "No",
            "If your device is not on the list. Please click on scan and move closer to your device."
        };

        public static string[] Lang_DE =
        {
             "Wechselrichter-Modell:",
             "Firmware-Typ:",
             "Firmware-Aktualisierung wird ausgeführt. Dies kann bis zu 5 Minuten dauern. Unterbrechen Sie den Prozess nicht!",
             "Status:",
             "Firmware-Version:",
             "Information:",
             "FIRMWARE AKTUALISIERUNG",
             "Bitte warten Sie auf den internen Prozess des Umrichters",
            "Hinweis",
            "Aktualisiert ...",
            "Suche läuft …",
            "OK",
            "Produkt-ID",
            "Prozessor",
            "Start-Adresse",
            "Stopp-Adresse",
            "Prüfsumme",
            "Reading out the model list",
            "Wechselrichter-Firmware wird aktualisiert …",
            "Firmware wird heruntergeladen ...",
            "in warten Stand",
            "Prüfe Verbindung des Wechselrichters",
            "Fehlgeschlagen",
            "Update im Gange",
            "Erfolgreich",
            "Please move closer to device: ",
            " to avoid connection fail",
            "Download failed, do you want to retry?",
            "Yes",
            "No",
            "If your device is not on the list. Please click on scan and move closer to your device."
        };

        public static string[] Lang_FR =
        {
             "Modèle d'onduleur :",
             "Partie du micrologiciel :",
             "Mise à jour du micrologiciel en cours. Cela peut nécesster 5 minutes. N'interrompez pas le processus !",
             "État :",
             "Version du micrologiciel :",
             "Information :",
             "MISE À JOUR DU FIRMWARE",
             "Veuillez attendre le processus interne de l'onduleur",
            "Remarque",
            "Mise à jour en cours…",
            "Recherche …",
            "OK",
            "ID de produit",
            "Processeur",
            "Adresse de début",
            "Adresse de fin",
            "CheckSum",
            "Reading out the model list",
            "Le micrologiciel de l'onduleur est en cours de mise à jour",
            "Téléchargement du microprogramme",
            "En attente",
            "Vérification de la connexion de l'onduleur",
            "Mislukt",
            "Mise à jour en cours",
            "Réalisée avec succès",
            "Please move closer to device: ",
            " to avoid connection fail",
            "Download failed, do you want to retry?",
            "Yes",
            "No",
             "If your device is not on the list. Please click on scan and move closer to your device."
        };

        public static string[] Lang_JP =
        {
            "パワコン型式：",
            "ファームウェアの種類:",
            "ファームウェアアップデートが実行中です。 これには最大5分かかります。 中断しないでください。.",
            "ステータス:",
            "ファームウェアのバージョン :",
            "情報:",
            "更新",
            "パワコンは内部処理待ちです",
            "注意",
            "更新…",
            "スキャン…",
            "OK",
            "Product ID",
            "Processor",
            "Start address",
            "Stop address",
            "CheckSum",
            "Reading out the model list",
            "Inverter firmware is updating",
            "Downloading the firmware file",
            "Waiting",
            "Checking connection of inverter",
            "Connect failed",
            "Upgrading",
            "Success",
            "Please move closer to device: ",
            " to avoid connection fail",
            "Download failed, do you want to retry?",
            "Yes",
            "No",
             "If your device is not on the list. Please click on scan and move closer to your device."
        };

        /// <summary>
        /// Alert and progress texts, copied into Lang_Display by the constructor. As with the page
        /// tables, the five language versions are matched row by row, so a row added in one table
        /// must be added at the same index in all of them.
        /// </summary>
        public static string[] Lang_EN_DisplayAlert =
        {
            "Loading...",
            "Loading of HEX file finished. Ready to launch update.",
            "Initial upgrade failed.",
            "Transmission:  ",
            "Upgrade failed.",
            "All upgrade finished",
            "Upgrade proccess done",
            "please wait for inverter about 30 secs intial process",
            "please wait for inverter internal process",
            "No connection to the cloud server.",
            "Upgrade",
            "Upgrade failed at InternalProcTCP_final",
            "Upgrade failed again",
            "Please try again.",
            "Loading of HEX file finished.",
            "Initialization completed",
            "Initialization failed.",
            "Please check Wi-Fi connection to inverter.",
            "Hex File CheckSUM ERROR",
            "BurnProcessTCP done",
            "BankCloseProcTCP done",
            "BurnDoneProcTCP done",
            "InternalProcTCP_final done",
            "Upgrade failed because of InternalProcTCP_final Exception",
            "BurnDoneProcTCP fail",
            "BankCloseProcTCP fail",
            "BurnProcess fail",
            "totalTxLen wrong",
            "Initial InterProcess Rate:",
            "Final InterProcess Rate:",
            "Total Tx Len :",
            "CalcuHex fail.",
            "ProcessHex fail.",
            "TCPGetPIDCmd done",
            "TCPGetPIDCmd fail",
            "ReqBoot1Tcp done",
            "ReqBoot1Tcp fail",
            "ReqBoot2Tcp done",
            "ReqBoot2Tcp fail",
            "ProcessorSelectTCP done",
            "ProcessorSelectTCP fail",
            "BankSelectTCP done",
            "BankSelectTCP fail",
            "InternalProcTCP done",
            "InternalProcTCP fail",
            "Initialization done",
            "Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
            "Due to the official security policy of Android systems, it is necessary for you to go to system W-Fi setting page to delete the connection record of the following SSID to continue:",
            "The maximum number of inverters is 30. Please remove other inverter SN which is not used and try again."
        };

        public static string[] Lang_CH_DisplayAlert =
        {
            "讀取中...",
            "下載檔案完成，準備升級。",
            "初始化指令失敗",
            "傳輸中:  ",
            "更新失敗.",
            "韌體更新完成.",
            "更新成功",
            "請等待逆變器器初始化約30秒",
            "請等待逆變器內部處理",
            "無法連接到雲端伺服器",
            "Upgrade",
            "Upgrade failed at InternalProcTCP_final",
            "Upgrade failed again",
            "Please try again.",
            "Loading of HEX file finished.",
            "Initialization completed",
            "Initialization failed.",
            "Please check Wi-Fi connection to inverter.",
            "Hex File CheckSUM ERROR",
            "BurnProcessTCP done",
            "BankCloseProcTCP done",
            "BurnDoneProcTCP done",
            "InternalProcTCP_final done",
            "Upgrade fail at Exception InternalProcTCP_final",
            "BurnDoneProcTCP fail",
            "BankCloseProcTCP fail",
            "BurnProcess fail",
            "totalTxLen wrong",
            "Initial InterProcess Rate:",
            "Final InterProcess Rate:",
            "Total Tx Len :",
            "CalcuHex fail.",
            "ProcessHex fail.",
            "TCPGetPIDCmd done",
            "TCPGetPIDCmd fail",
            "ReqBoot1Tcp done",
            "ReqBoot1Tcp fail",
            "ReqBoot2Tcp done",
            "ReqBoot2Tcp fail",
            "ProcessorSelectTCP done",
            "ProcessorSelectTCP fail",
            "BankSelectTCP done",
            "BankSelectTCP fail",
            "InternalProcTCP done",
            "InternalProcTCP fail",
            "Initial done",
            "Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
            "由於Android官方系統的資料安全性需求, 請在手機系統的WiFi頁面移除以下SSID的記錄:",
            "The maximum number of inverters is 30. Please remove other inverter SN which is not used and try again."
        };

        public static string[] Lang_DE_DisplayAlert =
        {
            "Lädt ...",
            "Laden der Datei abgeschlossen. Bereit für Aktualisierung.",
            "Initialisierung fehlgeschlagen.",
            "Übertragung:  ",
            "Aktualisierung fehlgeschlagen.",
            "Alle Aktualisierungen abgeschlossen.",
            "Aktualisierung abgeschlossen.",
            "Bitte warten Sie ca. 30 Sekunden auf den Wechselrichter",
            "Bitte warten Sie auf den internen Prozess des Wechselrichters.",
            "Keine Verbindung zum Helionet Cloud Sever.",
            "Aktualisierung läuft",
            "Aktualisierung fehlgeschlagen bei InternalProcTCP_final",
            "Aktualisierung erneut fehlgeschlagen.",
            "Bitte versuchen Sie es erneut.",
            "Laden der HEX-Datei abgeschlossen.",
            "Initialisierung abgeschlossen",
            "Initialisierung fehlgeschlagen.",
            "Prüfen Sie die WLAN (Wi-Fi)-Verbindung zum Wechselrichter.",
            "Hex-Datei Prüfsummenfehler",
            "BurnProcessTCP abgeschlossen",
            "BankCloseProcTCP abgeschlossen",
            "BurnDoneProcTCP abgeschlossen",
            "InternalProcTCP_final abgeschlossen",
            "Upgrade gescheitert wegen InternalProcTCP_final Exception",
            "BurnDoneProcTCP fehlschlagen",
            "BankCloseProcTCP fehlschlagen",
            "BurnProcess fehlschlagen",
            "totalTxLen falsch",
            "Anfängliche InterProzess-Rate:",
            "Finale InterProcess Rate:",
            "Gesamte Tx Len:",
            "CalcuHex fehlgeschlagen",
            "ProcessHex fehlschlagen",
            "TCPGetPIDCmd abgeschlossen",
            "TCPGetPIDCmd fehlgeschlagen",
            "ReqBoot1Tcp abgeschlossen",
            "ReqBoot1Tcp fehlschlagen",
            "ReqBoot2Tcp abgeschlossen",
            "ReqBoot2Tcp fehlschlagen",
            "ProzessorAuswahlTCP abgeschlossen",
            "ProcessorSelectTCP fehlgeschlagen",
            "BankSelectTCP abgeschlossen",
            "BankSelectTCP fehlschlagen",
            "InternesProcTCP abgeschlossen",
            "InternalProcTCP fehlgeschlagen",
            "Initialisierung abgeschlossen",
            "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Router weiter.",
            "Aufgrund der offiziellen Sicherheitspolitik von Android-Systemen ist es notwendig, dass Sie auf die W-Fi-Einstellungsseite des Systems gehen, um den Verbindungseintrag der folgenden SSID zu löschen, um fortzufahren:",
           "The maximum number of inverters is 30. Please remove other inverter SN which is not used and try again."
        };

        public static string[] Lang_FR_DisplayAlert =
        {
            "Chargement ... ",
            "Chargement du fichier HEX terminé. Prêt pour la mise à jour.",
            "Echec d'initialisation.",
            "Transmission:  ",
            "La mise à jour a échoué.",
            "Toutes les mises à jour sont terminées.",
            "Mise à jour terminée.",
            "s'il vous plaît attendre inverter environ 30 secondes processus initial",
            "Veuillez attendre le processus interne de l'onduleur",
            "Pas de connexion au serveur du Helionet Cloud.",
            "Mise à jour en cours",
            "Échec de la mise à jour lors de l'étape InternalProcTCP_final",
            "Échec d'une nouvelle tentative de mise à jour.",
            "Veuillez réessayer.",
            "Chargement du fichier HEX terminé.",
            "Initialisation terminée",
            "Echec lors de l'initialisation",
            "Veuillez vérifier la connexion Wi-Fi avec l'onduleur.",
            "Erreur de Checksum sur le fichier Hex",
            "BurnProcessTCP terminé",
            "BankCloseProcTCP terminé",
            "BurnDoneProcTCP  terminé",
            "InternalProcTCP_final terminé",
            "Échec de la mise à jour en raison de l'exception InternalProcTCP_final",
            "Échec BurnDoneProcTCP",
            "Échec BankCloseProcTCP",
            "Échec BurnProcess",
            "totalTxLen faux",
            "Taux de InterProcess initial :",
            "Taux de InterProcess final :",
            "Tx Len total :",
            "Échec CalcuHex",
            "Échec ProcessHex",
            "TCPGetPIDCmd terminé",
            "Échec TCPGetPIDCmd",
            "ReqBoot1Tcp terminé",
            "Échec ReqBoot1Tcp",
            "ReqBoot2Tcp terminé",
            "Échec ReqBoot2Tcp",
            "ProcessorSelectTCP terminé",
            "Échec ProcessorSelectTCP",
            "BankSelectTCP terminé",
            "Échec BankSelectTCP",
            "InternalProcTCP terminé",
            "Échec InternalProcTCP",
            "Initialisation terminée",
            "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion au routeur.",
            "En raison de la politique de sécurité officielle des systèmes Android, il est nécessaire pour continuer, que vous vous rendiez sur la page de configuration du système Wi-Fi afin d'ignorer les paramètres de connexions du SSID qui suit:",
            "The maximum number of inverters is 30. Please remove other inverter SN which is not used and try again."
        };

        public static string[] Lang_JP_DisplayAlert =
        {
            "ローディング…",
            "ファイルの読み込みが完了しました。 アップデートを起動する準備が整いました",
            "初期化に失敗しました。",
            "送信: ",
            "更新失敗",
            "すべての更新は終了しました。",
            "更新が完了しました。",
            "パワコンが初期化中です。約30秒お待ちください。",
            "パワコンは内部処理待ちです",
            "クラウドサーバに接続できません ",
            "Upgrade",
            "Upgrade failed at InternalProcTCP_final",
            "Upgrade failed again",
            "Please try again.",
            "Loading of HEX file finished.",
            "Initialization completed",
            "Initialization failed.",
            "Please check Wi-Fi connection to inverter.",
            "Hex File CheckSUM ERROR",
            "BurnProcessTCP done",
            "BankCloseProcTCP done",
            "BurnDoneProcTCP done",
            "InternalProcTCP_final done",
            "Upgrade fail at Exception InternalProcTCP_final",
            "BurnDoneProcTCP fail",
            "BankCloseProcTCP fail",
            "BurnProcess fail",
            "totalTxLen wrong",
            "Initial InterProcess Rate:",
            "Final InterProcess Rate:",
            "Total Tx Len :",
            "CalcuHex fail.",
            "ProcessHex fail.",
            "TCPGetPIDCmd done",
            "TCPGetPIDCmd fail",
            "ReqBoot1Tcp done",
            "ReqBoot1Tcp fail",
            "ReqBoot2Tcp done",
            "ReqBoot2Tcp fail",
            "ProcessorSelectTCP done",
            "ProcessorSelectTCP fail",
            "BankSelectTCP done",
            "BankSelectTCP fail",
            "InternalProcTCP done",
            "InternalProcTCP fail",
            "Initial done",
            "Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
            "Due to the official security policy of Android systems, it is necessary for you to go to system W-Fi setting page to delete the connection record of the following SSID to continue:",
            "The maximum number of inverters is 30. Please remove other inverter SN which is not used and try again."
        };

        /// <summary>
        /// Writes the selected language's texts into the labels and the page title. Index 2 and
        /// indices 7 to 29 are not used here.
        /// </summary>
        public void Change_Language()
        {
            Model_picker_label.Text = Lang_Output[0];
            Type_picker_label.Text = Lang_Output[1];
            Status.Text = Lang_Output[3];
            Firmware_Version.Text = Lang_Output[4];
            Information.Text = Lang_Output[5];
            Title = Lang_Output[6];
            Lb_Scanning_Note.Text = Lang_Output[30];

        }

        /// <summary>
        /// Working buffers. sortHex holds the address-ordered records that GetThisLine reads
        /// forward from a given column. Model_SelectedIndex starts at -1, meaning no model chosen.
        /// </summary>
        byte[] ModbusData = new byte[2048];
        int[] ProductID = new int[128];
        Exception updatefail = new Exception("UpdateFail");
        Exception updatefail_PID = new Exception("PIDfail");
        SortedHex[] sortHex = new SortedHex[10000];
        int Model_SelectedIndex = -1;

        private string model_list_H3 = "H2.5_210 , H2.5_211 , H3_210 , H3_211 , H3A_220 , H3A_221";
        private string model_list_H5A = "H5A_220 , H5A_221";
        private string model_list_H12U = "H8.8U_140, H10U_160, H12U_160, H14U_160";
        
        bool first_open_update_page = true;

        private string[] Lang_Output = null;
        private string[] Lang_Display = null;
        /// <summary>
        /// GetHex is the size of the value buffer in JudgeCheckSum. UpGradeRetry's value 15 is also
        /// used below as a plain number: as a byte offset in GetHexInfo, as a pattern byte in
        /// GetStopPatLine, and as the value of hex digit F in HexToInt. Changing it would change
        /// all of those.
        /// </summary>
        const int GetHex = 256;
        const int HexByte = 512;
        const int UpGradeRetry = 15;
        int InterProcessRate = 0;
        int InterProcessRate_final = 0;
        int totalTxLen = 0;
        HexInfo myHexInfo;
        int SortHexLen;
        int HexSortLen;
        bool Upgradeing_N2 = false;
        int Upgrade_Result = 0;
        int Future_Flag = 0;
        Label Current_Inv = new Label();


        bool first_goin = true;
        /// <summary>
        /// Clears the six result labels and the version text. It hides and disables the load button
        /// and hides the update button, then passes on to Model_picker_Selected. The reset runs
        /// first, so that handler always starts from an empty result area.
        /// </summary>
        private void Model_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
            Exceptshow1.Text = "";
            Exceptshow2.Text = "";
            Exceptshow3.Text = "";
            Exceptshow4.Text = "";
            Exceptshow5.Text = "";
            Exceptshow6.Text = "";
            FV.Text = "";
            loadhex.IsVisible = false;
            loadhex.IsEnabled = false;
            updateinv.IsVisible = false;
            Type_picker_label.TextColor = Color.Black;
            Model_picker_Selected(sender, e);
        }

        /// <summary>
        /// Clears the same results as a model change. The load button is shown only while
        /// Type_picker is enabled, so the disabled-picker state set in the constructor keeps it
        /// hidden.
        /// </summary>
        private void Type_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
            Exceptshow1.Text = "";
            Exceptshow2.Text = "";
            Exceptshow3.Text = "";
            Exceptshow4.Text = "";
            Exceptshow5.Text = "";
            Exceptshow6.Text = "";
            FV.Text = "";
            updateinv.IsVisible = false;
            if (Type_picker.IsEnabled)
            {
                loadhex.IsVisible = true;
                loadhex.IsEnabled = true;
            }
        }

        private System.Exception ex = new Exception("Wrong SN");

        private void TapHomePage(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Reads the firmware info block from five consecutive records starting at index n of st.
        /// It looks for a 7-byte end marker and reads each field backwards from the byte just
        /// before it. It returns false in every case; the results come only through Info.
        /// </summary>
        public bool GetHexInfo(out HexInfo Info, int n, List<HexStruct> st)
        {
            int markerPos = 0;
            string[] hexBytes = new string[200];

            Info = default(HexInfo);
            Info.SV = new string[2];
            Info.HV = new string[2];
            Info.Meta = new int[2];

            string[] endPattern = { "63", "C1", "F8", "0F", "F0", "07", "FE" };

            int byteCount = 0;

            // Flattens the data of lines n to n+4 into two-digit uppercase hex strings in file
            // order. hexBytes has room for 200 entries.
            for (int line = 0; line < 5; line++)
            {
                for (int i = 0; i < st[line + n].dataLen; i++)
                {
                    hexBytes[byteCount] = st[line + n].data[i].ToString("X2");
                    byteCount++;
                }
            }

            // The outer loop keeps running after a hit, so if the marker occurs more than once,
            // the last match sets markerPos. markerPos is the index of the byte just before the
            // marker. If no marker is found it stays 0, and the first read at markerPos - 1 then
            // throws IndexOutOfRangeException.
            for (int m = 0; m < byteCount; m++)
            {
                for (int p = 0; p < 7; p++)
                {
                    if (string.Compare(hexBytes[m + p].ToString(), endPattern[p]) != 0)
                        break;

                    if (p == 6)
                    {
                        markerPos = m - 1;
                        break;
                    }
                }
            }

            // Multi-byte fields are rebuilt by reading backwards. If the two bytes before the
            // marker are "AB","CD", markerPos points at "CD" and CheckSum becomes "0xCDAB". For
            // example, with the marker starting at byte 40, markerPos is 39, the checksum comes
            // from bytes 39 and 38, FillVal from 37, Delay from 36, ProgSize from 35 and EraseSize
            // from 34.
            Info.CheckSum = "0x" + hexBytes[markerPos] + hexBytes[markerPos - 1];
            Info.FillVal = "0x" + hexBytes[markerPos - 2];
            Info.Delay = HexToInt(hexBytes[markerPos - 3], 0, 2);
            Info.ProgSize = HexToInt(hexBytes[markerPos - 4], 0, 2);

            // Any ProgSize below 32, including 0, is raised to 32.
            if (Info.ProgSize < 32)
                Info.ProgSize = 32;

            Info.EraseSize = HexToInt(hexBytes[markerPos - 5], 0, 2);
            // The addresses stay hex strings without a 0x prefix. StartAddr is built from bytes
            // markerPos-10 down to markerPos-13, and StopAddr from markerPos-6 down to
            // markerPos-9.
            Info.StartAddr = hexBytes[markerPos - 10] + hexBytes[markerPos - 11] + hexBytes[markerPos - 12] + hexBytes[markerPos - 13];
            Info.StopAddr = hexBytes[markerPos - 6] + hexBytes[markerPos - 7] + hexBytes[markerPos - 8] + hexBytes[markerPos - 9];
            // The second byte's offset is UpGradeRetry, which is 15. BR therefore comes from bytes
            // markerPos-14 and markerPos-15, parsed as four hex digits.
            Info.BR = HexToInt(hexBytes[markerPos - 14] + hexBytes[markerPos - UpGradeRetry], 0, 4);
            Info.SV[0] = HexToInt(hexBytes[markerPos - 16], 0, 2).ToString("00");
            Info.SV[1] = HexToInt(hexBytes[markerPos - 17], 0, 2).ToString("00");
            Info.HV[0] = HexToInt(hexBytes[markerPos - 18], 0, 2).ToString("00");
            Info.HV[1] = HexToInt(hexBytes[markerPos - 19], 0, 2).ToString("00");
            Info.Processor = HexToInt(hexBytes[markerPos - 20], 0, 2);
            // Eight hex digits are parsed in int arithmetic. A leading digit of 8 or more wraps
            // past int.MaxValue in the default unchecked context and gives a negative ProductID.
            Info.ProductID = HexToInt(hexBytes[markerPos - 21] + hexBytes[markerPos - 22] + hexBytes[markerPos - 23] + hexBytes[markerPos - 24], 0, 8);
            Info.Meta[0] = HexToInt(hexBytes[markerPos - 25], 0, 2);
            Info.Meta[1] = HexToInt(hexBytes[markerPos - 26], 0, 2);

            return false;
        }

        /// <summary>
        /// Returns the index of the record where the start pattern ends, but only when the stop
        /// pattern ends fewer than 5 records later. This fits the five-record window that
        /// GetHexInfo reads. In every other case, including any exception, it returns -1.
        /// </summary>
        public int GetStopPatLine(List<HexStruct> st)
        {
            try
            {
                int[] startPattern = { 76, 112, 240, 124, UpGradeRetry, 192, 63 };
                int[] stopPattern = { 99, 193, 248, UpGradeRetry, 240, 7, 254 };

                int startLine = FindPatternLine(st, startPattern);
                int stopLine = FindPatternLine(st, stopPattern);

                // The difference is not checked for sign, so a stop pattern found before the start
                // pattern also satisfies the < 5 test.
                if (stopLine - startLine < 5 && stopLine > 0)
                    return startLine;

                return -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Matches the 7-value pattern as one continuous byte stream, so a match may span record
        /// boundaries. It returns the record holding the seventh byte, or 0 if there is no match.
        /// The 0 cannot be told apart from a match ending in record 0.
        /// </summary>
        private int FindPatternLine(List<HexStruct> st, int[] pattern)
        {
            int matched = 0;

            for (int line = 0; line < st.Count; line++)
            {
                for (int i = 0; i < st[line].dataLen; i++)
                {
                    // A byte that breaks a partial match resets the count to 0 and is not retried
                    // as the pattern's first byte. A pattern can therefore be missed when its
                    // start overlaps the end of a failed partial match.
                    if (pattern[matched] == st[line].data[i])
                        matched++;
                    else
                        matched = 0;

                    if (matched == 7)
                        return line;
                }
            }

            return 0;
        }

        /// <summary>
        /// Checks one text record laid out as in Intel HEX: a lead character, then hex pairs ending
        /// with the checksum byte. It returns 999 when the check passes and -1 otherwise.
        /// </summary>
        public int JudgeCheckSum(char[] data)
        {
            int[] values = new int[GetHex];
            int sum = 0;
            int count = 0;

            // Parses every pair from index 1 onward, including the trailing checksum byte, so
            // count is the number of pairs.
            for (int i = 1; i < data.Length; i += 2)
            {
                values[count] = HexToInt(data, i, 2);
                count++;
            }

            for (int i = 0; i < count; i++)
                sum += values[i];

            // Takes the two's complement of the low byte of the sum. values[count] is the slot
            // after the last parsed pair and is still 0. So the test below passes exactly when all
            // bytes, checksum included, add up to a multiple of 256. Example: ":0100000001FE"
            // gives bytes 01 00 00 00 01 FE, summing to 0x100. The low byte is 0, so sum becomes
            // 256 & 255 = 0, which matches, and the result is 999.
            sum = 255 - (sum & 255) + 1;
            sum &= 255;

            if (sum == values[count])
                return 999;

            return -1;
        }

        /// <summary>
        /// Converts size hex characters starting at pos into an int, working from the rightmost
        /// character with weights 1, 16, 256 and so on. Example: "1A" gives 10*1 + 1*16 = 26. Both
        /// upper and lower case are accepted.
        /// </summary>
        private int HexToInt(char[] hex, int pos, int size)
        {
            int result = 0;
            int digit = 0;
            int weight = 1;

            for (int i = size - 1; i >= 0; i--)
            {
                char ch = hex[pos + i];

                // digit is not reset between characters. A character outside 0-9, A-F and a-f
                // therefore takes the value of the character to its right, or 0 if it is the
                // rightmost one.
                if (ch >= '0' && ch <= '9')
                    digit = ch - '0';
                else if (ch >= 'A' && ch <= 'E')
                    digit = ch - 'A' + 10;
                else if (ch >= 'a' && ch <= 'e')
                    digit = ch - 'a' + 10;
                else if (ch == 'F' || ch == 'f')
                    digit = UpGradeRetry;

                // No overflow check is made; eight digits with a leading 8 or higher wrap to a
                // negative result.
                result += digit * weight;
                weight *= 16;
            }

            return result;
        }

        /// <summary>
        /// Same conversion, applied to a string.
        /// </summary>
        private int HexToInt(string strhex, int pos, int size)
        {
            return HexToInt(strhex.ToCharArray(), pos, size);
        }

        /// <summary>
        /// Fills des.data with the data bytes of one text record and returns the updated des.
        /// dataLen is not set here, so des keeps whatever dataLen it came with.
        /// </summary>
        public HexStruct GetHexData(HexStruct des, char[] hexline)
        {
            int index = 0;

            // Always allocates 128 bytes, whatever the record length.
            des.data = new byte[128];

            // The byte count sits in characters 1 and 2, and the data starts at character 9.
            // Example: a count of 0x10 gives end = 2*16 + 9 = 41, so positions 9, 11 up to 39 are
            // read, which is 16 bytes.
            int end = 2 * HexToInt(hexline, 1, 2) + 9;

            for (int pos = 9; pos < end; pos += 2)
            {
                des.data[index] = (byte)HexToInt(hexline, pos, 2);
                index++;
            }

            return des;
        }

        /// <summary>
        /// Builds one burn chunk from sortHex[col]. It copies len data bytes and records the
        /// address of the next chunk boundary. It returns 1 when the entry's address is 0 and 0
        /// otherwise.
        /// </summary>
        private int GetThisLine(int col, out BurnStruct bs, int len, int endaddr)
        {
            int step = 0;

            bs = default(BurnStruct);
            bs.addr = sortHex[col].addr;

            // An address of 0 is taken as the end of the sorted table. bs then keeps only addr,
            // and its other fields stay at their defaults.
            if (bs.addr == 0)
                return 1;

            // Skips forward over entries flagged EraseBlock. NextAddr becomes the address of the
            // first later entry without that flag, or of an entry whose address is 0 or less.
            do
            {
                step++;
                bs.NextAddr = sortHex[col + step].addr;
            } while (sortHex[col + step].EraseBlock && bs.NextAddr > 0);

            // A following address lower than this one, including the 0 that marks the end of the
            // table, means no later chunk exists. The boundary then becomes endaddr rounded up to
            // an even value. Example: endaddr 8191 becomes 8192.
            if (bs.NextAddr < bs.addr)
            {
                int lastAddr = endaddr;

                if (lastAddr % 2 == 1)
                    lastAddr++;

                bs.NextAddr = lastAddr;
            }

            // The buffer is fixed at 300 bytes, so len must not exceed 300 or the copy below
            // throws.
            bs.data = new byte[300];

            for (int i = 0; i < len; i++)
                bs.data[i] = sortHex[col].data[i];

            bs.dataLen = len;

            return 0;
        }
    }
}
