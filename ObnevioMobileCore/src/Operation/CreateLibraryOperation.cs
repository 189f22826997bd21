/*
 * Creates a new library from a name the user types. Start opens a text dialog prefilled with the
 * default name; the trimmed name goes to the server in a create request that carries no entries. A
 * success refreshes the library list and ends the operation. A request error, or a response code
 * of 9002, reopens the dialog with the last name. The operation therefore stays open until a
 * create succeeds or the user cancels.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Operation
{
    [ConcurrentOperation.BuildOwnQueue(defaultMaxConcurrentOperations: 1)]
    public class CreateLibraryOperation : ConcurrentOperation
    {
        /// <summary>
        /// Trimmed name last submitted; reused as the dialog text on retries so the user edits it
        /// rather than retyping it.
        /// </summary>
        private string _libraryName;

        public static CreateLibraryOperation CreateLibrary() {
            var operation = new CreateLibraryOperation();
            operation.AddToDefaultQueue();
            return operation;
        }

        protected override void Start()
        {
            // Only the first prompt uses the resource default name; later prompts come from the
            // retry paths below.
            ShowDialogWithDefaultValue(Resources.Strings.UI_NEW_LIBRARY_DEFAULT);
        }

        private void ShowDialogWithDefaultValue(string text) {
            DialogViewPresenter.ShowDialog(new TextboxDialogViewModel
            {
                Title = Resources.Strings.UI_NEW_LIBRARY,
                Hint = Resources.Strings.UI_NEW_LIBRARY_NAME,
                Text = text,
                EmptyErrorMessage = Resources.Strings.MSG_EMPTY_LIBRARY_NAME
            }, result => {
                // A null result and a cancel both end the operation without sending anything.
                if (result != null && !result.IsCanceled)
                {
                    // Trimming writes back into the dialog result as well as the stored name, e.g.
                    // '  Reports ' becomes 'Reports'.
                    result.Text = result.Text.Trim();
                    _libraryName = result.Text;
                    // Creates an empty library: no entries or pages, no source listing, entry type
                    // 0, and no automatic renaming.
                    var createLibWS = new CreateNewLibraryWS
                    {
                        RequestData = new CreateNewLibraryRequest
                        {
                            newLibraryName = _libraryName,
                            autoRename = false,
                            entryIDs = new List<int>(),
                            entryPages = new List<int>(),
                            isFolder = 0,
                            listingID = ""
                        }
                    };
                    createLibWS.AddResponseCallback(wsResult => {
                        if (!wsResult.HasError)
                        {
                            // Code 9002 comes back without the error flag but is not taken as
                            // success: the library-exists message is shown, and once it is
                            // dismissed the dialog reopens with the same name.
                            if (wsResult.ResponseData.Code == 9002)
                            {
                                ShowError(Resources.Strings.MSG_LIBRARY_EXIST, (ignore) => {
                                    ShowDialogWithDefaultValue(_libraryName);
                                });
                            }
                            else
                            {
                                // Only this branch refreshes the library list and finishes the
                                // operation.
                                var libraryMgr = Mvx.IoCProvider.Resolve<ILibraryListManager>();
                                libraryMgr.RefreshLibraryList();
                                IsDone = true;
                            }
                        }
                        else {
                            // A request error reopens the dialog with the last name instead of
                            // ending the operation.
                            ShowDialogWithDefaultValue(_libraryName);
                        }
                    });
                    createLibWS.Send();
                }
                else
                {
                    IsDone = true;
                }
            });
        }
    }
}
