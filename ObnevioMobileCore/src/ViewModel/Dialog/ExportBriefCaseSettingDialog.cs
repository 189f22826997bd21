/*
 * Gathers briefcase export settings into one ExportBriefCaseResult instance: a name, whether to
 * include subfolders, and an optional password. The bound properties read and write that instance
 * directly. OK validates the input. A blank name, or an applied password whose two entries differ
 * or are blank, clears both password fields and shows a warning. Otherwise the setup instance
 * itself becomes the Result.
 */
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Core;
using MvvmCross.Localization;
using MvvmCross.Logging;
using MvvmCross.Plugin;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
	public class ExportBriefCaseResult: BaseDialogResult
	{
		/// <summary>
		/// Subfolders and structure default to true, and the strings default to empty.
		/// PreserveStructure has no view-model property, so it always stays true.
		/// </summary>
		public bool RecurseFolders { get; set; } = true;
		public bool PreserveStructure { get; set; } = true;
		public string Name { get; set; } = "";
		public bool ApplyPassword { get; set; }
		public string PasswordString { get; set; } = "";


	}
	public class ExportBriefCaseSettingDialogViewModel : BaseDialogViewModel<ExportBriefCaseResult>
	{
		/// <summary>
		/// This is the single backing object for the edited settings. It is returned as the Result
		/// itself, not as a copy.
		/// </summary>
		ExportBriefCaseResult setup;
		public ExportBriefCaseSettingDialogViewModel()
		{
			setup = new ExportBriefCaseResult();
			Title = Strings.UI_EXPORTBRIEFCASE;
		}
		public bool IncludeSubFoler {
			get { return setup.RecurseFolders; }
			set {
				setup.RecurseFolders = value;
				RaisePropertyChanged(() => IncludeSubFoler);
			}
		}
		public string Name {
			get { return setup.Name; }
			set {
				setup.Name = value;
				RaisePropertyChanged(() => Name);
			}
		}

		public  string Password
		{
			get { return Strings.UI_PASSWORD; }
		}

		public string Verify
		{
			get { return Strings.UI_VERIFY; }
		}

		public bool ApplyPassword {
			get { return setup.ApplyPassword; }
			set {
				setup.ApplyPassword = value;
				RaisePropertyChanged(() => ApplyPassword);
		}
		}
		public string PasswordString {
			get { return setup.PasswordString; }
			set {
				setup.PasswordString = value;
				RaisePropertyChanged(() => PasswordString);
			}
		}
		/// <summary>
		/// The verification text lives outside setup, so it is never part of the result and is used
		/// only for the comparison in OK.
		/// </summary>
		public string VerifyString
		{
			get;
			set;
		}


		public string BriefCaseName {
			get { return Strings.UI_BRIEFCASENAME; }
		}
		public string IncludeSubFolderString {
			get { return Strings.UI_INCLUDESUBFOLDER; }
		}

		public string Encrypt {
			get { return Strings.UI_ENCRYPT; }
		}

		private string _warning = "";
		/// <summary>
		/// HasError raises no notification of its own. The Warning setter raises it, so HasError
		/// must be assigned before Warning.
		/// </summary>
		public bool HasError { get; set; }

		public string Warning
		{
			get { return _warning; }
			set
			{
				_warning = value;
				RaisePropertyChanged(() => Warning);
				this.RaisePropertyChanged(() => HasError);
			}
		}

		protected override void OK()
		{
			 // A blank name fails here without checking the password at all.
			 if (string.IsNullOrWhiteSpace(Name))
			{
				
				Reset();
				HasError = true;
				Warning = Strings.UI_INVALID_BRIEFCASENAME;
			}
			else
			{
				if (ApplyPassword)
				{
					// "abc" against "abd" fails because the entries differ. "   " in both fields
					// fails even though they match, because whitespace-only passwords are
					// rejected.
					if (VerifyString != PasswordString || 
						string.IsNullOrWhiteSpace(VerifyString) || 
						string.IsNullOrWhiteSpace(PasswordString))
					{
						Reset();
						HasError = true;
						Warning = Strings.UI_PDF_INVALID_PASSWORD;
						return;
					}
				}
				Result = setup;
				base.OK();
			}

		}

		/// <summary>
		/// PasswordString's setter notifies itself, but VerifyString is an auto-property, so its
		/// change is raised by hand.
		/// </summary>
		private void Reset()
		{
			VerifyString = "";
			PasswordString = "";
			RaisePropertyChanged(() => VerifyString);
		}
	}
}
