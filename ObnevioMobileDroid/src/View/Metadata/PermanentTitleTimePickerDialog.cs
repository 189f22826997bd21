using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using System;

#nullable enable
namespace Obnevio.Mobile.Droid.View.Metadata
{
    /// <summary>
    /// Time dialog that keeps a fixed title instead of one the dialog sets on change.
    /// </summary>
    public class PermanentTitleTimePickerDialog : TimePickerDialog
    {
        private String? _permanentTitle;

        public PermanentTitleTimePickerDialog(Context context, EventHandler<TimePickerDialog.TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context, callBack, hourOfDay, minute, is24HourView)
        {
        }
        public PermanentTitleTimePickerDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Setting the title also applies it at once, so it shows before any time change.
        /// </summary>
        public String? PermanentTitle { get => this._permanentTitle; set { this._permanentTitle = value; this.SetTitle(this._permanentTitle); } }

        /// <summary>
        /// Method to override the native OnTimeChanged in order to ensure that the permanent title is always the value of
        /// the _permanentTitle field
        /// </summary>
        /// <param name="view"></param>
        /// <param name="hourOfDay"></param>
        /// <param name="minute"></param>
        public override void OnTimeChanged(TimePicker view, int hourOfDay, int minute)
        {
            // The base call runs first so the fixed title set below is the one left showing.
            base.OnTimeChanged(view, hourOfDay, minute);
            /* We ensure that if the time changed via the arrows we set the title back to our Permanent Title.
             */
            if (!string.IsNullOrWhiteSpace(this._permanentTitle))
            {
                this.SetTitle(this._permanentTitle);
            }

        }
    }
}
