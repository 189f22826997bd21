// Part of the repository server stand-in: imports from a cloud drive. The mobile server
// opens an import into a folder; the cloud import service hands the files the user chose in the
// drive to it; the app then polls the import, takes its files (kept as uploads, so that a new
// document's SaveDocumentAsync attaches them by "<token>_<file name>") and finishes or cancels it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obnevio.Mobile.Core.Network.Upload;

namespace RepositoryServer
{
    public class ExternalImportArea : IArea
    {
        public void Register(Server server)
        {
            server.Mobile("Document.ashx/BeginExternalImport", call =>
            {
                var folder = call.Session.Repository.Get(call.Arg<int>("folderId"));
                if (!folder.IsFolder)
                    throw new ServerException("The entry is not a folder. [9020]", 9020);
                var import = new ExternalImport { Token = ServerState.NewToken(), FolderId = folder.Id, User = call.Session.User.Name };
                call.State.ExternalImports[import.Token] = import;
                return new BeginExternalImportResponse { ImportToken = import.Token };
            });
            server.Mobile("Document.ashx/GetExternalImportProgress", call =>
            {
                var import = Find(call);
                if (import == null)
                    return null;
                return new UploadFileProgressData
                {
                    Action = import.Complete ? "Complete" : "Waiting",
                    Complete = import.Complete,
                    Stage = import.Complete ? 2 : 0,
                    TotalPercentage = import.Complete ? 100 : 0,
                    FileCount = import.FileTokens.Count,
                    CurrentFileIndex = import.FileTokens.Count,
                    CurrentFilePercentage = import.Complete ? 100 : 0,
                    CurrentFileName = import.FileTokens.Select(t => call.State.Uploads.TryGetValue(t, out var f) ? f.FileName : null).LastOrDefault(),
                };
            });
            server.Mobile("Document.ashx/RetriveExternalImportedFiles", call =>
            {
                var import = Find(call) ?? throw new ServerException("The import was not found or was canceled.", 9060);
                return import.FileTokens.Where(call.State.Uploads.ContainsKey).Select(t =>
                {
                    var file = call.State.Uploads[t];
                    return new PublicFileInfo { FileName = file.FileName, Extension = Path.GetExtension(file.FileName).TrimStart('.'), MimeType = file.ContentType, FileToken = t };
                }).ToArray();
            });
            server.Mobile("Document.ashx/FinishExternalImport", call =>
            {
                var import = Find(call);
                return import != null && call.State.ExternalImports.Remove(import.Token);
            });
            server.Mobile("Document.ashx/CancelExternalImport", call =>
            {
                var import = Find(call);
                if (import == null)
                    return false;
                import.FileTokens.ForEach(t => call.State.Uploads.Remove(t));
                return call.State.ExternalImports.Remove(import.Token);
            });
        }

        /// <summary>The caller's import the request names; null when there is none.</summary>
        private static ExternalImport Find(Call call)
        {
            var token = call.Arg<string>("importToken") ?? "";
            return call.State.ExternalImports.TryGetValue(token, out var import) && import.User == call.Session.User.Name ? import : null;
        }

        /// <summary>
        /// Hands files on to the import the token names (as the drive posts them to the upload
        /// link) and marks it complete; false when there is no such import.
        /// </summary>
        public static bool Deliver(ServerState state, string importToken, IEnumerable<PostedFile> files)
        {
            if (importToken == null || !state.ExternalImports.TryGetValue(importToken, out var import))
                return false;
            foreach (var file in files)
            {
                var token = ServerState.NewToken();
                state.Uploads[token] = file;
                import.FileTokens.Add(token);
            }
            import.Complete = true;
            return true;
        }
    }

    /// <summary>An import from a cloud drive: its folder, its user and the files it received.</summary>
    public class ExternalImport
    {
        public string Token { get; set; }
        public int FolderId { get; set; }
        public string User { get; set; }
        public List<string> FileTokens { get; } = new List<string>();
        public bool Complete { get; set; }
    }

    public partial class ServerState
    {
        /// <summary>The open imports from cloud drives, by import token.</summary>
        public Dictionary<string, ExternalImport> ExternalImports { get; } = new Dictionary<string, ExternalImport>();
    }
}
