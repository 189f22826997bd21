// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Binding.Views.MvxDatePicker (namespace MvvmCross.Platforms.Android.Binding.Views).
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace MvvmCross.Platforms.Android.Binding.Views
{
    /// <summary>
    /// A date picker with its date as a DateTime Value (the day, no time); ValueChanged reports a
    /// change, so Value can be bound both ways.
    /// </summary>
    public class MvxDatePicker : DatePicker, DatePicker.IOnDateChangedListener
    {
        public MvxDatePicker(Context context)
            : base(context)
        {
            Init(Year, Month, DayOfMonth, this);
        }

        public MvxDatePicker(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Init(Year, Month, DayOfMonth, this);
        }

        protected MvxDatePicker(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public event EventHandler ValueChanged;

        public DateTime Value
        {
            get => new DateTime(Year, Month + 1, DayOfMonth);
            set => UpdateDate(value.Year, value.Month - 1, value.Day);
        }

        public void OnDateChanged(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
