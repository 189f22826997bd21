/*
 * Settings fragment that keeps a set of switch views in step with SettingsViewModel. OnCreateView
 * inflates the bound layout, looks up the switches, and attaches handlers only to the passcode and
 * biometrics switches. OnResume copies every setting from the view model into its switch. A
 * PropertyChanged subscription, held from OnActivityCreated until OnDestroy, updates the passcode
 * and biometrics switches and the log upload button. Passcode updates made in code are wrapped in
 * DisableEventHandler/EnableEventHandler so that they don't re-enter
 * PasscodeToggle_IsCheckedChanged.
 */
using System;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.View.Base;
using System.ComponentModel;

namespace Obnevio.Mobile.Droid.View
{
    public class SettingsView : BaseFragment<SettingsViewModel>
    {
        #region override methods
        private CompoundButtonView _passcodeToggle;

        private Button _uploadAppLogButton;

        private CompoundButtonView _biometricsToggle;

        private CompoundButtonView _syncToggle;
        private CompoundButtonView _usewifiToggle;
        private CompoundButtonView _trackingToggle;
        private CompoundButtonView _savetogalleryToggle;
        private CompoundButtonView _savetoexternalToggle;
        private CompoundButtonView _streamsearchToggle;
        private CompoundButtonView _autonextToggle;
        private CompoundButtonView _autoremoveofflineformsToggle;
        private CompoundButtonView _autoofflineformsToggle;
        private CompoundButtonView _segmentToggle;

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // MvvmCross BindingInflate resolves the layout's bindings against ViewModel; with a
            // null root the view is not attached to container here.
            var view = this.BindingInflate(Resource.Layout.SettingsFragment, null);
            _passcodeToggle = view.FindViewById<CompoundButtonView>(Resource.Id.passcode_switch);
            // The initial state is set before the handler is attached, so this assignment can't
            // trigger it.
            _passcodeToggle.IsChecked = ViewModel.UsePasscode;
            _passcodeToggle.IsCheckedChanged += PasscodeToggle_IsCheckedChanged;

            _uploadAppLogButton = view.FindViewById<Button>(Resource.Id.upload_applog_btn);

            _biometricsToggle = view.FindViewById<CompoundButtonView>(Resource.Id.biometrics_switch);
            // Clicked runs the toggle command, and IsCheckedChanged snaps the switch back to
            // UseBiometrics, so the switch shows the view model's value rather than the raw tap.
            _biometricsToggle.Clicked += BiometricsToggle_Clicked;
            _biometricsToggle.IsCheckedChanged += BiometricsToggle_IsCheckedChanged;

            // These switches get no handlers in this class; OnResume sets their checked state from
            // the view model.
            _syncToggle = view.FindViewById<CompoundButtonView>(Resource.Id.sync_switch);
            _usewifiToggle = view.FindViewById<CompoundButtonView>(Resource.Id.usewifi_switch);
            _trackingToggle = view.FindViewById<CompoundButtonView>(Resource.Id.tracking_switch);
            _savetogalleryToggle = view.FindViewById<CompoundButtonView>(Resource.Id.savetogallery_switch);
            _savetoexternalToggle = view.FindViewById<CompoundButtonView>(Resource.Id.savetoexternal_switch);         
            _streamsearchToggle = view.FindViewById<CompoundButtonView>(Resource.Id.streamsearch_switch);
            _autonextToggle = view.FindViewById<CompoundButtonView>(Resource.Id.autonext_switch);
            _autoremoveofflineformsToggle = view.FindViewById<CompoundButtonView>(Resource.Id.autoremoveofflineforms_switch);
            _autoofflineformsToggle = view.FindViewById<CompoundButtonView>(Resource.Id.autooofflineforms_switch);
            _segmentToggle = view.FindViewById<CompoundButtonView>(Resource.Id.enable_segmentation_switch);
            
            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Both the menu button and the title open or close the menu; the null checks let this
            // run when the layout lacks either id.
            var imageButtonBack = View.FindViewById<ImageButton>(Resource.Id.settings_menu_button);
            if (imageButtonBack != null)
            {
                imageButtonBack.Click += delegate(object sender, EventArgs args) {
                    MenuOwner.ToggleMenu();
                };
            }

            var textViewMenu = View.FindViewById<TextView>(Resource.Id.settings_title);
            if (textViewMenu != null)
            {
                textViewMenu.Click += delegate (object sender, EventArgs args) {
                    MenuOwner.ToggleMenu();
                };
            }

