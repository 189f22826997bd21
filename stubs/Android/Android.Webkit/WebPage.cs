// Stands in for the loader and the HTML forms of Android's web view (its scripts run in
// PageScript): a main-frame load asks the client for the page first (ShouldInterceptRequest), else
// fetches it (http, https, file), sending the CookieManager's cookies and keeping those the reply
// sets; each redirect goes to the client's ShouldOverrideUrlLoading, which may take it over. The
// page's HTML is read with HtmlAgilityPack; its form's inputs can be set (boxes checked), and the
// form is submitted to its action as pressing its default (first) submit button does. A page is
// fetched from the address the device's network gives its host (ANDROID_HOSTS, DeviceHosts); its
// URL and cookies stay those of its host name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using HtmlAgilityPack;

namespace Android.Webkit
{
    internal sealed class WebPage
    {
        static readonly HttpClient http = new HttpClient (new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false });

        HtmlNode lastTyped;

        WebPage (string url, string html)
        {
            Url = url;
            Document = new HtmlDocument ();
            Document.LoadHtml (html ?? "");
        }

        public string Url { get; }
        public HtmlDocument Document { get; }
        public string Title => HtmlEntity.DeEntitize (Document.DocumentNode.SelectSingleNode ("//title")?.InnerText ?? "").Trim ();

        /// <summary>The text the page shows (its body's words, scripts and styles aside), as a user reads it.</summary>
        public string Text => string.Join (" ", (Document.DocumentNode.SelectNodes ("//body//text()[not(ancestor::script or ancestor::style)]") ?? Enumerable.Empty<HtmlNode> ())
            .SelectMany (node => HtmlEntity.DeEntitize (node.InnerText).Split ((char[]) null, StringSplitOptions.RemoveEmptyEntries)));

        /// <summary>A page of the given HTML (loaded as data).</summary>
        public static WebPage Of (string url, string html) => new WebPage (url, html);

        /// <summary>Where file URLs name the app's assets (file:///android_asset/…).</summary>
        const string AssetFolder = "/android_asset/";

        /// <summary>The app's asset the file URL names, read as the app reads its assets (AssetManager).</summary>
        static string ReadAsset (WebView view, System.Uri uri, IWebResourceRequest request)
        {
            try {
                using (var reader = new StreamReader (view.Context.Assets.Open (System.Uri.UnescapeDataString (uri.AbsolutePath.Substring (AssetFolder.Length)))))
                    return reader.ReadToEnd ();
            } catch (Java.IO.FileNotFoundException) {
                throw new WebPageException (request, ClientError.FileNotFound, "net::ERR_FILE_NOT_FOUND");
            }
        }

        /// <summary>A main-frame load of the URL (a POST when content is given), following redirects; null when the client took it over.</summary>
        public static WebPage Load (WebView view, string url, HttpContent post, IDictionary<string, string> headers)
        {
            var client = view.WebViewClient;
            bool redirect = false;
            for (int hops = 0; ; hops++) {
                var request = new PlainWebResourceRequest (url, true, post == null ? "GET" : "POST", redirect);
                if (redirect && client.ShouldOverrideUrlLoading (view, request))
                    return null;
                var intercepted = client.ShouldInterceptRequest (view, request);
                if (intercepted?.Data != null)
                    using (var reader = new StreamReader (intercepted.Data))
                        return new WebPage (url, reader.ReadToEnd ());
                if (!System.Uri.TryCreate (url, UriKind.Absolute, out var uri))
                    return new WebPage (url, "");
                if (uri.IsFile && uri.AbsolutePath.StartsWith (AssetFolder, StringComparison.Ordinal))
                    return new WebPage (url, ReadAsset (view, uri, request));
                if (uri.IsFile)
                    return new WebPage (url, File.Exists (uri.LocalPath) ? File.ReadAllText (uri.LocalPath) : throw new WebPageException (request, ClientError.FileNotFound, "net::ERR_FILE_NOT_FOUND"));
                if (uri.Scheme != "http" && uri.Scheme != "https")
                    return new WebPage (url, "");
                if (hops > 20)
                    throw new WebPageException (request, ClientError.RedirectLoop, "net::ERR_TOO_MANY_REDIRECTS");
                using (var message = new HttpRequestMessage (post == null ? HttpMethod.Get : HttpMethod.Post, Android.Net.DeviceHosts.Map (uri)) { Content = post }) {
                    if (headers != null)
                        foreach (var header in headers)
                            message.Headers.TryAddWithoutValidation (header.Key, header.Value);
                    if (!message.Headers.Contains ("User-Agent"))
                        message.Headers.TryAddWithoutValidation ("User-Agent", view.Settings.UserAgentString);
                    string cookie = CookieManager.Instance.GetCookie (url);
                    if (cookie != null)
                        message.Headers.TryAddWithoutValidation ("Cookie", cookie);
                    HttpResponseMessage reply;
                    try {
                        reply = http.Send (message);
                    } catch (HttpRequestException e) {
                        throw new WebPageException (request, ClientError.Connect, e.Message);
                    }
                    using (reply) {
                        if (reply.Headers.TryGetValues ("Set-Cookie", out var cookies))
                            foreach (var set in cookies)
                                CookieManager.Instance.SetCookie (url, set);
                        int status = (int) reply.StatusCode;
                        if (status >= 300 && status < 400 && reply.Headers.Location != null) {
                            url = new System.Uri (uri, reply.Headers.Location).ToString ();
                            post = null;
                            redirect = true;
                            continue;
                        }
                        string html = reply.Content.ReadAsStringAsync ().Result;
                        if (status >= 400)
                            client.OnReceivedHttpError (view, request, new WebResourceResponse (reply.Content.Headers.ContentType?.MediaType, "utf-8", status, reply.ReasonPhrase, new Dictionary<string, string> (), new MemoryStream ()));
                        return new WebPage (url, html);
                    }
                }
            }
        }

