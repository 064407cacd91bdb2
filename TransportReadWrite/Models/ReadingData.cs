/*
 * Holds three MidiEndian floats for the A axis, the B axis and temperature, listed in that order
 * for packing. It stands alone and does not derive from Reading.
 */
using System.Collections.Generic;

using ProtocolHelper.DataFieldTypes;

namespace TransportReadWrite.Models
{
    public class ReadingData
    {
        readonly List<IDataField> _data;
        readonly FloatOrderField _axisA = new FloatOrderField(Int32ByteOrder.MidiEndian);
        readonly FloatOrderField _axisB = new FloatOrderField(Int32ByteOrder.MidiEndian);
        readonly FloatOrderField _temp = new FloatOrderField(Int32ByteOrder.MidiEndian);

        public ReadingData()
        {
            _data = new List<IDataField> { _axisA, _axisB, _temp };
        }

        public IEnumerable<IDataField> ReadingDataList { get { return _data; } }

        public float AxisA { get { return _axisA.Value; } }
        public float AxisB { get { return _axisB.Value; } }
        public float Temp { get { return _temp.Value; } }

    }
}
