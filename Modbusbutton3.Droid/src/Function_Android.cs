using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Modbusbutton3.Droid;
using Xamarin.Forms;

[assembly: Dependency(typeof(Function_Android))]
namespace Modbusbutton3.Droid
{
    /// <summary>
    /// The phone's network functions: Modbus TCP with the inverter (the Wi-Fi network's gateway) and
    /// with the data collector, raw TCP and UDP frames, and joining a device's Wi-Fi.
    /// </summary>
    public class Function_Android : InterfaceFunction
    {
        const int Timeout = 3000;
        static int transaction;
        static ConnectivityManager.NetworkCallback request;

        /// <summary>What the last Modbus reply gave: its length, whether it is whole, whether it answers the request.</summary>
        class ReplyState
        {
            public int Length;
            public bool Whole;
            public bool Answers;
        }

        readonly ReplyState inverter = new ReplyState();
        readonly ReplyState collector = new ReplyState();

        static WifiManager Wifi => (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);

        static ConnectivityManager Connectivity => (ConnectivityManager)Android.App.Application.Context.GetSystemService(Context.ConnectivityService);

        /// <summary>The inverter's Wi-Fi module carries Modbus RTU frames over TCP: the reply starts with
        /// the unit and function (values from [3], as Modbus.bytetovalue reads them) and ends with its CRC.</summary>
        public byte[] ModbusTCP(ushort ID, ushort Funct, ushort Addre, ushort Len) =>
            ModbusRtu(Android.Text.Format.Formatter.FormatIpAddress(Wifi.DhcpInfo.Gateway), ID, Funct, Addre, Len, inverter);

        public int rcvlenFunc() => inverter.Length;

        public bool CRCCheckFunc() => inverter.Whole;

        public bool FormatCheckFunc() => inverter.Answers;

        public byte[] ModbusTCPd(ushort ID, ushort Funct, ushort Addre, ushort Len, string ip) => Modbus(ip, ID, Funct, Addre, Len, collector);

        public int rcvlenFuncd() => collector.Length;

        public bool CRCCheckFuncd() => collector.Whole;

        public bool FormatCheckFuncd() => collector.Answers;

        /// <summary>One Modbus TCP transaction on port 502: the request's two words are the address and
        /// the count (or the value written). Returns the reply in a buffer of at least 256 bytes; throws
        /// when no reply comes.</summary>
        static byte[] Modbus(string ip, ushort id, ushort fc, ushort address, ushort count, ReplyState state)
        {
            state.Length = 0;
            state.Whole = state.Answers = false;
            var tid = (ushort)Interlocked.Increment(ref transaction);
            byte[] frame = { (byte)(tid >> 8), (byte)tid, 0, 0, 0, 6, (byte)id, (byte)fc, (byte)(address >> 8), (byte)address, (byte)(count >> 8), (byte)count };
            using (var client = Connect(ip, 502))
            {
                var stream = client.GetStream();
                stream.Write(frame, 0, frame.Length);
                var reply = new byte[256];
                int got = 0;
                while (got < 6 || got < 6 + (reply[4] << 8 | reply[5]))
                {
                    if (got >= 6 && reply.Length < 6 + (reply[4] << 8 | reply[5]))
                        Array.Resize(ref reply, 6 + (reply[4] << 8 | reply[5]));
                    int read = stream.Read(reply, got, reply.Length - got);
                    if (read == 0)
                        break;
                    got += read;
                }
                if (got == 0)
                    throw new Exception("No Modbus reply from " + ip);
                state.Length = got;
                state.Whole = got >= 6 && got == 6 + (reply[4] << 8 | reply[5]);
                state.Answers = state.Whole && got > 7 && reply[0] == frame[0] && reply[1] == frame[1] && reply[6] == frame[6] && reply[7] == frame[7];
                return reply;
            }
        }

        /// <summary>One Modbus RTU transaction over TCP port 502. The reply's length follows from its
        /// function: a byte count for reads, 8 bytes for a write's echo, 5 for an exception.</summary>
        static byte[] ModbusRtu(string ip, ushort id, ushort fc, ushort address, ushort count, ReplyState state)
        {
            state.Length = 0;
            state.Whole = state.Answers = false;
            byte[] frame = { (byte)id, (byte)fc, (byte)(address >> 8), (byte)address, (byte)(count >> 8), (byte)count, 0, 0 };
            ushort crc = Crc16(frame, 6);
            frame[6] = (byte)crc;
            frame[7] = (byte)(crc >> 8);
            using (var client = Connect(ip, 502))
            {
                var stream = client.GetStream();
                stream.Write(frame, 0, frame.Length);
                var reply = new byte[256];
                int got = 0, want = 5;
                while (got < want)
                {
                    if (reply.Length < want)
                        Array.Resize(ref reply, want);
                    int read = stream.Read(reply, got, reply.Length - got);
                    if (read == 0)
                        break;
                    got += read;
                    if (got >= 3)
                        want = (reply[1] & 0x80) != 0 ? 5 : reply[1] <= 4 ? 5 + reply[2] : 8;
                }
                if (got == 0)
                    throw new Exception("No Modbus reply from " + ip);
                state.Length = got;
                state.Whole = got >= 5 && Crc16(reply, got - 2) == (reply[got - 2] | reply[got - 1] << 8);
                state.Answers = state.Whole && reply[0] == frame[0] && reply[1] == frame[1];
                return reply;
            }
        }

