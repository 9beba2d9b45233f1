// Members of DC1_MainPage from another class of the same name (another app), or repeats of
// members built elsewhere: moved here unchanged and kept out of the build (see README.md).
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Runtime;
using Xamarin.Forms.Internals;
using Plugin.Settings.Abstractions;
using Plugin.Settings;

namespace Modbusbutton3
{
    public partial class DC1_MainPage
    {
        // from DC1_MainPage.View.xaml.cs (lines 262-548)
		#region Menubar
		void OnbtnHome_Clicked(object sender, EventArgs args)//Menubar의 HomeButton Click Event 
		{
			// Each full menu handler sets the same 18 buttons: the chosen one Blue and the rest
			// Navy. It then queues a new Detail page on the main thread.
			myMasterPage.btnHome.BackgroundColor = Color.Blue;
			myMasterPage.btnConfig.BackgroundColor = Color.Navy;
			myMasterPage.btnEnergy.BackgroundColor = Color.Navy;
			myMasterPage.btnHistory.BackgroundColor = Color.Navy;
			myMasterPage.btnModbus.BackgroundColor = Color.Navy;
			myMasterPage.btnMonitor.BackgroundColor = Color.Navy;
			myMasterPage.btnChat.BackgroundColor = Color.Navy;
			myMasterPage.btnHomeKN.BackgroundColor = Color.Navy;
            myMasterPage.btnHomeNetwork.BackgroundColor = Color.Navy;
            myMasterPage.btnHomeService.BackgroundColor = Color.Navy;
            myMasterPage.btnHomeSetting.BackgroundColor = Color.Navy;
            myMasterPage.btnHomeUpdate.BackgroundColor = Color.Navy;
			myMasterPage.btnInstall.BackgroundColor = Color.Navy;
			myMasterPage.btnModbusRoot.BackgroundColor = Color.Navy;
            myMasterPage.btnWebview.BackgroundColor = Color.Navy;
            myMasterPage.btnCloud.BackgroundColor = Color.Navy;
			myMasterPage.btnOther.BackgroundColor = Color.Navy;
			myMasterPage.btnChatting.BackgroundColor = Color.Navy;
			

			// BeginInvokeOnMainThread only queues the change, so the new page appears after this
			// handler returns. Each click builds a new page instance and does not reuse the old
			// one.
			Device.BeginInvokeOnMainThread(() => Detail = new NavigationPage(new HomePage()));
		}

		void OnbtnHistory_Clicked(object sender, EventArgs args)//Menubar의 History Button Click Event
		{
			myMasterPage.btnHome.BackgroundColor = Color.Navy;
			myMasterPage.btnConfig.BackgroundColor = Color.Navy;
			myMasterPage.btnEnergy.BackgroundColor = Color.Navy;
			// Two buttons are marked Blue here, btnHistory and btnChat, while the other 16 are set
			// to Navy.
			myMasterPage.btnHistory.BackgroundColor = Color.Blue;
			myMasterPage.btnModbus.BackgroundColor = Color.Navy;
			myMasterPage.btnMonitor.BackgroundColor = Color.Navy;
			myMasterPage.btnChat.BackgroundColor = Color.Blue;
			myMasterPage.btnHomeKN.BackgroundColor = Color.Navy;
            myMasterPage.btnHomeNetwork.BackgroundColor = Color.Navy;
            myMasterPage.btnHomeService.BackgroundColor = Color.Navy;
            myMasterPage.btnHomeSetting.BackgroundColor = Color.Navy;
			myMasterPage.btnHomeUpdate.BackgroundColor = Color.Navy;
			myMasterPage.btnInstall.BackgroundColor = Color.Navy;
			myMasterPage.btnModbusRoot.BackgroundColor = Color.Navy;
            myMasterPage.btnWebview.BackgroundColor = Color.Navy;
            myMasterPage.btnCloud.BackgroundColor = Color.Navy;
			myMasterPage.btnOther.BackgroundColor = Color.Navy;
			myMasterPage.btnChatting.BackgroundColor = Color.Navy;
			

			Device.BeginInvokeOnMainThread(() => Detail = new NavigationPage(new DC1_HistoryTabbedPage()));
		}

