/*
 * A view model for a landing screen that lists custom search buttons. Prepare stores the
 * parameter, and Initialize then calls OldStart, which swaps in a new listing for the parameter's
 * ButtonId and starts a refresh. When the listing reports a refresh, OnListingRefreshed re-raises
 * the screen's state properties and rebuilds SearchListing from the listing's button entries.
 * Prepare must run before Initialize, because OldStart and ShowBackButton read the stored
 * parameter.
 */
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Resources;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{
	public class CustomSearchLandingParameter: ContentViewModelParameter
    {
		/// <summary>
		/// Copied onto the listing in OldStart; a null or empty value also hides the back button.
		/// </summary>
		public string ButtonId;
        public CustomSearchLandingParameter()
        {

        }
    }
	public class CustomSearchLandingViewModel : BaseListingViewModel<CustomSearchLandingListing, CustomSearchLandingEntry>, IMvxViewModel<CustomSearchLandingParameter>
    {
        private CustomSearchLandingParameter _parameter;

        public string Title => Strings.UI_HOME;

        public Dictionary<CustomSearchLandingEntry, List<CustomSearchLandingEntry>> NestedListing { get; set; } = new Dictionary<CustomSearchLandingEntry, List<CustomSearchLandingEntry>>();

        public ObservableCollection<CustomSearchLandingEntry> SearchListing { get; set; } = new ObservableCollection<CustomSearchLandingEntry>();

        public CustomSearchLandingViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
        }

        /// <summary>
        /// Re-raises the state properties first, then replaces SearchListing, then updates the menu
        /// and raises the listing-updated event.
        /// </summary>
        private void OnListingRefreshed(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => Initialized);
            RaisePropertyChanged(() => IsLoading);
            RaisePropertyChanged(() => IsEmpty);
            RaisePropertyChanged(() => InitializedAndEmpty);
            RaisePropertyChanged(() => EmptyString);
            RaisePropertyChanged(() => CanShowSelect);
            RaisePropertyChanged(() => ShowBackButton);
            SyncNestedListing();
            NotifyMenuChange();
            OnListingUpdated(EventArgs.Empty);
        }

        public override void NotifyMenuChange()
        {
            base.NotifyMenuChange();
        }

        private void SyncNestedListing()
        {
            // Assigns a new collection rather than filling the existing one, then raises a change
            // notification so a view bound to the old instance picks up the new
            // items.
            SearchListing = InternalListing.GetCustomButtonEntryList();
            RaisePropertyChanged(() => SearchListing);
		}

		public Action GetButtonAction()
		{
			// The action re-prepares and reinitializes this same instance with ButtonId "3", so
			// the screen reloads in place. Being an async lambda run as an Action, the caller
			// cannot await it.
			return new Action(async () =>
			{
				Prepare(new CustomSearchLandingParameter() { ButtonId = "3" });
				await Initialize();
			});
		}

		/// <summary>
		/// Needs Prepare to have run first; if _parameter is null, reading ButtonId throws.
		/// </summary>
		public bool ShowBackButton => !string.IsNullOrEmpty(_parameter.ButtonId);

        public override bool UpArrow => false;

        public override bool DownArrow => false;

        /// <summary>
        /// Assigns parameter values
        /// </summary>
        /// <param name="parameter"></param>
        public void Prepare(CustomSearchLandingParameter parameter)
        {
            _parameter = parameter;
            base.Prepare();
        }
        public override async Task Initialize()
        {
            await base.Initialize();
            OldStart();
        }
 
        /// <summary>
        /// Because this is async void, Initialize returns before the refresh finishes.
        /// </summary>
        public async void OldStart()
        {
            if (InternalListing != null)
            {
                // Detaches the previous listing so a reinitialization leaves only one listing
                // driving OnListingRefreshed.
                InternalListing.Refreshed -= OnListingRefreshed;
            }
            InternalListing = new CustomSearchLandingListing();
            InternalListing.ButtonId = _parameter.ButtonId;
            InternalListing.Refreshed += OnListingRefreshed;
            
            base.OldInit(_parameter);

            await this.RefreshAsTask();
		}

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void Back()
        {
            base.Back();
        }
    }
}
