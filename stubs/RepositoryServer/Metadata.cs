// Part of the repository server stand-in: Metadata.ashx, the templates and fields of the
// --definitions file ("templates"), an entry's template and field values, the whole metadata of an
// entry (fields, tags, links, properties, versions, signatures, check-out) and UpdateMetadata,
// which applies every kind of change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using Obnevio.Mobile.Core.Network.Metadata;

namespace RepositoryServer
{
    /// <summary>A field of the definitions (fields are shared: one name, one field).</summary>
    public class FieldDefinition
    {
        public int Id;
        public string Name;
        public string Type;
        public List<string> ListValues;
        public bool Required;
        public bool MultiValued;
        public string DefaultValue;
        public string Constraint;
    }

    /// <summary>A template of the definitions: its fields in order.</summary>
    public class TemplateDefinition
    {
        public int Id;
        public string Name;
        public int Color;
        public List<int> FieldIds = new List<int>();
        public List<int> RequiredFieldIds = new List<int>();
    }

    public partial class ServerState
    {
        private List<FieldDefinition> _fields;
        private List<TemplateDefinition> _templates;

        /// <summary>Every field the templates of the definitions name.</summary>
        public List<FieldDefinition> Fields
        {
            get
            {
                if (_fields == null)
                    ReadTemplates();
                return _fields;
            }
        }

        public List<TemplateDefinition> Templates
        {
            get
            {
                if (_templates == null)
                    ReadTemplates();
                return _templates;
            }
        }

        public FieldDefinition Field(int id)
        {
            return Fields.FirstOrDefault(f => f.Id == id) ?? throw new ServerException("The field " + id + " was not found. [9032]", 9032);
        }

        public TemplateDefinition Template(int id)
        {
            return Templates.FirstOrDefault(t => t.Id == id) ?? throw new ServerException("The template " + id + " was not found. [9031]", 9031);
        }

        /// <summary>
        /// "templates": [{"name", "color", "fields": [{"name", "type" (FIELD_TYPE_…), "listValues",
        /// "required", "multiValued", "default", "constraint"}]}]; a field named in two templates
        /// is one field.
        /// </summary>
        private void ReadTemplates()
        {
            _fields = new List<FieldDefinition>();
            _templates = new List<TemplateDefinition>();
            foreach (var template in Definitions["templates"] as JArray ?? new JArray())
            {
                var definition = new TemplateDefinition { Id = _templates.Count + 1, Name = (string)template["name"], Color = (int?)template["color"] ?? 0 };
                foreach (var field in template["fields"] as JArray ?? new JArray())
                {
                    var name = (string)field["name"];
                    var known = _fields.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
                    if (known == null)
                    {
                        var type = (string)field["type"] ?? "FIELD_TYPE_STRING";
                        if (!Enum.TryParse<Obnevio.Mobile.Core.Model.BusinessLayer.Metadata.FieldType>(type, out _))
                            throw new ArgumentException("Field \"" + name + "\": unknown type " + type);
                        known = new FieldDefinition
                        {
                            Id = _fields.Count + 1,
                            Name = name,
                            Type = type,
                            ListValues = field["listValues"]?.ToObject<List<string>>() ?? new List<string>(),
                            MultiValued = (bool?)field["multiValued"] ?? false,
                            DefaultValue = (string)field["default"] ?? "",
                            Constraint = (string)field["constraint"] ?? "",
                        };
                        _fields.Add(known);
                    }
                    definition.FieldIds.Add(known.Id);
                    if ((bool?)field["required"] == true)
                        definition.RequiredFieldIds.Add(known.Id);
                }
                _templates.Add(definition);
            }
        }
    }

    public partial class Entry
    {
        /// <summary>The entry's template; 0 for none.</summary>
        public int TemplateId { get; set; }
        /// <summary>The values of the fields on the entry (a field without values may be on it).</summary>
        public Dictionary<int, List<string>> FieldValues { get; } = new Dictionary<int, List<string>>();
    }

