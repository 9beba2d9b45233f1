using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Forms.Services;
using Newtonsoft.Json;
using XLabs.Enums;
using System.Text;
using Rg.Plugins.Popup.Extensions;
namespace Modbusbutton3
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class DC1_Change_Inverter : ContentPage
	{
		/// <summary>
		/// Shared sentinel reply; the WiFi loop tests for it by reference, so it matches only while
		/// no poll result has replaced it.
		/// </summary>
		Change_Inverter_Status Change_Inverter_Status_No_Result=new Change_Inverter_Status();
		public DC1_Change_Inverter ()
		{
			InitializeComponent ();
		}
		private async void Button_Click_Set_Inverter(object sender, EventArgs e)
		{
			loading.IsRunning = true;
			loading_text.IsVisible = true;
			loading_text.Text = Lang_Output[6];
			try
			{
				// Repeats until test_inverter returns 0 or a cloud switch is under way; each pass
				// opens the WiFi picker and checks every second whether it has closed.
				while (await test_inverter()!=0 && !Global.Switching_To_Cloud)
				{
					await DisplayAlert("", Lang_Display[0], "ok");
					WiFi_Control_Center.Scan_Target = 1;
					await Navigation.PushPopupAsync(new WiFi_Control_Center());
					while (WiFi_Control_Center.Is_Selecting_Device)
					{
						await Task.Delay(TimeSpan.FromSeconds(1));
					}
				}
				WiFi_Control_Center.Target_DC1_SSID = WiFi_Control_Center.Get_Current_Connected_SSID(1);
				byte c = 0;
				int inverter_id=0;
				string inverter_sn="";
				string wifi_pw = "";
				// 32 rows; exactly one current inverter must be ticked. Picker index 0 gives id 1.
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
				// Zero or several ticked rows are rejected before anything is sent.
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
							// The password is read only in WiFi mode; several ticked rows are
							// rejected below anyway.
							if (CheckBox_WiFi.IsChecked==true)
							{
								Entry entry = Stack_All_New_Inv_Section.FindByName<Entry>("Entry_New_Inv_PW_" + i);
								wifi_pw = entry.Text;
							}
						}
					}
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
							await PostRequest_Change_Inverter_RS485_Request(Global.DC1_IP,inverter_id,inverter_sn);
						}
						else if (CheckBox_WiFi.IsChecked == true)
						{
							// Not awaited, so the request goes out while the alert is still shown.
							DisplayAlert("", Lang_Display[10], "ok");
							await PostRequest_Change_Inverter_WiFi_Request(Global.DC1_IP, inverter_id, inverter_sn,wifi_pw);
						}
						//開始循環等待過程
						Change_Inverter_Status change_Inverter_Status = Change_Inverter_Status_No_Result;
						// res 2 means the change is still pending; both wait loops run only while
						// res is 2, so this forces the first pass.
						change_Inverter_Status.res = 2;
						int counter = 0;
						// RS485 gives up after 20 polls 3000 ms apart, so about 60 s.
						int count_of_waiting= 0; //因為程式過於快速，避免峰值
						if (CheckBox_rs485.IsChecked == true)
						{
							change_Inverter_Status = await PostRequest_Change_Inverter_Status(Global.DC1_IP, "Change_Status");
							while (change_Inverter_Status.res == 2)
							{
								count_of_waiting++;
								await Task.Delay(3000);
								change_Inverter_Status = await PostRequest_Change_Inverter_Status(Global.DC1_IP, "Change_Status");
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
							while (change_Inverter_Status.res == 2)
							{
								counter++;
								// .Wait() holds the calling thread for the second instead of
								// yielding.
								Task.Delay(1000).Wait();
								DateTime change_inverter_current_time = DateTime.Now;
								//每 30s重新跳轉一次
								int try_Success = 0;
								try
								{
									change_Inverter_Status = await PostRequest_Change_Inverter_Status(Global.DC1_IP, "Change_Status");
								}
								catch
								{
									try_Success = 1;
								}
								//等於0才有get result 要不然那些try毫無意義
								if (try_Success == 1)
								{
									change_Inverter_Status.res = 2;
									// With APP_Support_API29, a reconnect happens at most once per
									// 30-second window; otherwise every failed poll reconnects.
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
												// Raised only for the length of the reconnect
												// attempt.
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
								// Hours are left out of this sum; 2 min 15 s gives 2 * 60 + 15 =
								// 135, after which each pass checks the phone is still on the
								// gateway's network.
								if ((change_inverter_end_time - change_inverter_starttime).Minutes * 60 + (change_inverter_end_time - change_inverter_starttime).Seconds >= 135)
								{
									if (await test_inverter() != 0)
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
									loading.IsRunning = false;
									await DisplayAlert("", Lang_Display[11], "OK");
									return;
								}
								// Any status other than 2 ends polling and drops the slot tables.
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
						// Only codes 3, 4, 5, 6 and 19 show a message; any other final code ends
						// silently.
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
				loading.IsRunning = false;
				loading_text.IsVisible = false;
			}
		}
		/// <summary>
		/// JSON body for the gateway's CommonAPI on port 5278; a null id is serialised as null.
		/// </summary>
		private class app_connection_request
		{
			public string sn { get; set; }
			public int? id { get; set; }
			public string mode { get; set; }
			public byte pcode { get; set; }
		}
		/// <summary>
		/// Polls with pcode 3 and a null id; any network or JSON error returns a new default status
		/// instead of throwing.
		/// </summary>
		public async Task<Change_Inverter_Status> PostRequest_Change_Inverter_Status(string IP, string mode)
		{
			try
			{
				app_connection_request app_connection_request = new app_connection_request();
				app_connection_request.sn = WiFi_Control_Center.CurrentSN;
				app_connection_request.id = null;
				app_connection_request.pcode = 3;
				app_connection_request.mode = mode;
				string json = JsonConvert.SerializeObject(app_connection_request);
				var content = new StringContent(json, Encoding.UTF8, "application/json");
				string URL = "http://" + IP + ":5278/CommonAPI";
				var request = await new System.Net.Http.HttpClient().PostAsync(URL, content);
				string result = await request.Content.ReadAsStringAsync();
				try
				{
					Change_Inverter_Status change_Inverter_Status = JsonConvert.DeserializeObject<Change_Inverter_Status>(result);
					return change_Inverter_Status;
				}
				catch
				{
					return new Change_Inverter_Status();
				}
			}
			catch
			{
				return new Change_Inverter_Status();
			}
		}
		/// <summary>
		/// The request carries the gateway's CurrentSN; the sn argument goes only to debug output.
		/// Network or JSON errors reach the caller's catch.
		/// </summary>
		public async Task<Change_Inverter_Response> PostRequest_Change_Inverter_RS485_Request(string IP, int id, string sn)
		{
			app_connection_request app_connection_request = new app_connection_request();
			app_connection_request.sn = WiFi_Control_Center.CurrentSN;
			app_connection_request.id = id;
			app_connection_request.pcode = 6;
			app_connection_request.mode = "Change_Inverter";
			string json = JsonConvert.SerializeObject(app_connection_request);
			var content = new StringContent(json, Encoding.UTF8, "application/json");
			Debug.WriteLine(json);
			Debug.WriteLine(sn);
			string URL = "http://" + IP + ":5278/CommonAPI";
			var request = await new System.Net.Http.HttpClient().PostAsync(URL, content);
			string result = await request.Content.ReadAsStringAsync();
			Change_Inverter_Response Changed_Response = JsonConvert.DeserializeObject<Change_Inverter_Response>(result);
			Debug.WriteLine(result);
			return Changed_Response;
		}
		private class RS485_Info
		{
			public int lock_state;
		}
		/// <summary>
		/// First posts mode Change_Inverter_WiFi_1, then sends the configured protocol packet on
		/// channel 18. Opcode 41 becomes Code 30, 42 becomes 31; any other opcode is returned as is
		/// after one realtime-data send.
		/// </summary>
		public async Task<Change_Inverter_Response> PostRequest_Change_Inverter_WiFi_Request(string IP, int id, string sn, string password)
		{
			app_connection_request app_connection_request = new app_connection_request();
			app_connection_request.sn = WiFi_Control_Center.CurrentSN;
			app_connection_request.id = id;
			app_connection_request.pcode = 6;
			app_connection_request.mode = "Change_Inverter_WiFi_1";
			string json = JsonConvert.SerializeObject(app_connection_request);
			var content = new StringContent(json, Encoding.UTF8, "application/json");
			Debug.WriteLine(json);
			string URL = "http://" + IP + ":5278/CommonAPI";
			var request = await new System.Net.Http.HttpClient().PostAsync(URL, content);
			string result = await request.Content.ReadAsStringAsync();
			Debug.WriteLine(result);

			//先完成配置
			App_Protocol_Tool app_Protocol_Tool = new App_Protocol_Tool();
			app_Protocol_Tool.Reset_WiFi_Module_Password_IDCode_Station(sn, password, WiFi_Control_Center.CurrentSN, id, true);
			//拿到模圖封包
			byte[] byte_data = app_Protocol_Tool.Get_Change_Inverter_WiFi_Remote_Setting();
			Task_Buffer task_Buffer = new Task_Buffer();
			task_Buffer.Event_Buffer = new List<byte[]>();
			// Event_Buffer holds one packet, and every write sends index 0.
			task_Buffer.Task_Buffer_Num += 1;
			task_Buffer.Event_Buffer.Add(byte_data);
			Change_Inverter_Response response = new Change_Inverter_Response();
			while (true)
			{
				string buffer = "";
				try
				{
					await Global.api.WriteAsync(task_Buffer.Event_Buffer[0], 18);
				}
				catch
				{
					// Channel 18's queue slot is reset before the single retry; a second failure
					// propagates.
					Event_Buffer_Queue_Asynchronous.Remove(18);
					Event_Buffer_Queue_Asynchronous.TryAdd(18, new Task_Buffer());
					await Task.Delay(300);
					// Api_Call_Number is decremented but kept at or above 0.
					Global.Api_Call_Number -= 1;
					if (Global.Api_Call_Number < 0)
					{
						Global.Api_Call_Number = 0;
					}
					await Global.api.WriteAsync(task_Buffer.Event_Buffer[0], 18);
				}
				try
				{
					buffer = await Global.api.ReadAsync(18);
					Event_Buffer_Queue_Asynchronous.Remove(18);
					Event_Buffer_Queue_Asynchronous.TryAdd(18, new Task_Buffer());
					byte[] Response = EncodeUtils.HexToByte(buffer);
					byte Code = Global.AppProt.CheckOpcode(Response);
					response.Code = Code;
					//正常交互模式
					if (Code == 41)
					{
						response.Code = 30;
						break;
					}
					else if (Code == 42)
					{
						response.Code = 31;
						break;
					}
					else
					{
						// Waits 3 s, then repeats the realtime-data send until one attempt
						// completes without an exception.
						await Task.Delay(3000);
						int counter = 0;
						while (true)
						{
							try
							{
								await App_Protocol_Tool.PostRequest_Send_Realtime_Data(WiFi_Control_Center.CurrentIP, EncodeUtils.ByteToHex(Global.AppProt.GetRealTime(0)));
								counter += 1;
								if (Global.Api_Call_Number >= 1)
								{
									Global.Api_Call_Number -= 1;
								}
								if (counter >= 1)
								{
									break;
								}
							}
							catch
							{
								Event_Buffer_Queue_Asynchronous.Remove(18);
								Event_Buffer_Queue_Asynchronous.TryAdd(18, new Task_Buffer());
							}
						}
					}
				}
				catch
				{
					//從塊驗證策略中 init scale的時候傳送的心跳(狀態比較好)
					//網關配置成功通常會回應41 42
					await Task.Delay(300);
					await Global.api.WriteAsync(task_Buffer.Event_Buffer[0], 18);
					buffer = await Global.api.ReadAsync(18);
					Event_Buffer_Queue_Asynchronous.Remove(18);
					Event_Buffer_Queue_Asynchronous.TryAdd(18, new Task_Buffer());
					byte[] Response = EncodeUtils.HexToByte(buffer);
					byte Code = Global.AppProt.CheckOpcode(Response);
					response.Code = Code;
				}
				// Every path leaves here, so the outer loop body runs once.
				break;
			}
			return response;
		}
		/// <summary>
		/// Returns true whenever the reply parses as RS485_Info; lock_state is not checked. Network
		/// errors propagate.
		/// </summary>
		public async Task<bool> Try_Connect_To_WiFi_DC1(string CurrentIP)
		{
			string json = JsonConvert.SerializeObject(new
			{
				sn = "0000000000000000",
				id = 0,
				mode = "Read",
				pcode = 4
			});
			var content = new StringContent(json, Encoding.UTF8, "application/json");
			string URL = "http://" + CurrentIP + ":5278/CommonAPI";
			var request = await new System.Net.Http.HttpClient().PostAsync(URL, content);
			string result = await request.Content.ReadAsStringAsync();
			try
			{
				RS485_Info Info_Result = JsonConvert.DeserializeObject<RS485_Info>(result);
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
