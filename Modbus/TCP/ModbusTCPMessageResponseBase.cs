/*
 * Base for Modbus TCP responses: header fields, function code, then byte count, with subclass data
 * fields appended after them.
 */
using ProtocolHelper.DataFieldTypes;

namespace Modbus.TCP
{
    public abstract class ModbusTCPMessageResponseBase : ModbusTCPMessageBase
    {
        private readonly MBAPHeader _header = new MBAPHeader();
        private readonly ByteDataField _byteCount = new ByteDataField();
        
        protected ModbusTCPMessageResponseBase()
        {
            FieldList.InsertRange(0, _header.GetFieldList());
            FieldList.Add(_byteCount);
        }

        /// <summary>
        /// Reads every field in list order from offset zero, so the list must match the frame
        /// layout.
        /// </summary>
        public void UnPack(byte[] array)
        {
            uint pos = 0;
            foreach (var field in FieldList)
            {
                field.UnPack(array, ref pos);
            }
        }

        public ushort TransactionId { get { return _header.TransactionIdentifier; } }
    }
}
