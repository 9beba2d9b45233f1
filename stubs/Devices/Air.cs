// The Wi-Fi air the stand-in phone sees (CONTRACTS.md 1): one entry per network with its SSID,
// BSSID, password ("" = open), signal, loopback subnet and the address plan the device gives its
// network in the field (lan, e.g. "192.168.50"), written to the PHONE_AIR file. The
// file is written again whenever a device changes its network's password.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Devices
{
    public sealed class WifiNetwork
    {
        public string Ssid, Bssid, Password, Subnet, Lan;
        public int Level;
        /// <summary>The inverter whose network this is; null for the data collector's and the routers'.</summary>
        public Inverter Inverter;

        /// <summary>The address of a host in this network: Address(1) is the gateway.</summary>
        public string Address(int host) => Subnet + "." + host;
    }

    public sealed class Air
    {
        public readonly List<WifiNetwork> Networks = new List<WifiNetwork>();
        public readonly string File;

        public Air(string file) { File = file; }

        public void Write()
        {
            var entries = new List<object>();
            lock (Networks)
                foreach (var n in Networks)
                    entries.Add(new { ssid = n.Ssid, bssid = n.Bssid, password = n.Password, level = n.Level, subnet = n.Subnet, lan = n.Lan });
            string temp = File + ".tmp";
            System.IO.File.WriteAllText(temp, JsonSerializer.Serialize(entries, new JsonSerializerOptions { WriteIndented = true }));
            System.IO.File.Move(temp, File, true);
        }

        public void SetPassword(WifiNetwork network, string password)
        {
            lock (Networks) network.Password = password;
            Write();
        }
    }
}
