// Stand-in for the firmware download server (updates.solar-portal.example, firmware.example and the
// other hosts the app fetches /upgrade/ from): the model list, each model's list of firmware types,
// the images (FirmwareImage.cs) and the data collector's firmware version and package.
using System;
using System.Collections.Generic;
using System.Formats.Tar;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;

namespace Devices
{
    public sealed class Downloads
    {
        public static readonly string[] Hosts =
        {
            "updates.solar-portal.example", "firmware.example", "solarportal.example", "solar-portal.example", "cloud.example",
            "vendor-portal.example", "updates.example", "update.example", "solar-updates.example",
        };

        /// <summary>The firmware on the server: model -> type -> (processor, version major, minor).</summary>
        public readonly SortedDictionary<string, SortedDictionary<string, (int processor, int major, int minor)>> Firmware =
            new SortedDictionary<string, SortedDictionary<string, (int, int, int)>>(StringComparer.Ordinal);

        public string DataCollectorVersion = "2.80";

        public Downloads()
        {
            foreach (var model in new[] { "H3A_220", "H5A_220", "H5A_221", "H5A_222", "M10A_120" })
                Firmware[model] = new SortedDictionary<string, (int, int, int)> { ["COMM"] = (1, 2, 30), ["DSP"] = (2, 1, 12) };
        }

        public HttpResponse Handle(HttpRequest request)
        {
            var parts = request.Path.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(p => WebUtility.UrlDecode(p).Trim()).ToArray();
            if (parts.Length < 2 || parts[0] != "upgrade") return HttpResponse.NotFound(request.Path);
            lock (Firmware)
            {
                if (parts.Length == 2 && parts[1] == "modellist.txt")
                    return HttpResponse.Text(string.Join("\r\n", Firmware.Keys) + "\r\n");
                if (parts.Length == 3 && parts[1] == "DC1" && parts[2] == "version.txt")
                    return HttpResponse.Text(DataCollectorVersion + "\r\n");
                if (parts.Length == 3 && parts[1] == "other" && parts[2] == "dc.tar.gz")
                    return HttpResponse.Bytes(DataCollectorPackage(), "application/gzip");
                SortedDictionary<string, (int processor, int major, int minor)> types;
                if (parts.Length == 3 && Firmware.TryGetValue(parts[1], out types))
                {
                    if (parts[2] == "functionlist.txt") return HttpResponse.Text(string.Join("\r\n", types.Keys) + "\r\n");
                    (int processor, int major, int minor) image;
                    if (parts[2].EndsWith(".hex") && types.TryGetValue(parts[2].Substring(0, parts[2].Length - 4), out image))
                        return HttpResponse.Text(FirmwareImage.Hex(parts[1], image.processor, image.major, image.minor));
                }
            }
            return HttpResponse.NotFound(request.Path);
        }

        /// <summary>The data collector's firmware package: a tar.gz holding its version file.</summary>
        byte[] DataCollectorPackage()
        {
            var output = new MemoryStream();
            using (var gzip = new GZipStream(output, CompressionLevel.Fastest, true))
            using (var tar = new TarWriter(gzip))
            {
                var entry = new PaxTarEntry(TarEntryType.RegularFile, "dc/version.txt")
                {
                    DataStream = new MemoryStream(Encoding.ASCII.GetBytes(DataCollectorVersion + "\n")),
                };
                tar.WriteEntry(entry);
            }
            return output.ToArray();
        }
    }
}
