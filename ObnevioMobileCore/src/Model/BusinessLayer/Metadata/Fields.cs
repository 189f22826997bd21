/*
 * Holds one entry's metadata: the template and supplemental (independent) field lists, the values
 * for each field id, and the form-logic rules that tie list fields to other fields. UpdateFields
 * loads server data and wires rule dependents through ConfigureDynamicFields, which starts a
 * form-logic reload whose results are published through OnRefreshed. SetFieldValueAsync,
 * ChangeTemplate and the independent-field methods edit that state, and FieldChanges turns it into
 * the change list for an update request. TakeSnapshot, RevertToSnapshot and Set copy the state for
 * in-progress editing. One static semaphore serialises most mutating calls across all instances.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Network.Metadata;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel;
using System.Linq;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Metadata;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Metadata
{
    public class Fields : UpdatableObject
    {
        /// <summary>
        /// When true, the form-logic web service call is made with ShouldShowAlert off, so rule
        /// lookup errors are not shown to the user.
        /// </summary>
        public bool HideRulesError;

        /// <summary>
        /// Set by UpdateFields from the server flags, and forced to false while the entry's entity
        /// is offline.
        /// </summary>
        public bool EntryRightsWriteFields { get; set; }
        public bool EntryRightsWriteFieldsOnce { get; set; }

        public bool AllowTemplateChange { get; set; }

        public bool DisableGeoEditing { get; set; }

        public Entry Entry { get; set; }

        public bool TemplateChanged { get; set; }

        public Template TemplateFields { get; set; }

        public FieldList SupplementalFields { get; set; }

        public bool IsImportEdoc { get; set; }

        public bool IsNewDocument { get; set; }

        /// <summary>
        /// Keyed by field id, with one collection per field. It can still hold values for ids that
        /// are in neither TemplateFields nor SupplementalFields, for example after a template
        /// change, so FieldChanges filters on list membership.
        /// </summary>
        public Dictionary<int, FieldValueCollection> FieldValues = new Dictionary<int, FieldValueCollection>();

        /// <summary>
        /// Extra tokens keyed by FieldTokenType token strings. The constructor fills in the device
        /// name and the operating system.
        /// </summary>
        public Dictionary<string, dynamic> AdditionalTokens = new Dictionary<string, dynamic>();

        /// <summary>
        /// Ids of supplemental fields the user removed. FieldChanges skips their values and appends
        /// one removeAll change per id, and ChangeTemplate or AddIndependentFieldCore take an id
        /// off this list again.
        /// </summary>
        private readonly List<int> _removedSupplementalFields = new List<int>();
        /// <summary>
        /// Ids of supplemental fields the user added locally. FieldChanges sends every value of
        /// these ids even if unchanged, so the server receives the whole new field.
        /// </summary>
        private readonly List<int> _addSupplementalFields = new List<int>();

        /// <summary>
        /// Continuously wait for any metadata changing async task to complete
        /// </summary>
        private static readonly SemaphoreSlim _changeFieldsSemaphoreSlim = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Fills AdditionalTokens with device data. The operating system token joins OsName and
        /// OsVersion with one space.
        /// </summary>
        public Fields()
        {
            AdditionalTokens[FieldTokenType.DeviceName.GetToken()] = Mvx.IoCProvider.Resolve<IDeviceUtil>().DeviceName;
            AdditionalTokens[FieldTokenType.OperatingSystem.GetToken()] = Mvx.IoCProvider.Resolve<IDeviceUtil>().OsName + " " + Mvx.IoCProvider.Resolve<IDeviceUtil>().OsVersion;
        }

        /// <summary>
        /// Ordinal substring search over the visible values (from GetFieldValue) of every template
        /// field and then every supplemental field, stopping at the first hit. A field with no
        /// stored values is checked as a single empty string, so an empty token matches as soon as
        /// either list has a field.
        /// </summary>
        public bool FieldValuesContain(string token)
        {
            if (TemplateFields != null)
            {
                foreach (FieldInfo field in TemplateFields)
                {
                    foreach (string value in GetFieldValue(field.ID))
                    {
                        if (value.Contains(token))
                        {
                            return true;
                        }
                    }
                }
            }
            if (SupplementalFields != null)
            {
                foreach (FieldInfo field in SupplementalFields)
                {
                    foreach (string value in GetFieldValue(field.ID))
                    {
                        if (value.Contains(token))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        // format date to ISO-8601 format
        public static string FormatServerDate(DateTime dateTime)
        {
            // Date part only. For example, 2024-03-07 14:25 gives "2024-03-07".
            return dateTime.ToString("yyyy-MM-dd");
        }

        // format time to ISO-8601
        public static string FormatServerTime(DateTime dateTime)
        {
            // Seconds are always written as 00. For example, 14:25:59 gives "14:25:00".
            return dateTime.ToString("HH:mm:00");
        }

        // format time to ISO-8601
        public static string FormatServerTime(TimeSpan timespan)
        {
            // hh is the hours component of the span (0 to 23), so whole days are dropped. For
            // example, 1.02:30:45 gives "02:30:00".
            return timespan.ToString("hh\\:mm\\:\\0\\0");
        }

        /// <summary>
        /// Pads each part to two digits with no range check. For example, (9, 5) gives "09:05:00",
        /// and (25, 70) gives "25:70:00".
        /// </summary>
        public static string FormatServerTime(int hour, int minute)
        {
            return hour.ToString("D2") + ":" + minute.ToString("D2") + ":00";
        }

        // format dateTime to ISO-8601
        public static string FormatServerDateTime(DateTime dateTime)
        {
            // Joins the two formatters with a T. For example, 2024-03-07 14:25 gives
            // "2024-03-07T14:25:00".
            return FormatServerDate(dateTime) + "T" + FormatServerTime(dateTime);
        }

        public bool ContainsField(int id)
        {
            return FieldValues != null && FieldValues.ContainsKey(id);
        }

        /// <summary>
        /// A field with no collection yields one empty string rather than an empty list. Otherwise
        /// a value is kept unless it is Removed and not Changed. For example, [A, B(removed),
        /// C(removed, changed)] gives [A, C].
        /// </summary>
        public List<string> GetFieldValue(int id)
        {
            if (!FieldValues.ContainsKey(id))
            {
                return new List<string> { string.Empty };
            }
            return FieldValues[id].Where((x) => { return !x.Removed || x.Changed; }).Select((x) => { return x.Value; }).ToList();
        }

        /// <summary>
        /// Same filter as GetFieldValue, but it also drops removed-and-changed values whose text is
        /// empty, so a row the user cleared and deleted is not shown.
        /// </summary>
        public List<string> GetFieldValueForDisplay(int id)
        {
            if (!FieldValues.ContainsKey(id))
            {
                return new List<string> { string.Empty };
            }
            List<string> values = new List<string>();
            foreach (FieldValue value in FieldValues[id])
            {
                if (value.Removed && !value.Changed)
                {
                    continue;
                }
                else if (value.Removed && value.Changed && string.IsNullOrEmpty(value.Value))
                {
                    continue;
                }
                values.Add(value.Value);
            }
            return values;
        }

        /// <summary>
        /// Same filtering as GetFieldValueForDisplay, but it returns the FieldValue entries so
        /// callers can read RowNumber and flags. For a missing field, addNewRowIfEmpty chooses
        /// between one blank row with RowNumber 0 and an empty list.
        /// </summary>
        public List<FieldValue> GetFieldValueEntriesForDisplay(int id, bool addNewRowIfEmpty = true)
        {
            if (!FieldValues.ContainsKey(id))
            {
                return addNewRowIfEmpty ? new List<FieldValue> { new FieldValue() { Value = "", RowNumber = 0 } } : new List<FieldValue>();
            }

            List<FieldValue> values = new List<FieldValue>();

            foreach (FieldValue fieldValue in FieldValues[id])
            {
                if (fieldValue.Removed && !fieldValue.Changed)
                {
                    continue;
                }
                else if (fieldValue.Removed && fieldValue.Changed && string.IsNullOrEmpty(fieldValue.Value))
                {
                    continue;
                }
                values.Add(fieldValue);
            }

            return values;
        }

        /// <summary>
        /// Callers wait on the shared semaphore, so only one metadata change runs at a time across
        /// all instances. The lock is held through the awaited form-logic reload.
        /// </summary>
        public async Task<bool> SetFieldValueAsync(int fieldId, int index, string value, int? rowNumber = null, bool isRemoved = false)
        {
            // Wait for any existing metadata change async task to complete
            await _changeFieldsSemaphoreSlim.WaitAsync();

            // Perform the actual thread-safe logic within a try-finally block to ensure the shared resource is always released
            try
            {
                // True when a field was added or the collection reports that the value changed. It
                // controls ChangedSinceSnapshot and the return value.
                bool ret = false;
                if (!FieldValues.ContainsKey(fieldId))
                {
                    // An unknown id is added as an independent field. The Core variant is used
                    // because the semaphore is already held here, and SemaphoreSlim is not
                    // re-entrant.
                    ret = AddIndependentFieldCore(fieldId);
                }
                // The add is refused for ids already in the template or supplemental list, so a
                // listed field that has no value collection still has none here, and the call
                // returns false.
                if (!FieldValues.ContainsKey(fieldId))
                {
                    return false;
                }
                FieldValueCollection collection = FieldValues[fieldId];
                ret |= collection.SetValue(index, value, rowNumber, out var hasFormLogicChanges, isRemoved);

                // Dependents are the rule parents (list fields) whose options depend on this
                // field. They are refreshed only when SetValue reports a form-logic-relevant
                // change.
                if (collection.Dependents.Count > 0 && hasFormLogicChanges)
                {
                    // we don't want to refresh dependents on removals
                    if (isRemoved && rowNumber > 0)
                    {
                        // do nothing
                    }
                    else
                    {
                        // Each dependent parent has its values reset for the given row (null
                        // meaning the whole field) before new options are requested.
                        foreach (FieldValueCollection dependent in collection.Dependents)
                        {
                            dependent.ResetValuesPropagate(rowNumber);
                        }

                        // Fields outside any group, or a null template, use group 0, which
                        // ReloadFormLogicValuesAsync treats as the main form.
                        int groupId = TemplateFields?.GetGroupIdForField(fieldId) ?? 0;
                        // Raised before the reload so listeners can clear the dynamic fields for
                        // this row and group. The reload raises a second DynamicFields event that
                        // carries the new option values.
                        OnRefreshed(new MetadataUpdateEventArgs() { UpdateType = MetadataUpdateEventArgs.MetadataUpdateType.DynamicFields, GroupId = groupId, RowNumber = rowNumber, DynamicFieldId = fieldId });
                        await ReloadFormLogicValuesAsync(rowNumber, groupId, fieldId);
                    }
                }

                if (ret)
                {
                    // Only real changes mark the entry as edited since the last snapshot. An
                    // unchanged value leaves the flag as it was.
                    ChangedSinceSnapshot = true;
                }

                return ret;
            }
            finally
            {
                // On any exits from within the try block (normal return or unhandled exception), release the shared resource
                _changeFieldsSemaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Rebuilds all field state from a server response while holding the semaphore. A null
        /// response returns early, and the finally block still releases the lock.
        /// </summary>
        public void UpdateFields(GetEntryMetadataResponse.EntryFieldData fieldData)
        {
            _changeFieldsSemaphoreSlim.Wait();
            try
            {
                if (fieldData == null)
                {
                    return;
                }
                TemplateChanged = false;
                // Write rights and template change are taken from the server only while the entity
                // is online. Offline they are always false.
                EntryRightsWriteFields = fieldData.EntryRightsWriteFields && !Entry.Entity.IsOffline;
                EntryRightsWriteFieldsOnce = fieldData.EntryRightsWriteFieldsOnce && !Entry.Entity.IsOffline;
                AllowTemplateChange = fieldData.AllowTemplateChange && !Entry.Entity.IsOffline;
                // Every previous value, including local edits, is dropped before the response is
                // loaded.
                FieldValues.Clear();
                // A negative server template id is stored as 0, the value used elsewhere for "no
                // template".
                Template newTemplate = new Template()
                {
                    ID = fieldData.TemplateID < 0 ? 0 : fieldData.TemplateID,
                    Name = fieldData.TemplateName,
                    Color = fieldData.TemplateColor ?? 0,
                    Rules = fieldData.Rules,
                };
                if (Entry != null)
                {
                    Entry.UpdateTemplateInfo(newTemplate.ID, newTemplate.Name, newTemplate.Color);
                }
                // Only a positive template id loads template fields. Otherwise TemplateFields
                // becomes null and only supplemental fields are loaded.
                if (fieldData.TemplateID > 0)
                {
                    newTemplate.ParseFieldList(fieldData.TemplateFields);
                    TemplateFields = Mvx.IoCProvider.Resolve<ITemplateManager>().MergeTemplate(newTemplate);
                    // Groups are rebuilt from the response items below, not kept from the merged
                    // template.
                    TemplateFields.Groups.Clear();
                    // The required-field set is rebuilt from RequiredByTemplate only when the
                    // response has no items or its first item carries that flag. Otherwise the
                    // merged template's set is kept.
                    if (fieldData.TemplateFields.Count == 0 || fieldData.TemplateFields[0].RequiredByTemplate.HasValue)
                    {
                        TemplateFields.FieldIDsRequiredForThisTemplate.Clear();
                    }
                    foreach (GetEntryMetadataResponse.EntryFieldData.FieldDataItem item in fieldData.TemplateFields)
                    {
                        if (item.GroupId > 0)
                        {
                            if (!TemplateFields.Groups.ContainsKey(item.GroupId))
                            {
                                TemplateFields.Groups.Add(item.GroupId, new TemplateGroupEntry { GroupId = item.GroupId, FieldIds = new List<int>() });
                            }
                            TemplateFields.Groups[item.GroupId].FieldIds.Add(item.FieldID);
                        }
                        if (item.RequiredByTemplate == true)
                        {
                            TemplateFields.FieldIDsRequiredForThisTemplate.Add(item.FieldID);
                        }

                        FieldInfo fieldInfo = Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldInfo(item.FieldID);
                        if (item.RowNumbers == null)
                        {
                            item.RowNumbers = new List<int>();
                        }
                        // A single-valued field with no server value gets one empty value at row
                        // 0, so there is always something to edit.
                        if (!fieldInfo.MultiValued && item.Value.Count == 0)
                        {
                            item.Value.Add("");
                            item.RowNumbers.Clear();
                            item.RowNumbers.Add(0);
                        }
                        FieldValueCollection collection = new FieldValueCollection { Info = fieldInfo };
                        collection.AddRange(item.Value.Select((v) => { return new FieldValue { Value = v, Changed = false, Removed = false }; }));
                        // Row numbers are applied only when their count matches the values. A
                        // stored 0 becomes the one-based position. For example, RowNumbers [0, 0,
                        // 5] give rows 1, 2 and 5.
                        if (item.RowNumbers.Count == collection.Count)
                        {
                            for (int rowNumberIndex = 0; rowNumberIndex < collection.Count; ++rowNumberIndex)
                            {
                                collection[rowNumberIndex].RowNumber = item.RowNumbers[rowNumberIndex] == 0 ? rowNumberIndex + 1 : item.RowNumbers[rowNumberIndex];
                            }
                        }
                        FieldValues.Add(item.FieldID, collection);
                    }
                }
                else
                {
                    TemplateFields = null;
                }
                // Supplemental fields are always rebuilt, and their values get no row numbers
                // because they are not part of template groups.
                SupplementalFields = new FieldList();
                SupplementalFields.ParseFieldList(fieldData.SupplementalFields);
                foreach (GetEntryMetadataResponse.EntryFieldData.FieldDataItem item in fieldData.SupplementalFields)
                {
                    FieldInfo fieldInfo = Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldInfo(item.FieldID);
                    if (!fieldInfo.MultiValued && item.Value.Count == 0)
                    {
                        item.Value.Add("");
                    }
                    FieldValueCollection collection = new FieldValueCollection { Info = fieldInfo };
                    collection.AddRange(item.Value.Select((v) => { return new FieldValue { Value = v, Changed = false, Removed = false }; }));
                    FieldValues.Add(item.FieldID, collection);
                }

                // Wires rule dependents for the new template and starts the form-logic reload,
                // while the semaphore is still held.
                ConfigureDynamicFields();
            }
            finally
            {
                _changeFieldsSemaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Builds the update request from the current values. Each value's index in its collection
        /// becomes fieldIndex, and removed supplemental fields are appended at the end as removeAll
        /// changes.
        /// </summary>
        public List<UpdateMetadataRequest.MetadataChanges.FieldChange> FieldChanges
        {
            get
            {
                List<UpdateMetadataRequest.MetadataChanges.FieldChange> fields = new List<UpdateMetadataRequest.MetadataChanges.FieldChange>();
                foreach (KeyValuePair<int, FieldValueCollection> pair in FieldValues)
                {
                    if (_removedSupplementalFields.Contains(pair.Key))
                    {
                        continue;
                    }
                    // Values for ids in neither the template nor the supplemental list, such as
                    // fields of a previous template, are left out of the request.
                    if ((TemplateFields == null || !TemplateFields.ContainsField(pair.Key)) &&
                        (SupplementalFields == null || !SupplementalFields.ContainsField(pair.Key)))
                    {
                        continue;
                    }

                    for (int i = 0; i < pair.Value.Count; ++i)
                    {
                        FieldValue value = pair.Value[i];
                        // until user makes change, don't add field in field changes list
                        if (value.New && value.Removed && !value.Changed && !_addSupplementalFields.Contains(pair.Key))
                        {
                            continue;
                        }
                        // && binds tighter than ||, so a remove is sent for any removed value, and
                        // for every value of a newly added multi-valued supplemental field.
                        if (value.Removed ||
                            _addSupplementalFields.Contains(pair.Key) && Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldInfo(pair.Key).MultiValued)
                        {
                            fields.Add(new UpdateMetadataRequest.MetadataChanges.FieldChange
                            {
                                fieldId = pair.Key,
                                fieldIndex = i,
                                remove = true,
                                removeAll = false,
                                value = "",
                            });
                        }
                        // A changed value, or any value of a newly added supplemental field, is
                        // sent as a set after its possible remove. A value that is both removed
                        // and changed therefore produces a remove followed by a set at the same
                        // index.
                        if (value.Changed || _addSupplementalFields.Contains(pair.Key))
                        {
                            fields.Add(new UpdateMetadataRequest.MetadataChanges.FieldChange
                            {
                                fieldId = pair.Key,
                                fieldIndex = i,
                                remove = false,
                                removeAll = false,
                                value = value.Value,
                                rowNumber = value.RowNumber,
                            });
                        }
                    }
                }

                // Each removed supplemental field gets one change with remove and removeAll set at
                // index 0.
                fields.AddRange(_removedSupplementalFields.Select((removedFieldId) =>
                {
                    return new UpdateMetadataRequest.MetadataChanges.FieldChange
                    {
                        fieldId = removedFieldId,
                        fieldIndex = 0,
                        removeAll = true,
                        remove = true,
                    };
                }));

                return fields;
            }
        }

        /// <summary>
        /// True while a template change is waiting for its form-logic reload. Whichever path ends
        /// it calls ChangeTemplateSuccessAction or ChangeTemplateFailAction once and then clears
        /// both.
        /// </summary>
        public bool IsChangingTemplate { get; set; }

        public Action ChangeTemplateSuccessAction { get; set; }

        public Action ChangeTemplateFailAction { get; set; }

        /// <summary>
        /// Asking for the current template id, with 0 meaning none, calls errorAction with null and
        /// changes nothing. Any other id marks the entry changed before the new template is loaded.
        /// </summary>
        public void ChangeTemplate(int templateId, Action<Error> errorAction = null)
        {
            _changeFieldsSemaphoreSlim.Wait();
            try
            {
                int oldTemplateId = TemplateFields == null ? 0 : TemplateFields.ID;
                if (templateId == oldTemplateId)
                {
                    if (errorAction != null)
                    {
                        errorAction.Invoke(null);
                    }
                    return;
                }
                TemplateChanged = true;
                ChangedSinceSnapshot = true;
                if (templateId > 0)
                {
                    IsChangingTemplate = true;
                    // The template is fetched through the template manager, and the rest of the
                    // switch happens in the Update callback.
                    Mvx.IoCProvider.Resolve<ITemplateManager>().GetTemplate(templateId).Update((template) =>
                    {
                        if (template.HasError)
                        {
                            // On a load error only TemplateChanged is undone. ChangedSinceSnapshot
                            // stays set, and the fail action runs once before both actions are
                            // cleared.
                            TemplateChanged = false;
                            if (errorAction != null)
                            {
                                errorAction.Invoke(template.Error);
                            }
                            IsChangingTemplate = false;

                            if (ChangeTemplateFailAction != null)
                            {
                                ChangeTemplateFailAction.Invoke();

                                // make sure to prevent execution after an error has occurred
                                ChangeTemplateFailAction = ChangeTemplateSuccessAction = null;
                            }

                            return;
                        }
                        TemplateFields = template;
                        // Existing values are kept, so a field that appears in both the old and
                        // new templates keeps its value. Only fields without a collection get new
                        // values.
                        foreach (var fieldInfo in template)
                        {
                            if (!FieldValues.ContainsKey(fieldInfo.ID))
                            {
                                FieldValueCollection value = new FieldValueCollection { Info = fieldInfo };
                                if (!string.IsNullOrWhiteSpace(fieldInfo.DefaultValue))
                                {
                                    // A default value is stored as a changed value so that it is
                                    // sent to the server. For a multi-valued field it is also
                                    // marked removed. Grouped fields start at row 1 and others at
                                    // row 0.
                                    value.Add(new FieldValue { Value = fieldInfo.DefaultValue, Changed = true, Removed = fieldInfo.MultiValued, RowNumber = template.GetGroupIdForField(fieldInfo.ID) > 0 ? 1 : 0 });
                                }
                                // A single-valued field without a default still gets one empty
                                // value, with the same row rule.
                                if (!fieldInfo.MultiValued && value.Count == 0)
                                {
                                    value.Add(new FieldValue { RowNumber = template.GetGroupIdForField(fieldInfo.ID) > 0 ? 1 : 0 });
                                }
                                FieldValues.Add(fieldInfo.ID, value);
                            }
                            // A template field cannot stay in the removed supplemental list,
                            // otherwise FieldChanges would skip its values.
                            if (_removedSupplementalFields.Contains(fieldInfo.ID))
                            {
                                _removedSupplementalFields.Remove(fieldInfo.ID);
                            }
                        }
                        ConfigureDynamicFields();
                        OnRefreshed(new MetadataUpdateEventArgs() { UpdateType = MetadataUpdateEventArgs.MetadataUpdateType.Fields, ResetTemplateFields = true, ResetSupplementalFields = true });
                    });
                }
                else
                {
                    // Clearing the template makes ConfigureDynamicFields return at once, so
                    // IsChangingTemplate and the change actions are not touched on this path.
                    if (TemplateFields != null)
                    {
                        TemplateFields = null;
                    }
                    ConfigureDynamicFields();
                    OnRefreshed(new MetadataUpdateEventArgs() { UpdateType = MetadataUpdateEventArgs.MetadataUpdateType.Fields, ResetTemplateFields = true, ResetSupplementalFields = true });
                }
            }
            finally
            {
                _changeFieldsSemaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Rebuilds the rule dependency graph from TemplateFields.Rules, where each key is a parent
        /// list field and its list holds the child field ids it depends on. Each child collection
        /// gets the parent in Dependents, so that changing a child resets the parent.
        /// </summary>
        private void ConfigureDynamicFields()
        {
            if (TemplateFields == null)
            {
                return;
            }
            ClearDependencies();
            Dictionary<int, List<int>> rules = TemplateFields.Rules;
            // Without rules there is nothing to reload, so a pending template change is completed
            // here with the success action.
            if (rules == null || rules.Count == 0)
            {
                if (IsChangingTemplate)
                {

                    IsChangingTemplate = false;
                    if (ChangeTemplateSuccessAction != null)
                    {
                        ChangeTemplateSuccessAction.Invoke();

                        ChangeTemplateFailAction = ChangeTemplateSuccessAction = null;
                    }
                }
                return;
            }
            foreach (KeyValuePair<int, List<int>> pair in rules)
            {
                if (FieldValues.ContainsKey(pair.Key))
                {
                    FieldValueCollection fieldValueCollection = FieldValues[pair.Key];
                    // Parent can only be of type list, so set that here in case template field value does not contain the type
                    fieldValueCollection.Info.Type = FieldType.FIELD_TYPE_LIST;
                    foreach (int childId in pair.Value)
                    {
                        if (FieldValues.ContainsKey(childId))
                        {
                            // Both ends need value collections. A rule whose parent or child has
                            // no collection is skipped.
                            FieldValues[childId].Dependents.Add(fieldValueCollection);
                        }
                    }
                }
            }

            // Not awaited. The reload runs on its own and completes any pending template change
            // when it finishes.
            ReloadAllFormLogicValuesAsync();
        }

        /// <summary>
        /// Must run before new dependents are added, so stale links from a previous template or
        /// rule set do not remain.
        /// </summary>
        private void ClearDependencies()
        {
            if (FieldValues == null)
            {
                return;
            }
            foreach (KeyValuePair<int, FieldValueCollection> pair in FieldValues)
            {
                pair.Value.Dependents.Clear();
            }
        }

        /// <summary>
        /// Requests option values for every rule parent. There is one call for ungrouped fields and
        /// one call per row for each group. A pending template change is completed with the success
        /// action only when rules exist.
        /// </summary>
        public async void ReloadAllFormLogicValuesAsync()
        {
            if (TemplateFields == null)
            {
                return;
            }
            Dictionary<int, List<int>> rules = TemplateFields.Rules;
            if (rules != null && rules.Count > 0)
            {
                // reload formlogicvalues for all non-multi-row fields
                Dictionary<int, List<int>> groupIds = new Dictionary<int, List<int>>();
                foreach (int ruleKey in rules.Keys)
                {
                    // Rule keys are bucketed by group id, with 0 for fields outside any group. For
                    // example, keys 10 (group 0) and 11 and 12 (group 3) give {0: [10], 3: [11,
                    // 12]}.
                    int groupId = TemplateFields.GetGroupIdForField(ruleKey);
                    if (groupIds.ContainsKey(groupId))
                    {
                        groupIds[groupId].Add(ruleKey);
                    }
                    else
                    {
                        groupIds.Add(groupId, new List<int> { ruleKey });
                    }
                }
                if (groupIds.ContainsKey(0))
                {
                    // The ungrouped main form needs one request with no row number.
                    await ReloadFormLogicValuesAsync(null, groupId: 0);
                    groupIds.Remove(0);
                }

                // reload formlogicvalues for all multi-row fields
                foreach (KeyValuePair<int, List<int>> group in groupIds)
                {
                    int groupId = group.Key;
                    // Row numbers are read from the first rule field of the group. Rows above 0
                    // are used, each once, so a group with rows 1, 1 and 2 causes two requests.
                    int ruleKey = group.Value[0];
                    List<int> rowNumbers = new List<int>();
                    if (FieldValues.ContainsKey(ruleKey))
                    {
                        rowNumbers.AddRange(FieldValues[ruleKey].Select((fv) => fv.RowNumber).Where((rn) => rn > 0).Distinct());
                    }
                    foreach (int rowNumber in rowNumbers)
                    {
                        await ReloadFormLogicValuesAsync(rowNumber: rowNumber, groupId: groupId);
                    }
                }

                if (IsChangingTemplate)
                {
                    IsChangingTemplate = false;
                    if (ChangeTemplateSuccessAction != null)
                    {
                        ChangeTemplateSuccessAction.Invoke();

                        ChangeTemplateFailAction = ChangeTemplateSuccessAction = null;
                    }
                }
            }
        }

        /// <summary>
        /// Sends the current rule-field values to the form-logic web service and publishes the
        /// returned option lists through a DynamicFields event. It returns with no request while
        /// the entity is offline or the template has no rules.
        /// </summary>
        public async Task ReloadFormLogicValuesAsync(int? rowNumber = null, int groupId = 0, int? dynamicfieldid = null)
        {
            if (Entry?.Entity.IsOffline ?? false)
            {
                return;
            }

            if (TemplateFields == null || TemplateFields.Rules == null || TemplateFields.Rules.Count == 0)
            {
                return;
            }

            List<GetFormLogicValuesRequest.FieldChange> fieldChanges = new List<GetFormLogicValuesRequest.FieldChange>();

            // regular metadata form, so retrieve all related field values
            if (rowNumber == null || rowNumber <= 0)
            {
                fieldChanges.AddRange(TemplateFields.Rules.Keys
                   .Where((ruleKey) => FieldValues.ContainsKey(ruleKey) && TemplateFields.ContainsField(ruleKey))
                   .Select((ruleKey) => new { ruleKey, values = FieldValues[ruleKey] })
                   .Where(a => a.values.Any((v) => v.Changed))
                   .Select((a) => new GetFormLogicValuesRequest.FieldChange
                   {
                       name = TemplateFields.GetField(a.ruleKey).Name,
                       value = a.values.Select((v) => v.Value).ToList()
                   }));
            }

            // metadata grid form, so retrieve only related fields in same row number and group id
            else
            {
                foreach (int ruleKey in TemplateFields.Rules.Keys)
                {
                    if (FieldValues.ContainsKey(ruleKey) && TemplateFields.ContainsField(ruleKey))
                    {
                        List<string> value;

                        // get all field values if field isn't within the same group 
                        if (TemplateFields.GetGroupIdForField(ruleKey) != groupId)
                        {
                            value = FieldValues[ruleKey].Select((v) => v.Value).ToList();
                        }
                        // get the appropriate field value if field is within the same group
                        else
                        {
                            value = new List<string>();
                            // Within the same group, only the first value of the requested row
                            // that is visible (not removed unless changed) is sent, and "" is sent
                            // when there is none.
                            value.Add(FieldValues[ruleKey].FirstOrDefault((fv) => fv.RowNumber == rowNumber && (!fv.Removed || fv.Changed))?.Value ?? ""); // empty value if all fields with matching row number were removed
                        }

                        fieldChanges.Add(new GetFormLogicValuesRequest.FieldChange
                        {
                            name = TemplateFields.GetField(ruleKey).Name,
                            value = value
                        });
                    }
                }
            }


            // A progress dialog is shown for the duration of the request and closed once SendAsync
            // returns.
            var token = BaseViewModel.Instance.ShowProgressDialog("", "");
            GetFormLogicValuesWS wsObj = new GetFormLogicValuesWS
            {
                RequestData = new GetFormLogicValuesRequest
                {
                    entryId = Entry?.Entity.EntryID ?? 0,
                    templateId = TemplateFields.ID,
                    fieldChanges = fieldChanges
                },
                ShouldShowAlert = !HideRulesError
            };

            bool result = await wsObj.SendAsync();
            BaseViewModel.Instance.CloseDialog(token);
            // When SendAsync returns true, no values are published, and a pending template change
            // ends through the fail action, which runs once before both actions are cleared.
            if (result)
            {
                if (IsChangingTemplate)
                {
                    IsChangingTemplate = false;
                    if (ChangeTemplateFailAction != null)
                    {
                        ChangeTemplateFailAction.Invoke();

                        // make sure to prevent execution after an error has occurred
                        ChangeTemplateFailAction = ChangeTemplateSuccessAction = null;
                    }
                }
                return;
            }

            GetFormLogicValuesResponse response = wsObj.ResponseData;
            Dictionary<int, List<string>> dynamicFieldValues = new Dictionary<int, List<string>>();
            foreach (KeyValuePair<int, List<string>> item in response)
            {
                // Ids that are not fields of the current template are dropped from the response.
                if (TemplateFields.GetField(item.Key) == null)
                {
                    continue;
                }

                // Each option list gets an empty choice at the front unless it already has one
                // somewhere. For example, [A, B] becomes ["", A, B], while [A, ""] stays as it is.
                if (!item.Value.Contains(""))
                {
                    item.Value.Insert(0, "");
                }
                dynamicFieldValues.Add(item.Key, item.Value);
            }

            OnRefreshed(new MetadataUpdateEventArgs() { UpdateType = MetadataUpdateEventArgs.MetadataUpdateType.DynamicFields, RowNumber = rowNumber, GroupId = groupId, DynamicFieldValues = dynamicFieldValues, DynamicFieldId = dynamicfieldid });
        }

        /// <summary>
        /// Public entry that takes the semaphore. Code that already holds it must call
        /// AddIndependentFieldCore instead.
        /// </summary>
        public bool AddIndependentField(int fieldId)
        {
            _changeFieldsSemaphoreSlim.Wait();
            try
            {
                return AddIndependentFieldCore(fieldId);
            }
            finally
            {
                _changeFieldsSemaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Expects the semaphore to be held. It returns false for fields already in the template or
        /// supplemental list. Otherwise it records the id as added, takes it off the removed list,
        /// seeds a value and appends the field to SupplementalFields.
        /// </summary>
        private bool AddIndependentFieldCore(int fieldId)
        {
            if (TemplateFields != null && TemplateFields.ContainsField(fieldId))
            {
                return false;
            }
            if (SupplementalFields != null && SupplementalFields.ContainsField(fieldId))
            {
                return false;
            }
            if (!_addSupplementalFields.Contains(fieldId))
            {
                _addSupplementalFields.Add(fieldId);
            }
            if (_removedSupplementalFields.Contains(fieldId))
            {
                _removedSupplementalFields.Remove(fieldId);
            }
            FieldInfo fieldInfo = Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldInfo(fieldId);
            if (!FieldValues.ContainsKey(fieldInfo.ID))
            {
                // An existing collection is kept as it is. A new one starts with the default
                // value, or "", marked changed so FieldChanges sends it.
                FieldValueCollection value = new FieldValueCollection { Info = fieldInfo };
                value.Add(new FieldValue { Value = fieldInfo.DefaultValue ?? "", Changed = true, Removed = false });
                FieldValues.Add(fieldInfo.ID, value);
            }
            if (SupplementalFields == null)
            {
                SupplementalFields = new FieldList();
            }
            SupplementalFields.Add(fieldInfo);
            ChangedSinceSnapshot = true;

            return true;
        }

        /// <summary>
        /// Does not take the semaphore. The add and remove lists are updated before the membership
        /// check, so an id that is not a supplemental field still lands in the removed list even
        /// though false is returned.
        /// </summary>
        public bool RemoveIndependentField(int fieldId)
        {
            if (!_removedSupplementalFields.Contains(fieldId))
            {
                _removedSupplementalFields.Add(fieldId);
            }
            if (_addSupplementalFields.Contains(fieldId))
            {
                _addSupplementalFields.Remove(fieldId);
            }
            if (SupplementalFields != null && SupplementalFields.ContainsField(fieldId))
            {
                // The values are dropped here, and FieldChanges sends the removal as a removeAll
                // entry from the removed list.
                FieldValues.Remove(fieldId);
                SupplementalFields.RemoveField(fieldId);
                ChangedSinceSnapshot = true;

                return true;
            }
            return false;
        }

        // Local utilities (in-progress changes handling)
        public bool ChangedSinceSnapshot = false;
        /// <summary>
        /// The snapshot fields below hold one saved copy of the editing state. TakeSnapshot fills
        /// them, RevertToSnapshot restores them once, and DiscardSnapshot clears them.
        /// </summary>
        private bool _hasSnapshot = false;
        private Dictionary<int, FieldValueCollection> _fieldValuesSnapshot = null;
        private int _templateIdSnapshot = -1;
        private List<int> _removedSupplementalFieldsSnapshot = null;
        private List<int> _addSupplementalFieldsSnapShot = null;
        private List<int> _supplementalFieldsSnapshot = null;
        private bool _templateChangedSnapshot = false;

        /// <summary>
        /// Saves the editing state so it can be restored by RevertToSnapshot. Values are copied per
        /// field, and the template and supplemental fields are stored by id only.
        /// </summary>
        public void TakeSnapshot()
        {
            _changeFieldsSemaphoreSlim.Wait();
            try
            {
                _hasSnapshot = true;
                ChangedSinceSnapshot = false;
                _fieldValuesSnapshot = new Dictionary<int, FieldValueCollection>();
                foreach (KeyValuePair<int, FieldValueCollection> pair in FieldValues)
                {
                    // First pass copies each collection without its dependents, so there is a
                    // target for every id before links are added.
                    _fieldValuesSnapshot[pair.Key] = pair.Value.CopyExceptDependents(false);
                }
                // Second pass rebuilds the dependency links between the copies, so the snapshot
                // does not point back into the live collections.
                foreach (KeyValuePair<int, FieldValueCollection> pair in FieldValues)
                {
                    foreach (FieldValueCollection value in pair.Value.Dependents)
                    {
                        int id = value.Info.ID;
                        if (_fieldValuesSnapshot.ContainsKey(id))
                        {
                            _fieldValuesSnapshot[pair.Key].Dependents.Add(_fieldValuesSnapshot[id]);
                        }
                    }
                }
                _templateChangedSnapshot = TemplateChanged;
                // 0 is stored when there is no template. RevertToSnapshot passes it to the
                // template manager as it is.
                _templateIdSnapshot = TemplateFields == null ? 0 : TemplateFields.ID;
                _removedSupplementalFieldsSnapshot = new List<int>(_removedSupplementalFields);
                _addSupplementalFieldsSnapShot = new List<int>(_addSupplementalFields);
                _supplementalFieldsSnapshot = SupplementalFields == null ? new List<int>() : new List<int>(SupplementalFields.Select((info) =>
                {
                    return info.ID;
                }));
            }
            finally
            {
                _changeFieldsSemaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Does nothing unless a snapshot exists. A snapshot can be restored only once, because
        /// DiscardSnapshot runs at the end.
        /// </summary>
        public void RevertToSnapshot()
        {
            _changeFieldsSemaphoreSlim.Wait();
            try
            {
                if (_hasSnapshot)
                {
                    _hasSnapshot = false;
                    // The snapshot dictionary itself becomes the live one, which is why the
                    // snapshot is discarded immediately afterwards instead of being reused.
                    FieldValues = _fieldValuesSnapshot;
                    TemplateChanged = _templateChangedSnapshot;
                    // The template and supplemental field definitions are fetched again from the
                    // managers by id rather than restored as objects.
                    TemplateFields = Mvx.IoCProvider.Resolve<ITemplateManager>().GetTemplate(_templateIdSnapshot);
                    SupplementalFields = new FieldList();
                    foreach (int fieldId in _supplementalFieldsSnapshot)
                    {
                        SupplementalFields.Add(Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldInfo(fieldId));
                    }
                    _removedSupplementalFields.Clear();
                    _removedSupplementalFields.AddRange(_removedSupplementalFieldsSnapshot);
                    _addSupplementalFields.Clear();
                    _addSupplementalFields.AddRange(_addSupplementalFieldsSnapShot);

                    // Called while the semaphore is held, which is why DiscardSnapshot does not
                    // take it.
                    DiscardSnapshot();
                }
            }
            finally
            {
                _changeFieldsSemaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Clears the saved copies and ChangedSinceSnapshot without taking the semaphore. The
        /// template id and TemplateChanged snapshot values are left as they are.
        /// </summary>
        public void DiscardSnapshot()
        {
            _hasSnapshot = false;
            _fieldValuesSnapshot = null;
            _supplementalFieldsSnapshot = null;
            _removedSupplementalFieldsSnapshot = null;
            _addSupplementalFieldsSnapShot = null;

            ChangedSinceSnapshot = false;
        }

        /// <summary>
        /// Copies another instance's state into this one. Values are overwritten per field id, ids
        /// missing from target keep their current values, and the template object is shared.
        /// Returns true when target had any values or a supplemental list.
        /// </summary>
        public bool Set(Fields target)
        {
            bool result = false;

            _changeFieldsSemaphoreSlim.Wait();
            try
            {
                foreach (KeyValuePair<int, FieldValueCollection> pair in target.FieldValues)
                {
                    // Each target collection is copied, so later edits through either instance do
                    // not touch the other instance's collections.
                    FieldValues[pair.Key] = pair.Value.CopyExceptDependents(true);
                    result = true;
                }
                // Dependencies are relinked to this instance's copies, following the same two-pass
                // approach as TakeSnapshot.
                foreach (KeyValuePair<int, FieldValueCollection> pair in target.FieldValues)
                {
                    foreach (FieldValueCollection value in pair.Value.Dependents)
                    {
                        int id = value.Info.ID;
                        if (FieldValues.ContainsKey(id))
                        {
                            FieldValues[pair.Key].Dependents.Add(FieldValues[id]);
                        }
                    }
                }
                TemplateChanged = target.TemplateChanged;
                TemplateFields = target.TemplateFields;
                // A new list is built, but it holds the same FieldInfo objects as target.
                SupplementalFields = new FieldList();
                if (target.SupplementalFields != null)
                {
                    foreach (FieldInfo info in target.SupplementalFields)
                    {
                        SupplementalFields.Add(info);
                    }
                    result = true;
                }

                // Pending template change state is carried over, so a reload on this instance can
                // complete it.
                IsChangingTemplate = target.IsChangingTemplate;

                return result;
            }
            finally
            {
                _changeFieldsSemaphoreSlim.Release();
            }

        }

    }
}
