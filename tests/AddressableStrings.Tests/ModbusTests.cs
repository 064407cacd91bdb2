/*
 * Checks the Modbus RTU and TCP message classes against byte frames built by hand. Requests must
 * serialize to exact bytes ending in a good CRC. Replies must unpack values in their byte order
 * and report failures through IsValid and LastError. TCP messages put a header in front of the
 * query. Test replies are built with ModbusCRC.AppendCRC, so they pass the CRC check unless a byte
 * is changed afterwards.
 */
using System.Linq;
using System.Text;
using Modbus;
using Modbus.TCP;
using ProtocolHelper.DataFieldTypes;
using Xunit;

namespace AddressableStrings.Tests
{
    public class ModbusRequestTests
    {
        [Fact]
        public void ReadRequestCarriesStartCountAndCrc()
        {
            // The standard example frame: slave 1 reads 10 registers from 0.
            var expected = new byte[] { 0x01, 0x03, 0x00, 0x00, 0x00, 0x0A, 0xC5, 0xCD };
            Assert.Equal(expected, new ReadHoldingRegistersQuery(1, 0, 10).AsBytes());
            Assert.Equal(expected, new ReadInputRegistersQuery(1, 0, 10).AsBytes());
            // 25 is slave, function and byte count (3 bytes), plus 20 data bytes for 10 registers,
            // plus 2 CRC bytes.
            Assert.Equal(25u, new ReadInputRegistersQuery(1, 0, 10).ExpectedResponseLength());
        }

        [Fact]
        public void WriteRequestsCarryValueOrPaddedBlock()
        {
            // As a 16-bit value, -2 is 0xFFFE, so the value goes out as FF FE after register
            // 0x118, sent high byte first.
            var single = new ModbusRtuWriteSingleQuery(1, 0x118, -2).AsBytes();
            Assert.Equal(new byte[] { 0x01, 0x06, 0x01, 0x18, 0xFF, 0xFE }, single.Take(6));
            Assert.True(ModbusCRC.VerifyChecksum(single));

            var preset = new PresetSingleRegisterQuery(7, 0x200, 5);
            Assert.Equal(ModbusCRC.AppendCRC(new byte[] { 0x07, 0x06, 0x02, 0x00, 0x00, 0x05 }), preset.AsBytes());

            // Three bytes make two registers, the last padded with zero.
            var block = new ModbusRtuWriteBlockQuery(1, 0x10, new byte[] { 1, 2, 3 }).AsBytes();
            Assert.Equal(ModbusCRC.AppendCRC(new byte[] { 0x01, 0x10, 0x00, 0x10, 0x00, 0x02, 0x04, 0x01, 0x02, 0x03, 0x00 }), block);
        }

        [Fact]
        public void ResponseLengthFollowsTheFunctionCode()
        {
            var query = new ReadHoldingRegistersQuery(1, 0x100, 2);
            // 9 bytes is 3 header bytes, plus 4 data bytes for 2 registers, plus 2 CRC bytes; with
            // the code overridden to 6 the reply is an 8-byte echo, and code 5 has no length.
            Assert.Equal(9, query.GetResponseLength());
            query.ModbusCommandOverride = 6;
            Assert.Equal(8, query.GetResponseLength());
            query.ModbusCommandOverride = 5;
            Assert.ThrowsAny<System.Exception>(() => query.GetResponseLength());
        }

        [Fact]
        public void CrcChecksAFrameEndingInItsOwnCrc()
        {
            var frame = ModbusCRC.AppendCRC(new byte[] { 0x01, 0x03, 0x00, 0x00, 0x00, 0x0A });
            Assert.Equal(0, ModbusCRC.GetCRC(frame));
            Assert.True(ModbusCRC.VerifyChecksum(frame));
            // Flipping one bit after the CRC was added means the CRC over the whole frame is no
            // longer 0.
            frame[2] ^= 1;
            Assert.False(ModbusCRC.VerifyChecksum(frame));
        }
    }

    public class ModbusReplyTests
    {
        internal static byte[] Frame(params byte[] bytes)
        {
            return ModbusCRC.AppendCRC(bytes);
        }

        [Fact]
        public void SingleRegisterIsSigned()
        {
            var resp = new ReadSingleRegisterResponse();
            resp.UnPack(Frame(0x01, 0x03, 0x02, 0xFF, 0xFF));
            Assert.True(resp.IsValid());
            // The data bytes FF FF are read as signed, so the value is -1 rather than 65535.
            Assert.Equal(-1, resp.Value);

            // The same reply object takes a second reply, and then a short one.
            resp.UnPack(Frame(0x01, 0x03, 0x02, 0x00, 0x05));
            Assert.True(resp.IsValid());
            Assert.Equal(5, resp.Value);
            // A reply too short to hold its data leaves the object invalid, even after it held
            // good replies.
            resp.UnPack(new byte[] { 0x01, 0x03, 0x02 });
            Assert.False(resp.IsValid());
        }

