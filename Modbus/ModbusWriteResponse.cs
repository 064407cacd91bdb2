/*
 * A write reply whose ExpectedResponseLength always throws NotSupportedException.
 */
namespace Modbus
{
    public class ModbusWriteResponse : ModbusRtuWriteResponseBase
    {
        public override int ExpectedResponseLength()
        {
            throw new System.NotSupportedException();
        }
    }
}
