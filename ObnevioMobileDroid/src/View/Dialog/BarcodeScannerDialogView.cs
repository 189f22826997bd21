/*
 * Hosts a ZXing scanner fragment inside a dialog and feeds the decoded result to the view model.
 * The fragment is created and put into the layout container once the content view is set. Scanning
 * starts again on every resume. When a code is decoded, the result is stored on the view model and
 * its OK command runs.
 */
using System;
using Android;
using Android.App;
using Android.OS;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Droid.Util;
using ZXing;
using ZXing.Mobile;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public class BarcodeScannerDialogView : BaseDialogView<BarcodeScannerDialogViewModel, BarcodeScannerDialogResult>
    {
        ZXingScannerFragment _scannerFragment;

        /// <summary>
        /// Camera and flashlight permissions, exposed for callers; nothing in this class requests
        /// them.
        /// </summary>
        public static readonly string[] RequiredPermissions = new string[] { Manifest.Permission.Camera, Manifest.Permission.Flashlight };
        protected override int DialogResource => Resource.Layout.barcode_scanner_fragment;

        protected override void OnContentViewSet()
        {
            base.OnContentViewSet();

            _scannerFragment = new ZXingScannerFragment();
            ChildFragmentManager.BeginTransaction().Replace(Resource.Id.barcode_scanner_container, _scannerFragment, "ZXINGFRAGMENT").Commit();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Uses _scannerFragment from OnContentViewSet, so that method must have run before the
            // first resume.
            StartScanning();
        }

        private void StartScanning()
        {
            _scannerFragment.StartScanning((result) =>
            {
                ViewModel.ScanResult = result;
                ViewModel.OKCommand.Execute(null);
            }, ViewModel.ScanningOptions);
        }
    }
}
