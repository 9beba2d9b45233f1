/*
 * Runs a page that swaps the inverter linked to a DC1 unit. The click handler first makes sure the
 * phone can reach the device, then reads exactly one current inverter ID and one new inverter
 * serial from two sets of 32 row controls. It starts the change over RS485 or WiFi and polls the
 * change status until its code leaves 2: every 3 s for up to 60 s on RS485, or every second for up
 * to 700 s on WiFi, where a failed poll can trigger a reconnect to the DC1 network. The final code
 * chooses the alert that is shown. The constructor must fill the text arrays before the handler
 * indexes them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Forms.Services;
using Newtonsoft.Json;
using System.Text;
using Rg.Plugins.Popup.Extensions;
namespace Modbusbutton3
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class DC1_Change_Inverter : ContentPage
	{
		/// <summary>
		/// Shared no-result status object. The polling loop starts from this same instance and
		/// compares later answers against it by reference, so setting res on the local variable at
		/// first also changes this field.
		/// </summary>
		Change_Inverter_Status Change_Inverter_Status_No_Result=new Change_Inverter_Status();
		public DC1_Change_Inverter ()
		{
			InitializeComponent ();
			// Fills Lang_Output and Lang_Display from the English tables, because the handler
			// reads fixed indexes from both, such as Lang_Output[6] and Lang_Display[0..12].
			FunctionTable.CopyString(Lang_EN, ref Lang_Output);
			FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
		}
		private async void Button_Click_Set_Inverter(object sender, EventArgs e)
		{
			loading.IsRunning = true;
			loading_text.IsVisible = true;
			loading_text.Text = Lang_Output[6];
			try
			{
				// Repeats until the RS485 device check returns 0, unless the app is switching to
				// cloud. Each failure asks the user to pick a device in the WiFi popup and waits
				// in 1 s steps until the selection ends.
				while (await Check_Device_Number_RS485()!=0 && !Global.Switching_To_Cloud)
				{
					await DisplayAlert("", Lang_Display[0], "ok");
					WiFi_Control_Center.Scan_Target = 1;
					await Navigation.PushPopupAsync(new WiFi_Control_Center());
					while (WiFi_Control_Center.Is_Selecting_Device)
					{
						await Task.Delay(TimeSpan.FromSeconds(1));
					}
				}
				// Records the SSID of the network the phone is on once the device has been
				// reached.
				WiFi_Control_Center.Target_DC1_SSID = WiFi_Control_Center.Get_Current_Connected_SSID(1);
				byte c = 0;
				int inverter_id=0;
				string inverter_sn="";
				string wifi_pw = "";
				// c counts the ticked rows among 32. inverter_id is the picker index plus one, so
				// index 0 becomes ID 1.
				for (int i = 1; i <= 32; i++)
				{
					CheckBox checkbox=Stack_All_Cur_Inv_Section.FindByName<CheckBox>("CheckBox_Cur_Inv_"+ i);
					if (checkbox.IsChecked==true )
					{
						Picker picker = Stack_All_Cur_Inv_Section.FindByName<Picker>("Picker_Cur_Inv_ID_" + i);
						inverter_id = picker.SelectedIndex + 1;
						c++;
					}
				}
				// Exactly one current inverter must be ticked. Zero or two ticks show the same
				// alert and end the handler.
				if (c==0 || c > 1)
				{
					//只能勾選一台智能轉換器
					await DisplayAlert("", Lang_Display[5], "ok");
					return;
				}
				else
				{
					c = 0;
					for (int i=1;i<=32;i++)
					{
						CheckBox checkbox = Stack_All_New_Inv_Section.FindByName<CheckBox>("CheckBox_New_Inv_" + i);
						if (checkbox.IsChecked==true)
						{
							Label label=Stack_All_New_Inv_Section.FindByName<Label>("Label_New_Inv_SN_" + i);
							inverter_sn = label.Text;
							c++;
							// A WiFi password is read only in WiFi mode, and only from the ticked
							// new-inverter row.
							if (CheckBox_WiFi.IsChecked==true)
							{
								Entry entry = Stack_All_New_Inv_Section.FindByName<Entry>("Entry_New_Inv_PW_" + i);
								wifi_pw = entry.Text;
							}
						}
					}
					// The same one-tick rule is applied to the new-inverter rows before any change
					// command is sent.
					if (c==0||c>1)
					{
						//請先搜尋智能轉換器
						await DisplayAlert("", Lang_Display[5], "ok");
						return;
					}
					else
					{
						//可進行掃描
						if (CheckBox_rs485.IsChecked == true)
						{
							await Change_Inverter_RS485(inverter_id, inverter_sn, Global.DC1_IP);
						}
						else if (CheckBox_WiFi.IsChecked == true)
						{
							DisplayAlert("", Lang_Display[10], "ok");
							await Change_Inverter_WiFi(inverter_id, inverter_sn, wifi_pw, Global.DC1_IP);
						}
						//開始循環等待過程
						Change_Inverter_Status change_Inverter_Status = Change_Inverter_Status_No_Result;
						change_Inverter_Status.res = 2;
						int counter = 0;
						int count_of_waiting= 0; //因為程式過於快速，避免峰值
						if (CheckBox_rs485.IsChecked == true)
						{
							change_Inverter_Status = await get_Change_Inverter_Status("Change_Status", Global.DC1_IP);
							while (change_Inverter_Status.res == 2)
							{
								// Each pass waits 3 s. At the 20th pass, about 60 s in, the
								// handler gives up with the timeout alert while the code is still
								// 2.
								count_of_waiting++;
								await Task.Delay(3000);
								change_Inverter_Status = await get_Change_Inverter_Status("Change_Status", Global.DC1_IP);
								//等待60秒，count_of_waiting*3000
								if (count_of_waiting == 20)
								{
									loading.IsRunning = false;
									await DisplayAlert("", Lang_Display[11], "OK");
									return;
								}
							}
						}
						else if (CheckBox_WiFi.IsChecked == true)
						{
							//每30s檢查一次
							DateTime change_inverter_starttime = DateTime.Now;
							double timethresold = 0;
							// Window start times in seconds, from 0 to 780 in steps of 30.
							// Checked_List has a matching flag for each window, so a reconnect is
							// tried at most once per 30 s window.
							List<int> Divied_Time_List = new List<int>();
							Divied_Time_List.Add(0);
							Divied_Time_List.Add(30);
							Divied_Time_List.Add(60);
							Divied_Time_List.Add(90);
							Divied_Time_List.Add(120);
							Divied_Time_List.Add(150);
							Divied_Time_List.Add(180);
							Divied_Time_List.Add(210);
							Divied_Time_List.Add(240);
							Divied_Time_List.Add(270);
							Divied_Time_List.Add(300);
							Divied_Time_List.Add(330);
							Divied_Time_List.Add(360);
							Divied_Time_List.Add(390);
							Divied_Time_List.Add(420);
							Divied_Time_List.Add(450);
							Divied_Time_List.Add(480);
							Divied_Time_List.Add(510);
							Divied_Time_List.Add(540);
							Divied_Time_List.Add(570);
							Divied_Time_List.Add(600);
							Divied_Time_List.Add(630);
							Divied_Time_List.Add(660);
							Divied_Time_List.Add(690);
							Divied_Time_List.Add(720);
							Divied_Time_List.Add(750);
							Divied_Time_List.Add(780);
							List<int> Checked_List = new List<int>();
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							Checked_List.Add(0);
							// counter is only incremented. The loop's limits come from wall-clock
							// elapsed time.
							while (change_Inverter_Status.res == 2)
							{
								counter++;
								// The second's wait yields the UI thread, as the RS485 loop's does.
								await Task.Delay(1000);
								DateTime change_inverter_current_time = DateTime.Now;
								//每 30s重新跳轉一次
								int try_Success = 0;
								// A thrown poll sets try_Success to 1, which leads to the
								// reconnect step below instead of ending the handler.
								try
								{
									change_Inverter_Status = await get_Change_Inverter_Status("Change_Status", Global.DC1_IP);
								}
								catch
								{
									try_Success = 1;
								}
								//等於0才有get result 要不然那些try毫無意義
								if (try_Success == 1)
								{
									change_Inverter_Status.res = 2;
									// With APP_Support_API29 the elapsed seconds select a window.
									// For example, 47 s satisfies 30 <= 47 < 60, which is j = 1:
									// the first failure there reconnects and sets Checked_List[1],
									// and later failures within that window do nothing.
									if (APP_Support_API29)
									{
										timethresold = (change_inverter_current_time - change_inverter_starttime).TotalSeconds;
										for (int j = 0; j < Divied_Time_List.Count; j++)
										{
											//如果超過該時間且check過了，則不需要在重跳轉
											//timethresold=0,time_list[0]=0,time_list[1]=30,checked_list[0]=0
											if (timethresold >= Divied_Time_List[j] && timethresold < Divied_Time_List[j + 1] && Checked_List[j] == 0)
											{
												Checked_List[j] = 1;
												Global.RequestNetwork_Is_Working = true;
												WiFi_Control_Center wifi_Control_Center = new WiFi_Control_Center();
												await wifi_Control_Center.Wait_For_DC1_Connection();
												Global.RequestNetwork_Is_Working = false;
											}
										}
									}
									else
									{
										//API OLD直接跳轉即能獲得回應
										Global.RequestNetwork_Is_Working = true;
										// Without APP_Support_API29, every failed poll reconnects
										// straight away, with no window limit.
										WiFi_Control_Center wifi_Control_Center = new WiFi_Control_Center();
										await wifi_Control_Center.Wait_For_DC1_Connection();
										Global.RequestNetwork_Is_Working = false;
									}
								}
								// A poll that returns the shared no-result object is handled like
								// a thrown poll: res is forced back to 2 and the same reconnect
								// rules apply.
								if (change_Inverter_Status == Change_Inverter_Status_No_Result)
								{
									change_Inverter_Status.res = 2;
									if (APP_Support_API29)
									{
										timethresold = (change_inverter_current_time - change_inverter_starttime).TotalSeconds;
										for (int j = 0; j < Divied_Time_List.Count; j++)
										{
											//如果超過該時間且check過了，則不需要在重跳轉
											//timethresold=0,time_list[0]=0,time_list[1]=30,checked_list[0]=0
											if (timethresold >= Divied_Time_List[j] && timethresold < Divied_Time_List[j + 1] && Checked_List[j] == 0)
											{
												Checked_List[j] = 1;
												Global.RequestNetwork_Is_Working = true;
												WiFi_Control_Center wifi_Control_Center = new WiFi_Control_Center();
												await wifi_Control_Center.Wait_For_DC1_Connection();
												Global.RequestNetwork_Is_Working = false;
											}
										}
									}
									else
									{
										//API OLD直接跳轉即能獲得回應
										Global.RequestNetwork_Is_Working = true;
										WiFi_Control_Center wifi_Control_Center = new WiFi_Control_Center();
										await wifi_Control_Center.Wait_For_DC1_Connection();
										Global.RequestNetwork_Is_Working = false;
									}
								}
								DateTime change_inverter_end_time = DateTime.Now;
								// Elapsed time is taken as Minutes times 60 plus Seconds. For
								// example, 2 min 15 s gives 135. From that point, each pass in
								// which the RS485 check fails sends the user back to the device
								// picker.
								if ((change_inverter_end_time - change_inverter_starttime).Minutes * 60 + (change_inverter_end_time - change_inverter_starttime).Seconds >= 135)
								{
									if (await Check_Device_Number_RS485() != 0)
									{
										//請改回您原來的ssid
										await DisplayAlert("", Lang_Display[0], "ok");
										WiFi_Control_Center.Scan_Target = 1;
										await Navigation.PushPopupAsync(new WiFi_Control_Center());
										while (WiFi_Control_Center.Is_Selecting_Device)
										{
											await Task.Delay(TimeSpan.FromSeconds(1));
										}
									}
								}
								//700s後
								if ((change_inverter_end_time - change_inverter_starttime).Minutes * 60 + (change_inverter_end_time - change_inverter_starttime).Seconds >= 700)
								{
									// At 700 s or more the change is abandoned with the timeout
									// alert.
									loading.IsRunning = false;
									await DisplayAlert("", Lang_Display[11], "OK");
									return;
								}
								// Any code other than 2 ends polling. The window lists are
								// released before breaking out.
								if (change_Inverter_Status.res == 2)
								{
									continue;
								}
								else
								{
									Divied_Time_List = null;
									Checked_List = null;
									break;
								}
							}
						}
						// Only codes 3, 4, 5, 6 and 19 show a result message (Lang_Display 6, 7,
						// 8, 9 and 12). Any other final code ends silently.
						switch (change_Inverter_Status.res)
						{
							case 3:
								await DisplayAlert("", Lang_Display[6], "ok");
								break;
							case 4:
								await DisplayAlert("", Lang_Display[7], "ok");
								break;
							case 5:
								await DisplayAlert("", Lang_Display[8], "ok");
								break;
							case 6:
								await DisplayAlert("", Lang_Display[9], "ok");
								break;
							case 19:
								await DisplayAlert("", Lang_Display[12], "ok");
								break;
						}
						change_Inverter_Status = null;
					}
				}
				loading.IsRunning = false;
				loading_text.IsVisible = false;
			}
			catch
			{
				// Any exception in the whole flow only stops the busy indicator and hides its
				// text. No alert is shown.
				loading.IsRunning = false;
				loading_text.IsVisible = false;
			}
		}
	}
}
