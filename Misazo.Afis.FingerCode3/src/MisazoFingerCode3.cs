/*
 * Gives process-wide access to the native library's version string, log level and log messages.
 * The static constructor registers LogReceive as the native log handler, and LogReceive forwards
 * each message to the public Log event.
 */
using System;
using System.Text;

namespace Misazo.Afis.FingerCode3
{
    public class MisazoFingerCode3
    {
        /// <summary>
        /// Runs once, before first use of this class. Log subscribers get native messages only
        /// after something touches MisazoFingerCode3.
        /// </summary>
        static MisazoFingerCode3()
        {
            MisazoFingerCode3Wrapper.Init();
            // The static field keeps the delegate reachable for the life of the process, since
            // native code holds it after FC3SetLogHandler.
            handlerLog = LogReceive;
            MisazoFingerCode3Wrapper.GenerateException(null, MisazoFingerCode3Wrapper.FC3SetLogHandler(handlerLog));
            
            internLog += handlerLog;
        }


        public static string Version
        {
             get
            {
                System.Text.StringBuilder sValue = new System.Text.StringBuilder();
                // Starts at StringBuilder's default capacity. FC3GetVersionA reports the size it
                // needs in uiSize, the capacity is set to that, and the call repeats while it
                // returns ERROR_TEMPLATE_SIZE.
                UIntPtr uiSize = (UIntPtr)sValue.Capacity;

                FC3Exception.ErrorCode eRet = FC3Exception.ErrorCode.SUCCESS;

                do
                {
                    eRet = MisazoFingerCode3Wrapper.FC3GetVersionA(sValue, ref uiSize);
                    sValue.Capacity = (int)uiSize;
                } while (eRet == FC3Exception.ErrorCode.ERROR_TEMPLATE_SIZE);
                MisazoFingerCode3Wrapper.GenerateException(null, eRet);
                return sValue.ToString();
            }
            private set { }
        }


        public delegate void LogCallback(ELogLevel logLevel, string message);
        static MisazoFingerCode3Wrapper.InternLogFunc handlerLog = null;

        public static event LogCallback Log;

        private static event MisazoFingerCode3Wrapper.InternLogFunc internLog;

        private static void LogReceive(ELogLevel logLevel, string message)
        {
            if (Log != null)
                Log(logLevel, message);
        }

        public static ELogLevel LogLevel
        {
            get
            {
                // eLogError is returned if the native call leaves eLevel unwritten.
                ELogLevel eLevel = ELogLevel.eLogError;
                MisazoFingerCode3Wrapper.FC3GetLogLevel(ref eLevel);
                return eLevel;
            }
            set
            {
                MisazoFingerCode3Wrapper.FC3SetLogLevel(value);
            }
        }


        #region ENUMS
         /// <summary>
         /// The members are numbered 0 to 3 in this order, and those numbers go to FC3SetLogLevel
         /// and come back from FC3GetLogLevel, so reordering changes the level exchanged.
         /// </summary>
         public enum ELogLevel
        {
            eLogError,
            eLogWarning,
            eLogInfo,
            eLogDebug
        }
        #endregion
    }
}
