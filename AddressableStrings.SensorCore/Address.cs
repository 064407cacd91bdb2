using System.IO.Ports;

namespace AddressableStrings.SensorCore
{
    // Class for addressing sensors.
    public class Address
    {
        /// <summary>
        /// Base Constructor.
        /// </summary>
        public Address()
        {
            // Both parts start at zero, the same values the field initialisers already give.
            _sensor = 0;
            _subSensor = 0;
        }

        /// <summary>
        /// Constructor using sensor and subsensor.
        /// </summary>
        /// <param name="sensor">The sensor address.</param>
        /// <param name="subsensor">The subsensor address.</param>
        public Address(byte sensor, byte subsensor)
        {
            // No range check is made; any byte value is accepted for either part.
            _sensor = sensor;
            _subSensor = subsensor;
        }

        // Properties.
        /// <summary>
        /// Sensor address property.
        /// </summary>
        public byte Sensor
        { get { return _sensor; } set { _sensor = value; } }
        /// <summary>
        /// Subsensor address property.
        /// </summary>
        public byte SubSensor
        { get { return _subSensor; } set { _subSensor = value; } }

        // Fields.
        private byte _sensor = 0;
        private byte _subSensor = 0;
    }
}
