using Modbusbutton3;
using Xunit;

namespace Modbusbutton3.Tests
{
    public class CRCTests
    {
        [Fact]
        public void CRC16IsTheModbusCrcSentLowByteFirst()
        {
            // A Modbus RTU read of one holding register ends in 84 0A.
            byte[] read = { 0x01, 0x03, 0x00, 0x00, 0x00, 0x01 };
            Assert.Equal(0x0A84, CRC.CRC16(read, read.Length));

            // The firmware socket protocol's product-id request: unit, 00, FF FF, length 1,
            // command 00, then the CRC of the six bytes before it, low byte first, as the
            // upgrade pages build it. A receiver's CRC over the whole frame is then 0.
            byte[] pid = { 0x01, 0x00, 0xFF, 0xFF, 0x01, 0x00, 0, 0 };
            pid[6] = (byte)(CRC.CRC16(pid, 6) & 0xFF);
            pid[7] = (byte)(CRC.CRC16(pid, 6) >> 8);
            Assert.Equal(0, CRC.CRC16(pid, pid.Length));
        }

        [Fact]
        public void CRC16ContinueChainsBlocksIntoTheCrcOfThemAll()
        {
            // The image check (CRCSUM20) chains the blocks, starting from FF FF, and the
            // inverter answers bank close with the CRC of all bytes it was sent.
            byte[] first = { 0x4C, 0x70, 0xF0, 0x7C, 0x0F, 0xC0, 0x3F, 0x00 };
            byte[] second = { 0x63, 0xC1, 0xF8, 0x0F, 0xF0, 0x07, 0xFE, 0x11 };
            byte[] all = new byte[16];
            first.CopyTo(all, 0);
            second.CopyTo(all, 8);

            int crc = 0xFFFF;
            crc = CRC.CRC16Continue(first, 8, (byte)(crc & 0xff), (byte)((crc >> 8) & 0xff));
            crc = CRC.CRC16Continue(second, 8, (byte)(crc & 0xff), (byte)((crc >> 8) & 0xff));
            Assert.Equal(CRC.CRC16(all, 16), crc);
        }
    }
}
