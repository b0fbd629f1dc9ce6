using Misazo.Imaging.Capturing.VC3Api;
namespace Misazo.Imaging.Capturing
{
    /// <summary>
    /// A class representing a device error.
    /// </summary>
    public class DeviceErrorException : ImageCaptureException
    {
        /// <summary>
        /// creates this exception with the given string
        /// </summary>
        /// <param name="message">the error message</param>
        /// <param name="errorcode">the error code of the error</param>
        public DeviceErrorException(string message, uint errorcode)
            : base(message, errorcode)
        {
        }
    }
}
