/*
 * Sends JSON commands to a device over HTTP and runs the backup button. Each PostRequest_ method
 * puts the function and mode (plus a file date for paste) into a request object, posts it as UTF-8
 * JSON with a 10-second timeout, and turns the reply into its response type. On failure each
 * method returns a shared class-level fallback object instead of throwing. The backup handler
 * sends "Backup/Restore"/"Copy" and shows a message for the result code. If the code is
 * unrecognised, or three attempts throw, it opens the WiFi device-selection popup and waits for it
 * to close.
 */
using System;
using System.Threading.Tasks;
using System.Resources;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Extensions;
using System.Net.Http;
using Newtonsoft.Json;
using System.Text;

namespace Modbusbutton3
{
    public partial class DC1_BackupRestore : ContentPage
    { 
        public async Task<response> PostRequest_CMD(string URL, string function, string mode, int fileDate = 1)
        {
            try {
                app_connection_request app_connection_request = new app_connection_request {url = function, request = mode};
                // Serialization runs on the thread pool, and the handler awaits it before building
                // the HTTP content.
                string json = await System.Threading.Tasks.Task.Run(() => JsonConvert.SerializeObject(app_connection_request));
                StringContent httpContent = new StringContent(json, Encoding.UTF8, "application/json");
                HttpResponseMessage httpResponse = await new HttpClient () {Timeout = TimeSpan.FromSeconds(10)}.PostAsync(URL, httpContent);
                if (httpResponse.IsSuccessStatusCode) {
                    await httpResponse.Content.ReadAsStringAsync();
                    // The body read on the previous line is thrown away; this second read is the
                    // one deserialized.
                    return JsonConvert.DeserializeObject<response>(httpResponse.Content.ReadAsStringAsync().Result);
                }
                // A non-success status returns the shared no_res as it is, so it may still hold -2
                // from an earlier exception.
                return no_res;
            } catch (Exception) {
                // The -2 is written onto the shared no_res object, not a copy, so it stays there
                // for later callers.
                no_res.res = -2;
                return  no_res;
            }
        }
        public async Task<fileDate_response> PostRequest_fileDate(string URL, string function, string mode)
        {
            try {
                app_connection_request app_connection_request = new app_connection_request {url = function, request = mode};
                string json = await System.Threading.Tasks.Task.Run(() => JsonConvert.SerializeObject(app_connection_request));
                StringContent httpContent = new StringContent (json, Encoding.UTF8, "application/json");
                HttpResponseMessage httpResponse = await new HttpClient () {Timeout = TimeSpan.FromSeconds(10)}.PostAsync(URL, httpContent);
                if (httpResponse.IsSuccessStatusCode) {
                    await httpResponse.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<fileDate_response>(httpResponse.Content.ReadAsStringAsync().Result);
                }
                // Both non-success and exceptions return the same shared no_response, so callers
                // cannot tell the two apart.
                return no_response;
            } catch (Exception) {
                return  no_response;
            }
        }
        public async Task<response> PostRequest_paste (string URL, string function, string mode, int fileDate)
        {
            try {
                // Unlike the other requests, this one also sends FileDate, which picks the backup
                // the device should paste.
                paste_request paste_request = new paste_request { url = function, request = mode, FileDate = fileDate};
                string json = await System.Threading.Tasks.Task.Run (() => JsonConvert.SerializeObject (paste_request));
                StringContent httpContent = new StringContent (json, Encoding.UTF8, "application/json");
                HttpResponseMessage httpResponse = await new HttpClient () {Timeout = TimeSpan.FromSeconds(10)}.PostAsync(URL, httpContent);
                if (httpResponse.IsSuccessStatusCode) {
                    await httpResponse.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<response>(httpResponse.Content.ReadAsStringAsync().Result);
                }
                return  no_res;
            } catch (Exception) {
                no_res.res = -2;
                return no_res;
            }
        }
        public async Task<pasteStatus_response> PostRequest_pasteStatus (string URL, string function, string mode)
        {
            try {
                app_connection_request app_connection_request = new app_connection_request {url = function, request = mode};
                string json = await System.Threading.Tasks.Task.Run(() => JsonConvert.SerializeObject(app_connection_request));
                StringContent httpContent = new StringContent (json, Encoding.UTF8, "application/json");
                HttpResponseMessage httpResponse = await new HttpClient () {Timeout = TimeSpan.FromSeconds(10)}.PostAsync(URL, httpContent);
                if (httpResponse.IsSuccessStatusCode) {
                    await httpResponse.Content.ReadAsStringAsync();
                    pasteStatus_response status = JsonConvert.DeserializeObject<pasteStatus_response>(httpResponse.Content.ReadAsStringAsync().Result);
                    // The last good status is cached, so a failed poll returns the previous reply
                    // instead of nothing.
                    temp_status_list = status;
                    return  status;
                }
                return temp_status_list;
            } catch (Exception) {
                return temp_status_list;
            }
        }
        private async void Btn_DC1_Backup_Clicked(object sender, EventArgs e)
        {
            // Restore stays disabled until the handler ends, so a restore cannot start while a
            // backup request is running.
            Restore.IsEnabled = false;
            int count = 0;
            // Only an exception in the try block loops back. Trace: each of three attempts throws,
            // taking count to 3, then the count == 3 branch runs.
            while(count <= 3) {
                if(count == 3) {
                    await DisplayAlert("", Lang_Output[4], "OK");
                    WiFi_Control_Center.Scan_Target = 1;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());
                    // Polls once a second until the popup clears Is_Selecting_Device, so Restore
                    // is not re-enabled while a device is being chosen.
                    while(true) {
                        if(WiFi_Control_Center.Is_Selecting_Device == false)
                            break;
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                    break;
                }
                try {
                    count++;
                    response res = await PostRequest_CMD(Global.DC1_IP, "Backup/Restore", "Copy");
                    // Codes 0, 1 and 2 map directly to messages. Any other code, including -2 from
                    // a failed request, leads to device selection.
                    switch (res.res) {
                        case 0:
                            await DisplayAlert("", Lang_Output[0], "OK");
                            break ;
                        case 1:
                            await DisplayAlert("", Lang_Output[1], "OK");
                            break;
                        case 2:
                            await DisplayAlert("", Lang_Output[2], "OK");
                            break;
                        default:
                            await DisplayAlert("", Lang_Output[4], "OK");
                            WiFi_Control_Center.Scan_Target = 1;
                            await Navigation.PushPopupAsync(new WiFi_Control_Center()); 
                            while(true) {
                                if(WiFi_Control_Center.Is_Selecting_Device == false)
                                    break;
                                await Task.Delay(TimeSpan.FromSeconds(1));
                            }
                            break;
                    }
                    // Any result ends the retry loop, even a failure code. Only exceptions lead to
                    // another attempt.
                    break;
                } catch {}
            }
            Restore.IsEnabled = true;
        }
	}
}
