/*
 * Passes its arguments straight to ModbusRtuMessageQueryBase and adds nothing, so the function
 * code stays 3; both constructors are protected, so only subclasses can create it.
 */
namespace Modbus
{
    public class ModbusWriteBlockQuery : ModbusRtuMessageQueryBase
    {
        protected ModbusWriteBlockQuery(byte address,  ushort parameterAddress, ushort registerCount) : base(address,parameterAddress,registerCount)
        {
        }

        protected ModbusWriteBlockQuery(ModbusRegisterDefinition definition,  ushort registerCount) : base(definition,registerCount)
        {
        }
    }
}