        [Fact]
        public void LongAndFloatFollowTheirByteOrder()
        {
            var serial = new LongDataField(Int32ByteOrder.LowHighWord) { Value = 1234567 };
            var lresp = new ReadLongRegisterResponse(Int32ByteOrder.LowHighWord);
            // The serial number is packed by a field with the same LowHighWord order, so this
            // checks a round trip.
            lresp.UnPack(Frame(new byte[] { 0x01, 0x03, 0x04 }.Concat(serial.AsBytes()).ToArray()));
            Assert.True(lresp.IsValid());
            Assert.Equal(1234567u, lresp.Data.Value);

            // 1.5f is 0x3FC00000; BADC swaps the bytes of each word.
            var fresp = new ModbusRtuFloatResponse();
            // 1.5f has the bytes 3F C0 00 00; swapping the bytes within each word gives C0 3F 00
            // 00 on the wire.
            fresp.UnPack(Frame(0x01, 0x03, 0x04, 0xC0, 0x3F, 0x00, 0x00));
            Assert.True(fresp.IsValid());
            Assert.Equal(1.5, fresp.Value);
        }

        [Fact]
        public void BlockKeepsTextInRegisterOrder()
        {
            var resp = new ModbusGenericReadBlockResponse(3);
            // Six ASCII bytes fill three registers, and Bytes returns them in received order, so
            // the text reads "8020-3".
            resp.UnPack(Frame(0x01, 0x03, 0x06, (byte)'8', (byte)'0', (byte)'2', (byte)'0', (byte)'-', (byte)'3'));
            Assert.True(resp.IsValid());
            Assert.Equal(3, resp.Registers.Length);
            Assert.Equal("8020-3", Encoding.ASCII.GetString(resp.Bytes));
            Assert.Throws<System.NotSupportedException>(() => resp.Value);
        }

        [Fact]
        public void WriteEchoIsValid()
        {
            var resp = new PresetSingleRegisterResponse();
            resp.UnPack(Frame(0x01, 0x06, 0x01, 0x18, 0x00, 0x01));
            Assert.True(resp.IsValid());
            Assert.Equal(string.Empty, resp.LastError);
        }

        [Fact]
        public void BadShortMissingAndExceptionRepliesAreInvalid()
        {
            var frame = Frame(0x01, 0x03, 0x02, 0x00, 0x05);
            // Byte 4 is the low data byte, changed from 05 to 06 after the CRC was computed.
            frame[4] = 0x06;
            var bad = new ReadSingleRegisterResponse();
            bad.UnPack(frame);
            Assert.False(bad.IsValid());
            Assert.Equal("bad crc", bad.LastError);

            var shortReply = new ReadSingleRegisterResponse();
            shortReply.UnPack(new byte[] { 0x01, 0x03, 0x02 });
            Assert.False(shortReply.IsValid());
            Assert.Equal("response short", shortReply.LastError);

            var none = new ReadSingleRegisterResponse();
            none.UnPack(null);
            Assert.False(none.IsValid());
            Assert.Equal("no response", none.LastError);

            var exception = new ReadSingleRegisterResponse();
            // 0x83 is function 3 with its high bit set, an exception reply; code 02 gives
            // ILLEGAL_ADDRESS, 08 gives PARITY_ERROR, and an unknown code is named in hex.
            exception.UnPack(Frame(0x01, 0x83, 0x02));
            Assert.False(exception.IsValid());
            Assert.Equal("ILLEGAL_ADDRESS", exception.LastError);
            exception.UnPack(Frame(0x01, 0x83, 0x08));
            Assert.Equal("PARITY_ERROR", exception.LastError);
            exception.UnPack(Frame(0x01, 0x83, 0x0C));
            Assert.Equal("UNKNOWN_ERROR 0x0C", exception.LastError);
        }
    }

    public class ModbusTcpTests
    {
        private class ReadQuery : ModbusTCPMessageQueryBase
        {
            public ReadQuery() : base(0x100, 2)
            {
                TransactionId = 7;
            }
        }

        private class ReadResponse : ModbusTCPMessageResponseBase
        {
            public readonly UInt16DataField Register = new UInt16DataField(true);

            public ReadResponse()
            {
                // Putting the field in FieldList is how the test reads it back: after UnPack it
                // holds 0x1234, the reply's last two bytes.
                FieldList.Add(Register);
            }
        }

        [Fact]
        public void HeaderGoesInFrontOfTheQuery()
        {
            // 00 07 is the transaction id and 00 00 the protocol id. 00 06 counts the six bytes
            // that follow: unit 01, function 03, start 0x0100 and count 2. No CRC follows in TCP.
            Assert.Equal(new byte[] { 0x00, 0x07, 0x00, 0x00, 0x00, 0x06, 0x01, 0x03, 0x01, 0x00, 0x00, 0x02 }, new ReadQuery().AsBytes());

            var resp = new ReadResponse();
            // The length 5 covers unit, function, byte count and the two data bytes.
            resp.UnPack(new byte[] { 0x00, 0x07, 0x00, 0x00, 0x00, 0x05, 0x01, 0x03, 0x02, 0x12, 0x34 });
            Assert.Equal(7, resp.TransactionId);
            Assert.Equal(0x1234, resp.Register.Value);
        }
    }
}
