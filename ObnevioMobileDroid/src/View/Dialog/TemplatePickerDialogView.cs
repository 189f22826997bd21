/*
 * Template picker dialog that positions its list at the view model's initial scroll position after
 * the base has created the dialog.
 */
using Android.Widget;
using Android.OS;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross.Platforms.Android.Binding.Views;
using Android.App;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public class TemplatePickerDialogView : BaseDialogView<TemplatePickerDialogViewModel, TemplatePickerDialogResult>
    {

        protected override int DialogResource => Resource.Layout.MvxDialogTemplatePicker;

        public override global::Android.App.Dialog OnCreateDialog(Bundle savedState)
        {
            var dialog = base.OnCreateDialog(savedState);

            var listView = DialogContentView.FindViewById<MvxListView>(Resource.Id.listview);
            // SetSelection jumps straight to the row, without animation.
            listView.SetSelection(ViewModel.InitialScrollPosition);

            return dialog;
        }
    }

}
