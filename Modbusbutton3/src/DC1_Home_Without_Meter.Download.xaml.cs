/*
 * Handles two page actions that both talk to the data collector. The download handler first calls
 * test_inverter. When that returns nonzero, it opens the WiFi_Control_Center popup and waits for
 * the selection to end. Otherwise it turns the chosen data type and date pickers into a command
 * string plus year, month and day strings, posts them with PostRequest_Whole_Data_and_Health
 * behind a loading overlay, and reports the File_Info status that comes back. The picker handler
 * refills the day list in daily mode. In monthly mode it fetches one month of energy values with
 * PostRequest_Energy_Info and draws them as a column chart in EMonth, using the page fields E_data
 * and MaxEMonth.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ModernHttpClient;
using System.IO;
using Newtonsoft.Json;
using OxyPlot;
using System.Net.Http;
using Rg.Plugins.Popup.Extensions;
using Plugin.Connectivity;
using System.Net.NetworkInformation;

namespace Modbusbutton3
{
    public partial class DC1_Home_Without_Meter : ContentPage
    {
        #region Download File
        /// <summary>
        /// Any exception thrown in this handler ends in the catch at the bottom, which only hides
        /// the overlay and stops the spinner, so the user sees no alert.
        /// </summary>
        async void btn_Download_File(object sender, System.EventArgs e)
        {
            try
            {
                // A nonzero result sends the user to pick a device instead of downloading. This
                // click ends once the popup is done, so the download needs another press.
                var ret = await test_inverter();
                if (ret != 0)
                {
                    await DisplayAlert("", "Click on 'OK', the APP will automatically direct to the page for Data collector connection", "ok");
                    // The handler talks to the popup only through the static fields Scan_Target
                    // and Is_Selecting_Device.
                    WiFi_Control_Center.Scan_Target = 1;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());

                    // Polls once a second until Is_Selecting_Device turns false; while the flag
                    // stays true, the handler keeps waiting.
                    while (WiFi_Control_Center.Is_Selecting_Device)
                            await Task.Delay(TimeSpan.FromSeconds(1));
                    
                }
                else
                {
                    // Index -1 means no data type is chosen; indexes 0 to 3 are handled below as
                    // the daily, monthly, yearly and 20-year downloads.
                    if (TimePicker.SelectedIndex == -1)
                    {
                        await DisplayAlert("","Please select the Data Type(Daily/Month/Year/20Y)", "OK");
                        return;
                    }
                    else
                    {
                        string url_cmd, year, month, day;
                        // All four strings start empty. An index above 3 matches no branch below,
                        // so url_cmd stays empty and is still posted.
                        url_cmd = year = month = day = "";

                        if (TimePicker.SelectedIndex == 0)
                        {

                            // Daily mode needs all three pickers. The day list is built by
                            // TimePicker_SelectedIndexChanged.
                            if (YearPicker.SelectedIndex == -1 || MonthPicker.SelectedIndex == -1 || DayPicker.SelectedIndex == -1)
                            {
                                await DisplayAlert("", "Please select the Date(YYYY/MM/DD)", "OK");
                                return;
                            }
                            else
                            {
                                url_cmd = "dailyUSB";
                                // The picker item text is sent, not the index, so the request
                                // carries the strings shown in the pickers.
                                year = YearPicker.SelectedItem.ToString();
                                month = MonthPicker.SelectedItem.ToString();
                                day = DayPicker.SelectedItem.ToString();
                            }
                        }
                        else if (TimePicker.SelectedIndex == 1)
                        {
                            if (YearPicker.SelectedIndex == -1 || MonthPicker.SelectedIndex == -1)
                            {
                                await DisplayAlert("", "Please select the Date(YYYY/MM)", "OK");
                                return;
                            }
                            else
                            {
                                url_cmd = "monthUSB";
                                year = YearPicker.SelectedItem.ToString();
                                month = MonthPicker.SelectedItem.ToString();
                                // Unused parts are sent as empty strings, so every request passes
                                // four arguments.
                                day = "";
                            }
                        }
                        else if (TimePicker.SelectedIndex == 2)
                        {
                            // Yearly mode reads Year20Picker, not YearPicker, so a year chosen in
                            // YearPicker does not satisfy this check.
                            if (Year20Picker.SelectedIndex == -1)
                            {
                                await DisplayAlert("", "Please select the Date(YYYY)", "OK");
                                return;
                            }
                            else
                            {
                                url_cmd = "yearUSB";
                                year = Year20Picker.SelectedItem.ToString();
                                month = "";
                                day = "";
                            }
                        }
                        else if (TimePicker.SelectedIndex == 3)
                        {
                            // The 20-year download needs no date, so it has no picker check.
                            url_cmd = "20yUSB";
                            year = "";
                            month = "";
                            day = "";
                        }


                        // The overlay stays up until a reply or an exception arrives; each exit
                        // path below hides it again.
                        overlay.IsVisible = true;
                        overlay_text.Text = "Downloading File...";
                        overlay_text.HorizontalOptions = LayoutOptions.Center;
                        loading.IsRunning = true;

                        // "-1" and "-2" are the two failure strings checked here; any other reply
                        // is treated as JSON.
                        var result = await PostRequest_Whole_Data_and_Health(url_cmd, year, month, day);
                        if (result == "-1" || result == "-2")
                        {
                            await DisplayAlert("", "Please check the connectivity between APP and Data Collector", "OK");
                            overlay.IsVisible = false;
                            loading.IsRunning = false;
                        }
                        else
                        {
                            // A reply that is not valid JSON throws here and lands in the catch,
                            // which closes the overlay without an alert. Status 1 means success, 2
                            // to 5 name the failure, and anything else is reported as unexpected.
                            file_status = JsonConvert.DeserializeObject<File_Info>(result);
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

                            // In both result paths the overlay closes only after the user
                            // dismisses the alert.
                            overlay.IsVisible = false;
                            loading.IsRunning = false;
                        }
                    }
                }
            }
            catch
            {
                overlay.IsVisible = false;
                loading.IsRunning = false;
            }

        }
        #endregion

        #region Picker
        /// <summary>
        /// Runs when the data type changes, and acts only for index 0 (daily) and index 1
        /// (monthly).
        /// </summary>
        private async void TimePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With no month selected (index -1), the checks below fall through to the 30-day
            // branch.
            if (TimePicker.SelectedIndex == 0)
            {
                //init day picker
                DayPicker.Items.Clear();
                // MonthPicker index 1 gets 28 days, or 29 in a leap year. Indexes 0, 2, 4, 6, 7,
                // 9 and 11 get 31, and all others get 30.
                if (MonthPicker.SelectedIndex == 1)
                {
                    // The leap-year check runs only when a year is chosen; with no year, February
                    // gets 28 days. A year text divisible by 4 but not by 100 gives 29.
                    int feb_days = YearPicker.SelectedIndex != -1 && DateTime.IsLeapYear(int.Parse(YearPicker.Items[YearPicker.SelectedIndex])) ? 29 : 28;
                    for (int i = 1; i <= feb_days; i++)
                    {
                        DayPicker.Items.Add(i.ToString());
                    }
                }
                else if (MonthPicker.SelectedIndex == 0 || MonthPicker.SelectedIndex == 2 || MonthPicker.SelectedIndex == 4 || MonthPicker.SelectedIndex == 6 || MonthPicker.SelectedIndex == 7 || MonthPicker.SelectedIndex == 9 || MonthPicker.SelectedIndex == 11)
                {
                    // i < 32 yields days 1 to 31, while the i < 31 loop further down yields 1 to
                    // 30.
                    for (int i = 1; i < 32; i++)
                    {
                        DayPicker.Items.Add(i.ToString());
                    }
                }
                else
                {
                    for (int i = 1; i < 31; i++)
                    {
                        DayPicker.Items.Add(i.ToString());
                    }
                }

                // Selecting the first day by default means the daily download check passes even if
                // the user never picks a day.
                DayPicker.SelectedIndex = 0;
            }

            // Monthly mode has three branches: the current month, another month of the current
            // year, and a month of any other year. Each one fetches the data and redraws EMonth.
            if (TimePicker.SelectedIndex == 1)
            {
                try
                {
                    // The pickers list the years oldest first and the months from January (index 0),
                    // as TimeRange_Fetch fills them: the current month is thisyear, index thismonth - 1.
                    if (YearPicker.Items[YearPicker.SelectedIndex] == thisyear.ToString() && MonthPicker.SelectedIndex == thismonth - 1)
                    {
                        DrawModel m_draw_model = new DrawModel();
                        var m_plotModel = new PlotModel();
                        int Month_count = MonthPicker.Items.Count;
                        // The month is sent 1-based, so MonthPicker index 2 is sent as "3".
                        Energy_Info temp = await PostRequest_Energy_Info("month", YearPicker.Items[YearPicker.SelectedIndex], (MonthPicker.SelectedIndex + 1).ToString(), "");
                        E_data = temp;
                        // MaxEMonth has a floor of 10. Daily values all below 10 leave it at 10,
                        // while values 4, 12 and 7 raise it to 12.
                        MaxEMonth = 10;

                        m_draw_model.RetList = new List<DrawModel>();
                        // Days up to today take their values; later days are plotted as 0, so the
                        // x axis still runs to the end of the month.
                        for (int i = 1; i <= endMonth.Day; i++)
                        {
                            if (i <= today)
                            {
                                readdata = readdata / 1000.0;

                                if (E_data.energy[i - 1] > MaxEMonth)
                                    MaxEMonth = E_data.energy[i - 1];

                                // Only every fifth day gets a text label (5, 10, 15 and so on).
                                // The other days still get a column but an empty label.
                                if (i % 5 == 0)
                                    m_draw_model.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i - 1], XLabel = Convert.ToString(i) });
                                else
                                    m_draw_model.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i - 1], XLabel = "" });
                            }
                            else
                            {
                                if (i % 5 == 0)
                                    m_draw_model.RetList.Add(new DrawModel { XValue = i, DataValue1 = 0, XLabel = Convert.ToString(i) });
                                else
                                    m_draw_model.RetList.Add(new DrawModel { XValue = i, DataValue1 = 0, XLabel = "" });
                            }
                        }


                        m_plotModel.Background = OxyColors.White;
                        // Passes the filled list, the plot and MaxEMonth to the shared drawing
                        // helper. The quoted strings match the DrawModel property names set above.
                        Drawing.drawColumnPic(m_draw_model, m_plotModel, Lang_Output[14], "XValue", "XLabel", Lang_Output[15], "DataValue1", MaxEMonth, 1);

                        EMonth.Model = m_plotModel;
                        // Leaves 5 units of margin inside ScreenWidth.
                        EMonth.WidthRequest = ScreenWidth - 5;

                        m_draw_model = null;
                        m_plotModel = null;
                    }
                    else if (YearPicker.Items[YearPicker.SelectedIndex] == thisyear.ToString() && MonthPicker.SelectedIndex >= 0 && MonthPicker.SelectedIndex < 12)
                    {
                        // Another month of the current year: index 0 is January.
                        DateTime tempstart = new DateTime(thisyear, MonthPicker.SelectedIndex + 1, 1);
                        // Example: for index 3 (April), day 1 plus one month is May 1, and minus
                        // one day gives April 30, so the loop runs to 30. For February the result
                        // follows leap years.
                        DateTime tempend = tempstart.AddMonths(1).AddDays(-1);

                        TimeSpan timespan = NowDate - tempend;

                        int temp_diff = (int)timespan.TotalDays;

                        DrawModel m_draw_model = new DrawModel();
                        var m_plotModel = new PlotModel();
                        int Month_count = MonthPicker.Items.Count;
                        Energy_Info temp = await PostRequest_Energy_Info("month", YearPicker.Items[YearPicker.SelectedIndex], (MonthPicker.SelectedIndex + 1).ToString(), "");
                        E_data = temp;
                        MaxEMonth = 10;

                        m_draw_model.RetList = new List<DrawModel>();
                        // Every day of this month reads E_data.energy. If the array holds fewer
                        // than tempend.Day values, the index throws into the catch.
                        for (int i = 1; i <= tempend.Day; i++)
                        {

                                readdata = readdata / 1000.0;

                                if (E_data.energy[i - 1] > MaxEMonth)
                                    MaxEMonth = E_data.energy[i - 1];

                                if (i % 5 == 0)
                                    m_draw_model.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i - 1], XLabel = Convert.ToString(i) });
                                else
                                    m_draw_model.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i - 1], XLabel = "" });

                        }


                        m_plotModel.Background = OxyColors.White;
                        Drawing.drawColumnPic(m_draw_model, m_plotModel, Lang_Output[14], "XValue", "XLabel", Lang_Output[15], "DataValue1", MaxEMonth, 1);

                        EMonth.Model = m_plotModel;
                        EMonth.WidthRequest = ScreenWidth - 5;

                        m_draw_model = null;
                        m_plotModel = null;
                    }
                    else if (YearPicker.SelectedIndex >= 0 && MonthPicker.SelectedIndex >= 0 && MonthPicker.SelectedIndex < 12)
                    {
                        // An earlier year: the month of the year chosen in YearPicker, index 0 is
                        // January; index 3 gives April, which ends on day 30.
                        DateTime tempstart_p1 = new DateTime(int.Parse(YearPicker.Items[YearPicker.SelectedIndex]), MonthPicker.SelectedIndex + 1, 1);
                        // The year here is parsed from the picker text, so an item that is not a
                        // number makes int.Parse throw into the catch.
                        DateTime tempend_p1 = tempstart_p1.AddMonths(1).AddDays(-1);

                        TimeSpan timespan_p1 = NowDate - tempend_p1;

                        int temp_diff_p1 = (int)timespan_p1.TotalDays;

                        DrawModel m_draw_model = new DrawModel();
                        var m_plotModel = new PlotModel();
                        int Month_count = MonthPicker.Items.Count;
                        // This is the same request as in the other branches, with the picked year
                        // and the 1-based month.
                        Energy_Info temp = await PostRequest_Energy_Info("month", YearPicker.Items[YearPicker.SelectedIndex], (MonthPicker.SelectedIndex + 1).ToString(), "");
                        E_data = temp;
                        MaxEMonth = 10;

                        m_draw_model.RetList = new List<DrawModel>();
                        for (int i = 1; i <= tempend_p1.Day; i++)
                        {

                            readdata = readdata / 1000.0;

                            if (E_data.energy[i - 1] > MaxEMonth)
                                MaxEMonth = E_data.energy[i - 1];

                            if (i % 5 == 0)
                                m_draw_model.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i - 1], XLabel = Convert.ToString(i) });
                            else
                                m_draw_model.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i - 1], XLabel = "" });

                        }


                        m_plotModel.Background = OxyColors.White;
                        Drawing.drawColumnPic(m_draw_model, m_plotModel, Lang_Output[14], "XValue", "XLabel", Lang_Output[15], "DataValue1", MaxEMonth, 1);

                        EMonth.Model = m_plotModel;
                        EMonth.WidthRequest = ScreenWidth - 5;

                        m_draw_model = null;
                        m_plotModel = null;
                    }
                }
                catch (Exception)
                {
                    // Any failure while fetching or drawing ends here. The chart keeps its
                    // previous model, firstopen is cleared, and the shared Refresh label shows
                    // OFFLINE.
                    if (Global.firstopen)
                        Global.firstopen = false;
                    Global.Refresh.Text = "OFFLINE";
                }


            }

        }
        #endregion
    }
}
