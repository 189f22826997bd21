// Part of the repository server stand-in: the in-memory state the areas share. The classes are
// partial so that each area adds what it keeps in its own file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace RepositoryServer
{
    /// <summary>All the server keeps. Handlers run one at a time under a lock on it.</summary>
    public partial class ServerState
    {
        public Dictionary<string, User> Users { get; } = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
        public List<Repository> Repositories { get; } = new List<Repository>();
        public Dictionary<string, Session> Sessions { get; } = new Dictionary<string, Session>();
        /// <summary>The --definitions file (templates, tags, linkTypes, …); empty without one.</summary>
        public JObject Definitions { get; }
        /// <summary>Files uploaded through Upload.ashx, by token.</summary>
        public Dictionary<string, PostedFile> Uploads { get; } = new Dictionary<string, PostedFile>();
        /// <summary>Long operations reported through Task.ashx/GetProgresses, by token.</summary>
        public Dictionary<string, ServerTask> Tasks { get; } = new Dictionary<string, ServerTask>();

        public ServerState(ServerOptions options)
        {
            foreach (var user in options.Users)
                Users[user.Key] = new User { Name = user.Key, Password = user.Value, Sid = "S-1-5-21-" + (Users.Count + 1000), AppLogging = options.AppLogging.Contains(user.Key) };
            foreach (var name in options.Repositories)
                Repositories.Add(new Repository(name));
            Definitions = string.IsNullOrEmpty(options.Definitions) ? new JObject() : JObject.Parse(File.ReadAllText(options.Definitions));
        }

        public Repository Repository(string name)
        {
            return Repositories.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>A new session for the user; the caller sets its cookie.</summary>
        public Session NewSession(User user, Repository repository)
        {
            var session = new Session { Id = Guid.NewGuid().ToString("N"), User = user, Repository = repository };
            Sessions[session.Id] = session;
            return session;
        }

        /// <summary>A fresh token for an upload or a task.</summary>
        public static string NewToken()
        {
            return Guid.NewGuid().ToString();
        }
    }

    public partial class User
    {
        public string Name { get; set; }
        public string Password { get; set; }
        public string Sid { get; set; }
    }

    /// <summary>A signed-in client: its user and the repository it works in.</summary>
    public partial class Session
    {
        public string Id { get; set; }
        public User User { get; set; }
        public Repository Repository { get; set; }
    }

    /// <summary>A long operation: its progress and what the client reads when it ends.</summary>
    public class ServerTask
    {
        public string Token { get; set; }
        public int Progress { get; set; }
        public string Error { get; set; }
        public string OperationType { get; set; }
        /// <summary>JSON text the client parses on every poll; never null.</summary>
        public string ExtraInfo { get; set; } = "{}";
    }

    /// <summary>A repository: its entries by id; the root folder has id 1.</summary>
    public partial class Repository
    {
        private int _nextId = 1;

        public string Name { get; }
        public string Guid { get; } = System.Guid.NewGuid().ToString();
        public Dictionary<int, Entry> Entries { get; } = new Dictionary<int, Entry>();
        public Entry Root => Entries[1];

        public Repository(string name)
        {
            Name = name;
            Add(new Entry { Name = "", Kind = EntryKind.Folder, ParentId = 0 });
        }

        /// <summary>Gives the entry the next id and keeps it.</summary>
        public Entry Add(Entry entry)
        {
            entry.Id = _nextId++;
            entry.Repository = this;
            Entries[entry.Id] = entry;
            return entry;
        }

        /// <summary>The entry with the id, or a 9001 "not found" error.</summary>
        public Entry Get(int id)
        {
            return Entries.TryGetValue(id, out var entry) && !entry.IsDeleted ? entry : throw new ServerException("Entry not found. [9001]", 9001);
        }

        /// <summary>The live entries in the folder.</summary>
        public IEnumerable<Entry> Children(int folderId)
        {
            return Entries.Values.Where(e => e.ParentId == folderId && e.Id != folderId && !e.IsDeleted);
        }

        /// <summary>The folders from the root to the entry's parent.</summary>
        public List<Entry> Ancestors(Entry entry)
        {
            var list = new List<Entry>();
            for (var parent = entry.ParentId; parent != 0 && Entries.TryGetValue(parent, out var folder); parent = folder.ParentId)
                list.Insert(0, folder);
            return list;
        }

        /// <summary>"\Folder\Sub\Name"; the root is "\".</summary>
        public string PathOf(Entry entry)
        {
            return entry.Id == 1 ? "\\" : "\\" + string.Join("\\", Ancestors(entry).Skip(1).Select(a => a.Name).Concat(new[] { entry.Name }));
        }
    }

    public enum EntryKind
    {
        Folder,
        Document,
        Shortcut,
    }

    /// <summary>A folder, document or shortcut.</summary>
    public partial class Entry
    {
        public int Id { get; set; }
        public Repository Repository { get; set; }
        public string Name { get; set; }
        public EntryKind Kind { get; set; }
        public int ParentId { get; set; }
        public string Creator { get; set; } = "admin";
        public DateTime Created { get; set; } = DateTime.UtcNow;
        public DateTime Modified { get; set; } = DateTime.UtcNow;
        public bool IsDeleted { get; set; }
        /// <summary>The pages of a document, in order.</summary>
        public List<Page> Pages { get; } = new List<Page>();
        /// <summary>The electronic file of a document; null for none.</summary>
        public byte[] Edoc { get; set; }
        public string EdocMimeType { get; set; }
        public string Extension { get; set; } = "";
        public DateTime EdocModified { get; set; } = DateTime.UtcNow;
        public int ShortcutTargetId { get; set; }
        /// <summary>The user holding the entry's lock (LockEntry, a new document); null when unlocked.</summary>
        public string LockedBy { get; set; }

        public bool IsFolder => Kind == EntryKind.Folder;
        public bool IsDocument => Kind == EntryKind.Document;

        /// <summary>What each area adds to a listing row of an entry (template, lock, location, …).</summary>
        public static readonly List<Action<Entry, Dictionary<string, object>>> RowParts = new List<Action<Entry, Dictionary<string, object>>>();

        /// <summary>The listing row: a dictionary keyed by the client's EntryEntity property names.</summary>
        public Dictionary<string, object> ToRow()
        {
            var row = new Dictionary<string, object>
            {
                ["ID"] = Id,
                ["Name"] = Id == 1 ? "\\" : Name,
                ["ParentID"] = ParentId,
                ["IsFolder"] = IsFolder,
                ["IsDocument"] = IsDocument,
                ["IsShortcut"] = Kind == EntryKind.Shortcut,
                ["ShortcutTgtID"] = ShortcutTargetId,
                ["Extension"] = Extension ?? "",
                ["Created"] = Created,
                ["Modified"] = Modified,
                ["LastDate"] = Modified,
                ["EdocModifyTime"] = EdocModified,
                ["PageCount"] = Pages.Count,
                ["HasEdoc"] = Edoc != null,
                ["HasImage"] = Pages.Any(p => p.Image != null),
                ["HasText"] = Pages.Any(p => !string.IsNullOrEmpty(p.Text)),
                ["PermissionsString"] = "",
                ["CanRead"] = true,
                ["EntryType"] = Kind.ToString(),
            };
            lock (RowParts)
            {
                foreach (var part in RowParts)
                    part(this, row);
            }
            return row;
        }
    }

    /// <summary>A page of a document, with a stable id.</summary>
    public partial class Page
    {
        private static int _nextId = 1000;

        public int Id { get; } = System.Threading.Interlocked.Increment(ref _nextId);
        /// <summary>The page image (as stored: JPEG, PNG, …); null for a text-only page.</summary>
        public byte[] Image { get; set; }
        public string ImageType { get; set; } = "image/jpeg";
        public int Width { get; set; }
        public int Height { get; set; }
        public int Resolution { get; set; } = 96;
        public int Rotation { get; set; }
        public string Text { get; set; } = "";
    }
}