		void OnbtnService_Clicked1(object sender, EventArgs args)//Menubar의 Service Button Click Event
		{
            // Unlike the full menu handlers, this one changes no button colours; it only flips the
            // ServiceStack panel between shown and hidden.
            flag_sharp = false;
            Device.BeginInvokeOnMainThread(() => myMasterPage.ServiceStack.IsVisible = !myMasterPage.ServiceStack.IsVisible);
		}
        void OnbtnService_Clicked2(object sender, EventArgs args)//Menubar의 Service Button Click Event
        {
			myMasterPage.btnHome.BackgroundColor = Color.Navy;
			myMasterPage.btnConfig.BackgroundColor = Color.Navy;
			myMasterPage.btnEnergy.BackgroundColor = Color.Navy;
			myMasterPage.btnHistory.BackgroundColor = Color.Navy;
			myMasterPage.btnModbus.BackgroundColor = Color.Navy;
			myMasterPage.btnMonitor.BackgroundColor = Color.Navy;
			myMasterPage.btnChat.BackgroundColor = Color.Navy;
			myMasterPage.btnHomeKN.BackgroundColor = Color.Navy;
            myMasterPage.btnHomeNetwork.BackgroundColor = Color.Navy;
            // Only btnHomeService is Blue; flag_sharp is cleared after the page change is queued,
            // not before.
            myMasterPage.btnHomeService.BackgroundColor = Color.Blue;
            myMasterPage.btnHomeSetting.BackgroundColor = Color.Navy;
			myMasterPage.btnHomeUpdate.BackgroundColor = Color.Navy;
			myMasterPage.btnInstall.BackgroundColor = Color.Navy;
			myMasterPage.btnModbusRoot.BackgroundColor = Color.Navy;
            myMasterPage.btnWebview.BackgroundColor = Color.Navy;
            myMasterPage.btnCloud.BackgroundColor = Color.Navy;
			myMasterPage.btnOther.BackgroundColor = Color.Navy;
			myMasterPage.btnChatting.BackgroundColor = Color.Navy;

			Device.BeginInvokeOnMainThread(() => Detail = new NavigationPage(new ComService()));

            flag_sharp = false;
        }
        void OnbtnService_Clicked3(object sender, EventArgs args)//Menubar의 Service Button Click Event
        {
			// Opens the same ComService page as the handler above, but sets all 18 buttons to
			// Navy, with none marked Blue.
			myMasterPage.btnHome.BackgroundColor = Color.Navy;
			myMasterPage.btnConfig.BackgroundColor = Color.Navy;
			myMasterPage.btnEnergy.BackgroundColor = Color.Navy;
			myMasterPage.btnHistory.BackgroundColor = Color.Navy;
			myMasterPage.btnModbus.BackgroundColor = Color.Navy;
			myMasterPage.btnMonitor.BackgroundColor = Color.Navy;
			myMasterPage.btnChat.BackgroundColor = Color.Navy;
			myMasterPage.btnHomeKN.BackgroundColor = Color.Navy;
            myMasterPage.btnHomeNetwork.BackgroundColor = Color.Navy;
            myMasterPage.btnHomeService.BackgroundColor = Color.Navy;
            myMasterPage.btnHomeSetting.BackgroundColor = Color.Navy;
			myMasterPage.btnHomeUpdate.BackgroundColor = Color.Navy;
			myMasterPage.btnInstall.BackgroundColor = Color.Navy;
			myMasterPage.btnModbusRoot.BackgroundColor = Color.Navy;
            myMasterPage.btnWebview.BackgroundColor = Color.Navy;
            myMasterPage.btnCloud.BackgroundColor = Color.Navy;
			myMasterPage.btnOther.BackgroundColor = Color.Navy;
			myMasterPage.btnChatting.BackgroundColor = Color.Navy;

			Device.BeginInvokeOnMainThread(() => Detail = new NavigationPage(new ComService()));
            flag_sharp = false;
        }

