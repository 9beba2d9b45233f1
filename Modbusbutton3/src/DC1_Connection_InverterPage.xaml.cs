/*
 * Sets up the page where the data collector's links to its inverters are configured: 32 RS485 rows
 * and 20 Wi-Fi rows, each with a serial-number label, a check box, an id picker and a section
 * picker, plus a password entry on the Wi-Fi rows. The constructor builds the texts for five
 * languages and picks one by Global.LanguageSet. It then labels the controls, fills every picker,
 * hides all rows and calls OnAppearing, so onestepWifiLoad runs from there. Each row control is
 * found by name: a prefix field plus the row number, such as "Wifi_sn_picker" + 3. Two Modbus
 * reads ask the collector for its connection mode and whether any inverter is linked, and
 * check-box handlers show or hide the RS485 and Wi-Fi parts.
 */
namespace Modbusbutton3
{
  using Modbusbutton3;
  using Newtonsoft.Json;
  using Plugin.Connectivity;
  using Plugin.Geolocator;
  using Plugin.Geolocator.Abstractions;
  using Rg.Plugins.Popup.Events;
  using Rg.Plugins.Popup.Extensions;
  using Rg.Plugins.Popup.Pages;
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Net.Http;
  using System.Linq;
  using Xamarin.Forms;
  using Xamarin.Forms.Xaml;
  using XLabs.Forms.Controls;


    public partial class DC1_Connection_InverterPage : ContentPage
    {
        // The texts (set in the constructor), the row-name prefixes, the sentinel replies and the
        // state of the search, write and retrofit runs.
        string[] Lang_EN, Lang_CH, Lang_DE, Lang_FR, Lang_JP;
        /// <summary>
        /// The dialog texts for each language, indexed by position like the labels above, so the
        /// same index must hold the same message in every language.
        /// </summary>
        string[] Lang_EN_DisplayAlert, Lang_CH_DisplayAlert, Lang_DE_DisplayAlert, Lang_FR_DisplayAlert, Lang_JP_DisplayAlert;
        /// <summary>
        /// Lang_Output and Lang_Display receive the chosen language's label and dialog arrays in
        /// the constructor. Every lookup in this class goes through them, never through a language
        /// array directly.
        /// </summary>
        string[] Lang_Output, Lang_Display;
        /// <summary>
        /// Name prefixes for the RS485 rows. A control's name is the prefix followed by the row
        /// number, so ID_Name + 5 gives "sn_picker5". The RS485 loops run rows 1 to 32.
        /// </summary>
        string Stack_Name, Label_Name, CheckBox_Name, SN_Name, ID_Name, SECTION_Name;
        /// <summary>
        /// Prefixes for the Wi-Fi rows, built the same way but for rows 1 to 20. Wi-Fi rows add a
        /// password entry through Wifi_PW_Name.
        /// </summary>
        string Wifi_Stack_Name, Wifi_Label_Name, Wifi_CheckBox_Name, Wifi_SN_Name, Wifi_ID_Name, Wifi_SECTION_Name, Wifi_PW_Name;
        string Target_DC1_SSID, show, Debug_message;
        /// <summary>
        /// A sorted map that keeps its entries ordered by key. It is created empty in the
        /// constructor.
        /// </summary>
        SortedDictionary<int, int> Wifi_Checkbox_ID_Sequence;
        /// <summary>
        /// This field and the "no_" and "No_" fields below are default-constructed instances made
        /// once in the constructor.
        /// </summary>
        response no_res;
        Connection_Info_RS485_Set_Resp RS485_Set_No_Resp;
        Connection_Info_Wifi_Set_Resp Wifi_Set_No_Resp;
        WiFi_Info_Search WiFi_Info_Search_no_data;
        Retrofit_pw Retrofit_Info_no_pw, Retrofit_pwdata;
        /// <summary>
        /// RS485_test_data holds three sample rows. rs485_data is not set in the constructor.
        /// </summary>
        RS485_Info RS485_Info_no_result, RS485_test_data, rs485_data;
        WiFi_Info WiFi_Info_no_result, WiFi_test_data, wifi_data;
        register_req no_register_req;
        Register_Info dc1_no_res;
        CheckCloudInfo_RES no_CheckCloudInfo_RES;
        Get_SyncTime_Status app_set_time_status;
        List<int> old_id_list;
        /// <summary>
        /// save_index_id and save_index_check are sized 20 in the constructor, the same count as
        /// the Wi-Fi rows.
        /// </summary>
        int[] save_index_id;
        bool[] save_index_check;
        bool Is_Onappearing, Is_Searching_Inverter, Is_Registered_Cloud, All_Inverter_Back, Press_Wifi_AutoID, Checkbox_CheckedChanged_running;
        int OnAppearing_Count, Connect_CountDown, count_total_sn, last_checked, RS485_Scan_Cnt, Is_Connecting_To_Any_Interface, trigger_RetroFit;
         

