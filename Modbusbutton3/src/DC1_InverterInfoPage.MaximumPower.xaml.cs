/*
 * Reads a maximum-power value from the DC1 device over HTTP and shows it on the page, and also
 * offers a Modbus read test that reports only success or failure. Check_Maximum_Power asks for
 * index 14 for the page's id through PostRequest_Grid_Get, which posts JSON to Global.DC1_IP and
 * falls back to grid_get_res_no_data on any failure.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Modbusbutton3;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    public partial class DC1_InverterInfoPage
    {
        /// <summary>
        /// Members take default values 0 through 7 in declaration order, so inserting or reordering
        /// members changes their numbers.
        /// </summary>
        public enum Inverter_State
        {
            STANDBY,            //起動中
            RECL_COUNTDOWN,
            ON,                 //ON
            NO_DC,
            ALARM,              //ALARM
            Reserved,
            STAND_ALONE,        //自立運転
            OFF                 //運転停止
        };
        //********************************************************
        // パワーコンディション開始処理
        //********************************************************
        public async void Check_Maximum_Power()
        {
            try
            {
                grid_get_res res = await PostRequest_Grid_Get(new List<int> {14}, new List<int>() {id});

                // Shows the first result times power_fac plus "w", e.g. 50 with a factor of 10
                // shows "500w"; an empty result or any other exception is swallowed and the label
                // keeps its old text.
                Max_Power_Val.Text = (res.res[0] * power_fac).ToString() + "w";
            }
            catch
            {
            }
        }
        //********************************************************
        // Get電力情報取得
        //********************************************************
        private async Task<grid_get_res> PostRequest_Grid_Get(List<int> grid_index, List<int> id)
        {
            grid_get_res ret;
            try
            {
                var grid_get_req_data = new grid_get_data()
                {
                    url = "grid_setting_get",
                    index = grid_index, 
                    id = id , 
                };
                string json = await Task.Run(() => JsonConvert.SerializeObject(grid_get_req_data));
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                // A timeout after 20 seconds throws, and the catch below turns that into the
                // no-data result.
                HttpClient httpClient = new HttpClient
                {
                    Timeout = TimeSpan.FromSeconds(20)          // Timeout value
                };
                HttpResponseMessage res = await httpClient.PostAsync(Global.DC1_IP, content);

                if (res.IsSuccessStatusCode)
                {
                    await res.Content.ReadAsStringAsync();
                    // If the body cannot be parsed, the exception also lands in the catch and the
                    // no-data result is returned.
                    ret = JsonConvert.DeserializeObject<grid_get_res>(res.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    ret = grid_get_res_no_data;
                }
            }
            catch (Exception)
            {
                ret = grid_get_res_no_data;
            }
            return ret;
        }

        public async Task<int> test_inverter()
        {
            // Set to 0 if both Modbus calls finish without throwing and 1 if either throws; the
            // decoded value itself is not returned.
            int ret;
            try
            {
                var modbus = new Modbus();

                modbus.RecieveAndCheckd(1, 3, 101, 1);
                modbus.bytetovalue(modbus.recievedata, 1);
                ret = 0;
            }
            catch
            {
                ret =1;
            }

            return ret;
        }
    }
}
