/*
 * Checks AnalogDigital conversions between counts, voltage and resistance, the Fahrenheit, Celsius
 * and Steinhart-Hart conversions, and the additive byte checksum with its length and offset
 * overloads.
 */
using AddressableStrings.Utils;
using Xunit;

namespace AddressableStrings.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void AnalogDigitalConvertsBothWays()
        {
            var a2d = new AnalogDigital(16, 3.3);
            // At 16 bits and 3.3 V the mid count 32767 is about 1.65 V, and 1.65 V converts back
            // to 32767.
            Assert.Equal(1.65, a2d.ToAnalog(32767), 3);
            Assert.Equal(32767u, a2d.ToDigits(1.65));
            Assert.Equal(10000.3, a2d.ToResistance(32767), 1);
            // A full-scale count gives 0 ohms; with a 3000 ohm third argument the mid count gives
            // about 3000.1.
            Assert.Equal(0.0, a2d.ToResistance(65535));
            Assert.Equal(3000.1, new AnalogDigital(16, 3.3, 3000).ToResistance(32767), 1);
            Assert.Equal(4095u, new AnalogDigital(12, 3.3).ToDigits(3.3));
        }

        [Fact]
        public void TemperaturesConvert()
        {
            Assert.Equal(77.0, ConvertTemp.ToFahrenheit(25), 6);
            Assert.Equal(25.0, ConvertTemp.ToCelsius(77), 6);
            var sh = new SensorParameters().SteinhartCoefficents;
            Assert.Equal(25.0, sh.Celcius(10000), 1);
            Assert.Equal(ConvertTemp.ToFahrenheit(sh.Celcius(10000)), sh.Fahrenheit(10000), 6);
            Assert.Equal(25.0, new SteinhartHart(Constants.COEF_A, Constants.COEF_B, Constants.COEF_C, 0).Celcius(3000), 1);
        }

        [Fact]
        public void ChecksumIsTheSumOfTheBytesBeforeTheLast()
        {
            // 0xFF + 0x05 = 0x104, kept to one byte as 0x04; the last byte is not summed.
            Assert.Equal(0x04, CheckSum.CalculateChecksum(new byte[] { 0xFF, 0x05, 0x00 }));
            Assert.True(CheckSum.Checksum(new byte[] { 1, 2, 3, 6 }));
            Assert.False(CheckSum.Checksum(new byte[] { 1, 2, 3, 7 }));
            // A length of 3 checks only 1, 2, 3, where 1 + 2 = 3 and the 99 is ignored; offset 1u
            // starts at the second byte, where 1 + 2 + 3 = 6.
            Assert.True(CheckSum.Checksum(new byte[] { 1, 2, 3, 99 }, (byte)3));
            Assert.True(CheckSum.Checksum(new byte[] { 9, 1, 2, 3, 6 }, 1u));
        }
    }
}
