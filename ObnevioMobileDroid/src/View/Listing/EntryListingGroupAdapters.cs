/*
 * Defines two adapter bases for entry listings: a grouped one built on GroupListAdapter and a flat
 * one built on BaseListingAdapter. Both carry the same check-button handler. It finds the row's
 * checkbox through the button's parent RelativeLayout and parses the position from the checkbox's
 * string tag. It then calls ToggleEntrySelection with false and flips the checkbox locally. The
 * two differ only in the checkbox id they look up.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Obnevio.Mobile.Droid.View.Listing
{
    public class BaseEntryListingGroupAdapter<TViewModel, TListing, TEntry, TEntryEntity> : GroupListAdapter<TViewModel, TListing, TEntry> where TViewModel : BaseEntryListingViewModel<TListing, TEntry, TEntryEntity> where TListing : BaseEntryListing<TEntry, TEntryEntity> where TEntry : Core.Model.BusinessLayer.BaseEntry<TEntryEntity> where TEntryEntity : IBaseEntryEntity
    {
        public BaseEntryListingGroupAdapter(Context context) : base(context)
        {
        }

        public BaseEntryListingGroupAdapter(Context context, MvvmCross.Platforms.Android.Binding.BindingContext.IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }

        /// <summary>
        /// The grouped rows look up the checkbox by Resource.Id.CheckBox. The box is flipped
        /// locally instead of being read back from the view model, so it assumes the toggle always
        /// changes the selection.
        /// </summary>
        public void SelectCheckBoxOnClick(object sender, EventArgs e)
        {
            var parent = ((Button)sender).Parent as RelativeLayout;
            var checkbox = parent?.FindViewById<CheckBox>(Resource.Id.CheckBox);
            if (checkbox != null)
            {
                ViewModel.ToggleEntrySelection(ViewModel[int.Parse(checkbox.Tag.ToString())], false);
                checkbox.Checked = !checkbox.Checked;
            }
        }
    }

    /// <summary>
    /// Adds no rendering of its own; subclasses such as EntryListingAdapter build the rows and
    /// attach SelectCheckBoxOnClick to their check buttons.
    /// </summary>
    public abstract class BaseEntryListingAdapter<TViewModel, TListing, TEntry, TEntryEntity> : BaseListingAdapter<TViewModel, TListing, TEntry> where TViewModel : BaseEntryListingViewModel<TListing, TEntry, TEntryEntity> where TListing : BaseEntryListing<TEntry, TEntryEntity> where TEntry : Core.Model.BusinessLayer.BaseEntry<TEntryEntity> where TEntryEntity : IBaseEntryEntity
    {
        protected BaseEntryListingAdapter(TViewModel viewModel) : base(viewModel)
        {
        }

        /// <summary>
        /// The flat rows look up check_cell, whose tag EntryListingAdapter sets to the position
        /// string before attaching this handler.
        /// </summary>
        public void SelectCheckBoxOnClick(object sender, EventArgs e)
        {
            var parent = ((Button)sender).Parent as RelativeLayout;
            var checkbox = parent?.FindViewById<CheckBox>(Resource.Id.check_cell);
            if (checkbox != null)
            {
                ViewModel.ToggleEntrySelection(ViewModel[int.Parse(checkbox.Tag.ToString())], false);
                checkbox.Checked = !checkbox.Checked;
            }
        }
    }
}
