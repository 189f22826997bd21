/*
 * Carries the owned and available counts, JSON payloads and an optional IsPA flag into a task
 * listing view model.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel.Document;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    public class TaskListingViewModelParameter : ContentViewModelParameter
    {
        public int OwnedCount { get; set; }
        public int AvailableCount { get; set; }
        public string OldFormJson { get; set; }
        public string PAJson { get; set; }
        /// <summary>
        /// Nullable, so null is a third state distinct from true or false.
        /// </summary>
        public bool? IsPA { get; set; }
    }
}
