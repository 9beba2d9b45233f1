using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Platform.Mvvm;
using static Modbusbutton3.ProgFunctions;
using static Modbusbutton3.Settings;
using static Modbusbutton3.Settings.Settings_Strings;
namespace Modbusbutton3
{
	public partial class DC1_Connection_InverterPage : ContentPage
	{
		public DC1_Connection_InverterPage ()
		{
			InitializeComponent();
		}

        private async void Open_PopularError(object sender, EventArgs e)
        {
            Image_Tap.Lcd_Pop_Type = 1;
            await Navigation.PushPopupAsync(new PopularError()); //PushPopupAsync
        }


        private async void Open_Tutorial_Stick1(object sender, EventArgs e)
        {
            Lcd_Pop.Pop_Display_Index = 3;
            await Navigation.PushPopupAsync(new Lcd_Pop()); //PushPopupAsync
        }

        private async void Open_Tutorial_Stick2(object sender, EventArgs e)
        {
            Lcd_Pop.Pop_Display_Index = 4;
            await Navigation.PushPopupAsync(new Lcd_Pop()); //PushPopupAsync
        }

        private async void Open_Tutorial_Stick3(object sender, EventArgs e)
        {
            Lcd_Pop.Pop_Display_Index = 17;
            await Navigation.PushPopupAsync(new Lcd_Pop()); //PushPopupAsync
        }

        private async void Open_Tutorial_Stick4(object sender, EventArgs e)
        {
            Lcd_Pop.Pop_Display_Index = 18;
            await Navigation.PushPopupAsync(new Lcd_Pop()); //PushPopupAsync
        }

        private async void Open_Tutorial_Stick5(object sender, EventArgs e)
        {
            Lcd_Pop.Pop_Display_Index = 5;
            await Navigation.PushPopupAsync(new Lcd_Pop()); //PushPopupAsync
        }

        private async void Open_Tutorial_Stick6(object sender, EventArgs e)
        {
            Lcd_Pop.Pop_Display_Index = 70;
            await Navigation.PushPopupAsync(new Lcd_Pop()); //PushPopupAsync
        }

        private async void Open_Tutorial_Stick7(object sender, EventArgs e)
        {
            Lcd_Pop.Pop_Display_Index = 71;
            await Navigation.PushPopupAsync(new Lcd_Pop()); //PushPopupAsync
        }

        //用來做旗標
        private int trigger_485 = 0;
        private int trigger_wifi = 0;
        #region mylin
        private async void Connection_button485_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (trigger_485 == 0)
                {
                    trigger_485 = 1;
                    bool is_485_locked = false;
                    
                    int working_index = Get_Connection_Type();
                    if ((working_index == (int)connection_type.com || working_index == (int)connection_type.com_plus_api) && Is_Connected_To_Any_Inverter())
                    {
                        if(!CheckBox_rs485.IsChecked)
                        {
                            Show_485_Bar();                                
                            Disable_All_485_UI();
                            CheckBox_rs485.IsChecked = true;
                        }
                        else
                        {
                            Show_485_Bar();
                            Disable_All_485_UI();
                            is_485_locked = true;
                        }
                    }
                    else if (CheckBox_rs485.IsChecked)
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

                    if (loading.IsRunning && !Is_Onappearing) // !Is_Onappearing -> when transition, it cannot click
                    {
                        await DisplayAlert(Lang_Display[0], "", "ok");
                        trigger_485 = 0;
                        return;
                    }

                    loading.IsRunning = true;

                    int inverter_count = 0;
                    if (CheckBox_rs485.IsChecked)
                    {
                        rs485_data = await PostRequest_all_info_rs485(Global.DC1_IP ,"all_info_rs485"); 

                        for (int i = 1;i <= 32;i++)
                        {
                            if (rs485_data.check_con[i - 1] == 0) break;
                            inverter_count++;
                        }

                        for (int i = 1;i <= inverter_count;i++)
                        {
                            //CheckBox_
                            StackStart.FindByName<CheckBox>(CheckBox_Name + i.ToString()).IsVisible = true;
                            CheckBox value1 = StackStart.FindByName<CheckBox>(CheckBox_Name + i.ToString());
                            if (rs485_data.check_con[i - 1] != 0)//check_con為1則勾選。
                            {
                                value1.IsChecked = true;
                            }
                            else
                            {
                                value1.IsChecked = false;
                            }

                            //SN_
                            Label value2 = StackStart.FindByName<Label>(SN_Name + i.ToString());
                            value2.Text = rs485_data.sn[i - 1];
                            if (rs485_data.con_status[i - 1] != 0)//con_status為1則標籤藍色，其他NULL。
                            {
                                value2.TextColor = Color.Blue;
                            }

                            else
                            {
                                value2.TextColor = Color.Gray;
                            }

                            //ID_
                            Picker value3 = StackStart.FindByName<Picker>(ID_Name + i.ToString());
                            value3.SelectedIndex = Convert.ToByte(rs485_data.id[i - 1]) - 1;
                        }
                        old_id_list = rs485_data.id;

                        //顯示INV
                        for (int i = 1;i <= inverter_count;i++)
                        {
                            StackStart.FindByName<StackLayout>(Stack_Name + i.ToString()).IsVisible = true;
                            StackStart.FindByName<Label>(Label_Name + i.ToString()).IsVisible = true;
                            CheckBox value1 = StackStart.FindByName<CheckBox>(CheckBox_Name + i.ToString());

                            //若是wifi跟485並用，鎖定485.
                            if (is_485_locked)
                            {
                                value1.IsEnabled = false;
                            }
                            else
                            {
                                value1.IsEnabled = true;
                            }

                            StackStart.FindByName<Label>(SN_Name + i.ToString()).IsVisible = true;
                            StackStart.FindByName<Picker>(ID_Name + i.ToString()).IsVisible = true;
                            StackStart.FindByName<Picker>(SECTION_Name + i.ToString()).IsVisible = true;
                        }
                    }
                    else //若沒打勾。
                    {
                        for (int i = 1;i <= 32;i++)
                        {
                            CheckBox value2 = StackStart.FindByName<CheckBox>(CheckBox_Name + i.ToString());
                            value2.IsChecked = false;
                            value2.IsEnabled = false;
                        }
                    }
                    loading.IsRunning = false;
                    trigger_485 = 0;
                }
            }

