/*
 * Declares the contracts for the mobile core's managers: image and file caching, library listing,
 * forms and notifications, field definitions, image processing, local settings storage, location
 * and logging. Only signatures are declared here. Asynchronous results come back either through
 * Action callbacks, which report failures as Error, or as Tasks. Both cache contracts use
 * FileCacheRequest as the key for requesting, cancelling, removing and remapping entries, and
 * several members take a predicate over FileCacheRequest to act on many entries in one call.
 */
using System;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Form;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Metadata;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Model.BusinessLayer.Search;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Service;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    /// <summary>
    /// T is the type handed to RequestImage's success callback. The FileCacheRequest given to
    /// RequestImage is the value CancelRequest takes to cancel it.
    /// </summary>
    public interface IImageCacheManager<T>
    {
        void CancelRequest(FileCacheRequest request);

        /// <summary>
        /// The result arrives through callbacks rather than a return value: success receives T and
        /// error receives Error. clearPreviousRequests is optional and defaults to true.
        /// </summary>
        void RequestImage(FileCacheRequest request, Action<T> success, Action<Error> error, bool clearPreviousRequests = true);

        /// <summary>
        /// Cancels many requests in one call by matching each FileCacheRequest against the
        /// predicate, instead of passing each request to CancelRequest.
        /// </summary>
        void CancelImagesWithPredicate(Func<FileCacheRequest, bool> predicate);
    }

    public interface ILibraryListManager
    {
        /// <summary>
        /// Returns the list synchronously. RefreshLibraryList returns nothing, so a refreshed list
        /// can only be read by calling this method again.
        /// </summary>
        LibraryList GetLibraryList();

        void RefreshLibraryList();
    }

    public interface IFormBusinessProcessManager
    {
        /// <summary>
        /// Looks a business process up by its int id. StoreBusinessProcessList supplies the entries
        /// as BusinessProcessDC values.
        /// </summary>
        BusinessProcessDC GetBusinessProcessDc(int businessProcessId);

        void StoreBusinessProcessList(List<BusinessProcessDC> list);
    }

    public interface IFormManager
    {
        /// <summary>
        /// Currencies are keyed by int. InitializeFormsCurrencies is declared alongside this
        /// property.
        /// </summary>
        Dictionary<int, FormsCurrency> FormsCurrencies { get; }

        string NotificationToken { get; set; }

        MainInstanceListing SharedMainInstanceListing { get; }

        WorkerResumeListing SharedWorkerResumeListing { get; }

        int TaskCount { get; set; }

        /// <summary>
        /// This method, GetTitleForNotification and IsUrgentForNotification each take the same
        /// NotificationContract and derive one part of a notification from it.
        /// </summary>
        string GetContentForNotification(NotificationContract dc);

        string GetFormServerDisplayName(string url);

        string GetTitleForNotification(NotificationContract dc);

        void InitializeFormsCurrencies();

        bool IsUrgentForNotification(NotificationContract dc);

        /// <summary>
        /// done is optional and defaults to null.
        /// </summary>
        void Poll(Action done = null);

        void SaveFormServer(FormServer server);

        /// <summary>
        /// Only failure is reported back, through failedAction. The signature has no success
        /// callback.
        /// </summary>
        void SubscribeNotification(string token, Action<Error> failedAction, ClientType clientType);

        void UnsubscribeNotification();
    }

    /// <summary>
    /// This non-generic interface covers removal and page rearrangement, while the generic
    /// IImageCacheManager&lt;T&gt; covers requesting and cancelling.
    /// </summary>
    public interface IImageCacheManager
    {
        void RemoveImagesWithPredicate(Func<FileCacheRequest, bool> predicate);

        /// <summary>
        /// map pairs an int with an int, and filter selects which cached requests take part. The
        /// same signature appears on IFileCacheManager.RearrangePages.
        /// </summary>
        void RearrangePages(Dictionary<int, int> map, Func<FileCacheRequest, bool> filter);
    }

    public interface IFileCacheManager
    {
        void CancelRequest(FileCacheRequest request);

        void CancelRequestWithPredicate(Func<FileCacheRequest, bool> predicate);

        string GetLocalPath(FileCacheRequest req);

        /// <summary>
        /// The nullable bool allows a third answer besides encrypted and not encrypted.
        /// </summary>
        bool? IsFileCacheEncrypted(FileCacheRequest request);

        bool IsFileCacheExisted(FileCacheRequest request);

        void RearrangePages(Dictionary<int, int> map, Func<FileCacheRequest, bool> filter);

        void RemoveAllFiles();

        /// <summary>
        /// RemoveFile returns a Task, unlike RemoveFileAtLocation and RemoveFilesWithPredicate,
        /// which return void. includeParentFolder defaults to true in all three.
        /// </summary>
        System.Threading.Tasks.Task RemoveFile(FileCacheRequest request, bool includeParentFolder = true);

        void RemoveFileAtLocation(string location, bool includeParentFolder = true);

        void RemoveFilesWithPredicate(Func<FileCacheRequest, bool> predicate, bool includeParentFolder = true);

        /// <summary>
        /// Progress is optional. With runAsync false the request is not run in the background.
        /// forceRefresh or forceDownload (or preferCache false) drops a cached copy first, so the file
        /// is fetched again. Without an error callback failures are only dropped.
        /// </summary>
        void RequestFile(FileCacheRequest request, Action<FileCacheManager.Result> success, Action<Error> error = null,
            Action<FileCacheManager.Progress> progress = null, bool runAsync = true, bool forceRefresh = false, bool preferCache = true, bool forceDownload = false);

        /// <summary>
        /// success receives a List&lt;string&gt; for the whole batch. error has no default and must
        /// be supplied, while progress is optional.
        /// </summary>
        void RequestFiles(List<FileCacheRequest> requests, Action<List<string>> success, Action<Error> error,
            Action<FileCacheManager.Progress> progress = null);

        /// <summary>
        /// filename defaults to an empty string. The stream variant below takes a callback that is
        /// given a Stream instead of a byte array.
        /// </summary>
        System.Threading.Tasks.Task<FileCacheManager.Result> StoreFileWithContentAsync(FileCacheRequest request, byte[] content, string filename = "");

        System.Threading.Tasks.Task<FileCacheManager.Result> StoreFileWithStreamAsync(FileCacheRequest request, Action<System.IO.Stream> streamAction, string filename = "");

        void UpgradeSecurity();
    }

    public interface IFieldManager
    {
        List<FieldInfo> AllFields { get; }
        int Count { get; }

        /// <summary>
        /// The settable flag pairs with the FieldDownloadComplete event declared below it.
        /// </summary>
        bool FieldDownloadInProgress { get; set; }
        event EventHandler FieldDownloadComplete;

        void Clear();

        void GetAllFields(bool shouldShowError = false);

        List<FieldTokenType> GetAvailableTokens(FieldType type, bool isImport = false);

        /// <summary>
        /// doneAction is required. silent defaults to false and errorAction to null.
        /// </summary>
        void GetFieldDefinitions(List<int> fieldIds, Action doneAction, bool silent = false, Action<Error> errorAction = null);

        /// <summary>
        /// Overloaded to look a field up either by int id or by string name.
        /// </summary>
        FieldInfo GetFieldInfo(int id);

        FieldInfo GetFieldInfo(string name);

        void GetFieldList(int fieldId, Action doneAction);

        void HandleLogout(LogoutMessage message);

        void MergeAndUpdateFieldList(FieldList fields);
    }

    public interface IImageProcessingManager
    {
        bool IsImageProcessingEnabled { get; }

        /// <summary>
        /// Both overloads return the quad as int[] and differ only in their input type.
        /// </summary>
        System.Threading.Tasks.Task<int[]> DetectCropQuad(ImageProcessingRequest image);

        System.Threading.Tasks.Task<int[]> DetectCropQuad(IProcessedImage image);

        /// <summary>
        /// Takes the cropping area as a list of int pairs and answers with a bool.
        /// </summary>
        bool IsCroppingAreaValid(IList<Tuple<int, int>> points);

        System.Threading.Tasks.Task<byte[]> ProcessImageAsync(IImageProcessingRequest image);
    }

    public interface ILocalRepository
    {
        /// <summary>
        /// Nullable, so the setting can be left unset as well as true or false.
        /// </summary>
        bool? UseDeviceExternalStorage { get; set; }

        bool UsePasscode { get; set; }
        /// <summary>
        /// ValidatePasscode checks a given string and returns a bool, while SetPasscode stores one.
        /// MigratePasscode takes no arguments.
        /// </summary>
        bool ValidatePasscode(string passcode);
        void SetPasscode(string passcode);
        void MigratePasscode();

        bool HasShownReadOnlyTextDocWarning { get; set; }

        LocalEntity GetEntity(string key);

        string UniqueID { get; set; }

        int DefaultProfileID { get; set; }

        QuickSearchOption SearchOption { get; set; }

        /// <summary>
        /// Read-only through this interface, unlike most settings here, which can also be set.
        /// </summary>
        bool HasShownTutorial { get; }

        bool IsCameraDocumentMode { get; set; }

        bool ShowAnnotation { get; set; }

        bool UseStreamSearch { get; set; }

        bool EventTrackingEnabled { get; set; }

        bool EventTrackingNotSetYet { get; set; }

        bool SaveToGallery { get; set; }

        bool UploadUsingWifiOnly { get; set; }

        bool UseBiometrics { get; set; }

        bool HasPromptedBiometrics { get; set; }

        bool ShowToggleBiometrics { get; set; }

        bool EnforcePasscode { get; set; }

        int DefaultTasksSort { get; set; }

        int DefaultTasksDraftsSort { get; set; }

        int DefaultTasksAvailableSort { get; set; }

        int DefaultTasksCompletedSort { get; set; }

        int DefaultHistorySort { get; set; }

        int DefaultHistoryInvolvingMeSort { get; set; }

        bool AutoLoadNextTask { get; set; }

        int DefaultOfflineTab { get; set; }

        int DefaultOfflineFormTab { get; set; }

        int DefaultOfflineSection { get; set; }

        int DefaultOfflineInboxSort { get; set; }

        int DefaultOfflineDraftSort { get; set; }

        int DefaultOfflineOutboxSort { get; set; }

        bool AutoRemoveOfflineForms { get; set; }

        bool AutoOfflineForms { get; set; }

        string LastUsedCertificateHandle { get; set; }

        string LastUsedSignitureImageData { get; set; }

        bool AppLoggingEnabled { get; set; }

        AppLogLevel LogLevel { get; set; }

        /// <summary>
        /// DeveloperModeChanged is declared next to the DeveloperMode property it is named after.
        /// </summary>
        event EventHandler DeveloperModeChanged;

        bool DeveloperMode { get; set; }

        bool SecurityUpgraded { get; set; }

        bool AutoSyncOfflineDocuments { get; set; }

        string CloudUrl { get; set; }
        /// <summary>
        /// Read-only list, kept alongside the settable single CloudUrl.
        /// </summary>
        List<string> CloudUrls { get; }

        string LoggedInRepositoryInformation { get; set; }

        string LoggedInFormsInformation { get; set; }

        string LoggedInMobileServerInformation { get; set; }

        string LoggedInMobileServerCookies { get; set; }

        string RepositoryListInformation { get; set; }

        void ResetLoginInformation();

        bool SegmentEnabled { get; set; }

        /// <summary>
        /// Dialog flags are stored and read per string key through this method and
        /// SetDismissableDialog.
        /// </summary>
        bool GetDismissableDialog(string dialogKey);

        void SetDismissableDialog(string dialogKey, bool value);

        string EsriLicense { get; set; }

        bool IsCloudHost(string host);
    }

    public interface ILocationManager
    {
        /// <summary>
        /// The location is a pair of doubles. It can be set directly, and GetCurrentLocation
        /// returns the same kind of pair.
        /// </summary>
        Tuple<double, double> Location { get; set; }

        Tuple<double, double> GetCurrentLocation();

        /// <summary>
        /// StartGeoLocationWatcher and StopGeoLocationWatcher take no arguments and return nothing.
        /// </summary>
        void StartGeoLocationWatcher();

        void StopGeoLocationWatcher();
    }

    public interface ILogManager
    {
        bool HasAppLogs { get; set; }

        bool ShouldUploadLog { get; }

        /// <summary>
        /// HasAppLogsChanged is declared next to the settable HasAppLogs property.
        /// </summary>
        event EventHandler HasAppLogsChanged;

        void SaveLog(AppLog appLog);

        /// <summary>
        /// isFromUploadButton defaults to false.
        /// </summary>
        void UploadAllLogs(bool isFromUploadButton = false);
    }

    public interface IImageProcessingService
    {
        /// <summary>
        /// sampleWidth and sampleHeight are passed with the request, and the blur measure comes
        /// back as a double.
        /// </summary>
        System.Threading.Tasks.Task<double> GetImageBlurValAsync(IImageProcessingRequest request, int sampleWidth, int sampleHeight);

        System.Threading.Tasks.Task<byte[]> GetProcessedImageAsync(IImageProcessingRequest request);

        System.Threading.Tasks.Task<string> GetProcessedImagePathAsync(IImageProcessingRequest request);

        /// <summary>
        /// Unlike the other members of this interface, it runs synchronously, taking a name and raw
        /// bytes and returning a string.
        /// </summary>
        string SetOriginalProcessedImage(IImageProcessingRequest request, string name, byte[] bytes);
    }
}
