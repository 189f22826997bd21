/*
 * Declares the contract for saved login profiles, which includes the last normal and demo logins,
 * and for server/repository pairings and repository names, plus a title, an offline-login callback
 * and reset hooks.
 */
using System;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    public interface ILoginProfileManager
    {
        LoginProfile LastLoginProfile { get; }

        LoginProfile LastNormalLoginProfile { get; }

        LoginProfile LastDemoLoginProfile { get; }

        LoginProfile GetLastLoginProfile(string server, string repo);

        /// <summary>
        /// Takes a repository string and returns a RepositoryStringContract; GetRepoStringFrom goes
        /// the other way, building a string from repository and form-server lists.
        /// </summary>
        RepositoryStringContract GetEntriesFromRepoString(string repoString);

        string GetRepoStringFrom(List<string> repos, List<string> formservers);

        /// <summary>
        /// Overload of the server/repository lookup that takes repository and form-server lists
        /// instead of a single repository.
        /// </summary>
        LoginProfile GetLastLoginProfile(string server, List<string> repos, List<string> formservers);

        int SaveLoginProfile(LoginProfile profile);

        string GetLastRepository(string server);

        string GetLastServer(string repo);

        List<string> SavedServers { get; }

        void SaveRepositoryInfo(string repoId, string repoName);

        string GetRepositoryName(string repoId);

        void UpgradePasswordSecurity();

        string Title { get; set; }

        Action OfflineLoggedInAction { get; set; }

        void ClearLastLoginProfileCredential();

        void Reset();
    }
}
