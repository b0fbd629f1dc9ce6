/*
 * Declares kernel32 entry points to load a native library at run time, find an exported function
 * by name, and release the library.
 */
using System;
using System.Runtime.InteropServices;

namespace Misazo.Imaging.Capturing
{
    internal static class Win32
    {
        [DllImport("kernel32.dll")]
        public static extern IntPtr LoadLibrary(string dllToLoad);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        [DllImport("kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hModule);
    }
}
