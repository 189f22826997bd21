/*
 * Fetches the check-out details of one entry from the server, shows them in a dialog and, when the
 * user owns the check-out and edits the comment, sends the new comment back. CheckOutDetail
 * creates and queues the operation, and Start sends the detail request. DetailReceived handles the
 * reply and opens the dialog, and the dialog callback either finishes or sends a comment change
 * whose reply lands in CheckoutReceived. Each branch ends by setting IsDone.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Entry.CICO;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Core.Operation
{
    [ConcurrentOperation.BuildOwnQueue]
    public class GetCheckOutDetailOperation : ConcurrentOperation
    {
        /// <summary>
        /// Read in Start and again in the dialog callback, so it must be set before the operation
        /// is queued; the factory below does this.
        /// </summary>
        public Entry Entry;
        public static GetCheckOutDetailOperation CheckOutDetail(Entry entry) {
            var op = new GetCheckOutDetailOperation { Entry = entry };
            op.AddToDefaultQueue();
            return op;
        }

        /// <summary>
        /// Only sends the request keyed by the entry's EntryID; the rest of the work continues in
        /// DetailReceived once the response arrives.
        /// </summary>
        protected override void Start() {
            var ws = new GetCheckOutDetailWS {
                RequestData = new GetCheckOutDetailRequest {
                    entryID = Entry.Entity.EntryID
                }
            };
            ws.AddResponseCallback(DetailReceived);
            ws.Send();
        }

        void DetailReceived(IWebService<GetCheckOutDetailResponse> result) {
            if(result.HasError) {
                ShowError(result.Error.Message, b => {});
                // Clears the web service's alert flag after ShowError, so the error is left to the
                // message shown here.
                result.ShouldShowAlert = false;
                IsDone = true;
                return;
            }

            // Location stays empty on every platform except Windows tablets, where the local file
            // info for the current repository and entry is looked up; a null info also leaves it
            // empty.
            var path = "";
            if (BaseApp.Platform == PlatformType.Windows && BaseApp.Device == DeviceType.Pad) {
                var info = MvvmCross.Mvx.IoCProvider.Resolve<IAppDataUtil>().GetFileInfo(MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName, Entry.Entity.EntryID);
                if (info != null) path = info.Path;
            }
            // Null response fields become empty strings. On iOS neither OK nor Cancel is shown,
            // and elsewhere Cancel appears only for the owner.
            DialogViewPresenter.ShowDialog<CheckOutDetailDialogViewModelResult>(
                new CheckOutDetailDialogViewModel {
                    Title = Strings.UI_CHECKOUTDETAIL,
                    DocumentName = result.ResponseData.Path ?? "",
                    Date = result.ResponseData.CheckoutDate ?? "",
                    Owner = result.ResponseData.CheckoutOwner ?? "",
                    Comment = result.ResponseData.VersionComment ?? "",
                    Location = path,
                    IsOwner = Entry.Entity.IsOwner,
                    ShowOK = BaseApp.Platform != PlatformType.iOS,
                    ShowCancel = BaseApp.Platform != PlatformType.iOS && Entry.Entity.IsOwner
                },
                res => {
                    if(res.IsCanceled) {
                        IsDone = true;
                        return;
                    }
                    // The comment is sent back only when the user owns the check-out and the
                    // returned comment differs from the server's VersionComment; otherwise the
                    // operation just ends.
                    if (Entry.Entity.IsOwner && res.Comment != result.ResponseData.VersionComment) {
                        var changeCommentWs = new ChangeCheckOutCommentWS {
                            RequestData = new CheckOutEntryRequest {
                                entryID = Entry.Entity.EntryID,
                                comment = res.Comment
                            }
                        };
                        changeCommentWs.AddResponseCallback(CheckoutReceived);
                        changeCommentWs.Send();
                    }
                    else {
                        IsDone = true;
                    }
                }
            );
        }

        /// <summary>
        /// Errors are reported the same way as in DetailReceived, and IsDone is set whether or not
        /// the change succeeded.
        /// </summary>
        void CheckoutReceived(IWebService<bool> result) {
            if(result.HasError) {
                ShowError(result.Error.Message, b => { });
                result.ShouldShowAlert = false;
            }
            IsDone = true;
        }
    }
}
