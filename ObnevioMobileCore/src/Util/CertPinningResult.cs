/*
 * Outcomes of a certificate pinning check for cloud or on-premise servers.
 */
namespace Obnevio.Mobile.Core.Util
{
    public enum CertPinningResult
    {
        PinPass,
        CloudDomainFail,
        OnPremisePinFail,
        SelfSignedCertCannotPass,
        SelfSignedCertCanPass
    }
}
