using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Network.Forms.DataContract.PAForms;
using Obnevio.Mobile.Core.Network.Forms.PaForms;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms
{
    public class FormListing: BaseListing<Form>
    {
        /// <summary>
        /// Process ID to return processes from.
        /// </summary>
        public string ProjectId { get; set; } = "no_context";

        /// <summary>
        /// Filter to apply when getting processes.
        /// </summary>
        public string Filter { get; protected set; }

        /// <summary>
        /// The list of indexes of processes whose start mode is "Auto"; these rows are removed from the listing.
        /// </summary>
        private readonly List<int> _deletedIndices = new List<int>();

        /// <summary>
        /// Sets whether form listening should show favorite forms.
        /// </summary>
        public bool OnlyShowFavorite { get; set; }

        /// <summary>
        /// Non-null while a request is in flight; DownloadListing ignores new calls until the
        /// callback clears it.
        /// </summary>
        private GetBusinessProcessesWS _inflightBpWs; // to track network call for cancellation 
        private GetPAProcessListWS _inflightPaBpWs; // to track network call for cancellation 
        private GetBusinessProcessCountsWS _inflightBpCountWs; // to track network call

        /// <summary>
        /// Downloads an instalce of Listing starting from a specified row and a specified limit of rows.
        /// </summary>
        /// <param name = "offset"> Page starting position</param>
        /// <param name = "limit"> Number of rows to download</param>
        /// <param name="filter">Query string for filtering results</param>
        public void DownloadListing(int offset = 0, int limit = 20, string filter="")
        {
            if (_inflightBpWs != null || _inflightPaBpWs != null)
            {
                return;
            }

            // Only rows already present are marked running; the count request creates placeholders
            // first.
            var localOffset = offset - _deletedIndices.Count(i => i < offset);
            for (int i = localOffset; i < Math.Min(Rows.Count, localOffset + limit); i++)
            {
                if (Rows[i] != null)
                {
                    Rows[i].Status = DownloadStatus.Running;
                }
            }

            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                _inflightBpWs = new GetBusinessProcessesWS
                {
                    AccessRight = "submitter",
                    Filter = filter,
                    InstanceSummary = "all",
                    IsActivated = "true",
                    Offset = offset,
                    Limit = limit,
                    Processes = "toplevel",
                    Sort = "favorites",
                    ThenSortBy = "name_asc",
                    RoutingObjects = "all",
                    StepFields = "all"
                };

                if (OnlyShowFavorite)
                {
                    _inflightBpWs.Category = "favorite";
                }

                _inflightBpWs.AddResponseCallback(response =>
                {
                    // A request cancelled by a redownload was already replaced; its reply is
                    // ignored.
                    if (!object.ReferenceEquals(response, _inflightBpWs))
                    {
                        return;
                    }

                    _inflightBpWs = null;

                    if (response.HasError)
                    {
                        // Errors are shown only for the first page; rows of later pages are set
                        // back to pending so they can be requested again.
                        if (offset == 0)
                        {
                            response.ShouldShowAlert = false;

                            OnRefreshed(new ErrorEventArgs { Error = response.Error });
                        }
                        else
                        {
                            for (int i = localOffset; i < Math.Min(Rows.Count, localOffset + limit); i++)
                                if (Rows[i] != null) Rows[i].Status = DownloadStatus.Pending;
                        }

                        return;
                    }

                    UpdateDataSource(response.ResponseData.BusinessProcessDCList, offset, limit);
                });

                _inflightBpWs.Send();
            }
            else
            {
                _inflightPaBpWs = new GetPAProcessListWS()
                {
                    limit = limit,
                    offset = offset,
                    query = filter,
                    onlystartable = true,
                    resourceContext = ProjectId
                };

                _inflightPaBpWs.AddResponseCallback(response =>
                {
                    if (!object.ReferenceEquals(response, _inflightPaBpWs))
                    {
                        return;
                    }

                    // The PA request is cleared here so the guard above accepts new calls.
                    _inflightPaBpWs = null;

                    if (response.HasError)
                    {
                        if (offset == 0)
                        {
                            response.ShouldShowAlert = false;

                            OnRefreshed(new ErrorEventArgs { Error = response.Error });
                        }
                        else
                        {
                            for (int i = localOffset; i < Math.Min(Rows.Count, localOffset + limit); i++)
                                if (Rows[i] != null) Rows[i].Status = DownloadStatus.Pending;
                        }

                        return;
                    }

                    UpdatePADataSource(response.ResponseData.Processes, offset, limit);
                });

                _inflightPaBpWs.Send();
            }
        }

        private void CancelRefresh()
        {
            if (_inflightBpCountWs != null)
            {
                _inflightBpCountWs.Cancel();
                _inflightBpCountWs = null;
            }

            if (_inflightBpWs != null)
            {
                _inflightBpWs.Cancel();
                _inflightBpWs = null;
            }

            if (_inflightPaBpWs != null)
            {
                _inflightPaBpWs.Cancel();
                _inflightPaBpWs = null;
            }
        }

        /// <summary>
        /// Download the first page, and clear the current listing. 
        /// </summary>
        public override void RefreshListing()
        {
            RedownloadListing(0);
        }

        /// <summary>
        /// Re-download a listing, pages already downloaded will be cleared and re-download again.
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="limit"></param>
        /// <param name="filter">Query string for filtering results</param>
        public void RedownloadListing(int offset = 0, int limit = 20, string filter = "")
        {
            if (_inflightBpCountWs != null || _inflightBpWs != null || _inflightPaBpWs != null)
            {
                CancelRefresh();
            }

            Initialized = false;
            Filter = filter;
            // Clearing rows and deleted indices together keeps the offset arithmetic in
            // UpdateDataSource consistent.
            Rows.Clear();
            _deletedIndices.Clear(); // reset values
            OnRefreshed();

            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                _inflightBpCountWs = new GetBusinessProcessCountsWS
                {
                    AccessRight = "submitter",
                    Filter = filter
                };

                _inflightBpCountWs.AddResponseCallback(response =>
                {
                    _inflightBpCountWs = null;

                    if (response.HasError)
                    {
                        if (offset == 0)
                        {
                            response.ShouldShowAlert = false;

                            OnRefreshed(new ErrorEventArgs { Error = response.Error });
                        }

                        return;
                    }

                    // Creates one pending placeholder per published (or favourite) process, so
                    // scrolling can ask for any range before data arrives.
                    for (var i = 0; i < (OnlyShowFavorite ? response.ResponseData.CountOfFavoritePublishedBP : response.ResponseData.CountOfPublishedBP); i++)
                        Rows.Add(new Form { Status = DownloadStatus.Pending });

                    Initialized = true;
                    OnRefreshed();

                    DownloadListing(offset, limit, filter);
                });

                _inflightBpCountWs.Send();
            }
            else
            {
                // The PA count is unknown, so one page of placeholders is created and
                // UpdatePADataSource grows or trims the list.
                for (var i = 0; i < limit; i++)
                    Rows.Add(new Form { Status = DownloadStatus.Pending });

                Initialized = true;
                OnRefreshed();

                DownloadListing(offset, limit, filter);
            }
        }

        public override void RefreshPositionRange(int pos1, int pos2)
        {
            if (pos1 < 0 || pos1 >= Rows.Count || pos2 < 0 || pos1 > pos2)
            {
                return;
            }

            if (pos2 >= Rows.Count)
            {
                pos2 = Rows.Count - 1;
            }

            int firstPageIndex = 0;
            int lastPageIndex = -1;

            for (int i = pos1; i <= pos2; i++)
            {
                // Finds the first and last unloaded rows inside the range, and downloads only from
                // the first one onward.
                if (Rows[i] == null || Rows[i].Status == DownloadStatus.Pending)
                {
                    firstPageIndex = i;
                    break;
                }
            }

            for (int i = pos2; i >= pos1; i--)
            {
                if (Rows[i] == null || Rows[i].Status == DownloadStatus.Pending)
                {
                    lastPageIndex = i;
                    break;
                }
            }

            if (firstPageIndex <= lastPageIndex)
            {
                // Requests at least 20 rows. For example, gaps at 5..8 with no earlier removals give offset 5, limit 20.
                var serverOffset = firstPageIndex;
                foreach (var deleted in _deletedIndices.OrderBy(d => d))
                    if (deleted <= serverOffset) serverOffset++;
                DownloadListing(serverOffset, Math.Max(lastPageIndex - firstPageIndex + 1, 20), Filter);
            }
        }

        /// <summary>
        /// Updates this datasource with a list of new data
        /// </summary>
        /// <param name="dcs"></param>
        private void UpdateDataSource(IEnumerable<BusinessProcessDC> dcs, int offset, int limit)
        {
            if (dcs == null)
            {
                return;
            }

            // Server offsets count removed rows, but Rows does not contain them, so the local
            // index is the offset minus earlier deletions.
            var deletedIndicesBefore = _deletedIndices.Count(i => i < offset); // number of rows already removed before this offset

            foreach (var serverProcess in dcs)
            {
                if (offset - deletedIndicesBefore >= Rows.Count)
                {
                    break;
                }

                //that means we've updated the data source with the right amount of processes
                if (limit == 0)
                {
                    break;
                }

                // remove the auto processes from the data.
                if (serverProcess.ProcessList == null || serverProcess.ProcessList.Count == 0 || serverProcess.ProcessList[0].StartModeList == null || serverProcess.ProcessList[0].StartModeList.Count == 0 || serverProcess.ProcessList[0].StartModeList[0].Mode == "Auto")
                {
                    Rows.RemoveAt(offset - deletedIndicesBefore);
                    // Later items in this batch shift left by one local position.
                    deletedIndicesBefore++;
                    _deletedIndices.Add(offset);
                }
                // Create any new nodes in the data source
                else if (Rows[offset - deletedIndicesBefore] == null)
                {
                    Rows[offset - deletedIndicesBefore] = new Form {Entity = serverProcess, Status = DownloadStatus.Successful};
                }
                // Otherwise update the already existing Nodes.
                else
                {
                    Rows[offset - deletedIndicesBefore].Entity = serverProcess;
                    Rows[offset - deletedIndicesBefore].Status = DownloadStatus.Successful;
                }

                offset++;
                limit--;
            }

            OnRefreshed();
        }

        private void UpdatePADataSource(IEnumerable<SimpleProcessDC> dcs, int offset, int limit)
        {
            if (dcs == null)
            {
                return;
            }

            foreach (var serverProcess in dcs)
            {
                if (offset >= Rows.Count)
                {
                    break;
                }

                //that means we've updated the data source with the right amount of processes
                if (limit == 0)
                {
                    break;
                }

                // Create any new nodes in the data source
                if (Rows[offset] == null)
                {
                    Rows[offset] = new Form { PaEntity = serverProcess, Status = DownloadStatus.Successful };
                }
                // Otherwise update the already existing Nodes.
                else
                {
                    Rows[offset].PaEntity = serverProcess;
                    Rows[offset].Status = DownloadStatus.Successful;
                }

                offset++;
                limit--;
            }

            // A batch shorter than 20 is taken as the end of the list, and leftover placeholders
            // are trimmed. A full batch appends 20 more placeholders for the next scroll.
            if (dcs.Count() < 20)
            {
                Rows.RemoveRange(offset, Math.Min(limit, Rows.Count - offset));
            }
            else
            {

                for (var i = 0; i < 20; i++)
                    Rows.Add(new Form { Status = DownloadStatus.Pending });
            }

            OnRefreshed();
        }
    }
}
