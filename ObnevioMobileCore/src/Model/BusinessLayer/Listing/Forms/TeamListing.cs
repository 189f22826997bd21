using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Network.Forms.DataContract.PAForms;
using Obnevio.Mobile.Core.Network.PAForms;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms
{
    /// <summary>
    /// contain all workflow teams.
    /// Updated to work with both Forms and PA. The Forms endpoint UserWebService is used to get team list. 
    /// The PA TeamWebService is used to get team list.
    /// The seperation of common team information is handled in Team.cs. Team.cs contains 2 fields
    /// which are instence of the teams returned from Forms UserWebService and instance of the teams returned from PA TeamWebService.
    /// </summary>
    public class TeamListing : BaseListing<Team>
    {
        /// <summary>
        /// Requests the list of teams. 
        /// </summary>
        public override void RefreshListing()
        {
            // A refresh already in flight wins; a second call is dropped rather than queued, so
            // callers must not expect a fresh request.
            if (IsRefreshing)
            {
                return;
            }

            IsRefreshing = true;
            Initialized = false;

            // Rows are cleared and observers notified before the request is sent, so the UI shows
            // an empty list while waiting.
            Rows.Clear();
            OnRefreshed();

            // The IsPA setting picks the service; each branch fills only its own field on Team
            // (PATeamDC or FormTeamDC), leaving the other null.
            if (MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                GetPATeamListWS ws = new GetPATeamListWS();
                ws.AddResponseCallback((IWebService<IList<SimpleTeamDC>> response) =>
                {
                    // Initialized is set even on error, so an empty list after a failure still
                    // counts as loaded.
                    Initialized = true;
                    if (!response.HasError && response.ResponseData != null)
                    {
                        Rows.AddRange(response.ResponseData.Select(team =>
                        {
                            return new Team()
                            {
                                PATeamDC = team
                            };
                        }));
                    }

                    OnRefreshed();
                    IsRefreshing = false;
                });

                ws.Send();
            }
            else
            {
                GetUserWS ws = new GetUserWS()
                {
                    Sid = MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid,
                    TeamMode = "all",
                    TeamFields = "name,id,description,yourAdminRights,yourMemberRights,myTaskOwnedCount,myTaskAvailableCount",
                    UserFields = "none"
                };

                ws.AddResponseCallback(response =>
                {
                    Initialized = true;
                    // Unlike the PA branch, ResponseData itself is not checked for null here, only
                    // its Teams list.
                    if (!response.HasError && response.ResponseData.Teams != null)
                    {
                        Rows.AddRange(response.ResponseData.Teams.Select(team =>
                        {
                            return new Team()
                            {
                                FormTeamDC = team
                            };
                        }));
                    }

                    OnRefreshed();
                    // IsRefreshing is cleared only inside the callback, so if no response ever
                    // arrives every later refresh is skipped.
                    IsRefreshing = false;
                });

                ws.Send();
            }
        }
    }
}
