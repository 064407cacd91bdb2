/*
 * Adapts a MEMS, thermistor or vibrating-wire reading into a Modbus RTU response. Each constructor
 * appends that reading's fields to FieldList, so the reply fills the reading.
 */
using Modbus;
using TransportReadWrite.Models;

namespace TransportReadWrite
{
    public class ReadingDataResponse : ModbusRtuMessageResponseBase
    {
        public ReadingDataResponse(MemsReading data)
        {
            SensorReadings = data;
            FieldList.AddRange(data.ReadingDataList);
        }
        public ReadingDataResponse(ThermReading data)
        {
            SensorReadings = data;
            FieldList.AddRange(data.ReadingDataList);
        }
        public ReadingDataResponse(VibWireReading data)
        {
            SensorReadings = data;
            FieldList.AddRange(data.ReadingDataList);
        }

        /// <summary>
        /// Typed as the base Reading; callers cast it to reach subclass values.
        /// </summary>
        public Reading SensorReadings { get; private set; }
        public override double Value { get { throw new System.NotImplementedException("use individual accessors"); } }
    }
}
