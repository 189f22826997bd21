// Part of the repository server stand-in: new documents from the device: a new
// locked document, pages appended from uploaded images, an electronic file
// attached, each as a task the client polls through Task.ashx (the page imports also through
// ImportStatus.ashx).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Upload;

namespace RepositoryServer
{
    public class CaptureArea : IArea
    {
        /// <summary>The volumes a document may be stored on (the sign-in reply's "1:DEFAULT").</summary>
        private static readonly Dictionary<int, string> Volumes = new Dictionary<int, string> { [1] = "DEFAULT" };

        public void Register(Server server)
        {
            server.Mobile("Entry.ashx/CreateNewDocumentWithImageProcessingCheck", call => CreateDocument(call.Session, call.ArgsAs<CreateNewDocumentRequest>()));
            server.Mobile("Entry.ashx/OriginalUnlockEntry", call =>
            {
                var entry = call.Session.Repository.Get(call.Arg<int>("entryID"));
                if (entry.LockedBy != null && entry.LockedBy != call.Session.User.Name)
                    return false;
                entry.LockedBy = null;
                return true;
            });
            server.Mobile("Document.ashx/SaveImageAsync", call =>
            {
                var request = call.Args["args"] is Newtonsoft.Json.Linq.JObject ? call.ArgsAs<ImportImageRequest>().args : call.ArgsAs<ImportImageRequest.ImportImageParameters>();
                return AppendPages(call.State, call.Session, request);
            });
            server.Mobile("Document.ashx/ResumeSaveImageAsync", call =>
            {
                // Every page is appended as it is saved, so a task the server knows has already ended.
                var token = call.Arg<string>("token");
                return token != null && call.State.Tasks.ContainsKey(token) ? token : null;
            });
            server.Mobile("ImportStatus.ashx/GetImportJobStatuses", call => ImportStatuses(call.State));
            server.Mobile("Document.ashx/GetGenerationParameter", call => new GetGenerationParameterResponse { GenerateImages = false, GenerateTexts = false });
            server.Mobile("Document.ashx/CreateEmptyDocument", call =>
            {
                var request = call.ArgsAs<CreateEmptyDocRequest>();
                var repository = call.Session.Repository;
                var folder = FolderOf(repository, request.parentId);
                var name = request.docName?.Trim() ?? "";
                if (!Volumes.ContainsValue(request.volumeName ?? "DEFAULT"))
                    return new EDocParameter { VolumeFailure = true };
                var existing = repository.Children(folder.Id).FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
                if (existing != null && !(request.newVersion && existing.IsDocument))
                    return new EDocParameter { SuggestedDocName = ListingArea.FreeName(repository, folder.Id, name) };
                var document = existing ?? repository.Add(new Entry { Name = name, Kind = EntryKind.Document, ParentId = folder.Id, Creator = call.Session.User.Name });
                document.LockedBy = call.Session.User.Name;
                return new EDocParameter { DocumentId = document.Id, SuggestedDocName = name, RowNum = RowNumber(repository, document, request.lsort) };
            });
            server.Mobile("Document.ashx/SaveDocumentAsync", call =>
            {
                var request = call.ArgsAs<SaveDocumentAsyncRequest.ImportEdocParameters>();
                var document = call.Session.Repository.Get(request.DocumentId);
                var file = UploadArea.Find(call.State, request.TempFileToken);
                AttachEdoc(document, file.FileName, file.ContentType, file.Data);
                if (request.TempFileCleanUp)
                    RemoveUpload(call.State, request.TempFileToken);
                if (request.AutoUnlock)
                    document.LockedBy = null;
                var info = new ImportDocumentStatusExtraInfo { DocumentId = document.Id, ParentFolderId = document.ParentId, DocumentName = document.Name, Volume = "DEFAULT" };
                return AddTask(call.State, string.IsNullOrEmpty(request.Token) ? null : request.Token, "Import e-Document", info).Token;
            });
        }

        /// <summary>The folder with the id, or the error a document's location gets.</summary>
        private static Entry FolderOf(Repository repository, int id)
        {
            var folder = repository.Get(id);
            return folder.IsFolder ? folder : throw new ServerException("The parent entry is not a folder. [9020]", 9020);
        }

        /// <summary>
        /// A new empty document, locked by the user, for the pages to come; a taken name gets
        /// AlreadyExists with a free name (or the free name itself with autoRename), an unknown
        /// volume the list of volumes.
        /// </summary>
        public static CreateNewDocumentResponse CreateDocument(Session session, CreateNewDocumentRequest request)
        {
            var repository = session.Repository;
            var folder = FolderOf(repository, request.parentFolderID);
            var name = request.newDocName?.Trim() ?? "";
            if (name.Length == 0)
                throw new ServerException("The name is not valid. [9015]", 9015);
            if (request.volumeId != 0 && !Volumes.ContainsKey(request.volumeId))
                return new CreateNewDocumentResponse { Volumes = string.Join(",", Volumes.Select(v => v.Key + ":" + v.Value)) };
            var existing = repository.Children(folder.Id).FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
            Entry document;
            if (existing != null && request.newVersion && existing.IsDocument)
            {
                document = existing;
            }
            else
            {
                if (existing != null && !request.autoRename)
                    return new CreateNewDocumentResponse { AlreadyExists = true, AvailableName = ListingArea.FreeName(repository, folder.Id, name) };
                document = repository.Add(new Entry { Name = ListingArea.FreeName(repository, folder.Id, name), Kind = EntryKind.Document, ParentId = folder.Id, Creator = session.User.Name });
            }
            document.LockedBy = session.User.Name;
            return new CreateNewDocumentResponse
            {
                ID = document.Id,
                Name = document.Name,
                DocumentCreated = true,
                IsImageProcessingAvailable = true,
                RowNum = RowNumber(repository, document, request.lsort),
                Rows = new List<Dictionary<string, object>> { document.ToRow() },
            };
        }

