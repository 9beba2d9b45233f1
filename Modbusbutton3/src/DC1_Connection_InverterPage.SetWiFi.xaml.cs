/*
 * Sets up WiFi links from the DC1 device to up to twenty inverter rows on this page, then waits
 * until the inverters report back. The method first makes sure DC1 can be reached, reopening the
 * WiFi_Control_Center popup and waiting on its static Is_Selecting_Device flag until test_inverter
 * returns 0. It then checks the ID chosen for each ticked row, writes the rows' serials,
 * passwords, IDs and sections to DC1 over HTTP, and polls until All_Inverter_Back turns true or a
 * pass counter reaches 900. State is shared with the rest of the page and app through loading,
 * Connect_CountDown, Settings.Connection_Page_State and static members of Global, Running_UI and
 * WiFi_Control_Center. Each path through the try block ends with both buttons enabled again.
 */
using System;

using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

using Newtonsoft.Json;
using Plugin.Settings;

using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System.Threading.Tasks;
using System.Threading;   // Task.Delay(); 會用到
using System.Collections;
using Plugin.Connectivity;
using XLabs.Ioc;
using XLabs.Forms.Controls;
using ModernHttpClient;

namespace Modbusbutton3
{
    public partial class DC1_Connection_InverterPage : ContentPage
    {
        private async void Btn_set_WiFi_Clicked(object sender, EventArgs e)
        {
            // Both buttons stay disabled while this handler is awaiting popups and network calls,
            // so neither action can be started a second time meanwhile.
            Btn_Search_WiFi.IsEnabled = false;
            Btn_set_WiFi.IsEnabled = false;

            try
            {
                // Empties the static list of inverter serial numbers held by WiFi_Control_Center
                // before a new run; any exception from the clear is swallowed and the handler
                // carries on.
                WiFi_Control_Center.WiFi_Inverter_SN_List.Clear();
            }
            catch
            {

            }

            //-------------------------------------------------
            // 透過 DC1 之 WiFi 做初步搜尋 iNVERTER
            //-------------------------------------------------
            while (await test_inverter() != 0)
            {
                // Any nonzero result from test_inverter keeps the handler in this loop: the user
                // sees Lang_Display[5], picks a network for DC1 in the popup, and the check runs
                // again until it returns 0.
                await this.DisplayAlert("", Lang_Display[5], "ok");

                WiFi_Control_Center.Scan_Target = 1;    // target DC 1
                await Navigation.PushPopupAsync(new WiFi_Control_Center());   //彈出WiFi控制項目

                // Nothing here times out; the handler stays in this one-second polling loop for as
                // long as the static flag stays true.
                while (WiFi_Control_Center.Is_Selecting_Device == true)     //若選取動作未結束，則等待。
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
            }

            //-------------------------------------------------
            // 以 DC1 與 DC2 WiFi ，分別 搜尋 iNVERTER
            //-------------------------------------------------
            if (CheckBox_WiFi.IsChecked)
            {
                // Connection_Page_State records the chosen path, 4 for the WiFi box and 6 for
                // RetroFit; with neither box ticked it keeps its previous value.
                Settings.Connection_Page_State = 4;
            }
            else if (CheckBox_RetroFit.IsChecked)
            {
                Settings.Connection_Page_State = 6;    // Retrofit flag
            }

            try
            {

                Modbus Dtest = new Modbus();

                // The picker's zero-based index is sent one-based, so the second entry (index 1)
                // writes 2 and no selection (index -1) writes 0.
                Dtest.RecieveAndCheckd(1, 6, (int)Modbusbutton3.SetData.Language, (ushort)(Block_picker.SelectedIndex + 1));   //Set 中英文-------------

                // A spinner that is still running at this point is reported as a connection
                // timeout, and the buttons and path flag are restored.
                if (loading.IsRunning == true)
                {
                    await this.DisplayAlert(Lang_Display[0], "", "ok");   //-------------連線逾時

                    // Setting the state back to 0 undoes the 4 or 6 chosen above, so the page
                    // leaves the WiFi or RetroFit path on a timeout.
                    Settings.Connection_Page_State = 0;
                    Btn_Search_WiFi.IsEnabled = true;
                    Btn_set_WiFi.IsEnabled = true;
                }
                else
                {
                    if (CheckBox_WiFi.IsChecked)
                    {
                        // Is_Connecting_To_Any_Interface is set alongside Connection_Page_State: 2
                        // with the WiFi box, 10 with RetroFit.
                        Is_Connecting_To_Any_Interface = 2;    //確認連接之物件
                    }
                    else if (CheckBox_RetroFit.IsChecked)
                    {
                        Is_Connecting_To_Any_Interface = 10;    //是Retrofit物件
                    }

                    Btn_Search_WiFi.IsEnabled = false;
                    Btn_set_WiFi.IsEnabled = false;

                    // The inline spinner is hidden but marked running, so checks of
                    // loading.IsRunning see the page as busy while the Running_UI popup shows
                    // progress; All_Inverter_Back is cleared so the polling loop below waits for a
                    // fresh report.
                    loading.IsVisible = false;
                    loading.IsRunning = true;
                    All_Inverter_Back = false;
                    Connect_CountDown = 1;

                    Running_UI.Is_Running_Text = Lang_Output[22] + "...";
                    await Navigation.PushPopupAsync(new Running_UI());   //彈出Running_UI控制項目

                    Connect_Status.Text = Lang_Output[22] + "...";

                    count_total_sn = 0;

                    // DC1 reachability is checked again right before the write, using the same
                    // prompt-and-pick loop as at the start.
                    while (await test_inverter() != 0)
                    {
                        await this.DisplayAlert("", Lang_Display[5], "ok");

                        //============================
                        // DC1 由 選擇 WiFi SSID 來
                        //============================
                        WiFi_Control_Center.Scan_Target = 1;    // target DC 1
                        await Navigation.PushPopupAsync(new WiFi_Control_Center());   //彈出WiFi控制項目

                        while (WiFi_Control_Center.Is_Selecting_Device == true)     //若選取動作未結束，則等待。
                        {
                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }
                    }

                    //-----------------------------------------

                    string Target_SN = "";      //設定之SN
                    string Target_DataLog = "";
                    string Target_PW = "";      //設定之密碼
                    string Target_Connection = "";   //設定之Connection
                    string Is_Selected = "";
                    string Section = "";

                    Target_DC1_SSID = WiFi_Control_Center.Get_Current_Connected_SSID(1);    //取得 DC1 的 SSID
                    WiFi_Control_Center.Target_DC1_SSID = Target_DC1_SSID;   //提供給更新用

                    // A fresh Modbus object replaces the earlier one, and Task.Delay(3000).Wait()
                    // then blocks the calling thread for three seconds instead of awaiting.
                    Dtest = new Modbus();
                    System.Threading.Tasks.Task.Delay(3000).Wait();

                    Target_SN = "";
                    Target_DataLog = "";
                    Target_Connection = "";
                    Target_PW = "";
                    Is_Selected = "";
                    Section = "";

                    // These lists run in parallel, one entry per ticked row in row order: serial
                    // text, password text, a running 1-based number, inverter ID and section.
                    // KeyIn_WiFi_Pswd is different and holds one flag for each of ten slots.
                    List<string> Is_WiFi_KeyIn_Exist = new List<string>();
                    List<int> KeyIn_Index = new List<int>();

                    List<string> Is_WiFi_KeyIn_SN = new List<string>();
                    List<int> KeyIn_Write_Inverter_SN_or_DataLogger_SN = new List<int>();
                    List<int> KeyIn_WiFi_Pswd = new List<int>();

                    List<int> KeyIn_Section = new List<int>();

                    // The twenty row checkboxes are packed into a BitArray, so row i (1 to 20) is
                    // read as CheckBox_Collection[i - 1].
                    BitArray CheckBox_Collection = new BitArray(new bool[] { Wifi_CheckBox1.IsChecked, Wifi_CheckBox2.IsChecked, Wifi_CheckBox3.IsChecked, Wifi_CheckBox4.IsChecked, Wifi_CheckBox5.IsChecked,
                                                     Wifi_CheckBox6.IsChecked, Wifi_CheckBox7.IsChecked, Wifi_CheckBox8.IsChecked, Wifi_CheckBox9.IsChecked, Wifi_CheckBox10.IsChecked,
                                                     Wifi_CheckBox11.IsChecked, Wifi_CheckBox12.IsChecked, Wifi_CheckBox13.IsChecked, Wifi_CheckBox14.IsChecked, Wifi_CheckBox15.IsChecked,
                                                     Wifi_CheckBox16.IsChecked, Wifi_CheckBox17.IsChecked, Wifi_CheckBox18.IsChecked, Wifi_CheckBox19.IsChecked, Wifi_CheckBox20.IsChecked});


                    // All_Passed set to true marks a failed check, and NG_Message gives the
                    // reason: 1 for no ID chosen, 2 for a repeated or already used ID, 3 for too
                    // many rows.
                    bool All_Passed = false;
                    int NG_Message = 0;

                    int selected_count = 0;

                    // Per-row arrays indexed by row minus 1 are recreated on every run:
                    // save_index_id holds the chosen inverter ID, or 0 when none is chosen, and
                    // save_index_check holds whether the row was ticked.
                    save_index_id = new int[20];    // target DC 1 inv. ID
                    save_index_check = new bool[20];    // target DC 1 enable

                    for (int i = 1; i <= 20; i++)
                    {
                        // The limit test runs before the current row is examined, so it fires only
                        // after eleven ticked rows have been counted and another row follows. Ten
                        // ticks anywhere pass, and so do eleven ticks whose last one is row 20.
                        if (selected_count > 10)
                        {
                            All_Passed = true;
                            NG_Message = 3;
                            break;
                        }

                        if (CheckBox_Collection[i - 1] == true)
                        {
                            selected_count++;       //有選取的選項計數

                            // last_checked ends as the last ticked row the loop reached, including
                            // a row that then fails a check.
                            last_checked = i;

                            //---------------------------------------------------

                            Picker find_ID_pick = StackStart.FindByName<Picker>(Wifi_ID_Name + i.ToString());

                            // Row controls are found by name, so row 7's ID picker is the control
                            // named Wifi_ID_Name followed by "7"; an unchosen ID stops the check
                            // with message 1.
                            if (find_ID_pick.SelectedIndex < 0)   //若ID為未選取，則停止
                            {
                                All_Passed = true;
                                NG_Message = 1;
                                break;
                            }

                            else if (KeyIn_Index.Contains(Convert.ToInt32(find_ID_pick.Items[find_ID_pick.SelectedIndex])) == true)  //若ID有重複，則停止
                            {
                                // KeyIn_Index collects the IDs accepted so far, so choosing the
                                // same ID in two ticked rows stops the check at the second row.
                                All_Passed = true;
                                NG_Message = 2;
                                break;
                            }
                            else
                            {
                                //---------------------------------------------------
                                // 先讀取通訊狀態   初次設定時，不需理會輸入的ID
                                //---------------------------------------------------
                                rs485_data = await Get_Request_RS485_Info("all_info_rs485", Global.DC1_IP);

                                //針對輸入之ID，確認是否有存在於連線中之inverter
                                if (rs485_data.id.Contains(Convert.ToInt32(find_ID_pick.Items[find_ID_pick.SelectedIndex])) == true)
                                {
                                    // RS485 info is fetched from DC1 again for every ticked row,
                                    // and an ID already in its id list counts as a repeat (message
                                    // 2), just like a repeat among the rows.
                                    All_Passed = true;
                                    NG_Message = 2;
                                    break;
                                }

                                //---------------------------------------------------

                                KeyIn_Index.Add(Convert.ToInt32(find_ID_pick.Items[find_ID_pick.SelectedIndex]));

                                find_ID_pick = null;

                                //---------------------------------------------------

                            }


                            //---------------------------------------------------
                        }
                    }

                    // The list is emptied because the second pass below refills it in row order
                    // for the write.
                    KeyIn_Index = new List<int>();     //清空，避免轉換資料型態後卡頓

                    if (All_Passed == true)     //若輸入資料發生錯誤
                    {
                        if (NG_Message == 1)    //未選取ID
                        {
                            await this.DisplayAlert("", Lang_Display[6], "ok");
                        }
                        else if (NG_Message == 2)    //ID重複
                        {
                            await this.DisplayAlert("", Lang_Display[7], "ok");
                        }
                        else if (NG_Message == 3)    //安裝數量超過
                        {
                            await this.DisplayAlert("", Lang_Display[8], "ok");
                        }

                        //離開loading動畫
                        if (PopupNavigation.PopupStack.Count > 0)
                        {
                            // Pops the topmost popup if the stack holds any, then restores the
                            // spinner, buttons and status; Connection_Page_State keeps the 4 or 6
                            // set earlier.
                            await PopupNavigation.PopAsync(false);
                        }

                        loading.IsRunning = false;
                        Btn_Search_WiFi.IsEnabled = true;
                        Btn_set_WiFi.IsEnabled = true;

                        Connect_Status.Text = "";
                    }
                    else
                    {
                        // With no row ticked nothing is written; the page is restored first and
                        // then message 34 is shown.
                        if (selected_count == 0)    //若未選取任何inverter
                        {
                            //離開loading動畫
                            if (PopupNavigation.PopupStack.Count > 0)
                            {
                                await PopupNavigation.PopAsync(false);
                            }

                            loading.IsRunning = false;
                            Btn_Search_WiFi.IsEnabled = true;
                            Btn_set_WiFi.IsEnabled = true;

                            Connect_Status.Text = "";

                            await this.DisplayAlert("", Lang_Display[34], "ok");
                        }
                        else
                        {
                            //---------------------------

                            //先產生需寫入之資料 --------
                            Dtest.RecieveAndCheckd(1, 6, (int)Modbusbutton3.SetData.WIFI_Connection_ID, (ushort)(2));      //預定給 一驅一標 WiFi 之 inverter ID 設定 (設定給 DC Port 2 來與 WIFI 連線)

                            // Ticked rows are numbered 1, 2, 3 and on in row order, whatever their
                            // positions; for example, ticked rows 3 and 8 get 1 and 2.
                            int DC1_Selected_Count = 1;

                            for (int i = 1; i <= 20; i++)     //直將正確的儲存，將index存在陣列
                            {
                                if (CheckBox_Collection[i - 1] == true)
                                {
                                    // The inner test repeats the outer one, so each ticked row
                                    // stores true, and unticked rows keep the false the array was
                                    // created with.
                                    if (CheckBox_Collection[i - 1] == true)
                                    {
                                        save_index_check[i - 1] = true;
                                    }
                                    else
                                    {
                                        save_index_check[i - 1] = false;
                                    }

                                    //---------------------------------------------------

                                    //sn
                                    Label find_SN = StackStart.FindByName<Label>(Wifi_SN_Name + i.ToString());

                                    // A blank label or entry becomes an empty string, so each
                                    // ticked row adds exactly one entry to each list and the lists
                                    // stay aligned.
                                    if (String.IsNullOrEmpty(find_SN.Text))
                                    {
                                        find_SN.Text = "";
                                    }

                                    Is_WiFi_KeyIn_SN.Add(find_SN.Text);

                                    //---------------------------------------------------

                                    //password
                                    Entry find_PW = StackStart.FindByName<Entry>(Wifi_PW_Name + i.ToString());

                                    if (String.IsNullOrEmpty(find_PW.Text))
                                    {
                                        find_PW.Text = "";
                                    }

                                    Is_WiFi_KeyIn_Exist.Add(find_PW.Text);

                                    //---------------------------------------------------
                                    //write inverter SN or datalogger SN (inverter)
                                    KeyIn_Write_Inverter_SN_or_DataLogger_SN.Add(DC1_Selected_Count);
                                    DC1_Selected_Count = DC1_Selected_Count + 1;

                                    //---------------------------------------------------
                                    //reply inverter ID (only for inverter)
                                    //And check repeat index
                                    Picker find_ID_pick = StackStart.FindByName<Picker>(Wifi_ID_Name + i.ToString());

                                    if (find_ID_pick.SelectedIndex >= 0)
                                    {
                                        // The chosen ID goes both into the row's slot in
                                        // save_index_id and onto the end of KeyIn_Index, which is
                                        // the list passed to the write.
                                        save_index_id[i - 1] = Convert.ToInt32(find_ID_pick.Items[find_ID_pick.SelectedIndex]);

                                        KeyIn_Index.Add(Convert.ToInt32(find_ID_pick.Items[find_ID_pick.SelectedIndex]));
                                    }
                                    else
                                    {
                                        save_index_id[i - 1] = 0;
                                        KeyIn_Index.Add(0);   //轉換資料型態時，若內容為空，則會卡死，故設定先為0，但是在程式中仍為""
                                    }

                                    //---------------------------------------------------

                                    //write section
                                    Picker find_section = StackStart.FindByName<Picker>(Wifi_SECTION_Name + i.ToString());

                                    // With no section chosen, SelectedIndex is -1 and the Items
                                    // lookup throws, which ends in the catch at the bottom before
                                    // anything is written.
                                    KeyIn_Section.Add(Convert.ToInt32(find_section.Items[find_section.SelectedIndex]));

                                    //---------------------------------------------------
                                }
                            }

                            // KeyIn_WiFi_Pswd and Is_Selected get a 1 for each ticked row and then
                            // 0s up to ten slots, so with three rows ticked Is_Selected becomes
                            // "1,1,1,0,0,0,0,0,0,0,". With eleven rows the padding loop runs zero
                            // times and the list holds eleven entries.
                            for (int i = 1; i <= selected_count; i++)
                            {
                                KeyIn_WiFi_Pswd.Add(1);     //密碼一定寫1
                                Is_Selected = Is_Selected + "1" + ",";
                            }

                            for (int i = 1; i <= 10 - selected_count; i++)
                            {
                                KeyIn_WiFi_Pswd.Add(0);
                                Is_Selected = Is_Selected + "0" + ",";
                            }

                            foreach (var s in Is_WiFi_KeyIn_SN)
                            {
                                // Each list is also turned into a string with a comma after every
                                // entry, so IDs 5 and 9 give Target_Connection "5,9,". The write
                                // call below takes the lists themselves.
                                Target_SN = Target_SN + s + ",";
                            }

                            foreach (var s in Is_WiFi_KeyIn_Exist)
                            {
                                Target_PW = Target_PW + s + ",";
                            }

                            foreach (var s in KeyIn_Write_Inverter_SN_or_DataLogger_SN)
                            {
                                Target_DataLog = Target_DataLog + s.ToString() + ",";
                            }

                            foreach (var s in KeyIn_Index)
                            {
                                Target_Connection = Target_Connection + s.ToString() + ",";
                            }

                            foreach (var s in KeyIn_Section)
                            {
                                Section = Section + s.ToString() + ",";
                            }

                            //--------------------------
                            // Write Data Collection
                            //--------------------------
                            string result = await this.InfoJSON_Control_Wifi_Write(Global.DC1_IP, Is_WiFi_KeyIn_SN, KeyIn_WiFi_Pswd,
                                                                                       KeyIn_Write_Inverter_SN_or_DataLogger_SN, KeyIn_Index, KeyIn_Section, Is_WiFi_KeyIn_Exist);  // 更新 DC1 by HTTP WiFi

                            // DC1's HTTP reply is parsed into Connection_Info_Wifi_Set_Resp, but
                            // what happens next is decided by the polling loop below, not by this
                            // object.
                            Connection_Info_Wifi_Set_Resp resp = JsonConvert.DeserializeObject<Connection_Info_Wifi_Set_Resp>(result);

                            //--------------------------
                            // Check Connect
                            //--------------------------
                            Connect_CountDown = 0;

                            // Each pass adds one to Connect_CountDown and awaits
                            // Connect_Countdown. It then leaves on the timeout or on
                            // All_Inverter_Back, or otherwise sleeps one second. This method never
                            // sets All_Inverter_Back to true, so the success exit depends on other
                            // code of the page setting it.
                            while (true)
                            {
                                // The count would go back to 0 past 10000, but the exit at 900
                                // comes first.
                                if (Connect_CountDown < 10000)
                                {
                                    Connect_CountDown = Connect_CountDown + 1;
                                }
                                else
                                {
                                    Connect_CountDown = 0;      //清空計數
                                }

                                await Connect_Countdown();

                                // The counter starts at 0, so the timeout fires on the 900th pass,
                                // after 899 one-second sleeps plus the time spent in each
                                // Connect_Countdown call.
                                if (Connect_CountDown == 900)      //大約等待 10(未知問題，等待逾時會過 10 分鐘)分鐘，因為在所有 WiFi 關閉後，再經過 10 分鐘後
                                {
                                    if (PopupNavigation.PopupStack.Count > 0)   //離開loading動畫
                                    {
                                        await PopupNavigation.PopAsync(false);
                                    }

                                    // The alert is not awaited, so it stays on screen while the
                                    // thread blocks for three seconds and the page is restored
                                    // with the path state set to 0.
                                    this.DisplayAlert(Lang_Display[14], "", "ok");

                                    System.Threading.Tasks.Task.Delay(3000).Wait();

                                    Connect_Status.Text = Lang_Display[14];
                                    loading.IsRunning = false;
                                    Btn_Search_WiFi.IsEnabled = true;
                                    Btn_set_WiFi.IsEnabled = true;

                                    Settings.Connection_Page_State = 0;

                                    break;
                                }


                                //--------------------------
                                // If inverter connect back
                                //--------------------------
                                if (All_Inverter_Back == true)   //確認所有連線是否回來
                                {
                                    //--------------------------
                                    loading.IsRunning = false;
                                    // Blocks the thread for three seconds before the progress text
                                    // changes to Lang_Display[15].
                                    System.Threading.Tasks.Task.Delay(3000).Wait();

                                    Running_UI.Is_Running_Text = Lang_Display[15];
                                    Connect_Status.Text = Lang_Display[15];

                                    int count = 0;

                                    // Counts the 1 flags, which always equals the number of ticked
                                    // rows, and adds that count to the DC1 inverter total in
                                    // Global, so three ticked rows raise a total of 2 to 5.
                                    for (int i = 0; i < KeyIn_WiFi_Pswd.Count; i++)
                                    {
                                        if (KeyIn_WiFi_Pswd[i] == 1)
                                        {
                                            count++;
                                        }
                                    }

                                    Global.DC1_Connection_Inv_Num = Global.DC1_Connection_Inv_Num + count;  //重新設定 DC1 已安裝之 inv. 數量

                                    // Btn_set_WiFi is disabled here, but it is enabled again after
                                    // the polling loop once the branch below finishes.
                                    Btn_set_WiFi.IsEnabled = false;

                                    Settings.Connection_Page_State = 0;


                                    //離開loading動畫
                                    if (PopupNavigation.PopupStack.Count > 0)
                                    {
                                        await PopupNavigation.PopAsync(false);
                                    }

                                    //---------------------------
                                    // Delete Popup
                                    //---------------------------
                                    if (Global.Enter_From_Registeration == true && WiFi_Control_Center.AutoProcess_Connection_Type == 3)   //若等於此時代表是 try count = 0
                                    {
                                        // This branch runs when the page was entered from
                                        // registration with AutoProcess_Connection_Type 3. It
                                        // reruns OnAppearing behind a Running_UI popup, waits
                                        // until both Is_Onappearing and loading.IsRunning are
                                        // false, and then switches the page to RS485 mode.
                                        Is_Searching_Inverter = false;
                                        Is_Onappearing = true;

                                        await Navigation.PushPopupAsync(new Running_UI());   //彈出Running_UI控制項目

                                        // Is_Running_Text is a static property set after the popup
                                        // is pushed, and the loop that follows gives ten
                                        // one-second pauses.
                                        Running_UI.Is_Running_Text = Lang_Output[29];

                                        for (int delay_for_running_UI = 0; delay_for_running_UI < 10; delay_for_running_UI++)    //延遲1秒用
                                        {
                                            await Task.Delay(TimeSpan.FromSeconds(1));
                                        }

                                        // loading.IsRunning is raised before OnAppearing is called
                                        // directly, so the wait below lasts until both flags are
                                        // cleared.
                                        loading.IsRunning = true;
                                        OnAppearing();

                                        //離開loading動畫
                                        if (PopupNavigation.PopupStack.Count > 0)
                                        {
                                            await PopupNavigation.PopAsync(false);
                                        }

                                        // There is no limit here; if either flag stays set, the
                                        // handler stays in this loop.
                                        while (Is_Onappearing || loading.IsRunning)
                                        {
                                            await Task.Delay(TimeSpan.FromSeconds(1));
                                        }

                                        //設定 UI 顯示model，控制項目會 disable，若已設定完，則以此為主要模式
                                        this.Title = Lang_Output[12] + " -- [" + Lang_Output[31] + " 2] " + Lang_Output[33];
                                        Connect_Status.Text = "";

                                        // Locks the page into RS485 mode: the RS485 box is ticked
                                        // and coloured red, RetroFit is hidden and disabled, the
                                        // WiFi box is greyed out, and the block title and picker
                                        // are shown.
                                        CheckBox_rs485.IsChecked = true;
                                        CheckBox_rs485.Color = Color.Red;

                                        CheckBox_RetroFit.IsVisible = false;
                                        Label_RetroFit.IsVisible = false;

                                        CheckBox_RetroFit.IsEnabled = false;
                                        CheckBox_RetroFit.Color = Color.Gray;

                                        CheckBox_WiFi.IsEnabled = false;
                                        CheckBox_WiFi.Color = Color.Gray;

                                        Title_Block.IsVisible = true;
                                        Block_picker.IsVisible = true;

                                        Reset_Btn_Fresh();
                                        loading.IsRunning = false;

                                        // The RS485 search handler is called directly, with this
                                        // page as sender and empty event arguments.
                                        Btn_Search_485_Clicked(this, EventArgs.Empty);
                                    }
                                    else
                                    {
                                        if (Global.Enter_From_Registeration == true || CheckBox_RetroFit.IsChecked == true || Settings.Connection_Page_State == 6)
                                        {
                                            // On this path both set buttons are hidden and a
                                            // RetroFit choice is recorded in Global. DC1 is then
                                            // connected unless the page came from quick setting
                                            // for the cloud with WantToCloud nonzero, and finally
                                            // the app's main page is replaced.
                                            Connect_Status.Text = Lang_Display[16];  //Connection correct

                                            Btn_set_WiFi.IsVisible = false;
                                            Btn_set_rs485.IsVisible = false;

                                            //Get TimeSync
                                            if (CheckBox_RetroFit.IsChecked == true)
                                            {
                                                Global.Selected_RetroFit = true;
                                            }

                                            if (Global.Enter_From_QuickSetting_WantToCloud == false || Global.WantToCloud == 0)  //非雲端直接進
                                            {
                                                await Button_DC1_Connect(this, EventArgs.Empty);
                                            }

                                            if (Global.Plant_Type > 1)
                                            {
                                                // Plant_Type above 1 leads to MeterStatusPage, and 1
                                                // or less leads to DC1_CountrySetPage; each is
                                                // wrapped in a new NavigationPage that replaces the
                                                // current main page.
                                                Application.Current.MainPage = new NavigationPage(new MeterStatusPage());
                                            }
                                            else
                                            {
                                                Application.Current.MainPage = new NavigationPage(new DC1_CountrySetPage());
                                            }
                                        }
                                        else
                                        {
                                            // Otherwise only the path state is reset, and the page
                                            // stays as it is.
                                            Settings.Connection_Page_State = 0;
                                        }
                                    }

                                    break;
                                }
                                else
                                {
                                    await Task.Delay(TimeSpan.FromSeconds(1));      //每次延遲 1 sec
                                }

                            }
                        }

                    }

                    // Reached after every branch inside this else, including failed checks, an
                    // empty selection, the timeout and a successful reconnect.
                    Btn_Search_WiFi.IsEnabled = true;
                    Btn_set_WiFi.IsEnabled = true;
                }

            }
            catch (Exception)
            {

                // Any exception in the try lands here: the top popup is closed, the spinner is
                // stopped and both buttons are enabled again. No message is shown, and
                // Connection_Page_State is left as it was.
                if (PopupNavigation.PopupStack.Count > 0)   //離開loading動畫
                {
                    await PopupNavigation.PopAsync(false);
                }

                loading.IsRunning = false;
                Btn_Search_WiFi.IsEnabled = true;
                Btn_set_WiFi.IsEnabled = true;

            }
        }
    }
}
