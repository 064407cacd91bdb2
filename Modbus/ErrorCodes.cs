/*
 * Maps the exception code byte of a Modbus exception reply to a short name;
 * ModbusRtuMessageBase.UnPack looks codes up here and shows any code without an entry, such as
 * 0x09, by number.
 */
using System.Collections.Generic;

namespace Modbus
{
    public static class ErrorCodes
    {
        public static readonly Dictionary<byte, string> ErrorLookup = new Dictionary<byte, string>
        {
            {0x01, "ILLEGAL_FUNCTION"},
            {0x02, "ILLEGAL_ADDRESS"},
            {0x03, "ILLEGAL_DATA"},
            {0x04, "SERVER_FAILURE"},
            {0x05, "ACKNOWLEDGE"},
            {0x06, "BUSY"},
            {0x07, "NEGATIVE_ACKNOWLEDGE"},
            {0x08, "PARITY_ERROR"},
            {0xa, "GATEWAY_UNAVAIL"},
            {0XB, "TARGET_NO_RESPONSE"}
        };
    }
}
