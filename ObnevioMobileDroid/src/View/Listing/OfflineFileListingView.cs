/*
 * Hosts the offline file listing screen as a bound fragment: it inflates the layout, supplies an
 * OfflineFileListingAdapter, and wires the title-bar, refresh and add buttons once the activity
 * exists. The add button animates a dropdown whose options each call ToggleDropdownMenu. The
 * new-edoc option opens a system chooser for any openable file and offers a sound-recorder intent
 * alongside. When the chooser returns OK, OnActivityResult falls back through several sources to
 * find a MIME type, then queues an offline edoc import under the view model's ParentId. Each
 * resume refreshes the listing and calls EnsureAuthenticated, and a non-selectable footer row is
 * kept attached to the list.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Offline;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;
using Application = Android.App.Application;

namespace Obnevio.Mobile.Droid.View.Listing
{
    using View = Android.Views.View;

    public class OfflineFileListingView : BaseListingView<OfflineFileListingViewModel, OfflineFileListing, File>, View.IOnClickListener
    {
        private Button _addEdocButton;
        private ImageButton _refreshButton;
        private ImageButton _addButton;
        private LinearLayout _dropdownMenu;
        private LinearLayout _dropdownMenuOverlay;
        /// <summary>
        /// Built on the first OnActivityCreated and reused for every chooser launch.
        /// </summary>
        private Intent _fileChooserIntent;

        /// <summary>
        /// Request code passed to StartActivityForResult and matched in OnActivityResult to
        /// recognise the chooser's result.
        /// </summary>
        const int FileChooserCode = 0;

        /// <summary>
        /// Footer row created in OnActivityCreated; UpdateListing re-attaches it whenever the list
        /// has no footer.
        /// </summary>
        private View _footerView;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The layout is inflated through the binding context so its bindings attach to this
            // fragment's view model.
            return this.BindingInflate(Resource.Layout.offline_file_listing, null);
        }

        protected override BaseListingAdapter<OfflineFileListingViewModel, OfflineFileListing, File> NewAdapter()
        {
            return new OfflineFileListingAdapter(ViewModel);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The guard keeps the existing intent if OnActivityCreated runs again on the same
            // fragment instance.
            if(_fileChooserIntent == null)
            {
                _fileChooserIntent = new Intent(Intent.ActionGetContent);
                _fileChooserIntent.SetType("*/*");
                _fileChooserIntent.AddCategory(Intent.CategoryOpenable);
            }

            // Menu
            var menuButton = View.FindViewById<ImageButton>(Resource.Id.menu_button);
            if (menuButton != null)
            {
                // The menu button and the title text both toggle the menu owner's menu; either one
                // may be absent from the layout.
                menuButton.Click += (s, e) => MenuOwner.ToggleMenu();
            }

            // Title bar
            var titleView = View.FindViewById<TextView>(Resource.Id.title_bar_title);
            if(titleView != null)
            {
                titleView.Click += (sender, args) => MenuOwner.ToggleMenu();
            }

            // Refresh
            _refreshButton = View.FindViewById<ImageButton>(Resource.Id.refresh_button);
            _refreshButton.Click += (s, e) => ViewModel.RefreshCommand.Execute(null);

            // New folder
            var addFolderButton = View.FindViewById<Button>(Resource.Id.add_folder);
            addFolderButton.Click += (sender, args) => ToggleDropdownMenu();

            // New edoc
            _addEdocButton = View.FindViewById<Button>(Resource.Id.add_edoc);
            _addEdocButton.Click += (s, e) =>
            {
                try
                {
                    // The chooser lists apps that can return any openable file. The record-sound
                    // intent is added as an extra initial choice so recording appears next to
                    // those apps.
                    Intent chooserIntent = Intent.CreateChooser(_fileChooserIntent, ViewModel.NewEdocTitle);
                    Intent recordSoundIntent = new Intent(MediaStore.Audio.Media.RecordSoundAction);
                    chooserIntent.PutExtra(Intent.ExtraInitialIntents, new IParcelable[] { recordSoundIntent });
                    StartActivityForResult(chooserIntent, FileChooserCode);
                }
                catch(Exception ex)
                {
                    // A failed launch is reported through the error reporter. The finally block
                    // toggles the dropdown whether or not the chooser started.
                    Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(ex.Message);
                }
                finally
                {
                    ToggleDropdownMenu();
                }
            };

            // Take picture
            var takePictureButton = (Button)View.FindViewById(Resource.Id.take_picture);
            // The picture and audio options only toggle the dropdown; they start no capture.
            takePictureButton.Click += (sender, args) =>
            {
                ToggleDropdownMenu();
            };

            // Record audio
            var recordAudioButton = View.FindViewById<Button>(Resource.Id.record_audio);
            recordAudioButton.Click += (sender, args) =>
            {
                ToggleDropdownMenu();
            };

            // Dropdown menu overlay.
            _dropdownMenu = View.FindViewById<LinearLayout>(Resource.Id.listing_view_dropdown_menu);
            _dropdownMenuOverlay = View.FindViewById<LinearLayout>(Resource.Id.dropdown_menu_overlay);
            // Tapping the overlay outside the menu calls OnClick, which toggles the overlay.
            _dropdownMenuOverlay.SetOnClickListener(this);

            // Add to Obnevio Button.
            _addButton = View.FindViewById<ImageButton>(Resource.Id.add_button);
            _addButton.Click += (sender, args) =>
            {
                // The overlay's visibility decides the direction. When it is gone, the menu
                // animates in and both views are shown; otherwise the hide animation plays and
                // both are set to gone.
                if (_dropdownMenuOverlay.Visibility == ViewStates.Gone)
                {
                    _dropdownMenu.StartAnimation(AnimationUtils.LoadAnimation(Activity, Resource.Animation.menu_show));
                    _dropdownMenu.Visibility = _dropdownMenuOverlay.Visibility = ViewStates.Visible;
                }
                else
                {
                    _dropdownMenu.StartAnimation(AnimationUtils.LoadAnimation(Activity, Resource.Animation.menu_hide));
                    _dropdownMenu.Visibility = _dropdownMenuOverlay.Visibility = ViewStates.Gone;
                }
            };

            // The overlay starts hidden so the first tap on the add button takes the show branch.
            _dropdownMenuOverlay.Visibility = ViewStates.Gone;

            _footerView = this.BindingInflate(Resource.Layout.space_item_footer, null);
            // Passing false for isSelectable keeps the footer from reacting to taps. The
            // null-conditional skips the call if the list view is not set yet.
            _groupListView?.AddFooterView(_footerView, null, false);
        }

        //refresh data everytime resume
        public override void OnResume()
        {
            base.OnResume();
            if (ViewModel != null)
            {
                // Runs on every resume, including the return from the file chooser.
                ViewModel.RefreshCommand.Execute(null);
                ViewModel.EnsureAuthenticated();
            }
        }


        protected override void UpdateListing()
        {
            base.UpdateListing();
            // A FooterViewsCount of zero means the footer is missing, so it is added again. A
            // higher count leaves it alone, which avoids a duplicate footer.
            if (_groupListView != null && _groupListView.FooterViewsCount == 0)
            {
                _groupListView.AddFooterView(_footerView, null, false);
            }

            if(ActiveAdapter != null)
            {
                ActiveAdapter.NotifyDataSetChanged();
            }
        }

        public override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {

            // Only an OK result for the chooser request is handled; canceled results and other
            // requests go straight to the base call.
            if (requestCode == FileChooserCode && resultCode == Result.Ok)
            {
                //The attachment app may not return the correct mimetype. Therefore, we need to perform some checks.
                string mimeType = data.Type;
                // The returned intent's Type is tried first. A null or blank value falls through
                // to the content resolver.
                if (string.IsNullOrWhiteSpace(mimeType))
                {
                    //first lets try to get the mimetype from the file provider. This is the primary/ preferred method
                    Android.Database.ICursor cursor = null;
                    try
                    {
                        // Reads the MIME type column from the first row of a query on the returned
                        // URI. A missing column or an empty result leaves mimeType blank. A null
                        // cursor makes the next line throw, and that exception, like any other
                        // here, is logged as a warning when a log utility is registered.
                        cursor = Application.Context.ContentResolver.Query(data.Data, null, null, null, null);
                        var mimeTypeIndex = cursor.GetColumnIndex(DocumentsContract.Document.ColumnMimeType);
                        if (cursor.MoveToFirst() && mimeTypeIndex >= 0)
                        {
                            mimeType = cursor.GetString(mimeTypeIndex);
                        }
                    }
                    catch(Exception ex)
                    {
                        if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                        {
                            Mvx.IoCProvider.Resolve<INLogUtil>().Warn(ex.Message);
                        }
                    }
                    finally
                    {
                        // Closing in finally releases the cursor both on success and after an
                        // exception.
                        cursor?.Close();
                    }
                }

                if (string.IsNullOrWhiteSpace(mimeType))
                {
                    //the file provider failed to get the mimeType from the cursor, there are a few other ways we can get the mimetype
                    if (data.DataString.StartsWith(MediaStore.Images.Media.ExternalContentUri.ToString()) || data.DataString.StartsWith(MediaStore.Images.Media.InternalContentUri.ToString()))
                    {
                        mimeType = "image/*";
                    }
                    else if (data.DataString.StartsWith(MediaStore.Audio.Media.ExternalContentUri.ToString()) || data.DataString.StartsWith(MediaStore.Audio.Media.InternalContentUri.ToString()))
                    {
                        mimeType = "audio/*";
                    }
                    else if (data.DataString.StartsWith(MediaStore.Video.Media.ExternalContentUri.ToString()) || data.DataString.StartsWith(MediaStore.Video.Media.InternalContentUri.ToString()))
                    {
                        mimeType = "video/*";
                    }
                    else if (data.DataString.ToLower().EndsWith(".pdf"))
                    {
                        mimeType = "application/pdf";
                    }
                    else
                    {
                        mimeType = "application/*";
                    }
                }
                

                // The import is queued with the raw URI string as Path and the resolved MIME type.
                // ParentId places the new edoc under the folder currently listed.
                UrlViewModel.Queue(new ImportEdocContext()
                {
                    Type = ImportContextType.EdocOffline,
                    ParentId = ViewModel.ParentId,
                    Path = data.DataString,
                    MimeType = mimeType
                });
            }

            // The base method runs for every request so it still receives the results it handles.
            base.OnActivityResult(requestCode, resultCode, data);
        }
        
        public void OnClick(View v)
        {
            ToggleDropdownMenu();
        }

        private void ToggleDropdownMenu()
        {
            if (_dropdownMenuOverlay != null)
            {
                // Only the overlay's visibility flips between visible and gone; _dropdownMenu is
                // not touched here. The null check covers calls made before OnActivityCreated has
                // found the overlay.
                _dropdownMenuOverlay.Visibility = (_dropdownMenuOverlay.Visibility == ViewStates.Visible)
                    ? ViewStates.Gone
                    : ViewStates.Visible;
            }
        }
    }
}
