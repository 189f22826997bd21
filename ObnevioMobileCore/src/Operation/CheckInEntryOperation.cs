/*
 * Checks an entry back in, either through an Office integration launch or through a check-in
 * dialog whose result picks a comment-only check-in or a file upload followed by a check-in
 * request carrying the upload token. Start chooses the path: on a Windows pad with an Office-type
 * extension the user first picks between the two, elsewhere the dialog is shown directly. After a
 * successful file check-in, PreFinish clears the local checked-out flags, the stored check-out
 * file info and the cached copies. Most branches set IsDone as soon as the final request is sent,
 * so later state changes happen in response callbacks after the operation is already done.
 */
using System;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using MvvmCross.Plugin.Messenger;
using MvvmCross;
using Obnevio.Mobile.Core.Network.Entry.CICO;
using Obnevio.Mobile.Core.Network.Upload;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.Operation.EdocOperation;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Network;
namespace Obnevio.Mobile.Core.Operation
{

    [ConcurrentOperation.BuildOwnQueue(1)]
    public class CheckInEntryOperation : ConcurrentOperation
    {
        /// <summary>
        /// Factory that builds the operation with its entry and optional picked file, queues it and
        /// returns it; fileinfo may be null, in which case the dialog is filled only from stored
        /// check-out info on Windows pads.
        /// </summary>
        public static Func<Entry, FilePickerInfo, ConcurrentOperation> CheckInEntry = 
            (entry, fileinfo) => { var operation = new CheckInEntryOperation() { Entry = entry, info = fileinfo }; operation.AddToDefaultQueue(); return operation; };


        public Entry Entry;

        /// <summary>
        /// File picked before check-in; when set, its name, path and type override whatever was
        /// pre-filled from the stored check-out info.
        /// </summary>
        FilePickerInfo info;

        /// <summary>
        /// Pre-fills a CheckInFileDialogViewModel, shows it, and dispatches on the result: a
        /// non-empty path means upload-then-check-in via CheckInWithFile, an empty path means a
        /// plain CheckInEntryWS with only the comment.
        /// </summary>
        private void CustomizedCheckin()
        {
            var checkInFileVm = new CheckInFileDialogViewModel(Entry);
            // Only on a Windows pad is the check-out file info looked up, keyed by repository name
            // and entry id; ExportEdocOperation writes this record when it exports with CheckOut
            // set.
            if (BaseApp.Device == DeviceType.Pad && BaseApp.Platform == PlatformType.Windows)
            {
                var fileInfo = Mvx.IoCProvider.Resolve<IAppDataUtil>().GetFileInfo(Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName, Entry.Entity.EntryID);
                if (fileInfo != null)
                {
                    checkInFileVm.FileName = fileInfo.Name;
                    checkInFileVm.filePath = fileInfo.Path;
                    checkInFileVm.checkoutPath = fileInfo.Path;
                    checkInFileVm.type = fileInfo.ContentType;
                }
            }
            // Runs after the stored-info block so a picked file wins; checkoutPath is not touched
            // here and keeps the stored value when one was found.
            if (info != null)
            {
                checkInFileVm.FileName = info.filename;
                checkInFileVm.filePath = info.filepath;
                checkInFileVm.type = info.type;
            }

            DialogViewPresenter.ShowDialog(checkInFileVm,
                result =>
                {
                    // A null or canceled dialog result cancels the operation and marks it done,
                    // leaving the entry checked out.
                    if (result != null && !result.IsCanceled)
                    {
                        if (!string.IsNullOrEmpty(result.path))// checkin with file
                        {
                            // Runs the upload through the background utility when one is
                            // registered, otherwise on the current thread.
                            if (Mvx.IoCProvider.CanResolve<IBackgroundUtil>())
                            {
                                Mvx.IoCProvider.Resolve<IBackgroundUtil>().RunActionBackgroundSafe(() => CheckInWithFile(result));
                            }
                            else
                            {
                                CheckInWithFile(result);
                            }
                        }
                        else // checkin without file
                        {
                            var service = new CheckInEntryWS
                            {
                                RequestData = new CheckInEntryRequest
                                {
                                    entryID = Entry.Entity.EntryID,
                                    comment = result.comment
                                }
                            };
                            service.AddResponseCallback(response =>
                            {
                                // A failed check-in keeps the local check-out state; the service
                                // reports the error itself.
                                if (response.HasError)
                                {
                                    return;
                                }
                                // Clears the local check-out flags and refreshes the entry; unlike
                                // PreFinish this path leaves the stored file info and cache
                                // untouched.
                                Entry.Entity.IsCheckedOut = false;
                                Entry.Entity.IsOwner = false;
                                Entry.Refresh();
                            });
                            service.Send();
                            // IsDone is set right after Send, without waiting for the response;
                            // local state is cleared later, in the callback, once the server
                            // accepts the check-in.
                            IsDone = true;
                        }
                    }
                    else
                    {
                        Cancel(true);
                        IsDone = true;
                    }
                });
        }

