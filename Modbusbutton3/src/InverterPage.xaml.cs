/*
 * Backs a Xamarin.Forms page that shows a localized cloud-registration form for an inverter and
 * fills it from the device over Modbus. The constructor picks label and alert tables by
 * Global.LanguageSet, applies them through Change_Language, hides most of the form, and starts a
 * once-a-second timer that copies the form's fields into Global whenever a username is present.
 * TapReadInv reads each setting by writing a selector to register 60566 and then reading a block
 * from 60567, decoding the bytes into the form, which the timer then mirrors into Global.
 * TapGetLocation fills latitude and longitude from the device GPS, while TapRegReset and TapRegSet
 * only check Global's busy flags.
 */
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.Geolocator;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using Modbusbutton3;


namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InverterPage : ContentPage
    {
        /// <summary>
        /// Labels for the active language, filled by the constructor's switch and read by
        /// Change_Language at indices 0 to 19.
        /// </summary>
        private string[] Lang_Output ;
        /// <summary>
        /// Alert texts for the active language, filled alongside Lang_Output; this page reads
        /// indices 5, 6, 7, 9 and 10 for titles and messages.
        /// </summary>
        private string[] Lang_Display ;
		/// <summary>
		/// Every label table must keep the same order and at least 20 entries, because
		/// Change_Language maps entry n to a fixed control, such as 3 to the username placeholder
		/// and 19 to the page title.
		/// </summary>
		public string[] Lang_EN={"CLOUD SERVER :", "INVERTER REGISTER (*item is required)","Username:","Enter Mail Address",
                                 "Password:","8-16 characters","Plant Name:","3-16 characters","Type:","Number of inverters:",
                                 "Number: 1~12","Tariff:","Latitude:","Longitude:","Email Alerts",
								 "Recieve Email When Error Occurs","Same As Username","Enter Mail Address",
                                 "Enter Mail Address", "Inverter"};

		public string[] Lang_DE = { "CLOUD-SERVER:", "REGISTRIERUNG DES WECHSELRICHTERS (*notwendige Eingabe)", "Benutzername:", "E-Mail-Adresse",
                                "Passwort:", "8-16 Zeichen", "Name der Anlage:", "3-16 Zeichen", "Anlagentyp:", "Anzahl Wechselrichter:",
                                "erlaubte Werte: 1~12", "Einspeisetarif:", "Breitengrad:", "Längengrad::", "Email Alerts",
                                "Sie erhalten eine E-Mail, falls ein Fehler auftritt", "Gleiche E-Mail-Addresse wie unter 'Benutzername' verwenden.", "E-Mail-Adresse",
                                "Andere E-Mail-Adresse verwenden","Wechselrichter" };

		public string[] Lang_FR = { "SERVEUR CLOUD:", "ENREGISTREMENT DE L'OND. (*obligatoire)","Nom de l'usager:","Adresse e-mail",
                                "Mot de passe:","8-16 caractères","Nom de l'installation :","3-16 caractères","Type d'installation:","Nombre d'onduleurs:",
                                 "evaleur autorisée: 1~12","Tarif:","Latitude:","Longitude:","Email Alerts",
                                 "Recevez une notification en cas d'erreurs","Adresse e-mail de l'usager","Adresse e-mail",
                                 "Utilisez une autre adresse e-mail", "Onduleur"};

		public string[] Lang_CH = {"雲端伺服器", "逆變器註冊(*為必要)","使用者名稱:","輸入Email",
                                 "密碼 :","8-16字元","案場名稱:","3-16字元","類型","逆變器數量",
                                 "數目 :1~12","費率:","緯度:","經度:","Email警示服務",
                                 "發生錯誤時接收Email", "與用戶名相同","輸入Email",
                                 "輸入Email", "逆變器"};

		public string[] Lang_JP = {"クラウドサーバ :", "パワコンの登録（＊：必須項目）","ユーザー名:","電子メールアドレス:",
                                "パスワード:","8-16 文字","発電所名 :","3-16 文字","設置タイプ:","インバータ番号:",
                                 "可能な値:1~12","固定価格買取制度:","緯度:","軽度:","メール通知",
                                 "エラーが発生した場合は、メールを受信します", "「ユーザ名」と同じメールアドレスを使用してください。","他のメールアドレスを使用してください。",
                                 "他のメールアドレスを使用してください。", "パワコン"};


		/// <summary>
		/// Alert tables share one order of 13 entries: 5 is the success title, 6 and 7 the read
		/// success and failure messages, 9 and 10 the location success and failure messages.
		/// </summary>
		public string[] Lang_EN_DisplayAlert = { "Format Error", "Have Illegal Char", "Please Re-check URL", "Illegal Length", "Please Choose A Server",
			"Success", "Read/Set inverter data success", "Unable to read inverter data, please check wifi connection to inverter", "Cloud Register Info Has Been Changed",
			"Get Location Success", "Unable to get location, open GPS and try again later", "Cloud Setting Has been Changed", "Illegal Value"};

		public string[] Lang_DE_DisplayAlert = { "Format-Fehler", "Eingabe enthält ungültige Zeichen", "Bitte URL überprüfen", "Eingabe ist zu lang", "Bitte einen Server auswählen",
													"Erfolg", "Lesen/Schreiben der Wechselrichter-Daten abgeschlossen", "Keine Daten vom Wechselrichter nicht lesen. Bitte WiFi-Verbindung überprüfen", "Registrierungsinformationen für Cloud wurden geändert",
													"Ihren aktuellen Standort ermitteln", "Kann aktuellen Standort nicht ermitteln. Bitte GPS öffnen und erneut versuchen", "Cloud-Einstellungen wurden geändert", "Ungültiger Wert"};

		public string[] Lang_FR_DisplayAlert = { "Erreur de format", "Contient des caractères non supportés", "Vérifier l'URL","Saisie trop longue", "Sélectionnez un serveur",
														"Effectué", "Lecture/Ecriture des données de l'onduleur effectuée","Pas de données provenant de l'onduleur. Vérifiez la connexion Wi-Fi","Actualisation des données dans le Cloud réalisée",
														"Obtenez vos coordonnées de localisation","Impossibilité d'obtenir les données de géolocalisation. Activez le GPS et relancer la requête","Les paramètres de connexion au Cloud ont étés changé","Valeur inappropriée" };

		public string[] Lang_CH_DisplayAlert = { "格式錯誤", "有非法字符", "請重新檢查格式", "非法長度", "請選擇一個服務器",
														"成功","讀取逆變器數據成功","無法讀取逆變器數據，請檢查WiFi連接到逆變器","雲端註冊信息已經更改",
														"獲取位置成功","無法獲取位置，打開GPS，稍後再試","雲端設置已經更改", "非法值"};

		public string[] Lang_JP_DisplayAlert = { "フォーマットエラー", "入力には、サポートされていない文字が含まれています", "確認してくださいURL","入力が長すぎます","サーバーを選択してください。",
														"成功", "パワコンの読み出し/書き込みが終了しました。","インバータデータを読み込めません。 インバータへのWi-Fi接続を確認してください。","クラウドレジスタ情報が変更されました",
														"現在地を取得します","場所を設定できません。 GPSを開いてもう一度やり直してください。", "クラウド設定を変更しました。","不正な値です"};

        /// <summary>
        /// One Modbus object serves every read; each call leaves its response in recievedata, which
        /// the next call overwrites, so each value must be decoded before the next request.
        /// </summary>
        private Modbus connect = new Modbus();
        private string URL = "inverter-portal.example";
        Exception ex = new Exception("Illegal Char");
        Exception ex2 = new Exception("Please Confirm Password");
        Exception ex3 = new Exception("Illegal Length");
        Exception ex4 = new Exception("No Choose Item");
        Exception ex5 = new Exception("Format Error");
        Exception ex6 = new Exception("Illegal Value");
        string show = "";
        public InverterPage()
	    {
            InitializeComponent();
            // The cloud selector, plant type, tariff, inverter count, location, mail options and
            // read button all start hidden, leaving the username, password and plant name rows in
            // view.
            cloudtitle.IsVisible = false;
            cloudPicker.IsVisible = false;

            planttyp_star.IsVisible= false;
            planttyp.IsVisible= false;
            planttype.IsVisible =false;
            scheme_star.IsVisible= false;
            scheme.IsVisible= false; 
            scheme_type.IsVisible =false; 
            tartext.IsVisible =false; 
            tariff.IsVisible =false; 
            Tariff_picker.IsVisible =false; 
            InvNumText_star.IsVisible =false; 
            InvNumText.IsVisible =false;
            InvNum.IsVisible =false; 
            getlocation.IsVisible =false; 
            lattext_star.IsVisible =false; 
            lattext.IsVisible =false; 
            latitude.IsVisible =false; 
            lontext_star.IsVisible =false; 
            lontext.IsVisible =false; 
            longitude.IsVisible=false;
            mailtitle.IsVisible =false; 
            mailenter.IsVisible =false; 
            MailCheckBox1.IsVisible =false; 
            Mail1.IsVisible =false;
            Mail2.IsVisible =false; 
            MailCheckBox2.IsVisible =false; 
            MailCheckBox3.IsVisible =false; 
            Mail3.IsVisible =false;
            BoxView1.IsVisible =false;
            read_inv.IsVisible = false;

            // Shared navigation state is set here, including the toolbar icon and
            // Global.count_HomeClicked reset to 1.
            Global.nowpage = 15;
            ((MenuItem)(Global.Toolbar_ToHome)).Icon = "switch_cloud.png";
            Global.count_HomeClicked = 1;

            // Values 0 to 4 select English, Chinese, German, French or Japanese; any other value
            // leaves both arrays null, so Change_Language would then throw.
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
            Change_Language();
            // The callback returns true, so it runs every second for as long as the timer lives;
            // it copies nothing while the username box is empty or null.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (!string.IsNullOrEmpty(username.Text))
                {
                    Global.cloud_username = username.Text;
                    Global.cloud_password = password.Text;
                    Global.cloud_plantname = plantname.Text;
                    Global.cloud_planttype = planttype.SelectedIndex;
                    Global.cloud_inv_number = InvNum.Text;
                    Global.cloud_tariff = tariff.Text;
                    Global.cloud_latitude = latitude.Text;
                    Global.cloud_longitude = longitude.Text;
                    // Only the flag is stored for the first mail option, because Mail1 is a label
                    // showing the same-as-username text and holds no address of its own.
                    if (MailCheckBox1.IsChecked)
                    {
                        Global.cloud_mail1check = true;
                    }
                    else
                    {
                        Global.cloud_mail1check = false;
                    }
                    // An address is copied only while its box is checked; unchecking clears the
                    // flag but keeps the last copied address in Global.
                    if (MailCheckBox2.IsChecked)
                    {
                        Global.cloud_mail2 = Mail2.Text;
                        Global.cloud_mail2check = true;
                    }
                    else
                    {
                        Global.cloud_mail2check = false;
                    }
                    if (MailCheckBox3.IsChecked)
                    {
                        Global.cloud_mail3 = Mail3.Text;
                        Global.cloud_mail3check = true;
                    }
                    else
                    {
                        Global.cloud_mail3check = false;
                    }
                }
                return true; // returns true to repeat counting, false to stop timer
            });
        }

        public void show_marked_email()
        {
            try
            {
                string origin_email = Settings.cloud_username;
                if (!string.IsNullOrEmpty(origin_email))
                {
                    string checksign = "@";
                    // With no "@", IndexOf returns -1 and Substring(-1) throws
                    // ArgumentOutOfRangeException; the empty catch then leaves the username box
                    // unchanged.
                    int checknumber = origin_email.IndexOf(checksign, 0);
                    string endpart = origin_email.Substring(checknumber);
                    string firstpart = "";

                    // The count equals the index of "@", which is the length of the local part.
                    for (int i = 0; i < checknumber; i++)
                        firstpart += "*";

                    show = firstpart + endpart;
                    username.Text = show;
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Applies the fixed index-to-control mapping from Lang_Output; it needs Lang_Output set
        /// and holding at least 20 entries.
        /// </summary>
        public void Change_Language()
        {
            cloudtitle.Text = Lang_Output[0];
            registertitle.Text = Lang_Output[1];
            registeruser.Text = Lang_Output[2];
            username.Placeholder = Lang_Output[3];
            registerpw.Text = Lang_Output[4];
            password.Placeholder = Lang_Output[5];
            plant.Text = Lang_Output[6];
            plantname.Placeholder = Lang_Output[7];
            planttyp.Text = Lang_Output[8];
            InvNumText.Text = Lang_Output[9];
            InvNum.Placeholder = Lang_Output[10];
            tartext.Text = Lang_Output[11];
            lattext.Text = Lang_Output[12];
            lontext.Text = Lang_Output[13];
            mailtitle.Text = Lang_Output[14];
            mailenter.Text = Lang_Output[15];
            Mail1.Text = Lang_Output[16];
            Mail2.Placeholder = Lang_Output[17];
            Mail3.Placeholder = Lang_Output[18];

            Title = Lang_Output[19];
        }


        /// <summary>
        /// Compares the lengths of the label and alert tables and shows a "Language loading
        /// complete" alert when they differ or when the comparison throws.
        /// </summary>
        void Check_Language_Array()
        {
            try
            {
                if (Lang_EN.Length != Lang_DE.Length || Lang_DE.Length != Lang_FR.Length || Lang_FR.Length != Lang_JP.Length ||
                     Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length || Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length ||
                     Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length)
                {
                    DisplayAlert("", "Language loading complete", "OK");
                }
            }
            catch
            {
                DisplayAlert("", "Language loading complete", "OK!");
            }
        }


        void TapHomePage(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Reads every registration setting from the inverter into the form in a fixed order; any
        /// exception in a read or decode jumps to the failure alert, so fields after the failing
        /// step keep their old values.
        /// </summary>
        void TapReadInv(object sender, EventArgs args)
        {
            try
            {
                // The busy alerts take their texts from lang.Lang_Display, a different table from
                // this page's Lang_Display.
                if (Global.updating)
                {
                    DisplayAlert("", lang.Lang_Display[4], lang.Lang_Display[2]);
                }
                else if (Global.scanning)
                {
                    DisplayAlert("", lang.Lang_Display[5], lang.Lang_Display[2]);
                }
                else
                {
                    // Each setting is fetched in two steps using the Modbus function codes 6 and
                    // 3: write a selector to register 60566, then read a block starting at 60567;
                    // here selector 2 and one register give the registration flag.
                    connect.RecieveAndCheck(1, 6, 60566, 2);
                    connect.RecieveAndCheck(1, 3, 60567, 1); // inverter registor flag
                    string show_register = "";
                    // Payload bytes start at index 3 and each register holds two bytes, so one
                    // register spans indices 3 and 4; a zero byte ends the text early.
                    for (int i = 3; i < 5; i++)
                    {
                        if (connect.recievedata[i] == 0)
                            break;
                        show_register += ASCII.Chr(connect.recievedata[i]);
                    }
                    if (!string.IsNullOrEmpty(show_register))
                    {
                        // Any text in the flag selects the first server entry; an empty flag,
                        // whose first byte is zero, selects the second.
                        cloudPicker.SelectedIndex = 0;
                    }
                    else
                    {
                        cloudPicker.SelectedIndex = 1;
                    }

                    username.Text = "";
                    connect.RecieveAndCheck(1, 6, 60566, 6);
                    connect.RecieveAndCheck(1, 3, 60567, 32); // username
                    // Thirty-two registers give 64 bytes, indices 3 to 66, the longest text the
                    // loop can take.
                    for (int i = 3; i < 67; i++)
                    {
                        if (connect.recievedata[i] == 0)
                            break;
                        username.Text += ASCII.Chr(connect.recievedata[i]);
                    }

                    password.Text = "";
                    connect.RecieveAndCheck(1, 6, 60566, 7);
                    connect.RecieveAndCheck(1, 3, 60567, 8); // password
                    // Eight registers give 16 bytes, indices 3 to 18, matching the 8-16 character
                    // password range.
                    for (int i = 3; i < 19; i++)
                    {
                        if (connect.recievedata[i] == 0)
                            break;
                        password.Text += ASCII.Chr(connect.recievedata[i]);
                    }

                    plantname.Text = "";
                    connect.RecieveAndCheck(1, 6, 60566, 8);
                    connect.RecieveAndCheck(1, 3, 60567, 8); // plantname
                    for (int i = 3; i < 19; i++)
                    {
                        if (connect.recievedata[i] == 0)
                            break;
                        plantname.Text += ASCII.Chr(connect.recievedata[i]);
                    }

                    connect.RecieveAndCheck(1, 6, 60566, 15);
                    connect.RecieveAndCheck(1, 3, 60567, 1); // planttype
                    // Index 4 is the second byte of the single register read; the device value is
                    // one-based, so a byte of 2 selects picker entry 1.
                    planttype.SelectedIndex = connect.recievedata[4] - 1;

                    connect.RecieveAndCheck(1, 6, 60566, 16);
                    connect.RecieveAndCheck(1, 3, 60567, 1); // inverter_number
                    // Shows the second byte of the register, so counts up to 255 display exactly.
                    InvNum.Text = connect.recievedata[4].ToString();

                    tariff.Text = "";
                    connect.RecieveAndCheck(1, 6, 60566, 9);
                    connect.RecieveAndCheck(1, 3, 60567, 8); // Feed In Tariff
                    for (int i = 3; i < 19; i++)
                    {
                        if (connect.recievedata[i] == 0)
                            break;
                        tariff.Text += ASCII.Chr(connect.recievedata[i]);
                    }

                    connect.RecieveAndCheck(1, 6, 60566, 18);
                    connect.RecieveAndCheck(1, 3, 60567, 1); // tariff_unit
                    // Reads the unit for the tariff picker through bytetovalue rather than from a
                    // single byte.
                    Tariff_picker.SelectedIndex = connect.bytetovalue(connect.recievedata, 1);

                    latitude.Text = "";
                    connect.RecieveAndCheck(1, 6, 60566, 14);
                    connect.RecieveAndCheck(1, 3, 60567, 8); // latitude
                    for (int i = 3; i < 19; i++)
                    {
                        if (connect.recievedata[i] == 0)
                            break;
                        latitude.Text += ASCII.Chr(connect.recievedata[i]);
                    }

                    longitude.Text = "";
                    connect.RecieveAndCheck(1, 6, 60566, 13);
                    connect.RecieveAndCheck(1, 3, 60567, 8); // longitude
                    for (int i = 3; i < 19; i++)
                    {
                        if (connect.recievedata[i] == 0)
                            break;
                        longitude.Text += ASCII.Chr(connect.recievedata[i]);
                    }

                    connect.RecieveAndCheck(1, 6, 60566, 10);
                    connect.RecieveAndCheck(1, 3, 60567, 32); // mail 1
                    string show_mail1 = "";
                    // Only the first two bytes are checked: any address stored for selector 10
                    // ticks the first mail box; the address itself is not shown.
                    for (int i = 3; i < 5; i++)
                    {
                        if (connect.recievedata[i] == 0)
                            break;
                        show_mail1 += ASCII.Chr(connect.recievedata[i]);
                    }
                    if (!string.IsNullOrEmpty(show_mail1))
                    {
                        MailCheckBox1.IsChecked = true;
                    }
                    else
                    {
                        MailCheckBox1.IsChecked = false;
                    }

                    Mail2.Text = "";
                    connect.RecieveAndCheck(1, 6, 60566, 11);
                    connect.RecieveAndCheck(1, 3, 60567, 32); // mail 2
                    for (int i = 3; i < 67; i++)
                    {
                        if (connect.recievedata[i] == 0)
                            break;
                        Mail2.Text += ASCII.Chr(connect.recievedata[i]);
                    }
                    // Unlike the first option, the second and third show the read address and tick
                    // their box only when it is non-empty.
                    if (!string.IsNullOrEmpty(Mail2.Text))
                    {
                        MailCheckBox2.IsChecked = true;
                    }
                    else
                    {
                        MailCheckBox2.IsChecked = false;
                    }

                    Mail3.Text = "";
                    connect.RecieveAndCheck(1, 6, 60566, 12);
                    connect.RecieveAndCheck(1, 3, 60567, 32); // mail 3
                    for (int i = 3; i < 67; i++)
                    {
                        if (connect.recievedata[i] == 0)
                            break;
                        Mail3.Text += ASCII.Chr(connect.recievedata[i]);
                    }
                    if (!string.IsNullOrEmpty(Mail3.Text))
                    {
                        MailCheckBox3.IsChecked = true;
                    }
                    else
                    {
                        MailCheckBox3.IsChecked = false;
                    }
                }
                // Runs after the whole branch completes, so it also follows the busy alerts above.
                DisplayAlert(Lang_Display[5], Lang_Display[6], "OK");
            }
            catch
            {
                // Catches every failure of the reads, such as no response over the inverter's
                // Wi-Fi.
                DisplayAlert(lang.Lang_Display[10], Lang_Display[7], "OK");
            }
        }

        /// <summary>
        /// Only checks the busy flags: updating shows one alert and returns, scanning shows
        /// another, and otherwise nothing happens.
        /// </summary>
        void TapRegReset(object sender, EventArgs args)
        {
            if (Global.updating)
            {
                DisplayAlert("", lang.Lang_Display[4], lang.Lang_Display[2]);
                return;
            }
            if (Global.scanning)
            {
                DisplayAlert("", lang.Lang_Display[5], lang.Lang_Display[2]);
            }
        }

         /// <summary>
         /// Treats Global.awaitnav like updating; each alert is awaited so the next line runs only
         /// after the user dismisses it.
         /// </summary>
         async void TapRegSet(object sender, EventArgs args)
        {
            if((Global.updating) || (Global.awaitnav))
            {
                await DisplayAlert("", lang.Lang_Display[4], lang.Lang_Display[2]);
                return;
            }
            if (Global.scanning)
            {
                await DisplayAlert("", lang.Lang_Display[5], lang.Lang_Display[2]);
            }
        }

        /// <summary>
        /// Fills the location from the device GPS and stores it both in Global and in the form, so
        /// the timer copies the same text back.
        /// </summary>
        async void TapGetLocation(object sender, EventArgs args)
        {
            try
            {
                if ((Global.updating) || (Global.awaitnav))
                {
                    await DisplayAlert("", lang.Lang_Display[4], lang.Lang_Display[2]);
                    return;
                }

                if (Global.scanning)
                {
                    await DisplayAlert("", lang.Lang_Display[5], lang.Lang_Display[2]);
                    return;
                }

                Plugin.Geolocator.Abstractions.IGeolocator locator = CrossGeolocator.Current;

                // Waits at most 10 seconds; a timeout, denied permission or disabled GPS throws
                // and reaches the failure alert.
                var position = await locator.GetPositionAsync(timeoutMilliseconds: 10000);
                // Invariant culture keeps a dot as the decimal separator, so 25.033 is never
                // written as "25,033" under German or French settings.
                Global.cloud_latitude= position.Latitude.ToString(CultureInfo.InvariantCulture);
                Global.cloud_longitude= position.Longitude.ToString(CultureInfo.InvariantCulture);

                latitude.Text = position.Latitude.ToString(CultureInfo.InvariantCulture);
                longitude.Text = position.Longitude.ToString(CultureInfo.InvariantCulture);

                await DisplayAlert(Lang_Display[5], Lang_Display[9], "OK");
            }
            catch (Exception e)
            {
                await DisplayAlert(lang.Lang_Display[10], Lang_Display[10] , "OK");
            }
        }
    }
}
