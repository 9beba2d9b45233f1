/*
 * Drives the energy-history view of the home page and sets the scale factors that turn inverter
 * register values into physical units. HomePage_LoadAsync shows the pickers and chart for the
 * period chosen in TimeSelectPicker. For the 20-year choice it reads yearly totals over Modbus,
 * caches them in Settings as a comma-separated string and draws them as a column chart.
 * initial_factor reads identification registers and fills the Scale_* fields, and the 20-year read
 * multiplies by Scale_Wh_Drawing_MonthlyEnergy, so its totals use whatever initial_factor last
 * set. Global.first_read_20Y and run_times decide whether the device is read again or the cached
 * array is only redrawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Xamarin.Forms;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;
using Plugin.Connectivity;
using Plugin.Geolocator.Abstractions;
using Plugin.Geolocator;
using OxyPlot.Xamarin.Forms;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Axes;
using Plugin.Settings;
using Plugin.Settings.Abstractions;


namespace Modbusbutton3
{
	public partial class HomePage : ContentPage
	{
		/*建立排程模組給View頁面使用*/
		private async void HomePage_LoadAsync()
		{
			/*判断当前指令模式是哪一种 */
			try
			{
				// Indices 0, 1 and 2 only toggle which pickers and chart are visible, and only
				// index 3 talks to the device. Any exception from the reads or the drawing lands
				// in the catch below, which shows an alert and marks the page offline.
				if (TimeSelectPicker.SelectedIndex == 0)
				{
					/*更新两个div展示*/
					EDay.IsVisible = true;
					emonthtitle_year.IsVisible = false;
					YearPicker.IsVisible = false;
					emonthtitle_month.IsVisible = false;
					MonthPicker.IsVisible = false;
					EMonth.IsVisible = false;
					eyeartitle_year.IsVisible = false;
					Year20Picker.IsVisible = false;
					EYear.IsVisible = false;
					E20Year.IsVisible = false;
				}
				else if (TimeSelectPicker.SelectedIndex == 1)
				{
					/*更新两个div展示*/
					EDay.IsVisible = false;
					emonthtitle_year.IsVisible = true;
					YearPicker.IsVisible = true;
					emonthtitle_month.IsVisible = true;
					MonthPicker.IsVisible = true;
					EMonth.IsVisible = true;
					eyeartitle_year.IsVisible = false;
					Year20Picker.IsVisible = false;
					EYear.IsVisible = false;
					E20Year.IsVisible = false;
				}
				else if (TimeSelectPicker.SelectedIndex == 2)
				{
					/*更新两个div展示*/
					EDay.IsVisible = false;
					emonthtitle_year.IsVisible = false;
					YearPicker.IsVisible = false;
					emonthtitle_month.IsVisible = false;
					MonthPicker.IsVisible = false;
					EMonth.IsVisible = false;
					eyeartitle_year.IsVisible = true;
					Year20Picker.IsVisible = true;
					EYear.IsVisible = true;
					E20Year.IsVisible = false;
				}
				else if (TimeSelectPicker.SelectedIndex == 3)
				{
					
					double utc_count = 0;
					DateTime utcTime;
					// Reads two registers from 55808: the first is the high word and the second
					// the low word of a seconds count from 1970-01-01. For example, high 1 and low
					// 0 give 65536 s, which falls early on the second day.
					connect.RecieveAndCheck(1, 4, (ushort)(55808), 2);
					utc_count = (connect.bytetovalue(connect.recievedata, 1) * 65536L + connect.bytetovalue(connect.recievedata, 2));
					DateTime dtDateTime = new DateTime(1970, 1, 1);
					utcTime = dtDateTime.Add(TimeSpan.FromSeconds(utc_count));
					utcTime.ToString("yyyy/MM/dd HH:mm:ss");
					int check = 0;
					int inverter_pwrup_Year = System.Convert.ToInt32(utcTime.ToString("yyyy"));
					// check counts calendar years from power-up through this year inclusive: a
					// device first powered in thisyear - 4 gives check = 5, so Year20_ARR[0..4]
					// get filled.
					check = thisyear - inverter_pwrup_Year + 1;

					
					if (check <= 21) //代表20年累積圖表 論年入口確定
					{
						// The device is read only on the first pass. If first_read_20Y is false
						// but run_times is already non-zero, neither branch runs and visibility is
						// left as it was.
						if (!(Global.first_read_20Y) && run_times == 0) 
						{
							Global.first_read_20Y = true;
							run_times++;
							//先判斷內存和當下月度的內容是否有相同 如果不一樣 才需要重新讀取

							if (!(Settings.Already_Read_20Year) || Settings.Year20_thismonth != thismonth)
							{
								// A fresh read happens when nothing is cached or the cache was
								// built in another month. The array is zeroed first because the
								// loops below add into it.
								for(int i = 0; i <= 19; i++)
								{
									Global.Year20_ARR[i] = 0;
								}
								Settings.Year20_thismonth = thismonth;
								// Writes 0 to register 810 before reading the 26-register block at
								// 2048+64. The loop below writes (i-1)*12 + thismonth there
								// instead before reading the same block, so the written value
								// decides which months the block holds.
								connect.RecieveAndCheck(1, 06, 810, 0); 
								connect.RecieveAndCheck(1, 4, (ushort)(2048 + 64 ), 13 * 2);
								for (int m = 1; m <= 12; m++)
								{
									if (m <= thismonth)
									{
										// Each month is a 32-bit value over two words with the
										// high word second, newest month first. With thismonth =
										// 3, March uses positions 2 (high) and 1 (low), and
										// January uses 6 and 5.
										readdata = ((connect.bytetovalue(connect.recievedata, 2 * (thismonth - m) + 2) * 65536)
													+ (connect.bytetovalue(connect.recievedata, 2 * (thismonth - m) + 1)));
										// Scaled by the monthly-energy factor from initial_factor,
										// divided by 1000 and summed into index 0, the current
										// year.
										readdata = (readdata * Scale_Wh_Drawing_MonthlyEnergy) / 1000;
										Global.Year20_ARR[0] = Global.Year20_ARR[0] + readdata;
									}
								}

								// Year20_MaxEYear only grows and persists in Settings, giving the
								// chart its y-axis top across visits.
								if (Global.Year20_ARR[0] > Settings.Year20_MaxEYear)
								{
									Settings.Year20_MaxEYear = Global.Year20_ARR[0];
								}
								//第一筆是今年 最後一筆是20年前
								for (ushort i = 1; i <= (check - 1); i++)
								{
									
									for (int m = 1; m <= 12; m++)
									{
										// Index i holds the year i years back, and all 12 months
										// are summed, from the last pair (m = 1 at positions 24
										// and 23) to the first (m = 12 at 2 and 1). The register
										// write and block read are repeated for every month.
										connect.RecieveAndCheck(1,06, 810,(ushort)((i-1)*12 + thismonth));
										connect.RecieveAndCheck(1, 4, (ushort)(2048 + 64), 13 * 2);
										readdata = ((connect.bytetovalue(connect.recievedata, 2 * (12 - m) + 2) * 65536)
													+ (connect.bytetovalue(connect.recievedata, 2 * (12 - m) + 1)));
										readdata = (readdata * Scale_Wh_Drawing_MonthlyEnergy) / 1000;
										// The maximum is checked against each running total, the
										// last of which is the year's full sum.
										if (Global.Year20_ARR[i] + readdata > Settings.Year20_MaxEYear)
										{
											Settings.Year20_MaxEYear = Global.Year20_ARR[i] + readdata;
										}
										Global.Year20_ARR[i] +=  readdata;
										
										if (i == (check-1) && m == 12)
										{
											// After the last month of the oldest year, the array
											// is stored as invariant-culture text so decimal
											// points survive any device locale, then parsed back
											// into Global.Year20_ARR.
											Settings.Year20_ARR = string.Join(",", Global.Year20_ARR.Select(d => d.ToString(CultureInfo.InvariantCulture)));
											Global.Year20_ARR = Settings.Year20_ARR.Split(',').Select(n => Convert.ToDouble(n, CultureInfo.InvariantCulture)).ToArray();

											Device.BeginInvokeOnMainThread(() =>
											{
											});
										}
									}
								}
							}
							else if (!string.IsNullOrEmpty(Settings.Year20_ARR))
							{
								// Cache for this month exists: the stored string replaces the
								// array without touching the device. If the string is empty, the
								// array keeps its current contents.
								Global.Year20_ARR = Settings.Year20_ARR.Split(',').Select(n => Convert.ToDouble(n, CultureInfo.InvariantCulture)).ToArray();
							}
								// Drawing runs on the main thread because it assigns the chart
								// model and changes view visibility.
								Device.BeginInvokeOnMainThread(() =>
								{
									//建立模組
									DrawModel pv = new DrawModel();
									PlotModel plotModelvalue = new PlotModel();

									pv.RetList = new List<DrawModel>();
									// Twenty bars, oldest first. Year thisyear-19 gets XValue 0
									// and Year20_ARR[19], and thisyear gets XValue 19 and
									// Year20_ARR[0]. Only years divisible by 4 get a label and the
									// rest a blank, so the axis stays readable.
									for (int i = thisyear - 19; i <= thisyear; i++)
									{
										if (i % 4 == 0) //每4年秀一次年份
										{
											pv.RetList.Add(new DrawModel { XValue = (i - (thisyear - 19)), DataValue1 = (double)(Global.Year20_ARR[(thisyear - i)]), XLabel = System.Convert.ToString(i) });
										}
										else
										{
											pv.RetList.Add(new DrawModel { XValue = (i - (thisyear - 19)), DataValue1 = (double)(Global.Year20_ARR[(thisyear - i)]), XLabel = " " });
										}
									}

									plotModelvalue.Background = OxyPlot.OxyColors.White;
									// Settings.Year20_MaxEYear is passed as the axis maximum, and
									// the titles come from Lang_Output entries 10 and 19.
									Drawing.drawColumnPic(pv, plotModelvalue, Lang_Output[10], "XValue", "XLabel", Lang_Output[19], "DataValue1", Settings.Year20_MaxEYear, 1); //繪圖比較特殊 x座標要變成數值才做的了
									E20Year.Model = plotModelvalue;
									E20Year.WidthRequest = (ScreenWidth - 5);

									//更新两个div展示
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
								});
						}
						else if (Global.first_read_20Y) 
						//第二次進入此頁面 再次計算 不在重抓線路 偶數次才進入重繪程序
						{
							// Later passes never re-read the device. run_times counts every pass
							// and the chart is rebuilt only on even counts, such as the second and
							// fourth, while visibility is set each time.
							run_times++;
							if (run_times % 2 == 0) 
							{
								//建立模組
								DrawModel pv = new DrawModel();
								PlotModel plotModelvalue = new PlotModel();
								pv.RetList = new List<DrawModel>();
								pv.RetList.Clear();

								string temp_pv_Array = Settings.Year20_ARR;

								if (!string.IsNullOrEmpty(temp_pv_Array))
								{
									Global.Year20_ARR = temp_pv_Array.Split(',').Select(n => Convert.ToDouble(n, CultureInfo.InvariantCulture)).ToArray();
								}

								for (int i = thisyear - 19; i <= thisyear; i++)
								{
									if (i % 4 == 0) //每4年秀一次年份
									{
										// Unlike the first draw, XValue here is the year itself
										// rather than its offset from thisyear-19.
										pv.RetList.Add(new DrawModel { XValue = (i), DataValue1 = (double)(Global.Year20_ARR[(thisyear - i)]), XLabel = System.Convert.ToString(i) });
									}
									else
									{
										pv.RetList.Add(new DrawModel { XValue = (i), DataValue1 = (double)(Global.Year20_ARR[(thisyear - i)]), XLabel = " " });
									}
								}

								plotModelvalue.Background = OxyPlot.OxyColors.White;
								Drawing.drawColumnPic(pv, plotModelvalue, Lang_Output[10], "XValue", "XLabel", Lang_Output[19], "DataValue1", Settings.Year20_MaxEYear, 1); //繪圖比較特殊 x座標要變成數值才做的了
								E20Year.Model = plotModelvalue;
								E20Year.WidthRequest = (ScreenWidth - 5);
							}

							//更新两个div展示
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
					else
					{
						//建立模組
						DrawModel pv = new DrawModel();
						// More than 21 years since power-up: the device is not read, and the chart
						// comes from the Settings cache alone, or from the current
						// Global.Year20_ARR if the cache is empty.
						PlotModel plotModelvalue = new PlotModel();

						pv.RetList = new List<DrawModel>();
						pv.RetList.Clear();

						string temp_pv_Array = Settings.Year20_ARR;

						if (!string.IsNullOrEmpty(temp_pv_Array))
						{
							Global.Year20_ARR = temp_pv_Array.Split(',').Select(n => Convert.ToDouble(n, CultureInfo.InvariantCulture)).ToArray();
						}

						for (int i = thisyear - 19; i <= thisyear; i++)
						{
							if (i % 4 == 0) //每4年秀一次年份
							{
								pv.RetList.Add(new DrawModel { XValue = (i), DataValue1 = (double)(Global.Year20_ARR[(thisyear - i)]), XLabel = System.Convert.ToString(i) });
							}
							else
							{
								pv.RetList.Add(new DrawModel { XValue = (i), DataValue1 = (double)(Global.Year20_ARR[(thisyear - i)]), XLabel = " " });
							}
						}

						plotModelvalue.Background = OxyPlot.OxyColors.White;
						Drawing.drawColumnPic(pv, plotModelvalue, Lang_Output[10], "XValue", "XLabel", Lang_Output[19], "DataValue1", Settings.Year20_MaxEYear, 1); //繪圖比較特殊 x座標要變成數值才做的了
						E20Year.Model = plotModelvalue;
						E20Year.WidthRequest = (ScreenWidth - 5);
					

						//更新两个div展示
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
			}
			catch (Exception ex)
			{
				// The first failure while Global.firstopen is set shows the Lang_Display alert
				// once, and later failures show entry 15 instead. Either way the refresh label
				// becomes OFFLINE.
				if (Global.firstopen == true)
				{
					Global.firstopen = false;
					await DisplayAlert(Lang_Display[0], Lang_Display[1], Lang_Display[2]);
				}
				else
				{
					await DisplayAlert("", lang.Lang_Display[15], "ok");
				}
				Global.Refresh.Text = "OFFLINE";

			}
			
		}


		/// <summary>
		/// Reads identification registers to pick scale factors. A non-zero 0xA023 means it carries
		/// packed scale codes. Otherwise 0x611A is read and 602 or 802 selects one fixed set;
		/// failing that, 0xA002 is read and its size range picks one of three sets. All five flags
		/// start true, so a 0xA002 value of 99 or above 9999 leaves thirdGroup set and uses its
		/// defaults.
		/// </summary>
		public async Task initial_factor()
		{
			

			try
			{
				bool firstGroup = true, secondGroup = true, thirdGroup = true, fourthGroup = true, fifthGroup = true;
				int model = 0;
				// A local Modbus instance is used here, separate from the connect that
				// HomePage_LoadAsync reads through.
				Modbus connect = new Modbus();
				connect.RecieveAndCheck(1, 4, (ushort)(0xA023 + 12 * (0)), 1);

				scale_factor_raw = connect.bytetovalue(connect.recievedata, 1);

				//大於0代表有倍率公式 直接進入判斷
				if (scale_factor_raw != 0)
				{
					firstGroup = true;
				}
				//如果為0 則進入更深層判斷
				else
				{
					firstGroup = false;
					connect.RecieveAndCheck(1, 4, (ushort)(0x611A), 1);

					model = connect.bytetovalue(connect.recievedata, 1);

					if (model == (602) || model == (802))
					{
						secondGroup = true;
					}
					//其他機種 判斷是哪一種機型
					else
					{
						secondGroup = false;
						connect.RecieveAndCheck(1, 4, (ushort)(0xA002), 1);

						model = connect.bytetovalue(connect.recievedata, 1);

						if (model < 99)
						{
							thirdGroup = true;
							fourthGroup = false;
							fifthGroup = false;
						}
						else if (model >= 100 && model <= (999))
						{
							thirdGroup = false;
							fourthGroup = true;
							fifthGroup = false;
						}
						else if (model >= 1000 && model <= (9999))
						{
							thirdGroup = false;
							fourthGroup = false;
							fifthGroup = true;
						}
					}
				}

				//如果(大於0) 直接讀數值運算
				if (firstGroup)
				{
					// Each switch masks a bit field and shifts it down: bits 1-2 Idc, 3-5 W, 6-8
					// Wh, 10-11 Iac, 12-13 V. For raw 0x2114 this gives Idc code 2 (0.1), W 2 (1),
					// Wh 4 (1), Iac 0 (default 0.01) and V 2 (0.1).
					switch ((scale_factor_raw & (0b0000000000000110)) >> 1)
					{
						case 1: Scale_Idc = 0.01; break;
						case 2: Scale_Idc = 0.1; break;
						case 3: Scale_Idc = 1; break;
						default: Scale_Idc = 0.01; break;
					}

					switch ((scale_factor_raw & (0b0000000000111000)) >> 3)
					{
						case 1: Scale_W = 0.1; break;
						case 2: Scale_W = 1; break;
						case 3: Scale_W = 10; break;
						case 4: Scale_W = 100; break;
						case 5: Scale_W = 1000; break;
						case 6: Scale_W = 10000; break;
						case 7: Scale_W = 100000; break;
						default: Scale_W = 1; break;
					}

					switch ((scale_factor_raw & (0b0000000111000000)) >> 6)
					{
						case 1: Scale_Wh = 0.001; break;
						case 2: Scale_Wh = 0.01; break;
						case 3: Scale_Wh = 0.1; break;
						case 4: Scale_Wh = 1; break;
						case 5: Scale_Wh = 10; break;
						case 6: Scale_Wh = 100; break;
						case 7: Scale_Wh = 1000; break;
						case 8: Scale_Wh = 10000; break;
						default: Scale_Wh = 1; break;
					}

					switch ((scale_factor_raw & (0b0000110000000000)) >> 10)
					{
						case 1: Scale_Iac = 0.01; break;
						case 2: Scale_Iac = 0.1; break;
						case 3: Scale_Iac = 1; break;
						default: Scale_Iac = 0.01; break;
					}

					switch ((scale_factor_raw & (0b0011000000000000)) >> 12)
					{
						case 1: Scale_V = 0.01; break;
						case 2: Scale_V = 0.1; break;
						case 3: Scale_V = 1; break;
						default: Scale_V = 0.1; break;
					}

					// In this path every energy scale takes the single Wh factor, whereas the
					// fixed sets below give the 1072/1076 and 53248/53252 registers different
					// factors.
					Scale_Wh_Drawing_QuarterlyEnergy = Scale_Wh;
					Scale_Wh_Drawing_DailyEnergy = Scale_Wh;
					Scale_Wh_Drawing_MonthlyEnergy = Scale_Wh;
					Scale_Wh_TodayEnergy_1072 = Scale_Wh;
					Scale_Wh_TodayEnergy_53248 = Scale_Wh;
					Scale_Wh_LifeEnergy_1076 = Scale_Wh;
					Scale_Wh_LifeEnergy_53252 = Scale_Wh;
				}
				//如果(models==602 || 802)
				else if (secondGroup)
				{
					Scale_V = 0.1;
					Scale_Idc = 0.01;
					Scale_Iac = 0.01;
					Scale_W = 1;
					Scale_Wh_Drawing_QuarterlyEnergy = 1;
					Scale_Wh_Drawing_DailyEnergy = 1;
					Scale_Wh_Drawing_MonthlyEnergy = 1;
					Scale_Wh_TodayEnergy_1072 = 10;
					Scale_Wh_LifeEnergy_1076 = 10;
					Scale_Wh_TodayEnergy_53248 = 1;
					Scale_Wh_LifeEnergy_53252 = 1;
				}
				//如果(model<99)
				else if (thirdGroup)
				{
					Scale_V = 0.1;
					Scale_Idc = 0.01;
					Scale_Iac = 0.01;
					Scale_W = 1;
					Scale_Wh_Drawing_QuarterlyEnergy = 1;
					Scale_Wh_Drawing_DailyEnergy = 1;
					Scale_Wh_Drawing_MonthlyEnergy = 1;
					Scale_Wh_TodayEnergy_1072 = 10;
					Scale_Wh_LifeEnergy_1076 = 10;
					Scale_Wh_TodayEnergy_53248 = 1;
					Scale_Wh_LifeEnergy_53252 = 1;
				}
				//如果(model>=100 && model<=(999))
				else if (fourthGroup)
				{
					Scale_V = 0.1;
					Scale_Idc = 0.01;
					Scale_Iac = 0.01;
					Scale_W = 1;
					Scale_Wh_Drawing_QuarterlyEnergy = 1;
					Scale_Wh_Drawing_DailyEnergy = 1;
					Scale_Wh_Drawing_MonthlyEnergy = 1;
					Scale_Wh_TodayEnergy_1072 = 10;
					Scale_Wh_LifeEnergy_1076 = 10;
					Scale_Wh_TodayEnergy_53248 = 1;
					// Only this set pairs 10 for LifeEnergy_53252 with 1 for TodayEnergy_53248.
					Scale_Wh_LifeEnergy_53252 = 10;
				}
				//如果(model>=1000 && model<=(9999))
				else if (fifthGroup)
				{
					// Relative to the 100-999 set, every factor except Scale_V is ten times
					// larger.
					Scale_V = 0.1;
					Scale_Idc = 0.1;
					Scale_Iac = 0.1;
					Scale_W = 10;
					Scale_Wh_Drawing_QuarterlyEnergy = 10;
					Scale_Wh_Drawing_DailyEnergy = 10;
					Scale_Wh_Drawing_MonthlyEnergy = 10;
					Scale_Wh_TodayEnergy_1072 = 100;
					Scale_Wh_LifeEnergy_1076 = 100;
					Scale_Wh_TodayEnergy_53248 = 10;
					Scale_Wh_LifeEnergy_53252 = 100;
				}
			}
			catch
			{
				// Any read failure is swallowed. Every read happens before any assignment, so the
				// Scale_* fields then keep their previous values.
				;
			}
		}
	}

}
