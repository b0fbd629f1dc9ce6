using System;

namespace Misazo.Imaging.Capturing
{
    /// <summary>
    /// Exception for problems within the DeviceManager
    /// </summary>
    public class DeviceManagerException : Exception
    {
        /// <summary>
        /// Only this assembly creates these exceptions; callers outside may only catch them.
        /// </summary>
        internal DeviceManagerException(string message)
            :base(message)
        {
        }

        internal DeviceManagerException(string message, Exception inner)
            :base(message, inner)
        {
        }

    }
}
