/*
 * Shows and changes the mode of the inverter's dry-contact relay over Modbus, with all text taken
 * from the language chosen in Global.LanguageSet. The constructor copies one language's label and
 * alert arrays into Lang_Output and Lang_Display, then fills the picker. Reading on appearance and
 * writing on the button both start with Check_Inverter_Connection. That check probes a register
 * and, while the probe fails, opens the WiFi_Control_Center popup and waits for it to clear its
 * static Is_Selecting_Device flag.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DryContact_Page : ContentPage
    {
        
        /// <summary>
        /// Labels for the active language: index 0 is the page title, 1 the status label, 2 the
        /// button text.
        /// </summary>
        private string[] Lang_Output;
        /// <summary>
        /// Alerts for the active language: index 0 is the reconnect prompt, 1 saved, 2 save failed,
        /// 3 transmission error.
        /// </summary>
        private string[] Lang_Display;

        //英文
        public string[] Lang_EN = { "Dry Contact", "Status:", "SAVE" };
        public string[] Lang_CH = { "Dry Contact", "Status:", "SET" };
        public string[] Lang_DE = { "Potenzialfreie Kontakte", "Ereignis, bei dem das Relais auslösen soll:","SPEICHERN"};
        public string[] Lang_FR = { "Relais", "Mode de déclenchement:","SAUVEGARDER"};
        public string[] Lang_JP = { "Dry Contact", "Status:", "SET" };


        //英文
        public string[] Lang_EN_DisplayAlert = { "Click on 'OK'. The APP will automatically direct you to the page for Inverter connection." , "Changes saved" , "Saving failed", "Data transmission error"};
        public string[] Lang_CH_DisplayAlert = { "Click on 'OK'. The APP will automatically direct you to the page for Inverter connection.", "Changes saved", "Saving failed", "Data transmission error" };
        public string[] Lang_DE_DisplayAlert = { "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Wechselrichter weiter.", "Änderungen wurden gespeichert.", "Speichern fehlgeschlagen", "Datenübertragungsfehler" };
        public string[] Lang_FR_DisplayAlert = { "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion de l'onduleur.", "Modifications sauvegardées" , "Échec de l'enregistrement", "Erreur de transmission de données" };
        public string[] Lang_JP_DisplayAlert = { "Click on 'OK'. The APP will automatically direct you to the page for Inverter connection.", "Changes saved", "Saving failed", "Data transmission error" };
     
        
        /// <summary>
        /// Needs Lang_Output filled with at least three entries, so it is called only after the
        /// constructor's first switch.
        /// </summary>
        void Change_Language()
        {

            //タイトル
            Title = Lang_Output[0];

            Status_Display.Text = Lang_Output[1];
            Btn_status_set.Text = Lang_Output[2];
        }


        public DryContact_Page()
        {
            InitializeComponent();

            


            // Languages 0 to 4 pick matching label and alert sets; this switch has no default
            // branch.
            switch (Global.LanguageSet)
            {
                case 0:  //英文

                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    break;

                case 1:  //簡体語
                    FunctionTable.CopyString(Lang_CH, ref Lang_Output);
                    FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);
                    break;

                case 2:  //ドイツ
                    FunctionTable.CopyString(Lang_DE, ref Lang_Output);
                    FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display);
                    break;

                case 3:  //フランス
                    FunctionTable.CopyString(Lang_FR, ref Lang_Output);
                    FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display);
                    break;

                case 4:  //日本
                    FunctionTable.CopyString(Lang_JP, ref Lang_Output);
                    FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display);
                    break;
            }
            Change_Language();


            // Picker item order must stay in step with the index-to-register mapping in both the
            // save handler and the read method; values other than 0 to 4 get the English list.
            switch (Global.LanguageSet)
            {
                
                case 0:
                    Status_picker.ItemsSource = new string[] { "Disable", "On Grid", "Insulation", "Alarm","Error","Fault" };
                    break;

                case 1:
                    Status_picker.ItemsSource = new string[] { "Disable", "On Grid", "Insulation", "Alarm", "Error", "Fault" };
                    break;

                case 2:
                    Status_picker.ItemsSource = new string[] { "Disable", "Am Netz", "Isolationsfehler", "Alarm", "Fehler", "Ausfall" };
                    break;

                case 3:
                    Status_picker.ItemsSource = new string[] { "Disable", "connexion au réseau", "avec défaut d'isolation", 
                                                                       "en cas d'alarme", "en cas d'erreur", "en cas de panne" };
                    break;

                case 4:
                    Status_picker.ItemsSource = new string[] { "Disable", "On Grid", "Insulation", "Alarm", "Error", "Fault" };
                    break;

                default:
                    Status_picker.ItemsSource = new string[] { "Disable", "On Grid", "Insulation", "Alarm", "Error", "Fault" };
                break;
            }
        }

        /// <summary>
        /// The read is skipped while the device-selection flag is set, which
        /// Check_Inverter_Connection holds for as long as the popup is open.
        /// </summary>
        protected async override void OnAppearing()
        {
            if (!WiFi_Control_Center.Is_Selecting_Device)
            {

                Read_Dry_Contact();
            }
        }

        private async void Btn_status_set_Clicked(object sender, EventArgs e)
        {
            try
            {

                // Stays 0 if no picker item is selected (SelectedIndex -1), so nothing chosen is
                // written as the first mode.
                ushort ActSetData = 0;


                await Check_Inverter_Connection();
                Modbus Md = new Modbus();
                // Writes 0x55AA to register 0xEC63 with function 6 before the real setting, so it
                // always comes first.
                Md.RecieveAndCheck(1, 6, 0xEC63, 0x55AA);  //set a

                // Picker index to register value: 0 and 1 map straight across, then indexes 2 to 5
                // map to 3 to 6, so value 2 is never written.
                switch (Status_picker.SelectedIndex)
                {
                    case 0:
                        ActSetData = 0;////改成自動，Auto
                        break;

                    case 1:
                        ActSetData = 1;////改成系統，System
                        break;

                    case 2:
                        ActSetData = 3;////改成絕緣，Insulation
                        break;

                    case 3:
                        ActSetData = 4;////改成警告，Alarm
                        break;

                    case 4:
                        ActSetData = 5;////改成異常，Error
                        break;

                    case 5:
                        ActSetData = 6;////改成故障，Fault
                        break;
                }

                // Writes the chosen mode to register 0xBC2D, the same register Read_Dry_Contact
                // reads back.
                Md.RecieveAndCheck(1, 6, 0xBC2D, ActSetData);  //set a
                await DisplayAlert("", Lang_Display[1], "ok");


            }
            catch
            {
                // Any exception anywhere in the connection check or the two writes ends up here
                // with the save-failed text.
                await DisplayAlert("", Lang_Display[2], "ok");
            }


        }

        private async void Read_Dry_Contact()
        {
            try
            {
                int Dry;
                await Check_Inverter_Connection();


                Modbus Md = new Modbus();
                // Function 3 reads one holding register at 0xBC2D.
                Md.RecieveAndCheck(1, 3, 0xBC2D, 1);

                // Clearing first means a register value with no matching case leaves the picker
                // empty instead of showing a stale choice.
                Status_picker.SelectedIndex = -1;
                // Only the low four bits select the mode, so a word of 0x0013 gives 3 and selects
                // index 2.
                Dry = bytetovalue(Md.recievedata, 1) & 0x0F;
                // The inverse of the save mapping: 0→0, 1→1, 3→2, 4→3, 5→4, 6→5, and any other
                // value leaves the selection at -1.
                switch (Dry)
                {
                    case 0:
                        Status_picker.SelectedIndex = 0;
                        break;

                    case 1:
                        Status_picker.SelectedIndex = 1;
                        break;

                    case 3:
                        Status_picker.SelectedIndex = 2;
                        break;

                    case 4:
                        Status_picker.SelectedIndex = 3;
                        break;

                    case 5:
                        Status_picker.SelectedIndex = 4;
                        break;

                    case 6:
                        Status_picker.SelectedIndex = 5;
                        break;


                }


            }
            catch
            {
                await DisplayAlert("", Lang_Display[0], "ok");
            }
        }

        private void Status_pickerSelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Skips a three-byte header and reads a big-endian 16-bit word. For want 1 the reply must
        /// be longer than 4 bytes, and the result is bytes[3]*256 + bytes[4].
        /// </summary>
        public int bytetovalue(byte[] bytes, int want)
        {
            // A reply too short to hold the requested word throws, so callers fall into their
            // catch blocks.
            if (bytes.Length > ((want * 2) + 2))
            {
                return ((int)bytes[((want * 2) + 1)] * 256) + (int)bytes[((want * 2) + 2)];
            }
            else
                throw new Exception("Data transmission error");


        }

        public async Task Check_Inverter_Connection()
        {
            // Repeats until a probe succeeds, so a failed reconnect just brings the popup back
            // again.
            while ((await test_inverter()) != 0)
            {
                // The flag is set before the popup opens; the popup is expected to clear it, and
                // the polling loop below waits on that.
                WiFi_Control_Center.Is_Selecting_Device = true;
                await DisplayAlert("", Lang_Display[0], "ok");
                // Tells the popup which kind of scan to run.
                WiFi_Control_Center.Scan_Target = 2;

                await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);

                // Polls once per second instead of awaiting the popup, so this waits until the
                // flag is cleared.
                while (WiFi_Control_Center.Is_Selecting_Device)
                    await Task.Delay(TimeSpan.FromSeconds(1));
            }
        }

        /// <summary>
        /// Returns 0 when one input register (function 4, address 0xC000) can be read and parsed,
        /// and 1 on any exception. It awaits nothing, so it completes at once.
        /// </summary>
        public async Task<int> test_inverter()
        {

            try
            {
                Modbus Md = new Modbus();
                Md.RecieveAndCheck(1, 4, 0xC000, 1);
                Md.bytetovalue(Md.recievedata, 1);

                return 0;

            }
            catch
            {
        
                return 1;
            }
        }
        /// <summary>
        /// Returning true consumes the hardware back button, so it does not close this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {

            return true;
        }

    }
}
