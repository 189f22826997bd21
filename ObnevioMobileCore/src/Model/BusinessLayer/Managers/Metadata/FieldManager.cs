/*
 * Keeps an in-memory cache of field metadata keyed by field ID and fills it from several server
 * requests. GetAllFields empties the cache and downloads every field. Its callback adds unseen
 * IDs, fills in entries that still have no name, then resets FieldDownloadInProgress and raises
 * FieldDownloadComplete. Lookups by ID create placeholder entries for unknown IDs, so
 * GetFieldDefinitions and GetFieldList write server results into objects that callers may already
 * hold. MergeAndUpdateFieldList makes a caller's FieldList point at those shared cached objects,
 * and the file also lists the value tokens each field type accepts and turns tokens into display
 * names and token text.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Metadata;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Metadata
{
    /// <summary>
    /// Metadata Authority
    ///
    /// This is the manager for the FieldInfos DataModel in-memory cache
    ///
    /// Other ManagerDataModels can ask this manager to pull down FieldInfos from the server and will refer back to the master cache maintained here
    /// </summary>
    public class FieldManager : IFieldManager
    {
        #region Private Members

        /// <summary>
        /// Master cache with one FieldInfo object per ID, shared by reference with callers of the
        /// lookups and the merge; the lookups, AllFields, the merge and the download callback lock
        /// on this dictionary while using it.
        /// </summary>
        private readonly Dictionary<int, FieldInfo> _fieldsCache = new Dictionary<int, FieldInfo>();
        /// <summary>
        /// Set on the first read of Instance; the constructor is public, so any instance created
        /// directly has its own separate cache and its own logout subscription.
        /// </summary>
        private static FieldManager _instance;

        #endregion Private Members

        #region Public Properties

        /// <summary>
        /// Get singleton instance
        /// </summary>
        public static FieldManager Instance => _instance ?? (_instance = new FieldManager());

        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// When no IMvxMessenger is registered the subscription is skipped, so logout messages
        /// never clear this instance's cache.
        /// </summary>
        public FieldManager()
        {
            // subscribe to the Mvx messenger service so we can listen for logout messages
            if (Mvx.IoCProvider.CanResolve<IMvxMessenger>())
            {
                var messager = Mvx.IoCProvider.Resolve<IMvxMessenger>();
                // With a strong reference the messenger keeps this manager reachable, so the
                // subscription is not lost to garbage collection.
                messager.Subscribe<LogoutMessage>(HandleLogout, MvxReference.Strong);
            }
        }

        public void HandleLogout(LogoutMessage message)
        {
            // A logout that only switches forms server keeps the cached fields; any other logout
            // empties them.
            if (message.IsSwitchingFormsServer)
                return;

            Clear();
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Clear this cache
        ///
        /// Generally nobody will need to call this function as it is cleared automatically when a user logs out
        /// </summary>
        public void Clear()
        {
            _fieldsCache.Clear();
        }

        /// <summary>
        /// Get all fields
        /// </summary>
        /// <param name="shouldShowError"></param>
        public void GetAllFields(bool shouldShowError = false)
        {
            // The cache is emptied before the request is sent, so until the response arrives
            // GetFieldInfo(int) creates blank placeholders, which the response callback then
            // completes because their Name is blank.
            Clear();
            FieldDownloadInProgress = true;
            var request = new GetAllFieldsListWS { ShouldShowAlert = shouldShowError };
            // The callback clears FieldDownloadInProgress and raises FieldDownloadComplete whether
            // or not the response has an error.
            request.AddResponseCallback(GetAllFieldsResponseReceived);
            request.Send();
        }

        /// <summary>
        /// Counts every entry, including placeholders from GetFieldInfo(int) that hold only an ID.
        /// </summary>
        public int Count =>  _fieldsCache.Count;


        /// <summary>
        /// Get a list of all fields
        /// </summary>
        public List<FieldInfo> AllFields
        {
            get
            {
                lock (_fieldsCache)
                {
                    // Builds a new list on each call, sorted by DisplayName; the list is a
                    // snapshot, but its items are the cached objects themselves, so changes made
                    // to them show up in the cache.
                    var list = _fieldsCache.Values.OrderBy(f => f.DisplayName).ToList();
                    return list;
                }
            }
        }

        /// <summary>
        /// Get a field by name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public FieldInfo GetFieldInfo(string name)
        {
            // We should never search for a field with null or empty name
            if (string.IsNullOrWhiteSpace(name))
                return null;

            lock (_fieldsCache)
            {
                // Linear scan with exact, case-sensitive comparison; unlike the ID overload,
                // nothing is created when no name matches, so the result can be null.
                var field = _fieldsCache.Values.FirstOrDefault(info => info.Name == name);
                return field;
            }
        }

        /// <summary>
        /// Get a field by id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public FieldInfo GetFieldInfo(int id)
        {
            // We should never search for a field with an id less than 1
            if (id <= 0)
                return null;

            lock (_fieldsCache)
            {
                // A known ID returns the shared cached instance.
                if (_fieldsCache.ContainsKey(id))
                    return _fieldsCache[id];

                // An unknown positive ID gets a placeholder with only ID set and reading and
                // writing allowed. For example, GetFieldInfo(42) on an empty cache adds entry 42
                // with no Name, and GetAllFieldsResponseReceived later fills it in because that
                // Name is blank.
                var newField = new FieldInfo { ID = id, CanReadField = true, CanWriteField = true };
                _fieldsCache.Add(id, newField);

                return _fieldsCache[id];
            }
        }

        /// <summary>
        /// Intended for integrating results of a FieldList.GetMetadata() call back into the in-memory cache.
        ///
        /// When FieldInfos are passed for the first time, it will add them to cache.
        /// FieldInfos already in cache are updated, as well as updating the fieldlist object
        /// that was passed in with the reference to the FieldInfo in this manager. So after calling this
        /// function the fieldlist you just passed in should contain the same metadata you wanted, but
        /// now it also contains references to FieldInfos for those metadata fields.
        /// </summary>
        /// <param name="fields"></param>
        public void MergeAndUpdateFieldList(FieldList fields)
        {
            // A null list is ignored.
            if (fields == null)
                return;

            lock (_fieldsCache)
            {
                for (var i = 0; i < fields.Count; i++)
                {
                    var thisField = fields[i];
                    // The incoming field's default value is normalized before it is passed to
                    // Update or stored, so fields added on the else branch are normalized too.
                    CorrectDefaultDateTimeValue(thisField);

                    if (_fieldsCache.ContainsKey(thisField.ID))
                    {
                        var masterField = _fieldsCache[thisField.ID];

                        // The list slot is pointed at the cached object, so the caller's FieldList
                        // shares the master instance. For example, if the cache holds ID 7 and
                        // fields[0] has ID 7, fields[0] becomes the cached object and the incoming
                        // values reach it through Update.
                        fields[i] = masterField;

                        masterField.Update(thisField);
                    }
                    else
                    {
                        // A field seen for the first time becomes the master entry itself, so the
                        // caller's object and the cache share that instance.
                        _fieldsCache.Add(thisField.ID, thisField);
                    }
                }
            }
        }

        /// <summary>
        /// Fetch full definition of these fields from server
        /// </summary>
        /// <param name="fieldIds"></param>
        /// <param name="doneAction"></param>
        /// <param name="silent"></param>
        /// <param name="errorAction"></param>
        public void GetFieldDefinitions(List<int> fieldIds, Action doneAction, bool silent = false, Action<Error> errorAction = null)
        {
            // Remove any zero or negative ids
            var req = new GetFieldDefinitionsRequest { fieldIDs = fieldIds.Where(id => id > 0).ToList() };

            // Alerts are shown unless silent is true.
            var r = new GetFieldDefinitionsWS
            {
                RequestData = req,
                ShouldShowAlert = !silent
            };

            // On success each returned definition is written into its cached entry and then
            // doneAction runs; on error only errorAction is called, and doneAction is not.
            r.AddResponseCallback(response =>
            {
                // Make sure there is not an error
                if (!response.HasError)
                {
                    foreach (var fieldInfo in response.ResponseData)
                    {
                        // GetFieldInfo(int) creates a placeholder when the ID is not cached, so
                        // each returned definition lands in the shared entry and every listed
                        // property is overwritten.
                        var f = GetFieldInfo(fieldInfo.ID);
                        f.Name = fieldInfo.Name;
                        // An empty display name falls back to Name.
                        f.DisplayName = string.IsNullOrEmpty(fieldInfo.DisplayName) ? fieldInfo.Name : fieldInfo.DisplayName;
                        f.CanReadField = fieldInfo.CanReadField;
                        f.CanWriteField = fieldInfo.CanWriteField;
                        f.CanWriteOnceField = fieldInfo.CanWriteOnceField;
                        f.Constraint = fieldInfo.Constraint;
                        f.ConstraintErrorMsg = fieldInfo.ConstraintErrorMsg;
                        // A null default becomes "".
                        f.DefaultValue = fieldInfo.DefaultValue ?? "";

                        // A null list leaves the existing values and ListValuesCapped as they are;
                        // a supplied list is marked as complete.
                        if (fieldInfo.ListValues != null)
                        {
                            f.ListValues = fieldInfo.ListValues;
                            f.ListValuesCapped = false;
                        }

                        f.MultiValued = fieldInfo.MultiValued;
                        f.Required = fieldInfo.Required;
                        // Parses the type name without regard to case; Enum.Parse throws when the
                        // string matches no FieldType member, so the remaining definitions are not
                        // applied and doneAction is not called.
                        f.Type = (FieldType)Enum.Parse(typeof(FieldType), fieldInfo.Type, true);
                        f.Width = fieldInfo.Width;
                    }

                    doneAction?.Invoke();
                }
                // Otherwise, report the error
                else if (errorAction != null)
                {
                    errorAction(response.Error);
                }
            });

            r.Send();
        }

        /// <summary>
        /// Downloads the list values for one field and stores them on its cached entry; doneAction
        /// runs only when the response has no error and carries data, and nothing is reported
        /// otherwise.
        /// </summary>
        public void GetFieldList(int fieldId, Action doneAction)
        {
            var req = new GetFieldListRequest { id = fieldId };

            var r = new GetFieldListWS
            {
                RequestData = req
            };

            r.AddResponseCallback(response =>
            {
                if (!response.HasError)
                {
                    var f = GetFieldInfo(fieldId);
                    if (response.ResponseData != null)
                    {
                        // Copied into a new list so the cache does not share the response's
                        // collection, and marked as complete.
                        f.ListValues = new List<string>(response.ResponseData);
                        f.ListValuesCapped = false;
                        doneAction?.Invoke();
                    }
                }
            });

            r.Send();
        }

        /// <summary>
        /// Merges the full field list into the cache under the lock. Unknown IDs become new
        /// entries, and cached entries are rewritten only when their Name is blank, as with
        /// placeholders from GetFieldInfo(int). Entries that already have a name are left
        /// untouched.
        /// </summary>
        private void GetAllFieldsResponseReceived(IWebService<List<GetAllFieldsListResponseItem>> response)
        {
            if (!response.HasError)
            {
                lock (_fieldsCache)
                {
                    foreach (var fieldInfo in response.ResponseData)
                    {
                        if (!_fieldsCache.ContainsKey(fieldInfo.ID))
                        {
                            var f = new FieldInfo
                            {
                                CanReadField = fieldInfo.CanReadField,
                                CanWriteField = fieldInfo.CanWriteField,
                                CanWriteOnceField = fieldInfo.CanWriteOnceField,
                                Constraint = fieldInfo.FieldInfo.Constraint,
                                ConstraintErrorMsg = fieldInfo.FieldInfo.ConstraintErrorMsg,
                                DefaultValue = fieldInfo.FieldInfo.DefaultValue ?? "",
                                ID = fieldInfo.ID,
                                ListValues = fieldInfo.FieldInfo.ListValues,
                                ListValuesCapped = fieldInfo.FieldInfo.ListValuesCapped,
                                MultiValued = fieldInfo.FieldInfo.MultiValued,
                                Name = fieldInfo.Name,
                                DisplayName = string.IsNullOrEmpty(fieldInfo.DisplayName) ? fieldInfo.Name : fieldInfo.DisplayName,
                                Required = fieldInfo.FieldInfo.Required,
                                Type = (FieldType)Enum.Parse(typeof(FieldType), fieldInfo.Type, true),
                                Width = fieldInfo.FieldInfo.Width
                            };

                            // Converts a date or time default into server format before the entry
                            // is stored.
                            CorrectDefaultDateTimeValue(f);

                            _fieldsCache.Add(fieldInfo.ID, f);
                        }
                        else if (string.IsNullOrWhiteSpace(_fieldsCache[fieldInfo.ID].Name))
                        {
                            _fieldsCache[fieldInfo.ID].CanReadField = fieldInfo.CanReadField;
                            _fieldsCache[fieldInfo.ID].CanWriteField = fieldInfo.CanWriteField;
                            _fieldsCache[fieldInfo.ID].CanWriteOnceField = fieldInfo.CanWriteOnceField;
                            _fieldsCache[fieldInfo.ID].Constraint = fieldInfo.FieldInfo.Constraint;
                            _fieldsCache[fieldInfo.ID].ConstraintErrorMsg = fieldInfo.FieldInfo.ConstraintErrorMsg;
                            _fieldsCache[fieldInfo.ID].DefaultValue = fieldInfo.FieldInfo.DefaultValue ?? "";

                            // Cached list values are replaced only when they are marked capped, so
                            // a complete list already held, for example one from GetFieldList, is
                            // kept.
                            if (_fieldsCache[fieldInfo.ID].ListValuesCapped)
                            {
                                _fieldsCache[fieldInfo.ID].ListValues = fieldInfo.FieldInfo.ListValues;
                                _fieldsCache[fieldInfo.ID].ListValuesCapped = fieldInfo.FieldInfo.ListValuesCapped;
                            }

                            _fieldsCache[fieldInfo.ID].MultiValued = fieldInfo.FieldInfo.MultiValued;
                            _fieldsCache[fieldInfo.ID].Name = fieldInfo.Name;
                            _fieldsCache[fieldInfo.ID].DisplayName = string.IsNullOrEmpty(fieldInfo.DisplayName) ? fieldInfo.Name : fieldInfo.DisplayName;
                            _fieldsCache[fieldInfo.ID].Required = fieldInfo.FieldInfo.Required;
                            _fieldsCache[fieldInfo.ID].Type = (FieldType)Enum.Parse(typeof(FieldType), fieldInfo.Type, true);
                            _fieldsCache[fieldInfo.ID].Width = fieldInfo.FieldInfo.Width;

                            // Runs after Type is set, because the conversion depends on the field
                            // type.
                            CorrectDefaultDateTimeValue(_fieldsCache[fieldInfo.ID]);
                        }
                    }
                }
            }
            // Reached whether or not the response had an error, so listeners are notified in both
            // cases.
            FieldDownloadInProgress = false;
            OnFieldDownloadComplete();
        }

        /// <summary>
        /// Rewrites DefaultValue in place for date, datetime and time fields when DateTime.TryParse
        /// accepts it, using the matching Fields formatter. Blank or unparseable defaults and all
        /// other field types are left as they are; a DATE field whose default is "soon" keeps
        /// "soon".
        /// </summary>
        public static void CorrectDefaultDateTimeValue(FieldInfo fieldInfo)
        {
            if (fieldInfo.Type == FieldType.FIELD_TYPE_DATE)
            {
                // Convert the local default date into a server date value
                if (!string.IsNullOrWhiteSpace(fieldInfo.DefaultValue) && DateTime.TryParse(fieldInfo.DefaultValue, out var date))
                {
                    fieldInfo.DefaultValue = Fields.FormatServerDate(date);
                }
            }
            else if (fieldInfo.Type == FieldType.FIELD_TYPE_DATETIME)
            {
                // Convert the local default datetime into a server datetime value
                if (!string.IsNullOrWhiteSpace(fieldInfo.DefaultValue) && DateTime.TryParse(fieldInfo.DefaultValue, out var datetime))
                {
                    fieldInfo.DefaultValue = Fields.FormatServerDateTime(datetime);
                }
            }
            else if (fieldInfo.Type == FieldType.FIELD_TYPE_TIME)
            {
                // Convert the local default time into a server time value
                if (!string.IsNullOrWhiteSpace(fieldInfo.DefaultValue) && DateTime.TryParse(fieldInfo.DefaultValue, out var time))
                {
                    fieldInfo.DefaultValue = Fields.FormatServerTime(time);
                }
            }
        }

        /// <summary>
        /// Return list of available tokens that can be used given the field type
        /// </summary>
        /// <param name="type"></param>
        /// <param name="isImport"></param>
        /// <returns></returns>
        public List<FieldTokenType> GetAvailableTokens(FieldType type, bool isImport = false)
        {
            // A new list is returned on each call; a field type not listed in the switch gets an
            // empty list.
            var availableTokens = new List<FieldTokenType>();

            switch (type)
            {
                // The three numeric types share the same five tokens and ignore isImport.
                case FieldType.FIELD_TYPE_NUMBER:
                case FieldType.FIELD_TYPE_LONG:
                case FieldType.FIELD_TYPE_SHORT:
                    availableTokens.Add(FieldTokenType.Count);
                    availableTokens.Add(FieldTokenType.GCount);
                    availableTokens.Add(FieldTokenType.Id);
                    availableTokens.Add(FieldTokenType.ParentId);
                    availableTokens.Add(FieldTokenType.Parent);
                    break;

                // Strings get 14 tokens, or 17 when isImport adds the three file tokens, which
                // come before GeoLocation in the list.
                case FieldType.FIELD_TYPE_STRING:
                    availableTokens.Add(FieldTokenType.Date);
                    availableTokens.Add(FieldTokenType.Time);
                    availableTokens.Add(FieldTokenType.DateTime);
                    availableTokens.Add(FieldTokenType.Count);
                    availableTokens.Add(FieldTokenType.GCount);
                    availableTokens.Add(FieldTokenType.Username);
                    availableTokens.Add(FieldTokenType.Name);
                    availableTokens.Add(FieldTokenType.ParentName);
                    availableTokens.Add(FieldTokenType.Id);
                    availableTokens.Add(FieldTokenType.ParentId);
                    availableTokens.Add(FieldTokenType.Parent);
                    if (isImport)
                    {
                        availableTokens.Add(FieldTokenType.FileName);
                        availableTokens.Add(FieldTokenType.FileExtension);
                        availableTokens.Add(FieldTokenType.FileModified);
                    }
                    availableTokens.Add(FieldTokenType.GeoLocation);
                    availableTokens.Add(FieldTokenType.DeviceName);
                    availableTokens.Add(FieldTokenType.OperatingSystem);
                    break;

                // Datetime, date and time fields each get their own value token plus Parent, and
                // also FileModified when isImport is set, so 2 or 3 tokens.
                case FieldType.FIELD_TYPE_DATETIME:
                    availableTokens.Add(FieldTokenType.DateTime);
                    availableTokens.Add(FieldTokenType.Parent);
                    if (isImport)
                    {
                        availableTokens.Add(FieldTokenType.FileModified);
                    }
                    break;

                case FieldType.FIELD_TYPE_DATE:
                    availableTokens.Add(FieldTokenType.Date);
                    availableTokens.Add(FieldTokenType.Parent);
                    if (isImport)
                    {
                        availableTokens.Add(FieldTokenType.FileModified);
                    }
                    break;
                case FieldType.FIELD_TYPE_TIME:
                    availableTokens.Add(FieldTokenType.Time);
                    availableTokens.Add(FieldTokenType.Parent);
                    if (isImport)
                    {
                        availableTokens.Add(FieldTokenType.FileModified);
                    }
                    break;
            }
            return availableTokens;
        }

        /// <summary>
        /// Set to true by GetAllFields and back to false by its response callback; callers can
        /// check it before waiting on FieldDownloadComplete.
        /// </summary>
        public bool FieldDownloadInProgress { get; set; }

        #endregion Public Methods

        #region Events

        /// <summary>
        /// Raised after each GetAllFields response has been handled, error responses included.
        /// </summary>
        public event EventHandler FieldDownloadComplete;
        protected virtual void OnFieldDownloadComplete()
        {
            FieldDownloadComplete?.Invoke(this, EventArgs.Empty);
        }

        #endregion Events
    }

    /// <summary>
    /// Helpers that turn a FieldTokenType into UI text or into token text.
    /// </summary>
    public static class FieldTokenTypeExtension
    {
        /// <summary>
        /// Get metadata token friendly name
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string ToFriendlyName(this FieldTokenType type)
        {
            // Each listed token maps to its localized resource string; any other value returns "".
            switch (type)
            {
                case FieldTokenType.Count:
                    return Strings.UI_TOKEN_COUNT_FRIENDLYNAME;

                case FieldTokenType.GCount:
                    return Strings.UI_TOKEN_GCOUNT_FRIENDLYNAME;

                case FieldTokenType.Username:
                    return Strings.UI_TOKEN_USERNAME_FRIENDLYNAME;

                case FieldTokenType.Name:
                    return Strings.UI_TOKEN_NAME_FRIENDLYNAME;

                case FieldTokenType.Id:
                    return Strings.UI_TOKEN_ID_FRIENDLYNAME;

                case FieldTokenType.ParentId:
                    return Strings.UI_TOKEN_PARENTID_FRIENDLYNAME;

                case FieldTokenType.ParentName:
                    return Strings.UI_TOKEN_PARENTNAME_FRIENDLYNAME;

                case FieldTokenType.Parent:
                    return Strings.UI_TOKEN_PARENT_FRIENDLYNAME;

                case FieldTokenType.Date:
                    return Strings.UI_TOKEN_DATE_FRIENDLYNAME;

                case FieldTokenType.Time:
                    return Strings.UI_TOKEN_TIME_FRIENDLYNAME;

                case FieldTokenType.DateTime:
                    return Strings.UI_TOKEN_DATETIME_FRIENDLYNAME;

                case FieldTokenType.FileName:
                    return Strings.UI_TOKEN_FILENAME_FRIENDLYNAME;

                case FieldTokenType.FileExtension:
                    return Strings.UI_TOKEN_FILE_EXTENSION_FRIENDLYNAME;

                case FieldTokenType.FileModified:
                    return Strings.UI_TOKEN_FILE_MODIFIED_FRIENDLYNAME;

                case FieldTokenType.GeoLocation:
                    return Strings.UI_TOKEN_GEOLOCATION_FRIENDLYNAME;

                case FieldTokenType.DeviceName:
                    return Strings.UI_TOKEN_DEVICE_NAME_FRIENDLYNAME;

                case FieldTokenType.OperatingSystem:
                    return Strings.UI_TOKEN_OPERATING_SYSTEM_FRIENDLYNAME;

                default:
                    return "";
            }
        }

        public static string GetToken(this FieldTokenType type)
        {
            // The token text is the enum member name in lower case, so GCount gives "gcount" and
            // ParentId gives "parentid".
            return type.ToString().ToLower();
        }
    }
}
