using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using XLabs.Ioc;
using XLabs.Forms.Services;
using Android.Net.Wifi;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;
using ModernHttpClient;
using System.Net.Http;
using System.Net.Http.Headers;
using XLabs.Forms.Functional;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;
using XLabs.Platform.Services.Geolocation;
using XLabs.Platform.Services.Media;
using Xamarin.Forms;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Acr.UserDialogs;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WiFi_Control_Center : PopupPage
    {
        /// <summary>
        /// Picks the string tables by Global.LanguageSet: 0 English, 1 Chinese, 2 German, 3 French,
        /// 4 Japanese, any other value English. Lang_Output is read by index, so every language
        /// table must keep the same order and at least 27 entries.
        /// </summary>
        public void Change_Language()
        {
            switch(Global.LanguageSet)
            {
                case 0:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    FunctionTable.CopyString(Lang_EN_Statust, ref Lang_Status);
                    FunctionTable.CopyString(Lant_Plant_EN, ref Lant_Plant);
                    break;
                case 1:
                    FunctionTable.CopyString(Lang_CH, ref Lang_Output);
                    FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);
                    FunctionTable.CopyString(Lang_CH_Statust, ref Lang_Status);
                    FunctionTable.CopyString(Lant_Plant_CH, ref Lant_Plant);
                    break;
                case 2:
                    FunctionTable.CopyString(Lang_DE, ref Lang_Output);
                    FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display);
                    FunctionTable.CopyString(Lang_DE_Statust, ref Lang_Status);
                    FunctionTable.CopyString(Lant_Plant_DE, ref Lant_Plant);
                    break;
                case 3:
                    FunctionTable.CopyString(Lang_FR, ref Lang_Output);
                    FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display);
                    FunctionTable.CopyString(Lang_FR_Statust, ref Lang_Status);
                    FunctionTable.CopyString(Lant_Plant_FR, ref Lant_Plant);
                    break;
                case 4:
                    FunctionTable.CopyString(Lang_JP, ref Lang_Output);
                    FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display);
                    FunctionTable.CopyString(Lang_JP_Statust, ref Lang_Status);
                    FunctionTable.CopyString(Lant_Plant_JP, ref Lant_Plant);
                    break;
                default:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    FunctionTable.CopyString(Lang_EN_Statust, ref Lang_Status);
                    FunctionTable.CopyString(Lant_Plant_EN, ref Lant_Plant);
                    break;
            }

            Label_Plant.Text = Lang_Output[3];
            Label_Title.Text = Lang_Output[12];
            Label_DataCollector_Title.Text = Lang_Output[0];
            Label_Inverter_Title.Text = Lang_Output[1];
            Label_Router_Title.Text = Lang_Output[2];
            Button_Next.Text = Lang_Output[10];
            Button_Cancel.Text = Lang_Output[11];
            Label_AutoProcess_Wifi.Text = Lang_Output[15];
            Label_AutoProcess_Wifi_Info.Text = Lang_Output[16];
            Label_AutoProcess_RS485.Text = Lang_Output[17];
            Label_AutoProcess_RS485_Info.Text = Lang_Output[18];
            Notice_4G.Text = Lang_Output[20];
            Notice_Router_Using.Text = Lang_Output[24];
            // Items are appended, so each call of this method adds four more plant entries; entry
            // 0 is the "Select a Plant Type" prompt, which SelectedIndex = 0 selects.
            Picker_Plant_Type.Items.Add(Lant_Plant[0]);
            Picker_Plant_Type.Items.Add(Lant_Plant[1]);
            Picker_Plant_Type.Items.Add(Lant_Plant[2]);
            Picker_Plant_Type.Items.Add(Lant_Plant[3]);
            // Breadcrumbs in Settings.Log_Item_9; the second one records the picker index after
            // selection.
            Settings.Log_Item_9 = Settings.Log_Item_9 + "3-";
            Picker_Plant_Type.SelectedIndex = 0;
            Settings.Log_Item_9 = Settings.Log_Item_9 + "4[Picker=" + Picker_Plant_Type.SelectedIndex.ToString() + "]-";
            MobileNetwork_Notification.Text = Lang_Output[22];
            Label_Ethernet.Text = Lang_Output[25];
            Label_MobileNetwork.Text = Lang_Output[19];
            Label_WiFiRouter.Text = Lang_Output[26];
        }


        /// <summary>
        /// The index is the contract: Change_Language reads 0–3, 10–12, 15–20, 22 and 24–26, the
        /// same positions in every language.
        /// </summary>
        public string[] Lang_EN = { "Data Collector", "Inverter", "Router/Others", "Plant Type:", "Select this to monitor a Data Collector", "Select this to monitor an Inverter", "Select this to go to cloud page", "Select Data Collector Wi-Fi to be commissioned", "Select inverters you want to setup", "Select the Wi-Fi router you would like to connect your Data Collector/Inverter to", "Next", "Cancel", "Please select target device's SSID", "Accept the following system service request so that the Wi-Fi scan can be performed."
        ,"To enable Wi-Fi scanning, please turn on the GPS on next pages.","Wi-Fi","Maximum 9 inverters can be connected to a data collector","RS485","Check this if Data Collector is connecting inverter via RS485","4G/3G(mobile data)","*Due to the policy of Android & iOS system permission, if you do not use '4G', then please turn off the mobile data before you press the 'Next' button.\n","Important note \nYour DC1 will now connect to the HelioNet Cloud.\nTo enable this process, you must temporarily enable mobile data exchange with the HelioNet Cloud via the Internet (via a 3G/4G mobile phone network or via a WLAN network).\nTo connect to a WLAN network, you need the name of the WLAN network and the corresponding password. The signal strength of the Wi-Fi connection must be sufficient (usually above -75 dBm).\nNote: Turn off the 'Mobile Data' feature, and then connect to the wireless network.",
        "Mobile network can be used as an alternative internet connection. Only select mobile network if no Wi-Fi signals with internet are currently available. You will have to manually turn data ON/OFF as notified.","If your router Wi-Fi did not show up in the “Router” section above or is shown under a different section (Data Collector, Inverter) this may be because its SSID is similar to HelioNet devices. Please select your router Wi-Fi below if you did not select it above.","Important note \n The signal strength of the Wi-Fi must be stronger than -75dbm","Ethernet","WiFi Router","Select the way you would like the data collector connects to Internet","Select the way you would like APP connects to Internet"};
        public string[] Lang_CH = { "DC1", "逆變器", "路由器/其它", "案場類別:", "選擇此項目以監控1台DC1", "選擇此項目以監控1台逆變器", "選擇此項目以移動至雲端頁面", "選擇DC1以建置案場", "選擇逆變器以建置案場", "選擇讓DC1/逆變器使用的路由器", "下一步", "取消", "請選擇目標裝置的SSID", "請允許系統的權限要求, APP才能執行WiFi的掃描功能."
        ,"請開啟GPS功能, APP才能執行WiFi的掃描功能.","Wi-Fi","一台DC1最多能和9台Wi-Fi逆變器連結","RS485","若DC1有要連結RS485的逆變器, 請勾選此項目","4G/3G(行動網路)","*由於Android/iOS的系統安全性限制, 若並非使用行動網路, 請將行動網路關閉.\n","重要訊息 \n您的DC1將會連結至HelioNet雲端.\n於此過程中, 您的行動裝置將會暫時性連結到網際網路(透過您的3G/4G行動裝置網路或是無線區域網路), 並和雲端進行資訊的交換.\n欲連接上無線區域網路，您需要網路名稱及相對應的密碼，且其訊號強度必須是足夠的(建議訊號強於-75dBm).\n注意:請先關閉行動網路的功能，再連上無線區域網路.",
        "除了一般路由器，也可以選擇行動網路作為APP和HelioNet雲之間的網際網路來源","若路由器SSID名稱相似於DC1或逆變器的SSID，可能會誤歸類為其他裝置。若您欲使用之，請在下方勾選作為路由器的連線對象","Important note \n The signal strength of the Wi-Fi must be stronger than -75dbm","Ethernet","WiFi Router","Select the way you would like the data collector connects to Internet","Select the way you would like APP connects to Internet"};
        public string[] Lang_DE = { "Datenkollektor", "Wechselrichter", "Router/Andere", "Anlagentyp:", "Select this to monitor a Data Collector", "Select this to monitor an Inverter", "Select this to go to cloud page", "Select Data Collector Wi-Fi to be commissioned", "Select inverters you want to setup", "Select the Wi-Fi router you would like to connect your Data Collector/Inverter to", "Weiter", "Cancel", "Bitte wählen Sie die SSID des Zielgerätes aus", "Akzeptieren Sie die folgende Systemdienstanfrage, damit der Wi-Fi-Scan durchgeführt werden kann."
        ,"Um Wi-Fi-Scannen zu aktivieren, schalten Sie bitte auf den nächsten Seiten das GPS ein.","Wi-Fi","Maximal 9 Wechselrichter können an einen Datensammler angeschlossen werden","RS485","Prüfen Sie dies, wenn der Datensammler den Wechselrichter über RS485 verbindet.","4G/3G(mobile Daten)","*Gemäß den Richtlinien der Android & iOS-Systemberechtigung, wenn Sie nicht '4G' verwenden, dann schalten Sie bitte die mobilen Daten aus, bevor Sie den 'Weiter'-Knopf drücken.\n","Wichtiger Hinweis \nIhr DC1 wird sich jetzt mit der HelioNet Cloud verbinden.\nUm diesen Vorgang zu ermöglichen, müssen Sie temporär einen mobilen Datenaustausch mit der HelioNet Cloud über das Internet ermöglichen (über ein 3G/4G-Mobilfunknetz oder über ein WLAN-Netzwerk).\nFür die Verbindung mit einem WLAN-Netzwerk benötigen Sie den Namen des WLAN-Netzwerks und das zugehörige Passwort. Die Signalstärke der Wi-Fi-Verbindung muss ausreichend sein (normalerweise über -75 dBm).\nHinweis: Schalten Sie die Funktion 'Mobile Daten' aus und verbinden Sie sich anschließend mit dem WLAN-Netzwerk.",
        "Mobile network can be used as an alternative internet connection. Only select mobile network if no Wi-Fi signals with internet are currently available. You will have to manually turn data ON/OFF as notified.","If your router Wi-Fi did not show up in the “Router” section above or is shown under a different section (Data Collector, Inverter) this may be because its SSID is similar to HelioNet devices. Please select your router Wi-Fi below if you did not select it above.","Important note \n The signal strength of the Wi-Fi must be stronger than -75dbm",
        "Ethernet","WiFi Router","Select the way you would like the data collector connects to Internet","Select the way you would like APP connects to Internet"};
        public string[] Lang_FR = { "Collecteur de données", "Onduleur", "Routeur/Autre", "Type de système photovoltaïque:", "Select this to monitor a Data Collector", "Select this to monitor an Inverter", "Select this to go to cloud page", "Select Data Collector Wi-Fi to be commissioned", "Select inverters you want to setup", "Select the Wi-Fi router you would like to connect your Data Collector/Inverter to", "Suivant", "Cancel", "Veuillez sélectionner le SSID de l'appareil cible", "Acceptez la demande de permission pour permettre l'exécution du scan de l'environnement Wi-Fi."
        ,"Pour l'exploration de l'environnement Wi-Fi, veuillez activer la fonction GPS dans les pages suivantes.","Wi-Fi","9 onduleurs au maximum peuvent être connectés à un collecteur de données","RS485","Cochez cette case si le collecteur de données est connecté à un onduleur via RS485","4G/3G(données mobiles)","*En raison de la politique de confidentialité des systèmes Android et iOS, si vous n'utilisez pas la '4G', veuillez désactiver la fonction des  données mobiles du téléphone portable, avant d'appuyer sur le bouton 'Suivant'.\n","Information importante \nVotre DC1 va maintenant se connecter à HelioNet Cloud.\nPour permettre cette opération, vous devez rendre possible l'échange de données avec internet, et HelioNet Cloud (via l'usage des données mobiles au travers du réseau 3G/4G ou une connexion locale de type WLAN).\nPour vous connecter à un réseau WLAN, vous avez besoin du nom du réseau WLAN et du mot de passe correspondant. La puissance du signal de la connexion Wi-Fi doit être suffisante (généralement supérieure à -75 dBm).\nNote : Désactivez la fonction 'Données mobiles', puis connectez-vous au réseau sans fil.",
        "Mobile network can be used as an alternative internet connection. Only select mobile network if no Wi-Fi signals with internet are currently available. You will have to manually turn data ON/OFF as notified.","If your router Wi-Fi did not show up in the “Router” section above or is shown under a different section (Data Collector, Inverter) this may be because its SSID is similar to HelioNet devices. Please select your router Wi-Fi below if you did not select it above.","Important note \n The signal strength of the Wi-Fi must be stronger than -75dbm",
        "Ethernet","WiFi Router","Select the way you would like the data collector connects to Internet","Select the way you would like APP connects to Internet"};
        public string[] Lang_JP = { "データコレクタ", "パワコン", "ルーター/その他", "Plant Type:", "Select this to monitor a Data Collector", "Select this to monitor an Inverter", "Select this to go to cloud page", "Select Data Collector Wi-Fi to be commissioned", "Select inverters you want to setup", "Select the Wi-Fi router you would like to connect your Data Collector/Inverter to", "Next", "Cancel", "Please select target device's SSID", "Accept the following system service request so that the Wi-Fi scan can be performed."
        ,"To enable Wi-Fi scanning, please turn on the GPS on next pages.","Wi-Fi","Maximum 9 inverters can be connected to a data collector","RS485","Check this if Data Collector is connecting inverter via RS485","4G/3G(mobile data)","*Due to the policy of Android & iOS system permission, if you do not use '4G', then please turn off the mobile data before you press the 'Next' button.\n",
        "Important note \nYour DC1 will now connect to the HelioNet Cloud.\nTo enable this process, you must temporarily enable mobile data exchange with the HelioNet Cloud via the Internet (via a 3G/4G mobile phone network or via a WLAN network).\nTo connect to a WLAN network, you need the name of the WLAN network and the corresponding password. The signal strength of the Wi-Fi connection must be sufficient (usually above -75 dBm).\nNote: Turn off the 'Mobile Data' feature, and then connect to the wireless network.",
        "Mobile network can be used as an alternative internet connection. Only select mobile network if no Wi-Fi signals with internet are currently available. You will have to manually turn data ON/OFF as notified.","If your router Wi-Fi did not show up in the “Router” section above or is shown under a different section (Data Collector, Inverter) this may be because its SSID is similar to HelioNet devices. Please select your router Wi-Fi below if you did not select it above.","Important note \n The signal strength of the Wi-Fi must be stronger than -75dbm",
        "Ethernet","WiFi Router","Select the way you would like the data collector connects to Internet","Select the way you would like APP connects to Internet"};

        /// <summary>
        /// Copied into Lang_Display by Change_Language; entries are picked by index, so all five
        /// tables keep the same order.
        /// </summary>
        public string[] Lang_EN_DisplayAlert = { "Check complete!", "Please select one data collector!", "Please select one inverter!", "Please select one router!", "Please select a plant type!","Please select one device!",
"Due to some conflict between subsystems in iOS, HelioNet APP cannot connect to the target device. Please reboot your device to continue. We will fix this issue once Apple has resolved it.",
"Please select the Wi-Fi Inverter SSID below","Please do not select the Wi-Fi Inverter SSID below","Please select a connection type. (If you want to use both, check both.)","Due to the official security policy of Android systems, please check whether your target SSID is in your mobile phone system record or not. If it exist, please delete it. \nTarget SSID:"
,"Selected SSID cannot be duplicated!","The maximum number of inverters is 9. Please remove other inverter SN which is not used and try again."
,"When Sub-1G is selected, RS485 and WiFi is not allowed","When Sub-1G is selected, please select no meter in plant type","Please select one internet access route"};
        public string[] Lang_CH_DisplayAlert = { "確認完成", "請選擇一台DC1!", "請選擇一台逆變器!", "請選擇一台路由器!", "請選擇案場類別!","請選擇一台裝置!",
"由於一些iOS子系統的安全性問題衝突, 請重啟您的手機, 若Apple官方解決了此問題, 我們會立即更新我們的程序","請選擇您要連結的Wi-Fi逆變器","請不要選擇Wi-Fi逆變器","請選擇您的逆變器和DC1間的連結介面(若Wi-Fi和RS485皆有, 則皆勾選)",
"由於Android官方系統的資料安全性需求, 請在手機系統的WiFi頁面移除以下SSID的記錄:","選擇的SSID不能重複!","最多能夠選擇九台逆變器. 請先移除不使用的SN後再試一次."
,"當選擇了Sub-1G, 則不能再選擇RS485或Wi-Fi","當選擇了Sub-1G, 請在案場類別選擇全量賣電","請選擇一個網路連線"};
        public string[] Lang_DE_DisplayAlert = { "Überprüfung abgeschlossen!", "Bitte wählen Sie einen Datenkollektor!", "Bitte wählen Sie einen Wechselrichter!", "Bitte wählen Sie einen Router aus!", "Bitte wählen Sie einen Anlagentyp!","Please select one device!",
"Aufgrund einiger Konflikte zwischen Subsystemen in iOS kann sich HelioNet APP nicht mit dem Zielgerät verbinden. Bitte starten Sie Ihr Gerät neu um fortzufahren. Wir werden dieses Problem beheben, sobald Apple sein Problem gelöst hat.",
"Bitte wählen Sie unten die SSID des Wi-Fi-Inverters aus.","Bitte wählen Sie unten nicht die SSID des Wi-Fi-Inverters aus.","Bitte wählen Sie einen Verbindungstyp aus. (Wenn Sie beide verwenden möchten, markieren Sie beide).","Aufgrund der offiziellen Sicherheitspolitik von Android-Systemen ist es notwendig, dass Sie auf die W-Fi-Einstellungsseite des Systems gehen, um den Verbindungseintrag der folgenden SSID zu löschen, um fortzufahren:"
,"Die ausgewählte SSID kann nicht dupliziert werden!","The maximum number of inverters is 9. Please remove other inverter SN which is not used and try again."
,"When Sub-1G is selected, RS485 and WiFi is not allowed","When Sub-1G is selected, please select no meter in plant type","Please select one internet access route"};
        public string[] Lang_FR_DisplayAlert = { "Chèque complet!", "Veuillez choisir un collecteur de données!", "Veuillez sélectionner un onduleur!", "Veuillez sélectionner un routeur!", "Veuillez sélectionner un type de système PV!","Please select one device!",
"En raison de certains conflits entre les sous-systèmes dans iOS, l'APP HelioNet ne peut pas se connecter à l'appareil cible. Veuillez redémarrer votre appareil pour continuer. Nous corrigerons ce problème une fois qu'Apple l'aura résolu.",
"Veuillez sélectionner le SSID de l'onduleur Wi-Fi dans la liste ci-dessous.","Veuillez exclure le SSID de l'onduleur Wi-Fi qui suit.","Veuillez sélectionner le type de connexion. (si vous nécessitez les deux, cochez les deux).","En raison de la politique de sécurité officielle des systèmes Android, il est nécessaire pour continuer, que vous vous rendiez sur la page de configuration du système Wi-Fi afin d'ignorer les paramètres de connexions du SSID qui suit:"
,"Le SSID sélectionné ne peut pas être dupliqué !","The maximum number of inverters is 9. Please remove other inverter SN which is not used and try again."
,"When Sub-1G is selected, RS485 and WiFi is not allowed","When Sub-1G is selected, please select no meter in plant type","Please select one internet access route"};
        public string[] Lang_JP_DisplayAlert = { "Check complete!", "Please select one data collector!", "Please select one inverter!", "Please select one router!", "Please select a plant type!","Please select one device!"
,"Due to some conflict between subsystems in iOS, HelioNet APP cannot connect to the target device. Please reboot your device to continue. We will fix this issue once Apple has resolved it.",
"Please select the Wi-Fi Inverter SSID below","Please do not select the Wi-Fi Inverter SSID below","Please select a connection type. (If you want to use both, check both.)","Due to the official security policy of Android systems, it is necessary for you to go to system W-Fi setting page to delete the connection record of the following SSID to continue:"
,"Selected SSID cannot be duplicated!","The maximum number of inverters is 9. Please remove other inverter SN which is not used and try again."
,"When Sub-1G is selected, RS485 and WiFi is not allowed","When Sub-1G is selected, please select no meter in plant type","Please select one internet access route"};

        /// <summary>
        /// Copied into Lang_Status; entry 5 is the no-SSID message.
        /// </summary>
        public string[] Lang_EN_Statust = { "Scanning SSID", "Checking connection of data collector", "Checking connection of inverter", "Checking connection of router", "Checking connection of :","No SSID Found,\nCheck that Wi-Fi is switched on and try again."};
        public string[] Lang_CH_Statust = { "正在掃描SSID", "確認DC1的連線中", "確認逆變器的連線中", "確認路由器的連線中", "確認連線中 :","未找到SSID,\n請確認開啟Wi-Fi, 並再試一次."};
        public string[] Lang_DE_Statust = { "Scanne der SSID", "Prüfe Verbindung des Datenkollektors", "Prüfe Verbindung des Wechselrichters", "Prüfe Verbindung des Routers", "Prüfe Verbindung zu :","Keine SSID gefunden,\nPrüfen Sie, ob WLAN (Wi-Fi) eingeschaltet ist, und versuchen Sie es erneut."};
        public string[] Lang_FR_Statust = { "Scanner le SSID", "Vérification de la connexion du collecteur de données", "Vérification de la connexion de l'onduleur", "Vérification de la connexion du routeur", "Vérification de la connexion de :","Aucun SSID trouvé,\nAssurez vous que le Wi-Fi est bien activé et réessayez."};
        public string[] Lang_JP_Statust = { "Scanning SSID", "Checking connection of data collector", "Checking connection of inverter", "Checking connection of router", "Checking connection of :","No SSID Found,\nCheck that Wi-Fi is switched on and try again."};

        /// <summary>
        /// Order follows the Picker_Plant_Type indices; entry 0 is a prompt, not a plant type.
        /// </summary>
        public string[] Lant_Plant_EN = { "Select a Plant Type", "Feed-in without Power Meter", "Feed-in with Power Meter", "Battery Storage with Power Meter"};
        public string[] Lant_Plant_CH = { "選擇一個案場類別", "全量賣電", "餘量賣電", "儲能"};
        public string[] Lant_Plant_DE = { "Wählen Sie einen Anlagentyp.", "Einspeisung ohne Leistungsmesser", "Einspesung mit Leistungsmesser", "Batteriespeicher mit Leistungsmesser"};
        public string[] Lant_Plant_FR = { "Sélectionnez un type de centrale.", "Injection sans sonde de puissance", "Injection avec sonde de puissance", "Stockage à batteries avec sonde de puissance" };
        public string[] Lant_Plant_JP = { "Select a Plant Type", "Feed-in without Power Meter", "Feed-in with Power Meter", "Battery Storage with Power Meter" };

        /// <summary>
        /// Entries are used by position: Check_Inv_Connection reads entries 4 and 5, so reordering
        /// changes that check.
        /// </summary>
        private string[] Check_Special_Router = { "EMEA", "Mobile", "Office", "hotspot", "'", "point" };
        private RS485_Info RS485_Info_no_result = new RS485_Info();

        /// <summary>
        /// InitializeComponent must run before Change_Language, which writes to the controls it
        /// creates. WiFi is needed later by Check_Inv_Connection.
        /// </summary>
        public WiFi_Control_Center()
        {
            InitializeComponent();
            Change_Language();
            if(Scan_Target == 3 || Scan_Target == 7 || Scan_Target == 6)
                Stack_Plant_Type.IsVisible = true;
            WiFi = (WifiManager)global::Android.App.Application.Context.GetSystemService(global::Android.Content.Context.WifiService);
        }

        /// <summary>
        /// A new SSID scan runs each time the popup appears.
        /// </summary>
        async protected override void OnAppearing()
        {
            base.OnAppearing();
            await Refresh_SSID();
        }

        /// <summary>
        /// Cancel_Scan is raised and 100 ms pass before the new scan starts.
        /// </summary>
        private async void Image_Refresh_Clicked(object sender, System.EventArgs e)
        {
            Cancel_Scan = true;
            await Task.Delay(100);
            await Refresh_SSID();
        }

        private async void Button_Next_Clicked(object sender, System.EventArgs e)
        {
            int RS485_Selected = Settings.Get_WiFi_Control_RS485_Selected;
            if(Scan_Target != WiFi_Scan_Target.Camera)
            {
                // On Android 6 with RS485 Master or B and location off, the secure location
                // setting is written with "+gps"; Android 6 returns Wi-Fi scan results only while
                // location is on. StartsWith("6") matches releases such as "6.0" and "6.0.1". The
                // camera target skips this.
                if ((RS485_Selected == (int)RS485_Type.Master || RS485_Selected == (int)RS485_Type.B) && (Android.OS.Build.VERSION.Release.StartsWith("6") && await XLabs.Forms.Services.ServiceContainer.Resolve<ILocationServiceWrap>().IsGeolocationLocationEnabled() == false))
                {
                    XLabs.Platform.Services.IDeviceService mDevice = XLabs.Ioc.Resolver.Resolve<XLabs.Platform.Services.IDeviceService>();
                    Android.Provider.Settings.Secure.PutString(mDevice.ApplicationContext.ContentResolver, Android.Provider.Settings.Secure.LocationProvidersAllowed, "+gps");
                }
            }

            switch (Scan_Target)
            {
                // On failure the notice is built first, this popup is closed, cached device data
                // and the socket link are cleared, and only then is the notice pushed.
                case WiFi_Scan_Target.DC1:
                    {
                        Domotics_4_5_Wifi_Scan wifi = new Domotics_4_5_Wifi_Scan();
                        Domotics_4_5_Wifi_Scan.SSID_Text = Test_DC1_SSID;
                        Domotics_4_5_Wifi_Scan.PW_Text = Test_DC1_PW;
                        bool result = await Connect_To_DC1();
                        if (!result)
                        {
                            Notice_Internet_Communication notice_nffe = new Notice_Internet_Communication(Connection.DC1, 1);
                            notice_nffe.Init();
                            await Navigation.PopPopupAsync();
                            Device_received.ClearData_Data_Collector();
                            Device_received.Clean_System_Information();
                            Device_received.Clean_Check_Info();
                            Device_received.Clean_Feed_In_Priority();
                            FunctionTable.Clear_Main_Device_Information();
                            Device_received.Clean_Net_Status_Information();
                            Client.webSocket.Event_Disconnect();
                            await PopupNavigation.PushAsync(notice_nffe);
                        }
                    }
                    break;
                case WiFi_Scan_Target.Router:
                    if (await Connect_To_Router() == true)
                    {
                        await Navigation.PopPopupAsync();
                    }
                    else
                    {
                        // On failure the timer stops and the SSID list is rescanned before the
                        // popup closes and the network notice is shown.
                        Preparing_Wifi_Timer.Stop();
                        await Refresh_SSID();
                        await Navigation.PopPopupAsync();
                        Notice_Internet_Communication notice_nffe = new Notice_Internet_Communication(Connection.Network, 2);
                        notice_nffe.Init();
                        await PopupNavigation.PushAsync(notice_nffe);
                    }
                    break;
                case WiFi_Scan_Target.Inv_Const:
                    // Device data below is cleared whatever Connect_To_Inv returns.
                    Domotics_4_5_Wifi_Scan.SSID_Text = Delta_Prefix + Selected_Text;
                    await Connect_To_Inv();
                    Device_received.Clean_System_Information();
                    Device_received.Clean_Check_Info();
                    Device_received.Clean_Feed_In_Priority();
                    FunctionTable.Clear_Main_Device_Information();
                    Device_received.Clean_Net_Status_Information();
                    Device_received.Clean_Net_Status_Information();
                    await Navigation.PopPopupAsync();
                    break;
                case WiFi_Scan_Target.Camera:
                    Domotics_4_5_Wifi_Scan.SSID_Text = Set_Camera_SSID;
                    await Connect_To_Camera();
                    await Navigation.PopPopupAsync();
                    break;
                case WiFi_Scan_Target.GPRS:
                    // DisposeCurrent drops the cached connectivity instance, so Current below
                    // yields a new one.
                    CrossConnectivity.DisposeCurrent();
                    CrossConnectivity.Current.ShowMobileDataSettings();
                    await Navigation.PopPopupAsync();
                    break;
            } 
        }

        /// <summary>
        /// Commissions the DC1: optional meter setup when RS485 is in the plant type, then version
        /// check and reboot. Each failure exit closes the web client and returns false.
        /// </summary>
        async public Task<bool> Connect_To_DC1()
        {
            //切換網路之前需要知道目前WiFi的狀態, 若目前WiFi是連線狀態, 則需要考慮在連線過程中人為切換網路
            bool Need_Connect_WiFi = false;
            bool Need_Connect_DC1 = false;
            // Need_Connect_WiFi is true only when Wi-Fi is among the link types and a remote host
            // answers; only then does this method join the stored network itself, and at the end
            // hand over to Connection.Network instead of the default reconnect.
            if (CrossConnectivity.Current.ConnectionTypes.Contains(ConnectionType.WiFi))
            {
                if (CrossConnectivity.Current.IsConnected && await CrossConnectivity.Current.IsRemoteReachable("connectivity-check.example"))
                    Need_Connect_WiFi = true;
            }

            //若案場類別有包含RS485, 則導向儀表並關閉電量, 其它的皆下行命令
            if (RS485_Content_Flag)
            {
                // RS485 path: Device_to_connect is Meter for the first connect and is set back to
                // DC1 before the version check.
                Device_to_connect = Connection.Meter;
                // Each completed stage adds one to Switch_Checking_Status.
                Switch_Checking_Status = Switch_Checking_Status + 1;
                // Port 502 is the standard Modbus TCP port.
                Modbus_Tcp_Client.ModBus.Start_Connect("192.168.0.2", "502", (int)Command_Source.Network);
                //如果一開始沒有切換到子網路, 則結束工作
                if (!Event_Res.WaitOne(5000))
                {
                    Client.webSocket.Event_Close_Web_Client();
                    Device_to_connect = Connection.DC1;
                    return false;
                }
                // Event_Lose_Tcp is reset once the Modbus link is up, and each failure exit below
                // in this branch sets it again; a new exit here must set it too to keep the pair
                // balanced.
                Modbus_Tcp_Client.ModBus.Event_Lose_Tcp.Reset();

                Switch_Checking_Status = Switch_Checking_Status + 1;
                SourceClient = new HttpClient(new NativeMessageHandler(false, new TlsClientCertificateHandler(InternetTool.ClientCertificate), Global._cachedConnectionSetup));

                if (Need_Connect_WiFi)
                {
                    bool DC1_or_WiFi = await Try_Connect_To_DC1_Once();
                    if (!DC1_or_WiFi)
                    {
                        Client.webSocket.Event_Close_Web_Client();
                        Modbus_Tcp_Client.ModBus.Event_Lose_Tcp.Set();
                        Device_to_connect = Connection.DC1;
                        return false;
                    }

                    Need_Connect_DC1 = true;
                }

                //Because there will be a hardware reboot after some WiFi stting, so the BLE would have a chance to be disconnected.
                Device_to_connect = Connection.DC1;
                Client.webSocket.Event_RFID_Title_Message("Scanning DC1");

                bool result = await Modbus_Tcp_Client.ModBus.Send_ModBus_async_Check_Version();
                if (result == false)
                {
                    Client.webSocket.Event_Close_Web_Client();
                    Modbus_Tcp_Client.ModBus.Event_Lose_Tcp.Set();
                    return false;
                }

                Switch_Checking_Status = Switch_Checking_Status + 1;
                // Meter_Type is indexed by Plant_Type, so Plant_Type must lie inside its range
                // before this call.
                if (await Modbus_Tcp_Client.ModBus.Send_ModBus_async_Setting_Meter_Status(Meter_Type[Plant_Type], false) == false)
                {
                    Client.webSocket.Event_Close_Web_Client();
                    Modbus_Tcp_Client.ModBus.Event_Lose_Tcp.Set();
                    Device_to_connect = Connection.DC1;
                    return false;
                }

                // 300 ms separates the last setting from the reboot command, in both branches.
                await Task.Delay(300);
                Switch_Checking_Status = Switch_Checking_Status + 1;
                if (await Modbus_Tcp_Client.ModBus.Send_ModBus_async_Rebooting() == false)
                {
                    Client.webSocket.Event_Close_Web_Client();
                    Modbus_Tcp_Client.ModBus.Event_Lose_Tcp.Set();
                    Device_to_connect = Connection.DC1;
                    return false;
                }
                //Because there will be a hardware reboot after some WiFi stting, so the BLE would have a chance to be disconnected.
                Device_to_connect = Connection.DC1;
            }
            else
            {
                // Non-RS485 path: no meter step and no Event_Lose_Tcp handling, only version check
                // and reboot.
                if (Need_Connect_WiFi)
                {
                    bool DC1_or_WiFi = await Try_Connect_To_DC1_Once();
                    if (!DC1_or_WiFi)
                    {
                        Client.webSocket.Event_Close_Web_Client();
                        Device_to_connect = Connection.DC1;
                        return false;
                    }

                    Need_Connect_DC1 = true;
                }

                Device_to_connect = Connection.DC1;
                Client.webSocket.Event_RFID_Title_Message("Scanning DC1");

                bool result = await Modbus_Tcp_Client.ModBus.Send_ModBus_async_Check_Version();
                if (result == false)
                {
                    Client.webSocket.Event_Close_Web_Client();
                    return false;
                }

                await Task.Delay(300);
                Switch_Checking_Status = Switch_Checking_Status + 1;
                if (await Modbus_Tcp_Client.ModBus.Send_ModBus_async_Rebooting() == false)
                {
                    Client.webSocket.Event_Close_Web_Client();
                    Device_to_connect = Connection.DC1;
                    return false;
                }
                //Because there will be a hardware reboot after some WiFi stting, so the BLE would have a chance to be disconnected.
                Device_to_connect = Connection.DC1;
            }

            // Success tail: the web client is closed, Event_Save_Config_Netweaver and the DC1
            // result are raised, then 2 s pass before the network is restored.
            Switch_Checking_Status = Switch_Checking_Status + 1;
            Client.webSocket.Event_Close_Web_Client();
            Client.webSocket.Event_Save_Config_Netweaver();
            Client.webSocket.Event_RFID_Third_Result(WiFi_Scan_Target.DC1);

            await Task.Delay(2000);
            Switch_Checking_Status = Switch_Checking_Status + 1;

            //若原本為連線狀態, 在過程中人為斷開網路
            if (Need_Connect_WiFi)
                Device_to_connect = Connection.Network;
            else
                Client.webSocket.Event_Reconnect_Default();

            return true;
        }

        /// <summary>
        /// Joins the stored network and waits for a local TCP link. Returns false with the loading
        /// page hidden when no SSID is configured, the join fails, the probe fails or the user
        /// cancelled.
        /// </summary>
        async public Task<bool> Try_Connect_To_DC1_Once()
        {
            ISettings INISettings = CrossSettings.Current;
            // The DC1 credentials come from the Wifi_Control_Router_* settings. The default text
            // doubles as the not-configured marker, so the comparison below must use exactly the
            // same string.
            Test_DC1_SSID = INISettings.GetValueOrDefault("Wifi_Control_Router_SSID", "Please Configure SSID");
            Test_DC1_PW = INISettings.GetValueOrDefault("Wifi_Control_Router_PW", "Please Configure PW");

            if (Test_DC1_SSID == "Please Configure SSID")
            {
                Client.webSocket.Event_LoadingPage_Hide();
                return false;
            }

            Client.webSocket.Event_RFID_Title_Message("Connecting to DC1");

            Settings.Last_Control_SSID = Test_DC1_SSID;
            Settings.Last_Control_PW = Test_DC1_PW;

            // Switch_Checking_Status is set to 19 for the join and probe stage. The wait before
            // joining depends on the target: 15 s for DC1, none for Router, 30 s for every other
            // target, Inv_Conf and Inv_Const included.
            Switch_Checking_Status = 19;
            switch (Scan_Target)
            {
                case WiFi_Scan_Target.DC1:
                    await Task.Delay(15000);
                    break;
                case WiFi_Scan_Target.Router:
                    break;
                case WiFi_Scan_Target.Inv_Conf:
                case WiFi_Scan_Target.Inv_Const:
                default:
                    await Task.Delay(30000);
                    break;
            }

            Switch_Checking_Status = 19;
            //Connect DC1 failed 
            if ((await new Method().WiFi_Connection(Test_DC1_SSID, Test_DC1_PW)) == false)
            {
                //This is for Cancel connection, Switch_Checking_Status = -1, don't continue from cancel process
                Client.webSocket.Event_LoadingPage_Hide();
                // Switch_Checking_Status below zero means the user cancelled; the failure notice
                // is then skipped, so a cancel returns false silently.
                if (Switch_Checking_Status < 0)
                    return false;
                PopupNavigation.RemovePageAsync(new Notice_Internet_Connection_Cancel());
                Notice_Internet_Communication notice_nffe = new Notice_Internet_Communication(Connection.DC1, 1);
                notice_nffe.Init();
                await PopupNavigation.PushAsync(notice_nffe);
                return false;
            }

            switch (Scan_Target)
            {
                case WiFi_Scan_Target.DC1:
                    // Up to 12 attempts, each after a 1 s pause; the first successful TCP.Init
                    // ends the loop. Only the 12th failure shows the notice, so the worst case is
                    // about 12 s plus the time of 12 Init calls.
                    for (int Again_Index = 1; Again_Index <= 12; Again_Index++)
                    {
                        Client.webSocket.Event_RFID_Title_Message("Connecting DC1 : " + Again_Index.ToString() + '/' + 30.ToString());
                        await Task.Delay(1000);
                        if (await TCP.Init(Client.Local_Client, "", "", "Wifi Control Center", 5) == true)
                            break;
                        else
                        {
                            if (Again_Index == 12)
                            {
                                Client.webSocket.Event_LoadingPage_Hide();
                                if (Switch_Checking_Status < 0)
                                    return false;
                                PopupNavigation.RemovePageAsync(new Notice_Internet_Connection_Cancel());
                                Notice_Internet_Communication notice_nffe = new Notice_Internet_Communication(Connection.DC1, 1);
                                notice_nffe.Init();
                                await PopupNavigation.PushAsync(notice_nffe);
                                return false;
                            }
                        }
                    }
                    break;
                case WiFi_Scan_Target.Router:
                    // The Router target only creates the certificate-backed HTTP client; no TCP
                    // probe is made.
                    client = new HttpClient(new NativeMessageHandler(false, new TlsClientCertificateHandler(InternetTool.ClientCertificate), Global._cachedConnectionSetup));
                    break;
                case WiFi_Scan_Target.Inv_Const:
                    break;
                default:
                    // Same retry rule as the DC1 case: 12 attempts with a 1 s pause each, notice
                    // only after the last failure.
                    for (int Again_Index = 1; Again_Index <= 12; Again_Index++)
                    {
                        Client.webSocket.Event_RFID_Title_Message("Connecting DC1 : " + Again_Index.ToString() + '/' + 30.ToString());
                        await Task.Delay(1000);
                        if (await TCP.Init(Client.Local_Client, "", "", "Wifi Control Center", 0) == true)
                            break;
                        else
                        {
                            if (Again_Index == 12)
                            {
                                Client.webSocket.Event_LoadingPage_Hide();
                                if (Switch_Checking_Status < 0)
                                    return false;
                                PopupNavigation.RemovePageAsync(new Notice_Internet_Connection_Cancel());
                                Notice_Internet_Communication notice_nffe = new Notice_Internet_Communication(Connection.DC1, 1);
                                notice_nffe.Init();
                                await PopupNavigation.PushAsync(notice_nffe);
                                return false;
                            }
                        }
                    }
                    break;
            }
            // Final cancel check after the loading page is hidden; a 2 s pause follows before
            // success is returned.
            Client.webSocket.Event_LoadingPage_Hide();
            if (Switch_Checking_Status < 0)
                return false;
            await Task.Delay(2000);
            return true;
        }

        async public Task<bool> Try_Connect_To_Inv_Once()
        {
            Client.webSocket.Event_RFID_Title_Message("Connecting Inverter");

            // The inverter SSID is Delta_Prefix followed by the selected text; it is stored in
            // Last_Control_* before the join, so it is recorded even when the join fails.
            Settings.Last_Control_SSID = Delta_Prefix + Selected_Text;
            Settings.Last_Control_PW = Inv_Routing_PW;

            // 18 is set while joining the inverter Wi-Fi and 19 while probing it; at each check a
            // negative value is taken as cancel.
            Switch_Checking_Status = 18;
            if ((await new Method().WiFi_Connection(Settings.Last_Control_SSID, Inv_Routing_PW)) == false)
            {
                Client.webSocket.Event_LoadingPage_Hide();
                //This is for Cancel connection, Switch_Checking_Status = -1, don't continue from cancel process
                if (Switch_Checking_Status < 0)
                    return false;
                PopupNavigation.RemovePageAsync(new Notice_Internet_Connection_Cancel());
                Notice_Internet_Communication notice_nffe = new Notice_Internet_Communication(Connection.Inverter, 1);
                notice_nffe.Init();
                await PopupNavigation.PushAsync(notice_nffe);
                return false;
            }

            // After a successful join, 1 s and then 10 s pass before the first Modbus TCP attempt.
            await Task.Delay(1000);

            Switch_Checking_Status = 19;
            await Task.Delay(10000);

            Switch_Checking_Status = 19;
            switch (Scan_Target)
            {
                case WiFi_Scan_Target.DC1:
                    for (int Again_Index = 1; Again_Index <= 30; Again_Index++)
                    {
                        Client.webSocket.Event_RFID_Title_Message("Connecting Inverter : " + Again_Index.ToString() + '/' + 30.ToString());
                        await Task.Delay(1000);
                        if (await TCP.Inv_Init(Client.Inv_Client, "192.168.10.254", "502", (int)Command_Source.Network, "Wifi Control Center") == true)
                            break;
                        else
                        {
                            if (Again_Index == 30)
                            {
                                Client.webSocket.Event_LoadingPage_Hide();
                                if (Switch_Checking_Status < 0)
                                    return false;
                                PopupNavigation.RemovePageAsync(new Notice_Internet_Connection_Cancel());
                                Notice_Internet_Communication notice_nffe = new Notice_Internet_Communication(Connection.DC1, 1);
                                notice_nffe.Init();
                                await PopupNavigation.PushAsync(notice_nffe);
                                return false;
                            }
                        }
                    }
                    break;
                case WiFi_Scan_Target.Inv_Conf:
                case WiFi_Scan_Target.Inv_Const:
                default:
                    // All other targets get only 4 attempts, about 4 s plus connect time.
                    for (int Again_Index = 1; Again_Index <= 4; Again_Index++)
                    {
                        Client.webSocket.Event_RFID_Title_Message("Connecting Inverter : " + Again_Index.ToString() + '/' + 4.ToString());
                        await Task.Delay(1000);
                        if (await TCP.Inv_Init(Client.Inv_Client, "192.168.10.254", "502", (int)Command_Source.Network, "Wifi Control Center") == true)
                            break;
                        else
                        {
                            if (Again_Index == 4)
                            {
                                Client.webSocket.Event_LoadingPage_Hide();
                                if (Switch_Checking_Status < 0)
                                    return false;
                                PopupNavigation.RemovePageAsync(new Notice_Internet_Connection_Cancel());
                                Notice_Internet_Communication notice_nffe = new Notice_Internet_Communication(Connection.DC1, 1);
                                notice_nffe.Init();
                                await PopupNavigation.PushAsync(notice_nffe);
                                return false;
                            }
                        }
                    }
                    break;
            }
            Client.webSocket.Event_LoadingPage_Hide();
            if (Switch_Checking_Status < 0)
                return false;
            await Task.Delay(2000);
            return true;
        }

        /// <summary>
        /// Same shape as Connect_To_DC1 without the meter step: joins the inverter Wi-Fi only when
        /// the phone was on Wi-Fi with internet, then checks version and constant mode, and for DC1
        /// and Inv_Conf sends a reboot. Inv_Const never gets a reboot command.
        /// </summary>
        public async Task<bool> Connect_To_Inv()
        {
            bool Need_Connect_WiFi = false;
            bool Need_Connect_Inv = false;
            if (CrossConnectivity.Current.ConnectionTypes.Contains(ConnectionType.WiFi))
            {
                if (CrossConnectivity.Current.IsConnected && await CrossConnectivity.Current.IsRemoteReachable("connectivity-check.example"))
                    Need_Connect_WiFi = true;
            }

            if (Need_Connect_WiFi)
            {
                bool DC1_or_WiFi = await Try_Connect_To_Inv_Once();
                if (!DC1_or_WiFi)
                {
                    Client.webSocket.Event_Close_Web_Client();
                    Device_to_connect = Connection.Inverter;
                    return false;
                }

                Need_Connect_Inv = true;
            }

            Device_to_connect = Connection.Inverter;
            Client.webSocket.Event_RFID_Title_Message("Scanning Inverter");

            bool result = await Modbus_Tcp_Client.ModBus.Send_ModBus_async_Check_Version();
            if (result == false)
            {
                Client.webSocket.Event_Close_Web_Client();
                return false;
            }

            switch (Scan_Target)
            {
                case WiFi_Scan_Target.Inv_Conf:
                    // Only Inv_Conf reads the power station status; a failed read ends the method.
                    result = await Modbus_Tcp_Client.ModBus.Send_ModBus_async_Get_Inverter_PowerStation_Status();
                    if (result == false)
                    {
                        Client.webSocket.Event_Close_Web_Client();
                        return false;
                    }
                    break;
                default:
                    break;
            }

            // Up to 3 tries of the constant mode check; the third failure returns false, and a
            // success closes the web client and leaves the loop.
            for (int Again_Index = 0; Again_Index < 3; Again_Index++)
            {
                result = await Modbus_Tcp_Client.ModBus.Send_ModBus_async_Check_Const_Mode();
                if (result == true)
                {
                    Client.webSocket.Event_Close_Web_Client();
                    break;
                }
                else
                {
                    if (Again_Index == 2)
                    {
                        Client.webSocket.Event_Close_Web_Client();
                        return false;
                    }
                }
            }

            switch (Scan_Target)
            {
                case WiFi_Scan_Target.DC1:
                case WiFi_Scan_Target.Inv_Conf:
                    await Task.Delay(300);
                    if (await Modbus_Tcp_Client.ModBus.Send_ModBus_async_Rebooting_INV() == false)
                    {
                        Client.webSocket.Event_Close_Web_Client();
                        Device_to_connect = Connection.DC1;
                        return false;
                    }
                    break;
                case WiFi_Scan_Target.Inv_Const:
                    break;
                default:
                    break;
            }

            Client.webSocket.Event_Close_Web_Client();
            Client.webSocket.Event_Save_Config_Netweaver();
            // The result is reported with WiFi_Scan_Target.DC1, as in Connect_To_DC1, whatever
            // Scan_Target is.
            Client.webSocket.Event_RFID_Third_Result(WiFi_Scan_Target.DC1);

            await Task.Delay(2000);

            // Same handover rule as Connect_To_DC1: Connection.Network when the phone began on
            // internet Wi-Fi, otherwise the default reconnect.
            if (Need_Connect_Inv)
                Device_to_connect = Connection.Network;
            else
                Client.webSocket.Event_Reconnect_Default();

            return true;
        }

        /// <summary>
        /// Joins the router stored under Wifi_Control_Router_*. The loop body runs once, since
        /// every path returns or breaks. On success cnt_connected_Router is 1 and the main thread
        /// state true; a failed join gives 0 and false; with no SSID configured only the main
        /// thread state is set to false.
        /// </summary>
        public async Task<bool> Try_Connect_To_Router()
        {
            ISettings INISettings = CrossSettings.Current;
            string SSID = INISettings.GetValueOrDefault("Wifi_Control_Router_SSID", "Please Configure SSID");
            string PW = INISettings.GetValueOrDefault("Wifi_Control_Router_PW", "Please Configure PW");

            while (true)
            {
                if (SSID == "Please Configure SSID")
                {
                    InternetTool.SetMainThreadState(false);
                    return false;
                }

                Global.Output_Debug("WiFi_Control_Center.Connect_To_Router");
                Settings.Last_Control_SSID = SSID;
                Settings.Last_Control_PW = PW;
                if ((await new Method().WiFi_Connection(SSID, PW)) == false)
                {
                    Menu_Operation_Mode_Page.cnt_connected_Router = 0;
                    InternetTool.SetMainThreadState(false);
                    return false;
                }
                break;
            }
            Menu_Operation_Mode_Page.cnt_connected_Router = 1;
            InternetTool.SetMainThreadState(true);

            return true;
        }

        /// <summary>
        /// Prepares internet access for the app and signals Event_Res, which Connect_To_DC1 waits
        /// on for up to 5 s. Every return after the mobile data check sets Event_Res first; any new
        /// exit should do the same, or a waiter runs into its timeout.
        /// </summary>
        public async Task<bool> Connect_To_Router()
        {
            if (IsMobileData_Checked == true)
            {
                if (CrossConnectivity.Current.IsConnected == true && CrossConnectivity.Current.ConnectionTypes.Contains(ConnectionType.Cellular))
                {

                }
                else
                {
                    // This early return leaves Event_Res unset. With mobile data selected, the
                    // flow goes on only while the phone is connected and a cellular link is among
                    // the connection types; on iOS the mobile data settings page is opened for the
                    // user.
                    if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                        CrossConnectivity.Current.ShowMobileDataSettings();
                    return false;
                }
            }

            switch (Scan_Target)
            {
                case WiFi_Scan_Target.DC1:
                    case WiFi_Scan_Target.Router:
                    case WiFi_Scan_Target.Inv_Conf:
                    case WiFi_Scan_Target.Inv_Const:
                    case WiFi_Scan_Target.Camera:
                    // Reachable internet over Wi-Fi means no router join; otherwise the stored
                    // router is joined. Targets not listed, such as GPRS, skip the join and still
                    // get Event_Res set and true.
                    if (CrossConnectivity.Current.IsConnected == true && CrossConnectivity.Current.ConnectionTypes.Contains(ConnectionType.WiFi))
                    {
                        if (await CrossConnectivity.Current.IsReachable("google.com"))
                        {
                            Event_Res.Set();
                            return true;
                        }
                        if (await Try_Connect_To_Router() == false)
                        {
                            Event_Res.Set();
                            return false;
                        }
                    }
                    else
                    {
                        if (await Try_Connect_To_Router() == false)
                        {
                            Event_Res.Set();
                            return false;
                        }
                    }
                    break;
                default:
                    break;
            }

            Event_Res.Set();
            return true;
        }

        /// <summary>
        /// Returns the entered text, null on cancel, and a warning text (Chinese when LanguageSet
        /// is 1) when the input is blank.
        /// </summary>
        public async Task<string> User_Type_PW()
        {
            string Result = "";
            var promptConfig = new PromptConfig
            {
                InputType = InputType.Text,
                Message = "please input the PW:",
                OnAction = async name =>
                {
                    if (name.Ok)
                    {
                        if (string.IsNullOrWhiteSpace(name.Text))
                        {
                            if (Global.LanguageSet == 1)
                                Result = "密碼為空!";
                            else
                                Result = "PW is empty!";
                        }
                        else
                        {
                            Result = name.Text;
                        }
                    }
                    else
                        Result = null;
                }
            };
            await UserDialogs.Instance.PromptAsync(promptConfig);
            return Result;
        }

        /// <summary>
        /// The camera first runs its CE/RE processing. After 15 s, three rounds each send two
        /// Modbus function 03 reads, then Event_Res is awaited for up to 50 s, so the worst case is
        /// about 65 s plus send time.
        /// </summary>
        async Task<bool> Check_DC1_Connection()
        {
            switch(Scan_Target)
            {
                case WiFi_Scan_Target.Camera:
                    await Camera_CE_RE_Processing();
                    break;
                default:
                    break;
            }

            //The whole process has to last 30s, so the notice would show up later before the read task is completed.
            await Task.Delay(15000);
            // Send_Cnt holds the round count of the loop below; change both together.
            Send_Cnt = 3;
            for (int Index = 0; Index < 3; Index++)
            {
                // Address and length must be set before each Send_ModBus_Read_03_Command_TCP call,
                // since the frame is built from the shared modbusTCP fields. Register 2 goes out
                // without await (id 69) and register 2030 is awaited (id 68), so each round waits
                // only for the second read.
                modbusTCP.ModBus_Address = 2;
                modbusTCP.ModBus_Length = 1;
                byte[] data_message_2 = modbusTCP.Send_ModBus_Read_03_Command_TCP();
                Send_ModBus_async(69, "192.168.10.254", "502", data_message_2, (int)Command_Source.Local_Routing, "Check Connection");

                modbusTCP.ModBus_Address = 2030;
                modbusTCP.ModBus_Length = 1;
                byte[] data_message = modbusTCP.Send_ModBus_Read_03_Command_TCP();
                await Send_ModBus_async(68, "192.168.10.254", "502", data_message, (int)Command_Source.Local_Routing, "Check Connection");
            }

            Global.Output_Debug("Wifi_COntrol_Center.cs wait connecttion check result");
            if (await Event_Res.WaitOneAsync(50000) == false)
            {
                Global.Output_Debug("Wifi_COntrol_Center.cs wait connecttion check result failed");
                return false;
            }
            else
            {
                Global.Output_Debug("Wifi_COntrol_Center.cs wait connecttion check result OK");
                return true;
            }
        }

        /// <summary>
        /// Polls ConnectionInfo once a second until a BSSID is reported; the poll has no attempt
        /// limit.
        /// </summary>
        async Task<bool> Check_Inv_Connection()
        {
            var wifiMacAddress = WiFi.ConnectionInfo;

            while (wifiMacAddress.BSSID == null)
            {
                wifiMacAddress = WiFi.ConnectionInfo;
                await Task.Delay(1000);
            }

            {
                // Android reports a known SSID wrapped in double quotes; Trim removes them before
                // matching.
                INV_SSID = wifiMacAddress.SSID.Trim('\"');
                // The network counts as the inverter only if its SSID holds Delta_Prefix and
                // neither the apostrophe nor "point" from Check_Special_Router. Otherwise
                // Router_Check_Failed is set and the inverter credentials are stored as the last
                // control target.
                if (!INV_SSID.Contains(Check_Special_Router[4]) && !INV_SSID.Contains(Check_Special_Router[5]) && INV_SSID.Contains(Delta_Prefix))
                {
                    Router_Check_Failed = false;
                }
                else
                {
                    Router_Check_Failed = true;
                    Settings.Last_Control_SSID = Delta_Prefix + Selected_Text;
                    Settings.Last_Control_PW = Inv_Routing_PW;
                }
            }

            Send_Cnt = 3;
            for (int Index = 0; Index < 3; Index++)
            {
                modbusTCP.ModBus_Address = 2;
                modbusTCP.ModBus_Length = 1;
                byte[] data_message_2 = modbusTCP.Send_ModBus_Read_03_Command_TCP();
                Send_ModBus_async(69, "192.168.10.254", "502", data_message_2, (int)Command_Source.Local_Routing, "Check Connection");

                // The inverter check reads register 2031 where the DC1 check reads 2030.
                modbusTCP.ModBus_Address = 2031;
                modbusTCP.ModBus_Length = 1;
                byte[] data_message = modbusTCP.Send_ModBus_Read_03_Command_TCP();
                await Send_ModBus_async(68, "192.168.10.254", "502", data_message, (int)Command_Source.Local_Routing, "Check Connection");
            }

            if (await Event_Res.WaitOneAsync(50000) == false)
                return false;
            else
                return true;
        }
    }
}
