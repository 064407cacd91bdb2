/*
 * Builds a request of slave address, function code, start register and register count, with the
 * words big-endian. It also predicts the reply length so the transport knows when a read is
 * complete. Subclasses change the function code or append fields to FieldList, and
 * GetResponseLength picks its formula from the base Command field.
 */
using ProtocolHelper.DataFieldTypes;

namespace Modbus
{
    public class ModbusRtuMessageQueryBase : ModbusRtuMessageBase
    {
        private readonly UInt16DataField _parameterAddressStart;
        private readonly UInt16DataField _registerCount;

        /// <summary>
        /// Starts as function 3, a register read.
        /// </summary>
        protected ModbusRtuMessageQueryBase(byte address,  ushort parameterAddress, ushort registerCount) : base(address,3)
        {
            _parameterAddressStart = new UInt16DataField(true);
            _registerCount = new UInt16DataField(true);

            _parameterAddressStart.Value = parameterAddress;
            _registerCount.Value = registerCount;

            FieldList.Add(_parameterAddressStart);
            FieldList.Add(_registerCount);
        }

        protected ModbusRtuMessageQueryBase(ModbusRegisterDefinition definition,  ushort registerCount) :this(definition.DeviceAddress,definition.RegisterAddress,registerCount)
        {
        }

        /// <summary>
        /// For functions 3 and 4 with 2 registers the result is 4 + 4 + 1 = 9 bytes; for 6 and 16
        /// the byte count byte is left out, giving the register bytes plus 4. Function 5 and any
        /// other code throw.
        /// </summary>
        public ushort GetResponseLength()
        {
            switch (Command.Value)
            {
                case 3://use register count for this
                case 4:
                    return (ushort) (ExpectedResponseLength() + MessageBaseOverhead + 1); //plus 2 for crc, plus 1 for bytecount
                case 6:
                    
                case 16:
                    return (ushort) (ExpectedResponseLength() + MessageBaseOverhead);
                
                case 5:
                default:
                    throw new System.Exception("unknown message function code");
            }
        }

        public override int ExpectedResponseLength()
        {
            // Counts only the register bytes; GetResponseLength adds the framing.
            return this._registerCount.Value * 2;
        }
    }
}
