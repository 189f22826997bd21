/*
 * Shows the teams listing, raises binding updates when the listing refreshes and opens a task
 * listing for a clicked team. MvvmCross calls Prepare to store the parameter. Initialize then runs
 * base initialization and OldInit. OldInit swaps in a new TeamListing, hooks its Refreshed event,
 * subscribes to task notifications and starts a refresh. Later reassign, claim and release
 * messages refresh the listing again. Dispose drops the messenger subscription.
 */
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;

using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using MvvmCross.Plugin.Messenger;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Resources;
using MvvmCross.Navigation;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    public class TeamListingViewModel : BaseListingViewModel<TeamListing, Team>, IMvxViewModel<ContentViewModelParameter>
    {
        /// <summary>
        /// Kept so Dispose can unsubscribe; null means there is nothing to release.
        /// </summary>
        private MvxSubscriptionToken _taskNotificationToken = null;

        /// <summary>
        /// Set by Prepare and read by Initialize, so Prepare has to run first or OldInit gets null.
        /// </summary>
        private ContentViewModelParameter _parameter = null;

        public string Title
        {
            get
            {
                return Strings.UI_TEAM;
            }
        }

        public override string EmptyString
        {
            get
            {
                return Strings.UI_NO_TEAM_FOUND;
            }
        }

        public IEnumerable<Team> Listing
        {
            get
            {
                return InternalListing.Rows;
            }
        }

        public TeamListingViewModel(IMvxNavigationService navigationService = null) : base(navigationService) { }

        public void Prepare(ContentViewModelParameter parameter)
        {
            _parameter = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            OldInit(_parameter);
        }

        public override void Dispose()
        {
            if (_taskNotificationToken != null)
            {
                Messenger.Unsubscribe<TaskNotificationMessage>(_taskNotificationToken);
                _taskNotificationToken = null;
            }
            base.Dispose();
        }

        public override void OldInit(ContentViewModelParameter p)
        {
            base.OldInit(p);
            // Detaches the handler from the previous listing before replacing it, so a late
            // refresh of the old instance cannot notify this view model.
            if (InternalListing != null)
            {
                InternalListing.Refreshed -= OnListingRefreshed;
            }

            InternalListing = new TeamListing();
            InternalListing.Refreshed += OnListingRefreshed;

            _taskNotificationToken = Messenger.Subscribe<TaskNotificationMessage>(TaskNotificationMessageReceived);
            // Starts loading; results come back through the Refreshed event rather than this call.
            Refresh();
        }



        private void OnListingRefreshed(object sender, EventArgs e)
        {
            // Every derived state property is re-raised so loading, empty and row bindings update
            // together, then the base class reacts through OnListingUpdated.
            RaisePropertyChanged(() => Initialized);
            RaisePropertyChanged(() => IsLoading);
            RaisePropertyChanged(() => IsEmpty);
            RaisePropertyChanged(() => InitializedAndEmpty);
            RaisePropertyChanged(() => Listing);
            OnListingUpdated(e);
        }

        public override void EntryClick(Team entry)
        {
            base.EntryClick(entry);
            // IsPA is true only when PA data exists and no form does. For example, PATeamDC set
            // and FormTeamDC null gives true, while both set gives false. Missing counts become 0,
            // and each present payload is passed on as JSON.
            NavigatePublic<TaskListingViewModel, TaskListingViewModelParameter>(new TaskListingViewModelParameter()
            {
                AvailableCount = entry.MyTaskAvailableCount.GetValueOrDefault(),
                OwnedCount = entry.MyTaskOwnedCount.GetValueOrDefault(),
                IsPA = entry.PATeamDC != null && entry.FormTeamDC == null,
                OldFormJson = entry.FormTeamDC != null ? JsonConvert.SerializeObject(entry.FormTeamDC) : null,
                PAJson = entry.PATeamDC != null ? JsonConvert.SerializeObject(entry.PATeamDC) : null,
                StackType = this.StackType,
                HighlightedChildId = HighlightedChildId, 
                HighlightedGroupId = HighlightedGroupId
            });
        }

        public void TaskNotificationMessageReceived(TaskNotificationMessage msg)
        {
            // Only these three action types change team task counts here; every other type is
            // ignored.
            if (msg.Type == TaskNotiicationActionType.Reassign || msg.Type == TaskNotiicationActionType.Claim || msg.Type == TaskNotiicationActionType.Release)
            {
                Refresh();
            }
        }
    }
}
