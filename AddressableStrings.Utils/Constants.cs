/*
 * Holds shared constants: three floating-point coefficients, several unsigned integer values, and
 * string templates for temperature and history log headers.
 */
using System;

namespace AddressableStrings.Utils {
    public class Constants {

        #region Format strings for temp & history Logging

        public const double COEF_A = 0.0014051;
        public const double COEF_B = 0.0002369;
        public const double COEF_C = 0.0000001019;
        public const uint NON_BETA = 1426771035;
        public const ushort FREQUENCY = 0x0100;
        public const ushort RESISTANCE = 0x0104;
        public const ushort INIT_READ = 0x0110;
        public const ushort RD_ADDR = 0x0120;
        public const ushort SENSOR_TYPE = 0x0122;
        public const ushort VINTAGE = 0x0132;


        /// <summary>
        /// Every {0} takes the same argument in string.Format, so a "," delimiter gives
        /// "Year,Day,hours,min,sec,".
        /// </summary>
        public const string STR_YearDayhours_min_sec = "Year{0}Day{0}hours{0}min{0}sec{0}";
        /// <summary>
        /// Gives the delimiters alone, five times, matching the five fields above; with "," it
        /// yields ",,,,,".
        /// </summary>
        public const string STR_5_delims = "{0}{0}{0}{0}{0}";
        public const string STR_VW_Rdgs = "VW Rdgs";
        public const string STR_Temp_Rdgs = "Temp Rdgs";
        public const string STR_degF = "(deg. F)";
        public const string STR_degC = "(deg. C)";
        public const string STR_RawRdgs = "Raw Rdgs";
        public const string STR_ArrayNum = "Array#";
        public const string STR_ParenDgs = "(dgs)";
        #endregion

    }
}