        /// <summary>
        /// Uploads the dialog's file with the service chosen by ShouldUseRwsUpload; the RWS request
        /// names the target document id, the plain upload sends an empty Token. Both paths hand the
        /// response to uploadReceived, which turns the returned token into a check-in.
        /// </summary>
        private void CheckInWithFile(CheckInFileDialogResult result)
        {
            var shouldUseRWSUpload = Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRwsUpload;
            IWebService upload = shouldUseRWSUpload ? (IWebService)new RWSUploadWS() : new FileUploadWS();
            
            if (shouldUseRWSUpload)
            {
                (upload as RWSUploadWS).Files.Add(new FileUploadRequestEntry
                {
                    FileName = result.name,
                    ContentType = result.type,
                    ContentPath = result.path,
                    DocId = Entry.Entity.EntryID
                });
                (upload as RWSUploadWS).AddResponseCallback(async wsResult => await uploadReceived(wsResult, result));
            }
            else
            {
                (upload as FileUploadWS).Files.Add(new FileUploadRequestEntry { FileName = result.name, ContentType = result.type, ContentPath = result.path, Token = "" });
                (upload as FileUploadWS).AddResponseCallback(async wsResult => await uploadReceived(wsResult, result));
            }

            upload.Send();
        }

        /// <summary>
        /// Takes the token from the first upload response element and submits the check-in. The
        /// flag is read again to pick the cast, so it must still match the flag used when the
        /// upload service was created.
        /// </summary>
        async Task uploadReceived(IWebService wsResult, CheckInFileDialogResult result)
        {
            var wsIsRWSUpload = Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRwsUpload;
            if (!wsResult.HasError)
            {
                string token = wsIsRWSUpload ? ((RWSUploadWS)wsResult).ResponseData[0].token : ((FileUploadWS)wsResult).ResponseData[0].Token;

                // Versioned entries always use a plain CheckInEntryWS with the token, ignoring the
                // dialog's select value.
                if (Entry.Entity.IsVersioned)
                {
                    var service = new CheckInEntryWS
                    {
                        RequestData = new CheckInEntryRequest
                        {
                            entryID = Entry.Entity.EntryID,
                            comment = result.comment,
                            uploadToken = token
                        }
                    };
                    service.AddResponseCallback(response =>
                    {
                        // A failed check-in keeps the local copy; the service reports the error.
                        if (response.HasError)
                        {
                            return;
                        }
                        PreFinish();
                    });
                    service.Send();
                    IsDone = true;
                }
                else
                {
                    // For non-versioned entries the dialog's select value picks the request: 1
                    // sends CheckinEntryasNewVersionWS, 2 sends CheckInEntryWS, 3 undoes the
                    // check-out and imports the file as a separate edoc.
                    switch (result.select)
                    {
                        case 1:
                            var service1 = new CheckinEntryasNewVersionWS
                            {
                                RequestData = new CheckInEntryRequest
                                {
                                    entryID = Entry.Entity.EntryID,
                                    comment = result.comment,
                                    uploadToken = token
                                }
                            };
                            service1.AddResponseCallback(response =>
                            {
                                // A failed check-in keeps the local copy; the service reports the error.
                                if (response.HasError)
                                {
                                    return;
                                }
                                PreFinish();
                            });
                            service1.Send();
                            IsDone = true;
                            break;
                        case 2:
                            var service2 = new CheckInEntryWS
                            {
                                RequestData = new CheckInEntryRequest
                                {
                                    entryID = Entry.Entity.EntryID,
                                    comment = result.comment,
                                    uploadToken = token
                                }
                                
                            };
                            service2.AddResponseCallback(response =>
                            {
                                // A failed check-in keeps the local copy; the service reports the error.
                                if (response.HasError)
                                {
                                    return;
                                }
                                PreFinish();
                            });
                            service2.Send();
                            IsDone = true;
                            break;
                        // The upload token is not used in this case; the check-out is undone and
                        // the local file is imported again from result.path into the entry's
                        // parent folder.
                        case 3:
                            var service3 = new UndoCheckOutEntryWS
                            {
                                RequestData = new UndoCheckOutEntryRequest
                                {
                                    entryID = new System.Collections.Generic.List<int> { Entry.Entity.EntryID }
                                }
                            };
                            service3.AddResponseCallback(response =>
                            {

                            });

                            service3.Send();
                            IsDone = true;

                            ImportEdocContext importEdocContext = new ImportEdocContext
                            {
                                Path = result.path,
                                ParentId = Entry.Entity.ParentID,
                                MimeType = result.type,
                                SuggestedFileName = result.name,
                                GenerateImage = false,
                                GenerateText = false
                            };
                            // Awaited so the stored file info is removed only after the import
                            // finishes; if the import throws, the info stays.
                            await new UrlViewModel().ImportEdocWithoutDialogAsync(importEdocContext);
                            Mvx.IoCProvider.Resolve<IAppDataUtil>().RemoveFileInfo(Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName, Entry.Entity.EntryID);
                            break;
                    }
                }
            }
            else
            {
                // A failed upload cancels the operation; no check-in request is sent.
                Cancel(true);
                IsDone = true;
            }
        }

