/*
 * Backs a localised page that turns firmware text records into bytes and sends them to a device
 * over TCP. Change_Language sets the UI text and copies the chosen Lang_Output and Lang_Display
 * tables, which the other methods later index for status labels. The hex helpers decode text
 * records (HexToInt, GetHexData, JudgeCheckSum), find marker byte runs (GetStopPatLine) and unpack
 * a header stored just before a marker (GetHexInfo). Each TCP method builds a frame with the
 * target id plus one in byte 0, 0xFF in bytes 2 and 3, a length byte, a function code and a CRC16
 * appended low byte first. It sends the frame to hostip and port through the platform
 * InterfaceFunction service and checks the reply left in the shared ModbusData field.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using XLabs.Forms.Controls;
using Xamarin.Forms.Xaml;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Axes;
using Plugin.Geolocator.Abstractions;

using ModernHttpClient;
using Plugin.Connectivity;
using System.Net.NetworkInformation;
using Rg.Plugins.Popup;

using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
	public partial class CA_Upgrade_Page : ContentPage
	{

		/// <summary>
		/// Picks the UI text for Global.LanguageSet: values 0 to 4 each have a table, and any other
		/// value falls to default, which repeats the English case 0. Each case copies its string
		/// table into Lang_Output and its alert table into Lang_Display; later methods index these
		/// copies rather than the per-language arrays.
		/// </summary>
		public void Change_Language()
		{
			switch (Global.LanguageSet)
			{
				case 0:
					FunctionTable.CopyString(Lang_EN, ref Lang_Output);
					FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);

					this.Title = "WiFi Certificate upgrade (CA)";
					Language_Title.Text = "Language";
					Notice_Text.Text = "Dear Customer,It is important that the WiFi component on your device is updated before May 30th to enable security enhancements.After this date, if the new patch is not applied, the communication to the Cloud over WiFi will be interrupted.";
					Lb_SN_Title.Text = "SSID";
					Status_Title.Text = "Status";
					Btn_Select_Target.Text = "Select target inverter";
					Btn_Start_Upgrade.Text = "Start Upgrade";
					Notice_Text2.Text = "Mobile data has to be turned off manually.(This is due to system permission of Android)";
					Language_picker.Title = "Language";



					break;

				case 1:

					FunctionTable.CopyString(Lang_CH, ref Lang_Output);
					FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);

					this.Title = "CA更新";
					Language_Title.Text = "語言";
					Notice_Text.Text = "親愛的客戶, 由於重要的安全性因素, WiFi裝置需要在2020/05/30前進行更新, 若未進行更新, 則逆變器和雲端之間的連結將會斷開.";
					Lb_SN_Title.Text = "SSID";
					Status_Title.Text = "狀態";
					Btn_Select_Target.Text = "選擇目標裝置";
					Btn_Start_Upgrade.Text = "開始更新";
					Notice_Text2.Text = "請關閉手機的4G開關(這是由於Android系統的網路權限限制而有的需求)";
					Language_picker.Title = "語言";



					break;

				case 2:
					FunctionTable.CopyString(Lang_DE, ref Lang_Output);
					FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display);

					this.Title = "WiFi Zertifikat Update (CA)";
					Language_Title.Text = "Sprache";
					Notice_Text.Text = "Sehr geehrter Kunde, bitte beachten Sie dringend, dass ein Update für das WiFi Zertifikat (CA) auf Ihrem Wechselrichter vor dem 2020/05/30 von Ihnen durchgeführt werden muss, welches wichtige Sicherheitserweiterungen gewährleistet. Sollte das Update nicht bis zum 1. Juni durchgeführt werden, wird die Kommunikation zur SunPortal Cloud  unterbrochen.";
					Lb_SN_Title.Text = "SSID";
					Status_Title.Text = "Status";
					Btn_Select_Target.Text = "Auswahl des Wechselrichters";
					Btn_Start_Upgrade.Text = "Aktualisierung läuft";
					Notice_Text2.Text = "Die Option Mobile Daten in den Systemeinstellungen Ihres Mobilgeräts ist ausgeschaltet. Das ist notwendig aufgrund der Systemberechtigungsrichtlinien von Android)";
					Language_picker.Title = "Sprache";


					break;


				case 3:
					FunctionTable.CopyString(Lang_FR, ref Lang_Output);
					FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display);

					this.Title = "Màj du certificat WiFi (CA)";
					Language_Title.Text = "Langue";
					Notice_Text.Text = "Cher client, afin de maintenir la sécurité des données transmises au travers de l'interface WiFi de votre onduleur, il est important que votre onduleur soit mis à jour avant le 2020/05/30. Après cette date, si ce nouveau patch n'est pas appliqué, la communication vers le Cloud par WiFi sera interrompue.";
					Lb_SN_Title.Text = "SSID";
					Status_Title.Text = "Statut";
					Btn_Select_Target.Text = "Choix de l'onduleur";
					Btn_Start_Upgrade.Text = "Mise à jour en cours";
					Language_picker.Title = "Langue";
					Notice_Text2.Text = "l'option Données mobiles dans les paramètres système de votre appareil mobile est désactivée. Cela est nécessaire en raison des politiques de permission du système Android)";
					break;

				case 4:
					FunctionTable.CopyString(Lang_NL, ref Lang_Output);
					FunctionTable.CopyString(Lang_NL_DisplayAlert, ref Lang_Display);

					this.Title = "WiFi Certificaat upgrade (CA)";
					Language_Title.Text = "Taal";
					Notice_Text.Text = "Geachte klant, Het is belangrijk dat de wifi-component(CA) op uw inverter vóór 2020/05/30 wordt geupdate om beveiligingsverbeteringen mogelijk te maken. Als na deze datum de nieuwe patch niet wordt aangebracht, wordt de communicatie naar de cloud via wifi onderbroken. Graag download de APP via de volgende link uw WiFi-component te upgraden.";
					Lb_SN_Title.Text = "SSID";
					Status_Title.Text = "Status";
					Btn_Select_Target.Text = "Omvormer selectie";
					Btn_Start_Upgrade.Text = "Upgraden";
					Language_picker.Title = "Taal";
					Notice_Text2.Text = "de optie Mobiele gegevens in de systeeminstellingen van uw mobiele apparaat is uitgeschakeld. Dit is nodig vanwege het systeemmachtigingsbeleid van Android)";

					break;

				default:
					FunctionTable.CopyString(Lang_EN, ref Lang_Output);
					FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);

					this.Title = "WiFi Certificate upgrade (CA)";
					Language_Title.Text = "Language";
					Notice_Text.Text = "Dear Customer,It is important that the WiFi component on your device is updated before May 30th to enable security enhancements.After this date, if the new patch is not applied, the communication to the Cloud over WiFi will be interrupted.";
					Lb_SN_Title.Text = "SSID";
					Status_Title.Text = "Status";
					Btn_Select_Target.Text = "Select target inverter";
					Language_picker.Title = "Language";
					Btn_Start_Upgrade.Text = "Start Upgrade";
					Notice_Text2.Text = "Mobile data has to be turned off manually.(This is due to system permission of Android)";
					break;



			}

			// Runs after the switch on every path, so each language's Lang_Output table needs at
			// least four entries.
			Lb_Upgrading_SN.Text = Lang_Output[3];

		}





		void Model_pickerSelectedIndexChanged(object sender, EventArgs e)
		{

		}

		void Type_pickerSelectedIndexChanged(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Returns the stored password for an SSID, or an empty string when no pair is found or the
		/// SSID cannot be parsed.
		/// </summary>
		public string Check_Password(string SSID)
		{
			string Inv_Pwd = "";

			try
			{
				// Searches only between the sixth character and the last one, so the offset found
				// is relative to index 6. Example: "ABCDEF123-X9" gives the substring "123-X", the
				// '-' lands at 3, and the SSID is cut to its first 9 characters, "ABCDEF123".
				int str_mark = SSID.Substring(6, SSID.Length - 7).IndexOf("-");//search "-" mark

				// A '-' right at index 6 gives 0, so it is not treated as a suffix marker and the
				// SSID stays whole.
				if (str_mark > 0)
				{
					SSID = SSID.Substring(0, (str_mark + 6));
				}


				// The lookup uses the trimmed SSID, so keys in Inv_SN_Pwd_Pair must be stored
				// without the '-' suffix.
				if (Inv_SN_Pwd_Pair.ContainsKey(SSID))
				{
					Inv_Pwd = Inv_SN_Pwd_Pair[SSID];
				}


			}
			catch (Exception ex)
			{
				// An SSID shorter than 7 characters makes Substring throw; the alert is shown and
				// the empty password is still returned.
				DisplayAlert("A", ex.ToString(), "ok");
			}

			return Inv_Pwd;

		}

















		void TapHomePage(object sender, EventArgs args)
		{

		}




		/// <summary>
		/// Joins the data bytes of the five records starting at index n into two-digit hex strings,
		/// then reads header fields backwards from the byte just before a 7-byte marker. The five
		/// records must hold at most 200 bytes in total. The result is returned through Info.
		/// </summary>
		public bool GetHexInfo(out HexInfo Info, int n, List<HexStruct> st)
		{
			int i, j;
			int point = 0;
			string[] myVer = new string[200];
			HexInfo retInfo = default(HexInfo);
			retInfo.SV = new string[2];
			retInfo.HV = new string[2];
			retInfo.Meta = new int[2];
			string[] findHex = { "63", "C1", "F8", "0F", "F0", "07", "FE" };
			j = 0;
			for (i = 0; i < 5; i++)
			{
				for (int k = 0; k < st[i + n].dataLen; k++)
				{
					myVer[j] = st[i + n].data[k].ToString("X2");
					j++;
				}
			}
			// The outer loop does not stop on a match, so when the marker occurs more than once,
			// the last occurrence sets point.
			for (i = 0; i < j; i++)
			{
				for (int k = 0; k < 7; k++)
				{
					if (String.Compare(myVer[i + k].ToString(), findHex[k]) != 0)
					{
						break;
					}
					else if (k == 6)
					{
						// point is the byte just before the marker's first byte, and every field
						// below is read at a fixed distance before it, so at least 27 bytes must
						// precede the marker.
						point = i - 1;
						break;
					}
				}
			}
			// Multi-byte fields take the byte nearest the marker as the high part: if "12" then
			// "34" sit just before the marker, point holds "34" and CheckSum becomes "0x3412".
			retInfo.CheckSum = "0x" + myVer[point] + myVer[point - 1];
			retInfo.FillVal = "0x" + myVer[point - 2];
			retInfo.Delay = HexToInt(myVer[point - 3], 0, 2);
			retInfo.ProgSize = HexToInt(myVer[point - 4], 0, 2);
			// Raises any program size below 32 up to 32.
			if (retInfo.ProgSize < 32) { retInfo.ProgSize = 32; }
			retInfo.EraseSize = HexToInt(myVer[point - 5], 0, 2);
			// Both addresses are kept as 8-digit hex strings rather than numbers, assembled high
			// byte first from four bytes each.
			retInfo.StartAddr = myVer[point - 10].ToString() + myVer[point - 11] + myVer[point - 12] + myVer[point - 13];
			retInfo.StopAddr = myVer[point - 6].ToString() + myVer[point - 7] + myVer[point - 8] + myVer[point - 9];
			retInfo.BR = HexToInt(myVer[point - 14] + myVer[point - 15], 0, 4);
			// Version parts are the byte values written as two decimal digits, so 0x05 becomes
			// "05".
			retInfo.SV[0] = HexToInt(myVer[point - 16], 0, 2).ToString("00");
			retInfo.SV[1] = HexToInt(myVer[point - 17], 0, 2).ToString("00");
			retInfo.HV[0] = HexToInt(myVer[point - 18], 0, 2).ToString("00");
			retInfo.HV[1] = HexToInt(myVer[point - 19], 0, 2).ToString("00");
			retInfo.Processor = HexToInt(myVer[point - 20], 0, 2);
			retInfo.ProductID = HexToInt(myVer[point - 21] + myVer[point - 22] + myVer[point - 23] + myVer[point - 24], 0, 8);
			retInfo.Meta[0] = HexToInt(myVer[point - 25], 0, 2);
			retInfo.Meta[1] = HexToInt(myVer[point - 26], 0, 2);
			Info = retInfo;
			return false;
		}
		/// <summary>
		/// Returns the record index where the first marker finishes matching, but only when the
		/// second marker is found in a record after the first and fewer than 5 records after the
		/// first marker. Pat2 is the same byte run that GetHexInfo searches for.
		/// </summary>
		public int GetStopPatLine(List<HexStruct> st)
		{
			try
			{
				int i, j, k;
				int[] Pat1 = { 0x4C, 0x70, 0xF0, 0x7C, 0x0F, 0xC0, 0x3F };
				int[] Pat2 = { 0x63, 0xC1, 0xF8, 0x0F, 0xF0, 0x07, 0xFE };
				int retLine1 = 0, retLine2 = 0;
				int j_max = st.Count;
				bool escapeFlag;
				// j counts matched marker bytes and is not reset between records, so a marker
				// split across two records still matches.
				j = 0;
				escapeFlag = false;
				for (i = 0; i < j_max; i++)
				{
					for (k = 0; k < st[i].dataLen; k++)
					{
						if (Pat1[j] == st[i].data[k])
						{
							j++;
						}
						else if (Pat1[j] != st[i].data[k])
						{
							j = 0;
						}
						if (j == 7)
						{
							retLine1 = i;
							escapeFlag = true;
							break;
						}
					}
					if (escapeFlag)
					{
						break;
					}
				}
				escapeFlag = false;
				j = 0;
				for (i = 0; i < j_max; i++)
				{
					for (k = 0; k < st[i].dataLen; k++)
					{
						if (Pat2[j] == st[i].data[k])
						{
							j++;
						}
						else if (Pat2[j] != st[i].data[k])
						{
							j = 0;
						}
						if (j == 7)
						{
							retLine2 = i;
							escapeFlag = true;
							break;
						}
					}
					if (escapeFlag)
					{
						break;
					}
				}
				// If Pat1 is never found, retLine1 stays 0; Pat2 ending in record 3 then gives 3 -
				// 0 < 5 and 0 is returned.
				if (retLine2 - retLine1 < 5 && retLine2 > 0)
				{
					return retLine1;
				}
				else
					return -1;
			}
			catch
			{
				return -1;
			}

		}
		/// <summary>
		/// Returns 999 when all bytes of a text record, including its final checksum byte, add up
		/// to 0 modulo 256, and -1 otherwise. Decoding starts at index 1, skipping the leading
		/// character.
		/// </summary>
		public int JudgeCheckSum(char[] data)
		{
			int[] buf = new int[GetHex];
			int ret = 0, size = 0;
			for (int i = 1; i < data.Length; i = i + 2)
			{
				buf[size] = HexToInt(data, i, 2);
				size++;
			}
			for (int i = 0; i < size; i++)
			{
				ret = ret + buf[i];
			}
			// Takes the two's complement of the low byte of the sum. buf[size] is never written,
			// so it keeps its default 0. Example: 03+01+02+03+F7 = 0x100 gives 0xFF - 0 + 1 =
			// 0x100, masked to 0, which matches and returns 999. This needs GetHex to be larger
			// than the byte count.
			ret = 0xFF - (ret & 0xFF) + 1;
			ret = ret & 0xFF;
			if (ret == buf[size])
			{
				return 999;
			}
			else
				return -1;
		}
		/// <summary>
		/// Decodes size characters starting at pos as an unsigned hex number, taking the rightmost
		/// character as the least significant digit. Upper and lower case are both accepted.
		/// Example: "1A" with pos 0 and size 2 gives 10*1 + 1*16 = 26.
		/// </summary>
		int HexToInt(char[] hex, int pos, int size)
		{
			int retval = 0, loop2 = 0, rate = 1;
			for (int i = size - 1; i >= 0; i--)
			{
				switch (hex[pos + i])
				{
					case ':':
					case ';':
					case '<':
					case '=':
					case '>':
					case '?':
					case '@':
						break;
					case '0':
						loop2 = 0;
						break;
					case '1':
						loop2 = 1;
						break;
					case '2':
						loop2 = 2;
						break;
					case '3':
						loop2 = 3;
						break;
					case '4':
						loop2 = 4;
						break;
					case '5':
						loop2 = 5;
						break;
					case '6':
						loop2 = 6;
						break;
					case '7':
						loop2 = 7;
						break;
					case '8':
						loop2 = 8;
						break;
					case '9':
						loop2 = 9;
						break;
					case 'A':
					case 'a':
						loop2 = 10;
						break;
					case 'B':
					case 'b':
						loop2 = 11;
						break;
					case 'C':
					case 'c':
						loop2 = 12;
						break;
					case 'D':
					case 'd':
						loop2 = 13;
						break;
					case 'E':
					case 'e':
						loop2 = 14;
						break;
					case 'F':
					case 'f':
						loop2 = 15;
						break;

					default:
						break;
				}
				retval = retval + loop2 * rate;
				rate *= 16;
			}
			return retval;
		}
		/// <summary>
		/// Same decoding as the char[] overload, applied to the string's characters. GetHexInfo
		/// uses it on its two-digit byte strings, so "C1" gives 193.
		/// </summary>
		int HexToInt(string strhex, int pos, int size)
		{
			char[] temp1 = new char[20];
			int retval = 0, loop2 = 0, rate = 1;
			temp1 = strhex.ToCharArray();
			for (int i = size - 1; i >= 0; i--)
			{
				switch (temp1[pos + i])
				{
					case ':':
					case ';':
					case '<':
					case '=':
					case '>':
					case '?':
					case '@':
						break;
					case '0':
						loop2 = 0;
						break;
					case '1':
						loop2 = 1;
						break;
					case '2':
						loop2 = 2;
						break;
					case '3':
						loop2 = 3;
						break;
					case '4':
						loop2 = 4;
						break;
					case '5':
						loop2 = 5;
						break;
					case '6':
						loop2 = 6;
						break;
					case '7':
						loop2 = 7;
						break;
					case '8':
						loop2 = 8;
						break;
					case '9':
						loop2 = 9;
						break;
					case 'A':
					case 'a':
						loop2 = 10;
						break;
					case 'B':
					case 'b':
						loop2 = 11;
						break;
					case 'C':
					case 'c':
						loop2 = 12;
						break;
					case 'D':
					case 'd':
						loop2 = 13;
						break;
					case 'E':
					case 'e':
						loop2 = 14;
						break;
					case 'F':
					case 'f':
						loop2 = 15;
						break;

					default:
						break;
				}
				retval = retval + loop2 * rate;
				rate *= 16;
			}
			return retval;
		}
		/// <summary>
		/// Fills only des.data, with a fresh 128-byte array; dataLen is not set here. The byte
		/// count sits in characters 1 and 2 and the data starts at character 9. Example: a count of
		/// 0x10 gives 32 characters, read as 16 bytes from positions 9 to 39. Counts above 128 do
		/// not fit the array.
		/// </summary>
		public HexStruct GetHexData(HexStruct des, char[] hexline)
		{
			int j = 0;
			des.data = new byte[128];
			int strLine = 2 * HexToInt(hexline, 1, 2);
			for (int i = 9; i < strLine + 9; i += 2)
			{
				des.data[j] = (byte)HexToInt(hexline, i, 2);
				j++;
			}
			return des;
		}

		/// <summary>
		/// Copies len bytes of sortHex[col] into bs and works out the address where this write
		/// ends. It returns 1 without filling bs when the entry's address is 0, and 0 otherwise.
		/// </summary>
		private int GetThisLine(int col, out BurnStruct bs, int len, int endaddr)
		{
			int ii;
			BurnStruct ret = default(BurnStruct);
			bs = default(BurnStruct);
			ret.addr = sortHex[col].addr;
			if (ret.addr == 0) return 1;
			ii = 0;
			// Skips over following entries marked EraseBlock with a positive address. It stops at
			// the first entry that is not EraseBlock or whose address is 0 or less, and that
			// entry's address becomes NextAddr.
			do
			{
				ii++;
				ret.NextAddr = sortHex[col + ii].addr;
			} while (sortHex[col + ii].EraseBlock && ret.NextAddr > 0);
			// When the next address falls below this one, for example 0 at the end of the list,
			// endaddr rounded up to even is used instead: 0x1FFF becomes 0x2000.
			if (ret.NextAddr < ret.addr)
			{
				int addr_tmp = endaddr;
				if (addr_tmp % 2 == 1) { addr_tmp += 1; }
				ret.NextAddr = addr_tmp;
			}
			ret.data = new byte[300];
			for (int i = 0; i < len; i++)
			{
				ret.data[i] = sortHex[col].data[i];
			}
			ret.dataLen = len;
			bs = ret;
			return 0;
		}
		/// <summary>
		/// Sends one data block. Both addresses go little-endian into bytes 6 to 9 and 10 to 13,
		/// and the payload starts at byte 14. Example: len 32 gives a count byte of 41 and CRC
		/// bytes at 46 and 47, so HexByte must be at least len + 16.
		/// </summary>
		private int BurningDataTCPTx(int thisid, int addr1, int addr2, byte[] buf, int len, ref byte[] ModbusData)
		{
			byte[] TxData = new byte[HexByte];
			TxData[0] = (byte)(thisid + 1);
			TxData[1] = 0;  //TCP id
			TxData[2] = 0xFF;
			TxData[3] = 0xFF;
			TxData[4] = (byte)(9 + len);        //byte count
			TxData[5] = 0x20;        //function code    //SlaveAddr
			TxData[6] = (byte)(addr1 & 0xFF);  //StartAddr  //LB
			TxData[7] = (byte)((addr1 >> 8) & 0xFF);        //HB
			TxData[8] = (byte)((addr1 >> 16) & 0xFF);        //HB
			TxData[9] = (byte)((addr1 >> 24) & 0xFF);        //HB            //flash addr
			TxData[10] = (byte)(addr2 & 0xFF);
			TxData[11] = (byte)((addr2 >> 8) & 0xFF);
			TxData[12] = (byte)((addr2 >> 16) & 0xFF);	//flash addr end
			TxData[13] = (byte)((addr2 >> 24) & 0xFF);        //HB
			for (int i = 0; i < len; i++)
			{
				TxData[i + 14] = buf[i];
			}

			TxData[14 + len] = (byte)(CRC.CRC16(TxData, 14 + len) & 0xFF);
			TxData[15 + len] = (byte)(CRC.CRC16(TxData, 14 + len) >> 8);

			ModbusData = new byte[128];

			// The reply stays in ModbusData so the caller can pass it to BurningDataTCPRx; only a
			// null reply counts as failure here.
			ModbusData = Xamarin.Forms.DependencyService.Get<InterfaceFunction>().SocketConnectCommand(hostip, port, TxData);

			if (ModbusData == null)
			{
				return 1;
			}

			return 0;
		}
		/// <summary>
		/// Accepts the reply when it starts with 0xFF 0xFF, byte 2 echoes thisid + 1, the count is
		/// 5 and the code is 0xA0. Bytes 6 to 9, combined with GetHex as the base (byte 6 lowest),
		/// must equal addr1. The reply puts the id at byte 2, while requests put it at byte 0.
		/// </summary>
		public int BurningDataTCPRx(int thisid, int addr1, ref byte[] ModbusData)
		{
			if (ModbusData.Length < 4)
			{
				return 1;
			}
			if (ModbusData[0] == 0xFF && ModbusData[1] == 0xFF && ModbusData[2] == (int)(thisid + 1) && ModbusData[4] == 5 && ModbusData[5] == 0xA0 && (int)(ModbusData[9] * GetHex * GetHex * GetHex + ModbusData[8] * GetHex * GetHex + ModbusData[7] * GetHex + ModbusData[6]) == addr1)
			{
				return 0;
			}
			return 1;
		}









		/// <summary>
		/// Posts a status line, then runs the polling loop. Nothing is awaited, so the whole poll
		/// runs on the caller's thread before the returned task completes.
		/// </summary>
		public async Task<int> InteralProcTCP(int thisid, int b, int mod)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				Exceptshow5.Text = Lang_Display[30] + "162.";
			});

			return InteralProcTCP_final(thisid, b, mod);
		}

		/// <summary>
		/// Polls the device's progress with a fixed 9-byte request using code 0x90, until the
		/// device reports 100 or replies keep failing.
		/// </summary>
		private int InteralProcTCP_final(int thisid, int b, int mod)
		{
			byte[] TxData = new byte[9];
			TxData[0] = (byte)(thisid + 1);
			TxData[1] = 0;  //TCP id
			TxData[2] = 0xff;
			TxData[3] = 0xff;
			TxData[4] = 1;        //byte count
			TxData[5] = 0x90;        //function code    //SlaveAddr
			TxData[6] = 0x00;  //StartAddr  //LB
			TxData[7] = (byte)(CRC.CRC16(TxData, 7) & 0xFF);
			TxData[8] = (byte)(CRC.CRC16(TxData, 7) >> 8);
			int loss = 0;
			InterProcessRate_final = 0;
			while (true)
			{
				ModbusData = new byte[HexByte];
				ModbusData = Xamarin.Forms.DependencyService.Get<InterfaceFunction>().SocketConnectCommand(hostip, port, TxData);
				// A good reply resets loss, so only more than 50 failed or missing replies in a
				// row end the loop with 1 and a log entry in Settings.Log_CA.
				if (ModbusData == null) { loss++; }
				else
				{ if (ModbusData[0] == 0xFF && ModbusData[1] == 0xFF && ModbusData[4] == 1 && ModbusData[5] == 0x90 && ModbusData[2] == thisid + 1)
					{
						// Byte 6 of the reply is the progress percentage. Only a value of exactly
						// 100 ends the loop with 0.
						InterProcessRate_final = (int)ModbusData[6];
						Device.BeginInvokeOnMainThread(() =>
						{
							Update.Text = Lang_Display[29] + InterProcessRate_final.ToString() + "%";
						});
						loss = 0;
					}
					else
					{
						loss++;
					} 
				} 
				if (loss > 50)
				{
					Settings.Log_CA += (DateTime.Now.ToString()) + "2 ||" + Update.Text + "\n";
					return 1;
				}
				if (InterProcessRate_final == 100)
				{
					break;
				}
			}
			return 0;
		}


		/// <summary>
		/// Sends myHexInfo.TotalLength20 in bytes 7 to 10, little-endian (0x00012345 becomes 45 23
		/// 01 00). Succeeds when the reply's two-byte value, byte 7 plus byte 8 times GetHex,
		/// equals myHexInfo.CRCSUM20. It tries up to UpGradeRetry times and returns 1 if none
		/// match.
		/// </summary>
		private int BankCloseProcTCP(int thisid)

		{
			byte[] TxData = new byte[13];
			int i;
			int j = myHexInfo.TotalLength20;
			TxData[0] = (byte)(thisid + 1);
			TxData[1] = 0;  //TCP id
			TxData[2] = 0xFF;
			TxData[3] = 0xFF;
			TxData[4] = 6;        //byte count
			TxData[5] = 0x13;        //function code    //SlaveAddr
			TxData[6] = 0;  //StartAddr  //LB
			TxData[7] = (byte)(j & 0xFF);
			TxData[8] = (byte)((j >> 8) & 0xFF);
			TxData[9] = (byte)((j >> 16) & 0xFF);
			TxData[10] = (byte)((j >> 24) & 0xFF);
			TxData[11] = (byte)(CRC.CRC16(TxData, 11) & 0xFF);
			TxData[12] = (byte)(CRC.CRC16(TxData, 11) >> 8);

			for (i = 0; i < UpGradeRetry; i++)
			{
				ModbusData = Xamarin.Forms.DependencyService.Get<InterfaceFunction>().SocketConnectCommend(hostip, port, TxData);
				if (ModbusData[0] == 0xFF && ModbusData[1] == 0xFF && ModbusData[2] == thisid + 1 && ModbusData[4] == 4 && ModbusData[5] == 0x13)
				{
					int k = ModbusData[7] + ModbusData[8] * GetHex;
					// Shows the length that was sent, not the value the device returned.
					Device.BeginInvokeOnMainThread(() => { Exceptshow6.Text = Lang_Display[30] + j; });

					if (myHexInfo.CRCSUM20 == k)
					{
						return 0;
					}
				}
			}

			return 1;
		}
		/// <summary>
		/// Sends code 0x14 and succeeds on the first reply that echoes count 2 and code 0x14 for
		/// this id, checking no payload. It returns 1 after UpGradeRetry attempts fail.
		/// </summary>
		private int BurnDoneProcTCP(int thisid)
		{
			byte[] TxData = new byte[9];
			int i;
			TxData[0] = (byte)(thisid + 1);
			TxData[1] = 0;  //TCP id
			TxData[2] = 0xFF;
			TxData[3] = 0xFF;
			TxData[4] = 2;        //byte count
			TxData[5] = 0x14;        //function code    //SlaveAddr
			TxData[6] = 0;  //StartAddr  //LB
			TxData[7] = (byte)(CRC.CRC16(TxData, 7) & 0xFF);
			TxData[8] = (byte)(CRC.CRC16(TxData, 7) >> 8);
			for (i = 0; i < UpGradeRetry; i++)
			{
				ModbusData = Xamarin.Forms.DependencyService.Get<InterfaceFunction>().SocketConnectCommend(hostip, port, TxData);
				if (ModbusData[0] == 0xFF && ModbusData[1] == 0xFF && ModbusData[2] == thisid + 1 && ModbusData[4] == 2 && ModbusData[5] == 0x14)
				{
					return 0;
				}
			}

			return 1;
		}

		

	}
}
