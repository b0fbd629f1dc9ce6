using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Reflection;
using Misazo.Imaging.Capturing;
using Misazo.Imaging.Capturing.VC3Api;

namespace Misazo.Imaging.Capturing
{
    /// <summary>
    /// Loads the vendor capture library once and exposes each exported function as a delegate
    /// property. Every export must resolve when the instance is constructed, and the library stays
    /// loaded until the instance is finalized. All delegates use the Cdecl convention and must keep
    /// matching the native calling convention and parameter types exactly, or the stack and
    /// arguments get corrupted.
    /// </summary>
    internal class VC3LibHandler
    {
        /// <summary>
        /// Singleton-Pattern
        /// </summary>
        public static VC3LibHandler GetInstance()
        {
            // Creation is lazy, so the library is loaded on the first call rather than when the
            // program starts. If the constructor throws, m_soInstance stays null and the next call
            // tries to load the library again.
            if (m_soInstance == null)
            {
                // This call can throw if the library or any of its exports cannot be found. The
                // exception reaches the caller of GetInstance.
                m_soInstance = new VC3LibHandler();
            }

            // Every caller gets the same instance, so all handles obtained through these delegates
            // belong to one loaded copy of the library.
            return m_soInstance;
        }


        /// <summary>
        /// Load the DLL libraries
        /// </summary>
        private VC3LibHandler()
        {
            // The library file name is built from the name of this assembly's first module, which
            // lets a renamed build look for a library with the matching prefix.
            Module asmMod = Assembly.GetExecutingAssembly().GetModules()[0];
            // This is the default name, and its "Misazo" prefix is the part that gets replaced
            // below.
            string strModName = "MisazoVC3.dll";
            string s = asmMod.Name;
            // Only the text before the first dot is used. For example, a module named
            // "Foo.Sample.dll" gives "Foo", so the library name becomes "FooVC3.dll".
            string[]slist = s.Split('.');
            // Split always returns at least one element, so the replacement always runs. A module
            // name with no dot is used whole.
            if (slist.Length > 0)
                strModName = strModName.Replace("Misazo", slist[0]);
            
            // A bare file name with no path, so Windows looks for the library along its standard
            // DLL search order, starting with the application directory.
            m_pDll = Win32.LoadLibrary(strModName);

            // Get the procedures from Library
            if (m_pDll != IntPtr.Zero)
            {
                //Version 1
                LoadFunctionsV1();

                //Version 2
                LoadFunctionsV2();
            }
            else
            {
                // If loading fails, no delegates are created and no instance is published.
                throw new Exception("Load library failed!");
            }
        }

