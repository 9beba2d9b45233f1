/*
 * Runs a firmware upgrade for one selected inverter. It locks the controls, checks that the device
 * answers (offering the reconnection popup if not) and takes the first checked inverter row. It
 * then sends the upgrade settings and file, starts the upgrade and polls its status every two
 * seconds until a success or failure value ends the loop. Page fields hold the shared state:
 * reapeatask drives the loop, Set_ID_List and inv_id_burn_now pick the ID shown, and
 * update_status1 shows the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
	public partial class DC1_InverterFWupdate : ContentPage
	{
		async void Inverter_FW_Update(object sender, EventArgs e)
		{
			try {
				Download_invfw.IsEnabled = false;
				Type_picker.IsEnabled = false;
				Inv_fw_update.IsEnabled = false;
				Button_Multi_Upgrade.IsEnabled = false;
				// Resets all 32 per-inverter status rows before a new run so no result from an
				// earlier run stays visible.
				for (int i = 1; i <= 32; ++i) {
					StackStart.FindByName<StackLayout>(stack_update + i.ToString()).IsVisible = false;
					Label temp = StackStart.FindByName<Label>(update_status + i.ToString());
					temp.TextColor = Color.Brown;
					temp.Text = Lang_Output[10];
				}
				Global.updateflag = false;
				reapeatask = true;
				List<int> inverter_List = new List<int>();
				Set_ID_List = new List<string>();
				inv_id_burn_now = 0;
				// A nonzero result makes the user pick a device in the popup, and the loop waits
				// until the selection ends; the upgrade then carries on either way.
				if (await Inv_Alive_Check() != 0) {
					await DisplayAlert("", Lang_Display[0], "ok");
					update_activicy.IsVisible = false;
					loading_update.IsRunning = false;
					WiFi_Control_Center.Scan_Target = 1;
					await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
					while (WiFi_Control_Center.Is_Selecting_Device) {
						await Task.Delay(TimeSpan.FromSeconds(1));
					};
				}
				Global.Is_Connected_To_DC1 = true;
				update_activicy.IsVisible = true;
				loading_update.IsRunning = true;

				// Takes only the first checked row: both branches break, so Set_ID_List holds at
				// most one ID, and modelall_list is offset by one because rows are numbered from
				// 1.
				for (int i = 1; i < countcheck; ++i) {
					CheckBox tempcheckbox = StackStart.FindByName<CheckBox>(checkbox + i.ToString());
					Label templabel = StackStart.FindByName<Label>(invid + i.ToString());
					if (tempcheckbox.IsChecked == true) {
						string temp = templabel.Text;
						if (Set_ID_List.Contains(temp) == true) {
							break;
						} else {
							Set_ID_List.Add(temp);
						}
						model_temp = modelall_list[i - 1];
						break;
					}
				}
				string result;
				result = await Get_Inverter_Info();
				inv_data = JsonConvert.DeserializeObject<Inverter_Info>(result);

				string model = model_temp;
				// The version is read from fw1v at the position of the selected ID in id_list.
				// With no row checked, or an ID missing from id_list, this throws and the outer
				// catch shows failure.
				int firmvare_ver = inv_data.fw1v[inv_data.id_list.IndexOf(int.Parse(Set_ID_List[0]))];
				List<int> ids = Set_ID_List.Select(int.Parse).ToList();

				// The order matters: upgrade settings first, then the file through ModelCheck,
				// then the run command.
				result = await Inv_Upgrade_Set("inv_upgrade", model, firmvare_ver, ids);
				await ModelCheck(ByteArrayFile, "test.hex");
				result = await Inv_Upgrade_Run("inv_runupgrade");

				update_label1.IsVisible = true;
				update_status1.Text = Lang_Output[1];
				await Task.Delay(TimeSpan.FromSeconds(10));//重要

				int progress_count = 0;
				bool isDownStop = false;
				bool isPollFailed = false;
				// Starts the faked percentage that is shown while the device keeps reporting 5%.
				byte forcepercent = 5;
				while (reapeatask == true) {
					try {
						result = await Get_Upgrade_Status();
						update_status_data = JsonConvert.DeserializeObject<Status_Info>(result);
						if (update_status_data.status[inv_id_burn_now] == 3) {
							update_status1.TextColor = Color.Red;
							update_status1.Text = Lang_Output[11];
							reapeatask = false;
							break;
						}
						if (update_status_data.percent[0] == 5) {
							// progress_count is never reset, so the fifth poll reporting 5 in
							// total switches the display to forcepercent. Example: that poll shows
							// 6%, the next one showing 5 gives 7%, and the value stops at 80.
							if (++progress_count >= 5) {
								isDownStop = true;
								if (forcepercent < 80) {
									++forcepercent;
								}
							} else {
								isDownStop = false;
							}
						} else {
							isDownStop = false;
						}
						if (isDownStop == true) {
							update_status1.Text = ("ID : " + Set_ID_List[inv_id_burn_now] + "        " + forcepercent.ToString() + "%");
						} else {
							update_status1.Text = ("ID : " + Set_ID_List[inv_id_burn_now] + "        " + update_status_data.percent[0].ToString() + "%");
						}
						// Success needs status[0] equal to 2 together with progress 7, 8 or 11;
						// any other progress value keeps polling.
						if ((update_status_data.progress[0] == 7 && update_status_data.status[0] == 2) || (update_status_data.progress[0] == 8 && update_status_data.status[0] == 2) || (update_status_data.progress[0] == 11 && update_status_data.status[0] == 2)) {
							update_status1.TextColor = Color.Green;
							update_status1.Text = Lang_Output[12];
							reapeatask = false;
							break;
						}
						if (update_status_data.percent[0] == -2) {
							update_status1.TextColor = Color.Red;
							update_status1.Text = Lang_Output[11];
							reapeatask = false;
							break;
						}

						// A successful poll clears the failure flag, so only two failures in a row
						// end the loop.
						isPollFailed = false;
						await Task.Delay(TimeSpan.FromSeconds(2));//重要
					} catch (Exception ex) {
						await DisplayAlert("", Lang_Display[0], "ok");
						WiFi_Control_Center.Scan_Target = 1;
						await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
						while (WiFi_Control_Center.Is_Selecting_Device) {
							await Task.Delay(TimeSpan.FromSeconds(1));
						};
						// One more poll after the reconnection; a second failure in a row ends it.
						if (isPollFailed) {
							update_status1.TextColor = Color.Red;
							update_status1.Text = Lang_Output[11];
							reapeatask = false;
						}
						isPollFailed = true;
					}
				}
				// Reached after success or failure in the poll loop; it turns off the busy
				// indicator and unlocks the controls again.
				update_activicy.IsVisible = false;
				loading_update.IsRunning = false;
				Download_invfw.IsEnabled = true;
				Type_picker.IsEnabled = true;
				Inv_fw_update.IsEnabled = true;
				Button_Multi_Upgrade.IsEnabled = true;
			} catch (Exception ex) {
				await DisplayAlert("", Lang_Display[0], "ok");
				update_activicy.IsVisible = false;
				loading_update.IsRunning = false;
				WiFi_Control_Center.Scan_Target = 1;
				await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
				while (WiFi_Control_Center.Is_Selecting_Device) {
					await Task.Delay(TimeSpan.FromSeconds(1));
				};
				reapeatask = false;
				update_activicy.IsVisible = false;
				loading_update.IsRunning = false;
				update_status1.TextColor = Color.Red;
				update_status1.Text = Lang_Output[11];
				reapeatask = false;
				Download_invfw.IsEnabled = true;
				Type_picker.IsEnabled = true;
				Inv_fw_update.IsEnabled = true;
				Button_Multi_Upgrade.IsEnabled = true;
			}
		}
	}
}
