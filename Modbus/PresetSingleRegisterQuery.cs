/*
 * Builds a function-6 request that writes one register: the address and function come from the
 * base, then the register address and value as big-endian words. WriteSingleRegister sends it, and
 * the reply is expected to be a fixed 8 bytes.
 */
using ProtocolHelper.DataFieldTypes;
namespace Modbus
{
    public class PresetSingleRegisterQuery : ModbusRtuMessageBase
    {
        private readonly ShortDataField _parameterAddress = new ShortDataField(true);
        private readonly ShortDataField _data = new ShortDataField(true);

        public PresetSingleRegisterQuery(byte address, ushort parameterAddress, ushort value) :
            base(address, 0x6)
        {
            _parameterAddress.Value = parameterAddress;
            _data.Value = value;

            this.FieldList.Add(_parameterAddress);
            this.FieldList.Add(_data);
        }

        /// <summary>
        /// A function-6 reply echoes the request, 8 bytes including the CRC.
        /// </summary>
        public override int ExpectedResponseLength()
        {
            return 8;
        }
    }
}