        /// <summary>The document's row number in its folder's listing in the client's sort.</summary>
        private static int RowNumber(Repository repository, Entry document, int lsort)
        {
            return ListingArea.Sort(repository.Children(document.ParentId), lsort).ToList().IndexOf(document);
        }

        /// <summary>
        /// Appends the uploaded images as pages in the order of their tokens (turned as the device
        /// held them), unlocks the document when asked and keeps the finished task.
        /// </summary>
        public static string AppendPages(ServerState state, Session session, ImportImageRequest.ImportImageParameters request)
        {
            var document = session.Repository.Get(request.DocumentId);
            if (!document.IsDocument)
                throw new ServerException("The entry is not a document. [9021]", 9021);
            var files = request.TempFileTokens.Select(t => UploadArea.Find(state, t)).ToList();
            var jobs = new List<JobStatus>();
            for (int i = 0; i < files.Count; i++)
            {
                var page = Images.PageOf(files[i].Data) ?? throw new ServerException("The uploaded file is not an image. [9022]", 9022);
                var orientation = i < request.Orientation.Count ? request.Orientation[i] : "Up";
                page.Rotation = orientation switch { "Right" => 90, "Down" => 180, "Left" => 270, _ => 0 };
                document.Pages.Add(page);
                jobs.Add(new JobStatus { imageprocessstate = ImageProcessingState.Done, uploadstate = UploadState.Done });
            }
            if (request.TempFileCleanUp)
                request.TempFileTokens.ForEach(t => RemoveUpload(state, t));
            document.Modified = DateTime.UtcNow;
            if (request.AutoUnlock)
                document.LockedBy = null;
            var info = new ImportImageStatusExtraInfo { Param = request, Jobstatus = jobs, ParentFolderId = document.ParentId, DocumentName = document.Name, Volume = "DEFAULT" };
            return AddTask(state, null, "Import", info).Token;
        }

        /// <summary>
        /// The page imports the server still keeps (their tasks), by document: every page's
        /// processing and upload state; a document is made before its pages are appended.
        /// </summary>
        private static Dictionary<int, ImportJobStatus> ImportStatuses(ServerState state)
        {
            var statuses = new Dictionary<int, ImportJobStatus>();
            foreach (var task in state.Tasks.Values.Where(t => t.OperationType == "Import"))
            {
                var info = JsonConvert.DeserializeObject<ImportImageStatusExtraInfo>(task.ExtraInfo);
                if (!statuses.TryGetValue(info.Param.DocumentId, out var status))
                    statuses[info.Param.DocumentId] = status = new ImportJobStatus { DocumentCreationComplete = true, PageImageProcessingStatuses = new List<ImageProcessingState>(), PageUploadToLFStatuses = new List<UploadState>() };
                status.PageImageProcessingStatuses.AddRange(info.Jobstatus.Select(j => j.imageprocessstate));
                status.PageUploadToLFStatuses.AddRange(info.Jobstatus.Select(j => j.uploadstate));
            }
            return statuses;
        }

        /// <summary>Makes the file the document's electronic file.</summary>
        public static void AttachEdoc(Entry document, string fileName, string contentType, byte[] data)
        {
            document.Edoc = data;
            document.Extension = Path.GetExtension(fileName ?? "").TrimStart('.');
            document.EdocMimeType = string.IsNullOrEmpty(contentType) || contentType == "application/octet-stream" ? ContentLoader.MimeType(fileName) : contentType;
            document.EdocModified = document.Modified = DateTime.UtcNow;
        }

        /// <summary>A finished task (progress 100) with the extra info the client reads.</summary>
        public static ServerTask AddTask(ServerState state, string token, string operationType, object extraInfo, string error = null)
        {
            var task = new ServerTask { Token = token ?? ServerState.NewToken(), Progress = 100, OperationType = operationType, Error = error, ExtraInfo = JsonConvert.SerializeObject(extraInfo) };
            state.Tasks[task.Token] = task;
            return task;
        }

        private static void RemoveUpload(ServerState state, string token)
        {
            var key = state.Uploads.Keys.FirstOrDefault(k => token == k || token.StartsWith(k + "_"));
            if (key != null)
                state.Uploads.Remove(key);
        }
    }
}
