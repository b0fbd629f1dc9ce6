/*
 * Each object owns one native handle, and subclasses get shared property access and cleanup from
 * here. Every getter and setter passes the handle and a property name to a typed native call and
 * hands the result code to GenerateException. String values use a grow-and-retry buffer loop. The
 * handle is destroyed once, from Dispose or from the finalizer.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;

namespace Misazo.Afis.FingerCode3
{
     public interface ISDKBase
    {
        IntPtr Handle { get; }
    }

    public class SDKBaseClass : IDisposable, ISDKBase
    {
        /// <summary>
        /// IntPtr.Zero means there is no native object. Derived constructors fill it through ref,
        /// and Dispose sets it back to zero.
        /// </summary>
        protected internal IntPtr handle = IntPtr.Zero;


        /// <summary>
        /// Serializes Dispose and the finalizer path so the handle is destroyed at most once.
        /// </summary>
        private object disposeLock = new object();

        /// <summary>
        /// Takes ownership of an existing handle: disposing this wrapper destroys it.
        /// </summary>
        internal SDKBaseClass(IntPtr handle)
        {
            this.handle = handle;
        }

        internal SDKBaseClass()
        {
        }

        ~SDKBaseClass()
        {
            Dispose(false);
        }

        /// <summary>
        /// Converts a wrapper to its raw handle so it can be passed straight to native calls. A
        /// null wrapper throws NullReferenceException.
        /// </summary>
        public static implicit operator IntPtr(SDKBaseClass value)
        {
            return value.handle;
        }

        public string GetProperty(string name)
        {
            StringBuilder sValue = new StringBuilder();
            UIntPtr uiSize = (UIntPtr)sValue.Capacity;

            FC3Exception.ErrorCode eRet = FC3Exception.ErrorCode.SUCCESS;

            do
            {
                // Each pass reports the needed size in uiSize. The loop ends on any code other
                // than ERROR_TEMPLATE_SIZE, and only that final code is checked.
                eRet = MisazoFingerCode3Wrapper.FC3GetPropertyA(handle, name, sValue, ref uiSize);
                sValue.Capacity = (int)uiSize;
            } while (eRet == FC3Exception.ErrorCode.ERROR_TEMPLATE_SIZE);
            MisazoFingerCode3Wrapper.GenerateException(this, eRet);
            return sValue.ToString();
        }

        public void SetProperty(string name, string value)
        {
            MisazoFingerCode3Wrapper.GenerateException(this, MisazoFingerCode3Wrapper.FC3SetPropertyA(handle, name, value));
        }

        public double GetPropertyDouble(string name)
        {
            double value = 0;
            MisazoFingerCode3Wrapper.GenerateException(this, MisazoFingerCode3Wrapper.FC3GetPropertyDoubleA(handle, name, ref value));
            return value;
        }

        public void SetProperty(string name, double value)
        {
            MisazoFingerCode3Wrapper.GenerateException(this, MisazoFingerCode3Wrapper.FC3SetPropertyDoubleA(handle, name, value));
        }

        public int GetPropertyLong(string name)
        {
            int value = 0;

            MisazoFingerCode3Wrapper.GenerateException(this, MisazoFingerCode3Wrapper.FC3GetPropertyLongA(handle, name, ref value));
            return value;
        }

        public void SetProperty(string name, int value)
        {
            MisazoFingerCode3Wrapper.GenerateException(this, MisazoFingerCode3Wrapper.FC3SetPropertyLongA(handle, name, value));
        }

        public string Version
        {
            get
            {
                return GetProperty("Version");
            }
        }

        #region IDisposable

        public IntPtr Handle { get { return handle; } }

        private void Dispose(bool disposing)
        {
            lock (disposeLock)
            {
                if (handle != IntPtr.Zero)
                {
                    // A failure is thrown on Dispose only: thrown from the finalizer it would end the process.
                    FC3Exception.ErrorCode errorCode = MisazoFingerCode3Wrapper.FC3DestroyHandle(ref handle);
                    if (disposing)
                        MisazoFingerCode3Wrapper.GenerateException(this, errorCode);
                    // Zeroing the handle under the lock makes a second Dispose, or the finalizer
                    // after Dispose, skip destruction.
                    handle = IntPtr.Zero;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // After explicit disposal the finalizer has nothing left to do, so it is suppressed.
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
