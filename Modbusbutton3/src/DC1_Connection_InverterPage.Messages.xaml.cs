/*
 * Defines the data classes for connection, password, RS485 and WiFi settings, registration, time
 * sync and cloud status, plus two methods that reset the WiFi part of the page. Their lowercase
 * public members would become JSON keys if serialized with Newtonsoft.Json, which the file
 * imports. Most ToString overrides flatten list members into comma-separated text. Reset_Btn_Close
 * leaves the twenty WiFi rows visible but disables their inputs. Reset_Btn_Fresh hides the whole
 * WiFi section, including headers, labels and every row.
 */
using System.Collections.Generic;
using Plugin.Geolocator;
using Modbusbutton3;



using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using Plugin.Connectivity;

using Newtonsoft.Json;
using System.Net.Http;
using ModernHttpClient;

using Plugin.Settings.Abstractions;
using Plugin.Settings;
namespace Modbusbutton3
{
	public partial class DC1_Connection_InverterPage : ContentPage
	{
        #region class
        /// <summary>
        /// Holds a url, a request string and a serial number together in one object.
        /// </summary>
        public class app_connection_request_autoid
        {
            public string url { set; get; }
            public string request { set; get; }
            public string sn_num { set; get; }
        }
        public class Retrofit_pw
        {
            public string password { set; get; }
        }
        /// <summary>
        /// The single res integer is the whole payload of this type.
        /// </summary>
        public class RES_Info
        {
            public int res { set; get; }

        }

        public class PW_Set
        {
            public string url { set; get; }
            public string pw { set; get; }
            /// <summary>
            /// Only the password appears in the text; url is left out.
            /// </summary>
            public override string ToString()
            {
                return " pw: " + pw;
            }
        }