    public class MetadataArea : IArea
    {
        public void Register(Server server)
        {
            lock (Entry.RowParts)
            {
                if (!Entry.RowParts.Contains(AddTemplate))
                    Entry.RowParts.Add(AddTemplate);
            }
            server.Mobile("Metadata.ashx/GetAllFieldsList", call => call.State.Fields.Select(f => new GetAllFieldsListResponseItem
            {
                ID = f.Id,
                Name = f.Name,
                DisplayName = f.Name,
                Type = f.Type,
                CanReadField = true,
                CanWriteField = true,
                CanWriteOnceField = true,
                FieldInfo = new GetAllFieldsListResponseItem.ResponseFieldInfo
                {
                    MultiValued = f.MultiValued,
                    DefaultValue = f.DefaultValue,
                    ListValues = f.ListValues,
                    Required = f.Required,
                    Constraint = f.Constraint,
                    ConstraintErrorMsg = "",
                },
            }).ToList());
            server.Mobile("Metadata.ashx/GetAllTemplatesList", call => call.State.Templates.Select(t => new GetAllTEmplatesListResponseItem { ID = t.Id, Name = t.Name, Color = t.Color }).ToList());
            server.Mobile("Metadata.ashx/GetFieldDefinitions", call => call.Arg<List<int>>("fieldIDs", new List<int>())
                .Select(id => call.State.Field(id)).Select(FieldDefinitionItem).ToList());
            server.Mobile("Metadata.ashx/GetTemplateDefinitions", call => call.Arg<List<int>>("templateIDs", new List<int>())
                .Select(id => call.State.Template(id)).Select(t => new GetTemplateDefinitionsResponseItem
                {
                    ID = t.Id,
                    Name = t.Name,
                    Color = t.Color,
                    CanReadTemplate = true,
                    FieldIDs = t.FieldIds,
                    FieldIDsRequiredForThisTemplate = t.RequiredFieldIds,
                    Groups = new List<TemplateGroupEntry>(),
                }).ToList());
            server.Mobile("Metadata.ashx/GetFieldList", call => call.State.Field(call.Arg<int>("id")).ListValues.ToArray());
            server.Mobile("Metadata.ashx/GetEntryMetadata", call =>
            {
                var entry = call.Session.Repository.Get(call.Arg<int>("entryID"));
                return EntryMetadata(call, entry, call.Arg<int>("flags"), call.Arg<int>("version"));
            });
            server.Mobile("Metadata.ashx/UpdateMetadata", call =>
            {
                var entry = call.Session.Repository.Get(call.Arg<int>("entryID"));
                if (entry.LockedBy != null && entry.LockedBy != call.Session.User.Name || entry.IsCheckedOut && entry.CheckoutOwner != call.Session.User.Name)
                    throw new ServerException("The entry is locked by " + (entry.LockedBy ?? entry.CheckoutOwner) + ". [9011]", 9011);
                if (entry.IsCheckedOut)
                    entry.CheckoutSurvivesUnlock = true;
                var changes = call.Args.GetValue("metadataChanges", StringComparison.OrdinalIgnoreCase) as JObject ?? new JObject();
                ApplyFieldChanges(call.State, entry, changes.ToObject<UpdateMetadataRequest.MetadataChanges>());
                TagsArea.Apply(call.State, entry, changes["tagChanges"]?.ToObject<List<UpdateMetadataRequest.MetadataChanges.TagChange>>());
                LinksArea.Apply(call.State, entry, changes["linkChanges"]?.ToObject<List<UpdateMetadataRequest.MetadataChanges.LinkChangeInfo>>());
                GeotagArea.Apply(entry, changes["propertyChanges"] as JObject);
                VersionsArea.Apply(call.Session, entry, changes["versionChanges"]?.ToObject<List<UpdateMetadataRequest.MetadataChanges.VersionChangeInfo>>());
                entry.Modified = DateTime.UtcNow;
                if (call.Arg<bool>("autoUnlock") && entry.LockedBy == call.Session.User.Name && !entry.IsCheckedOut)
                    entry.LockedBy = null;
                return true;
            });
        }

        private static void AddTemplate(Entry entry, Dictionary<string, object> row)
        {
            var template = Call.Current?.State.Templates.FirstOrDefault(t => t.Id == entry.TemplateId);
            row["TemplateID"] = template?.Id ?? 0;
            row["TemplateName"] = template?.Name ?? "";
            row["TemplateColor"] = template?.Color ?? 0;
        }

        private static GetFieldDefinitionsResponseItem FieldDefinitionItem(FieldDefinition f)
        {
            return new GetFieldDefinitionsResponseItem
            {
                ID = f.Id,
                Name = f.Name,
                DisplayName = f.Name,
                Type = f.Type,
                MultiValued = f.MultiValued,
                DefaultValue = f.DefaultValue,
                ListValues = f.ListValues,
                Required = f.Required,
                Constraint = f.Constraint,
                ConstraintErrorMsg = "",
                CanReadField = true,
                CanWriteField = true,
                CanWriteOnceField = true,
            };
        }

        /// <summary>
        /// The parts of the entry's metadata the flags ask for (1 fields, 2 tags, 4 links, 8
        /// properties, 16 versions, 32 signatures, 64 check-out); the fields of an older version
        /// as that version had them.
        /// </summary>
        public static JObject EntryMetadata(Call call, Entry entry, int flags, int version = 0)
        {
            var state = call.State;
            var reply = new JObject { ["CanEdit"] = entry.LockedBy == null || entry.LockedBy == call.Session.User.Name };
            var old = version > 0 ? entry.Versions.FirstOrDefault(v => v.Number == version && v.FieldValues != null) : null;
            if ((flags & 1) != 0)
                reply["Fields"] = JObject.FromObject(Fields(state, old?.TemplateId ?? entry.TemplateId, old?.FieldValues ?? entry.FieldValues));
            if ((flags & 2) != 0)
                reply["Tags"] = JArray.FromObject(TagsArea.TagsOf(state, entry));
            if ((flags & 4) != 0)
                reply["Links"] = JArray.FromObject(LinksArea.LinksOf(entry));
            if ((flags & 8) != 0)
                reply["Properties"] = Properties(entry);
            if ((flags & 16) != 0)
                reply["Versions"] = entry.Versions.Count(v => !v.IsDeleted);
            if ((flags & 32) != 0)
                reply["DigitalSignatures"] = JObject.FromObject(SigningArea.Summary(call, entry));
            if ((flags & 64) != 0 && entry.IsCheckedOut)
                reply["CheckoutDetails"] = JObject.FromObject(VersionsArea.Detail(entry));
            return reply;
        }

