/*
 * Runs the main master-detail page while the app talks to a data collector over Modbus. The
 * constructor localizes menu icons, labels and the authority button from the stored display
 * language and wires the shared toolbar buttons. On the one construction where
 * Global.Enable_Construct_Polling_DC1 is set, it starts two one-second timers and then clears that
 * flag. The first timer reads model, version and link registers to set the status icon,
 * Global.On_Sub1G and the REFRESH or OFFLINE caption; the second refreshes the fail-safe status
 * and the collector address from the Wi-Fi SSID, and sends refresh messages chosen by
 * Global.nowpage. Both timers skip work while Global.On_Cloud is 1 or Global.Is_Connected_To_DC1
 * is false, and they pass results to other pages through Global fields and MessagingCenter
 * messages.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using Plugin.Connectivity;

using XLabs.Forms;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;

using Xamarin.Forms;
using Plugin.Geolocator;

namespace Modbusbutton3
{
    public partial class DC1_MainPage : MasterDetailPage
    {
        /// <summary>
        /// Each language array holds four alert texts in the same order: restart prompt, exception
        /// title, redirect to the router connection page, redirect to the collector connection
        /// page. Code that picks a text by position relies on this order being the same in every
        /// array.
        /// </summary>
        public string[] Lang_EN_DisplayAlert = new string[]{
            "Please Force Stop and Restart APP later",
            "Exception Happened",
            "Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection."
        };
        /// <summary>
        /// Its texts match the English array entry for entry.
        /// </summary>
        public string[] Lang_CH_DisplayAlert = new string[]{
            "Please Force Stop and Restart APP later",
            "Exception Happened",
            "Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection."
        };
        public string[] Lang_DE_DisplayAlert = new string[]{
            "Veuillez annuler et redémarrer APP plus tard",
            "Ein Fehler ist aufgetreten",
            "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Router weiter.",
            "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Datenkollektor weiter."
        };
        public string[] Lang_FR_DisplayAlert = new string[]{
            "Veuillez annuler et redémarrer APP plus tard",
            "Une exception s'est produite",
            "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion au routeur.",
            "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion du collecteur de données."
        };
        public string[] Lang_JP_DisplayAlert = new string[]{
            "アプリを強制停止し再起動してください。",
            "予想外の問題発生",
            "Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection."
        };
        /// <summary>
        /// Holds the SSID read on the latest tick of the second timer. It is compared with
        /// Global.Last_Connected_SSID, so a network change triggers Refresh_DC1_IP at once instead
        /// of waiting for the next five-tick slot.
        /// </summary>
        private string Current_SSID = "";
        /// <summary>
        /// Obtained from the Android application context when the page object is created, so this
        /// page can only be built on Android. The SSID check and the tablet-address lookup in
        /// Refresh_DC1_IP both read its ConnectionInfo.
        /// </summary>
        private Android.Net.Wifi.WifiManager Temp_WiFi = (Android.Net.Wifi.WifiManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.WifiService);
        /// <summary>
        /// The order inside matters: InitializeComponent must run before any named control
        /// (main_loading, home, Conf1 and the rest) is touched, and RefreshPage runs last, after
        /// the language, toolbar and polling setup.
        /// </summary>
        public DC1_MainPage()
        {
            {
                // Tick counter captured by the first timer's closure. It advances only on ticks
                // where the collector is reachable and not on cloud, and it wraps at 3600, so the
                // polling slots below are counted in connected seconds.
                int timercount = 0;
                // RefreshPage below reopens the page of Global.nowpage, which the first detail page
                // built by InitializeComponent sets for itself.
                int nowpage = Global.nowpage;
                InitializeComponent();
                Global.nowpage = nowpage;
                // The page itself is the binding source, so setting the page's IsBusy spins this
                // indicator without touching the control directly.
                main_loading.BindingContext = this;
                main_loading.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
                // Messages published under "firebase" may arrive off the UI thread, so the alert
                // is marshalled to the main thread before DisplayAlert runs. The subscription is
                // keyed to this page instance.
                MessagingCenter.Subscribe<object, string>(this, "firebase", (sender, msg) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("Notification", msg, "ok");
                    });
                });
                // One Modbus object is captured by the first timer and reused on every tick. Each
                // RecieveAndCheckd call overwrites its recievedata buffer, so each byte must be
                // read right after the call that filled it.
                Modbus connect = new Modbus();
                closeitem();
                Global.Refresh.Text = "REFRESH"; //We always display Refresh anyway.
                // Authority 0 to 3 picks the button caption, and any other value falls back to
                // USER. The language blocks below overwrite this caption with a localized one
                // whenever a language is applied.
                switch (Global.authority)
                {
                    case 0:
                        Global.Auth.Text = "USER";
                        break;
                    case 1:
                        Global.Auth.Text = "SERVICE";
                        break;
                    case 2:
                        Global.Auth.Text = "ENGINEER";
                        break;
                    case 3:
                        Global.Auth.Text = "DEMO";
                        break;
                    default:
                        Global.Auth.Text = "USER";
                        break;
                }
                // Global.Auth and Global.Refresh are shared objects, so these handlers run for
                // taps wherever those buttons are shown.
                Global.Auth.Clicked += Auth_Clicked;
                Global.Refresh.Clicked += Refresh_Clicked;
                // PresentChange runs whenever the master menu opens or closes.
                base.IsPresentedChanged += PresentChange;
                //initialize for language
                switch (Global.LanguageSet)
                {
                    // Codes 0 and 1 both take the English texts here. This switch fills the page's
                    // own Lang_Display; the switch further down fills lang.Lang_Display from the
                    // possibly updated Global.LanguageSet.
                    case 0: //English
                    case 1: //China
                        Global.Language.Text = "EN";
                        // FunctionTable.CopyString receives Lang_Display by ref, so it can fill or
                        // replace the page's field.
                        FunctionTable.CopyString(lang.Lang_EN_DisplayAlert, ref Lang_Display);
                        break;
                    case 2: //German
                        Global.Language.Text = "DE";
                        FunctionTable.CopyString(lang.Lang_DE_DisplayAlert, ref Lang_Display);
                        break;
                    case 3: //France
                        Global.Language.Text = "FR";
                        FunctionTable.CopyString(lang.Lang_FR_DisplayAlert, ref Lang_Display);
                        break;
                    case 4: //Japan
                        Global.Language.Text = "JP";
                        FunctionTable.CopyString(lang.Lang_JP_DisplayAlert, ref Lang_Display);
                        break;
                    default:
                        Global.Language.Text = "EN";
                        FunctionTable.CopyString(lang.Lang_EN_DisplayAlert, ref Lang_Display);
                        break;
                }
                // The stored language code decides which localized branch runs. CH is folded into
                // EN first, so a saved Chinese choice starts the page with English icons, labels
                // and Global.LanguageSet 0. A code matching none of EN, DE, FR or JP changes
                // nothing, which leaves Global.LanguageSet and the XAML defaults as they were.
                string lan = Settings.DisplayLanguage;
                if (lan == "CH")
                {
                    lan = "EN";
                }
                // Each branch below has the same shape. While Global.updating is set, it only
                // shows the busy alert and leaves the language untouched. Otherwise it sets
                // Global.LanguageSet, resets Global.service_count, and applies icons, menu labels
                // and the authority caption inside a try whose empty catch lets the page open even
                // if one assignment fails.
                if (string.Compare(lan, "EN") == 0)
                {
                    // This alert reads lang.Lang_Display before the switch further down refreshes
                    // it from the new Global.LanguageSet.
                    if (Global.updating)
                    {
                        DisplayAlert("", lang.Lang_Display[6], lang.Lang_Display[2]);
                    }
                    else
                    {
                        Global.LanguageSet = 0;//English
                        Global.service_count = 0;
                        {
                            try
                            {
                                // Global.LanguageSet was just set to 0, so only the English case
                                // applies here.
                                switch (Global.LanguageSet)
                                {
                                    case 0: //English
                                        home.Source = "home.png";
                                        energy.Source = "energy.png";
                                        info.Source = "info.png";
                                        history.Source = "history.png";
                                        setting.Source = "setting.png";
                                        Conf1.Text = "Connection";
                                        Sett1.Text = "Grid Setting";
                                        Upda1.Text = "Maintenance";
                                        Clou1.Text = "CLOUD";
                                        Inst1.Text = "INSTALL";
                                        CA1.Text = "CERTIFICATE";
                                        break;
                                    case 4: //Japan
                                        home.Source = "home_jp.png";
                                        energy.Source = "energy_jp.png";
                                        info.Source = "info_jp.png";
                                        history.Source = "history_jp.png";
                                        setting.Source = "setting_jp.png";
                                        Conf1.Text = "Connection";
                                        Sett1.Text = "Grid Setting";
                                        Upda1.Text = "Maintainess";
                                        Clou1.Text = "CLOUD";
                                        Inst1.Text = "INSTALL";
                                        CA1.Text = "CERTIFICATE";
                                        break;
                                }

                                // Repeats the English authority mapping so the caption matches the
                                // labels set in this branch.
                                switch (Global.authority)
                                {
                                    case 0:
                                        Global.Auth.Text = "USER";
                                        break;
                                    case 1:
                                        Global.Auth.Text = "SERVICE";
                                        break;
                                    case 2:
                                        Global.Auth.Text = "ENGINEER";
                                        break;
                                    case 3:
                                        Global.Auth.Text = "DEMO";
                                        break;
                                    default:
                                        Global.Auth.Text = "USER";
                                        break;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                else if (string.Compare(lan, "CH") == 0)
                {
                    if (Global.updating)
                    {
                        DisplayAlert("", lang.Lang_Display[6], lang.Lang_Display[2]);
                    }
                    else
                    {
                        Global.LanguageSet = 0;//English
                        Global.service_count = 0;
                        {
                            try
                            {
                                switch (Global.LanguageSet)
                                {
                                    case 0: //English
                                        home.Source = "home.png";
                                        energy.Source = "energy.png";
                                        info.Source = "info.png";
                                        history.Source = "history.png";
                                        setting.Source = "setting.png";
                                        Conf1.Text = "Connection";
                                        Sett1.Text = "Grid Setting";
                                        Upda1.Text = "Maintenance";
                                        Clou1.Text = "CLOUD";
                                        Inst1.Text = "INSTALL";
                                        CA1.Text = "CERTIFICATE";
                                        break;
                                    case 4: //Japan
                                        home.Source = "home_jp.png";
                                        energy.Source = "energy_jp.png";
                                        info.Source = "info_jp.png";
                                        history.Source = "history_jp.png";
                                        setting.Source = "setting_jp.png";
                                        Conf1.Text = "Connection";
                                        Sett1.Text = "Grid Setting";
                                        Upda1.Text = "Maintainess";
                                        Clou1.Text = "CLOUD";
                                        Inst1.Text = "INSTALL";
                                        CA1.Text = "CERTIFICATE";
                                        break;
                                }

                                switch (Global.authority)
                                {
                                    case 0:
                                        Global.Auth.Text = "USER";
                                        break;
                                    case 1:
                                        Global.Auth.Text = "SERVICE";
                                        break;
                                    case 2:
                                        Global.Auth.Text = "ENGINEER";
                                        break;
                                    case 3:
                                        Global.Auth.Text = "DEMO";
                                        break;
                                    default:
                                        Global.Auth.Text = "USER";
                                        break;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                else if (string.Compare(lan, "DE") == 0)
                {
                    // Besides the labels set on the English start-up path, the German branch also
                    // fills Net1, Other1, Web1 and ContactUs1.
                    if (Global.updating)
                    {
                        DisplayAlert("", lang.Lang_Display[6], lang.Lang_Display[2]);
                    }
                    else
                    {
                        Global.LanguageSet = 2;//German
                        Global.service_count = 0;
                        {
                            try
                            {
                                if (Global.LanguageSet == 2) //German
                                {
                                    home.Source = "home_de.png";
                                    energy.Source = "energy_de.png";
                                    info.Source = "info_de.png";
                                    history.Source = "history_de.png";
                                    setting.Source = "setting_de.png";
                                    Conf1.Text = "VERBINDUNG";
                                    Net1.Text = "NETZWERK";
                                    Sett1.Text = "NETZEINSTELLUNGEN";
                                    Upda1.Text = "AKTUALISIERUNG";
                                    Other1.Text = "SONSTIGES";
                                    Clou1.Text = "CLOUD";
                                    Inst1.Text = "INSTALLATION";
                                    Web1.Text = "REGISTRIEREN";
                                    CA1.Text = "ZERTIFIKAT";
                                    ContactUs1.Text = "KONTAKTIEREN SIE UNS";
                                }
                                // German captions; values outside 0 to 3 fall back to the user
                                // caption, as in every branch.
                                switch (Global.authority)
                                {
                                    case 0:
                                        Global.Auth.Text = "NUTZER";
                                        break;
                                    case 1:
                                        Global.Auth.Text = "SERVICE";
                                        break;
                                    case 2:
                                        Global.Auth.Text = "INGENIEUR";
                                        break;
                                    case 3:
                                        Global.Auth.Text = "DEMO";
                                        break;
                                    default:
                                        Global.Auth.Text = "NUTZER";
                                        break;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                else if (string.Compare(lan, "FR") == 0)
                {
                    // Mirrors the German branch, with the _fr image set and French captions.
                    if (Global.updating)
                    {
                        DisplayAlert("", lang.Lang_Display[6], lang.Lang_Display[2]);
                    }
                    else
                    {
                        Global.LanguageSet = 3;//French
                        Global.service_count = 0;
                        {
                            try
                            {
                                if (Global.LanguageSet == 3) //French
                                {
                                    home.Source = "home_fr.png";
                                    energy.Source = "energy_fr.png";
                                    info.Source = "info_fr.png";
                                    history.Source = "history_fr.png";
                                    setting.Source = "setting_fr.png";
                                    Conf1.Text = "Connexion";
                                    Net1.Text = "Réseau";
                                    Sett1.Text = "Code Pays";
                                    Upda1.Text = "Mise à jour";
                                    Other1.Text = "Autre";
                                    Clou1.Text = "CLOUD";
                                    Inst1.Text = "INSTALLATION";
                                    Web1.Text = "S'ENREGISTRER";
                                    CA1.Text = "CERTIFICAT";
                                    ContactUs1.Text = "Contactez-nous";
                                }
                                switch (Global.authority)
                                {
                                    case 0:
                                        Global.Auth.Text = "UTILISATEUR";
                                        break;
                                    case 1:
                                        Global.Auth.Text = "SERVICE";
                                        break;
                                    case 2:
                                        Global.Auth.Text = "INGÉNIEUR";
                                        break;
                                    case 3:
                                        Global.Auth.Text = "DEMO";
                                        break;
                                    default:
                                        Global.Auth.Text = "UTILISATEUR";
                                        break;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                else if (string.Compare(lan, "JP") == 0)
                {
                    // Uses the _jp image set and Japanese captions, including for the authority
                    // button.
                    if (Global.updating)
                    {
                        DisplayAlert("", lang.Lang_Display[6], lang.Lang_Display[2]);
                    }
                    else
                    {
                        Global.LanguageSet = 4;//Japan
                        Global.service_count = 0;
                        {
                            try
                            {
                                if (Global.LanguageSet == 4) //Japan
                                {
                                    home.Source = "home_jp.png";
                                    energy.Source = "energy_jp.png";
                                    info.Source = "info_jp.png";
                                    history.Source = "history_jp.png";
                                    setting.Source = "setting_jp.png";
                                    Conf1.Text = "接続";
                                    Net1.Text = "ネットワーク";
                                    Sett1.Text = "グリッド設定";
                                    Upda1.Text = "更新";
                                    Other1.Text = "その他";
                                    Clou1.Text = "クラウド";
                                    Inst1.Text = "インストール";
                                    Web1.Text = "登録";
                                    CA1.Text = "証明書";
                                    ContactUs1.Text = "お問い合せ";
                                }
                                switch (Global.authority)
                                {
                                    case 0:
                                        Global.Auth.Text = "ユーザー";
                                        break;
                                    case 1:
                                        Global.Auth.Text = "サービス";
                                        break;
                                    case 2:
                                        Global.Auth.Text = "エンジニア";
                                        break;
                                    case 3:
                                        Global.Auth.Text = "デモ";
                                        break;
                                    default:
                                        Global.Auth.Text = "ユーザー";
                                        break;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                // Runs after the language branches, so lang.Lang_Display follows the
                // Global.LanguageSet just applied; unlike the first switch, code 1 here takes the
                // CH array. If Global.updating blocked a change, the previous Global.LanguageSet
                // decides.
                switch (Global.LanguageSet)
                {
                    case 0:
                        FunctionTable.CopyString(lang.Lang_EN_DisplayAlert, ref lang.Lang_Display);
                        break;
                    case 1:
                        FunctionTable.CopyString(lang.Lang_CH_DisplayAlert, ref lang.Lang_Display);
                        break;
                    case 2:
                        FunctionTable.CopyString(lang.Lang_DE_DisplayAlert, ref lang.Lang_Display);
                        break;
                    case 3:
                        FunctionTable.CopyString(lang.Lang_FR_DisplayAlert, ref lang.Lang_Display);
                        break;
                    case 4:
                        FunctionTable.CopyString(lang.Lang_JP_DisplayAlert, ref lang.Lang_Display);
                        break;
                    default:
                        FunctionTable.CopyString(lang.Lang_EN_DisplayAlert, ref lang.Lang_Display);
                        break;
                }

                // The cloud item is shared between pages, so its icon and order are set again here
                // before it is added to this page's toolbar.
                if (Settings.WantToCloud == 1)
                {
                    Global.Toolbar_ToCloud.Icon = "switch_cloud.png";
                    Global.Toolbar_ToCloud.Order = ToolbarItemOrder.Primary;
                    ToolbarItems.Add(Global.Toolbar_ToCloud);

                    // Global.Toolbar_ToCloud is shared across pages. The flag ensures
                    // Go_To_Cloud is attached only once, so a single tap never runs the
                    // handler twice.
                    if (Global.Add_To_Cloud_Clicked == true)
                    {
                        Global.Add_To_Cloud_Clicked = false;
                        Global.Toolbar_ToCloud.Clicked += (toolbar, args) => Go_To_Cloud();
                    }
                }

                // A status item owned by this page. Only the first timer changes its icon,
                // choosing between the online, RF and offline images. Tapping it runs the same
                // Refresh_Clicked handler as the shared refresh button.
                ToolbarItem toolBarItem = new ToolbarItem();
                toolBarItem.Icon = "on_line_DC1.png";

                toolBarItem.Order = ToolbarItemOrder.Primary;
                ToolbarItems.Add(toolBarItem);
                toolBarItem.Clicked += Refresh_Clicked;
                
                // Polling starts only on the construction where this flag is set. The flag is
                // cleared at the end of the constructor, so rebuilding the page does not start a
                // second pair of timers that would double the Modbus traffic and refresh messages.
                if (Global.Enable_Construct_Polling_DC1 == true)
                {
                    // Device.StartTimer keeps a timer alive while its callback returns true. Every
                    // return in this callback is true, so it keeps ticking and updating this
                    // instance's toolBarItem even after the page is replaced.
                    Device.StartTimer(TimeSpan.FromSeconds(1), () =>//every 1 second update
                    {
                        // While on cloud or not connected, the tick does nothing, not even advance
                        // timercount, so the slot pattern resumes where it left off.
                        if (Global.On_Cloud == 1 || Global.Is_Connected_To_DC1 == false)
                        {
                            return true;
                        }
                        else
                        {
                            timercount++;
                            // Model and version are read on the first connected tick and then
                            // every fifth: ticks 1, 5, 10, ..., 3600. The wrap then sets the
                            // counter to 0, so the next tick is 1 and reads again.
                            if (timercount % 5 == 0 || timercount == 1)
                            {
                                // Both values are saved so that a failed read can roll them back
                                // together.
                                byte Original_Model_DC1 = Global.DataCollector_Model;
                                int Original_Ver_DC1 = Global.DataCollector_Ver;
                                try
                                {
                                    // Reads two registers from 106 on unit 1 with function code 3
                                    // (read holding registers). The indexing below shows that the
                                    // reply keeps each register as a high byte then a low byte,
                                    // starting at index 9.
                                    connect.RecieveAndCheckd(1, 3, 106, 2);
                                    // Puts the second register (bytes 11 and 12) in the high 16
                                    // bits and the first register (bytes 9 and 10) in the low 16
                                    // bits. Example: bytes 9 to 12 of 0, 5, 0, 2 give 2*65536 + 5
                                    // = 131077, whose high word is 2.
                                    int ModelVersion = connect.recievedata[11] * 16777216 + connect.recievedata[12] * 65536 + connect.recievedata[9] * 256 + connect.recievedata[10];
                                    Global.DataCollector_Model = Check_EU_JP_Model(ModelVersion);
                                    connect.RecieveAndCheckd(1, 3, 130, 1);
                                    // Version comes from register 130 alone; for example, bytes 1
                                    // and 4 give 1*256 + 4 = 260.
                                    Global.DataCollector_Ver = (connect.recievedata[9]) * 256 + connect.recievedata[10];
                                }
                                catch
                                {
                                    //If Tablet Cannot Connect back to DC1, make sure to recover
                                    Global.DataCollector_Model = Original_Model_DC1;
                                    // Restoring both matters: a failure at the second read would
                                    // otherwise leave a new model paired with the old version.
                                    Global.DataCollector_Ver = Original_Ver_DC1;
                                }
                            }


                            // Wraps the counter so the modulo slots repeat in hourly cycles of
                            // connected seconds.
                            if (timercount >= 3600)//max check DC1 on sub1g
                            {
                                timercount = 0;
                            }

                            // This timer and the second one each decrement Global.buttonbusy on
                            // every connected tick. A value set elsewhere therefore counts down by
                            // up to two per second and stops at 0.
                            if (Global.buttonbusy > 0)
                                Global.buttonbusy--;

                            try
                            {
                                // The status icon is polled only while the shared refresh caption
                                // is not OFFLINE. Any failed read in this block lands in the outer
                                // catch, which switches the caption to OFFLINE.
                                if (Global.Refresh.Text != "OFFLINE")
                                {
                                    connect.RecieveAndCheckd(1, 3, 101, 1);
                                    // A low byte of 10 at register 101 selects the RF icon; any
                                    // other value shows the online icon.
                                    if (connect.recievedata[10] == 10)
                                    {
                                        toolBarItem.Icon = "RF.png";
                                    }
                                    else //Backup 802.15.4
                                    {
                                        toolBarItem.Icon = "on_line_DC1.png";
                                    }
                                }
                                else // Offline
                                {
                                    // In the offline state, the model name shown in the shared
                                    // label is cleared too.
                                    toolBarItem.Icon = "off_line_DC1.png";
                                    Global.Model_Name.Text = "";
                                }
                                
                                //Handle the Scanning button and Checking Button
                                if (Global.Refresh.Text != "OFFLINE")
                                {
                                    // Register 101 is read again for the link mode: a low byte of
                                    // 3 sets Global.On_Sub1G to 1, and anything else sets it to 0.
                                    connect.RecieveAndCheckd(1, 3, 101, 1);
                                    if (connect.recievedata[10] == 3)
                                    {
                                        Global.On_Sub1G = 1;
                                    }
                                    else
                                    {
                                        Global.On_Sub1G = 0;
                                    }

                                    if (Global.On_Sub1G == 0)//802.15.4 DC1
                                    {
                                        // On ticks where timercount % 20 is 2 (2, 22, 42, ...),
                                        // the link is read again, the caption is reset to REFRESH
                                        // and Global.countrystate is set to 999.
                                        if (timercount % 20 == 2)
                                        {
                                            connect.RecieveAndCheckd(1, 3, 101, 1);
                                            Global.Refresh.Text = "REFRESH";
                                            Global.countrystate = 999;
                                        }
                                    }
                                    else // For Sub1G
                                    {
                                        //scanning management
                                        if (timercount % 20 == 2)
                                        {
                                            connect.RecieveAndCheckd(1, 3, 101, 1);
                                            Global.Refresh.Text = "REFRESH";
                                            Global.countrystate = 999;
                                        }
                                    }
                                }

                                try
                                {
                                    // This slot runs on ticks with remainder 9 (9, 29, 49, ...)
                                    // whatever the caption says, so it is the only read made while
                                    // OFFLINE. A success sets Global.On_Sub1G, sets
                                    // Global.countrystate to 1000 and restores the REFRESH
                                    // caption, which re-enables the reads above from the next
                                    // tick. Example: going offline at tick 23 gives the next
                                    // attempt at tick 29. Failures here are swallowed, so they
                                    // never mark the page offline on their own.
                                    if (timercount % 20 == 9)
                                    {
                                        connect.RecieveAndCheckd(1, 3, 101, 1);
                                        if (connect.recievedata[10] == 3)
                                        {
                                            Global.On_Sub1G = 1;
                                        }
                                        else
                                        {
                                            Global.On_Sub1G = 0;
                                        }
                                        Global.countrystate = 1000;
                                        Global.Refresh.Text = "REFRESH";
                                    }
                                }
                                catch (Exception e)
                                {
                                }

                                return true;
                            }
                            catch (Exception e)//offline show
                            {
                                // Global.firstopen is cleared the first time the collector fails
                                // to answer.
                                if (Global.firstopen) //first open
                                {
                                    Global.firstopen = false;
                                }
                                // A failed read above leaves the status OFFLINE with countrystate
                                // 1000; recovery comes only from the remainder-9 slot.
                                Global.countrystate = 1000;
                                Global.Refresh.Text = "OFFLINE";
                                return true;
                            }
                        }
                    });
                    // Global.Main_Page_Once is cleared right after the first timer is registered.
                    Global.Main_Page_Once = false;

                    //Real-Time Update current SSID and DS_IP
                    Device.StartTimer(TimeSpan.FromSeconds(1), () => //every 1 second update
                    {
                        // Same gate as the first timer; timercount_refresh stays put while the
                        // gate is closed.
                        if (Global.On_Cloud == 1 || Global.Is_Connected_To_DC1 == false)
                        {
                            return true;
                        }

                        timercount_refresh++;
                        
                        // Fail-safe status is read on ticks 4, 14, 24, and so on. The
                        // "DC1_Fail_Safe_Refresh" message goes out right after, so subscribers see
                        // the value Update_Fail_Safe_Status just stored.
                        if (timercount_refresh % 10 == 4)
                        {
                            Update_Fail_Safe_Status();
                            MessagingCenter.Send<DC1_MainPage, string>(this, "DC1_Fail_Safe_Refresh", "1");
                        }

                        // Read on every tick so the check below can spot an SSID that differs from
                        // Global.Last_Connected_SSID.
                        Current_SSID = Temp_WiFi.ConnectionInfo.SSID;

                        // The collector address is recomputed on the first tick, on every fifth
                        // tick, and on any tick where the SSID differs from
                        // Global.Last_Connected_SSID.
                        if (timercount_refresh % 5 == 0 || timercount_refresh == 1 || Global.Last_Connected_SSID != Current_SSID)
                        {
                            Refresh_DC1_IP();
                        }

                        // timercount_refresh runs from 1 to 3599 and then 0. At 3600 it is reset
                        // before the page switch below, so that switch sees 0, which matches the %
                        // 60 == 0 and % 10 == 0 slots.
                        if (timercount_refresh >= 3600)
                        {
                            timercount_refresh = 0;
                        }

                        try
                        {
                            // As in the first timer, each tick takes one off a positive
                            // Global.buttonbusy.
                            if (Global.buttonbusy > 0)
                                Global.buttonbusy--;

                            if (Global.On_Cloud == 0) //Control by DC1 not On Cloud
                            {
                                // DeviceRefresh goes out on every tick while not on cloud,
                                // regardless of the offline, scanning and updating checks that
                                // gate the page messages below.
                                MessagingCenter.Send<DC1_MainPage, string>(this, "DeviceRefresh", "1");
                                // Page-specific messages are withheld while the caption is
                                // OFFLINE, a scan is running or an update is in progress.
                                if (Global.Refresh.Text != "OFFLINE" && Global.scanning == false && Global.updating == false)
                                {
                                    // Global.nowpage picks the message set for the page in view;
                                    // page numbers without a case get only DeviceRefresh.
                                    switch (Global.nowpage)
                                    {
                                        case 0: //Home Page
                                            // Home refresh runs every fifth tick (4, 9, 14, ...).
                                            // Global.Is_Send_HomeRefresh is set first, so the flag
                                            // is already true when the message is delivered.
                                            if (timercount_refresh % 5 == 4)
                                            {
                                                Global.Is_Send_HomeRefresh = true;
                                                MessagingCenter.Send<DC1_MainPage, string>(this, "HomeRefresh", "1");
                                            }
                                            // Redraw happens once per 300 ticks, at 299, 599, ...,
                                            // 3599, so twelve times per counter cycle.
                                            if (timercount_refresh % 300 == 299)
                                            {
                                                Global.Is_Send_HomeDrawRefresh = true;
                                                MessagingCenter.Send<DC1_MainPage, string>(this, "HomeDraw", "1");
                                            }
                                            break;

                                        case 1: //Production Page
                                            if (timercount_refresh % 5 == 3)
                                            {
                                                MessagingCenter.Send<DC1_MainPage, string>(this, "ProductionRefresh", "1"); //Production Page
                                            }
                                            break;

                                        case 2: //INVERTER INFORMATION Page
                                            if (timercount_refresh % 10 == 4)
                                            {
                                                MessagingCenter.Send<DC1_MainPage, string>(this, "DC1_InverterInfo_Refresh", "1"); //INVERTER INFORMATION Page
                                            }
                                            break;

                                        case 13: //Single Inverter PCS Control Page
                                            // PCS page update runs at ticks 60, 120, ..., 3540 and
                                            // at the 0 that follows the wrap.
                                            if (timercount_refresh % 60 == 0)
                                            {
                                                MessagingCenter.Send<DC1_MainPage, string>(this, "PCS_Update", "1"); //PCS Control Page
                                            }
                                            break;

                                        case 18:
                                            if (timercount_refresh % 10 == 0)
                                            {
                                                MessagingCenter.Send<DC1_MainPage, string>(this, "Dark_Current_Refresh", "1");
                                            }
                                            break;
                                    }
                                }
                            }
                            return true;
                        }
                        catch
                        {
                            // A failure in this block only sets Global.countrystate to 1000; the
                            // caption is left alone and the timer keeps running.
                            Global.countrystate = 1000;
                            return true;
                        }
                    });
                }
            }
            // Cleared outside the polling block, so this runs on every construction; only the
            // first construction with the flag set starts timers.
            Global.Enable_Construct_Polling_DC1 = false;
            // Runs after Global.nowpage was restored, so it sees the page number saved before
            // InitializeComponent.
            RefreshPage();
        }

        //Always Refresh DC1 IP
        private void Refresh_DC1_IP()
        {
            // Called from the second timer. It writes both forms of the collector address to
            // Global on every call, so an SSID without a listed marker resets them to the defaults
            // below.
            string My_SSID = Temp_WiFi.ConnectionInfo.SSID;
            string My_DC1_IP = "192.168.2.100:81"; //Default DC1 IP
            string My_DC1_IP_Modbus = "192.168.2.100"; //Default DC1 IP

            My_SSID = My_SSID.Substring(1, My_SSID.Length - 2); //Delete the '"' in WiFi.ConnectionInfo.SSID

            //if: Online
            if (My_SSID.Contains("O6H") || My_SSID.Contains("O9C") || My_SSID.Contains("O9D") || My_SSID.Contains("unknown"))
            {
                // Only for SSIDs containing one of the listed markers, or "unknown", is the
                // address derived from the tablet's own IP.
                try
                {
                    //DC1 connect to Tablet AP Router
                    My_DC1_IP = Android.Text.Format.Formatter.FormatIpAddress(Temp_WiFi.ConnectionInfo.IpAddress); //Get Tablet Current IP
                    // An address with fewer than three dots makes the indexing below throw, which
                    // falls into the catch and its default address.
                    char[] split = { '.' };
                    string[] ip_num = My_DC1_IP.Split(split); //Split the IP by "."
                    My_DC1_IP = "http://" + ip_num[0] + "." + ip_num[1] + "." + ip_num[2] + ".100:81"; //Tablet Ip to DC1 Ip
                    My_DC1_IP_Modbus = ip_num[0] + "." + ip_num[1] + "." + ip_num[2] + ".100";
                }
                catch
                {
                    //Suppose tablet is direct connect to DC1
                    My_DC1_IP = "http://192.168.2.100:81"; //Default I guess
                    My_DC1_IP_Modbus = "192.168.2.100";
                }
            }

            // Both Global values are written together, so the HTTP and Modbus forms always come
            // from the same computation.
            Global.DC1_IP = My_DC1_IP;
            Global.DC1_IP_For_Modbus = My_DC1_IP_Modbus;
        }

        /// <summary>
        /// Follows the pattern of the constructor's language branches, but also stores "EN" in
        /// Settings.DisplayLanguage so the next construction starts in English, and it ends with
        /// RefreshPage.
        /// </summary>
        private void EN_Clicked(object sender, EventArgs e)
        {
            // While Global.updating is set, the handler shows the busy alert and returns before
            // RefreshPage, leaving the language unchanged.
            if (Global.updating)
            {
                DisplayAlert("", lang.Lang_Display[6], lang.Lang_Display[2]);
                return;
            }
            else
            {
                Global.LanguageSet = 0;//English
                Global.service_count = 0;
                Settings.DisplayLanguage = "EN";//English
                {
                    try
                    {
                        // Global.LanguageSet is 0 here, so the English labels apply; they are
                        // CONFIG, GRID CODE, UPDATE and REGISTER rather than the start-up wording.
                        switch (Global.LanguageSet)
                        {
                            case 0://English
                                home.Source = "home.png";
                                energy.Source = "energy.png";
                                info.Source = "info.png";
                                history.Source = "history.png";
                                setting.Source = "setting.png";
                                Conf1.Text = "CONFIG";
                                Sett1.Text = "GRID CODE";
                                Upda1.Text = "UPDATE";
                                Clou1.Text = "CLOUD";
                                Inst1.Text = "INSTALL";
                                Web1.Text = "REGISTER";
                                CA1.Text = "CERTIFICATE";
                                break;
                            case 1://China
                                home.Source = "home_ch.png";
                                energy.Source = "energy_ch.png";
                                info.Source = "info_ch.png";
                                history.Source = "history_ch.png";
                                setting.Source = "setting_ch.png";
                                Conf1.Text = "配置";
                                Sett1.Text = "整定值";
                                Upda1.Text = "更新";
                                Clou1.Text = "雲端";
                                Inst1.Text = "安裝";
                                Web1.Text = "註冊";
                                CA1.Text = "憑證";
                                break;
                            case 4:
                                home.Source = "home.png";
                                energy.Source = "energy.png";
                                info.Source = "info.png";
                                history.Source = "history.png";
                                setting.Source = "setting.png";
                                Conf1.Text = "接続";
                                Net1.Text = "ネットワーク";
                                Sett1.Text = "グリッド設定";
                                Upda1.Text = "更新";
                                Other1.Text = "その他";
                                Clou1.Text = "クラウド";
                                Inst1.Text = "インストール";
                                Web1.Text = "登録";
                                CA1.Text = "証明書";
                                ContactUs1.Text = "お問い合せ";
                                break;

                        }
                        switch (Global.authority)
                        {
                            case 0:
                                Global.Auth.Text = "USER";
                                break;
                            case 1:
                                Global.Auth.Text = "SERVICE";
                                break;
                            case 2:
                                Global.Auth.Text = "ENGINEER";
                                break;
                            case 3:
                                Global.Auth.Text = "DEMO";
                                break;
                            default:
                                Global.Auth.Text = "USER";
                                break;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            RefreshPage();
        }
        /// <summary>
        /// Sets Global.LanguageSet to 1 and stores "CH", applying the _ch images and Chinese
        /// captions now. Because the constructor reads a stored CH as EN, the next construction of
        /// the page shows English.
        /// </summary>
        private void CH_Clicked(object sender, EventArgs e)
        {
            if (Global.updating)
            {
                DisplayAlert("", lang.Lang_Display[6], lang.Lang_Display[2]);
                return;
            }
            else
            {

                Global.LanguageSet = 1;//China
                Global.service_count = 0;
                Settings.DisplayLanguage = "CH"; //China
                {
                    try
                    {
                        if (Global.LanguageSet == 1) //China
                        {
                            home.Source = "home_ch.png";
                            energy.Source = "energy_ch.png";
                            info.Source = "info_ch.png";
                            history.Source = "history_ch.png";
                            setting.Source = "setting_ch.png";
                            Conf1.Text = "配置";
                            Sett1.Text = "整定值";
                            Upda1.Text = "更新";
                            Clou1.Text = "雲端";
                            Inst1.Text = "安裝";
                            Web1.Text = "註冊";
                            CA1.Text = "憑證";
                        }
                        // Chinese authority captions; DEMO stays as it is, and other values fall
                        // back to the user caption.
                        switch (Global.authority)
                        {
                            case 0:
                                Global.Auth.Text = "使用者";
                                break;
                            case 1:
                                Global.Auth.Text = "服務模式";
                                break;
                            case 2:
                                Global.Auth.Text = "工程模式";
                                break;
                            case 3:
                                Global.Auth.Text = "DEMO";
                                break;
                            default:
                                Global.Auth.Text = "使用者";
                                break;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            RefreshPage();
        }

        /// <summary>The alert texts of the language in force, from lang (RefreshPage, the menu entries).</summary>
        string[] Lang_Display;
        /// <summary>
        /// timercount_refresh counts ticks of the second timer. It starts at 0 as a field default,
        /// so the first connected tick is 1.
        /// </summary>
        int timercount_refresh, settingcount, showitem, ToCloud_busy;
        bool Is_Refreshing, Is_Going_To_Cloud;

        /// <summary>
        /// The collector model (Global.DataCollector_Model) from the pair read at register 106: its
        /// high word (register 107) is the model, 1 to 3 (1 and 3 have a meter, 2 and 3 need no
        /// login); any other value gives 1, the H3 default.
        /// </summary>
        public static byte Check_EU_JP_Model(int ModelVersion)
        {
            // The arithmetic shift keeps the high 16 bits. For example, 0x00030001 gives 3, which
            // is kept, while 0x00040000 gives 4, which is outside 1 to 3, so 1 is returned. A
            // negative input shifts to a negative model and also gives 1.
            int model = ModelVersion >> 16;
            return (byte)(model >= 1 && model <= 3 ? model : 1);
        }

        /// <summary>Keeps the collector's fail-safe status (register 134) in Global.Fail_Safe_Status_Backup.</summary>
        void Update_Fail_Safe_Status()
        {
            // Called from the second timer every ten ticks with its own Modbus instance. Any
            // failure is swallowed, so Global.Fail_Safe_Status_Backup keeps its last value.
            try
            {
                Modbus modbus = new Modbus();
                modbus.RecieveAndCheckd(1, 3, 134, 1);
                // Byte 10 is the register's low byte, matching how the other reads in this file
                // index the reply.
                Global.Fail_Safe_Status_Backup = modbus.recievedata[10];
            }
            catch
            {
            }
        }
    }
}