		void OnbtnMonitor_Clicked(object sender, EventArgs args)//Menubar의 MC1_Monitor Button Click Event 
		{
			myMasterPage.btnHome.BackgroundColor = Color.Navy;
			myMasterPage.btnConfig.BackgroundColor = Color.Navy;
			myMasterPage.btnEnergy.BackgroundColor = Color.Navy;
			myMasterPage.btnHistory.BackgroundColor = Color.Navy;
			myMasterPage.btnModbus.BackgroundColor = Color.Navy;
			// Here btnMonitor and btnChat are both Blue.
			myMasterPage.btnMonitor.BackgroundColor = Color.Blue;
			myMasterPage.btnChat.BackgroundColor = Color.Blue;
			myMasterPage.btnHomeKN.BackgroundColor = Color.Navy;
            myMasterPage.btnHomeNetwork.BackgroundColor = Color.Navy;
            myMasterPage.btnHomeService.BackgroundColor = Color.Navy;
            myMasterPage.btnHomeSetting.BackgroundColor = Color.Navy;
			myMasterPage.btnHomeUpdate.BackgroundColor = Color.Navy;
			myMasterPage.btnInstall.BackgroundColor = Color.Navy;
			myMasterPage.btnModbusRoot.BackgroundColor = Color.Navy;
            myMasterPage.btnWebview.BackgroundColor = Color.Navy;
            myMasterPage.btnCloud.BackgroundColor = Color.Navy;
			myMasterPage.btnOther.BackgroundColor = Color.Navy;
			myMasterPage.btnChatting.BackgroundColor = Color.Navy;
			

			Device.BeginInvokeOnMainThread(() => Detail = new NavigationPage(new DC1_InverterInfoPage()));
		}

		void OnbtnEnergy_Clicked(object sender, EventArgs args)//Menubar의 Energy Button Click Event 
		{
			myMasterPage.btnHome.BackgroundColor = Color.Navy;
			myMasterPage.btnConfig.BackgroundColor = Color.Navy;
			// Only btnEnergy is marked; the Detail becomes a DG1_EnergyView.
			myMasterPage.btnEnergy.BackgroundColor = Color.Blue;
			myMasterPage.btnHistory.BackgroundColor = Color.Navy;
			myMasterPage.btnModbus.BackgroundColor = Color.Navy;
			myMasterPage.btnMonitor.BackgroundColor = Color.Navy;
			myMasterPage.btnChat.BackgroundColor = Color.Navy;
			myMasterPage.btnHomeKN.BackgroundColor = Color.Navy;
            myMasterPage.btnHomeNetwork.BackgroundColor = Color.Navy;
            myMasterPage.btnHomeService.BackgroundColor = Color.Navy;
            myMasterPage.btnHomeSetting.BackgroundColor = Color.Navy;
			myMasterPage.btnHomeUpdate.BackgroundColor = Color.Navy;
			myMasterPage.btnInstall.BackgroundColor = Color.Navy;
			myMasterPage.btnModbusRoot.BackgroundColor = Color.Navy;
            myMasterPage.btnWebview.BackgroundColor = Color.Navy;
            myMasterPage.btnCloud.BackgroundColor = Color.Navy;
			myMasterPage.btnOther.BackgroundColor = Color.Navy;
			myMasterPage.btnChatting.BackgroundColor = Color.Navy;
			Device.BeginInvokeOnMainThread(() => Detail = new NavigationPage(new DG1_EnergyView()));
		}

		void OnbtnSetting_Clicked(object sender, EventArgs args)
		{
            flag_sharp = false;
            // Flips the settings panel between shown and hidden each click, with no page change
            // and no colour change.
            Device.BeginInvokeOnMainThread(() => myMasterPage.setting.IsVisible = !myMasterPage.setting.IsVisible);
		}

		void OnbtnConfig_Clicked(object sender, EventArgs args)
		{
			myMasterPage.btnHome.BackgroundColor = Color.Navy;
			// Only btnConfig is marked; the Detail becomes a CG1_StartPage.
			myMasterPage.btnConfig.BackgroundColor = Color.Blue;
			myMasterPage.btnEnergy.BackgroundColor = Color.Navy;
			myMasterPage.btnHistory.BackgroundColor = Color.Navy;
			myMasterPage.btnModbus.BackgroundColor = Color.Navy;
			myMasterPage.btnMonitor.BackgroundColor = Color.Navy;
			myMasterPage.btnChat.BackgroundColor = Color.Navy;
			myMasterPage.btnHomeKN.BackgroundColor = Color.Navy;
            myMasterPage.btnHomeNetwork.BackgroundColor = Color.Navy;
            myMasterPage.btnHomeService.BackgroundColor = Color.Navy;
            myMasterPage.btnHomeSetting.BackgroundColor = Color.Navy;
			myMasterPage.btnHomeUpdate.BackgroundColor = Color.Navy;
			myMasterPage.btnInstall.BackgroundColor = Color.Navy;
			myMasterPage.btnModbusRoot.BackgroundColor = Color.Navy;
            myMasterPage.btnWebview.BackgroundColor = Color.Navy;
            myMasterPage.btnCloud.BackgroundColor = Color.Navy;
			myMasterPage.btnOther.BackgroundColor = Color.Navy;
			myMasterPage.btnChatting.BackgroundColor = Color.Navy;


			Device.BeginInvokeOnMainThread(() => Detail = new NavigationPage(new CG1_StartPage()));
		}

