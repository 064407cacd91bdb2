// Stand-in for the outside ProtocolHelper library: the data field types this project calls, and
// only those members. Fields pack into and unpack from a byte array at a running offset.
using System;

namespace ProtocolHelper.DataFieldTypes
{
    public interface IDataField
    {
        uint Length { get; }
        void Pack(byte[] array, ref uint offset);
        void UnPack(byte[] array, ref uint offset);
    }

    /// <summary>
    /// Order of the four bytes of a 32-bit value on the wire, with A the most significant byte.
    /// </summary>
    public enum Int32ByteOrder
    {
        /// <summary>Bytes swapped within each 16-bit word, words in order.</summary>
        BADC,
        /// <summary>Low word first, each word most significant byte first (CDAB).</summary>
        MidiEndian,
        /// <summary>Low word first, each word most significant byte first (CDAB).</summary>
        LowHighWord
    }

    /// <summary>
    /// An unsigned value of Length bytes. Pack and UnPack move the offset on by Length, and throw
    /// where the array ends too soon.
    /// </summary>
    public abstract class DataField : IDataField
    {
        protected uint Raw;

        protected DataField(uint length)
        {
            Length = length;
        }

        public uint Length { get; private set; }

        public void Pack(byte[] array, ref uint offset)
        {
            var bytes = new byte[Length];
            for (var i = 0; i < Length; i++)
            {
                bytes[i] = (byte)(Raw >> (int)(8 * (Length - 1 - i)));
            }

            Buffer.BlockCopy(Reorder(bytes), 0, array, (int)offset, (int)Length);
            offset += Length;
        }

        public void UnPack(byte[] array, ref uint offset)
        {
            var wire = new byte[Length];
            Buffer.BlockCopy(array, (int)offset, wire, 0, (int)Length);
            Raw = 0;
            foreach (var b in Reorder(wire))
            {
                Raw = Raw << 8 | b;
            }

            offset += Length;
        }

        /// <summary>
        /// Turns the bytes, most significant first, into wire order; the same step turns wire order
        /// back.
        /// </summary>
        protected virtual byte[] Reorder(byte[] bytes)
        {
            return bytes;
        }
    }

    public class ByteDataField : DataField
    {
        public ByteDataField() : base(1)
        {
        }

        public ByteDataField(byte value) : this()
        {
            Value = value;
        }

        public byte Value { get { return (byte)Raw; } set { Raw = value; } }
    }

    /// <summary>
    /// 16 bits, most significant byte first when bigEndian, else least significant first.
    /// </summary>
    public abstract class WordField : DataField
    {
        private readonly bool _bigEndian;

        protected WordField(bool bigEndian) : base(2)
        {
            _bigEndian = bigEndian;
        }

        protected override byte[] Reorder(byte[] bytes)
        {
            return _bigEndian ? bytes : new[] { bytes[1], bytes[0] };
        }
    }

    public class UInt16DataField : WordField
    {
        public UInt16DataField(bool bigEndian) : base(bigEndian)
        {
        }

        public ushort Value { get { return (ushort)Raw; } set { Raw = value; } }
    }

    public class ShortDataField : UInt16DataField
    {
        public ShortDataField(bool bigEndian) : base(bigEndian)
        {
        }
    }

    public class Int16DataField : WordField
    {
        public Int16DataField(bool bigEndian) : base(bigEndian)
        {
        }

        public short Value { get { return (short)Raw; } set { Raw = (ushort)value; } }
    }

    /// <summary>
    /// 32 bits in the given byte order.
    /// </summary>
    public abstract class DWordField : DataField
    {
        private readonly Int32ByteOrder _order;

        protected DWordField(Int32ByteOrder order) : base(4)
        {
            _order = order;
        }

        protected override byte[] Reorder(byte[] b)
        {
            return _order == Int32ByteOrder.BADC ? new[] { b[1], b[0], b[3], b[2] } : new[] { b[2], b[3], b[0], b[1] };
        }
    }

    public class LongDataField : DWordField
    {
        public LongDataField(Int32ByteOrder order) : base(order)
        {
        }

        public uint Value { get { return Raw; } set { Raw = value; } }

        /// <summary>
        /// The value's four bytes in wire order.
        /// </summary>
        public byte[] AsBytes()
        {
            var bytes = new byte[Length];
            var offset = 0u;
            Pack(bytes, ref offset);
            return bytes;
        }
    }

    /// <summary>
    /// An IEEE 754 single in the given byte order.
    /// </summary>
    public class FloatOrderField : DWordField
    {
        public FloatOrderField(Int32ByteOrder order) : base(order)
        {
        }

        public float Value
        {
            get { return BitConverter.ToSingle(BitConverter.GetBytes(Raw), 0); }
            set { Raw = BitConverter.ToUInt32(BitConverter.GetBytes(value), 0); }
        }
    }
}
