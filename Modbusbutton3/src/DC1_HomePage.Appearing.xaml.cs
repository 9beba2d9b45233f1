/*
 * Loads the DC1 home screen each time the page appears. A guard first rejects re-entry and other
 * modes, and a device selection popup may be shown. It then posts a fetchmeterdata request to
 * Global.DC1_IP and reads energy, power and meter values over Modbus to fill the live labels. Next
 * it requests daily, monthly and yearly energy series and builds OxyPlot charts from them.
 * Connection type 10 shows "---" for every live value and disables the date pickers instead of
 * drawing charts. On success it subscribes once to the HomeRefresh and HomeDraw messages from
 * DC1_MainPage; a failure in the Modbus or chart stage unsubscribes both and clears their flags so
 * a later pass can subscribe again.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Newtonsoft.Json;
using XLabs.Forms.Controls;
using System.Threading.Tasks;
using Plugin.Settings;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Series;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

namespace Modbusbutton3
{
    public partial class DC1_HomePage : ContentPage
    {
	    /// <summary>
	    /// Static, so it is shared by every instance of the page; it is true while a load runs, so
	    /// an appearance that arrives during one of the awaits below returns at once.
	    /// </summary>
	    public static bool Is_OnAppearing = false;
        protected async override void OnAppearing()
        {
        	// Skips the whole load while switching to cloud, when Main_Entry is not 1, while
        	// Switch_To_Inv_DC1 is 1, while a load is already running, or while the device
        	// selection popup is open.
        	if ((Global.Switching_To_Cloud == true) || (Global.Main_Entry != 1) ||
                Is_OnAppearing || (Global.Switch_To_Inv_DC1 == 1) || WiFi_Control_Center.Is_Selecting_Device == true)
            {
                return;
            }

            // Set before the first await so that any overlapping call sees it and leaves.
            Is_OnAppearing = true;

            Check_Language_Array();

            Global.Enter_From_Registeration = false;
            Global.Enter_From_QuickSetting = false;
            Global.Is_Jumped = false;


            // A non-zero result opens WiFi_Control_Center with Scan_Target 1 and polls once a
            // second, so loading continues only after the popup has cleared Is_Selecting_Device.
            if ((await test_inverter()) != 0)
            {
                WiFi_Control_Center.Scan_Target = 1;
                await Navigation.PushPopupAsync(new WiFi_Control_Center());
                // Waiting for device selecting
                while (WiFi_Control_Center.Is_Selecting_Device == true)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
            }

            // The overlay stays up until the end of the second try block or its catch.
            overlay.IsVisible = true;
            overlay_text.Text = "LOADING...";
            overlay_text.HorizontalOptions = LayoutOptions.Center;
            loading.IsRunning = true;
            // Hides every chart and picker; only the day chart and its pickers are shown again
            // once data has loaded.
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
            TimeSelectPicker.SelectedIndex = 0;

            // Errors here are swallowed, so a failed meter request leaves Global.meter_ONOFF at
            // its previous value and the Modbus reads below still run.
            try
            {
                await First_HomePage_Initial();
                Meter_Info meter_data;
                meter_data = await PostRequest_Send_Data(Global.DC1_IP, "fetchmeterdata");
                Meter_data = meter_data;
                // Flag 0 blanks the meter-derived values here, and they are blanked again after
                // the Modbus reads. Any flag other than 0 or 1 leaves meter_ONOFF unchanged.
                if (Meter_data.MeterDataFlag == 0)
                {

                    Global.meter_ONOFF = 0;
                    electotal.IsVisible = false;
                    electotalvalue.IsVisible = false;

                    consumption_val.Text = "---";
                    sell_val.Text = "---";
                    buy_val.Text = "---";

                }
                else if (Meter_data.MeterDataFlag == 1)
                {

                    Global.meter_ONOFF = 1;

                }

            }
            catch { }




            // Any exception from a Modbus read or chart request jumps to the catch, and later
            // labels keep whatever they showed before.
            try
            {
            	Update_Grid_Lock_List();

                Modbus con = new Modbus();
                Connection_Type = Get_Connection_Type();
                
                con.RecieveAndCheckd(1, 3, 200, 2); //total energy H L

                // Index 2 of recievedata is the high 16-bit word and index 1 the low one, scaled
                // by 0.1; e.g. high 1 and low 500 give (65536 + 500) * 0.1 = 6603.6 kWh.
                double DC1_Total_Energy = ((double)con.TCP_bytetovalue(con.recievedata, 2) * 65536 + (double)con.TCP_bytetovalue(con.recievedata, 1)) * 0.1;

                // Values are read for every connection type; type 10 only changes what is
                // displayed.
                if (Connection_Type == 10)
                {
                    energytotalvalue.Text = "---";
                }
                else
                {
                    energytotalvalue.Text = DC1_Total_Energy.ToString() + " kWh";                    
                }
                

                con.RecieveAndCheckd(1, 3, 204, 2); //total power H L

                double DC1_Total_Power = ((double)con.TCP_bytetovalue(con.recievedata, 2) * 65536 + (double)con.TCP_bytetovalue(con.recievedata, 1)) * 0.1;
                if (Connection_Type == 10)
                {
                    powertotalvalue.Text = "---";
                }
                else
                {
                    powertotalvalue.Text = DC1_Total_Power.ToString() + " kW";
                }


                // Reads address 204 again, the same pair as total power, so inverter output shows
                // the same figure as total power.
                con.RecieveAndCheckd(1, 3, 204, 2); //total production

                var raw_Total_Production = (con.TCP_bytetovalue(con.recievedata, 2) * 65536 + con.TCP_bytetovalue(con.recievedata, 1));
                // Multiplying by 100 puts production in the units of the meter total, which is
                // shown in kW after scaling by 0.001. For example, a combined value of 50 gives
                // 5.0 kW below and 5000 here, directly comparable with a meter total of 5000.
                raw_Total_Production = raw_Total_Production * 100;
				double totalproduction = ((double)con.TCP_bytetovalue(con.recievedata, 2) * 65536 + (double)con.TCP_bytetovalue(con.recievedata, 1)) * 0.1;
                if (Connection_Type == 10)
                {
                    productvalue.Text = "---";
                    inv_output_val.Text = "---";
                }
                else
                {
                    inv_output_val.Text = totalproduction.ToString("f1") + " kW";

                }
                
                con.RecieveAndCheckd(1, 3, 20619, 2); //total meter power H
                long metertotalpower_tempu = ((long)con.TCP_bytetovalue(con.recievedata, 2) * 65536 + (long)con.TCP_bytetovalue(con.recievedata, 1));
                // Meter values are sign-magnitude: bit 31 is the sign and the low 31 bits the
                // size, so 0x80000064 becomes -100 while 0x00000064 stays 100.
                if ((metertotalpower_tempu & 0x80000000) == 0x80000000) metertotalpower_tempu = (metertotalpower_tempu & 0x7fffffff) * -1; //negative flag
                else metertotalpower_tempu = metertotalpower_tempu & 0x7fffffff;
                con.RecieveAndCheckd(1, 3, 20621, 2); //total meter power L
                long metertotalpower_tempw = ((long)con.TCP_bytetovalue(con.recievedata, 2) * 65536 + (long)con.TCP_bytetovalue(con.recievedata, 1));
                if ((metertotalpower_tempw & 0x80000000) == 0x80000000) metertotalpower_tempw = (metertotalpower_tempw & 0x7fffffff) * -1; //negative flag
                else metertotalpower_tempw = metertotalpower_tempw & 0x7fffffff;

                con.RecieveAndCheckd(1, 3, 20623, 2); //total meter power L
                long metertotalpower_tempv = ((long)con.TCP_bytetovalue(con.recievedata, 2) * 65536 + (long)con.TCP_bytetovalue(con.recievedata, 1));
                if ((metertotalpower_tempv & 0x80000000) == 0x80000000) metertotalpower_tempv = (metertotalpower_tempv & 0x7fffffff) * -1; //negative flag
                else metertotalpower_tempv = metertotalpower_tempv & 0x7fffffff;
                
                // The three signed readings are summed; a total of zero or more goes to the
                // selling branch and a negative total to the buying branch.
                long totalmeterpower = metertotalpower_tempu + metertotalpower_tempw
                                    + metertotalpower_tempv ;
                                    

                if (Connection_Type == 10)
                {
                    sell_val.Text = "---";
                    buy_val.Text = "---";
                    consumption_val.Text = "---";
                }
                else if (totalmeterpower >= 0)
                {
                    // If the meter total exceeds production, the inverter output is shown as sold
                    // and consumption as zero. Otherwise, e.g. production 5000 (5.0 kW) and meter
                    // 2000 give sell 2.0 kW and consumption 5.0 - 2.0 = 3.0 kW.
                    if ((raw_Total_Production - totalmeterpower) < 0)
                    {
                        sell_val.Text = inv_output_val.Text;
                        buy_val.Text = "0 kW";
                        consumption_val.Text = "0 kW";
                    }
                    else
                    {
                        sell_val.Text = (((double)totalmeterpower * 0.001).ToString("f1") + " kW");
                        buy_val.Text = "0 kW";
                        consumption_val.Text = (totalproduction - ((double)totalmeterpower * 0.001)).ToString("f1") + " kW";
                    }
                }
                else
                {
                    // The magnitude of a negative total is shown as bought and added to
                    // production; e.g. 5.0 kW production with a meter total of -1500 gives buy 1.5
                    // kW and consumption 6.5 kW.
                    totalmeterpower = totalmeterpower * -1;
                    buy_val.Text = (((double)totalmeterpower * 0.001).ToString("f1") + " kW");
                    sell_val.Text = "0 kW";
                    consumption_val.Text = ((double)totalproduction + ((double)totalmeterpower * 0.001)).ToString("f1") + " kW";
                }

                // Applied after the computation, so a page with no meter shows dashes even though
                // the meter reads above ran.
                if (Global.meter_ONOFF == 0)
                {

                    electotal.IsVisible = false;
                    electotalvalue.IsVisible = false;

                    consumption_val.Text = "---";
                    sell_val.Text = "---";
                    buy_val.Text = "---";
                }

                con.RecieveAndCheckd(1, 3, 202, 2); // day power

                // Same high and low word layout and 0.1 scale as total energy.
                double DC1_Today_Energy = ((double)con.TCP_bytetovalue(con.recievedata, 2) * 65536 + (double)con.TCP_bytetovalue(con.recievedata, 1)) * 0.1;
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
                    int Lang = Global.LanguageSet;

                    // Starting at 10 keeps the y-axis maximum at 10 or more even on a day with
                    // only small or zero values.
                    double ymax = 10;

                    DrawModel list_model = new DrawModel();
                    PlotModel dmodel = new PlotModel();
                    list_model.RetList = new List<DrawModel>();


                    // Waits one second before the next request.
                    await Task.Delay(1000);


                    // Uses the page fields thisyear, thismonth and today; the result is kept in
                    // E_data, which the scaling below changes in place.
                    Energy_Info e_data = await PostRequest_Energy_Info("daily", thisyear.ToString(), thismonth.ToString(), today.ToString());
                    E_data = e_data;

                    Test_Day_Draw_Data();

                    // Every 24th of the 288 points gets an hour label, two hours apart; e.g. index
                    // 48 gives 48 / 24 * 2 = 4.
                    if (E_data.energy.Count == 288)
                    {
                        for (int readcount = 0; readcount <= 287; readcount++)
                        {
                            if (E_data.energy[readcount] > ymax)
                            {
                                ymax = E_data.energy[readcount];
                            }

                            if (readcount % 24 == 0 && readcount < 287)
                            {
                                list_model.RetList.Add(new DrawModel() { XValue = readcount, DataValue1 = E_data.energy[readcount], XLabel = Convert.ToString(readcount / 24 * 2) });
                            }
                            else
                            {
                                list_model.RetList.Add(new DrawModel() { XValue = readcount, DataValue1 = E_data.energy[readcount], XLabel = "" });
                            }
                        }

                        dmodel.Background = OxyColors.White;
                        Drawing.drawAreaPic(list_model, dmodel, Lang_Output[6], "XValue", "XLabel", Lang_Output[5], "DataValue1", ymax, 24);
                        EDay.Model = dmodel;
                        EDay.WidthRequest = ScreenWidth - 5;
                    }
                    else
                    {
                        // Any other length has every entry multiplied by 4 in place. Only the
                        // first 24 are then plotted, labelled 0 to 23, so fewer than 24 entries
                        // throws and ends in the catch.
                        for (int readcount = 0; readcount < E_data.energy.Count; readcount++)
                        {
                            E_data.energy[readcount] = E_data.energy[readcount] * 4;
                        }

                        for (int readcount = 0; readcount <= 23; readcount++)
                        {
                            if (E_data.energy[readcount] > ymax)
                            {
                                ymax = E_data.energy[readcount];
                            }

                            if (readcount % 1 == 0)
                            {
                                list_model.RetList.Add(new DrawModel() { XValue = readcount, DataValue1 = E_data.energy[readcount], XLabel = Convert.ToString(readcount) });
                            }
                            else
                            {
                                list_model.RetList.Add(new DrawModel() { XValue = readcount, DataValue1 = E_data.energy[readcount], XLabel = "" });
                            }
                        }

                        dmodel.Background = OxyColors.White;
                        Drawing.drawAreaPic(list_model, dmodel, Lang_Output[6], "XValue", "XLabel", Lang_Output[5], "DataValue1", ymax, 2);
                    }

                    EDay.Model = dmodel;
                    EDay.WidthRequest = ScreenWidth - 5;

                    // Only the day chart becomes visible; the month and year charts are built
                    // below but stay hidden.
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

                    Energy_Info  em_data = await PostRequest_Energy_Info("month", thisyear.ToString(), thismonth.ToString(), "0");

                    // startMonth moves back to the first of the month, e.g. day 17 goes back 16
                    // days. endMonth is the day before the next month's first, so endMonth.Day is
                    // the month length, e.g. 28 or 29 for February.
                    NowDate = new DateTime(thisyear, thismonth, today);
                    startMonth = NowDate.AddDays(1 - NowDate.Day);
                    endMonth = startMonth.AddMonths(1).AddDays(-1);
                    DrawModel list_month = new DrawModel();
                    PlotModel pmodel_month = new PlotModel();
                    list_month.RetList = new List<DrawModel>();
                    // Days up to today take em_data.energy[day - 1], so the series needs at least
                    // today entries. Later days are plotted as zero, and every fifth day gets a
                    // label.
                    for (int readday = 1; readday <= endMonth.Day; readday++)
                    {
                        if (readday <= today)
                        {
                            readdata = readdata / 1000;
                            // MaxEMonth is only raised here and not reset, so it keeps the largest
                            // value from earlier loads as the axis limit.
                            if (em_data.energy[readday - 1] > MaxEMonth)
                                MaxEMonth = em_data.energy[readday - 1];

                            if (readday % 5 == 0)
                                list_month.RetList.Add(new DrawModel() { XValue = readday, DataValue1 = em_data.energy[readday-1], XLabel = Convert.ToString(readday) });
                            else
                                list_month.RetList.Add(new DrawModel() { XValue = readday, DataValue1 = em_data.energy[readday-1], XLabel = "" });
                        }
                        else
                        {
                            if (readday % 5 == 0)
                                list_month.RetList.Add(new DrawModel() { XValue = readday, DataValue1 = 0, XLabel = Convert.ToString(readday) });
                            else
                                list_month.RetList.Add(new DrawModel() { XValue = readday, DataValue1 = 0, XLabel = "" });
                        }
                    }
                    list_month.DataValue1 = 1;

                    pmodel_month.Background = OxyColors.White;
                    Drawing.drawColumnPic(list_month, pmodel_month, Lang_Output[14], "XValue", "XLabel", Lang_Output[15], "DataValue1", MaxEMonth, 1);
                    EMonth.Model = pmodel_month;
                    EMonth.WidthRequest = ScreenWidth - 5;
                    
                    await Task.Delay(1000);

                    Energy_Info ey_data = await PostRequest_Energy_Info("year", thisyear.ToString(), "0", "0");

                    // Forcing index 0 makes the block below build the twelve-month chart for
                    // thisyear.
                    Year20Picker.SelectedIndex = 0;
                    if (Year20Picker.SelectedIndex == 0)
                    {
                        DrawModel list_year = new DrawModel();
                        PlotModel pmodel_year = new PlotModel();
                        list_year.RetList = new List<DrawModel>();
                        // Months up to thismonth come from ey_data and later months are zero;
                        // XValue is also passed as the label field, so the axis shows the month
                        // numbers 1 to 12.
                        for (int readmonth = 1; readmonth <= 12; readmonth++)
                        {
                            if (readmonth <= thismonth)
                            {
                                readdata = readdata / 1000;
                                if (ey_data.energy[readmonth - 1] > MaxEYear)
                                    MaxEYear = ey_data.energy[readmonth - 1];
                                list_year.RetList.Add(new DrawModel() { XValue = readmonth, DataValue1 = ey_data.energy[readmonth-1] });
                            }
                            else
                            {
                                list_year.RetList.Add(new DrawModel() { XValue = readmonth, DataValue1 = 0 });
                            }
                        }
                        pmodel_year.Background = OxyColors.White;
                        Drawing.drawColumnPic(list_year, pmodel_year, Lang_Output[9], "XValue", "XValue", Lang_Output[15], "DataValue1", MaxEYear, 1);
                        EYear.Model = pmodel_year;
                        EYear.WidthRequest = ScreenWidth - 5;

                    }

                }
                else
                {
                    // With connection type 10 no charts were built, so date selection is turned
                    // off.
                    TimeSelectPicker.IsEnabled = false;
                    YearPicker.IsEnabled = false;
                    MonthPicker.IsEnabled = false;
                    DayPicker.IsEnabled = false;
                }



                // The flags live in Global, so each message is subscribed at most once across
                // loads until the catch below clears them.
                if (!Global.Is_Subscribe_Home)
                {
                    MessagingCenter.Subscribe<DC1_MainPage, string>(this, "HomeRefresh", (sender, arg) =>
                    {
                        Home_Refresh();
                    });
                    Global.Is_Subscribe_Home = true;
                }

                if (!Global.Is_Subscribe_Home_Draw)
                {
                    Global.Is_Subscribe_Home_Draw = true;
                    // HomeDraw redraws through refresh_data, while HomeRefresh above calls
                    // Home_Refresh.
                    MessagingCenter.Subscribe<DC1_MainPage, string>(this, "HomeDraw", async (sender, arg) =>
                    {
                        refresh_data();
                    });
                    Global.Is_Subscribe_Home_Draw = true;

                }

                overlay.IsVisible = false;
                loading.IsRunning = false;
            }
            catch (Exception e)
            {

                // A failed load also ends the first-open state.
                if (Global.firstopen == true)
                {
                    Global.firstopen = false;
                }

                MessagingCenter.Unsubscribe<DC1_MainPage, string>(this, "HomeRefresh");
                MessagingCenter.Unsubscribe<DC1_MainPage, string>(this, "HomeDraw");
                // Cleared so the next successful load subscribes HomeRefresh and HomeDraw again.
                Global.Is_Subscribe_Home = false;
                Global.Is_Subscribe_Home_Draw = false;

                overlay.IsVisible = false;
                loading.IsRunning = false;
            }

            // Cleared after both try blocks so the next appearance can run a full load again.
            Is_OnAppearing = false;
        }

    }
}
