/*
 * Enumerations for the LF10 unit's LEDs, LED colors and beep codes. The multi-LED values are bit
 * flags, while the single-LED values are plain codes.
 */
namespace Misazo.Imaging.Capturing.Enums
{
    /// <summary>
    /// Defines the possible for <see cref="LF10MultiLed"/>
    /// </summary>
    public enum LF10MultiLed
    {
        /// <summary>
        /// Each LED has its own bit from bit 16 upward, so any set can be ORed together. FINGER_ALL
        /// works out to 0x7FE0000 and leaves out STATUS and ROLL.
        /// </summary>
        STATUS          = 0x10000,
        LEFT_LITTLE     = 0x20000,
        LEFT_RING       = 0x40000,
        LEFT_MIDDLE     = 0x80000,
        LEFT_INDEX      = 0x100000,
        LEFT_THUMB      = 0x200000,
        RIGHT_THUMB     = 0x400000,
        RIGHT_INDEX     = 0x800000,
        RIGHT_MIDDLE    = 0x1000000,
        RIGHT_RING      = 0x2000000,
        RIGHT_LITTLE    = 0x4000000,
        ROLL            = 0x8000000,
        FINGER_LEFT_HAND= LEFT_LITTLE | LEFT_RING | LEFT_MIDDLE | LEFT_INDEX,
        FINGER_RIGHT_HAND= RIGHT_INDEX | RIGHT_MIDDLE | RIGHT_RING | RIGHT_LITTLE,
        FINGER_THUMBS   = LEFT_THUMB | RIGHT_THUMB,
        FINGER_ALL      = FINGER_LEFT_HAND | FINGER_RIGHT_HAND | FINGER_THUMBS
    }

    /// <summary>
    /// Defines the possible for <see cref="LF10Led"/>
    /// </summary>
    public enum LF10Led
    {
        /// <summary>
        /// These are sequential codes in steps of 0x100, not bits, so they cannot be combined:
        /// LEFT_LITTLE | LEFT_RING gives 0x300, which is LEFT_MIDDLE.
        /// </summary>
        STATUS          = 0x0,
        LEFT_LITTLE     = 0x100,
        LEFT_RING       = 0x200,
        LEFT_MIDDLE     = 0x300,
        LEFT_INDEX      = 0x400,
        LEFT_THUMB      = 0x500,
        RIGHT_THUMB     = 0x600,
        RIGHT_INDEX     = 0x700,
        RIGHT_MIDDLE    = 0x800,
        RIGHT_RING      = 0x900,
        RIGHT_LITTLE    = 0xA00,
        ROLL            = 0xB00
    }

    /// <summary>
    /// Defines the possible led colors for <see cref="LF10Led"/> and <see cref="LF10MultiLed"/>
    /// </summary>
    public enum LF10LedColor
    {
        OFF     = 0x0,
        RED     = 0x1,
        GREEN   = 0x2,
        YELLOW  = 0x3,
        BLUE    = 0x4,
        PINK    = 0x5,
        VIOLET  = 0x6,
        ORANGE  = 0x7
    }
    public enum LF10Beep
    {
        /// <summary>
        /// The three values share the same lower 16 bits and differ only in the upper half.
        /// </summary>
        BEEP_LOW  = 0x00F40064,
        BEEP_MID  = 0x00C40064,
        BEEP_HIGH = 0x00A40064,
    }
}
