/*
 * Fetches energy readings for the span chosen in the pickers and turns them into OxyPlot charts on
 * the production page. Test_Month first rebuilds the day list to fit the chosen month. Only for
 * range index 1 does it go on to request one value per day and draw a column chart into EMonth.
 * Test_Day requests one day's readings and draws an area chart into EDay. Both write the shared
 * E_data field before reading it, so each request overwrites what the previous one left.
 * Select_Time_Range sends a fixed run of requests one after another and keeps none of their
 * results.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using OxyPlot;
using OxyPlot.Series;
using Plugin.Geolocator;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Xamarin.Forms;

namespace Modbusbutton3
{
    public partial class DC1_ProductionPage : ContentPage

    {
        /// <summary>
        /// The caller-name parameter is never read. Errors inside the try block, whether from the
        /// request or from reading past the end of the returned energy list, end up in the catch at
        /// the bottom, which marks the page offline.
        /// </summary>
        public async void Test_Month([CallerMemberName] string propertyName = null)
        {
            // Index 0 of the range picker is the daily view, so the day picker must list exactly
            // the days of the chosen month. It is cleared first so items never pile up across
            // calls.
            if (TimeSelectPicker.SelectedIndex == 0) //Daily
            {
                DayPicker.Items.Clear();

                // Month index 1 gets 28 days, or 29 in a leap year.
                if (MonthPicker.SelectedIndex == 1) // 2月 =28/29
                {
                    // Without a chosen year the count falls back to 28. The year item's text is
                    // parsed as an integer, so an item naming a leap year gives 29 days.
                    int feb_days = YearPicker.SelectedIndex != -1 && DateTime.IsLeapYear(int.Parse(YearPicker.Items[YearPicker.SelectedIndex])) ? 29 : 28;
                    for (int i = 1; i <= feb_days; i++)
                    {
                        DayPicker.Items.Add(i.ToString());

                    }
                }
                else if ((MonthPicker.SelectedIndex == 0) ||
                    (MonthPicker.SelectedIndex == 2) ||
                    (MonthPicker.SelectedIndex == 4) ||
                    (MonthPicker.SelectedIndex == 6) ||
                    (MonthPicker.SelectedIndex == 7) ||
                    (MonthPicker.SelectedIndex == 9) ||
                    (MonthPicker.SelectedIndex == 11))
                {
                    // Indices 0, 2, 4, 6, 7, 9 and 11 are the 31-day months once index + 1 is
                    // taken as the month number, so i runs from 1 to 31.
                    for (int i = 1; i < 32; i++)
                    {
                        DayPicker.Items.Add(i.ToString());
                    }
                }


                else
                {
                    // Every other index gets 30 days, including -1 when no month is chosen.
                    for (int i = 1; i < 31; i++)
                    {
                        DayPicker.Items.Add(i.ToString());
                    }
                }
                // Selecting the first day keeps the picker from being left with no selection after
                // the clear.
                DayPicker.SelectedIndex = 0;
            }

            // Only index 1 of the range picker draws the month chart. The daily view stops here
            // after refreshing its day list.
            if (TimeSelectPicker.SelectedIndex != 1)
                return;

            try
            {

                // The year list runs oldest to newest, so this year is its last item.
                if (YearPicker.SelectedIndex == YearPicker.Items.Count - 1) //當年
                {
                    // thismonth is compared as a 1-based month against the 0-based picker index,
                    // so thismonth 6 matches index 5.
                    if (MonthPicker.SelectedIndex == thismonth - 1) // this month
                    {

                        DrawModel MDraw = new DrawModel();
                        PlotModel monthplt = new PlotModel();
                        var a = MonthPicker.Items.Count;

                        // The month goes out 1-based as text and the day as "0". The reply is
                        // stored in the shared E_data.
                        E_data = await PostRequest_Energy_Info("month", YearPicker.Items[YearPicker.SelectedIndex], (MonthPicker.SelectedIndex + 1).ToString(), "0", id_list);

                        // The chart's upper bound starts at 10 and only grows, so a month of small
                        // readings still gets a scale of at least 10.
                        MaxEMonth = 10;


                        MDraw.RetList = new List<DrawModel>();

                        // 當日的時間內
                        for (int i = 1; i <= endMonth.Day; i++)
                        {
                            // Days after today are drawn as zero-height columns so the axis still
                            // spans the whole month. Only days up to today read E_data.energy,
                            // which must hold at least that many entries.
                            if (i <= today)
                            {
                                readdata = readdata / 1000;

                                if (E_data.energy[i - 1] > MaxEMonth)
                                    MaxEMonth = E_data.energy[i - 1];

                                // Only every fifth day gets an axis label (5, 10, 15, 20, 25, 30).
                                // The other days get empty text.
                                if (i % 5 == 0)
                                {
                                    MDraw.RetList.Add(new DrawModel() { XValue = i, DataValue1 = E_data.energy[i - 1], XLabel = Convert.ToString(i) });
                                }
                                else
                                {
                                    MDraw.RetList.Add(new DrawModel() { XValue = i, DataValue1 = E_data.energy[i - 1], XLabel = "" });
                                }
                            }
                            else if (i % 5 == 0)
                            {
                                MDraw.RetList.Add(new DrawModel() { XValue = i, DataValue1 = 0, XLabel = Convert.ToString(i) });
                            }
                            else
                            {
                                MDraw.RetList.Add(new DrawModel() { XValue = i, DataValue1 = 0, XLabel = "" });
                            }
                        }

                        monthplt.Background = OxyColors.White;
                        // Lang_Output entries 15 and 13 are passed as text for the chart, along
                        // with the running maximum as the scale bound.
                        Drawing.drawColumnPic(MDraw, monthplt, Lang_Output[15], "XValue", "XLabel", Lang_Output[13], "DataValue1", MaxEMonth, 1);
                        EMonth.Model = monthplt;
                        // The chart is sized from the screen width less 5 units.
                        EMonth.WidthRequest = ScreenWidth - 5;
                        MDraw = null;
                        monthplt = null;
                    }

                    else if ((MonthPicker.SelectedIndex >= 0) && (MonthPicker.SelectedIndex < 12)) //
                    {
                        // Used only to get the day count through m_end: the month sent, index + 1.
                        // Example: index 3 gives April, so m_end is 30 April and 30 columns are
                        // drawn.
                        var m_start = new DateTime(thisyear, MonthPicker.SelectedIndex + 1, 1);
                        // This also holds in leap years: starting from the first of February in a
                        // leap year, it lands on the 29th.
                        var m_end = m_start.AddMonths(1).AddDays(-1);

                        TimeSpan m_span = NowDate - m_end;
                        var m_total = m_span.TotalDays;

                        DrawModel MDraw = new DrawModel();
                        PlotModel monthplt = new PlotModel();
                        var a = MonthPicker.Items.Count;

                        // Unlike the current month, every day here reads E_data.energy. The reply
                        // must carry one entry per day, or the loop throws into the catch below.
                        E_data = await PostRequest_Energy_Info("month", YearPicker.Items[YearPicker.SelectedIndex], (MonthPicker.SelectedIndex + 1).ToString(), "0", id_list);

                        MaxEMonth = 10;


                        MDraw.RetList = new List<DrawModel>();

                        // 當年的前月
                        for (int i = 1; i <= m_end.Day; i++)
                        {
                            {
                                readdata = readdata / 1000;

                                if (E_data.energy[i - 1] > MaxEMonth)
                                    MaxEMonth = E_data.energy[i - 1];

                                if (i % 5 == 0)
                                {
                                    MDraw.RetList.Add(new DrawModel() { XValue = i, DataValue1 = E_data.energy[i - 1], XLabel = Convert.ToString(i) });
                                }
                                else
                                {
                                    MDraw.RetList.Add(new DrawModel() { XValue = i, DataValue1 = E_data.energy[i - 1], XLabel = "" });
                                }
                            }

                        }

                        monthplt.Background = OxyColors.White;
                        Drawing.drawColumnPic(MDraw, monthplt, Lang_Output[15], "XValue", "XLabel", Lang_Output[13], "DataValue1", MaxEMonth, 1);
                        EMonth.Model = monthplt;
                        EMonth.WidthRequest = ScreenWidth - 5;
                        MDraw = null;
                        monthplt = null;
                    }
                }
                else if (YearPicker.SelectedIndex >= 0)//
                {

                    // This branch serves every year except the last item. The month must still be
                    // a valid index from 0 to 11, so no request is sent when none is chosen.
                    if ((MonthPicker.SelectedIndex >= 0) && (MonthPicker.SelectedIndex < 12))
                    {
                        // The month sent, index + 1, of the chosen year. Only m_end.Day is used, as
                        // the column count. Example: index 1 gives February, so 28 or 29 columns.
                        var m_today = new DateTime(Convert.ToInt32(YearPicker.Items[YearPicker.SelectedIndex]), MonthPicker.SelectedIndex + 1, 1);

                        var m_start = m_today;

                        var m_end = m_start.AddMonths(1).AddDays(-1);

                        TimeSpan m_span = NowDate - m_end;

                        var m_total = m_span.TotalDays;


                        DrawModel MDraw = new DrawModel();
                        PlotModel monthplt = new PlotModel();
                        var a = MonthPicker.Items.Count;

                        // The request and drawing match the branches above; only the year comes
                        // from the picker item.
                        E_data = await PostRequest_Energy_Info("month", YearPicker.Items[YearPicker.SelectedIndex], (MonthPicker.SelectedIndex + 1).ToString(), "0", id_list);

                        MaxEMonth = 10;

                        MDraw.RetList = new List<DrawModel>();

                        // 當年的前年
                        for (int i = 1; i <= m_end.Day; i++)
                        {
                            {
                                readdata = readdata / 1000;

                                if (E_data.energy[i - 1] > MaxEMonth)
                                    MaxEMonth = E_data.energy[i - 1];

                                if (i % 5 == 0)
                                {
                                    MDraw.RetList.Add(new DrawModel() { XValue = i, DataValue1 = E_data.energy[i - 1], XLabel = Convert.ToString(i) });
                                }
                                else
                                {
                                    MDraw.RetList.Add(new DrawModel() { XValue = i, DataValue1 = E_data.energy[i - 1], XLabel = "" });
                                }
                            }

                        }

                        monthplt.Background = OxyColors.White;
                        Drawing.drawColumnPic(MDraw, monthplt, Lang_Output[15], "XValue", "XLabel", Lang_Output[13], "DataValue1", MaxEMonth, 1);
                        EMonth.Model = monthplt;
                        EMonth.WidthRequest = ScreenWidth - 5;
                        MDraw = null;
                        monthplt = null;
                    }
                }



            }
            catch (Exception mm)
            {
                // Any failure while fetching or drawing clears the first-open flag and shows
                // OFFLINE on the shared refresh item in Global. The previous chart stays in
                // EMonth.
                if (Global.firstopen == true)
                    Global.firstopen = false;

                Global.Refresh.Text = "OFFLINE";
            }
        }


        /// <summary>
        /// Month and day are sent 1-based from the picker indices. If no year is chosen, indexing
        /// Items with -1 throws, and the empty catch leaves EDay as it was.
        /// </summary>
        public async void Test_Day([CallerMemberName] string propertyName = null)
        {


            // The upper bound is floored at 10, as in the month chart.
            double tmp_max = 10;

            try
            {

                DrawModel drawModel = new DrawModel();
                PlotModel dayplt = new PlotModel();
                drawModel.RetList = new List<DrawModel>();

                E_data = await PostRequest_Energy_Info("daily", YearPicker.Items[YearPicker.SelectedIndex], (MonthPicker.SelectedIndex + 1).ToString(), (DayPicker.SelectedIndex + 1).ToString(), id_list);
           
                Test_Day_Draw_Data();

                // 288 is 24 × 12 slots. Any other count is treated as hourly data, and only its
                // first 24 entries are drawn.
                if (E_data.energy.Count == 288)  // Original average everytwo hour , now control average everyfive minute
                {


                    for (int i = 0; i <= 287; i++)
                    {
                        if (E_data.energy[i] > tmp_max)
                            tmp_max = E_data.energy[i];

                        // Every 24th slot is two hours after the previous one, so its label is the
                        // hour: i = 24 gives "2" and i = 264 gives "22".
                        if (i % 24 == 0)
                        {

                            drawModel.RetList.Add(new DrawModel() { XValue = i, DataValue1 = E_data.energy[i], XLabel = Convert.ToString((i / 24) * 2) });

                        }
                        else
                        {
                            drawModel.RetList.Add(new DrawModel() { XValue = i, DataValue1 = E_data.energy[i], XLabel = "" });
                        }
                    }

                    dayplt.Background = OxyColors.White;
                    Drawing.drawAreaPic(drawModel, dayplt, Lang_Output[14], "XValue", "XLabel", Lang_Output[13], "DataValue1", tmp_max, 24);
                    EDay.Model = dayplt;
                    EDay.WidthRequest = ScreenWidth - 5;

                }
                else
                {   



                    // Every entry, not just the first 24, is scaled by 4 in place inside E_data,
                    // so anything reading E_data afterwards sees the scaled values.
                    for (int i=0; i< E_data.energy.Count; i++)
                    {
                        E_data.energy[i] = E_data.energy[i] * 4;
                    }

                    // With fewer than 24 entries this loop throws, and the empty catch hides the
                    // error.
                    for (int i = 0; i <= 23; i++)
                    {
                        if (E_data.energy[i] > tmp_max)
                            tmp_max = E_data.energy[i];

                        // Because i % 1 is always 0, every hour from 0 to 23 gets its own label.
                        if (i % 1 == 0)
                        {

                            drawModel.RetList.Add(new DrawModel() { XValue = i, DataValue1 = E_data.energy[i], XLabel = Convert.ToString(i) });

                        }
                        else
                        {
                            drawModel.RetList.Add(new DrawModel() { XValue = i, DataValue1 = E_data.energy[i], XLabel = "" });
                        }
                    }

                    dayplt.Background = OxyColors.White;
                    Drawing.drawAreaPic(drawModel, dayplt, Lang_Output[14], "XValue", "XLabel", Lang_Output[13], "DataValue1", tmp_max, 2);
                    EDay.Model = dayplt;
                    // This chart takes the full screen width, without the 5-unit margin given to
                    // the five-minute chart.
                    EDay.WidthRequest = ScreenWidth;


                }
                drawModel = null;
                dayplt = null;

            }
            catch (Exception mm)
            {
            }

        }

        /// <summary>
        /// Each request is awaited before the next is sent, so they reach the server in this order.
        /// All returned data is discarded.
        /// </summary>
        public async void Select_Time_Range([CallerMemberName] string propertyName = null)
        {
            // The method is async void and has no try block, so a failing request is not caught
            // here.
            await PostRequest_Energy_Info("20y", "0", "0", "0", id_list);

            await PostRequest_Energy_Info("year", "2018", "0", "0", id_list);

            await PostRequest_Energy_Info("month", "2018", "5", "0", id_list);

            await PostRequest_Energy_Info("daily", "2018", "5", "1", id_list);

            await PostRequest_TimeRange_Info("time_range", id_list);

        }

    }
}
