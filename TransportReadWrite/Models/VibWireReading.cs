/*
 * Vibrating-wire reading holding frequency and resistance floats, in that order in _data.
 * Resistance drives the inherited temperature, using the Constants coefficients. FreqUnits
 * switches the text output between frequency and digits.
 */
using ProtocolHelper.DataFieldTypes;

using AddressableStrings.Utils;

namespace TransportReadWrite.Models
{
    public class VibWireReading : Reading
    {
        bool _freqUnits = true;

        readonly FloatOrderField _frequency = new FloatOrderField(Int32ByteOrder.MidiEndian);
        readonly FloatOrderField _resistance = new FloatOrderField(Int32ByteOrder.MidiEndian);

        public VibWireReading(int channel)
            : base(channel,
              new SensorParameters(Constants.COEF_A, Constants.COEF_B, Constants.COEF_C, 0, 3000))
        {
            _instance = this;
            _data = new System.Collections.Generic.List<IDataField> { _frequency, _resistance };
        }

        #region Properties

        public bool FreqUnits
        {
            get { return _freqUnits; }

            set
            {
                // Raises a change for VwOut, the text that depends on this flag.
                _freqUnits = value;
                OnPropertyChanged("VwOut");
            }
        }

        public float Digits
        {
            get
            {
                // Digits is frequency squared over 1000; 2000 Hz gives 4000.
                return Frequency * Frequency / 1000;
            }
        }

        public float Frequency
        {
            get { return _frequency.Value; }
        }

        public override double Ohms
        {
            get
            {
                return _resistance.Value;
            }
        }

        /// <summary>
        /// Frequency shows three decimals and digits one; for example, 2000 Hz gives "2000.000" or
        /// "4000.0".
        /// </summary>
        public string VwOut { get { return _freqUnits ? Frequency.ToString("F3") : Digits.ToString("F1"); } }

        #endregion

        /// <summary>
        /// Shows the frequency or digits, as VwOut does.
        /// </summary>
        public override string ToString()
        {
            return VwOut;
        }

    }
}
