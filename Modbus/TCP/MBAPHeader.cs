/*
 * Holds the four fields of a Modbus TCP header and hands them out for packing in wire order:
 * transaction id, protocol id, length and unit id. Callers splice the list into a message's field
 * list and then keep setting values through the properties. Because the list holds the same field
 * objects, later changes still reach the packed or unpacked bytes.
 */
using System.Collections.Generic;
using ProtocolHelper.DataFieldTypes;

namespace Modbus.TCP
{
    /// <summary>
    /// Modbus Application Protocol header used for Modbus TCP.
    /// </summary>
    internal class MBAPHeader
    {
        private readonly UInt16DataField _transactionIdentifier;
        private readonly UInt16DataField _protocolIdentifier;
        private readonly UInt16DataField _dataLength;
        private readonly ByteDataField _unitIdentifier;

        public MBAPHeader(byte unitId)
        {
            _transactionIdentifier = new UInt16DataField(true);
            _protocolIdentifier = new UInt16DataField(true);
            _dataLength = new UInt16DataField(true);
            _unitIdentifier = new ByteDataField();
            // The protocol id stays zero, the value Modbus TCP uses for Modbus.
            _protocolIdentifier.Value = 0;
            UnitIdentifier = unitId;
        }

        public MBAPHeader() : this(0)
        {
        }

        /// <summary>
        /// Builds a new list on each call, but over the same shared field objects.
        /// </summary>
        public List<IDataField> GetFieldList()
        {
            var returnList = new List<IDataField>
                                 {
                                     _transactionIdentifier,
                                     _protocolIdentifier,
                                     _dataLength,
                                     _unitIdentifier,
                                 };
            return returnList;
        }

        public ushort TransactionIdentifier
        {
            get { return _transactionIdentifier.Value; }
            set { _transactionIdentifier.Value = value; }
        }

        public ushort DataLength
        {
            get { return _dataLength.Value; }
            set { _dataLength.Value = value; }
        }

        public byte UnitIdentifier
        {
            get { return _unitIdentifier.Value; }
            set { _unitIdentifier.Value = value; }
        }
    }
}
