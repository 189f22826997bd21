/*
 * Tracks a server-side asynchronous operation for the task list and lets the user cancel it. The
 * raw percentage arrives through ProgressChanged. The Progress, ProgressNumber and
 * Cancelbuttonvisible getters reshape it on every read, so import types report 20 to 100 and -1
 * marks an unknown state. The title comes from OperationType, using the task manager's
 * token-to-filename map for imports and the JSON in ExtraInfo for move, copy, delete and export.
 * Cancelling sends one of two web service requests, and only a reply without error tells the task
 * manager to end the task identified by Token.
 */
using System;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Entry;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Network.TaskProgress;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Setting;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Upload;
using MvvmCross.Commands;
using System.Windows.Input;
using Obnevio.Mobile.Core.Network.Entry.Export;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.TaskManager
{
    public class AsyncOpStatusForClient : OperationStatus
    {
        /// <summary>
        /// Raw percentage exactly as last set; -1 is kept as a sentinel and never rescaled.
        /// </summary>
        private int _progress = 0;
        /// <summary>
        /// Set as soon as the cancel command runs, before any reply arrives, and never cleared here
        /// if the request fails.
        /// </summary>
        public bool cancel = false;
        public override int Progress {
            get
            {
                // The sentinel must be checked first, otherwise the import formula would turn -1
                // into 20 + (-4 / 5) = 20 under integer division.
                if (_progress == -1)
                {
                    return -1;
                }
                // Imports map 0 to 100 onto 20 to 100 in integer arithmetic: 50 gives 20 + 200 / 5
                // = 60, and 100 gives 100.
                if (OperationType == "Import" || OperationType == "Import e-Document")
                {
                    return 20 + _progress * 4 / 5;
                }
                return _progress;
            }
            set { _progress = value; }
        }
        public override string OperationTitle
        {
            get
            {
                string name = "";
                switch (OperationType)
                {
                    case "Import":
                        name = "";
                        // When the token is missing, TryGetValue leaves name null, so the title
                        // becomes "Import : " with nothing after it.
                        Mvx.IoCProvider.Resolve<ITaskManager>().token_filename_map.TryGetValue(Token, out name);
                        return OperationType + " : " + name;
                    case "Move":
                    case "Copy":
                    case "Delete":
                        // ExtraInfo must hold EntryMovementExtraInfo JSON here; LongOpsNum 1 gives
                        // "Move 1 item" and 3 gives "Copy 3 items".
                        EntryMovementExtraInfo info = JsonConvert.DeserializeObject<EntryMovementExtraInfo>(ExtraInfo);
                        return (OperationType + " " + info.LongOpsNum+ (info.LongOpsNum>1?" items": " item"));
                    case "Import e-Document":
                        name = "";
                        Mvx.IoCProvider.Resolve<ITaskManager>().token_filename_map.TryGetValue(Token, out name);
                        return OperationType + " : " + name;
                    case "Export":
                        name = "";
                        // Export titles take the name from ExtraInfo and add the .lfb extension
                        // instead of using the filename map.
                        ExportBriefCaseOperationStatusForStorageExtraInfo exportInfo = JsonConvert.DeserializeObject<ExportBriefCaseOperationStatusForStorageExtraInfo>(ExtraInfo);
                        name = exportInfo.Name;
                        return OperationType + " : " + name+".lfb";
                    default:
                        return "";
                }
            }
                
        }

        public string ExtraInfo { get; set;  }
        public override int ProgressNumber { get {
                // Reports 0 in place of the -1 sentinel, so the percentage text and the Hidden
                // check never see it.
                if (Progress != -1)
                {
                    return Progress;
                }
                else
                {
                    return 0;
                }
    } }
        public override bool Cancelbuttonvisible
        {
            get
            {
                // The button shows only while progress is known and not yet complete, so -1 or 100
                // hides it.
                return (-1 != Progress && !(100 == ProgressNumber));
            }
        }

        /// <summary>
        /// Cancels through the RWS endpoint; the task is ended only when the reply has no error, so
        /// a failed cancel leaves it listed.
        /// </summary>
        public void CallRwsCancelTaskWS(string token)
        {
            CancelTaskRWS cancelTaskRws = new CancelTaskRWS()
            {
                RequestData = new CancelRequest()
                {
                    token = token
                }
            };
            cancelTaskRws.AddResponseCallback(new ResponseCallBack<bool>((IWebService<bool> wsResult) =>
            {
                if (!wsResult.HasError)
                {
                    if (OperationType == "Import e-Document" || OperationType == "Import")
                    {
                        // Import types also call RemovePrepareNum for the token before the task is
                        // ended.
                        Mvx.IoCProvider.Resolve<ITaskManager>().RemovePrepareNum(token);
                    }
                    Mvx.IoCProvider.Resolve<ITaskManager>().EndTask(token);
                }
            }));
            cancelTaskRws.Send();
        }
        /// <summary>
        /// Cancels through the other endpoint, whose reply is itself a status object carrying Error
        /// and ExtraInfo.
        /// </summary>
        public void CallCancelTaskWS(string token)
        {
            CancelTaskWS cancelReq = new CancelTaskWS()
            {
                RequestData = new ImportContextRequest()
                {
                    token = token
                }
            };
            cancelReq.AddResponseCallback(new ResponseCallBack<AsyncOpStatusForClient>((IWebService<AsyncOpStatusForClient> wsResult) =>
            {
                if (!wsResult.HasError)
                {
                    if (OperationType == "Import e-Document" || OperationType == "Import")
                    {
                        Mvx.IoCProvider.Resolve<ITaskManager>().RemovePrepareNum(token);
                        if (wsResult.ResponseData.Error==null)
                        {
                            // The parent folder ID comes from the reply's ExtraInfo, and listings
                            // for that folder are refreshed if any exist.
                            ImportDocumentStatusExtraInfo importDocInfo = JsonConvert.DeserializeObject<ImportDocumentStatusExtraInfo>(wsResult.ResponseData.ExtraInfo);
                            Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(FolderListing.GetListingID(Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(importDocInfo.ParentFolderId, null).Entity.EntryID), null);
                        }
                    }
                    Mvx.IoCProvider.Resolve<ITaskManager>().EndTask(token);
                }
            }));
            cancelReq.Send();
        }
        public override ICommand CancelTaskCommand {
            get
            {
                // Each read builds a new command; running it marks this status cancelled and asks
                // IRwsManager which endpoint CancelTask should use.
                return new MvxCommand(() =>
                {
                    // Any exception while resolving services or sending is swallowed, and cancel
                    // stays true either way.
                    try
                    {
                        cancel = true;
                        if (Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRWS(RwsManager.WebServices.CancelTask))
                        {
                            CallRwsCancelTaskWS(Token);
                        }
                        else
                        {
                            CallCancelTaskWS(Token);
                        }
                    }
                    catch
                    { }
                });
            }
        }

        /// <summary>
        /// Progress event handler; it stores the raw value, which the Progress getter rescales on
        /// read.
        /// </summary>
        public void ProgressChanged(object sender, StatusProgressArgs args)
        {
            Progress =  args.Progress;
        }
    }

    /// <summary>
    /// Event data carrying a single count in ProcessingNumber.
    /// </summary>
    public class ProcessingNumberArgs : EventArgs
    {
        public int ProcessingNumber { get; set; }
    }
}
