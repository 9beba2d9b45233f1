/*
 * Runs the search for new inverters on a DC1 device over either RS485 or WiFi, depending on which
 * checkbox is ticked. It first makes sure the device answers, reopening a device-selection popup
 * until it does. It then sends a search command and polls the change status until it reads 2. It
 * fetches the list of new inverters and the current inverter info, and fills the named rows of the
 * new and current inverter sections. Each exit path re-enables the search controls and stops the
 * loading indicator.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Modbusbutton3
{
    public partial class DC1_Change_Inverter : ContentPage
    {
        /// <summary>
        /// Async void event handler. Any exception thrown by the awaited calls or by a missing
        /// named control reaches the catch block below rather than the caller.
        /// </summary>
        private async void Btn_Search_Click(object sender, EventArgs e)
        {
            try
            {
                // The controls are locked before the first await, so a second tap cannot start a
                // parallel search while this one is awaiting.
                Reset_All_UI();
                loading.IsRunning = true;
                loading_text.IsVisible = true;
                loading_text.Text = Lang_Output[5];

                Btn_Change.IsEnabled = true;
                Btn_Search.IsEnabled = false;
                CheckBox_rs485.IsEnabled = false;
                CheckBox_WiFi.IsEnabled = false;

                // Repeats until the device check returns 0. Each failure shows an alert and opens
                // the selection popup. The loop then polls the popup's static Is_Selecting_Device
                // flag once a second, so the next check runs only after the selection is finished.
                while (await this.Check_Device_Number_RS485() != 0)
                {
                    await DisplayAlert("", Lang_Display[0], "ok");

                    WiFi_Control_Center.Scan_Target = 1;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());

                    while (WiFi_Control_Center.Is_Selecting_Device)
                        await Task.Delay(TimeSpan.FromSeconds(1));
                }

                if (CheckBox_rs485.IsChecked == true)
                {
                    Search_New_Inverter_Request New_Inv = Search_New_Inverter_No_Result;
                    Change_Inverter_Status ci_s = Change_Inverter_Status_No_Result;
                    Search_New_Inverter_RS485_Result nsn_r = Search_New_Inverter_RS485_No_Result;

                    New_Inv = await get_Search_New_Inverter("Search_New_SN", Global.DC1_IP);

                    // Any other first result value skips the whole search and falls through to the
                    // control reset at the end.
                    if (New_Inv.res[0] == 0)
                    {
                        ci_s = await get_Change_Inverter_Status("Change_Status", Global.DC1_IP);
                        // The status is polled every 3 seconds with no attempt limit. The serial
                        // list is only requested once the status reads 2.
                        while (ci_s.res != 2)
                        {
                            await Task.Delay(3000);
                            ci_s = await get_Change_Inverter_Status("Change_Status", Global.DC1_IP);
                        }

                        nsn_r = await get_Search_New_Inverter_RS485("New_SN_info", Global.DC1_IP);

                        // Zero new serials, or zero current inverters below, shows a message,
                        // restores the controls, disables Change, and returns early. The
                        // new-inverter rows stay hidden in both cases.
                        if (nsn_r.newsn.Count == 0)
                        {
                            await DisplayAlert("", Lang_Display[2], "ok");

                            Btn_Search.IsEnabled = true;
                            CheckBox_rs485.IsEnabled = true;
                            CheckBox_WiFi.IsEnabled = true;
                            Btn_Change.IsEnabled = false;

                            loading.IsRunning = false;
                            loading_text.IsVisible = false;
                            return;
                        }

                        // The count returned here bounds the loop over the current-inverter
                        // pickers further down.
                        byte cur_inv_count = await this.Load_CurInv_Info_RS485();
                        if (cur_inv_count == 0)
                        {
                            await DisplayAlert("", Lang_Display[3], "ok");

                            Btn_Search.IsEnabled = true;
                            CheckBox_rs485.IsEnabled = true;
                            CheckBox_WiFi.IsEnabled = true;
                            Btn_Change.IsEnabled = false;

                            loading.IsRunning = false;
                            loading_text.IsVisible = false;
                            return;
                        }

                        Label_New_Inv_Title.IsVisible = true;
                        Label_New_Inv_ID.IsVisible = true;
                        Label_New_Inv_SN.IsVisible = true;

                        // Row controls are named with a 1-based suffix, while the list is 0-based.
                        // For two serials, rows 1 and 2 receive newsn[0] and newsn[1]. If a name
                        // has no matching element, the cast yields null, and the resulting
                        // exception lands in the catch block.
                        for (int x = 1; x <= nsn_r.newsn.Count; x++)
                        {
                            (Stack_All_New_Inv_Section.FindByName<StackLayout>("Stack_New_Inv_" + x.ToString() + "_Section")).IsVisible = true;
                            var checkbox = (Stack_All_New_Inv_Section.FindByName("CheckBox_New_Inv_" + x.ToString())) as CheckBox;
                            checkbox.IsVisible = true;
                            checkbox.IsChecked = false;
                            (checkbox).IsEnabled = true;
                            (Stack_All_New_Inv_Section.FindByName<Label>("Label_New_Inv_Index_" + x.ToString())).IsVisible = true;
                            var label = (Stack_All_New_Inv_Section.FindByName("Label_New_Inv_SN_" + x.ToString())) as Label;
                            label.IsVisible = true;
                            label.Text = nsn_r.newsn[x - 1];
                        }

                        // With no missing IDs, the new rows stay visible but Change is disabled.
                        // There is no free slot in the current list to assign them to.
                        if (nsn_r.missid.Count == 0)
                        {
                            await DisplayAlert("", Lang_Display[4], "ok");

                            Btn_Search.IsEnabled = true;
                            CheckBox_rs485.IsEnabled = true;
                            CheckBox_WiFi.IsEnabled = true;
                            Btn_Change.IsEnabled = false;

                            loading.IsRunning = false;
                            loading_text.IsVisible = false;
                            return;
                        }

                        // A current-inverter row's checkbox is enabled when its picker's chosen ID
                        // appears in missid. The ID is the selected index plus one. For example,
                        // missid 3 matches a picker with SelectedIndex 2. Several pickers with the
                        // same ID are all enabled.
                        for (int y = 0; y < nsn_r.missid.Count; y++)
                        {
                            for (int x = 1; x <= cur_inv_count; x++)
                            {
                                Picker check = (Stack_All_Cur_Inv_Section.FindByName("Picker_Cur_Inv_ID_" + x.ToString())) as Picker;
                                if (nsn_r.missid[y] == (check.SelectedIndex + 1))
                                {
                                    (Stack_All_Cur_Inv_Section.FindByName<CheckBox>("CheckBox_Cur_Inv_" + x.ToString())).IsEnabled = true;
                                    Btn_Change.IsEnabled = true;
                                }
                            }
                        }
                    }

                }
                else if (CheckBox_WiFi.IsChecked == true)
                {
                    Search_New_Inverter_Request New_Inv = Search_New_Inverter_No_Result;
                    Change_Inverter_Status ci_s = Change_Inverter_Status_No_Result;
                    Search_New_Inverter_WiFi_Result nssid_r = Search_New_Inverter_WiFi_No_Result;

                    // This mirrors the RS485 path but uses the SSID commands. After the lists are
                    // shown, it does not compare missing IDs.
                    New_Inv = await get_Search_New_Inverter("Search_New_SSID", Global.DC1_IP);

                    if (New_Inv.res[0] == 0)
                    {
                        ci_s = await get_Change_Inverter_Status("Change_Status", Global.DC1_IP);
                        while (ci_s.res != 2)
                        {
                            await Task.Delay(3000);
                            ci_s = await get_Change_Inverter_Status("Change_Status", Global.DC1_IP);
                        }

                        nssid_r = await get_Search_New_Inverter_WiFi("New_SSID_info", Global.DC1_IP);

                        if (nssid_r.newssid.Count == 0)
                        {
                            await DisplayAlert("", Lang_Display[2], "ok");

                            Btn_Search.IsEnabled = true;
                            CheckBox_rs485.IsEnabled = true;
                            CheckBox_WiFi.IsEnabled = true;
                            Btn_Change.IsEnabled = false;

                            loading.IsRunning = false;
                            loading_text.IsVisible = false;
                            return;
                        }

                        // Unlike the RS485 path, the returned count is not kept. It only decides
                        // whether to abort.
                        if (await this.Load_CurInv_Info_WiFi() == 0)
                        {
                            await DisplayAlert("", Lang_Display[3], "ok");

                            Btn_Search.IsEnabled = true;
                            CheckBox_rs485.IsEnabled = true;
                            CheckBox_WiFi.IsEnabled = true;
                            Btn_Change.IsEnabled = false;

                            loading.IsRunning = false;
                            loading_text.IsVisible = false;
                            return;
                        }

                        // The WiFi rows also show a password column, so each row's entry is made
                        // visible and filled in the loop below.
                        Label_New_Inv_Title.IsVisible = true;
                        Label_New_Inv_ID.IsVisible = true;
                        Label_New_Inv_SN.IsVisible = true;
                        Label_New_Inv_Password.IsVisible = true;

                        for (int x = 1; x <= nssid_r.newssid.Count; x++)
                        {
                            (Stack_All_New_Inv_Section.FindByName<StackLayout>("Stack_New_Inv_" + x.ToString() + "_Section")).IsVisible = true;
                            var checkbox = (Stack_All_New_Inv_Section.FindByName("CheckBox_New_Inv_" + x.ToString())) as CheckBox;
                            checkbox.IsVisible = true;
                            checkbox.IsChecked = false;
                            (checkbox).IsEnabled = true;
                            (Stack_All_New_Inv_Section.FindByName<Label>("Label_New_Inv_Index_" + x.ToString())).IsVisible = true;
                            var label_sn = (Stack_All_New_Inv_Section.FindByName("Label_New_Inv_SN_" + x.ToString())) as Label;
                            label_sn.IsVisible = true;
                            label_sn.Text = nssid_r.newssid[x - 1];
                            var entry_pw = (Stack_All_New_Inv_Section.FindByName("Entry_New_Inv_PW_" + x.ToString())) as Entry;
                            entry_pw.IsVisible = true;
                            entry_pw.Text = "YOUR_INVERTER_PASSWORD";
                        }
                    }


                }
                // Normal completion reaches here, including when the search command was refused.
                // Btn_Change is left in whatever state the branch set.
                Btn_Search.IsEnabled = true;
                CheckBox_rs485.IsEnabled = true;
                CheckBox_WiFi.IsEnabled = true;
                loading.IsRunning = false;
                loading_text.IsVisible = false;
            }
            catch
            {
                // The catch block shows the same message as a failed device check. It restores the
                // search controls but leaves Btn_Change unchanged.
                await DisplayAlert("", Lang_Display[0], "ok");

                Btn_Search.IsEnabled = true;
                CheckBox_rs485.IsEnabled = true;
                CheckBox_WiFi.IsEnabled = true;
                loading.IsRunning = false;
                loading_text.IsVisible = false;
            }
        }
    }
}
