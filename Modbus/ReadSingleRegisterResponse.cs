/*
 * Response carrying one signed 16-bit register value, appended after the base response fields.
 */
using ProtocolHelper.DataFieldTypes;

namespace Modbus
{
    public class ReadSingleRegisterResponse : ModbusRtuMessageResponseBase
    {
        private readonly Int16DataField _value = new Int16DataField(true);

        public ReadSingleRegisterResponse()
        {
            // Runs after the base constructor, so this value is the last field unpacked.
            FieldList.Add(_value);
        }

        public short ValueInt16
        {
            get { return _value.Value; }
        }

        public override double Value
        {
            get { return ValueInt16; }
        }
    }
}
