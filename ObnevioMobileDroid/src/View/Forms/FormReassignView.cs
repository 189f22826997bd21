/*
 * Runs the screen for choosing users to reassign a form to. It shows the chosen users in a
 * selectable list above a username autocomplete field, a team toggle button with a check mark, and
 * a hint popup under the field. OnCreateView inflates the hint header and the main layout,
 * OnActivityCreated wires the views and subscribes to the view model, and OnDestroy unsubscribes.
 * View model changes decide whether the hint popup or the suggestion dropdown appears. ShowPopup
 * and OnDismiss share the _popup field, so at most one hint popup exists and a fresh one is built
 * after each dismissal.
 */
using System.ComponentModel;

using Android.Graphics;
using Android.Views;
using Android.Widget;

using MvvmCross.Platforms.Android.Binding.BindingContext;

using Obnevio.Mobile.Core.ViewModel.Forms;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.View.Base;
using Obnevio.Mobile.Droid.View.Popup;

namespace Obnevio.Mobile.Droid.View.Forms
{
    public class FormReassignView : BaseFragment<FormReassignViewModel>, Android.Views.View.IOnKeyListener, Android.Views.View.IOnClickListener, PopupWindow.IOnDismissListener
    {
        private CollectionView _selectedUsersView;
        private NoFilterAutoCompleteTextView _usernameEditText;
        private Android.Views.View _hintView;

        /// <summary>
        /// The opened popup window.
        /// </summary>
        private PopupWindow _popup;

        private Button _teamButton;

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // The hint header is inflated once and becomes the content of every popup that
            // ShowPopup creates.
            _hintView = this.BindingInflate(Resource.Layout.FormReassignUsernameHintHeader, null);
            return this.BindingInflate(Resource.Layout.FormReassignView, null);
        }

        public override void OnActivityCreated(Android.OS.Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            _selectedUsersView = View.FindViewById<CollectionView>(Resource.Id.selectedUserListview);
            // The chosen user in the list gets the dark background and the others get the light
            // one.
            _selectedUsersView.ViewSelectionChangeAction = ViewSelectionChangeAction;
            _usernameEditText = View.FindViewById<NoFilterAutoCompleteTextView>(Resource.Id.username);
            _usernameEditText.SetOnKeyListener(this);
            _usernameEditText.Threshold = 0;
            _usernameEditText.SetOnClickListener(this);
            _teamButton = View.FindViewById<Button>(Resource.Id.ReassignTeamToggleButton);
            // This subscription is paired with the unsubscribe in OnDestroy, which drops the
            // handler so the view model no longer holds this fragment.
            this.ViewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        public override void OnDestroy()
        {
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
            base.OnDestroy();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both properties feed ShouldShowPopup, so a change in either one re-checks the popup.
            // It is opened when needed and not already open, and dismissed otherwise; dismissing
            // runs OnDismiss, which clears _popup.
            if (e.PropertyName == nameof(this.ViewModel.EmptySuggestions) || e.PropertyName == nameof(this.ViewModel.FilterListLoading))
            {
                if (ShouldShowPopup)
                {
                    if (_popup == null)
                    {
                        ShowPopup();
                    }
                }
                else if(_popup != null)
                {
                    _popup.Dismiss();
                }
            }
            else if (e.PropertyName == nameof(this.ViewModel.ShouldShowFilterList))
            {
                // The dropdown opens only when the view model asks for it, it is not already open,
                // and the fragment is visible.
                if (ViewModel.ShouldShowFilterList && !_usernameEditText.IsPopupShowing && this.IsVisible)
                {
                    _usernameEditText.ShowDropDown();
                }
            }
            else if (e.PropertyName == nameof(this.ViewModel.TeamSelected))
            {
                if (ViewModel.TeamSelected)
                {
                    // The check mark goes on the left side of the button; passing 0 leaves the
                    // other sides empty.
                    _teamButton.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.checked_icon, 0, 0, 0);
                }
                else
                {
                    _teamButton.SetCompoundDrawables(null, null, null, null);
                }
            }
        }

        /// <summary>
        /// Example: the field has focus, EmptyUsernameAndSuggestions is false and FilterListLoading
        /// is true, so the hint shows even though suggestions exist. If the field loses focus, the
        /// result is false whatever the lists hold.
        /// </summary>
        protected bool ShouldShowPopup => _usernameEditText.IsFocused && !ViewModel.EmptyUsernameAndSuggestions && (ViewModel.EmptySuggestions || ViewModel.FilterListLoading);

        private void ViewSelectionChangeAction(Android.Views.View view, bool b)
        {
            view.SetBackgroundResource(b ? Resource.Drawable.superdark : Resource.Drawable.light);
        }

        public bool OnKey(Android.Views.View v, Keycode keyCode, KeyEvent e)
        {
            // Backspace in an empty field works in two steps. With three users and nothing
            // selected, the first press selects position 2. The next press removes
            // SelectedUsers[2]. Returning true consumes the key; with no users and no selection it
            // returns false, so normal key handling goes on.
            if (e.Action == KeyEventActions.Down && e.KeyCode == Keycode.Del && _usernameEditText.Text == "")
            {
                if (_selectedUsersView.SelectedPosition == -1)
                {
                    if (ViewModel.SelectedUsers.Count > 0)
                    {
                        _selectedUsersView.SetSelection(ViewModel.SelectedUsers.Count - 1);
                        return true;
                    }
                }
                else
                {
                    ViewModel.RemoveUserCommand.Execute(ViewModel.SelectedUsers[_selectedUsersView.SelectedPosition]);
                    return true;
                }
            }
            return false;
        }

        public void OnClick(Android.Views.View v)
        {
            // The hint popup comes before the suggestion dropdown when a click could open either
            // one.
            if (this.ShouldShowPopup) {
              ShowPopup();
            }
            else if (!ViewModel.EmptyUsernameAndSuggestions)
            {
                _usernameEditText.ShowDropDown();
            }
        }

        private void ShowPopup()
        {
            // This guard keeps a second popup from stacking over one that is already open.
            if (_popup != null)
            {
                return;
            }

            // The popup takes the field's width, dropdown background and offsets, so it sits where
            // the suggestion list would appear.
            _popup = new PopupWindow(_hintView, this._usernameEditText.Width, ViewGroup.LayoutParams.WrapContent);
            _popup.SoftInputMode = SoftInput.AdjustResize;
            _popup.ContentView = _hintView;
            _popup.SetOnDismissListener(this);
            _popup.SetBackgroundDrawable(_usernameEditText.DropDownBackground);
            _popup.ShowAsDropDown(_usernameEditText, _usernameEditText.DropDownHorizontalOffset, _usernameEditText.DropDownVerticalOffset);
        }

        public void OnDismiss()
        {
            // Detaching the listener and the content view frees _hintView for the next popup.
            // Nulling _popup lets ShowPopup build a new one.
            if(_popup != null)
            {
                _popup.SetOnDismissListener(null);
                _popup.ContentView = null;
                _popup.Dispose();
                _popup = null;
            }
        }
    }
}
