/*
 * Exports the selected entries as a briefcase file, as a queued background operation. Start asks
 * the user for export settings and, if the add-on feature is on, for an audit reason fetched from
 * the server. It then takes one of two server paths. The RWS path posts the options and then
 * starts an export. The async-task path starts a briefcase export job directly. Both paths
 * register a callback with the task manager under the returned operation token; when a status
 * reports completion, the callback downloads the file and passes it to ExportAction. The selection
 * is read from Source, which is either a caller's clipboard or, for a single entry, this operation
 * itself.
 */
namespace Obnevio.Mobile.Core.Operation
{
    using Obnevio.Mobile.Core.Model;
    using Obnevio.Mobile.Core.Model.BusinessLayer;
    using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
    using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
    using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
    using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
    using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
    using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.TaskManager;
    using Obnevio.Mobile.Core.Network;
    using Obnevio.Mobile.Core.Network.Edoc;
    using Obnevio.Mobile.Core.Network.Entry.Export;
    using Obnevio.Mobile.Core.Network.TaskProgress;
    using Obnevio.Mobile.Core.Resources;
    using Obnevio.Mobile.Core.Util;
    using Obnevio.Mobile.Core.ViewModel.Dialog;
    using Obnevio.Mobile.Core.ViewModel.Listing;
    using MvvmCross;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    [ConcurrentOperation.BuildOwnQueue(1)]
    public class ExportEntriesOperation<TEntryListing> : ConcurrentOperation, IWebServiceIndicator, IBaseEntryClipboardSource<TEntryListing, Entry, EntryEntity> where TEntryListing : BaseEntryListing<Entry, EntryEntity>
    {
        /// <summary>
        /// Gets or sets the success action.
        /// </summary>
        /// <value>The success action.</value>
        public Action SuccessAction { get; set; }

        /// <summary>
        /// Gets or sets the export action.
        /// </summary>
        /// <value>The export action.</value>
        public Action<string, string, byte[], string, Action, Action, string> ExportAction { get; set; }

        /// <summary>
        /// Gets or Sets the Source current entry clipboard being exported.
        /// </summary>
        /// <value>The source.</value>
        public IBaseEntryClipboardSource<TEntryListing, Entry, EntryEntity> Source { get; set; }

        #region Constructor

        /// <summary>
        /// Exports a clipboard selection or entryClipboard to briefcase.
        /// </summary>
        public static ExportEntriesOperation<TEntryListing> ExportEntries(IBaseEntryClipboardSource<TEntryListing, Entry, EntryEntity> source, Action<string, string, byte[], string, Action, Action, string> ExportAction, bool manualAddToQueue = false)
        {
            // Built with the parameterless constructor, so the selection properties on this
            // instance stay unset and every read of the selection goes through the caller's
            // Source.
            ExportEntriesOperation<TEntryListing> entryDeleteOperation = new ExportEntriesOperation<TEntryListing>()
            {
                Source = source,
                ExportAction = ExportAction,
            };

            // With manualAddToQueue true, the operation comes back unqueued and the caller decides
            // when to queue it.
            if (!manualAddToQueue)
            {
                entryDeleteOperation.AddToDefaultQueue();
            }
            return entryDeleteOperation;
        }

        /// <summary>
        /// The single-entry form always queues at once and uses the entry constructor, so the
        /// operation serves as its own clipboard source.
        /// </summary>
        public static ExportEntriesOperation<TEntryListing> ExportEntry(Entry entry, Action successAction, Action<string, string, byte[], string, Action, Action, string> ExportAction)
        {
            ExportEntriesOperation<TEntryListing> exportOperation = new ExportEntriesOperation<TEntryListing>(entry)
            {
                SuccessAction = successAction,
                ExportAction = ExportAction
            };

            exportOperation.AddToDefaultQueue();

            return exportOperation;
        }

        public ExportEntriesOperation()
        {
        }

