/*
 * Describes one counter-signature's signer, time, entry version and signature ID, with flags
 * saying which parts to display.
 */
namespace Obnevio.Mobile.Core.Model.BusinessLayer.Metadata
{
    public class CounterSignInfo
    {

        public string SignedByUser { get; set; }

        /// <summary>
        /// A name that is only whitespace counts as absent.
        /// </summary>
        public bool ShouldShowSignedBy { get { return !string.IsNullOrWhiteSpace(SignedByUser); } }

        public string SignedDateTime { get; set; }

        public bool ShouldShowSignedDateTime { get { return !string.IsNullOrWhiteSpace(SignedDateTime); } }

        public int SignedVersion { get; set; }

        /// <summary>
        /// The version shows only when it is above zero and USE_DISPLAYED_ENTRY_VERSION is on;
        /// otherwise SignedVersionString gives an empty string.
        /// </summary>
        public bool ShouldShowSignedVersion { get { return SignedVersion > 0 && Constants.Network.USE_DISPLAYED_ENTRY_VERSION; } }

        public string SignedVersionString { get { return ShouldShowSignedVersion ? SignedVersion.ToString() : ""; } }

        public int SignatureID { get; set; }

        public CounterSignInfo()
        {

        }
    }
}
