/*
 * Builds a page for entering a new plant's name, country and location, with all of its text taken
 * from one of five parallel string tables chosen by Global.LanguageSet. The constructor picks a
 * label table and an alert table, applies the labels through Change_Language, then fills the
 * two-item location radio group and selects its second item. Event handlers then show, hide or
 * reset the location and coordinate controls. A name check rejects any name that holds a listed
 * punctuation or symbol character. Two probe methods report with a 0 or 1 code whether a Modbus
 * read finishes without throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json;
using Plugin.Connectivity;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CloudNewPlantPage : ContentPage
    {
        //=============language define================
        string[] Lang_Output;
        //=============language define================
        int read_country_id;
        bool Is_Press_By_Manual;

        public CloudNewPlantPage()
        {
            // Runs first because every later step in the constructor sets text or layout on
            // controls declared in the XAML.
            InitializeComponent();
            // LanguageSet 0 to 4 selects English, Chinese, German, French or Japanese, and any
            // other value falls back to English, so both Lang_Output and Lang_Display are set
            // whatever the stored value is.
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
                default:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    break;

            }
            // Must follow the switch, because it indexes Lang_Output from 0 to 12 and Lang_Display
            // at 38, and both arrays have to be set before that.
            Change_Language();


            // create the options
            this.LocationRadioGroup.ItemsSource = new[]
            {
                "No"
               ,"Yes"
            };
            // Items follow the ItemsSource order, so item 0 is No and item 1 is Yes. The tables
            // keep Yes at 15 and No at 16, hence the reversed indexes; in German, for example,
            // item 0 reads Nein.
            this.LocationRadioGroup.Items[0].Text = Lang_Output[16]; //No
            this.LocationRadioGroup.Items[1].Text = Lang_Output[15]; //Yes
            // On iOS the whole group is drawn at 80 percent size and each of the two options gets
            // a requested width of 80.
            if (Device.RuntimePlatform == "iOS")
            {
                LocationRadioGroup.Scale = 0.8;
                LocationRadioGroup.Items[0].WidthRequest = 80;
                LocationRadioGroup.Items[1].WidthRequest = 80;
            }

            // Assigning -1 first means the next assignment to 1 always differs from the current
            // value, so a control that reacts only to changes registers the selection of Yes. With
            // LocationRadioGroup_CheckedChanged attached, that empties both coordinates and shows
            // the GPS block.
            this.LocationRadioGroup.SelectedIndex = -1;
            this.LocationRadioGroup.SelectedIndex = 1;
        
        }

        /// <summary>
        /// Maps label-table indexes 0 to 12 onto labels, placeholders, button captions and the page
        /// title by position, so a reordered table would put text on the wrong control.
        /// </summary>
        public void Change_Language()
        {
            plant_name_label.Text = Lang_Output[0];
            plant_name.Placeholder = Lang_Output[1];
            country_label.Text = Lang_Output[2];
            country_picker.Title = Lang_Output[3];
            Btn_SetPost.Text = Lang_Output[4];
            Title = Lang_Output[5];
            Btn_Auto.Text = Lang_Output[6];
            location1.Text = Lang_Output[7];
            Btn_Manual.Text = Lang_Output[8];
            lattext.Text = Lang_Output[9];
            latitude.Placeholder = Lang_Output[10];
            lontext.Text = Lang_Output[11];
            longitude.Placeholder = Lang_Output[12];
            // Fills the placeholder XXX in alert 38 with the GPS button caption. In English the
            // alert then reads "Please press the button 'Get current GPS location' to get your
            // location information". After the first call no XXX remains, so a later call leaves
            // the string unchanged.
            Lang_Display[38] = Lang_Display[38].Replace("XXX", Lang_Output[6]);
        }

        /// <summary>
        /// Compares the lengths of the English, German, French and Japanese label tables in a chain
        /// of neighbouring pairs, and does the same for their alert tables; the Chinese tables are
        /// not part of the check. A mismatch anywhere shows an alert with an OK button.
        /// </summary>
        private void Check_Language_Array()
        {
            try
            {
                if ((Lang_EN.Length != Lang_DE.Length) || (Lang_DE.Length != Lang_FR.Length) || (Lang_FR.Length != Lang_JP.Length) ||
                    (Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length) || (Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length) ||
                    (Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length))
                {
                    // DisplayAlert is not awaited, so the method returns while the alert is still
                    // open.
                    DisplayAlert("", "Language loading complete", "OK");
                }
            }
            catch
            {
                // Reached if reading any Length throws, for example on a null table; the same
                // message then appears with OK! as the button text.
                DisplayAlert("", "Language loading complete", "OK!");
            }
        }

        bool First_OnAppearing = true;


        /// <summary>
        /// Returns false as soon as the name contains any entry of strArray, and true otherwise.
        /// Letters, digits, underscore, hyphen and space are not in the list, so "Plant_1" passes
        /// while "My.Plant" fails at the period. An empty name passes, a null name makes Contains
        /// throw, and length is not checked here.
        /// </summary>
        public bool Check_Plant_Name_Special_Character(string Plant_name)
        {
            // The list mixes ASCII punctuation with currency signs, full-width and CJK
            // punctuation, arrows and math symbols. Each entry is one character tested on its own.
            string[] strArray = { "&", "'", "\"", "<", ">", "!", "%", "#", "$", "@", "=", "?", "/", "(", ")", "[", "]", "{", "}",
                              ".", "+", "*", ",", ";", "`", "~", "|", "₩", "¥", "£", "€", "¢", "$", "§", "′", "‵", "‘", "’", "＂", "…", "、",
                              "‥", "←", "→", "↑", "↓", "↗", "↙", "∥", "︴", "≒", "±", "≡", "≦", "≧", "≠", "÷"};
            //                ^以下為中文標點符號   ^以下為日文符號     

            for (int i = 0; i < strArray.Length; i++)
            {
                // string.Contains compares ordinally, so only the exact character matches; the
                // ASCII double quote and the full-width quote each need their own entry.
                if (Plant_name.Contains(strArray[i]) == true)
                {
                    return false;
                }
            }

            return true; // pass
        }



        //Secntence Status
        Exception ex0 = new Exception("username 字元錯誤");
        /// <summary>
        /// Each field holds a ready-made Exception with a fixed message. Creating these objects
        /// does not throw them.
        /// </summary>
        Exception ex1 = new Exception("email長度不符");
        Exception ex2 = new Exception("email格式不符");
        Exception ex3 = new Exception("pw長度不符");
        Exception ex4 = new Exception("pw格式不符");
        Exception ex5 = new Exception("沒選擇 WantToCloudPicker");
        Exception ex8 = new Exception("Plant name length");
        Exception ex9 = new Exception("Plant name format");
        Exception ex10 = new Exception("did not choose country");
        Exception ex11 = new Exception("經緯");
        Exception ex12 = new Exception("Plant name contains illegal special character, only _ and - are allowed");
        
        /// <summary>
        /// Page-level Modbus instance. The probe methods below declare their own local connect,
        /// which hides this field inside them.
        /// </summary>
        Modbus connect = new Modbus();

        //中文
        public string[] Lang_CH = new[]
        {
            "*案場名稱:", //0
            "1-16字元", //1
            "*國別:", //2
            "選擇國別", //3
            "設定", //4
            "新增案場", //5
            "取得GPS位置", //6
            "*位置", //7
            "手動", //8
            "*緯度:", //9
            "S (-90° to +90°) N", //10
            "*經度:", //11
            "W (-180° to +180°) E", //12
            "更新設定值中", //13
            "更新逆變器的註冊資訊中", //14
            "Yes", //15
            "No", //16
        };

        /// <summary>
        /// All five label tables share one order of 17 entries, 0 to 16. The constructor and
        /// Change_Language read them only by position, so an entry added or moved in one table must
        /// be matched in every other.
        /// </summary>
        public string[] Lang_EN = new[]
        {
            "*Plant Name:", //0
            "1 - 16 characters", //1
            "*Country:", //2
            "Select Country", //3 
            "SET", //4
            "New Plant", //5
            "Get current GPS location", //6
            "*Location:", //7
            "Manual", //8
            "*Latitude:", //9
            "S (-90° to +90°) N", //10
            "*Longitude:", //11
            "W (-180° to +180°) E", //12
            "Updating settings", //13
            "Updating registration information in inverter", //14
            "Yes", //15
            "No", //16
        };

        /// <summary>
        /// German labels in the same 0 to 16 order; index 15 and 16 give Ja and Nein for the radio
        /// group.
        /// </summary>
        public string[] Lang_DE = new[]
        {
            "*Name der Anlage:", //0
            "1 bis 16 Zeichen ", //1
            "*Land:", //2
            "Land auswählen", //3
            "SPEICHERN", //4
            "Neue Anlage", //5
            "Aktuellen GPS-Standort ermitteln", //6
            "*Standort:", //7
            "Manuell", //8
            "*Breitengrad:", //9
            "Süd (-90° bis +90°) Nord", //10
            "*Längengrad: ", //11
            "West (-180° bis +180°) Ost", //12
            "Einstellungen werden aktualisiert", //13
            "Registrierungsinformationen im Wechselrichter werden aktualisiert", //14
            "Ja", //15
            "Nein", //16
        };

        public string[] Lang_FR = new[]
        {
            "*Nom de la centrale", //0
            "1 à 16 caractères ", //1
            "*Pays:", //2
            "Choisissez le pays", //3
            "SAUVEGARDER", //4
            "Nouvelle Centrale", //5
            "Obtention de la position GPS actuelle", //6
            "*Localisation:", //7
            "Manuel", //8
            "*Latitude :", //9
            "Sud (-90°à +90°) Nord", //10
            "*Longitude : ", //11
            "Ouest (-180°à +180°) Est", //12
            "Mise à jour des paramètres", //13
            "Mise à jour des informations d'enregistrement dans l'onduleur", //14
            "Oui", //15
            "Non", //16
        };

        /// <summary>
        /// Japanese table in the same order. Entries 8 to 16 hold English text, and they still fill
        /// the same positions as in the other tables.
        /// </summary>
        public string[] Lang_JP = new[]
        {
            "*発電所名:", //0
            "1 - 16 文字", //1
            "*国名:", //2
            "国を選択してください。", //3
            "設定", //4
            "新しい発電所の設定", //5
            "取得GPS位置", //6
            "*所在地:", //7
            "Manual", //8
            "*Latitude:", //9
            "S (-90° to +90°) N", //10
            "*Longitude:", //11
            "W (-180° to +180°) E", //12
            "Updating settings", //13
            "Updating registration information in inverter", //14
            "Yes", //15
            "No", //16
        };

        //==============================================================================EN_DisplayAlert
        public string[] Lang_EN_DisplayAlert = new[]
        {
            "The email address you have entered is already registered."     , //0
            "error"     , //1
            "The passwords do not match."       , //2
            "Registration failed"        , //3
            "The user name must have 3 to 16 characters (Aa-Zz or 0-9)."   , //4
            "This is not a valid email address."        , //5
            "Invalid email address"     , //6
            "The password must have 6 to 16 characters (Aa-Zz or 0-9)."  , //7
            "Invalid password"    , //8
            "Click on 'OK', the APP will automatically direct to the page for Router connection" , //9
            "The plant name must have 1 to 16 characters (Aa-Zz or 0-9 or - _)." , //10
            "Plant name format error : use only Aa-Zz or 0-9 or - _ " , //11
            "Please select a country."  , //12
            "Salutation error"      , //13
            "First name error"      , //14
            "Family name error"     , //15
            "Email address error"   , //16
            "The password must have 6 to 16 characters (Aa-Zz or 0-9)."  , //17
            "Email address already used."    , //18
            "Plant name error"     , //19
            "Country error"    , //20
            "Latitude error"        , //21
            "Longitude error"       , //22
            "Plant cannot be created."     , //23
            "Password must contain at least one letter." , //24
            "Password must contain at least one digit." , //25
            "Password must contain at least one special character." , //26 
            "Upload format error" , //27
            "No Internet connection available. If your mobile device is already connected to the Internet, check the signal quality or select another Internet access point.", //28
            "Please press 'Get current GPS location'.", //29
            "Location successfully determined.",
            "Unable to determine location. Try to get a better GPS signal and try again.",
            "Please choose if you want to connect to the ObroLix Cloud",
            "Connect your mobile device to the inverter via WLAN (Wi-Fi) and then reload this page.", //33
            "Please connect your mobile device to the Inverter", //34
            "Due to the security settings of network connection, the firmware of this inverter needs to be upgraded. Please upgrade your inverter on the next page.",
            "The plant name has been used",
            "Plant name contains illegal special character, only _ and - are allowed",
            "Get location failed. Please press the button 'XXX' to get your location information",
            "Location determination failed. Please check both settings in the setting page first:\n" +
            "(1)the GPS function is turned ON,\n" +
            "(2) the 'Location' permission of ObroLix APP is allowed.",
            //39
        };
        //==============================================================================CH_DisplayAlert
        public string[] Lang_CH_DisplayAlert = new[]
        {
            "您輸入的電子郵件地址已被使用。"   , //0
            "錯誤"      , //1
            "您在“密碼”和“確認密碼”中的輸入不匹配。"    , //2
            "註冊失敗"    , //3
            "用戶名格式錯誤" , //4
            "錯誤的電子郵件長度" , //5
            "無效的郵件地址"    , //6
            "錯誤的密碼長度"   , //7
            "無效的密碼"     , //8
            "點選'OK'，APP將自動導向連接路由器的頁面"     , //9
            "案場名稱長度必須介於1至16個字 (支援字元含:Aa-Zz or 0-9 or - _)."   , //10
            "案場名稱格式錯誤" , //11
            "請選擇國別"    , //12
            "性別錯誤"      , //13
            "名字錯誤"      , //14
            "姓名錯誤"      , //15
            "電子郵件地址錯誤"   , //16
            "密碼長度錯誤"      , //17
            "電子郵件地址已被使用"     , //18
            "案場名稱錯誤"      , //19
            "國別錯誤"        , //20
            "緯度錯誤"        , //21
            "經度錯誤"        , //22
            "案場不能創建。"      , //23
            "密碼必須包含至少一個字母。" , //24
            "密碼必須至少包含一位數字。" , //25
            "密碼必須至少包含一個特殊字符。" , //26
            "上傳格式錯誤" , //27
            "請檢查網路連線" , //28
            "請按'取得定位'按鈕獲取GPS位置", //29
            "獲得位置成功",
            "無法獲取位置，請打開GPS並稍後重試", //31
            "若您欲連接至ObroLix雲端，請勾選之", //32
            "請將您的行動裝置透過Wi-Fi連接上逆變器，並重新載入此頁面.", //33
            "請連線Wi-Fi到逆變器", //34
            "由於網際網路連線的安全性設定，此逆變器的韌體必須升級。請在下個頁面進行逆變器韌體版本的升級.",
            "此案場名稱已經被使用",
            "Plant name contains illegal special character, only _ and - are allowed",
            "Get location failed. Please press the button 'XXX' to get your location information",
            "Location determination failed. Please check both settings in the setting page first:\n" +
            "(1)the GPS function is turned ON,\n" +
            "(2) the 'Location' permission of ObroLix APP is allowed.", //39
        };
        //==============================================================================DE_DisplayAlert
        public string[] Lang_DE_DisplayAlert = new[]
        {
            "Die von Ihnen eingegebene E-Mail-Adresse ist bereits registriert." , //0
            "Fehler"      , //1
            "Die Passwörter stimmen nicht überein."  , //2
            "Registrierung fehlgeschlagen"        , //3
            "Der Benutzername muss 3 bis 16 Zeichen(Aa-Zz oder 0-9) bestehen." , //4
            "Das ist keine gültige E-Mail-Adresse." , //5
            "Ungültige E-Mail-Adresse"      , //6
            "Das Passwort muss aus 6 bis 16 Zeichen (Aa-Zz or 0-9) bestehen."  , //7
            "Ungültiges Passwort"    , //8
            "Click on 'OK', the APP will automatically direct to the page for Router connection"  , //9
            "Der Anlagenname muss aus 1 bis 16 Zeichen (Aa-Zz oder 0-9 oder - _) bestehen.", //10
            "Formatfehler beim Anlagennamen : nur Aa-Zz oder 0-9 oder - _ verwenden" , //11
            "Bitte wählen Sie ein Land aus."    , //12
            "Fehler bei Anrede"        , //13
            "Fehler bei Vorname"       , //14
            "Fehler bei Nachname"      , //15
            "Fehler bei E-Mail-Adresse", //16
            "Fehler bei Passwortlänge"  , //17
            "E-Mail-Adresse bereits verwendet."   , //18
            "Fehler bei Anlagenname"    , //19
            "Fehler bei Land"      , //20
            "Fehler bei Breitengrad"        , //21
            "Fehler bei Längengrad"        , //22
            "Anlage kann nicht angelegt werden."      , //23
            "Das Passwort muss mindestens einen Buchstaben enthalten."  , //24
            "Das Passwort muss mindestens eine Ziffer enthalten." , //25
            "Das Passwort muss mindestens ein Sonderzeichen enthalten." , //26
            "Formatfehler beim Hochladen" , //27
            "Keine Internetverbindung vorhanden. Wenn Ihr Mobilgerät bereits mit dem Internet verbunden ist, überprüfen Sie die Signalqualität oder wählen Sie einen anderen Internetzugang." , //28
            "Bitte drücken Sie auf 'Aktuellen GPS-Standort ermitteln'.", //29
            "Ermittlung des Standorts erfolgreich.",
            "Ermittlung des Standorts fehlgeschlagen. GPS öffnen und erneut versuchen.",
            "Bitte wählen Sie, ob Sie sich mit der ObroLix Cloud verbinden möchten.",
            "Verbinden Sie Ihr Mobilgerät über WLAN (Wi-Fi) mit dem Wechselrichter und aktualiseren Sie anschließend diese Seite.", //33
            "Bitte verbinden Sie Ihr Mobilgerät mit dem Wechselrichter.", //34
            "Aufgrund der Sicherheitseinstellungen der Netzwerkverbindung muss die Firmware dieses Wechselrichters aktualisiert werden. Bitte aktualisieren Sie Ihren Wechselrichter auf der nächsten Seite.",
            "The plant name has been used" , //36
            "Plant name contains illegal special character, only _ and - are allowed",
            "Get location failed. Please press the button 'XXX' to get your location information",
            "Location determination failed. Please check both settings in the setting page first:\n" +
            "(1)the GPS function is turned ON,\n" +
            "(2) the 'Location' permission of ObroLix APP is allowed.", //39
        };

        //==============================================================================FR_DisplayAlert
        public string[] Lang_FR_DisplayAlert = new[]
        {
            "L'adresse e-mail que vous avez saisie est déjà utilisée." , //0
            "Erreur"                , //1
            "Les mots de passe ne correspondent pas."   , //2
            "Echec de l'enregistrement"             , //3
            "Le nom d'utilisateur doit comporter de 3 à 16 caractères (Aa-Zz ou 0-9).", //4
            "Structure de l'adresse électronique invalide" , //5
            "Adresse électronique incorrect"            , //6
            "Le mot de passe doit comporter de 6 à 16 caractères (Aa-Zz ou 0-9)", //7
            "Mot de passe incorrect"     , //8
            "Click on 'OK', the APP will automatically direct to the page for Router connection", //9
            "Le nom pour la central doit comporter de 1 à 16 caractères (Aa-Zz ou 0-9 ou - _).", //10
            "Erreur de format dans le nom saisie. Utilisez uniquement Aa-Zz ou 0-9 ou  - _ " , //11
            "Veuillez sélectionner un pays."  , //12
            "Erreur de genre"         , //13
            "Erreur de prénom"         , //14
            "Erreur dans le nom de famille"        , //15
            "Erreur d'adresse e-mail"     , //16
            "Erreur de longueur du mot de passe"   , //17
            "Adresse e-mail déjà utilisée."    , //18
            "Erreur dans le nom de l'installation"    , //19
            "Erreur sur le pays"   , //20
            "Erreur de latitude"         , //21
            "Erreur de longitude"        , //22
            "La centrale ne peut pas être créée."      ,//23
            "Le mot de passe doit contenir au moins une lettre.", //24
            "Le mot de passe doit contenir au moins un chiffre.", //25
            "Le mot de passe doit contenir au moins un caractère spécial.", //26
            "Erreur de format pendant le chargement des données" , //27
            "Pas de connexion Internet disponible. Si votre appareil mobile est déjà connecté à l'internet, vérifiez la qualité du signal ou sélectionnez (si nécessaire) un autre point d'accès." , //28
            "Veuillez cliquer sur 'Obtenir la position GPS actuelle'.", //29
            "Obtention des données de géolocalisation avec succès.",
            "Impossible d'obtenir les données de géolocalisation. Assurez vous que votre module GPS est bien activé et relancer l'opération.",
            "Veuillez choisir si vous souhaitez vous connecter à ObroLix Cloud.",
            "Connectez votre appareil mobile au signal Wi-Fi de l'onduleur, et rafraichissez ette page.", //33
            "Veuillez connecter votre appareil mobile à l'onduleur.", //34
            "En raison de paramètres de sécurité pour la connexion au réseau, le micrologiciel de cet onduleur doit être mis à jour. Veuillez mettre à jour votre onduleur à la page suivante.",
            "The plant name has been used" , //36
            "Plant name contains illegal special character, only _ and - are allowed",
            "Get location failed. Please press the button 'XXX' to get your location information",
            "Location determination failed. Please check both settings in the setting page first:\n" +
            "(1)the GPS function is turned ON,\n" +
            "(2) the 'Location' permission of ObroLix APP is allowed.", //39
        };
        //===================================================================================================JP_DisplayAlert
        public string[] Lang_JP_DisplayAlert = new[]
        {
            "このメールアドレスは既に使われています", //0
            "エラー",
            "パスワードが一致しません",
            "登録に失敗しました。",
            "ユーザー名は、3～16文字(Aa-Zzまたは0-9)で設定ください。",
            "メールアドレスが長すぎます", //5
            "不正なメールアドレスです",
            "パスワードは、6字以上16字以内で設定ください。",
            "Invalid password",
            "Click on 'OK', the APP will automatically direct to the page for Router connection",
            "The plant name must have 1 to 16 characters (Aa-Zz or 0-9 or - _).", //10
            "発電所名のフォーマットが正しくありません",
            "国を選択してください.",
            "あいさつ",
            "名前エラー",
            "苗字エラー", //15
            "メールアドレス異常",
            "パスワード長エラー",
            "このメールアドレスは既に使われています",
            "発電所名エラー",
            "国設定エラー", //20
            "緯度エラー",
            "経度エラー",
            "発電所？が作成できません",
            "パスワードには1つ以上の文字含める必要があります",
            "パスワードには１つ以上の数字含める必要があります", //25
            "パスワードには１つ以上の特殊文字含める必要があります",
            "アップロードエラー",
            "インターネット接続を確認してください。",
            "ゲットのボタンをを押して、GPS位置を取得",
            "位置の取得に成功しました。",
            "場所を取得できません。 GPSを開いてもう一度やり直してください。",
            "Please choose if you want to connect to the ObroLix Cloud",
            "Connect your mobile device to the inverter via WLAN (Wi-Fi) and then reload this page.",
             "モバイル機器をインバータに接続してください。",
             "Due to the security settings of network connection, the firmware of this inverter needs to be upgraded. Please upgrade your inverter on the next page.",
              "The plant name has been used", //36
            "Plant name contains illegal special character, only _ and - are allowed",
            "Get location failed. Please press the button 'XXX' to get your location information",
            "Location determination failed. Please check both settings in the setting page first:\n" +
            "(1)the GPS function is turned ON,\n" +
            "(2) the 'Location' permission of ObroLix APP is allowed.", //39
        };

        /// <summary>
        /// Set in the constructor from one of the five alert tables, each with 40 entries, 0 to 39.
        /// Index 39 counts as one entry because its three literals are joined with +. Only index 38
        /// is changed in this file, in Change_Language.
        /// </summary>
        string[] Lang_Display;


        /// <summary>
        /// Returns 0 when both the request and the conversion finish without an exception, and 1
        /// when either throws. The value from bytetovalue is dropped, so the result tells only
        /// whether the exchange completed, not what was read.
        /// </summary>
        public int test_inverter()
        {
            try
            {
                // A new local instance on each call, separate from the page-level connect field.
                Modbus connect = new Modbus();
                connect.RecieveAndCheck(1, 4, 0xC000, 1); // for busy inverter
                connect.bytetovalue(connect.recievedata, 1);
                return 0;
            }
            catch
            {
                // The bare catch takes every exception type, so any failure, whatever its cause,
                // maps to 1.
                return 1;
            }
        }

        /// <summary>
        /// Same request, same conversion and same 0 or 1 result as test_inverter, through its own
        /// local Modbus instance.
        /// </summary>
        public int test_inverter2()
        {
            try
            {
                Modbus connect = new Modbus();
                connect.RecieveAndCheck(1, 4, 0xC000, 1); // for busy inverter
                connect.bytetovalue(connect.recievedata, 1);
                return 0;
            }
            catch
            {
                return 1;
            }
        }


        private void model_pickerSelectedIndexChanged(object sender, EventArgs e)
        {

            // Both branches enable the country picker, so an index up to 7, one above 7 and -1 all
            // give the same result.
            if (model_picker.SelectedIndex <= 7)
            {
                country_picker.IsEnabled = true;
            }
            else
                country_picker.IsEnabled = true;
        }

        private void country_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Reads SelectedIndex and ignores the int argument. Index 0 (No) and index 1 (Yes) each
        /// reset both coordinates and set the GPS block's visibility. Any other index, such as -1,
        /// leaves every control as it was.
        /// </summary>
        public void LocationRadioGroup_CheckedChanged(object sender, int e)
        {
            if (LocationRadioGroup.SelectedIndex == 0)
            {
                // With no location both coordinates become the text 0, which lies inside the -90
                // to 90 and -180 to 180 ranges shown in the placeholders.
                latitude.Text = "0";
                longitude.Text = "0";
                // Hides the GPS block, so no location can be fetched while No is selected.
                SL_GetLocation.IsVisible = false;

            }
            else if (this.LocationRadioGroup.SelectedIndex == 1)
            {
                // Emptying both fields removes the 0 values set by the No branch, so after a
                // switch to Yes neither coordinate holds a value until one is fetched or typed.
                latitude.Text = ""; 
                longitude.Text = "";
                SL_GetLocation.IsVisible = true;
            }
        }


        /// <summary>
        /// Only makes the latitude and longitude labels and entries visible. It never hides them or
        /// changes their text, so later clicks have no further effect.
        /// </summary>
        public void Btn_ManualClicked(object sender, EventArgs e)
        {
            lattext.IsVisible = true;
            latitude.IsVisible = true;
            lontext.IsVisible = true;
            longitude.IsVisible = true;
        }

        private void Btn_SET_Clicked(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Returning true marks the back press as handled, so leaving this page has to go through
        /// some other navigation path.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;   // True prevents the app from going back when back button is pressed
        }



    }
}
