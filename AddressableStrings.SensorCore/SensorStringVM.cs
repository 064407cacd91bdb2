using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows.Input;

using NLog;
using ProtocolHelper;
using ProtocolHelper.Serial;
using ProtocolHelper.DataFieldTypes;
using Modbus;
using TransportReadWrite;
using TransportReadWrite.Models;
using Timer = System.Timers.Timer;
using ElapsedEventHandler = System.Timers.ElapsedEventHandler;

namespace AddressableStrings.SensorCore
{
    /// <summary>
    /// Class for the view model.
    /// </summary>
    public abstract class SensorStringVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SensorStringVM()
        {
            // The collection is created only here, and every other constructor chains to this one,
            // so ReadingRows is never null.
            _readingRows = new ObservableCollection<ReadingRow>();
        }

        /// <summary>
        /// Constructor (by port name).
        /// Assumes default baud rate of 9600.
        /// </summary>
        /// <param name="portName">The serial port name.</param>
        public SensorStringVM(string portName) : this(portName, 9600, 2) { }

        /// <summary>
        /// Constructor by port name and baud rate.
        /// </summary>
        /// <param name="portName">The serial port name.</param>
        /// <param name="baudRate">The serial baud rate.</param>
        /// <param name="digsPrec">The desired displayed precision.</param>
        public SensorStringVM(string portName, int baudRate, int digsPrec) : this()
        {
            // The transport is built before the precision is stored; if CreateTransport throws,
            // the object is never constructed.
            CreateTransport(portName, baudRate);
            _digsPrec = digsPrec;
        }

        /// <summary>
        /// Method to set the address of a device.
        /// </summary>
        /// <param name="address">The current device address.</param>
        /// <param name="newAddr">The new device address.</param>
        public abstract void SetDeviceAddress(Address address, ushort newAddr);

        /// <summary>
        /// Method to get a reading from a sensor.
        /// </summary>
        /// <param name="address">The sensor address.</param>
        /// <returns>The sensor reading.</returns>
        public abstract Reading GetSensorReading(Address address);

        // Events
        /// <summary>
        /// Notification of property change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties

