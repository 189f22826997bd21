/*
 * Downloads a form page and its resources for offline use, rewriting references in the fetched
 * content so they point at locally stored copies. Start first loads the form's draft JSON and
 * scans its theme settings, which queues theme image downloads, then downloads the root page. Each
 * HTML page goes through ProcessHtml, which rewrites FileRouter.ashx links and root-relative CSS
 * urls. It then collects attachment links from both anchor markup and escaped JSON; attachment
 * downloads add to the shared Attachments list under a lock as they finish. FormId is read from
 * BasicWebService and feeds both the manifest URL and the draft request.
 */
using HtmlAgilityPack;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Util;
using MvvmCross.ViewModels;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Resources;
using System.Globalization;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

namespace Obnevio.Mobile.Core.Operation
{
	[BuildOwnQueue(3)]
	public class FormDownloadOperation : WebPageDownloadOperation
	{
		/// <summary>
		/// Narrows the base property to GetFormResourceWS; the getter's cast throws if a different
		/// service type was assigned through the base property.
		/// </summary>
		public new GetFormResourceWS BasicWebService
		{
			get
			{
				return (GetFormResourceWS)base.BasicWebService;
			}
			set
			{
				base.BasicWebService = value;
			}
		}

		/// <summary>
		/// Each relative resource found during processing is fetched with the same form-resource
		/// service type as the main page.
		/// </summary>
		protected override BaseWebService CreateWebServiceForRelativeResourcePath(string resourcePath)
		{
			var ws = new GetFormResourceWS()
			{
                ResourceRelativePath = resourcePath
            };
			return ws;
		}

		/// <summary>
		/// Grows from download callbacks as attachment files finish, not when links are matched;
		/// each add locks the list.
		/// </summary>
		public List<FormInstanceEntity.FileInfo> Attachments { get; set; } = new List<FormInstanceEntity.FileInfo>();

		/// <summary>
		/// Read through BasicWebService, so that service must be set before Start or any read of
		/// the manifest URL.
		/// </summary>
		public int? FormId
		{
			get
			{
				return BasicWebService.FormId;
			}
		}

		public override string ManefestRelativeUrl
		{
			get
			{
				// With culture en-US and FormId 12 this gives
				// Handlers/Offline/FormLoad.ashx?language=en-US&FormId=12; with no FormId the
				// FormId parameter is left off.
				return "Handlers/Offline/FormLoad.ashx?language=" + CultureInfo.CurrentCulture.Name + (!FormId.HasValue ? "" : string.Format("&FormId={0}", FormId));
			}
		}

		protected override async void Start()
		{
			// Awaited first, so theme image downloads found in the draft JSON are queued before
			// the root page download begins.
			await ProcessModernFormDraftJsonFiles();
			DownloadResource(BasicWebService, "/", "/", true, true);
		}

		protected override void ProcessHtml(ref String htmlString, String resourcePath, String localPath, Boolean needManifest = false) {
            // FileRouter links are rewritten before the base processing sees the HTML; after it,
            // the page text has LF.isAuthenticated set to false.
            ProcessFileRouter(ref htmlString);
            base.ProcessHtml(ref htmlString, resourcePath, localPath, needManifest);
            htmlString = htmlString.Replace("LF.isAuthenticated = true;", "LF.isAuthenticated = false;");

            // CSS urls and both attachment scans work on the HTML as the earlier steps left it.
            ProcessCssUrl(ref htmlString);

			ProcessAttachments(htmlString);
			ProcessModernFormAttachments(htmlString);
		}

