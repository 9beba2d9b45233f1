/*
 * Runs a firmware upgrade over Modbus TCP from this page. It reads a model register first and
 * returns early, re-enabling the two buttons, when the value matches none of the accepted models.
 * Otherwise it prepares and checks the hex file and reads a country state. It then steps through
 * PID, two boot requests, processor and bank selection, and finally retries an internal step
 * before burning. Most failure branches clear Global.updating, stop the spinner and re-enable both
 * buttons.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace Modbusbutton3
{
	public partial class CA_Upgrade_Page : ContentPage
	{

		private async Task StartUpgradeTCP()
		{
			try
			{
				var modbus = new Modbus();
				// Reads one holding register (function 3) at address 25338; its decoded value
				// becomes Model.
				modbus.RecieveAndCheck(1, 3, 25338, 1);
				Model = modbus.bytetovalue(modbus.recievedata, 1);

				// Only Model equal to GetHex, 257 or 4352 goes on; if the read throws, the catch
				// re-enables the buttons and execution still continues.
				if (Model != GetHex && Model != 257 && Model != 4352)
				{
					Btn_Select_Target.IsEnabled = true;
					Btn_Start_Upgrade.IsEnabled = true;
					return;
				}
			}
			catch
			{
				Btn_Select_Target.IsEnabled = true;
				Btn_Start_Upgrade.IsEnabled = true;
			}

			try
			{
				loading.IsRunning = true;
				Update.TextColor = Color.FromHex("33B9FF");
				Update.Text = "";
				Global.updating = true;
				Update.Text = Lang_Display[0];

				// CalcuHex runs only when ProcessHex returns 0; a nonzero result from either
				// resets the busy state, and the method still proceeds to the TCP steps below.
				if (await ProcessHex() == 0)
				{
					Update.Text = Lang_Output[14];

					if (await CalcuHex() != 0)
					{
						Global.updating = false;
						loading.IsRunning = false;
						Btn_Select_Target.IsEnabled = true;
						Btn_Start_Upgrade.IsEnabled = true;
					}
				}
				else
				{
					Global.updating = false;
					loading.IsRunning = false;
					Btn_Select_Target.IsEnabled = true;
					Btn_Start_Upgrade.IsEnabled = true;
				}
			}
			catch (Exception)
			{
				Global.updating = false;
				loading.IsRunning = false;
				Btn_Select_Target.IsEnabled = true;
				Btn_Start_Upgrade.IsEnabled = true;
			}

			loading.IsRunning = true;
			Update.TextColor = Color.FromHex("33B9FF");
			Global.run_test_Installer_SET();

			try
			{
				var modbus = new Modbus();
				// Any failure reading holding register 797 is swallowed, leaving
				// Global.countrystate as it was.
				modbus.RecieveAndCheck(1, 3, 797, 1);
				Global.countrystate = modbus.bytetovalue(modbus.recievedata, 1);
				Global.Refresh.Text = "REFRESH";
			}
			catch
			{
			}

			// Each step writes its own Exceptshow label before throwing. The catch ends the busy
			// state, so that label is the only sign of which step failed.
			try
			{
				// Function 4 reads 8 input registers starting at 1136.
				new Modbus().RecieveAndCheck(1, 4, 1136, 8);
				Global.updating = true;

				if (await TCPGetPIDCmd(0) != 0)
				{
					Exceptshow1.Text = Lang_Display[34];
					throw updatefail;
				}

				if (await ReqBoot1Tcp(0) != 0)
				{
					Exceptshow2.Text = Lang_Display[36];
					throw updatefail;
				}

				if (await ReqBoot2Tcp(0) != 0)
				{
					Exceptshow3.Text = Lang_Display[38];
					throw updatefail;
				}

				// Wait() blocks the calling thread for two seconds before processor selection.
				Task.Delay(2000).Wait();

				if (await ProcessorSelectTCP(0) != 0)
				{
					Exceptshow4.Text = Lang_Display[40];
					throw updatefail;
				}

				if (await BankSelectTCP(0) == 0)
				{
					loading.IsRunning = true;
					Update.Text = Lang_Output[7];
				}
				else
				{
					Exceptshow5.Text = Lang_Display[42];
					throw updatefail;
				}

				// The retry loop runs on a worker thread, so its label updates are posted with
				// BeginInvokeOnMainThread.
				await Task.Run(async () =>
				{
					int failCount = 0;

					// Each failed attempt waits 3 seconds; the first success shows progress, waits
					// 3 seconds, burns and leaves the loop.
					for (int i = 0; i < UpGradeRetry; i++)
					{
						if (await InteralProcTCP(0, 2, 33) == 0)
						{
							Device.BeginInvokeOnMainThread(() =>
							{
								Update.Text = Lang_Display[UpGradeRetry];
								Exceptshow6.Text = Lang_Display[43];
							});
							Task.Delay(3000).Wait();
							await BurnProcessTCP(0);
							break;
						}

						failCount++;
						Task.Delay(3000).Wait();
					}

					// failCount counts only failures, e.g. UpGradeRetry 20 with all attempts
					// failing gives 20, which exceeds 12; the exception leaves the awaited
					// Task.Run and reaches the catch below.
					if (failCount > 12)
					{
						Exceptshow6.Text = Lang_Display[44];
						loading.IsRunning = false;
						throw updatefail;
					}
				});
			}
			catch (Exception)
			{
				Global.updating = false;
				loading.IsRunning = false;
				Btn_Select_Target.IsEnabled = true;
				Btn_Start_Upgrade.IsEnabled = true;
			}
		}
	}
}