        /// <summary>
        /// Property to get the path to the temp/errant data file.
        /// </summary>
        public string DataPath { get { return _dataPath; } }
        /// <summary>
        /// Property for data recorded state.
        /// </summary>
        public bool DataRecorded
        {
            get { return _dataRecorded; }
            set
            {
                // The notification is raised only on a real change, unlike most setters in this
                // class.
                if (value == _dataRecorded) return;
                _dataRecorded = value;
                OnPropertyChanged("DataRecorded");
            }

        }
        /// <summary>
        /// Property for DeltaQ -- the RowQ contains readings.
        /// </summary>
        public bool DeltaQ
        {
            get { return _deltaQ; }
            set
            {
                _deltaQ = value;
                // Only a change to true is announced; clearing the flag is silent, so the view is
                // not told when the queue has been drained.
                if (!value) return;
                OnPropertyChanged("DeltaQ");
            }
        }
        /// <summary>
        /// Property indicating display index.
        /// </summary>
        public int DisplayIdx
        {
            get { return _displayIdx; }
            set { _displayIdx = value; }
        }
        /// <summary>
        /// Property to specify which sensor to display minimal info about.
        /// </summary>
        public string DropDisplayed
        {
            get { return _dropDisplayed; }
            set
            {
                _dropDisplayed = value;
                OnPropertyChanged("DropDisplayed");
            }
        }
        /// <summary>
        /// Property to get OS dir delimiter.
        /// </summary>
        public char FolderDelim { get { return Path.DirectorySeparatorChar; } }
        /// <summary>
        /// Property for whether initialization has been completed.
        /// </summary>
        public bool InitDone
        {
            get { return _initDone; }
            set
            {
                _initDone = value;
                OnPropertyChanged("InitDone");
            }
        }
        /// <summary>
        /// Property for indicating whether we are initializing or not.
        /// </summary>
        public bool Initializing
        {
            get { return _initializing; }
            protected set
            {
                _initializing = value;
                OnPropertyChanged("Initializing");
            }
        }
        /// <summary>
        /// Property for time delay between sensors.
        /// </summary>
        public float InterSensorDelay
        {
            get { return _interSensorDly; }
            protected set { _interSensorDly = value; }
        }
        /// <summary>
        /// Property to get/set the label for the first reading.
        /// </summary>
        public string LabelRdng1 
        { 
            get { return _labelRdng1; } 
            set 
            {
                _labelRdng1 = value;
                OnPropertyChanged("LabelRdng1");
            } 
        }
        /// <summary>
        /// Property to get/set the label for the second reading.
        /// </summary>
        public string LabelRdng2 
        { 
            get { return _labelRdng2; } 
            set 
            { 
                _labelRdng2 = value;
                OnPropertyChanged("LabelRdng2");
            } 
        }
        /// <summary>
        /// Property to get the last sensor index searched.
        /// </summary>
        public uint LastIdx { get { return _lastIdx; } }
        /// <summary>
        /// Property to get the last storage interval.
        /// </summary>
        public double LastInterval { get { return _lastInterval; } }
        /// <summary>
        /// Property to get/set the last reading taken.
        /// </summary>
        public Reading LastRead 
        { 
            get { return _lastRead; } 
            set 
            { 
                _lastRead = value;
                OnPropertyChanged("LastRead");
            } 
        }
        /// <summary>
        /// Property to get/set the last stored ReadingRow.
        /// </summary>
        public ReadingRow LastRow { get { return _lastRow; } set { _lastRow = value; } }
        /// <summary>
        /// Property to get/set model number.
        /// </summary>
        public string  ModelNum 
        { 
            get { return _model; } 
            set 
            { 
                _model = value;
                OnPropertyChanged("ModelNum");
            } 
        }
        /// <summary>
        /// Property to get mutex.
        /// </summary>
        public System.Threading.Mutex Mtx { get { return _mtx; } }
        /// <summary>
        /// Property to get/set multiple sensor selection state.
        /// </summary>
        public bool MultiSensorSelect 
        { 
            get { return _multiSensorSelect; }
            set 
            { 
                _multiSensorSelect = value;
                OnPropertyChanged("MultiSensorSelect");
            } 
        }
        /// <summary>
        /// Property to get/set next command.
        /// </summary>
        public ICommand Next
        {
            get
            {
                return _nextCmd ??
                  (_nextCmd = new DelegateCommand(() => DoNext(), param => _multiSensorSelect));
            }
        }
        /// <summary>
        /// Property to get/set port name.
        /// </summary>
        public string PortName { 
            get { return _portName; } 
            set 
            { 
                _portName = value;
                OnPropertyChanged("PortName");
            } 
        }
        /// <summary>
        /// Property to get/set previous command.
        /// </summary>
        /// 
        public ICommand Previous
        {
            get
            {
                return _prevCmd ??
                  (_prevCmd = new DelegateCommand(() => DoPrevious(), param => _multiSensorSelect));
            }
        }
        /// <summary>
        /// Property to get/set progressbar progress.
        /// </summary>
        public int Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                OnPropertyChanged("Progress");
            }
        }
        /// <summary>
        /// Property to get list of reading rows
        /// </summary>
        public ObservableCollection<ReadingRow> ReadingRows { get { return _readingRows; } }
        /// <summary>
        /// Porperty to get/set number of readings.
        /// </summary>
        public int Readings 
        { 
            get { return _readings; }
            set
            {
                _readings = value;
                OnPropertyChanged("Readings");
            }
        }
        /// <summary>
        /// Property to get/set record data command.
        /// </summary>
        public ICommand Record
        {
            get
            {
                return _recordCmd ??
                  (_recordCmd = new DelegateCommand(() => DoRecord(), param => _recordBtnEnabled));
            }
        }
        /// <summary>
        /// Property to get/set the record index.
        /// </summary>
        public int RecIndex
        {
            get { return _recIndex; }
            set
            {
                _recIndex = value;
                OnPropertyChanged("RecIndex");
            }
        }
        /// <summary>
        /// Property to get/set whether read recording is being done or not.
        /// </summary>
        public bool Recording
        { 
            get { return _recording; }
            protected set 
            {
                _recording = value;
                OnPropertyChanged("Recording");
            }
        }
        /// <summary>
        /// Property for whether the record button is enabled.
        /// </summary>
        public bool RecordBtnEnabled
        {
            get { return _recordBtnEnabled; }
            set
            {
                _recordBtnEnabled = value;
                OnPropertyChanged("RecordBtnEnabled");
            }
        }

        /// <summary>
        /// Property to get queue of reading rows.
        /// </summary>
        public Queue<ReadingRow> RowQ { get { return _rowQ; } }
        /// <summary>
        /// Property to get/set sample interval.
        /// </summary>
        public string SampleInterval 
        { 
            get { return _sampleInterval; } 
            set
            {
                _sampleInterval = value;
                OnPropertyChanged("SampleInterval");
            } 
        }
        /// <summary>
        /// Property to get/set selected address.
        /// </summary>
        public string SelectedAddress
        {
            get { return _selectedAddress; }
            set
            {
                _selectedAddress = value;
                OnPropertyChanged("SelectedAddress");
            }
        }
        /// <summary>
        /// Property to get list of selected sensors.
        /// </summary>
        public List<byte> SelectedSensors { get { return _selectedSensors; } }
        /// <summary>
        /// Property to get/set number of sensors.
        /// </summary>
        public int SensorCount
        {
            get { return _sensorCount; }
            set 
            { 
                _sensorCount = value;
                OnPropertyChanged("SensorCount");
            }
        }
        /// <summary>
        /// Property to get/set sensor list.
        /// </summary>
        public List<byte> SensorList
        {
            get { return _sensorList; }
            set
            {
                _sensorList = value;
                OnPropertyChanged("SensorList");
            }
        }
        /// <summary>
        /// Property to get/set number of available sensors.
        /// </summary>
        public int Sensors
        {
            get { return _sensors; }
            set
            {
                _sensors = value;
                OnPropertyChanged("Sensors");
            }
        }
        /// <summary>
        /// Property to get/set the sensor selected state.
        /// </summary>
        public bool SensorSelected
        {
            get { return _sensorSelected; }
            set
            {
                _sensorSelected = value;
                OnPropertyChanged("SensorSelected");
            }
        }
        /// <summary>
        /// Property to get/set serial number.
        /// </summary>
        public uint SerialNumber { 
            get { return _serialNumber; } 
            set
            { 
                _serialNumber = value;
                OnPropertyChanged("SerialNumber");
            } 
        }
        /// <summary>
        /// Property to get serial numbers array.
        /// </summary>
        public uint[] SerialNumbers {  get { return _serialNums; }  }
        /// <summary>
        /// Property to get/set status of device.
        /// </summary>
        public string  Status 
        { 
            get { return _status; } 
            set
            { 
                _status = value;
                OnPropertyChanged("Status");
            } 
        }
        /// <summary>
        /// Property to get/set the string type.
        /// </summary>
        public string StringType
        {
            get { return _stringType; }
            set
            {
                _stringType = value;
                OnPropertyChanged("StringType");
            }
        }
        /// <summary>
        /// Property to get the transport mechanism.
        /// </summary>
        public ModbusTransportBase Transport
        {
            get { return _transport; }
        }
        /// <summary>
        /// Property to set the temp file name.
        /// </summary>
        public string TempFile
        {
            get { return _tempFile; }
            set { _tempFile = value; }
        }
        /// <summary>
        /// Property to get/set the temperature units index.
        /// </summary>
        public int UnitsIndex 
        { 
            get { return _unitsIndex; } 
            set 
            { 
                _unitsIndex = value;
                OnPropertyChanged("UnitsIndex");
                // An index of 1 sets CelsiusUnits to false on every stored reading; any other
                // value, including the default of -1, sets it to true.
                UpdateRowsTemp(_unitsIndex != 1);
            } 
        }
        /// <summary>
        /// Propery for the list of sensors for single reading display.
        /// </summary>
        public List<string> ViewSensorList
        {
            get { return _viewSensorList; }
            set
            {
                _viewSensorList = value;
                OnPropertyChanged("ViewSensorList");
            }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Add a row to the table from the queue.
        /// </summary>
        public void AddLastRow()
        {
            // This assumes the store timer queued a row first; Dequeue throws
            // InvalidOperationException on an empty queue.
            DataRecorded = true;
            ReadingRows.Add(_rowQ.Dequeue());
            Readings = ReadingRows.Count;
            DeltaQ = false;
        }
        /// <summary>
        /// Clear the data.
        /// </summary>
        public virtual void ClearData()
        {
            DeltaQ = false;
            _rowQ.Clear();
            LastRow = null;
            ReadingRows.Clear();
            Readings = 0;
            Status = "";
            DataRecorded = false;
            // The field is written directly, so no RecordBtnEnabled notification is raised here.
            _recordBtnEnabled = true;
        }

        /// <summary>
        /// Utility method to delete a file, trying a few times if needed.
        /// </summary>
        /// <param name="path">The full path of the file.</param>
        public async void DeleteFile(string path)
        {
            int retryCount = 3;
            // The file gets at most three tries, 50 ms apart. Only IOException is retried; any
            // other exception leaves the method.
            while (retryCount-- > 0)
                try
                {
                    // If the file is already gone, nothing is deleted and the loop ends at once.
                    if (File.Exists(path))
                        File.Delete(path);
                    break;
                }
                catch (IOException ex)
                {
                    _logger.Error(string.Format("Exception deleting file: {0}, File={1}, trying again", ex.Message, path));
                    System.Threading.Thread.Sleep(50);
                }
        }

        /// <summary>
        /// Disconnect from the instrument.
        /// </summary>
        public async void Disconnect()
        {
            if (Transport == null) return;
            // The abort flag is set under the mutex because the sensor scan and the reading loop
            // check it under the same mutex.
            Mtx.WaitOne();
            _abort = true;
            Mtx.ReleaseMutex();
            // The short pause gives a worker thread time to see the abort flag and leave its loop
            // before the transport is disposed.
            System.Threading.Thread.Sleep(50);
            Transport.Dispose();
            // A worker that is still blocked after the pause is aborted outright.
            if (_loadThread != null) _loadThread.Abort();
        }

        /// <summary>
        /// Method to find the sensors connected to the device.
        /// </summary>
        public virtual void FindSensors()
        {
            // "NONE" is the port name that turns the sensor scan off.
            if (PortName == "NONE") return;
            Progress = 0;
            Status = "Finding sensors...";
            Initializing = true;
            // The scan runs on its own thread so the UI stays responsive; it reports back through
            // Progress and Status.
            _loadThread = new System.Threading.Thread(LoadSensors);
            _loadThread.Start();
        }

        /// <summary>
        /// Read the selected sensors.
        /// </summary>
        public virtual void GetReadings()
        {
            // The mutex is only waited on for 100 ms. If it can't be taken, this request is logged
            // and dropped.
            if (!SetMtx())
            {
                WriteToLog("Unable to acquire Mutex in GetReadings.");
                return;
            }
            // Only one reading pass runs at a time. A request made while one is active is ignored,
            // not queued.
            if (_inGetReadings)
            {
                Mtx.ReleaseMutex();
                return;
            }
            // The flag is set under the mutex before the thread starts. ReadSelectedSensors clears
            // it when it finishes, and the store timer polls it.
            _inGetReadings = true;
            Mtx.ReleaseMutex();
            _loadThread = new System.Threading.Thread(ReadSelectedSensors);
            _loadThread.Start();
        }

        /// <summary>
        /// Interface to set things up when recording data.
        /// </summary>
        public void InitiateRecording()
        {
            Mtx.WaitOne();
            DataRecorded = true;
            Recording = true;
            Mtx.ReleaseMutex();
        }

        /// <summary>
        /// Utility method to send notification that the view should query the enabled state of any
        /// commands (such as Record, Next, and Prev);
        /// </summary>
        public void InvalidateRequery()
        {
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Method to parse the text of the selected addresses.
        /// </summary>
        /// <param name="addrStr">The text containing the selected addresses.</param>
        /// <returns>Boolean indicating the text was parsed successfully.</returns>
        public bool ParseAddresses(string addrStr)
        {
            // The pattern accepts comma-separated numbers or ranges, e.g. "1,3-5,9". Spaces and
            // "ALL" do not match it.
            string pattern = @"^(\d+(-\d+)?)(,\d+(-\d+)?)*$";
            List<byte> selectedSensors = new List<byte>();
            if (string.IsNullOrEmpty(addrStr)) return false;
            if (System.Text.RegularExpressions.Regex.IsMatch(addrStr, pattern))
            {
                // Text holding a number above 255, which is no address, is not parsed.
                if (addrStr.Split(',', '-').Any(number => !byte.TryParse(number, out _))) return false;
                // Each term is kept only if it is in SensorList, so unknown addresses are dropped
                // without notice.
                string[] slctAddresses = addrStr.Split(',');
                foreach (string addrs in slctAddresses)
                {
                    if (addrs.Contains("-"))
                    {
                        string[] range = addrs.Split('-');
                        byte num1 = byte.Parse(range[0]);
                        byte num2 = byte.Parse(range[1]);
                        // A range can run either way. "3-5" gives 3,4,5 and "5-3" gives 5,4,3, and
                        // the list keeps that order.
                        if (num1 < num2)
                        {
                            for (int i = num1; i <= num2; i++)
                            {
                                if (SensorList.Contains((byte)i)) selectedSensors.Add((byte)i);
                            }
                        }
                        else if (num1 > num2)
                        {
                            for (int i = num1; i >= num2; i--)
                            {
                                if (SensorList.Contains((byte)i)) selectedSensors.Add((byte)i);
                            }
                        }
                        else
                        {
                            if (SensorList.Contains(num1)) selectedSensors.Add(num1);
                        }
                    }
                    else
                    {
                        // A repeated address, e.g. "2,2", is added once for each time it appears.
                        if (SensorList.Contains(byte.Parse(addrs))) selectedSensors.Add(byte.Parse(addrs));
                    }
                }
            }
            else
            {
                // Text that matches neither the pattern nor "ALL" is not parsed, and returns false.
                if (addrStr == "ALL") 
                {
                    // This shares the SensorList instance rather than copying it.
                    selectedSensors = SensorList;
                }
                else return false;
            }
            WriteConsole("addresses= ");
            // There is one serial-number slot per selected sensor, in selection order. Each starts
            // at 0 until ReadMetaData fills it.
            _serialNums = new uint[selectedSensors.Count];
            int index = 0;
            foreach (byte sensor in selectedSensors)
            {
                _serialNums[index++] = 0;
            }
            _selectedSensors = selectedSensors;
            return true;
        }

        /// <summary>
        /// Utility method to read meta data from a sensor.
        /// </summary>
        /// <param name="address">The sensor address to read.</param>
        public void ReadMetaData(byte address)
        {
            ReadHoldingRegistersQuery query = new ReadHoldingRegistersQuery
                (address, (ushort)VWAddrFacts.CmdRegs.StringNumberChar1, (ushort)VWAddrFacts.FixedReadingSizes.GageIdStr);
            ModbusGenericReadBlockResponse resp = new ModbusGenericReadBlockResponse((ushort)VWAddrFacts.FixedReadingSizes.GageIdStr);
            string whichStep = "Transport";
            try
            {
                // This is one of two request/response exchanges; a failure in either is caught
                // below and logged with the current step name.
                _transport.SendAndReceive(query, resp, 1, 100);
                whichStep = "ParseModel";
                ModelNum = ParseModel(Encoding.UTF8.GetString(resp.Bytes, 0, resp.Bytes.Length));
                ReadLongRegisterResponse lresp = new ReadLongRegisterResponse(Int32ByteOrder.LowHighWord);
                _transport.SendAndReceive(new ReadLongRegisterQuery(address, (ushort)VWAddrFacts.CmdRegs.SerialNumber), lresp, 1, 100);
                // Values above 9999999 are treated as invalid, and the serial number is set to 0.
                if (lresp.Data.Value > 9999999)
                {
                    Debug.WriteLine(string.Format("Invalid {0} Serial #: {1}", _model, _serialNumber));
                    WriteToLog(string.Format("Invalid {0} Serial #: {1}", _model, lresp.Data.Value));
                    SerialNumber = 0;
                }
                else
                {
                    whichStep = "SerialNumber";
                    SerialNumber = lresp.Data.Value;
                    // DisplayIdx indexes _serialNums, so it must stay below the number of selected
                    // sensors.
                    if (_serialNums != null) _serialNums[DisplayIdx] = SerialNumber;
                }
            }
            catch (Exception ex)
            {
                // As for an invalid one, a serial number that could not be read is 0, not the
                // last drop's.
                SerialNumber = 0;
                WriteToLog(string.Format("Exception reading VW MetaData at address {0} ({1}): {2}", address, whichStep, ex.Message));
            }
        }
        /// <summary>
        /// Method to save data.
        /// </summary>
        /// <param name="path">Full path to the save file.</param>
        /// <param name="overwrite">Overwrite or not the save file.</param>
        public virtual void SaveData(string path, bool overwrite)
        {
            // Without overwrite, FileMode.CreateNew fails on an existing file and leaves it as it was.
            FileStream f = new FileStream(path, overwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.Write);
            StreamWriter sw = null;
            Status = "Saving data...";
            try
            {
                sw = new StreamWriter(f, Encoding.UTF8);
                // The header comes from the first row, so this throws when ReadingRows is empty.
                sw.WriteLine(ReadingRows[0].GetHeader());
                foreach (ReadingRow row in ReadingRows)
                {
                    sw.WriteLine(row.ToString());
                }
                sw.Flush(); sw.Close();
            }
            finally
            {
                // The file is closed even when writing fails, so that it is not left locked.
                f.Close();
            }
            Status = "";
        }

        /// <summary>
        /// Utility method to save temp data to 'real' file.
        /// </summary>
        /// <param name="srcPath">The temp data file.</param>
        /// <param name="destPath">The destination file.</param>
        public virtual void SaveTempData(string srcPath, string destPath)
        {
            Status = "Saving temp data...";
            // File.Copy without an overwrite flag throws if the destination exists. In that case
            // the temp file is not deleted.
            File.Copy(srcPath, destPath);
            DeleteFile(srcPath);
            Status = "";
        }

        /// <summary>
        /// Method to save rows to temp data file.
        /// </summary>
        /// <param name="fileName">Temp data file.</param>
        public void SaveTempRow(string fileName)
        {
            FileStream f = new FileStream(fileName, FileMode.Append, FileAccess.Write);
            StreamWriter sw = new StreamWriter(f, Encoding.UTF8);
            // The row is only peeked here. It stays queued for AddLastRow to dequeue later.
            ReadingRow row = RowQ.Peek();
            // The header is written only before row 1, so the appended file holds a single header
            // per recording.
            if (row.Row == 1)
            {
                string hdr = row.GetHeader();
                sw.WriteLine(hdr);
            }
            sw.WriteLine(row.ToString());
            sw.Flush(); sw.Close();
        }
        /// <summary>
        /// Utility method to start the store timer.
        /// </summary>
        /// <param name="interval"></param>
        public void StartStoreTimer(double interval)
        {
            // A new timer is made only on the first call or when the interval changes; otherwise
            // the existing one is restarted.
            if ((_storeTimer == null) || (_lastInterval != interval))
            {
                if (_storeTimer != null)
                {
                    // The old handler is detached before disposal so a pending tick from the old
                    // timer cannot run a second handler.
                    _storeTimer.Elapsed -= new ElapsedEventHandler(StoreTimerElapsed);
                    _storeTimer.Dispose();
                }
                _lastInterval = interval;
                _storeTimer = new Timer(interval);
                _storeTimer.AutoReset = true;
                _storeTimer.Elapsed += new ElapsedEventHandler(StoreTimerElapsed);
                _inStoreTimerElapsed = false;
            }
            _storeTimer.Start();
            Recording = true;
        }
        /// <summary>
        /// Utility method to stop the store timer.
        /// </summary>
        public void StopStoreTimer()
        {
            if (_storeTimer == null) return;
            long currTime = DateTime.Now.Ticks;
            long startStopTime = currTime;
            // This busy-waits up to 5 seconds (50,000,000 ticks at 100 ns each) for a running tick
            // to finish before stopping.
            for (; (_inStoreTimerElapsed && (currTime - startStopTime) < 50000000);
                currTime = DateTime.Now.Ticks) { }
            _storeTimer.Stop();
            Recording = false;
        }
        #endregion Methods

        #region Internal Methods
        /// <summary>
        /// Method to setup the transport.
        /// </summary>
        /// <param name="port">The serial port name.</param>
        /// <param name="baud">The serial baud rate.</param>
        protected void CreateTransport(string port, int baud)
        {
            SerialPortParameters portSettings = new SerialPortParameters(baud, 8)
            { Stopbits = StopBits.One, Parity = Parity.None, Name = port, ReadTimeout = 125, WriteTimeout = 175 };
            // The serial line is fixed at 8 data bits, no parity and one stop bit, with 125 ms
            // read and 175 ms write timeouts.
            _transport = new Transport(new SerialPortManager(portSettings));
        }
        /// <summary>
        /// Handler for the next (go to) button.
        /// </summary>
        protected void DoNext()
        {
            Mtx.WaitOne();
            // This wraps to the first selected sensor, e.g. with 3 sensors, index 2 goes back to
            // 0.
            if ((DisplayIdx + 1) == SelectedSensors.Count) DisplayIdx = -1;
            DropDisplayed = SelectedSensors[++DisplayIdx].ToString();
            Mtx.ReleaseMutex();
        }
        /// <summary>
        /// Handler for the previous button.
        /// </summary>
        protected void DoPrevious()
        {
            Mtx.WaitOne();
            // This wraps to the last selected sensor, e.g. with 3 sensors, index 0 goes to 2.
            if ((DisplayIdx - 1) < 0) DisplayIdx = SelectedSensors.Count;
            DropDisplayed = SelectedSensors[--DisplayIdx].ToString();
            Mtx.ReleaseMutex();
        }

        /// <summary>
        /// Handler for the record button.
        /// </summary>
        protected void DoRecord()
        {
            _recordBtnEnabled = false;
            Status = "Wait...";
            // RecIndex 0 makes the store timer stop itself after its first tick, so one row is
            // recorded for each press.
            RecIndex = 0;
            StartStoreTimer(50);
        }
        /// <summary>
        /// Virtual method to get the address.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns>The device address.</returns>
        protected virtual ushort GetAddress(ushort address)
        {
            CommonDataQuery query = new CommonDataQuery((byte)address, Constants.DROP_ADDR, 1);
            CommonDataResponse resp = new CommonDataResponse(true);
            _transport.SendAndReceive(query, resp, 2, 500);
            byte[] bytes = resp.AsBytes();
            // The value is read big-endian from bytes 3 and 4, e.g. 0x01 and 0x02 give 258. A
            // sensor that doesn't answer throws, and the scan takes that as an empty address.
            return (ushort)((bytes[3] * 256) + bytes[4]);
        }
        /// <summary>
        /// Method to get the number of sensors.
        /// </summary>
        /// <returns>List of available sensor addresses.</returns>
        protected virtual List<byte> GetSensorCount()
        {
            bool foundSome = false;
            int missingCount = 0;
            List<byte> sensorList = new List<byte>();
            string errMsg = "";
            // The scan covers addresses 1 to _lastIdx - 1, so 1 to 15 with the default of 16.
            for (byte i = 1; i < _lastIdx; i++)
            {
                try
                {
                    GetAddress(i);
                    sensorList.Add(i);
                    foundSome = true;
                    missingCount = 0;
                }
                catch (Exception ex)
                {
                    // Misses are counted only after the first sensor is found, and each hit resets
                    // the count. The scan stops after _missingAddresses misses in a row.
                    if (foundSome) missingCount++;
                    errMsg = string.Format("Exception in 'GetAddress' at address {0}: {1}", i, ex.Message);
                    WriteConsole(errMsg);
                    WriteToLog(errMsg);
                }
                SensorCount++;                
                Mtx.WaitOne();
                // The mutex is released before break so the loop never exits while holding it.
                if ((foundSome && (missingCount >= _missingAddresses)) || _abort) { Mtx.ReleaseMutex();  break; }
                Progress++;
                Mtx.ReleaseMutex();
            }
            return sensorList;
        }
        /// <summary>
        /// Utility method to read the internal temperature of an instrument.
        /// </summary>
        /// <param name="address">The device address.</param>
        /// <returns>The counts and converted temperature values.</returns>
        protected Reading ReadInternalTemp(Address address)
        {
            CommonDataQuery query = new CommonDataQuery(address.Sensor, Constants.THERM_IC_TEMP);
            CommonDataResponse resp = new CommonDataResponse(address.Sensor);
            _transport.SendAndReceive(query, resp, 0, 0);
            return resp.SensorReading;
        }
        /// <summary>
        /// Method to gather a list of sensors connected to the comm bus.
        /// </summary>
        protected void LoadSensors()
        {
            // The field is cleared directly with no notification; Sensors raises it below once the
            // scan completes.
            _sensors = 0;
            SensorList = GetSensorCount();
            // The scan always returns a list, so the else branch is never reached, and an empty
            // scan still finishes initialisation with zero sensors.
            if (SensorList != null)
            {
                Sensors = SensorList.Count;
            }
            else
            {
                Status = "No sensors found!";
                return;
            }
            List<string> stringList = new List<string>();
            foreach (byte i in SensorList)
            {
                stringList.Add(i.ToString());
            }
            // "ALL" is offered only when there are two or more sensors.
            if (stringList.Count > 1) stringList.Add("ALL");
            ViewSensorList = stringList;
            Status = "";
            Initializing = false;
            InitDone = true;
        }
        /// <summary>
        /// Method to parse the model number string.
        /// </summary>
        /// <param name="input">The model number string.</param>
        /// <returns>The model number or empty string.</returns>
        protected string ParseModel(string input)
        {
            // Only the known prefix is kept, dropping whatever follows it in the register text.
            // Unknown models give "".
            if (input.StartsWith(Constants.STR_MEMS_TYPE))
            {
                return input.Substring(0, Constants.STR_MEMS_TYPE.Length);
            }
            else if (input.StartsWith(Constants.STR_VW_TYPE))
            {
                return input.Substring(0, Constants.STR_VW_TYPE.Length);
            }
            else if (input.StartsWith(Constants.STR_THERM_TYPE))
            {
                return input.Substring(0, Constants.STR_THERM_TYPE.Length);
            }
            else return "";
        }
        /// <summary>
        /// Utility method to read the thermistor on the instrument.
        /// </summary>
        /// <param name="address">The device address.</param>
        /// <returns>The counts and converted values.</returns>
        protected Reading ReadThermistor(Address address)
        {
            CommonDataQuery query = new CommonDataQuery(address.Sensor, Constants.THERM_ADC);
            CommonDataResponse resp = new CommonDataResponse(address.Sensor);
            _transport.SendAndReceive(query, resp, 0, 0);
            return resp.SensorReading;
        }
        /// <summary>
        /// Method to start stepping through the selected sensors to take readings.
        /// </summary>
        protected virtual void ReadSelectedSensors()
        {
            Mtx.WaitOne();
            // The row number is taken under the mutex, so it is one past the current count, e.g. 4
            // when three rows are stored.
            int rowNum = ReadingRows.Count;
            string errors = "";
            // The selection must already be parsed; a null _selectedSensors throws here on the
            // worker thread.
            ReadingRow newRow = new ReadingRow(_selectedSensors.ToArray(), ++rowNum, _digsPrec);
            Mtx.ReleaseMutex();
            Debug.WriteLine(string.Format("{0}: Begin for loop...", DateTime.Now.ToString("HH:mm:ss.fff")));
            foreach (byte sensor in _selectedSensors)   // Step through the selected sensors.
            {
                try
                {
                    Reading reading = GetSensorReading(new Address(sensor, 0));
                    newRow.AddDrop(reading);
                }
                catch (Exception ex) 
                { 
                    errors = string.Format("Exception in ReadingSelectedSensors: {0}", ex.Message);
                    WriteToLog(errors);
                }
                Mtx.WaitOne();
                // Abort is checked after each sensor, so Disconnect waits at most one sensor read.
                if (_abort) { Mtx.ReleaseMutex(); break; }
                Mtx.ReleaseMutex();
            }
            Debug.WriteLine(string.Format("{0}: End for loop...", DateTime.Now.ToString("HH:mm:ss.fff")));
            Mtx.WaitOne();
            if ((newRow.StringReadings != null) && (newRow.StringReadings.Count > 0))
            {
                // The index falls back to the first reading when DisplayIdx is out of range for
                // this row.
                int i = (newRow.StringReadings.Count <= DisplayIdx) ? 0 : DisplayIdx;
                LastRead = newRow.StringReadings[i];
                LastRow = newRow;
            }
            // The busy flag is always cleared, even when no readings were collected.
            _inGetReadings = false;
            Mtx.ReleaseMutex();
        }

        /// <summary>
        /// Utility method to try to acquire the mutex.
        /// </summary>
        /// <returns>Boolean indicating the mutex was acquired.</returns>
        protected bool SetMtx()
        {
            return Mtx.WaitOne(100);
        }

        /// <summary>
        /// Utility method to initiate an instrument reading.
        /// </summary>
        /// <param name="address">The device address.</param>
        /// <param name="value">The trigger value.</param>
        protected virtual void TriggerReading(ushort address, ushort value, ushort sleepTime = 500, ushort trigAddr = Constants.TRIGGER)
        {
            ModbusRtuWriteSingleQuery query = new ModbusRtuWriteSingleQuery((byte)address, trigAddr, (short)value);
            string cmd = ProtocolHelper.DebugHelper.ByteArrayToHexString("Command: ", query.AsBytes());
            CommonDataResponse resp = new CommonDataResponse(address);
            try
            {
                _transport.SendAndReceive(query, resp, 3, 300);
            }
            catch (Exception ex) 
            {
                WriteToLog(string.Format("Exception while triggering a reading at address {0}: {1}", address, ex.Message));
                WriteToLog(cmd);
                return;
            }
            // The pause gives the instrument time to finish measuring. It is skipped when the
            // trigger fails.
            System.Threading.Thread.Sleep(sleepTime);
        }
        /// <summary>
        /// Utility method to send error messages so event that logging is enabled.
        /// </summary>
        /// <param name="msg">The message to send.</param>
        protected void WriteToLog(string msg)
        {
            _logger.Error(msg);
        }
        #endregion Internal Methods

        #region Handlers
        private bool GetInReadingsState()
        {
            Mtx.WaitOne();
            bool state = _inGetReadings;
            Mtx.ReleaseMutex();
            return state;
        }
        private void UpdateRowsTemp(bool celsiusUnits)
        {
            // The loop reads each row's readings directly, so a row with null StringReadings
            // throws here.
            if (ReadingRows == null) return;
            foreach (ReadingRow row in ReadingRows)
            {
                foreach (Reading reading in row.StringReadings)
                {
                    reading.CelsiusUnits = celsiusUnits;
                }
            }
        }
        private void WriteConsole(string msg)
        {
            Console.Write(msg);
        }
        private void LastRow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "StringReadings")
            {
                OnPropertyChanged("ReadingRows");
            }
        }
        /// <summary>
        /// Utility method to notify view of a property change.
        /// </summary>
        /// <param name="propName">Name of the changed property.</param>
        protected void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
        /// <summary>
        /// Handler for store timer ticks.
        /// </summary>
        /// <param name="sender">The Timer object.</param>
        /// <param name="e">Event arguments.</param>
        private void StoreTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // This stops a new tick from overlapping one still running, since AutoReset keeps the
            // timer firing; the lock keeps two ticks from both passing the check.
            lock (_storeTimerLock)
            {
                if (_inStoreTimerElapsed) return;
                _inStoreTimerElapsed = true;
            }
            string whichStep = "adding last row";
            try
            {
                bool state = false;
                // A single recording checks the busy state once. Continuous recording spins up to
                // 2 s waiting for a reading pass to end.
                if (RecIndex == 0)
                {
                    state = GetInReadingsState();
                }
                else
                {
                    Stopwatch waitWatch = Stopwatch.StartNew();
                    while ((state = GetInReadingsState()) && (waitWatch.ElapsedMilliseconds < 2000)) { }
                    waitWatch.Stop();
                }
                // A tick that finds a reading still in progress stores nothing, and the next tick
                // tries again.
                if (state)
                {
                    WriteToLog("Waiting for GetReading to finish before storing!");
                    _inStoreTimerElapsed = false;
                    return;
                }
                int rowNum = ReadingRows.Count;
                if (LastRow != null)
                {
                    // A row is queued only when it is newer than the last stored row, so the same
                    // row is never stored twice.
                    if ((rowNum <= 0) || (LastRow.Row != ReadingRows[rowNum - 1].Row))
                    {
                        _rowQ.Enqueue(LastRow);
                        // Each queued row gets a handler so a change to its readings refreshes
                        // ReadingRows in the view.
                        LastRow.PropertyChanged += new PropertyChangedEventHandler(LastRow_PropertyChanged);
                        whichStep = "saving temp row";
                        SaveTempRow(_tempFile);
                        DeltaQ = true;
                    }
                }
            }
            catch (Exception ex)
            {
                bool exists = File.Exists(_tempFile);
                Debug.WriteLine(string.Format("Error while {0} in \"StoreTimerElapsed\": {1}, _tempFile={2}, Exists? {3}", whichStep, ex.Message, _tempFile, (exists) ? "Yes" : "No"));
                WriteToLog(string.Format("Error while {0} in \"StoreTimerElapsed\": {1}, _tempFile={2}, Exists? {3}", whichStep, ex.Message, _tempFile, (exists) ? "Yes" : "No"));
            }
            // After a single recording, the timer stops and the Record button is re-enabled,
            // whether or not the store succeeded.
            if (RecIndex == 0)
            {
                _storeTimer.Stop();
                Recording = false;
                Status = "";
                RecordBtnEnabled = true;
            }
            _inStoreTimerElapsed = false;
        }
        #endregion Handlers

        // Core fields.
        private bool _deltaQ = false;
        private bool _recording = false;
        private bool _inStoreTimerElapsed = false;
        private readonly object _storeTimerLock = new object();
        private double _lastInterval = 0.0;
        private string _portName;
        private string _sampleInterval = "";
        private string _status = "";
        private string _stringType = "";
        private Timer _storeTimer;

        private ICommand _nextCmd = null;
        private ICommand _prevCmd = null;
        private ICommand _recordCmd = null;

        private Reading _lastRead = null;
        private ReadingRow _lastRow = null;
        private readonly ObservableCollection<ReadingRow> _readingRows = null;
        
        private List<byte> _sensorList = null;

        private System.Threading.Mutex _mtx = new System.Threading.Mutex();
        private Queue<ReadingRow> _rowQ = new Queue<ReadingRow>();

        // Protected fields.
        protected volatile bool _dataRecorded = false;
        protected volatile bool _inGetReadings = false;
        protected volatile bool _multiSensorSelect = false;
        protected bool _abort = false;
        protected bool _initializing = false;
        protected bool _initDone = false;
        protected bool _recordBtnEnabled = false;
        protected bool _sensorSelected = false;

        /// <summary>
        /// The scan upper bound is exclusive; addresses 1 to 15 are probed by default.
        /// </summary>
        protected byte _lastIdx = 16;
        protected int _digsPrec = 2;
        protected int _displayIdx = 0;
        protected int _progress = 0;
        protected int _readings = 0;
        /// <summary>
        /// -1 means nothing is recording; 0 is a single recording.
        /// </summary>
        protected int _recIndex = -1;
        protected int _sensorCount = 0;
        protected int _sensors = 0;
        protected int _unitsIndex = -1;
        /// <summary>
        /// This is how many misses in a row end the sensor scan once a sensor has been found.
        /// </summary>
        protected uint _missingAddresses = 10;
        protected uint _serialNumber;
        protected uint[] _serialNums = null;

        protected float _interSensorDly = 0;

        protected string _dataPath = "";
        protected string _dropDisplayed = "";
        protected string _labelRdng1 = "";
        protected string _labelRdng2 = "";
        protected string _model = "";
        protected string _selectedAddress = "";
        protected string _tempFile = "";

        protected List<string> _viewSensorList = null;

        protected System.Threading.Thread _loadThread = null;

        protected List<byte> _selectedSensors = null;

        protected ModbusTransportBase _transport;   // Only need a Modbus transport for this device.

        private static Logger _logger = LogManager.GetLogger("*");

        public const int ONE_TIME = 0;
        public const int CONTINUOUS = 1;
    }
}
