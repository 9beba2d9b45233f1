/*
 * Drives the scan and download steps of the inverter firmware update page. The scan handler
 * repeats an inverter check, opening the Wi-Fi popup between tries, until it passes. When
 * Global.updateflag is set, it then resets the device rows, loads the model JSON, sorts it by ID,
 * reads each serial number over Modbus and fills the rows grouped by model. The download handler
 * clears updateflag, makes sure the internet is reachable, marks the DC1 link down and shows the
 * firmware type picker. Is_OnAppearing keeps scans from overlapping, and updateflag couples the
 * two handlers.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    public partial class DC1_InverterFWupdate : ContentPage
    {
        /// <summary>
        /// 這個是主要進入此頁面後會出現的畫面，
        /// 主要是先搜尋DC1的Wi-Fi熱點
        /// </summary>
        private async void DC1_Scan_Click(Object sender, EventArgs e)
        {
            // 檢查有無在切換DC1或還在處理OnAppearing
            if (Global.Switching_To_Cloud == true || Is_OnAppearing == true)
                return;

            // If a device-selection popup is already open, return so that a second popup is not
            // stacked on it.
            if (WiFi_Control_Center.Is_Selecting_Device)
                return;
            // Set before the first await so repeated taps return early; each exit below clears it
            // again.
            Is_OnAppearing = true;

            // 若讀到的DC1 Wi-Fi熱點為空list
            while (await Inv_Alive_Check() != 0)
            {
                // Any nonzero check result repeats the loop. The flag is raised before the popup
                // opens, so the wait below lasts until the flag is cleared, and then the check
                // runs again.
                WiFi_Control_Center.Is_Selecting_Device = true;
                await DisplayAlert("", Lang_Display[0], "OK");
                // The popup is built with no arguments, so its scan target is passed through this
                // static field and must be set first.
                WiFi_Control_Center.Scan_Target = 1;
                await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
                while (WiFi_Control_Center.Is_Selecting_Device)
                    await Task.Delay(TimeSpan.FromSeconds(1));
            }

            // 可以正常搜尋到多台DC1
            if (Global.updateflag)
            {
                // 先將SSID存入List、Model存入List
                try
                {
                    // Recreated on each scan so earlier results do not pile up; model_list and
                    // model_type_list grow together, and sn_list follows the sorted id_list order.
                    model_list = new System.Collections.Generic.List<string>();
                    model_type_list = new List<int>();
                    modelall_list = new System.Collections.Generic.List<string>();
                    sn_list = new System.Collections.Generic.List<string>();

                    // 先將所有UI不需顯示主體設定好不顯示
                    for (int index_1 = 1; index_1 <= 32; index_1++)
                    {
                        // Element names are built from a prefix field plus the index, so the XAML
                        // needs every named element for rows 1 to 32; a missing one makes
                        // FindByName return null and the exception ends up in the catch below.
                        StackStart.FindByName<StackLayout>(stack + index_1.ToString()).IsVisible = false;
                        CheckBox cb = StackStart.FindByName<CheckBox>(checkbox + index_1.ToString());
                        cb.IsChecked = false;
                        cb.IsEnabled = false;
                        StackStart.FindByName<Label>(invid + index_1.ToString()).Text = "";
                        StackStart.FindByName<Label>(invsn + index_1.ToString()).Text = "";
                        StackStart.FindByName<StackLayout>(stack_label + index_1.ToString()).IsVisible = false;
                        StackStart.FindByName<Label>(label + index_1.ToString()).Text = "";
                        StackStart.FindByName<StackLayout>(stack_update + index_1.ToString()).IsVisible = false;
                        Label StatusLabel = StackStart.FindByName<Label>(update_status + index_1.ToString());
                        StatusLabel.TextColor = Color.Brown;
                        StatusLabel.Text = Lang_Output[10];
                    }

                    // The five version rows are hidden the same way.
                    for (int index_2 = 1; index_2 <= 5; index_2++)
                    {
                        StackStart.FindByName<StackLayout>(stack_ver + index_2.ToString()).IsVisible = false;
                    }

                    // 禁止更新功能，直到擷取資料完畢
                    Inv_fw_update.IsEnabled = false;
                    // These stay disabled here; this method never re-enables them.
                    Button_Multi_Upgrade.IsEnabled = false;
                    stack_FWtype.IsVisible = false;

                    Modbus modbus = new Modbus();

                    string json_data = await Get_Grid_Model();
                    // The result is compared with the literal text "null". On a match the guard is
                    // cleared before returning so that a later scan can run.
                    if (string.Compare(json_data, "null") == 0)
                    {
                        await DisplayAlert("", Lang_Display[3], "OK");
                        Is_OnAppearing = false;
                        return;
                    }
                    else
                    {
                        // 以下為特規整合的模組
                        model_data = JsonConvert.DeserializeObject<Model_Info>(json_data);
                        // Bubble sort by ascending ID that swaps the model entries in step, so
                        // each ID keeps its model; e.g. IDs [3,1,2] with models [A,B,C] become
                        // [1,2,3] with [B,C,A].
                        for (int index_1 = 1; index_1 < model_data.id_list.Count; index_1++)
                            for (int index_2 = 1; index_2 <= model_data.id_list.Count - index_1; index_2++)
                                if (model_data.id_list[index_2] < model_data.id_list[index_2 - 1])
                                {
                                    int tmp_id = model_data.id_list[index_2];
                                    string tmp_model = model_data.model[index_2];
                                    model_data.id_list[index_2] = model_data.id_list[index_2 - 1];
                                    model_data.model[index_2] = model_data.model[index_2 - 1];
                                    model_data.id_list[index_2 - 1] = tmp_id;
                                    model_data.model[index_2 - 1] = tmp_model;
                                }
                        // For each sorted ID, the first time a model appears it is recorded with
                        // its type, and then that device's serial is read.
                        for (int index_1 = 0; index_1 < model_data.id_list.Count; index_1++)
                        {
                            if (model_list.Contains(model_data.model[index_1]) == false)
                            {
                                model_list.Add(model_data.model[index_1]);
                                model_type_list.Add(model_data.type[index_1]);
                            }
                            id = (ushort)model_data.id_list[index_1];
                            // Function 3 reads 12 registers from address 10135, which is 24 bytes,
                            // hence the 24-step loop below.
                            modbus.RecieveAndCheckd(id, 3, 10135, 12);
                            string tmp = "";
                            // Bytes from offset 9 are turned into characters until a zero byte or
                            // 24 characters; e.g. 'A','B',0 gives "AB".
                            for (int index_2 = 0; index_2 < 24; index_2++)
                            {
                                if (modbus.recievedata[index_2 + 9] == 0)
                                    break;
                                tmp += ASCII.Chr(modbus.recievedata[index_2 + 9]).ToString();
                            }
                            // The serial's index matches its ID in the sorted id_list, which the
                            // row fill below relies on.
                            sn_list.Add(tmp);
                        }
                        
                        // Show DCleak-type & its DCleak-device count
                        countcheck = 1;      // CheckBox count to which in the list of UI.
                        Model_CheckBox_Index_List.Clear();
                        // Each model gets a title row at the current countcheck, then one device
                        // row per matching ID; e.g. IDs 1 and 2 of model A and ID 3 of model B put
                        // title A at 1, devices at rows 1 and 2, title B at 3 and its device at
                        // row 3.
                        for (int number = 0; number < model_list.Count; number++)
                        {
                            // show this DC-type's title
                            StackStart.FindByName<StackLayout>(stack_label + countcheck.ToString()).IsVisible = true;
                            StackStart.FindByName<Label>(label + countcheck.ToString()).Text = model_list[number];
                            // show attached DCleak-device list
                            for (int index = 0; index < model_data.id_list.Count; index++)
                            {
                                if (model_list[number] == model_data.model[index])
                                {
                                    StackStart.FindByName<StackLayout>(stack + countcheck.ToString()).IsVisible = true;
                                    CheckBox cb_target = StackStart.FindByName<CheckBox>(checkbox + countcheck.ToString());
                                    cb_target.IsVisible = true;  // can see all checkboxes
                                    cb_target.IsEnabled = true;  // only targeting checkbox can be able to click on
                                    StackStart.FindByName<Label>(invid + countcheck.ToString()).Text = model_data.id_list[index].ToString();
                                    StackStart.FindByName<Label>(invsn + countcheck.ToString()).Text = sn_list[index].ToString();
                                    modelall_list.Add(model_list[number]);
                                    countcheck++;
                                }
                            }
                            // Stores the last checkbox row of each model group, [2,3] in the
                            // example above.
                            Model_CheckBox_Index_List.Add(countcheck - 1);
                        }
                        modbus = null;
                    }
                }
                catch
                {
                    // Any exception in the block gets the same message as a failed inverter check.
                    await DisplayAlert("", Lang_Display[0], "ok");
                }
            }
            Is_OnAppearing = false;
        }

        /// <summary>
        /// Entering FW update UI.
        /// </summary>
        private async void Download_Click(Object sender, EventArgs e)
        {
            // The spinner is shown and the button disabled while the internet check runs.
            loading_internet.IsVisible = true;
            loading_internet.IsRunning = true;
            Download_invfw.IsEnabled = false;
            // Cleared so that a scan started meanwhile skips the list rebuild; the catch sets it
            // back.
            Global.updateflag = false;

            try
            {
                // A nonzero result opens the popup with target 4. This method does not raise
                // Is_Selecting_Device itself, so the wait lasts only while the flag is set
                // elsewhere.
                if (await Internet_Check() != 0)
                {
                    await DisplayAlert("", Lang_Display[2], "ok");
                    WiFi_Control_Center.Scan_Target = 4;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
                    while (WiFi_Control_Center.Is_Selecting_Device)
                        await Task.Delay(TimeSpan.FromSeconds(1));
                }
                // After the DC1 link is marked down, the model names are refreshed and the
                // firmware type picker is shown.
                Global.Is_Connected_To_DC1 = false;
                ModelName_Update();
                stack_FWtype.IsVisible = true;
                Type_picker.IsVisible = true;
                Download_invfw.IsEnabled = true;
            }
            catch (Exception)
            {
                // On failure the button is re-enabled and updateflag restored so that scanning
                // rebuilds the list again; the picker stays hidden.
                Download_invfw.IsEnabled = true;
                Global.updateflag = true;
            }
            // The spinner is stopped on both the success and failure paths.
            loading_internet.IsVisible = false;
            loading_internet.IsRunning = false;
        }
    }
}
