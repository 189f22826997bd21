/*
 * Backs a web-page-rendered metadata editor: it loads a document's field metadata, or that of the
 * active new document, mirrors it into the page through JavaScript controller calls, and writes
 * edits from native pickers and dialogs back into the shared metadata object. Prepare stores the
 * request, and Initialize then runs OldInit, which resolves the metadata, registers it in the
 * metadata cache, hooks its Refreshed event and subscribes to messenger messages. From then on,
 * refresh events, picker results and add/remove or template choices all end in a Sync or Js call
 * that pushes the new state to the page. Closing and saving branch on whether the metadata has an
 * Entry: with an Entry, edits are discarded by unlocking and refetching fields; without one, a
 * field snapshot is reverted or discarded instead.
 */
using Obnevio.Mobile.Core.Model;
using MvvmCross.Commands;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Network.Metadata;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
    /// <summary>
    /// The attribute names the local web page and its controller; every Js method below calls
    /// methods on that controller.
    /// </summary>
    [UseLocalWebPage("Metadata", "MetadataCtrl")]
    public class MetadataViewModel : WebViewModel, IMvxViewModel<MetadataViewModelRequestParameter>
    {
        /// <summary>
        /// Raised by ShowDatePicker and ShowTimePicker so the platform view can show its own
        /// picker; the args carry the field id, the value index and the stored value.
        /// </summary>
        public event EventHandler<PickerClickEventArgs> DatePickerClick;
        public event EventHandler<PickerClickEventArgs> TimePickerClick;
        /// <summary>
        /// WebViewRefresh and WebViewEnable are raised only through RefreshWebView and
        /// EnableWebView; KeyboardDismiss only through DismissKeyboard.
        /// </summary>
        public event EventHandler WebViewRefresh;
        public event EventHandler WebViewEnable;
        public event Action KeyboardDismiss;

        /// <summary>
        /// Set only when the request has a positive EntryId; stays null when editing the active new
        /// document.
        /// </summary>
        private Model.BusinessLayer.Entry _entry;
        /// <summary>
        /// The metadata shared with other modules through the metadata cache; null if OldInit found
        /// neither an entry nor an active new document.
        /// </summary>
        private Model.BusinessLayer.Metadata.Metadata _metadata;
        /// <summary>
        /// Tokens returned by the messenger subscriptions in OldInit and passed back to Unsubscribe
        /// in Dispose.
        /// </summary>
        private MvxSubscriptionToken _addRemoveFieldsMessageToken;
        private MvxSubscriptionToken _chooseTemplatesMessageToken;
        private readonly IDateTimeUtil _dateTimeUtil;

        /// <summary>
        /// Evaluates to 0 when no entry was loaded, which is the id passed on to the iOS
        /// add/remove-fields and template picker pages.
        /// </summary>
        public int EntryId => _entry?.Entity.EntryID ?? 0;

        public MetadataViewModel(IMvxNavigationService navigationService = null) 
            : base (navigationService)
        {
            // The date/time utility formats stored date, time and date-time values for display in
            // FormatFieldValue and FormatFieldValues.
            _dateTimeUtil = Mvx.IoCProvider.Resolve<IDateTimeUtil>();
        }

        private MetadataViewModelRequestParameter _metadataViewModelRequestParameter;

        /// <summary>
        /// Only stores the request; the work happens in Initialize, after the base initialization.
        /// </summary>
        public void Prepare(MetadataViewModelRequestParameter parameter)
        {
            _metadataViewModelRequestParameter = parameter;
        }

        public async override Task Initialize()
        {
            await base.Initialize();
            // Runs after base.Initialize has finished, so the parameter stored by Prepare is
            // available.
            OldInit(_metadataViewModelRequestParameter);
        }

        /// <summary>
        /// Resolves the metadata in priority order: for a positive EntryId, the entry comes from
        /// the offline or online manager and its metadata from the document cache if that entry is
        /// cached, otherwise from a fresh Metadata fetch. With no positive EntryId, the active new
        /// document's metadata is used. If neither source applies, the method returns early,
        /// leaving _metadata null and nothing subscribed.
        /// </summary>
        public void OldInit(MetadataViewModelRequestParameter p)
        {
            // The fetch flags request fields, tags, links, properties, digital signature and
            // checkout details all at once.
            if (p.EntryId > 0)
            {
                // Retrieve metadata for document
                _entry = p.OfflineMode
                    ? Mvx.IoCProvider.Resolve<IOfflineManager>().GetEntry(p.RepositoryId, p.EntryId)
                    : Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(p.EntryId);

                // Populate metadata from cache if present; get from _entry otherwise
                _metadata = Mvx.IoCProvider.Resolve<IDocumentManager>().DocumentCache.ContainsKey(p.EntryId)
                    ? Mvx.IoCProvider.Resolve<IDocumentManager>().DocumentCache[p.EntryId].Metadata
                    : new Model.BusinessLayer.Metadata.Metadata(_entry, MetadataFlags.FETCH_FIELDS | MetadataFlags.FETCH_TAGS | MetadataFlags.FETCH_LINKS | MetadataFlags.FETCH_PROPERTIES | MetadataFlags.FETCH_DIGITALSIGNATURE | MetadataFlags.FETCH_CHECKOUTDETAIL);
            }
            else if (Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument != null)
            {
                // Only this branch can leave _entry null while _metadata is set. The later Js
                // payloads treat a null _entry as not offline.
                _metadata = Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.Metadata;
            }

            // No metadata to edit: no event hookup, caching or messenger subscription takes place.
            if (_metadata == null)
            {
                return;
            }

            // Cleared on each open so rule errors are reported again for this view.
            _metadata.HideRulesError = false;
            if (_metadata.HasError)
            {
                // A failed load shows the error and leaves the view when the dialog closes. The
                // early return keeps a broken metadata object out of the cache and unsubscribed.
                ShowError(_metadata.Error, (result) => base.Back());
                return;
            }

            // Later fetches, saves and rule evaluations reach the page through MetadataRefreshed;
            // Dispose detaches this handler.
            _metadata.Refreshed += MetadataRefreshed;

            // When fields are already loaded (for example, from the document cache), the page is
            // filled now instead of waiting for a Refreshed event.
            if (Initialized)
            {
                SyncAllFields();
            }

            /* Cache metadata for other modules */
            var cache = Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache;
            // Replaces an existing entry for this id or adds a new one. For a new document the key
            // is the request's EntryId, which in that branch is zero or negative.
            if (cache.ContainsKey(p.EntryId))
            {
                cache[p.EntryId] = _metadata;
            }
            else
            {
                cache.TryAdd(p.EntryId, _metadata);
            }

            // Each message type calls back into the handlers below; the tokens must be kept for
            // Dispose to unsubscribe.
            _addRemoveFieldsMessageToken = Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<AddRemoveFieldsMessage>(AddRemoveFieldsMessageReceived);
            _chooseTemplatesMessageToken = Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<ChooseTemplatesMessage>(ChooseTemplatesMessageReceived);
        }

        /// <summary>
        /// Handles add/remove-field results published through the messenger. It notifies bindings
        /// of IsChanged and redraws only the supplemental field list when something changed.
        /// </summary>
        private void AddRemoveFieldsMessageReceived(AddRemoveFieldsMessage obj)
        {
            RaisePropertyChanged(() => IsChanged);
            if (IsChanged)
            {
                SyncSupplementalFields();
            }
        }

        /// <summary>
        /// Applies a template picked elsewhere. On failure it shows the error and tells the page to
        /// drop its pending template change; success reaches the page through the Refreshed event.
        /// </summary>
        private void ChooseTemplatesMessageReceived(ChooseTemplatesMessage obj)
        {
            _metadata.Fields.ChangeTemplate(obj.SelectedEntryId, (e) =>
            {
                ShowError(e);
                JsCancelChooseTemplate();
            });
        }

        #region ViewModel properties

        public string Title => Strings.UI_FIELDS;

        public string DatePickerTitle => Strings.UI_SET_DATE;

        public string TimePickerTitle => Strings.UI_SET_TIME;

        public string PickerCancelText => Strings.UI_CANCEL;

        /// <summary>
        /// Each read of these command properties builds a new MvxCommand around the named method.
        /// </summary>
        public ICommand SaveCommand => new MvxCommand(SaveMetadata);

        public ICommand SaveAfterValidationCommand => new MvxCommand(SaveMetadataAfterValidation);


        public ICommand ShowAddRemoveFieldsCommand => new MvxCommand(ShowAddRemoveFields);

        public ICommand ShowChooseTemplateCommand => new MvxCommand(ShowChooseTemplate);

        /// <summary>
        /// Guards against the command running before the fields are loaded, because SyncAllFields
        /// needs _metadata.Fields.
        /// </summary>
        public ICommand SyncAllFieldsCommand => new MvxCommand(() =>
        {
            if (Initialized)
            {
                SyncAllFields();
            }
        });

        #endregion ViewModel Properties
        /// <summary>
        /// With no Entry, changes are measured against the field snapshot; with an Entry, the
        /// metadata's own Changed flag decides.
        /// </summary>
        public override bool HasUnSavedData => 
            _metadata.Entry == null ? _metadata.Fields.ChangedSinceSnapshot : IsChanged;

        /// <summary>
        /// Returns true when the view may close. An unchanged editor closes at once. Otherwise the
        /// user confirms discarding: cancelling keeps the view open, and confirming discards edits
        /// before returning true.
        /// </summary>
        public override async Task<bool> ConfirmToCloseAsync()
        {
            if (!HasUnSavedData)
            {
                return true;
            }

            var msgDialogResult = await DialogViewPresenter.ShowDialogAsync<MessageDialogResult>(
                    new MessageDialogViewModel
                    {
                        Title = Strings.UI_METADATA_CANCEL_TITLE,
                        Message = Strings.MSG_METADATA_CANCEL
                    });

            if (msgDialogResult.IsCanceled)
            {
                return false;
            }

            // Discarding differs by mode: snapshot mode restores the snapshot and redraws the
            // page. Entry mode unlocks the entry and refetches fields, so the in-memory edits are
            // replaced by the stored values.
            if (_metadata.Entry == null)
            {
                _metadata.Fields.RevertToSnapshot();
                SyncAllFields();
            }
            else
            {
                _entry.UnLockEntry();
                _metadata.UpdateEntryMetadata(MetadataFlags.FETCH_FIELDS);
            }

            return true;
        }

        /// <summary>
        /// Hardware/navigation back: if there are unsaved changes, it asks for confirmation through
        /// ShowCancelError. Otherwise it only tells the page it will close, and in snapshot mode
        /// drops the snapshot so the current field values are kept.
        /// </summary>
        public override void Back()
        {
            if (_metadata.Entry == null)
            {
                if (_metadata.Fields.ChangedSinceSnapshot)
                {
                    ShowCancelError();
                }
                else
                {
                    JsWillClose();
                    _metadata.Fields.DiscardSnapshot();
                }
            }
            else
            {
                if(IsChanged)
                {
                    ShowCancelError();
                }
                else
                {
                    JsWillClose();
                }
            }
        }

        /// <summary>
        /// Leaves the view directly unless an entry has unsaved changes. Unlike Back, it does not
        /// consult the snapshot when there is no Entry.
        /// </summary>
        public void DoBack()
        {
            if (_metadata.Entry != null && IsChanged)
            {
                ShowCancelError();
            }
            else
            {
                base.Back();
            }
        }

        /// <summary>
        /// Unsubscribes both messenger tokens and detaches the Refreshed handler so the shared
        /// metadata object no longer calls into this disposed view model.
        /// </summary>
        public override void Dispose() 
        {
            Messenger.Unsubscribe<AddRemoveFieldsMessage>(_addRemoveFieldsMessageToken);
            Messenger.Unsubscribe<ChooseTemplatesMessage>(_chooseTemplatesMessageToken);
            if (_metadata != null)
            {
                _metadata.Refreshed -= MetadataRefreshed;
            }
            base.Dispose();
        }

        #region WebView/Ui related
        /// <summary>
        /// Callback form of the discard confirmation used by Back and DoBack. Cancelling runs
        /// cancelAction if one is given. Confirming discards edits as ConfirmToCloseAsync does,
        /// then runs closeAction, or closes the view when none was given.
        /// </summary>
        private void ShowCancelError(Action closeAction = null, Action cancelAction = null)
        {
            DialogViewPresenter.ShowDialog(new MessageDialogViewModel
            {
                Title = Strings.UI_METADATA_CANCEL_TITLE,
                Message = Strings.MSG_METADATA_CANCEL
            }, (result) =>
            {
                if (result.IsCanceled)
                {
                    cancelAction?.Invoke();
                    return;
                }

                if (_metadata.Entry == null)
                {
                    _metadata.Fields.RevertToSnapshot();
                    SyncAllFields();
                }
                else
                {
                    _entry.UnLockEntry();
                    _metadata.UpdateEntryMetadata(MetadataFlags.FETCH_FIELDS);
                }
                if (closeAction == null)
                {
                    OnCloseView(false,false);
                }
                else
                {
                    closeAction();
                }
            });
        }

        /// <summary>
        /// Returns null when indexId falls outside the stored values. For example, with two values,
        /// indexes 0 and 1 return a value, and -1 or 2 return null.
        /// </summary>
        public string GetFieldValue(int fieldId, int indexId)
        {
            var values = _metadata.Fields.GetFieldValue(fieldId);
            if (indexId < 0 || indexId > values.Count -1)
            {
                return null;
            }
            return values[indexId];
        }

        /// <summary>
        /// Shows a list of allowed values for a field. If the list is capped or not loaded yet, it
        /// starts a fetch whose callback re-enters this method, so the checks run again on the
        /// updated field info.
        /// </summary>
        public void ShowListPicker(int fieldId, int indexId)
        {
            var fieldInfo = Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldInfo(fieldId);
            if (fieldInfo.ListValuesCapped || fieldInfo.ListValues == null)
            {
                // Older servers get the full field definition for this single field; newer ones
                // use the field-list call, and only if the add-on allows it. If it does not,
                // nothing is shown.
                if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1000AndUp)
                {
                    Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldDefinitions(
                        new List<int> { fieldId }, () => ShowListPicker(fieldId, indexId));
                    return;
                }

                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonCanRetrieveFieldList)
                {
                    Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldList(fieldId, () => ShowListPicker(fieldId, indexId));
                }
                return;
            }

            var viewModel = new TextListPickerDialogViewModel
            {
                Items = fieldInfo.ListValues.Select(t => new ListPickerDialogItem {ItemText = t}).ToList(),
                Title = fieldInfo.DisplayName
            };

            // Stores the choice in the metadata first, then sends the display-formatted value to
            // the page.
            DialogViewPresenter.ShowDialog(viewModel, async (result) =>
            {
                if (result.IsCanceled)
                {
                    return;
                }
                await SetValueAsync(fieldId, indexId, result.SelectedItem.ItemText);
                UpdateValue(fieldId, indexId, result.SelectedItem.ItemText);
            });
        }

        /// <summary>
        /// The passed value is replaced by the stored value at that index, so the event always
        /// carries the model's current value (null if the index is out of range).
        /// </summary>
        public void ShowDatePicker(int fieldId, int indexId, string value)
        {
            value = GetFieldValue(fieldId, indexId);
            OnDatePickerClick(fieldId, indexId, value);
        }

        public void ShowTimePicker(int fieldId, int indexId, string value)
        {
            value = GetFieldValue(fieldId, indexId);
            OnTimePickerClick(fieldId, indexId, value);
        }

        /// <summary>
        /// Dialog variant of the date picker. A stored value that does not parse, including null,
        /// starts the picker at the current date and time.
        /// </summary>
        public void ShowDatePickerDialog(int fieldId, int indexId, string value)
        {
            value = GetFieldValue(fieldId, indexId);
            var dateTime = System.DateTime.TryParse(value, out var parsedDateTime)
                ? parsedDateTime
                : System.DateTime.Now;
            DialogViewPresenter.ShowDialog(new DateTimePickerDialogViewModel
            {
                Title = DatePickerTitle,
                Date = dateTime.Date,
                Time = dateTime.TimeOfDay,
                OKText = Strings.UI_SET,
                DateTimeType = DateTimePickerType.Date
            }, async (result) =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                // The chosen date is stored in server format, while UpdateValue sends the page the
                // display-formatted form of the same string.
                var dateString = Model.BusinessLayer.Metadata.Fields.FormatServerDate(result.Date);
                await SetValueAsync(fieldId, indexId, dateString);
                UpdateValue(fieldId, indexId, dateString);
            });
        }

        /// <summary>
        /// Same flow as ShowDatePickerDialog, but stores only the chosen time, in server time
        /// format.
        /// </summary>
        public void ShowTimePickerDialog(int fieldId, int indexId, string value)
        {
            value = GetFieldValue(fieldId, indexId);
            var dateTime = System.DateTime.TryParse(value, out var parsedDateTime)
                ? parsedDateTime
                : System.DateTime.Now;

            DialogViewPresenter.ShowDialog(new DateTimePickerDialogViewModel
            {
                Title = TimePickerTitle,
                Date = dateTime.Date,
                Time = dateTime.TimeOfDay,
                OKText = Strings.UI_SET,
                DateTimeType = DateTimePickerType.Time
            }, async (result) =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                var timeString = Model.BusinessLayer.Metadata.Fields.FormatServerTime(result.Time);
                await SetValueAsync(fieldId, indexId, timeString);
                UpdateValue(fieldId, indexId, timeString);
            });
        }

        /// <summary>
        /// Works out the picker's starting date and time from the stored value in three tiers:
        /// empty, or starting with "%", uses today and now; a fully parseable value uses its own
        /// date and time; otherwise the value is split at 'T' and each part is parsed on its own,
        /// with today or now filling any part that fails.
        /// </summary>
        public void ShowDateTimePicker(int fieldId, int indexId, string value)
        {
            value = GetFieldValue(fieldId, indexId);
            System.DateTime date;
            System.TimeSpan time;
            if (string.IsNullOrEmpty(value) || value.StartsWith("%"))
            {
                date = System.DateTime.Today;
                time = System.DateTime.Now.TimeOfDay;
            }
            else if (System.DateTime.TryParse(value, out var dateTime))
            {
                date = dateTime.Date;
                time = dateTime.TimeOfDay;
            }
            else
            {
                // If there is no 'T', parts has one element, so the time falls back to now and
                // only the date part is tried.
                var parts = value.Split('T');
                date = System.DateTime.TryParse(parts[0], out var parsedDate)
                    ? parsedDate
                    : System.DateTime.Today;
                time = parts.Length > 1 && System.TimeSpan.TryParse(parts[1], out var parsedTime)
                    ? parsedTime
                    : System.DateTime.Now.TimeOfDay;
            }

            // The dialog presenter is resolved from the container here rather than taken from
            // DialogViewPresenter; the DateTimeType is left at its default.
            Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(new DateTimePickerDialogViewModel
            {
                Title = Strings.UI_SET_DATETIME,
                Date = date,
                Time = time,
                OKText = Strings.UI_SET,
            }, async (result) =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                // The stored value joins the server-formatted date and time with a 'T', the same
                // shape that FormatValueIfNecessary later turns into a space-separated display
                // string.
                var dateTimeString = Model.BusinessLayer.Metadata.Fields.FormatServerDate(result.Date) +
                    "T" + Model.BusinessLayer.Metadata.Fields.FormatServerTime(result.Time);

                await SetValueAsync(fieldId, indexId, dateTimeString);
                UpdateValue(fieldId, indexId, dateTimeString);
            });
        }

        /// <summary>
        /// Raises KeyboardDismiss so the platform view can hide the keyboard.
        /// </summary>
        public void DismissKeyboard()
        {
            OnKeyboardDismiss();
        }
  
        private void OnDatePickerClick(int fieldId, int indexId, string value)
        {
            DatePickerClick?.Invoke(this, new PickerClickEventArgs(fieldId, indexId, value));
        }

        private void OnTimePickerClick(int fieldId, int indexId, string value)
        {
            TimePickerClick?.Invoke(this, new PickerClickEventArgs(fieldId, indexId, value));
        }

        private void OnWebViewRefresh()
        {
            WebViewRefresh?.Invoke(this, new EventArgs());
        }

        private void OnWebViewEnable()
        {
            WebViewEnable?.Invoke(this, new EventArgs());
        }

        private void OnKeyboardDismiss()
        {
            KeyboardDismiss?.Invoke();
        }
        #endregion WebView/Ui related

        #region UI Controller interaction with view model

        /// <summary>
        /// Handles every Refreshed event from the metadata. An error leaves the view. Event args of
        /// any other type are ignored. Otherwise it updates the bindings and picks a full redraw or
        /// a dynamic-field partial update.
        /// </summary>
        private void MetadataRefreshed(object sender, EventArgs e)
        {
            if (_metadata.HasError)
            {
                ShowError(_metadata.Error, (result) => base.Back());
                return;
            }

            if (!(e is MetadataUpdateEventArgs args))
            {
                return;
            }
            // Initialized may have become true with this refresh, and a save or rule evaluation
            // may have changed IsChanged.
            RaisePropertyChanged(() => Initialized);
            RaisePropertyChanged(() => IsChanged);
            switch (args.UpdateType)
            {
                case MetadataUpdateEventArgs.MetadataUpdateType.Fields:
                    SyncAllFields();
                    break;
                // Only the template fields named in the dynamic values are resent. Every other
                // update type, including Fields, redraws everything.
                case MetadataUpdateEventArgs.MetadataUpdateType.DynamicFields:
                    SyncDynamicFields(args.DynamicFieldValues);
                    break;
                default:
                    SyncAllFields();
                    break;
            }
        }
        #endregion UI Controller Interaction with View Model

        #region Metadata methods

        /// <summary>
        /// True once the metadata has a Fields collection; every Sync method returns early until
        /// then.
        /// </summary>
        public bool Initialized => _metadata != null && _metadata.Fields != null;

        public bool IsChanged => _metadata.Changed;

        /// <summary>
        /// Awaits the metadata update before notifying IsChanged, so bindings see the state after
        /// the value was set; isRemoved is passed straight through.
        /// </summary>
        public async Task SetValueAsync(int fieldId, int indexId, string value, bool isRemoved = false)
        {
            await _metadata.SetFieldValueAsync(fieldId, indexId, value, isRemoved: isRemoved);
            RaisePropertyChanged(() => IsChanged);
        }

        #endregion

        #region WebView interaction

        /// <summary>
        /// Sends one formatted value to the page; the stored value is not changed by this.
        /// </summary>
        public void UpdateValue(int fieldId, int indexId, string value)
        {
            JsUpdateValue(new JsonValue
            {
                fieldId=fieldId,
                indexId=indexId,
                value = FormatFieldValue(fieldId, value)
            });
        }

        /// <summary>
        /// Clears the page to the same empty, no-template state that SyncAllFields sends when no
        /// template is assigned.
        /// </summary>
        public void ResetUi()
        {
            var allFields = new AllFields
            {
                templateFields = new List<JsonField>(),
                supplementalFields = new List<JsonField>(),
                templateId = 0,
                templateName = Strings.UI_NO_TEMPLATE_ASSIGNED,
                templateColor = 0xFFFFFF
            };
            JsResetAllFields(allFields);
        }

        public void RefreshWebView()
        {
            OnWebViewRefresh();
        }

        public void EnableWebView()
        {
            OnWebViewEnable();
        }

        /// <summary>
        /// Fields can be added or removed only on an editable, non-read-only session and when the
        /// metadata's VersionNum is 0.
        /// </summary>
        public bool CanAddRemoveFields =>
            Initialized && _metadata.CanEdit && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsReadOnly
                                             && _metadata.VersionNum == 0;

        /// <summary>
        /// On iOS it opens a separate page, whose result comes back through AddRemoveFieldsMessage.
        /// Elsewhere a dialog returns the lists directly. Additions are applied before removals,
        /// and an empty result changes nothing.
        /// </summary>
        public void ShowAddRemoveFields()
        {
            if (!CanAddRemoveFields)
            {
                return;
            }
            if (BaseApp.Platform == PlatformType.iOS)
            {
                this.NavigatePublic<AddRemoveFieldsViewModel, AddRemoveFieldsViewModelParameter>(new AddRemoveFieldsViewModelParameter
                {
                    EntryId = EntryId
                });
            }
            else
            {
                DialogViewPresenter.ShowDialog(new AddRemoveFieldsDialogViewModel(_metadata.Fields), (result) =>
                {
                    if (result.IsCanceled)
                    {
                        return;
                    }

                    if (result.AddFields.Count <= 0 && result.RemoveFields.Count <= 0)
                    {
                        return;
                    }

                    foreach (var f in result.AddFields)
                    {
                        _metadata.AddIndependentField(f);
                    }

                    foreach (var f in result.RemoveFields)
                    {
                        _metadata.RemoveIndependentField(f);
                    }

                    RaisePropertyChanged(() => IsChanged);
                    if (IsChanged)
                    {
                        SyncSupplementalFields();
                    }
                });
            }
        }

        /// <summary>
        /// Rebuilds the whole page payload from the metadata. The decimal separator is sent first
        /// so the page's constraint checks use the current culture before any field values arrive.
        /// </summary>
        public void SyncAllFields()
        {
            if (!Initialized)
            {
                return;
            }

            JsSetDecimalSeparator();
            var geoId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().GeoFieldId;

            var allFields = new AllFields
            {
                templateFields = new List<JsonField>(),
                supplementalFields = new List<JsonField>()
            };

            allFields.entryRightsWriteFields = _metadata.Fields.EntryRightsWriteFields;
            allFields.entryRightsWriteFieldsOnce = _metadata.Fields.EntryRightsWriteFieldsOnce;
            allFields.allowTemplateChange = _metadata.Fields.AllowTemplateChange;

            // A template counts as assigned only with a positive ID; otherwise the page gets the
            // no-template name and white as the color.
            if (_metadata.Fields.TemplateFields != null && _metadata.Fields.TemplateFields.ID > 0)
            {
                allFields.templateId = _metadata.Fields.TemplateFields.ID;
                allFields.templateName = _metadata.Fields.TemplateFields.Name;
                // The stored template color is byte-swapped before it goes to the page; see
                // ConvertBgrToRgbColor.
                allFields.templateColor = ConvertBgrToRgbColor(_metadata.Fields.TemplateFields.TemplateColor);
                allFields.templateFields.AddRange(_metadata.Fields.TemplateFields.Select(x => new JsonField
                {
                    canReadField = x.CanReadField,
                    canWriteField = (_entry == null || !_entry.Entity.IsOffline) && (!_metadata.Fields.DisableGeoEditing || x.ID != geoId) && x.CanWriteField,
                    canWriteOnceField = (_entry == null || !_entry.Entity.IsOffline) && (!_metadata.Fields.DisableGeoEditing || x.ID != geoId) && x.CanWriteOnceField,
                    constraint = x.Constraint,
                    constraintErrorMsg = x.ConstraintErrorMsg,
                    id = x.ID,
                    name = x.Name,
                    displayname = x.DisplayName,
                    listValues = x.ListValues,
                    type = x.Type,
                    multiValued = x.MultiValued,
                    required = x.Required || _metadata.Fields.TemplateFields.FieldIDsRequiredForThisTemplate?.Contains(x.ID) == true,
                    width = x.Width,
                    values = FormatFieldValues(x.ID)
                }));
            }
            else
            {
                allFields.templateId = 0;
                allFields.templateName = Strings.UI_NO_TEMPLATE_ASSIGNED;
                allFields.templateColor = 0xFFFFFF;
            }

            if (_metadata.Fields.SupplementalFields != null)
            {
                allFields.supplementalFields.AddRange(_metadata.Fields.SupplementalFields.Select(x => new JsonField
                {
                    canReadField = (_entry == null || !_entry.Entity.IsOffline) && x.CanReadField,
                    canWriteField = (_entry == null || !_entry.Entity.IsOffline) && x.CanWriteField,
                    canWriteOnceField = x.CanWriteOnceField,
                    constraint = x.Constraint,
                    constraintErrorMsg = x.ConstraintErrorMsg,
                    id = x.ID,
                    name = x.Name,
                    displayname = x.DisplayName,
                    listValues = x.ListValues,
                    type = x.Type,
                    multiValued = x.MultiValued,
                    required = x.Required,
                    width = x.Width,
                    values = FormatFieldValues(x.ID)
                }));
            }
            JsRefreshAllFields(allFields);
        }

        /// <summary>
        /// Sends only the template fields whose IDs appear in the dynamic values, with their list
        /// values taken from that dictionary instead of the field definition. Nothing is sent when
        /// the template has no rules.
        /// </summary>
        private void SyncDynamicFields(Dictionary<int, List<string>> dynamicFields)
        {
            if (!Initialized)
            {
                return;
            }

            if (_metadata.Fields.TemplateFields?.Rules == null || _metadata.Fields.TemplateFields.Rules.Count <= 0)
            {
                return;
            }

            var fieldsToUpdate = _metadata.Fields.TemplateFields.Where(x => dynamicFields.ContainsKey(x.ID));
            JsRefreshPartialFields(fieldsToUpdate.Select(x => new JsonField
            {
                canReadField = x.CanReadField,
                canWriteField = x.CanWriteField,
                canWriteOnceField = x.CanWriteOnceField,
                constraint = x.Constraint,
                constraintErrorMsg = x.ConstraintErrorMsg,
                id = x.ID,
                name = x.Name,
                displayname = x.DisplayName,
                listValues = dynamicFields[x.ID],
                type = x.Type,
                multiValued = x.MultiValued,
                required = x.Required || _metadata.Fields.TemplateFields.FieldIDsRequiredForThisTemplate?.Contains(x.ID) == true,
                width = x.Width,
                values = FormatFieldValues(x.ID)
            }).ToList());
        }

        /// <summary>
        /// Redraws only the supplemental list after fields are added or removed. A null collection
        /// sends an empty list so the page clears what it showed.
        /// </summary>
        private void SyncSupplementalFields()
        {
            if (!Initialized)
            {
                return;
            }

            if (_metadata.Fields.SupplementalFields == null)
            {
                JsRefreshSupplementalFields(new List<JsonField>());
                return;
            }

            JsRefreshSupplementalFields(_metadata.Fields.SupplementalFields.Select(x => new JsonField
            {
                canReadField = x.CanReadField,
                canWriteField = x.CanWriteField,
                canWriteOnceField = x.CanWriteOnceField,
                constraint = x.Constraint,
                constraintErrorMsg = x.ConstraintErrorMsg,
                id = x.ID,
                name = x.Name,
                displayname = x.DisplayName,
                listValues = x.ListValues,
                type = x.Type,
                multiValued = x.MultiValued,
                required = x.Required,
                width = x.Width,
                values = FormatFieldValues(x.ID)
            }).ToList());
        }

        /// <summary>
        /// Closes without saving when there is no Entry or nothing changed; in snapshot mode it
        /// first drops the snapshot so the edits are kept. Otherwise it asks the page to save.
        /// </summary>
        public void TrySave()
        {
            if (_metadata.Entry == null || !IsChanged)
            {
                if (_metadata.Entry == null)
                {
                    _metadata.Fields.DiscardSnapshot();
                }
                OnCloseView(false,false);
                return;
            }
            JsDoSave();
        }

        /// <summary>
        /// Saving starts with validation on the page; the actual save is in
        /// SaveMetadataAfterValidation.
        /// </summary>
        private void SaveMetadata()
        {
            //First validate via js
            JsValidate();
        }

        /// <summary>
        /// An unchanged editor cancels the page's save state and leaves. Otherwise it saves
        /// asynchronously: on success it unlocks the entry, refetches all sections except checkout
        /// details and goes back; on failure it only resets the page's save state.
        /// </summary>
        public void SaveMetadataAfterValidation()
        {
            if (!IsChanged)
            {
                JsCancelSave();
                base.Back();
                return;
            }

            _metadata.SaveEntryMetadataAsync(() =>
            {
                _entry.UnLockEntry((bool success) =>
                {
                    _metadata.UpdateEntryMetadata(MetadataFlags.FETCH_FIELDS | MetadataFlags.FETCH_TAGS | MetadataFlags.FETCH_LINKS | MetadataFlags.FETCH_PROPERTIES | MetadataFlags.FETCH_DIGITALSIGNATURE);
                    base.Back();
                });
            }, (error) => 
            {
                JsCancelSave();
            }, false);
        }

        /// <summary>
        /// The template can change only on an editable, writable, unversioned metadata whose fields
        /// allow it, and not while templates are still downloading.
        /// </summary>
        public bool CanChangeTemplate => _metadata.CanEdit &&
                                         !Mvx.IoCProvider.Resolve<ITemplateManager>().TemplateDownloadInProgress &&
                                         _metadata.Fields.AllowTemplateChange &&
                                         !Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsReadOnly &&
                                         _metadata.VersionNum == 0;

        /// <summary>
        /// Every path that does not apply a template calls JsCancelChooseTemplate so the page drops
        /// its pending change. On iOS, that call is made right after opening the picker page, whose
        /// choice returns through ChooseTemplatesMessage.
        /// </summary>
        public void ShowChooseTemplate()
        {
            if (!CanChangeTemplate)
            {
                JsCancelChooseTemplate();
                return;
            }

            if (BaseApp.Platform == PlatformType.iOS)
            {
                this.NavigatePublic<TemplatePickerViewModel, TemplatePickerViewModelParameter>(new TemplatePickerViewModelParameter
                {
                    EntryId = EntryId
                });
                JsCancelChooseTemplate();
            }
            else
            {
                var viewModel = new TemplatePickerDialogViewModel
                {
                    Listing = new List<TemplatePickerDialogEntryViewModel>
                    {
                        new TemplatePickerDialogEntryViewModel
                        {
                            // The first entry, with Id 0, stands for no template and is selected
                            // when no template fields exist.
                            Name = Strings.UI_NO_TEMPLATE_ASSIGNED,
                            Id = 0,
                            ShowColor = false,
                            IsSelected = _metadata.Fields.TemplateFields == null
                        }
                    },
                    Title = Strings.UI_CHOOSE_A_TEMPLATE
                };
                var allTemplates = Mvx.IoCProvider.Resolve<ITemplateManager>().AllTemplates;
                // A first template with an empty name is left out. For example, three templates
                // with an empty first name give GetRange(1, 2), a new list of the other two, and
                // the manager's list is not modified.
                if (allTemplates.Count > 0 && string.IsNullOrEmpty(allTemplates[0].Name))
                {
                    allTemplates = allTemplates.GetRange(1, allTemplates.Count-1);
                }
                viewModel.Listing.AddRange(allTemplates.Select(t => new TemplatePickerDialogEntryViewModel
                {
                    Name = t.Name,
                    Id = t.ID,
                    TemplateColor = t.TemplateColor,
                    IsSelected = _metadata.Fields.TemplateFields != null && _metadata.Fields.TemplateFields.ID == t.ID
                }));

                // IndexOf of the first selected item; if none is selected, FirstOrDefault yields
                // null, IndexOf returns -1, and the position falls back to 0, the no-template
                // entry.
                viewModel.InitialScrollPosition = viewModel.Listing.IndexOf(
                    viewModel.Listing.FirstOrDefault(item => item.IsSelected));

                if (viewModel.InitialScrollPosition < 0)
                {
                    viewModel.InitialScrollPosition = 0;
                }

                viewModel.SelectedEntry = viewModel.Listing[viewModel.InitialScrollPosition];

                DialogViewPresenter.ShowDialog(viewModel, (result) =>
                {
                    if (result.IsCanceled)
                    {
                        JsCancelChooseTemplate();
                        return;
                    }
                    // Id 0 from the no-template entry is passed to ChangeTemplate like any other
                    // ID.
                    _metadata.Fields.ChangeTemplate(result.SelectedEntry.Id, (e) =>
                    {
                        ShowError(e);
                        JsCancelChooseTemplate();
                    });
                });
            }
        }

        /// <summary>
        /// Picks the display formatter by the field's type; values of other types go through
        /// FormatValueIfNecessary.
        /// </summary>
        private string FormatFieldValue(int fieldId, string value)
        {
            var fieldInfo = Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldInfo(fieldId);
            if (fieldInfo.Type == FieldType.FIELD_TYPE_DATE)
            {
                return _dateTimeUtil.FormatDate(value);
            }

            if (fieldInfo.Type == FieldType.FIELD_TYPE_TIME)
            {
                return _dateTimeUtil.FormatTime(value);
            }

            return fieldInfo.Type == FieldType.FIELD_TYPE_DATETIME
                ? _dateTimeUtil.FormatDateTime(value)
                : FormatValueIfNecessary(value);
        }

        /// <summary>
        /// List form of FormatFieldValue, applied to every display value of the field.
        /// </summary>
        private List<string> FormatFieldValues(int fieldId)
        {
            var fieldInfo = Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldInfo(fieldId);
            if (fieldInfo.Type == FieldType.FIELD_TYPE_DATE)
            {
                return _metadata.Fields.GetFieldValueForDisplay(fieldId).Select(_dateTimeUtil.FormatDate).ToList();
            }

            if (fieldInfo.Type == FieldType.FIELD_TYPE_TIME)
            {
                return _metadata.Fields.GetFieldValueForDisplay(fieldId).Select(_dateTimeUtil.FormatTime).ToList();
            }

            return fieldInfo.Type == FieldType.FIELD_TYPE_DATETIME
                ? _metadata.Fields.GetFieldValueForDisplay(fieldId).Select(_dateTimeUtil.FormatDateTime).ToList()
                : _metadata.Fields.GetFieldValueForDisplay(fieldId).Select(FormatValueIfNecessary).ToList();
        }

        /// <summary>
        /// Turns a value made of exactly two parts around a single 'T', where both parts parse,
        /// into the same parts joined by a space. Any other value is returned unchanged. For
        /// example, "Test" splits into "" and "est", and since "" does not parse, it stays "Test".
        /// </summary>
        private static string FormatValueIfNecessary(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            var dateTimeArray = value.Split('T');
            if (dateTimeArray.Length != 2)
            {
                return value;
            }
            var isDate = System.DateTime.TryParse(dateTimeArray[0], out var parsedDate);
            var isTime = System.DateTime.TryParse(dateTimeArray[1], out var parsedTime);
            return isDate && isTime && dateTimeArray.Length == 2
                ? $"{dateTimeArray[0]} {dateTimeArray[1]}"
                : value;
        }

        /// <summary>
        /// Swaps the low and high bytes and keeps the middle one; any bits above the low 24 are
        /// dropped. Example: 0x112233 gives b=0x33, g=0x22, r=0x11, and returns 0x332211.
        /// </summary>
        private static int ConvertBgrToRgbColor(int bgrColor)
        {
            var b = bgrColor & 0xFF;
            var g = (bgrColor >> 0x08) & 0xFF;
            var r = (bgrColor >> 0x10) & 0xFF;
            return (b << 0x10) | (g << 0x08) | r;
        }

        /// <summary>
        /// Payload for the page's refreshAllFields and resetAllFields calls; the lower-case
        /// property names are the names the page's controller receives.
        /// </summary>
        public class AllFields
        {
            public int templateId { get; set; }
            public string templateName { get; set; }
            public int templateColor { get; set; }
            public bool entryRightsWriteFields { get; set; }
            public bool entryRightsWriteFieldsOnce { get; set; }
            public bool allowTemplateChange { get; set; }
            public List<JsonField> templateFields { get; set; }
            public List<JsonField> supplementalFields { get; set; }
        }

        /// <summary>
        /// Per-field payload; values holds display-formatted strings, not the stored server format.
        /// </summary>
        public class JsonField
        {
            public bool canReadField { get; set; }
            public bool canWriteField { get; set; }
            public bool canWriteOnceField { get; set; }
            public int id { get; set; }
            public string name { get; set; }
            public string displayname { get; set; }
            public FieldType type { get; set; }
            public bool multiValued { get; set; }
            public List<string> listValues { get; set; }
            public int width { get; set; }
            public bool required { get; set; }
            public string constraint { get; set; }
            public string constraintErrorMsg { get; set; }
            public List<string> values { get; set; }
        }

        /// <summary>
        /// Payload for updateValue: one formatted value at a given index of a field.
        /// </summary>
        public class JsonValue
        {
            public int fieldId { get; set; }
            public int indexId { get; set; }
            public string value { get; set; }
        }

        private void JsResetAllFields(AllFields allFields)
        {
            CallJavascriptControllerMethod("resetAllFields", allFields);
        }

        private void JsRefreshAllFields(AllFields allFields)
        {
            CallJavascriptControllerMethod("refreshAllFields", allFields);
        }

        private void JsRefreshPartialFields(List<JsonField> fields)
        {
            CallJavascriptControllerMethod("refreshPartialFields", fields);
        }

        private void JsRefreshSupplementalFields(List<JsonField> fields)
        {
            CallJavascriptControllerMethod("refreshSupplementalFields", fields);
        }

        private void JsValidate()
        {
            CallJavascriptControllerMethod("validate");
        }

        /// <summary>
        /// Shows the save toast right after asking the page to save, before any save result is
        /// known.
        /// </summary>
        private void JsDoSave()
        {
            CallJavascriptControllerMethod("doSave");
            ShowToast(Strings.MSG_SAVE_METADATA, ToastType.Save, ToastDuration.Long);
        }

        private void JsWillClose()
        {
            CallJavascriptControllerMethod("willClose");
        }

        private void JsCancelChooseTemplate()
        {
            CallJavascriptControllerMethod("cancelChooseTemplate");
        }

        private void JsCancelSave()
        {
            CallJavascriptControllerMethod("cancelSave");
        }

        private void JsUpdateValue(JsonValue value)
        {
            CallJavascriptControllerMethod("updateValue", value);
        }

        private void JsSetDecimalSeparator()
        {
            // Writes the current culture's decimal separator into a JavaScript global, for example
            // ',' under a culture that uses a decimal comma.
            RunJavascriptSafe($"LfMobile.util.Constraint.decimalSeparator='{CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator}';");
        }
        #endregion JavaScript Controller function calls
    }
}
