// Stands in for Mono.Android's Android.App.TimePickerDialog and DatePickerDialog (dialogs picking a
// time or a date). Plain: the dialog shows its picker; the positive button reports the picker's
// current value.
using System;
using Android.Content;
using Android.Runtime;
using Android.Widget;

namespace Android.App
{
    [Register ("android/app/TimePickerDialog", DoNotGenerateAcw = true)]
    public class TimePickerDialog : AlertDialog
    {
        readonly EventHandler<TimeSetEventArgs> callBack;

        public TimePickerDialog (Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView)
            : base (context)
        {
            this.callBack = callBack;
            Picker = new TimePicker (context) { Hour = hourOfDay, Minute = minute };
            Picker.SetIs24HourView (new Java.Lang.Boolean (is24HourView));
            SetView (Picker);
            // The button text is a fixed English "OK", while Android uses the platform's localized
            // text.
            SetButton ((int) DialogButtonType.Positive, "OK", (s, e) => ReportTime ());
        }

        /// <summary>
        /// The theme is ignored.
        /// </summary>
        public TimePickerDialog (Context context, int themeResId, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView)
            : this (context, callBack, hourOfDay, minute, is24HourView)
        {
        }

        protected TimePickerDialog (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public TimePicker Picker { get; }

        public void UpdateTime (int hourOfDay, int minuteOfHour)
        {
            Picker.Hour = hourOfDay;
            Picker.Minute = minuteOfHour;
        }

        /// <summary>
        /// Nothing in this class calls it, while Android calls it as the user changes the picker's
        /// time.
        /// </summary>
        public virtual void OnTimeChanged (TimePicker view, int hourOfDay, int minute) { }

        void ReportTime () => callBack?.Invoke (this, new TimeSetEventArgs (Picker, Picker.Hour, Picker.Minute));

        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs (TimePicker view, int hourOfDay, int minute) { View = view; HourOfDay = hourOfDay; Minute = minute; }
            public TimePicker View { get; }
            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }

    [Register ("android/app/DatePickerDialog", DoNotGenerateAcw = true)]
    public class DatePickerDialog : AlertDialog, DatePicker.IOnDateChangedListener
    {
        readonly EventHandler<DateSetEventArgs> callBack;

        public DatePickerDialog (Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth)
            : base (context)
        {
            this.callBack = callBack;
            DatePicker = new DatePicker (context);
            DatePicker.Init (year, monthOfYear, dayOfMonth, this);
            SetView (DatePicker);
            SetButton ((int) DialogButtonType.Positive, "OK", (s, e) => ReportDate ());
        }

        /// <summary>
        /// The theme is ignored.
        /// </summary>
        public DatePickerDialog (Context context, int themeResId, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth)
            : this (context, callBack, year, monthOfYear, dayOfMonth)
        {
        }

        protected DatePickerDialog (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public DatePicker DatePicker { get; }

        public void UpdateDate (int year, int month, int dayOfMonth) => DatePicker.UpdateDate (year, month, dayOfMonth);
        public void UpdateDate (DateTime date) => UpdateDate (date.Year, date.Month - 1, date.Day);

        public virtual void OnDateChanged (DatePicker view, int year, int month, int dayOfMonth) { }

        void ReportDate () => callBack?.Invoke (this, new DateSetEventArgs (DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth));

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs (DatePicker view, int year, int monthOfYear, int dayOfMonth)
            {
                View = view;
                Year = year;
                MonthOfYear = monthOfYear;
                DayOfMonth = dayOfMonth;
                Date = new DateTime (year, monthOfYear + 1, dayOfMonth);
            }

            public DatePicker View { get; }
            public int Year { get; }
            public int MonthOfYear { get; }
            public int DayOfMonth { get; }
            public DateTime Date { get; }
        }
    }
}
