/*
 * Wraps one loaded frame grabber handle of the capture driver as a Device. Settings and queries
 * call the shared VC3LibHandler with the handle and the current Channel, and Check turns any
 * nonzero return into a DeviceErrorException whose text comes from two lazily loaded error tables.
 * Start registers managed delegates as native callbacks; when they fire, images are copied out of
 * native memory into Image objects and the public events are raised. Dispose stops a running
 * capture and unloads the grabber, after which the handle is zero.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using Misazo.Afis.FingerCode3;

namespace Misazo.Imaging.Capturing
{
    /// <summary>
    /// A frame grabber driven through the version 1 functions of the capture driver. The native
    /// callbacks arrive on the driver's capture thread, and the events are raised from there.
    /// </summary>
    internal class VC3Device : Device
    {
        /// <summary>
        /// Both tables are loaded together on the first ErrorText call and shared by all devices.
        /// vcErrors is assigned last and is the one tested, so a non-null vcErrors means fgErrors
        /// is already set.
        /// </summary>
        private static VCErrorDefinisions vcErrors;
        private static VCErrorDefinisions fgErrors;

        private readonly DeviceIdentity deviceID;
        private int handle;
        private CaptureMode captureMode = CaptureMode.PLAIN_FINGER;
        private CameraType cameraType;
        private ColorMode colorMode;
        private Property property;
        /// <summary>
        /// Set and cleared by the start and stop callbacks, so it follows the driver's
        /// notifications rather than the return of Start and Stop.
        /// </summary>
        private bool capturing;
        /// <summary>
        /// Records the last successful Freeze call, not a value read back from the driver.
        /// </summary>
        private bool freezed;

        // The delegates stay referenced while the driver holds their pointers.
        private CBOnStart_VC onStartCallback;
        private CBOnStop_VC onStopCallback;
        private CBOnImage_VC onImageCallback;
        private CBOnDetect_VC onDetectCallback;
        private CBOnError_VC onErrorCallback;
        private CBOnWarning_VC onWarningCallback;
        private CBOnFGEvent_VC onFGEventCallback;
        private DeviceEvent onDeviceEvent;

        public event OnStart OnStart;
        public event OnStop OnStop;
        public event OnImage OnImage;
        public event OnError OnError;
        public event OnDetect OnDetect;
        public event OnWarning OnWarning;

        /// <summary>
        /// The first subscriber turns the driver's device events on.
        /// </summary>
        public event DeviceEvent OnDeviceEvent
        {
            add
            {
                // Device events are enabled on the driver only once, with the Channel current at
                // the first subscription. Later subscribers just join the multicast delegate, and
                // removing the last one leaves the driver events enabled.
                if (onFGEventCallback == null)
                {
                    onFGEventCallback = FGEventReceive;
                    Check(Lib.EnableFGEvents_func(handle, Channel, onFGEventCallback, IntPtr.Zero));
                }
                onDeviceEvent += value;
            }
            remove { onDeviceEvent -= value; }
        }

        internal VC3Device(DeviceIdentity deviceID, int handle)
        {
            this.deviceID = deviceID;
            this.handle = handle;
            property = new Property(this);
            // The first camera type and colour mode the driver lists become the defaults, falling
            // back to NO_CAMERA and GRAY_8 when a list is empty. SetCamera is not called here, so
            // the driver keeps its own setting until one of these properties is assigned.
            CameraType[] cameras = GetCameraTypes();
            ColorMode[] colors = ColorModes;
            cameraType = cameras.Length > 0 ? cameras[0] : CameraType.NO_CAMERA;
            colorMode = colors.Length > 0 ? colors[0] : ColorMode.GRAY_8;
        }

        private static VC3LibHandler Lib
        {
            get { return VC3LibHandler.GetInstance(); }
        }

        internal int Handle
        {
            get { return handle; }
        }

        /// <summary>
        /// The text of a driver error code, from the table its ErrorType names.
        /// </summary>
        internal static string ErrorText(uint code)
        {
            // The driver reports whether a code is a frame grabber error, and that answer picks
            // the FG or the VC table.
            return ErrorText(Lib.Is_FG_Error_func(code) ? ErrorType.FG : ErrorType.VC, code);
        }

        internal static string ErrorText(ErrorType type, uint code)
        {
            if (vcErrors == null)
            {
                VCErrorDefinisions vc = new VCErrorDefinisions();
                vc.LoadFromRes("VCErrors.xml");
                VCErrorDefinisions fg = new VCErrorDefinisions();
                fg.LoadFromRes("FGErrors.xml");
                fgErrors = fg;
                vcErrors = vc;
            }
            return (type == ErrorType.FG ? fgErrors : vcErrors).GetErrorMessage((int)code);
        }

        private static void Check(uint rc)
        {
            if (rc != 0)
                throw new DeviceErrorException(ErrorText(rc), rc);
        }

        private delegate uint ListCall<T>(T[] list, ref uint size);

        /// <summary>
        /// The driver's two-step lists: a null list gives the count, then the list is filled.
        /// </summary>
        private static T[] List<T>(ListCall<T> call)
        {
            // The first call, with a null array, asks only for the count. For example, a driver
            // reporting 3 cameras gives size 3, then a 3-element array and a second call that
            // fills it. With a count of zero the second call is skipped and an empty array is
            // returned.
            uint size = 0;
            Check(call(null, ref size));
            T[] list = new T[size];
            if (size > 0)
                Check(call(list, ref size));
            return list;
        }

        /// <summary>
        /// Copies a native BITMAPINFO image and converts it with the FingerCode3 DIB converter.
        /// </summary>
        private static Image ImageFrom(IntPtr pImage)
        {
            if (pImage == IntPtr.Zero)
                return null;
            // Reads the BITMAPINFOHEADER fields: header size at offset 0, width at 4, height at 8
            // (negative for top-down rows, hence Abs) and bit count at 14.
            int headerSize = Marshal.ReadInt32(pImage);
            int width = Marshal.ReadInt32(pImage, 4);
            int height = Math.Abs(Marshal.ReadInt32(pImage, 8));
            int bits = Marshal.ReadInt16(pImage, 14);
            // the palette (biClrUsed entries, 256 for 8 bits) and a BITMAPINFOHEADER's three bitfield masks lie before the pixels
            int extra = bits == 8 ? 256 * 4 : Marshal.ReadInt32(pImage, 32) * 4 + (Marshal.ReadInt32(pImage, 16) == 3 && headerSize == 40 ? 12 : 0);
            // Rows are padded to multiples of 4 bytes. For width 500 at 8 bits, (4000+31)/32*4
            // gives 500 bytes per row; with height 400, a 40-byte header and a 1024-byte palette,
            // the copy is 40+1024+200000 = 201064 bytes.
            int length = headerSize + extra + ((width * bits + 31) / 32) * 4 * height;
            byte[] dib = new byte[length];
            // The whole DIB is copied into managed memory so the native buffer can be released
            // right afterwards, as GetImage does.
            Marshal.Copy(pImage, dib, 0, length);
            return MisazoFingerCode3Wrapper.ImageFrom(dib);
        }

        #region native callbacks
        private void StartReceive(int nFGHandle, uint nChannel, IntPtr pClientData)
        {
            capturing = true;
            OnStart?.Invoke(this, new DeviceEventBaseArgs(nChannel));
        }

        private void StopReceive(int nFGHandle, uint nChannel, IntPtr pClientData)
        {
            capturing = false;
            OnStop?.Invoke(this, new DeviceEventBaseArgs(nChannel));
        }

        private void ImageReceive(int nFGHandle, uint nChannel, IntPtr pImage, IntPtr pClientData)
        {
            // Copying the event to a local means a subscriber removed meanwhile can't null it
            // between the test and the call. The image is converted only when someone is
            // listening.
            OnImage handler = OnImage;
            if (handler != null)
                handler(this, new ImageEventArgs(nChannel, ImageFrom(pImage)));
        }

        private void DetectReceive(int nFGHandle, uint nChannelNo, int nType, IntPtr pImage, IntPtr pClientData)
        {
            OnDetect handler = OnDetect;
            if (handler != null)
                handler(this, new DetectEventArgs(nChannelNo, nType, ImageFrom(pImage)));
        }

        private void ErrorReceive(int nFGHandle, uint nChannel, string szErrMsg, IntPtr pClientData)
        {
            OnError?.Invoke(this, new ErrorEventArgs(nChannel, szErrMsg));
        }

        private void WarningReceive(int nFGHandle, uint nChannel, StringBuilder szWarningMsg, IntPtr pClientData)
        {
            OnWarning?.Invoke(this, new WarningEventArgs(nChannel, szWarningMsg.ToString()));
        }

        private void FGEventReceive(int nFGHandle, uint nChannel, DeviceIdentity eID, uint nEventType, IntPtr pClientData)
        {
            onDeviceEvent?.Invoke(this, new DeviceEventArgs(nChannel, eID, nEventType));
        }
        #endregion

        /// <summary>
        /// Drops all subscribers but leaves the driver's device events enabled, because
        /// onFGEventCallback is kept; a later OnDeviceEvent subscriber therefore does not enable
        /// them again.
        /// </summary>
        public void ClearEventSubscriptions()
        {
            OnStart = null;
            OnStop = null;
            OnImage = null;
            OnError = null;
            OnDetect = null;
            OnWarning = null;
            onDeviceEvent = null;
        }

        public DeviceIdentity DeviceID
        {
            get { return deviceID; }
        }

        public CameraType[] GetCameraTypes()
        {
            return List<CameraType>((CameraType[] l, ref uint n) => Lib.AvailableCameras_func(handle, l, ref n));
        }

        public uint Channel { get; set; }

        public DeviceInformations[] GetDeviceInformations()
        {
            return List<DeviceInformations>((DeviceInformations[] l, ref uint n) => Lib.AvailableDevices_func(handle, l, ref n));
        }

        public CameraType CameraType
        {
            get { return cameraType; }
            set
            {
                // SetCamera always sends both the camera type and the colour mode, so the new
                // camera is paired with the stored colour mode. The field changes only after the
                // driver accepts the call, and ColorMode's setter mirrors this.
                Check(Lib.SetCamera_func(handle, Channel, value, colorMode));
                cameraType = value;
            }
        }

        public CaptureMode CaptureMode
        {
            get { return captureMode; }
            // Only stored here; it takes effect when Start passes it to StartCapture.
            set { captureMode = value; }
        }

        public Property Property
        {
            get { return property; }
            set { property = value; }
        }

        public ColorMode ColorMode
        {
            get { return colorMode; }
            set
            {
                Check(Lib.SetCamera_func(handle, Channel, cameraType, value));
                colorMode = value;
            }
        }

        public ColorMode[] ColorModes
        {
            get { return List<ColorMode>((ColorMode[] l, ref uint n) => Lib.AvailableColorModes_func(handle, l, ref n)); }
        }

        public CaptureMode[] CaptureModes
        {
            get { return List<CaptureMode>((CaptureMode[] l, ref uint n) => Lib.AvailableDetections_func(handle, l, ref n)); }
        }

        public double Contamination
        {
            get
            {
                double level = 0;
                Check(Lib.ContaminationDetection_func(handle, Channel, ref level));
                return level;
            }
        }

        public string DisplayText
        {
            // Passes value.Length along with the text; a null value throws before the driver is
            // called.
            set { Check(Lib.SetDisplayText_func(handle, value, value.Length)); }
        }

        public void Start()
        {
            onStartCallback = StartReceive;
            onStopCallback = StopReceive;
            onImageCallback = ImageReceive;
            onDetectCallback = DetectReceive;
            onErrorCallback = ErrorReceive;
            onWarningCallback = WarningReceive;
            // Callbacks are registered in two calls: start and stop through SetCallbacks, then
            // image, detect, error and warning through StartCapture, together with the stored
            // captureMode and Channel.
            Check(Lib.SetCallbacks_func(handle, Channel, onStartCallback, onStopCallback));
            Check(Lib.StartCapture_func(handle, Channel, captureMode, onImageCallback, onDetectCallback, onErrorCallback, onWarningCallback, IntPtr.Zero));
        }

        public void Stop()
        {
            Check(Lib.StopCapture_func(handle, Channel));
        }

        public void Freeze(bool status)
        {
            Check(Lib.Freeze_func(handle, Channel, status));
            freezed = status;
        }

        private uint ActiveDevice
        {
            get
            {
                uint index = 0;
                Check(Lib.GetActiveDevice_func(handle, ref index));
                return index;
            }
        }

        public DialogType[] AvailableDialogs()
        {
            // The active device index is read once before List runs, so both of its calls ask
            // about the same device.
            uint index = ActiveDevice;
            return List<DialogType>((DialogType[] l, ref uint n) => Lib.AvailableDialogs_func(handle, index, l, ref n));
        }

        public void ShowDialog(DialogType dlgType)
        {
            Check(Lib.ShowDialog_func(handle, dlgType, ActiveDevice));
        }

        public bool IsCapturing
        {
            get { return capturing; }
        }

        public bool IsFreezed
        {
            get { return freezed; }
        }

        public object GetCurrentFrameInfo(FrameInfoTypes frameInfoType)
        {
            // One pointer-sized cell, zeroed first, that the driver fills with a pointer to its
            // info block; it is freed in every case. The score is the first 32-bit value of that
            // block, and any type other than E_LIFENESS_INFO_1 comes back as a plain LifenessInfo.
            IntPtr pInfo = Marshal.AllocHGlobal(IntPtr.Size);
            try
            {
                Marshal.WriteIntPtr(pInfo, IntPtr.Zero);
                Check(Lib.CurrentFrameInfo_func(handle, Channel, frameInfoType, pInfo));
                int score = Marshal.ReadInt32(Marshal.ReadIntPtr(pInfo));
                if (frameInfoType == FrameInfoTypes.E_LIFENESS_INFO_1)
                    return new LifenessInfo_1(score);
                return new LifenessInfo(score);
            }
            finally
            {
                Marshal.FreeHGlobal(pInfo);
            }
        }

        public Image GetImage()
        {
            IntPtr pImage = IntPtr.Zero;
            // The driver's image buffer is converted while still valid and released in finally,
            // even when conversion throws.
            Check(Lib.GetImage_func(handle, Channel, ref pImage));
            try
            {
                return ImageFrom(pImage);
            }
            finally
            {
                Lib.FreeImage_func(handle, pImage);
            }
        }

        public void Dispose()
        {
            // A zero handle marks a disposed device, so a second Dispose does nothing.
            if (handle == 0)
                return;
            // The return codes of stop and unload are not checked, so a driver error does not
            // prevent the handle from being cleared.
            if (capturing)
                Lib.StopCapture_func(handle, Channel);
            Lib.UnLoadFG_func(handle);
            handle = 0;
        }
    }
}
