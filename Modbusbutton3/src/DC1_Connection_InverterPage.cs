/*
 * Handles the scan button on the inverter connection page: it asks the device at Global.DC1_IP to
 * search for RS-485 units, Wi-Fi units or both, polls until the search finishes, then fills the
 * matching numbered rows of controls from the returned lists. The loading spinner works as a busy
 * flag for the whole run. The RS-485 pass runs before the Wi-Fi pass, and each pass first resets
 * the other one's section. Controls are looked up by a name prefix plus a 1-based row number.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Modbusbutton3
{
    public partial class DC1_Connection_InverterPage : ContentPage
    {
        private async void scan_bt_click(object sender, EventArgs args)
        {
            try
            {
                // A running spinner means an earlier scan is still awaiting, so a second tap only
                // shows an alert and starts no new scan.
                if (loading.IsRunning) await DisplayAlert(Lang_Display[0], "", "ok");
                else
                {
                    // This is set before the first await, so taps that arrive while this scan is
                    // suspended are turned away by the check above.
                    loading.IsRunning = true;

                    // 如果CheckBox有被勾選
                    if (CheckBox_rs485.IsChecked)
                    {
                        Reset_Btn_Fresh();    //先關閉wifi畫面

                        count_total_sn = 0;

                        // The result of this first call is what later decides whether RS-485 rows
                        // are filled. The status polls below only decide when waiting stops.
                        response search = await Reconnectioninfo("search_rs485", Global.DC1_IP);

                        // This alert is not awaited, so the fixed wait below starts while it is
                        // still on screen.
                        DisplayAlert("", Lang_Display[1], "ok");

                        // This is a fixed wait of about 50 seconds with no device checks. The
                        // three dot lengths rotate with i % 3, so the text looks animated.
                        for (int i = 0; i < 50; i++)
                        {
                            if (i % 3 == 0) Connect_Status.Text = Lang_Output[18] + "...";
                            if (i % 3 == 1) Connect_Status.Text = Lang_Output[18] + "......";
                            if (i % 3 == 2) Connect_Status.Text = Lang_Output[18] + ".........";

                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }

                        // This polls the search status at most five times, 5 seconds apart. A
                        // status of 0 ends the wait early with a done alert.
                        for (int i = 1; i <= 5; i++)
                        {
                            if (i == 1) Connect_Status.Text = Lang_Output[19] + ".";
                            if (i == 2) Connect_Status.Text = Lang_Output[19] + "..";
                            if (i == 3) Connect_Status.Text = Lang_Output[19] + "...";
                            if (i == 4) Connect_Status.Text = Lang_Output[19] + "....";
                            if (i == 5) Connect_Status.Text = Lang_Output[19] + "....";

                            response status = await Reconnectioninfo("rs485_search_status", Global.DC1_IP);

                            if (status.res[0] == 0)
                            {
                                await DisplayAlert("", Lang_Display[22], "ok");
                                Connect_Status.Text = Lang_Output[20];

                                break;
                            }

                            await Task.Delay(5000);
                        }

                        {
                            if (search.res[0] == 0)
                            {
                                RS485_Info rs485_data = await Get_Request_RS485_Info("all_info_rs485", Global.DC1_IP);

                                this.rs485_data = rs485_data;

                                // The count stops at the first zero check_con entry, so only the
                                // rows before it are used, up to 32. For example, entries 1, 1, 0
                                // give count_total_sn = 2.
                                for (int i = 1; i <= 32; i++)
                                {
                                    if (rs485_data.check_con[i - 1] == 0) break;
                                    count_total_sn++;
                                }

                                for (int i = 1; i <= count_total_sn; i++)
                                {
                                    this.StackStart.FindByName<CheckBox>(CheckBox_Name + i).IsEnabled = true;
                                    CheckBox checkbox = this.StackStart.FindByName<CheckBox>(CheckBox_Name + i);

                                    // Every row reached here had a non-zero check_con in the
                                    // counting loop, so its checkbox ends up checked.
                                    if (rs485_data.check_con[i - 1] != 0) checkbox.IsChecked = true; else checkbox.IsChecked = false;

                                    Label label = this.StackStart.FindByName<Label>(SN_Name + i);

                                    label.Text = rs485_data.sn[i - 1];

                                    // Blue marks a unit whose con_status is non-zero. Gray marks
                                    // one whose con_status is zero.
                                    if (rs485_data.con_status[i - 1] != 0) label.TextColor = Color.Blue;
                                    else label.TextColor = Color.Gray;

                                    Picker picker = this.StackStart.FindByName<Picker>(ID_Name + i);
                                    // Device IDs are 1-based, while the picker index is 0-based.
                                    // An id of 3 selects index 2. An id of 0 gives -1, which
                                    // leaves the picker with no selection.
                                    picker.SelectedIndex = (Convert.ToByte(rs485_data.id[i - 1]) - 1);
                                }

                                // This keeps the IDs as they were read, so picker changes made
                                // later can be compared with them.
                                old_id_list = rs485_data.id;

                                for (int i = 1; i <= count_total_sn; i++)
                                {
                                    this.StackStart.FindByName<StackLayout>(Stack_Name + i).IsVisible = true;
                                    this.StackStart.FindByName<Label>(Label_Name + i).IsVisible = true;
                                    this.StackStart.FindByName<CheckBox>(CheckBox_Name + i).IsVisible = true;
                                    this.StackStart.FindByName<Label>(SN_Name + i).IsVisible = true;
                                    this.StackStart.FindByName<Picker>(ID_Name + i).IsVisible = true;
                                    this.StackStart.FindByName<Picker>(SECTION_Name + i).IsVisible = true;
                                }
                            }
                            else
                            {
                                // This branch runs when the first search request returned a
                                // non-zero result, even if the status polls ended normally.
                                Connect_Status.Text = Lang_Output[21];  // "Connect fail."
                                await DisplayAlert(Lang_Display[2], "", "ok");
                            }
                        }

                        search = null;
                    }
                    else
                    {
                        // 關閉"掃描RS-485設備開關"
                        for (int i = 1; i <= 32; i++)
                        {
                            // With RS-485 unticked, all 32 RS-485 row checkboxes are disabled.
                            this.StackStart.FindByName<CheckBox>(CheckBox_Name + i).IsEnabled = false;
                        }
                    }

                    if (CheckBox_WiFi.IsChecked)
                    {
                        Close_All_485_UI();     //先關閉485畫面

                        await Reconnectioninfo("search_wifi", Global.DC1_IP);
                        await DisplayAlert(Lang_Display[3], "", "ok");

                        #region Wifi波型錯誤
                        // Each of the 20 Wi-Fi rows is cleared before new results arrive, so
                        // values from an earlier scan don't stay on screen.
                        for (int i = 1; i <= 20; i++)
                        {
                            // 新增時清除
                            Label _wifi_sn = this.StackStart.FindByName<Label>(Wifi_SN_Name + i);
                            _wifi_sn.Text = "";
                            _wifi_sn.TextColor = Color.Gray;
                            this.StackStart.FindByName<CheckBox>(Wifi_CheckBox_Name + i).IsChecked = false;
                            Picker _picker = this.StackStart.FindByName<Picker>(Wifi_ID_Name + i);

                            _picker.Items.Clear();
                            // The picker is rebuilt with "1" to "250", so index p - 1 holds the
                            // text of p.
                            for (int p = 1; p <= 250; p++)
                            {
                                _picker.Items.Add(p.ToString());
                            }
                        }
                        #endregion

                        // The loop makes up to five status polls, 5 seconds apart. Reaching i == 6
                        // means none of them returned 0, so a timeout alert is shown. The info
                        // request below is still sent either way.
                        for (int i = 1; i <= 6; i++)
                        {
                            if (i == 6)
                            {
                                await DisplayAlert(Lang_Display[4], "", "ok");
                                break;
                            }

                            response status = await Reconnectioninfo("wifi_search_status", Global.DC1_IP);
                            if (status.res[0] == 0)
                            {
                                break;
                            }
                            await Task.Delay(5000);
                        }

                        WiFi_Info_Search wifi_info = await Get_Request_WiFi_Info_Search("all_info_wifi_search", Global.DC1_IP);

                        int Wifi_count_total_sn = 0;
                        for (int i = 1; i <= 20; i++)
                        {
                            // The counter goes up before the check, and the check reads sn[i], not
                            // sn[i - 1]. For example, if sn[1] is the first empty entry, the loop
                            // stops at i = 1 with a count of 1. If no entry through sn[20] is
                            // empty, the count is 20.
                            Wifi_count_total_sn = Wifi_count_total_sn + 1;

                            if (wifi_info.sn[i] == null || wifi_info.sn[i] == "") break;
                        }

                        // 刷新畫面
                        for (int i = 1; i <= Wifi_count_total_sn; i++)
                        {
                            this.StackStart.FindByName<StackLayout>(Wifi_Stack_Name + i).IsVisible = true;
                            this.StackStart.FindByName<Label>(Wifi_Label_Name + i).IsVisible = true;
                            this.StackStart.FindByName<CheckBox>(Wifi_CheckBox_Name + i).IsVisible = true;
                            this.StackStart.FindByName<Entry>(Wifi_PW_Name + i).IsVisible = true;
                            this.StackStart.FindByName<Picker>(Wifi_ID_Name + i).IsVisible = true;
                            this.StackStart.FindByName<Picker>(Wifi_SECTION_Name + i).IsVisible = true;
                            this.StackStart.FindByName<CheckBox>(Wifi_CheckBox_Name + i).IsEnabled = true;

                            Label label = this.StackStart.FindByName<Label>(Wifi_SN_Name + i);
                            // Row i shows sn[i - 1], so row 1 holds the first serial.
                            label.Text = wifi_info.sn[i - 1];
                            label.IsVisible = true;
                        }
                    }
                    else
                    {
                        // With Wi-Fi unticked, only the first 10 Wi-Fi row checkboxes are
                        // disabled.
                        for (int i = 1; i <= 10; i++)
                        {
                            this.StackStart.FindByName<CheckBox>(Wifi_CheckBox_Name + i).IsEnabled = false;
                        }
                    }
                    // Clearing the busy flag here lets the next tap start a new scan.
                    loading.IsRunning = false;
                }
            }
            catch (Exception)
            {
                // Any exception ends the scan silently. The flag is cleared so the button doesn't
                // stay locked, and the rows keep whatever state they reached.
                loading.IsRunning = false;
            }
        }
    }
}
