// Stand-in for the ModernHttpClient library: the message handler that hands HTTP to the phone's own
// network stack. Here that stack is .NET's HttpClientHandler, which takes the phone's proxy and CA
// settings (HTTP_PROXY, HTTPS_PROXY, NO_PROXY, SSL_CERT_FILE) from the environment.
using System.Net.Http;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
    }
}
