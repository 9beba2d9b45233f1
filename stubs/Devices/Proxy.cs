// Stand-in for the Internet as the phone reaches it: an HTTP and HTTPS proxy on 127.0.0.1 with a CA
// of its own. Plain requests come with an absolute URI; https comes as CONNECT host:443, answered
// with a certificate for that host signed by the CA, then the requests inside the tunnel. Each
// request goes by host to the Internet checks, the download server or the portal. A plain request
// to an address of the field plan of the network the phone has joined (which the phone names in the
// file PHONE_AIR + ".joined") goes on to the device at that address in the network's loopback subnet,
// as the phone's Wi-Fi would carry it. Any other host gets 502.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace Devices
{
    public sealed class Proxy : IDisposable
    {
        /// <summary>Hosts the app checks the Internet with: generate_204 answers 204, the rest a page.</summary>
        public static readonly string[] InternetHosts =
            { "clients3.google.com", "www.google.com", "google.com", "www.microsoft.com", "www.vendor.example", "connectivity-check.example" };

        readonly Portal portal;
        readonly Downloads downloads;
        readonly Air air;
        static readonly HttpClient devices = new HttpClient(new SocketsHttpHandler { UseProxy = false });
        /// <summary>
        /// One CA and one CA file per process: .NET keeps the path of the trusted CA file it first
        /// reads and reads that file again later, so every set of stand-ins in a process (the tests
        /// start one each) names the same file, kept until the process ends.
        /// </summary>
        static X509Certificate2 ca;
        static string caFile;
        readonly ConcurrentDictionary<string, X509Certificate2> certificates = new ConcurrentDictionary<string, X509Certificate2>();
        readonly Listener listener;
        public readonly string CaFile;
        public string Url => "http://127.0.0.1:" + listener.EndPoint.Port;

        public Proxy(string folder, Portal portal, Downloads downloads, Air air)
        {
            this.portal = portal;
            this.downloads = downloads;
            this.air = air;
            if (ca == null)
            {
                using (var key = RSA.Create(2048))
                {
                    var request = new CertificateRequest("CN=Devices stand-in CA, O=Modbusbutton3 stand-ins", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
                    request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
                    request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
                    ca = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
                }
                caFile = Path.Combine(Path.GetTempPath(), "stand-in-ca-" + Environment.ProcessId + ".pem");
                File.WriteAllText(caFile, ca.ExportCertificatePem() + "\n");
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => File.Delete(caFile);
            }
            CaFile = caFile;
            listener = new Listener("127.0.0.1", 0, ServeAsync);
        }

        X509Certificate2 CertificateFor(string host) => certificates.GetOrAdd(host, h =>
        {
            using (var key = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=" + h, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var names = new SubjectAlternativeNameBuilder();
                names.AddDnsName(h);
                request.CertificateExtensions.Add(names.Build());
                request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
                request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
                request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                var serial = new byte[8];
                RandomNumberGenerator.Fill(serial);
                using (var signed = request.Create(ca, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1), serial))
                    return X509CertificateLoader.LoadPkcs12(signed.CopyWithPrivateKey(key).Export(X509ContentType.Pkcs12), null);
            }
        });

        async Task ServeAsync(NetworkStream stream)
        {
            var first = await HttpRequest.ReadAsync(stream);
            if (first == null) return;
            if (first.Method == "CONNECT")
            {
                string host = first.Target.Split(':')[0];
                await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
                using (var tls = new SslStream(stream))
                {
                    await tls.AuthenticateAsServerAsync(CertificateFor(host));
                    await HttpResponse.ServeAsync(tls, r => { r.Host = host; return Route(r); });
                }
                return;
            }
            var response = Route(first);
            await response.WriteAsync(stream, first.Method == "HEAD", true);
            await HttpResponse.ServeAsync(stream, Route);
        }

        HttpResponse Route(HttpRequest request)
        {
            string host = request.Host.ToLowerInvariant();
            if (InternetHosts.Contains(host))
                return request.Path == "/generate_204" ? new HttpResponse { Status = 204 }
                     : HttpResponse.Html("<html><head><title>" + host + "</title></head><body>" + host + "</body></html>");
            if (Downloads.Hosts.Contains(host) && request.Path.StartsWith("/upgrade/")) return downloads.Handle(request);
            if (Portal.Hosts.Contains(host)) return portal.Handle(request);
            var device = InJoinedNetwork(request);
            if (device != null) return Forward(request, device);
            return HttpResponse.Text("stand-in Internet: no host " + host, 502);
        }

        /// <summary>The address of a plain request in the loopback subnet of the joined network, when
        /// its host is of that network's field plan; else null.</summary>
        Uri InJoinedNetwork(HttpRequest request)
        {
            string file = air.File + ".joined", joined = File.Exists(file) ? File.ReadAllText(file) : "";
            WifiNetwork network;
            lock (air.Networks) network = air.Networks.FirstOrDefault(n => n.Ssid == joined && n.Lan != null);
            if (network == null || !request.Host.StartsWith(network.Lan + ".") || !request.Target.StartsWith("http://")) return null;
            return new UriBuilder(request.Target) { Host = network.Subnet + request.Host.Substring(network.Lan.Length) }.Uri;
        }

        static HttpResponse Forward(HttpRequest request, Uri address)
        {
            var message = new HttpRequestMessage(new HttpMethod(request.Method), address);
            if (request.Body.Length > 0)
            {
                message.Content = new ByteArrayContent(request.Body);
                if (request.Headers.TryGetValue("Content-Type", out var type)) message.Content.Headers.TryAddWithoutValidation("Content-Type", type);
            }
            try
            {
                using (var answer = devices.Send(message))
                    return new HttpResponse { Status = (int)answer.StatusCode, ContentType = answer.Content.Headers.ContentType?.ToString() ?? "text/plain", Body = answer.Content.ReadAsByteArrayAsync().Result };
            }
            catch (HttpRequestException e)
            {
                return HttpResponse.Text("stand-in Wi-Fi: no answer from " + address.Authority + ": " + e.Message, 502);
            }
        }

        public void Dispose() => listener.Dispose();
    }
}