        ///  1. Search
        ///  2. Auto
        ///  3. Data Collector ID
        ///  4. Auto ID 
        ///  5. Index  
        ///  6. Serial Number
        ///  7. ID 
        ///  8. Section 
        ///  9. Password 
        /// 10. Set
        /// 11. Get wifi result
        /// 12. Next 
        /// 13. Inverter
        /// 14. DC1 is connecting to inverter
        /// 15. DC1 is searching inverter
        /// 16. This might take about
        /// 17. minutes 
        /// 18. Set Country
        /// 19. DC1 is searching for RS485 inverter
        /// 20. Collecting result of RS485 inverter 
        /// 21. Searching RS485 inverter complete!
        /// 22. Search failed
        /// 23. DC1 is connecting to WiFi inverter
        /// 24. Connect success!
        /// 25. Cannot find inverter
        /// 26. Inv qty. 
        /// 27. RS485 (Max 32)
        /// 28. Auto 
        /// 29. The APP will now handshake with the inverters. First via Wi-Fi, then via RS485. 
        /// 30. Handshaking via Wi-Fi is established. Handshaking via RS485 is now started.
        /// 31. The DC1 connects to the inverters that are connected via RS485 ...
        /// 32. STEP
        /// 33. WiFi
        /// 34. RS485
        /// 35. If an inverter is not found, this may have the following reasons: \n(1) An ID was assigned twice \n(2) The ID of the inverter is not between 1 and 32. \n To solve the problem, reset the inverter ID (either via the Auto ID function or manually). Then repeat the search for the inverters.
        /// 36. The ID for an inverter can only be between 1 and 32.
        /// 37. Loading RS485 inverter information
        /// 38. Loading Wi-Fi inverter information
        /// 39. Please wait for DC1 to modify wifi setting...
        /// 40. Off
        /// 41. On
        public DC1_Connection_InverterPage()
        {
            // Every string field the constructor starts as empty text: Debug_message,
            // Target_DC1_SSID and show.
            Debug_message = "";

            // Label texts in English. Position n here is entry n+1 of the list above the
            // constructor, so index 12 is "Inverter" and index 39 is "Off". Change_Language and
            // the radio group below depend on these positions.
            Lang_EN= new string[] {  "Search" ,
            "Auto" ,
            "Data Collector ID" ,
            "Auto ID" ,
            "Index" ,
            "Serial Number" ,
            "ID" ,
            "Section" ,
            "Password" ,
            "Set" ,
            "Get wifi result" ,
            "Next" ,
            "Inverter" ,
            "DC1 is connecting to inverter" ,
            "DC1 is searching inverter" ,
            "This might take about" ,
            "minutes" ,
            "Set Country" ,
            "DC1 is searching for RS485 inverter" ,
            "Collecting result of RS485 inverter" ,
            "Searching RS485 inverter complete!" ,
            "Search failed" ,
            "DC1 is connecting to WiFi inverter" ,
            "Connect success!" ,
            "Cannot find inverter" ,
             "Inv qty." ,
             "RS485 (Max 32)",
             "Auto",
             "The APP will now handshake with the inverters. First via Wi-Fi, then via RS485. ",
             "Handshaking via Wi-Fi is established. Handshaking via RS485 is now started.",
             "The DC1 connects to the inverters that are connected via RS485 ...",
             "STEP",
             "WiFi",
             "RS485",
             "If an inverter is not found, this may have the following reasons: \n(1) An ID was assigned twice \n(2) The ID of the inverter is not between 1 and 32. \n To solve the problem, reset the inverter ID (either via the Auto ID function or manually). Then repeat the search for the inverters.",
             "The ID for an inverter can only be between 1 and 32.",
             "Loading RS485 inverter information" ,
             "Loading Wi-Fi inverter information" ,
             "Please wait for DC1 to modify wifi setting...",
             "Off" ,
             "On"
            };

            // This array holds the same English texts as Lang_EN, in the same order, and is used
            // when Global.LanguageSet is 1.
            Lang_CH= new string[] { "Search" ,
            "Auto" ,
            "Data Collector ID" ,
            "Auto ID" ,
            "Index" ,
            "Serial Number" ,
            "ID" ,
            "Section" ,
            "Password" ,
            "Set" ,
            "Get wifi result" ,
            "Next" ,
            "Inverter" ,
            "DC1 is connecting to inverter" ,
            "DC1 is searching inverter" ,
            "This might take about" ,
            "minutes" ,
            "Set Country" ,
            "DC1 is searching for RS485 inverter" ,
            "Collecting result of RS485 inverter" ,
            "Searching RS485 inverter complete!" ,
            "Search failed" ,
            "DC1 is connecting to WiFi inverter" ,
            "Connect success!" ,
            "Cannot find inverter" ,
            "Inv qty." ,
            "RS485 (Max 32)",
            "Auto",
            "The APP will now handshake with the inverters. First via Wi-Fi, then via RS485. ",
             "Handshaking via Wi-Fi is established. Handshaking via RS485 is now started.",
             "The DC1 connects to the inverters that are connected via RS485 ...",
             "STEP",
             "WiFi",
             "RS485",
             "If an inverter is not found, this may have the following reasons: \n(1) An ID was assigned twice \n(2) The ID of the inverter is not between 1 and 32. \n To solve the problem, reset the inverter ID (either via the Auto ID function or manually). Then repeat the search for the inverters.",
             "The ID for an inverter can only be between 1 and 32.",
             "Loading RS485 inverter information",

             "Loading Wi-Fi inverter information",
             "Please wait for DC1 to modify wifi setting...",
             "Off" ,
             "On"
            };

            // German labels. Several later entries, from the handshake messages on, are in
            // English, but every position keeps the meaning it has in Lang_EN.
            Lang_DE = new string[] { "Suchen" ,
            "Auto" ,
             "Datenkollektor ID" ,
            "Auto-ID" ,
             "Index" ,
             "Seriennummer" ,
             "ID" ,
             "Bereich" ,
             "Passwort" ,
             "Speichern" ,
             "WLAN-Abfrage starten" ,
             "Weiter" ,
             "Wechselrichter" ,
             "Der Datenkollektor verbindet sich mit dem Wechselrichter …",
             "Der Datenkollektor sucht nach Wechselrichtern …" ,
             "Das kann bis zu" ,
             "Minuten dauern" ,
             "Land einstellen" ,
             "Der Datenkollektor sucht nach Wechselrichtern … " ,
             "Suchergebnis" ,
             "Suche abgeschlossen!" ,
             "Suche fehlgeschlagen!" ,
             "Der Datenkollektor verbindet sich mit dem Wechselrichter …" ,
             "Erfolgreich verbunden" ,
             "Kann das Wechselrichter nicht finden",
             "Anzahl Wechselrichter" ,
             "RS485 (max. 32)",
             "Auto",
             "The APP will now handshake with the inverters. First via Wi-Fi, then via RS485. ",
             "Handshaking via Wi-Fi is established. Handshaking via RS485 is now started.",
             "The DC1 connects to the inverters that are connected via RS485 ...",
             "SCHRITT",
             "WiFi",
             "RS485",
             "If an inverter is not found, this may have the following reasons: \n(1) An ID was assigned twice \n(2) The ID of the inverter is not between 1 and 32. \n To solve the problem, reset the inverter ID (either via the Auto ID function or manually). Then repeat the search for the inverters.",
             "The ID for an inverter can only be between 1 and 32.",
             "Loading RS485 inverter information" ,
             "Loading Wi-Fi inverter information" ,
             "Please wait for DC1 to modify wifi setting...",
             "Off" ,
             "On"
            };

            // French labels, in the same positions as Lang_EN.
            Lang_FR = new string[] { "Rechercher" ,
            "Auto" ,
             "ID du collecteur de données" ,
             "ID automatique" ,
             "Index" ,
             "Numéro de série" ,
             "ID" ,
             "Section" ,
             "Mot de passe" ,
             "Enregistrer" ,
             "Obtenir le résultat Wi-Fi" ,
             "Suivant" ,
             "Onduleur" ,
             "Le collecteur de données est en cours de connexion à l'onduleur …" ,
             "Le collecteur de données est en cours de recherche d'onduleurs …" ,
             "Cela peut prendre environ" ,
             "minutes" ,
             "Définir le code pays" ,
             "Le collecteur de données est en cours de recherche d'onduleurs …" ,
             "Résultat de la recherche" ,
             "Recherche terminée !",
             "La recherche a échoué !" ,
             "Le collecteur de données est en cours de connexion à l'onduleur …",
             "Connecté avec succès !" ,
             "Impossible de trouver le Onduleur",
             "Nombre d'onduleurs",
             "RS485 (32 max.)",
             "Auto",
             "Lors du processus de connexion, l'APP commencera à établir la communication avec les onduleurs Wi-Fi. Les connexions au travers du bus RS485 se feront dans un deuxième temps. ",
             "La communication Wi-Fi est établie. L'APP débute l'entrée en communication sur le bus RS485.",
             "Le DC1 se connecte aux onduleurs communicant au travers du RS485 ...",
             "ÉTAPE",
             "WiFi",
             "RS485",
             "Si un onduleur n'est pas trouvé, cela peut être lié aux raisons suivantes : \n(1) Un ID a été duppliqué sur le bus \n(2) L'ID de l'onduleur n'est pas compris entre 1 et 32. \n Pour résoudre cette situation, réinitialisez l'ID de l'onduleur (soit via la fonction Auto ID ou manuellement). Ensuite, répétez la recherche des onduleurs.",
             "L'ID d'un onduleur doit être inférieur ou égale à 32.",
             "Loading RS485 inverter information",
             "Loading Wi-Fi inverter information",
             "Please wait for DC1 to modify wifi setting...",
             "Off" ,
             "On"
            };


            // Japanese labels, in the same positions as Lang_EN. Entries from index 27 on are
            // partly English.
            Lang_JP = new string[] { "検索",
            "自動",
            "ブロック",
            "自動ID" ,
            "インデックス" ,
            "シリアル番号" ,
            "ID" ,
            "セッション" ,
            "パスワード" ,
            "設定" ,
            "Wi-Fi接続結果を取得" ,
            "次へ" ,
            "パワコン" ,
            "データコレクターは、パワコンに接続しています。" ,
            "データコレクターがパワコンを尋ねています。" ,
            "これには約" ,
            "分かかります" ,
            "次へ" ,
            "パワコンを検索中です。" ,
            "結果を更新します。" ,
            "検索完了です。" ,
            "捜索失敗",
            "D1Jはパワコンと接続中です。" ,
            "接続完了です。" ,
            "パワコンが見つかりません。",
             "台数",
             "RS485 (最大 32)",
             "Auto",
             "The APP will now handshake with the inverters. First via Wi-Fi, then via RS485. ",
             "Handshaking via Wi-Fi is established. Handshaking via RS485 is now started.",
             "The DC1 connects to the inverters that are connected via RS485 ...",
             "STEP",
             "WiFi",
             "RS485",
             "If an inverter is not found, this may have the following reasons: \n(1) An ID was assigned twice \n(2) The ID of the inverter is not between 1 and 32. \n To solve the problem, reset the inverter ID (either via the Auto ID function or manually). Then repeat the search for the inverters.",
             "The ID for an inverter can only be between 1 and 32.",
             "Loading RS485 inverter information",
             "Loading Wi-Fi inverter information",
             "Please wait for DC1 to modify wifi setting...",
             "Off" ,
             "On"
            };

            // Dialog texts in English. A message is chosen by its index through Lang_Display, so
            // every language array must keep the same order for the same message to appear. The
            // trailing comma before the closing brace is allowed in a C# array initializer.
            Lang_EN_DisplayAlert = new string[] { "Loading",
            "please wait 60 seconds for inverter",
            "Search failed",
            "Please wait, DC1 is searching for WiFi inverter...",
            "Search Wi-Fi failed",
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
            "The item of id list can't be empty",
            "The item of id list can't be repeated",
            "The checked item can't be over 10",
            "Please wait DC1 Wi-Fi Signal ,and re-connect to DC1 to check Wi-Fi status.",
            "please wiat for wifi connection,it may take several minutes",
            "Wi-Fi connection done",
            "Scan failed",
            "Scan success",
            "timeout",
            "connect success",
            "Connect success! Click next to go country setting",
            "DC1 is connected. Collecting WiFi inverter information",
            "DC1 is getting info of WiFi inverter. Please wait and APP is trying to reconnect to DC1",
            "Change password",
            "Data collector’s password has been updated!Please use the new password next time you login",
            "DC1 will take times to change password \n Please wait 50 seconds",
             "After confirm inverter ID, please press set button to complete setting process",
             "!!!!!DO NOT LEAVE THIS SCREEN!!!!! \nPlease wait DC1 to connect to Inverters.",
             "!!! DO NOT LEAVE THIS SCREEN !!! \nPlease wait for the Wi-Fi signal from the data collector. ,and re-connect to DC1 to check Wi-Fi status.",
             "DC1 can't coonnect to the following inverter! \n Index:  ",
             "!!! DO NOT LEAVE THIS SCREEN !!! \nPlease wait until your mobile device has reconnected to the data collector.",
             "APP will direct to wifi setting page, if DC1 is on the list, please reconnect to DC1",
             "Auto ID processing..., this might take 2 minutes",
             "Auto ID Fail!\nPlease check the number of inverter!",
             "Auto ID timeout",
             "Find more than expected inverters!\nPlease check the number of inverter!",
             "No inverter found!",
             "Auto ID success",
             "Please select at least on inverter!",
             "Length of new password must between 8 and 16",
             "New password and confirm password must same",
              "You can connect a maximum of 9 inverters to the DC1 via Wi-Fi.",
             "The time settings of DC1 and the inverter are synchronised ...",
             "The synchronization of the time settings between DC1 and the inverter with ID" ,
             ". Please restart the Data collector to sync time again after the commission is done.",
             "Synchronization of time settings between DC1 and inverters successfully completed.",
             "Time set: rtc failed",
             "Time set: time_sync_enable failed",
             "Time set: time_server_name failed",
             "Time set: time_zone failed",
             "Time set: time_period failed",
            };
            // Dialog texts used when Global.LanguageSet is 1. They are in English, in the
            // Lang_EN_DisplayAlert order.
            Lang_CH_DisplayAlert = new string[] { "Loading",
            "please wait 60 seconds for inverter",
            "Search failed",
            "Please wait, DC1 is searching for WiFi inverter...",
            "Search Wi-Fi failed",
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
            "The item of id list can't be empty",
            "The item of id list can't be repeated",
            "The checked item can't be over 10",
            "Please wait DC1 Wi-Fi Signal ,and re-connect to DC1 to check Wi-Fi status.",
            "please wiat for wifi connection,it may take several minutes",
            "Wi-Fi connection done",
            "Scan failed",
            "Scan success",
            "timeout",
            "connect success",
            "Connect success! Click next to go country setting", "DC1 is connected. Collecting WiFi inverter information",
            "DC1 is getting info of WiFi inverter. Please wait and APP is trying to reconnect to DC1",
             "Change password",
            "Data collector’s password has been updated!Please use the new password next time you login",
            "DC1 will take times to change password \n Please wait 50 seconds",
             "After confirm inverter ID, please press set button to complete setting process",
             "!!!!!DO NOT LEAVE THIS SCREEN!!!!! \nPlease wait DC1 to connect to Inverters.",
             "!!! DO NOT LEAVE THIS SCREEN !!! \nPlease wait for the Wi-Fi signal from the data collector. ,and re-connect to DC1 to check Wi-Fi status.",
             "DC1 can't coonnect to the following inverter! \n Index:  ",
             "!!! DO NOT LEAVE THIS SCREEN !!! \nPlease wait until your mobile device has reconnected to the data collector.",
             "APP will direct to wifi setting page, if DC1 is on the list, please reconnect to DC1",
             "Auto ID processing..., this might take 2 minutes",
             "Auto ID Fail!\nPlease check the number of inverter!",
             "Auto ID timeout",
             "Find more than expected inverters!\nPlease check the number of inverter!",
             "No inverter found!",
             "Auto ID success",
             "Please select at least on inverter!",
             "Length of new password must between 8 and 16",
             "New password and confirm password must same",
             "You can connect a maximum of 9 inverters to the DC1 via Wi-Fi.",
             "The time settings of DC1 and the inverter are synchronised ...",
             "The synchronization of the time settings between DC1 and the inverter with ID" ,
             "has failed. Restart DC1 and then repeat the time settings synchronization.",
             "Synchronization of time settings between DC1 and inverters successfully completed.",
             "Time set: rtc failed",
             "Time set: time_sync_enable failed",
             "Time set: time_server_name failed",
             "Time set: time_zone failed",
             "Time set: time_period failed",};
            // German dialog texts. The escaped quotes put the button name "Speichern" in quotation
            // marks inside the message.
            Lang_DE_DisplayAlert = new string[] { "Lädt",
            "Bitte 60 Sekunden warten",
            "Suche fehlgeschlagen",
            "Suche läuft ... Bitte warten",
            "Suche nach Wi-Fi des Wechselrichters fehlgeschlagen.",
            "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Datenkollektor weiter.",
            "Das Eingabefeld ID darf nicht leer sein",
            "Jeder Wechselrichter muss eine andere ID haben",
            "Der Wert des Feldes kann nicht größer 10 sein",
            "Diese Seite nicht verlassen! Bitte warten auf das Wi-Fi-Signal des Datenkollektors warten, um sich anschließend mit dem Datenkollektor zu verbinden und den Verbindungsstatus zu überprüfen",
            "Baue Verbindung über WLAN auf. Das kann mehrere Minuten dauern",
            "WLAN-Verbindung hergestellt",
            "Fehler bei der Suche nach Netzwerk",
            "Suche nach Netzwerk erfolgreich!",
            "Zeitüberschreitung",
            "Verbindung hergestellt",
            "Verbindung hergestellt! Auf 'Nächster' klicken, um die Ländereinstellungen zu öffnen",
            "Datenkollektor ist verbunden. Sammle Informationen vom Wechselrichter",
            "Bitte warten und erneut mit dem Datenkollektor verbinden",
            "Passwort ändern",
            "Passwort des Datenkollektors wurde aktualisiert. Bitte benutzen Sie das neue Passwort, wenn Sie sich das nächste Mal anmelden.",
            "Datenkollektor Passwort Aktualisierung … Das kann bis zu 1 Minute dauern.",
            "Nach dem Bestätigen der Wechselrichter-ID die Schaltfläche "+"\"Speichern\""+" drücken.",
            "!!! Diesen Bildschirm nicht verlassen !!! Bitte warten, bis sich der Datenkollektor mit den Wechselrichtern verbunden hat.",
            "!!! Diese Seite nicht verlassen !!! \nBitte warten Sie auf das Wi-Fi-Signal vom Datenkollektor und verbinden Sie sich anschließend wieder mit dem Datenkollektor, um den Wi-Fi-Status zu checken.",
            "Der Datenkollektor kann sich mit den folgenden Wechselrichtern nicht verbinden: ",
            "!!! Diese Seite nicht verlassen !!! \nBitte warten Sie, bis sich Ihr Mobilgerät wieder mit dem Datenkollektor verbunden hat.",
            "Die APP öffnet jetzt die WLAN-Einstellungen. Suchen Sie anschließend in den verfügbaren WLAN-Netzen nach dem Datenkollektor und verbinden Sie Ihr Mobilgerät erneut mit dem Datenkollektor.",
            "Auto ID wird ausgeführt … Das kann bis 2 Minuten dauern.",
            "Auto ID fehlgeschlagen!. Bitte die Anzahl der Wechselrichter überprüfen!",
            "Zeitvorgabe für die automatische ID-Vergabe überschritten",
            "Es wurden mehr Wechselrichter gefunden als angegeben. Bitte überprüfen Sie die Anzahl der Wechselrichter.",
            "Keine Wechselrichter gefunden!",
            "Auto ID erfolgreich!",
            "Bitte mindestens einen Wechselrichter auswählen!",
            "Das Passwort muss 8 bis 16 Zeichen lang sein.",
            "Das Passwort in \"Neues Passwort\" und \"Passwort bestätigen\" muss identisch sein.",
            "You can connect a maximum of 9 inverters to the DC1 via Wi-Fi.",
            "The time settings of DC1 and the inverter are synchronised ...",
            "The synchronization of the time settings between DC1 and the inverter with ID" ,
            "has failed. Restart DC1 and then repeat the time settings synchronization.",
            "Synchronization of time settings between DC1 and inverters successfully completed.",
            "Zeiteinstellung: rtc fehlgeschlagen",
            "Zeiteinstellung: time_sync_enable fehlgeschlagen",
            "Zeit eingestellt: time_server_name fehlgeschlagen",
            "Zeit eingestellt: time_zone fehlgeschlagen",
            "Zeit eingestellt: time_period fehlgeschlagen",};
            // French dialog texts in the same order. The password-mismatch entry is joined from
            // pieces with + so that quoted words appear inside it.
            Lang_FR_DisplayAlert = new string[] { "Chargement en cours",
            "Veuillez patienter 60 secondes",
            "Échec de la recherche",
            "Recherche en cours ... Veuillez patienter",
            "La recherche d'un signal Wi-Fi de l'onduleur a échoué",
            "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion du collecteur de données.",
            "Le champ de saisie ID ne doit pas être vide",
            "Il ne peut pas y avoir d'ID dupliqué",
            "Il ne peut pas y avoir plus de 10 ID",
            "Attendez la ré-apparition du signal Wi-Fi et reconnectez vous avec votre DC1 pour férifier la qualité du signal",
            "Etablir la connexion via WLAN. Cela peut prendre plusieurs minutes",
            "Connexion Wi-Fi établie",
            "Erreur de recherche de réseau",
            "Recherche de réseau effectuée avec succès",
            "Temps d'attente écoulée",
            "Connexion établie",
            "CONNEXION AVEC SUCCES! CLIQUEZ SUR SUIVANT POUR PASSER AU CHOIX DU CODE PAYS",
            "!!!!!NE PAS QUITTER CETTE PAGE!!!!!DC1 CONNECTE. EN COURS DE COLLECTE DES INFORMATION DES ONDULEURS",
            "!!!!!NE PAS QUITTER CETTE PAGE!!!!!VEUILLEZ PATIENTER JUSQU'A VOTRE MOBILE SE CONNECTE AU DC1",
            "Modifiez le mot de passe",
            "Le mot de passe du collecteur de données a été mis à jour. Veuillez utiliser le nouveau mot de passe la prochaine fois que vous vous connecterez",
            "Mise à jours du mot de passe du collecteur de données .... Cela peut prendre jusqu'à 1 minute.",
             "Après avoir confirmé l'ID de l'onduleur, cliquez  sur 'Enregistrer' pour terminer les règlages .",
             "!!! Ne pas quittez cet écran !!! Veuillez patienter jusqu'à ce que le collecteur de données soit connecté aux onduleurs.",
            "!!! Ne quittez pas cette page ! !! \nVeuillez attendre le signal Wi-Fi du collecteur de données, puis reconnectez-vous au collecteur de données pour vérifier le statut Wi-Fi.",
             "Le collecteur de données ne peut pas se connecter aux onduleurs suivants :  ",
            "!!! Ne quittez pas cette page !!! \nVeuillez attendre que votre appareil mobile soit reconnecté au collecteur de données.",
            "L'APP va vous re-diriger vers la page de configuration des paramètres WLAN. Recherchez le collecteur de données dans la liste des réseaux WLAN et reconnectez vous à celui du collecteur de données.",
            "L'attribution automatique d'ID est en cours d'exécution... Cela peut prendre jusqu'à 2 minutes.",
            "L'identification automatique a échoué ! Veuillez vérifier le nombre d'onduleurs !",
             "Temps alloué à l'attribution automatique d'ID dépassé",
            "Plus d'onduleurs de trouvé que d'indiqué. Veuillez vérifier le nombre d'onduleurs.","Aucun onduleur trouvé !",
            "Attribution automatique d'ID réussie !",
            "Veuillez sélectionner au moins un onduleur !",
            "Le mot de passe doit comporter entre 8 et 16 caractères.",
            "Le " + "\"nouveau mot de passe\"" + " et celui de " + "\"confirmation\"" + " doivent être identiques.",
            "Au travers du Wi-Fi, vous pouvez connecter un maximum de 9 onduleurs.",
            "Synchronisation des horloges du DC1 et des onduleurs ...",
            "La synchronisation des horloges a échouée avec l'onduleur ID:" ,
            ". Redémarrez le DC1 et répétez la synchronisation après l'avoir enregistré.",
            "La synchronisation des horloges du DC1 et des onduleurs a été réalisé avec succès.",
            "Règlage de l'heure: rtc en échec",
            "Règlage de l'heure: time_sync_enable en échec",
            "Règlage de l'heure: time_server_name en échec",
            "Règlage de l'heure: time_zone en échec",
            "Règlage de l'heure: time_period en échec",};
            Lang_JP_DisplayAlert = new string[] { "ローディング",
            "パワコン準備中、約60秒お待ちください。",
            "検索失敗",
            "検索中です。しばらくお待ちください。",
            "Wi-Fi検索失敗",
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
            "機器IDリストの項目が空ではありません。",
            "機器IDリストの項目は重複できません。",
            "チェックした項目が10を越えています。",
            "データコレクタの Wi-Fi信号を待ち、Wi-Fiステータスをチェックするために、データコレクタと再接続してください。",
            "Wi-Fi接続中です、しばらくお待ちください。",
            "Wi-Fi接続完了",
            "スキャン失敗",
            "スキャンの成功",
            "タイムアウト",
            "成功を結びなさい",
            "成功を結びなさい!国設定の次へをクリックする。",
            "データコレクターが接続されました。",
            "しばらくしてからの再接続をしてください。",
            " パスワードの変更",
            "データコレクターのパスワードが更新ました！次回ログイン時は新しいパスワードを使用してください。",
            "DC1はパスワードの変更に時間がかかる" + "\n" +"50秒お待ちください。",
            "パワコンIDを確認した後にボタンを押して設定が完了できます。",
             "D1Jはパワコンと接続中です。",
            "D1J" + "\u3000" + "Wi-Fi信号を更新中、更新完了後再連携してください。同時にWi - Fi状況を確認お願い致します。.",
            "D1Jと下記のパワコンを連係できません:  ",
            "装置とD1Jを連係するまでにしばらくお待ちください。",
            "アプリが直接WIFI設定画面にいく、もしD1Jがリストにいるなら、それを連係してください。",
             "ID自動設定が進行中です、2分ほどかかります。",
             "ID自動設定失敗、パワコンの番号を確認しください。",
             "ID自動設定失敗",
            "入力より多いパワコンを発見されたので、パワコンの数量を再確認してください。",
             "パワコンを発見していません。",
             "ID自動設定成功",
             "せめて、一つのパワコンを選択してください!",
             "パスワードの長さが８～１６までにしてください。",
             "新しいのパスワードと再確認パスワードが不一致です。",
             "You can connect a maximum of 9 inverters to the DC1 via Wi-Fi.",
             "The time settings of DC1 and the inverter are synchronised ...",
             "The synchronization of the time settings between DC1 and the inverter with ID" ,
             "has failed. Restart DC1 and then repeat the time settings synchronization.",
             "Synchronization of time settings between DC1 and inverters successfully completed.",
             "時間設定：RTC壊れた",
             "時間設定：時間同行失敗",
             "時間設定：サーバー名前間違い",
             "時間設定：時間エリア間違い",
             "時間設定：time_periodが失敗しました。",
            };

            // The prefixes must match the x:Name values of the page's controls. FindByName with a
            // name that does not exist returns null, and the loops below would then throw.
            Stack_Name = "Stack";
            Label_Name = "Label";
            CheckBox_Name = "CheckBox";
            SN_Name = "sn";
            ID_Name = "sn_picker";
            SECTION_Name = "session_picker";
            Wifi_Stack_Name = "Wifi_Stack";
            Wifi_Label_Name = "Wifi_Label";
            Wifi_CheckBox_Name = "Wifi_CheckBox";
            Wifi_SN_Name = "Wifi_sn";
            Wifi_ID_Name = "Wifi_sn_picker";
            Wifi_SECTION_Name = "Wifi_session_picker";
            Wifi_PW_Name = "Wifi_sn_pw";
            Target_DC1_SSID = "";
            // The Wi-Fi id sequence starts empty each time the page is built.
            Wifi_Checkbox_ID_Sequence = new SortedDictionary<int, int>();
            no_res = new response();
            RS485_Set_No_Resp = new Connection_Info_RS485_Set_Resp();
            // old_id_list starts empty.
            old_id_list = new List<int>();
            Wifi_Set_No_Resp = new Connection_Info_Wifi_Set_Resp();
            WiFi_Info_Search_no_data = new WiFi_Info_Search();
            Retrofit_Info_no_pw = new Retrofit_pw();
            RS485_Info_no_result = new RS485_Info();
            WiFi_Info_no_result = new WiFi_Info();
            // Three sample RS485 inverters in parallel lists: one position across sn, con_status,
            // check_con and id describes one inverter. For example, position 0 is "SAMPLE-0000sn1"
            // with con_status 1, check_con 1 and id 7.
            RS485_test_data = new RS485_Info
            {
                sn = new List<string> { "SAMPLE-0000sn1", "SAMPLE-0000sn2", "SAMPLE-0000sn3" },
                con_status = new List<int> { 1, 0, 1 },
                check_con = new List<int> { 1, 1, 0 },
                id = new List<int> { 7, 8, 9 }
            };
            // The Wi-Fi sample matches the RS485 one, plus a pw list at the same positions, so
            // position 1 pairs "SAMPLE-0000sn2" with "password2" and id 8.
            WiFi_test_data = new WiFi_Info
            {
                sn = new List<string> { "SAMPLE-0000sn1", "SAMPLE-0000sn2", "SAMPLE-0000sn3" },
                con_status = new List<int> { 1, 0, 1 },
                check_con = new List<int> { 1, 1, 0 },
                id = new List<int> { 7, 8, 9 },
                pw = new List<string> { "password1", "password2", "password3" }
            };
            // Twenty slots each, one per Wi-Fi row.
            save_index_id = new int[20];
            save_index_check = new bool[20];
            show = "";
            no_register_req = new register_req();
            dc1_no_res = new Register_Info();
            no_CheckCloudInfo_RES = new CheckCloudInfo_RES();

            // If any setup step throws, the catch hides the panels so the page still shows.
            // Pickers and labels may then be only partly filled.
            try
            {
                // InitializeComponent creates the named controls. Every FindByName call and
                // control field used below needs it to run first.
                InitializeComponent();

                // Language codes are 0 English, 1 the second English set, 2 German, 3 French and 4
                // Japanese. Any other value falls back to English, so Lang_Output and Lang_Display
                // are always given arrays.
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
                // Change_Language reads Lang_Output, so it must run after the switch has set that
                // array.
                Change_Language();

                // The shared inverter count is reset to zero whenever this page is built.
                Global.DC1_Connection_Inv_Num = 0;

                // The radio group gets its two items from ItemsSource first. Items[0] and Items[1]
                // exist only after this, and their texts are then replaced with the localized Off
                // and On.
                Retro_Fit_Enable_RatioGroup.ItemsSource = new string[] { "Off", "On" };
                // Index 39 is "Off" and index 40 is "On" in every language array, which is entry
                // 40 and entry 41 of the list above the constructor.
                Retro_Fit_Enable_RatioGroup.Items[0].Text = Lang_Output[39];
                Retro_Fit_Enable_RatioGroup.Items[1].Text = Lang_Output[40];
                // On iOS the radio group is drawn at 80% size, and each item gets a fixed width of
                // 110.
                if (Device.RuntimePlatform == "iOS")
                {
                    Retro_Fit_Enable_RatioGroup.Scale = 0.8;
                    Retro_Fit_Enable_RatioGroup.Items[0].WidthRequest = 110;
                    Retro_Fit_Enable_RatioGroup.Items[1].WidthRequest = 110;
                }

                // Block choices 1 to 250. Index 0 shows "1", so the default block is 1.
                for (int block = 1; block <= 250; block++)
                {
                    Block_picker.Items.Add(block.ToString());
                }
                Block_picker.SelectedIndex = 0;

                // The auto-id quantity runs from 1 to 32, the same as the number of RS485 rows.
                // Index 0 means one inverter.
                for (int index = 0; index < 32; index++)
                {
                    AutoID_picker.Items.Add((index + 1).ToString());
                }
                AutoID_picker.SelectedIndex = 0;

                // RS485 row check boxes start disabled, so the user cannot tick a row until a
                // search fills it.
                for (int i = 1; i <= 32; i++)
                {
                    StackStart.FindByName<Xamarin.Forms.CheckBox>(CheckBox_Name + i.ToString()).IsEnabled = false;
                }
                // Clearing first means the fill below leaves exactly 250 entries, 1 to 250, in
                // each RS485 id picker, whatever the picker held before.
                for (int i = 1; i <= 32; i++)
                {
                    StackStart.FindByName<Picker>(ID_Name + i.ToString()).Items.Clear();
                }
                for (int i = 1; i <= 32; i++)
                {
                    Picker idPicker = StackStart.FindByName<Picker>(ID_Name + i.ToString());
                    for (int id = 1; id <= 250; id++)
                    {
                        idPicker.Items.Add(id.ToString());
                    }
                }
                // Each RS485 row starts with its own number as its id: row i gets index i-1, which
                // is the entry "i". For example, row 5 shows 5.
                for (int i = 1; i <= 32; i++)
                {
                    StackStart.FindByName<Picker>(ID_Name + i.ToString()).SelectedIndex = i - 1;
                }
                // Section pickers are cleared and refilled with 1 to 20 for the same reason as the
                // id pickers.
                for (int i = 1; i <= 32; i++)
                {
                    StackStart.FindByName<Picker>(SECTION_Name + i.ToString()).Items.Clear();
                }
                for (int i = 1; i <= 32; i++)
                {
                    Picker sectionPicker = StackStart.FindByName<Picker>(SECTION_Name + i.ToString());
                    for (int section = 1; section <= 20; section++)
                    {
                        sectionPicker.Items.Add(section.ToString());
                    }
                }
                // Every RS485 section starts at index 0, which is section 1.
                for (int i = 1; i <= 32; i++)
                {
                    StackStart.FindByName<Picker>(SECTION_Name + i.ToString()).SelectedIndex = 0;
                }

                // Wi-Fi row check boxes also start disabled. Auto_Fill_In_WiFi_Inverter enables
                // the rows it fills.
                for (int i = 1; i <= 20; i++)
                {
                    StackStart.FindByName<Xamarin.Forms.CheckBox>(Wifi_CheckBox_Name + i.ToString()).IsEnabled = false;
                }
                // Wi-Fi id pickers get the entries 1 to 250. No index is chosen here;
                // Auto_Fill_In_WiFi_Inverter sets row i to id i.
                for (int i = 1; i <= 20; i++)
                {
                    Picker wifiIdPicker = StackStart.FindByName<Picker>(Wifi_ID_Name + i.ToString());
                    for (int id = 1; id <= 250; id++)
                    {
                        wifiIdPicker.Items.Add(id.ToString());
                    }
                }
                for (int i = 1; i <= 20; i++)
                {
                    Picker wifiSectionPicker = StackStart.FindByName<Picker>(Wifi_SECTION_Name + i.ToString());
                    for (int section = 1; section <= 20; section++)
                    {
                        wifiSectionPicker.Items.Add(section.ToString());
                    }
                }
                // Every Wi-Fi section starts at index 0, which is section 1.
                for (int i = 1; i <= 20; i++)
                {
                    StackStart.FindByName<Picker>(Wifi_SECTION_Name + i.ToString()).SelectedIndex = 0;
                }

                // Hides each RS485 row and every control in it, so nothing shows until a search or
                // auto-fill makes a row visible.
                for (int i = 1; i <= 32; i++)
                {
                    StackStart.FindByName<StackLayout>(Stack_Name + i.ToString()).IsVisible = false;
                    StackStart.FindByName<Label>(Label_Name + i.ToString()).IsVisible = false;
                    StackStart.FindByName<Xamarin.Forms.CheckBox>(CheckBox_Name + i.ToString()).IsVisible = false;
                    StackStart.FindByName<Label>(SN_Name + i.ToString()).IsVisible = false;
                    StackStart.FindByName<Picker>(ID_Name + i.ToString()).IsVisible = false;
                    StackStart.FindByName<Picker>(SECTION_Name + i.ToString()).IsVisible = false;
                }
                // Hides all 20 Wi-Fi rows and their controls, password entries included.
                for (int i = 1; i <= 20; i++)
                {
                    StackStart.FindByName<StackLayout>(Wifi_Stack_Name + i.ToString()).IsVisible = false;
                    StackStart.FindByName<Label>(Wifi_Label_Name + i.ToString()).IsVisible = false;
                    StackStart.FindByName<Xamarin.Forms.CheckBox>(Wifi_CheckBox_Name + i.ToString()).IsVisible = false;
                    StackStart.FindByName<Label>(Wifi_SN_Name + i.ToString()).IsVisible = false;
                    StackStart.FindByName<Entry>(Wifi_PW_Name + i.ToString()).IsVisible = false;
                    StackStart.FindByName<Picker>(Wifi_ID_Name + i.ToString()).IsVisible = false;
                    StackStart.FindByName<Picker>(Wifi_SECTION_Name + i.ToString()).IsVisible = false;
                }

                // These calls hide the RS485 buttons and the retrofit parts, and leave the button
                // state to Reset_Btn_Fresh, whatever the XAML shows by default.
                Close_All_485_UI();
                Reset_Btn_Fresh();
                Close_All_RetroFit_Password_UI();
                Close_All_Retro_Fit_UI();
                // The constructor calls OnAppearing itself, so onestepWifiLoad runs once here.
                // Xamarin.Forms calls OnAppearing again whenever the page is shown, so the load
                // runs at least twice.
                OnAppearing();
            }
            catch (Exception)
            {
                // After a failure, the same hiding calls run again so that no partly filled panel
                // stays visible.
                Close_All_485_UI();
                Reset_Btn_Fresh();
                Close_All_RetroFit_Password_UI();
                Close_All_Retro_Fit_UI();
            }
        }

