/*
 * Asks the data collector to write a log file for a chosen period to its USB storage and reports
 * the outcome. loaded first checks the collector link through test_inverter, then checks the
 * picker selections for the chosen period. It turns them into request strings and calls
 * PostRequest_Download_File, which posts them as JSON to Global.DC1_IP. That helper returns "-1"
 * or "-2" on transport failure; otherwise the reply is parsed into file_status and its Status code
 * picks the alert shown. The loading overlay is hidden again on every exit after it appears.
 */
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using OxyPlot;
using OxyPlot.Series;
using Plugin.Connectivity;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Forms.Controls;

namespace Modbusbutton3
{
    public partial class DC1_HomePage : ContentPage
    {
        /// <summary>
        /// Runs as async void, so the closing catch-all is what stops a failed parse or alert from
        /// escaping; such failures only hide the overlay, with no message.
        /// </summary>
        private async void loaded()
        {
            try
            {
                // A non-zero result is taken as no usable collector link: the user is sent to
                // choose a device and this run ends without retrying the download.
                if (await this.test_inverter() != 0)
                {
                    await DisplayAlert("", "Click on 'OK', the APP will automatically direct to the page for Data collector connection", "ok");
                    WiFi_Control_Center.Scan_Target = 1;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());

                    // Polls the shared static flag once a second; after selection ends the method
                    // returns, so the user must start the download again.
                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                    return;
                }
                if (TimeSelectPicker.SelectedIndex == -1)
                {
                    await DisplayAlert("", "Please select the Data Type(Daily/Month/Year/20Y)", "OK");
                    return;
                }

                string data_type="";
                string data_year="";
                string data_month="";
                string data_day="";
                // Index 0 needs year, month and day, 1 needs year and month, 2 needs a year from
                // Year20Picker, and 3 sends every date field empty. Any other index leaves
                // data_type empty but still sends the request.
                if (TimeSelectPicker.SelectedIndex == 0)
                {
                    if (YearPicker.SelectedIndex == -1 || MonthPicker.SelectedIndex == -1 || DayPicker.SelectedIndex == -1)
                    {
                        await DisplayAlert("", "Please select the Date(YYYY/MM/DD)", "OK");
                        return;
                    }
                    data_type = "dailyUSB";
                    data_year = YearPicker.SelectedItem.ToString();
                    data_month = MonthPicker.SelectedItem.ToString();
                    data_day = DayPicker.SelectedItem.ToString();
                }
                else if (TimeSelectPicker.SelectedIndex == 1)
                {
                    if (YearPicker.SelectedIndex == -1 || MonthPicker.SelectedIndex == -1)
                    {
                        await DisplayAlert("", "Please select the Date(YYYY/MM)", "OK");
                        return;
                    }
                    data_type = "monthUSB";
                    data_year = YearPicker.SelectedItem.ToString();
                    data_month = MonthPicker.SelectedItem.ToString();
                    data_day = "";
                }
                else if (TimeSelectPicker.SelectedIndex == 2)
                {
                    if (Year20Picker.SelectedIndex == -1)
                    {
                        await DisplayAlert("", "Please select the Date(YYYY)", "OK");
                        return;
                    }
                    data_type = "yearUSB";
                    data_year = Year20Picker.SelectedItem.ToString();
                    data_month = "";
                    data_day = "";

                }
                else if (TimeSelectPicker.SelectedIndex == 3)
                {
                    data_type = "20yUSB";
                    data_year = "";
                    data_month = "";
                    data_day = "";

                }


                // Shown only after validation passes, so the early returns above never need to
                // hide it.
                overlay.IsVisible = true;
                overlay_text.Text = "Downloading File...";
                overlay_text.HorizontalOptions = LayoutOptions.Center;
                loading.IsRunning = true;
                string file_result = await PostRequest_Download_File(data_type, data_year, data_month, data_day);

                // "-1" means the request threw (including a timeout) and "-2" means a non-success
                // HTTP status.
                if (file_result == "-1" || file_result == "-2")
                {
                    await DisplayAlert("", "Please check the connectivity between APP and Data Collector", "OK");
                    overlay.IsVisible = false;
                    loading.IsRunning = false;
                    return;
                }

                // A reply that is not valid JSON throws here, and a JSON null leaves file_status
                // null so reading Status throws; both end in the catch.
                file_status = JsonConvert.DeserializeObject<File_Info>(file_result);

                // 1 is success and 2 to 5 are failures reported by the collector; any other value,
                // including 0, shows the generic error.
                switch (file_status.Status)
                {
                    case 1:
                        await DisplayAlert("", "Downloading file is success", "OK");
                        break;
                    case 2:
                        await DisplayAlert("", "USB Log File build failed", "OK");
                        break;
                    case 3:
                        await DisplayAlert("", "USB download failed", "OK");
                        break;
                    case 4:
                        await DisplayAlert("", "SQL reading is abnormal", "OK");
                        break;
                    case 5:
                        await DisplayAlert("", "USB is not found", "OK");
                        break;
                    default:
                        await DisplayAlert("", "Unexpected Error", "OK");
                        break;

                }
                overlay.IsVisible = false;
                loading.IsRunning = false;
            }
            catch
            {
                overlay.IsVisible = false;
                loading.IsRunning = false;
            }
        }

        /// <summary>
        /// Returns the raw response body on success, or "-2" or "-1" as failure markers. For
        /// example, a daily request for "2023", "05", "14" posts request "dailyUSB", y "2023", m
        /// "05", d "14", with id always "0".
        /// </summary>
        private async Task<string> PostRequest_Download_File(string request, string y, string m,string d)
        {
            try
            {

                string senddata = await Task.Run(() =>
                {
                    app_home_req register_req = new app_home_req
                    {
                        request = request,
                        y = y,
                        m = m,
                        d=d,
                        id="0"
                    };

                    return JsonConvert.SerializeObject(register_req);
                });
                var data = new StringContent(senddata, Encoding.UTF8, "application/json");
                // A new client is built for each call. When the 26-second timeout is exceeded,
                // PostAsync throws and the method returns "-1".
                var responseMessage = await new HttpClient
                {
                    Timeout = TimeSpan.FromSeconds(26)
                }.PostAsync(Global.DC1_IP, data);

                if (responseMessage.IsSuccessStatusCode)
                {
                    return await responseMessage.Content.ReadAsStringAsync();

                }
                // The body of a non-success response is not read.
                return "-2";
            }
            catch (Exception)
            {
                return "-1";
            }
        }


    }
}
