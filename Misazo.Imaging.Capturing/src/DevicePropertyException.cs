/*
 * Error type for failures while using device properties; it carries the message and numeric error
 * code.
 */
namespace Misazo.Imaging.Capturing
{
    internal class DevicePropertyException : DeviceErrorException
    {
        internal DevicePropertyException(string message, uint errorcode)
            : base(message, errorcode)
        {
        }
    }
}
