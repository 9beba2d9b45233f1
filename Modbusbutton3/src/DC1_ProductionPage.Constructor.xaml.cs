/*
 * Builds an inverter production page in code and keeps its charts in step with a set of date
 * pickers. After construction, a one-shot timer fills the pickers, and later picker changes call
 * HomeLoaded, which requests chart data and the latest readings over HTTP and writes them into the
 * labels and chart models. The autocompleteflag field gates the picker handlers so that the
 * initial fill does not start loads. The four chart ArrayLists act as one-entry caches of raw
 * responses, and HomeLoaded empties them on some navigations. The chosen inverter and datalogger
 * serials are held in SelectInverter and SerialDatalogger, which Picksn sets.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OxyPlot;
using OxyPlot.Xamarin.Forms;
using OxyPlot.Series;
using OxyPlot.Axes;
using OxyPlot.Annotations;
using System.Net.Http;
using Newtonsoft.Json;
using System.Collections;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using XLabs.Platform.Device;

namespace Modbusbutton3
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DC1_ProductionPage : ContentPage
	{
		ArrayList RealTimeDataArrayList = new ArrayList();

		/// <summary>
		/// Each chart cache holds at most one raw response string. HomeLoaded sends a chart request
		/// only while the matching list is empty, and on success replaces the list with the new
		/// response.
		/// </summary>
		ArrayList DayModelArrayList = new ArrayList();
		ArrayList MonthModelArrayList = new ArrayList();
		ArrayList YearModelArrayList = new ArrayList();
		ArrayList Year20ModelArrayList = new ArrayList();

		public OxyPlot.PlotModel createDayPlotmodel { get; private set; }
		public OxyPlot.PlotModel createMonthPlotmodel { get; private set; }
		public OxyPlot.PlotModel createYearPlotmodel { get; private set; }
		public OxyPlot.PlotModel createYear20Plotmodel { get; private set; }

		/// <summary>
		/// Stays false until the constructor's timer has filled the pickers, so the handlers that
		/// check it ignore the selection events raised during that fill. id_PickerChanged also sets
		/// it on its first call.
		/// </summary>
		public bool autocompleteflag = false;
		public int pick_moint=0;
		/// <summary>
		/// When nonzero, the next HomeLoaded keeps SelectInverter and SerialDatalogger instead of
		/// copying the last picked values; HomeLoaded resets it to 0 on every call.
		/// </summary>
		public int backmode = 0;
		/// <summary>
		/// Serials sent as query parameters; when the datalogger serial is empty, chart requests
		/// fall back to GlobalVariables.Datalog.
		/// </summary>
		private String SelectInverter = "";
		private String SerialDatalogger = "";

		private Label id_Label;
		private Picker id_Picker;
		private Image homeproduction;
		private Label production;
		private Label productvalue;
		private Label energytoday;
		private Label energyvalue;
		private Label invstatus;
		private Label invstatusvalue;
		private Label energytotal;
		private Label energytotalvalue;
		private XLabs.Forms.Controls.BindableRadioGroup TimePicker;
		private Label Lb_Time;
		private Picker TimeSelectPicker;
		private Picker YearPicker;
		private Label emonthtitle_year;
		private Picker MonthPicker;
		private Label emonthtitle_month;
		private Picker DayPicker;
		private Label eyeartitle_year;
		private Picker Year20Picker;
		private PlotView EDay;
		private PlotView EMonth;
		private PlotView EYear;
		private PlotView E20Year;
		private Label APP_VERSION;
		private Label ContactUS;
		private Image Q_symbol;
		private Button Btn_Download;
		private ContentView overlay;
		private Label overlay_text;
		private ActivityIndicator loading;

		public DC1_ProductionPage()
		{
			InitializeComponent();

			// The date separators start hidden; TimeSelectPickerChanged shows them again according
			// to the selected mode.
			emonthtitle_month.IsVisible = false;
			emonthtitle_year.IsVisible = false;
			centralwaspromapInverter_choose = LanguageRepo.DefaultPageRes().SelectEquipment;
			tabSelecter = new TabSelectButton(1, 1);

			// Runs exactly once, a second after construction, because the callback returns false.
			Device.StartTimer(TimeSpan.FromSeconds(1), () =>
			{
				// Fills the time-range picker. Index 2 selects "1 Year", and its change event does
				// nothing yet because the flag is still false.
				if (!autocompleteflag)
				{
					TimeSelectPicker.Items.Add("1 Day");
					TimeSelectPicker.Items.Add("1 Month");
					TimeSelectPicker.Items.Add("1 Year");
					TimeSelectPicker.SelectedIndex = 2;
				}
				YearPicker.Items.Clear();
				YearPicker.IsVisible = true;
				// Holds the current year and the two before it, so index 2 selects the current
				// year; YearPickerChanged ignores this selection while the flag is false.
				for (int year = DateTime.Now.Year - 2; year <= DateTime.Now.Year; year++)
				{
					YearPicker.Items.Add(year + "");
				}
				YearPicker.SelectedIndex = 2;

				// Month items are zero-padded to two digits, e.g. 3 becomes "03", matching the
				// ToString("00") padding HomeLoaded uses when it compares against today.
				for (int moo = 1; moo < 13; moo++)
				{
					string Months = null;
					Months = moo + "";
					if (Months.Length < 2)
					{
						Months = "0" + Months;
					}
					MonthPicker.Items.Add(Months + "");
				}
				MonthPicker.SelectedItem = DateTime.Now.Month < 10 ? "0" + DateTime.Now.Month : "" + DateTime.Now.Month;
				// At first only days up to today are listed; DayPickerChanged later rebuilds the
				// list to the full month length.
				for (int day = 1; day <= DateTime.Now.Day; day++)
				{
					string DayList = "" + day;
					if (DayList.Length < 2)
						DayList = "0" + day;

					DayPicker.Items.Add(DayList);
				}
				// Setting the flag before selecting the day makes this day selection the event
				// that triggers the first HomeLoaded call, via DayPickerChanged; the selections
				// above stay silent.
				autocompleteflag = true;
				DayPicker.SelectedItem = DateTime.Now.Day < 10 ? "0" + DateTime.Now.Day : "" + DateTime.Now.Day;

				// Year20Picker spans 2001 up to the current year. Selecting its last item raises
				// Year20PickerChanged, which is not gated by the flag and so fetches the 20-year
				// chart right away.
				for (int year = 2001; year <= DateTime.Now.Year; year++)
				{
					Year20Picker.Items.Add(year + "");
				}

				Year20Picker.SelectedIndex = Year20Picker.Items.Count - 1;

				return false;
			});
		}
		/// <summary>
		/// Builds the whole view tree in code: a header with the inverter picker and today's
		/// energy, the energy and status labels, the time-range pickers, four charts, a footer, and
		/// a loading overlay. The four PlotViews sit at the same origin in a RelativeLayout, so
		/// their visibility decides which chart shows. The overlay is the second AbsoluteLayout
		/// child with proportional bounds 0,0,1,1, so when visible it covers the main content in
		/// gray at alpha 192 of 255. The hidden "Click Me!" button is wired to ItemClicked.
		/// </summary>
		private void InitializeComponent()
		{
			Title = "Production";

			Color labelColor = Color.FromHex("#446E94");
			Color valueColor = Color.FromHex("#0086FF");

			var clickButton = new Button
			{
				Text = "Click Me!",
				IsVisible = false,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				TextColor = Color.Blue
			};
			clickButton.Clicked += ItemClicked;

			id_Label = new Label { Text = "Inverter ID:", TextColor = labelColor, FontSize = 10 };
			id_Picker = new Picker { WidthRequest = 60, IsVisible = true, VerticalOptions = LayoutOptions.Center };
			id_Picker.SelectedIndexChanged += id_PickerChanged;
			homeproduction = new Image { Source = "homeenergy.png", IsVisible = true };
			production = new Label { Text = "TODAY ENERGY", TextColor = labelColor, WidthRequest = 100, FontSize = 13 };
			productvalue = new Label { Text = "--- ", FontSize = 15, TextColor = valueColor };

			var headerLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(10, 0, 0, 0),
				Children =
				{
					new StackLayout
					{
						Orientation = StackOrientation.Vertical,
						Padding = new Thickness(0, 0, 5, 0),
						Children = { id_Label, id_Picker }
					},
					homeproduction,
					new StackLayout
					{
						Orientation = StackOrientation.Vertical,
						Padding = new Thickness(20, 0, 0, 0),
						Children = { production, productvalue }
					}
				}
			};

			energytoday = new Label { Text = "TODAY ENERGY:", TextColor = labelColor, IsVisible = false };
			energyvalue = new Label { Text = "---", FontSize = 15, TextColor = valueColor, IsVisible = false };
			invstatus = new Label { Text = "INVERTER STATUS:", TextColor = labelColor, IsVisible = false };
			invstatusvalue = new Label { Text = "NO CONNECTION", TextColor = labelColor, IsVisible = false };
			energytotal = new Label { Text = "TOTAL ENERGY :", TextColor = labelColor, FontSize = 13 };
			energytotalvalue = new Label { Text = "---", FontSize = 15, TextColor = valueColor };

			var energyLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness(10, 0, 0, 0),
				Children =
				{
					new StackLayout { Orientation = StackOrientation.Horizontal, Children = { energytoday, energyvalue } },
					new StackLayout { Orientation = StackOrientation.Horizontal, Children = { invstatus, invstatusvalue } },
					new StackLayout { Orientation = StackOrientation.Horizontal, Children = { energytotal, energytotalvalue } }
				}
			};

			TimePicker = new XLabs.Forms.Controls.BindableRadioGroup
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Start,
				WidthRequest = 200,
				IsVisible = false,
				IsEnabled = false
			};
			TimePicker.SetBinding(XLabs.Forms.Controls.BindableRadioGroup.SelectedIndexProperty, "ItemSelected");
			TimePicker.SetValue(XLabs.Forms.Controls.BindableRadioGroup.FontSizeProperty, 6d);

			Lb_Time = new Label { Text = "Time :", FontSize = 16, TextColor = Color.Blue, VerticalOptions = LayoutOptions.Center, IsVisible = true };
			TimeSelectPicker = new Picker { WidthRequest = 150, HeightRequest = 45, IsVisible = true };
			TimeSelectPicker.SelectedIndexChanged += TimeSelectPickerChanged;

			YearPicker = new Picker { WidthRequest = 60, HeightRequest = 45, IsVisible = true };
			YearPicker.SelectedIndexChanged += YearPickerChanged;
			emonthtitle_year = new Label { Text = "/", TextColor = Color.Blue, IsVisible = true, VerticalOptions = LayoutOptions.Center };
			MonthPicker = new Picker { WidthRequest = 60, HeightRequest = 45, IsVisible = true };
			MonthPicker.SelectedIndexChanged += MonthPickerChanged;
			emonthtitle_month = new Label { Text = " / ", TextColor = Color.Blue, IsVisible = true, VerticalOptions = LayoutOptions.Center };
			DayPicker = new Picker { WidthRequest = 60, HeightRequest = 45, IsVisible = true };
			DayPicker.SelectedIndexChanged += DayPickerChanged;
			eyeartitle_year = new Label { Text = "Year :", TextColor = Color.Blue, IsVisible = false, VerticalOptions = LayoutOptions.Center };
			Year20Picker = new Picker { WidthRequest = 70, HeightRequest = 45, IsVisible = false };
			Year20Picker.SelectedIndexChanged += Year20PickerChanged;

			var timeLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness(10, 0, 0, 0),
				Children =
				{
					TimePicker,
					new StackLayout { Orientation = StackOrientation.Horizontal, Children = { Lb_Time, TimeSelectPicker } },
					new StackLayout
					{
						Orientation = StackOrientation.Horizontal,
						Children = { YearPicker, emonthtitle_year, MonthPicker, emonthtitle_month, DayPicker, eyeartitle_year, Year20Picker }
					}
				}
			};

			EDay = new PlotView { WidthRequest = 350, HeightRequest = 250, IsEnabled = false };
			EMonth = new PlotView { WidthRequest = 350, HeightRequest = 250, IsEnabled = false, IsVisible = false };
			EYear = new PlotView { WidthRequest = 350, HeightRequest = 250, IsEnabled = false, IsVisible = false };
			E20Year = new PlotView { WidthRequest = 350, HeightRequest = 250, IsEnabled = false, IsVisible = false };

			var chartLayout = new RelativeLayout();
			chartLayout.Children.Add(EDay, Constraint.RelativeToParent(parent => parent.X), Constraint.RelativeToParent(parent => parent.Y));
			chartLayout.Children.Add(EMonth, Constraint.RelativeToParent(parent => parent.X), Constraint.RelativeToParent(parent => parent.Y));
			chartLayout.Children.Add(EYear, Constraint.RelativeToParent(parent => parent.X), Constraint.RelativeToParent(parent => parent.Y));
			chartLayout.Children.Add(E20Year, Constraint.RelativeToParent(parent => parent.X), Constraint.RelativeToParent(parent => parent.Y));

			var chartContainer = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness(0, 0, 0, 0),
				Children = { chartLayout }
			};

			APP_VERSION = new Label { Text = "V 01.33 | ", TextColor = labelColor, FontSize = 10 };
			ContactUS = new Label { Text = "Contact US | ", TextColor = labelColor, FontSize = 10 };
			var contactTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			contactTap.Tapped += Btn_ContactUS;
			ContactUS.GestureRecognizers.Add(contactTap);

			var footerLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(10, 0, 0, 0),
				Children = { APP_VERSION, ContactUS }
			};

			Q_symbol = new Image { Source = "Q_symbol.png" };
			var symbolTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			symbolTap.Tapped += TapQ_symbol;
			Q_symbol.GestureRecognizers.Add(symbolTap);

			Btn_Download = new Button
			{
				Text = "Download",
				TextColor = Color.White,
				BackgroundColor = Color.FromHex("#33B9FF"),
				HeightRequest = 40,
				WidthRequest = 180,
				FontSize = 14,
				IsVisible = false
			};
			Btn_Download.Clicked += Btn_Download_Clicked;

			var mainLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Children =
				{
					clickButton,
					headerLayout,
					new BoxView { Color = Color.Blue, HeightRequest = 1, WidthRequest = 700 },
					energyLayout,
					new BoxView { Color = Color.Blue, HeightRequest = 1, WidthRequest = 700 },
					timeLayout,
					chartContainer,
					footerLayout,
					Q_symbol,
					Btn_Download
				}
			};

			overlay_text = new Label
			{
				Text = "LOADING...",
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
				TextColor = Color.White,
				FontAttributes = FontAttributes.Bold,
				IsVisible = true
			};
			loading = new ActivityIndicator
			{
				WidthRequest = 50,
				HeightRequest = 50,
				Color = Color.Blue,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				IsVisible = true,
				IsRunning = false
			};
			overlay = new ContentView
			{
				IsVisible = false,
				BackgroundColor = Color.FromRgba(128, 128, 128, 192),
				Padding = new Thickness(10, 0),
				Content = new StackLayout
				{
					Orientation = StackOrientation.Vertical,
					VerticalOptions = LayoutOptions.Center,
					Children = { overlay_text, loading }
				}
			};
			AbsoluteLayout.SetLayoutBounds(overlay, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(overlay, AbsoluteLayoutFlags.All);

			var rootLayout = new AbsoluteLayout
			{
				Children = { mainLayout, overlay }
			};

			Content = new ScrollView { Content = rootLayout };
		}
		/// <summary>
		/// Opens a setup page for the parent id returned by SelectionPush.showparent(). A
		/// 13-character id opens DC1SettingWifiPage, and any other length opens DC1_Equipment. The
		/// pushes are not awaited.
		/// </summary>
		public async void ItemClicked(object sender, EventArgs e)
		{
			String[] panel_info = SelectionPush.showparent();
			String parantid = panel_info[0];
			if (parantid.Length == 13)
			{
				Navigation.PushAsync(new DC1SettingWifiPage(LanguageRepo.DefaultPageRes().SelectEquipment, this.GetType().Name, parantid), false);
			}
			else
				Navigation.PushAsync(new DC1_Equipment(LanguageRepo.DefaultPageRes().SelectEquipment, this.GetType().Name, parantid), false);
		}
		/// <summary>
		/// Acts only after the initial fill; a call that arrives before then just sets
		/// autocompleteflag.
		/// </summary>
		public async void id_PickerChanged(object sender, EventArgs e)
		{
			if (autocompleteflag)
			{
				if (id_Picker.SelectedItem != null)
				{
					// Index 0 is a placeholder entry, so picker entry n maps to ListHTTP[n - 1].
					// For example, picking index 3 passes ListHTTP[2] to Picksn.
					if ((ListHTTP != null) && (id_Picker.SelectedIndex != 0))
					{
						String[] panel_info = SelectionPush.showparent();
						String parantid = panel_info[0];

						if ((ListHTTP != null) && (id_Picker.SelectedIndex != 0)) Picksn(parantid,ListHTTP[id_Picker.SelectedIndex - 1].ToString());
						else Picksn("","");

						// gotohome alternates between selections. When it is 1, the selection
						// turns the indicator on, schedules HomeLoaded(0) one second later and
						// sets gotohome to 0. When it is 0, the selection only sets it back to 1,
						// without loading.
						if ((gotohome == 1) && (id_Picker.SelectedIndex != 0))
						{//loaded
							gotohome = 0;
							indicator(true);
							Device.StartTimer(TimeSpan.FromSeconds(1), () =>
							{
								HomeLoaded(0);
								return false;
							});
						}
						else if (gotohome == 0)
						{//only select
							gotohome = 1;
						}
					}
				}
			}
			else
				autocompleteflag = true;
		}
		/// <summary>
		/// Stores the serials in datalog_choose and inverter_choose, which HomeLoaded copies when
		/// backmode is 0, and also in the request fields. It then shows the serial in the picker
		/// title, or the default prompt when index 0 is selected.
		/// </summary>
		public async void Picksn(String datalog_sn,String sn)
		{
			datalog_choose = datalog_sn;
			inverter_choose = sn;
			SelectInverter = sn;
			SerialDatalogger = datalog_sn;
			if (id_Picker.SelectedIndex != 0)
			{
				id_Picker.Title = LanguageRepo.DefaultPageRes().SelectInvertertitle + " : " + sn;
			}
			else
			{
				id_Picker.Title = centralwaspromapInverter_choose;
			}
		}
		/// <summary>
		/// For action 0, optionally fetches the latest readings, then the chart for the selected
		/// year, month or day. On success it passes the cached response to UpYearModel,
		/// UpMonthModel or UpDayModel and fills the energy and status labels. Any other action
		/// value only resets state and shows the indicator.
		/// </summary>
		public async void HomeLoaded(int action)
		{//load data

			// The chart caches are emptied unless the second page from the top of the navigation
			// stack is a DC1_ProductionPage or a DC1SettingWifiPage.
			int navHis = Navigation.NavigationStack.Count;
			string namePage = Navigation.NavigationStack[navHis - 1].GetType().Name;
			string namePage2 = Navigation.NavigationStack[navHis - 2].GetType().Name;

			if ((!namePage2.Equals("DC1_ProductionPage")) && (!namePage2.Equals("DC1SettingWifiPage")))
			{
				RealTimeDataArrayList = new ArrayList();
				DayModelArrayList = new ArrayList();
				MonthModelArrayList = new ArrayList();
				YearModelArrayList = new ArrayList();
				Year20ModelArrayList = new ArrayList();
			}
		
			if (backmode == 0)
			{
				SelectInverter = inverter_choose;
				SerialDatalogger = datalog_choose;
			};
			backmode = 0;
			indicator(true);

			if (action == 0)
			{
				// dateday joins the picker items with dashes, e.g. month "03" and day "07" give
				// the year followed by -03-07. It is compared with today's date, padded the same
				// way.
				var dateday = YearPicker.Items[YearPicker.SelectedIndex] + "-" + MonthPicker.Items[MonthPicker.SelectedIndex] + "-" + DayPicker.Items[DayPicker.SelectedIndex];
				string datalogger = string.IsNullOrEmpty(SerialDatalogger) ? GlobalVariables.Datalog : SerialDatalogger;
				string HttpResultTduy = "";

				// Latest readings are requested only in day mode (index 0), or in year mode when
				// the picked day is today. Otherwise HttpResultTduy stays empty, and invstatus is
				// hidden once a chart loads.
				if (((TimeSelectPicker.SelectedIndex == 2) && (dateday.Equals(DateTime.Now.Year + "-" + DateTime.Now.Month.ToString("00") + "-" + DateTime.Now.Day.ToString("00")))) || (TimeSelectPicker.SelectedIndex == 0))
				{
					try
					{
						// Unlike the chart requests, this one sends SerialDatalogger without the
						// GlobalVariables.Datalog fallback. Any exception leaves the result empty.
						HttpAPIOnMain.Http_API_NewByPassTokenFLEX httpAPIGetLastData = new HttpAPIOnMain.Http_API_NewByPassTokenFLEX("prod/api/inverterDataByColumn.htm?datalogSn=" + SerialDatalogger + "&inverterSn=" + SelectInverter + "&columns=outputpower,eactoday,eactotal,status");
						var resultGetLastData = await httpAPIGetLastData.SendData(null, MainPage.HttpURL);
						HttpResultTduy = resultGetLastData.ToString();
					}
					catch (Exception) { }
				}
				System.Diagnostics.Debug.WriteLine("----------------- " + HttpResultTduy);
				// The exact strings "DOCTYPE" and "false" are treated as no data, the same check
				// the chart responses get.
				if ((HttpResultTduy.Equals("DOCTYPE")) || (HttpResultTduy.Equals("false")))
					HttpResultTduy = "";

				if (TimeSelectPicker.SelectedIndex == 2)
				{//year
					String HttpResult_year = "";
					// When the cache is not empty, no request is sent. HttpResult_year then stays
					// empty, and control falls to the branch that hides the indicator and enables
					// Chartview.
					if (YearModelArrayList.Count == 0)
					{
						try
						{

                            HttpAPIOnMain.Http_API_NewByPassTokenFLEX httpAPIYear = new HttpAPIOnMain.Http_API_NewByPassTokenFLEX("prod/api/inverterChart.htm?optType=2&datalogSn=" + datalogger + "&inverterSn=" + SelectInverter + "&date=" + YearPicker.Items[YearPicker.SelectedIndex]);
							var resultyear = await httpAPIYear.SendData(null, MainPage.HttpURL);
							HttpResult_year = resultyear.ToString();
						}
						catch (Exception) { }
						if ((HttpResult_year.Equals("DOCTYPE")) || (HttpResult_year.Equals("false")))
							HttpResult_year = "";
					}

					if (!HttpResult_year.Equals(""))
					{
						YearModelArrayList = new ArrayList();
						YearModelArrayList.Add(HttpResult_year);
						UpYearModel(0);
						if (!HttpResultTduy.Equals(""))
						{
							// A reading without a dash is not parsed and only the indicator is
							// hidden. Otherwise RemoveSymbol splits it, and elements 2, 3 and 4
							// fill the period energy, the total energy and the status.
							if (HttpResultTduy.Contains("-"))
							{
								String[] Tduy = null;
								Tduy = RemoveSymbol(HttpResultTduy);

								energyvalue.Text = Tduy[2] + " kWh";
								energytotalvalue.Text = Tduy[3] + " kWh";
								energytoday.Text = YearPicker.Items[YearPicker.SelectedIndex] + ":";
								invstatus.IsVisible = true;
								invstatusvalue.IsVisible = true;
								// Status "2" shows Inv_Norml, "3" shows Inv_Fault, "0" or "1"
								// shows Inv_Waiting, and any other code is shown as received.
								if (Tduy[4].Equals("2")) { invstatusvalue.Text = LanguageRepo.DefaultPageRes().Inv_Norml; }
								else if (Tduy[4].Equals("3")) { invstatusvalue.Text = LanguageRepo.DefaultPageRes().Inv_Fault; }
								else if (Tduy[4].Equals("0") | Tduy[4].Equals("1")) { invstatusvalue.Text = LanguageRepo.DefaultPageRes().Inv_Waiting; }
								else { invstatusvalue.Text = Tduy[4]; };
							}
							else indicator(false);
						}
						else invstatus.IsVisible = false;
					}
					else
					{
						indicator(false);
						Chartview.IsEnabled = true;
					}
				}
				else if (TimeSelectPicker.SelectedIndex == 1)
				{
					// Year and month are joined with no separator, e.g. month "03" gives the year
					// digits followed by 03. The result is sent as the date of an optType=1 chart
					// request.
					String DateMonth = YearPicker.Items[YearPicker.SelectedIndex] + "" + MonthPicker.Items[MonthPicker.SelectedIndex];
					String HttpResult_month = "";
					if (MonthModelArrayList.Count == 0)
					{
						try
						{
                            HttpAPIOnMain.Http_API_NewByPassTokenFLEX httpAPIMonth = new HttpAPIOnMain.Http_API_NewByPassTokenFLEX("prod/api/inverterChart.htm?optType=1&datalogSn=" + datalogger + "&inverterSn=" + SelectInverter + "&date=" + DateMonth);
							var resultmonth = await httpAPIMonth.SendData(null, MainPage.HttpURL);
							HttpResult_month = resultmonth.ToString();
						}
						catch (Exception) { }
						if ((HttpResult_month.Equals("DOCTYPE")) || (HttpResult_month.Equals("false")))
							HttpResult_month = "";
					}
					if (!HttpResult_month.Equals(""))
					{
						MonthModelArrayList = new ArrayList();
						MonthModelArrayList.Add(HttpResult_month);
						UpMonthModel(0);
						if (!HttpResultTduy.Equals(""))
						{
							if (HttpResultTduy.Contains("-"))
							{
								String[] Tduy = null;
								Tduy = RemoveSymbol(HttpResultTduy);

								energyvalue.Text = Tduy[2] + " kWh";
								energytotalvalue.Text = Tduy[3] + " kWh";
								energytoday.Text = MonthPicker.Items[MonthPicker.SelectedIndex] + ":";
								invstatus.IsVisible = true;
								invstatusvalue.IsVisible = true;
								if (Tduy[4].Equals("2")) { invstatusvalue.Text = LanguageRepo.DefaultPageRes().Inv_Norml; }
								else if (Tduy[4].Equals("3")) { invstatusvalue.Text = LanguageRepo.DefaultPageRes().Inv_Fault; }
								else if (Tduy[4].Equals("0") | Tduy[4].Equals("1")) { invstatusvalue.Text = LanguageRepo.DefaultPageRes().Inv_Waiting; }
								else { invstatusvalue.Text = Tduy[4]; };
							}
							else indicator(false);
						}
						else invstatus.IsVisible = false;
					}
					else
					{
						indicator(false);
						Chartview.IsEnabled = true;
					}
				}
				else
				{
					// Day mode sends the year, month and day digits with no separators, e.g. the
					// year followed by 0307, as an optType=0 request; the label built below uses
					// slashes instead.
					String DateDay = YearPicker.Items[YearPicker.SelectedIndex] + "" + MonthPicker.Items[MonthPicker.SelectedIndex] + "" + DayPicker.Items[DayPicker.SelectedIndex];
					String HttpResult_day = "";
					if (DayModelArrayList.Count == 0)
					{
						try
						{
                            HttpAPIOnMain.Http_API_NewByPassTokenFLEX httpAPIDay = new HttpAPIOnMain.Http_API_NewByPassTokenFLEX("prod/api/inverterChart.htm?optType=0&datalogSn=" + datalogger + "&inverterSn=" + SelectInverter + "&date=" + DateDay);
							var resulttoday = await httpAPIDay.SendData(null, MainPage.HttpURL);
							HttpResult_day = resulttoday.ToString();
						}
						catch (Exception) { }
						if ((HttpResult_day.Equals("DOCTYPE")) || (HttpResult_day.Equals("false")))
							HttpResult_day = "";
					}
					if (!HttpResult_day.Equals(""))
					{
						DayModelArrayList = new ArrayList();
						DayModelArrayList.Add(HttpResult_day);
						UpDayModel(0);
						if (!HttpResultTduy.Equals(""))
						{
							if (HttpResultTduy.Contains("-"))
							{
								String[] Tduy = null;
								Tduy = RemoveSymbol(HttpResultTduy);

								energyvalue.Text = Tduy[2] + " kWh";
								energytotalvalue.Text = Tduy[3] + " kWh";
								energytoday.Text = YearPicker.Items[YearPicker.SelectedIndex] + "/" + MonthPicker.Items[MonthPicker.SelectedIndex] + "/" + DayPicker.Items[DayPicker.SelectedIndex] + " :";
								invstatus.IsVisible = true;
								invstatusvalue.IsVisible = true;
								if (Tduy[4].Equals("2")) { invstatusvalue.Text = LanguageRepo.DefaultPageRes().Inv_Norml; }
								else if (Tduy[4].Equals("3")) { invstatusvalue.Text = LanguageRepo.DefaultPageRes().Inv_Fault; }
								else if (Tduy[4].Equals("0") | Tduy[4].Equals("1")) { invstatusvalue.Text = LanguageRepo.DefaultPageRes().Inv_Waiting; }
								else { invstatusvalue.Text = Tduy[4]; };
							}
							else indicator(false);
						}
						else invstatus.IsVisible = false;
					}
					else
					{
						indicator(false);
						Chartview.IsEnabled = true;
					}
				}
			}
		}
		/// <summary>
		/// Shows only the pickers for the chosen mode: index 2 shows the year, 1 shows year and
		/// month, 0 shows year, month and day, and any other index shows the 20-year picker. This
		/// handler does not load data itself.
		/// </summary>
		public void TimeSelectPickerChanged(object sender, EventArgs e)
		{
			if (autocompleteflag)
			{
				Heightview.HeightRequest = 410;
				if (TimeSelectPicker.SelectedIndex == 2)
				{//year
					Lb_Time.IsVisible = true;
					Lb_Time.Text = LanguageRepo.DefaultPageRes().select_time + LanguageRepo.DefaultPageRes().TimeSelectPicker_Item_1 + " :"; ;
					YearPicker.IsVisible = true;
					emonthtitle_year.IsVisible = false;
					MonthPicker.IsVisible = false;
					emonthtitle_month.IsVisible = false;
					DayPicker.IsVisible = false;
					eyeartitle_year.IsVisible = false;
					Year20Picker.IsVisible = false;
				}
				else if (TimeSelectPicker.SelectedIndex == 1)
				{//month
					Lb_Time.IsVisible = true;
					Lb_Time.Text = LanguageRepo.DefaultPageRes().select_time + LanguageRepo.DefaultPageRes().TimeSelectPicker_Item_2 + " :"; ;
					YearPicker.IsVisible = true;
					emonthtitle_year.IsVisible = true;
					MonthPicker.IsVisible = true;
					emonthtitle_month.IsVisible = false;
					DayPicker.IsVisible = false;
					eyeartitle_year.IsVisible = false;
					Year20Picker.IsVisible = false;
				}
				else if (TimeSelectPicker.SelectedIndex == 0)
				{//day
					Lb_Time.IsVisible = true;
					Lb_Time.Text = LanguageRepo.DefaultPageRes().select_time + LanguageRepo.DefaultPageRes().TimeSelectPicker_Item_2 + " :"; ;
					YearPicker.IsVisible = true;
					emonthtitle_year.IsVisible = true;
					MonthPicker.IsVisible = true;
					emonthtitle_month.IsVisible = true;
					DayPicker.IsVisible = true;
					eyeartitle_year.IsVisible = false;
					Year20Picker.IsVisible = false;
				}
				else
				{//20 Year
					Lb_Time.IsVisible = true;
					Lb_Time.Text = LanguageRepo.DefaultPageRes().select_time + LanguageRepo.DefaultPageRes().TimeSelectPicker_Item_3 + " :"; ;
					YearPicker.IsVisible = false;
					emonthtitle_year.IsVisible = false;
					MonthPicker.IsVisible = false;
					emonthtitle_month.IsVisible = false;
					DayPicker.IsVisible = false;
					eyeartitle_year.IsVisible = true;
					Year20Picker.IsVisible = true;
					// Reselecting the last year raises Year20PickerChanged whenever the index
					// actually changes, and that handler fetches the 20-year chart.
					Year20Picker.SelectedIndex = Year20Picker.Items.Count - 1;
				}
			}
		}
		/// <summary>
		/// Works out the month length from the month item, rebuilds the day list when its count
		/// differs, then reloads. A year divisible by 4 gives February 29 days. The SelectedIndex
		/// &gt;= 0 check skips events raised while no day is selected.
		/// </summary>
		public async void DayPickerChanged(object sender, EventArgs e)
		{
			if (autocompleteflag && DayPicker.SelectedIndex >= 0)
			{
				var days = 0;
				if (MonthPicker.SelectedItem == null) { }
				else if ((MonthPicker.SelectedItem.ToString().Equals("01")) || (MonthPicker.SelectedItem.ToString().Equals("03")) || (MonthPicker.SelectedItem.ToString().Contains("05"))
				   || (MonthPicker.SelectedItem.ToString().Equals("07")) || (MonthPicker.SelectedItem.ToString().Equals("08")) || (MonthPicker.SelectedItem.ToString().Equals("10"))
				   || (MonthPicker.SelectedItem.ToString().Equals("12")))
				{
					days = 31;
				}
				else if ((MonthPicker.SelectedItem.ToString().Equals("04")) || (MonthPicker.SelectedItem.ToString().Equals("06")) || (MonthPicker.SelectedItem.ToString().Equals("09"))
				   || (MonthPicker.SelectedItem.ToString().Equals("11")))
				{
					days = 30;
				}
				else if ((int.Parse(YearPicker.Items[YearPicker.SelectedIndex]) % 4) == 0)
				{
					days = 29;
				}
				else
				{
					days = 28;
				}
				// If the old day is below the new length, the list is rebuilt and today's day
				// number is selected. Otherwise the last day is selected: day 31 with month "04"
				// gives 30 items with "30" selected. Each SelectedItem assignment raises this
				// handler again, which then finds the counts equal and goes straight to
				// HomeLoaded.
				if (days != DayPicker.Items.Count)
				{
					// The old day is read here, before Clear empties the items.
					if (int.Parse(DayPicker.Items[DayPicker.SelectedIndex]) < days)
					{
						DayPicker.Items.Clear();
						for (int day = 1; day <= days; day++)
						{
							String whoDay = day.ToString();
							if (whoDay.Length == 1) whoDay = "0" + whoDay;
							DayPicker.Items.Add(whoDay);
						}
						DayPicker.SelectedItem = DateTime.Now.Day < 10 ? "0" + DateTime.Now.Day : "" + DateTime.Now.Day;
					}
					else
					{
						DayPicker.Items.Clear();
						for (int day = 1; day <= days; day++)
						{
							String whoDay = day.ToString();
							if (whoDay.Length == 1) whoDay = "0" + whoDay;
							DayPicker.Items.Add(whoDay);
						}
						String day2 = days.ToString();
						if (day2.Length == 1) day2 = "0" + day2;
						DayPicker.SelectedItem = day2;
					}
				}
				HomeLoaded(0);
			}
		}
		/// <summary>
		/// Once the pickers are filled, a month change reloads data for the current mode.
		/// </summary>
		public async void MonthPickerChanged(object sender, EventArgs e)
		{
			if (autocompleteflag)
			{
				HomeLoaded(0);
			}
		}
		public async void YearPickerChanged(object sender, EventArgs e)
		{
			// The count check skips events raised while YearPicker holds fewer than its three
			// years, such as right after the timer clears it.
			if ((YearPicker.Items.Count > 2) && (autocompleteflag))
			{
				HomeLoaded(0);
			}
		}
		/// <summary>
		/// Always discards the cached 20-year response and sends an optType=3 request for the
		/// selected year, with the same datalogger fallback as HomeLoaded. On success,
		/// UpYear20Model(0) receives the response; otherwise the indicator is hidden and Chartview
		/// is enabled. This handler runs even before autocompleteflag is set.
		/// </summary>
		public async void Year20PickerChanged(object sender, EventArgs e)
		{
			if (Year20Picker.Items.Count > 1)
			{
				indicator(true);

				var HttpResult_year_20 = "";
				var datalogger = string.IsNullOrEmpty(SerialDatalogger) ? GlobalVariables.Datalog : SerialDatalogger;

				Year20ModelArrayList = new ArrayList();
				try
				{
					HttpAPIOnMain.Http_API_NewByPassTokenFLEX httpAPIYear_20 = new HttpAPIOnMain.Http_API_NewByPassTokenFLEX("prod/api/inverterChart.htm?optType=3&datalogSn=" + datalogger + "&inverterSn=" + SelectInverter + "&date=" + Year20Picker.Items[Year20Picker.SelectedIndex]);
					var resultyear_20 = await httpAPIYear_20.SendData(null, MainPage.HttpURL);
					HttpResult_year_20 = resultyear_20.ToString();
				}
				catch (Exception) { }
				if ((HttpResult_year_20.Equals("DOCTYPE")) || (HttpResult_year_20.Equals("false")))
					HttpResult_year_20 = "";

				if (!HttpResult_year_20.Equals(""))
				{
					Year20ModelArrayList = new ArrayList();
					Year20ModelArrayList.Add(HttpResult_year_20);
					UpYear20Model(0);
				}
				else
				{
					indicator(false);
					Chartview.IsEnabled = true;
				}
			}
		}
	}
}
