/*
 * Loads the DC1 production page and fills it with data. It first makes sure a device answers: if
 * not, it opens the device-selection popup and polls a shared static flag until selection ends. It
 * then fills the inverter id picker from RS485 and WiFi info requests and sorts the picker by id.
 * It reads today's and total energy over Modbus, then fetches daily, monthly and yearly energy
 * from server requests and draws them as OxyPlot charts. The page-level date fields (thisyear,
 * thismonth, today and the matching last* fields) are set here and shared with the chart code. It
 * ends by subscribing to "ProductionRefresh" messages; the catch path unsubscribes and runs the
 * connection check again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Axes;
using Plugin.Geolocator;
using Rg.Plugins.Popup.Extensions;

using Xamarin.Forms;

namespace Modbusbutton3
{
    public partial class DC1_ProductionPage : ContentPage
    {
        /// <summary>
        /// Runs as async void, so callers cannot await it or see its exceptions; the try/catch
        /// below is what handles failures.
        /// </summary>
        private async void loadpage()//讀取寄存器
        {
            // Any exception in the body ends up in the catch block below, which hides the overlay.
            // That includes a failed request, an index past the end of a data list, or a parse
            // error.
            try
            {
                //-------------------------------------------------------Check such inverter is exist or not-----------------------------------------
                if (WiFi_Control_Center.Is_Selecting_Device == true) return;
                // A nonzero result from modbus_lost_connection is treated as "no device", and the
                // selection flow runs before any data is read.
                if (await modbus_lost_connection() != 0)
                {
                    // The flag is set before the popup opens, so any new call to loadpage returns
                    // at the guard above while selection is in progress.
                    WiFi_Control_Center.Is_Selecting_Device = true;
                    await DisplayAlert("", Lang_Display[0], "ok");
                    WiFi_Control_Center.Scan_Target = (int)dev_case.DC1;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
                    // Polls once a second and continues only after Is_Selecting_Device goes false
                    // again.
                    while (WiFi_Control_Center.Is_Selecting_Device == true)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }
                // The loading overlay is shown from here on. It is hidden on each exit: the
                // no-inverter return, the normal end, and the catch block.
                this.overlay.IsVisible = true;
                this.overlay_text.Text = "LOADING...";
                this.overlay_text.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
                this.loading.IsRunning = true;

                if (Global.LanguageSet == (int)language.Italy)
                    this.Title = Lang_Output[12];
                else
                    this.Title = Lang_Output[12];

                // This one Modbus instance does every register read below.
                var con = new Modbus();

                //檢查連接方式
                Connection_Type = Get_Connection_Type();

                Modbus rc = new Modbus();

                //若RS485連接直接設定裝置id=0
                if (Connection_Type == (int)connection_case.RC10)
                {
                    // On an RC10 link the picker is not cleared or refilled, so the empty check
                    // below sees whatever items it already held.
                    this.id_Picker.IsEnabled = false;
                }
                else
                {
                    // id_Picker.Items and connectornot are parallel lists, index i in one matching
                    // index i in the other, so they are always cleared, filled and swapped
                    // together.
                    this.id_Picker.Items.Clear();
                    this.connectornot.Clear();

                    //取得可用機器代碼
                    rs485_data = await request_connection_485("all_info_rs485", Global.DC1_IP);

                    // Only entries with a nonzero check_con are added. check_con and con_status
                    // are indexed with the same i as id, so they must be at least as long.
                    for (int i = 0; i < rs485_data.id.Count; i++)
                    {
                        if (rs485_data.check_con[i] != 0)
                        {
                            this.id_Picker.Items.Add((rs485_data.id[i]).ToString());
                            this.connectornot.Add(rs485_data.con_status[i]);
                        }
                    }

                    // WiFi entries are appended after the RS485 entries. The sort below puts both
                    // groups into one order.
                    wifi_data = await request_connection("all_info_wifi", Global.DC1_IP);

                    for (int i = 0; i < wifi_data.id.Count; i++)
                    {
                        if (wifi_data.check_con[i] != 0)
                        {
                            this.id_Picker.Items.Add((wifi_data.id[i]).ToString());
                            this.connectornot.Add(wifi_data.con_status[i]);
                        }
                    }

                    //--------------------------- Sorting Please Wait -------------------------------
                    for (int i = 1; i < this.id_Picker.Items.Count; i++)
                    {
                        // Bubble sort on the integer value of each id, swapping connectornot in
                        // step. Comparing as numbers puts "12" after "3" and "7", giving 3, 7, 12.
                        // A non-numeric id makes int.Parse throw and lands in the catch block.
                        for (int j = 1; j < this.id_Picker.Items.Count; j++)
                        {
                            if (int.Parse(this.id_Picker.Items[j]) < int.Parse(this.id_Picker.Items[j - 1]))
                            {
                                string temp_id = this.id_Picker.Items[j];
                                int temp_connectnot = this.connectornot[j];
                                this.id_Picker.Items[j] = this.id_Picker.Items[j - 1];
                                this.connectornot[j] = this.connectornot[j - 1];
                                this.id_Picker.Items[j - 1] = temp_id;
                                this.connectornot[j - 1] = temp_connectnot;
                            }
                        }
                    }//--------------------------------------------------------------------------

                    // After sorting, index 0 is the lowest id.
                    this.id_Picker.SelectedIndex = 0;
                }

                // With no inverters the method shows an alert and returns early. In that case the
                // refresh subscription further down is never made.
                if (this.id_Picker.Items.Count == 0)
                {
                    this.id_Picker.IsEnabled = false;
                    await DisplayAlert("", Lang_Display[(int)ch_DC1_Production_page.noinverter], "ok");
                    this.overlay.IsVisible = false;
                    this.loading.IsRunning = false;
                    return;
                }

                // The chart views and their pickers stay hidden while data loads; the block after
                // the monthly request shows them again.
                this.emonthtitle_year.IsVisible = false;
                this.YearPicker.IsVisible = false;
                this.emonthtitle_month.IsVisible = false;
                this.MonthPicker.IsVisible = false;
                this.EMonth.IsVisible = false;
                this.DayPicker.IsVisible = false;

                this.eyeartitle_year.IsVisible = false;
                this.Year20Picker.IsVisible = false;
                this.EYear.IsVisible = false;
                this.E20Year.IsVisible = false;

                TimeSelectPicker.SelectedIndex = 0;

                // Function code 3 reads holding registers: here one register at address 10112 from
                // device id.
                con.RecieveAndCheckd(id, 3, 10112, 1);    //讀累積發電功率
                con.TCP_bytetovalue(con.recievedata, 1);


                // The value of register 10113 scales both energy values below.
                con.RecieveAndCheckd(id, 3, 10113, 1);    //讀功率小數
                var energy_fac = con.TCP_bytetovalue(con.recievedata, 1);


                con.RecieveAndCheckd(id, 3, 10196, 3);    //讀系統總發電量
                // Three 16-bit registers are combined with register 3 as the high word. Words (1,
                // 2, 3) give 1·65536·65536 + 2·65536 + 3 = 4295098371, then this is multiplied by
                // energy_fac. The ulong literals keep the products in 64-bit arithmetic.
                ulong DC1_Total_Energy = (con.TCP_bytetovalue_int32(con.recievedata, 3) * 65536ul * 65536ul + con.TCP_bytetovalue_int32(con.recievedata, 2) * 65536ul + con.TCP_bytetovalue_int32(con.recievedata, 1)) * (ulong)energy_fac;

                // RC10 connections show "---" even though the registers were read.
                if (Connection_Type == (int)connection_case.RC10)
                    this.energytotalvalue.Text = "---";
                else
                    this.energytotalvalue.Text = DC1_Total_Energy.ToString() + " Wh";

                con.RecieveAndCheckd(id, 3, 10192, 2);    //讀今日發電量
                // Two registers, with register 2 as the high word: words (1, 500) give 65536 + 500
                // = 66036, times energy_fac.
                var DC1_Today_Energy = (con.TCP_bytetovalue(con.recievedata, 2) * 65536 + con.TCP_bytetovalue(con.recievedata, 1)) * energy_fac;
                if (Connection_Type == (int)connection_case.RC10)
                    this.productvalue.Text = "---";
                else
                    this.productvalue.Text = DC1_Today_Energy.ToString() + " Wh";

                // time_range[0] is used as the earliest date and time_range[1] as the latest.
                TimeRange_Info time_temp = await PostRequest_TimeRange_Info("time_range", id_list);

                // If either end is empty, all six date fields fall back to the device clock's
                // current date.
                if (string.IsNullOrEmpty(time_temp.time_range[1]) || string.IsNullOrEmpty(time_temp.time_range[0]))
                {
                    thisyear = DateTime.Now.Year;
                    thismonth = DateTime.Now.Month;
                    today = DateTime.Now.Day;
                    lastyear = DateTime.Now.Year;
                    lastmonth = DateTime.Now.Month;
                    lastday = DateTime.Now.Day;
                }
                else
                {
                    // DateTime.Parse throws on an unparsable string, which sends control to the
                    // catch block.
                    DateTime Now = DateTime.Parse(time_temp.time_range[1]);
                    thisyear = Convert.ToInt32(Now.ToString("yyyy"));
                    thismonth = Convert.ToInt32(Now.ToString("MM"));
                    today = Convert.ToInt32(Now.ToString("dd"));

                    DateTime last = DateTime.Parse(time_temp.time_range[0]);
                    lastyear = Convert.ToInt32(last.ToString("yyyy"));
                    lastmonth = Convert.ToInt32(last.ToString("MM"));
                    lastday = Convert.ToInt32(last.ToString("dd"));
                }

                // Pickers and charts are built only when the connection is not RC10. RC10 instead
                // gets its pickers disabled further down.
                if (Connection_Type != (int)connection_case.RC10)
                { 
                this.YearPicker.Items.Clear();
                int late_year = this.thisyear;
                int start_year = lastyear;
                // One item per year from lastyear up to thisyear inclusive. The last item,
                // thisyear, is selected.
                for (var i = start_year; i <= late_year; i++)
                {
                    this.YearPicker.Items.Add(i.ToString());
                }

                this.YearPicker.SelectedIndex = this.YearPicker.Items.Count - 1;
                // Picker indices are zero-based, so month 1 and day 1 map to index 0.
                this.MonthPicker.SelectedIndex = this.thismonth - 1; //預設為當日月份
                this.DayPicker.SelectedIndex = this.today - 1; //預設為當日日期

                this.Year20Picker.Items.Clear();
                // Twenty years counted back from thisyear, independent of lastyear. Index 0 is
                // thisyear.
                for (var i = 0; i < 20; i++)
                {
                    this.Year20Picker.Items.Add((this.thisyear - i).ToString());
                }
                this.Year20Picker.SelectedIndex = 0;

                Global.Refresh.Text = "REFRESH";

                // The daily axis maximum starts at 10.0 and only grows, so the scale stays at
                // least 10 when every reading is lower.
                var maxv_day = 10.0;

                var EDay_Mdel = new DrawModel();
                var bar_EDay = new PlotModel();

                EDay_Mdel.RetList = new List<DrawModel>();

                // Waits a full second before the next request.
                await Task.Delay(1000);

                //繪圖-日報表
                Energy_Info Energy_day = await PostRequest_Energy_Info("daily", thisyear.ToString(), thismonth.ToString(), today.ToString(), id_list);
                E_data = Energy_day;

                Test_Day_Draw_Data();

                // 288 points cover 24 hours at 12 points per hour. A label is set every 24 points
                // with the integer expression i / 24 * 2, so i = 48 is labelled 4 and i = 50 gets
                // no label.
                if (E_data.energy.Count == 288)
                {
                    for (var i = 0; i <= 287; i++)
                    {
                        if (E_data.energy[i] > maxv_day)
                        {
                            maxv_day = E_data.energy[i];
                        }
                        if (i % 24 == 0)
                        {
                            EDay_Mdel.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i], XLabel = Convert.ToString(i / 24 * 2) });

                        }
                        else
                        {
                            EDay_Mdel.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i], XLabel = "" });
                        }
                    }

                    bar_EDay.Background = OxyColors.White;
                    Drawing.drawAreaPic(EDay_Mdel, bar_EDay, Lang_Output[14], "XValue", "XLabel", Lang_Output[13], "DataValue1", maxv_day, 24);
                    this.EDay.Model = bar_EDay;
                    this.EDay.WidthRequest = (ScreenWidth-5);
                }
                else
                {
                    // In any other case each value is multiplied by 4 and only the first 24 are
                    // plotted, one per hour. The list must hold at least 24 entries.
                    for (var i1 = 0; i1 < E_data.energy.Count; i1++)
                    {
                        E_data.energy[i1] = E_data.energy[i1] * 4;
                    }

                    for (var i = 0; i <= 23; i++)
                    {
                        if (E_data.energy[i] > maxv_day)
                        {
                            maxv_day = E_data.energy[i];
                        }
                        if (i % 1 == 0)
                        {
                            EDay_Mdel.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i], XLabel = Convert.ToString(i) });

                        }
                        else
                        {
                            EDay_Mdel.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i], XLabel = "" });
                        }
                    }
                    bar_EDay.Background = OxyColors.White;
                    Drawing.drawAreaPic(EDay_Mdel, bar_EDay, Lang_Output[14], "XValue", "XLabel", Lang_Output[13], "DataValue1", maxv_day, 2);
                    this.EDay.Model = bar_EDay;
                    this.EDay.WidthRequest = (ScreenWidth - 5);
                }

                await Task.Delay(1000);

                //繪圖-月報表
                Energy_Info Energy_month = await PostRequest_Energy_Info("month", thisyear.ToString(), thismonth.ToString(), "0", id_list);

                // Shows the day chart and the year, month and day pickers. The month and year
                // charts stay hidden even though they are drawn below.
                this.EDay.IsVisible = true;
                this.emonthtitle_year.IsVisible = true;
                this.YearPicker.IsVisible = true;
                this.emonthtitle_month.IsVisible = true;
                this.MonthPicker.IsVisible = true;
                this.EMonth.IsVisible = false;
                this.DayPicker.IsVisible = true;
                this.eyeartitle_year.IsVisible = false;
                this.Year20Picker.IsVisible = false;
                this.EYear.IsVisible = false;
                this.E20Year.IsVisible = false;

                // Example: on day 17 of a 30-day month, AddDays(1 - 17) gives day 1, and adding a
                // month then subtracting a day gives day 30.
                NowDate = new DateTime(thisyear, thismonth, today);
                startMonth = NowDate.AddDays((1 - NowDate.Day));//得到當月的起始日期
                endMonth = startMonth.AddMonths(1).AddDays(-1); //得到當月的結束日期
                var Mon_Mdel = new DrawModel();
                var bar_Mon = new PlotModel();
                {

                    Mon_Mdel.RetList = new List<DrawModel>();

                    // Days after today are plotted as zero. Every fifth day gets a label.
                    // Energy_month.energy must hold at least today entries.
                    for (int i = 1; i <= endMonth.Day; i++)
                    {
                        if (i <= today)
                        {
                            readdata = readdata / 1000;
                            // MaxEMonth is a field and is not reset in this method, so its value
                            // carries over from earlier calls.
                            if (Energy_month.energy[i - 1] > MaxEMonth)
                            {
                                MaxEMonth = Energy_month.energy[i - 1];
                            }
                            if (i % 5 == 0)
                            {
                                Mon_Mdel.RetList.Add(new DrawModel { XValue = i, DataValue1 = Energy_month.energy[i - 1], XLabel = Convert.ToString(i) });

                            }
                            else
                            {
                                Mon_Mdel.RetList.Add(new DrawModel { XValue = i, DataValue1 = Energy_month.energy[i - 1], XLabel = "" });
                            }
                        }
                        else
                        {
                            if (i % 5 == 0)
                            {
                                Mon_Mdel.RetList.Add(new DrawModel { XValue = i, DataValue1 = 0.0, XLabel = Convert.ToString(i) });

                            }
                            else
                            {
                                Mon_Mdel.RetList.Add(new DrawModel { XValue = i, DataValue1 = 0.0, XLabel = "" });
                            }
                        }
                    }

                    Mon_Mdel.DataValue1 = 1;
                    bar_Mon.Background = OxyColors.White;
                    // The monthly columns are drawn with the largest daily value as the axis
                    // maximum.
                    Drawing.drawColumnPic(Mon_Mdel, bar_Mon, Lang_Output[15], "XValue", "XLabel", Lang_Output[13], "DataValue1", MaxEMonth, 1);
                    this.EMonth.Model = bar_Mon;
                    this.EMonth.WidthRequest = (ScreenWidth - 5);
                }

                //繪圖-年報表
                Energy_Info Energy_year = await PostRequest_Energy_Info("year", thisyear.ToString(), "0", "0", id_list);
                this.Year20Picker.SelectedIndex = 0;

                if (this.Year20Picker.SelectedIndex == 0)
                {
                    var Year_Mdel = new DrawModel();
                    var bar_Year = new PlotModel();

                    Year_Mdel.RetList = new List<DrawModel>();
                    // Twelve columns, one per month. Months after thismonth are zero, so
                    // Energy_year.energy needs at least thismonth entries.
                    for (int i = 1; i <= 12; i++)
                    {
                        if (i <= thismonth)
                        {
                            readdata = readdata / 1000;
                            if (Energy_year.energy[i - 1] > MaxEYear)
                            {
                                MaxEYear = Energy_year.energy[i - 1];
                            }
                            Year_Mdel.RetList.Add(new DrawModel { XValue = i, DataValue1 = Energy_year.energy[i - 1] });
                        }
                        else
                        {
                            Year_Mdel.RetList.Add(new DrawModel { XValue = i, DataValue1 = 0 });
                        }
                    }
                    bar_Year.Background = OxyColors.White;
                    // XValue serves as both position and label, so the columns are labelled 1 to
                    // 12.
                    Drawing.drawColumnPic(Year_Mdel, bar_Year, Lang_Output[7], "XValue", "XValue", Lang_Output[13], "DataValue1", MaxEYear, 1);
                    this.EYear.Model = bar_Year;
                    this.EYear.WidthRequest = (ScreenWidth - 5);
                }
                EDay_Mdel = null;
                bar_EDay = null;
                }
                else 
                {
                    // For RC10 the time pickers are disabled and no charts are drawn.
                    this.TimeSelectPicker.IsEnabled = false;
                    this.YearPicker.IsEnabled = false;
                    this.MonthPicker.IsEnabled = false;
                    this.DayPicker.IsEnabled = false;
                }
                //--------------------------------------------------更新資料--------------------------------------
                MessagingCenter.Unsubscribe<DC1_MainPage, string>(this, "ProductionRefresh");
                // The Unsubscribe just above keeps repeated loads from stacking handlers, so each
                // message triggers one refresh.
                MessagingCenter.Subscribe<DC1_MainPage, string>(this, "ProductionRefresh", (sender, arg) =>
                {
                    // A refresh reads the chosen inverter again and redraws its charts.
                    AsyncPageLink(sender, arg);
                });
                //--------------------------------------------------更新資料--------------------------------------

                this.overlay.IsVisible = false;
                this.loading.IsRunning = false;
            }
            catch (Exception ex)
            {
                // firstopen is cleared whenever loading fails.
                if (Global.firstopen == true)
                {
                    Global.firstopen = false;
                }

                // After a failure the page stops reacting to refresh messages until a later load
                // subscribes again.
                MessagingCenter.Unsubscribe<DC1_MainPage, string>(this, "ProductionRefresh");
                //-------------------------------------------------------Check such inverter is exist or not-----------------------------------------
                if (await modbus_lost_connection() != 0)
                {
                    // Same selection flow as at the start of the method, but it shows the nodevice
                    // message.
                    WiFi_Control_Center.Is_Selecting_Device = true;
                    await DisplayAlert("", Lang_Display[(int)ch_DC1_Production_page.nodevice], "ok");
                    WiFi_Control_Center.Scan_Target = (int)dev_case.DC1;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
                    while (WiFi_Control_Center.Is_Selecting_Device == true)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }
                // The overlay is hidden whether or not the connection check found a device.
                this.overlay.IsVisible = false;
                this.loading.IsRunning = false;
            }

        }
    }
}
