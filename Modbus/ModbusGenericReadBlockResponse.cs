/*
 * Decodes a read reply that carries a caller-chosen number of 16-bit registers and returns them as
 * fields or as one flat byte array; the single Value is not supported.
 */
using System;
using System.Collections.Generic;

using ProtocolHelper.DataFieldTypes;

namespace Modbus
{
    using System.Linq;

    public class ModbusGenericReadBlockResponse : ModbusRtuMessageResponseBase
    {
        public ModbusGenericReadBlockResponse(ushort registerCount) : this(registerCount, false)
        {
        }

        /// <summary>
        /// The constructor fills this with one field per register, and the same instances go into
        /// FieldList, so UnPack writes straight into them.
        /// </summary>
        private readonly List<ShortDataField> _payLoadFields = new List<ShortDataField>();
        public ModbusGenericReadBlockResponse(ushort registerCount, bool bigEndian)
        {
            for (var i = 0; i < registerCount; i++)
            {
                _payLoadFields.Add(new ShortDataField(bigEndian));
            }

            // These come after the byte count field that the base constructor adds, which matches
            // the reply layout of address, function, byte count, then registers.
            FieldList.AddRange(_payLoadFields.ToArray());
        }

        public ShortDataField[] Registers { get { return this._payLoadFields.ToArray(); } }

        public byte[] Bytes
        {
            get
            {
                var bytes = new List<byte>();
                foreach (var payLoadField in this._payLoadFields)
                {
                    // BitConverter writes each register in host byte order, whatever bigEndian set
                    // for decoding; two registers give four bytes.
                    bytes.AddRange(BitConverter.GetBytes(payLoadField.Value));
                }

                return bytes.ToArray();
            }
        }

        public override double Value
        {
            get
            {
                throw new NotSupportedException();
            }
        }
    }
}
