/*
 * Builds the display and search text for list items: labels for offline uploads, descriptions of
 * offline documents and folders with their field values, trimmed page text, and index strings from
 * forms filled in offline. Labels are localized strings read once into static fields through
 * BaseApp.GetString. Entry descriptions and form index strings resolve IOfflineManager and
 * IStringUtil from the MvvmCross container on each call. Subclasses supply Init.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Obnevio.Mobile.Core.Util
{
    public abstract class BaseIndexUtil
    {
        public static string _inboxLabel = BaseApp.GetString("UI_INBOX");
        public static string _draftLabel = BaseApp.GetString("UI_DRAFTS");
        public static string _outboxLabel = BaseApp.GetString("UI_OUTBOX");
        public static string _folderLabel = BaseApp.GetString("UI_FOLDER");
        public static string _documentLabel = BaseApp.GetString("UI_DOCUMENT");
        public static string _formLabel = BaseApp.GetString("UI_FORM");
        public static string _taskLabel = BaseApp.GetString("UI_TASK");
        public static string _offlineImageLabel = BaseApp.GetString("UI_UPLOAD_IMAGE");
        public static string _offlineEdocLabel = BaseApp.GetString("UI_UPLOAD_EDOC");
        public static string _templateLabel = BaseApp.GetString("UI_TEMPLATE");
        public static string _offlineFolderLabel = BaseApp.GetString("UI_UPLOAD_FOLDER");

        /// <summary>
        /// The most characters GetEntryItemContent returns. It is static and writable, so changing
        /// it affects every instance.
        /// </summary>
        public static int CONTENT_MAX_LENGTH = 500;

        /// <summary>
        /// Form field types whose values are left out of the index string built from offline forms.
        /// </summary>
        public List<string> filteredFieldTypes = new List<string>() { "doc", "signature" };

        public abstract void Init();

        /// <summary>
        /// These methods are used to get description for the entries (documents and folders) you see in the list.
        /// </summary>
        public string GetOfflineItemDescription(FileEntity e)
        {
            string result = "";

            // Types other than Image, Document and None match no case and give an empty
            // description.
            switch (e.Type)
            {
                case FileType.Image:
                    result = _offlineImageLabel;
                    break;
                case FileType.Document:
                    result = _offlineEdocLabel;
                    break;
                case FileType.None:
                    result = _offlineFolderLabel;
                    break;
            }
            return result;
        }

        public string GetEntryItemDescription(OfflineEntry offlineEntry)
        {
            string result = "";
            // The stored entry supplies the Entity when the offline entry has none, and is also
            // the source of the metadata.
            var entry = Mvx.IoCProvider.Resolve<IOfflineManager>().GetEntry(offlineEntry.RepositoryId, offlineEntry.EntryId);
            var entityEntity = offlineEntry.Entity == null ? entry.Entity : offlineEntry.Entity;

            var metadata = Mvx.IoCProvider.Resolve<IOfflineManager>().GetMetadata(entry);
            // Metadata may be null; then no field values are appended.
            var fieldDetails = metadata?.Fields;

            string fields = "";
            if (fieldDetails != null)
            {
                foreach (var item in fieldDetails.TemplateFields)
                {
                    foreach (var value in item.Value)
                    {
                        // Every value of every template field, then of every supplemental field,
                        // is appended with a leading space, e.g. values A and B give " A B".
                        fields = fields + " " + value;
                    }
                }
                foreach (var item in fieldDetails.SupplementalFields)
                {
                    foreach (var value in item.Value)
                    {
                        fields = fields + " " + value;
                    }
                }
            }

            if (entityEntity.IsFolder)
            {
                // Result is label, then the template name if non-empty, then the field values,
                // e.g. label L, template T and values A, B give "L T A B".
                result = _folderLabel + (entityEntity.TemplateName?.Length > 0 ? " " + entityEntity.TemplateName : "") + fields;
            }
            else
            {
                result = _documentLabel + (entityEntity.TemplateName?.Length > 0 ? " " + entityEntity.TemplateName : "") + fields;
            }

            return result;
        }

        public string GetEntryItemContent(OfflineEntry offlineEntry)
        {
            var content = offlineEntry.AllPagesText.Replace("\r", " ").Replace("\n", " ");
            // Line breaks become spaces and any run of two or more whitespace characters collapses
            // to one, so "a\r\n b" becomes "a b".
            content = Regex.Replace(content, @"\s{2,}", " ");

            if (content.Length <= CONTENT_MAX_LENGTH)
            {
                return content;
            }

            // Longer text is cut to the first CONTENT_MAX_LENGTH characters, with no marker added.
            return content.Substring(0, CONTENT_MAX_LENGTH);
        }

        public string GetIndexStringFromOfflineCreatedForms(FormInstanceEntity instance)
        {
            // Definitions are keyed by Id so a field number taken from a data key can find its
            // definition. Add throws if two definitions share an Id.
            var fieldDCs = new Dictionary<int?, FieldDC>();

            foreach (var dc in instance.OfflineForm.Form.FieldDCList)
            {
                fieldDCs.Add(dc.Id, dc);
            }

            var sb = new StringBuilder();
            sb.Append("");

            //the field name starts with "Field", for example, Field12, Field13.
            Regex regex = new Regex(@"^Field([\d]+)", RegexOptions.IgnoreCase);
            var toIgnoreFieldsName = new List<string>();

            if (!string.IsNullOrEmpty(instance.Data))
            {
                // Data is read as ampersand-separated key=value pairs; values stay URL-encoded
                // until they are appended.
                foreach (var item in instance.Data.Split('&'))
                {
                    var kv = item.Split('=');

                    var key = kv[0];
                    var value = kv[1];

                    // HiddenFieldIgnore lists field names separated by an encoded comma. The list
                    // grows as pairs are read, so only keys that come after it in the data are
                    // skipped.
                    if (key == "HiddenFieldIgnore")
                    {
                        foreach (var ignoredFieldName in value.Split(new string[] { "%2C" }, System.StringSplitOptions.None))
                        {
                            toIgnoreFieldsName.Add(ignoredFieldName);
                        }
                        continue;
                    }
                    else if (toIgnoreFieldsName.Contains(key))
                    {
                        continue;
                    }

                    // A non-empty comment is decoded and appended like a field value.
                    if (key == "comments")
                    {
                        // a comment
                        if (!string.IsNullOrEmpty(value))
                        {
                            sb.Append(Mvx.IoCProvider.Resolve<IStringUtil>().UrlDecode(value) + ";");
                        }
                        continue;
                    }

                    var match = regex.Match(key);
                    if (!match.Success)
                    {
                        continue;
                    }
                    // The number after "Field" selects the definition, e.g. key "Field12" looks up
                    // Id 12. Keys with no definition, or whose type is in filteredFieldTypes, are
                    // skipped.
                    int fieldIndex = int.Parse(match.Groups[1].Value);

                    FieldDC templateField;
                    fieldDCs.TryGetValue(fieldIndex, out templateField);

                    if (templateField == null || filteredFieldTypes.Contains(templateField.Type))
                    {
                        continue;
                    }

                    if (!string.IsNullOrEmpty(value))
                    {
                        // Each kept value is decoded and followed by a semicolon, so values x and
                        // y give "x;y;".
                        sb.Append(Mvx.IoCProvider.Resolve<IStringUtil>().UrlDecode(value) + ";");
                    }
                }
            }

            return sb.ToString();
        }

        public string getContentDescription(FormInstanceEntity instance)
        {
            // Status label, task or form label, and DetailText are joined with spaces; a
            // TaskInstanceEntity gets the task label.
            return getFormInstanceStatusLabel(instance) + " " + (instance is TaskInstanceEntity ? _taskLabel : _formLabel) + " " + instance.DetailText;
        }

        public string getFormInstanceStatusLabel(FormInstanceEntity instance)
        {
            // An instance whose Validated equals false gets the inbox label. Otherwise draft
            // status gives the drafts label, and anything else the outbox label.
            if (instance.Validated == false)
            {
                return _inboxLabel;
            }
            else if (instance.IsDraftStatus || (instance.Validated == false && instance.IsErrorStatus))
            {
                return _draftLabel;
            }
            return _outboxLabel;
        }

        public static List<string> ExtractKeywords(string s)
        {
            var list = new List<string>();

            // The whole string is split separately on each of the four separators and the results
            // are concatenated, so pieces overlap and repeat: "a b_c" gives "a", "b_c", "a b",
            // "c", then "a b_c" twice.
            list.AddRange(s.Split(' '));
            list.AddRange(s.Split('_'));
            list.AddRange(s.Split('-'));
            list.AddRange(s.Split('+'));

            return list;
        }
    }
}
