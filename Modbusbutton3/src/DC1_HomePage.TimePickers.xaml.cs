/*
 * Switches the energy section of DC1_HomePage between day, month, year and 20-year views, and
 * draws the year and 20-year column charts from data fetched with PostRequest_Energy_Info. Two
 * index-changed handlers run the same view switch; one reads TimeSelectPicker and the other
 * TimePicker. The 20-year branch and Year20Picker's handler build a DrawModel list, hand it to
 * Drawing.drawColumnPic with a new OxyPlot PlotModel, and put that model on the E20Year or EYear
 * chart. They share the page fields thisyear, thismonth, MaxEYear, E_data, ScreenWidth and
 * Lang_Output.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
	public partial class DC1_HomePage : ContentPage
	{
        /// <summary>
        /// Runs when TimeSelectPicker changes: index 0 shows the day controls, 1 the month
        /// controls, 2 the year controls and 3 fetches and draws the 20-year chart. Any other
        /// index, such as -1, changes nothing. Being async void, it relies on its own try/catch,
        /// because an exception escaping it could not be caught by the caller.
        /// </summary>
        async void TimePicker_SelectedIndexChangedAsync(object sender, EventArgs e)
        {
            try
            {
                // Each branch sets all eleven controls, so nothing shown for an earlier selection
                // stays visible after switching.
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

                    // The "20y" request passes "0" for its three other arguments; the reply's
                    // energy array is read at indexes 0 to 20, so it needs at least 21 entries or
                    // the catch below is reached.
                    Energy_Info E_data = await PostRequest_Energy_Info("20y", "0", "0", "0");

                    DrawModel draw = new DrawModel();
                    OxyPlot.PlotModel center1 = new OxyPlot.PlotModel();
                    draw.RetList = new List<DrawModel>();
                    draw.RetList.Clear();
                    int MaxEYear = 0;
                    // Element 0 holds the current year, kept in the thisyear field; elements 1 to
                    // 20 hold the yearly totals, newest first.
                    thisyear = E_data.energy[0];
                    // The plotting index 21-i reverses the newest-first data into oldest-first
                    // bars. If energy[0] is Y, i=1 plots energy[20] at Y-19 and i=20 plots
                    // energy[1] at Y. The maximum is read from energy[i], but both indexes cover
                    // elements 1 to 20, so it matches the plotted values.
                    for (int i = 1; i <= 20; ++i)
                    {

                        if (E_data.energy[i] > MaxEYear)
                            MaxEYear = E_data.energy[i];
                        // Only every fourth bar gets a label, to keep the axis readable: i=4, 8,
                        // 12, 16 and 20 give Y-16, Y-12, Y-8, Y-4 and Y; the others get a single
                        // space.
                        if (i % 4 == 0)
                        {
                            draw.RetList.Add(new DrawModel { XValue = thisyear - 20 + i, DataValue1 = E_data.energy[20 - (i - 1)], XLabel = Convert.ToString(thisyear - 20 + i) });
                        }
                        else
                        {
                            draw.RetList.Add(new DrawModel { XValue = thisyear - 20 + i, DataValue1 = E_data.energy[20 - (i - 1)], XLabel = " " });
                        }

                    }
                    center1.Background = OxyPlot.OxyColors.White;
                    // MaxEYear starts at 0 here, unlike the year chart's floor of 10, so it is the
                    // largest of the twenty totals.
                    Drawing.drawColumnPic(draw, center1, Lang_Output[10], "XValue", "XLabel", Lang_Output[15], "DataValue1", MaxEYear, 1);
                    E20Year.Model = center1;
                    E20Year.WidthRequest = ScreenWidth-5;
                }
            }
            catch (Exception)
            {
                // Any failure in this handler, such as a failed request or a short energy array,
                // is swallowed; the only effect is clearing Global.firstopen.
                if (Global.firstopen)
                {
                    Global.firstopen = false;
                }
            }
        }
        
		/// <summary>
		/// Same view switching and 20-year drawing as TimePicker_SelectedIndexChangedAsync, but
		/// driven by TimePicker's selection instead of TimeSelectPicker's.
		/// </summary>
		async void TimePicker_SelectedIndexChangedAsync20Year(object sender, EventArgs e)
		{
			try
			{
				if (TimePicker.SelectedIndex == 0)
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
				else if (TimePicker.SelectedIndex == 1)
				{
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
				else if (TimePicker.SelectedIndex == 2)
				{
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
				else if (TimePicker.SelectedIndex == 3)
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

					// As in the other handler: element 0 is the current year, and elements 1 to 20
					// are plotted in reverse so the oldest year comes first.
					Energy_Info E_data = await PostRequest_Energy_Info("20y", "0", "0", "0");

					DrawModel draw = new DrawModel();
					OxyPlot.PlotModel center1 = new OxyPlot.PlotModel();
					draw.RetList = new List<DrawModel>();
					draw.RetList.Clear();
					int MaxEYear = 0;
					thisyear = E_data.energy[0];
					for (int i = 1; i <= 20; ++i)
					{
						
						if (E_data.energy[i] > MaxEYear)
							MaxEYear = E_data.energy[i];
						if (i %4==0)
						{
							draw.RetList.Add(new DrawModel { XValue = thisyear-20+i, DataValue1 = E_data.energy[20-(i-1)],  XLabel = Convert.ToString(thisyear - 20 + i) });
						}
						else
						{
							draw.RetList.Add(new DrawModel { XValue =  thisyear-20 + i, DataValue1 = E_data.energy[20 - (i - 1)], XLabel = " " });
						}
						
					}
					center1.Background = OxyPlot.OxyColors.White;
					Drawing.drawColumnPic(draw, center1, Lang_Output[10], "XValue", "XLabel", Lang_Output[15], "DataValue1", MaxEYear, 1);
                    E20Year.Model = center1;
                    E20Year.WidthRequest = ScreenWidth-5;
				}
			}
			catch (Exception)
			{
				if (Global.firstopen)
				{
					Global.firstopen = false;
				}
			}
		}
        /// <summary>
        /// Redraws the monthly chart for the year chosen in Year20Picker, and only when
        /// Global.Main_Entry is 1. The reply is also stored in the E_data field, so other code on
        /// the page sees the last fetched year.
        /// </summary>
        async void Year20Picker_SelectedIndexChangedAsync(object sender, EventArgs e)
        {
            try
            {
                // Index 0 is treated as the year in progress: only months up to thismonth are
                // plotted from the data, and the rest are drawn as zero.
                if (Global.Main_Entry == 1 && Year20Picker.SelectedIndex == 0)
                {
                    DrawModel draw = new DrawModel();
                    OxyPlot.PlotModel center1 = new OxyPlot.PlotModel();
                    // MaxEYear starts at 10, so the value passed as the chart maximum is never
                    // below 10, even when every monthly total is smaller.
                    MaxEYear = 10;
                    // This branch passes empty strings for the last two arguments, while the other
                    // branch passes "0".
                    Energy_Info E_data = await PostRequest_Energy_Info("year",Year20Picker.Items[Year20Picker.SelectedIndex],"","");
                    this.E_data = E_data;
                    draw.RetList = new List<DrawModel>();
                    for (int i = 1; i <= 12; ++i)
                    {
                        // Example: with thismonth 4, bars 1 to 4 use energy[0] to energy[3], and
                        // bars 5 to 12 are added with 0.0 so the axis still shows all twelve
                        // months.
                        if (i <= thismonth)
                        {
                            readdata = connect.bytetovalue(connect.recievedata, 2 * (thismonth - i) + 2) * 65536 + connect.bytetovalue(connect.recievedata, 2 * (thismonth - i) + 1);
                            readdata = readdata / 1000.0;
                            if (E_data.energy[i-1] > MaxEYear)
                                MaxEYear = E_data.energy[i-1] ;
                            // Month i is read from energy[i-1]; month data is zero-based, unlike
                            // the 20-year reply, which keeps the year in element 0.
                            draw.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i-1] });
                        }
                        else
                        {
                            draw.RetList.Add(new DrawModel { XValue = i, DataValue1 = 0.0 });
                        }
                    }
                    center1.Background = OxyPlot.OxyColors.White;
                    // Both x-field arguments are "XValue", so the month numbers 1 to 12 serve as
                    // their own labels.
                    Drawing.drawColumnPic(draw, center1, Lang_Output[9], "XValue", "XValue", Lang_Output[15], "DataValue1", MaxEYear, 1);
                    EYear.Model = center1;
                    EYear.WidthRequest = ScreenWidth-5;
                    draw = null;
                    center1 = null;
                }
                else if (Global.Main_Entry == 1 && Year20Picker.SelectedIndex > 0)
                {
   
                    DrawModel draw = new DrawModel();
                    OxyPlot.PlotModel center1 = new OxyPlot.PlotModel();
                    // A past year: all twelve months are plotted from energy[0] to energy[11], so
                    // the reply must hold at least twelve values.
                    Energy_Info E_data = await PostRequest_Energy_Info("year", Year20Picker.Items[Year20Picker.SelectedIndex],"0","0");
                    this.E_data = E_data;
                    MaxEYear = 10;
                    draw.RetList = new List<DrawModel>();
                    for (int i = 1; i <= 12; ++i)
                    {
                        readdata = connect.bytetovalue(connect.recievedata, 2 * (12 - i) + 2) * 65536 + connect.bytetovalue(connect.recievedata, 2 * (12 - i) + 1);
                        readdata = readdata / 1000.0;
                        if (E_data.energy[i-1] > MaxEYear)
                            MaxEYear = E_data.energy[i-1] ;
                        draw.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i-1] });
                    }
                    center1.Background = OxyPlot.OxyColors.White;
                    Drawing.drawColumnPic(draw, center1, Lang_Output[9], "XValue", "XValue", Lang_Output[15], "DataValue1", MaxEYear, 1);
                    EYear.Model = center1;
                    EYear.WidthRequest = ScreenWidth-5;
                    draw = null;
                    center1 = null;
                }
            }
            catch (Exception)
            {
                // Besides clearing Global.firstopen, a failure here unsubscribes this page from
                // the "EnergyRefresh" and "EnergyDraw" messages from DC1_MainPage, so the page
                // stops receiving them until it subscribes again.
                if (Global.firstopen)
                {
                    Global.firstopen = false;
                }
                MessagingCenter.Unsubscribe<DC1_MainPage, string>(this, "EnergyRefresh");
                MessagingCenter.Unsubscribe<DC1_MainPage, string>(this, "EnergyDraw");
            }
        }
    }
}
