/*
 * Lets the user type a tag into an autocomplete box and, on Enter, either create it or pick the
 * first suggestion whose name matches it ignoring case. While the box is focused and the view
 * model reports NotEmptyTagAndSuggestions, a hint popup is anchored under the box; otherwise a
 * click opens the box's own drop-down. Every view model property change re-checks that condition.
 * The popup is created lazily and torn down in OnDismiss, which resets the field so a later call
 * can build a new one. Touches on the root view or tag list, and the start of a touch scroll, hide
 * the soft keyboard.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.View.Base;
using Obnevio.Mobile.Core.ViewModel.Metadata;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using System.ComponentModel;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Gms.Maps.Model;

namespace Obnevio.Mobile.Droid.View.Metadata
{
    using View = Android.Views.View;

    public class AddRemoveTagsView : BaseFragment<AddRemoveTagsViewModel>, View.IOnKeyListener, View.IOnClickListener,
        PopupWindow.IOnDismissListener, AbsListView.IOnScrollListener
    {
        /// <summary>
        /// Assigned in OnActivityCreated; keyboard hiding, the popup condition and popup sizing all
        /// read it, so they assume that call has run.
        /// </summary>
        private NoFilterAutoCompleteTextView _usernamEditText;

        /// <summary>
        /// Inflated once in OnCreateView and handed to every popup that ShowPopup creates as its
        /// content.
        /// </summary>
        private View _hintView;

        /// <summary>
        /// Non-null only while a popup exists; OnDismiss sets it back to null, and that null is
        /// what lets ShowPopup build the next one.
        /// </summary>
        private PopupWindow _popup;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            this._hintView = this.BindingInflate(Resource.Layout.FilterHint, null);
            return this.BindingInflate(Resource.Layout.AddRemoveTagsView, null);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            this._usernamEditText = this.View.FindViewById<NoFilterAutoCompleteTextView>(Resource.Id.textToSet);
            this._usernamEditText.SetOnKeyListener(this);
            // ShowPopup anchors the popup with this same offset, so the popup and the drop-down
            // line up.
            this._usernamEditText.DropDownHorizontalOffset = -20;
            this._usernamEditText.SetOnClickListener(this);

            var listView = this.View.FindViewById<MvxListView>(Resource.Id.tagList);
            listView.SetOnScrollListener(this);

            this.View.Touch += DismissKeyboard;
            listView.Touch += DismissKeyboard;

            this.ViewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        private void DismissKeyboard(object sender, View.TouchEventArgs e)
        {
            var inputMethodManager = (InputMethodManager)Application.Context.GetSystemService(Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(this._usernamEditText.WindowToken, 0);
            // Leaving the event unhandled lets the touch carry on to the view's normal handling,
            // so the list still scrolls.
            e.Handled = false;
        }

        public override void OnPause()
        {
            base.OnPause();
            this._usernamEditText?.DismissDropDown();
        }

        public override void OnDestroy()
        {
            if (this.ViewModel != null)
            {
                this.ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }

            // Dismiss triggers the registered OnDismiss listener, which disposes the popup and
            // clears the field.
            this._popup?.Dismiss();

            base.OnDestroy();
        }

        /// <summary>
        /// The property name is ignored: any change re-evaluates ShouldShowPopup, creating the
        /// popup only if none exists and otherwise dismissing an existing one.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.ShouldShowPopup)
            {
                if (this._popup == null)
                {
                    this.ShowPopup();
                }
            }
            else if (this._popup != null)
            {
                this._popup.Dismiss();
            }
        }

        protected bool ShouldShowPopup
        {
            get { return this._usernamEditText.IsFocused && this.ViewModel.NotEmptyTagAndSuggestions; }
        }

        private void ViewSelectionChangeAction(View view, bool b)
        {
            view.SetBackgroundResource(b ? Resource.Drawable.bg_RectShape_LightBlue : Resource.Drawable.bg_Rectangle_white);
        }

        /// <summary>
        /// Only an Enter key-down is consumed, and it returns true even when nothing is added;
        /// every other key and action returns false so the box handles it normally.
        /// </summary>
        public bool OnKey(View v, Keycode keyCode, KeyEvent e)
        {
            if (e.Action == KeyEventActions.Down)
            {
                if (e.KeyCode == Keycode.Enter)
                {
                    if (!string.IsNullOrEmpty(this.ViewModel.NewTag) && this.ViewModel.CanEditTag)
                    {
                        // Example: NewTag "work" with first suggestion "Work" matches ignoring
                        // case, so the existing tag is chosen through ItemClickedCommand; NewTag
                        // "wor" does not match, so NewTagCommand creates it. EmptySuggestions is
                        // tested first, so FilterTags[0] is not read when it holds.
                        if (this.ViewModel.EmptySuggestions ||
                            !this.ViewModel.FilterTags[0].Name.Equals(this.ViewModel.NewTag,
                                StringComparison.OrdinalIgnoreCase))
                        {
                            this.ViewModel.NewTagCommand.Execute(null);
                            if (this._popup != null)
                            {
                                this._popup.Dismiss();
                            }
                        }
                        else if (this.ViewModel.FilterTags.Count > 0)
                        {
                            this.ViewModel.ItemClickedCommand.Execute(this.ViewModel.FilterTags[0]);
                            if (this._popup != null)
                            {
                                this._popup.Dismiss();
                            }
                        }
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// When the popup condition holds, ShowPopup runs and returns at once if a popup already
        /// exists; otherwise the drop-down opens unless EmptyTagAndSuggestions is set.
        /// </summary>
        public void OnClick(View v)
        {
            if (this.ShouldShowPopup)
            {
                this.ShowPopup();
            }
            else if (!this.ViewModel.EmptyTagAndSuggestions)
            {
                // The drop-down is 40 px wider than the box, e.g. a 300 px box gives 340 px,
                // matching the popup width in ShowPopup.
                this._usernamEditText.DropDownWidth = this._usernamEditText.Width + 40;
                this._usernamEditText.ShowDropDown();
            }
        }

        private void ShowPopup()
        {
            if (this._popup != null)
            {
                return;
            }

            this._popup = new PopupWindow(this._hintView, this._usernamEditText.Width + 40, ViewGroup.LayoutParams.WrapContent);
            this._popup.SoftInputMode = SoftInput.AdjustResize;
            this._popup.ContentView = this._hintView;
            this._popup.SetOnDismissListener(this);
            // Reusing the box's drop-down background gives the popup the same look as the
            // suggestion list.
            this._popup.SetBackgroundDrawable(this._usernamEditText.DropDownBackground);
            this._popup.ShowAsDropDown(this._usernamEditText, this._usernamEditText.DropDownHorizontalOffset,
                this._usernamEditText.DropDownVerticalOffset);
        }

        /// <summary>
        /// Runs on each dismissal: it unhooks itself, detaches the shared hint view, disposes the
        /// native popup and clears the field so the next ShowPopup starts fresh.
        /// </summary>
        public void OnDismiss()
        {
            if (this._popup != null)
            {
                this._popup.SetOnDismissListener(null);
                this._popup.ContentView = null;
                this._popup.Dispose();
                this._popup = null;
            }
        }

        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
        }

        public void OnScrollStateChanged(AbsListView view, [GeneratedEnum] Android.Widget.ScrollState scrollState)
        {
            // Only a finger-driven scroll hides the keyboard; the fling and idle states leave it
            // alone.
            if (scrollState == ScrollState.TouchScroll)
            {
                var inputMethodManager = (InputMethodManager)Application.Context.GetSystemService(Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(this._usernamEditText.WindowToken, 0);
            }
        }
    }
}
