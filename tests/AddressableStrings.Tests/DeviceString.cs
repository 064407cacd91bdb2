using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using AddressableStrings.SensorCore;
using Xunit;

namespace AddressableStrings.Tests
{
    /// <summary>
    /// A device stand-in on its own pseudo-terminal, started once for a test class.
    /// </summary>
    public abstract class DeviceString : IDisposable
    {
        private readonly Process _device;

        protected DeviceString(string model, int drops)
        {
            Drops = drops;
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SensorStringDevice.exe");
            _device = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} {2}", exe, model, drops))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            Port = _device.StandardOutput.ReadLine();
        }

        public string Port { get; private set; }
        public int Drops { get; private set; }

        public void Dispose()
        {
            _device.Kill();
            _device.WaitForExit();
        }
    }

    public class MemsString : DeviceString
    {
        public MemsString() : base("6150E", 3) { }
    }

    public class VibWireString : DeviceString
    {
        public VibWireString() : base("8020-30", 2) { }
    }

    public class ThermString : DeviceString
    {
        public ThermString() : base("3810A", 2) { }
    }

    /// <summary>
    /// A view model on the string's port for each test, joined as the example joins it, and
    /// disconnected after.
    /// </summary>
    public abstract class StringTest : IDisposable
    {
        protected readonly AddressableStringVM Vm;
        private readonly int _drops;

        protected StringTest(DeviceString device)
        {
            _drops = device.Drops;
            Vm = new AddressableStringVM(device.Port) { TempFile = Path.GetTempFileName() };
            // As a window does: a queued row goes into the table.
            Vm.PropertyChanged += (sender, e) => { if (e.PropertyName == "DeltaQ" && Vm.DeltaQ) Vm.AddLastRow(); };
        }

        public void Dispose()
        {
            Vm.Disconnect();
            File.Delete(Vm.TempFile);
        }

        internal static void Wait(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed.TotalSeconds < 30, "timed out");
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Takes the string's drops as found, selects some and reads the first one's metadata.
        /// </summary>
        protected void Select(string selection)
        {
            Vm.SensorList = Enumerable.Range(1, _drops).Select(a => (byte)a).ToList();
            Assert.True(Vm.ParseAddresses(selection));
            Vm.ReadMetaData(Vm.SelectedSensors[0]);
        }

        protected ReadingRow Read()
        {
            var before = Vm.LastRow;
            Vm.GetReadings();
            Wait(() => Vm.LastRow != before);
            return Vm.LastRow;
        }

        protected void RecordRow()
        {
            Read();
            Vm.Record.Execute(null);
            Wait(() => !Vm.Recording);
        }

        protected static List<string> Lines(string path)
        {
            return File.ReadAllLines(path).ToList();
        }
    }
}
