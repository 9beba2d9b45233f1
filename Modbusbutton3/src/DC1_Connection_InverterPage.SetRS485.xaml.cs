/*
 * Runs the RS485 auto-ID flow behind a button on the inverter connection page. The handler first
 * makes sure an inverter is reachable, sending the user through the WiFi device picker until one
 * is. It then starts an auto-ID run on the DC1 device and polls its search status. Once the run
 * ends, it fills up to 32 on-screen rows with the serial numbers, states and addresses it gets
 * back. Last, it proposes fresh addresses that avoid those already used on the WiFi side. The
 * page-level fields count_total_sn, rs485_data, old_id_list and wifi_data carry these results to
 * the rest of the page.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Plugin.Geolocator;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC1_Connection_InverterPage : ContentPage
    {




        async void Btn_set_rs485_Click(object sender, EventArgs e)
        {
            try
            {
                // The spinner doubles as a busy flag, so a second tap while any request runs only
                // shows a message.
                if (loading.IsRunning)
                {
                    await DisplayAlert(Lang_Display[0], "", "ok");
                    return;
                }

                // Btn_set_rs485 stays disabled on every exit except the success branch that
                // enables it again further down, including the catch.
                Btn_AutoID_rs485.IsEnabled = false;
                Btn_Search_485.IsEnabled = false;
                Btn_set_rs485.IsEnabled = false;
                loading.IsRunning = true;

                // With RS485 unchecked, only the row checkboxes are greyed out; the flow then
                // drops to the common tail that re-enables the other two buttons.
                if (!CheckBox_rs485.IsChecked)
                {
                    for (int i = 1; i <= 32; i++)
                    {
                        StackStart.FindByName<CheckBox>(CheckBox_Name + i.ToString()).IsEnabled = false;
                    }
                }
                else
                {
                    // Repeats until test_inverter returns 0; the only way forward is for the user
                    // to pick a reachable device in the popup, which this loop waits on by polling
                    // Is_Selecting_Device once a second.
                    while (await test_inverter() != 0)
                    {
                        await DisplayAlert("", Lang_Display[5], "ok");

                        WiFi_Control_Center.Scan_Target = 1;
                        await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
                        while (WiFi_Control_Center.Is_Selecting_Device)
                        {
                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }
                    }

                    count_total_sn = 0;
                    // The requested inverter count is sent as the picker's text; with no
                    // selection, SelectedIndex is -1 and the indexer throws into the catch.
                    response recv = await app_response("rs485_auto_id", AutoID_picker.Items[AutoID_picker.SelectedIndex], Global.DC1_IP);

                    // Not awaited, so the polling below starts while the alert is still shown.
                    DisplayAlert("", Lang_Display[28], "ok");

                    // A status of 0 in the first 15 seconds counts as a failed run, not as a
                    // finished one.
                    for (int i = 1; i <= 15; i++)
                    {
                        response status = await Reconnectioninfo("rs485_search_status", Global.DC1_IP);
                        if (status.res[0] == 0)
                        {
                            DisplayAlert("", Lang_Display[29], "ok");
                            loading.IsRunning = false;
                            Btn_AutoID_rs485.IsEnabled = true;
                            Btn_Search_485.IsEnabled = true;
                            return;
                        }
                        await Task.Delay(1000);
                    }
                    await Task.Delay(10000);
                    // After the 10-second pause, pass 80 gives up before its status is looked at,
                    // so at most 79 status checks decide success; a 0 breaks out to the result
                    // handling.
                    for (int i = 1; i <= 125; i++)
                    {
                        response status = await Reconnectioninfo("rs485_search_status", Global.DC1_IP);
                        if (i == 80)
                        {
                            DisplayAlert("", Lang_Display[30], "ok");
                            Btn_AutoID_rs485.IsEnabled = true;
                            Btn_Search_485.IsEnabled = true;
                            loading.IsRunning = false;
                            return;
                        }
                        if (status.res[0] == 0)
                        {
                            break;
                        }
                        await Task.Delay(1000);
                    }
                    if (recv.res[0] == 0)
                    {
                        RS485_Info response = await Get_Request_RS485_Info("all_info_rs485_search", Global.DC1_IP);
                        rs485_data = response;
                        // Counts only the leading run of non-zero con_status entries; for example
                        // [1,2,0,1] gives 2, and later entries are ignored.
                        for (int i = 1; i <= 32; i++)
                        {
                            if (rs485_data.con_status[i - 1] == 0)
                            {
                                break;
                            }
                            else
                            {
                                count_total_sn++;
                            }
                        }
                        if (count_total_sn > 0)
                        {
                            // The found count must equal the number chosen in the picker, compared
                            // as text, for example "3" against "3".
                            if (count_total_sn.ToString() != AutoID_picker.Items[AutoID_picker.SelectedIndex])
                            {
                                await DisplayAlert("", Lang_Display[31], "ok");

                                Btn_AutoID_rs485.IsEnabled = true;
                                Btn_Search_485.IsEnabled = true;
                                loading.IsRunning = false;
                                return;
                            }
                            else
                            {
                                Btn_set_rs485.IsEnabled = true;
                            }
                        }
                        else
                        {
                            await DisplayAlert("", Lang_Display[32], "ok");

                            Btn_AutoID_rs485.IsEnabled = true;
                            Btn_Search_485.IsEnabled = true;
                            loading.IsRunning = false;
                            return;
                        }

                        DisplayAlert("", Lang_Display[33], "ok");

                        // Each found row takes its state from the same index in rs485_data:
                        // check_con of 1 ticks the box, and only con_status of 1 shows blue, so a
                        // non-zero value other than 1 counts toward the total but shows grey.
                        for (int i = 1; i <= count_total_sn; i++)
                        {
                            StackStart.FindByName<CheckBox>(CheckBox_Name + i.ToString()).IsEnabled = true;
                            CheckBox gg = StackStart.FindByName<CheckBox>(CheckBox_Name + i.ToString());
                            if (rs485_data.check_con[i - 1] == 1)
                            {
                                gg.IsChecked = true;
                            }
                            else
                            {
                                gg.IsChecked = false;
                            }
                            Label sn = StackStart.FindByName<Label>(SN_Name + i.ToString());
                            sn.Text = rs485_data.sn[i - 1];
                            if (rs485_data.con_status[i - 1] == 1)
                            {
                                sn.TextColor = Color.Blue;
                            }
                            else
                            {
                                sn.TextColor = Color.Gray;
                            }
                            Picker id = StackStart.FindByName<Picker>(ID_Name + i.ToString());
                            // The picker holds the free addresses as text, so the address is found by
                            // its text.
                            id.SelectedIndex = id.Items.IndexOf(rs485_data.id[i - 1].ToString());

                        }
                        // Keeps the addresses the device reported so that later steps can compare
                        // them with what the user picks.
                        old_id_list = rs485_data.id;

                        for (int i = 1; i <= count_total_sn; i++)
                        {
                            StackStart.FindByName<StackLayout>(Stack_Name + i.ToString()).IsVisible = true;
                            StackStart.FindByName<Label>(Label_Name + i.ToString()).IsVisible = true;
                            StackStart.FindByName<CheckBox>(CheckBox_Name + i.ToString()).IsVisible = true;
                            StackStart.FindByName<Label>(SN_Name + i.ToString()).IsVisible = true;
                            StackStart.FindByName<Picker>(ID_Name + i.ToString()).IsVisible = true;
                            StackStart.FindByName<Picker>(SECTION_Name + i.ToString()).IsVisible = true;
                        }

                        WiFi_Info response_wifi = await Get_Request_WiFi_Info("all_info_wifi", Global.DC1_IP);
                        wifi_data = response_wifi;
                        // Hands out addresses in rising order, skipping any in wifi_data.id, and
                        // overrides the picker values set from rs485_data above. For example, with
                        // WiFi ids {1,2,4} and two rows, row 1 gets 3 and row 2 gets 5.
                        int predict_next_id = 1;

                        for (int i = 1; i <= count_total_sn; i++)
                        {
                            Picker id = StackStart.FindByName<Picker>(ID_Name + i.ToString());
                            // d and predict_next_id rise together, so the search stops at 32; if
                            // nothing is free by then, the row keeps its earlier selection.
                            for (int d = predict_next_id; d <= 32; d++)
                            {
                                if (!wifi_data.id.Contains(predict_next_id))
                                {
                                    // IndexOf gives -1 when the address is not in the picker's
                                    // list, which leaves the picker with no selection.
                                    id.SelectedIndex = id.Items.IndexOf(predict_next_id.ToString());
                                    predict_next_id += 1;
                                    break;
                                }
                                else
                                {
                                    predict_next_id += 1;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A non-zero result from the auto-ID request skips all row updates.
                        await DisplayAlert("", Lang_Output[21], "ok");
                    }
                    recv = null;
                }

                Btn_AutoID_rs485.IsEnabled = true;
                Btn_Search_485.IsEnabled = true;
                loading.IsRunning = false;
            }
            catch (Exception)
            {
                // Any failure, such as a null or short response array, quietly restores the
                // buttons and spinner and shows no message.
                Btn_AutoID_rs485.IsEnabled = true;
                Btn_Search_485.IsEnabled = true;
                loading.IsRunning = false;
                return;
            }
        }
    }
}
