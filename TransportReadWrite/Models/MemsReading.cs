/*
 * Models one MEMS reading: three axis floats and a temperature float, all in MidiEndian order.
 * These four fields form _data, so a response built from this reading fills them from the reply.
 * Every constructor chains to the channel constructor, so _data exists before any value is set.
 */
using ProtocolHelper.DataFieldTypes;

using AddressableStrings.Utils;

namespace TransportReadWrite.Models
{
    public class MemsReading : Reading
    {
        readonly FloatOrderField _axisA = new FloatOrderField(Int32ByteOrder.MidiEndian);
        readonly FloatOrderField _axisB = new FloatOrderField(Int32ByteOrder.MidiEndian);
        readonly FloatOrderField _axisC = new FloatOrderField(Int32ByteOrder.MidiEndian);
        readonly FloatOrderField _temp = new FloatOrderField(Int32ByteOrder.MidiEndian);
        /// <summary>
        /// _reserved, _errorCode and _packetNumber are not in _data, so the register count and
        /// response fields leave them out.
        /// </summary>
        readonly Int16DataField _reserved = new Int16DataField(true);
        readonly UInt16DataField _errorCode = new UInt16DataField(true);
        readonly UInt16DataField _packetNumber = new UInt16DataField(true);
        private readonly string _serialNum = null;

        public MemsReading(int channel) : base(channel,new SensorParameters())
        {
            // _instance is static in Reading, so it points at whichever reading was constructed
            // last.
            _instance = this;
            _data = new System.Collections.Generic.List<IDataField> { _axisA, _axisB, _axisC, _temp };
        }

        public MemsReading(int channel, string serialNum) : this(channel)
        {
            _serialNum = serialNum;
        }

        /// <summary>
        /// Sets the A, B and temperature fields directly, without reading from a device.
        /// </summary>
        public MemsReading(int channel, float a, float b, float temp) : this(channel)
        {
            _axisA.Value = a;
            _axisB.Value = b;
            _temp.Value = temp;
        }

        #region props

        public float AAxis { get { return _axisA.Value; } }
        public float BAxis { get { return _axisB.Value; } }
        public float CAxis { get { return _axisC.Value; } }
        public float Thermistor { get { return _temp.Value; } }
        public string SerialNumber { get { return _serialNum; } }

        public ushort ErrorNum { get { return _errorCode.Value; } }
        public ushort PacketCount { get { return _packetNumber.Value; } }
        /// <summary>
        /// Returns the temperature field as is, bypassing the base Steinhart-Hart conversion from
        /// ohms.
        /// </summary>
        public override double DegC { get { return _temp.Value; } }
        #endregion
    }
}
