namespace Obnevio.Mobile.Droid.View.Listing
{
    using Android.Graphics;
    using Android.Views;
    using Android.Widget;
    using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
    using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
    using Obnevio.Mobile.Core.ViewModel.Listing;
    using Obnevio.Mobile.Droid.Util.Converters;
    using MvvmCross;
    using System;

    /// <summary>
    /// This is the adapter for the <see cref="UploadListingView"/>.
    /// </summary>
    /// <seealso cref="Obnevio.Mobile.Droid.View.Listing.EntryListingAdapter{T, TE}" />
    public class UploadListingAdapter : EntryListingAdapter<UploadListingViewModel, UploadListing>
    {
        /// <summary>
        /// The layout inflater
        /// </summary>
        private readonly LayoutInflater _inflater = (LayoutInflater)Android.App.Application.Context.GetSystemService(Android.Content.Context.LayoutInflaterService);

        /// <summary>
        /// Initializes a new instance of the <see cref="UploadListingAdapter"/> class.
        /// </summary>
        /// <param name="vm">The vm.</param>
        public UploadListingAdapter(UploadListingViewModel vm)
            : base(vm)
        {
        }

        /// <summary>
        /// Returns a view that holds the GroupedListingView
        /// </summary>
        /// <param name="entryPosition">An integer storing the group's position.</param>
        /// <param name="convertView">An previously inflated view for reuse if possible.</param>
        /// <param name="parent">The parent ViewGroup the bindable view will eventually reside in. A convenience parameter passed into the 'Inflate' call.</param>
        /// <returns>A view containing a GroupedListingView and filled with the raw view</returns>
        public override View GetNormalView(int entryPosition, View convertView, ViewGroup parent)
        {
            // A recycled row is reused as is; only a null convertView is inflated fresh, so every
            // field below must be reset on each call.
            if (convertView == null)
            {
                convertView = this._inflater.Inflate(Resource.Layout.uploadlisting_row, parent, false);
            }

            // A null entry marks a separator position in the listing.
            var entry = this.ViewModel[entryPosition];
            if (entry == null)
            {
                // The separator is inflated fresh and the recycled row is left unused, so
                // separator views are never reused.
                return this._inflater.Inflate(Resource.Layout.list_separator, parent, false);
            }

            var entryIcon = convertView.FindViewById<ImageView>(Resource.Id.actionItemIcon); // document icon
            // The converter path is asset-relative only after the leading slash is trimmed,
            // because AssetManager.Open rejects rooted paths.
            using var stream = Android.App.Application.Context.Assets.Open(AndroidEntryIconConverter.ConvertPath(entry.SmallIconImage).TrimStart('/'));
            entryIcon.SetImageBitmap(BitmapFactory.DecodeStream(stream, null, new BitmapFactory.Options() { InPurgeable = true }));

            // Entries listed in the manager's exception ids never show the shortcut badge, even
            // when IsShortcut is set; a null exception list means no entry is excluded.
            convertView.FindViewById<ImageView>(Resource.Id.isShortcutIcon).Visibility = ((Mvx.IoCProvider.Resolve<IEntryManager>().ExceptionEntryIds != null) && Mvx.IoCProvider.Resolve<IEntryManager>().ExceptionEntryIds.Contains(entry.Entity.EntryID))
                ? ViewStates.Gone
                : (entry.Entity.IsShortcut ? ViewStates.Visible : ViewStates.Gone);

            // Each badge is set to Visible or Gone on every call so a recycled row never keeps a
            // badge from its previous entry.
            convertView.FindViewById<ImageView>(Resource.Id.isCheckedOutOwnerIcon).Visibility = entry.Entity.IsCheckedOut_Owner ? ViewStates.Visible : ViewStates.Gone;
            convertView.FindViewById<ImageView>(Resource.Id.isCheckedOutNotOwnerIcon).Visibility = entry.Entity.IsCheckedOut_NotOwner ? ViewStates.Visible : ViewStates.Gone;
            convertView.FindViewById<ImageView>(Resource.Id.lockIcon).Visibility = entry.Entity.IsLocked ? ViewStates.Visible : ViewStates.Gone;

            var documentName = convertView.FindViewById<TextView>(Resource.Id.documentName); // document name
            documentName.Text = entry.Entity.Name;
            var percentage = convertView.FindViewById<TextView>(Resource.Id.uploadProgress); // document percentage
            // A completed upload shows the completion text in place of the percentage.
            percentage.Text = entry.IsCompleted ? entry.CompleteString : entry.PercentageString;

            var statusImage = convertView.FindViewById<ImageView>(Resource.Id.uploadStatusImage);
            // Completed wins over every other state; paused shows only when the upload is neither
            // completed nor uploaded to the add-on.
            statusImage.SetImageResource(
                entry.IsCompleted ? Resource.Drawable.uploadstatus_complete : (entry.UploadedToAddon ? Resource.Drawable.check : (entry.IsPaused ? Resource.Drawable.pause : Resource.Drawable.check)));
            return convertView;
        }
    }
}
