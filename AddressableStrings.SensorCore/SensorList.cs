using System.Collections.Generic;
using System.IO.Ports;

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
    /// Class to create sensor list.
    /// </summary>
    public class SensorList
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SensorList() { }

        // Properties.
        /// <summary>
        /// Property to get/set the number of sensors.  Get will recalculate the number.
        /// </summary>
        public int NumberOfSensors
        { get { return _numberOfSensors = CountSensors(_sensorArrayBoolean); }
          // The setter's value is overwritten on the next read, because the getter always recounts
          // from the boolean array.
          set { _numberOfSensors = value; } }
        /// <summary>
        /// Property to get/set the sensor array of boolean.
        /// </summary>
        public bool[] SensorArrayBoolean
        { get { return _sensorArrayBoolean; }
          // The counting code reads indices 1 to 255, so an assigned array shorter than 256
          // elements throws IndexOutOfRangeException on the next count.
          set { _sensorArrayBoolean = value; } }
        /// <summary>
        /// Property to get/set the sensor list of strings.  Get will recalculate the list.
        /// </summary>
        public List<string> SensorListString
        { get { return _sensorList = CreateSensorList(_sensorArrayBoolean); }
          // A list assigned here is replaced on the next read, because the getter always rebuilds
          // it from the boolean array.
          set { _sensorList = value; } }

        // Calculate the list and number of sensors.
        private static int CountSensors(bool[] arrayBools)
        {
            int sensorCount = 0;
            // Index 0 is skipped, so only addresses 1 to 255 are counted.
            for (int i = 1; i < 256; i++)
            {
                if (arrayBools[i]) sensorCount++;
            }
            return sensorCount;
        }
        private static List<string> CreateSensorList(bool[] arrayBools)
        {
            List<string> sList = new List<string>();
            // Addresses start at 1; a true value at index 0 never appears in the list.
            for (int i = 1; i < 256; i++)
            {
                if (arrayBools[i]) sList.Add(i.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            // "ALL" is always appended, even when no sensor is present, so the list is never
            // empty.
            sList.Add("ALL");
            return sList;
        }

        // Fields.
        private int  _numberOfSensors =          0;
        /// <summary>
        /// 256 entries let a byte address index the array directly.
        /// </summary>
        private bool[] _sensorArrayBoolean = new bool[256];
        private List<string> _sensorList = new List<string>();
    }
}
