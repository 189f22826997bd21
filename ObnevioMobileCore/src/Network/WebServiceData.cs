/*
 * Defines the data contracts exchanged at login and the login services that act on them. A login
 * goes through these steps: Send stamps the device type on the request, the base class sends it
 * and parses the JSON into ResponseData, and ParseResponseJsonData then calls ResponseParsed.
 * Subclass overrides of ResponseParsed do their own work, such as saving repository data, and then
 * call the base version for the shared steps: cookies, languages, settings, device info and upload
 * setup. All state is shared through services resolved from the MvvmCross IoC container, mainly
 * IUserSettingsManager and its LocalRepo. Form-server logins copy cookies into both the HTTP
 * service and the device cookie store.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Network.Annotation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Operation;
using MvvmCross;

namespace Obnevio.Mobile.Core.Network
{
	/// <summary>
	/// Holds repository login data on its own. Its members match the repository part of
	/// LoginResponse and LoginWithProfileResponse, so all three can be handled as IRepositoryDC.
	/// </summary>
	public class BaseRepositoryDC : IRepositoryDC, IHasLoggedInDC
	{
		public BaseRepositoryDC () { }

		public bool LoggedIn { get; set; }

		public string RepoGUID { get; set; }

		public int EdocLibraryId { get; set; }

		public string ServerVersion { get; set; }

		public string Username { get; set; }

		public string UserSID { get; set; }

		public string[] FeatureArray { get; set; }

		public Dictionary<int, string> VolumeList { get; set; }

		public string DefaultTemplateName { get; set; }

		public int DefaultTemplateID { get; set; }

		public int DefaultVolumeID { get; set; }

		public int e { get; set; }

		public int GeoFieldId { get; set; }

		public bool? EnableGeoField { get; set; }

		public string Volumes { get; set; }

		public int VolumeId { get; set; }

		public bool PasswordExpired { get; set; }

		public string Features { get; set; }

		public bool ServerHasDigitalSignature { get; set; }

		public bool ListSortingDifferentForEachFolder { get; set; }

		public bool DisableRememberMe { get; set; }
		
		public bool IsReadOnly { get; set; }

		public bool CanEditTag { get; set; }

		public string RepoDisplayName { get; set; }

		public bool? VersionTracking { get; set; }

		public bool? PasswordWarning { get; set; }

		public int? PasswordExpireDays { get; set; }

		public bool? SaveStickyNoteHistory { get; set; }

        public string PrivilegesFlag { get; set; }

        public bool? HideSearchStreaming { get; set; }

        public string WOPIHost { get; set; }

        public string RepoServer { get; set; }

        public int? RepoPort { get; set; }

        public bool? RepoUseTls { get; set; }

		public WebAnnotationReason[] AnnotationReasons { get; set; }
	}

	/// <summary>
	/// A single name/value cookie. ParseFormServerDC writes each entry into the cookie stores for
	/// the form server.
	/// </summary>
	public class FormServerCookieEntry
	{
		public string Name { get; set; }

		public string Value { get; set; }
	}

	/// <summary>
	/// When Cookies is non-null, ParseFormServerDC uses only that list and ignores AuthCookie,
	/// SessionCookie and GroupAuthCookie. Those three are read only when Cookies is null.
	/// </summary>
	public class BaseFormServerDC : IFormServerDC, IHasLoggedInDC
	{
		public BaseFormServerDC () { }

		public bool LoggedIn { get; set; }

		public List<FormServerCookieEntry> Cookies{ get; set; }

		public string AuthCookie { get; set;}

		public string GroupAuthCookie { get; set;}

		public string Version { get; set;}

		public string SessionCookie { get; set;}

		public string DisplayName { get; set;}

		public string Email { get; set;}

		public string FullName { get; set;}

		public string Sid { get; set;}
	}

	public class PresetProcessingOption
	{
		public bool DisableSelection { get; set; }

		public int AutoCrop { get; set; }

		public int ColorConversion { get; set; }

		public int Compression { get; set; }

		public int BlurDetection { get; set; }

		public int Language { get; set; }
	}

	/// <summary>
	/// With DataContract, serializers that honour it include only the DataMember members; here that
	/// is all four.
	/// </summary>
	[DataContract]
	public class EsriMapSettingDataContract : IMap
	{
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public string Url { get; set; }
		[DataMember]
		public int Access { get; set; }
		[DataMember]
		public DateTimeOffset Modified { get; set; }
	}

	public class LoginCommonResponse
	{
		/// <summary>
		/// Derived responses start with EncryptEdoc set to true, so it stays true unless it is set
		/// afterwards. The protected constructor means this type can only be created through a
		/// subclass.
		/// </summary>
		protected LoginCommonResponse() { EncryptEdoc = true; }

		public string WSVersion { get; set; }

		public bool DisableExports { get; set; }

		public int IdleTimeout { get; set; }

		public bool EncryptEdoc { get; set; }

		public bool EnforcePasscode { get; set; }

		public bool AppendLink { get; set; }

		public string AppStoreURL { get; set; }

		public string GooglePlayStoreURL { get; set; }

		public string DefaultMessage { get; set; }

		public bool IncludeWALink { get; set; }

		public string WABaseURL { get; set; }

		/// <summary>
		/// ResponseParsed copies this list into ProcessingProfile.AvailableLanguages; a null value
		/// resets the available languages instead.
		/// </summary>
		public List<string> Languages { get; set; }

		//Start Cloud Import
		public string CloudImportServicesUrl { get; set; }
		//End Cloud Import

		public string[] CustomizedDocumentViewerToolbarActions {get; set;}

		//Geo mapping
		public string GoogleAPIKey { get; set; }

		public string GoogleAPIKeyIOS { get; set; }

		public string GoogleAPIKeyJavascript { get; set; }

		public string BingMapsAPIKey { get; set; }

		public string EsriGeoCodingServiceUrl { get; set; }

		public List<EsriMapSettingDataContract> EsriMaps { get; set; }

		public string EsriLicenseKey { get; set; }

		// Esri WOD
		public string EsriServiceUrl { get; set; }

		public string EsriClientId { get; set; }

		public string EsriRedirectUrl { get; set; }
		//End Geo Mapping

		public bool AppLoggingEnabled { get; set; }

		public bool BlockBp { get; set; }

		public bool DisableVolume { get; set; }

        public PresetProcessingOption PresetProcessingOption { get; set; }

        public bool IsLandingPageEnabled { get; set; }
	}

	public abstract class LoginCommon : LoginCommon<LoginCommonRequest, LoginCommonResponse>
	{
		/// <summary>
		/// Parses comma-separated "id:name" pairs. For example, "1:Main,2:Archive" gives {1:"Main",
		/// 2:"Archive"}. A piece without a colon is skipped, and in "3:HR:Old" only "HR" is kept. A
		/// non-numeric id throws FormatException from int.Parse, and a repeated id throws
		/// ArgumentException from Dictionary.Add. A null, empty or whitespace input yields the
		/// single entry {1:"DEFAULT"}.
		/// </summary>
		public static Dictionary<int, string> ParseVolumesString (string volumes)
		{
			var volumeList = new Dictionary<int, string> ();
			if (!string.IsNullOrWhiteSpace (volumes)) {
				foreach (var volume in volumes.Split (',')) {
					var parts = volume.Split (':');
					if (parts.Length > 1) {
						volumeList.Add (int.Parse (parts [0]), parts [1]);
					}
				}
			} else {
				volumeList.Add (1, "DEFAULT");
			}
			return volumeList;
		}
	}

	/// <summary>
	/// The shared base for every login service. Subclasses pick the request and response types and
	/// extend ResponseParsed.
	/// </summary>
	[BaseWebService.IgnoreSessionTimeout]
	public abstract class LoginCommon<TRequest, TResponse> : JsonWebService<TRequest, TResponse>
		where TRequest : LoginCommonRequest
		where TResponse: LoginCommonResponse
	{

		protected override bool ShouldTryHttpRedirect {
			get {
				return true;
			}
		}

		/// <summary>
		/// Sets deviceType before sending, so every login request reports the current device. A
		/// null RequestData is sent unchanged.
		/// </summary>
		public override void Send ()
		{
			if (RequestData != null) {
				RequestData.deviceType = (int)BaseApp.Device;
			}
			base.Send ();
		}

		/// <summary>
		/// The base call must run first, because ResponseParsed and its overrides read the
		/// ResponseData it fills in.
		/// </summary>
		protected override void ParseResponseJsonData (string jsonString)
		{
			base.ParseResponseJsonData (jsonString);
			ResponseParsed ();
		}

        /// <summary>
        /// Saves the response as JSON on LocalRepo only when LocalRepo exists. It then saves the
        /// per-repository settings in every case.
        /// </summary>
        protected virtual void ParseRepositoryDC(string repository, IRepositoryDC responseData)
        {
			if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo != null) {
				Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.LoggedInRepositoryInformation = JsonConvert.SerializeObject(responseData);
			}
            Mvx.IoCProvider.Resolve<IUserSettingsManager>().SaveSettingForRepository(repository, responseData);
        }

        /// <summary>
        /// Round-tripping through Uri gives the form server address a normalized form before the
        /// trailing slash is checked, so a path without a final "/" gains one. The settings are
        /// saved under this normalized key.
        /// </summary>
        protected virtual async Task ParseFormServerDC(string formServer, IFormServerDC responseData)
        {
            formServer = (new Uri(formServer)).ToString();

            //formServer must end with "/" for the HttpHelper to add cookie.
            if (!formServer.EndsWith("/"))
                formServer = formServer + "/";

            Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.LoggedInFormsInformation = JsonConvert.SerializeObject(responseData);
            Mvx.IoCProvider.Resolve<IUserSettingsManager>().SaveSettingForFormServer(formServer, responseData);

            string sessionCookieEntryName = "ASP.NET_SessionId";

            //Cache the mobile server session cookie
            string mobileServerSessionCookie = GetCookie(ServerUri, sessionCookieEntryName);

            // Records whether the form server received its own session cookie. If it did not, the
            // mobile server's session value, read before any cookie writes, is copied to the form
            // server so that both use the same session.
            bool sessionCookieUpdated = false;
            if (responseData.Cookies != null)
            {
                foreach (var cookieEntry in responseData.Cookies)
                {
                    // The name is matched case-insensitively, but the entry is still written under
                    // the casing the server sent.
                    if (cookieEntry.Name.Equals(sessionCookieEntryName, StringComparison.OrdinalIgnoreCase))
                    {
                        sessionCookieUpdated = true;
                    }
                    SetCookie(formServer, cookieEntry.Name, cookieEntry.Value);
                }
            }
            else
            {
                // Without a cookie list, the auth cookie gates the others: the session and group
                // cookies are set only when AuthCookie is present.
                if (!string.IsNullOrWhiteSpace(responseData.AuthCookie))
				{
					SetFormCookie(formServer, responseData.AuthCookie);

					if (!string.IsNullOrWhiteSpace(responseData.SessionCookie))
					{
						SetSessionCookie(formServer, responseData.SessionCookie);
						sessionCookieUpdated = true;
					}

					if (!string.IsNullOrWhiteSpace(responseData.GroupAuthCookie))
					{
						SetGroupAuthCookie(formServer, responseData.GroupAuthCookie);
					}
				}
            }

            //Restore mobile server session cookie
            if (!sessionCookieUpdated && !string.IsNullOrWhiteSpace(mobileServerSessionCookie))
            {
                SetSessionCookie(formServer, mobileServerSessionCookie);
            }

            // FormsServerUri is assigned only after the cookies are in place. For https, the host
            // is added to the trusted list, and that call is awaited before SyncForms runs.
            FormsServerUri = new Uri(formServer);
            if (FormsServerUri.Scheme.ToLower() == "https")
            {
                await Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddToTrustedHostListAsync(FormsServerUri.Host);
            }

            SyncForms();
        }

        /// <summary>
        /// Does nothing inside an app extension. Otherwise it uploads offline forms when the
        /// Wi-Fi-only setting is off or Wi-Fi is connected.
        /// </summary>
        public static void SyncForms()
        {
            if (!BaseApp.IsExtension && (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UploadUsingWifiOnly || Mvx.IoCProvider.Resolve<IDeviceUtil>().IsWifiConnected))
            {
                Mvx.IoCProvider.Resolve<IOfflineFormManager>().UploadAll();
            }
        }

        /// <summary>
        /// These three helpers only fix the cookie name passed to SetCookie.
        /// </summary>
        public void SetGroupAuthCookie (string server, string cookie)
		{
			SetCookie (server, ".LFFORMSGROUP", cookie);
		}

		public void SetFormCookie (string server, string cookie)
		{
			SetCookie (server, ".LFFORMSAUTH", cookie);
		}

		public void SetSessionCookie (string server, string cookie)
		{
			SetCookie (server, "ASP.NET_SessionId", cookie);
		}

		/// <summary>
		/// Both getters delegate to IHttpService for the given server.
		/// </summary>
		protected string GetCookies(Uri server)
		{
			return Mvx.IoCProvider.Resolve<IHttpService>().GetCookies (server);
		}

		protected string GetCookie(Uri server, string key)
		{
			return Mvx.IoCProvider.Resolve<IHttpService>().GetCookie (server, key);
		}

		/// <summary>
		/// Writes the cookie to two stores, IHttpService and the device store, so both stay in
		/// step. A null value is stored as the empty string. The server string must be an absolute
		/// URI, or new Uri throws UriFormatException.
		/// </summary>
		public static void SetCookie(string server, string key, string value)
		{
			//Retain a copy of the latest set cookies.
			var cookieContainer = Mvx.IoCProvider.Resolve<IHttpService>();
			var serverUri = new Uri(server);
			var deviceUtil = Mvx.IoCProvider.Resolve<IDeviceUtil>();
			cookieContainer.SetCookie(serverUri, key, value ?? "");

			//Also save a copy to iOS/Android cookie store
			deviceUtil.SetCookie(server, key, value ?? "");

		}

		/// <summary>
		/// Runs the shared post-login steps. Overrides call it after their own work, and
		/// LoginDemoWS changes some of its results afterwards.
		/// </summary>
		protected virtual void ResponseParsed()
		{
			// Keeps the cookies from the mobile server only when GetCookies returns a value.
			var mobileserver = GetCookies (ServerUri);
			if (mobileserver != null) {
				Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.LoggedInMobileServerCookies = mobileserver;
			}

			if (ResponseData.Languages != null)
			{
				ProcessingProfile.AvailableLanguages = ResponseData.Languages;
			}
			else
			{
				ProcessingProfile.ResetAvailableLanguages();
			}

			// The demo flag is cleared on every login; LoginDemoWS sets it back to true after this
			// method returns.
			Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsDemoMode = false;
			Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.LoggedInMobileServerInformation = JsonConvert.SerializeObject(ResponseData);
			Mvx.IoCProvider.Resolve<IUserSettingsManager>().SaveSettingFromLoginResponseAsync(ResponseData);
			// The passcode setting is copied to the local repository for every login except a demo
			// login.
			if (!(this is LoginDemoWS))
			{
				Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.EnforcePasscode = Mvx.IoCProvider.Resolve<IUserSettingsManager>().EnforcePasscode;
			}

			// Device info is sent only when the context is not connecting to the cloud.
			if (!Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud)
				SendDeviceInfoOperation.SendDeviceInfo();

			Mvx.IoCProvider.Resolve<IFormManager>().TaskCount = 0;
			// Upload setup runs only when a repository is logged in and the code is not running in
			// an extension.
			if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn)
            {
                if(!BaseApp.IsExtension)
                {
					// this is a new process to setup upload operation data structure layout and
					// it may take extra time to process cache data to the new data structure
					// to cover such scenario, pause uploads and resect it after new data structure is initialized
					Mvx.IoCProvider.Resolve<IUploadQueueManager>().DefaultUpdateIsPaused();
                    // When IsWSVersion1030AndUp is true, the upload queue is loaded; otherwise the
                    // import status is polled.
                    if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp)
                    {
                        Mvx.IoCProvider.Resolve<IUploadQueueManager>().EnsureUploadsLoaded();
                    }
                    else
                    {
                        PollImportStatusOperation.StartPoll();
                    }
                }
            }
		}
	}

	/// <summary>
	/// Saves the repository data from the response before the shared steps run, keyed by the
	/// repository named in the request.
	/// </summary>
	[BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Connection.ashx/LoginWithProfile")]
	public class LoginWithProfileWS : LoginCommon<LoginWithProfileRequest, LoginWithProfileResponse>
	{
		protected override void ResponseParsed ()
		{
			ParseRepositoryDC (RequestData.repository, ResponseData);
			base.ResponseParsed ();
		}
	}

	/// <summary>
	/// Generic password login. The repository settings are saved before the base steps run, so the
	/// shared processing sees them.
	/// </summary>
	public class LoginWithDeviceTypeWS<TRequest,TResponse>: LoginCommon<TRequest,TResponse> where TRequest: LoginRequest where TResponse: LoginResponse
	{
		protected override void ResponseParsed ()
		{
			ParseRepositoryDC (RequestData.repository, ResponseData);
			base.ResponseParsed();
		}
	}

	[BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Connection.ashx/LoginWithDeviceType")]
	[BaseWebService.RwsHandlerId(0x2D0002)]
	public class LoginWithDeviceTypeWS : LoginWithDeviceTypeWS<LoginRequest,LoginResponse>
	{
	}

	[BaseWebService.RelativePath("WebAccessMobile/Demo/WebAccessMobileDemoService/Demo.ashx/LoginDemoWithDeviceType")]
	public class LoginDemoWS : LoginWithDeviceTypeWS<LoginRequest,LoginDemoResponse>
	{
		/// <summary>
		/// A dispatched response points the login at another server and repository. It retries and
		/// returns at once, so none of the shared steps run for that response. After a normal
		/// login, demo mode is turned on, the root entry is taken from NewRoot and named with the
		/// lowercased username, and the selected repositories are reset to the requested one.
		/// </summary>
		protected override void ResponseParsed()
		{
			if (ResponseData.Dispatched)
			{
				ServerUri = new Uri(ResponseData.DispatchedServer);
				RequestData.repository = ResponseData.DispatchedRepository;
				Retry();
				return;
			}
			base.ResponseParsed();
			Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsDemoMode = true;
			Mvx.IoCProvider.Resolve<IContextManager>().RootEntry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(ResponseData.NewRoot, null);
			Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.Name = RequestData.username.ToLower();
			Mvx.IoCProvider.Resolve<IUserSettingsManager>().DisableEmailLink = ResponseData.DisableEmailLink;
			Mvx.IoCProvider.Resolve<IEntryManager>().ExceptionEntryIds = ResponseData.CommonEntries;
			Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.Reset ();
			Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedRepositories.Add (RequestData.repository);
		}
	}

	public class LoginDemoResponse : LoginResponse
	{
		public int NewRoot { get; set; }

		public List<int> CommonEntries { get; set; }

		public long Quota { get; set; }

		public long Usage { get; set; }

		public bool DisableEmailLink { get; set; }

		public bool Dispatched { get; set; }

		public string DispatchedServer { get; set; }

		public string DispatchedRepository { get; set; }
	}

	public class LoginRequest : LoginCommonRequest
	{
		public string repository { get; set; }

		public string username { get; set; }

		public string password { get; set; }

		public bool isAutoLogin { get; set; }
	}

	/// <summary>
	/// Carries the same repository members as BaseRepositoryDC, so a login response can be passed
	/// straight to ParseRepositoryDC as IRepositoryDC.
	/// </summary>
	public class LoginResponse : LoginCommonResponse, IRepositoryDC, IHasLoggedInDC
	{
		public bool CanEditTag { get; set; }

		public bool LoggedIn { get; set; }

		public string RepoGUID { get; set; }

		public int EdocLibraryId { get; set; }

		public string ServerVersion { get; set; }

		public string Username { get; set; }

		public string UserSID { get; set; }

		public string[] FeatureArray { get; set; }

		public Dictionary<int, string> VolumeList { get; set; }

		public string DefaultTemplateName { get; set; }

		public int DefaultTemplateID { get; set; }

		public int DefaultVolumeID { get; set; }

		public int e { get; set; }

		public int GeoFieldId { get; set; }

		public bool? EnableGeoField { get; set; }

		public string Volumes { get; set; }

		public int VolumeId { get; set; }

		public bool PasswordExpired { get; set; }

		public string Features { get; set; }

		public bool ServerHasDigitalSignature { get; set; }

		public bool ListSortingDifferentForEachFolder { get; set; }

		public bool DisableRememberMe { get; set; }

		public bool IsReadOnly { get; set; }

		public string RepoDisplayName { get; set; }

		public bool? PasswordWarning { get; set; }

		public bool? VersionTracking { get; set; }

		public int? PasswordExpireDays { get; set; }

		public bool? SaveStickyNoteHistory { get; set; }

		public string PrivilegesFlag { get; set; }

		public bool? HideSearchStreaming { get; set; }

		public string WOPIHost { get; set; }

		public string RepoServer { get; set; }

		public int? RepoPort { get; set; }

		public bool? RepoUseTls { get; set; }

		public WebAnnotationReason[] AnnotationReasons { get; set; }
	}

	public class LoginWithProfileRequest : LoginCommonRequest
	{
		public string repository { get; set; }

		public string profile { get; set; }
	}

	/// <summary>
	/// Has the same repository members as LoginResponse, so a profile login is saved through the
	/// same ParseRepositoryDC path.
	/// </summary>
	public class LoginWithProfileResponse : LoginCommonResponse, IRepositoryDC, IHasLoggedInDC
	{
		public bool CanEditTag { get; set; }

		public bool LoggedIn { get; set; }

		public string RepoGUID { get; set; }

		public int EdocLibraryId { get; set; }

		public string ServerVersion { get; set; }

		public string Username { get; set; }

		public string UserSID { get; set; }

		public string[] FeatureArray { get; set; }

		public Dictionary<int, string> VolumeList { get; set; }

		public string DefaultTemplateName { get; set; }

		public int DefaultTemplateID { get; set; }

		public int DefaultVolumeID { get; set; }

		public int e { get; set; }

		public int GeoFieldId { get; set; }

		public bool? EnableGeoField { get; set; }

		public string Volumes { get; set; }

		public int VolumeId { get; set; }

		public bool PasswordExpired { get; set; }

		public string Features { get; set; }

		public bool ServerHasDigitalSignature { get; set; }

		public bool ListSortingDifferentForEachFolder { get; set; }

		public bool DisableRememberMe { get; set; }

		public bool IsReadOnly { get; set; }

		public string RepoDisplayName { get; set; }

		public bool? PasswordWarning { get; set; }

		public bool? VersionTracking { get; set; }

		public int? PasswordExpireDays { get; set; }

		public bool? SaveStickyNoteHistory { get; set; }

		public string PrivilegesFlag { get; set; }

		public bool? HideSearchStreaming { get; set; }

		public string WOPIHost { get; set; }

		public string RepoServer { get; set; }

		public int? RepoPort { get; set; }

		public bool? RepoUseTls { get; set; }

		public WebAnnotationReason[] AnnotationReasons { get; set; }
	}
}
