using System;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    /// <summary>
    /// Dialog view model that returns the picked date and time. Both start at the current moment:
    /// the date at today's midnight, the time at the time of day when the view model is created.
    /// </summary>
    public class DateTimePickerDialogViewModel : BaseDialogViewModel<DateTimePickerDialogResult>
    {
        /// <summary>
        /// The message to show to the user.
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Whether or not the message should be shown.
        /// </summary>
        public bool HasMessage { get { return !string.IsNullOrWhiteSpace(Message); } }

        /// <summary>
        /// Whether to show the date, time or both.
        /// </summary>
        public DateTimePickerType DateTimeType { get; set; } = DateTimePickerType.DateTime;

        /// <summary>
        /// Whether or not the time picker should be visible.
        /// </summary>
        public bool ShowTime { get { return DateTimeType != DateTimePickerType.Date; } }

        /// <summary>
        /// The selected date.
        /// </summary>
        public DateTime Date
        {
            get { return _date; }
            set
            {
                _date = value;
                RaisePropertyChanged(() => Date);
            }
        }
        private DateTime _date = DateTime.Today;

        /// <summary>
        /// The selected time.
        /// </summary>
        public TimeSpan Time
        {
            get { return _time; }
            set
            {
                _time = value;
                RaisePropertyChanged(() => Time);
            }
        }
        /// <summary>
        /// Captured once at construction, so a dialog left open shows and returns the time it was
        /// opened, not the time OK is pressed.
        /// </summary>
        private TimeSpan _time = DateTime.Now.TimeOfDay;

        /// <summary>
        /// The result is set before base.OK() so it is ready when the dialog closes. Time is copied
        /// even when ShowTime is false.
        /// </summary>
        protected override void OK()
        {
            Result = new DateTimePickerDialogResult
            {
                Date = Date,
                Time = Time
            };
            base.OK();
        }
    }
}
