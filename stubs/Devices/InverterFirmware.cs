// Stand-in for the inverter's firmware upgrade socket (TCP 5001) and its board scan (TCP 8899).
// Upgrade frames: [unit, 0, FF, FF, N, command, payload..., CRC16 low, high]; answers:
// [FF, FF, unit, 0, N, code, data..., CRC16 low, high]. Commands ("v1"):
// 00 product id, 05/06 boot requests (their marker bytes), 11 processor select (1 COMM, 2 DSP), 12 bank select
// (start address echoed), 90 progress poll, 20 data block (address echoed as A0), 13 bank close
// (answers the CRC16 chain of the blocks received, in address order), 14 burn done. After a burn
// the version in the image's info block becomes the version of the processor burnt.
// Scan: "30" + two-digit address + name; the board at that address answers "30" + address +
// its 15-character serial + its two-digit Modbus id + the count of boards ("1").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Devices
{
    public sealed partial class Inverter
    {
        static readonly byte[] Boot1Marker = { 0x4C, 0x70, 0xF0, 0x7C, 0x0F, 0xC0, 0x3F };
        static readonly byte[] Boot2Marker = { 0x63, 0xC1, 0xF8, 0x0F, 0xF0, 0x07, 0xFE };

        readonly SortedDictionary<int, byte[]> blocks = new SortedDictionary<int, byte[]>();
        int progress = 100, processor = 1;
        bool burning;

        /// <summary>Answers upgrade frames on one connection until the client closes it.</summary>
        public async Task ServeFirmwareAsync(NetworkStream stream)
        {
            var buffer = new byte[4096];
            for (;;)
            {
                var frame = new MemoryStream();
                do
                {
                    int n = await stream.ReadAsync(buffer, 0, buffer.Length);
                    if (n == 0) return;
                    frame.Write(buffer, 0, n);
                } while (frame.Length < 6 || frame.Length < 7 + frame.GetBuffer()[4]);
                byte[] answer = Upgrade(frame.ToArray());
                await stream.WriteAsync(answer);
            }
        }

        byte[] Upgrade(byte[] f)
        {
            byte unit = f[0], command = f[5];
            lock (blocks)
            {
                switch (command)
                {
                    case 0x00:
                        return Reply(unit, 0x00, BitConverter.GetBytes(ProductId));
                    case 0x05:
                    case 0x06:
                        {
                            bool marker = f.Skip(6).Take(7).SequenceEqual(command == 0x05 ? Boot1Marker : Boot2Marker);
                            return Reply(unit, marker ? command : (byte)(command | 0x80), Array.Empty<byte>());
                        }
                    case 0x11:
                        if (f[6] != 1 && f[6] != 2) return Reply(unit, 0x91, new[] { f[6] });
                        processor = f[6];                                 // 1 COMM, 2 DSP
                        return Reply(unit, 0x11, new[] { f[6] });
                    case 0x12:
                        blocks.Clear();
                        progress = 0;                                     // erasing the bank
                        return Reply(unit, 0x12, f.Skip(6).Take(5).ToArray());
                    case 0x20:
                        {
                            int address = BitConverter.ToInt32(f, 6);
                            blocks[address] = f.Skip(14).Take(f[4] - 9).ToArray();   // N = 9 + data length; the app sends the frame in a larger buffer
                            return Reply(unit, 0xA0, f.Skip(6).Take(4).ToArray());
                        }
                    case 0x13:
                        {
                            int crc = 0xFFFF;
                            foreach (var block in blocks.Values) crc = ModbusServer.Crc16(block, 0, block.Length, crc);
                            return Reply(unit, 0x13, new byte[] { 0, (byte)crc, (byte)(crc >> 8) });
                        }
                    case 0x14:
                        burning = true;
                        progress = 0;
                        return Reply(unit, 0x14, new byte[] { 0 });
                    case 0x90:
                        progress = Math.Min(100, progress + 25);
                        if (progress == 100 && burning) { burning = false; ApplyImage(); }
                        return Reply(unit, 0x90, new[] { (byte)progress }, 1);
                    default:
                        return Reply(unit, (byte)(command | 0x80), Array.Empty<byte>());
                }
            }
        }

        /// <summary>An answer frame; N counts the code and the data unless given.</summary>
        static byte[] Reply(byte unit, byte code, byte[] data, int n = -1)
        {
            var frame = new byte[8 + data.Length];
            frame[0] = 0xFF; frame[1] = 0xFF; frame[2] = unit;
            frame[4] = (byte)(n >= 0 ? n : data.Length + 1);
            frame[5] = code;
            Array.Copy(data, 0, frame, 6, data.Length);
            int crc = ModbusServer.Crc16(frame, 0, 6 + data.Length);
            frame[6 + data.Length] = (byte)crc; frame[7 + data.Length] = (byte)(crc >> 8);
            return frame;
        }

        /// <summary>Reads the version from the info block (before the end marker) of the burnt image.</summary>
        void ApplyImage()
        {
            var image = blocks.Values.SelectMany(b => b).ToArray();
            for (int m = image.Length - Boot2Marker.Length; m >= 17; m--)
            {
                if (!image.Skip(m).Take(Boot2Marker.Length).SequenceEqual(Boot2Marker)) continue;
                int p = m - 1;
                Registers[processor == 1 ? COMM_VERSION : COMM_VERSION + 2] = (ushort)(image[p - 16] << 8 | image[p - 17]);
                return;
            }
        }

        /// <summary>Answers the board scan: only the board at the asked address replies.</summary>
        public async Task ServeScanAsync(NetworkStream stream)
        {
            var buffer = new byte[256];
            int n = await stream.ReadAsync(buffer, 0, buffer.Length);
            string request = Encoding.ASCII.GetString(buffer, 0, n);
            int address;
            if (n < 4 || !request.StartsWith("30") || !int.TryParse(request.Substring(2, 2), out address)) return;
            int id = Registers[MODBUS_ID];
            if (address != id + 1) return;
            string answer = "30" + address.ToString("00") + Serial.PadRight(15).Substring(0, 15) + (id % 100).ToString("00") + "1";
            await stream.WriteAsync(Encoding.ASCII.GetBytes(answer));
        }
    }
}
