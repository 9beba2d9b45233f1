using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.Geolocator;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Modbusbutton3.DL;
using ModbuscontrolApp3.DL;
using ModbuscontrolApp3;
using Modbusbutton3.UI;


namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC1_MainPage : Xamarin.Forms.MasterDetailPage
	{
  
		public int ChangeDetail(Xamarin.Forms.Page page) 
		{
			IsPresented = false;

			Detail = new NavigationPage(page);

			IsPresented = false;

			return 0;
		}

        public async Task<int> Check_Internet_Timeout()
        {
            const int timeoutInSeconds = 5;
            int _timeoutMs = timeoutInSeconds * 1000;
            int RefreshTimer = 3;
            int getstatusok = 0;

            var task = Check_Internet();

            int counter = 0;
            // Polls every 100 ms and gives up on the 10th poll, so the limit is about one second.
            // After the break the check keeps running in the background and its result is never
            // observed.
            while (!task.IsCompleted)
            {
                counter += 1;
                await Task.Delay(100);
                if (counter == 10)
                {
                    DependencyService.Get<IMessage>().LongAlert("Comms timeout error");

                    RefreshTimer = 2;
                    var processStatus_LoginPage = new processStatus.Status(processStatus.ProcessStatus.ReadHoldingRegisters__Bad_response_from_server__check_username_password__);
                    processStatus.StatusManager.AddLast(processStatus_LoginPage);
                    break;
                }
            }

            // The result is awaited only when the check finished before the limit; after a timeout
            // getstatusok stays 0.
            if (counter < 10)
            {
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

            if (CrossConnectivity.Current.IsConnected)
            {
                // The Uri constructor throws if the stored address is not an absolute URI.
                var url = new Uri(Settings.IP_address_value1);
                // Only the host part of the configured address is used; reachability is always
                // tested on port 5010.
                bool remoteReachable = await CrossConnectivity.Current.IsRemoteReachable(url.Host, 5010);
                Debug.WriteLine("Cloud host reachable RC?: " + remoteReachable);

                if (remoteReachable == true)
                {
                    await Task_Check_DC1O_Version(0);

                    var response4 = await PostRequest_Check_Version();
                    string status4 = response4.ToString();
                    Debug.WriteLine("PostRequest_Get_UpdateStatus : RC: " + status4);

                    Debug.WriteLine("Calling PostRequest_Get_UpdateStatus.......: ");

                    var response = await PostRequest_Get_UpdateStatus();
                    string status = response.ToString();
                    Debug.WriteLine("PostRequest_Get_UpdateStatus : RC: " + status);

                    // The timer setting is written with DateTime.ToString and read back with
                    // Convert.ToDateTime, both in the current culture.
                    if (DateTime.Now - Convert.ToDateTime(Settings.General_UpdateWeatherService_timer) > TimeSpan.FromSeconds(60))
                    {
                        var response5 = await PostRequest_Get_Datalogging();
                        string status5 = response5.ToString();
                        Debug.WriteLine("PostRequest_Get_Datalogging : RC: " + status5);
                    }

                    return 0;
                }
                else
                {
                    // Server unreachable returns -1 without an alert, unlike the no-internet case.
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

            // The POST goes out with an empty body, even though it is labelled as JSON.
            FinalHTML_Parameters = "";
            FinalHTML_Parameters_result = FinalHTML_Parameters;

            Debug.WriteLine("Got HTML3 ;: session "+ Settings.session_id);
            Debug.WriteLine("Got HTML3 " + FinalHTML_Parameters_result);
            var CONTENT_result = new StringContent(FinalHTML_Parameters_result, Encoding.UTF8, "application/json");
            var RC = await Client2.PostAsync(uri, CONTENT_result);
            Debug.WriteLine("Got HTML4");
            String content4;
            try
            {
                content4 = await RC.Content.ReadAsStringAsync();
                Debug.WriteLine("Got HTML content version  " + content4);
                // A parse failure, or a null result, is caught below and leaves the stored update
                // status unchanged.
                var x1 = JsonConvert.DeserializeObject<json_holding_register>(content4);
                Debug.WriteLine("Got HTML cover  " + x1.Board_temperature);
                Settings.General_update_required_status_yes_no = x1.Update_required_status_yes_no;
            }
            catch (Exception e)
            {
                Debug.WriteLine("Got HTML error " + e.Message);
            }
            Debug.WriteLine("Got HTML request ok? " + RC.IsSuccessStatusCode);

            // The timestamp is stored even when the request or parsing failed.
            var Timestamp = DateTime.Now;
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


        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press, so the page never closes this way.
            return true;
        }
    }
}
