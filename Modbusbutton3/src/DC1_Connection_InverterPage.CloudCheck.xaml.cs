/*
 * Asks the DC1 device at Global.DC1_IP, by HTTP POST with JSON bodies, for its registration state
 * and for the inverter time-setting status. check_DC1_regkey calls PostRequest_CheckCloudInfo,
 * which serializes a request, posts it with a 15-second timeout and deserializes the reply.
 * check_DC1_regkey then reports whether the reply's reg_st is 1. Socket_set posts its own request
 * and returns either the raw reply body or an error code string.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    public partial class DC1_Connection_InverterPage : ContentPage
    {
        /// <summary>
        /// Returns true only when reg_st is exactly 1. Any other value, or any exception while
        /// fetching the reply or reading reg_st, gives false.
        /// </summary>
        public async Task<bool> check_DC1_regkey()
        {
            try
            {
                CheckCloudInfo_RES checkCloudInfo_RES = await PostRequest_CheckCloudInfo();

                if (checkCloudInfo_RES.reg_st == 1)
                    return true;
                else
                    return false;
            }
            catch { return false; }
            
        }

        private async Task<CheckCloudInfo_RES> PostRequest_CheckCloudInfo()
        {
            try
            {
                dc1_CheckCloudInfo req = new dc1_CheckCloudInfo();

                string json = await Task.Run(() => JsonConvert.SerializeObject(req));


                HttpContent httpContent = new StringContent(json, Encoding.UTF8, "application/json");

                HttpClient httpClient = new HttpClient();
                httpClient.Timeout = TimeSpan.FromSeconds(15);

                // A timeout or transport failure throws and is caught below. A non-success status
                // does not throw and is handled by the branch that follows. Both cases return
                // no_CheckCloudInfo_RES, so callers never see an exception.
                HttpResponseMessage httpResponse = await httpClient.PostAsync(Global.DC1_IP, httpContent);

                if (httpResponse.IsSuccessStatusCode)
                {
                    string responseString = await httpResponse.Content.ReadAsStringAsync();

                    return JsonConvert.DeserializeObject<DC1_Connection_InverterPage.CheckCloudInfo_RES>(httpResponse.Content.ReadAsStringAsync().Result);
                }
                else
                    return no_CheckCloudInfo_RES;
            }
            catch (Exception)
            {
                return no_CheckCloudInfo_RES;
            }
        }

        /// <summary>
        /// Returns the reply body on success, "-1" for a non-success HTTP status and "-2" for any
        /// exception. Callers must check for these strings to tell an error from a real body.
        /// </summary>
        async Task<string> Socket_set()
        {
            try
            {
                app_set_request_status request = new app_set_request_status { url = "time_setting_inv_status" };

                string json = await Task.Run(() => JsonConvert.SerializeObject(request));

                HttpContent httpContent = new StringContent(json, Encoding.UTF8, "application/json");

                HttpClient httpClient = new HttpClient();
                // This timeout is shorter than the 15 seconds used for the registration check.
                // When it expires, the call throws and the method returns "-2".
                httpClient.Timeout = TimeSpan.FromSeconds(10);

                HttpResponseMessage httpResponse = await httpClient.PostAsync(Global.DC1_IP, httpContent);

                if (httpResponse.IsSuccessStatusCode)
                {
                    return await httpResponse.Content.ReadAsStringAsync();
                }
                else
                    return "-1";
            }
            // 예외
            catch (Exception)
            {
                return "-2";
            }
        }
    }
}
