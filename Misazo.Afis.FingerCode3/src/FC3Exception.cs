/*
 * Carries a FingerCode3 status code alongside its text when a native SDK call fails. Wrapper entry
 * points return ErrorCode values directly. GenerateException takes any value other than SUCCESS,
 * looks up its description with FC3GetErrorDescriptionA, passes both to the internal constructor
 * and throws. The code is stored once in a private field and read back only through Error, so
 * callers should branch on Error rather than on the message text.
 */
using System;
using System.Security.Permissions;

namespace Misazo.Afis.FingerCode3
{
    /// <summary>
    /// Class for handling error and status codes of FingerCode3 Software Development Kit (SDK)
    /// </summary>
    [Serializable]
    public class FC3Exception : Exception
    {
        // error code received by FC3GetErrorDescription
        private ErrorCode error;


        /// <summary>
        /// Constructor. 
        /// </summary>
        /// <param name="errorCode"> Contains an errorcode that is returned by a SDK function.</param>
        /// <param name="errorMessage">a string containing the error description.</param>
        internal FC3Exception(ErrorCode errorCode, string errorMessage)
            : base(errorMessage)
        {
            // The code is kept apart from the message because the message comes from the native
            // description lookup and may be null. Marshal.PtrToStringAnsi yields null for a zero
            // pointer, and Exception then falls back to its default text.
            error = errorCode;
        }

        /// <summary>
        /// This property MUST be used to check the error code.
        /// </summary>
        /// <returns>an enum</returns>
        public ErrorCode Error
        {
            get
            {
                // Error is read-only, since the code is fixed at construction. The constructor is
                // internal, so code outside this assembly can only receive these exceptions, not
                // create them.
                return error;
            }
        }
        /// <summary>
        /// Enumeration for status and error codes of FingerCode3 Software Development Kit (SDK)
        /// </summary>
        public enum ErrorCode
        {
            /// <summary>
            /// SUCCESS is the only non-negative member; every other value is below zero, and
            /// GenerateException throws for anything that is not exactly 0.
            /// </summary>
            SUCCESS = 0,

            /// <summary>
            /// The P/Invoke signatures return this enum directly, so a native value with no member
            /// here still arrives unchanged as an unnamed ErrorCode and still makes
            /// GenerateException throw.
            /// </summary>
            ERROR_INITIALIZED = -1,
            ERROR_NOT_INITIALIZED = -2,
            ERROR_NO_LICENCE = -3,
            ERROR_NO_CB_ONEND = -4,
            ERROR_NO_CB_ONERROR = -5,
            ERROR_CODING_LOGGED = -6,

            /// <summary>
            /// Members are grouped by topic but not sorted by value. This bitmap block mixes -31,
            /// -32 and -36 with -10 to -15, and -36 sits far from its neighbours -35 and -37, so
            /// check every member before assigning a new number to avoid an unintended duplicate.
            /// </summary>
            ERROR_BITMAP_PTR = -10,
            ERROR_BITMAP_COMPRESSION = -31,
            ERROR_BITMAP_HEADERSIZE = -32,
            ERROR_BITMAP_UNEXPECTED_FILEHEADER = -36,

            ERROR_BITMAP_PLANE = -11,
            ERROR_BITMAP_BITCOUNT = -12,
            ERROR_BITMAP_PELS = -13,
            ERROR_BITMAP_DIMENSION = -14,
            ERROR_BITMAP_NO_FINGER = -15,

            ERROR_INSUFFICIENT_MINUTIAE = -16,
            ERROR_UNSPECIFIED_WARNING = -17,
            ERROR_BITMAP_CONTENT = -18,

            ERROR_TEMPLATE_PTR = -20,
            ERROR_TEMPLATE_SIZE = -21,
            ERROR_TEMPLATE_PTRPTR = -22,
            ERROR_TEMPLATE_PTR_NULL = -23,
            ERROR_TEMPLATE_SIZE_PTR = -24,
            ERROR_TEMPLATE1_BAD = -25,
            ERROR_TEMPLATE2_BAD = -26,

