/*
 * Refreshes the home page's live inverter and meter readings over Modbus, and the grid-lock
 * warning over an HTTP request. On first use, Home_Refresh subscribes Connection's local handler
 * to TCPAddressEvent, then raises the event. The handler, one Modbus instance and its working
 * variables live in Connection's closure, so they persist between refreshes. A refresh runs only
 * while Global.Is_Send_HomeRefresh is set. Each reading joins two 16-bit words into one value and
 * scales it, and every label shows "---" when Connection_Type is 10.
 */
using System;
using System.Net.Http;
using System.Net.Sockets;

using Xamarin.Forms;
using Plugin.Settings;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Xamarin.Forms.Xaml;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Axes;


namespace Modbusbutton3
{
	public partial class DC1_HomePage : ContentPage
	{
		async void Connection()
		{
			// Created once, when the handler is subscribed, and reused by every later refresh
			// along with the variables below.
			Modbus con = new Modbus();
			double DC1_Total_Energy;
			double DC1_Total_Power;
			double totalproduction;
			int raw_Total_Production;
			int metertotalpower_tempu;
			int metertotalpower_tempw;
			int metertotalpower_tempv;
			int totalmeterpower;
			double DC1_Today_Energy;

			async void DC1_MainPage_TCPAddressEvent(DC1_MainPage sender, String arg)
			{
				// Any exception ends the refresh silently, and the labels not yet reached keep
				// their previous text.
				try
				{
					// Not awaited, so the Modbus reads below start without waiting for the
					// lock-status reply.
					Update_Grid_Lock_List();
					if (Global.Is_Send_HomeRefresh) {
						// Cleared before reading, so a refresh that throws partway is not repeated
						// until the flag is set again.
						Global.Is_Send_HomeRefresh = false;

						Connection_Type = Get_Connection_Type();

						con.RecieveAndCheckd (1, 3, 200, 2);
						// The reply's second word is the high half: words 3 and 1 give
						// (1*65536+3)*0.1 = 6553.9 kWh.
						DC1_Total_Energy = (con.TCP_bytetovalue (con.recievedata, 2) * 65536 + con.TCP_bytetovalue (con.recievedata, 1)) * 0.1;
						if (Connection_Type == 10) {
							energytotalvalue.Text = "---";
						} else {
							energytotalvalue.Text = DC1_Total_Energy.ToString () + " kWh";
						}

						con.RecieveAndCheckd (1, 3, 204, 2);
						DC1_Total_Power = (con.TCP_bytetovalue (con.recievedata, 2) * 65536 + con.TCP_bytetovalue (con.recievedata, 1)) * 0.1;
						if (Connection_Type == 10) {
							powertotalvalue.Text = "---";
						} else {
							powertotalvalue.Text = DC1_Total_Power.ToString () + " kW";
						}

						con.RecieveAndCheckd (1, 3, 204, 2);
						totalproduction = (con.TCP_bytetovalue (con.recievedata, 2) * 65536 + con.TCP_bytetovalue (con.recievedata, 1)) * 0.1;
						raw_Total_Production = (con.TCP_bytetovalue (con.recievedata, 2) * 65536 + con.TCP_bytetovalue (con.recievedata, 1));
						// The raw value is in 0.1 kW units, so multiplying by 100 gives watts, the
						// unit the meter sum is compared in below; raw 25 (2.5 kW) becomes 2500.
						raw_Total_Production = raw_Total_Production * 100;

						if (Connection_Type == 10) {
							inv_output_val.Text = "---";
						} else {
							inv_output_val.Text = totalproduction.ToString ("f1") + " kW";
						}

						con.RecieveAndCheckd (1, 3, 20619, 2);
						metertotalpower_tempu = (con.TCP_bytetovalue (con.recievedata, 2) * 65536 + con.TCP_bytetovalue (con.recievedata, 1));
						// Sign-magnitude decoding: bit 31 marks a negative value and the low 31
						// bits hold its size, so 0x800003E8 becomes -1000.
						if ((metertotalpower_tempu & 0x80000000L) == 0x80000000L) {
							metertotalpower_tempu = (metertotalpower_tempu & 0x7FFFFFFF) * -1;
						} else {
							metertotalpower_tempu = (metertotalpower_tempu & 0x7FFFFFFF);
						}

						con.RecieveAndCheckd (1, 3, 20621, 2);
						metertotalpower_tempw = (con.TCP_bytetovalue (con.recievedata, 2) * 65536 + con.TCP_bytetovalue (con.recievedata, 1));
						if ((metertotalpower_tempw & 0x80000000L) == 0x80000000L) {
							metertotalpower_tempw = (metertotalpower_tempw & 0x7FFFFFFF) * -1;
						} else {
							metertotalpower_tempw = (metertotalpower_tempw & 0x7FFFFFFF);
						}

						con.RecieveAndCheckd (1, 3, 20623, 2);
						metertotalpower_tempv = (con.TCP_bytetovalue (con.recievedata, 2) * 65536 + con.TCP_bytetovalue (con.recievedata, 1));
						if ((metertotalpower_tempv & 0x80000000L) == 0x80000000L) {
							metertotalpower_tempv = (metertotalpower_tempv & 0x7FFFFFFF) * -1;
						} else {
							metertotalpower_tempv = (metertotalpower_tempv & 0x7FFFFFFF);
						}
						totalmeterpower = metertotalpower_tempu + metertotalpower_tempw + metertotalpower_tempv;
						// A drop to zero is held back: the previous sum is shown for two zero
						// readings in a row, and the third is accepted (counter 1, 2, then 3 > 2).
						// Any non-zero reading resets the counter.
						if (Temp_Total_Meter_Power != 0 && totalmeterpower == 0) {
							Meter_Power_Buffer++;
							if (Meter_Power_Buffer > 2) {
								Temp_Total_Meter_Power = totalmeterpower;
								Meter_Power_Buffer = 0;
							} else {
								totalmeterpower = Temp_Total_Meter_Power;
							}
						} else {
							Temp_Total_Meter_Power = totalmeterpower;
							Meter_Power_Buffer = 0;
						}

						if (Connection_Type == 10) {
							sell_val.Text = "---";
							buy_val.Text = "---";
							consumption_val.Text = "---";
						} else if (totalmeterpower >= 0) {
							if ((raw_Total_Production - totalmeterpower) < 0) {
								sell_val.Text = inv_output_val.Text;
								buy_val.Text = "0 kW";
								consumption_val.Text = "0 kW";
							} else {
								sell_val.Text = ((double)totalmeterpower * 0.001).ToString ("f1") + " kW";
								buy_val.Text = "0 kW";
								consumption_val.Text = (totalproduction - (double)totalmeterpower * 0.001).ToString ("f1") + " kW";

							}
						} else {
							// Negative meter power is imported: -800 W with 2.5 kW produced gives
							// buy 0.8 kW and consumption 3.3 kW.
							totalmeterpower = totalmeterpower * -1;
							buy_val.Text = ((double)totalmeterpower * 0.001).ToString ("f1") + " kW";
							sell_val.Text = "0 kW";
							consumption_val.Text = (totalproduction + (double)totalmeterpower * 0.001).ToString ("f1") + " kW";
						}

						// Overrides the figures just computed when the meter is switched off.
						if (Global.meter_ONOFF == 0) {
							electotal.IsVisible = false;
							electotalvalue.IsVisible = false;
							consumption_val.Text = "---";
							sell_val.Text = "---";
							buy_val.Text = "---";
						}



						con.RecieveAndCheckd (1, 3, 202, 2);
						DC1_Today_Energy = (con.TCP_bytetovalue (con.recievedata, 2) * 65536 + con.TCP_bytetovalue (con.recievedata, 1)) * 0.1;
						if (Connection_Type == 10) {
							productvalue.Text = "---";
						} else {
							productvalue.Text = DC1_Today_Energy.ToString () + " kWh";
						}
					}
				}
				catch
				{
				}

			}

			TCPAddressEvent += DC1_MainPage_TCPAddressEvent;
		}

