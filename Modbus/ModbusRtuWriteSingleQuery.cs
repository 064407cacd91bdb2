/*
 * Builds a function-6 write of one register by reusing the read layout, with the count slot
 * carrying the value.
 */
using ProtocolHelper.DataFieldTypes;

namespace Modbus
{
    public class ModbusRtuWriteSingleQuery : ModbusRtuMessageQueryBase
    {

        public ModbusRtuWriteSingleQuery(byte address, ushort parameterAddress, short value) : 
            base(address, parameterAddress, 1)
        {
            this.FieldList[1] = new ByteDataField(0x6);
            // Index 3 is the register count field; a value of -1 is sent as 0xFFFF.
            this.FieldList[3] = new ShortDataField(true) { Value = (ushort)value };
        }
    }
}
