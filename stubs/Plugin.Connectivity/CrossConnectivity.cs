// Stand-in for the Plugin.Connectivity library: answers from the stand-in phone's network state
// (StandIn.Phone). The phone is connected through its Wi-Fi network and through mobile data; a host
// on the phone's loopback networks is tried directly, a host on the Internet through the phone's
// proxy (HTTPS_PROXY/HTTP_PROXY), which is where the stand-ins' Internet is.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;
using StandIn;

namespace Plugin.Connectivity.Abstractions
{
    public enum ConnectionType
    {
        Cellular,
        WiFi,
    }

    public interface IConnectivity : IDisposable
    {
        bool IsConnected { get; }
        IEnumerable<ConnectionType> ConnectionTypes { get; }
        Task<bool> IsReachable(string host, int msTimeout = 5000);
        Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000);
        void ShowMobileDataSettings();
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        static IConnectivity current;

        public static IConnectivity Current => current ?? (current = new PhoneConnectivity());

        public static void DisposeCurrent()
        {
            current?.Dispose();
            current = null;
        }
    }

    class PhoneConnectivity : IConnectivity
    {
        public bool IsConnected => Phone.Connected != null || Phone.MobileData;

        public IEnumerable<ConnectionType> ConnectionTypes
        {
            get
            {
                var types = new List<ConnectionType>();
                if (Phone.Connected != null)
                    types.Add(ConnectionType.WiFi);
                if (Phone.MobileData)
                    types.Add(ConnectionType.Cellular);
                return types;
            }
        }

        /// <summary>Whether the host answers on its web port.</summary>
        public Task<bool> IsReachable(string host, int msTimeout = 5000) => IsRemoteReachable(host, 80, msTimeout);

        /// <summary>Whether a connection to the host's port opens within the time; the host may be
        /// given as an address such as "https://host/path".</summary>
        public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
        {
            if (!IsConnected)
                return false;
            if (Uri.TryCreate(host, UriKind.Absolute, out var uri) && uri.Host != "")
                host = uri.Host;
            var proxy = Environment.GetEnvironmentVariable("HTTPS_PROXY") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
            bool direct = IPAddress.TryParse(host, out var address) && IPAddress.IsLoopback(address);
            if (!direct && proxy == null)
                return false;
            using (var client = new TcpClient())
            {
                try
                {
                    var target = direct ? new Uri("tcp://" + host + ":" + port) : new Uri(proxy);
                    var connect = client.ConnectAsync(target.Host, target.Port);
                    if (await Task.WhenAny(connect, Task.Delay(msTimeout)) != connect || !client.Connected)
                        return false;
                    if (direct)
                        return true;
                    // The proxy opens a tunnel to the host's port when the host can be reached.
                    var stream = client.GetStream();
                    var request = System.Text.Encoding.ASCII.GetBytes("CONNECT " + host + ":" + port + " HTTP/1.1\r\nHost: " + host + ":" + port + "\r\n\r\n");
                    await stream.WriteAsync(request, 0, request.Length);
                    var read = new StreamReader(stream).ReadLineAsync();
                    if (await Task.WhenAny(read, Task.Delay(msTimeout)) != read)
                        return false;
                    var status = (await read)?.Split(' ');
                    return status != null && status.Length > 1 && status[1] == "200";
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>Opens the phone's mobile data settings over the app.</summary>
        public void ShowMobileDataSettings() =>
            Android.App.Application.Context.StartActivity(new Android.Content.Intent(Android.Provider.Settings.ActionDataRoamingSettings));

        public void Dispose()
        {
        }
    }
}
