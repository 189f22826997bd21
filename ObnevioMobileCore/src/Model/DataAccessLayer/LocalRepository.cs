/*
 * Persists app settings and login state as key/value rows, each a LocalEntity whose Value is text.
 * Every typed property maps to one key constant and goes through the private helpers: SetValue
 * saves the value's ToString() text, or null, as a new entity, and the Get helpers find the row by
 * scanning all entities, parse the text, and fall back to a per-property default when the row is
 * missing or doesn't parse. Some setters do more than store: enabling logging starts a log upload,
 * and turning developer mode off resets the cloud URL before raising DeveloperModeChanged. The
 * passcode lives either in the platform secure store or as a hash here.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Search;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    public class LocalRepository : EntityRepository<LocalEntity>, ILocalRepository
    {
        //Keys for storage
        private const string KeyUniqueID = "UniqueID";
        /// <summary>
        /// These strings are the stored row keys, so saved data is found only by exact text;
        /// changing a string leaves earlier values unread and the property falls back to its
        /// default. Several strings differ from their constant names and are matched exactly as
        /// written.
        /// </summary>
        private const string KeyDefaultProfileID = "ProfileID";
        private const string KeySearchOption = "SearchOption";
        private const string KeyShowAnnotation = "ShowAnnotation";
        private const string KeyUploadUsingWifiOnly = "UploadUsingWifiOnly";
        private const string KeySaveToGallery = "SaveToGallery";
        private const string KeyAppVersion = "AppVersion";
        private const string KeyUsePasscode = "UsePasscode";
        private const string KeyUseBiometrics = "UseBiometrics";
        private const string KeyHasPromptedBiometrics = "ShouldHasPromptedBiometrics";
        private const string KeyShowToggleBiometrics = "ShouldShowToggleBiometrics";
        private const string KeyEnforcePasscode = "EnforcePasscode";
        private const string KeyPasscode = "Passcode";
        private const string KeyHasShownReadOnlyTextDocWarning = "HasShownReadOnlyTextDocWarning";
        private const string KeyDefaultHistorySort = "DefaultHistorySort";
        private const string KeyDefaultHistoryInvolvingMeSort = "DefaultHistoryInvolvingMeSort";
        private const string KeyDefaultTasksSort = "DefaultTasksSort";
        private const string KeyDefaultTasksDraftSort = "DefaultTasksDraftSort";
        private const string KeyDefaultTasksAvailableSort = "DefaultTasksAvailableSort";
        private const string KeyDefaultTasksCompletedSort = "DefaultTasksCompletedSort";
        private const string KeyDefaultOfflineTab = "DefaultOfflineTab";
        private const string KeyIsCameraDocumentMode = "IsCameraDocumentMode";
        private const string KeyDefaultOfflineFormTab = "DefaultOfflineFormTab";
        private const string KeyDefaultOfflineSection = "DefaultOfflineSection";
        private const string KeyAutoLoadNextTask = "AutoLoadNextTask";
        private const string KeyAutoRemoveOfflineForms = "AutoRemoveOfflineForms";
        private const string KeyAutoOfflineForms = "AutoOfflineForms";
        private const string KeyDefaultOfflineInboxSort = "DefaultOfflineInboxSort";
        private const string KeyDefaultOfflineDraftSort = "DefaultOfflineDraftSort";
        private const string KeyDefaultOfflineOutboxSort = "DefaultOfflineOutboxSort";
        private const string KeyEventTrackingEnabled = "EventTrackingEnable";
        private const string KeyEventTrackingNotSetYet = "EventTrackingNotSetYet";
        private const string KeyUseStreamSearch = "UseStreamSearch";
        private const string KeyLastUsedCertificateHandle = "LastUsedCertificateHandle";
        private const string KeyLastUsedSignitureImageData = "LastUsedSignitureImageData";
        private const string KeyUseDeviceExternalStorage = "UseDeviceExternalStorage";
        private const string KeyEnableAppLog = "EnableAppLog";
        private const string KeyAppLogLevel = "AppLogLevel";
        private const string KeyDeveloperMode = "DeveloperMode";
        private const string KeyCloudUrl = "CloudUrl";
        private const string KeyAutoSync = "AutoSync";
        private const string KeySegmentEnabled = "SegmentEnabled";
        /// <summary>
        /// Joined with a caller's dialog key by GetDismissableDialog and SetDismissableDialog so
        /// each dialog gets its own row; dialog key X maps to the row key DismissableDialog_X.
        /// </summary>
        private const string KeyDismissableDialogPrefix = "DismissableDialog_";
        private const string KeySecurityUpgraded = "SecurityUpgraded";
        private const string KeyLoggedInRepositoryInformation = "LoggedInRepositoryInformation";
        private const string KeyLoggedInFormsInformation = "LoggedInFormsInformation";
        private const string KeyLoggedInMobileServerInformation = "LoggedInMobileServerInformation";
        private const string KeyLoggedInMobileServerCookies = "LoggedInMobileServerCookies";
        private const string KeyRepositoryListInformation = "RepositoryListInformation";
        private const string KeyEsriLicense = "EsriLicense";

        /// <summary>
        /// Enumerates every stored entity and returns the first whose Key equals the argument with
        /// ordinal, case-sensitive string equality, or null when none does. Every typed getter goes
        /// through here, so each property read costs one full enumeration; if several rows share a
        /// key, whichever GetEntities yields first wins.
        /// </summary>
        public LocalEntity GetEntity(string key)
        {
            return this.GetEntities().FirstOrDefault(e => e.Key == key);
        }

        /// <summary>
        /// Reads as the empty string until something is stored, through GetStringValue's default.
        /// </summary>
        public string UniqueID
        {
            get
            {
                return GetStringValue(KeyUniqueID);
            }
            set
            {
                this.SetValue(KeyUniqueID, value);
            }
        }

        /// <summary>
        /// Reads 0 when the row is missing or its text isn't an integer.
        /// </summary>
        public int DefaultProfileID
        {
            get
            {
                return GetIntValue(KeyDefaultProfileID);
            }
            set
            {
                this.SetValue(KeyDefaultProfileID, value);
            }
        }

        /// <summary>
        /// Kept as the enum's integer; with no row the getter returns (QuickSearchOption)0.
        /// </summary>
        public QuickSearchOption SearchOption
        {
            get
            {
                return (QuickSearchOption)GetIntValue(KeySearchOption);
            }
            set
            {
                this.SetValue(KeySearchOption, (int)value);
            }
        }

        /// <summary>
        /// Reading has a side effect: it compares the stored app version with the running
        /// VersionString and saves the running one when they differ, so it returns false once per
        /// new version and true afterwards. Example: stored a, running b gives false and stores b;
        /// the next read gives true. With no row it creates one and returns false.
        /// </summary>
        public bool HasShownTutorial
        {
            get
            {
                var versionEntity = this.GetEntity(KeyAppVersion);
                var currentVersion = Mvx.IoCProvider.Resolve<IDeviceUtil>().VersionString;

                if (versionEntity == null)
                {
                    versionEntity = new LocalEntity(KeyAppVersion)
                    {
                        Value = currentVersion
                    };
                    this.SaveEntity(versionEntity);
                    return false;
                }
                else
                {
                    try
                    {
                        // A null stored Value makes Equals throw; the catch then returns false
                        // without rewriting the row, so every read keeps returning false while the
                        // row holds null.
                        bool result = (versionEntity.Value.Equals(currentVersion));

                        if (!result)
                        {
                            versionEntity.Value = currentVersion;
                            this.SaveEntity(versionEntity);
                        }
                        return result;

                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Defaults to false when unset or unparsable, as do the flags below that pass no default.
        /// </summary>
        public bool IsCameraDocumentMode
        {
            get
            {
                return GetBooleanValue(KeyIsCameraDocumentMode);
            }
            set
            {
                this.SetValue(KeyIsCameraDocumentMode, value);
            }
        }

        /// <summary>
        /// Unlike most flags here this reads true until something stores false.
        /// </summary>
        public bool ShowAnnotation
        {
            get
            {
                return GetBooleanValue(KeyShowAnnotation, true);
            }
            set
            {
                this.SetValue(KeyShowAnnotation, value);
            }
        }

        public bool UseStreamSearch
        {
            get
            {
                return GetBooleanValue(KeyUseStreamSearch, false);
            }
            set
            {
                this.SetValue(KeyUseStreamSearch, value);
            }
        }

        /// <summary>
        /// Reads false until set; EventTrackingNotSetYet below tracks separately whether a choice
        /// was made.
        /// </summary>
        public bool EventTrackingEnabled
        {
            get
            {
                return GetBooleanValue(KeyEventTrackingEnabled, false);
            }
            set
            {
                this.SetValue(KeyEventTrackingEnabled, value);
            }
        }

        /// <summary>
        /// Defaults to true, so it stays true until a caller stores false; nothing here links it to
        /// EventTrackingEnabled.
        /// </summary>
        public bool EventTrackingNotSetYet
        {
            get
            {
                return GetBooleanValue(KeyEventTrackingNotSetYet, true);
            }
            set
            {
                this.SetValue(KeyEventTrackingNotSetYet, value);
            }
        }

        public bool SaveToGallery
        {
            get
            {
                return GetBooleanValue(KeySaveToGallery);
            }
            set
            {
                this.SetValue(KeySaveToGallery, value);
            }
        }

        public bool UploadUsingWifiOnly
        {
            get
            {
                return GetBooleanValue(KeyUploadUsingWifiOnly);
            }
            set
            {
                this.SetValue(KeyUploadUsingWifiOnly, value);
            }
        }

        /// <summary>
        /// Only the on/off flag; the passcode itself is written by SetPasscode and checked by
        /// ValidatePasscode.
        /// </summary>
        public bool UsePasscode
        {
            get
            {
                return GetBooleanValue(KeyUsePasscode);
            }
            set
            {
                this.SetValue(KeyUsePasscode, value);
            }
        }

        public bool UseBiometrics
        {
            get
            {
                return GetBooleanValue(KeyUseBiometrics);
            }
            set
            {
                this.SetValue(KeyUseBiometrics, value);
            }
        }

        public bool HasPromptedBiometrics
        {
            get
            {
                return GetBooleanValue(KeyHasPromptedBiometrics);
            }
            set
            {
                this.SetValue(KeyHasPromptedBiometrics, value);
            }
        }

        public bool ShowToggleBiometrics
        {
            get
            {
                return GetBooleanValue(KeyShowToggleBiometrics);
            }
            set
            {
                this.SetValue(KeyShowToggleBiometrics, value);
            }
        }

        /// <summary>
        /// Stored independently of UsePasscode; nothing here keeps the two flags consistent.
        /// </summary>
        public bool EnforcePasscode
        {
            get
            {
                return GetBooleanValue(KeyEnforcePasscode);
            }
            set
            {
                this.SetValue(KeyEnforcePasscode, value);
            }
        }

        public bool AutoLoadNextTask
        {
            get
            {
                return GetBooleanValue(KeyAutoLoadNextTask);
            }
            set
            {
                this.SetValue(KeyAutoLoadNextTask, value);
            }
        }

        /// <summary>
        /// Defaults to true, like AutoOfflineForms below.
        /// </summary>
        public bool AutoRemoveOfflineForms
        {
            get
            {
                return GetBooleanValue(KeyAutoRemoveOfflineForms, true);
            }
            set
            {
                this.SetValue(KeyAutoRemoveOfflineForms, value);
            }
        }

        public bool AutoOfflineForms
        {
            get
            {
                return GetBooleanValue(KeyAutoOfflineForms, true);
            }
            set
            {
                this.SetValue(KeyAutoOfflineForms, value);
            }
        }

        /// <summary>
        /// Checks the secure store first when the platform supports it and compares the plaintext
        /// with ordinal string equality. Only when secure storage is unsupported, holds no value or
        /// throws does it hash the input and compare that with the hash read back as an integer
        /// from the Passcode row here.
        /// </summary>
        public bool ValidatePasscode(string passcode)
        {
            var util = Mvx.IoCProvider.Resolve<ISecurityUtil>();

            if (util.CanSetSecureValue)
            {
                try
                {
                    var value = util.GetSecureValue(KeyPasscode);

                    if (value != null)
                    {
                        // Once a secure value exists it decides the result alone; the hash row is
                        // not consulted even if it holds something different.
                        return (value == passcode);
                    }
                }
                catch (Exception e)
                {
                    // there was a problem getting the value
                    // so passcode will fall to comparison against the stored hash
                }
            }
            // the security utility cannot retrieve a passcode
            // or there was no passcode in secure storage to retrieve

            var hash = Mvx.IoCProvider.Resolve<IDeviceUtil>()
                                      .ProduceHashCode(passcode);
            // GetIntValue yields 0 for a missing or non-numeric row, so that is what the input's
            // hash is compared against in that case.
            return (GetIntValue(KeyPasscode) == hash);
        }

        /// <summary>
        /// Writes the plaintext to the secure store when possible; if that throws, or secure
        /// storage is unsupported, it stores the passcode's hash text in the Passcode row instead.
        /// A successful secure write leaves any earlier hash row as it was, and ValidatePasscode
        /// will prefer the secure value.
        /// </summary>
        public void SetPasscode(string passcode)
        {
            var util = Mvx.IoCProvider.Resolve<ISecurityUtil>();

            if (util.CanSetSecureValue)
            {
                try
                {
                    util.SetSecureValue(KeyPasscode, passcode);
                }
                catch (Exception e)
                {
                    // there was a problem setting the value
                    // so set to preferences (less secure)
                    SetValue(KeyPasscode, Mvx.IoCProvider.Resolve<IDeviceUtil>()
                                  .ProduceHashCode(passcode)
                    );
                }
            }
            else
            {
                // since we can't set securely, set to preferences (less secure)
                SetValue(KeyPasscode, Mvx.IoCProvider.Resolve<IDeviceUtil>()
                              .ProduceHashCode(passcode)
                );
            }
        }

        /// <summary>
        /// Copies the secure-store passcode into the Passcode row as its hash, overwriting any hash
        /// there; the secure value itself stays in place. A missing secure value, or any exception
        /// from the secure store, leaves the rows unchanged.
        /// </summary>
        public void MigratePasscode()
        {
            var util = Mvx.IoCProvider.Resolve<ISecurityUtil>();
            try
            {
                var value = util.GetSecureValue(KeyPasscode);

                if (value != null)
                {
                    // overwrite hashed
                    this.SetValue(KeyPasscode, Mvx.IoCProvider.Resolve<IDeviceUtil>()
                                                  .ProduceHashCode(value));
                }
            }
            catch (Exception)
            {
                // there was a problem getting the value
            }
        }

        public bool HasShownReadOnlyTextDocWarning
        {
            get
            {
                return GetBooleanValue(KeyHasShownReadOnlyTextDocWarning);
            }
            set
            {
                this.SetValue(KeyHasShownReadOnlyTextDocWarning, value);
            }
        }

        /// <summary>
        /// Reads 0 when unset; the other sort properties below each carry their own fallback
        /// number.
        /// </summary>
        public int DefaultTasksSort
        {
            get
            {
                return GetIntValue(KeyDefaultTasksSort);
            }
            set
            {
                this.SetValue(KeyDefaultTasksSort, value);
            }
        }
        /// <summary>
        /// Falls back to 13 when the row is missing or unparsable; the number is handed to callers
        /// as stored.
        /// </summary>
        public int DefaultTasksDraftsSort
        {
            get
            {
                return GetIntValue(KeyDefaultTasksDraftSort, 13);
            }
            set
            {
                this.SetValue(KeyDefaultTasksDraftSort, value);
            }
        }
        /// <summary>
        /// Falls back to 1 when unset or unparsable.
        /// </summary>
        public int DefaultTasksAvailableSort
        {
            get
            {
                return GetIntValue(KeyDefaultTasksAvailableSort, 1);
            }
            set
            {
                this.SetValue(KeyDefaultTasksAvailableSort, value);
            }
        }
        /// <summary>
        /// Falls back to 8 when unset or unparsable.
        /// </summary>
        public int DefaultTasksCompletedSort
        {
            get
            {
                return GetIntValue(KeyDefaultTasksCompletedSort, 8);
            }
            set
            {
                this.SetValue(KeyDefaultTasksCompletedSort, value);
            }
        }
        /// <summary>
        /// Falls back to 12 when unset or unparsable, the same as DefaultHistoryInvolvingMeSort.
        /// </summary>
        public int DefaultHistorySort
        {
            get
            {
                return GetIntValue(KeyDefaultHistorySort, 12);
            }
            set
            {
                this.SetValue(KeyDefaultHistorySort, value);
            }
        }
        public int DefaultHistoryInvolvingMeSort
        {
            get
            {
                return GetIntValue(KeyDefaultHistoryInvolvingMeSort, 12);
            }
            set
            {
                this.SetValue(KeyDefaultHistoryInvolvingMeSort, value);
            }
        }
        /// <summary>
        /// Reads 0 when unset, like the offline form tab and section properties that follow.
        /// </summary>
        public int DefaultOfflineTab
        {
            get
            {
                return GetIntValue(KeyDefaultOfflineTab);
            }
            set
            {
                this.SetValue(KeyDefaultOfflineTab, value);
            }
        }
        public int DefaultOfflineFormTab
        {
            get
            {
                return GetIntValue(KeyDefaultOfflineFormTab);
            }
            set
            {
                this.SetValue(KeyDefaultOfflineFormTab, value);
            }
        }
        public int DefaultOfflineSection
        {
            get
            {
                return GetIntValue(KeyDefaultOfflineSection);
            }
            set
            {
                this.SetValue(KeyDefaultOfflineSection, value);
            }
        }
        /// <summary>
        /// Falls back to -1 when unset, unlike the 0 fallback of the offline tab and section
        /// properties; the outbox and draft sorts do the same.
        /// </summary>
        public int DefaultOfflineInboxSort
        {
            get
            {
                return GetIntValue(KeyDefaultOfflineInboxSort, -1);
            }
            set
            {
                this.SetValue(KeyDefaultOfflineInboxSort, value);
            }
        }
        public int DefaultOfflineDraftSort
        {
            get
            {
                return GetIntValue(KeyDefaultOfflineDraftSort, -1);
            }
            set
            {
                this.SetValue(KeyDefaultOfflineDraftSort, value);
            }
        }
        public int DefaultOfflineOutboxSort
        {
            get
            {
                return GetIntValue(KeyDefaultOfflineOutboxSort, -1);
            }
            set
            {
                this.SetValue(KeyDefaultOfflineOutboxSort, value);
            }
        }

        /// <summary>
        /// Defaults to null rather than the empty string, so a never-set value reads null while one
        /// set to empty text reads empty; storing null reads back as null too.
        /// </summary>
        public string LastUsedCertificateHandle
        {
            get
            {
                return GetStringValue(KeyLastUsedCertificateHandle, null);
            }
            set
            {
                this.SetValue(KeyLastUsedCertificateHandle, value);
            }
        }

        public string LastUsedSignitureImageData
        {
            get
            {
                return GetStringValue(KeyLastUsedSignitureImageData, null);
            }
            set
            {
                this.SetValue(KeyLastUsedSignitureImageData, value);
            }
        }

        /// <summary>
        /// Storing null writes a row with a null Value; reading it back makes bool.Parse throw and
        /// the catch returns null, so clearing the choice reads the same as never choosing.
        /// </summary>
        public bool? UseDeviceExternalStorage
        {
            get
            {
                //When null, user has not made choice yet
                return GetNullableBooleanValue(KeyUseDeviceExternalStorage);
            }
            set
            {
                this.SetValue(KeyUseDeviceExternalStorage, value);
            }
        }

        /// <summary>
        /// Setting true also starts UploadAllLogs(false) on a thread-pool task that is neither
        /// awaited nor observed, so the setter returns before the upload finishes and its failures
        /// don't reach the caller. The upload starts on every assignment of true, even when logging
        /// was already on.
        /// </summary>
        public bool AppLoggingEnabled
        {
            get
            {
                return GetBooleanValue(KeyEnableAppLog, false);
            }
            set
            {
                this.SetValue(KeyEnableAppLog, value);
                if (value)
                {
                    Task.Run(() => Mvx.IoCProvider.Resolve<ILogManager>().UploadAllLogs(false));
                }
            }
        }

        /// <summary>
        /// Kept as the enum's integer and read back as (AppLogLevel)4 when unset or unparsable.
        /// </summary>
        public AppLogLevel LogLevel
        {
            get
            {
                return (AppLogLevel)GetIntValue(KeyAppLogLevel, 4);
            }
            set
            {
                this.SetValue(KeyAppLogLevel, (int)value);
            }
        }

        /// <summary>
        /// Raised by the DeveloperMode setter after every assignment, whether or not the value
        /// changed.
        /// </summary>
        public event EventHandler DeveloperModeChanged;
        public bool DeveloperMode
        {
            get
            {
                return GetBooleanValue(KeyDeveloperMode, false);
            }
            set
            {
                this.SetValue(KeyDeveloperMode, value);
                // Reads the stored value back rather than using value; when off, CloudUrl is reset
                // to the first CloudVPCs entry before the event fires, so handlers already see the
                // reset URL.
                if (!DeveloperMode)
                {
                    CloudUrl = CloudVPCs[0];
                }
                DeveloperModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool SecurityUpgraded
        {
            get
            {
                return GetBooleanValue(KeySecurityUpgraded, false);
            }
            set
            {
                this.SetValue(KeySecurityUpgraded, value);
            }
        }

        /// <summary>
        /// Reads true until something stores false.
        /// </summary>
        public bool AutoSyncOfflineDocuments
        {
            get
            {
                return GetBooleanValue(KeyAutoSync, true);
            }
            set
            {
                this.SetValue(KeyAutoSync, value);
            }
        }

        /// <summary>
        /// The login strings here read as empty text when unset; ResetLoginInformation clears four
        /// of them together.
        /// </summary>
        public string LoggedInRepositoryInformation
        {
            get
            {
                return GetStringValue(KeyLoggedInRepositoryInformation);
            }
            set
            {
                this.SetValue(KeyLoggedInRepositoryInformation, value);
            }
        }

        public string LoggedInFormsInformation
        {
            get
            {
                return GetStringValue(KeyLoggedInFormsInformation);
            }
            set
            {
                this.SetValue(KeyLoggedInFormsInformation, value);
            }
        }

        public string LoggedInMobileServerInformation
        {
            get
            {
                return GetStringValue(KeyLoggedInMobileServerInformation);
            }
            set
            {
                this.SetValue(KeyLoggedInMobileServerInformation, value);
            }
        }

        public string LoggedInMobileServerCookies
        {
            get
            {
                return GetStringValue(KeyLoggedInMobileServerCookies);
            }
            set
            {
                this.SetValue(KeyLoggedInMobileServerCookies, value);
            }
        }

        public string RepositoryListInformation
        {
            get
            {
                return GetStringValue(KeyRepositoryListInformation);
            }
            set
            {
                this.SetValue(KeyRepositoryListInformation, value);
            }
        }

        /// <summary>
        /// Writes empty strings rather than removing rows, so the getters return the same empty
        /// text as when never set. RepositoryListInformation is left as it is.
        /// </summary>
        public void ResetLoginInformation()
        {
            LoggedInRepositoryInformation = "";
            LoggedInFormsInformation = "";
            LoggedInMobileServerInformation = "";
            LoggedInMobileServerCookies = "";
        }

        /// <summary>
        /// Known cloud endpoints, in a fixed order: the first entry is the same text as CloudUrl's
        /// default and is what the DeveloperMode setter resets to. IsCloudHost checks against each
        /// entry's host, and ILocalRepository.CloudUrls hands out this same list object.
        /// </summary>
        private static readonly List<string> CloudVPCs = new List<string> {
          "https://app.cloud.example/Mobile/",
          "https://app.demo.cloud.example/Mobile/",
          "https://app.test.cloud.example/Mobile/",
          "https://app.test-ca.cloud.example/Mobile/",
          "https://app.test-eu.cloud.example/Mobile/",
          "https://app.dev.cloud.example/Mobile/",
          "https://app.dev-ca.cloud.example/Mobile/",
          "https://app.dev-eu.cloud.example/Mobile/",
        };
        /// <summary>
        /// When unset, returns the same text as the first CloudVPCs entry; the setter stores any
        /// string, including ones not in the list.
        /// </summary>
        public string CloudUrl
        {
            get
            {
                return GetStringValue(KeyCloudUrl, "https://app.cloud.example/Mobile/");
            }
            set
            {
                this.SetValue(KeyCloudUrl, value);
            }
        }

        /// <summary>
        /// Returns the static list itself rather than a copy, so changes made through it also
        /// change IsCloudHost and the developer-mode reset.
        /// </summary>
        List<string> ILocalRepository.CloudUrls => CloudVPCs;

        /// <summary>
        /// Expects a bare host name, not a URL: each list entry is parsed with Uri and only its
        /// Host is compared, ignoring case. Null or empty input returns false, and a value that
        /// still carries a scheme or path never matches.
        /// </summary>
        public bool IsCloudHost(string host)
        {
            if (!string.IsNullOrEmpty(host))
            {
                foreach (var url in CloudVPCs)
                {
                    var endpoint = new Uri(url);
                    if (host.Equals(endpoint.Host, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool SegmentEnabled
        {
            get
            {
                return GetBooleanValue(KeySegmentEnabled, true);
            }
            set
            {
                this.SetValue(KeySegmentEnabled, value);
            }
        }

        /// <summary>
        /// Unset dialogs read false. A null dialogKey concatenates as empty, so it maps to the bare
        /// prefix as its key.
        /// </summary>
        public bool GetDismissableDialog(string dialogKey)
        {
            return GetBooleanValue(KeyDismissableDialogPrefix + dialogKey, false);
        }

        public void SetDismissableDialog(string dialogKey, bool value)
        {
            SetValue(KeyDismissableDialogPrefix + dialogKey, value);
        }

        public string EsriLicense
        {
            get
            {
                return GetStringValue(KeyEsriLicense, null);
            }
            set
            {
                this.SetValue(KeyEsriLicense, value);
            }
        }

        /// <summary>
        /// Always builds a fresh LocalEntity for the key and hands it to SaveEntity. Values are
        /// stored as ToString() text: bools as True or False, ints and enum casts as digits, and a
        /// null value, including a null bool?, as a null Value.
        /// </summary>
        private void SetValue(string key, object value)
        {
            var entity = new LocalEntity(key);
            entity.Value = value?.ToString();
            this.SaveEntity(entity);
        }

        /// <summary>
        /// A missing row gives defaultValue, the empty string unless the caller passes another; an
        /// existing row returns its Value as is, even when that is null.
        /// </summary>
        private string GetStringValue(string key, string defaultValue = "")
        {
            var localEntity = GetEntity(key);
            if (localEntity == null)
            {
                return defaultValue;
            }
            else
            {
                return localEntity.Value;
            }
        }

        /// <summary>
        /// bool.Parse accepts True or False in any letter case; anything else, including a null
        /// Value, throws and yields defaultValue. Example: a stored 1 reads as defaultValue, not
        /// true.
        /// </summary>
        private bool GetBooleanValue(string key, bool defaultValue = false)
        {
            var localEntity = GetEntity(key);
            if (localEntity == null)
            {
                return defaultValue;
            }
            else
            {
                try
                {
                    return bool.Parse(localEntity.Value);
                }
                catch (Exception e)
                {
                    return defaultValue;
                }
            }
        }

        /// <summary>
        /// Parses like GetBooleanValue but falls back to null by default, which is how
        /// UseDeviceExternalStorage reports that no choice was made.
        /// </summary>
        private bool? GetNullableBooleanValue(string key, bool? defaultValue = null)
        {
            var localEntity = GetEntity(key);
            if (localEntity == null)
            {
                return defaultValue;
            }
            else
            {
                try
                {
                    return bool.Parse(localEntity.Value);
                }
                catch (Exception e)
                {
                    return defaultValue;
                }
            }
        }

        /// <summary>
        /// Any int.Parse failure, whether text that isn't a number, a null Value, or a number
        /// outside the Int32 range such as 3000000000, returns defaultValue instead of throwing.
        /// </summary>
        private int GetIntValue(string key, int defaultValue = 0)
        {
            var localEntity = GetEntity(key);
            if (localEntity == null)
            {
                return defaultValue;
            }
            else
            {
                try
                {
                    return int.Parse(localEntity.Value);
                }
                catch (Exception e)
                {
                    return defaultValue;
                }
            }
        }
    }
}
