/*
 * Shows a device's energy production on one page: today's and total energy as text, a day area
 * chart, a month column chart and a year column chart. Each figure comes from a RecieveAndCheck
 * call on the shared Modbus object; bytetovalue then reads numbered words from
 * connect.recievedata, and 32-bit figures are joined from two words. The constructor loads one
 * label table into Lang_Output. OnAppearing reads the device date, fills the pickers, draws the
 * first values and subscribes to MainPage's "EnergyRefresh" and "EnergyDraw" messages. The picker
 * handlers redraw past months or years, and any failure marks the page OFFLINE and drops both
 * subscriptions.
 */
using OxyPlot;
using OxyPlot.Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Net.Http;
using ModernHttpClient;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnergyPage : ContentPage
    {
        //---------------------- Localization
        public void Change_Language()
        {
            // Entries 0 to 8 go to the labels and entry 14 to the page title. Lang_Output must
            // already be set by the constructor and hold at least 15 entries, or this throws.
            energytitle.Text = Lang_Output[0];
            etoday.Text = Lang_Output[1];
            energytotal.Text = Lang_Output[2];
            edaytitle.Text = Lang_Output[3];
            emonthtitle.Text = Lang_Output[4];
            emonthtitle_year.Text = Lang_Output[5];
            emonthtitle_month.Text = Lang_Output[6];
            eyeartitle.Text = Lang_Output[7];
            eyeartitle_year.Text = Lang_Output[8];

            Title = Lang_Output[14];// TITLE ENERGY
        }
        /// <summary>
        /// Every language table is read by position through Lang_Output, so all of them must keep
        /// this order and length. Entries 9 to 13 are the chart axis titles passed to Drawing, and
        /// entry 14 is the page title.
        /// </summary>
        public string[] Lang_EN = { "ENERGY",                   //0 
                                    "Energy Today:",            //1
                                    "Energy Total :",           //2
                                    "E - Today",                //3
                                    "E - Month",                //4
                                    "year :",                   //5
                                    "month :",                  //6
                                    "E - Year",                 //7
                                    "year :",                   //8
                                    "Production[W]",            //9
                                    "Hour",                     //10
                                    "Production[kW]",           //11
                                    "Day",                      //12
                                    "Month",                    //13
                                    "ENERGY",                   //14
                                    "Daily",                    //15
                                    "Month",                    //16
                                    "Year",                     //17
                                    "20Y",                      //18
                                    "Production[W]",            //19
                                    "Hour",                     //20
                                    "Day"};                     //21
        /// <summary>
        /// Chosen when Global.LanguageSet is 2. It has the same 22 positions as Lang_EN, with no
        /// index comments, so an insertion must be made at the same place in every table.
        /// </summary>
        public string[] Lang_DE = { "ERTRAG" ,
                                    "Ertrag Heute:",
                                    "Ertrag Gesamt:",
                                    "Ertrag Heute",
                                    "Ertrag Monat",
                                    "Jahr:",
                                    "Monat:",
                                    "Ertrag Jahr",
                                    "Jahr:",
                                    "Leistung [W]",
                                    "Stunde",
                                    "Ertrag [kWh]",
                                    "Tag",
                                    "Monat",
                                    "ERTRAG",
                                    "Täglich",
                                    "Monat",
                                    "Jahr",
                                    "20Y",
                                    "Leistung [W]",
                                    "Stunde",
                                    "Tag"};
        /// <summary>
        /// Chosen when Global.LanguageSet is 3. The first 14 entries carry no index comments, so
        /// keep them aligned with Lang_EN by counting.
        /// </summary>
        public string[] Lang_FR = { "PRODUCTION ", 
                                    "E du jour:", 
                                    "E totale:", 
                                    "E du jour", 
                                    "Production du mois", 
                                    "Année:", 
                                    "Mois:", 
                                    "Production de l'année", 
                                    "Année:", 
                                    "Puissance [W]", 
                                    "Heure", 
                                    "Production [kWh]", 
                                    "Jour", 
                                    "Mois", 
                                    "Production",               //14 
                                    "Quotidiennement",          //15
                                    "Mois",                     //16
                                    "Année",                    //17
                                    "20Y",                      //18
                                    "Puissance [W]",            //19
                                    "Heure",                    //20
                                    "Jour"};                    //21
        /// <summary>
        /// Chosen when Global.LanguageSet is 1. This is the one table that Check_Language_Array
        /// leaves out of its length comparison, so a length mismatch here goes unreported.
        /// </summary>
        public string[] Lang_CH = { "發電量",          
                                    "今日電量 :",    
                                    "總發電量 :",    
                                    "E - 今日",      
                                    "E - 月",        
                                    "年 :" ,         
                                    "月 :",      
                                    "E - 年" ,       
                                    "年 :",      
                                    "發電量[瓦]",    
                                    "小時",      
                                    "發電量[千瓦]",  
                                    "天",        
                                    "月",       
                                    "發電",             //14 
                                    "Daily",            //15
                                    "Month",            //16
                                    "Year",             //17
                                    "20Y",              //18
                                    "Production[W]" ,   //19
                                    "Hour",
                                    "Day"               //21
        };
        /// <summary>
        /// Chosen when Global.LanguageSet is 4. It must keep the same 22 positions as the other
        /// tables.
        /// </summary>
        public string[] Lang_JP = { "発電量",
                                    "今日の積算発電量:",
                                    "積算発電量 :",
                                    "今日の積算発電量",
                                    "今月の積算発電量 :",
                                    "年",
                                    "月 :",
                                    "今年の積算発電量",
                                    "年 :",
                                    "発電量[W]",
                                    "時間",
                                    "積算発電量[kW]",
                                    "日",
                                    "月",
                                    "発電量",   //14 
                                    "毎日",     //15
                                    "月",       //16
                                    "年",       //17
                                    "20年",     //18
                                    "生産[W]",  //19
                                    "時間",     //20
                                    "日" };     //21

        //---------------------- Variable Define
        private string[] Lang_Output;
        //---------------------- Date and time
        private int year = 2017;
        private int month = 1;
        private int date = 1;
        /// <summary>
        /// The device's current year, month and day, set in OnAppearing from the device reply
        /// rather than the phone clock. They drive the picker contents and the word positions read
        /// for the month and year charts.
        /// </summary>
        private int thisyear;
        private int thismonth;
        private int today;
        /// <summary>
        /// The chart width source, capped at 500 in the constructor. Each chart is then sized to
        /// ScreenWidth - 5.
        /// </summary>
        private int ScreenWidth;

        /// <summary>
        /// NowDate is the device date. startMonth and endMonth are the first and last day of its
        /// month, and endMonth.Day sets how many bars the current-month chart has.
        /// </summary>
        private DateTime NowDate;
        private DateTime startMonth;
        private DateTime endMonth;
        /// <summary>
        /// A single Modbus object is shared by every read on this page. Each RecieveAndCheck call
        /// replaces connect.recievedata, so a reply must be fully parsed before the next call.
        /// </summary>
        private Modbus connect = new Modbus();

        /// <summary>
        /// These are the running maxima passed to Drawing as each chart's value limit. They start
        /// at 10, so an axis never goes below 10 even when every reading is smaller.
        /// </summary>
        private double MaxEDay = 10;
        private double MaxEMonth = 10;
        private double MaxEYear = 10;
        /// <summary>
        /// Scratch value reused by every loop. It is only meaningful within one iteration.
        /// </summary>
        private double readdata; 
        //---------------------- Constructor
        public EnergyPage()
        {
            // The named controls used below exist only after InitializeComponent, so it must run
            // before Change_Language.
            InitializeComponent();
           
            // Sets shared Global state that other pages also read. The toolbar icon and counter
            // are set here each time the page is built.
            Global.nowpage = 1;

            Global.Toolbar_ToHome.Icon = "switch_cloud.png";
            Global.count_HomeClicked = 1;

            // Maps 0 to 4 onto EN, CH, DE, FR and JP. Any other value leaves Lang_Output null, so
            // Change_Language would then throw a NullReferenceException.
            switch (Global.LanguageSet)
            {
                case 0:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);   break;
                case 1:
                    FunctionTable.CopyString(Lang_CH, ref Lang_Output);   break;
                case 2:
                    FunctionTable.CopyString(Lang_DE, ref Lang_Output);   break;
                case 3:
                    FunctionTable.CopyString(Lang_FR, ref Lang_Output);   break;
                case 4:
                    FunctionTable.CopyString(Lang_JP, ref Lang_Output);   break;
            }
            
            Change_Language();  // 更換語言
            // Caps the width at 500 so the charts do not stretch beyond that size on wide screens.
            if (App.ScreenWidth > 500)
            {
                ScreenWidth = 500;
            }
            else
            {
                ScreenWidth = App.ScreenWidth;
            }

        }
        //----- Check language-array
        void Check_Language_Array()
        {
            try
            {
                // Compares the lengths of EN, DE, FR and JP in a chain and raises an alert on any
                // mismatch.
                if ((Lang_EN.Length != Lang_DE.Length) || (Lang_DE.Length != Lang_FR.Length) || (Lang_FR.Length != Lang_JP.Length))
                {
                    DisplayAlert("", "Language loading complete", "OK");
                }
            }
            catch
            {
                DisplayAlert("", "Language loading complete", "OK!");
            }

        }
        //---------------------- 畫面出現
        protected override void OnAppearing()
        {
            //----------------------
            try
            {
                // Reads three words: word 1 is the year, 2 the month and 3 the day. These feed
                // every date calculation that follows.
                connect.RecieveAndCheck(1, 4, 1033, 3);            // 讀取現在時間
                thisyear = connect.bytetovalue(connect.recievedata, 1);
                thismonth = connect.bytetovalue(connect.recievedata, 2);
                today = connect.bytetovalue(connect.recievedata, 3);
                YearPicker.IsVisible = true;
                MonthPicker.IsVisible = true;
                emonthtitle_year.IsVisible = true;
                emonthtitle_month.IsVisible = true;
                eyeartitle_year.IsVisible = true;
                Year20Picker.IsVisible = true;

                // If the device returns an impossible date, such as month 0, the DateTime
                // constructor throws. Control then jumps to the outer catch, which shows the page
                // as OFFLINE.
                NowDate = new DateTime(thisyear, thismonth, today);
                // AddDays(1 - Day) steps back to the 1st; for day 20 that is AddDays(-19). Adding
                // one month and taking away one day then gives the month's last day, for example
                // the 30th for month 4.
                startMonth = NowDate.AddDays(1 - NowDate.Day);
                endMonth = startMonth.AddMonths(1).AddDays(-1);
                //------------ Picker Refresh
                //-------------------年月日選項---------//
                YearPicker.Items.Clear();
                Year20Picker.Items.Clear();
                // The previous year is offered only when at least one of its months is still
                // within the last twelve. In month 12 none is, so YearPicker then holds only the
                // current year.
                YearPicker.Items.Add(thisyear.ToString());
                if (thismonth != 12)
                {
                    YearPicker.Items.Add((thisyear - 1).ToString());
                }
                YearPicker.SelectedIndex = 0;
                MonthPicker.SelectedIndex = 0;
                // Offers the current year and the 19 before it. Year20Picker index k therefore
                // means thisyear - k, which Year20PickerChanged relies on.
                for (int i = 0; i < 20; i++)
                {
                    Year20Picker.Items.Add((thisyear - i).ToString());
                }
                Year20Picker.SelectedIndex = 0;

                //-------------------------//
                // ------------------- Subscriber region                    
                MessagingCenter.Subscribe<MainPage, string>(this, "EnergyRefresh", (sender, arg) =>
                {
                    // Handles "EnergyRefresh" sent by MainPage. It rereads today's energy and
                    // total energy using the same word layout as the first read below.
                    try
                    {
                        connect.RecieveAndCheck(1, 4, 53248, 6);       // 今日積算發電量
                        // Each total is high word times 65536 plus low word. For example, word 2 =
                        // 1 and word 1 = 500 give 66036, shown with N0 group separators in the
                        // current culture as 66,036 Wh. The total uses words 6 and 5 the same way.
                        etodayvalue.Text = (connect.bytetovalue(connect.recievedata, 2) * 65536 + connect.bytetovalue(connect.recievedata, 1)).ToString("N0") + " Wh";
                        energytotalvalue.Text = (connect.bytetovalue(connect.recievedata, 6) * 65536 + connect.bytetovalue(connect.recievedata, 5)).ToString("N0") + " Wh";
                        Global.Refresh.Text = "REFRESH";        //----刷新
                    }
                    catch
                    {
                        {
                            // Global.firstopen makes the connection alert appear only at the first
                            // failure across the app. Later failures only change the Refresh text.
                            if (Global.firstopen)
                            {
                                Global.firstopen = false;
                                DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                            }

                            Global.Refresh.Text = "OFFLINE";        //----刷新
                            // Both subscriptions are dropped on any failure. MainPage messages
                            // stop updating this page until OnAppearing subscribes again.
                            MessagingCenter.Unsubscribe<MainPage, string>(this, "EnergyRefresh");
                            MessagingCenter.Unsubscribe<MainPage, string>(this, "EnergyDraw");
                        }
                    }


                });
                // The first fill of the two labels, so they show values before any message
                // arrives.
                connect.RecieveAndCheck(1, 4, 53248, 6);       // 今日積算發電量
                etodayvalue.Text = (connect.bytetovalue(connect.recievedata, 2) * 65536 + connect.bytetovalue(connect.recievedata, 1)).ToString("N0") + " Wh";
                energytotalvalue.Text = (connect.bytetovalue(connect.recievedata, 6) * 65536 + connect.bytetovalue(connect.recievedata, 5)).ToString("N0") + " Wh";

                // EDayArea and EDayModel are created once per appearance and captured by the
                // EnergyDraw handler. The handler and the first draw below therefore share one
                // list and one plot model.
                DrawModel EDayArea = new DrawModel();
                PlotModel EDayModel = new PlotModel();
                EDayArea.RetList = new List<DrawModel>();
                // Handles "EnergyDraw" from MainPage. It redraws the day chart every time, the
                // month chart only while the current year and month are selected, and the year
                // chart only while the current year is selected, so a past period chosen in a
                // picker is not overwritten.
                MessagingCenter.Subscribe<MainPage, string>(this, "EnergyDraw", (sender, arg) =>
                {
                    try
                    {
                        //================= Picture
                        //---------------------------- E-Day
                        MaxEDay = 10;
                        // The list is shared with the first draw, so it must be emptied here, or
                        // each redraw would append another 65 points.
                        EDayArea.RetList.Clear();
                        // The call with 6 passes 0 as its last argument before the call with 4
                        // fills recievedata with 65 words. The page treats this order as required
                        // before each block read.
                        connect.RecieveAndCheck(1, 6, 808, 0);         // 昨日發電量開始時間5天
                        connect.RecieveAndCheck(1, 4, 2176, 65);       // 發電量  5天
                        //------------ Range
                        for (int i = 0; i <= 64; i++)
                        {
                            // Words 1 to 65 map to x positions 0 to 64. Each value is multiplied
                            // by 4 before being plotted and compared with MaxEDay.
                            readdata = connect.bytetovalue(connect.recievedata, i + 1) * 4;
                            if (readdata > MaxEDay)
                            {
                                MaxEDay = readdata;
                            }
                            // Every fourth point gets a label of i / 4 + 4, so x = 0 shows "4", x
                            // = 32 shows "12" and x = 64 shows "20". The other points get empty
                            // labels.
                            if (i % 4 == 0)
                            {
                                EDayArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = readdata, XLabel = Convert.ToString(i / 4 + 4) });
                            }
                            else
                            {
                                EDayArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = readdata, XLabel = "" });
                            }
                        }
                        EDayModel.Background = OxyColors.White;
                        // Passes Lang_Output[10] and [9] as the axis titles, with the property
                        // names Drawing uses for x, label and value. The last argument is 1 here
                        // but 4 in the first draw.
                        Drawing.drawAreaPic(EDayArea, EDayModel, Lang_Output[10], "XValue", "XLabel", Lang_Output[9], "DataValue1", MaxEDay, 1);
                        EDay.Model = EDayModel;
                        EDay.WidthRequest = ScreenWidth - 5;
                        //------------------------------ E-Month
                        if ((YearPicker.SelectedIndex == 0) && (MonthPicker.SelectedIndex == 0))
                        {
                            // MaxEMonth is not reset in this handler, so it keeps the highest
                            // value seen since MonthPickerChanged last set it to 10.
                            DrawModel EMonthArea = new DrawModel();
                            PlotModel EMonthModel = new PlotModel();
                            connect.RecieveAndCheck(1, 6, 809, 0);         // 昨日發電量開始時間31天
                            connect.RecieveAndCheck(1, 4, 2048, 64);       // 發電量  31天
                            EMonthArea.RetList = new List<DrawModel>();
                            // Builds one bar for each day of the current month, so the bar count
                            // follows endMonth.Day (28 to 31).
                            for (int i = 1; i <= endMonth.Day; i++)
                            {
                                if (i <= today)         // 抓資料,如果日期比今日早
                                {
                                    // The reply runs backwards from today: today sits in words 1
                                    // and 2, and day i in words 2*(today-i)+1 and +2. With today =
                                    // 10, day 10 reads words 1 and 2 and day 1 reads words 19 and
                                    // 20. The 64 words read cover 32 days. Dividing by 1000 gives
                                    // the value plotted against the kWh axis title.
                                    readdata = connect.bytetovalue(connect.recievedata, 2 * (today - i) + 2) * 65536 + connect.bytetovalue(connect.recievedata, 2 * (today - i) + 1);
                                    readdata = readdata / 1000;
                                    if (readdata > MaxEMonth)
                                    {
                                        MaxEMonth = readdata;
                                    }
                                    //------- X-label
                                    if (i % 5 == 0)
                                    {
                                        EMonthArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = readdata, XLabel = Convert.ToString(i) });
                                    }
                                    else
                                    {
                                        EMonthArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = readdata, XLabel = "" });
                                    }
                                }
                                else
                                {
                                    //------- X-label
                                    if (i % 5 == 0)         // 抓資料,如果日期比今日晚
                                    {
                                        // Days after today have no reading yet, so they are
                                        // plotted as 0 but still keep every fifth label.
                                        EMonthArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = 0, XLabel = Convert.ToString(i) });
                                    }
                                    else
                                    {
                                        EMonthArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = 0, XLabel = "" });
                                    }
                                }

                            }
                            // This property is set only in this path, not in the
                            // MonthPickerChanged draws of the same chart.
                            EMonthArea.DataValue1 = 1;
                            EMonthModel.Background = OxyColors.White;
                            Drawing.drawColumnPic(EMonthArea, EMonthModel, Lang_Output[12], "XValue", "XLabel", Lang_Output[11], "DataValue1", MaxEMonth, 1);
                            EMonth.Model = EMonthModel;
                            EMonth.WidthRequest = ScreenWidth - 5;
                        }
                        //--------------------------- E-Year
                        if (Year20Picker.SelectedIndex == 0)
                        {
                            // Draws months 1 to 12 of the current year from 26 words. Month
                            // thismonth sits in words 1 and 2 and month i in words
                            // 2*(thismonth-i)+1 and +2. Later months are plotted as 0.
                            DrawModel EYearArea = new DrawModel();
                            PlotModel EYearModel = new PlotModel();
                            connect.RecieveAndCheck(1, 6, 810, 0);         // 昨日發電量開始時間12
                            connect.RecieveAndCheck(1, 4, 2112, 26);       // 月發電量  12
                            EYearArea.RetList = new List<DrawModel>();
                            for (int i = 1; i <= 12; i++)
                            {
                                if (i <= thismonth)
                                {
                                    readdata = connect.bytetovalue(connect.recievedata, 2 * (thismonth - i) + 2) * 65536 + connect.bytetovalue(connect.recievedata, 2 * (thismonth - i) + 1);
                                    readdata = readdata / 1000;
                                    if (readdata > MaxEYear)
                                    {
                                        MaxEYear = readdata;
                                    }
                                    EYearArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = readdata });
                                }
                                else
                                {
                                    EYearArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = 0 });
                                }

                            }
                            EYearModel.Background = OxyColors.White;
                            // "XValue" is given as both the x field and the label field, so every
                            // month bar is labelled with its month number.
                            Drawing.drawColumnPic(EYearArea, EYearModel, Lang_Output[13], "XValue", "XValue", Lang_Output[11], "DataValue1", MaxEYear, 1);
                            EYear.Model = EYearModel;
                            EYear.WidthRequest = ScreenWidth - 5;
                        }
                        Global.Refresh.Text = "REFRESH";
                    }
                    catch
                    {
                        {
                            // This handler runs outside OnAppearing's try, so it needs its own
                            // catch that repeats the offline steps.
                            if (Global.firstopen)
                            {
                                Global.firstopen = false;
                                DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                            }
                            Global.Refresh.Text = "OFFLINE";        //----刷新
                            MessagingCenter.Unsubscribe<MainPage, string>(this, "EnergyRefresh");
                            MessagingCenter.Unsubscribe<MainPage, string>(this, "EnergyDraw");
                        }

                    }

                });
                //===========================//
                //---------------------------- E-Day
                connect.RecieveAndCheck(1, 6, 808, 0);         // 昨日發電量開始時間5天
                // The first day-chart draw uses the same read sequence and word layout as the
                // EnergyDraw handler.
                connect.RecieveAndCheck(1, 4, 2176, 65);       // 發電量  5天
                // The Refresh text is set right after the reads, before the chart is built.
                Global.Refresh.Text = "Refresh";
                //------------ Range
                for (int i = 0; i <= 64; i++)
                {
                    readdata = connect.bytetovalue(connect.recievedata, i + 1) * 4;
                    if (readdata > MaxEDay)
                    {
                        MaxEDay = readdata;
                    }
                    if (i % 4 == 0)
                    {
                        EDayArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = readdata, XLabel = Convert.ToString(i / 4 + 4) });
                    }
                    else
                    {
                        EDayArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = readdata, XLabel = "" });
                    }

                }
                EDayModel.Background = OxyColors.White;
                // MaxEDay is not reset before this draw, so a value from an earlier appearance of
                // the page can still set the limit.
                Drawing.drawAreaPic(EDayArea, EDayModel, Lang_Output[10], "XValue", "XLabel", Lang_Output[9], "DataValue1", MaxEDay, 4);
                EDay.Model = EDayModel;
                EDay.WidthRequest = ScreenWidth - 5;

            }
            catch
            {
                {
                    // Any exception from the date read, picker setup, subscriptions or first draw
                    // lands here. Subscriptions made earlier in the try are dropped as well.
                    if (Global.firstopen)
                    {
                        Global.firstopen = false;
                        DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                    }
                    Global.Refresh.Text = "OFFLINE";        //----刷新
                    MessagingCenter.Unsubscribe<MainPage, string>(this, "EnergyRefresh");
                    MessagingCenter.Unsubscribe<MainPage, string>(this, "EnergyDraw");
                }
            }

        }

        // -------------------- Page feature
        private void TapHomePage(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Rebuilds MonthPicker so that, across both years, it offers only the last twelve months.
        /// Index k means month thismonth - k in the current year, or month 12 - k in the previous
        /// year, matching MonthPickerChanged.
        /// </summary>
        private void YearPickerChanged(object sender, EventArgs e)
        {
            //-------------------年月日選項---------//
            if (YearPicker.SelectedIndex == 0)
            {
                MonthPicker.Items.Clear();
                for (int i = 0; i < 12; i++)
                {
                    // Adds thismonth down to 1. For thismonth = 5 the list is 5, 4, 3, 2, 1, with
                    // names from FunctionTable.convertmonth.
                    if ((thismonth - i) > 0)
                    {
                        MonthPicker.Items.Add(FunctionTable.convertmonth(thismonth - i));
                    }
                }
                MonthPicker.SelectedIndex = 0;
            }
            else if (YearPicker.SelectedIndex == 1)
            {
                MonthPicker.Items.Clear();
                for (int i = 0; i < 12; i++)
                {
                    // Adds 12 downward while i < 12 - thismonth. For thismonth = 5 that gives 12
                    // down to 6, seven months, so they join up with the current-year list without
                    // overlap.
                    if ((12 - thismonth - i) > 0)
                    {
                        MonthPicker.Items.Add(FunctionTable.convertmonth(12 - i));
                    }
                }
                MonthPicker.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Redraws the month chart for the picked year and month. Index 0 of the current year uses
        /// the live layout indexed from today. Other months pass a day offset first, then read a
        /// full month with its last day in words 1 and 2.
        /// </summary>
        void MonthPickerChanged(object sender, EventArgs e)
        {
            try
            {
                if (YearPicker.SelectedIndex == 0)
                {
                    if (MonthPicker.SelectedIndex == 0)
                    {
                        //------------------- E-Month
                        DrawModel EMonthArea = new DrawModel();
                        PlotModel EMonthModel = new PlotModel();
                        // Reset so the axis follows only the month being drawn.
                        MaxEMonth = 10;
                        connect.RecieveAndCheck(1, 6, 809, 0);         // 昨日發電量開始時間31天
                        connect.RecieveAndCheck(1, 4, 2048, 64);       // 發電量  31天
                        EMonthArea.RetList = new List<DrawModel>();
                        for (int i = 1; i <= endMonth.Day; i++)
                        {
                            if (i <= today)         // 抓資料,如果日期比今日早
                            {
                                readdata = connect.bytetovalue(connect.recievedata, 2 * (today - i) + 2) * 65536 + connect.bytetovalue(connect.recievedata, 2 * (today - i) + 1);
                                readdata = readdata / 1000;
                                if (readdata > MaxEMonth)
                                {
                                    MaxEMonth = readdata;
                                }
                                //------- X-label
                                if (i % 5 == 0)
                                {
                                    EMonthArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = readdata, XLabel = Convert.ToString(i) });
                                }
                                else
                                {
                                    EMonthArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = readdata, XLabel = "" });
                                }
                            }
                            else
                            {
                                //------- X-label
                                if (i % 5 == 0)         // 抓資料,如果日期比今日晚
                                {
                                    EMonthArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = 0, XLabel = Convert.ToString(i) });
                                }
                                else
                                {
                                    EMonthArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = 0, XLabel = "" });
                                }
                            }

                        }
                        EMonthModel.Background = OxyColors.White;
                        Drawing.drawColumnPic(EMonthArea, EMonthModel, Lang_Output[12], "XValue", "XLabel", Lang_Output[11], "DataValue1", MaxEMonth, 1);
                        EMonth.Model = EMonthModel;
                        EMonth.WidthRequest = ScreenWidth - 5;
                    }
                    else if ((MonthPicker.SelectedIndex > 0) && (MonthPicker.SelectedIndex < 12))
                    {
                        // Index k means month thismonth - k; the guard keeps k below 12. The
                        // current-year picker lists only thismonth entries, so the month stays at
                        // least 1.
                        DateTime QueryDate = new DateTime(thisyear, thismonth - MonthPicker.SelectedIndex, 1);                    // 要查詢的月日
                        // Despite its name, this is the last day of the queried month: the 1st
                        // plus one month minus one day.
                        DateTime QuerystartMonth = QueryDate.AddMonths(1).AddDays(-1);                      //時間起始位置
                        TimeSpan days = NowDate - QuerystartMonth;
                        // The offset is the whole number of days from that last day to the device
                        // date. With the device on day 20 of month 5 and April picked, April 30 is
                        // 20 days back, so 20 is passed.
                        double querytime = days.TotalDays;
                        //-------------------------  EMonth Picture
                        DrawModel EMonthArea = new DrawModel();
                        PlotModel EMonthModel = new PlotModel();
                        MaxEMonth = 10;
                        // The offset is cast to ushort, so it must stay below 65536 days. Within
                        // the twelve-month window it is at most about 365.
                        connect.RecieveAndCheck(1, 6, 809, (ushort)querytime);         // 昨日發電量開始時間31天
                        connect.RecieveAndCheck(1, 4, 2048, 64);       // 發電量  31天
                        EMonthArea.RetList = new List<DrawModel>();
                        for (int i = 1; i <= QuerystartMonth.Day; i++)
                        {
                            // Day i is read from words 2*(lastDay-i)+1 and +2. For a 30-day month,
                            // day 30 uses words 1 and 2 and day 1 uses words 59 and 60, which is
                            // within the 64 words read.
                            readdata = connect.bytetovalue(connect.recievedata, 2 * (QuerystartMonth.Day - i) + 2) * 65536 + connect.bytetovalue(connect.recievedata, 2 * (QuerystartMonth.Day - i) + 1);
                            readdata = readdata / 1000;
                            if (readdata > MaxEMonth)
                            {
                                MaxEMonth = readdata;
                            }
                            //------- X-label
                            if (i % 5 == 0)
                            {
                                EMonthArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = readdata, XLabel = Convert.ToString(i) });
                            }
                            else
                            {
                                EMonthArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = readdata, XLabel = "" });
                            }

                        }
                        EMonthModel.Background = OxyColors.White;
                        Drawing.drawColumnPic(EMonthArea, EMonthModel, Lang_Output[12], "XValue", "XLabel", Lang_Output[11], "DataValue1", MaxEMonth, 1);
                        EMonth.Model = EMonthModel;
                        EMonth.WidthRequest = ScreenWidth - 5;

                    }
                }
                else if (YearPicker.SelectedIndex == 1)
                {
                    if ((MonthPicker.SelectedIndex >= 0) && (MonthPicker.SelectedIndex < 12))
                    {
                        // Index k means December - k of the previous year. With the device on day
                        // 20 of month 5 in a non-leap year and December picked, December 31 is
                        // 31+28+31+30+20 = 140 days back, and that is the offset passed.
                        DateTime QueryDate = new DateTime(thisyear - 1, 12 - MonthPicker.SelectedIndex, 1);                    // 要查詢的月日
                        DateTime QuerystartMonth = QueryDate.AddMonths(1).AddDays(-1);                      //時間起始位置
                        TimeSpan days = NowDate - QuerystartMonth;
                        double querytime = days.TotalDays;
                        //-------------------------  EMonth Picture
                        DrawModel EMonthArea = new DrawModel();
                        PlotModel EMonthModel = new PlotModel();
                        MaxEMonth = 10;
                        connect.RecieveAndCheck(1, 6, 809, (ushort)querytime);         // 昨日發電量開始時間31天
                        connect.RecieveAndCheck(1, 4, 2048, 64);       // 發電量  31天
                        EMonthArea.RetList = new List<DrawModel>();
                        for (int i = 1; i <= QuerystartMonth.Day; i++)
                        {
                            readdata = connect.bytetovalue(connect.recievedata, 2 * (QuerystartMonth.Day - i) + 2) * 65536 + connect.bytetovalue(connect.recievedata, 2 * (QuerystartMonth.Day - i) + 1);
                            readdata = readdata / 1000;
                            if (readdata > MaxEMonth)
                            {
                                MaxEMonth = readdata;
                            }
                            //------- X-label
                            if (i % 5 == 0)
                            {
                                EMonthArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = readdata, XLabel = Convert.ToString(i) });
                            }
                            else
                            {
                                EMonthArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = readdata, XLabel = "" });
                            }

                        }
                        EMonthModel.Background = OxyColors.White;
                        Drawing.drawColumnPic(EMonthArea, EMonthModel, Lang_Output[12], "XValue", "XLabel", Lang_Output[11], "DataValue1", MaxEMonth, 1);
                        EMonth.Model = EMonthModel;
                        EMonth.WidthRequest = ScreenWidth - 5;

                    }
                }
            }
            catch(Exception)
            {
                {
                    if (Global.firstopen)
                    {
                        Global.firstopen = false;
                        DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                    }
                    Global.Refresh.Text = "OFFLINE";        //----刷新
                    // Unlike the message handlers, a picker failure also always shows an "OFFLINE"
                    // alert, on top of the once-only alert.
                    DisplayAlert("Error", "OFFLINE" , "OK");
                    MessagingCenter.Unsubscribe<MainPage, string>(this, "EnergyRefresh");
                    MessagingCenter.Unsubscribe<MainPage, string>(this, "EnergyDraw");
                }
            }

        }
        /// <summary>
        /// Redraws the year chart for the year picked in Year20Picker, where index k is thisyear -
        /// k.
        /// </summary>
        private void Year20PickerChanged(object sender, EventArgs e)
        {
            try
            {
                // The current year uses the same layout as the EnergyDraw handler, with months
                // after thismonth shown as 0.
                if (Year20Picker.SelectedIndex == 0)
                {
                    //-------------------------  EYear Picture
                    DrawModel EYearArea = new DrawModel();
                    PlotModel EYearModel = new PlotModel();
                    MaxEYear = 10;
                    connect.RecieveAndCheck(1, 6, 810, 0);                                      // 昨日發電量開始時間12
                    connect.RecieveAndCheck(1, 4, 2112, 26);       // 月發電量  12
                    EYearArea.RetList = new List<DrawModel>();
                    for (int i = 1; i <= 12; i++)
                    {
                        if (i <= thismonth)
                        {
                            readdata = connect.bytetovalue(connect.recievedata, 2 * (thismonth - i) + 2) * 65536 + connect.bytetovalue(connect.recievedata, 2 * (thismonth - i) + 1);
                            readdata = readdata / 1000;
                            if (readdata > MaxEYear)
                            {
                                MaxEYear = readdata;
                            }
                            EYearArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = readdata });
                        }
                        else
                        {
                            EYearArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = 0 });
                        }
                    }
                    EYearModel.Background = OxyColors.White;
                    Drawing.drawColumnPic(EYearArea, EYearModel, Lang_Output[13], "XValue", "XValue", Lang_Output[11], "DataValue1", MaxEYear, 1);
                    EYear.Model = EYearModel;
                    EYear.WidthRequest = ScreenWidth - 5;
                }
                else if (Year20Picker.SelectedIndex > 0)
                {
                    //-------------------------  EYear Picture
                    DrawModel EYearArea = new DrawModel();
                    PlotModel EYearModel = new PlotModel();
                    MaxEYear = 10;
                    // For a past year, the offset is (k - 1) * 12 + thismonth months. With
                    // thismonth = 5, the previous year (k = 1) passes 5 and the year before it
                    // passes 17. The read then expects December of that year in words 1 and 2.
                    connect.RecieveAndCheck(1, 6, 810, (ushort)((Year20Picker.SelectedIndex - 1) * 12 + thismonth));  // 昨日發電量開始時間12
                    connect.RecieveAndCheck(1, 4, 2112, 26);       // 月發電量  12
                    EYearArea.RetList = new List<DrawModel>();
                    for (int i = 1; i <= 12; i++)
                    {
                        // Month i is read from words 2*(12-i)+1 and +2, so January uses words 23
                        // and 24 of the 26 read. All twelve months are plotted.
                        readdata = connect.bytetovalue(connect.recievedata, 2 * (12 - i) + 2) * 65536 + connect.bytetovalue(connect.recievedata, 2 * (12 - i) + 1);
                        readdata = readdata / 1000;
                        if (readdata > MaxEYear)
                        {
                            MaxEYear = readdata;
                        }
                        EYearArea.RetList.Add(new DrawModel { XValue = i, DataValue1 = readdata });
                    }
                    EYearModel.Background = OxyColors.White;
                    Drawing.drawColumnPic(EYearArea, EYearModel, Lang_Output[13], "XValue", "XValue", Lang_Output[11], "DataValue1", MaxEYear, 1);
                    EYear.Model = EYearModel;
                    EYear.WidthRequest = ScreenWidth - 5;
                }
            }
            catch
            {
                {
                    if (Global.firstopen)
                    {
                        Global.firstopen = false;
                        DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                    }
                    Global.Refresh.Text = "OFFLINE";        //----刷新
                    DisplayAlert("Error", "OFFLINE", "OK");
                    MessagingCenter.Unsubscribe<MainPage, string>(this, "EnergyRefresh");
                    MessagingCenter.Unsubscribe<MainPage, string>(this, "EnergyDraw");
                }
            }

        }


        protected override void OnDisappearing()
        {
            // OnAppearing subscribes again on each appearance, so removing both here keeps one
            // subscription per message and stops redraws while the page is hidden.
            MessagingCenter.Unsubscribe<MainPage, string>(this, "EnergyRefresh");
            MessagingCenter.Unsubscribe<MainPage, string>(this, "EnergyDraw");
            base.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {

            // Returning true marks the hardware back button as handled, so it does not navigate
            // away from this page.
            return true;
        }
    }



}
