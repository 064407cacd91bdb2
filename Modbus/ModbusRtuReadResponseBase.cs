/*
 * Base read reply with a placeholder address and function followed by a byte count; subclasses
 * append the payload and supply Value.
 */
using ProtocolHelper.DataFieldTypes;

namespace Modbus
{
    public abstract class ModbusRtuReadResponseBase : ModbusRtuMessageBase
    {
        protected ModbusRtuReadResponseBase() : base(0, 0)
        {
            this.FieldList.Add(this._byteCount);
        }

        public abstract double Value { get; }

        private readonly ByteDataField _byteCount = new ByteDataField();
    }
}
