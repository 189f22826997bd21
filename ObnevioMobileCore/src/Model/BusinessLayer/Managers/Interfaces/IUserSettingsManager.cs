/*
 * Declares one broad settings surface for a signed-in session: repository and user identity, login
 * state, feature and privilege checks, read-only capability and version flags, volumes, map
 * providers, form-server logins, trusted hosts, an idle timer and repository notifications. Data
 * enters through SaveSettingFromLoginResponseAsync, SaveSettingForRepository and
 * SaveSettingForFormServer, which take the login response and the IRepositoryDC and IFormServerDC
 * contracts, and many settable members here share names with IRepositoryDC properties. The volume
 * members present int ids and string names as a dictionary, a first entry, a count and lookups in
 * each direction.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Search;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Annotation;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    public interface IUserSettingsManager
    {
        /// <summary>
        /// Keyed by a string, matching the formServer string parameter of GetSettingsForFormServer
        /// and SaveSettingForFormServer; FirstFormServerSettings and HasFormServer are get-only
        /// views beside it.
        /// </summary>
        Dictionary<string, FormServerSettings> LoggedInFormServers { get; }

        List<MapProviderType> AvailableMapProviders { get; set; }

        /// <summary>
        /// The Addon flags from here down are get-only bools, so callers can only read them, and
        /// setting them is left to the implementation. A new flag needs both a member here and
        /// logic that sets it.
        /// </summary>
        bool AddonAuditDeleteEntry { get; }

        bool AddonCanExportObnevioPages { get; }

        bool AddonCanExportLfImagesAsPdf { get; }

        bool AddonCanGetEntryAncestors { get; }

        bool AddonCanRefreshSearchListing { get; }

        bool AddonCanReplaceEdoc { get; }

        bool AddonCanRetrieveFieldList { get; }

        bool AddonHasAnnotationFeature { get; }

        bool AddonHasBPFeature { get; }

        bool AddonHasDeletePageFeature { get; }

        bool AddonHasEntryLastDateFeature { get; }

        bool AddonHasEntryPathFeature { get; }

        bool AddonHasEntrySummaryLastDateFeature { get; }

        bool AddonHasHTMLContextHitFeature { get; }

        bool AddonHasImageTextGenerationFeature { get; }

        bool AddonHasMovePageFeature { get; }

        bool AddonHasRecentFeature { get; }

        bool AddonHasRenameLibraryFeature { get; }

        bool AddonHasReportExportReasonFeature { get; }

        bool AddonHasSearchAnnotationFeature { get; }

        bool AddonHasSearchWithinFolderFeature { get; }

        bool AddonHasShowTemplateColorInListFeature { get; }

        bool AddonHasStarredFeature { get; }

        bool AddonSupportAnnotationReason { get; }

        bool AddonSupportAsyncTask { get; }

        bool AddonSupportAttributedSearch { get; }

        bool AddonSupportBitmapAnnotation { get; }

        bool AddonSupportCloudImport { get; }

        bool AddonSupportCreateTextModeAnnotation { get; }

        bool AddonSupportDetailedSavedSearch { get; }

        bool AddonSupportDetailedSearchResultContext { get; }

        bool AddonSupportDigitalSignature { get; }

        bool AddonSupportDownloadAttachment { get; }

        bool AddonSupportDynamicTiling { get; }

        bool AddonSupportEditAnnotations { get; }

        bool AddonSupportEditOCRText { get; }

        bool AddonSupportFolderOffline { get; }

        bool AddonSupportFormsNotification { get; }

        bool AddonSupportGeoLocation { get; }

        bool AddonSupportGeoLocationDescriptionSearch { get; }

        bool AddonSupportGetPageId { get; }

        bool AddonSupportNoTemplateAssignedSearch { get; }

        bool AddonSupportPartialLocking { get; }

        bool AddonSupportRepositorySorting { get; }

        bool AddonSupportSaveSearch { get; }

        bool AddonSupportsSavedSearch { get; }

        bool AddonSupportStickyNoteHistory { get; }

        WebAnnotationReason[] AnnotationReasons { get; set; }

        bool AppendLink { get; set; }

        string AppStoreURL { get; set; }

        string AttemptedRepoSwitchName { get; set; }

        string BingMapsAPIKey { get; set; }

        bool BlockBp { get; set; }

        bool CanEditTag { get; set; }

        bool CanShowMapControl { get; }

        bool CISConfigured { get; set; }

        EsriMapSettingDataContract CurrentEsriMap { get; set; }

        MapProviderType CurrentMapProvider { get; set; }

        /// <summary>
        /// CurrentRepositoryId and CurRepoId, like CurrentUserId and CurUserId, are separate
        /// get-only members, and the contract does not say whether each pair returns the same
        /// value.
        /// </summary>
        string CurrentRepositoryId { get; }

        string CurrentUserId { get; }

        string CurRepoId { get; }

        string CurUserId { get; }

        DocumentViewerToolbarAction[] CustomizedDocumentViewerToolbarActions { get; set; }

        int DefaultEdocImportFolder { get; set; }

        string DefaultMessage { get; set; }

        int DefaultProfileID { get; set; }

        int DefaultTemplateID { get; set; }

        string DefaultTemplateName { get; set; }

        int DefaultVolumeID { get; set; }

        bool DisableEmailLink { get; set; }

        bool DisableExports { get; set; }

        bool DisableImageProcessing { get; set; }

        bool DisableRememberMe { get; set; }

        bool DisableVolume { get; set; }

        bool EnableGeoField { get; set; }

        bool EncryptEdoc { get; set; }

        bool EnforcePasscode { get; set; }

        string EsriGeocodingServiceUrl { get; set; }

        /// <summary>
        /// Typed by a class nested in the concrete UserSettingsManager, so this contract depends on
        /// that class.
        /// </summary>
        UserSettingsManager.EsriLicenseInfo EsriLicense { get; set; }

        List<EsriMapSettingDataContract> EsriMaps { get; set; }

        /// <summary>
        /// A list of FeatureInfo sits beside HasFeature(FeatureRight), as the PrivilegesFlag string
        /// sits beside HasPrivilege; how the checks are answered is left to the implementation.
        /// </summary>
        List<FeatureInfo> FeatureInfos { get; set; }

        FormServerSettings FirstFormServerSettings { get; }

        /// <summary>
        /// As a KeyValuePair struct this can never be null, so it cannot signal an empty volume
        /// set; VolumeCount is the member that tells emptiness apart.
        /// </summary>
        KeyValuePair<int, string> FirstVolume { get; }

        bool FormsSupportAutoOffline { get; }

        bool FormsSupportBulkActions { get; }

        bool FormsSupportKeepingDrafts { get; }

        bool FormsSupportLookupTable { get; }

        bool FormsSupportOfflineForms { get; }

        bool FormsSupportTaskReassign { get; }

        bool IsPA { get; }

        string FormUrl { get; }

        string FormUsername { get; }

        int GeoFieldId { get; set; }

        bool GeoLocationFeatureEnabled { get; }

        string GoogleAPIKey { get; set; }

        string GoogleAPIKeyiOS { get; set; }

        string GoogleAPIKeyJavascript { get; set; }

        bool GoogleDriveConfigured { get; set; }

        string GooglePlayStoreURL { get; set; }

        bool HasAnnotationReasons { get; }

        bool HasFormServer { get; }

        bool HasPromptedBiometrics { get; set; }

        bool HideSearchStreaming { get; set; }

        int IdleTimeout { get; set; }

        bool IncludeWALink { get; set; }

        bool IsDemoMode { get; set; }

        bool IsEsriSettingsValid { get; }

        bool IsFormLoggedIn { get; }

        /// <summary>
        /// Version checks come as read-only bools, one per threshold in the name, rather than as a
        /// compare method, so a new threshold means a new member. WSVersion and ServerVersion are
        /// the version strings exposed as settable values.
        /// </summary>
        bool IsFormsVersion100AndUp { get; }

        bool IsFormsVersion101AndUp { get; }

        bool IsFormsVersion102AndUp { get; }

        bool IsFormsVersion1031AndUp { get; }

        bool IsFormsVersion103AndUp { get; }

        bool IsFormsVersion104AndUp { get; }

        bool IsFormsVersion1044AndUp { get; }

        bool IsFormsVersion921AndUp { get; }

        bool IsReadOnly { get; set; }

        bool IsServerVersion100AndUp { get; }

        bool IsServerVersion103AndUp { get; }

        bool IsServerVersion104AndUp { get; }

        bool IsServerVersion90AndUp { get; }

        bool IsWSVersion1000AndUp { get; }

        bool IsWSVersion1010AndUp { get; }

        bool IsWSVersion1020AndUp { get; }

        bool IsWSVersion1021AndUp { get; }

        bool IsWSVersion1030AndUp { get; }

        bool IsWSVersion1031AndUp { get; }

        bool IsWSVersion1032AndUp { get; }

        bool IsWSVersion1040AndUp { get; }

        bool IsWSVersion1041AndUp { get; }

        bool IsWSVersion1042AndUp { get; }

        bool IsWSVersion82Up { get; }

        bool IsWSVersion89AndUp { get; }

        bool IsWSVersion90AndUp { get; }

        bool IsWSVersion911AndUp { get; }

        bool IsWSVersion91AndUp { get; }

        bool IsWSVersion921AndUp { get; }

        System.DateTime LastDocSyncTime { get; set; }

        bool ListSortingDifferentForEachFolder { get; set; }

        ILocalRepository LocalRepo { get; }

        /// <summary>
        /// LoggedIn and IsFormLoggedIn are get-only while RepositoryLoggedIn is settable.
        /// IHasLoggedInDC gives each data contract its own settable LoggedIn.
        /// </summary>
        bool LoggedIn { get; }

        bool OneDriveBusinessConfigured { get; set; }

        bool OneDriveConfigured { get; set; }

        bool PasswordExpired { get; set; }

        int PollPeriod { get; set; }

        string PrivilegesFlag { get; set; }

        QuickSearchOption QuickSearchOption { get; set; }

        string RepoDisplayName { get; set; }

        string RepoGUID { get; set; }

        string RepoName { get; set; }

        bool RepositoryLoggedIn { get; set; }

        /// <summary>
        /// Nullable like IRepositoryDC.SaveStickyNoteHistory, so it has an unset state besides true
        /// and false. EnableGeoField, VersionTracking and HideSearchStreaming are bool? on
        /// IRepositoryDC but plain bool here, so copying them across needs a value chosen for null.
        /// </summary>
        bool? SaveStickyNoteHistory { get; set; }

        bool SaveToGallery { get; set; }

        bool ServerHasBPFeature { get; }

        bool ServerHasDigitalSignature { get; set; }

        bool ServerSupportGeoLocation { get; }

        bool ServerSupportGeoLocationDescriptionSearch { get; }

        bool ServerSupportPartialLocking { get; }

        bool ServerSupportDoubleAuthentication { get; }

        string ServerVersion { get; set; }

        string UniqueID { get; set; }

        bool UseBiometrics { get; set; }

        string Username { get; set; }

        string UserSID { get; set; }

        bool UseUnsavedProcessingProfile { get; set; }

        bool VersionTracking { get; set; }

        int VolumeCount { get; }

        int VolumeID { get; set; }

        string WABaseURL { get; set; }

        WOPISetting WOPISetting { get; set; }

        string WrappedRepoName { get; }

        string WSVersion { get; set; }

        event System.EventHandler CISListProvidersUpdated;

        event System.EventHandler CurrentEsriMapChanged;

        /// <summary>
        /// Typed EventHandler&lt;MapProviderType&gt;, so handlers receive a provider value as the
        /// event argument instead of reading CurrentMapProvider.
        /// </summary>
        event System.EventHandler<MapProviderType> CurrentProviderChanged;

        /// <summary>
        /// Adding returns a Task while IsServerHostTrusted answers synchronously for a host string.
        /// The contract gives no promise that a check made before that Task finishes sees the host.
        /// </summary>
        Task AddToTrustedHostListAsync(string host);

        /// <summary>
        /// The idle timer members take no arguments; IdleTimeout is the settable value beside them,
        /// in units the contract does not state.
        /// </summary>
        void CancelIdleTimer();

        void ClearAllVolumes();

        FormServerSettings GetSettingsForFormServer(string formServer);

        /// <summary>
        /// Returns int?, so a name lookup can report no match with null, while GetVolumeName maps
        /// an id back to a string.
        /// </summary>
        int? GetVolumeID(string vname);

        string GetVolumeName(int vid);

        IEnumerable<string> GetVolumeNames();

        Dictionary<int, string> GetVolumes();

        IEnumerable<int> GetVolumIDs();

        bool HasFeature(FeatureRight rightID);

        bool HasPrivilege(Privileges prID);

        bool HasVolume(int id);

        bool IsServerHostTrusted(string host);

        /// <summary>
        /// Returns void, so callers cannot await completion; CISListProvidersUpdated and
        /// CISConfigured are the members sharing its CIS prefix.
        /// </summary>
        void LoadCISProvidersAsync();

        void LoadEsriLicense();

        void ReloadAvailableProviders();

        void ResetSearchSettings();

        /// <summary>
        /// Takes a Dictionary&lt;int, string&gt;, the same shape as IRepositoryDC.VolumeList and
        /// the GetVolumes result.
        /// </summary>
        void ResetVolumes(Dictionary<int, string> volumes);

        void RestoreLoginInformation();

        void SaveSettingForFormServer(string formServer, IFormServerDC responseData);

        void SaveSettingForRepository(string repository, IRepositoryDC responseData);

        void SaveSettingFromLoginResponseAsync(LoginCommonResponse responseData);

        void SaveVolumeIDAndName(int vid, string vname);

        void StartIdleTimer();

        /// <summary>
        /// Failure is reported with an Error to the failedAction callback rather than by return
        /// value or Task; UnsubscribeRepoNotification takes no token.
        /// </summary>
        void SubscribeRepoNotification(string token, System.Action<Error> failedAction);

        void UnsubscribeRepoNotification();

        void SetRepoGUID(string repoGUID);

        bool IsFileShareEnabled { get; set; }

        bool UsePAMockData { get; set; }

        string PAUserId { get; set; }

        void HandleOfflineSyncFormsAsync();

        void HandleOfflineSyncRepo();

        bool IsLandingPageEnabled { get; set; }

        bool IsFormSyncRunning { get; set; }

        string FormsXsrfToken { get; set; }
    }
}
