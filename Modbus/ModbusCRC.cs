using System;

namespace Modbus
{
    /// <summary>
    /// CRC-16/MODBUS: starts at 0xFFFF, reflected polynomial 0xA001, sent low byte first.
    /// </summary>
    public static class ModbusCRC
    {
        /// <summary>
        /// The CRC of the whole array, so 0 for a frame that ends in its own good CRC.
        /// </summary>
        public static ushort GetCRC(byte[] data)
        {
            ushort crc = 0xFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (var bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }

            return crc;
        }

        /// <summary>
        /// A copy of the data with its CRC added, low byte first.
        /// </summary>
        public static byte[] AppendCRC(byte[] data)
        {
            var crc = GetCRC(data);
            var result = new byte[data.Length + 2];
            Buffer.BlockCopy(data, 0, result, 0, data.Length);
            result[data.Length] = (byte)crc;
            result[data.Length + 1] = (byte)(crc >> 8);
            return result;
        }

        /// <summary>
        /// True when the last two bytes are the CRC of the rest.
        /// </summary>
        public static bool VerifyChecksum(byte[] data)
        {
            return data.Length >= 2 && GetCRC(data) == 0;
        }
    }
}
