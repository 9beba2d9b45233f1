/*
 * Builds the grid-settings page and labels it in one of five languages. The constructor first
 * creates the XAML controls and records this page in shared Global navigation state. It then uses
 * Global.LanguageSet to fill Lang_Output with a 142-entry label table and Lang_Display with a
 * five-entry alert table, both through FunctionTable.CopyString. Change_Language reads Lang_Output
 * purely by position and writes each slot into a label, into the active-power picker or into the
 * page title. Last, the same language code picks the image file for each section header, so labels
 * need the chosen table and both steps need the controls InitializeComponent creates.
 */
namespace Modbusbutton3
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using Xamarin.Forms;
	using System.Net.Http;
    using OxyPlot;
    using OxyPlot.Axes;
    using OxyPlot.Series;
    using ModernHttpClient;
    using Plugin.Geolocator;
    using Plugin.Geolocator.Abstractions;
    using Plugin.Connectivity;

    using Newtonsoft.Json;
    using System.Net.Sockets;


    using XLabs.Forms;
    using XLabs;
    using XLabs.Ioc;


    using Plugin.Settings;
    using Plugin.Settings.Abstractions;


    using Rg.Plugins.Popup.Services;
    using Rg.Plugins.Popup.Extensions;
    using Rg.Plugins.Popup.Pages;


    using Xamarin.Forms;


    public partial class SettingPage : ContentPage
	{

        /// <summary>
        /// Every language table is indexed by position, not by key: the constructor copies one
        /// table into Lang_Output, so slot N must mean the same label in all five tables. Inserting
        /// or removing an entry shifts every later index in that table only and mislabels the
        /// screen. The trailing entries have no index comments but continue the count from 131 to
        /// 141, giving 142 entries in all. Labels such as "Mode :" (39, 82, 126) and "Recovery Time
        /// (S):" (83, 106, 118) repeat on purpose as separate slots, so each section keeps its own
        /// index and each language can word it differently.
        /// </summary>
        public String[] Lang_EN = {
            "AC VOLTAGE PROTECTION",//0
            "AC FREQUENCY PROTECTION",//1
            "ACTIVE POWER CONTROL",//2
            "REACTIVE POWER CONTROL",//3
            "V AC High Disconnect (V):",//4
            "V AC High Disconnect - Time (sec):",//5
            "V AC High Connect (V):",//6
            "V AC High Disconnect delayed (V):",//7
            "V AC High Disconnect delayed - Time (sec):",//8
            "V AC High Connect delayed (V):",//9
            "V AC High Disconnect delayed 2 (V):",//10
            "V AC High Disconnect delayed 2 - Time (sec):",//11
            "V AC High Connect delayed 2 (V):",//12
            "V AC Low Disconnect (V) :",//13
            "V AC Low Disconnect - Time (sec) :",//14
            "V AC Low Connect (V) :",//15
            "V AC Low Disconnect delayed (V) :",//16
            "V AC Low Disconnect delayed - Time (sec) :",//17
            "V AC Low Connect delayed (V) :",//18
            "F High Disconnect (Hz) :",//19
            "F High Disconnect - Time (sec):",//20
            "F High Connect (Hz):",//21
            "F High Disconnect delayed (Hz):",//22
            "F High Disconnect delayed - Time (sec):",//23
            "F High Connect delayed (Hz):",//24
            "F Low Disconnect (Hz) :",//25
            "F Low Disconnect - Time (sec) :",//26
            "F Low Connect (Hz) :",//27
            "F Low Disconnect delayed (Hz) :",//28
            "F Low Disconnect delayed - Time (sec) :",//29
            "F Low Connect delayed (Hz) :",//30
            "Active Power Limitation :",//31
            "Set Point (%):",//32
            "Active Power Ramp-up Gradient (%/min) :",//33
            "Controlling the Active Power via the Grid Frequency :",//34
            "Gradient (%/Hz) :",//35
            "Start Frequency (Hz) :",//36
            "Stop Frequency (Hz) :",//37
            "Recovery Frequency (Hz) :",//38
            "Mode :",//39
            "cos phi :",//40,
            "Upper cos phi:",//41,
            "Lower cos phi:",//42,
            "Constant Reactive Power Q (%) :",//43
            "Q_Vmin(%) :",//44
            "Q_Vmax(%) :",//45
            "V_max (V) :",//46
            "V_min (V) :",//47
            "Lower limit(V) :",//48
            "Upper limit(V) :",//49
            "Lock-in Power (%) :",//50
            "Lock-out Power (%) :",//51
            "Grid Settings",//52
            "Wi-Fi settings are being reset",//53
            "Disabled",//54
            "Limit via rated power",//55
            "Limit via current power",//56
            "Constant cos phi",//57
            "Cos phi via Active Power",//58
            "Constant Reactive Power",//59
            "Q(V) Reactive power via Grid Voltage",//60
            "The settings for the voltage protection have been updated!",//61
            "The settings for the frequency protection have been updated!",//62
            "The settings for the active power control have been updated!",//63
            "The reactive power control settings have been updated!",//64
            "Format Error",//65
            "Error",//66
            "OFFLINE",//67,
            "Error,Range:80~100",//68
            "Error,Range:0~60",//69
            "Error,Range:0~53",//70
            "Reload successful",//71
            "Data transmission error",//72
            "Inverter reset successful",//73
            "Wi-Fi reset successful",//74
            "Wi-Fi settings successfully reset. Now disconnect the inverter from ALL AC and DC power sources and then perform the commissioning procedure again.",//75
            "Control of cos phi via mains voltage, cos phi (U)",//76
            "Power Type :",//77
            "Hysteresis (V):",//78
            "Delay Time (S):",//79
            "P(U) Setting successful",//80
            "P(U)",//81
            "Mode :",//82
            "Recovery Time (S):",//83
            "Lock-in Power(%) :",//84
            "Lock-out Power(%) :",//85
            "Lock-in Voltage (V):",//86
            "Lock-out Voltage (V):",//87
            "Start Voltage (V):",//88
            "Stop Voltage (V):",//89
            "Pend :",//90
            "V recover :",//91
            "PRUVR Start Voltage (V):",//92
            "PRUVR Stop Voltage (V):",//93
            "PRUVR Pend :",//94
            "Install Setting",//95
            "Clear BT Fault",//96
            "Grid Settings - Connection",//97
            "Dry Contact 1",//98
            "Maximum Power (W):",//99
            "Export Battery Log :",//100
            "Clear BT Fault :",//101
            "Grid tie/Standalone Mode :",//102
            "External Control :",//103
            "Reconnection Time (S):",//104
            "Statism (%):",//105
            "Recovery Time (S):",//106
            "Lower Power (%):",//107
            "Upper Power (%):",//108
            "Lock-in Voltage (V):",//109
            "Lock-out Voltage (V):",//110
            "Delay Time (S):",//111
            "[OFR]",//112
            "Response Delay (S):",//113
            "[UFR]",//114
            "Gradient (%):",//115
            "Frequency Start (Hz):",//116
            "Frequency Recovery (Hz):",//117
            "Recovery Time (S):",//118
            "P-F Control(UFR) :",//119
            "V AC Low Disconnect delayed 2 (V) :",//120
            "V AC Low Disconnect delayed 2 - Time (sec) :",//121
            "V AC Low Connect delayed 2 (V) :",//122
            "K factor (%):",//123
            "FRT",//124
            "[HVRT MODE]",//125
            "Mode :",//126,
            "V1 (V):",//127,
            "V2 (V):",//128,
            "T1 Time (S):",//129,
            "T2 Time (S):",//130,
            "Q(U)-CurveB",
            "Q(U)-ClassB",
            "Q(U)-ClassC",
            "Upper limit Qi",
            "Lower limit Qs",
            "Vmin",
            "Vmax",
            "V1",
            "V2",
            "Lock-in Power",
            "Lock-out Power"
        };
        /// <summary>
        /// Must keep exactly the same length and order as Lang_EN. From slot 57 onward many entries
        /// are still English text; they still occupy their slots so the later indexes line up with
        /// the other tables.
        /// </summary>
        public String[] Lang_CH = {
            "電壓設定",//0
            "頻率設定",//1
            "有效功率控制",//2
            "虛功控制",//3
            "過高壓跳脫(V)",//4
            "過高壓跳脫時間(S)",//5
            "過高壓回復(V)",//6
            "過高壓跳脫 Slow (V)",//7
            "過高壓跳脫 Slow T (S):",//8
            "過高壓回復 Slow (V):",//9
            "過高壓跳脫 Slow 2 (V):",//10
            "過高壓跳脫 Slow T 2 (S):",//11
            "過高壓回復 Slow 2 (V):",//12
            "欠電壓跳脫 (V) :",//13
            "欠電壓跳脫 T (S) :",//14
            "欠電壓回復 (V) :",//15
            "欠電壓跳脫 Slow (V) :",//16
            "欠電壓跳脫 Slow T (S) :",//17
            "欠電壓回復 Slow (V) :",//18
            "過高頻率跳脫 (Hz) :",//19
            "過高頻率跳脫 T (S):",//20
            "過高頻率回復 (Hz):",//21
            "過高頻率跳脫 Slow (Hz):",//22
            "過高頻率跳脫 Slow T (S):",//23
            "過高頻率回復 Slow (Hz):",//24
            "欠頻率跳脫 (Hz) :",//25
            "欠頻率跳脫 T (S) :",//26
            "欠頻率回復 (Hz) :",//27
            "欠頻率跳脫 Slow (Hz) :",//28
            "欠頻率跳脫 Slow T (S) :",//29
            "欠頻率回復 Slow (Hz) :",//30
            "PM 模式 :",//31
            "PM (%):",//32
            "上升功率 (%) :",//33
            "PF 模式 :",//34
            "梯度 (%) :",//35
            "F 起始 (Hz) :",//36
            "F 停止 (Hz) :",//37
            "F 恢復 (Hz) :",//38
            "模式 :",//39
            "cos (Φ) :",//40,
            "上限 (%):",//41,
            "下限  (%):",//42,
            "修正 Q (%) :",//43
            "上限(%) :",//44
            "下限 (%) :",//45
            "最大電壓 (V) :",//46
            "最小電壓 (V) :",//47
            "電壓下限 (V) :",//48
            "電壓上限 (V) :",//49
            "鎖定電源 (%) :",//50
            "解鎖電源 (%) :",//51
            "整定值",//52
            "恢復WiFi預設值",//53
            "關閉",//54
            "依額定功率限制",//55
            "依目前功率限制",//56
            "Constant cos phi",//57
            "Cos phi via Active Power",//58,
            "Constant Reactive Power",//59,
            "Q(V) Reactive power via Grid Voltage",//60
            "The settings for the voltage protection have been updated!",//61
            "The settings for the frequency protection have been updated!",//62
            "The settings for the active power control have been updated!",//63
            "The reactive power control settings have been updated!",//64
            "Format Error",//65
            "Error",//66
            "OFFLINE",//67,
            "Error,Range:80~100",//68
            "Error,Range:0~60",//69
            "Error,Range:0~53",//70
            "Reload Success",//71
            "Data transmission error",//72
            "Inverter Reset Success",//73
            "WiFi Reset Success",//74
            "WIFI reset successfully. You MUST disconnect the power of DC and AC sides and then you can process the inverter commission again.",//75
            "Control of cos phi via mains voltage, cos phi (U)",//76
            "Power Type :",//77
            "Hysteresis (V):",//78
            "Delay Time (S):",//79
            "P(U) Setting successful",//80
            "P(U)",//81
            "Mode :",//82
            "Recovery Time (S):",//83
            "Lock-in Power(%) :",//84
            "Lock-out Power(%) :",//85
            "Lock-in Voltage (V):",//86
            "Lock-out Voltage (V):",//87
            "Start Voltage (V):", //88
            "Stop Voltage (V):",//89
            "Pend :", //90
            "V recover :",//91
            "PRUVR Start Voltage (V):",//92
            "PRUVR Stop Voltage (V):",//93
            "PRUVR Pend :",//94
            "Install Setting",//95
            "Clear BT Fault",//96
            "Grid Settings - Connection",//97
            "Dry Contact 1",//98
            "Maximum Power (W):",//99
            "Export Battery Log :",//100
            "Clear BT Fault :",//101
            "Grid tie/Standalone Mode :",//102
            "External Control :",//103
            "Reconnection Time (S):",//104
            "Statism (%):",//105
            "Recovery Time (S):",//106
            "Lower Power (%):",//107
            "Upper Power (%):",//108
            "Lock-in Voltage (V):",//109
            "Lock-out Voltage (V):",//110
            "Delay Time (S):",//111
            "[OFR]",//112
            "Response Delay (S):",//113
            "[UFR]",//114
            "Gradient (%):",//115
            "Frequency Start (Hz):",//116
            "Frequency Recovery (Hz):",//117
            "Recovery Time (S):",//118
            "P-F Control(UFR) :",//119
            "U Low Off Slow 2 (V) :",//120
            "U Low Off Slow T 2 (S) :",//121
            "U Low On Slow 2 (V) :",//122
            "K factor (%):",//123
            "FRT",//124
            "[HVRT MODE]",//125
            "Mode :",//126,
            "V1 (V):",//127,
            "V2 (V):",//128,
            "T1 Time (S):",//129,
            "T2 Time (S):",//130,
            "Q(U)-CurveB",
            "Q(U)-ClassB",
            "Q(U)-ClassC",
            "Upper limit Qi",
            "Lower limit Qs",
            "Vmin",
            "Vmax",
            "V1",
            "V2",
            "Lock-in Power",
            "Lock-out Power"
        };
        /// <summary>
        /// Same 142-slot layout as Lang_EN. The "Fault Ride Through (FRT)" entry has no index
        /// comment but is still slot 124, and the unnumbered entries after slot 130 continue from
        /// 131.
        /// </summary>
        public String[] Lang_DE = {
            "AC-SPANNUNGSSCHUTZ",//0
            "AC-FREQUENZSCHUTZ",//1
            "WIRKLEISTUNGSREGELUNG",//2
            "BLINDLEISTUNGSKONTROLLE",//3
            "U AC Hoch - Trennen (V):",//4
            "Zeit für 'U AC Hoch - Trennen' (sec):",//5
            "U AC Hoch - Verbinden (V):",//6
            "U AC Hoch - Trennen - verzögert (V):",//7
            "Zeit für 'U AC Hoch - Trennen - verzögert' (sec):",//8
            "U AC Hoch - Verbinden - verzögert (V):",//9
            "U AC Hoch - Trennen - verzögert 2  (V):",//10
            "Zeit für 'U AC Hoch - Trennen - verzögert 2' (sec):",//11
            "U AC Hoch - Verbinden - verzögert 2 (V):",//12
            "U AC Tief - Trennen (V):",//13
            "Zeit für 'U AC Tief - Trennen' (sec)",//14
            "U AC Tief - Verbinden (V):",//15
            "U AC Tief - Trennen - verzögert  (V):",//16
            "Zeit für 'U AC Tief - Trennen - verzögert' (sec):",//17
            "U AC Tief - Verbinden - verzögert (V):",//18
            "F AC Hoch - Trennen (Hz):",//19
            "Zeit für 'F AC Hoch - Trennen' (sec):",//20
            "F AC Hoch - Verbinden (Hz):",//21
            "F AC Hoch - Trennen - verzögert (Hz):",//22
            "Zeit für 'F AC Hoch - Trennen - verzögert' (sec):",//23
            "F AC Hoch - Verbinden - verzögert (Hz):",//24
            "F AC Tief - Trennen (Hz):",//25
            "Zeit für 'F AC Tief - Trennen' (sec):",//26
            "F AC Tief - Verbinden (Hz):",//27
            "F AC Tief - Trennen - verzögert (Hz):",//28
            "Zeit für 'F AC Tief - Trennen - verzögert' (sec):",//29
            "F AC Tief - Verbinden - verzögert (Hz):",//30
            "Wirkleistungsbegrenzung:",//31
            "Grenzwert (%):",//32
            "Wirkleistungsanstieg (Gradient) (%/min):",//33
            "Regelung der Wirkleistung über die Netzfrequenz:",//34
            "Gradient (%/Hz) :",//35
            "Startfrequenz (Hz) :",//36
            "Stoppfrequenz (Hz) :",//37
            "Wiederherstellungsfrequenz (Hz) :",//38
            "Modus:",//39
            "Cos phi:",//40,
            "Oberer cos phi:",//41,
            "Untere cos phi:",//42,
            "Konstante Blindleistung Q (%) :",//43
            "Oberer Grenzwert (%) :",//44
            "Unterer Grenzwert (%):",//45
            "U_max (V):",//46
            "U_min (V):",//47
            "Unterer Grenzwert (V):",//48
            "Oberer Grenzwert (V):",//49
            "Lock-in Leistung (%):",//50
            "Lock-out Leistung (%):",//51
            "NETZEINSTELLUNGEN",//52
            "WLAN (Wi-Fi)-Einstellungen werden zurückgesetzt",//53
            "Deaktiviert",//54
            "Begrenzung der Wirkleistung im Bezug auf die maximale Leistung des Wechselrichters (%)",//55
            "Begrenzung der Wirkleistung im Bezug auf die im PV-Feld aktuell verfügbare maximale Leistung",//56
            "Konstanter cos phi",//57
            "Cos phi über Wirkleistung",//58,
            "Konstante Blindleistung",//59,
            "Blindleistung über Netzspannung Q(V)",//60
            "Die Einstellungen für den Spannungsschutz wurden aktualisiert!",//61
            "Die Einstellungen für den Fequenzschutz wurden aktualisiert!",//62
            "Die Einstellungen für den Wirkleistungsregelung wurden aktualisiert!",//63
            "Die Einstellungen für den Blindleistungskontrolle wurden aktualisiert!",//64
            "Format-Fehler",//65
            "Fehler",//66
            "OFFLINE",//67,
            "Fehler. Bereich: 80~100",//68
            "Fehler. Bereich: 0~60",//69
            "Fehler. Bereich: 0~53",//70
            "Neuladen erfolgreich",//71
            "Datenübertragungsfehler",//72
            "Zurücksetzen des Wechselrichters erfolgreich",//73
            "Zurücksetzen der WLAN (Wi-Fi)-Einstellungen erfolgreich",//74
            "WLAN (Wi-Fi)-Einstellungen erfolgreich zurückgesetzt. Trennen Sie den Wechselrichter jetzt von allen AC- und DC-Spannungsquellen und führen Sie anschließend die Inbetriebnahme erneut durch.",//75
            "Regelung cos phi über Netzspannung, cos phi (U)",//76
            "Leistungstyp :",//77
            "Hysterese (V):",//78
            "Verzögerungszeit (S):",//79
            "P(U) Einstellung erfolgreich",//80
            "P(U)",//81
            "Modus :",//82
            "Wiederherstellungszeit (S) :",//83
            "Wirkleistungsschwelle für Aktivierung (%) :",//84
            "Wirkleistungsschwelle für Deaktivierung (%) :",//85
            "Lock-in Spannung (V) :",//86
            "Lock-out Spannung (V) :",//87
            "Startspannung (V):", //88
            "Stoppspannung (V):",//89
            "Abschalt-Leistungsstufe :", //90
            "Wiederherstellungsspannung :",//91
            "PRUVR Startspannung (V):",//92
            "PRUVR Stoppspannung (V):",//93
            "PRUVR Abschalt-Leistungsstufe :",//94
            "Installationseinstellungen",//95
            "Batteriefehler zurücksetzen",//96
            "Netzeinstellungen - Verbindung",//97
            "Relais 1 (Potenzialfreie Kontakte)",//98
            "Maximale Leistung (W):",//99
            "Batterieprotokoll exportieren :",//100
            "Batteriefehler zurücksetzen :",//101
            "Netzanbindung/Standalone-Modus :",//102
            "Externe Steuerung :",//103
            "Wiederverbindungszeit (S):",//104
            "Statism (%):",//105
            "Wiederherstellungszeit (S):",//106
            "Untere Grenze für Wirkleistung (%):",//107
            "Obere Grenze für Wirkleistung (%):",//108
            "Lock-in Spannung (V):",//109
            "Lock-out Spannung (V):",//110
            "Verzögerungszeit (S):",//111
            "[Überfrequenz-Bereich - OFR]",//112
            "Ansprechverzögerung (S):",//113
            "[Unterfrequenz-Bereich - UFR]",//114
            "Gradient (%):",//115
            "Startfrequenz (Hz):",//116
            "Wiederherstellungsfrequenz (Hz):",//117
            "Wiederherstellungszeit (S):",//118
            "Regelung der Wirkleistung über die Netzspannung (Unterfrequenz) :",//119
            "U AC Tief - Trennen - verzögert 2 (V) :",//120
            "Zeit für 'U AC Tief - Trennen - verzögert 2' (S) :",//121
            "U AC Tief - Verbinden - verzögert 2 (V) :",//122
            "K-Faktor (%):",//123
            "Fault Ride Through (FRT)",
            "[HVRT MODUS]",//125
            "Modus :",//126,
            "V1 (V):",//127,
            "V2 (V):",//128,
            "Zeit T1 (S):",//129,
            "Zeit T2 (S):",//130,
            "Q(U)-Kurve B",
            "Q(U)-Klasse B",
            "Q(U)-Klasse C",
            "Obere Grenze Qi",
            "Untere Grenze Qs",
            "Umin",
            "Umax",
            "U1",
            "U2",
            "Wirkleistungsschwelle für Aktivierung",
            "Wirkleistungsschwelle für Deaktivierung"
        };
        /// <summary>
        /// Same 142-slot layout as Lang_EN. Slot 124 has no index comment but still sits at
        /// position 124, and the unnumbered tail continues from 131.
        /// </summary>
        public String[] Lang_FR = {
            "PROTECTION DE TENSION AC",//0
            "PROTECTION DE FRÉQUENCE AC",//1
            "CONTRÔLE DE LA PUISSANCE ACTIVE",//2
            "CONTRÔLE DE LA PUISSANCE REACTIVE",//3
            "U AC Haut de déconnexion (V):",//4
            "U AC Haut de déconnexion / Temps (sec):",//5
            "U AC Haut de connexion (V):",//6
            "U AC Haut de déconnexion retardée (V) :",//7
            "U AC Haut de déconnexion retardée / Temps (sec) :",//8
            "U AC Haut de connexion retardée (V) :",//9
            "U AC Haut de déconnexion 2 retardée (V) :",//10
            "U AC Haut de déconnexion 2 retardée / Temps  (sec) :",//11
            "U AC Haut de connexion 2 retardée (V) :",//12
            "U AC Bas de déconnexion (V) :",//13
            "U AC Bas de déconnexion / Temps (sec) :",//14
            "U AC Bas  de connexion (V) :",//15
            "U AC Bas de déconnexion retardée (V) :",//16
            "U AC Bas de déconnexion retardée / Temps (sec) :",//17
            "U AC Bas de connexion retardée (V) :",//18
            "F AC Haut  de déconnexion (Hz) :",//19
            "F AC Haut de déconnexion / Temps (sec) :",//20
            "F AC Haut de connexion (Hz) :",//21
            "F AC Haut de déconnexion retardée (Hz) :",//22
            "F AC Haut de déconnexion retardée / Temps (sec) :",//23
            "F AC Haut de connexion retqrdée (Hz) :",//24
            "F AC Bas de déconnexion (Hz) :",//25
            "F AC Bas de déconnexion / Temps (sec) :",//26
            "F AC Bas de connexion (Hz) :",//27
            "F AC Bas de déconnexion retardée (Hz) :",//28
            "F AC Bas de déconnexion retardée / Temps (sec) :",//29
            "F AC Bas de connexion retardée  (Hz) :",//30
            "Limitation de la puissance active:",//31
            "Limitation de puis. active en (%):",//32
            "Limitation de la vitesse d'augmentation de la puissance active (gradient) (%/min):",//33
            "Limitation de puissance en fonction de la fréquence:",//34
            "Gradiant (%/Hz):",//35
            "Fréquence de début (Hz) :",//36
            "Fréquence d'arrêt (Hz) :",//37
            "Fréquence de rédémarage (Hz) :",//38
            "Mode :",//39
            "Cos phi (-0.8 ; +0.8) :",//40,
            "Cos phi à puis. élevée  (-0.8 ; +0.8) :",//41,
            "Cos phi à puis. Basse (-0.8 ; +0.8) :",//42,
            "Puissance réactive constante Q (%) :",//43
            "Q Umax (%):",//44
            "Q Umin (%):",//45
            "Umax (V):",//46
            "Umin (V):",//47
            "Seuil inf. de zone morte (V) :",//48
            "Seuil sup. de zone morte (V) :",//49
            "Puis.de verrouillage de la fonction (%) :",//50
            "Puis. de déverrouillage de la fonction (%) :",//51
            "PARAMÈTRES RESEAU",//52
            "Les paramètres Wi-Fi sont en cours de réinitialisation",//53
            "Désactivé",//54
            "Limitation en réf. à Puis. max de l'onduleur (%)",//55
            "Limitation en réf. à Puis. disponible sur champ PV  (%)",//56
            "Cos phi constant",//57
            "Cos phi en fonction de la puissance active",//58,
            "Puissance réactive constante",//59,
            "Puissane réactive en fonction de la tension du réseau Q(V)",//60
            "Les réglages de protection liés à la  tension ont été mis à jour !",//61
            "Les réglages de protection liés à la fréquence ont été mis à jour !",//62
            "Les réglages de contrôle de la puissance active ont été mis à jour !",//63
            "Les réglages de contrôle de la puissance réactive ont été mis à jour !",//64
            "Erreur de format",//65
            "Erreur",//66
            "OFFLINE",//67,
            "Erreur. Plage : 80~100",//68
            "Erreur. Plage : 0~60",//69
            "Erreur. Plage : 0~53",//70
            "Rechargement réussi",//71
            "Erreur de transmission de données",//72
            "Réinitialisation de l'onduleur réussie",//73
            "Réinitialisation du Wi-Fi réussie",//74
            "Les paramètres Wi-Fi ont été réinitialisés avec succès. Débranchez maintenant l'onduleur de TOUTES les sources d'alimentation AC et DC, puis recommencez la procédure de mise en service.",//75
            "Contrôle du cos phi via la tension secteur, cos phi (U)",//76
            "Type de puissance :",//77
            "Hystérésis (V):",//78
            "Temps de retard (S):",//79
            "Règlage de P(U) réussi",//80
            "P(U)",//81
            "Mode :",//82
            "Temps de redémarage (S) :",//83
            "Seuil de P. active d'activation (%) :",//84
            "Seuil de P. active de désactivation (%) :",//85
            "Seuil de Tension d'activation (V) :",//86
            "Seuil de Tension de désactivation (V) :",//87
            "Tension de démarrage (V):", //88
            "Tension d'arrêt (V):",//89
            "Niveau de puissance d'arrêt :", //90
            "Tension de restauration :",//91
            "PRUVR Tension de démarrage (V):",//92
            "PRUVR d'arrêt (V):",//93
            "PRUVR Niveau de puissance d'arrêt :",//94
            "Réglages d'installation",//95
            "Effacer les données liées à la batterie",//96
            "Réglages de réseau - Connexion",//97
            "Relais1 (contact sec)",//98
            "Puissance maximale (W):",//99
            "Exportation des données liées à la batterie :",//100
            "Effacer les données liées à la batterie :",//101
            "Connexion au réseau / mode autonome :",//102
            "Contrôle externe :",//103
            "Temps reconnexion (S):",//104
            "Statisme (%):",//105
            "Temps de redémarage (S):",//106
            "Limite inférieure de la puissance active (%):",//107
            "Limite supérieure de la puissance active (%):",//108
            "Seuil de Tension d'activation (V):",//109
            "Seuil de Tension de désactivation (V):",//110
            "Temps de retard (S):",//111
            "[Plage de fréquences hautes - OFR] ",//112
            "Délai de réponse (S):",//113
            "[Plage de fréquences basses - UFR]",//114
            "Gradient (%):",//115
            "Fréquence de démarrage (Hz):",//116
            "Fréquence de recouvrement (Hz):",//117
            "Temps de redémarage (S):",//118
            "Contrôle de la puissance active via la tension du réseau (sous-fréquence) :",//119
            "U AC Bas de déconnexion 2 retardée (V) :",//120
            "U AC Bas de déconnexion 2 retardée / Temps (S) :",//121
            "U AC Bas de connexion 2 retardée (V) :",//122
            "Facteur K (%):",//123
            "Fault Ride Through (FRT)",
            "[HVRT MODE]",//125
            "Mode :",//126,
            "V1 (V):",//127,
            "V2 (V):",//128,
            "Temps T1 (S):",//129,
            "Temps T2 (S):",//130,
            "Q(U)-Courbe B",
            "Q(U)-Classe B",
            "Q(U)-Classe C",
            "Limite supérieure Qi",
            "Limite inférieure Qs",
            "Umin",
            "Umax",
            "U1",
            "U2",
            "Seuil de P. active d'activation",
            "Seuil de P. active de désactivation"
        };
        /// <summary>
        /// Same 142-slot layout as Lang_EN. Many slots from 7 onward keep English or mixed text;
        /// they are still required as placeholders so every later index matches. The blank line
        /// before the closing brace adds no element.
        /// </summary>
        public String[] Lang_JP = {
            "系統電圧設定",//0
            "系統周波数設定",//1
            "有効電力制御設定",//2
            "進相無効電力制御設定",//3
            "系統過電圧(OVR)(V):",//4
            "OVR整定時間(S):",//5
            "系統過電圧復帰値(V):",//6
            "U High Off Slow (V):",//7
            "U High Off Slow T (S):",//8
            "U High On Slow (V):",//9
            "U High Off Slow 2 (V):",//10
            "U High Off Slow T 2 (S):",//11
            "U High On Slow 2 (V):",//12
            "系統不足電圧（UVR)(V) :",//13
            "UVR整定時間(S) :",//14
            "系統不足電圧復帰値(V) :",//15
            "U Low Off Slow (V):",//16
            "U Low Off Slow T (S) :",//17
            "U Low On Slow (V) :",//18
            "系統過周波数(OFR)(Hz) :",//19
            "OFR整定時間(S) :",//20
            "系統周波数上昇復帰値(Hz):",//21
            "系統過周波数(OFR Slow) :",//22
            "OFR整定時間(Slow) :",//23
            "系統周波数上昇復帰値(Slow) :",//24
            "系統不足周波数(UFR)(Hz) :",//25
            "UFR整定時間(S) :",//26
            "系統周波数低下復帰値(Hz) :",//27
            "F Low Off Slow (Hz) :",//28
            "F Low Off Slow T (S) :",//29
            "F Low On Slow (Hz) :",//30
            "有効電力制限モード :",//31
            "固定電力制限(%):",//32
            "電力変化率の制限(%) :",//33
            "有効電力制限対周波数 :",//34
            "勾配 (%) :",//35
            "F開始 (Hz) :",//36
            "F停止 (Hz) :",//37
            "F回復 (Hz) :",//38
            "モード :",//39
            "力率 (Φ) :",//40,
            "上限 (%):",//41,
            "下限 (%):",//42,
            "固定無効電力Q (%) :",//43
            "上限(%) :",//44
            "下限(%) :",//45
            "V_max (V) :",//46
            "V_min (V) :",//47
            "V 下限 (V) :",//48
            "V 上限 (V) :",//49
            "ロックインパワー (%) :",//50
            "Power をロックアウトする (%) :",//51
            "系統電圧・周波数設定",//52
            "WIFI初期値に戻り",//53
            "Disabled",//54
            "Limitation of the active power limitation in relation to maximum inverter power (%)",//55
            "Limitation of the active power in relation to the currently available maximum power in the PV field",//56
            "Constant cos phi",//57
            "Cos phi via Active Power",//58,
            "Constant Reactive Power",//59,
            "Reactive power via Grid Voltage Q(V)",//60
            "The settings for the voltage protection have been updated!",//61
            "The settings for the frequency protection have been updated!",//62
            "The settings for the active power control have been updated!",//63
            "The reactive power control settings have been updated!",//64
            "Format Error",//65
            "Error",//66
            "OFFLINE",//67,
            "Error,Range:80~100",//68
            "Error,Range:0~60",//69
            "Error,Range:0~53",//70
            "Reload Success",//71
            "Data transmission error",//72
            "Inverter Reset Success",//73
            "WiFi Reset Success",//74
            "WIFI reset successfully. You MUST disconnect the power of DC and AC sides and then you can process the inverter commission again.",//75
            "Control of cos phi via mains voltage, cos phi (U)",//76
            "Power Type :",//77
            "Hysteresis (V):",//78
            "Delay Time (S):",//79
            "P(U) Setting successful",//80
            "P(U)",//81
            "Mode :",//82
            "Recovery Time (S):",//83
            "Lock-in Power(%) :",//84
            "Lock-out Power(%) :",//85
            "Lock-in Voltage (V):",//86
            "Lock-out Voltage (V):",//87
            "Start Voltage (V):", //88
            "Stop Voltage (V):",//89
            "Pend :", //90
            "V recover :",//91
            "PRUVR Start Voltage (V):",//92
            "PRUVR Stop Voltage (V):",//93
            "PRUVR Pend :",//94
            "Install Setting",//95
            "Clear BT Fault",//96
            "Grid Settings - Connection",//97
            "Dry Contact 1",//98
            "Maximum Power (W):",//99
            "Export Battery Log :",//100
            "Clear BT Fault :",//101
            "Grid tie/Standalone Mode :",//102
            "External Control :",//103
            "Reconnection Time (S):",//104
            "Statism (%):",//105
            "Recovery Time (S):",//106
            "Lower Power (%):",//107
            "Upper Power (%):",//108
            "Lock-in Voltage (V):",//109
            "Lock-out Voltage (V):",//110
            "Delay Time (S):",//111
            "[OFR]",//112
            "Response Delay (S):",//113
            "[UFR]",//114
            "Gradient (%):",//115
            "Frequency Start (Hz):",//116
            "Frequency Recovery (Hz):",//117
            "Recovery Time (S):",//118
            "P-F Control(UFR) :",//119
            "U Low Off Slow 2 (V) :",//120
            "U Low Off Slow T 2 (S) :",//121
            "U Low On Slow 2 (V) :",//122
            "K factor (%):",//123
            "FRT",//124
            "[HVRT MODE]",//125
            "Mode :",//126,
            "V1 (V):",//127,
            "V2 (V):",//128,
            "T1 Time (S):",//129,
            "T2 Time (S):",//130,
            "Q(U)-CurveB",
            "Q(U)-ClassB",
            "Q(U)-ClassC",
            "Upper limit Qi",
            "Lower limit Qs",
            "Vmin",
            "Vmax",
            "V1",
            "V2",
            "Lock-in Power",
            "Lock-out Power"

        };

        /// <summary>
        /// Alert texts are looked up by index as well, in the five-slot layout shared by all the
        /// DisplayAlert tables. Slots 0 to 2 hold no text and only keep the two messages at indexes
        /// 3 and 4. Slot 3 tells the user that failed items appear in red, and slot 4 precedes the
        /// jump to the inverter connection page.
        /// </summary>
        public String[] Lang_EN_DisplayAlert = {
            "",//0
            "",//1
            "",//2
            "Set process done, if there is any item set failed, will be indicted with red words",//3
            "Click on 'OK'. The APP will automatically direct you to the page for Inverter connection."//4
        };
        /// <summary>
        /// Same five-slot layout as Lang_EN_DisplayAlert; only slots 3 and 4 carry text.
        /// </summary>
        public String[] Lang_CH_DisplayAlert = {
            "",//0
            "",//1
            "",//2
            "設定完成, 若有失敗的項目將以紅字表示",//3
            "點選'OK'，APP將自動導向連接逆變器的頁面."//4
        };

        /// <summary>
        /// Same five-slot layout as Lang_EN_DisplayAlert; only slots 3 and 4 carry text.
        /// </summary>
        public String[] Lang_DE_DisplayAlert = {
            "",//0
            "",//1
            "",//2
            "Einstellungen gespeichert. Falls ungültige Einstellungen vorgenommen wurden, sind diese rot hervorgehoben.",//3
            "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Wechselrichter weiter."//4
        };

        /// <summary>
        /// Same five-slot layout as Lang_EN_DisplayAlert; only slots 3 and 4 carry text.
        /// </summary>
        public String[] Lang_FR_DisplayAlert = {
            "",//0
            "",//1
            "",//2
            "Réglages enregistrés. Si des réglages invalides ont été effectués, ils sont surlignés en rouge.",//3
            "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion de l'onduleur."//4
        };

        /// <summary>
        /// Same five-slot layout as Lang_EN_DisplayAlert. Slot 4 is still English text but must
        /// stay in place.
        /// </summary>
        public String[] Lang_JP_DisplayAlert = {
            "",//0
            "",//1
            "",//2
            "設定完了です。整定値にイレギュラーな値があれば、赤い文字で表示されます。",//3
            "Click on 'OK'. The APP will automatically direct you to the page for Inverter connection."//4
        };

        /// <summary>
        /// Field initializers such as this one run before the constructor body, so this object
        /// exists before InitializeComponent. The field is typed as the base Exception, holds a
        /// FormatException and carries that type's default message.
        /// </summary>
        Exception Formatexcept = new FormatException();
        /// <summary>
        /// Typed as plain Exception with the fixed message "Wrong SN". One instance is created per
        /// page when the page is constructed, not at the moment any check is made.
        /// </summary>
        Exception ex = new Exception("Wrong SN");
        /// <summary>
        /// Because this is a field initializer, a new Modbus object is constructed every time a
        /// SettingPage is constructed, before any XAML control exists.
        /// </summary>
        Modbus con = new Modbus();
        /// <summary>
        /// Starts as an empty string rather than null, so it can be read before any other value has
        /// been stored in it.
        /// </summary>
        String Model_Name = "";
        /// <summary>
        /// A double that starts at 1 rather than at the default 0 a double field would otherwise
        /// get.
        /// </summary>
        double Scale_W=1;
        /// <summary>
        /// Each page instance gets its own list, and it starts empty. Nothing in the constructor or
        /// in Change_Language adds to it.
        /// </summary>
        List<string> Mode_Picker_Content = new List<string>();
        /// <summary>
        /// Stays null until a case of the LanguageSet switch in the constructor passes it to
        /// CopyString by ref. Change_Language reads indexes 0 to 141 from it, so whatever ends up
        /// here needs at least 142 entries, which each of the five label tables has.
        /// </summary>
        string[] Lang_Output;
        /// <summary>
        /// Despite the name, the constructor fills this with one of the five-slot DisplayAlert
        /// tables, not with a label table. So it has only indexes 0 to 4, and only 3 and 4 hold
        /// text.
        /// </summary>
        string[] Lang_Display;
        // Sign chosen in each reactive-power picker: -1 for index 0, 1 for index 1, 0 before a choice.
        int cos_CapIns_flag, cosP_Upper_CapIns_flag, cosP_Lower_CapIns_flag, costantQ_CapIns_flag, QU_UP_CapIns_flag, QU_LW_CapIns_flag;

		/// <summary>
		/// The order of steps matters. XAML elements are created first, then shared navigation
		/// state is updated, then the text tables are chosen, then labels are applied, and only
		/// then are the language-specific section images set.
		/// </summary>
		public SettingPage()
		{
			// Must run before anything below touches uacset, facset and the other named elements.
			// InitializeComponent is what assigns those fields, so any earlier access would find
			// them null.
			InitializeComponent();


            // Global state shared by all pages. Each time this page is constructed, it overwrites
            // whatever value the previous page left here.
            Global.nowpage = 6;
            ((MenuItem) Global.Toolbar_ToHome).Icon = "switch_cloud.png";

            // Reset on every construction of this page, regardless of the count the previous page
            // left.
            Global.count_HomeClicked = 1;

            // Language codes 0 to 4 map to EN, CH, DE, FR and JP, in the same order as the image
            // switch below. There is no default case here. Any other value leaves Lang_Output and
            // Lang_Display untouched by this constructor, while the image switch still falls back
            // to English images, so text and images can disagree for out-of-range codes.
            switch (Global.LanguageSet){
                // Both targets are passed by ref, which lets CopyString assign a new array to the
                // field rather than only filling the one already there.
                case 0: FunctionTable.CopyString(Lang_EN, ref Lang_Output); 
                        // Each case must pair the label table and the alert table of the same
                        // language. Otherwise labels and alerts would come from two languages.
                        FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display); 
                    // C# requires every case to end with break. There is no fall-through, so each
                    // construction assigns exactly one pair of tables.
                    break;
                // Lang_CH goes in here. Its slots from 57 onward are largely English strings, so a
                // Chinese page shows English for those entries while keeping the same indexes.
                case 1: FunctionTable.CopyString(Lang_CH, ref Lang_Output); 
                        // The Chinese alert table keeps the five-slot layout, with Chinese text at
                        // 3 and 4.
                        FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display); 
                    break;
                // In Lang_DE, slot 124 is the entry without an index comment, "Fault Ride Through
                // (FRT)". Change_Language puts that entry on Title_FRT.
                case 2: FunctionTable.CopyString(Lang_DE, ref Lang_Output);
                        FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display);
                    break;
                // In Lang_FR, as in German, slot 124 is written without an index comment and reads
                // "Fault Ride Through (FRT)".
                case 3: FunctionTable.CopyString(Lang_FR, ref Lang_Output);
                    FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display);
                    break;
                // Lang_JP keeps English or mixed text in many slots from 7 onward. For example,
                // slot 7 is "U High Off Slow (V):".
                case 4: FunctionTable.CopyString(Lang_JP, ref Lang_Output);
                        // Slot 4 of the Japanese alert table is English and matches slot 4 of
                        // Lang_EN_DisplayAlert word for word.
                        FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display);
                    break;
            }

            // Placed after the table switch, because that switch is the only place this
            // constructor fills Lang_Output and Lang_Display. Moving this call above it would
            // apply labels before the language is chosen.
            Change_Language();
            // Picks the section images by the same language codes. Image names are bare file
            // names, resolved as bundled image resources on each platform. A name that does not
            // exist in the app bundle shows no image rather than throwing here.
            switch (Global.LanguageSet)
            {
                // English images use the bare base names with no language suffix. The default case
                // below repeats these same eight assignments line for line.
                case 0: uacset.Source = "uacset.png";
                    facset.Source = "facset.png";
                    apset.Source = "apset.png";
                    rpset.Source = "rpset.png";
                    // This file name uses the shorter stem instset, not the field name installset.
                    // Every case keeps that stem: instset.png, instset_de.png and instset_fr.png.
                    installset.Source = "instset.png";
                    // This file name also uses a shorter stem, grid_conn_set, rather than the name
                    // of its field.
                    grid_setting_connection_set.Source = "grid_conn_set.png";
                    pvset.Source = "pvset.png";
                    // frtset is the image for the section whose heading Change_Language takes from
                    // slot 124, "FRT" in Lang_EN.
                    frtset.Source = "frtset.png";
                    break;
                // Chinese has its own images only for the first four sections. Installation,
                // connection, PV and fault ride-through reuse the English images.
                case 1: uacset.Source = "uacset_ch.png";
                    // Chinese image files carry the _ch suffix. Only uacset, facset, apset and
                    // rpset have such files.
                    facset.Source = "facset_ch.png";
                    apset.Source = "apset_ch.png";
                    rpset.Source = "rpset_ch.png";
                    // From this line on, the Chinese case assigns exactly the same four file names
                    // as case 0.
                    installset.Source = "instset.png";
                    grid_setting_connection_set.Source = "grid_conn_set.png";
                    pvset.Source = "pvset.png";
                    frtset.Source = "frtset.png";
                    break;
                // German has localized images for all eight sections, and each file name uses the
                // _de suffix.
                case 2:
                    // German adds the _de suffix to every stem, so uacset.png becomes
                    // uacset_de.png and instset.png becomes instset_de.png.
                    uacset.Source = "uacset_de.png";
                    facset.Source = "facset_de.png";
                    apset.Source = "apset_de.png";
                    rpset.Source = "rpset_de.png";
                    // instset_de.png keeps the shortened stem, like the English instset.png.
                    installset.Source = "instset_de.png";
                    grid_setting_connection_set.Source = "grid_conn_set_de.png";
                    pvset.Source = "pvset_de.png";
                    // frtset_de.png heads the same section whose German label at slot 124 stays
                    // "Fault Ride Through (FRT)".
                    frtset.Source = "frtset_de.png";
                    break;
                // French has localized images for all eight sections, and each file name uses the
                // _fr suffix.
                case 3:
                    // French adds the _fr suffix to all eight stems, assigned in the same order as
                    // the German case.
                    uacset.Source = "uacset_fr.png";
                    facset.Source = "facset_fr.png";
                    apset.Source = "apset_fr.png";
                    rpset.Source = "rpset_fr.png";
                    installset.Source = "instset_fr.png";
                    // grid_conn_set_fr.png keeps the shortened stem grid_conn_set.
                    grid_setting_connection_set.Source = "grid_conn_set_fr.png";
                    pvset.Source = "pvset_fr.png";
                    frtset.Source = "frtset_fr.png";
                    break;
                // Japanese has its own images only for the first four sections. The other four
                // reuse the English images.
                case 4: uacset.Source = "uacset_jp.png";
                        // facset_jp.png is also assigned to facset_Single_JP a few lines below, so
                        // this one file feeds two image controls.
                        facset.Source = "facset_jp.png";
                        apset.Source = "apset_jp.png";
                        rpset.Source = "rpset_jp.png";
                        // From this line on, the Japanese case uses the same four English file
                        // names as case 0.
                        installset.Source = "instset.png";
                        grid_setting_connection_set.Source = "grid_conn_set.png";
                        pvset.Source = "pvset.png";
                        // This is the last of the eight assignments every case shares. The two
                        // single-JP lines after it are the only extra assignments in any case.
                        frtset.Source = "frtset.png";

                        // This is the only case that sets the _Single_JP images. Under every other
                        // language they keep whatever source the XAML gave them.
                        uacset_Single_JP.Source = "uacset_jp.png";
                        // Reuses facset_jp.png, the same file as facset above. Under Japanese, the
                        // single-JP frequency header therefore shows the same image as the main
                        // frequency header.
                        facset_Single_JP.Source = "facset_jp.png";
                    // Only after the two single-JP assignments does this case break. Case 4 sets
                    // ten image sources, while every other case sets eight.
                    break;
                // Any code outside 0 to 4 falls back to the English images, matching case 0.
                default: uacset.Source = "uacset.png";
                        // Matches case 0 line for line. A change to the English images has to be
                        // made in both places for codes outside 0 to 4 to keep showing English.
                        // This branch leaves the _Single_JP images at their XAML sources too.
                        facset.Source = "facset.png";
                        apset.Source = "apset.png";
                        rpset.Source = "rpset.png";
                        installset.Source = "instset.png";
                        grid_setting_connection_set.Source = "grid_conn_set.png";
                        pvset.Source = "pvset.png";
                        frtset.Source = "frtset.png";
                        break;
            }
		}


        /// <summary>
        /// Puts the chosen language table on the page: each label gets its slot of Lang_Output,
        /// the active power modes are slots 54 to 56 and the page title slot 52.
        /// </summary>
        void Change_Language()
        {
            // Slots 0 to 3 are the four section headings, from "AC VOLTAGE PROTECTION" to
            // "REACTIVE POWER CONTROL" in Lang_EN. Nothing here checks that Lang_Output has been
            // set.
            UAC_SETTING.Text = Lang_Output[0];
            FAC_SETTING.Text = Lang_Output[1];
            ACTIVE_POWER_CONTROL.Text = Lang_Output[2];
            REACTIVE_POWER_CONTROL.Text = Lang_Output[3];
            // Slots 4 to 12 are the high-voltage rows, in three tiers of three: disconnect value,
            // its time, and reconnect value. The tiers are undelayed (4 to 6), delayed (7 to 9)
            // and delayed 2 (10 to 12).
            U_High_Off.Text = Lang_Output[4];
            // Within every tier the order is disconnect, then time in seconds, then reconnect.
            // Slot 5 is the time that belongs to slot 4.
            U_High_Off_T.Text = Lang_Output[5];
            U_High_On.Text = Lang_Output[6];
            // Lang_JP switches to English text at slot 7 ("U High Off Slow (V):"). On a Japanese
            // page this label and the five after it show English.
            U_High_Off_Slow.Text = Lang_Output[7];
            U_High_Off_Slow_T.Text = Lang_Output[8];
            U_High_On_Slow.Text = Lang_Output[9];
            // Third high tier, slots 10 to 12. The matching third low-voltage tier does not follow
            // here; it sits far later, at slots 120 to 122.
            U_High_Off_Slow_2.Text = Lang_Output[10];
            U_High_Off_Slow_T_2.Text = Lang_Output[11];
            U_High_On_Slow_2.Text = Lang_Output[12];
            // The low-voltage rows at 13 to 18 form only two tiers of three. The second delayed
            // low tier is stored at 120 to 122.
            U_Low_Off.Text = Lang_Output[13];
            U_Low_Off_T.Text = Lang_Output[14];
            U_Low_On.Text = Lang_Output[15];
            // Delayed low tier, slots 16 to 18, in the same disconnect, time, reconnect order.
            U_Low_Off_Slow.Text = Lang_Output[16];
            U_Low_Off_Slow_T.Text = Lang_Output[17];
            U_Low_On_Slow.Text = Lang_Output[18];
            // Frequency rows 19 to 30 follow the voltage layout: high frequency at 19 to 24 and
            // low frequency at 25 to 30, each as an undelayed triple followed by a delayed triple.
            F_High_Off.Text = Lang_Output[19];
            F_High_Off_T.Text = Lang_Output[20];
            F_High_On.Text = Lang_Output[21];
            // Delayed high-frequency tier, slots 22 to 24. In Lang_JP these are marked "(Slow)"
            // rather than carrying a unit.
            F_High_Off_Slow.Text = Lang_Output[22];
            F_High_Off_Slow_T.Text = Lang_Output[23];
            F_High_On_Slow.Text = Lang_Output[24];
            // Slot 25 starts the low-frequency block. Slots 25 and 26 are read again at the end of
            // this method for the single-JP labels.
            F_Low_Off.Text = Lang_Output[25];
            F_Low_Off_T.Text = Lang_Output[26];
            F_Low_On.Text = Lang_Output[27];
            // Delayed low-frequency tier, slots 28 to 30. Lang_JP still holds English text here,
            // for example "F Low Off Slow (Hz) :".
            F_Low_Off_Slow.Text = Lang_Output[28];
            F_Low_Off_Slow_T.Text = Lang_Output[29];
            F_Low_On_Slow.Text = Lang_Output[30];
            // Slots 31 to 33 label the active power limitation, its set point and its ramp-up
            // gradient. The choices in the limitation picker come from slots 54 to 56, not from
            // here.
            PM_Mode.Text = Lang_Output[31];
            PM_percent.Text = Lang_Output[32];
            Ramp_Up_Power.Text = Lang_Output[33];
            // Slots 34 to 38 label the frequency-driven active power control: its heading, the
            // gradient, and the start, stop and recovery frequencies.
            PF_Mode.Text = Lang_Output[34];
            Gradient.Text = Lang_Output[35];
            F_Start.Text = Lang_Output[36];
            F_Stop.Text = Lang_Output[37];
            F_Rec.Text = Lang_Output[38];
            // Slot 39 is the first of three "Mode :" slots (39, 82 and 126). Each control keeps
            // its own slot even though the Lang_EN text is identical.
            Mode.Text = Lang_Output[39];
            // Slots 40 to 42 are the cos phi value and its upper and lower bounds. In Lang_FR the
            // range "(-0.8 ; +0.8)" is part of the label text itself.
            cos.Text = Lang_Output[40];
            Upper.Text = Lang_Output[41];
            Lower.Text = Lang_Output[42];
            // Slot 43 labels the constant reactive power Q in percent.
            Fixed_Q.Text = Lang_Output[43];
            // Lower_per takes slot 44 and Upper_per takes slot 45. In Lang_EN those slots read
            // "Q_Vmin(%) :" and "Q_Vmax(%) :".
            Lower_per.Text = Lang_Output[44];
            Upper_per.Text = Lang_Output[45];
            // Vmax takes slot 46 and Vmin takes slot 47, in that order. V_Lower and V_Upper below
            // take slots 48 and 49.
            Vmax.Text = Lang_Output[46];
            Vmin.Text = Lang_Output[47];
            V_Lower.Text = Lang_Output[48];
            V_Upper.Text = Lang_Output[49];
            // Slots 50 and 51 end the first contiguous run. The next slot read is 77, because this
            // method reads only 52 and 54 to 56 of the range 52 to 76, and only at its end.
            Lock_in_Power.Text = Lang_Output[50];
            Lock_out_Power.Text = Lang_Output[51];
            // Slots 77 to 79 label the Q(U) power type, hysteresis and delay time.
            Q_U_Power_Type.Text = Lang_Output[77];
            Q_U_Hysteresis.Text = Lang_Output[78];
            Q_U_Delay_Time.Text = Lang_Output[79];
            // Slot 81 is the P(U) heading. This method skips slot 80, which holds "P(U) Setting
            // successful" in Lang_EN.
            Title_PV.Text = Lang_Output[81];
            // Slots 82 to 87 hold the P(U) mode, recovery time, and lock-in and lock-out power and
            // voltage rows. Slot 82 is the second "Mode :" slot.
            PV_Mode.Text = Lang_Output[82];
            PV_Recovery_Time.Text = Lang_Output[83];
            PV_Lock_in_Power.Text = Lang_Output[84];
            PV_Lock_out_Power.Text = Lang_Output[85];
            // Slots 86 and 87 have the same Lang_EN text as slots 109 and 110, but they belong to
            // the PV controls alone.
            PV_Lock_in_Voltage.Text = Lang_Output[86];
            PV_Lock_out_Voltage.Text = Lang_Output[87];
            // Slots 88 to 91 are start voltage, stop voltage, Pend and V recover. Slots 92 to 94
            // repeat the first three with the PRUVR prefix.
            Start_Voltage.Text = Lang_Output[88];
            Stop_Voltage.Text = Lang_Output[89];
            Pend.Text = Lang_Output[90];
            V_recover.Text = Lang_Output[91];
            PRUVR_Start_Voltage.Text = Lang_Output[92];
            PRUVR_Stop_Voltage.Text = Lang_Output[93];
            PRUVR_Pend.Text = Lang_Output[94];
            // Slots 95 to 97 are the headings of the installation section, the fault-clearing
            // section and the grid-connection section.
            Title_Install_Setting.Text = Lang_Output[95];
            Title_Clear_BT_Fault.Text = Lang_Output[96];
            Title_Grid_Setting_Connection.Text = Lang_Output[97];
            // Slots 98 to 105 are the installation rows, one slot per control in the order written
            // here.
            DryContact1.Text = Lang_Output[98];
            MaximumPower.Text = Lang_Output[99];
            ExportBatteryLog.Text = Lang_Output[100];
            // Clear_BT_Fault takes slot 101. In Lang_EN that is the slot 96 heading text plus "
            // :", so the heading and the row differ only by that suffix.
            Clear_BT_Fault.Text = Lang_Output[101];
            Grid_tie_Standalone_Mode.Text = Lang_Output[102];
            external_control.Text = Lang_Output[103];
            ReconnectionTime.Text = Lang_Output[104];
            // Slot 105 keeps the word "Statism (%):" in Lang_DE, while Lang_FR has "Statisme
            // (%):".
            Statism.Text = Lang_Output[105];
            // Slot 106 is the second "Recovery Time (S):" slot. Slots 107 to 110 then label the
            // cos phi power and voltage limits.
            Recovery_Time.Text = Lang_Output[106];
            cosP_LowerPower.Text = Lang_Output[107];
            cosP_UpperPower.Text = Lang_Output[108];
            // Slots 109 and 110 repeat the Lang_EN text of slots 86 and 87, yet each pair must
            // stay at its own index.
            cosP_Lock_in_Voltage.Text = Lang_Output[109];
            cosP_Lock_out_Voltage.Text = Lang_Output[110];
            // Slot 111 repeats the Lang_EN text of slot 79, "Delay Time (S):", but only this
            // control uses slot 111.
            DelayTime.Text = Lang_Output[111];
            // Slots 112 to 119 cover the over- and under-frequency response: the OFR heading, the
            // response delay, the UFR heading, then gradient, start, recovery, recovery time and
            // mode.
            OFR_Title.Text = Lang_Output[112];
            // Slot 113 sits between the two bracketed headings at 112 and 114, so it labels the
            // row under the OFR heading.
            Active_Response_Delay.Text = Lang_Output[113];
            UFR_Title.Text = Lang_Output[114];
            // Slots 115 to 117 are the under-frequency gradient, start frequency and recovery
            // frequency.
            F_Low_Gradient.Text = Lang_Output[115];
            F_Low_Start.Text = Lang_Output[116];
            F_Low_Recovery.Text = Lang_Output[117];
            PRUFR_Recovery_Time.Text = Lang_Output[118];
            // PRUFR_Mode takes slot 119, the last slot of the under-frequency block.
            PRUFR_Mode.Text = Lang_Output[119];
            // Slots 120 to 122 are the second delayed low-voltage tier. They sit near the end of
            // the table rather than after slot 18, because inserting them after 18 would shift
            // every later slot.
            Uac_Low_off_slow_2.Text = Lang_Output[120];
            Uac_Low_off_slow_time_2.Text = Lang_Output[121];
            Uac_Low_on_slow_2.Text = Lang_Output[122];
            // Slot 123 labels the Q(U) K factor. In Lang_DE it reads "K-Faktor (%):".
            Q_U_K_Factor.Text = Lang_Output[123];
            // Slot 124 is the FRT heading. In Lang_DE and Lang_FR it is the entry that lacks an
            // index comment.
            Title_FRT.Text = Lang_Output[124];
            // Slots 125 to 130 are the HVRT heading, its mode (the third "Mode :" slot), two
            // voltages and two times.
            HVRT_Title.Text = Lang_Output[125];
            HV_Mode.Text = Lang_Output[126];
            HV_V1.Text = Lang_Output[127];
            HV_V2.Text = Lang_Output[128];
            HV_T1.Text = Lang_Output[129];
            HV_T2.Text = Lang_Output[130];
            // The cos phi(U) labels start at slot 134. Slots 131 to 133 hold the three Q(U) curve
            // and class names, and this method does not read them.
            Label_CosPhi_U_Upper_Limit.Text = Lang_Output[134];
            Label_CosPhi_U_Lower_Limit.Text = Lang_Output[135];
            // Here Vmin comes before Vmax (slots 136 and 137), the reverse of the order of slots
            // 46 and 47.
            Label_CosPhi_U_Vmin.Text = Lang_Output[136];
            Label_CosPhi_U_Vmax.Text = Lang_Output[137];
            // Slots 138 and 139 read "V1" and "V2" with no unit. They differ from slots 127 and
            // 128, "V1 (V):" and "V2 (V):", which HV_V1 and HV_V2 use.
            Label_CosPhi_U_V1.Text = Lang_Output[138];
            Label_CosPhi_U_V2.Text = Lang_Output[139];
            // Slots 140 and 141 read "Lock-in Power" and "Lock-out Power" without the "(%)" that
            // slots 50 and 51 carry.
            Label_CosPhi_U_P_Lock_In.Text = Lang_Output[140];
            // Slot 141 is the highest index read, which is why every label table needs 142
            // entries. With a shorter table, IndexOutOfRangeException is thrown at this line or
            // earlier.
            Label_CosPhi_U_P_Lock_Out.Text = Lang_Output[141];
            // F_High_Off2 shares slot 19 with F_High_Off, so the two controls always show the same
            // text.
            F_High_Off2.Text = Lang_Output[19];
            // The single-JP controls have no slots of their own. Each reuses the slot of its main
            // counterpart: 0, 4, 5 and 13 for voltage, and 1, 19, 25 and 26 for frequency. Editing
            // one of these slots changes both labels.
            UAC_Setting_Single_JP.Text = Lang_Output[0];
            U_High_Off_Single_JP.Text = Lang_Output[4];
            U_High_Off_T_Single_JP.Text = Lang_Output[5];
            // Low voltage gets only its undelayed disconnect value (slot 13) here, without the
            // time in slot 14.
            U_Low_Off_Single_JP.Text = Lang_Output[13];
            // The single-JP frequency heading takes slot 1, the same slot as FAC_SETTING.
            FAC_Setting_Single_JP.Text = Lang_Output[1];
            F_High_Off_Single_JP.Text = Lang_Output[19];
            F_Low_Off_Single_JP.Text = Lang_Output[25];
            F_Low_Off_T_Single_JP.Text = Lang_Output[26];
            // A new three-element array is built on each call. Picker index 0 shows slot 54
            // ("Disabled" in Lang_EN), index 1 shows slot 55 and index 2 shows slot 56, so
            // reordering these slots reorders the choices.
            PM_Mode_picker.ItemsSource = new string[] { Lang_Output[54], Lang_Output[55], Lang_Output[56] };
            // Slot 52 becomes the page's Title property. It reads "Grid Settings" in Lang_EN and
            // "PARAMÈTRES RESEAU" in Lang_FR.
            Title = Lang_Output[52];
        }
	}
}
