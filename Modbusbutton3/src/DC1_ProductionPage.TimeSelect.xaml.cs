/*
 * Switches the energy view on this page between day, month, year and 20-year modes by toggling
 * which pickers and charts are visible. It also builds the OxyPlot column charts for the 20-year
 * and single-year modes from data fetched with PostRequest_Energy_Info. Two selection handlers,
 * one reading TimeSelectPicker and one reading TimePicker, apply the same layouts, while
 * Year20Select_Change redraws the EYear chart for the year chosen in Year20Picker. Each chart goes
 * through Drawing.drawColumnPic with a computed scale maximum and is sized to ScreenWidth - 5.
 * Exceptions are caught, and their only effect is clearing Global.firstopen and, for the year
 * chart, dropping two message subscriptions.
 */
using System;
using System.Collections.Generic;
using XLabs.Forms.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Ioc;
using Rg.Plugins.Popup.Pages;
using System.Net.Http;
using ModernHttpClient;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Newtonsoft.Json.Converters;
using OxyPlot;

namespace Modbusbutton3
{
	public partial class DC1_ProductionPage : ContentPage
	{
		/// <summary>
		/// Handles a change of TimeSelectPicker. Indices 0 to 2 only swap visibility, and index 3
		/// also fetches and draws the 20-year chart. Any other index, such as -1 with nothing
		/// selected, changes nothing.
		/// </summary>
		async void Timeselect_Change()
		{
			try
			{
				// Day layout: year, month and day pickers with their titles, plus the EDay chart.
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
					// Month layout: year and month pickers with the EMonth chart, while the month
					// title stays hidden.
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
					// Year layout: only Year20Picker, its title and the EYear chart are shown.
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
					DayPicker.IsVisible = false;
					// The code treats energy[0] of the "20y" response as the current year and
					// energy[1..20] as yearly totals, with energy[1] belonging to that year.
					Energy_Info E_1 = await PostRequest_Energy_Info("20y", "0", "0", "0", id_list);
					DrawModel ERetList = new DrawModel();
					PlotModel EP = new PlotModel();
					ERetList.RetList = new List<DrawModel>();
					ERetList.RetList.Clear();
					// The scale maximum starts at 0, so an all-zero response passes a maximum of 0
					// to the chart.
					int maxscaleval_2 = 0;
					thisyear = E_1.energy[0];
					// Worked example: with thisyear 120, i = 1 plots energy[20] at X 101 and i =
					// 20 plots energy[1] at X 120, so bars run from oldest to newest. The maximum
					// scans energy[1..20], which are the same values in the opposite order.
					for (int i=1; i <= 20; i++)
					{
						if (E_1.energy[i] > maxscaleval_2)
						{
							maxscaleval_2 = E_1.energy[i];
						}
						// Only every fourth bar gets a year label (i = 4, 8, 12, 16, 20). The rest
						// get a single space, which keeps twenty bars from crowding the axis.
						if (i % 4== 0)
						{
							ERetList.RetList.Add(new DrawModel { XValue = (thisyear - 20) + i, DataValue1 = E_1.energy[20 - (i - 1)], XLabel = Convert.ToString(thisyear - 20 + i) });
						}
						else
						{
							ERetList.RetList.Add(new DrawModel { XValue = (thisyear - 20) + i, DataValue1 = E_1.energy[20 - (i - 1)], XLabel = " "});
						}
						
					}
					EP.Background = OxyColors.White;
					Drawing.drawColumnPic(ERetList, EP, Lang_Output[8], "XValue", "XLabel", Lang_Output[13], "DataValue1", maxscaleval_2, 1);
					E20Year.Model = EP;
					E20Year.WidthRequest = ScreenWidth - 5;
					// Apart from DayPicker, which is hidden before the request, visibility changes
					// only after the chart is built. A failed request therefore leaves the
					// previous layout showing.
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
				}
			}
			catch(Exception e)
			{
				// A failed request or an energy array shorter than 21 entries throws to here and
				// is swallowed, and nothing is redrawn.
				if (Global.firstopen)
				{
					Global.firstopen = false;
				}
			}
		}
		/// <summary>
		/// Applies the same layouts and 20-year chart as Timeselect_Change, driven by TimePicker
		/// instead. A change to one handler must be mirrored in the other to keep the two pickers
		/// consistent.
		/// </summary>
		async void Time1select_Change()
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
					DayPicker.IsVisible = false;
					
