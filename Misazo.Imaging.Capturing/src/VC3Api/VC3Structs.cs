namespace Misazo.Imaging.Capturing.VC3Api
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// A block of native data: its size in bytes and where it starts.
    /// </summary>
    internal struct DRMVC3_DATA
    {
        public uint size;
        public IntPtr data;
    }

    /// <summary>
    /// One feature of a unit (ids: VC3APIWrapper.DRMVC3_FEATURE_*) and its value.
    /// </summary>
    internal struct DRMVC3_FEATURE
    {
        public uint id;
        public DRMVC3_DATA data;
    }

    internal struct DRMVC3_UNIT_SCHEMA
    {
        public uint id;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0xff)]
        public byte[] name;
        public uint type;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0xff)]
        public byte[] Description;
    }
}
