/*
 * Decodes a read reply whose payload after the byte count is one 32-bit value, in the byte order
 * given to the constructor. Data exposes the decoded field, and Value returns it as a double.
 */
using ProtocolHelper.DataFieldTypes;

namespace Modbus
{
    public class ReadLongRegisterResponse : ModbusRtuMessageResponseBase
    {
        private readonly LongDataField _data;

        public ReadLongRegisterResponse(Int32ByteOrder order)
        {
            _data = new LongDataField(order);

            FieldList.Add(_data);
        }

        public LongDataField Data { get { return this._data; } }

        public override double Value
        {
            get
            {
                if (_data != null) return _data.Value;
                else throw new System.Exception("accessing an unpopulated field in the response, unpack data first");
            }
        }
    }
}
