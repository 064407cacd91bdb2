/*
 * Builds a function-3 read of two consecutive registers for a 32-bit value, from explicit
 * addresses or from a ModbusRegisterDefinition.
 */
using ProtocolHelper.DataFieldTypes;

namespace Modbus
{
    public class ReadLongRegisterQuery : ModbusRtuMessageQueryBase
    {
        public ReadLongRegisterQuery(byte address,  ushort parameterAddress) : base(address,parameterAddress, 2)
        {
        }

        public ReadLongRegisterQuery(ModbusRegisterDefinition definition) : base(definition, 2)
        {
        }
    }
}
