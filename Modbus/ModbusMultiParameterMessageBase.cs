/*
 * Builds a read-style Modbus request of slave address, function code, start register and register
 * count, then packs it and appends a CRC. The four fields sit in FieldList in wire order;
 * subclasses replace the function field or add payload fields, and Pack and AsBytes walk that
 * list. ExpectedResponseLength predicts a reply size from the register count alone.
 */
using System.Collections.Generic;

using ProtocolHelper.DataFieldTypes;

namespace Modbus
{
    using System.Linq;

    public class ModbusMultiParameterMessageBase
    {
        private readonly ByteDataField _slaveAddress;
        protected ByteDataField Command;
        private readonly ShortDataField _startAddress;

        private readonly ShortDataField _numberOfRegisters;

        /// <summary>
        /// This is added to the register bytes to give the reply length: 2 registers give 2 * 2 + 5
        /// = 9 bytes.
        /// </summary>
        private const int MessageOverhead = 5;
        public const int PayloadStartIndex = 7;

        /// <summary>
        /// Chains to the two-argument constructor first, so the count field exists before it is
        /// set; the cast truncates any count above 65535.
        /// </summary>
        protected ModbusMultiParameterMessageBase(int address, int parameterAddress, int parametersToRead) : this(address, parameterAddress)
        {
            _numberOfRegisters.Value = (ushort)parametersToRead;
        }

        protected ModbusMultiParameterMessageBase(int address, int parameterAddress)
        {
            _slaveAddress = new ByteDataField();
            Command = new ByteDataField(0x3);
            // Start address and count are packed big-endian, which is how Modbus sends words.
            _startAddress = new ShortDataField(true);
            _numberOfRegisters = new ShortDataField(true);
            
            _slaveAddress.Value = (byte)address;
            _startAddress.Value = (ushort)parameterAddress;

            // Pack writes the fields in this order, so it is the order on the wire.
            FieldList = new List<IDataField>(4) { _slaveAddress, Command, _startAddress, _numberOfRegisters };
        }

        protected List<IDataField> FieldList { get; set; }

        /// <summary>
        /// Each field packs at the shared position and moves it on, so array must hold at least the
        /// summed field lengths.
        /// </summary>
        public void Pack(byte[] array)
        {
            var position = 0u;
            foreach (var field in this.FieldList)
            {
                field.Pack(array, ref position);   
            }
        }

        public uint ExpectedResponseLength()
        {
            return this._numberOfRegisters.Value * 2u + MessageOverhead;
        }

        private uint MessageLength
        {
            get
            {
                return (uint)this.FieldList.Sum(field => field.Length);
            }
        }

        public byte[] AsBytes()
        {
            // The buffer is sized to the fields' total length, so Pack fills it exactly before the
            // CRC is added.
            var result = new byte[this.MessageLength];

            this.Pack(result);

            return ModbusCRC.AppendCRC(result);
        }
    }
}
