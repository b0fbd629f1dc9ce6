/*
 * Compares two native templates through a native matcher handle and returns the score as a double.
 */
using System;
using System.Runtime.CompilerServices;


namespace Misazo.Afis.FingerCode3
{
    public class Matcher : SDKBaseClass
    {

        public Matcher()
        {
            MisazoFingerCode3Wrapper.Init();
            MisazoFingerCode3Wrapper.GenerateException(this, MisazoFingerCode3Wrapper.FC3CreateMatcher(ref handle));
        }

        public Matcher(IntPtr handle): base(handle) { }

        public double Match(Template Target, Template Query)
        {
            FC3Exception.ErrorCode ec = FC3Exception.ErrorCode.SUCCESS;
            double score = 0;
            // The templates become raw handles through SDKBaseClass's implicit conversion, and
            // score stays 0 unless native code writes it.
            ec = MisazoFingerCode3Wrapper.FC3Match(handle, (IntPtr)Target, (IntPtr)Query, ref score);
            MisazoFingerCode3Wrapper.GenerateException(this, ec);
            return score;
        }
    }

}