		protected void ProcessAttachments(string htmlString)
		{
			// Group 1 is an href containing downloadattachment, and group 2 is the link text,
			// which becomes the attachment filename.
			Regex regex = new Regex("<a[^>]*href=\\\"([^\\\"]+downloadattachment[^\\\"]+)\\\"[^>]*>([^<>]+)<\\/a>", RegexOptions.IgnoreCase);
			Match match = regex.Match(htmlString);
            while (match.Success) {
                string relativeurl = match.Groups[1].Value;
				// The href is appended to the forms server URI, and a match that does not form an
				// absolute URI is skipped.
				string absoluteUrl = BaseWebService.FormsServerUri?.ToString() + relativeurl;
                if (Uri.IsWellFormedUriString(absoluteUrl, UriKind.Absolute)) {
                    HttpValueCollection query = HttpUtility.ParseQueryString(new Uri(absoluteUrl).Query);
                    // The aid query value becomes FileId; a missing or non-numeric aid leaves it
                    // 0.
                    long aid = 0;
                    if (query.ContainsKey("aid")) {
						long.TryParse(query["aid"], out aid);
                    }
					string filename = match.Groups[2].Value;
					// A new GUID keys each cached file, so two matches of the same link get
					// separate cache keys.
					string fileGuid = Guid.NewGuid().ToString();

					DownloadFile(new FileCacheRequest(0, FileCacheType.OfflineFormAttachment, fileGuid)
					{
						NeedEncryption = false,
						HttpRequest = new BaseWebService()
						{
							AbsoluteUrl = absoluteUrl,
							ShouldShowAlert = false
						}
					}, (path) =>
					{
						// The lock serialises additions from download callbacks that may complete
						// on different threads.
						lock (Attachments)
						{
							// The content type comes from the filename's extension without its
							// dot, e.g. report.pdf looks up pdf.
							Attachments.Add(new FormInstanceEntity.FileInfo
							{
								FileId = aid,
								LocalLocation = path,
								Uploaded = true,
								Filename = filename,
								ContentType = MimeTypeUtil.GetMimeType(Path.GetExtension(filename).TrimStart('.'))
							});
						}
					});
                }
                match = match.NextMatch();
            }
		}

		/// <summary>
		/// Fetches the draft JSON with alerts off; on success its theme images are scanned and
		/// queued for download, and an error leaves nothing queued.
		/// </summary>
		protected async Task ProcessModernFormDraftJsonFiles() {
			var webservice = new ModernFormLoadWS
			{
				FormId = FormId,
				Referer = BasicWebService.BuildServerUri().ToString(),
				ShouldShowAlert = false
			};
			webservice.AddResponseCallback(res =>
			{
				if (!res.HasError)
				{
					string jsondatadoc = res.ResponseData;
					ProcessFileRouter(ref jsondatadoc, true);
				}
			});
			await webservice.SendAsync();
		}

		protected void ProcessModernFormAttachments(string htmlString) {
			// Finds attachments inside escaped JSON: group 1 is the text after the escaped
			// fileName key up to the next backslash, and group 2 a later downloadattachment URL;
			// the rest works as in ProcessAttachments.
			Regex regex = new Regex("\"fileName\\\\\":\\\\\"(.*?)\\\\.*?([^\\\"]+downloadattachment[^\\\"]+)\\\\", RegexOptions.IgnoreCase);
			Match match = regex.Match(htmlString);
			while (match.Success)
			{
				string relativeurl = match.Groups[2].Value;
				string absoluteUrl = BaseWebService.FormsServerUri?.ToString() + relativeurl;
				if (Uri.IsWellFormedUriString(absoluteUrl, UriKind.Absolute))
				{
					HttpValueCollection query = HttpUtility.ParseQueryString(new Uri(absoluteUrl).Query);
					long aid = 0;
					if (query.ContainsKey("aid"))
					{
						long.TryParse(query["aid"], out aid);
					}
					string filename = match.Groups[1].Value;
					string fileGuid = Guid.NewGuid().ToString();

					DownloadFile(new FileCacheRequest(0, FileCacheType.OfflineFormAttachment, fileGuid)
					{
						NeedEncryption = false,
						HttpRequest = new BaseWebService()
						{
							AbsoluteUrl = absoluteUrl,
							ShouldShowAlert = false
						}
					}, (path) =>
					{
						lock (Attachments)
						{
							Attachments.Add(new FormInstanceEntity.FileInfo
							{
								FileId = aid,
								LocalLocation = path,
								Uploaded = true,
								Filename = filename,
								ContentType = MimeTypeUtil.GetMimeType(Path.GetExtension(filename).TrimStart('.'))
							});
						}
					});
				}
				match = match.NextMatch();
			}
		}

