// Members of DC1_Connection_InverterPage kept out of the build (listed in Modbusbutton3.csproj and
// README.md): second copies of nested classes that another piece holds in the form that is built,
// moved here unchanged from the pieces named above each group.
using System.Collections.Generic;

namespace Modbusbutton3
{
	public partial class DC1_Connection_InverterPage
	{

        // From DC1_Connection_InverterPage.Messages.xaml.cs: copies of the classes built from DC1_Connection_InverterPage.Requests.cs, .RetrofitMode and DC1_Connection_InverterPage.TimeInfo.xaml.cs
        public class retrofit_connection_request
        {
            public string url { set; get; }
        }
        public class app_connection_request
        {
            public string url { set; get; }
            public string request { set; get; }
        }
        public class response
        {
            public List<int> res { set; get; }
            public override string ToString()
            {
                string tmp = "";
                // res must not be null, because string.Join throws ArgumentNullException on a null
                // sequence. An empty list gives "all res: ".
                tmp = string.Join(",", res);
                return "all res: " + tmp;
            }
        }
        public class Block_Set
        {
			public string url { set; get; }
			public string block { set; get; }
		}
        public class Time_Info_Get
        {
            public string url { set; get; }
        }
        public class Time_Info
        {
            public int time_rtc { set; get; }
            public int time_sync_enable { set; get; }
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
                return " time_rtc: " + time_rtc + "\n time_sync_enable: " + time_sync_enable + "\n time_server_name list: " + time_server_name_total + "\n time_zone: "+time_zone+"\n time_peroid: "+time_period;
            }
        }
        public class Time_Info_Set_Res
        {
            public int time_rtc { set; get; }
            public int time_sync_enable { set; get; }
            public int time_server_name { set; get; }
            public int time_zone { set; get; }
            public int time_period { set; get; }
            public override string ToString()
            {
                return " time_rtc: " + time_rtc + "\n time_sync_enable: " + time_sync_enable + "\n time_server_name list: " + time_server_name + "\n time_zone: "+ time_zone+"\n time_peroid: " + time_period;
            }
        }
        public class app_set_request_status
        {
            public string url { set; get; }
        }
        public class Get_SyncTime_Status
        {
            public List<int> id { set; get; }
            public List<int> status { set; get; }
            public int complete { set; get; }
        }

        // From DC1_Connection_InverterPage.TimeInfo.xaml.cs: a copy of Time_Info_Set, built from DC1_Connection_InverterPage.Messages.xaml.cs (its url defaults to time_setting_set)
        public class Time_Info_Set
        {
          public string url { get; set; }
          public int time_rtc { get; set; }
          public int time_sync_enable { get; set; }
          public List<string> time_server_name { get; set; }
          public string time_zone { get; set; }
          public int time_period { get; set; }
        }

        // From DC1_Connection_InverterPage.SetRS485.xaml.cs: array forms of the classes built from .Requests.cs and .Messages (the code uses their List members: Count, Contains, RemoveAt)
        public class Connection_Info_RS485_Set_Resp
        {
            public byte[] res { get; set; }
        }
        public class response
        {
            public byte[] res { get; set; }
        }
        /// <summary>
        /// The arrays run in parallel, and each index is one unit slot.
        /// </summary>
        public class RS485_Info
        {
            public byte[] id { get; set; }
            public string[] sn { get; set; }
            public int[] rssi { get; set; }
            public byte[] con_status { get; set; }
            public byte[] protect_flag { get; set; }
            public int[] mode { get; set; }
            public int[] section_cur_num { get; set; }
            public int[] section_should_num { get; set; }
            public int[] check_con { get; set; }
        }
        public class WiFi_Info
        {
            public int mode { get; set; }
            public int[] id { get; set; }
            public string[] sn { get; set; }
            public int[] rssi { get; set; }
        }

        // From DC1_Connection_InverterPage.Search485.xaml.cs: a copy of app_connection_request_autoid, built from .Messages
		private class app_connection_request_autoid
		{
			public string url { set; get; }
			public string request { set; get; }
			public string sn_num { set; get; }
		}
	}
}
