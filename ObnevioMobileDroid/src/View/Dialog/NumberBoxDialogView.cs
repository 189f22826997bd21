/*
 * Number entry dialog that keeps the view model's Text in step with an integer-only edit field,
 * fills that text from Number, and lets the Done key parse the text and confirm. The class is its
 * own editor-action listener and text watcher.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Droid.Bindings.Views;

namespace Obnevio.Mobile.Droid.View.Dialog
{

    public class NumberBoxDialogView : BaseDialogView<NumberBoxDialogViewModel, NumberBoxDialogResult>, TextView.IOnEditorActionListener, ITextWatcher
    {

        private EditText _editText;

        protected override int DialogResource => Resource.Layout.MvxNumberBoxDialog;

        protected override void OnContentViewSet()
        {
            base.OnContentViewSet();

            _editText = DialogContentView.FindViewById<EditText>(Resource.Id.dialog_edit_text);
            if (_editText != null)
            {
                // ClassNumber without the signed or decimal flags limits the keyboard to unsigned
                // digits.
                _editText.InputType = InputTypes.ClassNumber;
                _editText.SetOnEditorActionListener(this);
                _editText.AddTextChangedListener(this);
            }

            var incrementButton = DialogContentView.FindViewById<ImageButton>(Resource.Id.number_increment_button);
            if (incrementButton != null)
            {
                // Increment and decrement availability is read once, when the content is set.
                incrementButton.Enabled = ViewModel.CanIncrement;
            }
            var decrementButton = DialogContentView.FindViewById<ImageButton>(Resource.Id.number_decrement_button);
            if (decrementButton != null)
            {
                decrementButton.Enabled = ViewModel.CanDecrement;
            }
            // Fills Text from Number; for example, 42 gives "42".
            ViewModel.Text = ViewModel.Number.ToString();
        }

        public bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
        {
            if (v == _editText)
            {
                if (actionId == ImeAction.Done)
                {
                    // The keyboard closes and OK runs only when the text parses. Done is consumed
                    // either way, so a bad value leaves the dialog and keyboard open.
                    if (ViewModel.UpdateNumberFromText())
                    {
                        var imm = (InputMethodManager)Application.Context.GetSystemService(Context.InputMethodService);
                        imm.HideSoftInputFromWindow(_editText.WindowToken, HideSoftInputFlags.None);
                        ViewModel.OKCommand.Execute(null);
                    }
                    return true;
                }
            }
            // Other actions and other views fall through to default handling.
            return false;
        }

        public void AfterTextChanged(IEditable s)
        {
            // Every edit is copied to the view model; parsing waits until Done.
            ViewModel.Text = s.ToString();
        }

        /// <summary>
        /// Required by ITextWatcher and left empty.
        /// </summary>
        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
        }

        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
        }

    }
}
