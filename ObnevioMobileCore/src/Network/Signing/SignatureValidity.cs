namespace Obnevio.Mobile.Core.Network.Signing
{
    /// <summary>
    /// Unknown is -1, so a signature that has not been checked stays distinct from Success (0).
    /// </summary>
    public enum SignatureValidity
    {
        Unknown = -1,
        Success = 0,
        Invalid,//valid then invalid = tampered with
        Untrusted,
        Malformed,//other errors.
        /// <summary>
        /// The server reported the signature as not valid without saying why.
        /// </summary>
        Unsuccessful,
    }
}
