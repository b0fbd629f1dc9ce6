/*
 * Exposes a device's driver properties as an indexer keyed by PropertyType. Each get or set calls
 * the driver with the owning VC3Device's handle and turns a nonzero return code into a
 * DevicePropertyException with the driver's error text.
 */
namespace Misazo.Imaging.Capturing
{
    /// <summary>
    /// The device's properties, read and written by PropertyType through the driver.
    /// </summary>
    public class Property
    {
        private readonly VC3Device device;

        internal Property(VC3Device device)
        {
            this.device = device;
        }

        public int this[PropertyType type]
        {
            get
            {
                uint value = 0;
                uint rc = VC3LibHandler.GetInstance().GetFGProperty_func(device.Handle, type, ref value);
                if (rc != 0)
                    throw new DevicePropertyException(VC3Device.ErrorText(rc), rc);
                // The driver works in unsigned 32-bit values. The unchecked cast keeps the bits,
                // so a value above int.MaxValue comes back negative, and the setter's cast maps it
                // back.
                return (int)value;
            }
            set
            {
                uint rc = VC3LibHandler.GetInstance().SetFGProperty_func(device.Handle, type, (uint)value);
                if (rc != 0)
                    throw new DevicePropertyException(VC3Device.ErrorText(rc), rc);
            }
        }
    }
}
