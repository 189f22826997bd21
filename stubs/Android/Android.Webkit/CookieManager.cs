// Stands in for Mono.Android's Android.Webkit.CookieManager and CookieSyncManager (the web views'
// cookie jar), kept in memory per host.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Android.Webkit
{
    [Register ("android/webkit/CookieManager", DoNotGenerateAcw = true)]
    public class CookieManager : Java.Lang.Object
    {
        static readonly CookieManager instance = new CookieManager ();
        readonly Dictionary<string, Dictionary<string, string>> cookies = new Dictionary<string, Dictionary<string, string>> (StringComparer.OrdinalIgnoreCase);
        bool accept = true;

        protected CookieManager ()
        {
        }

        public static CookieManager Instance => instance;

        public bool AcceptCookie () => accept;
        public void SetAcceptCookie (bool accept) => this.accept = accept;
        public void SetAcceptThirdPartyCookies (WebView webview, bool accept) { }
        /// <summary>
        /// Always true here, whatever SetAcceptThirdPartyCookies was given; Android keeps that
        /// setting per web view.
        /// </summary>
        public bool AcceptThirdPartyCookies (WebView webview) => true;
        public bool HasCookies { get { lock (cookies) return cookies.Values.Any (c => c.Count > 0); } }

        static string HostOf (string url)
        {
            if (url == null)
                return "";
            return System.Uri.TryCreate (url, UriKind.Absolute, out var uri) ? uri.Host : url;
        }

        /// <summary>Keeps "name=value" (attributes after ';' are dropped) for the URL's host.</summary>
        public void SetCookie (string url, string value)
        {
            if (!accept || string.IsNullOrEmpty (value))
                return;
            string pair = value.Split (';') [0];
            int eq = pair.IndexOf ('=');
            string name = (eq < 0 ? pair : pair.Substring (0, eq)).Trim ();
            string val = eq < 0 ? "" : pair.Substring (eq + 1).Trim ();
            lock (cookies) {
                if (!cookies.TryGetValue (HostOf (url), out var jar))
                    cookies [HostOf (url)] = jar = new Dictionary<string, string> ();
                jar [name] = val;
            }
        }

        public void SetCookie (string url, string value, IValueCallback callback)
        {
            SetCookie (url, value);
            callback?.OnReceiveValue (Java.Lang.Boolean.True);
        }

        /// <summary>"name=value; name2=value2" for the URL's host, or null.</summary>
        public string GetCookie (string url)
        {
            lock (cookies) {
                if (!cookies.TryGetValue (HostOf (url), out var jar) || jar.Count == 0)
                    return null;
                return string.Join ("; ", jar.Select (p => p.Key + "=" + p.Value));
            }
        }

        public void RemoveAllCookie ()
        {
            lock (cookies)
                cookies.Clear ();
        }

        public void RemoveAllCookies (IValueCallback callback)
        {
            RemoveAllCookie ();
            callback?.OnReceiveValue (Java.Lang.Boolean.True);
        }

        /// <summary>
        /// Removes nothing here; Android removes the cookies that have no expiry date.
        /// </summary>
        public void RemoveSessionCookie () { }
        public void RemoveSessionCookies (IValueCallback callback) => callback?.OnReceiveValue (Java.Lang.Boolean.True);
        public void RemoveExpiredCookie () { }
        public void Flush () { }
    }

    [Register ("android/webkit/CookieSyncManager", DoNotGenerateAcw = true)]
    public sealed class CookieSyncManager : Java.Lang.Object
    {
        static readonly CookieSyncManager instance = new CookieSyncManager ();

        CookieSyncManager ()
        {
        }

        public static CookieSyncManager Instance => instance;
        public static CookieSyncManager CreateInstance (Android.Content.Context context) => instance;
        public void Sync () { }
        public void StartSync () { }
        public void StopSync () { }
    }
}