        private static GetEntryMetadataResponse.EntryFieldData Fields(ServerState state, int templateId, Dictionary<int, List<string>> fieldValues)
        {
            var template = templateId > 0 ? state.Template(templateId) : null;
            var templateIds = template?.FieldIds ?? new List<int>();
            GetEntryMetadataResponse.EntryFieldData.FieldDataItem Item(int id)
            {
                var field = state.Field(id);
                var values = fieldValues.TryGetValue(id, out var list) ? list : new List<string>();
                return new GetEntryMetadataResponse.EntryFieldData.FieldDataItem
                {
                    FieldID = id,
                    FieldName = field.Name,
                    FieldDisplayName = field.Name,
                    FieldType = field.Type,
                    MultiValued = field.MultiValued,
                    ListValues = field.ListValues,
                    Required = field.Required,
                    RequiredByTemplate = template != null && template.RequiredFieldIds.Contains(id),
                    Constraint = field.Constraint,
                    ConstraintErrorMsg = "",
                    Value = values.ToList(),
                    RowNumbers = Enumerable.Range(1, values.Count).ToList(),
                    CanReadField = true,
                    CanWriteField = true,
                    CanWriteOnceField = true,
                };
            }
            return new GetEntryMetadataResponse.EntryFieldData
            {
                TemplateID = template?.Id ?? 0,
                TemplateName = template?.Name ?? "",
                TemplateColor = template?.Color ?? 0,
                EntryRightsWriteFields = true,
                EntryRightsWriteFieldsOnce = true,
                AllowTemplateChange = true,
                TemplateFields = templateIds.Select(Item).ToList(),
                SupplementalFields = fieldValues.Keys.Where(id => !templateIds.Contains(id)).OrderBy(id => id).Select(Item).ToList(),
            };
        }

        private static JObject Properties(Entry entry)
        {
            return new JObject
            {
                ["CreationDate"] = entry.Created.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture),
                ["LastModified"] = entry.Modified.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture),
                ["CreatedBy"] = entry.Creator,
                ["Owner"] = entry.Creator,
                ["IsIndexed"] = entry.Pages.Any(p => !string.IsNullOrEmpty(p.Text)),
                ["PageCount"] = entry.Pages.Count,
                ["VolumeID"] = 1,
                ["VolumeName"] = "DEFAULT",
                ["Geometry"] = entry.GeoPoint == null ? null : new JObject { ["Type"] = 1, ["IsEmpty"] = false, ["P"] = new JObject { ["X"] = entry.GeoPoint.Longitude, ["Y"] = entry.GeoPoint.Latitude } },
                ["GeometryText"] = entry.GeometryText,
            };
        }

        /// <summary>
        /// The template (removed, or changed keeping the values of the fields) and the field
        /// values: each change sets, removes or clears values of one field by index.
        /// </summary>
        private static void ApplyFieldChanges(ServerState state, Entry entry, UpdateMetadataRequest.MetadataChanges changes)
        {
            if (changes.removeTemplate)
                entry.TemplateId = 0;
            else if (changes.templateID > 0)
                entry.TemplateId = state.Template(changes.templateID).Id;
            foreach (var change in changes.fieldChanges ?? new List<UpdateMetadataRequest.MetadataChanges.FieldChange>())
            {
                var field = state.Field(change.fieldId);
                if (!entry.FieldValues.TryGetValue(field.Id, out var values))
                    entry.FieldValues[field.Id] = values = new List<string>();
                if (change.removeAll)
                {
                    entry.FieldValues.Remove(field.Id);
                }
                else if (change.remove)
                {
                    if (change.fieldIndex >= 0 && change.fieldIndex < values.Count)
                        values.RemoveAt(change.fieldIndex);
                }
                else
                {
                    if (field.Type == "FIELD_TYPE_LIST" && !string.IsNullOrEmpty(change.value) && !field.ListValues.Contains(change.value))
                        throw new ServerException("\"" + change.value + "\" is not a value of the list field " + field.Name + ". [9033]", 9033);
                    int index = Math.Max(0, change.fieldIndex);
                    while (values.Count <= index)
                        values.Add("");
                    values[index] = change.value ?? "";
                }
            }
        }
    }
}
