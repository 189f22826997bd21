/*
 * Shares the electronic documents of the selected entries with another app, online or from offline
 * data. Start builds one Edoc per selected entry and, when online, first requests entry info for
 * all selected IDs. ConfirmCurrentEdocSize and GetEdocInfoReceived then walk the entries one at a
 * time through _currentIndex: each step gets edoc info from the offline cache or the server and
 * stops the operation on an error or a zero size. After the last entry, an audit reason dialog is
 * shown if any reasons were collected. DownloadEdocAndShare then fetches all files through the
 * file cache, sets their paths and names, shares them together and clears the source selection.
 */
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Document;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;

namespace Obnevio.Mobile.Core.Operation.EdocOperation
{
    public class ShareEdocOperation<TEntryListing> : ConcurrentOperation where TEntryListing : BaseEntryListing<Model.BusinessLayer.Entry, EntryEntity> 
    {
        /// <summary>
        /// Resolved once, when the operation is constructed.
        /// </summary>
        private readonly IFileCacheManager _fileCacheManager = Mvx.IoCProvider.Resolve<IFileCacheManager>();

        /// <summary>
        /// Reason list of the first entry that has any; it is shown in one dialog, and the chosen
        /// reason is applied to every edoc.
        /// </summary>
        private Dictionary<int, string> _auditReasons;

        /// <summary>
        /// _edocs and _entries are indexed in parallel: position i in both refers to the same
        /// selected entry.
        /// </summary>
        private List<Edoc> _edocs;

        private List<Model.BusinessLayer.Entry> _entries;

        /// <summary>
        /// Index of the entry whose info is being confirmed; advanced only after a successful
        /// response.
        /// </summary>
        private int _currentIndex;

        public bool OfflineMode { get; set; }

        public IBaseEntryClipboardSource<TEntryListing, Model.BusinessLayer.Entry, EntryEntity> Source { get; set; }

        public static ShareEdocOperation<TEntryListing> ShareEdoc(IBaseEntryClipboardSource<TEntryListing, Model.BusinessLayer.Entry, EntryEntity> source, bool isOffline)
        {
            var op = new ShareEdocOperation<TEntryListing>() { OfflineMode = isOffline, Source = source };
            op.AddToDefaultQueue();
            return op;
        }

        protected override void Start()
        {
            // The third Edoc argument is true when offline or when the EncryptEdoc setting is on.
            _edocs = Source.SelectedEntries.Select( entry => new Edoc(entry, entry.Entity.Extension, OfflineMode || Mvx.IoCProvider.Resolve<IUserSettingsManager>().EncryptEdoc, OfflineMode, true)).ToList();
            // Copies the selection into a list indexed in parallel with _edocs.
            _entries = new List<Model.BusinessLayer.Entry>(Source.SelectedEntries);

            // api not needed for offline entries, use cached value in entity instead.
            if(!OfflineMode)
            {
                var infoWs = new GetEntryInfoWS
                {
                    RequestData = new GetEntryInfoRequest
                    {
                        entryIds = Source.SelectedEntryIDs
                    },
                };
                // Only the error flag of the entry info response is checked here; its data is not
                // read in this callback.
                infoWs.AddResponseCallback((response) =>
                {
                    if (response.HasError)
                    {
                        IsDone = true;
                        return;
                    }
                    ConfirmCurrentEdocSize();
                });
                infoWs.Send();
            }
            else
            {
                ConfirmCurrentEdocSize();
            }
        }

        private void ConfirmCurrentEdocSize()
        {
            // Expects at least one selected entry, since index 0 is read without a check.
            var entry = _entries[_currentIndex];
            var edocInfoWs = new GetEdocInfoWS
            {
                RequestData = new GetEdocInfoRequest
                {
                    entryId = entry.Entity.EntryID
                },
                ShouldShowAlert = false
            };
            if (OfflineMode)
            {
                // Offline, cached info is used when present, and only a cache miss falls back to
                // the server request.
                edocInfoWs.ResponseData = Mvx.IoCProvider.Resolve<IOfflineManager>().GetEdocInfo(entry);
                if (edocInfoWs.ResponseData == null)
                {
                    edocInfoWs.AddResponseCallback(GetEdocInfoReceived);
                    edocInfoWs.Send();
                }
                else
                {
                    // Cached info goes through the same handler, called directly rather than as a
                    // response callback.
                    GetEdocInfoReceived(edocInfoWs);
                }
            }
            else
            {
                edocInfoWs.AddResponseCallback(GetEdocInfoReceived);
                edocInfoWs.Send();
            }
        }

