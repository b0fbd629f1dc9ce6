using System;

namespace Misazo.Imaging.Capturing
{
    /// <summary>
    /// Base of the capturing errors; carries the driver's error code.
    /// </summary>
    public class ImageCaptureException : Exception
    {
        public ImageCaptureException(string message, uint errorcode)
            : base(message)
        {
            ErrorCode = errorcode;
        }

        public uint ErrorCode { get; private set; }
    }
}
