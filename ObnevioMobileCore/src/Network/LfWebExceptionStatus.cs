/*
 * Failure categories for a web request, covering cancellation, DNS, connection, certificate and
 * SSL trust, HTTP status, redirects, retry and unrecognized errors.
 */
namespace Obnevio.Mobile.Core.Network
{
    public enum LfWebExceptionStatus
    {
        Canceled,
        DnsFailure,
        GeneralConnectionFailure,
        UntrustedCertificate,
        HttpErrorStatusCode,
        NeedRetry,
        TooManyRedirects,
        ServerNotReachable,
        SslError,
        SslUnknownTrustError,
        UnkownHostname,
        UnRecognized
    }
}
