// Stand-in for the data collector ("DC1") in its own Wi-Fi network, at <subnet>.100: JSON over
// HTTP on port 81 (a POST to the root whose field "url" names the command and, for some commands,
// "request" the sub-command; a few commands are GETs of a path) and Modbus on port 502 (unit 1 is
// the collector itself; unit = an inverter's id reads that inverter's registers through it).
// Its state: its inverters (RS485 and Wi-Fi, with serials and ids), grid settings, clock and time
// zone, network settings, passwords, cloud registration, logs, production and firmware.
//
// Adding commands: each part of the app keeps the commands it sends in a file of its own,
// DataCollector.<Part>.cs, holding `partial class DataCollector` methods marked
//     [Command("url")]  or  [Command("url", "request")]  or  [Command("GET /path")]  or  [Command("upload")]
// that take the request (a JsonObject; a GET's query fields, an upload's file under "file") and
// return the answer: an object sent as JSON, a string sent as text, or an HttpResponse. The
// commands are found by their attribute when the collector starts, so no shared file is edited;
// a (url, request) pair may be declared once only. [Command("url")] answers every request of that
// url that no [Command("url", "request")] takes. Files: CloudEntry, Home, Inverters,
// Network, Maintenance, PowerControl.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Devices
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandAttribute : Attribute
    {
        public readonly string Url, Request;
        public CommandAttribute(string url, string request = null) { Url = url; Request = request; }
    }

    public sealed partial class DataCollector : IModbusDevice
    {
        /// <summary>An inverter the collector knows: on its RS485 bus or joined over Wi-Fi.</summary>
        public sealed class Inverter
        {
            public int Id, Section = 1, RatedPower = 5000, GridIndex = 0x1C;
            public string Serial, Model = "H5A_222", Link = "RS485", Password = "";
            public bool Listed, Connected, Locked;
            public string Ssid => "Delta-" + Serial;
        }

        public readonly WifiNetwork Network;
        public readonly Air Air;
        public readonly Portal Portal;
        public readonly RegisterStore Registers = new RegisterStore();
        public readonly List<Inverter> Inverters = new List<Inverter>();
        /// <summary>Inverters on the bus or in the air that the collector has not listed yet.</summary>
        public readonly List<Inverter> Unlisted = new List<Inverter>();

        public string Serial = "O9C2135000123", Firmware = "2.74", WifiFirmware = "1.06";
        /// <summary>The password of the collector's own Wi-Fi network, and of its Wi-Fi inverters' networks.</summary>
        public string WifiPassword = "MITEDEX1", InverterWifiPassword = "Sun5000pw";
        public string TimeZone = "GMT+1";
        public List<string> TimeServers = new List<string> { "pool.ntp.org", "time.google.com" };
        public int TimePeriod = 168, TimeSyncEnable = 1;
        TimeSpan clockOffset = TimeSpan.Zero;
        public string Interface = "Wi-Fi", Protocol = "dhcp", IpAddress = "", SubnetMask = "255.255.255.0", Gateway = "", Dns1 = "", Dns2 = "";
        public string Email = "", CloudPassword = "", PlantName = "", Country = "", RegistrationTimeZone = "";
        public string Router;   // the SSID of the router the collector has joined, or null
        public readonly List<(DateTime time, int id, string text)> Events = new List<(DateTime, int, string)>();
        public readonly List<(DateTime time, int id, bool connected)> Connections = new List<(DateTime, int, bool)>();

        readonly Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>();

        public DataCollector(WifiNetwork network, Air air, Portal portal)
        {
            Network = network; Air = air; Portal = portal;
            foreach (var method in typeof(DataCollector).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                foreach (var command in method.GetCustomAttributes<CommandAttribute>())
                {
                    string key = Key(command.Url, command.Request);
                    if (commands.ContainsKey(key)) throw new InvalidOperationException("data collector command declared twice: " + key);
                    commands[key] = method;
                }
            IpAddress = network.Address(100); Gateway = network.Address(1);
            Registers[101] = 1;                           // connection mode: 1 RS485, 2 Wi-Fi, 11 both
            Registers[106] = 0x0001; Registers[107] = 0x0003;   // model: with meter (3)
            Registers.SetText(120, Serial, 10);
            Registers[133] = 2;                           // plant type: feed-in with meter
            Registers[137] = 2024; Registers[138] = 3; Registers[139] = 18;   // start date
            int now = (int)DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
            for (int id = 1; id <= 3; id++)
            {
                var inverter = new Inverter { Id = id, Serial = "H5A2229000" + (100 + id) + "A" + id, Listed = true, Connected = true };
                Inverters.Add(inverter);
                Connections.Add((DateTime.Now.AddHours(-3 - id), id, true));
            }
            Unlisted.Add(new Inverter { Id = 0, Serial = "H5A2229000199B4" });
            Events.Add((DateTime.Now.AddDays(-2), 2, "W07 Grid frequency out of range"));
            Events.Add((DateTime.Now.AddHours(-5), 1, "E01 Grid voltage too high"));
        }

        static string Key(string url, string request) => request == null ? url : url + "\n" + request;

        /// <summary>The collector's wall clock (its RTC, in its time zone).</summary>
        public DateTime Clock
        {
            get => DateTime.Now + clockOffset;
            set => clockOffset = value - DateTime.Now;
        }

        public static long Seconds(DateTime time) => (long)(time - new DateTime(1970, 1, 1)).TotalSeconds;

        /// <summary>Output power of one inverter in W: the sun over the collector's clock.</summary>
        public int Power(Inverter inverter)
        {
            if (!inverter.Connected) return 0;
            double h = Clock.TimeOfDay.TotalHours;
            return h <= 5 || h >= 21 ? 0 : (int)(inverter.RatedPower * Math.Sin(Math.PI * (h - 5) / 16) * (0.9 + 0.02 * inverter.Id));
        }

        /// <summary>Energy of one inverter in Wh between two times (the integral of its power).</summary>
        public double Energy(Inverter inverter, DateTime from, DateTime to)
        {
            double total = 0;
            for (var day = from.Date; day < to; day = day.AddDays(1))
            {
                double a = Math.Max(5, day == from.Date ? from.TimeOfDay.TotalHours : 0), b = Math.Min(21, to < day.AddDays(1) ? (to - day).TotalHours : 24);
                if (b > a) total += inverter.RatedPower * (0.9 + 0.02 * inverter.Id) * 16 / Math.PI * (Math.Cos(Math.PI * (a - 5) / 16) - Math.Cos(Math.PI * (b - 5) / 16));
            }
            return total;
        }

        public List<Inverter> Connected => Inverters.Where(i => i.Listed && i.Connected).ToList();

        // ---- HTTP --------------------------------------------------------------------------

        public HttpResponse Handle(HttpRequest request)
        {
            JsonObject body;
            string url, sub;
            if (request.Method == "GET")
            {
                body = new JsonObject();
                foreach (var field in HttpRequest.ParseForm(request.Query)) body[field.Key] = field.Value;
                url = "GET " + request.Path;
                sub = null;
            }
            else if (request.Headers.TryGetValue("Content-Type", out var type) && type.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
            {
                body = new JsonObject { ["file"] = Convert.ToBase64String(Upload(request, out var name)), ["filename"] = name };
                url = "upload";
                sub = null;
            }
            else
            {
                try { body = JsonNode.Parse(request.Text) as JsonObject; }
                catch (JsonException) { body = null; }
                if (body == null) return HttpResponse.Text("bad request", 400);
                url = (string)body["url"];
                sub = body["request"] is JsonValue v && v.TryGetValue<string>(out var s) ? s : null;
            }
            MethodInfo method;
            if (!commands.TryGetValue(Key(url, sub), out method) && !commands.TryGetValue(Key(url, null), out method))
                return HttpResponse.Text("unknown command", 404);
            object answer;
            lock (Inverters) answer = method.Invoke(this, new object[] { body });
            return answer as HttpResponse ?? (answer is string text ? HttpResponse.Text(text) : HttpResponse.Json(answer));
        }

        /// <summary>The bytes of the first part of a multipart body.</summary>
        static byte[] Upload(HttpRequest request, out string name)
        {
            string type = request.Headers["Content-Type"];
            string boundary = type.Substring(type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase) + 9).Trim('"');
            var body = request.Body;
            string text = Encoding.Latin1.GetString(body);
            int start = text.IndexOf("--" + boundary);
            int head = text.IndexOf("\r\n\r\n", start) + 4;
            int end = text.IndexOf("\r\n--" + boundary, head);
            string headers = text.Substring(start, head - start);
            int at = headers.IndexOf("filename=");
            name = at < 0 ? "" : headers.Substring(at + 9).Split(';', '\r')[0].Trim('"');
            return body.Skip(head).Take(end - head).ToArray();
        }

        /// <summary>Reads a JSON field as int (numbers and numeric strings).</summary>
        public static int Int(JsonObject request, string name, int otherwise = 0)
        {
            var node = request[name];
            if (node is JsonValue value)
            {
                if (value.TryGetValue<int>(out var i)) return i;
                if (value.TryGetValue<string>(out var s) && int.TryParse(s, out i)) return i;
                if (value.TryGetValue<double>(out var d)) return (int)d;
            }
            return otherwise;
        }

        public static string Text(JsonObject request, string name) =>
            request[name] is JsonValue value ? (value.TryGetValue<string>(out var s) ? s : value.ToJsonString()) : "";

        public static List<int> Ints(JsonObject request, string name) =>
            request[name] is JsonArray array ? array.Select(n => n is JsonValue v && v.TryGetValue<int>(out var i) ? i : (int.TryParse(n?.ToString(), out var j) ? j : 0)).ToList() : new List<int>();

        public static List<string> Texts(JsonObject request, string name) =>
            request[name] is JsonArray array ? array.Select(n => n is JsonValue v && v.TryGetValue<string>(out var s) ? s : n?.ToJsonString() ?? "").ToList() : new List<string>();

        // ---- Modbus ------------------------------------------------------------------------

        public bool Serves(byte unit) { lock (Inverters) return unit == 1 || Connected.Any(i => i.Id == unit); }

        public ushort Read(byte unit, int address)
        {
            lock (Inverters)
            {
                if (address >= 10000 && address < 12000)
                {
                    var inverter = Connected.FirstOrDefault(i => i.Id == unit);
                    return inverter == null ? (ushort)0xFFFF : InverterRegister(inverter, address);
                }
                var all = Connected;
                long today = (long)all.Sum(i => Energy(i, Clock.Date, Clock)) / 100, total = (long)all.Sum(i => 9_000_000 + Energy(i, Clock.Date, Clock)) / 100;
                int power = all.Sum(Power), house = 700;
                switch (address)
                {
                    case 101: return (ushort)(Registers[101] & 0xFF);
                    case 130: return (ushort)(int.Parse(Firmware.Split('.')[0]) << 8 | int.Parse(Firmware.Split('.')[1]));
                    case 180:
                        {
                            int bits = 0;
                            foreach (var i in all) if (i.Id >= 1 && i.Id <= 16) bits |= 1 << (i.Id <= 8 ? i.Id - 1 : i.Id - 9 + 8);
                            return (ushort)((bits & 0xFF) | (bits >> 8) << 8);
                        }
                    case 200: return (ushort)total;
                    case 201: return (ushort)(total >> 16);
                    case 202: return (ushort)today;
                    case 203: return (ushort)(today >> 16);
                    case 204: return (ushort)(power / 100);
                    case 205: return 0;
                    case 206: return (ushort)(power / 100);
                    case 533: return (ushort)(int.Parse(WifiFirmware.Split('.')[0]) << 8 | int.Parse(WifiFirmware.Split('.')[1]));
                    // the meter at the grid, per phase, W: what the plant feeds in (+) or buys (-)
                    case 20619: case 20620: return SignMagnitude((power - house) / 3, address - 20619);
                    case 20621: case 20622: return SignMagnitude((power - house) / 3, address - 20621);
                    case 20623: case 20624: return SignMagnitude(power - house - 2 * ((power - house) / 3), address - 20623);
                }
                return Registers[address];
            }
        }

        static ushort SignMagnitude(int watts, int word)
        {
            uint raw = (uint)Math.Abs(watts) | (watts < 0 ? 0x80000000u : 0u);
            return (ushort)(word == 0 ? raw : raw >> 16);   // low word first, as the app reads a pair
        }

        /// <summary>An inverter's registers as the collector relays them (slave = inverter id).</summary>
        ushort InverterRegister(Inverter inverter, int address)
        {
            if (address >= 10244 && address <= 10252) return DarkCurrent(inverter, address);
            int power = Power(inverter);
            long today = (long)Energy(inverter, Clock.Date, Clock), total = 9_000_000 + today;
            var text = new RegisterStore();
            text.SetText(11000, inverter.Model, 8);
            text.SetText(10135, inverter.Serial, 12);
            switch (address)
            {
                case 10103: return 2;            // MPPT groups
                case 10104: return 1;            // outputs
                case 10108: return 2;            // strings
                case 10109: return 1; case 10110: return 1; case 10111: return 1; case 10112: return 1; case 10113: return 1;
                case 10123: return 0x0205; case 10124: return 0x0108; case 10125: return 0x0103; case 10126: return 0xFFFF; case 10127: return 0x0101;
                case 10190: return 52; case 10191: return 18;
                case 10192: return (ushort)today; case 10193: return (ushort)(today >> 16);
                case 10194: return (ushort)(inverter.Locked ? 4 : power > 0 ? 2 : 0);
                case 10196: return (ushort)total; case 10197: return (ushort)(total >> 16); case 10198: return 0;
                case 10149: return 2300; case 10150: return (ushort)(power * 100 / 230); case 10151: return (ushort)power; case 10152: return 5000;
                case 10162: case 10165: return (ushort)(3500 + (address - 10162) * 40);
                case 10163: case 10166: return (ushort)(power * 100 / 2 / 350);
                case 10164: case 10167: return (ushort)(power / 2);
            }
            if (address >= 10300 && address < 10304) return (ushort)(power * 100 / 4 / 350);
            if (address >= 10800 && address < 10890)
            {
                var events = Events.Where(e => e.id == inverter.Id).OrderByDescending(e => e.time).ToList();
                int n = (address - 10800) / 3, field = (address - 10800) % 3;
                if (n >= events.Count) return 0;
                long t = Seconds(events[n].time);
                return (ushort)(field == 0 ? t : field == 1 ? t >> 16 : int.Parse(events[n].text.Substring(1, 2)) + (events[n].text[0] == 'W' ? 208 : events[n].text[0] == 'E' ? 128 : 0));
            }
            if (address >= 11000 && address < 11008 || address >= 10135 && address < 10147) return text[address];
            return 0;
        }

        public void Write(byte unit, int address, ushort value) { lock (Inverters) if (!DarkCurrentWrite(unit, address, value)) Registers[address] = value; }
        public bool ReadCoil(byte unit, int address) => Registers.Coil(address);
        public void WriteCoil(byte unit, int address, bool on) => Registers.SetCoil(address, on);

        /// <summary>The mode register 101 as the inverters are linked: 1 RS485, 2 Wi-Fi, 11 both.</summary>
        public void UpdateMode()
        {
            bool rs485 = Inverters.Any(i => i.Listed && i.Link == "RS485"), wifi = Inverters.Any(i => i.Listed && i.Link == "Wifi");
            if (Registers[101] != 10) Registers[101] = (ushort)(rs485 && wifi ? 11 : wifi ? 2 : 1);
        }
    }
}
