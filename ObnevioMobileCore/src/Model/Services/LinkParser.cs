/*
 * Reads the two forms in which a shared link reaches the app and fills a LinkParameters value from
 * them. ParseLfMobileLink takes XML with a repository element and optional entry and search
 * elements. ParseLfMobileUrl checks the scheme with IsValidLinkUrl, unwraps an embedded http
 * address with RemvoePrefix, and gathers key=value pairs from the fragment and query into one
 * dictionary. Plain links fill the server, repository, entry, page and view from that dictionary.
 * Forms links keep only the forms server address, relative path and server. Both methods change
 * and return the instance they were given.
 */
namespace Obnevio.Mobile.Core.Model.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    public static class LinkParser
    {
        public static LinkParameters ParseLfMobileLink(this LinkParameters param, string xml)
        {
            // The root and repository elements and the name attribute must exist; a missing one
            // ends in a NullReferenceException. Browse stays the view unless an attribute or a
            // search element changes it.
            XElement repository = XDocument.Parse(xml).Element("obnevio").Element("repository");
            param.Repository = repository.Attribute("name").Value;
            param.ViewOption = ViewOption.Browse;

            var entry = repository.Element("entry");
            if (entry != null)
            {
                // Attributes apply in document order, so a later makeroot or mode overrides an
                // earlier one. Numeric attributes go through int.Parse, which throws
                // FormatException on non-numeric text, and unknown attributes or mode values are
                // ignored.
                foreach (var att in entry.Attributes())
                {
                    switch (att.Name.LocalName)
                    {
                        case "id":
                            param.EntryID = int.Parse(att.Value);
                            break;

                        case "makeroot":
                            if (att.Value == "y")
                            {
                                param.ViewOption = ViewOption.NewRoot;
                            }
                            break;

                        case "page":
                            param.PageNumber = int.Parse(att.Value);
                            break;

                        case "mode":
                            switch (att.Value)
                            {
                                case "0":
                                    param.ViewOption = ViewOption.Fields;
                                    break;

                                case "1":
                                    param.ViewOption = ViewOption.Browse;
                                    break;

                                case "2":
                                    param.ViewOption = ViewOption.Edoc;
                                    break;

                                case "3":
                                    param.ViewOption = ViewOption.Edoc;
                                    break;

                                case "4":
                                    param.ViewOption = ViewOption.Bp;
                                    break;
                            }
                            break;

                        case "bpeid":
                            param.BpEntityId = int.Parse(att.Value);
                            break;
                    }
                }
            }

            var search = repository.Element("search");
            if (search != null)
            {
                // A search element overrides any view chosen from the entry element, and only its
                // phrase attribute is read.
                param.ViewOption = ViewOption.Search;
                foreach (var att in search.Attributes())
                {
                    if (att.Name.LocalName == "phrase")
                    {
                        param.SearchQuery = att.Value;
                    }
                }
            }

            return param;
        }
        public static LinkParameters ParseLfMobileUrl(this LinkParameters param, Uri url)
        {
            // Any scheme outside the four custom link schemes returns the parameters unchanged.
            if (!IsValidLinkUrl(url))
            {
                return param;
            }
            if (IsMobileFormsLinkUrl(url))
            {
                param.IsFormsUrl = true;
            }
            // HTTPS comes either from the 's' scheme variants or from an https address wrapped
            // inside the link.
            var isHttps = IsUsingHttps(url.Scheme);
            url = RemvoePrefix(url);
            isHttps = isHttps || url.Scheme.ToLower() == "https";
            // The query splits on '&' and the fragment on ';', matching the '#id=..;view=..' form
            // that LinkBuilder writes.
            var query = url.Query.TrimStart('?').Split('&');
            var paramLists = url.Fragment.TrimStart('#').Split(';');

            var dict = new Dictionary<string, string>();

            // Forms links read only fragment items. Plain links read fragment items first and
            // query items after, so a key present in both keeps its query value.
            foreach (var item in param.IsFormsUrl ? paramLists : paramLists.Concat(query))
            {
                if (!param.IsFormsUrl)
                {
                    if (item.StartsWith("search="))
                    {
                        param.SearchQuery = Uri.UnescapeDataString(item.Substring("search=".Length));
                    }
                    else if (item.StartsWith("view="))
                    {
                        // The whole item is unescaped and split on ',' so it may hold several
                        // pairs; for example, view=pages stores pages under the view key.
                        var views = Uri.UnescapeDataString(item).Split(',');
                        foreach (var view in views)
                        {
                            var pair = view.Split('=');
                            if (pair.Length == 2)
                            {
                                var k = pair[0].ToLower();
                                var v = pair[1];
                                dict[k] = v;
                            }
                        }
                    }
                    else
                    {
                        // Items with no '=' or with more than one are dropped, because only
                        // two-part splits are stored. Keys are lowercased; values keep their case.
                        var arr = item.Split('=');
                        if (arr.Length == 2)
                        {
                            var k = Uri.UnescapeDataString(arr[0].ToLower());
                            var v = Uri.UnescapeDataString(arr[1]);
                            dict[k] = v;
                        }
                    }
                }
                else
                {
                    var arr = item.Split('=');
                    if (arr.Length == 2)
                    {
                        var k = Uri.UnescapeDataString(arr[0].ToLower());
                        var v = Uri.UnescapeDataString(arr[1]);
                        dict[k] = v;
                    }
                }
            }

            var host = url.Host;
            // After trimming slashes, the first segment is the app name and the second, if any,
            // names the page. An empty path still yields one empty segment, so paths[0] exists.
            var paths = url.GetComponents(UriComponents.Path, UriFormat.Unescaped).Trim('/').Split('/');
            string schema = null;
            if (!string.IsNullOrWhiteSpace(host))
            {
                schema = url.Scheme.ToLower();
                var appName = paths[0];
                // Uri.Port is the scheme default for http and https, so an unwrapped http address
                // keeps ':80' in the host; for the custom schemes it is -1 unless written.
                if (url.Port > 0)
                {
                    host = $"{host}:{url.Port}";
                }
                schema = isHttps ? "https" : "http";

                if (param.IsFormsUrl)
                {
                    param.FormsServerUrl = $"{schema}://{host}/{appName}/";
                    // Example: the path /app/form/7 with query ?x=1 gives a forms server ending in
                    // /app/ and RelativePath form/7?x=1.
                    param.RelativePath = string.Join("/", paths.Skip(1)) + url.Query;
                }
                else
                {
                    param.Server = $"{schema}://{host}/{appName}/";
                }
            }

            if (!param.IsFormsUrl)
            {
                // Demo mode swaps in a fixed demo server and repository, but a db key read
                // afterwards still overrides that repository. A non-numeric demomode value makes
                // int.Parse throw.
                param.IsDemoMode = dict.ContainsKey("demomode") && int.Parse(dict["demomode"]) == 1;
                if (param.IsDemoMode)
                {
                    param.Server = "https://webdemo.example/mobile/";
                    param.Repository = "LFMobileDemo2";
                }

                param.AccountId = "";

                if (dict.ContainsKey("profile"))
                {
                    param.WebAccessProfile = dict["profile"];
                }

                if (dict.ContainsKey("db"))
                {
                    param.Repository = dict["db"];
                }

                if (dict.ContainsKey("forms"))
                {
                    param.FormsServerUrl = dict["forms"];
                }

                string view = null;
                if (dict.ContainsKey("view"))
                {
                    view = dict["view"].ToLower();
                }

                string docpage = null;
                if (paths.Length >= 2)
                {
                    docpage = paths[1].ToLower();
                }

                if (dict.ContainsKey("id"))
                {
                    param.EntryID = int.Parse(dict["id"]);
                }

                if (dict.ContainsKey("page"))
                {
                    // Example: page=3 sets PageNumber to 2.
                    param.PageNumber = int.Parse(dict["page"]) - 1; // Web Access last page is -1 not 0
                }

                if (dict.ContainsKey("annotation"))
                {
                    param.AnnotationNumber = int.Parse(dict["annotation"]);
                }

                param.ViewOption = docpage != null && docpage.StartsWith("electronicfile") ? ViewOption.Edoc :
                  view == "pages" ? ViewOption.Pages :
                  view == "browser" ? ViewOption.Browse :
                  view == "metadata" ? ViewOption.Fields :
                  view == "search" ? ViewOption.Search :
                  view == "newroot" ? ViewOption.NewRoot :
                  ViewOption.Browse;

                if (dict.ContainsKey("quicksearch"))
                {
                    param.QuickSearch = dict["quicksearch"];
                }

                if (dict.ContainsKey("searchname"))
                {
                    param.SearchName = dict["searchname"];
                }
            }
            else
            {
                // The lfms value gets an http or https prefix only when the URL had a host;
                // otherwise it is used as given.
                if (dict.ContainsKey("lfms"))
                {
                    var servername = "";
                    if (!string.IsNullOrEmpty(schema))
                    {
                        servername = schema == "https" ? "https://" : "http://";
                    }
                    param.Server = servername + Uri.UnescapeDataString(dict["lfms"]);
                }
            }
            return param;
        }

        private static bool IsUsingHttps(string scheme) => scheme == "lfmobiles" || scheme == "lfmobilesforms";
        
        public static bool IsValidLinkUrl(Uri url)
        {
            return url.Scheme.ToLower() == "lfmobile" ||
                url.Scheme.ToLower() == "lfmobiles" ||
                url.Scheme.ToLower() == "lfmobileforms" ||
                url.Scheme.ToLower() == "lfmobilesforms";
        }

        public static bool IsMobileFormsLinkUrl(Uri url) => url.Scheme.ToLower() == "lfmobileforms" || url.Scheme.ToLower() == "lfmobilesforms";

        private static Uri RemvoePrefix(Uri url)
        {
            // skype is adding a slash at the end so need to remvoe http:// from the url. iOS also needs this patch because without this
            // patch the lfms param seems to get lost
            var urlString = url.OriginalString.ToLower();
            if (urlString.StartsWith("lfmobile://http"))
            {
                return new Uri(urlString.Replace("lfmobile://http", "http"));
            }
            else if (urlString.StartsWith("lfmobiles://http"))
            {
                return new Uri(urlString.Replace("lfmobiles://http", "http"));
            }
            else if (urlString.StartsWith("lfmobileforms://http"))
            {
                return new Uri(urlString.Replace("lfmobileforms://http", "http"));
            }
            else if (urlString.StartsWith("lfmobilesforms://http"))
            {
                return new Uri(urlString.Replace("lfmobilesforms://http", "http"));
            }
            return url;
        }
    }
}
