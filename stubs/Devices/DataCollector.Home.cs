// Data collector commands sent by the data collector's main and home part: energy
// series by day, month, year and 20 years, the time range of the records, the grid-lock list, the
// export to the collector's USB stick and the meter flag. EnergySeries is also used by the
// production page (DataCollector.Maintenance.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace Devices
{
    public sealed partial class DataCollector
    {
        /// <summary>Whether a USB stick is in the collector (the exports answer 5 without one).</summary>
        public bool UsbStick = true;
        public readonly List<string> UsbFiles = new List<string>();

        DateTime FirstDay => new DateTime(Registers[137], Math.Max(1, (int)Registers[138]), Math.Max(1, (int)Registers[139]));

        /// <summary>
        /// Energy in Wh of the chosen inverters (id 0 = all): daily = 288 five-minute slots, month =
        /// one value per day, year = one per month, 20y = [latest year, then 20 years newest first].
        /// </summary>
        public List<int> EnergySeries(string kind, int y, int m, int d, List<int> ids)
        {
            var chosen = Connected.Where(i => ids.Count == 0 || ids.Contains(0) || ids.Contains(i.Id)).ToList();
            DateTime now = Clock, first = FirstDay;
            int Sum(DateTime from, DateTime to)
            {
                if (to > now) to = now;
                if (from < first) from = first;
                return to <= from ? 0 : (int)chosen.Sum(i => Energy(i, from, to));
            }
            var series = new List<int>();
            switch (kind)
            {
                case "daily":
                    for (int slot = 0; slot < 288; slot++)
                    {
                        var from = new DateTime(y, m, d).AddMinutes(5 * slot);
                        series.Add(Sum(from, from.AddMinutes(5)));
                    }
                    break;
                case "month":
                    for (int day = 1; day <= 31; day++)
                        series.Add(day > DateTime.DaysInMonth(y, m) ? 0 : Sum(new DateTime(y, m, day), new DateTime(y, m, day).AddDays(1)));
                    break;
                case "year":
                    for (int month = 1; month <= 12; month++) series.Add(Sum(new DateTime(y, month, 1), new DateTime(y, month, 1).AddMonths(1)));
                    break;
                case "20y":
                    series.Add(now.Year);
                    for (int k = 0; k < 20; k++) series.Add(Sum(new DateTime(now.Year - k, 1, 1), new DateTime(now.Year - k + 1, 1, 1)));
                    break;
            }
            return series;
        }

        static List<int> Ids(JsonObject request)
        {
            var ids = Ints(request, "id");
            if (ids.Count == 0 && request["id"] != null) ids.Add(Int(request, "id"));
            return ids;
        }

        object Series(JsonObject request, string kind)
        {
            var now = Clock;
            int y = Int(request, "y", now.Year), m = Int(request, "m", now.Month), d = Int(request, "d", now.Day);
            return new { energy = EnergySeries(kind, y, Math.Max(1, m), Math.Max(1, d), Ids(request)) };
        }

        [Command("app_home_req", "daily")] object HomeDaily(JsonObject r) => Series(r, "daily");
        [Command("app_home_req", "month")] object HomeMonth(JsonObject r) => Series(r, "month");
        [Command("app_home_req", "year")] object HomeYear(JsonObject r) => Series(r, "year");
        [Command("app_home_req", "20y")] object Home20y(JsonObject r) => Series(r, "20y");

        /// <summary>The oldest and newest time with records.</summary>
        object TimeRange() => new
        {
            time_range = new[] { FirstDay.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), Clock.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) },
        };

        [Command("app_home_req", "time_range")] object HomeTimeRange(JsonObject r) => TimeRange();

        [Command("app_home_req", "Grid_Lock_List")]
        object GridLockList(JsonObject r) => new
        {
            id = Inverters.Where(i => i.Listed).Select(i => i.Id).ToList(),
            status = Inverters.Where(i => i.Listed).Select(i => i.Locked ? 1 : 0).ToList(),
        };

        /// <summary>Writes a series to the USB stick: 1 ok, 5 no stick.</summary>
        object UsbExport(JsonObject request, string kind)
        {
            if (!UsbStick) return new { Status = 5 };
            var now = Clock;
            int y = Int(request, "y", now.Year), m = Math.Max(1, Int(request, "m", now.Month)), d = Math.Max(1, Int(request, "d", now.Day));
            var series = EnergySeries(kind, y, m, d, Ids(request));
            UsbFiles.Add(kind + "_" + y + "_" + m + "_" + d + ".csv:" + string.Join(",", series));
            return new { Status = 1 };
        }

        [Command("app_home_req", "dailyUSB")] object HomeDailyUsb(JsonObject r) => UsbExport(r, "daily");
        [Command("app_home_req", "monthUSB")] object HomeMonthUsb(JsonObject r) => UsbExport(r, "month");
        [Command("app_home_req", "yearUSB")] object HomeYearUsb(JsonObject r) => UsbExport(r, "year");
        [Command("app_home_req", "20yUSB")] object Home20yUsb(JsonObject r) => UsbExport(r, "20y");

        /// <summary>
        /// 1 when the plant type has a meter. Register 133 holds the plant type as DC1_PlantType
        /// lists it: 0 not set, 1 feed-in without meter, 2 feed-in with meter, 3 battery storage with meter.
        /// </summary>
        [Command("meter_fetchdata")]
        object MeterFlag(JsonObject r) => new { MeterDataFlag = Registers[133] >= 2 ? 1 : 0 };
    }
}
