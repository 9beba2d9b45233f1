/*
 * Builds a registration form for an account and a plant. The constructor picks one of five
 * parallel string tables by Global.LanguageSet, fills Lang_Output and Lang_Display from it, and
 * Change_Language pushes those strings into the controls by fixed index. OnAppearing resets which
 * fields are visible, refills the country list and attaches handlers that reformat typed latitude
 * and longitude to six decimals. Three POST helpers send form fields as URL-encoded data with a
 * new HttpClient per call. They return either the response body or a short numeric code string on
 * failure, so whatever reads the result must tell the two apart.
 */
using Plugin.Geolocator;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;


namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class RegisterPage : ContentPage
    {
        /***** Item Display Array *****/
        private string[] Lang_Output;
        /// <summary>
        /// Alert and message texts for the chosen language, filled with Lang_Output in the
        /// constructor and read by index in Change_Language and the coordinate handlers.
        /// </summary>
        private string[] Lang_Display;

        string gender_string = "";

        #region Exception
        /// <summary>
        /// Change_Language rebuilds ex0 through ex11 from Lang_Display entries 4 to 15 in order, so
        /// ex0 carries the username-format text and ex11 the password-mismatch text of the active
        /// language.
        /// </summary>
        System.Exception ex0;
        System.Exception ex1;
        System.Exception ex2;
        System.Exception ex3;
        System.Exception ex4;
        System.Exception ex5;
        System.Exception ex6;

        System.Exception ex7;
        System.Exception ex8;
        System.Exception ex9;
        System.Exception ex10;
        System.Exception ex11;
        #endregion

        bool btn_isRunning;


        #region Language_PackDefinition
        /// <summary>
        /// Holds 26 texts read only by position. Entries 0 to 23 are applied by Change_Language and
        /// entries 24 and 25 become the No/Yes choices in the constructor. Every other language
        /// table has to keep this exact order and length, because nothing is looked up by key.
        /// </summary>
        public string[] Lang_EN =
        {  
              "*User name:", "First Name", "Last Name",
              "*Email:", "your email",
              "*Password:", "8-16char (Aa-Zz;0-9)",
              "*Confirm password:", "8-16char (Aa-Zz;0-9)",
              "Do you want to use ObroLix Cloud?",

              "*Plant name:", "1-16char ", "*Model:",
              "*Country:", "*Location:", "Get", "Manual",
              "*Latitude:", "S(-90~90)N", "*Longitude:", "W(-180~180)E",

              "REGISTER", "REGISTER",
              "Select Country", "No", "Yes"
        };
        /// <summary>
        /// Uses the same 26-slot layout as Lang_EN. The last two entries, the No/Yes choices, stay
        /// in English here.
        /// </summary>
        public string[] Lang_CH =     
         {   
              "*使用者名稱:", "名字", "姓氏",
              "*電子郵件:", "你的電子郵件", 
              "*密碼:", "8到16字元(Aa-Zz;0-9)",
              "*確認密碼:", "8到16字元(Aa-Zz;0-9)", 
              "您想使用ObroLix雲端嗎？",

              "*案場名稱:", "1到16字元",  "*型號:", "*國別:",
              "*位置:", "取得定位", "手動", 
              "*緯度:", "S(-90~90)N", "*經度:", "W(-180~180)E", 

              "註冊", "註冊",
              "選擇國別", "No", "Yes"
        };
        /// <summary>
        /// Uses the same 26-slot layout as Lang_EN, so index 15 is the Get button text and index 16
        /// the Manual button text.
        /// </summary>
        public string[] Lang_DE = 
         {   "Benutzername:", "Vorname", "Nachname",
             "E-Mail-Adresse:", "deine E-Mail", 
             "Passwort:", "8-16 Zeichen(Aa-Zz oder 0-9)",
             "Passwort bestätigen:", "8-16 Zeichen(Aa-Zz oder 0-9)", 
             "Möchten Sie ObroLix Cloud verwenden?",

             "*Name der Anlage:", "1-16 Zeichen " , "*Model:", "*Land:",
             "*Standort:", "Bekommen", "Manuell", 
             "*Breitengrad:", "S(-90~90)N", "*Längengrad:", "W(-180~180)E", 

             "REGISTRIEREN", "REGISTRIEREN",
             "Land auswählen", "Nein", "Ja"
        };
        /// <summary>
        /// Uses the same 26 slots as Lang_EN, although the line breaks fall differently: index 10,
        /// the plant-name label, sits at the end of the first group.
        /// </summary>
        public string[] Lang_FR = 
         {   "Nom d'utilisateur:", "Prénom", "Nom de famille",
             "Adresse e-mail :", "votre email", 
             "Mot de passe :", "8-16 caractères (Aa-Zz ou 0-9)",
             "Confirmez le mot de passe :", "8-16 caractères (Aa-Zz ou 0-9)",
             "Voulez-vous utiliser ObroLix Cloud?", "*Nom de l'installation:",

             "1-16 caractères " , "*Model:", "*Pays:", "*Localisation de la centrale:",
             "Obtenir", "Manuel", 
             "*Latitude:", "S(-90~90)N", "*Longitude:", "W(-180~180)E",
              
             "ENREGISTREMENT", "ENREGISTREMENT",
             "Choisissez le pays", "Non", "Oui"
        };
        /// <summary>
        /// Uses the same 26-slot layout as Lang_EN. Index 17 to 20 are the latitude and longitude
        /// labels and range hints.
        /// </summary>
        public string[] Lang_JP = 
         {   "ユーザ名:", "なまえ", "みょうじ",
             "電子メールアドレス:", "電子メールアドレス",
             "パスワード:", "8-16文字(Aa-Zzまたは0-9)",
             "パスワードの確認:", "8-16文字(Aa-Zzまたは0-9)",
             "ObroLixクラウドを使用しますか？", "*発電所名:",
             
             "1-16文字 " , "*型番:", "*国名:", "*所在地",
             "取得", "説明書", 
             "*緯度:", "S(-90°から+90°)N", "*経度:", "W(-180°から+180°)E", 
             
             "登録", "登録", "国名の選択", "いいえ", "はい"
        };

        #endregion
        #region DisplayAlert_LanguageDefinition
        
        /// <summary>
        /// Holds 38 alert texts, indexed the same way in every language. Entries 4 to 15 are
        /// wrapped into ex0 to ex11, 25 and 26 are the latitude and longitude errors, and 36 is the
        /// alert title used by the coordinate handlers in OnAppearing.
        /// </summary>
        public string[] Lang_EN_DisplayAlert = {
	    "The email address you have entered is already registered", "Password does not match the confirm password", "The plant name is already in use.", "Fail to register",
         "Username format error", "Wrong email lenth", "Invalid email address", "Wrong password lenth", "Invalid password", 
        "Please choose Yes or No", "Please choose the country name if you want to connect to ObroLix Cloud", "Please choose the model name if you want to connect to ObroLix Cloud",
        "Wrong plant name lenth","Plant name format error : use only Aa-Zz or 0-9 or - _ ",
        "Latitude or longitude format error","The 'Password' is diffrent from 'Confirm password'","Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
        "gender error", "First name error", "Family name error", "Email address error", "Password length error", "Email address already used.", "Plant name error", 
		"Country error", "Latitude error", "Longitude error", "Plant cannot be created.", "Password must contain at least one letter.", "Password must contain at least one digit.", "Password must contain at least one special character.",
		"Upload format error", "Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
        "please press GET button to get GPS location","Get Location Success","Unable to get location, open GPS and try again later","ERROR"};

        /// <summary>
        /// Uses the same 38-entry order as the English alerts. A few entries stay in English so
        /// that each index still lines up.
        /// </summary>
        public string[] Lang_CH_DisplayAlert = {
	    "您輸入的電子郵件地址已被註冊", "密碼與確認密碼不符", "案場名稱已經被使用", "註冊失敗",
        "用戶名格式錯誤", "錯誤的電子郵件長度", "無效的郵件地址", "錯誤的密碼長度", "無效的密碼", 
        "請選擇是或否", "如果您想連接到ObroLix Cloud，請選擇國家", "如果您想連接到ObroLix Cloud，請選擇地區名稱", 
        "案場名稱長度錯誤","案場名稱格式錯誤",
        "緯度或經度格式錯誤","您在“密碼”和“確認密碼”中的輸入不匹配。","Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
        "性別錯誤", "名字錯誤", "姓名錯誤", "電子郵件地址錯誤", "密碼長度錯誤", "電子郵件地址已被使用", "案場名稱錯誤", 
		"國別錯誤", "緯度錯誤", "經度錯誤", "案場不能創建。", "密碼必須包含至少一個字母。", "密碼必須至少包含一位數字。", "密碼必須至少包含一個特殊字符。",
		"上傳格式錯誤", "Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
        "請按'取得定位'按鈕獲取GPS位置","獲得位置成功","無法獲取位置，請打開GPS並稍後重試","錯誤"};

        /// <summary>
        /// Uses the same 38-entry order as the English alerts. Index 15 is left in English.
        /// </summary>
        public string[] Lang_DE_DisplayAlert = {
	    "Die von Ihnen eingegeben E-Mail-Adresse wird schon verwendet.", "Ihre Eingaben unter \"Passwort\" und \"Passwort bestätigen\" müssen exakt gleich sein!", "Der Anlagenname wird schon verwendet.", "Registrierung fehlgeschlagen",
        "Der Benutzername muss 3 bis 16 Zeichen haben (Aa - Zz oder 0 - 9).", "Falsche E-Mail-Länge", "Ungültige E-Mail-Adresse", "Das Passwort muss 6 bis 16 Zeichen lang sein.", "Ungültiges Passwort", 
		"Bitte wählen Sie \"Ja\" oder \"Nein\".", "Bitte wählen Sie ein Land.", "Bitte wählen Sie eine Wechselrichter-Modell.", 
		"Der Name der Anlage muss X bis Y Zeichen lang sein.","Formatfehler beim Anlagennamen : nur Aa-Zz oder 0-9 oder - _ verwenden",
		"Formatfehler im Längen- oder Breitengrad","The 'Password' is diffrent from 'Confirm password'", "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Router weiter.", 
        "Fehler bei Anrede", "Fehler bei Vornamen", "Fehler bei Nachnamen", "Fehler bei E-Mail-Adresse", "Fehler bei Passwortlänge", "E-Mail-Adresse wird schon verwendet.", "Fehler bei Anlagenname", 
		"Fehler bei Land", "Fehler bei Breitengrad", "Fehler bei Längengrad", "Anlage kann nicht erstellt werden.", "Passwort muss mindestens einen Buchstaben enthalten.", "Passwort muss mindestens eine Ziffer enthalten.", "Passwort muss mindestens ein Sonderzeichen enthalten.",
		"Fehler bei Upload-Format", "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Router weiter.",
        "Drücken Sie die GET-Taste, um die GPS-Position zu erhalten","Ermittlung des Standorts erfolgreich.","Ermittlung des Standorts fehlgeschlagen. GPS öffnen und erneut versuchen.","Fehler"};

        /// <summary>
        /// Uses the same 38-entry order as the English alerts. The entries span more source lines,
        /// but the count and position of each one match.
        /// </summary>
        public string[] Lang_FR_DisplayAlert = {
            "L'adresse e-mail est déjà utilisée.", "Le mot de passe et celui de confirmation doivent être strictement identique.",
			"Ce nom d'installation est déjà utilisé.", "Erreur d'enregistrement",
            "Le nom d'utilisateur doit contenir de 3 à 16 caractères (Aa-Zz ou 0-9).", "Longueur de l'adresse e-mail incorrect", "Mauvaise adresse e-mail", "Le mot de passe doit contenir de 6 à 16 caractères.", "Mot de passe non valide",
            "Faites votre choix entre \"Oui\" ou \"Non\"", "Selectionnez le code pays", "Selectionnez un model d'onduleur", 
            "Le nom de l'intallation doit avoir une longueur entre X et Y caractères","Erreur de format dans le nom saisie. Utilisez uniquement Aa-Zz ou 0-9 ou  - _ ",
            "Erreur de format dans les données de Latitude et Longitude","Le mot de passe et celui de confirmation doivent être strictement identique.", "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion au routeur.",
            "Erreur de genre", "Erreur sur le prénom", "Erreur sur le nom de famille", "Erreur sur l'adresse mail", "Erreur sur la longueur du mot de passe", "Cette adresse mail est déjà utilisée", "Erreur sur le nom de l'installation",
			"Erreur sur le pays", "Erreur sur l'information de Latitude", "Erreur sur l'information de Longitude", "l'installation ne peux pas être créee", "Le mot de passe doit contenir au moins un caractère", "Le mot de passe doit contenir au moins un chiffre", "Le mot de passe doit contenir au moins un caractère particulier",
			"Erreur sur le format de chargement", "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion au routeur.",
            "s'il vous plaît appuyez sur le bouton GET pour obtenir la position GPS" , "Obtention des informations de localisation avec succès" , "Impossible d'obtenir les informations de localisation" , "Erreur"};

        /// <summary>
        /// Uses the same 38-entry order as the English alerts. Entry 2 and the two router-redirect
        /// entries are in English, which keeps the positions aligned.
        /// </summary>
        public string[] Lang_JP_DisplayAlert = {
            "このメールアドレスは、すでに使用されています", "パスワードが一致しません", "The plant name is already in use.", "登録に失敗しました。",
            "ユーザー名は、3～16文字(Aa-Zzまたは0-9)で設定ください。", "メールアドレスが長すぎます", "不正なメールアドレスです", "パスワードは、6字以上16字以内で設定ください。", "無効なパスワードです",
            "「はい」または「いいえ」を選択してください。", "国を選択してください。", "パワコンの機種を選んでください。", "発電所名はX～Y文字でで設定ください。", "発電所名のフォーマットが正しくありません",
            "緯度または経度のフォーマットエラー", "パスワードが一致しません'", "Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
            "あいさつ", "ファーストネームエラー", "ファミリー名エラー", "メールアドレス異常", "パスワード長エラー", "このメールアドレスは既に使われています", "発電所名エラー", 
			"国設定エラー", "緯度誤差", "経度誤差", "プラントは作成できない", "パスワードには1つ以上の文字含める必要があります", "パスワードには１つ以上の数字含める必要があります", "パスワードには１つ以上の特殊文字含める必要があります",
			"アップロード", "Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
            "ゲットのボタンをを押して、GPS位置を取得","位置の取得に成功しました。", "場所を取得できません","ERROR"};
        #endregion
        /// <summary>
        /// Copies the active Lang_Output into every label, placeholder, button and the page Title,
        /// then replaces ex0 to ex11 with new exceptions built from Lang_Display. Both arrays must
        /// be filled before this runs, or the first index access throws.
        /// </summary>
        public void Change_Language()
        {
            #region Change_Language
            register_username.Text = Lang_Output[0];
            username.Placeholder = Lang_Output[1];
            family_name.Placeholder = Lang_Output[2];

            register_email.Text = Lang_Output[3];
            reg_email.Placeholder = Lang_Output[4];

            register_pw.Text = Lang_Output[5];
            reg_pw.Placeholder = Lang_Output[6];

            register_pw2.Text = Lang_Output[7];
            reg_pw2.Placeholder = Lang_Output[8];

            ObroLix.Text = Lang_Output[9];

            plant_name_label.Text = Lang_Output[10];
            plant_name.Placeholder = Lang_Output[11];
            model_label.Text = Lang_Output[12];
            
            country_label.Text = Lang_Output[13];
            // Index 14 labels the location row, while 15 and 16 go to the two location buttons
            // below it.
            location1.Text = Lang_Output[14];
            Btn_Auto.Text = Lang_Output[15];
            Btn_Manual.Text = Lang_Output[16];

            lattext.Text = Lang_Output[17];
            latitude.Placeholder = Lang_Output[18];

            lontext.Text = Lang_Output[19];
            longitude.Placeholder = Lang_Output[20];

            // Index 21 is the register button text and index 22 the page Title. The two hold the
            // same word in every table.
            Btn_RegPost.Text = Lang_Output[21];

            Title = Lang_Output[22];
            // Index 23 is the picker prompt. Indices 24 and 25 are not used here; the constructor
            // uses them.
            country_picker.Title = Lang_Output[23];
            #endregion

            #region Change_DisplayAlert
            // Each call creates new exception objects. The earlier ones are replaced, so their
            // messages always follow the last language applied.
            ex0 = new System.Exception(Lang_Display[4]);
            ex1 = new System.Exception(Lang_Display[5]);
            ex2 = new System.Exception(Lang_Display[6]);
            ex3 = new System.Exception(Lang_Display[7]);
            ex4 = new System.Exception(Lang_Display[8]);

            ex5 = new System.Exception(Lang_Display[9]);
            ex6 = new System.Exception(Lang_Display[10]);
            ex7 = new System.Exception(Lang_Display[11]);
            ex8 = new System.Exception(Lang_Display[12]);
            ex9 = new System.Exception(Lang_Display[13]);

            ex10 = new System.Exception(Lang_Display[14]);
            ex11 = new System.Exception(Lang_Display[15]);
            #endregion
        }

        /// <summary>
        /// The body is empty, so any gesture wired to this handler does nothing.
        /// </summary>
        private void TapHomePage(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Sets up the page in a fixed order: build controls, choose the server URL, load one
        /// language, apply it, then set the initial choice controls.
        /// </summary>
        public RegisterPage()
        {
            // Must run first so that the named controls declared in XAML exist before any text is
            // assigned to them.
            InitializeComponent();

            // Each time the page is constructed, WebURL.URL is set to WebURL.online_server.
            WebURL.URL = WebURL.online_server;

            #region  Different language setting
            // Only the five LanguageCode values are handled. Any other value leaves Lang_Output
            // and Lang_Display null, so the Change_Language call below would throw a
            // NullReferenceException.
            switch (Global.LanguageSet)
            {
                case LanguageCode.En:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    break;
                case LanguageCode.Ch:
                    FunctionTable.CopyString(Lang_CH, ref Lang_Output);
                    FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);
                    break;
                case LanguageCode.De:
                    FunctionTable.CopyString(Lang_DE, ref Lang_Output);
                    FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display);

                    break;
                case LanguageCode.Fr:
                    FunctionTable.CopyString(Lang_FR, ref Lang_Output);
                    FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display);
                    break;
                case LanguageCode.Jp:
                    FunctionTable.CopyString(Lang_JP, ref Lang_Output);
                    FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display);
                    break;
            }
            // Runs only after the switch, because it reads both arrays the switch just filled.
            Change_Language();
            #endregion


            //Want_To_Cloud
            string[] slc_choice = { Lang_Output[24], Lang_Output[25] };
            // The choices are {entry 24, entry 25}, so index 0 is No and index 1 is Yes in every
            // language.
            WantToCloudPicker.ItemsSource = slc_choice;
            // Setting -1 first makes the next assignment of 1 a real change of value, even if 1
            // was already selected.
            WantToCloudPicker.SelectedIndex = -1;
            WantToCloudPicker.SelectedIndex = 1;
            WantToCloudPicker.Items[0].WidthRequest = 70;
            // Item widths are set by index, so this relies on slc_choice having exactly two
            // entries.
            WantToCloudPicker.Items[1].WidthRequest = 70;

            model_picker.SelectedIndex = -1;
            // As with the cloud choice, the index is cleared to -1 before the first model is
            // selected.
            model_picker.SelectedIndex = 0;

            // Reuses the same No/Yes array as the cloud choice and also starts on index 1 (Yes).
            LocationRadioGroup.ItemsSource = slc_choice;
            LocationRadioGroup.SelectedIndex = -1;
            LocationRadioGroup.SelectedIndex = 1;
            LocationRadioGroup.Items[0].WidthRequest = 70;
            LocationRadioGroup.Items[1].WidthRequest = 70;
            LocationRadioGroup.Items[0].FontSize= 10;
            LocationRadioGroup.Items[1].FontSize = 10;
            // The negative spacing pulls the two 70-wide, size-10 items closer together.
            LocationRadioGroup.Spacing = -10;




        }

        /// <summary>
        /// Compares the lengths of the English, German, French and Japanese tables pairwise along a
        /// chain, for both labels and alerts. The Chinese tables are not part of the comparison.
        /// </summary>
        void Check_Language_Array()
        {
            try
            {
                // Any single mismatch in the chain makes the whole condition true, and one alert
                // is shown.
                if ((Lang_EN.Length !=  Lang_DE.Length) || (Lang_DE.Length !=  Lang_FR.Length) || (Lang_FR.Length !=  Lang_JP.Length) ||
                    (Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length) || (Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length) || (Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length))
                {
                    DisplayAlert("", "Language loading complete", "OK");
                }
            }
            catch
            {
                // If evaluating the lengths throws, for example because an array is null, an alert
                // with the same text is shown, but with an "OK!" button.
                DisplayAlert("", "Language loading complete", "OK!");
            }
        }

        /// <summary>
        /// Runs each time the page is shown. It restores the default layout: name and gender fields
        /// hidden, model controls hidden, the Get button shown, and the manual latitude and
        /// longitude entries hidden.
        /// </summary>
        protected override void OnAppearing()
        {
            
            try
            {
                register_username.IsVisible = false;
                gender.IsVisible = false;
                username.IsVisible = false;
                family_name.IsVisible = false;
                // The gender picker is hidden just above, but it still starts at index 0.
                gender.SelectedIndex = 0;

                // Clearing first keeps the country list from repeating when the page appears more
                // than once.
                country_picker.Items.Clear();
                // Copies Global.world_country_name in its original order. Count() is the LINQ
                // extension method, and the loop indexes the collection by position.
                for (int i = 0; i < Global.world_country_name.Count(); i++)
                {
                    country_picker.Items.Add(Global.world_country_name[i]);
                }


                model_label.IsVisible = false;
                model_picker.IsVisible = false;

                location1.IsVisible = true;
                LocationRadioGroup.IsVisible = true;
                Btn_Auto.IsVisible = true;
                // Only the Get button starts visible. The manual button and the coordinate entries
                // start hidden.
                Btn_Manual.IsVisible = false;
                lattext.IsVisible = false;
                latitude.IsVisible = false;
                lontext.IsVisible = false;
                longitude.IsVisible = false;

                // Checks the typed latitude when the entry loses focus, rewriting valid text to a
                // fixed six-decimal form.
                latitude.Unfocused += (s, e) =>
                {
                    try
                    {
                        // Rounds to six decimals and always prints six, so "23.1234567" becomes
                        // "23.123457" and "5" becomes "5.000000". Text that does not parse, including an empty
                        // string, throws and turns the entry red with the latitude message, while
                        // a null Text converts to 0. The range is not checked here.
                        latitude.Text = Math.Round(Convert.ToDouble(latitude.Text, CultureInfo.InvariantCulture), 6).ToString("0.000000", CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        // Red text marks input that failed to parse. This handler itself never
                        // sets the color back.
                        latitude.TextColor = Color.Red;
                        // The title comes from alert entry 36 and the message from entry 25, the
                        // latitude error, in the active language.
                        DisplayAlert(Lang_Display[36], Lang_Display[25], "OK");

                    }
                };
                // Does the same for longitude: when the entry loses focus, its text is rewritten
                // to six decimals.
                longitude.Unfocused += (s, e) =>
                {
                    try
                    {
                        // Parses with the invariant culture, so a dot is the decimal mark. For
                        // example, "-120.5" becomes "-120.500000", while a comma such as "12,5" is
                        // read as a digit-group separator rather than a decimal point.
                        longitude.Text = Math.Round(Convert.ToDouble(longitude.Text, CultureInfo.InvariantCulture), 6).ToString("0.000000", CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        longitude.TextColor = Color.Red;
                        // The title comes from alert entry 36, as for latitude, and the message
                        // from entry 26, the longitude error.
                        DisplayAlert(Lang_Display[36], Lang_Display[26], "OK");
                    }
                };
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clears only the username, email, password and confirm-password entries. The family name,
        /// plant name and coordinates keep their text.
        /// </summary>
        public void Btn_RegClearClicked(object sender, EventArgs e)
        {
            username.Text = "";
            reg_email.Text = "";
            reg_pw.Text = "";
            reg_pw2.Text = "";
        }

        /// <summary>
        /// Posts all eleven registration fields as URL-encoded form data to URL and returns the
        /// response body. On a caught exception it returns a code string instead: "404", "403",
        /// "510", "600" or "0".
        /// </summary>
        private async Task<string> LoginPostRequest(string URL, string gender, string username, string fanm, string eml, string pwd, string usecloud, string pltnm, string invtp, string country, string lat, string lon)
        {
            string output;
            {

                // A new handler is made for each call. It follows at most two automatic redirects
                // and sends default credentials.
                var handler = new HttpClientHandler { UseDefaultCredentials = true, PreAuthenticate = true, MaxAutomaticRedirections = 2 };
                // The timeout is half of WebURL.Time_out, so a Time_out of 10000 gives 5000 ms.
                // Disposing the client at the end of the using block also disposes this handler.
                using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromMilliseconds(WebURL.Time_out / 2) })
                {

                    // Field names are fixed strings, and the parameter values are sent in the
                    // order listed.
                    HttpContent content = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("gender", gender),
                        new KeyValuePair<string, string>("username", username),
                        new KeyValuePair<string, string>("family_name", fanm),
                        new KeyValuePair<string, string>("email", eml),
                        new KeyValuePair<string, string>("password", pwd),
                        new KeyValuePair<string, string>("usecloud", usecloud),
                        new KeyValuePair<string, string>("plantname", pltnm),
                        new KeyValuePair<string, string>("invtype", invtp),
                        new KeyValuePair<string, string>("country", country),
                        new KeyValuePair<string, string>("latitude", lat),
                        new KeyValuePair<string, string>("longitude", lon),
                    });

                    try
                    {
                        // PostAsync does not throw for HTTP error statuses, so a 4xx or 5xx reply
                        // still reaches the next line, and its body is returned like a success.
                        var response = await client.PostAsync(URL, content);

                        output = await response.Content.ReadAsStringAsync();
                    }
                    // No Internet connection creates an httprequestexception, with response.statuscode=404
                    catch (HttpRequestException httpex)
                    {
                        // The code comes only from matching digits in the message text. Any
                        // message containing "404" maps to "404" whatever the cause, and "403" is
                        // checked only after "404".
                        if (httpex.Message.Contains("404"))
                        {
                            output = "404";
                        }
                        else if (httpex.Message.Contains("403"))
                        {
                            output = "403";
                        }
                        else
                        {
                            // Any other HttpRequestException message collapses to "0", the same
                            // value as the general catch below.
                            output = "0";
                        }
                    }
                    // Server down, so cannot get response
                    // creates webexception with a message :
                    // Error getting response stream (Write: The server committed a protocol violation. Section=ResponseStatusLine)
                    catch (WebException webex)
                    {
                        // This catch comes before the general one, so a WebException always maps
                        // to "510".
                        output = "510";
                    }
                    // Wait too long to get response
                    catch (OperationCanceledException operationcanceledex)
                    {
                        // An HttpClient timeout surfaces as a TaskCanceledException, which derives
                        // from OperationCanceledException, so a timeout yields "600".
                        output = "600";
                    }
                    catch (Exception ex)
                    {
                        // Every remaining exception becomes "0", which cannot be told apart from
                        // an unmatched HttpRequestException.
                        output = "0";
                    }





                    // Every path through the try/catch assigns output before this return.
                    return output;
                }

            }
        }

        /// <summary>
        /// Posts the same eleven fields as LoginPostRequest and maps errors the same way, but
        /// allows the full WebURL.Time_out instead of half.
        /// </summary>
        private async Task<string> Reg_PostRequest(string URL, string gender, string username, string fanm, string eml, string pwd, string usecloud, string pltnm, string invtp, string country, string lat, string lon)
        {
            string output;
            {

                var handler = new HttpClientHandler { UseDefaultCredentials = true, PreAuthenticate = true, MaxAutomaticRedirections = 2 };
                // With a Time_out of 10000 this waits up to 10000 ms, twice as long as
                // LoginPostRequest.
                using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromMilliseconds(WebURL.Time_out) })
                {

                    HttpContent content = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("gender", gender),
                        new KeyValuePair<string, string>("username", username),
                        new KeyValuePair<string, string>("family_name", fanm),
                        new KeyValuePair<string, string>("email", eml),
                        new KeyValuePair<string, string>("password", pwd),
                        new KeyValuePair<string, string>("usecloud", usecloud),
                        new KeyValuePair<string, string>("plantname", pltnm),
                        new KeyValuePair<string, string>("invtype", invtp),
                        new KeyValuePair<string, string>("country", country),
                        new KeyValuePair<string, string>("latitude", lat),
                        new KeyValuePair<string, string>("longitude", lon),
                    });

                    try
                    {
                        var response = await client.PostAsync(URL, content);

                        output = await response.Content.ReadAsStringAsync();
                    }
                    // No Internet connection creates an httprequestexception, with response.statuscode=404
                    catch (HttpRequestException httpex)
                    {
                        if (httpex.Message.Contains("404"))
                        {
                            output = "404";
                        }
                        else if (httpex.Message.Contains("403"))
                        {
                            output = "403";
                        }
                        else
                        {
                            output = "0";
                        }
                    }
                    // Server down, so cannot get response
                    // creates webexception with a message :
                    // Error getting response stream (Write: The server committed a protocol violation. Section=ResponseStatusLine)
                    catch (WebException webex)
                    {
                        output = "510";
                    }
                    // Wait too long to get response
                    catch (OperationCanceledException operationcanceledex)
                    {
                        output = "600";
                    }
                    catch (Exception ex)
                    {
                        output = "0";
                    }





                    return output;
                }

            }
        }

        /// <summary>
        /// Posts only the six account fields, with no plant name, model, country or coordinates.
        /// Error handling and timeout match Reg_PostRequest.
        /// </summary>
        private async Task<string> Reg_PostRequest_NoCloud(string URL, string gender, string username, string fanm, string eml, string pwd, string usecloud)
        {
            string output;
            {

                var handler = new HttpClientHandler { UseDefaultCredentials = true, PreAuthenticate = true, MaxAutomaticRedirections = 2 };
                using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromMilliseconds(WebURL.Time_out) })
                {

                    // Lacks the plant and location keys, which is the only difference in the
                    // request body from Reg_PostRequest.
                    HttpContent content = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("gender", gender),
                        new KeyValuePair<string, string>("username", username),
                        new KeyValuePair<string, string>("family_name", fanm),
                        new KeyValuePair<string, string>("email", eml),
                        new KeyValuePair<string, string>("password", pwd),
                        new KeyValuePair<string, string>("usecloud", usecloud),
                    });
                    try
                    {
                        var response = await client.PostAsync(URL, content);

                        output = await response.Content.ReadAsStringAsync();
                    }
                    // No Internet connection creates an httprequestexception, with response.statuscode=404
                    catch (HttpRequestException httpex)
                    {
                        if (httpex.Message.Contains("404"))
                        {
                            output = "404";
                        }
                        else if (httpex.Message.Contains("403"))
                        {
                            output = "403";
                        }
                        else
                        {
                            output = "0";
                        }
                    }
                    // Server down, so cannot get response
                    // creates webexception with a message :
                    // Error getting response stream (Write: The server committed a protocol violation. Section=ResponseStatusLine)
                    catch (WebException webex)
                    {
                        output = "510";
                    }
                    // Wait too long to get response
                    catch (OperationCanceledException operationcanceledex)
                    {
                        output = "600";
                    }
                    catch (Exception ex)
                    {
                        output = "0";
                    }





                    return output;
                }

            }
        }

        /// <summary>
        /// The values of Global.LanguageSet, used as case labels in the constructor.
        /// </summary>
        static class LanguageCode
        {
            /// <summary>
            /// These are the only values the constructor's switch handles. For example, 2 selects
            /// the German tables, and 5 matches no case.
            /// </summary>
            public const int En = 0, Ch = 1, De = 2, Fr = 3, Jp = 4;
        }
    }
}
