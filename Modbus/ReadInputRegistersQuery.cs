/*
 * Query reading parametersToRead input registers from parameterAddress on the given slave.
 */
namespace Modbus
{
    public class ReadInputRegistersQuery : ModbusMultiParameterMessageBase
    {
        public ReadInputRegistersQuery(int slaveAddress, int parameterAddress, int parametersToRead) : base(slaveAddress, parameterAddress, parametersToRead)
        {
        }
    }
}
