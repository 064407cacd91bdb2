/*
 * Tests how a ReadingRow turns drop readings into a CSV header and a data line, under the en-US
 * culture. xUnit builds a fresh instance for each test and disposes it afterward, so the
 * constructor and Dispose set and restore the culture around every test. Row builds a row from the
 * readings' channels and adds each reading. Data checks the timestamp before the first comma and
 * returns the rest of the line.
 */
using System;
using System.Globalization;
using System.Linq;
using AddressableStrings.SensorCore;
using AddressableStrings.Utils;
using TransportReadWrite.Models;
using Xunit;

namespace AddressableStrings.Tests
{
    /// <summary>
    /// Rows follow the culture they are made in; these run in en-US.
    /// </summary>
    public class ReadingRowTests : IDisposable
    {
        /// <summary>
        /// Captured when the instance is built, before the constructor switches cultures, so
        /// Dispose can put it back.
        /// </summary>
        private readonly CultureInfo _culture = CultureInfo.CurrentCulture;

        public ReadingRowTests()
        {
            // Number formatting in rows follows CurrentCulture, and en-US gives the dot decimal
            // separator that the expected strings use.
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
        }

        public void Dispose()
        {
            CultureInfo.CurrentCulture = _culture;
        }

        private static ReadingRow Row(params Reading[] readings)
        {
            // The channel of each reading, in the order given, becomes the row's drop list, so no
            // readings give an empty list.
            var row = new ReadingRow(readings.Select(r => (byte)r.Channel).ToArray(), 1, 2);
            foreach (var reading in readings) row.AddDrop(reading);
            return row;
        }

        private static string Data(ReadingRow row)
        {
            var line = row.ToString();
            // ParseExact throws if the leading field is not in this format, which fails the test;
            // the parsed value is discarded because it changes from run to run.
            DateTime.ParseExact(line.Substring(0, line.IndexOf(',')), "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            // The returned text keeps its leading comma, which is why every expected data string
            // starts with ",".
            return line.Substring(line.IndexOf(','));
        }

        [Fact]
        public void MemsRowHasFiveColumnsADrop()
        {
            var row = Row(new MemsReading(1, 1.25f, -2.5f, 21.5f), new MemsReading(2, 0.5f, 0f, 20f));
            Assert.Equal("Date/Time,Axis A-1(deg),Axis B-1(deg),Temperature-1(°C),Error#-1,Packet#-1,Axis A-2(deg),Axis B-2(deg),Temperature-2(°C),Error#-2,Packet#-2", row.GetHeader());
            // Axes are shown with four decimals and temperature with two; error and packet columns
            // read 0 for readings built from values alone.
            Assert.Equal(",1.2500,-2.5000,21.50,0,0,0.5000,0.0000,20.00,0,0", Data(row));
        }

        [Fact]
        public void ThermistorRowTakesTheRowPrecision()
        {
            var reading = new ThermReading(4, new SensorParameters());
            new TransportReadWrite.ReadingDataResponse(reading).UnPack(ReadingTests.FloatReply(10000f));
            var row = Row(reading);
            Assert.Equal("Date/Time,Temperature-4(°C)", row.GetHeader());
            Assert.Equal("," + reading.DegC.ToString("F2"), Data(row));
            // Changing the reading's unit flag after the row is built changes both the header unit
            // and the value column, so the row formats from the live reading.
            reading.CelsiusUnits = false;
            Assert.Equal("Date/Time,Temperature-4(°F)", row.GetHeader());
            Assert.Equal("," + reading.DegF.ToString("F2"), Data(row));
        }

        [Fact]
        public void VibratingWireRowShowsFrequencyOrDigits()
        {
            var reading = new VibWireReading(2);
            new TransportReadWrite.ReadingDataResponse(reading).UnPack(ReadingTests.FloatReply(2000f, 3000f));
            var row = Row(reading);
            Assert.Equal("Date/Time,Frequency-2,Temperature-2(°C)", row.GetHeader());
            Assert.Equal(",2000.000," + reading.DegC.ToString("F2"), Data(row));
            // With FreqUnits false the column is titled Digits and shows one decimal, 4000.0,
            // instead of frequency with three decimals.
            reading.FreqUnits = false;
            Assert.Equal("Date/Time,Digits-2,Temperature-2(°C)", row.GetHeader());
            Assert.Equal(",4000.0," + reading.DegC.ToString("F2"), Data(row));
        }

        [Fact]
        public void EmptyRowHasNoHeaderOrLine()
        {
            var row = Row();
            // An empty row yields null, not an empty string, for both header and line.
            Assert.Null(row.GetHeader());
            Assert.Null(row.ToString());
        }
    }

    public class SensorListTests
    {
        [Fact]
        public void ListsPresentAddressesThenAll()
        {
            var list = new SensorList();
            list.SensorArrayBoolean[0] = true;
            list.SensorArrayBoolean[3] = true;
            list.SensorArrayBoolean[255] = true;
            // Index 0 is set but not counted or listed: flags at 0, 3 and 255 give a count of 2
            // and the list "3", "255", "ALL", and an empty list still holds "ALL".
            Assert.Equal(2, list.NumberOfSensors);
            Assert.Equal(new[] { "3", "255", "ALL" }, list.SensorListString);
            Assert.Equal(new[] { "ALL" }, new SensorList().SensorListString);
        }
    }
}
