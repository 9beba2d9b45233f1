// Modbus as the stand-in devices answer it on port 502: function 1 (coils), 3 and 4 (registers),
// 5 (one coil), 6 (one register) and 16 (registers). A request comes as Modbus TCP (MBAP header)
// or as an RTU frame with its CRC over TCP; the answer uses the framing of the request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Devices
{
    /// <summary>What a device behind port 502 holds: one register space for functions 3 and 4, and coils.</summary>
    public interface IModbusDevice
    {
        bool Serves(byte unit);
        ushort Read(byte unit, int address);
        void Write(byte unit, int address, ushort value);
        bool ReadCoil(byte unit, int address);
        void WriteCoil(byte unit, int address, bool on);
    }

    /// <summary>A plain store of registers and coils; unset ones read 0.</summary>
    public sealed class RegisterStore
    {
        readonly Dictionary<int, ushort> registers = new Dictionary<int, ushort>();
        readonly Dictionary<int, bool> coils = new Dictionary<int, bool>();

        public ushort this[int address]
        {
            get { lock (registers) { ushort v; return registers.TryGetValue(address, out v) ? v : (ushort)0; } }
            set { lock (registers) registers[address] = value; }
        }

        public bool Coil(int address) { lock (coils) { bool v; return coils.TryGetValue(address, out v) && v; } }
        public void SetCoil(int address, bool on) { lock (coils) coils[address] = on; }

        /// <summary>Stores text two characters per register, high byte first, padded with pad.</summary>
        public void SetText(int address, string text, int registers, char pad = '\0')
        {
            text = (text ?? "").PadRight(registers * 2, pad);
            for (int i = 0; i < registers; i++) this[address + i] = (ushort)(text[2 * i] << 8 | text[2 * i + 1]);
        }

        public string GetText(int address, int registers)
        {
            var chars = new List<char>();
            for (int i = 0; i < registers; i++)
            {
                ushort v = this[address + i];
                chars.Add((char)(v >> 8)); chars.Add((char)(v & 0xFF));
            }
            return new string(chars.ToArray()).TrimEnd('\0', ' ');
        }

        public void SetLong(int address, long value, bool lowFirst)
        {
            this[address + (lowFirst ? 0 : 1)] = (ushort)(value & 0xFFFF);
            this[address + (lowFirst ? 1 : 0)] = (ushort)((value >> 16) & 0xFFFF);
        }
    }

    public static class ModbusServer
    {
        /// <summary>CRC-16 (Modbus: reflected 0xA001, seeded 0xFFFF), continued from crc.</summary>
        public static int Crc16(byte[] data, int offset, int length, int crc = 0xFFFF)
        {
            for (int i = offset; i < offset + length; i++)
            {
                crc ^= data[i];
                for (int b = 0; b < 8; b++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
            }
            return crc & 0xFFFF;
        }

        /// <summary>Answers the requests on one connection until the client closes it.</summary>
        public static async Task ServeAsync(NetworkStream stream, IModbusDevice device)
        {
            var head = new byte[8];
            for (;;)
            {
                if (!await ReadAsync(stream, head, 8)) return;
                bool rtu = Crc16(head, 0, 6) == (head[6] | head[7] << 8) || (head[1] == 16 && (head[2] != 0 || head[3] != 0 || head[4] != 0));
                byte[] pdu;
                byte unit;
                if (rtu)
                {
                    unit = head[0];
                    if (head[1] == 16)
                    {
                        // head holds the first data byte; the rest of the data and the CRC follow.
                        var rest = new byte[head[6] + 1];
                        if (!await ReadAsync(stream, rest, rest.Length)) return;
                        pdu = Concat(head, 1, 7, rest, 0, head[6] - 1);
                    }
                    else pdu = Concat(head, 1, 5);
                }
                else
                {
                    int length = head[4] << 8 | head[5];
                    unit = head[6];
                    var rest = new byte[Math.Max(0, length - 2)];
                    if (!await ReadAsync(stream, rest, rest.Length)) return;
                    pdu = Concat(new[] { head[7] }, 0, 1, rest, 0, rest.Length);
                }
                byte[] answer = Answer(device, unit, pdu);
                byte[] frame;
                if (rtu)
                {
                    frame = new byte[answer.Length + 3];
                    frame[0] = unit;
                    Array.Copy(answer, 0, frame, 1, answer.Length);
                    int crc = Crc16(frame, 0, answer.Length + 1);
                    frame[answer.Length + 1] = (byte)crc; frame[answer.Length + 2] = (byte)(crc >> 8);
                }
                else
                {
                    frame = new byte[answer.Length + 7];
                    frame[0] = head[0]; frame[1] = head[1];
                    frame[4] = (byte)((answer.Length + 1) >> 8); frame[5] = (byte)(answer.Length + 1);
                    frame[6] = unit;
                    Array.Copy(answer, 0, frame, 7, answer.Length);
                }
                await stream.WriteAsync(frame);
            }
        }

        static byte[] Concat(byte[] a, int aOffset, int aCount, byte[] b = null, int bOffset = 0, int bCount = 0)
        {
            var result = new byte[aCount + bCount];
            Array.Copy(a, aOffset, result, 0, aCount);
            if (b != null) Array.Copy(b, bOffset, result, aCount, bCount);
            return result;
        }

        static async Task<bool> ReadAsync(Stream stream, byte[] buffer, int count)
        {
            try { await stream.ReadExactlyAsync(buffer, 0, count); return true; }
            catch (EndOfStreamException) { return false; }
        }

        /// <summary>The response PDU (function code first) for a request PDU.</summary>
        static byte[] Answer(IModbusDevice device, byte unit, byte[] pdu)
        {
            byte fc = pdu[0];
            if (!device.Serves(unit)) return new byte[] { (byte)(fc | 0x80), 0x0B };   // gateway target did not answer
            int address = pdu[1] << 8 | pdu[2];
            int value = pdu[3] << 8 | pdu[4];
            switch (fc)
            {
                case 3:
                case 4:
                    {
                        if (value < 1 || value > 125) return new byte[] { (byte)(fc | 0x80), 0x03 };
                        var answer = new byte[2 + 2 * value];
                        answer[0] = fc; answer[1] = (byte)(2 * value);
                        for (int i = 0; i < value; i++)
                        {
                            ushort v = device.Read(unit, address + i);
                            answer[2 + 2 * i] = (byte)(v >> 8); answer[3 + 2 * i] = (byte)v;
                        }
                        return answer;
                    }
                // Function 2 is answered from the coils here, while the Modbus standard reads
                // discrete inputs, a separate read-only table, for it.
                case 1:
                case 2:
                    {
                        if (value < 1 || value > 2000) return new byte[] { (byte)(fc | 0x80), 0x03 };
                        var answer = new byte[2 + (value + 7) / 8];
                        answer[0] = fc; answer[1] = (byte)((value + 7) / 8);
                        for (int i = 0; i < value; i++)
                            if (device.ReadCoil(unit, address + i)) answer[2 + i / 8] |= (byte)(1 << (i % 8));
                        return answer;
                    }
                case 5:
                    if (value != 0xFF00 && value != 0) return new byte[] { (byte)(fc | 0x80), 0x03 };
                    device.WriteCoil(unit, address, value == 0xFF00);
                    return Concat(pdu, 0, 5);
                case 6:
                    device.Write(unit, address, (ushort)value);
                    return Concat(pdu, 0, 5);
                // No quantity or byte-count check is made here: a Modbus device answers exception
                // 03 when the quantity is outside 1 to 123 or the byte count is not twice the
                // quantity, but this stub writes every register the quantity names.
                case 16:
                    for (int i = 0; i < value; i++) device.Write(unit, address + i, (ushort)(pdu[6 + 2 * i] << 8 | pdu[7 + 2 * i]));
                    return Concat(pdu, 0, 5);
                default:
                    return new byte[] { (byte)(fc | 0x80), 0x01 };
            }
        }
    }
}