        /// <summary>
        /// Completes a successful file check-in: publishes a CheckOutMessage for the entry id,
        /// clears the owner and checked-out flags, refreshes the entry, drops the stored file info
        /// and removes cached CheckOut and Edoc files for this entry.
        /// </summary>
        private void PreFinish()
        {
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new CheckOutMessage(this) { DocumentId  = Entry.Entity.EntryID });
            Entry.Entity.IsCheckedOut = false;
            Entry.Entity.IsOwner = false;
            Entry.Refresh();
            Mvx.IoCProvider.Resolve<IAppDataUtil>().RemoveFileInfo(Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName, Entry.Entity.EntryID);
            Mvx.IoCProvider.Resolve<IFileCacheManager>().RemoveFilesWithPredicate(r => r.EntryId == Entry.Entity.EntryID && (r.Type == Model.BusinessLayer.Contracts.FileCacheType.CheckOut || r.Type == Model.BusinessLayer.Contracts.FileCacheType.Edoc), true);
        }

        protected override void Start()
        {
            // The Office path applies only on Windows pads when the extension is non-empty and
            // maps to a non-empty Office application type; every other case goes straight to the
            // dialog.
            if (BaseApp.Platform == PlatformType.Windows && BaseApp.Device == DeviceType.Pad
                && !string.IsNullOrEmpty(Entry.Entity.Extension)
                && LaunchOfficeIntegrationOperation.getMSOfficeApplicationType(Entry.Entity.Extension) != "")
            {
                DialogViewPresenter.ShowDialog(
                    new TextRadioListDialogViewModel
                    {
                        Title = Resources.Strings.UI_CHECKINDOCUMENT,
                        ShowOK = false,
                        Message = Resources.Strings.UI_DOWNLOAD_OP,
                        Items = new System.Collections.Generic.List<ListPickerDialogItem>
                            {
                                new ListPickerDialogItem
                                {
                                    ItemText = Resources.Strings.UI_CHECKOUT_WITH_OP
                                },
                                new ListPickerDialogItem
                                {
                                    ItemText = Resources.Strings.UI_CHECKOUT_WITHOUT_OP
                                }
                            }
                    },
                    (ListPickerDialogResult<ListPickerDialogItem> Res) =>
                    {
                        // Cancel here only marks the operation done, without calling Cancel.
                        if (Res.IsCanceled == true)
                        {
                            IsDone = true;
                            return;
                        }
                        // Index 0 is the first list item; any other index falls through to the
                        // dialog check-in.
                        if (Res.SelectedIndex == 0)
                        {
                            var service = new MakeAvailableForSharingWS
                            {
                                RequestData = new Network.EmptyRequest()
                            };
                            service.AddResponseCallback(response =>
                            {
                                // On error the message is shown and the operation ends without
                                // launching.
                                if (response.HasError)
                                {
                                    ShowError(response.Error.Message, ignore => { });
                                    IsDone = true;
                                    return;
                                }
                                // Launches the Office integration in "ci" mode with the
                                // repository, entry id, extension and the data returned by
                                // MakeAvailableForSharingWS; IsDone waits for this response
                                // instead of being set after Send.
                                LaunchOfficeIntegrationOperation.Launch(Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName,
                                    Entry.Entity.EntryID.ToString(),
                                    Entry.Entity.Extension,
                                    "ci",
                                    response.ResponseData);
                                IsDone = true;
                            });
                            service.Send();
                        }
                        else
                        {
                            CustomizedCheckin();
                        }
                    });
            }
            else
            {
                CustomizedCheckin();
            }
        }
    }

}