        /// <summary>
        /// Runs every time the page appears, and once more from the constructor.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Each appearance starts the Wi-Fi load again. Nothing here checks whether an earlier
            // load is still running.
            onestepWifiLoad();
        }

        /// <summary>Puts the texts of the chosen language on the buttons and labels.</summary>
        void Change_Language()
        {
            // The indices follow the list above the constructor minus one: 12 "Inverter" is the
            // title, 2 "Data Collector ID" is the block caption, 25 "Inv qty." and 26 "RS485 (Max
            // 32)" label the RS485 part, and 32 "WiFi" is the Wi-Fi title.
            Title = Lang_Output[12];
            Title_Block.Text = Lang_Output[2];
            // Both search buttons share index 0, and both set buttons share index 9 further down.
            Btn_Search_485.Text = Lang_Output[0];
            Btn_Search_WiFi.Text = Lang_Output[0];
            Btn_AutoID_rs485.Text = Lang_Output[3];
            ID_Num.Text = Lang_Output[25];
            Label_RS485.Text = Lang_Output[26];
            Title_WiFi.Text = Lang_Output[32];
            // The Wi-Fi column headings, in the order index, serial number, password, id and
            // section, come from indices 4, 5, 8, 6 and 7.
            Wifi_Label_ID.Text = Lang_Output[4];
            Wifi_Label_SN.Text = Lang_Output[5];
            Wifi_Label_PW.Text = Lang_Output[8];
            Wifi_Label_SetID.Text = Lang_Output[6];
            Wifi_Label_Session.Text = Lang_Output[7];
            Wifi_Label_AutoID.Text = Lang_Output[27];
            Btn_set_rs485.Text = Lang_Output[9];
            Btn_set_WiFi.Text = Lang_Output[9];
            Btn_Next.Text = Lang_Output[11];
        }

