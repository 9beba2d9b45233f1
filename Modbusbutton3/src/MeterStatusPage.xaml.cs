/*
 * Shows and changes a meter on/off setting on an inverter over Modbus, with labels and alerts
 * taken from per-language string arrays chosen by Global.LanguageSet. Each time the page appears,
 * it probes the inverter with a function 4 read of register 0xC000. While that probe fails, it
 * pushes a WiFi device-selection popup and waits on a static flag. It then reads register 25367
 * with function 3 and selects the matching radio item. The Set button writes 0x55AA to register
 * 0xEC63 and then writes 0 or 1 to register 25367, reporting success or failure in an alert.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeterStatusPage : ContentPage
    {
        /// <summary>
        /// Language array
        /// </summary>
        private string[] Lang_Output; // Output To Screen
        /// <summary>
        /// Filled from one of the *_DisplayAlert arrays by ChangeLanguage and null before that
        /// runs, so every alert on this page relies on the constructor having called
        /// ChangeLanguage.
        /// </summary>
        private string[] Lang_Display;
        /// <summary>
        /// Every label array keeps the same five-entry order: page title, status label, button
        /// text, first radio item, second radio item; ChangeLanguage reads indexes 0 to 4, so each
        /// array needs at least five entries.
        /// </summary>
        public string[] Lang_EN = { "Meter", 
            "Meter Status :" ,
            "Set",
            "ON",
            "OFF",
        }; //EN
        public string[] Lang_CH = { "Meter",
            "Meter 狀態 :" ,
            "設置",
            "開啟",
            "關閉",
        };//CH
        public string[] Lang_DE = { "Meter",
            "Meter Status :" ,
            "SPEICHERN",
            "EIN",
            "AUS",
        };//DE

        public string[] Lang_FR = { "Meter",
            "Meter Statut :",
            "SAUVEGARDER",
            "MARCHE",
            "ETEINT",
        };//FR

        public string[] Lang_JP = { "メータ",
            "メータ状態",
            "設定",
            "使用",
            "不使用"
        };//JP

        /// <summary>
        /// Alert arrays share one index order: 0 is the connection prompt used by OnAppearing, 1
        /// the save-success text and 2 the save-failure text used by the Set handler.
        /// </summary>
        public string[] Lang_EN_DisplayAlert = { "Click on 'OK'. The APP will automatically direct you to the page for Inverter connection." ,
            "Settings successfully saved.",
            "Saving failed"
        };
        public string[] Lang_CH_DisplayAlert = { "Click on 'OK'. The APP will automatically direct you to the page for Inverter connection." ,
            "Settings successfully saved.",
            "Saving failed"
        };
        public string[] Lang_DE_DisplayAlert = { "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Wechselrichter weiter.",
            "Einstellungen erfolgreich gespeichert.",
            "Speichern fehlgeschlagen"
        };
        public string[] Lang_FR_DisplayAlert = { "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion de l'onduleur." ,
            "Réglages sauvegardés avec succès.",
            "Échec de l'enregistrement"
        };
        public string[] Lang_JP_DisplayAlert = { "Click on 'OK'. The APP will automatically direct you to the page for Inverter connection.",
            "Set Success",
            "Set Failed",
        };

        /// <summary>
        /// Constructor
        /// </summary>
        public MeterStatusPage()
        {
            InitializeComponent();

            // Exactly two items are always created, which the Items[0] and Items[1] writes in
            // ChangeLanguage depend on; a LanguageSet outside 0 to 4 falls to the default pair.
            switch (Global.LanguageSet)
            {
                case 0: Meter_Status_radio.ItemsSource = new String[] { "ON", "OFF" }; break;
                case 1: Meter_Status_radio.ItemsSource = new String[] { "ON", "OFF" }; break;
                case 2: Meter_Status_radio.ItemsSource = new String[] { "EIN", "AUS" }; break;
                case 3: Meter_Status_radio.ItemsSource = new String[] { "MARCHE", "ETEINT" }; break;
                case 4: Meter_Status_radio.ItemsSource = new String[] { "ON", "OFF" }; break;
                default: Meter_Status_radio.ItemsSource = new String[] { "ON", "OFF" }; break;
            }
            // The labels are set once the radio items exist.
            ChangeLanguage();
        }
        /// <summary>
        /// Change Language
        /// </summary>
        private void ChangeLanguage()
        {
            // Unlike the constructor's switch, this one has no default case, so a LanguageSet
            // outside 0 to 4 leaves both arrays as they were (null on first call) and the reads
            // below then throw.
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
            }

            Title = Lang_Output[0];
            Meter_Status.Text = Lang_Output[1];

            Btn_mode_set.Text = Lang_Output[2];

            Meter_Status_radio.Items[0].Text = Lang_Output[3];
            Meter_Status_radio.Items[1].Text = Lang_Output[4];
        }

        /// <summary>
        /// Check that all language arrays have the same length
        /// </summary>
        private void Check_Language_Array()
        {
            try
            {
                if (Lang_EN.Length != Lang_DE.Length || Lang_DE.Length != Lang_FR.Length || Lang_FR.Length != Lang_JP.Length)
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
        /// Test Inverter is see to phone
        /// </summary>
        public async Task<int> test_inverter()
        {
            try
            {
                // Nothing here is awaited, so the method runs synchronously; it returns 0 only if
                // both calls finish without throwing and 1 on any exception.
                Modbus modbus = new Modbus();

                modbus.RecieveAndCheck(1, 4, 0xC000, 1);
                // The parsed value is discarded; only whether this call throws affects the result.
                modbus.bytetovalue(modbus.recievedata, 1);
                return 0;
            }
            catch
            {
                return 1;
            }
        }

        /// <summary>
        /// BitConverter.ToInt16() in c#
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public int bytetovalue(byte[] bytes, int want)
        {
            // Reads one big-endian 16-bit value at offset want*2+1; for want = 1 the array needs
            // more than 4 bytes, and bytes {…, …, …, 0x01, 0x2C} yield 1*256 + 44 = 300.
            if (bytes.Length > (want * 2) + 2)
            {
                return (bytes[want * 2 + 1] * 256 + bytes[want * 2 + 2]);
            }
            else
            {
                throw new Exception("Data transmission error");
            }

        }
        /// <summary>
        /// page Appear everytime
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                // While a device selection is already in progress, the probe and the register read
                // are skipped entirely.
                if (WiFi_Control_Center.Is_Selecting_Device == false)
                {
                    // The flag is set before the popup opens, so the inner loop polls every second
                    // until other code clears it; the probe then repeats until it returns 0.
                    while (await test_inverter() != 0)
                    {
                        WiFi_Control_Center.Is_Selecting_Device = true;
                        await DisplayAlert("", Lang_Display[0], "ok");
                        WiFi_Control_Center.Scan_Target = 2;
                        await Navigation.PushPopupAsync(new WiFi_Control_Center());
                        while (WiFi_Control_Center.Is_Selecting_Device == true)
                        {
                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }
                    }

                    Modbus modbus = new Modbus();
                    modbus.RecieveAndCheck(1, 3, 25367, 1);

                    // A register value of 0 selects the second item (OFF). Any nonzero value first
                    // selects index 1 and then index 0, so SelectedIndex changes to 0 even when it
                    // already held 0.
                    switch (bytetovalue(modbus.recievedata, 1))
                    {
                        case 0: Meter_Status_radio.SelectedIndex = 1; break;
                        default:
                            {
                                Meter_Status_radio.SelectedIndex = 1;
                                Meter_Status_radio.SelectedIndex = 0;
                            }
                            break;
                    }
                }
            }
            catch
            {
                // Any exception, including a reply too short for bytetovalue, shows the connection
                // prompt once, without opening the popup.
                await DisplayAlert("", Lang_Display[0], "ok");
            }

        }

        private void Meter_Status_radioCheckedChanged(object sender, int e)
        {

        }
        async private void Btn_mode_set_Clicked(object sender, EventArgs e)
        {
            try
            {
                Modbus modbus = new Modbus();
                // This write comes before the value write; if it throws, the value write is
                // skipped and the failure alert is shown.
                modbus.RecieveAndCheck(1, 6, 0xEC63, 0x55AA);

                int switchValue;
                // Mirrors the read in OnAppearing: the second item maps to 0, and any other index,
                // including -1 when nothing is selected, maps to 1.
                if (Meter_Status_radio.SelectedIndex == 1)
                {
                    switchValue = 0;
                }
                else
                {
                    switchValue = 1;
                }

                modbus.RecieveAndCheck(1, 6, 25367, (ushort)switchValue);

                await DisplayAlert("", Lang_Display[1], "Ok");

            }
            catch
            {
                await DisplayAlert("", Lang_Display[2], "Ok");
            }
        }
        /// <summary>
        /// Returning true marks the hardware back button as handled, so it does not leave this
        /// page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
