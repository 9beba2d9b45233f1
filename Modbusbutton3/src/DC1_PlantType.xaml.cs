/*
 * Shows a page for choosing a plant type and stores the choice in a device register over Modbus,
 * with labels and alerts taken from one of five language tables picked by Global.LanguageSet. The
 * constructor fills Lang_Output and Lang_Display and applies them. Each time the page appears it
 * waits for a device connection, bringing up the WiFi_Control_Center popup until the probe
 * succeeds. It then reads register 133, and a nonzero value locks the picker and button. Saving
 * writes the picked index to the same register and probes the connection again if the write
 * throws.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;


namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC1_PlantType : ContentPage
    {
        //language
        int PageFirstEntry = 0;
        /// <summary>
        /// Index 0 is a placeholder prompt, and indexes 1 to 3 are the values written to register
        /// 133, so all five tables must keep this order and length.
        /// </summary>
        public string[] plant_types_EN = new string[] { "Select a Plant Type", "Feed-in without Power Meter", "Feed-in with Power Meter", "Battery Storage with Power Meter" };
        public string[] plant_types_CH = new string[] { "Select a Plant Type", "Feed-in without Power Meter", "Feed-in with Power Meter", "Battery Storage with Power Meter" };
        public string[] plant_types_DE = new string[] { "Wählen Sie einen Anlagentyp", "Einspeisung ohne Leistungsmesser\u00A0" , "Einspeisung mit Leistungsmesser" , "Batteriespeicher mit Leistungsmesser" };
        public string[] plant_types_FR = new string[] { "Sélectionnez un type de centrale", "Injection sans sonde de puissance", "Injection avec sonde de puissance", "Stockage à batteries avec sonde de puissance" };
        public string[] plant_types_JP = new string[] { "Select a Plant Type", "Feed-in without Power Meter", "Feed-in with Power Meter", "Battery Storage with Power Meter" };

        /// <summary>
        /// Index 0 is the label text and index 1 is the button text, as Change_Language reads them.
        /// </summary>
        public string[] Lang_EN = new string[] { "Plant Type : ", "SAVE" };
        public string[] Lang_CH = new string[] { "Plant Type : ", "SAVE" };
        public string[] Lang_DE = new string[] { "Anlagentyp : ", "SPEICHERN" };
        public string[] Lang_FR = new string[] { "Type de centrale : ", "SAUVEGARDER" };
        public string[] Lang_JP = new string[] { "Plant Type : ", "SAVE" };
        /// <summary>
        /// Alert texts by index: 0 asks to reconnect, 1 asks for a selection, 2 reports success and
        /// 3 reports failure.
        /// </summary>
        public string[] Lang_EN_DisplayAlert = new string[] { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "Please select a plant type", "Settings saved successfully", "Saving settings failed" };
        public string[] Lang_CH_DisplayAlert = new string[] { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "Please select a plant type", "Settings saved successfully", "Saving settings failed" };
        public string[] Lang_DE_DisplayAlert = new string[] { "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Datenkollektor weiter.", "Bitte wählen Sie einen Anlagentyp", "Einstellungen erfolgreich gespeichert.", "Das Speichern der Einstellungen ist fehlgeschlagen." };
        public string[] Lang_FR_DisplayAlert = new string[] { "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion du collecteur de données.", "Sélectionnez un type de centrale", "Paramètres enregistrés avec succès", "La sauvegarde des paramètres a échoué" };
        public string[] Lang_JP_DisplayAlert = new string[] { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "Please select a plant type", "Settings saved successfully", "Saving settings failed" };
        string[] Lang_Output;
        string[] Lang_Display;


        //放language
        public void Change_Language()
        {
            
            // Lang_Output must be filled before this runs, which is why the constructor calls it
            // only after the language switch.
            Plant_label.Text = Lang_Output[0];
            Plant_set_btn.Text = Lang_Output[1];

        }
        public DC1_PlantType()
        {
            InitializeComponent();

            //宣告語言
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
            Change_Language();

        }
        protected async override void OnAppearing()
        {
            // While a cloud switch or a device selection is in progress, the page skips probing
            // and reading, so the popup's own dismissal does not start a second selection loop.
            if (Global.Switching_To_Cloud == true) return;
            if (WiFi_Control_Center.Is_Selecting_Device == true) return;
            PageFirstEntry++;
            while (true)
            {
                // Check_DC1_Connection returns 65535 only when its read throws, so any other
                // result ends the loop.
                if (Check_DC1_Connection() != 65535 || Global.Switching_To_Cloud == true) break;
                try
                {
                    // The flag is set before the popup opens and polled once a second below, so
                    // this method resumes only after the popup clears it.
                    WiFi_Control_Center.Is_Selecting_Device = true;
                    await DisplayAlert("", Lang_Display[0], "OK");
                    WiFi_Control_Center.Scan_Target = 1;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());//將對話框拿出來
                    while (WiFi_Control_Center.Is_Selecting_Device == true){
	                    await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }
                catch { }
            }
            await readPlantType();
        }

        private async Task readPlantType()
        {
            // The picker items are built once, on the first entry, and the selection is reset to
            // -1 before the list is swapped.
            if (PageFirstEntry == 1 && PlantTypePicker.Items != null)
            {
                PlantTypePicker.SelectedIndex = -1;//未選定任何內容
                PlantTypePicker.Items.Clear();
                switch (Global.LanguageSet)
                {
                    case 0:
                        PlantTypePicker.ItemsSource = plant_types_EN;
                        break;
                    case 1:
                        PlantTypePicker.ItemsSource = plant_types_CH;
                        break;
                    case 2:
                        PlantTypePicker.ItemsSource = plant_types_DE;
                        break;
                    case 3:
                        PlantTypePicker.ItemsSource = plant_types_FR;
                        break;
                    case 4:
                        PlantTypePicker.ItemsSource = plant_types_JP;
                        break;
                    default:
                        PlantTypePicker.ItemsSource = plant_types_EN;
                        break;
                }
            }
            try {
                    Modbus mb = new Modbus();
                                        // Modbus function 3 reads one holding register at address
                                        // 133 from unit 1.
                                        mb.RecieveAndCheckd(1, 3, 133, 1);
                    int Receive_Data = mb.TCP_bytetovalue(mb.recievedata, 1);
                    // A stored value of 0 means no plant type is set, so editing is allowed and
                    // the placeholder is selected. Any other value, for example 2 ("Feed-in with
                    // Power Meter"), is shown but locked against change.
                    if (Receive_Data == 0)
                    {
                        Plant_set_btn.IsEnabled = true;
                        PlantTypePicker.IsEnabled = true;

                    PlantTypePicker.SelectedIndex = Receive_Data;
                    }else{
                        Plant_set_btn.IsEnabled = false;
                        PlantTypePicker.IsEnabled = false;

                    PlantTypePicker.SelectedIndex = Receive_Data;
                    }
                }
            catch { }//Not connected yet

        }
        private async void Btn_Plant_set_Clicked(object sender, EventArgs e)
        {
            int Comm_fail = 0;
            try
            {
                // SelectedIndex is -1 when nothing is chosen and 0 for the placeholder, and
                // neither may be written.
                if (PlantTypePicker.SelectedIndex <= 0)
                {
                    await DisplayAlert("", Lang_Display[1], "OK");
                }
                else
                {
                    Modbus mb = new Modbus();
                    // Modbus function 6 writes the index as a single register, for example 3 for
                    // battery storage with a power meter.
                    mb.RecieveAndCheckd(1, 6, 133, (UInt16)PlantTypePicker.SelectedIndex);
                    await DisplayAlert("", Lang_Display[2], "OK");
                }
            }
            catch { Comm_fail = 1; }
            if (Comm_fail == 1)
            {
                // A failed probe means the connection is lost, so the user is sent to reconnect.
                // Otherwise the link is up and only the save failure is reported.
                if (Check_DC1_Connection() == 65535)
                {
                    await DisplayAlert("", Lang_Display[0], "OK");
                    WiFi_Control_Center.Scan_Target = 1;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());//將對話框拿出來
                    // Waits, checking once a second, until the popup clears the selection flag.
                    while (WiFi_Control_Center.Is_Selecting_Device == true)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }
                else
                {
                    await DisplayAlert("", Lang_Display[3], "OK");
                }
            }
        }


        private void PlantTypePickerChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Probes the device by reading register 101. It returns the byte at index 10 of the
        /// response buffer, or 65535 if anything throws, and callers test only for 65535.
        /// </summary>
        private Int32 Check_DC1_Connection() {
            try {
                Modbus mb = new Modbus();
					  mb.RecieveAndCheckd(1, 3, 101, 1);
						Int32 Receive_Data = mb.recievedata[10];
                return Receive_Data;
            }catch{
                return 65535;//Not connected yet
            }
        }

        /// <summary>
        /// Returning true consumes the hardware back button, so this page cannot be left that way.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
