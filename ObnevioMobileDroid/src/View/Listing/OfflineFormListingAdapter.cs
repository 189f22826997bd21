/*
 * Binds flat list rows for offline form entries. Each row shows a name, a creation time and an
 * optional selection checkbox, and is highlighted when selected while the menu is active. A null
 * entry at a position is treated as the footer slot and gets a loading view. The row's position is
 * stored as a tag so CheckBoxOnClick can find the entry, toggle it through the view model and
 * redraw the checkbox and background.
 */
using System;

using Android.App;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.Constants;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.ViewModel.Listing;
using NLog;
using Android.Graphics;
using Android.Views.Animations;

namespace Obnevio.Mobile.Droid.View.Listing
{
    using View = Android.Views.View;

    public class OfflineFormListingAdapter : BaseListingAdapter<OfflineFormListingViewModel, OfflineFormListing, OfflineFormEntity>
    {
        /// <summary>
        /// This inflater is used for both the footer and the entry rows.
        /// </summary>
        readonly LayoutInflater _layoutInflater = (LayoutInflater)Application.Context.GetSystemService(Application.LayoutInflaterService);

        public OfflineFormListingAdapter(OfflineFormListingViewModel viewModel) : base (viewModel)
        {

        }

        public override View GetNormalView(int entryPosition, View convertView, ViewGroup parent)
        {
            // The view model's indexer yields null for the footer slot, and a fresh loading view
            // is inflated for it every time.
            OfflineFormEntity ofe = ViewModel[entryPosition];
            if (ofe == null)
            {
                // Footer 
                return _layoutInflater.Inflate(Resource.Layout.ListLoading, parent, false);
            }

            // A recycled view is reused only if it is an entry row; a recycled loading footer has
            // no nameTextView, so a new entry row is inflated in its place.
            if (convertView == null || convertView.FindViewById<TextView>(Resource.Id.nameTextView) == null)
            {
                convertView = _layoutInflater.Inflate(Resource.Layout.OfflineFormListingEntry, parent, false);
                Button btnCheckbox = convertView.FindViewById<Button>(Resource.Id.entry_checkbox_button);
                // The click handler is attached only when a row is inflated, which gives each row
                // one subscription that stays with it through reuse.
                btnCheckbox.Click += CheckBoxOnClick;
                
            }
            convertView.FindViewById<TextView>(Resource.Id.nameTextView).Text = ofe.DisplayName;
            convertView.FindViewById<TextView>(Resource.Id.TextViewFileActivity).Text = ofe.CreateTimeString;

            CheckBox addToFoldersCheckBox = convertView.FindViewById<CheckBox>(Resource.Id.entry_checkbox);
            View checkBoxView = convertView.FindViewById<Button>(Resource.Id.entry_checkbox_button);
            // The checkbox and its overlay button are shown or hidden together according to
            // ShouldShowCheckbox.
            checkBoxView.Visibility = addToFoldersCheckBox.Visibility = ViewModel.ShouldShowCheckbox ? ViewStates.Visible : ViewStates.Gone;
            // The tag is the plain entry position, for example "7", and CheckBoxOnClick parses it
            // back to index ViewModel.
            checkBoxView.Tag = addToFoldersCheckBox.Tag = entryPosition.ToString();
            addToFoldersCheckBox.Checked = ViewModel.IsEntrySelected(ofe);
            addToFoldersCheckBox.SetButtonDrawable(Resource.Drawable.LichtensteinCheckbox); 

            if (ViewModel.ShouldShowMenu)
            {
                convertView.SetBackgroundResource(addToFoldersCheckBox.Checked ? Resource.Color.RowSelect : Resource.Color.Row);
            }
            else
            {
                convertView.SetBackgroundResource(Resource.Color.Row);
            }

            return convertView;
        }

        public void CheckBoxOnClick(object sender, EventArgs eventArgs)
        {

            // The button's parent must be a RelativeLayout that contains the checkbox; otherwise
            // the tap is ignored.
            CheckBox checkBox = ((((sender as Button)?.Parent as RelativeLayout))?.FindViewById<CheckBox>(Resource.Id.entry_checkbox));
            if (checkBox != null)
            {
                int position = int.Parse(checkBox.Tag.ToString());
                // The checked state is re-read from IsEntrySelected after the toggle, so the
                // checkbox shows the view model's result and not a local flip.
                ViewModel.ToggleItemCommand.Execute(ViewModel[position]);
                checkBox.Checked = ViewModel.IsEntrySelected(ViewModel[position]);
                (checkBox.Parent?.Parent as ViewGroup)?.SetBackgroundResource(checkBox.Checked ? Resource.Color.RowSelect : Resource.Color.Row);
            }
        }
    }
}
