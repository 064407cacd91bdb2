/*
 * Base reading for one channel with a timestamp. The raw 16-bit value in _dataField goes through
 * AnalogDigital to ohms, then through Steinhart-Hart coefficients to Celsius. Fahrenheit is
 * derived from Celsius, and Degrees picks one of the two based on CelsiusUnits. Subclasses swap
 * _data for their own fields and override Ohms or DegC. Responses take their field list from
 * ReadingDataList, and property-change events let bound views refresh when the units are toggled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using AddressableStrings.Utils;
using ProtocolHelper.DataFieldTypes;

namespace TransportReadWrite.Models
{
    public class Reading : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        bool _celsiusUnits = true;
        private DateTime _dateTime;

        /// <summary>
        /// Only the (channel, parameters) constructor sets _data here; the other constructors leave
        /// it to subclasses.
        /// </summary>
        protected List<IDataField> _data;
        protected readonly SteinhartHart _sH;
        protected readonly AnalogDigital _a2D;
        protected readonly int _channelNum;
        protected readonly UInt16DataField _dataField = new UInt16DataField(true);
        /// <summary>
        /// Static, so it is shared by all readings and is overwritten by each subclass constructor.
        /// </summary>
        protected static Reading _instance = null;
        #region ctors
        public Reading()
        {
            _dateTime = DateTime.Now;
        }

        public Reading(int channel) : this()
        {
            _channelNum = channel;
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, so the passed time replaces
        /// DateTime.Now.
        /// </summary>
        public Reading(int channel, DateTime now)
        {
            _dateTime = now;
            _channelNum = channel;
        }

        /// <summary>
        /// _a2D and _sH are set only by the constructors that take SensorParameters; Ohms and DegC
        /// depend on them.
        /// </summary>
        public Reading(SensorParameters parameters) : this()
        {
            _a2D = new AnalogDigital(parameters);
            _sH = parameters.SteinhartCoefficents;
        }
        /// <summary>
        /// Lists the one register of _dataField in _data; subclasses set their own _data after it.
        /// </summary>
        public Reading(int channel, SensorParameters parameters)
            : this(parameters)
        {
            _channelNum = channel;
            _data = new List<IDataField> { _dataField };
        }

        /// <summary>
        /// Chains to the (channel, time) constructor, so _data is not set here, and the raw value
        /// is stored before the converters are built.
        /// </summary>
        public Reading(int chan, SensorParameters parameters,
            ushort val, DateTime ts)
            : this(chan, ts)
        {
            _dataField.Value = val;
            _a2D = new AnalogDigital(parameters);
            _sH = parameters.SteinhartCoefficents;
        }
        #endregion
        #region props

        public uint Length { get; private set; }
        public bool BigEndian { get; set; }

        /// <summary>
        /// Raises a change for Degrees, not for CelsiusUnits, because Degrees is the value that
        /// depends on it.
        /// </summary>
        public bool CelsiusUnits
        {
            get { return _celsiusUnits; }

            set
            {
                _celsiusUnits = value;
                OnPropertyChanged("Degrees");
            }

        }

        public IEnumerable<IDataField> ReadingDataList
        {
            get
            {
                return _data;
            }
        }

        public ushort RegisterCount
        {
            get
            {
                // Adds Length / 2 for each field using integer division, so a field of Length 4
                // adds 2 and a field of Length 1 adds 0.
                uint returnThis = 0;

                foreach (var dataField in _data)
                    returnThis += dataField.Length / 2;

                return (ushort)returnThis;
            }
        }

        public int Channel { get { return _channelNum; } }

        public virtual double DegC
        {
            get
            {
                return _sH.Celcius(Ohms);
            }
        }
        public double Degrees
        {
            get
            {
                // For example, 25 °C shows as 25 when CelsiusUnits is true and as 77 otherwise.
                return _celsiusUnits ? DegC : DegF;
            }
        }
        public double DegF
        {
            get
            {
                // 25 °C gives 25 * 9 / 5 + 32 = 77.
                return DegC * 9.0 / 5.0 + 32.0;
            }
        }


        public virtual double InternalDegC
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Subclasses that read resistance directly override this, and DegC then uses their value.
        /// </summary>
        public virtual double Ohms
        {
            get
            {
                return _a2D.ToResistance(_dataField.Value);
            }
        }

        public DateTime TimeStamp { get { return _dateTime; } }
        public ushort Value { get { return _dataField.Value; } }
        #endregion

        public override string ToString()
        {
            return _dataField.Value.ToString();
        }
    }
}
