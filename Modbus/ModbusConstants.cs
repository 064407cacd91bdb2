/*
 * Fixed sizes and offsets used when building and checking Modbus messages.
 */
namespace Modbus
{
    public enum ModbusConstants
    {
        ResponseLengthIndex = 2,
        MessageOverhead = 5,
        QueryMessageLength = 6,
        FullQueryMessageLength = 8
    }
}
