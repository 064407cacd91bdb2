/*
 * Turns sensor readings into delimited text lines, builds commands that a user interface can bind
 * to, and declares the calls a sensor network must support. A ReadingRow gathers the readings from
 * one scan of a string of sensors. GetHeader writes the column titles and ToString writes the
 * matching data line. Both use the current culture to choose the delimiter and the timestamp
 * format. DelegateCommand wraps an action and a predicate for command binding, and
 * ITempSensorNetwork lists the port, addressing, counting and reading calls.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Input;
using TransportReadWrite.Models;

namespace AddressableStrings.SensorCore
{
    /// <summary>
    /// One row of output, holding one reading per sensor in the scan. The header and data line are
    /// shaped by the runtime type of the first reading, so every reading added is expected to share
    /// that type.
    /// </summary>
    public class ReadingRow : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public byte[] Addresses { get { return _addresses; } }
        public int Cycle { get { return _cycle; } }
        public int Row { get { return _row; } }
        public ObservableCollection<Reading> StringReadings { get { return _readingsList; } }
        public float TargetAngle { get { return _targetAngle; } }
        public string TimeStamp { get { return _timeStamp.ToString(_frmt); } }

        private int _cycle = 0;
        private int _row = 0;
        /// <summary>
        /// Decimal places used for the temperature column of thermal readings. It is 2 only when
        /// the parameterless constructor is used; the four-argument constructor passes 4.
        /// </summary>
        private int _d2rOfDP = 2;
        private byte[] _addresses = null;
        readonly private float _targetAngle = 0.0f;
        private ObservableCollection<Reading> _readingsList = new ObservableCollection<Reading>();
        protected string _delim;
        protected string _frmt;
        protected DateTime _timeStamp;

        public ReadingRow()
        {
            _timeStamp = DateTime.Now;
            // An en-US culture gets "MM/dd/yyyy" with a comma delimiter. Any other culture gets
            // "dd-MM-yyyy" with a semicolon, which keeps the delimiter from clashing with a comma
            // decimal separator.
            _frmt = CultureInfo.CurrentCulture.Name == "en-US" ? "MM/dd/yyyy HH:mm:ss" : "dd-MM-yyyy HH:mm:ss";
            _delim = CultureInfo.CurrentCulture.Name == "en-US" ? "," : ";";
        }
        /// <summary>
        /// Chains to the three-argument constructor with 4 decimal places, which in turn runs the
        /// parameterless constructor to set up the culture format and delimiter.
        /// </summary>
        public ReadingRow(byte[] addresses, int row, float target, int cycle)
            : this(addresses, row, 4)
        {
            _targetAngle = target;
            _cycle = cycle;
        }
        public ReadingRow(byte[] addresses, int row, int d2rOfDP) : this()
        {
            _timeStamp = DateTime.Now;
            _addresses = addresses;
            _row = row;
            _d2rOfDP = d2rOfDP;
            // Replaces the list created by the field initializer, so each row starts empty.
            _readingsList = new ObservableCollection<Reading>();
        }

        public void AddDrop(Reading rdng)
        {
            StringReadings.Add(rdng);
        }
        public virtual string GetHeader()
        {
            // An empty row has no type to base columns on, so it returns null rather than a bare
            // "Date/Time" header.
            if (_readingsList.Count == 0) return null;

            string angleUnits = "deg";
            // The unit label comes from the first reading only and is applied to every column.
            string units = _readingsList[0].CelsiusUnits ? "°C" : "°F";
            return GetHeader(angleUnits, units);
        }
        public virtual string GetHeader(string angleUnits, string units)
        {
            if (_readingsList.Count == 0) return null;

            string typeName = _readingsList[0].GetType().Name;

            // Writing fields appropriately in the .CSV header
            StringBuilder tmpHdrStr = new StringBuilder("Date/Time");
            foreach (Reading rd in _readingsList)
            {
                int chn = rd.Channel;

                // The columns are chosen once from the first reading's type name, but the channel
                // number comes from each reading. For example, two ThermReadings on channels 1 and
                // 2 with "," give "Date/Time,Temperature-1(°C),Temperature-2(°C)".
                switch (typeName)
                {
                    case "MemsReading":
                        tmpHdrStr.Append(string.Format("{0}Axis A-{1}({2}){3}Axis B-{4}({5}){6}Temperature-{7}({8}){9}Error#-{10}{11}Packet#-{12}",
                              this._delim, chn, angleUnits, _delim, chn, angleUnits, _delim, chn, units, _delim, chn, _delim, chn));
                        break;

                    case "ThermReading":
                        {
                            tmpHdrStr.Append(string.Format("{0}Temperature-{1}({2})", _delim, chn, units));
                            break;
                        }
                    case "VibWireReading":
                        {
                            // Frequency versus digits is taken from the first reading and applied
                            // to every channel.
                            var vwr = (VibWireReading)_readingsList[0];
                            string fd = vwr.FreqUnits ? "Frequency" : "Digits";
                            tmpHdrStr.Append(string.Format("{0}{1}-{2}{3}Temperature-{4}({5})", new object[] { _delim, fd, chn, _delim, chn, units }));
                            break;
                        }
                    // Readings of any other type add no columns, so the header is just
                    // "Date/Time".
                    default:
                        break;
                }
            }
            return tmpHdrStr.ToString();
        }
        public override string ToString()
        {
            if (_readingsList.Count == 0) return null;

            int[] dig = null;
            string[] properties = null;

            // Date/Time stamp added to the front; the Reading properties
            // on the tail.
            StringBuilder line = new StringBuilder(TimeStamp);

            Type ty = _readingsList[0].GetType();
            // The property names listed here must match the columns GetHeader writes, in the same
            // order, so that values line up under their titles.
            switch (ty.Name)
            {
                case "MemsReading": // See MemsReading class def props.
                    {
                        properties = new[] { "AAxis", "BAxis", "Degrees", "ErrorNum", "PacketCount" };
                        dig = new[] { 4, 4, 2, 0, 0 };
                        break;
                    }

                case "ThermReading":
                    {
                        properties = new[] { "Degrees" };
                        dig = new[] { _d2rOfDP };
                        break;
                    }

                case "VibWireReading":
                    {
                        bool freqUnits = (_readingsList[0] as VibWireReading).FreqUnits;
                        // Setting value to fetch from that class for freq/digit and temperature results.
                        properties = new[] { freqUnits ? "Frequency" : "Digits", "Degrees" };
                        dig = new[] { freqUnits ? 3 : 1, 2 };
                        break;
                    }

                default:
                    break;
            }
            foreach (Reading rd in _readingsList)
            {
                // An unrecognised reading type leaves properties null, so the line holds only the
                // timestamp.
                if (properties != null)
                {
                    int n = 0;
                    foreach (var property in properties)
                    {
                        // Properties are looked up by name, ignoring case, on the first reading's
                        // type and then read from each reading in turn.
                        var pi = _readingsList[0].GetType().GetRuntimeProperties().FirstOrDefault(p => string.Equals(p.Name, property, StringComparison.OrdinalIgnoreCase));
                        line.Append(_delim);
                        object t = pi.GetValue(rd, null);
                        // Only float and double values use a digits entry and advance n, so other
                        // values are written with plain ToString and do not shift the decimal
                        // places of later columns. For example, with dig[0] = 4, an AAxis float of
                        // 1.23456 is written as "1.2346".
                        if (typeof(float) == t.GetType())
                            line.Append(((float)t).ToString(string.Format("F{0}", dig[n++])));
                        else if (typeof(double) == t.GetType())
                            line.Append(((double)t).ToString(string.Format("F{0}", dig[n++])));
                        else line.Append(t.ToString());
                    }
                }
            }
            return line.ToString();
        }
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    /// <summary>
    /// An ICommand whose Execute runs a stored action without using its parameter, and whose
    /// CanExecute asks a stored predicate.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private Action CommandAction { get; set; }

        private Predicate<object> CanExecutePred { get; set; }

        public DelegateCommand(Action action, Predicate<object> canExecute)
        {
            CommandAction = action;
            CanExecutePred = canExecute;
        }

        public void Execute(object parameter)
        {
            CommandAction();
        }

        public bool CanExecute(object parameter)
        {
            // A null predicate makes the command always disabled, not always enabled.
            return CanExecutePred != null && CanExecutePred(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers are attached both to WPF's CommandManager.RequerySuggested and to a private
            // event. This lets the UI re-check the command on its own, or when OnCanExecuteChanged
            // is called.
            add
            {
                System.Windows.Input.CommandManager.RequerySuggested += value;
                _canExecuteChangedInternal += value;
            }

            remove
            {
                System.Windows.Input.CommandManager.RequerySuggested -= value;
                _canExecuteChangedInternal -= value;
            }
        }

        private event EventHandler _canExecuteChangedInternal;

        public void OnCanExecuteChanged()
        {
            // Copying the handler to a local first stops it from becoming null between the check
            // and the call if another thread unsubscribes.
            var handler = _canExecuteChangedInternal;
            if (handler != null)
            {
                handler.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public interface ITempSensorNetwork
    {
        string PortName { get; set; }
        void SetDeviceAddress(Address address);
        SensorList GetSensorCount();
        Reading GetSensorReading(Address address);
    }
}
