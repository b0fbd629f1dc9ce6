/*
 * Wraps a native fingerprint template. A template can be created empty, filled by Encoder.Encode
 * or by SetData from bytes in a named format, read back as bytes with GetData, and passed to
 * Matcher.Match. The properties reach the template's native settings by name on the same handle.
 * Quality, CodingType and HasShapeData are read-only here, while the others can also be written.
 * Format and Subformat cross the native boundary as StringValue texts.
 */
using System;
using Misazo.Afis.FingerCode3.Enums;

namespace Misazo.Afis.FingerCode3
{
    public class Template : SDKBaseClass
    {
        public Template()
        {
            // Init is called before FC3CreateTemplate, which writes the new handle into the
            // inherited field.
            MisazoFingerCode3Wrapper.Init();
            MisazoFingerCode3Wrapper.GenerateException(this, MisazoFingerCode3Wrapper.FC3CreateTemplate(ref handle));
        }

        /// <summary>
        /// Wraps an existing handle, which this object then destroys on Dispose.
        /// </summary>
        public Template(IntPtr handle) : base(handle) { }

        public byte[] GetData()
        {
            FC3Exception.ErrorCode ec = FC3Exception.ErrorCode.SUCCESS;
            byte[] barrTemplateData = null;
            // The first call goes with a null buffer and size 0. On ERROR_TEMPLATE_SIZE an array
            // of the reported size is allocated and the call is repeated. If the first call
            // already succeeds, null is returned.
            UIntPtr uiSize = UIntPtr.Zero;
            do
            {
                ec = MisazoFingerCode3Wrapper.FC3GetTemplateData(handle, barrTemplateData, ref uiSize);
                if (ec == FC3Exception.ErrorCode.ERROR_TEMPLATE_SIZE)
                    barrTemplateData = new byte[(int)uiSize];
            } while (ec == FC3Exception.ErrorCode.ERROR_TEMPLATE_SIZE);
            MisazoFingerCode3Wrapper.GenerateException(this, ec);
            return barrTemplateData;
        }

        public void SetData(byte[] Data, TemplateFormat Format)
        {
            FC3Exception.ErrorCode ec = FC3Exception.ErrorCode.SUCCESS;
            // Data.Length is read before the native call, so a null Data throws
            // NullReferenceException. The format goes through StringEnum.GetStringValue, and the
            // attribute text of ISO19794_2_2005 is "ISO/IEC 19794-2:2005".
            ec = MisazoFingerCode3Wrapper.FC3SetTemplateData(handle, Data, (UIntPtr)Data.Length, Misazo.Afis.FingerCode3.Enums.StringEnum.GetStringValue(Format));
            MisazoFingerCode3Wrapper.GenerateException(this, ec);
        }

        /// <summary>
        /// The integer properties read and write the native setting of the same name on this
        /// template's handle.
        /// </summary>
        public int FingerPosition
        {
            get
            {
                return GetPropertyLong("FingerPosition");
            }
            set
            {
                SetProperty("FingerPosition", value);
            }
        }

        public int FingerPositionSet
        {
            get
            {
                return GetPropertyLong("FingerPositionSet");
            }
            set
            {
                SetProperty("FingerPositionSet", value);
            }
        }

        public int ImpressionType
        {
            get
            {
                return GetPropertyLong("ImpressionType");
            }
            set
            {
                SetProperty("ImpressionType", value);
            }
        }
        public int CaptureEquipmentCertification
        {
            get
            {
                return GetPropertyLong("CaptureEquipmentCertification");
            }
            set
            {
                SetProperty("CaptureEquipmentCertification", value);
            }
        }
        public int CaptureDeviceTypeID
        {
            get
            {
                return GetPropertyLong("CaptureDeviceTypeID");
            }
            set
            {
                SetProperty("CaptureDeviceTypeID", value);
            }
        }
        /// <summary>
        /// Read as a double through GetPropertyDouble, with no setter.
        /// </summary>
        public double
            Quality
        {
            get
            {
                return GetPropertyDouble("Quality");
            }
        }
        /// <summary>
        /// Unlike Encoder.CodingType, this one has no setter.
        /// </summary>
        public int CodingType
        {
            get
            {
                return GetPropertyLong("CodingType");
            }
        }
        public SubFormats
            Subformat
        {
            get
            {
                return Misazo.Afis.FingerCode3.Enums.StringEnum.Parse<SubFormats>(GetProperty("Subformat"));
            }
            set
            {
                SetProperty("Subformat", Misazo.Afis.FingerCode3.Enums.StringEnum.GetStringValue(value));
            }
        }
        /// <summary>
        /// True only when the native integer is exactly 1.
        /// </summary>
        public bool HasShapeData
        {
            get
            {
                return (1 == GetPropertyLong("HasShapeData"));
            }
        }
        public int MinutiaeMinCount
        {
            get
            {
                return GetPropertyLong("MinutiaeMinCount");
            }
            set
            {
                SetProperty("MinutiaeMinCount", value);
            }
        }
        public int MinutiaeMaxCount
        {
            get
            {
                return GetPropertyLong("MinutiaeMaxCount");
            }
            set
            {
                SetProperty("MinutiaeMaxCount", value);
            }
        }
        public int
            MinutiaeSort
        {
            get
            {
                return GetPropertyLong("MinutiaeSort");
            }
            set
            {
                SetProperty("MinutiaeSort", value);
            }
        }
        public int MaxSize
        {
            get
            {
                return GetPropertyLong("MaxSize");
            }
            set
            {
                SetProperty("MaxSize", value);
            }
        }
        /// <summary>
        /// Parsed from, and written as, the StringValue text of TemplateFormat through StringEnum.
        /// </summary>
        public TemplateFormat
            Format
        {
            get
            {
                return Misazo.Afis.FingerCode3.Enums.StringEnum.Parse<TemplateFormat>(GetProperty("Format"));
            }
            set
            {
                SetProperty("Format", Misazo.Afis.FingerCode3.Enums.StringEnum.GetStringValue(value));
            }
        }
    }
}
