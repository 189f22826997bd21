/*
 * Backs a screen for viewing and editing one document's field metadata. It loads or reuses a
 * shared Metadata object and builds two observable lists of per-field view models: template
 * fields, where each group of fields becomes one table, and supplemental fields. Edits,
 * validation, saving and cancelling are all routed back to that Metadata. Navigation calls Prepare
 * to store the request, then Initialize runs OldInit, which picks the Metadata, stores it in the
 * manager's MetadataCache under the entry id, and subscribes to Refreshed and messenger messages.
 * MetadataRefreshed rebuilds or patches the lists on the main thread, and Dispose undoes the
 * subscriptions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Metadata;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Network.Metadata;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Location;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System.Collections.ObjectModel;
using System.Linq;

namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
    /// <summary>
    /// Implementing IMvxViewModel&lt;T&gt; lets MvvmCross navigation hand the request parameter to
    /// Prepare before Initialize runs.
    /// </summary>
    public class FieldsViewModel : ContentViewModel,
        IMvxViewModel<FieldsViewModelRequestParameter>
    {
        #region Constructor

        /// <summary>
        /// The collections are created empty here so bindings have a target before any metadata
        /// exists; only the Reset methods and the refresh and add/remove handlers fill them.
        /// </summary>
        public FieldsViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            TemplateFields = new ObservableCollection<IFieldEntryViewModel>();
            SupplementalFields = new ObservableCollection<FieldEntryViewModel>();
        }

        /// <summary>
        /// Holds the request between Prepare and Initialize. OldInit dereferences it, so Initialize
        /// must not run before Prepare has stored a parameter.
        /// </summary>
        FieldsViewModelRequestParameter _fieldsViewModelRequestParameter;
        public void Prepare(FieldsViewModelRequestParameter parameter)
        {
            _fieldsViewModelRequestParameter = parameter;
        }

        public async override Task Initialize()
        {
            await base.Initialize();
            // OldInit runs synchronously after the base initialization has been awaited.
            OldInit(_fieldsViewModelRequestParameter);
        }

        #endregion

        #region Members

        /// <summary>
        /// Set only when the request names an existing entry (EntryId &gt; 0). It stays null for
        /// the new-document path.
        /// </summary>
        Entry _entry;
        /// <summary>
        /// Shared with other screens through IMetadataManager.MetadataCache, so edits made here are
        /// visible to anything else that reads the same cache key.
        /// </summary>
        Model.BusinessLayer.Metadata.Metadata _metadata;
        /// <summary>
        /// The three tokens are kept only so Dispose can unsubscribe them.
        /// </summary>
        MvxSubscriptionToken _addRemoveFieldsMessageToken;
        MvxSubscriptionToken _chooseTemplatesMessageToken;
        MvxSubscriptionToken _versionNumberToken;
        readonly IDateTimeUtil _dateTimeUtil = Mvx.IoCProvider.Resolve<IDateTimeUtil>();
        IMvxLocationWatcher _locationWatcher = Mvx.IoCProvider.Resolve<IMvxLocationWatcher>();

        /// <summary>
        /// Arguments: whether the target is in the template list, its index in that list, a value
        /// index, and a flag. The flag is false when PassValidation raises it and true when a field
        /// asks to be scrolled to.
        /// </summary>
        public Action<bool, int, int, bool> ScrollToFieldAction;
        /// <summary>
        /// Arguments: the table's index in TemplateFields, the row index, the field's index within
        /// the row, and the same validation/request flag as ScrollToFieldAction.
        /// </summary>
        public Action<int, int, int, bool> ScrollToTableFieldAction;
        public Action ScrollOnAdd;
        /// <summary>
        /// Both dismissal callbacks run whenever the Android picker dialog closes, before the
        /// result is checked for cancellation.
        /// </summary>
        public Action TemplatePickerDismissedAction;
        public Action AddRemoveFieldsPickerDismissedAction;

        #endregion

        #region Title String

		public string Title
		{
			get { return Strings.UI_FIELDS; }
		}

		#endregion

        #region Initialization

		/// <summary>
		/// Returns 0 when no entry was loaded. Navigation parameters and version messages use this
		/// value to identify the document.
		/// </summary>
		public int EntryId
		{
			get { 
               if (_entry != null) 
               {
                    return _entry.Entity.EntryID;
                }
                return 0;
			}
		}

        public void OldInit(FieldsViewModelRequestParameter p)
        {
            // Existing documents take this branch. A zero or negative id falls through to the
            // active new document, if there is one.
            if (p.EntryId > 0)
            {
                // In offline mode the entry is read from the offline store, keyed by repository
                // and entry; otherwise it comes from the entry manager.
                _entry = p.OfflineMode ? Mvx.IoCProvider.Resolve<IOfflineManager>().GetEntry (p.RepositoryId, p.EntryId) : Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry (p.EntryId, null);
                // A cache hit reuses the Metadata already loaded for this entry instead of
                // fetching it again.
                if(Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache.ContainsKey(p.EntryId))
                {
                    _metadata = Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache[p.EntryId];
                    // The reload task is not awaited, so OldInit carries on while the form-logic
                    // values are being recomputed.
                    _metadata?.Fields?.ReloadAllFormLogicValuesAsync();
                }
                else if (p.VersionNum > 0)
                {
                    // A document version's fields, as the document screen asks for them.
                    _metadata = new Model.BusinessLayer.Metadata.Metadata(_entry, p.VersionNum, Network.Metadata.MetadataFlags.FETCH_FIELDS |
                                                     Network.Metadata.MetadataFlags.FETCH_TAGS |
                                                     Network.Metadata.MetadataFlags.FETCH_LINKS |
                                                     Network.Metadata.MetadataFlags.FETCH_PROPERTIES |
                                                     Network.Metadata.MetadataFlags.FETCH_DIGITALSIGNATURE);
                }
                else
                {
                    // The latest version is fetched with the same flags as a specific version,
                    // plus FETCH_CHECKOUTDETAIL.
                    _metadata = new Model.BusinessLayer.Metadata.Metadata(_entry, Network.Metadata.MetadataFlags.FETCH_FIELDS |
                                                     Network.Metadata.MetadataFlags.FETCH_TAGS |
                                                     Network.Metadata.MetadataFlags.FETCH_LINKS |
                                                     Network.Metadata.MetadataFlags.FETCH_PROPERTIES |
                                                     Network.Metadata.MetadataFlags.FETCH_DIGITALSIGNATURE |
                                                     Network.Metadata.MetadataFlags.FETCH_CHECKOUTDETAIL);
                }
                // The watcher is started only if it is not already running: fine accuracy, at most
                // one update per metre of movement and per second. Its error callback does
                // nothing.
                if (!_locationWatcher.Started)
                {
                    _locationWatcher.Start(new MvxLocationOptions {
                        Accuracy = MvxLocationAccuracy.Fine,
                        MovementThresholdInM = 1,
                        TimeBetweenUpdates = TimeSpan.FromSeconds(1),
                    }, (location) => {
                        // Invariant culture keeps '.' as the decimal separator, so the comma only
                        // separates the two numbers. For example, 47.5 and -122.25 become
                        // "47.5,-122.25" on every device locale.
                        var loc = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1}", location.Coordinates.Latitude, location.Coordinates.Longitude);
                        // _metadata is read each time a location arrives. Fields can be null until
                        // the metadata has loaded, and the token is written only once it exists.
                        if(_metadata.Fields != null)
                            _metadata.Fields.AdditionalTokens[FieldTokenType.GeoLocation.GetToken()] = loc;
                    }, (err) => {
                    });
                }
            }
            else if (Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument != null)
            {
                // For a new document, the Metadata comes from the active new document and _entry
                // stays null. Code below treats _metadata.Entry == null as the snapshot-tracked
                // case.
                _metadata =     Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.Metadata;
            }

            // Without metadata, nothing is subscribed and both lists stay empty.
            if (_metadata == null)
            {
                return;
            }
            // reset this so that when user clicks on Fields after closing the rules error bar
            _metadata.HideRulesError = false;
            // A Metadata that has already failed shows its error and navigates back when the
            // dialog is dismissed. None of the subscriptions below are made in that case.
            if (_metadata.HasError)
            {
                ShowError(_metadata.Error, (_) => { base.Back(); });
                return;
            }
            // Every later rebuild of the lists is driven by this event.
            _metadata.Refreshed += MetadataRefreshed;


            _versionNumberToken = Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<VersionNumberMessage>(HandleVersionNumberMessage);

            // If Fields is already present (a cache hit or an already-loaded new document), the
            // lists are built now; otherwise they are built when Refreshed fires.
            if (Initialized)
            {
                ResetAllFields();
            }

            // Both branches leave p.EntryId mapped to this Metadata: the indexer overwrites an
            // existing key and TryAdd inserts a new one. New documents are stored under their
            // non-positive request id.
            var documentIdVersionNumberDictionary = Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache;
            if (documentIdVersionNumberDictionary.ContainsKey(p.EntryId))
            {
                documentIdVersionNumberDictionary[p.EntryId] = _metadata;
            }
            else
            {
                documentIdVersionNumberDictionary.TryAdd(p.EntryId, _metadata);
            }


            // These two subscriptions are weak, so the messenger does not keep this view model
            // alive.
            _addRemoveFieldsMessageToken = Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<AddRemoveFieldsMessage>(AddRemoveFieldsMessageReceived, MvxReference.Weak);
            _chooseTemplatesMessageToken = Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<ChooseTemplatesMessage>(ChooseTemplatesMessageReceived, MvxReference.Weak);

        }

        /// <summary>
        /// Dispose detaches from Refreshed because the Metadata can outlive this view model in
        /// MetadataCache. The cache entry itself is left in place, so reopening the same entry
        /// takes the cache-hit path.
        /// </summary>
        public override void Dispose()
        {
            var documentIdVersionNumberDictionary = Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache;
            Messenger.Unsubscribe<AddRemoveFieldsMessage>(_addRemoveFieldsMessageToken);
            Messenger.Unsubscribe<ChooseTemplatesMessage>(_chooseTemplatesMessageToken);
            Messenger.Unsubscribe<VersionNumberMessage>(_versionNumberToken);
            if (_metadata != null)
                _metadata.Refreshed -= MetadataRefreshed;
            // The watcher is only started on the existing-entry path, so it is only stopped when
            // _entry was set.
            if (_entry != null)
            {
                if (_locationWatcher.Started)
                    _locationWatcher.Stop();
            }
            base.Dispose();
        }

        /// <summary>
        /// Handles both network refreshes and local field updates. The error check comes first, and
        /// event args that are not MetadataUpdateEventArgs are ignored after it.
        /// </summary>
        void MetadataRefreshed(object sender, EventArgs e)
        {
            if (_metadata.HasError)
            {
                ShowError(_metadata.Error, (_) => { base.Back(); });
                return;
            }

            var metadataArgs = e as MetadataUpdateEventArgs;
            if (metadataArgs == null)
            {
                return;
            }

            // These derived properties are raised before the main-thread switch below, so bindings
            // update even for update types that leave the lists unchanged.
            RaisePropertyChanged(() => Initialized);
            RaisePropertyChanged(() => IsChanged);
            RaiseChooseTemplateButton();
            RaisePropertyChanged(() => CanAddRemoveFields);
            RaisePropertyChanged(() => NeedSave);

            // This is a callback from the network, which has to be rebroadcast on the main thread.
            InvokeOnMainThread(() =>
            {
                switch (metadataArgs.UpdateType)
                {
                    case MetadataUpdateEventArgs.MetadataUpdateType.Fields:
                        {
                            // ResetTemplateFields discards every template entry and table and
                            // rebuilds them from _metadata.
                            if (metadataArgs.ResetTemplateFields)
                            {
                                ResetTemplateFields();
                            }

                            // Supplemental fields are either rebuilt completely or patched:
                            // removals by id first, then additions. An added id that already has
                            // an entry is replaced in place, so it keeps its position.
                            if (metadataArgs.ResetSupplementalFields)
                            {
                                ResetSupplementaryFields();
                            }
                            else
                            {
                                if (metadataArgs.RemovedSupplementalFields != null)
                                {
                                    foreach (var field in metadataArgs.RemovedSupplementalFields)
                                    {
                                        var entryToRemove = SupplementalFields.FirstOrDefault(f => f.Id == field);
                                        if (entryToRemove != null)
                                        {
                                            SupplementalFields.Remove(entryToRemove);
                                        }
                                    }
                                }

                                if (metadataArgs.AddedSupplementalFields != null)
                                {
                                    foreach (var field in metadataArgs.AddedSupplementalFields)
                                    {
                                        var existingEntry = SupplementalFields.FirstOrDefault(f => f.Id == field);
                                        // Worked example: with list [5, 7] and added ids [7, 9],
                                        // entry 7 is replaced at index 1 and 9 is appended, giving
                                        // [5, 7', 9].
                                        var newEntry = CreateFromField(_metadata.Fields.SupplementalFields.GetField(field), false);
                                        if (existingEntry != null)
                                        {
                                            var idx = SupplementalFields.IndexOf(existingEntry);
                                            if (idx >= 0)
                                                SupplementalFields[idx] = newEntry;
                                        }
                                        else
                                        {
                                            SupplementalFields.Add(newEntry);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case MetadataUpdateEventArgs.MetadataUpdateType.DynamicFields:
                        // With no DynamicFieldId, the ids to update are the keys of
                        // DynamicFieldValues, or none if that is null. With an id, they are all
                        // the recursive dependents of that field.
                        var fieldIdsToUpdate = new List<int>();
                        if (metadataArgs.DynamicFieldId == null)
                        {
                            if (metadataArgs.DynamicFieldValues != null)
                            {
                                // Reload all visible fields
                                fieldIdsToUpdate.AddRange(metadataArgs.DynamicFieldValues.Keys);
                            }
                        }
                        else
                        {
                            // Reloads all dependents of the particular dynamic field
                            fieldIdsToUpdate.AddRange(_metadata.Fields.FieldValues[(int)metadataArgs.DynamicFieldId].GetDependentsRecursive());
                        }

                        foreach (var fieldId in fieldIdsToUpdate) // Refresh all dependent field's list values
                        {
                            // An id with no entry in DynamicFieldValues is passed to SetListValues
                            // with null.
                            List<string> listValues = null;
                            if (metadataArgs.DynamicFieldValues != null && metadataArgs.DynamicFieldValues.ContainsKey(fieldId))
                            {
                                listValues = metadataArgs.DynamicFieldValues[fieldId];
                            }

                            // OfType skips group tables here. Fields that live inside tables are
                            // reached through _fieldToTableMapping, and SupplementalFields is not
                            // searched at all.
                            var item = TemplateFields.OfType<FieldEntryViewModel>().FirstOrDefault((f) =>
                            {
                                return f.Id == fieldId;
                            });
                            if (item != null)
                            {
                                // Avoid reloading tabular fields (they need the row number).
                                if (metadataArgs.GroupId == 0)
                                {
                                    // Not a tabular field
                                    item.SetListValues(listValues, metadataArgs.DynamicFieldId != null);
                                }
                            }
                            else if (_fieldToTableMapping.ContainsKey(fieldId) && _fieldToTableMapping[fieldId].GroupId == metadataArgs.GroupId)
                            {
                                // A table cell is updated only when its table belongs to the group
                                // named in the update. A missing row number becomes row 0. The
                                // last argument is true when the update came from one specific
                                // dynamic field.
                                _fieldToTableMapping[fieldId].SetListValues(fieldId, metadataArgs.RowNumber ?? 0, listValues, metadataArgs.DynamicFieldId != null);
                            }
                        }
                        break;
                    default:
                        // Any other update type rebuilds both lists.
                        ResetAllFields();
                        break;
                }
            }, true);
        }

        #endregion

        #region IDataEntryViewModel Implementation

        public bool Initialized
        {
            get
            {
                // True once a Metadata exists and its Fields have loaded. The list builders and
                // several commands check it first.
                return _metadata != null && _metadata.Fields != null;
            }
        }

        public bool IsChanged
        {
            get
            {
                return _metadata.Changed;
            }
        }

        public bool IsReadonly
        {
            get
            {
                // Fields are read-only in three cases: the user setting is read-only, an older
                // version is shown (VersionNum > 0), or the entry is checked out by someone else.
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsReadOnly
                    || _metadata.VersionNum > 0
                    || (_entry != null && _entry.Entity.IsCheckedOut && !_entry.Entity.IsOwner);
            }
        }

        public bool NeedSave
        {
            get
            {
                // New documents (no Entry) compare against their field snapshot; existing entries
                // use the Metadata's own Changed flag.
                if (_metadata.Entry == null)
                {
                    return _metadata.Fields != null &&
                                   _metadata.Fields.ChangedSinceSnapshot;
                }
                else
                {
                    return IsChanged;
                }
            }
        }

        public System.Windows.Input.ICommand SaveCommand
        {
            get
            {
                // A new MvxCommand is created on every read of the property.
                return new MvxCommand(Save);
            }
        }

        public void Save()
        {
            // If validation fails, PassValidation has already requested a scroll to the first
            // invalid field, and nothing is saved.
            if (PassValidation())
            {
                SaveAfterValidation();
            }
        }

        #endregion

        #region Save

        public void SaveAfterValidation()
        {
            // Only an existing entry with changes is sent to the server.
            if (_metadata.Entry != null && IsChanged)
            {
                _metadata.SaveEntryMetadataAsync(() =>
                {
                    if (_entry != null)
                    {
                        // After the save, the entry is unlocked, and only then are fields, tags,
                        // links, properties and signature refetched, the toast shown and the view
                        // closed on the main thread.
                        _entry.UnLockEntry(success =>
                        {
                            _metadata.UpdateEntryMetadata(MetadataFlags.FETCH_FIELDS | 
                                                          MetadataFlags.FETCH_TAGS |
                                                          MetadataFlags.FETCH_LINKS | 
                                                          MetadataFlags.FETCH_PROPERTIES |
                                                          MetadataFlags.FETCH_DIGITALSIGNATURE);
                            ShowToast(Strings.MSG_SAVE_METADATA, ToastType.Save, ToastDuration.Long);
                            InvokeOnMainThread(() => { Back(); }, true);
                        });
                    }

                    // Published when the save call completes, independent of the unlock callback,
                    // so version history views can reload for this document id.
                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new RefreshVersionHistoryMessage(this) { DocumentId = _entry.Entity.EntryID });
                });
            }
            else
            {
                if (_metadata.Entry == null)
                {
                    // For a new document the edits are kept: the snapshot is discarded rather than
                    // reverted to before the view closes.
                    _metadata.Fields.DiscardSnapshot();
                }
                OnCloseView(false, false);
            }
        }

        #endregion

        #region Field Validation

        /// <summary>
        /// Checks template fields in list order (plain entries and every table cell), then
        /// supplemental fields. The loops never break, so every field's PassValidation runs, but
        /// the scroll target records only the first failure, which is a result of 0 or more.
        /// </summary>
        public bool PassValidation()
        {
            int res = -1;
            var needScrollTo = false;
            var scrollToTable = -1;
            var scrollToTableRow = -1;
            var scrollTemplateField = false;
            var scrollToField = -1;
            foreach (var v in TemplateFields)
            {
                if (v is FieldEntryViewModel)
                {
                    var entry = v as FieldEntryViewModel;
                    // The scrollToField == -1 guard stops a later failure from overwriting the
                    // first one found.
                    if ((res = entry.PassValidation()) >= 0 && scrollToField == -1)
                    {
                        scrollToField = TemplateFields.IndexOf(entry);
                        scrollTemplateField = true;
                    }
                }
                else if (v is GroupTableViewModel)
                {
                    var gEntry = v as GroupTableViewModel;
                    foreach (var row in gEntry.Rows)
                    {
                        foreach (var f in row.RowFields)
                        {
                            // Worked example: TemplateFields = [A, Table] where Table row 0 holds
                            // [B, C] and only C fails. This yields table 1, row 0, field 1, and
                            // ScrollToTableFieldAction(1, 0, 1, false).
                            if ((res = f.PassValidation()) >= 0 && scrollToField == -1)
                            {
                                scrollToTable = TemplateFields.IndexOf(gEntry);
                                scrollToTableRow = gEntry.Rows.IndexOf(row);
                                scrollToField = row.RowFields.IndexOf(f);
                                needScrollTo = true;
                            }
                        }
                    }
                }
            }
            foreach (var v in SupplementalFields)
            {
                if ((res = v.PassValidation()) >= 0 && scrollToField == -1)
                {
                    scrollToField = SupplementalFields.IndexOf(v);
                    // A supplemental failure is recorded only if nothing in the template list
                    // failed, and it marks the target as non-template.
                    scrollTemplateField = false;
                }
            }
            if (scrollToField > -1)
            {
                if (needScrollTo)
                {
                    ScrollToTableFieldAction?.Invoke(scrollToTable, scrollToTableRow, scrollToField, false);
                }
                else
                {
                    ScrollToFieldAction?.Invoke(scrollTemplateField, scrollToField, res, false);
                }
                return false;
            }

            return true;
        }
        #endregion

        #region Base Overrides

        public override bool HasUnSavedData
        {
            get
            {
                // Uses the same split as NeedSave: the snapshot for new documents, the Changed
                // flag for existing entries.
                if (_metadata.Entry == null)
                {
					return (_metadata.Fields.ChangedSinceSnapshot) ? true : false;
				}
                else
                {
                    return IsChanged;
                }
            }
        }

        /// <summary>
        /// The awaitable counterpart of ShowCancelError. It returns true when the view may close
        /// and false when the user cancels the discard prompt.
        /// </summary>
        public async override Task<bool> ConfirmToCloseAsync()
        {
            if (!HasUnSavedData) { return true; }

            var result = await DialogViewPresenter.ShowDialogAsync<MessageDialogResult>(new MessageDialogViewModel()
            {
                Title = Strings.UI_METADATA_CANCEL_TITLE,
                Message = Strings.MSG_METADATA_CANCEL,
            });

            if (result.IsCanceled)
            {
                return false;
            }
            else
            {
                // Discarding a new document reverts the fields to the snapshot and rebuilds the
                // lists. For an entry, the lock is released and the fields are refetched,
                // replacing the local edits.
                if (_metadata.Entry == null)
                {
                    _metadata.Fields.RevertToSnapshot();
                    ResetAllFields();
                }
                else
                {
                    if (_entry != null)
                        _entry.UnLockEntry();
                    _metadata.UpdateEntryMetadata(MetadataFlags.FETCH_FIELDS);
                }
                return true;
            }
        }

        /// <summary>
        /// Only new documents with changes since the snapshot get the discard prompt here. Other
        /// cases go straight back, and a clean new document drops its snapshot first.
        /// </summary>
        public override void Back()
        {
            if (_metadata == null)
                base.Back();

            else if (_metadata.Entry == null)
            {
                if (_metadata.Fields != null && _metadata.Fields.ChangedSinceSnapshot)
                {
                    ShowCancelError();
                }
                else
                {
                    _metadata.Fields?.DiscardSnapshot();
                    base.Back();
                }
            }
            else
            {
                base.Back();
            }
        }

        /// <summary>
        /// The callback form of the discard prompt. Cancelling runs cancelAction, if given.
        /// Confirming applies the same revert or refetch as ConfirmToCloseAsync, then closes
        /// through OnCloseView unless a closeAction replaces that.
        /// </summary>
        void ShowCancelError(Action closeAction = null, Action cancelAction = null)
        {
            DialogViewPresenter.ShowDialog<MessageDialogResult>(new MessageDialogViewModel()
            {
                Title = Strings.UI_METADATA_CANCEL_TITLE,
                Message = Strings.MSG_METADATA_CANCEL,
            },
           (result) =>
           {
               if (result.IsCanceled)
               {
                   if (cancelAction != null)
                   {
                       cancelAction.Invoke();
                   }
                   return;
               }

               if (_metadata.Entry == null)
               {
                   _metadata.Fields.RevertToSnapshot();
                   ResetAllFields();
               }
               else
               {
                   if (_entry != null)
                       _entry.UnLockEntry();
                   _metadata.UpdateEntryMetadata(MetadataFlags.FETCH_FIELDS);
               }

               if (closeAction == null)
               {
                   OnCloseView(false, false);
               }
               else
               {
                   closeAction.Invoke();
               }
           });
        }

        #endregion

		#region Templates

        public string TemplateFieldsLabelString
		{
			get { return Strings.UI_TEMPLATE; }
		}

        /// <summary>
        /// A template id of 0 or less counts as no template; the picker's "no template" row uses id
        /// 0.
        /// </summary>
        public bool HasTemplateAssigned
		{
			get 
			{
				return Initialized && _metadata.Fields.TemplateFields != null && _metadata.Fields.TemplateFields.ID > 0;
			}
		}

        public bool CanChangeTemplate
        {
            get
            {
                // Changing the template is blocked while templates are still downloading, when the
                // Fields disallow it, or when the view is read-only.
                return _metadata.CanEdit 
                    && !Mvx.IoCProvider.Resolve<ITemplateManager>().TemplateDownloadInProgress 
                    && _metadata.Fields.AllowTemplateChange 
                    && !IsReadonly;
            }
        }
		
		public string CurrentTemplateName
		{
			get 
			{
				if(HasTemplateAssigned)
				{
					return _metadata.Fields.TemplateFields.Name;
				}
				else
				{
					return Strings.UI_NO_TEMPLATE_ASSIGNED;
				}
			}
		}

        public int TemplateColor
        {
            get
            {
                if (HasTemplateAssigned)
                {
                    return _metadata.Fields.TemplateFields.TemplateColor;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Raised as one group because all four values derive from the current template on
        /// _metadata.
        /// </summary>
        public void RaiseChooseTemplateButton()
        {
            RaisePropertyChanged(() => HasTemplateAssigned);
            RaisePropertyChanged(() => CanChangeTemplate);
            RaisePropertyChanged(() => CurrentTemplateName);
            RaisePropertyChanged(() => TemplateColor);
        }
		
		public System.Windows.Input.ICommand ShowChooseTemplateCommand
		{
			get
			{
				return new MvxCommand(ShowChooseTemplate);
			}
		}
		
		public void ShowChooseTemplate()
		{
            // Returns silently while templates download, before Fields has loaded, or when
            // template change is not allowed.
            if (Mvx.IoCProvider.Resolve<ITemplateManager>().TemplateDownloadInProgress || _metadata.Fields == null || !_metadata.Fields.AllowTemplateChange) 
                return;

            if (BaseApp.Platform == PlatformType.iOS)
            {
                // On iOS a separate picker screen is opened for this entry id.
                // ChooseTemplatesMessageReceived applies selections that arrive as a
                // ChooseTemplatesMessage.
                NavigatePublic<TemplatePickerViewModel, TemplatePickerViewModelParameter>(new TemplatePickerViewModelParameter { EntryId = EntryId });
            }
            else
            {
                var req = new TemplatePickerDialogViewModel()
                {
                    Listing = new List<TemplatePickerDialogEntryViewModel>
                    {
                        new TemplatePickerDialogEntryViewModel()
                        {
                            // The first row stands for "no template" with id 0. It is selected
                            // when no template is assigned.
                            Name = Strings.UI_NO_TEMPLATE_ASSIGNED,
                            Id = 0,
                            ShowColor = false,
                            IsSelected = !HasTemplateAssigned, 
                        }
                    },
                    Title = Strings.UI_CHOOSE_A_TEMPLATE,
                };

                var templateList = Mvx.IoCProvider.Resolve<ITemplateManager>().AllTemplates;
                // A nameless first template is left out. GetRange returns a new list, so
                // AllTemplates is not modified. For example, 4 templates with a blank first name
                // give GetRange(1, 3), the last three.
                if (templateList.Count > 0 && string.IsNullOrEmpty(templateList[0].Name))
                {
                    templateList = templateList.GetRange(1, templateList.Count - 1);
                }
                req.Listing.AddRange(templateList.Select((t) => new TemplatePickerDialogEntryViewModel()
                {
                    Name = t.Name,
                    Id = t.ID, 
                    TemplateColor = t.TemplateColor,
                    IsSelected = _metadata.Fields.TemplateFields != null && _metadata.Fields.TemplateFields.ID == t.ID,
                }));
                // IndexOf(null) gives -1 when no row is selected, which only happens if the
                // assigned template id is not in the list. Clamping to 0 then falls back to the
                // "no template" row.
                req.InitialScrollPosition = req.Listing.IndexOf(req.Listing.FirstOrDefault(item => item.IsSelected));

                if (req.InitialScrollPosition < 0) req.InitialScrollPosition = 0;

                req.SelectedEntry = req.Listing[req.InitialScrollPosition];

                DialogViewPresenter.ShowDialog<TemplatePickerDialogResult>(req, (result) =>
                {
                    if (TemplatePickerDismissedAction != null)
                    {
                        TemplatePickerDismissedAction();
                    }
                    if(result.IsCanceled)
                    {
                        return;
                    }
                    // The chosen id, including 0 from the "no template" row, is passed to
                    // ChangeTemplate, and any error it reports is shown.
                    _metadata.Fields.ChangeTemplate(result.SelectedEntry.Id, (error) => {
                        ShowError(error);
                    });
                });
            }
		}

        private void ChooseTemplatesMessageReceived(ChooseTemplatesMessage obj)
        {
            // Applies a template choice delivered by message, reporting errors the same way as the
            // dialog path.
            _metadata.Fields.ChangeTemplate(obj.SelectedEntryId, (error) => {
                ShowError(error, null);
            });
        }

        #endregion

        #region Supplemental Fileds

        public string SupplementalFieldsLabelString
        {
            get { return Strings.UI_FIELDS; }
        }

        public string AddRemoveButtonLabelString
        {
            get { return Strings.UI_ADD_REMOVE_FIELDS; }
        }

        public bool CanAddRemoveFields
        {
            get
            {
                // Adding or removing fields needs loaded Fields, edit rights on the Metadata, and
                // a view that is not read-only.
                return Initialized && _metadata.CanEdit && !IsReadonly;
            }
        }

        public System.Windows.Input.ICommand ShowAddRemoveFieldsCommand
        {
            get
            {
                return new MvxCommand(ShowAddRemoveFields);
            }
        }


        public void ShowAddRemoveFields()
        {
            if (CanAddRemoveFields == false) { return; }

            if (BaseApp.Platform == PlatformType.iOS)
            {
                // On iOS a separate screen handles the change. The AddRemoveFieldsMessage handler
                // below rebuilds the supplemental list afterwards.
                NavigatePublic<AddRemoveFieldsViewModel, AddRemoveFieldsViewModelParameter>(new AddRemoveFieldsViewModelParameter { EntryId = EntryId });
            }
            else
            {
                DialogViewPresenter.ShowDialog<AddRemoveFieldsDialogResult>(new AddRemoveFieldsDialogViewModel(_metadata.Fields), (result) =>
               {
                   if (AddRemoveFieldsPickerDismissedAction != null)
                   {
                       AddRemoveFieldsPickerDismissedAction();
                   }
                   
                   // Nothing happens if the dialog was cancelled or if it returns no additions and
                   // no removals.
                   if (result.IsCanceled || (result.AddFields.Count <= 0 && result.RemoveFields.Count <= 0))
                   {
                       return;
                   }

                   var deniedFields = new List<FieldInfo>();
                   foreach (var f in result.AddFields)
                   {
                       var fi = Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldInfo(f);
                       bool hasPermission = true;
                       // New documents need write-once permission on a field; existing entries
                       // need write permission.
                       if (_metadata.Fields.IsNewDocument)
                       {
                           hasPermission = fi.CanWriteOnceField;
                       }
                       else
                       {
                           hasPermission = fi.CanWriteField;
                       }
                       if (hasPermission)
                       {
                           // An entry is appended only when the Metadata accepts the added field,
                           // so the list mirrors the Metadata.
                           if (_metadata.AddIndependentField(f))
                           {
                               SupplementalFields.Add(CreateFromField(fi, false));
                           }
                       }
                       else
                       {
                           deniedFields.Add(fi);
                       }
                   }
                   foreach (var removeField in result.RemoveFields)
                   {
                       // The list entry is removed only when the Metadata actually removed the
                       // field.
                       if (_metadata.RemoveIndependentField(removeField))
                       {
                           var entry = SupplementalFields.FirstOrDefault((field) => { return field.Id == removeField; });
                           if (entry != null && entry.Id == removeField)
                           {
                               SupplementalFields.Remove(entry);
                           }
                       }
                   }

                   RaisePropertyChanged(() => IsChanged);
                   RaisePropertyChanged(() => NeedSave);
    
                   if (deniedFields.Count > 0)
                   {
                       // Denied fields are reported together. For example, "Amount" and "Region"
                       // produce "Amount, Region", a newline, then the permission-denied text.
                       ShowError(String.Join(", ", deniedFields.Select(f => f.DisplayName)) + "\n" + Strings.UI_PERMISSION_DENIED);
                   }
               });
            }
        }

        private void AddRemoveFieldsMessageReceived(AddRemoveFieldsMessage obj)
        {
            RaisePropertyChanged(() => IsChanged);
            // The supplemental list is rebuilt only when the message left the Metadata changed.
            if (IsChanged)
            {
                ResetSupplementaryFields();
            }
        }

        #endregion

        #region Fields

        public ObservableCollection<IFieldEntryViewModel> TemplateFields { get; set; }
        public ObservableCollection<FieldEntryViewModel> SupplementalFields { get; set; }
        /// <summary>
        /// Maps each grouped field id to the table view model that displays it. Dynamic list
        /// updates and NewRowAddedAsync use it, and ResetTemplateFields rebuilds it.
        /// </summary>
        Dictionary<int,GroupTableViewModel> _fieldToTableMapping = new Dictionary<int, GroupTableViewModel>();
        FieldValueViewModel _highlightedFieldValueViewModel;

        public FieldValueViewModel HighlightedFieldValueViewModel
        {
            get
            {
                return _highlightedFieldValueViewModel;
            }
            set
            {
                // At most one value is highlighted. The previous one is cleared before the new one
                // is flagged, and setting the same instance again does nothing.
                if (_highlightedFieldValueViewModel == value) { return; }
                if (_highlightedFieldValueViewModel != null)
                {
                    _highlightedFieldValueViewModel.IsHighlighted = false;
                }
                _highlightedFieldValueViewModel = value;
                if (_highlightedFieldValueViewModel != null)
                {
                    _highlightedFieldValueViewModel.IsHighlighted = true;
                }
            }
        }

        private void ResetAllFields()
        {
            // Both rebuilds are dispatched to the main thread because they change collections that
            // are bound to the UI.
            InvokeOnMainThread(() =>
            {
                ResetTemplateFields();
                ResetSupplementaryFields();
            }, true);
        }

        private void ResetTemplateFields()
        {
            // Both are cleared first, so an uninitialized Metadata or one without a template
            // leaves an empty list and an empty mapping.
            _fieldToTableMapping.Clear();
            TemplateFields.Clear();
            if (!Initialized || (_metadata.Fields.TemplateFields == null))
            {
                return;
            }
            var groupsAdded = new List<int>();
            foreach (var field in _metadata.Fields.TemplateFields)
            {
                int groupId = _metadata.Fields.TemplateFields.GetGroupIdForField(field.ID);
                // Group id 0 means an ungrouped field, which becomes a plain entry in template
                // order.
                if (groupId == 0)
                {
                    TemplateFields.Add(CreateFromField(field));
                }
                else if (!groupsAdded.Contains(groupId))
                {
                    groupsAdded.Add(groupId);
                    var groupEntry = _metadata.Fields.TemplateFields.Groups[groupId];
                    var groupTableEntryViewModel = new GroupTableViewModel
                    {
                        IsImportEdoc = _metadata.Fields.IsImportEdoc,
                        IsNewDocument = _metadata.Fields.IsNewDocument,
                        GroupId = groupEntry.GroupId,
                        SetValueAction = SetValueAsync,
                        NewRowAddedAction = NewRowAddedAsync,
                        FocusAction = (FieldValueViewModel model) => { HighlightedFieldValueViewModel = model; },
                        RequiredFieldIds = _metadata.Fields.TemplateFields.FieldIDsRequiredForThisTemplate,
                        CanEdit = _metadata.CanEdit,
                        DisableGeoEditing = _metadata.Fields.DisableGeoEditing,
                        Fields = _metadata.Fields.TemplateFields.Where(f => groupEntry.FieldIds.Contains(f.ID)).ToList(),
                        FindNextEntryFunc = FindNextEntry,
                        FindPerviousEntryFunc = FindPerviousEntry,
                        ScrollToFieldAction = (GroupTableViewModel entry, int rid, int fid, int vid) =>
                        {
                            // The index is looked up when the scroll is requested, so it stays
                            // right after the list changes.
                            var idx = TemplateFields.IndexOf(entry);
                            ScrollToTableFieldAction(idx, rid, fid, true);
                        },
                        DatePickerFactory = DatePicker,
                        TimePickerFactory = TimePicker
                    };
                    // Display values are gathered for every field in the group and passed to
                    // SyncData in one call.
                    var entries = new Dictionary<int, List<FieldValue>>();
                    foreach (var fieldId in groupEntry.FieldIds)
                    {
                        _fieldToTableMapping[fieldId] = groupTableEntryViewModel;
                        entries[fieldId] = _metadata.Fields.GetFieldValueEntriesForDisplay(fieldId, false);
                    }
                    groupTableEntryViewModel.SyncData(entries);
                    TemplateFields.Add(groupTableEntryViewModel);
                }
            }
        }

        private void ResetSupplementaryFields()
        {
            SupplementalFields.Clear();
            if (!Initialized || (_metadata.Fields.SupplementalFields == null))
            {
                return;
            }
            foreach (var field in _metadata.Fields.SupplementalFields)
            {
                // Fields that already belong to the template are skipped so they are not listed
                // twice.
                if (_metadata.Fields.TemplateFields == null || !_metadata.Fields.TemplateFields.Contains(field))
                {
                    SupplementalFields.Add(CreateFromField(field, false));
                }
            }
        }

        public string DatePickerTitle
        {
            get { return Strings.UI_SET_DATE; }
        }

        public string TimePickerTitle
        {
            get { return Strings.UI_SET_TIME; }
        }

        public string PickerCancelText
        {
            get { return Strings.UI_CANCEL; }
        }

        /// <summary>
        /// The factory returns whatever DatePickerAction holds when it is called, so the view can
        /// assign the picker after the field view models have been built.
        /// </summary>
        private Action<DateTime, Action<DateTime>> DatePicker()
        {
            return DatePickerAction;
        }

        private Action<TimeSpan, Action<TimeSpan>> TimePicker()
        {
            return TimePickerAction;
        }

        public Action<DateTime, Action<DateTime>> DatePickerAction { get; set; }
        public Action<TimeSpan, Action<TimeSpan>> TimePickerAction { get; set; }

        /// <summary>
        /// Template fields are also marked required when the template requires them. Supplemental
        /// entries pass false and skip that lookup.
        /// </summary>
        private FieldEntryViewModel CreateFromField(FieldInfo field, bool templateField = true)
        {
            var geoId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().GeoFieldId;
            var templateRequired = false;
            if (templateField)
                templateRequired = _metadata.Fields.TemplateFields.FieldIDsRequiredForThisTemplate.Contains(field.ID);
            var model = new FieldEntryViewModel
            {
                IsImportEdoc = _metadata.Fields.IsImportEdoc,
                IsNewDocument = _metadata.Fields.IsNewDocument,
                CanReadField = field.CanReadField,
                CanWriteField = _metadata.CanEdit && (!_metadata.Fields.DisableGeoEditing || field.ID != geoId ) && field.CanWriteField,
                CanWriteOnceField = _metadata.CanEdit && (!_metadata.Fields.DisableGeoEditing || field.ID != geoId ) && field.CanWriteOnceField,
                Constraint = field.Constraint,
                ConstraintErrorMsg = field.ConstraintErrorMsg,
                Id = field.ID,
                Name = field.DisplayName,
                ListValues = field.ListValues,
                ListValuesCapped = field.ListValuesCapped,
                Type = field.Type,
                MultiValued = field.MultiValued,
                Required = field.Required || templateRequired,
                Width = field.Width,
                SetValueAction = SetValueAsync,
                FocusAction = (FieldValueViewModel focusedModel) => { HighlightedFieldValueViewModel = focusedModel; },
                TimePickerFactory = TimePicker,
                DatePickerFactory = DatePicker,
                FindNextEntry = FindNextEntry,
                FindPerviousEntry = FindPerviousEntry,
                ScrollToFieldAction = (FieldEntryViewModel entry, int vid) =>
                {
                    // The entry's current index is resolved in the list chosen at creation time,
                    // then passed to the public ScrollToFieldAction with true.
                    int idx = 0;
                    if (templateField)
                    {
                        idx = TemplateFields.IndexOf(entry);
                    }
                    else
                    {
                        idx = SupplementalFields.IndexOf(entry);
                    }
                    ScrollToFieldAction(templateField, idx, vid, true);
                }
            };
            // Passes both the values formatted by the field manager and the raw display values.
            model.LoadFieldValues(FormatFieldValues(field.ID), _metadata.Fields.GetFieldValueForDisplay(field.ID));
            return model;
        }

        /// <summary>
        /// Moves in display order: forward through TemplateFields (a table contributes its first
        /// cell, and tables without one are skipped), then to the first supplemental field. An
        /// entry found in neither list gives null.
        /// </summary>
        private FieldEntryViewModel FindNextEntry(IFieldEntryViewModel currentEntry)
        {
            var findInSupplemental = false;
            
            if (TemplateFields.Contains(currentEntry))
            {
                findInSupplemental = true;
                var position = TemplateFields.GetPosition(currentEntry);
                while ((++position) < TemplateFields.Count)
                {
                    var found = TemplateFields[position];
                    if (found is FieldEntryViewModel)
                    {
                        return found as FieldEntryViewModel;
                    }
                    else if (found is GroupTableViewModel)
                    {
                        var newEntry = (found as GroupTableViewModel).FindFirstEntry();
                        if (newEntry != null)
                        {
                            return newEntry;
                        }
                    }
                }
            }

            if (findInSupplemental || SupplementalFields.Contains(currentEntry))
            {
                // Coming from the template list, the search starts before index 0, so the first
                // supplemental field is returned.
                var position = (findInSupplemental) ? -1 : SupplementalFields.GetPosition(currentEntry);
                position++;
                if (position < SupplementalFields.Count)
                {
                    return SupplementalFields[position];
                }
            }

            return null;
        }

        /// <summary>
        /// The mirror of FindNextEntry: back through the supplemental list, then from the end of
        /// TemplateFields, where a table contributes its last cell.
        /// </summary>
        private FieldEntryViewModel FindPerviousEntry(IFieldEntryViewModel currentEntry)
        {
            var findInTemplate = false;

            if (SupplementalFields.Contains(currentEntry))
            {
                findInTemplate = true;
                var position = SupplementalFields.GetPosition(currentEntry);
                position--;
                if (position >= 0)
                {
                    return SupplementalFields[position];
                }
            }

			if (findInTemplate || TemplateFields.Contains(currentEntry))
			{
				// Coming from the supplemental list, the search starts at Count, so the first
				// --position reaches the last template item.
				var position = (findInTemplate) ? TemplateFields.Count : TemplateFields.GetPosition(currentEntry);
				while ((--position) >= 0)
				{
					var found = TemplateFields[position];
					if (found is FieldEntryViewModel)
					{
						return found as FieldEntryViewModel;
                    }
                    else if (found is GroupTableViewModel)
                    {
                        var newEntry = (found as GroupTableViewModel).FindLastEntry();
                        if (newEntry != null)
                        {
                            return newEntry;
                        }
                    }
				}
			}

            return null;
        }

        /// <summary>
        /// This overload is used by plain entries, with no row number. NeedSave is raised only
        /// after the write has completed, so the save state reflects the new value.
        /// </summary>
        private async void SetValueAsync(int id, int index, string value, bool removed)
        {
            if (_metadata != null)
            {
                await _metadata.SetFieldValueAsync(id, index, value, null, removed);
                RaisePropertyChanged(() => NeedSave);
            }
        }

        /// <summary>
        /// This overload is used by table cells, carrying the row number and the ifInitialize flag
        /// through to the Metadata.
        /// </summary>
        private async void SetValueAsync(int id, int index, string value, int rowNumber, bool removed, bool ifInitialize=false)
        {
            if (_metadata != null)
            {
                await _metadata.SetFieldValueAsync(id, index, value, rowNumber, removed, ifInitialize);
                RaisePropertyChanged(() => NeedSave);
            }
        }

        private async void NewRowAddedAsync(int groupId, int rowNumber)
        {
            var rules = _metadata?.Fields?.TemplateFields?.Rules;
            // Form logic is reloaded for a new row only if some rule is keyed on a field in that
            // group's table. With a rule on field 8 and field 8 in group 3, adding row 2 to group
            // 3 calls ReloadFormLogicValuesAsync(2, 3).
            if (rules != null && (rules.Keys.Any(fieldId => _fieldToTableMapping.ContainsKey(fieldId) && _fieldToTableMapping[fieldId].GroupId == groupId)))
            {
                await _metadata.Fields.ReloadFormLogicValuesAsync(rowNumber, groupId);
            }
        }

        private List<string> FormatFieldValues(int fieldId)
        {
            var field = Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldInfo(fieldId);
            // Each display value is formatted by the FieldInfo that the field manager holds for
            // this id.
            return _metadata.Fields.GetFieldValueForDisplay(fieldId).Select(field.FormatValue).ToList();
        }

        #endregion

        #region Messenger Handlers

        public void HandleVersionNumberMessage(VersionNumberMessage message)
        {
            // Messages for other documents are ignored. Setting VersionNum above 0 makes
            // IsReadonly true, and the refetch then reaches the lists through Refreshed.
            if (EntryId == message.DocumentId)
            {
                _metadata.VersionNum = message.VersionNum;
                _metadata.UpdateEntryMetadata(MetadataFlags.FETCH_FIELDS | 
                                              MetadataFlags.FETCH_TAGS |
                                              MetadataFlags.FETCH_LINKS |
                                              MetadataFlags.FETCH_PROPERTIES |
                                              MetadataFlags.FETCH_DIGITALSIGNATURE);
            }
        }
        #endregion
    }
}
