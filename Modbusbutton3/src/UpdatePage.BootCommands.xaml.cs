/*
 * Drives a firmware update over a socket link. SortHexInit walks the sorted hex blocks and stores
 * two byte totals and two running CRC16 values in myHexInfo: one pair for every block and one for
 * the blocks not flagged EraseBlock. It must run before BurningDataTCPProc, whose completion check
 * compares the bytes sent with TotalLength20. The burn sends one block per timer tick and, after
 * the last block, chains bank close, burn done and a final step on a background task. The
 * remaining methods each build a frame addressed to thisid+1, end it with a CRC16 (low byte first)
 * and send it through the platform InterfaceFunction service, retrying up to UpGradeRetry times; a
 * reply is accepted by checking fixed bytes, and they return 0 on success and 1 otherwise, with
 * ModbusData shared as the reply buffer.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using XLabs.Forms.Controls;

namespace Modbusbutton3
{
	public partial class UpdatePage : ContentPage
	{
		/// <summary>
		/// Each block counts Leng bytes: 32 by default, or ProgSize when ProgSize is at least 64
		/// (ProgSize 48 gives 32, ProgSize 128 gives 128). Always returns 0, and exceptions are
		/// rethrown.
		/// </summary>
		private async Task<int> SortHexInit(){
			try{
				int i = 0, SUMLeng = 0, CRCsum = 0xffff, SUMLeng_Exportable = 0, CRCsum_Exportable = 0xffff;
				int Leng = 32;
				if (myHexInfo.ProgSize >= 64){
					Leng = myHexInfo.ProgSize;
				}
				// The walk stops at the first entry whose addr is not positive, so sortHex needs
				// such an entry after the last real block.
				while (sortHex[i].addr > 0){
					SUMLeng = SUMLeng + Leng;
					// The previous CRC is passed back as its low and high bytes, so the CRC covers
					// all blocks as one continuous stream starting from 0xffff.
					CRCsum= CRC.CRC16Continue(sortHex[i].data, Leng, (byte)(CRCsum & 0x00ff), (byte)((CRCsum & 0xff00) >> 8));
					// Only blocks not flagged EraseBlock go into the second pair, the same blocks
					// the burn loop sends.
					if (sortHex[i].EraseBlock == false){
						SUMLeng_Exportable = SUMLeng_Exportable + Leng;
						CRCsum_Exportable = CRC.CRC16Continue(sortHex[i].data, Leng, (byte)(CRCsum_Exportable & 0x00ff), (byte)((CRCsum_Exportable & 0xff00) >> 8));
					}
					i++;
				}
				myHexInfo.TotalLength10 = SUMLeng;
				myHexInfo.CRCSUM10 = CRCsum;
				myHexInfo.TotalLength20 = SUMLeng_Exportable;
				myHexInfo.CRCSUM20 = CRCsum_Exportable;			
				return 0;
			}
			catch (Exception){
				throw;
			}
		}

		/// <summary>
		/// Returns 0 as soon as the timer is started; the outcome arrives later through
		/// Upgrade_Result (1 success, 2 failure), Global.updating and the labels.
		/// </summary>
		private async Task<int> BurningDataTCPProc(int id){
			try{
				BurnStruct BurnSt = new BurnStruct();
				int ThisCol = 0, processpercentBef = 0, processpercentAft = 0;
				totalTxLen = 0;
				BurnSt.dataLen = myHexInfo.ProgSize;
				if (BurnSt.dataLen <= 32){
					BurnSt.dataLen = 32;
				}
				int stopaddr = HexToInt(myHexInfo.StopAddr, 0, 8);
				// The callback runs on the UI thread and repeats while it returns true. ThisCol,
				// BurnSt and the percent values are captured, so they persist from tick to tick.
				Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
				{
					Loading_Upgrading.IsRunning = true; Status.IsVisible = true;
					// A result of 1 from GetThisLine ends the data phase; any other result means
					// BurnSt holds the block at ThisCol to send.
					if (GetThisLine(ThisCol, out BurnSt, myHexInfo.ProgSize, stopaddr) == 1){
						Exceptshow1.Text = ""; Exceptshow2.Text = ""; Exceptshow3.Text = ""; Exceptshow4.Text = ""; Exceptshow5.Text = ""; Exceptshow6.Text = "";
						// Equality with TotalLength20 means every non-erase block counted by
						// SortHexInit was sent.
						if (totalTxLen == myHexInfo.TotalLength20){
							Device.BeginInvokeOnMainThread(() =>
							{
								Exceptshow1.Text = Lang_Display[19];
							});
							// Work that blocks on fixed delays is moved off the UI thread, and
							// each label change is posted back with BeginInvokeOnMainThread.
							Task.Run(() =>
							{
							Task.Delay(3000).Wait();
							try{
								if (BankCloseProcTCP(0) == 0){
									Device.BeginInvokeOnMainThread(() =>{
										Exceptshow2.Text = Lang_Display[20];
									});
									Task.Delay(3000).Wait();
									try{
										if (BurnDoneProcTCP(0) == 0){
											Device.BeginInvokeOnMainThread(() => {
												Exceptshow3.Text = Lang_Display[21];
											});
											Task.Delay(5000).Wait();
											Device.BeginInvokeOnMainThread(() => { Status.Text = Lang_Display[8]; });
											Task.Run(() =>
											{
												try{
													Global.updating = true;
													// Upgrade_Result becomes 1 only when this final step
													// returns 0, after bank close and burn done have
													// both returned 0.
													if (InteralProcTCP_final(0, 80, 5) == 0){
														Device.BeginInvokeOnMainThread(() =>
														{
															Exceptshow4.Text = Lang_Display[22];
															Current_Inv.Text = Lang_Output[24]; Upgrade_Result = 1; Status.Text = "";
															Global.updating = false;
															Model_picker.IsEnabled = true; Type_picker.IsEnabled = true;
															Loading_Upgrading.IsRunning = false; Status.IsVisible = false;
														});
													}
													else{
														Device.BeginInvokeOnMainThread(() =>
														{
															Current_Inv.Text = Lang_Display[4]; Upgrade_Result = 2; Status.Text = ""; Global.updating = false;
															Model_picker.IsEnabled = true; Type_picker.IsEnabled = true; Loading_Upgrading.IsRunning = false; Status.IsVisible = false;
														});

													}
												}
												catch (Exception ex){
													Device.BeginInvokeOnMainThread(() =>
													{
														Exceptshow6.Text = ex.ToString(); ;
														Current_Inv.Text = Lang_Display[4]; Upgrade_Result = 2; Global.updating = false; Status.Text = "";
														Model_picker.IsEnabled = true; Type_picker.IsEnabled = true; Loading_Upgrading.IsRunning = false; Status.IsVisible = false;
													});
												}

											}
											);
										}
										else{
											Device.BeginInvokeOnMainThread(() =>
											{
												Exceptshow3.Text = Lang_Display[24];
												Current_Inv.Text = Lang_Display[4]; Upgrade_Result = 2; Status.Text = ""; Global.updating = false;
											});
										}
									}
									catch (Exception ex){
										Device.BeginInvokeOnMainThread(() =>
										{
											Exceptshow3.Text = ex.ToString();
											Current_Inv.Text = Lang_Display[4]; Upgrade_Result = 2; Status.Text = ""; Global.updating = false;
										});
									}
								}
								else{
									Device.BeginInvokeOnMainThread(() =>
									{
										Upgrade_Result = 2; Current_Inv.Text = Lang_Display[4];
										Exceptshow2.Text = Lang_Display[25];
										Status.Text = "";
										Global.updating = false;
									});
								}
							}
							catch (Exception ex){
								Device.BeginInvokeOnMainThread(() =>
								{
									Exceptshow2.Text = ex.ToString();
									Current_Inv.Text = Lang_Display[4]; Upgrade_Result = 2; Status.Text = ""; Global.updating = false;
								});
							}
							});
						}
						else{
							// This branch still runs on the timer's UI thread, so the labels are
							// set directly.
							Current_Inv.Text = Lang_Display[4]; 
							Upgrade_Result = 2; Status.Text = "";
							Exceptshow1.Text = Lang_Display[27];
							Global.updating = false;
						}
						// Returning false stops the timer whether the upgrade succeeded or failed.
						return false;
					}
					try{
						byte[] ModbusTCPResult = new byte[GetHex];
						// Sending is tried up to UpGradeRetry times, one second apart; if the last
						// attempt fails, the upgrade is marked failed and the timer stops.
						for(int i=0; i<UpGradeRetry; i++){
							if(BurningDataTCPTx(id, BurnSt.addr, BurnSt.NextAddr, BurnSt.data, BurnSt.dataLen, ref ModbusTCPResult) == 0){
								break;
							}
							Task.Delay(1000).Wait();
							if(i == (UpGradeRetry - 1)){
								Current_Inv.Text = Lang_Display[4]; 
								Upgrade_Result = 2; Status.Text = ""; Global.updating = false;
								return false;
							}
						}
						int CurrentColMem = ThisCol;
						// Reply recovery. At i 0 the reply is read, and success exits. Otherwise,
						// at i 0 to 9, the block after CurrentColMem is sent and read instead. At
						// i 10 to 18 the current block is sent again. At i 19 the upgrade fails.
						for(int i=0; i<20; i++){
							if(i==0){
								if (BurningDataTCPRx(id, BurnSt.addr, ref ModbusTCPResult) == 0){
									break;
								}									
							}
							if(i == 19){
								Current_Inv.Text = Lang_Display[4]; 
								Upgrade_Result = 2; Status.Text = ""; Global.updating = false;
								return false;
							}
							if(i<10){
								ThisCol = CurrentColMem + 1;
								GetThisLine(ThisCol, out BurnSt, myHexInfo.ProgSize, stopaddr);
								if (BurningDataTCPTx(id, BurnSt.addr, BurnSt.NextAddr, BurnSt.data, BurnSt.dataLen, ref ModbusTCPResult) != 0 || BurningDataTCPRx(id, BurnSt.addr, ref ModbusTCPResult) != 0){
									continue;
								}
								// On this path ThisCol already points at the next block, so the
								// advance below continues after that block.
								totalTxLen = totalTxLen + BurnSt.dataLen;
								break;									
							}
							else{
								ThisCol = CurrentColMem;
								GetThisLine(ThisCol, out BurnSt, myHexInfo.ProgSize, stopaddr);
								if (BurningDataTCPTx(id, BurnSt.addr, BurnSt.NextAddr, BurnSt.data, BurnSt.dataLen, ref ModbusTCPResult) == 0 && BurningDataTCPRx(id, BurnSt.addr, ref ModbusTCPResult) == 0){									
									break;
								}
							}
						}
					}
					catch (Exception){
						Current_Inv.Text = Lang_Display[4]; 
						Upgrade_Result = 2; Global.updating = false; 
						return false;
					}
					// Adds the length of whichever block BurnSt last held.
					totalTxLen = totalTxLen + BurnSt.dataLen;
					// Integer percentage: ThisCol 25 with SortHexLen 200 gives 12, and the label
					// then shows 13%.
					processpercentBef = ThisCol * 100/ SortHexLen;
					if (processpercentBef > processpercentAft){
						processpercentAft = processpercentBef;
					}
					int tempThisCol = ThisCol;
		            ThisCol = tempThisCol + 1;
					// Erase blocks are skipped, so the next tick starts at the next block to send
					// or at the terminating entry.
					while(sortHex[ThisCol].EraseBlock && sortHex[ThisCol].addr > 0){
						tempThisCol = ThisCol;
						ThisCol = tempThisCol + 1;						
					}
					Device.BeginInvokeOnMainThread(() =>
					{
						Status.Text = Lang_Display[3] + (processpercentBef + 1).ToString() + "%   " + ThisCol.ToString();
					});
					return true;
				}
				);
				return 0;
			}
			catch (Exception){
				throw;
			}
		}

		/// <summary>
		/// Returns 0 only when a reply carries a product ID equal to myHexInfo.ProductID; a
		/// mismatched ID is retried like a bad reply.
		/// </summary>
		private async Task<int> TCPGetPIDCmd(int thisid){
			try{
				byte[] TxData = new byte[8];
				TxData[0] = (byte)(thisid+1); TxData[1] = 0X00; TxData[2] = 0XFF; TxData[3] = 0XFF; TxData[4] = 0X01; TxData[5] = 0X00;
				// The CRC covers every byte except the last two and is stored low byte first.
				TxData[6] = (byte)(CRC.CRC16(TxData, TxData.Length-2) & 0x00ff); TxData[7] = (byte)(CRC.CRC16(TxData, TxData.Length-2) >> 8);
				// ProductID is reset first, so it stays 0 unless a reply with the expected header
				// arrives.
				ProductID[thisid] = 0; ModbusData = new byte[128];
				for (int i = 0; i < UpGradeRetry; i++){
					try{
						ModbusData = DependencyService.Get<InterfaceFunction>().SocketConnectCommand(hostip, port, TxData);
					}
					catch (Exception ex){
						Exceptshow5.Text = ex.ToString();
					}
					if (ModbusData[0] == 0xff && ModbusData[1] == 0xff && ModbusData[2] == thisid + 1 && ModbusData[4] == 0x05 && ModbusData[5] == 0x00){
						// Bytes 6 to 9 are combined as digits in base GetHex, lowest first.
						ProductID[thisid] = ModbusData[6] + ModbusData[7] * GetHex + ModbusData[8] * GetHex * GetHex + ModbusData[9] * GetHex * GetHex * GetHex;
						if (myHexInfo.ProductID == ProductID[thisid]){
							return 0;
						}
					}				
				}
				return 1;
			}
			catch (Exception){
				throw;
			}
		}

		/// <summary>
		/// Sends a fixed 15-byte request; success needs a reply with byte 4 equal to 0x01 and byte
		/// 5 repeating the request's 0x05.
		/// </summary>
		private async Task<int> ReqBoot1Tcp(int thisid){
			try{
				byte[] TxData = new byte[15];
				TxData[0] = (byte)(thisid+1); TxData[1] = 0X00; TxData[2] = 0XFF; TxData[3] = 0XFF; TxData[4] = 0X08; TxData[5] = 0X05; TxData[6] = 0X4C;
				TxData[7] = 0X70; TxData[8] = 0XF0; TxData[9] = 0X7C; TxData[10] = 0x0F; TxData[11] = 0xC0; TxData[12] = 0X3F;
				TxData[13] = (byte)(CRC.CRC16(TxData, TxData.Length-2) & 0x00ff); TxData[14] = (byte)(CRC.CRC16(TxData, TxData.Length-2) >> 8);
				ModbusData = new byte[HexByte];
				for (int i = 0; i < UpGradeRetry; i++){
					try{
						ModbusData = DependencyService.Get<InterfaceFunction>().SocketConnectCommend(hostip, port, TxData);
					}
					catch (Exception ex){
						Device.BeginInvokeOnMainThread(() => { Status.Text = ex.ToString(); });
					}
					if (ModbusData[0] == 0xff && ModbusData[1] == 0xff && ModbusData[2] == thisid + 1 && ModbusData[4] == 0x01 && ModbusData[5] == 0x05){
						return 0;
					}				
				}
				return 1;

			}
			catch (Exception){
				throw;

			}
		}

		/// <summary>
		/// Same form as ReqBoot1Tcp with a different fixed payload; the reply's byte 5 must repeat
		/// 0x06.
		/// </summary>
		private async Task<int> ReqBoot2Tcp(int thisid){
			try{
				byte[] TxData = new byte[15];
				TxData[0] = (byte)(thisid+1); TxData[1] = 0X00; TxData[2] = 0XFF; TxData[3] = 0XFF; TxData[4] = 0X08; TxData[5] = 0X06;
				TxData[6] = 0X63; TxData[7] = 0XC1; TxData[8] = 0XF8; TxData[9] = 0X0F; TxData[10] = 0XF0; TxData[11] = 0X07; TxData[12] = 0XFE;
				TxData[13] = (byte)(CRC.CRC16(TxData, TxData.Length-2) & 0x00ff); TxData[14] = (byte)(CRC.CRC16(TxData, TxData.Length-2) >> 8);
				ModbusData = new byte[HexByte];
				for (int i = 0; i < UpGradeRetry; i++){
					try{
						ModbusData = DependencyService.Get<InterfaceFunction>().SocketConnectCommend(hostip, port, TxData);
					}
					catch (Exception ex){
						Device.BeginInvokeOnMainThread(() => { Status.Text = ex.ToString(); });
					}
					if (ModbusData[0] == 0xff && ModbusData[1] == 0xff && ModbusData[2] == thisid + 1 && ModbusData[4] == 0x01 && ModbusData[5] == 0x06){
						return 0;
					}				
				}
				return 1;
			}
			catch (Exception){
				throw;
			}
		}

		private async Task<int> ProcessorSelectTCP(int thisid){
			try{
				byte[] TxData = new byte[9];
				TxData[0] = (byte)(thisid+1); TxData[1] = 0X00; TxData[2] = 0XFF; TxData[3] = 0xFF; TxData[4] = 0X02; TxData[5] = 0x11;
				// The cast keeps only the low 8 bits of Processor.
				TxData[6] = (byte)myHexInfo.Processor;
				TxData[7] = (byte)(CRC.CRC16(TxData, TxData.Length-2) & 0x00ff); TxData[8] = (byte)(CRC.CRC16(TxData, TxData.Length-2) >> 8);
				ModbusData = new byte[HexByte];
				for (int i = 0; i < UpGradeRetry; i++){
					try{
						ModbusData = DependencyService.Get<InterfaceFunction>().SocketConnectCommend(hostip, port, TxData);
					}
					catch (Exception ex){
						Device.BeginInvokeOnMainThread(() => { Status.Text = ex.ToString(); });
					}
					if (ModbusData[0] == 0xff && ModbusData[1] == 0xff && ModbusData[2] == thisid+1 && ModbusData[4] == 0x02 && ModbusData[5] == 0x11){
						return 0;
					}				
				}
				return 1;
			}
			catch (Exception){
				throw;
			}
		}

		/// <summary>
		/// Success requires the reply to repeat the start address it was sent, not just a matching
		/// header.
		/// </summary>
		private async Task<int> BankSelectTCP(int thisid){
			try{
				int startaddr = HexToInt(myHexInfo.StartAddr, 0, 8);
				byte[] TxData = new byte[13];
				TxData[0] = (byte)(thisid+1); TxData[1] = 0X00; TxData[2] = 0XFF; TxData[3] = 0XFF; TxData[4] = 0X06; TxData[5] = 0X12; TxData[6] = 0X00;
				// The address is packed low byte first: 0x00012345 becomes 45 23 01 00 in bytes 7
				// to 10.
				TxData[7] = (byte)(startaddr & 0xff); TxData[8] = (byte)((startaddr >> 8) & 0xff); TxData[9] = (byte)((startaddr >> 16) & 0xff); TxData[10] = (byte)((startaddr >> 24) & 0xff);
				TxData[11] = (byte)(CRC.CRC16(TxData, TxData.Length-2) & 0x00ff); TxData[12] = (byte)(CRC.CRC16(TxData, TxData.Length-2) >> 8);
				ModbusData = new byte[HexByte];
				for (int i = 0; i < UpGradeRetry; i++){
					try{
						ModbusData = DependencyService.Get<InterfaceFunction>().SocketConnectCommend(hostip, port, TxData);
					}
					catch (Exception ex){
						Status.Text = ex.ToString();
					}
					if (ModbusData[0] == 0xff && ModbusData[1] == 0xff && ModbusData[4] == 0x06 && ModbusData[5] == 0x12 && ModbusData[2] == thisid+1){
						// The returned address is rebuilt from bytes 7 to 10 in the same
						// lowest-first order, with base GetHex.
						int RxAddr = ModbusData[7] + ModbusData[8] * GetHex + ModbusData[9] * GetHex * GetHex + ModbusData[10] * GetHex * GetHex * GetHex;
						if (startaddr == RxAddr){
							return 0;
						}
					}	
				}
				return 1;
			}
			catch (Exception){
				throw;
			}
		}

		/// <summary>
		/// Polls the device's progress every 3 seconds. Returns 0 when progress reaches 100, 1
		/// after more than 50 consecutive missing or unmatched replies, and 2 if any exception
		/// occurs while polling.
		/// </summary>
		private async Task<int> TryProcessingCenterTCP(int thisid){
			try{
				byte[] TxData = new byte[9];
				TxData[0] = (byte)(thisid+1); TxData[1] = 0X00; TxData[2] = 0XFF; TxData[3] = 0XFF; TxData[4] = 0X01; TxData[5] = 0X90; TxData[6] = 0X00;
				TxData[7] = (byte)(CRC.CRC16(TxData, TxData.Length-2) & 0x00ff); TxData[8] = (byte)(CRC.CRC16(TxData, TxData.Length-2) >> 8);
				int tries = 0;
				InterProcessRate = 0;
				try{
					do{
						ModbusData = new byte[HexByte];
						ModbusData = DependencyService.Get<InterfaceFunction>().SocketConnectCommand(hostip, port, TxData);
						// A null reply counts as a failed try, as does a reply with the wrong
						// header.
						if (ModbusData == null){
							tries++;
						}
						else if (ModbusData[0] == 0xff && ModbusData[1] == 0xff && ModbusData[4] == 0x01 && ModbusData[5] == 0x90 && ModbusData[2] == thisid+1){
							InterProcessRate = ModbusData[6];
							Device.BeginInvokeOnMainThread(()=>{
								Status.Text = Lang_Display[28] + InterProcessRate.ToString() + "%";
							});
							// A valid reply resets the failure count, so only 51 failures in a
							// row, about 150 seconds, end the polling.
							tries = 0;
						}
						else{
							tries++;
						}
						if (tries > 50){
							return 1;
						}
						// Only an exact value of 100 ends the loop; InterProcessRate holds the
						// value from the last valid reply.
						if (InterProcessRate == 100){
							return 0;
						}
						Task.Delay(3000).Wait();// wait 3 seconds each loop				
					}
					while (true);
				}
				catch (Exception){
					return 2;
				}
			}
			catch (Exception){
				throw;
			}
		}
	}
}
