/*
 * Backs a Xamarin.Forms page for grid settings. It picks one of five parallel label tables by
 * Global.LanguageSet, copies it into Lang_Output and sets header images for that language, then
 * leaves every setting control disabled and the headers and reset buttons hidden. Each time the
 * page appears it may first send a Modbus read, then calls ReadAll; a failure marks the shared
 * Global.Refresh label OFFLINE unless it is the page's own ex object. The voltage button parses
 * fifteen entries, scales each to an integer and writes them one at a time through the shared con
 * instance, turning an entry red when con reports a failed check.
 */
using System;
using Xamarin.Forms;

namespace Modbusbutton3
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class SettingPage0 : ContentPage
    {
        /// <summary>
        /// English label table. The other four tables follow the same index layout, so
        /// Lang_Output[i] means the same thing whichever table was copied in. Indices 0–3 are
        /// section titles, 4–30 are the voltage and frequency field labels, 31–51 are the active
        /// and reactive power labels, 52–60 are page and mode names, 61–64 are the update messages
        /// and 65–77 are short status and error texts. This file reads 61, 65, 66 and 67.
        /// </summary>
        public string[] Lang_EN = {"AC VOLTAGE PROTECTION","AC FREQUENCY PROTECTION","ACTIVE POWER CONTROL","REACTIVE POWER CONTROL",
                                   "V AC High Disconnect (V):","V AC High Disconnect - Time (sec):","V AC High Connect (V):",
                                   "V AC High Disconnect delayed (V):","V AC High Disconnect delayed - Time (sec):","V AC High Connect delayed (V):",
                                   "V AC High Disconnect delayed 2 (V):","V AC High Disconnect delayed 2 - Time (sec):","V AC High Connect delayed 2 (V):",
                                   "V AC Low Disconnect (V) :","V AC Low Disconnect - Time (sec) :","V AC Low Connect (V) :","V AC Low Disconnect delayed (V) :","V AC Low Disconnect delayed - Time (sec) :","V AC Low Connect delayed (V) :",
                                   "F High Disconnect (Hz) :",  "F High Disconnect - Time (sec):"  , "F High Connect (Hz):",  "F High Disconnect delayed (Hz):" , "F High Disconnect delayed - Time (sec):" , "F High Connect delayed (Hz):",
                                   "F Low Disconnect (Hz) :",  "F Low Disconnect - Time (sec) :"  , "F Low Connect (Hz) :",  "F Low Disconnect delayed (Hz) :" , "F Low Disconnect delayed - Time (sec) :" , "F Low Connect delayed (Hz) :",
                                   "Active Power Limitation :","Set Point (%):","Active Power Ramp-up Gradient (%/min) :","Controlling the Active Power via the Grid Frequency :","Gradient (%/Hz) :","Start Frequency (Hz) :","Stop Frequency (Hz) :","Recovery Frequency (Hz) :",
                                   "Mode :" , "cos phi :","Upper cos phi:","Lower cos phi:" ,  "Constant Reactive Power Q (%) :" ,  "Upper limit(%) :", "Lower limit(%) :", "V_max (V) :" , "V_min (V) :", "Lower limit(V) :", "Upper limit(V) :" , "Lock-in Power (%) :" , "Lock-out Power (%) :",
                                   "Grid Setting","WiFi return to default",
                                    "Disabled",
            "Limitation of the active power limitation in relation to maximum inverter power (%)",
            "Limitation of the active power in relation to the currently available maximum power in the PV field",
            "Constant cos phi","Cos phi via Active Power",
            "Constant Reactive Power", "Reactive power via Grid Voltage Q(V)",
    "The settings for the voltage protection have been updated!",
    "The settings for the frequency protection have been updated!",
    "The settings for the active power control have been updated!",
    "The reactive power control settings have been updated!","Format Error", "Error" ,"OFFLINE","Error,Range:80~100","Error,Range:0~60",
    "Error,Range:0~53","Reload Success","Data transmission error","Inverter Reset Success","WiFi Reset Success","WIFI reset successfully. You MUST disconnect the power of DC and AC sides and then you can process the inverter commission again.","CosPhi of U","RP Set Success"};

        /// <summary>
        /// Chinese table. From index 54 onward the entries are the English texts, so messages and
        /// mode names stay in English.
        /// </summary>
        public string[] Lang_CH = {"電壓設定","頻率設定","有效功率控制","虛功控制",
                                   "過高壓跳脫(V)","過高壓跳脫時間(S)","過高壓回復(V)",
                                   "過高壓跳脫 Slow (V)","過高壓跳脫 Slow T (S):","過高壓回復 Slow (V):",
                                   "過高壓跳脫 Slow 2 (V):","過高壓跳脫 Slow T 2 (S):","過高壓回復 Slow 2 (V):",
                                   "欠電壓跳脫 (V) :","欠電壓跳脫 T (S) :","欠電壓回復 (V) :","欠電壓跳脫 Slow (V) :","欠電壓跳脫 Slow T (S) :","欠電壓回復 Slow (V) :",
                                   "過高頻率跳脫 (Hz) :","過高頻率跳脫 T (S):","過高頻率回復 (Hz):","過高頻率跳脫 Slow (Hz):","過高頻率跳脫 Slow T (S):", "過高頻率回復 Slow (Hz):",
                                   "欠頻率跳脫 (Hz) :","欠頻率跳脫 T (S) :","欠頻率回復 (Hz) :","欠頻率跳脫 Slow (Hz) :","欠頻率跳脫 Slow T (S) :","欠頻率回復 Slow (Hz) :",
                                   "PM 模式 :","PM (%):","上升功率 (%) :","PF 模式 :","梯度 (%) :","F 起始 (Hz) :","F 停止 (Hz) :","F 恢復 (Hz) :",
                                   "模式 :","cos (Φ) :","上限 :","下限  :","修正 Q (%) :" ,  "上限(%) :", "下限 (%) :", "最大電壓 (V) :" , "最小電壓 (V) :","電壓下限 (V) :","電壓上限 (V) :" , "鎖定電源 (%) :" , "解鎖電源 (%) :",
        "整定值","恢復WiFi預設值",    "Disabled",
                                       "Limitation of the active power limitation in relation to maximum inverter power (%)",
            "Limitation of the active power in relation to the currently available maximum power in the PV field",
            "Constant cos phi","Cos phi via Active Power",
            "Constant Reactive Power", "Reactive power via Grid Voltage Q(V)",
    "The settings for the voltage protection have been updated!",
    "The settings for the frequency protection have been updated!",
    "The settings for the active power control have been updated!",
    "The reactive power control settings have been updated!",
    "Format Error", "Error" ,"OFFLINE","Error,Range:80~100","Error,Range:0~60","Error,Range:0~53","Reload Success","Data transmission error","Inverter Reset Success","WiFi Reset Success","WIFI reset successfully. You MUST disconnect the power of DC and AC sides and then you can process the inverter commission again.","CosPhi of U","RP Set Success"};

        /// <summary>
        /// German table. Labels and the update messages are translated, but entries 65–77 are the
        /// English status and error texts.
        /// </summary>
        public string[] Lang_DE = {"AC-SPANNUNGSSCHUTZ","AC-FREQUENZSCHUTZ","WIRKLEISTUNGSREGELUNG","BLINDLEISTUNGSKONTROLLE",
                                  "U AC Hoch - Trennen (V):","Zeit für 'U AC Hoch - Trennen' (sec):","U AC Hoch - Verbinden (V):",
                                   "U AC Hoch - Trennen - verzögert (V):","Zeit für 'U AC Hoch - Trennen - verzögert' (sec):","U AC Hoch - Verbinden - verzögert (V):",
                                   "U AC Hoch - Trennen - verzögert 2  (V):","Zeit für 'U AC Hoch - Trennen - verzögert 2' (sec):","U AC Hoch - Verbinden - verzögert 2 (V):",
                                   "U AC Tief - Trennen (V):","Zeit für 'U AC Tief - Trennen' (sec)","U AC Tief - Verbinden (V):","U AC Tief - Trennen - verzögert  (V):","Zeit für 'U AC Tief - Trennen - verzögert' (sec):","U AC Tief - Verbinden - verzögert (V):",
                                   "F AC Hoch - Trennen (Hz):", "Zeit für 'F AC Hoch - Trennen' (sec):"  , "F AC Hoch - Verbinden (Hz):",  "F AC Hoch - Trennen - verzögert (Hz):" , "Zeit für 'F AC Hoch - Trennen - verzögert' (sec):" , "F AC Hoch - Verbinden - verzögert (Hz):",
                                   "F AC Tief - Trennen (Hz):",  "Zeit für 'F AC Tief - Trennen' (sec):"  , "F AC Tief - Verbinden (Hz):",  "F AC Tief - Trennen - verzögert (Hz):" , "Zeit für 'F AC Tief - Trennen - verzögert' (sec):" , "F AC Tief - Verbinden - verzögert (Hz):",
                                   "Wirkleistungsbegrenzung:","Grenzwert (%):","Wirkleistungsanstieg (Gradient) (%/min):","Regelung der Wirkleistung über die Netzfrequenz:","Gradient (%/Hz) :","Startfrequenz (Hz) :","Stoppfrequenz (Hz) :","Wiederherstellungsfrequenz (Hz) :",
                                   "Modus:" , "Cos phi:","Oberer cos phi:","Untere cos phi:" ,  "Konstante Blindleistung Q (%) :" ,  "Oberer Grenzwert (%) :", "Unterer Grenzwert (%):", "U_max (V):" , "U_min (V):", "Unterer Grenzwert (V):", "Oberer Grenzwert (V):" , "Lock-in Leistung (%):" , "Lock-out Leistung (%):",
           "NETZEINSTELLUNGEN","Wi-Fi kehrt zur Standardeinstellung zurück",    "Deaktiviert",
                                                                        "Begrenzung der Wirkleistung im Bezug auf die maximale Leistung des Wechselrichters (%)",
            "Begrenzung der Wirkleistung im Bezug auf die im PV-Feld aktuell verfügbare maximale Leistung",
            "Konstanter cos phi","Cos phi über Wirkleistung",
            "Konstante Blindleistung", "Blindleistung über Netzspannung Q(V)",
    "Die Einstellungen für den Spannungsschutz wurden aktualisiert!",
    "Die Einstellungen für den Fequenzschutz wurden aktualisiert!",
    "Die Einstellungen für den Wirkleistungsregelung wurden aktualisiert!",
    "Die Einstellungen für den Blindleistungskontrolle wurden aktualisiert!",
    "Format Error", "Error" ,"OFFLINE","Error,Range:80~100","Error,Range:0~60","Error,Range:0~53","Reload Success","Data transmission error","Inverter Reset Success","WiFi Reset Success","WIFI reset successfully. You MUST disconnect the power of DC and AC sides and then you can process the inverter commission again.","CosPhi of U","RP Set Success"};

        /// <summary>
        /// French table. Some cos phi labels carry their range in the text, and entries 65–77 stay
        /// in English.
        /// </summary>
        public string[] Lang_FR = {"PROTECTION DE TENSION AC","PROTECTION DE FRÉQUENCE AC","CONTRÔLE DE LA PUISSANCE ACTIVE","CONTRÔLE DE LA PUISSANCE REACTIVE",
                                  "U AC Haut de déconnexion (V):","U AC Haut de déconnexion / Temps (sec):","U AC Haut de connexion (V):",
                                   "U AC Haut de déconnexion retardée (V) :","U AC Haut de déconnexion retardée / Temps (sec) :","U AC Haut de connexion retardée (V) :",
                                   "U AC Haut de déconnexion 2 retardée (V) :","U AC Haut de déconnexion 2 retardée / Temps  (sec) :","U AC Haut de connexion 2 retardée (V) :",
                                   "U AC Bas de déconnexion (V) :","U AC Bas de déconnexion / Temps (sec) :","U AC Bas  de connexion (V) :","U AC Bas de déconnexion retardée (V) :","U AC Bas de déconnexion retardée / Temps (sec) :","U AC Bas de connexion retardée (V) :",
                                   "F AC Haut  de déconnexion (Hz) :", "F AC Haut de déconnexion / Temps (sec) :"  , "F AC Haut de connexion (Hz) :",  "F AC Haut de déconnexion retardée (Hz) :" , "F AC Haut de déconnexion retardée / Temps (sec) :" , "F AC Haut de connexion retqrdée (Hz) :",
                                   "F AC Bas de déconnexion (Hz) :",  "F AC Bas de déconnexion / Temps (sec) :"  , "F AC Bas de connexion (Hz) :",  "F AC Bas de déconnexion retardée (Hz) :" , "F AC Bas de déconnexion retardée / Temps (sec) :" , "F AC Bas de connexion retardée  (Hz) :",
                                   "Limitation de la puissance active:","Limitation de puis. active en (%):","Limitation de la vitesse d'augmentation de la puissance active (gradient) (%/min):","Limitation de puissance en fonction de la fréquence:","Gradiant (%/Hz):","Fréquence de début (Hz) :","Fréquence d'arrêt (Hz) :","Fréquence de rédémarage (Hz) :",
                                   "Mode :" , "Cos phi (-0.8 ; +0.8) :","Cos phi à puis. élevée  (-0.8 ; +0.8) :","Cos phi à puis. Basse (-0.8 ; +0.8) :" ,  "Puissance réactive constante Q (%) :" , "Q Umax (%):", "Q Umin (%):", "Umax (V):" , "Umin (V):", "Seuil inf. de zone morte (V) :", "Seuil sup. de zone morte (V) :" , "Puis.de verrouillage de la fonction (%) :" , "Puis. de déverrouillage de la fonction (%) :",
           "PARAMÈTRES RESEAU","WiFi revenir à la valeur par défaut",    "Désactivé",
                                                                        "Limitation en réf. à Puis. max de l'onduleur (%)",
            "Limitation en réf. à Puis. disponible sur champ PV  (%)",
            "Cos phi constant","Cos phi en fonction de la puissance active",
            "Puissance réactive constante", "Puissane réactive en fonction de la tension du réseau Q(V)",
    "Les réglages de protection liés à la  tension ont été mis à jour !",
    "Les réglages de protection liés à la fréquence ont été mis à jour !",
    "Les réglages de contrôle de la puissance active ont été mis à jour !",
    "Les réglages de contrôle de la puissance réactive ont été mis à jour !",
    "Format Error", "Error" ,"OFFLINE","Error,Range:80~100","Error,Range:0~60","Error,Range:0~53","Reload Success","Data transmission error","Inverter Reset Success","WiFi Reset Success","WIFI reset successfully. You MUST disconnect the power of DC and AC sides and then you can process the inverter commission again.","CosPhi of U","RP Set Success"};

        /// <summary>
        /// Japanese table. From index 54 onward it holds the English texts, and the constructor
        /// pairs this language with the English header images.
        /// </summary>
        public string[] Lang_JP = {"系統電圧設定","系統周波数設定","有効電力制御設定","進相無効電力制御設定",
            "系統過電圧(OVR)(V):","OVR整定時間(S):","系統過電圧復帰値(V):",
            "U High Off Slow (V):","U High Off Slow T (S):","U High On Slow (V):",
            "U High Off Slow 2 (V):","U High Off Slow T 2 (S):","U High On Slow 2 (V):",
            "系統不足電圧（UVR)(V) :","UVR整定時間(S) :","系統不足電圧復帰値(V) :","U Low Off Slow (V):", "U Low Off Slow T (S) :","U Low On Slow (V) :",
            "系統過周波数(OFR)(Hz) :", "OFR整定時間(S) :", "系統周波数上昇復帰値(Hz):","F High Off Slow (Hz):","F High Off Slow T (S):","F High On Slow (Hz):",
            "系統不足周波数(UFR)(Hz) :", "UFR整定時間(S) :", "系統周波数低下復帰値(Hz) :","F Low Off Slow (Hz) :","F Low Off Slow T (S) :","F Low On Slow (Hz) :",
            "有効電力制限モード :","固定電力制限(%):","電力変化率の制限(%) :","有効電力制限対周波数 :","勾配 (%) :","F開始 (Hz) :","F停止 (Hz) :","F回復 (Hz) :",
            "モード :","力率 (Φ) :","上限 :","下限 :" , "固定無効電力Q (%) :" ,  "上限(%) :", "下限(%) :", "V_max (V) :", "V_min (V) :", "V 下限 (V) :", "V 上限 (V) :","ロックインパワー (%) :" , "Power をロックアウトする (%) :",

            "系統電圧・周波数設定","WIFI初期値に戻り",    "Disabled",
                                                                        "Limitation of the active power limitation in relation to maximum inverter power (%)",
            "Limitation of the active power in relation to the currently available maximum power in the PV field",
            "Constant cos phi","Cos phi via Active Power",
            "Constant Reactive Power", "Reactive power via Grid Voltage Q(V)",
    "The settings for the voltage protection have been updated!",
    "The settings for the frequency protection have been updated!",
    "The settings for the active power control have been updated!",
    "The reactive power control settings have been updated!",
    "Format Error", "Error" ,"OFFLINE","Error,Range:80~100","Error,Range:0~60","Error,Range:0~53","Reload Success","Data transmission error","Inverter Reset Success","WiFi Reset Success","WIFI reset successfully. You MUST disconnect the power of DC and AC sides and then you can process the inverter commission again.","CosPhi of U","RP Set Success"};

        /// <summary>
        /// Only its runtime type is used. The set handler compares a caught exception's exact type
        /// with FormatException, so a subclass of FormatException would not match.
        /// </summary>
        Exception Formatexcept = new System.FormatException();
        /// <summary>
        /// OnAppearing compares caught exceptions with this instance by reference. Only this exact
        /// object takes the service-jump path, not another exception with the same message.
        /// </summary>
        Exception ex = new Exception("Wrong SN");
        /// <summary>
        /// Used by the set handler for every write. After each RecieveAndCheck call the handler
        /// reads FormatCheck from this same object, so each check reflects the state left by the
        /// call just before it.
        /// </summary>
        Modbus con = new Modbus();
        /// <summary>
        /// Order matters here. InitializeComponent must run before any named XAML element is
        /// touched, and Lang_Output is filled before Change_Language is called.
        /// </summary>
        public SettingPage0()
        {
            InitializeComponent();
            // Records this page as number 6 in the shared navigation state and resets the
            // home-click counter to 1.
            Global.nowpage = 6;
            Global.Toolbar_ToHome.Icon = "switch_cloud.png";
            Global.count_HomeClicked = 1;
            // LanguageSet values 0–4 select EN, CH, DE, FR and JP in that order. Any other value
            // copies nothing, so Lang_Output keeps whatever it held before.
            switch (Global.LanguageSet)
            {
                case 0: FunctionTable.CopyString(Lang_EN, ref  Lang_Output); break;
                case 1: FunctionTable.CopyString(Lang_CH, ref  Lang_Output); break;
                case 2: FunctionTable.CopyString(Lang_DE, ref  Lang_Output); break;
                case 3: FunctionTable.CopyString(Lang_FR, ref  Lang_Output); break;
                case 4: FunctionTable.CopyString(Lang_JP, ref  Lang_Output); break;
            }
            Change_Language();
            // The header images follow the same index. Japanese (4) reuses the English file names,
            // and an out-of-range value leaves all four sources unset.
            switch (Global.LanguageSet)
            {
                case 0: uacset.Source = "uacset.png"; facset.Source = "facset.png"; apset.Source = "apset.png"; rpset.Source = "rpset.png"; break;
                case 1: uacset.Source = "uacset_ch.png"; facset.Source = "facset_ch.png"; apset.Source = "apset_ch.png"; rpset.Source = "rpset_ch.png"; break;
                case 2: uacset.Source = "uacset_de.png"; facset.Source = "facset_de.png"; apset.Source = "apset_de.png"; rpset.Source = "rpset_de.png"; break;
                case 3: uacset.Source = "uacset_fr.png"; facset.Source = "facset_fr.png"; apset.Source = "apset_fr.png"; rpset.Source = "rpset_fr.png"; break;
                case 4: uacset.Source = "uacset.png"; facset.Source = "facset.png"; apset.Source = "apset.png"; rpset.Source = "rpset.png"; break;
            }
            // The section headers start hidden.
            uacset.IsVisible = false;
            facset.IsVisible = false;
            apset.IsVisible = false;
            rpset.IsVisible = false;

            // Both reset buttons start hidden, and every entry and picker below starts disabled.
            // The page stays read-only until these flags are changed again.
            Btn_InverterReset.IsVisible = false;
            Btn_WiFiReset.IsVisible = false;
            U_High_Off_Val.IsEnabled = false;
            U_High_Off_T_Val.IsEnabled = false;
            U_High_On_Val.IsEnabled = false;
            U_High_Off_Slow_Val.IsEnabled = false;
            U_High_Off_Slow_T_Val.IsEnabled = false;
            U_High_On_Slow_Val.IsEnabled = false;
            U_High_Off_Slow_2_Val.IsEnabled = false;
            U_High_Off_Slow_T_2_Val.IsEnabled = false;
            U_High_On_Slow_2_Val.IsEnabled = false;
            U_Low_Off_Val.IsEnabled = false;
            U_Low_Off_T_Val.IsEnabled = false;
            U_Low_On_Val.IsEnabled = false;
            U_Low_Off_Slow_Val.IsEnabled = false;
            U_Low_Off_Slow_T_Val.IsEnabled = false;
            U_Low_On_Slow_Val.IsEnabled = false;
            F_High_Off_Val.IsEnabled = false;
            F_High_Off_T_Val.IsEnabled = false;
            F_High_On_Val.IsEnabled = false;
            F_High_Off_Slow_Val.IsEnabled = false;
            F_High_Off_Slow_T_Val.IsEnabled = false;
            F_High_On_Slow_Val.IsEnabled = false;
            F_Low_Off_Val.IsEnabled = false;
            F_Low_Off_T_Val.IsEnabled = false;
            F_Low_On_Val.IsEnabled = false;
            F_Low_Off_Slow_Val.IsEnabled = false;
            F_Low_Off_Slow_T_Val.IsEnabled = false;
            F_Low_On_Slow_Val.IsEnabled = false;
            PM_Mode_picker.IsEnabled = false;
            PM_percent_Val.IsEnabled = false;
            Ramp_Up_Power_Val.IsEnabled = false;
            PF_Mode_picker.IsEnabled = false;
            Gradient_Val.IsEnabled = false;
            F_Start_Val.IsEnabled = false;
            F_Stop_Val.IsEnabled = false;
            F_Rec_Val.IsEnabled = false;
            F_High_Off_Val2.IsEnabled = false;
            Pmin_Val.IsEnabled = false;
            RP_MODE_picker.IsEnabled = false;
            cos_picker.IsEnabled = false;
            cos_Val.IsEnabled = false;
            cosP_Upper_picker.IsEnabled = false;
            Upper_Val.IsEnabled = false;
            cosP_Lower_picker.IsEnabled = false;
            Lower_Val.IsEnabled = false;
            Fixed_Q_picker.IsEnabled = false;
            Fixed_Q_Val.IsEnabled = false;
            QUpper_per_picker.IsEnabled = false;
            Upper_per_Val.IsEnabled = false;
            QLower_per_picker.IsEnabled = false;
            Lower_per_Val.IsEnabled = false;
            Vmax_Val.IsEnabled = false;
            Vmin_Val.IsEnabled = false;
            V_Lower_Val.IsEnabled = false;
            V_Upper_Val.IsEnabled = false;
            Lock_in_Power_Val.IsEnabled = false;
            Lock_out_Power_Val.IsEnabled = false;

        }
        private void TapHomePage(Object sender, EventArgs args)
        {
        }
        /// <summary>
        /// Formats the value as a hex string and parses that string back as hex, so the result
        /// equals the input. For example, 33552 becomes "8310", and 0x8310 is 33552 again. Every
        /// address in the set handler therefore reaches the write call unchanged.
        /// </summary>
        ushort DecToHexAddr(ushort decValue)
        {
            return ushort.Parse(decValue.ToString("X"), System.Globalization.NumberStyles.HexNumber);
        }
        /// <summary>
        /// Runs each time the page comes up. In engineer mode (any engineer_mode other than 0) the
        /// preliminary read and the REFRESH update are skipped, and ReadAll runs directly.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                if (Global.engineer_mode == 0){

                    // This local instance shadows the con field. The read therefore uses its own
                    // object, separate from the one whose FormatCheck the set handler inspects.
                    Modbus con = new Modbus();
                    // Function code 4 is the Modbus read-input-registers code, with arguments 1,
                    // 1136 and 8. If this call throws, ReadAll and the REFRESH label update are
                    // skipped and control goes to the catch.
                    con.RecieveAndCheck(1, 4, 1136, 8);
                    Global.Refresh.Text = "REFRESH";
                }

                // Runs in both modes. If ReadAll throws anything other than ex in normal mode, the
                // REFRESH text set just above is overwritten with OFFLINE by the catch.
                ReadAll();
            }
            catch (Exception e)
            {
                // This is a reference comparison with the ex field, not a type or message check. A
                // match only sets Global.JumpToService_flag and leaves the refresh label as it
                // was.
                if (e == ex)
                {
                    Global.JumpToService_flag = true;
                }
                else
                {
                    // Global.firstopen limits the alert to the first failure: that failure clears
                    // the flag, and later failures set OFFLINE without an alert until the flag is
                    // set true again.
                    if (Global.firstopen) { Global.firstopen = false; DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]); }
                    Global.Refresh.Text = "OFFLINE";
                }

            }
        }
        /// <summary>
        /// Writes the fifteen voltage-protection settings in a fixed order: high, high delayed,
        /// high delayed 2, then low and low delayed. Each stage is a disconnect level, a disconnect
        /// time and a reconnect level on consecutive registers. The writes are not in ascending
        /// address order, because the low block 33555–33557 sits between the first two high blocks.
        /// </summary>
        void UAC_Set_Btn_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                double testValue = Convert.ToDouble(U_High_Off_Val.Text);
                // Voltages go out in tenths, and the ushort cast truncates the fraction. For
                // example, 253.47 V gives 2534.7, which is sent as 2534. Function code 6 is the
                // Modbus write-single-register code.
                con.RecieveAndCheck(1, 6, DecToHexAddr(33552), (ushort)(testValue * 10));
                // A failed check only turns this entry red, and the remaining writes still go out.
                // This method sets no other color, so red stays even after a later successful
                // write.
                if (con.FormatCheck == false) { U_High_Off_Val.TextColor = Color.Red; }
                testValue = Convert.ToDouble(U_High_Off_T_Val.Text);
                // Times go out in hundredths of a second. For example, 0.16 s is sent as 16, and
                // 0.155 s gives about 15.5, truncated to 15.
                con.RecieveAndCheck(1, 6, DecToHexAddr(33553), (ushort)(testValue * 100));
                if (con.FormatCheck == false) { U_High_Off_T_Val.TextColor = Color.Red; }
                testValue = Convert.ToDouble(U_High_On_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33554), (ushort)(testValue * 10));
                if (con.FormatCheck == false) { U_High_On_Val.TextColor = Color.Red; }

                // The delayed high stage goes to 33558–33560, past the low block at 33555–33557
                // that is written later.
                testValue = Convert.ToDouble(U_High_Off_Slow_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33558), (ushort)(testValue * 10));
                if (con.FormatCheck == false) { U_High_Off_Slow_Val.TextColor = Color.Red; }
                testValue = Convert.ToDouble(U_High_Off_Slow_T_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33559), (ushort)(testValue * 100));
                if (con.FormatCheck == false) { U_High_Off_Slow_T_Val.TextColor = Color.Red; }
                testValue = Convert.ToDouble(U_High_On_Slow_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33560), (ushort)(testValue * 10));
                if (con.FormatCheck == false) { U_High_On_Slow_Val.TextColor = Color.Red; }

                // The second delayed high stage goes to 33564–33566, the highest addresses written
                // here.
                testValue = Convert.ToDouble(U_High_Off_Slow_2_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33564), (ushort)(testValue * 10));
                if (con.FormatCheck == false) { U_High_Off_Slow_2_Val.TextColor = Color.Red; }
                testValue = Convert.ToDouble(U_High_Off_Slow_T_2_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33565), (ushort)(testValue * 100));
                if (con.FormatCheck == false) { U_High_Off_Slow_T_2_Val.TextColor = Color.Red; }
                testValue = Convert.ToDouble(U_High_On_Slow_2_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33566), (ushort)(testValue * 10));
                if (con.FormatCheck == false) { U_High_On_Slow_2_Val.TextColor = Color.Red; }

                // The low stage fills 33555–33557, between the first and delayed high stages.
                testValue = Convert.ToDouble(U_Low_Off_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33555), (ushort)(testValue * 10));
                if (con.FormatCheck == false) { U_Low_Off_Val.TextColor = Color.Red; }
                testValue = Convert.ToDouble(U_Low_Off_T_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33556), (ushort)(testValue * 100));
                if (con.FormatCheck == false) { U_Low_Off_T_Val.TextColor = Color.Red; }
                testValue = Convert.ToDouble(U_Low_On_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33557), (ushort)(testValue * 10));
                if (con.FormatCheck == false) { U_Low_On_Val.TextColor = Color.Red; }

                // The delayed low stage fills 33561–33563, between the two delayed high stages.
                testValue = Convert.ToDouble(U_Low_Off_Slow_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33561), (ushort)(testValue * 10));
                if (con.FormatCheck == false) { U_Low_Off_Slow_Val.TextColor = Color.Red; }
                testValue = Convert.ToDouble(U_Low_Off_Slow_T_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33562), (ushort)(testValue * 100));
                if (con.FormatCheck == false) { U_Low_Off_Slow_T_Val.TextColor = Color.Red; }
                testValue = Convert.ToDouble(U_Low_On_Slow_Val.Text);
                con.RecieveAndCheck(1, 6, DecToHexAddr(33563), (ushort)(testValue * 10));
                if (con.FormatCheck == false) { U_Low_On_Slow_Val.TextColor = Color.Red; }

                // Reached only when no parse or call threw. REFRESH and the success message at
                // index 61 appear even if some writes failed their check and their entries turned
                // red.
                Global.Refresh.Text = "REFRESH";
                DisplayAlert("", Lang_Output[61], "OK");
            }
            catch (Exception exc)
            {
                // Exact type comparison: only a FormatException shows the format message. Any
                // other exception type, including one raised by RecieveAndCheck, is handled as a
                // lost connection.
                if (exc.GetType() == Formatexcept.GetType())
                {
                    // The title is index 66 and the message is index 65 of the chosen table.
                    DisplayAlert(Lang_Output[66], Lang_Output[65], "OK");
                }
                else
                {
                    // This is the same alert as in OnAppearing, shown once while firstopen is
                    // true. The page's own alert with title 66 and message 67 follows on every
                    // such failure.
                    if (Global.firstopen) { Global.firstopen = false; DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]); }
                    Global.Refresh.Text = "OFFLINE";
                    DisplayAlert(Lang_Output[66], Lang_Output[67], "OK");
                }
            }
        }
    }
}
