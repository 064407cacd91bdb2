using System;
using System.Collections.Generic;

using ProtocolHelper.DataFieldTypes;

namespace Modbus
{
    using System.Linq;

    /// <summary>
    /// Shared framing for replies and requests: slave address and function code come first, the CRC
    /// comes last.
    /// </summary>
    public abstract class ModbusRtuMessageBase
    {
        /// <summary>
        /// The command field starts as read-holding-registers; the constructor then sets the value
        /// it is given.
        /// </summary>
        private const byte DefaultCommandCode = 0x3;

        private readonly ByteDataField _slaveAddress;
        protected ByteDataField Command;
        private readonly ByteDataField _crcMsb;
        private readonly ByteDataField _crcLsb;

        private byte[] _rawData;

        private bool _errorCodeReceived;

        /// <summary>
        /// Data length the caller expects back; each subclass defines what this number counts.
        /// </summary>
        public abstract int ExpectedResponseLength();

        public string LastError { get; protected set; }

        /// <summary>
        /// Slave address, function code and two CRC bytes.
        /// </summary>
        public const int MessageBaseOverhead = 4;

        protected ModbusRtuMessageBase(byte address, byte command)
        {
            _slaveAddress = new ByteDataField();
            Command = new ByteDataField(DefaultCommandCode);
            _crcMsb = new ByteDataField();
            _crcLsb = new ByteDataField();
            
            _slaveAddress.Value = address;
            Command.Value = command;

            //crc not included in FieldList so we can treat this packet as 'complete' if we process the last byte
            // of the payload
            FieldList = new List<IDataField>(2) { _slaveAddress, Command };
        }
        
        protected List<IDataField> FieldList { get; set; }

        protected uint MessageLength
        {
            get
            {
                return (uint)this.FieldList.Sum(field => field.Length);
            }
        }

        /// <summary>
        /// The CRC is appended to a copy and is never one of the fields.
        /// </summary>
        public byte[] AsBytes()
        {
            var result = new byte[this.MessageLength];
            var position = 0u;
            
            foreach (var dataField in this.FieldList)
            {
                dataField.Pack(result, ref position);
            }

            return ModbusCRC.AppendCRC(result);
        }

        /// <summary>
        /// Clears the last error and the kept reply, then fills the fields from a reply. An exception
        /// reply swaps in its own fields, and a short reply stops before any field is touched.
        /// </summary>
        public void UnPack(byte[] array)
        {
            this._errorCodeReceived = false;
            this.LastError = string.Empty;
            this._rawData = null;

            if (array == null) { this.LastError = "no response";  return; }
            if (array.Length < 2) { this.LastError = "response short"; return; }

            //check for error code and move to last 3 bytes if there, if not found check length
            if ((array[1] & 0x80) > 0)
            {
                if (array.Length < 5) { this.LastError = "response short"; return; }
                var errorFunction =  new ByteDataField(array[2]);
                var errorCode = new ByteDataField(array[3]);
                var errorCrc = new ByteDataField(array[4]);

                // Looks up the exception code at position 2; a code with no entry is shown by number.
                string errorName;
                this.LastError = ErrorCodes.ErrorLookup.TryGetValue(errorFunction.Value, out errorName)
                    ? errorName : string.Format("UNKNOWN_ERROR 0x{0:X2}", errorFunction.Value);

                FieldList.RemoveRange(2,FieldList.Count - 2);//we have slave address and Command+errorcode + The crc in our list so remove everything after Command+errorcode already read
                //add fields in order with error code overwriting the command in the command byte
                FieldList.Add(errorFunction);
                FieldList.Add(errorCode);
                FieldList.Add(errorCrc);

                _errorCodeReceived = true;
            }
            else if (array.Length < this.MessageLength + 2/* CRC Length*/)
            {
                this.LastError = "response short";
                return;
            }

            // The CRC fields are added only now, so that once the payload is read the message
            // counts as complete, and the CRC is read after it.
            FieldList.Add(this._crcMsb);
            FieldList.Add(this._crcLsb);

            /* load all fields in message with received payload */
            var responsePosition = 0u;
            // Whether or not unpacking fails partway, the two CRC fields are taken off again, so a
            // later UnPack or AsBytes does not count them twice.
            try
            {
                foreach (var dataField in FieldList)
                {
                    dataField.UnPack(array, ref responsePosition);
                }
            }
            catch (Exception)
            {
                // A reply too short for its fields leaves the fields after it as they were.
            }
            finally
            {
                //remove last 2
                FieldList.RemoveAt(FieldList.Count - 1);
                FieldList.RemoveAt(FieldList.Count - 1);
            }

            // A copy of the whole reply is kept for the CRC check in IsValid.
            this._rawData = new byte[array.Length];

            Buffer.BlockCopy(array, 0, this._rawData, 0, array.Length);
        }

        /// <summary>
        /// A CRC run over the data together with its own CRC gives 0. Exception replies still
        /// return false even when their CRC is good.
        /// </summary>
        public bool IsValid()
        {
            if (this._rawData == null)
                return false;

            if (ModbusCRC.GetCRC(this._rawData) == 0)
            {
                return !this._errorCodeReceived;
            }

            this.LastError = "bad crc";
            return false;
        }
    }
}
