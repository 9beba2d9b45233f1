/*
 * Fetches energy data and redraws the home page charts. When the global refresh flag is set,
 * refresh_data clears it, requests day, month and year series through PostRequest_Energy_Info, and
 * builds an area chart for the day and column charts for the month and year, sizing each to the
 * screen width. It then switches to the day view. It reads the shared fields thisyear, thismonth,
 * today, ScreenWidth and Lang_Output, and writes E_data, NowDate, startMonth, endMonth, MaxEMonth
 * and MaxEYear. Whether or not data was fetched, it ends by calling Refresh_Draw_Picker, which
 * replays the picker handler for the period chosen in TimeSelectPicker.
 */
using System;
using System.Collections.Generic;
using XLabs.Forms.Controls;
using Plugin.Connectivity;
using Xamarin.Forms;
using System.Threading.Tasks;
using Newtonsoft.Json;
using OxyPlot;
using OxyPlot.Xamarin.Forms;
using System.Net.Http;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    public partial class DC1_HomePage : ContentPage
    {
        /// <summary>Redraws the chart of the period chosen in TimeSelectPicker, from the date pickers.</summary>
        void Refresh_Draw_Picker()
        {
            // An index of -1 (nothing selected) or above 3 matches no case, so nothing is redrawn.
            switch (TimeSelectPicker.SelectedIndex)
            {
                case 0: DayPicker_SelectedChange(DayPicker, EventArgs.Empty); break;
                case 1: YearPicker_SelectedChange(YearPicker, EventArgs.Empty); break;
                case 2: Year20Picker_SelectedIndexChangedAsync(Year20Picker, EventArgs.Empty); break;
                // Index 3 has no date picker of its own, so the period picker's own handler is
                // replayed.
                case 3: TimeSelectPicker_SelectedChange(TimeSelectPicker, EventArgs.Empty); break;
            }
        }

        /// <summary>
        /// Callers cannot await this async void method. An exception from any step lands in the
        /// catch below and skips every later step, including Refresh_Draw_Picker.
        /// </summary>
        public async void refresh_data()
        {
            try
            {
                if (Global.Is_Send_HomeDrawRefresh == true)
                {
                    // The flag is cleared before the first await. A second call made while this
                    // one is waiting therefore skips the fetch and only runs Refresh_Draw_Picker.
                    Global.Is_Send_HomeDrawRefresh = false;
                    // For any Connection_Type other than 10, the charts are fetched and drawn; for
                    // 10, the pickers are disabled instead.
                    if (Connection_Type != 10)
                    {
                        ((MenuItem)Global.Refresh).Text = "REFRESH";

                        DrawModel drawModel_ = new DrawModel();
                        PlotModel tempPlotModel = new PlotModel();
                        drawModel_.RetList = new List<DrawModel>();
                        // Starting at 10 keeps the axis maximum at 10 or more even when every
                        // reading is smaller.
                        double maxData = 10;//应该要去读取PLC的最大值，这里我们去写个最大值方便点

                        await Task.Delay(1000);
                        // The result is kept in the E_data field, so other methods see the latest
                        // day series.
                        E_data = await PostRequest_Energy_Info("daily", thisyear.ToString(), thismonth.ToString(), today.ToString());
                        Test_Day_Draw_Data();
                        //绘制能耗曲线图
                        if (E_data.energy.Count == 288)
                        {
                            // With 288 points, a label is placed every 24 points showing (i/24)*2.
                            // For example, i=24 gives "2" and i=48 gives "4", so labels run 0, 2,
                            // 4 … 22.
                            for (int i = 0; i <= 287; i++)
                            {
                                if (E_data.energy[i] > maxData)
                                {
                                    maxData = E_data.energy[i];
                                }
                                if (i % 24 == 0 && (i < 287))     //只显示整点数据，每隔两点标记一次。
                                {
                                    drawModel_.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i], XLabel = Convert.ToString((i / 24) * 2) });

                                }
                                else
                                {
                                    drawModel_.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i], XLabel = "" });
                                }
                            }
                            tempPlotModel.Background = OxyColors.White;
                            Drawing.drawAreaPic(drawModel_, tempPlotModel, Lang_Output[6], "XValue", "XLabel", Lang_Output[5], "DataValue1", maxData, 24);
                            EDay.Model = tempPlotModel;
                            EDay.WidthRequest = ScreenWidth - 5;
                        }
                        else
                        {
                            // Every value is multiplied by 4 in place inside E_data, so 2.5
                            // becomes 10. Only the first 24 values are charted next; a series
                            // shorter than 24 throws and ends the refresh.
                            for (int i = 0; i < E_data.energy.Count; i++)
                            {
                                E_data.energy[i] = E_data.energy[i] * 4;
                            }
                            for (int i = 0; i <= 23; i++)
                            {
                                if (E_data.energy[i] > maxData)
                                {
                                    maxData = E_data.energy[i];
                                }
                                if (i % 1 == 0)     //每个标记一次。
                                {
                                    drawModel_.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i], XLabel = Convert.ToString(i) });

                                }
                                else
                                {
                                    drawModel_.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i], XLabel = "" });
                                }
                            }
                            tempPlotModel.Background = OxyColors.White;
                            Drawing.drawAreaPic(drawModel_, tempPlotModel, Lang_Output[6], "XValue", "XLabel", Lang_Output[5], "DataValue1", maxData, 2);
                            EDay.Model = tempPlotModel;
                            EDay.WidthRequest = ScreenWidth - 5;
                        }

                        // Shows the day chart with its year, month and day pickers. Hides the
                        // month, year and 20-year charts and the 20-year picker.
                        EDay.IsVisible = true;
                        emonthtitle_year.IsVisible = true;
                        emonthtitle_month.IsVisible = true;
                        YearPicker.IsVisible = true;
                        MonthPicker.IsVisible = true;
                        EMonth.IsVisible = false;
                        DayPicker.IsVisible = true;
                        eyeartitle_year.IsVisible = false;
                        Year20Picker.IsVisible = false;
                        EYear.IsVisible = false;
                        E20Year.IsVisible = false;


                        // The month request passes "0" for the day.
                        Energy_Info monthData = await PostRequest_Energy_Info("month", thisyear.ToString(), thismonth.ToString(), "0");
                        // startMonth becomes the first day of the current month, and endMonth the
                        // day before the next month's first. For a 30-day month the loop below
                        // therefore runs for days 1 to 30.
                        NowDate = new DateTime(thisyear, thismonth, today);
                        startMonth = NowDate.AddDays(1 - NowDate.Day);
                        endMonth = startMonth.AddMonths(1).AddDays(-1);

                        DrawModel drawModel_Month = new DrawModel();
                        PlotModel tempPlotModelMonth = new PlotModel();
                        drawModel_Month.RetList = new List<DrawModel>();

                        for (int i = 1; i <= endMonth.Day; i++)
                        {
                            // Days up to today take monthData.energy[i - 1], so the response must
                            // hold at least `today` values. Later days are drawn as 0.
                            if (i <= today)
                            {
                                readdata /= 1000;

                                // MaxEMonth is a field and is not reset here, so the axis maximum
                                // can carry over from an earlier refresh.
                                if (monthData.energy[i - 1] > MaxEMonth)
                                {
                                    MaxEMonth = monthData.energy[i - 1];
                                }
                                // Only days 5, 10, 15 … get a label; the rest get an empty string.
                                if (i % 5 == 0)
                                {
                                    drawModel_Month.RetList.Add(new DrawModel { XValue = i, DataValue1 = monthData.energy[i - 1], XLabel = Convert.ToString(i) });
                                }
                                else
                                {
                                    drawModel_Month.RetList.Add(new DrawModel { XValue = i, DataValue1 = monthData.energy[i - 1], XLabel = "" });
                                }
                            }
                            else
                            {
                                if (i % 5 == 0)
                                {//这里设置个0当默认值
                                    drawModel_Month.RetList.Add(new DrawModel { XValue = i, DataValue1 = 0, XLabel = Convert.ToString(i) });
                                }
                                else
                                {
                                    drawModel_Month.RetList.Add(new DrawModel { XValue = i, DataValue1 = 0, XLabel = "" });
                                }
                            }
                        }
                        drawModel_Month.DataValue1 = 1;

                        tempPlotModelMonth.Background = OxyColors.White;
                        //绘制直方图
                        Drawing.drawColumnPic(drawModel_Month, tempPlotModelMonth, Lang_Output[14], "XValue", "XLabel", Lang_Output[15], "DataValue1", MaxEMonth, 1);
                        // The month chart is built here, but EMonth stays hidden until another
                        // view shows it.
                        EMonth.Model = tempPlotModelMonth;
                        EMonth.WidthRequest = ScreenWidth - 5;


                        // Waits another second before the year request. Like the month request, it
                        // sends "0" for the unused parts of the date.
                        await Task.Delay(1000);
                        Energy_Info yearData = await PostRequest_Energy_Info("year", thisyear.ToString(), "0", "0");


                        // Selecting index 0 picks the 12-month view, which the check below then
                        // draws.
                        Year20Picker.SelectedIndex = 0;

                        if (Year20Picker.SelectedIndex == 0)
                        {
                            //绘制1月-12月，PLC传递下月份的数量，通过总量和本月差可以获得本月累计量，进而求出本月的平均量
                            DrawModel drawModel_Year = new DrawModel();
                            PlotModel tempPlotModelYear = new PlotModel();
                            drawModel_Year.RetList = new List<DrawModel>();
                            // Months up to thismonth take yearData.energy[i - 1]; later months are
                            // 0. MaxEYear, like MaxEMonth, keeps its value across refreshes.
                            for (int i = 1; i <= 12; i++)
                            {
                                if (i <= thismonth)
                                {
                                    readdata /= 1000;
                                    if (yearData.energy[i - 1] > MaxEYear)
                                    {
                                        MaxEYear = yearData.energy[i - 1];
                                    }

                                    drawModel_Year.RetList.Add(new DrawModel { XValue = i, DataValue1 = yearData.energy[i - 1] });
                                }
                                else
                                {
                                    drawModel_Year.RetList.Add(new DrawModel { XValue = i, DataValue1 = 0 });
                                }

                            }


                            tempPlotModelYear.Background = OxyColors.White;
                            //绘制直方图
                            Drawing.drawColumnPic(drawModel_Year, tempPlotModelYear, Lang_Output[9], "XValue", "XValue", Lang_Output[15], "DataValue1", MaxEYear, 1);
                            // The year chart, like the month chart, stays hidden after this
                            // refresh.
                            EYear.Model = tempPlotModelYear;
                            EYear.WidthRequest = ScreenWidth - 5;
                        }

                        drawModel_ = null;
                        tempPlotModel = null;
                    }
                    else
                    {
                        // When Connection_Type is 10, no data is requested and the period and date
                        // pickers are disabled, so the user cannot change them.
                        TimeSelectPicker.IsEnabled = false;
                        YearPicker.IsEnabled = false;
                        MonthPicker.IsEnabled = false;
                        DayPicker.IsEnabled = false;
                    }
                }
                // This runs on every call, including when the flag was not set, so the chart for
                // the chosen period is redrawn from the current picker values.
                Refresh_Draw_Picker();//没有的时候刷新控件值
            }
            catch (Exception ex)
            {

            }
        }
    }
}
