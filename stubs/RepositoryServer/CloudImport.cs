// Part of the repository server stand-in: a plain stand-in of the cloud import service (CIS) at
// "/CIS/" on the same listener, the address the sign-in reply gives as CloudImportServicesUrl.
// Its drives are the "cloudDrives" section of --definitions ({"OneDrive": [{"name", "text"}], …});
// the Browse page lists a drive's files, and choosing some hands them to the import named in the
// upload link (as the drive posts them there) and sends the browser on to the return link.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;
using Obnevio.Mobile.Core.Network.Upload;

namespace RepositoryServer
{
    public class CloudImportArea : IArea
    {
        /// <summary>The provider names of the browse pages.</summary>
        private static readonly string[] Providers = { "OneDrive", "OneDriveBusiness", "GoogleDrive" };
        private static readonly ConditionalWeakTable<Repository, Server> Servers = new ConditionalWeakTable<Repository, Server>();

        public void Register(Server server)
        {
            foreach (var repository in server.State.Repositories)
                Servers.AddOrUpdate(repository, server);
            server.Map("GET", "/CIS/Home/ListProviders", call => call.ReplyJson(new CISListProvidersResponse
            {
                OneDriveConfig = Drive(call.State, "OneDrive") != null,
                OneDriveBusinessConfig = Drive(call.State, "OneDriveBusiness") != null,
                GoogleDriveConfig = Drive(call.State, "GoogleDrive") != null,
            }));
            server.Map("GET", "/CIS/Home/{provider}/Browse", call =>
            {
                var files = Drive(call.State, Provider(call)) ?? throw new ServerException("The drive is not configured.", 0, "CIS", 404);
                var page = new StringBuilder("<html><body><form method=\"post\">");
                page.Append("<input type=\"hidden\" name=\"UploadLink\" value=\"" + WebUtility.HtmlEncode(call.Query("UploadLink")) + "\"/>");
                page.Append("<input type=\"hidden\" name=\"ReturnLink\" value=\"" + WebUtility.HtmlEncode(call.Query("ReturnLink")) + "\"/>");
                foreach (var file in files)
                    page.Append("<label><input type=\"checkbox\" name=\"file\" value=\"" + WebUtility.HtmlEncode((string)file["name"]) + "\"/>" + WebUtility.HtmlEncode((string)file["name"]) + "</label><br/>");
                page.Append("<input type=\"submit\" value=\"Upload\"/></form></body></html>");
                call.ReplyText(page.ToString(), "text/html; charset=utf-8");
            });
            server.Map("POST", "/CIS/Home/{provider}/Browse", call =>
            {
                var files = Drive(call.State, Provider(call)) ?? throw new ServerException("The drive is not configured.", 0, "CIS", 404);
                var chosen = HttpUtility.ParseQueryString(call.BodyText).GetValues("file") ?? new string[0];
                var upload = call.Form.TryGetValue("UploadLink", out var link) ? link : "";
                var importToken = HttpUtility.ParseQueryString(new Uri(upload).Query)["importToken"];
                var posted = files.Where(f => chosen.Contains((string)f["name"])).Select(f => new PostedFile
                {
                    FieldName = "file",
                    FileName = (string)f["name"],
                    ContentType = ContentLoader.MimeType((string)f["name"]),
                    Data = Encoding.UTF8.GetBytes((string)f["text"] ?? ""),
                }).ToList();
                if (!ExternalImportArea.Deliver(call.State, importToken, posted))
                    throw new ServerException("The upload link is not valid.", 0, "CIS", 400);
                call.Redirect(call.Form.TryGetValue("ReturnLink", out var returnLink) ? returnLink : "");
            });
        }

        /// <summary>The address of the service for the sign-in reply: "http://localhost:PORT/CIS/".</summary>
        public static string UrlFor(Session session)
        {
            return Servers.TryGetValue(session.Repository, out var server) ? new Uri(server.BaseAddress, "CIS/").ToString() : null;
        }

        private static string Provider(Call call)
        {
            return Providers.FirstOrDefault(p => string.Equals(p, call.RouteValues["provider"], StringComparison.OrdinalIgnoreCase)) ?? "";
        }

        /// <summary>The files of the drive in --definitions; null when it has none.</summary>
        private static List<JObject> Drive(ServerState state, string provider)
        {
            var drive = (state.Definitions["cloudDrives"] as JObject)?.GetValue(provider, StringComparison.OrdinalIgnoreCase) as JArray;
            return drive?.OfType<JObject>().ToList();
        }
    }
}
