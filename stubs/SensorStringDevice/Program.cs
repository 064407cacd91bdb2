// Stand-in for the hardware: a string of addressable drops of one model on a serial line. It opens
// a pseudo-terminal pair, prints the port name to open (the slave side) as its first line, and
// answers Modbus RTU on the master side until it is ended.
// Usage: SensorStringDevice.exe [6150E|8020-30|3810A] [number of drops]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

using Modbus;
using ProtocolHelper.DataFieldTypes;
using TransportReadWrite;

namespace SensorStringDevice
{
    internal class Drop
    {
        public byte Address;
        public uint SerialNumber;
        public int Samples;
    }

    internal static class Program
    {
        private const int O_RDWR_NOCTTY = 0x102;

        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc")] private static extern int grantpt(int fd);
        [DllImport("libc")] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [DllImport("libc")] private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);

        private static string _model;
        private static List<Drop> _drops;

        private static int Main(string[] args)
        {
            _model = args.Length > 0 ? args[0] : Constants.STR_MEMS_TYPE;
            var count = args.Length > 1 ? int.Parse(args[1]) : 3;
            if (new[] { Constants.STR_MEMS_TYPE, Constants.STR_VW_TYPE, Constants.STR_THERM_TYPE }.All(m => m != _model))
            {
                Console.Error.WriteLine("model must be 6150E, 8020-30 or 3810A");
                return 2;
            }

            _drops = Enumerable.Range(1, count).Select(a => new Drop { Address = (byte)a, SerialNumber = (uint)(2026000 + a) }).ToList();
            var master = posix_openpt(O_RDWR_NOCTTY);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
            {
                Console.Error.WriteLine("cannot open a pseudo-terminal");
                return 1;
            }

            Console.WriteLine(Marshal.PtrToStringAnsi(ptsname(master)));
            Serve(master);
            return 0;
        }

        private static void Serve(int master)
        {
            var chunk = new byte[256];
            var pending = new List<byte>();
            while (true)
            {
                var n = (int)read(master, chunk, (IntPtr)chunk.Length);
                if (n <= 0)
                {
                    // No one holds the slave side open (EIO): wait for the next one to open it.
                    pending.Clear();
                    Thread.Sleep(20);
                    continue;
                }

                pending.AddRange(chunk.Take(n));
                int length;
                while ((length = FrameLength(pending)) > 0 && pending.Count >= length)
                {
                    var reply = Answer(pending.GetRange(0, length).ToArray());
                    pending.RemoveRange(0, length);
                    if (reply != null) write(master, reply, (IntPtr)reply.Length);
                }

                if (length < 0) pending.Clear();
            }
        }

        /// <summary>
        /// Length of the request at the start of the bytes, 0 while too little has come to tell, -1
        /// for a function this string does not serve.
        /// </summary>
        private static int FrameLength(List<byte> bytes)
        {
            if (bytes.Count < 2) return 0;
            switch (bytes[1])
            {
                case 0x03:
                case 0x06:
                    return 8;
                case 0x10:
                    return bytes.Count < 7 ? 0 : 9 + bytes[6];
                default:
                    return -1;
            }
        }

        /// <summary>
        /// The reply to one request; null, for silence, where the CRC is bad or no drop has the
        /// address.
        /// </summary>
        private static byte[] Answer(byte[] request)
        {
            var drop = _drops.FirstOrDefault(d => d.Address == request[0]);
            if (!ModbusCRC.VerifyChecksum(request) || drop == null) return null;

            var offset = 2u;
            var register = new UInt16DataField(true);
            var value = new UInt16DataField(true);
            register.UnPack(request, ref offset);
            value.UnPack(request, ref offset);
            switch (request[1])
            {
                case 0x03:
                    var map = Registers(drop);
                    var data = new byte[value.Value * 2];
                    offset = 0;
                    for (var r = register.Value; r < register.Value + value.Value; r++)
                    {
                        if (!map.ContainsKey(r)) return Exception(request);
                        new UInt16DataField(true) { Value = map[r] }.Pack(data, ref offset);
                    }

                    return ModbusCRC.AppendCRC(new byte[] { drop.Address, 0x03, (byte)data.Length }.Concat(data).ToArray());
                case 0x06:
                    if (register.Value == Constants.DROP_ADDR) drop.Address = (byte)value.Value;
                    else if (register.Value == Constants.TRIGGER) drop.Samples++;
                    else return Exception(request);
                    return request;
                default:
                    return ModbusCRC.AppendCRC(request.Take(6).ToArray());
            }
        }