            // Removed in OnDestroy, so the handler, which touches this fragment's views, stops
            // running once the fragment is destroyed.
            if (ViewModel != null)
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SettingsViewModel.PasscodeButtonEnabled))
            {
            }
            else if (e.PropertyName == nameof(SettingsViewModel.MessageCanceled))
            {
                // On MessageCanceled the switch is reset to UsePasscode, which undoes the visual
                // change when the view model kept its old value.
                _passcodeToggle.DisableEventHandler();
                _passcodeToggle.IsChecked = ViewModel.UsePasscode;
                _passcodeToggle.EnableEventHandler();
            }
            else if (e.PropertyName == nameof(SettingsViewModel.UsePasscode))
            {
                _passcodeToggle.DisableEventHandler();
                _passcodeToggle.IsChecked = ViewModel.UsePasscode;
                _passcodeToggle.EnableEventHandler();
            }
            else if (e.PropertyName == nameof(SettingsViewModel.UploadAppLogsEnabled))
            {
                // The upload button has no handler here; only its enabled state follows the view
                // model.
                _uploadAppLogButton.Enabled = ViewModel.UploadAppLogsEnabled;
            }
            else if (e.PropertyName == nameof(SettingsViewModel.UseBiometrics))
            {
                // There is no disable guard here; any IsCheckedChanged this raises just reassigns
                // the same UseBiometrics value.
                _biometricsToggle.IsChecked = ViewModel.UseBiometrics;
            }
        }

        public override void OnDestroy()
        {
            if (ViewModel != null)
                ViewModel.PropertyChanged -= ViewModel_PropertyChanged;

            base.OnDestroy();
        }

        public override void OnResume()
        {
            base.OnResume();
            // Each switch is refreshed on resume so that values changed elsewhere show on return;
            // the null checks skip any switch whose lookup found nothing.
            if (_passcodeToggle != null)
            {
                _passcodeToggle.DisableEventHandler();
                // Only the passcode switch is guarded, because its change handler calls into the
                // view model while the others either have no handler or only reassign a value.
                _passcodeToggle.IsChecked = ViewModel.UsePasscode;
                _passcodeToggle.EnableEventHandler();
            }

            if (_biometricsToggle != null)
                _biometricsToggle.IsChecked = ViewModel.UseBiometrics;

            if (_syncToggle != null)
                _syncToggle.IsChecked = ViewModel.AutoSyncOfflineDocuments;

            if (_usewifiToggle != null)
                _usewifiToggle.IsChecked = ViewModel.UploadUsingWifiOnly;

            if (_trackingToggle != null)
                _trackingToggle.IsChecked = ViewModel.EnableTracking;

            if (_savetogalleryToggle != null)
                _savetogalleryToggle.IsChecked = ViewModel.SaveToGallery;

            if (_savetoexternalToggle != null)
                _savetoexternalToggle.IsChecked = ViewModel.SaveToExternal;

            if (_streamsearchToggle != null)
                _streamsearchToggle.IsChecked = ViewModel.UseStreamSearch;

            if (_autonextToggle != null)
                _autonextToggle.IsChecked = ViewModel.AutoLoadNextTask;

            if (_autoremoveofflineformsToggle != null)
                _autoremoveofflineformsToggle.IsChecked = ViewModel.AutoRemoveOfflineForms;

            if (_autoofflineformsToggle != null)
                _autoofflineformsToggle.IsChecked = ViewModel.AutoOfflineForms;

            if (_segmentToggle != null)
                _segmentToggle.IsChecked = ViewModel.SegmentEnabled;
        }
        #endregion


        #region private methods

        private void PasscodeToggle_IsCheckedChanged(object sender, EventArgs args)
        {
            // The handler is disabled during the view model call, so any IsChecked change made in
            // response doesn't run this method again.
            _passcodeToggle.DisableEventHandler();
            ViewModel.TogglePasscodeiOSAndroid(sender, args);
            _passcodeToggle.EnableEventHandler();
        }

        private void BiometricsToggle_Clicked(object sender, EventArgs args)
        {
            ViewModel.ToggleBiometricsCommand.Execute(null);
        }

        private void BiometricsToggle_IsCheckedChanged(object sender, EventArgs args)
        {
            // Forces the switch back to the view model's value whenever it changes, including
            // after a user tap.
            _biometricsToggle.IsChecked = ViewModel.UseBiometrics;
        }


        #endregion
    }
}