		async void OnbtnNetwork_Clicked(object sender, EventArgs args)
		{
            // Only Net1 is checked: if it is Navy, both Net1 and Net2 become Blue; any other
            // colour sets both to Navy. These colours are set directly, without
            // BeginInvokeOnMainThread.
            if (myMasterPage.Net1.BackgroundColor == Color.Navy)
            {
                myMasterPage.Net1.BackgroundColor = Color.Blue;
                myMasterPage.Net2.BackgroundColor = Color.Blue;
            }
            else
            {
                myMasterPage.Net1.BackgroundColor = Color.Navy;
                myMasterPage.Net2.BackgroundColor = Color.Navy;
            }
        }

        void OnbtnUpdate_Clicked(object sender, EventArgs args)
        {
            flag_sharp = false;
            // From here on, each handler clears flag_sharp and queues two colour changes that mark
            // a pair of buttons Blue. None of them sets the pair back to Navy.
            Device.BeginInvokeOnMainThread(() => myMasterPage.Upda1.BackgroundColor = Color.Blue);
            Device.BeginInvokeOnMainThread(() => myMasterPage.Upda2.BackgroundColor = Color.Blue);
        }

        async void OnbtnOther_Clicked(object sender, EventArgs args)
        {
            flag_sharp = false;
            Device.BeginInvokeOnMainThread(() => myMasterPage.Other1.BackgroundColor = Color.Blue);
            Device.BeginInvokeOnMainThread(() => myMasterPage.Other2.BackgroundColor = Color.Blue);
        }

        async void OnbtnContactUs_Clicked(object sender, EventArgs args)
        {
            flag_sharp = false;
            Device.BeginInvokeOnMainThread(() => myMasterPage.ContactUs1.BackgroundColor = Color.Blue);
            Device.BeginInvokeOnMainThread(() => myMasterPage.ContactUs2.BackgroundColor = Color.Blue);
        }

        void OnbtnInstall_Clicked(object sender, EventArgs args)
        {
            flag_sharp = false;
            Device.BeginInvokeOnMainThread(() => myMasterPage.Inst1.BackgroundColor = Color.Blue);
            Device.BeginInvokeOnMainThread(() => myMasterPage.Inst2.BackgroundColor = Color.Blue);
        }

        async void OnbtnWebview_Clicked(object sender, EventArgs args)
        {
            flag_sharp = false;
            Device.BeginInvokeOnMainThread(() => myMasterPage.Web1.BackgroundColor = Color.Blue);
            Device.BeginInvokeOnMainThread(() => myMasterPage.Web2.BackgroundColor = Color.Blue);
        }

        void OnbtnCloud_Clicked(object sender, EventArgs args)
        {
            flag_sharp = false;
            Device.BeginInvokeOnMainThread(() => myMasterPage.Clou1.BackgroundColor = Color.Blue);
            Device.BeginInvokeOnMainThread(() => myMasterPage.Clou2.BackgroundColor = Color.Blue);
        }

        void OnbtnCA_Clicked(object sender, EventArgs args)
        {
            flag_sharp = false;
            Device.BeginInvokeOnMainThread(() => myMasterPage.CA1.BackgroundColor = Color.Blue);
            Device.BeginInvokeOnMainThread(() => myMasterPage.CA2.BackgroundColor = Color.Blue);
        }

        void OnbtnRoot_Clicked(object sender, EventArgs args)
        {
            flag_sharp = false;
            Device.BeginInvokeOnMainThread(() => myMasterPage.Root1.BackgroundColor = Color.Blue);
            Device.BeginInvokeOnMainThread(() => myMasterPage.Root2.BackgroundColor = Color.Blue);
        }

