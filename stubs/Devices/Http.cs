// Plain HTTP/1.1 as the stand-ins speak it: one request read from a stream, one response written
// back, kept alive while the client wants. Used by the data collector (port 81) and the proxy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Devices
{
    public sealed class HttpRequest
    {
        public string Method, Target, Version;
        public string Host, Path, Query;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = Array.Empty<byte>();

        public string Text => Encoding.UTF8.GetString(Body);

        /// <summary>The fields of a form-urlencoded body and of the query string.</summary>
        public Dictionary<string, string> Form()
        {
            var form = ParseForm(Query);
            string type;
            if (Headers.TryGetValue("Content-Type", out type) && type.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
                foreach (var pair in ParseForm(Text)) form[pair.Key] = pair.Value;
            return form;
        }

        public static Dictionary<string, string> ParseForm(string text)
        {
            var form = new Dictionary<string, string>();
            foreach (var part in (text ?? "").Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? part : part.Substring(0, eq));
                form[key] = eq < 0 ? "" : WebUtility.UrlDecode(part.Substring(eq + 1));
            }
            return form;
        }

        /// <summary>Reads one request; null when the client closed the connection.</summary>
        public static async Task<HttpRequest> ReadAsync(Stream stream)
        {
            string line = await ReadLineAsync(stream);
            while (line == "") line = await ReadLineAsync(stream);
            if (line == null) return null;
            var parts = line.Split(' ');
            if (parts.Length < 3) throw new InvalidDataException("bad request line: " + line);
            var request = new HttpRequest { Method = parts[0], Target = parts[1], Version = parts[2] };
            while (!string.IsNullOrEmpty(line = await ReadLineAsync(stream)))
            {
                int colon = line.IndexOf(':');
                // Repeated header names keep only the last value here, where HTTP lets a recipient
                // join repeated fields into one comma-separated list.
                if (colon > 0) request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            string target = request.Target;
            if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                var uri = new Uri(target);
                request.Host = uri.Host;
                target = uri.PathAndQuery;
            }
            else
            {
                string host;
                request.Headers.TryGetValue("Host", out host);
                request.Host = host == null ? "" : host.Split(':')[0];
            }
            int q = target.IndexOf('?');
            request.Path = q < 0 ? target : target.Substring(0, q);
            request.Query = q < 0 ? "" : target.Substring(q + 1);
            request.Body = await ReadBodyAsync(stream, request.Headers);
            return request;
        }

        static async Task<byte[]> ReadBodyAsync(Stream stream, Dictionary<string, string> headers)
        {
            string value;
            if (headers.TryGetValue("Transfer-Encoding", out value) && value.Contains("chunked", StringComparison.OrdinalIgnoreCase))
            {
                var body = new MemoryStream();
                for (;;)
                {
                    int size = Convert.ToInt32((await ReadLineAsync(stream)).Split(';')[0].Trim(), 16);
                    if (size == 0) { while (!string.IsNullOrEmpty(await ReadLineAsync(stream))) { } return body.ToArray(); }
                    body.Write(await ReadExactlyAsync(stream, size));
                    await ReadLineAsync(stream);
                }
            }
            if (headers.TryGetValue("Content-Length", out value)) return await ReadExactlyAsync(stream, int.Parse(value));
            return Array.Empty<byte>();
        }

        static async Task<byte[]> ReadExactlyAsync(Stream stream, int count)
        {
            var buffer = new byte[count];
            await stream.ReadExactlyAsync(buffer, 0, count);
            return buffer;
        }

        /// <summary>Reads a line byte by byte, so nothing past the request head is consumed.</summary>
        static async Task<string> ReadLineAsync(Stream stream)
        {
            var line = new List<byte>();
            var one = new byte[1];
            for (;;)
            {
                if (await stream.ReadAsync(one, 0, 1) == 0) return line.Count == 0 ? null : Encoding.ASCII.GetString(line.ToArray());
                if (one[0] == '\n') break;
                if (one[0] != '\r') line.Add(one[0]);
            }
            return Encoding.UTF8.GetString(line.ToArray());
        }
    }

    public sealed class HttpResponse
    {
        public int Status = 200;
        public string ContentType = "text/plain; charset=utf-8";
        public byte[] Body = Array.Empty<byte>();

        public static HttpResponse Text(string text, int status = 200) =>
            new HttpResponse { Status = status, Body = Encoding.UTF8.GetBytes(text ?? "") };

        public static HttpResponse Html(string html) =>
            new HttpResponse { ContentType = "text/html; charset=utf-8", Body = Encoding.UTF8.GetBytes(html) };

        public static HttpResponse Json(object value) =>
            new HttpResponse { ContentType = "application/json", Body = JsonSerializer.SerializeToUtf8Bytes(value, JsonOptions) };

        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static HttpResponse Bytes(byte[] body, string type) => new HttpResponse { ContentType = type, Body = body };

        public static HttpResponse NotFound(string what) => Text("not found: " + what, 404);

        public async Task WriteAsync(Stream stream, bool headOnly, bool keepAlive)
        {
            // Any status other than these four gets the reason phrase "Status", so a 500 goes out
            // as "500 Status" rather than the standard phrase; HTTP clients are expected to go by
            // the code, not the phrase.
            string reason = Status switch { 200 => "OK", 204 => "No Content", 404 => "Not Found", 502 => "Bad Gateway", _ => "Status" };
            var head = new StringBuilder();
            head.Append("HTTP/1.1 ").Append(Status).Append(' ').Append(reason).Append("\r\n");
            head.Append("Date: ").Append(DateTime.UtcNow.ToString("R")).Append("\r\n");
            head.Append("Server: stand-in\r\n");
            if (Status != 204)
            {
                head.Append("Content-Type: ").Append(ContentType).Append("\r\n");
                head.Append("Content-Length: ").Append(Body.Length).Append("\r\n");
            }
            head.Append("Connection: ").Append(keepAlive ? "keep-alive" : "close").Append("\r\n\r\n");
            await stream.WriteAsync(Encoding.ASCII.GetBytes(head.ToString()));
            if (!headOnly && Status != 204) await stream.WriteAsync(Body);
            await stream.FlushAsync();
        }

        /// <summary>Answers the requests on one connection until the client closes it.</summary>
        public static async Task ServeAsync(Stream stream, Func<HttpRequest, HttpResponse> handler)
        {
            for (;;)
            {
                var request = await HttpRequest.ReadAsync(stream);
                if (request == null) return;
                HttpResponse response;
                try { response = handler(request); }
                catch (Exception e) { response = Text("stand-in error: " + e.Message, 500); }
                string connection;
                // An HTTP/1.0 request always closes the connection here, even when it sends
                // "Connection: keep-alive", which HTTP/1.0 clients use to ask for a persistent
                // connection.
                bool keepAlive = !(request.Headers.TryGetValue("Connection", out connection) && connection.Equals("close", StringComparison.OrdinalIgnoreCase))
                                 && request.Version != "HTTP/1.0";
                await response.WriteAsync(stream, request.Method == "HEAD", keepAlive);
                if (!keepAlive) return;
            }
        }
    }
}