		/// <summary>Raised by Home_Refresh; Connection hooks the live-value refresh to it.</summary>
		event Action<DC1_MainPage, String> TCPAddressEvent;

		/// <summary>The HomeRefresh handler: reads the live values through Connection's refresh.</summary>
		void Home_Refresh()
		{
			// Only the first call subscribes, so later calls raise the event without adding the
			// handler again.
			if (TCPAddressEvent == null)
				Connection();
			TCPAddressEvent(null, "1");
		}

		private async void Update_Grid_Lock_List()
		{
			try
			{
				var Get_Grid_Lock_Info = await PostRequest_Grid_Lock_Status(Global.DC1_IP);
				byte i;
				// The label starts from Lang_Output[21] and gets each id whose status at the same
				// index is 1, so ids 3 and 5 add " 3, 5,".
				Grid_Error_Lock.Text = Lang_Output[21];
				Grid_Error_Lock_Is_Appearing = false;
				for (i = 0; i < Get_Grid_Lock_Info.id.Count; i++)
				{
					if (Get_Grid_Lock_Info.status[i] == 1)
					{
						Grid_Error_Lock.Text += " " + Get_Grid_Lock_Info.id[i].ToString() + ",";
						Grid_Error_Lock_Is_Appearing = true;
					}
				}
				// With no locked id, the label is cleared so the prefix never shows alone.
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
				// A failed request or unreadable reply clears the warning.
				Grid_Error_Lock.Text = "";
			}
		}
	}
}
