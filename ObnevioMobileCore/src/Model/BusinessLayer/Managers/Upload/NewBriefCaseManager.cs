/*
 * Builds NewBriefCase objects for a folder. Callers either pass the folder and name themselves, or
 * let the manager take the current folder from the context manager and a name suggested by that
 * folder's listing. When the folder stack is empty, the root folder is used instead. Every
 * overload ends in a CreateBriefCase(folderId, name) call, and one shared instance is exposed
 * through Instance.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Upload
{
    public class NewBriefCaseManager : INewBriefCaseManager
    {

        private static readonly NewBriefCaseManager Manager = new NewBriefCaseManager();

        public static NewBriefCaseManager Instance => Manager;


        public NewBriefCase CreateBriefCase(int folderId, string name, bool isOfflineFile = false, bool edoc = false)
        {
            return new NewBriefCase(folderId, name, isOfflineFile);
        }

        public NewBriefCase CreateBriefCase(string name)
        {
            // Start with the root folder's ID and replace it only when a folder is open. With an
            // empty stack, the brief case lands in the root.
            int folderId = Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.EntryID;
            if (!Mvx.IoCProvider.Resolve<IContextManager>().FolderStackEmpty)
            {
                folderId = Mvx.IoCProvider.Resolve<IContextManager>().CurrentFolder.Entity.EntryID;
            }
            return CreateBriefCase(folderId, name);
        }
        public NewBriefCase CreateBriefCase()
        {
            int folderId = Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.EntryID;
            if (!Mvx.IoCProvider.Resolve<IContextManager>().FolderStackEmpty)
            {
                folderId = Mvx.IoCProvider.Resolve<IContextManager>().CurrentFolder.Entity.EntryID;
            }

            string name = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>(FolderListing.GetListingID(folderId)).SuggestedNewDocumentName;
            // An empty or whitespace suggestion from the listing falls back to the generic
            // localized new-document name.
            if (string.IsNullOrWhiteSpace(name))
            {
                name = Strings.UI_NEW_DOCUMENT;
            }
            return CreateBriefCase(folderId, name);
        }
    }
}
