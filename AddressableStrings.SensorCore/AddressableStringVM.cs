using System;

using TransportReadWrite;
using TransportReadWrite.Models;
using SensorParameters = AddressableStrings.Utils.SensorParameters;

namespace AddressableStrings.SensorCore
{
    /// <summary>
    /// View model of a string of addressable drops on one serial port; the model that
    /// ReadMetaData read picks how a drop's reading is decoded.
    /// </summary>
    public class AddressableStringVM : SensorStringVM
    {
        public AddressableStringVM(string portName) : base(portName)
        {
        }

        /// <summary>
        /// Triggers a sample, then reads it from the registers of the model in ModelNum. Another
        /// model throws NotSupportedException.
        /// </summary>
        public override Reading GetSensorReading(Address address)
        {
            TriggerReading(address.Sensor, 1);
            ReadingDataResponse resp;
            ushort register;
            switch (ModelNum)
            {
                case Constants.STR_MEMS_TYPE:
                    resp = new ReadingDataResponse(new MemsReading(address.Sensor));
                    register = Constants.MEMS_A_AXIS;
                    break;
                case Constants.STR_VW_TYPE:
                    resp = new ReadingDataResponse(new VibWireReading(address.Sensor));
                    register = Constants.VW_FREQUENCY;
                    break;
                case Constants.STR_THERM_TYPE:
                    resp = new ReadingDataResponse(new ThermReading(address.Sensor, new SensorParameters()));
                    register = Constants.THERM_RESISTANCE;
                    break;
                default:
                    throw new NotSupportedException(string.Format("No reading for model '{0}'", ModelNum));
            }

            _transport.SendAndReceive(new CommonDataQuery(address.Sensor, register, resp.SensorReadings.RegisterCount), resp, 3, 300);
            return resp.SensorReadings;
        }

        /// <summary>
        /// Moves the drop to newAddr by writing its drop address register.
        /// </summary>
        public override void SetDeviceAddress(Address address, ushort newAddr)
        {
            _transport.WriteSingleRegister(address.Sensor, Constants.DROP_ADDR, newAddr);
        }
    }
}