            ERROR_ROTATIONS_RANGE = -27,
            ERROR_MATCHER_INIT = -28,
            ERROR_MATCHER_PARAMS = -29,
            ERROR_IN_CB_FUNCTION = -30,

            ERROR_FORMAT_NOTSUPPORTED = -33,
            ERROR_FORMAT_IS_TOO_NEW = -34,

            ERROR_PARAM_OUT_OF_RANGE = -35,
            ERROR_PARAM_IS_MISSING = -37,

            /// <summary>
            /// An Obsolete member and its replacement share one value, here -38, so they compare
            /// equal and either one matches a returned code. The attribute only warns at compile
            /// time where the old name is written, and ToString on -38 may yield either name.
            /// </summary>
            [System.Obsolete("use ERROR_CORRUPT_BYTECODE insteed.")]
            ERROR_CURRUPT_BYTECODE = -38,
            ERROR_CORRUPT_BYTECODE = -38,

            [System.Obsolete("use ERROR_CORRUPT_DATA insteed.")]
            ERROR_CURRUPT_DATA = -39,
            ERROR_CORRUPT_DATA = -39,

            ERROR_UNEXPECTED_SIGNATURE = -40,
            ERROR_PARAM_DIFFERES_IN_VALUES = -41,

            ERROR_NO_HANDLE = -42,
            ERROR_INVALID_HANDLE = -43,

            [System.Obsolete("use ERROR_INVALID_PARAMETER insteed.")]
            ERROR_PARAM_INVALID = -44,
            ERROR_INVALID_PARAMETER = -44,
            ERROR_INVALID_OPTIONS_SETTING = -45,
            ERROR_PARAM_VALUE_DUPLICATE = -46,
            ERROR_PARAM_IS_READONLY = -47,
            ERROR_PARAM_IS_WRITEONLY = -48,

            ERROR_LOGGING = -49,
            ERROR_INVALID_STATE = -50,
            ERROR_EMPTY_HANDLE = -51,

            ERROR_DEVICE_DISCONNECTED = -60,
            ERROR_DEVICE_OPEN_FAIL = -61,

            ERROR_UNSPECIFIED_INTERNAL = -100,
            ERROR_INTERNAL = -101,
            ERROR_OUT_OF_MEMORY = -102,
            ERROR_UNSUPPORTED_FEATURE = -103,
            FATAL_ERROR_TERMINATION_NECESSARY = -104,
            ERROR_FROM_SYSTEM_FUNCTION = -105,
            ERROR_NOT_IMPLEMENTED = -106,

            /// <summary>
            /// From -200 down, codes form blocks of about ten per subsystem: file I/O starts at
            /// -200, then each image codec gets its own block starting at -210.
            /// </summary>
            ERROR_FILE_OPEN_FAIL = -200,
            ERROR_UNEXPECTED_EOF = -201,
            ERROR_WRITE_FAIL = -202,
            ERROR_READ_FAIL = -203,
            ERROR_IO = -204,
            ERROR_PATH_PTR_NULL = -205,

            /// <summary>
            /// Same aliasing as above: both names equal -206.
            /// </summary>
            [System.Obsolete("use ERROR_UNKNOWN_PARAMETER insteed.")]
            ERROR_PARAM_IS_UNKNOWN = -206,
            ERROR_UNKNOWN_PARAMETER = -206,

            ERROR_UNKNOWN_CODEC = -207,
            ERROR_VALUE_EXPECTED = -208,
            ERROR_VALUE_WRONG = -209,

            /// <summary>
            /// Each codec owns a block of ten: BMP -210, JPEG -220, PNG -230, TIFF -240, WSQ -250,
            /// LURA -260 and JPEG2000 -270. For example, -223 falls in the JPEG block.
            /// </summary>
            ERROR_BMP_NO_SIGNATURE = -210,
            ERROR_BMP_FAILURE = -211,

