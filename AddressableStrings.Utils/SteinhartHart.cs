using System;
using System.Linq;

namespace AddressableStrings.Utils {
    /// <summary>
    /// Handles the computation of temperature from resistance based on Steinhart Heart equations
    /// </summary>
    public class SteinhartHart {
        private double _aCoef = 0.0;
        private double _bCoef = 0.0;
        private double _cCoef = 0.0;
        private double _dCoef = 0.0;


        /// <summary>
        /// D stays 0, which reduces the equation to the classic A, B, C form.
        /// </summary>
        public SteinhartHart(double a, double b, double c) {
            _aCoef = a;
            _bCoef = b;
            _cCoef = c;
        }

        public SteinhartHart(double a, double b, double c, double d) {
            _aCoef = a;
            _bCoef = b;
            _cCoef = c;
            _dCoef = d;
        }

        /// <summary>
        /// Resistance to Celcius
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public double Celcius(double r) {
            // The result is 1/T in kelvin, with T = 1/(A + B ln R + C ln^3 R + D ln^5 R), minus
            // 273.15. R must be greater than 0, otherwise Log returns NaN or -infinity.
            return (1 / (_aCoef + (_bCoef * Math.Log(r)) + (_cCoef * Math.Pow(Math.Log(r), 3)) + (_dCoef * Math.Pow(Math.Log(r), 5))) - 273.15);
        }

        /// <summary>
        /// Converts the result from Celsius to Fahrenheit.
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public double Fahrenheit(double r) { 
            // Converts the resistance to Celsius first, then to Fahrenheit.
            return ConvertTemp.ToFahrenheit(Celcius(r));
        }

        /// <summary>
        /// These setters change the coefficients in place for every holder of this instance.
        /// </summary>
        public double a { get => _aCoef; set => _aCoef = value; }
        public double b { get => _bCoef; set => _bCoef = value; }
        public double c { get => _cCoef; set => _cCoef = value; }
        public double d { get => _dCoef; set => _dCoef = value; }
    }
}
