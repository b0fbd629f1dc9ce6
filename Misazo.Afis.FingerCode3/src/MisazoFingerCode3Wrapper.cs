using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Misazo.Afis.FingerCode3
{
    /// <summary>
    /// Class provides access to the API functions
    /// </summary>
    class MisazoFingerCode3Wrapper
    {
        private const string DLLNAME = "MisazoFingerCode3.dll";

        #region Public functions

        /// <summary>
        /// This function is a helper to get an error message from the native DLL
        /// </summary>
        /// <param name="errorStatus"> the state of the last error</param>
        /// <returns> a pointer to a string containing the message or NULL if no error was occured in the messae list</returns>
        [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern IntPtr FC3GetErrorDescriptionA(int errorStatus);

        /// <summary>
        /// Initializes the library. Must be called before any other function of the library is used.
        /// </summary>
        /// <returns> </returns>
        [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern FC3Exception.ErrorCode FC3Initialize(string reserved);


        /// <summary>
        /// This function can free allocated memory and release the allocated components.
        /// </summary>
        /// <returns> </returns>
        [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern FC3Exception.ErrorCode FC3Uninitialize();

        /// <summary>
        /// This returns the product name and version information on the Fingercode SDK
        /// </summary>
        /// <param name="Value"></param>
        /// <param name="ValueSize">This can be a pointer to NULL if no allocated buffer exists. Then the function only returns the necessary buffersize.</param>
        /// <returns></returns>
        [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern FC3Exception.ErrorCode FC3GetVersionA(System.Text.StringBuilder Value, ref UIntPtr ValueSize);

        /// <summary>
        /// Sets the handler that receives the SDK's internal log messages.
        /// </summary>
        /// <param name="LoggingCallback">the function called for each log message</param>
        /// <returns></returns>
        [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern FC3Exception.ErrorCode FC3SetLogHandler([MarshalAs(UnmanagedType.FunctionPtr)] InternLogFunc LoggingCallback);

        /// <summary>
        /// Sets the verbosity of the SDK's internal logging via the currently set log handler.
        /// </summary>
        /// <param name="LogLevel">the new log level</param>
        /// <returns></returns>
        [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern FC3Exception.ErrorCode FC3SetLogLevel(MisazoFingerCode3.ELogLevel LogLevel);

        /// <summary>
        /// Gets the verbosity of the SDK's internal logging via the currently set log handler.
        /// </summary>
        /// <param name="LogLevel">receives the current log level</param>
        /// <returns></returns>
        [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern FC3Exception.ErrorCode FC3GetLogLevel(ref MisazoFingerCode3.ELogLevel LogLevel);


        /// <summary>
        /// Destroys a handle to the SDK.
        /// </summary>
        /// <param name="Handle">the handle to destroy</param>
        /// <returns>SUCCESS if the call was succesful. An error code otherwise</returns>
        [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern FC3Exception.ErrorCode FC3DestroyHandle(ref IntPtr Handle);


        /// <summary>
        /// Generic set property function.
        /// Note: You cannot set values of read-only properties.
        /// Current version of FC3NIST supports the following properties:
        /// (ID)FC3_PC_WITHOUT_ROTATION (type: boolean) FC3_PV_NO - rotation invariant matching is default, FC3_PV_YES - rotation ensitive matching
        /// </summary>
        /// <param name="Handle">handle to matcher or encoder </param>
        /// <param name="property">string pointer to name of the property </param>
        /// <param name="value"> string pointer to property value. </param>
        /// <returns></returns>

        [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern FC3Exception.ErrorCode FC3SetPropertyA(IntPtr Handle, string property, string value);


        /// <summary>
        /// Generic set property function.
        /// Note: You cannot set values of read-only properties.
        /// </summary>
        /// <param name="Handle">handle to matcher or encoder </param>
        /// <param name="property">string pointer to name of the property </param>
        /// <param name="value"> int pointer to property value. </param>
        /// <returns></returns>
        [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern FC3Exception.ErrorCode FC3SetPropertyLongA(IntPtr Handle, string property, int value);


        /// <summary>
        /// Generic set property function.
        /// Note: You cannot set values of read-only properties.
        /// </summary>
        /// <param name="Handle">handle to matcher or encoder </param>
        /// <param name="property">string pointer to name of the property </param>
        /// <param name="value"> double pointer to property value. </param>
        /// <returns></returns>
        [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern FC3Exception.ErrorCode FC3SetPropertyDoubleA(IntPtr Handle, string property, double value);

        /// <summary>
        /// Generic get property function.
        /// Current version of FC3NIST supports the following properties:
        /// (ID)FC3_PC_WITHOUT_ROTATION (type: boolean) FC3_PV_NO - rotation invariant matching is default, FC3_PV_YES - rotation ensitive matching
        /// If the datatype is known then using FC3GetProperty is more precise and a lot easier.
        /// </summary>
        /// <param name="Handle">Handle to matcher or encoder</param>
        /// <param name="property">The name of the property</param>
        /// <param name="value">Pointer to a buffer. If the pointer is '0' then the function did not return the value but the buffer size needed.
        /// If the data buffer is larger then the property then the buffer contains the required data. The end is filled '0'.</param>
        /// <param name="valueSize">the size of the referenced buffer.</param>
        /// <returns>SUCCESS if the call was succesful. An error code otherwise</returns>
        [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern FC3Exception.ErrorCode FC3GetPropertyA(IntPtr Handle, string property, System.Text.StringBuilder value, ref UIntPtr valueSize);

        /// <summary>
        /// Generic get property function.
        /// </summary>
        /// <param name="Handle">Handle to matcher or encoder</param>
        /// <param name="property">The name of the property</param>
        /// <param name="value">int referance target.</param>
        /// <returns>SUCCESS if the call was succesful. An error code otherwise</returns>
        [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern FC3Exception.ErrorCode FC3GetPropertyLongA(IntPtr Handle, string property, ref int value);


        /// <summary>
        /// Generic get property function.
        /// </summary>
        /// <param name="Handle">Handle to matcher or encoder</param>
        /// <param name="property">The name of the property</param>
        /// <param name="value">double reference target.</param>
        /// <returns>SUCCESS if the call was succesful. An error code otherwise</returns>
        [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern FC3Exception.ErrorCode FC3GetPropertyDoubleA(IntPtr Handle, string property, ref double value);

        /// <summary>
        /// To avoid resource leaks in this class, this function is called in the context of finalization.
        /// </summary>
        ~MisazoFingerCode3Wrapper()
        {
            GenerateException(null, FC3Uninitialize());
        }


        /// <summary>
        /// This function compares two templates with each other and calculates their score. By default rotation will be considered.
        /// </summary>

        /// <param name="Matcher">A handle to the matcher.</param>
        /// <param name="Target">A handle to a template containing an fingerimage, that must be compared with the Query template</param>
        /// <param name="Query">A handle to a template containing an fingerimage, that has to be compared with the target template.</param>
        /// <param name="Score">the result of the calculation of compairing Target and Query</param>
        /// <returns>SUCCESS if the call was succesful. An error code otherwise</returns>
        /// <remarks>In order to have high identification rates the scores should lie within the most left third of the range.<br/>
        /// Calculating the scores starting with a template of which the image was partially deleted because of the defined 
        /// border settings will lead to smaller scores.</remarks>
        [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern FC3Exception.ErrorCode FC3Match(IntPtr Matcher, IntPtr Target, IntPtr Query, ref double Score);


        /// <summary>
        /// This function generates a matcher object. This object is used when calling FC3Match functions.
        /// </summary>
        /// <param name="Matcher">A reference to a handle that must be passed to the matching function. After use the reference
        /// to the handle must be released by calling FC3DestroyHandle.</param>
        /// <returns> Succeeded, if the call was succesful. An error code otherwise. </returns>

        [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern FC3Exception.ErrorCode FC3CreateMatcher(ref IntPtr Matcher);


        /// <summary>
        /// Function to encode the extracted texture of a fingerimage into a fingercode.
        /// </summary>
        /// <param name="Encoder">Handle to an encoder object. This is created by calling FC3CreateEncoder.</param>
        /// <param name="FingerImage">A byte array containing an uncompressed image of a fingerprint. Currently following images are supported:
        /// 8 Bit per pixel grayscale images with and without palette.<br/>
        /// Images with a resolution of 500dpi (500dpi, 500dpcm) and a size of 416*416 pixels.<br/>
        /// Note: The function FC3Encode does not accept cropped images with pointer registration, but does take images
        /// with NIST, PIV or Misazo border overlay.</param>
        /// <param name="FingerImageSize">Size of the image pointed to by FingerImage Parameter in byte.</param>
        /// <param name="Template">pointer to resulting template object</param>
        /// <returns>Succeeded, if the call was succesful. An error code otherwise. </returns>
        [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern FC3Exception.ErrorCode FC3Encode(IntPtr Encoder,
            [In, MarshalAs(UnmanagedType.LPArray)]
                                            Byte[] FingerImage,
            UIntPtr FingerImageSize,
            IntPtr Template);

        /// <summary>
        /// This function registers a user defined progress call back function. The callback function will have the 
        /// percentage completed and the user defined data pointer as parameters. The user must ensure that the object 
        /// pointed to by the user defined data pointer is still in the context which is required. If the object 
        /// is disposed of b the time the call back function is called the call back can lead to memory access violations.
        /// </summary>
        /// <param name="Encoder">Handle to an encoder object. This is created by calling FC3CreateEncoder.The call back 
        ///   will be registered to this object.</param>
        /// <param name="Progress">Pointer to a variable of the type InternProgressCallBack.  </param>
        /// <param name="UserData">Pointer to a user defined object or structure. This object is passed to the
        ///   progress call back function during processing.</param>
        /// <returns>Succeeded, if the call was succesful. An error code otherwise.</returns>
        [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern FC3Exception.ErrorCode FC3EncodeSetProgressCallBack(IntPtr Encoder,
                    [MarshalAs(UnmanagedType.FunctionPtr)] InternProgressCallBack Progress,
                    IntPtr UserData);

        /// <summary>
        /// This function generates a encoder object. The object is used when calling FC3Encode or FC3Encode2.
        /// </summary>
        /// <param name="Encoder">A pointer to a handle that must be passed to the encoding function. When no opjects are referenced
        /// to the handle must be released by calling FC3DestroyHandle.</param>
        /// <returns>Succeeded, if the call was succesful. An error code otherwise.</returns>
        [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern FC3Exception.ErrorCode FC3CreateEncoder(ref IntPtr Encoder);

        /// <summary>
        /// This funktion gets the binary data of the given template.
        /// </summary>
        /// <param name="Template">template object handle</param>
        /// <param name="Data">pointer to a buffer where the resulting template shall be written into or null. If null the buffer size is 
        /// requested by value parameter DataSize.</param>
        /// <param name="DataSize">This is a pointer to Null if no buffer was reserved in Data. Then the resulting template-size is written into this field!
        /// Otherwise you need to reserve a buffer with a size eaqual or larger then the template size calculated with the method described before.</param>
        /// <returns>Succeed or an error code from enumeration FC3Exception.ErrorCode.</returns>
        [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern FC3Exception.ErrorCode FC3GetTemplateData(IntPtr Template,
            [Out, MarshalAs(UnmanagedType.LPArray)]
                                                    Byte[] Data,
                                                    ref UIntPtr DataSize);

        /// <summary>
        /// This function sets the given template with binary data. The quality of the supplied data is checked when calling a match or get property function.
        /// If the quality of the given template-data is rated bad then the internal quality value is set accordingly and the given data format is set to
        /// Format_Raw (meaning a template object does not exist for this format).
        /// </summary>
        /// <param name="Template">Template object handle</param>
        /// <param name="Data">pointer to binary template-data buffer.</param>
        /// <param name="DataSize">length of supplied data in byte</param>
        /// <param name="Format">string pointer to format-ID. supported: "ANSI378", "ANSI378VX", "Misazo", "MisazoVX", "ISO", "ISOVX", "NIST"</param>
        /// <returns>Succeed or an error code. </returns>
        [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern FC3Exception.ErrorCode FC3SetTemplateData(IntPtr Template,
            [In, MarshalAs(UnmanagedType.LPArray)]
                                                    Byte[] Data,
                                                    UIntPtr DataSize,
                                                    String Format);

        /// <summary>
        /// This function generates an empty AFIS template related to the nist standard into which a fingerimage can be put. To put a fingerimage
        /// into the template use FC3EncodeXX.
        /// </summary>
        /// <param name="Template">A pointer to a variable that points at the wanted template after finishing the call.</param>
        /// <returns>Succeed or an error code. </returns>
        [DllImport(DLLNAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern FC3Exception.ErrorCode FC3CreateTemplate(ref IntPtr Template);
        #endregion

        #region Utility functions

        /// <summary>
        /// This function generates an exception object. The exception object simply uses the error code and then creates an error description.
        /// </summary>
        /// <param name="sender">The class whose function have the type resultCode as return type.</param>
        /// <param name="errorCode">The error code added to the error description.</param>
        /// <remarks>Please see APIDOCU for more information about error codes and error desciption function.</remarks>
        public static void GenerateException(object sender, FC3Exception.ErrorCode errorCode)
        {
            if (errorCode != FC3Exception.ErrorCode.SUCCESS)
                throw new FC3Exception(errorCode, Marshal.PtrToStringAnsi(FC3GetErrorDescriptionA((int)errorCode)));
        }

        #endregion


        /// <summary>
        /// This struct defines the Windows bitmap info header.
        /// </summary>
        internal struct BITMAPINFOHEADER
        {
            public UInt32 biSize;
            public int biWidth;
            public int biHeight;
            public UInt16 biPlanes;
            public UInt16 biBitCount;
            public UInt32 biCompression;
            public UInt32 biSizeImage;
            public int biXPelsPerMeter;
            public int biYPelsPerMeter;
            public UInt32 biClrUsed;
            public UInt32 biClrImportant;
        }



        /// <summary>
        /// Converts a byte array with a dibheader to an image.
        /// </summary>
        internal static Image ImageFrom(byte[] dibBytes)
        {
            // ppm stands for pixels per meter

            //BITMAPINFOHEADER Structure
            //The BITMAPINFOHEADER structure contains information about the dimensions and color format of a device-independent bitmap (DIB).

            if (dibBytes != null && dibBytes.Length < Marshal.SizeOf(typeof(BITMAPINFOHEADER)))
            {
                return null;
            }

            GCHandle handle = GCHandle.Alloc(dibBytes, GCHandleType.Pinned);
            BITMAPINFOHEADER info = (BITMAPINFOHEADER)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(BITMAPINFOHEADER));

            bool picformat565 = true;
            Bitmap inputImage = null;

            if (info.biBitCount == 8)
            {
                try
                {
                    //biSize specifies the number of bytes required by the DIBheader
                    if ((Int64)info.biSize + 256 * 4 > dibBytes.Length)
                    {
                        handle.Free();
                        return null;
                    }

                    IntPtr iptr = handle.AddrOfPinnedObject();

                    Int64 Offset = (Int64)iptr + info.biSize;

                    inputImage = new Bitmap(info.biWidth, info.biHeight, PixelFormat.Format8bppIndexed);
                    ColorPalette pal = inputImage.Palette;
                    IntPtr colorPtr = IntPtr.Zero;

                    for (int j = 0; j < 256; j++)
                    {
                        colorPtr = new IntPtr(Offset);
                        uint rgba = (uint)Marshal.ReadInt32(colorPtr);

                        int r = (int)(rgba & 0x00FF0000) >> 0x10;
                        int g = (int)(rgba & 0x0000FF00) >> 0x08;
                        int bl = (int)(rgba & 0x000000FF);
                        pal.Entries[j] = Color.FromArgb(r, g, bl);

                        // according to the size of DWORD (4 byte)
                        Offset += 4;
                    }

                    inputImage.Palette = pal;

                    BitmapData bmpData = (inputImage).LockBits(new Rectangle(0, 0, inputImage.Width, inputImage.Height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
                    Offset -= handle.AddrOfPinnedObject().ToInt64();

                    Marshal.Copy(dibBytes, (int)Offset, bmpData.Scan0, bmpData.Stride * bmpData.Height);
                    inputImage.UnlockBits(bmpData);
                }
                catch
                {
                    // an invalid size or too short pixel data must not leave the array pinned
                    handle.Free();
                    throw;
                }
            }
            else if ((info.biBitCount == 16) && (info.biCompression == 3))
            {
                // for 16bitindexed images for example: skip over palette which comes before pixel data
                UInt64 pixel565Ptr = (UInt64)info.biClrUsed * 4 + info.biSize;

                // three masks, each read 2 * sizeof(UInt16) apart
                if (pixel565Ptr + 4 * (UInt64)Marshal.SizeOf(typeof(UInt16)) + (UInt64)Marshal.SizeOf(typeof(UInt16)) > (UInt64)dibBytes.Length)
                {
                    handle.Free();
                    return null;
                }

                IntPtr iptr = new IntPtr(handle.AddrOfPinnedObject().ToInt64() + (Int64)pixel565Ptr);

                UInt16 pixels5R = (UInt16)Marshal.ReadInt16(iptr);

                iptr = new IntPtr(iptr.ToInt64() + 2 * Marshal.SizeOf(typeof(UInt16)));
                UInt16 pixels6G = (UInt16)Marshal.ReadInt16(iptr);

                iptr = new IntPtr(iptr.ToInt64() + 2 * Marshal.SizeOf(typeof(UInt16)));
                UInt16 pixels5B = (UInt16)Marshal.ReadInt16(iptr);

                picformat565 = (pixels5R == 0xF800) &&
                               (pixels6G == 0x07E0) &&
                               (pixels5B == 0x001F);
            }

            handle.Free();

            // waehle PixelFormat

            if ((info.biPlanes != 1) || ((info.biCompression != 0) && (info.biCompression != 3)))
            {
                return null;
            }


            //wenn noch kein bild erzeugt worden ist
            if (inputImage == null)
            {

                PixelFormat pxformat = PixelFormat.Format24bppRgb;
                switch (info.biBitCount)
                {
                    case 24:
                        pxformat = PixelFormat.Format24bppRgb;
                        break;
                    case 16:
                        if (picformat565)
                            pxformat = PixelFormat.Format16bppRgb565;
                        else
                            pxformat = PixelFormat.Format16bppRgb555;
                        break;
                    default:
                        if (info.biBitCount != 32)
                            return null;
                        pxformat = PixelFormat.Format32bppRgb;
                        break;
                }

                //this creates a bitmap that is invalid for gdi after converting to an image, because the bitmap belongs to an independend
                //heap. Assigning this heap to another place in the image heap seems to destabilize the validity of the bitmap object.
                inputImage = new Bitmap(info.biWidth, info.biHeight, pxformat);

                BitmapData bmpData = inputImage.LockBits(new Rectangle(0, 0, inputImage.Width, inputImage.Height),
                                         ImageLockMode.WriteOnly, pxformat);

                //bugfix MAP-3218: the pixels follow the header, the palette and, for bitfields, the three masks
                Marshal.Copy(dibBytes, (int)(info.biSize + info.biClrUsed * 4 + (info.biCompression == 3 && info.biSize == 40 ? 12 : 0)), bmpData.Scan0, bmpData.Stride * bmpData.Height);

                inputImage.UnlockBits(bmpData);
            }

            if (info.biHeight > 0)
            {
                inputImage.RotateFlip(RotateFlipType.Rotate180FlipX);
            }

            if (inputImage != null)
                inputImage.SetResolution(info.biXPelsPerMeter * 2.54f / 100, info.biYPelsPerMeter * 2.54f / 100);

            return inputImage;
        }


        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Winapi)]
        internal delegate void InternLogFunc(MisazoFingerCode3.ELogLevel LogLevel, string Message);

        /// <summary>
        /// This call back function can be registered to an encoder object to get progress information
        /// about the encoding process.
        /// </summary>
        /// <param name="PercentCompleted">the actual progress of the encoding in percentage.</param>
        /// <param name="UserData">pointer to a user defined object or structure. This object is passed to the
        /// progress call back function during processing.</param>
        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Winapi)]
        internal delegate void InternProgressCallBack(int PercentCompleted, IntPtr UserData);

        protected static bool m_bInitialized = false;

        public static void Init()
        {
            if (!m_bInitialized)
            {
                MisazoFingerCode3Wrapper.GenerateException(null, MisazoFingerCode3Wrapper.FC3Initialize(string.Empty));
            }

            m_bInitialized = true;
        }
    }
}