            ERROR_JPEG_NO_SIGNATURE = -220,
            ERROR_JPEG_FAILURE = -221,
            ERROR_JPEG_WRONG_COLORSPACE = -222,
            ERROR_JPEG_QUALITY_OUTOFRANGE = -223,
            ERROR_JPEG_SMOOTHING_OUTOFRANGE = -224,

            ERROR_PNG_NO_SIGNATURE = -230,
            ERROR_PNG_FAILURE = -231,

            ERROR_TIFF_NO_SIGNATURE = -240,
            ERROR_TIFF_FAILURE = -241,
            ERROR_TIFF_WRONG_COLORSPACE = -242,
            ERROR_TIFF_QUALITY_OUTOFRANGE = -243,
            ERROR_TIFF_PREDICTOR_OUTOFRANGE = -244,
            ERROR_TIFF_COMPRESSMODE_UNKNOWN = -245,

            ERROR_WSQ_NO_CODEC = -250,
            ERROR_WSQ_FAILURE = -251,
            ERROR_WSQ_WRONG_VERSION = -252,
            ERROR_WSQ_GRAYSCALE_ONLY = -253,
            ERROR_WSQ_RATIO_OUTOFRANGE = -254,
            ERROR_WSQ_CURRUPT_DATA = -255,

            ERROR_LURA_NO_CODEC = -260,
            ERROR_LURA_NO_SIGNATURE = -261,
            ERROR_LURA_FAILURE = -262,
            ERROR_LURA_WRONG_COLORSPACE = -263,

            /// <summary>
            /// These Obsolete members carry no message and have no same-valued replacement, so
            /// using them warns without naming an alternative.
            /// </summary>
            [System.Obsolete]
            ERROR_JPEG2000_UNSUPORTED = -270,

            [System.Obsolete]
            ERROR_JPEG2000_NO_SIGNATURE = -271,

            [System.Obsolete]
            ERROR_JPEG2000_FAILURE = -272,

            [System.Obsolete]
            ERROR_JPEG2000_PARAMETER = -273,

            [System.Obsolete]
            ERROR_JPEG2000_WRONG_COLORSPACE = -274,

            ERROR_ONCARDMATCHING_NOT_A_FINGER_BIT = -301,
            ERROR_ONCARDMATCHING_FORMAT_OWNER_MISSING = -302,
            ERROR_ONCARDMATCHING_FORMAT_TYPE_MISSING = -303,
            ERROR_ONCARDMATCHING_OID_MISSING = -304,
            ERROR_ONCARDMATCHING_OID_UNKNOWN = -305,
            ERROR_ONCARDMATCHING_FORMAT_IS_NOT_SUPPORTED = -306,
            ERROR_ONCARDMATCHING_TAG_UNKNOWN = -307,

            ERROR_BLUEBOX_NO_COLORIMAGE = -401,
            ERROR_BLUEBOX_TEMPLATE_OPEN_FAIL = -402,
            ERROR_BLUEBOX_SOURCE_IMAGE_EMPTY = -403,
            ERROR_BLUEBOX_DOCUMENT_IMAGE_EMPTY = -404,
            ERROR_BLUEBOX_MASK_IMAGE_EMPTY = -405,
            ERROR_BLUEBOX_ALPHA_IMAGE_EMPTY = -406,
            ERROR_BLUEBOX_IMAGE_DIMENSIONS_DIFFERENT = -407,
            ERROR_BLUEBOX_INSERTION_COORDINATES_OUTOFRANGE = -408,
            ERROR_BLUEBOX_TEMPLATE_MATCH_FAIL = -409,
            ERROR_BLUEBOX_MASK_FAIL = -410,

