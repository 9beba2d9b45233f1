// Members kept out of the build (listed in Modbusbutton3.csproj and README.md), moved here
// unchanged from the pieces of DC1_Change_Inverter named above each group.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Modbusbutton3
{
	public partial class DC1_Change_Inverter
	{

        // From DC1_Change_Inverter.Constructor.xaml.cs: another device's members (a CommonAPI on port 5278 of the gateway's IP, App_Protocol_Tool, Global.api, Task_Buffer, EncodeUtils), defined nowhere in this app; its callers use the DC1 requests of .Requests and .Change
		/// <summary>
		/// JSON body for the gateway's CommonAPI on port 5278; a null id is serialised as null.
		/// </summary>
		private class app_connection_request
		{
			/// <summary>
			/// Every sender in this file fills this from WiFi_Control_Center.CurrentSN, not from
			/// any serial number passed in by its caller.
			/// </summary>
			public string sn { get; set; }
			public int? id { get; set; }
			public string mode { get; set; }
			/// <summary>
			/// PostRequest_Change_Inverter_Status sends 3, and both change requests send 6.
			/// </summary>
			public byte pcode { get; set; }
		}
		/// <summary>
		/// Posts pcode 3 with the caller's mode and no id to port 5278 of the gateway at IP. Any
		/// failure, whether in the connection or in parsing the reply, yields an empty
		/// Change_Inverter_Status instead of an exception.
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
					// The inner catch covers a reply that is not valid JSON for
					// Change_Inverter_Status. The outer one covers the request itself, and both
					// return the same empty object.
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
		/// Sends pcode 6 with mode Change_Inverter and the chosen id. The sn argument only reaches
		/// the debug output, while the body carries CurrentSN. Unlike the status request, network
		/// and parse errors are not caught here and reach the caller.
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
		/// <summary>
		/// Shape that Try_Connect_To_WiFi_DC1 parses the Read reply into; only whether that parse
		/// succeeds is used there.
		/// </summary>
		private class RS485_Info
		{
			public int lock_state;
		}
		/// <summary>
		/// Works in two steps. First it posts pcode 6 with mode Change_Inverter_WiFi_1 and uses
		/// that reply only for debug output. Then it builds a remote-setting packet from sn,
		/// password, the gateway serial and id, and exchanges it through Global.api with key 18.
		/// The returned Code is 30 or 31 when the gateway answers opcode 41 or 42, and otherwise
		/// the raw opcode.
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
			// Called on the same tool instance before the packet is fetched, so the packet is
			// taken after this configuration step.
			app_Protocol_Tool.Reset_WiFi_Module_Password_IDCode_Station(sn, password, WiFi_Control_Center.CurrentSN, id, true);
			//拿到模圖封包
			byte[] byte_data = app_Protocol_Tool.Get_Change_Inverter_WiFi_Remote_Setting();
			// The buffer holds only this one packet, and every write below sends Event_Buffer[0].
			Task_Buffer task_Buffer = new Task_Buffer();
			task_Buffer.Event_Buffer = new List<byte[]>();
			task_Buffer.Task_Buffer_Num += 1;
			task_Buffer.Event_Buffer.Add(byte_data);
			Change_Inverter_Response response = new Change_Inverter_Response();
			// Runs a single pass, because every path ends in a break; the loop only groups the
			// exits.
			while (true)
			{
				string buffer = "";
				try
				{
					await Global.api.WriteAsync(task_Buffer.Event_Buffer[0], 18);
				}
				catch
				{
					// When the write fails, the queue entry for key 18 is replaced with a fresh
					// Task_Buffer and Global.Api_Call_Number is lowered, not below zero. One retry
					// follows, and if that retry fails the exception leaves the method.
					Event_Buffer_Queue_Asynchronous.Remove(18);
					Event_Buffer_Queue_Asynchronous.TryAdd(18, new Task_Buffer());
					await Task.Delay(300);
					Global.Api_Call_Number -= 1;
					if (Global.Api_Call_Number < 0)
					{
						Global.Api_Call_Number = 0;
					}
					await Global.api.WriteAsync(task_Buffer.Event_Buffer[0], 18);
				}
				try
				{
					// After a successful read, the entry for key 18 is again replaced with an
					// empty Task_Buffer.
					buffer = await Global.api.ReadAsync(18);
					Event_Buffer_Queue_Asynchronous.Remove(18);
					Event_Buffer_Queue_Asynchronous.TryAdd(18, new Task_Buffer());
					byte[] Response = EncodeUtils.HexToByte(buffer);
					byte Code = Global.AppProt.CheckOpcode(Response);
					response.Code = Code;
					//正常交互模式
					if (Code == 41)
					{
						// Example: opcode 41 is reported to the caller as 30 and opcode 42 as 31,
						// and either ends the loop at once.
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
						// For any other opcode, waits 3 s and then sends the packet built by
						// GetRealTime(0) to the current IP; response.Code keeps the raw opcode.
						await Task.Delay(3000);
						int counter = 0;
						// Leaves after the first send that does not throw, because counter reaches
						// 1 on that pass. A throw resets the entry for key 18 and tries again,
						// with no limit on attempts.
						while (true)
						{
							try
							{
								await App_Protocol_Tool.PostRequest_Send_Realtime_Data(WiFi_Control_Center.CurrentIP, EncodeUtils.ByteToHex(Global.AppProt.GetRealTime(0)));
								counter += 1;
								// Api_Call_Number is lowered only while it is at least 1, so it
								// stays at zero or above.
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
					// If the read or its decoding throws, waits 300 ms and repeats the write and
					// the read once, with no guard. The opcode from that attempt is returned raw,
					// without the 41/42 mapping.
					await Global.api.WriteAsync(task_Buffer.Event_Buffer[0], 18);
					buffer = await Global.api.ReadAsync(18);
					Event_Buffer_Queue_Asynchronous.Remove(18);
					Event_Buffer_Queue_Asynchronous.TryAdd(18, new Task_Buffer());
					byte[] Response = EncodeUtils.HexToByte(buffer);
					byte Code = Global.AppProt.CheckOpcode(Response);
					response.Code = Code;
				}
				break;
			}
			return response;
		}
		/// <summary>
		/// Probes the gateway by posting a Read request with pcode 4 and id 0, and returns true
		/// when the reply parses as RS485_Info. A failed POST is not caught and reaches the caller.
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
				// The result depends only on whether the parse throws; the parsed value is not
				// inspected.
				RS485_Info Info_Result = JsonConvert.DeserializeObject<RS485_Info>(result);
				return true;
			}
			catch
			{
				return false;
			}
		}

        // From DC1_Change_Inverter.Requests.xaml.cs: a copy of app_connection_request (built from .UI) and get_Search_Inverter, a copy of get_Search_New_Inverter
        public class app_connection_request
        {
            /// <summary>
            /// This request carries only a url tag and a request string. Both search methods below
            /// send url app_con_req with the caller's mode as request.
            /// </summary>
            public string url { get; set; }
            public string request { get; set; }

        }
  //=============================================
        //　スレーブ検索リクエスト取得 処理
        //　関数名　 　 　：　get_Search_Inverter()
        //　引　数　 　 　：　
        //　返り値　　　　：　スレーブ検索リクエスト
        //　呼び出し元　　：　スレーブ検索リクエスト　表示ボタン　
        //=============================================
        public async Task<Search_New_Inverter_Request> get_Search_Inverter(string mode, string URL = Program.CurrentSettings.localhost)
        {
            try
            {
                string json = await Task.Run(() =>
                {
                    app_connection_request rclass = new app_connection_request
                    {
                        url = "app_con_req",
                        request = mode

                    };
                    return JsonConvert.SerializeObject(rclass);
                });

                var content = new StringContent(json, Encoding.UTF8, "application/json");

                HttpClient httpClient = new HttpClient();
                // A reply slower than 15 seconds makes PostAsync throw, which lands in the catch
                // and gives the no-result value.
                httpClient.Timeout = TimeSpan.FromSeconds(15);
                var result = await httpClient.PostAsync(URL, content);

                if (result.IsSuccessStatusCode)
                {
                    //読み出し最後のテキストマーカーが送られない対策。
                    await result.Content.ReadAsStringAsync();
                    // Deserialises the body into Search_New_Inverter_Request; a body that fails to
                    // parse throws into the catch below.
                    Search_New_Inverter_Request data = JsonConvert.DeserializeObject<Search_New_Inverter_Request>(result.Content.ReadAsStringAsync().Result);
                    return data;
                }
                else
                {
                    // A non-success status returns Search_New_Inverter_No_Result, the same value
                    // an exception gives.
                    return Search_New_Inverter_No_Result;
                }
            }
            catch (Exception e3)
            {
                return Search_New_Inverter_No_Result;
            }
        }

        // From DC1_Change_Inverter.Change.xaml.cs: Search_New_Inverter_RS485, a copy of get_Search_New_Inverter_RS485 (.Requests)
        /// <summary>
        /// Asks the device at URL for inverters found on the RS485 bus, passing mode as the request
        /// field. A non-success status or any thrown exception returns the fallback result, so
        /// callers never see an exception.
        /// </summary>
        public async Task<Search_New_Inverter_RS485_Result> Search_New_Inverter_RS485(string mode, string URL)
        {
            try
            {
                var app_connection_request = new app_connection_request
                {
                    url = "app_con_req",
                    request = mode
                };

                var json_string = await System.Threading.Tasks.Task.Run(() =>
                {
                    return JsonConvert.SerializeObject(app_connection_request);
                });

                var http = new StringContent(json_string, Encoding.UTF8, "application/json");
                // Uses the same 15-second limit as get_Search_Inverter.
                var httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
                {
                    var httpResponse = await httpClient.PostAsync(URL, http);
                    if (httpResponse.IsSuccessStatusCode)
                    {
                        // reading response
                        await httpResponse.Content.ReadAsStringAsync();

                        // get and Deserialize the response.
                        var deser = Newtonsoft.Json.JsonConvert.DeserializeObject
                            <Search_New_Inverter_RS485_Result>
                            (httpResponse.Content.ReadAsStringAsync().Result);
                        return deser;
                    }
                    else
                    {
                        return Search_New_Inverter_RS485_No_Result;
                    }
                }
            }
            catch (Exception e)
            {
                return Search_New_Inverter_RS485_No_Result;
            }

        }
	}
}
