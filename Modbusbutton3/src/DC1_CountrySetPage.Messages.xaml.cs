/*
 * Nested message classes carry requests and replies for the page, and GetMTDEMMax reads one Modbus
 * register and compares it to a threshold. Request classes hold their fixed url and request values
 * as initialised public fields next to the settable data, and reply classes override ToString to
 * give readable text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Modbusbutton3
{
	public partial class DC1_CountrySetPage : ContentPage
	{
		public class RES_Info
		{
			public int ACTION { get; set; }
			/// <summary>
			/// String.Join with a single int gives just that number, so an ACTION of 5 becomes "5".
			/// </summary>
			public override string ToString()
			{
				return String.Join(",", ACTION);
			}
		}

		public class register_req
		{
			public string email { get; set; }
			public string pw { get; set; }
			public string plant_name { get; set; }
			public string country { get; set; }
			public string time_zone { get; set; }
			/// <summary>
			/// This is an initialised field rather than a property, so each new instance already
			/// carries this value.
			/// </summary>
			public string url = "dc1_user_reg";
		}

		public class grid_get_data
		{
			public List<int> index { get; set; }
			public List<int> id { get; set; }
			public string url = "grid_setting_get";
			public string request = "grid_index";

		}

		public class grid_get_res
		{
			public List<int> res { get; set; }

			public override string ToString()
			{
				string all_res = "";
				// If res is null, String.Join throws an ArgumentNullException instead of returning
				// empty text.
				all_res = String.Join(",", res);
				string content = "all grid get res:" + all_res;
				return content;
			}

		}

		public class Model_Info
		{
			public List<string> model { get; set; }
			public List<int> id_list { get; set; }
			public List<int> type { get; set; }

			public override string ToString()
			{
				string all_information = "";
				string all_id = "";
				// Each model name is followed by a comma, so a trailing comma stays, while the ids
				// joined below have none: a model list of ["A","B"] gives "A,B,".
				foreach (var item in model)
				{
					all_information += item + ",";
				}
				all_id = String.Join(",", id_list);
				string content = " all_model: " + all_information + "\n" + "id: " + all_id;
				return content;
			}
		}

		public class grid_get_request
		{
			public string request { get; set; }
			public string url = "gird_setting_get";
		}

		public class grid_set
		{
			public List<int> grid_index { get; set; }
			public List<int> value { get; set; }
			public List<int> id { get; set; }
			public override string ToString()
			{
				string all_index = "";
				string all_value = "";
				string all_id = "";
				// All three loops add a comma after every item, so the lists [1,2], [5,6] and
				// [7,8] print as "1,2,", "5,6," and "7,8,". Any null list throws a
				// NullReferenceException.
				foreach (var item in grid_index)
				{
					all_index += item.ToString() + ",";
				}
				foreach (var item in value)
				{
					all_value += item.ToString() + ",";
				}
				foreach (var item in id)
				{
					all_id += item.ToString() + ",";
				}
				string content = " all_grid_index: " + all_index + "\n"
					+ " all_value: " + all_value + "\n"
					+ "  all_id: " + all_id;
				return content;
			}
			public string url = "gird_setting_set";
			public string request = "grid_index";
		}

		public class grid_set_status_res
		{
			public List<int> res { get; set; }
			public int action { get; set; }
			public override string ToString()
			{
				string all_res = "";
				all_res = String.Join(",", res);
				string content = " all grid set res: " + all_res;
				return content;
			}
		}

		public class Net_Info
		{
			public string Interface { get; set; }
			public string Protocol { get; set; }
			public string IP_addr { get; set; }
			public string Subnet_Mask { get; set; }
			public string Gateway_IP { get; set; }
			public string DNS1 { get; set; }
			public string DNS2 { get; set; }
			public override string ToString()
			{
				return " Interface: " + Interface + "\n"
					+ " Protocol: " + Protocol + "\n"
					+ " IP_addr: " + IP_addr + "\n"
					+ " Subnet_Mask: " + Subnet_Mask + "\n"
					+ " Gateway_IP: " + Gateway_IP + "\n"
					+ " DNS1: " + DNS1 + "\n"
					+ " DNS2: " + DNS2;
			}
		}

		public class grid_set_request
		{
			public string request { get; set; }
			public string url = "gird_setting_set";
		}

		public class Net_Info_Set
		{
			/// <summary>
			/// Unlike the other request classes, url here is a settable property with no preset
			/// value, and ToString leaves it out.
			/// </summary>
			public string url { get; set; }
			public string Interface { get; set; }
			public string Protocol { get; set; }
			public string IP_addr { get; set; }
			public string Subnet_Mask { get; set; }
			public string Gateway_IP { get; set; }
			public string DNS1 { get; set; }
			public string DNS2 { get; set; }
			public override string ToString()
			{
				return " Interface: " + Interface + "\n"
					+ " Protocol: " + Protocol + "\n"
					+ " IP_addr: " + IP_addr + "\n"
					+ " Subnet_Mask: " + Subnet_Mask + "\n"
					+ " Gateway_IP: " + Gateway_IP + "\n"
					+ " DNS1: " + DNS1 + "\n"
					+ " DNS2: " + DNS2;
			}
		}

		private async Task<bool> GetMTDEMMax()
		{
			try
			{
				Modbus T = new Modbus();
				T.RecieveAndCheckd(1, 3, 130, 1);
				// The two reply bytes at indexes 9 and 10 are read high byte first, so 0x01 and
				// 0x12 give 256 + 18 = 274, which returns true.
				if ((T.recievedata[9] * 256 + T.recievedata[10]) >= 274)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch
			{
				return false;
			}
		}
	}
}
