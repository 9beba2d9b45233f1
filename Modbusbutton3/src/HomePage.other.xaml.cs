/*
 * Builds the home page and fills it from values already held in AppSettings. The constructor hides
 * the loading indicator, marks the page busy, starts GetAddress_Click without awaiting it and
 * shows the app version. GetAddress_Click first stores the geolocator's addresses for the current
 * position in AppSettings. It then turns the stored readings into Wh/kWh/MWh and W/kW/MW strings,
 * choosing sources by mode2, invertachange1, the istance flags and uradistad. With a network it
 * serializes a snapshot and may insert the first address into AppSettings.Tableasync, then fills
 * the list, date labels, picker and chart; without one it stops before those.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Newtonsoft.Json;
using Plugin.Geolocator;

namespace Modbusbutton3
{
	// Members of HomePage.xaml.cs that belong to another class of the same name (AppSettings, geocoding,
	// MainPage.Instv*, DataView, Sell/Buy tables), moved here unchanged; this file stays out of the build
	// (see the csproj and README).
	public partial class HomePage : ContentPage
	{
			public HomePage()
				{
				InitializeComponent();
				ShowLoad.IsVisible = false;
				// GetAddress_Click sets this back to false once the values are formatted, in its
				// catch, and at its end.
				IsBusy = true; ;
				// Called without await because the method is async void: the constructor returns
				// at its first await, and the method catches its own exceptions because there is
				// no task to carry them.
				GetAddress_Click();
			APP_VERSION.Text = "V " + AppSettings.app_version;
				}

			/// <summary>
			/// Runs as a chain of awaits on the UI context: position, addresses, then, with a
			/// network, a table insert and, when LoadData is 0, a table read; page controls change
			/// between these steps.
			/// </summary>
			async void GetAddress_Click()
				{
				try
					{
					var locator = CrossGeolocator.Current;
					// The 5000 ms timeout on the next call bounds the wait; anything thrown by
					// either geolocator call goes to the catch, so none of the labels below
					// change.
					locator.DesiredAccuracy = 50;
					var position = await locator.GetPositionAsync(timeoutMilliseconds: 5000);
					AppSettings.GetAddress = await locator.GetAddressesForPositionAsync(position);
				// When the lookup returns no addresses, AppSettings.address keeps its previous
				// value.
				if(AppSettings.GetAddress.Count() > 0)
					{
					AppSettings.address = AppSettings.GetAddress.FirstOrDefault();
					}
					// This MainPage is only used to call its Instv*, GetView and Chart_Test
					// helpers; it is not pushed anywhere here.
					MainPage RootPage = new MainPage();
					// invertachange1 false uses the Instv2 helpers and true uses the Instv1
					// helpers, for both the status text and its value.
					if (AppSettings.invertachange1 == false)
						{
							invstatus.Text = RootPage.Instv2_info();
						invstatusvalue.Text = RootPage.Instv2_2();
						}
					else
						{
							invstatus.Text = RootPage.Instv1_info();
						invstatusvalue.Text = RootPage.Instv1_2();
						}
					if (AppSettings.mode2 == true)
						{
						rtwoimage.IsVisible = true;
						rtwoimageun.IsVisible = false;
						}
					else
						{
						rtwoimage.IsVisible = false;
						rtwoimageun.IsVisible = true;
						}
					// When istancechange is true, neither rtwoimage1 nor rtwoimage1un is touched
					// here, so both keep their current visibility.
					if (AppSettings.istancechange == false)
						{
						if (AppSettings.uradistad > 1.0)
							{
							rtwoimage1.IsVisible = true;
							rtwoimage1un.IsVisible = false;
							}
						else
							{
							rtwoimage1.IsVisible = false;
							rtwoimage1un.IsVisible = true;
							}
						}
					// Same pattern as the block above, but the threshold is 2.0 and the flag is
					// istanceconsumptionchange.
					if (AppSettings.istanceconsumptionchange == false)
						{
						if (AppSettings.uradistad > 2.0)
							{
							rtwoimage2.IsVisible = true;
							rtwoimage2un.IsVisible = false;
							}
						else
							{
							rtwoimage2.IsVisible = false;
							rtwoimage2un.IsVisible = true;
							}
						}

					// Each energy value below 500 is shown whole in Wh. From 500 up to, but not
					// including, 1,000,000 it is divided by 1000 and shown with two decimals in
					// kWh, and above that it is divided by 1,000,000 and shown in MWh. For
					// example, 2000 gives "2.00 kWh" and 3,000,000 gives "3.00 MWh". mode2 false
					// reads AE and AE3, and true reads AE4 and AE5, into the same two strings.
					if (AppSettings.mode2 == false)
						{
						if (AppSettings.AE < 500)
							{
							powerstring = String.Format("{0:0}", AppSettings.AE) + " Wh"; //AE
							}
						else
							{
							if (AppSettings.AE < 1000000.0)
								{
								powerstring = String.Format("{0:0.00}", AppSettings.AE / 1000) + " kWh";
								}
							else
								{
								powerstring = String.Format("{0:0.00}", AppSettings.AE / 1000000) + " MWh";
								}
							}
						if (AppSettings.AE3 < 500)
							{
							powerstring3 = String.Format("{0:0}", AppSettings.AE3) + " Wh"; //AE3
							}
						else
							{
							if (AppSettings.AE3 < 1000000.0)
								{
								powerstring3 = String.Format("{0:0.00}", AppSettings.AE3 / 1000) + " kWh";
								}
							else
								{
								powerstring3 = String.Format("{0:0.00}", AppSettings.AE3 / 1000000) + " MWh";
								}
							}
						}
					else
						{
						if (AppSettings.AE4 < 500)
							{
							powerstring = String.Format("{0:0}", AppSettings.AE4) + " Wh"; //AE4
							}
						else
							{
							if (AppSettings.AE4 < 1000000.0)
								{
								powerstring = String.Format("{0:0.00}", AppSettings.AE4 / 1000) + " kWh";
								}
							else
								{
								powerstring = String.Format("{0:0.00}", AppSettings.AE4 / 1000000) + " MWh";
								}
							}
						if (AppSettings.AE5 < 500)
							{
							powerstring3 = String.Format("{0:0}", AppSettings.AE5) + " Wh"; //AE5
							}
						else
							{
							if (AppSettings.AE5 < 1000000.0)
								{
								powerstring3 = String.Format("{0:0.00}", AppSettings.AE5 / 1000) + " kWh";
								}
							else
								{
								powerstring3 = String.Format("{0:0.00}", AppSettings.AE5 / 1000000) + " MWh";
								}
							}
						}
					// powerstring4 is only assigned when istanceconsumptionchange is false;
					// otherwise it keeps whatever it held before, and the same applies to
					// powerstring11 below with istancechange.
					if (AppSettings.istanceconsumptionchange == false)
						{
						if (AppSettings.AE6 < 500)
							{
							powerstring4 = String.Format("{0:0}", AppSettings.AE6) + " Wh"; //AE6
							}
						else
							{
							if (AppSettings.AE6 < 1000000.0)
								{
								powerstring4 = String.Format("{0:0.00}", AppSettings.AE6 / 1000) + " kWh";
								}
							else
								{
								powerstring4 = String.Format("{0:0.00}", AppSettings.AE6 / 1000000) + " MWh";
								}
							}
						}
					if (AppSettings.istancechange == false)
						{
						if (AppSettings.AE11 < 500)
							{
							powerstring11 = String.Format("{0:0}", AppSettings.AE11) + " Wh"; //AE11
							}
						else
							{
							if (AppSettings.AE11 < 1000000.0)
								{
								powerstring11 = String.Format("{0:0.00}", AppSettings.AE11 / 1000) + " kWh";
								}
							else
								{
								powerstring11 = String.Format("{0:0.00}", AppSettings.AE11 / 1000000) + " MWh";
								}
							}
						}
					// powerstring12 and powerstring13 are refreshed only when uradistad is above
					// 2.0; otherwise the labels that use them show older text.
					if (AppSettings.uradistad > 2.0)
						{
						if (AppSettings.AE12 < 500)
							{
							powerstring12 = String.Format("{0:0}", AppSettings.AE12) + " Wh"; //AE12
							}
						else
							{
							if (AppSettings.AE12 < 1000000.0)
								{
								powerstring12 = String.Format("{0:0.00}", AppSettings.AE12 / 1000) + " kWh";
								}
							else
								{
								powerstring12 = String.Format("{0:0.00}", AppSettings.AE12 / 1000000) + " MWh";
								}
							}
						if (AppSettings.AE13 < 500)
							{
							powerstring13 = String.Format("{0:0}", AppSettings.AE13) + " Wh"; //AE13
							}
						else
							{
							if (AppSettings.AE13 < 1000000.0)
								{
								powerstring13 = String.Format("{0:0.00}", AppSettings.AE13 / 1000) + " kWh";
								}
							else
								{
								powerstring13 = String.Format("{0:0.00}", AppSettings.AE13 / 1000000) + " MWh";
								}
							}
						}
					// In its mode, PV33 or PV22 becomes the absolute value of PV3 or PV2, so a
					// negative reading such as -1200 is shown as 1200.
					if (AppSettings.mode2 == true) //Mode2
						{
						if (AppSettings.PV3 < 0)
							{
							AppSettings.PV33 = (-AppSettings.PV3);
							}
						else
							{
							AppSettings.PV33 = (AppSettings.PV3);
							}
						}
					else
						{
						if (AppSettings.PV2 < 0)
							{
							AppSettings.PV22 = (-AppSettings.PV2);
							}
						else
							{
							AppSettings.PV22 = (AppSettings.PV2);
							}
						}

					// PV44 is always the absolute value of PV3, regardless of mode.
					if (AppSettings.PV3 < 0)
						{
						AppSettings.PV44 = (-AppSettings.PV3);
						}
					else
						{
						AppSettings.PV44 = (AppSettings.PV3);
						}
					// The test reads PV33, PV22 and PV44 whatever the mode, so a value above 30000.0
					// (30 kW) in any of them resets the current mode's generation value and PV44 to 0.
					if (AppSettings.PV33 < 0 || AppSettings.PV22 < 0 || AppSettings.PV44 < 0 || AppSettings.PV33 > 30000.0 || AppSettings.PV22 > 30000.0 || AppSettings.PV44 > 30000.0)
						{
						if (AppSettings.mode2 == true) //Mode2
							{
							AppSettings.PV33 = 0;
							}
						else
							{
							AppSettings.PV22 = 0;
							}
						AppSettings.PV44 = 0;
						}

					// data3 at or below zero shows "---" instead of a value. Below 500 the format
					// "0.#" keeps at most one decimal, so 42 gives "42 W" and 42.36 gives "42.4
					// W".
					if (AppSettings.data3 > 0)
						{
						if (AppSettings.mode2 == true)
							{
							if (AppSettings.PV33 < 500)
								{
								powerstring2 = String.Format("{0:0.#}", AppSettings.PV33) + " W"; //Power Generation
								}
							else
								{
								if (AppSettings.PV33 < 1000000.0)
									{
									powerstring2 = String.Format("{0:0.00}", AppSettings.PV33 / 1000) + " kW";
									}
								else
									{
									powerstring2 = String.Format("{0:0.00}", AppSettings.PV33 / 1000000) + " MW";
									}
								}
							}
						else
							{
							if (AppSettings.PV22 < 500)
								{
								powerstring2 = String.Format("{0:0.#}", AppSettings.PV22) + " W"; //Power Generation
								}
							else
								{
								if (AppSettings.PV22 < 1000000.0)
									{
									powerstring2 = String.Format("{0:0.00}", AppSettings.PV22 / 1000) + " kW";
									}
								else
									{
									powerstring2 = String.Format("{0:0.00}", AppSettings.PV22 / 1000000) + " MW";
									}
								}

							}

						}
					else
						{
						powerstring2 = "---";
						}
					// The consumption value follows the same W/kW/MW thresholds as generation but
					// is never replaced by "---".
					if (AppSettings.PV44 < 500)
						{
						powerstring7 = String.Format("{0:0.#}", AppSettings.PV44) + " W"; //Power Consumption
						}
					else
						{
						if (AppSettings.PV44 < 1000000.0)
							{
							powerstring7 = String.Format("{0:0.00}", AppSettings.PV44 / 1000) + " kW";
							}
						else
							{
							powerstring7 = String.Format("{0:0.00}", AppSettings.PV44 / 1000000) + " MW";
							}
						}

					// The loading indicator and busy flag are cleared before the network check, so
					// the early return below leaves the page idle.
					ShowLoad.IsVisible = false;
					IsBusy = false;
					// Without a network the method returns here, leaving the list, date labels,
					// energy labels, picker and chart as they were.
					if (NetworkCheck.IsNetwork() == true)
						{
						// The serialized address list is kept in AppSettings.Jsonstr and also
						// becomes the Response member of the snapshot.
						AppSettings.Jsonstr = JsonConvert.SerializeObject(AppSettings.GetAddress);
						var Info = new
							{
							Response = AppSettings.Jsonstr,
							AD1 = AppSettings.AD.ToString(),
							AE = (float)AppSettings.AE,
							AE3 = (float)AppSettings.AE3,
							AE4 = (float)AppSettings.AE4,
							AE5 = (float)AppSettings.AE5,
							AE6 = (float)AppSettings.AE6,
							CO = AppSettings.CO.ToString(),
							CO1 = AppSettings.CO1.ToString(),
							COO = AppSettings.CO_kabuto.ToString(),
							COO1 = AppSettings.CO1_kabuto.ToString(),
							COO2 = AppSettings.pCO2_kabuto.ToString(),
							COO3 = AppSettings.nCO2_kabuto.ToString(),
							DR = (float)AppSettings.DR,
							DR1 = (float)AppSettings.DR1,
							OT = (float)AppSettings.OT,
							PV2 = (float)AppSettings.PV2, //Inverter Power
							PV22 = (float)AppSettings.PV22, //Power Generation
							PV3 = (float)AppSettings.PV3, // Power Consumption
							PV33 = (float)AppSettings.PV33,
							PV44 = (float)AppSettings.PV44, // Power Consumption
							VA3 = (float)AppSettings.VA3,   // Grid Voltage
							WR = (float)AppSettings.WR,   // External Temperature
							WR1 = (float)AppSettings.WR1,   // External Humidity
							WR2 = (float)AppSettings.WI_Z,   // Inside Temperature
							WR3 = (float)AppSettings.WI_H,   // Inside Humidity
							WI_Z = (float)AppSettings.WI_Z,
							WI_H = (float)AppSettings.WI_H,
							AF = (float)AppSettings.AF,   // Inverter Frequency
							error = (ushort)AppSettings.error,
							};

						string json = JsonConvert.SerializeObject(Info);
						// Newtonsoft writes booleans as lowercase true and numbers as digits, so
						// the capitalised "True" can only appear inside string members, such as a
						// bool turned into text by ToString(). Only when no member holds it is the
						// first address inserted into the table.
						bool connects = json.Contains("True");
						if (connects == false)
							{
							await AppSettings.Tableasync.InsertAsync(AppSettings.GetAddress.FirstOrDefault());
							}
						}
					else
						{
						return;
						}

					// mode2 true asks GetView for its false variant; otherwise the default
					// overload is used.
					if (AppSettings.mode2 == true)
						{
						DataView.ItemsSource = RootPage.GetView(false);
						}
					else
						{
						DataView.ItemsSource = RootPage.GetView();
						}
					// Year and month come from AppSettings.gettime, each followed by a Korean unit
					// word and a trailing space.
					emonth_year.Text = AppSettings.gettime.Year + "년 " + AppSettings.gettime.Month + "월 ";
					eyear_year.Text = AppSettings.gettime.Year + "년 ";

					// The IsFahrenheit flags are tested in order 0 to 3, and only the first true
					// one applies. It writes powerstring11 and powerstring12 into Sell and Buy at
					// index flag + 1 and sets one image pair. When none is true, the energy labels
					// below are shown or hidden instead.
					if (AppSettings.IsFahrenheit[0])
						{
						rtwoimage.IsVisible = true;
						rtwoimageun.IsVisible = false;
						Sell[1].Text = powerstring11;
						Buy[1].Text = powerstring12;
						}
					else if (AppSettings.IsFahrenheit[1])
						{
						rtwoimage.IsVisible = false;
						rtwoimageun.IsVisible = true;
						Sell[2].Text = powerstring11;
						Buy[2].Text = powerstring12;
						}
					else if (AppSettings.IsFahrenheit[2])
						{
						rtwoimage1.IsVisible = false;
						rtwoimage1un.IsVisible = true;
						Sell[3].Text = powerstring11;
						Buy[3].Text = powerstring12;
						}
					else if (AppSettings.IsFahrenheit[3])
						{
						rtwoimage1.IsVisible = true;
						rtwoimage1un.IsVisible = false;
						Sell[4].Text = powerstring11;
						Buy[4].Text = powerstring12;
						}
					else
						{
						// When Data_Time is false and mode2 is false, the labels just set from
						// powerstring and powerstring3 are overwritten with powerstring4 and
						// powerstring13; only mode2 keeps the first pair.
						if (AppSettings.Data_Time == false)
							{
							energyvalue.Text = powerstring;
							energytotalvalue.Text = powerstring3;
							string powerstringsave = powerstring;
							string powerstring3save = powerstring3;
							energyvalue.IsVisible = true;
							energyvalue.IsEnabled = true;
							energytotalvalue.IsVisible = true;
							energytotalvalue.IsEnabled = true;
							energytoday.IsVisible = true;
							energytoday.IsEnabled = true;
							energytotal.IsVisible = true;
							energytotal.IsEnabled = true;
							if (AppSettings.mode2 == false)
								{
								energyvalue.Text = powerstring4;
								energytotalvalue.Text = powerstring13;
								rtwoimage.IsVisible = false;
								rtwoimageun.IsVisible = true;
								rtwoimage1.IsVisible = true;
								rtwoimage1un.IsVisible = false;
								rtwoimage2.IsVisible = false;
								rtwoimage2un.IsVisible = true;
								}
							}

						else
							{
							energyvalue.IsVisible = false;
							energyvalue.IsEnabled = false;
							energytotalvalue.IsVisible = false;
							energytotalvalue.IsEnabled = false;
							energytoday.IsVisible = false;
							energytoday.IsEnabled = false;
							energytotal.IsVisible = false;
							energytotal.IsEnabled = false;
							if (AppSettings.mode2 == false)
								{
								rtwoimage.IsVisible = false;
								rtwoimageun.IsVisible = true;
								rtwoimage1.IsVisible = true;
								rtwoimage1un.IsVisible = false;
								rtwoimage2.IsVisible = false;
								rtwoimage2un.IsVisible = true;
								}
							else
								{
								rtwoimage.IsVisible = true;
								rtwoimageun.IsVisible = false;
								}

							}
						}
					// Runs whichever IsFahrenheit branch was taken, so the summary labels update
					// whenever Data_Time is false.
					if (AppSettings.Data_Time == false)
						{
						inv_output_val.Text = powerstring2;
						//Consumption
						consumption_val.Text = powerstring7;
						sell_val.Text = powerstring11;
						buy_val.Text = powerstring12;
						}

					// setstart is 0 only before the first full run; setting it to 1 below keeps
					// later runs from showing the picker controls again.
					if (AppSettings.setstart == 0)
						{
						if (AppSettings.setstart == 0)
							{
							TimePicker.IsVisible = true;
							Lb_Time.IsVisible = true;
							TimeSelectPicker.IsVisible = true;
							}
						}
					AppSettings.setstart = 1;
					// Power_Loss is cleared before it is refilled, so repeated runs do not
					// duplicate table rows in the picker.
					if (AppSettings.LoadData == 0)
						{
						AppSettings.getallset = await AppSettings.Tableasync.GetItemsAsync();
						int gets = AppSettings.getallset.Count();
						Power_Loss.Clear();
						for (int i = 0; i < gets; i++)
							{
							Power_Loss.Add(AppSettings.getallset.ToList()[i]);
							}
						TimePicker.ItemsSource = Power_Loss;
						}
					// Clearing E1.Series before adding LineSeries1 keeps the series from being
					// added a second time when this method runs again.
					if (LineSeries1 != null)
						{
						LineSeries1.ItemsSource = RootPage.Chart_Test();
						E1.Series.Clear();
						E1.Series.Add(LineSeries1);
						}
					}
				catch (Exception)
					{
					// Any exception, such as a geolocator timeout or a failed table call, ends
					// here; labels already updated before the throw keep their new text.
					IsBusy = false;
					return;
					}
				IsBusy = false;
			}
	}
}
