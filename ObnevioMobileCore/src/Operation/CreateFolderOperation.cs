using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using System;

namespace Obnevio.Mobile.Core.Operation
{
    /// <summary>
    /// Create folder will, and also add the new folder into current folder listing.
    /// </summary>
    [BuildOwnQueue(maxOpCount: 1)]
    public class CreateFolderOperation : ConcurrentOperation
    {
        /// <summary>
        /// The folder where the new folder will be created at.
        /// </summary>
        public FolderListing ParentFolder;
        /// <summary>
        /// Callback for new row position of created folder (0 if listig don't have this column set).
        /// </summary>
        public Action<int> HandleNewPosition;
        /// <summary>
        /// The trimmed name the user entered, kept so the server suggestion can be compared with it
        /// and the dialog can be shown again with it after an error.
        /// </summary>
        private string _folderName;

        /// <summary>
        /// Create a new folder on the server.
        /// </summary>
        /// <param name="parent">The folder where the new folder will be created at.</param>
        /// <param name="callback">Callback for new row position of created folder in the current folder listing.</param>
        /// <returns>Create folder operation instance, which stores the new folder name to check against WS response.</returns>
        public static CreateFolderOperation CreateFolder(FolderListing parent, Action<int> callback)
        {
            var mfo = new CreateFolderOperation { ParentFolder = parent, HandleNewPosition = callback };

            mfo.AddToDefaultQueue();

            return mfo;
        }
        protected override void Start()
        {
            // The dialog starts with the listing's suggested name, and this same dialog is
            // reopened on every conflict or error until the user cancels or a folder is created.
            ShowDialogWithDefaultValue(ParentFolder.SuggestedNewFolderName);
        }

        private void ShowDialogWithDefaultValue(string text)
        {
            DialogViewPresenter.ShowDialog<TextboxDialogResult>(
                new TextboxDialogViewModel()
                {
                    Title = Strings.UI_NEW_FOLDER,
                    Hint = Strings.UI_NEW_FOLDER_NAME,
                    Text = text,
                    EmptyErrorMessage = Strings.MSG_EMPTY_FOLDER_NAME,
                }, result =>
                {
                    if (result != null && !result.IsCanceled)
                    {
                        // The name is trimmed before it is compared with the suggestion, so
                        // surrounding spaces alone never count as a conflict.
                        _folderName = result.Text = result.Text.Trim();
                        // use this opportunity to call suggest folder name
                        var suggestionWS = new NewFolderNameSuggestionWS()
                        {
                            RequestData = new NewFolderNameSuggestionRequest()
                            {
                                autoRename = true,
                                newFolderName = result.Text,
                                parentFolderID = ParentFolder.ParentEntry.Entity.EntryID
                            }
                        };
                        suggestionWS.AddResponseCallback(new ResponseCallBack<NewFolderNameSuggestionResponse>(SuggestionReceived));
                        suggestionWS.Send();
                    }
                    else
                    {
                        IsDone = true;
                    }
                });
        }

        private void SuggestionReceived(IWebService<NewFolderNameSuggestionResponse> result)
        {
            if (result.HasError)
            {
                ShowDialogWithDefaultValue(_folderName);
            }
            else
            {
                // A suggestion that differs from the entered name means the name is taken; the
                // user sees the conflict and then the suggested name offered in the dialog. A null
                // response is treated as no conflict.
                if (result.ResponseData != null && result.ResponseData.NewFolderNameSuggestion != _folderName)
                {
                    ShowError(string.Format(Strings.MSG_NAME_CONFLICTION, _folderName), (ignore) =>
                    {
                        ShowDialogWithDefaultValue(result.ResponseData.NewFolderNameSuggestion);
                    });
                }
                else
                {
                    var createWS = new CreateNewFolderGetPositionWS()
                    {
                        RequestData = new CreateNewFolderRequest()
                        {
                            autoRename = true,
                            newFolName = _folderName,
                            parentFolderID = ParentFolder.ParentEntry.Entity.EntryID,
                            lsort = (int)ParentFolder.CurrentSortType - (int)EntryListingSortType.Folder_FileName,
                        }
                    };
                    createWS.AddResponseCallback(new ResponseCallBack<CreateNewEntryGetPostionResponse>(CreateFolderReceived));
                    createWS.Send();
                }
            }
        }

        private void CreateFolderReceived(IWebService<CreateNewEntryGetPostionResponse> result)
        {
            // On failure the dialog is shown again with the same name, so the operation stays open
            // until the user cancels.
            if (result.HasError)
            {
                ShowDialogWithDefaultValue(_folderName);
            }
            else
            {
                if (HandleNewPosition != null)
                {
                    // The row number is reported before the parent listing is refreshed.
                    HandleNewPosition(result.ResponseData.RowNum);
                }
                if (ParentFolder != null)
                {
                    Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(ParentFolder.ListingID, repoId: null);
                }

                // show a toast that the folder is being created.
                ShowToast(String.Format(Strings.MSG_CREATING_FOLDER, _folderName), ToastType.Add);
                IsDone = true;
            }
        }
    }
}
