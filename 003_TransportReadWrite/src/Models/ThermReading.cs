using ProtocolHelper.DataFieldTypes;

using AddressableStrings.Utils;

namespace TransportReadWrite.Models
{
    public class ThermReading : Reading
    {
        /// <summary>
        /// One float covering two registers, so RegisterCount is 2.
        /// </summary>
        readonly FloatOrderField _resistance = new FloatOrderField(Int32ByteOrder.MidiEndian);

        public ThermReading(int channel, SensorParameters parameters)
            : base(channel,parameters)
        {
            _instance = this;
            _data = new System.Collections.Generic.List<IDataField> { _resistance };
        }
        /// <summary>
        /// _data stays null here, so RegisterCount and ReadingDataList fail on this instance.
        /// </summary>
        public ThermReading(SensorParameters parameters)
            : base(parameters)
        {
            _instance = this;
        }

        /// <summary>
        /// Copies the raw value and timestamp of another reading but uses default sensor parameters
        /// for conversion.
        /// </summary>
        public ThermReading(int chan, Reading read)
            : base(chan, new SensorParameters(), read.Value, read.TimeStamp)
        {
            _instance = this;
        }

        public override double Ohms
        {
            get
            {
                return _resistance.Value;
            }
        }
    }
}
