/*
 * Declares a callback-based HTTP layer. MakeRequest returns void and reports through success,
 * error and progress actions, and Cancel takes the same RestRequest, so callers keep that object
 * to stop a request. Cookies are read and written per Uri, singly or as a header string, and
 * TrustHost and ResetTrustHost manage host trust.
 */
namespace Obnevio.Mobile.Core.Network
{
    using System;
    using Obnevio.Mobile.Core.Network.Rest;

    public interface IHttpService
    {
        #region Rest

        /// <summary>
        /// Makes the http Rest request
        /// </summary>
        void MakeRequest(RestRequest restRequest, Action<RestResponse> successAction, Action<Exception> errorAction, Action<DownloadProgressChangedEventArgs> progressAction);

        /// <summary>
        /// Stops the request.
        /// </summary>
        /// <param name="restRequest">Rest request.</param>
        void Cancel(RestRequest restRequest);

        void SetCookie(System.Uri uri, string name, string value);

        string GetCookie(System.Uri uri, string name);

        void SetCookies(System.Uri uri, string cookieHeader);

        string GetCookies(System.Uri uri);

        event Action<HttpProgress> Progress;

        void TrustHost(string host);

        void ResetTrustHost();

        void SyncASPSessionCookie();

        #endregion Rest
    }
}
