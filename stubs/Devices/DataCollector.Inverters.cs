// Data collector commands sent by the part that connects inverters to it, sets their country and
// the clock (P6; notes E): RS485 search and auto id, Wi-Fi search (the inverter networks in the
// air), writing the lists, the Wi-Fi inverters coming back, grid settings per inverter, time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Devices
{
    public sealed partial class DataCollector
    {
        int rs485SearchPolls = -1, wifiSearchPolls = -1;
        List<(int id, int status)> syncResult = new List<(int, int)>();

        static object Res(int code) => new { res = new[] { code } };

        [Command("app_con_req", "search_rs485")]
        object SearchRs485(JsonObject r) { rs485SearchPolls = 0; return Res(0); }

        /// <summary>0 once the search (two polls) is over, 1 while it runs.</summary>
        [Command("app_con_req", "rs485_search_status")]
        object Rs485SearchStatus(JsonObject r) => Res(rs485SearchPolls < 0 || ++rs485SearchPolls > 2 ? 0 : 1);

        /// <summary>The listed RS485 inverters and those the search found on the bus, as their current ids.</summary>
        [Command("app_con_req", "all_info_rs485_search")]
        object AllInfoRs485Search(JsonObject r)
        {
            var rows = Inverters.Where(i => i.Listed && i.Link == "RS485")
                .Concat(rs485SearchPolls >= 0 ? Unlisted.Where(i => i.Link == "RS485") : Enumerable.Empty<Inverter>()).ToList();
            var pad = Enumerable.Repeat(0, Math.Max(0, 32 - rows.Count)).ToList();
            return new
            {
                sn = rows.Select(i => i.Serial).Concat(pad.Select(_ => "")).ToList(),
                con_status = rows.Select(i => i.Listed && i.Connected ? 1 : 0).Concat(pad).ToList(),
                check_con = rows.Select(_ => 1).Concat(pad).ToList(),
                id = rows.Select(i => i.Id).Concat(pad).ToList(),
            };
        }

        /// <summary>Auto id: numbers the inverters on the bus 1..n and lists them; fails when sn_num does not match.</summary>
        [Command("app_con_req", "rs485_auto_id")]
        object Rs485AutoId(JsonObject r)
        {
            var bus = Inverters.Where(i => i.Link == "RS485").Concat(Unlisted.Where(i => i.Link == "RS485")).ToList();
            if (Int(r, "sn_num") != bus.Count) return Res(1);
            int id = 1;
            foreach (var inverter in bus) { inverter.Id = id++; inverter.Listed = inverter.Connected = true; if (!Inverters.Contains(inverter)) Inverters.Add(inverter); }
            Unlisted.RemoveAll(bus.Contains);
            rs485SearchPolls = 0;
            UpdateMode();
            return Res(0);
        }

        [Command("app_con_req", "search_wifi")]
        object SearchWifi(JsonObject r) { wifiSearchPolls = 0; return Res(0); }

        [Command("app_con_req", "wifi_search_status")]
        object WifiSearchStatus(JsonObject r) => Res(wifiSearchPolls < 0 || ++wifiSearchPolls > 1 ? 0 : 1);

        /// <summary>The inverter networks the collector hears in the air.</summary>
        [Command("app_con_req", "all_info_wifi_search")]
        object AllInfoWifiSearch(JsonObject r)
        {
            List<string> ssids;
            lock (Air.Networks) ssids = Air.Networks.Where(n => n.Ssid.Contains("Delta-")).Select(n => n.Ssid).ToList();
            return new { sn = ssids };
        }

        /// <summary>Writes the RS485 list: each checked row's inverter (by serial) takes its new id and section.</summary>
        [Command("app_con_rs485_write")]
        object Rs485Write(JsonObject r)
        {
            List<string> sn = Texts(r, "sn");
            List<int> check = Ints(r, "check_con"), newId = Ints(r, "new_id"), section = Ints(r, "section");
            for (int k = 0; k < sn.Count; k++)
            {
                var inverter = Inverters.Concat(Unlisted).FirstOrDefault(i => i.Serial == sn[k] && i.Link == "RS485");
                if (inverter == null) continue;
                if (k < check.Count && check[k] != 0)
                {
                    inverter.Id = k < newId.Count ? newId[k] : inverter.Id;
                    inverter.Section = k < section.Count ? section[k] : 1;
                    inverter.Listed = inverter.Connected = true;
                    if (!Inverters.Contains(inverter)) { Inverters.Add(inverter); Unlisted.Remove(inverter); Connections.Add((Clock, inverter.Id, true)); }
                }
                else inverter.Listed = false;
            }
            UpdateMode();
            return Res(0);
        }

        /// <summary>
        /// Writes the Wi-Fi list: each checked row (an inverter SSID or serial) joins with its id and
        /// password; it comes back (wifi_status) when the password opens that inverter's network.
        /// </summary>
        [Command("app_con_wifi_write")]
        object WifiWrite(JsonObject r)
        {
            List<string> sn = Texts(r, "sn"), pw = Texts(r, "pw");
            List<int> check = Ints(r, "check_con"), newId = Ints(r, "new_id"), section = Ints(r, "section");
            var result = new List<string>();
            for (int k = 0; k < sn.Count; k++)
            {
                if (k >= check.Count || check[k] == 0 || sn[k] == "") continue;
                string serial = sn[k].StartsWith("Delta-") ? sn[k].Substring(6) : sn[k];
                var inverter = Inverters.FirstOrDefault(i => i.Serial == serial);
                if (inverter == null) { inverter = new Inverter { Serial = serial, Link = "Wifi" }; Inverters.Add(inverter); }
                inverter.Link = "Wifi";
                inverter.Id = k < newId.Count ? newId[k] : inverter.Id;
                inverter.Section = k < section.Count ? section[k] : 1;
                inverter.Password = k < pw.Count ? pw[k] : "";
                WifiNetwork network;
                lock (Air.Networks) network = Air.Networks.FirstOrDefault(n => n.Ssid == "Delta-" + serial);
                inverter.Listed = true;
                inverter.Connected = network == null || network.Password == inverter.Password;
                if (inverter.Connected) Connections.Add((Clock, inverter.Id, true));
                result.Add(inverter.Connected ? "0" : "1");
            }
            UpdateMode();
            return new { res = result };
        }

        /// <summary>Per id 1..20: 0x08 when that Wi-Fi inverter is back, 0x04 while it is still joining.</summary>
        [Command("app_con_req", "wifi_status")]
        object WifiStatus(JsonObject r) => new
        {
            res = Enumerable.Range(1, 20).Select(id =>
            {
                var inverter = Inverters.FirstOrDefault(i => i.Listed && i.Link == "Wifi" && i.Id == id);
                return inverter == null ? 0 : inverter.Connected ? 0x08 : 0x04;
            }).ToList(),
        };

        /// <summary>The connected inverters by model: {model, id_list, type}.</summary>
        [Command("grid_setting_get", "model")]
        object GridModels(JsonObject r)
        {
            var groups = Connected.GroupBy(i => i.Model).ToList();
            if (groups.Count == 0) return "null";
            return new
            {
                model = groups.Select(g => g.Key).ToList(),
                id_list = groups.SelectMany(g => g.Select(i => i.Id)).ToList(),
                type = groups.Select((g, k) => g.Count()).ToList(),
            };
        }

        /// <summary>
        /// Grid values of one inverter by index: 2 its country, 14 its rated power / 10, 133..145 the
        /// bitmap of the countries it offers (indexes 0..207 of the app's table), 300..318 not offered (-2).
        /// </summary>
        [Command("grid_setting_get", "grid_index")]
        object GridGet(JsonObject r)
        {
            var inverter = Connected.FirstOrDefault(i => Ids(r).Contains(i.Id));
            if (inverter == null) return new { res = new List<int>() };
            return new
            {
                res = Ints(r, "index").Select(index =>
                    index == 2 ? inverter.GridIndex :
                    index == 14 ? inverter.RatedPower / 10 :
                    index >= 133 && index <= 145 ? 0xFFFF :
                    index >= 300 ? -2 : 0).ToList(),
            };
        }

        int gridSetPolls = -1;

        [Command("grid_setting_set", "grid_index")]
        object GridSet(JsonObject r)
        {
            var indexes = Ints(r, "grid_index");
            var values = Ints(r, "value");
            foreach (var inverter in Connected.Where(i => Ids(r).Contains(i.Id)))
                for (int k = 0; k < indexes.Count && k < values.Count; k++)
                    if (indexes[k] == 2) inverter.GridIndex = values[k];
            gridSetPolls = 0;
            return Res(0);
        }

        /// <summary>action 1 once the setting is written (the second poll), res[0] 0.</summary>
        [Command("grid_setting_set_status")]
        object GridSetStatus(JsonObject r) => new { action = gridSetPolls < 0 || ++gridSetPolls >= 2 ? 1 : 0, res = new[] { 0 } };

        [Command("time_setting_get")]
        object TimeGet(JsonObject r) => new
        {
            time_server_name = TimeServers,
            time_zone = TimeZone,
            time_period = TimePeriod,
            time_sync_enable = TimeSyncEnable,
            time_rtc = Seconds(Clock),
            time_system_model = "DC1",
            time_system_version = Firmware,
        };

        [Command("time_setting_Check")]
        object TimeCheck(JsonObject r) => new { NTP_AbilityFlag = 0 };

        /// <summary>Sets the clock and time settings (0 per field = taken), then sets the inverters' clocks.</summary>
        [Command("time_setting_set")]
        object TimeSet(JsonObject r)
        {
            int rtc = -1, enable = -1, servers = -1, zone = -1, period = -1;
            if (r["time_rtc"] != null) { long s; if (long.TryParse(Text(r, "time_rtc"), out s) && s > 0) { Clock = new DateTime(1970, 1, 1).AddSeconds(s); rtc = 0; } }
            else rtc = 0;
            int sync = Int(r, "time_sync_enable", Int(r, "sync_enable", TimeSyncEnable));
            if (sync == 0 || sync == 1) { TimeSyncEnable = sync; enable = 0; }
            var names = Texts(r, "time_server_name");
            if (names.Count > 0) TimeServers = names;
            servers = 0;
            string z = r["time_zone"] == null ? TimeZone : Text(r, "time_zone");
            var match = Regex.Match(z, @"^GMT([+-])(\d{1,2})(\.\d+)?$");
            if (z == "GMT" || match.Success && int.Parse(match.Groups[2].Value) <= 14) { TimeZone = z; zone = 0; }
            int p = Int(r, "time_period", Int(r, "period", TimePeriod));
            if (p > 0) { TimePeriod = p; period = 0; }
            syncResult = Connected.Select(i => (i.Id, 1)).ToList();
            return new { time_rtc = rtc, time_sync_enable = enable, time_server_name = servers, time_zone = zone, time_period = period };
        }

        /// <summary>The inverters' clock setting after time_setting_set: complete, with 1 (set) or 2 (failed) per id.</summary>
        [Command("syncTime_status")]
        object SyncStatus(JsonObject r) => new
        {
            complete = 1,
            id = syncResult.Select(s => s.id).ToList(),
            status = syncResult.Select(s => s.status).ToList(),
        };
    }
}
