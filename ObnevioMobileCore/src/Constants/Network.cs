namespace Obnevio.Mobile.Core.Constants
{
    /// <summary>
    /// Switches of how repository data is shown.
    /// </summary>
    public static class Network
    {
        /// <summary>
        /// Whether a counter-signed entry shows the version that was signed.
        /// </summary>
        public const bool USE_DISPLAYED_ENTRY_VERSION = true;
    }
}
