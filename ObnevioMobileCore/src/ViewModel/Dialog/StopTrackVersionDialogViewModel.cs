/*
 * Backs the dialog that stops version tracking, with one option to apply the change to subfolders;
 * OK puts that flag into a fresh StopTrackVersionDialogResult before base.OK closes the dialog.
 */
using MvvmCross.Commands;
using MvvmCross;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class StopTrackVersionDialogResult : BaseDialogResult
    {
        public bool ApplytosubFolder { get; set; }
    }

    public class StopTrackVersionDialogViewModel : BaseDialogViewModel<StopTrackVersionDialogResult>
    {
        private bool _applytosubFolder;
        public bool ApplytosubFolder
        {
            get => _applytosubFolder;
            set
            {
                _applytosubFolder = value;
                RaisePropertyChanged(() => ApplytosubFolder);
            }
        }

        public string ApplytosubFolderText => Resources.Strings.UI_VERSION_APPLYTOSUBFOLDER;

        public string HintText => Resources.Strings.UI_VERSION_STOP_HINT;

        /// <summary>
        /// Built from the property value at the moment OK is pressed, replacing any earlier Result.
        /// </summary>
        protected override void OK()
        {
            Result = new StopTrackVersionDialogResult
            {
                ApplytosubFolder = ApplytosubFolder,
            };
            base.OK();
        }
    }
}
