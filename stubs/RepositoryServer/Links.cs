// Part of the repository server stand-in: the link types of the --definitions file ("linkTypes")
// and the links between entries of a repository.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Obnevio.Mobile.Core.Network.Metadata;

namespace RepositoryServer
{
    /// <summary>A link from a source entry to a target entry, of a defined type.</summary>
    public class EntryLink
    {
        public int Id;
        public int TypeId;
        public int SourceId;
        public int TargetId;
        public string Description;
        public Dictionary<string, string> Properties = new Dictionary<string, string>();
    }

    public partial class ServerState
    {
        private List<GetAllLinkDefinitionsResponseItem> _linkTypes;

        /// <summary>"linkTypes": [{"source", "target", "description"}] (the names of the two ends).</summary>
        public List<GetAllLinkDefinitionsResponseItem> LinkTypes => _linkTypes ??= (Definitions["linkTypes"] as JArray ?? new JArray())
            .Select((t, i) => new GetAllLinkDefinitionsResponseItem { id = i + 1, sourceName = (string)t["source"], targetName = (string)t["target"], description = (string)t["description"] ?? "" })
            .ToList();
    }

    public partial class Repository
    {
        public List<EntryLink> Links { get; } = new List<EntryLink>();
    }

    public class LinksArea : IArea
    {
        public void Register(Server server)
        {
            server.Mobile("Metadata.ashx/GetAllLinkDefinitions", call => call.State.LinkTypes);
        }

        /// <summary>The links at either end of the entry whose other end is live.</summary>
        public static List<EntryLinkInfo> LinksOf(Entry entry)
        {
            var repository = entry.Repository;
            return repository.Links.Where(l => l.SourceId == entry.Id || l.TargetId == entry.Id).Select(l =>
            {
                var isSource = l.SourceId == entry.Id;
                var other = repository.Entries.TryGetValue(isSource ? l.TargetId : l.SourceId, out var e) && !e.IsDeleted ? e : null;
                return other == null ? null : new EntryLinkInfo
                {
                    Id = l.Id,
                    OtherEntryId = other.Id,
                    OtherEntryPath = repository.PathOf(other),
                    IsSource = isSource,
                    LinkTypeId = l.TypeId,
                    Description = l.Description,
                    Properties = new Dictionary<string, string>(l.Properties),
                };
            }).Where(l => l != null).ToList();
        }

        /// <summary>Adds (2), removes (1) or updates (0) links of the entry.</summary>
        public static void Apply(ServerState state, Entry entry, List<UpdateMetadataRequest.MetadataChanges.LinkChangeInfo> changes)
        {
            var repository = entry.Repository;
            foreach (var change in changes ?? new List<UpdateMetadataRequest.MetadataChanges.LinkChangeInfo>())
            {
                if (change.type == (int)UpdateMetadataRequest.MetadataChanges.LinkChangeType.Add)
                {
                    var type = state.LinkTypes.FirstOrDefault(t => t.id == change.linkTypeID) ?? throw new ServerException("The link type " + change.linkTypeID + " was not found. [9037]", 9037);
                    // sourceId is the entry the change is made on, targetId the other end;
                    // isSource tells whether that entry is the link type's source end.
                    int self = change.sourceId > 0 ? change.sourceId : entry.Id;
                    int source = change.isSource ? self : change.targetId;
                    int target = change.isSource ? change.targetId : self;
                    repository.Get(source);
                    repository.Get(target);
                    if (source == target)
                        throw new ServerException("An entry cannot be linked to itself. [9038]", 9038);
                    var link = new EntryLink { Id = repository.Links.Select(l => l.Id).DefaultIfEmpty(0).Max() + 1, TypeId = type.id, SourceId = source, TargetId = target, Description = change.description ?? type.description };
                    foreach (var property in change.toSet ?? new Dictionary<string, string>())
                        link.Properties[property.Key] = property.Value;
                    repository.Links.Add(link);
                    continue;
                }
                var existing = repository.Links.FirstOrDefault(l => l.Id == change.linkId && (l.SourceId == entry.Id || l.TargetId == entry.Id))
                    ?? throw new ServerException("The link " + change.linkId + " was not found. [9039]", 9039);
                if (change.type == (int)UpdateMetadataRequest.MetadataChanges.LinkChangeType.Remove || change.remove)
                {
                    repository.Links.Remove(existing);
                    continue;
                }
                if (change.description != null)
                    existing.Description = change.description;
                foreach (var property in change.toSet ?? new Dictionary<string, string>())
                    existing.Properties[property.Key] = property.Value;
                foreach (var name in change.toRemove ?? new List<string>())
                    existing.Properties.Remove(name);
            }
        }
    }
}
