using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.Network.Forms
{
    /// <summary>
    /// Plain HTTP access to the forms server outside the web-service pipeline: reading a page
    /// with a given cookie jar, and signing in through the forms sign-in page to obtain the
    /// session and forms authentication cookies (the latter also goes to the app's cookie jar).
    /// </summary>
    public static class FormsLoginHelper
    {
        const string SessionCookieName = "ASP.NET_SessionId";
        const string FormsAuthCookieName = ".LFFORMSAUTH";

        /// <summary>
        /// Raised when the forms server does not accept the credentials.
        /// </summary>
        public class FormsLoginException : Exception
        {
            public FormsLoginException(string message) : base(message)
            {
            }
        }

        /// <summary>
        /// GETs the page and returns its text. An HTTP error status still returns the error page,
        /// with its response in response.
        /// </summary>
        public static string GetData(Uri uri, CookieContainer cookieContainer, bool allowAutoRedirect, out HttpWebResponse response)
        {
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "GET";
            request.CookieContainer = cookieContainer;
            request.AllowAutoRedirect = allowAutoRedirect;
            response = GetResponse(request);
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Signs in to the selected forms server with its own sign-in form (not single sign-on)
        /// and returns the session and forms authentication cookies it sets. Throws
        /// FormsLoginException when no authentication cookie comes back.
        /// </summary>
        public static Task GetNonSSOFormsCookies(string username, string password, bool rememberMe, out string sessionIdCookie, out string formsAuthCookie)
        {
            var server = BaseWebService.FormsServerUri;
            if (server == null)
            {
                var selected = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedFormServers;
                server = new Uri(selected[0].Url);
            }
            var serverText = server.AbsoluteUri.EndsWith("/") ? server.AbsoluteUri : server.AbsoluteUri + "/";
            var loginUri = new Uri(new Uri(serverText), "account/login");

            var cookies = new CookieContainer();
            HttpWebResponse pageResponse;
            var page = GetData(loginUri, cookies, true, out pageResponse);
            var postUri = pageResponse.ResponseUri ?? loginUri;

            var body = new StringBuilder();
            body.Append("UserName=").Append(Uri.EscapeDataString(username ?? ""));
            body.Append("&Password=").Append(Uri.EscapeDataString(password ?? ""));
            body.Append("&RememberMe=").Append(rememberMe ? "true" : "false");
            // The sign-in form carries an anti-forgery token that must be posted back.
            var token = Regex.Match(page, "name=\"__RequestVerificationToken\"[^>]*value=\"([^\"]*)\"");
            if (token.Success)
            {
                body.Append("&__RequestVerificationToken=").Append(Uri.EscapeDataString(WebUtility.HtmlDecode(token.Groups[1].Value)));
            }

            var request = (HttpWebRequest)WebRequest.Create(postUri);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.CookieContainer = cookies;
            // The redirect after a successful sign-in is not followed; the cookies are set on it.
            request.AllowAutoRedirect = false;
            var bytes = Encoding.UTF8.GetBytes(body.ToString());
            using (var stream = request.GetRequestStream())
            {
                stream.Write(bytes, 0, bytes.Length);
            }
            using (GetResponse(request))
            {
            }

            sessionIdCookie = FindCookie(cookies, postUri, SessionCookieName);
            formsAuthCookie = FindCookie(cookies, postUri, FormsAuthCookieName);
            if (string.IsNullOrEmpty(formsAuthCookie))
            {
                // The formatter's second place holds the server's reason, which its sign-in page
                // does not give the app.
                throw new FormsLoginException(string.Format(Strings.MSG_ERROR_LOG_IN_TO_FORM_SERVER_FORMATTER, server.Host, string.Empty));
            }
            // The app's own forms calls carry the sign-in from here on.
            LoginCommon<LoginCommonRequest, LoginCommonResponse>.SetCookie(serverText, FormsAuthCookieName, formsAuthCookie);
            return Task.CompletedTask;
        }

        static HttpWebResponse GetResponse(HttpWebRequest request)
        {
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response is HttpWebResponse)
            {
                return (HttpWebResponse)e.Response;
            }
        }

        static string FindCookie(CookieContainer cookies, Uri uri, string name)
        {
            foreach (Cookie cookie in cookies.GetCookies(uri))
            {
                if (cookie.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    return cookie.Value;
            }
            foreach (Cookie cookie in cookies.GetAllCookies())
            {
                if (cookie.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    return cookie.Value;
            }
            return null;
        }
    }
}
