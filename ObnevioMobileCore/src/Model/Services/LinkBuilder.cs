/*
 * Turns a LinkParameters value into shareable URLs and defines how that value is derived from an
 * entry. GetMobileLink and GetWebAccessLink combine the parameters with the repository name, demo
 * flag and server addresses read from IUserSettingsManager and IContextManager. They then prefix
 * the result with the scheme, host, port and first path folder that GetLink extracts. Mobile links
 * pass through a fixed redirect page and carry the view state in a fragment from GetFragment, in
 * the ';'-separated key=value form that LinkParser reads back.
 */
namespace Obnevio.Mobile.Core.Model.Services
{
    using BusinessLayer;
    using BusinessLayer.Managers.Interfaces;
    using Obnevio.Mobile.Core.Network;
    using MvvmCross;
    using System;

    public static class LinkBuilder
    {
        public static string GetMobileLink(this LinkParameters parameters)
        {
            var contextManager = Mvx.IoCProvider.Resolve<IContextManager>();
            // A non-blank AccountId selects the cloud server base URL; otherwise the link uses the
            // server the web service layer holds.
            Uri serverUri = !string.IsNullOrWhiteSpace(contextManager.ServerContext.AccountId) ?
                new Uri(contextManager.ServerContext.CloudServerBaseUrl) :
                BaseWebService.ServerUri;
            var userSettingsManager = Mvx.IoCProvider.Resolve<IUserSettingsManager>();
            var queryString = "";
            // Edoc links go to the electronic file page with the id in the query, and every other
            // view goes to the index page with its state after '#'. For example, entry 42 in Pages
            // view on page 3 gives index.aspx?db=R#id=42;view=pages;page=3 after the prefix.
            switch (parameters.ViewOption)
            {
                case ViewOption.Edoc:
                    queryString = "electronicfile.aspx?db=" + userSettingsManager.RepoName + "&id=" + parameters.EntryID + (userSettingsManager.IsDemoMode ? "&demomode=1" : "");
                    break;
                default:
                    queryString = "index.aspx?db=" + userSettingsManager.RepoName + (userSettingsManager.IsDemoMode ? "&demomode=1" : "") + "#" + GetFragment(parameters);
                    break;
            }
            return GetLink(serverUri, true) + "/" + queryString;
        }

        public static string GetWebAccessLink(this LinkParameters parameters)
        {
            var userSettingsManager = Mvx.IoCProvider.Resolve<IUserSettingsManager>();
            var path = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud ? "obnevio/" : "";
            // Only Browse opens the browse page; every other view, Pages and Edoc included, opens
            // the document viewer for the entry id.
            if (parameters?.ViewOption == ViewOption.Browse)
            {
                path += "Browse.aspx?db=" + userSettingsManager.RepoName + "#?id=" + parameters.EntryID;
            }
            else
            {
                path += "Docview.aspx?db=" + userSettingsManager.RepoName + "&docid=" + parameters.EntryID;
            }
            return GetLink(new Uri(userSettingsManager.WABaseURL), false) + "/" + path;
        }

        private static string GetLink(Uri uri, bool isMobileLink)
        {
            // Uri.Port reports the scheme default when no port is written, so an http address
            // first gets ':80' here and then loses it in the check below.
            var siteData = uri.Port > 0 ? uri.Host + ":" + uri.Port : uri.Host;
            if ((uri.Scheme == "http" && uri.Port == 80) ||
                (uri.Scheme == "https" && uri.Port == 443))
            {
                // omit port since it is equal to the default port for that scheme
                siteData = uri.Host;
            }

            // AbsolutePath always starts with '/', so index 1 is the first folder: '/app/x' gives
            // 'app', while '/' gives an empty string and adds no folder. Deeper segments are
            // dropped.
            var folderPath = uri.AbsolutePath.Split('/')[1];

            // Mobile links always use http and a fixed redirect page, passing the host and folder
            // without their scheme.
            if (isMobileLink)
            {
                var prefix = "http://";
                var mobileRedirectServer = "mobilelink.example/";
                var mobileRedirectPage = "redirect?url=";
                return prefix + mobileRedirectServer + mobileRedirectPage + siteData + (string.IsNullOrEmpty(folderPath) ? "" : "/" + folderPath);
            }
            return uri.Scheme + "://" + siteData + (string.IsNullOrEmpty(folderPath) ? "" : "/" + folderPath);
        }

        private static string GetFragment(LinkParameters parameters)
        {
            string fragment = null;

            if (parameters.ViewOption == ViewOption.Search)
            {
                if (!string.IsNullOrEmpty(parameters.SearchQuery))
                {
                    fragment = "search=" + Uri.EscapeDataString(parameters.SearchQuery);
                }
                else if (!string.IsNullOrEmpty(parameters.QuickSearch))
                {
                    fragment = "quicksearch=" + Uri.EscapeDataString(parameters.QuickSearch);
                }
                else if (!string.IsNullOrEmpty(parameters.SearchName))
                {
                    fragment = "searchname=" + Uri.EscapeDataString(parameters.SearchName);
                }
                // Appending to null yields the suffix alone, so a search with no query, quick
                // search or name still gives ';view=search'. Only the first non-empty of the three
                // is used.
                fragment += ";view=search";
            }
            else
            {
                var view = string.Empty;
                // Views with no case here, such as Edoc, give an empty view name.
                switch (parameters.ViewOption)
                {
                    case ViewOption.Browse:
                        view = "browser";
                        break;
                    case ViewOption.Fields:
                        view = "metadata";
                        break;
                    case ViewOption.Pages:
                        view = "pages";
                        break;
                }
                fragment = "id=" + parameters.EntryID + ";view=" + view;
                // Zero and negative values, including the -1 default from GetBody, leave the page
                // out.
                if (parameters.PageNumber > 0)
                {
                    fragment += ";page=" + parameters.PageNumber;
                }
            }
            return fragment;
        }
    }

    public class LinkParameters
    {
        public string Server { get; set; }
        public string Repository { get; set; }
        public string FormsServerUrl { get; set; }
        public string WebAccessProfile { get; set; }
        public bool IsDemoMode { get; set; }
        public int EntryID { get; set; }
        public int PageNumber { get; set; }
        public int BpEntityId { get; set; }
        public int AnnotationNumber { get; set; }
        public ViewOption ViewOption { get; set; }
        public string SearchQuery { get; set; }
        public string QuickSearch { get; set; }
        public string SearchName { get; set; }
        public string AccountId { get; set; }
        public bool IsFormsUrl { get; set; }
        public string RelativePath { get; set; }

        /// <summary>
        /// Documents with image or text open in Pages, documents with only an electronic file open
        /// in Edoc, and documents with neither open in Fields; folders open in Browse. Only EntryID
        /// and ViewOption are set, so PageNumber starts at zero.
        /// </summary>
        public static LinkParameters GetInstance(Entry entry)
        {
            var contractEntry = entry.Entity;
            ViewOption viewOption;
            if (contractEntry.IsDocument)
            {
                if (contractEntry.HasImage || contractEntry.HasText)
                {
                    viewOption = ViewOption.Pages;
                }
                else
                {
                    viewOption = contractEntry.HasEdoc ? ViewOption.Edoc : ViewOption.Fields;
                }
            }
            else
            {
                viewOption = ViewOption.Browse;
            }

            return new LinkParameters { EntryID = entry.Entity.EntryID, ViewOption = viewOption };
        }
    }
}
