/*
 * Talks to a device over HTTP to read grid and inverter details and to drive an inverter firmware
 * upgrade, and checksums the firmware image before it is sent. Each request is a small nested
 * class whose public fields and properties Newtonsoft serializes into a JSON body, including the
 * url field that names the operation. Every body is POSTed to Global.DC1_IP. Each helper returns
 * either the raw response text for the caller to parse or a sentinel string such as "-1" or "-2".
 * CRC_Check works separately on the page's sortHex blocks and stores its lengths and checksums in
 * myHexInfo.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Modbusbutton3
{
	public partial class DC1_InverterFWupdate : ContentPage
	{

        /// <summary>
        /// Both the url field and the request property are serialized. Get_Grid_Model sets url
        /// explicitly, so the field initializer's value never goes out from that method.
        /// </summary>
        public class grid_get_request
        {
            public String request { get; set; }
            public string url = "gird_setting_get";
        }

        /// <summary>
        /// Carries the model string, the comver number and the list of target ids together in one
        /// request.
        /// </summary>
        public class inv_upgrade_set
        {
            public String request { get; set; }
            public String model { get; set; }
            public int comver { get; set; }
            public List<int> id { get; set; }
            public string url = "inv_upgrade_set";
        }
        public class invinfo_r
        {
            public string url = "invinfo_r";
            public string request = "status";
        }
        /// <summary>
        /// Inv_Upgrade_Run replaces the default request value with its own argument, so this class
        /// only fixes the url.
        /// </summary>
        public class inv_upgrade_set_run
        {
            public string url = "inv_upgrade_set";
            public string request = "inv_runupgrade";
        }

        

        /// <summary>
        /// Newtonsoft fills these response classes by matching JSON keys to property names. A key
        /// missing from the response leaves its list null.
        /// </summary>
        public class Model_Info
        {
            public List<string> model { get; set; }
            public List<int> id_list { get; set; }
            public List<int> type { get; set; }
        }

        public class Status_Info
        {
            public List<int> status { get; set; }
            public List<int> percent { get; set; }
            public List<int> progress { get; set; }
        }

        public class inv_upgrade_get
        {
            public string url = "inv_upgrade_get";
            public string request = "status";
        }

        public class Inverter_Info
        {
            public List<int> fw1d { get; set; }
            public List<int> fw1v { get; set; }
            public List<int> fw2d { get; set; }
            public List<int> fw2v { get; set; }
            public List<int> fw3d { get; set; }
            public List<int> fw3v { get; set; }
            public List<int> fw4d { get; set; }
            public List<int> fw4v { get; set; }
            public List<int> fw5d { get; set; }
            public List<int> fw5v { get; set; }
            public List<int> id_list { get; set; }
            public List<string> model { get; set; }
            public List<int> online { get; set; }
            public List<int> pid_list { get; set; }
        }
        
        //CRC Calculation Algorithm
        async Task<int> CRC_Check()
        {
            //Prg region
            int i;
            // Both checksums start at 0xFFFF. One covers every block, the other only blocks that
            // are not erase blocks.
            int CRC16_10 = 0xFFFF, CRC16_20 = 0xFFFF;
            int TotalLengh10 = 0, TotalLengh20 = 0;
            // Each block is checksummed over a fixed span rather than its own length. For example,
            // a ProgSize of 48 keeps the span at 32, while a ProgSize of 128 raises it to 128.
            int progZone = 32;

            if (myHexInfo.ProgSize >= 64)
            {
                progZone = myHexInfo.ProgSize;
            }
            // The loop has no upper bound. It relies on sortHex holding an entry whose addr is
            // zero or negative after the last real block.
            for (i = 0; ; i++)
            {
                if (sortHex[i].addr <= 0)
                {
                    break;
                }
                TotalLengh10 += progZone;
                // The running CRC is split into its low byte and high byte, which are passed back
                // in so the checksum continues across blocks.
                CRC16_10 = CRC.CRC16Continue(sortHex[i].data, progZone, (byte)(CRC16_10 & 0xff), (byte)((CRC16_10 >> 8) & 0xff));

                // With a span of 128 and three blocks, one of them an erase block, TotalLength10
                // ends at 384 and TotalLength20 ends at 256.
                if (sortHex[i].EraseBlock == false)
                {
                    TotalLengh20 += progZone;
                    CRC16_20 = CRC.CRC16Continue(sortHex[i].data, progZone, (byte)(CRC16_20 & 0xff), (byte)((CRC16_20 >> 8) & 0xff));
                }

            }
            
            // The results are stored on myHexInfo rather than returned, so callers read them from
            // there once this has run.
            myHexInfo.TotalLength10 = TotalLengh10;
            myHexInfo.CRCSUM10 = CRC16_10;
            myHexInfo.TotalLength20 = TotalLengh20;
            myHexInfo.CRCSUM20 = CRC16_20;
            return 0;
        }

        async Task<string> Get_Grid_Model()
        {
            try
            {
                var app_connection_request = new grid_get_request { url = "grid_setting_get", request = "model" };
                var json = await Task.Run(() => JsonConvert.SerializeObject(app_connection_request));
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
                // The outcome hinges on the HTTP status. The response body is returned unparsed.
                var response = await client.PostAsync(Global.DC1_IP, content);
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }
                // Unlike the other helpers, this one returns "-1" both for a failed status and for
                // an exception, so callers cannot tell the two apart.
                return "-1";
            }
            catch (Exception)
            {
                return "-1";
            }
        }

        async Task<string> Get_Inverter_Info()
        {
            try
            {
                var invinfo_r_data = new invinfo_r();
                var json = await Task.Run(() => JsonConvert.SerializeObject(invinfo_r_data));
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
                var response = await client.PostAsync(Global.DC1_IP, content);
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }
                // "-2" means the device answered with a non-success status, and "-1" means the
                // request threw, for example on timeout. Callers must check for both before
                // deserializing.
                return "-2";
            }
            catch (Exception)
            {
                // The alert is awaited before returning, so the caller only resumes after the user
                // dismisses it.
                await DisplayAlert("", Lang_Output[5], "ok");
                return "-1";
            }
        }

        async Task<string> Inv_Upgrade_Run(string req)
        {
            try
            {
                // The req argument becomes the JSON request value, while url stays
                // "inv_upgrade_set".
                var inv_upgrade_set_data = new inv_upgrade_set_run { request = req };
                var json = await Task.Run(() => JsonConvert.SerializeObject(inv_upgrade_set_data));
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                // This request has the shortest timeout here, at 10 seconds.
                var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                var response = await client.PostAsync(Global.DC1_IP, content);
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }
                return "-2";
            }
            catch (Exception)
            {
                await DisplayAlert("", Lang_Output[3], "ok");
                return "-1";
            }
        }

        async Task<string> Get_Upgrade_Status()
        {
            try
            {
                // Failures return the sentinels silently, with no alert, so this call can be
                // repeated without popping dialogs.
                var inv_upgrade_get_data = new inv_upgrade_get { url = "inv_upgrade_get" };
                var json = await Task.Run(() => JsonConvert.SerializeObject(inv_upgrade_get_data));
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
                var response = await client.PostAsync(Global.DC1_IP, content);
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }
                return "-2";
            }
            catch (Exception)
            {
                return "-1";
            }
        }

        async Task<string> Inv_Upgrade_Set(string request, string model, int comver, List<int> id)
        {
            try
            {
                var inv_upgrade_set_data = new inv_upgrade_set { url = "inv_upgrade_set", request = request, model = model, comver = comver, id = id };
                var json = await Task.Run(() => JsonConvert.SerializeObject(inv_upgrade_set_data));
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                // This request gets the longest timeout here, at 45 seconds, compared with 10 or
                // 15 seconds for the other requests.
                var client = new HttpClient { Timeout = TimeSpan.FromSeconds(45) };
                var response = await client.PostAsync(Global.DC1_IP, content);
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }
                return "-2";
            }
            catch (Exception)
            {
                // The alert text comes from Lang_Display, while the other alerts in this class use
                // Lang_Output.
                await DisplayAlert("", Lang_Display[1], "ok");
                return "-1";
            }
        }

		
	}
}
