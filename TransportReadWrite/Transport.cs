/*
 * Modbus RTU transport over a serial port managed by IPortManager, defaulting to 9600 baud. It
 * adds a single-register write that pairs a write query with a preset-register response.
 */
using Modbus;

using ProtocolHelper.Serial;

namespace TransportReadWrite
{
    public class Transport : ModbusTransportBase
    {
        public Transport(IPortManager portManager)
            : base(portManager)
        { }

        protected override SerialPortParameters DefaultParameters(string portName)
        {
            return new SerialPortParameters(DefaultBaudRate);
        }

        protected override int DefaultBaudRate
        {
            get
            {
                return 9600;
            }
        }

        public void WriteSingleRegister(byte nodeAddress, ushort registerAddress, short value, int tries, int timeOutmS)
        {
            var query = new ModbusRtuWriteSingleQuery(nodeAddress, registerAddress, value);

            var response = new PresetSingleRegisterResponse();

            // Passes the retry count and the per-try timeout in milliseconds on to the base
            // exchange.
            SendAndReceive(query, response, tries, timeOutmS);
        }
    }
}