        private static byte[] Exception(byte[] request)
        {
            return ModbusCRC.AppendCRC(new byte[] { request[0], (byte)(request[1] | 0x80), 0x02 });
        }

        /// <summary>
        /// The registers a drop answers reads of, and their values.
        /// </summary>
        private static Dictionary<int, ushort> Registers(Drop drop)
        {
            var map = new Dictionary<int, ushort> { { Constants.DROP_ADDR, drop.Address } };
            Put(map, Constants.SENSOR_TYPE, Encoding.ASCII.GetBytes(_model.PadRight(16, '\0')));
            Put(map, Constants.SERIAL_NUM, new LongDataField(Int32ByteOrder.LowHighWord) { Value = drop.SerialNumber }.AsBytes());

            var therm = _model == Constants.STR_THERM_TYPE;
            var first = therm ? Constants.THERM_RESISTANCE : Constants.MEMS_A_AXIS;
            var sample = Sample(drop);
            if (therm)
            {
                map[Constants.THERM_ADC] = Counts(sample[0]);
                map[Constants.THERM_IC_TEMP] = Counts(sample[1]);
            }

            for (var i = 0; i < (therm ? 1 : sample.Length); i++)
            {
                var bytes = new byte[4];
                var offset = 0u;
                new FloatOrderField(Int32ByteOrder.MidiEndian) { Value = sample[i] }.Pack(bytes, ref offset);
                Put(map, first + 2 * i, bytes);
            }

            return map;
        }

        /// <summary>
        /// The A/D count of a resistance under the default SensorParameters, the inverse of
        /// AnalogDigital.ToResistance: the divider's voltage, resistor / (ohms + resistor) of the
        /// reference.
        /// </summary>
        private static ushort Counts(float ohms)
        {
            var parameters = new AddressableStrings.Utils.SensorParameters();
            var volts = parameters.Reference * parameters.Resistor / (ohms + parameters.Resistor);
            return (ushort)new AddressableStrings.Utils.AnalogDigital(parameters).ToDigits(volts);
        }

        private static void Put(Dictionary<int, ushort> map, int register, byte[] bytes)
        {
            var word = new UInt16DataField(true);
            for (var offset = 0u; offset < bytes.Length;)
            {
                var r = register + (int)offset / 2;
                word.UnPack(bytes, ref offset);
                map[r] = word.Value;
            }
        }

        /// <summary>
        /// The drop's last sample, from its address and sample counter: MEMS A, B, C axes (degrees)
        /// and temperature (deg C); vibrating wire frequency (Hz) and thermistor ohms; thermistor
        /// ohms and internal ohms.
        /// </summary>
        private static float[] Sample(Drop drop)
        {
            Func<int, float> wave = channel => (float)Math.Sin(drop.Address * 1.7 + drop.Samples * 0.9 + channel);
            switch (_model)
            {
                case Constants.STR_MEMS_TYPE:
                    return new[] { 10 * wave(1), 10 * wave(2), 10 * wave(3), 21.5f + 3.5f * wave(4) };
                case Constants.STR_VW_TYPE:
                    return new[] { 2500 + 500 * wave(1), 3450 + 450 * wave(2) };
                default:
                    return new[] { 11500 + 1500 * wave(1), 11000 + 1000 * wave(2) };
            }
        }
    }
}
