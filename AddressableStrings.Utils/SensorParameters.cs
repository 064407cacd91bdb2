namespace AddressableStrings.Utils {
    /// <summary>
    /// Parameters for VW sensor conversion. The user should supply default 
    /// values that are dependeant on the hardware being utilized.
    /// Reference     -> reference Voltage of the ADC
    /// MaxResolution -> Resolution of the ADC in bits
    /// Resistor      -> Reference resistance in the voltage divider circuit
    /// SteinhartHart -> Coefficients for the Steinhart - Hart equation
    /// </summary>
    public class SensorParameters {

        /// <summary>
        /// The default three-term coefficients leave D at 0.
        /// </summary>
        private SteinhartHart _steinhartHart = new SteinhartHart(0.001128706256, 0.0002342327483, 0.00000008707279757); 
        /// <summary>
        /// The defaults describe a 10k divider resistor, a 3.3 reference voltage and a 16-bit ADC.
        /// </summary>
        private double _resistor = 10000.0;
        private double _reference = 3.3;
        private byte _bitResolution = 16;
        private bool _thermHigh = true;

        /// <summary>
        /// Default Constructor 10k Resistor
        /// </summary>
        public SensorParameters() {
        }

        /// <summary>
        /// A: SteinHarts A coefficient (across all temps)
        /// B: SteinHarts B coefficient (across all temps)
        /// C: SteinHarts C coeeficient ( 0c - 40c )
        /// D: SteinHarts D coefficient ( 0c - 40c )
        /// res: resistor value in the voltage divider
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="c"></param>
        /// <param name="d"></param>
        /// <param name="res"></param>
        public SensorParameters(double a, double b, double c, double d, double res) {
            // This constructor sets only the coefficients and the resistor. Reference, bit
            // resolution and ThermHigh keep their defaults.
            _steinhartHart = new SteinhartHart(a, b, c, d);
            _resistor = res;
        }

        /// <summary>
        /// Setting object returns the object and can be assigned
        /// </summary>
        public SteinhartHart SteinhartCoefficents { get => _steinhartHart; set => _steinhartHart = value; }

        /// <summary>
        /// Setting the Resistor returns value and can be assigned
        /// </summary>
        public double Resistor { get => _resistor; set => _resistor = value;}

        /// <summary>
        /// Setting the Reference returns value and can be assigned
        /// </summary>
        public double Reference { get => _reference; set => _reference = value;}

        /// <summary>
        /// Setting the ADC resolution returns value and can be assigned
        /// </summary>
        public byte BitResolution {get => _bitResolution; set => _bitResolution = value;}

        /// <summary>
        /// Setting the chip arrangemenet for the ADC, if ThermHigh is true then
        /// the thermistor is on the upper leg of the voltage divider.
        /// </summary>
        public bool ThermHigh { get => _thermHigh; set => _thermHigh = value;}
    }
}
