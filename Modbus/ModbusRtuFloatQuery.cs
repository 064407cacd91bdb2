/*
 * Builds a function-3 read of two consecutive registers, the span that ModbusRtuFloatResponse
 * decodes as one float.
 */
using ProtocolHelper.DataFieldTypes;

namespace Modbus
{
    public class ModbusRtuFloatQuery : ModbusRtuMessageQueryBase
    {
        public ModbusRtuFloatQuery(byte address, ushort parameterAddress) :
            base(address, parameterAddress, 2)
        {
        }
    }
}
