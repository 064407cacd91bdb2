/*
 * Sends Modbus requests through an IPortManager and decides when a reply is complete.
 * SendAndReceive records the expected reply length from the query, sends the query, unpacks the
 * reply into the response object and throws when that reply fails its checks. The write helpers
 * send their own queries and check only the CRC and the exception bit. FinishedReadCriteria is the
 * callback the port manager uses to end a read, and for read functions it relies on the length
 * stored by the last SendAndReceive. Disposing the transport disposes the port manager.
 */
using System;

using ProtocolHelper.Exceptions;
using ProtocolHelper.Serial;

namespace Modbus
{
    public abstract class ModbusTransportBase : IDisposable
    {
        protected IPortManager PortManager;

        /// <summary>
        /// Shared state: SendAndReceive sets it before sending, and FinishedReadCriteria compares
        /// incoming reads against it.
        /// </summary>
        private int _expectedResponseLength;

        protected abstract SerialPortParameters DefaultParameters(string portName);
        protected abstract int DefaultBaudRate { get; }

        protected ModbusTransportBase(IPortManager portManager)
        {
            this.Initialize(portManager);
        }

        private void Initialize(IPortManager portManager)
        {
            this.PortManager = portManager;
        }

        public virtual void SendAndReceive(ModbusRtuMessageQueryBase query, ModbusRtuMessageResponseBase response, int tries, int timeOutmS)
        {
            if(query == null || response == null) throw new ArgumentException("value cannot be null");

            // This must be set before the port call, because FinishedReadCriteria reads it during
            // that call; a 2-register function-3 read stores 9.
            this._expectedResponseLength = query.GetResponseLength();
            var receivedData = this.PortManager.SendAndReceive(query.AsBytes(), this.FinishedReadCriteria, tries, timeOutmS);

            //populate message,order is important
            response.UnPack(receivedData);

            if (!response.IsValid())
            {
                // The exception message is LastError, such as "bad crc" or an exception code name.
                throw new InvalidDeviceResponseException(response.LastError);
            }
        }

        /// <summary>
        /// True only when a non-empty reply passes its checksum and is not an exception reply.
        /// </summary>
        public bool WriteSingleRegister(byte networkAddress, ushort parameterAddress, ushort registerValue)
        {
            var query = new PresetSingleRegisterQuery(networkAddress, parameterAddress, registerValue);
            var response = this.PortManager.SendAndReceive(query.AsBytes(), this.FinishedReadCriteria);

            if (response.Length != 0)
            {
                // A reply that passes its checksum counts as success only if bit 0x80 of the
                // function byte is clear, because an exception reply sets that bit.
                if (ModbusCRC.VerifyChecksum(response)) return (response[1] & 0x80) == 0;
            }

            return false;
        }

        public bool WriteBlock(byte networkAddress, ushort parameterAddress, byte[] data, int tries, int timeOutmS)
        {
            var query = new ModbusRtuWriteBlockQuery(networkAddress, parameterAddress, data);
            var response = this.PortManager.SendAndReceive(query.AsBytes(), this.FinishedReadCriteria,tries,timeOutmS);

            if (response.Length != 0)
            {
                if (ModbusCRC.VerifyChecksum(response)) return (response[1] & 0x80) == 0;
            }

            return false;
        }

        public bool WriteBlock(byte networkAddress, ushort parameterAddress, byte[] data)
        {
            // Uses 0 tries and a 300 ms timeout.
            return WriteBlock(networkAddress, parameterAddress, data, 0, 300);
        }
        /// <summary>
        /// Look for either a good response or an error response
        /// </summary>
        public bool FinishedReadCriteria(ref byte[] response)
        {
            if (response == null) return false;
            // A reply of fewer than 4 bytes cannot yet be complete.
            if (response.Length < 4) return false;

            //error response code will have the function byte(msb 1 ) + 8c =cc for readwrite
            if ((response[1] & 0x80) > 0 && response.Length >=5)
            {
                // An exception reply is treated as complete at 5 bytes.
                return true;
            }

            switch (response[1])
            {
                case 0x3:
                case 0x4:
                    // Relies on _expectedResponseLength from SendAndReceive, so a 2-register read
                    // waits for 9 bytes.
                    if (response.Length >= this._expectedResponseLength)
                    {
                        return true;
                    }
                    break;

                case 0x6:
                case 0x10:
                    // Write replies for functions 6 and 0x10 are taken as complete at 8 bytes.
                    if (response.Length >= 8)
                        return true;
                    break;

                case 0x5:
                default:
                    // Function 5 and unknown codes never return true here.
                    break;
            }

            return false;
        }

        public string SerialPortName { get { return PortManager.PortName; } }

        public void Dispose()
        {
            // The transport owns the port manager it was given and disposes it along with itself.
            this.PortManager.Dispose();
        }
    }
}
