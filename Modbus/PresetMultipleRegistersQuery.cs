/*
 * Builds a function-0x10 write on top of the multi-parameter request layout. After the address,
 * start register and count, the data constructors append a byte count and one big-endian word
 * field per register. Word input maps one to one, while byte input is zero-padded to an even
 * length and read back as words. The constructor without data only swaps in the function code.
 */
using System;

using ProtocolHelper.DataFieldTypes;

namespace Modbus
{
    public abstract class PresetMultipleRegistersQuery : ModbusMultiParameterMessageBase
    {
        protected PresetMultipleRegistersQuery(byte slaveAddress, ushort parameterAddress) : 
            base(slaveAddress, parameterAddress)
        {
            // Index 1 holds the function code, which changes from 3 to 0x10.
            FieldList[1] = new ByteDataField(0x10);
        }

        protected PresetMultipleRegistersQuery(byte slaveAddress, ushort parameterAddress, ushort[] data) : 
            base(slaveAddress, parameterAddress, data.Length)
        {
            FieldList[1] = new ByteDataField(0x10);

            // Two bytes per register, so 3 words give a byte count of 6.
            var messageDataLength = new ByteDataField((byte)(data.Length * 2));

            FieldList.Add(messageDataLength);

            foreach (var value in data)
            {
                var shortDataField = new ShortDataField(true)
                {
                    Value = value
                };

                FieldList.Add(shortDataField);
            }
        }

        /// <summary>
        /// The register count rounds up: 5 bytes give Math.Ceiling(2.5) = 3 registers.
        /// </summary>
        protected PresetMultipleRegistersQuery(byte slaveAddress, ushort parameterAddress, byte[] data) : 
            base(slaveAddress, parameterAddress, (ushort)Math.Ceiling(data.Length / 2d))
        {
            FieldList[1] = new ByteDataField(0x10);

            // The new array is zero-filled, so after the copy an odd input ends with a 0x00 pad
            // byte; 5 bytes become 6.
            var finalArray = data.Length % 2 != 0 ? new byte[data.Length + 1] : new byte[data.Length];

            Buffer.BlockCopy(data, 0, finalArray, 0, data.Length);
            
            var messageDataLength = new ByteDataField((byte)finalArray.Length);
            FieldList.Add(messageDataLength);

            var position = 0u;

            // Each pass reads one word from the padded copy. With 5 input bytes the position goes
            // 0, 2, 4, 6, and the loop stops after three words because 6 is not below 5.
            do
            {
                var shortDataField = new ShortDataField(true);
                shortDataField.UnPack(finalArray, ref position);
                FieldList.Add(shortDataField);

            }
            while (position < data.Length);
        }
    }
}
