/*
 * Fragment that shows the local file listing and lets the user add files, record audio and
 * refresh. OnCreateView inflates the layout and finds the two lists, then OnActivityCreated builds
 * the file chooser intent, wires every button it finds, hides the dropdown overlay and attaches
 * the offline prompt footer. Subscriptions are paired with the lifecycle: property changes from
 * OnViewModelSet to OnDestroy, and grouped-listing refreshes from OnResume to OnPause. Files
 * picked through the chooser come back in OnActivityResult and are queued as import contexts,
 * while UpdateListing keeps the footer in step with the listing type.
 */
using System;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Offline;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.Util;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Droid.View.Listing
{
    using View = Android.Views.View;

    public class LocalFileListingView : BaseListingView<LocalFileListingViewModel, LocalFileListing, LocalFile>,
        View.IOnClickListener
    {
        /// <summary>
        /// Button fields are looked up in OnActivityCreated and stay null when the layout lacks the
        /// matching id; every use checks for that.
        /// </summary>
        private Button _addEdocButton;
        private Button _addAudioButton;
        private ImageButton _refreshButton;
        private ImageButton _addButton;
        private LinearLayout _dropdownMenu;
        private RelativeLayout _dropdownMenuOverlay;
        /// <summary>
        /// Both list fields are set in OnCreateView, so OnActivityCreated and UpdateListing can
        /// read them; either may be null if the layout does not contain it.
        /// </summary>
        private GroupListView _offlineGroupListView;
        private ListView _listView;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Let the super handle the default view creation.
            base.OnCreateView(inflater, container, savedInstanceState);

            // Get the view for this fragment.
            var view = this.BindingInflate(Resource.Layout.fragment_file_listing, null);

            _offlineGroupListView = view.FindViewById<GroupListView>(Resource.Id.offline_group);
            _listView = view.FindViewById<ListView>(Resource.Id.list);

            return view;
        }

        protected override BaseListingAdapter<LocalFileListingViewModel, LocalFileListing, LocalFile> NewAdapter()
        {
            // Binds the adapter to this view's view model, so the adapter's ListingType switch
            // follows the same state as the footer logic here.
            return new LocalFileListingAdapter(ViewModel);
        }

        /// <summary>
        /// Built once in OnActivityCreated and reused by the add-edoc button; stays null until
        /// then.
        /// </summary>
        private Intent _fileChooserIntent;
        /// <summary>
        /// The same request code is used for the file chooser and the audio recorder chooser, so
        /// OnActivityResult handles results from both in the same way.
        /// </summary>
        private const int FileChooserCode = 0;
        /// <summary>
        /// One footer instance is shared by both lists; UpdateListing adds and removes this exact
        /// object.
        /// </summary>
        private View _footerView;

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            try
            {
                base.OnActivityCreated(savedInstanceState);
            }
            catch (Exception e)
            {
                // Wraps any failure from the base call so the cause stays attached as the inner
                // exception.
                throw new Exception("Exception in base.OnActivityCreated()", e);
            }

            if (View == null)
            {
                // Without a root view nothing can be looked up, so all wiring below is skipped.
                return;
            }

            if (_fileChooserIntent == null)
            {
                // Asks for any openable content of any MIME type and allows picking several items
                // at once, which is why OnActivityResult handles both a single Uri and ClipData.
                _fileChooserIntent = new Intent(Intent.ActionGetContent);
                _fileChooserIntent.SetType("*/*");
                _fileChooserIntent.PutExtra(Intent.ExtraAllowMultiple, true);
                _fileChooserIntent.AddCategory(Intent.CategoryOpenable);
            }

            var menuToggle = View.FindViewById<ImageButton>(Resource.Id.menu_toggle);
            if (menuToggle != null)
            {
                menuToggle.Click += OnMenuToggleClicked;
            }

            var menuToggleText = View.FindViewById<TextView>(Resource.Id.menu_toggle_text);
            if (menuToggleText != null)
            {
                menuToggleText.Click += OnMenuToggleTextClicked;
            }

            _refreshButton = View.FindViewById<ImageButton>(Resource.Id.RefreshButton);
            if (_refreshButton != null)
            {
                _refreshButton.Click += RefreshButtonOnClick;
            }

            var takePhotoButton = View.FindViewById<Button>(Resource.Id.takePhotoButton);
            if (takePhotoButton != null)
            {
                takePhotoButton.Click += OnTakePhotoButtonClicked;
            }

            // Add file button
            _addEdocButton = View.FindViewById<Button>(Resource.Id.addEdocButton);
            if (_addEdocButton != null)
            {
                _addEdocButton.Click += OnAddEdocButtonClicked;
            }

            // Add audio button
            _addAudioButton = View.FindViewById<Button>(Resource.Id.addAudioButton);
            if (_addAudioButton != null)
            {
                _addAudioButton.Click += AddAudioButtonOnClick;
            }

            // CreateFolderButton
            var createFolderButton = View.FindViewById<Button>(Resource.Id.createFolderButton);
            if (createFolderButton != null)
            {
                createFolderButton.Click += OnCreateFolderButtonClicked;
            }

            View exitButton = View.FindViewById<Button>(Resource.Id.exitButton);
            if (exitButton != null)
            {
                exitButton.Click += ExitButton_Click;
            }

            // Dropdown menu
            _dropdownMenu = View.FindViewById<LinearLayout>(Resource.Id.dropdown_menu);
            _dropdownMenuOverlay = View.FindViewById<RelativeLayout>(Resource.Id.dropdownOverlay);
            if (_dropdownMenuOverlay != null)
            {
                _dropdownMenuOverlay.SetOnClickListener(this);
                // The overlay starts hidden; clicks on it reach OnClick, which toggles it closed
                // again.
                _dropdownMenuOverlay.Visibility = ViewStates.Gone;
            }

            _addButton = View.FindViewById<ImageButton>(Resource.Id.reposAddButton);
            if (_addButton != null)
            {
                _addButton.Click += ToggleDropDown;
            }

            if (ViewModel != null && ViewModel.ShowAllEntries && MenuOwner != null && MenuOwner.Menu != null)
            {
                // When all entries are shown, touch on the sliding menu's main area is turned off.
                MenuOwner.Menu.TouchModeAbove = SlidingMenuSharp.TouchMode.None;
            }

            _footerView = this.BindingInflate(Resource.Layout.cell_offline_prompt, null);
            if (_offlineGroupListView != null)
            {
                if (_offlineGroupListView.Visibility == ViewStates.Visible && ViewModel.ListingType == LocalFileType.OfflineFile)
                {
                    // The footer is not selectable and is added only when this list is visible and
                    // the listing type is OfflineFile.
                    _offlineGroupListView.AddFooterView(_footerView, null, false);
                }

                // The group adapter gets the offline child view model; if ViewModel is null the
                // adapter's ViewModel is null too.
                _offlineGroupListView.GroupAdapter =
                    new OfflineGroupListingAdapter(Application.Context,
                        BindingContext as IMvxAndroidBindingContext)
                    {
                        ViewModel = ViewModel?.OfflineListingViewModel
                    };
            }

            if (_listView != null && _listView.Visibility == ViewStates.Visible && ViewModel.ListingType == LocalFileType.OfflineFile)
            {
                _listView.AddFooterView(_footerView, null, false);
            }

            View uploadQueueButton = View.FindViewById<LinearLayout>(Resource.Id.edoc_queue_button);
            if (uploadQueueButton != null)
            {
                uploadQueueButton.Click += UploadQueueButton_Click;
            }

            View audioQueueButton = View.FindViewById<LinearLayout>(Resource.Id.audio_queue_button);
            if (audioQueueButton != null)
            {
                audioQueueButton.Click += AudioQueueButton_Click;
            }
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            if (ViewModel != null)
            {
                // Removed again in OnDestroy.
                ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
            }
        }

        protected override void UpdateListing()
        {
            base.UpdateListing();
            if (_offlineGroupListView != null && _offlineGroupListView.Visibility == ViewStates.Visible)
            {
                // FooterViewsCount guards against adding the shared footer twice. OfflineFile adds
                // it, Offline removes it, and any other type leaves the footer as it is.
                if (_offlineGroupListView.FooterViewsCount == 0 && ViewModel.ListingType == LocalFileType.OfflineFile)
                {
                    _offlineGroupListView.AddFooterView(_footerView, null, false);
                }
                else if (_offlineGroupListView.FooterViewsCount > 0 && ViewModel.ListingType == LocalFileType.Offline)
                {
                    _offlineGroupListView.RemoveFooterView(_footerView);
                }
            }

            if (_listView != null && _listView.Visibility == ViewStates.Visible)
            {
                if (_listView.FooterViewsCount == 0 && ViewModel.ListingType == LocalFileType.OfflineFile)
                {
                    _listView.AddFooterView(_footerView, null, false);
                }
                else if (_listView.FooterViewsCount > 0 && ViewModel.ListingType == LocalFileType.Offline)
                {
                    _listView.RemoveFooterView(_footerView);
                }
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            if (ViewModel != null)
            {
                ViewModel.PropertyChanged -= ViewModelOnPropertyChanged;
            }
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == nameof(ViewModel.ShouldShowMenu) && View != null)
            {
                var sideMenuToggle = View.FindViewById<LinearLayout>(Resource.Id.menu_toggle_layout);
                // Recolours the menu toggle background with the primary colour whenever
                // ShouldShowMenu changes.
                sideMenuToggle.SetBackgroundColor(new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(Context, Resource.Color.primary)));
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            if (ViewModel != null)
            {
                // Subscribed only while resumed, so refreshes raised during a pause do not touch
                // the list; then a refresh is started and authentication is checked each time the
                // fragment resumes.
                ViewModel.GroupedListingRefreshed += ViewModelOnGroupedListingRefreshed;
                ViewModel.RefreshCommand.Execute(null);
                ViewModel.EnsureAuthenticated();
            }
        }

        public override void OnPause()
        {
            base.OnPause();

            if (ViewModel != null)
            {
                ViewModel.GroupedListingRefreshed -= ViewModelOnGroupedListingRefreshed;
            }
        }

        /// <summary>
        /// Android OS onActivityResult event handler
        /// </summary>        
        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Only successful results for the shared request code are handled; every result still
            // goes to the base class afterwards.
            if (requestCode == FileChooserCode && resultCode == Result.Ok)
            {
                // ClipData is read only on API level 16 or higher; on older levels the single-Uri
                // path is always taken.
                ClipData clipData = (int) Build.VERSION.SdkInt >= 16 ? data.ClipData : null;
                if (clipData == null)
                {
                    var selectedFileMimeType = data.Type;
                    if (string.IsNullOrWhiteSpace(selectedFileMimeType))
                    {
                        // Falls back to deriving the MIME type from the Uri when the intent
                        // carries no type.
                        selectedFileMimeType = UrlUtil.GetMimeType(data.Data);
                    }

                    // For intents that have a single file:
                    // The single file may be a file, a folder, or an edoc type, have to handle all possiblities
                    // We use the FilesListView for everything because the GetDirectories will return 
                    // an empty list for files and we will get a single dirent, OR GetDirectories will
                    // return the folder contents if the single file is a folder.
                    UrlViewModel.Queue(new ImportEdocContext
                    {
                        Type = ImportContextType.EdocOffline,
                        ParentId = ViewModel.ParentId,
                        Path = data.DataString,
                        MimeType = selectedFileMimeType,
                        LastModified = UrlUtil.GetLastModified(data.Data)
                    });
                }
                else
                {
                    // For intents that have an array of files
                    for (int i = 0; i < clipData.ItemCount; i++)
                    {

                        Android.Net.Uri uri = clipData.GetItemAt(i).Uri;

                        // The MIME type starts empty, so the check below always passes and the
                        // type is always derived from each item's Uri.
                        var selectedFileMimeType = "";
                        if (string.IsNullOrWhiteSpace(selectedFileMimeType))
                        {
                            selectedFileMimeType = UrlUtil.GetMimeType(uri);
                        }

                        UrlViewModel.Queue(new ImportEdocContext
                        {
                            Type = ImportContextType.EdocOffline,
                            ParentId = ViewModel.ParentId,
                            Path = uri.Scheme + ":" + uri.EncodedSchemeSpecificPart,
                            MimeType = selectedFileMimeType,
                            GenerateImage = false,
                            GenerateText = false,
                            LastModified = UrlUtil.GetLastModified(uri)
                        });
                    }
                }
            }

            base.OnActivityResult(requestCode, resultCode, data);
        }

        #region IOnClickListener implementation

        public void OnClick(View v)
        {
            // Clicking the overlay only flips the overlay's visibility; the dropdown menu itself
            // is not animated here.
            ToggleDropdownMenu();
        }

        #endregion

        private void ToggleDropdownMenu()
        {
            if (_dropdownMenuOverlay != null)
            {
                // Gone becomes Visible and anything else becomes Gone.
                _dropdownMenuOverlay.Visibility = _dropdownMenuOverlay.Visibility == ViewStates.Visible ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        private void HideDropdownMenu()
        {
            // Does nothing when the overlay is already hidden or absent.
            if (_dropdownMenuOverlay != null && _dropdownMenuOverlay.Visibility == ViewStates.Visible)
            {
                _dropdownMenuOverlay.Visibility = ViewStates.Gone;
            }
        }

        private void ViewModelOnGroupedListingRefreshed()
        {
            if (Activity != null)
            {
                // The refresh event may arrive off the UI thread, so the adapter is notified on
                // the UI thread while attached; without an Activity it runs on the calling thread.
                Activity.RunOnUiThread(() => { RefreshGroupListView(); });
            }
            else
            {
                RefreshGroupListView();
            }
        }

        private void RefreshGroupListView()
        {
            // Does nothing when the group list or its adapter is missing.
            _offlineGroupListView?.GroupAdapter?.NotifyDataSetChanged();
        }

        private void OnMenuToggleClicked(object s, EventArgs e)
        {
            // The icon and its text label both toggle the same menu.
            MenuOwner?.ToggleMenu();
        }

        private void OnMenuToggleTextClicked(object sender, EventArgs args)
        {
            MenuOwner?.ToggleMenu();
        }
        private void RefreshButtonOnClick(object s, EventArgs e)
        {
            ViewModel?.RefreshCommand?.Execute(null);
        }

        private void OnTakePhotoButtonClicked(object sender, EventArgs args)
        {
            // Only flips the overlay; no photo action is started from here.
            ToggleDropdownMenu();
        }

        private void OnAddEdocButtonClicked(object sender, EventArgs args)
        {
            try
            {
                // Wraps the prepared GET_CONTENT intent in a system chooser titled with the view
                // model's text; the result returns to OnActivityResult.
                Intent intent =
                    Intent.CreateChooser(_fileChooserIntent, ViewModel.NewEdocTitle);
                StartActivityForResult(intent, FileChooserCode);
            }
            catch (Exception ex)
            {
                // Any launch failure is reported by message through the resolved IErrorReporter
                // instead of being thrown.
                Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(ex.Message);
            }
            finally
            {
                // Runs whether or not the chooser started, so the overlay state flips after every
                // click.
                ToggleDropdownMenu();
            }
        }

        private void AddAudioButtonOnClick(object sender, EventArgs args)
        {
            try
            {
                Intent intent = new Intent(Android.Provider.MediaStore.Audio.Media.RecordSoundAction);
                // Checks for a sound-recording app before launching, so a device without one gets
                // a localized message instead of a generic error.
                var activities = Activity.PackageManager.QueryIntentActivities(intent, 0);
                if (activities == null || activities.Count == 0)
                {
                    // no apps could be found on the device that record sound
                    throw new ActivityNotFoundException();
                }

                Intent chooser = Intent.CreateChooser(intent, ViewModel.NewAudioText);
                // Uses the file chooser request code, so a recording comes back to
                // OnActivityResult and is queued as an offline edoc import.
                StartActivityForResult(chooser, FileChooserCode);
            }
            catch (ActivityNotFoundException)
            {
                Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(
                    BaseApp.GetString("MSG_NO_AUDIO_RECORDER_APPLICATION", ""));
            }
            catch (Exception ex)
            {
                Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(ex.Message);
            }
            finally
            {
                ToggleDropdownMenu();
            }
        }

        private void OnCreateFolderButtonClicked(object sender, EventArgs args)
        {
            // Only flips the overlay; no folder is created from here.
            ToggleDropdownMenu();
        }

        private void ExitButton_Click(object sender, EventArgs e)
        {
            // Only flips the overlay.
            ToggleDropdownMenu();
        }

        private void ToggleDropDown(object sender, EventArgs args)
        {
            if (_dropdownMenuOverlay != null && _dropdownMenu != null)
            {
                // The overlay's visibility serves as the open/closed state: Gone slides the menu
                // down and shows both views, anything else slides it up and hides both.
                if (_dropdownMenuOverlay.Visibility == ViewStates.Gone)
                {
                    _dropdownMenu.StartAnimation(AnimationUtils.LoadAnimation(Activity, Resource.Animation.slide_down));
                    _dropdownMenu.Visibility = _dropdownMenuOverlay.Visibility = ViewStates.Visible;
                }
                else
                {
                    _dropdownMenu.StartAnimation(AnimationUtils.LoadAnimation(Activity, Resource.Animation.slide_up));
                    _dropdownMenu.Visibility = _dropdownMenuOverlay.Visibility = ViewStates.Gone;
                }
            }
        }

        private void UploadQueueButton_Click(object sender, EventArgs e)
        {
            // Only hides the overlay; no queue screen is opened from here.
            HideDropdownMenu();

        }

        private void AudioQueueButton_Click(object sender, EventArgs e)
        {
            // Only hides the overlay, the same as the upload queue button.
            HideDropdownMenu();

        }
    }
}
