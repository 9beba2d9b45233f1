/*
 * Sets up an inverter over Modbus from a Xamarin.Forms page during setup. It checks the Wi-Fi
 * link, sets the device clock and lists inverter ids, countries and grid codes, and on SET it
 * writes the chosen grid code and the cloud registration fields. OnAppearing and
 * Btn_Reload_Clicked read the firmware version into COMM_version, then fill the lists either from
 * a name table on the device (versions 02.12 and 02.13) or from a bitmask kept in country_bits.
 * Country_pickerSelectedIndexChanged turns the chosen country into grid-code entries and records
 * their bit numbers in save_country_value, which Btn_SET_Clicked sends to the device before
 * Write_RegDATA runs. A lost link or a failed register access opens the Wi-Fi picker popup, and
 * the page waits by polling WiFi_Control_Center.Is_Selecting_Device; a successful SET replaces the
 * application's main page.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllCountryPage : ContentPage
    {
        /// <summary>
        /// All register access on this page uses device address 1 and the standard Modbus function
        /// codes: 3 reads holding registers, 4 reads input registers, and 6 writes one holding
        /// register. Lang_Output and Lang_Display hold the label and alert tables of the language
        /// chosen in the constructor.
        /// </summary>
        string[] Lang_Output;
        /// <summary>
        /// Entries are read only by position: 1 and 2 in Btn_SET_Clicked, 5 to 12 in Write_RegDATA.
        /// A table with fewer than 13 entries throws IndexOutOfRange at the first alert that needs
        /// a missing position, and the surrounding catch then handles it like a failed write.
        /// </summary>
        string[] Lang_Display;
        /// <summary>
        /// Bit n is bit n % 16 of register 0xA135 + n / 16. It is built in OnAppearing and
        /// Btn_Reload_Clicked and read when the country changes.
        /// </summary>
        BitArray country_bits;
        /// <summary>
        /// Takes the local time just before each clock write in OnAppearing, Btn_Reload_Clicked and
        /// both SET branches. It is only used to work out the seconds sent to registers 784 and
        /// 785, and it is overwritten each time, so it holds no lasting state between calls.
        /// </summary>
        DateTime devicetime;
        /// <summary>
        /// This is the value of register 797 at the last appearance. When nonzero, the grid-code
        /// registers are not written on SET.
        /// </summary>
        int read_country_id;
        /// <summary>
        /// Title is set from index 4 and then from index 9, so index 9 is the one shown.
        /// </summary>
        public void Change_Language()
        {
            // Every assignment reads a fixed index of Lang_Output. Because the constructor calls
            // this method outside any try, a label table with fewer than 10 entries would throw
            // IndexOutOfRange out of page construction itself.
            id_label.Text = Lang_Output[0];
            Country_label.Text = Lang_Output[1];
            GridCode_label.Text = Lang_Output[2];
            Btn_SetPost.Text = Lang_Output[3];
            Title = Lang_Output[4];
            Reg_label.Text = Lang_Output[5];
            // A Xamarin.Forms Picker shows its Title while no item is selected, so these three
            // texts act as the placeholder prompts of the id, country and grid-code pickers.
            id_picker.Title = Lang_Output[6];
            Country_picker.Title = Lang_Output[7];
            GridCode_picker.Title = Lang_Output[8];
            Title = Lang_Output[9];
        }
        /// <summary>
        /// Compares the table lengths of EN, DE, FR and JP, for both labels and alerts. A length
        /// difference or an exception shows an alert.
        /// </summary>
        void Check_Language_Array()
        {
            // The try only guards the length reads. A null table would throw
            // NullReferenceException on Length and reach the catch below, which shows an alert
            // too.
            try
            {
                // The comparisons chain neighbours (EN to DE, DE to FR, FR to JP), so all four
                // tables of one kind have equal lengths only when every link holds. With the
                // tables as shown, each label table has 12 entries and each alert table 13, so
                // neither alert appears.
                if (Lang_EN.Length != Lang_DE.Length || Lang_DE.Length != Lang_FR.Length || Lang_FR.Length != Lang_JP.Length
                    || Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length || Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length || Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length)
                {
                    // DisplayAlert returns a Task that is not awaited here, so the method returns
                    // at once while the alert is still on screen.
                    DisplayAlert("", "Language loading complete", "OK");
                }
            }
            catch
            {
                // The button text differs from the one above, which is the only visible way to
                // tell the exception path from a length mismatch.
                DisplayAlert("", "Language loading complete", "OK!");
            }
        }
        /// <summary>
        /// Positions are shared by all languages. Entries 0 to 9 feed Change_Language, and 10 and
        /// 11 are the loading texts of Write_RegDATA and Btn_SET_Clicked. A new string needs the
        /// same position in every table.
        /// </summary>
        public string[] Lang_EN = { 
                                      "Inverter ID:",
                                      "Country:",
                                      "Grid Code:",
                                      "SET",
                                      "Initial Settings",
                                      "Registration information is saved ...",
                                      "Select ID",
                                      "Select Country",
                                      "Select Grid Code",
                                      "Initial Settings",
                                      "Updating registration information in inverter",
                                      "Updating settings",
                                  };
        /// <summary>
        /// Chosen by LanguageSet 1. It has the same 12 positions as Lang_EN, and since the length
        /// check does not include it, that count has to be kept equal to the other tables by hand.
        /// </summary>
        public string[] Lang_CH = { 
                                      "逆變器 ID:",
                                      "國家名稱:",
                                      "法規:",
                                      "設定",
                                      "初始設定",
                                      "寫入註冊資訊...",
                                      "選擇ID",
                                      "選擇國別",
                                      "選擇法規",
                                      "初期設定",
                                      "更新逆變器的註冊資訊中",
                                      "更新設定值中",
                                  };
        /// <summary>
        /// Chosen by LanguageSet 2. Position 3 is the SET button text and positions 10 and 11 are
        /// the loading texts, so a new string must go in at the same position as in Lang_EN.
        /// </summary>
        public string[] Lang_DE = { 
                                      "Wechselrichter-ID:",
                                      "Land:",
                                      "Netztyp:",
                                      "SPEICHERN",
                                      "Basiseinstellungen",
                                      "Registierungsinformationen werden gespeichert …",
                                      "Wählen Sie einen Wechselrichter aus.",
                                      "Land auswählen",
                                      "Netztyp auswählen",
                                      "Basiseinstellungen",
                                      "Registrierungsinformationen im Wechselrichter werden aktualisiert",
                                      "Einstellungen werden aktualisiert",
                                  };
        /// <summary>
        /// Chosen by LanguageSet 3. Like the other label tables, it has 12 entries; positions 4 and
        /// 9 both hold the page title text.
        /// </summary>
        public string[] Lang_FR = { 
                                      "ID de l'onduleur :",
                                      "Pays:",
                                      "Code de réseau:",
                                      "SAUVEGARDER",
                                      "Réglages de base",
                                      "Enregistrement des informations en cours…",
                                      "Sélectionnez un onduleur.",
                                      "Sélectionnez un pays",
                                      "Sélectionnez un réseau",
                                      "Réglages de base",
                                      "Mise à jour des informations d'enregistrement dans l'onduleur",
                                      "Mise à jour des paramètres",
                                  };
        /// <summary>
        /// Chosen by LanguageSet 4. Positions 10 and 11 hold English text in this table, so the
        /// loading texts during SET read in English under this setting.
        /// </summary>
        public string[] Lang_JP = { 
                                      "機器ID:",
                                      "国名:",
                                      "グリッドコード:",
                                      "設定",
                                      "初期設定",
                                      "登録情報を記入",
                                      "ID選択",
                                      "国選択",
                                      "Grid Code選択",
                                      "初期設定",
                                      "Updating registration information in inverter",
                                      "Updating settings",

                                  };
        /// <summary>
        /// Alert positions 1 and 2 are the selection alerts in Btn_SET_Clicked. Positions 5 to 12
        /// are the per-field failures in Write_RegDATA, in order: e-mail, password, plant name,
        /// inverter count, tariff, currency, latitude, longitude.
        /// </summary>
        public string[] Lang_EN_DisplayAlert = { 
                                                   "Please connect your mobile device to the Inverter",
                                                   "Please select a 'Grid code'.",
                                                   "please select a 'Country' and a 'Grid Code'",
                                                   "The Wi-Fi signal is too weak.",
                                                   "ok",
                                                   "Write Email Fail",
                                                   "Write Password Fail",
                                                   "Write Plant Name Fail",
                                                   "Write Inv Num Fail",
                                                   "Write Tariff Fail",
                                                   "Write Currency Fail",
                                                   "Write Latitude Fail",
                                                   "Write Longitude Fail",
                                               };
        /// <summary>
        /// Positions 0 to 3 are in the selected language and positions 5 to 12 keep the English
        /// field-failure texts; the count of 13 matches Lang_EN_DisplayAlert so every index used by
        /// Write_RegDATA resolves.
        /// </summary>
        public string[] Lang_CH_DisplayAlert = { 
                                                   "請連線Wi-Fi到逆變器",
                                                   "請選擇Grid code",
                                                   "請選擇國別與Grid code",
                                                   "Wi-Fi訊號微弱",
                                                   "ok",
                                                   "Write Email Fail",
                                                   "Write Password Fail",
                                                   "Write Plant Name Fail",
                                                   "Write Inv Num Fail",
                                                   "Write Tariff Fail",
                                                   "Write Currency Fail",
                                                   "Write Latitude Fail",
                                                   "Write Longitude Fail",
                                               };
        /// <summary>
        /// Chosen together with Lang_DE. Positions 5 to 12 keep the field order of Write_RegDATA:
        /// e-mail, password, plant name, inverter count, tariff, currency, latitude, longitude.
        /// </summary>
        public string[] Lang_DE_DisplayAlert = { 
                                                   "Bitte verbinden Sie Ihr Mobilgerät mit dem Wechselrichter.",
                                                   "Bitte wählen Sie einen Netztyp.",
                                                   "Bitte wählen Sie ein Land und einen Netztyp.",
                                                   "Das WLAN (Wi-Fi)-Signal ist zu schwach.",
                                                   "ok",
                                                   "Speichern der E-Mail-Adresse fehlgeschlagen",
                                                   "Speichern des Passworts fehlgeschlagen",
                                                   "Speichern des Anlagennamens fehlgeschlagen",
                                                   "Speichern der Anzahl der Wechselrichter fehlgeschlagen",
                                                   "Speichern des Tarifs fehlgeschlagen",
                                                   "Speichern der Währung fehlgeschlagen",
                                                   "Speichern des Breitengrads fehlgeschlagen",
                                                   "Speichern des Längengrads fehlgeschlagen",
                                               };
        /// <summary>
        /// Chosen together with Lang_FR. Position 2 starts with a space, which appears as-is in the
        /// alert shown when country or grid code is missing.
        /// </summary>
        public string[] Lang_FR_DisplayAlert = { 
                                                   "Veuillez connecter votre appareil mobile à l'onduleur.",
                                                   "Veuillez sélectionner un code de réseau.",
                                                   " Veuillez sélectionner le nom du pays et un code réseau.",
                                                   "Le signal Wi-Fi de l'onduleur est trop faible.",
                                                   "ok",
                                                   "Echec d'enregistrement de l'adresse mail.",
                                                   "Echec d'enregistrement du mot de passe.", 
                                                   "Echec d'enregistrement du nom de la centrale.",
                                                   "Echec d'enregistrement de l'ID de l'onduleur.", 
                                                   "Echec d'enregistrement du tarif.",   
                                                   "Echec d'enregistrement de la monnaie.",
                                                   "Echec d'enregistrement de la latitude.",
                                                   "Echec d'enregistrement de la longitude.",
                                               };
        /// <summary>
        /// Chosen together with Lang_JP. Positions 5 to 12 are the English field-failure texts, as
        /// in the CH table.
        /// </summary>
        public string[] Lang_JP_DisplayAlert = { 
                                                   "モバイル機器をインバータに接続してください。", 
                                                   "「グリッドコード」を選択してください。",
                                                   "「国」と「グリッドコード」を選択してください。",
                                                   "Wi-Fi信号が弱すぎます",
                                                   "ok",
                                                   "Write Email Fail",
                                                   "Write Password Fail",
                                                   "Write Plant Name Fail", 
                                                   "Write Inv Num Fail", 
                                                   "Write Tariff Fail", 
                                                   "Write Currency Fail", 
                                                   "Write Latitude Fail", 
                                                   "Write Longitude Fail", 
                                               };
        /// <summary>
        /// This is the zero point of the device clock value written to registers 784 and 785. It is
        /// parsed with the current culture and has Kind Unspecified.
        /// </summary>
        DateTime RTCStartDate = Convert.ToDateTime("1970-01-01 00:00:00");
        /// <summary>
        /// Holds the firmware version text from input register 40963, such as "02.12". It stays
        /// empty until OnAppearing or Btn_Reload_Clicked reads it. The empty string matches neither
        /// name-table version, so a SET before any read takes the bitmask branch.
        /// </summary>
        string COMM_version = "";
        /// <summary>
        /// Maps a GridCode_picker index to the grid-code bit number written to register 48161. One
        /// country fills at most 22 slots, for Australia &amp; New Zealand: 1 + 20 + 1.
        /// </summary>
        int[] save_country_value = new int[64];
        /// <summary>
        /// No device access happens here. The language tables are chosen once, and all register
        /// reads wait for OnAppearing, which Xamarin.Forms calls after construction whenever the
        /// page is shown.
        /// </summary>
        public AllCountryPage()
        {
            // Must come first: the labels and pickers that Change_Language writes are created by
            // InitializeComponent from the XAML, and they are null before it runs.
            InitializeComponent();
            Global.nowpage = 16;
            // LanguageSet 0 to 4 selects EN, CH, DE, FR or JP; any other value falls back to
            // English.
            switch (Global.LanguageSet)
            {
                // CopyString fills Lang_Output and Lang_Display by ref from the chosen tables.
                // Label and alert tables are always picked in pairs, so both come from the same
                // language.
                case 0: FunctionTable.CopyString(Lang_EN, ref Lang_Output); FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display); break;
                case 1: FunctionTable.CopyString(Lang_CH, ref Lang_Output); FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display); break;
                case 2: FunctionTable.CopyString(Lang_DE, ref Lang_Output); FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display); break;
                case 3: FunctionTable.CopyString(Lang_FR, ref Lang_Output); FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display); break;
                case 4: FunctionTable.CopyString(Lang_JP, ref Lang_Output); FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display); break;
                default: FunctionTable.CopyString(Lang_EN, ref Lang_Output); FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display); break;
            }
            // Runs after the switch because it reads Lang_Output. If Lang_Output were still null,
            // the first index in Change_Language would throw.
            Change_Language();
        }
        /// <summary>
        /// Probe that reads input register 49152 from device 1; any exception counts as no link. On
        /// failure it opens the Wi-Fi picker, waits until the selection ends, and returns 1 whether
        /// or not the link came back. Callers must probe again.
        /// </summary>
        public async Task<int> test_inverter()
        {
            try
            {
                // Each probe builds a fresh Modbus object and asks device 1 for one input register
                // with function 4. Only a thrown exception counts as failure here.
                Modbus m = new Modbus();
                m.RecieveAndCheck(1, 4, 49152, 1);
                // The decoded value is discarded. Any reply that RecieveAndCheck and bytetovalue
                // accept without throwing counts as a live link, whatever number it carries.
                m.bytetovalue(m.recievedata, 1);
                // On success no await has run, so the whole probe, including any wait inside
                // RecieveAndCheck, completes synchronously on the caller's thread.
                return 0;

            }
            catch
            {
                try
                {
                    // Every path on this page that opens the Wi-Fi picker first sets Scan_Target
                    // to 2. The value is only passed on here, and its meaning belongs to
                    // WiFi_Control_Center.
                    WiFi_Control_Center.Scan_Target = 2;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());
                    // The wait works only if Is_Selecting_Device is already true when
                    // PushPopupAsync returns. If it is false at that point, the loop ends at once
                    // and 1 is returned right away.
                    while (WiFi_Control_Center.Is_Selecting_Device)
                        await Task.Delay(TimeSpan.FromSeconds(1));
                }
                catch { }
                // 1 is also returned when opening the popup itself fails, because the inner catch
                // swallows that exception.
                return 1;
            }
        }
        /// <summary>
        /// The same probe without any UI. It returns 0 when the inverter answered and 1 on any
        /// exception.
        /// </summary>
        public async Task<int> test_inverter2()
        {
            try
            {
                // This method contains no await, so despite its Task signature it runs
                // synchronously. Each call from OnAppearing or the SET handler therefore blocks
                // the UI thread for as long as RecieveAndCheck takes.
                Modbus m = new Modbus();
                m.RecieveAndCheck(1, 4, 49152, 1);
                m.bytetovalue(m.recievedata, 1);
                return 0;
            }
            catch
            {
                // Any exception type, including one from bytetovalue on a short reply, becomes 1.
                // No detail is kept for the caller.
                return 1;
            }
        }
        /// <summary>
        /// Runs every time the page appears. It makes sure the inverter answers, then reads the
        /// grid-code state, inverter ids, version, clock and country lists. Any exception lands in
        /// the catch, which opens the Wi-Fi picker and waits. The lists are filled again only by
        /// Btn_Reload_Clicked or the next appearance.
        /// </summary>
        protected async override void OnAppearing()
        {
            // Everything from the guard to the end of the bitmask branch shares this one try. A
            // failure at any register access stops the rest of the reads and leaves the pickers
            // filled only as far as they got.
            try
            {
                // Returns while a switch to the cloud, a device selection or a reconnect is in
                // progress. This way a page appearance during one of those does not start another
                // probe and reconnect on top of it.
                if (Global.Switching_To_Cloud || WiFi_Control_Center.Is_Selecting_Device || Global.RequestNetwork_Is_Working)
                    return;
                // In the registration and add-inverter flows, a failed probe triggers an automatic
                // reconnect with the spinner shown. RequestNetwork_Is_Working stays true for the
                // whole attempt, so re-entry hits the guard above. The next probe comes 2 s after
                // the reconnect returns.
                if ((Global.Enter_From_Registeration || Global.Enter_From_Add_Inverter) && await test_inverter2() != 0)
                {
                    loading.IsRunning = true;
                    loading.IsVisible = true;
                    Global.RequestNetwork_Is_Working = true;

                    // A new WiFi_Control_Center is built only to call Connect_To_Inv. On this path
                    // it is never pushed as a popup, so no user choice is involved.
                    await new WiFi_Control_Center().Connect_To_Inv();

                    // Is_Selecting_Device is reset here so that later polling loops on this page,
                    // which wait while it is true, do not hang on a value left over from the
                    // reconnect.
                    WiFi_Control_Center.Is_Selecting_Device = false;
                    Global.RequestNetwork_Is_Working = false;
                    loading.IsRunning = false;
                    loading.IsVisible = false;
                    await Task.Delay(TimeSpan.FromSeconds(2));
                }
                // Loops until the inverter answers or a switch to the cloud starts. The
                // registration flows reconnect on their own; other flows open the Wi-Fi picker and
                // poll Is_Selecting_Device once per second. Leaving the loop because of
                // Switching_To_Cloud still runs the register reads below.
                while (await test_inverter2() != 0 && !Global.Switching_To_Cloud)
                {
                    if (Global.Enter_From_Registeration || Global.Enter_From_Add_Inverter)
                    {
                        Global.RequestNetwork_Is_Working = true;
                        // Same reconnect as above but without the spinner. Each failed probe in
                        // the loop triggers another Connect_To_Inv, with no delay between
                        // attempts.
                        await new WiFi_Control_Center().Connect_To_Inv();

                        WiFi_Control_Center.Is_Selecting_Device = false;
                        Global.RequestNetwork_Is_Working = false;
                    }
                    else
                    {
                        WiFi_Control_Center.Scan_Target = 2;
                        // A new popup instance is pushed on each pass, so a user who closes the
                        // picker while the link is still down sees it again at the next failed
                        // probe.
                        await Navigation.PushPopupAsync(new WiFi_Control_Center());

                        while (WiFi_Control_Center.Is_Selecting_Device)
                            await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }
                // One Modbus object serves every read and write below. Each RecieveAndCheck
                // replaces recievedata, so a value has to be taken out right after the call that
                // fetched it and before the next call.
                Modbus m = new Modbus();
                // 21930 goes to register 60515 before register 797 is read. Btn_SET_Clicked writes
                // the same word before its own writes.
                m.RecieveAndCheck(1, 6, 60515, 21930);
                // Function 3 reads one holding register. bytetovalue then takes the 16-bit value
                // out of the reply for the comparison below.
                m.RecieveAndCheck(1, 3, 797, 1);
                // Btn_SET_Clicked writes the chosen entry to register 797. When it already reads
                // nonzero, the country and grid-code rows are hidden and Btn_SET_Clicked writes
                // neither 797 nor 48161.
                read_country_id = Convert.ToInt32(m.bytetovalue(m.recievedata, 1));
                if (read_country_id != 0)
                {
                    Country_label.IsVisible = false;
                    Country_picker.IsVisible = false;
                    GridCode_label.IsVisible = false;
                    GridCode_picker.IsVisible = false;
                }
                else
                {
                    Country_label.IsVisible = true;
                    Country_picker.IsVisible = true;
                    GridCode_label.IsVisible = true;
                    GridCode_picker.IsVisible = true;
                }
                // Clearing all three lists before refilling keeps repeated appearances from adding
                // duplicates. Clearing Country_picker also drops its current selection.
                id_picker.Items.Clear();
                Country_picker.Items.Clear();
                GridCode_picker.Items.Clear();
                // Inverter ids run from 1 to 30, and the picker index is id - 1. Btn_SET_Clicked
                // writes SelectedIndex + 1 to register 48163.
                for (var i = 1; i < 31; i++)
                {
                    id_picker.Items.Add((i).ToString());
                }
                // Index 0 selects id 1 as the default. The cloud id below may replace it.
                id_picker.SelectedIndex = 0;
                if (Global.Add_Inverter_or_Plant == 2)
                {
                    // With Add_Inverter_or_Plant 2, the id comes from Global.cloud_inv_number and
                    // is locked: "5" selects index 4. A value that Convert.ToByte cannot parse
                    // throws and ends in the catch.
                    id_picker.SelectedIndex = Convert.ToByte(Global.cloud_inv_number) - 1;
                    id_picker.IsEnabled = false;
                }
                // Input register 40963 holds the version as two bytes, each printed with two
                // digits: bytes 2 and 12 give "02.12". COMM_version also decides the write path in
                // Btn_SET_Clicked.
                m.RecieveAndCheck(1, 4, 40963, 1);
                COMM_version = "";
                COMM_version = m.recievedata[3].ToString("00") + "." + m.recievedata[4].ToString("00");
                //RTC
                devicetime = DateTime.Now;
                // DateTime.Now is local time and RTCStartDate carries no time zone. DateTime
                // subtraction ignores Kind, so this count is local wall-clock seconds, not UTC
                // seconds.
                TimeSpan ts = devicetime - RTCStartDate;
                // The clock is sent as seconds since 1970-01-01, split over register 784 (high
                // word) and 785 (low word). The casts truncate. For ts.TotalSeconds =
                // 1,700,000,000, dividing by 65536 gives 25939, and the remainder is 61696,
                // because 25939 * 65536 = 1,699,938,304.
                m.RecieveAndCheck(1, 6, 784, (ushort)((ts).TotalSeconds / (65536)));
                // The remainder is taken from the fractional TotalSeconds before the cast, so a
                // value such as 61696.7 is cut to 61696 in the low word.
                m.RecieveAndCheck(1, 6, 785, (ushort)((ts).TotalSeconds % (65536)));
                // This blocks the calling thread, here the UI thread, for half a second between
                // the clock writes and the read-back of both clock words.
                System.Threading.Tasks.Task.Delay(500).Wait();
                // The two words read back are not examined. Only an exception from this read
                // matters, and it sends control to the catch.
                m.RecieveAndCheck(1, 3, 784, 2);
                // Only the exact strings "02.12" and "02.13" take this path, where grid codes come
                // from the device's name table and the country picker stays hidden. Every other
                // version lists countries from the bitmask at 0xA135.
                if (String.Compare(COMM_version, "02.12") == 0 || String.Compare(COMM_version, "02.13") == 0)
                {
                    Country_label.IsVisible = false;
                    Country_picker.IsVisible = false;
                    // Function 3 on 60641 fetches the entry count of the device's name table; the
                    // following loop walks every entry from 0 up to that count.
                    m.RecieveAndCheck(1, 3, 60641, 1);
                    // The entry count is the low byte of register 60641 (recievedata[4]); the high
                    // byte is ignored, so the count is at most 255.
                    Global.TotalCountryNum = m.recievedata[4];
                    // CountryName is reallocated on each load, so names from an earlier load are
                    // dropped. Its slots start as null, and appending a character to null in C#
                    // yields just that character, so each name builds up from empty.
                    Global.CountryName = new string[Global.TotalCountryNum];
                    for (var i = 0; i < Global.TotalCountryNum; i++)
                    {
                        // Entry i is selected by writing i to register 60640. Its index byte is
                        // then read from 60642 and its name from the 15 registers at 60643. The
                        // name is 30 bytes, recievedata[3] to [32], cut at the first NUL. A name
                        // that fills all 30 bytes simply ends there.
                        m.RecieveAndCheck(1, 6, 60640, (byte)i);
                        m.RecieveAndCheck(1, 3, 60642, 1);
                        // Entry i's index byte is the low byte of register 60642. Btn_SET_Clicked
                        // later sends record_country_index[k + 2] to register 797 for grid-code
                        // picker index k.
                        Global.record_country_index[i] = m.recievedata[4];
                        m.RecieveAndCheck(1, 3, 60643, 15);
                        for (var j = 3; j <= 32; j++)
                        {
                            if (m.recievedata[j] == 0)
                                break;
                            // ASCII.Chr turns each reply byte into a character. Bytes are taken in
                            // reply order, which puts the high byte of each register first in the
                            // name.
                            Global.CountryName[i] += (ASCII.Chr(m.recievedata[j])).ToString();
                        }
                        // Entries 0 and 1 are read but not listed, so GridCode_picker index k
                        // stands for entry k + 2. Btn_SET_Clicked adds the 2 back when it writes
                        // register 797.
                        if (i >= 2)
                        {
                            GridCode_picker.Items.Add(Global.CountryName[i]);
                        }
                    }
                }
                else
                {
                    //country_bits
                    byte[] tempReg = new byte[256];
                    // Function 4 reads 26 input registers from 0xA135, but this loop copies only
                    // the first 14 of them (28 bytes). Each register arrives high byte first,
                    // starting at recievedata[3]. The swap puts the low byte first because
                    // BitArray numbers bits from bit 0 of byte 0. So bit n of country_bits is bit
                    // n % 16 of register 0xA135 + n / 16. For example, a first register of 0x0104
                    // sets bits 2 and 8.
                    m.RecieveAndCheck(1, 4, 0xA135, 26);
                    // The loop steps i = 0, 2, …, 26. Register r's high byte sits at recievedata[3
                    // + 2r] and its low byte at recievedata[4 + 2r], so tempReg gets low byte,
                    // high byte for each of the 14 registers.
                    for (int i = 0; i < 28; i += 2)
                    {
                        tempReg[i] = m.recievedata[i + 4];
                        tempReg[i + 1] = m.recievedata[i + 3];
                    }
                    // tempReg is 256 bytes long, so country_bits has 2048 bits. Every bit past 223
                    // is always false, and the highest bit tested on this page is 198.
                    country_bits = new BitArray(tempReg);
                    // picker_index counts the entries added below, starting from -1, so after the
                    // blocks it equals Country_picker.Items.Count - 1.
                    int picker_index = -1;
                    // Each block adds one country name when any bit in its range is set, and the
                    // break keeps a country from being added twice. Names are added in
                    // all_country_name order and only for countries that have a set bit. So a
                    // Country_picker index is not a country number, and
                    // Country_pickerSelectedIndexChanged has to match by name.
                    for (var i = 2; i <= 5; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[0]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 6; i <= 9; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[1]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 10; i <= 25; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[2]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 26; i <= 29; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[3]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 30; i <= 40; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[4]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 41; i <= 41; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[5]);
                            picker_index++;
                            break;
                        }
                    }
                    // Bits 42 to 44 decide whether entry 6 of all_country_name is listed. In
                    // Country_pickerSelectedIndexChanged, however, the Austria block reads only
                    // bits 42 and 44 and bit 43 goes to the Australia & New Zealand block, so
                    // these ranges and the grid-code ranges do not line up bit for bit.
                    for (var i = 42; i <= 44; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[6]);
                            picker_index++;
                            break;
                        }
                    }
                    // Bits 45 to 64 list entry 7. The Australia & New Zealand block in
                    // Country_pickerSelectedIndexChanged also reads bits 43 and 80, so a country
                    // can show grid codes from bits that did not cause it to be listed.
                    for (var i = 45; i <= 64; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[7]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 65; i <= 78; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[8]);
                            picker_index++;
                            break;
                        }
                    }
                    // Bits 79 to 87 list entry 9. Bit 80 lies in this range and is also read by
                    // the Australia & New Zealand block, so one set bit 80 can list this country
                    // and also add a grid code under Australia & New Zealand.
                    for (var i = 79; i <= 87; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[9]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 88; i <= 99; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[10]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 100; i <= 100; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[11]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 101; i <= 101; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[12]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 102; i <= 102; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[13]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 103; i <= 108; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[14]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 109; i <= 110; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[15]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 111; i <= 112; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[16]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 113; i <= 114; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[17]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 115; i <= 116; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[18]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 117; i <= 118; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[19]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 119; i <= 131; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[20]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 132; i <= 132; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[21]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 133; i <= 133; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[22]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 134; i <= 139; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[23]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 140; i <= 147; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[24]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 148; i <= 163; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[25]);
                            picker_index++;
                            break;
                        }
                    }
                    // Only bit 164 is tested for entry 26, and bit 165 is skipped before the next
                    // range starts at 166. If bit 165 alone is set, this country is not listed,
                    // although the Namibia grid-code block reads bits 164 and 165.
                    for (var i = 164; i <= 164; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[26]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 166; i <= 167; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[27]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 168; i <= 168; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[28]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 169; i <= 171; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[29]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 172; i <= 173; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[30]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 174; i <= 193; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[31]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 194; i <= 195; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[32]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 196; i <= 196; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[33]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 197; i <= 197; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[34]);
                            picker_index++;
                            break;
                        }
                    }
                    // Bit 198 is the highest bit that lists a country. Bits 199 to 223 are decoded
                    // into country_bits but never read on this page.
                    for (var i = 198; i <= 198; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[35]);
                            picker_index++;
                            break;
                        }
                    }
                    // When this changes the selection, SelectedIndexChanged runs and fills
                    // GridCode_picker and save_country_value from country_bits. That is why
                    // country_bits must already be built at this point.
                    Country_picker.SelectedIndex = 0;

                    for (int i = 0; i < Country_picker.Items.Count; i++)
                    {
                        // ToUpper on both sides makes this match case-insensitive. If
                        // cloud_country matches no entry, the first country stays selected. A null
                        // cloud_country throws and ends in the catch.
                        if (String.Compare(Global.cloud_country.ToUpper(), Country_picker.Items[i].ToUpper()) == 0)
                        {
                            Country_picker.SelectedIndex = i;
                            break;
                        }
                    }
                    // The cloud record may say "Australia" or "New Zealand" while the picker lists
                    // the combined name. This maps both to that entry and overrides the match
                    // above.
                    if (String.Compare(Global.cloud_country.ToUpper(), "Australia".ToUpper()) == 0 || String.Compare(Global.cloud_country.ToUpper(), "New Zealand".ToUpper()) == 0)
                    {
                        // If the combined name is not in the list, this loop changes nothing, and
                        // the selection made by the exact-name match above, or index 0, stays.
                        for (int i = 0; i < Country_picker.Items.Count; i++)
                        {
                            if (String.Compare("Australia & New Zealand".ToUpper(), Country_picker.Items[i].ToUpper()) == 0)
                            {
                                Country_picker.SelectedIndex = i;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure from the guard onward ends here, including a register read that
                // fails partway through filling the lists. The pickers keep whatever entries had
                // been added, and nothing retries the reads after the popup closes.
                WiFi_Control_Center.Scan_Target = 2;
                await Navigation.PushPopupAsync(new WiFi_Control_Center());
                while (WiFi_Control_Center.Is_Selecting_Device)
                    await Task.Delay(TimeSpan.FromSeconds(1));
            }

        }
        void id_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
        }
        void Country_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
            // Any exception here is swallowed and leaves GridCode_picker as far as it got. One
            // case is indexing Items with SelectedIndex -1 while Country_picker has no selection.
            try
            {
                // GridCode_picker is rebuilt on every country change, but save_country_value is
                // not cleared. Its slots are overwritten from 0, so only the first
                // GridCode_picker.Items.Count entries belong to the current country. Names below
                // are compared case-sensitively and must equal the all_country_name entries
                // exactly. A name that matches no block leaves GridCode_picker empty.
                GridCode_picker.Items.Clear();
                /*0
                 * Netherlands 2~5
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Netherlands") == 0)
                {
                    // temp_index counts the grid codes added so far. Since the picker was just
                    // cleared and only one block fills it, temp_index always equals
                    // GridCode_picker.Items.Count here, which keeps picker index k and
                    // save_country_value[k] paired.
                    int temp_index = 0;
                    for (int i = 2; i <= 5; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            // Example: for Netherlands with bits 3 and 5 set, the picker lists
                            // all_country_table[3] and [5], and save_country_value starts 3, 5.
                            // Choosing the second entry makes Btn_SET_Clicked write 5 to register
                            // 48161.
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }

                    }
                }
                /*1
                 * Belgium 6~9
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Belgium") == 0)
                {
                    int temp_index = 0;
                    for (int i = 6; i <= 9; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*2
                 * France 10~25
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "France") == 0)
                {
                    int temp_index = 0;
                    // France spans 16 bits. With bits 10, 12 and 25 set, the picker lists
                    // all_country_table[10], [12] and [25], and save_country_value starts 10, 12,
                    // 25.
                    for (int i = 10; i <= 25; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*3
                 * Spain 26~29
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Spain") == 0)
                {
                    int temp_index = 0;
                    for (int i = 26; i <= 29; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*4
                 * Italy 30~40
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Italy") == 0)
                {
                    int temp_index = 0;
                    for (int i = 30; i <= 40; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }

                    }
                }
                /*5
                 * Greece 41
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Greece") == 0)
                {
                    int temp_index = 0;
                    // A single-bit range: Greece gets one grid code if bit 41 is set and an empty
                    // list otherwise.
                    for (int i = 41; i <= 41; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*6
                 * Austria 42 and 44
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Austria") == 0)
                {
                    int temp_index = 0;
                    // Two separate loops for bits 42 and 44 skip bit 43. With bits 42, 43 and 44
                    // all set, Austria lists only all_country_table[42] and [44], stored as 42,
                    // 44, because bit 43 is read by the Australia & New Zealand block below.
                    for (int i = 42; i <= 42; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                    for (int i = 44; i <= 44; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*7
                 * Australia 43, 45 ~ 64, 80
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Australia & New Zealand") == 0)
                {
                    int temp_index = 0;
                    for (int i = 43; i <= 43; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                    // Slots fill in bit order: first 43, then 45 to 64, then 80. With bits 43, 50
                    // and 80 set, the picker lists three entries and save_country_value starts 43,
                    // 50, 80.
                    for (int i = 45; i <= 64; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                    // Bit 80 also lies inside the Denmark range 79 to 87, so when it is set it
                    // appears as a grid code under both countries.
                    for (int i = 80; i <= 80; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*8
                 * Germany 65 ~ 78
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Germany") == 0)
                {
                    int temp_index = 0;
                    // Germany spans bits 65 to 78. With only bit 70 set, the picker has one entry
                    // and picking it makes SET write 70 to register 48161.
                    for (int i = 65; i <= 78; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }

                    }
                }
                /*9
                 * Denmark 79 ~ 87
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Denmark") == 0)
                {
                    int temp_index = 0;
                    for (int i = 79; i <= 87; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*10
                 * England 88 ~ 99
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "England") == 0)
                {
                    int temp_index = 0;
                    for (int i = 88; i <= 99; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*11
                 * Ireland 100
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Ireland") == 0)
                {
                    int temp_index = 0;
                    for (int i = 100; i <= 100; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*12
                 * Israel 101
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Israel") == 0)
                {
                    int temp_index = 0;
                    for (int i = 101; i <= 101; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*13
                 * Singapore 102
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Singapore") == 0)
                {
                    int temp_index = 0;
                    for (int i = 102; i <= 102; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*14
                 * Taiwan 103 ~ 108
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Taiwan") == 0)
                {
                    int temp_index = 0;
                    // Taiwan spans bits 103 to 108. With bits 104 and 107 set, picker index 1
                    // stands for bit 107.
                    for (int i = 103; i <= 108; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*15
                 * Korea 109 ~ 110
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Korea") == 0)
                {
                    int temp_index = 0;
                    for (int i = 109; i <= 110; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*16
                 * USA 111 ~ 112
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "USA") == 0)
                {
                    int temp_index = 0;
                    for (int i = 111; i <= 112; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*17
                 * Slovakia 113 ~ 114
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Slovakia") == 0)
                {
                    int temp_index = 0;
                    for (int i = 113; i <= 114; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*18
                 * Czech 115 ~ 116
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Czech") == 0)
                {
                    int temp_index = 0;
                    for (int i = 115; i <= 116; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*19
                 * Portugal 117 ~ 118
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Portugal") == 0)
                {
                    int temp_index = 0;
                    for (int i = 117; i <= 118; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*20
                 * China 119 ~ 131
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "China") == 0)
                {
                    int temp_index = 0;
                    for (int i = 119; i <= 131; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*21
                 * Bulgaria 132
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Bulgaria") == 0)
                {
                    int temp_index = 0;
                    for (int i = 132; i <= 132; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*22
                 * Hungary 133
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Hungary") == 0)
                {
                    int temp_index = 0;
                    for (int i = 133; i <= 133; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*23
                 * Thailand 134 ~ 139
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Thailand") == 0)
                {
                    int temp_index = 0;
                    for (int i = 134; i <= 139; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*24
                 * India 140 ~ 147
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "India") == 0)
                {
                    int temp_index = 0;
                    for (int i = 140; i <= 147; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*25
                 * Japan 148 ~ 163
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Japan") == 0)
                {
                    int temp_index = 0;
                    // Japan spans 16 bits, 148 to 163. All 16 set fill save_country_value slots 0
                    // to 15.
                    for (int i = 148; i <= 163; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*26
                 * Namibia 164 ~ 165
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Namibia") == 0)
                {
                    int temp_index = 0;
                    // This range reads bit 165 as well, but OnAppearing lists the country only
                    // when bit 164 is set. So bit 165 only shows up here when bit 164 is also set.
                    for (int i = 164; i <= 165; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*27
                 * Switzerland 166 ~ 167
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Switzerland") == 0)
                {
                    int temp_index = 0;
                    for (int i = 166; i <= 167; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*28
                 * Sweden 168
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Sweden") == 0)
                {
                    int temp_index = 0;
                    for (int i = 168; i <= 168; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*29
                 * Poland 169 ~ 171
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Poland") == 0)
                {
                    int temp_index = 0;
                    for (int i = 169; i <= 171; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*30
                 * South Africa 172 ~ 173
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "South Africa") == 0)
                {
                    int temp_index = 0;
                    for (int i = 172; i <= 173; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*31
                 * UL 174 ~ 193
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "UL") == 0)
                {
                    int temp_index = 0;
                    // UL spans 20 bits, 174 to 193, the same width as the 45 to 64 part of the
                    // Australia & New Zealand block.
                    for (int i = 174; i <= 193; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*32
                 * Hawayi 194 ~ 195
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Hawayi") == 0)
                {
                    int temp_index = 0;
                    for (int i = 194; i <= 195; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*33
                 * Turkey 196
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Turkey") == 0)
                {
                    int temp_index = 0;
                    for (int i = 196; i <= 196; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*34
                 * Brazil 197
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Brazil") == 0)
                {
                    int temp_index = 0;
                    for (int i = 197; i <= 197; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                /*35
                 * Nordics 198
                 */
                if (String.Compare(Country_picker.Items[Country_picker.SelectedIndex], "Nordics") == 0)
                {
                    int temp_index = 0;
                    for (int i = 198; i <= 198; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            GridCode_picker.Items.Add(Global.all_country_table[i]);
                            save_country_value[temp_index] = i;
                            temp_index++;
                        }
                    }
                }
                // Selects the first grid code when the list has entries, so SET has a grid code
                // without further input. In the name-table branch this handler is not what fills
                // GridCode_picker, because that branch adds the names directly.
                GridCode_picker.SelectedIndex = 0;
            }
            catch (Exception er) { }
        }
        void GridCode_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Returns true when every field was written, or when Main_Entry is not 3. It returns false
        /// after six failed read-backs in a row or on any exception. An alert appears only for
        /// read-back failures; the exception path returns false silently.
        /// </summary>
        public async Task<bool> Write_RegDATA()
        {
            try
            {
                int temp;
                byte temp2 = 0;
                // Only the success path below hides the spinner again. Every false return leaves
                // it running, and Btn_SET_Clicked hides it after the call.
                loading.IsRunning = true;
                loading_text.IsVisible = true;
                // Shows label table entry 10 while the registration fields are written.
                loading_text.Text = Lang_Output[10];
                // A separate Modbus object from the caller's, so recievedata here is independent
                // of the clock and grid-code writes made just before.
                Modbus m = new Modbus();
                // Register 60416 gets 0x0200 and then 0x8800, in this order, before any field is
                // written. This happens on every call, including when Main_Entry is not 3.
                m.RecieveAndCheck(1, 6, 60416, 0x0200);
                m.RecieveAndCheck(1, 6, 60416, 0x8800);
                // The registration block runs only when Global.Main_Entry is already 3 on entry.
                // Btn_SET_Clicked sets Main_Entry to 3 only after this method returns true, so
                // that assignment has no effect on the current call. In every other case, only the
                // two 60416 writes are sent before the method returns true.
                if (Global.Main_Entry == 3)
                {
                    byte[] b_cloud_email;
                    b_cloud_email = new byte[64];
                    // Only a string that ASCII.IsValidMail accepts is sent. Otherwise
                    // b_cloud_email keeps its 64 zero bytes, and 32 zero words are written in
                    // place of the address.
                    if (ASCII.IsValidMail(Settings.Cloud_Email))
                    {
                        // An odd length gets a NUL appended so the bytes pair into whole words:
                        // "abc" is sent as 0x6162, 0x6300. Without the pad, b_cloud_email[i + 1]
                        // would run past the end on the last word.
                        if (Settings.Cloud_Email.Length % 2 == 1)
                        {
                            // ASCII.ASC turns the padded text into bytes; with the NUL added, the
                            // result always has an even length, which the word loop below relies
                            // on.
                            b_cloud_email = ASCII.ASC(Settings.Cloud_Email + System.Convert.ToChar(0x00).ToString());
                        }
                        else
                        {
                            b_cloud_email = ASCII.ASC(Settings.Cloud_Email);
                        }
                    }
                    // Register 0xEC96 selects which field the following 0xEC97 words belong to,
                    // and it must be written before that field's words. This method uses 6 for
                    // e-mail, 7 password, 8 plant name, 16 inverter count, 9 tariff, 18 currency,
                    // 14 latitude and 13 longitude.
                    m.RecieveAndCheck(1, 6, 0xEC96, 6);
                    // The loop runs over the full byte array. For a 64-byte zero array it writes
                    // 32 words; for a real address it writes length / 2 words, so shorter
                    // addresses leave later words as they were.
                    for (int i = 0; i < b_cloud_email.Length; i += 2)
                    {
                        // Each word carries two ASCII bytes, with the first byte high: "ab"
                        // becomes 0x61 * 256 + 0x62 = 0x6162. Word n of a field goes to register
                        // 0xEC97 + n. For example, a 20-byte e-mail fills 0xEC97 to 0xECA0.
                        m.RecieveAndCheck(1, 6, (ushort)(0xEC97 + (i / 2)), (ushort)(b_cloud_email[i] * 256 + b_cloud_email[i + 1]));
                        // Status register 0x62FA is read after every word. A reply of 0x1100 means
                        // the word counts as written and no read-back follows. Any other reply
                        // triggers a read-back of the word just written, which is then compared
                        // with what was sent.
                        m.RecieveAndCheck(1, 3, 0x62FA, 1);
                        // bytetovalue reads the status word from the reply just received. Because
                        // the status is read after every single word, each field costs at least
                        // two transactions per word.
                        if (m.bytetovalue(m.recievedata, 1) != (ushort)0x1100)
                        {
                            m.RecieveAndCheck(1, 3, (ushort)(0xEC97 + (i / 2)), 1);
                            temp = m.bytetovalue(m.recievedata, 1);
                            if (temp != (ushort)(b_cloud_email[i] * 256 + b_cloud_email[i + 1]))
                            {
                                temp2++;
                                if (temp2 > 5)
                                {
                                    // DisplayAlert is not awaited, so false is returned while the
                                    // alert is still on screen, and the rest of the fields are
                                    // never sent.
                                    DisplayAlert("", Lang_Display[5], "ok");
                                    return false;
                                }
                                // Together with the loop's i += 2, this sends the same word again.
                                // temp2 counts consecutive failed read-backs and is shared by
                                // every field in this method. It is reset only by a matching
                                // read-back, so the sixth mismatch in a row aborts with the alert
                                // of the field being written at that moment.
                                i -= 2;
                            }
                            else temp2 = 0;
                        }
                    }
                    // Selector 7 is written once, before the first password word, by the same rule
                    // as the e-mail selector.
                    m.RecieveAndCheck(1, 6, 0xEC96, 7);
                    // The 16-byte array is replaced by ASCII.ASC's result, so the password length
                    // alone sets the word count: 10 characters make 5 words at 0xEC97 to 0xEC9B.
                    byte[] b_cloud_pw = new byte[16];
                    string st_pw;
                    st_pw = Settings.Cloud_Pw;
                    // The password gets the same NUL padding as the e-mail: 7 characters become 8
                    // bytes, sent as 4 words. There is no format check. A null Cloud_Pw throws on
                    // Length, and the catch turns that into false.
                    if (st_pw.Length % 2 == 1)
                        st_pw += System.Convert.ToChar(0x00).ToString();
                    // No upper length is enforced, so a long password simply writes more
                    // consecutive registers from 0xEC97 on.
                    b_cloud_pw = ASCII.ASC(st_pw);
                    for (int i = 0; i < b_cloud_pw.Length; i += 2)
                    {
                        m.RecieveAndCheck(1, 6, (ushort)(0xEC97 + (i / 2)), (ushort)(b_cloud_pw[i] * 256 + b_cloud_pw[i + 1]));
                        m.RecieveAndCheck(1, 3, 0x62FA, 1);
                        if (m.bytetovalue(m.recievedata, 1) != (ushort)0x1100)
                        {
                            m.RecieveAndCheck(1, 3, (ushort)(0xEC97 + (i / 2)), 1);
                            temp = m.bytetovalue(m.recievedata, 1);
                            if (temp != (ushort)(b_cloud_pw[i] * 256 + b_cloud_pw[i + 1]))
                            {
                                temp2++;
                                if (temp2 > 5)
                                {
                                    DisplayAlert("", Lang_Display[6], "ok");
                                    return false;
                                }
                                i -= 2;
                            }
                            else temp2 = 0;
                        }
                    }
                    m.RecieveAndCheck(1, 6, 0xEC96, 8);
                    // As with the password, the initial size is discarded. A plant name "Roof" is
                    // 4 bytes and goes out as two words, 0x526F and 0x6F66.
                    byte[] b_cloud_plant = new byte[16];
                    string st;
                    st = Global.cloud_plantname;
                    // The plant name is padded the same way. A null Global.cloud_plantname throws
                    // here and the method returns false.
                    if (st.Length % 2 == 1)
                        st += System.Convert.ToChar(0x00).ToString();
                    b_cloud_plant = ASCII.ASC(st);
                    for (int i = 0; i < b_cloud_plant.Length; i += 2)
                    {
                        m.RecieveAndCheck(1, 6, (ushort)(0xEC97 + (i / 2)), (ushort)(b_cloud_plant[i] * 256 + b_cloud_plant[i + 1]));
                        m.RecieveAndCheck(1, 3, 0x62FA, 1);
                        if (m.bytetovalue(m.recievedata, 1) != (ushort)0x1100)
                        {
                            m.RecieveAndCheck(1, 3, (ushort)(0xEC97 + (i / 2)), 1);
                            temp = m.bytetovalue(m.recievedata, 1);
                            if (temp != (ushort)(b_cloud_plant[i] * 256 + b_cloud_plant[i + 1]))
                            {
                                temp2++;
                                if (temp2 > 5)
                                {
                                    // Position 7 is the plant-name text. temp2 may already hold
                                    // failures carried over from the password, so fewer than six
                                    // mismatches in this field can trigger this alert.
                                    DisplayAlert("", Lang_Display[7], "ok");
                                    return false;
                                }
                                i -= 2;
                            }
                            else temp2 = 0;
                        }
                    }
                    //1 pcs
                    m.RecieveAndCheck(1, 6, 0xEC96, 16);
                    // Convert.ToByte("1") is 1, so under selector 16 the inverter count is always
                    // the single word 1.
                    m.RecieveAndCheck(1, 6, 0xEC97, System.Convert.ToByte("1"));
                    // The status check works as for the other fields, but a failed read-back here
                    // is not retried: the single read-back value decides pass or fail.
                    m.RecieveAndCheck(1, 3, 0x62FA, 1);
                    if (m.bytetovalue(m.recievedata, 1) != (ushort)0x1100)
                    {
                        m.RecieveAndCheck(1, 3, 0xEC97, 1);
                        temp = m.bytetovalue(m.recievedata, 1);
                        // The word is read back once before this loop. A read-back of 1 or 0x0031
                        // passes. Any other value reaches i == 5 and fails with the inverter-count
                        // alert.
                        for (var i = 0; i <= 6; i++)
                        {
                            if (temp != 1 && i == 5)
                            {
                                DisplayAlert("", Lang_Display[8], "ok");
                                return false;
                            }
                            if (temp == 0x0031)
                                break;
                        }
                    }

                    //tariff
                    byte[] b_cloud_tariff = new byte[8];
                    // "0.00" is four bytes, sent as two words: 0x302E, then 0x3030.
                    b_cloud_tariff = ASCII.ASC("0.00");
                    // The selector goes out after the bytes are built and before the words, which
                    // is the order the device sees for every field.
                    m.RecieveAndCheck(1, 6, 0xEC96, 9);
                    for (int i = 0; i < b_cloud_tariff.Length; i += 2)
                    {
                        m.RecieveAndCheck(1, 6, (ushort)(0xEC97 + (i / 2)), (ushort)(b_cloud_tariff[i] * 256 + b_cloud_tariff[i + 1]));
                        m.RecieveAndCheck(1, 3, 0x62FA, 1);
                        if (m.bytetovalue(m.recievedata, 1) != (ushort)0x1100)
                        {
                            m.RecieveAndCheck(1, 3, (ushort)(0xEC97 + (i / 2)), 1);
                            temp = m.bytetovalue(m.recievedata, 1);
                            if (temp != (ushort)(b_cloud_tariff[i] * 256 + b_cloud_tariff[i + 1]))
                            {
                                temp2++;
                                if (temp2 > 5)
                                {
                                    // Position 9 is the tariff text. As "0.00" is fixed, only two
                                    // words are ever at stake here.
                                    DisplayAlert("", Lang_Display[9], "ok");
                                    return false;
                                }
                                i -= 2;
                            }
                            else temp2 = 0;
                        }
                    }
                    //currency
                    m.RecieveAndCheck(1, 6, 0xEC96, 18);
                    {
                        // Currency is the single word 0 under selector 18. Only a read-back of 0
                        // passes; any other value fails at i == 5 with the currency alert.
                        int writedata = 0;
                        // writedata is 0, so this word is 0x0000. The block braces around it only
                        // limit the scope of writedata.
                        m.RecieveAndCheck(1, 6, 0xEC97, (ushort)(writedata));
                        m.RecieveAndCheck(1, 3, 0x62FA, 1);
                        if (m.bytetovalue(m.recievedata, 1) != (ushort)0x1100)
                        {
                            // A single read-back decides the result; the loop below does not read
                            // the register again.
                            m.RecieveAndCheck(1, 3, 0xEC97, 1);
                            temp = m.bytetovalue(m.recievedata, 1);
                            for (var i = 0; i <= 6; i++)
                            {
                                if (temp != writedata && i == 5)
                                {
                                    DisplayAlert("", Lang_Display[10], "ok");
                                    return false;
                                }
                                if (temp == writedata)
                                    break;
                            }
                        }
                    }
                    //lat/long
                    if (Global.Add_Inverter_or_Plant == 1)
                    {
                        // With Add_Inverter_or_Plant 1, the stored cloud latitude and longitude
                        // strings are sent. With 2, both are sent as "0" plus NUL. Any other value
                        // sends no position at all.
                        byte[] b_cloud_latitude = new byte[10];
                        // Global.cloud_latitude is read for Length, so null throws and the method
                        // returns false. An odd length gets a NUL: "25.03" becomes "25.03\0", sent
                        // as three words.
                        string cloud_temp = Global.cloud_latitude;
                        if (Global.cloud_latitude.Length % 2 == 1)
                        {
                            cloud_temp = Global.cloud_latitude + System.Convert.ToChar(0x00).ToString();
                        }
                        b_cloud_latitude = ASCII.ASC(cloud_temp);
                        // If reading Global.cloud_latitude threw above, this selector is never
                        // written and the method returns false through the catch.
                        m.RecieveAndCheck(1, 6, 0xEC96, 14);
                        for (int i = 0; i < b_cloud_latitude.Length; i += 2)
                        {
                            m.RecieveAndCheck(1, 6, (ushort)(0xEC97 + (i / 2)), (ushort)(b_cloud_latitude[i] * 256 + b_cloud_latitude[i + 1]));
                            m.RecieveAndCheck(1, 3, 0x62FA, 1);
                            if (m.bytetovalue(m.recievedata, 1) != (ushort)0x1100)
                            {
                                m.RecieveAndCheck(1, 3, (ushort)(0xEC97 + (i / 2)), 1);
                                temp = m.bytetovalue(m.recievedata, 1);
                                if (temp != (ushort)(b_cloud_latitude[i] * 256 + b_cloud_latitude[i + 1]))
                                {
                                    temp2++;
                                    if (temp2 > 5)
                                    {
                                        DisplayAlert("", Lang_Display[11], "ok");
                                        return false;
                                    }
                                    i -= 2;
                                }
                                else temp2 = 0;
                            }
                        }
                        byte[] b_cloud_longitude = new byte[10];
                        // Longitude follows the same rules under selector 13. A null
                        // Global.cloud_longitude throws here, after the latitude words have
                        // already been sent.
                        cloud_temp = Global.cloud_longitude;
                        if (Global.cloud_longitude.Length % 2 == 1)
                        {
                            cloud_temp = Global.cloud_longitude + System.Convert.ToChar(0x00).ToString();
                        }
                        b_cloud_longitude = ASCII.ASC(cloud_temp);
                        m.RecieveAndCheck(1, 6, 0xEC96, 13);
                        for (int i = 0; i < b_cloud_longitude.Length; i += 2)
                        {
                            m.RecieveAndCheck(1, 6, (ushort)(0xEC97 + (i / 2)), (ushort)(b_cloud_longitude[i] * 256 +
                                b_cloud_longitude[i + 1]));
                            m.RecieveAndCheck(1, 3, 0x62FA, 1);
                            if (m.bytetovalue(m.recievedata, 1) != (ushort)0x1100)
                            {
                                m.RecieveAndCheck(1, 3, (ushort)(0xEC97 + (i / 2)), 1);
                                temp = m.bytetovalue(m.recievedata, 1);
                                if (temp != (ushort)(b_cloud_longitude[i] * 256 + b_cloud_longitude[i + 1]))
                                {
                                    temp2++;
                                    if (temp2 > 5)
                                    {
                                        // Position 12 is the longitude text, the last field this
                                        // method writes.
                                        DisplayAlert("", Lang_Display[12], "ok");
                                        return false;
                                    }
                                    i -= 2;
                                }
                                else temp2 = 0;
                            }
                        }
                    }
                    else if (Global.Add_Inverter_or_Plant == 2)
                    {
                        byte[] b_cloud_latitude = new byte[10];
                        // "0" followed by NUL is one word, 0x3000, written under selector 14 here
                        // and under selector 13 for longitude below.
                        b_cloud_latitude = ASCII.ASC("0" + System.Convert.ToChar(0x00).ToString());
                        // These fixed words still go through the status check and read-back, so a
                        // device that keeps rejecting 0x3000 reaches the same six-mismatch limit.
                        m.RecieveAndCheck(1, 6, 0xEC96, 14);
                        for (int i = 0; i < b_cloud_latitude.Length; i += 2)
                        {
                            m.RecieveAndCheck(1, 6, (ushort)(0xEC97 + (i / 2)), (ushort)(b_cloud_latitude[i] * 256 + b_cloud_latitude[i + 1]));
                            m.RecieveAndCheck(1, 3, 0x62FA, 1);
                            if (m.bytetovalue(m.recievedata, 1) != (ushort)0x1100)
                            {
                                m.RecieveAndCheck(1, 3, (ushort)(0xEC97 + (i / 2)), 1);
                                temp = m.bytetovalue(m.recievedata, 1);
                                if (temp != (ushort)(b_cloud_latitude[i] * 256 + b_cloud_latitude[i + 1]))
                                {
                                    temp2++;
                                    if (temp2 > 5)
                                    {
                                        DisplayAlert("", Lang_Display[11], "ok");
                                        return false;
                                    }
                                    i -= 2;
                                }
                                else temp2 = 0;
                            }
                        }
                        byte[] b_cloud_longitude = new byte[10];
                        b_cloud_longitude = ASCII.ASC("0" + System.Convert.ToChar(0x00).ToString());
                        m.RecieveAndCheck(1, 6, 0xEC96, 13);
                        for (int i = 0; i < b_cloud_longitude.Length; i += 2)
                        {
                            m.RecieveAndCheck(1, 6, (ushort)(0xEC97 + (i / 2)), (ushort)(b_cloud_longitude[i] * 256 +
                                b_cloud_longitude[i + 1]));
                            m.RecieveAndCheck(1, 3, 0x62FA, 1);
                            if (m.bytetovalue(m.recievedata, 1) != (ushort)0x1100)
                            {
                                m.RecieveAndCheck(1, 3, (ushort)(0xEC97 + (i / 2)), 1);
                                temp = m.bytetovalue(m.recievedata, 1);
                                if (temp != (ushort)(b_cloud_longitude[i] * 256 + b_cloud_longitude[i + 1]))
                                {
                                    temp2++;
                                    if (temp2 > 5)
                                    {
                                        DisplayAlert("", Lang_Display[12], "ok");
                                        return false;
                                    }
                                    i -= 2;
                                }
                                else temp2 = 0;
                            }
                        }
                    }
                }
                // Reached only when no field failed and nothing threw. This is the one place the
                // method hides the loading view itself.
                loading.IsRunning = false;
                loading_text.IsVisible = false;
                return true;
            }
            catch (Exception e)
            {
                // The exception is discarded and no alert is shown. Nothing here undoes the
                // registers already written, so the device may hold some fields from this attempt.
                return false;
            }
        }
        /// <summary>
        /// Handles SET in this order: check the link, set the clock, write the grid code (plus the
        /// inverter id on bitmask firmware), then write the cloud registration through
        /// Write_RegDATA.
        /// </summary>
        async void Btn_SET_Clicked(object sender, EventArgs e)
        {
            // The spinner goes up before any device access so that the UI shows work while the
            // delayed part below is queued.
            loading.IsVisible = true;
            loading.IsRunning = true;
            loading_text.IsVisible = true;
            // Shows label entry 11 during the probe, clock and grid-code writes; Write_RegDATA
            // switches the text to entry 10 later.
            loading_text.Text = Lang_Output[11];
            // The 1 s delay runs on a pool thread, and all remaining work is posted to the UI
            // thread because it touches pickers and labels. BeginInvokeOnMainThread does not wait
            // for the async lambda. So the awaited Task.Run finishes once the work is posted, not
            // when it ends.
            await Task.Run(() =>
            {
                // Wait blocks only the pool thread that Task.Run supplied, not the UI thread. The
                // posted lambda starts after this second has passed.
                Task.Delay(1000).Wait();
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Set again inside the posted work, which runs on the UI thread, so the
                    // spinner is on for everything below whatever happened to it meanwhile.
                    loading.IsRunning = true;
                    loading_text.IsVisible = true;
                    try
                    {
                        // This probe loop opens the Wi-Fi picker on every failure. It never exits
                        // until the inverter answers.
                        while (await test_inverter2() != 0)
                        {
                            WiFi_Control_Center.Scan_Target = 2;
                            await Navigation.PushPopupAsync(new WiFi_Control_Center());
                            while (WiFi_Control_Center.Is_Selecting_Device)
                                await Task.Delay(TimeSpan.FromSeconds(1));
                        }
                        // A new Modbus object for this SET. The version and lists it relies on
                        // come from the last OnAppearing or Btn_Reload_Clicked, not from a fresh
                        // read.
                        Modbus m = new Modbus();
                        m.RecieveAndCheck(1, 6, 60515, 21930);
                        if (String.Compare(COMM_version, "02.12") == 0 || String.Compare(COMM_version, "02.13") == 0)
                        {
                            // For name-table firmware, a grid code must be selected unless the
                            // device already has one (read_country_id nonzero).
                            if (GridCode_picker.SelectedIndex >= 0 || read_country_id != 0)
                            {
                                devicetime = DateTime.Now;
                                TimeSpan ts = devicetime - RTCStartDate;
                                // Same high and low word split as in OnAppearing, worked out from
                                // a fresh DateTime.Now at the time of the press.
                                m.RecieveAndCheck(1, 6, 784, (ushort)((ts).TotalSeconds / (65536)));
                                m.RecieveAndCheck(1, 6, 785, (ushort)((ts).TotalSeconds % (65536)));
                                // This Wait runs inside the posted lambda, on the UI thread, so
                                // the page freezes for half a second here.
                                System.Threading.Tasks.Task.Delay(500).Wait();
                                m.RecieveAndCheck(1, 3, 784, 2);

                                if (read_country_id == 0)
                                {
                                    // The picker skips entries 0 and 1, so picker index 0 writes
                                    // record_country_index[2] to register 797.
                                    m.RecieveAndCheck(1, 6, 797, Global.record_country_index[GridCode_picker.SelectedIndex + 2]);
                                    // FormatCheck false only turns the grid-code text red. The
                                    // registration write below still runs.
                                    if (m.FormatCheck == false)
                                    {
                                        GridCode_picker.TextColor = Color.Red;
                                    }
                                    // countrystate gets the device index byte just sent to 797,
                                    // and record_index gets the raw picker index. Both are set
                                    // even when FormatCheck came back false.
                                    Global.countrystate = Global.record_country_index[GridCode_picker.SelectedIndex + 2];
                                    Global.record_index = GridCode_picker.SelectedIndex;
                                }
                                // Write_RegDATA runs whether or not the grid-code write was
                                // skipped because read_country_id was nonzero.
                                if (await Write_RegDATA())
                                {
                                    // Main_Entry 3 and IsLogged 1 are set only after every write
                                    // succeeded. Replacing Application.Current.MainPage removes
                                    // this page.
                                    Global.Main_Entry = 3;
                                    Global.IsLogged = 1;
                                    Application.Current.MainPage = new MainPage();
                                    loading.IsRunning = false;
                                    loading_text.IsVisible = false;
                                }
                                else
                                {
                                    // On failure the page stays, and the user can press SET again.
                                    // That repeats the clock write and, while read_country_id is
                                    // 0, the grid-code write too.
                                    loading.IsRunning = false;
                                    loading_text.IsVisible = false;
                                }
                            }
                            else
                            {
                                // The alert is not awaited, so the spinner is hidden right away
                                // while the alert is still open.
                                DisplayAlert("", Lang_Display[1], "ok");
                                loading.IsRunning = false;
                                loading_text.IsVisible = false;
                            }
                        }
                        else
                        {
                            // This check also applies when read_country_id is nonzero and the
                            // pickers are hidden.
                            if (Country_picker.SelectedIndex == -1 || GridCode_picker.SelectedIndex == -1)
                            {
                                // No register has been written yet on this path except 60515. The
                                // spinner is hidden by the two lines after this if/else.
                                DisplayAlert("", Lang_Display[2], "ok");
                            }
                            else
                            {
                                // The clock is written only after both selections are checked,
                                // unlike OnAppearing, which writes it unconditionally.
                                devicetime = DateTime.Now;
                                TimeSpan ts = devicetime - RTCStartDate;
                                m.RecieveAndCheck(1, 6, 784, (ushort)((ts).TotalSeconds / (65536)));
                                m.RecieveAndCheck(1, 6, 785, (ushort)((ts).TotalSeconds % (65536)));
                                System.Threading.Tasks.Task.Delay(500).Wait();
                                m.RecieveAndCheck(1, 3, 784, 2);
                                // Global.cloud_inv_number gets the chosen id as text, "1" to "30",
                                // and the same number goes to register 48163.
                                int temp = id_picker.SelectedIndex + 1;
                                Global.cloud_inv_number = temp.ToString();
                                m.RecieveAndCheck(1, 6, 48163, (ushort)(id_picker.SelectedIndex + 1));
                                if (read_country_id == 0)
                                {
                                    // This writes the grid-code bit number taken from
                                    // save_country_value, not the picker index.
                                    m.RecieveAndCheck(1, 6, 48161, (ushort)save_country_value[GridCode_picker.SelectedIndex]);
                                }

                                if (await Write_RegDATA())
                                {
                                    // Main_Entry is set to 3 only after Write_RegDATA returned
                                    // true, so the registration block inside it ran only if
                                    // Main_Entry was already 3 before this press.
                                    Global.Main_Entry = 3;
                                    Global.IsLogged = 1;
                                    Application.Current.MainPage = new MainPage();
                                }
                                else
                                {
                                    // On failure the spinner is hidden here and again just below.
                                    // On success those lines below still run, against this page's
                                    // controls, after MainPage has been replaced.
                                    loading.IsRunning = false;
                                    loading_text.IsVisible = false;
                                }
                            }
                            loading.IsRunning = false;
                            loading_text.IsVisible = false;
                        }
                    }
                    catch (Exception exc)
                    {
                        // Any exception in the posted work, including a failed register access,
                        // opens the Wi-Fi picker. The SET steps do not run again until SET is
                        // pressed again.
                        WiFi_Control_Center.Scan_Target = 2;
                        // The popup opens from inside the posted lambda, so the polling loop below
                        // keeps the UI-thread work pending until the selection ends.
                        await Navigation.PushPopupAsync(new WiFi_Control_Center());
                        while (WiFi_Control_Center.Is_Selecting_Device)
                            await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                });
            });
        }
        /// <summary>
        /// Reloads the lists the same way as OnAppearing, but it does not read register 797 or
        /// write 60515. Picker visibility set by OnAppearing is kept, and cloud_country gets no
        /// Australia/New Zealand mapping here.
        /// </summary>
        async void Btn_Reload_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The result is ignored. If the link is still down, the first register read throws
                // and the catch opens the Wi-Fi picker again.
                await test_inverter();
                // Lists are rebuilt from scratch as in OnAppearing. Country and grid-code
                // visibility is not reset, so rows hidden because read_country_id was nonzero stay
                // hidden.
                id_picker.Items.Clear();
                Country_picker.Items.Clear();
                GridCode_picker.Items.Clear();
                for (var i = 1; i < 31; i++)
                {
                    id_picker.Items.Add((i).ToString());
                }
                id_picker.SelectedIndex = 0;
                if (Global.Add_Inverter_or_Plant == 2)
                {
                    // With Add_Inverter_or_Plant 2, the id is locked to the cloud value again. A
                    // value Convert.ToByte cannot parse, or "0", throws or gives index -1, and the
                    // former reaches the catch.
                    id_picker.SelectedIndex = Convert.ToByte(Global.cloud_inv_number) - 1;
                    id_picker.IsEnabled = false;
                }
                Modbus m = new Modbus();
                // COMM_version is refreshed here, so a different version answer switches the
                // branch taken by the next SET.
                m.RecieveAndCheck(1, 4, 40963, 1);
                COMM_version = "";
                COMM_version = m.recievedata[3].ToString("00") + "." + m.recievedata[4].ToString("00");
                devicetime = DateTime.Now;
                TimeSpan ts = devicetime - RTCStartDate;
                // The clock is set again on every reload, with the same high and low word split as
                // in OnAppearing.
                m.RecieveAndCheck(1, 6, 784, (ushort)((ts).TotalSeconds / (65536)));
                m.RecieveAndCheck(1, 6, 785, (ushort)((ts).TotalSeconds % (65536)));
                System.Threading.Tasks.Task.Delay(500).Wait();
                m.RecieveAndCheck(1, 3, 784, 2);
                if (String.Compare(COMM_version, "02.12") == 0 || String.Compare(COMM_version, "02.13") == 0)
                {
                    // Only the country row is hidden on this path. Grid-code visibility keeps
                    // whatever OnAppearing left.
                    Country_label.IsVisible = false;
                    Country_picker.IsVisible = false;
                    m.RecieveAndCheck(1, 3, 60641, 1);
                    Global.TotalCountryNum = m.recievedata[4];
                    Global.CountryName = new string[Global.TotalCountryNum];
                    for (int i = 0; i < Global.TotalCountryNum; i++)
                    {
                        m.RecieveAndCheck(1, 6, 60640, (byte)i);
                        m.RecieveAndCheck(1, 3, 60642, 1);
                        Global.record_country_index[i] = m.recievedata[4];
                        m.RecieveAndCheck(1, 3, 60643, 15);
                        for (int j = 3; j <= 32; j++)
                        {
                            if (m.recievedata[j] == 0)
                                break;
                            Global.CountryName[i] += (ASCII.Chr(m.recievedata[j])).ToString();
                        }
                        if (i >= 2)
                        {
                            GridCode_picker.Items.Add(Global.CountryName[i]);
                        }
                    }

                    // GridCode_picker is enabled here and nowhere else on this page; OnAppearing
                    // does not touch its IsEnabled.
                    GridCode_picker.IsEnabled = true;
                }
                else
                {
                    //country_bits
                    byte[] tempReg = new byte[256];
                    // Same decoding as in OnAppearing: 14 of the 26 registers are copied, with
                    // their bytes swapped, into a 256-byte buffer.
                    m.RecieveAndCheck(1, 4, 0xA135, 26);
                    for (int i = 0; i < 28; i += 2)
                    {
                        tempReg[i] = m.recievedata[i + 4];
                        tempReg[i + 1] = m.recievedata[i + 3];
                    }
                    // country_bits is replaced before the country list is rebuilt, so the
                    // SelectedIndexChanged handler triggered below reads the new bits.
                    country_bits = new BitArray(tempReg);
                    int picker_index = -1;
                    for (var i = 2; i <= 5; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[0]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 6; i <= 9; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[1]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 10; i <= 25; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[2]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 26; i <= 29; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[3]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 30; i <= 40; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[4]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 41; i <= 41; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[5]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 42; i <= 44; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[6]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 45; i <= 64; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[7]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 65; i <= 78; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[8]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 79; i <= 87; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[9]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 88; i <= 99; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[10]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 100; i <= 100; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[11]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 101; i <= 101; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[12]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 102; i <= 102; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[13]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 103; i <= 108; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[14]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 109; i <= 110; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[15]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 111; i <= 112; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[16]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 113; i <= 114; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[17]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 115; i <= 116; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[18]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 117; i <= 118; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[19]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 119; i <= 131; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[20]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 132; i <= 132; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[21]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 133; i <= 133; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[22]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 134; i <= 139; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[23]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 140; i <= 147; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[24]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 148; i <= 163; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[25]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 164; i <= 164; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[26]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 166; i <= 167; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[27]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 168; i <= 168; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[28]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 169; i <= 171; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[29]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 172; i <= 173; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[30]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 174; i <= 193; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[31]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 194; i <= 195; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[32]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 196; i <= 196; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[33]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 197; i <= 197; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[34]);
                            picker_index++;
                            break;
                        }
                    }
                    for (var i = 198; i <= 198; i++)
                    {
                        if (country_bits[i] == true)
                        {
                            Country_picker.Items.Add(Global.all_country_name[35]);
                            picker_index++;
                            break;
                        }
                    }
                    // Changing the selection here fires Country_pickerSelectedIndexChanged, which
                    // rebuilds GridCode_picker and save_country_value from the new country_bits.
                    Country_picker.SelectedIndex = 0;

                    // A null Global.cloud_country throws in ToUpper and lands in the catch, which
                    // opens the Wi-Fi picker even though the device answered every read.
                    for (int i = 0; i < Country_picker.Items.Count; i++)
                    {
                        if (String.Compare(Global.cloud_country.ToUpper(), Country_picker.Items[i].ToUpper()) == 0)
                        {
                            Country_picker.SelectedIndex = i;
                            break;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure during reload, including a probe that did not bring the link back,
                // ends in the Wi-Fi picker; the lists stay partly filled until the next reload or
                // appearance.
                WiFi_Control_Center.Scan_Target = 2;
                await Navigation.PushPopupAsync(new WiFi_Control_Center());
                while (WiFi_Control_Center.Is_Selecting_Device)
                    await Task.Delay(TimeSpan.FromSeconds(1));
            }
        }
        /// <summary>
        /// Returning true consumes the hardware back button, so it does not leave this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
