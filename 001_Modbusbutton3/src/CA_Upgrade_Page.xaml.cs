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

			Lb_Upgrading_SN.Text = Lang_Output[3];

		}


		async protected override void OnAppearing()
		{

			Change_Language();

			SNUpgradeList.Clear();

			if (CrossConnectivity.Current.IsConnected)
			{
				FunctionTable.CheckIO();
				var response = await client.GetAsync(Settings.NetIP + FunctionTable.IO + "ota_ip.txt");
				var content = await response.Content.ReadAsStringAsync();
				hostip = content;
			}

			if (Global.Platform_sel == 0)
			{

				MessagingCenter.Send(this, "CommitBar");

			}


		}



		void Model_pickerSelectedIndexChanged(object sender, EventArgs e)
		{

		}

		void Type_pickerSelectedIndexChanged(object sender, EventArgs e)
		{

		}

		public string Check_Password(string SSID)
		{
			string Inv_Pwd = "";

			try
			{
				int str_mark = SSID.Substring(6, SSID.Length - 7).IndexOf("-");//search "-" mark

				if (str_mark > 0)
				{
					SSID = SSID.Substring(0, (str_mark + 6));
				}


				if (Inv_SN_Pwd_Pair.ContainsKey(SSID))
				{
					Inv_Pwd = Inv_SN_Pwd_Pair[SSID];
				}


			}
			catch (Exception ex)
			{
				DisplayAlert("A", ex.ToString(), "ok");
			}

			return Inv_Pwd;

		}

		public async Task<bool> test_inv()
		{

			bool Process_done;
			int IP_step;
			string inverter_ssid = "";
			for (IP_step = 0; IP_step < 5; IP_step++)
			{


				Process_done = await Check_Inv_Connection();

				if (Process_done == false)
				{

					Device.BeginInvokeOnMainThread(() =>
					{
						Status.Text = "Error";
						Status_Target.Text = "Error";
						Status_Target.TextColor = Color.Red;

						SNUpgradeList[display_count].UpgradeProgressStatus = "Error";

					});
					await DisplayAlert(Lang_Display[76], Lang_Display[75], "Ok");
					return false;
				}
				else
				{
					Device.BeginInvokeOnMainThread(() =>
					{

						inverter_ssid = Lb_SN.Text;

						Lb_Upgrading_SN.Text = inverter_ssid.Substring(inverter_ssid.IndexOf("S"));

						Status.Text = "port 502 connected...";
						Status_Target.Text = "port 502 connected...";
						Status_Target.TextColor = Color.Black;

						SNUpgradeList[display_count].UpgradeProgressStatus = "502 connected";

					});
				}
				await Task.Delay(100);

				if (Device.RuntimePlatform == Device.Android)
				{
					Process_done = await Xamarin.Forms.DependencyService.Get<InterfaceFunction>().EthernetConnectCommend(hostip, 503);
				}
				else
				{
					await Task.Delay(2800);
					Process_done = true;
				}
				if (Process_done == false)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						Status.Text = "Error";
						Status_Target.Text = "Error";
						Status_Target.TextColor = Color.Red;

						SNUpgradeList[display_count].UpgradeProgressStatus = "Error";
					});
					await DisplayAlert(Lang_Display[76], Lang_Display[75], "Ok");
					return false;
				}

				else
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						Status.Text = "port 503 connected...";
						Status_Target.Text = "port 503 connected...";
						Status_Target.TextColor = Color.Black;
						SNUpgradeList[display_count].UpgradeProgressStatus = "503 connected";
					});
				}




			}
			return true;
		}

		async Task<bool> Check_Inv_Connection()
		{
			bool Process_done;

			if (Device.RuntimePlatform == Device.Android)
			{
				Process_done = await Xamarin.Forms.DependencyService.Get<InterfaceFunction>().EthernetConnectCommend(hostip, 502);
			}
			else
			{
				await Task.Delay(900);
				Process_done = true;
			}

			return Process_done;
		}


		public async Task<bool> Check_Connection(string SSID, string PW)
		{
			bool result;

			await Task.Delay(2800);
			for (int i = 0; i < UpGradeRetry - 1; i++)
			{
				try
				{

					Process_done = false;
					if (Device.RuntimePlatform == Device.Android)
					{
						await Task.Run(() => Process_done = Xamarin.Forms.DependencyService.Get<InterfaceFunction>().BindToWifi_wo_timeout(SSID, PW));
					}
					else
					{
						Process_done = await Xamarin.Forms.DependencyService.Get<InterfaceFunction>().iOS_BindToWifi_wo_timeout(SSID, PW);
					}

					if (Process_done == false)
					{
						if (Device.RuntimePlatform == Device.iOS)
						{
							Xamarin.Forms.DependencyService.Get<InterfaceFunction>().LaunchApp2();
						}

						await Task.Delay(1500);

					}
					else
					{
						result = true;
						return result;
					}

				}
				catch (Exception ex)
				{

					DisplayAlert("A", ex.ToString(), "ok");

					return false;

				}



			}
			Device.BeginInvokeOnMainThread(() =>
			{
				Status.Text = "Error";
				Status_Target.Text = "Error";
				Status_Target.TextColor = Color.Red;

				SNUpgradeList[display_count].UpgradeProgressStatus = "Error";
			});

			await DisplayAlert(Lang_Display[76], Lang_Display[74], "Ok");
			result = false;
			return false;

		}

		public async Task popup_android_warning()
		{

			await PopupNavigation.PushAsync(new CA_checklist_decline_notice());
			return;
		}



		async void Btn_Start_Upgrade_Clicked(object sender, EventArgs e)
		{
			if (Device.RuntimePlatform == Device.Android)
			{

				if ((await this.DisplayAlert(Lang_Display[99], Lang_Display[100], "Yes", "No")) == false)
				{
					popup_android_warning();
					return;
				}
			}
			else
			{

				if ((await this.DisplayAlert(Lang_Display[99], Lang_Display[100], "Yes", "No")) == false)
				{
					popup_android_warning();
					return;
				}




			}


			if (Global.Platform_sel == 0)
			{

				MessagingCenter.Send(this, "CommitBar");

			}

			await Start_Multi_Upgrade();

		}

		public async Task Start_Multi_Upgrade()
		{
			bool screen_toggle = false;
			bool bret;



			display_count = 0;
			repeat_count = 0;
			while (display_count < SNUpgradeList.Count)
			{

				if (SNUpgradeList[display_count].UpgradeProgressStatus == "Done" || SNUpgradeList[display_count].UpgradeProgressStatus == "Skip")
				{
					display_count += 1;
					continue;
				}

				PW_holder = Check_Password(SNUpgradeList[display_count].UpgradeLogSerial);
				Upgrade_SN_Str = SNUpgradeList[display_count].UpgradeLogSerial;

				Lb_SN.Text = Upgrade_SN_Str;
				Lb_PW.Text = PW_holder;

				if ((displays[display_count] - last_display).TotalSeconds < 3 && screen_toggle && ((display_count + 1) >= SNUpgradeList.Count))
				{
					screen_toggle = !screen_toggle;
				}

				if ((displays[display_count] - last_display).TotalSeconds >= 3 && screen_toggle == true)
				{

					Device.BeginInvokeOnMainThread(async () =>
					{
						this.ToolbarItems.Clear();
						this.ToolbarItems.Add(new ToolbarItem(Lang_Display[37], "Setting2.jpg", () => Global.App_Upgrade_source = 1));
						this.ToolbarItems.Add(new ToolbarItem(Lang_Display[84], "home.png", async () => await Modbusbutton3.App.Current.MainPage.Navigation.PushModalAsync(new Page1())));
					});
					screen_toggle = !screen_toggle;

				}

				else if ((displays[display_count] - last_display).TotalSeconds >= 3 && screen_toggle == false)
				{
					Device.BeginInvokeOnMainThread(async () =>
					{
						this.ToolbarItems.Clear();
						this.ToolbarItems.Add(new ToolbarItem(Lang_Display[84], "Setting2.jpg", async () => await Modbusbutton3.App.Current.MainPage.Navigation.PushModalAsync(new Settings_page())));
						this.ToolbarItems.Add(new ToolbarItem(Lang_Display[84], "home.png", async () => await Modbusbutton3.App.Current.MainPage.Navigation.PushModalAsync(new Page1())));
					});

					screen_toggle = !screen_toggle;
				}




				Device.BeginInvokeOnMainThread(() =>
				{

					display_count += 1;
					Status.Text = display_count + "/" + SNUpgradeList.Count;
					Status_Target.Text = display_count + "/" + SNUpgradeList.Count;
					SNUpgradeList[display_count - 1].UpgradeProgressStatus = "Connecting"; ;

				});



				//check Certificate & Upgrade methods

				if (Device.RuntimePlatform == Device.Android)
				{

					await Task.Run(() => Xamarin.Forms.DependencyService.Get<InterfaceFunction>().Clear_Network_Binding());
					await Task.Delay(2800);

					if (Xamarin.Forms.DependencyService.Get<InterfaceFunction>().Unbind_No_Network())
					{

						bret = await Check_Connection(SNUpgradeList[display_count - 1].UpgradeLogSerial, PW_holder);
					}
					else
					{

						await DisplayAlert("", Lang_Display[104], "OK");
						return;

					}
				}
				else
				{
					bret = await Check_Connection(SNUpgradeList[display_count - 1].UpgradeLogSerial, PW_holder);
				}

				if (bret == false)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						Status.Text = "Error";
						Status_Target.Text = "Error";
						Status_Target.TextColor = Color.Red;

						SNUpgradeList[display_count - 1].UpgradeProgressStatus = "Error";


					});

					return;

				}

				Device.BeginInvokeOnMainThread(() =>
				{
					Status.Text = "WiFi connected...";
					Status_Target.Text = "WiFi connected...";
					Status_Target.TextColor = Color.Black;
					SNUpgradeList[display_count - 1].UpgradeProgressStatus = "WiFi connected";
				});


				bret = await test_inv();
				if (bret == false)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						Status.Text = "Error";
						Status_Target.Text = "Error";
						Status_Target.TextColor = Color.Red;

						SNUpgradeList[display_count - 1].UpgradeProgressStatus = "Error";
					});

					return;

				}

				Start_Upgrade();

				Device.BeginInvokeOnMainThread(() =>
				{
					Status.Text = "Finish...";
					Status_Target.Text = "Finish...";
					SNUpgradeList[display_count - 1].UpgradeProgressStatus = "Done";
				});


				displays[display_count] = DateTime.Now;
				last_display = DateTime.Now;

				while ((displays[display_count] - last_display).TotalSeconds < 3)
				{
					displays[display_count] = DateTime.Now;

					if (Status_Target_str_disp_cnt % 3 == 0)
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							Status_Target.Text = "Task done...(" + SNUpgradeList[display_count - 1].UpgradeLogSerial + ")";

						});

					}
					else if (Status_Target_str_disp_cnt % 3 == 1)
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							Status_Target.Text = "Task done...(" + SNUpgradeList[display_count - 1].UpgradeLogSerial + ").";

						});

					}
					else if (Status_Target_str_disp_cnt % 3 == 2)
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							Status_Target.Text = "Task done...(" + SNUpgradeList[display_count - 1].UpgradeLogSerial + ")..";

						});
					}

					Status_Target_str_disp_cnt++;
					await Task.Delay(50);
				}

				Status_Target_str_disp_cnt = 0;




				if (CheckIfConnectionClosed())
				{

					await DisplayAlert(Lang_Display[76], Lang_Display[77] + "\n" + Lang_Display[78] + Upgrade_SN_Str + "\n" + Lang_Display[79] + PW_holder, "Ok");
					try
					{
						Xamarin.Forms.DependencyService.Get<InterfaceFunction>().LaunchApp2();
						await Task.Delay(4000);
						Device.BeginInvokeOnMainThread(() =>
						{
							Modbusbutton3.App.Current.MainPage.Navigation.RemovePage(Modbusbutton3.App.Current.MainPage);
							Modbusbutton3.App.Current.MainPage.Navigation.PushAsync(new CA_login_check());
						});
					}
					catch (Exception ex)
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							Modbusbutton3.App.Current.MainPage.Navigation.RemovePage(Modbusbutton3.App.Current.MainPage);
							Modbusbutton3.App.Current.MainPage.Navigation.PushAsync(new CA_login_check());
						});
					}

					return;

				}

			}


			Device.BeginInvokeOnMainThread(() =>
			{

				this.ToolbarItems.Clear();
				this.ToolbarItems.Add(new ToolbarItem(Lang_Display[37], "Setting2.jpg", () => Global.App_Upgrade_source = 1));
				this.ToolbarItems.Add(new ToolbarItem(Lang_Display[84], "home.png", async () => await Modbusbutton3.App.Current.MainPage.Navigation.PushModalAsync(new Page1())));
			});

			await DisplayAlert(Lang_Display[33], Lang_Display[35], "Ok");

		}

		public async void Start_Upgrade()
		{

			GetModelInfo();
			GetTypeInfo();
			string fileName;
			currentModeID = 1;
			currentProcessorID = 2;


			Device.BeginInvokeOnMainThread(() =>
			{
				pModelName.IsEnabled = false;
				pMachineType.IsEnabled = false;


				Iprocess.Value = 1;
				fileName = (string)pUpgradeFile.SelectedItem;
				int i = 0;
				i = ProcessHex().Result;
				if (i == 1)
					Update.Text = "Exit Fail1......";
				if (i == 3)
				{
					Update.Text = "Update Pass";
				}
				else if (i == 2)
				{
					Update.Text = "Exit Fail2.....";
					MessagingCenter.Send(this, "Hi", "John");

				}
				else
					Update.Text = "error" + i.ToString();
				pModelName.IsEnabled = true;
				pMachineType.IsEnabled = true;

			});




		}


		public async void GetModelInfo()
		{
			UpGradeModelName = Lb_SN.Text;
		}

		public async void GetTypeInfo()
		{
			TypeName = "Data";
		}




		void TapHomePage(object sender, EventArgs args)
		{

		}




		public async Task<int> ProcessHex()
		{

			int j = 0;
			int ret = 0;
			int TCP_RX_len;


			Device.BeginInvokeOnMainThread(() =>
			{
				Update.Text = Lang_Display[1];
				Update2.Text = "";
				Update3.Text = "";
				Iprocess.Value = 0;
			});
			checkedModName = Lb_SN.Text;



			await Task.Delay(10);


			try
			{

				if (Settings.ModelName.Contains("-"))
				{
					checkedModName = FunctionTable.ModelDisplayToFile(Settings.ModelName);
				}
				else
				{
					checkedModName = FunctionTable.ModelDisplayToFile(Lb_SN.Text);
				}
				FunctionTable.CheckIO();
				var response = await client.GetAsync(Settings.NetIP + FunctionTable.IO + checkedModName + "/verify/hex.txt");
				var content = await response.Content.ReadAsStringAsync();
				AllLines = content.Split(',');
			}
			catch
			{
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						Update.Text = Lang_Display[1];
						Update2.Text = "";
						Update3.Text = "";
						Iprocess.Value = 0;
					});
				}
				return 1;
			}
			AllLinesLeng = 40;
			for (j = 0; j < AllLinesLeng; j++)
			{
				try
				{
					myHexlines = AllLines[j].ToCharArray();
					if (myHexlines.Length > 3)
					{
						ret = JudgeCheckSum(myHexlines);
					}
					else
						break;
				}
				catch
				{

					{
						Device.BeginInvokeOnMainThread(() =>
						{
							Update.Text = Lang_Display[1];
							Update2.Text = "";
							Update3.Text = "";
							Iprocess.Value = 0;
						});
					}

					return 1;
				}
				if (ret == -1)
				{

					Device.BeginInvokeOnMainThread(() =>
					{
						Update.Text = Lang_Display[1];
						Update2.Text = "";
						Update3.Text = "";
						Iprocess.Value = 0;
					});
					return 1;

				}
				hexLine[j] = GetHexData(hexLine[j], myHexlines);

			}
			CalcuHexStopMain = GetStopPatLine(hexLine);
			if (CalcuHexStopMain == -1)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[1];
					Update2.Text = "";
					Update3.Text = "";
					Iprocess.Value = 0;
				});
				return 2;
			}
			GetHexInfo(out myHexInfo, CalcuHexStopMain, hexLine);
			CalcuHexStop = CalcuHexStopMain + 5;
			j = (int)CalcuHex().Result;
			if (j != 0)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[1];
					Update2.Text = "";
					Update3.Text = "";
					Iprocess.Value = 0;
				});
				return 2;
			}
			Device.BeginInvokeOnMainThread(() =>
			{
				Update.Text = Lang_Display[15];
				Update2.Text = "";
				Update3.Text = "";
			});
			await Task.Delay(10);
			j = 0;
			TCP_RX_len = TCP_IDLE_TIME + (2 - 1);
			do
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Udpate_Time.Text = Lang_Display[2] + TCP_RX_len.ToString() + "s";
				});
				ModbusData = Xamarin.Forms.DependencyService.Get<InterfaceFunction>().UDPConnectCommend(hostip, port + currentMID, pcmdtcp2main);
				TCP_RX_len--;
				await Task.Delay(1000);
				j++;
				if (ModbusData == null)
					continue;
				if (ModbusData[0] == 255 && ModbusData[1] == 255 && ModbusData[2] == currentMID + 1 && ModbusData[4] == 8 && ModbusData[5] == 48 && ModbusData[9] * GetHex * GetHex * GetHex + ModbusData[8] * GetHex * GetHex + ModbusData[7] * GetHex + ModbusData[6] == 0)
				{
					ret = 0;
					break;
				}
			} while (j < UpGradeRetry);


			if (j == UpGradeRetry)
			{

				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[1];
					Update2.Text = "";
					Update3.Text = "";
					Iprocess.Value = 0;
				});
				return 2;
			}
			if (ret == 0)
			{

				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[16];
					Update2.Text = "";
					Update3.Text = "";
					Iprocess.Value = 10;
				});
				ret = ProcessorSelectTCP(currentMID).Result;


			}



			if (ret == 0)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[17];
					Update2.Text = "";
					Update3.Text = "";
					Iprocess.Value = 20;
				});

				j = BankSelectTCP(currentMID).Result;

			}
			else
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[12];
					Update2.Text = Lang_Display[1];
					Update3.Text = "";
					Iprocess.Value = 20;
				});
				return 2;
			}
			if (j == 0)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[18];
					Update2.Text = "";
					Update3.Text = "";
					Iprocess.Value = 23;
				});
				await Task.Delay(10);
				ModbusData = Xamarin.Forms.DependencyService.Get<InterfaceFunction>().UDPConnectCommend(hostip, port + currentMID, pcmdtcp2boot1);


			}
			else
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[13];
					Update2.Text = Lang_Display[1];
					Update3.Text = "";
					Iprocess.Value = 40;
				});
				return 2;
			}
			await Task.Delay(3000);
			j = 0;
			Device.BeginInvokeOnMainThread(() =>
			{
				Update.Text = Lang_Display[19];
				Update2.Text = "";
				Update3.Text = "";
				Iprocess.Value = 30;
			});
			do
			{
				j++;
				Device.BeginInvokeOnMainThread(() =>
				{
					Udpate_Time.Text = Lang_Display[3] + (j).ToString() + "s";
				});
				ret = InteralProcTCP(currentMID, pcmdtcp2main[2], 1).Result;
				await Task.Delay(100);
				if (ret == 0) break;
			} while (j < 30);
			if (ret != 0)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[13];
					Update2.Text = Lang_Display[1];
					Update3.Text = "";
					Iprocess.Value = 40;
				});
				return 2;
			}
			else
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[20];
					Update2.Text = Lang_Display[28];
					Update3.Text = "";
					Iprocess.Value = 70;
				});
				InterProcessStep++;
			}
			try
			{


				for (eraseaddr = 0; eraseaddr < HexByte * 10; eraseaddr += myHexInfo.EraseSize)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						Update2.Text = Lang_Display[28];
					});
					ret = MassErase(currentMID, currentModeID, currentProcessorID, eraseaddr, myHexInfo.EraseSize);
					Device.BeginInvokeOnMainThread(() =>
					{
						Update2.Text = Lang_Display[28] + eraseaddr / myHexInfo.EraseSize + "/" + HexByte * 10 / myHexInfo.EraseSize;
					});



					if (eraseaddr == 0)
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							Update.Text = Lang_Display[21];
							Update2.Text = Lang_Display[28];
							Update3.Text = "";
							Iprocess.Value = 43;
						});
						await Task.Delay((int)2000);
					}
					if (ret != 0)
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							Update.Text = Lang_Display[13];
							Update2.Text = Lang_Display[1];
							Update3.Text = "";
							Iprocess.Value = 40;
						});
						return 2;
					}
					await Task.Delay(10);
				};
			}
			catch (Exception ex)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[13];
					Update2.Text = Lang_Display[1];
					Update3.Text = "";
					Iprocess.Value = 40;
				});
				return 2;
			}
			InterProcessStep++;
			Device.BeginInvokeOnMainThread(() =>
			{
				Update.Text = Lang_Display[22];
				Update2.Text = "";
				Update3.Text = "";
				Iprocess.Value = 72;
			});
			await Task.Delay(10);
			//Blank check
			for (m = myHexInfo.StartAddr; m < myHexInfo.StopAddr; m += BlankCheckSize)
			{
				InterProcessStep++;
				if (InterProcessStep >= 100)
				{
					InterProcessStep = 90;
				}

				Device.BeginInvokeOnMainThread(() =>
				{
					Update2.Text = Lang_Display[23];
					Iprocess.Value = InterProcessStep;

				});
				ret = MassBlankCheck(currentMID, 1, 2, m, m + BlankCheckSize - 1);
				Device.BeginInvokeOnMainThread(() =>
				{
					Update2.Text = Lang_Display[23] + (m - myHexInfo.StartAddr) / BlankCheckSize + "/" + (myHexInfo.StopAddr - myHexInfo.StartAddr) / BlankCheckSize;
				});

				await Task.Delay(10);
				if (ret != 0)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						Update.Text = Lang_Display[13];
						Update2.Text = Lang_Display[1];
						Update3.Text = "";
						Iprocess.Value = 40;
					});

					return 2;
				}
				Thread.Sleep(50);
			}
			InterProcessStep++;
			Device.BeginInvokeOnMainThread(() =>
			{
				Update.Text = Lang_Display[24];
				Update2.Text = "";
				Update3.Text = "";
				Iprocess.Value = 91;
				this.Update.TextColor = Color.Black;
				this.Update2.TextColor = Color.Black;
				this.Update3.TextColor = Color.Black;

			});
			await Task.Delay(10);
			ret = BurnProcessTCP(currentMID).Result;

			return ret;
		}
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
						point = i - 1;
						break;
					}
				}
			}
			retInfo.CheckSum = "0x" + myVer[point] + myVer[point - 1];
			retInfo.FillVal = "0x" + myVer[point - 2];
			retInfo.Delay = HexToInt(myVer[point - 3], 0, 2);
			retInfo.ProgSize = HexToInt(myVer[point - 4], 0, 2);
			if (retInfo.ProgSize < 32) { retInfo.ProgSize = 32; }
			retInfo.EraseSize = HexToInt(myVer[point - 5], 0, 2);
			retInfo.StartAddr = myVer[point - 10].ToString() + myVer[point - 11] + myVer[point - 12] + myVer[point - 13];
			retInfo.StopAddr = myVer[point - 6].ToString() + myVer[point - 7] + myVer[point - 8] + myVer[point - 9];
			retInfo.BR = HexToInt(myVer[point - 14] + myVer[point - 15], 0, 4);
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
			ret = 0xFF - (ret & 0xFF) + 1;
			ret = ret & 0xFF;
			if (ret == buf[size])
			{
				return 999;
			}
			else
				return -1;
		}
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

		public async Task<int> CalcuHex()
		{
			int retAddr;
			int retSize;
			BurnStruct retSt = new BurnStruct();
			int retst2;
			retst2 = GetThisLine(CalcuHexStopMain, out retSt, myHexInfo.ProgSize, myHexInfo.StopAddr);
			if (retSt.dataLen != 0) { myHexInfo.ProgSize = retSt.dataLen; }
			retAddr = retSt.addr;
			retSize = retSt.dataLen;
			sortHex = new BurnStruct[500];
			int j = 0;
			for (int i = CalcuHexStop; i < RxAll; i++)
			{
				if (retAddr == 0 && retSize == 0) break;
				sortHex[j].addr = retAddr;
				while (hexLine[i].addr != retAddr)
				{
					i++;
					if (i >= CalcuHexStop) //error add
					{
						{
							return GetHex * GetHex - 1;
						}
					}
				}
				int leftSize = sortHex[j].addr + retSize - hexLine[i].addr;
				if (leftSize < 0)
				{
					leftSize = 0;
				}
				retst2 = GetThisLine(i, out retSt, leftSize, myHexInfo.StopAddr);
				sortHex[j].data = hexLine[i].data;
				sortHex[j].dataLen = retSize - leftSize;
				if (sortHex[j].dataLen != 0) { myHexInfo.ProgSize = sortHex[j].dataLen; }
				if (leftSize == 0 && !(retSt.addr > sortHex[j].addr + sortHex[j].dataLen && retSt.addr != 0 && retSize > 0))
				{
					if (retAddr % 2 == 1)
					{
						retAddr--;
						sortHex[j].data[myHexInfo.ProgSize] = 0xFF;
						myHexInfo.ProgSize++;
					}
					if (retAddr % GetHex != 0)
					{
						int cnt = 0;
						int mprog = myHexInfo.ProgSize;
						int mAddr = retAddr;
						while (mAddr % GetHex != 0)
						{
							for (int ii = sortHex[j].dataLen; ii > 0; ii--)
							{
								sortHex[j].data[ii] = sortHex[j].data[ii - 1];
							}
							sortHex[j].data[0] = 0xFF;
							mprog++;
							mAddr -= 1;
							cnt++;
						}
						if (mprog % GetHex != 0)
						{
							int mmm = mprog % GetHex;
							for (int ii = 0; ii < (GetHex - mmm); ii++)
							{
								sortHex[j].data[mprog + ii] = 0xFF;
							}
						}
						mprog += (GetHex - mprog % GetHex);
						myHexInfo.ProgSize = mprog;
						retAddr = mAddr;

					}
					sortHex[j].dataLen = leftSize;
				}
				if (retSt.dataLen != 0) { myHexInfo.ProgSize = GetHex * GetHex - 1; }
				retAddr = retSt.addr;
				retSize = retSt.dataLen;
				sortHex[j].EraseBlock = hexLine[i].EraseBlock;
				sortHex[j].BorderFlag = false;
				if (left != 0)
				{
					if (sortHex[j].addr == left)
					{
						j++;
						sortHex[j].addr = sortHex[j - 1].addr + myHexInfo.ProgSize;
					}
					else
					{
						sortHex[j].addr = left;
						j++;
					}
					for (int jj = 0; jj < right - left; jj++)
					{
						sortHex[j].data[jj] = 0xFF;
					}
					sortHex[j].dataLen = right - left;
					sortHex[j].BorderFlag = true;
					left = 0;
				}
				if (leftSize > 0)
				{
					int mmm = leftSize - myHexInfo.ProgSize;
					if (mmm > 0)
					{
						BurnStruct[] Hex2 = new BurnStruct[128];
						Array.Copy(sortHex[j].data, myHexInfo.ProgSize, Hex2[GetHex - 1].data, 0, mmm);
						left = sortHex[j].addr + myHexInfo.ProgSize;
						right = sortHex[j + 1].addr;
						j++;
						sortHex[j].dataLen = mmm;
						sortHex[j].data = Hex2[127].data;

						sortHex[j].EraseBlock = false;
						sortHex[j].BorderFlag = false;
					}
				}
				if (retAddr == 0 && retSize == 0)
				{
					j++;
					break;
				}
				if (j >= 445) { return GetHex * GetHex - 1; }
				j++;
			}
			InterProcessRate2 = 100;
			Device.BeginInvokeOnMainThread(() =>
			{
				string PW = AbbreviateService.Instance.GetAbbreviate();
				Update3.Text = Lang_Display[25] + ((PW != null) ? PW : "null") + "/" + j + Lang_Display[26];
				Iprocess.Value = 70;
			});
			InterProcessStep = 0;
			return 0;
		}
		private int GetThisLine(int col, out BurnStruct bs, int len, int endaddr)
		{
			int ii;
			BurnStruct ret = default(BurnStruct);
			bs = default(BurnStruct);
			ret.addr = sortHex[col].addr;
			if (ret.addr == 0) return 1;
			ii = 0;
			do
			{
				ii++;
				ret.NextAddr = sortHex[col + ii].addr;
			} while (sortHex[col + ii].EraseBlock && ret.NextAddr > 0);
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
		public async Task<int> BurnProcessTCP(int id)
		{
			int i, j = 0;
			var random = new Random();

			for (i = 0; i < Repeattime; i++)
			{
				await Task.Delay(10);
				j = BurningDataTCPTx(id, sortHex[i].addr, sortHex[i + 1].addr, sortHex[i].data, myHexInfo.ProgSize, ref ModbusData);
				if (j != 0)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						Update.Text = Lang_Display[1];
						Update2.Text = "";
						Update3.Text = "";
						Iprocess.Value = 70;
					});
					return 2;
				}
				await Task.Delay(random.Next(1, 250));
				j = BurningDataTCPRx(id, sortHex[i].addr, ref ModbusData);
				if (j != 0)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						Update.Text = Lang_Display[1];
						Update2.Text = "";
						Update3.Text = "";
						Iprocess.Value = 70;
					});
					return 2;
				}

				InterProcessRate2 = (int)((((float)0 + (float)(i + 1)) / (float)Repeattime) * 30) + 70;
				Device.BeginInvokeOnMainThread(() =>
				 {
					 Update2.Text = Lang_Display[28] + InterProcessRate2 + "%";
					 Iprocess.Value = InterProcessRate2;
				 });


			}
			InterProcessStep = 0;
			InterProcessRate2 = 100;
			Device.BeginInvokeOnMainThread(() =>
			{
				Update.Text = Lang_Display[27];
				Update2.Text = Lang_Display[28] + InterProcessRate2 + "%";
				Iprocess.Value = InterProcessRate2;
			});
			if (j != 0)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[1];
					Update2.Text = "";
					Update3.Text = "";
					Iprocess.Value = 70;
				});
				return 2;
			}
			if (TCPGetPIDCmd(id).Result == 1) return 0;
			ReqBoot1Tcp(id);
			if (ReqBoot2Tcp(id).Result == 1) return 0;
			j = BankCloseProcTCP(id);
			if (j != 0)
			{
				return 0;
			}
			Thread.Sleep(500);
			j = BurnDoneProcTCP(id);
			if (j != 0)
			{
				return 0;
			}
			InterProcessStep = 0;

			return 0;
		}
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

			ModbusData = Xamarin.Forms.DependencyService.Get<InterfaceFunction>().SocketConnectCommand(hostip, port, TxData);

			if (ModbusData == null)
			{
				return 1;
			}

			return 0;
		}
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

		public async Task<int> TCPGetPIDCmd(int thisid)
		{
			byte[] TxData = new byte[10];
			TxData[0]= (byte)(thisid + 1);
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
				if (ModbusData == null)
				{
					loss++;
					await Task.Delay(1);
				}
				else
				{ if (ModbusData[0] == 0xFF && ModbusData[1] == 0xFF && ModbusData[4] == 1 && ModbusData[5] == 0x90 && ModbusData[2] == thisid + 1)
					{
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
				if (loss > TCP_IDLE_TIME/2)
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


		public async Task<int> ReqBoot1Tcp(int thisid)
		{
			int i;
			byte[] random = new byte[8];

			Device.BeginInvokeOnMainThread(() =>
			{
				Exceptshow5.Text = Lang_Display[30] + "162.";
			});
			for (i = 0; i < 8; i++)
			{
				random[i] = (byte)i;
			}
			byte[] pcmd8byte = new byte[] { (byte)(thisid + 1), 0, 0xFF, 0xFF, 0x05, 0x02, 0xa2, 0x00, 0x00, 0x00, 0x00 };
			ModbusData = Xamarin.Forms.DependencyService.Get<InterfaceFunction>().SocketConnect_FlashWrite(hostip, port, pcmd8byte,8 , random);
			return 0;
		}

		public async Task<int> ReqBoot2Tcp(int thisid)
		{
			int j;
			byte[] TxData = new byte[] { (byte)(thisid + 1), 0, 0xFF, 0xFF, 0x05, 0x02, 0xa2, 0x00, 0x00, 0x00, 0x00, 0xC2, 0xE5 };
		
			Device.BeginInvokeOnMainThread(() =>
			{
				Exceptshow5.Text = Lang_Display[30] + "162.";
			});

			for (j = 0; j < UpGradeRetry; j++)
			{
				ModbusData = new byte[HexByte];

				ModbusData = Xamarin.Forms.DependencyService.Get<InterfaceFunction>().SocketConnectCommand(hostip, port, TxData);


				if (ModbusData[0] == 0xFF && ModbusData[1] == 0xFF && ModbusData[2] == thisid + 1 && ModbusData[4] == 0x07 && ModbusData[5] == 0xa2 && (int)(ModbusData[10] * GetHex * GetHex * GetHex + ModbusData[9] * GetHex * GetHex + ModbusData[8] * GetHex + ModbusData[7]) == 0x00000000)
				{
					break;
				}
				await Task.Delay(5);

			}

			return 0;
		}

		public async Task<int> ProcessorSelectTCP(int thisid)
		{
			byte[] TxData = new byte[10];
			byte[] ModbusData;
			int i;
			TxData[0] = (byte)(thisid + 1);
			TxData[1] = 0;  //TCP id
			TxData[2] = 0xFF;
			TxData[3] = 0xFF;
			TxData[4] = 2;        //byte count
			TxData[5] = 0x10;        //function code    //SlaveAddr
			TxData[6] = (byte)(currentProcessorID);  //StartAddr  //LB
			TxData[7] = 0;        //HB
			TxData[8] = (byte)(CRC.CRC16(TxData, 8) & 0xFF);
			TxData[9] = (byte)(CRC.CRC16(TxData, 8) >> 8);
			ModbusData = new byte[HexByte];
			Device.BeginInvokeOnMainThread(() =>
			{
				Exceptshow5.Text = Lang_Display[30] + "162.";
			});
			for (i = 0; i < UpGradeRetry; i++)
			{
				ModbusData = Xamarin.Forms.DependencyService.Get<InterfaceFunction>().SocketConnectCommand(hostip, port, TxData);
				if (ModbusData == null)
				{
					LogResult(1, i);
					await Task.Delay(800); continue;
				}
				if (ModbusData[0] == 0xFF && ModbusData[1] == 0xFF && ModbusData[2] == thisid + 1 && ModbusData[4] == 5 && ModbusData[5] == 0x10)
				{ break; }
				await Task.Delay(800);
				LogResult(0, 1);
			}
			if (ModbusData[9] * GetHex * GetHex * GetHex + ModbusData[8] * GetHex * GetHex + ModbusData[7] * GetHex + ModbusData[6] != 0x00000000)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[12];
					Update2.Text = Lang_Display[1];
					Update3.Text = "";
					Iprocess.Value = 10;
				});
				return 1;
			}
			
			return 0;
		}



		public async Task<int> BankSelectTCP(int thisid)
		{
			byte[] TxData = new byte[10];
			byte[] ModbusData;
			int i;
			TxData[0] = (byte)(thisid + 1);
			TxData[1] = 0;  //TCP id
			TxData[2] = 0xFF;
			TxData[3] = 0xFF;
			TxData[4] = 2;        //byte count
			TxData[5] = 0x06;        //function code    //SlaveAddr
			TxData[6] = (byte)currentModeID;  //StartAddr  //LB
			TxData[7] = 0;        //HB
			TxData[8] = (byte)(CRC.CRC16(TxData, 8) & 0xFF);
			TxData[9] = (byte)(CRC.CRC16(TxData, 8) >> 8);
			ModbusData = new byte[HexByte];
			Device.BeginInvokeOnMainThread(() =>
			{
				Exceptshow5.Text = Lang_Display[30] + "162.";
			});
			for (i = 0; i < 10; i++)
			{
				ModbusData = Xamarin.Forms.DependencyService.Get<InterfaceFunction>().SocketConnectCommand(hostip, port, TxData);
				if (ModbusData == null)
				{
					await Task.Delay(800); continue;
				}
				if (ModbusData[0] == 0xFF && ModbusData[1] == 0xFF && ModbusData[2] == thisid + 1 && ModbusData[4] == 5 && ModbusData[5] == 0x06)
				{ break; }
				await Task.Delay(800);
			}
			if (ModbusData[9] * GetHex * GetHex * GetHex + ModbusData[8] * GetHex * GetHex + ModbusData[7] * GetHex + ModbusData[6] != 0x00000000)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[12];
					Update2.Text = Lang_Display[1];
					Update3.Text = "";
					Iprocess.Value = 10;
				});
				return 1;
			}
			return 0;
		}

		public async Task<int> InteralProcTCP(int thisid, int b, int mod)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				Exceptshow5.Text = Lang_Display[30] + "162.";
			});

			return InteralProcTCP_final(thisid, b, mod);
		}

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
				if (ModbusData == null) { loss++; }
				else
				{ if (ModbusData[0] == 0xFF && ModbusData[1] == 0xFF && ModbusData[4] == 1 && ModbusData[5] == 0x90 && ModbusData[2] == thisid + 1)
					{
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
					Exceptshow6.Text = Lang_Display[30] + j;

					if (myHexInfo.CRCSUM20 == k)
					{
						return 0;
					}
				}
			}

			return 1;
		}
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

		
		public async void LoadHex_Clicked(object sender, EventArgs e)
		{
			string fileName;
			fileName = (string)pUpgradeFile.SelectedItem;
			Ilabelsta.Text = "Loading…";
			try
			{
				FunctionTable.CheckIO();
				var response = await client.GetAsync(Settings.NetIP + FunctionTable.IO + "all.txt");
				var content = await response.Content.ReadAsStringAsync();
				AllLines2 = content.Split(',');
			}
			catch
			{

				{
					Ilabelsta.Text = Lang_Display[47];
				}
				return;
			}
			if (picList.Count <= 0)
			{

				{
					Ilabelsta.Text = Lang_Display[48];
					return;
				}
			}
			int index = 0;
			if (index <= picList.Count - 1)
			{
				picList[index] = AllLines2[index];

				var pic = new Uri(RawString.TransData(picList[index]));

				loadImage(pic);
			}
			else
				loadImage(pic = null);

			if (picList.Count > 0)
			{
				Ilabelimgn.Text = "1/" + picList.Count.ToString();
				btnPrevious.IsEnabled = false;
				btnNext.IsEnabled = true;
				Ilabelsta.Text = fileName;
			}
			else
			{
				Ilabelimgn.Text = "null";
				btnPrevious.IsEnabled = false;
				btnNext.IsEnabled = false;
				Ilabelsta.Text = Lang_Display[50];
			}
			firstTime = false;
		}
		public async void Update_Clicked(object sender, EventArgs e)
		{
			display_count = 0;
			string fileName;

			Device.BeginInvokeOnMainThread(() =>
			{
				pModelName.IsEnabled = false;
				pMachineType.IsEnabled = false;

			});

			if (SNUpgradeList[display_count].UpgradeProgressStatus == "Done" || SNUpgradeList[display_count].UpgradeProgressStatus == "Skip")

			{
				Device.BeginInvokeOnMainThread(() =>
				{

					Iprocess.Value = 0;
					fileName = (string)pUpgradeFile.SelectedItem;
					int i = 0;
					i = ProcessHex().Result;
					if (i == 1)
						Update.Text = Lang_Display[38];
					if (i == 3)
					{
						Update.Text = Lang_Display[36];
					}
					if (i == 2)
					{
						Update.Text = Lang_Display[39];
					}
					pModelName.IsEnabled = true;
					pMachineType.IsEnabled = true;
				});

			}
			else
			{
				GetModelInfo();
				GetTypeInfo();
				currentModeID = 1;
				currentProcessorID = 2;

				Device.BeginInvokeOnMainThread(() =>
				{




					Iprocess.Value = 1;
					fileName = (string)pUpgradeFile.SelectedItem;
					int i = 0;
					i = ProcessHex().Result;
					if (i == 1)
						Update.Text = Lang_Display[29];
					if (i == 3)
					{
						Update.Text = Lang_Display[36];
					}
					else if (i == 2)
					{
						Update.Text = Lang_Display[29];
						MessagingCenter.Send(this, "Hi", "John");

					}
					else
						Update.Text = Lang_Display[29] + i.ToString();
					pModelName.IsEnabled = true;
					pMachineType.IsEnabled = true;

					MessagingCenter.Unsubscribe<App>(this, "CommitBar");

				});

				if (Global.Platform_sel == 0)
				{

					MessagingCenter.Send(this, "late_jump");

				}


			}
		}

	}
}
