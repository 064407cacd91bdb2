/*
 * Builds a Modbus TCP query frame with the header, function code, start address and register
 * count, in that order. The header is spliced in front of the function code that the base class
 * placed first.
 */
using ProtocolHelper.DataFieldTypes;

namespace Modbus.TCP
{
    public abstract class ModbusTCPMessageQueryBase : ModbusTCPMessageBase
    {
        private readonly MBAPHeader _header;
        private readonly UInt16DataField _parameterAddressStart;
        private readonly UInt16DataField _registerCount;

        protected ModbusTCPMessageQueryBase(ushort parameterAddress, ushort registerCount)
        {
            _header = new MBAPHeader();
            _parameterAddressStart = new UInt16DataField(true);
            _registerCount = new UInt16DataField(true);

            _parameterAddressStart.Value = parameterAddress;
            _registerCount.Value = registerCount;

            // Six counts the unit id, function code, start address and register count bytes after
            // the length field.
            _header.DataLength = (ushort)ModbusConstants.QueryMessageLength;
            _header.UnitIdentifier = 1;
            FieldList.InsertRange(0, _header.GetFieldList());
            FieldList.Add(_parameterAddressStart);
            FieldList.Add(_registerCount);
        }

        protected ushort TransactionId
        {
            set{ _header.TransactionIdentifier = value;}
        }
    }
}
