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

using Modbusbutton3.Report_DB_Page;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC1_Network_RegisterPage : ContentPage
    {
        int ScreenWidth;
        bool Is_Doing_Register = false;
        bool Is_Running_Register = false;
        byte retry_register = 0; //若伺服器忙碌, retry
        string[] Lang_Output;
        string[] Lang_Display;
        Net_Info Net_Info_data;

        /// <summary>
        /// Reads Lang_Output by position 0 to 10, so every label array must keep that order.
        /// Indexes 11 and 12 are not used here.
        /// </summary>
        public void Change_Language()
        {
            UserAccount.Text = Lang_Output[0];
            email_Label.Text = Lang_Output[1];
            pw_Label.Text = Lang_Output[2];
            confirmpw_Label.Text = Lang_Output[3];
            PlantRegister.Text = Lang_Output[4];
            PlantName_Label.Text = Lang_Output[5];
            Country_Label.Text = Lang_Output[6];
            TimeZone_Label.Text = Lang_Output[7];
            Btn_set.Text = Lang_Output[8];
            Plant_label.Text = Lang_Output[9];

            // On iOS only the icon is set and the method returns, so Title is never set there.
            // Android gets the localized title at index 10, and other platforms get neither.
            if (Device.RuntimePlatform == "iOS")
            {
                Icon = "Network_Cloud_Register_Info_EN.png";
                return;
            }
            if (Device.RuntimePlatform == "Android")
            {
                Title = Lang_Output[10];            //Page Title
            }
        }

        string sn = "";

        /// <summary>
        /// '+' and '&amp;' are also the two characters Reg_SuccessTest_PostRequest percent-encodes
        /// in email and password.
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
        public string[] Lang_DE = { "Benutzerkonto", "E-Mail-Adresse:", "Passwort:", "Passwort bestätigen:",
                                    "PV-Anlage", "Name der PV-Anlage:", "Land:", "Zeitzone:", "INFORMATIONEN SPEICHERN", 
                                    "Anlagentyp:",
                                    "OBROLIX CLOUD",            //Page Title
                                    "Der DC1 wird in der ObroLix Cloud registriert …",
                                    "Plant name contains illegal special character, only _ and - are allowed"
                                  };
        public string[] Lang_FR = { "Compte utilisateur", "Adresse électronique :", "Mot de passe :", "Confirmez le mot de passe :",
                                    "Enregistrement de la centrale", "Nom du centrale PV :", "Pays :", "Fuseau horaire :", "ENREGISTREMENT DES INFORMATIONS", 
                                    "Type de système photovoltaïque :",
                                    "OBROLIX CLOUD",            //Page Title
                                    "Le DC1 est en cours d'enregistrement dans ObroLix ...",
                                    "Plant name contains illegal special character, only _ and - are allowed"
                                  };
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
        public string[] plant_types_DE = { "Wählen Sie einen Anlagentyp.", "Einspeisung ohne Leistungsmesser", "Einspesung mit Leistungsmesser", "Batteriespeicher mit Leistungsmesser" };
        public string[] plant_types_FR = { "Sélectionnez un type de centrale.", "Injection sans sonde de puissance", "Injection avec sonde de puissance", "Stockage à batteries avec sonde de puissance" };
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
        private register_req no_register_req = new register_req();
        private CheckCloudInfo_RES no_CheckCloudInfo_RES = new CheckCloudInfo_RES();
        private RES_Info no_res = new RES_Info();
        #endregion

        public DC1_Network_RegisterPage()
        {
            InitializeComponent();
            Global.nowpage = 4;

            //--- Plant Type Picker ---
            PlantTypePicker.SelectedIndex = -1;
            PlantTypePicker.Items.Clear();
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

            //--- Country Picker ---
            Country_picker.Items.Clear();
            // Positions here must line up with the CountryID values on the device, and the order
            // comes entirely from Global.world_country_name.
            for (int i = 0; i < Global.world_country_name.Count(); i++)
            {
                Country_picker.Items.Add(Global.world_country_name[i]);
            }
            // These defaults last only until OnAppearing loads the device values or clears them to
            // -1.
            Country_picker.SelectedIndex = 0;
            TimeZone_picker.SelectedIndex = 0;
        }
        
        /// <summary>
        /// Compares the lengths of the EN, DE, FR and JP label and alert arrays. A mismatch shows
        /// an alert with an empty title. The alert is not awaited, so the method returns before it
        /// is dismissed.
        /// </summary>
        private void Check_Language_Array()
        {
            try
            {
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
        protected async override void OnAppearing()
        {            
            // This is reset on every appearance, before anything is awaited, so a result from an
            // earlier visit is not seen.
            register_succeed_flag = -1;
            base.OnAppearing();

            bool Is_Success = false;
            // Only the stored value placed in Is_Success drives the branch below. The return value
            // kept in ans is never read.
            Boolean ans = CrossSettings.Current.TryGetValue("Write_Data_Finish", out Is_Success);
            if (Is_Success == true)
            {
                // 獲取Rst狀態
                Boolean Rst = CrossSettings.Current.TryGetValue("ISModbusTimeout", out Is_Success);

                // The fields are filled from the device only when that stored value is true and
                // the call returned false. Every other combination clears them in the else branch.
                if (Is_Success == true && Rst == false)
                {
                    // This call is not awaited. It runs alongside test_inverter, its result is
                    // dropped, and an exception it throws is never observed here.
                    test_internet(); //控制項更新至網路連線中訊息
                    // test_inverter returns 1 for a failed status, a timeout or an unreadable
                    // reply. Only a reply whose RES_Code is 0 is logged as off.
                    int internet_success = await test_inverter();  //控制項更新至自動搜尋中訊息
                    if (internet_success == 0) Debug.Write("網路為OFF狀態");
                    else Debug.Write("網路為ON狀態");
                    try
                    {
                        CloudInfo_req No_CloudInfoData = Global.MBmaster.Get_CloudInfo();
                        email_Entry.Text = No_CloudInfoData.ObroLix_Email;
                        pw_Entry.Text = No_CloudInfoData.ObroLix_Password;
                        // The stored password fills both boxes, so a loaded account already
                        // matches its confirmation.
                        confirmpw_Entry.Text = No_CloudInfoData.ObroLix_Password;
                        PlantName_Entry.Text = No_CloudInfoData.NameInCloud;
                        // CountryID and TimezoneID are positions in the picker lists built in the
                        // constructor, so reordering either list shifts what every stored value
                        // selects. With the time zone list, ID 14 selects "GMT+0" and ID 27
                        // selects "GMT+8".
                        Country_picker.SelectedIndex = No_CloudInfoData.CountryID;
                        TimeZone_picker.SelectedIndex = No_CloudInfoData.TimezoneID;

                        // Check NetInfo
                        Net_Info_data = Global.MBmaster.Get_NetInfo();
                    }
                    catch
                    {
                        // Any failure while reading the device rebuilds the link and tells the
                        // user to retry. It then leaves every text field empty and both pickers
                        // with no selection (-1).
                        Global.Rebuild_Physical_Link(false);
                        await DisplayAlert("Alert", Global.AP_retry_msg, "OK");
                        email_Entry.Text = "";
                        pw_Entry.Text = "";
                        confirmpw_Entry.Text = "";
                        PlantName_Entry.Text = "";
                        Country_picker.SelectedIndex = -1;
                        TimeZone_picker.SelectedIndex = -1;
                    }
                }
                else
                {
                    email_Entry.Text = "";
                    pw_Entry.Text = "";
                    confirmpw_Entry.Text = "";
                    PlantName_Entry.Text = "";
                    Country_picker.SelectedIndex = -1;
                    TimeZone_picker.SelectedIndex = -1;
                }
                // This runs only when the "Write_Data_Finish" read yielded true.
                Check_Language_Array();
            }
        }

        public async Task<CheckCloudInfo_RES> PostRequest_CheckCloudInfo()
        {
            //0. Post to Webserver
            HttpClient client = new HttpClient(new NativeMessageHandler());
            // The host comes from Global.Get_Host_Address(), with port 8082 and the script path
            // appended.
            Uri uri = new Uri(Global.Get_Host_Address() + ":8082/cgi-bin/CheckCloudInfo.sh");

            string s = "{\"Acc\":\"" + email_Entry.Text;
            StringContent content = new StringContent(s, System.Text.Encoding.GetEncoding("utf-8"), "application/json");
            // The 30 second limit also bounds how long the user waits when the collector does not
            // answer.
            client.Timeout = TimeSpan.FromSeconds(30);//5 -> 30

            string text;
            HttpResponseMessage response = await client.PostAsync(uri, content);
            if (response.IsSuccessStatusCode)
            {
                text = await response.Content.ReadAsStringAsync();
                // Every backslash is removed before parsing. This turns escaped quotes in the
                // reply into plain JSON, but it also drops any backslash that belongs to a value.
                text = text.Replace("\\", "");

                //Parse Json
                CheckCloudInfo_RES res = Newtonsoft.Json.JsonConvert.DeserializeObject<CheckCloudInfo_RES>(text);

                return res;
            }
            else
            {
                // This returns null only for a non-success status. There is no try here, so
                // timeouts and connection errors from PostAsync throw to the caller.
                return null;
            }
        }
        public async Task<register_req> PostRequest_GetRegInfo()
        {
            //0. Post to Webserver
            HttpClient client = new HttpClient(new NativeMessageHandler());
            // Unlike the other requests, this one targets the loopback address, which is the
            // mobile device itself, not Global.Get_Host_Address().
            Uri uri = new Uri("http://127.0.0.1:8082" + "/cgi-bin/get_info.sh");
            
            string s = "{\"register_req\" : [{}]}";
            StringContent content = new StringContent(s, System.Text.Encoding.GetEncoding("utf-8"), "application/json");
            client.Timeout = TimeSpan.FromSeconds(30);//5 -> 30

            string text;
            HttpResponseMessage response = await client.PostAsync(uri, content);

            if (response.IsSuccessStatusCode)
            {
                text = await response.Content.ReadAsStringAsync();
                text = text.Replace("\\", "");

                //Parse Json
                register_req res = Newtonsoft.Json.JsonConvert.DeserializeObject<register_req>(text);

                return res;
            }
            else
            {
                return null;
            }
        }
        //檢查網路通路性
        public async Task<int> test_inverter()
        {
            //0. Post to Webserver
            HttpClient client = new HttpClient(new NativeMessageHandler());
            // This uses the same host and port as the other collector scripts. The empty body
            // still goes out with a JSON content type.
            Uri uri = new Uri(Global.Get_Host_Address() + ":8082/cgi-bin/test_inverter.sh");

            string s = "";
            StringContent content = new StringContent(s, System.Text.Encoding.GetEncoding("utf-8"), "application/json");
            client.Timeout = TimeSpan.FromSeconds(30);//5 -> 30

            // The catch turns timeouts, connection errors and a reply that deserializes to null
            // into a return value of 1 plus a notification. A null reply fails on the RES_Code
            // read.
            try //20160907 防止ping不通會讓代碼死掉
            {
                string text;
                HttpResponseMessage response = await client.PostAsync(uri, content);

                if (response.IsSuccessStatusCode)
                {
                    text = await response.Content.ReadAsStringAsync();
                    text = text.Replace("\\", "");

                    //Parse Json
                    RES_Info res = Newtonsoft.Json.JsonConvert.DeserializeObject<RES_Info>(text);


                    // RES_Code is passed through unchanged. The caller treats 0 as off and any
                    // other value as on.
                    return res.RES_Code;
                }
                else
                {
                    return 1;
                }
            }
            catch (Exception exc)
            {
                Global.Mainpage_pop_Indicator_Notification("JSON", exc.ToString());
                return 1;
            }
        }

        //網路檢查
        public async Task<int> test_internet()
        {
            //0. Post to Webserver
            HttpClient client = new HttpClient(new NativeMessageHandler());
            Uri uri = new Uri(Global.Get_Host_Address() + ":8082/cgi-bin/test_internet.sh");

            string s = "";
            StringContent content = new StringContent(s, System.Text.Encoding.GetEncoding("utf-8"), "application/json");
            client.Timeout = TimeSpan.FromSeconds(30);//5 -> 30

            string text;
            // There is no try here, so a timeout or connection failure throws out of this method.
            HttpResponseMessage response = await client.PostAsync(uri, content);

            if (response.IsSuccessStatusCode)
            {
                text = await response.Content.ReadAsStringAsync();
                text = text.Replace("\\", "");

                //Parse Json
                RES_Info res = Newtonsoft.Json.JsonConvert.DeserializeObject<RES_Info>(text);
                // An empty reply deserializes to null and throws on this read.
                return res.RES_Code;
            }
            else
            {
                // A non-success status gives the same 1 that test_inverter uses for its failures.
                return 1;
            }
        }

        /// <summary>
        /// Returns the reply body whatever the HTTP status, or null after any exception. The
        /// exception is shown as a notification first.
        /// </summary>
        private async Task<string> Reg_SuccessTest_PostRequest(string URL, string email, string password, string pltnm, string sn)
        {
            try
            {
                // This request uses the default handler, not NativeMessageHandler like the
                // requests above.
                var client = new System.Net.Http.HttpClient(); client.Timeout = TimeSpan.FromSeconds(30);
                
                // In a form body, '+' decodes as a space and '&' starts a new field, so both are
                // percent-encoded in email and password. For example, "a+b&c" becomes "a%2bb%26c".
                // Every other character, including '%', goes through unchanged.
                password = password.Replace("+", "%2b");
                password = password.Replace("&", "%26");
                email = email.Replace("+", "%2b");
                email = email.Replace("&", "%26");
                // pltnm and sn are inserted without encoding. The plant name check rejects '&',
                // '+' and '%', so a name that passed it cannot split or alter the form fields.
                string registry = "sn=" + sn + "&username=" + email + "&password=" + password + "&name=" + pltnm + "&_flag=1";
                // A null encoding makes StringContent fall back to UTF-8.
                StringContent content = new StringContent(registry, null, "application/x-www-form-urlencoded");

                var response = await client.PostAsync(URL, content);

                var responseString = await response.Content.ReadAsStringAsync();
                return responseString;
            }
            catch (Exception exc)
            {
                Global.Mainpage_pop_Indicator_Notification("JSON", exc.ToString());
                return null;
            }
        }
        /// <summary>
        /// URL is where the request is sent; url is only the value written into the &lt;url&gt;
        /// element. Returns the reply body whatever the HTTP status, or null after any exception.
        /// </summary>
        private async Task<string> PostRequest_Set_Net_Info(string URL, string url, string Interface, string Protocol, string IP_addr, string Subnet_Mask, string Gateway_IP, string DNS1, string DNS2)
        {
            try
            {
                //0. Post to Webserver
                HttpClient client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(30);//5 -> 30

                // Values are concatenated without XML escaping, so each must be free of '<' and
                // '&' for the body to stay well-formed XML.
                string registry = @"<Registry><url>" + url + "</url><LANPort>" + Interface + "</LANPort><SetServer_BottonRate>0</SetServer_BottonRate>" +
                          "<IP>" + IP_addr + "</IP><Mask>" + Subnet_Mask + "</Mask><Gateway>" + Gateway_IP + "</Gateway>" +
                          "<Network>" + Protocol + "</Network><dns1>" + DNS1 + "</dns1><dns2>" + DNS2 + "</dns2></Registry>";
                // Both the target and the full body, including addresses and DNS servers, go to
                // debug output.
                Debug.Write(URL);
                Debug.Write(registry);

                StringContent content = new StringContent(registry, null, "application/xml");

                var response = await client.PostAsync(URL, content);

                var responseString = await response.Content.ReadAsStringAsync();
                return responseString;
            }
            catch { return null; }
        }

        // 2018/10/01 (v)   只能输入英语、数字和_、-
        public bool Check_Plant_Name_Special_Character(string Plant_name)
        {
            // This is a block list. It returns false at the first listed character found and true
            // otherwise. Characters not listed, such as a space, ':' or non-Latin letters, still
            // pass. An empty name returns true and a null name throws. For example, "My_Plant-1"
            // gives true and "A&B" gives false.
            string[] SpecialChar = new string[] {"&", "'", "\"", "<", ">", "!", "%", "#", "$", "@", "=", "?", "/", "(", ")", "[", "]", "{", "}", ".", "+", "*", ",", ";", "`", "~", "|", "₩", "¥", "£", "€", "¢", "$", "§", "′", "‵", "‘", "’", "＂", "…", "、", "‥", "←", "→", "↑", "↓", "↗", "↙", "∥", "︴", "≒", "±", "≡", "≦", "≧", "≠", "÷",};
            for(int i = 0; i<SpecialChar.Length; i++)
            {
                if(Plant_name.Contains(SpecialChar[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
