using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using MvvmCross;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms
{

    public class DraftListing: BaseListing<Draft>
    {
        /// <summary>
        /// Filter to apply when getting user drafts.
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// Sets the draft to highlight. All Draft entities have a "sid", which should match the draft's sid
        /// line, and will set the ShouldHighlight flag to true for that draft. This is mainly used when sid 
        /// changes and force-refresh wants to highlight that draft, which is currently in a subform directly.   
        /// </summary>
        /// <param name="draft">A reference to the draft that is currently being highlighted</param>
        public void SetHighlightDraft(ref Draft draft)
        {
            // If it's already in the datasource, the caller can already do what it wants 
            if (Rows.Contains(draft))
            {
                return;
            }

            // Match using the ResumeId (which should be same as sid) from the subform. 
            // Then set the new draft to highlight. This is currently an O(n) set.
            foreach (Draft currentDraft in Rows)
            {
                if (currentDraft.ResumeId != draft.ResumeId)
                {
                    continue;
                }
                currentDraft.ShouldHighlight = true;
                // Only the first row with the same ResumeId is highlighted.
                draft = currentDraft;
                return;
            }
        }

        public override void RefreshListing()
        {
            if (IsRefreshing)
            {
                return;
            }

            IsRefreshing = true;

            Initialized = false;
            Rows.Clear();

            // With no form server session (blank sid) the listing is marked empty and initialized
            // with no request sent.
            string sid = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid;

            if (string.IsNullOrWhiteSpace(sid))
            {
                Initialized = true;
                IsRefreshing = false;
            }
            else
            {
                var ws = new GetUserWS
                {
                    Sid = sid,
                    DraftMode = "all",
                    UserFields = "none",
                    WorkerResumeFields = "all",
                    WorkerResumeMode = "all"
                };

                ws.AddResponseCallback(response =>
                {
                    if (response.HasError)
                    {
                        response.ShouldShowAlert = false;
                        // Errors are reported through the Refreshed event instead of an alert.
                        OnRefreshed(new ErrorEventArgs { Error = ws.Error });

                        IsRefreshing = false;
                        return;
                    }

                    // re-initialize data if previously empty.
                    if (response.ResponseData.Drafts == null)
                    {
                        response.ResponseData.Drafts = new List<DraftDC>();
                    }

                    // add a pending row for each returned draft
                    for (int i = 0; i < response.ResponseData.Drafts.Count; i++)                                        
                        Rows.Add(new Draft { Status = DownloadStatus.Pending });

                    Initialized = true;

                    // Each placeholder is filled in place, in the same order the server returned
                    // the drafts.
                    UpdateDataSourceFromDrafts(response.ResponseData.Drafts);
                    OnRefreshed();

                    IsRefreshing = false;
                });

                ws.Send();
            }

            // Fires right away so the view shows the cleared, loading state; the callback fires
            // again when data arrives.
            OnRefreshed();
        }

        public Draft GetNextTask(string entryId)
        {
            // Run checks
            if (Rows.Count <= 1 || Rows[Rows.Count - 1].KeyId == null ||
                entryId == Rows[Rows.Count - 1].KeyId)
            {
                return null;
            }

            // Check all tasks except last
            for (int i = 0; i < Rows.Count; i++)
            {
                if (entryId == Rows[i].KeyId)
                {
                    // Cannot go out of range, because a match on the last row was already returned
                    // above.
                    return Rows[i + 1];
                }
            }
            return null;
        }

        /// <summary>
        /// Updates this datasource with a list of new data
        /// </summary>
        /// <param name="dcs"></param>
        private void UpdateDataSourceFromDrafts(IEnumerable<DraftDC> dcs)
        {
            if (dcs == null)
            {
                return;
            }

            int offset = 0;
            foreach (var serverDraft in dcs)
            {
                // Rights should be calculated whenever a server draft is created.
                if (serverDraft.WorkerResume != null)
                {
                    serverDraft.WorkerResume.CalculateRights();
                }

                // Create any new nodes in the data source
                if (Rows[offset] == null)
                {
                    Rows[offset] =  new Draft
                    {
                        Entity = serverDraft,
                        Status = DownloadStatus.Successful
                    };

                } else
                // Otherwise update the already existing Nodes.
                {
                    Rows[offset].Entity = serverDraft;
                    Rows[offset].Status = DownloadStatus.Successful;
                }
                offset++;
            }

            OnRefreshed();
        }
    }
}
