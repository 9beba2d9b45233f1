/*
 * Talks to the connection device over HTTP and drives the page's wait-for-reconnect status
 * display. Four request methods post the same JSON envelope, a url tag plus a mode string, and
 * parse the reply into response, RS485_Info, WiFi_Info or WiFi_Info_Search, returning a fallback
 * object instead of throwing when the exchange fails. PostRequest_Wifi_Status sends a block number
 * the same way. Connect_Countdown is one polling tick: it checks the phone is still on
 * Target_DC1_SSID, reads per-inverter status words from Wifi_status, colours each selected
 * inverter's label and updates the status text. On failure it may call Wait_For_DC1_Connection,
 * and it shares state with the page through fields such as Connect_CountDown, All_Inverter_Back,
 * save_index_check and save_index_id.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading;
using Xamarin;
using System.Net.Http;
using Device = Xamarin.Forms.Device;
using Newtonsoft.Json;
using Plugin.Settings;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using OxyPlot.Xamarin.Forms;
using Plugin.Connectivity;
using OxyPlot.Series;
using OxyPlot;
using Plugin.Geolocator;
using XLabs.Forms.Controls;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using static Modbusbutton3.MainPage;


namespace Modbusbutton3
{

    public partial class DC1_Connection_InverterPage : ContentPage
    {

        /// <summary>
        /// Reply body parsed by Json.NET; res holds one status word per inverter, which
        /// Connect_Countdown reads at index id - 1, so an id of 1 maps to res[0].
        /// </summary>
        public class response
        {
            public string url { set; get; }
            public string info { set; get; }
            public int[] res { set; get; }
            public string sn { set; get; }
            public int len { set; get; }
        }

        /// <summary>
        /// Request envelope, serialized with the property names as written, so mode "x" becomes
        /// {"url":"app_con_req","request":"x"}.
        /// </summary>
        public class app_connection_request
        {
            public string url { set; get; }
            public string request { set; get; }



        }



        /// <summary>
        /// Same shape as app_connection_request, but the second field is block, and it is sent with
        /// the url tag app_con_block_set.
        /// </summary>
        public class Block_Set
        {
            public string url { set; get; }
            public string block { set; get; }



        }


        /// <summary>
        /// Posts the app_con_req envelope carrying mode to URL and returns the parsed reply; a
        /// non-success status or any exception, including the 5-second timeout, yields no_res
        /// instead.
        /// </summary>
        public async Task<response> GetRequest(string mode, string URL)
        {
            var client = new HttpClient();


            try
            {


                // Serialization runs on a thread-pool thread via Task.Run, and the method waits
                // for it before the body is built.
                var app_connection_request_String = await Task.Run(() =>
                {
                    return JsonConvert.SerializeObject(new app_connection_request
                    {

                        url = "app_con_req",
                        request = mode



                    });
                });

                HttpContent content = new StringContent(app_connection_request_String, Encoding.UTF8, "application/json");

                // When this limit passes, PostAsync throws, and the catch below turns that into
                // no_res.
                client.Timeout = TimeSpan.FromSeconds(5);


                var s = await client.PostAsync(URL, content);


                if (!s.IsSuccessStatusCode)

                {
                    return no_res;

                }

                else //isSuccessStatusCode)
                {






                    await s.Content.ReadAsStringAsync();



                    // Json.NET throws on a body that is not valid JSON for response; that
                    // exception also lands in the catch and returns no_res.
                    return JsonConvert.DeserializeObject<response>(s.Content.ReadAsStringAsync().Result);



                }
            }
            catch (Exception)
            {
                return no_res;
            }

        }



        /// <summary>
        /// Posts the app_con_block_set envelope with Block_Num and parses the reply. Unlike the
        /// other requests it does not test the status code, so an error reply is still parsed, and
        /// only an exception, such as the 15-second timeout, an unreachable host or an unparsable
        /// body, returns no_res.
        /// </summary>
        public async Task<response> PostRequest_Wifi_Status(string Block_Num, string URL)
        {
            var client = new HttpClient();


            try
            {


                var app_connection_request_String = await Task.Run(() =>
                {
                    return JsonConvert.SerializeObject(new Block_Set
                    {

                        url = "app_con_block_set",
                        block = Block_Num



                    });
                });

                HttpContent content = new StringContent(app_connection_request_String, Encoding.UTF8, "application/json");

                client.Timeout = TimeSpan.FromSeconds(15);


                var s = await client.PostAsync(URL, content);


                await s.Content.ReadAsStringAsync();



                return JsonConvert.DeserializeObject<response>(s.Content.ReadAsStringAsync().Result);
            }
            catch (Exception)
            {
                return no_res;
            }

        }


        /// <summary>
        /// Same flow as GetRequest with a 15-second timeout, parsing into RS485_Info and returning
        /// RS485_Info_no_result on a non-success status or an exception.
        /// </summary>
        public async Task<RS485_Info> Get_Request_RS485_Info(string mode, string URL)
        {
            var client = new HttpClient();


            try
            {


                var app_connection_request_String = await Task.Run(() =>
                {
                    return JsonConvert.SerializeObject(new app_connection_request
                    {

                        url = "app_con_req",
                        request = mode



                    });
                });

                HttpContent content = new StringContent(app_connection_request_String, Encoding.UTF8, "application/json");

                client.Timeout = TimeSpan.FromSeconds(15);


                var s = await client.PostAsync(URL, content);


                if (!s.IsSuccessStatusCode)

                {
                    return RS485_Info_no_result;

                }

                else //isSuccessStatusCode)
                {






                    await s.Content.ReadAsStringAsync();



                    return JsonConvert.DeserializeObject<RS485_Info>(s.Content.ReadAsStringAsync().Result);



                }
            }
            catch (Exception)
            {
                return RS485_Info_no_result;
            }

        }



        /// <summary>
        /// Same flow again, parsing into WiFi_Info with WiFi_Info_no_result as the fallback.
        /// </summary>
        public async Task<WiFi_Info> Get_Request_WiFi_Info(string mode, string URL)
        {
            var client = new HttpClient();


            try
            {


                var app_connection_request_String = await Task.Run(() =>
                {
                    return JsonConvert.SerializeObject(new app_connection_request
                    {

                        url = "app_con_req",
                        request = mode



                    });
                });

                HttpContent content = new StringContent(app_connection_request_String, Encoding.UTF8, "application/json");

                client.Timeout = TimeSpan.FromSeconds(15);


                var s = await client.PostAsync(URL, content);


                if (!s.IsSuccessStatusCode)

                {
                    return WiFi_Info_no_result;

                }

                else //isSuccessStatusCode)
                {






                    await s.Content.ReadAsStringAsync();



                    return JsonConvert.DeserializeObject<WiFi_Info>(s.Content.ReadAsStringAsync().Result);



                }
            }
            catch (Exception)
            {
                return WiFi_Info_no_result;
            }

        }



        /// <summary>
        /// On any failure this returns WiFi_Info_Search_no_data rather than throwing.
        /// </summary>
        public async Task<WiFi_Info_Search> Get_Request_WiFi_Info_Search(string mode, string URL)
        {
            var client = new HttpClient();


            try
            {


                var app_connection_request_String = await Task.Run(() =>
                {
                    return JsonConvert.SerializeObject(new app_connection_request
                    {

                        url = "app_con_req",
                        request = mode



                    });
                });

                HttpContent content = new StringContent(app_connection_request_String, Encoding.UTF8, "application/json");

                // Fifteen seconds, three times GetRequest's limit; when it passes, the exception
                // ends in the catch.
                client.Timeout = TimeSpan.FromSeconds(15);


                var s = await client.PostAsync(URL, content);


                if (!s.IsSuccessStatusCode)

                {
                    return WiFi_Info_Search_no_data;

                }

                else //isSuccessStatusCode)
                {






                    await s.Content.ReadAsStringAsync();



                    return JsonConvert.DeserializeObject<WiFi_Info_Search>(s.Content.ReadAsStringAsync().Result);



                }
            }
            catch (Exception)
            {
                return WiFi_Info_Search_no_data;
            }

        }

        /// <summary>
        /// One tick of the reconnect wait. It reads Connect_CountDown but never changes it, and
        /// All_Inverter_Back keeps its value between ticks, which matters in the catch path.
        /// </summary>
        private async Task Connect_Countdown()
        {
            
                try
                {

                    // The thrown exception sends a tick that is off the target network into the
                    // catch, which shows the failure text and may reconnect.
                    if (Target_DC1_SSID != WiFi_Control_Center.Get_Current_Connected_SSID(1))
                    {
                        throw new Exception();
                    }

                    response Read_response = await Wifi_status();


                    // The dot count cycles with the tick: remainder 0 gives two dots, 1 gives four
                    // and 2 gives six, so tick 7 (7 % 3 = 1) shows four dots.
                    if (Connect_CountDown % 3 == 0)
                    {

                        Running_UI.Is_Running_Text = Lang_Display[17] + "..";
                        Connect_Status.Text = Lang_Display[17] + "..";
                    }
                    else if (Connect_CountDown % 3 == 1)
                    {

                        Running_UI.Is_Running_Text = Lang_Display[17] + "....";
                        Connect_Status.Text = Lang_Display[17] + "....";
                    }
                    else
                    {

                        Running_UI.Is_Running_Text = Lang_Display[17] + "......";
                        Connect_Status.Text = Lang_Display[17] + "......";
                    }


                string Origin_Check_String = "";
                foreach (var s in save_index_check)
                {
                    Origin_Check_String += s.ToString() + ",";
                }

                string Origin_id_String = "";
                foreach (var s in save_index_id)
                {
                    Origin_id_String += s.ToString() + ",";
                }



                for (int fii = 1; fii <= 20; fii++)
                {
                    var imgIcon1 = StackStart.FindByName<Label>(Wifi_SN_Name + fii.ToString());
                }


                // last_checked is one-based into save_index_id, and the id is one-based into res:
                // with last_checked 3 and save_index_id[2] = 5, the word read is res[4]. An index
                // out of range throws into the catch.
                var result = Read_response.res[save_index_id[last_checked - 1] - 1];


                if ((result & 0x08) == 0x08 || (result & 0x04) == 0x04 || (result & 0x10) == 0x10 || (result & 0x20) == 0x20 || (result & 0x40) == 0x40 ||
                    !((result & 0x08) != 0x08 && (result & 0x04) != 0x04 && (result & 0x10) != 0x10 && (result & 0x20) != 0x20 && (result & 0x40) != 0x40))
                {
                        // Starts true and is cleared by any selected slot whose status word lacks
                        // bit 0x08, so it ends true only if every checked slot has that bit.
                        All_Inverter_Back = true;
                        for (var i = 0; i < 20; i++)
                        {
                            if (save_index_check[i])
                            {
                            var result1 = Read_response.res[save_index_id[i] - 1];

                            // A word of 0x0C has bit 0x08 and turns the label blue, while 0x04
                            // lacks it and turns the label red. Labels are found by Wifi_SN_Name
                            // plus the one-based slot number.
                            if ((result1 & 0x08) != 0x08)
                            {


                                StackStart.FindByName<Label>(Wifi_SN_Name + (i + 1).ToString()).TextColor = Color.Red;
                                All_Inverter_Back = false;
                            }
                            else
                            {
                                StackStart.FindByName<Label>(Wifi_SN_Name + (i + 1).ToString()).TextColor = Color.Blue;
                            }
                        }

                        }
                        // At tick 900 the alert lists every checked slot still lacking bit 0x08
                        // after Lang_Display[25]; with slots 2 and 7 missing, the message is that
                        // text followed by ",2,7".
                        if (Connect_CountDown == 900)
                        {
                            



                        string Finish_Inverter = Lang_Display[25];



                            for (var i = 0; i < 20; i++)
                            {
                                if (save_index_check[i])
                                {
                                    if ((Read_response.res[save_index_id[i] - 1] & 0x08) != 0x08)//get state
                                    {
                                        Finish_Inverter = Finish_Inverter + "," + (i + 1).ToString();
                                    }
                                }
                            }

                        // DisplayAlert completes only when the user dismisses it, so the set
                        // button is enabled again after the ok.
                        await DisplayAlert("", Finish_Inverter, "ok");





                            Btn_set_WiFi.IsEnabled = true;





                        }


                    }
                    // With the retrofit box checked, only Connect_Status gets Lang_Display[16];
                    // otherwise both texts get Lang_Display[15]. Either way the spinner stops and
                    // the set button is disabled.
                    if (All_Inverter_Back)
                    {
                        if (CheckBox_RetroFit.IsChecked)
                        {
                            Connect_Status.Text = Lang_Display[16];
                        }
                        else
                        {
                            Running_UI.Is_Running_Text = Lang_Display[15];
                            Connect_Status.Text = Lang_Display[15];
                        }

                       


                        loading.IsRunning = false;
                        Btn_set_WiFi.IsEnabled = false;
                    }





                }
                catch (Exception ex)
                {
                    // Reconnects to the logger only on every 30th failing tick, counting tick 0.
                    // This keeps Wait_For_DC1_Connection from being called on every poll.
                    if ((Connect_CountDown % 30) == 0)
                    {


                        // Global.RequestNetwork_Is_Working is true only while
                        // Wait_For_DC1_Connection is awaited; if that call throws, the exception
                        // leaves the catch and both flags keep the values they had.
                        Global.RequestNetwork_Is_Working = true;

                        WiFi_Control_Center n = new WiFi_Control_Center();
                        await n.Wait_For_DC1_Connection();

                        WiFi_Control_Center.Is_Selecting_Device = false;
                        Global.RequestNetwork_Is_Working = false;


                    }
                    // Failure text follows the same three-step cycle with a trailing "!". A
                    // negative count gives a negative remainder in C# and matches none of the
                    // three branches, so the text stays as it was.
                    if (Connect_CountDown % 3 == 0)
                    {

                        Running_UI.Is_Running_Text = Lang_Display[18] + "..!";
                        Connect_Status.Text = Lang_Display[18] + "..!";
                    }
                    else if (Connect_CountDown % 3 == 1)
                    {

                        Running_UI.Is_Running_Text = Lang_Display[18] + "....!";
                        Connect_Status.Text = Lang_Display[18] + "....!";
                    }
                    else if (Connect_CountDown % 3 == 2)
                    {

                        Running_UI.Is_Running_Text = Lang_Display[18] + "......!";
                        Connect_Status.Text = Lang_Display[18] + "......!";

                    }




                    // All_Inverter_Back here is whatever an earlier tick or step left, since the
                    // throw can come before it is reset; when it is true, both texts get
                    // Lang_Display[16] whatever the retrofit box says.
                    if (All_Inverter_Back)
                    {


                        Running_UI.Is_Running_Text = Lang_Display[16];
                        Connect_Status.Text = Lang_Display[16];


                        loading.IsRunning = false;
                        Btn_set_WiFi.IsEnabled = false;
                    }
                }
            }
        }
    }
#pragma warning restore 612, 618
