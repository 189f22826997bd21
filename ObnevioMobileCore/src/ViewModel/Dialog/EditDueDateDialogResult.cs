using System;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    /// <summary>
    /// Date and Time are separate values; callers combine them. When NoDueDate is true, they should
    /// not be read as a due date.
    /// </summary>
    public class EditDueDateDialogResult : BaseDialogResult
    {
        /// <summary>
        /// True if the user checked the NO DUE DATE box.
        /// </summary>
        public bool NoDueDate { get; set; }

        /// <summary>
        /// The selected date.
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// The selected time.
        /// </summary>
        public TimeSpan Time { get; set; }
    }
}