		/// <summary>
		/// CSS files get the same root-relative url rewriting as HTML, after base processing.
		/// </summary>
		protected override void ProcessCss(ref string content)
		{
			base.ProcessCss(ref content);

			ProcessCssUrl(ref content);
		}

		/// <summary>
		/// Queues one theme image for download under a FileRouter path and records the original
		/// logo text with that path, so the caller can swap them in the content.
		/// </summary>
		private void updateThemeImage(ThemeImageDC theme, ref List<Tuple<string, string>> replaceList, string suffix) {
			// A missing theme or an empty logo adds nothing.
			if (theme == null || String.IsNullOrEmpty(theme.logo)) {
				return;
			}
			string imageUri = theme.logo;
			// JSON can escape slashes as backslash-slash; the URL is unescaped for the download,
			// and the flag makes the replacement path use the same escaped separator.
			bool containsEncodeBackSlash = imageUri.Contains("\\/");
			if (containsEncodeBackSlash) {
				imageUri = imageUri.Replace("\\/", "/");
            }
			// Inline data:image logos need no download and are left in place.
			if (imageUri.ToLower().StartsWith("data:image")) {
				return;
            }
			string logoId = theme.logoId;
			// Without a logo ID, a fixed prefix plus the theme slot is used, e.g.
			// tmp_image_lf_forms_fhLogo.
			if (String.IsNullOrEmpty(logoId)) {
				// For a previewed theme, the logoId will be empty, but there will be an image defined in the logo directly
				logoId = "tmp_image_lf_forms_" + suffix;
			}
			else {
				// For internal images or IDs that are not GUIDs, when the server path is /forms/
				// in any letter case, those seven trailing characters are cut from the server URI
				// and the image URI is appended to what remains.
				if (theme.isInternal.Value || !Guid.TryParse(logoId, out Guid dummy)) {
					string server = BaseWebService.FormsServerUri.ToString();
					if (BaseWebService.FormsServerUri.LocalPath.ToLower().Equals("/forms/")) {
						imageUri = server.Remove(server.Length - "/forms/".Length) + imageUri;
					}
				}
			}
			// The original theme.logo text, escapes included, is the string later searched for and
			// replaced.
			string fileRouterImagePath = "FileRouter" + (containsEncodeBackSlash ? "\\/" : "/") + logoId;
			replaceList.Add(new Tuple<string, string>(theme.logo, fileRouterImagePath));
            var ws = new BaseWebService
            {
                AbsoluteUrl = imageUri,
                ShouldShowAlert = false
            };
            DownloadResource(ws, "/" + fileRouterImagePath, "/" + fileRouterImagePath, false, false);
        }

