/*
 * Builds a function-0x10 request that writes a block of registers. After the start address and
 * count come a byte count and one big-endian word per value. Byte input is first packed into
 * words, and an odd length is padded with a zero byte.
 */
using System.Collections.Generic;

using Agent.Common.TypeExtensions;

using ProtocolHelper.DataFieldTypes;
namespace Modbus
{
    public class ModbusRtuWriteBlockQuery : ModbusRtuMessageQueryBase
    {

        public ModbusRtuWriteBlockQuery(byte slaveAddress, ushort parameterAddress, ushort[] data) : 
            base(slaveAddress, parameterAddress, (ushort)data.Length)
        {
            // Index 1 holds the function code placed by the base constructor.
            this.FieldList[1] = new ByteDataField(0x10);
            // Two bytes per register, so three values give a byte count of 6.
            this.FieldList.Add(new ByteDataField((byte)(data.Length * 2)));

            foreach (var value in data)
            {
                var shortDataField = new ShortDataField(true)
                {
                    Value = value
                };

                this.FieldList.Add(shortDataField);
            }
        }

        public ModbusRtuWriteBlockQuery(byte slaveAddress, ushort parameterAddress, byte[] data) :
            this(slaveAddress, parameterAddress, ModbusRtuWriteBlockQuery.ByteToWord(data))
        {
        }

        /// <summary>
        /// Reads the bytes pairwise as big-endian words: {0x01, 0x02, 0x03} is padded to four bytes
        /// and gives 0x0102 and 0x0300.
        /// </summary>
        private static ushort[] ByteToWord(byte[] data)
        {
            if (data.Length % 2 != 0)
            {
                // The padded array is assigned back to data, so the loop bound below covers the
                // pad byte.
                data = data.Append((byte)0x0);
            }

            var payLoadFields = new List<ushort>();

            var position = 0u;
            do
            {
                var shortDataField = new ShortDataField(true);
                shortDataField.UnPack(data, ref position);
                payLoadFields.Add(shortDataField.Value);
            }
            while (position < data.Length);
            return payLoadFields.ToArray();
        }
    }
}
