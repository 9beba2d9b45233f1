// Data collector commands sent by the power control and diagnostics part (P9; notes G section 1):
// DRM0, zero and partial export, the dry contact, fail-safe, Modbus through the collector and the
// third-party forwarding mode.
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
        [Command("APP_Modbus", "Read")]
        [Command("APP_Modbus", "Write")]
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
    }
}
