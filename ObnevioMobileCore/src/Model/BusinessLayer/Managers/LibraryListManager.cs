/*
 * Keeps one shared LibraryList and hands it out after asking it to refresh. A logout message sets
 * its Initialized flag to false, unless the logout is only a switch of forms server. The same list
 * object stays in use afterwards.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
    public class LibraryListManager : ILibraryListManager
    {
        private static readonly LibraryListManager _instance = new LibraryListManager();
        private readonly LibraryList _libraryList = new LibraryList();
        private readonly MvxSubscriptionToken _logoutToken;

        public LibraryListManager()
        {
            // The token is kept in a field because the MvvmCross messenger can drop a subscription
            // whose token is no longer referenced.
            _logoutToken = Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<LogoutMessage>(m =>
            {
                if (m.IsSwitchingFormsServer)
                {
                    return;
                }
                _libraryList.Initialized = false;
            });
        }

        public static LibraryListManager Instance => _instance;

        /// <summary>
        ///     Returns the library list.
        /// </summary>
        /// <returns>The libarry list.</returns>
        public LibraryList GetLibraryList()
        {
            // Every call refreshes first, so each caller gets the same shared object rather than a
            // copy.
            RefreshLibraryList();
            return _libraryList;
        }

        /// <summary>
        ///     Refreshes the library list.
        /// </summary>
        public void RefreshLibraryList()
        {
            _libraryList.RefreshListing();
        }
    }
}
