// Part of the repository server stand-in: Entry.ashx, new folders, renaming, moving, copying and
// deleting entries (the long ones as tasks), delete reasons, starring and recent entries.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Network;

namespace RepositoryServer
{
    public class EntryArea : IArea
    {
        public void Register(Server server)
        {
            server.Mobile("Entry.ashx/GetNewFolderNameSuggestion", call =>
            {
                var parent = call.Session.Repository.Get(call.Arg<int>("parentFolderID"));
                return new NewFolderNameSuggestionResponse { NewFolderNameSuggestion = ListingArea.FreeName(parent.Repository, parent.Id, (call.Arg<string>("newFolderName") ?? "").Trim()) };
            });
            server.Mobile("Entry.ashx/CreateNewFolderGetPosition", call =>
            {
                var repository = call.Session.Repository;
                var parent = repository.Get(call.Arg<int>("parentFolderID"));
                var name = CheckName(call.Arg<string>("newFolName"));
                if (!parent.IsFolder)
                    throw new ServerException("The parent is not a folder. [9013]", 9013);
                if (Taken(repository, parent.Id, name, 0))
                {
                    if (!call.Arg<bool>("autoRename"))
                        throw new ServerException("An entry named \"" + name + "\" already exists. [9002]", 9002);
                    name = ListingArea.FreeName(repository, parent.Id, name);
                }
                var folder = repository.Add(new Entry { Name = name, Kind = EntryKind.Folder, ParentId = parent.Id, Creator = call.Session.User.Name });
                return new CreateNewEntryGetPostionResponse { ID = folder.Id, Name = folder.Name, Rows = new List<Dictionary<string, object>> { folder.ToRow() }, RowNum = RowNum(folder, call.Arg<int>("lsort")) };
            });
            server.Mobile("Entry.ashx/RenameEntryReturnRow", call =>
            {
                var repository = call.Session.Repository;
                var entry = repository.Get(call.Arg<int>("entryID"));
                if (entry.Id == 1)
                    throw new ServerException("The root folder cannot be renamed. [9013]", 9013);
                var name = CheckName(call.Arg<string>("newName"));
                if (Taken(repository, entry.ParentId, name, entry.Id))
                {
                    if (!call.Arg<bool>("autoRename"))
                        throw new ServerException("An entry named \"" + name + "\" already exists. [9002]", 9002);
                    name = ListingArea.FreeName(repository, entry.ParentId, name);
                }
                entry.Name = name;
                entry.Modified = DateTime.UtcNow;
                return new RenameEntryReturnRowResponse { Name = entry.Name, RowNum = RowNum(entry, call.Arg<int>("lsort")), Total = repository.Children(entry.ParentId).Count(), Rows = new List<Dictionary<string, object>> { entry.ToRow() } };
            });
            server.Mobile("Entry.ashx/MoveEntriesGetIndexAsync", call => Transfer(call, "Move", (entry, target, name) =>
            {
                for (var folder = target; folder != null; folder = folder.ParentId == 0 ? null : entry.Repository.Entries[folder.ParentId])
                {
                    if (folder.Id == entry.Id)
                        throw new ServerException("A folder cannot be moved into itself. [9013]", 9013);
                }
                entry.ParentId = target.Id;
                entry.Name = name;
                return entry;
            }));
            server.Mobile("Entry.ashx/CopyEntriesGetIndexAsync", call => Transfer(call, "Copy", (entry, target, name) => Copy(entry, target.Id, name, call.Session.User.Name)));
            server.Mobile("Entry.ashx/GetDeleteReasons", call => new Obnevio.Mobile.Core.Network.Entry.Delete.GetDeleteReasonsResponse
            {
                Reasons = (call.State.Definitions["deleteReasons"]?.ToObject<List<string>>() ?? new List<string>()).Select((text, i) => new AuditReason { ReasonID = i + 1, ReasonText = text }).ToList(),
            });
            server.Mobile("Entry.ashx/DeleteMultiEntriesAsync", call =>
            {
                var repository = call.Session.Repository;
                var info = new MovementInfo();
                foreach (var id in call.Arg<List<int>>("entryIDs", new List<int>()))
                {
                    try
                    {
                        var entry = repository.Get(id);
                        if (entry.Id == 1)
                            throw new ServerException("The root folder cannot be deleted. [9013]", 9013);
                        RecycleBinArea.Recycle(entry, call.Session.User.Name);
                    }
                    catch (ServerException e)
                    {
                        info.Fail(id, e.Message);
                    }
                }
                return Finish(call.State, "Delete", info);
            });
            server.Mobile("Entry.ashx/AddEntriesToStarred", call =>
            {
                var starred = call.Session.Repository.StarredOf(call.Session.User);
                var ids = call.Arg<List<int>>("entryIDs", new List<int>()).Where(id => !starred.Contains(id)).Select(id => call.Session.Repository.Get(id).Id).ToList();
                starred.AddRange(ids);
                return new { NumOfEntries = ids.Count };
            });
            server.Mobile("Entry.ashx/RemoveEntriesFromStarred", call => new { NumOfEntries = call.Session.Repository.StarredOf(call.Session.User).RemoveAll(call.Arg<List<int>>("entryIDs", new List<int>()).Contains) });
            server.Mobile("Entry.ashx/AddEntriesToRecent", call =>
            {
                var recent = call.Session.Repository.RecentOf(call.Session.User);
                var ids = call.Arg<List<int>>("entryIDs", new List<int>()).Select(id => call.Session.Repository.Get(id).Id).ToList();
                recent.RemoveAll(ids.Contains);
                recent.InsertRange(0, ids);
                return new { NumOfEntries = ids.Count };
            });
        }

