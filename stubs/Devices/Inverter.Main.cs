// Stand-in registers of the inverter's main pages (home, energy, monitor, history): the inverter's
// date (1033-1035), today's energy at the head of the energy block (53248/53249), the household load
// (45248/45249), the power-up time (55808/55809), the production behind the charts (808 -> 2176: the
// 65 quarter hours from 04:00 of the day that many days back; 809 -> 2048: daily totals from the day
// that many days back, newest first; 810 -> 2112: monthly totals from the month that many months
// back, newest first; totals are two words, low first) and the event log (61440: slots, position of
// the oldest entry, entries; 61443 + 3 * slot: time low, time high, event id; 0xFFFF = empty slot).
using System;
using System.Collections.Generic;

namespace Devices
{
    public sealed partial class Inverter
    {
        public const int DATE = 1033, CONSUMPTION = 45248, POWER_UP = 55808, DAY_BACK = 808, DAY_CURVE = 2176,
            DAYS_BACK = 809, DAYS = 2048, MONTHS_BACK = 810, MONTHS = 2112, EVENT_LOG = 61440, EVENT_SLOTS = 10;

        static readonly DateTime Epoch = new DateTime(1970, 1, 1);
        readonly List<(long seconds, int id)> events = new List<(long, int)>();
        DateTime? powerUp;

        /// <summary>The day the inverter first fed the grid: three years before it was first asked.</summary>
        public DateTime PowerUp => powerUp ?? (powerUp = Clock.Date.AddYears(-3)).Value;

        /// <summary>Records an event (FunctionTable's id: 1-128 F, 129-208 E, 209-240 W) in the log.</summary>
        public void LogEvent(int id, DateTime at)
        {
            lock (events) events.Add(((long)(at - Epoch).TotalSeconds, id));
        }

        /// <summary>Share of a clear day's sun on a date: 1 today, varying with the date before.</summary>
        double Weather(DateTime day) => day >= Clock.Date ? 1 : 0.55 + 0.45 * Math.Abs(Math.Sin(day.DayOfYear * 1.7 + day.Year));

        /// <summary>Energy in Wh produced on a day until the hour (today: at most until now).</summary>
        long EnergyUntil(DateTime day, double hour)
        {
            if (day < PowerUp || day > Clock.Date) return 0;
            if (day == Clock.Date) hour = Math.Min(hour, Clock.TimeOfDay.TotalHours);
            double h = Math.Min(Math.Max(hour, 5), 21);
            return (long)(Weather(day) * RatedPower * 16 / Math.PI * (1 - Math.Cos(Math.PI * (h - 5) / 16)));
        }

        long MonthEnergy(DateTime first)
        {
            long sum = 0;
            for (var day = first; day < first.AddMonths(1); day = day.AddDays(1)) sum += EnergyUntil(day, 24);
            return sum;
        }

        static ushort Word(long value, bool high) => (ushort)(high ? value >> 16 : value);

        [Registers(DATE, 3)]
        ushort Date(int address) => (ushort)(address == DATE ? Clock.Year : address == DATE + 1 ? Clock.Month : Clock.Day);

        [Registers(ENERGY, 2)]
        ushort EnergyToday(int address) => Word(TodayEnergy, address == ENERGY + 1);

        [Registers(CONSUMPTION, 2)]
        ushort Consumption(int address) => Word(HouseLoad, address == CONSUMPTION + 1);

        [Registers(POWER_UP, 2)]
        ushort PowerUpTime(int address) => Word((long)(PowerUp - Epoch).TotalSeconds, address == POWER_UP);

        [Registers(DAY_CURVE, 65)]
        ushort DayCurve(int address)
        {
            var day = Clock.Date.AddDays(-Registers[DAY_BACK]);
            double hour = 4 + (address - DAY_CURVE) / 4.0;
            return (ushort)(EnergyUntil(day, hour + 0.25) - EnergyUntil(day, hour));
        }

        [Registers(DAYS, 64)]
        ushort Days(int address)
        {
            int k = address - DAYS;
            return Word(EnergyUntil(Clock.Date.AddDays(-Registers[DAYS_BACK] - k / 2), 24), k % 2 == 1);
        }

        [Registers(MONTHS, 26)]
        ushort Months(int address)
        {
            int k = address - MONTHS;
            var month = new DateTime(Clock.Year, Clock.Month, 1).AddMonths(-Registers[MONTHS_BACK] - k / 2);
            return Word(MonthEnergy(month), k % 2 == 1);
        }

        [Registers(EVENT_LOG, 3 + 3 * EVENT_SLOTS)]
        ushort EventLog(int address)
        {
            lock (events)
            {
                // Until something else happens, the log holds the grid's absence before it was connected.
                if (events.Count == 0) events.Add(((long)(PowerUp - Epoch).TotalSeconds, 137));
                int i = address - EVENT_LOG;
                if (i == 0) return EVENT_SLOTS;
                if (i == 1) return (ushort)(events.Count % EVENT_SLOTS);
                if (i == 2) return (ushort)Math.Min(events.Count, EVENT_SLOTS);
                // Entry n sits in slot n % EVENT_SLOTS, so each slot holds the latest entry written to it.
                int slot = (i - 3) / 3, n = slot + (events.Count - 1 - slot) / EVENT_SLOTS * EVENT_SLOTS;
                if (slot >= events.Count) return 0xFFFF;
                var entry = events[n];
                return (i - 3) % 3 == 0 ? Word(entry.seconds, false) : (i - 3) % 3 == 1 ? Word(entry.seconds, true) : (ushort)entry.id;
            }
        }
    }
}
