/*
 * Builds Modbus RTU read queries for one node, by address and register or by register definition,
 * with a count that defaults to one register.
 */
using Modbus;

namespace TransportReadWrite
{
    public class CommonDataQuery : ModbusRtuMessageQueryBase
    {
        public CommonDataQuery(byte address, ushort register)
            : base(address, register, 1)
        { }     

        public CommonDataQuery(byte address, ushort register, ushort registerCount)
            : base( address, register,registerCount)
        { }

        public CommonDataQuery(ModbusRegisterDefinition definition, ushort registerCount)
            :base(definition, registerCount)
        {    }
    }
}
