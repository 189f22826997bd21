/*
 * Implements a single-choice picker dialog over a plain list of entry view models. OK starts
 * disabled. Clicking an entry clears the previous entry's IsSelected flag, marks the new entry and
 * enables OK. On OK the chosen entry is copied into the typed result, which the base then passes
 * to the callback.
 */
using System.Collections.Generic;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Commands;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class BasePickerDialogEntryViewModel : BaseViewModel
    {
        public virtual string Name { get; set; }
        private bool _isSelected;
        public virtual bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }
    }

    public class BasePickerDialogResult<TEntryViewModel> : BaseDialogResult where TEntryViewModel : BasePickerDialogEntryViewModel
    {
        /// <summary>
        /// Set from the picker's SelectedEntry when OK is pressed.
        /// </summary>
        public TEntryViewModel SelectedEntry;
    }

    public class BasePickerDialogViewModel<TEntryViewModel, TResult> : BaseDialogViewModel<TResult> where TEntryViewModel : BasePickerDialogEntryViewModel where TResult : BasePickerDialogResult<TEntryViewModel>, new()
    {
        /// <summary>
        /// Null until the first EntryClick.
        /// </summary>
        public TEntryViewModel SelectedEntry;
        public int InitialScrollPosition { get; set; }
        public BasePickerDialogViewModel()
        {
            // Keeps OK disabled until EntryClick picks an entry.
            OKEnabled = false;
        }

        public virtual List<TEntryViewModel> Listing { get; set; }

        #region Commands

        public virtual ICommand EntryClickCommand => new MvxCommand<TEntryViewModel>(EntryClick);
        public virtual ICommand EntryLongClickCommand => new MvxCommand<TEntryViewModel>(EntryLongClick);

        #endregion

        #region Handling Commands

        /// <summary>
        /// Example: clicking A and then B leaves only B selected. Clicking B again re-marks the
        /// same entry and changes nothing.
        /// </summary>
        protected virtual void EntryClick(TEntryViewModel entry)
        {
            if (SelectedEntry != null)
            {
                SelectedEntry.IsSelected = false;
            }

            SelectedEntry = entry;
            SelectedEntry.IsSelected = true;
            OKEnabled = true;
        }

        protected virtual void EntryLongClick(TEntryViewModel entry)
        {

        }
        #endregion

        /// <summary>
        /// Reuses a preset result if one exists, otherwise builds one; base.OK then closes the
        /// dialog and runs the callback.
        /// </summary>
        protected override void OK()
        {
            if (Result != null)
            {
                Result.SelectedEntry = SelectedEntry;
            }
            else
            {
                Result = new TResult() { SelectedEntry = SelectedEntry };
            }

            base.OK();
        }
    }
}
