/*
 * Holds the state of a due-date dialog: a calendar date, a time of day, and a flag that drops the
 * due date altogether. Each setter raises a change notification. Setting NoDueDate also notifies
 * EnableDueDateEditing, so that bound date and time controls follow the flag. On OK the three
 * values are copied into an EditDueDateDialogResult.
 */
using System;
using System.Web;
using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
	public class EditDueDateDialogViewModel : BaseDialogViewModel<EditDueDateDialogResult>
	{
		public string Message { get; set; }
		private DateTime _date = DateTime.Today;
		/// <summary>
		/// Date starts at today and time at the current time of day, so confirming an untouched
		/// dialog yields roughly "now".
		/// </summary>
		private TimeSpan _time = DateTime.Now.TimeOfDay;
		private bool _noDueDate = false;

		public bool HasMessage => !string.IsNullOrWhiteSpace(Message);

		public DateTime Date
		{
			get { return _date; }
			set
			{
				_date = value;
				RaisePropertyChanged(() => Date);
			}
		}

		public TimeSpan Time
		{
			get { return _time; }
			set
			{
				_time = value;
				RaisePropertyChanged(() => Time);
			}
		}

		public bool NoDueDate
		{
			get { return _noDueDate; }
			set
			{
				_noDueDate = value;
				RaisePropertyChanged(() => NoDueDate);
				// EnableDueDateEditing has no setter and is derived from NoDueDate, so it is
				// notified from here.
				RaisePropertyChanged(() => EnableDueDateEditing);
			}
		}

		public bool EnableDueDateEditing => !NoDueDate;

		public System.Windows.Input.ICommand ToggleNoDueDateCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(() =>
				{
					NoDueDate = !NoDueDate;
				});
			}
		}

		public string NoDueDateText => Strings.UI_REMOVE_DUE_DATE;

		public string SetTime => Strings.UI_SET_TIME;

		public string SetDate => Strings.UI_SET_DATE;

		public bool ShouldShowNoDueDateCheckbox { get; set; }

		protected override void OK()
		{
			// Date and Time are returned even when NoDueDate is true, so the caller has to check
			// the flag first.
			Result = new EditDueDateDialogResult
			{
				Date = Date,
				Time = Time,
				NoDueDate = NoDueDate
			};
			base.OK();
		}
	}
}
