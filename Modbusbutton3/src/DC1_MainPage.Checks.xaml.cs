/*
 * Handles menu taps on a master-detail page and checks for an internet connection before going to
 * the cloud. Three tap handlers wait one second on a background thread, then, on the main thread,
 * claim a shared busy flag. They show an alert if an update is running or no country is set;
 * otherwise they swap the detail page or open a popup, and then close the menu.
 * test_wifi_control_center races a reachability test against a 15-second timer and, on failure,
 * opens a Wi-Fi device picker and polls until selection ends. Modbus_Send posts a JSON request to
 * the data collector address and returns the reply body.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Extensions;
using Plugin.Connectivity;
using System.Net.Http;
using ModernHttpClient;
using Newtonsoft.Json;

namespace Modbusbutton3
{
    public partial class DC1_MainPage: MasterDetailPage
    {
        /// <summary>
        /// Because this is async void, callers cannot await it or observe its exceptions. Work runs
        /// only when Global.buttonbusy is 0. Setting it to 2 makes every handler in this class skip
        /// its work while the value stays nonzero.
        /// </summary>
        public async void fakeTapAsync()
        {
            // This reset happens on every tap, even one the busy check later ignores.
            Global.service_count = 0;
            IsBusy = true;
            // The lambda always returns true, so IsBusy is cleared once the one-second wait ends.
            // The delay blocks a pool thread rather than the UI, and page work is marshalled back
            // because Xamarin.Forms views must be touched on the main thread.
            if (await Task.Run(() => {
                Task.Delay(1000).Wait();
                Device.BeginInvokeOnMainThread(() => {
                    try
                    {
                        if (Global.buttonbusy == 0)
                        {
                            Global.buttonbusy = 2;
                            if (Global.updating)
                            {
                                // The alert is not awaited, so closeitem runs while the alert is
                                // still showing.
                                this.DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                            }
                            else if (Global.countrystate == 0)
                            {
                                this.DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                            }
                            else
                            {
                                // This is reached only when no update is running and
                                // Global.countrystate is nonzero.
                                this.ChangeDetail(new InstallPage());
                            }
                            // The menu closes in every branch, but only when this tap claimed the
                            // busy flag.
                            this.closeitem();
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
                return true;
            }))
            {
                IsBusy = false;
            }
        }
        public async void fakeTapAsync_1()
        {
            Global.service_count = 0;
            // The URL is assigned before the busy check, so it changes even when the tap is then
            // ignored.
            Global.Web_URL = "https://solar-portal.example/index.php?p=ureg";
            IsBusy = true;
            if (await Task.Run(() => {
                Task.Delay(1000).Wait();
                Device.BeginInvokeOnMainThread(() => {
                    try
                    {
                        if (Global.buttonbusy == 0)
                        {
                            Global.buttonbusy = 2;
                            if (Global.updating)
                            {
                                this.DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                            }
                            else if (Global.countrystate == 0)
                            {
                                this.DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                            }
                            else
                            {                                
                                this.ChangeDetail(new WebviewPage());
                            }
                            this.closeitem();
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
                return true;
            }))
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Unlike the other handlers, this one has no delay, no IsBusy toggle and no page change.
        /// It runs synchronously and only shows the alerts or closes the menu.
        /// </summary>
        public async void fakeTapAsync_3()
        {
            Global.service_count = 0;
            try
            {
                if (Global.buttonbusy == 0)
                {
                    Global.buttonbusy = 2;
                    if (Global.updating)
                    {
                        this.DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    }
                    else if (Global.countrystate == 0)
                    {
                        this.DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                    }
                    this.closeitem();
                }
            }
            catch (Exception)
            {
            }
        }
        public async void fakeTapAsync_2()
        {
            Global.service_count = 0;
            IsBusy = true;
            if (await Task.Run(() => {
                Task.Delay(1000).Wait();
                Device.BeginInvokeOnMainThread(() => {
                    try
                    {
                        if (Global.buttonbusy == 0)
                        {
                            Global.buttonbusy = 2;
                            if (Global.updating)
                            {
                                this.DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                            }
                            else if (Global.countrystate == 0)
                            {
                                this.DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                            }
                            else if(Global.DataCollector_Model == 2 || Global.DataCollector_Model == 3)
                            {
                                Global.permission = 2;
                                this.ChangeDetail(new DC1_DRM0TabbedPage());
                            }
                            else
                            {
                                this.Navigation.PushPopupAsync(new DC1_PopupView(), true);
                                // The popup push is not awaited, so Main_Entry is set while the
                                // popup is still opening.
                                Global.Main_Entry = 4;
                            }
                            this.closeitem();
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
                return true;
            }))
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// This always yields 1 after 15 seconds, which acts as the failure value in the race run
        /// by test_wifi_control_center.
        /// </summary>
        public async Task<int> Check_Internet_Timeout()
        {
            await Task.Delay(TimeSpan.FromSeconds(15));
            return 1;
        }
        /// <summary>
        /// Returns 0 when a connection is found and 1 otherwise. It first tries a reachability
        /// check with a 5000 ms timeout, then falls back to an HTTP GET with a 10-second timeout.
        /// </summary>
        public async Task<int> test_internet()
        {
            if(await CrossConnectivity.Current.IsReachable("google.com", 5000))
            {
                return 0;
            }
            HttpClient hc = new HttpClient(new NativeMessageHandler()) { Timeout = TimeSpan.FromSeconds(10) };
            string ch = "https://solar-portal.example/upgrade/modellist.txt";
            try
            {
                var response = await hc.GetAsync(ch);
                // A non-success status throws here, and the catch below turns it into 1.
                response.EnsureSuccessStatusCode();

                if (response.IsSuccessStatusCode)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            catch(Exception)
            {
                return 1;
            }
            catch
            {
                return 1;
            }                       
        }
        public async Task<int> test_wifi_control_center()
        {
            // Both tasks start immediately. For example, if the reachability check succeeds after
            // 2 s, result is 0. With no network, the check fails after at most 5 s and the GET
            // times out after 10 s, giving 1 at about the same moment as the timer.
            var task_0 = test_internet();
            var task_1 = Check_Internet_Timeout();
            var completedTask = await Task.WhenAny(task_0, task_1);
            // This awaits only the task that finished first. The other keeps running and its value
            // is discarded.
            var result = await completedTask;
            if (result == 1)
            {
                Global.WiFi_Control_Center_Need_Show_Cancel = true;
                await Application.Current.MainPage.DisplayAlert("", Lang_Display[16], "ok");
                // Scan_Target is set before the push so the popup starts with it.
                WiFi_Control_Center.Scan_Target = 4;
                await this.Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
                // The static flag is polled once a second until the popup clears it. If it is
                // already false, the wait is skipped.
                while (WiFi_Control_Center.Is_Selecting_Device)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
                Global.WiFi_Control_Center_Need_Show_Cancel = false;
                // The cancel flag is consumed and reset so a later call starts clean. Without a
                // cancel, the method returns 0 even after a failed check.
                if(Global.WiFi_Control_Center_Cancel_By_Pressed)
                {
                    Global.WiFi_Control_Center_Cancel_By_Pressed = false;
                    Want_To_Cancel_Go_To_Cloud = true;
                    return 1;
                }
            }
            return 0;
        }
        #region
        /// <summary>
        /// Any failure, whether a timeout, a connection error or a non-success status, reaches the
        /// caller only as an Exception whose message is Lang_Display[3].
        /// </summary>
        public async Task<string> Modbus_Send()
        {
            try
            {
                var inv_upgrade_get_data = new inv_upgrade_get() { url = "inv_upgrade_get" };
                // Serialization runs on a pool thread. The url field names the request for the
                // collector.
                var payload = await Task.Run(() => JsonConvert.SerializeObject(inv_upgrade_get_data));
                var postcnt = new StringContent(payload, System.Text.Encoding.UTF8, "application/json");

                var httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(5) };
                // Global.DC1_IP is used directly as the request URI. The 5-second timeout bounds
                // how long callers wait for the collector.
                var response = await httpClient.PostAsync(Global.DC1_IP, postcnt);
                if (response.IsSuccessStatusCode == true)
                {
                    return await response.Content.ReadAsStringAsync();
                }
                else
                {
                    throw new Exception(Lang_Display[3]);
                }
            }
            catch (Exception)
            {
                throw new Exception(Lang_Display[3]);
            }
        }
        #endregion
    }
}
