/*
 * Handles a firmware type chosen from the picker. After the user confirms, it does one of three
 * things: opens Wi‑Fi device selection if the internet check fails, refuses if an update is
 * already running, or runs a firmware check and then a CRC check. The status text, spinner and
 * buttons are set to match the outcome. Global.updating is set before the checks and cleared when
 * they finish.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;


namespace Modbusbutton3
{
	public partial class DC1_InverterFWupdate : ContentPage
	{
		async void Type_picker_Changed(object sender, EventArgs e)
		{

			try
			{
				// -1 means nothing is selected, so the resets to -1 below end here if they raise
				// this handler again.
				if (Type_picker.SelectedIndex != -1)
				{
					if (await this.DisplayAlert("", Lang_Output[8], 
							Lang_Output[15], Lang_Output[16]) == true)
					{
						// Any nonzero result counts as failure. The code polls once per second
						// until the popup finishes selecting, then clears the choice.
						if (await Internet_Check() != 0)
						{
							await DisplayAlert("", Lang_Display[2], "ok");
							WiFi_Control_Center.Scan_Target = 4;
							await this.Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
							while (WiFi_Control_Center.Is_Selecting_Device)
							{
								await Task.Delay(TimeSpan.FromSeconds(1));
							}
							Type_picker.SelectedIndex = -1;
						}
						else if (Global.updating == true)
						{
							await DisplayAlert("", lang.Lang_Display[4], lang.Lang_Display[2]);
						}
						else
						{
							Inv_fw_update.IsEnabled = false;
							Button_Multi_Upgrade.IsEnabled = false;
							Download_invfw.IsEnabled = false;
							download_status.TextColor = Color.Blue;
							download_status.Text = Lang_Output[2];
							download_activity.IsVisible = true;
							loading_download.IsRunning = true;
							FV.Text = "";

							Global.updating = true;
							if (await TypeFW_Check() == 0)
							{
								// Version text, e.g. SV values 3 and 12 give "3.12".
								FV.Text = myHexInfo.SV[0] + "." + myHexInfo.SV[1];
								if (await CRC_Check() == 0) //CalcuHex
								{
									download_status.TextColor = Color.Green;
									download_status.Text = Lang_Output[13];
									Global.updating = false;
									download_activity.IsVisible = false;
									loading_download.IsRunning = false;
									Inv_fw_update.IsEnabled = true;
									Button_Multi_Upgrade.IsEnabled = true;
								}
								else
								{
									download_status.TextColor = Color.Red;
									download_status.Text = "CalcuHex" + Lang_Output[11];
									Global.updating = false;
									Inv_fw_update.IsEnabled = false;
									Button_Multi_Upgrade.IsEnabled = false;
									download_activity.IsVisible = false;
									loading_download.IsRunning = false;
								}
							}
							else
							{
								download_status.TextColor = Color.Red;
								download_status.Text = "ProcessHex" + Lang_Output[11];
								Global.updating = false;
								download_activity.IsVisible = false;
								loading_download.IsRunning = false;
							}
							// Re-enabled on both outcomes so the download can be retried.
							Download_invfw.IsEnabled = true;
						}
					}
					else
					{
						Type_picker.SelectedIndex = -1;
					}
				}
			}
			catch
			{
				Type_picker.SelectedIndex = -1;
			}

		}

	}
}
