// Stand-in for the phone itself: its Wi-Fi radio and the air it hears (the networks in the JSON
// file named by PHONE_AIR), the network it starts joined to (PHONE_WIFI="ssid:password"), its SIM and
// mobile data, its system settings, its location and its position (PHONE_GPS="lat,lon"). The Android
// and plug-in stand-ins answer from this state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace StandIn
{
    /// <summary>One network in the air (CONTRACTS.md 1).</summary>
    public class AirNetwork
    {
        [JsonProperty("ssid")] public string Ssid { get; set; }
        [JsonProperty("bssid")] public string Bssid { get; set; }
        [JsonProperty("password")] public string Password { get; set; } = "";
        [JsonProperty("level")] public int Level { get; set; }
        /// <summary>A loopback /24 prefix such as "127.0.50": the phone gets .2, the gateway is .1.</summary>
        [JsonProperty("subnet")] public string Subnet { get; set; }
        /// <summary>The /24 prefix the network's devices use in the field, such as "192.168.50", or null.</summary>
        [JsonProperty("lan")] public string Lan { get; set; }
    }

    public static class Phone
    {
        static readonly object gate = new object();
        static List<AirNetwork> air = new List<AirNetwork>();
        static string airRead;

        /// <summary>Android's API level (Build.VERSION.SdkInt): 29 is Android 10.</summary>
        public static int SdkInt { get; set; }
        public static bool WifiEnabled { get; set; }
        public static bool SimReady { get; set; }
        /// <summary>The system settings tables (Settings.Global and Settings.Secure).</summary>
        public static Dictionary<string, string> SystemSettings { get; } = new Dictionary<string, string>();
        /// <summary>The network the phone has joined, or null.</summary>
        public static AirNetwork Connected { get; private set; }
        /// <summary>The network the app bound its process to (ConnectivityManager.BindProcessToNetwork), or null.</summary>
        public static AirNetwork Bound { get; set; }
        /// <summary>Latitude and longitude the GPS reports, or null when it has no fix.</summary>
        public static double[] Gps { get; set; }
        /// <summary>What the phone showed besides the app's pages: toasts, settings screens, the browser.</summary>
        public static event Action<string> Notice;

        static Phone() => Reset();

        /// <summary>The phone as it is switched on: Wi-Fi on and joined to the network in PHONE_WIFI
        /// (as in the phone's own settings; else to nothing), a SIM with mobile data, location on,
        /// Android 10, and the position in PHONE_GPS.</summary>
        public static void Reset()
        {
            lock (gate)
            {
                SdkInt = 29;
                WifiEnabled = true;
                SimReady = true;
                SystemSettings.Clear();
                SystemSettings["mobile_data"] = "1";
                SystemSettings["location_providers_allowed"] = "gps,network";
                Connected = null;
                Bound = null;
                airRead = null;
                Tell();
                var gps = Environment.GetEnvironmentVariable("PHONE_GPS");
                Gps = string.IsNullOrEmpty(gps) ? null
                    : gps.Split(',').Select(v => double.Parse(v.Trim(), System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            }
            Android.Net.Wifi.WifiManager.Forget();
            var wifi = Environment.GetEnvironmentVariable("PHONE_WIFI")?.Split(new[] { ':' }, 2);
            if (!string.IsNullOrEmpty(wifi?[0]))
                Join(wifi[0], wifi.Length > 1 ? wifi[1] : "");
        }

        public static bool MobileData
        {
            get => SimReady && SystemSettings.TryGetValue("mobile_data", out var v) && v == "1";
            set => SystemSettings["mobile_data"] = value ? "1" : "0";
        }

        public static bool LocationEnabled
        {
            get => SystemSettings.TryGetValue("location_providers_allowed", out var v) && v.Contains("gps");
            set => SystemSettings["location_providers_allowed"] = value ? "gps,network" : "";
        }

        /// <summary>The networks the radio hears now: the PHONE_AIR file, read again when it changed.</summary>
        public static IList<AirNetwork> Air
        {
            get
            {
                lock (gate)
                {
                    if (!WifiEnabled)
                        return new List<AirNetwork>();
                    var path = Environment.GetEnvironmentVariable("PHONE_AIR");
                    var stamp = path == null || !File.Exists(path) ? "" : path + File.GetLastWriteTimeUtc(path).Ticks;
                    if (stamp != airRead)
                    {
                        air = stamp == "" ? new List<AirNetwork>()
                            : JsonConvert.DeserializeObject<List<AirNetwork>>(File.ReadAllText(path)) ?? new List<AirNetwork>();
                        airRead = stamp;
                    }
                    return air.ToList();
                }
            }
        }

        /// <summary>Joins the network named ssid (and bssid, when given) with the password; a wrong
        /// password or a network not in the air leaves the phone joined to nothing.</summary>
        public static bool Join(string ssid, string password, string bssid = null)
        {
            var network = Air.FirstOrDefault(n => n.Ssid == ssid
                && (string.IsNullOrEmpty(bssid) || string.Equals(n.Bssid, bssid, StringComparison.OrdinalIgnoreCase)));
            lock (gate)
            {
                if (Connected != null && Connected != network)
                    Leave();
                if (network == null || (network.Password != "" && network.Password != password))
                    return false;
                Connected = network;
                Tell();
                return true;
            }
        }

        public static void Leave()
        {
            lock (gate)
            {
                Connected = null;
                Bound = null;
                Tell();
            }
        }

        /// <summary>Tells the devices which network the phone has joined: its SSID ("" for none) in the
        /// file PHONE_AIR + ".joined", by which the Internet stand-in reaches that network's devices.</summary>
        static void Tell()
        {
            var path = Environment.GetEnvironmentVariable("PHONE_AIR");
            if (path == null || !File.Exists(path))
                return;
            File.WriteAllText(path + ".joined.tmp", Connected?.Ssid ?? "");
            if (File.Exists(path + ".joined"))
                File.Replace(path + ".joined.tmp", path + ".joined", null);
            else
                File.Move(path + ".joined.tmp", path + ".joined");
        }

        /// <summary>The phone's address in the joined network (&lt;subnet&gt;.2), or null.</summary>
        public static string IpAddress => Connected == null ? null : Connected.Subnet + ".2";

        /// <summary>The joined network's gateway (&lt;subnet&gt;.1), or null.</summary>
        public static string Gateway => Connected == null ? null : Connected.Subnet + ".1";

        /// <summary>The phone's routing: an address of the joined network's field plan (lan) reaches the
        /// same host in its loopback subnet; a loopback address is left as it is; any other has no
        /// route (null): this machine's own network, which answers any address, is not the phone's.</summary>
        public static string Route(string address)
        {
            var network = Connected;
            if (network?.Lan != null && address != null && address.StartsWith(network.Lan + "."))
                return network.Subnet + address.Substring(network.Lan.Length);
            return address != null && address.StartsWith("127.") ? address : null;
        }

        /// <summary>An IPv4 address as Android's little-endian int (0 for none).</summary>
        public static int ToAndroidInt(string address)
        {
            if (address == null)
                return 0;
            var b = address.Split('.').Select(byte.Parse).ToArray();
            return b[0] | b[1] << 8 | b[2] << 16 | b[3] << 24;
        }

        internal static void Show(string notice) => Notice?.Invoke(notice);
    }
}