        /// <summary>The data collector's connection mode (register 101, low byte): 1 RS485, 2 Wi-Fi, 10 retrofit, 11 both; 255 when it does not answer.</summary>
        protected byte Get_Connection_Type()
        {
            try
            {
                // A new Modbus object is made for each call.
                Modbus modbus = new Modbus();
                // Reads one holding register, number 101, from unit 1. Function code 3 is the
                // standard Modbus read of holding registers.
                modbus.RecieveAndCheckd(1, 3, 101, 1);
                // Bytes 9 and 10 of the reply hold the register's two bytes, and byte 10 is the
                // lower one. Any exception, such as no link or a short reply, is caught below.
                return modbus.recievedata[10];
            }
            catch
            {
                // 255 stands for "no answer", so callers can tell a failed read apart from any
                // mode value.
                return 255;
            }
        }

        /// <summary>Whether the data collector reports any inverter connected (register 180, one bit per id).</summary>
        bool Is_Connected_To_Any_Inverter()
        {
            try
            {
                Modbus modbus = new Modbus();
                // Reads register 180 the same way as register 101 above.
                modbus.RecieveAndCheckd(1, 3, 180, 1);
                // Both bytes of the register are tested, so any set bit in either byte counts as a
                // connection. For example, bytes 0x00 and 0x04 give true, and 0x00 and 0x00 give
                // false.
                return modbus.recievedata[9] != 0 || modbus.recievedata[10] != 0;
            }
            catch
            {
                // A failed read counts as "no inverter connected", so callers cannot tell it apart
                // from an empty register.
                return false;
            }
        }

