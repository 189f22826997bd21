/*
 * Deletes a library after the user confirms it. The confirmation dialog shows the library name. On
 * confirmation a RemoveLibraryWS request is sent. A successful response shows a toast and
 * refreshes the library list. The operation ends when the user cancels or when any response
 * arrives, whether or not it is an error.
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
    public class RemoveLibraryOperation : ConcurrentOperation
    {
        #region Parameters

        public Library Library { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Creates the operation for the given library and enqueues it before returning.
        /// </summary>
        public static RemoveLibraryOperation RemoveLibrary(Library library)
        {
            var op = new RemoveLibraryOperation
            {
                Library = library
            };

            op.AddToDefaultQueue();

            return op;
        }

        protected override void Start()
        {
            // Start only opens the dialog; the operation stays unfinished until the dialog
            // callback runs.
            DialogViewPresenter.ShowDialog(new MessageDialogViewModel
            {
                Title = Strings.UI_CONFIRM,
                Message = String.Format(Strings.MSG_DELETE_LIBRARY, Library.Entity.Name)
            },
            (result) =>
            {
                // Cancelling ends the operation without any request being sent.
                if (!result.IsCanceled)
                    DeleteLibrary();
                else
                    IsDone = true;
            });
        }

        private void DeleteLibrary()
        {
            var removeLibraryRequest = new RemoveLibraryWS()
            {
                RequestData = new RemoveLibraryRequest()
                {
                    libraryID = Library.Entity.Id
                }
            };

            // The callback is registered before Send so the response cannot be missed.
            removeLibraryRequest.AddResponseCallback(wsResult =>
            {
                // On error there is no toast and no refresh here.
                if (!wsResult.HasError)
                {
                    ShowToast(String.Format(Strings.MSG_LIBRARY_DELETED_FORMATTER, Library.Entity.Name), ToastType.Delete, ToastDuration.Long);
                    Mvx.IoCProvider.Resolve<ILibraryListManager>().RefreshLibraryList();
                }
                // Set on both outcomes, so a failed delete still finishes the operation.
                IsDone = true;
            });
            removeLibraryRequest.Send();
        }

        #endregion
    }
}
