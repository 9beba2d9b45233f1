/*
 * Sets the country (grid) code on the inverters behind the data collector's screen. The install
 * button handler first makes sure the collector can be reached. Model 2 and 3 collectors then go
 * straight to cloud registration or the main page. For other models, the handler writes the picked
 * country index to every ID of every enabled model and polls until each write reports back. All
 * calls are JSON POSTs to the single address Global.DC1_IP, with a "url" field in the body naming
 * the action. Outcomes go into the page's shared result lists and each model's Failed_Info label,
 * then lead on through next_Click or the skip button.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    public partial class DC1_CountrySetPage : ContentPage
    {
        /// <summary>
        /// The spinner, loading text and disabled button stay set for the whole run, and every exit
        /// path, including the outer catch, turns them back.
        /// </summary>
        async void IntallSettings_btn_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                loading.IsRunning = true;
                loading.IsVisible = true;
                loading_text.Text = Lang_Output[7];
                loading_text.IsVisible = true;
                IntallSettings_btn.IsEnabled = false;

                //一開始就判斷是幾代的液晶
                int judge = await test_dc1();
                // A non-zero test_dc1 result means the collector wasn't reached. The user then
                // picks the collector's Wi-Fi in the WiFi_Control_Center popup, and the check
                // repeats with no retry limit until it returns 0.
                while (judge != 0)
                {
                    //掃描SSID，這是為了確認是否有連到液晶頭的Wifi
                    await DisplayAlert("", Lang_Display[9], "ok");
                    // Scan_Target is set on the class before the popup is created, since the popup
                    // is built with no arguments.
                    WiFi_Control_Center.Scan_Target = 1;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
                    // The static Is_Selecting_Device is polled once a second, and the handler goes
                    // on only after it turns false.
                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                    judge = await test_dc1();
                }
                // Model 2 and 3 collectors skip the country writes entirely. The main page is
                // replaced, and the busy state on this page is cleared before returning.
                if (Global.DataCollector_Model == 2 || Global.DataCollector_Model == 3)//第二,三代液晶
                {
                    if (Settings.WantToCloud == 1)//有要啟用雲端
                    {
                        Settings.Log_Item_Scan += "\njump1\n";
                        Application.Current.MainPage = new NavigationPage(new DC1_Network_RegisterPage());
                        //雲端啟用的時候，需要與雲端伺服器註冊，註冊完畢後即自動綁定電廠
                    }
                    else//沒有要啟用雲端
                    {
                        Global.Main_Entry = 1;
                        Application.Current.MainPage = new DC1_MainPage();
                    }
                    loading.IsRunning = false;
                    loading.IsVisible = false;
                    loading_text.IsVisible = false;
                    IntallSettings_btn.IsEnabled = true;
                    return;
                }

                //輸入完進入此函數;
                int model_index_count = this.model_data.id_list.Capacity;
                int index = 0;
                List<int> result_list = new List<int>();
                String fail_detail = "";
                // This first pass only checks the pickers and writes nothing. Controls are found
                // by name with suffix n = model position + 1, hidden SL_Model_Setting_n stacks are
                // skipped, and one enabled picker still on DEFAULT stops the run.
                for (int i = 0; i < model_name_list.Count; i++)
                {
                    this.Stack = this.StackStart.FindByName<StackLayout>("SL_Model_Setting_" + (i + 1));
                    if (!this.Stack.IsVisible)
                    {
                        continue;
                    }
                    this.Picker_Name = this.StackStart.FindByName<Picker>("Country_picker_" + (i + 1));
                    //確認此Model是否啟用國別設定, 且確認是否有選取國別，選到DEFAULT表示沒有
                    if (this.Picker_Name.IsEnabled && String.Compare(this.Picker_Name.SelectedItem.ToString(), "DEFAULT") == 0)
                    {
                        await DisplayAlert("", Lang_Display[4], "ok");
                        loading.IsRunning = false;
                        loading.IsVisible = false;
                        loading_text.IsVisible = false;
                        IntallSettings_btn.IsEnabled = true;
                        return;
                    }
                }
                
                // Results from an earlier press are dropped so the lists describe only this run.
                this.model_write_result_list.Clear();
                this.model_write_result_conclusion_list.Clear();
                this.Inv_Country_Fail_List.Clear();
                // Models whose picker is disabled add nothing. The result and conclusion lists
                // therefore hold one entry per enabled model, in model order, not one per model.
                for (int index_index = 0; index_index < model_name_list.Count; index_index++)
                {
                    result_list.Clear();
                    index = 0;
                    fail_detail = "";

                    this.Picker_Name = this.StackStart.FindByName<Picker>("Country_picker_" + (index_index + 1));
                    //確認此Model是否啟用國別設定
                    if (this.Picker_Name.IsEnabled)
                    {
                        //先找到設定的內容在哪個Index
                        for (int j = 0; j < Global.all_country_table.Length; j++)
                        {
                            if (String.Compare(Global.all_country_table[j], this.Picker_Name.Items[this.Picker_Name.SelectedIndex]) == 0)
                            {
                                index = j;
                                break;
                            }
                        }

                        //將此Model的每個ID index做國別設定
                        for (int i = 0; i < model_id_list[index_index].Count; i++)
                        {
                            //請求重置Gird設定器
                            clear_set_data();
                            this.grid_index.Add(2);//#define REG_COUNTRY 2搜到此
                            this.value.Add(index);
                            this.id.Add(this.model_id_list[index_index][i]);
                            // The set response is stored but its outcome isn't read here; success
                            // or failure comes only from the status polls below.
                            Get_res_data = await PostRequest_Grid_Set(this.grid_index, this.value, this.id);
                            //檢查是否重置成功
                            // wait 3 seconds
                            int time = 0;
                            // The collector is asked every 3 seconds. action == 1 means it has an
                            // answer, and a negative res[0] marks this ID failed. A poll that
                            // throws is replaced by the no-data object, so it counts as one more
                            // unanswered poll.
                            do
                            {
                                await Task.Delay(3000);
                                try
                                {
                                    set_status_data = await PostRequest_Grid_Set_Status();
                                    //在此確認設置國別是否有成功
                                    if (set_status_data.action == 1)
                                    {
                                        if (set_status_data.res[0] < 0)
                                        {
                                            this.Inv_Country_Fail_List.Add(this.model_id_list[index_index][i]);
                                            result_list.Add(0);//寫入失敗
                                        }
                                        else
                                        {
                                            result_list.Add(1);//寫入成功
                                        }
                                        break;
                                    }
                                }
                                catch (System.Exception)
                                {
                                    // A failed poll is one more poll without an answer.
                                    set_status_data = this.grid_set_status_res_no_data;
                                }
                                // After the 11th unanswered poll (about 33 seconds of delays), the
                                // whole run stops. Earlier models keep their results, and the
                                // current model gets no conclusion.
                                time++;
                                if (time > 10)
                                {
                                    await DisplayAlert("", Lang_Display[0], "ok");
                                    loading.IsRunning = false;
                                    loading.IsVisible = false;
                                    loading_text.IsVisible = false;
                                    IntallSettings_btn.IsEnabled = true;
                                    return;
                                }

                            } while (set_status_data.action != 1);

                        }

                        // A copy is stored because result_list is cleared and reused for the next
                        // model.
                        this.model_write_result_list.Add(new List<int>(result_list));

                        // Exactly one result is added per ID, in ID order. So result_list[i]
                        // belongs to model_id_list[index_index][i], which is how failed IDs are
                        // named.
                        for (int i = 0; i < result_list.Count; i++)
                        {
                            if (result_list[i] == 0)
                            {
                                fail_detail += this.model_id_list[index_index][i] + ",";
                            }
                        }

                        // Example: if IDs 3 and 5 fail, fail_detail is "3,5,". The trailing comma
                        // is cut, giving "3,5", and the label shows Lang_Output[8] followed by
                        // "3,5" in red.
                        if (String.Compare(fail_detail, "") != 0)
                        {
                            this.model_write_result_conclusion_list.Add("Fail");//寫入結論
                            this.Label_Name = this.StackStart.FindByName<Label>("Failed_Info_" + (index_index + 1));
                            fail_detail = fail_detail.Substring(0, fail_detail.Length - 1);
                            this.Label_Name.Text = Lang_Output[8] + fail_detail;
                            this.Label_Name.TextColor = Color.Red;
                        }
                        else
                        {
                            this.model_write_result_conclusion_list.Add("Success");//寫入結論
                            this.Label_Name = this.StackStart.FindByName<Label>("Failed_Info_" + (index_index + 1));
                            this.Label_Name.Text = Lang_Output[9];
                            this.Label_Name.TextColor = Color.Green;
                        }

                    }
                }

                //如果有其中一代Model有失敗，則隱藏主頁進入按鈕，轉為顯示跳過Model按鈕
                if (this.model_write_result_conclusion_list.Contains("Fail"))
                {
                    this.loading.IsRunning = false;
                    this.loading.IsVisible = false;
                    this.loading_text.IsVisible = false;
                    this.Btn_Skip.IsVisible = true;
                    int wait_time_ct = 0;

                    Running_UI.Is_Running_Text = Lang_Display[12];
                    await Navigation.PushPopupAsync(new Running_UI(), true);

                    while (wait_time_ct < 10)
                    {
                        wait_time_ct++;
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                    // The count check keeps PopAsync from running when no popup is left open.
                    if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0)
                    {
                        await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(false);
                    }
                }
                else
                {
                    // With no failures the handler moves on at once through next_Click, the same
                    // path Btn_Skip takes.
                    next_Click(this, EventArgs.Empty);//如果沒有失败，就直接一鍵進入主頁
                }
                
                this.loading.IsRunning = false;
                this.loading.IsVisible = false;
                this.loading_text.IsVisible = false;
                this.IntallSettings_btn.IsEnabled = true;
                result_list = null;
                fail_detail = null;
            }
            catch (System.Exception)
            {
                this.loading.IsRunning = false;
                this.loading.IsVisible = false;
                this.loading_text.IsVisible = false;
                this.IntallSettings_btn.IsEnabled = true;
            }

        }

        /// <summary>
        /// Lets the user go on after failed writes. Any exception from next_Click is swallowed.
        /// </summary>
        async private void Btn_Skip_Click(object sender, EventArgs e)
        {
            try
            {
                next_Click(this, EventArgs.Empty);
            }
            catch (System.Exception)
            {

            }
        }

        //處理註冊訊息流
        async Task<RES_Info> PostRequest_Register_Plant(string email, string pw, string plant_name, string country, string time_zone)
        {
            // Sends the plant registration fields as JSON to the collector with a 5-second
            // timeout. A non-success status, a network error, a timeout or a body that fails to
            // deserialize all return the shared no_res object instead of throwing.
            var register_req = new register_req
            {
                email = email,
                pw = pw,
                plant_name = plant_name,
                country = country,
                time_zone = time_zone
            };

            // Serialization runs on a thread-pool task and is awaited before the content is built.
            var request_string = await Task.Run(() => JsonConvert.SerializeObject(register_req));

            var content = new StringContent(request_string, Encoding.UTF8, "application/json"); //转化为StringContent

            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) })
                {

                    var response = await client.PostAsync(Global.DC1_IP, content);

                    if (response.IsSuccessStatusCode)
                    {
                        await response.Content.ReadAsStringAsync();
                        // The response text is deserialized into RES_Info; any exception from
                        // parsing falls to the catch below.
                        return JsonConvert.DeserializeObject<RES_Info>(response.Content.ReadAsStringAsync().Result);
                    }
                    else
                    {
                        return this.no_res;
                    }
                }
            }
            catch (Exception)
            {
                return this.no_res;
            }

        }

        async Task<grid_get_res> PostRequest_Grid_Set(List<int> grid_index, List<int> value, List<int> id)
        {
            // grid_index, value and id travel as parallel lists; in this file each holds one item.
            // The "grid_setting_set" url picks the action at the shared address. The timeout is 10
            // seconds, and any failure returns grid_get_res_no_data.
            var Set_data = new grid_set
            {
                url = "grid_setting_set",
                grid_index = grid_index,
                value = value,
                id = id,
            };

            var SetRequestString = await Task.Run(() => JsonConvert.SerializeObject(Set_data));

            var content = new StringContent(SetRequestString, Encoding.UTF8, "application/json"); //转化为StringContent

            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                {


                    var response = await client.PostAsync(Global.DC1_IP, content);

                    if (response.IsSuccessStatusCode)
                    {
                        await response.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<grid_get_res>(response.Content.ReadAsStringAsync().Result);
                    }
                    else
                    {
                        return this.grid_get_res_no_data;
                    }
                }
            }
            catch (Exception)
            {
                return this.grid_get_res_no_data;
            }

        }

        async Task<grid_set_status_res> PostRequest_Grid_Set_Status()
        {
            // Asks for the state of the last grid set with "grid_setting_set_status". Unlike the
            // other two requests, this one has no try/catch: a timeout (5 seconds) or network
            // error throws to the caller, and the polling loop catches it. Only a non-success
            // status returns grid_set_status_res_no_data.
            var grid_set_status = new grid_set_request
            {
                url = "grid_setting_set_status",
            };

            var grdi_settings_set_status_request = await Task.Run(() => JsonConvert.SerializeObject(grid_set_status));

            var data = new StringContent(grdi_settings_set_status_request, Encoding.UTF8, "application/json"); //转化为StringContent

            HttpResponseMessage response = new HttpResponseMessage();

            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) })
            {

                // The HttpResponseMessage created above is replaced here by the real response.
                response = await client.PostAsync(Global.DC1_IP, data);

                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();
                    // action and res in the parsed object are what the polling loop reads to
                    // decide whether the write finished and whether it failed.
                    return JsonConvert.DeserializeObject<grid_set_status_res>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    return this.grid_set_status_res_no_data;
                }
            }
        }
    }
}
