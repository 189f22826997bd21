// Part of the repository server stand-in: version control. A checked-out document is held by its
// owner's lock (Entry.LockedBy, which Entry.ashx/LockEntry, UnlockEntry and CheckinEntry of the
// document area keep) with a comment and a date; a check-in with an uploaded file makes a new
// version (CheckinEntryasNewVersion puts the document under version control first, its old content
// version 1); versions keep the pages and the electronic file; reverting makes a new version of an
// old one. The owner may edit the metadata of a checked-out document: the unlock that ends the edit
// keeps the check-out (so a check-in without a file after such an edit is not told apart from it).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Obnevio.Mobile.Core.Network.Entry.CICO;
using Obnevio.Mobile.Core.Network.Metadata;

namespace RepositoryServer
{
    /// <summary>One version of a document: who made it, why, and its content then.</summary>
    public class DocumentVersion
    {
        public int Number;
        public string Creator;
        public DateTime Created = DateTime.UtcNow;
        public string Comment = "";
        public string Label = "";
        public bool IsDeleted;
        public List<Page> Pages = new List<Page>();
        public byte[] Edoc;
        public string Extension = "";
        public string EdocMimeType;
        /// <summary>The template and field values the version had when the next one was made (null while it is the current one).</summary>
        public int TemplateId;
        public Dictionary<int, List<string>> FieldValues;
    }

    public partial class Entry
    {
        /// <summary>Whether the document is under version control (a folder: whether new documents in it are).</summary>
        public bool IsVersioned { get; set; }
        /// <summary>The versions of a document, oldest first; the last one is the current content.</summary>
        public List<DocumentVersion> Versions { get; } = new List<DocumentVersion>();
        public string CheckoutOwner { get; set; }
        public string CheckoutComment { get; set; }
        public DateTime CheckoutDate { get; set; }

        /// <summary>
        /// The owner edited the metadata of the checked-out document: the unlock that ends the edit
        /// (Entry.ashx/UnlockEntry) leaves the check-out in place.
        /// </summary>
        public bool CheckoutSurvivesUnlock { get; set; }

        /// <summary>
        /// Checked out while its owner holds the lock, or after the owner's metadata edit unlocked
        /// it; a check-in (which drops the lock) ends it.
        /// </summary>
        public bool IsCheckedOut => CheckoutOwner != null && (LockedBy == CheckoutOwner || LockedBy == null && CheckoutSurvivesUnlock);
    }

