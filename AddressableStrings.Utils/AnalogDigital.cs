using System;
using System.Linq;

namespace AddressableStrings.Utils {
    /// <summary>
    /// Analog - Digital conversion with max resolution set twice on the constructor
    /// </summary>
    public class AnalogDigital {
        /// <summary>
        /// Voltage that maps to the full-scale count.
        /// </summary>
        private readonly double _ref;
        private readonly byte _bits;
        private readonly uint _steps;
        /// <summary>
        /// This default of 10000 applies only when a constructor does not assign a resistor.
        /// </summary>
        private readonly double _resistor = 10000;

        /// <summary>
        /// Constructors for on the fly conversions from either parameters of a logger,
        /// A: Reference voltage of the source.
        /// A: Reference resistauce of the source.
        /// bits: bits of the ADC.
        /// </summary>
        /// <param name="bits"></param>
        /// <param name="reference"></param>

        public AnalogDigital(byte bits, double reference) {
            _ref   = reference;
            _bits  = bits;
            // Full-scale count is 2^bits - 1, so 16 bits gives 65535 and 12 bits gives 4095. The
            // cast to uint holds for bits up to 32.
            _steps = (uint)Math.Pow(2, _bits) - 1;
        }

        /// <summary>
        ///Constructors for on the fly conversions from either parameters of a logger,
        /// A: Reference voltage of the source.
        /// A: Reference resistauce of the source.
        /// bits: bits of the ADC.
        /// </summary>
        /// <param name="bits"></param>
        /// <param name="reference"></param>
        /// <param name="resistor"></param>
        public AnalogDigital(byte bits, double reference, double resistor) {
            _ref      = reference;
            _resistor = resistor;
            _bits     = bits;
            _steps    = (uint)Math.Pow(2, _bits) - 1;
        }

        /// <summary>
        /// Takes the reference, resistor and bit resolution from the parameters. ThermHigh and the
        /// Steinhart-Hart coefficients are not read here.
        /// </summary>
        public AnalogDigital(SensorParameters parameters) {
            _ref = parameters.Reference;
            _resistor = parameters.Resistor;
            _bits = parameters.BitResolution;
            _steps = (uint)Math.Pow(2, _bits) - 1;
        }

        /// <summary>
        /// Converts from Digital to Analog
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public double ToAnalog(uint count) {
            // The count is scaled against full scale. With a 3.3 reference and 16 bits, a count of
            // 32767 gives about 1.65.
            return ((_ref * count) / _steps);
        }

        /// <summary>
        /// Converts from Analog to Digital
        /// </summary>
        /// <param name="sample"></param>
        /// <returns></returns>
        public uint ToDigits(double sample) {
            // The uint cast truncates toward zero, so 1.65 of 3.3 at 16 bits gives 32767, not
            // 32768.
            return ((uint)((sample / _ref) * _steps));
        }

        /// <summary>
        /// Converts from Digital to the measured resistance.
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public double ToResistance(uint count) {
            // Count 0 divides to infinity. Full scale gives 0. With a 10000 resistor, 16 bits and
            // a count of 32767, the ratio is about 2.00003, giving roughly 10000.3.
            return _resistor * (((double)_steps / count) - 1);
        }
    }
}
