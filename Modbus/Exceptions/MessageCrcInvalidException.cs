/*
 * Exception for a Modbus message whose CRC check failed, naming the message.
 */
using System;

namespace Modbus.Exceptions
{
    public class MessageCrcInvalidException : ApplicationException
    {
        public MessageCrcInvalidException(string messageName) : base("The message CRC was invalid: " + messageName)
        {
        }
    }
}
