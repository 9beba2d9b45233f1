/*
 * Brings the device onto a target Wi-Fi network (DC1, inverter or router), turning Wi-Fi on first
 * when it is off. The DC1 and inverter methods poll the shared Check_SSID flag once a second; when
 * it is set they try to connect, and on failure they clear the flag, store the target in
 * Target_Update_SSID and push a password popup. A sentinel Update_Password value ends that loop
 * with false. The router method retries up to three times with Update_Password. The Wait_For
 * methods make one attempt once the flag is set.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Extensions;

using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace Modbusbutton3
{
	public partial class WiFi_Control_Center
	{
		public async Task<bool> Connect_To_DC1()
		{
			Settings.Log_Item_8 += "Connect_To_DC1\n";
			Settings.Log_Item_Scan += "\n40.Connect_To_DC1-----\n";

			//Check: Is WiFi Enable ?
			if (!await Is_WiFi_Enabled())
			{
				await Set_WiFI_Enable(true);
			}
			

			Settings.Log_Item_8 += "C1\n";

			//Display 4G warning
			Settings.Log_4G += "Entry 3-";
			await Display_4G_Warning(false);

			bool Re_Scan = false;
			Settings.Log_Item_8 += "C2\n";
			do
			{
				if (Check_SSID)
				{
					Settings.Log_Item_8 += "C3\n";
					// Re_Scan holds whether the connection succeeded, and true ends the do loop.
					Re_Scan = await Connect_DC1();

					if (!Re_Scan)
					{
						Settings.Log_Item_8 += "C4\n";
						// Clearing Check_SSID stops further attempts until it is set again, so the
						// popup is not pushed once every second.
						Check_SSID = false;
						Target_Update_SSID = Target_DC1_SSID;
						await Navigation.PushPopupAsync(new Modbusbutton3.WiFi_Password_Input());
					}
					Settings.Log_Item_8 += "C5\n";
				}

				//Check: The password is incorret
				if (Update_Password == "XXX_Try_Another_XXX") return false;

				// The one-second pause paces the polling of Check_SSID and the sentinel password.
				await Task.Delay(TimeSpan.FromSeconds(1.0));	//Try again
				
			} while (!Re_Scan);

			return true;
		}




		public async Task<bool> Connect_To_Router()
		{
			if (!await Is_WiFi_Enabled())
			{
				await Set_WiFI_Enable(true);
			}

			bool Re_Scan = false;		
			if (Target_Router_SSID == "4G")
			{
				// Tries at most three times and stops early on success; for example, a success on
				// the second try runs Count 0 and 1 only.
				for (int Count = 0; !Re_Scan && Count < 3; Count++)
				{
					// Router_PW is reloaded from Update_Password before each attempt.
					Router_PW = Update_Password;
					Re_Scan = await Connect_Target_Router();					
					// Only the 4G branch clears Check_SSID after each attempt.
					Check_SSID = false;
					await Task.Delay(TimeSpan.FromSeconds(1.0));	//Delay 1 second
				}
			}
			else
			{
				for (int Count = 0; !Re_Scan && Count < 3; Count++)
				{
					Router_PW = Update_Password;
					Re_Scan = await Connect_Target_Router();

					await Task.Delay(TimeSpan.FromSeconds(1.0));	//Delay 1 second
				}
			}

			return true;
		}




		public async Task<bool> Connect_To_Inv()
		{
			Settings.Log_Item_10 += "\nConnect_To_Inv()\n";
			Settings.Log_Shane += "-2";
			
			//Check: Is WiFi Enable ?
			if (!await Is_WiFi_Enabled())
			{
				await Set_WiFI_Enable(true);
			}
			

			//Display 4G warning
			if (Target_Router_SSID != "4G")
			{
				await Display_4G_Warning(false);
			}
			else
			{
				await Display_4G_Warning(false);
			}
			

			bool Re_Scan = false;
			// Same wait-on-Check_SSID loop as Connect_To_DC1, ending with false when the
			// "XXX_Try_Another_XXX" password value is set.
			do
			{
				if (Check_SSID)
				{
					Re_Scan = await Connect_Inv();

					if (!Re_Scan)
					{
						Check_SSID = false;
						Target_Update_SSID = Target_Inv_SSID;
						Settings.Log_Item_10 += "E7[Target_Update_SSID" + Target_Update_SSID + "]-";
									
						await Navigation.PushPopupAsync(new Modbusbutton3.WiFi_Password_Input());
					}

				}

				//Check: The password is incorret
				if (Update_Password == "XXX_Try_Another_XXX") return false;

				await Task.Delay(TimeSpan.FromSeconds(1.0));	//Delay 1 second

			} while (!Re_Scan);

			return true;
		}




		public async Task<bool> Wait_For_DC1_Connection()
		{
			//Display 4G warning
			await Display_4G_Warning(false);

			//Check: Is WiFi Enable ?
			if (!await Is_WiFi_Enabled())
			{
				await Set_WiFI_Enable(true);
			}

			bool Re_Scan = false;
			while (!Re_Scan)
			{
				if (Check_SSID)
				{
					Re_Scan = await Connect_DC1();
					Global.Debug_Msg_PW += "Check_SSID" + Re_Scan.ToString() + "\n";
					// The break leaves after the first attempt whatever its outcome; the loop
					// repeats only while Check_SSID stays false.
					break;
				}

				await Task.Delay(TimeSpan.FromSeconds(1.0));	//Delay 1 second
			}

			return true;
		}




		async Task<bool> Wait_For_Inv_Connection()
		{
			//Display 4G warning
			await Display_4G_Warning(false);

			//Check: Is WiFi Enable ?
			if (!await Is_WiFi_Enabled())
			{
				await Set_WiFI_Enable(true);
			}

			bool Re_Scan = false;
			while (!Re_Scan)
			{
				if (Check_SSID)
				{
					Re_Scan = await Connect_Inv();
					Global.Debug_Msg_PW += "Check_SSID" + Re_Scan.ToString() + "\n";
					// As in Wait_For_DC1_Connection, one attempt is made once the flag is set.
					break;
				}

				await Task.Delay(TimeSpan.FromSeconds(1.0));	//Delay 1 second
			}

			return true;
		}

	}
}
