/*
 * Shows passcode entry progress by swapping the logo image, and shakes the logo when the view
 * model reports a wrong code. OnContentViewSet finds the logo view, and OnViewModelSet then hooks
 * the view model's wrong-code callback and its PropertyChanged event. Both handlers go through
 * SetLogoImage, and a shared shaking flag holds back image changes while the animation runs.
 * Dispose removes the PropertyChanged handler. OnKey maps hardware key presses to the same
 * commands the on-screen keypad uses.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Android.App;
using Android.Views.Animations;
using Android.Content;
using Android.Widget;
using Android.Content.Res;
using System.ComponentModel;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    /// <summary>
    /// Passcode entry whose logo shows how many digits are entered and shakes on a wrong code.
    /// Hardware digit keys work too.
    /// </summary>
    public class PasscodeDialogView : BaseDialogView<PasscodeDialogViewModel, PasscodeDialogResult>
    {
        protected override int DialogResource
        {
            get { return Resource.Layout.PasscodeDialog; }
        }

        /// <summary>
        /// Set in OnContentViewSet. SetLogoImage and the shake action both use it, so they need the
        /// content view to be set before they run.
        /// </summary>
        private ImageView _passcodeLogoIndicator;
        /// <summary>
        /// True from the start of a shake until AnimationEnd. While it is true, SetLogoImage
        /// returns without changing the image.
        /// </summary>
        private bool _isLogoShaking = false;

        protected override void OnContentViewSet()
        {
            base.OnContentViewSet();

            _passcodeLogoIndicator = DialogContentView.FindViewById<ImageView>(Resource.Id.passcodeLogoIndictor);
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            if (ViewModel != null)
            {
                // While the shake runs, image updates are held back. When it ends, the image is
                // redrawn from the current length, so digits typed or cleared during the shake are
                // not lost.
                ViewModel.PasscodeWrongAction = () =>
                {
                    _isLogoShaking = true;

                    // A new animation is loaded for each wrong code, so each AnimationEnd handler
                    // belongs to only one run.
                    var shakeAnimation = AnimationUtils.LoadAnimation(Application.Context, Resource.Animation.SpringyAnimation);
                    shakeAnimation.AnimationEnd += (sender, args) =>
                    {
                        _isLogoShaking = false;
                        // By the time the shake ends the length has usually been reset, so the
                        // image then shows that reset length.
                        SetLogoImage();
                    };

                    _passcodeLogoIndicator.StartAnimation(shakeAnimation);
                };

                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change in entered length redraws the logo. All other property changes are
            // ignored.
            if (e.PropertyName == nameof(ViewModel.PasscodeEnteredLength))
            {
                SetLogoImage();
            }
        }

        private void SetLogoImage()
        {
            // Skipped calls are not queued. The AnimationEnd handler makes the single catch-up
            // call.
            if (_isLogoShaking)
            {
                return;
            }

            // Lengths from 0 to 4 each have an image. Any other length leaves the current image in
            // place.
            switch (ViewModel.PasscodeEnteredLength)
            {
                case 0:
                    _passcodeLogoIndicator.SetImageResource(Resource.Drawable.No_passcode_V2);
                    break;
                case 1:
                    _passcodeLogoIndicator.SetImageResource(Resource.Drawable.One_passcode_V2);
                    break;
                case 2:
                    _passcodeLogoIndicator.SetImageResource(Resource.Drawable.Two_passcode_V2);
                    break;
                case 3:
                    _passcodeLogoIndicator.SetImageResource(Resource.Drawable.Three_passcode_V2);
                    break;
                case 4:
                    // Four entered digits show the default logo image, not a four-digit variant.
                    _passcodeLogoIndicator.SetImageResource(Resource.Drawable.Default_passcode_V2);
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Removes the handler added in OnViewModelSet so the view model no longer references
            // this view. Nothing is removed on the finalizer path, where disposing is false.
            if (disposing && ViewModel != null)
            {
                ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Only key-down is handled, so a press triggers a command once and not again on key-up.
        /// Other keys fall through to the base.
        /// </summary>
        public override bool OnKey(IDialogInterface dialog, Keycode keyCode, KeyEvent e)
        {
            if (e.Action == KeyEventActions.Down)
            {
                // Digits 0 to 9 and Del each run one view model command. Returning true marks the
                // key event as consumed.
                switch (keyCode)
                {
                    case Keycode.Num0:
                        ViewModel.ZeroCommand.Execute();
                        return true;
                    case Keycode.Num1:
                        ViewModel.OneCommand.Execute();
                        return true;
                    case Keycode.Num2:
                        ViewModel.TwoCommand.Execute();
                        return true;
                    case Keycode.Num3:
                        ViewModel.ThreeCommand.Execute();
                        return true;
                    case Keycode.Num4:
                        ViewModel.FourCommand.Execute();
                        return true;
                    case Keycode.Num5:
                        ViewModel.FiveCommand.Execute();
                        return true;
                    case Keycode.Num6:
                        ViewModel.SixCommand.Execute();
                        return true;
                    case Keycode.Num7:
                        ViewModel.SevenCommand.Execute();
                        return true;
                    case Keycode.Num8:
                        ViewModel.EightCommand.Execute();
                        return true;
                    case Keycode.Num9:
                        ViewModel.NineCommand.Execute();
                        return true;
                    case Keycode.Del:
                        ViewModel.DeleteCommand.Execute();
                        return true;
                }
            }

            // Key-up events, and any key not listed above, go to the base handling.
            return base.OnKey(dialog, keyCode, e);
        }
    }
}
