namespace Misazo.Afis.FingerCode3.Enums
{
    ///<summary>
    /// Enumerations for the biometric types supported in the FC3 when compiled with FC3NIST.<br />
    /// Acording to
    /// <see cref="FC3Exception.ErrorCode.ERROR_PARAM_INVALID ">FC3Exception.ErrorCode.ERROR_PARAM_INVALID</see>
    ///</summary>
    class NamespaceDoc
    {
    }
}
