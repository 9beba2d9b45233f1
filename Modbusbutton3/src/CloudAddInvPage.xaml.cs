/*
 * Drives a Xamarin.Forms page that adds one more inverter to an existing cloud account. It joins
 * the phone to an inverter and to the internet through WiFi_Control_Center popups. It then loads
 * the account's plants and the inverter IDs already used in a plant through HTTP form posts, and
 * lets the user pick a plant and a free ID from 1 to 30. On SAVE it reconnects to the inverter and
 * reads a register; when that register is nonzero it writes a seconds count, the chosen ID and the
 * account e-mail, password, plant name and coordinates into the inverter, register by register,
 * with read-back checks. Steps pass state through fields such as plant_data and ID_Count and
 * through shared Global and Settings values that later pages read.
 */
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CloudAddInvPage : ContentPage
    {
        /// <summary>
        /// Active label texts for the chosen language. Indices 0 to 5 label the page controls in
        /// Change_Language, and 6 and 7 are the progress texts shown by Skip_AllCountryPage and
        /// Write_RegDATA.
        /// </summary>
        string[] Lang_Output;
        /// <summary>
        /// Active alert texts. Each index means the same message in every language, for example 1
        /// is the network check, 21 the router prompt, 22 the inverter prompt and 23 the upgrade
        /// notice, so every *_DisplayAlert table must keep the same order.
        /// </summary>
        string[] Lang_Display;
        /// <summary>
        /// Account id and plant id sent to the inverter-ID request. They are refreshed from
        /// plant_data when the first plant's IDs are loaded and again whenever the plant picker
        /// changes.
        /// </summary>
        int uid_touse;
        int pid_touse;
        /// <summary>
        /// Number of IDs in the last successful inverter-ID reply. Inverter_ID_PostRequest sets it,
        /// and its callers use it to bound how many parsed IDs they remove from the ID picker, so
        /// it must be read only after that request has returned.
        /// </summary>
        int ID_Count = 0;
        /// <summary>
        /// Server reply for the account: uid plus the parallel lists pid, pltnm and country, all
        /// indexed by the plant picker's SelectedIndex.
        /// </summary>
        Get_PLANT plant_data;

        /// <summary>
        /// Value read from register 797 on SAVE. A nonzero value sends the flow through
        /// Skip_AllCountryPage, and zero opens AllCountryPage.
        /// </summary>
        int read_country_id;
        /// <summary>
        /// Set only by Btn_SET_Clicked. While it is false, OnAppearing loads the plant list.
        /// </summary>
        bool after_set;
        /// <summary>
        /// Lets the main OnAppearing body run only on the first appearance of this page instance.
        /// Later appearances only set the two Global flags.
        /// </summary>
        bool First_OnAppearing = true;
        /// <summary>
        /// Shared sentinel that PostRequest returns on every failure path. Callers detect it by uid
        /// == 0. Its lists are never set and stay null, so no other member of it may be read.
        /// </summary>
        Get_PLANT no_result = new Get_PLANT() { uid = 0 };

        public CloudAddInvPage()
        {
            // Every language table must list its strings in the same order, because the code reads
            // them only by index. The eight entries are the plant label, plant picker title, ID
            // label, ID picker title, button text, page title and the two progress texts.
            Lang_EN = new string[]
            {
                "*Plant Name:",
                "Select a Plant",
                "*Inverter ID:",
                "Select an ID",
                "SAVE",
                "Add inverter",
                "Updating settings",
                "Updating registration information in inverter"
            };

            //Lang_CH
            Lang_CH = new string[]
            {
                "*案場名稱:",
                "選擇案場",
                "*逆變器 ID:",
                "選擇ID",
                "設定",
                "新增逆變器",
                "更新設定值中",
                "更新逆變器的註冊資訊中"
            };

            //Lang_DE
            Lang_DE = new string[]
            {
                "*Name der Anlage:",
                "Wählen Sie eine Anlage aus.",
                "*Wechselrichter-ID:",
                "Wählen Sie einen Wechselrichter aus",
                "SPEICHERN",
                "Wechselrichter hinzufügen",
                "Einstellungen werden aktualisiert",
                "Registrierungsinformationen im Wechselrichter werden aktualisiert"
            };

            //Lang_FR
            Lang_FR = new string[]
            {
                "*Nom de la centrale:",
                "Sélectionnez une pièce jointe.",
                "*ID de l'onduleur :",
                "Sélectionnez un onduleur.",
                "SAUVEGARDER",
                "Ajouter un onduleur",
                "Mise à jour des paramètres",
                "Mise à jour des informations d'enregistrement dans l'onduleur"
            };

            //Lang_JP
            Lang_JP = new string[]
            {
            "*発電所名:",
            "発電所の選択",
            "*機器ID:",
            "IDを選択してください。",
            "設定",
            "パワコンの追加",
            "Updating settings",
            "Updating registration information in inverter"
            };

            //Lang_EN_DisplayAlert
            Lang_EN_DisplayAlert = new string[]
            {
                "No plant information",//0
                "Please check your network connection",//1
                "No Inverter ID information",//2
                "Please connect your mobile device to the inverter you want to set up.",//3
                "You must select a plant or an inverter ID.",//4
                "Connection failure",//5
                "Salutation error",//6
                "First name error",//7
                "Family name error",//8
                "Email address error",//9
                "The password must have 6 to 16 characters (Aa-Zz or 0-9).",//10
                "Email address already used.",//11
                "Plant name error",//12
                "Country error",//13
                "Latitude error",//14
                "Longitude error",//15
                "Plant cannot be created.",//16
                "Password must contain at least one letter.",//17
                "Password must contain at least one digit.",//18
                "Password must contain at least one special character.",//19
                "Upload format error",//20
                "Click on 'OK'. The APP will automatically direct you to the page for Router connection.",//21
                "Click on 'OK'. The APP will automatically direct you to the page for Inverter connection",//22
                "Due to the security settings of network connection, the firmware of this inverter needs to be upgraded. Please upgrade your inverter on the next page."//23
            };

            //Lang_CH_DisplayAlert
            Lang_CH_DisplayAlert = new string[]
            {
                "無案場資訊",//0
                "請檢查網路連線",//1
                "無逆變器ID資訊",//2
                "請將您的手機連接到要設置的逆變器。",//3
                "您必須選擇一個案場或一個逆變器ID。",//4
                "連線失敗。",//5
                "性別錯誤",//6
                "名字錯誤",//7
                "姓名錯誤",//8
                "電子郵件地址錯誤",//9
                "密碼長度錯誤",//10
                "電子郵件地址已被使用",//11
                "案場名稱錯誤",//12
                "國別錯誤",//13
                "緯度錯誤",//14
                "經度錯誤",//15
                "案場不能創建。",//16
                "密碼必須包含至少一個字母。",//17
                "密碼必須至少包含一位數字。",//18
                "密碼必須至少包含一個特殊字符。",//19
                "上傳格式錯誤",//20
                "點選'OK'，APP將自動導向連接路由器的頁面",//21
                "點選'OK'，APP將自動導向連接逆變器的頁面",//22
                "由於網際網路連線的安全性設定，此逆變器的韌體必須升級。請在下個頁面進行逆變器韌體版本的升級.",//23
            };

            //Lang_DE_DisplayAlert
            Lang_DE_DisplayAlert = new string[]
            {
                "Keine Informationen zur ausgewählten Anlage",//0
                "Bitte prüfen Sie Ihre Netzwerkverbindung.",//1
                "Keine Informationen zum ausgewählten Wechselrichter",//2
                "Bitte verbinden Sie Ihr Mobilgerät mit dem Wechselrichter, den Sie einrichten möchten.",//3
                "Sie müssen eine Anlage oder einen Wechselrichter auswählen.",//4
                "Verbindungsfehler",//5
                "Fehler bei Anrede",//6
                "Fehler bei Vorname",//7
                "Fehler bei Nachname",//8
                "Fehler bei E-Mail-Adresse",//9
                "Fehler bei Passwortlänge",//10
                "E-Mail-Adresse bereits verwendet.",//11
                "Fehler bei Anlagenname",//12
                "Fehler bei Land",//13
                "Fehler bei Breitengrad",//14
                "Fehler bei Längengrad",//15
                "Anlage kann nicht angelegt werden.",//16
                "Das Passwort muss mindestens einen Buchstaben enthalten.",//17
                "Das Passwort muss mindestens eine Ziffer enthalten.",//18
                "Das Passwort muss mindestens ein Sonderzeichen enthalten.",//19
                "Formatfehler beim Hochladen",//20
                "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Router weiter.",//21
                "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Wechselrichter weiter.",//22
                "Aufgrund der Sicherheitseinstellungen der Netzwerkverbindung muss die Firmware dieses Wechselrichters aktualisiert werden. Bitte aktualisieren Sie Ihren Wechselrichter auf der nächsten Seite.",//23
            };

            //Lang_FR_DisplayAlert
            Lang_FR_DisplayAlert = new string[]
            {
                "Aucune information sur l'installation",//0
                "Veuillez vérifier votre connexion réseau.",//1
                "Pas d'information sur l'ID de l'onduleur",//2
                "Veuillez connecter votre appareil mobile à l'onduleur que vous souhaitez configurer.",//3
                "Vous n'avez sélectionné aucune centrale et ni iddentifiant d'onduleur.",//4
                "Echec de connexion",//5
                "Erreur de genre",//6
                "Erreur de prénom",//7
                "Erreur dans le nom de famille",//8
                "Erreur d'adresse e-mail",//9
                "Erreur de longueur du mot de passe",//10
                "Adresse e-mail déjà utilisée.",//11
                "Erreur dans le nom de l'installation",//12
                "Erreur sur le pays",//13
                "Erreur de latitude",//14
                "Erreur de longitude",//15
                "La centrale ne peut pas être créée.",//16
                "Le mot de passe doit contenir au moins une lettre.",//17
                "Le mot de passe doit contenir au moins un chiffre.",//18
                "Le mot de passe doit contenir au moins un caractère spécial.",//19
                "Erreur de format pendant le chargement des données",//20
                "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion au routeur.",//21
                "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion de l'onduleur.",//22
                "En raison de paramètres de sécurité pour la connexion au réseau, le micrologiciel de cet onduleur doit être mis à jour. Veuillez mettre à jour votre onduleur à la page suivante.",//23
            };

            //Lang_JP_DisplayAlert
            Lang_JP_DisplayAlert = new string[]
            {
            "機器ID情報がありません",//0
            "ネットワーク接続を確認してください。",//1
            "機器ID情報がありません",//2
            "モバイル機器をセットアップしたいインバータに接続してください。",//3
            "発電所または機器IDを選択してください。",//4
            "接続に失敗しました。",//5
            "あいさつエラー",//6
            "名前エラー",//7
            "苗字エラー",//8
            "メールアドレス異常",//9
            "パスワード長エラー",//10
            "このメールアドレスは既に使われています",//11
            "発電所名エラー",//12
            "国設定エラー",//13
            "緯度エラー",//14
            "経度エラー",//15
            "発電所？が作成できません",//16
            "パスワードには1つ以上の文字含める必要があります",//17
            "パスワードには１つ以上の数字含める必要があります",//18
            "パスワードには１つ以上の特殊文字含める必要があります",//19
            "アップロードエラー",//20
            "Click on 'OK'. The APP will automatically direct you to the page for Router connection.",//21
            "Click on 'OK', The APP will automatically direct you to the page for Inverter connection",//22
            "Due to the security settings of network connection, the firmware of this inverter needs to be upgraded. Please upgrade your inverter on the next page."//23
            };

            // Global.LanguageSet selects the tables: 0 English, 1 Chinese, 2 German, 3 French, 4
            // Japanese, and any other value falls back to English. Both active arrays are filled
            // here through FunctionTable.CopyString before anything reads them.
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

            // InitializeComponent creates the XAML controls, so it must run before
            // Change_Language, which writes to them.
            InitializeComponent();

            Change_Language();
        }

        /// <summary>
        /// Per-language source tables, built at the start of the constructor before the language
        /// switch picks from them.
        /// </summary>
        public string[] Lang_EN, Lang_CH, Lang_DE, Lang_FR, Lang_JP, Lang_EN_DisplayAlert, Lang_CH_DisplayAlert, Lang_DE_DisplayAlert, Lang_FR_DisplayAlert, Lang_JP_DisplayAlert;

        /// <summary>
        /// Puts the active label texts onto the controls by fixed index. Lang_Output must already
        /// be filled, which the constructor ensures.
        /// </summary>
        public void Change_Language()
        {
            plant_label.Text = Lang_Output[0];
            plant_picker.Title = Lang_Output[1];
            id_label.Text = Lang_Output[2];
            id_picker.Title = Lang_Output[3];
            Btn_SetPost.Text = Lang_Output[4];
            Title = Lang_Output[5];
        }

        private void Check_Language_Array()
        {
            try
            {
                if (Lang_EN.Length != Lang_DE.Length || Lang_DE.Length != Lang_FR.Length || Lang_FR.Length != Lang_JP.Length
                    || Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length || Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length || Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length)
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
        /// This is async void, so the framework does not wait for it, and the body keeps running
        /// across its awaits. On the first appearance it picks and joins a device, or skips that
        /// after an upgrade. It then checks whether an upgrade is needed, joins the router, waits
        /// for internet, and loads the plants and free inverter IDs.
        /// </summary>
        protected async override void OnAppearing()
        {
            // RequestNetwork_Is_Working is true while a Connect_To_Router or Connect_To_Inv call
            // from this page is in progress, so an appearance during that time does nothing.
            if (Global.RequestNetwork_Is_Working)
            {
                return;
            }
            // Manual_Registration is cleared on cancel and after a SAVE that reaches the inverter.
            // Enter_From_Add_Inverter is cleared only on cancel.
            Global.Manual_Registration = true;
            Global.Enter_From_Add_Inverter = true;

            if (First_OnAppearing)
            {
                loading.IsRunning = true;
                First_OnAppearing = false;
                // Start_CA_Upgrade sets Back_From_Ca_Upgrade. When it is found set, the device
                // popup and the upgrade check are skipped, and the flag is cleared so it acts only
                // once.
                if (Global.Back_From_Ca_Upgrade)
                {
                    Global.Back_From_Ca_Upgrade = false;
                    Btn_SetPost.IsEnabled = true;
                    loading.IsRunning = false;
                }
                else
                {
                    // Opens the device-selection popup with Scan_Target 6 and a cancel option. The
                    // loop then polls once a second until the popup clears Is_Selecting_Device.
                    Global.WiFi_Control_Center_Need_Show_Cancel = true;
                    WiFi_Control_Center.Scan_Target = 6;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());
                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                    Global.WiFi_Control_Center_Need_Show_Cancel = false;

                    // A cancel in the popup clears all entry flags and replaces the main page
                    // based on WiFi_Control_Center_Cancel_Original_Page. The text "LoginPage"
                    // gives LoginPage, and any other value gives WebviewPage.
                    if (Global.WiFi_Control_Center_Cancel_By_Pressed)
                    {
                        Global.WiFi_Control_Center_Cancel_By_Pressed = false;
                        Global.Enter_From_QuickSetting = false;
                        Global.Enter_From_Registeration = false;
                        Global.Manual_Registration = false;
                        Global.Enter_From_Add_Inverter = false;
                        loading.IsRunning = false;
                        if (string.Compare(Global.WiFi_Control_Center_Cancel_Original_Page, "LoginPage") == 0)
                        {
                            Application.Current.MainPage = new NavigationPage(new LoginPage());
                        }
                        else
                        {
                            Application.Current.MainPage = new NavigationPage(new WebviewPage());
                        }
                        return;
                    }

                    // When an upgrade is needed, Need_Inv_CA_Upgrade has already started the
                    // upgrade page, so this method stops before the SAVE button is enabled.
                    if (await Need_Inv_CA_Upgrade())
                    {
                        loading.IsRunning = false;
                        return;
                    }
                    Btn_SetPost.IsEnabled = true;
                    loading.IsRunning = false;
                }
                // Joins the router. The flag brackets the call so that OnAppearing returns at once
                // if it fires meanwhile, and Is_Selecting_Device is cleared afterwards.
                Global.RequestNetwork_Is_Working = true;
                WiFi_Control_Center Router_Control_Center = new WiFi_Control_Center();
                await Router_Control_Center.Connect_To_Router();
                WiFi_Control_Center.Is_Selecting_Device = false;
                Global.RequestNetwork_Is_Working = false;

                // test_internet returns 0 only when the internet is reachable. Each failure shows
                // the router prompt (alert 21) and reopens the popup with Scan_Target 4, and this
                // repeats with no limit until the internet is reachable.
                while (await test_internet() != 0)
                {
                    await DisplayAlert("", Lang_Display[21], "ok");
                    WiFi_Control_Center.Scan_Target = 4;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());
                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }

                if (!after_set)
                {
                    try
                    {
                        // Posts the stored cloud e-mail and password. A failed request comes back
                        // as the uid 0 sentinel rather than an exception, so the catch below
                        // mainly covers the parsing and picker steps.
                        plant_data = await PostRequest("https://solarportal.example/includes/app_get_plt.php", Settings.Cloud_Email, Settings.Cloud_Pw);

                        // uid 0 means no account data or a failed request. The pickers are cleared
                        // and disabled, and Btn_SET_Clicked then refuses to save because no plant
                        // is selected.
                        if (plant_data.uid == 0)
                        {
                            await DisplayAlert("", Lang_Display[0], "ok");//No plant information
                            plant_picker.Items.Clear();
                            id_picker.Items.Clear();
                            plant_label.IsEnabled = false;
                            plant_picker.IsEnabled = false;
                            id_picker.IsEnabled = false;
                        }
                        else
                        {
                            // With exactly one plant, the picker is filled and locked on that
                            // plant. With several plants the user chooses, and the list is enabled
                            // with no plant selected.
                            if (plant_data.pid.Count == 1)
                            {
                                plant_label.IsEnabled = false;
                                plant_picker.IsEnabled = false;
                                for (int i = 0; i < plant_data.pid.Count; i++)
                                {
                                    plant_picker.Items.Add(plant_data.pltnm[i]);
                                    // Setting -1 before 0 makes sure the index really changes, so
                                    // the picker raises SelectedIndexChanged for the single plant.
                                    plant_picker.SelectedIndex = -1;
                                    plant_picker.SelectedIndex = 0;
                                }
                            }
                            else if (plant_data.pid.Count > 1)
                            {
                                plant_label.IsEnabled = true;
                                plant_picker.IsEnabled = true;
                                id_picker.IsEnabled = true;
                                for (int i = 0; i < plant_data.pid.Count; i++)
                                {
                                    plant_picker.Items.Add(plant_data.pltnm[i]);
                                }
                            }

                            // The IDs for pid[0] are loaded here whatever the plant count. With
                            // several plants, this list is replaced once the user picks a plant.
                            uid_touse = plant_data.uid;
                            pid_touse = plant_data.pid[0];

                            string inverter_id_data = await Inverter_ID_PostRequest("https://solarportal.example/includes/app_get_id_in_invplt.php", uid_touse.ToString(), pid_touse.ToString());

                            double[] data_inv_id_has_been_registed = new double[30];
                            data_inv_id_has_been_registed = inverter_id_data.Split(',').Select(n => Convert.ToDouble(n)).ToArray();
                            id_picker.Items.Clear();
                            // Offers IDs 1 to 30, then removes each registered ID by its text. A
                            // double such as 7 prints as "7", so it matches the item "7". Example:
                            // the reply "3,7" with ID_Count 2 leaves 28 choices, starting 1, 2, 4.
                            for (int i = 1; i < 31; i++)
                            {
                                id_picker.Items.Add(i.ToString());
                            }
                            for (int i = 0; i < ID_Count; i++)
                            {
                                id_picker.Items.Remove(data_inv_id_has_been_registed[i].ToString());
                            }

                            // Only the single-plant case preselects the lowest free ID. With
                            // several plants, the ID is selected by the plant handler.
                            if (plant_data.pid.Count == 1) { id_picker.SelectedIndex = 0; }
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure while loading or parsing shows the network alert (index 1)
                        // and leaves the pickers as far as they got.
                        await DisplayAlert("", Lang_Display[1], "ok");//Please check your internet
                    }
                }

                // Reached on every first appearance that did not return early, including after a
                // failed load. SAVE is enabled here either way, and its own checks decide whether
                // saving can go ahead.
                Btn_SetPost.IsEnabled = true;
                loading.IsRunning = false;
            }
        }

        /// <summary>
        /// Reloads the free IDs when a plant is chosen. The picker index maps straight into
        /// plant_data.pid, so plant_data must be loaded before the picker has items. Every
        /// exception, including the deliberate ex0, ends in the empty catch, so failures here show
        /// no message.
        /// </summary>
        private async void plant_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                uid_touse = plant_data.uid;
                pid_touse = plant_data.pid[plant_picker.SelectedIndex];
                string inverter_id_data = await Inverter_ID_PostRequest("https://solarportal.example/includes/app_get_id_in_invplt.php", uid_touse.ToString(), pid_touse.ToString());

                // Inverter_ID_PostRequest passes "99" through unchanged, and this code treats it
                // as a plant with no registered IDs. All 30 IDs are offered and the first is
                // selected, then throwing ex0 ends the method early.
                if (string.Compare(inverter_id_data, "99") == 0)
                {
                    id_picker.Items.Clear();
                    id_picker.IsEnabled = true;
                    for (int i = 1; i < 31; i++)
                    {
                        id_picker.Items.Add(i.ToString());
                    }
                    id_picker.SelectedIndex = 0;
                    throw ex0;
                }
                // Example: with pid [12, 15], choosing index 1 requests the IDs for plant 15. A
                // reply of "1,2" leaves IDs 3 to 30, and 3 is selected.
                id_picker.IsEnabled = true;
                double[] data_inv_id_has_been_registed = new double[30];
                data_inv_id_has_been_registed = inverter_id_data.Split(',').Select(n => Convert.ToDouble(n)).ToArray();
                id_picker.Items.Clear();
                for (int i = 1; i < 31; i++)
                {
                    id_picker.Items.Add(i.ToString());
                }
                for (int i = 0; i < ID_Count; i++)
                {
                    id_picker.Items.Remove(data_inv_id_has_been_registed[i].ToString());
                }
                id_picker.SelectedIndex = 0;
            }
            catch (Exception)
            {
            }
        }

        private void id_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Single reused exception instance, thrown only to leave plant_pickerSelectedIndexChanged
        /// early.
        /// </summary>
        Exception ex0 = new Exception("no inv id");
        /// <summary>
        /// SAVE handler. It needs a selected plant and an enabled ID picker with a selection. It
        /// stores the choice in Global and Settings, connects to the inverter, then either skips or
        /// opens the country page. Any exception clears RequestNetwork_Is_Working and shows the
        /// network alert, and the spinner is stopped at the end either way.
        /// </summary>
        private async void Btn_SET_Clicked(object sender, EventArgs e)
        {
            try
            {
                loading.IsRunning = true;
                if (plant_picker.SelectedIndex != -1 && id_picker.SelectedIndex != -1 && id_picker.IsEnabled == true)
                {
                    // The plant name written to the inverter is "PIDis" followed by the plant id,
                    // so pid 15 gives "PIDis15". Settings keeps the readable name from the picker.
                    string plant_id = "PIDis";
                    Global.cloud_plantname = plant_id + plant_data.pid[plant_picker.SelectedIndex].ToString();
                    Settings.cloud_plantname = plant_picker.Items[plant_picker.SelectedIndex];
                    Global.cloud_inv_number = id_picker.Items[id_picker.SelectedIndex];
                    after_set = true;

                    // The country list runs parallel to pid and pltnm, so the same picker index
                    // gives the chosen plant's country.
                    Settings.cloud_country = plant_data.country[plant_picker.SelectedIndex];
                    Global.cloud_country = plant_data.country[plant_picker.SelectedIndex];

                    // Finds the country's index in the model's name table with a case-insensitive
                    // match. The last match wins, and 0 is kept when nothing matches. The loop
                    // bound comes from record_country_index_*, so country_name_* must be at least
                    // as long. Choose_Model 0 uses the H3 tables and 1 uses the H5A tables; any
                    // other model leaves cloud_countryIndex unchanged.
                    if (Global.Choose_Model == 0)
                    {
                        int trans = 0;
                        for (int i = 0; i < Global.record_country_index_H3.Length; i++)
                        {
                            if (string.Compare(Global.cloud_country.ToUpper(), Global.country_name_H3[i].ToUpper()) == 0)
                            {
                                trans = i;
                            }
                        }
                        Settings.cloud_countryIndex = trans;
                    }
                    else if (Global.Choose_Model == 1)
                    {
                        int trans = 0;
                        for (int i = 0; i < Global.record_country_index_H5A.Length; i++)
                        {
                            if (string.Compare(Global.cloud_country.ToUpper(), Global.country_name_H5A[i].ToUpper()) == 0)
                            {
                                trans = i;
                            }
                        }
                        Settings.cloud_countryIndex = trans;
                    }

                    // These globals tell later steps how the flow was entered. Write_RegDATA
                    // writes the registration fields only when Main_Entry is 3, and
                    // Add_Inverter_or_Plant 2 makes it send zero coordinates.
                    Global.nowpage = 0;
                    Global.Main_Entry = 3;
                    Global.Add_Inverter_or_Plant = 2;
                    Global.first_open_app = true;
                    Global.Enter_From_Registeration = true;
                    Global.RequestNetwork_Is_Working = true;
                    // The local variable has the same name as its class.
                    // WiFi_Control_Center.Is_Selecting_Device and Scan_Target below still reach
                    // the same static members used elsewhere in this file.
                    WiFi_Control_Center WiFi_Control_Center = new WiFi_Control_Center();
                    await WiFi_Control_Center.Connect_To_Inv();
                    WiFi_Control_Center.Is_Selecting_Device = false;
                    Global.RequestNetwork_Is_Working = false;


                    // test_inverter returns 0 once a register read succeeds. Each failure shows
                    // the inverter prompt (alert 22) and reopens the popup with Scan_Target 2,
                    // with no limit on retries.
                    while (test_inverter() != 0)
                    {
                        await DisplayAlert("", Lang_Display[22], "ok");
                        WiFi_Control_Center.Scan_Target = 2;
                        await Navigation.PushPopupAsync(new WiFi_Control_Center());
                        while (WiFi_Control_Center.Is_Selecting_Device)
                        {
                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }
                    }

                    Modbus Check_Country_available = new Modbus();
                    Check_Country_available.RecieveAndCheck(1, 3, 797, 1);
                    read_country_id = Check_Country_available.bytetovalue(Check_Country_available.recievedata, 1);

                    // Skip_AllCountryPage is async void and is not awaited. The lines after it and
                    // the spinner stop at the end run at once while it keeps working, and its
                    // exceptions stay inside its own catch.
                    if (read_country_id != 0)
                    {
                        Skip_AllCountryPage();
                    }
                    else
                    {
                        Application.Current.MainPage = new NavigationPage(new AllCountryPage());
                    }
                    Global.Manual_Registration = false;
                }
                else
                {
                    // Reached when no plant or no ID is selected, or when the ID picker is
                    // disabled, as after an account with no plants.
                    await DisplayAlert("", Lang_Display[4], "ok");

                }
            }
            catch (Exception)
            {
                Global.RequestNetwork_Is_Working = false;
                await DisplayAlert("", Lang_Display[1], "ok");//Please check your internet
            }
            loading.IsRunning = false;
        }

        /// <summary>
        /// Probes the inverter with one register read. It returns 0 when the read and decode
        /// succeed and 1 on any exception; the value read is discarded.
        /// </summary>
        public int test_inverter()
        {
            try
            {
                Modbus Check_inverter_flash = new Modbus();
                Check_inverter_flash.RecieveAndCheck(1, 4, 49152, 1);
                Check_inverter_flash.bytetovalue(Check_inverter_flash.recievedata, 1);
                return 0;
            }
            catch
            {
                Modbus Check_inverter_flash = new Modbus();
                return 1;
            }
        }

        /// <summary>
        /// Shape of the plant reply as Json.NET deserializes it. The property names must match the
        /// JSON keys, which Json.NET compares case-insensitively.
        /// </summary>
        public class Get_PLANT
        {
            public int uid { get; set; }
            public List<int> pid { get; set; }
            public List<string> pltnm { get; set; }
            public List<string> country { get; set; }
        }

        /// <summary>
        /// Shape of the inverter-ID reply, with the IDs held as strings.
        /// </summary>
        public class Get_ID
        {
            public List<string> ID { get; set; }
        }

        /// <summary>
        /// Posts the e-mail and password as form fields with a 10-second timeout. A body of exactly
        /// "1", a non-success status, or any exception (after the connection-failure alert) all
        /// return the shared no_result. Any other body is deserialized into Get_PLANT.
        /// </summary>
        async Task<Get_PLANT> PostRequest(string URL, string email, string password)
        {
            Get_PLANT re;
            try
            {
                var formContent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("email", email), //email is one of the keys in the $_POST variable you will receive on your PHP page
                    new KeyValuePair<string, string>("password", password), //password is another key, receiving the password string
            });

                // A new HttpClient is created for each call. If the server is slower than the
                // timeout, an exception is raised and caught below.
                var response = await new HttpClient { Timeout = TimeSpan.FromSeconds(10) }.PostAsync(URL, formContent);
                if (response.IsSuccessStatusCode)
                {
                    var err_code = await response.Content.ReadAsStringAsync();
                    if (string.Compare(err_code, "1") == 0)
                    {
                        re = no_result;
                    }
                    else
                    {
                        var post_result = JsonConvert.DeserializeObject<Get_PLANT>(response.Content.ReadAsStringAsync().Result); //T is the type of your response object
                        re = post_result;
                    }
                    return re;
                }
                else
                {
                    re = no_result;
                    return re;
                }
            }
            catch(Exception)
            {
                await DisplayAlert("", Lang_Display[5], "ok");//Connection failure
                re = no_result;
                return re;
            }

        }

        /// <summary>
        /// Posts account id u and plant id p. It returns "99" unchanged, "no response" on a
        /// non-success status, the exception text on failure, or the IDs joined by commas. Example:
        /// ["3","7"] gives "3,7" and sets ID_Count to 2. On every other path ID_Count keeps its old
        /// value.
        /// </summary>
        async Task<string> Inverter_ID_PostRequest(string URL, string u, string p)
        {
            try
            {
                var formContent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("u", u), //u is one of the keys in the $_POST variable you will receive on your PHP page
                    new KeyValuePair<string, string>("p", p), //p is another key, receiving the plant id
                });

                var response = await new HttpClient { Timeout = TimeSpan.FromSeconds(10) }.PostAsync(URL, formContent);
                if (response.IsSuccessStatusCode)
                {
                    var err_str = await response.Content.ReadAsStringAsync();
                    if (string.Compare(err_str, "99") == 0)
                    {
                        return err_str.ToString();
                    }
                    else
                    {
                        Get_ID post_result = JsonConvert.DeserializeObject<Get_ID>(response.Content.ReadAsStringAsync().Result); //T is the type of your response object
                        string final_str = "";
                        // Adds a comma after every ID except the last, so n IDs give n-1 commas. A
                        // one-element list gives just that ID.
                        for (int a = 0; a < post_result.ID.Count; a++)
                        {
                            if (post_result.ID.Count == 1)
                            {
                                final_str += post_result.ID[0];
                            }
                            else
                            {
                                if (a == post_result.ID.Count - 1)
                                {
                                    final_str += post_result.ID[a];
                                }
                                else
                                {
                                    final_str += post_result.ID[a] + ",";
                                }
                            }
                        }
                        ID_Count = post_result.ID.Count;

                        return final_str.ToString();
                    }
                }
                else
                {
                    return "no response";
                }
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }

        /// <summary>
        /// Posts the registration fields and turns the numeric reply into an alert. Codes 1 to 14
        /// select alerts 6 to 19 in order, 100 selects the upload-format alert, and other values
        /// show nothing. Returns the reply text, "no response" on a non-success status, or "99"
        /// after the router alert when anything throws, including a reply Convert.ToByte cannot
        /// parse.
        /// </summary>
        async Task<string> Reg_PostRequest(string URL, string gender, string username, string fanm, string eml, string pwd, string usecloud, string pltnm, string invtp, string country, string lat, string lon)
        {
            try
            {
                string r_str;

                var formContent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("gender", gender), //gender is one of the keys in the $_POST variable you will receive on your PHP page
                    new KeyValuePair<string, string>("username", username), //username is one of the keys in the $_POST variable you will receive on your PHP page
                    new KeyValuePair<string, string>("fanm", fanm), //fanm is one of the keys in the $_POST variable you will receive on your PHP page
                    new KeyValuePair<string, string>("eml", eml), //eml is one of the keys in the $_POST variable you will receive on your PHP page
                    new KeyValuePair<string, string>("pwd", pwd), //pwd is one of the keys in the $_POST variable you will receive on your PHP page
                    new KeyValuePair<string, string>("usecloud", usecloud), //usecloud is one of the keys in the $_POST variable you will receive on your PHP page
                    new KeyValuePair<string, string>("pltnm", pltnm), //pltnm is one of the keys in the $_POST variable you will receive on your PHP page
                    new KeyValuePair<string, string>("invtp", invtp), //invtp is one of the keys in the $_POST variable you will receive on your PHP page
                    new KeyValuePair<string, string>("country", country), //country is one of the keys in the $_POST variable you will receive on your PHP page
                    new KeyValuePair<string, string>("lat", lat), //lat is one of the keys in the $_POST variable you will receive on your PHP page
                    new KeyValuePair<string, string>("lon", lon)//lon is one of the keys in the $_POST variable you will receive on your PHP page
                });

                var response = await new HttpClient { Timeout = TimeSpan.FromSeconds(10) }.PostAsync(URL, formContent);
                if (response.IsSuccessStatusCode)
                {
                    r_str = await response.Content.ReadAsStringAsync();
                    byte err_serial = Convert.ToByte(r_str);

                    switch (err_serial)
                    {
                        case 1:
                            await DisplayAlert("", Lang_Display[6], "ok");//Salutation error
                            break;
                        case 2:
                            await DisplayAlert(" ", Lang_Display[7], "ok");//First name error
                            break;
                        case 3:
                            await DisplayAlert("", Lang_Display[8], "ok");//Family name error
                            break;
                        case 4:
                            await DisplayAlert("", Lang_Display[9], "ok");//Email address error
                            break;
                        case 5:
                            await DisplayAlert("", Lang_Display[10], "ok");//The password must have 6 to 16 characters (Aa-Zz or 0-9).
                            break;
                        case 6:
                            await DisplayAlert("", Lang_Display[11], "ok");//Email address already used.
                            break;
                        case 7:
                            await DisplayAlert("", Lang_Display[12], "ok");//Plant name error
                            break;
                        case 8:
                            await DisplayAlert("", Lang_Display[13], "ok");//Country error
                            break;
                        case 9:
                            await DisplayAlert("", Lang_Display[14], "ok");//Latitude error
                            break;
                        case 10:
                            await DisplayAlert("", Lang_Display[15], "ok");//Longitude error
                            break;
                        case 11:
                            await DisplayAlert("", Lang_Display[16], "ok");//Plant cannot be created.
                            break;
                        case 12:
                            await DisplayAlert("", Lang_Display[17], "ok");//Password must contain at least one letter.
                            break;
                        case 13:
                            await DisplayAlert("", Lang_Display[18], "ok");//Password must contain at least one digit.
                            break;
                        case 14:
                            await DisplayAlert("", Lang_Display[19], "ok");//Password must contain at least one special character.
                            break;
                        case 100:
                            await DisplayAlert("", Lang_Display[20], "ok");//Upload format error
                            break;
                    }

                }
                else
                {
                    r_str = "no response";
                }
                return r_str;
            }
            catch (Exception)
            {
                await DisplayAlert("", Lang_Display[21], "ok");
                return "99";
            }
        }

        /// <summary>
        /// Writes settings straight to the inverter when the country register is already set. It
        /// reads the firmware text, writes 21930 to register 60515, writes the seconds count as two
        /// 16-bit halves to 784 and 785, waits 500 ms, reads them back, then calls Write_RegDATA.
        /// On success it marks the user as logged in and opens MainPage. Any exception reopens the
        /// device popup with Scan_Target 2.
        /// </summary>
        async private void Skip_AllCountryPage() //skip allcountrypage and arrange the parameters in allcountrypage
        {
            try
            {
                loading.IsRunning = true;
                loading_text.IsVisible = true;
                loading_text.Text = Lang_Output[6]; //Updating settings

                // The seconds count below is measured from this parsed start time to DateTime.Now,
                // both in the phone's local time.
                DateTime Current_GMT = Convert.ToDateTime("1970-01-01 00:00:00");

                Modbus Firmware_read = new Modbus();
                Firmware_read.RecieveAndCheck(1, 4, 40963, 1);
                string Inv_FW = "";

                // Two bytes of the reply are each printed with two digits and joined by a dot, so
                // bytes 2 and 12 give "02.12".
                Inv_FW = Firmware_read.recievedata[3].ToString("00") + "." + Firmware_read.recievedata[4].ToString("00");

                Firmware_read.RecieveAndCheck(1, 6, 60515, 21930);
                // For firmware "02.12" and "02.13", the write of the inverter number to register
                // 48163 is left out. Otherwise both branches do the same steps.
                if (string.Compare(Inv_FW, "02.12") == 0 || string.Compare(Inv_FW, "02.13") == 0)
                {
                    // The count is split into a high and a low 16-bit word. Example: 100000 s
                    // gives 100000 / 65536 = 1.52, which the cast truncates to 1, and 100000 %
                    // 65536 = 34464.
                    TimeSpan ts = DateTime.Now - Current_GMT;
                    Firmware_read.RecieveAndCheck(1, 6, 784, (ushort)(ts.TotalSeconds / 65536));
                    Firmware_read.RecieveAndCheck(1, 6, 785, (ushort)(ts.TotalSeconds % 65536));
                    // Wait() blocks the calling thread for half a second. That is the UI thread
                    // here, because this method is started from the SAVE handler.
                    Task.Delay(500).Wait();
                    Firmware_read.RecieveAndCheck(1, 3, 784, 2);  //讀取中斷
                    if (!await Write_RegDATA())
                    {
                        loading.IsRunning = false;
                        loading_text.IsVisible = false;
                        return;
                    }
                    Global.Main_Entry = 3;
                    Global.IsLogged = 1;
                    Application.Current.MainPage = new MainPage();
                    loading.IsRunning = false;
                    loading_text.IsVisible = false;
                }
                else
                {
                    TimeSpan ts = DateTime.Now - Current_GMT;
                    Firmware_read.RecieveAndCheck(1, 6, 784, (ushort)(ts.TotalSeconds / 65536));
                    Firmware_read.RecieveAndCheck(1, 6, 785, (ushort)(ts.TotalSeconds % 65536));
                    Task.Delay(500).Wait();
                    Firmware_read.RecieveAndCheck(1, 3, 784, 2);  //讀取中斷
                    // The chosen ID text, for example "5", is parsed and written as the value 5.
                    // Text that is not numeric throws into the catch below.
                    Firmware_read.RecieveAndCheck(1, 6, 48163, (ushort)Convert.ToInt32(Global.cloud_inv_number));
                    // Write_RegDATA returns false after its own alert or after a silent exception.
                    // The page then hides the progress text and stays where it is.
                    if (!await Write_RegDATA())
                    {
                        loading.IsRunning = false;
                        loading_text.IsVisible = false;
                        return;
                    }
                    Global.Main_Entry = 3;
                    Global.IsLogged = 1;
                    Application.Current.MainPage = new MainPage();
                    loading.IsRunning = false;
                    loading_text.IsVisible = false;
                }
            }
            catch(Exception)
            {
                loading.IsRunning = false;
                loading_text.IsVisible = false;

                // Recovery after any failure above: the inverter-selection popup is reopened, and
                // the method waits until the user has chosen a device.
                WiFi_Control_Center.Scan_Target = 2;
                await Navigation.PushPopupAsync(new WiFi_Control_Center());
                while (WiFi_Control_Center.Is_Selecting_Device)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
            }
        }

        /// <summary>
        /// Registration write sequence. Two writes to 60416 come first. Then, when Main_Entry is 3,
        /// each text field is sent the same way: a field code goes to selector register 60566, and
        /// the text follows two bytes per register from 60567 on. Returns true when done or when
        /// Main_Entry is not 3, and false on abort or on any exception.
        /// </summary>
        public async Task<bool> Write_RegDATA()
        {
            try
            {
                int read_back;
                byte hart_beat_cnt = 0;
                loading.IsRunning = true;
                loading_text.IsVisible = true;
                loading_text.Text = Lang_Output[7]; //Updating registration information in inverter

                Modbus Check_Registration_CMD = new Modbus();
                // Register 60416 always gets 0x200 and then 0x8800, even when Main_Entry is not 3
                // and nothing else is written.
                Check_Registration_CMD.RecieveAndCheck(1, 6, 60416, 0x200);
                Check_Registration_CMD.RecieveAndCheck(1, 6, 60416, 0x8800);

                if (Global.Main_Entry == 3)
                {
                    //hart beat start
                    byte[] data_ccid = new byte[64];  //max 20 characters + 1 extra character(make sure 20 char) with one 00 os ending
                    // If the e-mail fails ASCII.IsValidMail, data_ccid stays the 64-byte zero
                    // array, and 32 zero pairs are written instead.
                    string data_c = Settings.Cloud_Email;
                    if (ASCII.IsValidMail(data_c) == true)
                    {
                        // Text of odd length gets a NUL appended so its bytes split evenly into
                        // pairs. For example, "abc" becomes four bytes written to 60567 and 60568.
                        if (data_c.Length % 2 == 1)
                        {
                            data_ccid = ASCII.ASC(data_c + Convert.ToChar(0).ToString());
                        }
                        else
                        {
                            data_ccid = ASCII.ASC(data_c);
                        }
                    }

                    // Each field's code must be written to 60566 before its data registers. The
                    // loop below is repeated for every field with that field's own code.
                    Check_Registration_CMD.RecieveAndCheck(1, 6, 60566, 0b0110); //write ccid length(6)
                    for (int i = 0; i < data_ccid.Length; i += 2)
                    {
                        // Each pair becomes one register value, high byte first: "AB" gives
                        // 65*256+66 = 16706. It goes to 60567 + i/2, so i = 0 writes 60567 and i =
                        // 2 writes 60568.
                        Check_Registration_CMD.RecieveAndCheck(1, 6, (ushort)(60567 + i / 2), (ushort)(data_ccid[i] * 256 + data_ccid[i + 1]));
                        Check_Registration_CMD.RecieveAndCheck(1, 3, 25338, 1);
                        // When register 25338 reads 4352, the read-back is skipped. Otherwise the
                        // data register is read back and compared with the value just written.
                        if (Check_Registration_CMD.bytetovalue(Check_Registration_CMD.recievedata, 1) != 4352)
                        {
                            Check_Registration_CMD.RecieveAndCheck(1, 3, (ushort)(60567 + i / 2), 1);
                            read_back = Check_Registration_CMD.bytetovalue(Check_Registration_CMD.recievedata, 1);
                            if (read_back != (data_ccid[i] * 256 + data_ccid[i + 1]))
                            {
                                hart_beat_cnt++;
                                // hart_beat_cnt counts consecutive mismatches and is not reset
                                // between fields, only by a matching read-back. The sixth
                                // consecutive mismatch ends the sequence with an alert and false.
                                if (hart_beat_cnt > 5)
                                {
                                    DisplayAlert("", Lang_Display[5], "ok");//Connection failure
                                    return false;
                                }
                                // Subtracting 2 cancels the loop's i += 2, so continue rewrites
                                // the same pair.
                                i = i - 2;
                                continue;
                            }
                            else
                            {
                                hart_beat_cnt = 0;
                            }
                        }
                    }

                    //write password
                    byte[] data_pw = new byte[16];
                    string data_p = Settings.Cloud_Pw;
                    // Uses the same pairing, read-back and retry as the e-mail loop. The password
                    // is padded to an even length, and no format check is made.
                    if (data_p.Length % 2 == 1)
                    {
                        data_p = data_p + Convert.ToChar(0).ToString();
                    }
                    data_pw = ASCII.ASC(data_p);

                    Check_Registration_CMD.RecieveAndCheck(1, 6, 60566, 0b0111); //write password length(7)
                    for (int i = 0; i < data_pw.Length; i += 2)
                    {
                        Check_Registration_CMD.RecieveAndCheck(1, 6, (ushort)(60567 + i / 2), (ushort)(data_pw[i] * 256 + data_pw[i + 1]));
                        Check_Registration_CMD.RecieveAndCheck(1, 3, 25338, 1);
                        if (Check_Registration_CMD.bytetovalue(Check_Registration_CMD.recievedata, 1) != 4352)
                        {
                            Check_Registration_CMD.RecieveAndCheck(1, 3, (ushort)(60567 + i / 2), 1);
                            read_back = Check_Registration_CMD.bytetovalue(Check_Registration_CMD.recievedata, 1);
                            if (read_back != (data_pw[i] * 256 + data_pw[i + 1]))
                            {
                                hart_beat_cnt++;
                                if (hart_beat_cnt > 5)
                                {
                                    DisplayAlert("", Lang_Display[6], "ok");
                                    return false;
                                }
                                i = i - 2;
                                continue;
                            }
                            else
                            {
                                hart_beat_cnt = 0;
                            }
                        }
                    }

                    //write plane name
                    byte[] data_pn = new byte[16];
                    // The plant name is the "PIDis" text built in Btn_SET_Clicked, padded to an
                    // even length the same way.
                    string data_p_name = Global.cloud_plantname;
                    if (data_p_name.Length % 2 == 1)
                    {
                        data_p_name = data_p_name + Convert.ToChar(0).ToString();
                    }
                    data_pn = ASCII.ASC(data_p_name);

                    Check_Registration_CMD.RecieveAndCheck(1, 6, 60566, 0b1000); //write plane length(8)
                    for (int i = 0; i < data_pn.Length; i += 2)
                    {
                        Check_Registration_CMD.RecieveAndCheck(1, 6, (ushort)(60567 + i / 2), (ushort)(data_pn[i] * 256 + data_pn[i + 1]));
                        Check_Registration_CMD.RecieveAndCheck(1, 3, 25338, 1);
                        if (Check_Registration_CMD.bytetovalue(Check_Registration_CMD.recievedata, 1) != 4352)
                        {
                            Check_Registration_CMD.RecieveAndCheck(1, 3, (ushort)(60567 + i / 2), 1);
                            read_back = Check_Registration_CMD.bytetovalue(Check_Registration_CMD.recievedata, 1);
                            if (read_back != (data_pn[i] * 256 + data_pn[i + 1]))
                            {
                                hart_beat_cnt++;
                                if (hart_beat_cnt > 5)
                                {
                                    DisplayAlert("", Lang_Display[7], "ok");
                                    return false;
                                }
                                i = i - 2;
                                continue;
                            }
                            else
                            {
                                hart_beat_cnt = 0;
                            }
                        }
                    }

                    Check_Registration_CMD.RecieveAndCheck(1, 6, 60566, 16); //write save command 16

                    Check_Registration_CMD.RecieveAndCheck(1, 6, 60567, Convert.ToByte("1")); //write inv number 
                    Check_Registration_CMD.RecieveAndCheck(1, 3, 25338, 1);
                    if (Check_Registration_CMD.bytetovalue(Check_Registration_CMD.recievedata, 1) != 4352)
                    {
                        Check_Registration_CMD.RecieveAndCheck(1, 3, 60567, 1);
                        read_back = Check_Registration_CMD.bytetovalue(Check_Registration_CMD.recievedata, 1);
                        for (int i = 0; i <= 6; i++)
                        {
                            if (read_back != 1 && i == 5)
                            {
                                DisplayAlert("", Lang_Display[8], "ok");
                                return false;
                            }
                            else if (read_back == 49)
                            {
                                break;
                            }
                        }
                    }

                    // The fixed text "0.00" is sent under code 9 as two character pairs, with the
                    // same retry rules.
                    byte[] data_lan = new byte[8];
                    string data_lat_input = "0.00";
                    data_lan = ASCII.ASC(data_lat_input);

                    Check_Registration_CMD.RecieveAndCheck(1, 6, 60566, 0b1001); //write latitude length 9,10
                    for (int i = 0; i < data_lan.Length; i += 2)
                    {
                        Check_Registration_CMD.RecieveAndCheck(1, 6, (ushort)(60567 + i / 2), (ushort)(data_lan[i] * 256 + data_lan[i + 1]));
                        Check_Registration_CMD.RecieveAndCheck(1, 3, 25338, 1);
                        if (Check_Registration_CMD.bytetovalue(Check_Registration_CMD.recievedata, 1) != 4352)
                        {
                            Check_Registration_CMD.RecieveAndCheck(1, 3, (ushort)(60567 + i / 2), 1);
                            read_back = Check_Registration_CMD.bytetovalue(Check_Registration_CMD.recievedata, 1);
                            if (read_back != (data_lan[i] * 256 + data_lan[i + 1]))
                            {
                                hart_beat_cnt++;
                                if (hart_beat_cnt > 5)
                                {
                                    DisplayAlert("", Lang_Display[9], "ok");
                                    return false;
                                }
                                i = i - 2;
                                continue;
                            }
                            else
                            {
                                hart_beat_cnt = 0;
                            }
                        }
                    }

                    // Code 18 is followed by the single value 0, checked by one read-back in the
                    // same way as the inverter-number write above.
                    Check_Registration_CMD.RecieveAndCheck(1, 6, 60566, 18);
                    int data_lat_c = 0;
                    Check_Registration_CMD.RecieveAndCheck(1, 6, 60567, (ushort)data_lat_c);
                    Check_Registration_CMD.RecieveAndCheck(1, 3, 25338, 1);
                    if (Check_Registration_CMD.bytetovalue(Check_Registration_CMD.recievedata, 1) != 4352)
                    {
                        Check_Registration_CMD.RecieveAndCheck(1, 3, 60567, 1);
                        read_back = Check_Registration_CMD.bytetovalue(Check_Registration_CMD.recievedata, 1);
                        for (int i = 0; i <= 6; i++)
                        {
                            if (read_back != data_lat_c && i == 5)
                            {
                                DisplayAlert("", Lang_Display[10], "ok");
                                return false;
                            }
                            else if (read_back == data_lat_c)
                            {
                                break;
                            }
                        }
                    }

                    // Add_Inverter_or_Plant 1 sends the stored Global.cloud_latitude and
                    // cloud_longitude texts, with odd lengths padded. Value 2, which
                    // Btn_SET_Clicked sets, sends "0" plus a NUL for both, one register each. Any
                    // other value sends neither.
                    if (Global.Add_Inverter_or_Plant == 1)
                    {
                        byte[] data_lat = new byte[10];
                        string data_lat_text = Global.cloud_latitude;
                        if (data_lat_text.Length % 2 == 1)
                        {
                            data_lat_text = data_lat_text + Convert.ToChar(0).ToString();
                        }
                        data_lat = ASCII.ASC(data_lat_text);

                        Check_Registration_CMD.RecieveAndCheck(1, 6, 60566, 0b1110); //write latitude length 14
                        for (int i = 0; i < data_lat.Length; i += 2)
                        {
                            Check_Registration_CMD.RecieveAndCheck(1, 6, (ushort)(60567 + i / 2), (ushort)(data_lat[i] * 256 + data_lat[i + 1]));
                            Check_Registration_CMD.RecieveAndCheck(1, 3, 25338, 1);
                            if (Check_Registration_CMD.bytetovalue(Check_Registration_CMD.recievedata, 1) != 4352)
                            {
                                Check_Registration_CMD.RecieveAndCheck(1, 3, (ushort)(60567 + i / 2), 1);
                                read_back = Check_Registration_CMD.bytetovalue(Check_Registration_CMD.recievedata, 1);
                                if (read_back != (data_lat[i] * 256 + data_lat[i + 1]))
                                {
                                    hart_beat_cnt++;
                                    if (hart_beat_cnt > 5)
                                    {
                                        DisplayAlert("", Lang_Display[11], "ok");
                                        return false;
                                    }
                                    i = i - 2;
                                    continue;
                                }
                                else
                                {
                                    hart_beat_cnt = 0;
                                }
                            }
                        }

                        byte[] data_lon = new byte[10];
                        string data_lon_input = Global.cloud_longitude;
                        if (data_lon_input.Length % 2 == 1)
                        {
                            data_lon_input = data_lon_input + Convert.ToChar(0).ToString();
                        }
                        data_lon = ASCII.ASC(data_lon_input);

                        Check_Registration_CMD.RecieveAndCheck(1, 6, 60566, 0b1101); //write longitude length(13)
                        for (int i = 0; i < data_lon.Length; i += 2)
                        {
                            Check_Registration_CMD.RecieveAndCheck(1, 6, (ushort)(60567 + i / 2), (ushort)(data_lon[i] * 256 + data_lon[i + 1]));
                            Check_Registration_CMD.RecieveAndCheck(1, 3, 25338, 1);
                            if (Check_Registration_CMD.bytetovalue(Check_Registration_CMD.recievedata, 1) != 4352)
                            {
                                Check_Registration_CMD.RecieveAndCheck(1, 3, (ushort)(60567 + i / 2), 1);
                                read_back = Check_Registration_CMD.bytetovalue(Check_Registration_CMD.recievedata, 1);
                                if (read_back != (data_lon[i] * 256 + data_lon[i + 1]))
                                {
                                    hart_beat_cnt++;
                                    if (hart_beat_cnt > 5)
                                    {
                                        DisplayAlert("", Lang_Display[12], "ok");
                                        return false;
                                    }
                                    i = i - 2;
                                    continue;
                                }
                                else
                                {
                                    hart_beat_cnt = 0;
                                }
                            }
                        }
                    }
                    else if (Global.Add_Inverter_or_Plant == 2)
                    {
                        byte[] data_lat = new byte[10];
                        string data_lat_text = "0";
                        data_lat = ASCII.ASC(data_lat_text + Convert.ToChar(0).ToString());

                        Check_Registration_CMD.RecieveAndCheck(1, 6, 60566, 14); //write latitude length 14
                        for (int i = 0; i < data_lat.Length; i += 2)
                        {
                            Check_Registration_CMD.RecieveAndCheck(1, 6, (ushort)(60567 + i / 2), (ushort)(data_lat[i] * 256 + data_lat[i + 1]));
                            Check_Registration_CMD.RecieveAndCheck(1, 3, 25338, 1);
                            if (Check_Registration_CMD.bytetovalue(Check_Registration_CMD.recievedata, 1) != 4352)
                            {
                                Check_Registration_CMD.RecieveAndCheck(1, 3, (ushort)(60567 + i / 2), 1);
                                read_back = Check_Registration_CMD.bytetovalue(Check_Registration_CMD.recievedata, 1);
                                if (read_back != (data_lat[i] * 256 + data_lat[i + 1]))
                                {
                                    hart_beat_cnt++;
                                    if (hart_beat_cnt > 5)
                                    {
                                        DisplayAlert("", Lang_Display[11], "ok");
                                        return false;
                                    }
                                    i = i - 2;
                                    continue;
                                }
                                else
                                {
                                    hart_beat_cnt = 0;
                                }
                            }
                        }

                        byte[] data_lon = new byte[10];

                        data_lon = ASCII.ASC("0" + Convert.ToChar(0).ToString());

                        Check_Registration_CMD.RecieveAndCheck(1, 6, 60566, 13); //write longitude length(13)
                        for (int i = 0; i < data_lon.Length; i += 2)
                        {
                            Check_Registration_CMD.RecieveAndCheck(1, 6, (ushort)(60567 + i / 2), (ushort)(data_lon[i] * 256 + data_lon[i + 1]));
                            Check_Registration_CMD.RecieveAndCheck(1, 3, 25338, 1);
                            if (Check_Registration_CMD.bytetovalue(Check_Registration_CMD.recievedata, 1) != 4352)
                            {
                                Check_Registration_CMD.RecieveAndCheck(1, 3, (ushort)(60567 + i / 2), 1);
                                read_back = Check_Registration_CMD.bytetovalue(Check_Registration_CMD.recievedata, 1);
                                if (read_back != (data_lon[i] * 256 + data_lon[i + 1]))
                                {
                                    hart_beat_cnt++;
                                    if (hart_beat_cnt > 5)
                                    {
                                        DisplayAlert("", Lang_Display[12], "ok");
                                        return false;
                                    }
                                    i = i - 2;
                                    continue;
                                }
                                else
                                {
                                    hart_beat_cnt = 0;
                                }
                            }
                        }
                    }
                }
                // Also reached when Main_Entry is not 3, in which case only the two writes to
                // 60416 were made.
                loading.IsRunning = false;
                loading_text.IsVisible = false;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returning true consumes the hardware back button, so it does not leave this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Return true if you don't want to go back.
            return true;
        }

        /// <summary>
        /// Connects to the inverter and prompts once if it does not answer. It then reads registers
        /// 25338, 40963 and 797 and decides from them whether to start the upgrade page. Returns
        /// true only after calling Start_CA_Upgrade; any exception clears RequestNetwork_Is_Working
        /// and gives false.
        /// </summary>
        private async Task<bool> Need_Inv_CA_Upgrade()
        {
            try
            {
                Global.RequestNetwork_Is_Working = true;
                WiFi_Control_Center WiFi_Control_Center = new WiFi_Control_Center();
                await WiFi_Control_Center.Connect_To_Inv();

                WiFi_Control_Center.Is_Selecting_Device = false;
                Global.RequestNetwork_Is_Working = false;

                // Unlike SAVE, a failed probe here prompts only once. The reads below run whether
                // or not the inverter then answers.
                if (test_inverter() != 0)
                {
                    await DisplayAlert("", Lang_Display[22], "ok");
                    WiFi_Control_Center.Scan_Target = 2;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());
                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }
                int CA_flash = 0;
                int CA_ver = 0;
                int CA_spec = 0;
                Modbus Get_CA_Flash = new Modbus();
                Get_CA_Flash.RecieveAndCheck(1, 3, 25338, 1);
                CA_flash = Get_CA_Flash.bytetovalue(Get_CA_Flash.recievedata, 1);
                Get_CA_Flash.RecieveAndCheck(1, 4, 40963, 1);
                CA_ver = Get_CA_Flash.bytetovalue(Get_CA_Flash.recievedata, 1);
                Get_CA_Flash.RecieveAndCheck(1, 3, 797, 1);
                CA_spec = Get_CA_Flash.bytetovalue(Get_CA_Flash.recievedata, 1);

                // 25338 = 256 starts the upgrade unless 40963 is at least 538 or 797 is 33 or 34.
                // 257 upgrades when 40963 is below 516, and 4352 upgrades when it is below 286;
                // any other value needs no upgrade. Example: 256 with version 530 and 797 = 1
                // upgrades. The version used is the 40963 value read before the branches.
                if (CA_flash == 256) 
                {
                    if (CA_ver >= 538) 
                    {
                        return false;
                    }
                    else if (CA_spec == 33 || CA_spec == 34)
                    {
                        return false;
                    }
                    else
                    {
                        Start_CA_Upgrade();
                        return true;
                    }
                        
                }
                else if (CA_flash == 257)
                {   
                    Get_CA_Flash.RecieveAndCheck(1, 3, 40963, 1);
                    if (CA_ver >= 516)
                    {
                        return false;
                    }
                    else
                    {
                        Start_CA_Upgrade();
                        return true;
                    }
                }
                else if (CA_flash == 4352)
                {   
                    Get_CA_Flash.RecieveAndCheck(1, 3, 40963, 1);
                    if (CA_ver < 286)
                    {
                        Start_CA_Upgrade();
                        return true;
                    }
                }
            }
            catch
            {
                Global.RequestNetwork_Is_Working = false;
            }
            return false;
        }

        /// <summary>
        /// This is async void and is not awaited, so Need_Inv_CA_Upgrade returns true while the
        /// alert is still showing, and the page switch happens after the user taps OK.
        /// Back_From_Ca_Upgrade is set first, so a later CloudAddInvPage skips device selection in
        /// OnAppearing.
        /// </summary>
        public async void Start_CA_Upgrade()
        {
            Global.Back_From_Ca_Upgrade = true;
            await DisplayAlert("", Lang_Display[23], "OK"); 
            Global.CA_Upgrade_Direction_From_Page = "AddInvPage";
            Application.Current.MainPage = new NavigationPage(new CA_Upgrade_Page());
        }

        /// <summary>
        /// Returns 0 when the internet is reachable and 1 otherwise. A host reachability check with
        /// a 5000 ms timeout comes first. If it fails, a GET of a text file with a 10-second
        /// timeout decides, and EnsureSuccessStatusCode turns a non-success status into an
        /// exception and so into 1.
        /// </summary>
        public async Task<int> test_internet()
        {
            try
            {
                if (await CrossConnectivity.Current.IsReachable("google.com", 5000))
                {
                    return 0;
                }
                string url = "https://solarportal.example/upgrade/modellist.txt";
                {
                    try
                    {
                        var response = await new HttpClient(new ModernHttpClient.NativeMessageHandler()) { Timeout = TimeSpan.FromSeconds(10) }.GetAsync(url);
                        response.EnsureSuccessStatusCode();
                        if (response.IsSuccessStatusCode)
                        {
                            return 0;
                        }
                        return 1;

                    }
                    catch (Exception)
                    {
                        return 1;
                    }
                }
            }
            catch
            {
            }
            return 1;
        }
    }
}
