/*
 * Exposes a native VC3 capture library to the rest of the assembly as static methods and the
 * numeric constants its calls and callbacks use. Each method fetches the shared instance from
 * VC3LibHandler.GetInstance() and invokes one of its delegate fields, returning the native uint
 * status unchanged. The typical order follows the parameters: LoadVC3Module fills a
 * DRMVC3_MODULE_SCHEMA, AttachVC3Unit writes a unit handle, and the capture and feature calls then
 * take both by reference. GetString is the only method with logic of its own, turning
 * zero-terminated byte buffers into strings.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Misazo.Imaging.Capturing.VC3Api
{
    /// <summary>
    /// Holds no state of its own; everything goes through the handler instance, so concurrent
    /// callers share whatever state that instance holds.
    /// </summary>
    internal class VC3APIWrapper
    {
        /// <summary>
        /// Event codes numbered 1 to 5, compared by equality rather than as bit flags.
        /// </summary>
        public const uint DRM_VC3_CAPTURE_START_EVENT = 0x00000001;
        public const uint DRM_VC3_CAPTURE_STOP_EVENT = 0x00000002;
        public const uint DRM_VC3_CAPTURE_IMAGE_EVENT = 0x00000003;
        public const uint DRM_VC3_CAPTURE_DETECTED_EVENT = 0x00000004;
        public const uint DRM_VC3_CAPTURE_ERROR_EVENT = 0x00000005;

        /// <summary>
        /// Byte-sized, unlike the other constants, so they fit a one-byte field or argument.
        /// </summary>
        public const byte DRM_VC3_DATA_FORMAT_IMAGE = 0x01;
        public const byte DRM_VC3_DATA_FORMAT_IMAGE_BITMAPINFOHEADER = 0x02;

        /// <summary>
        /// Feature identifiers and limiting-condition values for the feature calls below; several
        /// numbers are skipped, so the list is not contiguous.
        /// </summary>
        public const uint DRMVC3_FEATURE_LIMITING_COND_NON = 0;
        public const uint DRMVC3_FEATURE_LIMITING_COND_MAXMIN = 1;
        public const uint DRMVC3_FEATURE_UNIT_CHANNEL_COUNT = 3;
        public const uint DRMVC3_FEATURE_LIVELINESS_DETECT = 6;
        public const uint DRMVC3_FEATURE_RED_LED = 7;
        public const uint DRMVC3_FEATURE_GREEN_LED = 8;
        public const uint DRMVC3_FEATURE_LEDS = 10;
        public const uint DRMVC3_FEATURE_FAKE_THRESHOLD = 12;
        public const uint DRMVC3_FEATURE_UNIT_LOW_CONTRAST_IMG = 13;
        public const uint DRMVC3_FEATURE_UNIT_BEEPER_DATA = 20;
        public const uint DRMVC3_FEATURE_AUTO_CAPTURE_BEEP = 21;
        public const uint DRMVC3_FEATURE_USE_FAST_PREVIEW_MASK = 22;
        public const uint DRMVC3_FEATURE_ROTATE_AND_CROP_ROLLED_IMAGE = 23;
        public const uint DRMVC3_FEATURE_SIGNATURE_FILTER_SIGMA = 24;
        public const uint DRMVC3_FEATURE_SIGNATURE_DETECT_TIME = 25;
        public const uint DRMVC3_FEATURE_SIGNATURE_SENSOR_MODE = 26;
        public const uint DRMVC3_FEATURE_RESET_IMAGE = 27;
        public const uint DRMVC3_FEATURE_DESIRED_WIDTH = 28;
        public const uint DRMVC3_FEATURE_DESIRED_HEIGHT = 29;
        public const uint DRMVC3_FEATURE_AUTO_CROP_SIGNATURE = 30;

        /// <summary>
        /// Button state identifiers share the numbering of the feature identifiers and continue
        /// after 30.
        /// </summary>
        public const uint DRMVC3_BUTTON_LEFT_STATE = 31;
        public const uint DRMVC3_BUTTON_RIGHT_STATE = 32;

        /// <summary>
        /// Feature identifiers resume at 50, leaving a gap after the button states.
        /// </summary>
        public const uint DRMVC3_FEATURE_UNIT_CONTAMINATION_LEVEL = 50;
        public const uint DRMVC3_FEATURE_UNIT_CAPTURE_OPTION = 51;
        public const uint DRMVC3_FEATURE_UNIT_DISPLAY_DATA = 52;
        public const uint DRMVC3_FEATURE_UNIT_SET_NEW_AUTHORIZATION_CODE = 53;
        public const uint DRMVC3_FEATURE_UNIT_SECRET_7BYTES = 54;
        public const uint DRMVC3_FEATURE_DATA_IMAGE_FORMAT = 55;


        //Values for DRMVC3_UNIT_DESCR_DATA
        public const uint DRM_VC3_UNIT_SINGLE_FINGER_PRINT = 0x00000001;
        /// <summary>
        /// Each value is a distinct single bit, so several unit kinds can be ORed into one mask and
        /// tested with AND.
        /// </summary>
        public const uint DRM_VC3_UNIT_FOUR_FINGER_PRINT = 0x00000002;
        public const uint DRM_VC3_UNIT_THUMBS_FINGERS_PRINT = 0x00000004;
        public const uint DRM_VC3_UNIT_ROLLED_FINGER_PRINT = 0x00000008;
        public const uint DRM_VC3_UNIT_PREVIEW_FINGER_PRINT = 0x00000010;
        public const uint DRM_VC3_UNIT_DETECTION_FINGER_PRINT = 0x00000020;

        //This is used for the drmvc3_payload_type member of DRMVC3_PAYLOAD_DATA structure.
        public const uint DRM_VC3_PAYLOAD_LIVELINESS_TYPE = 0x00000001;
        public const uint DRM_VC3_PAYLOAD_ERROR_TYPE = 0x00000002;

        #region Helpers
        /// <summary>
        /// Decodes a fixed-size, zero-padded byte buffer; a null array throws at arr.Length, and an
        /// empty array yields an empty string.
        /// </summary>
        internal static String GetString(byte[] arr)
        {
            ASCIIEncoding enc = new ASCIIEncoding();
            int i = 0;
            // Scans up to the first zero byte or the end of the array, so a buffer with no
            // terminator is read in full.
            for (; i < arr.Length && arr[i] != 0; i++) ;
            // For bytes 0x41 0x42 0x00 0x43, i stops at 2 and the result is "AB"; bytes above 0x7F
            // decode as '?' under ASCIIEncoding.
            return enc.GetString(arr, 0, i);
        }
        #endregion Helpers

        #region module
        /// <summary>
        /// modules and NumOfModules are passed by ref so the native call can write back a pointer
        /// and a count.
        /// </summary>
        public static uint EnumVC3Modules(ref IntPtr modules, ref uint NumOfModules)
        {
            return VC3LibHandler.GetInstance().EnumVC3Modules_func.Invoke(ref modules, ref NumOfModules);
        }

        /// <summary>
        /// Under standard marshaling, if the native side keeps the events delegate for later
        /// callbacks, the caller must keep a reference to it so it is not garbage collected.
        /// </summary>
        public static uint LoadVC3Module(uint moduleId, DrmVC3_EventHandler events, IntPtr pClientData, ref DRMVC3_MODULE_SCHEMA schema)
        {
            return VC3LibHandler.GetInstance().LoadVC3Module_func.Invoke(moduleId, events, pClientData, ref schema);
        }

        /// <summary>
        /// Takes the schema by ref, the same struct that LoadVC3Module filled.
        /// </summary>
        public static uint UnLoadVC3Module(ref DRMVC3_MODULE_SCHEMA schema)
        {
            return VC3LibHandler.GetInstance().UnLoadVC3Module_func.Invoke(ref schema);
        }
        #endregion module

        #region unit
        /// <summary>
        /// Like EnumVC3Modules, returns a raw pointer and an element count through ref parameters.
        /// </summary>
        public static uint EnumVC3Units(ref DRMVC3_MODULE_SCHEMA module, ref IntPtr ppUnits, ref uint NumOfUnits)
        {
            return VC3LibHandler.GetInstance().EnumVC3Units_func.Invoke(ref module, ref ppUnits, ref NumOfUnits);
        }

        /// <summary>
        /// The handle written to uhdl is the unit_handle expected by the capture and feature
        /// methods.
        /// </summary>
        public static uint AttachVC3Unit(ref DRMVC3_MODULE_SCHEMA module, uint unit_id, ref uint uhdl)
        {
            return VC3LibHandler.GetInstance().AttachVC3Unit_func.Invoke(ref module, unit_id, ref uhdl);
        }

        public static uint DetachVC3Unit(ref DRMVC3_MODULE_SCHEMA module, uint uhdl)
        {
            return VC3LibHandler.GetInstance().DetachVC3Unit_func.Invoke(ref module, uhdl);
        }

        /// <summary>
        /// Takes a raw pointer and returns the native status code.
        /// </summary>
        public static uint FreeVC3Mem(IntPtr ptr)
        {
            return VC3LibHandler.GetInstance().FreeVC3Mem_func.Invoke(ptr);
        }

        /// <summary>
        /// Fills data and payload_data by ref in a single call, unlike the event-driven
        /// VC3BeginCapture path.
        /// </summary>
        public static uint VC3UnitCapture(ref DRMVC3_MODULE_SCHEMA module, uint uhdl, ref DRMVC3_BIOMETRIC_DATA data, ref DRMVC3_PAYLOAD_DATA payload_data)
        {
            return VC3LibHandler.GetInstance().VC3UnitCapture_func.Invoke(ref module, uhdl, ref data, ref payload_data);
        }

        /// <summary>
        /// The same delegate-lifetime rule as LoadVC3Module applies to event_handler.
        /// </summary>
        public static uint VC3BeginCapture(ref DRMVC3_MODULE_SCHEMA module, uint unit_handle, DrmVC3_CaptureEventHandler event_handler, IntPtr pClientData)
        {
            return VC3LibHandler.GetInstance().VC3BeginCapture_func.Invoke(ref module, unit_handle, event_handler, pClientData);
        }

        public static uint VC3EndCapture(ref DRMVC3_MODULE_SCHEMA module, uint unit_handle)
        {
            return VC3LibHandler.GetInstance().VC3EndCapture_func.Invoke(ref module, unit_handle);
        }

        /// <summary>
        /// stop is a byte rather than a bool, so the exact value given reaches the native call.
        /// </summary>
        public static uint VC3PauseCapture(ref DRMVC3_MODULE_SCHEMA module, uint unit_handle, byte stop)
        {
            return VC3LibHandler.GetInstance().VC3PauseCapture_func.Invoke(ref module, unit_handle, stop);
        }
        #endregion

        #region feature
        /// <summary>
        /// Returns a pointer to the feature array and its length through ref parameters.
        /// </summary>
        public static uint EnumVC3UnitFeatures(ref DRMVC3_MODULE_SCHEMA module, uint unit_handle, ref IntPtr features, ref uint NumOfElements)
        {
            return VC3LibHandler.GetInstance().EnumVC3UnitFeatures_func.Invoke(ref module, unit_handle, ref features, ref NumOfElements);
        }

        /// <summary>
        /// The feature struct goes in and out by ref, so its identifier fields can select the
        /// feature and the call can fill in its value.
        /// </summary>
        public static uint GetVC3Feature(ref DRMVC3_MODULE_SCHEMA module, uint unit_handle, ref DRMVC3_FEATURE feature)
        {
            return VC3LibHandler.GetInstance().GetVC3Feature_func.Invoke(ref module, unit_handle, ref feature);
        }

        /// <summary>
        /// Uses the same struct as GetVC3Feature, so a value can be read, changed and written back.
        /// </summary>
        public static uint SetVC3Feature(ref DRMVC3_MODULE_SCHEMA module, uint unit_handle, ref DRMVC3_FEATURE feature)
        {
            return VC3LibHandler.GetInstance().SetVC3Feature_func.Invoke(ref module, unit_handle, ref feature);
        }
        #endregion feature
    }
}