        IEnumerable<HtmlNode> Controls (HtmlNode within) => within.Descendants ().Where (n => n.Name == "input" || n.Name == "select" || n.Name == "textarea");

        /// <summary>
        /// Sets the page's input, list or text area of that name (or id) to the text, as a user
        /// typing or choosing does; a file input takes a file's path; of check boxes and radio
        /// buttons of that name the one of that value is checked (a radio button's others cleared).
        /// </summary>
        public void Type (string name, string text)
        {
            var boxes = Controls (Document.DocumentNode).Where (n => n.GetAttributeValue ("name", null) == name
                && (n.GetAttributeValue ("type", "").ToLowerInvariant () == "checkbox" || n.GetAttributeValue ("type", "").ToLowerInvariant () == "radio")).ToList ();
            if (boxes.Count > 0) {
                var box = boxes.FirstOrDefault (b => HtmlEntity.DeEntitize (b.GetAttributeValue ("value", "on")) == text)
                    ?? throw new ArgumentException ("The page " + Url + " has no " + name + " of value " + text);
                if (box.GetAttributeValue ("type", "").ToLowerInvariant () == "radio")
                    foreach (var other in boxes)
                        other.Attributes.Remove ("checked");
                box.SetAttributeValue ("checked", "checked");
                lastTyped = box;
                return;
            }
            var control = Controls (Document.DocumentNode).FirstOrDefault (n => n.GetAttributeValue ("name", null) == name)
                ?? Controls (Document.DocumentNode).FirstOrDefault (n => n.Id == name)
                ?? throw new ArgumentException ("No input " + name + " on the page " + Url);
            if (control.Name == "textarea") {
                control.InnerHtml = HtmlDocument.HtmlEncode (text);
            } else if (control.Name == "select") {
                var options = control.Descendants ("option").ToList ();
                var chosen = options.FirstOrDefault (o => o.GetAttributeValue ("value", HtmlEntity.DeEntitize (o.InnerText)) == text)
                    ?? throw new ArgumentException ("The list " + name + " offers no " + text);
                foreach (var option in options)
                    option.Attributes.Remove ("selected");
                chosen.SetAttributeValue ("selected", "selected");
            } else if (control.GetAttributeValue ("type", "text").ToLowerInvariant () == "file" && !File.Exists (text)) {
                throw new ArgumentException ("No file " + text);
            } else {
                control.SetAttributeValue ("value", text);
            }
            lastTyped = control;
        }

        /// <summary>Throws unless the page has a file input of that name (or id).</summary>
        public void CheckFileInput (string name)
        {
            if (!Controls (Document.DocumentNode).Any (n => (n.GetAttributeValue ("name", null) == name || n.Id == name) && n.GetAttributeValue ("type", "text").ToLowerInvariant () == "file"))
                throw new ArgumentException ("No file input " + name + " on the page " + Url);
        }

        /// <summary>The form a submit sends: the one last typed into, else the first.</summary>
        public HtmlNode SubmittedForm () => lastTyped?.Ancestors ("form").FirstOrDefault () ?? Document.DocumentNode.Descendants ("form").FirstOrDefault ()
            ?? throw new ArgumentException ("The page " + Url + " has no form");