		/// <summary>
		/// The sn, check_con, id, new_id and section lists sit side by side as separate members;
		/// the class itself does nothing to keep their lengths equal.
		/// </summary>
		public class Connection_Info_RS485_Set
		{
			public string url { set; get; }
			public List<string> sn { set; get; }
			public List<int> check_con { set; get; }
			public List<int> id { set; get; }
			public List<int> new_id { set; get; }
			public List<int> section { set; get; }
			/// <summary>
			/// The loop enumerates sn, so sn must be non-null before this is called; each serial
			/// gets a trailing comma, so ["A","B"] gives "A,B,".
			/// </summary>
			public override string ToString()
			{
				string sn_total = "";
				foreach (string i in sn)
				{
					sn_total = sn_total + i + ",";
				}
				return " sn: " + sn_total + "\n check_con: " + check_con + "\n id list: " + id + "\n section: " + section;
			}
		}
		public class Connection_Info_RS485_Set_Resp
		{
			public List<string> res { set; get; }
			/// <summary>
			/// res is joined without a trailing separator, so ["0","1"] gives " all RS485 res:
			/// 0,1".
			/// </summary>
			public override string ToString()
			{
				string res_total = "";
                res_total = string.Join(",", res);
				return " all RS485 res: " + res_total;
			}
		}
		public class RS485_Info
		{
			public List<string> sn { set; get; }
			public List<int> con_status { set; get; }
			public List<int> check_con { set; get; }
			public List<int> id { set; get; }
			/// <summary>
			/// Serials are built with a loop and keep a trailing comma, while the int lists use
			/// string.Join and do not. For sn ["A"], con_status [1], check_con [0] and id [3], the
			/// result is " sn: A,\n con_status: 1\n check_con: 0\n id: 3". None of the four lists
			/// may be null.
			/// </summary>
			public override string ToString()
			{
				string sn_total = "";
				string con_status_total = "";
				string check_con_total = "";
				string id_total = "";
				foreach (string i in sn)
				{
					sn_total = sn_total + i + ",";
				}
				con_status_total = string.Join(",", con_status);
				check_con_total = string.Join(",", check_con.ToArray());
				id_total = string.Join(",", id.ToArray());
				return " sn: " + sn_total + "\n con_status: " + con_status_total + "\n check_con: " + check_con_total + "\n id: " + id_total;
			}
		}
		/// <summary>
		/// Same shape as RS485_Info plus a per-device pw list.
		/// </summary>
		public class WiFi_Info
		{
			public List<string> sn { set; get; }
			public List<int> con_status { set; get; }
			public List<int> check_con { set; get; }
			public List<int> id { set; get; }
			public List<string> pw { set; get; }
			/// <summary>
			/// Every list, including pw, must be set before calling this, because each one is
			/// either enumerated or joined.
			/// </summary>
			public override string ToString()
			{
				string sn_total = "";
				string con_status_total = "";
				string check_con_total = "";
				string id_total = "";
				string pw_total = "";
				foreach (string i in sn)
				{
					sn_total = sn_total + i + ",";
				}
				con_status_total = string.Join(",", con_status);
				check_con_total = string.Join(",", check_con);
				id_total = string.Join(",", id);
				pw_total = string.Join(",", pw);
				return " sn: " + sn_total + "\n con_status: " + con_status_total + "\n check_con: " + check_con_total + "\n id: " + id_total + "\n pw: " + pw_total;
			}
		}
		/// <summary>
		/// WiFi counterpart of Connection_Info_RS485_Set, adding a pw list.
		/// </summary>
		public class Connection_Info_Wifi_Set
		{
			public string url { set; get; }
			public List<string> sn { set; get; }
			public List<int> check_con { set; get; }
			public List<int> id { set; get; }
			public List<int> new_id { set; get; }
			public List<int> section { set; get; }
			public List<string> pw { set; get; }
			public override string ToString()
			{
				string sn_total = "";
				foreach (string i in sn)
				{
					sn_total = sn_total + i + ",";
				}
				return " sn: " + sn_total + "\n check_con: " + check_con + "\n id list: " + id + "\n section: " + section + "\n password: " + pw;
			}
		}
		public class Connection_Info_Wifi_Set_Resp
		{
			public List<string> res { set; get; }
			public override string ToString()
			{
				string res_total = "";
				// For res ["1","0"] the loop yields "All res: 1,0," with a trailing comma.
				foreach (string i in res)
				{
					res_total = res_total + i + ",";
				}
				return "All res: " + res_total;
			}
		}
		public class WiFi_Info_Search
		{
			public List<string> sn { set; get; }
			public override string ToString()
			{
				string sn_tmp = "";
				return " sn: " + sn_tmp;
			}
		}
		#region register_and_time
		public class register_req
        {
            public string email { set; get; }
            public string pw { set; get; }
            public string plant_name { set; get; }
            public string country { set; get; }
            public string time_zone { set; get; }
            /// <summary>
            /// url is a public field with a fixed default, so Newtonsoft.Json would serialize it
            /// alongside the properties without the caller setting it.
            /// </summary>
            public string url = "dc1_user_reg";
        }

        public class Register_Info
        {
            public int ACTION { set; get; }
            public override string  ToString()
            {
                // ACTION is a single int, so the join has one element and yields just the number,
                // e.g. 3 becomes "3".
                return string.Join(",",ACTION);
            }
        }
        public class Time_Info_Set
        {
            public int time_rtc { set; get; }
            public int time_sync_enable { set; get; }
            /// <summary>
            /// Must be non-null when ToString runs, since the loop below enumerates it.
            /// </summary>
            public List<string> time_server_name { set; get; }
            public string time_zone { set; get; }
            public int time_period { set; get; }

            public override string ToString()
            {
                string time_server_name_total = "";
                foreach (string i in time_server_name)
                {
                    time_server_name_total = time_server_name_total + i + ",";
                }
                return " time_rtc: " + time_rtc + "\n time_sync_enable: " + time_sync_enable + "\n time_server_name list: " + time_server_name_total + "\n time_zone: " + time_zone + "\n time_peroid: " + time_period;
            }
            /// <summary>
            /// Fixed default value, like register_req.url.
            /// </summary>
            public string url = "time_setting_set";
        }
        #endregion

