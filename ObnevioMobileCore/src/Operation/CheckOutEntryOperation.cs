/*
 * Checks out one entry after asking the user for a reason, then marks it checked out and owned
 * locally, refreshes its parent folder listing, exports it as an Edoc if it has an extension, and
 * publishes a CheckOutMessage. On a Windows pad, when the entry's extension gives a non-empty
 * application type, the user first picks between two options. The first calls
 * MakeAvailableForSharingWS and launches office integration instead of checking out. The second
 * falls through to the same reason dialog and CheckOutEntryWS call used on every other platform.
 * Each branch ends by setting IsDone, which finishes the queued operation.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Entry.CICO;
using Obnevio.Mobile.Core.Operation.EdocOperation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Operation
{
    /// <summary>
    /// Check out a specific entry owned by the authenication user.
    /// </summary>
    [BuildOwnQueue(maxOpCount: 1)]
    public class CheckOutEntryOperation : ConcurrentOperation
    {

        /// <summary>
        /// Must be set before Start runs, because Start and the callbacks read Entry.Entity
        /// directly; the CheckOutEntry factory sets it.
        /// </summary>
        public Entry Entry;

        /// <summary>
        /// Start the check out entry operation and live till the operation done.
        /// </summary>
        /// <param name="entry"> The entry to be check out. </param>
        /// <param name="manualAddToQueue"> Whether the checkout operation starts right away or need to manully add to queue and trigger it. </param>
        /// <returns> The check out entry operation instance, which stores the check out entry parameters. </returns>
        public static CheckOutEntryOperation CheckOutEntry(Entry entry, bool manualAddToQueue = false)
        {
            CheckOutEntryOperation op = new CheckOutEntryOperation { Entry = entry };
            // With manualAddToQueue true, the caller owns queueing, and nothing happens until it
            // adds the operation to a queue.
            if (!manualAddToQueue)
            {
                op.AddToDefaultQueue();
            }
            return op;
        }

        protected override void Start()
        {
            // Both the platform and device checks and a non-empty application type for the
            // extension are needed to offer the two-option dialog; otherwise the reason dialog is
            // shown directly.
            if (BaseApp.Platform == PlatformType.Windows && BaseApp.Device == DeviceType.Pad && !string.IsNullOrEmpty(Entry.Entity.Extension)
                 && LaunchOfficeIntegrationOperation.getMSOfficeApplicationType(Entry.Entity.Extension) != string.Empty)
            {
                // Item order matters: index 0 is the with-integration option and index 1 the plain
                // checkout, matched by SelectedIndex below.
                DialogViewPresenter.ShowDialog<ListPickerDialogResult<ListPickerDialogItem>>(new TextRadioListDialogViewModel()
                {
                    Title = Strings.UI_CHECKOUTDOCUMENT,
                    ShowOK = false,
                    Message = Strings.UI_DOWNLOAD_OP,
                    Items = new System.Collections.Generic.List<ListPickerDialogItem>() {
                                new ListPickerDialogItem(){ ItemText = Strings.UI_CHECKOUT_WITH_OP },
                                new ListPickerDialogItem(){ ItemText = Strings.UI_CHECKOUT_WITHOUT_OP },
                            }
                }, (ListPickerDialogResult<ListPickerDialogItem> result) =>
                {
                    // Cancelling here only sets IsDone; Cancel(true) is not called on this path.
                    if (result.IsCanceled)
                    {
                        IsDone = true;
                        return;
                    }
                    // Any index other than 0 takes the plain reason-and-checkout path.
                    if (result.SelectedIndex == 0)
                    {
                        // call to Make available for sharing WS
                        var ws = new MakeAvailableForSharingWS() { RequestData = new EmptyRequest() };
                        ws.AddResponseCallback(new ResponseCallBack<string>(response =>
                        {
                            if (response.HasError)
                            {
                                ShowError(response.Error.Message, ignore => { });
                                IsDone = true;
                            }
                            else
                            {
                                // Passes the repository name, the entry ID as a string, the
                                // extension, the literal "co" and the sharing response data. This
                                // path never reaches CheckoutReceived, so the entity flags and
                                // listings are not updated here.
                                LaunchOfficeIntegrationOperation.Launch(Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName, this.Entry.Entity.EntryID.ToString(), this.Entry.Entity.Extension, "co", response.ResponseData);
                                IsDone = true;
                            }
                        }));
                        ws.Send();
                    }
                    else
                    {
                        // Set reason
                        var reasonVM = new TextboxDialogViewModel()
                        {
                            Title = Strings.UI_CHECKOUTDOCUMENT,
                            Message = Strings.UI_COMMENT,
                            Hint = Strings.UI_CHECKOUT_REASON,
                            Text = ""
                        };
                        DialogViewPresenter.ShowDialog<TextboxDialogResult>(reasonVM, res =>
                        {
                            // A null result is treated the same as a cancel.
                            if (res != null && !res.IsCanceled)
                            {
                                // call to check out WS
                                var ws = new CheckOutEntryWS()
                                {
                                    RequestData = new CheckOutEntryRequest() { entryID = this.Entry.Entity.EntryID, comment = res.Text }
                                };
                                // CheckoutReceived decides the outcome and sets IsDone.
                                ws.AddResponseCallback(new ResponseCallBack<bool>(CheckoutReceived));
                                ws.Send();
                            }
                            else
                            {
                                Cancel(true);
                                IsDone = true;
                            }
                        });
                    }
                });
            }
            else
            {
                // Set reason
                var reasonVM = new TextboxDialogViewModel()
                {
                    Title = Strings.UI_CHECKOUTDOCUMENT,
                    Message = Strings.UI_COMMENT,
                    Hint = Strings.UI_CHECKOUT_REASON,
                    Text = ""
                };
                DialogViewPresenter.ShowDialog<TextboxDialogResult>(reasonVM, result =>
                {
                    // A null result counts as a cancel, so Cancel(true) runs and the operation
                    // still finishes.
                    if (result != null && !result.IsCanceled)
                    {
                        // call to check out WS
                        var ws = new CheckOutEntryWS()
                        {
                            RequestData = new CheckOutEntryRequest() { entryID = this.Entry.Entity.EntryID, comment = result.Text }
                        };
                        ws.AddResponseCallback(new ResponseCallBack<bool>(CheckoutReceived));
                        ws.Send();
                    }
                    else
                    {
                        Cancel(true);
                        IsDone = true;
                    }
                });
            }

        }

        /// <summary>
        /// Handles the check-out response in three cases: a transport or server error, a false
        /// ResponseData (the server refused), or true (success).
        /// </summary>
        private void CheckoutReceived(IWebService<bool> result)
        {
            if (result.HasError)
            {
                ShowError(result.Error.Message, ignore => { });
                // The error has already been shown by ShowError above, and ShouldShowAlert is
                // cleared on the result.
                result.ShouldShowAlert = false;
                IsDone = true;
                return;
            }

            if (result.ResponseData)
            {
                // The local entity is updated in place rather than refetched, so the UI shows the
                // new state at once.
                this.Entry.Entity.IsCheckedOut = true;
                this.Entry.Entity.IsOwner = true;
                this.Entry.Refresh();

                // The parent folder listing ID is derived from ParentID, and the listing is
                // refreshed only if it is already loaded.
                Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(FolderListing.GetListingID((this.Entry.Entity.ParentID)));

                // ExportEdoc sets IsDone in both of its branches, so the message below is
                // published after the operation is already marked done.
                ExportEdoc();

                Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish<CheckOutMessage>(new CheckOutMessage(this) { DocumentId = this.Entry.Entity.EntryID });
            }
            else
            {
                ShowError(Strings.UI_CANNOT_CHECKOUT, ignore => { });
                IsDone = true;
            }
        }

        /// <summary>
        /// Export Edoc if needed and finish up checkout operation
        /// </summary>
        private void ExportEdoc()
        {
            // Entries without an extension have nothing to export and just finish.
            if (!string.IsNullOrEmpty(this.Entry.Entity.Extension))
            {
                // Only a Windows pad saves the export to the download folder; other platforms pass
                // false. An empty string is passed as the second Edoc argument.
                if (BaseApp.Platform == PlatformType.Windows && BaseApp.Device == DeviceType.Pad)
                {
                    ExportEdocOperation.Export(new Edoc(this.Entry, "", Mvx.IoCProvider.Resolve<IUserSettingsManager>().EncryptEdoc), saveToDownloadFolder: true);
                }
                else
                {
                    ExportEdocOperation.Export(new Edoc(this.Entry, "", Mvx.IoCProvider.Resolve<IUserSettingsManager>().EncryptEdoc), saveToDownloadFolder: false);
                }
                IsDone = true;
            }
            else
            {
                IsDone = true;
            }
        }
    }
}
