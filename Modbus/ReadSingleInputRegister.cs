/*
 * Input-register query whose register count is fixed at one.
 */
namespace Modbus
{
    public class ReadSingleInputRegister : ModbusMultiParameterMessageBase
    {
        public ReadSingleInputRegister(int address, int parameterAddress) : base(address, parameterAddress, 1)
        {
        }
    }
}
