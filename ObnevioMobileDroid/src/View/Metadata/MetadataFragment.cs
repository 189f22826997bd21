/*
 * Hosts a metadata-editing web page in a fragment and backs its date and time fields with native
 * picker dialogs. On activity creation it gives the view model to the injected JavaScript proxy
 * and puts the base class's web view at the bottom of the layout's relative container. It also
 * subscribes to view-model events that open pickers, redraw the web view, unlock touches and hide
 * the keyboard. A picker request stores the field id, index id and current value in fields, and
 * the dialog callback later reads them to write the chosen value back through the view model.
 * OnDestroy detaches the web view and unsubscribes.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Interop;
using Obnevio.Mobile.Core.ViewModel.Metadata;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using NLog;

namespace Obnevio.Mobile.Droid.View.Metadata
{
    using Dialog = Android.App.Dialog;
    /// <summary>
    /// The panel attribute is given Identifier, the same key that StackId returns.
    /// </summary>
    [BaseFragment.Panel(Identifier)]
    public class MetadataFragment : WebViewFragment<MetadataViewModel, MetadataJsProxy>, IDialogInterfaceOnClickListener, Android.Views.View.IOnTouchListener
    {
        /// <summary>
        /// These values are the ids that the click handlers pass to CreateDialog.
        /// </summary>
        private enum PickerId
        {
            DatePicker = 0,
            TimePicker = 1,
            DateTimePicker = 2,
        }

        #region Attributes
        public const string Identifier = "metadata";

        /// <summary>
        /// The layout that hosts the web view; OnDestroy removes the web view only when this
        /// container is still its parent.
        /// </summary>
        private RelativeLayout _container;
        private DatePickerDialog _datePicker;
        private TimePickerDialog _timePicker;

        /// <summary>
        /// The field id, index id and raw value of the field whose picker was opened last; the
        /// click handlers set them and the dialog callbacks read them, so only the latest request
        /// is remembered.
        /// </summary>
        private int _fieldId;
        private int _indexId;
        private string _fieldValue;
        /// <summary>
        /// Set by the Cancel button and cleared each time a picker is shown; while it is true, the
        /// dialog callbacks return without writing a value.
        /// </summary>
        private bool _isPickerCancelled;
        /// <summary>
        /// Starts false, so OnTouch swallows every touch until the view model raises WebViewEnable;
        /// nothing in this class sets it back to false.
        /// </summary>
        private bool _isWebViewEnabled;
        #endregion

        #region Init

        public override string StackId
        {
            get { return Identifier; }
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return this.BindingInflate(Resource.Layout.metadata_fragment, null);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // The proxy's exported methods do nothing while its view model is null, so calls from
            // the page reach this view model only after this assignment.
            InjectedObj.ViewModel = ViewModel;

            if (!ViewModel.Initialized)
            {
                ViewModel.ResetUi();
            }

            _container = View.FindViewById<RelativeLayout>(Resource.Id.relative_layout);
            // Index 0 makes the web view the first child, so the layout draws it first and any
            // other children draw over it.
            _container.AddView(CallbackWebView, 0);

            CallbackWebView.SetOnTouchListener(this);

            ViewModel.DatePickerClick += DatePickerClicked;
            ViewModel.TimePickerClick += TimePickerClicked;
            ViewModel.WebViewRefresh += WebViewRefreshed;
            ViewModel.WebViewEnable += WebViewEnabled;
            ViewModel.KeyboardDismiss += OnKeyboardDismiss;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Removing the web view leaves it with no parent, which is how the base class's cache
            // recognises a web view as free to reuse.
            if (CallbackWebView != null && CallbackWebView.Parent == _container)
            {
                if (ViewModel != null)
                {
                    ViewModel.ResetUi();
                }
                _container.RemoveView(CallbackWebView);
            }

            // Unsubscribing lets the view model drop its references to this fragment's handlers.
            if (ViewModel == null)
            {
                return;
            }
            ViewModel.DatePickerClick -= DatePickerClicked;
            ViewModel.TimePickerClick -= TimePickerClicked;
            ViewModel.WebViewRefresh -= WebViewRefreshed;
            ViewModel.WebViewEnable -= WebViewEnabled;
            ViewModel.KeyboardDismiss -= OnKeyboardDismiss;
        }
        #endregion

        #region Handlers

        /// <summary>
        /// Builds a picker dialog for the stored value and also keeps it in a field, so later
        /// requests reuse it; the DateTimePicker id and unknown ids give null. Android date pickers
        /// count months from zero, so March (Month 3) is passed as 2.
        /// </summary>
        protected Dialog CreateDialog(int id)
        {
            switch (id)
            {
                case (int)PickerId.DatePicker:
                    DateTime date = ParseDateTime(_fieldValue);
                    _datePicker = new DatePickerDialog(Activity, DatePickerDialogCallBack, date.Year, date.Month - 1, date.Day);
                    _datePicker.SetTitle(ViewModel.DatePickerTitle);
                    // The Cancel button reports to OnClick on this fragment, which raises the
                    // cancel flag that the dialog callbacks check.
                    _datePicker.SetButton((int)DialogButtonType.Negative, ViewModel.PickerCancelText, this);
                    return _datePicker;
                case (int)PickerId.TimePicker:
                    TimeSpan timeOfDay = ParseDateTime(_fieldValue).TimeOfDay;
                    // Whether the clock shows 24 hours follows the device setting.
                    _timePicker = new TimePickerDialog(Activity, TimePickerDialogCallBack, timeOfDay.Hours, timeOfDay.Minutes, Android.Text.Format.DateFormat.Is24HourFormat(Activity));
                    _timePicker.SetTitle(ViewModel.TimePickerTitle);
                    _timePicker.SetButton((int)DialogButtonType.Negative, ViewModel.PickerCancelText, this);
                    return _timePicker;
                case (int)PickerId.DateTimePicker:
                    // combined date and time picker currently unimplemented
                    return null;
                default:
                    return null;
            }
        }

        public void OnClick(IDialogInterface dialog, int which)
        {
            // Only the negative button sets the flag; any other button leaves it false, so the
            // date or time callback goes on to store the value.
            if (which == (int)DialogButtonType.Negative) // Cancel
            {
                _isPickerCancelled = true;
            }
        }
        
        /// <summary>
        /// Returning true consumes the event, so the web view gets no touches until it is enabled.
        /// </summary>
        public bool OnTouch(Android.Views.View v, MotionEvent e)
        {
            return !_isWebViewEnabled;
        }

        #endregion
        #region Helper Methids
        /// <summary>
        /// Reuses the date dialog after the first request and only moves it to the new field's
        /// date, so its title and Cancel button are set once.
        /// </summary>
        private void DatePickerClicked(object sender, PickerClickEventArgs e)
        {
            _fieldId = e.FieldId;
            _indexId = e.IndexId;
            _fieldValue = e.FieldValue;
            if (_datePicker != null)
            {
                _datePicker.UpdateDate(ParseDateTime(_fieldValue));
            }
            else
            {
                CreateDialog((int)PickerId.DatePicker);
            }

            // Clearing the flag before Show stops a cancel from an earlier showing from blocking
            // this one.
            _isPickerCancelled = false;
            if (_datePicker != null)
            {
                _datePicker.Show();
            }
        }

        private void TimePickerClicked(object sender, PickerClickEventArgs e)
        {
            _fieldId = e.FieldId;
            _indexId = e.IndexId;
            _fieldValue = e.FieldValue;
            if (_timePicker != null)
            {
                TimeSpan timeOfDay = ParseDateTime(_fieldValue).TimeOfDay;
                _timePicker.UpdateTime(timeOfDay.Hours, timeOfDay.Minutes);
            }
            else
            {
                CreateDialog((int)PickerId.TimePicker);
            }

            _isPickerCancelled = false;
            if (_timePicker != null)
            {
                _timePicker.Show();
            }
        }


        /// <summary>
        /// Formats the picked date in server form, stores it through SetValueAsync with isRemoved
        /// false, and after that completes calls UpdateValue with the same string.
        /// </summary>
        async void DatePickerDialogCallBack(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // when view model is resetted before picker callback, this scenario cannot be covered purely from the xamarin side and has to be fixed in metadata with guard checks
            if (this.ViewModel == null || _isPickerCancelled)
            {
                return;
            }

            // e.Date comes from the dialog's year, month and day.
            string dateString = Fields.FormatServerDate(e.Date);
            await this.ViewModel.SetValueAsync(_fieldId, _indexId, dateString, false);
            ViewModel.UpdateValue(_fieldId, _indexId, dateString);
        }

        /// <summary>
        /// Time value must use web format hh:mm
        /// </summary>
        void TimePickerDialogCallBack(object sender, TimePickerDialog.TimeSetEventArgs e)
        {
            // when view model is resetted before picker callback, this scenario cannot be covered purely from the xamarin side and has to be fixed in metadata with guard checks
            if (this.ViewModel == null || _isPickerCancelled)
            {
                return;
            }

            // Builds the server time string from hour and minute only; seconds are not carried.
            string timeString = Fields.FormatServerTime(e.HourOfDay, e.Minute);
            this.ViewModel.SetValueAsync(_fieldId, _indexId, timeString, false);
            ViewModel.UpdateValue(_fieldId, _indexId, timeString);
        }

        /// <summary>
        /// A null, empty or unparsable value gives the current date and time, so a blank field
        /// opens its picker at now; parsing follows the current culture.
        /// </summary>
        private static DateTime ParseDateTime(string value)
        {
            DateTime dateTime;
            return DateTime.TryParse(value, out dateTime) ? dateTime : DateTime.Now;
        }

        #region Show Hide elements in webview

        private void WebViewRefreshed(object sender, EventArgs e)
        {
            // View-model events may be raised off the UI thread, and web view calls must run on
            // it.
            this.Activity.RunOnUiThread(() =>
            {
                // Invalidate forces a redraw and RequestLayout a re-measure, so elements shown or
                // hidden by the page get their space.
                CallbackWebView.Invalidate();
                CallbackWebView.RequestLayout();
            });
        }
        #endregion
        #region Keyboard handling
        /// <summary>
        /// One-way switch: after this, OnTouch passes touches through to the web view.
        /// </summary>
        private void WebViewEnabled(object sender, EventArgs e)
        {
            _isWebViewEnabled = true;
        }
        /// <summary>
        /// In a web view, hide Keyboard
        /// </summary>
        private void OnKeyboardDismiss()
        {
            // Uses the application context, so it works even while the fragment's activity is
            // finishing; flag 0 hides the keyboard without extra conditions.
            Android.Views.InputMethods.InputMethodManager inputMethodManager = Android.App.Application.Context.GetSystemService(Context.InputMethodService).JavaCast<Android.Views.InputMethods.InputMethodManager>();
            inputMethodManager.HideSoftInputFromWindow(this.CallbackWebView.WindowToken, 0);
        }

        #endregion

        #endregion
    }
}
