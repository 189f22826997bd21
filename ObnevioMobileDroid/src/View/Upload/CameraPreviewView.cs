/*
 * Activity that shows camera pictures in a pager bound to CameraPreviewViewModel. The view model
 * asks it to change page through the ShowPictureAtPosition event, which is subscribed when the
 * view model is set and removed in OnDestroy.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.ViewModel.Upload;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.View.Base;

namespace Obnevio.Mobile.Droid.View.Upload
{
    /// <summary>
    /// Listing these configuration changes keeps the activity, and its event subscription, alive
    /// across rotation and screen size changes instead of recreating it.
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.ScreenLayout | ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class CameraPreviewView : BaseView<CameraPreviewViewModel>, Android.Views.View.IOnTouchListener
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            this.SetContentView(Resource.Layout.camera_preview_view);

            ViewModel.ShowPictureAtPosition += ShowPictureAtPosition;
            RelativeLayout rootView = FindViewById<RelativeLayout>(Resource.Id.root_view);
            if (rootView != null)
            {
                rootView.SetOnTouchListener(this);
            }

            if (!ViewModel.IsOpenedFromForms)
            {
                // Unless the view was opened from forms, it starts on the last picture at index
                // Count − 1.
                ViewModel.JumpToPageCommand.Execute(ViewModel.CameraPictures.Count - 1);
            }
        }

        protected override void OnDestroy()
        {
            if (ViewModel != null)
            {
                ViewModel.ShowPictureAtPosition -= ShowPictureAtPosition;
            }
            base.OnDestroy();
        }

        public bool OnTouch(Android.Views.View v, MotionEvent e)
        {
            // Returning true marks every touch delivered to the root layout as handled.
            return true;
        }

        private void ShowPictureAtPosition(int position)
        {
            BindableViewPager viewPager = FindViewById<BindableViewPager>(Resource.Id.view_pager);
            if (viewPager != null)
            {
                // Passing false changes the page without the scroll animation.
                viewPager.SetCurrentItem(position, false);
            }
        }
    }
}
