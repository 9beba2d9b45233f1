/*
 * Synchronises a device's clock with the phone's over JSON POST requests to Global.DC1_IP. The
 * button handler loops until test_inverter returns 0, opening the WiFi_Control_Center picker
 * between tries. It then reads the current time settings, writes them back with a new RTC value
 * and sync disabled, and polls the sync status until the device reports completion. Each request
 * posts a small JSON body whose url field names the operation, with a five-second timeout.
 * Failures come back as sentinel objects or an empty string instead of exceptions, and the handler
 * checks for those sentinels to choose what to show.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Text;
using System.Net.Http;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Newtonsoft.Json;

namespace Modbusbutton3
{
    public partial class DC1_Connection_InverterPage : ContentPage
    {

        /// <summary>
        /// Pushes the Running_UI popup for the length of the sync and pops the top popup on each
        /// exit path, including the catch, so an exception does not leave it on screen.
        /// </summary>
        async Task Button_DC1_Connect(object sender, EventArgs e)
        {
            try
            {
                // Each failed check shows an alert and opens the device picker before the
                // connection is tested again.
                while (await test_inverter() != 0)
                {
                    await DisplayAlert("", Lang_Display[5], "ok");

                    // Static fields on WiFi_Control_Center carry the scan target in and the
                    // selection state out, so this is set before the popup is pushed.
                    WiFi_Control_Center.Scan_Target = 1;

                    await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);

                    // Checks once a second while Is_Selecting_Device stays true, then goes back to
                    // test the connection.
                    while (WiFi_Control_Center.Is_Selecting_Device == true)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }

                Connect_Status.Text = Lang_Display[38];
                Running_UI.Is_Running_Text = Lang_Display[38];
                await Navigation.PushPopupAsync(new Running_UI(), true);

                // If the read fails, this is Time_Info_no_result, and nothing is sent back to the
                // device.
                Time_Info get_time = await PostRequest_Get_Time_Info(Global.DC1_IP);
                // Reference comparison: only the failure paths of PostRequest_Get_Time_Info return
                // this exact instance, so a real reply is never mistaken for it even if its fields
                // hold -1.
                if (get_time == Time_Info_no_result)
                {
                    if (PopupNavigation.PopupStack.Count > 0) { await PopupNavigation.PopAsync(false); }
                    return;
                }

                // Counts seconds since 1970-01-01 on the local wall clock, because DateTime
                // subtraction ignores Kind and converts nothing to UTC. For 1970-01-02 00:00:00.6
                // local, diff is 86400.6 s and Convert.ToInt32 rounds it to 86401.
                DateTime Datetime_now = DateTime.Now;
                DateTime dt_1970 = DateTime.Parse("1970-01-01 00:00:00");
                TimeSpan diff = Datetime_now - dt_1970;

                int send_rtc = Convert.ToInt32(diff.TotalSeconds);

                // Sends sync_enable 0 and echoes the server list, zone and period just read, so
                // only the clock and sync flag change.
                Time_Info_Set_Res res = await PostRequest_Set_Time_Info(Global.DC1_IP, send_rtc, 0, get_time.time_server_name, get_time.time_zone, get_time.time_period);

                // All zeros means every field was accepted. On failure the sentinel holds -1 in
                // each field, so this block is skipped and all five alerts below fire.
                if (res.time_rtc == 0 && res.time_sync_enable == 0 && res.time_server_name == 0 && res.time_zone == 0 && res.time_period == 0)
                {
                    bool loop = true; string BBB = ""; string CCC = "";
                    // Repeats requests with no delay until complete equals 1. An empty reply
                    // deserializes to null, so reading complete throws and the catch closes the
                    // popup.
                    while (loop == true)
                    {
                      var str = await PostRequest_Set_Time_Status ();
                      app_set_time_status = JsonConvert.DeserializeObject<Get_SyncTime_Status>(str);

                      if (app_set_time_status.complete == 1)
                      {
                        // Collects the ids whose status is 2, so status needs at least as many
                        // entries as id. Example: id [3,5,7] and status [1,2,2] give "5,7,"; after
                        // the trailing comma is cut, the text is Lang_Display[39] + "5,7" +
                        // Lang_Display[40].
                        for (int i = 0; i < app_set_time_status.id.Count ; i++)
                        {
                          if (app_set_time_status.status[i] == 2)
                          {
                            BBB += app_set_time_status.id[i] + ",";
                          }
                        }
                        // Non-empty means at least one id had status 2. That list stays on screen
                        // for ten seconds, while the success text stays for three.
                        if (string.Compare(BBB, "") != 0)
                        {
                          BBB = BBB.Substring (0, BBB.Length - 1);
                          BBB = Lang_Display[39] + BBB + Lang_Display[40];
                          Running_UI.Is_Running_Text = BBB;
                          for (int i = 0; i < 10 ; i++){ await Task.Delay(TimeSpan.FromSeconds(1)); }
                        }
                        else
                        {
                          Connect_Status.Text = Lang_Display[41];
                          BBB = Lang_Display[41];
                          Running_UI.Is_Running_Text = BBB;
                          for (int i = 0; i < 3 ; i++){ await Task.Delay(TimeSpan.FromSeconds(1)); }
                        }
                        loop = false;
                      }
                    }
                    BBB = null;
                }

                // Each non-zero result code gets its own alert, in field order.
                if (res.time_rtc != 0) {
                    await DisplayAlert("", Lang_Display[42], "ok");
                }
                if (res.time_sync_enable != 0) {
                    await DisplayAlert("", Lang_Display[43], "ok");
                }
                if (res.time_server_name != 0) {
                    await DisplayAlert("", Lang_Display[44], "ok");
                }
                if (res.time_zone != 0) {
                    await DisplayAlert("", Lang_Display[45], "ok");
                }
                if (res.time_period != 0) {
                    await DisplayAlert("", Lang_Display[46], "ok");
                }

                if (PopupNavigation.PopupStack.Count > 0) { await PopupNavigation.PopAsync(false); }
            }
            catch
            {
                if (PopupNavigation.PopupStack.Count > 0) { await PopupNavigation.PopAsync(false); }
            }




        }

        public class Time_Info_Get
        {
          public string url { get; set; }
        }

        public class Time_Info_no_respond
        {
          public string title { get; set; }
          public string Subtitle { get; set; }
          public string No { get; set; }
          public string url { get; set; }
        }

        /// <summary>
        /// Time settings parsed from the read reply. On failure the sentinel below is used instead,
        /// with sync enable and period set to -1.
        /// </summary>
        public class Time_Info
        {
          public List<string> time_server_name { get; set; }
          public string time_system_model { get; set; }
          public string time_system_version { get; set; }
          public int time_sync_enable { get; set; }
          public string time_zone { get; set; }
          public int time_period { get; set; }
          public string time_rtc { get; set; }
        }

        /// <summary>
        /// Shared failure sentinel that Button_DC1_Connect detects by reference, not by its field
        /// values.
        /// </summary>
        Time_Info Time_Info_no_result = new Time_Info
        {
          time_sync_enable = -1,
          time_period = -1
        };

        /// <summary>
        /// Posts {"url":"time_setting_get"} to URL and deserializes the reply body. A non-success
        /// status, a timeout or any exception returns Time_Info_no_result.
        /// </summary>
        public async Task<Time_Info> PostRequest_Get_Time_Info (string URL)
        {
          try
          {
            Time_Info_Get Time_Info_Get_data = new Time_Info_Get()
            {
              url = "time_setting_get"
            };

            string AAA = await Task.Run(() => JsonConvert.SerializeObject(Time_Info_Get_data));

            // With the five-second timeout, an unreachable device ends in an exception, which the
            // catch turns into the sentinel.
            var client = new HttpClient()
            {
              Timeout = TimeSpan.FromSeconds(5)
            };

            var BBB = new StringContent(AAA, System.Text.Encoding.UTF8, "application/json");

            var response = await client.PostAsync(URL, BBB);

            if (response.IsSuccessStatusCode)
            {
              await response.Content.ReadAsStringAsync();
              return JsonConvert.DeserializeObject<Time_Info>(response.Content.ReadAsStringAsync().Result);

            }
            else
            {
              return Time_Info_no_result;
            }

          }
          catch (Exception)
          {
            return Time_Info_no_result;
          }
        }


        /// <summary>
        /// Per-field result codes of a write, which Button_DC1_Connect treats as accepted when 0.
        /// </summary>
        public class Time_Info_Set_Res
        {
          public int time_server_name { get; set; }
          public int time_system_model { get; set; }
          public int time_system_version { get; set; }
          public int time_sync_enable { get; set; }
          public int time_zone { get; set; }
          public int time_period { get; set; }
          public int time_rtc { get; set; }
        }

        /// <summary>
        /// Returned on any failed write. The -1 in every field makes the caller show all five error
        /// alerts.
        /// </summary>
        Time_Info_Set_Res Time_Info_Set_Res_no_res = new Time_Info_Set_Res
        {
          time_server_name = -1,
          time_system_model = -1,
          time_system_version = -1,
          time_sync_enable = -1,
          time_zone = -1,
          time_period = -1,
          time_rtc = -1
        };

        /// <summary>
        /// Posts the given settings with url "time_setting_set" and returns the per-field result
        /// codes. A non-success status, a timeout or an exception returns Time_Info_Set_Res_no_res.
        /// </summary>
        public async Task<Time_Info_Set_Res> PostRequest_Set_Time_Info (string URL, int rtc, int sync_enable, List<string> server_name, string time_zone, int time_period)
        {
          try
          {
            Time_Info_Set Time_Info_set = new Time_Info_Set()
            {
              url = "time_setting_set",
              time_rtc = rtc,
              time_sync_enable = sync_enable,
              time_server_name = server_name,
              time_zone = time_zone,
              time_period = time_period
            };

            string AAA = await Task.Run(() => JsonConvert.SerializeObject(Time_Info_set));

            var client = new HttpClient()
            {
              Timeout = TimeSpan.FromSeconds(5)
            };

            var BBB = new StringContent(AAA, System.Text.Encoding.UTF8, "application/json");

            var response = await client.PostAsync(URL, BBB);

            if (response.IsSuccessStatusCode)
            {
              await response.Content.ReadAsStringAsync();
              return JsonConvert.DeserializeObject<Time_Info_Set_Res>(response.Content.ReadAsStringAsync().Result);

            }
            else
            {
              return Time_Info_Set_Res_no_res;
            }

          }
          catch (Exception)
          {
            return Time_Info_Set_Res_no_res;
          }
        }



        public class app_set_request_status { public string url { get; set; } }
        /// <summary>
        /// Sync progress reply: complete is 1 when finished, and id and status are parallel lists
        /// read index by index.
        /// </summary>
        public class Get_SyncTime_Status { public int complete { get; set; } public List<int> id { get; set; } public List<int> status { get; set; } public string url { get; set; } }

        /// <summary>
        /// Posts {"url":"syncTime_status"} to Global.DC1_IP instead of a parameter and returns the
        /// raw body for the caller to deserialize.
        /// </summary>
        public async Task<string> PostRequest_Set_Time_Status()
        {
          try
          {
            app_set_request_status app_set_request_status = new app_set_request_status()
            {
              url = "syncTime_status"
            };

            string AAA = await Task.Run(() => JsonConvert.SerializeObject(app_set_request_status));

            var client = new HttpClient()
            {
              Timeout = TimeSpan.FromSeconds(5)
            };

            var BBB = new StringContent(AAA, System.Text.Encoding.UTF8, "application/json");

            var response = await client.PostAsync(Global.DC1_IP, BBB);

            if (response.IsSuccessStatusCode)
            {
              await response.Content.ReadAsStringAsync();
              return response.Content.ReadAsStringAsync().Result;

            }
          }
          catch (Exception)
          {
          }

          // Reached on a non-success status or any exception, so callers get an empty string, not
          // null.
          return "";
        }

    }
}
