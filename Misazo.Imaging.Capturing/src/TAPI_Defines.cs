/*
 * Enumerations for camera types, capture modes, color modes, device identities, dialogs, frame
 * info, interface versions and device properties. No member sets an explicit value, so each
 * member's number is its position counted from zero. Inserting or reordering members changes the
 * number of every member after it.
 */
namespace Misazo.Imaging.Capturing
{
    using Misazo.Imaging.Capturing.VC3Api;
    public enum CameraType
    {
        /// <summary>
        /// NO_CAMERA is 0, so a zero or default-initialized CameraType reads as no camera.
        /// </summary>
        NO_CAMERA,
        CHIP,
        R3,
        DSP1,
        P3_USB,
        R3_USB,
        P3,
        V300_USB,
        INTERN_CAMERA,
        V300
    }

    public enum CaptureMode
    {
        /// <summary>
        /// LIVE_IMAGE is 0 and the count runs in declaration order, so SIGNATURE ends at 26.
        /// </summary>
        LIVE_IMAGE,
        PLAIN_FINGER,
        ROLLED_FINGER,
        FAST_PLAIN_FINGER,
        PREVIEW_IMAGE,
        PREVIEW_IMAGE_AUTO_DETECT,
        SLAP_FINGER_LFOUR,
        SLAP_FINGER_RFOUR,
        SLAP_FINGER_THUMBS,
        SLAP_FINGER_LTHUMB,
        SLAP_FINGER_RTHUMB,
        SLAP_HAND,
        ROLLED_FINGER_LTHUMB,
        ROLLED_FINGER_LINDEX,
        ROLLED_FINGER_LMIDDLE,
        ROLLED_FINGER_LRING,
        ROLLED_FINGER_LLITTLE,
        ROLLED_FINGER_RTHUMB,
        ROLLED_FINGER_RINDEX,
        ROLLED_FINGER_RMIDDLE,
        ROLLED_FINGER_RRING,
        ROLLED_FINGER_RLITTLE,
        SLAP_HAND_LPALM,
        SLAP_HAND_RPALM,
        WRITER_PALM_LEFT,
        WRITER_PALM_RIGHT,
        SIGNATURE
    }

    public enum ColorMode
    {
        /// <summary>
        /// GRAY_8 is 0 and is therefore the default value of a ColorMode field.
        /// </summary>
        GRAY_8,
        RGB_8,
        RGB_16,
        RGB_24,
        RGB_32
    }

    public enum DeviceIdentity
    {
        /// <summary>
        /// The eID parameter of CBOnFGEvent_VC is typed as this enum, so a value arriving there is
        /// read by its number: FG_FALCON is 0, FG_C1 is 1, and so on.
        /// </summary>
        FG_FALCON,
        FG_C1,
        FG_C2,
        FG_MVDELTA,
        FG_P3_USB,
        FG_HTEC,
        FG_SGEN,
        FG_V300_USB,
        FG_VFW,
        FG_R6,
        FG_C3,
        FG_TST,
        FG_C4,
        FG_R3000,
        FG_R7,
        FG_P5,
        FG_P6,
        FG_S1,
        FG_LS2_CHECK,
        FG_PLS1,
        FG_LS1,
        FG_PAS1,
        FG_LSG,
        FG_S2,
        FG_ZFC,
        FG_VF1,
        FG_VF2,
        FG_VF3,
        FG_VF4,
        FG_VF5,
        FG_VF6,
        FG_VF7,
        FG_VF8,
        FG_VF9,
        FG_VF10,
        FG_ZF2,
        FG_ZF3,
        FG_ZF4,
        FG_ZF5,
        FG_ZF6,
        FG_ZF7,
        FG_ZF8,
        FG_ZF9,
        FG_ZF10,
        FG_LF1,
        FG_LF2,
        FG_LF3,
        FG_LF4,
        FG_LF5,
        FG_LF6,
        FG_LF7,
        FG_LF8,
        FG_LF9,
        FG_LF10,
        FG_LF,
        FG_LF1SECURE,
        FG_ZF1,
        FG_FPS600
    }

    public enum DialogType
    {
        VIDEO_FORMAT_DLG,
        IMAGE_FORMAT_DLG
    }

    internal enum ErrorType
    {
        VC,
        FG
    }

    public enum FrameInfoTypes
    {
        E_LIFENESS_INFO,
        E_LIFENESS_INFO_1
    }

    public enum NativeInterfaceVersion
    {
        /// <summary>
        /// VC3v1 is 0 and VC3v2 is 1, which are not the same numbers as ModuleSpec.Version1 and
        /// Version2.
        /// </summary>
        VC3v1,
        VC3v2
    }

    public enum PropertyType
    {
        /// <summary>
        /// FG_BRIGHTNESS is 0 and members are numbered by position, so FG_BUTTON_RIGHT_STATE is 32.
        /// </summary>
        FG_BRIGHTNESS,
        FG_CONTRAST,
        FG_HUE,
        FG_MAX_CHANNEL,
        FG_EEPROM_SIZE,
        FG_HWND,
        FG_FAKE_DETECT,
        FG_RED_LED,
        FG_GREEN_LED,
        FG_KEY,
        FG_LEDS,
        FG_AUTO_DETECT,
        FG_FAKE_THRESHOLD,
        FG_LOW_CONTRAST_IMG,
        FG_FOOTSWITCH,
        FG_AUTO_FOCUS,
        FG_ZOOM_FACTOR,
        FG_ZOOM_FACTOR_BASE,
        FG_ZOOM_FACTOR_MANTISSA,
        FG_SINGLE_IMAGE_RESOULUTION,
        FG_BEEP,
        FG_AUTO_CAPTURE_BEEP,
        FG_USE_FAST_PREVIEW_MASK,
        FG_ROTATE_AND_CROP_ROLLED_IMAGE,
        FG_SIGNATURE_FILTER_SIGMA,
        FG_SIGNATURE_DETECT_TIME,
        FG_SIGNATURE_SENSOR_MODE,
        FG_RESET_IMAGE,
        FG_DESIRED_WIDTH,
        FG_DESIRED_HEIGHT,
        FG_AUTO_CROP_SIGNATURE,
        FG_BUTTON_LEFT_STATE,
        FG_BUTTON_RIGHT_STATE
    }
}
