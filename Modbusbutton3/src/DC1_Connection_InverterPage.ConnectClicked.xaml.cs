/*
 * Runs the connect action: it checks that the inverter answers over Modbus, then sends the
 * selected RS485 and/or Wi-Fi slot settings to the device at Global.DC1_IP. The RS485 branch reads
 * 32 check boxes with their SN labels and ID and section pickers, posts them, waits 30 seconds and
 * finishes. The Wi-Fi branch first validates 20 slots, then posts them and polls until
 * All_Inverter_Back turns true or a countdown runs out. The loading indicator acts as a busy flag
 * shared across the whole flow, so only one run is active at a time. When the page was opened from
 * registration, success replaces the app's main page.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    public partial class DC1_Connection_InverterPage : ContentPage
    {
        /// <summary>
        /// Handles the connect button. Any exception thrown anywhere in the flow ends up in the
        /// catch at the bottom, which only stops the spinner, so the user gets no message for such
        /// failures.
        /// </summary>
        private async void connect_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A second tap while a run is in progress only shows an alert, so two runs cannot
                // overlap and share the page-level fields.
                if (loading.IsRunning)
                {
                    await DisplayAlert(Lang_Display[0],
                        "", "ok");
                    return;
                }

                loading.IsRunning = true;
                // All_Inverter_Back and Connect_CountDown are reset here because the Wi-Fi polling
                // loop below reads them to decide when to stop.
                All_Inverter_Back = false;
                Connect_CountDown = 0;
                Connect_Status.Text = Lang_Output[22]+"...";

                count_total_sn = 0;

                // Repeats until test_inverter returns 0, meaning its Modbus read did not throw.
                // Each failed attempt asks the user to pick a device and then tests again, so this
                // loop has no attempt limit.
                while (!(await test_inverter() == 0))
                {
                    await DisplayAlert("",
                      Lang_Display[5], "ok");
                    // Scan_Target is set before the popup is pushed so that WiFi_Control_Center
                    // sees it when it opens.
                    WiFi_Control_Center.Scan_Target = 1;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());
                    // PushPopupAsync returns once the popup is shown, not when it closes. The loop
                    // therefore polls Is_Selecting_Device once a second and only retests after the
                    // selection ends.
                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }
                {
                    string sn_list, check_list, id_list, section_list, rt_list;
                    sn_list = "";
                    check_list = "";
                    rt_list = "";
                    id_list = "";
                    section_list = "";

                    // The RS485 and Wi-Fi branches are independent; if both boxes are ticked, both
                    // run one after the other.
                    if (CheckBox_rs485.IsChecked)
                    {
                        await DisplayAlert("",
                           Lang_Display[23], "ok");
                        
                        // Same call shape as in test_inverter, but with 6 instead of 3 and a last
                        // argument of 1; the Wi-Fi branch passes 2 instead.
                        new Modbus().RecieveAndCheckd(1, 6, 101, 1);
                        // Wait() blocks the calling thread for 3 seconds rather than awaiting.
                        Task.Delay(3000).Wait();
                        int dd;
                        // Counts the leading non-zero entries of rs485_data.check_con and stops at
                        // the first zero. For example, [1,1,0,1,…] adds 2 to count_total_sn.
                        for (dd = 1; dd <= 32; dd++)
                        {
                            if (rs485_data.check_con[dd - 1] == 0)
                            {
                                break;
                            }

                            count_total_sn++;
                        }

                        List<string> SN_list = new List<string>();
                        List<int> check_con = new List<int>();
                        List<int> ID_list = new List<int>();
                        List<int> SECTION_list = new List<int>();
                       

                        sn_list = "";
                        rt_list = "";
                        id_list = "";
                        section_list = "";
                        // The order of the array sets the bit positions: index 0 is CheckBox1 and
                        // index 31 is CheckBox32, and the slot loop below reads them in that
                        // order.
                        BitArray checkarray = new BitArray(new bool[] { CheckBox1.IsChecked, CheckBox2.IsChecked, CheckBox3.IsChecked,
                            CheckBox4.IsChecked, CheckBox5.IsChecked, CheckBox6.IsChecked,
                            CheckBox7.IsChecked, CheckBox8.IsChecked, CheckBox9.IsChecked, CheckBox10.IsChecked, CheckBox11.IsChecked, CheckBox12.IsChecked,
                            CheckBox13.IsChecked, CheckBox14.IsChecked, CheckBox15.IsChecked, CheckBox16.IsChecked, CheckBox17.IsChecked, CheckBox18.IsChecked,
                            CheckBox19.IsChecked, CheckBox20.IsChecked, CheckBox21.IsChecked, CheckBox22.IsChecked, CheckBox23.IsChecked, CheckBox24.IsChecked,
                            CheckBox25.IsChecked, CheckBox26.IsChecked, CheckBox27.IsChecked, CheckBox28.IsChecked, CheckBox29.IsChecked, CheckBox30.IsChecked,
                            CheckBox31.IsChecked, CheckBox32.IsChecked});
                        rt_list = ToBitString(checkarray);
                        // Slots 1 to 32 map to control names built as prefix plus number, so
                        // SN_Name + "7" finds the seventh SN label. A missing control gives null,
                        // and the access that follows throws.
                        for (int ss = 1; ss <= 32; ss++)
                        {
                            if (checkarray[ss - 1] == true)
                            {
                                check_con.Add(1);
                            }
                            else
                            {
                                check_con.Add(0);
                            }


                            // Empty or null SN text is normalised to "", so SN_list always holds
                            // 32 non-null strings in slot order.
                            Label SN_t = StackStart.FindByName<Label>(SN_Name + ss.ToString());
                            if (string.IsNullOrEmpty(SN_t.Text))
                            {
                                SN_t.Text = "";
                            }
                            SN_list.Add(SN_t.Text);

                            Picker pick = StackStart.FindByName<Picker>(ID_Name + ss.ToString());
                            // All 32 ID and section pickers need a selection, even for unchecked
                            // slots. A SelectedIndex of -1 throws here and ends the run through
                            // the catch.
                            ID_list.Add(System.Convert.ToInt32(pick.Items[pick.SelectedIndex]));

                            Picker pick_section = StackStart.FindByName<Picker>(SECTION_Name + ss.ToString());
                            SECTION_list.Add(System.Convert.ToInt32(pick_section.Items[pick_section.SelectedIndex]));
                        }
                        // Each comma-joined string ends with a trailing comma. For example, SNs
                        // "A" and "B" give "A,B,".
                        foreach (string s in SN_list)
                        {
                            sn_list = sn_list + s + ",";
                        }
                        // check_list is built from the old_id_list field rather than from this
                        // page's check boxes.
                        foreach (int a in old_id_list)
                        {
                            check_list = check_list + a.ToString() + ",";
                        }

                        foreach (int c in ID_list)
                        {
                            id_list = id_list + c.ToString() + ",";
                        }

                        foreach (int d in SECTION_list)
                        {
                            section_list = section_list + d.ToString() + ",";
                        }

                        // All five lists are sent together; SN_list, check_con, ID_list and
                        // SECTION_list are aligned by slot index, with 32 entries each.
                        Connection_Info_RS485_Set_Resp response_set_rs485 = await InfoJSON_Control_Rs485(Global.DC1_IP, SN_list, check_con, old_id_list, ID_list, SECTION_list);

                        // A fixed 30-second wait stands in for a confirmation step in this branch;
                        // the status text then changes whatever the response holds.
                        await Task.Delay(TimeSpan.FromSeconds(30));
                        Connect_Status.Text = Lang_Output[23];
                        // Only the registration flow moves on from here. Otherwise the user stays
                        // on this page with the status text updated.
                        if (Global.Enter_From_Registeration)
                        {
                            Btn_set_WiFi.IsVisible = false;
                            Btn_set_rs485.IsVisible = false;
                            if (CheckBox_RetroFit.IsChecked)
                            {
                                Global.Selected_RetroFit = true;
                            }

                            // Assigning MainPage to a new NavigationPage replaces the whole
                            // navigation stack. Plant_Type 2 or higher goes to MeterStatusPage,
                            // and anything lower goes to DC1_CountrySetPage.
                            if (Global.Plant_Type > 1)
                            {
                                Application.Current.MainPage = new NavigationPage(new MeterStatusPage());
                            }
                            else
                            {
                                Application.Current.MainPage = new NavigationPage(new DC1_CountrySetPage());
                            }
                        }
                    }

                    // When Wi-Fi is also selected, the spinner stays on so that the Wi-Fi branch
                    // below keeps blocking new taps until it finishes.
                    if (!CheckBox_WiFi.IsChecked)
                    {
                        loading.IsRunning = false;
                    }

                    if (CheckBox_WiFi.IsChecked)
                    {
                        await DisplayAlert("",
                           Lang_Display[24], "ok");

                        new Modbus().RecieveAndCheckd(1, 6, 101, 2);
                        Task.Delay(3000).Wait();
                        section_list = "";
                        check_list = "";
                        rt_list = "";
                        sn_list = "";
                        id_list = "";
                        String password = "";

                        List<string> SN_list = new List<string>();
                        List<int> check_con = new List<int>();
                        List<int> Count = new List<int>();
                        List<string> PW_list = new List<string>();
                        List<int> ID_list = new List<int>();
                        List<int> SECTION_list = new List<int>();
                        // Wi-Fi uses 20 slots, and bit index ss - 1 corresponds to
                        // Wifi_CheckBox{ss}.
                        BitArray checkarray = new BitArray(new bool[]{Wifi_CheckBox1.IsChecked,Wifi_CheckBox2.IsChecked,Wifi_CheckBox3.IsChecked,Wifi_CheckBox4.IsChecked,Wifi_CheckBox5.IsChecked,Wifi_CheckBox6.IsChecked,Wifi_CheckBox7.IsChecked,Wifi_CheckBox8.IsChecked,Wifi_CheckBox9.IsChecked,
                       Wifi_CheckBox10.IsChecked,Wifi_CheckBox11.IsChecked,Wifi_CheckBox12.IsChecked,Wifi_CheckBox13.IsChecked,Wifi_CheckBox14.IsChecked,Wifi_CheckBox15.IsChecked,Wifi_CheckBox16.IsChecked,Wifi_CheckBox17.IsChecked,Wifi_CheckBox18.IsChecked,Wifi_CheckBox19.IsChecked,Wifi_CheckBox20.IsChecked});

                        // error_color records which check failed. It is 1 for a checked slot with
                        // no ID, 2 for an ID used twice among checked slots, and 3 for more than
                        // 10 checked slots.
                        bool noID = false;
                        int error_color = 0;
                        int check_count = 0; 
                        // These page fields are reallocated on every Wi-Fi run, so unchecked slots
                        // keep the defaults of false and 0.
                        save_index_id = new int[20];
                        save_index_check = new bool[20];
                        for (int ss = 1; ss <= 20; ss++)
                        {                    
                            // This check runs at the top of the next iteration. For example, with
                            // slots 1 to 11 checked, ss = 12 sees a count of 11 and stops with
                            // error 3.
                            if (check_count > 10)
                            {
                                noID = true;
                                error_color = 3;
                                break;
                            }

                            if (checkarray[ss - 1] == true)
                            {
                                check_count = check_count + 1;
                                // last_checked ends up as the highest checked slot seen before any
                                // break.
                                last_checked = ss;

                                Picker pick = StackStart.FindByName<Picker>(Wifi_ID_Name + ss.ToString());
                                if (pick.SelectedIndex < 0)
                                {
                                    noID = true;
                                    error_color = 1;
                                    break;
                                }
                                else
                                {
                                    // Here ID_list serves only to detect duplicates. For example,
                                    // slots 2 and 5 both set to ID 3 give error 2 when slot 5 is
                                    // reached.
                                    if (ID_list.Contains(System.Convert.ToInt32(pick.Items[pick.SelectedIndex])))
                                    {
                                        noID = true;
                                        error_color = 2;
                                        break;
                                    }
                                    else
                                    {
                                        ID_list.Add(System.Convert.ToInt32(pick.Items[pick.SelectedIndex]));
                                    }
                                }
                            }
                        }

                        // Covers an 11th check that lands on slot 20, where the loop ends before
                        // the top-of-loop test can run. For example, slots 10 to 20 checked gives
                        // a count of 11 here.
                        if (noID == false && check_count > 10)
                        {
                            noID = true;
                            error_color = 3;
                        }

                        // Cleared so the send loop can rebuild ID_list with only the checked
                        // slots. ff numbers those checked slots from 1 in order.
                        ID_list = new List<int>();
                        int ff = 1;

                        // Validation failures show one of three alerts and stop without sending
                        // anything to the device.
                        if (noID == true)
                        {
                            switch (error_color)
                            {
                                case 1:
                                    await DisplayAlert("",
                                      Lang_Display[6], "ok");
                                    break;
                                case 2:
                                    await DisplayAlert("",
                                      Lang_Display[7], "ok");
                                    break;
                                case 3:
                                    await DisplayAlert("",
                                      Lang_Display[8], "ok");
                                    break;
                            }
                            loading.IsRunning = false;
                        }
                        else
                        {
                            // Only checked slots are collected, so SN_list, PW_list, Count,
                            // ID_list and SECTION_list are compact. For example, checked slots 2,
                            // 5 and 9 fill index 0, 1 and 2 of each list.
                            for (int dd = 1; dd <= 20; dd++)
                            {
                                if (checkarray[dd - 1] == true)
                                {
                                    {
                                        if (checkarray[dd - 1] == true)
                                        {
                                            save_index_check[dd - 1] = true;
                                        }
                                        else
                                        {
                                            save_index_check[dd - 1] = false;
                                        }


                                        Label SN_t = StackStart.FindByName<Label>(Wifi_SN_Name + dd.ToString());
                                        if (string.IsNullOrEmpty(SN_t.Text))
                                        {
                                            SN_t.Text = "";
                                        }
                                        SN_list.Add(SN_t.Text);

                                        Entry PW_th = StackStart.FindByName<Entry>(Wifi_PW_Name + dd.ToString());
                                        if (string.IsNullOrEmpty(PW_th.Text))
                                        {
                                            PW_th.Text = "";
                                        }
                                        PW_list.Add(PW_th.Text);

                                        // Count holds positions 1..n, not slot numbers. Slots 2, 5
                                        // and 9 give [1,2,3] and a check_list of "1,2,3,".
                                        Count.Add(ff);
                                        ff = ff + 1;
                                        Picker pick = StackStart.FindByName<Picker>(Wifi_ID_Name + dd.ToString());
                                        // Validation has already made sure every checked slot has
                                        // an ID selected; the fallback to 0 keeps the lists
                                        // aligned if a selection is missing.
                                        if (pick.SelectedIndex >= 0)
                                        {
                                            save_index_id[dd - 1] = System.Convert.ToInt32(pick.Items[pick.SelectedIndex]);
                                            ID_list.Add(System.Convert.ToInt32(pick.Items[pick.SelectedIndex]));
                                        }
                                        else
                                        {
                                            save_index_id[dd - 1] = 0;
                                            ID_list.Add(0);
                                        }

                                        Picker pick_section = StackStart.FindByName<Picker>(Wifi_SECTION_Name + dd.ToString());
                                        // The section picker is not validated, so a checked slot
                                        // with no section selected throws here.
                                        SECTION_list.Add(System.Convert.ToInt32(pick_section.Items[pick_section.SelectedIndex]));
                                    }
                                }
                            }
                            rt_list = "";
                            // check_con always holds 10 entries: check_count ones followed by
                            // zeros. For example, 3 checked slots give "1,1,1,0,0,0,0,0,0,0,",
                            // whichever slots they are.
                            for (int dd = 1; dd <= check_count; dd++)
                            {
                                check_con.Add(1);
                                rt_list = rt_list + "1,";
                            }

                            for (int dd = 1; dd <= 10 - check_count; dd++)
                            {
                                check_con.Add(0);
                                rt_list = rt_list + "0,";
                            }
                            foreach (string s in SN_list)
                            {
                                sn_list = sn_list + s + ",";
                            }
                            foreach (string s in PW_list)
                            {
                                password = password + s + ",";
                            }

                            foreach (int a in Count)
                            {
                                check_list = check_list + a.ToString() + ",";
                            }

                            foreach (int c in ID_list)
                            {
                                id_list = id_list + c.ToString() + ",";
                            }
                            foreach (int d in SECTION_list)
                            {
                                section_list = section_list + d.ToString() + ",";
                            }

                          

                            // The call returns a JSON string, which is then deserialised into the
                            // response type.
                            Task<string> task3 = InfoJSON_Control_Wifi_Write(Global.DC1_IP, SN_list, check_con, Count, ID_list, SECTION_list, PW_list);
                            Connection_Info_Wifi_Set_Resp response_set_wifi = Newtonsoft.Json.JsonConvert.DeserializeObject<Connection_Info_Wifi_Set_Resp>(await task3);


                            // Each pass advances Connect_CountDown and refreshes the countdown
                            // display. The pass then either times out, finishes on
                            // All_Inverter_Back, or waits 3 seconds and tries again.
                            while (true)
                            {
                                // The counter wraps from 10000 back to 0 instead of growing
                                // without limit.
                                if (Connect_CountDown < 10000)
                                {
                                    Connect_CountDown = Connect_CountDown + 1;
                                }
                                else
                                {
                                    Connect_CountDown = 0;
                                }
                                Connect_Countdown();
                                // From 0, the 900th pass triggers the timeout after 899 waits of 3
                                // seconds, about 45 minutes, if nothing else changes
                                // Connect_CountDown.
                                if (Connect_CountDown == 900)
                                {
                                    DisplayAlert(Lang_Display[14], "", "ok");
                                    Task.Delay(3000).Wait();
                                    Connect_Status.Text = Lang_Display[14];
                                    loading.IsRunning = false;
                                    break;
                                }

                                {
                                    // All_Inverter_Back was reset to false when the run started,
                                    // and this loop only reads it. It ends only when the flag
                                    // turns true or the countdown reaches 900.
                                    if (All_Inverter_Back == true)
                                    {
                                        loading.IsRunning = false;
                                        Task.Delay(3000).Wait();
                                        Connect_Status.Text = Lang_Display[16];
                                        if (Global.Enter_From_Registeration)
                                        {
                                            Btn_set_WiFi.IsVisible = false;
                                            Btn_set_rs485.IsVisible = false;
                                            if (CheckBox_RetroFit.IsChecked)
                                            {
                                                Global.Selected_RetroFit = true;
                                            }

                                            if (Global.Plant_Type > 1)
                                            {
                                                Application.Current.MainPage = new NavigationPage(new MeterStatusPage());
                                            }
                                            else
                                            {
                                                Application.Current.MainPage = new NavigationPage(new DC1_CountrySetPage());
                                            }
                                        }
                                        break;
                                    }
                                    else
                                    {
                                        await Task.Delay(TimeSpan.FromSeconds(3));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception er)
            {
                // Clearing the busy flag lets the user tap connect again after any failure.
                loading.IsRunning = false;
            }
        }

        /// <summary>
        /// Returns 0 when the Modbus request and the decoding of its reply complete without an
        /// exception, and 1 otherwise; the decoded values are not used. There is no await inside,
        /// so the whole method runs synchronously on the caller's thread.
        /// </summary>
        private async Task<int> test_inverter()
        {
            try
            {
                Modbus modbus = new Modbus();
                // Uses the same first and third arguments as the setup calls in connect_Clicked,
                // with 3 as its second argument.
                modbus.RecieveAndCheckd(1, 3, 101, 1);
                modbus.bytetovalue(modbus.recievedata, 1);
                // Reaching this line only shows that neither call threw; the decoded content does
                // not affect the result.
                return 0;
            }
            catch (Exception r)
            {
                return 1;
            }
        }
    }
}
