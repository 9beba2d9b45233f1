// Data collector commands sent by the power control and diagnostics part:
// DRM0, zero and partial export, the dry contact, fail-safe, Modbus through the collector, the
// third-party forwarding mode, output suppression (the PCS page's GET commands at the root), the
// I-V curve and the inverters' dark-current registers (10244-10252) relayed by the collector.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Devices
{
    public sealed partial class DataCollector
    {
        public int DrmMode, DrmRate = 100, ExportMode, ExportRate = 100, SignCapacity = 5000, DryContact, DryContactSupport = 0x7F;
        public double PvCapacity = 15000;
        List<int> modbusReply;
        int modbusStatus = 2;

        [Command("app_con_req", "all_info_drm0")]
        object Drm0(JsonObject r) => new { DRMrate = DrmMode == 0 ? 100 : 0, DRMmode = DrmMode, DRMremoteoff = DrmMode == 0 ? 0 : 1 };

        [Command("app_con_drm0")]
        object Drm0Set(JsonObject r)
        {
            int mode = Int(r, "DRMmode", -1);
            if (mode != 0 && mode != 1) return new { res = new[] { "1" } };
            DrmMode = mode;
            return new { res = new[] { "0" } };
        }

        [Command("app_con_req", "all_info_zero_export")]
        object ZeroExport(JsonObject r) => new { PSmode = ExportMode, PSrate = ExportRate, SignCapacity, PVCapacity = PvCapacity };

        /// <summary>Export limit: mode 0 (off) or 3, rate 0..100 %: res 0, else 1.</summary>
        [Command("app_rs485_write_zero_export")]
        object ZeroExportSet(JsonObject r)
        {
            int mode = Int(r, "PSmode", -1), rate = Int(r, "PSrate", -1);
            if (mode < 0 || mode > 3 || rate < 0 || rate > 100) return new { res = 1 };
            ExportMode = mode; ExportRate = rate;
            SignCapacity = Int(r, "SignCapacity", SignCapacity);
            double pv;
            if (double.TryParse(Text(r, "PVCapacity"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out pv)) PvCapacity = pv;
            return new { res = 0 };
        }

        [Command("get_drycontact_status")]
        object DryContactGet(JsonObject r) => new { setting = DryContact, support = DryContactSupport };

        /// <summary>Sets the relay trigger to a supported event (0..7): ACTION 1, else 0.</summary>
        [Command("set_drycontact_status")]
        object DryContactSet(JsonObject r)
        {
            int setting = Int(r, "setting", -1);
            if (setting < 0 || setting > 7 || setting > 0 && (DryContactSupport & 1 << (setting - 1)) == 0) return new { ACTION = 0 };
            DryContact = setting;
            return new { ACTION = 1 };
        }

        /// <summary>Phase interlock on: 1 (two inverters) or 2 (three), 3 for another count, 4 with mixed links.</summary>
        [Command("fail_safe_on")]
        object FailSafeOn(JsonObject r)
        {
            var all = Inverters.Where(i => i.Listed).ToList();
            if (all.Select(i => i.Link).Distinct().Count() > 1) return new { res = 4 };
            if (all.Count != 2 && all.Count != 3) return new { res = 3 };
            Registers[134] = 1;
            return new { res = all.Count - 1 };
        }

        [Command("fail_safe_off")]
        object FailSafeOff(JsonObject r) { Registers[134] = 0; return new { res = 1 }; }

        /// <summary>Modbus through the collector: Send_Data [id, address, function, count or value]; res 1 taken.</summary>
        [Command("APP_Modbus", "Read/Write")]
        object ModbusRequest(JsonObject r)
        {
            var data = Ints(r, "Send_Data");
            if (data.Count < 4) return new { res = 0 };
            byte unit = (byte)data[0];
            int address = data[1], fc = data[2], value = data[3];
            if (!new[] { 1, 3, 4, 5, 6 }.Contains(fc)) { modbusStatus = 3; modbusReply = new List<int>(); return new { res = 1 }; }
            if (!Serves(unit)) { modbusStatus = 6; modbusReply = new List<int>(); return new { res = 1 }; }
            modbusStatus = 2;
            switch (fc)
            {
                case 1: modbusReply = Enumerable.Range(address, value).Select(a => ReadCoil(unit, a) ? 1 : 0).ToList(); break;
                case 5:
                    if (value != 0 && value != 0xFF00) { modbusStatus = 5; break; }
                    WriteCoil(unit, address, value != 0); modbusReply = new List<int> { value }; break;
                case 6: Write(unit, address, (ushort)value); modbusReply = new List<int> { value }; break;
                default:
                    if (value < 1 || value > 125) { modbusStatus = 5; break; }
                    modbusReply = Enumerable.Range(address, value).Select(a => (int)Read(unit, a)).ToList(); break;
            }
            return new { res = 1 };
        }

        [Command("APP_Modbus", "Modbus_Status")]
        object ModbusStatus(JsonObject r) => new { Status = modbusStatus, ReqData = modbusReply ?? new List<int>() };

        [Command("GET /forward_mode_on")]
        object ForwardOn(JsonObject r) { Registers[508] = 1; return new { ACTION = 1 }; }

        [Command("GET /forward_mode_off")]
        object ForwardOff(JsonObject r) { Registers[508] = 0; return new { ACTION = 1 }; }

        // ---- Output suppression (PCS): GET /?cmd=..., the settings as strings, the schedule of 48
        // half hours in 601-648 (0xFFFF = none) ----
        public string SuppressMode = "0", SuppressFile = "0", SuppressUrl = "", SuppressPlant = "", SuppressPvCapacity = "", SuppressSignCapacity = "", SuppressRate = "";

        [Command("GET /")]
        object Suppress(JsonObject r)
        {
            string cmd = Text(r, "cmd");
            if (cmd == "GetCurrTime") return new { status = "OK", time_rtc = Seconds(Clock) };
            if (cmd == "GetSuppressResult")
                return new
                {
                    errorcode = Registers[699].ToString(), PSmode = SuppressMode, PSfile = SuppressFile, PSurl = SuppressUrl, PSpid = SuppressPlant,
                    PSpvcap = SuppressPvCapacity, PSsigncap = SuppressSignCapacity, PSrate = SuppressRate,
                    rtcyear = Clock.Year.ToString(), rtcmonth = Clock.Month.ToString(), rtcday = Clock.Day.ToString(),
                    rtchour = Clock.Hour.ToString(), rtcminute = Clock.Minute.ToString(), rtcsecond = Clock.Second.ToString(),
                };
            // PowerSuppress?PSmode=N (the mode comes inside cmd) with the mode's fields: ACTION 1, or 0
            // for an unknown mode or a file on a USB stick that is not there.
            if (!cmd.StartsWith("PowerSuppress?PSmode=")) return new { ACTION = 0 };
            string mode = cmd.Substring("PowerSuppress?PSmode=".Length), file = Text(r, "PSfile");
            if (mode != "0" && mode != "1" && mode != "2" && mode != "3") return new { ACTION = 0 };
            if ((mode == "1" || mode == "2") && file != "0" && !UsbStick) return new { ACTION = 0 };
            SuppressMode = mode;
            SuppressFile = mode == "1" || mode == "2" ? file : "0";
            SuppressUrl = file == "0" ? Text(r, "PSurl") : "";
            SuppressPlant = Text(r, "PSpid");
            SuppressPvCapacity = Text(r, "PSpvcap");
            SuppressSignCapacity = Text(r, "PSsigncap");
            SuppressRate = Text(r, "PSrate");
            int rate;
            for (int slot = 0; slot < 48; slot++)
                Registers[601 + slot] = mode == "3" && int.TryParse(SuppressRate, out rate) ? (ushort)rate : (ushort)0xFFFF;
            return new { ACTION = 1 };
        }

        /// <summary>
        /// The I-V curve of a string of a connected inverter: app_con_Change_Inverter with
        /// String_Number and Max_Voltage (the url the inverter change uses too; its handler hands
        /// such requests here): res 1 when its power is outside 30-80 % of its rating, 3 when the
        /// curve is taken (2, a string current at 90 % of its maximum, does not arise below 80 % of
        /// the rating); 0 for an unknown inverter or string.
        /// </summary>
        object IvCurve(JsonObject r)
        {
            var inverter = Connected.FirstOrDefault(i => i.Id == Int(r, "id"));
            int number = Int(r, "String_Number");
            if (inverter == null || number < 1 || number > 2 || Int(r, "Max_Voltage") <= 0) return new { res = 0 };
            double share = Power(inverter) / (double)inverter.RatedPower;
            return new { res = share < 0.3 || share > 0.8 ? 1 : 3 };
        }

        // ---- Dark current of each inverter: 10244 command (bit 0 enable, bit 1 power, bit 15 on),
        // 10245 state (0 off, 1 enabled, 3 enabled and powered on), 10246 string mode, 10247
        // current / scale, 10248 power-on delay in s; 10249-10250 today's energy (Wh, low word
        // first), 10251-10252 the run time (s, low word first; kept at 0) ----
        sealed class DarkCurrentState
        {
            public readonly RegisterStore Registers = new RegisterStore();
            public bool Enabled, On;
        }
        readonly Dictionary<int, DarkCurrentState> darkCurrent = new Dictionary<int, DarkCurrentState>();

        DarkCurrentState DarkCurrentOf(int id)
        {
            DarkCurrentState state;
            if (!darkCurrent.TryGetValue(id, out state)) { state = new DarkCurrentState(); state.Registers[10248] = 600; darkCurrent[id] = state; }
            return state;
        }

        ushort DarkCurrent(Inverter inverter, int address)
        {
            if (address == 10249 || address == 10250)
            {
                long today = (long)Energy(inverter, Clock.Date, Clock);
                return (ushort)(address == 10249 ? today : today >> 16);
            }
            var state = DarkCurrentOf(inverter.Id);
            if (address == 10245) return (ushort)(!state.Enabled ? 0 : state.On ? 3 : 1);
            return state.Registers[address];
        }

        /// <summary>A write of an inverter's dark-current register; false for any other write.</summary>
        bool DarkCurrentWrite(byte unit, int address, ushort value)
        {
            if (address < 10244 || address > 10248 || !Connected.Any(i => i.Id == unit)) return false;
            var state = DarkCurrentOf(unit);
            state.Registers[address] = value;
            if (address == 10244 && (value & 1) != 0) state.Enabled = (value & 0x8000) != 0;
            if (address == 10244 && (value & 2) != 0) state.On = (value & 0x8000) != 0;
            return true;
        }
    }
}
