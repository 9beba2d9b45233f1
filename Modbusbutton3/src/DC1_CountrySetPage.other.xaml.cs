// Members kept out of the build (listed in Modbusbutton3.csproj and README.md), moved here
// unchanged from the pieces of DC1_CountrySetPage named above each group.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Diagnostics;
using Android.Widget;

namespace Modbusbutton3
{
    public partial class DC1_CountrySetPage
    {

        // From DC1_CountrySetPage.xaml.cs: another product's page of this name (a REST service at URL_GET: get_ui_config, get_all_countries, grid_get, grid_set, req, set_ip, get_inv_fw_version, /commission/system/standby/change; the cloud's register; dc1.local; GridConfigurationPage), and its copies of members built from .GridGet, .GridSet and .GridSetStatus
        async public Task<bool> Support_New_Grid()
        {
            // Reads the device's UI config and decides whether the AFD1 firmware pair fits between
            // the config's own DSP version and the inverter's DSP version. Versions are compared
            // as (main, sub) pairs: main first, and sub only when the mains are equal. The result
            // is true only when both comparisons below pass.
            string url;
            string res;
            int fw_main, fw_sub;
            url = URL_GET + "get_ui_config";
            res = await Http_Get_Request(url);
            // The parsed config is kept in the shared Get_res_data field, so the member reads
            // below and any other reader see this latest response.
            Get_res_data = JsonConvert.DeserializeObject<grid_get_res>(res);

            fw_main = Global.Inv_DSP_Main_Version;
            fw_sub = Global.Inv_DSP_Sub_Version;

            // The 0..255 range test on the inverter version only writes a log line; it has no
            // effect on the returned value.
            if(fw_main >= 0 && fw_main <= 255 && fw_sub >= 0 && fw_sub <= 255)
                Debug.WriteLine("version check pass!! main = " + fw_main + ", fw_sub = " + fw_sub);
            else
                Debug.WriteLine("version check failed!! main = " + fw_main + ", fw_sub = " + fw_sub);
            Debug.WriteLine("version check protect function");

            // Also log only: both AFD1 parts being zero is reported as the old grid scheme, but
            // the decision below does not look at this case.
            if (Get_res_data.solivia.Version.DSP_AFD1_MAIN == 0 && Get_res_data.solivia.Version.DSP_AFD1_SUB == 0)
                Debug.WriteLine("version check new_grid_supported OLD!! dsp_main = " + fw_main + ", dsp_sub = " + fw_sub);
            else
                Debug.WriteLine("version check new_grid_supported NEW!! dsp_main = " + Get_res_data.solivia.Version.DSP_AFD1_MAIN + ", dsp_sub = " + Get_res_data.solivia.Version.DSP_AFD1_SUB);

            // First condition: AFD1 must be at least the config's DSP version. Example: AFD1 2.5
            // against DSP 2.3 has equal mains and 5 >= 3, so it passes.
            if (Get_res_data.solivia.Version.DSP_AFD1_MAIN > Get_res_data.solivia.Version.DSP_MAIN || ((Get_res_data.solivia.Version.DSP_AFD1_MAIN == Get_res_data.solivia.Version.DSP_MAIN) && (Get_res_data.solivia.Version.DSP_AFD1_SUB >= Get_res_data.solivia.Version.DSP_SUB)))
            {
                // Second condition: AFD1 must be no newer than the inverter firmware. Example:
                // firmware 2.4 against AFD1 2.5 has equal mains, but 5 <= 4 fails, so the method
                // falls through to false.
                if (Get_res_data.solivia.Version.DSP_AFD1_MAIN < fw_main || ((Get_res_data.solivia.Version.DSP_AFD1_MAIN == fw_main) && (Get_res_data.solivia.Version.DSP_AFD1_SUB <= fw_sub)))
                {
                    return true;
                }
            }

            // Reached when either comparison fails.
            return false;
        }
        /// <summary>
        /// When the page appears, it shows the loading indicator, stops with a toast if no inverter
        /// is known, then starts the country read for the first inverter and builds the model UI.
        /// At the end it hides the indicator and copies all_country_index into target_count.
        /// </summary>
        protected async override void OnAppearing()
        {
            // The short wait comes before the indicator is shown; the one-second wait below keeps
            // it visible before any request starts.
            await Task.Delay(200);
            Loading_Country_Label.IsVisible = true;
            loading.IsVisible = true;
            loading.IsRunning = true;

            await Task.Delay(1000);

            if (Global.Inv_Num < 1)
            {
                if (Global.Inv_Num < 1)
                {
                    // The toast uses the Android application context, which ties this page to the
                    // Android platform.
                    Toast.MakeText(Android.App.Application.Context, "No Inverter Data !!", ToastLength.Short).Show();
                    return;
                }

            }
            // Starts the config request without awaiting it, so the steps below run while it is in
            // flight and its bool result is not used.
            Support_New_Grid();
            try
            {
                // Takes the first entry of Global.Inv_Detail_id_List; if that list is empty the
                // indexing throws before the call, and the catch below only logs.
                Get_Inv_Country(Global.Inv_Detail_id_List[0]);
                UI_model_array();
            }
            catch
            {
                Debug.WriteLine("DC1_UI NotFound !");
            }

            loading.IsVisible = false;
            loading.IsRunning = false;
            Loading_Country_Label.IsVisible = false;
            // target_count takes whatever value all_country_index holds at this point.
            target_count = all_country_index;
        }
        /// <summary>
        /// For one inverter id, fetches the country list and bitmap and finds the id's position
        /// among the ids in All_info_list. It reads the bitmap byte at that position plus 36 and
        /// takes its lowest set bit as the preselected country index. It then shows only the model
        /// slots whose write result contains the id.
        /// </summary>
        async public void Get_Inv_Country(int id) //read id list
        {
            string url;
            string res_data;
            try
            {
                url = URL_GET + "get_all_countries";
                var res = await Http_Get_Request(url);
                // The same response text is parsed twice, once for country_list and once for
                // bitmap.
                res_data = JsonConvert.DeserializeObject<Master.Country_list_data>(res).country_list;

                all_country_BitMap = JsonConvert.DeserializeObject<Master.Country_list_data>(res).bitmap;
                BitArray country_bits = new BitArray(all_country_BitMap);
            }
            catch
            {
                // Any failure while fetching or parsing shows Lang_Display[10] and returns before
                // all_country_index or the UI is touched.
                await DisplayAlert("", Lang_Display[10], "Ok");
                return;
            }

           

            // Collects Item1 of each tuple, the inverter id, so the position of the id can be
            // looked up below.
            List<int> inv_id_list = new List<int>();
            foreach (Tuple<int, string, int, int> T in All_info_list)
            {
                inv_id_list.Add(T.Item1);
            }

            // An id that is not in All_info_list gets country index 0.
            if (!inv_id_list.Contains(id))
            {
                Debug.WriteLine("Contains NOT id = " + id + " invi_list");
                all_country_index = 0;
            }
            else
            {
                // For an id whose earlier write failed, all_country_index keeps its previous
                // value, the user's earlier selection, and this branch only logs.
                if ((grid_parameter_write_err_list.Contains(id)))
                    Debug.WriteLine("Write Failed, id = " + id + ". Choose prev user selected Bits");
                else
                {
                    Debug.WriteLine("all_country_index = " + all_country_index + " all_country_BitMap.Length is " + all_country_BitMap.Length);
                    // This loop only logs bytes from index 36 on, printing each byte's bits from
                    // the least significant bit up, as BitArray orders them.
                    for (int i = 0; i < all_country_BitMap.Length; i++)
                    {
                        byte[] tmp = new byte[1]; tmp[0] = all_country_BitMap[i];
                        BitArray bits = new BitArray(tmp);
                        if (i >= 36)
                            Debug.WriteLine("(" + i + ")  0x" + all_country_BitMap[i].ToString("X2") + " --> " + bits[0] + bits[1] + bits[2] + bits[3] + bits[4] + bits[5] + bits[6] + bits[7]);
                    }

                    int found_ID_index = inv_id_list.IndexOf(id);
                    // all_country_index is set to -1 first; a position outside 0..9 returns here
                    // with -1 kept and with the UI setup below skipped.
                    all_country_index = -1;
                    if ((found_ID_index < 0) || (found_ID_index >= 10))
                    {
                        Debug.WriteLine("found_ID_index is " + found_ID_index + ", out of bound !");
                        return;
                    }

                    // The bitmap must hold at least found_ID_index + 37 bytes for this read to
                    // succeed.
                    byte[] tmp_choosen = new byte[1]; tmp_choosen[0] = all_country_BitMap[found_ID_index + 36];
                    BitArray bits_check_choosen = new BitArray(tmp_choosen);

                    // Builds an 8-character string in which character i is bit i, least
                    // significant first. Example: 0x0C sets bits 2 and 3, giving "00110000".
                    String str = "";
                    for (int i = 0; i < 8; i++)
                    {
                        str = str + (bits_check_choosen[i] ? "1" : "0");
                    }

                    try
                    {
                        // Collects the positions of the '1' characters in ascending order, so
                        // countries[0] is the lowest set bit.
                        int[] countries = str.Select((c, i) => new { c, i }).Where(t => t.c == '1').Select(t => t.i).ToArray();
                        if (countries.Length > 0)
                        {
                            // Equals 8 * (found_ID_index + 36) + bit, the bit's overall index in
                            // the bitmap. Example: position 1 with byte 0x0C gives 8*1 + 2 + 288 =
                            // 298.
                            all_country_index = 8 * (found_ID_index) + countries[0] + 36*8;
                            Debug.WriteLine("1st country for grid " + id + " is " + all_country_index);
                        }
                        else
                        {
                            // A byte with no bit set falls back to index 0.
                            all_country_index = 0;

                        }
                    }
                    catch
                    {

                        all_country_index = 0;
                    }

                }


            }

            
            try
            {
                // These arrays run in parallel: entry i in each belongs to model slot i. All slots
                // are hidden first, so only slots matched below end up visible.
                StackLayout[] model_stack_list = { SL_Model_Setting_1, SL_Model_Setting_2 };
                Label[] model_name_label_list = { Model_Name_1, Model_Name_2 };
                Label[] failed_info_label_list = { Failed_Info_1, Failed_Info_2 };
                        
                Picker[] country_picker_list = { Country_picker_1, Country_picker_2 };
                for (int i = 0; i < country_picker_list.Length; i++)
                {
                    model_stack_list[i].IsVisible = false;
                    model_name_label_list[i].IsVisible = false;
                    failed_info_label_list[i].IsVisible = false;
                            
                    country_picker_list[i].IsVisible = false;
                }
                        
                // Only two slots exist, so a third entry in model_write_result_list would index
                // past these arrays and end in the catch below.
                for (int i = 0; i < model_write_result_list.Count(); i++)
                {
                    if (model_write_result_list[i].Contains(id))
                    {
                        model_stack_list[i].IsVisible = true;
                        
                        model_name_label_list[i].Text = model_name_list[i];

						// Only the text before the first comma is shown. Example: "Failed, code 5"
						// shows as "Failed".
						int index = model_write_result_conclusion_list[i].IndexOf(",");
						if (index == -1)
							failed_info_label_list[i].Text = model_write_result_conclusion_list[i];
						else
							failed_info_label_list[i].Text = model_write_result_conclusion_list[i].Substring(0, index);

                        country_picker_list[i].IsVisible = true;
                        // A visible slot gets its picker shown, titled with Lang_Output[5], before
                        // the picker is filled.
                        country_picker_list[i].Title = Lang_Output[5];

                        Set_Country_Picker(country_picker_list[i]);

                    }
                    else
                        continue;
                }
                        
            }
            catch (Exception err)
            {
                Debug.WriteLine("Initial UI Failed: " + err);
                return;
            }

           
        }
        /// <summary>
        /// Posts a grid_get request with the given grid codes and ids to the device and returns the
        /// parsed reply. An HTTP failure returns the shared grid_get_res_no_data instance instead.
        /// </summary>
        async Task<grid_get_res> PostRequest_Grid_Get(List<int> grid_index, List<int> id)
        {
            var req = new grid_get_req();
			var req_res = new grid_get_req_res();
			req_res.grid_code = grid_index;
			// The sn list is always four zeros.
			req_res.sn = new List<int>() { 0, 0 , 0, 0 };
			req_res.id = id;

			req.req = req_res;

            string req_json = JsonConvert.SerializeObject(req);

            string res;
            string url;

            url = URL_GET + "grid_get"; //EXP2

            using (HttpClient client = new HttpClient())
            {
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
                request.Content = new StringContent(req_json, Encoding.UTF8, "application/json"); // CONTENT-TYPE header  
                using (HttpResponseMessage message = await client.SendAsync(request))
                {
                    // Every failure returns the same shared object, so a caller that changes it
                    // also changes what later failures return.
                    if (!message.IsSuccessStatusCode)
                        return grid_get_res_no_data;

                    var input = await message.Content.ReadAsStringAsync();
                    res = input;
                }
            }

            grid_get_res data = JsonConvert.DeserializeObject<grid_get_res>(res);

            // While check_dc1_Version is set, a reply with an empty dc1.app.Filename counts as no
            // data. The first reply with a non-empty name clears the flag, so later calls skip
            // this check.
            if (check_dc1_Version)
            {
                Debug.WriteLine("Check DC1 UI Ver");
                if (data.dc1.app.Filename.Length != 0)
                {
                    check_dc1_Version = false;
                }
                else //if dc1_ver empty
                    return grid_get_res_no_data;
            }

            return data;
        }
        /// <summary>
        /// Posts req_type 1 to the "req" endpoint and returns the raw reply text, or "Fail" on a
        /// non-success status.
        /// </summary>
        async Task<string> PostRequest_GridSet_Get_Model()
        {
            var req = new req_message();
            req.req_type = 1;

            string req_json = JsonConvert.SerializeObject(req);

            string res;
            string url;
            url = URL_GET + "req"; //EXP2

            using (HttpClient client = new HttpClient()) //access & post 
            {
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
                request.Content = new StringContent(req_json, Encoding.UTF8, "application/json"); // CONTENT-TYPE header  
                using (HttpResponseMessage message = await client.SendAsync(request))
                {
                    if (!message.IsSuccessStatusCode)
                        return "Fail";

                    var input = await message.Content.ReadAsStringAsync();
                    res = input;
                }
            }

            return res;
        }
        /// <summary>
        /// Collects one country choice per visible model slot and sends them together as a grid
        /// set. It then waits for completion and lets test_dc1 decide whether to move to the next
        /// page or report a failed inverter.
        /// </summary>
        async void IntallSettings_Clicked(object sender, EventArgs e)
        {

            // Marks the stored set result as failed before the new request replaces it.
            grid_set_res_no_data.action = -1;
            StackLayout[] model_stack_list = { SL_Model_Setting_1, SL_Model_Setting_2 };
            Picker[] Country_picker_list = { Country_picker_1, Country_picker_2 };
            // The four shared lists are cleared so that entries from an earlier click do not carry
            // over. They stay index-aligned: entry i of each list belongs to the same slot.
            grid_index.Clear();
            value.Clear();
            id.Clear();
            size_list.Clear();
            // Index i pairs model slot i with Inv_Country_Fail_List[i].
            for (int i = 0; i < Inv_Country_Fail_List.Count(); i++)
            {
                if (model_stack_list[i].IsVisible == true)
                {
                    // SelectedItem stays null until a country is chosen; that gives an empty text,
                    // which the alert below reports.
                    string picker_selected_item = Convert.ToString(Country_picker_list[i].SelectedItem);

                    if (picker_selected_item.Length != 0)
                    {
                        int counter;
                        // The position found in the language's country array is used to index
                        // Global.total_grid_code, so every language array must follow the same
                        // order. EndsWith matches the first entry whose text ends with the picked
                        // text. A text found in no entry gives -1, and the lookup below then
                        // throws.
                        if (Global.LanguageSet == 0) //ENGLISH
                            counter = Array.FindIndex(Global.EN_country_array, x => x.EndsWith(picker_selected_item));
                        else if (Global.LanguageSet == 1) //CN
                            counter = Array.FindIndex(Global.CH_country_array, x => x.EndsWith(picker_selected_item));
                        else if (Global.LanguageSet == 2) //DE
                            counter = Array.FindIndex(Global.DE_country_array, x => x.EndsWith(picker_selected_item));
                        else if (Global.LanguageSet == 3) //FR
                            counter = Array.FindIndex(Global.FR_country_array, x => x.EndsWith(picker_selected_item));
                        else if (Global.LanguageSet == 4) //JP
                            counter = Array.FindIndex(Global.JP_country_array, x => x.EndsWith(picker_selected_item));
                        else //EN
                            counter = Array.FindIndex(Global.EN_country_array, x => x.EndsWith(picker_selected_item));

                        value.Add(Global.total_grid_code[counter]);
                        
                        // Both grid_index and id receive the same inverter entry from
                        // Inv_Country_Fail_List.
                        grid_index.Add(Inv_Country_Fail_List[i]);
                        id.Add(Inv_Country_Fail_List[i]);

                        size_list.Add(Global.Inv_size_from_id(Inv_Country_Fail_List[i]));

                        
                    }

                    else
                    {
                        // Stops at the first visible slot without a choice, before any request is
                        // sent; the partly filled lists are cleared on the next click.
                        await DisplayAlert("", Lang_Output[8] + Inv_Country_Fail_List[i], "OK");
                        return;
                    }

                }
                else
                    continue;
            }



            Debug.WriteLine("grid_index.Count(): " + grid_index.Count()  + ", id count = " + id.Count());
            for (int i = 0; i < grid_index.Count(); i++ )
            {
                Debug.WriteLine(" grid_index = " + grid_index[i] + " grid_index's value = " + value[i] + " grid_index's id = " + id[i]);
            }

            {
                try
                {
                    // An action of 0 means the device took the request. The update popup then
                    // stays open until the completion wait returns.
                    grid_set_res_no_data = await PostRequest_Grid_Set(grid_index, value, id);
                    if (grid_set_res_no_data.action == 0)
                    {
                        await Navigation.PushPopupAsync(new Setting_Updating_Popup(8));
                        var w = await grid_settings_check_complete();
                        await Navigation.PopPopupAsync();
                        if (w)
                        {
                            Go_To_Next_Page();
                        }
                    }

                    // test_dc1 runs whether or not the set was accepted. Code 1 moves on, code 3
                    // reports the first inverter id in the error list, and code 2 does nothing
                    // further.
                    var w2 = await test_dc1();
                    if (w2 == 1)
                    {
                        Go_To_Next_Page();
                    }
                    else if (w2 == 3)
                    {
                        await DisplayAlert("", Lang_Output[8] + grid_parameter_write_err_list[0], "OK");
                        return;
                    }
                }
                catch (Exception Err)
                {
                    Debug.WriteLine("Set country /Set Finished failed due to " + Err);
                    await DisplayAlert("", Lang_Display[10], "Ok");
                }
            }
        }
        /// <summary>
        /// Skips the country choice. It restores the network settings, asks the device to change
        /// standby state, and waits for completion when that request is taken. test_dc1 then
        /// decides, and the page moves on at most once, through next_page.
        /// </summary>
        async void Btn_Skip_Clicked(object sender, EventArgs e)
        {
            int next_page = 0;
            // skip and go to grid config page

            try
            {
                //try reset to original state
                set_local_ip_lan("169.254.28.25");
                change_to_wifi_mode();

                grid_set_status_res grid_set_status = await PostRequest_Grid_Set_Status();
				// Clears the chosen country index whatever the standby reply was.
				all_country_index = 0;
                // Only an accepted standby change (action 0) shows the popup and waits for
                // completion.
                if(grid_set_status.action == 0)
                {                  
                    await Navigation.PushPopupAsync(new Setting_Updating_Popup(8));
                    var w = await grid_settings_check_complete();

                    await Navigation.PopPopupAsync();
                    if (w)
                    {
                        next_page = 1;
        
                    }
                }

                var w2 = await test_dc1();
                if (w2 == 1)
                {
                    //close all popup and go to grid-config page
                    next_page = 1;
                    // The cache directory is deleted only on the path where test_dc1 reports full
                    // success.
                    Cache_Directory_Delete();
                }
                else if (w2 == 3)
                {
                    await DisplayAlert("", Lang_Output[8] + grid_parameter_write_err_list[0], "OK");
                    return;
                }

                // This is the single place where this handler navigates, so both success paths
                // lead to one page change.
                if (next_page == 1)
                    Go_To_Next_Page();

            }
            catch(Exception Err)
            {
                // On any exception the loading indicator is hidden before the alert.
                Loading_Country_Label.IsVisible = false;
                loading.IsVisible = false;
                loading.IsRunning = false;

                Debug.WriteLine("Skip failed due to " + Err);
                await DisplayAlert("", Lang_Display[10], "Ok");
            }
        }
        /// <summary>
        /// Registers an account with the cloud service using the given details, with created_from
        /// fixed, and returns the parsed RES_Info. A non-success status returns the shared no_res
        /// object.
        /// </summary>
        async Task<RES_Info> PostRequest_Register(string email, string pw, string plant_name, string country, string time_zone)
        {
            var req = new add_account { email=email, password=pw, name=plant_name, country=country,time_zone =time_zone, created_from="SELLER_APP" };
            string req_json = JsonConvert.SerializeObject(req);

            //DO REGISTER
            {
                string data;
                string url;

                url = Global.Network_Cloud_URL + "register";
                using (HttpClient client = new HttpClient())
                {
                    HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
                    request.Content = new StringContent(req_json, Encoding.UTF8, "application/json"); // CONTENT-TYPE header  
                    using (HttpResponseMessage message = await client.SendAsync(request))
                    {
                        if (!message.IsSuccessStatusCode)
                            return no_res;

                        var input = await message.Content.ReadAsStringAsync();
                        data = input;
                    }
                }

                RES_Info res_data = JsonConvert.DeserializeObject<RES_Info>(data);

                return res_data; //success or failed
            }
        }
        /// <summary>
        /// Sends the chosen grid codes as grid_code and the grid_index list as
        /// grid_region_context0. IntallSettings_Clicked fills grid_index with inverter ids, so that
        /// field carries the same ids as id.
        /// </summary>
        async Task<grid_get_res> PostRequest_Grid_Set(List<int> grid_index, List<int> value, List<int> id)
        {
            var req = new grid_get_req();
            var req_res = new grid_get_req_res();
            req_res.grid_code = value;
            req_res.sn = new List<int>() { 0, 0, 0, 0 };
            req_res.id = id;
            req_res.grid_region_context0 = grid_index;

            req.req = req_res;

            string req_json = JsonConvert.SerializeObject(req);

            string res_data;
            string url;

            url = URL_GET + "grid_set"; //EXP2

            Debug.WriteLine("grid_set");
            using (HttpClient client = new HttpClient())
            {
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
                request.Content = new StringContent(req_json, Encoding.UTF8, "application/json"); // CONTENT-TYPE header  
                using (HttpResponseMessage message = await client.SendAsync(request))
                {
                    // An HTTP failure returns the shared grid_get_res_no_data object, the same one
                    // PostRequest_Grid_Get returns.
                    if (!message.IsSuccessStatusCode)
                        return grid_get_res_no_data;

                    var input = await message.Content.ReadAsStringAsync();
                    res_data = input;
                }
            }

            Debug.WriteLine("grid_set: " + res_data);

            grid_get_res data = JsonConvert.DeserializeObject<grid_get_res>(res_data);

            return data;
        }
        /// <summary>
        /// Posts the fixed request "smart" to the standby change endpoint and returns the parsed
        /// status.
        /// </summary>
        async Task<grid_set_status_res> PostRequest_Grid_Set_Status()
        {
            var req = new change_to_standby_req();

            req.req = "smart";

            string req_json = JsonConvert.SerializeObject(req);

            string res_data;
            string url;

            url = URL_GET + "/commission/system/standby/change"; //EXP2

            Debug.WriteLine("/commission/system/standby/change");
            using (HttpClient client = new HttpClient())
            {
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
                request.Content = new StringContent(req_json, Encoding.UTF8, "application/json"); // CONTENT-TYPE header  
                using (HttpResponseMessage message = await client.SendAsync(request))
                {
                    // On HTTP failure, returns a failed status (action -1).
                    if (!message.IsSuccessStatusCode)
                        return new grid_set_status_res() { action = -1 };

                    var input = await message.Content.ReadAsStringAsync();
                    res_data = input;
                }
            }

            Debug.WriteLine("grid_set: " + res_data);

            // On success the reply body is parsed as-is; its action value is what Btn_Skip_Clicked
            // tests.
            grid_set_status_res data = JsonConvert.DeserializeObject<grid_set_status_res>(res_data);

            return data;
        }
        /// <summary>
        /// Builds a Net_Info body from the given interface, protocol and addresses and posts it to
        /// url. It returns the reply text, or "Fail" on a non-success status.
        /// </summary>
        async Task<string> PostRequest_Set_Net_Info(string URL, string url, string Interface, string Protocol, string IP_addr, string Subnet_Mask,
            string Gateway_IP, string DNS1, string DNS2)
        {
            var req = new Net_Info(); //assign ip address
            req.ipv4_interface = Interface;
            req.connect_protocol = Protocol;
            req.ip = IP_addr;
            req.netmask = Subnet_Mask;
            req.gateway = Gateway_IP;
            // The two DNS values always go as a two-entry list, even when they are blank.
            req.dns = new List<string> { DNS1,DNS2 };

            string res_data;
            string req_json = JsonConvert.SerializeObject(req);
            using (HttpClient client = new HttpClient())
            {
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
                request.Content = new StringContent(req_json, Encoding.UTF8, "application/json"); // CONTENT-TYPE header  
                using (HttpResponseMessage message = await client.SendAsync(request))
                {
                    if (!message.IsSuccessStatusCode)
                        return "Fail";

                    var input = await message.Content.ReadAsStringAsync();
                    res_data = input;
                }
            }

            return res_data;
        }
        /// <summary>
        /// Resolves the device by host name and points Global.DC1_IP at its first address on port
        /// 81. It then posts a fixed WiFi address setting, waits, and checks completion. It returns
        /// 1 when the set finished with no failed inverter, 3 when it finished with failures, and 2
        /// otherwise.
        /// </summary>
        async public Task<int> test_dc1()
        {
            IPHostEntry host;

            // Dns.GetHostEntry is synchronous and blocks the calling thread while the name
            // resolves.
            host = Dns.GetHostEntry("dc1.local");
            if (host != null)
            {
                Debug.WriteLine("DC1 host.AsddressList.Length = " + host.AddressList.Length);
                Global.DC1_IP = "http://" + host.AddressList[0].ToString() + ":81";


                string set_IP = "192.168.4.10";

                Debug.WriteLine("change_to_wifi_mode..., put dc1 ip " + Global.DC1_IP + " to set_ip " + set_IP);
                // Gateway and both DNS fields are passed as single spaces, and the reply text is
                // not checked.
                await PostRequest_Set_Net_Info(Global.DC1_IP, Global.DC1_IP + "/set_ip", "WiFi", Global.Protocol, set_IP, "255.255.255.0", " ", " ", " ");
                // The pause gives the device time before the completion check is polled.
                await Task.Delay(200);

                bool grid_set_ok = await grid_settings_check_complete();
                // With completion reported, an empty error list means full success (1), and a
                // non-empty one means partial success (3).
                if (grid_set_ok && grid_parameter_write_err_list.Count() == 0)
                    return 1;
                else if (grid_set_ok && grid_parameter_write_err_list.Count() > 0)
                {
                    Debug.WriteLine("not all country has been set successfully, check whether other countries need to be modified");
                    return 3;
                }
                else
                {
                    Debug.WriteLine("Need to check connection");
                    return 2;
                }
            }
            else
            {

                Debug.WriteLine("Host failed");
                return 2;
            }

        }
        /// <summary>
        /// Resolves the device again and refreshes Global.DC1_IP, then shows a toast and opens
        /// GridConfigurationPage. Being async void, it returns to callers before the navigation
        /// finishes.
        /// </summary>
        async public void Go_To_Next_Page()
        {
            IPHostEntry host;

            host = Dns.GetHostEntry("dc1.local");
            if (host != null)
            {
                Global.DC1_IP = "http://" + host.AddressList[0].ToString() + ":81";
                Debug.WriteLine("DC1 Connected!!");
                Toast.MakeText(Android.App.Application.Context, "DC1 Connected!", ToastLength.Short).Show();

                Debug.WriteLine("Go To GridConfigurationPage");

                await ContentPage_Navigation(new GridConfigurationPage());


            }
            else
            {
                Debug.WriteLine("Wifi can't connected");
                Toast.MakeText(Android.App.Application.Context, "DC1 Connected Fail!!", ToastLength.Short).Show();

            }
        }
        /// <summary>
        /// Returns (id, model, DSP main, DSP sub) for one inverter. A valid firmware reply gives
        /// model "Unknown" with the reported versions. An invalid one falls back to the Global
        /// defaults and reads the model name from the UI config. HTTP failures give the fixed pair
        /// 5 and 15.
        /// </summary>
        async Task<Tuple<int, string, int, int>> Check_Inv_FW_Version(int id)
        {
            string data;
            string url;
            // The Global defaults seed the locals; the firmware reply below overwrites them.
            int Inv_DSP_Main_Version = Global.DSP_Main;
            int Inv_DSP_Sub_Version = Global.DSP_Sub;

            url = URL_GET + "get_inv_fw_version";
            usr_id_get_req req = new usr_id_get_req { inv_id = id };
            string req_json = JsonConvert.SerializeObject(req);
            Debug.WriteLine("DC1_Country id req " + id);
            using (HttpClient client = new HttpClient())
            {
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
                request.Content = new StringContent(req_json, Encoding.UTF8, "application/json"); 
                using (HttpResponseMessage message = await client.SendAsync(request))
                {
                    if (!message.IsSuccessStatusCode)
                        return new Tuple<int, string, int, int>(id, "Unknown", 5, 15); //default

                    var input = await message.Content.ReadAsStringAsync();
                    data = input;
                }
            }
            Debug.WriteLine("JSON: {0}", data);

            FW_version_get_res result_data = JsonConvert.DeserializeObject<FW_version_get_res>(data);
            // Only the first fw_data entry is used.
            Inv_DSP_Main_Version = result_data.fw_data[0].dsp_main;
            Inv_DSP_Sub_Version = result_data.fw_data[0].dsp_sub;
            Debug.WriteLine("ID "  + id + ", Inv_DSP_Main_Version = " + Inv_DSP_Main_Version + ", Inv_DSP_Sub_Version = " + Inv_DSP_Sub_Version);

            // Main 0, or either part 255 or more, counts as invalid. Example: main 3 and sub 20
            // skip this block and return (id, "Unknown", 3, 20).
            if (Inv_DSP_Main_Version == 0 || Inv_DSP_Main_Version >= 255 || Inv_DSP_Sub_Version >= 255)
            {
                Debug.WriteLine("Failed ID "  + id +  " UseDefaultVersion, Inv_DSP_Main_Version = " + Inv_DSP_Main_Version + ", Inv_DSP_Sub_Version = " + Inv_DSP_Sub_Version);

                Inv_DSP_Main_Version = Global.DSP_Main;
                Inv_DSP_Sub_Version = Global.DSP_Sub;
                url = URL_GET + "get_ui_config";

                string model_type_string;
                int model_type;
                using (HttpClient client = new HttpClient())
                {
                    HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
                    // The same inv_id body is sent to the config endpoint.
                    request.Content = new StringContent(req_json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage message = await client.SendAsync(request))
                    {
                        if (!message.IsSuccessStatusCode)
                            return new Tuple<int, string, int, int>(id, "Unknown", 5, 15);

                        var input = await message.Content.ReadAsStringAsync();
                        data = input;
                    }
                }
                // The config reply is parsed twice: as Model_Info for the model name and as
                // Model_type_get_res for the serial number.
                model_data = JsonConvert.DeserializeObject<Model_Info>(data);
                Model_type_get_res data_2 = JsonConvert.DeserializeObject<Model_type_get_res>(data);

                string format = ".##";
                // Takes serial characters 3 to 5 in lower case, so the serial must have at least
                // six characters. Example: "ABC015XYZ" gives "015".
                model_type_string = data_2.dc1.serial_number.Substring(3, 3).ToLower();
                Debug.WriteLine("Default model_type_string = " + model_type_string);
                try
                {
                    var floatValue = float.Parse(model_type_string);// 15
                    string s2 = floatValue.ToString(format);
                    // Example: "015" parses to 15, so model_type is 1500. The parsed value is only
                    // logged; whether parsing succeeds decides which return is used.
                    model_type = (int)(floatValue * 100);
                    Debug.WriteLine("ID "  + id + ", model_type = " + model_type + ", First Time, Get Model: " + model_data.Model);
                }
                catch
                {
                    // A serial part that is not a number still returns the model name, but with
                    // the fixed pair 5 and 15.
                    return new Tuple<int, string, int, int>(id, model_data.Model, 5, 15);
                }


                // Returns the Global default versions read into the locals above.
                return new Tuple<int, string, int, int>(id, model_data.Model, Inv_DSP_Main_Version, Inv_DSP_Sub_Version);
            }
            else
                return new Tuple<int, string, int, int>(id, "Unknown", Inv_DSP_Main_Version, Inv_DSP_Sub_Version); //verion different will show "unknown"
        }

