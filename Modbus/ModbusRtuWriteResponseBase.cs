/*
 * Base for write replies, keeping only the placeholder address and function fields.
 */
namespace Modbus
{
    public abstract class ModbusRtuWriteResponseBase : ModbusRtuMessageBase
    {
        protected ModbusRtuWriteResponseBase() : base(0, 0)
        {
        }
    }
}