        /// <summary>The rows' check marks as 1 and 0 with a comma after each, as the lists here are written.</summary>
        string ToBitString(BitArray bits)
        {
            // Each bit adds a digit and a comma, so the text ends with a comma. For example, the
            // bits true, false, true give "1,0,1,". An empty BitArray gives "".
            string text = "";
            foreach (bool bit in bits)
                text += (bit ? "1" : "0") + ",";
            return text;
        }

        /// <summary>
        /// Disables the group and then each of its items one by one.
        /// </summary>
        void disableRadioGroup(BindableRadioGroup group)
        {
            group.IsEnabled = false;
            foreach (var item in group.Items)
                item.IsEnabled = false;
        }

        /// <summary>Lists the Wi-Fi inverters the phone joined during registration, checked, with their passwords and ids 1..n.</summary>
        void Auto_Fill_In_WiFi_Inverter()
        {
            // Shows the Wi-Fi part first, so the filled rows appear under a visible heading.
            Show_WiFi_Bar();
            // Only 20 Wi-Fi rows exist, so the loop stops at the smaller of 20 and the
            // serial-number count. Extra serial numbers are not shown, and rows beyond the count
            // keep whatever visibility they had.
            for (int i = 1; i <= WiFi_Control_Center.WiFi_Inverter_SN_List.Count && i <= 20; i++)
            {
                StackStart.FindByName<StackLayout>(Wifi_Stack_Name + i).IsVisible = true;
                StackStart.FindByName<Label>(Wifi_Label_Name + i).IsVisible = true;
                // The row's check box is enabled and ticked, so every inverter filled in here
                // starts selected.
                Xamarin.Forms.CheckBox check = StackStart.FindByName<Xamarin.Forms.CheckBox>(Wifi_CheckBox_Name + i);
                check.IsVisible = true;
                check.IsEnabled = true;
                check.IsChecked = true;
                Label sn = StackStart.FindByName<Label>(Wifi_SN_Name + i);
                sn.IsVisible = true;
                sn.Text = WiFi_Control_Center.WiFi_Inverter_SN_List[i - 1];
                Entry pw = StackStart.FindByName<Entry>(Wifi_PW_Name + i);
                pw.IsVisible = true;
                // The password list may be shorter than the serial-number list, and such a row
                // gets an empty password. For example, 3 serial numbers and 2 passwords leave row
                // 3's entry empty.
                pw.Text = i <= WiFi_Control_Center.WiFi_Inverter_PW_List.Count ? WiFi_Control_Center.WiFi_Inverter_PW_List[i - 1] : "";
                Picker id = StackStart.FindByName<Picker>(Wifi_ID_Name + i);
                id.IsVisible = true;
                // Row i gets index i-1 in a picker filled with 1 to 250, so its id is i. For
                // example, three inverters get ids 1, 2 and 3.
                id.SelectedIndex = i - 1;
                // The section picker is only made visible and keeps its current choice, which the
                // constructor set to section 1.
                StackStart.FindByName<Picker>(Wifi_SECTION_Name + i).IsVisible = true;
            }
        }

