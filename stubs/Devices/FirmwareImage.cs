// Stand-in firmware images: Intel HEX text as the app's parser reads it (UpdatePage
// ProcessHexFileAsync, GetStopPatLine, GetHexInfo). Each image holds
// program data, a run of erased (FF) bytes the app skips, and the info block: the start marker,
// 27 bytes of info (checksum, fill value, delay, program and erase size, stop and start address,
// baud rate, software and hardware version, processor, product id, meta) and the end marker.
using System;
using System.Collections.Generic;
using System.Text;

namespace Devices
{
    public static class FirmwareImage
    {
        public const int Start = 0x1000, Stop = 0x15FF, ProgSize = 0x40, EraseSize = 0x80, InfoAt = 0x1500;

        /// <summary>The product id the boards of a model report (command 00), from the model name.</summary>
        public static int ProductIdOf(string model) => 0x00500000 | ModbusServer.Crc16(Encoding.ASCII.GetBytes(model), 0, model.Length);

        /// <summary>The image bytes from Start to Stop (0xFF where nothing is programmed).</summary>
        public static byte[] Build(string model, int processor, int major, int minor)
        {
            var image = new byte[Stop - Start + 1];
            for (int i = 0; i < image.Length; i++)
                image[i] = i >= 0x200 && i < 0x300 ? (byte)0xFF : (byte)((i * 37 + model.Length * 11 + major * 5 + minor) % 97);
            int product = ProductIdOf(model);
            int checksum = ModbusServer.Crc16(image, 0, InfoAt - Start);
            var info = new byte[27];   // info[26] is the byte just before the end marker
            void At(int back, int value) => info[26 - back] = (byte)value;
            At(0, checksum >> 8); At(1, checksum);
            At(2, 0xFF); At(3, 5); At(4, ProgSize); At(5, EraseSize);
            for (int k = 0; k < 4; k++) { At(6 + k, Stop >> (24 - 8 * k)); At(10 + k, Start >> (24 - 8 * k)); }
            At(14, 0x25); At(15, 0x80);                       // 9600 baud
            At(16, major); At(17, minor); At(18, 1); At(19, 0);
            At(20, processor);
            for (int k = 0; k < 4; k++) At(21 + k, product >> (24 - 8 * k));
            At(25, 0); At(26, 1);
            int at = InfoAt - Start;
            new byte[] { 0x4C, 0x70, 0xF0, 0x7C, 0x0F, 0xC0, 0x3F }.CopyTo(image, at);
            info.CopyTo(image, at + 7);
            new byte[] { 0x63, 0xC1, 0xF8, 0x0F, 0xF0, 0x07, 0xFE }.CopyTo(image, at + 34);
            return image;
        }

        /// <summary>The image as Intel HEX: 16-byte data records, erased runs left out, then EOF.</summary>
        public static string Hex(string model, int processor, int major, int minor)
        {
            byte[] image = Build(model, processor, major, minor);
            var text = new StringBuilder();
            text.Append(Record(0, 4, new byte[] { 0, 0 }));
            for (int offset = 0; offset < image.Length; offset += 16)
            {
                var data = new byte[16];
                Array.Copy(image, offset, data, 0, 16);
                if (Array.TrueForAll(data, b => b == 0xFF)) continue;
                text.Append(Record(Start + offset, 0, data));
            }
            text.Append(Record(0, 1, Array.Empty<byte>()));
            return text.ToString();
        }

        static string Record(int address, int type, byte[] data)
        {
            var bytes = new List<byte> { (byte)data.Length, (byte)(address >> 8), (byte)address, (byte)type };
            bytes.AddRange(data);
            int sum = 0;
            foreach (byte b in bytes) sum += b;
            bytes.Add((byte)(-sum));
            var line = new StringBuilder(":");
            foreach (byte b in bytes) line.Append(b.ToString("X2"));
            return line.Append("\r\n").ToString();
        }
    }
}
