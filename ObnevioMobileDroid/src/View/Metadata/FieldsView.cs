using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.RecyclerView.Widget;
using Obnevio.Mobile.Core.ViewModel.Metadata;
using Obnevio.Mobile.Droid.View.Base;
using Android.Widget;
using Android.Views.InputMethods;
using Android.Views;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Obnevio.Mobile.Droid.View.Metadata
{
	/// <summary>
	/// Fragment for the metadata form: lists fields, shows date and time pickers for the view model
	/// and hands save and cancel to its commands.
	/// </summary>
	[Base.BaseFragment.Panel("metadata")]
    public class FieldsView : BaseFragment<FieldsViewModel>, IDialogInterfaceOnClickListener
    {
        public RecyclerView ListingView;
        private ImageButton _Cancel;
        private ImageButton _Save;
        public LinearLayout MainView;

        /// <summary>
        /// Set by the cancel button so the picker's set callback, which may still fire on
        /// dismissal, ignores the value.
        /// </summary>
        private bool _isPickerCancelled = false;

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
			// we are overriding this to avoid having the base view inflate our layout for us
			base.OnCreateView(inflater, container, savedInstanceState);
			return this.BindingInflate(Resource.Layout.fields_view, null);
        }

        protected override void OnViewModelSet()
        {
			base.OnViewModelSet();
			// The view model calls back into the view through these delegates for scrolling and
			// pickers.
			this.ViewModel.ScrollToFieldAction = this.ScrollToFieldFunction;
			this.ViewModel.ScrollOnAdd = this.ScrollOnAddFunction;
			this.ViewModel.ScrollToTableFieldAction = this.ScrollToTableFieldFunction;
			this.ViewModel.DatePickerAction = this.ShowDatePicker;
            this.ViewModel.TimePickerAction = this.ShowTimePicker;

		}

		/// <summary>
		/// This creates a DatePickerDialog for the regular keyboard entry type
		/// </summary>
		/// <param name="date"></param>
		/// <param name="action"></param>
		public void ShowDatePicker(DateTime date, Action<DateTime> action)
        {
			// Android months count from 0, so the month is lowered by one here; the picked date is
			// passed back as is.
			var datePickerDialog = new PermanentTitleDatePickerDialog(this.Activity, (object sender, DatePickerDialog.DateSetEventArgs e) =>
				{
					if (this.ViewModel == null || this._isPickerCancelled)
					{
						return;
					}

					action(e.Date);
				}, date.Year, date.Month - 1, date.Day);

			datePickerDialog.PermanentTitle = this.ViewModel.DatePickerTitle;

			// This fragment is the cancel listener so OnClick can raise the cancel flag.
			datePickerDialog.SetButton((int)DialogButtonType.Negative, this.ViewModel.PickerCancelText, this);

			// Reset before each show so a cancel from an earlier picker does not block this one.
			this._isPickerCancelled = false;
			datePickerDialog.Show();
		}

        /// <summary>
        /// This method is intended to scroll when a new supplemental field is added to the recycler view
        /// because the recycler view is only 3 1/2 fields tall, if a lot of new fields are added, we
        /// need to scroll to them.
        /// </summary>
        public void ScrollOnAddFunction()
        {
            // Fixed 40 pixel nudge, not a scroll to the new row.
            this.ListingView.ScrollBy(0, 40);
        }

        /// <summary>
        /// This creates a round TimePickerDialog for the regular entry 
        /// </summary>
        /// <param name="time"></param>
        /// <param name="action"></param>
        public void ShowTimePicker(TimeSpan time, Action<TimeSpan> action)
        {
            
                var dialog = new PermanentTitleTimePickerDialog(this.Activity, (object sender, TimePickerDialog.TimeSetEventArgs e) =>
                {
                    if (this.ViewModel == null || this._isPickerCancelled)
                    {
                        return;
                    }

                    // Seconds are always 0; the picker only offers hours and minutes.
                    action(new TimeSpan(e.HourOfDay, e.Minute, 0));
                }, time.Hours, time.Minutes, Android.Text.Format.DateFormat.Is24HourFormat(this.Activity));

				dialog.PermanentTitle = this.ViewModel.TimePickerTitle;

				dialog.SetButton((int)DialogButtonType.Negative, this.ViewModel.PickerCancelText, this);

                this._isPickerCancelled = false;
                dialog.Show();
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            this.MainView = this.View.FindViewById<LinearLayout>(Resource.Id.Fields_view_MainView);
            this.ListingView = this.View.FindViewById<FieldViewRecyclerView>(Resource.Id.Fields_mobile_android_exclude_rv);
			// The adapter is set by FieldViewRecyclerView; the view model is handed over only when
			// that adapter is present.
			if (this.ListingView.GetAdapter() is FieldsViewAdapter)
			{
				(this.ListingView.GetAdapter() as FieldsViewAdapter).ViewModel = this.ViewModel;
				this.ListingView.NestedScrollingEnabled = false;
			}

			this._Cancel = this.View.FindViewById<ImageButton>(Resource.Id.fields_close_button);
			// Removing before adding keeps one handler if this runs again for the same buttons.
			this._Cancel.Click -= this._Cancel_Click;
			this._Cancel.Click += this._Cancel_Click;

			this._Save = this.View.FindViewById<ImageButton>(Resource.Id.fields_save_button);
			this._Save.Click -= this._Save_Click;
			this._Save.Click += this._Save_Click;
		}

        private void _Cancel_Click(object sender, EventArgs e)
        {
			(this.Activity.GetSystemService(Context.InputMethodService) as InputMethodManager).HideSoftInputFromWindow(this.View.WindowToken, HideSoftInputFlags.None);

			this.ViewModel.BackCommand.Execute(null);
		}

		private void _Save_Click(object sender, EventArgs e)
		{
			(this.Activity.GetSystemService(Context.InputMethodService) as InputMethodManager).HideSoftInputFromWindow(this.View.WindowToken, HideSoftInputFlags.None);

			this.ViewModel.SaveCommand.Execute(null);
		}

		/// <summary>
		/// Function used to scroll to the requested field in the viewmodel's field list
		/// </summary>
		/// <param name="isTemplate">whether it is a template field or not</param>
		/// <param name="index">index in the list</param>
		/// <param name="valueIndex">index of the value to scroll to</param>
		/// <param name="shouldScrollToBottom">whether it should focus the field or the keyboard</param>
		private void ScrollToFieldFunction(bool isTemplate, int index, int valueIndex, bool shouldScrollToBottom)
        {
            if (isTemplate)
            {
                if (this.ListingView.GetLayoutManager() is LinearLayoutManager)
                {
                    var recyclerManager = (LinearLayoutManager)this.ListingView.GetLayoutManager();
                    // Template field n sits at list position n + 2, after title and description.
                    int position = index + 2;
                    if (valueIndex > -1)
                    {
                        // Each value index moves the row up 45 dp, e.g. value 2 gives -90 dp.
                        int offset = - (valueIndex * 45); //this number works for difference selectable field entries, but it doesn't work always and it is inconsistent
                        recyclerManager.ScrollToPositionWithOffset(position, Setup.ConvertDpToPixel(offset));
                    }
                    else
                    {
                        recyclerManager.ScrollToPosition(position);
                    }
                }
            }
            else
            {
                if (this.ListingView.GetLayoutManager() is LinearLayoutManager)
                {
                    var recyclerManager = (LinearLayoutManager)this.ListingView.GetLayoutManager();
                    // Supplemental field n sits after the template fields and four fixed rows,
                    // e.g. 3 template fields put index 0 at 7.
                    int position = index + this.ViewModel.TemplateFields.Count + 4;
                    if (valueIndex > -1)
                    {
                        int offset = - ((valueIndex) * 45);
                        recyclerManager.ScrollToPositionWithOffset(position, Setup.ConvertDpToPixel(offset));
                    }
                    else
                    {
                        recyclerManager.ScrollToPosition(position);
                    }
                }
            }
        }

        /// <summary>
        /// Function used to scroll to the requested row within a group table view
        /// </summary>
        /// <param name="tableIndex"></param>
        /// <param name="rowIndex"></param>
        /// <param name="firstFieldIndex"></param>
        /// <param name="shouldScrollToBottom"></param>
        private void ScrollToTableFieldFunction(int tableIndex, int rowIndex, int firstFieldIndex, bool shouldScrollToBottom)
        {
            if (this.ListingView.GetLayoutManager() is LinearLayoutManager)
            {
                var recyclerManager = (LinearLayoutManager)this.ListingView.GetLayoutManager();
                int position = tableIndex + 2;
                // Only group tables scroll; other field types at that index are left as they are.
                if (this.ViewModel.TemplateFields[tableIndex] is GroupTableViewModel groupTableViewModel)
                {
                    int groupTableFieldCount = groupTableViewModel.Rows[rowIndex].RowFields.Count;
                    var offsetInPixels = 0;
                    if (rowIndex == 0)
                    {
                        offsetInPixels = 0;
                    } else
                    {
                        // Rows before the target count 90 dp per field plus 40 dp per leading
                        // field; row 2 of 3 fields with first field 1 gives -(1*3*90+1*40) = -310
                        // dp.
                        offsetInPixels = -((rowIndex - 1) * groupTableFieldCount * 90 + firstFieldIndex * 40);
                    }
                    recyclerManager.ScrollToPositionWithOffset(position, Setup.ConvertDpToPixel(offsetInPixels));
                }


            }
        }

        public void OnClick(IDialogInterface dialog, int which)
        {
            // Only the negative button sets the flag; other buttons leave it as it was.
            if (which == (int)DialogButtonType.Negative) //if the cancel button was pressed
            {
                this._isPickerCancelled = true;
            }
        }
    }
}
