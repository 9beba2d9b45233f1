// Starts the stand-ins (CONTRACTS.md 1 and 2): the Wi-Fi air and, in each device network, the
// devices at their addresses; the proxy for the Internet. Start(folder) returns them with the
// environment the phone needs (PHONE_AIR, HTTP_PROXY, HTTPS_PROXY, NO_PROXY, SSL_CERT_FILE).
// Each network takes the first free loopback subnet 127.0.N (N from 50), so that several sets of
// stand-ins can run side by side; a router's gateway address is held (bound, not listening) so
// that no other set's device answers there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Devices
{
    public sealed class StandIns
    {
        public readonly Air Air;
        public readonly Portal Portal = new Portal();
        public readonly Downloads Downloads = new Downloads();
        public readonly Proxy Proxy;
        public readonly List<Inverter> Inverters = new List<Inverter>();
        public DataCollector DataCollector { get; private set; }
        public readonly IDictionary<string, string> Environment = new Dictionary<string, string>();
        readonly List<IDisposable> held = new List<IDisposable>();
        int nextSubnet = 50;

        StandIns(string folder)
        {
            Directory.CreateDirectory(folder);
            Air = new Air(Path.Combine(folder, "phone-air.json"));
            Proxy = new Proxy(folder, Portal, Downloads, Air);
            held.Add(Proxy);

            var dc = Join("DELTA-O9C2135000123", "02:00:00:00:32:64", -48, network =>
            {
                DataCollector = new DataCollector(network, Air, Portal);
                network.Password = DataCollector.WifiPassword;
                network.Lan = "192.168.2";
                return new[]
                {
                    new Listener(network.Address(100), 81, s => HttpResponse.ServeAsync(s, DataCollector.Handle)),
                    new Listener(network.Address(100), 502, s => ModbusServer.ServeAsync(s, DataCollector)),
                };
            });
            AddInverter("H5A2229000001A1", "H5A_222", 257, 5000, 1, 0x0205, 0x1C, "Sun5000pw", -55, "02:00:00:00:32:01");
            AddInverter("M10A120900002B7", "M10A_120", 4352, 10000, 3, 0x0120, 0, "Sun10000pw", -71, "02:00:00:00:32:02");
            Join("HomeRouter", "02:00:00:00:00:01", -40, Router("router-pass"));
            Join("Office-5G", "02:00:00:00:00:02", -79, Router(""));
            DataCollector.Router = "HomeRouter";   // a working plant's collector is on the home Wi-Fi
            Air.Write();

            var devices = new List<string> { "localhost", "127.0.0.1" };
            foreach (var n in Air.Networks) devices.AddRange(new[] { n.Address(1), n.Address(100) });
            Environment["PHONE_AIR"] = Air.File;
            Environment["HTTP_PROXY"] = Proxy.Url;
            Environment["HTTPS_PROXY"] = Proxy.Url;
            Environment["NO_PROXY"] = string.Join(",", devices);
            Environment["SSL_CERT_FILE"] = Proxy.CaFile;
        }

        public static StandIns Start(string folder) => new StandIns(folder);

        /// <summary>
        /// Sets the environment in this process for an in-process phone, before its first HTTP call:
        /// for .NET (proxy) and in the C environment too, which is where TLS reads SSL_CERT_FILE
        /// (Environment.SetEnvironmentVariable alone leaves the CA untrusted on Linux).
        /// </summary>
        public void SetProcessEnvironment()
        {
            foreach (var pair in Environment)
            {
                System.Environment.SetEnvironmentVariable(pair.Key, pair.Value);
                setenv(pair.Key, pair.Value, 1);
            }
            // .NET reads the proxy variables once per process: a later set of stand-ins gets its
            // proxy here (loopback, the devices, bypasses it as NO_PROXY says).
            System.Net.Http.HttpClient.DefaultProxy = new WebProxy(Proxy.Url, true);
        }

        [System.Runtime.InteropServices.DllImport("libc")]
        static extern int setenv(string name, string value, int overwrite);

        void AddInverter(string serial, string model, int code, int watts, int phases, int comm, int country, string password, int level, string bssid)
        {
            Join("Delta-" + serial, bssid, level, network =>
            {
                var inverter = new Inverter(network, serial, model, code, FirmwareImage.ProductIdOf(model), watts, phases, comm, country, Portal);
                network.Password = password;
                network.Lan = "192.168.50";
                var listeners = new[]
                {
                    new Listener(network.Address(1), 502, s => ModbusServer.ServeAsync(s, inverter)),
                    new Listener(network.Address(1), 5001, inverter.ServeFirmwareAsync),
                    new Listener(network.Address(1), 8899, inverter.ServeScanAsync),
                };
                // Listed only once it listens: a subnet taken by another set of stand-ins throws above.
                Inverters.Add(inverter);
                return listeners;
            });
        }

        /// <summary>A router with the field plan of the collector's network; the data collector answers
        /// at its .100 while it has joined that router.</summary>
        Func<WifiNetwork, IDisposable[]> Router(string password) => network =>
        {
            network.Password = password;
            network.Lan = "192.168.2";
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Bind(new IPEndPoint(IPAddress.Parse(network.Address(1)), 502));
            Func<NetworkStream, Task> Joined(Func<NetworkStream, Task> serve) => s => DataCollector.Router == network.Ssid ? serve(s) : Task.CompletedTask;
            return new IDisposable[]
            {
                socket,
                new Listener(network.Address(100), 81, Joined(s => HttpResponse.ServeAsync(s, DataCollector.Handle))),
                new Listener(network.Address(100), 502, Joined(s => ModbusServer.ServeAsync(s, DataCollector))),
            };
        };

        /// <summary>Puts a network in the air at the first subnet where its devices can bind.</summary>
        WifiNetwork Join(string ssid, string bssid, int level, Func<WifiNetwork, IDisposable[]> devices)
        {
            for (; nextSubnet < 255; nextSubnet++)
            {
                var network = new WifiNetwork { Ssid = ssid, Bssid = bssid, Level = level, Password = "", Subnet = "127.0." + nextSubnet };
                IDisposable[] bound;
                try { bound = devices(network); }
                catch (SocketException) { continue; }
                nextSubnet++;
                held.AddRange(bound);
                lock (Air.Networks) Air.Networks.Add(network);
                return network;
            }
            throw new InvalidOperationException("no free loopback subnet");
        }

        public void Stop()
        {
            foreach (var item in held) item.Dispose();
            held.Clear();
        }
    }
}