        /// <summary>Modbus CRC-16 (polynomial 0xA001, start 0xFFFF) of the first len bytes.</summary>
        static ushort Crc16(byte[] data, int len)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < len; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return crc;
        }

        /// <summary>Opens a TCP connection; the phone routes the address as its network does
        /// (StandIn.Phone.Route stands for the operating system's routing).</summary>
        static TcpClient Connect(string ip, int port)
        {
            var client = new TcpClient { ReceiveTimeout = Timeout, SendTimeout = Timeout };
            if (!client.ConnectAsync(StandIn.Phone.Route(ip), port).Wait(Timeout))
            {
                client.Dispose();
                throw new TimeoutException("No connection to " + ip + ":" + port);
            }
            return client;
        }

        /// <summary>Sends the frame over TCP and returns the reply, or null when none comes.</summary>
        static byte[] Exchange(string ip, int port, byte[] data)
        {
            try
            {
                using (var client = Connect(ip, port))
                {
                    client.GetStream().Write(data, 0, data.Length);
                    var reply = new byte[4096];
                    int got = client.GetStream().Read(reply, 0, reply.Length);
                    return got > 0 ? reply.Take(got).ToArray() : null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public byte[] SocketConnectCommend(string ip, int port, byte[] data) => Exchange(ip, port, data);

        public byte[] SocketConnectCommand(string ip, int port, byte[] data) => Exchange(ip, port, data);

        /// <summary>Sends the command followed by cmdLength bytes of data.</summary>
        public byte[] SocketConnect_FlashWrite(string ip, int port, byte[] cmd, int cmdLength, byte[] data) =>
            Exchange(ip, port, cmd.Concat(data.Take(cmdLength)).ToArray());

        public byte[] SocketConnectScan(string ip, int port, byte[] data) => Exchange(ip, port, data);

        public byte[] UDPConnectCommend(string ip, int port, byte[] data)
        {
            try
            {
                using (var udp = new UdpClient())
                {
                    udp.Send(data, data.Length, StandIn.Phone.Route(ip), port);
                    var receive = udp.ReceiveAsync();
                    return receive.Wait(Timeout) ? receive.Result.Buffer : null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Whether a TCP connection to the port opens.</summary>
        public Task<bool> EthernetConnectCommend(string ip, int port) => Task.Run(() =>
        {
            try
            {
                using (Connect(ip, port))
                    return true;
            }
            catch (Exception)
            {
                return false;
            }
        });

        /// <summary>Joins the access point with the password and binds the process to it; from Android
        /// 10 through a network request, before it through a saved network. Blocks until the phone answers.</summary>
        public bool BindToWifi_wo_timeout(string ssid, string pw)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
            {
                var specifier = new WifiNetworkSpecifier.Builder().SetSsid(ssid).SetWpa2Passphrase(pw).Build();
                var networkRequest = new NetworkRequest.Builder().AddTransportType(TransportType.Wifi).SetNetworkSpecifier(specifier).Build();
                var callback = new BindCallback();
                if (request != null)
                    Connectivity.UnregisterNetworkCallback(request);
                request = callback;
                Connectivity.RequestNetwork(networkRequest, callback);
                return callback.Result.Task.Result;
            }
            var config = new WifiConfiguration { Ssid = "\"" + ssid + "\"", PreSharedKey = "\"" + pw + "\"" };
            config.AllowedKeyManagement.Set((int)KeyManagementType.WpaPsk);
            int id = Wifi.AddNetwork(config);
            Wifi.Disconnect();
            Wifi.EnableNetwork(id, true);
            Wifi.Reconnect();
            for (int i = 0; i < 10 && Wifi.ConnectionInfo.SupplicantState != SupplicantState.Completed; i++)
                Thread.Sleep(1000);
            return Wifi.ConnectionInfo.SSID == "\"" + ssid + "\"";
        }

        class BindCallback : ConnectivityManager.NetworkCallback
        {
            public readonly TaskCompletionSource<bool> Result = new TaskCompletionSource<bool>();

            public override void OnAvailable(Network network) => Result.TrySetResult(Connectivity.BindProcessToNetwork(network));

            public override void OnUnavailable() => Result.TrySetResult(false);
        }

        public Task<bool> iOS_BindToWifi_wo_timeout(string ssid, string pw) => Task.Run(() => BindToWifi_wo_timeout(ssid, pw));

        /// <summary>Releases the network request and the binding: the phone goes back to its default network.</summary>
        public void Clear_Network_Binding()
        {
            if (request != null)
                Connectivity.UnregisterNetworkCallback(request);
            request = null;
            Connectivity.BindProcessToNetwork(null);
        }

        /// <summary>Unbinds the process from any network; true when done.</summary>
        public bool Unbind_No_Network() => Connectivity.BindProcessToNetwork(null);

        public void LaunchApp2() => gosetting();

        /// <summary>Opens the phone's Wi-Fi settings.</summary>
        public void gosetting() =>
            Android.App.Application.Context.StartActivity(new Intent(Android.Provider.Settings.ActionWirelessSettings).AddFlags(ActivityFlags.NewTask));

        /// <summary>Opens the phone's Wi-Fi panel over the app.</summary>
        public void Popup_WiFi_Setting() =>
            Android.App.Application.Context.StartActivity(new Intent("android.settings.panel.action.WIFI").AddFlags(ActivityFlags.NewTask));
    }
}
