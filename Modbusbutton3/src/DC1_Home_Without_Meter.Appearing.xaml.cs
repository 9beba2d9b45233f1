/*
 * Refreshes the home screen each time the page appears. It waits until the inverter check passes,
 * shows a loading overlay, fetches time-range and meter data, then reads Modbus values to fill the
 * total energy, power and today's production labels. When the connection type is not 10, it also
 * requests daily, monthly and yearly energy series and draws them as OxyPlot area and column
 * charts; otherwise it disables the time and date pickers. Is_OnAppearing and several Global flags
 * stop a run from starting while one is in progress or during device switching. Global
 * subscription flags keep the HomeRefresh and HomeDraw handlers from being registered more than
 * once.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Axes;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using static Modbusbutton3.Drawing;
using static Modbusbutton3.Modbus;

namespace Modbusbutton3
{
    public partial class DC1_Home_Without_Meter : ContentPage
    {
        /// <summary>
        /// Runs as async void, so the page finishes appearing before the awaited network and Modbus
        /// work completes; the overlay covers the page until then.
        /// </summary>
        protected override async void OnAppearing()
        {
            // Skips the refresh when one is already running, when a cloud switch or device
            // selection is in progress, when Switch_To_Inv_DC1 is 1, or when Main_Entry is
            // anything other than 1.
            if (Global.Switching_To_Cloud || Is_OnAppearing || Global.Switch_To_Inv_DC1 == 1 || Global.Main_Entry != 1 || WiFi_Control_Center.Is_Selecting_Device)
            {
                return;
            }

            // Set before the first await, so a second OnAppearing that fires while this one is
            // suspended hits the guard above; it is cleared only at the end of the method.
            Is_OnAppearing = true;
            Global.Enter_From_Registeration = false;
            Global.Enter_From_QuickSetting = false;
            Global.Is_Jumped = false;

            // Loops until test_inverter returns 0. Each failed pass shows the Lang_Display[19]
            // alert, calls gosetting, waits three seconds and shows the alert again.
            // Is_OnAppearing stays true the whole time.
            while (await test_inverter() != 0)
            {
                await DisplayAlert("", Lang_Display[19], "ok");
                new Modbus().gosetting();
                await Task.Delay(3000);
                await DisplayAlert("", Lang_Display[19], "ok");
            }

            // Shows the loading overlay, hides every month and year picker and chart, and resets
            // TimePicker to its first entry; the daily view is made visible later, once drawing
            // succeeds.
            overlay.IsVisible = true;
            overlay_text.Text = "LOADING...";
            overlay_text.HorizontalOptions = LayoutOptions.Center;
            loading.IsRunning = true;
            emonthtitle_year.IsVisible = false;
            YearPicker.IsVisible = false;
            emonthtitle_month.IsVisible = false;
            MonthPicker.IsVisible = false;
            EMonth.IsVisible = false;
            DayPicker.IsVisible = false;
            eyeartitle_year.IsVisible = false;
            Year20Picker.IsVisible = false;
            EYear.IsVisible = false;
            E20Year.IsVisible = false;
            TimePicker.SelectedIndex = 0;

            try
            {
                // Failures in these two fetches are swallowed by the empty catch, leaving
                // Global.meter_ONOFF at its previous value, and the Modbus stage below still runs.
                await TimeRange_Fetch();
                Meter_data = await FetchMeterdata("fetchmeterdata", URL);
                // A flag of 0 turns the meter off and hides the electricity total labels, and a
                // flag of 1 turns it on; any other value leaves meter_ONOFF unchanged.
                if (Meter_data.MeterDataFlag == 0)
                {
                    Global.meter_ONOFF = 0;
                    electotal.IsVisible = false;
                    electotalvalue.IsVisible = false;
                }
                else if (Meter_data.MeterDataFlag == 1)
                {
                    Global.meter_ONOFF = 1;
                }
            }
            catch
            {
            }

            try
            {
                PostRequest_GridLockList();

                Modbus con = new Modbus();
                // A connection type of 10 makes the numeric labels show --- and skips all chart
                // drawing below.
                Connection_Type = Get_Connection_Type();

                // Each RecieveAndCheckd call fills con.recievedata, from which two 16-bit words
                // are combined as word 2 × 65536 + word 1 and scaled by 0.1. For example, words 1
                // and 500 give (65536 + 500) × 0.1 = 6603.6 kWh.
                con.RecieveAndCheckd(1, 3, 200, 2);
                double DC1_Total_Energy = (con.TCP_bytetovalue(con.recievedata, 2) * 65536 + con.TCP_bytetovalue(con.recievedata, 1)) * 0.1;
                if (Connection_Type == 10)
                {
                    energytotalvalue.Text = "---";
                }
                else
                {
                    energytotalvalue.Text = DC1_Total_Energy.ToString() + " kWh";
                }

                // Address 204 is decoded the same way and shown in kW.
                con.RecieveAndCheckd(1, 3, 204, 2);
                double DC1_Total_Power = (con.TCP_bytetovalue(con.recievedata, 2) * 65536 + con.TCP_bytetovalue(con.recievedata, 1)) * 0.1;
                if (Connection_Type == 10)
                {
                    powertotalvalue.Text = "---";
                }
                else
                {
                    powertotalvalue.Text = DC1_Total_Power.ToString() + " kW";
                }

                // Reads address 204 again; productvalue only gets its placeholder here, and its
                // numeric text is set from address 202 further down.
                con.RecieveAndCheckd(1, 3, 204, 2);
                long raw_Total_Production = con.TCP_bytetovalue(con.recievedata, 2) * 65536 + con.TCP_bytetovalue(con.recievedata, 1);
                raw_Total_Production = raw_Total_Production * 100;
                double totalproduction = (con.TCP_bytetovalue(con.recievedata, 2) * 65536 + con.TCP_bytetovalue(con.recievedata, 1)) * 0.1;
                if (Connection_Type == 10)
                {
                    productvalue.Text = "---";
                }

                // The reads at 20619, 20621 and 20623 are treated as sign and magnitude: if bit 31
                // is set, the value is negative and its size is the low 31 bits. For example,
                // 0x80000064 becomes -100 and 0x00000064 stays 100.
                con.RecieveAndCheckd(1, 3, 20619, 2);
                long metertotalpower_tempu = con.TCP_bytetovalue(con.recievedata, 2) * 65536 + con.TCP_bytetovalue(con.recievedata, 1);
                if ((metertotalpower_tempu & 2147483648L) == 2147483648L)
                {
                    metertotalpower_tempu = (metertotalpower_tempu & int.MaxValue) * -1;
                }
                else
                {
                    metertotalpower_tempu = metertotalpower_tempu & int.MaxValue;
                }

                con.RecieveAndCheckd(1, 3, 20621, 2);
                long metertotalpower_tempw = con.TCP_bytetovalue(con.recievedata, 2) * 65536 + con.TCP_bytetovalue(con.recievedata, 1);
                if ((metertotalpower_tempw & 2147483648L) == 2147483648L)
                {
                    metertotalpower_tempw = (metertotalpower_tempw & int.MaxValue) * -1;
                }
                else
                {
                    metertotalpower_tempw = metertotalpower_tempw & int.MaxValue;
                }

                con.RecieveAndCheckd(1, 3, 20623, 2);
                long metertotalpower_tempv = con.TCP_bytetovalue(con.recievedata, 2) * 65536 + con.TCP_bytetovalue(con.recievedata, 1);
                if ((metertotalpower_tempv & 2147483648L) == 2147483648L)
                {
                    metertotalpower_tempv = (metertotalpower_tempv & int.MaxValue) * -1;
                }
                else
                {
                    metertotalpower_tempv = metertotalpower_tempv & int.MaxValue;
                }

                // Sums the three values; for any connection type other than 10, a negative sum is
                // flipped, so 30 + 20 - 80 = -30 becomes 30.
                long totalmeterpower = metertotalpower_tempu + metertotalpower_tempw + metertotalpower_tempv;
                if (Connection_Type != 10 && totalmeterpower < 0)
                {
                    totalmeterpower = totalmeterpower * -1;
                }

                // Repeats the hiding, so a meter_ONOFF of 0 left over from an earlier run still
                // hides the labels when the meter fetch above failed.
                if (Global.meter_ONOFF == 0)
                {
                    electotal.IsVisible = false;
                    electotalvalue.IsVisible = false;
                }

                // Today's energy comes from address 202, using the same word combination and 0.1
                // scale as the totals.
                con.RecieveAndCheckd(1, 3, 202, 2);
                double DC1_Today_Energy = (con.TCP_bytetovalue(con.recievedata, 2) * 65536 + con.TCP_bytetovalue(con.recievedata, 1)) * 0.1;
                if (Connection_Type == 10)
                {
                    productvalue.Text = "---";
                }
                else
                {
                    productvalue.Text = DC1_Today_Energy.ToString() + " kWh";
                }

                if (Connection_Type != 10)
                {
                    Global.Refresh.Text = "REFRESH";

                    // maxEDay is the maximum passed to drawAreaPic; it starts at 10, so it never
                    // drops below 10 even when all readings are smaller.
                    double maxEDay = 10d;
                    DrawModel dayModel = new DrawModel();
                    PlotModel dayPlot = new PlotModel();
                    dayModel.RetList = new List<DrawModel>();
                    await Task.Delay(1000);

                    E_data = await PostRequest_Energy_Info("daily", thisyear.ToString(), thismonth.ToString(), today.ToString());
                    Test_Day_Draw_Data();
                    // A 288-entry series gets one point per entry, with a label on every 24th
                    // point showing x / 24 × 2; x = 48 is labelled 4 and x = 264 is labelled 22.
                    if (E_data.energy.Count == 288)
                    {
                        for (int x = 0; x <= 287; x++)
                        {
                            if (E_data.energy[x] > maxEDay)
                            {
                                maxEDay = E_data.energy[x];
                            }
                            if (x % 24 == 0 && x < 287)
                            {
                                dayModel.RetList.Add(new DrawModel() { XValue = x, DataValue1 = E_data.energy[x], XLabel = Convert.ToString(x / 24 * 2) });
                            }
                            else
                            {
                                dayModel.RetList.Add(new DrawModel() { XValue = x, DataValue1 = E_data.energy[x], XLabel = "" });
                            }
                        }
                        dayPlot.Background = OxyColors.White;
                        Drawing.drawAreaPic(dayModel, dayPlot, Lang_Output[6], "XValue", "XLabel", Lang_Output[5], "DataValue1", maxEDay, 24);
                        EDay.Model = dayPlot;
                        EDay.WidthRequest = ScreenWidth - 5;
                    }
                    else
                    {
                        // Any other length is multiplied by 4 in place, and only its first 24
                        // entries are plotted, one per hour labelled 0 to 23; a series with fewer
                        // than 24 entries throws here and lands in the catch below.
                        for (int y = 0; y < E_data.energy.Count; y++)
                        {
                            E_data.energy[y] = E_data.energy[y] * 4;
                        }
                        for (int hour = 0; hour <= 23; hour++)
                        {
                            if (E_data.energy[hour] > maxEDay)
                            {
                                maxEDay = E_data.energy[hour];
                            }
                            dayModel.RetList.Add(new DrawModel() { XValue = hour, DataValue1 = E_data.energy[hour], XLabel = Convert.ToString(hour) });
                        }
                        dayPlot.Background = OxyColors.White;
                        Drawing.drawAreaPic(dayModel, dayPlot, Lang_Output[6], "XValue", "XLabel", Lang_Output[5], "DataValue1", maxEDay, 2);
                        EDay.Model = dayPlot;
                        EDay.WidthRequest = ScreenWidth - 5;
                    }

                    // After drawing, the day chart and the year, month and day pickers are shown,
                    // while the month and year charts stay hidden.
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

                    Energy_Info monthData = await PostRequest_Energy_Info("month", thisyear.ToString(), thismonth.ToString(), "0");
                    NowDate = new DateTime(thisyear, thismonth, today);
                    // AddDays(1 - Day) moves to the first of the month, and adding a month then
                    // subtracting a day gives its last day; day 14 of a 30-day month yields day 1
                    // and day 30, so the loop runs 30 times.
                    startMonth = NowDate.AddDays(1 - NowDate.Day);
                    endMonth = startMonth.AddMonths(1).AddDays(-1d);
                    DrawModel monthModel = new DrawModel();
                    PlotModel monthPlot = new PlotModel();
                    monthModel.RetList = new List<DrawModel>();
                    // Days up to today plot monthData.energy[day - 1] and later days plot 0, so
                    // the series needs at least today entries; only multiples of 5 are labelled.
                    // MaxEMonth is a field not reset in this method, so it keeps the largest value
                    // from earlier refreshes too.
                    for (int day = 1; day <= endMonth.Day; day++)
                    {
                        if (day <= today)
                        {
                            readdata = readdata / 1000d;
                            if (monthData.energy[day - 1] > MaxEMonth)
                            {
                                MaxEMonth = monthData.energy[day - 1];
                            }
                            if (day % 5 == 0)
                            {
                                monthModel.RetList.Add(new DrawModel() { XValue = day, DataValue1 = monthData.energy[day - 1], XLabel = Convert.ToString(day) });
                            }
                            else
                            {
                                monthModel.RetList.Add(new DrawModel() { XValue = day, DataValue1 = monthData.energy[day - 1], XLabel = "" });
                            }
                        }
                        else if (day % 5 == 0)
                        {
                            monthModel.RetList.Add(new DrawModel() { XValue = day, DataValue1 = 0d, XLabel = Convert.ToString(day) });
                        }
                        else
                        {
                            monthModel.RetList.Add(new DrawModel() { XValue = day, DataValue1 = 0d, XLabel = "" });
                        }
                    }
                    monthModel.DataValue1 = 1d;
                    monthPlot.Background = OxyColors.White;
                    Drawing.drawColumnPic(monthModel, monthPlot, Lang_Output[14], "XValue", "XLabel", Lang_Output[15], "DataValue1", MaxEMonth, 1);
                    EMonth.Model = monthPlot;
                    EMonth.WidthRequest = ScreenWidth - 5;
                    await Task.Delay(1000);

                    Energy_Info yearData = await PostRequest_Energy_Info("year", thisyear.ToString(), "0", "0");
                    // The picker is set to index 0 just before the check, so the twelve-month
                    // chart is built on every pass that reaches here.
                    Year20Picker.SelectedIndex = 0;
                    if (Year20Picker.SelectedIndex == 0)
                    {
                        DrawModel yearModel = new DrawModel();
                        PlotModel yearPlot = new PlotModel();
                        yearModel.RetList = new List<DrawModel>();
                        // Months up to thismonth plot yearData.energy[month - 1] and later months
                        // plot 0; the month number doubles as the axis label. Like MaxEMonth,
                        // MaxEYear is not reset here.
                        for (int month = 1; month <= 12; month++)
                        {
                            if (month <= thismonth)
                            {
                                readdata = readdata / 1000d;
                                if (yearData.energy[month - 1] > MaxEYear)
                                {
                                    MaxEYear = yearData.energy[month - 1];
                                }
                                yearModel.RetList.Add(new DrawModel() { XValue = month, DataValue1 = yearData.energy[month - 1] });
                            }
                            else
                            {
                                yearModel.RetList.Add(new DrawModel() { XValue = month, DataValue1 = 0d });
                            }
                        }
                        yearPlot.Background = OxyColors.White;
                        Drawing.drawColumnPic(yearModel, yearPlot, Lang_Output[9], "XValue", "XValue", Lang_Output[15], "DataValue1", MaxEYear, 1);
                        EYear.Model = yearPlot;
                        EYear.WidthRequest = ScreenWidth - 5;
                    }
                }
                else
                {
                    // With connection type 10, the first four TimePicker children and the date
                    // pickers are disabled, and the charts stay hidden from the setup above.
                    TimePicker.Children[0].IsEnabled = false;
                    TimePicker.Children[1].IsEnabled = false;
                    TimePicker.Children[2].IsEnabled = false;
                    TimePicker.Children[3].IsEnabled = false;
                    YearPicker.IsEnabled = false;
                    MonthPicker.IsEnabled = false;
                    DayPicker.IsEnabled = false;
                }

                // The global flags make each MessagingCenter subscription happen once across
                // appearances. HomeRefresh forwards its sender and string to menu_refreshtime,
                // while HomeDraw ignores both and calls Home_Draw.
                if (!Global.Is_Subscribe_Home)
                {
                    MessagingCenter.Subscribe<DC1_MainPage, string>(this, "HomeRefresh", (sender, arg) => menu_refreshtime(sender, arg));
                    Global.Is_Subscribe_Home = true;
                }
                if (!Global.Is_Subscribe_Home_Draw)
                {
                    Global.Is_Subscribe_Home_Draw = true;
                    MessagingCenter.Subscribe<DC1_MainPage, string>(this, "HomeDraw", (sender, arg) => Home_Draw());
                }

                // The overlay is removed only after the charts and subscriptions are in place.
                overlay.IsVisible = false;
                loading.IsRunning = false;
            }
            catch (Exception)
            {
                if (Global.firstopen)
                {
                    Global.firstopen = false;
                }
                // On failure, both subscriptions are removed and their flags cleared, so the next
                // successful appearance registers them again; the overlay is hidden so the page is
                // not left covered.
                MessagingCenter.Unsubscribe<DC1_MainPage, string>(this, "HomeRefresh");
                MessagingCenter.Unsubscribe<DC1_MainPage, string>(this, "HomeDraw");
                Global.Is_Subscribe_Home = false;
                Global.Is_Subscribe_Home_Draw = false;
                overlay.IsVisible = false;
                loading.IsRunning = false;
            }
            // Reached after success or a caught failure, letting the next appearance pass the
            // guard again.
            Is_OnAppearing = false;
        }
    }
}
