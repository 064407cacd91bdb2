using System.Collections.Generic;

using ProtocolHelper.DataFieldTypes;

namespace Modbus
{
    public class PresetSingleRegisterResponse : ModbusRtuMessageResponseBase
    {
        /// <summary>
        /// The base adds no byte count, so the payload is just one 16-bit field here.
        /// </summary>
        public PresetSingleRegisterResponse() : base(new List<IDataField>(2)) //we want to only get a command and data field
        {
            FieldList.Add(new UInt16DataField(true));
        }

        public override double Value
        {
            get
            {
                // A write echo has no value to report.
                throw new System.NotSupportedException();
            }
        }
    }
}
