// A TCP listening socket of a stand-in: binds one exact loopback address and port, and hands
// each connection to the stand-in's handler until stopped.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Devices
{
    public sealed class Listener : IDisposable
    {
        readonly TcpListener listener;
        public readonly IPEndPoint EndPoint;

        /// <summary>Binds address:port (port 0 picks a free port); throws when it is taken.</summary>
        public Listener(string address, int port, Func<NetworkStream, Task> handler)
        {
            listener = new TcpListener(IPAddress.Parse(address), port);
            listener.Start();
            EndPoint = (IPEndPoint)listener.LocalEndpoint;
            _ = AcceptAsync(handler);
        }

        async Task AcceptAsync(Func<NetworkStream, Task> handler)
        {
            for (;;)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(async () =>
                {
                    using (client)
                    {
                        try { await handler(client.GetStream()); }
                        catch (Exception) { }
                    }
                });
            }
        }

        public void Dispose() => listener.Stop();
    }
}
