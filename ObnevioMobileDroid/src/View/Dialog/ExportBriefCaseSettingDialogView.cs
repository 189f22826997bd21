/*
 * Export-briefcase settings dialog that wires its positive button to OKAction and, on short
 * screens, shrinks a scroll area while the password fields are in use with an input method. On
 * displays under 750 dp tall, OnContentViewSet finds the password and recovery fields and the root
 * layout, hooks their layout-change and editor-action events, and subscribes to the view model.
 * Each of these triggers sets the scroll view either to 230 dp or back to wrap content, then marks
 * the root for a new layout. Dispose drops the view-model subscription.
 */
using System;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public class ExportBriefCaseSettingDialogView : BaseDialogView<ExportBriefCaseSettingDialogViewModel, ExportBriefCaseResult>, TextView.IOnEditorActionListener
    {
        protected override int DialogResource => Resource.Layout.dialog_export_briefcase;

        /// <summary>
        /// The three fields are set only on short displays and stay null otherwise; the handlers
        /// that read them are hooked only in that same case.
        /// </summary>
        private EditText _passwordEditText;

        private EditText _recoveryQuestionEditText;

        private EditText _recoveryAnswerEditText;

        /// <summary>
        /// Root layout that is marked for a new layout after each scroll-height change.
        /// </summary>
        private LinearLayout root;

        public override void OnShow(IDialogInterface dialog)
        {
            base.OnShow(dialog);

            // AlertDialog buttons are returned by GetButton once the dialog is shown, so the
            // positive button is wired to OKAction here instead of at creation.
            AlertDialogView.GetButton((int)DialogButtonType.Positive).Click += (sender, e) => this.OKAction(sender, e);
        }

        protected override void OnContentViewSet()
        {
            base.OnContentViewSet();

            // The display height in pixels is converted to dp; only below 750 dp are the fields,
            // listeners and subscription set up, and on taller screens the scroll view's height is
            // never touched here.
            if (Setup.ConvertPixelsToDp(Application.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.Height) < 750)
            {

                _passwordEditText = DialogContentView.FindViewById<EditText>(Resource.Id.export_briefcase_password);
                // Every layout change of a field reruns the scroll-height rule in
                // EditText_FocusChange.
                _passwordEditText.LayoutChange += EditText_FocusChange;
                // Editor actions from the keyboard go to OnEditorAction, which hides the keyboard
                // and restores the full scroll height.
                _passwordEditText.SetOnEditorActionListener(this);
                _recoveryQuestionEditText = DialogContentView.FindViewById<EditText>(Resource.Id.export_briefcase_recovery_question);
                _recoveryQuestionEditText.LayoutChange += EditText_FocusChange;
                _recoveryQuestionEditText.SetOnEditorActionListener(this);
                _recoveryAnswerEditText = DialogContentView.FindViewById<EditText>(Resource.Id.export_briefcase_recovery_answer);
                _recoveryAnswerEditText.LayoutChange += EditText_FocusChange;
                _recoveryAnswerEditText.SetOnEditorActionListener(this);
                root = DialogContentView.FindViewById<LinearLayout>(Resource.Id.LinearLayout_exportBriefcase_list);

                // The subscription lets a change of ApplyPassword apply the height rule even when
                // no field has changed its layout.
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ApplyPassword changes are handled; every other property name is ignored.
            if (e.PropertyName == nameof(ViewModel.ApplyPassword))
            {
                var imm = (InputMethodManager)Application.Context.GetSystemService(Context.InputMethodService);

                // IsAcceptingText reports whether an editor is connected to the input method, and
                // it stands in for the keyboard being shown.
                bool isKeyboardShowing = imm.IsAcceptingText; // checking if keyboard is visible would be more exact

                // Example: ApplyPassword true and the recovery-answer field focused gives 230 dp;
                // ApplyPassword false gives wrap content, whatever the focus.
                if (ViewModel.ApplyPassword &&
                    (_passwordEditText.IsInputMethodTarget || _recoveryQuestionEditText.IsInputMethodTarget || _recoveryAnswerEditText.IsInputMethodTarget || isKeyboardShowing))
                {
                    // 230 dp is converted to pixels because LayoutParameters.Height is given in
                    // pixels.
                    DialogContentView.FindViewById<ScrollView>(Resource.Id.export_briefcase_scrl).LayoutParameters.Height = Setup.ConvertDpToPixel(230);
                    root.ForceLayout();
                }
                else
                {
                    DialogContentView.FindViewById<ScrollView>(Resource.Id.export_briefcase_scrl).LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                    root.ForceLayout();
                }
            }
        }

        #region Action Handling

        /// <summary>
        /// Unsubscribing keeps the view model's event from holding this view; removing a handler
        /// that was never added, as on tall screens, does nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && ViewModel != null)
            {
                ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Applies the same height rule as ViewModel_PropertyChanged, here triggered by a field's
        /// layout change.
        /// </summary>
        private void EditText_FocusChange(object sender, Android.Views.View.LayoutChangeEventArgs e)
        {
            var imm = (InputMethodManager)Application.Context.GetSystemService(Context.InputMethodService);

            bool isKeyboardShowing = imm.IsAcceptingText; // checking if keyboard is visible would be more exact

            if (ViewModel.ApplyPassword &&
                (_passwordEditText.IsInputMethodTarget || _recoveryQuestionEditText.IsInputMethodTarget || _recoveryAnswerEditText.IsInputMethodTarget || isKeyboardShowing))
            {
                DialogContentView.FindViewById<ScrollView>(Resource.Id.export_briefcase_scrl).LayoutParameters.Height = Setup.ConvertDpToPixel(230);
                root.ForceLayout();
            }
            else
            {
                DialogContentView.FindViewById<ScrollView>(Resource.Id.export_briefcase_scrl).LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                root.ForceLayout();
            }
        }

        #endregion

        #region CallBack

        /// <summary>
        /// Handles every editor action from the three fields in the same way, whatever actionId is.
        /// </summary>
        public bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e)
        {
            // Clearing focus first means the field is no longer the input-method target.
            v.ClearFocus();
            var imm = (InputMethodManager)Application.Context.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(v.WindowToken, HideSoftInputFlags.None);
            // Returns the scroll view to wrap content because the keyboard has just been hidden.
            DialogContentView.FindViewById<ScrollView>(Resource.Id.export_briefcase_scrl).LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
            root.ForceLayout();

            // Returning true marks the action as consumed, so the editor's default handling for it
            // does not run.
            return true;
        }

        #endregion
    }
}
