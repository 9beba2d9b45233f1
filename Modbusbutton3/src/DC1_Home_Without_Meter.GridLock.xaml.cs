/*
 * Refreshes the home page of a setup without a meter from two sources: an async grid-status
 * request whose locked IDs are listed in a red label, and a handler that reads device values
 * through con and writes energy, power and today's production to labels. Each RecieveAndCheckd
 * call fills con.recievedata, which the following lines decode, so every decode must stay right
 * after the call that fills it. Temp_Total_Meter_Power and Meter_Power_Buffer keep their values
 * across refreshes to filter out single zero meter readings.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Plugin.Connectivity;
using OxyPlot;
using OxyPlot.Xamarin.Forms;
using OxyPlot.Series;

namespace Modbusbutton3
{
    public partial class DC1_Home_Without_Meter : ContentPage
    {
        /// <summary>
        /// Because the method is async void, a caller cannot await it; if the request or decoding
        /// throws, the catch clears only the text, leaving the colour and
        /// Grid_Error_Lock_Is_Appearing as they were.
        /// </summary>
        private async void PostRequest_GridLockList()
        {
            try
            {
                var result = await this.GridStatus_Old("Grid_Lock_List");
                Grid_Error_Lock.Text = Lang_Output[21];
                Grid_Error_Lock_Is_Appearing = false;
                // Each id whose status at the same index is 1 is appended with a trailing comma;
                // for ids [3,5] and statuses [0,1] the label becomes Lang_Output[21] plus " 5,".
                for (byte i = 0; i < result.id.Count; i++)
                {
                    if (result.status[i] == 1)
                    {
                        Grid_Error_Lock.Text += " " + result.id[i].ToString() + ",";
                        Grid_Error_Lock_Is_Appearing = true;
                    }
                }
                // With no locked id the prefix is removed too, so the label ends up empty rather
                // than showing a bare heading.
                if (!Grid_Error_Lock_Is_Appearing)
                {
                    Grid_Error_Lock.Text = "";
                    Grid_Error_Lock.TextColor = Color.Black;
                }
                else
                {
                    Grid_Error_Lock.TextColor = Color.Red;
                }
            }
            catch
            {
                Grid_Error_Lock.Text = "";
            }
        }
        
        /// <summary>
        /// The global flag is checked and cleared first, so each time it is set only one refresh
        /// runs; any exception ends the remaining reads silently and the labels keep their earlier
        /// values.
        /// </summary>
        void menu_refreshtime(DC1_MainPage sender, string arg)
        {
        try
        {
        if (Global.Is_Send_HomeRefresh == true)
        {
            Global.Is_Send_HomeRefresh = false;

            Connection_Type = Get_Connection_Type(); // RTU-40 -> Powerreduce = 0/ (Soft logoff)RTU-0~30 -> Powerreduce = 45
            con.RecieveAndCheckd(1, 3, 200, 2);
            // The value is built from two 16-bit words with word 2 as the high half: word 2 = 1
            // and word 1 = 0x2345 give 74565, times 0.1 is 7456.5 kWh.
            DC1_Total_Energy = (con.TCP_bytetovalue(con.recievedata, 2) * 0x10000 + con.TCP_bytetovalue(con.recievedata, 1)) * 0.1;
            if (Connection_Type == 10) { energytotalvalue.Text = "---"; }
            else { energytotalvalue.Text = DC1_Total_Energy.ToString() + " kWh"; }

            con.RecieveAndCheckd(1, 3, 204, 2);
            DC1_Total_Power = (con.TCP_bytetovalue(con.recievedata, 2) * 0x10000 + con.TCP_bytetovalue(con.recievedata, 1)) * 0.1;
            if (Connection_Type == 10) { powertotalvalue.Text = "---"; }
            else { powertotalvalue.Text = DC1_Total_Power.ToString() + " kW"; }


            con.RecieveAndCheckd(1, 3, 204, 2);
            totalproduction = (con.TCP_bytetovalue(con.recievedata, 2) * 0x10000 + con.TCP_bytetovalue(con.recievedata, 1)) * 0.1;
            raw_Total_Production = (con.TCP_bytetovalue(con.recievedata, 2) * 0x10000 + con.TCP_bytetovalue(con.recievedata, 1));
            // The raw production count is scaled by 100, so a raw value of 12 becomes 1200.
            raw_Total_Production = raw_Total_Production * 100;

            con.RecieveAndCheckd(1, 3, 20619, 2);
            metertotalpower_tempu = (con.TCP_bytetovalue(con.recievedata, 2) * 0x10000 + con.TCP_bytetovalue(con.recievedata, 1));

            // Bit 31 marks a negative value and the other 31 bits hold its size: 0x80000064
            // becomes -100, while 0x00000064 stays 100.
            if ((metertotalpower_tempu & 0x80000000L) == 0x80000000L)
            {
                metertotalpower_tempu = (metertotalpower_tempu & 0x7fffffff) * -1;
            }
            else
            {
                metertotalpower_tempu = (metertotalpower_tempu & 0x7fffffff);
            }

            con.RecieveAndCheckd(1, 3, 20621, 2);
            metertotalpower_tempw = (con.TCP_bytetovalue(con.recievedata, 2) * 0x10000 + con.TCP_bytetovalue(con.recievedata, 1));

            if ((metertotalpower_tempw & 0x80000000L) == 0x80000000L)
            {
                metertotalpower_tempw = (metertotalpower_tempw & 0x7fffffff) * -1;
            }
            else
            {
                metertotalpower_tempw = (metertotalpower_tempw & 0x7fffffff);
            }

            con.RecieveAndCheckd(1, 3, 20623, 2);
            metertotalpower_tempv = (con.TCP_bytetovalue(con.recievedata, 2) * 0x10000 + con.TCP_bytetovalue(con.recievedata, 1));

            if ((metertotalpower_tempv & 0x80000000L) == 0x80000000L)
            {
                metertotalpower_tempv = (metertotalpower_tempv & 0x7fffffff) * -1;
            }
            else
            {
                metertotalpower_tempv = (metertotalpower_tempv & 0x7fffffff);
            }

            totalmeterpower = metertotalpower_tempu + metertotalpower_tempw + metertotalpower_tempv;
            //Meter_Power_Buffer -> prevent the unstable meter value cause bug
            if ((Temp_Total_Meter_Power != 0) && (totalmeterpower == 0))
            {
                Meter_Power_Buffer++; // increase the buffer 1
                // Starting from a kept total of 500, the first and second zero readings still show
                // 500, and the third consecutive zero is accepted and resets the counter.
                if (Meter_Power_Buffer > 2) // value always 0 more than 2 times then pass the correct value
                {
                    Temp_Total_Meter_Power = totalmeterpower;
                    Meter_Power_Buffer = 0; // reset buffer
                }
                else // buffer variable is in the limit? then ignore the currently 0 value
                {
                    totalmeterpower = Temp_Total_Meter_Power; // taking old value to reset 0 to original value for now
                }

            }
            else
            {
                // normal addition and update the old value
                // or empty buffer so that buffer can run to count from 0
                Temp_Total_Meter_Power = totalmeterpower;
                Meter_Power_Buffer = 0;
            }

            // Type 10 keeps the sign of the summed meter power; any other type shows only its
            // size.
            if (Connection_Type != 10)
            {
                //Check negative output
                if (totalmeterpower < 0)
                {
                    totalmeterpower = totalmeterpower * -1;
                }
            }


            // Here the meter labels are only hidden, never shown again, so making them visible is
            // left to other code.
            if (Global.meter_ONOFF == 0)
            {
                electotal.IsVisible = false;
                electotalvalue.IsVisible = false;
            }

            
            con.RecieveAndCheckd(1, 3, 202, 2);
            DC1_Today_Energy = (con.TCP_bytetovalue(con.recievedata, 2) * 0x10000 + con.TCP_bytetovalue(con.recievedata, 1)) * 0.1;
            if (Connection_Type == 10) { productvalue.Text = "---"; }
            else { productvalue.Text = DC1_Today_Energy.ToString() + " kWh"; }
        }
        }
        catch
        {
        }
        }
    }
}
