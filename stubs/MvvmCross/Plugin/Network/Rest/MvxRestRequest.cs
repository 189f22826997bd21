// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Network.Rest.MvxRestRequest (namespace MvvmCross.Plugin.Network.Rest).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace MvvmCross.Plugin.Network.Rest
{
    /// <summary>
    /// A REST request: address, verb, headers and credentials; a subclass that sends a body says
    /// NeedsRequestStream and writes it in ProcessRequestStream.
    /// </summary>
    public class MvxRestRequest
    {
        public MvxRestRequest(string url, string verb = "GET", string accept = "application/json", string tag = null)
            : this(new Uri(url), verb, accept, tag)
        {
        }

        public MvxRestRequest(Uri uri, string verb = "GET", string accept = "application/json", string tag = null)
        {
            Uri = uri;
            Tag = tag;
            Verb = verb;
            Accept = accept;
            Headers = new Dictionary<string, string>();
            Options = new Dictionary<string, object>();
        }

        public string Tag { get; set; }

        public Uri Uri { get; set; }

        public string Verb { get; set; }

        public string ContentType { get; set; }

        public Dictionary<string, object> Options { get; set; }

        public Dictionary<string, string> Headers { get; set; }

        public ICredentials Credentials { get; set; }

        public CookieContainer CookieContainer { get; set; }

        public string Accept { get; set; }

        public string UserAgent { get; set; }

        public virtual bool NeedsRequestStream => false;

        public virtual void ProcessRequestStream(Stream stream)
        {
        }
    }
}
