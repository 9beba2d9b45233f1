/*
 * Refreshes an inverter monitor page. Subscribe replaces Global.Connect with a new connection and
 * then listens for "MonitorRefresh" messages from MainPage. Each message runs a fixed sequence of
 * reads. Every RecieveAndCheck overwrites Global.Connect.recievedata, so each parse relies on the
 * read just before it. The results fill the status, clock, country, energy, AC, DC and version
 * labels, and then Update_Derating_Log runs. The first uncaught failure marks Global.Refresh as
 * OFFLINE and removes the subscription, so later refresh messages are ignored until Subscribe runs
 * again.
 */
using System;
using System.Collections;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Forms.Controls;
using Plugin.Geolocator;
using Plugin.Settings;
using Plugin.Settings.Abstractions;




namespace Modbusbutton3
{
	[XamlCompilation(XamlCompilationOptions.Compile)]

	public partial class MonitorPage :  ContentPage
	{
		/// <summary>
		/// Resets the shared connection, then registers the refresh handler. Calling it again
		/// discards the previous Global.Connect.
		/// </summary>
		void Subscribe()
		{
			Global.Connect = new Modbus();
			Global.Connect.reset_snd();

			// The handler runs on every "MonitorRefresh" message sent by a MainPage. The outer try
			// turns any exception into the offline state below.
			MessagingCenter
				.Subscribe<MainPage, string>(this, "MonitorRefresh", (sender, arg) =>
								   {
									   try
									   {
										   Global.Connect.RecieveAndCheck(1, 4, 53256, 1);
										   Global.Refresh.Text = "REFRESH";
										   // Only LanguageSet values 0, 1 and 4 have a status
										   // table; any other value leaves STANDBY showing its
										   // previous text.
										   switch (Global.LanguageSet)
										   {
											   case 0:
												   STANDBY.Text = FunctionTable.InverterStatus(Global.Connect.bytetovalue(Global.Connect.recievedata, 1));
												   break;
											   case 1:
												   STANDBY.Text = FunctionTable.InverterStatus_CH(Global.Connect.bytetovalue(Global.Connect.recievedata, 1));
												   break;
											   case 4:
												   STANDBY.Text = FunctionTable.InverterStatus_JP(Global.Connect.bytetovalue(Global.Connect.recievedata, 1));
												   break;
										   }


										   // The first reply value is the high word and the second
										   // the low word. For example, 1 and 0 give 65536
										   // seconds, shown as 1970/01/01 18:12:16.
										   Global.Connect.RecieveAndCheck(1, 3, 784, 2);
										   int Rtc = Global.Connect.bytetovalue(Global.Connect.recievedata, 1) * 65536 +
												  Global.Connect.bytetovalue(Global.Connect.recievedata, 2);
										   DateTime dateTime = new DateTime(1970, 1, 1).Add(TimeSpan.FromSeconds(Rtc));
										   time.Text = dateTime.ToString("yyyy/MM/dd HH:mm:ss");


										   //COUNTRY
										   try
										   {
											   // A nonzero reply value selects the bitmap-based
											   // country list; zero selects the model-code or
											   // custom-name lookup below.
											   Global.Connect.RecieveAndCheck(1, 4, 41264, 1);
											   if ((Global.Connect.bytetovalue(Global.Connect.recievedata, 1) > 0))
											   {
												   Is_Supported_Logic_ID = true;
											   }
											   else Is_Supported_Logic_ID = false;

											   if (Is_Supported_Logic_ID)
											   {
												   // The arrays are reallocated on every refresh, so
												   // bits from an earlier refresh do not carry over.
												   // Only slots 133 onward of the mask are used.
												   all_country_BitMap = new byte[256];
												   Logic_Country_ID_valid_mask = new int[256];
												   try
												   {
													   // Reads 32 values into mask slots 133 to 164. If
													   // this read throws, the catch falls back to a
													   // 13-value read instead.
													   Global.Connect.RecieveAndCheck(1, 4, 41269, 32);
													   int bit_index = 1;
													   for (int b = 133; b <= 164; b++)
													   {
														   Logic_Country_ID_valid_mask[b] = Global.Connect.bytetovalue(Global.Connect.recievedata, bit_index);
														   bit_index++;
													   }
													   // Packs the first two bytes that BitConverter
													   // returns for each mask value into consecutive
													   // bitmap bytes. Value k fills bytes 2k and 2k+1, so
													   // 32 values fill bytes 0 to 63.
													   for (int i = 0; i <= 62; i += 2)
													   {
														   byte[] conv = new byte[2];
														   conv = BitConverter.GetBytes(Logic_Country_ID_valid_mask[(i / 2) + 133]);
														   all_country_BitMap[i] = conv[0];
														   all_country_BitMap[i + 1] = conv[1];
													   }
												   }
												   catch
												   {
													   // The fallback fills only bytes 0 to 25; the rest of
													   // the 256-byte bitmap stays zero, so those countries
													   // stay hidden.
													   Global.Connect.RecieveAndCheck(1, 4, 41269, 13);
													   int bit_index = 1;
													   for (int b = 133; b <= 145; b++)
													   {
														   Logic_Country_ID_valid_mask[b] = Global.Connect.bytetovalue(Global.Connect.recievedata, bit_index);
														   bit_index++;
													   }
													   for (int i = 0; i <= 24; i += 2)
													   {
														   byte[] conv = new byte[2];
														   conv = BitConverter.GetBytes(Logic_Country_ID_valid_mask[(i / 2) + 133]);
														   all_country_BitMap[i] = conv[0];
														   all_country_BitMap[i + 1] = conv[1];
													   }
												   }
												   // BitArray numbers bits byte by byte from the least
												   // significant bit. For example, table index 10 tests
												   // bit 2 of byte 1.
												   country_bits = new BitArray(all_country_BitMap);
												   Country_picker.Items.Clear();
												   // "Default" occupies picker item 0, so picker
												   // indexes are one higher than the matching table
												   // positions.
												   Country_picker.Items.Add("Default");
												   for (int i = 0; i < Global.all_country_table.Length; i++)
												   {
													   if (country_bits[i] && Global.all_country_table[i] != "Reserved")
													   {
														   Country_picker.Items.Add(Global.all_country_table[i]);
													   }
												   }
												   Global.Connect.RecieveAndCheck(1, 3, 48161, 1);
												   all_country_index = Global.Connect.bytetovalue(Global.Connect.recievedata, 1);
												   // Matches the device's table name against picker
												   // text. If nothing matches, "Default" stays
												   // selected; if several items match, the last one
												   // wins.
												   int country_index = 0;
												   for (int i = 0; i < Country_picker.Items.Count; i++)
												   {
													   if (string.Compare(Global.all_country_table[all_country_index], Country_picker.Items[i]) == 0)
													   {
														   country_index = i;
													   }
												   }
												   Country_picker.SelectedIndex = country_index;
												   TAIWAN.Text = Country_picker.SelectedItem.ToString();
											   }
											   else
											   {
												   Global.Connect.RecieveAndCheck(1, 3, 25338, 1);
												   // Any other reply value leads to the custom country
												   // list.
												   if (Global.Connect.bytetovalue(Global.Connect.recievedata, 1) == 0x1100)
												   {
													   Global.Connect.RecieveAndCheck(1, 3, 797, 1);
													   int Model_CODE = Global.Connect.bytetovalue(Global.Connect.recievedata, 1);

													   string[] country = new string[] {
											   "50 Hz MG", "AU_2015", "AU 2015 PL 4.99k", "AU_NZ_LV", "AU_NZ_MV", "AUSTRIA", "BELGIUM", "CHINA", "CHINA 2013", "CHINA MV",
											   "DE_400V_4105_18", "DK TR3.2.1 CatA1 ", "FR_400V_50H_SEI4_18", "FRA-Is. 50Hz", "FRA-Is. 60Hz", "FR_LV_VFR2014", "GERMANY_LV", "GERMANY_MV",
											   "INDIA", "INDIA_STD", "KOREA", "NAMIBIA", "NETHERLANDS", "NZ_2015", "NZ 2015  PL 4.99k", "POLAND", "SWEDEN", "SWITZERLAND", "TAIWAN",
											   "THAILAND_MEA", "THAILAND_PEA", "UK G59-3 230","CUSTOM" };
													   // This array runs parallel to country; entry i of
													   // one corresponds to entry i of the other. For
													   // example, model code 16 sits at index 28 and shows
													   // "TAIWAN".
													   int[] Model_code = new int[] {71,63,66,38,39,8,3,24,48,47,110,57,72,44,45,35,28,29,
											   37,52,17,42,2,64,67,56,55,43,16,32,33,11,1 };

													   // Stops at the first matching code. If none matches,
													   // TAIWAN keeps its previous text.
													   for (int i = 0; i < 33; i++)
													   {
														   if (Model_CODE == Model_code[i])
														   {
															   TAIWAN.Text = country[i];
															   break;
														   }
													   }
												   }
												   else
												   {
													   //read custom country from inverter
													   Global.Connect.RecieveAndCheck(1, 6, 60515, 21930);//CLEAR

													   // The count comes from byte 4 of the reply, so at
													   // most 255 names are read.
													   Global.Connect.RecieveAndCheck(1, 3, 60641, 1);//get country list num
													   Global.TotalCountryNum = Global.Connect.recievedata[4];
													   Global.CountryName = new String[Global.TotalCountryNum];
													   // For each entry, the index is written first, then
													   // the record index and a 15-value name block are
													   // read back. Names are appended onto null strings,
													   // which C# concatenation treats as empty.
													   for (int i = 0; i < Global.TotalCountryNum; i++)
													   {
														   Global.Connect.RecieveAndCheck(1, 6, 60640, (byte)i);
														   Global.Connect.RecieveAndCheck(1, 3, 60642, 1);
														   Global.record_country_index[i] = Global.Connect.recievedata[4];
														   Global.Connect.RecieveAndCheck(1, 3, 60643, 15);
														   // Bytes 3 to 32 are the 30 data bytes of the
														   // 15-value block. Reading stops at the first zero
														   // byte.
														   for (int j = 3; j <= 32; j++)
														   {
															   if (Global.Connect.recievedata[j] != 0x00)//read until termination
															   {
																   Global.CountryName[i] += ASCII.Chr(Global.Connect.recievedata[j]).ToString();
															   }
															   else break;
														   }
													   }
													   Global.Connect.RecieveAndCheck(1, 3, 797, 1);
													   int Model_CODE = Global.Connect.bytetovalue(Global.Connect.recievedata, 1);
													   // Starts at -1; if several records match the model
													   // code, the last one is kept.
													   Global.record_index = -1;
													   for (int i = 0; i < Global.TotalCountryNum; i++)
													   {
														   if (Model_CODE == Global.record_country_index[i])
														   {
															   Global.record_index = i;
															   Global.countrystate = Global.record_country_index[i];
														   }
													   }
													   // With no matching record, index -1 throws here, and
													   // the country catch below then shows the table name
													   // instead.
													   TAIWAN.Text = Global.CountryName[Global.record_index];






												   }

											   }
										   }
										   catch
										   {
											   // Any failure in the country block falls back to
											   // indexing all_country_table directly with this
											   // reply value.
											   Global.Connect.RecieveAndCheck(1, 4, 41264, 1);
											   int country_num = Global.Connect.bytetovalue(Global.Connect.recievedata, 1);
											   TAIWAN.Text = Global.all_country_table[country_num];
										   }

										   // Here the second reply value is the high word. For
										   // example, values 1000 and 1 give 66536, which is then
										   // multiplied by Scale_Wh_TodayEnergy_1072.
										   Global.Connect.RecieveAndCheck(1, 4, 1072, 2);
										   if (Global.LanguageSet == 4)
										   {
											   ETODAY.Text = Lang_Output[6] + " " + ((Global.Connect.bytetovalue(Global.Connect.recievedata, 2) * 65536 + Global.Connect.bytetovalue(Global.Connect.recievedata, 1)) * Scale_Wh_TodayEnergy_1072).ToString("N0") + " Wh";
										   }
										   else
										   {
											   EK.Text = ((Global.Connect.bytetovalue(Global.Connect.recievedata, 2) * 65536 + Global.Connect.bytetovalue(Global.Connect.recievedata, 1)) * Scale_Wh_TodayEnergy_1072).ToString("N0") + " Wh";
										   }

										   // Of the six values read, only values 6 (high word) and
										   // 5 (low word) are used for lifetime energy.
										   Global.Connect.RecieveAndCheck(1, 4, 53248, 6);
										   LK.Text = ((Global.Connect.bytetovalue(Global.Connect.recievedata, 6) * 65536 + Global.Connect.bytetovalue(Global.Connect.recievedata, 5)) * Scale_Wh_LifeEnergy_53252).ToString("N0") + " Wh";

										   //page2
										   VV.Text = "";
										   CA.Text = "";
										   PW.Text = "";
										   FHZ.Text = "";
										   Global.Connect.RecieveAndCheck(1, 4, 40988, 1);//get ACnum
										   ACnum = Global.Connect.bytetovalue(Global.Connect.recievedata, 1);
										   // Twelve values cover at most three AC entries of four
										   // values each, so an ACnum above 3 indexes past the
										   // data read.
										   Global.Connect.RecieveAndCheck(1, 4, 49153, 12);
										   for (int i = 0; i < ACnum; i++)
										   {
											   if (i > 0)
											   {
												   VV.Text += " / ";
												   CA.Text += " / ";
												   PW.Text += " / ";
												   FHZ.Text += " / ";
											   }
											   // Entry i uses values 4i+1 to 4i+4 as volts/10,
											   // amps/100, watts and hertz/100. For example, two
											   // entries display as "230.1 / 229.8 V".
											   VV.Text += (Global.Connect.bytetovalue(Global.Connect.recievedata, i * 4 + 1) / 10.0).ToString("N1");
											   CA.Text += (Global.Connect.bytetovalue(Global.Connect.recievedata, i * 4 + 2) / 100.0).ToString("N2");
											   PW.Text += (Global.Connect.bytetovalue(Global.Connect.recievedata, i * 4 + 3)).ToString("N0");
											   FHZ.Text += (Global.Connect.bytetovalue(Global.Connect.recievedata, i * 4 + 4) / 100.0).ToString("N2");
										   }
										   VV.Text += " V";
										   CA.Text += " A";
										   PW.Text += " W";
										   FHZ.Text += " Hz";

										   VVA.Text = "";
										   CAA.Text = "";
										   PWA.Text = "";
										   Global.Connect.RecieveAndCheck(1, 4, 40987, 1);//get DCnum
										   DCnum = Global.Connect.bytetovalue(Global.Connect.recievedata, 1);
										   // Eighteen values hold at most six DC entries of three
										   // values each: volts/10, amps/100 and watts.
										   Global.Connect.RecieveAndCheck(1, 4, 45057, 18);
										   for (int i = 0; i < DCnum; i++)
										   {
											   if (i > 0)
											   {
												   VVA.Text += " / ";
												   CAA.Text += " / ";
												   PWA.Text += " / ";
											   }
											   VVA.Text += (Global.Connect.bytetovalue(Global.Connect.recievedata, i * 3 + 1) / 10.0).ToString("N1");
											   CAA.Text += (Global.Connect.bytetovalue(Global.Connect.recievedata, i * 3 + 2) / 100.0).ToString("N2");
											   PWA.Text += (Global.Connect.bytetovalue(Global.Connect.recievedata, i * 3 + 3)).ToString("N0");
										   }
										   VVA.Text += " V";
										   CAA.Text += " A";
										   PWA.Text += " W";

										   //page3
										   Global.Refresh.Text = "REFRESH";
										   // Version and identification strings are read only
										   // while DVER still shows "---", so after the first
										   // success they are not refreshed.
										   if (DVER.Text == "---")
										   {

											   DELTAH3A.Text = "";
											   Global.Connect.RecieveAndCheck(1, 3, 44032, 8);
											   // Bytes 3 to 18 are the 16 data bytes of the 8-value
											   // reply, each shown as one character.
											   for (int i = 3; i <= 18; i++)
											   {
												   DELTAH3A.Text += ASCII.Chr(Global.Connect.recievedata[i]).ToString();
											   }
											   O4L16A.Text = "";
											   Global.Connect.RecieveAndCheck(1, 4, 1136, 8);
											   for (int i = 3; i <= 18; i++)
											   {
												   O4L16A.Text += ASCII.Chr(Global.Connect.recievedata[i]).ToString();
											   }

											   Global.Connect.RecieveAndCheck(1, 4, 40963, 3);
											   // Each byte is zero-padded to two digits. For
											   // example, bytes 1 and 5 give "01.05".
											   DVER.Text = Global.Connect.recievedata[7].ToString("00") + "." + Global.Connect.recievedata[8].ToString("00");
											   CVER.Text = Global.Connect.recievedata[3].ToString("00") + "." + Global.Connect.recievedata[4].ToString("00");
											   Global.Connect.RecieveAndCheck(1, 3, 60436, 1);
											   // Splits the data bytes into nibbles: the low nibble
											   // of byte 3, then both nibbles of byte 4. For
											   // example, 0x12 and 0x34 give "2.3.4".
											   WVER.Text = ((Global.Connect.recievedata[3]) % 16).ToString()
												+ "." + ((Global.Connect.recievedata[4] / 16)).ToString()
												+ "." + ((Global.Connect.recievedata[4]) % 16).ToString();
										   }
										   Update_Derating_Log();

									   }
									   catch
									   {
										   // The alert appears only on the first failure after
										   // Global.firstopen was set; later failures just show
										   // OFFLINE.
										   if (Global.firstopen)//first open monitor page
										   {
											   Global.firstopen = false;
											   DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
										   }
										   Global.Refresh.Text = "OFFLINE";
										   MessagingCenter.Unsubscribe<MainPage, string>(this, "MonitorRefresh");

									   }

								   });

		}

	}
}
