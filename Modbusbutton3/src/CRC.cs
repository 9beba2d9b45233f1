namespace Modbusbutton3
{
    /// <summary>
    /// The CRC-16 that ends every frame of the inverter's firmware socket protocol and checks a
    /// firmware image: the Modbus CRC (polynomial 0xA001 reflected, seed 0xFFFF). The result is
    /// sent low byte first.
    /// </summary>
    class CRC
    {
        /// <summary>The CRC of the first len bytes of data.</summary>
        public static int CRC16(byte[] data, int len)
        {
            return CRC16Continue(data, len, 0xFF, 0xFF);
        }

        /// <summary>
        /// Goes on from a CRC given as its low and high byte over the first len bytes of data, so
        /// that blocks sent one after another give the CRC of all of them (start from 0xFF, 0xFF).
        /// </summary>
        public static int CRC16Continue(byte[] data, int len, byte low, byte high)
        {
            int crc = (high << 8) | low;
            for (int i = 0; i < len; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
                }
            }
            return crc;
        }
    }
}
