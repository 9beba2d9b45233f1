/*
 * Builds a Xamarin.Forms page whose labels cover an email address, two password fields, a plant
 * name, a plant type, a country and a time zone, and keeps all of the page's text in five parallel
 * language arrays. The constructor picks one language from Global.LanguageSet, copies that
 * language's label and alert arrays into Lang_Output and Lang_Display, and binds the matching
 * plant type list. It then calls Change_Language to put the labels on the controls, and fills the
 * time zone and country pickers, whose entries are read by position. Check_Language_Array compares
 * the lengths of the translated arrays. Check_Plant_Name_Special_Character screens a plant name
 * against a list of blocked characters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System.Threading.Tasks;
using ModernHttpClient;


namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC1_Network_RegisterPage : ContentPage
    {
        int ScreenWidth;
        bool Is_Doing_Register = false;
        bool Is_Running_Register = false;
        /// <summary>
        /// Being a byte, this counter ranges from 0 to 255, and an unchecked increment past 255
        /// wraps back to 0.
        /// </summary>
        byte retry_register = 0; //若伺服器忙碌, retry
        /// <summary>
        /// This has no value until the constructor passes it by ref to FunctionTable.CopyString
        /// with one language's label array. Change_Language reads it, so it must be filled before
        /// that call.
        /// </summary>
        string[] Lang_Output;
        /// <summary>
        /// This is filled by ref in the same switch as Lang_Output, from the chosen language's
        /// DisplayAlert array. Its positions therefore follow the 0 to 38 layout shared by those
        /// arrays.
        /// </summary>
        string[] Lang_Display;
        /// <summary>
        /// This field has no initializer, so it stays null until something assigns it.
        /// </summary>
        Net_Info Net_Info_data;

        /// <summary>
        /// Reads Lang_Output by position 0 to 10, so every label array must keep that order.
        /// Indexes 11 and 12 are not used here.
        /// </summary>
        public void Change_Language()
        {
            // Each control takes one fixed position. For example, with LanguageSet 2 the German
            // array is loaded, so Btn_set shows "INFORMATIONEN SPEICHERN" from index 8 and
            // Country_Label shows "Land:" from index 6.
            UserAccount.Text = Lang_Output[0];
            email_Label.Text = Lang_Output[1];
            pw_Label.Text = Lang_Output[2];
            confirmpw_Label.Text = Lang_Output[3];
            PlantRegister.Text = Lang_Output[4];
            PlantName_Label.Text = Lang_Output[5];
            Country_Label.Text = Lang_Output[6];
            TimeZone_Label.Text = Lang_Output[7];
            Btn_set.Text = Lang_Output[8];
            // Index 9 is the plant type label. In Lang_JP this entry is still the English "Plant
            // type:", so Japanese users see English text here.
            Plant_label.Text = Lang_Output[9];

            // On iOS only the icon is set and the method returns, so Title is never set there.
            // Android gets the localized title at index 10, and other platforms get neither.
            if (Device.RuntimePlatform == "iOS")
            {
                // The icon name is a fixed English file name, whatever language was loaded into
                // Lang_Output.
                Icon = "Network_Cloud_Register_Info_EN.png";
                return;
            }
            if (Device.RuntimePlatform == "Android")
            {
                // Index 10 holds the title. It is "OBROLIX CLOUD" in the EN, CH, DE and FR arrays
                // and a Japanese phrase in Lang_JP.
                Title = Lang_Output[10];            //Page Title
            }
        }

        /// <summary>
        /// This starts as an empty string, not null, so a read before any assignment gets a
        /// zero-length value.
        /// </summary>
        string sn = "";

        /// <summary>
        /// The characters Check_Pwd_Validity percent-encodes in the password sent to the collector
        /// (%2B, %26, %25).
        /// </summary>
        List<char> Cloud_Invalid_Char = new List<char> { '+', '&', '%' }; //雲端註冊不支援的特殊字元        

        #region --------- Language Definition ----------
        //--- User Account Page ---
        public string[] Lang_EN = { "User Account", "Email Address:", "Password:", "Confirm Password:",
                                    "PV Plant", "Plant Name:", "Country:", "Time Zone:", "SET INFO",
                                    "Plant type:",
                                    "OBROLIX CLOUD",            //Page Title
                                    "The DC1 is being registered in the ObroLix Cloud ...",        
                                    "Plant name contains illegal special character, only _ and - are allowed"
                                  };
        /// <summary>
        /// This holds the same English text as Lang_EN. Positions must stay aligned with the other
        /// label arrays because they are read by index.
        /// </summary>
        public string[] Lang_CH = { "User Account", "Email Address:", "Password:", "Confirm Password:",
                                    "PV Plant", "Plant Name:", "Country:", "Time Zone:", "SET INFO",
                                    "Plant type:",
                                    "OBROLIX CLOUD",            //Page Title
                                    "The DC1 is being registered in the ObroLix Cloud ...",
                                    "Plant name contains illegal special character, only _ and - are allowed"
                                  };
        /// <summary>
        /// This array has 13 entries in the same order as Lang_EN. Index 12, the plant name
        /// warning, is still in English. The constructor loads it when LanguageSet is 2.
        /// </summary>
        public string[] Lang_DE = { "Benutzerkonto", "E-Mail-Adresse:", "Passwort:", "Passwort bestätigen:",
                                    "PV-Anlage", "Name der PV-Anlage:", "Land:", "Zeitzone:", "INFORMATIONEN SPEICHERN", 
                                    "Anlagentyp:",
                                    "OBROLIX CLOUD",            //Page Title
                                    "Der DC1 wird in der ObroLix Cloud registriert …",
                                    "Plant name contains illegal special character, only _ and - are allowed"
                                  };
        /// <summary>
        /// Like Lang_DE, this has 13 entries with index 12 left in English. The constructor loads
        /// it when LanguageSet is 3.
        /// </summary>
        public string[] Lang_FR = { "Compte utilisateur", "Adresse électronique :", "Mot de passe :", "Confirmez le mot de passe :",
                                    "Enregistrement de la centrale", "Nom du centrale PV :", "Pays :", "Fuseau horaire :", "ENREGISTREMENT DES INFORMATIONS", 
                                    "Type de système photovoltaïque :",
                                    "OBROLIX CLOUD",            //Page Title
                                    "Le DC1 est en cours d'enregistrement dans ObroLix ...",
                                    "Plant name contains illegal special character, only _ and - are allowed"
                                  };
        /// <summary>
        /// This has 13 entries, but indexes 9, 11 and 12 are still English text. The constructor
        /// loads it when LanguageSet is 4.
        /// </summary>
        public string[] Lang_JP = { "ユーザーアカウント", "電子メールアドレス:", "パスワード:", "パスワードの確認:", 
                                    "設備台帳", "発電所名:", "国名:", "タイムゾーン:", "情報の設定",
                                    "Plant type:",
                                    "クラウドレジスタ情報",            //Page Title
                                    "The DC1 is being registered in the ObroLix Cloud ...",
                                    "Plant name contains illegal special character, only _ and - are allowed"
                                  };
        //--- Plant Type Picker --- 
        public string[] plant_types_EN = { "Select a Plant Type", "Feed-in without Power Meter", "Feed-in with Power Meter", "Battery Storage with Power Meter" };
        /// <summary>
        /// As in plant_types_EN, index 0 is a prompt, not a type, and the real types sit at 1 to 3.
        /// All five lists must keep that order so an index means the same type in every language.
        /// </summary>
        public string[] plant_types_CH = { "Select a Plant Type", "Feed-in without Power Meter", "Feed-in with Power Meter", "Battery Storage with Power Meter" };
        /// <summary>
        /// This has four entries that match plant_types_EN position for position, with the prompt
        /// at 0. The constructor binds it when LanguageSet is 2.
        /// </summary>
        public string[] plant_types_DE = { "Wählen Sie einen Anlagentyp.", "Einspeisung ohne Leistungsmesser", "Einspesung mit Leistungsmesser", "Batteriespeicher mit Leistungsmesser" };
        /// <summary>
        /// Bound when LanguageSet is 3. It has the same four positions, with the prompt at index 0.
        /// </summary>
        public string[] plant_types_FR = { "Sélectionnez un type de centrale.", "Injection sans sonde de puissance", "Injection avec sonde de puissance", "Stockage à batteries avec sonde de puissance" };
        /// <summary>
        /// This holds the same English text as plant_types_EN and is bound when LanguageSet is 4.
        /// </summary>
        public string[] plant_types_JP = { "Select a Plant Type", "Feed-in without Power Meter", "Feed-in with Power Meter", "Battery Storage with Power Meter" };

        //--- DisPlay Alert Message
        public string[] Lang_EN_DisplayAlert = { "Click on \'OK\'. The APP will automatically direct you to the page for Data Collector connection.", //0
                                                 "Please select a time zone",
                                                 "Your information has been saved.",
                                                 "Your information could not be saved.",
                                                 "Please enter a name for the PV system.",
                                                 "Saving failed", //5
                                                 "The password must be contain 8 to 16 characters.",
                                                 "The Wi-Fi password for the data collector has been changed. Please use the new password to reconnect your mobile device to the data collector.",
                                                 "Please select an inverter ID.",                                                 
                                                 "Would you like to use the ObroLix Cloud?",
                                                 "Scan failed. ", //10
                                                 "Click on \'OK\'. The APP will automatically direct you to the page for Router connection.",
                                                 "Date",
                                                 "Time",
                                                 "Period range: 1 to 168",
                                                 "Time setting: rtc failed", //15
                                                 "Time setting: time_sync_enable failed",
                                                 "Time setting: time_server_name failed",
                                                 "Time setting: time_zone failed",
                                                 "Time setting: setting the time period failed",
                                                 "Click on \'OK\'. The APP will automatically direct you to the page for Router connection.", //20
                                                  "Which interface will this Data Collector use to connect to the ObroLix Cloud Server?",
                                                  "Ethernet",
                                                  "WiFi Router",
                                                  "Please select a plant type",
                                                  "The password in 'Confirm password' must be identical to the one in 'Password'.", //25
                                                  "The name of the PV system is too long (maximum 16 characters).",
                                                  "Write Password Fail", 
                                                  "ObroLix Cloud has changed the password. Please login with the new password in the next time",
                                                  "POST data format error",
                                                  "Could not found this account", //30
                                                  "Old password is the same as new password",
                                                  "New password error (e.g format, length)",
                                                  "Change failed",
                                                  "Sending new password to ObroLix Cloud...",
                                                  "The ObroLix Cloud password is invalid. The password must have 8 to 15 characters (Aa-Zz or 0-9). Please change your password in the next page", //35
                                                  "Updating Data Collector settings...",
                                                  "Updating Data Collector settings failed",
                                                  "Email format is not correct",
                                                };
        /// <summary>
        /// Alert texts are read by position. Each language must keep all 39 entries (0 to 38) in
        /// the same order, and the //0, //5 markers count those positions. Index 20 repeats the
        /// text of index 11.
        /// </summary>
        public string[] Lang_CH_DisplayAlert = { "Click on \'OK\'. The APP will automatically direct you to the page for Data Collector connection.", //0
                                                 "Please select a time zone",
                                                 "Your information has been saved.",
                                                 "Your information could not be saved.",
                                                 "Please enter a name for the PV system.",
                                                 "Saving failed", //5
                                                 "The password must be contain 8 to 16 characters.",
                                                 "The Wi-Fi password for the data collector has been changed. Please use the new password to reconnect your mobile device to the data collector.",
                                                 "Please select an inverter ID.",                                                 
                                                 "Would you like to use the ObroLix Cloud?",
                                                 "Scan failed. ", //10
                                                 "Click on \'OK\'. The APP will automatically direct you to the page for Router connection.",
                                                 "Date",
                                                 "Time",
                                                 "Period range: 1 to 168",
                                                 "Time setting: rtc failed", //15
                                                 "Time setting: time_sync_enable failed",
                                                 "Time setting: time_server_name failed",
                                                 "Time setting: time_zone failed",
                                                 "Time setting: setting the time period failed",
                                                 "Click on \'OK\'. The APP will automatically direct you to the page for Router connection.", //20
                                                  "Which interface will this Data Collector use to connect to the ObroLix Cloud Server?",
                                                  "Ethernet",
                                                  "WiFi Router",
                                                  "Please select a plant type",
                                                  "The password in 'Confirm password' must be identical to the one in 'Password'.", //25
                                                  "The name of the PV system is too long (maximum 16 characters).",
                                                  "Write Password Fail", 
                                                  "ObroLix Cloud has changed the password. Please login with the new password in the next time",
                                                  "POST data format error",
                                                  "Could not found this account", //30
                                                  "Old password is the same as new password",
                                                  "New password error (e.g format, length)",
                                                  "Change failed",
                                                  "Sending new password to ObroLix Cloud...",
                                                  "The ObroLix Cloud password is invalid. The password must have 8 to 15 characters (Aa-Zz or 0-9). Please change your password in the next page", //35
                                                  "Updating Data Collector settings...",
                                                  "Updating Data Collector settings failed",
                                                  "Email format is not correct",
                                                };
        /// <summary>
        /// This has the same 39 positions as the English alert array. Entries 27 to 38 are still
        /// English. It is copied into Lang_Display when LanguageSet is 2.
        /// </summary>
        public string[] Lang_DE_DisplayAlert = { "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Datenkollektor weiter.", //0
                                                 "Bitte wählen Sie eine Zeitzone.",
                                                 "Ihre Angaben wurden gespeichert.",
                                                 "Ihre Angaben konnten nicht gespeichert werden.",
                                                 "Bitte geben Sie einen Name für die PV-Anlage ein.",
                                                 "Speichern fehlgeschlagen.", //5
                                                 "Das Passwort muss 8 bis 16 Zeichen enthalten.",
                                                 "Das WLAN (Wi-Fi)-Passwort für den Datenkollektor wurde geändert. Bitte verwenden Sie das neue Passwort, um Ihr Mobilgerät erneut mit dem Datenkollektor zu verbinden.",
                                                 "Bitte wählen Sie eine Wechselrichter-ID.",                                                 
                                                 "Möchten Sie die ObroLix Cloud verwenden?",
                                                 "Suche fehlgeschlagen.", //10
                                                 "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Router weiter.",
                                                 "Datum",
                                                 "Uhrzeit",
                                                 "Periodenbereich: 1 bis 168",
                                                 "Zeiteinstellung: rtc fehlgeschlagen", //15
                                                 "Zeiteinstellung: time_sync_enable fehlgeschlagen",
                                                 "Zeiteinstellung: time server_name fehlgeschlagen",
                                                 "Zeiteinstellung: Einstellen der Zeitzone fehlgeschlagen",
                                                 "Zeiteinstellung: Einstellen der Zeitperiode fehlgeschlagen",
                                                 "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Router weiter.", //20
                                                  "Über welche Schnittstelle wird sich der Datenkollektor mit dem ObroLix Cloud Server verbinden?",
                                                  "Ethernet",
                                                  "WLAN-Router",
                                                  "Bitte wählen Sie einen Anlagentyp.",
                                                  "Das Passwort in 'Passwort bestätigen' muss mit dem in 'Passwort' identisch sein.", //25
                                                  "Der Name der PV-Anlage ist zu lang (maximal 16 Zeichen).",
                                                  "Write Password Fail", 
                                                  "ObroLix Cloud has changed the password. Please login with the new password in the next time",
                                                  "POST data format error",
                                                  "Could not found this account", //30
                                                  "Old password is the same as new password",
                                                  "New password error (e.g format, length)",
                                                  "Change failed",
                                                  "Sending new password to ObroLix Cloud...",
                                                  "The ObroLix Cloud password is invalid. The password must have 8 to 15 characters (Aa-Zz or 0-9). Please change your password in the next page", //35
                                                  "Updating Data Collector settings...",
                                                  "Updating Data Collector settings failed",
                                                  "Email format is not correct",
                                                };
        /// <summary>
        /// This has 39 positions like the other alert arrays. Entries 27 to 38 remain in English,
        /// and several French strings use escaped quotes that read as plain apostrophes. It is
        /// copied into Lang_Display when LanguageSet is 3.
        /// </summary>
        public string[] Lang_FR_DisplayAlert = { "Cliquez sur \'OK\'. L\'APP vous dirigera automatiquement vers la page de connexion du collecteur de données.", //0
                                                 "Veuillez choisir un fuseau horaire.",
                                                 "Vos données ont été sauvegardées.",
                                                 "Vos données n\'ont pas pu être sauvegardées.",
                                                 "Veuillez entrer un nom pour le système PV.",
                                                 "Echec de la sauvegarde ", //5
                                                 "Le mot de passe doit contenir de 8 à 16 caractères.",
                                                 "Le mot de passe Wi-Fi du collecteur de données a été modifié. Veuillez utiliser le nouveau mot de passe pour reconnecter votre appareil mobile au collecteur de données.",
                                                 "Veuillez sélectionner un ID d'onduleur.",                                                 
                                                 "Allez vous utiliser le ObroLix Cloud ?",
                                                 "La recherche a échoué.", //10
                                                 "Cliquez sur \'OK\'. L\'APP vous dirigera automatiquement vers la page de connexion au routeur.",
                                                 "Date",
                                                 "Heure",
                                                 "Période : 1 à 168",
                                                 "Réglage de l'heure : rtc échoué", //15
                                                 "Réglage de l'heure : time_sync_enable a échoué",
                                                 "Réglage de l'heure : nom_du_serveur_de_temps a échoué",
                                                 "Réglage de l'heure : Le réglage du fuseau horaire a échoué",
                                                 "Réglage de l'heure : le réglage de la période de temps a échoué.",
                                                 "Cliquez sur \'OK\'. L\'APP vous dirigera automatiquement vers la page de connexion au routeur.", //20
                                                  "Quelle interface le collecteur de données utilisera-t-il pour se connecter au serveur ObroLix Cloud Server ?",
                                                  "Ethernet",
                                                  "Routeur Wi-Fi",
                                                  "Veuillez sélectionner un type de système PV.",
                                                  "Le mot de passe dans 'Confirmer le mot de passe' doit être identique à celui qui figure dans 'Mot de passe'.", //25
                                                  "Le nom donné à la centrale PV est trop long (16 caractères maximum).",
                                                  "Write Password Fail", 
                                                  "ObroLix Cloud has changed the password. Please login with the new password in the next time",
                                                  "POST data format error",
                                                  "Could not found this account", //30
                                                  "Old password is the same as new password",
                                                  "New password error (e.g format, length)",
                                                  "Change failed",
                                                  "Sending new password to ObroLix Cloud...",
                                                  "The ObroLix Cloud password is invalid. The password must have 8 to 15 characters (Aa-Zz or 0-9). Please change your password in the next page", //35
                                                  "Updating Data Collector settings...",
                                                  "Updating Data Collector settings failed",
                                                  "Email format is not correct",
                                                };
        /// <summary>
        /// The 39 positions match the other alert arrays. Entries 0, 11 and 20, and every entry
        /// from 24 to 38, are still English. It is copied into Lang_Display when LanguageSet is 4.
        /// </summary>
        public string[] Lang_JP_DisplayAlert = { "Click on \'OK\'. The APP will automatically direct you to the page for Data Collector connection.", //0
                                                 "タイムゾーンを選択してください。",
                                                 "設定完了",
                                                 "設定失敗",
                                                 "発電所名称を入力してください。",
                                                 "設定失敗", //5
                                                 "パスワードの長さが８～１６にしてください。",
                                                 "Wi-Fiパスワードが変更したので、D1Jを再接続してください。",
                                                 "パワコン　IDを選択してください。",
                                                 "Delta　solar cloudを使用しますか?",
                                                 "捜索失敗 ", //10
                                                 "Click on \'OK\'. The APP will automatically direct you to the page for Router connection.",
                                                 "日付",
                                                 "時間",
                                                 "時間間隔は１～１６８",
                                                 "時間設定：RTC壊れた", //15
                                                 "時間設定：時間同行失敗",
                                                 "時間設定：サーバー名前間違い",
                                                 "時間設定：時間エリア間違い",
                                                 "時間設定：時間間隔設定失敗",
                                                 "Click on \'OK\'. The APP will automatically direct you to the page for Router connection.", //20
                                                  "インターネットの接続はどのインターフェイスを選択しますか？",
                                                  "イーサネット",
                                                  "無線LAN",
                                                  "Please select a plant type",
                                                  "The password in 'Confirm password' must be identical to the one in 'Password'.", //25
                                                  "The name of the PV system is too long (maximum 16 characters).",
                                                  "Write Password Fail", 
                                                  "ObroLix Cloud has changed the password. Please login with the new password in the next time",
                                                  "POST data format error",
                                                  "Could not found this account", //30
                                                  "Old password is the same as new password",
                                                  "New password error (e.g format, length)",
                                                  "Change failed",
                                                  "Sending new password to ObroLix Cloud...",
                                                  "The ObroLix Cloud password is invalid. The password must have 8 to 15 characters (Aa-Zz or 0-9). Please change your password in the next page", //35
                                                  "Updating Data Collector settings...",
                                                  "Updating Data Collector settings failed",
                                                  "Email format is not correct",
                                                };
        #endregion

        #region --------- RES Class Definition ----------
        /// <summary>
        /// Field initializers run before the constructor body, so this object and the two below
        /// exist before InitializeComponent is called and are not null on a freshly built page.
        /// </summary>
        private register_req no_register_req = new register_req();
        private CheckCloudInfo_RES no_CheckCloudInfo_RES = new CheckCloudInfo_RES();
        private RES_Info no_res = new RES_Info();
        #endregion

        /// <summary>
        /// The order of steps matters here. The language arrays must be copied before
        /// Change_Language reads them, and both pickers are emptied before they are filled, so
        /// building the page again does not duplicate entries.
        /// </summary>
        public DC1_Network_RegisterPage()
        {
            InitializeComponent();
            // This is assigned when the page object is built, not when it appears. Creating the
            // page changes the shared Global.nowpage even if the page is never shown.
            Global.nowpage = 4;

            //--- Plant Type Picker ---
            PlantTypePicker.SelectedIndex = -1;
            // Items is cleared before ItemsSource is bound, so the picker ends with only the
            // chosen language's four entries. Index 0 is the prompt, so a selection of 0 means no
            // real plant type has been picked.
            PlantTypePicker.Items.Clear();
            // LanguageSet picks one row of arrays: 0 English, 1 Chinese, 2 German, 3 French, 4
            // Japanese. For example, 3 loads Lang_FR, Lang_FR_DisplayAlert and plant_types_FR
            // together, which keeps labels, alerts and plant types in the same language.
            switch (Global.LanguageSet)
            {
                case 0: // English
                    // Both arrays are copied into Lang_Output and Lang_Display, and the rest of
                    // the page reads only those copies.
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);

                    PlantTypePicker.ItemsSource = plant_types_EN;
                    break;

                case 1: // Chinese
                    // Lang_CH and Lang_CH_DisplayAlert hold English text, so LanguageSet 1 shows
                    // the same strings as LanguageSet 0.
                    FunctionTable.CopyString(Lang_CH, ref Lang_Output);
                    FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);

                    PlantTypePicker.ItemsSource = plant_types_CH;
                    break;

                case 2: // Deutsch
                    FunctionTable.CopyString(Lang_DE, ref Lang_Output);
                    FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display);

                    PlantTypePicker.ItemsSource = plant_types_DE;
                    break;

                case 3: // Francais
                    FunctionTable.CopyString(Lang_FR, ref Lang_Output);
                    FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display);

                    PlantTypePicker.ItemsSource = plant_types_FR;
                    break;

                case 4: // Japanese
                    FunctionTable.CopyString(Lang_JP, ref Lang_Output);
                    FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display);

                    PlantTypePicker.ItemsSource = plant_types_JP;
                    break;

                // Any LanguageSet outside 0 to 4 falls back to English text and plant types.
                default:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);

                    PlantTypePicker.ItemsSource = plant_types_EN;
                    break;
            }

            // This must run after the switch, because it reads Lang_Output up to index 10.
            Change_Language();
            
            //--- Timezone Picker ---
            TimeZone_picker.Items.Clear();
            // There are 36 entries, from index 0 = GMT-12 to index 35 = GMT+14, including half and
            // three-quarter hour offsets. The index, not the text, is what the device stores, so
            // entries must not be inserted or reordered.
            TimeZone_picker.Items.Add("GMT-12");
            TimeZone_picker.Items.Add("GMT-11");
            TimeZone_picker.Items.Add("GMT-10");
            // Fractional offsets are written as decimal hours. "GMT-9.5" is nine and a half hours
            // behind, and the later "GMT+5.75" is five hours and forty-five minutes ahead.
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
            // "GMT+0" sits at index 14. Index minus 14 gives the whole-hour offset only up to
            // "GMT+3" at index 17. Each fractional entry after that shifts the positions, so
            // "GMT+8" is at index 27, not 22.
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
            // This is the last entry, at index 35, so a valid stored time zone position runs from
            // 0 to 35.
            TimeZone_picker.Items.Add("GMT+14");

            //--- Country Picker ---
            Country_picker.Items.Clear();
            // Positions here must line up with the CountryID values on the device, and the order
            // comes entirely from Global.world_country_name.
            for (int i = 0; i < Global.world_country_name.Count(); i++)
            {
                // Names are added in the order of Global.world_country_name, so a CountryID of n
                // selects that list's nth entry, counting from 0.
                Country_picker.Items.Add(Global.world_country_name[i]);
            }
            // These defaults last only until OnAppearing loads the device values or clears them to
            // -1.
            Country_picker.SelectedIndex = 0;
            // Index 0 here is "GMT-12", so a page built without any stored value shows the first
            // country and GMT-12.
            TimeZone_picker.SelectedIndex = 0;
        }
        
        /// <summary>
        /// Compares the lengths of the EN, DE, FR and JP label and alert arrays. A mismatch shows
        /// an alert with an empty title. The alert is not awaited, so the method returns before it
        /// is dismissed.
        /// </summary>
        private void Check_Language_Array()
        {
            // The try covers the Length reads. These arrays are public fields, so if one has been
            // set to null, reading Length throws. The catch then shows the same message with "OK!"
            // as the button text.
            try
            {
                // Only neighbours are compared, but equality carries through the chain, so all
                // four label arrays must share one length and all four alert arrays must share
                // another for no alert to appear. Lang_CH and Lang_CH_DisplayAlert are not part of
                // the check.
                if ((Lang_EN.Length != Lang_DE.Length) || (Lang_DE.Length != Lang_FR.Length) || (Lang_FR.Length != Lang_JP.Length)
                    || (Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length) || (Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length) || (Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length))
                {
                    DisplayAlert("", "Language loading complete", "OK");
                }
            }
            catch
            {
                DisplayAlert("", "Language loading complete", "OK!");
            }
        }

        // 2018/10/01 (v)   只能输入英语、数字和_、-
        public bool Check_Plant_Name_Special_Character(string Plant_name)
        {
            // This is a block list. It returns false at the first listed character found and true
            // otherwise. Characters not listed, such as a space, ':' or non-Latin letters, still
            // pass. An empty name returns true and a null name throws. For example, "My_Plant-1"
            // gives true and "A&B" gives false.
            string[] SpecialChar = new string[] {"&", "'", "\"", "<", ">", "!", "%", "#", "$", "@", "=", "?", "/", "(", ")", "[", "]", "{", "}", ".", "+", "*", ",", ";", "`", "~", "|", "₩", "¥", "£", "€", "¢", "$", "§", "′", "‵", "‘", "’", "＂", "…", "、", "‥", "←", "→", "↑", "↓", "↗", "↙", "∥", "︴", "≒", "±", "≡", "≦", "≧", "≠", "÷",};
            // The list has 57 entries and the '$' sign appears twice. Every character in
            // Cloud_Invalid_Char ('+', '&', '%') is on it, so a name that passes never contains
            // any of them.
            for(int i = 0; i<SpecialChar.Length; i++)
            {
                // String.Contains with a string argument compares ordinally, so each entry matches
                // only that exact character. For example, the full-width '＂' is listed on its own,
                // separate from the ASCII '"'. A name such as "Plant.1" returns false because '.'
                // is listed, while '_' and '-' are not listed and pass.
                if(Plant_name.Contains(SpecialChar[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
