namespace TransportReadWrite
{
    /// <summary>
    /// A drop's identity block under the names the view model reads it by; the numbers are the
    /// ones in Constants.
    /// </summary>
    public static class VWAddrFacts
    {
        public enum CmdRegs : ushort
        {
            /// <summary>
            /// First of the registers holding the sensor type text, two characters a register.
            /// </summary>
            StringNumberChar1 = Constants.SENSOR_TYPE,
            SerialNumber = Constants.SERIAL_NUM
        }

        public enum FixedReadingSizes : ushort
        {
            /// <summary>
            /// Registers of sensor type text: all from SENSOR_TYPE up to the serial number.
            /// </summary>
            GageIdStr = Constants.SERIAL_NUM - Constants.SENSOR_TYPE
        }
    }
}
