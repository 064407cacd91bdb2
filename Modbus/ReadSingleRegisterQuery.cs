/*
 * RTU query for exactly one register at parameterAddress on the given device.
 */
namespace Modbus
{
    public class ReadSingleRegisterQuery : ModbusRtuMessageQueryBase
    {
        public ReadSingleRegisterQuery(byte address, ushort parameterAddress) : base(address, parameterAddress, 1)
        {
        }
    }
}
