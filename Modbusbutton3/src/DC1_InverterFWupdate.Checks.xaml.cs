/*
 * Prepares and checks a firmware update for the selected model over HTTP and Modbus.
 * ModelName_Update fills Type_picker from the model's function list, and TypeFW_Check downloads
 * the hex file for the picked item. TypeFW_Check then parses the file into blocks in the shared
 * sortHex array and sets SortHexLen, HexSortLen and the per-block erase flags. ModelCheck posts
 * file bytes to Global.DC1_IP and returns the reply text or a negative code. Internet_Check and
 * Inv_Alive_Check report 0 for reachable and 1 for not.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using System.Reflection;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using XLabs.Forms.Controls;
using XLabs.Forms;
using Xamarin.Forms.PlatformConfiguration;
using System.Net.Http;
using System.Net.Http.Headers;
using ModernHttpClient;
using Plugin.Connectivity;
using Font = Xamarin.Forms.Font;

namespace Modbusbutton3
{
	public partial class DC1_InverterFWupdate : ContentPage
	{
		/// <summary>
		/// Returns the response body on a success status, "-2" on any other status, and "-1" after
		/// showing an alert when the request throws.
		/// </summary>
		async Task<string> ModelCheck(byte[] photoBytes, string filename)
		{
			string CheckSum = "";
			try
			{
				var client = new HttpClient(new NativeMessageHandler());
				client.Timeout = TimeSpan.FromSeconds(30);

				var parameter = new MultipartFormDataContent();

				var consent = new ByteArrayContent(photoBytes);
				consent.Headers.ContentType = MediaTypeHeaderValue.Parse("multipart/form-data");
				// The part's name is set to the byte count as text, so 2048 bytes are sent under
				// the name "2048".
				consent.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
				{
					FileName = filename,
					Name = photoBytes.Length.ToString()
				};

				parameter.Add(consent);

				var content = await client.PostAsync(Global.DC1_IP, parameter);
				if (content.IsSuccessStatusCode)
				{
					var r = await content.Content.ReadAsStringAsync();
					CheckSum = r.ToString();
				}
				else
				{
					CheckSum = "-2";
				}
			}
			catch (Exception ex)
			{
				await DisplayAlert("", Lang_Output[4], "OK");
				CheckSum = "-1";
			}

			return CheckSum;
		}


		async Task<int> Internet_Check()
		{
			try
			{
				// The file server is tried only when the reachability probe fails. A non-success
				// status throws from EnsureSuccessStatusCode and reaches the inner catch, which
				// returns 1.
				if (!await CrossConnectivity.Current.IsReachable("google.com", 5000))
				{
					try
					{
						var url = "https://firmware.example/upgrade/modellist.txt";
						var client = new HttpClient(new NativeMessageHandler());
						client.Timeout = TimeSpan.FromSeconds(10);
						var response = await client.GetAsync(url);
						response.EnsureSuccessStatusCode();
						if (response.IsSuccessStatusCode)
						{
							return 0;
						}
						else
						{
							return 1;
						}

					}
					catch
					{
						return 1;
					}
				}
				else
				{
					return 0;
				}
			}
			catch
			{
				return 1;
			}
		}


		async void ModelName_Update()
		{
			// The flag stops overlapping runs of this async void method. Both the success path and
			// the catch clear it and re-enable the picker.
			if (Is_Running_GetTypeInfo)
			{
				return;
			}

			Is_Running_GetTypeInfo = true;
			Type_picker.IsEnabled = false;

			var url = "";
			var SelectModel = Selected_Model_Name();
			url = "https://firmware.example/upgrade/" + SelectModel + "/" + "functionlist.txt";

			Type_picker.Items.Clear();
			try
			{
				var client = new HttpClient(new NativeMessageHandler());
				client.Timeout = TimeSpan.FromSeconds(15);
				HttpClient httpClient = client;
				// A success status breaks on the first pass. A failed status throws from
				// EnsureSuccessStatusCode, so the loop does not request the list again.
				for (int i = 0; i < 15; i++)
				{
					var response = await httpClient.GetAsync(url);
					response.EnsureSuccessStatusCode();
					if (response.IsSuccessStatusCode)
					{
						Type_picker_label.TextColor = Color.Blue;
						Type_picker.IsEnabled = true;
						break;
					}
					else
					{
						Type_picker_label.TextColor = Color.Black;
						throw new Exception(response.IsSuccessStatusCode.ToString());
					}
				}
				// The list is fetched a second time as a stream, and each text line becomes one
				// picker item.
				Stream stream = await httpClient.GetStreamAsync(url);
				var assembly = typeof(UpdatePage).GetTypeInfo().Assembly;
				using (var reader = new StreamReader(stream))
				{
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						Type_picker.Items.Add(line);
					}
				}
				Type_picker.IsVisible = true;
				Type_picker.IsEnabled = true;

				Is_Running_GetTypeInfo = false;
				httpClient = null;
			}
			catch (Exception ex)
			{
				Is_Running_GetTypeInfo = false;
				Type_picker.IsEnabled = true;
			}
		}

		async Task<int> TypeFW_Check()
		{
			char[] DataBuff = new char[512];
			int HexFile_ADDR = 0;
			int HexFile_TEMP = 0;
			int LineCount = 0;
			int Number = 0;
			int HexFile_LEN;
			int HexFile_TYPE;
			List<HexStruct> FileStructHex = new List<HexStruct>();
			HexStruct FileRead = new HexStruct();

			var HexFileUrl = "";
			var SelectModel = Selected_Model_Name();
			HexFileUrl = " https://firmware.example/upgrade/" + SelectModel + "/" + Type_picker.SelectedItem + ".hex";
			try
			{
				var client = new HttpClient(new NativeMessageHandler());
				client.Timeout = TimeSpan.FromSeconds(30);

				var response = await client.GetAsync(HexFileUrl);
				response.EnsureSuccessStatusCode();

				if (!response.IsSuccessStatusCode)
				{
					throw new Exception(response.IsSuccessStatusCode.ToString());
				}

				httpResponseFile = await client.GetStreamAsync(HexFileUrl);

				// The download is kept in Save_File and ByteArrayFile, and the same stream is
				// rewound so the parse below can read it.
				Save_File = new MemoryStream();
				httpResponseFile.CopyTo(Save_File);
				Save_File.Position = 0;

				ByteArrayFile = StreamToBytes(Save_File);
				var assembly = typeof(UpdatePage).GetTypeInfo().Assembly;
				Stream stream = Save_File;
				using (var reader = new StreamReader(stream))
				{
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						DataBuff = line.ToCharArray();
						if (JudgeCheckSum(DataBuff) == -1)
						{
							return 1;
						}
						// Fields are read by character position in the record text: length at 1–2,
						// address at 3–6, type at 7–8 and data from 9. A type 1 record ends the
						// parse.
						HexFile_ADDR = (int)HexToInt(DataBuff, 3, 4);
						HexFile_LEN = (int)HexToInt(DataBuff, 1, 2);

						HexFile_TYPE = (int)HexToInt(DataBuff, 7, 2);

						if (HexFile_TYPE == 1)
						{
							break;
						}

						switch (HexFile_TYPE)
						{
							case 2:
							case 4:
								// Type 2 and 4 records set the base added to later data addresses.
								// A type 4 record with data 0800 gives 0x0800 << 16 = 0x08000000.
								HexFile_TEMP = 0;
								for (int i = 0; i < HexFile_LEN; i++)
								{
									HexFile_TEMP <<= 8;
									HexFile_TEMP += HexToInt(DataBuff, 9 + i * 2, 2);
								}
								break;
						}

						if (HexFile_TYPE == 2)
						{
							HexFile_TEMP <<= 4;
						}

						if (HexFile_TYPE == 4)
						{
							HexFile_TEMP <<= 16;
						}

						switch (HexFile_TYPE)
						{
							case 0:
								FileRead.addr = HexFile_ADDR + HexFile_TEMP;
								FileRead = GetHexData(FileRead, DataBuff);
								FileRead.dataLen = HexFile_LEN;
								FileStructHex.Add(FileRead);
								LineCount++;
								break;
							default:
								DataBuff = new char[512];
								break;
						}
					}
				}
				client = null;
			}
			catch (Exception ex)
			{
				Inv_fw_update.IsEnabled = false;
				Button_Multi_Upgrade.IsEnabled = false;
				return 1;
			}

			// Any failure from the stop-pattern search or GetHexInfo makes the check return 1
			// before any buffer is built.
			Number = GetStopPatLine(FileStructHex);

			if (Number < 0)
			{
				return 1;
			}

			if (GetHexInfo(out myHexInfo, Number, FileStructHex))
				return 1;

			int StartAddr = (int)HexToInt(myHexInfo.StartAddr.ToCharArray(), 0, 0x08);
			int StopAddr = (int)HexToInt(myHexInfo.StopAddr.ToCharArray(), 0, 0x08);
			int EndPtAddr = 0;

			// StopAddr is lowered to the highest record address found below it.
			for (int i = 0; i < LineCount; i++)
			{
				int temp = FileStructHex[i].addr;
				if (temp > EndPtAddr && temp < StopAddr)
				{
					EndPtAddr = temp;
				}
			}

			if (EndPtAddr < StopAddr)
			{
				StopAddr = EndPtAddr;
			}
			else
			{
				if (StopAddr % 2 == 0)
				{
					StopAddr -= 1;
				}
			}

			int Fill_Value = (int)HexToInt(myHexInfo.FillVal.ToCharArray(), 0, 2);

			int perSpace = 0x20;

			if (myHexInfo.ProgSize >= 0x40)
			{
				perSpace = myHexInfo.ProgSize;
			}

			int prev_addr = 0;
			int prev_len = 0;
			int NumData = 0;

			// NumData is the bytes stored per address unit, taken from the first pair of
			// consecutive records whose address gap is positive and no larger than the first
			// record's length. For example, 16-byte records at 0x1000 and 0x1008 give a gap of 8
			// and NumData 2.
			for (int i = 0; i < LineCount - 1; i++)
			{
				prev_addr = FileStructHex[i + 1].addr - FileStructHex[i].addr;
				if (prev_addr > 0 && prev_addr <= FileStructHex[i].dataLen)
				{
					prev_len = FileStructHex[i].dataLen;
					NumData = prev_len / prev_addr;
					break;
				}
			}

			if (NumData <= 0 || prev_len <= 0)
			{
				return 1;
			}

			if (perSpace <= 0 || perSpace > 128)
			{
				return 1;
			}

			// Offlen is the address span of one perSpace-byte block. With perSpace 64, 16-byte
			// records and a gap of 8, that is 64/16*8 = 32 addresses.
			int Offlen = (perSpace / prev_len) * prev_addr;
			if (Offlen <= 0)
			{
				return 1;
			}

			if (StopAddr >= StartAddr && ((long)StopAddr - StartAddr) / Offlen + 1 > sortHex.Length)
			{
				return 1;
			}

			// The buffer is sized with a factor of 5 and a margin of one block. It is prefilled
			// with the fill value so that address gaps stay filled.
			long totalLong = ((long)StopAddr - StartAddr + perSpace + 1) * NumData * 5;
			if (totalLong <= 0 || totalLong > int.MaxValue)
			{
				return 1;
			}

			int total = (int)totalLong;
			PerSpace[] FileWrite = new PerSpace[total];

			for (int i = 0; i < total; i++)
			{
				FileWrite[i].data = (byte)Fill_Value;
			}

			for (int i = 0; i < LineCount; i++)
			{
				int Addr = FileStructHex[i].addr;
				if (Addr >= StartAddr && Addr <= StopAddr)
				{
					int length = FileStructHex[i].dataLen;
					// Each record lands at (Addr − StartAddr) × NumData bytes, which matches the
					// perSpace bytes taken per Offlen-address block below.
					long offsetLong = ((long)Addr - StartAddr) * NumData;
					if (length < 0 || offsetLong + length > FileWrite.Length)
					{
						return 1;
					}
					int offset = (int)offsetLong;
					for (int j = 0; j < length; j++)
					{
						FileWrite[offset + j].data = FileStructHex[i].data[j];
					}
				}
			}

			HexToInt(myHexInfo.FillVal.ToCharArray(), 0, 2);

			int SortLen = 0;
			int record = 0;

			// This reset covers the first 10000 entries, so sortHex needs at least that many. Each
			// entry gets 128 bytes, which matches the perSpace limit of 128 checked above.
			for (int i = 0; i < 10000; i++)
			{
				sortHex[i].addr = 0;
				sortHex[i].data = new byte[128];
			}

			for (int i = StartAddr; i <= StopAddr; i += Offlen)
			{
				sortHex[SortLen].addr = i;
				for (int j = 0; j < perSpace; j++)
				{
					if (record >= FileWrite.Length)
					{
						return 1;
					}
					sortHex[SortLen].data[j] = FileWrite[record].data;
					record++;
				}
				SortLen++;
			}
			SortHexLen = SortLen;
			FileWrite = new PerSpace[total];

			int EraseSize = myHexInfo.EraseSize;
			if (EraseSize < 0x80)
			{
				EraseSize = 0x80;
			}

			// HexSortLen counts entries from the start until it reaches one whose address is zero
			// or negative.
			HexSortLen = 0;
			for (int i = 0; i < 10000; i++)
			{
				int HexAddr = sortHex[i].addr;
				if (HexAddr <= 0)
					break;

				HexSortLen += 1;
				sortHex[i].EraseBlock = false;

				int sortAddr = 0;
				// A block is marked EraseBlock only when EraseSize bytes starting at it are all
				// 0xFF, and those bytes can continue into the following blocks. With perSpace 64
				// and EraseSize 128, block i and block i+1 must both be all 0xFF.
				for (int j = 0; j < EraseSize; j++)
				{
					if (i + j / perSpace >= sortHex.Length)
					{
						break;
					}
					if (sortHex[i + j / perSpace].data[j % perSpace] != 0xff)
					{
						break;
					}
					sortAddr++;

					if (sortAddr == EraseSize)
					{
						sortHex[i].EraseBlock = true;
					}
				}
			}
			return 0;
		}


		async Task<int> Inv_Alive_Check()
		{
			try
			{
				// Returns 0 when the Modbus read and the value conversion finish without throwing,
				// and 1 otherwise. The converted value is not used.
				Modbus modbus = new Modbus();

				modbus.RecieveAndCheckd(1, 0x03, 0x0065, 0x01);

				modbus.bytetovalue(modbus.recievedata, 0x01);

				return 0;
			}
			catch
			{
				return 1;
			}
		}

	}
}