        private void GetEdocInfoReceived(IWebService<GetEdocInfoResponse> response)
        {
            if (!response.HasError)
            {
                // A zero size ends the whole operation, even if other entries do have documents.
                if (response.ResponseData.size == 0)
                {
                    ShowError(Strings.MSG_NO_EDOC);
                    IsDone = true;
                    return;
                }
                // found new auditing reason
                if (!OfflineMode)
                {
                    // reasons maps reason text to an ID, which is parsed from its string form, and
                    // the dictionary is inverted so IDs become keys; an entry "Legal" -> 5 becomes
                    // 5 -> "Legal". A repeated ID makes Add throw.
                    var reasonResponse = response.ResponseData.reasons;
                    if (reasonResponse != null && reasonResponse.Count > 0)
                    {
                        _edocs[_currentIndex].ExportReasons = new Dictionary<int, string>(reasonResponse.Count);
                        foreach (var reason in reasonResponse)
                        {
                            _edocs[_currentIndex].ExportReasons.Add(int.Parse(reason.Value.ToString()), reason.Key);
                        }
                        // Later entries keep their own ExportReasons but do not replace the list
                        // shown in the dialog.
                        if(_auditReasons == null)
                            _auditReasons = _edocs[_currentIndex].ExportReasons;
                    }
                }

                // Offline, the image edoc extension is used when it is present; otherwise the
                // entry's extension is used.
                _edocs[_currentIndex].SetExtension(OfflineMode ? (_entries[_currentIndex].Entity.LFImageEdocExtension ?? _entries[_currentIndex].Entity.Extension): _entries[_currentIndex].Entity.Extension);
                // With three entries, indexes 0 and 1 move on to the next entry, and index 2 moves
                // on to the dialog or the download.
                if (_currentIndex == _edocs.Count - 1)
                {
                    if (_auditReasons != null && _auditReasons.Count > 0)
                        ShowAuditReasonDialog();
                    else
                        DownloadEdocAndShare();
                }
                else
                {
                    _currentIndex++;
                    ConfirmCurrentEdocSize();
                }
            }
            else
            {
                ShowError(response.Error.Message);
                IsDone = true;
            }
        }

        private void ShowAuditReasonDialog()
        {
            DialogViewPresenter.ShowDialog<AuditReasonDialogResult>(
                new AuditReasonDialogViewModel(_auditReasons), (result) =>
            {
                if (result.IsCanceled)
                {
                    IsDone = true;
                    return;
                }
                // One reason covers every edoc in this share.
                foreach (var edoc in _edocs)
                {
                    edoc.SetReason(result.AuditReason.Key, result.AuditComment);
                }
                DownloadEdocAndShare();
            });
        }

        private void DownloadEdocAndShare()
        {
            // paths is read by index, so its order must match the order of the requests.
            _fileCacheManager.RequestFiles(_edocs.Select(edoc => edoc.EdocRequest).ToList(), (paths) =>
            {
                for (int i = 0; i < _edocs.Count; ++i)
                {
                    _edocs[i].LocalLocation = paths[i];
                    var name = Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().GetFileName(_edocs[i].LocalLocation);
                    _edocs[i].Filename = name;
                }
                Share();
                IsDone = true;
                // The selection is cleared only after a successful share.
                Source.ClearAll();
            }, e =>
            {
                // A null error cancels the operation without showing a message.
                if (e != null)
                    ShowError(e.Message);
                Cancel();
                IsDone = true;
            });
        }

        private void Share()
        {
            Mvx.IoCProvider.Resolve<IOpenEdocTask>().ShareMultipleEdocs(_edocs);
        }
    }
}
