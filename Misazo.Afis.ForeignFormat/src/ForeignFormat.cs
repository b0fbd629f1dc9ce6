namespace Misazo.Afis.ForeignFormat
{
  using System;
  using System.Text;

  /// <summary>Exception class of the Foreign SDK</summary>
  [Serializable()]
  public class DFFException : Exception
  {
    /// <summary>Error code of the Foreign SDK</summary>
    public enum ErrorCode
    {
      /// <summary>Function OK.</summary>
      SUCCESS = 0,
      /// <summary>Object was already initialized.</summary>
      ERROR_INITIALIZED = -1,
      /// <summary>Object needs to be initialized first.</summary>
      ERROR_NOT_INITIALIZED = -2,
      /// <summary>No valid licence could be found.</summary>
      ERROR_NO_LICENCE = -3,
      /// <summary>Callback funtion CBOnEnd is not set, but needed.</summary>
      ERROR_NO_CB_ONEND = -4,
      /// <summary>Callback funtion CB_OnError is not set, but needed.</summary>
      ERROR_NO_CB_ONERROR = -5,
      /// <summary>Logging could not be initialized.</summary>
      ERROR_CODING_LOGGED = -6,
      /// <summary>Invalid pointer to bitmap data (data pointer is NULL).</summary>
      ERROR_BITMAP_PTR = -10,
      /// <summary>"Unexpected image file header. Only uncompressed bitmaps supported.</summary>
      ERROR_BITMAP_COMPRESSION = -31,
      /// <summary>Nonstandard BITMAP image header size or content (not 40 bytes).</summary>
      ERROR_BITMAP_HEADERSIZE = -32,
      /// <summary>Unexpected image file header. Expected: 'BM'.</summary>
      ERROR_BITMAP_UNEXPECTED_FILEHEADER = -36,
      /// <summary>Number of planes in image data is invalid (not 1).</summary>
      ERROR_BITMAP_PLANE = -11,
      /// <summary>Bit count per pixel is invalid /not 8).</summary>
      ERROR_BITMAP_BITCOUNT = -12,
      /// <summary>Horizontal or vertical resolution of image data are insufficient (less than 250 dpi).</summary>
      ERROR_BITMAP_PELS = -13,
      /// <summary>Image width or image height are insufficient (less than a certain minimum).</summary>
      ERROR_BITMAP_DIMENSION = -14,
      /// <summary>Image is blank (no finger detected).</summary>
      ERROR_BITMAP_NO_FINGER = -15,
      /// <summary>Encoded format contains insufficient minutiae.</summary>
      ERROR_INSUFFICIENT_MINUTIAE = -16,
      /// <summary>An unspecified error or warning occured. For future extensions.</summary>
      ERROR_UNSPECIFIED_WARNING = -17,
      /// <summary>Image file is corrupt.</summary>
      ERROR_BITMAP_CONTENT = -18,
      /// <summary>Invalid pointer to template data (data pointer is NULL).</summary>
      ERROR_TEMPLATE_PTR = -20,
      /// <summary>Template size is too small for new template.</summary>
      ERROR_TEMPLATE_SIZE = -21,
      /// <summary>Invalid pointer to buffer for template data (buffer pointer is NULL).</summary>
      ERROR_TEMPLATE_PTRPTR = -22,
      /// <summary>Invalid pointer to template buffer (buffer pointer is NULL).</summary>
      ERROR_TEMPLATE_PTR_NULL = -23,
      /// <summary>Invalid pointer to parameter (parameter pointer is NULL).</summary>
      ERROR_PARAM_PTR_NULL = -23,
      /// <summary>Invalid pointer to template size.</summary>
      ERROR_TEMPLATE_SIZE_PTR = -24,
      /// <summary>Template1 not accepted by matcher.</summary>
      ERROR_TEMPLATE1_BAD = -25,
      /// <summary>Template2 not accepted by matcher.</summary>
      ERROR_TEMPLATE2_BAD = -26,
      /// <summary>Invalid matching parameters (rotations range).</summary>
      ERROR_ROTATIONS_RANGE = -27,
      /// <summary>Erroneous initialization of 1:1 matcher.</summary>
      ERROR_MATCHER_INIT = -28,
      /// <summary>Erroneous matching parameters.</summary>
      ERROR_MATCHER_PARAMS = -29,
      /// <summary>An error in the OnProgress callback.</summary>
      ERROR_IN_CB_FUNCTION = -30,
      /// <summary>The format is supported, but currently not implemented.</summary>
      ERROR_FORMAT_NOTSUPPORTED = -33,
      /// <summary>The format is from a newer version of the SDK and cannot be imported.</summary>
      ERROR_FORMAT_IS_TOO_NEW = -34,
      /// <summary>A parameter is out of range.</summary>
      ERROR_PARAM_OUT_OF_RANGE = -35,
      /// <summary>A required XML parameter value is missing.</summary>
      ERROR_PARAM_IS_MISSING = -37,
      /// <summary>The ByteCode of the format is corrupt.</summary>
      ERROR_CORRUPT_BYTECODE = -38,
      /// <summary>The ByteCode of the format is corrupt.</summary>
      [Obsolete("use ERROR_CORRUPT_BYTECODE insteed.")]
      ERROR_CURRUPT_BYTECODE = -38,
      /// <summary>The data of the format are corrupt.</summary>
      ERROR_CORRUPT_DATA = -39,
      /// <summary>The data of the format are corrupt.</summary>
      [Obsolete("use ERROR_CORRUPT_DATA insteed.")]
      ERROR_CURRUPT_DATA = -39,
      /// <summary>Unexpected signature found in XML.</summary>
      ERROR_UNEXPECTED_SIGNATURE = -40,
      /// <summary>Several values of OwnerId/FormatType are defining different complex parameters.</summary>
      ERROR_PARAM_DIFFERES_IN_VALUES = -41,
      /// <summary>No valid handle.</summary>
      ERROR_NO_HANDLE = -42,
      /// <summary>The handle is invalid.</summary>
      ERROR_INVALID_HANDLE = -43,
      /// <summary>Invalid parameter.</summary>
      ERROR_INVALID_PARAMETER = -44,
      /// <summary>Invalid parameter.</summary>
      [Obsolete("use ERROR_INVALID_PARAMETER insteed.")]
      ERROR_PARAM_INVALID = -44,
      /// <summary>The option would produce an invalid object.</summary>
      ERROR_INVALID_OPTIONS_SETTING = -45,
      /// <summary>A repeatedly used value conflicts.</summary>
      ERROR_PARAM_VALUE_DUPLICATE = -46,
      /// <summary>The parameter is read only.</summary>
      ERROR_PARAM_IS_READONLY = -47,
      /// <summary>The parameter is write only.</summary>
      ERROR_PARAM_IS_WRITEONLY = -48,
      /// <summary>Throng an error was firing an unhandled exception. Logging the calls is not possible.</summary>
      ERROR_LOGGING = -49,
      /// <summary>Operation not possible, object is in wrong state (e.g. setting parameters after export or destroy).</summary>
      ERROR_INVALID_STATE = -50,
      /// <summary>Empty handle signals end of input.</summary>
      ERROR_EMPTY_HANDLE = -51,
      /// <summary>The device unexpectedly lost connection with the PC).</summary>
      ERROR_DEVICE_DISCONNECTED = -60,
      /// <summary>The X-ray scanner is already open and therefore its capturing is not accessible.</summary>
      ERROR_DEVICE_OPEN_FAIL = -61,
      /// <summary>An unspecified error occured.</summary>
      ERROR_UNSPECIFIED_INTERNAL = -100,
      /// <summary>Unexpected internal error, please contact Misazo.</summary>
      ERROR_INTERNAL = -101,
      /// <summary>Out of memory.</summary>
      ERROR_OUT_OF_MEMORY = -102,
      /// <summary>The function or parameter value is currently not supported.</summary>
      ERROR_UNSUPPORTED_FEATURE = -103,
      /// <summary>A fatal error is encountered. Application should terminate as soon as possible.</summary>
      FATAL_ERROR_TERMINATION_NECESSARY = -104,
      /// <summary>System function failed.</summary>
      ERROR_FROM_SYSTEM_FUNCTION = -105,
      /// <summary>The function or parameter value is not implemented.</summary>
      ERROR_NOT_IMPLEMENTED = -106,
      /// <summary>Failed to open image file.</summary>
      ERROR_FILE_OPEN_FAIL = -200,
      /// <summary>End of file reached too early.</summary>
      ERROR_UNEXPECTED_EOF = -201,
      /// <summary>Cannot write to file.</summary>
      ERROR_WRITE_FAIL = -202,
      /// <summary>Cannot read from file.</summary>
      ERROR_READ_FAIL = -203,
      /// <summary>Accessing the image failed.</summary>
      ERROR_IO = -204,
      /// <summary>Invalid pointer to filename (filename pointer is NULL).</summary>
      ERROR_PATH_PTR_NULL = -205,
      /// <summary>Unknown configuration parameter.</summary>
      ERROR_UNKNOWN_PARAMETER = -206,
      /// <summary>Unknown configuration parameter.</summary>
      [Obsolete("use ERROR_UNKNOWN_PARAMETER insteed.")]
      ERROR_PARAM_IS_UNKNOWN = -206,
      /// <summary>Unknown format codec is requested.</summary>
      ERROR_UNKNOWN_CODEC = -207,
      /// <summary>A parameter value is missing.</summary>
      ERROR_VALUE_EXPECTED = -208,
      /// <summary>A parameter value is wrong.</summary>
      ERROR_VALUE_WRONG = -209,
      /// <summary>BMP file has no signature or invalid signature</summary>
      ERROR_BMP_NO_SIGNATURE = -210,
      /// <summary>Error in BMP codec.</summary>
      ERROR_BMP_FAILURE = -211,
      /// <summary>JPEG file has no signature or invalid signature</summary>
      ERROR_JPEG_NO_SIGNATURE = -220,
      /// <summary>Error in JPEG codec.</summary>
      ERROR_JPEG_FAILURE = -221,
      /// <summary>JPEG file has the wrong colorspace.</summary>
      ERROR_JPEG_WRONG_COLORSPACE = -222,
      /// <summary>JPEG-Quality out of range.</summary>
      ERROR_JPEG_QUALITY_OUTOFRANGE = -223,
      /// <summary>JPEG-Smoothing out of range.</summary>
      ERROR_JPEG_SMOOTHING_OUTOFRANGE = -224,
      /// <summary>PNG file has no signature or invalid signature</summary>
      ERROR_PNG_NO_SIGNATURE = -230,
      /// <summary>Error in PNG codec.</summary>
      ERROR_PNG_FAILURE = -231,
      /// <summary>TIFF file has no signature or invalid signature</summary>
      ERROR_TIFF_NO_SIGNATURE = -240,
      /// <summary>Error in TIFF codec (file format error or failure in OS routines).</summary>
      ERROR_TIFF_FAILURE = -241,
      /// <summary>TIFF file has the wrong colorspace.</summary>
      ERROR_TIFF_WRONG_COLORSPACE = -242,
      /// <summary>TIFF-Quality out of range.</summary>
      ERROR_TIFF_QUALITY_OUTOFRANGE = -243,
      /// <summary>TIFF-Predictor out of range.</summary>
      ERROR_TIFF_PREDICTOR_OUTOFRANGE = -244,
      /// <summary>Unknown TIFF-Compressmode.</summary>
      ERROR_TIFF_COMPRESSMODE_UNKNOWN = -245,
      /// <summary>WSQ Codec not available.</summary>
      ERROR_WSQ_NO_CODEC = -250,
      /// <summary>Error in WSQ codec.</summary>
      ERROR_WSQ_FAILURE = -251,
      /// <summary>WSQ file has wrong WSQ version number.</summary>
      ERROR_WSQ_WRONG_VERSION = -252,
      /// <summary>WSQ file has wrong colorspace.</summary>
      ERROR_WSQ_GRAYSCALE_ONLY = -253,
      /// <summary>WSQ compression ratio out of range.</summary>
      ERROR_WSQ_RATIO_OUTOFRANGE = -254,
      /// <summary>Corrupt wsq data.</summary>
      ERROR_WSQ_CURRUPT_DATA = -255,
      /// <summary>Lura Codec not available.</summary>
      ERROR_LURA_NO_CODEC = -260,
      /// <summary>LURA file has no signature or invalid signature</summary>
      ERROR_LURA_NO_SIGNATURE = -261,
      /// <summary>Error in LURA codec.</summary>
      ERROR_LURA_FAILURE = -262,
      /// <summary>LURA file has the wrong colorspace.</summary>
      ERROR_LURA_WRONG_COLORSPACE = -263,
      /// <summary>JPEG2000 Codec not supported.</summary>
      [Obsolete()]
      ERROR_JPEG2000_UNSUPORTED = -270,
      /// <summary>JPEG2000 file has no signature or invalid signature</summary>
      [Obsolete()]
      ERROR_JPEG2000_NO_SIGNATURE = -271,
      /// <summary>Error in JPEG2000 codec.</summary>
      [Obsolete()]
      ERROR_JPEG2000_FAILURE = -272,
      /// <summary>JPEG2000 parameter is invalid.</summary>
      [Obsolete()]
      ERROR_JPEG2000_PARAMETER = -273,
      /// <summary>JPEG2000 colorspace unsupported.</summary>
      [Obsolete()]
      ERROR_JPEG2000_WRONG_COLORSPACE = -274,
      /// <summary>ByteCode of the format has not the correct rightToLeft bit setting.</summary>
      ERROR_ONCARDMATCHING_NOT_A_FINGER_BIT = -301,
      /// <summary>ByteCode of the format doesn't specify an OwnerId to identify the owner of the format</summary>
      ERROR_ONCARDMATCHING_FORMAT_OWNER_MISSING = -302,
      /// <summary>ByteCode of the format doesn't specify an FormatType to identify the type of the format</summary>
      ERROR_ONCARDMATCHING_FORMAT_TYPE_MISSING = -303,
      /// <summary>OwnerId, FormatType or TypeId of the format was not found or couldn't identify the format.</summary>
      ERROR_ONCARDMATCHING_OID_MISSING = -304,
      /// <summary>OwnerId or FormatType or TypeId are specified, but unknown.</summary>
      ERROR_ONCARDMATCHING_OID_UNKNOWN = -305,
      /// <summary>Format is not supported.</summary>
      ERROR_ONCARDMATCHING_FORMAT_IS_NOT_SUPPORTED = -306,
      /// <summary>Format specify an BaseTag which is not specified or supported.</summary>
      ERROR_ONCARDMATCHING_TAG_UNKNOWN = -307,
      /// <summary>The image is not a color.</summary>
      ERROR_BLUEBOX_NO_COLORIMAGE = -401,
      /// <summary>The template file specifying the template positions could not be opened. An XSL-T Style-sheet or a name of a template file is expected.</summary>
      ERROR_BLUEBOX_TEMPLATE_OPEN_FAIL = -402,
      /// <summary>The source image is empty.</summary>
      ERROR_BLUEBOX_SOURCE_IMAGE_EMPTY = -403,
      /// <summary>The document image is empty.</summary>
      ERROR_BLUEBOX_DOCUMENT_IMAGE_EMPTY = -404,
      /// <summary>The template mask image is empty. If no template mask is needed remove the related modules from the template file.</summary>
      ERROR_BLUEBOX_MASK_IMAGE_EMPTY = -405,
      /// <summary>The template alpha image is empty.</summary>
      ERROR_BLUEBOX_ALPHA_IMAGE_EMPTY = -406,
      /// <summary>The source and document image are different sizes.</summary>
      ERROR_BLUEBOX_IMAGE_DIMENSIONS_DIFFERENT = -407,
      /// <summary>The source image is too small to be inserted at the specified offset.</summary>
      ERROR_BLUEBOX_INSERTION_COORDINATES_OUTOFRANGE = -408,
      /// <summary>The source image does not match enough of the template.</summary>
      ERROR_BLUEBOX_TEMPLATE_MATCH_FAIL = -409,
      /// <summary>Masking failed to locate the document.</summary>
      ERROR_BLUEBOX_MASK_FAIL = -410,
      /// <summary>An internal error occurred in the Canon DSDK</summary>
      CDSDK_ERROR_INTERNAL = -420,
      /// <summary>A parameter of Canon Dsdk was invalid</summary>
      CDSDK_INVALID_PARAMETER = -421,
      /// <summary>Wasn't possible to free alloced memory of Canon Dsdk</summary>
      CDSDK_MEM_FREE_FAILED = -422,
      /// <summary>Wasn't possible to alloc needed memory of Canon Dsdk</summary>
      CDSDK_MEM_ALLOC_FAILED = -423,
      /// <summary>Can't do the operation while SDK isn't initialized</summary>
      CDSDK_NOT_INITIALIZED = -424,
      /// <summary>Can't do the operation while the camera isn't opened</summary>
      CDSDK_CAMERA_NOT_OPEN = -425,
      /// <summary>Can't do the operation while the camera is already opened</summary>
      CDSDK_CAMERA_OPEN = -426,
      /// <summary>Camera couldn't be found</summary>
      CDSDK_CAMERA_NOT_FOUND = -427,
      /// <summary>This camera is unsupported</summary>
      CDSDK_CAMERA_NOT_SUPPORTED = -428,
      /// <summary>Camera doesn't support viewfinder</summary>
      CDSDK_VIEWFINDER_NOT_SUPPORTED = -429,
      /// <summary>Can't do the operation while viewfinder isn't opened</summary>
      CDSDK_VIEWFINDER_NOT_OPEN = -430,
      /// <summary>Camera couldn't be relased</summary>
      CDSDK_CAMERA_NOT_RELEASED = -431,
      /// <summary>Camera release was cancelled</summary>
      CDSDK_CAMERA_RELEASE_CANCELLED = -432,
      /// <summary>Canon Dsdk installation is invalid</summary>
      CDSDK_UNSUPPORTED_DATA_FORMAT = -433,
      /// <summary>No valid image in camera buffer</summary>
      CDSDK_NO_VAILID_IMAGE_IN_BUFFER = -434,
      /// <summary>Invalid property for capture</summary>
      CDSDK_PROPERTY_NOT_SUPPORTED = -435,
      /// <summary>SDK still initialized</summary>
      CDSDK_INITIALIZED = -436,
      /// <summary>Unknown command in advanced image processing occurred.</summary>
      ERROR_ADVANCEDIMAGING_COMMAND_UNKNOWN = -501,
      /// <summary>Unknown source or destination image occurred in a step of the advanced image processing script.</summary>
      ERROR_ADVANCEDIMAGING_IMAGE_UNKNOWN = -502,
      /// <summary>Invalid parameters in the advanced image processing script occurred.</summary>
      ERROR_ADVANCEDIMAGING_PARAMETERS = -503,
      /// <summary>Error in the processing of the advanced image processing script happended.</summary>
      ERROR_ADVANCEDIMAGING_PROCESSING = -504,
      /// <summary>The advanced image processing script could not be read</summary>
      ERROR_ADVANCEDIMAGING_READSCRIPT = -505,
      /// <summary>The script has an invalid format.</summary>
      ERROR_ADVANCEDIMAGING_SCRIPTCONTENT = -506,
      /// <summary>The calibration data could not be created.</summary>
      ERROR_CALIBRATE_FAILED_TO_GENERATE = -600,
      /// <summary>The device authorization code is wrong.</summary>
      ERROR_DEVICE_AUTHORIZATION_CODE = -601,
      /// <summary>Invalid pointer.</summary>
      ERROR_BAD_POINTER = -701,
      /// <summary>Size parameter is too small.</summary>
      ERROR_SIZE_TOO_SMALL = -702,
      /// <summary>Invalid Latent finger position.</summary>
      ERROR_BAD_FINGER_NUMBER = -703,
      /// <summary>Wronmg pointer cast.</summary>
      ERROR_BAD_CAST = -704,
      /// <summary>Pointer not aligned to 4-Byte boundary</summary>
      ERROR_BAD_POINTER_ALIGN4 = -705,
      /// <summary>Pointer not aligned to 8-Byte boundary</summary>
      ERROR_BAD_POINTER_ALIGN8 = -706,
      /// <summary>Pointer not aligned to 16-Byte boundary</summary>
      ERROR_BAD_POINTER_ALIGN16 = -707,
      /// <summary>Pointer not aligned to 32-Byte boundary</summary>
      ERROR_BAD_POINTER_ALIGN32 = -708,
      /// <summary>Latent finger position is already set.</summary>
      ERROR_LATENT_FINGERPOSITION_ALREADY_SET = -710,
      /// <summary>Latent finger position is not set.</summary>
      ERROR_LATENT_FINGERPOSITION_NOT_FOUND = -711,
      /// <summary>Minutia management entry for the given printcell id is not available.</summary>
      ERROR_NO_ENTRY_FOR_GIVEN_CELL = -720,
      /// <summary>Internal exception: std::exception</summary>
      ERROR_STD_EXCEPTION = -721,
      /// <summary>Internal exception: ...)</summary>
      ERROR_UNKNOWN_EXCEPTION = -722,
      /// <summary>No latent finger given for latent matching.</summary>
      ERROR_NO_LATENT_FINGER_GIVEN_FOR_LATENT_MATCHING = -723,
      /// <summary>The license bank does not contain the specified license file.</summary>
      ERROR_NO_LICENCE_INSTALLED = -724,
      /// <summary>Function was called at wrong program flow.</summary>
      ERROR_VERSION = -725,
      /// <summary>Fingerprint too small (finger ratio too small).</summary>
      ERROR_LD_FINGERPRINT_TOO_SMALL = -768,
      /// <summary>No Fingerprint in LowerArea.</summary>
      ERROR_LD_NO_FINGERPRINT_IN_LOWER_AREA = -769,
      /// <summary>Finger placed skewly.</summary>
      ERROR_LD_FINGER_PLACED_SKEWLY = -770,
      /// <summary>VideoFrameInfo.ID not in [0..7].</summary>
      ERROR_LD_VIDEO_FRAME_INFO_ID_INVALID = -798,
      /// <summary>Illumination too high.</summary>
      ERROR_LD_ILLUMINATION_TOO_HIGH = -799,
      /// <summary>Translational capture</summary>
      ERROR_ROLLED_SHIFTED = -801,
      /// <summary>Rolling too fast.</summary>
      ERROR_ROLLED_TOO_FAST = -802,
      /// <summary>Finger rolled back to the nail.</summary>
      ERROR_ROLLED_BACKROLL = -803,
      /// <summary>Rotational capture.</summary>
      ERROR_ROLLED_ROTATED = -804,
      /// <summary>Image smaller than 350x350 pixels.</summary>
      ERROR_ROLLED_SIZE_TOO_SMALL = -805,
    }
    /// <summary>constructor</summary>
    /// <param name="errorCode">Error code of the Foreign SDK</param>
    /// <param name="errorMessage">Error String describing the error</param>
    internal DFFException(ErrorCode errorCode, string errorMessage) : base(errorMessage) {
      // The code is stored as given. The message goes to the Exception base class.
      this.error = errorCode;
    }

    /// <summary>Property return the error code of this exception</summary>
    /// <returns>Error code of the SDK</returns>
    public DFFException.ErrorCode Error {get {
                                               // This returns the code the exception was built
                                               // with, and callers can branch on it.
                                               return error;
                                             }
    }

    /// <summary>
    /// Because several enum names share a value, for example -23, -38 and -44, this field can only
    /// tell codes apart, not which name was meant.
    /// </summary>
    private ErrorCode error;
  }

  /// <summary>Interface all SDK classes must support</summary>
  public interface ISDKBase {
    /// <summary>Handle to the internal SDK object</summary>
    System.IntPtr Handle {get;}
  }

  /// <summary>Base class for all SDK classes</summary>
  public class SDKBaseClass : IDisposable, ISDKBase {
    /// <summary>Version of the API</summary>
    /// <returns>Version number</returns>
    public string Version {get {
                                 // This reads the version of the SDK object behind this handle
                                 // through the general string-property path. That path can throw a
                                 // DFFException.
                                 return GetProperty("Version");
                               }
    }

    /// <summary>Handle to the internal SDK object</summary>
    public IntPtr Handle {get {
                                return handle;
                              }
    }

    /// <summary>Get a string value of a property</summary>
    /// <param name="name">Name of the property</param>
    /// <returns>string value of the parameter</returns>
    public String GetProperty(string name) {
      // The builder starts at its default capacity, and that capacity is what the SDK is first
      // told it may fill. The SDK reports a longer value by returning ERROR_TEMPLATE_SIZE and
      // writing the length it needs into size.
      StringBuilder value = new StringBuilder();
      // The capacity is handed to the SDK as the buffer size, so the SDK never writes past what
      // the builder can hold on this call.
      UIntPtr size = (UIntPtr) value.Capacity;
      DFFException.ErrorCode error = DFFException.ErrorCode.SUCCESS;

      // This retry loop runs until the SDK stops asking for more room. Every call passes the same
      // builder, so once the capacity has grown to the reported size the next call can write the
      // whole value.
      do {
        error = MisazoForeignFormatWrapper.DFFGetPropertyA(this.handle, name, value, ref size);
        // The capacity is set after every call, including the successful last one. The double cast
        // narrows the pointer-sized length to uint and then to int, so the length must fit in an
        // int. A larger value would wrap to a negative capacity, and the StringBuilder setter
        // throws on that.
        value.Capacity = (int) (uint) size;
      }
      while (error == DFFException.ErrorCode.ERROR_TEMPLATE_SIZE);
      // This turns a non-success code into an exception tied to this instance. The value is read
      // only when no exception has been thrown.
      MisazoForeignFormatWrapper.GenerateException(this, error);
      return value.ToString();
    }

    /// <summary>Set a string value of a property</summary>
    /// <param name="name">Name of the property</param>
    /// <param name="value">Value of the property</param>
    public void SetProperty(String name, String value) {
      // The SDK result is checked right away, so a rejected name or value throws instead of being
      // ignored.
      MisazoForeignFormatWrapper.GenerateException(this, MisazoForeignFormatWrapper.DFFSetPropertyA(handle, name, value));
    }

    /// <summary>Get a double value of a property</summary>
    /// <param name="name">Name of the property</param>
    /// <returns>double value of the parameter</returns>
    public double GetPropertyDouble(String name) {
      // The value starts at 0 and is overwritten by the SDK. It is returned only if the call
      // reported success, because any other code throws first.
      double value = 0;

      // The property name decides whether a double is valid. A name the SDK does not know comes
      // back as an error code and is raised here.
      MisazoForeignFormatWrapper.GenerateException(this, MisazoForeignFormatWrapper.DFFGetPropertyDoubleA(this.handle, name, ref value));
      return value;
    }

    /// <summary>Set a double value of a property</summary>
    /// <param name="name">Name of the property</param>
    /// <param name="value">Value of the property</param>
    public void SetProperty(String name, double value) {
      // This overload is chosen when the value is a double. An int argument would bind to the
      // integer overload instead.
      MisazoForeignFormatWrapper.GenerateException(this, MisazoForeignFormatWrapper.DFFSetPropertyDoubleA(handle, name, value));
    }

    /// <summary>Get a integer value of a property</summary>
    /// <param name="name">Name of the property</param>
    /// <returns>integer value of the parameter</returns>
    public int GetPropertyLong(String name) {
      // The value starts at 0 and is returned only when the SDK call did not produce an exception.
      int value = 0;

      // The SDK's "long" here maps to a 32-bit int passed by reference.
      MisazoForeignFormatWrapper.GenerateException(this, MisazoForeignFormatWrapper.DFFGetPropertyLongA(this.handle, name, ref value));
      return value;
    }

    /// <summary>Set a integer value of a property</summary>
    /// <param name="name">Name of the property</param>
    /// <param name="value">Value of the property</param>
    public void SetProperty(String name, int value) {
      // This overload is chosen when the value is an int. The same property name may be rejected
      // if the SDK expects a different type.
      MisazoForeignFormatWrapper.GenerateException(this, MisazoForeignFormatWrapper.DFFSetPropertyLongA(handle, name, value));
    }

    /// <summary>Handle to the internal SDK object</summary>
    protected internal IntPtr handle = IntPtr.Zero;

    /// <summary>
    /// This is a per-instance lock, so disposing one object never blocks another.
    /// </summary>
    private object disposeLock = new object();
    /// <summary>
    /// The instance takes ownership of the handle it is given. It will destroy that handle when it
    /// is disposed or finalized.
    /// </summary>
    internal SDKBaseClass(IntPtr handle) {
      this.handle = handle;
    }

    /// <summary>
    /// The handle stays IntPtr.Zero until a derived constructor fills it in. Until then Dispose has
    /// nothing to release.
    /// </summary>
    internal SDKBaseClass() {
    }

    /// <summary>destructor</summary>
    ~SDKBaseClass() {
      // The finalizer takes the same path as Dispose, because the only resource held is the native
      // handle. The disposing flag does not change what is released.
      Dispose(false);
    }

    /// <summary>Implcit cast from this type to the handle type</summary>
    public static implicit operator IntPtr(SDKBaseClass value) {
      // This conversion hands out the raw handle without transferring ownership. The instance
      // still destroys it on Dispose, so the IntPtr must not be used after that. A null instance
      // throws NullReferenceException here.
      return value.handle;
    }

    /// <summary>Release all resources associated with this instance.</summary>
    public void Dispose() {
      Dispose(true);
      // Once the handle has been released explicitly, the finalizer has nothing left to do and is
      // suppressed.
      GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing) {
      // The lock keeps Dispose and the finalizer, or two concurrent Dispose calls, from destroying
      // the same native handle twice.
      lock (disposeLock) {
        // A zero handle means the object was never created or has already been destroyed. In that
        // case a repeated Dispose does nothing.
        if (handle != IntPtr.Zero) {
          // The handle is passed by reference to the destroy call. A failure code is turned into
          // an exception on Dispose only: thrown from the finalizer it would end the process.
          DFFException.ErrorCode errorCode = MisazoForeignFormatWrapper.DFFDestroyHandle(ref handle);
          if (disposing)
            MisazoForeignFormatWrapper.GenerateException(this, errorCode);
          // Zeroing the handle afterwards is what makes later Dispose calls and the finalizer skip
          // the destroy.
          handle = IntPtr.Zero;
        }
      }
    }
  }
  /// <summary>Class representing a Misazo Foreign Format class</summary>
  public class FormatForeign : SDKBaseClass {
    /// <summary>width of the image in samples</summary>
    /// <returns>Number of samples in x direction</returns>
    public int ImageWidth {get {
                                 // Each get or set is a separate native call, so reading a
                                 // property several times queries the SDK each time.
                                 return GetPropertyLong("ImageWidth");
                               }
                           set {
                                 // Values the SDK rejects, such as ones out of range, come back as
                                 // an exception from this setter.
                                 SetProperty("ImageWidth", value);
                               }
    }

    /// <summary>height of the image in samples</summary>
    /// <returns>Number of samples in y direction</returns>
    public int ImageHeight {get {
                                  return GetPropertyLong("ImageHeight");
                                }
                            set {
                                  SetProperty("ImageHeight", value);
                                }
    }

    /// <summary>Horizontal image resolution in samples per cm</summary>
    /// <returns>Samples per cm in x direction</returns>
    public double ImagePelsX {get {
                                    // The resolution is a double in samples per cm. For example,
                                    // 500 dpi is about 196.85 samples per cm (500 / 2.54).
                                    return GetPropertyDouble("ImagePelsX");
                                  }
                              set {
                                    SetProperty("ImagePelsX", value);
                                  }
    }

    /// <summary>Vertical image resolution in samples per cm</summary>
    /// <returns>Samples per cm in y direction</returns>
    public double ImagePelsY {get {
                                    return GetPropertyDouble("ImagePelsY");
                                  }
                              set {
                                    SetProperty("ImagePelsY", value);
                                  }
    }

    /// <summary>Ratio of the length of one sample in x and y direction</summary>
    /// <returns>Aspect ratio</returns>
    public double Scale {get {
                               return GetPropertyDouble("Scale");
                             }
                         set {
                               SetProperty("Scale", value);
                             }
    }

    /// <summary>True, if the object was moved</summary>
    /// <returns>If true, this object was moved</returns>
    public bool Moved {get {
                             // Only the value 1 counts as moved. Zero and any other value, for
                             // example 2, give false.
                             return 1 == GetPropertyLong("Moved");
                           }
    }

    /// <summary>Maximum amount of bytes exported by this object.</summary>
    /// <returns>Exporting size</returns>
    public int ExportSize {get {
                                 // This reports the most bytes an export may produce. Export still
                                 // finds the exact size through its own retry loop.
                                 return GetPropertyLong("ExportSize");
                               }
                           set {
                                 SetProperty("ExportSize", value);
                               }
    }

    /// <summary>finger position</summary>
    /// <returns>
    ///   <list type="table">
    ///     <listheader>
    ///       <description>Values</description>
    ///     </listheader>
    ///     <item>
    ///       <description>0 - unknown</description>
    ///     </item>
    ///     <item>
    ///       <description>1 - right thumb</description>
    ///     </item>
    ///     <item>
    ///       <description>2 - right index finger</description>
    ///     </item>
    ///     <item>
    ///       <description>3 - right middle finger</description>
    ///     </item>
    ///     <item>
    ///       <description>4 - right ring finger</description>
    ///     </item>
    ///     <item>
    ///       <description>5 - right little finger</description>
    ///     </item>
    ///     <item>
    ///       <description>6 - left thumb</description>
    ///     </item>
    ///     <item>
    ///       <description>7 - left index finger</description>
    ///     </item>
    ///     <item>
    ///       <description>8 - left middle finger</description>
    ///     </item>
    ///     <item>
    ///       <description>9 - left ring finger</description>
    ///     </item>
    ///     <item>
    ///       <description>10 - left little finger</description>
    ///     </item>
    ///     <item>
    ///       <description>0xff - latent</description>
    ///     </item>
    ///   </list>
    /// </returns>
    public int FingerPosition {get {
                                     // The raw integer from the SDK is returned unchanged. It is
                                     // not checked against the listed positions.
                                     return GetPropertyLong("FingerPosition");
                                   }
                               set {
                                     SetProperty("FingerPosition", value);
                                   }
    }

    /// <summary>Is the finger position set or detected from the image</summary>
    /// <returns>True if the finger position was set</returns>
    public int FingerPositionSet {get {
                                        // This is exposed as an int, not a bool, so the caller
                                        // interprets the raw value the SDK returns.
                                        return GetPropertyLong("FingerPositionSet");
                                      }
                                  set {
                                        SetProperty("FingerPositionSet", value);
                                      }
    }

    /// <summary>Ftf impression type</summary>
    /// <returns>
    ///   <list type="table">
    ///     <listheader>
    ///       <description>Values</description>
    ///     </listheader>
    ///     <item>
    ///       <description>0x00 - Live-Scan (liveplace)</description>
    ///     </item>
    ///     <item>
    ///       <description>0x01 - Non-Live-Scan (flat)</description>
    ///     </item>
    ///     <item>
    ///       <description>0x02 - Latent Impression</description>
    ///     </item>
    ///     <item>
    ///       <description>0x03 - Live-Scan (rolled)</description>
    ///     </item>
    ///     <item>
    ///       <description>0x04 - Live-Scan (Palm)</description>
    ///     </item>
    ///   </list>
    /// </returns>
    public int ImpressionType {get {
                                     // The raw SDK integer is passed through in both directions,
                                     // so values outside the listed codes reach the SDK as given.
                                     return GetPropertyLong("ImpressionType");
                                   }
                               set {
                                     SetProperty("ImpressionType", value);
                                   }
    }

    /// <summary>Capture equipment certification</summary>
    public int CaptureEquipmentCertification {get {
                                                    return GetPropertyLong("CaptureEquipmentCertification");
                                                  }
                                              set {
                                                    SetProperty("CaptureEquipmentCertification", value);
                                                  }
    }

    /// <summary>CaptureDeviceTypeID</summary>
    public int CaptureDeviceTypeID {get {
                                          return GetPropertyLong("CaptureDeviceTypeID");
                                        }
                                    set {
                                          SetProperty("CaptureDeviceTypeID", value);
                                        }
    }

    /// <summary>Constructor</summary>
    public FormatForeign() {
      // Init runs before the native object is created, so that the wrapper is ready before
      // DFFCreateFormatForeign is called.
      MisazoForeignFormatWrapper.Init();
      // The handle is filled in by reference. If creation fails, the exception is raised from the
      // constructor and handle stays at whatever the SDK wrote, which starts as IntPtr.Zero.
      MisazoForeignFormatWrapper.GenerateException(this, MisazoForeignFormatWrapper.DFFCreateFormatForeign(ref handle));
    }

    /// <summary>Constructor wrapping an existing handle</summary>
    /// <param name="handle">Handle to the internal SDK object</param>
    public FormatForeign(IntPtr handle) : base(handle) {
    }

    /// <summary>Convert the binary encoding (e.g. XML) of the Foreign format to the Misazo template</summary>
    /// <param name="Foreign">ByteCode or XML file, containing the Foreign format</param>
    /// <returns>The misazo format as a byte[]</returns>
    public byte[] Import(byte[] Foreign) {
      DFFException.ErrorCode error = DFFException.ErrorCode.SUCCESS;
      byte[] data = null;
      UIntPtr size = UIntPtr.Zero;

      // The first call passes no output buffer and a size of zero. If the SDK needs room, it
      // answers with ERROR_TEMPLATE_SIZE and the required byte count in size.
      do {
        // Foreign is dereferenced for its Length, so a null argument throws NullReferenceException
        // before the SDK is called.
        error = MisazoForeignFormatWrapper.DFFImport(handle, Foreign, (UIntPtr) Foreign.Length, data, ref size);
        // A buffer is allocated only when the SDK asks for one, sized exactly to the byte count it
        // reported, for example 512 bytes if size comes back as 512. The call is then repeated
        // with that buffer. If the SDK asks again with a new size, the old buffer is replaced by a
        // new one.
        if (error == DFFException.ErrorCode.ERROR_TEMPLATE_SIZE) {
          data = new byte[(uint) size];
        }
      }
      while (error == DFFException.ErrorCode.ERROR_TEMPLATE_SIZE);
      // Any code that is neither SUCCESS nor ERROR_TEMPLATE_SIZE leaves the loop and is raised
      // here. In that case the buffer is never returned.
      MisazoForeignFormatWrapper.GenerateException(this, error);
      // The array has exactly the length the SDK last reported, not the length of the input.
      return data;
    }

    /// <summary>Convert the Misazo template to the Foreign template in binary form (e.g. XML)</summary>
    /// <param name="Misazo">misazo template</param>
    /// <returns>binary form of the Foreign template (e.g. XML)</returns>
    public byte[] Export(byte[] Misazo) {
      DFFException.ErrorCode error = DFFException.ErrorCode.SUCCESS;
      byte[] data = null;
      UIntPtr size = UIntPtr.Zero;

      // This uses the same two-phase pattern as Import. The first call asks for the required size,
      // and the loop then allocates a buffer of that size and calls again until the SDK accepts
      // it.
      do {
        // Misazo is dereferenced for its Length, so a null argument throws NullReferenceException
        // before the native call.
        error = MisazoForeignFormatWrapper.DFFExport(handle, Misazo, (UIntPtr) Misazo.Length, data, ref size);
        if (error == DFFException.ErrorCode.ERROR_TEMPLATE_SIZE) {
          // The buffer size comes straight from the size the SDK reported on the previous call,
          // cast from a pointer-sized value to uint.
          data = new byte[(uint) size];
        }
      }
      while (error == DFFException.ErrorCode.ERROR_TEMPLATE_SIZE);
      // The error is checked only after the loop ends, so any code other than ERROR_TEMPLATE_SIZE
      // ends the retries and is raised here.
      MisazoForeignFormatWrapper.GenerateException(this, error);
      return data;
    }
  }

  /// <summary>Class to read global informations from the SDK</summary>
  public class MisazoForeignFormat {
    /// <summary>
    /// The static constructor makes sure the wrapper is initialised before Version makes its first
    /// native call.
    /// </summary>
    static MisazoForeignFormat() {
      MisazoForeignFormatWrapper.Init();
    }

    /// <summary>Get the version number of the SDK</summary>
    /// <returns>Version number of the SDK</returns>
    public static String Version {get {
                                        StringBuilder value = new StringBuilder();
                                        UIntPtr size = (UIntPtr) value.Capacity;
                                        DFFException.ErrorCode error = DFFException.ErrorCode.SUCCESS;

                                        // The version string uses the same grow-and-retry loop as
                                        // GetProperty. ERROR_TEMPLATE_SIZE means the builder was
                                        // too small, and size now holds the length the SDK wants.
                                        do {
                                          error = MisazoForeignFormatWrapper.DFFGetVersionA(value, ref size);
                                          // The capacity follows the reported size after each
                                          // call. The value must fit in an int, or the
                                          // StringBuilder capacity setter throws.
                                          value.Capacity = (int) (uint) size;
                                        }
                                        while (error == DFFException.ErrorCode.ERROR_TEMPLATE_SIZE);
                                        // No SDK object is involved here, so null is passed as the
                                        // source instance of the exception.
                                        MisazoForeignFormatWrapper.GenerateException(null, error);
                                        return value.ToString();
                                      }
                                  // The setter is private and empty, so assigning the version has
                                  // no effect.
                                  private set {
                                              }
    }

    /// <summary>Constructor</summary>
    public MisazoForeignFormat() {
    }
  }
}
