using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;
using MvvmCross;
using MvvmCross.Plugin.Messenger;

using Obnevio.Mobile.Core.Model.DataAccessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Search;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Listing;
using Obnevio.Mobile.Core.Network.Upload;
using Obnevio.Mobile.Core.Network.Customize;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Operation.OfflineOperation;
using Obnevio.Mobile.Core.Operation.FormOperation;
using Obnevio.Mobile.Core.Network.Session;
using Obnevio.Mobile.Core.Network.Annotation;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
	/// <summary>
	/// Manage the settings of the application and maintain settings on the device
	/// </summary>
	public class UserSettingsManager : IUserSettingsManager
	{
		/// <summary>
		/// Get the singleton instance of the object
		/// </summary>
		public static UserSettingsManager Instance { get { return _instance; } }
		private static readonly UserSettingsManager _instance = new UserSettingsManager();

		private ILocalRepository _localRepo;

		private readonly TrustedServerHostRepository _hostRepository;

		public UserSettingsManager()
		{
			// A failure to open or read the trusted host store is swallowed, so the manager still
			// starts with an empty trusted list.
			try
			{
				_hostRepository = new TrustedServerHostRepository();
				LoadTrustedServerHosts();
			}
			catch(Exception)
			{
			}

			// The subscription is strong and never disposed, so the singleton keeps receiving
			// logouts for the life of the app.
			Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<LogoutMessage>(message =>
			{
				// Switching forms servers is not a full logout, so repo notifications stay
				// registered.
				if(message.IsSwitchingFormsServer)
				{
					return;
				}
				UnsubscribeRepoNotification();
			}, MvxReference.Strong, null);
		}

		/// <summary>
		/// Save settings using server response.
		/// </summary>
		/// <param name="responseData"></param>
		public async void SaveSettingFromLoginResponseAsync(LoginCommonResponse responseData)
		{
			DisableEmailLink = false;
			WSVersion = responseData.WSVersion;
			AppendLink = responseData.AppendLink;
			AppStoreURL = responseData.AppStoreURL;
			GooglePlayStoreURL = responseData.GooglePlayStoreURL;

			// Esri maps need both the feature switch and a registered IEsriUtil. Setting EsriMaps
			// also selects its first map, or null, as CurrentEsriMap.
			if(Mvx.IoCProvider.Resolve<IFeatureSwitchService>().IsEsriEnabled && Mvx.IoCProvider.CanResolve<IEsriUtil>())
			{
				EsriMaps  = Mvx.IoCProvider.Resolve<IEsriUtil>().GrabPublicItems();
			}
			else
			{
				EsriMaps = null;
			}

			// The license is built whenever the switch is on, even without IEsriUtil. It must be
			// assigned before ReloadAvailableProviders, because choosing the Esri provider loads
			// this license.
			if(Mvx.IoCProvider.Resolve<IFeatureSwitchService>().IsEsriEnabled)
			{
				EsriGeocodingServiceUrl = ArcGISOnlineWorldGeocodingServiceUrl;
				EsriLicense = new EsriLicenseInfo()
				{
					EsriServiceUrl = responseData.EsriServiceUrl,
					EsriClientId = responseData.EsriClientId,
					EsriRedirectUrl = responseData.EsriRedirectUrl,
					EsriLicenseKey = responseData.EsriLicenseKey
				};
			}
			else
			{
				EsriGeocodingServiceUrl = null;
				EsriLicense = null;
			}

			DefaultMessage = responseData.DefaultMessage;
			IncludeWALink = responseData.IncludeWALink;
			WABaseURL = responseData.WABaseURL;

			LocalRepo.AppLoggingEnabled = responseData.AppLoggingEnabled;

			// The drive flags are reset before CIS providers are reloaded. Until
			// LoadCISProvidersAsync completes, all three read false.
			OneDriveConfigured = false;
			OneDriveBusinessConfigured = false;
			GoogleDriveConfigured = false;
			// Cloud import is configured only for on-premise, non-extension sessions with an
			// absolute, well-formed URL. In every other case the URI is cleared and CISConfigured
			// is false, so a value from a previous login does not persist.
			if(!Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud
				&& !string.IsNullOrWhiteSpace(responseData.CloudImportServicesUrl)
				&& Uri.IsWellFormedUriString(responseData.CloudImportServicesUrl, UriKind.Absolute)
				&& !BaseApp.IsExtension)
			{
				BaseWebService.CloudImportServiceUri = new Uri(responseData.CloudImportServicesUrl);
				CISConfigured = true;
				if(BaseWebService.CloudImportServiceUri.Scheme.ToLower()=="https")
				{
					// The CIS host is added to the trusted list first so that the provider request
					// to it is accepted. The provider load is chained in a continuation, so it
					// runs even if adding the host faulted.
					await AddToTrustedHostListAsync(BaseWebService.CloudImportServiceUri.Host).ContinueWith((t)=>
					{
						LoadCISProvidersAsync();
					});
				}
				else
				{
					LoadCISProvidersAsync();
				}
			}
			else
			{
				BaseWebService.CloudImportServiceUri = null;
				CISConfigured = false;
			}

			// With no list from the server, four default actions are shown. With a list, names are
			// matched without case and unknown names are dropped silently, so an empty or fully
			// unknown list yields no customized actions.
			if(responseData.CustomizedDocumentViewerToolbarActions==null)
			{
				CustomizedDocumentViewerToolbarActions = new DocumentViewerToolbarAction[]
				{
					DocumentViewerToolbarAction.Metadata,
					DocumentViewerToolbarAction.Fields,
					DocumentViewerToolbarAction.Annotation,
					DocumentViewerToolbarAction.Offline
				};
			}
			else
			{
				List<DocumentViewerToolbarAction> customizedActions = new List<DocumentViewerToolbarAction>();
				foreach(string actionStr in responseData.CustomizedDocumentViewerToolbarActions)
				{
					DocumentViewerToolbarAction action;
					if(Enum.TryParse(actionStr, true, out action))
					{
						customizedActions.Add(action);
					}
				}
				CustomizedDocumentViewerToolbarActions = customizedActions.ToArray();
			}

			GoogleAPIKey = responseData.GoogleAPIKey;
			// On the cloud the iOS key is the same as the general Google key; on-premise a
			// separate iOS key from the response is used.
			GoogleAPIKeyiOS = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud
				? responseData.GoogleAPIKey
				: responseData.GoogleAPIKeyIOS;
			GoogleAPIKeyJavascript = responseData.GoogleAPIKeyJavascript;
			BingMapsAPIKey = responseData.BingMapsAPIKey;
			// This runs after the map keys and EsriLicense are set. Selecting a provider may
			// trigger LoadEsriLicense, which reads EsriLicense.
			ReloadAvailableProviders();
			DisableExports = responseData.DisableExports;
			IdleTimeout = responseData.IdleTimeout;
			EncryptEdoc = false;
			EnforcePasscode = responseData.EnforcePasscode;
			BlockBp = responseData.BlockBp;
			DisableVolume = responseData.DisableVolume;
			// Image processing is disabled only when a preset exists and asks for it; a missing
			// preset leaves it enabled.
			DisableImageProcessing = responseData.PresetProcessingOption != null && responseData.PresetProcessingOption.DisableSelection;
			if(responseData.PresetProcessingOption != null)
			{
				var profile = new ProcessingProfile
				{
					AutoCrop = (AutoCrop)responseData.PresetProcessingOption.AutoCrop,
					ColorConversion = (ColorConversion)responseData.PresetProcessingOption.ColorConversion,
					Compression = (Compression)responseData.PresetProcessingOption.Compression,
					BlurDetection = Mvx.IoCProvider.Resolve<IFeatureSwitchService>().IsBlurDetectionEnabled ? (BlurDetection)responseData.PresetProcessingOption.BlurDetection : BlurDetection.Off,
					GenerateText = responseData.PresetProcessingOption.Language,
				};
				// The server preset is saved as a profile and made the device default through
				// DefaultProfileID. This writes to LocalRepo on every login that carries a preset.
				Mvx.IoCProvider.Resolve<IProcessingProfileManager>().SaveProfile(profile, true);

				DefaultProfileID = profile.Id;
			}

			// Repository-only startup work depends on RepositoryLoggedIn. SaveSettingForRepository
			// must therefore have run before this call, as RestoreLoginInformation arranges.
			if(RepositoryLoggedIn && !BaseApp.IsExtension)
			{
				StartIdleTimer();
				//load search settings for the first time
				ResetSearchSettings();

				Mvx.IoCProvider.Resolve<ISearchManager>().ResetSavedSearches();

				// The saved searches are reset first and then reloaded without waiting, so readers
				// may briefly see an empty list.
				Mvx.IoCProvider.Resolve<ISearchManager>().EnsureSavedSearchesLoadedAsync();
				if(AddonHasStarredFeature)
				{
					new GetStarredEntryIdsWS() { RequestData = new GetStarredEntryIdsRequest() { repository = this.RepoName }, ShouldShowAlert = false }.Send();
				}
			}
			// IsFormLoggedIn depends on LoggedInFormServers, which SaveSettingForFormServer fills.
			// Forms must be saved before this method for polling to start.
			if(IsFormLoggedIn && !BaseApp.IsExtension)
			{
				PollTaskCountOperation.StartPolling();
			}

			// Repo notifications start only for on-premise servers at 10.4 or newer. The logout
			// subscription in the constructor unregisters them again.
			if(RepositoryLoggedIn && IsServerVersion104AndUp && !Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud)
			{
				Mvx.IoCProvider.Resolve<IDeviceUtil>().StartRepoNotificationService();
			}

			// The passcode prompt is awaited before offline sync starts, so syncing does not begin
			// until the user closes the dialog.
			await EnsureOffinePasscodeAsync();

			// This resolves the manager through IoC rather than using this instance. The value
			// matches only if the registered IUserSettingsManager is this object.
			bool hasDefaultAuth = Mvx.IoCProvider.Resolve<IUserSettingsManager>().ServerSupportDoubleAuthentication
				&& !Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud;
			// Forms offline sync is skipped when double authentication applies; the login
			// operation has then started it through HandleOfflineSyncFormsAsync, and that sync is
			// awaited instead.
			// SyncOfflineFormsAsync also stops doc polling at its end, so it must not run
			// after HandleOfflineSyncRepo starts polling.
			Task formsSync = _formsSync;
			if(!BaseApp.IsExtension && !hasDefaultAuth)
			{
				formsSync = SyncOfflineFormsAsync();
			}
			IsLandingPageEnabled = responseData.IsLandingPageEnabled;
			// Customized buttons are fetched only when the landing page is enabled. Otherwise
			// ServerContext keeps whatever buttons it already held.
			if(IsLandingPageEnabled)
			{
				await LoadCustomizedButtons();
			}
			// This runs after the forms handler has finished, so its StopPolling cannot run
			// after the polling started here.
			await formsSync;
			HandleOfflineSyncRepo();
		}

		/// <summary>
		/// Load the customized buttons from the server into the server context
		/// </summary>
		private static async Task LoadCustomizedButtons()
		{
			// Buttons are replaced only on a successful response. An error leaves the previous
			// CustomizedButtons in place.
			GetCustomizedButtonsWS wsObj = new GetCustomizedButtonsWS();
			wsObj.AddResponseCallback((res) =>
			{
				if(!res.HasError)
				{
					Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CustomizedButtons = res.ResponseData;
				}
			});
			await wsObj.SendAsync();
		}

		/// <summary>
		/// Load userinformation for current repository from the server. Called when user doesn't want to remember password but want to logged in in case of app crash
		/// </summary>
		/// <param name="repository">repository name</param>
		/// <param name="responseData">server response data</param>
		public void SaveSettingForRepository(string repository, IRepositoryDC responseData)
		{
			// Split runs before the null check further down, so Features must not be null here.
			// Splitting an empty string gives one empty element, which the feature query then
			// filters out.
			responseData.FeatureArray = responseData.Features.Split('|');

			if(String.IsNullOrEmpty(responseData.PrivilegesFlag))
			{
				// 1073741823 is 2^30 - 1, so bits 0 through 29 are all set and HasFlag returns
				// true for any privilege within those bits.
				PrivilegesFlag = "1073741823"; //assume all privilege, for fields listed below
			}
			else
			{
				PrivilegesFlag = responseData.PrivilegesFlag;
			}

			responseData.VolumeList = LoginCommon.ParseVolumesString(responseData.Volumes);

			RepoName = repository;
			this.RepositoryLoggedIn = responseData.LoggedIn;
			this.RepoDisplayName = responseData.RepoDisplayName;
			this.RepoGUID = responseData.RepoGUID;
			this.ServerVersion = responseData.ServerVersion;
			this.Username = responseData.Username;
			this.UserSID = responseData.UserSID;
			this.VersionTracking = responseData.VersionTracking ?? false;

			// In cloud sessions the stored session key is URL-decoded and set as the WAMACSAuth
			// cookie on the RWS base URL, so that later requests carry it.
			if(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud && !string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CloudSessionKey))
			{
				LoginCommon<LoginCommonRequest, LoginCommonResponse>.SetCookie(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.RwsBaseUrl, "WAMACSAuth", Mvx.IoCProvider.Resolve<IStringUtil>().UrlDecode(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CloudSessionKey));
			}

			// Fields, templates and link definitions are not loaded in extensions.
			if(!BaseApp.IsExtension)
			{
				Mvx.IoCProvider.Resolve<IFieldManager>().GetAllFields(false);
				Mvx.IoCProvider.Resolve<ITemplateManager>().GetAllTemplates(false);
				// The geo field definition is requested only for a positive id. On error
				// GeoFieldId is reset to 0, but the assignment further down sets it from the
				// response first, so a later failure is what clears it.
				if(responseData.GeoFieldId > 0)
				{
					Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldDefinitions(new List<int>() { responseData.GeoFieldId }, null, true, err =>
                    {
                        GeoFieldId = 0;
                    });
				}
				Mvx.IoCProvider.Resolve<IMetadataManager>().GetAllLinkDefinitions(false);
			}
			this.DefaultTemplateName = responseData.DefaultTemplateName;
			this._listSortingDifferentForEachFolder = responseData.ListSortingDifferentForEachFolder;
			this.DefaultTemplateID = responseData.DefaultTemplateID;
			// A template name of "<Use parent folder's template>" with no positive id is stored as
			// -1, so it differs from 0, which means no default template.
			if(DefaultTemplateID <= 0 && this.DefaultTemplateName == "<Use parent folder's template>")
			{
				this.DefaultTemplateID = -1;
			}
			this.DefaultVolumeID = responseData.DefaultVolumeID;
			this.DefaultEdocImportFolder = responseData.EdocLibraryId;
			this.GeoFieldId = responseData.GeoFieldId;
			// EnableGeoField is always set to true here, whatever the response contains.
			this.EnableGeoField = true;
			this.VolumeID = responseData.VolumeId;
			this.PasswordExpired = responseData.PasswordExpired;
			this.DisableRememberMe = responseData.DisableRememberMe;
			this.IsReadOnly = responseData.IsReadOnly;
			this.CanEditTag = responseData.CanEditTag;
			this.ServerHasDigitalSignature = responseData.ServerHasDigitalSignature;
			this.SaveStickyNoteHistory = responseData.SaveStickyNoteHistory;

			if(responseData.FeatureArray == null)
			{
				FeatureInfos = new List<FeatureInfo>();
			}
			else
			{
				// Empty segments are skipped, so "A||B|" yields two entries. Each non-empty
				// segment must name a FeatureRight value, compared without case; any other name
				// makes Enum.Parse throw and aborts the rest of this method.
				FeatureInfos = (from feature in responseData.FeatureArray where feature != "" select new FeatureInfo { Id = (FeatureRight)Enum.Parse(typeof(FeatureRight), feature, true), Feature = feature }).ToList();
			}

			// The volume list comes from LoginCommon.ParseVolumesString above. The dictionary is
			// copied entry by entry, so later changes to the response do not affect _volumes.
			ResetVolumes(responseData.VolumeList);
			// The offline manager is initialised only after RepoName, RepoGUID and the user fields
			// are set, since it is keyed to the current repository and user.
			Mvx.IoCProvider.Resolve<IOfflineManager>().InitForCurrentRepository();
			// The repository info is saved under the cloud AccountId when there is one; otherwise
			// it is saved under the repository name.
			Mvx.IoCProvider.Resolve<ILoginProfileManager>().SaveRepositoryInfo(responseData.RepoGUID, string.IsNullOrWhiteSpace(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AccountId) ? repository : Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AccountId);
			AnnotationReasons = responseData.AnnotationReasons;
			// A root id taken from an opened URL wins once and is then cleared to 0. Without one,
			// entry 1 becomes the root.
			if(Mvx.IoCProvider.Resolve<IContextManager>().NewRootIdFromUrl > 0)
			{
				Mvx.IoCProvider.Resolve<IContextManager>().RootEntry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(Mvx.IoCProvider.Resolve<IContextManager>().NewRootIdFromUrl);
				Mvx.IoCProvider.Resolve<IContextManager>().NewRootIdFromUrl = 0;
			}
			else
			{
				Mvx.IoCProvider.Resolve<IContextManager>().RootEntry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(1);
			}
		}

		/// <summary>
		/// The GUID is preferred and the name is used when it is null. An empty, non-null GUID is
		/// still returned.
		/// </summary>
		public string CurrentRepositoryId { get { return RepoGUID ?? RepoName; } }

		public string CurrentUserId { get { return UserSID ?? Username; } }
		/// <summary>
		/// Save form server information for one forms server
		/// </summary>
		/// <param name="formServer">form server url</param>
		/// <param name="responseData">form server response data</param>
		public void SaveSettingForFormServer(string formServer, IFormServerDC responseData)
		{
			// The dictionary is locked for writes here but not in the readers. It uses
			// OrdinalIgnoreCase, so keys that differ only in case refer to the same entry.
			lock(LoggedInFormServers)
			{
				if(!LoggedInFormServers.ContainsKey(formServer.ToLower()))
				{
					// A new entry is created only for an unseen server. Later logins to the same
					// server overwrite its fields in place.
					LoggedInFormServers[formServer] = new FormServerSettings();
				}

				FormServerSettings curformServerSetting = LoggedInFormServers[formServer.ToLower()];
				curformServerSetting.ServerUrl = formServer;
				curformServerSetting.AuthCookie = responseData.AuthCookie;
				curformServerSetting.GroupAuthCookie = responseData.GroupAuthCookie;
				curformServerSetting.Version = responseData.Version;
				curformServerSetting.DisplayName = responseData.DisplayName;
				curformServerSetting.Email = responseData.Email;
				curformServerSetting.FullName = responseData.FullName;
				curformServerSetting.Sid = responseData.Sid;
			}
		}

		/// <summary>
		/// Get form server setting for given form server url
		/// </summary>
		/// <param name="formServer">url to form server</param>
		/// <returns></returns>
		public FormServerSettings GetSettingsForFormServer(string formServer)
		{
			// formServer must not be null because ToLower runs on it. An unknown server returns
			// null.
			if(!LoggedInFormServers.ContainsKey(formServer.ToLower()))
			{
				return null;
			}

			return LoggedInFormServers[formServer.ToLower()];
		}

		/// <summary>
		/// When forms is set and logged in, the form server url is persisted here. 
		/// <para>If the form url is <c>null</c>, all forms related rws will be disabled.</para>
		/// </summary>
		public string FormUrl
		{
			get { return (BaseWebService.FormsServerUri != null) ? BaseWebService.FormsServerUri.ToString() : String.Empty; }
		}

		/// <summary>
		/// Specifies if this repo has a forms url and forms username.
		/// </summary>
		public bool HasFormServer
		{
			// The IsNullOrEmpty check is implied by IsNullOrWhiteSpace. FormUrl is never null,
			// because it returns an empty string when no forms URI is set.
			get { return !String.IsNullOrEmpty(FormUrl) && !String.IsNullOrWhiteSpace(FormUrl); }
		}

		/// <summary>
		/// Get the user's display name on forms.
		/// </summary>
		public string FormUsername
		{
			get
			{
				if(!HasFormServer)
				{
					return String.Empty;
				}

				return GetSettingsForFormServer(FormUrl)?.FullName;
			}
		}
		/// <summary>
		/// Check if any form server has logged in.
		/// </summary>
		public bool IsFormLoggedIn { get { return LoggedInFormServers.Count > 0; } }

		/// <summary>
		/// Get the forms server settings for the first logged in form server
		/// </summary>
		public FormServerSettings FirstFormServerSettings
		{
			get
			{
				// A Dictionary does not guarantee enumeration order, so "first" is whichever entry
				// it yields first. With no entries, this returns null.
				return LoggedInFormServers.FirstOrDefault().Value;
			}
		}

		/// <summary>
		/// Form server setting for each form server the user logged in
		/// </summary>
		public Dictionary<string, FormServerSettings> LoggedInFormServers { get; private set; } = new Dictionary<string, FormServerSettings>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Available map providers
		/// </summary>
		public List<MapProviderType> AvailableMapProviders { get; set; } = new List<MapProviderType>();

		//list that remembers the volume ids and volume names of the current repository
		private readonly Dictionary<int, string> _volumes = new Dictionary<int, string>();

		/// <summary>
		/// Used to store wopi setting the request
		/// </summary>
		public WOPISetting WOPISetting { get; set; } = new WOPISetting();
		/// <summary>
		/// Timestamp of last Forms offline sync. Automatic Forms offline sync happens every 15 minutes from there.
		/// </summary>
		public DateTime LastDocSyncTime { get; set; }
		/// <summary>
		/// PollPeriod is stored only here and nothing in this class reads it.
		/// </summary>
		public int PollPeriod { get; set; }
		/// <summary>
		/// If the 15-minute Forms offline sync is running. Current behavior for syncing is that only 1 sync will be 
		/// allowed to run at the same time, even when user manually invoke syncForms.
		/// </summary>
		public bool IsFormSyncRunning { get; set; }

		#region Offline Manager Methods
		/// <summary>
		/// The forms offline sync HandleOfflineSyncFormsAsync started last. When double
		/// authentication applies, SaveSettingFromLoginResponseAsync awaits it before it starts doc
		/// polling.
		/// </summary>
		private Task _formsSync = Task.CompletedTask;

		/// <summary>
		/// Handle the automatic or manual forms offline actions for forms offline sync.
		/// </summary>
		public async void HandleOfflineSyncFormsAsync()
		{
			_formsSync = SyncOfflineFormsAsync();
			await _formsSync;
		}

		private async Task SyncOfflineFormsAsync()
		{ 
			// Auto-save failures are swallowed so that outdated form removal and task sync still
			// run.
			if(IsFormLoggedIn)
			{
				if(LocalRepo.AutoOfflineForms)
				{
					try
					{
						await OfflineSaveAllFormsOperation.SaveAll().WaitUntilFinished();
					}
					catch
					{
					}
				}

				if(LocalRepo.AutoRemoveOfflineForms)
				{
					await Mvx.IoCProvider.Resolve<IOfflineFormManager>().RemoveOutedatedFormsAsync();
				}

				Mvx.IoCProvider.Resolve<IOfflineManager>().SyncOfflineTasks();
			}

			// Doc polling is stopped whether or not forms are logged in.
			PollDocChangeOperation.StopPolling();
		}

		/// <summary>
		/// Handle the automatic or manual repo offline actions
		/// </summary>
		public void HandleOfflineSyncRepo()
		{
			if(RepositoryLoggedIn)
			{
				// WS 10.3.2 and newer use change polling, and 10.3.x below that syncs documents
				// once. Older versions do nothing.
				if(IsWSVersion1032AndUp)
				{
					PollDocChangeOperation.StartPolling();
				}
				else if(IsWSVersion1030AndUp)
				{
					Mvx.IoCProvider.Resolve<IOfflineManager>().SyncOfflineDocument(false);
				}
			}
		}
		#endregion

		#region Restore Methods
		/// <summary>
		/// Restore last user login information, same as stay signed in
		/// </summary>
		public void RestoreLoginInformation()
		{
			// The state is cleared first, so a failed or partial restore leaves the user logged
			// out of the repository and forms.
			RepositoryLoggedIn = false;
			LoggedInFormServers.Clear();

			//if the user somehow is not signed out from the app, and current app session ended (app restart)
			//restore previous settings to keep the user signed in
			if(!string.IsNullOrWhiteSpace(LocalRepo.LoggedInMobileServerInformation))
			{
				if(!string.IsNullOrWhiteSpace(LocalRepo.RepositoryListInformation))
				{
					var response = JsonConvert.DeserializeObject<GetRepositoryListResponse>(LocalRepo.RepositoryListInformation);
					Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SetRepositoryList(response);
					Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SetOrganizationList(response);
				}

				LoginProfile loginProfile = Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile;
				// LastLoginProfile and its Server must be present. The Uri constructor throws on a
				// missing or relative server string.
				Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl = loginProfile.Server;
				BaseWebService.ServerUri = new Uri(loginProfile.Server);
				if(!string.IsNullOrWhiteSpace(loginProfile.Repository))
				{
					RepositoryStringContract repoEntries = Mvx.IoCProvider.Resolve<ILoginProfileManager>().GetEntriesFromRepoString(loginProfile.Repository);
					if(repoEntries.Repositories != null && repoEntries.Repositories.Count > 0)
					{
						Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedRepositories.Clear();
						// Only the first repository in the saved string is selected.
						// AllRepositories must contain it or the indexer throws.
						Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedRepositories.Add(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllRepositories[repoEntries.Repositories[0]].Name);
					}
					if(repoEntries.FormServers != null && repoEntries.FormServers.Count > 0)
					{
						Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedFormServers.Clear();
						// Unlike repositories, a form server missing from AllFormServers is
						// skipped rather than throwing.
						if(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllFormServers.ContainsKey(repoEntries.FormServers[0]))
						{
							Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedFormServers.Add(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllFormServers[repoEntries.FormServers[0]]);
						}
					}
				}

				// The repository and forms settings are restored before the login response is
				// replayed, so RepositoryLoggedIn and IsFormLoggedIn are already set when the
				// timers and syncs start.
				if(!string.IsNullOrWhiteSpace(LocalRepo.LoggedInRepositoryInformation) && Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedRepositories.Count > 0)
				{
					SaveSettingForRepository(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedRepositories[0], JsonConvert.DeserializeObject<BaseRepositoryDC>(LocalRepo.LoggedInRepositoryInformation));
				}

				if(!string.IsNullOrWhiteSpace(LocalRepo.LoggedInFormsInformation) && Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedFormServers.Count > 0)
				{
					var formsServer = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedFormServers[0].Url;
					BaseWebService.FormsServerUri = new Uri(formsServer);
					SaveSettingForFormServer(formsServer, JsonConvert.DeserializeObject<BaseFormServerDC>(LocalRepo.LoggedInFormsInformation));
				}

				// This is not awaited, so cookies below may be set while the login replay is still
				// running past its first await.
				SaveSettingFromLoginResponseAsync(JsonConvert.DeserializeObject<LoginCommonResponse>(LocalRepo.LoggedInMobileServerInformation));

				if(!string.IsNullOrWhiteSpace(LocalRepo.LoggedInMobileServerCookies))
				{
					// The cookies are bound to the root path of the server host, so that they
					// apply to every path on it.
					Uri baseUri = new Uri(BaseWebService.ServerUri, new Uri("/", UriKind.Relative));
					Mvx.IoCProvider.Resolve<IHttpService>().SetCookies(baseUri, LocalRepo.LoggedInMobileServerCookies);
				}
			}
		}
		#endregion

		private async Task EnsureOffinePasscodeAsync()
		{
			// Nothing happens unless a passcode is enforced and not yet set. Cancelling leaves
			// UsePasscode false, so the dialog is shown again on the next login.
			if(!EnforcePasscode || LocalRepo.UsePasscode)
			{
				return;
			}
			if(BaseApp.Platform == PlatformType.Android)
			{
				// Android waits two seconds before showing the dialog.
				await Task.Delay(2000);
			}
			var result = await Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialogAsync<PasscodeDialogResult>(new PasscodeDialogViewModel(PasscodeDialogStyle.Setup) { Title = Strings.UI_PASSCODE });
			if(!result.IsCanceled)
			{
				LocalRepo.UsePasscode = true;
			}
		}

		/// <summary>
		/// Tell the server that this device wants to register for repository notifications
		/// </summary>
		/// <param name="token">the gcm registration token</param>
		/// <param name="failedAction">action to run if registration fails</param>
		public void SubscribeRepoNotification(string token, Action<Error> failedAction)
		{
			// UniqueID may generate and persist a device id as a side effect of building this
			// request.
			SubscribeRepoNotificationWS wsObj = new SubscribeRepoNotificationWS()
			{
				RequestData = new SubscribeRepoNotificationRequest()
				{
					RegToken = token,
					Repo = RepoName,
					DeviceId = UniqueID,
					Sid = UserSID
				},
				ShouldShowAlert = false
			};
			wsObj.AddResponseCallback((response) =>
			{
				if(response.HasError)
				{
					// Only failures reach the caller. A success gives no callback.
					if(failedAction != null)
					{
						failedAction(response.Error);
					}
				}
			});
			wsObj.Send();
		}

		/// <summary>
		/// Tell the server that this device wants to remove repository notifications registration
		/// </summary>
		public void UnsubscribeRepoNotification()
		{
			// Unregistering is skipped for cloud sessions, which match the ones that never
			// registered.
			if(!Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud)
			{
				new UnsubscribeRepoNotificationWS()
				{
					RequestData = new UnsubscribeFormsNotificationRequest()
					{
						DeviceId = UniqueID
					},
					ShouldShowAlert = false
				}.Send();
			}
		}

		#region Repository Settings
		public ILocalRepository LocalRepo
		{
			get
			{
				// The repository is created lazily on first use and then kept for the life of this
				// instance.
				return _localRepo ?? (_localRepo = new LocalRepository());
			}
		}
		/// <summary>
		/// Check if the server version is 9.0 or newer
		/// </summary>
		public bool IsServerVersion90AndUp
		{
			get
			{
				// Without a ServerVersion, support is inferred from a web service version of 8.9
				// or newer. This gives the same answer for every server threshold (9.0, 10.0,
				// 10.3, 10.4). A malformed non-empty version string throws from the Version
				// constructor.
				return String.IsNullOrWhiteSpace(ServerVersion) && IsWSVersion89AndUp || !String.IsNullOrWhiteSpace(ServerVersion) && new Version(ServerVersion) >= new Version(9, 0);
			}
		}
		/// <summary>
		/// Check if the server version is 10.0 or newer
		/// </summary>
		public bool IsServerVersion100AndUp
		{
			get
			{
				// Same fallback as IsServerVersion90AndUp: an empty ServerVersion with WS 8.9 or
				// newer counts as 10.0 or newer.
				return String.IsNullOrWhiteSpace(ServerVersion) && IsWSVersion89AndUp || !String.IsNullOrWhiteSpace(ServerVersion) && new Version(ServerVersion) >= new Version(10, 0);
			}
		}

		/// <summary>
		/// Check if the server version is 10.3 or newer
		/// </summary>
		public bool IsServerVersion103AndUp
		{
			get
			{
				// Same fallback: an empty ServerVersion with WS 8.9 or newer counts as 10.3 or
				// newer.
				return String.IsNullOrWhiteSpace(ServerVersion) && IsWSVersion89AndUp || !String.IsNullOrWhiteSpace(ServerVersion) && new Version(ServerVersion) >= new Version(10, 3);
			}
		}

		/// <summary>
		/// Check if the server version is 10.4 or newer
		/// </summary>
		public bool IsServerVersion104AndUp
		{
			get
			{
				// Same fallback: an empty ServerVersion with WS 8.9 or newer counts as 10.4 or
				// newer.
				return String.IsNullOrWhiteSpace(ServerVersion) && IsWSVersion89AndUp || !String.IsNullOrWhiteSpace(ServerVersion) && new Version(ServerVersion) >= new Version(10, 4);
			}
		}

		/// <summary>
		/// Check if the mobile web service version is 8.2 or newer
		/// </summary>
		public bool IsWSVersion82Up
		{
			get
			{
				// This uses a strict comparison, so exactly "8.2" is false and "8.2.1" is true.
				// Version treats unspecified parts as lower, so 8.2 < 8.2.0.
				return !String.IsNullOrWhiteSpace(WSVersion) && new Version(WSVersion) > new Version(8, 2);
			}
		}

		/// <summary>
		/// Check if the mobile web service version is 8.9 or newer
		/// </summary>
		public bool IsWSVersion89AndUp
		{
			get
			{
				return !String.IsNullOrWhiteSpace(WSVersion) && new Version(WSVersion) >= new Version(8, 9);
			}
		}

		/// <summary>
		/// Check if the mobile web service version is 9.0 or newer
		/// </summary>
		public bool IsWSVersion90AndUp
		{
			get
			{
				return !String.IsNullOrWhiteSpace(WSVersion) && new Version(WSVersion) >= new Version(9, 0);
			}
		}
		/// <summary>
		/// Check if the mobile web service version is 9.1 or newer
		/// </summary>
		public bool IsWSVersion91AndUp
		{
			get
			{
				return !String.IsNullOrWhiteSpace(WSVersion) && new Version(WSVersion) >= new Version(9, 1);
			}
		}
		/// <summary>
		/// Check if the mobile web service version is 9.1.1 or newer
		/// </summary>
		public bool IsWSVersion911AndUp
		{
			get
			{
				return !String.IsNullOrWhiteSpace(WSVersion) && new Version(WSVersion) >= new Version(9, 1, 1);
			}
		}
		/// <summary>
		/// Check if the mobile web service version is 9.2.1 or newer
		/// </summary>
		public bool IsWSVersion921AndUp
		{
			get
			{
				return !String.IsNullOrWhiteSpace(WSVersion) && new Version(WSVersion) >= new Version(9, 2, 1);
			}
		}

		/// <summary>
		/// Check if the mobile web service version is 10.0 or newer
		/// </summary>
		public bool IsWSVersion1000AndUp
		{
			get
			{
				// Version compares missing components as less than zero. "10.0" has build -1, so
				// it is lower than 10.0.0 and this returns false; the server must report "10.0.0"
				// or higher.
				return !String.IsNullOrWhiteSpace(WSVersion) && new Version(WSVersion) >= new Version(10, 0, 0);
			}
		}

		/// <summary>
		/// Check if the mobile web service version is 10.1 or newer
		/// </summary>
		public bool IsWSVersion1010AndUp
		{
			get
			{
				// As with 10.0.0, a two-part "10.1" compares below 10.1.0 and yields false.
				return !String.IsNullOrWhiteSpace(WSVersion) && new Version(WSVersion) >= new Version(10, 1, 0);
			}
		}

		/// <summary>
		/// Check if the mobile web service version is 10.2 or newer
		/// </summary>
		public bool IsWSVersion1020AndUp
		{
			get
			{
				// A two-part "10.2" compares below 10.2.0 and yields false.
				return !String.IsNullOrWhiteSpace(WSVersion) && new Version(WSVersion) >= new Version(10, 2, 0);
			}
		}

		/// <summary>
		/// Check if the mobile web service version is 10.2.1 or newer
		/// </summary>
		public bool IsWSVersion1021AndUp
		{
			get
			{
				return !String.IsNullOrWhiteSpace(WSVersion) && new Version(WSVersion) >= new Version(10, 2, 1);
			}
		}

		/// <summary>
		/// Check if the mobile web service version is 10.3 or newer
		/// </summary>
		public bool IsWSVersion1030AndUp
		{
			get
			{
				// A two-part "10.3" compares below 10.3.0 and yields false. This matters for
				// HandleOfflineSyncRepo, which then does no repo sync.
				return !String.IsNullOrWhiteSpace(WSVersion) && new Version(WSVersion) >= new Version(10, 3, 0);
			}
		}

		/// <summary>
		/// Check if the mobile web service version is 10.3.1 or newer
		/// </summary>
		public bool IsWSVersion1031AndUp
		{
			get
			{
				return !String.IsNullOrWhiteSpace(WSVersion) && new Version(WSVersion) >= new Version(10, 3, 1);
			}
		}

		/// <summary>
		/// Check if the mobile web service version is 10.3.2 or newer
		/// </summary>
		public bool IsWSVersion1032AndUp
		{
			get
			{
				return !String.IsNullOrWhiteSpace(WSVersion) && new Version(WSVersion) >= new Version(10, 3, 2);
			}
		}

		/// <summary>
		/// Check if the mobile web service version is 10.4 or newer
		/// </summary>
		public bool IsWSVersion1040AndUp
		{
			get
			{
				// A two-part "10.4" compares below 10.4.0 and yields false.
				return !String.IsNullOrWhiteSpace(WSVersion) && new Version(WSVersion) >= new Version(10, 4, 0);
			}
		}

		/// <summary>
		/// Check if the mobile web service version is 10.4.1 or newer
		/// </summary>
		public bool IsWSVersion1041AndUp
		{
			get
			{
				return !String.IsNullOrWhiteSpace(WSVersion) && new Version(WSVersion) >= new Version(10, 4, 1);
			}
		}

		/// <summary>
		/// Check if the mobile web service version is 10.4.2 or newer
		/// </summary>
		public bool IsWSVersion1042AndUp
		{
			get
			{
				return !String.IsNullOrWhiteSpace(WSVersion) && new Version(WSVersion) >= new Version(10, 4, 2);
			}
		}

		public bool IsFormsVersion101AndUp
		{
			get
			{
				// Each forms check reads only the first logged-in forms server. A null or
				// malformed Version makes the constructor throw, and that is reported as
				// unsupported rather than raised.
				try
				{
					if(LoggedInFormServers.Count > 0)
					{
						var firstServer = LoggedInFormServers.First();
						return new Version(firstServer.Value.Version) >= new Version(10, 1);
					}
					return false;
				}
				catch(Exception)
				{
					return false;
				}
			}
		}
		public bool IsFormsVersion102AndUp
		{
			get
			{
				try
				{
					if(LoggedInFormServers.Count > 0)
					{
						var firstServer = LoggedInFormServers.First();
						return new Version(firstServer.Value.Version) >= new Version(10, 2);
					}
					return false;
				}
				catch(Exception)
				{
					return false;
				}
			}
		}
		public bool IsFormsVersion103AndUp
		{
			get
			{
				try
				{
					if(LoggedInFormServers.Count > 0)
					{
						var firstServer = LoggedInFormServers.First();
						return new Version(firstServer.Value.Version) >= new Version(10, 3);
					}
					return false;
				}
				catch(Exception)
				{
					return false;
				}
			}
		}

		public bool IsFormsVersion1031AndUp
		{
			get
			{
				try
				{
					if(LoggedInFormServers.Count > 0)
					{
						var firstServer = LoggedInFormServers.First();
						return new Version(firstServer.Value.Version) >= new Version(10, 3, 1);
					}
					return false;
				}
				catch(Exception)
				{
					return false;
				}
			}
		}
		public bool IsFormsVersion104AndUp
		{
			get
			{
				try
				{
					if(LoggedInFormServers.Count > 0)
					{
						var firstServer = LoggedInFormServers.First();
						return new Version(firstServer.Value.Version) >= new Version(10, 4);
					}
					return false;
				}
				catch(Exception)
				{
					return false;
				}
			}
		}

		public bool IsFormsVersion1044AndUp
		{
			get
			{
				try
				{
					if(LoggedInFormServers.Count > 0)
					{
						var firstServer = LoggedInFormServers.First();
						// A forms version "10.4" is below 10.4.4 and returns false.
						return new Version(firstServer.Value.Version) >= new Version(10, 4, 4);
					}
					return false;
				}
				catch(Exception)
				{
					return false;
				}
			}
		}
		public bool IsFormsVersion100AndUp
		{
			get
			{
				try
				{
					if(LoggedInFormServers.Count > 0)
					{
						var firstServer = LoggedInFormServers.First();
						return new Version(firstServer.Value.Version) >= new Version(10, 0);
					}
					return false;
				}
				catch(Exception)
				{
					return false;
				}
			}
		}

		public bool IsFormsVersion921AndUp
		{
			get
			{
				try
				{
					if(LoggedInFormServers.Count > 0)
					{
						var firstServer = LoggedInFormServers.First();
						// This is a three-part threshold, so a forms version of "9.2" is below
						// 9.2.1 and returns false.
						return new Version(firstServer.Value.Version) >= new Version(9, 2, 1);
					}
					return false;
				}
				catch(Exception)
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Check if the current repository is a PA repository
		/// </summary>
		public bool IsPA
		{
			get
			{
				// A PA session needs the PA forms setting and a complete set of PA cookies; either
				// one alone is not enough.
				return Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ShouldConnectToPaForms && Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.PAFormsCookies.HasAllCookies;
			}
		}

		/// <summary>
		/// Check if connecting server supports BP
		/// </summary>
		public bool ServerHasBPFeature
		{
			get
			{
				return IsServerVersion90AndUp;
			}
		}

		/// <summary>
		/// Check if connecting server supports GeoLocation
		/// </summary>
		public bool ServerSupportGeoLocation
		{
			get
			{
				return IsServerVersion103AndUp;
			}
		}

		/// <summary>
		/// Check if connecting server supports GeoLocationDescriptionSearch
		/// </summary>
		public bool ServerSupportGeoLocationDescriptionSearch
		{
			get
			{
				return IsServerVersion104AndUp;
			}
		}

		/// <summary>
		/// Check if connecting server supports lock parts of an entry
		/// </summary>
		public bool ServerSupportPartialLocking
		{
			get
			{
				return IsServerVersion104AndUp;
			}
		}

		/// <summary>
		/// Check if connecting reposotires supports double authentication
		/// </summary>
		public bool ServerSupportDoubleAuthentication
		{
			get
			{
				return (!String.IsNullOrWhiteSpace(WSVersion) && new Version(WSVersion) > new Version(10, 4, 2));
			}
		}

		/// <summary>
		/// Check if the server support annotation
		/// </summary>
		public bool AddonHasAnnotationFeature
		{
			get { return this.IsWSVersion90AndUp; }
		}
		/// <summary>
		/// Check if the server support BP
		/// </summary>
		public bool AddonHasBPFeature
		{
			get { return this.IsWSVersion90AndUp; }
		}

		/// <summary>
		/// Check if the addon supports move entry page
		/// </summary>
		public bool AddonHasMovePageFeature
		{
			get { return this.IsWSVersion91AndUp; }
		}

		/// <summary>
		/// Check if the addon supports delete entry page
		/// </summary>
		public bool AddonHasDeletePageFeature
		{
			get { return this.IsWSVersion91AndUp; }
		}

		/// <summary>
		/// Check if the addon supports audit delete entry
		/// </summary>
		public bool AddonAuditDeleteEntry
		{
			get { return this.IsWSVersion91AndUp; }
		}

		/// <summary>
		/// Check if the addon supports get entry (library) ancestors
		/// </summary>
		public bool AddonCanGetEntryAncestors
		{
			get { return this.IsWSVersion90AndUp; }
		}
		/// <summary>
		/// Check if the addon supports rename library
		/// </summary>
		public bool AddonHasRenameLibraryFeature
		{
			get { return this.IsWSVersion91AndUp; }
		}

		/// <summary>
		/// Check if the addon supports image text generation
		/// </summary>
		public bool AddonHasImageTextGenerationFeature
		{
			get { return this.IsWSVersion91AndUp; }
		}
		/// <summary>
		/// Check if the addon supports getting html context hits
		/// </summary>
		public bool AddonHasHTMLContextHitFeature
		{
			get { return this.IsWSVersion82Up; }
		}

		/// <summary>
		/// Check if the addon supports exporting reason to an edoc
		/// </summary>
		public bool AddonHasReportExportReasonFeature
		{
			get { return this.IsWSVersion91AndUp; }
		}

		/// <summary>
		/// Check if the addon supports entry last date modified
		/// </summary>
		public bool AddonHasEntryLastDateFeature
		{
			get { return this.IsWSVersion91AndUp; }
		}

		/// <summary>
		/// Check if the addon supports entry summary last date modified
		/// </summary>
		public bool AddonHasEntrySummaryLastDateFeature
		{
			get { return this.IsWSVersion911AndUp; }
		}

		/// <summary>
		/// Check if the addon supports showing template color
		/// </summary>
		public bool AddonHasShowTemplateColorInListFeature
		{
			get { return this.IsWSVersion91AndUp; }
		}

		/// <summary>
		/// Check if the addon supports search annotation
		/// </summary>
		public bool AddonHasSearchAnnotationFeature
		{
			get { return this.IsWSVersion90AndUp; }
		}

		/// <summary>
		/// Check if the addon supports search within folder
		/// </summary>
		public bool AddonHasSearchWithinFolderFeature
		{
			get { return this.IsWSVersion90AndUp; }
		}

		/// <summary>
		/// Check if the addon supports refreshing the search listing
		/// </summary>
		public bool AddonCanRefreshSearchListing
		{
			get { return this.IsWSVersion91AndUp; }
		}

		/// <summary>
		/// Check if the addon supports exporting LF pages
		/// </summary>
		public bool AddonCanExportObnevioPages
		{
			get { return this.IsWSVersion921AndUp; }
		}

		/// <summary>
		/// Check if the addon supports saved search object
		/// </summary>
		public bool AddonSupportsSavedSearch
		{
			get { return this.IsWSVersion921AndUp; }
		}

		/// <summary>
		/// Check if the addon supports exporting Lf images as Pdf
		/// </summary>
		public bool AddonCanExportLfImagesAsPdf
		{
			get { return this.IsWSVersion921AndUp; }
		}

		/// <summary>
		/// Check if we are connecting to forms server that can reassign forms
		/// </summary>
		public bool FormsSupportTaskReassign
		{
			get { return IsFormsVersion100AndUp; }
		}
		/// <summary>
		/// Check if we are connecting to forms server that supports offline forms
		/// </summary>
		public bool FormsSupportOfflineForms
		{
			get { return IsFormsVersion101AndUp; }
		}
		/// <summary>
		/// Check if we are connecting to forms server that supports bulk actions
		/// </summary>
		public bool FormsSupportBulkActions
		{
			// Bulk actions and drafts are also allowed in PA sessions whatever the forms version.
			get { return IsFormsVersion101AndUp || IsPA; }
		}
		/// <summary>
		/// Check if we are connecting to forms server that can keep drafts
		/// </summary>
		public bool FormsSupportKeepingDrafts
		{
			get { return IsFormsVersion101AndUp || IsPA; }
		}

		/// <summary>
		/// Check if we are connecting to forms server that can replace session and workflow table in form data.
		/// </summary>
		public bool FormsSupportLookupTable
		{
			get { return IsFormsVersion102AndUp; }
		}

		/// <summary>
		/// Check if we are connecting to forms server that can auto download forms.
		/// </summary>
		public bool FormsSupportAutoOffline
		{
			get { return IsFormsVersion102AndUp; }
		}
		/// <summary>
		/// Check if server supports replacing document
		/// </summary>
		public bool AddonCanReplaceEdoc
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Check if the addon support search starred feature
		/// </summary>
		public bool AddonHasStarredFeature
		{
			// Starred and recent items need both the web service and the server at 10.0 or newer.
			get { return IsWSVersion1000AndUp && IsServerVersion100AndUp; }
		}

		/// <summary>
		/// Check if the addon support search recent feature
		/// </summary>
		public bool AddonHasRecentFeature
		{
			get { return IsWSVersion1000AndUp && IsServerVersion100AndUp; }
		}

		/// <summary>
		/// Check if the addon support search no template assigned
		/// </summary>
		public bool AddonSupportNoTemplateAssignedSearch
		{
			get { return IsWSVersion1000AndUp; }
		}

		/// <summary>
		/// Check if the addon supports retrieving field list
		/// </summary>
		public bool AddonCanRetrieveFieldList
		{
			get { return IsWSVersion1010AndUp; }
		}
		/// <summary>
		/// Check if the addon supports getting entry path
		/// </summary>
		public bool AddonHasEntryPathFeature
		{
			get { return IsWSVersion1010AndUp; }
		}
		/// <summary>
		/// Check if the addons supports tasks notification
		/// </summary>
		public bool AddonSupportFormsNotification
		{
			get { return IsWSVersion1010AndUp && IsFormsVersion100AndUp; }
		}
		/// <summary>
		/// Check if the server supports dynamic tiling
		/// </summary>
		public bool AddonSupportDynamicTiling
		{
			get { return IsWSVersion1020AndUp; }
		}
		/// <summary>
		/// Check if the addon supports asynchronous tasks
		/// </summary>
		public bool AddonSupportAsyncTask
		{
			get { return IsWSVersion1020AndUp; }
		}
		/// <summary>
		/// Check if the server supports getting page id by index
		/// </summary>
		public bool AddonSupportGetPageId
		{
			get { return IsWSVersion1020AndUp; }
		}
		/// <summary>
		/// Check if the server supports edit annotation
		/// </summary>
		public bool AddonSupportEditAnnotations
		{
			get { return IsWSVersion1020AndUp; }
		}

		/// <summary>
		/// Check if the server supports digital signature in managed forms.
		/// </summary>
		public bool AddonSupportDigitalSignature
		{
			get { return IsWSVersion1020AndUp; }
		}

		/// <summary>
		/// Check if the addon supports download attachment in managed form
		/// </summary>
		public bool AddonSupportDownloadAttachment
		{
			get { return IsWSVersion1021AndUp; }
		}

		/// <summary>
		/// Check if the addon supports getting sticky note history
		/// </summary>
		public bool AddonSupportStickyNoteHistory
		{
			get { return IsWSVersion1021AndUp; }
		}

		/// <summary>
		/// Check if the addon supports offline folder
		/// </summary>
		public bool AddonSupportFolderOffline
		{
			get { return IsWSVersion1021AndUp; }
		}

		/// <summary>
		/// Check if the addon supports BMP annotation
		/// </summary>
		public bool AddonSupportBitmapAnnotation
		{
			get { return IsWSVersion1030AndUp; }
		}

		public bool AddonSupportCreateTextModeAnnotation
		{
			get { return IsWSVersion1030AndUp; }
		}

		/// <summary>
		/// Check if the server supports attributed search
		/// </summary>
		public bool AddonSupportAttributedSearch
		{
			get { return IsWSVersion1030AndUp; }
		}
		/// <summary>
		/// Check if the server supports getting detailed search results
		/// </summary>
		public bool AddonSupportDetailedSearchResultContext
		{
			get { return IsWSVersion1030AndUp; }
		}

		/// <summary>
		/// Check if addon supports GeoLocation
		/// </summary>
		public bool AddonSupportGeoLocation
		{
			get { return IsWSVersion1030AndUp; }
		}

		/// <summary>
		/// Check if addon supports GeoLocationDescriptionSearch
		/// </summary>
		public bool AddonSupportGeoLocationDescriptionSearch
		{
			get { return IsWSVersion1032AndUp; }
		}

		/// <summary>
		/// Check if addon supports lock parts of an entry
		/// </summary>
		public bool AddonSupportPartialLocking
		{
			get { return IsWSVersion1032AndUp; }
		}

		/// <summary>
		/// Check if websercie supports detailed saved search results
		/// </summary>
		public bool AddonSupportDetailedSavedSearch
		{
			get { return IsWSVersion1030AndUp; }
		}

		/// <summary>
		/// Check if websercie supports save search
		/// </summary>
		public bool AddonSupportSaveSearch
		{
			get { return IsWSVersion1030AndUp; }
		}

		/// <summary>
		/// Check if websercie supports cloud import
		/// </summary>
		public bool AddonSupportCloudImport
		{
			get { return IsWSVersion1030AndUp; }
		}

		/// <summary>
		/// Check if editing OCR text is supported
		/// </summary>
		public bool AddonSupportEditOCRText
		{
			get { return false; }
		}

		/// <summary>
		/// Check if addon supports annotation reason
		/// </summary>
		public bool AddonSupportAnnotationReason
		{
			// Annotation reasons need both the web service and the server at 10.3 or newer.
			get { return IsWSVersion1030AndUp && IsServerVersion103AndUp; }
		}

		/// <summary>
		/// Check if the repository supports repository sorting
		/// </summary>
		public bool AddonSupportRepositorySorting
		{
			get { return IsWSVersion1030AndUp; }
		}

		/// <summary>
		/// Specifies if the user has logged into a repository or not.
		/// </summary>
		public bool RepositoryLoggedIn { get; set; }

		/// <summary>
		/// Specifies if the user has logged into a repository or not.
		/// </summary>
		public bool LoggedIn
		{
			get
			{
				// Any one of repository, forms or PA login counts as logged in.
				return RepositoryLoggedIn || IsFormLoggedIn || IsPA;
			}
		}

		/// <summary>
		/// If the current session is in demo mode.
		/// </summary>
		public bool IsDemoMode { get; set; }

		/// <summary>
		/// The GUID of repository the user is currently connecting to
		/// </summary>
		public string RepoGUID { get; set; }

		/// <summary>
		/// Set <see cref="RepoGUID"/> of the current repository
		/// </summary>
		/// <param name="repoGUID">GUID of repository to set</param>
		public void SetRepoGUID(string repoGUID)
		{
			this.RepoGUID = repoGUID;
		}

		/// <summary>
		/// Name of repository user is attempting to switch to.
		/// </summary>
		public string AttemptedRepoSwitchName { get; set; }

		/// <summary>
		/// The name of repository the user is currently connecting to
		/// </summary>
		public string RepoName { get; set; }

		/// <summary>
		/// The display name of repository the user is currently connecting to
		/// </summary>
		public string RepoDisplayName { get; set; }

		/// <summary>
		/// Check if there is repo display name and return accordingly
		/// </summary>
		public string WrappedRepoName
		{
			get
			{
				if(!String.IsNullOrWhiteSpace(RepoDisplayName))
				{
					return RepoDisplayName;
				}

				return RepoName;
			}
		}

		/// <summary>
		/// The server version
		/// </summary>
		public string ServerVersion { get; set; }

		/// <summary>
		/// Mobile web services version
		/// </summary>
		public string WSVersion { get; set; }

		/// <summary>
		/// The username of the user connecting to a repository
		/// </summary>
		public string Username { get; set; }

		/// <summary>
		/// User SID
		/// </summary>
		public string UserSID { get; set; }

		// these two getters get the right info for repo offline

		/// <summary>
		/// Get the current repository ID. RepoGUID if available, otherwise RepoName is returned (WA case).
		/// </summary>
		public string CurRepoId { get { return RepoGUID ?? RepoName; } }
		/// <summary>
		/// Get the current user ID. UserSID if available, otherwise Username is returned (WA case).
		/// </summary>
		public string CurUserId { get { return UserSID ?? Username; } }

		/// <summary>
		/// Append link to the end of emails when sharing entries using email
		/// </summary>
		public bool AppendLink { get; set; }

		/// <summary>
		/// Link to the app on IOS app store
		/// </summary>
		public String AppStoreURL { get; set; }

		/// <summary>
		/// Link to the app on android play store
		/// </summary>
		public String GooglePlayStoreURL { get; set; }

		/// <summary>
		/// Default message to be included in email sharing
		/// </summary>
		public String DefaultMessage { get; set; }

		/// <summary>
		/// Check if WA link is included in email sharing
		/// </summary>
		public bool IncludeWALink { get; set; }

		/// <summary>
		/// To disable email from sharing panel -- Cloud
		/// </summary>
		public bool DisableEmailLink { get; set; }

		private string _waBaseUrl;

		/// <summary>
		/// WA server url
		/// </summary>
		public String WABaseURL
		{
			get
			{
				// When no WA URL is stored, the mobile server URI is returned. That requires
				// BaseWebService.ServerUri to be set, otherwise this dereferences null.
				return (String.IsNullOrWhiteSpace(_waBaseUrl)) ?
						BaseWebService.ServerUri.ToString()
						: _waBaseUrl;
			}
			set { _waBaseUrl = value; }
		}

		/// <summary>
		/// Default template name, need for backward comp
		/// </summary>
		public string DefaultTemplateName { get; set; }

		/// <summary>
		/// COM API/SDK polling enabled flag
		/// </summary>
		public bool VersionTracking { get; set; }

		/// <summary>
		/// Default template id, 0 if none
		/// </summary>
		public int DefaultTemplateID { get; set; }

		/// <summary>
		/// Default volume id, 0 if none. Could be -1 if user has specified to use parent folder's volume.
		/// </summary>
		public int DefaultVolumeID { get; set; }

		/// <summary>
		/// Selected volume to store new entries into
		/// </summary>
		public int VolumeID { get; set; }

		/// <summary>
		/// Default edoc import folder, 0 if none
		/// </summary>
		public int DefaultEdocImportFolder { get; set; }

		/// <summary>
		/// FieldId of the Geo field
		/// </summary>
		public int GeoFieldId { get; set; }

		/// <summary>
		/// Specify if GeoLocation is enabled
		/// </summary>
		public bool EnableGeoField { get; set; }

		/// <summary>
		/// Check if GeoLocation Features are enabled when add-on and forms version check out
		/// </summary>
		public bool GeoLocationFeatureEnabled
		{
			get
			{
				// Geolocation needs both the server at 10.3 or newer and the web service at 10.3.0
				// or newer.
				return ServerSupportGeoLocation && AddonSupportGeoLocation;
			}
		}

		/// <summary>
		/// Saved profile in settings is not needed, need to follow the latest setting, see LF-26918
		/// </summary>
		public bool UseUnsavedProcessingProfile { get; set; }

		/// <summary>
		/// Indicates if the user must use SaveToGallery when saving pages as edoc.
		/// </summary>
		public bool SaveToGallery
		{
			get
			{
				return LocalRepo.SaveToGallery;
			}
			set
			{
				LocalRepo.SaveToGallery = value;
			}
		}
		/// <summary>
		/// if the app should use iOS touch id or android fingerprint sensor to unlock the app
		/// </summary>
		public bool UseBiometrics
		{
			get
			{
				return LocalRepo.UseBiometrics;
			}
			set
			{
				LocalRepo.UseBiometrics = value;
			}
		}
		/// <summary>
		/// Flag to check if the user has been prompted to allow biometrics.
		/// </summary>
		public bool HasPromptedBiometrics
		{
			get
			{
				return LocalRepo.HasPromptedBiometrics;
			}
			set
			{
				LocalRepo.HasPromptedBiometrics = value;
			}
		}

		/// <summary>
		/// Check if the repository prevents entry modification
		/// </summary>
		public bool IsReadOnly { get; set; }

		/// <summary>
		/// Check if the user can edit tags
		/// </summary>
		public bool CanEditTag { get; set; }

		/// <summary>
		/// Disable exporting entries into other apps
		/// </summary>
		public bool DisableExports { get; set; }

		/// <summary>
		/// Disable remember password feature
		/// </summary>
		public bool DisableRememberMe { get; set; }

		/// <summary>
		/// Number of minutes where idle mobile sessions are kept alive. 0 indicates to use repository's session settings.
		/// </summary>
		public int IdleTimeout { get; set; }

		/// <summary>
		/// Specifies if password has expired.
		/// </summary>
		public bool PasswordExpired { get; set; }

		/// <summary>
		/// To encrypt offline docs or not. Defaults to false.
		/// </summary>
		public bool EncryptEdoc { get; set; }

		/// <summary>
		/// Enforce passscode on the device
		/// </summary>
		public bool EnforcePasscode { get; set; }

		/// <summary>
		/// block BP feature
		/// </summary>
		public bool BlockBp { get; set; }

		/// <summary>
		/// disable volume assigning
		/// </summary>
		public bool DisableVolume { get; set; }

		/// <summary>
		/// Disable image processing options
		/// </summary>
		public bool DisableImageProcessing { get; set; }

		/// <summary>
		/// If the server has digital signature configured.
		/// </summary>
		public bool ServerHasDigitalSignature { get; set; }
		/// <summary>
		/// Check if sticky note history should be saved or not
		/// </summary>
		public bool? SaveStickyNoteHistory { get; set; }

		/// <summary>
		/// Toolbar buttons that the user can choose to show
		/// </summary>
		public DocumentViewerToolbarAction[] CustomizedDocumentViewerToolbarActions { get; set; }

		public WebAnnotationReason[] AnnotationReasons { get; set; }

		public bool HasAnnotationReasons
		{
			get
			{
				// Both null and empty arrays mean that there are no reasons.
				return AnnotationReasons != null && AnnotationReasons.Length > 0;
			}
		}

		/// <summary>
		/// Maps Feature
		/// </summary>
		#region MAPS
		public string GoogleAPIKey { get; set; }

		public string GoogleAPIKeyiOS { get; set; }

		public string GoogleAPIKeyJavascript { get; set; }

		public string BingMapsAPIKey { get; set; }

		private List<EsriMapSettingDataContract> _esriMaps;
		/// <summary>
		/// Gets or sets the esri maps.
		/// </summary>
		/// <value>The esri maps.</value>
		public List<EsriMapSettingDataContract> EsriMaps
		{
			get { return _esriMaps; }
			set
			{
				_esriMaps = value;
				// Assigning a list always resets the selection to its first map, or to null for a
				// null or empty list, which may raise CurrentEsriMapChanged.
				if(_esriMaps != null && _esriMaps.Count > 0)
				{
					CurrentEsriMap = _esriMaps[0];
				}
				else
				{
					CurrentEsriMap = null;
				}
			}
		}

		private EsriMapSettingDataContract _currentEsriMap;
		/// <summary>
		/// Gets or sets the current esri map.
		/// </summary>
		/// <value>The current esri map.</value>
		public EsriMapSettingDataContract CurrentEsriMap
		{
			get
			{
				return _currentEsriMap;
			}
			set
			{
				// The change event fires only on a reference change; assigning the same map again
				// is silent.
				if(_currentEsriMap != value)
				{
					_currentEsriMap = value;
					CurrentEsriMapChanged?.Invoke(this, null);
				}
			}
		}
		public event EventHandler CurrentEsriMapChanged;

		public string EsriGeocodingServiceUrl { get; set; }

		public EsriLicenseInfo EsriLicense { get; set; } = null;

		public bool IsEsriSettingsValid
		{
			get { return EsriLicense?.IsValidSettings ?? false; }
		}

		public bool CanShowMapControl
		{
			get { return CurrentMapProvider != MapProviderType.None; }
		}

		public MapProviderType CurrentMapProvider
		{
			get { return _currentMapProviderType; }
			set
			{
				// The license is loaded and the event is raised only when the provider actually
				// changes.
				if(_currentMapProviderType != value)
				{
					_currentMapProviderType = value;
					if(_currentMapProviderType == MapProviderType.Esri && Mvx.IoCProvider.CanResolve<IEsriUtil>())
					{
						LoadEsriLicense();
					}
					CurrentProviderChanged?.Invoke(this, CurrentMapProvider);
				}

				// The platform util is told about the provider on every assignment, even when it
				// is unchanged, so that it can be re-applied.
				if(Mvx.IoCProvider.CanResolve<IMapProviderUtil>())
				{
					Mvx.IoCProvider.Resolve<IMapProviderUtil>().ChangeToProvider(value);
				}
			}
		}

		public event EventHandler<MapProviderType> CurrentProviderChanged;

		private bool _esriLicenseLoaded = false;
		private MapProviderType _currentMapProviderType;
		public void ReloadAvailableProviders()
		{
			// The flag is cleared first so that choosing Esri below reloads the license from the
			// current login's settings.
			_esriLicenseLoaded = false;
			AvailableMapProviders.Clear();
			if(Mvx.IoCProvider.CanResolve<IMapProviderUtil>())
			{
				AvailableMapProviders.AddRange(Mvx.IoCProvider.Resolve<IMapProviderUtil>().GetAllSupportedMapProviders());
			}

			// Without providers, the map control is hidden via None; otherwise the first supported
			// provider is selected.
			if(AvailableMapProviders.Count == 0)
			{
				CurrentMapProvider = MapProviderType.None;
				return;
			}
			CurrentMapProvider = AvailableMapProviders[0];
		}
		public void LoadEsriLicense()
		{
			// The license is loaded once per provider reload. The flag is set only when a license
			// key was applied successfully, so named-user or failed setups retry on the next call.
			if(_esriLicenseLoaded)
			{
				return;
			}
            var util = Mvx.IoCProvider.Resolve<IEsriUtil>();
			// EsriLicense must not be null here. It is null when the Esri switch is off, and this
			// line then throws.
			util.Initialize(EsriLicense);
			if(EsriLicense.IsValidLicenseKeySettings)
			{
				_esriLicenseLoaded = util.SetLicenseKey(EsriLicense.EsriLicenseKey);
			}
		}

		public const string ArcGISOnlineWorldGeocodingServiceUrl = "https://geocode.arcgis.com/arcgis/rest/services/World/GeocodeServer";
		public const string ArcGISOnlineServiceUrl = "http://www.arcgis.com/sharing/rest";

		#endregion //MAPS

		/// <summary>
		/// Get the unique ID of the device
		/// </summary>
		public string UniqueID
		{
			get
			{
				ILocalRepository lr = LocalRepo;
				// A stored id wins. Otherwise the OS device id is persisted, and only if that is
				// blank is a random one made.
				if(!String.IsNullOrEmpty(lr.UniqueID))
				{
					return lr.UniqueID;
				}

				var deviceIdFromOS = Mvx.IoCProvider.Resolve<IDeviceUtil>().DeviceID;

				if(string.IsNullOrWhiteSpace(deviceIdFromOS))
				{
					//generate a unique id based on time
					Random random = new Random((int)DateTime.Now.Ticks);
					StringBuilder builder = new StringBuilder();
					for(int i = 0; i < 10; i++)
					{
						builder.Append((char)random.Next(0x0041, 0x0050));
					}
					deviceIdFromOS = builder.ToString();
				}
				lr.UniqueID = deviceIdFromOS;
				return lr.UniqueID;
			}
			set
			{
				LocalRepo.UniqueID = value;
			}
		}

		public int DefaultProfileID
		{
			get
			{
				return LocalRepo.DefaultProfileID;
			}
			set
			{
				LocalRepo.DefaultProfileID = value;
			}
		}

		public QuickSearchOption QuickSearchOption
		{
			get
			{
				return LocalRepo.SearchOption;
			}
			set
			{
				LocalRepo.SearchOption = value;
			}
		}

		/// <summary>
		/// Reset search condition to use after login for the first time
		/// </summary>
		public void ResetSearchSettings()
		{
			// Text, name and field search are always on. Annotation and current-folder search are
			// added on WS 9.0 or newer.
			QuickSearchOption defaultOption = QuickSearchOption.Text | QuickSearchOption.Name | QuickSearchOption.Field;
			if(AddonHasSearchAnnotationFeature)
			{
				defaultOption |= QuickSearchOption.Annotation;
			}
			if(AddonHasSearchWithinFolderFeature)
			{
				defaultOption |= QuickSearchOption.CurrentFolder;
			}

			QuickSearchOption = defaultOption;
		}
		#endregion

		#region Right Management
		/// <summary>
		/// List of features user has right too from server
		/// </summary>
		public List<FeatureInfo> FeatureInfos { get; set; }
		public string PrivilegesFlag { get; set; }

		/// <summary>
		/// Check is user has the certain privilege.
		/// </summary>
		/// <param name="prID">The privilege to check.</param>
		public bool HasPrivilege(Privileges prID)
		{
			// PrivilegesFlag is parsed as text on every call. A decimal string such as
			// "1073741823" parses as that numeric value of Privileges. A null or unparsable flag
			// throws from Enum.Parse.
			Privileges f = (Privileges)Enum.Parse(typeof(Privileges), PrivilegesFlag, true);

			return f.HasFlag(prID);
		}

		/// <summary>
		/// Check if the user has the specific feature if the feature list is being managed by server
		/// </summary>
		/// <param name="rightID">string of target feature used by webservice</param>
		public bool HasFeature(FeatureRight rightID)
		{
			// FeatureInfos is set by SaveSettingForRepository; before that it is null and this
			// throws. Duplicate features in the list still answer true.
			FeatureInfo info = FeatureInfos.FirstOrDefault(x => x.Id == rightID);

			return (info != null);
		}
		#endregion

		#region Managing Volume Ids and Volume Names
		/// <summary>
		/// The total count of volumes the user can switch to
		/// </summary>
		public int VolumeCount
		{
			get
			{
				return _volumes.Count;
			}
		}

		/// <summary>
		/// First volume id and volume name avaliable to this user
		/// </summary>
		public KeyValuePair<int, string> FirstVolume
		{
			get
			{
				// With no volumes, this returns default(KeyValuePair), whose key is 0 and whose
				// value is null.
				return _volumes.FirstOrDefault();
			}
		}

        /// <summary>
        /// Boolean representing if the repository should automatically hide the streaming section of the Search
        /// filer menu if there is no input string, or show it. To be used in the query formulation in the searchManager
        /// </summary>
        public bool HideSearchStreaming { get; set; }

		/// <summary>
		/// Boolean representing if the Lists should be sorted differently for each lists.
		/// </summary>
		public bool ListSortingDifferentForEachFolder
		{
			get { return _listSortingDifferentForEachFolder; }
			set { _listSortingDifferentForEachFolder = value; }
		}
		public bool _listSortingDifferentForEachFolder;
		/// <summary>
		/// Check if volume id is in the volume infos
		/// </summary>
		/// <param name="id">volume id</param>
		/// <returns></returns>
		public bool HasVolume(int id)
		{
			return _volumes.ContainsKey(id);
		}

		/// <summary>
		/// Get volume name for given volume id
		/// </summary>
		/// <param name="vid">volume id</param>
		/// <returns></returns>
		public string GetVolumeName(int vid)
		{
			string vname;
			// Both a missing id and a stored null name come back as an empty string.
			return _volumes.TryGetValue(vid, out vname) ? vname ?? string.Empty : string.Empty;
		}

		/// <summary>
		/// Get all volume infos
		/// </summary>
		/// <returns></returns>
		public Dictionary<int, string> GetVolumes()
		{
			// This returns the live dictionary, so callers' changes alter this manager's volumes.
			return _volumes;
		}

		/// <summary>
		/// Get all volume names
		/// </summary>
		/// <returns></returns>
		public IEnumerable<string> GetVolumeNames()
		{
			return _volumes.Values;
		}

		/// <summary>
		/// Get volume id for given volume name
		/// </summary>
		/// <param name="vname">name of volume</param>
		/// <returns></returns>
		public int? GetVolumeID(string vname)
		{
			// Names may repeat, and then the first match in dictionary order is returned. An
			// unknown name gives null.
			if(_volumes.ContainsValue(vname))
			{
				return _volumes.First(kvp => kvp.Value == vname).Key;
			}
			return null;
		}

		/// <summary>
		/// Get all volume ids
		/// </summary>
		/// <returns></returns>
		public IEnumerable<int> GetVolumIDs()
		{
			return _volumes.Keys;
		}

		/// <summary>
		/// Save volume id and volume name pair
		/// </summary>
		/// <param name="vid">volume id</param>
		/// <param name="vname">volume name</param>
		public void SaveVolumeIDAndName(int vid, string vname)
		{
			_volumes[vid] = vname;
		}

		/// <summary>
		/// Clear volume infos
		/// </summary>
		public void ClearAllVolumes()
		{
			_volumes.Clear();
		}

		/// <summary>
		/// Clear volume infos and set to server reported volume infos
		/// </summary>
		/// <param name="volumes"></param>
		public void ResetVolumes(Dictionary<int, string> volumes)
		{
			ClearAllVolumes();
			// volumes must not be null. The old list is cleared first, so an exception part way
			// leaves only the entries copied so far.
			foreach(var kvp in volumes)
			{
				SaveVolumeIDAndName(kvp.Key, kvp.Value);
			}
		}
		#endregion

		#region Idle Timer Methods
		private readonly object _lock = new object();
		private readonly List<string> _trustedServerHosts = new List<string>();
		private PclTimer _timer;

		/// <summary>
		/// Start the idle timer or reset the existing timer to run after the idle timeout from now
		/// </summary>
		public void StartIdleTimer()
		{
			lock(_lock)
			{
				if(_timer != null)
				{
					// Any previous timer is disposed so that only one countdown is ever pending.
					_timer.Dispose();
				}

				// A timeout of 0 or less leaves no timer after the old one is disposed. For
				// example, 15 minutes gives 15 * 60 * 1000 = 900000 ms, and a period of 0 makes it
				// fire once.
				if(IdleTimeout > 0)
				{
					_timer = new PclTimer(OnTimerFire, null, IdleTimeout * 60 * 1000 /* when time is up */, 0);
				}
			}
		}

		/// <summary>
		/// Stop running the idle timer
		/// </summary>
		public void CancelIdleTimer()
		{
			lock(_lock)
			{
				if(_timer != null)
				{
					_timer.Dispose();
					_timer = null;
				}
			}
		}

		/// <summary>
		/// When the idle timer goes off, if there is no progress dialog running, the user will be logged out automatically
		/// </summary>
		/// <param name="state">the object state, not used</param>
		private void OnTimerFire(object state)
		{
			// The fired timer is cleared before deciding, so the restart below creates a fresh
			// one.
			CancelIdleTimer();
			// An open progress dialog postpones logout by a further full timeout rather than
			// interrupting the work.
			if(Mvx.IoCProvider.Resolve<IDialogViewPresenter>().HasProgressDialogRunning)
			{
				//keep the app alive
				StartIdleTimer();
			}
			else
			{
				// The flag is set before logging out, so the logout handling can tell a timeout
				// apart from a user logout.
				ContextManager.AppSessionTimedOut = true;
				LogOutOperation.LogOut();
			}
		}
		#endregion

		#region TrustedServerHost
		private void LoadTrustedServerHosts()
		{
			lock(_trustedServerHosts)
			{
				foreach(TrustedServerHost host in _hostRepository.GetEntities())
				{
					// Stored hosts are added as saved, without lowercasing, while lookups
					// lowercase the query. A mixed-case stored host is therefore not matched.
					_trustedServerHosts.Add(host.Host);
				}
			}
		}

		public bool IsServerHostTrusted(string host)
		{
			lock(_trustedServerHosts)
			{
				// host must not be null. The list is compared case-sensitively against the
				// lowercased host.
				return _trustedServerHosts.Contains(host.ToLower());
			}
		}

		private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1);

		public async Task AddToTrustedHostListAsync(string host)
		{
			try
			{
				// The semaphore serialises adds and the repository write. IsServerHostTrusted
				// locks the list instead, so the two paths do not exclude each other.
				await _semaphoreSlim.WaitAsync();

				if(!_trustedServerHosts.Contains(host.ToLower()))
				{
					_trustedServerHosts.Add(host.ToLower());
					// The list keeps the lowercased host, but the entity is saved with the host as
					// passed.
					_hostRepository.SaveEntity(new TrustedServerHost(host));
				}
			}
			finally
			{
				_semaphoreSlim.Release();
			}

		}
		#endregion

		#region CIS
		public bool CISConfigured { get; set; } = false;
		public bool OneDriveConfigured { get; set; } = false;
		public bool OneDriveBusinessConfigured { get; set; } = false;
		public bool GoogleDriveConfigured { get; set; } = false;

		public async void LoadCISProvidersAsync()
		{
			CISListProvidersWS wsObj = new CISListProvidersWS()
			{
				ShouldShowAlert = false
			};
			// SendAsync returning false is treated as success here, and only then is ResponseData
			// read. Failure leaves the three flags at false as reset by the login handler.
			if(!await wsObj.SendAsync())
			{
				OneDriveConfigured = wsObj.ResponseData.OneDriveConfig;
				OneDriveBusinessConfigured = wsObj.ResponseData.OneDriveBusinessConfig;
				GoogleDriveConfigured = wsObj.ResponseData.GoogleDriveConfig;
				CISListProvidersUpdated?.Invoke(this, EventArgs.Empty);
			}
		}
		public event EventHandler CISListProvidersUpdated;
		#endregion CIS
		#region FILE SHARE 

		public bool IsFileShareEnabled { get; set; } = false;

		#endregion //FILE SHARE
		#region PA Setting
		public bool IsLandingPageEnabled { get; set; } = false;
		#endregion PA Setting
		#region MockData Settings
		/// <summary>
		/// set to true to use the requests in the mock endpoint
		/// </summary>
		public bool UsePAMockData { get; set; } = false;
		public string PAUserId { get; set; } = null;
		/// <summary>
		/// X-XSRF-TOKEN being stored to set in NtlmHttpRequestProxy this is just
		/// to register the value as we are unable to track every single X-XSRF-TOKEN response value
		/// </summary>
		public string FormsXsrfToken { get; set; } = null;
		#endregion //MockData Settings

		/// <summary>
		/// Object containing all the license information required via the Esri Provider.
		/// </summary>
		public class EsriLicenseInfo
		{
			public string EsriServiceUrl { get; set; }
			public string EsriClientId { get; set; }
			public string EsriRedirectUrl { get; set; }
			public string EsriLicenseKey { get; set; }

			public bool IsValidSettings
			{
				get
				{
					// Either a license key or a complete named-user setup, with an absolute
					// service URL and redirect URL and a client id, is enough.
					return IsValidLicenseKeySettings
					|| IsValidNamedUserLicenseSettings;
				}
			}


			public bool IsValidLicenseKeySettings
			{
				get
				{
					return !string.IsNullOrWhiteSpace(EsriLicenseKey);
				}
			}
	
			public bool IsValidNamedUserLicenseSettings
			{
				get
				{
					return !string.IsNullOrWhiteSpace(EsriServiceUrl) && 
						   Uri.IsWellFormedUriString(EsriServiceUrl, UriKind.Absolute) && 
						   !string.IsNullOrWhiteSpace(EsriClientId) && 
						   !string.IsNullOrWhiteSpace(EsriRedirectUrl) && 
						   Uri.IsWellFormedUriString(EsriRedirectUrl, UriKind.Absolute);
				}
			}
			
		}
	}
}