        /// <summary>Shows the RS485 part: its buttons, the quantity for auto id and the rows found so far.</summary>
        void Show_485_Bar()
        {
            // Shows only the RS485 buttons and the quantity picker. Row visibility is not changed
            // here.
            Btn_Search_485.IsVisible = true;
            Btn_AutoID_rs485.IsVisible = true;
            ID_Num.IsVisible = true;
            AutoID_picker.IsVisible = true;
            Btn_set_rs485.IsVisible = true;
        }

        /// <summary>Hides the RS485 part and its rows.</summary>
        void Close_All_485_UI()
        {
            Btn_Search_485.IsVisible = false;
            Btn_AutoID_rs485.IsVisible = false;
            ID_Num.IsVisible = false;
            AutoID_picker.IsVisible = false;
            Btn_set_rs485.IsVisible = false;
            // Hides the row containers for all 32 rows, but does not change the rows' check marks,
            // ids or sections.
            for (int i = 1; i <= 32; i++)
                StackStart.FindByName<StackLayout>(Stack_Name + i).IsVisible = false;
        }

        /// <summary>Shows the Wi-Fi part: its title, column names, auto id and buttons (Reset_Btn_Fresh hides it).</summary>
        void Show_WiFi_Bar()
        {
            // Shows only the Wi-Fi heading, column names, auto-id area and buttons. The rows are
            // made visible by Auto_Fill_In_WiFi_Inverter.
            SL_WiFi.IsVisible = true;
            Box_Title_WiFi_Up.IsVisible = true;
            Title_WiFi.IsVisible = true;
            Box_Title_WiFi_Down.IsVisible = true;
            Wifi_Label_ID.IsVisible = true;
            Wifi_Label_SN.IsVisible = true;
            Wifi_Label_PW.IsVisible = true;
            Wifi_Label_SetID.IsVisible = true;
            Wifi_Label_Session.IsVisible = true;
            SL_Wifi_AutoID.IsVisible = true;
            Btn_Search_WiFi.IsVisible = true;
            Btn_set_WiFi.IsVisible = true;
        }

