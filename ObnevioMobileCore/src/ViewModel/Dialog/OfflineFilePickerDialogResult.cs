namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    /// <summary>
    /// The device folder picked, and whether the files are moved there or copied.
    /// </summary>
    public class OfflineFilePickerDialogResult : BaseDialogResult
    {
        /// <summary>
        /// Id of the picked folder.
        /// </summary>
        public int FileId { get; set; }

        public bool IsMove { get; set; }
    }
}
