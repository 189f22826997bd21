/*
 * Holds the date and the time picked in a date-time dialog as separate values.
 */
using System;
using MvvmCross.Commands;
using MvvmCross;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class DateTimePickerDialogResult : BaseDialogResult
    {
        public DateTime Date { get; set; }
        public TimeSpan Time { get; set; }
    }
}