            /// <summary>
            /// This block uses the CDSDK_ prefix rather than ERROR_ and covers -420 to -436 without
            /// gaps.
            /// </summary>
            CDSDK_ERROR_INTERNAL = -420,
            CDSDK_INVALID_PARAMETER = -421,
            CDSDK_MEM_FREE_FAILED = -422,
            CDSDK_MEM_ALLOC_FAILED = -423,
            CDSDK_NOT_INITIALIZED = -424,
            CDSDK_CAMERA_NOT_OPEN = -425,
            CDSDK_CAMERA_OPEN = -426,
            CDSDK_CAMERA_NOT_FOUND = -427,
            CDSDK_CAMERA_NOT_SUPPORTED = -428,
            CDSDK_VIEWFINDER_NOT_SUPPORTED = -429,
            CDSDK_VIEWFINDER_NOT_OPEN = -430,
            CDSDK_CAMERA_NOT_RELEASED = -431,
            CDSDK_CAMERA_RELEASE_CANCELLED = -432,
            CDSDK_UNSUPPORTED_DATA_FORMAT = -433,
            CDSDK_NO_VAILID_IMAGE_IN_BUFFER = -434,
            CDSDK_PROPERTY_NOT_SUPPORTED = -435,
            CDSDK_INITIALIZED = -436,

            ERROR_ADVANCEDIMAGING_COMMAND_UNKNOWN = -501,
            ERROR_ADVANCEDIMAGING_IMAGE_UNKNOWN = -502,
            ERROR_ADVANCEDIMAGING_PARAMETERS = -503,
            ERROR_ADVANCEDIMAGING_PROCESSING = -504,
            ERROR_ADVANCEDIMAGING_READSCRIPT = -505,
            ERROR_ADVANCEDIMAGING_SCRIPTCONTENT = -506,

            ERROR_CALIBRATE_FAILED_TO_GENERATE = -600,
            ERROR_DEVICE_AUTHORIZATION_CODE = -601,

            /// <summary>
            /// Codes -701 to -708 cover pointer, size and cast checks; the four alignment members
            /// run in the order 4, 8, 16 and 32 bytes.
            /// </summary>
            ERROR_BAD_POINTER = -701,
            ERROR_SIZE_TOO_SMALL = -702,
            ERROR_BAD_FINGER_NUMBER = -703,
            ERROR_BAD_CAST = -704,
            ERROR_BAD_POINTER_ALIGN4 = -705,
            ERROR_BAD_POINTER_ALIGN8 = -706,
            ERROR_BAD_POINTER_ALIGN16 = -707,
            ERROR_BAD_POINTER_ALIGN32 = -708,

            ERROR_LATENT_FINGERPOSITION_ALREADY_SET = -710,
            ERROR_LATENT_FINGERPOSITION_NOT_FOUND = -711,

            ERROR_NO_ENTRY_FOR_GIVEN_CELL = -720,
            ERROR_STD_EXCEPTION = -721,
            ERROR_UNKNOWN_EXCEPTION = -722,
            ERROR_NO_LATENT_FINGER_GIVEN_FOR_LATENT_MATCHING = -723,

            ERROR_NO_LICENCE_INSTALLED = -724,
            ERROR_VERSION = -725,

            /// <summary>
            /// The LD block is not contiguous: it runs from -768 to -770, then jumps to -798 and
            /// -799.
            /// </summary>
            ERROR_LD_FINGERPRINT_TOO_SMALL = -768,
            ERROR_LD_NO_FINGERPRINT_IN_LOWER_AREA = -769,
            ERROR_LD_FINGER_PLACED_SKEWLY = -770,
            ERROR_LD_VIDEO_FRAME_INFO_ID_INVALID = -798,
            ERROR_LD_ILLUMINATION_TOO_HIGH = -799,

            /// <summary>
            /// This last block runs from -801 to -805; a trailing comma after the final member is
            /// allowed in C# enums.
            /// </summary>
            ERROR_ROLLED_SHIFTED = -801,
            ERROR_ROLLED_TOO_FAST = -802,
            ERROR_ROLLED_BACKROLL = -803,
            ERROR_ROLLED_ROTATED = -804,
            ERROR_ROLLED_SIZE_TOO_SMALL = -805,
        }
    };
}
