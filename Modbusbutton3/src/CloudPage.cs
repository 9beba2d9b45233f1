/*
 * Drives a Xamarin.Forms page where a user sets up an inverter's cloud registration and picks the
 * cloud server it reports to. The constructor hides the server and plant-type controls, chooses
 * one label table and one alert table from Global.LanguageSet, applies them with Change_Language,
 * and starts a one-second timer that copies the form's fields into Global. TapCloudSet checks the
 * chosen server address, pads it to an even length and writes it two ASCII bytes per register
 * through the shared Modbus instance. Validation failures throw shared exception instances, which
 * its catch block matches by reference to pick a localized alert. show_marked_email puts a masked
 * copy of the stored email into the username entry.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Net.Http;
using Plugin.Connectivity;
namespace Modbusbutton3
{	
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CloudPage : ContentPage
    {
        /// <summary>
        /// The active label table, filled in the constructor from one of the Lang_ arrays.
        /// Change_Language reads it by position, so it must be set before that call.
        /// </summary>
        string[] Lang_Output;
        /// <summary>
        /// The active alert table, chosen together with Lang_Output. TapCloudSet reads entry 1 for
        /// an illegal character, 2 for ex2, 3 for an illegal length, 4 for no server chosen and 5
        /// for success.
        /// </summary>
        string[] Lang_Display;
        /// <summary>
        /// Change_Language reads entries 0 to 19 by position, so every Lang_ text array must keep
        /// at least 20 entries in this order.
        /// </summary>
        public string[] Lang_EN = new string[] {"CLOUD SERVER :",
                                                "INVERTER REGISTER (*item is required)",
                                                "Username:",
                                                "Enter Mail Address",
                                                "Password:",
                                                "8-16 characters",
                                                "Plant Name:",
                                                "3-16 characters",
                                                "Type:",
                                                "Number of inverters:",
                                                "Number: 1~12",
                                                "Tariff:",
                                                "Latitude:",
                                                "Longitude:",
                                                "Email Alerts",
                                                "Recieve Email When Error Occurs",
                                                "Same As Username",
                                                "Enter Mail Address",
                                                "Enter Mail Address",
                                                "Cloud",
                                              };
        /// <summary>
        /// Chinese labels, used when Global.LanguageSet is 1. Each slot holds the same item as in
        /// Lang_EN: slot 0 is the server title and slot 19 is the page title.
        /// </summary>
        public string[] Lang_CH = new string[] {"雲端伺服器",
                                                "逆變器註冊(*為必要)",
                                                "使用者名稱:",
                                                "輸入Email",
                                                "密碼 :",
                                                "8-16字元",
                                                "案場名稱:",
                                                "3-16字元",
                                                "類型",
                                                "逆變器數量",
                                                "數目 :1~12",
                                                "費率:",
                                                "緯度:",
                                                "經度:",
                                                "Email警示服務",
                                                "發生錯誤時接收Email",
                                                "與用戶名相同",
                                                "輸入Email",
                                                "輸入Email",
                                                "雲端",
                                              };
        /// <summary>
        /// German labels, used when Global.LanguageSet is 2. The slot order matches Lang_EN.
        /// </summary>
        public string[] Lang_DE = new string[] {"CLOUD-SERVER :",
                                                "IREGISTRIERUNG DES WECHSELRICHTERS (*notwendige Eingabe)",
                                                "Benutzername:",
                                                "E-Mail-Adresse",
                                                "Passwort:",
                                                "8-16 Zeichen",
                                                "Name der Anlage:",
                                                "3-16 Zeichen",
                                                "Anlagentyp:",
                                                "Anzahl Wechselrichter:",
                                                "erlaubte Werte: 1~12",
                                                "Einspeisetarif:",
                                                "Breitengrad:",
                                                "Längengrad::",
                                                "Email Alerts",
                                                "Sie erhalten eine E-Mail, falls ein Fehler auftritt",
                                                "Gleiche E-Mail-Addresse wie unter 'Benutzername' verwenden.",
                                                "E-Mail-Adresse",
                                                "Andere E-Mail-Adresse verwenden",
                                                "Cloud",
                                              };
        /// <summary>
        /// French labels, used when Global.LanguageSet is 3. The slot order matches Lang_EN.
        /// </summary>
        public string[] Lang_FR = new string[] {"SERVEUR CLOUD:",
                                                "ENREGISTREMENT DE L'OND. (*obligatoire)",
                                                "Nom de l'usager:",
                                                "Adresse e-mail",
                                                "Mot de passe:",
                                                "8-16 caractères",
                                                "Nom de l'installation :",
                                                "3-16 caractères",
                                                "Type d'installation:",
                                                "Nombre d'onduleurs:",
                                                "evaleur autorisée: 1~12",
                                                "Tarif:",
                                                "Latitude:",
                                                "Longitude:",
                                                "Email Alerts",
                                                "Recevez une notification en cas d'erreurs",
                                                "Adresse e-mail de l'usager",
                                                "Adresse e-mail",
                                                "Utilisez une autre adresse e-mail",
                                                "Cloud",
                                              };
        /// <summary>
        /// Japanese labels, used when Global.LanguageSet is 4. The slot order matches Lang_EN.
        /// </summary>
        public string[] Lang_JP = new string[] {"クラウドサーバ :",
                                                "パワコンの登録（＊：必須項目）",
                                                "ユーザー名:",
                                                "電子メールアドレス:",
                                                "パスワード:",
                                                "8-16 文字",
                                                "発電所名 :",
                                                "3-16 文字",
                                                "設置タイプ:",
                                                "インバータ番号:",
                                                "可能な値:1~12",
                                                "固定価格買取制度:",
                                                "緯度:",
                                                "経度:",
                                                "メール通知",
                                                "エラーが発生した場合は、メールを受信します",
                                                "「ユーザ名」と同じメールアドレスを使用してください。",
                                                "他のメールアドレスを使用してください。",
                                                "他のメールアドレスを使用してください。",
                                                "クラウド",
                                              };
        /// <summary>
        /// Alert texts, read by position like the label arrays. Each of the five alert arrays holds
        /// 14 entries in the same order, and this page reads only entries 1 to 5 of the chosen one.
        /// </summary>
        public string[] Lang_EN_DisplayAlert = new string[] {"Format Error",
                                                             "Have Illegal Char",
                                                             "Please Re-check URL",
                                                             "Illegal Length",
                                                             "Please Choose A Server",
                                                             "Success",
                                                             "Read/Set inverter data success",
                                                             "Unable to read inverter data, please check wifi connection to inverter",
                                                             "Cloud Register Info Has Been Changed",
                                                             "Get Location Success",
                                                             "Unable to get location, open GPS and try again later",
                                                             "Cloud Setting Has been Changed",
                                                             "Illegal Value",
                                                             "Click on 'OK'. The APP will automatically direct you to the page for Inverter connection",
                                                            };
        public string[] Lang_DE_DisplayAlert = new string[] {"Format-Fehler",
                                                             "Eingabe enthält ungültige Zeichen",
                                                             "Bitte URL überprüfen",
                                                             "Eingabe ist zu lang",
                                                             "Bitte einen Server auswählen",
                                                             "Erfolg",
                                                             "Lesen/Schreiben der Wechselrichter-Daten abgeschlossen",
                                                             "Keine Daten vom Wechselrichter nicht lesen. Bitte WiFi-Verbindung überprüfen",
                                                             "Registrierungsinformationen für Cloud wurden geändert",
                                                             "Ihren aktuellen Standort ermitteln",
                                                             "Kann aktuellen Standort nicht ermitteln. Bitte GPS öffnen und erneut versuchen",
                                                             "Cloud-Einstellungen wurden geändert",
                                                             "Ungültiger Wert",
                                                             "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Wechselrichter weiter.",
                                                            };
        public string[] Lang_FR_DisplayAlert = new string[] {"Erreur de format",
                                                             "Contient des caractères non supportés",
                                                             "Vérifier l'URL",
                                                             "Saisie trop longue",
                                                             "Sélectionnez un serveur",
                                                             "Effectué",
                                                             "Lecture/Ecriture des données de l'onduleur effectuée",
                                                             "Pas de données provenant de l'onduleur. Vérifiez la connexion Wi-Fi",
                                                             "Actualisation des données dans le Cloud réalisée",
                                                             "Obtenez vos coordonnées de localisation",
                                                             "Impossibilité d'obtenir les données de géolocalisation. Activez le GPS et relancer la requête",
                                                             "Les paramètres de connexion au Cloud ont étés changé",
                                                             "Valeur inappropriée",
                                                             "Click on 'Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion de l'onduleur.",
                                                            };
        public string[] Lang_CH_DisplayAlert = new string[] {"格式錯誤",
                                                             "有非法字符",
                                                             "請重新檢查格式",
                                                             "非法長度",
                                                             "請選擇一個服務器",
                                                             "成功",
                                                             "讀取逆變器數據成功",
                                                             "無法讀取逆變器數據，請檢查WiFi連接到逆變器",
                                                             "雲端註冊信息已經更改",
                                                             "獲取位置成功",
                                                             "無法獲取位置，打開GPS，稍後再試",
                                                             "雲端設置已經更改",
                                                             "非法值",
                                                             "點選'OK'，APP將自動導向連接逆變器的頁面",
                                                            };
        public string[] Lang_JP_DisplayAlert = new string[] {"フォーマットエラー",
                                                             "入力には、サポートされていない文字が含まれています",
                                                             "確認してくださいURL",
                                                             "入力が長すぎます",
                                                             "サーバーを選択してください。",
                                                             "成功",
                                                             "パワコンの読み出し/書き込みが終了しました。",
                                                             "インバータデータを読み込めません。 インバータへのWi-Fi接続を確認してください。",
                                                             "クラウドレジスタ情報が変更されました",
                                                             "現在地を取得します",
                                                             "場所を設定できません。 GPSを開いてもう一度やり直してください。",
                                                             "クラウド設定を変更しました。",
                                                             "不正な値です",
                                                             "Click on 'OK'. The APP will automatically direct you to the page for Inverter connection",
                                                            };
        /// <summary>
        /// A single Modbus instance that every register write on this page goes through.
        /// </summary>
        Modbus connect = new Modbus();
        /// <summary>
        /// The built-in server address, used when cloudPicker is at index 0. TapCloudSet may append
        /// a NUL to it, and that padded value stays in the field for as long as the page exists.
        /// </summary>
        private string URL = "cloud.solarportal.example";
        /// <summary>
        /// These exceptions are thrown as shared instances, and the catch blocks tell them apart by
        /// reference, not by type or message. A new Exception with the same text would land in the
        /// catch-all branch instead.
        /// </summary>
        private Exception ex = new Exception("Illegal Char");
        private Exception ex2 = new Exception("Please Confirm Password");
        private Exception ex3 = new Exception("Illegal Length");
        private Exception ex4 = new Exception("No Choose Item");
        private Exception ex5 = new Exception("Format Error");
        private Exception ex6 = new Exception("Illegal Value");
        /// <summary>
        /// Holds the masked form last put into username.
        /// </summary>
        private string show = "";
        /// <summary>
        /// Builds the page in a fixed order: it hides controls, adjusts the buttons for a first
        /// install, updates Global, selects and applies the language tables, and then starts the
        /// sync timer.
        /// </summary>
        public CloudPage() 
        {
            InitializeComponent();
            // The cloud-server selection and the plant type and scheme controls start hidden.
            cloudtitle.IsVisible = false;
            cloudPicker.IsVisible = false;
            planttyp_star.IsVisible = false;
            planttyp.IsVisible = false;
            planttype.IsVisible = false;
            scheme_star.IsVisible = false;
            scheme.IsVisible = false;
            scheme_type.IsVisible = false;
            // On first install the register-set and read buttons are hidden and only the next step
            // is offered.
            if (Settings.First_INSTALL == 1)
            {
                regset.IsVisible = false;
                read_inv.IsVisible = false;
                next.IsVisible = true;
            }
            // These shared Global values are set when the page is constructed, not when it appears
            // on screen.
            Global.nowpage = 9;
            Global.Toolbar_ToHome.Icon = "switch_cloud.png";
            Global.count_HomeClicked = 1;
            // Index 0–4 selects EN, CH, DE, FR or JP; any other value falls back to English.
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
            // Must run after the switch, because it indexes Lang_Output and would fail on an array
            // that has not been set.
            Change_Language();
            // Both branches return true, so this runs every second for as long as the app runs.
            // Form values are mirrored into Global only while the username is non-empty. Mail
            // addresses 2 and 3 are copied only when their boxes are checked.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (!String.IsNullOrEmpty(username.Text))
                {
                    Global.cloud_username = username.Text;
                    Global.cloud_password = password.Text;
                    Global.cloud_plantname = plantname.Text;
                    // Picker.SelectedIndex is -1 when nothing is selected, and that -1 is copied
                    // as well.
                    Global.cloud_planttype = planttype.SelectedIndex;
                    Global.cloud_inv_number = InvNum.Text;
                    Global.cloud_tariff = tariff.Text;
                    Global.cloud_latitude = latitude.Text;
                    Global.cloud_longitude = longitude.Text;

                    // Mail 1 has no text box of its own, so only its checked flag is copied.
                    if (MailCheckBox1.IsChecked == true)
                        Global.cloud_mail1check = true;
                    else
                        Global.cloud_mail1check = false;

                    // When a box is unchecked, only its flag is cleared. Global.cloud_mail2 keeps
                    // the last address copied while the box was checked, and the same holds for
                    // mail 3.
                    if (MailCheckBox2.IsChecked == true)
                    {
                        Global.cloud_mail2 = Mail2.Text;
                        Global.cloud_mail2check = true;
                    }
                    else
                        Global.cloud_mail2check = false;

                    if (MailCheckBox3.IsChecked == true)
                    {
                        Global.cloud_mail3 = Mail3.Text;
                        Global.cloud_mail3check = true;
                    }
                    else
                        Global.cloud_mail3check = false;
                    return true;
                }
                return true;
            }
            );
        }
        /// <summary>
        /// Compares the array lengths pair by pair: the EN, DE, FR and JP label arrays, then the
        /// matching alert arrays. Any mismatch shows the same 'Language loading complete' alert,
        /// and so does any exception, with only the button text differing. DisplayAlert is not
        /// awaited, so the method returns before the alert is closed.
        /// </summary>
        private void Check_Language_Array()
        {
            try { if (Lang_EN.Length != Lang_DE.Length || Lang_DE.Length != Lang_FR.Length || Lang_FR.Length != Lang_JP.Length || Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length || Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length || Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length) { DisplayAlert("", "Language loading complete", "OK"); } }
            catch { DisplayAlert("", "Language loading complete", "OK!"); }
        }
        /// <summary>
        /// Rebuilds the username entry from Settings.Cloud_Email, replacing every character before
        /// the first '@' with '*'. A null or empty stored address leaves the entry unchanged.
        /// </summary>
        public void show_marked_email()
        {
            try
            {
                string str = Settings.Cloud_Email;
                if (!String.IsNullOrEmpty(str))
                {
                    string str_update = "@";
                    int n = str.IndexOf(str_update, 0);
                    // If there is no '@', IndexOf returns -1 and Substring(-1) throws
                    // ArgumentOutOfRangeException. The empty catch then leaves the entry as it
                    // was.
                    string str_tmp2 = str.Substring(n);
                    string str_ex = "";
                    for (int i = 0; i < n; i++)
                        str_ex += "*";
                    // The masked text goes into the entry, so the constructor's timer will copy it
                    // into Global.cloud_username like any typed value.
                    show = str_ex + str_tmp2;
                    username.Text = show;
                }
            }
            catch (Exception e) { } 
        }
        /// <summary>
        /// Sets each label, each placeholder and the page title from a fixed position in
        /// Lang_Output, and changes nothing else. Changing the language therefore means choosing
        /// the tables first and then calling this method again.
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
            this.Title = Lang_Output[19];
        }
        private void TapHomePage(object sender, EventArgs args)
        {
        }
        /// <summary>
        /// Only reports a busy state. While Global.updating is set, it shows entry 4 of
        /// lang.Lang_Display and stops. Otherwise, if Global.scanning is set, it shows entry 5.
        /// Both alerts come from lang.Lang_Display, not from this page's table.
        /// </summary>
        private void TapRegReset(object sender, EventArgs args)
        {
            if (Global.updating == true)
            {
                DisplayAlert("", lang.Lang_Display[4], lang.Lang_Display[2]);
                return;
            }
            if (Global.scanning == true)
            {
                DisplayAlert("", lang.Lang_Display[5], lang.Lang_Display[2]);
            }
        }
        /// <summary>
        /// Clears the custom address and points the picker back at the built-in one. It does not
        /// reset cloudurl's text color, which validation may have turned red.
        /// </summary>
        private void TapCloudReset(object sender, EventArgs args)
        {
            cloudurl.Text = "";
            // Index 0 is the built-in server address; index 1 takes the text in cloudurl.
            cloudPicker.SelectedIndex = 0;
        }
        /// <summary>
        /// Refuses to run while an update or scan is in progress, then checks the address length
        /// and characters, pads the address, writes 2 to 60566 and then writes the address
        /// registers. Every validation failure throws one of the shared exceptions, so the catch
        /// block can show the matching message.
        /// </summary>
        private void TapCloudSet(object sender, EventArgs args)
        {
            // Uses the same busy checks as TapRegReset, but here both checks return before
            // anything is validated or written.
            if (Global.updating == true)
            {
                DisplayAlert("", lang.Lang_Display[4], lang.Lang_Display[2]);
                return;
            }
            if (Global.scanning == true)
            {
                DisplayAlert("", lang.Lang_Display[5], lang.Lang_Display[2]);
                return;
            }
            try
            {
                
                byte[] switch_int = new byte[64];
                for (int i = 0; i < 64; i++)
                {
                    switch_int[i] = 0;
                }
                if (cloudPicker.SelectedIndex == 0)
                {
                    // The address must be 3 to 63 characters. After padding that is at most 64
                    // bytes, i.e. 32 registers from 60567 up to 60598.
                    if (URL.Length < 3 || URL.Length > 63)
                    {
                        throw ex3;
                    }
                    // Characters go out in pairs, so an odd length gets one NUL appended. A
                    // 5-character address becomes 6 bytes, written as 3 registers. The padding
                    // stays in the field, so a later call sees an even length and adds nothing
                    // more.
                    if (URL.Length % 2 == 1)
                        URL += Convert.ToChar(0).ToString();
                    switch_int = ASCII.ASC(URL);
                }
                else if (cloudPicker.SelectedIndex == 1)
                {
                    // The length is checked before padding, so 63 typed characters become 64
                    // bytes, the most that fits in the 32 address registers.
                    if (cloudurl.Text.Length < 3 || cloudurl.Text.Length > 63)
                    {
                        // Red marks the entry as invalid. Nothing in this method sets the color
                        // back after a later successful send.
                        cloudurl.TextColor = Color.Red;
                        throw ex3;
                    }
                    // Padding also changes the text shown in the entry. Typing 'abc' makes it
                    // 'abc' plus a NUL, which is sent as 24930 to 60567 and 99*256 + 0 = 25344 to
                    // 60568.
                    if (cloudurl.Text.Length % 2 == 1)
                        cloudurl.Text += Convert.ToChar(0).ToString();
                    switch_int = ASCII.ASC(cloudurl.Text);
                }
                else
                {
                    // Any other SelectedIndex ends here, including -1 when nothing is selected,
                    // and leads to the 'choose a server' alert.
                    throw ex4;
                }
                for (int i = 0; i < switch_int.Length; i++)
                {
                    // Each byte from ASCII.ASC must pass ASCII.IsValidPw. The first byte that
                    // fails throws ex, so a bad address stops before anything is written.
                    if (!ASCII.IsValidPw(switch_int[i]))
                    {
                        cloudurl.TextColor = Color.Red;
                        throw ex;
                    }
                }
                // 60566 receives 2 before any address register is written.
                connect.RecieveAndCheck(1, 6, 60566, 2);
                // Each register holds two ASCII bytes, with the first byte high: "ab" gives
                // 0x61*256 + 0x62 = 24930 at 60567. The even-length padding above keeps
                // switch_int[i+1] in range.
                for (int i = 0; i < switch_int.Length; i+=2)
                {
                    // The writes run one after another. If one throws, the loop stops there,
                    // registers already written keep their new values, and the catch-all branch
                    // reports OFFLINE.
                    connect.RecieveAndCheck(1, 6, (ushort)(60567 + i/2), (ushort)(switch_int[i]*256 + switch_int[i+1]));
                }
                // The success alert uses this page's Lang_Display entry 5 as its title with an
                // empty message. It is reached only when every write returned without throwing.
                DisplayAlert(Lang_Display[5], "", "OK");
            }
            catch (Exception ex)
            {
                // Each matched branch takes its title from lang.Lang_Display entry 10 and its
                // message from this page's Lang_Display.
                if (ex == this.ex)
                {
                    DisplayAlert(lang.Lang_Display[10], Lang_Display[1], "OK");
                }
                else if (ex == this.ex2)
                {
                    DisplayAlert(lang.Lang_Display[10], Lang_Display[2], "OK");
                }
                else if (ex == this.ex3)
                {
                    DisplayAlert(lang.Lang_Display[10], Lang_Display[3], "OK");
                }
                else if (ex == this.ex4)
                {
                    DisplayAlert(lang.Lang_Display[10], Lang_Display[4], "OK");
                }
                else
                {
                    // Any exception not matched above is treated as a lost connection. On the
                    // first such failure after Global.firstopen is set, an extra alert from
                    // lang.Lang_Display is shown, and the flag is cleared so that alert appears
                    // only once.
                    if (Global.firstopen == true)
                    {
                        Global.firstopen = false;
                        DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                    }
                    ((MenuItem)Global.Refresh).Text = "OFFLINE";
                    // Global.Refresh is cast to MenuItem and relabeled OFFLINE before this alert
                    // is shown.
                    DisplayAlert(lang.Lang_Display[10], "OFFLINE", "OK");
                }
            }
        }

        private void Tariff_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Runs on every plant-type change, including changes made from code, and replaces the
        /// scheme_type items completely rather than adding to them.
        /// </summary>
        private void planttype_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
            // Plant type index 3 offers two schemes; every other plant type has only one.
            if (planttype.SelectedIndex == 3)
            {
                scheme_type.Items.Clear();
                scheme_type.Items.Add("NMA");
                scheme_type.Items.Add("Self-Consumption");
            }
            else
            {
                scheme_type.Items.Clear();
                scheme_type.Items.Add("FiT/PPA");
            }
            // Selecting the first entry every time keeps scheme_type from being left at -1 after
            // its list is rebuilt.
            scheme_type.SelectedIndex = 0;
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back button, so it never leaves this page.
            return true;
        }
    }
}
