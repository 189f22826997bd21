using System;
using Obnevio.Mobile.Core.ViewModel.Login;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    /// <summary>
    /// The state of the current session: the server context, the root entry, the stack of opened
    /// folders, the pending login and the actions to run once logged in.
    /// </summary>
    public interface IContextManager
    {
        ServerContext ServerContext { get; }

        bool ShouldCancelAutoLogIn { get; set; }

        bool ShouldLogOutImmediately { get; set; }

        Entry CurrentlyOpenedEntry { get; set; }

        Entry RootEntry { get; set; }

        void PushFolder(Entry entry);

        /// <summary>
        /// The folder on top of the stack.
        /// </summary>
        Entry CurrentFolder { get; }

        void PopFolder();

        bool FolderStackEmpty { get; }

        LoginParameter PendingLoginParameter { get; set; }

        int NewRootIdFromUrl { get; set; }

        void ClearPostLoginActions();

        void ExecutePostLoginActions();

        void AddPostLoginAction(Action action);

        void SetMatchCriterium(string server, string repo, string formsServer, bool demoMode);

        bool IsCriteriumMatched(string server, string repo, string formsServer, bool demoMode);

        void EnsureFormsLFDSCookiesAreSet();
    }
}
