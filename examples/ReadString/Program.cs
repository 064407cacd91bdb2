// Does a window's part against a string of drops on a serial port: scans the string, selects
// drops, reads the first one's model and serial number, takes a reading, records it as a row and
// saves the rows as CSV.
// Usage: ReadString.exe port [selection, e.g. 1-3 or ALL] [CSV path]
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

using AddressableStrings.SensorCore;

namespace ReadString
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var selection = args.Length > 1 ? args[1] : "ALL";
            var csv = args.Length > 2 ? args[2] : "readings.csv";
            var vm = new AddressableStringVM(args[0]) { TempFile = csv + ".tmp" };
            vm.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Status" && vm.Status != "") Console.WriteLine("Status: " + vm.Status);
                // As a window does: a queued row goes into the table.
                if (e.PropertyName == "DeltaQ" && vm.DeltaQ) vm.AddLastRow();
            };

            vm.FindSensors();
            Wait(() => vm.InitDone, "the sensor scan");
            Console.WriteLine(Environment.NewLine + "Drops found: " + string.Join(", ", vm.SensorList));
            if (!vm.ParseAddresses(selection) || vm.SelectedSensors.Count == 0)
            {
                Console.Error.WriteLine("No drop selected by '{0}'", selection);
                vm.Disconnect();
                return 1;
            }

            vm.ReadMetaData(vm.SelectedSensors[0]);
            Console.WriteLine(Environment.NewLine + "Drop {0}: model {1}, serial number {2}", vm.SelectedSensors[0], vm.ModelNum, vm.SerialNumber);

            vm.GetReadings();
            Wait(() => vm.LastRow != null, "the readings");
            vm.Record.Execute(null);
            Wait(() => !vm.Recording, "the recording");
            Console.WriteLine("Rows recorded: {0}, drops read: {1}", vm.Readings, vm.LastRow.StringReadings.Count);

            vm.SaveData(csv, true);
            Console.WriteLine("Saved {0}:", csv);
            Console.Write(File.ReadAllText(csv));
            vm.DeleteFile(vm.TempFile);
            vm.Disconnect();
            return 0;
        }

        private static void Wait(Func<bool> done, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                if (watch.Elapsed.TotalSeconds > 60)
                {
                    Console.Error.WriteLine("Timed out waiting for " + what);
                    Environment.Exit(1);
                }

                Thread.Sleep(20);
            }
        }
    }
}
