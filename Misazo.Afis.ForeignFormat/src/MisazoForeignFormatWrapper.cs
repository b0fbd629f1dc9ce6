/*
 * Declares the entry points of the native foreign format library and turns their status codes into
 * exceptions. Every function except DFFGetErrorDescriptionA returns a DFFException.ErrorCode,
 * which callers hand to GenerateException; it throws for anything but SUCCESS, using the text the
 * library gives for that code. DFFCreateFormatForeign fills a handle that the import, export and
 * property calls take and that DFFDestroyHandle receives by ref. Init runs DFFInitialize at most
 * once per process, tracked by a static flag.
 */
namespace Misazo.Afis.ForeignFormat
{
  using System;
  using System.Runtime.InteropServices;
  using System.Text;

  /// <summary>Class provides access to the API functions of the native foreign format library</summary>
  internal class MisazoForeignFormatWrapper
  {
    /// <summary>
    /// Every declaration binds to this one file name, so the library name is changed in one place
    /// only.
    /// </summary>
    private const string DLLNAME = "MisazoForeignFormat.dll";

    /// <summary>
    /// Returns a pointer to ANSI text, which GenerateException reads with Marshal.PtrToStringAnsi;
    /// nothing here frees that pointer.
    /// </summary>
    [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public static extern IntPtr DFFGetErrorDescriptionA(int errorStatus);

    [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public static extern DFFException.ErrorCode DFFInitialize(string reserved);

    /// <summary>
    /// The StringBuilder is the output buffer, and its size is passed by ref as a pointer-sized
    /// unsigned value, so the native side can write a size back on both 32- and 64-bit processes.
    /// </summary>
    [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public static extern DFFException.ErrorCode DFFGetVersionA(StringBuilder Value, ref UIntPtr ValueSize);

    [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public static extern DFFException.ErrorCode DFFCreateFormatForeign(ref IntPtr Handle);

    [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public static extern DFFException.ErrorCode DFFDestroyHandle(ref IntPtr Handle);

    /// <summary>
    /// Input goes in as a byte array with its length. Output lands in the caller's Data array,
    /// whose capacity travels in DataSize by ref so the library can report a size back.
    /// </summary>
    [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public static extern DFFException.ErrorCode DFFImport(IntPtr Handle, [In, MarshalAs(UnmanagedType.LPArray)] byte[] Foreign, UIntPtr ForeignSize,
                                                          [Out, MarshalAs(UnmanagedType.LPArray)] byte[] Data, ref UIntPtr DataSize);

    [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public static extern DFFException.ErrorCode DFFExport(IntPtr Handle, [In, MarshalAs(UnmanagedType.LPArray)] byte[] Misazo, UIntPtr MisazoSize,
                                                          [Out, MarshalAs(UnmanagedType.LPArray)] byte[] Data, ref UIntPtr DataSize);

    [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public static extern DFFException.ErrorCode DFFGetPropertyA(IntPtr Handle, string property, StringBuilder value, ref UIntPtr valueSize);

    [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public static extern DFFException.ErrorCode DFFSetPropertyA(IntPtr Handle, string property, string value);

    [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public static extern DFFException.ErrorCode DFFGetPropertyDoubleA(IntPtr Handle, string property, ref double value);

    [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public static extern DFFException.ErrorCode DFFSetPropertyDoubleA(IntPtr Handle, string property, double value);

    /// <summary>
    /// The Long functions take a C# int, so the values are 32-bit whatever the process bitness.
    /// </summary>
    [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public static extern DFFException.ErrorCode DFFGetPropertyLongA(IntPtr Handle, string property, ref int value);

    [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public static extern DFFException.ErrorCode DFFSetPropertyLongA(IntPtr Handle, string property, int value);

    /// <summary>Throws a DFFException with the native error text for any code but SUCCESS.</summary>
    public static void GenerateException(object sender, DFFException.ErrorCode errorCode)
    {
      // A SUCCESS result passes through silently; any other code raises a DFFException that
      // carries both the code and the library's description of it.
      if (errorCode != DFFException.ErrorCode.SUCCESS)
        throw new DFFException(errorCode, Marshal.PtrToStringAnsi(DFFGetErrorDescriptionA((int) errorCode)));
    }

    protected static bool m_bInitialized = false;

    public static void Init()
    {
      // After the first successful call this skips DFFInitialize. If DFFInitialize fails,
      // GenerateException throws before the flag is set, so the next Init tries again.
      if (!m_bInitialized)
        GenerateException(null, DFFInitialize(string.Empty));
      m_bInitialized = true;
    }
  }
}
