using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.DataAccessLayer;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
    public partial class LoginProfileManager : ILoginProfileManager
    {
        /// <summary>
        /// The static constructor builds this instance eagerly, so the profile table is read on
        /// first access to the type; callers can still construct further instances with their own
        /// caches.
        /// </summary>
        private static readonly LoginProfileManager _instance;
        private LoginProfileRepository _repo;
        private readonly RepositoryEntityRepository _repoEntityRepo = new RepositoryEntityRepository();
        readonly Dictionary<Int32, LoginProfile> _loginProfiles = new Dictionary<int, LoginProfile>();

        static LoginProfileManager()
        {
            _instance = new LoginProfileManager();
        }

        /// <summary>
        /// Loads every stored profile into the in-memory cache keyed by Id; a duplicate Id in
        /// storage would make Add throw here.
        /// </summary>
        public LoginProfileManager()
        {
            IEnumerable<LoginProfile> loginProfiles = Repository.GetEntities();
            foreach (var profile in loginProfiles)
            {
                // Contract is not stored and is rebuilt from the Repository string on every load.
                profile.Contract = GetEntriesFromRepoString(profile.Repository);
                _loginProfiles.Add(profile.Id, profile);
            }
        }

        /// <summary>
        /// Discards the cache and reloads from storage, so unsaved in-memory edits to cached
        /// profiles are lost.
        /// </summary>
        public void Reset()
        {
            _loginProfiles.Clear();
            IEnumerable<LoginProfile> loginProfiles = Repository.GetEntities();
            foreach (var profile in loginProfiles)
            {
                profile.Contract = GetEntriesFromRepoString(profile.Repository);
                _loginProfiles.Add(profile.Id, profile);
            }
        }

        //Get Singleton instance
        public static LoginProfileManager Instance
        {
            get { return _instance; }
        }

        //Get login profile repository
        public LoginProfileRepository Repository
        {
            get { return _repo ?? (_repo = new LoginProfileRepository()); }
        }

        //Get last signed in login profile among all the profiles
        public LoginProfile LastLoginProfile
        {
            get
            {
                try
                {
                    // Profiles with LoginTime 0 have never signed in and are excluded; ascending
                    // order plus LastOrDefault gives the newest, or null when none qualify.
                    return (_loginProfiles.Values.Where(t => t.LoginTime != 0).OrderBy(t => t.LoginTime).LastOrDefault());
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public LoginProfile LastNormalLoginProfile
        {
            get
            {
                try
                {
                    // Same selection as LastLoginProfile, restricted to non-demo profiles.
                    return (_loginProfiles.Values.Where(t => (!t.IsDemo && t.LoginTime != 0)).OrderBy(t => t.LoginTime).LastOrDefault());
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public LoginProfile LastDemoLoginProfile
        {
            get
            {
                try
                {
                    // Same selection as LastLoginProfile, restricted to demo profiles.
                    return (_loginProfiles.Values.Where(t => (t.IsDemo && t.LoginTime != 0)).OrderBy(t => t.LoginTime).LastOrDefault());
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Turns the repositores and form servers associated with a specific login profile
        /// into a single string
        /// </summary>
        /// <returns> The repositories and form servers associated with a specific login profile </returns>
        public string GetRepoStringFrom(List<string> repos, List<string> formservers)
        {
            RepositoryStringContract repositoryStringContract = new RepositoryStringContract();
            // Null or empty lists are left unset on the contract rather than assigned as empty
            // lists.
            if (repos != null && repos.Count > 0)
            {
                repositoryStringContract.Repositories = repos;
            }

            if (formservers != null && formservers.Count > 0)
            {
                repositoryStringContract.FormServers = formservers;
            }

            return repositoryStringContract.ToRepositoryString();
        }

        /// <summary>
        /// Turns a login profile's repository string into a collection of the repositories and
        /// form servers connected to that login profile
        /// </summary>
        /// <returns> The repositories and form servers associated with a specific login profile </returns>
        public RepositoryStringContract GetEntriesFromRepoString(string repoString)
        {
            return RepositoryStringContract.CreateFromRepositoryString(repoString);
        }

        /// <summary>
        /// Retrieves a user's login profile for a given Obnevio Server and repository
        /// </summary>
        public LoginProfile GetLastLoginProfile(string server, string repo)
        {
            try
            {
                // Only the host is compared, so scheme, port and path in server are ignored; a
                // relative or malformed server makes Uri throw and the method returns null.
                String hostname = new Uri(server.ToLower()).Host;

                // Matches case-insensitively on host and the serialized repository string; a
                // profile with a null ServerHost or Repository throws and yields null.
                return _loginProfiles.Values.FirstOrDefault(p => p.ServerHost.ToLower() == hostname.ToLower() && p.Repository.ToLower() == repo.ToLower());
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Retrieves a user's login profile for a given Obnevio Server, repository(s) and form server(s)
        /// </summary>
        public LoginProfile GetLastLoginProfile(string server, List<string> repos, List<string> formservers)
        {
            return GetLastLoginProfile(server, GetRepoStringFrom(repos, formservers));
        }

        //Save login profile
        public int SaveLoginProfile(LoginProfile profile)
        {
            // Server is lowercased before deriving ServerHost so lookups that lowercase their
            // input can match.
            profile.Server = profile.Server?.ToLower();


            //If it is an account id, dont set ServerHost
            if (!string.IsNullOrEmpty(profile.Server) && !profile.Server.IsValidAccountId())
            {
                // A non-account-id server must be an absolute URI, otherwise Uri throws and
                // nothing is saved.
                profile.ServerHost = new Uri(profile.Server).Host;
            }
            else
            {
                profile.ServerHost = profile.Server;
            }

            // Id 0 marks a new profile; UpdateId assigns its key before it is stored and cached.
            if (profile.Id == 0)
            {
                profile.UpdateId();
            }

            Repository?.SaveEntity(profile);
            // The indexer adds or replaces, so saving an existing Id updates the cached entry.
            _loginProfiles[profile.Id] = profile;
            return 1;
        }

        //Get repository name of the most recent login profile of the given server
        public string GetLastRepository(string server)
        {
            // Reads from storage rather than the cache, and compares ServerHost case-sensitively
            // against the lowercased host.
            IEnumerable<LoginProfile> orderedLoginProfile = Repository.GetEntities();

            String hostname = new Uri(server.ToLower()).Host;

            return orderedLoginProfile
                .OrderBy(t => t.LoginTime)
                .Reverse()
                .FirstOrDefault(s => s.ServerHost == hostname)?.Repository;
        }

        //Get the server of the most recent login profile of the given repository
        public string GetLastServer(string repo)
        {
            var matchingProfile = _loginProfiles
                .Values.OrderByDescending(t => t.LoginTime)
                .FirstOrDefault(s => (s.Repository == repo));

            // With no exact repository-string match, falls back to a profile whose contract
            // contains the single forms server host or the single repository.
            if (matchingProfile == null)
            {
                RepositoryStringContract repoContract = GetEntriesFromRepoString(repo);
                // Only an absolute forms server URI is used, so the Uri constructor below cannot
                // fail on it.
                if (repoContract.IsSingleFormsServer && Uri.IsWellFormedUriString(repoContract.FormServers[0], UriKind.Absolute))
                {
                    string formsServerHost = new Uri(repoContract.FormServers[0]).Host;
                    matchingProfile = _loginProfiles
                        .Values.OrderByDescending(t => t.LoginTime)
                        .FirstOrDefault(s => (s.Contract != null && s.Contract.ContainsFormsServerHost(formsServerHost)));
                }
                else if (repoContract.IsSingleRepository)
                {
                    string repository = repoContract.Repositories[0];
                    matchingProfile = _loginProfiles
                        .Values.OrderByDescending(t => t.LoginTime)
                        .FirstOrDefault(s => (s.Contract != null && s.Contract.ContainsRepository(repository)));
                }
            }

            return matchingProfile?.Server;
        }

        //Get the most recent ordered servers list
        public List<String> SavedServers
        {
            get
            {
                try
                {
                    // Newest first, demo and QuickLaunch sign-ins skipped, duplicates removed
                    // keeping first occurrence, capped at five servers.
                    return _loginProfiles.Values.Where(t => !t.IsDemo && t.LoginType != (int)AuthenticationType.QuickLaunch).OrderBy(t => t.LoginTime).Reverse().Select(t => t.Server).Distinct().Take(5).ToList();
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Clear out the saved password or RememberMe if users sign out by click "Sign Out"
        /// </summary>
        public void ClearLastLoginProfileCredential()
        {
            try
            {
                // If no profile has signed in, lastLoginProfile is null and the exception is
                // swallowed, so sign-out with no history does nothing.
                LoginProfile lastLoginProfile =
                    _loginProfiles.Values.Where(t => t.LoginTime != 0).OrderBy(t => t.LoginTime).LastOrDefault();
                // The password is kept for biometric sign-in; RememberMe is cleared either way.
                if (!lastLoginProfile.LoginWithBiometrics)
                {
                    lastLoginProfile.Password = null;
                }
                lastLoginProfile.RememberMe = false;
                SaveLoginProfile(lastLoginProfile);
            }
            catch (Exception)
            {
            }
        }

        // Method used to store a repository id and its name associated
        public void SaveRepositoryInfo(string repoId, string repoName)
        {
            // Updates the stored entity when the id exists, otherwise creates one, so each id
            // keeps a single name.
            RepositoryEntity entity = _repoEntityRepo.GetEntity(repoId) ?? new RepositoryEntity(repoId);
            entity.RepositoryName = repoName;
            _repoEntityRepo.SaveEntity(entity);
        }

        // Method used to get a repository name using the repository's id
        public string GetRepositoryName(string repoId)
        {
            RepositoryEntity repoEntity = _repoEntityRepo.GetEntities().FirstOrDefault(e => e.RepositoryId == repoId);
            if (repoEntity == null)
            {
                return null; // no repository name saved using the id passed in
            }

            return repoEntity.RepositoryName;
        }

        /// <summary>
        /// Migrates any encrypted password in the saved login profiles to the current security provider.
        /// </summary>
        public void UpgradePasswordSecurity()
        {
            // Profiles with null or empty passwords are skipped; only the filtered list is written
            // back.
            List<LoginProfile> profiles = _loginProfiles.Values.Where(profile => profile.Password != null && profile.Password.Length != 0).ToList();
            foreach (LoginProfile profile in profiles)
            {

                ISecurityUtil provider = Mvx.IoCProvider.Resolve<ISecurityUtil>();
                try
                {
                    // A profile whose migration throws keeps its old password but is still saved
                    // below.
                    profile.Password = provider.Migrate(profile.Password, profile.GetIvString());

                }
                catch (Exception)
                {
                }
            }

            // Uses the backing field directly, so it is null unless Repository was accessed first;
            // the constructor always accesses it.
            _repo.SaveAllEntities(profiles, true);
        }

        public String Title { get; set; }

        public Action OfflineLoggedInAction { get; set; }
    }
}
