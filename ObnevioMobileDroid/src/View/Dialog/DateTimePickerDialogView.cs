/*
 * Shows a date and time picker dialog whose time picker follows the device's 12- or 24-hour
 * setting. The time picker is hidden when the view model's ShowTime is false.
 */
using Android.Views;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Droid.Bindings.Views;

namespace Obnevio.Mobile.Droid.View.Dialog
{

    public class DateTimePickerDialogView : BaseDialogView<DateTimePickerDialogViewModel, DateTimePickerDialogResult>
    {
        protected override int DialogResource => Resource.Layout.dialog_datetimepicker;
        protected override void OnContentViewSet()
        {
            // Format TimePicker to reflect if the device supports 24hr format or not
            BindableTimePicker tp = DialogContentView.FindViewById<BindableTimePicker>(Resource.Id.dialog_TimePicker);
            // The device's 24-hour preference is boxed into a Java Boolean to match the binding's
            // SetIs24HourView signature.
            tp.SetIs24HourView((Java.Lang.Boolean)(Java.Lang.Object)Android.Text.Format.DateFormat.Is24HourFormat(CurrentContext));
            tp.Visibility = ViewModel.ShowTime ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
