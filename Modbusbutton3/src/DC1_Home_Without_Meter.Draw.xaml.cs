/*
 * Builds the energy charts on the home page from the period chosen in TimePicker. RefreshEnergy
 * shows and hides the pickers and charts for each period, and draws the twenty-year chart itself.
 * RefreshDayEnergy draws the twelve-month chart for the year chosen in Year20Picker. Both await
 * PostRequest_Energy_Info, turn the returned energy array into a DrawModel list, and pass it to
 * Drawing.drawColumnPic. Home_Draw sends each TimePicker index to the matching routine.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Net.Http;
using Newtonsoft.Json;
using OxyPlot;
using OxyPlot.Xamarin.Forms;

namespace Modbusbutton3
{
	public partial class DC1_Home_Without_Meter : ContentPage
	{
		/// <summary>
		/// Indexes 0 to 2 only change visibility here, and their charts are drawn by other
		/// routines; index 3 also fetches and draws the twenty-year chart.
		/// </summary>
		async void RefreshEnergy()
		{
			try
			{
				// Index 0 shows the day chart together with the year, month and day pickers.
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
					// Asks for the "20y" series and passes "0" for the year, month and day
					// arguments.
					Energy_Info E_Year = await PostRequest_Energy_Info("20y", "0", "0", "0");
					DrawModel RetThis = new DrawModel();
					PlotModel model = new PlotModel();
					RetThis.RetList = new List<DrawModel>();
					RetThis.RetList.Clear();
					// The maximum starts at 0 and scans energy[1..20], which are the same entries
					// that get plotted, so it is the tallest column.
					int maxvalue = 0;
					// energy[0] holds the current year; entries 1 to 20 hold yearly totals with
					// the newest first.
					thisyear = E_Year.energy[0];
					for (int i = 1; i <= 20; i++)
					{
						if (E_Year.energy[i] > maxvalue)
						{
							maxvalue = E_Year.energy[i];
						}
						// Only every fourth column gets a year label (i = 4, 8, …, 20) so the axis
						// stays readable; the other columns get a blank label.
						if (i % 4 == 0)
						{
							// The index runs in reverse, so with thisyear = Y, i = 1 gives year
							// Y-19 with energy[20] and i = 20 gives year Y with energy[1].
							RetThis.RetList.Add(new DrawModel() { XValue = (thisyear - 20 + i), DataValue1 = (E_Year.energy[20 - (i - 1)]), XLabel = Convert.ToString(thisyear - 20 + i) });
						}
						else
						{
							RetThis.RetList.Add(new DrawModel() { XValue = (thisyear - 20 + i), DataValue1 = (E_Year.energy[20 - (i - 1)]), XLabel = " " });
						}
					}
					model.Background = OxyColors.White;
					Drawing.drawColumnPic(RetThis, model, Lang_Output[10], "XValue", "XLabel", Lang_Output[15], "DataValue1", maxvalue, 1);
					E20Year.Model = model;
					E20Year.WidthRequest = ScreenWidth - 5;

				}


			}
			catch (Exception ex)
			{
				// Errors are swallowed here; the only effect is to clear the first-open flag.
				if (Global.firstopen == true)
				{
					Global.firstopen = false;
				}
			}
		}


		async void RefreshDayEnergy()
		{
			try
			{
				// Nothing is drawn unless Main_Entry is 1.
				if (Global.Main_Entry == 1)
				{
					if (Year20Picker.SelectedIndex == 0)
					{
						DrawModel Rs = new DrawModel();
						PlotModel model = new PlotModel();
						// The y-axis maximum starts at 10, so an all-low year still gets a scale
						// of at least 10.
						MaxEYear = 10;
						// For index 0, empty strings are sent for month and day, while the other
						// branch sends "0".
						Energy_Info E_year = await PostRequest_Energy_Info("year", Year20Picker.Items[Year20Picker.SelectedIndex], "", "");
						E_data = E_year;
						Rs.RetList = new List<DrawModel>();
						for (int i = 1; i <= 12; i++)
						{
							// Months after thismonth are plotted as zero, so unfinished months
							// show no bar.
							if (i <= thismonth)
							{
								readdata = connect.bytetovalue(connect.recievedata, (thismonth - i) * 2 + 2) * 65536 + connect.bytetovalue(connect.recievedata, (thismonth - i) * 2 + 1);
								readdata = readdata / 1000.0;
								if (E_data.energy[i - 1] > MaxEYear)
								{
									MaxEYear = E_data.energy[i - 1];
								}
								Rs.RetList.Add(new DrawModel() { XValue = i, DataValue1 = (E_data.energy[i - 1]) });
							}
							else
							{
								Rs.RetList.Add(new DrawModel() { XValue = i, DataValue1 = 0 });
							}
						}
						model.Background = OxyColors.White;
						// XValue serves as both position and label, so the columns are labelled 1
						// to 12.
						Drawing.drawColumnPic(Rs, model, Lang_Output[9], "XValue", "XValue", Lang_Output[15], "DataValue1", MaxEYear, 1);
						EYear.Model = model;
						EYear.WidthRequest = ScreenWidth - 5;
						Rs = null;
						model = null;
					}
					else if (Year20Picker.SelectedIndex > 0)
					{
						DrawModel Rs = new DrawModel();
						PlotModel model = new PlotModel();
						Energy_Info E_year = await PostRequest_Energy_Info("year", Year20Picker.Items[Year20Picker.SelectedIndex], "0", "0");
						E_data = E_year;

						MaxEYear = 10;
						Rs.RetList = new List<DrawModel>();
						// A past year plots all twelve monthly values from energy[0..11].
						for (int i = 1; i <= 12; i++)
						{
							readdata = connect.bytetovalue(connect.recievedata, (12 - i) * 2 + 2) * 65536 + connect.bytetovalue(connect.recievedata, (12 - i) * 2 + 1);
							readdata = readdata / 1000.0;
							if (E_data.energy[i - 1] > MaxEYear)
							{
								MaxEYear = E_data.energy[i - 1];
							}
							////获取数据设置坐标
							Rs.RetList.Add(new DrawModel() { XValue = i, DataValue1 = (E_data.energy[i - 1]) });
						}
						model.Background = OxyColors.White;
						Drawing.drawColumnPic(Rs, model, Lang_Output[9], "XValue", "XValue", Lang_Output[15], "DataValue1", MaxEYear, 1);
						EYear.Model = model;
						EYear.WidthRequest = ScreenWidth - 5;
						Rs = null;
						model = null;
					}
				}


			}
			catch (Exception ex)
			{
				if (Global.firstopen == true)
				{
					Global.firstopen = false;
				}
				// After a failure the page stops handling both EnergyRefresh and EnergyDraw
				// messages from DC1_MainPage, so those messages no longer refresh it.
				Xamarin.Forms.MessagingCenter.Unsubscribe<DC1_MainPage, string>(this, "EnergyRefresh");
				Xamarin.Forms.MessagingCenter.Unsubscribe<DC1_MainPage, string>(this, "EnergyDraw");
			}
		}

		/// <summary>The HomeDraw handler: redraws the chart of the period chosen in TimePicker.</summary>
		void Home_Draw()
		{
			// Case 1 reuses the picker's change handler and passes TimePicker as the sender, so it
			// follows the same path as a user selection.
			switch (TimePicker.SelectedIndex)
			{
				case 0: Test_Energy_Data_Draw(); break;
				case 1: TimePicker_SelectedIndexChanged(TimePicker, EventArgs.Empty); break;
				case 2: RefreshDayEnergy(); break;
				case 3: RefreshEnergy(); break;
			}
		}
	}
}