    public class VersionsArea : IArea
    {
        public void Register(Server server)
        {
            lock (Entry.RowParts)
            {
                if (!Entry.RowParts.Contains(AddVersioning))
                    Entry.RowParts.Add(AddVersioning);
            }
            // A check-in with a file (Entry.ashx/CheckinEntry of the document area) makes a new
            // version of a versioned document and overwrites one without versions.
            DocumentArea.CheckedIn = (entry, user, comment) =>
            {
                if (entry.IsVersioned)
                    AddVersion(entry, user.Name, comment);
                entry.CheckoutOwner = null;
                entry.CheckoutSurvivesUnlock = false;
            };
            server.Mobile("Entry.ashx/CheckoutEntry", call =>
            {
                var request = call.ArgsAs<CheckOutEntryRequest>();
                var entry = Document(call, request.entryID);
                var user = call.Session.User.Name;
                if (entry.LockedBy != null && entry.LockedBy != user || entry.IsCheckedOut)
                    return false;
                entry.LockedBy = entry.CheckoutOwner = user;
                entry.CheckoutSurvivesUnlock = false;
                entry.CheckoutComment = request.comment ?? "";
                entry.CheckoutDate = DateTime.UtcNow;
                return true;
            });
            server.Mobile("Entry.ashx/CheckinEntryasNewVersion", call =>
            {
                var request = call.ArgsAs<CheckInEntryRequest>();
                var entry = Document(call, request.entryID);
                if (!entry.IsCheckedOut || entry.CheckoutOwner != call.Session.User.Name)
                    throw new ServerException("The document is not checked out to you. [9050]", 9050);
                StartVersioning(entry, call.Session.User.Name, "");
                if (!string.IsNullOrEmpty(request.uploadToken))
                {
                    var file = UploadArea.Find(call.State, request.uploadToken);
                    entry.Edoc = file.Data;
                    var extension = Path.GetExtension(file.FileName ?? "").TrimStart('.');
                    if (extension.Length > 0)
                        entry.Extension = extension;
                    entry.EdocMimeType = ContentLoader.MimeType("x." + entry.Extension);
                    entry.EdocModified = entry.Modified = DateTime.UtcNow;
                }
                AddVersion(entry, call.Session.User.Name, request.comment ?? "");
                entry.LockedBy = entry.CheckoutOwner = null;
                entry.CheckoutSurvivesUnlock = false;
                return true;
            });
            server.Mobile("Entry.ashx/UndoCheckoutEntry", call =>
            {
                var user = call.Session.User.Name;
                var entries = call.Arg<List<int>>("entryID", new List<int>()).Select(id => call.Session.Repository.Get(id)).ToList();
                if (entries.Any(e => e.IsCheckedOut && e.CheckoutOwner != user))
                    return false;
                foreach (var entry in entries.Where(e => e.IsCheckedOut))
                {
                    entry.LockedBy = entry.CheckoutOwner = null;
                    entry.CheckoutSurvivesUnlock = false;
                }
                return true;
            });
            server.Mobile("Entry.ashx/GetCheckOutDetail", call =>
            {
                var entry = call.Session.Repository.Get(call.Arg<int>("entryID"));
                if (!entry.IsCheckedOut)
                    throw new ServerException("The document is not checked out. [9051]", 9051);
                var detail = Detail(entry);
                return new GetCheckOutDetailResponse { Path = detail.Path, CheckoutOwner = detail.CheckoutOwner, CheckoutDate = detail.CheckoutDate, VersionComment = detail.VersionComment };
            });
            server.Mobile("Entry.ashx/ChangeCheckOutComment", call =>
            {
                var request = call.ArgsAs<CheckOutEntryRequest>();
                var entry = call.Session.Repository.Get(request.entryID);
                if (!entry.IsCheckedOut || entry.CheckoutOwner != call.Session.User.Name)
                    return false;
                entry.CheckoutComment = request.comment ?? "";
                return true;
            });
            server.Mobile("Entry.ashx/PutUnderVersionControl", call =>
            {
                var request = call.ArgsAs<PutUnderVersionRequest>();
                var repository = call.Session.Repository;
                var entry = repository.Get(request.entryID);
                if (entry.IsCheckedOut)
                    return false;
                var user = call.Session.User.Name;
                IEnumerable<Entry> documents = new[] { entry };
                if (entry.IsFolder)
                {
                    entry.IsVersioned = !request.isStop;
                    var folders = new List<Entry> { entry };
                    if (request.applytosubFolder)
                        folders.AddRange(Descendants(repository, entry).Where(e => e.IsFolder));
                    foreach (var folder in folders)
                        folder.IsVersioned = !request.isStop;
                    documents = request.trackallDoc || request.isStop ? folders.SelectMany(f => repository.Children(f.Id)).Where(e => e.IsDocument && !e.IsCheckedOut).ToList() : new List<Entry>();
                }
                foreach (var document in documents)
                {
                    if (request.isStop)
                    {
                        document.IsVersioned = false;
                        document.Versions.Clear();
                    }
                    else if (!document.IsVersioned)
                    {
                        StartVersioning(document, user, request.comment ?? "");
                    }
                }
                return true;
            });
            server.Mobile("Document.ashx/GetVersionHistories", call =>
            {
                var entry = call.Session.Repository.Get(call.Arg<int>("docID"));
                return entry.Versions.Select(v => new GetVersionHistoryResponseItem
                {
                    VersionNumber = v.Number,
                    CreatorName = v.Creator,
                    CreateDate = v.Created,
                    FriendlyCreateDate = v.Created.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture),
                    Labels = v.Label,
                    Comment = v.Comment,
                    IsDeleted = v.IsDeleted,
                    ImagePages = v.Pages.Count(p => p.Image != null),
                    TextPages = v.Pages.Count(p => !string.IsNullOrEmpty(p.Text)),
                    HasEDocFile = v.Edoc?.Length ?? 0,
                    EdocExt = v.Extension,
                    Signatures = "",
                    SignatureCount = entry.Signatures.Count(s => s.Version == v.Number),
                    VersioningChangesString = "",
                }).ToArray();
            });
        }

