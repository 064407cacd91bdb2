// Stand-in for the outside ProtocolHelper library: its debug helper and exception, only the
// members this project calls.
using System;

namespace ProtocolHelper
{
    public static class DebugHelper
    {
        /// <summary>
        /// The prefix, then each byte as two hex digits, separated by spaces.
        /// </summary>
        public static string ByteArrayToHexString(string prefix, byte[] data)
        {
            return prefix + BitConverter.ToString(data).Replace('-', ' ');
        }
    }
}

namespace ProtocolHelper.Exceptions
{
    public class InvalidDeviceResponseException : Exception
    {
        public InvalidDeviceResponseException(string message) : base(message)
        {
        }
    }
}
