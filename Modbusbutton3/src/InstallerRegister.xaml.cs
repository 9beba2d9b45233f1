/*
 * Registers an installer account: the page shows its labels in one of five languages, checks the
 * entered country, company, email, phone and password on the device, then posts the form to the
 * server and acts on the reply. The constructor picks a label table and an alert table from
 * Global.LanguageSet, and every later message is read from the alert table by index, so all tables
 * must keep the same order. Btn_RegPostClicked throws one of the preset exception fields for each
 * failed check, and its catch tells them apart by reference to choose the alert. Reg_PostRequest
 * turns the HTTP reply into a UID_INFO in which user_id 65535 marks failure, and the click handler
 * then either switches to the login page or opens the WiFi_Control_Center popup and waits for it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstallerRegister : ContentPage
    {
        /// <summary>
        /// Reply shape of the registration request, filled by JsonConvert from the response body;
        /// Reg_PostRequest also builds it by hand for failures, with user_id 65535 and uid "FAIL"
        /// or "Fail".
        /// </summary>
        public class UID_INFO
        {
            public int user_id { get; set; }
            public string uid { get; set; }
            /// <summary>
            /// Returns an empty string, so printing an instance shows neither field.
            /// </summary>
            public override string ToString()
            {
                return "";
            }
        }

        /// <summary>
        /// Page text per language, read by Change_Language at indexes 0 to 8; each of the five
        /// label tables has nine entries in the same order.
        /// </summary>
        public string[] Lang_EN = new string[] {
            "INSTALLER ACCOUNT REGISTRATION",   // 0
            "COUNTRY:",
            "COMPANY:",
            "EMAIL:",
            "PHONE:",
            "PASSWORD:",
            "CONFIRM PASSWORD:",
            "Please indicate the approximate number of PV systems you install per day.",
            "REGISTER",
        };

        public string[] Lang_CH = new string[] {
            "安裝業者帳號註冊",   // 0
            "國家:",
            "公司:",
            "電子郵件:",
            "電話:",
            "密碼:",
            "確認密碼:",
            "請選擇你一天中可安裝的逆變器數量:",
            "進行註冊",
        };

        public string[] Lang_DE = new string[] {
            "REGISTRIERUNG ALS INSTALLATEUR",   // 0
            "LAND:",
            "FIRMA:",
            "E-MAIL:",
            "TELEFON:",
            "PASSWORT:",
            "PASSWORT BESTÄTIGEN:",
            "Bitte geben Sie an, wie viele PV-Anlagen Sie pro Tag in etwa installieren.",
            "REGISTRIEREN",
        };

        public string[] Lang_FR = new string[] {
            "ENREGISTREMENT DU COMPTE DE L'INSTALLATEUR",   // 0
            "PAYS:",
            "SOCIETE:",
            "E-MAIL:",
            "TÉLÉPHONE:",
            "MOT DE PASSE:",
            "CONFIRMEZ LE MOT DE PASSE:",
            "Par mesure de sécurité : veuillez définir la quantité maximale de centrales pouvant être installée par jour?",
            "ENREGISTREMENT",
        };

        public string[] Lang_JP = new string[] {
            "作業者アカウントの登録",  // 0
            "国:",
            "会社:",
            "電子メール:",
            "電話:",
            "パスワード:",
            "確認パスワード:",
            "1日に設置するパワコンの制限数を選択してください:",
            "登録",
        };

        /// <summary>
        /// Alert text read by index: 0 to 5 and 9 by the local checks and the catch in
        /// Btn_RegPostClicked, 0 to 7 by the server error codes 1 to 8 in Reg_PostRequest, 11 on
        /// acceptance, 12 for a "FAIL" reply and 13 when the request throws; each of the five alert
        /// tables has fourteen entries.
        /// </summary>
        public string[] Lang_EN_DisplayAlert = new string[] {
            "Username error",   // 0
            "Company error",
            "Region error",
            "Email error",
            "Phone number error",
            "The password must be 8 to 16 characters long!",
            "Confirm password error",
            "The Email is already registered",
            "Please check your internet connection", // 8
            "Can't connect to ObroLix Cloud server, Please check your internet connection",
            "Registration failed",
            "Please give us 1 to 2 days to process your registration request.",
            "Undefined installer ID",   // 12
            "Please check internet connection.",    // 13
        };

        public string[] Lang_CH_DisplayAlert = new string[] {
            "Username error",   // 0
            "Company error",
            "Region error",
            "Email error",
            "Phone number error",
            "The password must be 8 to 16 characters long!",
            "Confirm password error",
            "The Email is already registered",
            "Please check your internet connection", // 8
            "Can't connect to ObroLix Cloud server, Please check your internet connection",
            "Registration failed",
            "Please give us 1 to 2 days to process your registration request.",
            "Undefined installer ID",   // 12
            "Please check internet connection.",    // 13
        };

        public string[] Lang_DE_DisplayAlert = new string[] {
            "Fehler bei Nutzername",   // 0
            "Fehler bei Firma",
            "Fehler bei Region",
            "Fehler bei E-Mail",
            "Fehler bei Telefonnummer",
            "Das Passwort muss 8 bis 16 Zeichen lang sein.",
            "Fehler bei Passwort bestätigen",
            "Die E-Mail-Adresse ist schon registriert.",
            "Bitte überprüfen Sie Ihre Internetverbindung.", // 8
            "Can't connect to ObroLix Cloud server. Please check your internet connection.",
            "Registrierung fehlgeschlagen",
            "Bitte geben Sie uns 1 bis 2 Tage Zeit, Ihre Registrierungsanfrage zu bearbeiten.",
            "Undefinierte Installer-ID",   // 12
            "Bitte prüfen Sie die Internetverbindung.",    // 13
        };

        public string[] Lang_FR_DisplayAlert = new string[] {
            "Erreur sur le nom d'utilisateur",   // 0
            "Erreur sur le nom de la société",
            "Erreur de région",
            "Erreur d'adresse électronique",
            "Erreur de numéro de téléphone",
            "Le mot de passe doit comporter entre 8 et 16 caractères.",
            "Erreur lors de la confirmation du mot de pass",
            "Adresse électronique déjà enregistrée.",
            "Veuillez vérifier la connexion internet.", // 8
            "Impossible de se connecter au serveur ObroLix Cloud. Veuillez vérifier votre connexion Internet.",
            "Échec d'enregistrement",
            "Après inscription, veuillez attendre l'approbation par l'administrateur du système (cela peut prendre 1 à 2 jours).",
            "ID d'installateur non défini",   // 12
            "Veuillez vérifier votre connexion Internet.",    // 13
        };

        public string[] Lang_JP_DisplayAlert = new string[] {
            "ユーザー名エラー",   // 0
            "企業エラー",
            "領域誤差",
            "電子メールエラー",
            "電話番号エラー",
            "The password must be 8 to 16 characters long!",
            "設定したパスワードと一致しません",
            "登録済みの電子メールです",
            "インターネット接続を確認してください。", // 8
            "クラウドサーバに接続できませんので、インターネットをご確認ください。",
            "登録失敗",
            "登録完成",
            "この代理店IDは存在しません",   // 12
            "インターネット接続を確認してください。",    // 13
        };

        /// <summary>
        /// Active label table, set once in the constructor from Global.LanguageSet.
        /// </summary>
        private string[] Lang_Output;
        /// <summary>
        /// Active alert table, set together with Lang_Output.
        /// </summary>
        private string[] Lang_Display;

        /// <summary>
        /// Preset exceptions thrown by Btn_RegPostClicked; its catch compares the caught object
        /// with these fields by reference, so a check must throw the field itself, not a new
        /// exception with the same text.
        /// </summary>
        System.Exception ex0 = new System.Exception("USER NAME錯誤");
        System.Exception ex1 = new System.Exception("COMPANY ");
        System.Exception ex2 = new System.Exception("country");
        System.Exception ex3 = new System.Exception("email");
        System.Exception ex4 = new System.Exception("pw格式不符");
        System.Exception ex5 = new System.Exception("沒選擇 WantToCloudPicker");
        System.Exception ex6 = new System.Exception("沒選擇 Country");
        System.Exception ex7 = new System.Exception("沒選擇 Model");
        System.Exception ex8 = new System.Exception("Plant name length");
        System.Exception ex9 = new System.Exception("phone格式不符");

        /// <summary>
        /// Set from the gender picker's selected item; the request sends gender.SelectedIndex, not
        /// this text.
        /// </summary>
        string gender_string = "";

        /// <summary>
        /// Value sent as limit_inv; the start value "10" matches radio index 0, which the
        /// constructor selects.
        /// </summary>
        string Installer_Limit_Inv = "10";

        public InstallerRegister()
        {
            InitializeComponent();

            // Only values 0 to 4 are handled; any other value leaves Lang_Output null, and
            // Change_Language then throws inside the constructor.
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

            // Must run after the switch, since it indexes Lang_Output.
            Change_Language();
            Global.nowpage = 13;

            // Later requests build their address by appending the script path to WebURL.URL, so it
            // is set before any button can be pressed.
            WebURL.URL = WebURL.online_server;

            // The three choices map to indexes 0, 1 and 2, which LocationRadioGroup_CheckedChanged
            // turns back into "10", "20" and "50".
            LocationRadioGroup.ItemsSource = new string[] { "10", "20", "50" };
            // On iOS the group is drawn at 80 percent size and each of the three items gets a
            // width request of 70.
            if (Device.RuntimePlatform == "iOS")
            {
                LocationRadioGroup.Scale = 0.8;
                LocationRadioGroup.Items[0].WidthRequest = 70;
                LocationRadioGroup.Items[1].WidthRequest = 70;
                LocationRadioGroup.Items[2].WidthRequest = 70;
            }
            // Going through -1 makes the assignment of 0 a real change of index even if the
            // control already held 0.
            LocationRadioGroup.SelectedIndex = -1;
            LocationRadioGroup.SelectedIndex = 0;
        }

        /// <summary>
        /// Writes the nine label texts from Lang_Output to the page title and controls; index 0
        /// serves as both the navigation title and the heading label.
        /// </summary>
        public void Change_Language()
        {
            this.Title = Lang_Output[0];
            title.Text = Lang_Output[0];
            country_label.Text = Lang_Output[1];
            COMPANY_label.Text = Lang_Output[2];
            register_email.Text = Lang_Output[3];
            PHONE_label.Text = Lang_Output[4];
            register_pw.Text = Lang_Output[5];
            register_pw2.Text = Lang_Output[6];
            install_limit.Text = Lang_Output[7];
            Btn_RegPost.Text = Lang_Output[8];
        }

        /// <summary>
        /// Compares the lengths of the five label tables and of the five alert tables in a chain of
        /// adjacent pairs, so any single table of a different length triggers the alert; a null
        /// table throws and reaches the catch, which shows the same text with "OK!".
        /// </summary>
        private void Check_Language_Array()
        {
            try
            {
                if ((Lang_EN.Length != Lang_CH.Length) ||
                   (Lang_CH.Length != Lang_DE.Length) ||
                   (Lang_DE.Length != Lang_FR.Length) ||
                   (Lang_FR.Length != Lang_JP.Length) ||
                   (Lang_EN_DisplayAlert.Length != Lang_CH_DisplayAlert.Length) ||
                   (Lang_CH_DisplayAlert.Length != Lang_DE_DisplayAlert.Length) ||
                   (Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length) ||
                   (Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length))
                {
                    DisplayAlert("", "Language loading complete", "OK");
                }
            }
            catch
            {
                DisplayAlert("", "Language loading complete", "OK!");
            }
        }

        /// <summary>
        /// Each time the page appears the gender picker returns to its first entry, which also
        /// drives gender_pickerSelectedIndexChanged if the index changes.
        /// </summary>
        protected override void OnAppearing()
        {
            gender.SelectedIndex = 0;
        }


        /// <summary>
        /// Checks run in a fixed order, country, company, email, phone, password, and the first
        /// failure throws and skips the rest, so only one alert is shown per tap; the second
        /// password is not compared here and is left to the server.
        /// </summary>
        public async void Btn_RegPostClicked(object sender, EventArgs e)
        {
            try
            {
                // Stays "Null" only until the check below, which throws ex2 when no country is
                // chosen.
                string country_name = "Null";

                if (country_picker.SelectedIndex >= 0)
                {
                    country_name = country_picker.Items[country_picker.SelectedIndex];
                }
                else
                {
                    throw ex2;
                }


                // Company must be 1 to 32 characters; an empty or null text throws ex1, alert
                // index 1.
                if (string.IsNullOrEmpty(COMPANY.Text) || (COMPANY.Text.Length > 32))
                {
                    throw ex1;
                }
                
                // Colours are reset to black before each check so a field corrected since the last
                // tap loses its red marking.
                reg_email.TextColor = Color.Black;
                if (ASCII.IsValidMail(reg_email.Text) == true)
                {
                    // Addresses that pass IsValidMail must also be 5 to 64 characters long.
                    if ((reg_email.Text.Length < 5) || (reg_email.Text.Length > 64))
                    {
                        reg_email.TextColor = Color.Red;
                        throw ex3;
                    }

                    if (reg_email.Text.Length % 2 == 1)
                    {
                        ASCII.ASC(reg_email.Text + Convert.ToChar(0));
                    }
                    else
                    {
                        ASCII.ASC(reg_email.Text);
                    }
                }
                else
                {
                    reg_email.TextColor = Color.Red;
                    throw ex3;
                }
                

                // An empty phone throws ex4 and a rejected character throws ex9; both end in alert
                // index 4.
                if (string.IsNullOrEmpty(PHONE.Text))
                {
                    throw ex4;
                }
                else
                {
                    byte[] num = new byte[256];
                    // The 256-byte array is replaced by the array ASCII.ASC returns, so the loop
                    // runs over that array's length.
                    num = ASCII.ASC(PHONE.Text);
                    PHONE.TextColor = Color.Black;
                    for(int i = 0; i < num.Length;i++)
                    {
                        if (ASCII.IsValidPhoneNumber(num[i]) == false)
                        {
                            PHONE.TextColor = Color.Red;
                            throw ex9;
                        }
                    }

                }
                
                byte[] num_checker = new byte[16];

                reg_pw.TextColor = Color.Black;
                
                // Password must be 8 to 16 characters; for example "abc" with length 3 throws ex5,
                // which shows alert index 5, the length message; a rejected character below throws
                // the same exception and shows the same text.
                if (reg_pw.Text.Length < 8 || reg_pw.Text.Length > 16)
                {
                    reg_pw.TextColor = Color.Red;
                    throw ex5;
                }

                num_checker = ASCII.ASC(reg_pw.Text);
                for (int i = 0; i < num_checker.Length; i++)
                {
                    if (ASCII.IsValidCharAndSymbol(num_checker[i]) == false)
                    {
                        reg_pw.TextColor = Color.Red;
                        throw ex5;
                    }
                }
                
                // Sends the gender as its picker index and the install limit from
                // Installer_Limit_Inv; username, family name and installer code are sent without
                // local checks.
                var result = await Reg_PostRequest(
                    WebURL.URL + "includes/app_installer_register.php",
                    country_name,
                    COMPANY.Text,
                    username.Text,
                    reg_email.Text,
                    PHONE.Text,
                    reg_pw.Text,
                    reg_pw2.Text,
                    gender.SelectedIndex.ToString(),
                    family_name.Text, Installer_Limit_Inv, Installer_Code.Text);

                // Only the exact upper-case "FAIL", which Reg_PostRequest returns for the body
                // "US=1", lands here; its other failures use "Fail" and fall to the 65535 test
                // below.
                if (result.uid == "FAIL") // Regfail
                {
                    await DisplayAlert("", Lang_Display[12], "ok");
                }
                else
                {
                    // Reached for every failed request other than "US=1", including the server's
                    // numbered error codes after their own alert has been shown.
                    if (result.user_id == 65535) // Registration failed
                    {
                        await DisplayAlert("", Lang_Display[9], "ok");
                        // Opens the WiFi_Control_Center popup with Scan_Target set beforehand,
                        // then polls once a second until Is_Selecting_Device turns false, so the
                        // handler does not finish while the popup is in use.
                        WiFi_Control_Center.Scan_Target = 4;
                        await Navigation.PushPopupAsync(new WiFi_Control_Center());

                        while (WiFi_Control_Center.Is_Selecting_Device == true)
                        {
                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }
                    }
                    else // Registration accepted
                    {
                        await DisplayAlert("", Lang_Display[11], "ok");
                        // Any reply whose user_id is not 65535 counts as accepted; the page then
                        // sets these globals and replaces MainPage with a new NavigationPage
                        // rooted at LoginPage, which drops the current navigation stack.
                        Global.Installer_ID = 9999;
                        Global.Main_Entry = 1;
                        Application.Current.MainPage = new NavigationPage(new LoginPage());
                    }
                }

            }
            catch (Exception ex)
            {
                // Reference comparison picks the alert for each preset exception; ex9 reuses alert
                // index 4, the same text as ex4.
                if (ex == ex0)
                {
                    await DisplayAlert("", Lang_Display[0], "ok");
                }
                else if (ex == ex1)
                {
                    await DisplayAlert("", Lang_Display[1], "ok");
                }
                else if (ex == ex2)
                {
                    await DisplayAlert("", Lang_Display[2], "ok");
                }
                else if (ex == ex3)
                {
                    await DisplayAlert("", Lang_Display[3], "ok");
                }
                else if (ex == ex4)
                {
                    await DisplayAlert("", Lang_Display[4], "ok");
                }
                else if (ex == ex5)
                {
                    await DisplayAlert("", Lang_Display[5], "ok");
                }
                else if (ex == ex6)
                {
                    // The ex6, ex7 and ex8 branches show an alert with empty text.
                    await DisplayAlert("", "", "ok");
                }
                else if (ex == ex7)
                {
                    await DisplayAlert("", "", "ok");
                }
                else if (ex == ex8)
                {
                    await DisplayAlert("", "", "ok");
                }
                else if (ex == ex9)
                {
                    await DisplayAlert("", Lang_Display[4], "ok");
                }
                else
                {
                    // Any exception that is not one of the preset fields, such as one raised from
                    // a null entry text, shows alert index 9 and opens the same WiFi popup wait as
                    // a failed registration.
                    await DisplayAlert("", Lang_Display[9], "ok");

                    WiFi_Control_Center.Scan_Target = 4;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());

                    while (WiFi_Control_Center.Is_Selecting_Device == true)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }
            }
        }

        /// <summary>
        /// Posts the form fields and maps the reply: body "US=1" gives uid "FAIL"; a JSON body
        /// gives the parsed UID_INFO; a numeric body 1 to 8 shows the matching alert and gives uid
        /// "Fail"; a non-success status gives uid "Fail"; any exception, including the 10 second
        /// timeout, shows alert index 13 and gives uid "Fail". Every failure carries user_id 65535.
        /// </summary>
        private async Task<UID_INFO> Reg_PostRequest(string URL, string region, string company, string username, string email, string number, string password,
            string confirm_password, string gender, string fanm, string limit_inv, string Code)
        {
            UID_INFO fail_info = new UID_INFO();
            fail_info.uid = "FAIL";
            fail_info.user_id = 65535;

            try
            {
                // The client is created per call and disposed after the reply is read; requests
                // taking more than 10 seconds are cancelled and end in the outer catch.
                using (var httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) })
                {
                    // The installer code is sent under the key agent_sn; the other keys repeat the
                    // parameter names.
                    var form = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("region", region),
                        new KeyValuePair<string, string>("company", company),
                        new KeyValuePair<string, string>("username", username),
                        new KeyValuePair<string, string>("email", email),
                        new KeyValuePair<string, string>("number", number),
                        new KeyValuePair<string, string>("password", password),
                        new KeyValuePair<string, string>("confirm_password", confirm_password),
                        new KeyValuePair<string, string>("gender", gender),
                        new KeyValuePair<string, string>("fanm", fanm),
                        new KeyValuePair<string, string>("limit_inv", limit_inv),
                        new KeyValuePair<string, string>("agent_sn", Code),
                    });
                    var response = await httpClient.PostAsync(URL, form);

                    if (response.IsSuccessStatusCode)
                    {
                        try
                        {
                            // The body is read synchronously with .Result, and it is read again
                            // for parsing and again in the catch if parsing fails.
                            if (response.Content.ReadAsStringAsync().Result == "US=1")
                            {
                                return fail_info;
                            }
                            else
                            {
                                // JsonConvert fills user_id and uid from matching JSON names; a
                                // body that is not valid JSON throws and moves on to the numeric
                                // error codes in the catch.
                                var dataObjects = JsonConvert.DeserializeObject<UID_INFO>(response.Content.ReadAsStringAsync().Result);
                                return dataObjects;
                            }
                        }
                        catch (Exception)
                        {
                            // The body is read as an error number: 1 to 7 name the failed field
                            // and 8 shows alert index 7, the email-already-registered text; 0 and
                            // numbers outside 0 to 8 show nothing. A non-numeric body makes
                            // Convert.ToInt32 throw, which reaches the outer catch and shows alert
                            // index 13.
                            switch (Convert.ToInt32(response.Content.ReadAsStringAsync().Result))
                            {
                                case 1: // USERNAME
                                    await DisplayAlert("", Lang_Display[0], "ok");
                                    break;

                                case 2:  // Company
                                    await DisplayAlert(" ", Lang_Display[1], "ok");
                                    break;

                                case 3: // Location Region
                                    await DisplayAlert("", Lang_Display[2], "ok");
                                    break;

                                case 4: // Email
                                    await DisplayAlert("", Lang_Display[3], "ok");
                                    break;

                                case 5: // Phone Number
                                    await DisplayAlert("", Lang_Display[4], "ok");
                                    break;

                                case 6: // Password
                                    await DisplayAlert("", Lang_Display[5], "ok");
                                    break;

                                case 7: // Password2
                                    await DisplayAlert("", Lang_Display[6], "ok");
                                    break;

                                case 8: // E-Mail
                                    await DisplayAlert("", Lang_Display[7], "ok");
                                    break;
                                case 0: // None
                                    break;
                            }

                        }
                        // After a numbered error, or when no code matches, the caller still
                        // receives a failure with user_id 65535.
                        return new UID_INFO() { user_id = 65535, uid = "Fail" };
                    }
                    else
                    {
                        return new UID_INFO() { user_id = 65535, uid = "Fail" };
                    }
                }
            }
            catch (Exception)
            {
                await DisplayAlert("", Lang_Display[13], "ok");
                return new UID_INFO() { user_id = 65535, uid = "Fail" };
            }
        }

        private void country_pickerSelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void gender_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
            // Reads the item at the new index; the value is kept in gender_string.
            gender_string = gender.Items[gender.SelectedIndex];
        }

        /// <summary>
        /// Maps radio indexes 0, 1 and 2 to "10", "20" and "50"; any other index, such as -1,
        /// leaves Installer_Limit_Inv unchanged.
        /// </summary>
        public void LocationRadioGroup_CheckedChanged(object sender, int e)
        {
            if (LocationRadioGroup.SelectedIndex == 0)
            {
                Installer_Limit_Inv = "10";
            }
            else if (LocationRadioGroup.SelectedIndex == 1)
            {
                Installer_Limit_Inv = "20";
            }
            else if (LocationRadioGroup.SelectedIndex == 2)
            {
                Installer_Limit_Inv = "50";
            }
        }

        /// <summary>
        /// Returning true marks the hardware back press as handled, so it does not leave this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
