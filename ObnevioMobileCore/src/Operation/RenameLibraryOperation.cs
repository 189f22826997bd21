/*
 * Renames a library through a text dialog that starts with the current name. The user's entry is
 * trimmed and sent as a RenameLibraryWS request. Success refreshes the library list and ends the
 * operation. On error the dialog reopens with the user's last name. If the error message contains
 * "9002", a library-exists error is shown first. The loop repeats until the rename succeeds or the
 * user cancels.
 */
using System;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;

namespace Obnevio.Mobile.Core.Operation
{
    [BuildOwnQueue(1)]
    public class RenameLibraryOperation : ConcurrentOperation
    {
        #region Params

        public Library Library { get; set; }

        #endregion

        #region Private Members

        /// <summary>
        /// Last trimmed name the user entered; sent in the request and reused to prefill
        /// re-prompts.
        /// </summary>
        string _libraryName;

        #endregion


        #region Public Methods

        public static RenameLibraryOperation RenameLibrary(Library library)
        {
            var op = new RenameLibraryOperation
            {
                Library = library
            };

            op.AddToDefaultQueue();

            return op;
        }

        protected override void Start()
        {
            // The first prompt is prefilled with the library's current name.
            ShowDialogWithDefaultValue(Library.Entity.Name);
        }

        private void ShowDialogWithDefaultValue(string text)
        {
            DialogViewPresenter.ShowDialog(new TextboxDialogViewModel
            {
                Title = Strings.UI_RENAME,
                Hint = Strings.UI_RENAME_LIBRARY_HINT,
                Text = text,
                EmptyErrorMessage = Strings.MSG_EMPTY_LIBRARY_NAME
            },
            result =>
            {
                // A null result or a cancel ends the operation without a request.
                if (result != null && !result.IsCanceled)
                {
                    // Trimming is written back to result.Text and stored, e.g. "  Docs " becomes
                    // "Docs".
                    _libraryName = result.Text = result.Text.Trim();
                    RenameLibrary();
                    return;
                }

                IsDone = true;
                return;
            });
        }

        private void RenameLibrary()
        {
            var renameLibraryWS = new RenameLibraryWS()
            {
                RequestData = new RenameLibraryRequest()
                {
                    libraryID = Library.Entity.Id,
                    newLibraryName = _libraryName
                }
            };

            renameLibraryWS.AddResponseCallback(wsResult =>
            {
                if (!wsResult.HasError)
                {
                    Mvx.IoCProvider.Resolve<ILibraryListManager>().RefreshLibraryList();
                    // IsDone is set only here; the error paths reopen the dialog, so the operation
                    // keeps running.
                    IsDone = true;
                }
                else
                {
                    // A substring match on the error message, so "9002" anywhere in the text takes
                    // this branch.
                    if (wsResult.Error.Message.Contains(9002.ToString()))
                    {
                        // The dialog reopens only after the error is dismissed, still holding the
                        // name that was rejected.
                        ShowError(Strings.MSG_LIBRARY_EXIST, ignore => ShowDialogWithDefaultValue(_libraryName));
                        // Turned off because a specific error has just been shown for this case.
                        wsResult.ShouldShowAlert = false;
                    }
                    else
                    {
                        // Other errors reopen the prompt straight away and leave the alert flag
                        // untouched.
                        ShowDialogWithDefaultValue(_libraryName);
                    }
                }

            });
            renameLibraryWS.Send();
        }

        #endregion
    }
}
