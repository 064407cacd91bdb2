/*
 * Exception raised when a named Modbus message arrives with the wrong byte count.
 */
using System;

namespace Modbus.Exceptions
{
    public class MessageInvalidException : ApplicationException
    {
        public MessageInvalidException(string messageName) : base("An incorrect number of bytes received for message: " + messageName)
        {
        }
    }
}
