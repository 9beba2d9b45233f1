/*
 * Sets up a popup page's text and its Android Wi-Fi handle. The constructor builds the XAML
 * controls and then calls Change_Language. That method copies one language's four tables into the
 * shared Lang_Output, Lang_Display, Lang_Status and Lant_Plant arrays, writes Lang_Output entries
 * into labels and buttons, and fills Picker_Plant_Type from Lant_Plant. Along the way it appends
 * progress markers to Settings.Log_Item_9. After that, the constructor may reveal the plant-type
 * stack depending on Scan_Target, and stores the Android WifiManager in WiFi.
 */
using Rg.Plugins.Popup.Pages;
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
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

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
            // Each case loads the same four kinds of table for one language: screen texts, alert
            // texts, status texts and plant names. A new language therefore needs all four tables
            // plus its own case here. For example, LanguageSet 2 copies Lang_DE, so Label_Plant
            // reads "Anlagentyp:" and Button_Next reads "Weiter".
            switch(Global.LanguageSet)
            {
                case 0:
                    // CopyString takes the destination by ref, so it may replace the Lang_Output
                    // array itself rather than only fill it. Either way, the label assignments
                    // below read Lang_Output only after the switch has finished.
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
                // This branch repeats the four copies of case 0. Any change to which English
                // tables are loaded has to be made in both places, or values such as 5 or -1 would
                // show different text from 0.
                default:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    FunctionTable.CopyString(Lang_EN_Statust, ref Lang_Status);
                    FunctionTable.CopyString(Lant_Plant_EN, ref Lant_Plant);
                    break;
            }

            // Each label takes a fixed position, not the next one in order. For example,
            // Label_Title gets entry 12 ("Please select target device's SSID" in English), while
            // Label_Plant gets entry 3 ("Plant Type:").
            Label_Plant.Text = Lang_Output[3];
            Label_Title.Text = Lang_Output[12];
            Label_DataCollector_Title.Text = Lang_Output[0];
            Label_Inverter_Title.Text = Lang_Output[1];
            Label_Router_Title.Text = Lang_Output[2];
            // Of the five tables, only Lang_CH gives entry 11 a non-English text. The German,
            // French and Japanese tables all hold "Cancel" there, so the Cancel button stays
            // English for those languages.
            Button_Next.Text = Lang_Output[10];
            Button_Cancel.Text = Lang_Output[11];
            Label_AutoProcess_Wifi.Text = Lang_Output[15];
            Label_AutoProcess_Wifi_Info.Text = Lang_Output[16];
            Label_AutoProcess_RS485.Text = Lang_Output[17];
            Label_AutoProcess_RS485_Info.Text = Lang_Output[18];
            // Notice_4G gets entry 20, the note about turning off mobile data before pressing
            // Next. Notice_Router_Using gets entry 24, the -75 dBm signal-strength note. Both
            // positions must keep those meanings in every table.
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
            // This runs after the Add calls, so index 0 refers to the prompt entry. No real plant
            // type is chosen until the user picks one.
            Picker_Plant_Type.SelectedIndex = 0;
            // Worked example: if Log_Item_9 held "1-2-" before this method, it holds
            // "1-2-3-4[Picker=0]-" after these two statements. Because both statements append, the
            // string grows on every call.
            Settings.Log_Item_9 = Settings.Log_Item_9 + "4[Picker=" + Picker_Plant_Type.SelectedIndex.ToString() + "]-";
            // MobileNetwork_Notification gets entry 22, the text offering a mobile network as an
            // alternative connection. Label_MobileNetwork (entry 19) and Label_WiFiRouter (entry
            // 26) get the short option captions "4G/3G(mobile data)" and "WiFi Router".
            MobileNetwork_Notification.Text = Lang_Output[22];
            // Entry 25 is "Ethernet" in all five tables, so this label reads the same whatever
            // LanguageSet is.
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
        /// <summary>
        /// Same 29 positions as Lang_EN. Entries 24 to 28 are still English here, so choosing
        /// Chinese leaves Notice_Router_Using, Label_Ethernet and Label_WiFiRouter in English.
        /// </summary>
        public string[] Lang_CH = { "DC1", "逆變器", "路由器/其它", "案場類別:", "選擇此項目以監控1台DC1", "選擇此項目以監控1台逆變器", "選擇此項目以移動至雲端頁面", "選擇DC1以建置案場", "選擇逆變器以建置案場", "選擇讓DC1/逆變器使用的路由器", "下一步", "取消", "請選擇目標裝置的SSID", "請允許系統的權限要求, APP才能執行WiFi的掃描功能."
        ,"請開啟GPS功能, APP才能執行WiFi的掃描功能.","Wi-Fi","一台DC1最多能和9台Wi-Fi逆變器連結","RS485","若DC1有要連結RS485的逆變器, 請勾選此項目","4G/3G(行動網路)","*由於Android/iOS的系統安全性限制, 若並非使用行動網路, 請將行動網路關閉.\n","重要訊息 \n您的DC1將會連結至HelioNet雲端.\n於此過程中, 您的行動裝置將會暫時性連結到網際網路(透過您的3G/4G行動裝置網路或是無線區域網路), 並和雲端進行資訊的交換.\n欲連接上無線區域網路，您需要網路名稱及相對應的密碼，且其訊號強度必須是足夠的(建議訊號強於-75dBm).\n注意:請先關閉行動網路的功能，再連上無線區域網路.",
        "除了一般路由器，也可以選擇行動網路作為APP和HelioNet雲之間的網際網路來源","若路由器SSID名稱相似於DC1或逆變器的SSID，可能會誤歸類為其他裝置。若您欲使用之，請在下方勾選作為路由器的連線對象","Important note \n The signal strength of the Wi-Fi must be stronger than -75dbm","Ethernet","WiFi Router","Select the way you would like the data collector connects to Internet","Select the way you would like APP connects to Internet"};
        /// <summary>
        /// Entries 4 to 9, 11 and 22 to 28 hold English text. With LanguageSet 2 that covers
        /// Button_Cancel, MobileNetwork_Notification and Notice_Router_Using.
        /// </summary>
        public string[] Lang_DE = { "Datenkollektor", "Wechselrichter", "Router/Andere", "Anlagentyp:", "Select this to monitor a Data Collector", "Select this to monitor an Inverter", "Select this to go to cloud page", "Select Data Collector Wi-Fi to be commissioned", "Select inverters you want to setup", "Select the Wi-Fi router you would like to connect your Data Collector/Inverter to", "Weiter", "Cancel", "Bitte wählen Sie die SSID des Zielgerätes aus", "Akzeptieren Sie die folgende Systemdienstanfrage, damit der Wi-Fi-Scan durchgeführt werden kann."
        ,"Um Wi-Fi-Scannen zu aktivieren, schalten Sie bitte auf den nächsten Seiten das GPS ein.","Wi-Fi","Maximal 9 Wechselrichter können an einen Datensammler angeschlossen werden","RS485","Prüfen Sie dies, wenn der Datensammler den Wechselrichter über RS485 verbindet.","4G/3G(mobile Daten)","*Gemäß den Richtlinien der Android & iOS-Systemberechtigung, wenn Sie nicht '4G' verwenden, dann schalten Sie bitte die mobilen Daten aus, bevor Sie den 'Weiter'-Knopf drücken.\n","Wichtiger Hinweis \nIhr DC1 wird sich jetzt mit der HelioNet Cloud verbinden.\nUm diesen Vorgang zu ermöglichen, müssen Sie temporär einen mobilen Datenaustausch mit der HelioNet Cloud über das Internet ermöglichen (über ein 3G/4G-Mobilfunknetz oder über ein WLAN-Netzwerk).\nFür die Verbindung mit einem WLAN-Netzwerk benötigen Sie den Namen des WLAN-Netzwerks und das zugehörige Passwort. Die Signalstärke der Wi-Fi-Verbindung muss ausreichend sein (normalerweise über -75 dBm).\nHinweis: Schalten Sie die Funktion 'Mobile Daten' aus und verbinden Sie sich anschließend mit dem WLAN-Netzwerk.",
        "Mobile network can be used as an alternative internet connection. Only select mobile network if no Wi-Fi signals with internet are currently available. You will have to manually turn data ON/OFF as notified.","If your router Wi-Fi did not show up in the “Router” section above or is shown under a different section (Data Collector, Inverter) this may be because its SSID is similar to HelioNet devices. Please select your router Wi-Fi below if you did not select it above.","Important note \n The signal strength of the Wi-Fi must be stronger than -75dbm",
        "Ethernet","WiFi Router","Select the way you would like the data collector connects to Internet","Select the way you would like APP connects to Internet"};
        /// <summary>
        /// Same layout as Lang_DE. Positions 4 to 9, 11 and 22 to 28 again carry English text, and
        /// the rest is French.
        /// </summary>
        public string[] Lang_FR = { "Collecteur de données", "Onduleur", "Routeur/Autre", "Type de système photovoltaïque:", "Select this to monitor a Data Collector", "Select this to monitor an Inverter", "Select this to go to cloud page", "Select Data Collector Wi-Fi to be commissioned", "Select inverters you want to setup", "Select the Wi-Fi router you would like to connect your Data Collector/Inverter to", "Suivant", "Cancel", "Veuillez sélectionner le SSID de l'appareil cible", "Acceptez la demande de permission pour permettre l'exécution du scan de l'environnement Wi-Fi."
        ,"Pour l'exploration de l'environnement Wi-Fi, veuillez activer la fonction GPS dans les pages suivantes.","Wi-Fi","9 onduleurs au maximum peuvent être connectés à un collecteur de données","RS485","Cochez cette case si le collecteur de données est connecté à un onduleur via RS485","4G/3G(données mobiles)","*En raison de la politique de confidentialité des systèmes Android et iOS, si vous n'utilisez pas la '4G', veuillez désactiver la fonction des  données mobiles du téléphone portable, avant d'appuyer sur le bouton 'Suivant'.\n","Information importante \nVotre DC1 va maintenant se connecter à HelioNet Cloud.\nPour permettre cette opération, vous devez rendre possible l'échange de données avec internet, et HelioNet Cloud (via l'usage des données mobiles au travers du réseau 3G/4G ou une connexion locale de type WLAN).\nPour vous connecter à un réseau WLAN, vous avez besoin du nom du réseau WLAN et du mot de passe correspondant. La puissance du signal de la connexion Wi-Fi doit être suffisante (généralement supérieure à -75 dBm).\nNote : Désactivez la fonction 'Données mobiles', puis connectez-vous au réseau sans fil.",
        "Mobile network can be used as an alternative internet connection. Only select mobile network if no Wi-Fi signals with internet are currently available. You will have to manually turn data ON/OFF as notified.","If your router Wi-Fi did not show up in the “Router” section above or is shown under a different section (Data Collector, Inverter) this may be because its SSID is similar to HelioNet devices. Please select your router Wi-Fi below if you did not select it above.","Important note \n The signal strength of the Wi-Fi must be stronger than -75dbm",
        "Ethernet","WiFi Router","Select the way you would like the data collector connects to Internet","Select the way you would like APP connects to Internet"};
        /// <summary>
        /// Only entries 0 to 2 are Japanese. From entry 3 on, the table repeats the English text,
        /// so LanguageSet 4 changes only Label_DataCollector_Title, Label_Inverter_Title and
        /// Label_Router_Title away from the English screen.
        /// </summary>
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
        /// <summary>
        /// Sixteen entries in the same order as Lang_EN_DisplayAlert. Entry 14 names 全量賣電, which is
        /// entry 1 of Lant_Plant_CH, the same option the English text calls "no meter".
        /// </summary>
        public string[] Lang_CH_DisplayAlert = { "確認完成", "請選擇一台DC1!", "請選擇一台逆變器!", "請選擇一台路由器!", "請選擇案場類別!","請選擇一台裝置!",
"由於一些iOS子系統的安全性問題衝突, 請重啟您的手機, 若Apple官方解決了此問題, 我們會立即更新我們的程序","請選擇您要連結的Wi-Fi逆變器","請不要選擇Wi-Fi逆變器","請選擇您的逆變器和DC1間的連結介面(若Wi-Fi和RS485皆有, 則皆勾選)",
"由於Android官方系統的資料安全性需求, 請在手機系統的WiFi頁面移除以下SSID的記錄:","選擇的SSID不能重複!","最多能夠選擇九台逆變器. 請先移除不使用的SN後再試一次."
,"當選擇了Sub-1G, 則不能再選擇RS485或Wi-Fi","當選擇了Sub-1G, 請在案場類別選擇全量賣電","請選擇一個網路連線"};
        /// <summary>
        /// Entries 5 and 12 to 15 are still English here. All five alert tables hold sixteen
        /// entries, so any index valid for one table is valid for the others.
        /// </summary>
        public string[] Lang_DE_DisplayAlert = { "Überprüfung abgeschlossen!", "Bitte wählen Sie einen Datenkollektor!", "Bitte wählen Sie einen Wechselrichter!", "Bitte wählen Sie einen Router aus!", "Bitte wählen Sie einen Anlagentyp!","Please select one device!",
"Aufgrund einiger Konflikte zwischen Subsystemen in iOS kann sich HelioNet APP nicht mit dem Zielgerät verbinden. Bitte starten Sie Ihr Gerät neu um fortzufahren. Wir werden dieses Problem beheben, sobald Apple sein Problem gelöst hat.",
"Bitte wählen Sie unten die SSID des Wi-Fi-Inverters aus.","Bitte wählen Sie unten nicht die SSID des Wi-Fi-Inverters aus.","Bitte wählen Sie einen Verbindungstyp aus. (Wenn Sie beide verwenden möchten, markieren Sie beide).","Aufgrund der offiziellen Sicherheitspolitik von Android-Systemen ist es notwendig, dass Sie auf die W-Fi-Einstellungsseite des Systems gehen, um den Verbindungseintrag der folgenden SSID zu löschen, um fortzufahren:"
,"Die ausgewählte SSID kann nicht dupliziert werden!","The maximum number of inverters is 9. Please remove other inverter SN which is not used and try again."
,"When Sub-1G is selected, RS485 and WiFi is not allowed","When Sub-1G is selected, please select no meter in plant type","Please select one internet access route"};
        /// <summary>
        /// Same layout as Lang_DE_DisplayAlert: the entries are French except 5 and 12 to 15, which
        /// are English.
        /// </summary>
        public string[] Lang_FR_DisplayAlert = { "Chèque complet!", "Veuillez choisir un collecteur de données!", "Veuillez sélectionner un onduleur!", "Veuillez sélectionner un routeur!", "Veuillez sélectionner un type de système PV!","Please select one device!",
"En raison de certains conflits entre les sous-systèmes dans iOS, l'APP HelioNet ne peut pas se connecter à l'appareil cible. Veuillez redémarrer votre appareil pour continuer. Nous corrigerons ce problème une fois qu'Apple l'aura résolu.",
"Veuillez sélectionner le SSID de l'onduleur Wi-Fi dans la liste ci-dessous.","Veuillez exclure le SSID de l'onduleur Wi-Fi qui suit.","Veuillez sélectionner le type de connexion. (si vous nécessitez les deux, cochez les deux).","En raison de la politique de sécurité officielle des systèmes Android, il est nécessaire pour continuer, que vous vous rendiez sur la page de configuration du système Wi-Fi afin d'ignorer les paramètres de connexions du SSID qui suit:"
,"Le SSID sélectionné ne peut pas être dupliqué !","The maximum number of inverters is 9. Please remove other inverter SN which is not used and try again."
,"When Sub-1G is selected, RS485 and WiFi is not allowed","When Sub-1G is selected, please select no meter in plant type","Please select one internet access route"};
        /// <summary>
        /// All entries are English. The table differs from Lang_EN_DisplayAlert only in the wording
        /// of entry 10, which ends with a colon just as the English entry does.
        /// </summary>
        public string[] Lang_JP_DisplayAlert = { "Check complete!", "Please select one data collector!", "Please select one inverter!", "Please select one router!", "Please select a plant type!","Please select one device!"
,"Due to some conflict between subsystems in iOS, HelioNet APP cannot connect to the target device. Please reboot your device to continue. We will fix this issue once Apple has resolved it.",
"Please select the Wi-Fi Inverter SSID below","Please do not select the Wi-Fi Inverter SSID below","Please select a connection type. (If you want to use both, check both.)","Due to the official security policy of Android systems, it is necessary for you to go to system W-Fi setting page to delete the connection record of the following SSID to continue:"
,"Selected SSID cannot be duplicated!","The maximum number of inverters is 9. Please remove other inverter SN which is not used and try again."
,"When Sub-1G is selected, RS485 and WiFi is not allowed","When Sub-1G is selected, please select no meter in plant type","Please select one internet access route"};

        /// <summary>
        /// Copied into Lang_Status; entry 5 is the no-SSID message.
        /// </summary>
        public string[] Lang_EN_Statust = { "Scanning SSID", "Checking connection of data collector", "Checking connection of inverter", "Checking connection of router", "Checking connection of :","No SSID Found,\nCheck that Wi-Fi is switched on and try again."};
        /// <summary>
        /// Six entries, as in the English table. Every translation keeps entry 4 ending in " :" and
        /// keeps the line break inside entry 5.
        /// </summary>
        public string[] Lang_CH_Statust = { "正在掃描SSID", "確認DC1的連線中", "確認逆變器的連線中", "確認路由器的連線中", "確認連線中 :","未找到SSID,\n請確認開啟Wi-Fi, 並再試一次."};
        public string[] Lang_DE_Statust = { "Scanne der SSID", "Prüfe Verbindung des Datenkollektors", "Prüfe Verbindung des Wechselrichters", "Prüfe Verbindung des Routers", "Prüfe Verbindung zu :","Keine SSID gefunden,\nPrüfen Sie, ob WLAN (Wi-Fi) eingeschaltet ist, und versuchen Sie es erneut."};
        public string[] Lang_FR_Statust = { "Scanner le SSID", "Vérification de la connexion du collecteur de données", "Vérification de la connexion de l'onduleur", "Vérification de la connexion du routeur", "Vérification de la connexion de :","Aucun SSID trouvé,\nAssurez vous que le Wi-Fi est bien activé et réessayez."};
        /// <summary>
        /// Holds exactly the same strings as Lang_EN_Statust, so status texts for LanguageSet 4
        /// read as English.
        /// </summary>
        public string[] Lang_JP_Statust = { "Scanning SSID", "Checking connection of data collector", "Checking connection of inverter", "Checking connection of router", "Checking connection of :","No SSID Found,\nCheck that Wi-Fi is switched on and try again."};

        /// <summary>
        /// Order follows the Picker_Plant_Type indices; entry 0 is a prompt, not a plant type.
        /// </summary>
        public string[] Lant_Plant_EN = { "Select a Plant Type", "Feed-in without Power Meter", "Feed-in with Power Meter", "Battery Storage with Power Meter"};
        /// <summary>
        /// Each plant table has four entries, matching the four Picker_Plant_Type.Items.Add calls.
        /// A shorter table would leave Change_Language reading positions that the table does not
        /// have.
        /// </summary>
        public string[] Lant_Plant_CH = { "選擇一個案場類別", "全量賣電", "餘量賣電", "儲能"};
        public string[] Lant_Plant_DE = { "Wählen Sie einen Anlagentyp.", "Einspeisung ohne Leistungsmesser", "Einspesung mit Leistungsmesser", "Batteriespeicher mit Leistungsmesser"};
        public string[] Lant_Plant_FR = { "Sélectionnez un type de centrale.", "Injection sans sonde de puissance", "Injection avec sonde de puissance", "Stockage à batteries avec sonde de puissance" };
        /// <summary>
        /// Identical to Lant_Plant_EN, so the Japanese setting lists the plant types in English.
        /// </summary>
        public string[] Lant_Plant_JP = { "Select a Plant Type", "Feed-in without Power Meter", "Feed-in with Power Meter", "Battery Storage with Power Meter" };

        /// <summary>
        /// Entries are used by position: Check_Inv_Connection reads entries 4 and 5, so reordering
        /// changes that check.
        /// </summary>
        private string[] Check_Special_Router = { "EMEA", "Mobile", "Office", "hotspot", "'", "point" };
        /// <summary>
        /// Field initializers run before the constructor body, so this instance already exists when
        /// InitializeComponent and Change_Language run.
        /// </summary>
        private RS485_Info RS485_Info_no_result = new RS485_Info();

        /// <summary>
        /// InitializeComponent must run before Change_Language, which writes to the controls it
        /// creates. WiFi is needed later by Check_Inv_Connection.
        /// </summary>
        public WiFi_Control_Center()
        {
            InitializeComponent();
            Change_Language();
            // Stack_Plant_Type is made visible only when Scan_Target is 3, 6 or 7. For any other
            // value this code leaves the visibility the XAML gave it. The value Scan_Target has
            // during construction decides the outcome, and this check does not run again if it
            // changes later.
            if(Scan_Target == 3 || Scan_Target == 7 || Scan_Target == 6)
                Stack_Plant_Type.IsVisible = true;
            // The manager is taken from the application context rather than from the popup page.
            // It is fetched after Change_Language, so nothing in that method can use WiFi.
            WiFi = (WifiManager)global::Android.App.Application.Context.GetSystemService(global::Android.Content.Context.WifiService);
        }
    }
}