        // From DC1_CountrySetPage.View.xaml.cs: a second constructor (the one in DC1_CountrySetPage.xaml.cs also sets the language)
        public DC1_CountrySetPage()
        {
            // Only loads the XAML layout.
            InitializeComponent();
        }

        // From DC1_CountrySetPage.InstallSetting.xaml.cs: another product's model request (https with Basic authorization to Global.WiFi_Setting_3_0_url_my, Modbus_Set_Page); the DC1's is app_connection (.GridGet)
        public  async Task<string> PostRequest_GridSet_Get_Model()
        {
            // Posts to the grid endpoint of the WiFi setting URL over https, with a 30-second
            // timeout. The body asks for indexes 1 and 133 of the current dongle's inverter, and
            // the raw reply text is returned whatever its status.
            string Get_url;
            var url = (Global.WiFi_Setting_3_0_url_my + "setting").Replace("http://", "https://");
            var client = new HttpClient();
            

            
            client.Timeout = TimeSpan.FromSeconds(30);

            // The Basic authorization header is added only while Global.Authenticate_flag is 0;
            // setting the flag to 1 stops every later call from adding it.
            if (Global.Authenticate_flag == 0)
            {
                if (Global.WiFi_3_0)
                {
                    // The WiFi 3.0 setting selects which stored credential is sent.
                    client.DefaultRequestHeaders.Add("Authorization", "Basic " + Global.Authenticate);
                }
                else
                {
                    client.DefaultRequestHeaders.Add("Authorization", "Basic " + Global.Authenticate_tl3);
                }

                Global.Authenticate_flag = 1;
            }

            // The grid URL replaces the settings URL built above; both are switched from http to
            // https.
            url = (Global.WiFi_Setting_3_0_url_my + "grid").Replace("http://", "https://");

            if (Global.WiFi_3_0)
            {
                // WiFi 3.0 sends three ids, padded with -1. Example: inverter id 2 gives
                // {"ids":[2, -1, -1], "indexes": [1, 133] }, while the other form gives
                // {"ids":[2], ...}.
                Get_url = "{\"ids\":" + "[" + Modbus_Set_Page.Inv_id[Global.DongleIndex] + ", -1, -1" + "], \"indexes\": [1, 133] }";
            }
            else
            {
                Get_url = "{\"ids\":" + "[" + Modbus_Set_Page.Inv_id[Global.DongleIndex] + "], \"indexes\": [1, 133] }";
            }
           
            // StringContent without a media type sends the body as UTF-8 text/plain, not as JSON.
            HttpResponseMessage response = await client.PostAsync(url, new StringContent(Get_url));

            var content = await response.Content.ReadAsStringAsync();

            client.Dispose();

            return content;
        }
    }
}
