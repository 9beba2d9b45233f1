/*
 * Shows and sets an inverter's DRM mode over Modbus on one Xamarin.Forms page. The constructor
 * picks label and alert strings from Global.LanguageSet. Each time the page appears,
 * Check_Inverter_Connection waits until test_inverter succeeds. Read_DRM_Info then reads the
 * on/off switch and, when it is ON, Read_DRM_Status fills the labels. While the page is visible it
 * re-reads on each "DRM_Refresh" message from MainPage. The SET button writes the chosen state
 * after an unlock write. Is_OnAppearing makes only the first read after appearing load the switch
 * from the device.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DRM_Page : ContentPage
    {
        /// <summary>
        /// True until Read_DRM_Info has loaded the switch from register 48159 once; later refreshes
        /// keep whatever the user has picked.
        /// </summary>
        private bool Is_OnAppearing = true;

        /// <summary>
        /// Index order shared by every language array: 0 title and "DRM" prefix, 1 status label, 2
        /// percent label, 3 button text, 4 word shown when DRM is off.
        /// </summary>
        public string[] Lang_EN = { "DRM", "DRM Status:", "DRM(%):", "SET", "OFF" };
        public string[] Lang_CH = { "DRM", "DRM Status:", "DRM(%):", "SET", "OFF" };
        public string[] Lang_DE = { "DRM", "DRM Status:", "DRM(%):", "SPEICHERN", "AUS" };
        public string[] Lang_FR = { "DRM", "Statut DRM:", "DRM(%):", "ENREGISTRER", "ETEINT" };
        public string[] Lang_JP = { "DRM", "DRM Status:", "DRM(%):", "SET", "OFF" };
        /// <summary>
        /// Copy of the chosen language array, read by Change_Language and by both DRM read methods.
        /// </summary>
        private string[] Lang_Output;

        /// <summary>
        /// Alert texts by index: 0 is the reconnect prompt, 1 the save success and 2 the save
        /// failure.
        /// </summary>
        public string[] Lang_EN_DisplayAlert = {"Click on 'OK'. The APP will automatically direct you to the page for Inverter connection.",
                                                "Changes saved.",
                                                "Saving failed"};
        public string[] Lang_CH_DisplayAlert = {"點選'OK'，APP將自動導向連接逆變器的頁面",
                                                "Changes saved.",
                                                "Saving failed"};
        public string[] Lang_DE_DisplayAlert = {"Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Wechselrichter weiter.",
                                                "Änderungen wurden gespeichert.",
                                                "Speichern fehlgeschlagen" };
        public string[] Lang_FR_DisplayAlert = {"Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion de l'onduleur.",
                                                "Modifications sauvegardées avec succès.",
                                                "Échec de l'enregistrement"};
        public string[] Lang_JP_DisplayAlert = {"Click on 'OK'. The APP will automatically direct you to the page for Inverter connection.",
                                                "Set Success",
                                                "Set Fail"};
        private string[] Lang_Display;

        void Change_Language()
        {
            Title = Lang_Output[0];
            DRM_Status.Text = Lang_Output[1];
            DRM_Percent.Text = Lang_Output[2];
            Btn_mode_set.Text = Lang_Output[3];
        }

        public DRM_Page()
        {
            // The XAML controls must exist before Change_Language and the item setup below touch
            // them.
            InitializeComponent();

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

            Change_Language();  
            
            // Unlike the first switch, this one has a default, so the switch always gets two
            // items. Index 0 is ON and index 1 is OFF, which is the order Read_DRM_Info and the
            // SET button rely on.
            switch(Global.LanguageSet)
            {
                case 0:
                    Choose_DC1_DRM0_ONOFF.ItemsSource = new string[] { "ON", "OFF" };
                    break;
                case 1:
                    Choose_DC1_DRM0_ONOFF.ItemsSource = new string[] { "ON", "OFF" };
                    break;
                case 2:
                    Choose_DC1_DRM0_ONOFF.ItemsSource = new string[] { "Ein", "Aus" };
                    break;
                case 3:
                    Choose_DC1_DRM0_ONOFF.ItemsSource = new string[] { "Marche", "Eteint" };
                    break;
                case 4:
                    Choose_DC1_DRM0_ONOFF.ItemsSource = new string[] { "ON", "OFF" };
                    break;
                default:
                    Choose_DC1_DRM0_ONOFF.ItemsSource = new string[] { "ON", "OFF" };
                    break;

            }

            // On iOS only, the switch is scaled to 0.8 and each item is given a width of 110.
            if (Device.RuntimePlatform == "iOS")
            {
                Choose_DC1_DRM0_ONOFF.Scale = 0.8;
                Choose_DC1_DRM0_ONOFF.Items[0].WidthRequest = 110;
                Choose_DC1_DRM0_ONOFF.Items[1].WidthRequest = 110;
            }

        }


        protected override async void OnAppearing()
        {
            // Returns at once while Is_Selecting_Device is set, as it is during the wait loop in
            // Check_Inverter_Connection, so that loop is not started a second time.
            if (WiFi_Control_Center.Is_Selecting_Device) return;

            Is_OnAppearing = true;
            Global.nowpage = 16;

            try
            {
                // Clearing the selection first means a failed read leaves no item selected.
                Choose_DC1_DRM0_ONOFF.SelectedIndex = -1;
                await Check_Inverter_Connection();
                Read_DRM_Info();
                // Unsubscribing before subscribing keeps a single handler when the page appears
                // more than once.
                MessagingCenter.Unsubscribe<MainPage, string>(this, "DRM_Refresh");
                MessagingCenter.Subscribe<MainPage, string>(this, "DRM_Refresh", async (sender, arg) =>
                {
                    Read_DRM_Info();
                });
            }
            catch
            {
                // Any failure while connecting or subscribing shows the reconnect prompt and
                // leaves the page without refresh messages.
                await DisplayAlert("", Lang_Display[0], "ok");
                MessagingCenter.Unsubscribe<MainPage, string>(this, "DRM_Refresh");
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                // Stops refresh messages from reaching the page while it is hidden. Any exception
                // here is swallowed.
                MessagingCenter.Unsubscribe<MainPage, string>(this, "DRM_Refresh");
                
                base.OnDisappearing();
            }
            catch
            {

            }


        }

        private async void Read_DRM_Status()
        {
            try
            {
                byte str = 0;

                Modbus modbus = new Modbus();
                // Reads one holding register (function 3) at 25417. The low four bits of its value
                // select the DRM state.
                modbus.RecieveAndCheck(1, 3, 25417, 1);

                str = (byte)(bytetovalue(modbus.recievedata, 1) & 0x0F);

                // For example, a value of 0x0037 masks to 7, which shows "DRM Status:DRM6" and
                // "DRM(%): 50". Values 2–5 and 10–15 fall to the default case and leave both
                // labels unchanged.
                switch (str)
                {
                    case 0:
                        DRM_Status.Text = Lang_Output[1] + Lang_Output[4];
                        DRM_Percent.Text = Lang_Output[2] + " ---";
                        break;
                    case 1:
                        DRM_Status.Text = Lang_Output[1] + Lang_Output[0] + "0";
                        DRM_Percent.Text = Lang_Output[2] + " 0";
                        break;
                    case 6:
                        DRM_Status.Text = Lang_Output[1] + Lang_Output[0] + "5";
                        DRM_Percent.Text = Lang_Output[2] + " 0";
                        break;
                    case 7:
                        DRM_Status.Text = Lang_Output[1] + Lang_Output[0] + "6";
                        DRM_Percent.Text = Lang_Output[2] + " 50";
                        break;
                    case 8:
                        DRM_Status.Text = Lang_Output[1] + Lang_Output[0] + "7";
                        DRM_Percent.Text = Lang_Output[2] + " 75";
                        break;
                    case 9:
                        DRM_Status.Text = Lang_Output[1] + Lang_Output[0] + "8";
                        DRM_Percent.Text = Lang_Output[2] + " 100";
                        break;
                    default:
                        break;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Every exception is swallowed, so a failed read leaves the labels as they were.
        /// </summary>
        private async void Read_DRM_Info()
        {
            try
            {
                Modbus modbus = new Modbus();
                if(Is_OnAppearing == true)
                {
                    modbus.RecieveAndCheck(1, 3, 48159, 1);

                    // Bit 0x8000 of register 48159 selects the radio item: clear means OFF (index
                    // 1), set means ON (index 0). Both words the SET button writes carry 0x10.
                    if ((bytetovalue(modbus.recievedata, 1) & 0x8000) == 0)
                    {
                        Choose_DC1_DRM0_ONOFF.SelectedIndex = 1;
                    }
                    else
                    {
                        Choose_DC1_DRM0_ONOFF.SelectedIndex = 0;
                    }

                    Is_OnAppearing = false;
                }

                // The selection decides what is shown, so after the first load a refresh follows
                // the user's current pick even before SET is pressed.
                if(Choose_DC1_DRM0_ONOFF.SelectedIndex == 0)
                {
                    Read_DRM_Status();
                }
                else
                {
                    DRM_Status.Text = Lang_Output[1] + " ---";
                    DRM_Percent.Text = Lang_Output[2] + " ---";
                }
            }
            catch
            {

            }

        }

        private async void Btn_mode_set_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Check_Inverter_Connection();
                Modbus modbus = new Modbus();
                // The unlock write to 60515 comes before the DRM write and after the connection
                // check.
                modbus.RecieveAndCheck(1, 6, 60515, 21930); //Unlock
                if(Choose_DC1_DRM0_ONOFF.SelectedIndex == 0) //DRM ON
                {
                    // For example, writing 0x8010 sets bit 0x8000, so the next first read selects
                    // index 0 (ON). Writing 0x0010 leaves that bit clear, so it selects OFF.
                    modbus.RecieveAndCheck(1, 6, 48159, 0x8010);
                }
                else if(Choose_DC1_DRM0_ONOFF.SelectedIndex == 1) //DRM OFF
                {
                    modbus.RecieveAndCheck(1, 6, 48159, 0x0010);
                }

                // With no item selected (index -1), neither write runs and this alert still shows.
                await DisplayAlert("", Lang_Display[1], "ok");

            }
            catch
            {
                // Any exception from the connection check or the writes ends up here.
                await DisplayAlert("", Lang_Display[2], "ok");
            }

        }

        private void Choose_DC1_DRM0_ONOFF_CheckedChanged(object sender, int e)
        {

        }

        /// <summary>
        /// Reads a big-endian 16-bit value from two bytes: for want = 1 it returns bytes[3] * 256 +
        /// bytes[4]. It throws unless the array holds more than want * 2 + 2 bytes.
        /// </summary>
        public int bytetovalue(byte[] bytes, int want)
        {
            if (bytes.Length > (want * 2 + 2))
            {
                return (bytes[want * 2 + 1] * 256) + bytes[want * 2 + 2];
            }
            throw new System.Exception("Data transmission error");
        }

        public async Task Check_Inverter_Connection()
        {
            // Loops until the test read succeeds. After each failure it shows the prompt, opens
            // the WiFi_Control_Center popup with Scan_Target 2, and polls once a second until
            // Is_Selecting_Device is cleared.
            while (await test_inverter() != 0)
            {
                WiFi_Control_Center.Is_Selecting_Device = true;
                await DisplayAlert("", Lang_Display[0], "ok");
                WiFi_Control_Center.Scan_Target = 2;
                await Navigation.PushPopupAsync(new WiFi_Control_Center());

                while(WiFi_Control_Center.Is_Selecting_Device)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
            }
        }

        public async Task<int> test_inverter()
        {
            try
            {
                Modbus modbus = new Modbus();
                // Reads one register with function 4 at 49152 and parses it. Only whether an
                // exception is thrown matters: 0 means reachable and 1 means any failure.
                modbus.RecieveAndCheck(1, 4, 49152, 1);
                modbus.bytetovalue(modbus.recievedata, 1);

                return 0;
            }
            catch
            {
                return 1;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so it never pops this page.
            return true;
        }
    }
}
