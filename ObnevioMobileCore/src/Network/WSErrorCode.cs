using Obnevio.Mobile.Core.Model;

namespace Obnevio.Mobile.Core.Network
{
    /// <summary>
    /// Error sources of the web service replies, as Error.Source holds them.
    /// </summary>
    public static class WSErrorCode
    {
        /// <summary>
        /// Errors raised by the repository server behind the mobile server (its code 6 is a
        /// rejected sign-in), reported through the add-on.
        /// </summary>
        public const ErrorSource FObnevioSource = ErrorSource.AddOn;
    }
}
