/*
 * Template selection dialog that positions its list at the initial scroll position and wires up a
 * search text box and a clear button. Tapping the text box runs the view model's focus command.
 * The soft keyboard is hidden by Done, Next or Go, by the clear button, and by a change
 * notification for EntryClickCommand. The property-change subscription is made in OnCreateDialog
 * and removed on dispose.
 */
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public class TemplateSelectionDialogView : BaseDialogView<TemplateSelectionDialogViewModel, TemplateSelectionDialogResult>
    {
        protected override int DialogResource => Resource.Layout.MvxDialogTemplateSelection;

        public override global::Android.App.Dialog OnCreateDialog(Bundle savedState)
        {
            var dialog = base.OnCreateDialog(savedState);

            var listView = DialogContentView.FindViewById<MvxListView>(Resource.Id.listview);
            listView.SetSelection(ViewModel.InitialScrollPosition);

            var textBox = DialogContentView.FindViewById<EditText>(Resource.Id.simpleEditText);
            textBox.Click += (b, c) =>
            {
                this.ViewModel.FocusCommand.Execute(null);
            };
            textBox.EditorAction += (o, e) =>
            {
                // Other IME actions leave the keyboard open.
                if (e.ActionId == ImeAction.Done || e.ActionId == ImeAction.Next || e.ActionId == ImeAction.Go)
                {
                    var imm = (InputMethodManager)Application.Context.GetSystemService(Context.InputMethodService);
                    imm.HideSoftInputFromWindow(textBox.WindowToken, HideSoftInputFlags.None);
                }
            };

            var button = DialogContentView.FindViewById<ImageButton>(Resource.Id.btnClearText);
            button.Click += (sender, args) =>
            {
                textBox.Text = "";
                var imm = (InputMethodManager)Application.Context.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(textBox.WindowToken, HideSoftInputFlags.None);
            };

            // Removing the handler before adding it keeps at most one subscription if
            // OnCreateDialog runs again for the same view model.
            ViewModel.PropertyChanged -= ViewModelPropertyChange;
            ViewModel.PropertyChanged += ViewModelPropertyChange;
            return dialog;
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribes only on a managed dispose while a view model is still present.
            if (disposing && ViewModel != null)
            {
                ViewModel.PropertyChanged -= ViewModelPropertyChange;
            }
            base.Dispose(disposing);
        }

        private void ViewModelPropertyChange(object sender, PropertyChangedEventArgs e)
        {
            // The property name is matched as a string, so renaming the property would stop this
            // branch from running. The text box is looked up again here rather than captured.
            if (e.PropertyName == "EntryClickCommand")
            {
                var textBox = DialogContentView.FindViewById<EditText>(Resource.Id.simpleEditText);
                var imm = (InputMethodManager)Application.Context.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(textBox.WindowToken, HideSoftInputFlags.None);
            }
        }
    }
}
