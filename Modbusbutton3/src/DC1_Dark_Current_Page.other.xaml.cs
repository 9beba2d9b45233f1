/*
 * Reads and writes one device's power-on delay, power on/off flag and string selection over
 * Modbus, and fetches grid values from the logger as form posts at Global.IP_Address and Port_Num.
 * On appearing, the page clears its display and awaits the connectivity and location checks. Then,
 * unless an emergency popup is flagged, it either does a full online load or only the Modbus
 * reads. Device reads run on worker threads and hand their values back to the UI with
 * Device.BeginInvokeOnMainThread. The handlers share the chosen register ID through CrossSettings
 * under Current_Page.Setting_Register_ID: Picker_ID stores it, and the write handlers read it back
 * and use its low byte as the Pass_Current address.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;
using Plugin.Settings;

namespace Modbusbutton3
{
    // Members of another page named DC1_Dark_Current_Page (a logger reached at Global.IP_Address /
    // Port_Num over form posts, Global.link_Status/link_Format, Pass_Current, Current_Page; all
    // defined nowhere), and the second constructor, moved unchanged out of DC1_Dark_Current_Page.xaml.cs
    // and .View. Kept out of the build.
    public partial class DC1_Dark_Current_Page : ContentPage
    {
        protected override async void OnAppearing()
        {

            //Start of APP
            //1:Identify Connection Format
            //2:Check whether the data collector is online


            Clear_Display_Info();

            // Both checks are awaited one after the other, before Global.Emergency_Popup and
            // Global.link_Status are read below.
            await Check_CrossConnectivity_Connection();
            await location();


            // When Emergency_Popup is 1, nothing is loaded and the page stays with the cleared
            // display.
            if (Global.Emergency_Popup != 1)
            {
                // Only the exact string "online" takes the full path; any other status gets the
                // Modbus reads alone.
                if (Global.link_Status == "online")
                {
                    //Important Parameters
                    //T20,T21,T22 variables rely on cb_BasicModbus_Inverter_ID
                    Get_res_data = await PostRequest_Grid_Get(grid_index, id);

                    //1.Read Inverter/Datalogger setting
                    Read_Dark_Current_Setting_Info();

                    // Read_Dark_Current_Setting_Info is async void and is not awaited, so this
                    // line runs while its device reads may still be in progress.
                    Modbus.is_connecting_to_logger = false;
                    // Calling InitializeComponent again rebuilds the page's controls from XAML
                    // after the constructor has already built them once.
                    InitializeComponent();
                    PullData();


                    //Load ID Value Under Picker_Time_of_Power_On
                    Build_Time_Of_Power_On_Picker();
                }
                else
                {
                    // With the link not online, the grid fetch, PullData and the picker rebuild
                    // are skipped, but the device is still queried over Modbus.
                    Read_Dark_Current_Setting_Info();
                }





            }




        }


        /// <summary>
        /// Both updates are async void, so the worker lambda returns as soon as each has started,
        /// not when their Modbus reads end. The await here only orders their start.
        /// </summary>
        async void Read_Dark_Current_Setting_Info()
        {
            await Task.Run(() =>
            {
                Update_Power_On_Off();
                Update_Current_String_Info();
            });
        }

        /// <summary>
        /// All three calls are async void, so they start in sequence without waiting for each
        /// other. The write does not wait for the connection check to finish.
        /// </summary>
        void Button_Set_Clicked(System.Object sender, System.EventArgs e)
        {
            Check_Connection();
            Write_Setting();
            Refresh_Grid_Setting();
        }




        async void Write_Setting()
        {
            await Task.Run(() =>
            {
                // Convert.ToByte parses the picker text, so "2" gives ID 2. A null selection gives
                // 0.
                byte ID = Convert.ToByte(Picker_ID.SelectedItem);
                // The picker index is written as the mode code, so the order of items in
                // Picker_String_Select decides which value goes to the device. With no selection
                // (index -1) nothing is written.
                if (Picker_String_Select.SelectedIndex < 0)
                    return;
                // Example: index 5 writes mode 5, the value that Update_Current_String_Info treats
                // as showing the string current fields.
                uint Mode = Convert.ToUInt32(Picker_String_Select.SelectedIndex);
                // The selected item text is parsed as a number of minutes, so "10" gives 10. A
                // null selection gives 0.
                uint Time = Convert.ToUInt32(Picker_Time_Of_Power_On.SelectedItem);

                Modbus ModbusTest = new Modbus();
                // Function code 16 is the Modbus write-multiple-registers request. It starts at
                // address 11014 and carries mode first, then time.
                ModbusTest.RecieveAndCheckd(ID, 16, 11014, (ushort)Mode, (ushort)Time);
            });
        }




        async void Refresh_Grid_Setting()
        {
            // The modpara request built on the next line pairs each grid index with the selected
            // ID. Both arrays are filled from Picker_ID.SelectedItem at the moment of the click.
            Modbus ModbusTest = new Modbus();
            grid_get_req2 modpara = new grid_get_req2 { grid_index = new int[] { 8, 9, 10, 13, 14, 17, 23, 26, 27, 18, 24, 22, 15, 28, 19, 25, 16, 29, 30, 31, 32, 33, 36, 37, 38, 84, 85, 41, 34, 39, 35, 40, 49, 50, 58, 60, 61, 65, 68, 42, 48, 44, 51, 56, 46, 52, 45, 96, 97, 98, 99, 100, 105, 106, 107, 108, 109, 59, 66, 53, 57, 43, 47 }, id = new int[] { Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem), Convert.ToInt32(Picker_ID.SelectedItem) } };


            await Task.Run(() =>
            {
                // Function code 3 reads holding registers. This reads one register at 2002 from
                // the selected device on a worker thread.
                ModbusTest.RecieveAndCheckd(Convert.ToByte(Picker_ID.SelectedItem), 3, 2002, 1);
            });
        }




        async void Update_Current_String_Info()
        {
            // The ID is captured before Task.Run, so the worker reads this value instead of the
            // picker.
            object Selected_ID = Picker_ID.SelectedItem;

            await Task.Run(() =>
            {
                Modbus ModbusTest = new Modbus();

                // Reads one holding register at 11015.
                ushort[] result = ModbusTest.RecieveAndCheckd(Convert.ToByte(Selected_ID), 3, 11015, 1);//Current Selected String ID

                // Control properties are set only on the main thread, so the UI changes are posted
                // there.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The register value is read from index 10 of the returned array.
                    // Update_Power_On_Off likewise takes its second register from index 11.
                    Picker_String_Select.SelectedIndex = result[10];
                    // Value 5 shows the entry, label and unit for the string current. Any other
                    // value hides all three.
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

                // Reads two holding registers from 10243. The first is the power-on time and the
                // second carries the on/off flag.
                ushort[] result = ModbusTest.RecieveAndCheckd(Convert.ToByte(Selected_ID), 3, 10243, 2);

                Device.BeginInvokeOnMainThread(() =>
                {
                    // The number becomes decimal text, so 10 gives "10". That text has to match a
                    // picker item to select it.
                    Picker_Time_Of_Power_On.SelectedItem = Convert.ToString(result[10]);

                    // The register is turned into a 16-digit binary string. Example: 0x8001 gives
                    // "1000000000000001".
                    string temp = Convert.ToString(result[11], 2).PadLeft(16, '0');//Convert HEX number to 16 bits number

                    // temp[0] is bit 15. The character '1' is code 49, and 49 minus 48 is 1. So
                    // 0x8001 switches on, while 0x0001 and 0x7FFF switch off.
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
        /// Task.Run here only posts a block to the main thread. The Modbus probes inside it
        /// therefore run on the UI thread.
        /// </summary>
        async Task Build_ID_Picker()
        {
            await Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Picker_ID.Items.Clear();
                    // A link_Format other than "wifi" or "rs485" leaves the picker cleared and
                    // empty.
                    switch (Global.link_Format)
                    {
                        case "wifi":
                            Picker_ID.Items.Add("1");
                            Picker_ID.SelectedItem = "1";
                            Picker_ID.IsEnabled = false;
                            // Over WiFi the ID is fixed at 1 and locked. The return leaves the
                            // lambda before the selection at the end.
                            return;

                        case "rs485":
                            try
                            {
                                Modbus Object = new Modbus();
                                // ID 1 is probed with a function 16 write of these values from
                                // address 100. IDs 2 to 4 are probed with a one-register read at
                                // 100.
                                Object.RecieveAndCheckd(1, 16, 100, 160, 120, 122, 10, 2, 28, 0);

                                // An ID is added only if its probe returns without throwing. A
                                // device that times out or errors is skipped silently.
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




                            // Selects the first ID that answered, in the order 1, 2, 3, 4.
                            Picker_ID.SelectedIndex = 0;
                            break;
                    }
                });
            });
        }


        /// <summary>
        /// Check_DC1_Connection returning 65535 is treated as a failed connection. The result only
        /// steers the retry below.
        /// </summary>
        async void Check_Connection()
        {
            await Task.Run(() =>
            {
                //Connect To Modbus First.If Got Timed Out,Exit
                int temp = 65535;

                if (Global.link_Format == "rs485")
                {
                    // For RS485 there is a single attempt and no fallback.
                    temp = Check_DC1_Connection();
                }
                else if (Global.link_Format == "wifi")
                {
                    temp = Check_DC1_Connection();

                    // A failed WiFi attempt switches Global.link_Format to "rs485" and retries. If
                    // RS485 answers, the format stays "rs485". If both fail, it is set back to
                    // "wifi".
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
        /// Sends both lists as form fields, each serialized as a JSON array. For example,
        /// grid_index [8, 9] is sent as "[8,9]". The response body is deserialized into
        /// grid_get_res.
        /// </summary>
        async Task<grid_get_res> PostRequest_Grid_Get(List<int> grid_index, List<int> id)
        {

            try
            {
                //Get IP Address And Port

                string url_temp = "http://" + (string)Global.IP_Address + ":" + (string)Global.Port_Num + "/netmon/em3xx_grid_get";

                //Start Http Post Request
                var httpClient = new System.Net.Http.HttpClient();

                var content = new System.Net.Http.FormUrlEncodedContent(new[]
                {
                    new System.Collections.Generic.KeyValuePair<string,string>("grid_index",JsonConvert.SerializeObject(grid_index)),
                    new System.Collections.Generic.KeyValuePair<string,string>("id",JsonConvert.SerializeObject(id))
                });

                // PostAsync does not throw on an HTTP error status. A 4xx or 5xx body is still
                // passed on to deserialization.
                var response = await httpClient.PostAsync(url_temp, content);

                string CH_response = await response.Content.ReadAsStringAsync();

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

            // Posts a single "mode" form field to the URL the caller passes in, and deserializes
            // the reply as WiFi_Info. Any exception returns WiFi_Info_no_result.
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

            // Same request shape as the WiFi variant, but the reply is read as RS485_Info. Any
            // exception returns RS485_Info_no_result.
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



        /// <summary>
        /// Builds the controls once. OnAppearing builds them again on the online path.
        /// </summary>
        public DC1_Dark_Current_Page()
        {
            InitializeComponent();
        }


        private void Picker_ID_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool modbuson;
            modbuson = CrossSettings.Current.GetValueOrDefault("Modbus", false);
            int ID_Number;
            // The selected text is parsed to the register ID, so "3" stores 3. Text that does not
            // parse stores 0.
            Int32.TryParse(Picker_ID.SelectedItem.ToString(), out ID_Number);
            // The write handlers below read this value back, with 1 as their default when nothing
            // has been stored.
            CrossSettings.Current.AddOrUpdateValue(Current_Page.Setting_Register_ID, ID_Number);
            Dot_Refresh();
        }

        private void Picker_Time_Of_Power_On_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool modbuson;
            modbuson = CrossSettings.Current.GetValueOrDefault("Modbus", false);

            int Reg_ID = 0;
            // Falls back to 1 when no ID has been stored yet.
            Reg_ID = CrossSettings.Current.GetValueOrDefault(Current_Page.Setting_Register_ID, 1);

            int Value;
            byte[] addr;
            // BitConverter uses the platform byte order. On little-endian platforms addr[0] is the
            // low byte, so ID 3 gives 3 and ID 258 gives 2.
            addr = BitConverter.GetBytes(Reg_ID);
            // With the "Modbus" setting off, no device access happens in this handler and Value is
            // 1.
            if (modbuson == true) { Value = (Pass_Current.Read(addr[0])); } else { Value = 1; }   //ID must be correct

            // The position of the chosen item sets the minutes written to register 198. Items 0 to
            // 3 write 0 to 3, item 4 writes 5, and items 5 to 9 write 10 to 30 in steps of 5. For
            // example, item 6 writes 15.
            if (Picker_Time_Of_Power_On.SelectedItem == Picker_Time_Of_Power_On.Items[0])
            {
                if (modbuson == true) { Pass_Current.Write(addr[0], 198, 0); } //MOV 198, 0 is set to 0 min
            }
            else if (Picker_Time_Of_Power_On.SelectedItem == Picker_Time_Of_Power_On.Items[1])
            {
                if (modbuson == true) { Pass_Current.Write(addr[0], 198, 1); } //MOV 198, 1 is set to 1 mins

            }
            else if (Picker_Time_Of_Power_On.SelectedItem == Picker_Time_Of_Power_On.Items[2])
            {
                if (modbuson == true) { Pass_Current.Write(addr[0], 198, 2); } //MOV 198, 2 is set to 2 mins
            }
            else if (Picker_Time_Of_Power_On.SelectedItem == Picker_Time_Of_Power_On.Items[3])
            {
                if (modbuson == true) { Pass_Current.Write(addr[0], 198, 3); } //MOV 198, 3 is set to 3 mins
            }
            else if (Picker_Time_Of_Power_On.SelectedItem == Picker_Time_Of_Power_On.Items[4])
            {
                if (modbuson == true) { Pass_Current.Write(addr[0], 198, 5); } //MOV 198, 5 is set to 5 mins
            }
            else if (Picker_Time_Of_Power_On.SelectedItem == Picker_Time_Of_Power_On.Items[5])
            {
                if (modbuson == true) { Pass_Current.Write(addr[0], 198, 10); } //MOV 198, 10 is set to 10 mins
            }
            else if (Picker_Time_Of_Power_On.SelectedItem == Picker_Time_Of_Power_On.Items[6])
            {
                if (modbuson == true) { Pass_Current.Write(addr[0], 198, 15); } //MOV 198, 15 is set to 15 mins
            }
            else if (Picker_Time_Of_Power_On.SelectedItem == Picker_Time_Of_Power_On.Items[7])
            {
                if (modbuson == true) { Pass_Current.Write(addr[0], 198, 20); } //MOV 198, 20 is set to 20 mins
            }
            else if (Picker_Time_Of_Power_On.SelectedItem == Picker_Time_Of_Power_On.Items[8])
            {
                if (modbuson == true) { Pass_Current.Write(addr[0], 198, 25); } //MOV 198, 25 is set to 25 mins
            }
            else if (Picker_Time_Of_Power_On.SelectedItem == Picker_Time_Of_Power_On.Items[9])
            {
                if (modbuson == true) { Pass_Current.Write(addr[0], 198, 30); } //MOV 198, 30 is set to 30 mins
            }

        }
        private void Button_Set_Clicked(object sender, EventArgs e)
        {
            bool modbuson;
            modbuson = CrossSettings.Current.GetValueOrDefault("Modbus", false);

            int Reg_ID = 0;
            Reg_ID = CrossSettings.Current.GetValueOrDefault(Current_Page.Setting_Register_ID, 1);

            int Value;
            byte[] addr;
            addr = BitConverter.GetBytes(Reg_ID);
            if (modbuson == true) { Value = (Pass_Current.Read(addr[0])); } else { Value = 1; }   //ID must be correct

            // The text is parsed with the current culture. Empty text throws FormatException, and
            // null parses to 0.
            byte[] valueconvert = BitConverter.GetBytes(Convert.ToSingle(Entry_String_Current.Text));
            // Only bytes 1 and 0 of the float's byte array are written, byte 1 to register 18 and
            // byte 0 to register 19. This happens only when the "Modbus" setting is on.
            if (modbuson == true) { Pass_Current.Write(addr[0], 18, valueconvert[1]); }
            if (modbuson == true) { Pass_Current.Write(addr[0], 19, valueconvert[0]); }

        }
        private void Btn_Power_On_Off_Set_Clicked(object sender, EventArgs e)
        {
            bool modbuson;
            modbuson = CrossSettings.Current.GetValueOrDefault("Modbus", false);

            int Reg_ID = 0;
            Reg_ID = CrossSettings.Current.GetValueOrDefault(Current_Page.Setting_Register_ID, 1);

            int Value;
            byte[] addr;
            addr = BitConverter.GetBytes(Reg_ID);
            if (modbuson == true) { Value = (Pass_Current.Read(addr[0])); } else { Value = 1; }   //ID must be correct

            // The switch state writes 1 (on) or 0 (off) to register 197. Nothing is written when
            // the "Modbus" setting is off.
            if (Switch_Power_On_Off.IsToggled) { if (modbuson == true) { Pass_Current.Write(addr[0], 197, 1); } } //MOV 197,1
            else { if (modbuson == true) { Pass_Current.Write(addr[0], 197, 0); } } 

        }
    }
}
