// Stands in for the device's network name lookup (what a hosts entry or the network's DNS gives):
// ANDROID_HOSTS maps host names to addresses of this machine, e.g.
// `app.cloud.example=http://localhost:8080` (several separated by commas), so that a request for
// a URL of that host goes to that address (its scheme, host and port; the path and query stay).
// Not a type of Mono.Android: the HTTP client handler stand-in (Xamarin.Android.Net) and the web
// view's loader hand on to it.
using System;
using System.Collections.Generic;

namespace Android.Net
{
    public static class DeviceHosts
    {
        /// <summary>The address a request for the URL goes to: the URL itself unless ANDROID_HOSTS maps its host.</summary>
        public static System.Uri Map (System.Uri uri)
        {
            if (uri == null || !uri.IsAbsoluteUri || !Hosts ().TryGetValue (uri.Host, out var target))
                return uri;
            return new UriBuilder (uri) { Scheme = target.Scheme, Host = target.Host, Port = target.Port }.Uri;
        }

        static Dictionary<string, System.Uri> Hosts ()
        {
            var hosts = new Dictionary<string, System.Uri> (StringComparer.OrdinalIgnoreCase);
            foreach (var entry in (Environment.GetEnvironmentVariable ("ANDROID_HOSTS") ?? "").Split (',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)) {
                int equals = entry.IndexOf ('=');
                if (equals <= 0 || !System.Uri.TryCreate (entry.Substring (equals + 1), UriKind.Absolute, out var target))
                    throw new ArgumentException ("ANDROID_HOSTS takes HOST=http://ADDRESS:PORT entries: " + entry);
                hosts [entry.Substring (0, equals)] = target;
            }
            return hosts;
        }
    }
}
