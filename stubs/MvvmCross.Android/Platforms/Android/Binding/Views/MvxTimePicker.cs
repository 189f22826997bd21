// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Binding.Views.MvxTimePicker (namespace MvvmCross.Platforms.Android.Binding.Views).
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace MvvmCross.Platforms.Android.Binding.Views
{
    /// <summary>
    /// A time picker with its time as a TimeSpan Value (hours and minutes); ValueChanged reports
    /// a change, so Value can be bound both ways.
    /// </summary>
    public class MvxTimePicker : TimePicker
    {
        public MvxTimePicker(Context context)
            : base(context)
        {
            TimeChanged += (sender, e) => ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public MvxTimePicker(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            TimeChanged += (sender, e) => ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected MvxTimePicker(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public event EventHandler ValueChanged;

        public TimeSpan Value
        {
            get => new TimeSpan(Hour, Minute, 0);
            set
            {
                Hour = value.Hours;
                Minute = value.Minutes;
            }
        }
    }
}
