// Data collector commands sent by the cloud entry and Wi-Fi part (WiFi_Control_Center
// Get_RS485_Info) and shared by the later parts: the lists of the collector's inverters.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Devices
{
    public sealed partial class DataCollector
    {
        /// <summary>The listed inverters of one link as the app's RS485_Info/WiFi_Info read them, padded with empty rows.</summary>
        object InverterList(string link, int rows, bool passwords)
        {
            var listed = Inverters.Where(i => i.Listed && i.Link == link).OrderBy(i => i.Id).ToList();
            var pad = Enumerable.Range(0, System.Math.Max(0, rows - listed.Count));
            var sn = listed.Select(i => i.Serial).Concat(pad.Select(_ => "")).ToList();
            var con = listed.Select(i => i.Connected ? 1 : 0).Concat(pad.Select(_ => 0)).ToList();
            var check = listed.Select(_ => 1).Concat(pad.Select(_ => 0)).ToList();
            var id = listed.Select(i => i.Id).Concat(pad.Select(_ => 0)).ToList();
            if (!passwords) return new { sn, con_status = con, check_con = check, id };
            var pw = listed.Select(i => i.Password).Concat(pad.Select(_ => "")).ToList();
            return new { sn, con_status = con, check_con = check, id, pw };
        }

        [Command("app_con_req", "all_info_rs485")]
        object AllInfoRs485(JsonObject request) => InverterList("RS485", 32, false);

        [Command("app_con_req", "all_info_wifi")]
        object AllInfoWifi(JsonObject request) => InverterList("Wifi", 20, true);
    }
}