		void OnbtnModbus_Clicked(object sender, EventArgs args)
		{
            flag_sharp = false;
            Device.BeginInvokeOnMainThread(() => myMasterPage.Modb1.BackgroundColor = Color.Blue);
            Device.BeginInvokeOnMainThread(() => myMasterPage.Modb2.BackgroundColor = Color.Blue);
        }

		#endregion
        // from DC1_MainPage.View.xaml.cs (lines 62-65)
		public DC1_MainPage()
		{
			// Elements declared in the XAML are created inside InitializeComponent, so the
			// handlers above can only use named elements after it has run.
			InitializeComponent();
		}
        // from DC1_MainPage.Detail.xaml.cs (lines 38-191)
        public async Task<int> Check_Internet_Timeout()
        {
            const int timeoutInSeconds = 5;
            int _timeoutMs = timeoutInSeconds * 1000;
            int RefreshTimer = 3;
            int getstatusok = -1;

            // Check_Internet starts at once; the loop only watches it and never cancels it.
            var task = Check_Internet();

            int counter = 0;
            // The wait is set by the counter alone: ten polls of 100 ms, about one second, after
            // which the check is treated as timed out.
            while (!task.IsCompleted)
            {
                counter += 1;
                await Task.Delay(100);
                if (counter == 10)
                {
                    // On the tenth poll the method shows a toast, queues a status entry in
                    // StatusManager and stops waiting. The unfinished task keeps running with
                    // nobody awaiting it.
                    DependencyService.Get<IMessage>().LongAlert("Comms timeout error");

                    RefreshTimer = 2;
                    var processStatus_LoginPage = new processStatus.Status(processStatus.ProcessStatus.ReadHoldingRegisters__Bad_response_from_server__check_username_password__);
                    processStatus.StatusManager.AddLast(processStatus_LoginPage);
                    break;
                }
            }

            // The result is awaited only when the check finished before the limit; after a timeout
            // getstatusok stays -1, the failure code of Check_Internet.
            if (counter < 10)
            {
                // Only here can an exception thrown by Check_Internet reach the caller; after a
                // timeout it goes unobserved.
                var sendok_Result = await task;
                getstatusok = sendok_Result;

                if (sendok_Result == 0)
                {
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortAlert("Bad response from server");
                }
            }

            return getstatusok;
        }

