using Misazo.Imaging.Capturing.Enums;
using Misazo.Imaging.Capturing.VC3Api;
using System;
using System.Drawing;
namespace Misazo.Imaging.Capturing
{
    public delegate void OnStart(object sender, DeviceEventBaseArgs e);
    public delegate void OnStop(object sender, DeviceEventBaseArgs e);
    public delegate void OnImage(object sender, ImageEventArgs e);
    public delegate void OnError(object sender, ErrorEventArgs e);
    public delegate void DeviceEvent(object sender, DeviceEventArgs e);
    public delegate void OnDetect(object sender, DetectEventArgs e);
    public delegate void OnWarning(object sender, WarningEventArgs e);

    /// <summary>
    /// Common contract for all scanner drivers; Dispose is expected to release the native device.
    /// </summary>
    public interface Device : IDisposable
    {
        #region Events
        /// <summary>
        /// Triggered when <see cref="AssignDeviceMsg"/> has triggered the OnStart message
        /// </summary>
        event OnStart OnStart;
    
        /// <summary>
        /// Triggered when capturing is stopped
        /// </summary>
        event OnStop OnStop;
    
        /// <summary>
        /// Triggered when there is a new calculated image available
        /// </summary>
        event OnImage OnImage;
    
        /// <summary>
        /// Triggered when the captuing unit emits an error event
        /// </summary>
        event OnError OnError;
    
        /// <summary>
        /// Triggered when the capturing unit changes any imporant internal settings
        /// like resolution, devicestatus. Property Devicestatus
        /// </summary>
        event DeviceEvent OnDeviceEvent;

        event OnDetect OnDetect;

        event OnWarning OnWarning;
        #endregion
        /// <summary>
        /// Detaches all handlers so a disposed device does not keep subscribers alive.
        /// </summary>
        void ClearEventSubscriptions();

        DeviceIdentity DeviceID { get; }

        CameraType[] GetCameraTypes();
        

        /// <summary>
        /// Selects which channel of a multi-channel device is used for capture.
        /// </summary>
        uint Channel { get; set; }

        DeviceInformations[] GetDeviceInformations();

        CameraType CameraType { get; set; }

        CaptureMode CaptureMode { get; set; }

        Property Property { get; set; }

        ColorMode ColorMode { get; set; }

        /// <summary>
        /// Only modes listed here can be assigned to ColorMode for the current device.
        /// </summary>
        ColorMode[] ColorModes { get; }

        CaptureMode[] CaptureModes { get;}

        double Contamination { get; }

        /// <summary>
        /// Write-only; text is sent to the device display and cannot be read back.
        /// </summary>
        string DisplayText { set; }

        /// <summary>
        /// Starts the capturing engine
        /// </summary>
        void Start();

        /// <summary>
        /// Stops the capturing engine
        /// </summary>
        void Stop();

        /// <summary>
        /// Freezes the capturing depending on bool value
        /// </summary>
        void Freeze(bool status);

        /// <summary>
        /// Shows internal specialized settings dialogs. Use GetAvailableDialogs to check
        /// what dialogs are supported by a device
        /// </summary>
        DialogType[] AvailableDialogs();

        /// <summary>
        /// Pass only a value returned by AvailableDialogs.
        /// </summary>
        void ShowDialog(DialogType dlgType);
    
        bool IsCapturing { get; }

        /// <summary>
        /// True after Freeze(true) until Freeze(false); capturing may still count as running.
        /// </summary>
        bool IsFreezed { get; }

        /// <summary>
        /// Get additional information about the last image, which is calculated. What FrameInfoTypes have to be queried depends on the used device.
        /// </summary>
        /// <param name="frameInfoType">the type of information</param>
        /// <returns>the requested frame info</returns>
        object GetCurrentFrameInfo(FrameInfoTypes frameInfoType);
      
        /// <summary>
        /// Returns the currently captured image
        /// </summary>
        System.Drawing.Image GetImage();
    }
}