        /// <summary>Locks the RS485 rows' check boxes: the list stands as the data collector keeps it.</summary>
        void Disable_All_485_UI()
        {
            // Changes only whether the boxes can be changed. Their ticks and visibility stay as
            // they were.
            for (int i = 1; i <= 32; i++)
                StackStart.FindByName<Xamarin.Forms.CheckBox>(CheckBox_Name + i).IsEnabled = false;
        }

        /// <summary>Locks the Wi-Fi rows' check boxes.</summary>
        void Disable_All_WiFi_UI()
        {
            // Same as Disable_All_485_UI, but for the 20 Wi-Fi rows.
            for (int i = 1; i <= 20; i++)
                StackStart.FindByName<Xamarin.Forms.CheckBox>(Wifi_CheckBox_Name + i).IsEnabled = false;
        }

        void CheckBox_rs485_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Ticking the RS485 box shows its controls, and clearing it hides them with all the
            // RS485 rows.
            if (CheckBox_rs485.IsChecked)
                Show_485_Bar();
            else
                Close_All_485_UI();
        }

        void CheckBox_WiFi_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Ticking the Wi-Fi box shows the Wi-Fi part. Clearing it calls Reset_Btn_Fresh.
            if (CheckBox_WiFi.IsChecked)
                Show_WiFi_Bar();
            else
                Reset_Btn_Fresh();
        }

        void Retro_Fit_Enable_RatioGroup_CheckedChanged(object sender, int e)
        {
            // The chosen item index e is not read. UI_Check_DC1_Retro_fit_Enable is called on
            // every change of the choice.
            UI_Check_DC1_Retro_fit_Enable();
        }
    }

    /// <summary>Data collector registers written by this page: the block (132) and the connection mode (101, 2 = Wi-Fi).</summary>
    public enum SetData
    {
        /// <summary>
        /// 132 is the register number carried by this member.
        /// </summary>
        Language = 132,
        /// <summary>
        /// 101 is the same register that Get_Connection_Type reads.
        /// </summary>
        WIFI_Connection_ID = 101,
    }
}