        public async Task<int> Check_Internet()
        {

            // Returns 0 only when the device reports a connection and the host from
            // Settings.IP_address_value1 is reachable on port 5010. In that case it runs the
            // version check, the version POST, the update-status POST and, at most once a minute,
            // the datalogging POST, in that order.
            if (CrossConnectivity.Current.IsConnected)
            {
                // new Uri throws a UriFormatException for a relative or malformed setting, and
                // that exception leaves this method.
                var url = new Uri(Settings.IP_address_value1);
                bool remoteReachable = await CrossConnectivity.Current.IsRemoteReachable(url.Host, 5010);
                Debug.WriteLine("Cloud host reachable RC?: " + remoteReachable);

                if (remoteReachable == true)
                {
                    await Task_Check_DC1O_Version(0);

                    var response4 = await PostRequest_Check_Version();
                    string status4 = response4.ToString();
                    Debug.WriteLine("PostRequest_Get_UpdateStatus : RC: " + status4);

                    Debug.WriteLine("Calling PostRequest_Get_UpdateStatus.......: ");

                    var last_timer = Settings.General_UpdateWeatherService_timer; // the request below stamps it anew
                    var response = await PostRequest_Get_UpdateStatus();
                    string status = response.ToString();
                    Debug.WriteLine("PostRequest_Get_UpdateStatus : RC: " + status);

                    // With a stored stamp of 10:00:00 and a time now of 10:01:30 the gap is 90 s
                    // and datalogging runs; at 10:00:45 it is skipped. A null stamp converts to
                    // DateTime.MinValue, so it always runs.
                    if (DateTime.Now - Convert.ToDateTime(last_timer) > TimeSpan.FromSeconds(60))
                    {
                        var response5 = await PostRequest_Get_Datalogging();
                        string status5 = response5.ToString();
                        Debug.WriteLine("PostRequest_Get_Datalogging : RC: " + status5);
                    }

                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                DependencyService.Get<IMessage>().LongAlert("No Internet");
                return -1;
            }
        }
        public async Task<int> test_internet()
        {
            DependencyService.Get<IMessage>().LongAlert("TEESTING");
            return 0;
        }
        /// <summary>
        /// Posts an empty body to /get_update_status and stores the reply's update-required value
        /// in Settings. It returns the string "0" for a success status and "-1" otherwise.
        /// </summary>
        private async Task<string> PostRequest_Get_UpdateStatus()
        {
            string FinalHTML_Parameters;
            string FinalHTML_Parameters_result;
            Console.WriteLine("PostRequest_Get_Autostart_PrePost_status_settings:");
            /*******************************/
            // call API here
            /*******************************/
            HttpClient Client2 = new HttpClient();
            var uri = new Uri(Settings.IP_address_value1 + "/get_update_status");

            FinalHTML_Parameters = "";
            FinalHTML_Parameters_result = FinalHTML_Parameters;

            Debug.WriteLine("Got HTML3 ;: session "+ Settings.session_id);
            Debug.WriteLine("Got HTML3 " + FinalHTML_Parameters_result);
            // The body is the empty string, sent with a JSON content type.
            var CONTENT_result = new StringContent(FinalHTML_Parameters_result, Encoding.UTF8, "application/json");
            // This call is outside the try, so a network failure here propagates to Check_Internet
            // without setting the timestamp.
            var RC = await Client2.PostAsync(uri, CONTENT_result);
            Debug.WriteLine("Got HTML4");
            String content4;
            try
            {
                content4 = await RC.Content.ReadAsStringAsync();
                Debug.WriteLine("Got HTML content version  " + content4);
                // A body that fails to parse, or parses to null, ends in the catch, and the stored
                // update status keeps its old value.
                var x1 = JsonConvert.DeserializeObject<json_holding_register>(content4);
                Debug.WriteLine("Got HTML cover  " + x1.Board_temperature);
                Settings.General_update_required_status_yes_no = x1.Update_required_status_yes_no;
            }
            catch (Exception e)
            {
                Debug.WriteLine("Got HTML error " + e.Message);
            }
            Debug.WriteLine("Got HTML request ok? " + RC.IsSuccessStatusCode);

            var Timestamp = DateTime.Now;
            // The stamp is written for every reply, success or not, and Check_Internet measures
            // its 60-second gap from it.
            Settings.General_UpdateWeatherService_timer = Timestamp.ToString();
            Debug.WriteLine("Timestamp  : " + Settings.General_UpdateWeatherService_timer);

            if (RC.IsSuccessStatusCode == false)
            {
                //not set results
                return "-1";
            }
            else
            {
                //ok set good results
                return "0";
            }
        }
        // from DC1_MainPage.xaml.cs (lines 830-947)
        /// <summary>
        /// Switches the cloud target and logs in again with the stored account. settingcount is
        /// zeroed both before the prompt and after the whole flow.
        /// </summary>
        private async void ToCloud_Clicked(object sender, EventArgs e)
        {
            settingcount = 0;
            // DisplayAlert with two buttons returns true for "OK"; "Cancel" skips straight to the
            // final reset.
            var action = await DisplayAlert("Alert", "CN server is temporarily unavailable.Do you want to switch cloud?", "OK", "Cancel");
            if (action)
            {
                mesg.Text = "Connecting Cloud...";
                // The language index and the menu icons and labels are reset to the fixed English
                // set before the login is tried.
                Global.LanguageSet = 0;
                home.Source = "home.png";
                energy.Source = "energy.png";
                info.Source = "info.png";
                history.Source = "history.png";
                setting.Source = "setting.png";
                Conf1.Text = "Connection";
                Sett1.Text = "Grid Setting";
                Upda1.Text = "Maintenance";
                Clou1.Text = "CLOUD";
                Inst1.Text = "INSTALL";
                CA1.Text = "CERTIFICATE";

                try
                {
                    // Authority 0 only sets the label. Authorities 1, 2 and 3, and any other
                    // value, also show the "Switched to local" alert and clear mesg. The default
                    // label is "USER", the same as for 0.
                    switch (Global.authority)
                    {
                        case 0:
                            Global.Auth.Text = "USER";
                            break;
                        case 1:
                            Global.Auth.Text = "SERVICE";
                            await DisplayAlert("Alert", "CN server is temporarily unavailable.Switched to local.", "ok");
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                mesg.Text = "";
                            });
                            break;
                        case 2:
                            Global.Auth.Text = "ENGINEER";
                            await DisplayAlert("Alert", "CN server is temporarily unavailable.Switched to local.", "ok");
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                mesg.Text = "";
                            });
                            break;
                        case 3:
                            Global.Auth.Text = "PRIVATE";
                            await DisplayAlert("Alert", "CN server is temporarily unavailable.Switched to local.", "ok");
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                mesg.Text = "";
                            });
                            break;

