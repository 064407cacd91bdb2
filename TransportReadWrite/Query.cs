/*
 * Builds a four-byte command frame from a 16-bit command, a node address byte and a checksum byte.
 * Pack and UnPack walk the fields in list order, advancing the shared offset. AsBytes packs into a
 * fresh buffer and then writes the computed checksum into the final byte.
 */
using System.Collections.Generic;

using ProtocolHelper.DataFieldTypes;

using AddressableStrings.Utils;

namespace TransportReadWrite
{
    public class Query : IDataField
    {
        readonly UInt16DataField m_command = new UInt16DataField(true);
        readonly ByteDataField m_address = new ByteDataField();
        readonly ByteDataField m_chkSum = new ByteDataField();

        List<IDataField> Fields;

        public uint Length { get; private set; }
        public bool BigEndian { get;  set; }

        public Query()
        {
            // The list order sets the wire order: the command comes before the address, although
            // the constructors take the address first.
            Fields = new List<IDataField>
            {
                m_command,
                m_address,
                m_chkSum
            };
        }

        public Query(byte address)
            : this()
        {
            m_address.Value = address;
        }

        public Query(byte address, ushort command)
            : this()
        {
            m_address.Value = address;
            m_command.Value = command;
        }

        public void Pack(byte[] array, ref uint offset)
        {
            foreach (var field in Fields)
                field.Pack(array, ref offset);
        }
     
        public void UnPack(byte[] array, ref uint offset)
        {
            foreach (var field in Fields)
                field.UnPack(array, ref offset);
        }

        public byte[] AsBytes
        {
            get
            {
                uint offset = 0;

                // Four bytes fit the command's two bytes plus the address and checksum bytes.
                var response = new byte[4];

                Pack(response, ref offset);

                // The checksum is computed over the packed bytes and then overwrites index 3, the
                // slot where m_chkSum was packed.
                response[3] = CheckSum.CalculateChecksum(response);

                return response;
            }
        }
    }
}
