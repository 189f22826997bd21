/*
 * Downloads a form page, the offline cache manifest it refers to and every resource listed in that
 * manifest. HTML, JavaScript and CSS are rewritten so their references point at files laid out
 * under the local root, and each file is handed to the caller's save actions. DownloadWebPage
 * builds a FormDownloadOperation for a GetFormResourceWS. Start fetches the root page, ProcessHtml
 * requests the manifest, ParseCacheManifest enqueues its entries, and Enqueue and
 * ResourceDownloaded keep up to MaximunConcurrency of those running. Every web-service completion
 * leaves _processingPool and calls ResourceDownloaded, which runs DoneAction and sets IsDone once
 * nothing is queued or pending. Cancel stops pending web services and file-cache requests.
 */
using HtmlAgilityPack;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Obnevio.Mobile.Core.Operation
{
    /// <summary>
    /// PLEASE NOTE: THIS OPERATION IS FOR FORMS ONLY, NOT MEANT FOR GENERAL WEB PAGE USE
    /// </summary>
    public abstract class WebPageDownloadOperation : ConcurrentOperation
    {
        /// <summary>
        /// Holds the web services whose responses have not been handled yet. ResourceDownloaded
        /// uses its count to decide whether the work is over, and Cancel cancels every entry.
        /// </summary>
        private List<IWebService> _processingPool = new List<IWebService>();
        /// <summary>
        /// Path segment of the forms server URI. It is stripped from paths and file contents so
        /// that resources land directly under the local root.
        /// </summary>
        public string VirtualDirectory = UrlHelper.GetVirtualDirectory(Obnevio.Mobile.Core.Network.BaseWebService.FormsServerUri);

        /// <summary>
        /// Input
        /// </summary>
        public IWebService BasicWebService { get; set; }
        /// <summary>
        /// ProcessError sets this only while no resources have been queued; ResourceDownloaded sets
        /// it from whether Error is non-null.
        /// </summary>
        public bool HasError { get; set; }
        /// <summary>
        /// Set only for errors on requests marked critical, which are the root page and the
        /// manifest. It is never reset.
        /// </summary>
        public bool IsErrorCritical { get; set; }
        /// <summary>
        /// Holds the most recent error; a later error overwrites an earlier one.
        /// </summary>
        public Error Error { get; set; }

        /// <summary>
        /// Output
        /// </summary>
        public Action<string, string> SaveStringFileAction { get; set; }

        /// <summary>
        /// Receives the raw bytes when a response has no text body.
        /// </summary>
        public Action<string, byte[]> SaveRawFileAction { get; set; }
        /// <summary>
        /// Called from ResourceDownloaded when the operation finishes.
        /// </summary>
        public Action<WebPageDownloadOperation> DoneAction { get; set; }
        /// <summary>
        /// Called with the total resource count first and the downloaded count second.
        /// </summary>
        public Action<int, int> ProgressAction { get; set; }
        public int TotalResourcesToDownload { get; private set; }
        public int DownloadedResources { get; private set; }

        /// <summary>
        /// Fallback manifest path used when the page has no manifest attribute. The empty default
        /// makes ProcessHtml reject such a page as not offline-capable.
        /// </summary>
        public virtual string ManefestRelativeUrl
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Returns null for any other web service type. With manualAddToQueue set, the caller must
        /// queue the operation.
        /// </summary>
        public static WebPageDownloadOperation DownloadWebPage(IWebService webService, Action<string, string> saveStringFileAction, Action<string, byte[]> saveRawFileAction, Action<WebPageDownloadOperation> doneAction, Action<int, int> progressAction = null, bool manualAddToQueue = false)
        {
            WebPageDownloadOperation op = null;

            // Here we can return different webpage operation type depending on the passed webservice
            if (webService is GetFormResourceWS)
            {
                op = new FormDownloadOperation
                {
                    BasicWebService = webService as GetFormResourceWS,
                    SaveStringFileAction = saveStringFileAction,
                    SaveRawFileAction = saveRawFileAction,
                    DoneAction = doneAction,
                    ProgressAction = progressAction
                };
            }

            if (null != op && !manualAddToQueue)
                op.AddToDefaultQueue();

            return op;
        }

        protected override void Start()
        {
            // The root page is fetched as a critical request that needs a manifest, and it is
            // saved at the local path "/".
            DownloadResource(BasicWebService, "/", "/", true, true);
        }

        /// <summary>
        /// Cap on concurrent downloads of manifest entries; the root page and the manifest do not
        /// count against it.
        /// </summary>
        private static int MaximunConcurrency = 5;
        /// <summary>
        /// Pending manifest entries as (entry path, parent resource path, parent local path).
        /// </summary>
        private Queue<Tuple<string, string, string>> _downloadQueue = new Queue<Tuple<string, string, string>>();
        /// <summary>
        /// Requests started through DownloadFile are kept here until they complete, so that Cancel
        /// can reach them.
        /// </summary>
        private List<FileCacheRequest> _requestPool = new List<FileCacheRequest>();
        private int _currentConcurrency = 0;
        /// <summary>
        /// Stays false until the manifest has queued something, so completions before that (the
        /// root page itself) do not decrement the counter, and finish the operation only when
        /// nothing is left in flight.
        /// </summary>
        private bool _enqueued = false;

        /// <summary>
        /// Each entry is queued and, while under the cap, taken straight back off and started.
        /// Example: a manifest with seven entries starts five at once, and the other two wait for
        /// completions.
        /// </summary>
        private void Enqueue(string path, string resourcePath, string localPath)
        {
            if (IsCanceled)
                return;

            lock (_downloadQueue)
            {
                _enqueued = true;
                _downloadQueue.Enqueue(new Tuple<string, string, string>(path, resourcePath, localPath));
                if (_currentConcurrency < MaximunConcurrency)
                {
                    _currentConcurrency++;
                    Tuple<string, string, string> tuple = _downloadQueue.Dequeue();

                    DownloadResourceAtRelativePath(tuple.Item1, tuple.Item2, tuple.Item3, false, true);
                }
            }
        }
        /// <summary>
        /// Runs after every web-service completion. Before anything is queued, it finishes only
        /// when the pool is empty. For example, when the root page completes while its manifest
        /// request is still pending, it just returns. After entries are queued, each completion
        /// frees a slot and either finishes the operation or starts the next queued entry.
        /// </summary>
        private void ResourceDownloaded()
        {
            if (IsCanceled)
                return;

            lock (_downloadQueue)
            {
                if (!_enqueued)
                {
                    if (_processingPool.Count == 0)
                    {
                        // With nothing queued, an error so far means the page or its manifest
                        // failed, and the caller is told so.
                        HasError = Error != null;
                        DoneAction(this);
                        IsDone = true;
                    }
                    return;
                }
                _currentConcurrency--;
                if (_downloadQueue.Count == 0 && _processingPool.Count == 0)
                {
                    DoneAction(this);
                    IsDone = true;
                }
                else
                {
                    if (_downloadQueue.Count > 0)
                    {
                        Tuple<string, string, string> tuple = _downloadQueue.Dequeue();
                        _currentConcurrency++;
                        DownloadResourceAtRelativePath(tuple.Item1, tuple.Item2, tuple.Item3, false, true);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a reference to a path from the local root. With VirtualDirectory "app",
        /// "/app/js/a.js" becomes "/js/a.js". A relative "img/x.png" under parent "/styles/site"
        /// becomes "/styles/img/x.png". Any other path that starts with "/" is returned unchanged.
        /// </summary>
        protected virtual string ToAbsoluteRootResourcePath(string path, string parentPath)
        {
            if (path.StartsWith("/" + VirtualDirectory + "/", StringComparison.OrdinalIgnoreCase))
            {
                return path.Substring(("/" + VirtualDirectory).Length);
            }
            else if (!path.StartsWith("/"))
            {
                return CombinePath(parentPath, path); // this is a relative path to parent, save path directory
            }
            else
                return path;
        }

		/// <summary>
		/// Each pool is cancelled and cleared under its own lock before the base cancel runs. After
		/// that, IsCanceled makes Enqueue, ResourceDownloaded and DownloadResource return early.
		/// </summary>
		public override void Cancel(bool cancelQueue = true)
		{
            lock (_processingPool)
            {
                foreach (var ws in _processingPool)
                {
                    ws.Cancel();
                }
                _processingPool.Clear();
            }

            lock (_requestPool)
            {
                foreach (FileCacheRequest req in _requestPool)
                {
                    Mvx.IoCProvider.Resolve<IFileCacheManager>().CancelRequest(req);
                }
                _requestPool.Clear();
            }

            base.Cancel(cancelQueue);
		}
        
        /// <summary>
        /// Subclasses build the web service for a path already resolved from the local root.
        /// </summary>
        protected abstract BaseWebService CreateWebServiceForRelativeResourcePath(string resourcePath);

        /// <summary>
        /// The web service is added to the pool before it is sent, so ResourceDownloaded counts it
        /// as pending. Its callback always removes it again and calls ResourceDownloaded, whether
        /// the response failed or processing threw.
        /// </summary>
        protected virtual void DownloadResource(IWebService webService, string resourcePath, string localPath, bool critical = false, bool needManifest = false)
        {
            if (IsCanceled)
                return;

            lock (_processingPool)
            {
                _processingPool.Add(webService);
                if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                {
                    Mvx.IoCProvider.Resolve<INLogUtil>().Trace("Start processing " + resourcePath);
                }
            }

            // For 7.0 and above, no need to have .css suffix, but for 6.5, there's a need
            if (resourcePath.Contains("/styles/") && !localPath.EndsWith(".css"))
            {
                localPath = localPath + ".css";
            }

            webService.ShouldShowAlert = false;
            webService.AddResponseCallback((wsObj) =>
            {
                //Update number of resources being downloaded
                if (TotalResourcesToDownload > 0 && ProgressAction != null)
                {
                    lock (this)
                    {
                        DownloadedResources++;
                        ProgressAction(TotalResourcesToDownload, DownloadedResources);
                        if(Mvx.IoCProvider.CanResolve<INLogUtil>())
                        {
                            Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"Forms resources downloaded: {resourcePath}, {DownloadedResources}");
                        }
                    }
                }

                if (wsObj.HasError)
                {
                    ProcessError(wsObj.Error, resourcePath, critical);
                }
                else
                {
                    try
                    {
                        ProcessResponse(wsObj, resourcePath, localPath, needManifest);
                    }
                    catch (Exception ex)
                    {
                        // Exceptions raised while processing are recorded as non-critical errors,
                        // including the "does not support offline" exception from ProcessHtml.
                        ProcessError(new Error(ex), resourcePath);
                    }
                }

                lock (_processingPool)
                {
                    _processingPool.Remove(webService);
                    if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                    {
                        Mvx.IoCProvider.Resolve<INLogUtil>().Trace("Finish processing " + resourcePath + " with pool count " + _processingPool.Count);
                    }
                }
                this.ResourceDownloaded();
            });

            webService.Send();
        }

        public virtual List<string> GetExtraResources(ref string htmlString, string resourcePath)
        {
            return new List<string>();
        }

        /// <summary>
        /// Manifests are parsed but not saved. HTML, JavaScript and CSS are rewritten before
        /// saving, and any other content type is saved as received. An empty localPath skips
        /// saving. A non-blank ResponseData is saved as text; otherwise the raw ResponseBody bytes
        /// are saved.
        /// </summary>
        protected virtual void ProcessResponse(IWebService webService, string resourcePath, string localPath, bool needManifest = false)
        {
            if (IsCanceled)
                return;

            var response = webService.ResponseData;
            switch (webService.ResponseContentType)
            {
                case "text/cache-manifest":
                case "application/x-ms-manifest":
                    ParseCacheManifest(response, resourcePath, localPath);
                    return;
                case "text/html":
                    ProcessHtml(ref response, resourcePath, localPath, needManifest);
                    break;
                case "text/javascript":
                    ProcessJavascript(ref response);
                    break;
                case "text/css":
                    ProcessCss(ref response);
                    break;
            }

            // save the file locally
            if (!string.IsNullOrWhiteSpace(localPath))
            {
                if (!string.IsNullOrWhiteSpace(webService.ResponseData))
                {
                    SaveStringFileAction(localPath, response);
                }
                else
                {
                    SaveRawFileAction(localPath, webService.ResponseBody);
                }
            }
        }

        /// <summary>
        /// Each path after the first replaces the last segment built so far, treating that segment
        /// as a file name, and each leading ".." removes one more. Example: ("/a/b/page",
        /// "../img/x.png") gives ["", "a", "b", "page"]. Dropping "page" and then "b" leaves ["",
        /// "a"], and the result is "/a/img/x.png".
        /// </summary>
        protected string CombinePath(params string[] paths)
        {
            List<string> pathList = new List<string>();
            char[] split = new char[] { '\\', '/' };
            foreach (string path in paths)
            {
                if (pathList.Count > 0)
                {
                    pathList.RemoveAt(pathList.Count - 1);
                }

                List<string> nextPathSegments = path
                    .Split(split)
                    .ToList();

                while (nextPathSegments.Count > 0 && nextPathSegments[0] == "..")
                {
                    if (pathList.Count > 0)
                    {
                        pathList.RemoveAt(pathList.Count - 1);
                    }

                    nextPathSegments.RemoveAt(0);
                }

                pathList.AddRange(nextPathSegments);
            }
            return string.Join("/", pathList);
        }

        /// <summary>
        /// Hook for subclass for specific error handling.
        /// </summary>
        protected virtual void ProcessError(Error error, string resourcePath, bool critical = false)
        {
            Error = error;
            if (critical == true)
            {
                IsErrorCritical = true;
            }
        }

        /// <summary>
        /// Only the path and query of the absolute URL are kept. PathAndQuery always starts with
        /// "/", so the relative-path branch of ToAbsoluteRootResourcePath is not used here.
        /// </summary>
        protected BaseWebService CreateWebServiceForAbsoluteResourcePath(string resourcePath)
        {
            Uri absoluteUri = new Uri(resourcePath);
            return CreateWebServiceForRelativeResourcePath(ToAbsoluteRootResourcePath(absoluteUri.PathAndQuery, ""));
        }

        /// <summary>
        /// Keeps every non-blank line that is not a comment and not one of the four section
        /// headers. The total is raised under lock before any entry is queued, so the first
        /// completion already has a denominator.
        /// </summary>
        private void ParseCacheManifest(string manifestString, string resourcePath, string localPath)
        {
            List<string> resources = new List<string>();
            using (StringReader reader = new StringReader(manifestString))
            {
                string line = "";
                while ((line = reader.ReadLine()) != null)
                {
                    var trimedLine = line.Trim();
                    if (trimedLine != "CACHE MANIFEST" &&
                        trimedLine != "CACHE:" &&
                        trimedLine != "NETWORK:" &&
                        trimedLine != "FALLBACK:" &&
                        !string.IsNullOrWhiteSpace(line) &&
                        !line.StartsWith("#"))
                    {
                        resources.Add(line.Trim());
                    }
                }
            }

            lock (this)
            {
                TotalResourcesToDownload += resources.Count;
            }

            if (resources.Count > 0)
            {
                if (ProgressAction != null)
                {
                    ProgressAction(TotalResourcesToDownload, DownloadedResources);
                }

                foreach (var res in resources)
                {
                    Enqueue(res, resourcePath, localPath);
                }
            }
        }

        /// <summary>
        /// The query string stays in the request path but is dropped from the local file path.
        /// Example: "js/a.js?v=3" under "/" is requested as "/js/a.js?v=3" and saved as "/js/a.js".
        /// With saveLocal false the local path is empty, so nothing is saved.
        /// </summary>
        private void DownloadResourceAtRelativePath(string path, string resourcePath, string localPath, bool critical = false, bool saveLocal = true)
        {
            string relativePath = path;
            if (path.Contains("?"))
            {
                var parsedPath = path.Split('?');
                relativePath = parsedPath[0];
            }

            var resourceMobilePath = ToAbsoluteRootResourcePath(path, resourcePath);
            var localMobilePath = saveLocal ? NormalizeLocalPath(ToAbsoluteRootResourcePath(relativePath, resourcePath)) : "";
            BaseWebService dataService = CreateWebServiceForRelativeResourcePath(resourceMobilePath);
            DownloadResource(dataService, resourceMobilePath, localMobilePath, critical, false);
        }

        /// <summary>
        /// Drops empty and "." segments and resolves "..", while keeping a leading and trailing
        /// separator, both written as "/". Example: "/a/./b/../c/" becomes "/a/c/". "/.." becomes
        /// "/" because the trailing separator is added only to a non-empty result.
        /// </summary>
        private static string NormalizeLocalPath(string path)
        {
            var segments = new List<string>();
            foreach (var segment in path.Split('/', '\\'))
            {
                if (segment == "..")
                {
                    if (segments.Count > 0)
                        segments.RemoveAt(segments.Count - 1);
                }
                else if (segment.Length > 0 && segment != ".")
                {
                    segments.Add(segment);
                }
            }

            var normalized = string.Join("/", segments);
            if (normalized.Length > 0 && (path.EndsWith("/") || path.EndsWith("\\")))
                normalized = normalized + "/";
            return (path.StartsWith("/") || path.StartsWith("\\")) ? "/" + normalized : normalized;
        }

        /// <summary>
        /// The manifest is requested with the page's own paths as its parent, so its entries
        /// resolve relative to the manifest's location. If neither a manifest attribute nor
        /// ManefestRelativeUrl is found, the exception thrown here is recorded through ProcessError
        /// by the callback in DownloadResource.
        /// </summary>
        protected virtual void ProcessHtml(ref string htmlString, string resourcePath, string localPath, bool needManifest = false)
        {
            if (needManifest)
            {
                var reg = new Regex("manifest\\s*=\\s*[\"']([^\"']*)[\"']");
                var match = reg.Match(htmlString);

                // Marking the app as offline enabled so that callReload is not called
                htmlString = htmlString.Replace("window.LF.IsOfflineMobile = false;", "window.LF.IsOfflineMobile = true;");

                if (match != null && match.Success)
                {
                    string filePath = match.Groups[1].Value;
                    DownloadResourceAtRelativePath(filePath, resourcePath, localPath, true, true);

                    // remove the manifest attribute to avoid browser reload, add a no reload js function instead
                    htmlString = htmlString.Replace(match.Value, "");
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(ManefestRelativeUrl))
                    {
                        throw new Exception(Obnevio.Mobile.Core.Resources.Strings.MSG_FORM_DOES_NOT_SUPPORT_OFFLINE);
                    }

                    DownloadResourceAtRelativePath(ManefestRelativeUrl, resourcePath, localPath, true, true);
                }
            }


            // Remove the forms server url since the default page already contains this url.
            htmlString = htmlString.Replace("src='" + Obnevio.Mobile.Core.Network.BaseWebService.FormsServerUri.ToString(), "src='");
            // Stripping the server prefix from src attributes leaves root paths, whose virtual
            // directory is then removed by the lines below.
            htmlString = htmlString.Replace("src=\"" + Obnevio.Mobile.Core.Network.BaseWebService.FormsServerUri.ToString(), "src=\"");

            // Remove the virtual directory since we want files in same folder
            htmlString = htmlString.Replace("/" + VirtualDirectory + "/", "");
            // Covers the escaped form used inside JavaScript string literals, where "/" is written
            // as "\/".
            htmlString = htmlString.Replace("\\/" + VirtualDirectory + "\\/", "");

            // Add css file type to referenced stylesheets
            var reg2 = new Regex("(\\\"styles\\/[^?\"]+)(\\?[^\"]+)");
            // The query is replaced with a .css suffix, matching the suffix DownloadResource adds
            // to local paths under /styles/. Example: "styles/main?v=2 becomes "styles/main.css,
            // and the closing quote is kept because the pattern does not consume it.
            htmlString = reg2.Replace(htmlString, "$1.css");

            // Appends an empty callReload so that calls to it from the page do nothing.
            htmlString = htmlString + "<script>function callReload() {}</script>";
        }

        protected virtual void ProcessJavascript(ref string content)
        {
            // Remove the virtual directory since we want files in same folder
            content = content.Replace("/" + VirtualDirectory + "/", "");
            content = content.Replace("\\/" + VirtualDirectory + "\\/", "");
        }

        protected virtual void ProcessCss(ref string content)
        {
            // Remove the virtual directory since we want files in same folder
            content = content.Replace("/" + VirtualDirectory + "/", "");
            content = content.Replace("\\/" + VirtualDirectory + "\\/", "");
        }

		/// <summary>
		/// The request is counted in the total at once and as downloaded on either outcome, so the
		/// progress counts stay balanced. It is kept in _requestPool until its callback runs, so
		/// Cancel can stop it. It does not go through _processingPool or ResourceDownloaded, so it
		/// has no effect on when DoneAction runs. Failures are recorded as non-critical with an
		/// empty resource path.
		/// </summary>
		protected virtual void DownloadFile(FileCacheRequest req, Action<string> successAction, Action<Error> errorAction = null)
		{
            lock (this)
            {
                TotalResourcesToDownload += 1;
            }

            lock (_requestPool)
            {
                _requestPool.Add(req);
            }
			Mvx.IoCProvider.Resolve<IFileCacheManager>().RequestFile(req, (result) =>
			{
				lock (_requestPool)
				{
					_requestPool.Remove(req);
				}

				lock (this)
				{
					DownloadedResources++;
				}

				successAction?.Invoke(result.Path);
			}, (error) =>
			{
				lock (_requestPool)
				{
					_requestPool.Remove(req);
				}

				lock (this)
				{
					DownloadedResources++;
				}

				ProcessError(error, "");
				errorAction?.Invoke(error);
			});
		}

    }
}
