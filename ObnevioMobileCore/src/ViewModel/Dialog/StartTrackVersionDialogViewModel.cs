/*
 * Backs the dialog that starts version tracking, with two options the user toggles: apply to
 * subfolders and track all documents. Each setter raises its own change notification so that bound
 * toggles refresh, and OK copies both values into a new StartTrackVersionDialogResult before
 * base.OK closes the dialog.
 */
using MvvmCross.Commands;
using MvvmCross;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class StartTrackVersionDialogResult : BaseDialogResult
    {
        public bool ApplytosubFolder { get; set; }

        public bool TrackallDoc { get; set; }
    }

    public class StartTrackVersionDialogViewModel : BaseDialogViewModel<StartTrackVersionDialogResult>
    {
        private bool _applytosubFolder;
        private bool _trackallDoc;

        public bool ApplytosubFolder
        {
            get => _applytosubFolder;
            set
            {
                _applytosubFolder = value;
                RaisePropertyChanged(() => ApplytosubFolder);
            }
        }

        public bool TrackallDoc
        {
            get => _trackallDoc;
            set
            {
                _trackallDoc = value;
                RaisePropertyChanged(() => TrackallDoc);
            }
        }
        public string ApplytosubFolderText => Resources.Strings.UI_VERSION_APPLYTOSUBFOLDER;

        public string TrackallDocText => Resources.Strings.UI_TRACK_ALL_DOCUMENT;

        public string HintText => Resources.Strings.UI_VERSION_HINT;

        /// <summary>
        /// A new result is built on every OK and replaces any earlier Result, so the caller gets
        /// the flags as they stand when OK is pressed.
        /// </summary>
        protected override void OK()
        {
            Result = new StartTrackVersionDialogResult
            {
                ApplytosubFolder = _applytosubFolder,
                TrackallDoc = _trackallDoc,

            };
            base.OK();
        }
    }
}
