/*
 * Edit-due-date dialog: it names its layout and, once the content is set, adjusts the time picker.
 */
using System;

using Android.Text.Format;
using Android.Widget;

using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Obnevio.Mobile.Droid.View.Dialog
{

    public class EditDueDateDialogView : BaseDialogView<EditDueDateDialogViewModel, EditDueDateDialogResult>
    {

        protected override int DialogResource => Resource.Layout.MvxDialogEditDueDate;

        protected override void OnContentViewSet()
        {
            var timePicker = DialogContentView.FindViewById<MvxTimePicker>(Resource.Id.time_picker);
            // Follows the device's 12- or 24-hour setting.
            timePicker.SetIs24HourView((Java.Lang.Boolean)DateFormat.Is24HourFormat(CurrentContext));
            // Rebuilds the value from hours and minutes only, dropping seconds and any day part:
            // 1.14:37:52 becomes 14:37:00.
            timePicker.Value = new TimeSpan(timePicker.Value.Hours, timePicker.Value.Minutes, 0);

            var scrollView = DialogContentView.FindViewById<ScrollView>(Resource.Id.body_scroll_view);
        }
    }

}
