using System;

namespace Misazo.Imaging.Capturing
{
    /// <summary>
    /// Hands out the devices the capture driver can load.
    /// </summary>
    public static class DeviceManager
    {
        /// <summary>
        /// Loads the frame grabber of the given identity; an identity the driver can't load raises
        /// DeviceManagerException.
        /// </summary>
        public static Device GetDevice(DeviceIdentity identity)
        {
            VC3LibHandler lib;
            try
            {
                lib = VC3LibHandler.GetInstance();
            }
            catch (Exception ex)
            {
                throw new DeviceManagerException("The capture driver could not be loaded: " + ex.Message, ex);
            }
            int handle = 0;
            uint rc = lib.LoadFG_func((uint)identity, ref handle);
            if (rc != 0)
                throw new DeviceManagerException(string.Format("{0} could not be loaded: {1}", identity, VC3Device.ErrorText(rc)));
            return new VC3Device(identity, handle);
        }
    }
}