        private static void AddVersioning(Entry entry, Dictionary<string, object> row)
        {
            row["IsVersioned"] = entry.IsDocument && entry.IsVersioned;
            row["FolderIsVersioned"] = entry.IsFolder && entry.IsVersioned;
            row["IsCheckedOut"] = entry.IsCheckedOut;
            row["IsOwner"] = entry.IsCheckedOut && entry.CheckoutOwner == Call.Current?.Session?.User.Name;
        }

        private static Entry Document(Call call, int id)
        {
            var entry = call.Session.Repository.Get(id);
            return entry.IsDocument ? entry : throw new ServerException("The entry is not a document. [9001]", 9001);
        }

        private static IEnumerable<Entry> Descendants(Repository repository, Entry folder)
        {
            foreach (var child in repository.Children(folder.Id))
            {
                yield return child;
                if (child.IsFolder)
                    foreach (var below in Descendants(repository, child))
                        yield return below;
            }
        }

        public static CheckOutDetailInfo Detail(Entry entry)
        {
            return new CheckOutDetailInfo
            {
                Path = entry.Repository.PathOf(entry),
                VersionComment = entry.CheckoutComment,
                CheckoutOwner = entry.CheckoutOwner,
                CheckoutDate = entry.CheckoutDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
            };
        }

        /// <summary>Puts a document under version control: its current content is version 1.</summary>
        private static void StartVersioning(Entry entry, string user, string comment)
        {
            entry.IsVersioned = true;
            if (entry.Versions.Count == 0)
                AddVersion(entry, user, comment);
        }

        /// <summary>The current content becomes a new version.</summary>
        private static DocumentVersion AddVersion(Entry entry, string user, string comment)
        {
            entry.IsVersioned = true;
            var previous = entry.Versions.LastOrDefault();
            if (previous != null)
            {
                previous.TemplateId = entry.TemplateId;
                previous.FieldValues = entry.FieldValues.ToDictionary(f => f.Key, f => f.Value.ToList());
            }
            var version = new DocumentVersion { Number = entry.Versions.Select(v => v.Number).DefaultIfEmpty(0).Max() + 1, Creator = user, Comment = comment };
            Snapshot(entry, version);
            entry.Versions.Add(version);
            return version;
        }

        private static void Snapshot(Entry entry, DocumentVersion version)
        {
            version.Pages = entry.Pages.ToList();
            version.Edoc = entry.Edoc;
            version.Extension = entry.Extension;
            version.EdocMimeType = entry.EdocMimeType;
        }

        /// <summary>Version changes: update (0) comment and label, remove (1), revert (2: a new version with that version's content).</summary>
        public static void Apply(Session session, Entry entry, List<UpdateMetadataRequest.MetadataChanges.VersionChangeInfo> changes)
        {
            foreach (var change in changes ?? new List<UpdateMetadataRequest.MetadataChanges.VersionChangeInfo>())
            {
                var version = entry.Versions.FirstOrDefault(v => v.Number == change.versionNum && !v.IsDeleted)
                    ?? throw new ServerException("The version " + change.versionNum + " was not found. [9052]", 9052);
                switch ((UpdateMetadataRequest.MetadataChanges.VersionUpdateType)change.type)
                {
                    case UpdateMetadataRequest.MetadataChanges.VersionUpdateType.Update:
                        version.Comment = change.comment ?? version.Comment;
                        version.Label = change.label ?? version.Label;
                        break;
                    case UpdateMetadataRequest.MetadataChanges.VersionUpdateType.Remove:
                        if (version == entry.Versions.Last(v => !v.IsDeleted))
                            throw new ServerException("The current version cannot be deleted. [9053]", 9053);
                        version.IsDeleted = true;
                        break;
                    case UpdateMetadataRequest.MetadataChanges.VersionUpdateType.Revert:
                        if (entry.IsCheckedOut)
                            throw new ServerException("A checked-out document cannot be reverted. [9054]", 9054);
                        entry.Pages.Clear();
                        entry.Pages.AddRange(version.Pages);
                        entry.Edoc = version.Edoc;
                        entry.Extension = version.Extension;
                        entry.EdocMimeType = version.EdocMimeType;
                        entry.EdocModified = DateTime.UtcNow;
                        AddVersion(entry, session.User.Name, string.IsNullOrEmpty(change.comment) ? "Reverted to version " + version.Number : change.comment);
                        break;
                    default:
                        throw new ServerException("Unknown version change " + change.type + ". [9055]", 9055);
                }
            }
        }
    }
}
