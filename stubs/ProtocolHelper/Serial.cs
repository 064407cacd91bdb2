// Stand-in for the outside ProtocolHelper library: the serial port manager this project calls,
// only those members. It really talks to a serial port through System.IO.Ports.SerialPort.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;

namespace ProtocolHelper.Serial
{
    /// <summary>
    /// Tells whether the bytes gathered so far make a whole reply.
    /// </summary>
    public delegate bool ReadCriteria(ref byte[] response);

    public interface IPortManager : IDisposable
    {
        string PortName { get; }
        byte[] SendAndReceive(byte[] query, ReadCriteria done, int tries, int timeOutmS);
        byte[] SendAndReceive(byte[] query, ReadCriteria done);
    }

    public class SerialPortParameters
    {
        public SerialPortParameters(int baudRate) : this(baudRate, 8)
        {
        }

        public SerialPortParameters(int baudRate, int dataBits)
        {
            BaudRate = baudRate;
            DataBits = dataBits;
            Stopbits = StopBits.One;
            ReadTimeout = SerialPort.InfiniteTimeout;
            WriteTimeout = SerialPort.InfiniteTimeout;
        }

        public int BaudRate { get; private set; }
        public int DataBits { get; private set; }
        public string Name { get; set; }
        public StopBits Stopbits { get; set; }
        public Parity Parity { get; set; }
        public int ReadTimeout { get; set; }
        public int WriteTimeout { get; set; }
    }

    public class SerialPortManager : IPortManager
    {
        private readonly SerialPortParameters _parameters;
        private SerialPort _port;

        public SerialPortManager(SerialPortParameters parameters)
        {
            _parameters = parameters;
        }

        public string PortName { get { return _parameters.Name; } }

        /// <summary>
        /// One attempt, waiting up to the port's read timeout.
        /// </summary>
        public byte[] SendAndReceive(byte[] query, ReadCriteria done)
        {
            return SendAndReceive(query, done, 0, 0);
        }

        /// <summary>
        /// Sends the query and gathers the reply until done says it is whole or timeOutmS has
        /// passed (the port's read timeout where it is 0 or less), then tries again up to tries
        /// more times. Returns what the last attempt gathered, empty where nothing came.
        /// </summary>
        public byte[] SendAndReceive(byte[] query, ReadCriteria done, int tries, int timeOutmS)
        {
            var port = Open();
            var timeout = timeOutmS > 0 ? timeOutmS : _parameters.ReadTimeout;
            var reply = new byte[0];
            for (var attempt = 0; attempt <= tries; attempt++)
            {
                port.DiscardInBuffer();
                port.Write(query, 0, query.Length);
                var received = new List<byte>();
                var watch = Stopwatch.StartNew();
                while (timeout < 0 || watch.ElapsedMilliseconds < timeout)
                {
                    if (port.BytesToRead == 0)
                    {
                        Thread.Sleep(1);
                        continue;
                    }

                    var buffer = new byte[port.BytesToRead];
                    received.AddRange(new ArraySegment<byte>(buffer, 0, port.Read(buffer, 0, buffer.Length)));
                    reply = received.ToArray();
                    if (done(ref reply)) return reply;
                }

                reply = received.ToArray();
            }

            return reply;
        }

        /// <summary>
        /// The port opens at the first exchange, so a manager can be built for a port never used.
        /// </summary>
        private SerialPort Open()
        {
            if (_port != null) return _port;
            var port = new SerialPort(_parameters.Name, _parameters.BaudRate, _parameters.Parity, _parameters.DataBits, _parameters.Stopbits)
            {
                ReadTimeout = _parameters.ReadTimeout,
                WriteTimeout = _parameters.WriteTimeout
            };
            port.Open();
            return _port = port;
        }

        public void Dispose()
        {
            if (_port != null) _port.Close();
        }
    }
}
