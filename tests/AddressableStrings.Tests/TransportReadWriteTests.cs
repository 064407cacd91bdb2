/*
 * Tests the response classes that decode Modbus read replies into reading models, plus the Query
 * frame and its checksum. FloatReply builds a read reply from drop 1 with four data bytes per
 * float, each packed by FloatOrderField in MidiEndian order, then hands the bytes to
 * ModbusReplyTests.Frame. Each reading type asks for two registers per float: MEMS 8 for four
 * floats, vibrating wire 4 for two, thermistor 2 for one. The response fills the reading object it
 * was given.
 */
using System;
using System.Collections.Generic;
using AddressableStrings.Utils;
using ProtocolHelper.DataFieldTypes;
using TransportReadWrite;
using TransportReadWrite.Models;
using Xunit;

namespace AddressableStrings.Tests
{
    public class ReadingTests
    {
        /// <summary>
        /// A read reply from drop 1 holding the floats as a drop sends them.
        /// </summary>
        internal static byte[] FloatReply(params float[] values)
        {
            // Drop 1, function 3, then the data byte count, so two floats give 8.
            var frame = new List<byte> { 0x01, 0x03, (byte)(values.Length * 4) };
            foreach (var value in values)
            {
                var bytes = new byte[4];
                var offset = 0u;
                // Pack advances offset by reference; a new buffer and a zero offset for each float
                // keep the values from overlapping.
                new FloatOrderField(Int32ByteOrder.MidiEndian) { Value = value }.Pack(bytes, ref offset);
                frame.AddRange(bytes);
            }

            return ModbusReplyTests.Frame(frame.ToArray());
        }

        [Fact]
        public void ResponseFillsMemsReading()
        {
            var reading = new MemsReading(3);
            var resp = new ReadingDataResponse(reading);
            Assert.Equal(8, reading.RegisterCount);
            // The four floats fill A, B and C axes and then temperature, in that order.
            resp.UnPack(FloatReply(1.25f, -2.5f, 0.75f, 21.5f));
            Assert.True(resp.IsValid());
            // The response exposes the very reading it was constructed with, not a copy.
            Assert.Same(reading, resp.SensorReadings);
            Assert.Equal(new[] { 1.25f, -2.5f, 0.75f }, new[] { reading.AAxis, reading.BAxis, reading.CAxis });
            Assert.Equal(21.5, reading.Degrees);
            Assert.Equal(3, reading.Channel);
        }

        [Fact]
        public void ResponseFillsVibratingWireReading()
        {
            var reading = new VibWireReading(2);
            Assert.Equal(4, reading.RegisterCount);
            new ReadingDataResponse(reading).UnPack(FloatReply(2000f, 3000f));
            Assert.Equal(2000f, reading.Frequency);
            Assert.Equal(4000f, reading.Digits);
            Assert.Equal("2000.000", reading.VwOut);
            reading.FreqUnits = false;
            Assert.Equal("4000.0", reading.VwOut);
            // A 3 kOhm thermistor is at about 25 degrees C.
            Assert.Equal(25.0, reading.DegC, 1);
        }

        [Fact]
        public void ResponseFillsThermistorReading()
        {
            var reading = new ThermReading(4, new SensorParameters());
            Assert.Equal(2, reading.RegisterCount);
            new ReadingDataResponse(reading).UnPack(FloatReply(10000f));
            Assert.Equal(10000.0, reading.Ohms);
            Assert.Equal(25.0, reading.DegC, 1);
        }

        [Fact]
        public void RawCountsConvertToOhmsAndDegrees()
        {
            // With default parameters a raw count of 32767 gives about 10000.3 ohms and 25 °C;
            // Degrees follows CelsiusUnits.
            var reading = new Reading(1, new SensorParameters(), 32767, new DateTime(2026, 1, 2));
            Assert.Equal(10000.3, reading.Ohms, 1);
            Assert.Equal(25.0, reading.DegC, 1);
            Assert.Equal(reading.DegC, reading.Degrees);
            reading.CelsiusUnits = false;
            Assert.Equal(reading.DegC * 1.8 + 32, reading.Degrees, 6);
            Assert.Equal(77.0, reading.DegF, 1);

            // The copy takes channel 2 but keeps the source reading's resistance.
            var copy = new ThermReading(2, reading);
            Assert.Equal(reading.Ohms, copy.Ohms, 1);
            Assert.Equal(2, copy.RegisterCount);
        }

        [Fact]
        public void ChannelReplyFillsItsReading()
        {
            var resp = new CommonDataResponse(3);
            // Drop 3, function 3, two data bytes 0x80 0x00 give 32768 counts, about 9999.7 ohms,
            // one count past 32767's 10000.3.
            resp.UnPack(ModbusReplyTests.Frame(0x03, 0x03, 0x02, 0x80, 0x00));
            Assert.True(resp.IsValid());
            Assert.Equal(32768, resp.SensorReading.Value);
            Assert.Equal(9999.7, resp.SensorReading.Ohms, 1);
        }

        [Fact]
        public void QueryFrameEndsInItsChecksum()
        {
            var frame = new Query(5, 0x1234).AsBytes;
            // The register goes out high byte first, then the value 5, then the byte sum 0x12 +
            // 0x34 + 0x05 = 0x4B.
            Assert.Equal(new byte[] { 0x12, 0x34, 0x05, 0x4B }, frame);
            Assert.True(CheckSum.Checksum(frame));
        }
    }
}