        /// <summary>The trimmed name; a blank name or one with a character names may not hold is refused.</summary>
        private static string CheckName(string name)
        {
            name = (name ?? "").Trim();
            if (name.Length == 0 || name.IndexOfAny(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }) >= 0)
                throw new ServerException("The name \"" + name + "\" is not valid. [9006]", 9006);
            return name;
        }

        /// <summary>Whether another live entry in the folder has the name.</summary>
        private static bool Taken(Repository repository, int folderId, string name, int exceptId)
        {
            return repository.Children(folderId).Any(e => e.Id != exceptId && string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The entry's 1-based row in its folder's listing sorted by lsort.</summary>
        private static int RowNum(Entry entry, int lsort)
        {
            return ListingArea.Sort(entry.Repository.Children(entry.ParentId), lsort).ToList().IndexOf(entry) + 1;
        }

        /// <summary>
        /// Moves or copies each entry into tgtFolderID (a taken name gets the next free one when
        /// allowAutoRename, else fails with [9002]) and keeps the finished task; the reply is its token.
        /// </summary>
        private static string Transfer(Call call, string operation, Func<Entry, Entry, string, Entry> transfer)
        {
            var repository = call.Session.Repository;
            var target = repository.Get(call.Arg<int>("tgtFolderID"));
            if (!target.IsFolder)
                throw new ServerException("The target is not a folder. [9013]", 9013);
            var info = new MovementInfo();
            var done = new List<Entry>();
            foreach (var id in call.Arg<List<int>>("entryIDs", new List<int>()))
            {
                try
                {
                    var entry = repository.Get(id);
                    var name = entry.Name;
                    if (operation == "Move" && entry.ParentId == target.Id)
                        throw new ServerException("The entry is already in the folder. [9002]", 9002);
                    if (Taken(repository, target.Id, name, 0))
                    {
                        if (!call.Arg<bool>("allowAutoRename"))
                            throw new ServerException("An entry named \"" + name + "\" already exists. [9002]", 9002);
                        name = ListingArea.FreeName(repository, target.Id, name);
                    }
                    done.Add(transfer(entry, target, name));
                    info.TgtLocIDs.Add(target.Id);
                    info.TgtLocNames.Add(target.Id == 1 ? "\\" : target.Name);
                }
                catch (ServerException e)
                {
                    info.Fail(id, e.Message);
                }
            }
            var rows = done.Select(e => RowNum(e, call.Arg<int>("lsort"))).ToList();
            info.SmallestRowNum = rows.Count > 0 ? rows.Min() : 0;
            return Finish(call.State, operation, info);
        }

        /// <summary>
        /// A copy of the entry (a folder with all it held before the copy: the entries from
        /// firstCopyId on are the copy's own, so a folder copied into itself or below it ends) in
        /// the folder.
        /// </summary>
        private static Entry Copy(Entry entry, int folderId, string name, string creator, int firstCopyId = 0)
        {
            var copy = new Entry
            {
                Name = name,
                Kind = entry.Kind,
                ParentId = folderId,
                Creator = creator,
                Edoc = entry.Edoc,
                EdocMimeType = entry.EdocMimeType,
                Extension = entry.Extension,
                ShortcutTargetId = entry.ShortcutTargetId,
                GeoPoint = entry.GeoPoint,
                TemplateId = entry.TemplateId,
            };
            foreach (var field in entry.FieldValues)
                copy.FieldValues[field.Key] = new List<string>(field.Value);
            copy.Pages.AddRange(entry.Pages.Select(p => new Page { Image = p.Image, ImageType = p.ImageType, Width = p.Width, Height = p.Height, Resolution = p.Resolution, Rotation = p.Rotation, Text = p.Text }));
            entry.Repository.Add(copy);
            if (firstCopyId == 0)
                firstCopyId = copy.Id;
            foreach (var child in entry.Repository.Children(entry.Id).Where(c => c.Id < firstCopyId).ToList())
                Copy(child, copy.Id, child.Name, creator, firstCopyId);
            return copy;
        }

        /// <summary>Keeps the finished task with what the client reads at 100; returns its token.</summary>
        private static string Finish(ServerState state, string operation, MovementInfo info)
        {
            info.Success = info.FailedEntryIDs.Count == 0;
            var task = new ServerTask { Token = ServerState.NewToken(), Progress = 100, OperationType = operation, ExtraInfo = JsonConvert.SerializeObject(info) };
            state.Tasks[task.Token] = task;
            return task.Token;
        }

        /// <summary>The ExtraInfo of a finished move, copy or delete (failures as parallel arrays).</summary>
        private class MovementInfo
        {
            public int LongOpsNum { get; set; } = 1;
            public int SmallestRowNum { get; set; }
            public List<int> TgtLocIDs { get; } = new List<int>();
            public List<string> TgtLocNames { get; } = new List<string>();
            public List<int> FailedEntryIDs { get; } = new List<int>();
            public List<string> FailedMessages { get; } = new List<string>();
            public bool Success { get; set; }

            public void Fail(int id, string message)
            {
                FailedEntryIDs.Add(id);
                FailedMessages.Add(message);
            }
        }
    }
}
