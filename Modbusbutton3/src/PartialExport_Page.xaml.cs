/*
 * Shows an inverter's partial/zero export settings and saves them over Modbus. The constructor
 * picks one label set and one alert set by Global.LanguageSet and applies them. OnAppearing then
 * waits for a reachable inverter and reads the export switch, rate, capacities and internal-meter
 * mode from holding registers. It also reads live meter and inverter power from input registers,
 * then subscribes so MainPage can trigger power refreshes. Each of the three Read_ methods, when
 * it throws, waits for reconnection through the WiFi_Control_Center popup and then retries itself.
 * Saving writes the same registers back with function code 6, after a leading write to register
 * 60515.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using Newtonsoft.Json;

namespace Modbusbutton3
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class PartialExport_Page : ContentPage
	{
        /// <summary>
        /// Each language array holds ten labels whose positions Change_Language maps to controls,
        /// from the page title at 0 to the save button at 9, so every array must keep this order
        /// and length.
        /// </summary>
        public string[] Lang_EN = new string[] { "Partial/zero export", "INFORMATION", "Meter total power :", "Inverter total power :", "Internal Meter :", "Mode :", "Rates :", "Contracted capacity :", "Size of PV plant :", "SAVE"};
        public string[] Lang_CH = new string[] { "Partial/zero export", "INFORMATION", "Meter total power :", "Inverter total power :", "Internal Meter :", "Mode :", "Rates :", "Contracted capacity :", "Size of PV plant :", "SAVE"};
        public string[] Lang_DE = new string[] { "Teilweiser/Null Export", "INFORMATIONEN", "Strommesser Gesamtleistung :", "Wechselrichter Gesamtleistung :", "Internes Messgerät :", "Modus :", "Rate :", "Vertraglich vereinbarte Kapazität :", "Installierte PV-Leistung :", "SPEICHERN" };
        public string[] Lang_FR = new string[] { "Partial/zero export", "INFORMATION", "Strommesser Gesamtleistung :", "Puissance totale de l'ampèremètre :", "Mètre interne :", "Mode :", "Limitation de puissance à :", "Puis. max. autorisée pour l'injection (contractuelle) :", "Taille du génerateur solaire (KW crête) :", "ENREGISTRER" };
        public string[] Lang_JP = new string[] { "Partial/zero export", "INFORMATION", "Meter total power :", "Inverter total power :", "Internal Meter :", "Mode :", "Rates :", "Contracted capacity :", "Size of PV plant :", "SAVE" };

        /// <summary>
        /// Alert texts by position: 0 asks the user to reconnect, 1 and 2 report save success or
        /// failure, and 3 rejects entries containing a space.
        /// </summary>
        public string[] Lang_EN_DisplayAlert = new string[] { "Click on 'OK'. The APP will automatically direct you to the page for Inverter connection.", "Changes saved", "Saving failed", "The value cannot contain white space."};
        public string[] Lang_CH_DisplayAlert = new string[] { "Click on 'OK'. The APP will automatically direct you to the page for Inverter connection.", "Changes saved", "Saving failed", "The value cannot contain white space."};
        public string[] Lang_DE_DisplayAlert = new string[] { "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Wechselrichter weiter.", "Änderungen wurden gespeichert.", "Speichern fehlgeschlagen", "The value cannot contain white space."};
        public string[] Lang_FR_DisplayAlert = new string[] { "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion de l'onduleur.", "Modifications sauvegardées", "Échec de l'enregistrement", "The value cannot contain white space."};
        public string[] Lang_JP_DisplayAlert = new string[] { "Click on 'OK'. The APP will automatically direct you to the page for Inverter connection.", "Changes saved", "Saving failed", "The value cannot contain white space." };

        /// <summary>
        /// Filled by the constructor with the arrays for the active language; every later label and
        /// alert reads from these two.
        /// </summary>
        string[] Lang_Output;
        string[] Lang_Display;
        /// <summary>
        /// True while OnAppearing is loading, so a second appearance during its awaits does not
        /// start another load or subscription.
        /// </summary>
        bool Is_OnAppearing = false;
        public PartialExport_Page()
        {
            InitializeComponent();
            // Change_Language reads Lang_Output, so LanguageSet must be one of the five
            // LanguageList values for these arrays to be set.
            switch (Global.LanguageSet)
            {
                case (int)LanguageList.English:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    break;
                case (int)LanguageList.简体中文:
                    FunctionTable.CopyString(Lang_CH, ref Lang_Output);
                    FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);
                    break;
                case (int)LanguageList.German:
                    FunctionTable.CopyString(Lang_DE, ref Lang_Output);
                    FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display);
                    break;
                case (int)LanguageList.French:
                    FunctionTable.CopyString(Lang_FR, ref Lang_Output);
                    FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display);
                    break;
                case (int)LanguageList.Japanese:
                    FunctionTable.CopyString(Lang_JP, ref Lang_Output);
                    FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display);
                    break;
            }
            Change_Language();
        }
        void Change_Language()
        {
            Title = Lang_Output[0];
            Info.Text = Lang_Output[1];
            metertotalpower.Text = Lang_Output[2];
            inv_nowpowertotal.Text = Lang_Output[3];
            Label_Internal_Meter.Text = Lang_Output[4];
            Mode.Text = Lang_Output[5];
            Rate.Text = Lang_Output[6];
            Label_SignCapacity.Text = Lang_Output[7];
            Label_PVCapacity.Text = Lang_Output[8];
            Btn_export.Text = Lang_Output[9];
            // The item order is the same in every language: index 0 means ON and index 1 means
            // OFF, which the read and save code depend on.
            switch (Global.LanguageSet)
            {
                case (int)LanguageList.English:
                    Ratio_Internal_Meter.ItemsSource = new string[] { "ON", "OFF" };
                    Choose_DC1_partial_export_ONOFF.ItemsSource = new string[] { "ON", "OFF" };
                    break;
                case (int)LanguageList.简体中文:
                    Ratio_Internal_Meter.ItemsSource = new string[] { "ON", "OFF" };
                    Choose_DC1_partial_export_ONOFF.ItemsSource = new string[] { "ON", "OFF" };
                    break;
                case (int)LanguageList.German:
                    Ratio_Internal_Meter.ItemsSource = new string[] { "EIN", "AUS" };
                    Choose_DC1_partial_export_ONOFF.ItemsSource = new string[] { "EIN", "AUS" };
                    break;
                case (int)LanguageList.French:
                    Ratio_Internal_Meter.ItemsSource = new string[] { "MARCHE", "ETEINT" };
                    Choose_DC1_partial_export_ONOFF.ItemsSource = new string[] { "MARCHE", "ETEINT" };
                    break;
                case (int)LanguageList.Japanese:
                    Ratio_Internal_Meter.ItemsSource = new string[] { "ON", "OFF" };
                    Choose_DC1_partial_export_ONOFF.ItemsSource = new string[] { "ON", "OFF" };
                    break;
            }
        }
        protected async override void OnAppearing()
        {
            if (!Is_OnAppearing)
            {
                Global.nowpage = (int)Mypage.partialexport;
                if ((!Global.Switching_To_Cloud) && (!WiFi_Control_Center.Is_Selecting_Device))
                {
                    Is_OnAppearing = true;
                    try
                    {
                        // The connection check runs before any register read, and the subscription
                        // is made only after all reads return, replacing any earlier one so each
                        // message refreshes power once.
                        await Check_Inverter_Connection();
                        await Read_Partial_Export_Info();
                        await Read_Internal_Meter_Mode();
                        await Read_Total_Power();
                        MessagingCenter.Unsubscribe<MainPage, string>(this, "PartialExport_Refresh");
                        MessagingCenter.Subscribe<MainPage, string>(this, "PartialExport_Refresh", async (sender, arg) =>
                        {
                            await Read_Total_Power();
                        });
                        Is_OnAppearing = false;
                    }
                    catch
                    {
                        // Waits until test_inverter succeeds, using the same popup loop as
                        // Check_Inverter_Connection, then clears the busy flag.
                        while (await test_inverter() != 0)
                        {
                            WiFi_Control_Center.Is_Selecting_Device = true;
                            await DisplayAlert(" ", Lang_Display[0], "ok");
                            WiFi_Control_Center.Scan_Target = 2;
                            await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);//加载动画
                            while (WiFi_Control_Center.Is_Selecting_Device)
                            {
                                await Task.Delay(TimeSpan.FromSeconds(1.0));
                            }
                        }
                        Is_OnAppearing = false;
                    }
                }
            }
        }
        protected override void OnDisappearing()
        {
            try
            {
                // Removing the subscription stops MainPage refresh messages from reading power
                // while this page is hidden; OnAppearing adds it again.
                MessagingCenter.Unsubscribe<MainPage, string>(this, "PartialExport_Refresh");
                base.OnDisappearing();
            }
            catch { }
        }
        public async Task Read_Internal_Meter_Mode()
        {
            try
            {
                // Clearing the picker first leaves it blank rather than showing an old value if
                // the read throws.
                Ratio_Internal_Meter.SelectedIndex = -1;
                Modbus modbus = new Modbus();
                // Function code 3 reads one holding register; a value of 1 selects ON (index 0)
                // and any other value OFF (index 1).
                modbus.RecieveAndCheck(1, 3, 25367, 1);
                if (modbus.bytetovalue(modbus.recievedata, 1) == 1)
                {
                    Ratio_Internal_Meter.SelectedIndex = 0;
                }
                else
                {
                    Ratio_Internal_Meter.SelectedIndex = 1;
                }
            }
            catch
            {
                while (await test_inverter() != 0)
                {
                    WiFi_Control_Center.Is_Selecting_Device = true;
                    await DisplayAlert(" ", Lang_Display[0], "ok");
                    WiFi_Control_Center.Scan_Target = 2;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);//加载动画
                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1.0));
                    }
                }
                // Retries the whole read after reconnecting; each further failure nests another
                // call, so this returns only once a read succeeds.
                await Read_Internal_Meter_Mode();
            }
        }
        public async Task Read_Partial_Export_Info()
        {
            try
            {
                Modbus modbus = new Modbus();
                Choose_DC1_partial_export_ONOFF.SelectedIndex = -1;
                // Registers 48496 to 48499 are read one at a time: the export switch (1 means ON),
                // the rate stored as a picker index, and the two capacities shown as raw integers.
                modbus.RecieveAndCheck(1, 3, 48496, 1);
                if (modbus.bytetovalue(modbus.recievedata, 1) == 1)
                    Choose_DC1_partial_export_ONOFF.SelectedIndex = 0;
                else
                    Choose_DC1_partial_export_ONOFF.SelectedIndex = 1;

                Picker_Rate.SelectedIndex = -1;
                modbus.RecieveAndCheck(1, 3, 48497, 1);
                // The register value becomes the picker position unchanged; saving writes the
                // position back the same way.
                Picker_Rate.SelectedIndex = modbus.bytetovalue(modbus.recievedata, 1);

                modbus.RecieveAndCheck(1, 3, 48498, 1);
                Entry_SignCapacity.Text = modbus.bytetovalue(modbus.recievedata, 1) + "";

                modbus.RecieveAndCheck(1, 3, 48499, 1);
                Entry_PVCapacity.Text = modbus.bytetovalue(modbus.recievedata, 1) + "";
            }
            catch
            {
                while (await test_inverter() != 0)
                {
                    WiFi_Control_Center.Is_Selecting_Device = true;
                    await DisplayAlert(" ", Lang_Display[0], "ok");
                    WiFi_Control_Center.Scan_Target = 2;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);//加载动画
                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1.0));
                    }
                }
                // Retries all four reads after reconnecting, as Read_Internal_Meter_Mode does.
                await Read_Partial_Export_Info();
            }
        }
        public async Task Read_Total_Power()
        {
            try
            {
                Modbus modbus = new Modbus();

                //Meter Power
                modbus.RecieveAndCheck(1, 4, 560, 2);
                // Input registers 560 and 561 form one 32-bit value with the second register as
                // the high word; the top bit is a sign flag and the lower 31 bits the magnitude.
                // Example: registers 1500 and 0x8000 give 0x800005DC, which becomes -1500 and
                // shows as -1.5 kW; registers 2345 and 0 show as 2.3 kW.
                int meterval = modbus.bytetovalue(modbus.recievedata, 2) * 65536 + modbus.bytetovalue(modbus.recievedata, 1);
                // meterval is an int, so the sum can wrap negative; masking with the unsigned
                // 0x80000000 widens to long with sign extension, which still detects the top bit.
                if ((meterval & 0x80000000) == 0x80000000)
                    meterval = (meterval  & (int.MaxValue)) * -1;
                else
                    meterval = meterval & (int.MaxValue);
                double kd = meterval * 1.0 / 1000;
                metertotalpower_Val.Text = kd.ToString("f1") + " kW";

                //Inverter Power
                modbus.RecieveAndCheck(1, 4, 49152, 1);
                // One unsigned register divided by 1000, so this reading tops out at 65.5 kW.
                double invpower = (modbus.bytetovalue(modbus.recievedata, 1)) * 1.0 / 1000;
                inv_nowpowertotal_Val.Text = invpower.ToString("f1") + " kW";
            }
            catch
            {
                while (await test_inverter() != 0)
                {
                    WiFi_Control_Center.Is_Selecting_Device = true;
                    await DisplayAlert(" ", Lang_Display[0], "ok");
                    WiFi_Control_Center.Scan_Target = 2;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);//加载动画
                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1.0));
                    }
                }
                // Retries the power read after reconnecting, as the other Read_ methods do.
                await Read_Total_Power();
            }
        }
        private void Choose_DC1_partial_export_ONOFF_CheckedChanged(object sender, int e)
		{
            // Partial export ON forces the internal meter to ON;
            // Ratio_Internal_Meter_CheckedChanged applies the same rule, so the meter cannot be
            // switched off while export is on.
            if (Choose_DC1_partial_export_ONOFF.SelectedIndex == 0)
            {
                Ratio_Internal_Meter.SelectedIndex = 0;
            }
        }
        async void Btn_export_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Check_Inverter_Connection();
                // Only the space character is rejected here; empty or non-numeric text passes and
                // then fails in Convert.ToInt32 below, which lands in the catch and shows the
                // save-failed alert.
                if (Check_White_Space_Exist(Entry_SignCapacity.Text) || Check_White_Space_Exist(Entry_PVCapacity.Text))
                {
                    await DisplayAlert(" ", Lang_Display[3], "OK");
                }
                else
                {
                    Modbus modbus = new Modbus();
                    // Function code 6 writes single registers; 0x55AA goes to register 60515
                    // before any setting register, and the settings follow in a fixed order.
                    modbus.RecieveAndCheck(1, 6, 60515, 0x55AA);
                    //Internal Meter
                    if (Ratio_Internal_Meter.SelectedIndex == 0)//DC1
                        modbus.RecieveAndCheck(1, 6, 25367, 1);
                    else
                        modbus.RecieveAndCheck(1, 6, 25367, 0);
                    //DC1partial export
                    if (Choose_DC1_partial_export_ONOFF.SelectedIndex == 0)//DC1
                        modbus.RecieveAndCheck(1, 6, 48496, 1);
                    else
                        modbus.RecieveAndCheck(1, 6, 48496, 0);
                    // Values are cast to ushort without range checks: a capacity of 70000 is
                    // written as 4464, and an unselected rate (-1) as 65535.
                    modbus.RecieveAndCheck(1, 6, 48497, (ushort)Picker_Rate.SelectedIndex);
                    modbus.RecieveAndCheck(1, 6, 48498, (ushort)Convert.ToInt32(Entry_SignCapacity.Text));
                    modbus.RecieveAndCheck(1, 6, 48499, (ushort)Convert.ToInt32(Entry_PVCapacity.Text));
                    await DisplayAlert(" ", Lang_Display[1], "ok");
                }
            }
            catch
            {
                // Any exception from the connection check, parsing or a write ends here; this
                // method does not undo writes already sent.
                await DisplayAlert(" ", Lang_Display[2], "ok");
            }

        }
        void export_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
           
        }
        void Ratio_Internal_Meter_CheckedChanged(object sender, int e)
        {
            if (Choose_DC1_partial_export_ONOFF.SelectedIndex == 0)
            {
                Ratio_Internal_Meter.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Decodes the want-th 16-bit register from a response buffer as big-endian after three
        /// leading bytes: want 1 reads bytes 3 and 4, want 2 reads bytes 5 and 6. The buffer must
        /// be longer than want*2+2, otherwise it throws.
        /// </summary>
        public int bytetovalue(byte[] bytes, int want)
        {
            if (bytes.Length > want * 2 + 2)
            {
                return bytes[want * 2 + 1] * 256 + bytes[want * 2 + 2];
            }
            else
                throw new Exception("Data transmission error");
        }

        public async Task Check_Inverter_Connection()
        {
            // Loops until the probe succeeds. Is_Selecting_Device is set before the popup opens so
            // the polling loop below waits, once a second, until something clears it; OnAppearing
            // also skips loading while it is set.
            while (await test_inverter() != 0)
            {
                WiFi_Control_Center.Is_Selecting_Device = true;
                await DisplayAlert(" ", Lang_Display[0], "ok");
                WiFi_Control_Center.Scan_Target = 2;
                await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);//加载动画
                while (WiFi_Control_Center.Is_Selecting_Device)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1.0));
                }
            }
        }
        /// <summary>
        /// Probes the inverter with the same one-register input read that Read_Total_Power uses. It
        /// returns 0 if the read and decode succeed and 1 on any exception. It runs synchronously
        /// and hands back an already completed task; the value read is discarded.
        /// </summary>
        public Task<int> test_inverter()
        {
            try
            {
                Modbus modbus = new Modbus();
                modbus.RecieveAndCheck(1, 4, 49152, 1);
                int power = modbus.bytetovalue(modbus.recievedata, 1);
                return Task.FromResult<int>(0);
            }
            catch
            {
                return Task.FromResult<int>(1);
            }
        }
        /// <summary>
        /// Returning true cancels the default back navigation, so the hardware back button does not
        /// leave this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
        /// <summary>
        /// Returns true at the first ' ' found; tabs and other whitespace are not checked, an empty
        /// string gives false, and null throws, which the save handler reports as a failed save.
        /// </summary>
        private bool Check_White_Space_Exist(string str)
        {
            bool found = false;
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == ' ')
                {
                    found = true;
                    break;
                }

            }
            return found;
        }
    }

    /// <summary>The display languages in the order of Global.LanguageSet.</summary>
    public enum LanguageList
    {
        /// <summary>
        /// English is 0 and Japanese is 4; the constructor and Change_Language switch on these
        /// integer values.
        /// </summary>
        English,
        简体中文,
        German,
        French,
        Japanese
    }
}
