/*
 * Runs the app's main master-detail page: it sets the role and language labels, picks a localized
 * alert table, adds the cloud and online toolbar items, and, when its build flags allow, starts
 * two one-second pollers that talk to the inverter over Modbus while Global.On_Cloud is 0. The
 * first poller probes the link every ten ticks and keeps the online/offline state, which lives in
 * Global.Refresh.Text and the toolbar icon; it can also offer a cloud reconnect through Cloud_Ask.
 * The second sends per-page refresh messages through MessagingCenter and reads the model type,
 * country code, model name and serial number. It also keeps the installer's daily serial list in
 * Settings, sends the user to InstallPage while no country is set, and calls Start_CA_Upgrade when
 * the communication firmware is old. Both pollers share the Global flags and the local counter
 * timercount, and each has its own busy flag so that a slow tick is not overlapped by the next
 * one.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using XLabs.Forms.Controls;
using Xamarin.Forms.Xaml;


using Newtonsoft.Json;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using XLabs.Forms;
using Plugin.Connectivity;
using Plugin.Settings;


namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        /// <summary>
        /// Alert texts, indexed by the Endis values: 4 is the reconnect question, 6 the dialog
        /// title, 8 the service-switch failure, and 9 and 10 the two answers. The constructor
        /// copies one of the five tables into Lang_Display.
        /// </summary>
        public string[] Lang_EN_DisplayAlert = new string[] {
          "Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
          "Click on 'OK'. The APP will automatically direct you to the page for Inverter connection.",
          "Connection to ObroLix cloud lost.",
          "The inverter is attempting to connect to the ObroLix Cloud. If you wish to remain connected in point-to-point mode, you must re-connect your mobile device to the inverter via Wi-Fi.", 
          "Do you want to reconnect to ObroLix Cloud?",
          "",
          "Attention",
          "Serial number has changed. Resetting data...",
          "Switch to Service page failed",
          "Yes",
          "No",
          "Status Error",
          "Please cancel and restart APP later",
          "Note",
          "Updating ...",
          "scanning ...",
          "Due to the security settings of network connection, the firmware of this inverter needs to be upgraded. Please upgrade your inverter on the next page.",
        };

        /// <summary>
        /// Must keep the same 17 entries in the same order as the English table, because the same
        /// Endis indexes are used for every language; the empty entry at index 5 holds its place.
        /// </summary>
        public string[] Lang_CH_DisplayAlert = new string[] {
          "點選'OK'，APP將自動導向連接路由器的頁面",
          "點選'OK'，APP將自動導向連接逆變器的頁面",
          "與ObroLix雲連線斷線",
          "逆變器正在重新連接到雲。 如果要保持點對點模式，則需要再次將行動裝置連接到逆變器。", 
          "請問您想要重新連接ObroLix雲嗎?",
          "",
          "注意",
          "逆變器序號已更改。重新讀取數據...",
          "跳轉到服務失敗",
          "是",
          "否",
          "狀態錯誤",
          "請強制關閉APP並重新打開",
          "提示",
          "更新中",
          "掃描中",
          "由於網絡連接的安全性設置，該逆變器的韌體需要升級。 請在下一頁升級您的逆變器。",
        };

        public string[] Lang_DE_DisplayAlert = new string[] {
          "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Router weiter.",
          "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Wechselrichter weiter.",
          "Verbindung zur ObroLix Cloud verloren.",
          "Der Wechselrichter versucht, sich mit der ObroLix Cloud zu verbinden. Wenn Sie im Punkt-zu-Punkt-Modus verbunden bleiben möchten, müssen Sie Ihr mobiles Gerät erneut über Wi-Fi mit dem Wechselrichter verbinden.",
          "Wollen Sie sich erneut mit der ObroLix Cloud verbinden?",
          "",
          "Achtung",
          "Die Seriennummer wurde geändert. Daten werden zurückgesetzt ...",
          "Wechsel zu Service-Seite fehlgeschlagen",
          "Ja",
          "Nein",
          "Statusfehler",
          "Bitte abbrechen und APP später neu starten.",
          "Hinweis",
          "Aktualisiert ...",
          "Suche läuft …",
          "Aufgrund der Sicherheitseinstellungen der Netzwerkverbindung muss die Firmware dieses Wechselrichters aktualisiert werden. Bitte aktualisieren Sie Ihren Wechselrichter auf der nächsten Seite.",
        };

        public string[] Lang_FR_DisplayAlert = new string[] {
          "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion au routeur.",
          "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion de l'onduleur.",
          "Connexion à ObroLix Cloud perdue.",
          "L'onduleur tente la connexion à  ObroLix Cloud. Si vous souhaitez resté connecté en mode point à point, vous devez re-connecter votre appareil mobile à l'onduleur au travers du Wi-Fi.", 
          "Voulez-vous vous reconnecter à ObroLix Cloud ?",
          "",
          "Attention",
          "Le numéro de série a été modifié. Les données vont être ré-initialisées...",
          "Echec de basculement en mode Service",
          "Oui",
          "Non",
          "State Error",
          "Veuillez stopper et redémarrer l'APP plus tard.",
          "Remarque",
          "Mise à jour en cours…",
          "Recherche …",
          "En raison de paramètres de sécurité pour la connexion au réseau, le micrologiciel de cet onduleur doit être mis à jour. Veuillez mettre à jour votre onduleur à la page suivante.",
        };

        /// <summary>
        /// Several entries here are still in English; the code relies only on each entry's
        /// position, not on its wording.
        /// </summary>
        public string[] Lang_JP_DisplayAlert = new string[] {
          "Click on 'OK'. The APP will automatically direct you to the page for Router connection.",
          "Click on 'OK'. The APP will automatically direct you to the page for Inverter connection.",
          "ObroLix クラウドへの接続が失われました",
          "The inverter is attempting to connect to the ObroLix Cloud. If you wish to remain connected in point-to-point mode, you must re-connect your mobile device to the inverter via Wi-Fi.", 
          "ObroLixクラウドに接続していますか？",
          "",
          "Attention",
          "Serial number has changed. Resetting data...",
          "Switch to Service Failed",
          "Yes",
          "No",
          "State Error",
          "Please Force Stop and Restart APP later",
          "note",
          "updating",
          "scanning",
          "Due to the security settings of network connection, the firmware of this inverter needs to be upgraded. Please upgrade your inverter on the next page.",
        };

        /// <summary>
        /// Starts an inverter firmware update by writing value 0 to register Global.writeupdatefile
        /// at Modbus address 1. It then raises the updating flags, which pause poller 1 and the
        /// Modbus work of poller 2.
        /// </summary>
        public async void Start_CA_Upgrade()
        {

            // The guard stops a repeat write only after the flags below are set. A second call
            // made within the 500 ms delay still finds updating false and writes again.
            if (Global.updating == false)
            {
                conn.WriteRegisterAndCheck(1, Global.writeupdatefile, 0);
                // This is async void, so the caller in poller 2 goes on at once. The flags
                // therefore change about half a second after the register write, on a later part
                // of the UI flow.
                await Task.Delay(500);
                // While updating is true, poller 1 returns at the top of every tick, and poller 2
                // skips the page refresh, country, serial and upgrade checks.
                Global.updating = true;
                Global.updateastask = 0;
                Global.Inv_Is_Updating = true;
            }

        }

       
        /// <summary>
        /// Used only by Start_CA_Upgrade. The pollers read and write through their own connect and
        /// buf instances.
        /// </summary>
        Modbus conn = new Modbus();
        /// <summary>
        /// Hides the optional menu items, sets up the labels, the alert table and the toolbar, and
        /// then may create the two pollers. Every counter and flag that the pollers' closures
        /// capture is a local of this call, so it keeps its value from tick to tick.
        /// </summary>
        public MainPage()
        {
            // Poller 2 advances this counter and poller 1 only reads it, so the model-name refresh
            // in poller 1 follows poller 2's timing.
            int timercount = 0;
            this.InitializeComponent();

            Xamarin.Forms.MessagingCenter.Subscribe<Object, string>(this, "firebase", (sender,msg)=> {

                // The alert is put onto the UI thread whatever thread sends the "firebase"
                // message, and it is not awaited.
                Device.BeginInvokeOnMainThread(() => {
                    DisplayAlert(
                        "Notification",
                        msg,
                        "ok");
                });
            });
            DateTime dt = DateTime.Now;
            // The date string is fixed when the page is built. Poller 2 compares it with the
            // current date and clears the installer serial list when they differ. Because this
            // value is never updated, once the day has changed the clearing happens on every
            // serial pass.
            string todoay = dt.ToLocalTime().ToString("yyyy/MM/dd");
            main_loading.BindingContext = this;
            // The loading spinner follows the page's own IsBusy flag.
            main_loading.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");

            Web1.IsVisible = false;
            Web2.IsVisible = false;
            //---------------------------
            Declaration1.IsVisible = false;
            Declaration2.IsVisible = false;
            //---------------------------
            Plant.IsVisible = false;
            Plant2.IsVisible = false;
            //----------------------------
            Inverter.IsVisible = false;
            Inverter2.IsVisible = false;
            //----------------------------

            energy_left.IsVisible = false;
            energy.IsVisible = false;
            energy_right.IsVisible = false;
            Ener2.IsVisible = false;

            Modbus connect = new Modbus();
            closeitem();
            // The Refresh label also stores the connection state: both pollers skip their Modbus
            // work while it reads "OFFLINE". Poller 1's catch sets that text, and a successful
            // probe sets it back.
            Global.Refresh.Text = "REFRESH";
            // Any authority value outside the four roles is shown as USER.
            switch (Global.authority)
            {
                case (int)Role.user:
                    Global.Auth.Text = "USER";
                    break;
                case (int)Role.service:
                    Global.Auth.Text = "SERVICE";
                    break;
                case (int)Role.engineer:
                    Global.Auth.Text = "ENGINEER";
                    break;
                case (int)Role.demo:
                    Global.Auth.Text = "DEMO";
                    break;
                default:
                    Global.Auth.Text = "USER";
                    break;
            }
            // The handlers are attached to shared Global toolbar objects each time this
            // constructor runs.
            Global.Auth.Clicked += Auth_Clicked;
            Global.Refresh.Clicked += Refresh_Clicked;
            this.IsPresentedChanged += PresentChange;

            switch (Global.LanguageSet)
            {
                case (int)Language_Display.EN:
                    Global.Language.Text = "EN";
                    break;
                case (int)Language_Display.CH:
                    Global.Language.Text = "CH";
                    break;
                case (int)Language_Display.DE:
                    Global.Language.Text = "DE";
                    break;
                case (int)Language_Display.FR:
                    Global.Language.Text = "FR";
                    break;
                case (int)Language_Display.JP:
                    Global.Language.Text = "JP";
                    break;
                default:
                    Global.Language.Text = "EN";
                    break;
            }

            // Only the exact codes EN, CH, DE, FR and JP are recognized. For any other stored
            // value, Global.LanguageSet, service_count and currentlanguage stay as they were.
            string set_laguage = Settings.DisplayLanguage;
            if (string.Compare(set_laguage, "EN") == 0)
            {
                if (Global.updating)
                {
                    // While an update or a scan is running, the language is not switched; the page
                    // only shows the matching notice. Index 6 here is the same entry as
                    // Endis.updating.
                    DisplayAlert("", lang.Lang_Display[6], lang.Lang_Display[(int)Endis.ok]);
                    
                }
                else if(Global.scanning)
                {
                    DisplayAlert("", lang.Lang_Display[(int)Endis.scanning], lang.Lang_Display[(int)Endis.ok]);
                    
                }
                else
                {
                    Global.LanguageSet = (int)Language_Display.EN;
                    // Switching the language resets the service_count that poller 2 checks before
                    // it opens the service page.
                    Global.service_count = 0;
                    // Recording the applied language here means poller 2 sees no change on its
                    // first tick and does not call LanguageChange again.
                    currentlanguage = Global.LanguageSet;
                    LanguageChange();
                }
            }
            else if (string.Compare(set_laguage, "CH") == 0)
            {
                if (Global.updating)
                {
                    DisplayAlert("", lang.Lang_Display[6], lang.Lang_Display[(int)Endis.ok]);
                    
                }
                else if (Global.scanning) {

                    DisplayAlert("", lang.Lang_Display[(int)Endis.scanning], lang.Lang_Display[(int)Endis.ok]);
                }
                else
                {
                    Global.LanguageSet = (int)Language_Display.CH;
                    Global.service_count = 0;
                    currentlanguage = Global.LanguageSet;
                    LanguageChange();
                }
            }
            else if (string.Compare(set_laguage, "DE") == 0)
            {
                if (Global.updating)
                {
                    DisplayAlert("", lang.Lang_Display[6], lang.Lang_Display[(int)Endis.ok]);
                    
                }
                else if (Global.scanning)
                {

                    DisplayAlert("", lang.Lang_Display[(int)Endis.scanning], lang.Lang_Display[(int)Endis.ok]);
                }
                else
                {
                    Global.LanguageSet = (int)Language_Display.DE;
                    Global.service_count = 0;
                    currentlanguage = Global.LanguageSet;
                    LanguageChange();
                }

            }
            else if (string.Compare(set_laguage, "FR") == 0)
            {
                if (Global.updating)
                {
                    DisplayAlert("", lang.Lang_Display[6], lang.Lang_Display[(int)Endis.ok]);
                   
                }
                else if (Global.scanning)
                {

                    DisplayAlert("", lang.Lang_Display[(int)Endis.scanning], lang.Lang_Display[(int)Endis.ok]);
                }
                else
                {
                    Global.LanguageSet = (int)Language_Display.FR;
                    Global.service_count = 0;
                    currentlanguage = Global.LanguageSet;
                    LanguageChange();
                }
            }
            else if (string.Compare(set_laguage, "JP") == 0)
            {
                if (Global.updating)
                {
                    DisplayAlert("", lang.Lang_Display[6], lang.Lang_Display[(int)Endis.ok]);
                }
                else if (Global.scanning)
                {

                    DisplayAlert("", lang.Lang_Display[(int)Endis.scanning], lang.Lang_Display[(int)Endis.ok]);
                }
                else
                {
                    Global.LanguageSet = (int)Language_Display.JP;
                    Global.service_count = 0;
                    currentlanguage = Global.LanguageSet;
                    LanguageChange();
                }

            }
            // Fills Lang_Display, which Cloud_Ask and the service-switch failure alert use. There
            // is no default case, so any other LanguageSet value leaves Lang_Display as it was.
            switch (Global.LanguageSet)
            {
                case (int)Language_Display.EN:

                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    break;
                case (int)Language_Display.CH:

                    FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);
                    break;
                case (int)Language_Display.DE:

                    FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display);
                    break;
                case (int)Language_Display.FR:
                    FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display);
                    break;
                case (int)Language_Display.JP:

                    FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display);
                    break;
            }

            Global.Toolbar_ToCloud.Icon = "switch_cloud.png";
            Global.Toolbar_ToCloud.Order = ToolbarItemOrder.Primary;
            ToolbarItems.Add(Global.Toolbar_ToCloud);
            Global.Toolbar_ToCloud.Clicked += ToCloud_Clicked;
            // The icon file name also stores state: poller 1 sets "off_line.png" after repeated
            // failures and compares against it to detect a recovery.
            Global.toolBarItem.Icon = "on_line.png";
            Global.toolBarItem.Order = ToolbarItemOrder.Primary;
            ToolbarItems.Add(Global.toolBarItem);
            Global.toolBarItem.Clicked += Refresh_Clicked;
            // When set, this flag stops poller 1 from reading the cloud register again after its
            // first positive reading.
            bool fisrt_cloud_disconnect = false;
            int timercount2 = 0;
            int disconnect_count = 0;
            // The timer is created only while Build_pooling_1 is set, and the flag is cleared
            // first so that the same flag cannot start a second timer.
            if (Build_pooling_1)
            {
                Build_pooling_1 = false;
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                // During a router scan or a firmware update, the tick does nothing and leaves
                // every counter unchanged.
                if (Global.Inv_Is_Scanning_Router || Global.updating)
                {
                    return true;
                }
                // Busy flag: a tick that starts while the previous one is still running returns at
                // once. Both exits of the try below clear the flag again.
                if (Is_polling_1)
                {
                    return true;
                }
                else
                {
         
                    Is_polling_1 = true;
                }
                // The counter runs 1 to 3599 and then 0, so the test timercount2 % 10 == 1 fires
                // at 1, 11, 21 and so on. The cycle of 3600 is a multiple of 10, so the rhythm
                // does not break at the wrap.
                timercount2++;
                if (timercount2 >= 3600)
                {
                    timercount2 = 0;
                }
                
                try
                {
                  
                        // While on the cloud, the tick only clears the busy flag.
                        if (Global.On_Cloud == 0)
                        {

                            if (timercount2 % 10 == 1)
                        {
                            // This is the link probe. Function 3 reads one holding register at
                            // 0x031D, which is 797, the same register as REG.getcomdaily. If the
                            // read succeeds, the lines below mark the link online; if it throws,
                            // the catch counts a failure.
                            connect.RecieveAndCheck(1, 0x03, 0x031D, 1);
                            Global.Refresh.Text = "REFRESH";
                            // Recovery from the offline icon: the icon is switched back, and the
                            // current page is redrawn unless the user is on the install page.
                            if ((string)Global.toolBarItem.Icon == "off_line.png")
                            {
                                Global.toolBarItem.Icon = "on_line.png";
                                if (Global.nowpage != (int)Mypage.install)
                                {
                                    RefreshPage();
                                }
                            }
                            // Only a successful probe clears the failure count, so the offline
                            // icon needs consecutive failures.
                            disconnect_count = 0;
                            }
                            //-------------------------
                            if (Global.Refresh.Text != "OFFLINE" && Global.scanning == false && Global.updating == false)
                            {

                                // Runs one tick after the probe. fisrt_cloud_disconnect is set
                                // even when Cloud_Ask returns early on its counter, so this poller
                                // asks about the cloud at most once.
                                if (timercount2 % 10 == 2 && fisrt_cloud_disconnect == false)
                                {
                                    // A value of 1 in the first register at REG.getrtc is what
                                    // triggers the reconnect question.
                                    connect.RecieveAndCheck(1, 3, (int)REG.getrtc, 1);
                                    if (connect.bytetovalue(connect.recievedata, 1) == 1)
                                    {
                                        Cloud_Ask();
                                        fisrt_cloud_disconnect = true;
                                    }
                                }
                            }
                            //-------------
                            if (timercount % 5 == 0 || timercount == 1)
                            {


                                // This runs when poller 2's counter is a multiple of 5 or equals
                                // 1. Poller 1 does not advance that counter, so while poller 2 is
                                // stalled on such a value, the name is read again on every tick.
                                string oleinvmodel = Global.Inv_Model_Name;
                                try
                                {
                                    Global.Inv_Model_Name = Get_Model_Name();
                                }
                                catch
                                {
                                    // If Get_Model_Name fails, the previous name is kept. The
                                    // inner catch also keeps a failed name read from marking the
                                    // link offline.
                                    Global.Inv_Model_Name = oleinvmodel;
                                }
                            }
                        }
                        Is_polling_1 = false;
                        return true;
                }
                catch (Exception d)
                {
                        // Any failed read marks the link offline at once, but the icon changes
                        // only on the third failure. For example, probes failing at ticks 1, 11
                        // and 21 bring the count to 1, 2 and then 3, which sets "off_line.png" and
                        // resets the count to 0.
                        Global.Refresh.Text = "OFFLINE";
                        disconnect_count ++;
                        if(disconnect_count > 2)
                        {
                            disconnect_count = 0;
                            Global.toolBarItem.Icon = "off_line.png";
                        }
                        Is_polling_1 = false;
                        return true;

                }


            });
                }

            // The second timer is created once per Build_polling_2 flag, the same way as the
            // first.
            if (Build_polling_2)
            {
                Build_polling_2 = false;
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                // Only a router scan pauses this poller. During a firmware update it still handles
                // language changes, buttonbusy and the service jump, but it skips its Modbus work.
                if (Global.Inv_Is_Scanning_Router)
                {
                    return true;
                }
                if (Is_polling_2)
                {
                    return true;
                }
                else
                {
                    Is_polling_2 = true;
                }


                // The range is 0 to 3599. Since 3600 is a multiple of 5, 10, 60 and 300, every
                // schedule below keeps its spacing across the wrap.
                timercount++;
                    if (timercount >= 3600)
                    {
                        timercount = 0;
                    }

                    // This runs outside the try and before the cloud check, so a language change
                    // chosen elsewhere is applied within a second, even when on the cloud.
                    if (currentlanguage != Global.LanguageSet)
                    {
                        LanguageChange();
                        currentlanguage = Global.LanguageSet;
                    }                 
              
                    try
                    {
                        if (Global.buttonbusy >0)
                    {
                            // Counts down once per second until it reaches 0, so a value of n
                            // holds the button lock for about n seconds.
                            Global.buttonbusy--;
                    }
                    if (Global.On_Cloud == 0)
                    {
                        // This is tested on every tick. The block does not change service_count
                        // itself, so it repeats for as long as the value stays at 4.
                        if (Global.service_count == 4)
                        {
                            try
                            {
                                Global.JumpToService_flag = false;
                                if (Global.updating)
                                {
                                    DisplayAlert(lang.Lang_Display[(int)Endis.note], lang.Lang_Display[(int)Endis.updating],lang.Lang_Display[(int)Endis.ok]);

                                }
                                else if (Global.scanning)
                                {
                                    DisplayAlert(lang.Lang_Display[(int)Endis.note], lang.Lang_Display[(int)Endis.scanning], lang.Lang_Display[(int)Endis.ok]);

                                }
                                else if(Global.countrystate == 0)
                                {
                                    // The service page cannot open while the inverter reports
                                    // country code 0.
                                    DisplayAlert("Blocked", "Need To Set Country First", "OK");
                                }
                                else
                                {

                                    ChangeDetail(new ServicePage());
                                }
                            }
                            catch (Exception e)
                            {
                                // Only an exception thrown while building or showing the service
                                // page reaches this catch; the other alerts above are not awaited.
                                DisplayAlert("Exception", Lang_Display[(int)Endis.switchservicefail], "OK");

                            }
                        }

                        //--------- send other mag---------
                        if (Global.Refresh.Text != "OFFLINE" && Global.scanning == false && Global.updating == false)
                        {
                            // Refresh rates in ticks: home and energy every 5 (at remainder 4),
                            // energy chart every 300 (at 299), monitor every 10 (at 4), history
                            // every 60 (at 59), and service and partial export every 10 (at 0).
                            // DRM refreshes every 5 (at 0). Any other page gets no message.
                            switch (Global.nowpage)
                            {
                                case (int)Mypage.home:
                                    if (timercount % 5 == 4)
                                    {
                                        
                                            MessagingCenter.Send<MainPage, string>(this, "HomeRefresh", "1");
                                    }
                                    break;
                                case (int)Mypage.energy:
                                    if (timercount % 5 == 4)
                                    {
                                        
                                        MessagingCenter.Send<MainPage, string>(this, "EnergyRefresh", "1");
                                    }
                                    if (timercount % (5*60) == (5 * 60) -1)
                                    {
                                        MessagingCenter.Send<MainPage, string>(this, "EnergyDraw", "1");
                                    }
                                    break;
                                case (int)Mypage.monitor:
                                    if (timercount % 10 == 4)
                                    {
                                        MessagingCenter.Send<MainPage, string>(this, "MonitorRefresh", "1");
                                    }
                                    break;
                                case (int)Mypage.history:
                                    if (timercount % 60 == 59)
                                    {
                                        MessagingCenter.Send<MainPage, string>(this, "HistoryRefresh", "1");
                                    }
                                    break;
                                case (int)Mypage.service:
                                    if (timercount % 10 == 0)
                                    {
                                        MessagingCenter.Send<MainPage, string>(this, "DeviceRefresh", "1");
                                    }
                                    break;
                                case (int)Mypage.drm:
                                    if (timercount % 5 == 0)
                                    {
                                        MessagingCenter.Send<MainPage, string>(this, "DRM_Refresh", "1");
                                    }
                                    break;
                                case (int)Mypage.partialexport:
                                    if (timercount % 10 == 0)
                                    {
                                        MessagingCenter.Send<MainPage, string>(this, "PartialExport_Refresh", "1");
                                    }
                                    break;
                                default:
                                    break;
                            }
                            //-----設置國家代碼 -------

                        if (Global.Refresh.Text != "OFFLINE" && Global.Inv_Is_Scanning_Router == false)
                        {

                            // This runs at remainders 2 and 7. On ticks such as 12, it runs before
                            // the serial check below, which also fires when the remainder of 10 is
                            // 2.
                            if(timercount % 5 == 2)
                            {

                                connect.RecieveAndCheck(1, 3, (int)REG.Global_data_version, 1);
                                // Only the low byte of the type register is compared with 16. This
                                // also holds if the response lays out its data bytes from index 3
                                // on, as the model-name loop below does.
                                if (connect.recievedata[4] == (int)Configure.New_H_Series)
                                {
                                    Global.Refresh.Text = "REFRESH";
                                    Global.Is_New_H_Series = true;
                                    // H-series models skip the country-code read and are always
                                    // treated as having a country set.
                                    Global.countrystate = (int)Endis.enable;
                                    Global.Is_Japan_Series = true;
                                }
                                else
                                {
                                    Global.Is_New_H_Series = false;
                                    //READ 設定國碼
                                    connect.RecieveAndCheck(1, 3, (int)REG.getcomdaily, 1);
                                    // A value of 0 here marks the country as not set, and that
                                    // sends the user to InstallPage further down.
                                    Global.countrystate = connect.bytetovalue(connect.recievedata, 1);
                                    Global.Refresh.Text = "REFRESH";
                                    Global.Is_Japan_Series = false;
                                    // Function 6 writes one register. The default country code and
                                    // the installer ID are written again every 5 seconds while the
                                    // link is up.
                                    connect.RecieveAndCheck(1, 6, (int)REG.countrycode, (ushort)Configure.Installer_Default_Country_Code);
                                    connect.RecieveAndCheck(1, 6, (int)REG.jumpinstaller, (ushort)Global.Installer_ID);
                                }
                                // The model name is cleared and rebuilt from 8 registers. Indexes
                                // 3 through 18 (8 * 2 + 2) give 16 bytes, each turned into one
                                // character.
                                Global.model = "";
                                connect.RecieveAndCheck(1,3,(int)REG.Inv_Model_Name_REG, 8);
                                for (int i = 3; i <= (8 * 2) + 2; i++)
                                {
                                    Global.model = Global.model + ASCII.Chr(connect.recievedata[i]).ToString();
                                }
                            }
                            // The serial number is checked every 10 ticks, at remainder 2.
                            if (timercount % 10 == 2)
                            {
                                try
                                {
                                    DateTime now_dt = DateTime.Now;
                                    var onload =now_dt.ToLocalTime().ToString("yyyy/MM/dd");

                                    //new
                                    if (Global.first_Read_SN == false)
                                    {
                                        string temp = "";
                                        // Function 4 reads 8 input registers starting at
                                        // REG.Filesystem_version; the characters are taken from
                                        // indexes 3 to 18, the same way as the model name.
                                        connect.RecieveAndCheck(1, 4, (int)REG.Filesystem_version, 8);
                                        for (int i = 3; i <= (8 * 2) + 2; i++)
                                        {

                                            temp = temp + ASCII.Chr(connect.recievedata[i]).ToString();

                                        }

                                        Global.Local_SN = temp;
                                        Debug_Display("Global.Local_SN", Global.Local_SN.ToString(), "ok");
                                       
                                        temp = "";
                                        Global.first_Read_SN = true;
                                        // The 51-slot array is only a placeholder; if the setting
                                        // is not empty, the Split result replaces it.
                                        string[] sn_array = new string[51];

                                        // An empty saved list means every serial counts as new and
                                        // may be added.
                                        if (string.IsNullOrEmpty(Settings.InstallerSN_Array) == false)
                                        {
                                            sn_array = Settings.InstallerSN_Array.Split(',')
                                            .Select(n => n).ToArray();

                                            // The loop sets check_repeat_sn to 0 for each entry
                                            // that does not match and stops at the first match
                                            // with 1, so it ends at 1 only when the serial is
                                            // already in the list.
                                            for (int i = 0; i < sn_array.Length; i++)
                                            {
                                                Debug_Display("inv_sn_array-" + i.ToString(), sn_array[i], "ok");
                                                if (Global.Local_SN.CompareTo(sn_array[i]) == 0)
                                                {
                                                    check_repeat_sn = 1;
                                                    Debug_Display("check_repeat_sn", "check_repeat_sn=1", "ok");
                                                    break;
                                                }
                                                else
                                                {
                                                    check_repeat_sn = 0;
                                                }
                                            }
                                            if (check_repeat_sn == 0)
                                            {
                                                Global.InstallerNewSN_CanAddSET = 1;
                                            }
                                            else
                                            {
                                                Global.InstallerNewSN_CanAddSET = 0;
                                            }
                                        }
                                        else
                                        {
                                            check_repeat_sn = 0;
                                            Global.InstallerNewSN_CanAddSET = 1;
                                        }
                                        // When the serial is new, this branch counts it and clears
                                        // Installer_SET, so the append below does not run on this
                                        // pass.
                                        if (Global.Iaminstaller == 1)
                                        {
                                            if (Global.Installer_SET == 1)
                                            {
                                                if (check_repeat_sn == 0)
                                                {
                                                    Settings.InstallerSNcount++;
                                                    Debug_Display("Settings.InstallerSNcount", Settings.InstallerSNcount.ToString(), "ok");

                                                    check_repeat_sn = 0;
                                                    Global.Installer_SET = 0;
                                                }
                                            }                        
                                        }
                                    }
                                    else
                                    {

                                        // After the first read, the serial is read again on every
                                        // pass so that a swapped inverter is detected.
                                        string SN = "";
                                        //change the SN
                                        connect.RecieveAndCheck(1, 4, (int)REG.Filesystem_version, 8);
                                        for (int i = 3; i <= (8 * 2) + 2; i++)
                                        {

                                            SN = SN + ASCII.Chr(connect.recievedata[i]).ToString();

                                        }

                                        //Store the SN
                                        if (Global.Local_SN.CompareTo(SN) != 0)
                                        {
                                            Debug_Display("SN", "Global.Local_SN.CompareTo(SN) != 0", "ok");
                                            // The new serial is stored before the list is checked.
                                            // If the lookup below throws, the catch only logs it,
                                            // and the new serial stays in place.
                                            Global.Local_SN = SN;

                                            string[] sn_array = new string[50];
                                            // Unlike the first-read branch, there is no empty test
                                            // here. An empty setting splits into one empty entry,
                                            // which a 16-character serial never matches.
                                            sn_array = Settings.InstallerSN_Array.Split(',')
                                            .Select(n => n).ToArray();

                                            for (int i = 0; i < sn_array.Length; i++)
                                            {
                                                if (Global.Local_SN.CompareTo(sn_array[i]) == 0)
                                                {
                                                    check_repeat_sn = 1;
                                                    Debug_Display("check_repeat_sn", "check_repeat_sn=1", "ok");
                                                    break;
                                                }
                                                else
                                                {
                                                    check_repeat_sn = 0;
                                                }
                                            }
                                            if (check_repeat_sn == 0)
                                            {
                                                Global.InstallerNewSN_CanAddSET = 1;
                                            }
                                            else
                                            {
                                                Global.InstallerNewSN_CanAddSET = 0;
                                            }                        
                                            Global.fisrt_read_country = false; //The SN has been changed, need to reset country code

                                            Debug_Display("Settings.InstallerSN_Array", Settings.InstallerSN_Array.ToString(), "ok");
                                        }
                                        SN = "";
                                    }

                                    // Installer_SET is consumed here: the count goes up, the
                                    // serial is added, and the flag is cleared so the same serial
                                    // is added only once per request.
                                    if (Global.Iaminstaller == 1)
                                    {
                                        if (Global.Installer_SET == 1)
                                        {

                                            Settings.InstallerSNcount++;
                                            // The list is saved as "SN1,SN2,". The trailing comma
                                            // adds an empty entry when the list is split, and that
                                            // entry never matches a serial.
                                            Settings.InstallerSN_Array = Settings.InstallerSN_Array + Global.Local_SN + ",";

                                            Debug_Display("Settings.InstallerSNcount", Settings.InstallerSNcount.ToString(), "ok");
                                            check_repeat_sn = 0;
                                            Global.Installer_SET = 0;
                                        }
                                    }
                                    //---------New Day Clear Installer SN---------
                                    if(todoay.CompareTo(onload) != 0)
                                    {
                                        // The date strings use the yyyy/MM/dd format, so any day
                                        // other than the construction day clears both the count
                                        // and the list.
                                        Settings.InstallerSNcount = 0;
                                        Settings.InstallerSN_Array = "";
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Failures in the serial check are only logged. They do not
                                    // reach the outer catch, so they do not change countrystate.
                                    Debug_Display("Exception -installer SN", e.ToString(), "ok");
                                }

                            }

                                // Redirect to setup: while the country code is 0, every tick opens
                                // InstallPage unless the service or install page is current or the
                                // page was entered through service. It stops once the install page
                                // marks itself as current.
                                if (Global.countrystate == (int)Endis.disable && Global.nowpage != (int)Mypage.service && Global.nowpage != (int)Mypage.install && Global.Main_Entry != (int)Main_Page_Entry.Service)
                            {
                                if (Global.Iaminstaller == 1)
                                {
                                    ChangeDetail(new InstallPage());
                                }
                                else
                                {
                                    ChangeDetail(new InstallPage());
                                }
                                }
                                    else if (Global.nowpage != (int)Mypage.install && timercount % 10 == 0  && Global.countrystate != (int)Endis.disable)
                                    {



                                        //condition on the selection of special setting
                                        int machine_type = 0;
                                        // The upgrade check runs every 10 ticks, only outside the
                                        // install page and only with a country set.
                                        int arm_feature = 0;
                                        int dsp_dc = 0;
                                        // This check uses a separate Modbus instance, so its
                                        // readings do not replace connect.recievedata.
                                        Modbus buf = new Modbus();
                                        //Machine type
                                        buf.RecieveAndCheck(1, 3, (int)REG.Global_data_version, 1);
                                        // Here the whole register value is compared, unlike the
                                        // low-byte H-series test above, because types such as 1284
                                        // do not fit in one byte.
                                        machine_type = buf.bytetovalue(buf.recievedata, 1);
                                        //ARM feature
                                        buf.RecieveAndCheck(1, 4, (int)REG.modbustop_com, 1);
                                        arm_feature = buf.bytetovalue(buf.recievedata, 1); 
                                        //DSP feature
                                        buf.RecieveAndCheck(1, 3, (int)REG.getcomdaily, 1);
                                        dsp_dc = buf.bytetovalue(buf.recievedata, 1);

                                        // An upgrade starts when the version read through function
                                        // 4 from REG.modbustop_com is below the threshold. For
                                        // example, a 1284 model that reports 537 is upgraded,
                                        // while one that reports 538 is not.
                                        if (machine_type == (int)Configure.New_G_SP_ML_TL_1P) //1284G
                                        {
                                            if (arm_feature < (int)Configure.Update_Flag_G_SP_ML_TL_1P) // version number lesser than 538
                                            {
                                                //> 181108 for Demo F/W만 B機種에 대하여 Auto Update 되지 않도록 하기 위한 조건
                                                if (dsp_dc != 33 && dsp_dc != 34)
                                                {
                                                    // This model is skipped when the country-code value
                                                    // read into dsp_dc is 33 or 34.
                                                    Start_CA_Upgrade();
                                                }
                                            }
                                        }
                                        else if (machine_type == (int)Configure.New_G_SP_ML_TL_3P) //1294G
                                        {
                                            connect.RecieveAndCheck(1, 3, (int)REG.modbustop_com, 1);
                                            // Type 1294 upgrades below version 516.
                                            if (arm_feature < (int)Configure.Update_Flag_G_SP_ML_TL_3P) // version number lesser than 516
                                            {
                                                Start_CA_Upgrade(); 
                                            }
                                        }
                                        else if (machine_type == (int)Configure.New_G_SP_ML_TL_3P_1) //1290G
                                        {
                                            connect.RecieveAndCheck(1, 3, (int)REG.modbustop_com, 1);
                                            // Type 1290 upgrades below version 286.
                                            if (arm_feature < (int)Configure.Update_Flag_G_SP_ML_TL_3P_1) // version number lesser than 286
                                            {
                                                Start_CA_Upgrade();
                                            }
                                        }
                                    }
                                }
                        }
                            }
                        Is_polling_2 = false;
                        return true;
                   
                    }
                    catch
                    {
                        // Any failed read in the try sets countrystate to Display_All (1000).
                        // Because that is not 0, the InstallPage redirect stays off until a later
                        // successful read stores a real code.
                        if (Global.firstopen == false)
                        {
                            Global.countrystate = (int)Configure.Display_All;
                            Is_polling_2 = false;
                            return true;
                        }
                        else
                        {
                            Global.countrystate = (int)Configure.Display_All;
                            Is_polling_2 = false;
                            return true;
                        }
                      
                    }
            });
            }
        }

        /// <summary>
        /// Asks whether to rejoin the cloud and, on Yes, writes 1 to register 0x636D at
        /// Global.Modbusaddress. A No answer writes nothing.
        /// </summary>
        public async void Cloud_Ask()
        {
            if (Global.On_Cloud == 1)
            {
                // After a call made while on the cloud, the next 10 calls return without asking.
                Global.cloud_counter = 10;
                return;
            }
            // Each suppressed call uses up one step of the counter. Poller 1 calls this at most
            // once, so a counter above 0 means that poller never shows the question.
            if (Global.cloud_counter > 0)
            {
                Global.cloud_counter--;
                return;
            }
            Modbus connect = new Modbus();
            // async void: the caller goes on without waiting for the answer, and the dialog uses
            // the strings copied into Lang_Display by the constructor.
            var answer = await DisplayAlert(Lang_Display[(int)Endis.attr], Lang_Display[(int)Endis.appreconnect], Lang_Display[(int)Endis.yes], Lang_Display[(int)Endis.no]);


            if (answer == true)
            {
                connect.WriteRegisterAndCheck(Global.Modbusaddress, 0x636D, 1);//送出
            }


        }

        // The names below are used by the pieces of MainPage and declared in none of them.
        string[] Lang_Display;
        /// <summary>
        /// The language last applied. Poller 2 calls LanguageChange when Global.LanguageSet differs
        /// from it.
        /// </summary>
        int currentlanguage;
        /// <summary>
        /// 1 when the current serial is already in the saved installer list, 0 otherwise. The
        /// serial check sets it again on each pass.
        /// </summary>
        int check_repeat_sn = 0;
        int showitem = 0;
        /// <summary>1 until test_internet has run once.</summary>
        int first = 1;
        bool installer_goLogin = false;

        /// <summary>
        /// Writes "title: message" to the debug output and shows no dialog.
        /// </summary>
        void Debug_Display(string title, string message, string button)
        {
            System.Diagnostics.Debug.WriteLine(title + ": " + message);
        }

        /// <summary>Global.authority levels.</summary>
        enum Role { user = 0, service = 1, engineer = 2, demo = 3 }

        /// <summary>Global.LanguageSet values.</summary>
        enum Language_Display { EN = 0, CH = 1, DE = 2, FR = 3, JP = 4 }

        /// <summary>
        /// Indexes into the alert tables: ok, scanning, note and updating into lang.Lang_Display;
        /// attr, appreconnect, switchservicefail, yes and no into this page's Lang_Display.
        /// disable and enable are the values of Global.countrystate for a country not set and set.
        /// </summary>
        enum Endis { ok = 2, scanning = 5, updating = 6, note = 12, appreconnect = 4, attr = 6, switchservicefail = 8, yes = 9, no = 10, disable = 0, enable = 1 }

        /// <summary>Inverter registers the two pollers use.</summary>
        enum REG
        {
            getrtc = 784,               // clock, high word
            getcomdaily = 797,          // country code, 0 = not set
            countrycode = 60516,        // installer's default country code
            jumpinstaller = 60517,      // installer ID
            /// <summary>
            /// Poller 2 compares the low byte of this register with the H-series type and, in the
            /// upgrade check, compares the full value with the G types.
            /// </summary>
            Global_data_version = 25338,// model type
            /// <summary>
            /// The upgrade check reads this register through function 4 as an input register.
            /// </summary>
            modbustop_com = 40963,      // communication firmware version
            Inv_Model_Name_REG = 44032, // model name, 8 registers of ASCII
            /// <summary>
            /// This register is always read through function 4 as 8 input registers, giving 16
            /// characters.
            /// </summary>
            Filesystem_version = 1136,  // serial number, 8 registers of ASCII
        }

        /// <summary>Model types, firmware versions and country states the pollers compare with.</summary>
        enum Configure
        {
            /// <summary>
            /// This is compared only with the low byte of the type register.
            /// </summary>
            New_H_Series = 16,              // Japanese single-phase model
            /// <summary>
            /// These three types are compared with the full register value in the upgrade check.
            /// </summary>
            New_G_SP_ML_TL_1P = 1284,
            New_G_SP_ML_TL_3P = 1294,
            New_G_SP_ML_TL_3P_1 = 1290,
            /// <summary>
            /// The communication firmware version at or above which each matching type is not
            /// upgraded.
            /// </summary>
            Update_Flag_G_SP_ML_TL_1P = 538,
            Update_Flag_G_SP_ML_TL_3P = 516,
            Update_Flag_G_SP_ML_TL_3P_1 = 286,
            /// <summary>
            /// Written to REG.countrycode every 5 seconds for models that are not H-series.
            /// </summary>
            Installer_Default_Country_Code = 0,
            /// <summary>
            /// Also the value the catch in poller 2 sets. Being nonzero, it is never treated as a
            /// missing country.
            /// </summary>
            Display_All = 1000,             // Global.countrystate's first value
        }

        /// <summary>Global.Main_Entry values; no entry of the app sets Service.</summary>
        enum Main_Page_Entry { Service = 10 }
    }

    /// <summary>Global.nowpage values, as each page sets them; MainPage sends each its refresh.</summary>
    enum Mypage { home = 0, energy = 1, monitor = 2, history = 3, service = 4, install = 10, drm = 16, partialexport = 17 }

}
