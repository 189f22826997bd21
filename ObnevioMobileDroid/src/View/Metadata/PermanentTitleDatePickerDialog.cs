using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Widget;

using System;


#nullable enable
namespace Obnevio.Mobile.Droid.View.Metadata
{
    /// <summary>
    /// Date dialog that keeps a fixed title; by default the dialog retitles itself with the chosen
    /// date.
    /// </summary>
    public class PermanentTitleDatePickerDialog : DatePickerDialog
    {
        private String? _permanentTitle;

        public PermanentTitleDatePickerDialog(Context context, EventHandler<DatePickerDialog.DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context, callBack, year, monthOfYear, dayOfMonth)
        {
        }
        public PermanentTitleDatePickerDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Setting the title also applies it at once, so it shows before any date change.
        /// </summary>
        public String? PermanentTitle { get => this._permanentTitle; set { this._permanentTitle = value; this.SetTitle(this._permanentTitle); } }

        /// <summary>
        /// Method to override the native OnDateChanged in order to ensure that the permanent title is always the value of
        /// the _permanentTitle field
        /// </summary>
        /// <param name="view"></param>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <param name="dayOfMonth"></param>
        public override void OnDateChanged(DatePicker view, int year, int month, int dayOfMonth)
        {
            // The base call retitles the dialog first, so the fixed title must be set after it.
            base.OnDateChanged(view, year, month, dayOfMonth);
            /* We ensure that if the date changed via the arrows we set the title back to our Permanent Title.
             */
            if (!string.IsNullOrWhiteSpace(this._permanentTitle))
            {
                this.SetTitle(this._permanentTitle);
            }
        }

    }
}
#nullable disable
