// Members of DC1_Home_Without_Meter from another class of the same name (another app), or repeats of
// members built elsewhere: moved here unchanged and kept out of the build (see README.md).
using Newtonsoft.Json;
using OxyPlot;
using OxyPlot.Series;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    public partial class DC1_Home_Without_Meter
    {
        // from DC1_Home_Without_Meter.xaml.cs (lines 1005-1037)
        #region Q symbol Definition
        async void TapQ_symbol(object sender, EventArgs args)
        {
            // Shows a single alert whose title, message and button text are entries 127, 128 and
            // 129 of Lang_Display, and does nothing else.
            await DisplayAlert(Lang_Display[127], Lang_Display[128], Lang_Display[129]);
            return;
        }

        //Check Inverter has connect to internet (Online Monitoring)
        public async Task<int> test_internet()
        {
            // Sets the shared URL field to Global.DC1_IP as a side effect, then asks the online
            // API whether it knows this inverter's serial. Returns 1 on a 2xx reply and 0
            // otherwise. Only the status code is checked; the response body is never read.
            URL = Global.DC1_IP;
            HttpClient client = new HttpClient();
            // TimeSpan(days, hours, minutes, seconds, milliseconds) means Global.Http_Timeout is
            // read as milliseconds; for example, 3000 gives a three-second limit.
            client.Timeout = new System.TimeSpan(0, 0, 0, 0, Global.Http_Timeout);
            try
            {
                // The query carries Global.D1_Serial_Number and a fixed model=1, joined onto
                // Global.CSS_API_Website by plain string concatenation.
                HttpResponseMessage response = await client.GetAsync(Global.CSS_API_Website + "InverterAPI/Index?serial=" + Global.D1_Serial_Number + "&model=1");
                if (response.IsSuccessStatusCode)//Work
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch
            {
                // Any exception, including an HttpClient timeout or a DNS failure, maps to 0.
                // Callers therefore cannot tell an offline inverter from a failed request.
                return 0;
            }
        }
        #endregion
        // from DC1_Home_Without_Meter.xaml.cs (lines 991-1003)
        #region Concact & Term of Service Definition
        public async void Btn_ContactUS(object sender, EventArgs e)
        {
            // The handler only waits for NavigationDelay and then broadcasts a message. The page
            // that subscribes to this exact string does the navigation, so the text must match the
            // subscriber's key.
            await NavigationDelay();
            MessagingCenter.Send(this, "Switch_to_ContactUs_Page");
        }

        /// <summary>
        /// Works like Btn_ContactUS, with the "Switch_to_Terms_of_Service_Page" key.
        /// </summary>
        public async void Btn_TermsofService(object sender, EventArgs e)
        {
            await NavigationDelay();
            MessagingCenter.Send(this, "Switch_to_Terms_of_Service_Page");
        }
        #endregion
        // from DC1_Home_Without_Meter.xaml.cs (lines 930-989)
        #region Request String

        private async Task<Energy_Info> PostRequest_Energy_Info(string request, string y, string m, string d)
        {
            var httpClient = new HttpClient();
            httpClient.Timeout = new System.TimeSpan(0, 0, 0, 0, Global.Http_Timeout);
            var json = M.MTCPClient(URL, request, y, m, d, request, lang.Send_Data_Mode_FIVE_ONLY);//request means unused

            try
            {
                var response = await httpClient.PostAsync("http://" + URL + "/", new StringContent(json));

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    // The reply is stored in the E_data field, not in a local, so other members
                    // that read E_data see the latest reply.
                    E_data = JsonConvert.DeserializeObject<Energy_Info>(content);
                }
                // On a non-success status, E_data is not touched. The caller then gets whatever an
                // earlier call stored, which is null if no call has succeeded yet.
                return E_data;
            }
            catch
            {
                // On any exception, no_res is returned instead of E_data. Update_Date_Picker and
                // RefreshEnergyView read fields from whatever comes back, so any failure there
                // lands in their own catch blocks.
                return no_res;
            }
        }

        private async Task<TimeRange_Info> PostRequest_TimeRange_Info(string request)
        {
            // The command sent is always "GetInverterDateRangeLifeTime", posted to the shared URL
            // with Global.FunctionTimeout. The raw reply is parsed by
            // JSON_ConvertToClass.get_TimeRange_Info. test_inverter treats result == "ok" on this
            // object as proof that the inverter answers.
            var response = await CURL.function("POST", URL, "GetInverterDateRangeLifeTime", Global.FunctionTimeout, lang.Send_Data_Mode_FIFTY_SIX_ONLY);
            JSON_ConvertToClass jtoc = new JSON_ConvertToClass();
            return jtoc.get_TimeRange_Info(response);
        }

        /// <summary>
        /// Builds the same kind of MTCPClient payload as PostRequest_Energy_Info, with the year,
        /// month and day from the pickers. The reply is stored in the file_status field, and the
        /// method returns its filename.
        /// </summary>
        private async Task<String> PostRequest_Download_File(string request, String y, String m, String d)
        {
            var httpClient = new HttpClient();
            httpClient.Timeout = new System.TimeSpan(0, 0, 0, 0, Global.Http_Timeout);
            var json = M.MTCPClient(URL, request, y, m, d, request, lang.Send_Data_Mode_FIVE_ONLY);//request means unused
            try
            {
                var response = await httpClient.PostAsync("http://" + URL + "/", new StringContent(json));
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    file_status = JsonConvert.DeserializeObject<File_Info>(content);
                }
                // On a non-success status, this returns the filename from the previous successful
                // reply, since file_status is not reset.
                return file_status.filename;
            }
            catch
            {
                // "NO connection" is the only failure marker. A caller that needs to spot a
                // failure must compare against this exact text; Btn_Download_Clicked ignores the
                // result.
                return "NO connection";
            }
        }
        #endregion
        // from DC1_Home_Without_Meter.xaml.cs (lines 916-928)
        #region Concact & Term of Service Definition
        private async void ItemClicked(object sender, EventArgs args)
        {
            // Acts only after Update_Grid_Lock_List has found a nonzero lock register. The null
            // check covers a failed PostRequest, which returns null. The alert body joins the
            // description, the reset text and the weekly note with blank lines between them.
            if (Grid_Error_Lock_Is_Appearing == true)
            {
                if (Grid_Lock_List != null)
                {
                    await DisplayAlert(Grid_Lock_List.Error_Lock_Message, Grid_Lock_List.Grid_Lock_Description + "\n\n" + Grid_Lock_List.Reset + "\n\n" + Grid_Lock_List.Description_Once_A_Week, lang.Con_ignore_Lock_Input);
                }
            }
        }
        #endregion
        // from DC1_Home_Without_Meter.xaml.cs (lines 853-888)
        void MonthPickerChanged(object sender, EventArgs e)
        {
            // Writes the new month index to the debug output only.
            System.Diagnostics.Debug.WriteLine("MonthPicker.SelectedIndex=" + MonthPicker.SelectedIndex);

            // Both branches redraw the plot and rebuild the day picker in the same order; only the
            // download button's state depends on whether D1 reports a data file for the selected
            // day.
            if (D1.p_file_day_have_data())
            {
                Btn_Download.IsEnabled = true;
                Btn_Download.IsVisible = true;
                makeplot();
                Refreshdaypicker();
            }
            else
            {
                Btn_Download.IsEnabled = false;
                Btn_Download.IsVisible = false;
                makeplot();
                Refreshdaypicker();
            }
        }
        /// <summary>
        /// Same download-button toggle as MonthPickerChanged, but the day picker is not rebuilt,
        /// because the month has not changed.
        /// </summary>
        void DayPickerChanged(object sender, EventArgs e)//Date Picker Changed
        {
            if (D1.p_file_day_have_data())
            {
                Btn_Download.IsEnabled = true;
                Btn_Download.IsVisible = true;
                makeplot();
            }
            else
            {
                Btn_Download.IsEnabled = false;
                Btn_Download.IsVisible = false;
                makeplot();
            }
        }
        // from DC1_Home_Without_Meter.xaml.cs (lines 758-849)
        private async void TimePicker_CheckedChanged(object sender, int e)//Production Page Load Function
        {
            // Calls OnAppearing directly without awaiting it; it runs up to its first await and
            // then continues alongside this handler. After the first successful start, it returns
            // early unless first_time_use_again is 1. The download button stays enabled but hidden
            // until a picker handler finds a file. Then exactly one chart becomes visible, chosen
            // by the first checked item from index 0 to 3.
            IsBusyL = true;
            OnAppearing();
            Btn_Download.IsEnabled = true;
            Btn_Download.IsVisible = false;

            if (TimePicker.Items[0].Checked == true)//Click and read file and refresh
            {
                EDay.IsVisible = true;
                EMonth.IsVisible = false;
                EYear.IsVisible = false;
                E20Year.IsVisible = false;
                // local_time_flag is reset before asking whether the log file for
                // current_picker_month exists.
                D1.local_time_flag = 0;
                if (await D1.RequestLogDataFileStatus((int)D1.current_picker_month) == true)//Check file is exsist , get data file from inverter
                {//If True , read data from master
                    // A current_picker_month of 32 is routed to Preview_Day_Readdata; any other
                    // value is passed to RequestDataFromFIle as the month number.
                    if (D1.current_picker_month == 32)
                    {
                        D1.Preview_Day_Readdata();
                    }
                    else
                    {
                        D1.RequestDataFromFIle((int)D1.current_picker_month);
                    }
                }
                // RefreshEDay runs even when the file check fails, drawing whatever
                // Global.lineseries already holds.
                RefreshEDay(Global.lineseries);
                IsBusyL = false;
            }
            else if (TimePicker.Items[1].Checked == true)
            {
                EDay.IsVisible = false;
                EMonth.IsVisible = true;
                EYear.IsVisible = false;
                E20Year.IsVisible = false;
                // Only the year branch awaits its loader. Here IsBusyL is cleared as soon as
                // ChangeEMonth returns.
                ChangeEMonth();
                IsBusyL = false;
            }
            else if (TimePicker.Items[2].Checked == true)
            {
                EDay.IsVisible = false;
                EMonth.IsVisible = false;
                EYear.IsVisible = true;
                E20Year.IsVisible = false;
                await ChangeEYear();
                IsBusyL = false;
            }
            else if (TimePicker.Items[3].Checked == true)
            {
                EDay.IsVisible = false;
                EMonth.IsVisible = false;
                EYear.IsVisible = false;
                E20Year.IsVisible = true;
                ChangeE20Year();
                IsBusyL = false;
            }
        }

        #region Read and Show energy of 20 years
        private async void Year20PickerChanged(object sender, EventArgs e)
        {
            // IsBusyL is set and cleared around a call to ChangeE20Year that is not awaited.
            IsBusyL = true;
            ChangeE20Year();
            IsBusyL = false;
        }

        #endregion

        #region Read and Save file 

        private async void Btn_Download_Clicked(Object sender, EventArgs e)
        {
            // Needs a selection in YearPicker, MonthPicker and DayPicker, because
            // SelectedItem.ToString() is called on each one. If DC1_IP is reachable, the inverter
            // is asked for the log file of that date; otherwise D1 builds a preview from the
            // DayPicker index.
            IsBusyL = true;
            if (await CrossConnectivity.Current.IsRemoteReachable(Global.DC1_IP))
            {
                await PostRequest_Download_File("GetLogDataFile",YearPicker.SelectedItem.ToString(),MonthPicker.SelectedItem.ToString(),DayPicker.SelectedItem.ToString());
            }
            else
            {
                await D1.Prepare_Preview_Day(DayPicker.SelectedIndex);
            }
            // The button is left enabled but hidden, so MonthPickerChanged and DayPickerChanged
            // can show it again when a file exists.
            Btn_Download.IsEnabled = true;
            Btn_Download.IsVisible = false;
            // Redraws from the data that was just fetched or prepared before IsBusyL is cleared,
            // though Refresh_Draw_Picker itself is not awaited.
            Refresh_Draw_Picker();
            IsBusyL = false;
        }
        #endregion
        // from DC1_Home_Without_Meter.xaml.cs (lines 702-733)
        #region Draw Chart Part
        private async void Refresh_Draw_Picker()
        {
            // Item 1 reloads the log file for current_picker_month, item 2 calls ChangeEMonth, and
            // item 3 handles the 20-year view. Item 0 does nothing.
            if (TimePicker.Items[1].Checked == true)
            {
                D1.local_time_flag = 0;
                if (await D1.RequestLogDataFileStatus((int)D1.current_picker_month) == true)//Check file is exsist , get data file from inverter
                {//If True , read data from master
                    System.Diagnostics.Debug.WriteLine("Refresh_Draw_Picker=True");
                    D1.RequestDataFromFIle((int)D1.current_picker_month);
                }
            }

            else if (TimePicker.Items[2].Checked == true)
            {
                ChangeEMonth();
            }
            else if (TimePicker.Items[3].Checked == true)
            {
                // Global.first_read_20Y is a one-shot flag shared across the app. On the first
                // pass it only sets YearPicker.SelectedIndex to 0 and marks the flag; later passes
                // call ChangeE20Year directly.
                if (Global.first_read_20Y == false)
                {
                    Global.first_read_20Y = true;
                    YearPicker.SelectedIndex = 0;
                }
                else
                {
                    ChangeE20Year();
                }
            }
        }
        #endregion
        // from DC1_Home_Without_Meter.xaml.cs (lines 531-699)
        #region Onload Clicked and first connect

        int first_time = 0;
        /// <summary>
        /// first_time and first_time_use together limit the connection loop in OnAppearing to one
        /// run per page instance. When first_time_use_again is 1, a single reconnection check runs
        /// instead; it is set back to 0 once the inverter is reachable again.
        /// </summary>
        int first_time_use = 0;
        int first_time_use_again = 0; //Detect Disconnection Status

        /// <summary>
        /// Runs each time the page appears and is also called from TimePicker_CheckedChanged. It
        /// checks the inverter through test_inverter, which returns 1, 0 or 255, and sends
        /// MessagingCenter messages that switch pages and refresh status labels elsewhere.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                // NavigationDelay finishes before any shared state changes. run_times counts
                // passes of the start-up loop below and is reset on every appearance.
                await NavigationDelay();
                System.Diagnostics.Debug.WriteLine("Now Page start appearing=========================================================================");
                Is_OnAppearing = true;
                Global.Is_Subscribe_Home = false;
                MessagingCenter.Send(this, "update_data_label");
                run_times = 0;

                System.Diagnostics.Debug.WriteLine("DC1_Home_Without_Meter First_time=" + first_time + " first_time_use=" + first_time_use + " first_time_use_again=" + first_time_use_again);
                // Reconnection path. A result of 255 leads to the retrofit page. A result of 0
                // sends updatestatus and No_Connection. Any other result re-reads the file status
                // for month 0 and returns to the home page, unless a file download is running.
                // Every branch returns before the first-time path.
                if (first_time_use_again == 1)
                {
                    System.Diagnostics.Debug.WriteLine("first_time_use_again=" + first_time_use_again);
                    int hac = await test_inverter();
                    if (hac == 255)//Retro_Fit
                    {
                        Mask_All_Message_During_RetroFit();//Mask Everything
                        // Task.Delay takes milliseconds, so the page switch waits
                        // Global.RequestTimeout ms after the messages are masked.
                        await Task.Delay(Global.RequestTimeout);
                        MessagingCenter.Send(this, "Switch_to_Retrofit_Page");
                    }
                    else if (hac == 0)//NOT WORK
                    {
                        System.Diagnostics.Debug.WriteLine("DC1 Detect Running times=" + run_times + "  robot=" + hac);
                        Mask_All_Message_During_RetroFit();
                        await Task.Delay(Global.RequestTimeout);
                        MessagingCenter.Send(this, "updatestatus");
                        MessagingCenter.Send(this, "No_Connection");
                        await Task.Delay(Global.RequestTimeout);
                        return;
                    }
                    else
                    {
                        if (!D1.Is_File_Downloading)
                        {
                            await D1.RequestLogDataFileStatus(0);
                            first_time_use_again = 0;
                            MessagingCenter.Send(this, "Switch_to_Home_Page");
                            MessagingCenter.Send(this, "SubscribeHome");
                        }
                    }
                    return;
                }
                bool status = true;
                // After the first run, this return means later appearances only send
                // update_data_label and reset run_times above.
                if (first_time != 0 || first_time_use !=0)
                {
                    return;
                }
                else
                {
                    // first_time is set before any await. A second call to OnAppearing during the
                    // loop therefore stops at the check above instead of starting a second loop.
                    first_time = 1;
                    // When the firmware check fails, an alert that includes Global.Last_Year is
                    // shown and the method returns with first_time already 1. The connection loop
                    // never runs for this page instance, and Is_OnAppearing stays true.
                    if (D1.Firmware_Check == false)//Show grid lock part
                    {
                        await DisplayAlert(Lang_Display[3], Lang_Display[19] + Global.Last_Year.ToString(), lang.Lang_Input[2]);
                        return;
                    }
                    if (status)
                    {
                        // Each test_inverter call may already retry up to Global.RequestTimeTimes
                        // times. A result of 0 waits 1200 ms and loops again without limit.
                        // No_Connection is sent only on the pass where run_times equals
                        // RequestTimeTimes. With 5, the fifth failing pass sends it, and later
                        // passes keep polling silently.
                        while (true)//Check Inverter work or not
                        {
                            int testction = await test_inverter();
                            System.Diagnostics.Debug.WriteLine("test_inverter()=" + testction);
                            run_times++;
                            if (run_times == Global.RequestTimeTimes)//timeout
                            {
                                MessagingCenter.Send(this, "No_Connection");
                            }
                            if (testction == 0)
                            {
                                await Task.Delay(1200);
                                continue;
                            }
                            else if (testction == 255)
                            {
                                // When Global.Old_Retrofit is true, a 255 result is treated like
                                // success. Another test_inverter call is started without awaiting,
                                // and start-up continues below.
                                if (Global.Old_Retrofit == false)
                                {
                                    Mask_All_Message_During_RetroFit();
                                    await Task.Delay(Global.RequestTimeout);
                                    MessagingCenter.Send(this, "Switch_to_Retrofit_Page");
                                    return;//Page should not work, but need to input return to notify break
                                }
                                else
                                {
                                    System.Diagnostics.Debug.WriteLine("=Old_Retrofit=:" + Global.Old_Retrofit);
                                    test_inverter();
                                    break;
                                }
                            }
                            else
                            {
                                // Shown once per app run: Global.API_IP_SETTING is set only after
                                // the user dismisses the alert.
                                if (!Global.API_IP_SETTING)
                                {
                                    System.Diagnostics.Debug.WriteLine(")================================API_Setting=" + Global.API_IP_SETTING + "=================================");
                                    await Application.Current.MainPage.DisplayAlert("", Global.DC1_IP + " and api.monitoring-portal.example connect complete ", "OK");
                                    Global.API_IP_SETTING = true;
                                }
                                test_inverter();
                                break;
                            }
                        }//While Endl
                   }
                }
                System.Diagnostics.Debug.WriteLine("DC1_Home AppearingResult:" + status);

                // On success, first_time_use is set to 1. If D1 is already downloading a file,
                // subscribers get the URL and a DataImport runs against it. Otherwise, this
                // follows the same home-page sequence as the reconnection path.
                if (status)
                {
                    first_time_use = 1;
                    if (D1.Is_File_Downloading)
                    {
                        MessagingCenter.Send(this, "DC1File", URL);
                        MessagingCenter.Send(this, "SubscribeHome");
                        DataImport d1 = new DataImport();
                        d1.URL = URL;
                        await d1.Run();
                    }
                    else
                    {
                        await D1.RequestLogDataFileStatus(0);
                        first_time_use_again = 0;
                        MessagingCenter.Send(this, "Switch_to_Home_Page");
                        MessagingCenter.Send(this, "SubscribeHome");
                    }
                }
                // Early returns above skip both the updatestatus message and the reset of
                // Is_OnAppearing.
                MessagingCenter.Send(this, "updatestatus");
                System.Diagnostics.Debug.WriteLine("Now Page end appearing=========================================================================");
                Is_OnAppearing = false;

            }
            catch (Exception ex)
            {
                // Any exception is logged and the page shows its no-connection state. If
                // first_time was already set, a later appearance does not retry the loop.
                System.Diagnostics.Debug.WriteLine("DC1_Home First_Connection_Mechanism:" + ex.ToString());
                DC1_Home_Display_NoConnection();
            }
        }
        #endregion
        // from DC1_Home_Without_Meter.xaml.cs (lines 437-528)
        private async Task<Grid_Lock_Info> PostRequest(string URL, string cmd)
        {
            // The command string from M.Send_RS485_Data is wrapped in a Grid_Lock_Info as
            // Error_Lock_Register_Value and sent as JSON. On a non-success status, the request
            // object itself is returned, so Error_Lock_Register_Value still holds the string that
            // was sent.
            var request = "GetGrid_Lock_info";

            Grid_Lock_Info Grid_info = new Grid_Lock_Info();
            var httpClient = new HttpClient();
            httpClient.Timeout = new System.TimeSpan(0, 0, 0, 0, Global.Http_Timeout);
            String s = "";

            s = M.Send_RS485_Data(URL, request, cmd);

            Grid_info.Error_Lock_Register_Value = s;

            var json = JsonConvert.SerializeObject(Grid_info) as string;

            try
            {
                var response = await httpClient.PostAsync("http://" + URL + "/", new StringContent(json));

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    Grid_info = JsonConvert.DeserializeObject<Grid_Lock_Info>(content);
                }
                return Grid_info;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Sends the same request as PostRequest, but the body is the raw Send_RS485_Data output,
        /// not wrapped, and it always goes to Global.Master_IP. On a non-success status it returns
        /// a freshly constructed Grid_Lock_Info; on an exception it returns null.
        /// </summary>
        private async Task<Grid_Lock_Info> PostRequest_Grid_Lock_List()
        {
            var request = "GetGrid_Lock_info";
            var httpClient = new HttpClient();
            httpClient.Timeout = new System.TimeSpan(0, 0, 0, 0, Global.Http_Timeout);
            var json = M.Send_RS485_Data(Global.Master_IP, request, lang.cmd);
            Grid_Lock_Info Grid_Lock = new Grid_Lock_Info();
            try
            {
                var response = await httpClient.PostAsync("http://" + Global.Master_IP + "/", new StringContent(json));
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    Grid_Lock = JsonConvert.DeserializeObject<Grid_Lock_Info>(content);
                }
                return Grid_Lock;
            }
            catch
            {
                return null;
            }
        }
        #region Only run one time
        /// <summary>
        /// Uses the wrapped PostRequest form against Global.Master_IP. A null reply, a null
        /// register or "0" hide the lock label. Any other value shows Lang_Output[21] followed by
        /// the value, for example "3", and lets ItemClicked show the detail alert. Exceptions are
        /// swallowed, so the label keeps its previous state.
        /// </summary>
        protected async void Update_Grid_Lock_List()
        {
            try
            {
                Grid_Lock_List = await PostRequest(Global.Master_IP, lang.cmd);
                if (Grid_Lock_List == null)
                {
                    Grid_Error_Lock_Is_Appearing = false;
                    Grid_Error_Lock.Text = "";
                }
                else
                {
                    if (Grid_Lock_List.Error_Lock_Register_Value == "0" || Grid_Lock_List.Error_Lock_Register_Value == null)
                    {
                        Grid_Error_Lock_Is_Appearing = false;
                        Grid_Error_Lock.Text = "";
                    }
                    else if (Grid_Lock_List.Error_Lock_Register_Value != "0")
                    {
                        Grid_Error_Lock_Is_Appearing = true;
                        Grid_Error_Lock.Text = Lang_Output[21] + Grid_Lock_List.Error_Lock_Register_Value;
                    }
                }
            }
            catch
            {
            }
        }
        #endregion 
        // from DC1_Home_Without_Meter.xaml.cs (lines 321-409)
        public async Task<int> test_inverter()//Check inverter is alive or not
        {
            // Returns 1 when the inverter answers, 0 when the retries run out or an exception
            // occurs, and 255 for the scanning or retrofit state. It also sets the shared URL
            // field that the POST helpers use.
            try
            {
                URL = Global.DC1_IP;
                // Connection_Mechanism is started but not awaited, so it runs alongside the checks
                // below.
                Task var = Connection_Mechanism(URL);
                if (CrossConnectivity.Current.IsConnected)//Check Phone connect wifi hotspot or not
                {
                    int robot = 0;
                    // Network path: the time-range request is repeated until its result is "ok".
                    // After Global.RequestTimeTimes failures, each followed by a
                    // Global.RequestTimeout delay, it returns 0. This path never returns 255.
                    while (true)
                    {
                        var conn = await PostRequest_TimeRange_Info("GetInverterDateRangeLifeTime");
                        // If the parser returns null, reading result throws, and the outer catch
                        // returns 0.
                        if (conn.result == "ok")
                        {
                            return 1;//work
                        }
                        else
                        {
                            await Task.Delay(Global.RequestTimeout);
                            robot++;
                            if (robot == Global.RequestTimeTimes)
                            {
                                return 0;
                            }
                        }
                    }
                }
                else//if phone does not wifi , check inverter answer todvalue or not
                {
                    // Without a network connection, a Modbus read is tried directly, and byte 10
                    // of the reply becomes Connection_Type. Only exceptions count toward the
                    // RequestTimeTimes limit and wait RequestTimeout.
                    int robot = 0;
                    byte inverter_status_count = 0;
                    while (true)
                    {
                        try
                        {
                            Modbus b = new Modbus();
                            b.RecieveAndCheckd(1, 3, 0x65, 1);
                            // Connection_Type is a field, so its value is kept between passes and
                            // stays visible to other members after this method returns.
                            Connection_Type = b.recievedata[10];
                            if (Connection_Type <= 2)//Work, but phone cannot work with inverter (RS485 network lose)
                            {
                                return 1;//work
                            }
                        }
                        catch
                        {
                            await Task.Delay(Global.RequestTimeout);
                            robot++;
                            if (robot == Global.RequestTimeTimes)
                            {
                                return 0;
                            }
                        }
                        // After an exception, this check sees the Connection_Type from an earlier
                        // pass. Five passes in a row at 0xfe or above return 255. For example,
                        // 0xff, 0xff, 0xfe, 0xff, 0xff gives 255, while a value below 0xfe at any
                        // point resets the count to 0.
                        if (Connection_Type >= 0xfe)
                        {
                            inverter_status_count++;
                        }
                        else
                        {
                            inverter_status_count = 0;
                        }
                        if (inverter_status_count >= 5)
                        {
                            return 255;//Scanning or retroft
                        }
                    }
                }
            }
            catch
            {
                return 0;
            }
        }
        // from DC1_Home_Without_Meter.xaml.cs (lines 174-199)
        public async Task<int> Update_Date_Picker()//Update Date Picker
        {
            try
            {
                // Requests today's energy log with the month and day as two-digit strings; for
                // example, month 7 becomes "07". An init value of "batterydead" returns 0 and
                // leaves lastyear, lastmonth and lastday unchanged.
                E_data = await PostRequest_Energy_Info("GetEnergyLogToday", thisyear.ToString(), thismonth.ToString("00"), today.ToString("00"));
                if (E_data.init == "batterydead")
                {
                    return 0;
                }
                else
                {
                    // These are parsed one at a time. If lastmonth fails to parse, lastyear is
                    // already updated when the catch returns 0.
                    lastyear = int.Parse(E_data.lastyear);
                    lastmonth = int.Parse(E_data.lastmonth);
                    lastday = int.Parse(E_data.lastday);
                    return 1;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Update_Date_Picker:" + ex.ToString());
                return 0;
            }
        }
        // from DC1_Home_Without_Meter.xaml.cs (lines 104-130)
        private async Task<Meter_Info> PostRequest_info_meter(string URL, string mode)
        {
            var request = "GetMeterData";
            var httpClient = new HttpClient();
            httpClient.Timeout = new System.TimeSpan(0, 0, 0, 0, Global.Http_Timeout);
            // The request name fills all five text slots of MTCPClient; only mode comes from the
            // caller.
            var json = M.MTCPClient(URL, request, request, request, request, request,mode);
            Meter_Info meter_info = new Meter_Info();
            try
            {
                var response = await httpClient.PostAsync("http://" + URL + "/", new StringContent(json));

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    meter_info = JsonConvert.DeserializeObject<Meter_Info>(content);
                }
                // On a non-success status, an empty Meter_Info from the constructor is returned;
                // null means an exception occurred.
                return meter_info;
            }
            catch
            {
                return null;
            }
        }
        // from DC1_Home_Without_Meter.Draw.xaml.cs (lines 125-223)
		/// <summary>
		/// Keep these visibility rules in step with RefreshEnergy, which sets the same layout for
		/// each index.
		/// </summary>
		async void RefreshEnergyView()
		{
			// Index 0 shows the day chart with the year, month and day pickers. Index 1 shows the
			// month chart, keeping the year and month pickers but hiding the month title. Index 2
			// shows the year chart with Year20Picker. Index 3 hides all pickers and builds the
			// 20-year chart here.
			try
			{
				if (TimePicker.SelectedIndex == 0)
				{
					EDay.IsVisible = true;
					emonthtitle_year.IsVisible = true;
					YearPicker.IsVisible = true;
					emonthtitle_month.IsVisible = true;
					MonthPicker.IsVisible = true;
					EMonth.IsVisible = false;
					DayPicker.IsVisible = true;
					eyeartitle_year.IsVisible = false;
					Year20Picker.IsVisible = false;
					EYear.IsVisible = false;
					E20Year.IsVisible = false;
				}
				else if (TimePicker.SelectedIndex == 1)
				{
					EDay.IsVisible = false;
					emonthtitle_year.IsVisible = true;
					YearPicker.IsVisible = true;
					emonthtitle_month.IsVisible = false;
					MonthPicker.IsVisible = true;
					EMonth.IsVisible = true;
					DayPicker.IsVisible = false;
					eyeartitle_year.IsVisible = false;
					Year20Picker.IsVisible = false;
					EYear.IsVisible = false;
					E20Year.IsVisible = false;
				}
				else if (TimePicker.SelectedIndex == 2)
				{
					EDay.IsVisible = false;
					emonthtitle_year.IsVisible = false;
					YearPicker.IsVisible = false;
					emonthtitle_month.IsVisible = false;
					MonthPicker.IsVisible = false;
					EMonth.IsVisible = false;
					DayPicker.IsVisible = false;
					eyeartitle_year.IsVisible = true;
					Year20Picker.IsVisible = true;
					EYear.IsVisible = true;
					E20Year.IsVisible = false;
				}
				else if (TimePicker.SelectedIndex == 3)
				{
					EDay.IsVisible = false;
					emonthtitle_year.IsVisible = false;
					YearPicker.IsVisible = false;
					emonthtitle_month.IsVisible = false;
					MonthPicker.IsVisible = false;
					EMonth.IsVisible = false;
					eyeartitle_year.IsVisible = false;
					Year20Picker.IsVisible = false;
					EYear.IsVisible = false;
					E20Year.IsVisible = true;
					DayPicker.IsVisible = false;
					// energy[0] holds the current year, and energy[1..20] hold yearly totals,
					// newest first. Tracing the loop: i=1 plots year thisyear-19 with energy[20],
					// and i=20 plots thisyear with energy[1]. The array needs at least 21 entries,
					// or the catch below takes over.
					Energy_Info E_20Year = await PostRequest_Energy_Info("20y", "0", "0", "0");
					DrawModel YearList = new DrawModel();
					PlotModel model = new PlotModel();
					YearList.RetList = new List<DrawModel>();
					YearList.RetList.Clear();
					int maxvalue = 0;
					thisyear = E_20Year.energy[0];
					for (int i = 1; i <= 20; i++)
					{
						if (E_20Year.energy[i] > maxvalue)
						{
							maxvalue = E_20Year.energy[i];
						}
						// Only every fourth bar is labelled: i=4, 8, 12, 16 and 20 give
						// thisyear-16, -12, -8, -4 and thisyear. Other bars get a single space, so
						// the axis shows no text for them.
						if (i % 4 == 0)
						{
							YearList.RetList.Add(new DrawModel() { XValue = (thisyear - 20 + i), DataValue1 = (E_20Year.energy[20 - (i - 1)]), XLabel = Convert.ToString(thisyear - 20 + i) });
						}
						else
						{
							YearList.RetList.Add(new DrawModel() { XValue = (thisyear - 20 + i), DataValue1 = (E_20Year.energy[20 - (i - 1)]), XLabel = " " });
						}
					}
					model.Background = OxyColors.White;
					// The property names are passed as strings and must match DrawModel's XValue,
					// XLabel and DataValue1. maxvalue is the largest of energy[1..20], or 0 if
					// none is positive.
					Drawing.drawColumnPic(YearList, model, Lang_Output[10], "XValue", "XLabel", Lang_Output[15], "DataValue1", maxvalue, 1);
					E20Year.Model = model;
					// The chart width follows the screen, less 5 units.
					E20Year.WidthRequest = ScreenWidth - 5;
				}
			}
			catch (Exception)
			{
				// Failures leave the visibility changes above in place and the old E20Year model
				// on screen. The only other effect is clearing Global.firstopen.
				if (Global.firstopen == true)
				{
					Global.firstopen = false;
				}
			}
		}
        // from DC1_Home_Without_Meter.cs (lines 293-303)
        async private Task<TimeRange_Info> PostRequest_TimeRange_Info(string URL)
        {
            // This overload takes an address, not a command. It wraps the address in an
            // app_home_req with request "0" and returns PostTimeRangeRequest's reply unchanged.
            app_home_req homerequest = new app_home_req { url = URL, request = "0" };
            string postData = await Task.Run(() => JsonConvert.SerializeObject(homerequest));

            TimeRange_Info response = await PostTimeRangeRequest(homerequest);

            return response;
        }
    }
}
