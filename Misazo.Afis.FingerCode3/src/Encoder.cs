/*
 * Turns a System.Drawing image into a native fingerprint template through the encoder handle held
 * by the SDKBaseClass base. Both constructors end by registering ProgressReceive as the native
 * progress callback on that handle, and ProgressReceive forwards percentages to the public
 * Progress event. Encode writes the image out as BMP bytes, creates an empty Template and has
 * native code fill it. The properties read and write named native settings on the same handle.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using Misazo.Afis.FingerCode3.Enums;

namespace Misazo.Afis.FingerCode3
{
    public class Encoder : SDKBaseClass
    {
        /// <summary>
        /// Holds the delegate handed to native code in InitCallbacks, so it cannot be collected
        /// while this Encoder is alive and the native side may still call it.
        /// </summary>
        MisazoFingerCode3Wrapper.InternProgressCallBack handlerProgress;
        public delegate void ProgressCallBack(int PercentCompleted, IntPtr UserData);
        public event ProgressCallBack Progress;

        private event MisazoFingerCode3Wrapper.InternProgressCallBack internProgress;

        /// <summary>
        /// Target of the native progress callback: it forwards the percentage and user-data pointer
        /// unchanged and does nothing when Progress has no subscriber.
        /// </summary>
        private void ProgressReceive(int PercentCompleted, IntPtr UserData)
        {
            if (Progress != null)
                Progress(PercentCompleted, UserData);
        }

        public Encoder()
        {
            // Init runs before the handle exists, and FC3CreateEncoder writes the new native
            // handle into the inherited field through ref.
            MisazoFingerCode3Wrapper.Init();
            MisazoFingerCode3Wrapper.GenerateException(this, MisazoFingerCode3Wrapper.FC3CreateEncoder(ref handle));
            InitCallbacks();
        }

        /// <summary>
        /// Wraps an existing native encoder handle without calling Init. The base class then owns
        /// that handle and destroys it on Dispose.
        /// </summary>
        public Encoder(IntPtr handle) : base(handle) { InitCallbacks(); }


        /// <summary>
        /// Runs after handle is set in each constructor, because the callback is registered on that
        /// handle. The user data given here is IntPtr.Zero.
        /// </summary>
        internal void InitCallbacks()
        {
            handlerProgress = ProgressReceive;
            MisazoFingerCode3Wrapper.GenerateException(this, MisazoFingerCode3Wrapper.FC3EncodeSetProgressCallBack(handle, handlerProgress, System.IntPtr.Zero));
            internProgress += handlerProgress;
        }

        public Template Encode(Image FingerImage)
        {
            FC3Exception.ErrorCode ec = FC3Exception.ErrorCode.SUCCESS;
            MemoryStream sFingerImage = new MemoryStream();
            // The image is re-encoded as BMP in memory whatever its source format, and the whole
            // byte array goes to FC3Encode with its length.
            FingerImage.Save(sFingerImage, ImageFormat.Bmp);
            byte[] barrFingerImage = sFingerImage.ToArray();

            Template tReturn = new Template();
            ec = MisazoFingerCode3Wrapper.FC3Encode(handle, barrFingerImage, (UIntPtr)barrFingerImage.Length, tReturn.Handle);
            // On failure the new template's native handle is released before the error code
            // reaches GenerateException, so a failed encode does not leave it allocated.
            if (ec != FC3Exception.ErrorCode.SUCCESS)
                tReturn.Dispose();
            MisazoFingerCode3Wrapper.GenerateException(this, ec);
            return tReturn;
        }

        #region Properties
        /// <summary>
        /// Each integer property here reads or writes the native setting of the same name on this
        /// encoder's handle through the base class helpers.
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
        public int CodingType
        {
            get
            {
                return GetPropertyLong("CodingType");
            }
            set
            {
                SetProperty("CodingType", value);
            }
        }
        /// <summary>
        /// Stored natively as an integer: the setter writes 1 or 0, and the getter returns true
        /// only for exactly 1.
        /// </summary>
        public bool UseShapeCoding
        {
            get
            {
                return (1 == GetPropertyLong("UseShapeCoding"));
            }
            set
            {
                SetProperty("UseShapeCoding", value ? 1 : 0);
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
        /// Crosses the native boundary as text through StringEnum. The TemplateFormat attributes
        /// hold texts such as "ANSI INCITS 378-2004" for ANSI378_2004.
        /// </summary>
        public TemplateFormat Format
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
        #endregion
    }
}
