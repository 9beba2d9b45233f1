// Data collector commands sent by the part that connects inverters to it, sets their country and
// the clock: RS485 search and auto id, Wi-Fi search (the inverter networks in the
// air), writing the lists, the Wi-Fi inverters coming back, grid settings per inverter, time,
// retrofit monitoring, replacing an inverter and the backup and restore of the collector's settings.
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
        int rs485SearchPolls = -1, wifiSearchPolls = -1, rs485Busy;
        List<(int id, int status)> syncResult = new List<(int, int)>();

        static object Res(int code) => new { res = new[] { code } };

        [Command("app_con_req", "search_rs485")]
        object SearchRs485(JsonObject r) { rs485SearchPolls = 0; rs485Busy = 2; return Res(0); }

        /// <summary>1 while a search (two polls) or an auto id (sixteen polls) runs, then 0.</summary>
        [Command("app_con_req", "rs485_search_status")]
        object Rs485SearchStatus(JsonObject r) => Res(rs485Busy > 0 && rs485Busy-- > 0 ? 1 : 0);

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
            rs485Busy = 16;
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
        /// password; it comes back (wifi_status) when the password opens that inverter's network, as
        /// the model of the inverter there.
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
                if (inverter.Connected && network?.Inverter != null) inverter.Model = network.Inverter.Model;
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

        /// <summary>The connected inverters, one entry each in the three lists: {model, id_list, type}.</summary>
        [Command("grid_setting_get", "model")]
        object GridModels(JsonObject r)
        {
            var all = Connected.OrderBy(i => i.Id).ToList();
            if (all.Count == 0) return "null";
            return new
            {
                model = all.Select(i => i.Model).ToList(),
                id_list = all.Select(i => i.Id).ToList(),
                type = all.Select(i => i.Link == "Wifi" ? 2 : 1).ToList(),
            };
        }

        /// <summary>
        /// Grid values of one inverter by index: 2 its country, 14 its rated power / 10, 134..146 the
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
                    index >= 134 && index <= 146 ? 0xFFFF :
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
    
        /// <summary>Retrofit: the collector monitors the inverters' Wi-Fi (mode 10).</summary>
        [Command("GET /retrofit_monitor_on")]
        object RetrofitMonitorOn(JsonObject r) { Registers[101] = 10; return new { res = 0 }; }

        // ---- Replacing an inverter: a listed inverter that no longer answers (its id is missing)
        // is replaced by a new one on the bus (its serial) or in the air (its SSID).

        int changeStatus = 0, changePolls;
        string changeSearch;
        List<Inverter> foundNew = new List<Inverter>();

        /// <summary>The ids of the listed inverters of one link that do not answer.</summary>
        List<int> MissingIds(string link) => Inverters.Where(i => i.Listed && i.Link == link && !i.Connected).Select(i => i.Id).OrderBy(id => id).ToList();

        [Command("app_con_req", "Search_New_SN")]
        object SearchNewSerial(JsonObject r) => StartSearch("RS485");

        [Command("app_con_req", "Search_New_SSID")]
        object SearchNewSsid(JsonObject r) => StartSearch("Wifi");

        object StartSearch(string link)
        {
            changeSearch = link;
            changeStatus = 1; changePolls = 0;
            if (link == "RS485") foundNew = Unlisted.Where(i => i.Link == "RS485").ToList();
            else lock (Air.Networks)
                foundNew = Air.Networks.Where(n => n.Ssid.StartsWith("Delta-") && !Inverters.Any(i => i.Listed && i.Ssid == n.Ssid))
                    .Select(n => new Inverter { Serial = n.Ssid.Substring(6), Link = "Wifi", Password = n.Password }).ToList();
            return Res(0);
        }

        /// <summary>
        /// The search's or the change's state: 1 searching, 2 search done / change running, then the
        /// change's end: 3 replaced, 4 the new inverter did not answer, 5 its id could not be set,
        /// 6 its Wi-Fi could not be joined.
        /// </summary>
        [Command("app_con_req", "Change_Status")]
        object ChangeStatus(JsonObject r)
        {
            changePolls++;
            if (changeStatus == 1 && changePolls >= 2) changeStatus = 2;
            else if (changeStatus >= 10 && changePolls >= 2) changeStatus -= 10;
            return new { res = changeStatus >= 10 ? 2 : changeStatus };
        }

        [Command("app_con_req", "New_SN_info")]
        object NewSerials(JsonObject r) => new { missid = MissingIds("RS485"), newsn = foundNew.Select(i => i.Serial).ToList() };

        [Command("app_con_req", "New_SSID_info")]
        object NewSsids(JsonObject r) => new { newssid = foundNew.Select(i => i.Ssid).ToList() };

        /// <summary>Replaces the inverter with the id by the new one (newsn on RS485; newssid and newpw over Wi-Fi);
        /// the I-V curve page sends the same url with String_Number.</summary>
        [Command("app_con_Change_Inverter")]
        object ChangeInverter(JsonObject r)
        {
            if (r.ContainsKey("String_Number")) return IvCurve(r);
            int id = Int(r, "id");
            bool wifi = Text(r, "type") == "Wifi";
            string serial = wifi ? Text(r, "newssid") : Text(r, "newsn");
            if (serial.StartsWith("Delta-")) serial = serial.Substring(6);
            var old = Inverters.FirstOrDefault(i => i.Listed && i.Id == id && i.Link == (wifi ? "Wifi" : "RS485"));
            var found = foundNew.FirstOrDefault(i => i.Serial == serial);
            int end;
            if (old == null || found == null) end = 4;
            else if (wifi && found.Password != Text(r, "newpw")) end = 6;
            else
            {
                var inverter = Unlisted.FirstOrDefault(i => i.Serial == serial) ?? Inverters.FirstOrDefault(i => i.Serial == serial) ?? found;
                Unlisted.Remove(inverter);
                old.Listed = false;
                Inverters.Remove(old);
                inverter.Id = old.Id; inverter.Section = old.Section; inverter.Link = old.Link;
                inverter.Password = wifi ? Text(r, "newpw") : "";
                inverter.Listed = inverter.Connected = true;
                if (!Inverters.Contains(inverter)) Inverters.Add(inverter);
                Connections.Add((Clock, inverter.Id, true));
                end = 3;
            }
            changeStatus = 10 + end; changePolls = 0;
            return new { res = new[] { 0 } };
        }

        // ---- Backup and restore of the collector's settings (here its time settings): a backup is
        // named by the hour it was taken (YYYYMMDDHH); a restore puts them back and runs its six
        // steps one poll after another.

        public readonly Dictionary<int, (string zone, int period, List<string> servers)> Backups = new Dictionary<int, (string, int, List<string>)>();
        int[] restoreStatus;
        int restorePolls;

        [Command("Backup/Restore", "Copy")]
        object Backup(JsonObject r)
        {
            var now = Clock;
            int name = now.Year * 1000000 + now.Month * 10000 + now.Day * 100 + now.Hour;
            Backups[name] = (TimeZone, TimePeriod, TimeServers.ToList());
            return new { res = 1 };
        }

        [Command("Backup/Restore", "Search")]
        object BackupList(JsonObject r) => new { FileDate = Backups.Count == 0 ? new List<int> { -1 } : Backups.Keys.ToList() };

        /// <summary>Starts restoring the backup FileDate: res 1, or 3 when there is no such backup.</summary>
        [Command("Backup/Restore", "Paste")]
        object Restore(JsonObject r)
        {
            if (!Backups.TryGetValue(Int(r, "FileDate"), out var backup)) return new { res = 3 };
            (TimeZone, TimePeriod, TimeServers) = (backup.zone, backup.period, backup.servers.ToList());
            bool wifi = Inverters.Any(i => i.Listed && i.Link == "Wifi");
            // Steps: the collector's settings, its restart, the inverters, the Wi-Fi inverters
            // (skipped without any), their settings, the end; each runs (1) then is done (2).
            restoreStatus = new[] { 1, 1, 1, wifi ? 1 : 0, 1, 1 };
            restorePolls = 0;
            return new { res = 1 };
        }

        [Command("Backup/Restore", "Paste_Status")]
        object RestoreStatus(JsonObject r)
        {
            if (restoreStatus == null) return new { RestoreStep = 0, RestoreStatus = new int[6], InvWifiNum = 0 };
            if (restorePolls++ > 0)
            {
                int step = Array.IndexOf(restoreStatus, 1);
                if (step >= 0) restoreStatus[step] = 2;
            }
            int running = Array.IndexOf(restoreStatus, 1);
            return new
            {
                RestoreStep = running < 0 ? restoreStatus.Length : running + 1,
                RestoreStatus = restoreStatus.ToArray(),
                InvWifiNum = Inverters.Count(i => i.Listed && i.Link == "Wifi"),
            };
        }
    }
}
