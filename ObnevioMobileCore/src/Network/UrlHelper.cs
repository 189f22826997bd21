/*
 * Reads and replaces the first path segment, the virtual directory, of a server address.
 */
using System;

namespace Obnevio.Mobile.Core.Network
{
    public static class UrlHelper
    {
        public static string GetVirtualDirectory(this Uri url)
        {
            if (url == null || string.IsNullOrWhiteSpace(url?.ToString()))
                return string.Empty;

            var paths = url
                ?.GetComponents(UriComponents.Path, UriFormat.UriEscaped)
                ?.Split(new char[] { '/' });
            if (paths == null || paths.Length == 0)
                return string.Empty;
            else
                return paths[0];
        }


        public static Uri ReplaceVirtualDirectory(this Uri url, string toVd)
        {
            var schemeAndServer = url.GetComponents(UriComponents.SchemeAndServer, UriFormat.Unescaped);
            return new Uri($"{schemeAndServer}/{toVd}/");
        }
    }
}
