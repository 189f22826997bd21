// Part of the repository server stand-in: the tags of the --definitions file ("tags") and those
// users create, and the tags applied to entries.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Network.Metadata;

namespace RepositoryServer
{
    public partial class ServerState
    {
        private List<GetGetAllTagsListWSResponseItem> _tags;

        /// <summary>"tags": [{"name", "description", "security"}], then the tags users create.</summary>
        public List<GetGetAllTagsListWSResponseItem> Tags => _tags ??= (Definitions["tags"] as JArray ?? new JArray())
            .Select((t, i) => new GetGetAllTagsListWSResponseItem { ID = i + 1, Name = (string)t["name"], Description = (string)t["description"] ?? "", IsSecurity = (bool?)t["security"] ?? false })
            .ToList();
    }

    public partial class Entry
    {
        public List<int> TagIds { get; } = new List<int>();
    }

    public class TagsArea : IArea
    {
        public void Register(Server server)
        {
            server.Mobile("Metadata.ashx/GetAllTagsList", call => call.State.Tags);
            server.Mobile("Metadata.ashx/CreateTag", call =>
            {
                var tag = call.Arg<JObject>("webTag") ?? new JObject();
                var name = ((string)tag["Name"])?.Trim();
                if (string.IsNullOrEmpty(name))
                    throw new ServerException("A tag needs a name. [9034]", 9034);
                if (call.State.Tags.Any(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase)))
                    throw new ServerException("A tag named \"" + name + "\" already exists. [9035]", 9035);
                var created = new GetGetAllTagsListWSResponseItem { ID = call.State.Tags.Select(t => t.ID).DefaultIfEmpty(0).Max() + 1, Name = name, Description = (string)tag["Description"] ?? "", IsSecurity = (bool?)tag["IsSecure"] ?? false };
                call.State.Tags.Add(created);
                return created;
            });
        }

        public static List<TagInfo> TagsOf(ServerState state, Entry entry)
        {
            return entry.TagIds.Select(id => state.Tags.First(t => t.ID == id))
                .Select(t => new TagInfo { ID = t.ID, Name = t.Name, Description = t.Description, IsSecurityTag = t.IsSecurity }).ToList();
        }

        /// <summary>Applies or removes tags (each must exist).</summary>
        public static void Apply(ServerState state, Entry entry, List<UpdateMetadataRequest.MetadataChanges.TagChange> changes)
        {
            foreach (var change in changes ?? new List<UpdateMetadataRequest.MetadataChanges.TagChange>())
            {
                if (!state.Tags.Any(t => t.ID == change.tagId))
                    throw new ServerException("The tag " + change.tagId + " was not found. [9036]", 9036);
                entry.TagIds.Remove(change.tagId);
                if (!change.remove)
                    entry.TagIds.Add(change.tagId);
            }
        }
    }
}
