// Data collector commands sent by the firmware, production and log part:
// production series and their USB export, the event and connection logs, the inverters' firmware
// versions, an inverter firmware update through the collector (upload, set, run, progress) and the
// collector's own firmware update (from the upload or its USB stick).
using System;
using System.Collections.Generic;
using System.Formats.Tar;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace Devices
{
    public sealed partial class DataCollector
    {
        byte[] uploaded = Array.Empty<byte>();
        string uploadedName = "";
        List<int> upgradeIds = new List<int>();
        int upgradePercent = -1;

        [Command("app_production_req", "daily")] object ProductionDaily(JsonObject r) => Series(r, "daily");
        [Command("app_production_req", "month")] object ProductionMonth(JsonObject r) => Series(r, "month");
        [Command("app_production_req", "year")] object ProductionYear(JsonObject r) => Series(r, "year");
        [Command("app_production_req", "20y")] object Production20y(JsonObject r) => Series(r, "20y");
        [Command("app_production_req", "time_range")] object ProductionTimeRange(JsonObject r) => TimeRange();
        [Command("app_production_req", "dailyUSB")] object ProductionDailyUsb(JsonObject r) => UsbExport(r, "daily");
        [Command("app_production_req", "monthUSB")] object ProductionMonthUsb(JsonObject r) => UsbExport(r, "month");
        [Command("app_production_req", "yearUSB")] object ProductionYearUsb(JsonObject r) => UsbExport(r, "year");
        [Command("app_production_req", "20yUSB")] object Production20yUsb(JsonObject r) => UsbExport(r, "20y");

        /// <summary>Writes the event log, newest first, to the USB stick: Status 1, or 5 without a stick.</summary>
        [Command("app_event_req", "sortbytime")]
        object EventsToUsb(JsonObject r)
        {
            if (!UsbStick) return new { Status = 5 };
            UsbFiles.Add("events.csv:" + string.Join(";", Events.OrderByDescending(e => e.time).Select(e => e.time.ToString("s") + "," + e.id + "," + e.text)));
            return new { Status = 1 };
        }

        /// <summary>One page (num 1..10, 10 entries each) of the connection log of an inverter (id 0 = all), newest first.</summary>
        [Command("dc1_con_log", "all_connection_log")]
        object ConnectionLog(JsonObject r)
        {
            var ids = Ids(r);
            int page = Math.Max(1, Int(r, "num", 1));
            var entries = Connections.Where(c => ids.Count == 0 || ids.Contains(0) || ids.Contains(c.id)).OrderByDescending(c => c.time).Skip(10 * (page - 1)).Take(10).ToList();
            return new
            {
                time = entries.Select(c => Seconds(c.time).ToString()).ToList(),
                events = entries.Select(c => "ID" + c.id + (c.connected ? " Connected" : " Disconnect")).ToList(),
            };
        }

        /// <summary>The firmware versions of the connected inverters (fwNv: COMM, DSP, RED, ARC, CS as high.low).</summary>
        [Command("invinfo_r", "status")]
        object InverterFirmware(JsonObject r)
        {
            var all = Connected;
            List<int> Version(int address) => all.Select(i => (int)InverterRegister(i, address)).ToList();
            return new
            {
                fw1v = Version(10123), fw2v = Version(10124), fw3v = Version(10125), fw4v = Version(10126), fw5v = Version(10127),
                fw1d = all.Select(_ => 0).ToList(), fw2d = all.Select(_ => 0).ToList(), fw3d = all.Select(_ => 0).ToList(), fw4d = all.Select(_ => 0).ToList(), fw5d = all.Select(_ => 0).ToList(),
                id_list = all.Select(i => i.Id).ToList(),
                model = all.Select(i => i.Model).ToList(),
                online = all.Select(_ => 1).ToList(),
                pid_list = all.Select(i => FirmwareImage.ProductIdOf(i.Model)).ToList(),
            };
        }

        /// <summary>A file sent to the collector (test.hex for inverters, dc.tar.gz for itself).</summary>
        [Command("upload")]
        object Upload(JsonObject r)
        {
            uploaded = Convert.FromBase64String(Text(r, "file"));
            uploadedName = Text(r, "filename");
            return new { res = 0 };
        }

        [Command("inv_upgrade_set", "inv_upgrade")]
        object InverterUpgradeSet(JsonObject r)
        {
            upgradeIds = Ints(r, "id");
            upgradePercent = -1;
            return Res(0);
        }

        /// <summary>Starts burning the uploaded image into the chosen inverters (it must be an Intel HEX file).</summary>
        [Command("inv_upgrade_set", "inv_runupgrade")]
        object InverterUpgradeRun(JsonObject r)
        {
            upgradePercent = uploadedName.EndsWith(".hex") && Encoding.ASCII.GetString(uploaded).StartsWith(":") ? 0 : -2;
            return Res(0);
        }

        /// <summary>Per id sent: status 1 running, 2 done (progress 7), 3 failed (percent -2); 25 % more per poll.</summary>
        [Command("inv_upgrade_get", "status")]
        object InverterUpgradeStatus(JsonObject r)
        {
            if (upgradePercent >= 0 && upgradePercent < 100) upgradePercent = Math.Min(100, upgradePercent + 25);
            int status = upgradePercent == -2 ? 3 : upgradePercent == 100 ? 2 : upgradePercent < 0 ? 0 : 1;
            return new
            {
                status = upgradeIds.Select(_ => status).ToList(),
                percent = upgradeIds.Select(_ => upgradePercent).ToList(),
                progress = upgradeIds.Select(_ => status == 2 ? 7 : 1).ToList(),
            };
        }

        /// <summary>The collector's firmware update from the uploaded package: its version.txt becomes the firmware.</summary>
        [Command("inv_upgrade_set", "dc_runupgrade")]
        object DataCollectorUpgradeRun(JsonObject r)
        {
            string version = PackageVersion(uploaded);
            if (version == null) return Res(1);
            Firmware = version;
            return Res(0);
        }

        static string PackageVersion(byte[] package)
        {
            try
            {
                using (var tar = new TarReader(new GZipStream(new MemoryStream(package), CompressionMode.Decompress)))
                    for (TarEntry entry; (entry = tar.GetNextEntry()) != null;)
                        if (entry.Name.EndsWith("version.txt") && entry.DataStream != null)
                            return new StreamReader(entry.DataStream).ReadLine()?.Trim();
            }
            catch (InvalidDataException) { }
            return null;
        }

        /// <summary>The collector firmware on the USB stick: error 3 = found, 1 = no stick, 2 = no file.</summary>
        [Command("app_usb_upgrade_dc1", "get_version")]
        object UsbFirmwareVersion(JsonObject r)
        {
            string file = UsbFiles.FirstOrDefault(f => f.StartsWith("dc.tar.gz:"));
            return new { version = file == null ? "" : file.Substring(10), error = !UsbStick ? 1 : file == null ? 2 : 3 };
        }

        [Command("app_usb_upgrade_dc1", "start_upgrade")]
        object UsbFirmwareStart(JsonObject r)
        {
            string file = UsbFiles.FirstOrDefault(f => f.StartsWith("dc.tar.gz:"));
            if (!UsbStick || file == null) return new { Action = 0 };
            Firmware = file.Substring(10);
            return new { Action = 1 };
        }
    }
}
