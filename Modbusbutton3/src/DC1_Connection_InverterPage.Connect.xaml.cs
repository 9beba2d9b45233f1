/*
 * Runs the connect flow for up to 32 RS485 inverter rows on this page. It blocks a second run
 * while one is busy, shows a progress popup, and retries test_inverter until it returns 0, letting
 * the user pick a device in between. It then reads each row's checkbox, SN label, ID picker and
 * section picker into parallel lists, checked against the DC1's current IDs. If no checked ID
 * clashes, it writes two Modbus registers, sends the lists through InfoJSON_Control_Rs485, and
 * waits for the inverters. Settings.Connection_Page_State is 2 during the run and is set back to 0
 * after the try block finishes or its catch runs.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;

namespace Modbusbutton3
{
    public partial class DC1_Connection_InverterPage : ContentPage
    {
        /// <summary>
        /// As an async void event handler it cannot be awaited; failures inside the try are
        /// absorbed by the catch below.
        /// </summary>
        public async void Btn_Connect_Click(object sender, EventArgs e)
        {
            Settings.Connection_Page_State = 2;
            try
            {
                // loading.IsRunning serves as the busy flag, so a tap during a run only shows a
                // notice.
                if (loading.IsRunning)
                    await DisplayAlert(Lang_Display[0], "", "ok");
                else
                {
                    // The RS485 buttons stay disabled for the whole run and are re-enabled on each
                    // exit: the ID clash return, normal completion and the catch.
                    Btn_AutoID_rs485.IsEnabled = false;
                    Btn_Search_485.IsEnabled = false;
                    Btn_set_rs485.IsEnabled = false;
                    loading.IsVisible = false;
                    loading.IsRunning = true;
                    All_Inverter_Back = false;
                    Connect_CountDown = 0;
                    Running_UI.Is_Running_Text = Lang_Output[30] + "...";
                    await Navigation.PushPopupAsync(new Running_UI(), true);

                    Connect_Status.Text = Lang_Output[30] + "...";
                    count_total_sn = 0;

                    // A nonzero result means no inverter was reached; the loop has no retry limit
                    // and polls Is_Selecting_Device once a second until the picker popup clears
                    // it.
                    while (await test_inverter() != 0)
                    {
                        await DisplayAlert("", Lang_Display[5], "ok");  //'Failed!You have no inverter Connected'
                        WiFi_Control_Center.Scan_Target = 1;
                        await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);    //load pop
                        while (WiFi_Control_Center.Is_Selecting_Device)
                            await Task.Delay(TimeSpan.FromSeconds(1));
                    }

                    string SN_List = "", ID_List = "", SECTION_List = "", OLD_ID_List = "";
                    Task.Delay(3000).Wait();
                    // Counts the leading nonzero entries of check_con and stops at the first zero,
                    // e.g. {5,3,0,7,…} gives 2; this count sets the wait after sending.
                    for (int i = 1; i <= 32; i++)
                    {
                        if (rs485_data.check_con[i - 1] == 0)
                            break;

                        count_total_sn += 1;
                    }

                    List<string> check_connection = new List<string>();
                    List<int> show_inv_num = new List<int>();
                    List<int> ID_Num_List = new List<int>();
                    List<int> SECTION_Num_List = new List<int>();
                    SN_List = ""; ID_List = ""; SECTION_List = "";
                    // Index q-1 of the BitArray matches CheckBox q.
                    var checkpoints = new BitArray(new bool[]                                          //CheckBox Point
                            {
                                CheckBox1.IsChecked, CheckBox2.IsChecked, CheckBox3.IsChecked, CheckBox4.IsChecked, CheckBox5.IsChecked,
                                CheckBox6.IsChecked, CheckBox7.IsChecked, CheckBox8.IsChecked, CheckBox9.IsChecked, CheckBox10.IsChecked,
                                CheckBox11.IsChecked, CheckBox12.IsChecked, CheckBox13.IsChecked, CheckBox14.IsChecked, CheckBox15.IsChecked,
                                CheckBox16.IsChecked, CheckBox17.IsChecked, CheckBox18.IsChecked, CheckBox19.IsChecked, CheckBox20.IsChecked,
                                CheckBox21.IsChecked, CheckBox22.IsChecked, CheckBox23.IsChecked, CheckBox24.IsChecked, CheckBox25.IsChecked,
                                CheckBox26.IsChecked, CheckBox27.IsChecked, CheckBox28.IsChecked, CheckBox29.IsChecked, CheckBox30.IsChecked,
                                CheckBox31.IsChecked, CheckBox32.IsChecked
                            });
                    ToBitString(checkpoints);

                    // Each row q adds one entry at index q-1 to every list, so the lists stay
                    // aligned by row.
                    for (int q = 1; q <= 32; q++)  //max 32 inverter
                    {
                        if (checkpoints[q - 1] == true)
                            show_inv_num.Add(1);
                        else
                            show_inv_num.Add(0);

                        Label lbl_sn = (Label)StackStart.FindByName(SN_Name + q);

                        // A null label text becomes "", so check_connection holds no nulls.
                        if (string.IsNullOrEmpty(lbl_sn.Text))
                            lbl_sn.Text = "";

                        check_connection.Add(lbl_sn.Text);

                        Picker pk_id = (Picker)StackStart.FindByName(ID_Name + q);
                        // Items[SelectedIndex] with no selection (-1) throws, which ends the run
                        // through the catch.
                        ID_Num_List.Add(Convert.ToInt32(pk_id.Items[pk_id.SelectedIndex]));

                        Picker pk_sec = (Picker)StackStart.FindByName(SECTION_Name + q);
                        SECTION_Num_List.Add(Convert.ToInt32(pk_sec.Items[pk_sec.SelectedIndex]));
                        
                        int tic = 0;
                        // The DC1 info is fetched again for every row, so one run makes up to 32
                        // requests.
                        wifi_data = await Get_Request_WiFi_Info("all_info_wifi", Global.DC1_IP);

                        // Only checked rows are tested; if a checked row's ID is already in
                        // wifi_data.id, the run stops before any Modbus write or JSON send.
                        if (wifi_data.id.Contains(Convert.ToInt32(pk_id.Items[pk_id.SelectedIndex])) && show_inv_num[q - 1] == 1)
                        {
                            if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count != 0)
                            {
                                await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(false);
                            }
                            loading.IsRunning = false;
                            Btn_AutoID_rs485.IsEnabled = true;
                            Btn_Search_485.IsEnabled = true;
                            Btn_set_rs485.IsEnabled = true;
                            // With tic set to 2 here, the branch below shows Lang_Display[7].
                            tic = 2;    // tic 1 for modbustcp, tic 2 for 485
                            Connect_Status.Text = "";

                            if (tic == 1)
                                await DisplayAlert("", Lang_Display[6], "ok");
                            else if (tic == 2)
                                await DisplayAlert("", Lang_Display[7], "ok");
                            else if (tic == 3)
                                await DisplayAlert("", Lang_Display[8], "ok");
                            return;
                        }
                        else
                        {
                            pk_id = null;
                        }
                    }

                    // Each entry is followed by a comma, so IDs 1 and 2 give "1,2,".
                    foreach (string stuff in check_connection)   //list to string
                        SN_List = SN_List + stuff + ",";

                    // old_id_list is a field of the page, not filled in this method.
                    foreach (int stuff in old_id_list)           //list to string
                        OLD_ID_List = OLD_ID_List + stuff.ToString() + ",";

                    foreach (int stuff in ID_Num_List)           //list to string
                        ID_List = ID_List + stuff.ToString() + ",";

                    foreach (int stuff in SECTION_Num_List)      //list to string
                        SECTION_List = SECTION_List + stuff.ToString() + ",";

                    Modbus modbus = new Modbus();
                    // Function code 6 writes a single register; the zero-based picker index is
                    // shifted by one, so index 1 writes 2, and the block is written before the
                    // command to 101.
                    modbus.RecieveAndCheckd(1, 6, 132, (ushort)(Block_picker.SelectedIndex + 1)); //132,Block  d2 ex:2
                    modbus.RecieveAndCheckd(1, 6, 101, 1); //101,write command             //copy True to all inverter

                    // The five row lists go to the DC1 together, so they must keep equal length
                    // and row order.
                    await InfoJSON_Control_Rs485(Global.DC1_IP, check_connection, show_inv_num, old_id_list, ID_Num_List, SECTION_Num_List);
                    // The wait follows count_total_sn from check_con, not the number of checked
                    // rows; 3 inverters give 18 s.
                    await Task.Delay(count_total_sn * 6000);    //wait 6s per inverter
                    Running_UI.Is_Running_Text = Lang_Output[23] + "!";
                    Connect_Status.Text = Lang_Output[23] + "!";
                    int number_of_checked_inv = 0;

                    for(int i=0;i<show_inv_num.Count;i++)
                    {
                        if(show_inv_num[i] == 1)
                            number_of_checked_inv++;
                    }

                    // The global total is added to, so it grows with each successful run.
                    Global.DC1_Connection_Inv_Num += number_of_checked_inv;
                    // In the first-install registration flow the page hides its setup buttons and
                    // moves on to the next screen.
                    if (Settings.First_INSTALL > 0 && Global.Enter_From_Registeration == true)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                        Btn_set_WiFi.IsVisible = false;
                        Btn_set_rs485.IsVisible = false;
                        if (CheckBox_RetroFit.IsChecked)
                            Global.Selected_RetroFit = true;
                        if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count != 0)
                        {
                            await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(false);
                        }

                        // Button_DC1_Connect is skipped only when quick setting asked for the
                        // cloud and WantToCloud is nonzero.
                        if (!Global.Enter_From_QuickSetting_WantToCloud || Global.WantToCloud == 0)//WantToCloud 0: no cloud
                        {
                            await Button_DC1_Connect(this, EventArgs.Empty);
                        }
                        // Replacing MainPage discards the current navigation stack; Plant_Type
                        // above 1 leads to the meter page.
                        if (Global.Plant_Type > 1)
                            Application.Current.MainPage = new NavigationPage(new MeterStatusPage());
                        else
                            Application.Current.MainPage = new NavigationPage(new DC1_CountrySetPage());
                    }
                    else
                    {
                        // Outside registration only the progress popup closes and the user stays
                        // on this page.
                        if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count != 0)
                        {
                            await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(false);
                        }
                    }

                    loading.IsRunning = false;
                    Btn_AutoID_rs485.IsEnabled = true;
                    Btn_Search_485.IsEnabled = true;
                    Btn_set_rs485.IsEnabled = true;

                    SN_List = null;
                    ID_List = null;
                    SECTION_List = null;
                    OLD_ID_List = null;
                    check_connection = null;
                    show_inv_num = null;
                    ID_Num_List = null;
                    SECTION_Num_List = null;
                    checkpoints = null;
                }
            }
            catch (Exception)
            {
                // The error is not shown; only the top popup is closed and the controls are
                // restored.
                if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count != 0)
                {
                    await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(false);
                }

                loading.IsRunning = false;
                Btn_AutoID_rs485.IsEnabled = true;
                Btn_Search_485.IsEnabled = true;
                Btn_set_rs485.IsEnabled = true;
            }
            // The ID clash return leaves the method before this line.
            Settings.Connection_Page_State = 0;
        }
    }
}
