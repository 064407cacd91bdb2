/*
 * Collects the register addresses, calibration coefficients, sensor type strings and display text
 * used across the transport and reading classes. The register addresses are grouped by sensor
 * type. Several groups reuse the same address, such as 0x100, so what a register holds depends on
 * the device being addressed. Addresses prefixed LC4_ form a separate set that sits next to the
 * plain ones for drop address, versions, serial number and password. The format strings take a
 * delimiter as {0}.
 */
namespace TransportReadWrite
{
    public class Constants
    {
        //MEMS REGISTERS
        public const ushort MEMS_A_AXIS = 0x100;
        /// <summary>
        /// The MEMS addresses step by two, so each value spans two 16-bit registers.
        /// </summary>
        public const ushort MEMS_B_AXIS = 0x102;
        public const ushort MEMS_C_AXIS = 0x104;
        public const ushort MEMS_TEMP = 0x106;
        public const ushort MEMS_TRIG_DLY = 0x145;

        //MUX REGISTER
        public const ushort MUX_SLOT = 0x100;

        //THERM REGS
        public const ushort THERM_ADC = 0x100;
        public const ushort THERM_IC_TEMP = 0x101;
        public const ushort THERM_RESISTANCE = 0x102;
        public const ushort THERM_TRIG_DLY = 0x10E;

        //VIBRATING WIRE REGISTERS
        public const double COEF_A = 1.4051E-3;
        public const double COEF_B = 2.369E-4;
        public const double COEF_C = 1.019E-7;
        public const uint VW_NON_BETA = 0x550ACC5B;

        /// <summary>
        /// VW_FREQUENCY shares 0x100 with MEMS_A_AXIS, MUX_SLOT and THERM_ADC.
        /// </summary>
        public const ushort VW_FREQUENCY = 0x100;
        public const ushort VW_RESISTANCE = 0x102;

        public const ushort ERR_CODE = 0x117;
        public const ushort TRIGGER = 0x118;
        public const ushort PSWD_ADDR = 0x119;
        public const ushort PACKET = 0x11B;

        public const ushort DROP_ADDR = 0x200;
        public const ushort LC4_DROP_ADDR = 0x7D82;
        public const ushort SENSOR_TYPE = 0x201;
        public const ushort SERIAL_NUM = 0x209;
        public const ushort FIRM_VER = 0x20B;
        public const ushort HDWR_VER = 0x20C;
        public const ushort LC4_HDWR_VER = 0x7D83;
        public const ushort LC4_FIRM_VER = 0x7D84;
        public const ushort LC4_SERIAL_NUM = 0x7D85;
        public const ushort LC4_PSWD_ADDR = 0x7D89;
        public const ushort LC4_ID = 0x7DAA;

        public static readonly byte[] MEMS_PASSWORD = { 0x00, 0x00, 0x00, 0x00 };
        public static readonly byte[] LC4_PASSWORD = { 0x00, 0x00, 0x00, 0x00 };

        public const string STR_MEMS_TYPE = "6150E";
        public const string STR_VW_TYPE = "8020-30";
        public const string STR_THERM_TYPE = "3810A";

        /// <summary>
        /// With "," as the argument, string.Format gives "Year,Day,hours,min,sec,".
        /// </summary>
        public const string STR_YearDayhours_min_sec = "Year{0}Day{0}hours{0}min{0}sec{0}";
        /// <summary>
        /// With "," as the argument, string.Format gives five commas.
        /// </summary>
        public const string STR_5_delims = "{0}{0}{0}{0}{0}";

        public const string STR_VW_Rdgs = "VW Rdgs";
        public const string STR_Temp_Rdgs = "Temp Rdgs";
        public const string STR_degF = "(deg. F)";
        public const string STR_degC = "(deg. C)";
        public const string STR_RawRdgs = "Raw Rdgs";
        public const string STR_ArrayNum = "Array#";
        public const string STR_ParenDgs = "(dgs)";
    }
}
