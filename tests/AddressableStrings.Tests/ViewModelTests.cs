/*
 * Tests AddressableStringVM against simulated device strings: scanning for drops, parsing address
 * selections, reading metadata and readings, recording rows to the temp file and table, saving,
 * clearing, navigating and switching units. ViewModelTests shares one MemsString fixture through
 * StringTest's helpers such as Select, Read, RecordRow, Wait and Lines. ReadingModelTests runs the
 * vibrating-wire and thermistor fixtures. Tests that build their own view model disconnect it in a
 * finally block so the port is released.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using AddressableStrings.SensorCore;
using TransportReadWrite;
using TransportReadWrite.Models;
using Xunit;

namespace AddressableStrings.Tests
{
    public class ViewModelTests : StringTest, IClassFixture<MemsString>
    {
        /// <summary>
        /// Port of the shared fixture, used to build view models separate from Vm.
        /// </summary>
        private readonly string _port;

        public ViewModelTests(MemsString device) : base(device)
        {
            _port = device.Port;
        }

        /// <summary>
        /// Ends a scan after two misses in a row instead of ten, to keep it short.
        /// </summary>
        private class ShortScanVM : AddressableStringVM
        {
            public ShortScanVM(string portName) : base(portName)
            {
                // Lowering this inherited field shortens the scan without changing how it runs.
                _missingAddresses = 2;
            }
        }

        [Fact]
        public void FindSensorsStopsAfterMissingAddresses()
        {
            var vm = new ShortScanVM(_port);
            try
            {
                vm.FindSensors();
                Wait(() => vm.InitDone);
                // SensorList holds the found addresses; ViewSensorList adds "ALL" after them.
                Assert.Equal(new byte[] { 1, 2, 3 }, vm.SensorList);
                Assert.Equal(new[] { "1", "2", "3", "ALL" }, vm.ViewSensorList);
                Assert.Equal(3, vm.Sensors);
                // Three drops, then two misses end the scan before address 15.
                Assert.Equal(5, vm.SensorCount);
                Assert.False(vm.Initializing);
            }
            finally
            {
                vm.Disconnect();
            }
        }

        [Fact]
        public void ParseAddressesSelectsKnownDrops()
        {
            Vm.SensorList = new[] { (byte)1, (byte)2, (byte)3 }.ToList();
            // A descending range selects drops in that descending order.
            Assert.True(Vm.ParseAddresses("3-1"));
            Assert.Equal(new byte[] { 3, 2, 1 }, Vm.SelectedSensors);
            // 7 is not a known drop, so it is dropped silently, and SerialNumbers is sized to the
            // two selected drops.
            Assert.True(Vm.ParseAddresses("1,3,7"));
            Assert.Equal(new byte[] { 1, 3 }, Vm.SelectedSensors);
            Assert.Equal(2, Vm.SerialNumbers.Length);
            Assert.True(Vm.ParseAddresses("ALL"));
            Assert.Equal(Vm.SensorList, Vm.SelectedSensors);
            // Empty text, non-numbers, a semicolon separator and a range beyond 255 are all
            // rejected with false.
            Assert.False(Vm.ParseAddresses(""));
            Assert.False(Vm.ParseAddresses("abc"));
            Assert.False(Vm.ParseAddresses("1;2"));
            Assert.False(Vm.ParseAddresses("1-300"));
        }

        [Fact]
        public void ReadMetaDataReadsModelAndSerialNumber()
        {
            Select("2-3");
            Assert.Equal(Constants.STR_MEMS_TYPE, Vm.ModelNum);
            Assert.Equal(2026002u, Vm.SerialNumber);
            // One serial number per selected drop; here drop 3 reads 0 and SerialNumber holds drop
            // 2's.
            Assert.Equal(new[] { 2026002u, 0u }, Vm.SerialNumbers);
        }

        [Fact]
        public void GetReadingsReadsEachSelectedDrop()
        {
            Select("ALL");
            var first = Read();
            // Readings come back in the order of the selection.
            Assert.Equal(new[] { 1, 2, 3 }, first.StringReadings.Select(r => r.Channel));
            foreach (MemsReading reading in first.StringReadings)
            {
                Assert.InRange(reading.AAxis, -10f, 10f);
                Assert.InRange(reading.CAxis, -10f, 10f);
                Assert.InRange(reading.Degrees, 18.0, 25.0);
            }

            // LastRead is the first drop's reading of the latest row itself.
            Assert.Same(first.StringReadings[0], Vm.LastRead);
            // Each reading triggers a new sample.
            var second = Read();
            Assert.NotEqual(((MemsReading)first.StringReadings[0]).AAxis, ((MemsReading)second.StringReadings[0]).AAxis);
        }

        [Fact]
        public void RecordPutsTheRowInTheTempFileAndTheTable()
        {
            Select("1-2");
            RecordRow();
            // One recorded row gives one count, one table row, an empty queue, and a temp file
            // with the header and that row.
            Assert.Equal(1, Vm.Readings);
            Assert.Same(Vm.LastRow, Vm.ReadingRows.Single());
            Assert.Empty(Vm.RowQ);
            Assert.True(Vm.DataRecorded);
            Assert.True(Vm.RecordBtnEnabled);
            Assert.Equal(new[] { Vm.LastRow.GetHeader(), Vm.LastRow.ToString() }, Lines(Vm.TempFile));
        }

        [Fact]
        public void ContinuousRecordingStoresEachNewRowUntilStopped()
        {
            Select("1-2");
            // In continuous mode the 50 ms timer stores each newly read row; the loop waits for
            // the count to reach each row number.
            Vm.RecIndex = SensorStringVM.CONTINUOUS;
            Vm.StartStoreTimer(50);
            for (var rows = 1; rows <= 3; rows++)
            {
                Read();
                Wait(() => Vm.Readings == rows);
            }

            Vm.StopStoreTimer();
            Assert.False(Vm.Recording);
            // After stopping, a further read is not stored; the 200 ms pause gives a timer that
            // was still running time to show it.
            Read();
            Thread.Sleep(200);
            Assert.Equal(3, Vm.Readings);
            // Row numbers start at 1, and the header appears once at the top of the file.
            Assert.Equal(new[] { 1, 2, 3 }, Vm.ReadingRows.Select(r => r.Row));
            Assert.Equal(new[] { Vm.ReadingRows[0].GetHeader() }.Concat(Vm.ReadingRows.Select(r => r.ToString())), Lines(Vm.TempFile));
        }

        [Fact]
        public void SaveDataWritesHeaderAndRowsAndOverwritesOnlyWhenAsked()
        {
            var path = Path.GetTempFileName();
            try
            {
                Select("1");
                RecordRow();
                RecordRow();
                // Overwrite is allowed because GetTempFileName already created the file; without
                // it the save throws IOException and the file keeps its earlier lines.
                Vm.SaveData(path, true);
                var saved = Lines(path);
                Assert.Equal(new[] { Vm.ReadingRows[0].GetHeader(), Vm.ReadingRows[0].ToString(), Vm.ReadingRows[1].ToString() }, saved);

                RecordRow();
                Assert.Throws<IOException>(() => Vm.SaveData(path, false));
                Assert.Equal(saved, Lines(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void SaveTempDataMovesTheTempFile()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            try
            {
                Select("3");
                RecordRow();
                var recorded = Lines(Vm.TempFile);
                // The temp file is moved: the target gets the same lines, the source is gone and
                // Status is empty.
                Vm.SaveTempData(Vm.TempFile, path);
                Assert.Equal(recorded, Lines(path));
                Assert.False(File.Exists(Vm.TempFile));
                Assert.Equal("", Vm.Status);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ClearDataEmptiesTheTable()
        {
            Select("1");
            RecordRow();
            Vm.ClearData();
            Assert.Empty(Vm.ReadingRows);
            Assert.Equal(0, Vm.Readings);
            Assert.Null(Vm.LastRow);
            Assert.False(Vm.DataRecorded);
            // Clearing empties the table but leaves recording enabled.
            Assert.True(Vm.RecordBtnEnabled);
        }

        [Fact]
        public void NextAndPreviousWrapAroundTheSelection()
        {
            Vm.SensorList = new[] { (byte)1, (byte)2, (byte)3 }.ToList();
            Vm.ParseAddresses("1,3");
            // Selection 1,3 starts at 1; Next goes to 3, Next wraps to 1, Previous wraps back to
            // 3, which is index 1 of the selection.
            Vm.Next.Execute(null);
            Assert.Equal("3", Vm.DropDisplayed);
            Vm.Next.Execute(null);
            Assert.Equal("1", Vm.DropDisplayed);
            Vm.Previous.Execute(null);
            Assert.Equal("3", Vm.DropDisplayed);
            Assert.Equal(1, Vm.DisplayIdx);
        }

        [Fact]
        public void UnitsIndexSwitchesRowsToFahrenheit()
        {
            Select("1");
            RecordRow();
            var reading = Vm.ReadingRows[0].StringReadings[0];
            // Index 1 switches already recorded readings and headers to Fahrenheit; index 0
            // switches back.
            Vm.UnitsIndex = 1;
            Assert.Contains("(°F)", Vm.ReadingRows[0].GetHeader());
            Assert.Equal(reading.DegF, reading.Degrees);
            Vm.UnitsIndex = 0;
            Assert.Equal(reading.DegC, reading.Degrees);
        }
    }

    public class ReadingModelTests : IClassFixture<VibWireString>, IClassFixture<ThermString>
    {
        private readonly VibWireString _vibWire;
        private readonly ThermString _therm;

        public ReadingModelTests(VibWireString vibWire, ThermString therm)
        {
            _vibWire = vibWire;
            _therm = therm;
        }

        /// <summary>
        /// Lets each test pick its fixture and dispose the helper with using.
        /// </summary>
        private class Reader : StringTest
        {
            public Reader(DeviceString device) : base(device) { }

            public ReadingRow ReadAll()
            {
                Select("ALL");
                return Read();
            }

            public AddressableStringVM View { get { return Vm; } }
        }

        [Fact]
        public void VibratingWireDropsGiveFrequencyAndTemperature()
        {
            using (var reader = new Reader(_vibWire))
            {
                var row = reader.ReadAll();
                Assert.Equal(Constants.STR_VW_TYPE, reader.View.ModelNum);
                Assert.Equal(2, row.StringReadings.Count);
                foreach (VibWireReading reading in row.StringReadings)
                {
                    Assert.InRange(reading.Frequency, 2000f, 3000f);
                    Assert.InRange(reading.DegC, 18.0, 25.0);
                }
            }
        }

        [Fact]
        public void ThermistorDropsGiveTemperature()
        {
            using (var reader = new Reader(_therm))
            {
                var row = reader.ReadAll();
                Assert.Equal(Constants.STR_THERM_TYPE, reader.View.ModelNum);
                Assert.All(row.StringReadings, r => Assert.IsType<ThermReading>(r));
                // Every reading of the thermistor string is a ThermReading near room temperature.
                Assert.All(row.StringReadings, r => Assert.InRange(r.DegC, 18.0, 25.0));
            }
        }

        /// <summary>
        /// Gives the test the view model's thermistor helper, as a derived view model would use it.
        /// </summary>
        private class ThermistorVM : AddressableStringVM
        {
            public ThermistorVM(string portName) : base(portName) { }

            /// <summary>
            /// Exposes the protected ReadThermistor so the test can compare its raw conversion with
            /// the regular reading.
            /// </summary>
            public Reading Thermistor(byte drop)
            {
                return ReadThermistor(new Address(drop, 0));
            }
        }

        [Fact]
        public void ThermistorCountsAgreeWithTheReading()
        {
            var vm = new ThermistorVM(_therm.Port);
            try
            {
                // The model of drop 2 must be read first; without it GetSensorReading throws
                // NotSupportedException.
                vm.ReadMetaData(2);
                var reading = vm.GetSensorReading(new Address(2, 0));
                var counts = vm.Thermistor(2);
                Assert.Equal(2, counts.Channel);
                // The raw-count path and the regular reading agree within 0.01 °C.
                Assert.InRange(counts.DegC - reading.DegC, -0.01, 0.01);
            }
            finally
            {
                vm.Disconnect();
            }
        }

        [Fact]
        public void UnknownModelHasNoReading()
        {
            using (var reader = new Reader(_therm))
            {
                // No metadata was read on this view model, so the drop's model is unknown.
                Assert.Throws<NotSupportedException>(() => reader.View.GetSensorReading(new Address(1, 0)));
            }
        }
    }
}