        /// <summary>The form's default (first) submit button, if it has one.</summary>
        public HtmlNode DefaultButton (HtmlNode form) => Controls (form).FirstOrDefault (n => n.GetAttributeValue ("type", "text").ToLowerInvariant () == "submit");

        /// <summary>
        /// The submission of the page's form (the one last typed into, else the first) as its
        /// default button sends it: the action's URL and, for a POST, the form's controls
        /// url-encoded, or as multipart with the files' contents when its enctype says so.
        /// </summary>
        public (string Url, HttpContent Post) Submission ()
        {
            var form = SubmittedForm ();
            var action = new System.Uri (new System.Uri (Url), HtmlEntity.DeEntitize (form.GetAttributeValue ("action", "")));
            bool multipart = form.GetAttributeValue ("enctype", "").Equals ("multipart/form-data", StringComparison.OrdinalIgnoreCase);
            var fields = new List<(string Name, string Value, bool IsFile)> ();
            bool submitted = false;
            foreach (var control in Controls (form)) {
                string name = control.GetAttributeValue ("name", null);
                string type = control.GetAttributeValue ("type", "text").ToLowerInvariant ();
                if (string.IsNullOrEmpty (name) || control.Attributes.Contains ("disabled"))
                    continue;
                string value = HtmlEntity.DeEntitize (control.GetAttributeValue ("value", ""));
                if (control.Name == "textarea") {
                    fields.Add ((name, HtmlEntity.DeEntitize (control.InnerText), false));
                } else if (control.Name == "select") {
                    var options = control.Descendants ("option").ToList ();
                    var selected = options.Where (o => o.Attributes.Contains ("selected")).DefaultIfEmpty (options.FirstOrDefault ()).Where (o => o != null);
                    foreach (var option in selected)
                        fields.Add ((name, HtmlEntity.DeEntitize (option.GetAttributeValue ("value", option.InnerText)), false));
                } else if (type == "submit") {
                    if (!submitted)
                        fields.Add ((name, value, false));
                    submitted = true;
                } else if (type == "checkbox" || type == "radio") {
                    if (control.Attributes.Contains ("checked"))
                        fields.Add ((name, control.GetAttributeValue ("value", "on"), false));
                } else if (type != "button" && type != "reset" && type != "image") {
                    fields.Add ((name, value, type == "file"));
                }
            }
            if (!form.GetAttributeValue ("method", "get").Equals ("post", StringComparison.OrdinalIgnoreCase))
                return (new UriBuilder (action) { Query = string.Join ("&", fields.Select (f => System.Uri.EscapeDataString (f.Name) + "=" + System.Uri.EscapeDataString (f.IsFile ? Path.GetFileName (f.Value) : f.Value))) }.Uri.ToString (), null);
            if (!multipart)
                return (action.ToString (), new FormUrlEncodedContent (fields.Select (f => new KeyValuePair<string, string> (f.Name, f.IsFile ? Path.GetFileName (f.Value) : f.Value))));
            var content = new MultipartFormDataContent ();
            foreach (var field in fields) {
                if (!field.IsFile) {
                    content.Add (new StringContent (field.Value), field.Name);
                    continue;
                }
                var file = new ByteArrayContent (field.Value == "" ? new byte [0] : File.ReadAllBytes (field.Value));
                string mime = MimeTypeMap.Singleton.GetMimeTypeFromExtension (Path.GetExtension (field.Value).TrimStart ('.').ToLowerInvariant ());
                file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue (field.Value == "" || mime == null ? "application/octet-stream" : mime);
                if (field.Value == "") {
                    // An empty file input goes as an empty part with an empty file name, as a browser sends it.
                    file.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue ("form-data") { Name = "\"" + field.Name + "\"", FileName = "\"\"" };
                    content.Add (file);
                } else {
                    content.Add (file, field.Name, Path.GetFileName (field.Value));
                }
            }
            return (action.ToString (), content);
        }
    }

    /// <summary>A main-frame load that failed, with what the client's OnReceivedError is told.</summary>
    internal sealed class WebPageException : Exception
    {
        public WebPageException (IWebResourceRequest request, ClientError error, string description)
            : base (description)
        {
            Request = request;
            Error = new PlainWebResourceError (error, description);
        }

        public IWebResourceRequest Request { get; }
        public WebResourceError Error { get; }

        sealed class PlainWebResourceError : WebResourceError
        {
            readonly ClientError code;
            readonly string description;

            public PlainWebResourceError (ClientError code, string description)
            {
                this.code = code;
                this.description = description;
            }

            public override ClientError ErrorCode => code;
            public override Java.Lang.ICharSequence DescriptionFormatted => new Java.Lang.String (description);
        }
    }
}
