// Part of the repository server stand-in: briefcase imports. The maker's package format
// is not to be had, so the stand-in's briefcase is a zip of files (as the export makes it): each
// file becomes a document in the chosen folder (an image a one-page document, any other file a
// document with it as its electronic file), each folder of the zip a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Network.Upload;

namespace RepositoryServer
{
    public class BriefcaseArea : IArea
    {
        public void Register(Server server)
        {
            server.Mobile("Document.ashx/ImportBriefCase", call =>
            {
                var files = Unpack(call.Body);
                var task = CaptureArea.AddTask(call.State, null, "Import", new CreateBriefCaseStatus { OperationType = "Import" });
                task.Progress = 0;
                call.State.BriefcaseImports[task.Token] = new BriefcaseImport { User = call.Session.User.Name, Files = files };
                return task.Token;
            });
            server.Mobile("Document.ashx/SetBriefCaseProperty", call =>
            {
                var request = call.ArgsAs<SetBriefCaseRequest>();
                var briefcase = Find(call, request.token);
                var repository = call.Session.Repository;
                var folder = repository.Get(request.props?.ParentId ?? 0);
                if (!folder.IsFolder)
                    throw new ServerException("The entry is not a folder. [9020]", 9020);
                var status = new CreateBriefCaseStatus { OperationType = "Import", ParentFolderId = folder.Id, Volume = request.props.Volume, Mergeconfliction = request.props.Mergeconfliction };
                foreach (var file in briefcase.Files)
                    Add(repository, folder, file.Key.Split('/'), file.Value, request.props.Mergeconfliction, call.Session.User.Name);
                call.State.BriefcaseImports.Remove(request.token);
                CaptureArea.AddTask(call.State, request.token, "Import", status);
                return request.token;
            });
            server.Mobile("Document.ashx/SetMetadataProperty", call =>
            {
                // The stand-in's packages carry no templates, so there is nothing to configure.
                var token = call.Arg<string>("token");
                Find(call, token);
                return token;
            });
        }

        private static BriefcaseImport Find(Call call, string token)
        {
            return token != null && call.State.BriefcaseImports.TryGetValue(token, out var briefcase) && briefcase.User == call.Session.User.Name
                ? briefcase : throw new ServerException("The briefcase import was not found.", 9061);
        }

        /// <summary>The files of the zip by their path in it; the error a broken package gets.</summary>
        private static Dictionary<string, byte[]> Unpack(byte[] package)
        {
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(package), ZipArchiveMode.Read))
                {
                    var files = new Dictionary<string, byte[]>();
                    foreach (var entry in zip.Entries.Where(e => e.Name.Length > 0))
                    {
                        using (var data = new MemoryStream())
                        {
                            entry.Open().CopyTo(data);
                            files[entry.FullName.Replace('\\', '/').Trim('/')] = data.ToArray();
                        }
                    }
                    return files;
                }
            }
            catch (InvalidDataException)
            {
                throw new ServerException("The briefcase file is not valid.", 9062);
            }
        }

        /// <summary>
        /// Adds the file under the folder, making the folders of its path (or, with merge, reusing
        /// those of the same name); a taken document name gets a free one.
        /// </summary>
        private static void Add(Repository repository, Entry folder, string[] path, byte[] data, bool merge, string creator)
        {
            for (int i = 0; i < path.Length - 1; i++)
            {
                var existing = merge ? repository.Children(folder.Id).FirstOrDefault(e => e.IsFolder && string.Equals(e.Name, path[i], StringComparison.OrdinalIgnoreCase)) : null;
                folder = existing ?? repository.Add(new Entry { Name = ListingArea.FreeName(repository, folder.Id, path[i]), Kind = EntryKind.Folder, ParentId = folder.Id, Creator = creator });
            }
            var fileName = path[path.Length - 1];
            var document = new Entry { Name = ListingArea.FreeName(repository, folder.Id, Path.GetFileNameWithoutExtension(fileName)), Kind = EntryKind.Document, ParentId = folder.Id, Creator = creator };
            var page = Images.PageOf(data);
            if (page != null)
                document.Pages.Add(page);
            else
                CaptureArea.AttachEdoc(document, fileName, null, data);
            repository.Add(document);
        }
    }

    /// <summary>An uploaded briefcase waiting for its folder.</summary>
    public class BriefcaseImport
    {
        public string User { get; set; }
        public Dictionary<string, byte[]> Files { get; set; }
    }

    public partial class ServerState
    {
        /// <summary>Uploaded briefcases waiting for their properties, by task token.</summary>
        public Dictionary<string, BriefcaseImport> BriefcaseImports { get; } = new Dictionary<string, BriefcaseImport>();
    }
}