        /// <summary>
        /// Destructor of the class
        /// </summary>
        ~VC3LibHandler()
        {
            // The handle is zero only if the library was never loaded or has already been freed,
            // so the library is never freed twice.
            if (m_pDll != IntPtr.Zero)
            {
                // After this call, every delegate obtained from this instance points into unloaded
                // code and must not be called again.
                bool result = Win32.FreeLibrary(m_pDll);
                if (result == false)
                {
                    throw new Exception("Free library failed!");
                }
                // The handle is cleared only after FreeLibrary succeeds.
                m_pDll = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Load the procedures of version 1 of the dll and wrap it in delegate
        /// </summary>
        private void LoadFunctionsV1()
        {
            // GetDelegateForFunctionPointer throws if GetProcAddress returns zero, so a missing
            // export makes the whole constructor fail. Export names are case-sensitive and must
            // match the library exactly.
            LoadFG_func = (LoadFG)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "LoadFG"), typeof(LoadFG));
            GetFGInfo_func = (GetFGInfo)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "GetFGInfo"), typeof(GetFGInfo));
            AvailableFG_func = (AvailableFG)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "AvailableFG"), typeof(AvailableFG));
            GetVCErrorDescription_func = (GetVCErrorDescription)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "GetVCErrorDescription"), typeof(GetVCErrorDescription));
            GetLastFGError_func = (GetLastFGError)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "GetLastFGError"), typeof(GetLastFGError));
            Is_FG_Error_func = (Is_FG_Error)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "Is_FG_Error"), typeof(Is_FG_Error));
            UnLoadFG_func = (UnLoadFG)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "UnLoadFG"), typeof(UnLoadFG));
            GetVCVersion_func = (GetVCVersion)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "GetVCVersion"), typeof(GetVCVersion));
            AvailableDevices_func = (AvailableDevices)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "AvailableDevices"), typeof(AvailableDevices));
            SetCallbacks_func = (SetCallbacks)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "SetCallbacks"), typeof(SetCallbacks));
            StartCapture_func = (StartCapture)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "StartCapture"), typeof(StartCapture));
            StopCapture_func = (StopCapture)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "StopCapture"), typeof(StopCapture));
            AvailableFGProperties_func = (AvailableFGProperties)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "AvailableFGProperties"), typeof(AvailableFGProperties));
            SetFGProperty_func = (SetFGProperty)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "SetFGProperty"), typeof(SetFGProperty));
            GetFGProperty_func = (GetFGProperty)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "GetFGProperty"), typeof(GetFGProperty));
            AvailableCameras_func = (AvailableCameras)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "AvailableCameras"), typeof(AvailableCameras));
            SetCamera_func = (SetCamera)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "SetCamera"), typeof(SetCamera));
            AvailableColorModes_func = (AvailableColorModes)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "AvailableColorModes"), typeof(AvailableColorModes));
            AvailableDetections_func = (AvailableDetections)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "AvailableDetections"), typeof(AvailableDetections));
            Freeze_func = (Freeze)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "Freeze"), typeof(Freeze));
            ContaminationDetection_func = (ContaminationDetection)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "ContaminationDetection"), typeof(ContaminationDetection));
            EnableFGEvents_func = (EnableFGEvents)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "EnableFGEvents"), typeof(EnableFGEvents));
            ShowDialog_func = (ShowDialog)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "ShowDialog"), typeof(ShowDialog));
            AvailableDialogs_func = (AvailableDialogs)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "AvailableDialogs"), typeof(AvailableDialogs));
            GetImage_func = (GetImage)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "GetImage"), typeof(GetImage));
            FreeImage_func = (FreeImage)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "FreeImage"), typeof(FreeImage));
            CurrentFrameInfo_func = (CurrentFrameInfo)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "CurrentFrameInfo"), typeof(CurrentFrameInfo));
            GetActiveDevice_func = (GetActiveDevice)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "GetActiveDevice"), typeof(GetActiveDevice));
            SetDisplayText_func = (SetDisplayText)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "SetDisplayText"), typeof(SetDisplayText));
            // These exports belong to the version 1 interface. They are loaded before the version
            // 2 exports, and the library has to provide both sets.
            SetActiveDevice_func = (SetActiveDevice)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "SetActiveDevice"), typeof(SetActiveDevice));
        }

        /// <summary>
        /// Load the procedures of version 2 of the dll and wrap it in delegate
        /// </summary>
        private void LoadFunctionsV2()
        {
            // These are the version 2 (module and unit) exports. They are loaded right after the
            // version 1 set, and any missing one makes construction fail the same way.
            EnumVC3Modules_func = (EnumVC3Modules)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "EnumVC3Modules"), typeof(EnumVC3Modules));
            LoadVC3Module_func = (LoadVC3Module)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "LoadVC3Module"), typeof(LoadVC3Module));
            UnLoadVC3Module_func = (UnLoadVC3Module)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "UnLoadVC3Module"), typeof(UnLoadVC3Module));
            EnumVC3Units_func = (EnumVC3Units)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "EnumVC3Units"), typeof(EnumVC3Units));
            AttachVC3Unit_func = (AttachVC3Unit)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "AttachVC3Unit"), typeof(AttachVC3Unit));
            DetachVC3Unit_func = (DetachVC3Unit)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "DetachVC3Unit"), typeof(DetachVC3Unit));
            FreeVC3Mem_func = (FreeVC3Mem)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "FreeVC3Mem"), typeof(FreeVC3Mem));
            VC3UnitCapture_func = (VC3UnitCapture)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "VC3UnitCapture"), typeof(VC3UnitCapture));
            VC3BeginCapture_func = (VC3BeginCapture)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "VC3BeginCapture"), typeof(VC3BeginCapture));
            VC3EndCapture_func = (VC3EndCapture)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "VC3EndCapture"), typeof(VC3EndCapture));
            VC3PauseCapture_func = (VC3PauseCapture)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "VC3PauseCapture"), typeof(VC3PauseCapture));
            EnumVC3UnitFeatures_func = (EnumVC3UnitFeatures)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "EnumVC3UnitFeatures"), typeof(EnumVC3UnitFeatures));
            GetVC3Feature_func = (GetVC3Feature)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "GetVC3Feature"), typeof(GetVC3Feature));
            // Memory handed back through the version 2 enumeration functions is released with
            // FreeVC3Mem_func, not with a .NET or Win32 allocator.
            SetVC3Feature_func = (SetVC3Feature)Marshal.GetDelegateForFunctionPointer(Win32.GetProcAddress(m_pDll, "SetVC3Feature"), typeof(SetVC3Feature));
        }


        /// <summary>
        /// Load Framegrabber or Camera with the specified index
        /// </summary>
        /// <param name="eFramegrabberID">describes the framegrabber, use AvailableFG() to get a list of all installed framegrabbers</param>
        /// <param name="nFGHandle">Handle to the framegrabber object, NULL => Load failed</param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD DRMVC3_CC LoadFG(DeviceIdentity eFramegrabberID, int* nFGHandle);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint LoadFG(uint eFramegrabberID, ref int nFGHandle);
        /// <summary>
        /// On success, nFGHandle receives the handle that every other framegrabber function needs.
        /// It stays valid until UnLoadFG_func is called with it.
        /// </summary>
        public LoadFG LoadFG_func{get; private set;}

        /// <summary>
        /// Gets device specific informations, eg. serialnumber, capabilities ,..., of the framegrabber
        /// </summary>
        /// <param name="nFGHandle">pointer to the framegrabber object</param>
        /// <param name="szFrameGrabberInfo">Device information in XML format, the size of the device info can be get by calling this function with szFrameGrabberInfo = NULL and nLength = 0</param>
        /// <param name="nLength">length of the returning string szFrameGrabberInfo</param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD DRMVC3_CC GetFGInfo (const int nFGHandle, PCHAR szFrameGrabberInfo, UINT* nLength)
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint GetFGInfo(int nFGHandle, StringBuilder szFrameGrabberInfo, ref uint nLength);
        /// <summary>
        /// Call this once with a zero length to learn the size needed, then again with a buffer of
        /// that size: a StringBuilder with that capacity, which receives the ANSI text (PCHAR).
        /// </summary>
        public GetFGInfo GetFGInfo_func { get; private set; }

        /// <summary>
        /// Get list of available framegrabbers
        /// </summary>
        /// <param name="pFGs">array of DeviceIdentity structs which recieves the list of available framegrabbers. If pFGs is NULL, *nSize receives the required size of the array. Zero indicates that no framegrabber currently connected</param>
        /// <param name="nSize">pointer to value that receives the max numbers of entries in pFGs, after the call *nSize receives the number of framegrabbers</param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD DRMVC3_CC AvailableFG (DeviceIdentity* pFGs, UINT* nSize);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint AvailableFG([In][Out][MarshalAs(UnmanagedType.LPArray)]DeviceIdentity[] pFGs, ref uint nSize);
        /// <summary>
        /// Two calls are needed. First pass null with nSize 0 to get the count, then pass an array
        /// of that length with nSize set to it. A count of zero means no framegrabber is connected,
        /// and the second call should be skipped.
        /// </summary>
        public AvailableFG AvailableFG_func { get; private set; }

        /// <summary>
        /// Get a textual description of the vc-error number
        /// </summary>
        /// <param name="nErr">error number</param>
        /// <param name="szErrMsg">pointer to a string which receives the description</param>
        /// <param name="nLength">length of the returning string szErrMsg, if szErrMsg is NULL nLength receives the required length</param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD DRMVC3_CC GetVCErrorDescription (const unsigned int nErr, PCHAR szErrMsg, UINT* nLength);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint GetVCErrorDescription(int nErr, StringBuilder szErrMsg, ref uint nLength);
        /// <summary>
        /// The StringBuilder capacity must be at least nLength. When the buffer is null, the first
        /// call returns the length required.
        /// </summary>
        public GetVCErrorDescription GetVCErrorDescription_func { get; private set; }

        /// <summary>
        /// Get the last framegrabber error.
        /// </summary>
        /// <param name="nFGHandle">handle to the framegrabber object</param>
        /// <param name="szErrMsg">pointer to a string which receives the error message, the size of the error message can be get by calling this function with szErrMsg=NULL and nLength=0</param>
        /// <param name="nLenght">length of the returning string szMsg</param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD DRMVC3_CC GetLastFGError (const int nFGHandle, PCHAR szErrMsg, UINT* nLenght);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint GetLastFGError(int nFGHandle, StringBuilder szErrMsg, ref uint nLenght);
        /// <summary>
        /// The same two-step length query applies here. Allocate the StringBuilder with the
        /// capacity returned by the first call.
        /// </summary>
        public GetLastFGError GetLastFGError_func { get; private set; }

        /// <summary>
        /// Checks if it is a vc-error number
        /// </summary>
        /// <param name="nErr">error number</param>
        /// <returns>true if it is a vc-error number else false</returns>
        //DRMVC3API BOOL DRMVC3_CC Is_FG_Error (unsigned int nErr);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool Is_FG_Error(uint nErr);
        /// <summary>
        /// The return value is a 4-byte Win32 BOOL, which is how bool marshals by default, so the
        /// declared type must stay bool or int, not byte.
        /// </summary>
        public Is_FG_Error Is_FG_Error_func { get; private set; }

        /// <summary>
        /// Unload previous opened framegrabber or camera
        /// </summary>
        /// <param name="nFGHandle">handle to the framegrabber object</param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD DRMVC3_CC UnLoadFG (int nFGHandle);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint UnLoadFG(int nFGHandle);
        /// <summary>
        /// Call this once for each handle returned by LoadFG_func, and only after capture on its
        /// channels has stopped.
        /// </summary>
        public UnLoadFG UnLoadFG_func { get; private set; }

        /// <summary>
        /// Gets the version of the MisazoVC3.dll
        /// </summary>
        /// <param name="szVersion">string with version information</param>
        /// <param name="nLength">length of version string, if szVersion = NULL, nLenght gets the required length of the string</param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD DRMVC3_CC GetVCVersion (PCHAR szVersion, int* nLength);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint GetVCVersion(StringBuilder szVersion, ref int nLength);
        /// <summary>
        /// If szVersion is null, nLength receives the required length. Size the StringBuilder from
        /// that length before the second call.
        /// </summary>
        public GetVCVersion GetVCVersion_func { get; private set; }

        /// <summary>
        /// Gets the number of installed camera modules of the framegrabber with handle nFGHandle
        /// </summary>
        /// <param name="nFGHandle">handle to the framegrabber object</param>
        /// <param name="pDevInfo">buffer to receive the information on the available camera modules</param>
        /// <param name="nCount">number of available modules</param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD DRMVC3_CC AvailableDevices (const int nFGHandle, DeviseInformations* pDevInfo, UINT* nCount);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint AvailableDevices(int nFGHandle, [In][Out][MarshalAs(UnmanagedType.LPArray)]DeviceInformations[] pDevInfo, ref uint nCount);
        /// <summary>
        /// The array must hold at least nCount entries when it is passed in. On return, nCount
        /// holds the number of modules actually found.
        /// </summary>
        public AvailableDevices AvailableDevices_func { get; private set; }

        /// <summary>
        /// Get install image capture and detect callbacks of the framgrabber for a specified chanel
        /// </summary>
        /// <param name="nFGHandle">handle the the framegrabber object</param>
        /// <param name="nChannel">camera channel [0..1]</param>
        /// <param name="fpOnStart">callback called if a new image capture is started, NULL to remove</param>
        /// <param name="fpOnStop">callback called if an image capture is stopped, NULL to remove</param>
        /// <returns>RESULT</returns>
        ///DRMVC3API DWORD DRMVC3_CC SetCallbacks (const int nFGHandle, unsigned int nChannel, CBOnStart_VC fpOnStart, CBOnStop_VC fpOnStop);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint SetCallbacks(int nFGHandle, uint nChannel, [MarshalAs(UnmanagedType.FunctionPtr)]CBOnStart_VC fpOnStart, [MarshalAs(UnmanagedType.FunctionPtr)]CBOnStop_VC fpOnStop);
        /// <summary>
        /// Any delegate passed here must stay referenced from managed code for as long as the
        /// native side may call it. Otherwise the garbage collector can reclaim it and the call
        /// lands in freed memory. Pass null to remove a callback.
        /// </summary>
        public SetCallbacks SetCallbacks_func { get; private set; }

        /// <summary>
        /// Starts the image-capture thread, required: camera and color-mode has been set
        /// </summary>
        /// <param name="nFGHandle">handle to the framegrabber object</param>
        /// <param name="nChannel">camera channel [0..1]</param>
        /// <param name="eCaptureMode">type of capture modus (no finger detection, finger detection, double detection)</param>
        /// <param name="fpOnImage">callback which gets called after each captured image</param>
        /// <param name="pfOnDetect">callback which gets called after each captured image on detected fingers (notification: no capturemode is able to detect more than 4 fingers on white yet! --> use CaptureMode.NoDetect to get all four with separate image captures)</param>
        /// <param name="pfOnError">callback which gets called in case of an error</param>
        /// <param name="pfOnWarning">callback which gets called in case of a warning</param>
        /// <param name="pClientData">client data es passed to callback functions and can be used to distinguish multiple instances of a callback, arbitray value (e.g. client object, etc.) </param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD DRMVC3_CC StartCapture (const int nFGHandle, unsigned int nChannel, CaptureMode eCaptureMode, CBOnImage_VC fpOnImage, CBOnDetect_VC pfOnDetect, CBOnError_VC fpOnError, CBOnWarning_VC pfOnWarning, void* pClientData)
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint StartCapture(int nFGHandle, uint nChannel, CaptureMode eCaptureMode, CBOnImage_VC fpOnImage, CBOnDetect_VC pfOnDetect, CBOnError_VC fpOnError, CBOnWarning_VC pfOnWarning, IntPtr pClientData);
        /// <summary>
        /// The image, detect, error and warning delegates are invoked by the native capture thread,
        /// so the caller must keep them alive until StopCapture_func returns. pClientData is a
        /// pointer the caller keeps valid until then; it is handed back to those callbacks. The
        /// camera and color mode must be set with SetCamera_func before this call.
        /// </summary>
        public StartCapture StartCapture_func { get; private set; }

        /// <summary>
        /// Stops the image-capture thread
        /// </summary>
        /// <param name="nFGHandle">handle to the framegrabber object</param>
        /// <param name="nChannelNo">camera channel [0..1]</param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD DRMVC3_CC StopCapture (const int nFGHandle, unsigned int nChannelNo);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint StopCapture(int nFGHandle, uint nChannelNo);
        /// <summary>
        /// Once this returns for a channel, the delegates passed to StartCapture_func for that
        /// channel can be released.
        /// </summary>
        public StopCapture StopCapture_func { get; private set; }

        /// <summary>
        /// Gets the list of properties of a certain camera or framegrabber channel which may be set
        /// </summary>
        /// <param name="nFGHandle">handle to the framegrabber object</param>
        /// <param name="pProperties">list of properties which can be set by calling SetProperty, if NULL *nSize receives the number of properties in the array</param>
        /// <param name="nSize">pointer to a value which receives the mumber of entry in pProperties, after the call *nSize receives the number of valid properties</param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD DRMVC3_CC AvailableFGProperties (const int nFGHandle, PropertyType* pProperties, UINT* nSize);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint AvailableFGProperties (int nFGHandle, [In][Out][MarshalAs(UnmanagedType.LPArray)]PropertyType[] pProperties, ref uint nSize);
        /// <summary>
        /// Uses the same two-step pattern: null and 0 give the count, then pass an array of that
        /// length.
        /// </summary>
        public AvailableFGProperties AvailableFGProperties_func { get; private set; }

        /// <summary>
        /// Set certain control value (property)
        /// </summary>
        /// <param name="nFGHandle">handle to the framegrabber object</param>
        /// <param name="eProperty">property type</param>
        /// <param name="nValue">value</param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD DRMVC3_CC SetFGProperty (const int nFGHandle, PropertyType eProperty, unsigned int nValue);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint SetFGProperty(int nFGHandle, PropertyType eProperty, uint nValue);
        /// <summary>
        /// Only properties listed by AvailableFGProperties_func are meant to be set with this call.
        /// </summary>
        public SetFGProperty SetFGProperty_func { get; private set; }

        /// <summary>
        /// Gets the value of a certain camera or framegrabber channel
        /// </summary>
        /// <param name="nFGHandle">handle to the framegrabber object</param>
        /// <param name="eProperty">property type</param>
        /// <param name="nValue">value of the requestes property</param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD DRMVC3_CC GetFGProperty (const int nFGHandle, PropertyType eProperty, unsigned int* nValue);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint GetFGProperty(int nFGHandle, PropertyType eProperty, ref uint nValue);
        /// <summary>
        /// nValue is overwritten only when the call succeeds, so check the returned RESULT before
        /// using it.
        /// </summary>
        public GetFGProperty GetFGProperty_func { get; private set; }

        /// <summary>
        /// Gets the list of supported camera modules
        /// </summary>
        /// <param name="nFGHandle">handle to the framegrabber object</param>
        /// <param name="pCamera">array with all supported camera modules, if NULL *nSize receives the number of entries in the array</param>
        /// <param name="nSize">pointer to a value which receives the number of entries in pCamera, after the call: *nSize holds the number of supported camera modules</param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD DRMVC3_CC AvailableCameras (const int nFGHandle, CameraType* pCamera, UINT* nSize);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint AvailableCameras(int nFGHandle, [In][Out][MarshalAs(UnmanagedType.LPArray)] CameraType[] pCamera, ref uint nSize);
        /// <summary>
        /// Uses the same two-step size query. Cameras returned here are the valid values for
        /// SetCamera_func.
        /// </summary>
        public AvailableCameras AvailableCameras_func { get; private set; }

        /// <summary>
        /// Sets the camera for a specified channel of a given framegrabber, required before image capturing is started
        /// </summary>
        /// <param name="nFGHandle">handle to the framegrabber object</param>
        /// <param name="nChannelNo">channel number or jack of the framegrabber [0..1]</param>
        /// <param name="eCamera">type of camera to be set (e.g. LiveScan08, ...)</param>
        /// <param name="eColorMode">mode the camera is run in, must be supported by camera, see SetColorMode</param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD DRMVC3_CC SetCamera (const int nFGHandle, unsigned int nChannelNo, CameraType eCamera, ColorMode eColorMode);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint SetCamera (int nFGHandle, uint nChannelNo, CameraType eCamera, ColorMode eColorMode);
        /// <summary>
        /// The channel must be 0 or 1. The color mode must be one of those reported by
        /// AvailableColorModes_func for that camera, and this must be done before
        /// StartCapture_func.
        /// </summary>
        public SetCamera SetCamera_func { get; private set; }

        /// <summary>
        /// Gets the list of camera modes supported by the camera or a framegrabber channel
        /// </summary>
        /// <param name="nFGHandle">handle to the framegrabber object</param>
        /// <param name="pColorMode">array of all supported camera modes, if NULL *nSize receives the size of the array</param>
        /// <param name="nSize">pointer to the value which receives the number of entries in pColorMode, after the call: *nSize holds the number of supported camera modes</param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD DRMVC3_CC AvailableColorModes (const int nFGHandle, ColorMode* pColorMode, UINT* nSize)
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint AvailableColorModes (int nFGHandle, [In][Out][MarshalAs(UnmanagedType.LPArray)] ColorMode[] pColorMode, ref uint nSize);
        /// <summary>
        /// Uses the same two-step size query as the other Available functions.
        /// </summary>
        public AvailableColorModes AvailableColorModes_func { get; private set; }
        
        /// <summary>
        /// Gets the list of supported detection modes for the current color image capturing and current camera
        /// </summary>
        /// <param name="nFGHandle">handle to the framegrabber object</param>
        /// <param name="pCaptureMode">array of all supported capture modes, if NULL *nSize receives the size of the array</param>
        /// <param name="nSize">pointer to the value, which receives the number of entries in pCaptureModes, after the call: *nSize holds the number of supported capture modes</param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD DRMVC3_CC AvailableDetections (const int nFGHandle, CaptureMode* pCaptureMode, UINT* nSize);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint AvailableDetections(int nFGHandle, [In][Out][MarshalAs(UnmanagedType.LPArray)] CaptureMode[] pCaptureMode, ref uint nSize);
        /// <summary>
        /// The result depends on the camera and color mode currently set, so query it again after
        /// changing either one.
        /// </summary>
        public AvailableDetections AvailableDetections_func { get; private set; }

        /// <summary>
        /// Enables or disables freezing of the image capture
        /// </summary>
        /// <param name="nFGHandle">handle to the framegrabber object</param>
        /// <param name="nChannel">camera channel [0..1]</param>
        /// <param name="bEnable">if true freeze else unfreeze, in case of successful freeze the last frame is displayed</param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD  DRMVC3_CC Freeze (const int nFGHandle, unsigned int nChannel, BOOL bEnable);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint Freeze(int nFGHandle, uint nChannel, bool bEnable);
        /// <summary>
        /// bEnable marshals as a 4-byte Win32 BOOL, which matches the native BOOL parameter.
        /// </summary>
        public Freeze Freeze_func { get; private set; }

        /// <summary>
        /// Get the degree of contamination on a camera device
        /// </summary>
        /// <param name="nFGHandle">handle to the framegrabber object</param>
        /// <param name="nChannelNo">channel number or jack of the framegrabber [0..1]</param>
        /// <param name="pOutWariningLevel">pointer to a double which receives the warning level, see contamination detection in the documentation</param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD DRMVC3_CC ContaminationDetection (const int nFGHandle, unsigned int nChannelNo, double* pOutWariningLevel);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint ContaminationDetection(int nFGHandle, uint nChannelNo, ref double pOutWariningLevel);
        /// <summary>
        /// The double is written through the reference. Its meaning as a warning level is defined
        /// by the native library.
        /// </summary>
        public ContaminationDetection ContaminationDetection_func { get; private set; }

        /// <summary>
        /// Installs fingerprint generator subclass, support for USB events
        /// </summary>
        /// <param name="nFGHandle">handle to the framegrabber object</param>
        /// <param name="nChannel">camera channel [0..1]</param>
        /// <param name="fpOnFGEvent">callback which gets called after a connect or disconnect of the fingerprint device</param>
        /// <param name="pClientData">clientdata passed to event callback functions</param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD DRMVC3_CC EnableFGEvents (const int nFGHandle, unsigned int nChannel, CBOnFGEvent_VC fpOnFGEvent, void* pClientData);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint EnableFGEvents(int nFGHandle, uint nChannel, CBOnFGEvent_VC fpOnFGEvent, IntPtr pClientData);
        /// <summary>
        /// The delegate passed here has to stay referenced for as long as connect and disconnect
        /// events may arrive. pClientData is passed through unchanged.
        /// </summary>
        public EnableFGEvents EnableFGEvents_func { get; private set; }

        /// <summary>
        /// Displays a specified dialog
        /// </summary>
        /// <param name="nFGHandle">handle to the framegrabber object</param>
        /// <param name="eDlgID">dialog identifier</param>
        /// <param name="nDeviceIndex">device index specified in DeviceInformation::nDeviceIndex</param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD DRMVC3_CC ShowDialog(int nFGHandle, DialogType eDlgID, UINT nDeviceIndex);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint ShowDialog(int nFGHandle, DialogType eDlgID, uint nDeviceIndex);
        /// <summary>
        /// nDeviceIndex should come from the device information returned by AvailableDevices_func.
        /// </summary>
        public ShowDialog ShowDialog_func { get; private set; }

        /// <summary>
        /// Gets available dialogs for current device
        /// </summary>
        /// <param name="nFGHandle">handle to the framegrabber object</param>
        /// <param name="nDeviceIndex">device index specified in DeviceInformation::nDeviceIndex</param>
        /// <param name="peDlgID">pointer to the list of available dialogs</param>
        /// <param name="nSize">number of available dialogs</param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD DRMVC3_CC AvailableDialogs (const int nFGHandle, UINT nDeviceIndex, DialogType *peDlgID, UINT* nSize);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint AvailableDialogs (int nFGHandle, uint nDeviceIndex, [In][Out][MarshalAs(UnmanagedType.LPArray)] DialogType[] peDlgID, ref uint nSize);
        /// <summary>
        /// The array must be at least nSize entries long when it is passed in. On return, nSize
        /// holds the number of dialogs.
        /// </summary>
        public AvailableDialogs AvailableDialogs_func { get; private set; }

        /// <summary>
        /// Get a copy of the newest image from the FG
        /// </summary>
        /// <param name="nFGHandle">handle to the framegrabber object, channel for the image</param>
        /// <param name="nChannelNo">channel number or jack of the framegrabber [0..1]</param>
        /// <param name="pImage">pointer to pointer to a BITMAPINFO stucture which receives an image pointer, must be deleted by calling FreeImage()</param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD DRMVC3_CC GetImage (const int nFGHandle, unsigned int nChannelNo, BITMAPINFO** pImage);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint GetImage (int nFGHandle, uint nChannelNo, ref IntPtr pImage);
        /// <summary>
        /// On success, pImage points to a BITMAPINFO block that belongs to the native library. It
        /// must be released with FreeImage_func using the same handle, and it must not be read
        /// after that.
        /// </summary>
        public GetImage GetImage_func { get; private set; }

        /// <summary>
        /// Free the memory allocated by GetImage()
        /// </summary>
        /// <param name="nFGHandle">handle to the framegrabber object</param>
        /// <param name="pImage">pointer a memory pointer which will be freed</param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD DRMVC3_CC FreeImage (const int nFGHandle, BITMAPINFO* pImage);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint FreeImage (int nFGHandle, IntPtr pImage);
        /// <summary>
        /// Pass only pointers obtained from GetImage_func, and release each one exactly once.
        /// </summary>
        public FreeImage FreeImage_func { get; private set; }

        /// <summary>
        /// Gets the data of the current image within the depenheld frame grabber provides the data.
        /// Usually just applied to a USB-based device.
        /// </summary>
        /// <param name="nFGHandle">Handle to the framegrabber object</param>
        /// <param name="nChNo">Channel Number.</param>
        /// <param name="nTypeID">Type ID  of image data.</param>
        /// <param name="pInfo">pointer to pointer of image data</param>
        /// <returns>RESULT</returns>
        //DRMVC3API DWORD DRMVC3_CC CurrentFrameInfo (const int nFGHandle, unsigned int nChNo, FrameInfoTypes nTypeID, void** pInfo);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint CurrentFrameInfo (int nFGHandle, uint nChNo, FrameInfoTypes nTypeID, IntPtr pInfo);
        /// <summary>
        /// pInfo is passed by value here even though the native parameter is void**. The pointer
        /// therefore has to reference memory that can receive the result pointer.
        /// </summary>
        public CurrentFrameInfo CurrentFrameInfo_func { get; private set; }

        /// <summary>
        /// Gets the device index of the currently selected device
        /// in case of multiple devices
        /// </summary>
        /// <param name="nFGHandle">handle to the framegrabber object</param>
        //DRMVC3API DWORD DRMVC3_CC GetActiveDevice (const int nFGHandle, UINT* deviceIndex);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint GetActiveDevice (int nFGHandle, ref uint deviceIndex);
        /// <summary>
        /// deviceIndex is written through the reference when the call succeeds.
        /// </summary>
        public GetActiveDevice GetActiveDevice_func { get; private set; }

        /// <summary>
        /// Activates an LCD device.
        /// </summary>
        /// <param name="nFGHandle">handle to the framegrabber object</param>
        /// <param name="text">text to be set</param>
        /// <param name="lenght">lenght of the text</param>
        //DRMVC3API DWORD DRMVC3_CC SetDisplayText (const int nFGHandle, PCHAR text, int lenght);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint SetDisplayText (int nFGHandle, string text, int lenght);
        /// <summary>
        /// The text is marshalled as ANSI to match PCHAR. lenght is the number of characters to
        /// use.
        /// </summary>
        public SetDisplayText SetDisplayText_func { get; private set; }

        /// <summary>
        /// Selects one device if available.
        /// Usually only applied to a USB-based module that provides multiple displays.
        /// </summary>
        /// <param name="nFGHandle">handle to the framegrabber object</param>
        /// <param name="nDeviceIndex">valid device index (existing device)</param>
        //DRMVC3API DWORD DRMVC3_CC SetActiveDevice (const int nFGHandle, UINT nDeviceIndex);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint SetActiveDevice (int nFGHandle, uint nDeviceIndex);
        /// <summary>
        /// The index must refer to an existing device, for example one reported by
        /// AvailableDevices_func.
        /// </summary>
        public SetActiveDevice SetActiveDevice_func { get; private set; }

        /// <summary>
        /// Enumerates all VC3 modules which were detected by the component
        /// </summary>
        /// <param name="modules">this routine allocates memory for the array phModules.
        /// The allocated blocks have to be freed by calling FreeVC3Mem().
        /// The caller has to free this memory!</param>
        /// <param name="NumOfModules">the number of detected hDrivers</param>
        /// <returns> RESULT </returns>
        ///DRMVC3API DWORD DRMVC3_CC EnumVC3Modules(DRMVC3_MODULE_SCHEMA** modules, UINT* NumOfModules);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint EnumVC3Modules(ref IntPtr modules, ref uint NumOfModules);
        /// <summary>
        /// On success, modules points to an array of NumOfModules schema structures allocated by
        /// the native library. Read the entries with Marshal, then release the block once with
        /// FreeVC3Mem_func.
        /// </summary>
        public EnumVC3Modules EnumVC3Modules_func { get; private set; }

        /// <summary>
        /// Loads a module
        /// </summary>
        /// <param name="moduleId">module id</param>
        /// <param name="events">event handlers</param>
        /// <param name="pClientData">client data</param>
        /// <param name="schema">The module driver</param>
        //DRMVC3API DWORD DRMVC3_CC LoadVC3Module(const DWORD moduleId, const DrmVC3_EventHandler events, const void* pClientData, DRMVC3_MODULE_SCHEMA* schema);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint LoadVC3Module(UInt32 moduleId, DrmVC3_EventHandler events, IntPtr pClientData, ref DRMVC3_MODULE_SCHEMA schema);
        /// <summary>
        /// The schema is filled in by this call and must then be passed by reference to every later
        /// version 2 call for that module. The event handler delegate must stay referenced while
        /// the module is loaded.
        /// </summary>
        public LoadVC3Module LoadVC3Module_func { get; private set; }

        /// <summary>
        /// Unload a driver
        /// </summary>
        /// <param name="schema">driver to unload</param>
        //DRMVC3API DWORD DRMVC3_CC UnLoadVC3Module(DRMVC3_MODULE_SCHEMA* schema);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint UnLoadVC3Module(ref DRMVC3_MODULE_SCHEMA schema);
        /// <summary>
        /// Detach the units of this module and end any running capture before unloading it.
        /// </summary>
        public UnLoadVC3Module UnLoadVC3Module_func { get; private set; }
        
        /// <summary>
        /// Enumerates all VC3 units connected to the system
        /// </summary>
        /// <param name="module">driver</param>
        /// <param name="ppUnits">this routine allocates memory for the array ppUnits.
        /// The allocated blocks have to be freed by calling FreeVC3Mem().
        /// The caller has to free this memory!</param>
        /// <param name="NumOfUnits">the number of connected devices</param>
        /// <returns> RESULT </returns>
        //DRMVC3API DWORD DRMVC3_CC EnumVC3Units(DRMVC3_MODULE_SCHEMA* module, DWORD** ppUnits, UINT* NumOfUnits);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint EnumVC3Units(ref DRMVC3_MODULE_SCHEMA module, ref IntPtr ppUnits, ref uint NumOfUnits);
        /// <summary>
        /// ppUnits receives an array of NumOfUnits 32-bit unit identifiers allocated by the native
        /// library. It must be freed with FreeVC3Mem_func after the identifiers have been copied.
        /// </summary>
        public EnumVC3Units EnumVC3Units_func { get; private set; }

        /// <summary>
        /// Attach a device to be ready to store biometric data
        /// </summary>
        /// <param name="module">driver</param>
        /// <param name="unit_id">device</param>
        /// <param name="uhdl">device handle</param>
        //DRMVC3API DWORD DRMVC3_CC AttachVC3Unit(DRMVC3_MODULE_SCHEMA* module, UINT unit_id, UINT* uhdl);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint AttachVC3Unit(ref DRMVC3_MODULE_SCHEMA module, UInt32 unit_id, ref uint uhdl);
        /// <summary>
        /// unit_id must be one of the values from EnumVC3Units_func. uhdl receives the handle used
        /// by the capture and feature calls.
        /// </summary>
        public AttachVC3Unit AttachVC3Unit_func { get; private set; }

        /// <summary>
        /// Detach a device to be ready to store biometric information
        /// </summary>
        /// <param name="module">driver</param>
        /// <param name="uhdl">device handle</param>
        //DRMVC3API DWORD DRMVC3_CC DetachVC3Unit(DRMVC3_MODULE_SCHEMA* module, UINT uhdl);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint DetachVC3Unit(ref DRMVC3_MODULE_SCHEMA module, uint uhdl);
        /// <summary>
        /// uhdl must be a handle returned by AttachVC3Unit_func for the same module.
        /// </summary>
        public DetachVC3Unit DetachVC3Unit_func { get; private set; }

        /// <summary>
        /// Frees a memory block obtained via the other functions
        /// </summary>
        /// <param name="ptr">memory block</param>
        //DRMVC3API DWORD DRMVC3_CC FreeVC3Mem(PVOID ptr);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
       public delegate uint FreeVC3Mem(IntPtr ptr);
        /// <summary>
        /// Only pointers allocated by this library's enumeration functions should be passed here.
        /// </summary>
        public FreeVC3Mem FreeVC3Mem_func { get; private set; }

        /// <summary>
        /// Sends a capture request
        /// </summary>
        /// <param name="module">driver</param>
        /// <param name="uhdl">device handle</param>
        /// <param name="data">biometric data</param>
        /// <param name="payload_data">payload data</param>
        //DRMVC3API DWORD DRMVC3_CC VC3UnitCapture(DRMVC3_MODULE_SCHEMA* module, UINT uhdl, DRMVC3_BIOMETRIC_DATA* data, DRMVC3_PAYLOAD_DATA* payload_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint VC3UnitCapture(
            ref DRMVC3_MODULE_SCHEMA module,
            uint uhdl,
            ref DRMVC3_BIOMETRIC_DATA data,
            ref DRMVC3_PAYLOAD_DATA payload_data);

        /// <summary>
        /// The data and payload structures are passed by reference and filled in by the native
        /// call. Any buffers they point to follow the ownership rules of the native library.
        /// </summary>
        public VC3UnitCapture VC3UnitCapture_func { get; private set; }

        /// <summary>
        /// Starts the continuous acquisition of biometric data
        /// </summary>
        /// <param name="module">driver</param>
        /// <param name="unit_handle">device handle</param>
        /// <param name="event_handler">event handler</param>
        /// <param name="pClientData">client data</param>
        //DRMVC3API DWORD DRMVC3_CC VC3BeginCapture(DRMVC3_MODULE_SCHEMA* module, UINT unit_handle, DrmVC3_CaptureEventHandler event_handler, PVOID pClientData);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint VC3BeginCapture(
            ref DRMVC3_MODULE_SCHEMA module,
            uint unit_handle,
            DrmVC3_CaptureEventHandler event_handler,
            IntPtr pClientData);
        
        /// <summary>
        /// The capture event delegate is called asynchronously. It must stay referenced until
        /// VC3EndCapture_func returns for the same unit.
        /// </summary>
        public VC3BeginCapture VC3BeginCapture_func { get; private set; }

        /// <summary>
        /// Stops a continuous acquisition of biometric data
        /// </summary>
        /// <param name="module">driver</param>
        /// <param name="unit_handle">device handle</param>
        //DRMVC3API DWORD DRMVC3_CC VC3EndCapture(DRMVC3_MODULE_SCHEMA* module, UINT unit_handle);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint VC3EndCapture(ref DRMVC3_MODULE_SCHEMA module, uint unit_handle);
        /// <summary>
        /// After this returns, the delegate passed to VC3BeginCapture_func for this unit can be
        /// released.
        /// </summary>
        public VC3EndCapture VC3EndCapture_func { get; private set; }

        /// <summary>
        /// Pauses or resumes an asynchronous capture operation
        /// </summary>
        /// <param name="module">driver</param>
        /// <param name="unit_handle">device handle</param>
        /// <param name="stop">0 to resume</param>
        //DRMVC3API DWORD DRMVC3_CC VC3PauseCapture(DRMVC3_MODULE_SCHEMA* module, UINT unit_handle, BYTE stop);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint VC3PauseCapture(ref DRMVC3_MODULE_SCHEMA module, uint unit_handle, byte stop);
        /// <summary>
        /// Any nonzero value of stop pauses the capture, and 0 resumes it.
        /// </summary>
        public VC3PauseCapture VC3PauseCapture_func { get; private set; }

        /// <summary>
        /// Enumerate a specified unit features
        /// </summary>
        /// <param name="module">driver</param>
        /// <param name="unit_handle">device handle</param>
        /// <param name="features">list of features(array) that this unit suports. The entry in an array is an DRMVC3_FEATURE structure</param>
        /// <param name="NumOfElements">number of entries of DRMVC3_FEATURE structures in features</param>
        //DRMVC3API DWORD DRMVC3_CC EnumVC3UnitFeatures(DRMVC3_MODULE_SCHEMA* module, UINT unit_handle, PVOID* features, UINT* NumOfElements);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint EnumVC3UnitFeatures(ref DRMVC3_MODULE_SCHEMA module, uint unit_handle, ref IntPtr features, ref uint NumOfElements);
        /// <summary>
        /// features receives a native array of NumOfElements DRMVC3_FEATURE structures. Copy them
        /// with Marshal before freeing the block with FreeVC3Mem_func.
        /// </summary>
        public EnumVC3UnitFeatures EnumVC3UnitFeatures_func { get; private set; }

        /// <summary>
        /// Gets a feature value of a unit
        /// </summary>
        /// <param name="module">driver</param>
        /// <param name="unit_handle">device handle</param>
        /// <param name="feature">identifier of the feature</param>
        //DRMVC3API DWORD DRMVC3_CC GetVC3Feature(DRMVC3_MODULE_SCHEMA* module, UINT unit_handle, DRMVC3_FEATURE* feature);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint GetVC3Feature(ref DRMVC3_MODULE_SCHEMA module, uint unit_handle, ref DRMVC3_FEATURE feature);
        /// <summary>
        /// The feature identifier must be set in the structure before the call. The value is
        /// written back into the same structure.
        /// </summary>
        public GetVC3Feature GetVC3Feature_func { get; private set; }

        /// <summary>
        /// Sets a feature value of a device
        /// </summary>
        /// <param name="module">driver</param>
        /// <param name="unit_handle">device handle</param>
        /// <param name="feature">identifier of feature and value to set</param>
        //DRMVC3API DWORD DRMVC3_CC SetVC3Feature(DRMVC3_MODULE_SCHEMA* module, UINT unit_handle, DRMVC3_FEATURE* feature);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint SetVC3Feature(ref DRMVC3_MODULE_SCHEMA module, uint unit_handle, ref DRMVC3_FEATURE feature);
        /// <summary>
        /// The structure carries both the identifier and the new value. The unit must support the
        /// feature, as reported by EnumVC3UnitFeatures_func.
        /// </summary>
        public SetVC3Feature SetVC3Feature_func { get; private set; }

        /// <summary>
        /// Element of this class
        /// </summary>
        private static VC3LibHandler m_soInstance;

        /// <summary>
        /// Handle to the DLL of this class
        /// </summary>
        private IntPtr m_pDll;
    }
}
