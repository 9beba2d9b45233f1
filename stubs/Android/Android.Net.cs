// Stand-in for Mono.Android's Android.Net: network requests for a Wi-Fi network (joined through the
// stand-in phone's radio, StandIn.Phone) and binding the process to a network.
using System.Threading.Tasks;
using Android.Net.Wifi;

namespace Android.Net
{
    public class ConnectivityManager
    {
        /// <summary>Asks the phone for the network the request names; a Wi-Fi specifier's network is
        /// joined with its passphrase. The callback hears the outcome on another thread, as on Android.</summary>
        public void RequestNetwork(NetworkRequest request, NetworkCallback networkCallback)
        {
            var wifi = request.Specifier as WifiNetworkSpecifier;
            bool joined = wifi != null && StandIn.Phone.Join(wifi.Ssid, wifi.Passphrase ?? "", wifi.Bssid?.ToString());
            var network = joined ? new Network(StandIn.Phone.Connected) : null;
            networkCallback.Network = network;
            Task.Run(() =>
            {
                if (joined)
                    networkCallback.OnAvailable(network);
                else
                    networkCallback.OnUnavailable();
            });
        }

        /// <summary>Releases the request: a Wi-Fi network joined for it is left.</summary>
        public void UnregisterNetworkCallback(NetworkCallback networkCallback)
        {
            if (networkCallback.Network != null && networkCallback.Network.Air == StandIn.Phone.Connected)
                StandIn.Phone.Leave();
        }

        /// <summary>Binds the process to the network (null unbinds); false when the network is gone.</summary>
        public bool BindProcessToNetwork(Network network)
        {
            if (network != null && network.Air != StandIn.Phone.Connected)
                return false;
            StandIn.Phone.Bound = network?.Air;
            return true;
        }

        public class NetworkCallback
        {
            /// <summary>The network the request got.</summary>
            internal Network Network { get; set; }

            public virtual void OnAvailable(Network network)
            {
            }

            public virtual void OnUnavailable()
            {
            }

            public virtual void OnBlockedStatusChanged(Network network, bool blocked)
            {
            }
        }
    }

    public class Network
    {
        internal Network(StandIn.AirNetwork air) { Air = air; }

        internal StandIn.AirNetwork Air { get; }
    }

    public class NetworkRequest
    {
        internal NetworkSpecifier Specifier { get; private set; }

        public class Builder
        {
            readonly NetworkRequest request = new NetworkRequest();

            public Builder AddTransportType(TransportType transportType) => this;

            public Builder SetNetworkSpecifier(NetworkSpecifier networkSpecifier)
            {
                request.Specifier = networkSpecifier;
                return this;
            }

            public NetworkRequest Build() => request;
        }
    }

    public abstract class NetworkSpecifier
    {
    }

    public enum TransportType
    {
        Wifi = 1,
    }

    public class MacAddress
    {
        readonly string text;

        MacAddress(string text) { this.text = text; }

        public static MacAddress FromString(string addr) => new MacAddress(addr.ToLowerInvariant());

        public override string ToString() => text;
    }
}
