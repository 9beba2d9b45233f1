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
        /// Global.LanguageSet 0..4 picks EN, CH, DE, FR, JP; any other value falls back to English.
        /// </summary>
        public void Change_Language()
        {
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
            // Labels are filled by fixed position, so every Lang_ table must keep the same order
            // and at least 20 entries (indices 0..19); index 20 is not read here.
            Title = Lang_Output[0];
            Label_Enable.Text = Lang_Output[1];
            Label_Power_On_Off.Text = Lang_Output[6];
            Label_Status.Text = Lang_Output[2];
            Label_String_Select.Text = Lang_Output[3];
            Label_String_Current.Text = Lang_Output[4];
            Label_Time_Of_Power_On.Text = Lang_Output[5];
            // Both save buttons share entry 7.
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
        private string[] Lang_Output;
        private string[] Lang_Display;
        private string[] Lang_Status;

        /// <summary>
        /// Entry positions are what Change_Language reads, so inserting or moving an entry shifts
        /// every label after it in that language.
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
        /// Each status table holds one entry; Lang_Status is copied but not read in this page.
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



        /// <summary>
        /// Labels are set at construction so the page shows text before OnAppearing loads any data.
        /// </summary>
        public DC1_Dark_Current_Page()
        {
            InitializeComponent();

            Change_Language();
        }


        protected override async void OnAppearing()
        {

            //Start of APP
            //1:Identify Connection Format
            //2:Check whether the data collector is online


            Clear_Display_Info();

            // Both awaits finish before Global.Emergency_Popup and Global.link_Status are read
            // below.
            await Check_CrossConnectivity_Connection();
            await location();


            // While Global.Emergency_Popup is 1, nothing is read or loaded.
            if (Global.Emergency_Popup != 1)
            {
                // Only the exact string "online" takes the grid fetch path; any other value goes
                // straight to the Modbus reads.
                if (Global.link_Status == "online")
                {
                    //Important Parameters
                    //T20,T21,T22 variables rely on cb_BasicModbus_Inverter_ID
                    Get_res_data = await PostRequest_Grid_Get(grid_index, id);

                    //1.Read Inverter/Datalogger setting
                    Read_Dark_Current_Setting_Info();

                    Modbus.is_connecting_to_logger = false;
                    InitializeComponent();
                    PullData();


                    //Load ID Value Under Picker_Time_of_Power_On
                    Build_Time_Of_Power_On_Picker();
                }
                else
                {
                    // This path reads the device settings without fetching grid data first.
                    Read_Dark_Current_Setting_Info();
                }





            }




        }


        //Set Page Leave
        protected override void OnDisappearing()
        {
            // Any exception here is swallowed; if Unsubscribe throws, base.OnDisappearing is not
            // reached.
            try
            {
                MessagingCenter.Unsubscribe<DC1_MainPage, string>(this, "Dark_Current_Refresh");
                base.OnDisappearing();
            }

            catch
            {
            }
        }
        //Set Page Leave


        async void Read_Dark_Current_Setting_Info()
        {
            // Both updates are async void, so this task completes once they have started, not when
            // their Modbus replies arrive; the two reads can overlap.
            await Task.Run(() =>
            {
                Update_Power_On_Off();
                Update_Current_String_Info();
            });
        }

        void Button_Set_Clicked(System.Object sender, System.EventArgs e)
        {
            // These three are async void and not awaited: they start in this order but their
            // background work can run at the same time.
            Check_Connection();
            Write_Setting();
            Refresh_Grid_Setting();
        }




        async void Write_Setting()
        {
            await Task.Run(() =>
            {
                byte ID = Convert.ToByte(Picker_ID.SelectedItem);
                // The picker index is written as the mode code, so the order of items in
                // Picker_String_Select decides which value goes to the device. With no selection
                // the index is -1, which Convert.ToUInt32 rejects with an OverflowException.
                uint Mode = Convert.ToUInt32(Picker_String_Select.SelectedIndex);
                // The selected minutes text, e.g. "30", becomes 30; a null selection converts to
                // 0.
                uint Time = Convert.ToUInt32(Picker_Time_Of_Power_On.SelectedItem);

                Modbus ModbusTest = new Modbus();
                // Function 16 with start address 11014 and two values, Mode first, then Time, each
                // cut to 16 bits.
                ModbusTest.RecieveAndCheckd(ID, 16, 11014, (ushort)Mode, (ushort)Time);
            });
        }




        /// <summary>
        /// Reads one register at 2002 from the selected device on a background task.
        /// </summary>
        async void Refresh_Grid_Setting()
        {
            Modbus ModbusTest = new Modbus();
            grid_get_req2 modpara = new grid_get_req2 { grid_index = new int[] { 8, 9, 10, 13, 14, 17, 23, 26, 27, 18, 24, 22, 15, 28, 19, 25, 16, 29, 30, 31, 32, 33, 36, 37, 38, 84, 85, 41, 34, 39, 35, 40, 49, 50, 58, 60, 61, 65, 68, 42, 48, 44, 51, 56, 46, 52, 45, 96, 97, 98, 99, 100, 105, 106, 107, 108, 109, 59, 66, 53, 57, 43, 47 }, id = new int[] { Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem) } };


            await Task.Run(() =>
            {
                ModbusTest.RecieveAndCheckd(Convert.ToByte(Picker_ID.SelectedItem), 3, 2002, 1);
            });
        }




        async void Update_Current_String_Info()
        {
            // The picker item is taken on the calling thread so the background task never touches
            // the picker.
            object Selected_ID = Picker_ID.SelectedItem;

            await Task.Run(() =>
            {
                Modbus ModbusTest = new Modbus();

                // Function 3 reads one register at 11015.
                ushort[] result = ModbusTest.RecieveAndCheckd(Convert.ToByte(Selected_ID), 3, 11015, 1);//Current Selected String ID

                Device.BeginInvokeOnMainThread(() =>
                {
                    // The first register value sits at index 10 of the returned array. It is used
                    // directly as the picker index, so it must stay within the picker's item
                    // count.
                    Picker_String_Select.SelectedIndex = result[10];
                    // Only selection 5 shows the string current entry and its labels; every other
                    // value hides them.
                    if (result[10] == 5)
                    {
                        Entry_String_Current.IsVisible = true;
                        Label_String_Current.IsVisible = true;
                        Label_String_Current_Unit.IsVisible = true;
                    }
                    else
                    {
                        Entry_String_Current.IsVisible = false;
                        Label_String_Current.IsVisible = false;
                        Label_String_Current_Unit.IsVisible = false;
                    }
                });
                return;
            });
        }




        async void Update_Power_On_Off()
        {
            object Selected_ID = Picker_ID.SelectedItem;

            await Task.Run(() =>
            {
                Modbus ModbusTest = new Modbus();

                // Reads two registers from 10243: index 10 holds the power-on time, index 11 holds
                // 10244, the register Btn_Power_On_Off_Set_Clicked writes.
                ushort[] result = ModbusTest.RecieveAndCheckd(Convert.ToByte(Selected_ID), 3, 10243, 2);

                Device.BeginInvokeOnMainThread(() =>
                {
                    // Matched as text against the picker items, e.g. 30 selects "30"; a value
                    // outside 10/20/30/60 matches no item.
                    Picker_Time_Of_Power_On.SelectedItem = Convert.ToString(result[10]);

                    // Example: 0x8002 gives "1000000000000010", so temp[0] is bit 15.
                    string temp = Convert.ToString(result[11], 2).PadLeft(16, '0');//Convert HEX number to 16 bits number

                    // Convert.ToInt32 on a char gives its code; '1' is 49, so subtracting 48 gives
                    // the digit. Only bit 15 decides the switch state.
                    if (Convert.ToInt32(temp[0]) - 48 == 1)//Power ON
                    {
                        Switch_Power_On_Off.IsToggled = true;
                    }
                    else//Power OFF
                    {
                        Switch_Power_On_Off.IsToggled = false;
                    }

                });

            });
        }

        /// <summary>
        /// The probes run inside BeginInvokeOnMainThread, so they run on the main thread; Task.Run
        /// only posts them. Link formats other than "wifi" and "rs485" leave the picker empty.
        /// </summary>
        async Task Build_ID_Picker()
        {
            await Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Picker_ID.Items.Clear();
                    switch (Global.link_Format)
                    {
                        case "wifi":
                            Picker_ID.Items.Add("1");
                            Picker_ID.SelectedItem = "1";
                            Picker_ID.IsEnabled = false;
                            // Leaves only the lambda; Wi-Fi always uses address 1 with the picker
                            // locked.
                            return;

                        case "rs485":
                            try
                            {
                                Modbus Object = new Modbus();
                                // An address is added only if its probe call does not throw.
                                // Address 1 is probed with a function 16 write of eight values,
                                // addresses 2 to 4 with a one-register read at 100.
                                Object.RecieveAndCheckd(1, 16, 100, 160, 120, 122, 10, 2, 28, 0);

                                Picker_ID.Items.Add("1");
                            }
                            catch
                            {

                            }


                            try
                            {
                                Modbus Object = new Modbus();
                                Object.RecieveAndCheckd(2, 3, 100, 1);

                                Picker_ID.Items.Add("2");
                            }
                            catch
                            {

                            }


                            try
                            {
                                Modbus Object = new Modbus();
                                Object.RecieveAndCheckd(3, 3, 100, 1);

                                Picker_ID.Items.Add("3");
                            }
                            catch
                            {

                            }


                            try
                            {
                                Modbus Object = new Modbus();
                                Object.RecieveAndCheckd(4, 3, 100, 1);

                                Picker_ID.Items.Add("4");
                            }
                            catch
                            {

                            }




                            // Selects the first address that answered.
                            Picker_ID.SelectedIndex = 0;
                            break;
                    }
                });
            });
        }


        /// <summary>
        /// Fixed minute choices; Update_Power_On_Off and Write_Setting exchange the time as these
        /// strings.
        /// </summary>
        void Build_Time_Of_Power_On_Picker()
        {

            Picker_Time_Of_Power_On.Items.Clear();
            Picker_Time_Of_Power_On.Items.Add("10");
            Picker_Time_Of_Power_On.Items.Add("20");
            Picker_Time_Of_Power_On.Items.Add("30");
            Picker_Time_Of_Power_On.Items.Add("60");

        }

        async void Check_Connection()
        {
            await Task.Run(() =>
            {
                //Connect To Modbus First.If Got Timed Out,Exit
                int temp = 65535;

                // 65535 stands for no reply from Check_DC1_Connection.
                if (Global.link_Format == "rs485")
                {
                    temp = Check_DC1_Connection();
                }
                else if (Global.link_Format == "wifi")
                {
                    temp = Check_DC1_Connection();

                    // When Wi-Fi gets no reply, RS-485 is tried. If that answers,
                    // Global.link_Format stays "rs485" for the rest of the app; if both fail, it
                    // goes back to "wifi".
                    if (temp == 65535)
                    {
                        Global.link_Format = "rs485";
                        temp = Check_DC1_Connection();

                        if (temp == 65535)
                        {
                            Global.link_Format = "wifi";
                        }
                    }

                }


                //Connection could be timedout in two cases.
                //1.Device ID is wrong and no respond from Dev that mathces the ID number
                //2.Devices lost connection.
            });
        }


        /// <summary>
        /// Always probes address 1, whatever Picker_ID holds. Returns the register at 101, or 65535
        /// on any exception.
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


        async Task<grid_get_res> PostRequest_Grid_Get(List<int> grid_index, List<int> id)
        {

            try
            {
                //Get IP Address And Port

                string url_temp = "http://" + (string)Global.IP_Address + ":" + (string)Global.Port_Num + "/netmon/em3xx_grid_get";

                //Start Http Post Request
                var httpClient = new System.Net.Http.HttpClient();

                // Each list is sent as JSON array text, e.g. a list {1, 2} becomes the field value
                // "[1,2]" before form encoding.
                var content = new System.Net.Http.FormUrlEncodedContent(new[]
                {
                    new System.Collections.Generic.KeyValuePair<string,string>("grid_index",JsonConvert.SerializeObject(grid_index)),
                    new System.Collections.Generic.KeyValuePair<string,string>("id",JsonConvert.SerializeObject(id))
                });

                var response = await httpClient.PostAsync(url_temp, content);

                string CH_response = await response.Content.ReadAsStringAsync();

                // Any failure, from the request or from parsing, falls to the catch and returns
                // the shared grid_get_res_no_data instance, so every failed call returns the same
                // object.
                grid_get_res result = JsonConvert.DeserializeObject<grid_get_res>(CH_response);

                
                return result;

            }
            catch
            {
                //No Result Exists
                //Give Default Grid Result
                return grid_get_res_no_data;
            }


        }



        //3
        async Task<WiFi_Info> PostRequest_all_info_wifi(String URL, string mode)
        {

            // Sends only the form field "mode"; any failure returns the shared WiFi_Info_no_result
            // instance.
            try
            {
                //Start Http Post Request
                var httpClient = new System.Net.Http.HttpClient();

                var content = new System.Net.Http.FormUrlEncodedContent(new[]
                {
                    new System.Collections.Generic.KeyValuePair<string,string>("mode",mode)
                });

                var response = await httpClient.PostAsync(URL, content);

                string CH_response = await response.Content.ReadAsStringAsync();

                WiFi_Info result = JsonConvert.DeserializeObject<WiFi_Info>(CH_response);


                return result;
            }
            catch
            {
                //No Result Exists
                //Give Default Result
                return WiFi_Info_no_result;
            }

        }

        //6
        async Task<RS485_Info> PostRequest_all_info_rs485(String URL, string mode)
        {

            // Sends only the form field "mode"; any failure returns the shared
            // RS485_Info_no_result instance.
            try
            {
                //Start Http Post Request
                var httpClient = new System.Net.Http.HttpClient();

                var content = new System.Net.Http.FormUrlEncodedContent(new[]
                {
                    new System.Collections.Generic.KeyValuePair<string,string>("mode",mode)
                });

                var response = await httpClient.PostAsync(URL, content);

                string CH_response = await response.Content.ReadAsStringAsync();

                RS485_Info result = JsonConvert.DeserializeObject<RS485_Info>(CH_response);


                return result;
            }
            catch
            {
                //No Result Exists
                //Give Default Result
                return RS485_Info_no_result;
            }

        }



        private void Picker_ID_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void Picker_Power_On_Off_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void Btn_Power_On_Off_Set_Clicked(object sender, EventArgs e)
        {
            // A null selection converts to address 0.
            byte ID = Convert.ToByte(Picker_ID.SelectedItem);

            Modbus ModbusTest = new Modbus();


            //Bit 15 represents enable bit. Bit 0 represents Power ON/OFF
            if (Switch_Power_On_Off.IsToggled == true)
            {
                // Function 6 writes the single register 10244. Both values keep 0x0002 set and
                // differ only in bit 15, the bit Update_Power_On_Off reads back as the switch
                // state.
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
            // Returning true consumes the hardware back press, so the back button does not leave
            // this page.
            return true;
        }

        /// <summary>
        /// Only the space character counts; tabs and other whitespace return false, an empty string
        /// returns false, and null throws.
        /// </summary>
        private bool Check_White_Space_Exist(string str)
        {
            bool flag = false;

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
