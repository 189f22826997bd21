/*
 * Holds the state of one server or cloud connection: service URLs derived from the stored cloud
 * base URL, the repository, form-server and organization catalogs with their defaults and current
 * selections, the SAML token, and the cookie jars. Catalog data enters as a
 * GetRepositoryListResponse, built from SAML role claims, from a saved login profile's JSON, or
 * from the repository-list web service. SetRepositoryList and SetOrganizationList rebuild the
 * catalogs from it, choose defaults with app-config names taking priority, and filter earlier
 * selections against it. RepoString and GetProfileForServerRepo then turn those selections into a
 * login-profile key. Several members, including the nested cookie jars, read the context that
 * IContextManager returns through the IoC container rather than the instance they belong to.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using System;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Network.Session;
using Obnevio.Mobile.Core.Network.Customize;
using System.Xml;
using static Obnevio.Mobile.Core.ViewModel.Login.OnBoardingViewModel;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
    public class ServerContext
    {
        public string CloudServerBaseUrl {
            get {
                // Resolved from user settings on every read and never cached, so all the derived
                // URLs below follow changes to the stored cloud URL.
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.CloudUrl;
            } 
        }
        public string CloudSigninBaseUrl {
            get {
                // Swaps the "lfmobile" host label for "acs" and the "/Mobile" path for
                // "/embedded"; both Replace calls are case-sensitive and act on every occurrence
                // in the base URL.
                return CloudServerBaseUrl.Replace("lfmobile", "acs").Replace("/Mobile", "/embedded");
            }
        }
        public string ACSBaseUrl {
            get {
                return CloudServerBaseUrl.Replace("lfmobile", "acs").Replace("/Mobile", "/ACS");
            }
        }
        public string PAFormsUrl {
            get {
                return CloudServerBaseUrl.Replace("lfmobile", "app").Replace("/Mobile", "/Forms");
            }
        }
        public string PAContainerUrl {
            get {
                // Unlike the other derived URLs, this keeps the host unchanged and only rewrites
                // the "/Mobile" path to "/pa".
                return CloudServerBaseUrl.Replace("/Mobile", "/pa");
            }
        }
        public string PAUrl {
            get {
                // Drops "/Mobile" entirely, leaving the root of the "app" host; StoreCookies sets
                // the PA forms cookies against this URL.
                return CloudServerBaseUrl.Replace("lfmobile", "app").Replace("/Mobile", "");
            }
        }
        public string RwsBaseUrl {
            get {
                return CloudServerBaseUrl.Replace("lfmobile", "app").Replace("/Mobile", "/rws");
            }
        }
        public string ServerUrl { get; set; }
        /// <summary>
        /// SetRepositoryList replaces this list with a new one when it filters selections, so code
        /// should read the field again instead of keeping the old list.
        /// </summary>
        public List<string> SelectedRepositories = new List<string>(); 
        public List<FormServer> SelectedFormServers = new List<FormServer>();
        public bool DisableAutoLogin { get; set; }
        public string DefaultRepository { get; set; }
        public string TrusteeId { get; set; }
        /// <summary>
        /// Starts as an empty string, not null, and Reset leaves it unchanged.
        /// </summary>
        public string SelectedOrganization { get; set; } = "";
        public string DefaultOrganization { get; set; }
        /// <summary>
        /// Keyed by repository name and, below, by form server URL, both ignoring letter case, so
        /// keys differing only in case count as the same entry.
        /// </summary>
        public Dictionary<string, Repository> AllRepositories = new Dictionary<string, Repository>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, FormServer> AllFormServers = new Dictionary<string, FormServer>(StringComparer.OrdinalIgnoreCase);
        public List<string> AllOrganization = new List<string>();
        public string LFDSServer { get; set; }
        public string LFDSServerLoginLink { get; set; }
        public FormServer DefaultFormServer { get; set; }
        public bool HasLfdsAuthenticationConfigured { get; set;}
        public bool IsUsingLfdsAuthentication { get; set; }
        public string AccountId { get; set; }
        public string CloudSessionKey { get; set; }
        public Cookie AspNetCookie { get; set; }
        public bool IsConnectingToCloud { get; set; }
        public bool IsConnectingToDemo { get; set; }
        public bool HasSetSessionKey { get; set; }
        public bool iOSSleepPreventionEnabled { get; set; }
        public List<CustomizedButton> CustomizedButtons { get; set; }
        public XmlDocument SamlToken { get; set; }
        public ServiceEndpointsResponse ServiceEndpoints { get; set; }

        public bool HasLegacyForms { get; set; }

        public bool ShouldConnectToPaForms { 
            get {
                // Outside the cloud this is always false. In the cloud it is true when there are
                // no legacy forms or no selected servers. Otherwise it is true only if every
                // selected server has an empty URL, so one selected server with a real URL makes
                // it false.
                if(IsConnectingToCloud) {
                    if (!HasLegacyForms || SelectedFormServers.Count == 0) {
                        return true; //promote sites may not have Form server, therefore return true if no forms detected
                    }
                    return SelectedFormServers.All(f => string.IsNullOrEmpty(f.Url));
                }
                return false;
            } 
        }

        public string AWSRegion {
            get {
                // Reads the region claim from the token of the context held by IContextManager,
                // returning null when that context has no SAML token.
                return Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SamlToken != null ? Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.GetSamlValueByName("http://obnevio.com/identity/claims/catalyst/awsregion") : null;
            }
        }

        /// <summary>
        /// Customer id claim of the current SAML token; null without a token or claim.
        /// </summary>
        public string CloudCustomerId => GetSamlValueByName("http://obnevio.com/identity/claims/catalyst/customerid");

        public bool IsFormsSupportInCloudRegion(string region) { 
            // The check is a case-sensitive substring test: "us-west-2" passes, "eu-central-1"
            // fails, and null fails.
            return region != null && region.Contains("us-"); 
        }
      
        /// <summary>
        /// Clears the catalogs, selections, defaults, token and endpoints between connections. It
        /// leaves the cloud flags, CloudSessionKey, TrusteeId, SelectedOrganization and
        /// DefaultOrganization as they were.
        /// </summary>
        public void Reset()
        {
            SelectedRepositories.Clear();
            SelectedFormServers.Clear();
            AllFormServers.Clear();
            AllRepositories.Clear();
            AllOrganization.Clear();
            ServerUrl = null;
            DefaultRepository = null;
            DefaultFormServer = null;
            HasLfdsAuthenticationConfigured = false;
            IsUsingLfdsAuthentication = false;
            DisableAutoLogin = false;
            AccountId = null;
            SamlToken = null;
            ServiceEndpoints = null;
            // New jar objects replace the old ones, so any reference still held to an old jar
            // keeps its previous cookie values.
            LFDSCookies = new LFDSCookieJar();
            PAFormsCookies = new PAFormsCookieJar();
        }

        public void ResetLFDSCookieJar()
        {
            LFDSCookies = new LFDSCookieJar();
            // Unlike Reset, this also clears HasSetSessionKey and touches nothing else.
            HasSetSessionKey = false;
        }

        public class PAFormsCookieJar
        {
            public string APPSTS { get; set; }
            public string APIKEY { get; set; }
            public string APIID { get; set; }
            public bool HasAllCookies
            {
                get
                {
                    // All three values must be non-empty. If one is missing, StoreCookies does
                    // nothing.
                    return !string.IsNullOrEmpty(APPSTS) && !string.IsNullOrEmpty(APIKEY) && !string.IsNullOrEmpty(APIID);
                }
            }

            public void StoreCookies()
            {
                // Checks the shared context's ShouldConnectToPaForms, not any state of this jar,
                // so it only acts for cloud connections that use PA forms.
                if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ShouldConnectToPaForms && HasAllCookies)
                {
                    // PAFormsUrl with "/Forms" removed gives the root of the "app" host, which is
                    // the same as PAUrl for a base URL containing "/Mobile".
                    BaseWebService.FormsServerUri = new Uri(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.PAFormsUrl.Replace("/Forms", ""));
                    var _deviceUtil = Mvx.IoCProvider.Resolve<IDeviceUtil>();
                    // Each of the three values is set under its own cookie name against PAUrl.
                    LoginCommon<LoginCommonRequest, LoginCommonResponse>.SetCookie(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.PAUrl, "APPSTS", APPSTS);
                    LoginCommon<LoginCommonRequest, LoginCommonResponse>.SetCookie(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.PAUrl, "APIKEY", APIKEY);
                    LoginCommon<LoginCommonRequest, LoginCommonResponse>.SetCookie(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.PAUrl, "APIID", APIID);
                }
            }

            public void ClearCookies()
            {
                // After this HasAllCookies is false, and StoreCookies stays a no-op until all
                // three are filled again.
                APPSTS = null;
                APIKEY = null;
                APIID = null;
            }
        }

        public PAFormsCookieJar PAFormsCookies { get; set; } = new PAFormsCookieJar();

        public class LFDSCookieJar
        {
            public string LMAuth { get; set; }
            public string ASPNetSessionId { get; set; }
            public string LFFormsAuth { get; set; }
            public string ASPXAuth { get; set; }
            public string STSAuth { get; set; }

            public bool FoundAllCookies
            {
                get
                {
                    // An empty version string becomes Version() (0.0), which is never greater than
                    // 10.4.2, so only STSAuth is needed in that case.
                    var currentWSVersionString = Mvx.IoCProvider.Resolve<IUserSettingsManager>().WSVersion;
                    Version currentWSVersion = string.IsNullOrEmpty(currentWSVersionString) ? new Version() : new Version(currentWSVersionString);
                    var serverContext = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext;
                    // Cloud connections never report a complete LFDS cookie set.
                    if (serverContext.IsConnectingToCloud) { return false; }
                    // All five cookies are required only when the first selected form server uses
                    // SSO and the web service version is above 10.4.2; for example "10.4.3"
                    // qualifies and "10.4.2" does not.
                    if (serverContext.SelectedFormServers.Count > 0 && currentWSVersion > new Version(10, 4, 2) && serverContext.SelectedFormServers[0].UseSSO)
                    {
                        return !string.IsNullOrEmpty(LMAuth) && !string.IsNullOrEmpty(ASPNetSessionId) && !string.IsNullOrEmpty(LFFormsAuth) && !string.IsNullOrEmpty(ASPXAuth) && !string.IsNullOrEmpty(STSAuth);
                    }
                    // In every other case STSAuth alone is enough.
                    return !string.IsNullOrEmpty(STSAuth);
                }
            }
        }

        public LFDSCookieJar LFDSCookies { get; set; } = new LFDSCookieJar();

        public string GetSamlValueByName(string attributeName)
        {
            if (SamlToken != null)
            {
                // Looks only at the first Assertion element and, below, its first
                // AttributeStatement.
                XmlNodeList tmpAttNodeList = ((XmlElement)SamlToken.GetElementsByTagName("Assertion")[0]).GetElementsByTagName("AttributeStatement");
                if (tmpAttNodeList.Count > 0)
                {
                    var attributes = tmpAttNodeList[0].ChildNodes.Cast<XmlElement>();
                    // Attribute names are compared exactly, with case. The loop returns the inner
                    // text of the first match, and null is returned when nothing matches.
                    var selectedAttribute = attributes.Where(xmlElement => xmlElement?.GetAttribute("Name") == attributeName).ToList();
                    foreach (XmlElement xmlElement in selectedAttribute)
                    {
                        return xmlElement.InnerText;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// With a SAML token, the response is built from the token's role claims. Without one, and
        /// only when AllowFromLastLogin is set, it is read from the last login profile. Any
        /// non-null result is pushed into the repository and organization state before it is
        /// returned.
        /// </summary>
        public GetRepositoryListResponse GetRepoListResponse(bool AllowFromLastLogin = false)
        {
            GetRepositoryListResponse repositoryListResponse = new GetRepositoryListResponse();

            if (SamlToken != null)
            {
                // Example of the role parsing below: a value "r-CreateSession:Repo1" splits on ':'
                // into "r-CreateSession" and "Repo1". Substring(2) leaves "CreateSession", so
                // "Repo1" is listed. A value "r-Browse:Repo2" is dropped.
                List<string> availableRepos = new List<string>();
                List<string> availableFormsServerUrls = new List<string>();
                XmlNodeList tmpAttNodeList = ((XmlElement)SamlToken.GetElementsByTagName("Assertion")[0])
                    .GetElementsByTagName("AttributeStatement");
                if (tmpAttNodeList.Count > 0)
                {
                    // If this is a SAML token, format the repository list to set the SelectedRepositories
                    availableRepos.AddRange(tmpAttNodeList[0].ChildNodes.Cast<XmlElement>()
                        .Where(attribute => attribute.GetAttribute("Name") == "http://obnevio.com/identity/claims/catalyst/roles")
                        .SelectMany(attribute => attribute.ChildNodes.Cast<XmlElement>(), (attribute, attributeValue) => attributeValue.InnerText) 
                        .Select(role => new { role, parts = role.Split(':') })
                        .Where(a => a.role.StartsWith("r-"))
                        .Select(a => new { a.parts, repoRole = a.parts[0].Substring(2) })
                        .Select(a => new { a.repoRole, repository = a.parts[1] })
                        .Where(a => a.repoRole == "CreateSession")
                        .Select(a => a.repository));
                    availableFormsServerUrls.AddRange(tmpAttNodeList[0].ChildNodes.Cast<XmlElement>()
                        .Where(attribute => attribute.GetAttribute("Name") == "http://obnevio.com/identity/claims/catalyst/roles")
                        .SelectMany(attribute => attribute.ChildNodes.Cast<XmlElement>(), (attribute, attributeValue) => attributeValue.InnerText)
                        .Select(role => new { role, parts = role.Split(':') })
                        .Where(a => a.role.StartsWith("f-"))
                        .Select(a => new { a.parts, formRole = a.parts[0] })
                        .Select(a => new { a.formRole, form = a.parts[1] })
                        .Where(a => a.formRole == "CreateFormsSession")
                        .Select(a => a.form));
                }

                // RepositoryList keeps every permitted repository, while RepositoryObjects below
                // holds only the first. SetRepositoryList prefers RepositoryObjects, so
                // AllRepositories ends up with just that one entry.
                repositoryListResponse.RepositoryList = availableRepos;
                string currentRepo = string.Empty;
                if (availableRepos.Count > 0)
                {
                    currentRepo = availableRepos.FirstOrDefault();
                }

                if (!string.IsNullOrEmpty(currentRepo))
                {
                    repositoryListResponse.RepositoryObjects = new List<RepositoryDC> {
                        new RepositoryDC { IsDefault = true, Name = currentRepo, DisableRememberMe = false, UseSSO = false }
                    };
                    repositoryListResponse.DefaultRepository = currentRepo;
                    // The first permitted repository is also recorded in user settings as the
                    // repository GUID.
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().SetRepoGUID(currentRepo);
                }

                // Empty, non-null lists mean SetRepositoryList finds no form servers and sets
                // DefaultFormServer to null.
                repositoryListResponse.FormServers = new List<string>();
                repositoryListResponse.FormServerObjects = new List<FormServerDC>();
                repositoryListResponse.TrusteeId = GetSamlValueByName("http://obnevio.com/identity/claims/catalyst/globalid");
            } 
            else if (AllowFromLastLogin)
            {
                var profileManager = Mvx.IoCProvider.Resolve<ILoginProfileManager>();
                LoginProfile lastLogin = profileManager.LastLoginProfile;
                if (lastLogin != null && !string.IsNullOrEmpty(lastLogin.LoginRepoAndFormsInfo))
                {
                    // The profile's saved JSON is the full response stored at an earlier login.
                    // JsonConvert returns null for a JSON null literal, and the check below covers
                    // that case.
                    repositoryListResponse = JsonConvert.DeserializeObject<GetRepositoryListResponse>(lastLogin.LoginRepoAndFormsInfo);
                }
            }

            if (repositoryListResponse != null)
            {
                SetRepositoryList(repositoryListResponse);
                SetOrganizationList(repositoryListResponse);
            }
            return repositoryListResponse;
        }

        public virtual string RepoString {
            get {
                // In the cloud, the key stays empty until a session key exists, so no profile
                // lookup uses a half-built cloud key.
                if (IsConnectingToCloud && string.IsNullOrEmpty(CloudSessionKey))
                {
                    return "";
                }
                // Built from the selected repository names and the URLs of the selected form
                // servers.
                return Mvx.IoCProvider.Resolve<ILoginProfileManager>().GetRepoStringFrom(SelectedRepositories, SelectedFormServers.Select(fs => fs.Url).ToList());
            }
        }

        public void SetSegmentAccessKey()
        {
            // The analytics access key is read from the keystore on each call.
            Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey = KeystoreUtil.RetrieveValueFromKey("segment_access_key");
        }

        public void SetOrganizationList(GetRepositoryListResponse response)
        {
            if(response == null)
            {
                return;
            }
            // The organization list and default are rebuilt from scratch, so organizations missing
            // from this response disappear.
            AllOrganization.Clear();
            DefaultOrganization = null;
            string targetOrgName = Mvx.IoCProvider.CanResolve<IAppConfigUtil>() ? Mvx.IoCProvider.Resolve<IAppConfigUtil>().LFDSOrganization : null;
            foreach(string org in response.OrganizationList) {
                AllOrganization.Add(org);
                // Example: "-(Sales)" becomes "Sales" after the three trims. TrimStart removes
                // every leading dash, not just one, and the stored entry keeps its original form.
                string sanitizedOrgName = org.TrimStart('-'); // Remove leading dash
                sanitizedOrgName = sanitizedOrgName.TrimStart('('); // Remove leading parenthesis
                sanitizedOrgName = sanitizedOrgName.TrimEnd(')'); // Remove trailing parenthesis
                // The loop does not break, so if several organizations match the configured name,
                // the last one wins.
                if (targetOrgName != null && targetOrgName.Equals(sanitizedOrgName, StringComparison.OrdinalIgnoreCase))
                {
                    DefaultOrganization = org;
                }
            }
            if (string.IsNullOrEmpty(DefaultOrganization))
            {
                // Falls back to the response's default when app config names no organization or
                // none matches.
                DefaultOrganization = response.Default;
            }

            LFDSServer = response.LFDSServer;
            LFDSServerLoginLink = response.LFDSServerLoginLink.Replace(" ", "%20");
            // For a link of the form A?wa=wsignin1…&whr=urn:R, homeRealmQuery becomes "whr=urn:R"
            // (the text after the ampersand). The link is cut back to A and then extended with the
            // Login path plus the URL-encoded home realm query. Anything between wsignin1 and &whr
            // is dropped.
            int signInIndex = LFDSServerLoginLink.IndexOf("?wa=wsignin1");
            if (signInIndex != -1)
            {
                int homeRealmIndex = LFDSServerLoginLink.IndexOf("&whr=urn:");
                if (homeRealmIndex != -1)
                {
                    string homeRealmQuery = LFDSServerLoginLink.Substring(homeRealmIndex + 1);
                    LFDSServerLoginLink = LFDSServerLoginLink.Substring(0, signInIndex);
                    LFDSServerLoginLink += "Login?originalPathAndQuery=%2fLFDSSTS%2f%3f";
                    LFDSServerLoginLink += Mvx.IoCProvider.Resolve<IStringUtil>().UrlEncode(homeRealmQuery);
                }
            }

            // Appended whether or not the rewrite above happened. The pieces are URL-encoded, so
            // they become part of the encoded original query rather than separate parameters.
            LFDSServerLoginLink += Mvx.IoCProvider.Resolve<IStringUtil>().UrlEncode("&wtrealm=ran");
            LFDSServerLoginLink += Mvx.IoCProvider.Resolve<IStringUtil>().UrlEncode("&wctx=dom");
        }
        
        public async Task RefreshRepositoryList()
        {
            // Runs without a progress indicator and, unlike GetRepoListResponse, refreshes only
            // repositories and form servers, not organizations.
            GetRepositoryListWS _getRepoWS = new GetRepositoryListWS
            {
                ShouldShowIndicator = false
            };
            await _getRepoWS.SendAsync();
            SetRepositoryList(_getRepoWS.ResponseData);
        }

        public void SetRepositoryList(GetRepositoryListResponse response)
        {
            // A form server whose name, or in the URL-only branch whose URL, matches this
            // configured value overrides the response's default.
            string formsServerName = Mvx.IoCProvider.CanResolve<IAppConfigUtil>() ? Mvx.IoCProvider.Resolve<IAppConfigUtil>().FormsServerName : null;
            FormServer formServerToSelect = null;
            // Rebuilt while holding the dictionary's own lock. This only excludes other code that
            // locks AllFormServers too.
            lock (AllFormServers)
            {
                AllFormServers.Clear();
                if (response.FormServerObjects != null && response.FormServerObjects.Count > 0)
                {
                    foreach (FormServerDC formServerInfo in response.FormServerObjects)
                    {
                        // A missing UseSSO value counts as true.
                        var formServer = new FormServer { Url = formServerInfo.ServerUrl, Name = formServerInfo.Name, DisableRememberMe = formServerInfo.DisableRememberMe, UseSSO = formServerInfo.UseSSO ?? true };
                        // The indexer overwrites entries whose URLs differ only in case, so the
                        // later entry stays in the dictionary.
                        AllFormServers[formServerInfo.ServerUrl] = formServer;
                        if (formServerInfo.IsDefault)
                        {
                            DefaultFormServer = formServer;
                        }
                        // Each server is persisted through the form manager; the URL-only branch
                        // below does not persist anything.
                        Mvx.IoCProvider.Resolve<IFormManager>().SaveFormServer(formServer);
                        if (!string.IsNullOrEmpty(formsServerName) && formsServerName.Equals(formServer.Name, StringComparison.OrdinalIgnoreCase))
                        {
                            formServerToSelect = formServer;
                        }
                    }

                    if (DefaultFormServer == null)
                    {
                        // With no server flagged as default, the first object's URL is used to
                        // pick the default.
                        DefaultFormServer = AllFormServers[response.FormServerObjects[0].ServerUrl];
                    }
                }
                else if (response.FormServers != null && response.FormServers.Count > 0)
                {
                    foreach (string server in response.FormServers)
                    {
                        // URL-only entries get an empty name and SSO enabled, and the first URL
                        // becomes the default.
                        AllFormServers[server] = new FormServer { Url = server, Name = "", UseSSO = true };
                        if (!string.IsNullOrEmpty(server) && server.Equals(formsServerName, StringComparison.OrdinalIgnoreCase))
                        {
                            formServerToSelect = AllFormServers[server];
                        }
                    }

                    DefaultFormServer = AllFormServers[response.FormServers[0]];
                }
                else
                {
                    DefaultFormServer = null;
                }
            }

            if (formServerToSelect != null)
            {
                // The app-config match is applied after the lock and wins over any default chosen
                // inside it.
                DefaultFormServer = formServerToSelect; 
            }

            TrusteeId = response.TrusteeId ?? "";
            string repoName = Mvx.IoCProvider.CanResolve<IAppConfigUtil>() ? Mvx.IoCProvider.Resolve<IAppConfigUtil>().RepoName : null;
            bool isSelectRepo = false;

            TrusteeId = response.TrusteeId ?? "";

            lock (AllRepositories)
            {
                AllRepositories.Clear();
                if (response.RepositoryObjects != null && response.RepositoryObjects.Count > 0)
                {
                    foreach (RepositoryDC repo in response.RepositoryObjects)
                    {
                        // Add, unlike the indexer used for form servers, throws on a repository
                        // name repeated in any letter case.
                        AllRepositories.Add(repo.Name, new Repository { Name = repo.Name, DisableRememberMe = repo.DisableRememberMe, UseSSO = repo.UseSSO ?? true, Domain = repo.Domain ?? false });
                        if (!string.IsNullOrEmpty(repoName) && repoName.Equals(repo.Name, StringComparison.OrdinalIgnoreCase))
                        {
                            isSelectRepo = true;
                        }
                    }                    
                }
                else
                {
                    for (int i = 0; i < response.RepositoryList.Count; i++)
                    {
                        // DisableRememberMe is a list parallel to RepositoryList by index; when it
                        // is null, every repository gets false.
                        AllRepositories.Add(response.RepositoryList[i], new Repository { DisableRememberMe = response.DisableRememberMe != null && response.DisableRememberMe[i], Name = response.RepositoryList[i], UseSSO = true, Domain = false });
                        if (!string.IsNullOrEmpty(repoName) && repoName.Equals(response.RepositoryList[i], StringComparison.OrdinalIgnoreCase))
                        {
                            isSelectRepo = true;
                        }
                    }
                }
            }

            if (isSelectRepo)
            {
                // The configured name is stored as written in app config, not in the letter case
                // the server returned.
                DefaultRepository = repoName;
            }
            else
            {
                DefaultRepository = response.DefaultRepository;
            }
            // Default order: the app-config match, then the response default, then the first
            // listed repository.
            if(string.IsNullOrWhiteSpace(DefaultRepository) && response.RepositoryList.Count>0)
            {
               DefaultRepository = response.RepositoryList[0];
            }
            HasLfdsAuthenticationConfigured = response.HasLFDSConfigured;

            if (IsConnectingToCloud)
            {
                // Cloud connections drop earlier selections, so every cloud refresh re-selects
                // from the defaults.
                SelectedFormServers.Clear();
                SelectedRepositories.Clear();
            }

            // True only when nothing was selected on entry, after any cloud clearing. Only then do
            // the default repository and default form server get selected automatically.
            bool isSelectFormBefore = SelectedFormServers.Count == 0 && SelectedRepositories.Count == 0;

            if (SelectedRepositories.Count > 0)
            {
                //Run the previously SelectedRepositories list through the response and filter out any repos that are no longer available for the next login
                var selectedRepos = new List<string>(SelectedRepositories);
                // Keeps the response's order and letter case, and drops repositories the server no
                // longer offers.
                SelectedRepositories = response.RepositoryList.Where(repo => selectedRepos.Any(r => r.Equals(repo, StringComparison.OrdinalIgnoreCase))).ToList();
            }

            // If earlier selections existed but were all filtered out, the selection stays empty
            // instead of falling back to the default.
            if (isSelectFormBefore && SelectedRepositories.Count == 0 && !string.IsNullOrWhiteSpace(DefaultRepository))
            {
                SelectedRepositories.Add(DefaultRepository);
            }

            // A null FormServers list clears the form server selection, even when
            // FormServerObjects were supplied.
            if (response.FormServers != null)
            {
                if (SelectedFormServers.Count > 0)
                {
                    List<string> previousServerUrls = SelectedFormServers.Select(fs => fs.Url).ToList();
                    SelectedFormServers = new List<FormServer>();
                    foreach (string formsServerUrl in previousServerUrls)
                    {
                        foreach(KeyValuePair<string, FormServer> formsServerInAllFormsServers in AllFormServers)
                        {
                            // Both sides are parsed as Uri objects; a stored URL that is not
                            // absolute makes this throw.
                            Uri formsServerFromPreviousSelected = new Uri(formsServerUrl);
                            Uri formsServerFromAllFormsServers = new Uri(formsServerInAllFormsServers.Key);

                            //Compare the host, path, and query -- NOT THE PORT due to Forms WA Transport URLs not containing the correct port
                            if(Uri.Compare(formsServerFromPreviousSelected, formsServerFromAllFormsServers, UriComponents.Host | UriComponents.Path | UriComponents.Query,
                                UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                SelectedFormServers.Add(formsServerInAllFormsServers.Value);
                            }
                        }
                    }
                }

                if (isSelectFormBefore && SelectedFormServers.Count == 0 && DefaultFormServer != null)
                {
                    SelectedFormServers.Add(DefaultFormServer);
                }
            }
            else
            {
                SelectedFormServers.Clear();
            }

            // Copied last, after the selections have been rebuilt.
            DisableAutoLogin = response.DisableAutoLogin;
        }
        

        public LoginProfile GetProfileForServerRepo()
        {
            var accountManager = Mvx.IoCProvider.Resolve<ILoginProfileManager>();
            // Profiles are looked up by AccountId when it is set, otherwise by ServerUrl, and in
            // both cases by the current RepoString.
            return accountManager.GetLastLoginProfile(string.IsNullOrWhiteSpace(AccountId)? ServerUrl : AccountId, RepoString);
        }

        public async Task<bool> IsLFDSVersion11(string LFDSServer)
        {

            // Returns false without a request when the login link is not an absolute URL or LFDS
            // authentication is not configured.
            if (!Uri.IsWellFormedUriString(LFDSServerLoginLink, UriKind.Absolute) || !HasLfdsAuthenticationConfigured)
            {
                return false;
            }

            CheckLFDSVersion11WS checkService = new CheckLFDSVersion11WS(LFDSServerLoginLink);
            var response = await checkService.SendAsync();

            // When the check fails but the service reports version 11, the method still returns
            // false. Later uses of LFDSServerLoginLink then go to the embedded path instead of
            // Login.
            if (!response && checkService.IsLFDSVersion11)
            {
                //LFDS service not responding at 'Login?', but is responding at 'embedded?'
                //Use 'embedded?' for LFDS version 11
                LFDSServerLoginLink = LFDSServerLoginLink.Replace("Login?", "embedded?");
            }

            return response;
        }
    }
}
