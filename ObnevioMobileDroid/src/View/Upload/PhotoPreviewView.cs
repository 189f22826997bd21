/*
 * Shows a paged photo preview with a checkbox that reads and writes the view model's selection
 * flag.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Java.IO;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Upload;
using Obnevio.Mobile.Droid.View.Base;

namespace Obnevio.Mobile.Droid.View.Upload
{
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize)]
    public class PhotoPreviewView : BaseView<PhotoPreviewViewModel>
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            SetContentView(Resource.Layout.photo_preview_layout);

            ViewPager viewPager = FindViewById<ViewPager>(Resource.Id.photo_view_pager);
            viewPager.PageMargin = 30;
            // Passing false jumps straight to the page at CurrentIndex with no scroll animation.
            viewPager.SetCurrentItem(ViewModel.CurrentIndex, false);

            CheckBox checkBox = FindViewById<CheckBox>(Resource.Id.check_box);
            checkBox.Checked = ViewModel.IsSelected;
            // Ticking or unticking the box writes the new state back to the view model.
            checkBox.CheckedChange += (sender, e) =>
            {
                if (ViewModel != null)
                    ViewModel.IsSelected = e.IsChecked;
            };
            // On every scroll the checkbox is refreshed from IsSelected. If the value changes, the
            // CheckedChange handler fires and writes that same value back.
            viewPager.PageScrolled += (sender, e) =>
            {
                if (checkBox != null)
                    checkBox.Checked = ViewModel.IsSelected;
            };
        }
    }
}
