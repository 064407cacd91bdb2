/*
 * Wraps the Modbus RTU block-write query for one slave starting at parameterAddress, taking the
 * payload either as 16-bit words or as raw bytes.
 */
using Modbus;

namespace TransportReadWrite
{
    public class CommonBlockWrite : ModbusRtuWriteBlockQuery
    {
        public CommonBlockWrite(byte slaveAddress, ushort parameterAddress, ushort[] data)
            : base(slaveAddress, parameterAddress, data)
        { }

        public CommonBlockWrite(byte slaveAddress, ushort parameterAddress, byte[] data)
            : base(slaveAddress, parameterAddress, data)
        { }
    }
}
