/*
 * Registers a plant with the device at Global.DC1_IP and fills the numbered ID pickers with the
 * IDs the device reports as free. It also switches the retro-fit panel on and off, and keeps a
 * dictionary of checked WiFi rows for automatic ID numbering. Controls are found through
 * StackStart.FindByName by joining a name prefix and a row number, so each prefix must have a
 * control for every row number used. The handlers share wifi_data, rs485_data, trigger_RetroFit
 * and Wifi_Checkbox_ID_Sequence. The retro-fit handler looks up stored IDs by picker text, so
 * those pickers need to be filled before it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using XLabs.Forms;
using Plugin.Geolocator;
using System.Net.Http;
using System.Text;
using Plugin.Settings.Abstractions;
using Newtonsoft.Json;
using ModernHttpClient;
using Plugin.Settings;
using Plugin.Connectivity.Abstractions;
using System.Threading;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;

namespace Modbusbutton3
{
    public partial class DC1_Connection_InverterPage : ContentPage
	{
        /// <summary>
        /// Sends the five fields as a JSON POST and returns the parsed Register_Info when the
        /// status is a success. A non-success status and any exception, such as a timeout, a
        /// network error or a body that does not parse, all give dc1_no_res, so callers cannot tell
        /// these cases apart.
        /// </summary>
        private async Task<Register_Info> PostRequest_register(string email, string pw, string plant_name, string country, string time_zone)
        {
            try{
                register_req register_req = new register_req {email=email, pw=pw, plant_name=plant_name, country=country, time_zone=time_zone};
                // Serialization runs on a thread-pool task rather than on the calling thread.
                string jsonReq = await Task.Run(()=> JsonConvert.SerializeObject(register_req));
                // Each call makes a new client, and a device that takes more than five seconds to
                // answer ends in the catch.
                var client = new HttpClient {Timeout = TimeSpan.FromSeconds(5)};
                var content = new StringContent(jsonReq,Encoding.UTF8,"application/json");
                HttpResponseMessage response = await client.PostAsync(Global.DC1_IP, content);
                if(response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();
                    // The body must deserialize into Register_Info; a body of the wrong shape
                    // throws and returns dc1_no_res.
                    return JsonConvert.DeserializeObject<Register_Info>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    return dc1_no_res;
                }
            }
            catch(Exception)
            {
                return dc1_no_res;
            }
        }
        /// <summary>
        /// Every error, including a null reply or a missing picker, is swallowed, and the pickers
        /// keep whatever they held when it stopped.
        /// </summary>
        private async Task GetRequest_all_wifi_info(string target, string conn_type)
        {
            try{
            // Only the exact text RS485 takes this branch; any other value, null included, goes to
            // the WiFi branch.
            if(string.Compare(conn_type,"RS485")==0)
            {
                rs485_data = await Get_Request_RS485_Info("all_info_rs485", target);
                // An empty ID list leaves all 20 pickers as they were rather than clearing them.
                if(rs485_data.id.Count>0)
                {
                    for (int i = 1; i <= 20; i++)
                    {
                        Picker picker = StackStart.FindByName<Picker>(Wifi_ID_Name + i.ToString());
                        picker.Items.Clear();
                        // Each picker lists 1 to 250 minus the taken IDs; with taken IDs 3 and 7
                        // it holds 1, 2, 4, 5, 6, 8 and on up to 250, which is 248 items.
                        for (int j = 1; j <= 250; j++)
                        {
                            if (!rs485_data.id.Contains(j))
                            {
                                picker.Items.Add(j.ToString());
                            }
                        }
                    }
               }
            }
            else
            {
                wifi_data = await Get_Request_WiFi_Info("all_info_wifi", target);
                if(wifi_data.id.Count>0)
                {
                    for (int i = 1; i <= 32; i++)
                    {
                        Picker picker = StackStart.FindByName<Picker>(ID_Name + i.ToString());
                        picker.Items.Clear();
                        for (int j = 1; j <= 250; j++)
                        {
                            if (!wifi_data.id.Contains(j))
                            {
                                picker.Items.Add(j.ToString());
                            }
                        }
                    }
                    // Row i selects the i-th free ID, so the 32 rows start with distinct IDs. With
                    // 3 and 7 taken, rows 1, 2 and 3 show 1, 2 and 4.
                    for(int i = 1; i <= 32; i++)
                    {
                        StackStart.FindByName<Picker>(ID_Name + i.ToString()).SelectedIndex=i-1;
                    }
                }
            }
            }catch{}
        }

        /// <summary>
        /// trigger_RetroFit is 1 while a run is in progress, so a press that arrives during the
        /// awaited request is ignored. It is set back to 0 at the end and in the catch.
        /// </summary>
        private async void Press_Retro_Fit_Connect_UI(object sender, EventArgs e)
        {
            try{
            if(trigger_RetroFit==0)
            {
                trigger_RetroFit=1;
                bool hybrid=false;
                // Connection type 10 with a live inverter counts as hybrid. Retro-fit is forced
                // on, the RS485 and WiFi boxes are unchecked, disabled and greyed, and the row
                // checkboxes are disabled further down.
                if(Get_Connection_Type() == 10 && Is_Connected_To_Any_Inverter())
                {
                    hybrid = true;
                    if(CheckBox_RetroFit.IsChecked==false)
                    {
                        Retro_Fit_Enable_RatioGroup.SelectedIndex = 1; 
                        CheckBox_RetroFit.IsChecked = true;
                        CheckBox_rs485.IsChecked = false;
                        CheckBox_rs485.IsEnabled = false;
                        CheckBox_rs485.Color = Color.Gray;
                        CheckBox_WiFi.IsChecked = false;
                        CheckBox_WiFi.IsEnabled = false;
                        CheckBox_WiFi.Color = Color.Gray;
                        Show_All_Retro_Fit_UI();
                        Show_WiFi_Bar();
                        Disable_All_WiFi_UI();
                    }
                    else
                    {
                        Retro_Fit_Enable_RatioGroup.SelectedIndex = 1; 
                        CheckBox_rs485.IsEnabled = false;
                        CheckBox_rs485.Color = Color.Gray;
                        CheckBox_rs485.IsChecked = false;
                        CheckBox_WiFi.IsEnabled = false;
                        CheckBox_WiFi.Color = Color.Gray;
                        CheckBox_WiFi.IsChecked = false;
                        Show_All_Retro_Fit_UI();
                        Show_WiFi_Bar();
                        Disable_All_WiFi_UI();
                    }
                }
                else
                {
                    // Outside hybrid, a ticked retro-fit box closes the RS485 panel. The retro-fit
                    // panel is shown and the other two boxes are cleared only when no inverter is
                    // connected.
                    if(CheckBox_RetroFit.IsChecked==true)
                    {
                        Close_All_485_UI();
                        if(!Is_Connected_To_Any_Inverter())
                        {
                            Show_All_Retro_Fit_UI();
                            CheckBox_rs485.IsChecked = false;
                            CheckBox_WiFi.IsChecked = false;
                        }
                    }
                    else
                    {
                        // When retro-fit is unticked, the buttons are reset only if WiFi is also
                        // unticked, and then both retro-fit panels are hidden.
                        Retro_Fit_Enable_RatioGroup.SelectedIndex = 0;
                        if(CheckBox_WiFi.IsChecked==false)
                        {
                            Reset_Btn_Fresh();
                        }
                        Close_All_RetroFit_PW_UI();
                        Close_All_Retro_Fit_UI();
                    }
                }
                loading.IsRunning = true;
                int num=0;
                    if(CheckBox_RetroFit.IsChecked==true)
                    {
                        // The reply is kept in a local first and then copied into the field that
                        // the loops below read.
                        WiFi_Info wifi_data = await Get_Request_WiFi_Info("all_info_wifi", Global.DC1_IP);
                        this.wifi_data = wifi_data;
                        // num counts the leading rows whose check_con is nonzero and stops at the
                        // first zero. With check_con starting 5, 2, 0, 4, num is 2, so row 4 stays
                        // hidden even though its value is nonzero. A reply shorter than 20 entries
                        // with no zero throws, and the catch resets the guard.
                        for(int i=1;i<=20;i++)
                        {
                            if(this.wifi_data.check_con[i-1]==0)
                            {
                                break;
                            }
                            num++;
                        }
                        SL_WiFi.IsVisible = true;
                        for(int i=1;i<=num;i++)
                        {
                            // Only the first num rows are made visible; rows beyond that keep
                            // their current visibility.
                            StackStart.FindByName<StackLayout>(Wifi_Stack_Name+i.ToString()).IsVisible=true;
                            StackStart.FindByName<Label>(Wifi_Label_Name+i.ToString()).IsVisible=true;
                            CheckBox Temp_CheckBox = StackStart.FindByName<CheckBox>(Wifi_CheckBox_Name+i.ToString());
                            Temp_CheckBox.IsVisible=true;
                            if(hybrid)
                            {
                                Temp_CheckBox.IsEnabled = false;
                            }
                            else
                            {
                                Temp_CheckBox.IsEnabled = true;
                            }
                            StackStart.FindByName<Label>(Wifi_SN_Name+i.ToString()).IsVisible=true;
                            // The serial label is blanked here and filled from the reply in the
                            // next loop.
                            StackStart.FindByName<Label>(Wifi_SN_Name+i.ToString()).Text="";
                            StackStart.FindByName<Entry>(Wifi_PW_Name+i.ToString()).IsVisible=true;
                            StackStart.FindByName<Picker>(Wifi_ID_Name+i.ToString()).IsVisible=true;
                            StackStart.FindByName<Picker>(Wifi_SECTION_Name+i.ToString()).IsVisible=true;
                        }
                        // Every row in this loop has a nonzero check_con by the way num was
                        // counted, so each shown row ends up checked.
                        for(int i=1;i<=num;i++)
                        {
                            CheckBox Temp_CheckBox = StackStart.FindByName<CheckBox>(Wifi_CheckBox_Name+i.ToString());
                            if(hybrid)
                            {
                                Temp_CheckBox.IsEnabled = false;
                            }
                            else
                            {
                                Temp_CheckBox.IsEnabled = true;
                            }
                            CheckBox Temp_CheckBox2 = StackStart.FindByName<CheckBox>(Wifi_CheckBox_Name+i.ToString());
                            if(this.wifi_data.check_con[i-1]!=0)
                            {
                                Temp_CheckBox2.IsChecked = true;
                            }
                            else
                            {
                                Temp_CheckBox2.IsChecked = false;
                            }
                            Label Temp_Label = StackStart.FindByName<Label>(Wifi_SN_Name+i.ToString());
                            Temp_Label.Text = this.wifi_data.sn[i-1];
                            // Blue marks a nonzero con_status, grey a zero one.
                            if(this.wifi_data.con_status[i-1]!=0)
                            {
                                Temp_Label.TextColor = Color.Blue;
                            }
                            else
                            {
                                Temp_Label.TextColor = Color.Gray;
                            }
                            // The picker holds the free IDs as text, so the stored ID is found by its
                            // text; ID 0, which no picker holds, clears the selection.
                            Picker Temp_Picker = StackStart.FindByName<Picker>(Wifi_ID_Name+i.ToString());
                            Temp_Picker.SelectedIndex=Temp_Picker.Items.IndexOf(this.wifi_data.id[i-1].ToString());
                            StackStart.FindByName<Entry>(Wifi_PW_Name+i.ToString()).Text=this.wifi_data.pw[i-1];
                        }
                        loading.IsRunning = false;
                    }
                    else
                    {
                        // With retro-fit off, all 20 row checkboxes are unchecked and disabled but
                        // not hidden.
                        for(int i=1;i<=20;i++)
                        {
                            CheckBox Temp_CheckBox = StackStart.FindByName<CheckBox>(Wifi_CheckBox_Name+i.ToString());
                            Temp_CheckBox.IsChecked = false;
                            Temp_CheckBox.IsEnabled=false;
                        }
                        loading.IsRunning = false;
                    }
                trigger_RetroFit=0;
            }
            }catch(Exception)
            {
                // Clearing the guard and the spinner here lets a later press run again after a
                // failure.
                trigger_RetroFit=0;
                loading.IsRunning = false;
            }
        }
        /// <summary>
        /// Only ticking auto ID does anything here. More than nine recorded rows brings up an alert
        /// and unticks the box; otherwise the rows are renumbered. Press_Wifi_AutoID is true only
        /// during this step.
        /// </summary>
        private async void Press_Wifi_Checkbox_AutoID(object sender, EventArgs e)
        {
            try{
            if(Wifi_Checkbox_AutoID.IsChecked)
            {
                Press_Wifi_AutoID = true;
                if(Wifi_Checkbox_ID_Sequence.Count>9)
                {
                    await DisplayAlert("",Lang_Display[37],"OK");
                    Wifi_Checkbox_AutoID.IsChecked = false;
                }
                else
                {
                    Wifi_Refresh_ID_Sequence();
                }
                Press_Wifi_AutoID = false;
            }
            }catch{}
        }
        /// <summary>
        /// Keeps Wifi_Checkbox_ID_Sequence in step with the row checkboxes, mapping each row number
        /// to a value taken from its picker.
        /// </summary>
        async void Checkbox_CheckedChanged (object sender, EventArgs e)
        {
            try{
            CheckBox sender_checkbox = sender as CheckBox;
            if(sender_checkbox!=null)
            {
                Checkbox_CheckedChanged_running = true;
                // The row number is whatever follows the name prefix in StyleId. A non-numeric
                // StyleId throws, and the catch swallows it.
                int text_no = Convert.ToInt32(sender_checkbox.StyleId.Substring(Wifi_CheckBox_Name.Length));
                Picker picker = StackStart.FindByName<Picker>(Wifi_ID_Name + text_no.ToString());
                if(sender_checkbox.IsChecked)
                {
                    // With auto ID on, a tenth row is refused, which fits the limit of nine rows
                    // that the auto ID handler enforces.
                    if(Wifi_Checkbox_AutoID.IsChecked && Wifi_Checkbox_ID_Sequence.Count==9)
                    {
                        await DisplayAlert("",Lang_Display[37],"OK");
                        sender_checkbox.IsChecked = false;
                    }
                    else
                    {
                        // A row that is already recorded keeps its first value, so ticking it
                        // again changes nothing.
                        if(!Wifi_Checkbox_ID_Sequence.ContainsKey(text_no))
                        {
                            // The stored value is the picker position plus one. Index 2 gives 3,
                            // and no selection gives 0. Because the picker lists only free IDs,
                            // this equals the shown ID only when no lower ID is taken.
                            Wifi_Checkbox_ID_Sequence.Add(text_no,picker.SelectedIndex+1);
                        }
                    }
                }
                else
                {
                    // Unticking clears the picker only for rows that were recorded; other rows
                    // keep their selection.
                    if(Wifi_Checkbox_ID_Sequence.ContainsKey(text_no))
                    {
                        picker.SelectedIndex = -1;
                        Wifi_Checkbox_ID_Sequence.Remove(text_no);
                    }
                }
                // In auto mode the IDs are renumbered after every add or remove, so the numbering
                // follows the current set of checked rows.
                if(Wifi_Checkbox_AutoID.IsChecked)
                {
                    Wifi_Refresh_ID_Sequence();
                }
                Checkbox_CheckedChanged_running = false;
            }
            }catch{}
        }
	}
}
