namespace RfidConsoleApp
{
    /// <summary>
    /// 校验工具
    /// </summary>
    public static class CRC
    {
        /// <summary>
        /// CRC-16/MODBUS (reflected polynomial 0xA001, initial value 0xFFFF, no final xor) over the
        /// first len bytes, returned low byte first as Modbus puts it on the wire.
        /// </summary>
        public static byte[] usMBCRC16(byte[] pucFrame, int len)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < len; i++)
            {
                crc ^= pucFrame[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return new byte[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
        }
    }
}
