/*
 * Drives a check-in dialog for an entry: the user picks a local file, chooses how to store it and
 * may add a comment. The file picker callback fills FileName, filePath and type and re-announces
 * the dependent properties, after which OK becomes enabled. The store choice is an integer set by
 * three commands: 1 for a new version, 2 for overwrite and 3 for a new document, with 2 as the
 * default. OK packs the file details, comment and choice into a fresh result. The title and
 * comment labels switch on whether the entry is versioned.
 */
using System;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class CheckInFileDialogResult : BaseDialogResult
    {
        public string name { get; set; }
        public string path { get; set; }
        public string type { get; set; }
        public string comment { get; set; }
        /// <summary>
        /// Carries the store choice: 1 for a new version, 2 for overwrite, 3 for a new document.
        /// </summary>
        public int select { get; set; }
    }

    public class CheckInFileDialogViewModel : BaseDialogViewModel<CheckInFileDialogResult>
    {
        public Entry entry;
        public string FileName { get; set; }
        public string filePath;
        public string type;
        /// <summary>
        /// Compared against filePath in ShowUploadButton; nothing in this class sets it.
        /// </summary>
        public string checkoutPath;
        public CheckInFileDialogViewModel(Entry entry)
        {
            // The entry must be stored first, because isVersioned, used for the title, reads it.
            this.entry = entry;
            Title = isVersioned ? Resources.Strings.UI_MSG_NEWVERSION : Resources.Strings.UI_CHECKINDOCUMENT;
            // Matches the default select value of 2, which means overwrite.
            OverwriteisChecked = true;
        }
        /// <summary>
        /// Getter-only override: OK depends solely on a picked file name, and the inherited flag is
        /// ignored.
        /// </summary>
        public override bool OKEnabled
        {
            get
            {
                return !string.IsNullOrEmpty(FileName);
            }
        }
        public bool isVersioned
        {
            get
            {
                return entry.Entity.IsVersioned;
            }
        }
        private bool m_NewVersionisChecked;
        public bool NewVersionisChecked
        {
            get
            {
                return m_NewVersionisChecked;
            }
            set
            {
                // Raises the change only when the value actually changes, which avoids redundant
                // binding updates.
                if (m_NewVersionisChecked != value)
                {
                    m_NewVersionisChecked = value;
                    RaisePropertyChanged(() => NewVersionisChecked);
                }
            }
        }
        public bool HasMetadataRights
        {
            get
            {
                return entry.CanWriteMetadata;
            }
        }
        public bool CanSaveAsNewDoc
        {
            get
            {
                // Resolved on each read, from the context manager's current folder.
                return Mvx.IoCProvider.Resolve<IContextManager>().CurrentFolder.CanCreateDocument;
            }
        }
        private bool m_OverwriteisChecked;
        public bool OverwriteisChecked
        {
            get
            {
                return m_OverwriteisChecked;
            }
            set
            {
                if (m_OverwriteisChecked != value)
                {
                    m_OverwriteisChecked = value;
                    RaisePropertyChanged(() => OverwriteisChecked);
                }
            }
        }
        private bool m_NewDocisChecked;
        public bool NewDocisChecked
        {
            get
            {
                return m_NewDocisChecked;
            }
            set
            {
                if (m_NewDocisChecked != value)
                {
                    m_NewDocisChecked = value;
                    RaisePropertyChanged(() => NewDocisChecked);
                }
            }
        }

        public string SaveasNewVersion
        {
            get
            {
                return Resources.Strings.UI_VERSION_SAVE_NEW;
            }
        }
        public string SaveasNewDoc
        {
            get
            {
                return Resources.Strings.UI_VERSION_SAVE_NEWDOC;
            }
        }
        public string OverwriteDoc
        {
            get
            {
                return Resources.Strings.UI_VERSION_OVERWRITE;
            }
        }
        /// <summary>
        /// These commands set select but not the check flags, so keeping the checkboxes and select
        /// in step is left to the view.
        /// </summary>
        public ICommand NewVersion => new MvxCommand(() =>
            {
                select = 1;
            });
        public ICommand Overwrite => new MvxCommand(() =>
            {
                select = 2;
            });
        public ICommand NewDoc => new MvxCommand(() =>
            {
                select = 3;
            });
        public string FileUpload
        {
            get
            {
                return Resources.Strings.UI_MSG_FILEUPLOAD;
            }
        }
        public string Comments
        {
            get
            {
                if (!isVersioned)
                {
                    return Resources.Strings.UI_COMMENT;
                }
                return Resources.Strings.UI_VERSION_COMMENT;
            }
        }
        public string Message { get; set; }
        public string ButtonString
        {
            get
            {
                return Resources.Strings.UI_NEW_BRIEFCASE;
            }
        }
        public string CommentHint
        {
            get
            {
                return Resources.Strings.UI_CHECKOUT_REASON;
            }
        }
        public ICommand FilePickCommand => new MvxCommand(async () =>
            {
                Action<FilePickerInfo> liststatschanged = (fileinfo) =>
                {
                    // A null fileinfo leaves the file name, path and type unchanged.
                    if (fileinfo != null)
                    {
                        FileName = fileinfo.filename;
                        filePath = fileinfo.filepath;
                        type = fileinfo.type;
                        RaisePropertyChanged(() => FileName);
                        RaisePropertyChanged(() => ShowUploadButton);
                        RaisePropertyChanged(() => OKEnabled);
                    }
                };
                // Errors from the picker are shown as a message rather than escaping the async
                // command.
                try
                {
                    await Mvx.IoCProvider.Resolve<IFilePickerUtil>()
                        .OpenFilePicker(liststatschanged);
                }
                catch (Exception e)
                {
                    ShowError(e.Message);
                }
            });
        public bool ShowUploadButton
        {
            get
            {
                // True before any file is picked, or when the picked path equals checkoutPath.
                // Because || short-circuits, filePath is read only once FileName is set.
                return string.IsNullOrEmpty(FileName) || filePath.Equals(checkoutPath);
            }
        }
        /// <summary>
        /// Lets callers that set FileName or filePath directly refresh the same three bindings the
        /// picker callback raises.
        /// </summary>
        public void RaisePropertyChanged()
        {
            RaisePropertyChanged(() => FileName);
            RaisePropertyChanged(() => ShowUploadButton);
            RaisePropertyChanged(() => OKEnabled);
        }
        /// <summary>
        /// The value 2 matches the initially checked overwrite option.
        /// </summary>
        public int select = 2;
        protected override void OK()
        {
            // A null Message becomes an empty comment.
            Result = new CheckInFileDialogResult
            {
                name = FileName,
                path = filePath,
                type = type,
                comment = Message ?? "",
                select = select
            };
            base.OK();
        }
    }

}
