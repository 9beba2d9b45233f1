// Data collector commands sent by the network and registration part, and by the
// inverter-connection part for the same facts (dc1_user_reg, CheckCloudInfo, the passwords):
// the cloud account stored in the collector, its router connection and the portal it then
// reaches, its network settings, the serial number, and the Wi-Fi passwords of the collector and
// of its Wi-Fi inverters (changing one changes that network's password in the air).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;

namespace Devices
{
    public sealed partial class DataCollector
    {
        readonly List<(int id, int result)> passwordResults = new List<(int, int)>();

        /// <summary>The password as the collector keeps it: %-escaped + &amp; %.</summary>
        static string Escape(string pw) => (pw ?? "").Replace("%", "%25").Replace("+", "%2B").Replace("&", "%26");

        [Command("dc1_get_reg")]
        object GetRegistration(JsonObject r) => new { email = Email, pw = Escape(CloudPassword), plant_name = PlantName, country = Country, time_zone = RegistrationTimeZone };

        /// <summary>Stores the cloud account, plant, country and time zone in the collector: ACTION 1.</summary>
        [Command("dc1_user_reg")]
        object UserRegistration(JsonObject r)
        {
            Email = Text(r, "email");
            CloudPassword = Uri.UnescapeDataString(Text(r, "pw"));
            PlantName = Text(r, "plant_name");
            Country = Text(r, "country");
            RegistrationTimeZone = Text(r, "time_zone");
            ReachPortal();
            return new { ACTION = 1 };
        }

        /// <summary>With a router (or its Ethernet cable) and an account, the collector reaches the portal; the portal's code, or -1.</summary>
        int ReachPortal() => (Router == null && Interface != "Ethernet") || Email == "" ? -1 : Portal.DataCollectorOnline(Serial, Email, CloudPassword, PlantName);

        [Command("CheckCloudInfo")]
        object CheckCloudInfo(JsonObject r)
        {
            int portal = ReachPortal();
            return new
            {
                reg_st = Email != "" ? 1 : 0,
                fw_update_st = 0,
                cloud_on_st = portal == 0 || portal == 16 ? 1 : 0,
                action = 2,
                cloud_reg_status = portal < 0 ? 0 : portal == 0 || portal == 16 ? 1 : 2,
                router_con_status = Router != null ? 1 : 0,
                Auto_Register = 0,
                Email,
                Password = CloudPassword,
                PlantName,
                sn = Serial,
            };
        }

        /// <summary>The networks the collector hears (not its own), with their signal.</summary>
        [Command("dc1_scan_connect", "scan")]
        object ScanRouters(JsonObject r)
        {
            lock (Air.Networks)
            {
                var heard = Air.Networks.Where(n => n != Network).OrderByDescending(n => n.Level).ToList();
                return new { ssid = heard.Select(n => n.Ssid).ToList(), RSSI = heard.Select(n => n.Level.ToString()).ToList() };
            }
        }

        /// <summary>Joins a router: res [0] when the SSID is heard and the password opens it, else [1].</summary>
        [Command("dc1_scan_connect", "connect")]
        object ConnectRouter(JsonObject r)
        {
            string ssid = Text(r, "ssid"), pw = Text(r, "pw");
            WifiNetwork router;
            lock (Air.Networks) router = Air.Networks.FirstOrDefault(n => n != Network && n.Ssid == ssid);
            if (router == null || router.Password != pw) return Res(1);
            Router = ssid;
            Interface = "Wi-Fi";
            ReachPortal();
            return Res(0);
        }

        /// <summary>The collector's registration with the portal: Action 2 (done), Cloud_Status 0/16 ok, else the portal's code (30 no router).</summary>
        [Command("GET /ReqRegisterStatus")]
        object RegisterStatus(JsonObject r)
        {
            int portal = ReachPortal();
            return new { Action = 2, Cloud_Status = portal < 0 ? 30 : portal };
        }

        /// <summary>The numbers the app reads: res 1 with an account, SSID 1 with a router.</summary>
        [Command("GET /CheckCloudInfo")]
        object CheckCloudInfoGet(JsonObject r) => new { res = Email != "" ? 1 : 0, SSID = Router != null ? 1 : 0, value1 = 1 };

