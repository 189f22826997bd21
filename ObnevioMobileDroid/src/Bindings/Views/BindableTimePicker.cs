/*
 * Wraps TimePicker so a binding can read and write the time as a TimeSpan and be notified through
 * ValueChanged. Each accessor uses the Hour and Minute properties on API level 23 and above, and
 * the boxed CurrentHour and CurrentMinute properties below that. The picker registers itself as
 * its own change listener on the first write to Value.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;
using Java.Lang;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    /// <summary>
    /// Gives the class a fixed Java type name, so layout XML can refer to it under that name.
    /// </summary>
    [global::Android.Runtime.Register("obnevio.mobile.droid.bindings.views.BindableTimePicker")]
    public class BindableTimePicker : TimePicker, TimePicker.IOnTimeChangedListener
    {
        public BindableTimePicker(Context context) :
            base(context)
        {
        }

        public BindableTimePicker(Context context, IAttributeSet attrs) :
            base (context, attrs)
        {
        }

        /// <summary>
        /// The runtime calls this constructor when it wraps an existing Java instance.
        /// </summary>
        protected BindableTimePicker(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) :
            base(javaReference, transfer)
        {
        }

        private bool _initialized = false;

        public TimeSpan Value
        {
            get 
            {
                if ((int)Build.VERSION.SdkInt >= 23)
                    return new TimeSpan(Hour, Minute, 0);
                
                return new TimeSpan(CurrentHour.IntValue(), CurrentMinute.IntValue(), 0);
            }
            set
            {
                // The listener is attached only on the first write, so ValueChanged cannot fire
                // until Value has been set once.
                if (!_initialized)
                {
                    SetOnTimeChangedListener(this);
                    _initialized = true;
                }

                if ((int)Build.VERSION.SdkInt >= 23)
                {
                    // Each field is written only when it differs from the current value. Any
                    // seconds in the TimeSpan are dropped.
                    if (Hour != value.Hours)
                        Hour = value.Hours;
                    if (Minute != value.Minutes)
                        Minute = value.Minutes;
                }
                else
                {
                    if (CurrentHour.IntValue() != value.Hours)
                        CurrentHour = Integer.ValueOf(value.Hours);

                    if (CurrentMinute.IntValue() != value.Minutes)
                        CurrentMinute = Integer.ValueOf(value.Minutes);
                }
            }
        }

        public event EventHandler ValueChanged;

        #region IOnTimeChangedListener implementation
        /// <summary>
        /// The event arguments are null, so handlers read the new time back through Value.
        /// </summary>
        public void OnTimeChanged(TimePicker view, int hourOfDay, int minute)
        {
            this.ValueChanged?.Invoke(this, null);
        }
        #endregion
    }
}
