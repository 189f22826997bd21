/*
 * Bundles login details with a flag, and checks whether two bundles name the same account.
 */
namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class BiometricsProfile
    {
        public bool LoginWithBiometrics { get; set; }

        public string Username { get; set; }

        public byte[] Password { get; set; }

        public string Repository { get; set; }

        public string ServerUrl { get; set; }

        public string FormServer { get; set; }

        /// <summary>
        /// Compares only Username, ServerUrl, Repository and FormServer, case-sensitively. Password
        /// and the flag are ignored, nulls match nulls, and a null obj throws.
        /// </summary>
        public bool IsEqualTo(BiometricsProfile obj)
        {
            return (Username == obj.Username && ServerUrl == obj.ServerUrl && Repository == obj.Repository && FormServer == obj.FormServer);
        }
    }
}
