/*
 * Backs a metadata screen for one repository entry, or for the new document being built when no
 * entry id is given. Prepare stores the navigation parameter, and Initialize passes it to OldInit.
 * OldInit takes the metadata from the manager's cache, builds a new Metadata with fetch flags, or
 * uses the active new document, then subscribes to the metadata's Refreshed event and to two
 * messenger messages. Each refresh copies the metadata's parts (fields, tags, links, properties,
 * signatures, checkout info) into bindable properties. Their setters raise change notifications
 * for the display properties derived from them, and the command properties navigate to detail
 * screens. Dispose undoes the subscriptions that OldInit made.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Network.Metadata;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Metadata;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel.Document {
    public class DocumentMetadataViewModel : ContentViewModel, IMvxViewModel<DocumentMetadataViewModelRequestParameter> {
        #region Priavate fields
        private Entry _entry = null;
        private Model.BusinessLayer.Metadata.Metadata _metadata = null;
        /// <summary>
        /// Kept so Dispose can unsubscribe; both tokens stay null when OldInit returns before
        /// subscribing.
        /// </summary>
        private MvxSubscriptionToken _versionNumberRefreshToken;
        private MvxSubscriptionToken _closeViewToken;
        /// <summary>
        /// Left null when neither a factory nor a provider is registered, which turns
        /// ShouldEnableLocationCommand off.
        /// </summary>
        private ILocationApiProvider _locationApiProvider = null;
        /// <summary>
        /// Set by Prepare and read once by OldInit during Initialize.
        /// </summary>
        private DocumentMetadataViewModelRequestParameter _param = null;
        /// <summary>
        /// Resolved in the field initializer, during construction, so IDateTimeUtil must be
        /// registered before this view model is created.
        /// </summary>
        readonly IDateTimeUtil _dateTimeUtil = Mvx.IoCProvider.Resolve<IDateTimeUtil>();
        #endregion Priavate fields

        #region public fields
        /// <summary>
        /// Bound list of link rows, cleared and rebuilt by the Links setter on the main thread.
        /// </summary>
        public ObservableCollection<LinkInfo> LinksDisplay { get; set; } = new ObservableCollection<LinkInfo>();
        /// <summary>
        /// Starts as an empty list rather than null, so HasSignatures is false and the signature
        /// setter can iterate before the first refresh.
        /// </summary>
        private List<Model.BusinessLayer.Metadata.DigitalSignature> _digitalSignatures = new List<Model.BusinessLayer.Metadata.DigitalSignature>();
        public ObservableCollection<SignatureInfo> SignatureDisplay { get; set; } = new ObservableCollection<SignatureInfo>();

        #endregion public fields

        /// <summary>
        /// The navigation service is optional and is passed to the base class as given, including
        /// null.
        /// </summary>
        public DocumentMetadataViewModel(IMvxNavigationService navigationService = null) : base(navigationService) { }

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so the parameter is ready when OldInit reads
        /// it; a null parameter makes OldInit throw on its first line.
        /// </summary>
        public void Prepare(DocumentMetadataViewModelRequestParameter param) {
            _param = param;
        }

        /// <summary>
        /// Base initialization finishes first, then OldInit runs synchronously inside this task.
        /// </summary>
        public async override Task Initialize() {
            await base.Initialize();
            OldInit(_param);
        }

        public void OldInit(DocumentMetadataViewModelRequestParameter param) {
            RepoId = param.RepositoryId;
            OfflineMode = param.OfflineMode;

            // A positive id means an existing entry. Otherwise the screen describes the document
            // being created, and _entry stays null.
            if (param.EntryId > 0) {
                _entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(param.EntryId);
                // A cached metadata object is reused as is; only its form logic values are
                // reloaded, and that async call is not awaited.
                if (Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache.ContainsKey(param.EntryId)) {
                    _metadata = Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache[param.EntryId];
                    if (_metadata.Fields != null) {
                        _metadata.Fields.ReloadAllFormLogicValuesAsync();
                    }
                }
                else {
                    // On a cache miss, a new Metadata is built for the entry with six fetch flags,
                    // including the checkout detail, which later refreshes in this class do not
                    // request.
                    _metadata = new Model.BusinessLayer.Metadata.Metadata(_entry,
                        MetadataFlags.FETCH_FIELDS
                        | MetadataFlags.FETCH_TAGS
                        | MetadataFlags.FETCH_LINKS
                        | MetadataFlags.FETCH_PROPERTIES
                        | MetadataFlags.FETCH_DIGITALSIGNATURE
                        | MetadataFlags.FETCH_CHECKOUTDETAIL);
                }
            }
            else if (Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument != null) {
                _metadata = Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.Metadata;
            }

            // With no entry metadata and no active new document, setup stops here: no
            // subscriptions are made, Initialized stays false, and IsLoading reports true.
            if (_metadata == null) {
                return;
            }

            _metadata.HideRulesError = false;

            // On a metadata error, the error is shown and the view goes back once it is dismissed;
            // nothing is subscribed, so Dispose has nothing to detach.
            if (_metadata.HasError) {
                ShowError(_metadata.Error, (result) => Back());
                return;
            }
            // Attached before the first RefreshEntryMetadataInfo, so a fetch that finishes later
            // still fills the view. The handler is detached in Dispose.
            _metadata.Refreshed += MetadataRefreshed;
            // Always true at this point, because null was ruled out above.
            Initialized = _metadata != null;

            if (Initialized) {
                RefreshEntryMetadataInfo();
            }

            _versionNumberRefreshToken = Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<RefreshVersionCountMessage>(HandleRefreshVersionCountMessage);
            _closeViewToken = Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<CloseViewMessage>(HandleCloseViewMessage);
            // A factory-made provider is preferred; a directly registered provider is the
            // fallback.
            if (Mvx.IoCProvider.CanResolve<ILocationApiProviderFactory>()) {
                _locationApiProvider = Mvx.IoCProvider.Resolve<ILocationApiProviderFactory>().GetLocationApiProvider();
            }
            else if (Mvx.IoCProvider.CanResolve<ILocationApiProvider>()) {
                _locationApiProvider = Mvx.IoCProvider.Resolve<ILocationApiProvider>();
            }
        }

        #region public properties
        public Entry Entry { get { return _entry; } }

        /// <summary>
        /// Returns 0 when there is no entry, the same value that sent OldInit down the new-document
        /// path.
        /// </summary>
        public int EntryId {
            get {
                if (_entry != null) {
                    return _entry.Entity.EntryID;
                }
                return 0;
            }
        }

        public string EntryName {
            get {
                if (_entry == null) {
                    return "";
                }
                return _entry.Entity.Name;
            }
        }

        public string RepoId { get; set; }

        public bool OfflineMode { get; set; }

        public string Title { get { return Strings.UI_METADATA; } }

        /// <summary>
        /// Has no notification of its own; MetadataRefreshed raises it together with Initialized.
        /// </summary>
        public bool IsLoading { get { return !Initialized; } }

        public bool Initialized { get; set; }

        /// <summary>
        /// Read-only when the user setting says so, or when the entry is checked out by someone
        /// else (IsCheckedOut true and IsOwner false). It dereferences _entry, so it needs an
        /// existing entry.
        /// </summary>
        public bool IsReadonly { get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsReadOnly || (_entry.Entity.IsCheckedOut && !_entry.Entity.IsOwner); } }

        /// <summary>
        /// Each release is guarded because OldInit can return before the tokens and the event
        /// handler are set.
        /// </summary>
        public override void Dispose() {
            if (_closeViewToken != null) {
                Messenger.Unsubscribe<CloseViewMessage>(_closeViewToken);
            }
            if (_versionNumberRefreshToken != null) {
                Messenger.Unsubscribe<RefreshVersionCountMessage>(_versionNumberRefreshToken);
            }
            if (_metadata != null) {
                _metadata.Refreshed -= MetadataRefreshed;
            }
            base.Dispose();
        }

        /// <summary>
        /// Checks for errors before anything else, so a failed refresh leaves the screen instead of
        /// showing stale values.
        /// </summary>
        private void MetadataRefreshed(object sender, EventArgs e) {
            if (_metadata.HasError) {
                ShowError(_metadata.Error, (result) => Back());
                return;
            }

            // Refreshed events whose args are not MetadataUpdateEventArgs are ignored.
            if (!(e is MetadataUpdateEventArgs)) {
                return;
            }
            // Initialized and IsLoading are plain properties, so their change must be raised by
            // hand here for bound views to leave the loading state.
            Initialized = _metadata != null;
            RaisePropertyChanged(() => Initialized);
            RaisePropertyChanged(() => IsLoading);
            if (Initialized) {
                RefreshEntryMetadataInfo();
            }
        }

        /// <summary>
        /// Copies each metadata part into its bindable property. A null part is skipped and keeps
        /// its previous value, except CheckOutInfo, which is always assigned, so a null there
        /// clears the checkout section.
        /// </summary>
        private void RefreshEntryMetadataInfo() {
            if (_metadata.Fields != null) {
                Fields = _metadata.Fields;
            }
            if (_metadata.Tags != null) {
                Tags = _metadata.Tags;
            }
            // The version count is taken only for versioned entries; otherwise VersionCount keeps
            // its value, which starts at 0.
            if (_entry != null && _entry.Entity.IsVersioned) {
                VersionCount = _metadata.VersionsCount;
            }
            if (_metadata.Properties != null) {
                PropertyInfo = _metadata.Properties;
            }
            if (_metadata.Signatures != null) {
                DigitalSignatures = _metadata.Signatures;
            }
            CheckOutInfo = _metadata.CheckOutInfo;
            if (_metadata.Links != null) {
                Links = _metadata.Links;
            }
        }

        private Fields _fields;
        /// <summary>
        /// Every template display property is computed from _fields, so the setter raises them all.
        /// </summary>
        public Fields Fields {
            get { return _fields; }
            set {
                _fields = value;
                RaisePropertyChanged(() => Fields);
                RaisePropertyChanged(() => HasTemplate);
                RaisePropertyChanged(() => Template);
                RaisePropertyChanged(() => TemplateColor);
                RaisePropertyChanged(() => TemplateID);
            }
        }

        public string TemplateTitle { get { return Strings.UI_TEMPLATE; } }

        public bool ShouldShowTemplate { get { return true; } }

        public int TemplateID { get { return _fields.TemplateFields.ID; } }

        /// <summary>
        /// Falls back to the no-template text when fields, template fields or the name are missing,
        /// or when the name is empty.
        /// </summary>
        public string Template {
            get {
                if (_fields == null || _fields.TemplateFields == null || _fields.TemplateFields.Name == null || _fields.TemplateFields.Name.Length < 1) {
                    return Strings.UI_NO_TEMPLATE_ASSIGNED;
                }
                return _fields.TemplateFields.Name;
            }
        }

        /// <summary>
        /// Trims the name, so a name made only of spaces gives HasTemplate false while Template
        /// still returns that name. TemplateFields is not null-checked here, unlike in Template.
        /// </summary>
        public bool HasTemplate {
            get {
                return _fields != null && _fields.TemplateFields.Name != null && _fields.TemplateFields.Name.Trim().Length > 0;
            }
        }

        /// <summary>
        /// Returns 0 when there are no template fields.
        /// </summary>
        public int TemplateColor {
            get {
                if (_fields == null || _fields.TemplateFields == null) {
                    return 0;
                }
                return _fields.TemplateFields.Color;
            }
        }

        /// <summary>
        /// Each read builds a new command. It opens the fields screen for the current version
        /// (VersionNum 0) and takes the repository id from the entry rather than from RepoId.
        /// </summary>
        public ICommand TemplateCommand {
            get {
                return new MvxCommand(() => {
                    FieldsViewModelRequestParameter param = new FieldsViewModelRequestParameter {
                        EntryId = Entry.Entity.EntryID,
                        OfflineMode = OfflineMode,
                        RepositoryId = Entry.Entity.RepositoryID,
                        VersionNum = 0
                    };
                    NavigatePublic(typeof(FieldsViewModel), param);
                });
            }
        }

        private List<TagInfo> _tags = null;
        /// <summary>
        /// The setter raises HasTags and TagsText, which are computed from _tags.
        /// </summary>
        public List<TagInfo> Tags {
            get {
                return _tags;
            }
            set {
                _tags = value;
                RaisePropertyChanged(() => Tags);
                RaisePropertyChanged(() => HasTags);
                RaisePropertyChanged(() => TagsText);
            }
        }

        public string TagsTile { get { return Strings.UI_TAGS; } }

        public bool ShouldShowTags { get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1021AndUp; } }

        public bool HasTags { get { return _tags != null && _tags.Count > 0; } }

        /// <summary>
        /// True with the tag edit setting, or whenever tags already exist, so the tags command
        /// stays available for an entry that has tags even without that setting.
        /// </summary>
        public bool CanEditTags { get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().CanEditTag || HasTags; } }

        /// <summary>
        /// Three tags, for example, format UI_TAGS_TEXT with 3; none gives the no-tags text.
        /// </summary>
        public string TagsText {
            get {
                if (HasTags) {
                    return string.Format(Strings.UI_TAGS_TEXT, _tags.Count);
                }
                return Strings.UI_NO_TAGS;
            }
        }

        public ICommand TagsCommand {
            get {
                // When tags cannot be edited, the binding gets a null command instead of one that
                // is disabled.
                return CanEditTags ? new MvxCommand(() => {
                    AddRemoveTagsViewModelParameter param = new AddRemoveTagsViewModelParameter {
                        EntryId = Entry.Entity.EntryID
                    };
                    NavigatePublic<AddRemoveTagsViewModel, AddRemoveTagsViewModelParameter>(param);
                }) : null;
            }
        }

        private List<EntryLinkInfo> _links = null;

        /// <summary>
        /// The rows are rebuilt through InvokeOnMainThread because LinksDisplay is a bound
        /// collection. The notifications are raised inside that block, after the rows are added, so
        /// LinksCount reads the new count.
        /// </summary>
        public List<EntryLinkInfo> Links {
            get { return _links; }
            set {
                _links = value;
                InvokeOnMainThread(() => {
                    LinksDisplay.Clear();
                    if (_links != null) {
                        foreach (EntryLinkInfo link in Links) {
                            // Each link looks up its other entry and picks the link type's source
                            // name when this entry is the source, or its target name when it is
                            // not.
                            Entry entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(link.OtherEntryId);
                            LinkInfo linkInfo = new LinkInfo(entry.Entity.Name,
                                link.IsSource ? Mvx.IoCProvider.Resolve<IMetadataManager>().LinkTypes[link.LinkTypeId].sourceName : Mvx.IoCProvider.Resolve<IMetadataManager>().LinkTypes[link.LinkTypeId].targetName,
                                entry,
                                EntryId);
                            LinksDisplay.Add(linkInfo);
                        }
                    }
                    RaisePropertyChanged(() => LinksCount);
                    RaisePropertyChanged(() => HasLinks);
                    RaisePropertyChanged(() => LinksText);
                    RaisePropertyChanged(() => LinksDisplay);
                });
            }
        }

        public bool ShouldShowLinksTitle { get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp; } }

        /// <summary>
        /// Reads the raw _links list, so it changes as soon as the setter runs, before the rows are
        /// rebuilt on the main thread.
        /// </summary>
        public bool HasLinks { get { return _links != null && _links.Count > 0; } }

        /// <summary>
        /// Counts the display rows, not _links.
        /// </summary>
        public int LinksCount { get { return LinksDisplay.Count; } }

        public string LinksTitle { get { return Strings.UI_LINKS; } }

        public string LinksDetail { get { return Strings.UI_DETAIL; } }

        /// <summary>
        /// Enabled when links exist, or when the user holds the entry-link privilege and could add
        /// one.
        /// </summary>
        public bool LinksDetailEnabled { get { return HasLinks || Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasPrivilege(Privileges.EntryLink); } }

        /// <summary>
        /// One link gives the single-link text; four links, for example, format UI_LINKS_COUNT with
        /// LinksCount, which is 4 once the rows are rebuilt.
        /// </summary>
        public string LinksText {
            get {
                if (HasLinks) {
                    return _links.Count == 1 ? Strings.UI_SINGLE_LINK : string.Format(Strings.UI_LINKS_COUNT, LinksCount);
                }
                return Strings.UI_NO_LINK;
            }
        }

        /// <summary>
        /// Opens the links list for this entry in the repository named by the user settings, with
        /// page info loading on.
        /// </summary>
        public ICommand LinksDetailCommand {
            get {
                return new MvxCommand(() => {
                    LinksViewModelRequestParameter param = new LinksViewModelRequestParameter {
                        EntryId = Entry.Entity.EntryID,
                        repository = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName,
                        loadPageInfo = true
                    };
                    NavigatePublic<LinksViewModel, LinksViewModelRequestParameter>(param);
                });
            }
        }

        #region Version Related
        public string VersionTitle { get { return Strings.UI_VERSION; } }

        /// <summary>
        /// Needs the IsWSVersion1021AndUp setting and a non-read-only user. On top of that, either
        /// version tracking is on and the entry allows metadata writes, or the entry is already
        /// versioned. For example, a read-only user never sees it, even for a versioned entry.
        /// </summary>
        public bool ShouldShowVersionTitle => Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1021AndUp && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsReadOnly &&
             ((Mvx.IoCProvider.Resolve<IUserSettingsManager>().VersionTracking && Entry.CanWriteMetadata) || Entry.Entity.IsVersioned);

        public string VersionTracking { get { return Strings.UI_VERSION_TRACKING; } }

        /// <summary>
        /// For folders, the label depends on whether versioning of new documents is on. Documents
        /// always get the start-tracking label.
        /// </summary>
        public string StartTrackingVersion {
            get {
                if (!Entry.Entity.IsDocument) {
                    return Entry.Entity.FolderIsVersioned ? Strings.UI_STOP_VERSION_NEW_DOCUMENT : Strings.UI_START_VERSION_TRACK_FOLDER;
                }
                return Strings.UI_START_TRACKING_VERSION;
            }
        }

        /// <summary>
        /// A versioned folder goes through the stop operation with stopFolderVersionAction. Every
        /// other case goes through the start operation with changeEntryVersionAction.
        /// </summary>
        public ICommand StartTrackingVersionCommand {
            get {
                return new MvxCommand(() => {
                    if (!Entry.Entity.IsDocument && Entry.Entity.FolderIsVersioned) {
                        // When the operation completes, metadata is refetched without the checkout
                        // detail flag, and every version-related display property is raised again.
                        StopTrackVersionOperation.StopNewVersion(_entry, stopFolderVersionAction).OperationCompleted += (object sender, EventArgs e) => {
                            _metadata.UpdateEntryMetadata(MetadataFlags.FETCH_FIELDS | MetadataFlags.FETCH_TAGS | MetadataFlags.FETCH_LINKS | MetadataFlags.FETCH_PROPERTIES | MetadataFlags.FETCH_DIGITALSIGNATURE);
                            RaisePropertyChanged(() => ShouldShowVersionTitle);
                            RaisePropertyChanged(() => IsVersioned);
                            RaisePropertyChanged(() => HasVersions);
                            RaisePropertyChanged(() => ShouldShowStartVersion);
                            RaisePropertyChanged(() => StartTrackingVersion);
                            RaisePropertyChanged(() => StartTrackingVersionCommand);
                            RaisePropertyChanged(() => ShouldShowVersionTracking);
                        };
                    }
                    else {
                        // Same completion handling as the stop branch, attached to the start
                        // operation.
                        StartNewVersionOperation.StartNewVersion(_entry, changeEntryVersionAction).OperationCompleted += (object sender, EventArgs e) => {
                            _metadata.UpdateEntryMetadata(MetadataFlags.FETCH_FIELDS | MetadataFlags.FETCH_TAGS | MetadataFlags.FETCH_LINKS | MetadataFlags.FETCH_PROPERTIES | MetadataFlags.FETCH_DIGITALSIGNATURE);
                            RaisePropertyChanged(() => ShouldShowVersionTitle);
                            RaisePropertyChanged(() => IsVersioned);
                            RaisePropertyChanged(() => HasVersions);
                            RaisePropertyChanged(() => ShouldShowStartVersion);
                            RaisePropertyChanged(() => StartTrackingVersion);
                            RaisePropertyChanged(() => StartTrackingVersionCommand);
                            RaisePropertyChanged(() => ShouldShowVersionTracking);
                        };
                    }
                });
            }
        }

        /// <summary>
        /// Each read returns a new delegate, which is handed to the start operation.
        /// </summary>
        public Action changeEntryVersionAction {
            get {
                return () => {
                    // A folder only marks new documents as versioned. A document becomes versioned
                    // with a count of 1, so HasVersions turns true without a refetch.
                    if (!Entry.Entity.IsDocument) {
                        Entry.Entity.FolderIsVersioned = true;
                        RaisePropertyChanged(() => StartTrackingVersion);
                        RaisePropertyChanged(() => StartTrackingVersionCommand);
                    }
                    else {
                        Entry.Entity.IsVersioned = true;
                        VersionCount = 1;
                        RaisePropertyChanged(() => ShouldShowVersionTracking);
                        RaisePropertyChanged(() => HasVersions);
                    }
                };
            }
        }

        /// <summary>
        /// Clears the folder flag and raises the two properties whose label and action depend on
        /// it.
        /// </summary>
        public Action stopFolderVersionAction {
            get {
                return () => {
                    Entry.Entity.FolderIsVersioned = false;
                    RaisePropertyChanged(() => StartTrackingVersion);
                    RaisePropertyChanged(() => StartTrackingVersionCommand);
                };
            }
        }

        /// <summary>
        /// Shown only for entries that are not yet versioned.
        /// </summary>
        public bool ShouldShowStartVersion { get { return !_entry.Entity.IsVersioned && ShouldShowVersionTitle; } }

        /// <summary>
        /// Shown for versioned entries only when IsWSVersion1030AndUp is false.
        /// </summary>
        public bool ShouldShowVersionTracking { get { return !Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp && _entry.Entity.IsVersioned && ShouldShowVersionTitle; } }

        public bool IsVersioned { get { return _entry.Entity.IsVersioned; } }

        /// <summary>
        /// Any nonzero count counts as having versions, but only while the version section itself
        /// is shown.
        /// </summary>
        public bool HasVersions { get { return VersionCount != 0 && ShouldShowVersionTitle; } }

        public bool InvertedHasVersions { get { return !HasVersions; } }

        private int _versionCount;

        /// <summary>
        /// HasVersions, InvertedHasVersions and VersionCountText are all computed from the count,
        /// so the setter raises them too.
        /// </summary>
        public int VersionCount {
            get { return _versionCount; }
            set {
                _versionCount = value;
                RaisePropertyChanged(() => VersionCount);
                RaisePropertyChanged(() => HasVersions);
                RaisePropertyChanged(() => InvertedHasVersions);
                RaisePropertyChanged(() => VersionCountText);
            }
        }

        /// <summary>
        /// A count of 0 gives the single-version text; 3 formats UI_VERSION_COUNT_TEXT with 3. A
        /// count of 1 also goes through the format.
        /// </summary>
        public string VersionCountText {
            get {
                if (_versionCount < 1) {
                    return Strings.UI_VERSION_COUNT_TEXT_SINGLE;
                }
                return string.Format(Strings.UI_VERSION_COUNT_TEXT, _versionCount);
            }
        }

        /// <summary>
        /// Uses EntryId, which is 0 when there is no entry.
        /// </summary>
        public ICommand VersionHistoryCommand {
            get {
                return new MvxCommand(() => {
                    VersionHistoryViewModelRequestParameter param = new VersionHistoryViewModelRequestParameter {
                        repository = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName,
                        EntryId = EntryId,
                        loadPageInfo = true
                    };
                    NavigatePublic<VersionHistoryViewModel, VersionHistoryViewModelRequestParameter>(param);
                });
            }
        }

        #endregion Version Related

        #region Entry Property Related

        private PropertyInfo _propertyInfo;

        /// <summary>
        /// Dates, creator, advanced properties and geolocation are all computed from this value, so
        /// all of them are raised here.
        /// </summary>
        public PropertyInfo PropertyInfo {
            get { return _propertyInfo; }
            set {
                _propertyInfo = value;
                RaisePropertyChanged(() => PropertyInfo);
                RaisePropertyChanged(() => CreateBy);
                RaisePropertyChanged(() => LastModified);
                RaisePropertyChanged(() => CreationDate);

                RaisePropertyChanged(() => ShouldShowPagesCount);
                RaisePropertyChanged(() => PagesCount);

                RaisePropertyChanged(() => ShouldShowIndexed);
                RaisePropertyChanged(() => Indexed);

                RaisePropertyChanged(() => ShouldShowVolume);
                RaisePropertyChanged(() => Volume);
                //Geo Location
                RaisePropertyChanged(() => GeoLocation);
                RaisePropertyChanged(() => ShouldShowGeoLocation);
                RaisePropertyChanged(() => IsGeoLocationValid);
            }
        }

        public string ModifiedTitle { get { return Strings.UI_MODIFIED; } }

        public bool ShouldShowModified { get { return true; } }

        /// <summary>
        /// Formatted with the time zone; empty until properties arrive.
        /// </summary>
        public string LastModified {
            get {
                if (_propertyInfo != null) {
                    return _dateTimeUtil.FormatDateTimeWithTimeZone(_propertyInfo.LastModified);
                }
                return "";
            }
        }

        /// <summary>
        /// In demo mode each '|' becomes '@', so "a|b" shows as "a@b"; otherwise the name is
        /// returned unchanged.
        /// </summary>
        private string FormatUser(string name) {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsDemoMode) {
                return name.Replace('|', '@');
            }
            return name;
        }

        #endregion Entry Property Related

        public string GeoTaggingString { get { return Strings.UI_LOCATION; } }

        /// <summary>
        /// Needs both non-empty geometry text and a geometry object; otherwise it returns the
        /// not-available text.
        /// </summary>
        public string GeoLocation {
            get {
                if (!string.IsNullOrEmpty(_propertyInfo?.GeometryText) && _propertyInfo?.GeometryObject != null) {
                    return _propertyInfo?.GeometryText;
                }
                return Strings.UI_GEO_NA;
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this means (addon and server support) or GeoFieldId
        /// &gt; 0. For example, no addon support with GeoFieldId 5 still gives true.
        /// </summary>
        public bool ShouldShowGeoLocation { get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportGeoLocation && Mvx.IoCProvider.Resolve<IUserSettingsManager>().ServerSupportGeoLocation || Mvx.IoCProvider.Resolve<IUserSettingsManager>().GeoFieldId > 0; } }

        /// <summary>
        /// Unlike ShouldShowGeoLocation, this needs both kinds of support and a resolved location
        /// provider.
        /// </summary>
        public bool ShouldEnableLocationCommand => Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportGeoLocation && Mvx.IoCProvider.Resolve<IUserSettingsManager>().ServerSupportGeoLocation && _locationApiProvider != null;

        /// <summary>
        /// Tests the text GeoLocation returns, and that text can be the not-available fallback.
        /// </summary>
        public bool IsGeoLocationValid { get { return !string.IsNullOrWhiteSpace(GeoLocation) && ShouldShowGeoLocation; } }

        public string OpenInMapString {
            get {
                return Strings.UI_OPEN_IN_MAP;
            }
        }

        /// <summary>
        /// Awaits the Esri license check before navigating to the address screen for this entry.
        /// </summary>
        public ICommand LocationCommand {
            get {
                return new MvxCommand(async () => {
                    await Mvx.IoCProvider.Resolve<IEsriUtil>().IsValidEsriLicense();
                    AddressViewModelParameter param = new AddressViewModelParameter {
                        EntryId = Entry.Entity.EntryID,
                    };

                    NavigatePublic<AddressViewModel, AddressViewModelParameter>(param);
                });
            }
        }

        public string CreationTitle { get { return Strings.UI_CREATED; } }

        /// <summary>
        /// Passes the creator name through FormatUser; empty until properties arrive.
        /// </summary>
        public string CreateBy {
            get {
                if (_propertyInfo != null) {
                    return FormatUser(_propertyInfo.CreatedBy);
                }
                return "";
            }
        }

        public string CreationDate {
            get {
                if (_propertyInfo != null) {
                    return _dateTimeUtil.FormatDateTimeWithTimeZone(_propertyInfo.CreationDate);
                }
                return "";
            }
        }

        /// <summary>
        /// Requires a non-folder entry, addon and server signature support, and a server context
        /// that is not connecting to cloud.
        /// </summary>
        public bool ShouldShowDG { get { return !Entry.Entity.IsFolder && Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportDigitalSignature && Mvx.IoCProvider.Resolve<IUserSettingsManager>().ServerHasDigitalSignature && !Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud; } }

        public int SignatureCount => SignatureDisplay.Count;

        /// <summary>
        /// The rows are rebuilt on the main thread and null signatures are skipped, so
        /// SignatureCount can be lower than DigitalSignatures.Count.
        /// </summary>
        public List<Model.BusinessLayer.Metadata.DigitalSignature> DigitalSignatures {
            get { return _digitalSignatures; }
            set {
                _digitalSignatures = value;
                InvokeOnMainThread(() => {
                    SignatureDisplay.Clear();
                    foreach (Model.BusinessLayer.Metadata.DigitalSignature metadata in _digitalSignatures) {
                        if (metadata != null) {
                            SignatureInfo signatureInfo = new SignatureInfo(metadata.SignerName, metadata.Timestamp);
                            SignatureDisplay.Add(signatureInfo);
                        }
                    }
                    RaisePropertyChanged(() => DigitalSignatures);
                    RaisePropertyChanged(() => HasSignatures);
                    RaisePropertyChanged(() => ShouldShowSign);
                    RaisePropertyChanged(() => SignatureDisplay);
                    RaisePropertyChanged(() => SignatureCount);
                    RaisePropertyChanged(() => IsSignEnabled);
                });
            }
        }

        public string SignaturesTitle { get { return Strings.UI_SIGNATURE; } }

        /// <summary>
        /// Reads the raw list, not the display rows.
        /// </summary>
        public bool HasSignatures => DigitalSignatures != null && DigitalSignatures.Count > 0;

        /// <summary>
        /// Offers signing only for non-folder entries that have no signatures yet.
        /// </summary>
        public bool ShouldShowSign => !Entry.Entity.IsFolder && !HasSignatures;

        /// <summary>
        /// Signing needs the current version (VersionNum 0), a user who is not read-only, and
        /// permission to write metadata.
        /// </summary>
        public bool IsSignEnabled => _metadata.VersionNum == 0 && !IsReadonly && Entry.CanWriteMetadata;

        public string SignText => Strings.UI_SIGN;

        public string SignatureDetailText => Strings.UI_DETAIL;

        /// <summary>
        /// Sends the entry id as a one-element JSON array, so entry 42 is passed as "[42]".
        /// </summary>
        public ICommand Sign {
            get {
                return new MvxCommand(() => {
                    NavigatePublic<SignDocumentViewModel, SignDocumentViewModel.Request>(new SignDocumentViewModel.Request {
                        EntryIdsJson = JsonConvert.SerializeObject(new int[] { Entry.Entity.EntryID })
                    });
                });
            }
        }

        public ICommand ShowSignatureDetails {
            get {
                return new MvxCommand(() => {
                    DigitalSignatureViewModelRequestParameter param = new DigitalSignatureViewModelRequestParameter {
                        EntryId = EntryId
                    };
                    NavigatePublic<DigitalSignatureViewModel, DigitalSignatureViewModelRequestParameter>(param);
                });
            }
        }

        #region Location Path
        public string LocationTitle { get { return Strings.UI_FOLDER_PATH; } }

        public bool ShouldShowLocation { get { return true; } }

        /// <summary>
        /// Dereferences _entry directly, so it needs an existing entry.
        /// </summary>
        public string Location {
            get {
                return _entry.FullPath;
            }
        }
        #endregion Location Path

        private CheckOutDetailInfo _checkOutInfo;
        /// <summary>
        /// The checkout display properties are computed from this value, so the setter raises them.
        /// </summary>
        public CheckOutDetailInfo CheckOutInfo {
            get { return _checkOutInfo; }
            set {
                _checkOutInfo = value;
                RaisePropertyChanged(() => CheckOutInfo);
                RaisePropertyChanged(() => ShouldShowCheckOutDetails);
                RaisePropertyChanged(() => CheckedBy);
                RaisePropertyChanged(() => CheckedDate);
            }
        }

        #region CheckoutOwner
        public string CheckOutDetailsTitle { get { return Strings.UI_CHECKOUTDETAIL; } }

        /// <summary>
        /// Shown only when the entry is checked out and checkout details have been loaded.
        /// </summary>
        public bool ShouldShowCheckOutDetails { get { return Entry.Entity.IsCheckedOut && _checkOutInfo != null; } }

        public string CheckedBy {
            get {
                if (CheckOutInfo != null) {
                    return _checkOutInfo.CheckoutOwner;
                }
                return "";
            }
        }

        public string CheckedDate {
            get {
                if (_checkOutInfo != null) {
                    return _checkOutInfo.CheckoutDate;
                }
                return "";
            }
        }

        #endregion CheckoutOwner

        #region "Advanced Section Related"
        public string ShowAdvancedTitle { get { return Strings.UI_SHOW_ADVANCED; } }
        public string HideAdvancedDetails { get { return Strings.UI_HIDE_ADVANCED; } }

        private bool _shouldShowAdvanced = false;
        /// <summary>
        /// Every advanced row is gated on this flag, so toggling it raises each row's visibility
        /// property.
        /// </summary>
        public bool ShouldShowAdvaced {
            get { return _shouldShowAdvanced; }
            set {
                _shouldShowAdvanced = value;
                RaisePropertyChanged(() => ShouldShowAdvaced);
                RaisePropertyChanged(() => ShouldShowEntryID);
                RaisePropertyChanged(() => ShouldShowPagesCount);
                RaisePropertyChanged(() => ShouldShowIndexed);
                RaisePropertyChanged(() => ShouldShowVolume);

                RaisePropertyChanged(() => GeoLocation);
                RaisePropertyChanged(() => ShouldShowGeoLocation);
                RaisePropertyChanged(() => IsGeoLocationValid);
            }
        }

        /// <summary>
        /// Each read returns a new command that only sets the flag; the setter does the notifying.
        /// </summary>
        public ICommand ShowAdvanced => new MvxCommand(() => { ShouldShowAdvaced = true; });

        public ICommand HideAdvanced => new MvxCommand(() => { ShouldShowAdvaced = false; });

        public string EntryIDTitle { get { return Strings.UI_PROPERTY_ID; } }

        public bool ShouldShowEntryID { get { return ShouldShowAdvaced; } }

        public string PagesCountTitle { get { return Strings.UI_PROPERTY_NUMBER_PAGES; } }

        /// <summary>
        /// PageCount is nullable; the row appears only when a value exists and the advanced section
        /// is open.
        /// </summary>
        public bool ShouldShowPagesCount { get { return _propertyInfo?.PageCount != null && ShouldShowAdvaced; } }

        /// <summary>
        /// Returns 0 when no page count was provided.
        /// </summary>
        public int PagesCount {
            get {
                if (_propertyInfo?.PageCount != null) {
                    return _propertyInfo.PageCount.Value;
                }
                return 0;
            }
        }

        public string IndexedTitle { get { return Strings.UI_PROPERTY_INDEXED; } }

        /// <summary>
        /// IsIndexed is nullable; a missing value hides the row and makes Indexed return an empty
        /// string.
        /// </summary>
        public bool ShouldShowIndexed { get { return _propertyInfo?.IsIndexed != null && ShouldShowAdvaced; } }

        public string Indexed {
            get {
                if (_propertyInfo?.IsIndexed != null) {
                    return _propertyInfo.IsIndexed.Value ? Strings.UI_YES : Strings.UI_NO;
                }
                return "";
            }
        }

        public string VolumeTitle { get { return Strings.UI_PROPERTY_VOLUMN; } }

        /// <summary>
        /// Needs the advanced section open and a non-empty volume name.
        /// </summary>
        public bool ShouldShowVolume {
            get {
                return ShouldShowAdvaced && _propertyInfo?.VolumeName != null && _propertyInfo.VolumeName.Length > 0;
            }
        }

        public string Volume {
            get { return _propertyInfo?.VolumeName; }
        }

        #endregion "Advanced Section Related"

        /// <summary>
        /// For a new document EntryId is 0, so only a message whose DocumentId is 0 closes this
        /// view.
        /// </summary>
        public void HandleCloseViewMessage(CloseViewMessage message) {
            if (EntryId == message.DocumentId) {
                Back();
            }
        }

        /// <summary>
        /// Refetches the same five parts as the version commands; the view properties are updated
        /// in MetadataRefreshed, not here.
        /// </summary>
        public void HandleRefreshVersionCountMessage(RefreshVersionCountMessage message) {
            if (EntryId == message.DocumentId) {
                _metadata.UpdateEntryMetadata(MetadataFlags.FETCH_FIELDS | MetadataFlags.FETCH_TAGS | MetadataFlags.FETCH_LINKS | MetadataFlags.FETCH_PROPERTIES | MetadataFlags.FETCH_DIGITALSIGNATURE);
            }
        }

        #endregion public properties

        #region Classes
        /// <summary>
        /// One row of the links list. EntryId holds the id of the entry whose metadata is shown,
        /// not the id of the linked entry.
        /// </summary>
        public class LinkInfo : BaseViewModel {
            public string FileName { get; set; }
            public string Relation { get; set; }
            public Entry TargetEntry { get; set; }
            public int EntryId { get; set; }

            public ICommand OpenTargetEntryCommand {
                get {
                    return new MvxCommand(() => {
                        // A row without a target entry does nothing.
                        if (TargetEntry == null) {
                            return;
                        }

                        Context context = new Context {
                            ShowDocument = true,
                            ShowFolder = true
                        };
                        // The callback marks the navigation parameter for the browser stack before
                        // navigating. The last argument is 0 for a folder target and the target's
                        // entry id for a document.
                        OpenEntryOperation.OpenEntry(TargetEntry, context, false, (Type type, ContentViewModelParameter param) => {
                            if (param != null) {
                                param.StackType = ViewModelStackType.Browser;
                            }
                            NavigatePublicWithTypeCast(type, param);
                        }, true, true, false, TargetEntry.Entity.IsFolder ? 0 : TargetEntry.Entity.EntryID);

                        // Opening a linked folder publishes a close message for the source entry's
                        // id, so views handling DocumentCloseMessage for that document can close.
                        if (TargetEntry.Entity.IsFolder) {
                            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new DocumentCloseMessage(this) {
                                DocumentId = EntryId
                            });
                        }
                    });
                }
            }

            public LinkInfo(string FileName,
                               string Relation,
                               Entry targetEntry, int EntryId) {
                this.FileName = FileName;
                // The relation is wrapped in parentheses, so "Parent" is stored as "(Parent)".
                this.Relation = "(" + Relation + ")";
                this.TargetEntry = targetEntry;
                this.EntryId = EntryId;
            }
        }

        /// <summary>
        /// Display row for one signature, with the date formatted once when the row is built.
        /// </summary>
        public class SignatureInfo {
            public string SignerName { get; set; }
            public string Date { get; set; }

            public SignatureInfo(string SignerName, DateTime Timestamp) {
                this.SignerName = SignerName;
                // Converts the timestamp to local time before formatting.
                Date = Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDateTime(Timestamp.ToLocalTime());
            }
        }

        #endregion Classes
    }
}
