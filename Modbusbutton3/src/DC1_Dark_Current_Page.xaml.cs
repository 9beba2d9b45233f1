/*
 * Code-behind for a dark-current settings page. Change_Language picks a set of string tables from
 * Global.LanguageSet and fills the page's XAML labels and buttons from them. The Set button sends
 * a Modbus call to the device id chosen in Picker_ID, with a value taken from the power switch,
 * and Check_DC1_Connection reads from unit 1 to probe the link. Changing the ID picker calls
 * Local_First_Scan. Leaving the page drops its "Dark_Current_Refresh" subscription, and the
 * hardware back button is swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using OxyPlot;


using Plugin.Settings;
using Plugin.Settings.Abstractions;
using OxyPlot.Axes;
using OxyPlot.Series;
using Plugin.Geolocator;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Rg.Plugins.Popup.Services;
using Plugin.Connectivity;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC1_Dark_Current_Page : ContentPage
    {
        private Boolean Is_OnAppearing;

        /// <summary>
        /// Fills Lang_Output, Lang_Display and Lang_Status from one language's tables, then writes
        /// Lang_Output entries to the controls by fixed index. Call it only after
        /// InitializeComponent, because it dereferences the named controls.
        /// </summary>
        public void Change_Language()
        {
            // Values 0 to 4 choose EN, CH, DE, FR and JP. Any other value, for example 7, falls to
            // the default branch and gets the English tables, so the arrays are never left unset.
            switch (Global.LanguageSet)
            {
                case 0:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    FunctionTable.CopyString(Lang_EN_Status, ref Lang_Status);
                    break;
                case 1:
                    FunctionTable.CopyString(Lang_CH, ref Lang_Output);
                    FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);
                    FunctionTable.CopyString(Lang_CH_Status, ref Lang_Status);
                    break;
                case 2:
                    FunctionTable.CopyString(Lang_DE, ref Lang_Output);
                    FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display);
                    FunctionTable.CopyString(Lang_DE_Status, ref Lang_Status);
                    break;
                case 3:
                    FunctionTable.CopyString(Lang_FR, ref Lang_Output);
                    FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display);
                    FunctionTable.CopyString(Lang_FR_Status, ref Lang_Status);
                    break;
                case 4:
                    FunctionTable.CopyString(Lang_JP, ref Lang_Output);
                    FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display);
                    FunctionTable.CopyString(Lang_JP_Status, ref Lang_Status);
                    break;
                default:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    FunctionTable.CopyString(Lang_EN_Status, ref Lang_Status);
                    break;
            }
            // Indices 0 to 19 are read here. Entry 20 of every language table is not used by this
            // method.
            Title = Lang_Output[0];
            Label_Enable.Text = Lang_Output[1];
            Label_Power_On_Off.Text = Lang_Output[6];
            Label_Status.Text = Lang_Output[2];
            Label_String_Select.Text = Lang_Output[3];
            Label_String_Current.Text = Lang_Output[4];
            Label_Time_Of_Power_On.Text = Lang_Output[5];
            // Both save buttons share entry 7, so one translation covers them.
            Button_Set.Text = Lang_Output[7];
            Btn_Power_On_Off_Set.Text = Lang_Output[7];
            Label_Time_Of_Power_On_Unit.Text = Lang_Output[8];
            Label_Energy.Text = Lang_Output[9];
            Label_Runtime.Text = Lang_Output[10];
            Label_String_Current_Title.Text=Lang_Output[11];
            MPPT1.Text=Lang_Output[12];
            MPPT2.Text=Lang_Output[13];
            MPPT3.Text=Lang_Output[14];
            MPPT4.Text=Lang_Output[15];
            MPPT5.Text=Lang_Output[16];
            MPPT6.Text=Lang_Output[17];
            Input.Text=Lang_Output[18];
            InputVoltage.Text=Lang_Output[19];
        }


        private List<int> grid_index = new List<int>();
        private List<int> value = new List<int>();
        private List<int> id = new List<int>();
        private grid_get_res Get_res_data;
        private grid_get_res grid_get_res_no_data = new grid_get_res();
        private RS485_Info rs485_data;
        private RS485_Info RS485_Info_no_result = new RS485_Info();
        private WiFi_Info wifi_data;
        private WiFi_Info WiFi_Info_no_result = new WiFi_Info();
        /// <summary>
        /// Stays null until Change_Language runs. The constructor calls it once, so later reads
        /// after construction see a filled array.
        /// </summary>
        private string[] Lang_Output;
        /// <summary>
        /// Alert texts by index: 0 is the redirect-to-connection prompt, 1 is the set-complete
        /// notice, and 2 is the white-space message that goes with Check_White_Space_Exist.
        /// </summary>
        private string[] Lang_Display;
        private string[] Lang_Status;

        /// <summary>
        /// All five Lang_ tables have 21 entries in the same order, because Change_Language
        /// addresses them by position. Inserting or removing an entry in one table shifts every
        /// label after it, so all five must change together.
        /// </summary>
        public string[] Lang_EN={
            "Dark Current", 
            "Enable : ",//1
            "Status : ",
            "String Selection : ",
            "String Current : ",
            "Time of Power ON : ",
            "Power ON/OFF : ",
            "SAVE",//7
            "mins",
            "Yield : ",
            "Runtime : ",
            "String current",//11
            "MPPT1:",//12
            "MPPT2:",
            "MPPT3:",
            "MPPT4:",
            "MPPT5:",
            "MPPT6:",
            "Input",
            "Voltage:",
            "General Info"//20
        };
        
        public string[] Lang_CH={
            "Dark Current",
            "Enable : ",//1
            "Status : ",
            "String Selection : ",
            "String Current : ",
            "Time of Power ON : ",
            "Power ON/OFF : ",
            "SAVE",//7
            "mins",
            "Yield : ",
            "Runtime : ",
            "String current",//11
            "MPPT1:",//12
            "MPPT2:",
            "MPPT3:",
            "MPPT4:",
            "MPPT5:",
            "MPPT6:",
            "Input",
            "Voltage:",
            "General Info"//20
        };

        public string[] Lang_DE={
            "Dunkelstrom",
            "Aktivierungs : ",//1
            "Status : ",
            "String-Auswahl : ",
            "Strangstrom : ",
            "Einschaltzeit : ",
            "Ein-/Ausschalten : ",
            "SPEICHERN",//7
            "min",
            "Energie : ",
            "Laufzeit : ",
            "Strangstrom",//11
            "MPPT1:",//12
            "MPPT2:",
            "MPPT3:",
            "MPPT4:",
            "MPPT5:",
            "MPPT6:",
            "Input",
            "Spannung:",
            "Allgemeine Informationen"//20
        };

        public string[] Lang_FR={
            "Courant d'obscurité",
            "Activation : ",//1
            "Statut : ",
            "Sélection des chaînes : ",
            "Courant de chaîne : ",
            "Temps de mise sous tension : ",
            "Mise sous/hors tension : ",
            "SAUVEGARDER",//7
            "min",
            "Energie : ",
            "Durée de fonctionnement : ",
            "Courant de chaîne",//11
            "MPPT1:",//12
            "MPPT2:",
            "MPPT3:",
            "MPPT4:",
            "MPPT5:",
            "MPPT6:",
            "Entrées (DC)",
            "Tension:",
            "Informations générales"//20
        };

        /// <summary>
        /// Apart from entries 11, 19 and 20, this table holds the English wording.
        /// </summary>
        public string[] Lang_JP={
            "Dark Current",
            "Enable : ",//1
            "Status : ",
            "String Selection : ",
            "String Current : ",
            "Time of Power ON : ",
            "Power ON/OFF : ",
            "SAVE",//7
            "mins",
            "Yield : ",
            "Runtime : ",
            "電流",//11
            "MPPT1:",//12
            "MPPT2:",
            "MPPT3:",
            "MPPT4:",
            "MPPT5:",
            "MPPT6:",
            "Input",
            "電圧:",
            "一般的な情報"//20
        };


        //EN Display Alert
        public string[] Lang_EN_DisplayAlert={
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
            "Set Complete",
            "The value cannot contain white space."
        };
        
        //CH Display Alert
        public string[] Lang_CH_DisplayAlert={
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
            "Set Complete",
            "The value cannot contain white space."
        };
        
        //DE Display Alert
        public string[] Lang_DE_DisplayAlert={
            "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Datenkollektor weiter.",
            "Einstellung abgeschlossen",
            "The value cannot contain white space."
        };
        
        //FR Display Alert
        public string[] Lang_FR_DisplayAlert={
            "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion du collecteur de données.",
            "Paramétrage terminé",
            "The value cannot contain white space."
        };
        
        //JP Display Alert
        public string[] Lang_JP_DisplayAlert={
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
            "Set Complete",
            "The value cannot contain white space."
        };

        /// <summary>
        /// Each status table has a single entry, and nothing in this page reads Lang_Status.
        /// </summary>
        public string[] Lang_EN_Status={
            "XXX"
        };
        public string[] Lang_CH_Status={
            "XXX"
        };
        public string[] Lang_DE_Status={
            "XXX"
        };
        public string[] Lang_FR_Status={
            "XXX"
        };
        public string[] Lang_JP_Status={
            "XXX"
        };



        public DC1_Dark_Current_Page()
        {
            // Must come before Change_Language, since the XAML-generated controls it writes to are
            // null until InitializeComponent creates them.
            InitializeComponent();

            Change_Language();
        }


        //Set Page Leave
        protected override void OnDisappearing()
        {
            // An exception in Unsubscribe is swallowed, and base.OnDisappearing is then skipped,
            // because it sits inside the same try.
            try
            {
                // Unregisters this page from the refresh message sent by DC1_MainPage, so a page
                // that is no longer shown stops receiving it.
                MessagingCenter.Unsubscribe<DC1_MainPage, string>(this, "Dark_Current_Refresh");
                base.OnDisappearing();
            }

            catch
            {
            }
        }
        //Set Page Leave


        void Build_Time_Of_Power_On_Picker()
        {

            // Clears the picker first, so calling this more than once does not duplicate the four
            // minute values. These values go with the "mins" unit label.
            Picker_Time_Of_Power_On.Items.Clear();
            Picker_Time_Of_Power_On.Items.Add("10");
            Picker_Time_Of_Power_On.Items.Add("20");
            Picker_Time_Of_Power_On.Items.Add("30");
            Picker_Time_Of_Power_On.Items.Add("60");

        }

        /// <summary>
        /// Reads from unit 1 and returns element 10 of the received buffer. Any exception, whether
        /// from the call or from indexing the buffer, returns 65535 instead.
        /// </summary>
        private Int32 Check_DC1_Connection()
        {
            try
            {
                Modbus Object = new Modbus();
                Object.RecieveAndCheckd(1, 3, 101, 1);

                return Object.recievedata[10];
            }
            catch
            {
                return 65535;
            }
        }


        /// <summary>
        /// Each new ID selection runs Local_First_Scan again.
        /// </summary>
        private void Picker_ID_SelectedIndexChanged(object sender, EventArgs e)
        {
            Local_First_Scan();
        }

        private void Picker_Power_On_Off_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void Btn_Power_On_Off_Set_Clicked(object sender, EventArgs e)
        {
            // The picker item is converted to the Modbus unit id. A null selection gives 0, and an
            // item outside 0 to 255 or a non-numeric item throws, with no catch in this handler.
            byte ID = Convert.ToByte(Picker_ID.SelectedItem);

            Modbus ModbusTest = new Modbus();


            //Bit 15 represents enable bit. Bit 0 represents Power ON/OFF
            if (Switch_Power_On_Off.IsToggled == true)
            {
                // 0x8002 and 0x0002 differ only in bit 15 (0x8000), which is set only when the
                // switch is on. The value 2 is present in both. The result of the call is not
                // checked, and no alert is shown.
                ModbusTest.RecieveAndCheckd(ID, 6, 10244, 0x8002);
            }
            else
            {

                ModbusTest.RecieveAndCheckd(ID, 6, 10244, 0x0002);
            }



        }

        private void Picker_Time_Of_Power_On_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        //Avoid Back Button Function

        protected override bool OnBackButtonPressed()
        {
            // Returning true tells Xamarin.Forms the back press is handled, so the page is not
            // popped by the hardware back button.
            return true;
        }

        /// <summary>
        /// Only the plain space character counts, so tabs and newlines return false. An empty
        /// string returns false, and a null string throws on str.Length.
        /// </summary>
        private bool Check_White_Space_Exist(string str)
        {
            bool flag = false;

            // Stops at the first space. For example, "a b" returns true at j = 1 without scanning
            // further.
            for (int j = 0; j < str.Length; j++)
            {
                if (str[j] == ' ')//White Space exists
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }
    }
}
