/*
 * Declares the format enums, where each member carries a StringValue text. Encoder and Template
 * pass these texts through StringEnum, not the numbers, in their native property calls.
 */
using System.Collections.Generic;


using Misazo.Afis.FingerCode3.Enums;

namespace Misazo.Afis.FingerCode3.Enums
{
    /// <summary>
    /// SubFormats
    /// </summary>
    public enum SubFormats
    {
        /// <summary>
        /// SubFormats is the type of Template.Subformat, which exchanges these texts as the native
        /// "Subformat" property.
        /// </summary>
        [StringValue("Default")]
        Default         = 0,
        [StringValue("Stripped")]
        Stripped        = 1
    }

    /// <summary>
    /// List of Template Formats
    /// </summary>
    public enum TemplateFormat
    {
        /// <summary>
        /// The numeric values run from 0 to 14 without gaps. The attribute text is what goes to
        /// native code, so changing a text changes what is sent.
        /// </summary>
        [StringValue("ISO/IEC 19794-2:2005")]
        ISO19794_2_2005                 = 0,
        [StringValue("ANSI INCITS 378-2004")]
        ANSI378_2004                    = 1,
        [StringValue("Misazo")]
        Misazo                        = 2,
        [StringValue("MINEX Min:A")]
        MINEX_Min_A                     = 3,
        /// <summary>
        /// These ISO entries differ from the base standard text only by the suffix, from :0001
        /// through :001C.
        /// </summary>
        [StringValue("ISO/IEC 19794-2:2005:0001")]
        ISO19794_2_2005_0001              = 4,
        [StringValue("ISO/IEC 19794-2:2005:0002")]
        ISO19794_2_2005_0002              = 5,
        [StringValue("ISO/IEC 19794-2:2005:0003")]
        ISO19794_2_2005_0003              = 6, 
        [StringValue("ISO/IEC 19794-2:2005:0004")]
        ISO19794_2_2005_0004              = 7, 
        [StringValue("ISO/IEC 19794-2:2005:0005")]
        ISO19794_2_2005_0005              = 8, 
        [StringValue("ISO/IEC 19794-2:2005:0006")]
        ISO19794_2_2005_0006              = 9, 
        [StringValue("ISO/IEC 19794-2:2005:0019")]
        ISO19794_2_2005_0019              = 10, 
        [StringValue("ISO/IEC 19794-2:2005:001A")]
        ISO19794_2_2005_001A              = 11, 
        [StringValue("ISO/IEC 19794-2:2005:001B")]
        ISO19794_2_2005_001B              = 12, 
        [StringValue("ISO/IEC 19794-2:2005:001C")]
        ISO19794_2_2005_001C              = 13, 
        [StringValue("MisazoMatchOnCardSmartMatch")]
        MisazoMatchOnCardSmartMatch     = 14
    }
}