            catch (Exception)
            {                
                trigger_485 = 0;
                loading.IsRunning = false;                
            }
        }

        private async void Inverter_counter_button485_Clicked(object sender, EventArgs e)
        {
            if (trigger_485 == 0)
            {
                trigger_485 = 1;
                //設定WiFi，獲取狀態
                uint Response_Status = 99;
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
                            if (!Y_N)
                            {
                                inverter_counter_value485.SelectedIndex = numberTryParse_1 - 1;
                                trigger_485 = 0;
                                break;
                            }
                            else
                            {
                                response ret = await PostRequest_InformationChange("485", 2, "999999", "", Build_ControlID_657(inverter_counter_value485.SelectedIndex + 1));

                                int data_length = 1;
                                byte[] array657 = Build_ControlID_657(inverter_counter_value485.SelectedIndex + 1);
                                byte[] array657_use = array657.Skip(0).Take(data_length).ToArray();

                                Response_485_Search_count_657 = await PostRequest_485_search_count("write", Convert.ToInt32(BitConverter.ToString(array657_use).Replace("-", ""), 16));
                                int Tabnumber = Menu_Page.Get_TabIndex(this);                               
                                await Menu_Page.Display_Page_Info(null, Tabnumber);
                                trigger_485 = 0;
                                break;
                            }

                        }
                    case Response_Status_FunctionNotExist:   //0x02
                                                             //Lang_Display[26] = "此設備不支援此功能"
                        await DisplayAlert(Lang_Display[0], Lang_Display[26], "OK");
                        response ret2 = await PostRequest_InformationChange("485", 2, "999999", "", Build_ControlID_657(inverter_counter_value485.SelectedIndex + 1));
                        int Tabnumber2 = Menu_Page.Get_TabIndex(this);
                        await Menu_Page.Display_Page_Info(null, Tabnumber2);
                        trigger_485 = 0;
                        break;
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
            }           

        }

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

        async Task<byte[]> PostRequest_485_search_count_plus(string rw_mode, int data1, int data2 = -1, int data3 = -1)
        {
            uint Response_Status = Response_Status_FunctionNotExist;

            string rw_mode_string = "03";
            if (rw_mode != "read")
            {
                rw_mode_string = "06";
            }

            byte[] array657 = Build_ControlID_657(inverter_counter_value485.SelectedIndex + 1);
            byte[] array657_use = array657.Skip(0).Take(2).ToArray();

            string Original_id = ((inverter_counter_value485.SelectedIndex + 1).ToString("X")).PadLeft(4, '0');//把16進制轉成0000的形式
            string start_id = new string(Original_id.Take(2).ToArray());

            //為兼容之前的array，前面全補0x00
            byte[] array_data1 = { 0x00, 0x00 };
            byte[] array_data2 = { 0x00, 0x00 };
            byte[] array_data3 = { 0x00, 0x00 };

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
            value2 = ((data << 8) & 0xFFFF).ToString("X").PadLeft(4, '0'); //把16進位轉字串，再補回滿4位

            byte[] data_array = StringToByteArray(value2); //把值轉成byte陣列

            response result = await PostRequestAsync(852, Build_RTU_Message(20, 1, 38, "06A0" + rw_mode_string, array657_use.Concat(data_array).ToArray()));

            Response_Status = result.Response_Status; 

            switch (Response_Status)
            {
                case Response_Status_OK:   //0x00
                    byte[] array = result.datas;
                    DataLength = (byte)result.ResponseDataLengthCount;  //拿回來加10    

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

        async void Reset_All_communication()
        {
            loading.IsRunning = true;
            loading.IsVisible = true;

            await PostRequestAsync(852, Build_RTU_Message(20, 1, 38, "06AE01", new byte[2] { 0x00, 0x02 }));
            await DisplayAlert(Lang_Display[0], Lang_Display[46], "ok"); //Lang_Display[46] = "WiFi逆變器已全部關閉，請確定PC/App關閉後";

            loading.IsRunning = false;
            loading.IsVisible = false;
        }

        #endregion
        #region wifi

        async void Inverter_counter_button_Clicked(object sender, EventArgs e)
        {
            if (trigger_wifi == 0)
            {
                trigger_wifi = 1;

                if (CheckBox_WiFi.IsChecked)
                {
                    CheckBox_rs485.IsChecked = false;
                    await Check_WiFi_Page(false, true, -1, false);
                    FirstTimeOpenPage = 0;
                    Navigation.RemovePage(this);
                    if(Global.Inverter_counter_edited == 0)
                    {
                        Global.Inverter_counter_edited = 1;
                        Global.Inverter_counter = WiFi_Control_Center.WiFi_Inverter_SN_List.Count;
                        Log_Write(Global.Inverter_counter.ToString(), "Inverter_counter");
                    }
                    Page nextPage = new DC2_Connection_InverterPage();
                    await Navigation.PushAsync(nextPage);
                    DC2_Connection_InverterPage.Is_Init = true;
                }            
                
                //381 connect to com4 然後send AGC off 
                Task s381 = Ser381(Global.Inverter_counter);
                await s381;
                Task s423 = Ser423();
                await s423;
                //381 斷開連線
                Task s382 = Ser382();
                await s382;
                Disconnect_Modbus();                
                trigger_wifi = 0;
            }
        }

        async Task<response> Search_DC1_Top_IP()
        {
            response null_response = new response();
            if (CheckBox_rs485.IsChecked)
            {
                response result = await PostRequest_DC1_Top_IP("search_dc1_ip");
                return result;
            }

            return null_response;
        }

        private async void Connection_buttonWifi_Clicked_ready_to_cover(object sender, EventArgs e)
        {
            try
            {
                    if (trigger_wifi == 0)
                {
                    trigger_wifi = 1;
                    bool WiFi_is_connecting = false;

                    int working_index = Get_Connection_Type();
                    if ((working_index == (int)connection_type.wifi_direct || working_index == (int)connection_type.com_plus_api) && Is_Connected_To_Any_Inverter())
                    {
                        WiFi_is_connecting = true;
                        if (!CheckBox_WiFi.IsChecked)
                        {
                            CheckBox_WiFi.IsChecked = true;
                            Show_WiFi_Bar();
                            Disable_All_WiFi_UI();
                        }
                        else
                        {
                            Show_WiFi_Bar();
                            Disable_All_WiFi_UI();
                        }
                    }
                    else if (CheckBox_WiFi.IsChecked)
                    {
                        Show_WiFi_Bar();
                        CheckBox_RetroFit.IsChecked = false;

                        if (!Is_Connected_To_Any_Inverter())
                        {
                            CheckBox_rs485.IsChecked = false;
                            Close_All_485_UI();
                        }
                    }
                    else
                    {
                        Close_All_WiFi_UI();
                    }

                    //新增自動自動判斷逆變器數量後自動配置寫入。

                    if (Global.Enter_From_Registeration && WiFi_Control_Center.WiFi_Inverter_SN_List.Count != 0)
                    {
                        if (CheckBox_WiFi.IsChecked)
                        {
                            Settings.Log_Item_SN_List += "Info Auto_Fill_In_WiFi_Inverter\n";
                            Auto_Fill_In_WiFi_Inverter();                         
                        } 
                    }
                    else
                    {
                        if (loading.IsRunning && !Is_Onappearing) // !Is_Onappearing -> when transition, it cannot click
                        {
                            await DisplayAlert(Lang_Display[0], "", "ok");
                            trigger_wifi = 0;
                            return;
                        }

                        loading.IsRunning = true;

                        int inverter_count = 0;
                        if (CheckBox_WiFi.IsChecked)
                        {
                            wifi_data = await PostRequest_all_info_wifi(Global.DC1_IP, "all_info_wifi");

                            for (int i = 1;i <= 20;i++)
                            {
                                if (wifi_data.check_con[i - 1] == 0) break;
                                inverter_count++;
                            }

                            for (int i = 1;i <= inverter_count;i++)
                            {
                                //Wifi_Stack_
                                StackStart.FindByName<StackLayout>(Wifi_Stack_Name + i.ToString()).IsVisible = true;

                                //Wifi_Label_
                                StackStart.FindByName<Label>(Wifi_Label_Name + i.ToString()).IsVisible = true;

                                //Wifi_CheckBox_
                                StackStart.FindByName<CheckBox>(Wifi_CheckBox_Name + i.ToString()).IsVisible = true;

                                //Wifi_SN Lable
                                Label labelWifi = StackStart.FindByName<Label>(Wifi_SN_Name + i.ToString()); //value_Wifi_SN
                                labelWifi.IsVisible = true;
                                labelWifi.Text = "";

                                //密碼_
                                StackStart.FindByName<Entry>(Wifi_PW_Name + i.ToString()).IsVisible = true;

                                //ID_
                                StackStart.FindByName<Picker>(Wifi_ID_Name + i.ToString()).IsVisible = true;

                                //SECTION_
                                StackStart.FindByName<Picker>(Wifi_SECTION_Name + i.ToString()).IsVisible = true;
                            }

                            for (int i = 1;i <= inverter_count;i++)
                            {
                                //Wifi_CheckBox_
                                CheckBox value1 = StackStart.FindByName<CheckBox>(Wifi_CheckBox_Name + i.ToString());
                                if (WiFi_is_connecting)
                                {
                                    value1.IsEnabled = false;
                                }
                                else
                                {
                                    value1.IsEnabled = true;
                                }

                                if (wifi_data.check_con[i - 1] != 0)//check_con為1則勾選。
                                {
                                    value1.IsChecked = true;
                                }
                                else
                                {
                                    value1.IsChecked = false;
                                }


                                //Wifi_SN Lable
                                Label value2 = StackStart.FindByName<Label>(Wifi_SN_Name + i.ToString());
                                value2.Text = wifi_data.sn[i - 1];
                                if (wifi_data.con_status[i - 1] != 0)//con_status為1則標籤藍色，其他NULL。
                                {
                                    value2.TextColor = Color.Blue;
                                }
                                else
                                {
                                    value2.TextColor = Color.Gray;
                                }

                                //ID_
                                Picker value3 = StackStart.FindByName<Picker>(Wifi_ID_Name + i.ToString());
                                value3.SelectedIndex = Convert.ToByte(wifi_data.id[i - 1]) - 1;

                                //密碼_
                                StackStart.FindByName<Entry>(Wifi_PW_Name + i.ToString()).Text = wifi_data.pw[i - 1];
                            }

                            loading.IsRunning = false;
                        }
                        else //若沒打勾。
                        {
                            for (int i = 1;i <= 20;i++)
                            {
                                CheckBox value2 = StackStart.FindByName<CheckBox>(Wifi_CheckBox_Name + i.ToString());
                                value2.IsChecked = false;
                                value2.IsEnabled = false;
                            }
                            loading.IsRunning = false;
                        }
                    }                        
                    trigger_wifi = 0;
                }
            }

            catch (Exception)
            {
                trigger_wifi = 0;
                loading.IsRunning = false; 
            }


        }

        async Task<response> Search_By_SN_String()
        {
            byte[] array612 = new byte[100];//lib的dgv_datas改成byte[100]

            response ret = await PostRequestAsync(852, Build_RTU_Message(20, 1, 15, "3FE5008C")); //Device-8262
            byte[] array = ret.datas;
            DataLength = (byte)ret.ResponseDataLengthCount;//拿回來加10

            array612 = array;
            if (array[1] == 0x45)
            {
                await DisplayAlert(Lang_Display[0], "Device Not Ready", "ok");
            }
            else if (array[1] == 0x46)
            {
                await DisplayAlert(Lang_Display[0], "Device Busy", "ok");
            }
            else
            {
                array612 = array.Skip(3).Take(140).ToArray();

                List<byte[]> MyList = array612.Split(40);
                var sublist = MyList.ToList();
                string get_SN = "";
                string get_SSID = "";
                string get_PW = "";
                string get_Mac = "";
                //將byte轉成ascii，因為index1是9，故使用0-3。
                for (int j = 0;j < 40;j++)
                {
                    get_SN = get_SN + Convert.ToChar(Convert.ToInt32(sublist[0][j]));
                    get_SSID = get_SSID + Convert.ToChar(Convert.ToInt32(sublist[1][j]));
                    get_PW = get_PW + Convert.ToChar(Convert.ToInt32(sublist[2][j]));
                    if (j < sublist[3].Length)
                        get_Mac = get_Mac + Convert.ToChar(Convert.ToInt32(sublist[3][j]));
                }

                character_string = true;
                search_info SN_info = new search_info(get_SN, get_SSID, get_PW, get_Mac);

                await DisplayAlert("", "Find", "Close");
            }
            return ret;
        }

        #endregion

        #region "傳遞參數至子頁面"
        protected override void OnAppearing()
        {
            Is_Onappearing = true;

            if (!Is_IOS)
            {
                CheckBox_rs485.FindByName<Label>("SN" + "1").IsVisible = false;
                CheckBox_rs485.FindByName<Label>("SN" + "2").IsVisible = false;
                CheckBox_rs485.FindByName<Label>("SN" + "3").IsVisible = false;
                CheckBox_WiFi.FindByName<Label>("Wifi_SN" + "1").IsVisible = false;
                CheckBox_WiFi.FindByName<Label>("Wifi_SN" + "2").IsVisible = false;
                CheckBox_WiFi.FindByName<Label>("Wifi_SN" + "3").IsVisible = false;
            }
        }

        protected override void OnDisappearing()
        {
            Is_Onappearing = false;
            Get_DC1_485_value();//485 masterDC2
        }


        void Show_485_Bar()
        {
            connection_button485.Text = Lang_Display[271];

#if WINDOWS
                connection_button485.FontSize = 12;
#else
            connection_button485.FontSize = 9;
#endif
            inverter_counter485.IsVisible = false;
            connection_button485.Margin = new Thickness(0, 0, 0, -10);
            CheckBox_rs485.Scale = 1.3;
            CheckBox_rs485.Margin = new Thickness(0, 0, 0, 0);
        }

        void Show_WiFi_Bar()
        {
            connection_buttonWifi.Text = Lang_Display[277];
#if WINDOWS
                connection_buttonWifi.FontSize = 12;
#else
            connection_buttonWifi.FontSize = 9;
#endif
            connection_buttonWifi_Invert.IsVisible = false;
            CheckBox_WiFi.Scale = 1.3;
            CheckBox_WiFi.Margin = new Thickness(0, 0, 0, 0);
            Grid8_5.Height = 35;
            Grid8_5_Invert.Height = 35;
        }

        void Disable_All_485_UI()
        {
            for (int i = 1;i <= 32;i++)
            {
                CheckBox value1 = StackStart.FindByName<CheckBox>(CheckBox_Name + i.ToString());
                value1.IsEnabled = false;
                is_485_locked = true;
            }
        }

        void Disable_All_WiFi_UI()
        {
            for (int i = 1;i <= 20;i++)
            {
                CheckBox value1 = StackStart.FindByName<CheckBox>(Wifi_CheckBox_Name + i.ToString());
                value1.IsEnabled = false;
            }
        }

        void Enable_All_485_UI()
        {
            for (int i = 1;i <= 32;i++)
            {
                CheckBox value1 = StackStart.FindByName<CheckBox>(CheckBox_Name + i.ToString());
                value1.IsEnabled = true;

            }
        }

        void Enable_All_WiFi_UI()
        {
            for (int i = 1;i <= 20;i++)
            {
                CheckBox value1 = StackStart.FindByName<CheckBox>(Wifi_CheckBox_Name + i.ToString());
                value1.IsEnabled = true;
            }
        }

        void Close_All_485_UI()
        {
            loading.IsRunning = false;
            connection_button485.Margin = new Thickness(0);
            CheckBox_rs485.IsChecked = false;
            CheckBox_rs485.Scale = 0.8;
            CheckBox_rs485.Margin = new Thickness(0, 10, 0, 0);

#if WINDOWS
                InvertConnectionLabel.FontSize = 10;                
#else
            InvertConnectionLabel.FontSize = 7;
#endif

            connection_button485.Text = Lang_Display[30];
#if WINDOWS
                connection_button485.FontSize = 16;
#endif
        }

        void Close_All_WiFi_UI()
        {
            loading.IsRunning = false;
            connection_buttonWifi_Invert.IsVisible = true;
            Grid8_5.Height = 0;
            Grid8_5_Invert.Height = 70;
            connection_buttonWifi.Text = Lang_Display[29];
            CheckBox_WiFi.IsChecked = false;

            CheckBox_WiFi.Scale = 0.8;
            CheckBox_WiFi.Margin = new Thickness(0, 10, 0, 0);
            ButtonReqUpdate.IsVisible = false;
        }

        //非TCP
        async void ButtonReqUpdate_Clicked(object sender, EventArgs e)
        {
            byte[] array612 = new byte[60];

            response ret = await PostRequestAsync(852, Build_RTU_Message(20, 1, 15, "2009000A")); 
            byte[] array = ret.datas;
            DataLength = (byte)ret.ResponseDataLengthCount;  //拿回來加10            
            array612 = array;
            if (array[1] == 0xE4)
            {
                await DisplayAlert(Lang_Display[0], "Device Not Ready", "ok");
            }
            else
            {                
                array612 = array.Skip(3).Take(20).ToArray();

                List<byte[]> MyList = array612.Split(10);
                var sublist = MyList.ToList();
                string get_SN = "";
                //將byte轉成ascii，因為index1是9，故使用0-3。
                for (int j = 0;j < 10;j++)
                {
                    get_SN = get_SN + Convert.ToChar(Convert.ToInt32(sublist[0][j]));
                }
                PV_Connection_Page.client.Dispose();
                PV_Connection_Page.client = null;


                bool TCP_Mode = false;

                if (Menu_Page.SN[Global.Block_Index - 1] != "")
                {
                    if (String.Compare(get_SN, Model_select_Page.SN[0]) != -1 || get_SN == "STRING-S31XP")
                    {
                        if (!(Model_select_Page.SN[Global.Block_Index - 1] == "PCS2000-US" && get_SN == "STRING-S31XP"))
                            TCP_Mode = true;
                        else
                            TCP_Mode = false;
                    }
                }
               

                if (wifi_link_ftp_async(
                    "ftp://203.0.113.10",
                    "FTP_USER_PLACEHOLDER",
                    "FTP_PASSWORD_PLACEHOLDER",                     
                    3,
                    get_SN,
                    (TCP_Mode) ? "TCP" : "RTU"
                    )
                    )
                {
                    PV_Connection_Page.Connection_Build = true;
                    await Navigation.PopAsync();
                }
                else
                {
                    await DisplayAlert(Lang_Display[0], Lang_Display[211], "ok");
                    ButtonReqUpdate.IsVisible = true;
                }
                
                
            }
        }
    
        async void refresh()
        {
            await PostRequestAsync(852, Build_RTU_Message(20, 1, 15, "200A0006"));
            PV_Connection_Page.client.Dispose();
            PV_Connection_Page.client = null;
            PV_Connection_Page.Connection_Build = true;
            await Navigation.PopAsync();
        }
        


        /// <summary>
        /// 讀取485區數值，以獲得全機總發電量、狀態、干訊值。
        /// </summary>
        async void Get_DC1_485_value()//master DC2
        {
            try
            {
                int State = Searching485State.First_Read;
                await Task.Delay(1500);
                response ret = await PostRequestAsync(852, Build_RTU_Message(20, 1, 13, "800A00115A4F"));
                if (ret.datas[1] == 0x04)
                {
                    ReadThread_RunningState = false;
                }
            }
            catch (Exception) { }
        }
        #endregion
    }
}
