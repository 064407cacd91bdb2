/*
 * Decodes a read reply whose payload after the byte count is one float in BADC byte order, and
 * exposes it through Value as a double.
 */
using ProtocolHelper.DataFieldTypes;

namespace Modbus
{
    public class ModbusRtuFloatResponse : ModbusRtuMessageResponseBase
    {
        private readonly FloatOrderField _value = new FloatOrderField(Int32ByteOrder.BADC);

        public ModbusRtuFloatResponse()
        {
            this.FieldList.Add(_value);
        }

        public override double Value
        {
            get { return this._value.Value; }
        }
    }
}
