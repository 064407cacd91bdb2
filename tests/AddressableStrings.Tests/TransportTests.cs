/*
 * Tests Transport against the simulated MEMS string shared by the class fixture: single-register
 * reads, single-register and block writes, moving a drop's address and disconnecting. Read sends a
 * ReadSingleRegisterQuery with one try and a 300 ms timeout and returns the value as Int16.
 * Failures surface as InvalidDeviceResponseException whose message names the cause. The
 * bool-returning write forms report failure as false, while the Transport overload taking tries
 * and a timeout throws.
 */
using System;
using AddressableStrings.SensorCore;
using Modbus;
using ProtocolHelper.Exceptions;
using ProtocolHelper.Serial;
using TransportReadWrite;
using Xunit;

namespace AddressableStrings.Tests
{
    public class TransportTests : StringTest, IClassFixture<MemsString>
    {
        public TransportTests(MemsString device) : base(device) { }

        private short Read(byte drop, ushort register)
        {
            var resp = new ReadSingleRegisterResponse();
            // One try and a 300 ms timeout, so a drop that never answers fails after a single
            // wait.
            Vm.Transport.SendAndReceive(new ReadSingleRegisterQuery(drop, register), resp, 1, 300);
            return resp.ValueInt16;
        }

        [Fact]
        public void ReadGetsTheDropsRegister()
        {
            // The DROP_ADDR register holds the drop's own address, so drop 2 reads back 2.
            Assert.Equal(2, Read(2, Constants.DROP_ADDR));
        }

        [Fact]
        public void ReadWithoutAnswerOrOfAnUnknownRegisterRaises()
        {
            // No drop 9 exists, so the reply is short; drop 1 rejects the ERR_CODE register with
            // an illegal-address exception reply.
            Assert.Equal("response short", Assert.Throws<InvalidDeviceResponseException>(() => Read(9, Constants.DROP_ADDR)).Message);
            Assert.Equal("ILLEGAL_ADDRESS", Assert.Throws<InvalidDeviceResponseException>(() => Read(1, Constants.ERR_CODE)).Message);
        }

        [Fact]
        public void WriteSingleRegisterInBothForms()
        {
            Assert.True(Vm.Transport.WriteSingleRegister(1, Constants.TRIGGER, 1));
            // A missing drop and a rejected register both come back as false instead of throwing.
            Assert.False(Vm.Transport.WriteSingleRegister(9, Constants.TRIGGER, 1));
            Assert.False(Vm.Transport.WriteSingleRegister(2, Constants.PACKET, 1));

            var transport = (Transport)Vm.Transport;
            transport.WriteSingleRegister(2, Constants.TRIGGER, 1, 1, 300);
            Assert.Equal("ILLEGAL_ADDRESS", Assert.Throws<InvalidDeviceResponseException>(() => transport.WriteSingleRegister(2, Constants.PACKET, 1, 1, 300)).Message);
            // Even with zero tries, the missing drop is reported by throwing.
            Assert.Throws<InvalidDeviceResponseException>(() => transport.WriteSingleRegister(9, Constants.TRIGGER, 1, 0, 200));
        }

        [Fact]
        public void WriteBlockIsEchoed()
        {
            Assert.True(Vm.Transport.WriteBlock(3, Constants.PSWD_ADDR, Constants.MEMS_PASSWORD));
            Assert.False(Vm.Transport.WriteBlock(9, Constants.PSWD_ADDR, new byte[] { 1, 2, 3 }));
            // A device that rejects the block makes WriteBlock return false rather than throw.
            Assert.False(new Transport(new RejectingPort()).WriteBlock(3, Constants.PSWD_ADDR, Constants.MEMS_PASSWORD));
        }

        /// <summary>
        /// A port whose device answers every request with an illegal-address exception reply.
        /// </summary>
        private class RejectingPort : IPortManager
        {
            public string PortName { get { return "rejecting"; } }

            public byte[] SendAndReceive(byte[] query, ReadCriteria done, int tries, int timeOutmS)
            {
                return SendAndReceive(query, done);
            }

            public byte[] SendAndReceive(byte[] query, ReadCriteria done)
            {
                // Echoes the drop, sets the high bit of the function code to mark an exception
                // reply, and gives exception code 0x02, Modbus's illegal data address.
                return ModbusReplyTests.Frame(query[0], (byte)(query[1] | 0x80), 0x02);
            }

            public void Dispose() { }
        }

        [Fact]
        public void SetDeviceAddressMovesTheDrop()
        {
            // Drop 3 moves to 9; the finally block moves it back so later tests on the shared
            // fixture still find drop 3.
            Vm.SetDeviceAddress(new Address(3, 0), 9);
            try
            {
                Assert.Equal(9, Read(9, Constants.DROP_ADDR));
                Assert.Throws<InvalidDeviceResponseException>(() => Read(3, Constants.DROP_ADDR));
            }
            finally
            {
                Vm.SetDeviceAddress(new Address(9, 0), 3);
            }

            Assert.Equal(3, Read(3, Constants.DROP_ADDR));
        }

        [Fact]
        public void DisconnectClosesThePort()
        {
            Assert.Equal(1, Read(1, Constants.DROP_ADDR));
            Vm.Disconnect();
            // Once the port is closed, sending throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => Read(1, Constants.DROP_ADDR));
        }
    }
}
