using System.Collections.Generic;
using System.Linq;
using ProtocolHelper.DataFieldTypes;

namespace Modbus.TCP
{
    /// <summary>
    /// Represents a Modbus TCP message.
    /// </summary>
    public abstract class ModbusTCPMessageBase
    {
        /// <summary>
        /// Not used by the code in this class.
        /// </summary>
        public const int MessageBaseOverhead = 4;
        protected List<IDataField> FieldList { get; set; }
        /// <summary>
        /// Function code defaults to 3; derived types put the header before it and payload fields
        /// after it.
        /// </summary>
        protected ByteDataField Command = new ByteDataField(3);

        protected ModbusTCPMessageBase()
        {
            FieldList = new List<IDataField>
                            {
                                Command,
                            };
        }

        /// <summary>
        /// Gets the Modbus message length
        /// </summary>
        private uint MessageLength { get { return (uint)FieldList.Sum(field => field.Length); } }

        /// <summary>
        /// Gets the messages contained in this message as an array of bytes.
        /// </summary>
        /// <returns>The messages contained in this message as an array of bytes.</returns>
        public byte[] AsBytes()
        {
            // The buffer is sized as the sum of field lengths, so each field must pack exactly its
            // Length bytes or the buffer overruns or keeps trailing zeros.
            var data = new byte[MessageLength];
            uint pos = 0;

            // Packing follows FieldList order, which derived constructors set by inserting and
            // appending fields.
            foreach (var field in FieldList)
                field.Pack(data, ref pos);

            return data;
        }
    }
}
