/*
 * Bundles a device address, a register address and a scale factor; the query bases read the first
 * two when built from a definition.
 */
namespace Modbus
{
    public class ModbusRegisterDefinition
    {
        public byte DeviceAddress;
        public ushort RegisterAddress;

        public double ScaleFactor;

        public ModbusRegisterDefinition(ushort deviceAddress, ushort registerAddress, double scaleFactor)
        {
            // Only the low byte is kept: a device address of 300 becomes 44.
            DeviceAddress = (byte)deviceAddress;
            RegisterAddress = registerAddress;
            ScaleFactor = scaleFactor;
        }
    }
}