					Energy_Info E_1 = await PostRequest_Energy_Info("20y", "0", "0", "0", id_list);
					DrawModel ERetList = new DrawModel();
					PlotModel EP = new PlotModel();
					ERetList.RetList = new List<DrawModel>();
					ERetList.RetList.Clear();
					int maxscaleval_2 = 0;
					thisyear = E_1.energy[0];
					for (int i=1; i <= 20; i++)
					{
						if (E_1.energy[i] > maxscaleval_2)
						{
							maxscaleval_2 = E_1.energy[i];
						}
						if (i % 4== 0)
						{
							ERetList.RetList.Add(new DrawModel { XValue = (thisyear - 20) + i, DataValue1 = E_1.energy[20 - (i - 1)], XLabel = Convert.ToString(thisyear - 20 + i) });
						}
						else
						{
							ERetList.RetList.Add(new DrawModel { XValue = (thisyear - 20) + i, DataValue1 = E_1.energy[20 - (i - 1)], XLabel = " "});
						}
						
					}
					EP.Background = OxyColors.White;
					Drawing.drawColumnPic(ERetList, EP, Lang_Output[8], "XValue", "XLabel", Lang_Output[13], "DataValue1", maxscaleval_2, 1);
					E20Year.Model = EP;
					E20Year.WidthRequest = ScreenWidth - 5;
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
				}
			}
			catch(Exception e)
			{
				
				if (Global.firstopen)
				{
					Global.firstopen = false;
				}
			}
			
		}
		/// <summary>
		/// Redraws the EYear chart for the year selected in Year20Picker, plotting energy[0..11] of
		/// the response as months 1 to 12.
		/// </summary>
		async void Year20Select_Change()
		{
			try
			{
				// For the first entry, only months up to thismonth take fetched values, and later
				// months are plotted as 0. This branch sends empty strings where the other branch
				// sends "0".
				if (Year20Picker.SelectedIndex == 0)
				{
					DrawModel ERetList_y = new DrawModel();
					PlotModel EP_y = new PlotModel();
					// MaxEYear starts at 10, so the scale never falls below 10 even when every
					// monthly total is small or zero.
					MaxEYear=10;
					Energy_Info E2=await PostRequest_Energy_Info("year", Year20Picker.Items[Year20Picker.SelectedIndex], "", "", id_list);
					// The response is kept in the E_data field rather than a local, and the loop
					// below reads from that field.
					E_data = E2;
					ERetList_y.RetList = new List<DrawModel>();
					for (int i = 1; i <= 12; i++)
					{
						if (i <= thismonth)
						{
							readdata = connect.bytetovalue(connect.recievedata, 2 * (thismonth - i) + 2) * 65536 + connect.bytetovalue(connect.recievedata, 2 * (thismonth - i) + 1);
							readdata = readdata / 1000;
							if (E_data.energy[i - 1] > MaxEYear)
							{
								MaxEYear= E_data.energy[i - 1];
							}
							ERetList_y.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i - 1] });
						}
						else
						{
							ERetList_y.RetList.Add(new DrawModel { XValue = i, DataValue1 = 0 });
						}
					}
					EP_y.Background = OxyColors.White;
					Drawing.drawColumnPic(ERetList_y, EP_y, Lang_Output[7], "XValue", "XValue", Lang_Output[13], "DataValue1", MaxEYear , 1);
					EYear.Model = EP_y;
					EYear.WidthRequest = ScreenWidth - 5;
					ERetList_y = null;
					EP_y = null;
				}
				else if (Year20Picker.SelectedIndex > 0)
				{
					DrawModel ERetList_y = new DrawModel();
					PlotModel EP_y = new PlotModel();
					Energy_Info E2=await PostRequest_Energy_Info("year", Year20Picker.Items[Year20Picker.SelectedIndex], "0", "0", id_list);
					E_data = E2;
					MaxEYear=10;
					ERetList_y.RetList = new List<DrawModel>();

					// Any later entry is drawn in full, with all twelve months taken from the
					// response.
					for (int i = 1; i <= 12; i++)
					{
						readdata = connect.bytetovalue(connect.recievedata, 2 * (12 - i) + 2) * 65536 + connect.bytetovalue(connect.recievedata, 2 * (12 - i) + 1);
						readdata = readdata / 1000;
						if (E_data.energy[i - 1] > MaxEYear)
						{
							MaxEYear= E_data.energy[i - 1];
						}
						ERetList_y.RetList.Add(new DrawModel { XValue = i, DataValue1 = E_data.energy[i - 1] });
					}
					EP_y.Background = OxyColors.White;
					Drawing.drawColumnPic(ERetList_y, EP_y, Lang_Output[7], "XValue", "XValue", Lang_Output[13], "DataValue1", MaxEYear, 1);
					EYear.Model = EP_y;
					EYear.WidthRequest = ScreenWidth - 5;
					ERetList_y = null;
					EP_y = null;
				}
			}
			catch (Exception)
			{
				if (Global.firstopen)
				{
					Global.firstopen = false;
				}
				// On failure this page also stops receiving the EnergyRefresh and EnergyDraw
				// messages from DC1_MainPage, so later broadcasts no longer reach it.
				MessagingCenter.Unsubscribe<DC1_MainPage, string>(this, "EnergyRefresh");
				MessagingCenter.Unsubscribe<DC1_MainPage, string>(this, "EnergyDraw");
			}
		}
	}
}
