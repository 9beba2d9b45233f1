/*
 * Builds and localizes the screen for registering an account and a plant. The constructor picks
 * one of five language tables from Global.LanguageSet and fills Lang_Output and Lang_Display from
 * it. Change_Language then writes Lang_Output onto the XAML controls by fixed index. After that
 * the constructor fills and presets the no/yes choices, the device-type choice, the model picker
 * and a fixed list of time zones, sizes them per platform, and finally calls Registration_Events.
 * Every text array is positional, so an index must mean the same thing in every language and in
 * every place that reads it. test_internet sends one web request and returns the HTTP status or 0,
 * and Check_Language_Array raises an alert when table lengths differ.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Plugin.Connectivity;
using System.Net;
using System.IO;
using Newtonsoft.Json; //使用json
using Rg.Plugins.Popup;//滑動選單
using System.Threading;
using System.Threading.Tasks;
using Plugin.Settings;
using System.Linq;

namespace Modbusbutton3
{
    public partial class DC1_RegisterPage : ContentPage
    {

        #region language_define...
        /// <summary>
        /// English label and placeholder texts, read only by position through Lang_Output. Entries
        /// 0 to 23 go to labels, entries and the page title in Change_Language, 24 and 25 become
        /// the device-type choices, 26, 29 and 30 are more labels, and 27 and 28 become the no/yes
        /// choices. Every other Lang_ table must keep the same 33 entries in the same order, or a
        /// control shows the wrong text or an index throws IndexOutOfRangeException.
        /// </summary>
        public string[] Lang_EN = { "*User name:", "First Name", "Last Name", "*Email:", "your email address", "*Password:", "8 to 15 chars (Aa-Zz;0-9)", "*Confirm password:", "8 to 15 chars (Aa-Zz;0-9)", "Do you want to use ObroLix Cloud?", "*Plant name:", "1 to 16 chars ", "*Model:",  "*Country:", "*Location:", 
            "Get current GPS location", "Manual", "*Latitude:", "S (-90° to +90°) N", "*Longitude:", "W (-180° to +180°) E",
            "REGISTRATION", "REGISTER",
            "Select a country", "Inverter", "Data collector","Please select the device type to which you want to connect:",
            "No", "Yes",
            "*Plant type:", "*Time Zone:", "Updating settings", "Updating registration information in inverter"};

        /// <summary>
        /// Chinese table in the Lang_EN order, chosen when Global.LanguageSet is 1; some slots keep
        /// English text but still hold their position.
        /// </summary>
        public string[] Lang_CH = { "*使用者名稱:", "名字", "姓氏", "*電子郵件:", "你的電子郵件", "*密碼:", "8到15字元(Aa-Zz;0-9)", "*確認密碼:", "8到15字元(Aa-Zz;0-9)", "您想使用ObroLix雲端嗎？", "*案場名稱:", "1到16字元", "*型號:", "*國別:", "*位置:",
            "取得定位", "手動", "*緯度:", "S(-90~90)N", "*經度:", "W(-180~180)E" ,
            "註冊", "註冊",
             "選擇國別", "逆變器", "Data collector","Please select your device to continue:",
            "No", "Yes" ,
            "*案場類別:", "*時區:", "更新設定中", "更新逆變器註冊資料"};

        /// <summary>
        /// German table in the Lang_EN order, chosen when Global.LanguageSet is 2.
        /// </summary>
        public string[] Lang_DE = {"Benutzername", "Vorname", "Nachname", "E-Mail", "Ihre E-Mail-Adresse", "Passwort:", "8 bis 15 Zeichen (Aa-Zz oder 0-9)", "Passwort bestätigen", "8 bis 15 Zeichen (Aa-Zz oder 0-9)", "Möchten Sie die ObroLix Cloud verwenden?", "Name der PV-Anlage:", "1 bis 16 Zeichen ", "*Model:", "*Land:", "*Standort:",
            "Aktuellen GPS-Standort ermitteln", "Manuell", "Breitengrad", "S (-90° bis +90°) N", "Längengrad", "W (-180° bis +180°) O",
            "REGISTRIERUNG", "REGISTRIEREN",
            "Wählen Sie Ihr Land", "Wechselrichter", "Datenkollektor", "Bitten wählen Sie den Gerätetyp, mit dem Sie sich verbinden wollen.",
            "Nein", "Ja",
            "*Anlagentyp:", "*Zeitzone:",  "Einstellungen werden aktualisiert", "Registrierungsinformationen im Wechselrichter werden aktualisiert"};

        /// <summary>
        /// French table in the Lang_EN order, chosen when Global.LanguageSet is 3.
        /// </summary>
        public string[] Lang_FR = { "Nom d'utilisateur", "Prénom", "Nom", "Courriel" , "votre adresse électronique", "Mot de passe", "8 à 15 caractères (Aa-Zz ou 0-9)", "Confirmez le mot de passe :", "8 à 15 caractères (Aa-Zz ou 0-9)", "Allez-vous utiliser ObroLix Cloud?", "Nom de la centrale PV:", "1 à 16 caractères", "*Model:", "*Pays:", "*Localisation de la centrale:",
            "Obtenir la position GPS actuelle", "Manuel", "Latitude", "S (-90° à +90°) N", "Longitude", "O (-180° à +180°) E",
            "ENREGISTREMENT", "ENREGISTRER",
            "Choisissez le pays", "Onduleur", "Collecteur de données", "Veuillez sélectionner le type d'appareil auquel vous souhaitez vous connecter.",
            "Non", "Oui",
            "*Type de système photovoltaïque :", "*Fuseau horaire :", "Mise à jour des paramètres", "Mise à jour des informations d'enregistrement dans l'onduleur"};

        /// <summary>
        /// Japanese table, chosen when Global.LanguageSet is 4; its line breaks differ from the
        /// others, but it holds the same 33 positions in the same order.
        /// </summary>
        public string[] Lang_JP = { "ユーザ名:", "なまえ", "みょうじ", "電子メールアドレス:", "電子メールアドレス", "パスワード:", "8-15文字(Aa-Zzまたは0-9)", "パスワードの確認:", "8-15文字(Aa-Zzまたは0-9)", "ObroLixクラウドを使用しますか？", "*発電所名:", "1-16文字 ", "*型番:",
            "*国名:", "*所在地", "取得" , "説明書", "*緯度:", "S(-90°から+90°)N" , "*軽度:", "W(-180°から+180°)E",  "登録", "登録",  "国名の選択", "パワコン", "データコレクタ", "接続したい装置を選択してください。",
            "いいえ", "はい" ,"*Plant type:", "*Time Zone:",  "Updating settings", "Updating registration information in inverter"};

        /// <summary>
        /// English alert and message texts, placed into Lang_Display by the constructor and reached
        /// only by position. Here index 0 is the email-already-used text, 1 the password mismatch
        /// and 3 the general registration failure. Inserting or removing an entry shifts every
        /// message after it, so the same change must be made at the same place in all five alert
        /// tables.
        /// </summary>
        public string[] Lang_EN_DisplayAlert = { "The email address you entered is already being used",
            "Your inputs in \"Password\" and \"Confirm password\" must be the same.", "The plant name is already in use.",
            "Registration failed", "The username must have 3 to 16 characters (Aa-Zz or 0-9).", "Wrong email length", "Invalid email address",
            "The password must have 8 to 15 characters (Aa-Zz or 0-9).", "Invalid password",
            "Please select \"Yes\" or \"No\".","Please choose the country name if you want to connect to ObroLix Cloud.",
            "Please choose the model name if you want to connect to ObroLix Cloud.", "The name of the installation must have 1 to 16 characters.",
            "Plant name format error : use only Aa-Zz or 0-9 or - _ ","No GPS signal", "Your inputs in \"Password\" and \"Confirm password\" must be the same.",
            "Click on \'OK\'. The APP will automatically direct you to the page for Router connection.",

            "Gender error",
            "First name error",
            "Family name error",
            "Email address error",
            "Password length error",
            "Email address is already used.",
            "Plant name error",
            "Country error",
            "Latitude error",
            "Longitude error",
            "Plant cannot be created.",
            "Password must contain at least one letter.",
            "Password must contain at least one digit.",
            "Password must contain at least one special character.",
            "Upload format error",
            "Click on \'OK\'. The APP will automatically direct you to the page for Router connection.",

            "Tap the \"Get current location\" button to determine your current location via GPS.", "Get Location Success",
            "Location determination failed. Check your GPS connection and try again.",

            "Would you like the App to guide you through the initial installation? \n\nYes:\n After registration, the App starts the installation process. (Select this option if you want to set up a device immediately after registration) \n\nNo:\n After registration you will be redirected from the app to the login page. (Choose this if you only want to create one account)\n",

            "Please select a plant type", "Select the time zone.", 
            "Select the 'Location' yes or no. If yes, press the button on the right to get your position",
            "Select the device type you want to use.", "Click on \'OK\'. The APP will automatically direct you to the page for Inverter connection.",
            "Due to the security settings of network connection, the firmware of this inverter needs to be upgraded. Please upgrade your inverter on the next page.",
            "Password can not contain & or +", "Plant name contains illegal special character, only _ and - are allowed",
        "Get location failed. Please press the button \'XXX\' to get your location information",
        "Location determination failed. Please check both settings in the setting page first:\n(1)the GPS function is turned ON,\n(2)the 'Location' permission of ObroLix APP is allowed."
        };
        /// <summary>
        /// Chinese alert texts in the English alert order; several slots keep English text but
        /// still occupy their index.
        /// </summary>
        public string[] Lang_CH_DisplayAlert = { "您輸入的電子郵件地址已被註冊",
            "密碼與確認密碼不符", "案場名稱重複",
            "註冊失敗","用戶名格式錯誤","錯誤的電子郵件長度","無效的郵件地址",
            "錯誤的密碼長度","無效的密碼",
            "請選擇是或否", "如果您想連接到ObroLix Cloud，請選擇國家",
            "如果您想連接到ObroLix Cloud，請選擇地區名稱","案場名稱長度錯誤",
            "案場名稱格式錯誤","無GPS訊號" ,"您在“密碼”和“確認密碼”中的輸入不匹配。",
            "Click on \'OK\'. The APP will automatically direct you to the page for Router connection.",

            "性別錯誤",
            "名字錯誤",
            "姓名錯誤",
            "電子郵件地址錯誤",
            "密碼長度錯誤",
            "電子郵件地址已被使用",
            "案場名稱錯誤",
            "國別錯誤",
            "緯度錯誤",
            "經度錯誤",
            "案場不能創建。",
            "密碼必須包含至少一個字母。",
            "密碼必須至少包含一位數字。",
            "密碼必須至少包含一個特殊字符。",

            "上傳格式錯誤",
            "Click on \'OK\'. The APP will automatically direct you to the page for Router connection.",

            "請按'取得定位'按鈕獲取GPS位置", "獲得位置成功", "無法獲取位置，請打開GPS並稍後重試",

            "Would you like the App to guide you through the initial installation? \n\nYes:\n After registration, the App starts the installation process. (Select this option if you want to set up a device immediately after registration) \n\nNo:\n After registration you will be redirected from the app to the login page. (Choose this if you only want to create one account)\n",

             "請選擇案場類別", "Select the time zone.", "Select the 'Location' yes or no. If yes, press the button on the right to get your position",
            "Select the device type you want to use.", "Click on \'OK\'. The APP will automatically direct you to the page for Inverter connection.",
            "Due to the security settings of network connection, the firmware of this inverter needs to be upgraded. Please upgrade your inverter on the next page.",
            "Password can not contain & or +", "Plant name contains illegal special character, only _ and - are allowed",
        "Get location failed. Please press the button \'XXX\' to get your location information",
        "Location determination failed. Please check both settings in the setting page first:\n(1)the GPS function is turned ON,\n(2)the 'Location' permission of ObroLix APP is allowed."
        };
        /// <summary>
        /// German alert texts in the English alert order, selected together with Lang_DE.
        /// </summary>
        public string[] Lang_DE_DisplayAlert = { "Die von Ihnen eingegeben E-Mail-Adresse wird schon verwendet.",
            "Ihre Eingaben unter \"Passwort\" und \"Passwort bestätigen\" müssen exakt gleich sein!", "Der Anlagenname wird schon verwendet.",
            "Registrierung fehlgeschlagen", "Der Benutzername muss 3 bis 16 Zeichen (Aa-Zz oder 0-9) lang sein.", "Falsche E-Mail-Länge", "Ungültige E-Mail-Adresse",
                "Das Passwort muss 8 bis 15 Zeichen (Aa-Zz oder 0-9) lang sein.", "Ungültiges Passwort",
            "Bitte wählen Sie \"Ja\" oder \"Nein\".","Bitte wählen Sie ein Land, falls Sie die ObroLix Cloud verwenden möchten.",
            "Bitte wählen Sie ein Wechselrichter-Modell, falls Sie die ObroLix Cloud verwenden möchten.","Der Name der Anlage muss 1 bis 16 Zeichen lang sein.",
                "Formatfehler beim Anlagennamen : nur Aa-Zz oder 0-9 oder - _ verwenden","No GPS signal", "Ihre Eingaben unter \"Passwort\" und \"Passwort bestätigen\" müssen exakt gleich sein!" ,
            "Klicken Sie auf \'OK\'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Router weiter.",

            "Fehler bei Anrede",
            "Fehler bei Vorname",
            "Fehler bei Nachnamen",
            "Fehler bei E-Mail-Adresse",
            "Fehler bei Passwortlänge",
            "Die E-Mail-Adresse wird schon verwendet.",
            "Fehler bei Anlagenname",
            "Fehler bei Land",
            "Fehler bei Breitengrad",
            "Fehler bei Längengrad",
            "Anlage konnte nicht erstellt werden.",
            "Passwort muss mindestens einen Buchstaben enthalten.",
            "Das Passwort muss mindestens eine Ziffer enthalten.",
            "Das Passwort muss mindestens ein Sonderzeichen enthalten.",
            "Fehler bei Upload-Format",
            "Klicken Sie auf \'OK\'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Router weiter.",

            "Tippen Sie auf die Taste \"Aktuellen Standort ermitteln\", um Ihren aktuellen Standort über GPS zu ermitteln.","Ermittlung des Standorts erfolgreich.",
            "Ermittlung des Standorts fehlgeschlagen. Prüfen Sie Ihre GPS-Verbindung und versuchen Sie es erneut.",
            "Möchten Sie, dass die App Sie durch die Erstinstallation führt? \n\nJa:\n Nach der Registrierung startet die App den Installationsprozess. (Wählen Sie diese Option, wenn Sie nach der Registrierung sofort ein Gerät einrichten wollen) \n\nNein:\n Nach der Registrierung werden Sie von der App auf die Login-Seite geleitet. (Wählen Sie dies, wenn Sie nur ein Konto einrichten wollen)\n",

            "Bitte wählen Sie einen Anlagentyp.", "Wählen Sie die Zeitzone aus.",
            "Wählen Sie den 'Standort' ja oder nein. Wenn ja, drücken Sie den Knopf rechts, um Ihre Position zu erhalten.",
            "Wählen Sie den Gerätetyp, den Sie verwenden möchten.", "Klicken Sie auf \'OK\'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Wechselrichter weiter.",
            "Aufgrund der Sicherheitseinstellungen der Netzwerkverbindung muss die Firmware dieses Wechselrichters aktualisiert werden. Bitte aktualisieren Sie Ihren Wechselrichter auf der nächsten Seite.",
            "Password can not contain & or +", "Plant name contains illegal special character, only _ and - are allowed",
        "Get location failed. Please press the button \'XXX\' to get your location information",
        "Location determination failed. Please check both settings in the setting page first:\n(1)the GPS function is turned ON,\n(2)the 'Location' permission of ObroLix APP is allowed."
        };
        /// <summary>
        /// French alert texts in the English alert order, selected together with Lang_FR.
        /// </summary>
        public string[] Lang_FR_DisplayAlert = {  "L'adresse e-mail que vous avez saisie est déjà utilisée.",
                "Vos entrées dans \"Mot de passe\" et \"Confirmer mot de passe\" ne correspondent pas.", "Ce nom d'installation est déjà utilisé.",
              "Erreur d'enregistrement","Le nom d'utilisateur doit contenir de 3 à 16 caractères (Aa-Zz ou 0-9).","Longueur de l'adresse e-mail incorrect","Mauvaise adresse e-mail",
            "Le mot de passe doit contenir de 8 à 15 caractères (Aa-Zz ou 0-9).", "Mot de passe non valide",
            "Faites votre choix entre \"Oui\" ou \"Non\".","Si vous souhaitez utiliser le ObroLix Cloud, veuillez faire le choix du pays.",
            "Si vous souhaitez utiliser le ObroLix Cloud, veuillez selectionner le nom du modèle d'onduleur","Le nom de l'intallation doit avoir une longueur entre 1 et 16 caractères.",
             "Erreur de format dans le nom saisie. Utilisez uniquement Aa-Zz ou 0-9 ou  - _ ","No GPS signal", "Le mot de passe et celui de confirmation doivent être identique.",
             "Cliquez sur \'OK\'. L'APP vous dirigera automatiquement vers la page de connexion au routeur.",

            "Erreur de genre",
            "Erreur sur le prénom",
            "Erreur sur le nom de famille",
            "Erreur sur l'adresse mail",
            "Erreur sur la longueur du mot de passe",
            "Cette adresse mail est déjà utilisée",
            "Erreur sur le nom de l'installation",
            "Erreur sur le pays",
            "Erreur sur l'information de Latitude",
            "Erreur sur l'information de Longitude",
            "l'installation ne peux pas être créee.",
            "Le mot de passe doit contenir au moins un caractère.",
            "Le mot de passe doit contenir au moins un chiffre.",
            "Le mot de passe doit contenir au moins un caractère particulier",
            "Erreur sur le format de chargement",
            "Cliquez sur \'OK\'. L'APP vous dirigera automatiquement vers la page de connexion au routeur.",
            "Tapez sur le bouton \"Déterminer l'emplacement actuel\" pour déterminer votre position actuelle par GPS.","Obtention des informations de localisation avec succès",
            "La détermination de l'emplacement a échoué. Vérifiez votre connexion GPS et réessayez.",
            "Souhaitez-vous que l'application vous guide vers les étapes essentielles dans le cas d'une nouvelle installation? \nOui: après l'enregistrement, l'application lance le processus d'installation. (Sélectionnez cette option si vous souhaitez déclarer un appareil immédiatement après l'enregistrement) \nNon: après votre inscription, vous serez redirigé de l'application vers la page de connexion. (Choisissez cette option si vous ne souhaitez créer qu'un seul compte)",

            "Veuillez sélectionner un type de système PV.", 
            "Sélectionnez le fuseau horaire.","Entrer les informations portant sur la localisation ; oui ou non. Si oui, appuyez sur le bouton de droite pour obtenir votre position",
            "Sélectionnez le type d'appareil que vous souhaitez utiliser.", "Cliquez sur \'OK\'. L'APP vous dirigera automatiquement vers la page de connexion de l'onduleur.",
            "En raison de paramètres de sécurité pour la connexion au réseau, le micrologiciel de cet onduleur doit être mis à jour. Veuillez mettre à jour votre onduleur à la page suivante.",
            "Password can not contain & or +", "Plant name contains illegal special character, only _ and - are allowed",
        "Get location failed. Please press the button \'XXX\' to get your location information",
        "Location determination failed. Please check both settings in the setting page first:\n(1)the GPS function is turned ON,\n(2)the 'Location' permission of ObroLix APP is allowed."
        };
        /// <summary>
        /// Japanese alert texts in the English alert order, selected together with Lang_JP; the
        /// later slots hold English text at the same positions.
        /// </summary>
        public string[] Lang_JP_DisplayAlert = { "このメールアドレスは、すでに使用されています", "パスワードが一致しません" , "発電所重複",
            "登録に失敗しました。", "ユーザー名は、3～16文字(Aa-Zzまたは0-9)で設定ください。", "メールアドレスが長すぎます", "不正なメールアドレスです",
            "パスワードは、8字以上15字以内で設定ください。","無効なパスワードです", "「はい」または「いいえ」を選択してください。", "国を選択してください。", "パワコンの機種を選んでください。", "発電所名はX～Y文字でで設定ください。",
            "発電所名のフォーマットが正しくありません" , "緯度または経度のフォーマットエラー",  "パスワードが一致しません'"  ,
            "Click on \'OK\'. The APP will automatically direct you to the page for Router connection.",

            "あいさつ",
            "ファーストネームエラー",
            "ファミリー名エラー",
            "メールアドレス異常",
            "パスワード長エラー",
            "このメールアドレスは既に使われています",
            "発電所名エラー",
            "国設定エラー",
            "軽度誤差",
            "緯度誤差",
            "プラントは作成できない",
            "パスワードには1つ以上の文字含める必要があります",
            "パスワードには１つ以上の数字含める必要があります",
            "パスワードには１つ以上の特殊文字含める必要があります",
            "アップロード",
            "Click on \'OK\'. The APP will automatically direct you to the page for Router connection.",

            "ゲットのボタンをを押して、GPS位置を取得" ,  "位置の取得に成功しました。", "場所を取得できません",
            "Would you like the App to guide you through the initial installation? \n\nYes:\n After registration, the App starts the installation process. (Select this option if you want to set up a device immediately after registration) \n\nNo:\n After registration you will be redirected from the app to the login page. (Choose this if you only want to create one account)\n",

                "Please select a plant type", "Select the time zone.", "Select the 'Location' yes or no. If yes, press the button on the right to get your position",
            "Select the device type you want to use.", "Click on \'OK\'. The APP will automatically direct you to the page for Inverter connection.",
            "Due to the security settings of network connection, the firmware of this inverter needs to be upgraded. Please upgrade your inverter on the next page.",
            "Password can not contain & or +", "Plant name contains illegal special character, only _ and - are allowed",
        "Get location failed. Please press the button \'XXX\' to get your location information",
        "Location determination failed. Please check both settings in the setting page first:\n(1)the GPS function is turned ON,\n(2)the 'Location' permission of ObroLix APP is allowed."
        };
        /// <summary>
        /// English choices for PlantTypePicker. Entry 0 is a prompt text, not a type, and entries 1
        /// to 3 are the plant types. The other four arrays keep this order so that a selected index
        /// means the same type whatever the language.
        /// </summary>
        public string[] plant_types_EN = { "Select a Plant Type", "Feed-in without Power Meter", "Feed-in with Power Meter", "Battery Storage with Power Meter" };
        public string[] plant_types_CH = { "請選擇案場類別", "全量賣電", "餘量賣電", "儲能" };
        public string[] plant_types_DE = { "Bitte wählen Sie einen Anlagentyp.", "Einspeisung ohne Leistungsmesser", "Einspesung mit Leistungsmesser", "Batteriespeicher mit Leistungsmesser" };
        public string[] plant_types_FR = { "Veuillez sélectionner un type de système PV.", "Injection sans sonde de puissance", "Injection avec sonde de puissance", "Stockage à batteries avec sonde de puissance" };
        public string[] plant_types_JP = { "Select a Plant Type", "Totally Feed-in to Grid", "Self-Consumption", "Battery Storage" };
        #endregion
        private bool Need_Check_First_Installation = true;      //check first installation
        /// <summary>
        /// The characters '+', '&amp;' and '%' are kept in a list so that each typed character can
        /// be tested with Contains; the alert tables hold matching messages about &amp; and + in
        /// passwords and plant names.
        /// </summary>
        private List<char> Cloud_Invalid_Char = new List<char>() { '+', '&', '%' };
        private string gender_string = "";              //申請cloudacount 性別(空值代表用username)
        /// <summary>
        /// Filled once in the constructor from the table chosen by Global.LanguageSet and read only
        /// by index. It is null until that switch runs, so Change_Language and the choice lists
        /// must come after it.
        /// </summary>
        string[] Lang_Output;
        /// <summary>
        /// Filled in the same switch case as Lang_Output, so label texts and alert texts always
        /// come from the same language.
        /// </summary>
        string[] Lang_Display;
        bool Need_First_Installation;
        bool Is_Press_By_Manual;

        /// <summary>Puts the chosen language's texts (Lang_Output, by position) on the labels, entries and buttons.</summary>
        void Change_Language()
        {
            // Indices 24, 25, 27 and 28 are skipped here because the constructor gives them to the
            // device-type and no/yes choice controls instead of labels.
            register_username.Text = Lang_Output[0];
            username.Placeholder = Lang_Output[1];
            family_name.Placeholder = Lang_Output[2];
            register_email.Text = Lang_Output[3];
            reg_email.Placeholder = Lang_Output[4];
            register_pw.Text = Lang_Output[5];
            reg_pw.Placeholder = Lang_Output[6];
            register_pw2.Text = Lang_Output[7];
            reg_pw2.Placeholder = Lang_Output[8];
            MyDeltaSolar.Text = Lang_Output[9];
            plant_name_label.Text = Lang_Output[10];
            plant_name.Placeholder = Lang_Output[11];
            model_label.Text = Lang_Output[12];
            country_label.Text = Lang_Output[13];
            location1.Text = Lang_Output[14];
            Btn_Auto.Text = Lang_Output[15];
            Btn_Manual.Text = Lang_Output[16];
            lattext.Text = Lang_Output[17];
            latitude.Placeholder = Lang_Output[18];
            lontext.Text = Lang_Output[19];
            longitude.Placeholder = Lang_Output[20];
            // The page title comes from entry 21 and the register button from entry 22; in English
            // these are "REGISTRATION" and "REGISTER".
            Title = Lang_Output[21];
            Btn_RegPost.Text = Lang_Output[22];
            // Entry 23 becomes the country picker's Title, not one of its items.
            country_picker.Title = Lang_Output[23];
            select_device.Text = Lang_Output[26];
            Plant_label.Text = Lang_Output[29];
            TimeZone_Label.Text = Lang_Output[30];
        }
        /// <summary>
        /// Order matters here. Controls exist only after InitializeComponent. The language switch
        /// must fill Lang_Output before Change_Language and the choice lists read it.
        /// Registration_Events runs last, after every default selection is in place.
        /// </summary>
        public DC1_RegisterPage()
        {
            InitializeComponent();

            //Connect online server
            WebURL.URL = WebURL.online_server;//連線到cloud伺服器

            // Global.LanguageSet maps 0 to English, 1 to Chinese, 2 to German, 3 to French and 4
            // to Japanese. The default label sits with case 0, so any other value, such as 7 or
            // -1, also gets English and never leaves Lang_Output null.
            switch (Global.LanguageSet)
            {
                case 0:
                default:
                    // Each case fills both text tables and the plant-type choices from the same
                    // language, so labels, alerts and picker items never mix languages.
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output); FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    PlantTypePicker.ItemsSource = plant_types_EN;
                    break;
                case 1:
                    FunctionTable.CopyString(Lang_CH, ref Lang_Output); FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);
                    PlantTypePicker.ItemsSource = plant_types_CH;
                    break;
                case 2:
                    FunctionTable.CopyString(Lang_DE, ref Lang_Output); FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display);
                    PlantTypePicker.ItemsSource = plant_types_DE;
                    break;
                case 3:
                    FunctionTable.CopyString(Lang_FR, ref Lang_Output); FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display);
                    PlantTypePicker.ItemsSource = plant_types_FR;
                    break;
                case 4:
                    FunctionTable.CopyString(Lang_JP, ref Lang_Output); FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display);
                    PlantTypePicker.ItemsSource = plant_types_JP;
                    break;
            }
            Change_Language();

            // Both items come from Lang_Output, so index 0 is always entry 27 ("No" in English)
            // and index 1 is entry 28 ("Yes"), whatever the language shows as text.
            WantToCloudPicker.ItemsSource = new[] { Lang_Output[27], Lang_Output[28] };
            // Setting -1 before the real index makes the next assignment a change even when the
            // control already held that value. Anything that reacts to a change of SelectedIndex
            // therefore sees it.
            WantToCloudPicker.SelectedIndex = -1;
            // Index 1 selects Lang_Output[28], which is "Yes" in the English table.
            WantToCloudPicker.SelectedIndex = 1;    //"NO"


            // Same -1-then-value pattern; index 0 selects the first item the model picker holds.
            model_picker.SelectedIndex = -1;
            model_picker.SelectedIndex = 0;


            // Same two items as WantToCloudPicker: index 0 is Lang_Output[27] and index 1 is
            // Lang_Output[28].
            LocationRadioGroup.ItemsSource = new[] { Lang_Output[27], Lang_Output[28] };    //"NO"
            LocationRadioGroup.SelectedIndex = -1;
            // Index 1 preselects Lang_Output[28], the "Yes" text in English.
            LocationRadioGroup.SelectedIndex = 1;                               //預設GPS不啟動
            // Items is indexed directly, so these lines need the two-item ItemsSource above; with
            // fewer items they would throw.
            LocationRadioGroup.Items[0].FontSize = 10;   // define Option element size
            LocationRadioGroup.Items[1].FontSize = 10;
            // RuntimePlatform is compared with the literal names "Android" and "iOS". On any other
            // platform neither branch runs, and the widths from the XAML stay.
            if (Device.RuntimePlatform == "Android")// 須分Android和IOS
            {
                // Item 0 is wider than item 1 on both platforms: 90 against 70 here, and 120
                // against 80 on iOS.
                WantToCloudPicker.Items[0].WidthRequest = 90;
                WantToCloudPicker.Items[1].WidthRequest = 70;
                LocationRadioGroup.Items[0].WidthRequest = 90;
                LocationRadioGroup.Items[1].WidthRequest = 70;
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                WantToCloudPicker.Items[0].WidthRequest = 120;
                WantToCloudPicker.Items[1].WidthRequest = 80;
                LocationRadioGroup.Items[0].WidthRequest = 120;
                LocationRadioGroup.Items[1].WidthRequest = 80;
            }
            // A negative spacing pulls the two options 10 units closer than their requested
            // widths, so their layout boxes overlap.
            LocationRadioGroup.Spacing = -10;
            /************** ask user about Connected to which Device at 1st start. **************/
            Choose_DC1_H3A_Picker.ItemsSource = new[] { Lang_Output[24], Lang_Output[25] };
            // As above, -1 first, so restoring the saved choice counts as a change of selection.
            Choose_DC1_H3A_Picker.SelectedIndex = -1;
            // Settings.Choose_DC1_H3A is used directly as the index: 0 selects Lang_Output[24]
            // ("Inverter" in English), and 1 selects Lang_Output[25] ("Data collector").
            Choose_DC1_H3A_Picker.SelectedIndex = Settings.Choose_DC1_H3A; //依照settings的設定
            // Both device-type items get the same width of 170 on every platform, unlike the
            // no/yes choices above.
            Choose_DC1_H3A_Picker.Items[0].WidthRequest = 170;
            Choose_DC1_H3A_Picker.Items[1].WidthRequest = 170;
            if (Device.RuntimePlatform == "iOS")// 須分Android和IOS
            {
                // iOS buttons get a 45 by 40 size request. Android sets only widths of 90 and
                // keeps the default height.
                Btn_Auto.WidthRequest = 45;
                Btn_Manual.WidthRequest = 45;
                Btn_Auto.HeightRequest = 40;
                Btn_Manual.HeightRequest = 40;
            }
            else if (Device.RuntimePlatform == "Android")
            {
                Btn_Auto.WidthRequest = 90;
                Btn_Manual.WidthRequest = 90;
            }
            /************** ask user about Connected to which Device at 1st start. **************/

            /************** Set Time_Zone picker contents *************/
            TimeZone_picker.Items.Clear();
            // The Clear above removes any earlier items, so the list always holds exactly these 36
            // entries. An item's index follows its position: 0 is GMT-12, 14 is GMT+0 and 35 is
            // GMT+14. Fractional offsets are written in hours, so GMT+5.75 is 5 hours 45 minutes
            // and GMT+9.5 is 9 hours 30 minutes.
            TimeZone_picker.Items.Add("GMT-12");
            TimeZone_picker.Items.Add("GMT-11");
            TimeZone_picker.Items.Add("GMT-10");
            // The half-hour zones sit between their whole-hour neighbours, so the list stays
            // sorted by offset. A new zone must go in its sorted place, and inserting one shifts
            // the index of every later entry.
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
            /************** Set Time_Zone picker contents *************/
            Registration_Events();

        }


        /// <summary>
        //  Check internet is working
        /// </summary>
        /// <returns></returns>
        public async Task<int> test_internet()
        {
            // One request checks connectivity. The result is the HTTP status as an int, for
            // example 200 when the server answers normally, and 0 whenever anything in the try
            // block throws.
            WebRequest req = WebRequest.Create(@"http://www.vendor.example");
            // The value is in milliseconds, so 10000 is 10 seconds.
            req.Timeout = 10000;

            try
            {
                // FromAsync turns the BeginGetResponse/EndGetResponse pair into an awaitable Task,
                // so the caller is not blocked while the request is pending. EndGetResponse
                // returns a WebResponse, which the lambda casts to HttpWebResponse.
                HttpWebResponse response = await Task.Factory.FromAsync<HttpWebResponse>(new Func<AsyncCallback, object, IAsyncResult>(req.BeginGetResponse), new Func<IAsyncResult, HttpWebResponse>(res => (HttpWebResponse)req.EndGetResponse(res)), null);
                Stream dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                // The body is read to the end, but only the status code decides the returned
                // value.
                string responseFromServer = reader.ReadToEnd();
                // Casting HttpStatusCode gives its numeric value; for example, OK becomes 200.
                return (int)response.StatusCode;

            }
            catch (Exception)
            {
                // Every exception maps to 0. That includes the WebException that HttpWebRequest
                // raises for error statuses, so a 404 or 500 reply returns 0, not 404 or 500, and
                // a caller can only tell 0 apart from a successful status.
                return 0;
            }

        }

        /// <summary>
        /// Compares the lengths of the English, German, French and Japanese label tables and of
        /// their alert tables. The Chinese tables are not part of the comparison, and when all
        /// compared lengths match, nothing is shown.
        /// </summary>
        private void Check_Language_Array()
        {
            try
            {
                // The chain checks EN against DE, DE against FR and FR against JP, for both
                // groups. A single mismatch, such as a 34-entry German table against 33 elsewhere,
                // makes the whole condition true.
                if ((Lang_EN.Length != Lang_DE.Length || Lang_DE.Length != Lang_FR.Length || Lang_FR.Length != Lang_JP.Length) ||
                   (Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length || Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length || Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length))
                {
                    // DisplayAlert returns a Task that is not awaited here, so the method returns
                    // while the alert is still on screen.
                    DisplayAlert("", "Language loading complete" , "OK");
                }
            }
            catch
            {
                // Reached when reading a Length throws, for example when one of the arrays is
                // null. The same text is shown, with "OK!" as the button, and again the Task is
                // not awaited.
                DisplayAlert("", "Language loading complete" , "OK!");
            }
        }

        private void TapHomePage(object sender, EventArgs args)
        {

        }

        public async void Btn_RegPostClicked(object sender, EventArgs e)
        {
            
        }

    }
}
