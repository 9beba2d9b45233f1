/*
 * Backs a page that shows RS485 inverter rows and sets how many inverters sit on the RS485 bus.
 * Two handlers run the awaited sequence Ser381, Ser423, Ser382 and then Disconnect_Modbus.
 * Connection_button485_Clicked reads the inverter list from Global.DC2_IP and fills up to 32 row
 * controls, which it finds by name under StackStart. Inverter_counter_button485_Clicked asks the
 * device for its status, then reads or writes the inverter count through
 * PostRequest_485_search_count. The two 485 handlers share the trigger_485 flag, the loading
 * indicator and the Is_Onappearing flag, which the page's appearing and disappearing overrides
 * set.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Platform.Mvvm;
using static Modbusbutton3.Settings;
using static Modbusbutton3.Settings.Settings_Strings;

namespace Modbusbutton3
{
	public partial class DC2_Connection_InverterPage : ContentPage
	{
		public DC2_Connection_InverterPage ()
		{
			// Creates the XAML controls (StackStart, the checkboxes and the pickers), which every
			// FindByName lookup below depends on.
			InitializeComponent();
		}
        #region ScanEnviroment

        /// <summary>
        /// 主掃描區。
        /// </summary>
        /// <param name="sender">BtReSerial</param>
        /// <param name="e">默認事件</param>
        async void button_SerialSearch_Clicked(object sender, EventArgs e)
        {
            // Each step is awaited before the next one starts, so Ser381, Ser423 and Ser382 run
            // strictly in order before Modbus is disconnected; Ser381 gets 0 here.
            Task s381 = Ser381(0);
            await s381;
            Task s423 = Ser423();
            await s423;
            Task s382 = Ser382();
            await s382;
            Disconnect_Modbus();
                                               
            
            
            // The alert is queued onto the UI thread and not awaited, so the handler returns
            // before the user closes it; the message is Lang_Display[80] followed by app_exit and
            // "secs.".
            await Task.Delay(30);            
            Device.BeginInvokeOnMainThread(async () => { await DisplayAlert(Lang_Display[0], Lang_Display[80] + app_exit + "secs.", "OK"); });
            
        }

        #endregion
        #region wifi

        /// <summary>
        /// 開啟 wifi search。
        /// </summary>
        /// <param name="sender">ReSearchButton</param>
        /// <param name="e">默認事件</param>
        async void Inverter_counter_button_Clicked(object sender, EventArgs e)
        {
            // The push is not awaited, so the serial sequence below starts while the new page
            // instance is still being navigated to.
            DC2_Connection_InverterPage.Same_as_active_page = false;
            Page nextPage = new DC2_Connection_InverterPage();
            Navigation.PushAsync(nextPage);


            
                //381 connect to com4 然後send AGC off 
                Task s381 = Ser381(Global.Inverter_counter);
                // Unlike the scan button, Ser381 here receives Global.Inverter_counter rather than
                // 0.
                await s381;
                Task s423 = Ser423();
                await s423;
                //381 斷開連線
                Task s382 = Ser382();
                await s382;
                Disconnect_Modbus();
           
        }
        
        #endregion

        #region "傳遞參數至子頁面"

        protected override void OnAppearing()
        {
            // Connection_button485_Clicked combines this flag with loading.IsRunning to decide
            // whether a click shows the busy alert; OnDisappearing clears it again.
            Is_Onappearing = true;
        }

        protected override void OnDisappearing()
        {
            Is_Onappearing = false;
        }
        #endregion
        #region mylin
        //用來做旗標
        private int trigger_485 = 0;
        private int trigger_wifi = 0;
        /// <summary>
        /// trigger_485 is 0 when idle and 1 while a 485 handler runs, and both handlers ignore
        /// clicks while it is 1. In this method the flag goes back to 0 at the early return for an
        /// already-locked connection, at the normal end and in the catch.
        /// </summary>
        private async void Connection_button485_Clicked(object sender, EventArgs e)
        {
            try //讓控件butt，連線。
            {
                if (trigger_485 == 0)
                {
                    trigger_485 = 1;


                    int working_index = Get_Connection_Type();
                    // With a com or com_plus_api connection that already reaches an inverter, the
                    // RS485 box is forced on and every row checkbox is disabled; if it was already
                    // on, the handler stops there and does not fetch again.
                    if (working_index == (int)connection_type.com || working_index == (int)connection_type.com_plus_api)
                    {
                        if (Is_Connected_To_Any_Inverter())
                        {
                            if (!CheckBox_rs485.IsChecked)
                            {
                                Show_485_Bar();
                                Disable_All_485_UI();
                                CheckBox_rs485.IsChecked = true;
                            }
                            else
                            {
                                Show_485_Bar();
                                Disable_All_485_UI();
                                trigger_485 = 0;
                                return;
                            }
                        }
                    }

                    // This runs for every other path. If the box is checked, retrofit is cleared,
                    // and Wi-Fi is closed too when no inverter is connected; an unchecked box
                    // collapses the 485 bar.
                    if (CheckBox_rs485.IsChecked)
                    {
                        Show_485_Bar();
                        CheckBox_RetroFit.IsChecked = false;

                        if (!Is_Connected_To_Any_Inverter())
                        {
                            CheckBox_WiFi.IsChecked = false;
                            Close_All_WiFi_UI();
                        }
                    }
                    else
                    {
                        Close_All_485_UI();
                    }

                    // A running spinner outside the appearing phase means a fetch is still in
                    // progress, so the click is refused with an alert.
                    if (loading.IsRunning && !Is_Onappearing)
                    {
                        await DisplayAlert(Lang_Display[0], "", "ok");
                        return;
                    }
                    loading.IsRunning = true;

                    int inverter_count = 0;
                    if (CheckBox_rs485.IsChecked)
                    {
                        // Rows are counted only from the leading non-zero check_con entries, up to
                        // 32. For example, check_con {1,1,0,1,...} gives two rows, and the fourth
                        // entry is never shown.
                        rs485_data = await PostRequest_all_info_rs485(Global.DC2_IP, "all_info_rs485");
                        for (int i = 1; i <= 32; i++)
                        {
                            if (rs485_data.check_con[i - 1] == 0) break;
                            inverter_count++;
                        }

                        //顯示
                        for (int i = 1; i <= inverter_count; i++)
                        {
                            //CheckBox_
                            StackStart.FindByName<CheckBox>(CheckBox_Name + i.ToString()).IsVisible = true;

                            //允許若是wifi跟485並用，可以鎖定485不給設定，若是switch出這頁，也不會鎖定
                            StackStart.FindByName<CheckBox>(CheckBox_Name + i.ToString()).IsEnabled = false;

                            // Because the count stops at the first zero, check_con is non-zero for
                            // every row reached here, so each shown checkbox ends up checked.
                            if (rs485_data.check_con[i - 1] != 0)//check_con為1則勾選。
                            {
                                StackStart.FindByName<CheckBox>(CheckBox_Name + i.ToString()).IsChecked = true;
                            }
                            else
                            {
                                StackStart.FindByName<CheckBox>(CheckBox_Name + i.ToString()).IsChecked = false;
                            }

                            //SN_
                            StackStart.FindByName<Label>(SN_Name + i.ToString()).Text = rs485_data.sn[i - 1];
                            // con_status picks the serial-number colour: any non-zero value gives
                            // blue, and zero gives gray.
                            if (rs485_data.con_status[i - 1] != 0)//con_status為1則標籤藍色，其他NULL。
                            {
                                StackStart.FindByName<Label>(SN_Name + i.ToString()).TextColor = Color.Blue;
                            }
                            else
                            {
                                StackStart.FindByName<Label>(SN_Name + i.ToString()).TextColor = Color.Gray;
                            }

                            //ID_
                            StackStart.FindByName<Picker>(ID_Name + i.ToString()).SelectedIndex = Convert.ToByte(rs485_data.id[i - 1]) - 1;

                        }
                        // The fetched ids are kept in old_id_list. Each ID picker above was set to
                        // its id minus one, so an id of "5" selects index 4.
                        old_id_list = rs485_data.id;

                        //顯示INV
                        for (int i = 1; i <= inverter_count; i++)
                        {
                            // This second pass shows each row container and re-enables its
                            // checkbox. That overrides both the IsEnabled = false set in the first
                            // loop and the Disable_All_485_UI call, so every shown row ends up
                            // enabled.
                            StackStart.FindByName<StackLayout>(Stack_Name + i.ToString()).IsVisible = true;
                            StackStart.FindByName<Label>(Label_Name + i.ToString()).IsVisible = true;
                            StackStart.FindByName<CheckBox>(CheckBox_Name + i.ToString()).IsVisible = true;
                            StackStart.FindByName<CheckBox>(CheckBox_Name + i.ToString()).IsEnabled = true;
                            StackStart.FindByName<Label>(SN_Name + i.ToString()).IsVisible = true;
                            StackStart.FindByName<Picker>(ID_Name + i.ToString()).IsVisible = true;
                            StackStart.FindByName<Picker>(SECTION_Name + i.ToString()).IsVisible = true;
                        }
                    }
                    else //若沒打勾。
                    {
                        // When RS485 is unchecked, all 32 checkboxes are cleared and disabled, but
                        // the rows themselves are not hidden.
                        for (int i = 1; i <= 32; i++)
                        {
                            StackStart.FindByName<CheckBox>(CheckBox_Name + i.ToString()).IsChecked = false;
                            StackStart.FindByName<CheckBox>(CheckBox_Name + i.ToString()).IsEnabled = false;
                        }
                    }
                    loading.IsRunning = false;
                    trigger_485 = 0;
                }
            }
            catch (Exception)
            {
                // Any exception, whether from the fetch or from a lookup that returns no control,
                // only resets the flag and the spinner; rows already updated keep their new
                // values.
                trigger_485 = 0;

                loading.IsRunning = false;
            }
        }

        /// <summary>
        /// First gets the device's response to a "485" information-change request, then chooses a
        /// branch from its status: 0x00 reads and confirms the count, 0x02 only sends the change,
        /// and any other status sends the change and writes the count.
        /// </summary>
        private async void Inverter_counter_button485_Clicked(object sender, EventArgs e)
        {
            if (trigger_485 == 0)
            {
                trigger_485 = 1;
                //設定WiFi，獲取狀態
                uint Response_Status = 99;
                // Inverter mode skips the request entirely; status 6 matches no case, so it goes
                // to the default branch.
                if (Global.is_this_inv_mode == 1)
                {
                    Response_Status = 6;
                }
                else
                {
                    response result = await PostRequest_InformationChange("485", 1, "999999", "202", null);
                    Response_Status = result.Response_Status;
                }

                switch (Response_Status)
                {
                    case Response_Status_OK:   //0x00
                        // The current count is read first; 99999 is the value
                        // PostRequest_485_search_count returns for a non-OK response.
                        Response_485_Search_count_657 = await PostRequest_485_search_count("read", 657);
                        if (Response_485_Search_count_657 == 99999)
                        {
                            loading.IsRunning = false;
                            //Lang_Display[52] = "0x657讀取失敗"
                            await DisplayAlert(Lang_Display[0], Lang_Display[52], "OK");
                            trigger_485 = 0;
                            break;
                        }
                        else
                        {
                            int numberTryParse_1 = Response_485_Search_count_657;
                            //Lang_Display[53] = "RS485目前有" + value + "台機器\n設定數值與目前不同了是否要更改?"
                            string warning_str = Lang_Display[53].Replace("value", numberTryParse_1.ToString());
                            bool Y_N = await DisplayAlert(Lang_Display[0], warning_str, Lang_Display[27], Lang_Display[28]);
                            // When the user declines, the picker goes back to the device's count,
                            // for example a count of 3 selects index 2.
                            if (!Y_N)
                            {
                                inverter_counter_value485.SelectedIndex = numberTryParse_1 - 1;
                                trigger_485 = 0;
                                break;
                            }
                            else
                            {
                                // On confirmation the picker's count is sent as an information
                                // change. It is then written with the first byte of
                                // Build_ControlID_657 read as hex; for example, a byte of 0x0A
                                // becomes "0A", which is 10.
                                response ret = await PostRequest_InformationChange("485", 2, "999999", "", Build_ControlID_657(inverter_counter_value485.SelectedIndex + 1));

                                int data_length = 1;
                                byte[] array657 = Build_ControlID_657(inverter_counter_value485.SelectedIndex + 1);
                                byte[] array657_use = array657.Skip(0).Take(data_length).ToArray();

                                Response_485_Search_count_657 = await PostRequest_485_search_count("write", Convert.ToInt32(BitConverter.ToString(array657_use).Replace("-", ""), 16));
                                int Tabnumber = Menu_Page.Get_TabIndex(this);

                                // Redisplays the current tab so the page shows the values the
                                // device now holds.
                                await Menu_Page.Display_Page_Info(null, Tabnumber);
                                trigger_485 = 0;
                                break;
                            }

                        }
                    // For an unsupported function the change is still sent and the tab refreshed,
                    // but the count is never written through search_count.
                    case Response_Status_FunctionNotExist:   //0x02
                                                             //Lang_Display[26] = "此設備不支援此功能"
                        await DisplayAlert(Lang_Display[0], Lang_Display[26], "OK");
                        response ret2 = await PostRequest_InformationChange("485", 2, "999999", "", Build_ControlID_657(inverter_counter_value485.SelectedIndex + 1));
                        int Tabnumber2 = Menu_Page.Get_TabIndex(this);

                        await Menu_Page.Display_Page_Info(null, Tabnumber2);
                        trigger_485 = 0;
                        break;
                    // This branch sends the change, writes the count, then clamps the picker to
                    // the returned count. For example, index 5 with a returned count of 3 becomes
                    // index 2.
                    default:
                        //Lang_Display[54] = "設定方式錯誤 錯誤型態:"
                        await DisplayAlert(Lang_Display[0], Lang_Display[54] + Response_Status, "OK");
                        byte[] array657_3 = Build_ControlID_657(inverter_counter_value485.SelectedIndex + 1);
                        response ret3 = await PostRequest_InformationChange("485", 2, "999999", "", Build_ControlID_657(inverter_counter_value485.SelectedIndex + 1));

                        int data_length2 = 1;
                        byte[] array657_9 = Build_ControlID_657(inverter_counter_value485.SelectedIndex + 1);
                        byte[] array657_use2 = array657_9.Skip(0).Take(data_length2).ToArray();

                        Response_485_Search_count_657 = await PostRequest_485_search_count("write", Convert.ToInt32(BitConverter.ToString(array657_use2).Replace("-", ""), 16));
                        int Tabnumber3 = Menu_Page.Get_TabIndex(this);



                        //越界的時候確保不會爆
                        if (inverter_counter_value485.SelectedIndex > Response_485_Search_count_657 - 1)
                            inverter_counter_value485.SelectedIndex = Response_485_Search_count_657 - 1;
                        await Menu_Page.Display_Page_Info(null, Tabnumber3);
                        trigger_485 = 0;
                        break;
                }


                // This reset after the switch covers every branch, including the break paths that
                // already cleared the flag.
                trigger_485 = 0;
            }

        }
        #endregion
        #region send485 logic
        /// <summary>
        /// Sends command 39 and waits two seconds after the reply before mapping the status. 0x07,
        /// 0x00 and 0x02 are kept as 7, 0 and 2, and anything else becomes ErrorCode1, so the
        /// initial 99999 is always overwritten.
        /// </summary>
        async Task<WiFi_Info_Search> Close_througt_WiFi_PW()
        {
            WiFi_Info_Search Get_response = new WiFi_Info_Search();
            Get_response.status = 99999;
            uint Response_Status = 7;
            byte[] array612 = new byte[2];
            array612[0] = 0x01;
            array612[1] = 0x04;

            response result = await PostRequestAsync(852, Build_RTU_Message(20, 1, 39, "003F", null)); //39 close_throught_WiFi
            Response_Status = result.Response_Status;

            //取得回應後將執行續暫停
            await Task.Delay(2000);

            if (Response_Status == Response_Status_ErrorOther)   //0x07
            {
                Get_response.status = 7;
                return Get_response;
            }
            if (Response_Status == Response_Status_OK)   //0x00
            {
                Get_response.status = 0;
                return Get_response;
            }
            if (Response_Status == Response_Status_FunctionNotExist)   //0x02
            {
                Get_response.status = 2;
                return Get_response;
            }
            else
            {
                Get_response.status = ErrorCode1;
                return Get_response;
            }
        }
        #endregion
        #region 485Search
        /// <summary>
        /// Builds a read ("03") or write ("06") command whose prefix is the first two hex digits of
        /// the picker's count. For example, index 4 gives count 5, "0005" and prefix "00". It
        /// returns the raw reply data on 0x00 and null otherwise.
        /// </summary>
        async Task<byte[]> PostRequest_485_search_count_plus_loc(string rw_mode, int data1, int data2 = -1, int data3 = -1)
        {
            uint Response_Status = Response_Status_FunctionNotExist;

            string rw_mode_string = "03";
            if (rw_mode != "read")
            {
                rw_mode_string = "06";
            }

            byte[] array657 = Build_ControlID_657(inverter_counter_value485.SelectedIndex + 1);
            byte[] array657_use = array657.Skip(0).Take(2).ToArray();
            // Logs the two ID bytes that are about to be sent, under tag 210.
            Debug(210, "調整485後:", array657_use);
            string Original_id = ((inverter_counter_value485.SelectedIndex + 1).ToString("X")).PadLeft(4, '0');//把16進制轉成0000的形式
            string start_id = new string(Original_id.Take(2).ToArray());
            //為兼容之前的array，前面全補0x00
            byte[] array_data1 = { 0x00, 0x00 };
            byte[] array_data2 = { 0x00, 0x00 };
            byte[] array_data3 = { 0x00, 0x00 };

            // The payload always has three two-byte words after the two ID bytes, and a word left
            // at -1 stays 0x00 0x00. For example, data1 = 657 becomes the hex string "0291".
            if (data1 != -1)
            {
                string data1_string = data1.ToString("X").PadLeft(4, '0');//把16進制轉成0000的形式
                byte[] array1 = StringToByteArray(data1_string);
                array_data1 = array1;
            }

            if (data2 != -1)
            {
                string data2_string = data2.ToString("X").PadLeft(4, '0');//把16進制轉成0000的形式
                byte[] array2 = StringToByteArray(data2_string);
                array_data2 = array2;
            }

            if (data3 != -1)
            {
                string data3_string = data3.ToString("X").PadLeft(4, '0');//把16進制轉成0000的形式
                byte[] array3 = StringToByteArray(data3_string);
                array_data3 = array3;
            }

            uint NumberTrayParse = 99999;


            response result = await PostRequestAsync(852, Build_RTU_Message(20, 1, 38, start_id + rw_mode_string, array657_use.Concat(array_data1).Concat(array_data2).Concat(array_data3).ToArray())); //Device-7F2
            Response_Status = result.Response_Status;

            switch (Response_Status)
            {
                case Response_Status_OK:   //0x00
                    byte[] array = result.datas;                         
                    return array;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Reads or writes the count with command prefix "06A0" plus "03" or "06". On 0x00 it
        /// updates the shared count and the picker; any other status returns 99999.
        /// </summary>
        async Task<int> PostRequest_485_search_count(string rw_mode, int data)
        {
            uint Response_Status = 99;

            string rw_mode_string = "03";
            if (rw_mode != "read")
            {
                rw_mode_string = "06";
            }

            byte[] array657_9 = Build_ControlID_657(inverter_counter_value485.SelectedIndex + 1);
            byte[] array657_use = array657_9.Skip(0).Take(2).ToArray();

            string value2;
            // Only the low byte of data survives, moved into the high byte. For example, 3 becomes
            // 0x0300 ("0300"), and 657 (0x291) becomes 0x29100 masked to 0x9100.
            value2 = ((data << 8) & 0xFFFF).ToString("X").PadLeft(4, '0'); //把16進位轉字串，再補回滿4位

            byte[] data_array = StringToByteArray(value2); //把值轉成byte陣列

            response result = await PostRequestAsync(852, Build_RTU_Message(20, 1, 38, "06A0" + rw_mode_string, array657_use.Concat(data_array).ToArray()));
            Response_Status = result.Response_Status;

            switch (Response_Status)
            {
                case Response_Status_OK:   //0x00
                    byte[] array = result.datas;
                    DataLength = (byte)result.ResponseDataLengthCount;  //拿回來加10

                    // The reply's first two bytes are the count and the next two are the failed
                    // count, both big-endian. For example, bytes 00 05 00 01 give count 5 and
                    // failed 1, so the picker goes to index 4 and the alert appears.
                    int NumberTrayParse = (array[0] << 8) + array[1]; //value
                    int FailedCount = (array[2] << 8) + array[3];
                    Response_485_Search_count_657 = NumberTrayParse;

                    if (Response_485_Search_count_657 == 99999)
                    {
                        inverter_counter_value485.SelectedIndex = 0;
                    }
                    else
                    {
                        inverter_counter_value485.SelectedIndex = Response_485_Search_count_657 - 1;
                        if (FailedCount > 0)
                        {
                            // The alert puts the count, the failed count and the count minus 32
                            // into the "mylib" placeholders of Lang_Display 11, 69 and 70.
                            await DisplayAlert(Lang_Display[0],
                                Lang_Display[11].Replace("mylib", NumberTrayParse.ToString()) + Lang_Display[69].Replace("mylib", FailedCount.ToString()) + "\n\n" +
                                Lang_Display[70].Replace("mylib", (NumberTrayParse - 32).ToString()) + Lang_Display[71], "ok");
                        }
                    }
                    return Response_485_Search_count_657;
                default:
                    return 99999;
            }
        }
        #endregion
    }
}
