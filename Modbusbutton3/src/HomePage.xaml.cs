/*
 * Builds the home screen in code and draws its energy history charts from the inverter over
 * Modbus. The constructor lays out the controls, copies the label and alert tables for
 * Global.LanguageSet, and fills the range picker. OnAppearing calls Open_Sure, and OnDisappearing
 * drops the HomeRefresh and HomeDraw subscriptions. The month and year handlers each write one
 * offset register with function 6, read a block of input registers with function 4, and turn
 * two-register totals into columns. They share the connect instance, the date fields, the scale
 * factors and the axis maxima, and YearPickerChanged fills MonthPicker before a month can be
 * drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OxyPlot;
using Newtonsoft.Json;
using Plugin.Connectivity;


using Plugin.Settings;
using Plugin.Settings.Abstractions;


using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup;
using OxyPlot.Series;



namespace Modbusbutton3
{
	// Learn more about making custom code visible in the Xamarin.Forms previewer
	// by visiting https://aka.ms/xamarinforms-previewer
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomePage : ContentPage
	{
		/// <summary>
		/// These controls are created in code by InitializeComponent below. GetAddress_Click and
		/// the picker handlers assume it has already run.
		/// </summary>
		Image homeenergy;
		Label energytoday;
		Label energyvalue;
		Label invstatus;
		Label invstatusvalue;
		Label energytotal;
		Label energytotalvalue;
		Image rtwoimage;
		Label inv_output;
		Label inv_output_val;
		Image rtwoimageun;
		Label consumption_label;
		Label consumption_val;
		Image rtwoimage1;
		Label sell;
		Label sell_val;
		Image rtwoimage1un;
		Label buy;
		Label buy_val;
		/// <summary>
		/// A radio group despite its name. Its SelectedIndex is bound to ItemSelected on the
		/// binding context, and it starts hidden and disabled.
		/// </summary>
		XLabs.Forms.Controls.BindableRadioGroup TimePicker;
		Label Lb_Time;
		Picker TimeSelectPicker;
		Label emonthtitle_year;
		Picker YearPicker;
		Label emonthtitle_month;
		Picker MonthPicker;
		Label eyeartitle_year;
		Picker Year20Picker;
		OxyPlot.Xamarin.Forms.PlotView EDay;
		OxyPlot.Xamarin.Forms.PlotView EMonth;
		OxyPlot.Xamarin.Forms.PlotView EYear;
		OxyPlot.Xamarin.Forms.PlotView E20Year;
		Label APP_VERSION;
		

			/// <summary>
			/// Builds the page in code. The four PlotViews share the same origin in one
			/// RelativeLayout, and only EDay starts visible, so showing a chart means hiding the
			/// other three.
			/// </summary>
			void InitializeComponent()
				{
				Color titleColor = Color.FromHex("#446E94");
				Color valueColor = Color.FromHex("#0086FF");

				homeenergy = new Image { Source = "homeenergy.png", IsVisible = true };
				energytoday = new Label { Text = "ENERGY TODAY", TextColor = titleColor, WidthRequest = 180 };
				energyvalue = new Label { Text = "--- Wh", FontSize = 15, TextColor = valueColor };
				var todayStack = new StackLayout
					{
					Orientation = StackOrientation.Vertical,
					Padding = new Thickness(20, 0, 0, 0),
					Children = { energytoday, energyvalue }
					};
				var todayRow = new StackLayout
					{
					Orientation = StackOrientation.Horizontal,
					Padding = new Thickness(20, 0, 0, 0),
					Children = { homeenergy, todayStack }
					};

				invstatus = new Label { Text = "INVERTER STATUS:", TextColor = titleColor };
				invstatusvalue = new Label { Text = "NO CONNECTION", TextColor = valueColor };
				var statusRow = new StackLayout
					{
					Orientation = StackOrientation.Horizontal,
					Children = { invstatus, invstatusvalue }
					};
				energytotal = new Label { Text = "ENERGY TOTAL :", TextColor = titleColor, WidthRequest = 180 };
				energytotalvalue = new Label { Text = "--- Wh", FontSize = 15, TextColor = valueColor };
				var totalRow = new StackLayout
					{
					Orientation = StackOrientation.Horizontal,
					Children = { energytotal, energytotalvalue }
					};
				var statusStack = new StackLayout
					{
					Orientation = StackOrientation.Vertical,
					Padding = new Thickness(10, 0, 0, 0),
					Children = { statusRow, totalRow }
					};

				rtwoimage = new Image { Source = "lIcon_bk.png" };
				inv_output = new Label { Text = "Production", TextColor = titleColor, FontSize = 13 };
				inv_output_val = new Label { Text = "---", FontSize = 13, TextColor = valueColor };
				var productionRow = new StackLayout
					{
					Orientation = StackOrientation.Horizontal,
					Children =
						{
						rtwoimage,
						new StackLayout
							{
							Orientation = StackOrientation.Vertical,
							WidthRequest = 90,
							Children = { inv_output, inv_output_val }
							}
						}
					};
				rtwoimageun = new Image { Source = "cIcon_bk.png" };
				consumption_label = new Label { Text = "Consumption", TextColor = titleColor, FontSize = 13 };
				consumption_val = new Label { Text = "---", FontSize = 13, TextColor = valueColor };
				var consumptionRow = new StackLayout
					{
					Orientation = StackOrientation.Horizontal,
					Children =
						{
						rtwoimageun,
						new StackLayout
							{
							Orientation = StackOrientation.Vertical,
							WidthRequest = 90,
							Children = { consumption_label, consumption_val }
							}
						}
					};
				var leftPowerStack = new StackLayout
					{
					Orientation = StackOrientation.Vertical,
					Padding = new Thickness(10, 0, 0, 0),
					Children = { productionRow, consumptionRow }
					};

				rtwoimage1 = new Image { Source = "sIcon_bk.png" };
				sell = new Label { Text = "Feed-in", TextColor = titleColor, FontSize = 13 };
				sell_val = new Label { Text = "---", FontSize = 13, TextColor = valueColor };
				var sellRow = new StackLayout
					{
					Orientation = StackOrientation.Horizontal,
					Children =
						{
						rtwoimage1,
						new StackLayout
							{
							Orientation = StackOrientation.Vertical,
							WidthRequest = 90,
							Children = { sell, sell_val }
							}
						}
					};
				rtwoimage1un = new Image { Source = "pIcon_bk.png" };
				buy = new Label { Text = "Purchased", TextColor = titleColor, FontSize = 13 };
				buy_val = new Label { Text = "---", FontSize = 13, TextColor = valueColor };
				var buyRow = new StackLayout
					{
					Orientation = StackOrientation.Horizontal,
					Children =
						{
						rtwoimage1un,
						new StackLayout
							{
							Orientation = StackOrientation.Vertical,
							WidthRequest = 90,
							Children = { buy, buy_val }
							}
						}
					};
				var rightPowerStack = new StackLayout
					{
					Orientation = StackOrientation.Vertical,
					Padding = new Thickness(0, 0, 0, 0),
					Children = { sellRow, buyRow }
					};
				var powerRow = new StackLayout
					{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.Start,
					Children =
						{
						leftPowerStack,
						new BoxView { VerticalOptions = LayoutOptions.Fill, WidthRequest = 1, HeightRequest = 110, Color = Color.Blue },
						rightPowerStack
						}
					};

				TimePicker = new XLabs.Forms.Controls.BindableRadioGroup
					{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.Start,
					FontSize = 6,
					WidthRequest = 200,
					IsVisible = false,
					IsEnabled = false
					};
				TimePicker.SetBinding(XLabs.Forms.Controls.BindableRadioGroup.SelectedIndexProperty, "ItemSelected");
				Lb_Time = new Label
					{
					Text = "Time :",
					FontSize = 16,
					TextColor = Color.Blue,
					VerticalOptions = LayoutOptions.Center,
					IsVisible = true
					};
				TimeSelectPicker = new Picker { WidthRequest = 150, HeightRequest = 45, IsVisible = true };
				TimeSelectPicker.SelectedIndexChanged += TimeSelectPickerChanged;
				var timeRow = new StackLayout
					{
					Orientation = StackOrientation.Horizontal,
					Children = { Lb_Time, TimeSelectPicker }
					};
				emonthtitle_year = new Label { Text = "Year :", TextColor = Color.Blue, VerticalOptions = LayoutOptions.Center, IsVisible = false };
				YearPicker = new Picker { WidthRequest = 60, HeightRequest = 45, IsVisible = false };
				YearPicker.SelectedIndexChanged += YearPickerChanged;
				emonthtitle_month = new Label { Text = "Month :", TextColor = Color.Blue, VerticalOptions = LayoutOptions.Center, IsVisible = false };
				MonthPicker = new Picker { WidthRequest = 60, HeightRequest = 45, IsVisible = false };
				MonthPicker.SelectedIndexChanged += MonthPickerChanged;
				eyeartitle_year = new Label { Text = "Year :", TextColor = Color.Blue, VerticalOptions = LayoutOptions.Center, IsVisible = false };
				Year20Picker = new Picker { WidthRequest = 70, HeightRequest = 45, IsVisible = false };
				Year20Picker.SelectedIndexChanged += Year20PickerChanged;
				var dateRow = new StackLayout
					{
					Orientation = StackOrientation.Horizontal,
					Children = { emonthtitle_year, YearPicker, emonthtitle_month, MonthPicker, eyeartitle_year, Year20Picker }
					};
				var pickerStack = new StackLayout
					{
					Orientation = StackOrientation.Vertical,
					Padding = new Thickness(10, 0, 0, 0),
					Children = { TimePicker, timeRow, dateRow }
					};

				EDay = new OxyPlot.Xamarin.Forms.PlotView { WidthRequest = 350, HeightRequest = 250, IsEnabled = false };
				EMonth = new OxyPlot.Xamarin.Forms.PlotView { WidthRequest = 350, HeightRequest = 250, IsEnabled = false, IsVisible = false };
				EYear = new OxyPlot.Xamarin.Forms.PlotView { WidthRequest = 350, HeightRequest = 250, IsEnabled = false, IsVisible = false };
				E20Year = new OxyPlot.Xamarin.Forms.PlotView { WidthRequest = 350, HeightRequest = 250, IsEnabled = false, IsVisible = false };
				var chartLayout = new RelativeLayout();
				chartLayout.Children.Add(EDay, Constraint.RelativeToParent(parent => parent.X), Constraint.RelativeToParent(parent => parent.Y));
				chartLayout.Children.Add(EMonth, Constraint.RelativeToParent(parent => parent.X), Constraint.RelativeToParent(parent => parent.Y));
				chartLayout.Children.Add(EYear, Constraint.RelativeToParent(parent => parent.X), Constraint.RelativeToParent(parent => parent.Y));
				chartLayout.Children.Add(E20Year, Constraint.RelativeToParent(parent => parent.X), Constraint.RelativeToParent(parent => parent.Y));
				var chartStack = new StackLayout
					{
					Orientation = StackOrientation.Vertical,
					Padding = new Thickness(0, 0, 0, 0),
					Children = { chartLayout }
					};

				APP_VERSION = new Label { Text = "V 01.33 ", TextColor = titleColor, FontSize = 10 };
				var versionStack = new StackLayout
					{
					Orientation = StackOrientation.Vertical,
					Padding = new Thickness(10, 0, 0, 0),
					Children = { APP_VERSION }
					};

				var mainStack = new StackLayout
					{
					Orientation = StackOrientation.Vertical,
					Children =
						{
						todayRow,
						new BoxView { Color = Color.Blue, HeightRequest = 1, WidthRequest = 700 },
						statusStack,
						new BoxView { Color = Color.Blue, HeightRequest = 1, WidthRequest = 700 },
						powerRow,
						new BoxView { Color = Color.Blue, HeightRequest = 1, WidthRequest = 700 },
						pickerStack,
						chartStack,
						versionStack
						}
					};
				Content = new ScrollView { Content = mainStack };
				}

		// The names below are used by the other pieces of HomePage and declared in none of them.
		// The language tables follow DC1_HomePage, whose home view has the same labels and indexes.
		public String[] Lang_EN = {"ENERGY TODAY","ENERGY TODAY:","INVERTER STATUS:","ENERGY TOTAL:","NO CONNECTION","Production[W]","Hour","Home","Daily","Month","Year","20Y","Contact US","Term of Service","Day","Production[Wh]","TOTAL POWER :","Production","Consumption","Feed-in","Purchased","Grid Error Lock: ","Time:"};
		/// <summary>
		/// Each table holds 23 entries whose indexes must line up across languages. Entries 8 to 11
		/// become the range picker items, and entries 9, 14 and 19 are passed to the chart drawing.
		/// </summary>
		public String[] Lang_CH = {"今日電量","今日電量","逆變器狀態:","總發電量 :","無連線","發電量[瓦]","小時","首頁","Daily","Month","Year","20Y","Contact US","Term of Service","Day","發電量[瓦時]","TOTAL POWER :","Production","Consumption","Feed-in","Purchased","Grid Error Lock: ","時間:"};
		public String[] Lang_DE = {"ENERGIE TODAY","ENERGIE TODAY","WECHSELRICHTERSTATUS:","ENERGIE GESAMT:","KEINE VERBINDUNG","Produktion [W]","Stunde","Startseite","Täglich","Monat","Jahr","20 Jahre","Kontaktieren Sie uns","Betriebsdauer","Tag","Produktion[Wh]","GESAMTLEISTUNG :","Produktion","Verbrauch","Einspeisung","Gekauft","Sperre wegen Netzfehler: ","Zeit:"};
		public String[] Lang_FR = {"ENERGIE PRODUITE DU JOUR","ENERGIE PRODUITE DU JOUR","ÉTAT DE L'ONDULEUR :","ENERGIE PRODUITE TOTALE :","AUCUNE CONNEXION","Production [W]","Heure","Accueil","Journalière","Mensuelle","Annuelle","Sur 20 années","Contactez-nous","Conditions d'utilisation","Jour","Production d'énergie [Wh]","PUISSANCE TOTALE :","Production","Consommation","Injection","Achat","Paramètres réseau vérouillés: ","Heure:"};
		public String[] Lang_JP = {"今日の発電量","今日の発電量:","パワコンのステータス:","積算発電量:","未接続","現在の生産[W]","時間","ホーム","毎日","月","年","20年","お問い合せ","利用規約","日","現在の生産[Wh]","総電力 :", "発電",     "消費",    "売電",    "買電",    "グリッド ロック: ","時間:"};
		/// <summary>
		/// Filled once in the constructor with a copy of the chosen language table; label lookups
		/// read from here.
		/// </summary>
		string[] Lang_Output;
		string[] Lang_Display;

		/// <summary>
		/// The one Modbus link used by both chart handlers. Each reads connect.recievedata right
		/// after its read request, so these requests must not interleave.
		/// </summary>
		Modbus connect = new Modbus();
		int thisyear, thismonth, today;
		int ScreenWidth;
		int run_times = 0;
		int scale_factor_raw;
		double readdata;
		/// <summary>
		/// Both maxima start at 10 and only rise, so an axis keeps the largest value seen since the
		/// page was built, even after a smaller month or year is picked.
		/// </summary>
		double MaxEMonth = 10, MaxEYear = 10;
		DateTime NowDate, startMonth, endMonth;
		int max_2147483647_int = 2147483647;
		// initial_factor sets these from the inverter; until then they hold its most common values.
		double Scale_V = 0.1, Scale_Idc = 0.01, Scale_Iac = 0.01, Scale_W = 1, Scale_Wh = 1;
		/// <summary>
		/// Multipliers applied to raw two-register totals before the division by 1000. The daily
		/// factor serves the month chart and the monthly factor the year chart.
		/// </summary>
		double Scale_Wh_Drawing_QuarterlyEnergy = 1, Scale_Wh_Drawing_DailyEnergy = 1, Scale_Wh_Drawing_MonthlyEnergy = 1;
		double Scale_Wh_TodayEnergy_1072 = 10, Scale_Wh_LifeEnergy_1076 = 10, Scale_Wh_TodayEnergy_53248 = 1, Scale_Wh_LifeEnergy_53252 = 1;

		public HomePage()
			{
			// Must run first, because TimeSelectPicker, set at the end, exists only after this
			// call.
			InitializeComponent();
			Global.nowpage = 0;
			switch (Global.LanguageSet)
				{
				// LanguageSet 1 to 4 picks Chinese, German, French or Japanese; any other value
				// falls back to English.
				case 1: FunctionTable.CopyString(Lang_CH, ref Lang_Output); FunctionTable.CopyString(lang.Lang_CH_DisplayAlert, ref Lang_Display); break;
				case 2: FunctionTable.CopyString(Lang_DE, ref Lang_Output); FunctionTable.CopyString(lang.Lang_DE_DisplayAlert, ref Lang_Display); break;
				case 3: FunctionTable.CopyString(Lang_FR, ref Lang_Output); FunctionTable.CopyString(lang.Lang_FR_DisplayAlert, ref Lang_Display); break;
				case 4: FunctionTable.CopyString(Lang_JP, ref Lang_Output); FunctionTable.CopyString(lang.Lang_JP_DisplayAlert, ref Lang_Display); break;
				default: FunctionTable.CopyString(Lang_EN, ref Lang_Output); FunctionTable.CopyString(lang.Lang_EN_DisplayAlert, ref Lang_Display); break;
				}
			// Charts are sized from the screen width, at most 500, as on EnergyPage.
			ScreenWidth = App.ScreenWidth > 500 ? 500 : App.ScreenWidth;
			TimeSelectPicker.ItemsSource = new string[] { Lang_Output[8], Lang_Output[9], Lang_Output[10], Lang_Output[11] };
			}

		protected override void OnAppearing()
			{
			base.OnAppearing();
			Open_Sure();
			}

		protected override void OnDisappearing()
			{
			// Removes this page's MessagingCenter subscriptions from MainPage while it is off
			// screen.
			MessagingCenter.Unsubscribe<MainPage, string>(this, "HomeRefresh");
			MessagingCenter.Unsubscribe<MainPage, string>(this, "HomeDraw");
			base.OnDisappearing();
			}

		void TimeSelectPickerChanged(object sender, EventArgs e)
			{
			// Any range change, including the first selection, reloads the page.
			HomePage_LoadAsync();
			}

		/// <summary>
		/// Lists the months of the chosen year that the inverter keeps (the last twelve), newest
		/// first, as EnergyPage does.
		/// </summary>
		void YearPickerChanged(object sender, EventArgs e)
			{
			MonthPicker.Items.Clear();
			for (int i = 0; i < 12; i++)
				{
				// Index 0 is this year, listing thismonth down to 1, and index 1 is last year,
				// listing 12 down to thismonth + 1. With thismonth 3 that gives 3, 2, 1, then 12
				// down to 4: twelve months in all.
				if (YearPicker.SelectedIndex == 0 && thismonth - i > 0)
					MonthPicker.Items.Add(FunctionTable.convertmonth(thismonth - i));
				else if (YearPicker.SelectedIndex == 1 && 12 - thismonth - i > 0)
					MonthPicker.Items.Add(FunctionTable.convertmonth(12 - i));
				}
			// Selecting the newest month draws it through MonthPickerChanged.
			MonthPicker.SelectedIndex = 0;
			}

		/// <summary>
		/// Draws the chosen month. Register 809 takes the days back from today to the month's last
		/// day; the daily totals then start at that day, two words each, low word first.
		/// </summary>
		void MonthPickerChanged(object sender, EventArgs e)
			{
			// Index -1 means nothing is chosen, as while a list is being refilled.
			if (MonthPicker.SelectedIndex < 0 || YearPicker.SelectedIndex < 0)
				return;
			try
				{
				// Reverses the lists built by YearPickerChanged. With thismonth 3, month index 1
				// gives February for this year and November for last year.
				DateTime first = YearPicker.SelectedIndex == 0 ? new DateTime(thisyear, thismonth - MonthPicker.SelectedIndex, 1) : new DateTime(thisyear - 1, 12 - MonthPicker.SelectedIndex, 1);
				DateTime last = first.AddMonths(1).AddDays(-1);
				// For the current month only the days up to today are read: on 14 March, March
				// gives 14 and February gives 28.
				int lastread = last > NowDate ? NowDate.Day : last.Day;
				DrawModel list = new DrawModel { RetList = new List<DrawModel>() };
				PlotModel model = new PlotModel { Background = OxyColors.White };
				// The offset is 0 for the current month. Otherwise it is the whole days from the
				// month's last day to today, so February on 14 March gives 14, with the cast
				// dropping any fraction.
				connect.RecieveAndCheck(1, 6, 809, (ushort)(last > NowDate ? 0 : (NowDate - last).TotalDays));
				// 64 registers hold up to 32 two-register daily totals.
				connect.RecieveAndCheck(1, 4, 2048, 64);
				for (int i = 1; i <= last.Day; i++)
					{
					readdata = 0;
					// Offsets count back from lastread. With lastread 5, day 5 reads entries 1 and
					// 2 and day 1 reads entries 9 and 10; the high entry is multiplied by 65536.
					if (i <= lastread)
						readdata = (connect.bytetovalue(connect.recievedata, 2 * (lastread - i) + 2) * 65536 + connect.bytetovalue(connect.recievedata, 2 * (lastread - i) + 1)) * Scale_Wh_Drawing_DailyEnergy / 1000;
					if (readdata > MaxEMonth)
						MaxEMonth = readdata;
					// Only every fifth day gets an axis label.
					list.RetList.Add(new DrawModel { XValue = i, DataValue1 = readdata, XLabel = i % 5 == 0 ? Convert.ToString(i) : "" });
					}
				Drawing.drawColumnPic(list, model, Lang_Output[14], "XValue", "XLabel", Lang_Output[19], "DataValue1", MaxEMonth, 1);
				EMonth.Model = model;
				EMonth.WidthRequest = ScreenWidth - 5;
				}
			catch (Exception)
				{
				// Any failure marks the app offline and leaves the previous month chart in place.
				Global.Refresh.Text = "OFFLINE";
				}
			}

		/// <summary>
		/// Draws the chosen year. Register 810 takes the months back: 0 for this year, then
		/// (index - 1) * 12 + thismonth, so that December of the chosen year comes first.
		/// </summary>
		void Year20PickerChanged(object sender, EventArgs e)
			{
			if (Year20Picker.SelectedIndex < 0)
				return;
			try
				{
				// The current year has data only up to thismonth, while earlier years fill all
				// twelve months.
				int lastmonth = Year20Picker.SelectedIndex == 0 ? thismonth : 12;
				DrawModel list = new DrawModel { RetList = new List<DrawModel>() };
				PlotModel model = new PlotModel { Background = OxyColors.White };
				// With thismonth 3, index 1 asks for offset 3 and index 2 for offset 15, each
				// landing on December of the chosen year.
				connect.RecieveAndCheck(1, 6, 810, (ushort)(Year20Picker.SelectedIndex == 0 ? 0 : (Year20Picker.SelectedIndex - 1) * 12 + thismonth));
				// 26 registers hold 13 two-register monthly totals.
				connect.RecieveAndCheck(1, 4, 2112, 26);
				for (int i = 1; i <= 12; i++)
					{
					readdata = 0;
					// As in the month chart, month lastmonth reads entries 1 and 2, and earlier
					// months lie further on.
					if (i <= lastmonth)
						readdata = (connect.bytetovalue(connect.recievedata, 2 * (lastmonth - i) + 2) * 65536 + connect.bytetovalue(connect.recievedata, 2 * (lastmonth - i) + 1)) * Scale_Wh_Drawing_MonthlyEnergy / 1000;
					if (readdata > MaxEYear)
						MaxEYear = readdata;
					list.RetList.Add(new DrawModel { XValue = i, DataValue1 = readdata });
					}
				Drawing.drawColumnPic(list, model, Lang_Output[9], "XValue", "XValue", Lang_Output[19], "DataValue1", MaxEYear, 1);
				EYear.Model = model;
				EYear.WidthRequest = ScreenWidth - 5;
				}
			catch (Exception)
				{
				Global.Refresh.Text = "OFFLINE";
				}
			}

		}
	}
