/*
 * Interop types mirroring native VC3 structures, and the event callback signatures that use them.
 * The structs have no layout attribute, so C# lays them out sequentially in declaration order, and
 * that order must match the native field order.
 */
namespace Misazo.Imaging.Capturing.VC3Api
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Unlike the same-named delegate in the parent namespace, this one has no calling-convention
    /// attribute and uses the platform default.
    /// </summary>
    internal delegate void CBOnDetect_VC(int nFGHandle, uint nChannelNo, int nType, IntPtr pImage, IntPtr pClientData);

    /// <summary>
    /// With default alignment, data_type at offset 0 is padded to 4 bytes, so bio_type is at 4,
    /// index is at 8, and the struct is 12 bytes.
    /// </summary>
    internal struct DRMVC3_BIOMETRIC_DATA_HEADER
    {
        public byte data_type;
        public uint bio_type;
        public uint index;
    }

    internal struct DRMVC3_FEATURE_SCHEMA
    {
        public uint id;
        /// <summary>
        /// ByValArray with SizeConst 0xff marshals as a 255-byte buffer inline in the struct, not
        /// as a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=0xff)]
        public byte[] name;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=0xff)]
        public byte[] Description;
        public uint limiting_conditions_type;
        public uint Condition_ElementSize;
        public uint Condition_NumOfElements;
        public IntPtr limiting_conditions;
    }

    internal enum ModuleSpec
    {
        Version1 = 0x101,
        Version2 = 0x201
    }

    internal struct DRMVC3_BIOMETRIC_DATA
    {
        public DRMVC3_BIOMETRIC_DATA_HEADER header;
        public DRMVC3_DATA data;
    }

    internal struct DRMVC3_IMAGE
    {
        public DRMVC3_IMAGE_HEADER header;
        public DRMVC3_DATA data;
    }

    internal struct DRMVC3_IMAGE_HEADER
    {
        public uint width;
        public uint height;
        public uint bpr;
        /// <summary>
        /// A one-byte field between uint fields gets 3 padding bytes, so xres lands at offset 16,
        /// yres at 20, and the struct is 24 bytes.
        /// </summary>
        public byte bits;
        public uint xres;
        public uint yres;
    }

    internal struct DRMVC3_MODULE_SCHEMA
    {
        public uint id;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0xff)]
        public byte[] name;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr path;
        public ushort InterfaceVersion;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0xff)]
        public byte[] SoftwareVersion;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0xff)]
        public byte[] VendorInfo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0xff)]
        public byte[] Description;
    }

    internal struct DRMVC3_PAYLOAD_DATA
    {
        public uint type;
        public DRMVC3_DATA data;
    }

    /// <summary>
    /// module is passed by reference, while the biometric and payload data arrive as raw pointers.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate uint DrmVC3_CaptureEventHandler(ref DRMVC3_MODULE_SCHEMA module, uint unit_handle, uint EventType, IntPtr bio_data, IntPtr payload_data, IntPtr AppNotifyCallbackCtx);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate uint DrmVC3_EventHandler(DRMVC3_MODULE_SCHEMA module_schema, DRMVC3_UNIT_SCHEMA unit_schema, uint EventType, IntPtr AppNotifyCallbackCtx);



}
