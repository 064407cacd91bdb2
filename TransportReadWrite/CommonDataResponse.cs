using System;

using Modbus;

using AddressableStrings.Utils;
using ProtocolHelper.DataFieldTypes;
using TransportReadWrite.Models;

namespace TransportReadWrite
{
    /// <summary>
    /// Holds one channel's reading, filled from the reply's one register; SensorReading is null
    /// unless the channel-number constructor was used.
    /// </summary>
    public class CommonDataResponse : ModbusRtuMessageResponseBase
    {
        readonly Reading _temperature = null;

        public CommonDataResponse()
        { }

        public CommonDataResponse(int chNum)
        {
            _temperature = new Reading(chNum, new SensorParameters());
            FieldList.AddRange(_temperature.ReadingDataList);
        }

        public CommonDataResponse(bool nop)
        { }

        public Reading SensorReading
        {
            get
            {
                return _temperature;
            }
        }

        /// <summary>
        /// Always throws; read SensorReading instead.
        /// </summary>
        public override double Value { get { throw new NotImplementedException(); } }

    }
}
