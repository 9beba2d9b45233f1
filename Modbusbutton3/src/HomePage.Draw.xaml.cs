/*
 * Fills the home page's live readouts and OxyPlot charts from Modbus register reads: a twenty-year
 * energy bar chart, today's energy area chart, and realtime energy, status and power values. The
 * two connection checks try one input-register read and treat any exception as a lost link; one of
 * them then opens a device-selection popup and polls a static flag until it is cleared. The
 * realtime and today-chart methods use a Modbus object supplied by the caller, and each
 * RecieveAndCheck call replaces recievedata before the bytetovalue calls that follow it. Each
 * chart method fills a DrawModel's RetList, passes it with a PlotModel to a Drawing helper, and
 * assigns the model to a plot view.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OxyPlot;
using OxyPlot.Xamarin.Forms;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Modbusbutton3
{
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// Builds one bar per year from Global.Year20_ARR, then leaves E20Year as the only visible
        /// chart.
        /// </summary>
        private void DrawE20Year()
        {
            DrawModel E20_Area = new DrawModel();
            PlotModel E20_Model = new PlotModel();

            E20_Area.RetList = new List<DrawModel>();

            // Twenty passes, oldest year first: XValue runs 0 to 19, while the array index
            // thisyear - i runs 19 down to 0. Index 0 therefore holds the current year and sits at
            // XValue 19.
            for (int i = (thisyear - 19); i <= thisyear; i++)
            {
                // Only years divisible by 4 get a text label; the others get a single space.
                if (i % 4 == 0)
                {
                    E20_Area.RetList.Add(new DrawModel
                    {
                        XValue = i - (thisyear - 19),
                        DataValue1 = Global.Year20_ARR[thisyear - i],
                        XLabel = Convert.ToString(i)
                    });
                }
                else
                {
                    E20_Area.RetList.Add(new DrawModel
                    {
                        XValue = i - (thisyear - 19),
                        DataValue1 = Global.Year20_ARR[thisyear - i],
                        XLabel = " "
                    });
                }
            }

            E20_Model.Background = OxyColors.White;
            Drawing.drawColumnPic(E20_Area, E20_Model, Lang_Output[10], "XValue", "XLabel",Lang_Output[19], "DataValue1", Settings.Year20_MaxEYear, 1);
            E20Year.Model = E20_Model;
            E20Year.WidthRequest = ScreenWidth - 5;

            // Hides the day, month and year charts and their pickers.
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

        /// <summary>
        /// Returns 0 when the probe read succeeds; otherwise it prompts for a device, waits, and
        /// returns 1.
        /// </summary>
        private async Task<int> CheckConnectionAndSelectDevice()
        {
            try
            {
                Modbus m_check = new Modbus();
                m_check.RecieveAndCheck(1, 4, 49152, 1);
                m_check.bytetovalue(m_check.recievedata, 1);
                return 0;
            }
            catch
            {
            }

            // The flag is set before the popup opens, so the wait loop below cannot end before a
            // selection has been attempted.
            WiFi_Control_Center.Is_Selecting_Device = true;
            await DisplayAlert("", Lang_Display[22], "ok");
            WiFi_Control_Center.Scan_Target = 2;
            await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);

            // Polls once a second with no timeout, and returns only after other code sets the flag
            // to false.
            while (WiFi_Control_Center.Is_Selecting_Device)
            {
                await Task.Delay(TimeSpan.FromSeconds(1));
            }
            return 1;
        }

        /// <summary>
        /// Runs the same probe read with no UI: 0 on success, 1 on any exception.
        /// </summary>
        private async Task<int> CheckConnection()
        {
            try
            {
                Modbus m_check = new Modbus();
                m_check.RecieveAndCheck(1, 4, 49152, 1);
                m_check.bytetovalue(m_check.recievedata, 1);
                return 0;
            }
            catch
            {
                return 1;
            }
        }

        private void RefreshRealtimeValues(Modbus connect)
        {
            connect.RecieveAndCheck(1, 4, 1072, 2);
            // Combines two 16-bit words, with word 2 as the high half. For example, word 2 = 1 and
            // word 1 = 500 gives 65536 + 500 = 66036 before scaling.
            energyvalue.Text = ((connect.bytetovalue((connect.recievedata), 2) * 65536 + (connect.bytetovalue((connect.recievedata), 1))) * (Scale_Wh_TodayEnergy_1072)).ToString("N0") + " Wh";
            // This nine-register block supplies both the status (word 9) and lifetime energy
            // (words 5 and 6, used further down), because recievedata still holds it until the
            // next read.
            connect.RecieveAndCheck(1, 4, 53248, 9);
            // Language settings 1 and 4 use their own status tables; any other value falls back to
            // the default table.
            switch (Global.LanguageSet)
            {
                case 0:
                    invstatusvalue.Text = FunctionTable.InverterStatus((connect.bytetovalue((connect.recievedata), 9)));
                    break;
                case 1:
                    invstatusvalue.Text = FunctionTable.InverterStatus_CH((connect.bytetovalue ((connect.recievedata), 9)));
                    break;
                case 4:
                    invstatusvalue.Text = FunctionTable.InverterStatus_JP((connect.bytetovalue ((connect.recievedata), 9)));
                    break;
                default:
                    invstatusvalue.Text = FunctionTable.InverterStatus((connect.bytetovalue ((connect.recievedata), 9)));
                    break;
            }
            energytotalvalue.Text = ((connect.bytetovalue((connect.recievedata), 6) * 65536 + (connect.bytetovalue((connect.recievedata), 5))) * (Scale_Wh_LifeEnergy_53252)).ToString("N0") + " Wh";

            // Reads a holding register (function 3); a value of 0 selects the output-only view,
            // which shows the grid and consumption figures as dashes.
            connect.RecieveAndCheck(1, 3, 25367, 1);
            if (connect.bytetovalue((connect.recievedata), 1) == 0x00)
            {
                connect.RecieveAndCheck(1, 4, 49152, 1);
                double outpw = 0;
                outpw = (Convert.ToDouble(connect.bytetovalue(connect.recievedata, 1) * Scale_W)) / 1000.0;
                inv_output_val.Text = outpw.ToString("f1") + " kW";
                consumption_val.Text = "--- kW";
                buy_val.Text = "--- kW";
                sell_val.Text = "--- kW";
            }
            else
            {
                connect.RecieveAndCheck(1, 4, 560, 2);
                int actv = (connect.bytetovalue(connect.recievedata, 2) * 65536) + connect.bytetovalue(connect.recievedata, 1);

                // Reads the 32-bit value as sign-magnitude: the top bit gives the sign and the
                // lower 31 bits the size. For example, word 2 = 0x8000 and word 1 = 1000 give
                // -1000.
                if ((actv & 0x80000000) == 0x80000000)
                {
                    actv = (actv & 0x7fffffff) * (-1);
                }
                else { actv &= 0x7fffffff; }
                // Zero or positive counts as selling and bolds the output and sell rows; a
                // negative value counts as buying and bolds the consumption and buy rows.
                if (actv >= 0)
                {
                    double sellw = (Convert.ToDouble(actv * Scale_W)) / 1000.0;
                    sell_val.Text = sellw.ToString("f1") + " kW";
                    buy_val.Text = "--- kW";
                    inv_output.FontAttributes = FontAttributes.Bold;
                    inv_output_val.FontAttributes = FontAttributes.Bold;
                    consumption_label.FontAttributes = FontAttributes.None;
                    consumption_val.FontAttributes = FontAttributes.None;
                    buy.FontAttributes = FontAttributes.None;
                    buy_val.FontAttributes = FontAttributes.None;
                    sell.FontAttributes = FontAttributes.Bold;
                    sell_val.FontAttributes = FontAttributes.Bold;
                }
                else
                {
                    // Turns the value back into a positive magnitude so the buy figure prints
                    // without a sign.
                    actv = actv * (-1);
                    double buyw = (Convert.ToDouble(actv * Scale_W)) / 1000.0;
                    buy_val.Text = buyw.ToString("f1") + " kW";
                    sell_val.Text = "--- kW";
                    inv_output.FontAttributes = FontAttributes.None;
                    inv_output_val.FontAttributes = FontAttributes.None;
                    consumption_label.FontAttributes = FontAttributes.Bold;
                    consumption_val.FontAttributes = FontAttributes.Bold;
                    buy.FontAttributes = FontAttributes.Bold;
                    buy_val.FontAttributes = FontAttributes.Bold;
                    sell.FontAttributes = FontAttributes.None;
                    sell_val.FontAttributes = FontAttributes.None;
                }
                // Output power is read after the branch, so it is shown whichever way power flows.
                connect.RecieveAndCheck(1, 4, 49152, 1);
                double outpw = 0;
                outpw = (Convert.ToDouble(connect.bytetovalue(connect.recievedata, 1) * Scale_W)) / 1000.0;
                inv_output_val.Text = outpw.ToString("f1") + " kW";

                connect.RecieveAndCheck(1, 4, 45248, 2);
                int conspw = (connect.bytetovalue(connect.recievedata, 2) * 65536) + connect.bytetovalue(connect.recievedata, 1);
                // Negative consumption readings are shown as 0.0 kW.
                if (conspw < 0) conspw = 0;
                double consumptionw = (Convert.ToDouble(conspw * Scale_W)) / 1000.0;
                consumption_val.Text = consumptionw.ToString("f1") + " kW";
            }
            Global.Refresh.Text = "REFRESH";
        }

        /// <summary>
        /// Appends to the RetList supplied by the caller, so that list must exist and any clearing
        /// is up to the caller.
        /// </summary>
        private void DrawTodayEnergy(Modbus connect, DrawModel HomeEDayArea, PlotModel HomeEDayModel)
        {
            double HomeMaxEDay;
            double Homereaddata;

            // Gives the chart axis a maximum of at least 10, even when all readings are lower.
            HomeMaxEDay = 10;
            // Function 6 writes the value 0 to register 808 before the block read.
            connect.RecieveAndCheck(1, 6, 808, 0);
            // Reads 65 registers, handled below as points 0 to 64.
            connect.RecieveAndCheck(1, 4, 2176, 65);
            for (int i = 0; i <= 64; i++)
            {
                // Each register is multiplied by 4 and by Scale_Wh_Drawing_QuarterlyEnergy, and
                // the running maximum becomes the axis limit.
                Homereaddata = connect.bytetovalue(connect.recievedata, i + 1) * 4 * Scale_Wh_Drawing_QuarterlyEnergy;

                if (Homereaddata > HomeMaxEDay)
                {
                    HomeMaxEDay = Homereaddata;
                }

                // Every fourth point is labelled i / 4 + 4: i = 0 gives "4" and i = 64 gives "20";
                // all other points get an empty label.
                if (i % 4 == 0)
                {
                    HomeEDayArea.RetList.Add(new DrawModel
                    {
                        XValue = i,
                        DataValue1 = Homereaddata,
                        XLabel = Convert.ToString(i / 4 + 4)
                    });
                }
                else
                {
                    HomeEDayArea.RetList.Add(new DrawModel
                    {
                        XValue = i,
                        DataValue1 = Homereaddata,
                        XLabel = ""
                    });
                }
            }

            HomeEDayModel.Background = OxyColors.White;
            // Passes the largest plotted value, or 10 if that is higher, as the axis maximum.
            Drawing.drawAreaPic(HomeEDayArea, HomeEDayModel, Lang_Output[6], "XValue", "XLabel", Lang_Output[5], "DataValue1", HomeMaxEDay, 4);
            EDay.Model = HomeEDayModel;
            EDay.WidthRequest = (ScreenWidth - 5);
        }
    }
}
