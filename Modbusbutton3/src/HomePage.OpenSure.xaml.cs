/*
 * Refreshes the home page for a local (non-cloud) connection: it resets mode flags and the report
 * pickers, then either walks the user through choosing a device when Global.Main_Entry is 3, or
 * reads live values and energy histories over Modbus and draws them. In the second path one Modbus
 * object, connect2, is shared by an immediate first pass and by two MessagingCenter handlers,
 * "HomeRefresh" and "HomeDraw", which MainPage can trigger later to repeat the same reads. The
 * handlers and the first pass write the same labels and charts, and captured locals such as the
 * day-chart peak carry over between runs. An exception in the refresh handler or the first pass
 * sets the refresh label to OFFLINE and drops both subscriptions.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using OxyPlot;
using OxyPlot.Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// Being async void, callers cannot await it, and it reads and writes many Global fields
        /// that other pages also use, so the values of those flags when it is called decide which
        /// branch runs.
        /// </summary>
        private async void Open_Sure()
        {
            // Cleared before the guard below, so a stale true from an earlier visit is dropped
            // whichever branch runs.
            Global.Back_From_Ca_Upgrade = false;

            // When any of these is true the method does nothing further and the current device
            // view is left as it is. Is_Selecting_Device is raised by the Main_Entry 3 path below
            // and RequestNetwork_Is_Working by the registration path, so a call that arrives while
            // either of those is in progress lands here.
            if (Settings.Choose_DC1_H3A == 1 || WiFi_Control_Center.Is_Selecting_Device || Global.Switch_To_Inv_DC1 == 2 || Global.RequestNetwork_Is_Working)//切换为DC1后直接显示，开启H3A后选择的机器也直接显示，以免影响判断
            {
                ;
            }
            else
            { 
                // Puts the home page back into local mode: On_Cloud becomes 0, the toolbar icon
                // switches to the cloud option, and the per-page click counter restarts at 1.
                Global.On_Cloud = 0;//主界面切换为本地端
                Global.Toolbar_ToHome.Icon = "switch_cloud.png";
                Global.count_HomeClicked = 1;//在本界面次数清零

                // Setting -1 before 0 makes the picker's SelectedIndexChanged fire even when it
                // already stood at 0, so whatever handles that event runs again on every call.
                TimeSelectPicker.SelectedIndex = -1;
                TimeSelectPicker.SelectedIndex = 0;

                // Index 0 is the current year once the items are rebuilt further down, because
                // they are added from thisyear downward.
                Year20Picker.SelectedIndex = 0;//设置为第一个为DC1目前的年 

                YearPicker.SelectedIndex = 0;
                MonthPicker.SelectedIndex = 0;

                // The year and month pickers and their titles start hidden, and the month report
                // starts on the first entry of each picker.
                emonthtitle_year.IsVisible = false;
                YearPicker.IsVisible = false;
                emonthtitle_month.IsVisible = false;
                MonthPicker.IsVisible = false;

                // Main_Entry 3 takes the device-selection path; every other value takes the
                // live-data path in the else branch.
                if (Global.Main_Entry == 3)
                {
                    try
                    {
                        // A result of 1 (DC1 per the inline note) opens the selection popup and
                        // waits for it; any other result goes straight to the declaration page in
                        // the else branch.
                        if (await CheckConnection() == 1)//dc1
                        {
                            Global.FirstHomePage_OnAppearing = false;
                            // Raising Is_Selecting_Device before the popup opens makes the guard
                            // at the top of this method turn later calls into no-ops until the
                            // popup clears the flag.
                            Global.loop = false;//关闭扫描循环先，选择第一次的直接跳转
                            WiFi_Control_Center.Is_Selecting_Device = true;
                            await this.DisplayAlert("", Lang_Display[22], "ok");
                            // Set before the popup is pushed, so WiFi_Control_Center already sees
                            // this value when it starts.
                            WiFi_Control_Center.Scan_Target = 2;//添加变量区分
                            //显示 WIFI控制界面
                            await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);

                            // Polls once per second instead of awaiting an event; the loop ends
                            // only when WiFi_Control_Center clears Is_Selecting_Device, and until
                            // then this method stays suspended here.
                            while (WiFi_Control_Center.Is_Selecting_Device)//判断设备情况，单击时没有进行密码验证，这透露有本地设备已建立好的密码
                            {
                                await Task.Delay(TimeSpan.FromSeconds(1));//把1秒时间铺到这里
                            }

                            // Only iOS gets the confirmation sheet; on other platforms the method
                            // ends once the popup has cleared the flag.
                            if (Device.RuntimePlatform.Equals("iOS"))
                            {
                                // "No" just shows a message. "Yes" goes on only if CheckConnection
                                // now returns 0 (cloud per the inline note), and any other result
                                // does nothing more. A result matching neither button falls
                                // through the switch.
                                var action = await DisplayActionSheet(Lang_Display[20], "", null, "Yes", "No");
                                switch (action)
                                {
                                    case "No":
                                        await this.DisplayAlert("", Lang_Display[20], "ok");
                                        break;

                                    case "Yes":
                                        if (await CheckConnection() == 0)//cloud
                                        {
                                            Modbus connect = new Modbus();

                                            // The same read as in the else branch below; its first
                                            // value is stored as Global.countrystate before the
                                            // declaration page opens.
                                            connect.RecieveAndCheck(1, 3, 797, 1);
                                            Global.countrystate = connect.bytetovalue(connect.recievedata, 1);

                                            //主界面更新active
                                            Global.Refresh.Text = "REFRESH";

                                            // Wait() blocks the current thread for a full second
                                            // rather than yielding; the inline note says the scan
                                            // stalls and jumps straight to registration without
                                            // this pause.
                                            Task.Delay(1000).Wait();//没有这一步扫描会卡顿，不成功导致直接跳去注册界面

                                            await Navigation.PushModalAsync(new DeclarationPage());
                                        }

                                        break;
                                }
                            }
                        }
                        else
                        {
                            // Taken for every CheckConnection result other than 1, on any
                            // platform: no popup, just the countrystate read and the declaration
                            // page.
                            Modbus connect = new Modbus();

                            connect.RecieveAndCheck(1, 3, 797, 1);
                            Global.countrystate = connect.bytetovalue(connect.recievedata, 1);

                            //主界面更新active
                            Global.Refresh.Text = "REFRESH";

                            Task.Delay(1000).Wait();//没有这一步扫描会卡顿，不成功导致直接跳去注册界面

                            // Awaiting the push returns once the page has been pushed, not when it
                            // is closed, so the method ends while DeclarationPage is still open.
                            await Navigation.PushModalAsync(new DeclarationPage());
                        }
                    }
                    catch (Exception)
                    {
                        // A failure in CheckConnection, the popup or the Modbus read ends here
                        // with a message, and flags already changed, such as loop or
                        // Is_Selecting_Device, keep the values they had.
                        await this.DisplayAlert("", Lang_Display[20], "ok");
                    }
                }
                else
                {
                    // After registration the device is chosen through Connect_To_Inv while
                    // RequestNetwork_Is_Working holds the home timer off. All three flags are
                    // reset afterwards, so this block runs once per registration.
                    if (Global.Enter_From_Registeration == true)
                    {
                        Global.RequestNetwork_Is_Working = true;//Connect过程中先关闭主界面定时器
                                                                //注册后直接选择设备
                        WiFi_Control_Center search = new WiFi_Control_Center();

                        await search.Connect_To_Inv();

                        WiFi_Control_Center.Is_Selecting_Device = false;
                        Global.RequestNetwork_Is_Working = false;//关闭开启定时; 
                        Global.Enter_From_Registeration = false;
                    }

                    // The flag is cleared before the await, so a second call that arrives during
                    // CheckConnectionAndSelectDevice does not run it again.
                    if (Global.first_open_app)
                    {
                        Global.first_open_app = false;
                        await CheckConnectionAndSelectDevice();
                    }

                    // connect2 is captured by both handlers and also used by the first pass, so
                    // every read here goes through the same object and its recievedata field, each
                    // read replacing the previous data.
                    Modbus connect2 = new Modbus();
                        // Registered before the first pass, so a HomeRefresh sent by MainPage
                        // while the awaits below are pending is already handled. The handler
                        // repeats the live-value part of the first pass but draws no charts.
                        MessagingCenter.Subscribe<MainPage, string>(this, "HomeRefresh", async (sender, args) =>
                        {
                    try
                    {
                            Global.Refresh.Text = "REFRESH";//正常刷新时设定为REFRESH或者UPDATE

                            //扫描优化一：dc或者cloud交换后添加点东西
                            await initial_factor();

                            //扫描优化二：一次性填入UDP的值
                            connect2.RecieveAndCheck(1, 4, 1072, 2);
                            // Value 2 is the high word and value 1 the low word. For example, high
                            // 1 and low 500 give 1 × 65536 + 500 = 66036, which is multiplied by
                            // Scale_Wh_TodayEnergy_1072 and shown with N0 grouping and no
                            // decimals.
                            energyvalue.Text = ((connect2.bytetovalue(connect2.recievedata, 2) * 65536 + connect2.bytetovalue(connect2.recievedata, 1)) * Scale_Wh_TodayEnergy_1072).ToString("N0") + " Wh";

                            //扫描优化三：一次性填入TCP的设备状态和总电量
                            connect2.RecieveAndCheck(1, 4, 53248, 9);

                            // LanguageSet 1 and 4 pick the _CH and _JP status tables, while 0 and
                            // every other value use the default table. The status code is value 9
                            // of the nine read at 53248.
                            switch (Global.LanguageSet)
                            {
                                case 0:
                                    invstatusvalue.Text = FunctionTable.InverterStatus(connect2.bytetovalue(connect2.recievedata, 9));
                                    break;
                                case 1:
                                    invstatusvalue.Text = FunctionTable.InverterStatus_CH(connect2.bytetovalue(connect2.recievedata, 9));
                                    break;
                                case 4:
                                    invstatusvalue.Text = FunctionTable.InverterStatus_JP(connect2.bytetovalue(connect2.recievedata, 9));
                                    break;
                                default:
                                    invstatusvalue.Text = FunctionTable.InverterStatus(connect2.bytetovalue(connect2.recievedata, 9));
                                    break;
                            }

                            // Values 5 (low word) and 6 (high word) of the same nine-value read
                            // make up the lifetime total, so no second read is needed.
                            energytotalvalue.Text = ((connect2.bytetovalue(connect2.recievedata, 6) * 65536 + connect2.bytetovalue(connect2.recievedata, 5)) * Scale_Wh_LifeEnergy_53252).ToString("N0") + " Wh";

                            //扫描优化四：一次性填入三个电量流向
                            //A1：Sell功率
                            connect2.RecieveAndCheck(1, 3, 25367, 1);
                            // A value of 0 from 25367 selects the GH1 layout named in the inline
                            // note: only inverter output is read, and consumption, buy and sell
                            // show "---".
                            if (connect2.bytetovalue(connect2.recievedata, 1) == 0)//GH1
                            {
                                connect2.RecieveAndCheck(1, 4, 49152, 1);
                                double ini = ((double)(connect2.bytetovalue(connect2.recievedata, 1) * Scale_W)) / 1000;
                                inv_output_val.Text = ini.ToString("f1") + " kW";
                                consumption_val.Text = "--- kW";
                                buy_val.Text = "--- kW";
                                sell_val.Text = "--- kW";
                            }
                            else
                            {
                                connect2.RecieveAndCheck(1, 4, 560, 2);
                                int r = connect2.bytetovalue(connect2.recievedata, 2) * 65536 + connect2.bytetovalue(connect2.recievedata, 1);

                                // Bit 31 works as a sign flag, not as two's complement: when it is
                                // set, r is masked with max_2147483647_int and negated. Because
                                // the sum above is int arithmetic, a high word of 32768 or more
                                // already wraps r negative. The test with the long constant still
                                // sees bit 31, because r is sign-extended to long.
                                if ((r & 2147483648L) == 2147483648L)
                                {
                                    r = ((r & max_2147483647_int) * (-1));
                                }
                                else
                                {
                                    r = (r & max_2147483647_int);
                                }

                                // A zero or positive r is shown as sell power with the inverter
                                // and sell rows in bold. A negative r is turned into its magnitude
                                // and shown as buy power with the consumption and buy rows in
                                // bold. The other of the two labels shows "---". For example, r =
                                // -1500 writes 1500 × Scale_W / 1000 to buy_val with one decimal.
                                if (r >= 0)
                                {
                                    double ssell = (double)(r * Scale_W) / 1000;
                                    sell_val.Text = ssell.ToString("f1") + " kW";
                                    buy_val.Text = "--- kW";
                                    inv_output.FontAttributes = FontAttributes.Bold;
                                    inv_output_val.FontAttributes = FontAttributes.Bold;
                                    consumption_label.FontAttributes = FontAttributes.None;
                                    consumption_val.FontAttributes = FontAttributes.None;
                                    buy.FontAttributes = FontAttributes.None;
                                    buy_val.FontAttributes = FontAttributes.None;
                                    sell.FontAttributes = FontAttributes.Bold;
                                    sell_val.FontAttributes = FontAttributes.Bold;
                                }
                                else
                                {
                                    r = r * (-1);
                                    double bbuy = (double)(r * Scale_W) / 1000;
                                    buy_val.Text = bbuy.ToString("f1") + " kW";
                                    sell_val.Text = "--- kW";
                                    inv_output.FontAttributes = FontAttributes.None;
                                    inv_output_val.FontAttributes = FontAttributes.None;
                                    consumption_label.FontAttributes = FontAttributes.Bold;
                                    consumption_val.FontAttributes = FontAttributes.Bold;
                                    buy.FontAttributes = FontAttributes.Bold;
                                    buy_val.FontAttributes = FontAttributes.Bold;
                                    sell.FontAttributes = FontAttributes.None;
                                    sell_val.FontAttributes = FontAttributes.None;
                                }

                                //INV_Output：2101,4001，一个word数值
                                connect2.RecieveAndCheck(1, 4, 49152, 1);
                                // The inverter output comes from one value: times Scale_W, divided
                                // by 1000 for kW, and formatted with one decimal.
                                double iini = ((double)(connect2.bytetovalue(connect2.recievedata, 1) * Scale_W)) / 1000;
                                inv_output_val.Text = iini.ToString("f1") + " kW";

                                //A3：Region of Consumption：45248，消耗功率
                                connect2.RecieveAndCheck(1, 4, 45248, 2);
                                int cc = connect2.bytetovalue(connect2.recievedata, 2) * 65536 + connect2.bytetovalue(connect2.recievedata, 1);
                                // A high word of 32768 or more wraps this int sum negative, and
                                // such a result is clamped to 0, so consumption shows 0.0 kW
                                // instead of a negative load.
                                if (cc < 0)
                                {
                                    cc = 0;//不显示本地负载了
                                }
                                double ccon = (double)(cc * Scale_W) / 1000;
                                consumption_val.Text = ccon.ToString("f1") + " kW";
                            }
                    }
                    catch//2018.12.6 防止离线获取数据失败后无法返回，设定了MessageCenter的退订表单
                    {
                        // A failed read or parse during a refresh marks the page OFFLINE and
                        // removes both this handler and the HomeDraw handler. Later messages from
                        // MainPage then stop updating the page until this method subscribes again.
                        if (Global.firstopen)
                            Global.firstopen = false;
                        Global.Refresh.Text = "OFFLINE";
                        MessagingCenter.Unsubscribe<MainPage, string>(this, "HomeRefresh");
                        MessagingCenter.Unsubscribe<MainPage, string>(this, "HomeDraw");
                    }
                        });

                    try
                    {
                        // The first pass runs the same live reads as the HomeRefresh handler once,
                        // straight away. It then registers HomeDraw and draws the day, month and
                        // year charts. initial_factor is awaited before any read, so whatever it
                        // sets is in place for the scaled values that follow.
                        Global.Refresh.Text = "REFRESH";//正常刷新时设定为REFRESH或者UPDATE

                        //扫描优化一：dc或者cloud交换后添加点东西
                        await initial_factor();

                        //扫描优化二：一次性填入UDP的值
                        connect2.RecieveAndCheck(1, 4, 1072, 2);
                        energyvalue.Text = ((connect2.bytetovalue(connect2.recievedata, 2) * 65536 + connect2.bytetovalue(connect2.recievedata, 1)) * Scale_Wh_TodayEnergy_1072).ToString("N0") + " Wh";

                        //扫描优化三：一次性填入TCP的设备状态和总电量
                        connect2.RecieveAndCheck(1, 4, 53248, 9);

                        switch (Global.LanguageSet)
                        {
                            case 0:
                                invstatusvalue.Text = FunctionTable.InverterStatus(connect2.bytetovalue(connect2.recievedata, 9));
                                break;
                            case 1:
                                invstatusvalue.Text = FunctionTable.InverterStatus_CH(connect2.bytetovalue(connect2.recievedata, 9));
                                break;
                            case 4:
                                invstatusvalue.Text = FunctionTable.InverterStatus_JP(connect2.bytetovalue(connect2.recievedata, 9));
                                break;
                            default:
                                invstatusvalue.Text = FunctionTable.InverterStatus(connect2.bytetovalue(connect2.recievedata, 9));
                                break;
                        }

                        energytotalvalue.Text = ((connect2.bytetovalue(connect2.recievedata, 6) * 65536 + connect2.bytetovalue(connect2.recievedata, 5)) * Scale_Wh_LifeEnergy_53252).ToString("N0") + " Wh";

                        //扫描优化四：一次性填入三个电量流向
                        //A1：Sell功率
                        connect2.RecieveAndCheck(1, 3, 25367, 1);
                        if (connect2.bytetovalue(connect2.recievedata, 1) == 0)//GH1
                        {
                            connect2.RecieveAndCheck(1, 4, 49152, 1);
                            double ini = ((double)(connect2.bytetovalue(connect2.recievedata, 1) * Scale_W)) / 1000;
                            inv_output_val.Text = ini.ToString("f1") + " kW";
                            consumption_val.Text = "--- kW";
                            buy_val.Text = "--- kW";
                            sell_val.Text = "--- kW";
                        }
                        else
                        {
                            connect2.RecieveAndCheck(1, 4, 560, 2);
                            int r = connect2.bytetovalue(connect2.recievedata, 2) * 65536 + connect2.bytetovalue(connect2.recievedata, 1);

                            // The same sign-flag decoding as in the refresh handler; it must stay
                            // in step with it, or the first view and later refreshes would show
                            // different buy/sell values for the same device reading.
                            if ((r & 2147483648L) == 2147483648L)
                            {
                                r = ((r & max_2147483647_int) * (-1));
                            }
                            else
                            {
                                r = (r & max_2147483647_int);
                            }

                            if (r >= 0)
                            {
                                double ssell = (double)(r * Scale_W) / 1000;
                                sell_val.Text = ssell.ToString("f1") + " kW";
                                buy_val.Text = "--- kW";
                                inv_output.FontAttributes = FontAttributes.Bold;
                                inv_output_val.FontAttributes = FontAttributes.Bold;
                                consumption_label.FontAttributes = FontAttributes.None;
                                consumption_val.FontAttributes = FontAttributes.None;
                                buy.FontAttributes = FontAttributes.None;
                                buy_val.FontAttributes = FontAttributes.None;
                                sell.FontAttributes = FontAttributes.Bold;
                                sell_val.FontAttributes = FontAttributes.Bold;
                            }
                            else
                            {
                                r = r * (-1);
                                double bbuy = (double)(r * Scale_W) / 1000;
                                buy_val.Text = bbuy.ToString("f1") + " kW";
                                sell_val.Text = "--- kW";
                                inv_output.FontAttributes = FontAttributes.None;
                                inv_output_val.FontAttributes = FontAttributes.None;
                                consumption_label.FontAttributes = FontAttributes.Bold;
                                consumption_val.FontAttributes = FontAttributes.Bold;
                                buy.FontAttributes = FontAttributes.Bold;
                                buy_val.FontAttributes = FontAttributes.Bold;
                                sell.FontAttributes = FontAttributes.None;
                                sell_val.FontAttributes = FontAttributes.None;
                            }

                            //INV_Output：2101,4001，一个word数值
                            connect2.RecieveAndCheck(1, 4, 49152, 1);
                            double iini = ((double)(connect2.bytetovalue(connect2.recievedata, 1) * Scale_W)) / 1000;
                            inv_output_val.Text = iini.ToString("f1") + " kW";

                            //A3：Region of Consumption：45248，消耗功率
                            connect2.RecieveAndCheck(1, 4, 45248, 2);
                            int cc = connect2.bytetovalue(connect2.recievedata, 2) * 65536 + connect2.bytetovalue(connect2.recievedata, 1);
                            if (cc < 0)
                            {
                                cc = 0;//不显示本地负载了
                            }
                            double ccon = (double)(cc * Scale_W) / 1000;
                            consumption_val.Text = ccon.ToString("f1") + " kW";
                        }

                        #region  //HomePage Draw HomePage_Draw  
                        // HomeMaxEDay starts at 10, which gives the day chart's axis a floor of 10
                        // even when every point is lower. It only ever rises, and because HomeDraw
                        // captures it, the highest peak seen so far stays the maximum across
                        // redraws.
                        double HomeMaxEDay = 10;
                        double Homereaddata = 0;

                        // HomeEDayArea and HomeEDayModel are captured by the HomeDraw handler. The
                        // handler clears RetList and builds a new model before refilling, while
                        // the first pass fills the still-empty list once.
                        DrawModel HomeEDayArea = new DrawModel();
                        PlotModel HomeEDayModel = new PlotModel();
                        HomeEDayArea.RetList = new List<DrawModel>();
                        // Subscribed before the charts are first drawn. Unlike HomeRefresh, this
                        // handler has no try of its own, so a failed read or an invalid date
                        // throws out of the handler and both subscriptions stay registered.
                        MessagingCenter.Subscribe<MainPage, string>(this, "HomeDraw", (sender, args) =>
                        {
                            connect2.RecieveAndCheck(1, 6, 808, 0);//先调入画首页day曲线的数据
                            connect2.RecieveAndCheck(1, 4, 2176, 65);//65个数值
                            HomeEDayArea.RetList.Clear();
                            HomeEDayModel = new PlotModel();

                            // There are 65 points, i = 0 to 64, and each value is multiplied by 4
                            // and by Scale_Wh_Drawing_QuarterlyEnergy. Every fourth point gets the
                            // label i / 4 + 4, so i = 0 reads "4", i = 32 reads "12" and i = 64
                            // reads "20"; the points in between are unlabelled.
                            for (int i = 0; i <= 64; i++)
                            {
                                Homereaddata = connect2.bytetovalue(connect2.recievedata, i + 1) * 4 * Scale_Wh_Drawing_QuarterlyEnergy;
                                if (Homereaddata > HomeMaxEDay)
                                    HomeMaxEDay = Homereaddata;

                                if (i % 4 == 0)
                                    HomeEDayArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = Homereaddata, XLabel = Convert.ToString(i / 4 + 4) });
                                else
                                    HomeEDayArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = Homereaddata, XLabel = "" });
                            }

                            HomeEDayModel.Background = OxyColors.White;
                            Drawing.drawAreaPic(HomeEDayArea, HomeEDayModel, Lang_Output[6], "XValue", "XLabel", Lang_Output[5], "DataValue1", HomeMaxEDay, 4);
                            EDay.Model = HomeEDayModel;
                            EDay.WidthRequest = ScreenWidth - 5;

                            // The three values at 1033 are taken as year, month and day in that
                            // order. new DateTime throws if they do not form a valid date.
                            connect2.RecieveAndCheck(1, 4, 1033, 3);
                            thisyear = connect2.bytetovalue(connect2.recievedata, 1);
                            thismonth = connect2.bytetovalue(connect2.recievedata, 2);
                            today = connect2.bytetovalue(connect2.recievedata, 3);

                            NowDate = new DateTime(thisyear, thismonth, today);//今天
                            // The first day of the month is found by going back Day - 1 days, and
                            // the last by going one month ahead and one day back. If today is day
                            // 10 of a 30-day month, startMonth is day 1 and endMonth day 30, so
                            // the month chart gets 30 columns.
                            startMonth = NowDate.AddDays(1 - NowDate.Day);//本月第一天
                            endMonth = startMonth.AddMonths(1).AddDays(-1);//本月最后一天

                            YearPicker.Items.Clear();
                            Year20Picker.Items.Clear();//年清零

                            YearPicker.Items.Add(thisyear.ToString());
                            // In December only the current year is offered, because the previous
                            // year is added only for other months.
                            if (thismonth != 12)//不等于12月可以取到去年的12月月报
                            {
                                YearPicker.Items.Add((thisyear - 1).ToString());
                            }
                            YearPicker.SelectedIndex = 0;
                            MonthPicker.SelectedIndex = 0;
                            // Year20Picker holds the current year and the 19 before it, newest
                            // first, so index 0 is the current year.
                            for (int j = 0; j < 20; j++)
                            {
                                Year20Picker.Items.Add((thisyear - j).ToString());
                            }
                            Year20Picker.SelectedIndex = 0;

                            if (YearPicker.SelectedIndex == 0 && MonthPicker.SelectedIndex == 0)
                            {
                                DrawModel list = new DrawModel();
                                PlotModel model = new PlotModel();

                                connect2.RecieveAndCheck(1, 6, 809, 0);//先调入月报数据

                                connect2.RecieveAndCheck(1, 4, 2048, 64);

                                list.RetList = new List<DrawModel>();
                                // The chart has one column per day up to endMonth.Day. Each day up
                                // to today reads a low/high pair counted back from today: with
                                // today = 10, day 10 uses values 1 and 2 and day 1 uses values 19
                                // and 20. Days after today are drawn as 0. The 64 values read
                                // cover 32 days.
                                for (int i = 1; i <= endMonth.Day; i++)
                                {
                                    if (i <= today)
                                    {
                                        readdata = connect2.bytetovalue(connect2.recievedata, 2 * (today - i) + 2) * 65536 + connect2.bytetovalue(connect2.recievedata, 2 * (today - i) + 1);
                                        readdata = readdata * Scale_Wh_Drawing_DailyEnergy / 1000;
                                        // MaxEMonth only rises here and is not reset in this
                                        // method, so the axis maximum can stay at an earlier,
                                        // higher peak.
                                        if (readdata > MaxEMonth)
                                            MaxEMonth = readdata;

                                        // Only every fifth day (5, 10, 15 …) gets a label; the
                                        // other days get an empty string.
                                        if (i % 5 == 0)
                                            list.RetList.Add(new DrawModel { XValue = i, DataValue1 = readdata, XLabel = Convert.ToString(i) });
                                        else
                                            list.RetList.Add(new DrawModel { XValue = i, DataValue1 = readdata, XLabel = "" });
                                    }
                                    else
                                    {
                                        if (i % 5 == 0)
                                            list.RetList.Add(new DrawModel { XValue = i, DataValue1 = 0, XLabel = Convert.ToString(i) });
                                        else
                                            list.RetList.Add(new DrawModel { XValue = i, DataValue1 = 0, XLabel = "" });
                                    }
                                }

                                list.DataValue1 = 1;
                                model.Background = OxyColors.White;
                                Drawing.drawColumnPic(list, model, Lang_Output[14], "XValue", "XLabel", Lang_Output[19], "DataValue1", MaxEMonth, 1);//分界线，已包含setYmaxminstep
                                EMonth.Model = model;
                                EMonth.WidthRequest = ScreenWidth - 5;
                            }

                            Year20Picker.SelectedIndex = 0;

                            if (Year20Picker.SelectedIndex == 0)
                            {
                                DrawModel list = new DrawModel();
                                PlotModel model = new PlotModel();

                                connect2.RecieveAndCheck(1, 6, 810, 0);//先调入年报数据

                                connect2.RecieveAndCheck(1, 4, 2112, 26);//26个数值(25+一个积累)

                                list.RetList = new List<DrawModel>();
                                // There are twelve columns. Months up to thismonth are read back
                                // from the current one, so with thismonth = 3, month 3 uses values
                                // 1 and 2 and month 1 uses values 5 and 6. Later months are drawn
                                // as 0.
                                for (int i = 1; i <= 12; i++)
                                {
                                    if (i <= thismonth)
                                    {
                                        readdata = connect2.bytetovalue(connect2.recievedata, 2 * (thismonth - i) + 2) * 65536 + connect2.bytetovalue(connect2.recievedata, 2 * (thismonth - i) + 1);
                                        readdata = readdata * Scale_Wh_Drawing_MonthlyEnergy / 1000;
                                        if (readdata > MaxEYear)
                                            MaxEYear = readdata;
                                        list.RetList.Add(new DrawModel { XValue = i, DataValue1 = readdata });
                                    }
                                    else
                                    {
                                        list.RetList.Add(new DrawModel { XValue = i, DataValue1 = 0 });
                                    }
                                }

                                model.Background = OxyColors.White;
                                // XValue also serves as the label field, so every month column is
                                // labelled with its number, unlike the month chart's sparse
                                // labels.
                                Drawing.drawColumnPic(list, model, Lang_Output[9], "XValue", "XValue", Lang_Output[19], "DataValue1", MaxEYear, 1);//分界线，已包含setYmaxminstep
                                EYear.Model = model;
                                EYear.WidthRequest = ScreenWidth - 5;
                            }
                        });

                        // The first drawing of the day chart fills HomeEDayArea.RetList from
                        // empty; a later HomeDraw clears it before refilling, so points are not
                        // appended twice.
                        connect2.RecieveAndCheck(1, 6, 808, 0);//先调入画首页day曲线的数据
                        connect2.RecieveAndCheck(1, 4, 2176, 65);//65个数值

                        for (int i = 0; i <= 64; i++)
                        {
                            Homereaddata = connect2.bytetovalue(connect2.recievedata, i + 1) * 4 * Scale_Wh_Drawing_QuarterlyEnergy;
                            if (Homereaddata > HomeMaxEDay)
                                HomeMaxEDay = Homereaddata;

                            if (i % 4 == 0)
                                HomeEDayArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = Homereaddata, XLabel = Convert.ToString(i / 4 + 4) });
                            else
                                HomeEDayArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = Homereaddata, XLabel = "" });
                        }

                        HomeEDayModel.Background = OxyColors.White;
                        Drawing.drawAreaPic(HomeEDayArea, HomeEDayModel, Lang_Output[6], "XValue", "XLabel", Lang_Output[5], "DataValue1", HomeMaxEDay, 4);
                        EDay.Model = HomeEDayModel;
                        EDay.WidthRequest = ScreenWidth - 5;
                        #endregion

                        #region time of month and Year
                        // In the first pass an invalid year, month and day combination makes the
                        // DateTime constructor throw, which lands in the OFFLINE catch at the end.
                        connect2.RecieveAndCheck(1, 4, 1033, 3);
                        thisyear = connect2.bytetovalue(connect2.recievedata, 1);
                        thismonth = connect2.bytetovalue(connect2.recievedata, 2);
                        today = connect2.bytetovalue(connect2.recievedata, 3);

                        NowDate = new DateTime(thisyear, thismonth, today);//今天
                        startMonth = NowDate.AddDays(1 - NowDate.Day);//本月第一天
                        endMonth = startMonth.AddMonths(1).AddDays(-1);//本月最后一天

                        YearPicker.Items.Clear();
                        Year20Picker.Items.Clear();//年清零

                        YearPicker.Items.Add(thisyear.ToString());
                        if (thismonth != 12)//不等于12月可以取到去年的12月月报
                        {
                            YearPicker.Items.Add((thisyear - 1).ToString());
                        }
                        YearPicker.SelectedIndex = 0;
                        MonthPicker.SelectedIndex = 0;
                        for (int j = 0; j < 20; j++)
                        {
                            Year20Picker.Items.Add((thisyear - j).ToString());
                        }
                        #endregion

                        #region Emonth 月报
                        // Both indices were set to 0 just above, so this draws the current month's
                        // chart from the month data read below.
                        if (YearPicker.SelectedIndex == 0 && MonthPicker.SelectedIndex == 0)
                        {
                            DrawModel list = new DrawModel();
                            PlotModel model = new PlotModel();

                            connect2.RecieveAndCheck(1, 6, 809, 0);//先调入月报数据

                            connect2.RecieveAndCheck(1, 4, 2048, 64);

                            list.RetList = new List<DrawModel>();
                            for (int i = 1; i <= endMonth.Day; i++)
                            {
                                if (i <= today)
                                {
                                    // The low word is value 2 × (today - i) + 1 and the high word
                                    // the value after it. The pair is combined as high × 65536 +
                                    // low, then scaled by Scale_Wh_Drawing_DailyEnergy and divided
                                    // by 1000.
                                    readdata = connect2.bytetovalue(connect2.recievedata, 2 * (today - i) + 2) * 65536 + connect2.bytetovalue(connect2.recievedata, 2 * (today - i) + 1);
                                    readdata = readdata * Scale_Wh_Drawing_DailyEnergy / 1000;
                                    if (readdata > MaxEMonth)
                                        MaxEMonth = readdata;

                                    if (i % 5 == 0)
                                        list.RetList.Add(new DrawModel { XValue = i, DataValue1 = readdata, XLabel = Convert.ToString(i) });
                                    else
                                        list.RetList.Add(new DrawModel { XValue = i, DataValue1 = readdata, XLabel = "" });
                                }
                                else
                                {
                                    if (i % 5 == 0)
                                        list.RetList.Add(new DrawModel { XValue = i, DataValue1 = 0, XLabel = Convert.ToString(i) });
                                    else
                                        list.RetList.Add(new DrawModel { XValue = i, DataValue1 = 0, XLabel = "" });
                                }
                            }

                            list.DataValue1 = 1;
                            model.Background = OxyColors.White;
                            Drawing.drawColumnPic(list, model, Lang_Output[14], "XValue", "XLabel", Lang_Output[19], "DataValue1", MaxEMonth, 1);//分界线，已包含setYmaxminstep
                            EMonth.Model = model;
                            EMonth.WidthRequest = ScreenWidth - 5;
                        }
                        #endregion

                        #region Eyear
                        // The items were rebuilt above, but no selection has been set yet in this
                        // pass; index 0 is the current year.
                        Year20Picker.SelectedIndex = 0;

                        if (Year20Picker.SelectedIndex == 0)
                        {
                            DrawModel list = new DrawModel();
                            PlotModel model = new PlotModel();

                            connect2.RecieveAndCheck(1, 6, 810, 0);//先调入年报数据

                            connect2.RecieveAndCheck(1, 4, 2112, 26);//26个数值(25+一个积累)

                            list.RetList = new List<DrawModel>();
                            for (int i = 1; i <= 12; i++)
                            {
                                if (i <= thismonth)
                                {
                                    // The month total is built the same way as the daily values,
                                    // scaled by Scale_Wh_Drawing_MonthlyEnergy and divided by
                                    // 1000; MaxEYear keeps its highest value across calls, like
                                    // MaxEMonth.
                                    readdata = connect2.bytetovalue(connect2.recievedata, 2 * (thismonth - i) + 2) * 65536 + connect2.bytetovalue(connect2.recievedata, 2 * (thismonth - i) + 1);
                                    readdata = readdata * Scale_Wh_Drawing_MonthlyEnergy / 1000;
                                    if (readdata > MaxEYear)
                                        MaxEYear = readdata;
                                    list.RetList.Add(new DrawModel { XValue = i, DataValue1 = readdata });
                                }
                                else
                                {
                                    list.RetList.Add(new DrawModel { XValue = i, DataValue1 = 0 });
                                }
                            }

                            model.Background = OxyColors.White;
                            Drawing.drawColumnPic(list, model, Lang_Output[9], "XValue", "XValue", Lang_Output[19], "DataValue1", MaxEYear, 1);//分界线，已包含setYmaxminstep
                            EYear.Model = model;
                            EYear.WidthRequest = ScreenWidth - 5;
                        }
                        #endregion
                    }
                    catch (Exception)
                    {
                        // Any exception in the first pass, including an invalid date or a failed
                        // read, marks the page OFFLINE and removes the handlers registered above.
                        // MainPage's later messages then no longer reach this page, and
                        // Global.firstopen is cleared whether or not anything was shown.
                        if (Global.firstopen)
                            Global.firstopen = false;
                        Global.Refresh.Text = "OFFLINE";
                        MessagingCenter.Unsubscribe<MainPage, string>(this, "HomeRefresh");
                        MessagingCenter.Unsubscribe<MainPage, string>(this, "HomeDraw");
                    }
                }
            }
        }
    }
}