        [Command("GET /awp")]
        object Awp(JsonObject r)
        {
            switch (Text(r, "AGFz"))
            {
                case "Check_DC1_Support_Registration": return "ok";
                case "Transfer_To_Cloud": return Uri.UnescapeDataString(Text(r, "Pwd"));
                default: return HttpResponse.NotFound("awp " + Text(r, "AGFz"));
            }
        }

        /// <summary>Writes the collector's serial (at most 20 characters): res 0.</summary>
        [Command("app_con_write_sn")]
        object WriteSerial(JsonObject r)
        {
            string sn = Text(r, "sn");
            if (sn.Length == 0 || sn.Length > 20) return new { res = 1 };
            Serial = sn;
            Registers.SetText(120, sn, 10);
            return new { res = 0 };
        }

        object NetSettings() => new { Interface, Protocol, IP_addr = IpAddress, Subnet_Mask = SubnetMask, Gateway_IP = Gateway, DNS1 = Dns1, DNS2 = Dns2 };

        [Command("dc1_net_setting_get_ethernet")]
        object NetGet(JsonObject r) => NetSettings();

        [Command("dc1_net_setting_ethernet_set")]
        object NetSetEthernet(JsonObject r) => NetSet(r, "Ethernet");

        [Command("dc1_net_setting_wifi_set")]
        object NetSetWifi(JsonObject r) => NetSet(r, "Wi-Fi");

        /// <summary>Stores the settings; static needs valid addresses (else the old ones stay). Answers the settings now in force.</summary>
        object NetSet(JsonObject r, string interfaceName)
        {
            Interface = interfaceName;
            string protocol = Text(r, "Protocol").ToLowerInvariant();
            if (protocol == "dhcp") Protocol = "dhcp";
            else if (protocol == "static" && new[] { "IP_addr", "Subnet_Mask", "Gateway_IP" }.All(f => IPAddress.TryParse(Text(r, f), out _)))
            {
                Protocol = "static";
                IpAddress = Text(r, "IP_addr"); SubnetMask = Text(r, "Subnet_Mask"); Gateway = Text(r, "Gateway_IP");
                Dns1 = Text(r, "DNS1"); Dns2 = Text(r, "DNS2");
            }
            return NetSettings();
        }

        [Command("get_dc1_wifi_password")]
        object GetWifiPassword(JsonObject r) => new { password = WifiPassword };

        /// <summary>Changes the password of the collector's own network (8..16 characters): res 0.</summary>
        [Command("dc1_change_pw")]
        object ChangeWifiPassword(JsonObject r)
        {
            string pw = Text(r, "pw");
            if (pw.Length < 8 || pw.Length > 16) return new { res = 1 };
            WifiPassword = pw;
            Air.SetPassword(Network, pw);
            return new { res = 0 };
        }

        /// <summary>Changes the Wi-Fi password of one Wi-Fi inverter (inv_id) or all (0): res 1 = pending, see inv_change_pw_result.</summary>
        [Command("inv_change_pw")]
        object ChangeInverterPassword(JsonObject r)
        {
            string pw = Text(r, "pw");
            int id = Int(r, "inv_id");
            passwordResults.Clear();
            foreach (var inverter in Inverters.Where(i => i.Listed && i.Link == "Wifi" && (id == 0 || i.Id == id)))
            {
                bool ok = pw.Length >= 8 && pw.Length <= 16 && inverter.Connected;
                if (ok)
                {
                    inverter.Password = pw;
                    WifiNetwork network;
                    lock (Air.Networks) network = Air.Networks.FirstOrDefault(n => n.Ssid == inverter.Ssid);
                    if (network != null) Air.SetPassword(network, pw);
                }
                passwordResults.Add((inverter.Id, ok ? 1 : 2));
            }
            if (id == 0) InverterWifiPassword = pw;
            return new { res = passwordResults.Count == 0 ? 0 : 1 };
        }

        /// <summary>Per id: 1 changed, 2 failed.</summary>
        [Command("inv_change_pw_result")]
        object ChangeInverterPasswordResult(JsonObject r) => new { id = passwordResults.Select(p => p.id).ToList(), result = passwordResults.Select(p => p.result).ToList() };
    }
}
