/*
 * Handles the pickers of the energy page: choosing a period in TimeSelectPicker switches which
 * pickers and OxyPlot charts are visible, and choosing a year or day requests energy data and
 * redraws the matching chart. Each drawing path calls PostRequest_Energy_Info with a period
 * keyword and string year, month and day. It then turns the returned energy list into DrawModel
 * points with sparse axis labels and hands them to Drawing.drawColumnPic or Drawing.drawAreaPic.
 * The handlers share page state: E_data keeps the last response, MaxEMonth the monthly axis
 * maximum, and thisyear is read by the monthly path but overwritten by the 20-year path. The
 * TimeSelectPicker index decides what the year handler does, so the mode should be set before a
 * year is picked.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Diagnostics;
using OxyPlot;
using OxyPlot.Series;

namespace Modbusbutton3
{
    public partial class DC1_HomePage : ContentPage
    {





        /// <summary>
        /// Does one of two things, depending on the TimeSelectPicker mode. In daily mode (index 0)
        /// it only rebuilds DayPicker for the selected month. In monthly mode (index 1) it fetches
        /// the month's per-day energy and redraws EMonth. Each drawing branch returns as soon as it
        /// has assigned the chart, so at most one chart is built per call.
        /// </summary>
        private async void YearPicker_SelectedChange(object sender, EventArgs e)
        {
            if (TimeSelectPicker.SelectedIndex == 0)
            {
                DayPicker.Items.Clear();
                // The day list is rebuilt from the month index. Index 1 gets 28 entries, or 29 in a
                // leap year, indices 0, 2, 4, 6, 7, 9 and 11 get 31, and the rest get 30.
                if (MonthPicker.SelectedIndex == 1)
                {
                    // With no year selected (index -1) February falls back to 28 days. Otherwise
                    // the picker text is parsed, so "2024" gives 29 and "2023" gives 28.
                    int feb_days = YearPicker.SelectedIndex != -1 && DateTime.IsLeapYear(int.Parse(YearPicker.Items[YearPicker.SelectedIndex])) ? 29 : 28;
                    for (int i = 1; i <= feb_days; i++)
                    {
                        DayPicker.Items.Add("" + i);
                    }
                }
                else if (MonthPicker.SelectedIndex == 0 || MonthPicker.SelectedIndex == 2 || MonthPicker.SelectedIndex == 4
                   || MonthPicker.SelectedIndex == 6 || MonthPicker.SelectedIndex == 7 || MonthPicker.SelectedIndex == 9 || MonthPicker.SelectedIndex == 11)
                {
                    // The bound i < 32 adds the strings "1" through "31"; the loop in the else
                    // branch stops at 30.
                    for (int i = 1; i < 32; i++)
                    {
                        DayPicker.Items.Add("" + i);
                    }
                }
                else
                {
                    for (int i = 1; i < 31; i++)
                    {
                        DayPicker.Items.Add("" + i);
                    }
                }
                // Resetting to the first day keeps the selection inside the rebuilt list. A day 31
                // chosen earlier would not exist after switching to a 30-day month.
                DayPicker.SelectedIndex = 0;
            }

            // Only monthly mode goes on to fetch and draw; daily mode has finished with the day
            // list above.
            if (TimeSelectPicker.SelectedIndex != 1)
                return;
            try
            {
                Energy_Info Retdata;

                // The pickers list the years oldest first and the months from January (index 0), as
                // First_HomePage_Initial fills them: the current month is thisyear, index thismonth - 1.
                if (YearPicker.Items[YearPicker.SelectedIndex] == thisyear.ToString())
                {
                    // Current month: days after today are drawn empty instead of being read from
                    // the response.
                    if (MonthPicker.SelectedIndex == thismonth - 1)
                    {
                        DrawModel drawingModel = new DrawModel();
                        PlotModel energyPlotModel = new PlotModel();
                        int day = MonthPicker.Items.Count;

                        // The month is sent 1-based (picker index 4 becomes "5"), and the day
                        // argument is empty for a month request.
                        Retdata = await PostRequest_Energy_Info(
                            "month",
                            this.YearPicker.Items[YearPicker.SelectedIndex],
                            "" + (MonthPicker.SelectedIndex + 1), "");
                        E_data = Retdata;
                        // The value 10 is a floor for the axis maximum. A month whose highest day
                        // is 6 still gets an axis of 10, while a day of 37 raises it to 37.
                        MaxEMonth = 10;
                        drawingModel.RetList = new List<DrawModel>();
                        // The bars run to endMonth.Day so the axis spans the whole month. Days
                        // past today get a value of 0, so E_data.energy only has to hold entries
                        // up to today.
                        for (int i = 1; i <= endMonth.Day; i++)
                        {
                            if (i <= today)
                            {
                                readdata = readdata / 1000;
                                if (E_data.energy[i - 1] > MaxEMonth)
                                {
                                    MaxEMonth = E_data.energy[i - 1];
                                }
                                // Only every fifth day gets a label (5, 10, 15, 20, 25, 30). The
                                // other bars get an empty label so the axis stays readable while
                                // each day still has its own column.
                                if (i % 5 == 0)
                                {
                                    drawingModel.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i - 1], XLabel = Convert.ToString(i) });
                                }
                                else
                                {
                                    drawingModel.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i - 1], XLabel = "" });
                                }
                            }
                            else
                            {
                                if (i % 5 == 0)
                                {
                                    drawingModel.RetList.Add(new DrawModel { XValue = i, DataValue1 = 0, XLabel = Convert.ToString(i) });
                                }
                                else
                                {
                                    drawingModel.RetList.Add(new DrawModel { XValue = i, DataValue1 = 0, XLabel = "" });
                                }
                            }
                        }

                        energyPlotModel.Background = OxyColors.White;
                        // MaxEMonth is passed as the computed axis maximum. Lang_Output entries 14
                        // and 15 supply the axis titles.
                        Drawing.drawColumnPic(drawingModel, energyPlotModel, Lang_Output[14], "XValue", "XLabel", Lang_Output[15], "DataValue1", MaxEMonth, 1);
                        this.EMonth.Model = energyPlotModel;
                        // The chart width follows the screen width, less 5.
                        EMonth.WidthRequest = ScreenWidth - 5;
                        drawingModel = null;
                        energyPlotModel = null;
                        return;
                    }
                    // Other months of the current year. A month index of -1 (nothing selected)
                    // fails this test and ends at the bare return below without drawing.
                    if (MonthPicker.SelectedIndex >= 0 && MonthPicker.SelectedIndex < 12)
                    {
                        //判斷今年月份1~10==================================================================
                        DateTime time_end = new DateTime(thisyear, MonthPicker.SelectedIndex + 1, 1);
                        // The month's last day is the first of the next month minus one day. For
                        // example, index 1 in 2024 gives Feb 1 → Mar 1 → Feb 29, so the loop draws
                        // 29 bars.
                        DateTime monthEnd = time_end.AddMonths(1).AddDays(-1);

                        TimeSpan sp = NowDate - monthEnd;
                        double days = sp.TotalDays;
                        DrawModel drawingModel = new DrawModel();
                        PlotModel energyPlotModel = new PlotModel();
                        int day = MonthPicker.Items.Count;

                        Retdata = await PostRequest_Energy_Info(
                            "month",
                            this.YearPicker.Items[YearPicker.SelectedIndex],
                            "" + (MonthPicker.SelectedIndex + 1), "");
                        E_data = Retdata;
                        MaxEMonth = 10;
                        drawingModel.RetList = new List<DrawModel>();
                        // Every day of the month is read from the response, so E_data.energy must
                        // hold at least monthEnd.Day entries. A shorter list throws when indexed,
                        // and the catch below marks the app OFFLINE.
                        for (int i = 1; i <= monthEnd.Day; i++)
                        {
                            readdata = readdata / 1000;
                            if (E_data.energy[i - 1] > MaxEMonth)
                            {
                                MaxEMonth = E_data.energy[i - 1];
                            }
                            if (i % 5 == 0)
                            {
                                drawingModel.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i - 1], XLabel = Convert.ToString(i) });
                            }
                            else
                            {
                                drawingModel.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i - 1], XLabel = "" });
                            }
                        }
                        energyPlotModel.Background = OxyColors.White;
                        Drawing.drawColumnPic(drawingModel, energyPlotModel, Lang_Output[14], "XValue", "XLabel", Lang_Output[15], "DataValue1", MaxEMonth, 1);
                        this.EMonth.Model = energyPlotModel;
                        EMonth.WidthRequest = ScreenWidth - 5;
                        drawingModel = null;
                        energyPlotModel = null;
                        return;
                        //============================================================今年月份
                    }
                    return;
                }

                // Reached for any year whose text differs from thisyear. It draws the same
                // full-month chart as the branch above, except the year comes from the picker
                // text.
                if (YearPicker.SelectedIndex >= 0 && MonthPicker.SelectedIndex >= 0 && MonthPicker.SelectedIndex < 12)
                {
                    //判斷小於今年==================================================================
                    DateTime time_end = new DateTime(int.Parse(YearPicker.Items[YearPicker.SelectedIndex]), MonthPicker.SelectedIndex + 1, 1);
                    DateTime monthEnd = time_end.AddMonths(1).AddDays(-1);

                    TimeSpan sp = NowDate - monthEnd;
                    double days = sp.TotalDays;
                    DrawModel drawingModel = new DrawModel();
                    PlotModel energyPlotModel = new PlotModel();
                    int day = MonthPicker.Items.Count;

                    Retdata = await PostRequest_Energy_Info(
                        "month",
                        this.YearPicker.Items[YearPicker.SelectedIndex],
                        "" + (MonthPicker.SelectedIndex + 1), "");
                    E_data = Retdata;
                    MaxEMonth = 10;
                    drawingModel.RetList = new List<DrawModel>();
                    for (int i = 1; i <= monthEnd.Day; i++)
                    {
                        readdata = readdata / 1000;
                        if (E_data.energy[i - 1] > MaxEMonth)
                        {
                            MaxEMonth = E_data.energy[i - 1];
                        }
                        if (i % 5 == 0)
                        {
                            drawingModel.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i - 1], XLabel = Convert.ToString(i) });
                        }
                        else
                        {
                            drawingModel.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i - 1], XLabel = "" });
                        }
                    }
                    energyPlotModel.Background = OxyColors.White;
                    Drawing.drawColumnPic(drawingModel, energyPlotModel, Lang_Output[14], "XValue", "XLabel", Lang_Output[15], "DataValue1", MaxEMonth, 1);
                    this.EMonth.Model = energyPlotModel;
                    EMonth.WidthRequest = ScreenWidth - 5;
                    drawingModel = null;
                    energyPlotModel = null;
                    return;
                    //==================================================判斷是小於今年
                }
            }
            catch (Exception ex)
            {
                // Any failure while fetching, parsing or drawing lands here. The previous chart
                // stays on screen, firstopen is cleared and the shared Refresh label shows
                // "OFFLINE".
                if (Global.firstopen == true)
                {
                    Global.firstopen = false;
                }
                Global.Refresh.Text = "OFFLINE";
            }
        }

        /// <summary>
        /// Maps the period index to a view: 0 is daily, 1 monthly, 2 yearly and 3 the 20-year
        /// chart. Only index 3 fetches data here; the other views draw when their own pickers
        /// change.
        /// </summary>
        private async void TimeSelectPicker_SelectedChange(object sender, EventArgs e)
        {
            try
            {
                // Daily view: the year, month and day pickers plus the EDay chart are shown.
                if (TimeSelectPicker.SelectedIndex == 0)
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
                else if (TimeSelectPicker.SelectedIndex == 1)
                {
                    // Monthly view: the year and month pickers stay visible but the month title
                    // label is hidden, and only EMonth is shown.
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
                else if (TimeSelectPicker.SelectedIndex == 2)
                {
                    // Yearly view: only Year20Picker, its title and EYear are shown; nothing is
                    // fetched in this handler.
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
                else if (TimeSelectPicker.SelectedIndex == 3)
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

                    Energy_Info Retdata;
                    // The 20-year request passes "0" for year, month and day.
                    Retdata = await PostRequest_Energy_Info("20y", "0", "0", "0");

                    DrawModel drawingModel = new DrawModel();
                    PlotModel energyPlotModel = new PlotModel();
                    drawingModel.RetList = new List<DrawModel>();
                    drawingModel.RetList.Clear();

                    // Unlike the monthly and daily charts, this maximum has no floor and starts at
                    // 0.
                    int max = 0;
                    // Element 0 of the response is taken as the current year and written to the
                    // shared thisyear. The monthly path in YearPicker_SelectedChange compares
                    // against that value afterwards.
                    thisyear = Retdata.energy[0];

                    // The response is read newest first from index 1, and the points are emitted
                    // oldest first. With thisyear 2024, i = 1 plots energy[20] at 2005 and i = 20
                    // plots energy[1] at 2024. The response must therefore hold at least 21
                    // entries.
                    for (int i = 1; i <= 20; i++)
                    {
                        if (Retdata.energy[i] > max) { max = Retdata.energy[i]; }
                        // Every fourth year is labelled (2008, 2012, … 2024 when thisyear is
                        // 2024); the others get a single space.
                        if (i % 4 == 0)
                        {
                            drawingModel.RetList.Add(new DrawModel { XValue = thisyear - 20 + i, DataValue1 = Retdata.energy[20 - (i - 1)], XLabel = Convert.ToString(thisyear - 20 + i) });
                        }
                        else
                        {
                            drawingModel.RetList.Add(new DrawModel { XValue = thisyear - 20 + i, DataValue1 = Retdata.energy[20 - (i - 1)], XLabel = " " });
                        }
                    }

                    energyPlotModel.Background = OxyColors.White;
                    Drawing.drawColumnPic(drawingModel, energyPlotModel, Lang_Output[10], "XValue", "XLabel", Lang_Output[15], "DataValue1", max, 1);
                    this.E20Year.Model = energyPlotModel;
                    E20Year.WidthRequest = ScreenWidth - 5;
                    return;
                }
                else
                {
                    // Indexes outside 0–3, including -1, leave the visibility untouched.
                    return;
                }
            }
            catch (Exception)
            {
                // Errors are swallowed after clearing firstopen. Unlike the year handler, the
                // OFFLINE label is not set, and the visibility changes made before the failure
                // remain.
                if (Global.firstopen == true)
                {
                    Global.firstopen = false;
                }
            }

        }



        /// <summary>
        /// Draws the selected day's energy profile into EDay. It handles two response shapes: 288
        /// samples, or at least 24 hourly values.
        /// </summary>
        private async void DayPicker_SelectedChange(object sender, EventArgs e)
        {
            // While the page is being built or is appearing, day changes are ignored, so filling
            // or resetting the pickers in that phase triggers no request.
            if (Is_Constructor || Is_OnAppearing) { return; }

            try
            {
                double MaxEDay = 10;

                DrawModel drawingModel = new DrawModel();
                PlotModel energyPlotModel = new PlotModel();

                drawingModel.RetList = new List<DrawModel>();
                Energy_Info Retdata;
				// The month and day are sent 1-based, so picker indexes 4 and 0 become "5" and
				// "1".
				Retdata = await PostRequest_Energy_Info("daily", this.YearPicker.Items[YearPicker.SelectedIndex], (MonthPicker.SelectedIndex + 1).ToString(), (DayPicker.SelectedIndex + 1).ToString());

                E_data = Retdata;
                Test_Day_Draw_Data();

                int count = E_data.energy.Count;
                // A response of exactly 288 entries (24 × 12 per day) is drawn point by point.
                if (count == 288)
                {
                    for (int i = 0; i <= 287; i++)
                    {
                        if (E_data.energy[i] > MaxEDay)
                        {
                            MaxEDay = E_data.energy[i];
                        }
                        // Every 24th sample gets a label equal to its index divided by 24, times
                        // two. For example, i = 0, 24, 48 … 264 gives labels 0, 2, 4 … 22.
                        if (i % 24 == 0 && i < 287)
                        {
                            drawingModel.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i], XLabel = Convert.ToString((i / 24) * 2) });
                        }
                        else
                        {
                            drawingModel.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i], XLabel = "" });
                        }
                    }
                    energyPlotModel.Background = OxyColors.White;
                    // MaxEDay starts at 10, so a very quiet day still gets an axis of at least 10.
                    Drawing.drawAreaPic(drawingModel, energyPlotModel, Lang_Output[6], "XValue", "XLabel", Lang_Output[5], "DataValue1", MaxEDay, 24);
                    this.EDay.Model = energyPlotModel;
                    EDay.WidthRequest = ScreenWidth - 5;
                }
                else
                {
                    // Any other length is scaled by 4 in place, for example 250 becomes 1000.
                    // Because E_data is shared, later readers see the scaled values.
                    for (int i = 0; i < E_data.energy.Count; i++)
                    {
                        E_data.energy[i] = E_data.energy[i] * 4;
                    }
                    // Only the first 24 entries are drawn. A response with fewer entries throws,
                    // and the empty catch below leaves the previous chart in place.
                    for (int i = 0; i <= 23; i++)
                    {
                        if (E_data.energy[i] > MaxEDay)
                        {
                            MaxEDay = E_data.energy[i];
                        }
                        // i % 1 is always 0, so every hour from 0 to 23 gets its own label.
                        if (i % 1 == 0)
                        {
                            drawingModel.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i], XLabel = Convert.ToString(i) });
                        }
                        else
                        {
                            drawingModel.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i], XLabel = "" });
                        }
                    }
                    energyPlotModel.Background = OxyColors.White;
                    Drawing.drawAreaPic(drawingModel, energyPlotModel, Lang_Output[6], "XValue", "XLabel", Lang_Output[5], "DataValue1", MaxEDay, 2);
                    this.EDay.Model = energyPlotModel;
                    EDay.WidthRequest = ScreenWidth - 5;
                }
                drawingModel = null;
                energyPlotModel = null;
            }
            catch (Exception ex)
            {
            }
        }








        /// <summary>
        /// Issues five requests one after another, each awaited before the next: the 20-year, year,
        /// month and daily energy requests with fixed arguments, then get_home_time_range_info. The
        /// energy results are discarded. As an async void method it cannot be awaited by callers,
        /// so they cannot tell when it finishes.
        /// </summary>
        public async void DryRequest()
        {
            await PostRequest_Energy_Info(
                            "20y",
                            "0",
                            "0",
                            "0");
            await PostRequest_Energy_Info(
                            "year",
                            "2018",
                            "0",
                            "0");
            await PostRequest_Energy_Info(
                            "month",
                            "2018",
                            "5",
                            "0");
            await PostRequest_Energy_Info(
                            "daily",
                            "2018",
                            "5",
                            "1");

            // The time-range request runs only after all four energy requests have completed.
            await get_home_time_range_info();

            return;

        }


    }

}
