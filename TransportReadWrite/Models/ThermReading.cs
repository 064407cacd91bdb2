/*
 * Thermistor reading whose resistance arrives as one MidiEndian float. That float replaces the
 * base raw register in _data, and the Ohms override feeds the base DegC conversion.
 */
using ProtocolHelper.DataFieldTypes;

using AddressableStrings.Utils;

namespace TransportReadWrite.Models
{
    public class ThermReading : Reading
    {
        readonly FloatOrderField _resistance = new FloatOrderField(Int32ByteOrder.MidiEndian);

        public ThermReading(int channel, SensorParameters parameters)
            : base(channel,parameters)
        {
            _instance = this;
            _data = new System.Collections.Generic.List<IDataField> { _resistance };
        }
        /// <summary>
        /// Chains to Reading(parameters), so the channel number stays 0.
        /// </summary>
        public ThermReading(SensorParameters parameters)
            : base(parameters)
        {
            _instance = this;
            _data = new System.Collections.Generic.List<IDataField> { _resistance };
        }

        /// <summary>
        /// Copies the raw value and timestamp of another reading and turns the value into ohms with
        /// default sensor parameters.
        /// </summary>
        public ThermReading(int chan, Reading read)
            : base(chan, new SensorParameters(), read.Value, read.TimeStamp)
        {
            // base.Ohms is called explicitly because the override would return _resistance, which
            // is not set yet; it converts the copied raw value through AnalogDigital.
            _instance = this;
            _data = new System.Collections.Generic.List<IDataField> { _resistance };
            _resistance.Value = (float)base.Ohms;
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
