// Stand-in for a solar inverter with its Wi-Fi module: the register table behind Modbus on
// <subnet>.1:502 (the phone's gateway in the inverter's own Wi-Fi network). Functions 3 and 4 read
// what is stored, 6 and 16 store, 5 sets coils. A few registers are live: the clock (784/785,
// seconds since 1970 of the inverter's wall clock, ticking), the power, energy and status that
// follow the sun over that clock, and the windows the app writes through (cloud registration
// fields selected by 0xEC96, the country list selected by 0xECE0). The firmware socket (5001) and
// the scan (8899) are in InverterFirmware.cs.
//
// Adding registers: each part of the app keeps the computed registers its pages read and write in
// Inverter.<Part>.cs, as `partial class Inverter` methods marked [Registers(first, count)]:
// `ushort M(int address)` answers reads of the range, `void M(int address, ushort value)` takes
// writes to it (the value is stored as well). They are found by their attribute, so no shared file
// is edited. Files: Main, Settings.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace Devices
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RegistersAttribute : Attribute
    {
        public readonly int First, Count;
        public RegistersAttribute(int first, int count = 1) { First = first; Count = count; }
    }

    public sealed partial class Inverter : IModbusDevice
    {
        static readonly (RegistersAttribute range, MethodInfo method)[] parts = typeof(Inverter)
            .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Select(m => (m.GetCustomAttribute<RegistersAttribute>(), m)).Where(p => p.Item1 != null).ToArray();

        static IEnumerable<MethodInfo> Parts(int address, int arguments) => parts
            .Where(p => address >= p.range.First && address < p.range.First + p.range.Count && p.method.GetParameters().Length == arguments)
            .Select(p => p.method);

        public readonly WifiNetwork Network;
        public readonly string Serial;
        public readonly string Model;        // as the download server names it, e.g. "H5A_222"
        public readonly int ModelCode;       // register 0x62FA: 256 H3A_220, 257 H5A_222, 4352 M10A_120
        public readonly int ProductId, RatedPower, Phases;
        public readonly RegisterStore Registers = new RegisterStore();
        readonly Portal portal;

        // The wall clock: seconds since 1970 at the moment clockSetAt was restarted.
        long clockSeconds;
        readonly Stopwatch clockSetAt = Stopwatch.StartNew();
        ushort clockHigh;

        // Cloud registration fields, each selected by writing its number to 0xEC96 (60566).
        readonly Dictionary<int, ushort[]> cloudFields = new Dictionary<int, ushort[]>();
        int cloudSelector = -1;
        bool registering;   // 0xEC00 = 0x8800 was written: the fields written next are reported

        // Grid codes the inverter offers: (index, grid, name); index is its code in 797 and in the name
        // table that 0xECE0 selects from, grid its number in the new country logic (48161 and the bitmap
        // 0xA135). The country set is one of them (Inverter.Settings.cs).
        readonly List<(int index, int grid, string name)> countries = new List<(int, int, string)>
        {
            (0x1C, 67, "GERMANY_LV"), (0x1D, 69, "GERMANY_MV"), (0x6E, 77, "DE_400V_4105_18"), (0x02, 2, "NETHERLANDS"),
            (0x03, 6, "BELGIUM"), (0x08, 42, "AUSTRIA"), (0x0B, 91, "UK G59-3 230"), (0x3F, 50, "AU_2015"), (0x10, 103, "TAIWAN"), (0x01, 1, "CUSTOM"),
        };
        int countrySelector;
        int country;   // the position in countries of the country set, -1 for none

        public const int CLOCK = 784, COUNTRY = 797, METER_POWER = 560, TODAY_ENERGY = 1072, SERIAL = 1136,
            COMM_VERSION = 0xA003, DC_COUNT = 0xA01B, AC_COUNT = 0xA01C, SCALE = 0xA023, LOGIC_COUNTRY = 0xA130,
            COUNTRY_BITMAP = 0xA135, MODEL_NAME = 0xAC00, DC_VALUES = 0xB001, COUNTRY_INDEX = 0xBC21, MODBUS_ID = 0xBC23,
            DRM = 0xBC1F, DRY_CONTACT = 0xBC2D, POWER = 0xC000, AC_VALUES = 0xC001, ENERGY = 0xD000, STATUS = 0xD008,
            MODEL_CODE = 0x62FA, INTERNAL_METER = 0x6317, DRM_CODE = 0x6349, CLOUD_CONTROL = 0xEC00, UNLOCK = 0xEC63,
            WIFI_VERSION = 0xEC14, CLOUD_SELECT = 0xEC96, CLOUD_DATA = 0xEC97, COUNTRY_SELECT = 0xECE0, COUNTRY_COUNT = 0xECE1,
            COUNTRY_ENTRY = 0xECE2, COUNTRY_NAME = 0xECE3;

        public Inverter(WifiNetwork network, string serial, string model, int modelCode, int productId, int ratedPower,
                        int phases, int commVersion, int country, Portal portal)
        {
            Network = network; network.Inverter = this; Serial = serial; Model = model; ModelCode = modelCode; ProductId = productId;
            RatedPower = ratedPower; Phases = phases; this.portal = portal;
            Clock = DateTime.Now;
            var r = Registers;
            r[MODEL_CODE] = (ushort)modelCode;
            r.SetText(MODEL_NAME, model + " ", 8);
            r.SetText(SERIAL, serial, 8);
            r[COMM_VERSION] = (ushort)commVersion;            // COMM firmware, high.low
            r[COMM_VERSION + 1] = 0x0100;
            r[COMM_VERSION + 2] = 0x0108;                     // DSP firmware
            r[WIFI_VERSION] = 0x0123;
            this.country = countries.FindIndex(c => c.index == country);
            r[MODBUS_ID] = 1;
            r[LOGIC_COUNTRY] = 1;
            foreach (var c in countries) r[COUNTRY_BITMAP + c.grid / 16] |= (ushort)(1 << c.grid % 16);
            r[AC_COUNT] = (ushort)phases;
            r[DC_COUNT] = 2;
            r[SCALE] = 0x2512;                                // V 0.1, Iac 0.01, Wh 1, W 1, Idc 0.01
            r[DRM] = 0x0010;
            r[INTERNAL_METER] = (ushort)(phases == 1 ? 1 : 0);
            for (int i = 0; i < 4; i++) r[48496 + i] = (ushort)new[] { 0, 100, ratedPower, ratedPower }[i];
        }

        /// <summary>The inverter's wall clock; the app sets it through registers 784/785.</summary>
        public DateTime Clock
        {
            get { lock (clockSetAt) return new DateTime(1970, 1, 1).AddSeconds(clockSeconds + (long)clockSetAt.Elapsed.TotalSeconds); }
            set { lock (clockSetAt) { clockSeconds = (long)(value - new DateTime(1970, 1, 1)).TotalSeconds; clockSetAt.Restart(); } }
        }

        /// <summary>Output power in W: follows the sun from 05:00 to 21:00 of the inverter's clock.</summary>
        public int Power => (int)(RatedPower * Sun(Clock.TimeOfDay.TotalHours));

        static double Sun(double hour) => hour <= 5 || hour >= 21 ? 0 : Math.Sin(Math.PI * (hour - 5) / 16);

        /// <summary>Energy of the day so far in Wh (the integral of Power since 05:00).</summary>
        public long TodayEnergy
        {
            get
            {
                double h = Math.Min(Math.Max(Clock.TimeOfDay.TotalHours, 5), 21);
                return (long)(RatedPower * 16 / Math.PI * (1 - Math.Cos(Math.PI * (h - 5) / 16)));
            }
        }

        /// <summary>The household's load in W, which the meter at the grid point sees with the power.</summary>
        public int HouseLoad => 450 + (int)(250 * Math.Sin(Clock.TimeOfDay.TotalMinutes / 37));

        public long LifeEnergy => 1_234_000 + RatedPower * 5L * (Serial.Length % 7 + 100) + TodayEnergy;

        public bool Serves(byte unit) => true;

        public ushort Read(byte unit, int address)
        {
            int power = Power;
            switch (address)
            {
                case CLOCK: return (ushort)(Seconds >> 16);
                case CLOCK + 1: return (ushort)Seconds;
                case POWER: return (ushort)power;
                case STATUS: return (ushort)(power > 0 ? 2 : 0);                  // 2 ON GRID, 0 STANDBY
                case TODAY_ENERGY: return (ushort)TodayEnergy;                    // low word first
                case TODAY_ENERGY + 1: return (ushort)(TodayEnergy >> 16);
                case ENERGY + 4: return (ushort)LifeEnergy;
                case ENERGY + 5: return (ushort)(LifeEnergy >> 16);
                case METER_POWER:
                case METER_POWER + 1:
                    {
                        // Sign and magnitude, low word first: positive sells to the grid.
                        int grid = power - HouseLoad;
                        uint raw = (uint)Math.Abs(grid) | (grid < 0 ? 0x80000000u : 0u);
                        return (ushort)(address == METER_POWER ? raw : raw >> 16);
                    }
            }
            if (address >= AC_VALUES && address < AC_VALUES + 4 * Phases)
            {
                int phase = (address - AC_VALUES) / 4, volts = 2300 + 7 * phase, watts = power / Phases;
                return (ushort)(((address - AC_VALUES) % 4) switch { 0 => volts, 1 => watts * 1000 / volts, 2 => watts, _ => 5000 });
            }
            if (address >= DC_VALUES && address < DC_VALUES + 6)
            {
                int input = (address - DC_VALUES) / 3, volts = 3500 + 120 * input, watts = power * 104 / 100 / 2;
                return (ushort)(((address - DC_VALUES) % 3) switch { 0 => volts, 1 => watts * 1000 / volts, _ => watts });
            }
            lock (cloudFields)
            {
                if (address >= CLOUD_DATA && address < CLOUD_DATA + 32 && cloudSelector >= 0)
                {
                    ushort[] field;
                    return cloudFields.TryGetValue(cloudSelector, out field) ? field[address - CLOUD_DATA] : (ushort)0;
                }
                if (address == COUNTRY_COUNT) return (ushort)countries.Count;
                if (address == COUNTRY_ENTRY) return (ushort)countries[countrySelector % countries.Count].index;
                if (address >= COUNTRY_NAME && address < COUNTRY_NAME + 15)
                {
                    var text = new RegisterStore();
                    text.SetText(0, countries[countrySelector % countries.Count].name, 15);
                    return text[address - COUNTRY_NAME];
                }
            }
            foreach (var part in Parts(address, 1))
                return (ushort)part.Invoke(this, new object[] { address });
            return Registers[address];
        }

        long Seconds => (long)(Clock - new DateTime(1970, 1, 1)).TotalSeconds;

        public void Write(byte unit, int address, ushort value)
        {
            lock (cloudFields)
            {
                if (address == CLOCK) { clockHigh = value; return; }
                if (address == CLOCK + 1) { Clock = new DateTime(1970, 1, 1).AddSeconds(((long)clockHigh << 16) + value); return; }
                if (address == CLOUD_SELECT) { cloudSelector = value; return; }
                if (address >= CLOUD_DATA && address < CLOUD_DATA + 32 && cloudSelector >= 0)
                {
                    ushort[] field;
                    if (!cloudFields.TryGetValue(cloudSelector, out field)) cloudFields[cloudSelector] = field = new ushort[32];
                    field[address - CLOUD_DATA] = value;
                    if (registering) ReportRegistration();
                    return;
                }
                if (address == COUNTRY_SELECT) { countrySelector = value; return; }
                if (address == CLOUD_CONTROL && value == 0x8800) registering = true;
            }
            foreach (var part in Parts(address, 2))
                part.Invoke(this, new object[] { address, value });
            Registers[address] = value;
        }

        public bool ReadCoil(byte unit, int address) => Registers.Coil(address);
        public void WriteCoil(byte unit, int address, bool on) => Registers.SetCoil(address, on);

        /// <summary>The text of a cloud field as the app wrote it (two characters per register).</summary>
        public string CloudField(int selector)
        {
            lock (cloudFields)
            {
                ushort[] field;
                if (!cloudFields.TryGetValue(selector, out field)) return "";
                var text = new RegisterStore();
                for (int i = 0; i < field.Length; i++) text[i] = field[i];
                return text.GetText(0, field.Length);
            }
        }

        /// <summary>Once the cloud window is opened for registration (0xEC00 = 0x8800, before the fields), each field
        /// word written sends the registration as it then stands to the portal; the last is what the app wrote.</summary>
        void ReportRegistration()
        {
            portal?.InverterRegistered(Serial, CloudField(6), CloudField(7), CloudField(8), Registers[MODBUS_ID]);
        }
    }
}
