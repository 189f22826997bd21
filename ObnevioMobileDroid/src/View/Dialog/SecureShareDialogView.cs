/*
 * Builds the secure-share dialog itself rather than calling the base dialog creation: it inflates
 * the bound layout into a SecureShareDialog, whose action bar carries the send item, and shows it.
 * The email, subject, password and confirm-password fields are checked through the view model.
 * Leaving a field sets its error text and a red or gray 2-pixel border, and both typing and
 * leaving a field raise PropertyChanged for OKEnabled, so SecureShareDialog can enable or disable
 * sending. The password switch writes IsUsingPassword and shows or hides the password block. The
 * document list is sized to its entries and filled by SecureShareDialogViewAdapter.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.ViewModels;
using ColorStateList = Android.Content.Res.ColorStateList;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    /// <summary >
    /// This is a dialog view for entering share link information.
    /// </summary >
    public class SecureShareDialogView : BaseDialogView<SecureShareDialogViewModel, SecureShareDialogResult>, Android.Views.View.IOnFocusChangeListener, CompoundButton.IOnCheckedChangeListener
    {
        /// <summary>
        /// Border colors: red for a field with errors, gray otherwise.
        /// </summary>
        private ColorStateList _redColorList = ColorStateList.ValueOf(Color.Red);

        private ColorStateList _grayColorList = ColorStateList.ValueOf(Color.Gray);

        private EditText _emailField;

        private EditText _subjectField;

        private EditText _passwordField;

        private EditText _confirmPasswordField;

        /// <summary>
        /// Expiration button, looked up here only; this class attaches no handlers to it.
        /// </summary>
        private Button _expirationField;

        private LinearLayout _passwordView;

        private Switch _passwordSwitch;

        /// <summary>
        /// Document list, sized to show every entry at creation.
        /// </summary>
        private SecureShareDocumentListView _documentListView;

        private ImageButton _deleteDocumentButton;

        protected override int DialogResource => Resource.Layout.dialog_secure_share;

        public override Android.App.Dialog OnCreateDialog(Bundle savedState)
        {
            // The binding context has to exist before BindingInflate below.
            this.EnsureBindingContextIsSet();

            // SecureShareDialog subscribes to the view model in its own constructor, so the send
            // item follows OKEnabled from the start.
            SecureShareDialog dialog = new SecureShareDialog(CurrentContext, 16974143, ViewModel);

            // BindingInflate applies the layout's bindings against this view's binding context.
            DialogContentView = this.BindingInflate(DialogResource, null);

            // When shown, the title is colored white over its full length.
            if (ViewModel.ShowTitle)
            {
                Title = ViewModel.Title;
                var colorSpan = new ForegroundColorSpan(Color.White);
                var spannableText = new SpannableStringBuilder(Title);
                spannableText.SetSpan(colorSpan, 0, Title.Length, SpanTypes.ExclusiveExclusive);
                dialog.SetTitle(spannableText);
            }
            // The action-bar feature is requested before SetContentView, because Android allows
            // window features only before content is added.
            dialog.RequestWindowFeature((int)WindowFeatures.ActionBar);
            dialog.SetContentView(DialogContentView);
            // This view receives the dialog's key, dismiss and show callbacks.
            dialog.SetOnKeyListener(this);
            dialog.SetOnDismissListener(this);
            dialog.SetOnShowListener(this);
            dialog.SetCancelable(IsCancellable);
            dialog.SetCanceledOnTouchOutside(CanceledOnTouchOutside);
            // Shown before the ActionBar is read; the null check below covers a dialog that has
            // none.
            dialog.Show();

            ViewModel.PropertyChanged += ViewModel_PropertyChanged;

            ActionBar actionBar = dialog.ActionBar;

            if (actionBar != null)
            {
                // Only home-as-up is kept in the display options, then the title is turned on and
                // home shows the cancel icon, which SecureShareDialog maps to CancelCommand.
                actionBar.DisplayOptions = ActionBarDisplayOptions.HomeAsUp;
                actionBar.SetDisplayShowTitleEnabled(true);
                actionBar.SetBackgroundDrawable(new ColorDrawable(new Color(AndroidX.Core.Content.ContextCompat.GetColor(Context, Resource.Color.colorPrimary))));
                actionBar.SetDisplayHomeAsUpEnabled(true);
                actionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_action_cancel);
            }

            _emailField = DialogContentView.FindViewById<EditText>(Resource.Id.dialog_secure_share_email);
            // Each text field validates on losing focus in OnFocusChange and updates OKEnabled as
            // its text changes.
            _emailField.OnFocusChangeListener = this;
            _emailField.AfterTextChanged += OnFieldTextChanged;
            _subjectField = DialogContentView.FindViewById<EditText>(Resource.Id.dialog_secure_share_subject);
            _subjectField.OnFocusChangeListener = this;
            _subjectField.AfterTextChanged += OnFieldTextChanged;
            _passwordField = DialogContentView.FindViewById<EditText>(Resource.Id.dialog_secure_share_password);
            _passwordField.OnFocusChangeListener = this;
            _passwordField.AfterTextChanged += OnFieldTextChanged;
            _confirmPasswordField = DialogContentView.FindViewById<EditText>(Resource.Id.dialog_secure_share_confirm_password);
            _confirmPasswordField.OnFocusChangeListener = this;
            _confirmPasswordField.AfterTextChanged += OnFieldTextChanged;
            _expirationField = DialogContentView.FindViewById<Button>(Resource.Id.dialog_secure_share_expiration);
            _passwordView = DialogContentView.FindViewById<LinearLayout>(Resource.Id.dialog_secure_share_password_layout);
            // The password block starts hidden and is shown by the switch.
            _passwordView.Visibility = ViewStates.Gone;

            _passwordSwitch = DialogContentView.FindViewById<Switch>(Resource.Id.dialog_secure_share_switch_password);
            _passwordSwitch.SetOnCheckedChangeListener(this);

            _documentListView = DialogContentView.FindViewById<SecureShareDocumentListView>(Resource.Id.dialog_secure_share_documents);
            _documentListView.ItemsSource = ViewModel.ObservableDocumentEntryListing;
            // The adapter is given the view model so each row's delete button can call
            // ShowRemoveDialog.
            _documentListView.Adapter = new SecureShareDialogViewAdapter(Context, BindingContext as IMvxAndroidBindingContext, ViewModel);
            var deleteDocumentButtonParams = _documentListView.LayoutParameters;
            // Height = entries × 49 dp in pixels; for example, 3 documents give 147 dp. It is
            // computed once here, so later changes to the listing do not resize it in this method.
            deleteDocumentButtonParams.Height = ViewModel.ObservableDocumentEntryListing.Count * Setup.ConvertDpToPixel(49);
            _documentListView.LayoutParameters = deleteDocumentButtonParams;

            return dialog;
        }

        /// <summary>
        /// The send item follows the OK state as the user types, not only when a field loses focus.
        /// </summary>
        private void OnFieldTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            // SecureShareDialog listens for this property name and rebuilds its send item.
            ViewModel.RaisePropertyChanged(() => ViewModel.OKEnabled);
        }

        #region Implementation of IOnCheckedChangeListener

        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
        {
            // The view model is updated before the block's visibility changes.
            ViewModel.IsUsingPassword = isChecked;

            if (isChecked)
            {
                _passwordView.Visibility = ViewStates.Visible;
            }
            else
            {
                _passwordView.Visibility = ViewStates.Gone;
            }
        }

        #endregion

        #region Implementation of IOnFocusChangeListener

        public void OnFocusChange(Android.Views.View v, bool hasFocus)
        {
            // Only losing focus runs the checks.
            if (hasFocus)
            {
                return;
            }
            TextView currentFocusedView = v as TextView;
            // The cast requires each registered field's background to be a GradientDrawable.
            GradientDrawable newDrawable = (GradientDrawable)currentFocusedView.Background;

            switch (v.Id)
            {
                case Resource.Id.dialog_secure_share_email:
                    // Email errors are checked before the recipient limit, so when both are true
                    // the email error text is shown.
                    if (currentFocusedView == _emailField && ViewModel.HasEmailErrors)
                    {
                        currentFocusedView.SetError(ViewModel.EmailFieldErrorText, null);
                        newDrawable.SetStroke(2, _redColorList);
                    }
                    else if (currentFocusedView == _emailField && ViewModel.ExceedRecipientLimit)
                    {
                        currentFocusedView.SetError(ViewModel.RecipientExceedLimitText, null);
                        newDrawable.SetStroke(2, _redColorList);
                    }
                    else
                    {
                        newDrawable.SetStroke(2, _grayColorList);
                    }

                    break;
                case Resource.Id.dialog_secure_share_subject:
                    // The subject field gets a red border and its error text when the view model
                    // reports subject errors.
                    if (currentFocusedView == _subjectField && ViewModel.HasSubjectErrors)
                    {
                        currentFocusedView.SetError(ViewModel.SubjectFieldErrorText, null);
                        newDrawable.SetStroke(2, _redColorList);
                    }
                    else
                    {
                        newDrawable.SetStroke(2, _grayColorList);
                    }
                    break;
                // Either password field losing focus checks both together, so they always share
                // the same border color and error text.
                case Resource.Id.dialog_secure_share_confirm_password:
                case Resource.Id.dialog_secure_share_password:
                    if (ViewModel.HasPasswordErrors)
                    {
                        ((GradientDrawable)_passwordField.Background).SetStroke(2, _redColorList);
                        ((GradientDrawable)_confirmPasswordField.Background).SetStroke(2, _redColorList);
                        _passwordField.SetError(ViewModel.PasswordFieldErrorText, null);
                        _confirmPasswordField.SetError(ViewModel.PasswordFieldErrorText, null);
                    }
                    else
                    {
                        ((GradientDrawable)_passwordField.Background).SetStroke(2, _grayColorList);
                        ((GradientDrawable)_confirmPasswordField.Background).SetStroke(2, _grayColorList);
                    }
                    break;
            }

            // Raised after every loss of focus, so the send item reflects the latest checks.
            ViewModel.RaisePropertyChanged(() => ViewModel.OKEnabled);
        }
        #endregion
    }
}
