/*
 * Callback signatures that native code calls with the cdecl convention to report detection,
 * errors, device events, images, start, stop and warnings. Each one passes a handle, a channel
 * number and a client data pointer.
 */
namespace Misazo.Imaging.Capturing
{
    using Misazo.Imaging.Capturing.VC3Api;
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// A delegate instance handed to native code must stay referenced while it may be called, or
    /// the garbage collector can reclaim it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void CBOnDetect_VC(int nFGHandle, uint nChannelNo, int nType, IntPtr pImage, IntPtr pClientData);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void CBOnError_VC(int nFGHandle, uint nChannel, string szErrMsg, IntPtr pClientData);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void CBOnFGEvent_VC(int nFGHandle, uint nChannel, DeviceIdentity eID, uint nEventType, IntPtr pClientData);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void CBOnImage_VC(int nFGHandle, uint nChannel, IntPtr pImage, IntPtr pClientData);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void CBOnStart_VC(int nFGHandle, uint nChannel, IntPtr pClientData);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void CBOnStop_VC(int nFGHandle, uint nChannel, IntPtr pClientData);

    /// <summary>
    /// The warning text arrives through a StringBuilder, which marshals as a writable character
    /// buffer rather than an immutable string.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void CBOnWarning_VC(int nFGHandle, uint nChannel, System.Text.StringBuilder szWarningMsg, IntPtr pClientData);
}
