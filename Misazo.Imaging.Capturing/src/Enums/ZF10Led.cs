namespace Misazo.Imaging.Capturing.Enums
{
    /// <summary>
    /// Defines the possible for <see cref="ZF10MultiLed"/>
    /// </summary>
    public enum ZF10MultiLed
    {
        /// <summary>
        /// Same bit scheme as LF10MultiLed but without STATUS, so every finger sits one bit lower.
        /// </summary>
        LEFT_LITTLE = 0x10000,
        LEFT_RING = 0x20000,
        LEFT_MIDDLE = 0x40000,
        LEFT_INDEX = 0x80000,
        LEFT_THUMB = 0x100000,
        RIGHT_THUMB = 0x200000,
        RIGHT_INDEX = 0x400000,
        RIGHT_MIDDLE = 0x800000,
        RIGHT_RING = 0x1000000,
        RIGHT_LITTLE = 0x2000000
    }

    /// <summary>
    /// Defines the possible for <see cref="ZF10Led"/>
    /// </summary>
    public enum ZF10Led
    {
        /// <summary>
        /// Indices start at zero for LEFT_LITTLE, unlike LF10Led where zero is STATUS.
        /// </summary>
        LEFT_LITTLE = 0x0,
        LEFT_RING = 0x100,
        LEFT_MIDDLE = 0x200,
        LEFT_INDEX = 0x300,
        LEFT_THUMB = 0x400,
        RIGHT_THUMB = 0x500,
        RIGHT_INDEX = 0x600,
        RIGHT_MIDDLE = 0x700,
        RIGHT_RING = 0x800,
        RIGHT_LITTLE = 0x900
    }

    /// <summary>
    /// Defines the possible led colors for <see cref="ZF10Led"/> and <see cref="ZF10MultiLed"/>
    /// </summary>
    public enum ZF10LedColor
    {
        OFF     = 0x0,
        RED     = 0x1,
        GREEN   = 0x2,
        YELLOW  = 0x3
    }

    public enum ZF10Beep
    {
        BEEP = 0x0
    }
}
