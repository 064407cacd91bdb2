/*
 * Writes one LongDataField as a function-0x10 block, handing its AsBytes result to
 * ModbusRtuWriteBlockQuery to be split into big-endian words.
 */
using ProtocolHelper.DataFieldTypes;

namespace Modbus
{
    public class PresetLongRegisterQuery : ModbusRtuWriteBlockQuery
    {
        public PresetLongRegisterQuery(byte slaveAddress,  ushort parameterAddress, LongDataField value) : 
            base(slaveAddress, parameterAddress, value.AsBytes())
        {
        }
    }
}
