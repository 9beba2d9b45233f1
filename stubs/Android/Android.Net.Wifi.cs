// Stand-in for Mono.Android's Android.Net.Wifi and Java.Util.BitSet: the Wi-Fi manager of the stand-in
// phone (StandIn.Phone). Scans read the air (PHONE_AIR); saved networks, enabling one and reconnecting
// join it with its key, as Android does; the connection info and DHCP info describe the joined network.
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace Android.Net.Wifi
{
    public class WifiManager
    {
        static readonly object gate = new object();
        static readonly List<WifiConfiguration> saved = new List<WifiConfiguration>();
        static int nextId;
        static int enabledId = -1;

        static string Unquote(string text) =>
            text != null && text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;

        /// <summary>Forgets the saved networks (the phone as new).</summary>
        internal static void Forget()
        {
            lock (gate)
            {
                saved.Clear();
                enabledId = -1;
            }
        }

        public bool IsWifiEnabled => Phone.WifiEnabled;

        public bool SetWifiEnabled(bool enabled)
        {
            Phone.WifiEnabled = enabled;
            if (!enabled)
                Phone.Leave();
            return true;
        }

        public bool StartScan() => Phone.WifiEnabled;

        public IList<ScanResult> ScanResults => Phone.Air.Select(n => new ScanResult
        {
            Ssid = n.Ssid,
            Bssid = n.Bssid,
            Level = n.Level,
            Capabilities = n.Password == "" ? "[ESS]" : "[WPA2-PSK-CCMP][ESS]",
        }).ToList();

        public IList<WifiConfiguration> ConfiguredNetworks
        {
            get
            {
                lock (gate)
                    return saved.Select(c => c.Copy()).ToList();
            }
        }

        public int AddNetwork(WifiConfiguration config)
        {
            if (config?.Ssid == null)
                return -1;
            lock (gate)
            {
                var copy = config.Copy();
                copy.NetworkId = nextId++;
                saved.Add(copy);
                return copy.NetworkId;
            }
        }

        /// <summary>
        /// Always true and stores nothing. Networks added here live only until Forget or the
        /// process ends, whereas on Android this call writes the saved networks to persistent
        /// storage.
        /// </summary>
        public bool SaveConfiguration() => true;

        public bool RemoveNetwork(int netId)
        {
            lock (gate)
            {
                var config = saved.FirstOrDefault(c => c.NetworkId == netId);
                if (config == null)
                    return false;
                saved.Remove(config);
                if (Phone.Connected?.Ssid == Unquote(config.Ssid))
                    Phone.Leave();
                return true;
            }
        }

        /// <summary>Enables the saved network; with attemptConnect the phone leaves its network and joins this one.</summary>
        public bool EnableNetwork(int netId, bool attemptConnect)
        {
            lock (gate)
            {
                if (!saved.Any(c => c.NetworkId == netId))
                    return false;
                enabledId = netId;
            }
            if (attemptConnect)
                Reconnect();
            return true;
        }

        public bool DisableNetwork(int netId)
        {
            lock (gate)
            {
                var config = saved.FirstOrDefault(c => c.NetworkId == netId);
                if (config == null)
                    return false;
                if (enabledId == netId)
                    enabledId = -1;
                if (Phone.Connected?.Ssid == Unquote(config.Ssid))
                    Phone.Leave();
                return true;
            }
        }

        public bool Disconnect()
        {
            Phone.Leave();
            return true;
        }

        /// <summary>Joins the enabled saved network with its key, if not joined already.</summary>
        public bool Reconnect()
        {
            WifiConfiguration config;
            lock (gate)
                config = saved.FirstOrDefault(c => c.NetworkId == enabledId);
            if (config != null && Phone.Connected?.Ssid != Unquote(config.Ssid))
                Phone.Join(Unquote(config.Ssid), Unquote(config.PreSharedKey) ?? "");
            return config != null;
        }

        public WifiInfo ConnectionInfo
        {
            get
            {
                var network = Phone.Connected;
                int id;
                lock (gate)
                    id = network == null ? -1 : saved.FirstOrDefault(c => Unquote(c.Ssid) == network.Ssid)?.NetworkId ?? -1;
                return new WifiInfo
                {
                    SSID = network == null ? "<unknown ssid>" : "\"" + network.Ssid + "\"",
                    BSSID = network?.Bssid,
                    IpAddress = Phone.ToAndroidInt(Phone.IpAddress),
                    NetworkId = id,
                    SupplicantState = network == null ? SupplicantState.Disconnected : SupplicantState.Completed,
                };
            }
        }

        public DhcpInfo DhcpInfo => new DhcpInfo
        {
            IpAddress = Phone.ToAndroidInt(Phone.IpAddress),
            Gateway = Phone.ToAndroidInt(Phone.Gateway),
        };
    }

    public class ScanResult
    {
        public string Ssid { get; set; }
        public string Bssid { get; set; }
        public int Level { get; set; }
        public string Capabilities { get; set; }
    }

    public class WifiConfiguration
    {
        /// <summary>The SSID in double quotes, as Android keeps it.</summary>
        public string Ssid { get; set; }
        /// <summary>The passphrase in double quotes.</summary>
        public string PreSharedKey { get; set; }
        public int NetworkId { get; set; } = -1;
        public Java.Util.BitSet AllowedKeyManagement { get; } = new Java.Util.BitSet();

        internal WifiConfiguration Copy() => (WifiConfiguration)MemberwiseClone();
    }

    public enum KeyManagementType
    {
        None = 0,
        WpaPsk = 1,
        WpaEap = 2,
    }

    public class WifiInfo
    {
        /// <summary>The SSID in double quotes, or "&lt;unknown ssid&gt;" when not joined.</summary>
        public string SSID { get; internal set; }
        /// <summary>The access point's MAC address, or null when not joined.</summary>
        public string BSSID { get; internal set; }
        /// <summary>The phone's address as a little-endian int.</summary>
        public int IpAddress { get; internal set; }
        public int NetworkId { get; internal set; }
        public SupplicantState SupplicantState { get; internal set; }
    }

    public sealed class SupplicantState
    {
        readonly string name;

        SupplicantState(string name) { this.name = name; }

        public static SupplicantState Completed { get; } = new SupplicantState("COMPLETED");
        public static SupplicantState Disconnected { get; } = new SupplicantState("DISCONNECTED");

        public override string ToString() => name;
    }

    public class DhcpInfo
    {
        public int IpAddress { get; set; }
        public int Gateway { get; set; }
    }

    public class WifiNetworkSpecifier : NetworkSpecifier
    {
        internal string Ssid { get; private set; }
        internal MacAddress Bssid { get; private set; }
        internal string Passphrase { get; private set; }

        public class Builder
        {
            readonly WifiNetworkSpecifier specifier = new WifiNetworkSpecifier();

            public Builder SetSsid(string ssid)
            {
                specifier.Ssid = ssid;
                return this;
            }

            public Builder SetBssid(MacAddress bssid)
            {
                specifier.Bssid = bssid;
                return this;
            }

            public Builder SetWpa2Passphrase(string passphrase)
            {
                specifier.Passphrase = passphrase;
                return this;
            }

            /// <summary>
            /// Gives back the builder's single specifier with no checks, so a Set call made after
            /// Build changes a specifier already handed out. Android's Build instead creates a new
            /// specifier and validates the settings.
            /// </summary>
            public WifiNetworkSpecifier Build() => specifier;
        }
    }
}

namespace Java.Util
{
    public class BitSet
    {
        readonly HashSet<int> bits = new HashSet<int>();

        public void Set(int bitIndex) => bits.Add(bitIndex);
    }
}