                        default:
                            Global.Auth.Text = "USER";
                            await DisplayAlert("Alert", "CN server is temporarily unavailable.Switched to local.", "ok");
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                mesg.Text = "";
                            });
                            break;
                    }
                }
                catch
                {
                }

                Global.WantToCloud = 1;
                // The choice is saved in both Global and Settings, and the login then uses the
                // stored account against Data.Website_cn.
                Settings.WantToCloud = 1;
                Data.WebAPI = Data.Website_cn;
                await Data.Login(Global.My_Account.UserName, Global.My_Account.Password);

                // IsSuccess is read after Login has been awaited, so it reflects this attempt.
                if (Data.IsSuccess == true)
                {
                    Global.HasChooseOwnerAccount = true;
                    await Data.GetUserInformation();

                    // WantToCloud was set to 1 and HasChooseOwnerAccount to true just above, so
                    // this first branch is taken unless GetUserInformation changes them.
                    if (Global.WantToCloud == 1 && Global.HasChooseOwnerAccount == true)
                    {
                        // The popup always opens on iOS; on other platforms it opens only while
                        // Is_First_Add_Your_Own_Device is true, and that flag is cleared before it
                        // opens.
                        if (Global.Is_First_Add_Your_Own_Device == true || Device.RuntimePlatform == Device.iOS)
                        {
                            Global.Is_First_Add_Your_Own_Device = false;
                            await Navigation.PushPopupAsync(new GenerateMacAddressPopupPage(this));
                        }
                    }
                    else if (Global.WantToCloud == 1 && Global.HasChooseOwnerAccount == false)
                    {
                        //Go to Before Login (Premium CN Cloud User)
                    }
                    else
                    {
                        //Don't Worry Local Worked Normally Inside
                    }
                }
                else
                {
                    // The failure path shows its own alert and clears mesg; the authority alerts
                    // above were already shown before the login.
                    await DisplayAlert("Alert", "Reconnect failed1.", "ok");
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        mesg.Text = "";
                    });
                }
            }
            settingcount = 0;
        }

        // from DC1_MainPage.Buttons.xaml.cs (lines 722-769)
        async void button_about_Clicked(System.Object sender, System.EventArgs e)
		{
			try
			{
                // IsBusy stays true until the background task below finishes, which is about one
                // second.
                Global.service_count = 0;
                IsBusy = true;
                await Task.Run(() => {
                    // Blocks a thread-pool thread for one second; the UI thread stays free during
                    // the wait.
                    Task.Delay(1000).Wait();                
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            // The work runs only while buttonbusy is 0, and setting it to 2 makes
                            // later clicks skip this block. Whether the about page opened or an
                            // alert appeared, bluetooth_setting is set and closeitem runs.
                            if (Global.buttonbusy == 0)
                            {
                                Global.buttonbusy = 2;
                                // An active update takes priority over the country check, and only
                                // when neither applies does the about page open.
                                if (Global.updating)
                                {
                                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                                }
                                else if (Global.countrystate == 0)
                                {
                                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                                }
                                else
                                {
                                    ChangeDetail(new DC1_AboutPage());
                                }
                                Global.bluetooth_setting = 2;
                                closeitem();
                            }
                        }
                        catch (Exception x1)
                        {
                        }
                    });
                    // The background task has finished once the UI work is queued, before that
                    // work has run. Its true result is not used.
                    return true;
                });
            }
            catch (Exception x)
            {

            }
            if (IsBusy)
            {
                IsBusy = false;
            }
        }
    }
}
