/*
 * Query for reading a run of holding registers, with a settable function code.
 */
using ProtocolHelper.DataFieldTypes;

namespace Modbus
{
    public class ReadHoldingRegistersQuery : ModbusRtuMessageQueryBase
    {
        public ReadHoldingRegistersQuery(ushort address, ushort parameterAddress, ushort registerCount) : base((byte)address, parameterAddress, registerCount)
        {            
        }

        /// <summary>
        /// Write-only: overwrites the function code in the inherited Command field.
        /// </summary>
        public byte ModbusCommandOverride
        {
            set { Command.Value = value; }
        }   
    }
}