        /// <summary>
        /// Rewrites server file references in content to local FileRouter paths and queues their
        /// downloads. The modern-form branch reads theme images from JSON, and the other branch
        /// scans for FileRouter.ashx URLs.
        /// </summary>
        protected void ProcessFileRouter(ref string content, bool IsModernForm = false) {
            if (IsModernForm) {
                try {
                    //fetch all the info needed
                    JToken root = JToken.Parse(JToken.Parse(content)["jsonTemplate"].ToString());
                    JToken settings = root["settings"];
                    Dictionary<string, FormCompSettingsDC> formCompSettings = settings.ToObject<Dictionary<string, FormCompSettingsDC>>();
                    List<Tuple<string, string>> replaceList = new List<Tuple<string, string>>();
                    foreach (FormCompSettingsDC formCompSetting in formCompSettings.Values) {
                        if (formCompSetting.theme != null) {
                            updateThemeImage(formCompSetting.theme.fwImage, ref replaceList, "fwImage");
                            updateThemeImage(formCompSetting.theme.fhLogo, ref replaceList, "fhLogo");
                            updateThemeImage(formCompSetting.theme.fhImage, ref replaceList, "fhImage");
                            updateThemeImage(formCompSetting.theme.fbbImage, ref replaceList, "fbbImage");
                        }
                    }
                    // Replacement runs only after every theme is handled, so an exception above
                    // leaves content unchanged.
                    foreach (Tuple<string, string> matchUpdateReplacementPair in replaceList) {
                        content = content.Replace(matchUpdateReplacementPair.Item1, matchUpdateReplacementPair.Item2);
                    }
                }
                catch (Exception) { }
            }
            else {
                List<Tuple<string, string>> replaceList = new List<Tuple<string, string>>();
                // Group 1 is a run containing FileRouter.ashx and what follows it, bounded by a
                // quote, parenthesis or pipe.
                Regex toStartLook = new Regex("['\\(|]([^'\\(|]+FileRouter.ashx[^'\\)|]+)['\\)|]", RegexOptions.IgnoreCase);
                for (Match match = toStartLook.Match(content); match.Success; match = match.NextMatch()) {
                    string matched = match.Groups[1].Value;
                    // Slashes are unescaped only for the URI check; the original escaped text is
                    // what gets replaced.
                    bool containsEncodeBackSlash = matched.Contains("\\/");
                    if (containsEncodeBackSlash) {
                        matched = matched.Replace("\\/", "/");
                    }
                    if (Uri.IsWellFormedUriString(matched, UriKind.Absolute)) {
                        Uri absoluteUri = new Uri(matched);
                        HttpValueCollection query = HttpUtility.ParseQueryString(absoluteUri.Query);
                        // The guid query value names the local file; without one, a new GUID is
                        // used.
                        string guid = query.ContainsKey("guid") ? query["guid"] : Guid.NewGuid().ToString();
                        string fileRouterImagePath = "FileRouter" + (containsEncodeBackSlash ? "\\/" : "/") + guid;
                        replaceList.Add(new Tuple<string, string>(match.Groups[1].Value, fileRouterImagePath));
                        // The file is fetched by GUID through FileRouterWS rather than from the
                        // matched URL.
                        var ws = new FileRouterWS
                        {
                            Guid = guid,
                            ShouldShowAlert = false
                        };
                        DownloadResource(ws, "/" + fileRouterImagePath, "/" + fileRouterImagePath, false, false);
                    }
                }
                foreach (Tuple<string, string> matchUpdateReplacementPair in replaceList) {
                    content = content.Replace(matchUpdateReplacementPair.Item1, matchUpdateReplacementPair.Item2);
                }
            }
        }

		protected void ProcessCssUrl(ref string content)
		{
			List<Tuple<string, string>> replaceList = new List<Tuple<string, string>>();
			// Only url() values that start with a slash, optionally backslash-escaped, match;
			// relative and absolute URLs are left alone.
			Regex regex = new Regex(@"url\((\\?\/[^\(\)]*)\)", RegexOptions.IgnoreCase);
			for (Match match = regex.Match(content); match.Success; match = match.NextMatch())
			{
				// Leading slashes and backslashes are stripped, e.g. url(\/img/a.png) becomes
				// url(img/a.png).
				string replacement = match.Groups[1].Value.TrimStart('\\', '/');
				replaceList.Add(new Tuple<string, string>(match.Groups[0].Value, "url(" + replacement + ")"));
			}

			// Replace is global, so later tuples for a url already rewritten find nothing to
			// change.
			foreach (Tuple<string, string> replacement in replaceList)
			{
				content = content.Replace(replacement.Item1, replacement.Item2);
			}
		}
	}
}