        #region cloud_info
        public class dc1_CheckCloudInfo
        {
            /// <summary>
            /// The only member is this fixed url, so an instance carries no other data.
            /// </summary>
            public string url = "CheckCloudInfo";
        }
        public class CheckCloudInfo_RES
        {
            public int reg_st { set; get; }
            public int fw_update_st { set; get; }
            public int cloud_on_st { set; get; }
            public int action { set; get; }
            public override string ToString()
            {
                // The pairs are concatenated with no separators, e.g. reg_st 1 and fw_update_st 0
                // give "reg_st:1fw_update_st:0…".
                string tmp = "reg_st:" + reg_st.ToString() + "fw_update_st:" + fw_update_st.ToString() + "cloud_on_st:" + cloud_on_st.ToString() + "action:" + action.ToString();
                return tmp;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Keeps the row controls on screen but read-only, hiding only the search, auto-ID and set
        /// controls.
        /// </summary>
        async void Reset_Btn_Close()
        {
            Btn_Search_WiFi.IsVisible = false;
            SL_Wifi_AutoID.IsVisible = false;
			Btn_set_WiFi.IsVisible = false;
			// Rows are numbered 1 to 20 and looked up in StackStart by name prefix plus index.
			// Each named control must exist with the cast type, otherwise the as-cast yields null
			// and setting the property throws.
			for (int i = 1; i <= 20; i++)
            {
                (StackStart.FindByName(Wifi_CheckBox_Name + i.ToString()) as CheckBox).IsEnabled = false;
                (StackStart.FindByName(Wifi_PW_Name + i.ToString()) as Entry).IsEnabled = false;
                (StackStart.FindByName(Wifi_ID_Name + i.ToString()) as Picker).IsEnabled = false;
                (StackStart.FindByName(Wifi_SECTION_Name + i.ToString()) as Picker).IsEnabled = false;
            }
             
            
            
        }
        /// <summary>
        /// Unlike Reset_Btn_Close, this hides the whole WiFi section, including its titles, column
        /// labels, the set button and the auto-ID area.
        /// </summary>
        async void Reset_Btn_Fresh()
        {
            SL_WiFi.IsVisible = false;
            Box_Title_WiFi_Up.IsVisible = false;
            Title_WiFi.IsVisible = false;
            Btn_Search_WiFi.IsVisible = false;
			Btn_set_WiFi.IsVisible = false;
			Box_Title_WiFi_Down.IsVisible = false;
			Wifi_Label_ID.IsVisible = false;
			Wifi_Label_SN.IsVisible = false;
			Wifi_Label_PW.IsVisible = false;
            Wifi_Label_SetID.IsVisible = false;
            SL_Wifi_AutoID.IsVisible = false;
            Wifi_Label_Session.IsVisible = false;
            // Every control of each of the 20 rows is hidden, container first. The same name
            // lookup rule applies here: a missing or differently typed control makes the line
            // throw.
            for (int i = 1; i <= 20; i++)
            {
                (StackStart.FindByName(Wifi_Stack_Name + i.ToString()) as StackLayout).IsVisible = false;
                (StackStart.FindByName(Wifi_Label_Name + i.ToString()) as Label).IsVisible = false;
                (StackStart.FindByName(Wifi_CheckBox_Name + i.ToString()) as CheckBox).IsVisible = false;
                (StackStart.FindByName(Wifi_SN_Name + i.ToString()) as Label).IsVisible = false;
                (StackStart.FindByName(Wifi_PW_Name + i.ToString()) as Entry).IsVisible = false;
                (StackStart.FindByName(Wifi_ID_Name + i.ToString()) as Picker).IsVisible = false;
                (StackStart.FindByName(Wifi_SECTION_Name + i.ToString()) as Picker).IsVisible = false;
            }
            
        }

        
    }
}
