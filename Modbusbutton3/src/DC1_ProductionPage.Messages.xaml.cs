/*
 * Holds the data shapes used by the production page and the handler that refreshes its figures and
 * charts for the inverter chosen in id_Picker. The handler reads factor-scaled lifetime and today
 * energy totals over Modbus and shows them as text. It then requests daily, monthly and yearly
 * energy lists through PostRequest_Energy_Info and turns each into an OxyPlot model for EDay,
 * EMonth and EYear. The date fields thisyear, thismonth and today are shared page state that
 * decide which slots get real data and which are left at zero. A failure inside the refresh
 * unsubscribes the handler from the "ProductionRefresh" message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using System.Threading.Tasks;
using OxyPlot;
using OxyPlot.Xamarin.Forms;
using Rg.Plugins.Popup;
using Plugin.Connectivity;

namespace Modbusbutton3
{
	public partial class DC1_ProductionPage : ContentPage
	{
        /// <summary>
        /// Per-device RS485 lists, with one parallel list per property; this class does not check
        /// that they are the same length.
        /// </summary>
        public class RS485_Info
        {
            public List<string> sn { get; set; }
            public List<int> con_status { get; set; }
            public List<int> check_con { get; set; }
            public List<int> id { get; set; }
        }
        /// <summary>
        /// Per-device Wi-Fi lists kept as parallel lists, with a ToString that renders each list on
        /// its own line.
        /// </summary>
        public class WiFi_Info
        {
            public List<string> sn { get; set; }
            public List<int> con_status { get; set; }
            public List<int> check_con { get; set; }
            public List<int> id { get; set; }
            public List<string> pw { get; set; }
            public override string ToString()
            {
                // Each temporary starts empty and is overwritten below, so the result has all five
                // labelled lines even when a list holds no items.
                string tmp_sn = "";
                string tmp_con_status = "";
                string tmp_check_con = "";
                string tmp_id = "";
                string tmp_pw = "";
                // Serial numbers are joined by hand, so each one is followed by a comma, including
                // the last: ["A","B"] gives "A,B,", while the String.Join calls below leave no
                // trailing comma.
                foreach (var m in sn)
                {
                    tmp_sn = tmp_sn + m + ",";
                }
                tmp_con_status = String.Join(",", this.con_status);
                tmp_check_con = String.Join(",", this.check_con);
                tmp_id = String.Join(",", this.id);
                tmp_pw = String.Join(",", this.pw);
                return (" sn: " + tmp_sn + "\n con_status: " + tmp_con_status + "\n check_con: " + tmp_check_con + "\n id: " + tmp_id + "\n pw: " + tmp_pw);
            }
        }
        public class app_connection_request
        {
            public string url { get; set; }
            public string request { get; set; }
        }
        /// <summary>
        /// Request body whose url is preset to "app_production_req", so callers fill in only the
        /// request kind, the date parts and the device ids.
        /// </summary>
        public class app_home_req
        {
            public string url = "app_production_req";
            public string request { get; set; }
            public string y { get; set; }
            public string m { get; set; }
            public string d { get; set; }
            public List<int> id { get; set; }
        }
		/// <summary>
		/// Energy series returned by PostRequest_Energy_Info, one value per time slot (5- or
		/// 15-minute slots, days of the month, or months of the year).
		/// </summary>
		public class Energy_Info
		{
			public List<int> energy { get; set; }
			public override string ToString()
			{
                return (String.Join(",", this.energy));
            }
		}
        public class TimeRange_Info
        {
            public List<string> time_range { get; set; }
            public override string ToString()
            {
                return (String.Join(",", this.time_range));
            }
        }
        public class File_Info
        {
            public int Status { get; set; }
            public override string ToString()
            {
                return (this.Status.ToString()) ;
            }
        }

        /// <summary>
        /// The signature fits a MessagingCenter callback from DC1_MainPage. The argument is not
        /// read.
        /// </summary>
        async void AsyncPageLink(DC1_MainPage sender, String arg)
        {
            try
            {
                // The list is rebuilt on every refresh, so each request below asks about exactly
                // one device, the one currently picked.
                id_list = new List<int>();
                id_list.Clear();
                // A pick that cannot convert to a byte throws here, and the outer catch swallows
                // it without unsubscribing.
                id = Convert.ToByte(id_Picker.SelectedItem);
                id_list.Add(id);
                try
                {
                    //一天的發電量
                    Modbus con = new Modbus();
                    //發電量
                    con.RecieveAndCheckd(id, 0x3, 10113, 1);
                    // Scale factor applied to every raw energy count read below.
                    long energy_fac = con.TCP_bytetovalue(con.recievedata, 1);
                    con.RecieveAndCheckd(id, 0x3, 10196, 3);
                    // The three registers are weighted 65536², 65536 and 1, register 3 being the
                    // most significant. Raw words 1, 2 and 3 at positions 3, 2 and 1 give
                    // 4294967296 + 131072 + 3 = 4295098371, which is then multiplied by
                    // energy_fac.
                    ulong DC1_Total_Energy = ((con.TCP_bytetovalue_int32(con.recievedata,3) * 65536ul * 65536ul) + (con.TCP_bytetovalue_int32(con.recievedata,2) * 65536ul) + (con.TCP_bytetovalue_int32(con.recievedata,1))) * ((ulong)energy_fac);
                    energytotalvalue.Text = DC1_Total_Energy.ToString() + " Wh";
                    con.RecieveAndCheckd(id, 0x3, 10192, 2);
                    // Today's energy uses two registers: position 2 × 65536 + position 1, scaled
                    // by the same factor. Words 1 and 10 give 65546 × energy_fac.
                    double DC1_Today_Energy = ((con.TCP_bytetovalue(con.recievedata,2) * 65536) + con.TCP_bytetovalue(con.recievedata, 1)) * energy_fac;
                    productvalue.Text = DC1_Today_Energy.ToString() + " Wh";

                    (Global.Refresh as MenuItem).Text = "REFRESH";

                    // Starts the daily axis maximum at 10, so an all-zero or very small day still
                    // gets a nonzero scale.
                    double MaxEDay = 10;
                    DrawModel drawData = new DrawModel();
                    PlotModel myModel = new PlotModel();

                    drawData.RetList = new List<DrawModel>();

                    //計算天發電量
                    await Task.Delay(1000); //delay for a little time
                    E_data = await PostRequest_Energy_Info("daily", thisyear.ToString(), thismonth.ToString(), today.ToString(), id_list);
                    Test_Day_Draw_Data();

                    // A 288-value list means 5-minute slots (24 h × 12). Any other length goes to
                    // the 15-minute branch below.
                    if (E_data.energy.Count == 288)    //5min資料
                    {
                        for (int i = 0; i <= 287; i++)
                        {
                            if (E_data.energy[i] > MaxEDay)
                            {
                                MaxEDay = E_data.energy[i];
                            }
                            // Only every 24th slot, which is every two hours, gets a label: i = 48
                            // gives (48 / 24) × 2 = "4".
                            if (i % 24 == 0)
                            {
                                drawData.RetList.Add(new DrawModel
                                {
                                    XValue = i,
                                    DataValue1 = E_data.energy[i],
                                    XLabel = Convert.ToString((i / 24) * 2)
                                });
                            }
                            else
                            {
                                drawData.RetList.Add(new DrawModel
                                {
                                    XValue = i,
                                    DataValue1 = E_data.energy[i],
                                    XLabel = ""
                                });
                            }
                        }
                        myModel.Background = OxyColors.White;
                        Drawing.drawAreaPic(drawData, myModel, Lang_Output[14], "XValue", "XLabel", Lang_Output[13], "DataValue1", MaxEDay, 24);
                        EDay.Model = myModel;

                        EDay.WidthRequest = (ScreenWidth - 5);
                    }
                    else    //15min資料
                    {
                        //15min寫入資料回歸5min資料(x4)
                        for (int i = 0; i < E_data.energy.Count; i++)
                        {
                            // Each 15-minute value is multiplied by 4 in place, so E_data itself
                            // holds the scaled values after this loop.
                            E_data.energy[i] = E_data.energy[i] * 4;
                        }
                        // Only the first 24 entries are plotted, so a list shorter than 24 throws
                        // and ends up in the inner catch.
                        for (int i = 0; i <= 23; i++)
                        {
                            if (E_data.energy[i] > MaxEDay)
                            {
                                MaxEDay = E_data.energy[i];
                            }
                            if (i % 1 == 0)
                            {
                                drawData.RetList.Add(new DrawModel
                                {
                                    XValue = i,
                                    DataValue1 = E_data.energy[i],
                                    XLabel = Convert.ToString(i)
                                });
                            }
                            else
                            {
                                drawData.RetList.Add(new DrawModel
                                {
                                    XValue = i,
                                    DataValue1 = E_data.energy[i],
                                    XLabel = ""
                                });
                            }
                        }
                        myModel.Background = OxyColors.White;
                        Drawing.drawAreaPic(drawData, myModel, Lang_Output[14], "XValue", "XLabel", Lang_Output[13], "DataValue1", MaxEDay, 2);
                        EDay.Model = myModel;

                        EDay.WidthRequest = (ScreenWidth - 5);
                    }
                    await Task.Delay(1000); //delay for a little time
                    //計算月發電量
                    Energy_Info emm = await PostRequest_Energy_Info("month", thisyear.ToString(), thismonth.ToString(), "0", id_list);
                    // Builds today's date from the page fields in order to find how many days this
                    // month has.
                    NowDate = new DateTime(thisyear, thismonth, today);
                    startMonth = NowDate.AddDays(1 - NowDate.Day);
                    // First day plus one month minus one day gives the last day, for example 29
                    // for February 2024, which sets the number of columns.
                    endMonth = startMonth.AddMonths(1).AddDays(-1);
                    drawData = new DrawModel();
                    myModel = new PlotModel();
                    drawData.RetList = new List<DrawModel>();
                    for (int tmpMonth = 1; tmpMonth <= (endMonth).Day; tmpMonth++)
                    {
                        // Days up to today take emm.energy[day - 1], so the list must hold at
                        // least today entries. Later days are drawn as zero.
                        if (tmpMonth <= today)
                        {
                            readdata = readdata / 1000;
                            if (emm.energy[tmpMonth - 1] > MaxEMonth)
                            {
                                MaxEMonth = emm.energy[tmpMonth - 1];
                            }
                            // Only every fifth day is labelled to keep the axis readable.
                            if (tmpMonth % 5 == 0)
                            {
                                drawData.RetList.Add(new DrawModel
                                {
                                    XValue = tmpMonth,
                                    DataValue1 = emm.energy[tmpMonth - 1],
                                    XLabel = Convert.ToString(tmpMonth)
                                });
                            }
                            else
                            {
                                drawData.RetList.Add(new DrawModel
                                {
                                    XValue = tmpMonth,
                                    DataValue1 = emm.energy[tmpMonth - 1],
                                    XLabel = ""
                                });
                            }
                        }
                        else
                        { 
                            if (tmpMonth % 5 == 0)
                            {
                                drawData.RetList.Add(new DrawModel
                                {
                                    XValue = tmpMonth,
                                    DataValue1 = 0,
                                    XLabel = Convert.ToString(tmpMonth)
                                });
                            }
                            else
                            {
                                drawData.RetList.Add(new DrawModel
                                {
                                    XValue = tmpMonth,
                                    DataValue1 = 0,
                                    XLabel = ""
                                });
                            }
                        }
                    }
                    drawData.DataValue1 = 1;
                    myModel.Background = OxyColors.White;
                    Drawing.drawColumnPic(drawData, myModel, Lang_Output[15], "XValue", "XLabel", Lang_Output[13], "DataValue1", MaxEMonth, 1);
                    EMonth.Model = myModel;

                    EMonth.WidthRequest = (ScreenWidth - 5);

                    //計算年發電量
                    Energy_Info ey = await PostRequest_Energy_Info("year", thisyear.ToString(), "0", "0", id_list);
                    //Year20
                    Year20Picker.SelectedIndex = 0;
                    if (Year20Picker.SelectedIndex == 0)
                    {
                        drawData = new DrawModel();
                        myModel = new PlotModel();
                        drawData.RetList = new List<DrawModel>();
                        // Months up to thismonth use ey.energy[month - 1] and later months are
                        // zero, so the list needs at least thismonth entries.
                        for (int tmpYear = 1; tmpYear <= 12; tmpYear++)
                        {
                            if (tmpYear <= thismonth)
                            {
                                readdata = readdata / 1000;
                                if (ey.energy[tmpYear - 1] > MaxEYear)
                                {
                                    MaxEYear = ey.energy[tmpYear - 1];
                                }
                                drawData.RetList.Add(new DrawModel
                                {
                                    XValue = tmpYear,
                                    DataValue1 = ey.energy[tmpYear - 1]
                                });
                            }
                            else
                            {
                                drawData.RetList.Add(new DrawModel
                                {
                                    XValue = tmpYear,
                                    DataValue1 = 0
                                });
                            }
                        }
                        myModel.Background = OxyColors.White;
                        // XValue is passed as both the value and the label column, so the month
                        // number itself labels each column.
                        Drawing.drawColumnPic(drawData, myModel, Lang_Output[7], "XValue", "XValue", Lang_Output[13], "DataValue1", MaxEYear, 1);
                        EYear.Model = myModel;

                        EYear.WidthRequest = (ScreenWidth - 5);
                    }


                    drawData = null;
                    myModel = null;

                }
                catch (Exception)
                {
                    // Any failure in the refresh clears the first-open flag and removes this
                    // handler from "ProductionRefresh". Later refresh messages then no longer
                    // reach it.
                    if (Global.firstopen == true)
                    {
                        Global.firstopen = false;
                    }
                    MessagingCenter.Unsubscribe<DC1_MainPage, string>(this, "ProductionRefresh");
                }
            }
            catch
            {
            }
        }
    }
}
