using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Offline;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.ViewModel.Listing.Entry;
using MvvmCross;
using MvvmCross.Commands;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    /// <summary>
    /// Picks a folder among the files kept on the device. The list shows the folders of the
    /// current folder; tapping one opens it, and Up goes back to its parent. OK picks the folder
    /// being shown. When files are being moved or copied, a folder among them, or one under it,
    /// cannot be picked, and with AllowMoveCopySelection the user also chooses between moving
    /// and copying.
    /// </summary>
    public class OfflineFilePickerDialogViewModel : BaseDialogViewModel<OfflineFilePickerDialogResult>
    {
        private readonly IOfflineFileManager _fileManager = Mvx.IoCProvider.Resolve<IOfflineFileManager>();
        private List<int> _selectedEntryIDs = new List<int>();
        private bool _isMoveToChecked = true;

        public OfflineFilePickerDialogViewModel()
        {
            OKText = Strings.UI_OK;
        }

        /// <summary>
        /// Raised after the list has been rebuilt.
        /// </summary>
        public event EventHandler ListingUpdated;

        /// <summary>
        /// The folders of the current folder. The same list is kept and refilled, since the view
        /// binds to it once.
        /// </summary>
        public List<OfflineFileEntryViewModel> Listing { get; } = new List<OfflineFileEntryViewModel>();

        /// <summary>
        /// Id of the folder being shown.
        /// </summary>
        public int ParentId { get; private set; }

        public bool IsRoot => ParentId == _fileManager.RootDirectoryId;

        public bool AllowMoveCopySelection { get; set; } = true;

        public bool IsMoveToChecked
        {
            get { return _isMoveToChecked; }
            set
            {
                _isMoveToChecked = value;
                RaisePropertyChanged(() => IsMoveToChecked);
                RaisePropertyChanged(() => IsCopyToChecked);
            }
        }

        public bool IsCopyToChecked => !IsMoveToChecked;

        public string MoveToText => Strings.UI_MOVE_TO;

        public string CopyToText => Strings.UI_COPY_TO;

        public string EmptyString => Strings.UI_EMPTY_FOLDER_PICKER;

        public bool IsEmpty => Listing.Count == 0;

        public ICommand MoveToCommand => new MvxCommand(() => IsMoveToChecked = true);

        public ICommand CopyToCommand => new MvxCommand(() => IsMoveToChecked = false);

        /// <summary>
        /// Opens the tapped folder.
        /// </summary>
        public ICommand EntryClickCommand => new MvxCommand<OfflineFileEntryViewModel>(entry =>
        {
            if (entry?.File?.Entity != null && entry.File.IsDirectory)
            {
                OpenFolder(entry.File.Entity.Id);
            }
        });

        /// <summary>
        /// Goes to the parent folder; does nothing at the root.
        /// </summary>
        public ICommand UpCommand => new MvxCommand(() =>
        {
            if (!IsRoot)
            {
                OpenFolder(_fileManager.GetParent(ParentId)?.Id ?? _fileManager.RootDirectoryId);
            }
        });

        /// <summary>
        /// Starts in the parameter's folder, the root when it gives none; the files being moved
        /// or copied come with it.
        /// </summary>
        public void Init(OfflineFileListingViewModelParameter parameter)
        {
            _selectedEntryIDs = parameter?.SelectedEntryIDs ?? new List<int>();
            var parentId = parameter != null && parameter.ParentId > 0 ? parameter.ParentId : _fileManager.RootDirectoryId;
            OpenFolder(parentId);
        }

        /// <summary>
        /// Reads the current folder again.
        /// </summary>
        public void Refresh()
        {
            Listing.Clear();
            var files = _fileManager.GetFiles(ParentId) ?? new List<Model.BusinessLayer.Contracts.Offline.FileEntity>();
            foreach (var file in files.Select(f => new File(f)).Where(f => f.IsDirectory && !_selectedEntryIDs.Contains(f.Entity.Id)))
            {
                Listing.Add(new OfflineFileEntryViewModel(file));
            }
            RaisePropertyChanged(() => IsEmpty);
            ListingUpdated?.Invoke(this, EventArgs.Empty);
        }

        private void OpenFolder(int folderId)
        {
            ParentId = folderId;
            Title = IsRoot ? Strings.UI_OFFLINE_FILES : _fileManager.GetFile(folderId)?.Name;
            OKEnabled = _selectedEntryIDs.All(id => _fileManager.CanMoveOrCopy(id, folderId));
            RaisePropertyChanged(() => ParentId);
            RaisePropertyChanged(() => IsRoot);
            Refresh();
        }

        protected override void OK()
        {
            if (!OKEnabled)
            {
                return;
            }
            Result = new OfflineFilePickerDialogResult { FileId = ParentId, IsMove = IsMoveToChecked };
            base.OK();
        }
    }
}
