/*
 * Runs the country-setting flow for a page. First it checks the connected device and loops through
 * device selection until that check passes. Next it reads two firmware version bytes over Modbus
 * and polls a model list until its ID count matches the expected number of connected units. It
 * then groups the IDs by model name and, for each model, polls one unit for a bitmap of allowed
 * countries, which fills that model's picker. The page fields for the list, bitmap and picker are
 * shared across these steps, and rows with no allowed countries show a popup before the flow
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Net.Http;
using System.Linq;
using Xamarin.Forms.Xaml;
using ModernHttpClient;
using System.Net;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;

namespace Modbusbutton3
{
	public partial class DC1_CountrySetPage : ContentPage
	{
        private async void InstallSetting_Click(object sender, EventArgs e)
        {
            // Each run appends a marker to the scan log, so later entries in the log can be tied
            // to this run.
            Settings.Log_Item_Scan += "Country_Set----- \n";
            try
            {
                // Does nothing while the device-selection popup is open; the retry loop below
                // waits on this same flag to know when selection has finished.
                if (WiFi_Control_Center.Is_Selecting_Device)
                {
                    return;
                }
                loading.IsRunning = true;
                loading.IsVisible = true;
                // Resets all ten model rows (hidden, empty name, disabled picker, no failure text)
                // so that rows from an earlier run do not remain visible.
                for (int i = 1; i <= 10; i++)
                {
                    Stack = StackStart.FindByName<StackLayout>("SL_Model_Setting_" + i);
                    Stack.IsVisible = false;
                    Label_Name = StackStart.FindByName<Label>("Model_Name_" + i);
                    Label_Name.Text = "";
                    Picker_Name = StackStart.FindByName<Picker>("Country_picker_" + i);
                    Picker_Name.IsEnabled = false;
                    Label_Name = StackStart.FindByName<Label>("Failed_Info_" + i);
                    Label_Name.Text = "";
                }
                IntallSettings_btn.IsEnabled = false;
                // Repeats until test_dc1 returns 0. Each failure shows an alert, opens the
                // device-selection popup with Scan_Target set to 1, and polls the selecting flag
                // once a second until the user finishes, then tests again.
                while(await test_dc1() != 0)
                {
                    await DisplayAlert("", Lang_Display[9], "ok");
                    WiFi_Control_Center.Scan_Target = 1;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center(), true); 
                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }
                
                Modbus mdrs = new Modbus();
                // The version bytes are read from the buffer left by the second call, so these two
                // calls must stay in this order.
                mdrs.RecieveAndCheckd(1, 3, 101, 1);
                mdrs.RecieveAndCheckd(1, 3, 130, 1);
                

                DC1_FW_Main_Version = mdrs.recievedata[9];
                DC1_FW_Sub_Version = mdrs.recievedata[10];
                
                model_name_list = new List<string>();
                model_id_list = new List<List<int>>();
                model_enable_list = new string[10];
               
                int cnt = 0;
                bool Get_Data_OK = false;
                // Asks for the model list up to 20 times, 3 seconds apart, and stops early once
                // the number of IDs equals the expected inverter count. If no attempt matches, the
                // loop ends with model_data holding the last response, and the flow continues with
                // it.
                while(cnt < 20)
                {
                    cnt++;
                    string response = await app_connection();
                    model_data = JsonConvert.DeserializeObject<Model_Info>(response);
                    if(model_data.id_list.Count == Global.DC1_Connection_Inv_Num)
                    {
                        Get_Data_OK = true;
                        break;
                    }
                    if (cnt == 20)
                    {
                        break;
                    }
                    await Task.Delay(TimeSpan.FromSeconds(3));
                    
                }
                

                Settings.Log_Item_Scan += "Model_data\n" + model_data.ToString() + "\n";

                int model_num = 0;

                int same_flag = -1;
                List<int> id_l = new List<int>();

                // Gathers per-ID info as tuples of type, model name, model type and ID, then sorts
                // them by type in descending order. This decides the order of the model rows.
                All_info_list.Clear();
                for (int i = 0; i < model_data.id_list.Count; i++)
                {
                    var temp = await ID_Data_INFO_v2(model_data.id_list[i]);
                    All_info_list.Add(temp);
                }

                All_info_list = All_info_list.OrderByDescending(x => x.Item1).ToList();
                string model_temp = "";
                int model_type = 0;
                
                int id_temp = 0;
               


                // Groups IDs by model name and keeps the order in which each name first appears.
                // For example, (2,"A",5,11), (2,"A",5,12), (1,"B",3,13) gives the names [A, B] and
                // the ID lists [[11,12],[13]]; model_type_list gets one type per new name.
                for (int i = 0; i < All_info_list.Count; i++)
                {
                    id_l = new List<int>();
                    var type_temp = All_info_list[i].Item1;
                    model_temp = All_info_list[i].Item2;
                    model_type = All_info_list[i].Item3;
                    id_temp = All_info_list[i].Item4;

                    if (!model_name_list.Contains(model_temp))
                    {
                        model_name_list.Add(model_temp);
                        model_type_list.Add(model_type);
                        id_l.Add(id_temp);
                        model_id_list.Add(id_l);
                        model_num++;
                    }
                    else
                    {
                        same_flag = model_name_list.IndexOf(model_temp);
                        model_id_list[same_flag].Add(id_temp);
                    }
                    
                }

                 Settings.Log_Item_Scan += "model_name_list\n" + model_name_list + "\n";

                // Shows one row per distinct model name. Row numbers start at 1, while list
                // indexes start at 0.
                for (int i = 1; i <= model_name_list.Count; i++)
                {
                    Stack = StackStart.FindByName<StackLayout>("SL_Model_Setting_" + i);
                    Stack.IsVisible = true;
                    Label_Name = StackStart.FindByName<Label>("Model_Name_" + i);
                    Label_Name.Text = model_name_list[i - 1];
                    Settings.Log_Item_Scan += "model_name_list[j - 1]\n" + model_name_list[i - 1] + "\n";
                    Picker_Name = StackStart.FindByName<Picker>("Country_picker_" + i);
                    Picker_Name.IsEnabled = false;
                    Label_Name = StackStart.FindByName<Label>("Failed_Info_" + i);
                    Label_Name.Text = "";
                }

                bool TmpFlag = false;
                bool tmpbool = true;
                byte cnt_time = 0;
                int Sel_Index = 0;
                int model_Index = 0;
                bool tmpbool2 = false;
                // tmpbool keeps the model pass repeating. It is cleared when a unit reports a
                // country index of 0 or above, or when a model runs out of IDs. model_Index picks
                // which of a model's IDs is queried.
                while (tmpbool && model_name_list.Count > 0)
                {
                for (int i = 0; i < model_name_list.Count; i++)
                    {
                        try
                        {
                            TmpFlag = false;
                            cnt_time = 0;
                            Sel_Index = 0;

                            clear_set_data();

                        // Only one unit ID per model is queried, and model_Index advances to the
                        // next ID when the current one fails.
                        id.Add(model_id_list[i][model_Index]);

                            Picker_Name = StackStart.FindByName<Picker>("Country_picker_" + (i + 1));


                            // Polls the unit up to 30 times, about 3 seconds apart, until at least
                            // one selectable country is found.
                            while (!TmpFlag && cnt_time < 30)
                            {
                                cnt_time++;
                                tmpbool2 = false;
                                grid_index.Clear();
                                for (int j = 1; j <= 147; j++)
                                {
                                    grid_index.Add(j);
                                }

	                            // Reads grid items 1 to 147. Item 1 (res[1]) is the unit's current
	                            // country index, and items 134 to 146 (res[133] to res[145]) are
	                            // the country bitmap words.
	                            grid_get_res Grid_Get_Res = await grid_get(grid_index, id);
                                all_country_index = Grid_Get_Res.res[1];
                                
                                all_country_BitMap = new byte[256];



                                // Packs 13 values into bitmap bytes 0 to 25, taking the first two
                                // bytes BitConverter returns for each. For example, idx_0 = 24
                                // reads res[145] into bytes 24 and 25.
                                for (int idx_0 = 0; idx_0 < 25; idx_0 += 2)
                                {
                                    byte[] get_temp = new byte[2];
                                    get_temp = BitConverter.GetBytes(Grid_Get_Res.res[idx_0 / 2 + 133]);
                                    all_country_BitMap[idx_0] = get_temp[0];
                                    all_country_BitMap[idx_0 + 1] = get_temp[1];
                                }
                                // When GetMTDEMMax returns true, grid items 300 to 318 (19 values)
                                // extend the bitmap. They are used only if at least one value is
                                // not -2, and then they fill bytes 26 to 63.
                                if(await GetMTDEMMax())
                                {
                                    grid_index.Clear();

                                    for (int idx_0 = 300; idx_0 <= 318; idx_0++)
                                    {
                                        grid_index.Add(idx_0);
                                    }
                       

				                    Grid_Get_Res = await grid_get(grid_index, id);

                                    for(int idx_1 = 0; idx_1 < Grid_Get_Res.res.Count; idx_1++)
                                    {
                                        if(Grid_Get_Res.res[idx_1] != -2)
                                        {
                                            tmpbool2 = true;
                                            break;
                                        }
                                    }

                                    if (tmpbool2)
                                    {
                                        for (int idx_3 = 0; idx_3 <= 36; idx_3 += 2)
                                        {
                                            byte[] get_temp = new byte[2];
                                            get_temp = BitConverter.GetBytes(Grid_Get_Res.res[idx_3 / 2]);
                                            all_country_BitMap[26 + idx_3] = get_temp[0];
                                            all_country_BitMap[26 + idx_3 + 1] = get_temp[1];
                                        }
                                    }
                                    
                                    
                                }

                                // In a BitArray built from bytes, bit j is bit j%8 of byte j/8,
                                // starting from the lowest bit. Bit j then decides whether country
                                // table entry j is offered.
                                country_bits = new System.Collections.BitArray(all_country_BitMap);

                                await Task.Delay(3000);

                                Loading_Country_Label.IsVisible = true;

                            
                                // Cycles the loading text on each attempt: attempt 1 adds "...",
                                // attempt 2 adds "......", and attempt 3 shows the plain text,
                                // repeating every three attempts.
                                if (cnt_time % 3 == 0)
                                {
                                    Loading_Country_Label.Text = Lang_Output[6];
                                }
                                else if (cnt_time % 3 == 1)
                                {
                                    Loading_Country_Label.Text = Lang_Output[6] + "...";
                                }
                                else if (cnt_time % 3 == 2)
                                {
                                    Loading_Country_Label.Text = Lang_Output[6] + "......";
                                }

                                // The picker is rebuilt on every attempt, so it only ever lists
                                // the countries from the latest bitmap.
                                Picker_Name.Items.Clear();


                                for (int j = 0; j < Global.all_country_table.Length; j++)
                                {
                                    // Entries named "Reserved" are never offered, even when their
                                    // bit is set.
                                    if (country_bits[j] && Global.all_country_table[j] != "Reserved")
                                    {
                                        Picker_Name.Items.Add(Global.all_country_table[j]);

                                        TmpFlag = true;
                                        Picker_Name.IsEnabled = true;

                                        model_enable_list[i] = "Enabled";

                                        // A valid current country index (0 or above) ends the
                                        // outer loop after this pass and resets the ID index for
                                        // the next model.
                                        if (all_country_index >= 0)
                                        {
                                            model_Index = 0;
                                            tmpbool = false;
                                        }
                                    }

                                }

                            // After 30 attempts with no country, retries the same model with its
                            // next ID by undoing the for-loop increment (i--). The outer loop is
                            // kept going only when this is the first model. When no IDs remain,
                            // the model is marked Disabled.
                            if (cnt_time == 30 && !TmpFlag)
                            {
                                if(model_Index + 1 < model_id_list[i].Count)
                                {
                                    if(i == 0)
                                    {
                                        tmpbool = true;
                                    }
                                    else
                                    {
                                        tmpbool = false;
                                    }
                                    i--;
                                    model_Index++;
                                }
                                else
                                {
                                    model_Index = 0;
                                    tmpbool = false;
                                    model_enable_list[i] = "Disabled";
                                }
                            }

                        }

                            // Preselects the picker item whose name matches the table entry at the
                            // current country index. If several items match, the last one wins; if
                            // none matches, the first item is selected.
                            if (TmpFlag)
                            {
                                for (int j = 0; j < Picker_Name.Items.Count; j++)
                                {
                                    if (string.Compare(Global.all_country_table[all_country_index], Picker_Name.Items[j]) == 0)
                                    {
                                        Sel_Index = j;
                                    }
                                }

                                Picker_Name.SelectedIndex = Sel_Index;
                            }

                            
                        }
                        catch
                        {
                            // Any exception while handling this model is treated like a timeout.
                            // It either retries the model with its next ID or marks it Disabled.
                            if (model_Index + 1 < model_id_list[i].Count)
                            {
                                if(i == 0)
                                {
                                    tmpbool = true;
                                }
                                else
                                {
                                    tmpbool = false;
                                }
                                i--;
                                model_Index++;
                            
                            }
                            else
                            {
                                model_Index = 0;
                                tmpbool = false;
                                model_enable_list[i] = "Disabled";
                            }
                            
                        }

                    }
                }

                // off stays true only when no model row ended with an enabled picker.
                bool off = true;


                for (int i = 0; i < model_name_list.Count; i++)
                {
                    Picker_Name = StackStart.FindByName<Picker>("Country_picker_" + (i + 1));
                    if(Picker_Name.IsEnabled)
                    {
                        off = false;
                    }
                }
                
                
                // When no model got any country, shows the Lang_Display[10] popup for about 5
                // seconds, removes it if it is still open, then moves straight to the next step
                // through next_Click.
                if(off)
                {
                    loading.IsRunning = false;
                    loading.IsVisible = false;
                    Loading_Country_Label.IsVisible = false;
                    Running_UI.Is_Running_Text = Lang_Display[10];
                    await Navigation.PushPopupAsync(new Running_UI(), true);
                    for (int tmp = 0; tmp < 5; tmp++)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                
                    if(PopupNavigation.PopupStack.Count != 0)
                    {
                        await PopupNavigation.PopAsync(false);
                    }
                

                    next_Click(this, EventArgs.Empty);
                    return;
                }
                
                // When some models got countries and others did not, shows the same timed popup,
                // then leaves the page usable for the models that succeeded.
                if(model_enable_list.Contains("Disabled"))
                {
                    loading.IsRunning = false;
                    loading.IsVisible = false;
                    Running_UI.Is_Running_Text = Lang_Display[10];
                    await Navigation.PushPopupAsync(new Running_UI(), true);
                    for (int tmp = 0; tmp < 5; tmp++)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                
                    if(PopupNavigation.PopupStack.Count != 0)
                    {
                        await PopupNavigation.PopAsync(false);
                    }
                }

                IntallSettings_btn.IsEnabled = true;
                Loading_Country_Label.IsVisible = false;
                loading.IsRunning = false;
                loading.IsVisible = false;



            }
            catch(Exception)
            {
                // On any failure, hides the loading indicators, waits 2 seconds and calls
                // OnAppearing again to rerun the page's appearing logic.
                Loading_Country_Label.IsVisible = false;
                loading.IsRunning = false;
                loading.IsVisible = false;
                await Task.Delay(2000);
                OnAppearing();
                
            }


        }

        private async void Get_First_Model_Id(int id)
        {
            for (int i = 0; i < model_name_list.Count; i++)
            {
                id = model_id_list[i][0];
            }
        }


    }
}