        /// <summary>
        /// Makes this instance its own Source, with one selected entry, its ID, and an empty page
        /// list. In this mode, ID, PickerRootEntry and Type keep their default values because
        /// nothing here assigns them.
        /// </summary>
        public ExportEntriesOperation(Entry entry)
        {
            Source = this;
            SelectedEntries = new List<Entry>
            {
                entry
            };

            SelectedEntryIDs = new List<int>
            {
                entry.Entity.EntryID
            };

            SelectedEntryPages = new List<int>();

            // Looks up the listing of the entry's parent folder. The as cast gives null when that
            // listing is not a TEntryListing, and SendExportRequestEx then sends a sort value of
            // 0.
            SourceListing = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>(FolderListing.GetListingID(entry.Entity.ParentID), true, true, null, SortType.Name_Asc_Repo) as TEntryListing;
        }

        #endregion

        #region Override Functions

        /// <summary>
        /// Actual method to start the task
        /// </summary>
        protected override void Start()
        {
            // Usage tracking happens only for cloud connections with Segment enabled in the local
            // settings; it never affects the export itself.
            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud)
            {
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
                {
                    Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "ExportedBriefCase", null,
                        Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);
                }
            }

            ExportBriefCaseSettingDialogViewModel viewModel = new ExportBriefCaseSettingDialogViewModel()
            {
                ShowOK = true,
                ShowCancel = true
            };
            // The default download name is the entity name for exactly one entry; for zero or
            // several entries it is the fixed text below.
            if (Source.SelectedEntries.Count == 1)
            {
                viewModel.Name = Source.SelectedEntries.FirstOrDefault().Entity.Name;
            }
            else
            {
                viewModel.Name = "Selected Entries";
            }
            // Everything after this point runs in the dialog callback, so the operation stays open
            // until the user answers.
            DialogViewPresenter.ShowDialog<ExportBriefCaseResult>(viewModel, result =>
            {
                // Cancelling sends no request. It only resyncs the selection and marks the
                // operation done.
                if (result.IsCanceled)
                {
                    Source.SyncSelected();
                    IsDone = true;
                }
                else
                {
                    // The add-on flag decides whether reasons are fetched at all. Without it, the
                    // export goes out with reason ID 0.
                    if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasReportExportReasonFeature)
                    {
                        CheckExportReasons(result);
                    }
                    else
                    {
                        SendExportRequest(result, 0);
                    }
                }
            });
        }

        #region private

        /// <summary>
        ///  Access export reason APIs in RWS to find all reasons
        /// </summary>
        /// <param name="result"></param>
        private void CheckExportReasons(ExportBriefCaseResult result)
        {
            // Alerts are off, so a failed reasons request produces no alert here. It falls through
            // to the last branch and exports with reason 0.
            var request = new GetExportBriefcaseReasonsWS()
            {
                RequestData = new EmptyRequest(),
                ShouldShowAlert = false
            };
            request.AddResponseCallback(new ResponseCallBack<GetExportBriefcaseReasonsResponse>(wsResult =>
            {
                // The S3 flag is checked before the reasons. When it is set, the RWS export runs
                // without asking for a reason, even if reasons exist.
                if (Mvx.IoCProvider.Resolve<IRwsManager>().ShouldDownloadFileFromS3)
                {
                    SendRWSExportRequest(result);
                }
                else if (!wsResult.HasError && wsResult.ResponseData != null && wsResult.ResponseData.Reasons != null && wsResult.ResponseData.Reasons.Count > 0)
                {
                    // The reasons are keyed by ReasonID for the picker, and the picked key becomes
                    // the export reason ID. Duplicate ReasonIDs would make ToDictionary throw.
                    DialogViewPresenter.ShowDialog<AuditReasonDialogResult>(new AuditReasonDialogViewModel(wsResult.ResponseData.Reasons.ToDictionary(r => r.ReasonID, r => r.ReasonText)), auditResult =>
                    {
                        if (!auditResult.IsCanceled)
                        {
                            SendExportRequest(result, auditResult.AuditReason.Key);
                        }
                        else
                        {
                            // Cancelling the reason picker ends the operation the same way as
                            // cancelling the settings dialog.
                            Source.SyncSelected();
                            IsDone = true;
                        }
                    });
                }
                else
                {
                    SendExportRequest(result);
                }

            }));

            request.Send();
        }

        /// <summary>
        /// Shared failure path for the RWS export. It clears the source and shows the error; the
        /// message is null when no error object is given. The token is removed only when the user
        /// dismisses the dialog, but IsDone is set right away.
        /// </summary>
        private void FailAction(Error error)
        {
            Source.ClearAll();

            DialogViewPresenter.ShowDialog(new MessageDialogViewModel()
            {
                Title = Strings.UI_ERROR_DOWNLOADING_BF,
                Message = error?.Message,
                ShowCancel = false,
            }, res =>
            {
                Mvx.IoCProvider.Resolve<ITaskManager>().RemoveToken(_operationToken);
            });

            IsDone = true;
        }

        /// <summary>
        /// Makes two chained requests. The first posts the dialog options and returns an option
        /// token string. The second starts the export of the selected IDs with that token and
        /// returns the operation token that later callbacks use.
        /// </summary>
        private void SendRWSExportRequest(ExportBriefCaseResult result, int reasonId = 0)
        {
            var ws = new SetBriefcaseExportOptionsWS()
            {
                RequestData = new SetBriefcaseExportOptionsParams()
                {
                    DownloadName = result.Name,
                    ApplyPassword = result.ApplyPassword,
                    PasswordString = result.PasswordString,
                    RecurseFolders = result.RecurseFolders
                }
            };
            ws.AddResponseCallback(new ResponseCallBack<string>(res =>
            {
                // Any error from the options request skips the export request and goes to
                // FailAction with that error.
                if (!res.HasError)
                {
                    var exportWs = new ExportEntryWS()
                    {
                        RequestData = new ExportEntryRequest
                        {
                            EntryIds = Source.SelectedEntryIDs.ToArray(),
                            ExportType = ExportType.BRIEFCASE,
                            CompressionQuality = 100,
                            OptToken = res.ResponseData,
                        }
                    };

                    exportWs.AddResponseCallback(new ResponseCallBack<string>(exportRes =>
                    {
                        // The audit step gets the operation token and the first selected ID, which
                        // is 0 for an empty list. Its success callback records the task; its
                        // failure callback runs FailAction with no error object.
                        Mvx.IoCProvider.Resolve<IRwsManager>().SetAuditReasonIfRequired(exportRes.ResponseData, Source.SelectedEntryIDs.FirstOrDefault(), null, () =>
                        {
                            _operationToken = exportRes.ResponseData;

                            // The status title carries the download name, so a name of Report
                            // shows as "Export : Report".
                            var status = new MobileEndStatus() { Token = _operationToken, OperationType = "Export", OperationTitle = "Export : " + result.Name };
                            // Status adds are done under the task manager's status lock, as every
                            // AddStatus call in this class does.
                            lock (Mvx.IoCProvider.Resolve<ITaskManager>().GetStatusLock())
                            {
                                Mvx.IoCProvider.Resolve<ITaskManager>().AddStatus(status.Token, status);
                            }

                            // IsDone is set only after the task is prepared, so the operation ends
                            // before the download; the download then runs from the task callback.
                            AddToRwsTaskList(_operationToken, result);

                            IsDone = true;
                        }, () =>
                        {
                            FailAction(null);
                            IsDone = true;
                        });
                    }));

                    exportWs.Send();
                    return;
                }

                FailAction(res.Error);
                IsDone = true;
            }));

            ws.Send();
        }

        private void AddToRwsTaskList(string token, ExportBriefCaseResult result)
        {
            // Both branches prepare the same task callback. The flag only decides whether a status
            // without a title is also added first, inside the same lock.
            if (Mvx.IoCProvider.Resolve<IRwsManager>().SHouldUseRwsDelete)
            {
                MobileEndStatus status = new MobileEndStatus()
                {
                    Token = token,
                    OperationType = "Export",
                };
                lock (Mvx.IoCProvider.Resolve<ITaskManager>().GetStatusLock())
                {
                    Mvx.IoCProvider.Resolve<ITaskManager>().AddStatus(token, status);
                    Mvx.IoCProvider.Resolve<ITaskManager>().PrepareTask(token, ExptAction(result), "Briefcase");
                }
            }
            else
            {
                Mvx.IoCProvider.Resolve<ITaskManager>().PrepareTask(token, ExptAction(result), "Briefcase");
            }
        }

        /// <summary>
        /// The returned callback acts only on a status with an error or with Progress of exactly
        /// 100. Any other value, such as 40, falls through and does nothing.
        /// </summary>
        private Func<AsyncOpStatusForClient, Task> ExptAction(ExportBriefCaseResult result)
        {
            return async (status)=>
            {
                // The token is removed only after the awaited error dialog closes.
                if (!string.IsNullOrEmpty(status.Error))
                {
                    Source.ClearAll();

                    await DialogViewPresenter.ShowDialogAsync<MessageDialogResult>(new MessageDialogViewModel()
                    {
                        Title = Strings.UI_ERROR_DOWNLOADING_BF,
                        Message = status.Error,
                        ShowCancel = false,
                    }, null);

                    Mvx.IoCProvider.Resolve<ITaskManager>().RemoveToken(_operationToken);
                }
                else if (status.Progress == 100)
                {
                    // On completion, the download link is requested by operation token, and the
                    // returned string is then used to build the file download.
                    var getDownloadLinkWS = new GetDownloadLinkWS() { RequestData = new TokenParameter { Token = _operationToken } };
                    getDownloadLinkWS.AddResponseCallback(new ResponseCallBack<string>(getDownloadLinkRes =>
                    {
                        if (getDownloadLinkRes.HasError)
                        {
                            Source.ClearAll();
                            DialogViewPresenter.ShowDialog(new MessageDialogViewModel()
                            {
                                Title = Strings.UI_ERROR_DOWNLOADING_BF,
                                Message = getDownloadLinkRes.Error.Message,
                                ShowCancel = false,
                            }, res =>
                            {
                                Mvx.IoCProvider.Resolve<ITaskManager>().RemoveToken(_operationToken);
                            });
                            return;
                        }

                        var downloadWS = new DownloadFileWS(getDownloadLinkRes.ResponseData);
                        downloadWS.AddResponseCallback(new ResponseCallBack(ws =>
                        {
                            // The error dialog here shows status.Error from the task status, not
                            // the download response.
                            if (ws.HasError)
                            {
                                Source.ClearAll();
                                DialogViewPresenter.ShowDialog(new MessageDialogViewModel()
                                {
                                    Title = Strings.UI_ERROR_DOWNLOADING_BF,
                                    Message = status.Error,
                                    ShowCancel = false,
                                }, res =>
                                            {
                                                Mvx.IoCProvider.Resolve<ITaskManager>().RemoveToken(_operationToken);
                                            });
                            }
                            else
                            {
                                // The token is removed before ExportAction runs, so the task is no
                                // longer tracked, whatever ExportAction does.
                                Mvx.IoCProvider.Resolve<ITaskManager>().RemoveToken(_operationToken);
                                // ExportAction gets the operation token, the chosen name, the
                                // response bytes and the temp file path. It also gets a success
                                // callback that shows a toast, an empty failure callback and the
                                // error title.
                                ExportAction(_operationToken, result.Name, ws.ResponseBody, ws.DownloadTempFilePath, () =>
                                {
                                    string msg = Strings.MSG_ITEM_HAS_BEEN_EXPORTED;
                                    // With more than one ID, the count is formatted into the
                                    // message; for example, 3 selected IDs give the formatter the
                                    // value 3.
                                    if (Source.SelectedEntryIDs.Count > 1) msg = string.Format(Strings.MSG_ITEMS_HAS_BEEN_DELETED_FORMATTER, Source.SelectedEntryIDs.Count);
                                    ShowToast(msg, ToastType.Export, ToastDuration.Long);
                                }, () => { }, Strings.UI_ERROR_DOWNLOADING_BF);
                            }
                        }));

                        downloadWS.Send();
                    }));

                    getDownloadLinkWS.Send();
                }
               
            };
            
        }
        #endregion

        /// <summary>
        /// Send Export Request To Web Service.
        /// </summary>
        /// <param name=”result”>The result of the Export Briefcase dialog (actions).</param>
        /// <param name=”reasonId”>Reason Id of Export Briefcase auditing reason(optional).</param>
        private void SendExportRequest(ExportBriefCaseResult result, int reasonId = 0)
        {
            // The RWS upload setting picks the export path. SendExportRequestEx sends nothing
            // unless the add-on supports async tasks, and then it just ends the operation.
            if (Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRwsUpload)
            {
                SendRWSExportRequest(result, reasonId);
            }
            else
            {
                SendExportRequestEx(result, reasonId);
            }
        }

        private void SendExportRequestEx(ExportBriefCaseResult result, int reasonId = 0)
        {
            // Without async-task support in the add-on, nothing is sent; the selection is resynced
            // and the operation ends.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportAsyncTask)
            {
                // Source.Type is sent as an int, and a null source listing sends a sort value of
                // 0. For a single-entry operation, Type and ID keep their defaults, so 0 and null
                // are sent.
                var exportBriefCaseWS = new ExportBriefcaseAsyncWS() { RequestData = new ExportBriefCaseRequest { args = new ExportBriefCaseParameters { Ids = Source.SelectedEntryIDs, Pages = Source.SelectedEntryPages, isFolder = (int)Source.Type, listingID = Source.ID, ExportReasonID = reasonId, Name = result.Name, ApplyPassword = result.ApplyPassword, PasswordString = result.PasswordString, RecurseFolders = result.RecurseFolders, PreserveStructure = result.PreserveStructure, lsort = Source.SourceListing == null ? 0 : ((int)Source.SourceListing.CurrentSortType - 22) } } };
                parentID = Source.ID;
                exportBriefCaseWS.AddResponseCallback(new ResponseCallBack<string>(wsResult =>
                {
                    // On an error response, no task is prepared, but IsDone is still set below.
                    if (!wsResult.HasError)
                    {
                        // The token is stored in the field before PrepareTask, because the task
                        // callback reads it later to remove the task.
                        _operationToken = wsResult.ResponseData;

                        Mvx.IoCProvider.Resolve<ITaskManager>().PrepareTask(_operationToken, async status =>
                        {
                            if (!string.IsNullOrEmpty(status.Error))
                            {
                                Source.ClearAll();

                                await DialogViewPresenter.ShowDialogAsync<MessageDialogResult>(new MessageDialogViewModel()
                                {
                                    Title = Strings.UI_ERROR_DOWNLOADING_BF,
                                    Message = status.Error,
                                    ShowCancel = false,
                                }, null);

                                Mvx.IoCProvider.Resolve<ITaskManager>().RemoveToken(_operationToken);
                            }
                            else if (status.Progress == 100)
                            {
                                // The completed status carries JSON extra info; its filetoken
                                // names the briefcase to download and is also passed on to
                                // ExportAction.
                                var extraInfo = JsonConvert.DeserializeObject<ExportBriefCaseOperationStatusForStorageExtraInfo>(status.ExtraInfo);
                                var downloadBriefcaseWS = new DownloadBriefcaseWS()
                                {
                                    RequestData = new DownloadBriefcaseRequest { filetoken = extraInfo.filetoken },
                                    ShouldShowAlert = false
                                };

                                MobileEndStatus downloadstatus = null;
                                // Only the iOS app, not an extension, gets a separate download
                                // status. It uses a fresh GUID token so download progress is
                                // tracked apart from the server task.
                                if (BaseApp.Platform == PlatformType.iOS && !BaseApp.IsExtension)
                                {
                                    downloadstatus = new MobileEndStatus() { Token = Guid.NewGuid().ToString(), OperationType = "Export", OperationTitle = "Export : " + result.Name };
                                    lock (Mvx.IoCProvider.Resolve<ITaskManager>().GetStatusLock())
                                    {
                                        Mvx.IoCProvider.Resolve<ITaskManager>().AddStatus(downloadstatus.Token, downloadstatus);
                                    }

                                    downloadBriefcaseWS.DownloadProgressChanged += e =>
                                    {
                                        // Multiplying by 100L before dividing keeps the product in
                                        // long. For example, 50,000 of 200,000 bytes gives
                                        // 5,000,000 / 200,000 = 25.
                                        int progress = (int)(e.BytesReceived * 100L / e.TotalBytesToReceive);
                                        downloadstatus.ProgressChanged(downloadstatus, new StatusProgressArgs { Progress = progress });
                                        Mvx.IoCProvider.Resolve<ITaskManager>().UpdateProgress();
                                    };
                                }

                                downloadBriefcaseWS.AddResponseCallback(new ResponseCallBack(ws =>
                                {
                                    // The download status is removed first, whether the download
                                    // succeeded or failed.
                                    if (downloadstatus != null)
                                    {
                                        Mvx.IoCProvider.Resolve<ITaskManager>().RemoveStatus(downloadstatus.Token, true);
                                    }

                                    if (ws.HasError)
                                    {
                                        Source.ClearAll();
                                        DialogViewPresenter.ShowDialog(new MessageDialogViewModel()
                                        {
                                            Title = Strings.UI_ERROR_DOWNLOADING_BF,
                                            Message = status.Error,
                                            ShowCancel = false,
                                        }, res =>
                                        {
                                            Mvx.IoCProvider.Resolve<ITaskManager>().RemoveToken(_operationToken);
                                        });
                                        return;
                                    }

                                    // On success, the task is removed locally, and a delete
                                    // request for the same token is sent to the server without a
                                    // response callback.
                                    Mvx.IoCProvider.Resolve<ITaskManager>().RemoveToken(_operationToken);
                                    new DeleteTaskWS() { RequestData = new TaskListingRequest { tokenList = new List<string> { _operationToken } } }.Send();

                                    ExportAction(extraInfo.filetoken, result.Name, ws.ResponseBody, ws.DownloadTempFilePath, () =>
                                    {
                                        string msg = Strings.MSG_ITEM_HAS_BEEN_EXPORTED;
                                        if (Source.SelectedEntryIDs.Count > 1) msg = string.Format(Strings.MSG_ITEMS_HAS_BEEN_DELETED_FORMATTER, Source.SelectedEntryIDs.Count);
                                        ShowToast(msg, ToastType.Export, ToastDuration.Long);
                                    }, () => { }, Strings.UI_ERROR_DOWNLOADING_BF);
                                }));

                                downloadBriefcaseWS.Send();
                            }
                        }, "Briefcase");
                    }

                    IsDone = true;
                }));
                // Registering this operation as indicator shows a progress dialog while the export
                // request is in flight, through StartIndicating and StopIndicating.
                exportBriefCaseWS.AddIndicator(this);
                exportBriefCaseWS.Send();

                // The source is cleared right after sending, without waiting for the response.
                Source.ClearAll();
            }
            else
            {
                Source.SyncSelected();
                IsDone = true;
            }
        }
        #region IWebServiceIndicator

        /// <summary>
        /// Start the indicator.
        /// </summary>
        /// <param name="ws">the web service.</param>
        public void StartIndicating(IWebService ws)
        {
            // The dialog handle is kept so that StopIndicating closes the same dialog.
            _token = ShowProgressDialog(Strings.UI_WAITING, Strings.MSG_DELETING_ENTRIES);
        }

        /// <summary>
        /// Stop the indicator.
        /// </summary>
        /// <param name="ws">the web service.</param>
        public void StopIndicating(IWebService ws)
        {
            CloseDialog(_token);
        }

        #endregion

        #endregion

        #region IBaseEntryClipboardSource

        /// <summary>
        /// These members satisfy the clipboard source contract. They are filled only by the
        /// single-entry constructor, when this operation is its own Source.
        /// </summary>
        public List<int> SelectedEntryIDs { get; private set; }

        public List<int> SelectedEntryPages { get; private set; }

        private string _token;

        /// <summary>
        /// Operation token shared by the nested callbacks. It is set when the server returns it and
        /// read later to remove the task and to fetch the download.
        /// </summary>
        private string _operationToken;

        private string parentID;

        public List<Entry> SelectedEntries { get; private set; }

        public string ID { get; private set; }

        public TEntryListing SourceListing { get; private set; }

        public Entry PickerRootEntry { get; private set; }

        public EntryListingType Type { get; private set; }

        /// <summary>
        /// When the operation is its own Source, the ClearAll and SyncSelected calls made above
        /// have no effect, because both bodies are empty.
        /// </summary>
        public void ClearAll()
        {
        }

        public void SyncSelected()
        {
        }

        #endregion

    }
}
