using System;
using System.Drawing;

namespace Misazo.Imaging.Capturing
{
    /// <summary>
    /// Base of all device events: the channel the event came from.
    /// </summary>
    public class DeviceEventBaseArgs : EventArgs
    {
        public DeviceEventBaseArgs(uint channel)
        {
            Channel = channel;
        }

        public uint Channel { get; private set; }
    }

    /// <summary>
    /// A new image from the device.
    /// </summary>
    public class ImageEventArgs : DeviceEventBaseArgs
    {
        public ImageEventArgs(uint channel, Image image)
            : base(channel)
        {
            Image = image;
        }

        public Image Image { get; private set; }
    }

    /// <summary>
    /// A finger was detected; carries the image it was detected on.
    /// </summary>
    public class DetectEventArgs : ImageEventArgs
    {
        public DetectEventArgs(uint channel, int type, Image image)
            : base(channel, image)
        {
            Type = type;
        }

        public int Type { get; private set; }
    }

    public class ErrorEventArgs : DeviceEventBaseArgs
    {
        public ErrorEventArgs(uint channel, string message)
            : base(channel)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    public class WarningEventArgs : DeviceEventBaseArgs
    {
        public WarningEventArgs(uint channel, string message)
            : base(channel)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    /// <summary>
    /// The device changed an important internal setting or its status.
    /// </summary>
    public class DeviceEventArgs : DeviceEventBaseArgs
    {
        public DeviceEventArgs(uint channel, DeviceIdentity deviceID, uint eventType)
            : base(channel)
        {
            DeviceID = deviceID;
            EventType = eventType;
        }

        public DeviceIdentity DeviceID { get; private set; }

        public uint EventType { get; private set; }
    }
}
