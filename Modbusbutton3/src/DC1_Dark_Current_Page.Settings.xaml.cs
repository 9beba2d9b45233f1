/*
 * A device's dark-current settings are read and written over Modbus, and its string currents,
 * input voltages, energy and runtime are shown. OnAppearing guards against overlapping loads with
 * Is_OnAppearing, builds the pickers, and reads settings only when the ID picker has entries. It
 * then subscribes to "Dark_Current_Refresh" from DC1_MainPage to re-read the string data. Each
 * method makes its own Modbus object and calls RecieveAndCheckd with the Picker_ID address,
 * function 3 (read registers) or 6 (write one register), a register and a count or value. It then
 * decodes recievedata by 1-based index. Most methods swallow exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.Connectivity;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;
using Modbusbutton3;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;

namespace Modbusbutton3
{
    public partial class DC1_Dark_Current_Page : ContentPage
    {
        /**********************************************************************************************
		 * 
		 *                              自用類別底下所有變數
		 * 
		 **********************************************************************************************/
        //驗證
        public class grid_get_request
        {
            /// <summary>
            /// url is a public field rather than a property, but Newtonsoft.Json serializes public
            /// fields too, so it is sent alongside request.
            /// </summary>
            public string url = "gird_setting_get";
            public string request { get; set; }
        }

        public class app_connection_request
        {
            public string url { get; set; }
            public string request { get; set; }
        }
        /// <summary>
        /// Response shape with four lists; unlike WiFi_Info it has no pw list and no ToString
        /// override.
        /// </summary>
        public class RS485_Info
        {
            public List<string> sn { get; set; }
            public List<int> con_status { get; set; }
            public List<int> check_con { get; set; }
            public List<int> id { get; set; }
        }

        public class WiFi_Info
        {
            public List<string> sn { get; set; }
            public List<int> con_status { get; set; }
            public List<int> check_con { get; set; }
            public List<int> id { get; set; }
            public List<string> pw { get; set; }

            /// <summary>
            /// sn gets a comma after every item, while the other lists use string.Join, so sn
            /// ["A","B"] prints "A,B," but id [1,2] prints "1,2". Any null list makes this throw.
            /// </summary>
            public override string ToString()
            {
                string sn_name = "";
                string con_status_num = "";
                string check_con_num = "";
                string id_num = "";
                string pw_word = "";
                foreach (string tem in sn)
                {
                    sn_name += tem + ",";
                }

                con_status_num = string.Join(",", con_status);
                check_con_num = string.Join(",", check_con);
                id_num = string.Join(",", id);
                pw_word = string.Join(",", pw);

                return " sn: " + sn_name + "\n con_status: " + con_status_num + "\n check_con: " + check_con_num + "\n id: " + id_num + "\n pw: " + pw_word;
            }
        }

        //設定
        public class grid_get_data
        {
            /// <summary>
            /// index and id are sent with the fixed url and request fields, which are serialized
            /// alongside them.
            /// </summary>
            public List<int> index { get; set; }
            public List<int> id { get; set; }
            public string url = "grid_setting_get";
            public string request = "grid_index";
        }

        public class grid_get_res
        {
            public List<int> res { get; set; }

            /// <summary>
            /// With res [1,0,1] this returns "all grid get res:1,0,1"; a null res makes string.Join
            /// throw.
            /// </summary>
            public override string ToString()
            {
                string abc = "";
                abc = string.Join(",", res);
                return "all grid get res:" + abc;
            }
        }
        ///////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// 頁面顯示
        /// </summary>
        protected async override void OnAppearing()
        {
            // Set on every appearance, even when the guard below skips the reload.
            Global.nowpage = 18;
            // While a load is running, a second appearance skips reloading, and the refresh
            // handler below also stands aside.
            if (!Is_OnAppearing)
            {
                try
                {
                    Is_OnAppearing = true;
                    Start_Search_DC1();//檢查是否已連上
                    Build_Time_Of_Power_On_Picker();//計時器選項
                    await Build_ID_Picker();//ID
                    // Both calls are async void but contain no await, so they finish before the
                    // flag is cleared.
                    if (Picker_ID.Items.Count > 0)//避免ID數量為零造成閃退
                    {
                        Read_Dark_Current_Setting_Info();//讀取設定值
                        Update_Current_String_Info();//讀取字串電壓電流
                    }
                    Is_OnAppearing = false;
                }
                catch
                {
                    // Clearing the flag on failure keeps later appearances and refreshes from
                    // being blocked for good.
                    Is_OnAppearing = false;
                }
            }
            //讀取字串電壓電流
            MessagingCenter.Unsubscribe<DC1_MainPage, string>(this, "Dark_Current_Refresh");
            MessagingCenter.Subscribe<DC1_MainPage, string>(this, "Dark_Current_Refresh", async (sender, arg) =>
            {               
                try
                {
                    // Refreshes arriving during the initial load are dropped.
                    if (!(this == null || this.Is_OnAppearing))
                    {
                        Update_Current_String_Info();//讀取字串電壓電流
                    }

                }
                catch
                {

                }
            });
        }

        /// <summary>
        /// 讀取暗電流設定資訊
        /// </summary>
        private async void Read_Dark_Current_Setting_Info()
        {
            Modbus tempmodbus = new Modbus();
            try
            {
                //取得請求id
                byte client_id = Convert.ToByte(Picker_ID.SelectedItem);

                // Index n of the reply is register 10244+n-1. So the flag is 10245, the mode
                // 10246, the current 10247 and the timer 10248, the same registers Btn_Set_Async
                // writes.
                tempmodbus.RecieveAndCheckd(client_id, 3, 10244, 5);//讀取啟停設置 以及 輸入模式 以及 延時開關機狀態


                //控制旗標
                int ControlFlag = tempmodbus.TCP_bytetovalue(tempmodbus.recievedata, 2);
                //控制模式
                int SelectMode = tempmodbus.TCP_bytetovalue(tempmodbus.recievedata, 3);
                //暗電流
                int SetCurrent = tempmodbus.TCP_bytetovalue(tempmodbus.recievedata, 4);
                //計時器設定
                int Powercontroltimerset = tempmodbus.TCP_bytetovalue(tempmodbus.recievedata, 5);
                //啟停旗標
                if (ControlFlag != 0)
                    Switch_Enable.IsToggled = true;
                else
                    Switch_Enable.IsToggled = false;
                //顯示系統狀態
                switch (ControlFlag)
                {
                    // Flags 3, 6 and 8 turn the power switch on. Any other nonzero flag only turns
                    // the enable switch on.
                    case 0x03://直接設定
                    case 0x06://XAP
                    case 0x08://延時啟動
                        Switch_Power_On_Off.IsToggled = true; break;
                    default:
                        Switch_Power_On_Off.IsToggled = false; break;
                }
                // The raw flag number is shown, not a text.
                Label_Status_Val.Text = ControlFlag.ToString();
                //控制模式
                Picker_String_Select.SelectedIndex = SelectMode;
                //暗電流
                tempmodbus.RecieveAndCheckd(client_id, 3, 10110, 1);
                // The raw scale is in hundredths: raw 10 gives 0.1, so a stored current of 50
                // displays as 5. Btn_Set_Async divides by the same factor.
                double CurrentSF = tempmodbus.TCP_bytetovalue(tempmodbus.recievedata, 1) * 0.01;
                Entry_String_Current.Text = ((double)SetCurrent * CurrentSF).ToString();
                //計時器設定
                Picker_Time_Of_Power_On.SelectedIndex = 0;
                // The register holds seconds and the items are minutes. 300 s matches item "5",
                // integer division turns 90 s into 1, and no match leaves index 0.
                for (int i = 0; i < Picker_Time_Of_Power_On.Items.Count; i++)
                {
                    if (Convert.ToInt32(Picker_Time_Of_Power_On.Items[i]) == Powercontroltimerset / 60)
                    {

                        Picker_Time_Of_Power_On.SelectedIndex = i;
                        break;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 讀取grid設定
        /// </summary>
        private async void Get_Grid_Index()
        {
            try
            {
                byte client_id = Convert.ToByte(Picker_ID.SelectedItem);//取得請求id
                // grid_index and id are not cleared here, so each call adds another 150 indexes
                // and another id before posting.
                for (int i = 1; i <= 150; i++)
                {
                    grid_index.Add(i);
                }

                id.Add(client_id);
                await PostRequest_Grid(grid_index, id);
            }
            catch
            {

            }
        }

        /// <summary>
        /// 更新字串電流電壓函式
        /// </summary>
        private async void Update_Current_String_Info()
        {
            Modbus tempmodbus = new Modbus();
            string MPPT_Label_Name = "MPPT_Val";


            // Labels are reset first, so any label the reads below never reach shows "---" instead
            // of an old value.
            this.MPPT_Val1.Text = "---";
            this.MPPT_Val2.Text = "---";
            this.MPPT_Val3.Text = "---";
            this.MPPT_Val4.Text = "---";
            this.MPPT_Val5.Text = "---";
            this.MPPT_Val6.Text = "---";

            try
            {
                //取得請求id
                byte client_id = Convert.ToByte(Picker_ID.SelectedItem);

                /////////////請求字串電壓電流///////////////

                //請求字串數目

                tempmodbus.RecieveAndCheckd(client_id, 3, 10108, 1);
                // A string count of zero skips the per-string current block entirely.
                int InputTotalNum = tempmodbus.TCP_bytetovalue(tempmodbus.recievedata, 1);
                //電流scalefactor
                tempmodbus.RecieveAndCheckd(client_id, 3, 10110, 1);
                double CurrentSF = tempmodbus.TCP_bytetovalue(tempmodbus.recievedata, 1) * 0.01;
                if (InputTotalNum != 0)
                {
                    //字串電流
                    tempmodbus.RecieveAndCheckd(client_id, 3, 10300, 64);
                    // Sized to the 64-register read. A count above 64 throws and ends the method
                    // in the catch.
                    double[] StringCurrent = new double[64];
                    for (int i = 1; i <= InputTotalNum; i++)
                    {
                        // The short cast makes raw values from 0x8000 negative, so 65535 becomes
                        // -1 times the scale.
                        StringCurrent[i - 1] = (((short)tempmodbus.TCP_bytetovalue(tempmodbus.recievedata, i)) * CurrentSF);
                    }
                    //MPPT數量
                    tempmodbus.RecieveAndCheckd(client_id, 3, 10103, 1);
                    int MPPTNum = tempmodbus.TCP_bytetovalue(tempmodbus.recievedata, 1);

                    int Val_Which_MPPT = 0;
                    // Strings are split evenly per MPPT: 12 strings on 4 MPPT give 3 per label,
                    // and a remainder is dropped. MPPTNum 0 throws and lands in the catch.
                    int Val_Count = InputTotalNum / MPPTNum;
                    //更新字串電流的label
                    for (int k = 1; k <= MPPTNum; k++)
                    {
                        Label MPPT_Label = this.StackStart.FindByName<Label>(MPPT_Label_Name + String.Format("{0}", k));
                        MPPT_Label.Text = string.Empty;
                        for (int kk = 0; kk < Val_Count; kk++)
                        {
                            // A line break goes before the 7th, 13th and later values of one
                            // label.
                            if (kk >= 6 && kk % 6 == 0)
                            {
                                MPPT_Label.Text += "\n";
                            }

                            // With 3 strings per MPPT, MPPT k=2 and kk=0 take StringCurrent[3].
                            Val_Which_MPPT = kk + Val_Count * (k - 1);
                            MPPT_Label.Text += "\t" + StringCurrent[Val_Which_MPPT].ToString() + "\t/";
                        }
                    }



                }
                else
                {
                    this.MPPT_Val1.Text = "---";
                    this.MPPT_Val2.Text = "---";
                    this.MPPT_Val3.Text = "---";
                    this.MPPT_Val4.Text = "---";
                    this.MPPT_Val5.Text = "---";
                    this.MPPT_Val6.Text = "---";
                }

                /////////////////請求字串電壓///////////////////
                this.InputVoltage_Val.Text = string.Empty;
                //字串數目
                tempmodbus.RecieveAndCheckd(client_id, 3, 10104, 1);
                int InputNum = tempmodbus.TCP_bytetovalue(tempmodbus.recievedata, 1);
                //電壓scalefactor
                tempmodbus.RecieveAndCheckd(client_id, 3, 10109, 1);
                // The voltage scale is in tenths: raw 10 gives 1.0.
                double VoltageSF = tempmodbus.TCP_bytetovalue(tempmodbus.recievedata, 1) * 0.1;
                //字串電壓

                string str_add = "";
                //第一組
                tempmodbus.RecieveAndCheckd(client_id, 3, 10162, 1);
                // Each block uses the value already fetched before it, then fetches the first
                // value of the next block. So 10162 must be read before the check and the read
                // order must stay as is. One input shows two voltages, three show four, and five
                // show six.
                if (InputNum >= 1)
                {
                    str_add = str_add + (tempmodbus.TCP_bytetovalue(tempmodbus.recievedata, 1) * VoltageSF).ToString() + " / ";
                    tempmodbus.RecieveAndCheckd(client_id, 3, 10165, 1);
                    str_add = str_add + (tempmodbus.TCP_bytetovalue(tempmodbus.recievedata, 1) * VoltageSF).ToString();
                    tempmodbus.RecieveAndCheckd(client_id, 3, 10168, 1);
                }
                //第二組      
                if (InputNum >= 3)
                {
                    str_add = str_add + " / " + (tempmodbus.TCP_bytetovalue(tempmodbus.recievedata, 1) * VoltageSF).ToString() + " / ";
                    tempmodbus.RecieveAndCheckd(client_id, 3, 10171, 1);
                    str_add = str_add + (tempmodbus.TCP_bytetovalue(tempmodbus.recievedata, 1) * VoltageSF).ToString();
                    tempmodbus.RecieveAndCheckd(client_id, 3, 10174, 1);
                }
                //第三組
                if (InputNum >= 5)
                {
                    str_add = str_add + " / " + (tempmodbus.TCP_bytetovalue(tempmodbus.recievedata, 1) * VoltageSF).ToString() + " / ";
                    tempmodbus.RecieveAndCheckd(client_id, 3, 10177, 1);
                    str_add = str_add + (tempmodbus.TCP_bytetovalue(tempmodbus.recievedata, 1) * VoltageSF).ToString();
                }
                this.InputVoltage_Val.Text = str_add + " V";

                ////////////////////////////////////////////
                //讀取累計發電量
                tempmodbus.RecieveAndCheckd(client_id, 3, 10249, 2);
                // Two registers form a 32-bit value with the second as the high word: high 1 and
                // low 10 give 65546.
                double energy = (tempmodbus.TCP_bytetovalue(tempmodbus.recievedata, 2) * 65536) + tempmodbus.TCP_bytetovalue(tempmodbus.recievedata, 1);
                Label_Energy_Val.Text = energy.ToString();

                //請求累積發電時間              
                tempmodbus.RecieveAndCheckd(client_id, 3, 10251, 2);
                double Generaltime = (tempmodbus.TCP_bytetovalue(tempmodbus.recievedata, 2) * 65536) + tempmodbus.TCP_bytetovalue(tempmodbus.recievedata, 1);
                // Seconds are shown as a time of day, so whole days drop out: 90000 s shows
                // 01:00:00.
                DateTime time = DateTime.MinValue.Add(TimeSpan.FromSeconds(Generaltime));
                Label_Runtime_Val.Text = time.ToString("HH:mm:ss");

            }
            catch
            {

            }
        }

        /// <summary>
        /// 設定按鈕函式
        /// </summary>
        private async void Btn_Set_Async()
        {
            try
            {
                Modbus tempmodbus = new Modbus();

                //驗證資料是否有空值
                if (Check_White_Space_Exist(Entry_String_Current.Text)){
                    // Nothing is written when the current entry fails the check.
                    await DisplayAlert("", Lang_Display[2], "OK");
                }
                else
                {
                    //取得請求id
                    byte client_id = Convert.ToByte(Picker_ID.SelectedItem);

                    /////////////////設定啟停指令///////////////////
                    if (Switch_Enable.IsToggled == true)
                    {
                        // The two commands to 10244 differ only in the top bit.
                        tempmodbus.RecieveAndCheckd(client_id, 6, 10244, 0x8001);
                    }
                    else
                    {
                        tempmodbus.RecieveAndCheckd(client_id, 6, 10244, 0x0001);
                    }
                    
                    /////////////////設定輸入模式///////////////////
                    tempmodbus.RecieveAndCheckd(client_id, 6, 10246, Convert.ToByte(Picker_String_Select.SelectedIndex));
                    
                    /////////////////設定暗電流數值///////////////////
                    tempmodbus.RecieveAndCheckd(client_id, 3, 10110, 1);
                    double CurrentSF = tempmodbus.TCP_bytetovalue(tempmodbus.recievedata, 1) * 0.01;
                    // This is the inverse of the read scaling: 5 / 0.1 writes 50. Convert.ToInt32
                    // rounds to nearest, and a negative result wraps when cast to ushort.
                    tempmodbus.RecieveAndCheckd(client_id, 6, 10247, (ushort)Convert.ToInt32(Convert.ToDouble(Entry_String_Current.Text) / CurrentSF));

                    /////////////////設定計時器開關機時間///////////////////
                    int OutputTime = Convert.ToInt32(Picker_Time_Of_Power_On.SelectedItem) * 60;
                    tempmodbus.RecieveAndCheckd(client_id, 6, 10248, (ushort)OutputTime);

                    // The success alert appears only if every write above returned without
                    // throwing.
                    await DisplayAlert("", Lang_Display[(int)Popup.Set_Ok], "OK");
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// 短路電流輸出
        /// </summary>
        private async void Btn_Power_On_Off_Set_Async()
        {
            // Only reads 10244 and mirrors bit 0x0002 in the switch: 0x8003 turns it on and 0x8001
            // turns it off. With no try/catch here, a failing read or conversion propagates out of
            // this async void method.
            Modbus tempmodbus = new Modbus();
            byte client_id = Convert.ToByte(Picker_ID.SelectedItem);
            tempmodbus.RecieveAndCheckd(client_id, 3, 10244, 1);
            if ((tempmodbus.TCP_bytetovalue(tempmodbus.recievedata, 1) & 0x0002) != 0)
            {
                Switch_Power_On_Off.IsToggled = true;
            }
            else
            {
                Switch_Power_On_Off.IsToggled = false;
            }
        }
    }
}
