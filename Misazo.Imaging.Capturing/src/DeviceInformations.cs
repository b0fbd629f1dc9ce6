using System.Runtime.InteropServices;

namespace Misazo.Imaging.Capturing
{
    /// <summary>
    /// One camera module of a frame grabber, as AvailableDevices fills it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DeviceInformations
    {
        public DeviceIdentity DeviceID;
        public uint DeviceIndex;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string Name;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string SerialNumber;
    }

    /// <summary>
    /// Liveness information of the current frame (FrameInfoTypes.E_LIFENESS_INFO).
    /// </summary>
    public class LifenessInfo
    {
        internal LifenessInfo(int score)
        {
            Score = score;
        }

        /// <summary>
        /// 0..100; higher means more likely a live finger.
        /// </summary>
        public int Score { get; private set; }
    }

    /// <summary>
    /// Liveness information of the type FrameInfoTypes.E_LIFENESS_INFO_1.
    /// </summary>
    public class LifenessInfo_1 : LifenessInfo
    {
        internal LifenessInfo_1(int score)
            : base(score)
        {
        }
    }
}
