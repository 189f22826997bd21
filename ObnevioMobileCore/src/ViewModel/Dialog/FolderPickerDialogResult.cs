/*
 * Carries a folder picker's outcome: the chosen folder and document entries, plus flags for
 * pasting documents, pasting folders, and IsMovedTo.
 */
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross.Localization;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
	public class FolderPickerDialogResult : BaseDialogResult
	{
		public Entry Folder { get; set; }
		public bool PasteDocuments { get; set; }
		public bool PasteFolders { get; set; }
		public bool IsMovedTo { get; set; }
		public Entry Document { get; set; }
	}
}
